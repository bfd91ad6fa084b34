/*
 * Moves configuration tables for up to four scales between a connected terminal and in-memory
 * DataTables. Shift values are read as terminal variables with GetCurrentValue and written back
 * with SetVariable. DIO assignments are written as variables. The cal-test, tare, container,
 * target, change and maintenance tables go through temporary files in WorkingDir, which are sent
 * over serial or through productTalkHandler and then deleted. The Create methods build each m_dt
 * table lazily and fill it, and UpdateTable writes back whichever table m_nLoadedTable names and
 * then resets it to TABLE_NO_TABLE. m_bReadAllInProgress and m_bWriteAllInProgress are appended to
 * each Ethernet transfer string, and the write-all flag also stops cal-test loading.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.IO;
using System.Data;
using Action = Blade.InSiteTerminal.enumProductTalkID;


namespace Blade
{
  public partial class InSiteTerminal {
    /// <summary>
    /// Splits a space-separated list into a new StringCollection, one entry per token. Null or
    /// empty input returns false and leaves arrayList as the caller passed it. Each single space
    /// ends a token, so two spaces in a row yield an empty entry: "5  7" gives "5", "", "7". A
    /// trailing space adds nothing, because an empty remainder is not added. Returns true whenever
    /// the input is non-empty.
    /// </summary>
    bool ParseShiftListValue(string sVal, ref StringCollection arrayList) {
      int nPos;

      if (sVal == null || sVal == "")
        return false;

      string strRemaining = sVal;
      arrayList = new StringCollection();

      while (true)
      {
        nPos = strRemaining.IndexOf(' ');
        
        if (nPos != -1) {
          
          string strVal;
          strVal = strRemaining.Substring(0, nPos);
          strRemaining = strRemaining.Remove(0, nPos + 1);
          arrayList.Add(strVal);
        }
        else {
          
          if (strRemaining.Length > 0){
            arrayList.Add(strRemaining);
          }
          break;
        }
      }

      return true;
    }

    /// <summary>
    /// Loads the shift values of one scale into dShiftTable. The entry count comes from variable
    /// CE&lt;scale&gt;02 and the values from CX&lt;scale&gt;01, with the scale written as two
    /// digits, so scale 3 reads CE0302 and CX0301. Always returns true.
    /// </summary>
    bool CreateShiftList(int nScale, DataTable dShiftTable) {
      
      int nShiftValLength;
      string sTemp;
      StringCollection arrayList = null;
      DataRow dr;
      
      int nShiftVal;      
      double dTemp, dVal;
      
      string varName;
      string countVarName;
      
      // Get shift count first
      countVarName = "CE" + nScale.ToString("D2") +"02";

      // Get shift value variable
      varName = "CX" + nScale.ToString("D2") +"01";
      sTemp = GetCurrentValue(countVarName, true);

      nShiftValLength = TAR_DESC_SIZE;
      // A count that does not convert falls back to TAR_DESC_SIZE rows, and the exception is only
      // logged.
      try { nShiftValLength = Convert.ToInt32(sTemp); }
      catch (Exception e) {
        nShiftValLength = TAR_DESC_SIZE;
        Console.WriteLine(" IND560 CreateShiftList " + e.Message);
      }

      // A row count equal to the count variable is taken to mean the table is already loaded, so
      // the values are not read again and stale values stay in place.
      if( nShiftValLength == dShiftTable.Rows.Count) 
        return true;
      
      sTemp = GetCurrentValue(varName, true);
      // Rows are cleared and rebuilt, with Cell numbered from 1, before any value is parsed, so a
      // failed parse still leaves a full set of numbered rows.
      dShiftTable.Rows.Clear();
      for( int nCount = 0; nCount < nShiftValLength; nCount++ ) {
        dr = dShiftTable.NewRow();
        dr["Cell"] = nCount + 1;
        dShiftTable.Rows.Add(dr);
      }

      // The return value is ignored; for empty input arrayList stays null.
      ParseShiftListValue(sTemp, ref arrayList);

      for( nShiftVal = 0; nShiftVal < nShiftValLength; nShiftVal++ ) {
        // Every failure here gives 0 for that row. A null list, fewer entries than the count, or
        // an empty or non-numeric entry all throw and are caught, so each of the nShiftValLength
        // rows gets a value.
        try {
          dTemp = Convert.ToDouble(arrayList[nShiftVal]);
          // Raw values are divided by 16777216 (2^24), the inverse of the multiply in
          // UpdateShiftValues: raw 8388608 becomes 0.5 and 16777216 becomes 1.
          dVal = dTemp / 16777216.0;
        }
        catch(Exception e) {
          Console.WriteLine(e.Message);
          dVal = 0;
        }
        
        int nDisplayCell = nShiftVal + 1;
        dShiftTable.Rows[nShiftVal]["Cell"] = nDisplayCell;
        dShiftTable.Rows[nShiftVal][SHIFTVAL_VALUE] = dVal.ToString();
      }
      
      return true;
    }

    /// <summary>
    /// Creates the shift table for scale 1 to 4 on first use, with an Int32 Cell column and a
    /// string value column, then fills it through the overload above. Any other scale does nothing
    /// and returns true. Each scale keeps its own m_dtShiftVal field, which UpdateTable later hands
    /// to UpdateShiftValues.
    /// </summary>
    bool CreateShiftList(int nScale) {
      switch(nScale) {
        case 1:
          if( m_dtShiftVal1 == null ) {
            m_dtShiftVal1 = new DataTable("ShiftVal");
            m_dtShiftVal1.Columns.Add("Cell",System.Type.GetType("System.Int32"));
            m_dtShiftVal1.Columns.Add(SHIFTVAL_VALUE,System.Type.GetType("System.String"));
          }
          return CreateShiftList(1, m_dtShiftVal1);
        case 2:
          if( m_dtShiftVal2 == null ) {
            m_dtShiftVal2 = new DataTable("ShiftVal");
            m_dtShiftVal2.Columns.Add("Cell",System.Type.GetType("System.Int32"));
            m_dtShiftVal2.Columns.Add(SHIFTVAL_VALUE,System.Type.GetType("System.String"));
          }
          return CreateShiftList(2, m_dtShiftVal2);
        case 3:
          if( m_dtShiftVal3 == null ) {
            m_dtShiftVal3 = new DataTable("ShiftVal");
            m_dtShiftVal3.Columns.Add("Cell",System.Type.GetType("System.Int32"));
            m_dtShiftVal3.Columns.Add(SHIFTVAL_VALUE,System.Type.GetType("System.String"));
          }
          return CreateShiftList(3, m_dtShiftVal3);
        case 4:
          if( m_dtShiftVal4 == null ) {
            
            m_dtShiftVal4 = new DataTable("ShiftVal");
            m_dtShiftVal4.Columns.Add("Cell",System.Type.GetType("System.Int32"));
            m_dtShiftVal4.Columns.Add(SHIFTVAL_VALUE,System.Type.GetType("System.String"));
          }
          return CreateShiftList(4, m_dtShiftVal4);
      }

      return true;
    }

    /// <summary>
    /// Parses one cal-test line as NAME=VALUE, split at the first '='. Any name other than UNITS
    /// (compared case-insensitively) adds a row whose step is nPos, not a number taken from the
    /// name. Its value must hold four tab-separated fields for load, tolerance and the two prompts;
    /// a further tab and the text after it stay in the last field. Returns true when a row was
    /// added, and false for a line without '=' or for UNITS, which stops the reading loop in
    /// CreateCalTestTable.
    /// </summary>
    bool UpdateCalTestTable(string sInput, int nPos) {
      int nIndex;
      DataRow dr;
      string strVar, strVal;
      char[] splitchars = { '\t' };

      nIndex = sInput.IndexOf('=');
      if( nIndex == -1 )
        return false;

      strVar = sInput.Substring(0, nIndex);
      strVal = sInput.Substring(nIndex + 1);
      if( String.Compare(strVar, "UNITS", true) != 0 ) {
        dr = m_dtCalTest1.NewRow();

        string[] split = strVal.Split(splitchars , 4);
        dr[CALTEST_TESTLOAD] = split[0];
        dr[CALTEST_TOLERANCE] = split[1];
        dr[CALTEST_PROMPT1] = split[2];
        dr[CALTEST_PROMPT2] = split[3];
        dr[CALTEST_STEP] = nPos;

        m_dtCalTest1.Rows.Add(dr);
        return true;
      }

      // UpdateCalTestTableToDevice writes UNITS last, so every step row already exists when it
      // arrives and each row gets the units. The value is also stored in variable 90CALUNIT.
      UpdateValue("90CALUNIT", strVal, true);
      for( int nCount = 0; nCount < m_dtCalTest1.Rows.Count; nCount++ )
        m_dtCalTest1.Rows[nCount]["Units"] = strVal;

      return false;
    }

    /// <summary>
    /// Loads the cal-test table of scale 1 from the terminal; other scales do nothing and return
    /// true. The table is created before the connection and write-all checks, and an existing table
    /// returns at once, so the file is read only on the call that creates it. A call made while
    /// disconnected or during a write-all leaves the table created but empty. Returns false when
    /// the transfer fails or the downloaded file is missing, and true otherwise, even when parsing
    /// stopped early.
    /// </summary>
    bool CreateCalTestTable(int nScale) {
      string sPath;
      string sTemp;
      bool bFileDownRetVal;
      StreamReader rFile;
      string sInputLine;
      bool bResult = false;
      int nPos;

      switch(nScale) {
        case 1:
          if( m_dtCalTest1 == null ) {
            m_dtCalTest1 = new DataTable(CALFREE_TABLE);
            m_dtCalTest1.Columns.Add(CALTEST_STEP, System.Type.GetType("System.Int32"));
            m_dtCalTest1.Columns.Add(CALTEST_TESTLOAD, System.Type.GetType("System.Double"));
            m_dtCalTest1.Columns.Add("Units", System.Type.GetType("System.String"));
            m_dtCalTest1.Columns.Add(CALTEST_TOLERANCE, System.Type.GetType("System.Double"));
            m_dtCalTest1.Columns.Add(CALTEST_PROMPT1, System.Type.GetType("System.String"));
            m_dtCalTest1.Columns.Add(CALTEST_PROMPT2, System.Type.GetType("System.String"));
          } else {
            return true;
          }

          if( TerminalConnected == false )
            return true;

          if( m_bWriteAllInProgress == true )
            return true;
          
          if (IsEthernetConnection == false) {
            bFileDownRetVal = DownloadTableThroughSerial(CALTEST1_TABLE_FILE, DEVICE_CALTEST1_TABLE_FILE);
            if( !bFileDownRetVal )
              return false;
          } else {
            // Ethernet transfer arguments form one comma-separated string that starts with an
            // empty field, followed by the ram: path, WorkingDir, the local file name and the
            // read-all flag.
            sTemp = ",ram:\\CalTest1.cfg," + WorkingDir + ",CalTest1.cfg," + m_bReadAllInProgress.ToString();
            bFileDownRetVal = (bool)productTalkHandler.Invoke((int)Action.DOWNLOAD_FILE, sTemp ); 
            if( !bFileDownRetVal )
              return false;
          }

          // Both transfer routes are expected to leave CalTest1.cfg in WorkingDir, where it is
          // read and then deleted.
          sPath = WorkingDir  + "\\CalTest1.cfg";
          if (File.Exists(sPath) == false) {
            Console.WriteLine("{0} does not exist.", sPath);
            return false;
          }

          // Open the file to read from.
          rFile = new StreamReader(sPath,   InSiteEncoding);
          bResult = false;
          nPos = 0;
          string sNewString;
          // Lines are numbered from 1 in file order and passed through ReplaceSpecialCharacters
          // before parsing, and each row's step is its line number. Reading stops at the first
          // line UpdateCalTestTable rejects.
          while ((sInputLine = rFile.ReadLine()) != null) {
            Console.WriteLine(sInputLine);
            sNewString = ReplaceSpecialCharacters(sInputLine);
            bResult = UpdateCalTestTable(sNewString, ++nPos);
            if( bResult == false ) {
              break;
            }
          }

          Console.WriteLine("The end of the stream has been reached.");
          rFile.Close();
          File.Delete(sPath);
          break;
      }

      return true;
    }

    /// <summary>
    /// Creates, for scale 1 to 4, a table with Cell, serial and output columns and m_nCalFreeCount
    /// rows numbered from 1, leaving serial and output empty. Nothing is read from the terminal,
    /// and an existing table is kept as it is, so a later change of m_nCalFreeCount does not resize
    /// it. Always returns true.
    /// </summary>
    bool CreateCalFREETable(int nScale) {
      int nCount;
      switch (nScale) {
        case 1:
          if (m_dtCalFree1 == null) {
            DataRow dr;
            m_dtCalFree1 = new DataTable(CALFREE_TABLE);
            m_dtCalFree1.Columns.Add("Cell", System.Type.GetType("System.Int32"));
            m_dtCalFree1.Columns.Add(CALFREE_SERIAL, System.Type.GetType("System.String"));
            m_dtCalFree1.Columns.Add(CALFREE_OUTPUT, System.Type.GetType("System.Double"));
            for (nCount = 0; nCount < m_nCalFreeCount; nCount++) {
              dr = m_dtCalFree1.NewRow();
              dr["Cell"] = nCount + 1;
              m_dtCalFree1.Rows.Add(dr);
            }

          }

          break;
        case 2:
          if (m_dtCalFree2 == null) {
            DataRow dr;
            m_dtCalFree2 = new DataTable(CALFREE_TABLE);
            m_dtCalFree2.Columns.Add("Cell", System.Type.GetType("System.Int32"));
            m_dtCalFree2.Columns.Add(CALFREE_SERIAL, System.Type.GetType("System.String"));
            m_dtCalFree2.Columns.Add(CALFREE_OUTPUT, System.Type.GetType("System.Double"));
            for (nCount = 0; nCount < m_nCalFreeCount; nCount++) {
              dr = m_dtCalFree2.NewRow();
              dr["Cell"] = nCount + 1;
              m_dtCalFree2.Rows.Add(dr);
            }

          }
          break;
        case 3:

          if (m_dtCalFree3 == null) {
            DataRow dr;
            m_dtCalFree3 = new DataTable(CALFREE_TABLE);
            m_dtCalFree3.Columns.Add("Cell", System.Type.GetType("System.Int32"));
            m_dtCalFree3.Columns.Add(CALFREE_SERIAL, System.Type.GetType("System.String"));
            m_dtCalFree3.Columns.Add(CALFREE_OUTPUT, System.Type.GetType("System.Double"));
            for (nCount = 0; nCount < m_nCalFreeCount; nCount++) {
              dr = m_dtCalFree3.NewRow();
              dr["Cell"] = nCount + 1;
              m_dtCalFree3.Rows.Add(dr);
            }

          }

          break;
        case 4:

          if (m_dtCalFree4 == null) {
            DataRow dr;
            m_dtCalFree4 = new DataTable(CALFREE_TABLE);
            m_dtCalFree4.Columns.Add("Cell", System.Type.GetType("System.Int32"));
            m_dtCalFree4.Columns.Add(CALFREE_SERIAL, System.Type.GetType("System.String"));
            m_dtCalFree4.Columns.Add(CALFREE_OUTPUT, System.Type.GetType("System.Double"));
            for (nCount = 0; nCount < m_nCalFreeCount; nCount++) {
              dr = m_dtCalFree4.NewRow();
              dr["Cell"] = nCount + 1;
              m_dtCalFree4.Rows.Add(dr);
            }
          }

          break;
      }

      return true;
    }

    /// <summary>
    /// Writes the shift values of one scale back to variable CX&lt;scale&gt;01 as one
    /// space-separated list. Each row value is multiplied by 16777216 (2^24), so 0.5 becomes
    /// 8388608, and a blank cell counts as 0. With fewer than MAX_POWERCELLS rows, "0" entries fill
    /// the list up to that length; with more rows nothing is added or removed. A non-numeric value
    /// throws out of this method before SetVariable, so nothing is written, and UpdateTable catches
    /// the exception.
    /// </summary>
    void UpdateShiftValues(int nScale, DataTable dtTable) {
      int nShiftValLength;
      int nShiftVal;
      string strShiftList = "";
      double dTemp, dPer;
      string sVal, varName;

      nShiftValLength = (dtTable.Rows.Count);
      for( nShiftVal = 0; nShiftVal < nShiftValLength; nShiftVal++) {
        sVal = dtTable.Rows[nShiftVal][SHIFTVAL_VALUE].ToString();
        if(sVal.Trim().Length <= 0) {
          sVal = "0";
        }
        dPer = Convert.ToDouble(sVal);
        dTemp = dPer * 16777216.0;
        strShiftList += dTemp.ToString();
        strShiftList += " ";
      }
      for(; nShiftVal < MAX_POWERCELLS; nShiftVal++) {
        strShiftList += "0";
        strShiftList += " ";
      }
      strShiftList.Trim();

      varName = "CX" + nScale.ToString("D2") +"01";
      SetVariable(varName, strShiftList);
    }

    /// <summary>
    /// Writes m_dtCalTest1 to a temporary CalTest1.cfg in the same NAME=VALUE form that
    /// CreateCalTestTable reads, and sends it to the terminal. The column-count and progress calls
    /// bracket the work. On an exception the progress indicator is hidden, but the column count is
    /// not set back.
    /// </summary>
    void UpdateCalTestTableToDevice() {
      string sInputLine;
      string sPath;

      try {
        if( TerminalConnected ) {
          productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "1977");
          productTalkHandler.Invoke((int)Action.SHOW_PROGRESS,"");

          sPath = WorkingDir  + "\\CalTest1.cfg";
          FileStream fs1 = new FileStream(sPath, FileMode.Create);
          StreamWriter calTestTable = new StreamWriter(fs1, InSiteEncoding);

          int nCount;
          if( m_dtCalTest1 == null )
            nCount = 0;
          else
            nCount = m_dtCalTest1.Rows.Count;
          
          // Steps are named STEP_01, STEP_02 and so on by row order, not by the step column.
          // UndoReplaceSpecialCharacters is applied here, where ReplaceSpecialCharacters was
          // applied on reading.
          for( int i = 1; i <= nCount; i++) {
            sInputLine = "STEP_" + i.ToString("D2") + "=" + m_dtCalTest1.Rows[i - 1][CALTEST_TESTLOAD] + "\t" +
                                                            m_dtCalTest1.Rows[i - 1][CALTEST_TOLERANCE] + "\t" +
                                                            m_dtCalTest1.Rows[i - 1][CALTEST_PROMPT1]  + "\t" +
                                                            m_dtCalTest1.Rows[i - 1][CALTEST_PROMPT2];
            
            sInputLine = UndoReplaceSpecialCharacters(sInputLine);
            calTestTable.WriteLine(sInputLine);
          }

          // UNITS goes last because the reader stops at it and applies it to the rows already
          // read.
          sInputLine = "UNITS=" + GetCurrentValue("90CALUNIT", true);
          calTestTable.WriteLine(sInputLine);
          calTestTable.Flush();
          calTestTable.Close();  
          fs1.Close();

          if (IsEthernetConnection == false) {
            UpLoadTableThroughSerial(CALTEST1_TABLE_FILE, DEVICE_CALTEST1_TABLE_FILE);
          } else {
            // Upload arguments put the local folder and file first, then an empty field, the ram:
            // path and the write-all flag.
            sInputLine = WorkingDir + ",CalTest1.cfg,,ram:\\CalTest1.cfg," + m_bWriteAllInProgress.ToString();
            productTalkHandler.Invoke((int)Action.UPLOAD_FILE, sInputLine);
          }
          File.Delete(WorkingDir  + "\\CalTest1.cfg");
        } else {
          // Offline, edits are only committed in memory.
          if( null != m_dtCalTest1 )
            m_dtCalTest1.AcceptChanges();
        }

        productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "33");
        productTalkHandler.Invoke((int)Action.HIDE_PROGRESS,"");
      }
      catch(Exception e) {
        Console.WriteLine("IND560 UpdateCalTestTableToDevice() " + e.Message);
        productTalkHandler.Invoke((int)Action.HIDE_PROGRESS,"");
      }
    }

    /// <summary>
    /// Writes the table named by m_nLoadedTable back to the terminal. sTable matters only for the
    /// change and maintenance tables, whose upload runs only when it is blank. Any exception is
    /// logged and swallowed. After the switch, including after a caught exception, m_nLoadedTable
    /// returns to TABLE_NO_TABLE, the column count is set to "33" and progress is hidden. The early
    /// returns in the DIO case skip these steps.
    /// </summary>
    public void UpdateTable(string sTable) {
      string sInputLine, strTemp;
      int nRowCount;
      int nDIOCounter;
      int nMin,nMax;

      DataRow[] rows;
      string strExp;
      int nDIOTotal;
      int nCount;

      int nDev1, nDev2, nChannel;
      int nIndex;
      int i;

      try {
        switch (m_nLoadedTable) {
          case EXCALTABLES.TABLE_DISCRETE_INPUT:
          case EXCALTABLES.TABLE_DISCRETE_OUTPUT:

            // Write the DIO tables
            if (null == m_dtDIOTable)
              return;

            productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "1977");
            productTalkHandler.Invoke((int)Action.SHOW_PROGRESS, "");

            // DIO entries go one per slot into variables ll0102 through ll0199, and ll0101
            // receives the entry count at the end. Inputs come first, then outputs, then rows with
            // DIOValidity 3.
            nMax = 99;
            nMin = 2;

            nRowCount = 0;
            nDIOCounter = nMin;

            strExp = "Location<> ''";
            // Only rows with a non-empty Location are written.
            rows = m_dtDIOInputTable.Select(strExp);
            nDIOTotal = rows.Length;
            nRowCount += nDIOTotal;
            for (nCount = 0; nCount < nDIOTotal; nCount++) {
              string varName = "ll01" + nDIOCounter.ToString("D2");
              string sValue;
              strTemp = rows[nCount][DIO_POLARITY].ToString();
              if (strTemp == "+")
                sValue = "e";
              else
                sValue = "u";

              // Location must be three dot-separated integers, read as nDev1, nDev2 and nChannel.
              // Without two dots Substring throws, and the outer catch ends the whole write.
              strTemp = rows[nCount][DIO_LOCATION].ToString();
              nIndex = strTemp.IndexOf(".");
              sInputLine = strTemp.Substring(0, nIndex);
              nDev1 = Convert.ToInt32(sInputLine);

              strTemp = strTemp.Substring(nIndex + 1);
              nIndex = strTemp.IndexOf(".");
              sInputLine = strTemp.Substring(0, nIndex);
              nDev2 = Convert.ToInt32(sInputLine);

              strTemp = strTemp.Substring(nIndex + 1);
              sInputLine = strTemp;
              nChannel = Convert.ToInt32(sInputLine);

              // A zero first part selects a di point built from the second part and the channel.
              // Any other first part selects an ri point built from the first part and the
              // channel: "0.1.3" gives di0103 and "2.0.4" gives ri0204.
              if (nDev1 == 0) 
                sInputLine = "di" + nDev2.ToString("D2") + nChannel.ToString("D2");
              else
                sInputLine = "ri" + nDev1.ToString("D2") + nChannel.ToString("D2");

              // An input entry is the polarity letter, a space, the point, a comma and the
              // assignment, lower-cased as a whole.
              sValue = sValue + " " + sInputLine;
              strTemp = rows[nCount][DIO_ASSN_INDEX].ToString();
              sValue = sValue + "," + strTemp;

              SetVariable(varName, sValue.ToLower());
              ++nDIOCounter;

              // Once slot 99 is used, the method returns without writing ll0101, clearing slots or
              // resetting m_nLoadedTable.
              if (nDIOCounter > nMax) {
                productTalkHandler.Invoke((int)Action.HIDE_PROGRESS, "");
                return;
              }
            }

            strExp = "Location<> ''";
            rows = m_dtDIOOutputTable.Select(strExp);
            nDIOTotal = rows.Length;
            nRowCount += nDIOTotal;
            for (nCount = 0; nCount < nDIOTotal; nCount++) {
              string varName = "ll01" + nDIOCounter.ToString("D2");
              string sValue = "e";

              strTemp = rows[nCount][DIO_LOCATION].ToString();
              nIndex = strTemp.IndexOf(".");
              sInputLine = strTemp.Substring(0, nIndex);
              nDev1 = Convert.ToInt32(sInputLine);

              strTemp = strTemp.Substring(nIndex + 1);
              nIndex = strTemp.IndexOf(".");
              sInputLine = strTemp.Substring(0, nIndex);
              nDev2 = Convert.ToInt32(sInputLine);

              strTemp = strTemp.Substring(nIndex + 1);
              sInputLine = strTemp;
              nChannel = Convert.ToInt32(sInputLine);
              // Output channels up to 6 are shifted by 4, so "0.1.2" gives di0106; higher channels
              // are used as they are.
              if( nChannel <= 6 ) 
                nChannel += 4;
              
              if (nDev1 == 0) 
                sInputLine = "di" + nDev2.ToString("D2") + nChannel.ToString("D2");
              else
                sInputLine = "ri" + nDev1.ToString("D2") + nChannel.ToString("D2");

              sValue += " ";
              strTemp = rows[nCount][DIO_CHANNEL_INDEX].ToString();
              strTemp = rows[nCount][DIO_ASSN_INDEX].ToString();
              // Output entries put the assignment before the point, the reverse of inputs: "e
              // <assignment>,di0106".
              sValue = sValue + strTemp + "," + sInputLine;
              SetVariable(varName, sValue.ToLower());
              ++nDIOCounter;

              if (nDIOCounter > nMax) {
                productTalkHandler.Invoke((int)Action.HIDE_PROGRESS, "");
                return;
              }
            }

            strExp = "DIOValidity= 3";
            rows = m_dtDIOTable.Select(strExp);
            nDIOTotal = rows.Length;
            nRowCount += nDIOTotal;
            // Rows with DIOValidity 3 are written back from their original value, changed only by
            // lower-casing.
            for (nCount = 0; nCount < nDIOTotal; nCount++) {
              string varName = "ll01" + nDIOCounter.ToString("D2");
              sInputLine = rows[nCount][DIO_ORIG_VALUE].ToString();
              SetVariable(varName, sInputLine.ToLower());
              
              ++nDIOCounter;
              
              if (nDIOCounter > nMax) {
                productTalkHandler.Invoke((int)Action.HIDE_PROGRESS, "");
                return;
              }
            }
            // Slots after the last entry, up to 99, are set to empty strings, so no earlier entry
            // is left in them.
            for (i = nDIOCounter; i <= nMax; i++) {
              string varName = "ll01" + i.ToString("D2");
              SetVariable(varName, "");
            }
            // nRowCount adds each group's full size. This line is reached only when every entry
            // fit, so the count equals the number of slots written.
            SetVariable("ll0101", nRowCount.ToString());
            break;
          case EXCALTABLES.TABLE_CHANGE:
            // Uploads a newly created, zero-length Change.csv to gen:\Change.csv, then deletes the
            // local copy.
            if (TerminalConnected && sTable.Trim().Length <= 0) {
              productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "1977");
              productTalkHandler.Invoke((int)Action.SHOW_PROGRESS, "");
              string varName = WorkingDir + "\\Change.csv";
              FileStream fs = new FileStream(varName, FileMode.Create);
              fs.Close();
              
              if (IsEthernetConnection == false) {
                UpLoadTableThroughSerial(CHANGE_TABLE_FILE, DEVICE_CHANGE_TABLE_FILE);
              } else {
                varName = WorkingDir + ",Change.csv,,gen:\\Change.csv," + m_bWriteAllInProgress.ToString();
                productTalkHandler.Invoke((int)Action.UPLOAD_FILE, varName);
              }
              File.Delete(WorkingDir + "\\Change.csv");
            }
            break;
          case EXCALTABLES.TABLE_MAINTENANCE:
            // Same steps as the change table, with an empty Maint.csv sent to gen:\Maint.csv.
            if (TerminalConnected && sTable.Trim().Length <= 0) {
              productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "1977");
              productTalkHandler.Invoke((int)Action.SHOW_PROGRESS, "");
              string varName = WorkingDir + "\\Maint.csv";
              FileStream fs = new FileStream(varName, FileMode.Create);
              fs.Close();
              
              if (IsEthernetConnection == false) {
                UpLoadTableThroughSerial(MAINT_TABLE_FILE, DEVICE_MAINT_TABLE_FILE);
              } else {
                varName = WorkingDir + ",Maint.csv,,gen:\\Maint.csv," + m_bWriteAllInProgress.ToString();
                productTalkHandler.Invoke((int)Action.UPLOAD_FILE, varName);
              }
              File.Delete(WorkingDir + "\\Maint.csv");
            }
            break;
          // Scale 1 only; the called method makes its own connection check.
          case EXCALTABLES.TABLE_CALTEST1:
            UpdateCalTestTableToDevice();
            break;
          // Shift values are sent as variables with no connection check here.
          case EXCALTABLES.TABLE_SHIFTVAL1:
            UpdateShiftValues(1, m_dtShiftVal1);
            break;
          case EXCALTABLES.TABLE_SHIFTVAL2:
            UpdateShiftValues(2, m_dtShiftVal2);
            break;
          case EXCALTABLES.TABLE_SHIFTVAL3:
            UpdateShiftValues(3, m_dtShiftVal3);
            break;
          case EXCALTABLES.TABLE_SHIFTVAL4:
            UpdateShiftValues(4, m_dtShiftVal4);
            break;
          case EXCALTABLES.TABLE_TARETABLE:
            // Each row becomes one little-endian binary record in this order: Int32 ID, Int32 unit
            // position, Double tare, description bytes, Int32 N, Double total. When disconnected,
            // pending changes are only accepted in memory.
            if (TerminalConnected && null != m_dtTareTable) {
              productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "1977");
              productTalkHandler.Invoke((int)Action.SHOW_PROGRESS, "");
              sInputLine = WorkingDir + "\\Tare.bin";
              FileStream fs1 = new FileStream(sInputLine, FileMode.Create);
              BinaryWriter w = new BinaryWriter(fs1);
              DataRowCollection drc = m_dtTareTable.Rows;
              DataRow dr;
              string strDesc;
              // One TareTable is reused for every row, and its fields are overwritten before each
              // write.
              TareTable tarTable = new TareTable(TAR_DESC_SIZE);
              for (nCount = 0; nCount < drc.Count; nCount++) {
                dr = drc[nCount];
                tarTable.nTareID = Convert.ToInt32(dr["ID"]);
                tarTable.nUnit = Convert.ToInt32(dr["UnitsPos"]);
                strDesc = dr["Description"].ToString();
                strDesc = UndoReplaceSpecialCharacters(strDesc);
                // Descriptions are padded with NULs to TAR_DESC_SIZE characters so every record
                // has the same length. Longer text is cut to TAR_DESC_SIZE characters.
                strDesc = strDesc.PadRight(TAR_DESC_SIZE, '\0').Substring(0, TAR_DESC_SIZE);
                // The padding counts characters, so the byte length of each description depends on
                // InSiteEncoding.
                tarTable.caDesctiption = InSiteEncoding.GetBytes(strDesc);
                tarTable.nNValue = Convert.ToInt32(dr["N"]);
                tarTable.dTareWeight = Convert.ToDouble(dr["Tare"]);
                tarTable.dTotal = Convert.ToDouble(dr["Total"]);
                w.Write(tarTable.nTareID);
                w.Write(tarTable.nUnit);
                w.Write(tarTable.dTareWeight);
                w.Write(tarTable.caDesctiption);
                w.Write(tarTable.nNValue);
                w.Write(tarTable.dTotal);
              }
              // After the rows, one record from a newly constructed TareTable is written, with
              // whatever values its constructor gives.
              tarTable = new TareTable(TAR_DESC_SIZE);
              w.Write(tarTable.nTareID);
              w.Write(tarTable.nUnit);
              w.Write(tarTable.dTareWeight);
              w.Write(tarTable.caDesctiption);
              w.Write(tarTable.nNValue);
              w.Write(tarTable.dTotal);
              w.Flush();
              w.Close();
              fs1.Close();
              
              if (IsEthernetConnection == false) {
                UpLoadTableThroughSerial(TARE_TABLE_FILE, DEVICE_TARE_TABLE_FILE);
              } else {
                sInputLine = WorkingDir + ",Tare.bin,,flash:\\Tare.bin," + m_bWriteAllInProgress.ToString();
                productTalkHandler.Invoke((int)Action.UPLOAD_FILE, sInputLine);
              }
              // The local file is deleted whatever the transfer returned.
              File.Delete(WorkingDir + "\\Tare.bin");

            } else if( null != m_dtTareTable )
              m_dtTareTable.AcceptChanges();
            break;
          case EXCALTABLES.TABLE_CONTAINERTABLE:
            // Container records match tare records, with Double minimum and maximum tare weights
            // inserted after the tare.
            if (TerminalConnected && null != m_dtContainerTable) {
              productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "1977");
              productTalkHandler.Invoke((int)Action.SHOW_PROGRESS, "");
              sInputLine = WorkingDir + "\\Cont.bin";
              FileStream fs1 = new FileStream(sInputLine, FileMode.Create);
              BinaryWriter w = new BinaryWriter(fs1);
              DataRowCollection drc = m_dtContainerTable.Rows;
              DataRow dr;
              string strDesc;
              ContainerTareTable tarTable = new ContainerTareTable(TAR_DESC_SIZE);
              for (nCount = 0; nCount < drc.Count; nCount++) {
                dr = drc[nCount];
                tarTable.nTareID = Convert.ToInt32(dr["ID"]);
                tarTable.nUnit = Convert.ToInt32(dr["UnitsPos"]);
                strDesc = dr["Description"].ToString();
                strDesc = UndoReplaceSpecialCharacters(strDesc);
                strDesc = strDesc.PadRight(TAR_DESC_SIZE, '\0').Substring(0, TAR_DESC_SIZE);
                tarTable.caDesctiption = InSiteEncoding.GetBytes(strDesc);
                tarTable.nNValue = Convert.ToInt32(dr["N"]);
                tarTable.dTareWeight = Convert.ToDouble(dr["Tare"]);
                tarTable.dMinTareWeight = Convert.ToDouble(dr[CONTAINER_MINWT]);
                tarTable.dMaxTareWeight = Convert.ToDouble(dr[CONTAINER_MAXWT]);
                tarTable.dTotal = Convert.ToDouble(dr["Total"]);
                w.Write(tarTable.nTareID);
                w.Write(tarTable.nUnit);
                w.Write(tarTable.dTareWeight);
                w.Write(tarTable.dMinTareWeight);
                w.Write(tarTable.dMaxTareWeight);
                w.Write(tarTable.caDesctiption);
                w.Write(tarTable.nNValue);
                w.Write(tarTable.dTotal);
              }
              tarTable = new ContainerTareTable(TAR_DESC_SIZE);
              w.Write(tarTable.nTareID);
              w.Write(tarTable.nUnit);
              w.Write(tarTable.dTareWeight);
              w.Write(tarTable.dMinTareWeight);
              w.Write(tarTable.dMaxTareWeight);
              w.Write(tarTable.caDesctiption);
              w.Write(tarTable.nNValue);
              w.Write(tarTable.dTotal);
              w.Flush();
              w.Close();
              fs1.Close();
              
              if (IsEthernetConnection == false) {
                UpLoadTableThroughSerial(CONTAINER_TABLE_FILE, DEVICE_CONTAINER_TABLE_FILE);
              } else {
                sInputLine = WorkingDir + ",Cont.bin,,flash:\\Cont.bin," + m_bWriteAllInProgress.ToString();
                productTalkHandler.Invoke((int)Action.UPLOAD_FILE, sInputLine);
              }
              File.Delete(WorkingDir + "\\Cont.bin");
            } else if( null != m_dtContainerTable )
              m_dtContainerTable.AcceptChanges();
            break;
          case EXCALTABLES.TABLE_TARGETTABLE:
            // Target records hold Int32 ID and Int32 unit position, then Doubles for target (kept
            // in dTareWeight), spill, plus and minus tolerance and fine, and end with the
            // description. They have no N or total.
            if (TerminalConnected && null != m_dtTargetTable) {
              productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "1977");
              productTalkHandler.Invoke((int)Action.SHOW_PROGRESS, "");
              sInputLine = WorkingDir + "\\Target.bin";
              FileStream fs1 = new FileStream(sInputLine, FileMode.Create);
              BinaryWriter w = new BinaryWriter(fs1);
              DataRowCollection drc = m_dtTargetTable.Rows;
              DataRow dr;
              string strDesc;
              TargetTable tarTable = new TargetTable(TAR_DESC_SIZE);
              for (nCount = 0; nCount < drc.Count; nCount++) {
                dr = drc[nCount];
                tarTable.nTareID = Convert.ToInt32(dr["ID"]);
                tarTable.nUnit = Convert.ToInt32(dr["UnitsPos"]);
                tarTable.dTareWeight = Convert.ToDouble(dr[TARGET_TARGET]);
                tarTable.dSpill = Convert.ToDouble(dr[TARGET_SPILL]);
                tarTable.dPlusTol = Convert.ToDouble(dr[TARGET_PTOL]);
                tarTable.dMinusTol = Convert.ToDouble(dr[TARGET_MTOL]);
                tarTable.dFine = Convert.ToDouble(dr[TARGET_FINE]);
                strDesc = dr["Description"].ToString();
                strDesc = UndoReplaceSpecialCharacters(strDesc);
                strDesc = strDesc.PadRight(TAR_DESC_SIZE, '\0').Substring(0, TAR_DESC_SIZE);
                tarTable.caDesctiption = InSiteEncoding.GetBytes(strDesc);
                w.Write(tarTable.nTareID);
                w.Write(tarTable.nUnit);
                w.Write(tarTable.dTareWeight);
                w.Write(tarTable.dSpill);
                w.Write(tarTable.dPlusTol);
                w.Write(tarTable.dMinusTol);
                w.Write(tarTable.dFine);
                w.Write(tarTable.caDesctiption);
              }
              // As with the other tables, a default-constructed record follows the rows.
              tarTable = new TargetTable(TAR_DESC_SIZE);
              w.Write(tarTable.nTareID);
              w.Write(tarTable.nUnit);
              w.Write(tarTable.dTareWeight);
              w.Write(tarTable.dSpill);
              w.Write(tarTable.dPlusTol);
              w.Write(tarTable.dMinusTol);
              w.Write(tarTable.dFine);
              w.Write(tarTable.caDesctiption);
              w.Flush();
              w.Close();
              fs1.Close();
              
              if (IsEthernetConnection == false) {
                UpLoadTableThroughSerial(TARGET_TABLE_FILE, DEVICE_TARGET_TABLE_FILE);
              } else {
                sInputLine = WorkingDir + ",Target.bin,,flash:\\Target.bin," + m_bWriteAllInProgress.ToString();
                productTalkHandler.Invoke((int)Action.UPLOAD_FILE, sInputLine);
              }
              File.Delete(WorkingDir + "\\Target.bin");
            } else if( null != m_dtTargetTable )
              m_dtTargetTable.AcceptChanges();
            break;
          // CalFREE tables have no write-back; only the reset below happens.
          case EXCALTABLES.TABLE_CALFREE1:
            break;
          case EXCALTABLES.TABLE_CALFREE2:
            break;
          case EXCALTABLES.TABLE_CALFREE3:
            break;
          case EXCALTABLES.TABLE_CALFREE4:
            break;
        }
      } catch
      (Exception e) {
        Console.WriteLine("IND560 UpdateTable " + e.Message);
      }

      // Runs after every case that did not return early, even after a caught exception, so the
      // next call needs m_nLoadedTable set again.
      m_nLoadedTable = EXCALTABLES.TABLE_NO_TABLE;
      productTalkHandler.Invoke(CONTAINER_TABLE_COL_COUNT, "33");
      productTalkHandler.Invoke((int)Action.HIDE_PROGRESS, "");
    }

    #region Public Members

    public string ServerName {
      get {
        return m_sServerName;
      }
      set {
        m_sServerName = value;
      }
    }

    /// <summary>
    /// Calls ClearConfigDetails, then keeps m_bReadAllInProgress true for the length of
    /// ReadAllDataFromTerminal, so each Ethernet download made meanwhile, such as the cal-test one,
    /// carries true. The flag is cleared only when that call returns normally.
    /// </summary>
    public void ReadAllFromTerminal()
    {
      ClearConfigDetails();
      
      m_bReadAllInProgress = true;
      ReadAllDataFromTerminal();
      m_bReadAllInProgress = false;
    }
    #endregion Public Members
  }
}
