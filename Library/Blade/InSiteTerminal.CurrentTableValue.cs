/*
 * Translates symbolic variable IDs into display values for the terminal. FormatLocalVariable97
 * maps each recognised "97..." ID through a lookup table to a case number. It then builds one or
 * more underlying register names from characters of the ID, reads them with GetCurrentValue, and
 * combines or reformats the results. Two cases turn a stored seconds count into dates, and one of
 * them writes a derived value back with SetVariable. GetCurrentTableValue splits an ID into a row
 * index and a field name and reads that field from whichever in-memory table m_nLoadedTable names;
 * IDs without an index are answered from register values instead.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Security.Cryptography;
namespace Blade
{

public partial class InSiteTerminal
{
   /// <summary>
   /// Resolves one "97" variable into sValue, which starts as an empty string and stays empty for
   /// an unrecognised ID or a branch that sets nothing.
   /// </summary>
   public void FormatLocalVariable97(string sVariableId, out string sValue)
   {

      // Maps each accepted upper-case ID to the case number that the switch below dispatches on.
      // The table is rebuilt on every call.
      Hashtable FillHash97VariablesIndex1Table1 = new Hashtable(82, 0.5f)
          {
               {"9701BLDCAP", 0  },{"9701INC", 1 },{"97XU01", 2 },{"97XU02", 3 },
                 {"97XU03", 4 },{"97XU04", 5 },{"97XU05", 6 },{"97XU06", 7 },
                 {"97XU07", 8 },{"97XU08", 9 },{"97XU09", 10},{"97XU10", 11},
                 {"97XU11", 12},{"97XU12", 13},{"97XU13", 14},{"97XU14", 15},
                 {"97XU15", 16},{"97XU16", 17},{"97XU17", 18},{"97XU18", 19},
                 {"97XU19", 20},{"97XU20", 21},{"97NF08", 22},{"97NF09", 23},
                 {"97NF10", 24},{"97NF11", 25},{"97NF12", 26},{"97NF13", 27},
                 {"97LOGPRINT", 28},{"97CE0111", 29},{"97CE0211", 30},{"97CE0311", 31},
                 {"97CE0411", 32},{"97CE0511", 33},{"97FLCD", 34},{"97CONNECTED", 35},
                 {"97CONNACCESSLEVEL", 36},{"97CONNAPPROVAL", 37},{"97PACSELECTED", 38},{"97CM0102", 39},
               {"97CM0101", 40},
          };

      sValue = "";
      // Upper-casing makes the lookup case-insensitive. The original ID is still what gets sliced
      // for side and port digits, and Substring only reads digit positions, so case does not
      // matter there.
      String sTempVariableId = sVariableId.ToUpper();
      // The indexer returns a boxed int, or null for an unknown ID. Null matches no case, so
      // sValue stays "".
      switch (FillHash97VariablesIndex1Table1[sTempVariableId])
      {
         case 0:
            // For "9701BLDCAP", characters 2–3 give "01", so the state is read from register
            // "CE0104".
            String sSide = sVariableId.Substring(2, 2);
            string sState = GetCurrentValue("CE" + sSide + "04", true);
            // This is the row used when the state is not "1", "2" or "3". For side "01" it is
            // "ce0110", and the three states select "99ce0108", "99ce0109" or "99ce0110".
            string sRowNum = "ce" + sSide + "10";
            switch (sState)
            {
               case "1":
                  sRowNum = "99ce" + sSide + "08";
                  break;
               case "2":
                  sRowNum = "99ce" + sSide + "09";
                  break;
               case "3":
                  sRowNum = "99ce" + sSide + "10";
                  break;
            }
            sValue = GetCurrentValue(sRowNum, true);
            break;
         case 1:
            // Same scheme as the case above, but states "1"–"3" select rows 05, 06 and 07. For
            // "9701INC" with state "2", the value comes from "99ce0106".
            String sStrSide = sVariableId.Substring(2, 2);
            string sLcdState = GetCurrentValue("CE" + sStrSide + "04", true);
            string sLcdRowNum = "ce" + sStrSide + "10";
            switch (sLcdState)
            {
               case "1":
                  sLcdRowNum = "99ce" + sStrSide + "05";
                  break;
               case "2":
                  sLcdRowNum = "99ce" + sStrSide + "06";
                  break;
               case "3":
                  sLcdRowNum = "99ce" + sStrSide + "07";
                  break;
            }
            sValue = GetCurrentValue(sLcdRowNum, true);
            break;
         case 2:
         case 3:
         case 4:
         case 5:
         case 6:
         case 7:
         case 8:
         case 9:
         case 10:
         case 11:
         case 12:
         case 13:
         case 14:
         case 15:
         case 16:
         case 17:
         case 18:
         case 19:
         case 20:
         case 21:
            // For "97XU05", characters 4–5 give "05", so the value is read from register "xu0502".
            String sTerminalSide = sVariableId.Substring(4, 2);
            string sVar = "xu" + sTerminalSide + "02";
            sValue = GetCurrentValue(sVar, true);
            break;
         case 22:
         case 23:
         case 24:
         case 25:
         case 26:
         case 27:
            // For "97NF08", characters 4–5 give "08", so the value is read from register "NF0108".
            String sTermSide = sVariableId.Substring(4, 2);
            string sStrVar = "NF01" + sTermSide;
            sValue = GetCurrentValue(sStrVar, true);
            break;
         case 28:
            string sBatchPrintEnabled = GetCurrentValue("dp0107", true);
            string sVerifyPrintEnabled = GetCurrentValue("dp0101", true);
            // The result is "0" only when both print settings are exactly "0"; any other
            // combination, including blanks, gives "1".
            if (sBatchPrintEnabled == "0" && sVerifyPrintEnabled == "0")
               sValue = "0";
            else
               sValue = "1";
            break;
         case 29:
         case 30:
         case 31:
         case 32:
         case 33:
            // For "97CE0311", characters 4–5 give port "03". The branch reads "ce0311" and
            // "cs0304" and reports "1" if either holds "10".
            String sPort = sVariableId.Substring(4, 2);
            string sCom = "ce" + sPort + "11";
            string sComLog = GetCurrentValue(sCom, true);
            string sSer = "cs" + sPort + "04";
            string sSerLog = GetCurrentValue(sSer, true);
            if (sComLog == "10" || sSerLog == "10")
               sValue = "1";
            else
               sValue = "0";
            break;
         case 34:
            // When a terminal is connected, this branch leaves sValue as "".
            if (!m_bConnectedToTerminal)
               sValue = this.CreatedDate;
            break;
         case 35:
            if (!m_bConnectedToTerminal)
               sValue = "0";
            else
               sValue = "1";
            break;
         case 36://Connected to client terminal access level
            if (!m_bConnectedToTerminal)
               sValue = "0";
            else
               sValue = m_byAccessLimit.ToString();
            break;
         case 37://Connected to client terminal
            if (!m_bConnectedToTerminal)
               sValue = "1";
            else
            {
               // Reports "1" only when approval method "4" is configured and the connection's
               // access limit is also 4.
               string sApprovalMethod = GetCurrentValue("99Approval", true);
               if (sApprovalMethod == "4" && m_byAccessLimit == 4)
                  sValue = "1";
               else
                  sValue = "0";
            }
            break;
         case 38:
            sValue = PacSelected.ToString();
            break;
         case 39://PRD Certification Date in seconds valid from January 1, 1970.
            sValue = GetCurrentValue("cm0102", true);
            if (sValue.Trim().Length > 0)
            {
               try
               {
                  // Only the first space-separated token is treated as the seconds count; anything
                  // after it is ignored.
                  char[] charSeparators = new char[] { ' ' };
                  String[] sArr1 = sValue.Split(charSeparators);
                  // A non-numeric or negative token makes Convert throw. The catch below then logs
                  // the error and returns "".
                  ulong dSec2000 = Convert.ToUInt64(sArr1[0]);
                  System.Globalization.JulianCalendar jc = new System.Globalization.JulianCalendar();
                  DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0);
                  // AddSeconds moves the 1970 base forward by the stored count. For example,
                  // "86400 0" yields the date one day after the base.
                  dateTime = jc.AddSeconds(dateTime, (Int32)dSec2000);
                  sValue = dateTime.ToShortDateString();
               }
               catch (Exception ex)
               {
                  Console.WriteLine("IND560 FormatLocalVariable97 " + ex.Message);
                  sValue = "";
               }
            }
            break;
         case 40://PRD Expiration Date is certification date + days in register CM0103
            // Derives the certification date the same way as the case above, then adds the number
            // of days held in cm0103.
            sValue = GetCurrentValue("cm0102", true);
            if (sValue.Trim().Length > 0)
            {
               try
               {
                  char[] charSeparators = new char[] { ' ' };
                  String[] sArr1 = sValue.Split(charSeparators);
                  ulong dSec2000 = Convert.ToUInt64(sArr1[0]);
                  System.Globalization.JulianCalendar jc = new System.Globalization.JulianCalendar();
                  DateTime baseDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
                  DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0);
                  dateTime = jc.AddSeconds(baseDateTime, (Int32)dSec2000);
                  // sValue is reused here to hold the day count. It is overwritten with the
                  // formatted date before the branch ends.
                  sValue = GetCurrentValue("cm0103", true);
                  if (sValue.Trim().Length > 0)
                     dateTime = jc.AddDays(dateTime, Convert.ToInt32(sValue));
                  sValue = dateTime.ToShortDateString();
                  // For cm0102 "86400 0" and cm0103 "30", the span is 31 days. The branch then
                  // writes "2678400 0" to cm0101, using the same seconds-plus-token format as
                  // cm0102.
                  TimeSpan t = dateTime - baseDateTime;
                  SetVariable("cm0101", t.TotalSeconds.ToString() + " 0");
               }
               catch (Exception ex)
               {
                  Console.WriteLine("IND560 FormatLocalVariable97 " + ex.Message);
                  sValue = "";
               }
            }
            break;

      }

   }

   /// <summary>
   /// Returns the text of one table cell or register-style value for the given ID. The first two
   /// characters of the ID are a prefix; the remainder is either "index_field" or a plain register
   /// name.
   /// </summary>
   private string GetCurrentTableValue(String sVariableID)
   {
      // Field names for the target table, mapped to case numbers; "trun" and "trunst" resolve to
      // the UnitsPos and Units columns.
      Hashtable FillHashTarBadTable = new Hashtable(22, 0.5f)
       {
           {"targetid", 0},
           {"targetdesc", 1},
           {"targetwt", 2},
           {"trun", 3},
           {"spill", 4},
           {"ptol", 5},
           {"mtol", 6},
           {"upperlimit", 7},
           {"lowerlimit", 8},
           {"fine", 9},
           {"trunst", 10},
       };
      // Register IDs handled without an index. Keys include their "90" prefix because they are
      // matched against the whole lower-cased ID.
      Hashtable FillHashContainerTable = new Hashtable(22, 0.5f)
       {
           {"90totalweight", 0},
           {"90totalcount", 1},
           {"90upperlimit", 2},
           {"90lowerlimit", 3},
           {"90targetwt", 4},
           {"90ptol", 5},
           {"90mtol", 6},
           {"90fine", 7},
           {"90spill", 8},
           {"90trunst", 9},
           {"90calunit", 10},
       };

      // The full ID is kept so register lookups can use it unchanged after the prefix is stripped.
      // An ID shorter than two characters makes Substring throw.
      String sTempID = sVariableID;
      sVariableID = sVariableID.Substring(2);

      // An underscore after the prefix marks a table cell. For a remainder of "3_tarewt", the code
      // reads row 3, field "tarewt".
      int nIndex = sVariableID.IndexOf("_");
      if (nIndex == -1)//Must be a register variable
      {
         string sTemp = sTempID.ToLower();
         switch (FillHashContainerTable[sTemp])
         {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
               // Totals, limits, targets, tolerances, fine and spill registers all read as "0"
               // here.
               return "0";

            case 9:
               // The trun setting is combined with its full value list so GetShDataDisplayValue
               // can produce the text shown for the current selection.
               string sTrun = GetUpdateOrDefaultValue("90trun");
               string sData = GetAllValues("90trun");
               return GetShDataDisplayValue(sData, sTrun);
            case 10:
               // Builds cal-test table 1 on demand before reading the calibration unit.
               if (m_dtCalTest1 == null)
                  CreateCalTestTable(1);
               return GetUpdateOrDefaultValue(sTempID);
            default:


               // Any other register, including IDs absent from the table (null key), is read with
               // the original, un-lowered ID.
               return GetUpdateOrDefaultValue(sTempID);
         }


      }
      else
      {
         String sIndex = sVariableID.Substring(0, nIndex);
         sVariableID = sVariableID.Substring(nIndex + 1);
         // The index must be numeric, or Convert throws. It must also be within the selected
         // table's row count, or the Rows indexer throws.
         int index = Convert.ToInt32(sIndex);
         // m_nLoadedTable chooses the table. The lookup yields "" when that table is null or the
         // field name has no case, because each block breaks out to the final return.
         switch (m_nLoadedTable)
         {
            case EXCALTABLES.TABLE_DISCRETE_INPUT:
               {
                  if (m_dtDIOInputTable == null)
                     return "";

                  switch (sVariableID.ToLower())
                  {
                     case "location":
                        // A blank location falls back to "0.1.1". Blank polarity and assignment
                        // fall back to "+" and "0".
                        string sTemp1 = m_dtDIOInputTable.Rows[index][DIO_LOCATION].ToString();
                        if (sTemp1.Trim().Length <= 0)
                           sTemp1 = "0.1.1";

                        return sTemp1;

                     case "polarity":
                        string sTemp2 = m_dtDIOInputTable.Rows[index][DIO_POLARITY].ToString();
                        if (sTemp2.Trim().Length <= 0)
                           sTemp2 = "+";

                        return sTemp2;
                     case "assignment":
                        string sTemp3 = m_dtDIOInputTable.Rows[index][DIO_ASSN_INDEX].ToString();
                        if (sTemp3.Trim().Length <= 0)
                           sTemp3 = "0";
                        return sTemp3;

                     case "channel":
                        // Unlike the other input fields, channel is returned as stored, with no
                        // fallback for blanks.
                        return m_dtDIOInputTable.Rows[index][DIO_CHANNEL_INDEX].ToString();
                  }
               }
               break;

            case EXCALTABLES.TABLE_DISCRETE_OUTPUT:
               {
                  if (m_dtDIOOutputTable == null)
                     return "";

                  switch (sVariableID.ToLower())
                  {
                     case "location":
                        string sTemp = m_dtDIOOutputTable.Rows[index][DIO_LOCATION].ToString();
                        if (sTemp.Trim().Length <= 0)
                           sTemp = "0.1.1";
                        return sTemp;
                     // Outputs use the field name "oassignment" rather than "assignment".
                     case "oassignment":
                        string sTemp1 = m_dtDIOOutputTable.Rows[index][DIO_ASSN_INDEX].ToString();
                        if (sTemp1.Trim().Length <= 0)
                           sTemp1 = "0";
                        return sTemp1;
                  }

                  break;
               }
            case EXCALTABLES.TABLE_CALTEST1:
               {
                  if (m_dtCalTest1 == null)
                     return "";

                  switch (sVariableID.ToLower())
                  {
                     case "step":
                        return m_dtCalTest1.Rows[index][CALTEST_STEP].ToString();

                     case "testload":
                        return m_dtCalTest1.Rows[index][CALTEST_TESTLOAD].ToString();

                     case "tolerance":
                        return m_dtCalTest1.Rows[index][CALTEST_TOLERANCE].ToString();

                     case "units":
                        // "units" and "calunit" both read the same Units column.
                        return m_dtCalTest1.Rows[index]["Units"].ToString();

                     case "prompt1":
                        return m_dtCalTest1.Rows[index][CALTEST_PROMPT1].ToString();

                     case "prompt2":
                        return m_dtCalTest1.Rows[index][CALTEST_PROMPT2].ToString();

                     case "calunit":
                        return m_dtCalTest1.Rows[index]["Units"].ToString();

                  }
                  break;
               }
            case EXCALTABLES.TABLE_CALFREE1:
               {
                  if (m_dtCalFree1 == null)
                     return "";

                  switch (sVariableID.ToLower())
                  {
                     case "cell":
                        return m_dtCalFree1.Rows[index]["Cell"].ToString();

                     case "serialno":
                        return m_dtCalFree1.Rows[index][CALFREE_SERIAL].ToString();

                     case "celloutput":
                        return m_dtCalFree1.Rows[index][CALFREE_OUTPUT].ToString();

                  }
                  break;
               }
            case EXCALTABLES.TABLE_SHIFTVAL1:
               {
                  if (m_dtShiftVal1 == null)
                     return "";

                  switch (sVariableID.ToLower())
                  {
                     // The constant serves as both the accepted field name and the column key. It
                     // can only match once the field name has been lower-cased.
                     case SHIFTVAL_VALUE:
                        return m_dtShiftVal1.Rows[index][SHIFTVAL_VALUE].ToString();

                     case "cell":
                        return m_dtShiftVal1.Rows[index]["Cell"].ToString();

                  }
                  break;
               }
            case EXCALTABLES.TABLE_TARETABLE:
               {
                  if (m_dtTareTable == null)
                     return "";

                  switch (sVariableID.ToLower())
                  {
                     case "tarewt":
                        return m_dtTareTable.Rows[index]["Tare"].ToString();

                     case "tareid":
                        return m_dtTareTable.Rows[index]["ID"].ToString();

                     case "taredescription":
                        return m_dtTareTable.Rows[index]["Description"].ToString();

                     case "totalcount":
                        return m_dtTareTable.Rows[index]["N"].ToString();

                     case "totalweight":
                        return m_dtTareTable.Rows[index]["Total"].ToString();

                     case "trun":
                        return m_dtTareTable.Rows[index]["UnitsPos"].ToString();

                     case "trunst":
                        return m_dtTareTable.Rows[index]["Units"].ToString();

                  }
                  break;
               }
            // The container table shares the tare table's columns and adds minimum and maximum
            // weight.
            case EXCALTABLES.TABLE_CONTAINERTABLE:
               {
                  if (m_dtContainerTable == null)
                     return "";

                  switch (sVariableID.ToLower())
                  {
                     case "tarewt":
                        return m_dtContainerTable.Rows[index]["Tare"].ToString();

                     case "tareid":
                        return m_dtContainerTable.Rows[index]["ID"].ToString();

                     case "minimumweight":
                        return m_dtContainerTable.Rows[index][CONTAINER_MINWT].ToString();

                     case "maximumweight":
                        return m_dtContainerTable.Rows[index][CONTAINER_MAXWT].ToString();

                     case "taredescription":
                        return m_dtContainerTable.Rows[index]["Description"].ToString();

                     case "totalcount":
                        return m_dtContainerTable.Rows[index]["N"].ToString();

                     case "totalweight":
                        return m_dtContainerTable.Rows[index]["Total"].ToString();

                     case "trun":
                        return m_dtContainerTable.Rows[index]["UnitsPos"].ToString();

                     case "trunst":
                        return m_dtContainerTable.Rows[index]["Units"].ToString();

                  }
                  break;
               }
            case EXCALTABLES.TABLE_TARGETTABLE:
               {
                  if (m_dtTargetTable == null)
                     return "";

                  string sTemp = sVariableID.ToLower();

                  // An unknown field gives a null key, matches no case, and falls through to "".
                  switch (FillHashTarBadTable[sTemp])
                  {
                     case 0:
                        return m_dtTargetTable.Rows[index]["ID"].ToString();

                     case 1:
                        return m_dtTargetTable.Rows[index]["Description"].ToString();

                     case 2:
                        return m_dtTargetTable.Rows[index][TARGET_TARGET].ToString();

                     case 3:
                        return m_dtTargetTable.Rows[index]["UnitsPos"].ToString();

                     case 4:
                        return m_dtTargetTable.Rows[index][TARGET_SPILL].ToString();

                     case 5:
                        return m_dtTargetTable.Rows[index][TARGET_PTOL].ToString();

                     case 6:
                        return m_dtTargetTable.Rows[index][TARGET_MTOL].ToString();

                     case 7:
                        return m_dtTargetTable.Rows[index][TARGET_UPPERLIMIT].ToString();

                     case 8:
                        return m_dtTargetTable.Rows[index][TARGET_LOWERLIMIT].ToString();

                     case 9:
                        return m_dtTargetTable.Rows[index][TARGET_FINE].ToString();

                     case 10:
                        return m_dtTargetTable.Rows[index]["Units"].ToString();
                  }
                  break;
               }
         }
      }

      // Reached when the loaded table has no matching case or the field is unrecognised.
      return "";
   }
}
}
