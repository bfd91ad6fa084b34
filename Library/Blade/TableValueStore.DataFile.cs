/*
 * Loads a product parameter file into the store's update, tare, target and calibration-test
 * tables, and writes those tables back out as indented XML. It also decodes replies from a
 * connected terminal and converts raw values according to each variable's data type.
 * ReadFromDataXML and WriteToDataXML mirror each other: the writer packs each tare, target and
 * calibration row into one comma-separated string. The reader splits such strings with
 * GetStringCollectionFromCSV, and each Update* helper accepts a record only when it has an exact
 * field count. State is shared through the partial class's fields: the m_dt* tables, the header
 * strings behind the properties, m_bIsModified, and the login and readiness flags that
 * ProcessDataFromTerminal sets. ClearUpdateValues resets the header values and drops the per-file
 * tables; a later read rebuilds them through the table-creation calls.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using Blade;
namespace Blade
{

/// <summary>
/// Class to handle and manipulate terminal parameter data.
/// </summary>
public partial class TableValueStore 
{
    /// <summary>
    /// Replaces the update rows, the tare and target tables, the four calibration-test tables and
    /// Notes with the contents of a saved file. It returns false after a message box when the file
    /// cannot be opened, Header is missing, the product differs, or anything throws. It also
    /// returns false when a table-list creation call fails. Otherwise it returns true.
    /// </summary>
    public bool ReadFromDataXML(String sFileName)
    {
        try 
        {
            // An empty name returns false without a message. A null name throws on Length, which
            // the outer catch reports as a message box before returning false.
            if (sFileName.Length <= 0)
                return false;
            
            DataTable dtTemp;
            string sTemp;
            DataSet m_dsPdtDataXML;
            // The dataset is local to this call, and "Update" is only its DataSet name.
            // DecryptFile below is given it and the file name, and every table looked up
            // afterwards comes from it.
            m_dsPdtDataXML = new DataSet("Update");

            FileStream fs;
            try
            {
                // The stream is opened only to check that the file can be read, and it is closed
                // at once. A missing or locked file is reported here with the exception's message,
                // and false is returned before DecryptFile runs.
                fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
            }
            catch (Exception fEx)
            {
                string sMsg = fEx.Message; 
                MessageBox.Show(sMsg,"Blade",MessageBoxButtons.OK,MessageBoxIcon.Error);
                Console.WriteLine(fEx.Message);
                return false;
            }
            fs.Close();
            InsiteSecurity.SecurityUtils.DecryptFile( m_dsPdtDataXML,sFileName );

            // Header's first row supplies version, dates, user and product. A Header table with no
            // rows makes Rows[0] throw, which the outer catch reports.
            dtTemp = m_dsPdtDataXML.Tables["Header"];
            if (dtTemp == null)
            {
                string sMsg = "Unable to read File. File '" + sFileName + "' is Invalid / Corrupted"; 
                MessageBox.Show(sMsg,"Blade",MessageBoxButtons.OK,MessageBoxIcon.Error);
                return false;

            }
            // These properties are set before the product check. A file belonging to another
            // product therefore still changes SavedFileVersion, CreatedDate, ModifiedDate and
            // User, even though the call returns false.
            SavedFileVersion = dtTemp.Rows[0]["Version"].ToString();
            CreatedDate = dtTemp.Rows[0]["Created"].ToString();
            ModifiedDate = dtTemp.Rows[0]["Modified"].ToString();
            User = dtTemp.Rows[0]["User"].ToString();

            sTemp = dtTemp.Rows[0]["Product"].ToString();

            dtTemp = m_dsPdtDataXML.Tables["Variable"];

            // String.Compare here is case-sensitive, so any difference from PRODUCT_NAME,
            // including letter case, rejects the file.
            if( String.Compare(sTemp, PRODUCT_NAME ) != 0 )
            {
                sTemp = "Unable to read File. File '" + sFileName + "' belongs to product " + sTemp; 
                MessageBox.Show(sTemp,"Blade",MessageBoxButtons.OK,MessageBoxIcon.Error);
                return false;
            }
            // A file without a Variable table returns true here. The update rows and every other
            // table are left as they were.
            if (dtTemp == null)
                return true;
            // The existing update rows are discarded. Each Variable row becomes a new update row
            // whose ModifiedValue and CHANGE_VALUE both take the file's value, with DefaultValue
            // left empty.
            m_dtUpdate.Rows.Clear();


            for (int iRow = 0; iRow < dtTemp.Rows.Count; iRow++)
            {
                DataRow dtNew;
                dtNew = m_dtUpdate.NewRow();

                dtNew["ID"] = dtTemp.Rows[iRow]["ID"];
                dtNew["ModifiedValue"] = dtTemp.Rows[iRow][CHANGE_VALUE];
                dtNew[CHANGE_VALUE] = dtTemp.Rows[iRow][CHANGE_VALUE];
                dtNew["DefaultValue"] = "";
                m_dtUpdate.Rows.Add(dtNew);
            }
          
            bool bReturn;
            // CreateTareTableList runs before any tare record is added, because UpdateTareTable
            // appends to m_dtTareTable. If it returns false, the load stops with the update rows
            // already replaced.
            bReturn = CreateTareTableList();
            if( !bReturn )
            {
                return false;
            }

            dtTemp = m_dsPdtDataXML.Tables[TARE_TABLE];
            if (dtTemp != null)
            {
                // Each tare element's ID column carries the whole quoted CSV record that
                // WriteToDataXML wrote, not just an identifier. UpdateTareTable splits it and
                // silently skips a record that does not have exactly nine fields.
                DataRowCollection rowCollection = dtTemp.Rows;
                for (int iRow = 0; iRow < rowCollection.Count; iRow++)
                {
                    DataRow row = rowCollection[iRow];
                    string rowString = row["ID"].ToString();
                    UpdateTareTable(rowString);
                }
            }

            bReturn = CreateTargetTableList();
            if( !bReturn )
            {
                return false;
            }

            // Target records are handled the same way as tare records. Each ID value is a full
            // nine-field CSV record, passed whole to UpdateTargetTable.
            dtTemp = m_dsPdtDataXML.Tables[TARGET_TABLE];
            if (dtTemp != null)
            {
                DataRowCollection rowCollection = dtTemp.Rows;
                for (int iRow = 0; iRow < rowCollection.Count; iRow++)
                {
                    DataRow row = rowCollection[iRow];
                    string rowString = row["ID"].ToString();
                    UpdateTargetTable(rowString);
                }
            }


            // Each calibration table name comes from formatting m_sCalText with the scale as one
            // digit, so scales 1 to 4 each get their own name. The field is nulled and
            // CreateCalTestTable runs before the field is read as an argument, so the table that
            // call leaves in the field is the one filled. A file without this scale's table adds
            // no rows.
            int nScale = 1;
            sTemp = String.Format(m_sCalText, nScale.ToString("D1"));
            dtTemp = m_dsPdtDataXML.Tables[sTemp];
            m_dtCalTest1 = null;
            CreateCalTestTable(nScale);
            UpdateCalibrationTestFromFile( nScale, dtTemp, m_dtCalTest1 );


            // Scales 2, 3 and 4 repeat the same three steps, each against its own m_dtCalTest
            // field.
            nScale = 2;
            sTemp = String.Format(m_sCalText, nScale.ToString("D1"));
            dtTemp = m_dsPdtDataXML.Tables[sTemp];
            m_dtCalTest2 = null;
            CreateCalTestTable(nScale);
            UpdateCalibrationTestFromFile( nScale, dtTemp, m_dtCalTest2 );


            nScale = 3;
            sTemp = String.Format(m_sCalText, nScale.ToString("D1"));
            dtTemp = m_dsPdtDataXML.Tables[sTemp];
            m_dtCalTest3 = null;
            CreateCalTestTable(nScale);
            UpdateCalibrationTestFromFile( nScale, dtTemp, m_dtCalTest3 );


            nScale = 4;
            sTemp = String.Format(m_sCalText, nScale.ToString("D1"));
            dtTemp = m_dsPdtDataXML.Tables[sTemp];
            m_dtCalTest4 = null;
            CreateCalTestTable(nScale);
            UpdateCalibrationTestFromFile( nScale, dtTemp, m_dtCalTest4 );






            // Notes come from the Text column of the first Notes row. With no Notes table the
            // method returns true here, before AcceptChanges runs and before m_bIsModified is
            // reset.
            dtTemp = m_dsPdtDataXML.Tables["Notes"];
            if (dtTemp == null)
            {
                return true;
            }
            else 
            {
                Notes = dtTemp.Rows[0]["Text"].ToString();
            }

            // AcceptChanges commits the pending row changes in m_dsUpdateXML. Clearing
            // m_bIsModified records that the store now matches the loaded file.
            m_dsUpdateXML.AcceptChanges();
            m_bIsModified = false;
        }
        catch (Exception fEx) 
        {
            // Any exception ends here, including one from the decrypt call or a missing column.
            // Its message is shown and false is returned, and tables already replaced stay
            // replaced.
            string sMsg = fEx.Message; 
            MessageBox.Show(sMsg,"Blade",MessageBoxButtons.OK,MessageBoxIcon.Error);
            Console.WriteLine(fEx.Message);
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// Copies one scale's calibration rows from the file into dtDest. dtSource is null when the
    /// file has no table for that scale, and then nothing is added. The final AcceptChanges makes
    /// the added rows count as unchanged.
    /// </summary>
    void UpdateCalibrationTestFromFile( int nScale, DataTable dtSource, DataTable dtDest )
    {
        if( dtSource == null )
            return;

        StringCollection scTemp;

        for (int iRow = 0; iRow < dtSource.Rows.Count; iRow++)
        {
            DataRow dtr;
            dtr = dtDest.NewRow();
            // Each stored row is a single CSV string of step, test load, tolerance and prompt. A
            // row with fewer than three fields throws here; an empty prompt leaves no fourth.
            scTemp = GetStringCollectionFromCSV(dtSource.Rows[iRow][CALTEST_STEP].ToString());

            dtr[CALTEST_STEP] = scTemp[0];
            dtr[CALTEST_TESTLOAD] = scTemp[1];
            dtr[CALTEST_TOLERANCE] = scTemp[2];
            // For the stored string 1,100,2,Load A,B the fields are 1, 100, 2, Load A and B. The
            // prompt starts as Load A, and the loop below appends ,B to restore Load A,B.
            dtr[CALTEST_PROMPT] = scTemp.Count > 3 ? scTemp[3] : "";
            // The prompt is the last field, so the commas it holds split it further.
            for (int i = 4; i < scTemp.Count; i++)
                dtr[CALTEST_PROMPT] += "," + scTemp[i];

            dtDest.Rows.Add( dtr );
        }

        dtDest.AcceptChanges();
    }



    /// <summary>
    /// Adds one alibi record from a CSV string, ignoring any string that does not split into
    /// exactly seven fields. Field positions come from the ALIBI_*_POS constants rather than fixed
    /// indexes.
    /// </summary>
    void UpdateAlibiTable(string sData)
    {
        StringCollection scAlibi = GetStringCollectionFromCSV(sData);
        if (scAlibi.Count != 7)
            return;
        DataRow dtNew = m_dtAlibiTable.NewRow();
        dtNew["Date"] = scAlibi[(int) ALIBI_DATE_POS];
        dtNew[ALIBI_TRANSACTION] = scAlibi[(int) ALIBI_TRANS_POS];
        dtNew["T"] = scAlibi[(int) ALIBI_T_POS];
        dtNew["N"] = scAlibi[(int) ALIBI_N_POS];
        dtNew["Units"] = scAlibi[(int) ALIBI_UNIT_POS];
        if (scAlibi[(int) ALIBI_T_POS] != "" && scAlibi[(int) ALIBI_N_POS] != "") 
        {
            double dBG = Convert.ToDouble(scAlibi[(int) ALIBI_T_POS]) + Convert.ToDouble(scAlibi[(int) ALIBI_N_POS]);
            dtNew[ALIBI_BG] = dBG.ToString();
        }
        m_dtAlibiTable.Rows.Add(dtNew);
    }

    /// <summary>
    /// Adds an error record only when the string has exactly four fields. Only the date, source and
    /// message positions are stored, so one of the four fields is not kept.
    /// </summary>
    void UpdateErrorTable(string sData)
    {
        StringCollection scError = GetStringCollectionFromCSV(sData);
        if (scError.Count != 4)
            return;
        DataRow dtNew = m_dtErrorTable.NewRow();
        dtNew["Date"] = scError[(int) ERROR_DATE_POS];
        dtNew[ERROR_SOURCE] = scError[(int) ERROR_SOURCE_POS];
        dtNew[ERROR_MESSAGE] = scError[(int) ERROR_MESSAGE_POS];
        m_dtErrorTable.Rows.Add(dtNew);
    }


    /// <summary>
    /// Adds a maintenance record from exactly six fields. Date, user, device, event and status come
    /// from indexes 0, 1, 2, 4 and 5, and index 3 is not stored.
    /// </summary>
    void UpdateMaintenanceTable(string sData)
    {
        StringCollection scData = GetStringCollectionFromCSV(sData);
        if (scData.Count != 6)
            return;
        DataRow dtNew = m_dtMaintenanceTable.NewRow();
        dtNew["Date"] = scData[0];
        dtNew["Username"] = scData[1];
        dtNew[MAINT_DEVICE] = scData[2];
        dtNew[MAINT_EVENT] = scData[4];
        dtNew[MAINT_STATUS] = scData[5];
        m_dtMaintenanceTable.Rows.Add(dtNew);
    }


    /// <summary>
    /// Adds a change record from exactly six fields, storing only the first four. Indexes 4 and 5
    /// are ignored.
    /// </summary>
    void UpdateChangeTable(string sData)
    {
        StringCollection scData = GetStringCollectionFromCSV(sData);
        if (scData.Count != 6)
            return;
        DataRow dtNew = m_dtChangeTable.NewRow();
        dtNew["Date"] = scData[0];
        dtNew["Username"] = scData[1];
        dtNew[CHANGE_SDNAME] = scData[2];
        dtNew[CHANGE_VALUE] = scData[3];
        m_dtChangeTable.Rows.Add(dtNew);
    }


    /// <summary>
    /// Rebuilds one tare row from the layout WriteToDataXML writes: ID, Description, tare weight,
    /// Units, N, total weight, then three empty fields. Those trailing empty fields are what make
    /// the count nine. A record with any other count is skipped without notice.
    /// </summary>
    void UpdateTareTable(string sData)
    {

        StringCollection scData = GetStringCollectionFromCSV(sData);
        if (scData.Count != 9)
            return;
        DataRow dtNew = m_dtTareTable.NewRow();
        dtNew["ID"] = scData[0];
        dtNew[TARE_TAREWT] = scData[2];
        dtNew["Description"] = scData[1];
        dtNew["N"] = scData[4];
        dtNew[TARE_TOTALWT] = scData[5];
        dtNew["Units"] = scData[3];
        m_dtTareTable.Rows.Add(dtNew);
    }


    /// <summary>
    /// The target layout is ID, Description, target, Units, minus tolerance, plus tolerance, fine,
    /// spill, then one empty field, making nine. The assignments below are not in index order:
    /// spill comes from index 7 and minus tolerance from index 4.
    /// </summary>
    void UpdateTargetTable(string sData)
    {
        StringCollection scData = GetStringCollectionFromCSV(sData);
        if (scData.Count != 9)
            return;
        DataRow dtNew = m_dtTargetTable.NewRow();
        dtNew["ID"] = scData[0];
        dtNew["Description"] = scData[1];
        dtNew[TARGET_TARGET] = scData[2];
        dtNew["Units"] = scData[3];
        dtNew[TARGET_SPILL] = scData[7];
        dtNew[TARGET_PTOL] = scData[5];
        dtNew[TARGET_MTOL] = scData[4];
        dtNew[TARGET_FINE] = scData[6];
        m_dtTargetTable.Rows.Add(dtNew);
    }


    /// <summary>
    /// FillArrayList splits the record and fills the collection passed by reference. Trim then
    /// removes every leading and trailing double quote but leaves inner ones. So "Tare 1" becomes
    /// Tare 1, and a field of just two quotes becomes empty.
    /// </summary>
    private StringCollection GetStringCollectionFromCSV(string sData)
    {
        StringCollection myVarList = new StringCollection();

        FillArrayList(sData, ref myVarList);
        // Remove double quote for each element by using trim()
        for (int i = 0; i < myVarList.Count; i++) 
        {
            myVarList[i] = ((string) myVarList[i]).Trim(new char[] {'"'});
        }
        return myVarList;
    }


    /// <summary>
    /// Writes the store to sFileName as indented UTF-8 XML, overwriting any existing file. Sections
    /// are Header, Variables from m_dtUpdate, TableData with tare, target and calibration records,
    /// and Notes. If anything throws, the message goes only to the console and false is returned.
    /// </summary>
    public bool WriteToDataXML(String sFileName)
    {
        try
        {
            XmlTextWriter textWriter = null;

            textWriter = new XmlTextWriter(sFileName,System.Text.Encoding.UTF8);
            textWriter.Formatting = Formatting.Indented;
            textWriter.Indentation = 4;

            textWriter.WriteStartElement("ProductData");

            textWriter.WriteStartElement("Header");
            textWriter.WriteStartElement("Product");
            textWriter.WriteString(PRODUCT_NAME);
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Version");
            // The saved version is fixed here, so every write stamps this value and replaces
            // whatever version was loaded.
            m_sSavedFileVersion = "1.00j";
            textWriter.WriteString(m_sSavedFileVersion);
            textWriter.WriteEndElement();
            DateTime currentDate = DateTime.Now;
            // Dates use the current culture's short date and time formats, so their text depends
            // on machine settings. Created keeps the stored creation date and takes this timestamp
            // only when none is set, as after ClearUpdateValues. Modified always takes the current
            // timestamp.
            string sCurrentDateTime = currentDate.ToShortDateString() + " " + currentDate.ToShortTimeString();
            textWriter.WriteStartElement("Created");
            if (m_sCreatedDate.Length <= 0)
                m_sCreatedDate = sCurrentDateTime;
            textWriter.WriteString(m_sCreatedDate);
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("Modified");
            textWriter.WriteString(sCurrentDateTime);
            textWriter.WriteEndElement();
            textWriter.WriteStartElement("User");
            textWriter.WriteString( "" );
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("Checksum");
            textWriter.WriteString("Not Implemented");
            textWriter.WriteEndElement();
            textWriter.WriteEndElement();

            textWriter.WriteStartElement("Variables");

            // Only ID and the CHANGE_VALUE column are written; ModifiedValue and DefaultValue are
            // not. On reading, ReadFromDataXML rebuilds ModifiedValue from the change value and
            // leaves DefaultValue empty.
            for (int iRow = 0; iRow < m_dtUpdate.Rows.Count; iRow++)
            {
                textWriter.WriteStartElement("Variable");
                textWriter.WriteAttributeString("ID", m_dtUpdate.Rows[iRow]["ID"].ToString());
                
                textWriter.WriteStartElement(CHANGE_VALUE);
                textWriter.WriteString(m_dtUpdate.Rows[iRow][CHANGE_VALUE].ToString());
                textWriter.WriteEndElement();
                
                textWriter.WriteEndElement();

            }
            textWriter.WriteEndElement();
            String recordLine;

            textWriter.WriteStartElement("TableData");

            // Tare and target records are written only when their tables exist. After
            // ClearConfigDetails those tables are null, and the file gets no records for them.
            if (m_dtTareTable != null)
            {
                DataRowCollection tareRowCollection = m_dtTareTable.Rows;
                for (int iRow = 0; iRow < tareRowCollection.Count; iRow++)
                {
                    DataRow tareRow = tareRowCollection[iRow];
                    textWriter.WriteStartElement(TARE_TABLE);
                    // Each field is wrapped in double quotes, and three empty quoted fields are
                    // appended to give the nine fields UpdateTareTable needs. For ID 1, Box, tare
                    // 2, kg, N 0 and total 2 the text is "1","Box","2","kg","0","2","","","".
                    recordLine = "\"" + tareRow["ID"].ToString() 
                        + "\",\"" + tareRow["Description"].ToString() 
                        + "\",\"" + tareRow[TARE_TAREWT].ToString() 
                        + "\",\"" + tareRow["Units"].ToString() 
                        + "\",\"" + tareRow["N"].ToString() 
                        + "\",\"" + tareRow[TARE_TOTALWT].ToString() 
                        + "\","
                        + "\"\",\"\",\"\"";

                    textWriter.WriteStartElement("ID");
                    textWriter.WriteString(recordLine);
                    textWriter.WriteEndElement();

                    textWriter.WriteEndElement();
                }
            }


            if (m_dtTargetTable != null)
            {
                DataRowCollection targetRowCollection = m_dtTargetTable.Rows;
                for (int iRow = 0; iRow < targetRowCollection.Count; iRow++)
                {
                    DataRow targetRow = targetRowCollection[iRow];
                    textWriter.WriteStartElement(TARGET_TABLE);
                    // Fields follow the order UpdateTargetTable reads them, with minus tolerance
                    // before plus tolerance and fine before spill. One empty quoted field at the
                    // end makes nine.
                    recordLine = "\"" + targetRow["ID"].ToString() 
                        + "\",\"" + targetRow["Description"].ToString() 
                        + "\",\"" + targetRow[TARGET_TARGET].ToString() 
                        + "\",\"" + targetRow["Units"].ToString() 
                        + "\",\"" + targetRow[TARGET_MTOL].ToString() 
                        + "\",\"" + targetRow[TARGET_PTOL].ToString() 
                        + "\",\"" + targetRow[TARGET_FINE].ToString()
                        + "\",\"" + targetRow[TARGET_SPILL].ToString()
                        + "\",\"\"";

                    textWriter.WriteStartElement("ID");
                    textWriter.WriteString(recordLine);
                    textWriter.WriteEndElement();

                    textWriter.WriteEndElement();
                }
            }


            // Scales 1 to 4 are written in order, and a null table writes nothing for its scale.
            UpdateCalibrationTestToFile(1, m_dtCalTest1, textWriter);

            UpdateCalibrationTestToFile(2, m_dtCalTest2, textWriter);

            UpdateCalibrationTestToFile(3, m_dtCalTest3, textWriter);

            UpdateCalibrationTestToFile(4, m_dtCalTest4, textWriter);

            textWriter.WriteEndElement();

            textWriter.WriteStartElement("Notes");
            textWriter.WriteStartElement("Text");
            // Notes is written as the Text child of Notes, which ReadFromDataXML reads back from
            // the first row of the Notes table.
            textWriter.WriteString(Notes);
            textWriter.WriteEndElement();
            textWriter.WriteEndElement();

            textWriter.WriteEndElement();
            // Closing the writer finishes the document. m_bIsModified is cleared only when every
            // step before it succeeded.
            textWriter.Close();
            m_bIsModified = false;
        }

        catch(Exception fEx)
        {
            Console.WriteLine(fEx.Message);
            return false;
        }

        return true;
    }


    /// <summary>
    /// Writes each row of one calibration table as an element named from m_sCalText and the scale
    /// digit. Its CALTEST_STEP child holds the four fields joined by plain commas, with no quoting.
    /// For example, step 1, load 100, tolerance 2 and prompt Load A give 1,100,2,Load A.
    /// </summary>
    void UpdateCalibrationTestToFile( int nScale, DataTable dtCalTest, XmlTextWriter textWriter )
    {
        if( dtCalTest == null )
            return;

        string sData;
        String sScale = String.Format(m_sCalText, nScale.ToString("D1"));
        DataRowCollection rowsCalTest = dtCalTest.Rows;
        for (int iCol = 0; iCol < rowsCalTest.Count; iCol++)
        {
            DataRow rowCalTest = rowsCalTest[iCol];
            sData = rowCalTest[CALTEST_STEP].ToString() + "," + 
                    rowCalTest[CALTEST_TESTLOAD].ToString() + "," + 
                    rowCalTest[CALTEST_TOLERANCE].ToString() + "," + 
                    rowCalTest[CALTEST_PROMPT].ToString();
            textWriter.WriteStartElement( sScale );

            textWriter.WriteStartElement( CALTEST_STEP );
            textWriter.WriteString( sData );
            textWriter.WriteEndElement();

            textWriter.WriteEndElement();
        }
    }



    /// <summary>
    /// Empties Notes and the update rows, then clears, disposes and nulls each per-file table and
    /// marks the store unmodified. m_dtUpdate keeps its columns and only loses rows, so later reads
    /// can add to it. The nulled tables must be created again before use. The four calibration-test
    /// tables are not touched.
    /// </summary>
    private void ClearConfigDetails()
    {
        Notes = "";
        m_dtUpdate.Rows.Clear();

        if (m_dtTareTable != null)
        {
            m_dtTareTable.Clear();
            m_dtTareTable.Dispose();
            m_dtTareTable=null;
        }

        if (m_dtDIOTable != null)
        {
            m_dtDIOTable.Clear();
            m_dtDIOTable.Dispose();
            m_dtDIOTable=null;
        }

        if (m_dtDIOInputTable != null)
        {
            m_dtDIOInputTable.Clear();
            m_dtDIOInputTable.Dispose();
            m_dtDIOInputTable=null;
        }

        if (m_dtDIOOutputTable != null)
        {
            m_dtDIOOutputTable.Clear();
            m_dtDIOOutputTable.Dispose();
            m_dtDIOOutputTable=null;
        }

        if (m_dtTargetTable != null)
        {
            m_dtTargetTable.Clear();
            m_dtTargetTable.Dispose();
            m_dtTargetTable=null;
        }



        if (m_dtAlibiTable != null)
        {
            m_dtAlibiTable.Clear();
            m_dtAlibiTable.Dispose();
            m_dtAlibiTable=null;
        }

        if (m_dtErrorTable != null)
        {
            m_dtErrorTable.Clear();
            m_dtErrorTable.Dispose();
            m_dtErrorTable=null;
        }

        if (m_dtMaintenanceTable != null)
        {
            m_dtMaintenanceTable.Clear();
            m_dtMaintenanceTable.Dispose();
            m_dtMaintenanceTable=null;
        }

        if (m_dtChangeTable != null)
        {
            m_dtChangeTable.Clear();
            m_dtChangeTable.Dispose();
            m_dtChangeTable=null;
        }

        m_bIsModified = false;
    }



    /// <summary>
    /// Resets the header strings, then calls ClearConfigDetails. With the creation date empty, the
    /// next WriteToDataXML stamps the current time as Created, and ModifiedDate reads back empty
    /// until one is set. Exceptions are only written to the console.
    /// </summary>
    public void ClearUpdateValues()
    {
        try 
        {
            m_sCreatedDate = "";
            SavedFileVersion = "";
            CreatedDate = "";
            ModifiedDate = "";
            User = "";
            ClearConfigDetails();
        }
        catch (Exception fEx) 
        {
            Console.WriteLine(fEx.Message);
        }
    }


    /// <summary>
    /// Handles one terminal reply held in the first iLen bytes of byData. After leading line
    /// breaks, a reply is a two-character response code and optional data, and the code selects a
    /// login-state change, a message or a value update. Every path shown returns true.
    /// m_bWaitForResponse is cleared except for replies that are only line breaks or a '&gt;'
    /// prompt.
    /// </summary>
    public bool ProcessDataFromTerminal(Byte[] byData, int iLen)
    {
        // The code-to-command table is built on the first call and kept in
        // HashtableRegistry.ResponseCommands, so later calls reuse it.
        if (HashtableRegistry.ResponseCommands == null) 
        {
            Hashtable hCommand = new Hashtable(22,.5f);
            hCommand.Add("00", (int) RESPONSE_COMMAND.PROMPT);
            hCommand.Add("02", (int) RESPONSE_COMMAND.HELP);
            hCommand.Add("12", (int) RESPONSE_COMMAND.LOGIN);
            hCommand.Add("51", (int) RESPONSE_COMMAND.PASS);
            hCommand.Add("52", (int) RESPONSE_COMMAND.CLOSE);
            hCommand.Add("53", (int) RESPONSE_COMMAND.USER);
            hCommand.Add("81", (int) RESPONSE_COMMAND.ERROR_SYNTAX);
            hCommand.Add("83", (int) RESPONSE_COMMAND.ERROR_CMD_NOT_FOUND);
            hCommand.Add("93", (int) RESPONSE_COMMAND.ERROR_ACCESS);
            hCommand.Add("99", (int) RESPONSE_COMMAND.ERROR_READWRITE);
            HashtableRegistry.ResponseCommands = hCommand;
        }            
        int i;
        for (i = 0; i < iLen; i++)
        {
            // Line breaks are skipped one byte at a time by the for header.
            if (byData[i] == 0x0A) continue;		// 0x0A(Line Feed)
            else if (byData[i] == 0x0D) continue;	// 0x0D(Carriage Return)
            else break;
        }

        // Leading line feeds and carriage returns are skipped first; a reply that is only '>' is
        // the terminal's ready prompt and needs no handling. If every byte is a line break, i
        // reaches iLen and there is nothing to handle.
        if (i >= iLen)
            return true;
        // Any other reply needs at least two bytes after the line breaks for the code read below.
        // With fewer, GetString throws, and this method does not catch it.
        if (byData[i] == (byte) '>')  // Nothing else to do but return
            return true;

        // Get the response code
        string sResponse = System.Text.Encoding.ASCII.GetString(byData,i,2);
        // i now points at the first byte after the code, where the PROMPT branch reads its command
        // letter.
        i = i + 2;
        
        object oCommand = HashtableRegistry.ResponseCommands[sResponse];
        // A code missing from the table maps to -1 and falls to default. That branch reports the
        // whole buffer, leading line breaks included, as unknown.
        switch (oCommand == null ? -1 : (int) oCommand) 
        {
                
            case (int) RESPONSE_COMMAND.LOGIN :
                LoginCompleted = true;
                m_bTerminalReady = true;
                productTalkHandler(11, "Login Successful. Terminal Ready");
                break; 

            // A stored password is sent at once as PASS followed by the password, but only when
            // sendStringCallback is set. With no stored password, the login form held in
            // m_frmLogin is shown modally instead.
            case (int) RESPONSE_COMMAND.PASS :
                if (m_sPassword != "")
                {
                    string sPassword = "PASS " + m_sPassword;
                    if (sendStringCallback != null)
                        sendStringCallback.Invoke(sPassword);
                }
                else 
                {
                    m_frmLogin.ShowDialog();
                    if (productTalkHandler != null)
                        productTalkHandler(4, "Password required");
                    m_frmLogin.tbPassword.Focus();
                }
                break;

            // CLOSE clears the connection, readiness and login flags together.
            case (int) RESPONSE_COMMAND.CLOSE :
                m_bConnectedToTerminal = false;
                m_bTerminalReady = false;
                LoginCompleted = false;
                productTalkHandler(11, "Connection Closed sucessfully");
                break;

            // A USER reply starts a fresh login: credentials are cleared and a new login form is
            // given this store through SetParent. m_sUserName was just emptied, so it is non-empty
            // after the dialog only if set while it was open. In that case USER and the name are
            // sent, and the password goes out when a PASS reply arrives. Cancel, or OK with no
            // name, leaves the terminal ready but not logged in.
            case (int) RESPONSE_COMMAND.USER :
                LoginCompleted = false;
                m_sUserName = "";
                m_sPassword = "";
                m_frmLogin = new frmLogin();
                m_frmLogin.SetParent(this);
                DialogResult dlgResult;
                dlgResult = m_frmLogin.ShowDialog();
                if (dlgResult == DialogResult.OK)
                {
                    if (m_sUserName != "")
                    {
                        string sUsername = "USER " + m_sUserName;
                        if (sendStringCallback != null)
                            sendStringCallback.Invoke(sUsername);
                    }
                    else
                    {
                        m_bTerminalReady = true;
                        LoginCompleted = false;
                        if (productTalkHandler != null)
                            productTalkHandler(4, "Login Failed");
                        productTalkHandler(11, "Login Failed");
                    }
                }
                else
                {
                    m_bTerminalReady = true;
                    LoginCompleted = false;
                }		
                break;

            case (int) RESPONSE_COMMAND.ERROR_SYNTAX :
                productTalkHandler(11, "Error! Parameter syntax error");
                break;

            case (int) RESPONSE_COMMAND.ERROR_CMD_NOT_FOUND :
                productTalkHandler(11, "Error! Command not recognized");
                break;

            // An access error leaves the terminal ready but not logged in, the same state as a
            // cancelled login.
            case (int) RESPONSE_COMMAND.ERROR_ACCESS :
                m_bTerminalReady = true;
                LoginCompleted = false;
                productTalkHandler(11, "Error! No access");
                break;

            case (int) RESPONSE_COMMAND.ERROR_READWRITE :
                productTalkHandler(11, "Error! Read/Write error");
                break;

            case (int) RESPONSE_COMMAND.HELP :
                break;

            case (int) RESPONSE_COMMAND.PROMPT :
                // For PROMPT the byte right after the code selects the action. Letters B, C, G, S,
                // T, U, V and X are accepted and need nothing further; only R and W carry a value.
                byte byCommand = byData[i];
                switch (byCommand) 
                {
                    case (byte) 'B' :
                    case (byte) 'C' :
                    case (byte) 'G' :
                    case (byte) 'S' :
                    case (byte) 'T' :
                    case (byte) 'U' :
                    case (byte) 'V' :
                    case (byte) 'X' :
                        break;

                    // The value is the text between the first '~' and the next '~' or the end of
                    // the data. For 00R~12.5~, i starts at R and the first tilde sets iDataStart
                    // to 4. Four bytes are then counted before the second tilde stops the scan,
                    // giving 12.5. Without any tilde, start and count stay 0 and the value is
                    // empty.
                    case (byte) 'R' :
                    case (byte) 'W' :
                        int iDataStart = 0;
                        int iDataCounter = 0;
                        bool bFlag = false;
                        for( ; i < iLen; i++ )
                        {
                            if (byData[i] == (byte) '~') 
                            {
                                if (bFlag) 
                                {
                                    break;
                                }
                                else
                                {
                                    iDataStart = i + 1;
                                    bFlag = true;
                                }
                            }
                            else if (bFlag) 
                            {
                                ++iDataCounter;
                
                            }                                
                        }
                        // m_sRxResponse is set before productTalkHandler runs, so the handler sees
                        // the new value. R and W pass different strings to the handler.
                        m_sRxResponse = System.Text.Encoding.ASCII.GetString(byData,iDataStart,iDataCounter);
                        if (byCommand == (byte) 'R') 
                        {
                            productTalkHandler(12, "1539");
                        }
                        else
                        {
                            productTalkHandler(12, "1540");
                        }
                        break;

                    default :
                        break;
                }
                break;

            default :
                productTalkHandler(11, "Unknown : " + System.Text.Encoding.ASCII.GetString(byData,0,iLen));
                break;
        }
        // Every reply that reaches the switch clears the wait flag, including unknown codes and
        // ignored prompt letters.
        m_bWaitForResponse = false;
        return true;
    }


    /// <summary>
    /// Setting true also clears m_bTerminalReady, so a new connection is not ready until a LOGIN
    /// reply, an access error or the login dialog sets readiness. Setting false leaves readiness
    /// unchanged.
    /// </summary>
    public bool TerminalConnected
    {
        get
        {
            return m_bConnectedToTerminal;
        }

        set
        {
            m_bConnectedToTerminal = value;
            if (m_bConnectedToTerminal)
                m_bTerminalReady = false;
        }
    }


    /// <summary>
    /// Compares the variable ID, case-insensitively, against five fixed IDs. In
    /// ConvertTerminalDataToString, a COMBO-kind BYTE variable with one of these IDs becomes a
    /// character instead of being returned as text.
    /// </summary>
    bool IsAsciiType(String sVariableID)
    {
        switch(sVariableID.ToUpper())
        {
            case "CS0101":
            case "CS0201":
            case "CS0301":
            case "CS0401":
            case "CS0501":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Turns a raw value received for a variable into display text, according to the data type
    /// GetVariableInfo gives for the upper-cased ID. The type code is trimmed and upper-cased
    /// before lookup. An unknown code takes the default branch and returns the trimmed value, while
    /// STRUCT returns an empty string.
    /// </summary>
    String ConvertTerminalDataToString(String sVariableID, String sRxResponse)
    {
        // The type-code table is built on the first call and kept in HashtableRegistry.DataTypes,
        // the same way as the response-code table.
        if( HashtableRegistry.DataTypes == null )
        {
            Hashtable hDataType = new Hashtable( 26, .5f );
            hDataType.Add( "BL", (int) VARIABLE_DATA.BOOLEAN );
            hDataType.Add( "BY", (int) VARIABLE_DATA.BYTE );
            hDataType.Add( "US", (int) VARIABLE_DATA.USHORT );
            hDataType.Add( "L", (int) VARIABLE_DATA.LONG );
            hDataType.Add( "UL", (int) VARIABLE_DATA.ULONG );
            hDataType.Add( "F", (int) VARIABLE_DATA.FLOAT );
            hDataType.Add( "D", (int) VARIABLE_DATA.DOUBLE );
            hDataType.Add( "ABY", (int) VARIABLE_DATA.ARRAY_OF_BYTE );
            hDataType.Add( "ABL", (int) VARIABLE_DATA.ARRAY_OF_BOOLEAN );
            hDataType.Add( "AL", (int) VARIABLE_DATA.ARRAY_OF_LONG );
            hDataType.Add( "S", (int) VARIABLE_DATA.STRING );
            hDataType.Add( "STRUCT", (int) VARIABLE_DATA.STRUCT );
            HashtableRegistry.DataTypes = hDataType;
        }
        string sDataType, sGroupCode, sGroupName, sSubGroup, sDefaultValue, sBuildLabel, sContext;
        int iAreaCode, iVariableIndex;
        bool bEditable;
        sVariableID = sVariableID.ToUpper();
        String sReturn="";

        GetVariableInfo( sVariableID, out sGroupCode, out sGroupName, out sSubGroup, out sDataType, out iAreaCode, out sDefaultValue, out iVariableIndex, out bEditable, out sBuildLabel, out sContext );
        sRxResponse = sRxResponse.Trim();

        sDataType = sDataType.Trim();
        object oDataType = HashtableRegistry.DataTypes[ sDataType.ToUpper() ];
        switch (oDataType == null ? -1 : (int) oDataType )
        {                                                
            case (int) VARIABLE_DATA.STRUCT:
                break;
            case (int) VARIABLE_DATA.BOOLEAN:			//BL
                sReturn = sRxResponse.Trim(); 
                break;
                
            // BYTE handling depends on sDefaultValue. NUMBER parses base-10 and writes the number
            // back, so 007 becomes 7. A COMBO that is not an ASCII-type ID returns the text
            // unchanged. Otherwise the number becomes one ASCII character, so 65 becomes A, and
            // Convert.ToByte throws outside 0 to 255.
            case (int) VARIABLE_DATA.BYTE :					//BY
                if (sDefaultValue.ToUpper() == "NUMBER")
                    sReturn = Convert.ToInt32(sRxResponse, 10).ToString();
                else if( sDefaultValue.ToUpper() == "COMBO" && !IsAsciiType( sVariableID ) )
                    sReturn = sRxResponse.Trim();
                else 
                {
                    byte[] myTemp = new byte[2];
                    myTemp[0] = Convert.ToByte(sRxResponse, 10);
                    myTemp[1] = 0;	   
                    sReturn = System.Text.Encoding.ASCII.GetString(myTemp,0,1);
                }
                break;

            case (int) VARIABLE_DATA.USHORT :						//US
            case (int) VARIABLE_DATA.LONG :						//L
                sReturn = sRxResponse;
                break;
                
            case (int) VARIABLE_DATA.ULONG :						//UL
                sReturn = sRxResponse;
                break;
                            
            // FLOAT text is parsed as a double and narrowed to float, so the result shows single
            // precision. FLOAT and DOUBLE both parse with the current culture and throw on
            // non-numeric text.
            case (int) VARIABLE_DATA.FLOAT :						//F
                sReturn = ((float) Convert.ToDouble(sRxResponse)).ToString();
                break;

            case (int) VARIABLE_DATA.DOUBLE :						//D
                sReturn = Convert.ToDouble(sRxResponse).ToString();
                break;
            
            case (int) VARIABLE_DATA.ARRAY_OF_BYTE :					//ABY
                sReturn = sRxResponse;
                break;
            
            case (int) VARIABLE_DATA.ARRAY_OF_BOOLEAN :					//ABL
            case (int) VARIABLE_DATA.ARRAY_OF_LONG :						//AL
            case (int) VARIABLE_DATA.STRING :						//S
                sReturn = sRxResponse;
                break;

            default:
                sReturn = sRxResponse.Trim();
                break;
        }
        return sReturn;
    }


    /// <summary>
    /// Takes the Variable table from the class-level m_dsPdtDataXML and adds an Int32 Variable
    /// Index column numbering rows 0, 1, 2 in their current order. It returns false if anything
    /// throws, as when the table is missing or the column already exists. A second call on the same
    /// table therefore fails.
    /// </summary>
    private bool CreateVariableTable()
    {
        try
        {
            m_dtVariables = m_dsPdtDataXML.Tables["Variable"];
            DataColumn dc = new DataColumn("Variable Index", Type.GetType("System.Int32"));
            m_dtVariables.Columns.Add(dc);
            int i = 0;
            foreach (DataRow row in m_dtVariables.Rows)
                row["Variable Index"] = i++;
            return true;
        }
        catch(Exception)
        {
            return false;
        }
    }


    /// <summary>
    /// Represents the notes for the current parameter file.
    /// </summary>
    public string Notes
    {
        get
        {
            return m_sNotes;
        }
        set
        {
            m_sNotes = value;
        }
    }
    /// <summary>
    /// Represents the creation date for the current parameter file.
    /// </summary>
    public string CreatedDate
    {
        get
        {
            return m_sCreatedDate;
        }
        set
        {
            m_sCreatedDate = value;
        }
    }
    /// <summary>
    /// Represents the modification date for the current parameter file.
    /// </summary>
    public string ModifiedDate
    {
        get
        {
            // With no modification date set, the getter copies the creation date into the field,
            // so reading the property can change the stored value.
            if (m_sModifiedDate.Length <= 0) 
            {
                m_sModifiedDate = m_sCreatedDate;
            }
            return m_sModifiedDate;
        }
        set
        {
            m_sModifiedDate = value;
        }
    }
    /// <summary>
    /// Represents the name of the user who has created the file.
    /// </summary>
    public string User
    {
        get
        {
            return m_sUser;
        }

        set
        {
            m_sUser = value;
        }

    }
    /// <summary>
    /// Represents the checksum value. At this moment IND780 checksum is not implemented.
    /// </summary>
    public String CheckSum
    {
        // WriteToDataXML writes fixed placeholder text as the Checksum element rather than this
        // value, and ReadFromDataXML does not read that element back.
        get
        {
            return m_sChecksum;
        }
        set
        {
            m_sChecksum = value;
        }

    }
    /// <summary>
    /// Represents the version of the parameter file.
    /// </summary>
    public string SavedFileVersion
    {
        get
        {
            return m_sSavedFileVersion;
        }
        set
        {
            m_sSavedFileVersion = value;
        }
    }
    /// <summary>
    /// This function gets subgroups informations based on the given major group.
    /// </summary>
    /// <param name="sMajorGroup">string containing major group.</param>
    /// <param name="scGroupID">StringCollection object that is used to return subgroup id list.</param>
    /// <param name="scGroupName">StringCollection object that is used to return subgroup name list.</param>
    /// <returns>int - no of matched subgroups, or -1 if the major group is invalid.</returns>
    public int GetSubGroupsInfo(string sMajorGroup, out StringCollection scGroupID, out StringCollection scGroupName)
    {
        // Both arrays are sized for every group row, so any number of matches fits without growing
        // them.
        int iCount = m_dtGroup.Rows.Count;
        string[] scTemp1 = new string[iCount];
        string[] scTemp2 = new string[iCount];
        StringCollection scGroups = new StringCollection();
        StringCollection scGroupNames = new StringCollection();
        int iReturn=0;
        int iSecCount=0;
        try
        {
            // An invalid major group returns -1 with both out collections empty.
            if (IsMajorGroupValid(sMajorGroup) == false) 
            {
                scGroupID = scGroups;
                scGroupName = scGroupNames;
                return -1;
            }
            // Matching IDs are packed at the start of the arrays and only those are returned.
            for (iReturn=0; iReturn<iCount; iReturn++) 
            {
                // The match is an exact, case-sensitive string comparison with each row's
                // MajorGroupID.
                if (m_dtGroup.Rows[iReturn]["MajorGroupID"].ToString() == sMajorGroup) 
                {
                    scTemp1[iSecCount] = m_dtGroup.Rows[iReturn]["ID"].ToString();
                    scTemp2[iSecCount] = m_dtGroup.Rows[iReturn]["GroupName"].ToString();
                    ++iSecCount;
                }
            }
            // With five group rows where rows 1 and 3 match, the arrays hold two entries at
            // positions 0 and 1. They are then resized to length 2, and the method returns 2.
            Array.Resize(ref scTemp1, iSecCount);
            Array.Resize(ref scTemp2, iSecCount);
            scGroups.AddRange(scTemp1);
            scGroupNames.AddRange(scTemp2);
        }
        catch(Exception fEx) 
        {
            // Exceptions are only written to the console. The out collections are still assigned
            // below before returning.
            System.Console.WriteLine(fEx.Message);
        }
                    
        scGroupID = scGroups;
        scGroupName = scGroupNames;

        return iSecCount;
    }
}
}
