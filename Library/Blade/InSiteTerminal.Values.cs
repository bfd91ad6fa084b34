/*
 * Reads and writes terminal variable values through the DataTables held by this class.
 * SetCurrentTableValue decodes an ID into a row number and a column key, and writes into whichever
 * table m_nLoadedTable selects, checking target-table values against the row's target.
 * GetCurrentValue answers from the m_dtUpdate cache and, on a miss, produces the value from local
 * formatters, the terminal, fixed special values or form defaults, then caches it. GetAllValues
 * finds the comma-separated value list for a variable, and the GetShDataDisplayValue overloads use
 * such lists to turn stored values into display text. Two static hashtables reached through the
 * LookupCaches alias are built on first use and shared by every instance.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using LookupCaches = HashtableRegistry;
namespace Blade
{

public partial class InSiteTerminal
{
    /// <summary>
    /// To set Tables values
    /// </summary>
    /// <param name="sVariableID">The variable format type</param>
    /// <param name="sValue">Value of the variable</param>
    private bool SetCurrentTableValue(string sVariableID, string sValue)
    {

        // Builds, on first use only, the static map from target-table column keys to the case
        // numbers 0 to 9 used by the target switch below; later calls on any instance reuse it.
        if (LookupCaches.ValueLookup == null)
        {
            Hashtable          varControlMap;
            varControlMap = new Hashtable(20, 0.5F);
            varControlMap.Add("targetid",       0);
            varControlMap.Add("targetdesc",     1);
            varControlMap.Add("targetwt",       2);
            varControlMap.Add("trun",           3);
            varControlMap.Add("spill",          4);
            varControlMap.Add("ptol",           5);
            varControlMap.Add("mtol",           6);
            varControlMap.Add("upperlimit",     7);
            varControlMap.Add("lowerlimit",     8);
            varControlMap.Add("fine",           9);
            LookupCaches.ValueLookup     = varControlMap;
        }
        string str;
        int s;
        string sTruno, sString;
        int i;
        string sVarLower;
        int nVariableRecord;
        string snTruno;
        double fTargetVal, fPtolVal;

        try
        {
            // Keeps the full ID because the assignment and channel cases pass it to GetAllValues
            // to find their value list.
            str = sVariableID;
            // Drops the two-character table prefix, then an underscore separates the record number
            // from the column key; e.g. "903_location" becomes "3_location", so s is 1, the record
            // is 3 and the key is "location".
            sVariableID = sVariableID.Substring(2);
            s = sVariableID.IndexOf("_");
            // The modified flag is raised before any check, so it stays set even when the write is
            // later rejected or throws.
            m_bIsModified = true;
            sValue = ReplaceSpecialCharacters(sValue);

            // IDs without an underscore are table-wide settings; only "trun" and "calunit" are
            // acted on, and any other key still returns true.
            if (s == -1)
            {
                switch (sVariableID.ToLower())
                {
                    case "trun":
                        // GetWeightAndUnit splits the input into two parts; when the second part
                        // is blank, the first is stored under 90TRUN instead.
                        GetWeightAndUnit(sValue, out sTruno, out sString);
                        if (sString.Trim().Length <= 0)
                            sString = sTruno;
                        UpdateValue("90TRUN", sString, true);
                        break;

                    case "calunit":
                        UpdateValue("90CALUNIT", sValue, true);
                        if (null != m_dtCalTest1)
                        {
                            // Copies the new unit into every calibration test row and commits it
                            // with AcceptChanges before the table is pushed to the device; the
                            // push runs even when the table is null.
                            for (i = 0; i < m_dtCalTest1.Rows.Count; i++)
                            {
                               m_dtCalTest1.Rows[i]["Units"] = sValue;
                            }
                            m_dtCalTest1.AcceptChanges();
                        }
                        UpdateCalTestTableToDevice();
                        break;
                }

                return true;
            }

            snTruno = sVariableID.Substring(0, s);
            sVariableID = sVariableID.Substring(s + 1);

            // Convert.ToInt32 throws on a non-numeric record part and Rows[] throws on an
            // out-of-range index; both land in the catch and return false.
            nVariableRecord = Convert.ToInt32(snTruno);

            // m_nLoadedTable picks the table that receives the write; a null table of the chosen
            // kind returns false, and an unknown column key leaves the row unchanged but still
            // returns true.
            if (m_nLoadedTable == EXCALTABLES.TABLE_DISCRETE_INPUT)
            {
                if (null == m_dtDIOInputTable)
                    return false;
                switch (sVariableID.ToLower())
                {
                    case "location":
                        m_dtDIOInputTable.Rows[nVariableRecord][DIO_LOCATION] = sValue;
                        break;

                    case "polarity":
                        m_dtDIOInputTable.Rows[nVariableRecord][DIO_POLARITY] = sValue;
                        break;

                    case "assignment":
                        // Stores both the raw index and its display text, which is looked up in
                        // the value list of the full original ID.
                        m_dtDIOInputTable.Rows[nVariableRecord][DIO_ASSN_INDEX] = sValue;
                        sVarLower   = GetAllValues(str);
                        m_dtDIOInputTable.Rows[nVariableRecord][DIO_ASSIGNMENT] = GetShDataDisplayValue(sVarLower, sValue);
                        break;

                    case "channel":
                        // Like assignment, the channel keeps its index and a display text resolved
                        // from the list for the original ID.
                        m_dtDIOInputTable.Rows[nVariableRecord][DIO_CHANNEL_INDEX] = sValue;
                        sVarLower   = GetAllValues(str);
                        m_dtDIOInputTable.Rows[nVariableRecord][DIO_CHANNEL] = GetShDataDisplayValue(sVarLower, sValue);
                        break;
                }
            }
            else if (m_nLoadedTable == EXCALTABLES.TABLE_DISCRETE_OUTPUT)
            {
                if (null == m_dtDIOOutputTable)
                    return false;
                switch (sVariableID.ToLower())
                {
                    case "location":
                        m_dtDIOOutputTable.Rows[nVariableRecord][DIO_LOCATION] = sValue;
                        break;

                    case "oassignment":
                        // Output rows use the "oassignment" key, whose list GetAllValues may swap
                        // for the fill variant.
                        m_dtDIOOutputTable.Rows[nVariableRecord][DIO_ASSN_INDEX] = sValue;
                        sVarLower   = GetAllValues(str);
                        m_dtDIOOutputTable.Rows[nVariableRecord][DIO_ASSIGNMENT] = GetShDataDisplayValue(sVarLower, sValue);
                        break;
                }
            }
            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST1)
            {
                if (null == m_dtCalTest1)
                    return false;
                switch (sVariableID.ToLower())
                {
                    case "testload":
                        m_dtCalTest1.Rows[nVariableRecord][CALTEST_TESTLOAD] = sValue;
                        break;

                    case "tolerance":
                        m_dtCalTest1.Rows[nVariableRecord][CALTEST_TOLERANCE] = sValue;
                        break;

                    case "units":
                        // The "Units" column is written by name here, while the other calibration
                        // columns use constants.
                        m_dtCalTest1.Rows[nVariableRecord]["Units"] = sValue;
                        break;

                    case "prompt1":
                        m_dtCalTest1.Rows[nVariableRecord][CALTEST_PROMPT1] = sValue;
                        break;

                    case "prompt2":
                        m_dtCalTest1.Rows[nVariableRecord][CALTEST_PROMPT2] = sValue;
                        break;
                }
            }
            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE1)
            {
                if (null == m_dtCalFree1)
                    return false;
                switch (sVariableID.ToLower())
                {
                    case "serialno":
                        m_dtCalFree1.Rows[nVariableRecord][CALFREE_SERIAL] = sValue;
                        break;

                    case "celloutput":
                        m_dtCalFree1.Rows[nVariableRecord][CALFREE_OUTPUT] = sValue;
                        break;
                }
            }
            else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL1)
            {
                if (null == m_dtShiftVal1)
                    return false;
                switch (sVariableID.ToLower())
                {
                    // The case label is the constant itself, so this matches only when the lowered
                    // key equals SHIFTVAL_VALUE, which also names the column written.
                    case SHIFTVAL_VALUE:
                        m_dtShiftVal1.Rows[nVariableRecord][SHIFTVAL_VALUE] = sValue;
                        break;
                }
            }
            else if (m_nLoadedTable == EXCALTABLES.TABLE_TARETABLE)
            {
                if (null == m_dtTareTable)
                    return false;
                switch (sVariableID.ToLower())
                {
                    case "tarewt":
                        // An empty tare weight raises message 1828 through productTalkHandler and
                        // returns false without touching the row.
                        if (sValue.Length <= 0)
                        {
                            productTalkHandler(1, "1828");
                            return false;
                        }
                        m_dtTareTable.Rows[nVariableRecord]["Tare"] = sValue;
                        break;

                    case "tareid":
                        m_dtTareTable.Rows[nVariableRecord]["ID"] = sValue;
                        break;

                    case "taredescription":
                        m_dtTareTable.Rows[nVariableRecord]["Description"] = sValue;
                        break;

                    case "trun":
                        // Stores the unit position and resolves its display name from the 90Trun
                        // value list, so UnitsPos and Units are written together.
                        m_dtTareTable.Rows[nVariableRecord]["UnitsPos"] = sValue;
                        sVarLower = GetAllValues("90Trun");
                        m_dtTareTable.Rows[nVariableRecord]["Units"] = GetShDataDisplayValue(sVarLower, sValue);
                        break;

                    case "totalcount":
                        m_dtTareTable.Rows[nVariableRecord]["N"] = sValue;
                        break;

                    case "totalweight":
                        m_dtTareTable.Rows[nVariableRecord]["Total"] = sValue;
                        break;
                }
            }
            else if (m_nLoadedTable == EXCALTABLES.TABLE_CONTAINERTABLE)
            {
                if (null == m_dtContainerTable)
                    return false;
                switch (sVariableID.ToLower())
                {
                    case "tarewt":
                        // Container rows apply the same empty-weight rejection as tare rows before
                        // storing the weight.
                        if (sValue.Length <= 0)
                        {
                            productTalkHandler(1, "1828");
                            return false;
                        }
                        m_dtContainerTable.Rows[nVariableRecord]["Tare"] = sValue;
                        break;

                    case "tareid":
                        m_dtContainerTable.Rows[nVariableRecord]["ID"] = sValue;
                        break;

                    case "minimumweight":
                        m_dtContainerTable.Rows[nVariableRecord][CONTAINER_MINWT] = sValue;
                        break;

                    case "maximumweight":
                        m_dtContainerTable.Rows[nVariableRecord][CONTAINER_MAXWT] = sValue;
                        break;

                    case "taredescription":
                        m_dtContainerTable.Rows[nVariableRecord]["Description"] = sValue;
                        break;

                    case "trun":
                        m_dtContainerTable.Rows[nVariableRecord]["UnitsPos"] = sValue;
                        sVarLower = GetAllValues("90Trun");
                        m_dtContainerTable.Rows[nVariableRecord]["Units"] = GetShDataDisplayValue(sVarLower, sValue);
                        break;

                    case "totalcount":
                        m_dtContainerTable.Rows[nVariableRecord]["N"] = sValue;
                        break;

                    case "totalweight":
                        m_dtContainerTable.Rows[nVariableRecord]["Total"] = sValue;
                        break;
                }
            }
            else if (m_nLoadedTable == EXCALTABLES.TABLE_TARGETTABLE)
            {
                if (null == m_dtTargetTable)
                    return false;
                // Keys missing from the map give -1, which matches no case, so unknown target
                // columns are ignored and the method returns true.
                object oColumn = LookupCaches.ValueLookup[sVariableID.ToLower()];
                switch (null == oColumn ? -1 : (int)oColumn)
                {
                    case 0:
                        m_dtTargetTable.Rows[nVariableRecord]["ID"] = sValue;
                        break;

                    case 1:
                        m_dtTargetTable.Rows[nVariableRecord]["Description"] = sValue;
                        break;

                    case 2:
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_TARGET] = sValue;
                        break;

                    case 3:
                        m_dtTargetTable.Rows[nVariableRecord]["UnitsPos"] = sValue;
                        sVarLower = GetAllValues("90Trun");
                        m_dtTargetTable.Rows[nVariableRecord]["Units"] = GetShDataDisplayValue(sVarLower, sValue);
                        break;

                    case 4:
                        // Each numeric column is checked against the row's current target: when
                        // m_bIsTargetEnable is set and the new value exceeds the target, message
                        // 2008 is raised and false is returned; e.g. target 10 rejects 12 but
                        // accepts 8. A non-numeric value or target throws into the catch.
                        fTargetVal = Convert.ToDouble(m_dtTargetTable.Rows[nVariableRecord][TARGET_TARGET].ToString());
                        fPtolVal = Convert.ToDouble(sValue);
                        if ((fTargetVal < fPtolVal) && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008");
                            return false;
                        }
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_SPILL] = sValue;
                        break;

                    case 5:
                        // ds0113 chooses the editing mode: plus tolerance is edited here only when
                        // ds0113 is not "1"; otherwise this case writes nothing and the method
                        // still returns true.
                        snTruno = GetCurrentValue("ds0113", true);
                        if (snTruno == "1")
                            break;

                        fTargetVal = Convert.ToDouble(m_dtTargetTable.Rows[nVariableRecord][TARGET_TARGET].ToString());
                        fPtolVal = Convert.ToDouble(sValue);
                        if ((fTargetVal < fPtolVal) && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008");
                            return false;
                        }
                        // The tolerance and its matching limit column are written together, so
                        // both columns of the row hold the same value.
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_PTOL] = sValue;
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_UPPERLIMIT] = sValue;
                        break;

                    case 6:
                        // Minus tolerance follows the same gate and writes the lower limit
                        // alongside it.
                        snTruno = GetCurrentValue("ds0113", true);
                        if (snTruno == "1")
                            break;

                        fTargetVal = Convert.ToDouble(m_dtTargetTable.Rows[nVariableRecord][TARGET_TARGET].ToString());
                        fPtolVal = Convert.ToDouble(sValue);
                        if ((fTargetVal < fPtolVal) && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008");
                            return false;
                        }
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_MTOL] = sValue;
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_LOWERLIMIT] = sValue;
                        break;

                    case 7:
                        // This is the reverse gate: the upper and lower limits are editable only
                        // when ds0113 is "1", and each one also overwrites its matching tolerance
                        // column.
                        snTruno = GetCurrentValue("ds0113", true);
                        if (snTruno != "1")
                            break;

                        fTargetVal = Convert.ToDouble(m_dtTargetTable.Rows[nVariableRecord][TARGET_TARGET].ToString());
                        fPtolVal = Convert.ToDouble(sValue);
                        if ((fTargetVal < fPtolVal) && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008");
                            return false;
                        }
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_UPPERLIMIT] = sValue;
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_PTOL] = sValue;
                        break;

                    case 8:
                        snTruno = GetCurrentValue("ds0113", true);
                        if (snTruno != "1")
                            break;

                        fTargetVal = Convert.ToDouble(m_dtTargetTable.Rows[nVariableRecord][TARGET_TARGET].ToString());
                        fPtolVal = Convert.ToDouble(sValue);
                        if ((fTargetVal < fPtolVal) && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008");
                            return false;
                        }
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_LOWERLIMIT] = sValue;
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_MTOL] = sValue;
                        break;

                    case 9:
                        // The fine value is always checked against the target, whatever ds0113
                        // holds.
                        fTargetVal = Convert.ToDouble(m_dtTargetTable.Rows[nVariableRecord][TARGET_TARGET].ToString());
                        fPtolVal = Convert.ToDouble(sValue);
                        if ((fTargetVal < fPtolVal) && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008");
                            return false;
                        }
                        m_dtTargetTable.Rows[nVariableRecord][TARGET_FINE] = sValue;
                        break;
                }
            }
        }
        catch (Exception e)
        {
            // Any exception is logged to the console and reported as false; writes already made to
            // a row are not undone.
            System.Console.WriteLine("IND310 SetCurrentTableValue " + e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// To get value of shared variable. if not found returns the default value
    /// </summary>
    /// <param name="sVariableID">Shared variable format type</param>
    private string GetUpdateOrDefaultValue(string sVariableID)
    {
        // Without the update table there is nothing to consult, so the result is empty.
        if (null == m_dtUpdate) { return ""; }

        int nRecord     = 0;
        string sValue   = "";

        try
        {
            sVariableID = sVariableID.ToUpper();
            // A variable that GetVariableRecord does not know returns empty without consulting
            // defaults.
            nRecord     = GetVariableRecord(sVariableID);
            if (nRecord < 0)
            {
                return "";
            }

            // Single quotes are doubled so the ID forms a valid string literal in the DataTable
            // filter expression.
            string sFilter = "ID = '" + sVariableID.Replace("'", "''") + "'";
            DataRow[] pRows = m_dtUpdate.Select(sFilter);

            // Only exactly one cached row counts; zero or duplicate rows fall back to
            // GetDefaultValue, and unlike GetCurrentValue the result is not written into the
            // cache.
            if (pRows != null && pRows.Length == 1)
                sValue = pRows[0][CHANGE_VALUE].ToString();
            else
                sValue = GetDefaultValue(sVariableID, 0);
        }
        catch (Exception e)
        {
            System.Console.WriteLine("IND560 GetUpdateOrDefaultValue " + e.Message);
            return "";
        }
        return sValue;
    }
    
    /// <summary>
    /// Get current value of the formate type.
    /// if have value in shared(updateData) > return value
    /// if in terminal, then terminal and update SHARED(dtUpdate)
    /// if not (no Terminal), default value and update SHARED(dtUpdate)
    /// </summary>
    /// <param name="sVariableID">Shared variable format type</param>
    /// <param name="getStoredValue">true returns the stored value, false the display value</param>
    public string GetCurrentValue(string sVariableID, bool getStoredValue)
    {
        if (null == m_dtUpdate) { return ""; }
        
        int nRecord     = 0;
        string sValue   = "";

        try
        {
            sVariableID = sVariableID.ToUpper();
            string sResult = "";
            // Substring(0, 2) throws on IDs shorter than two characters, and the catch turns that
            // into an empty result.
            string sTable = sVariableID.Substring(0, 2);

            // Table (90) and 97 variables are computed on every call: they skip the cache, the
            // record check and the display conversion.
            if (sTable == "90")
                return GetCurrentTableValue(sVariableID);
            if (sVariableID.Substring(0, 2) == "97")
            {
                FormatLocalVariable97(sVariableID, out sResult);
                return sResult;
            }

            nRecord = GetVariableRecord(sVariableID);

            if (nRecord < 0) { return ""; }

            string sFilter = "ID = '" + sVariableID.Replace("'", "''") + "'";
            DataRow[] pRows = m_dtUpdate.Select(sFilter);

            // A single cached row is authoritative; otherwise the value comes from the first
            // source below that applies.
            if (pRows != null && pRows.Length == 1)
                sValue = pRows[0][CHANGE_VALUE].ToString();
            else
            {
                // 99 and 98 variables are formatted locally; other variables are read from the
                // terminal when connected, and when offline they come from GetSpecialValue or else
                // from the form-type default at the same record index.
                if (sVariableID.Substring(0, 2) == "99") // local variable 
                    FormatLocalVariable(sVariableID, nRecord, out sResult);
                else if (sVariableID.Substring(0, 2) == "98")
                    FormatLocalVariable98(sVariableID, nRecord, out sResult);
                else if (m_bConnectedToTerminal) // Connected to Terminal
                    this.ReadFromTerminal(sVariableID, out sResult);
                else if (!GetSpecialValue(sVariableID, ref sResult))
                    sResult = m_dtFormType.Rows[nRecord]["DefaultValue"].ToString();

                // The produced value is cached as both the modified value and the change value, so
                // the next call for this ID is answered from m_dtUpdate without reading the
                // terminal again.
                DataRow pNewRow = m_dtUpdate.NewRow();
                pNewRow["ID"] = sVariableID;
                pNewRow["ModifiedValue"] = sResult;
                pNewRow[CHANGE_VALUE] = sResult;
                pNewRow["DefaultValue"] = "";
                m_dtUpdate.Rows.Add(pNewRow);

                sValue = sResult;
            }

            // Display mode converts the stored value through the record's value list; a value that
            // is not in the list is returned unchanged.
            if (getStoredValue == false)
                GetShDataDisplayValue(ref sValue, nRecord);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return "";
        }

        return sValue;
    }

    /// <summary>
    /// To get some constant values
    /// </summary>
    /// <param name="sSharedVar">shared variable type</param>
    /// <returns>true if success</returns>
    private bool GetValueEveryTime(string sSharedVar)
    {
        // Expects at least two characters; only the 97 and 99 prefixes are considered, and of
        // those only 9901ZR returns true, matched regardless of case.
        string sSharedType = sSharedVar.Substring(0, 2);
        if(sSharedType != "97" && sSharedType != "99")
            return false;
        switch (sSharedVar.ToUpper())
        {
            case "9901ZR":          // A/D update rate
                return true;

        }
        return false;
    }

    /// <summary>
    /// Used to get specila values for a specific shared variable
    /// </summary>
    /// <param name="sVar">shared variable</param>
    /// <param name="sVal">value of the variable</param>
    /// <returns>true if the variable has a special value</returns>
    private bool GetSpecialValue(string sVar, ref string sVal)
    {
        // Returns fixed values for a few IDs and is used by GetCurrentValue when no terminal is
        // connected; any other ID returns false and leaves sVal untouched, so the caller falls
        // back to the form default.
        switch (sVar.ToUpper())
        {
            case "XU0101":      // User name
                sVal = "admin";
                return true;

            case "XU0102":      // Password
                sVal = "";
                return true;

            case "XU0103":      // Colors
                sVal = Convert.ToString(4);
                return true;

            case "XU0201":      // User name
                sVal = "anonymous";
                return true;

            case "XU0202":      // Password
                sVal = "";
                return true;

            case "XU0203":      // log level
                sVal = "1";
                return true;

            case "DC0107":      // target filter
                sVal = "1 0 0";
                return true;
            
            case "DC0101":
                sVal = "5";
                return true;

            case "NF0108":
                // NF0108 is empty while a terminal is connected and otherwise comes from
                // GetDefaultValue.
                if (TerminalConnected)
                    sVal = "";
                else
                    sVal = GetDefaultValue(sVar, 0);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Used to get value from ALL variable
    /// </summary>
    /// <param name="sAllValues">all shared variable formats</param>
    /// <param name="sStoredVal">stored value</param>
    /// <returns>value of the variable</returns>
    private string GetShDataDisplayValue(string sAllValues, string sStoredVal)
    {
        // A list with no '=' holds no pairs, so the result is empty.
        if (sAllValues.IndexOf('=') != -1)
        {
            int nNext = 0;
            int nNextPrev = 0;
            String sBuffer = "";

            // Walks the comma-separated entries; nNext of -1 ends the loop after the last entry,
            // and nNextPrev reaching the end stops an empty segment after a trailing comma. E.g.
            // "0=Off,1=On" yields "0=Off" and then "1=On".
            while (nNext != -1 && nNextPrev < sAllValues.Length)
            {
                nNext = sAllValues.IndexOf(',', nNextPrev);
                if (-1 == nNext)
                    sBuffer = sAllValues.Substring(nNextPrev, sAllValues.Length - nNextPrev);
                else
                {
                    sBuffer = sAllValues.Substring(nNextPrev, nNext - nNextPrev);
                    nNextPrev = nNext + 1;
                }
                string sActVal = "";
                string sDispVal = "";
                // One entry the helper cannot split aborts the whole lookup with an empty result,
                // even if a later entry would have matched.
                if (!GetSharedDataActualAndDispValue(sBuffer, ref sActVal, ref sDispVal))
                {
                    return "";
                }
                // The first entry whose actual value equals the stored value wins; if no entry
                // matches, the result is empty.
                if (sActVal == sStoredVal)
                    return sDispVal;
            }
        }
        return "";
    }

    /// <summary>
    /// Used to get value from ALL variable
    /// </summary>
    /// <param name="shdataValue">storedvalue</param>
    /// <param name="recordIndex">where it stored</param>
    private void GetShDataDisplayValue(ref string shdataValue, int recordIndex)
    {
        try
        {
            // Empty values and negative record indexes are left untouched.
            if (shdataValue.Length <= 0 || recordIndex < 0) { return; }
            // The value list is found through the Values_Id at the same record index in
            // m_dtValues; when several groups share that Values_Id, the first is used, unlike
            // GetAllValues, which chooses by ID.
            string sFilter = string.Format("Values_Id = {0}", m_dtValues.Rows[recordIndex]["Values_Id"].ToString());

            DataRow[] pRows = m_dtValueGroup.Select(sFilter);

            if (null == pRows || pRows.Length <= 0) { return; }
            string sValues  = pRows[0]["ValueGroup_Text"].ToString();

            // The list is translated before matching, so the display text returned is in the
            // selected language.
            sValues = GetMultilingualAllValues(sValues);

            if (sValues.IndexOf('=') != -1)
            {
                int nNext = 0;
                int nNextPrev = 0;
                String sBuffer = "";

                while (nNext != -1 && nNextPrev < sValues.Length)
                {
                    nNext = sValues.IndexOf(',', nNextPrev);
                    if (-1 == nNext)
                        sBuffer = sValues.Substring(nNextPrev, sValues.Length - nNextPrev);
                    else
                    {
                        sBuffer = sValues.Substring(nNextPrev, nNext - nNextPrev);
                        nNextPrev = nNext + 1;
                    }
                    string sActVal = "";
                    string sDispVal = "";
                    // On a malformed entry or no match, shdataValue keeps its stored value, so
                    // callers get the stored text rather than an empty string; exceptions are only
                    // logged.
                    if (!GetSharedDataActualAndDispValue(sBuffer, ref sActVal, ref sDispVal))
                    {
                        return;
                    }
                    if (sActVal == shdataValue)
                    {
                        shdataValue = sDispVal;
                        break;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }
    
    /// <summary>
    /// Used to get attribute values through multilingual
    /// </summary>
    /// <param name="sValues">attribute values</param>
    /// <returns>attribute values in selected language</returns>
    private string GetMultilingualAllValues(string sValues)
    {
        // With no handler registered, the text passes through unchanged.
        if (null != multilingualComboHandler)
        {
            sValues = multilingualComboHandler(sValues);
        }
        return sValues;
    }

    /// <summary>
    /// Get ALL attributes values by shared variable type
    /// </summary>
    /// <param name="sVariableID">Shared variable format type</param>
    /// <returns>ALL variable values</returns>
    public string GetAllValues(string sVariableID)
    {
        // Builds, on first use only, the static map from local variable IDs to switch cases:
        // 99AX02 to 0 and 99DC01 to 99DC20 to 1 to 20.
        if (LookupCaches.ScaleCache == null)
        {
            Hashtable m_varLocalMap;
            m_varLocalMap = new Hashtable(42, 0.5F);
            m_varLocalMap.Add("99AX02", 0);
            m_varLocalMap.Add("99DC01", 1);
            m_varLocalMap.Add("99DC02", 2);
            m_varLocalMap.Add("99DC03", 3);
            m_varLocalMap.Add("99DC04", 4);
            m_varLocalMap.Add("99DC05", 5);
            m_varLocalMap.Add("99DC06", 6);
            m_varLocalMap.Add("99DC07", 7);
            m_varLocalMap.Add("99DC08", 8);
            m_varLocalMap.Add("99DC09", 9);
            m_varLocalMap.Add("99DC10", 10);
            m_varLocalMap.Add("99DC11", 11);
            m_varLocalMap.Add("99DC12", 12);
            m_varLocalMap.Add("99DC13", 13);
            m_varLocalMap.Add("99DC14", 14);
            m_varLocalMap.Add("99DC15", 15);
            m_varLocalMap.Add("99DC16", 16);
            m_varLocalMap.Add("99DC17", 17);
            m_varLocalMap.Add("99DC18", 18);
            m_varLocalMap.Add("99DC19", 19);
            m_varLocalMap.Add("99DC20", 20);
            LookupCaches.ScaleCache = m_varLocalMap;
        }

        string sTable;
        int s;
        string sAx;
        string sDc;
        string sDcvalue;
        int nTruno;
        string sQuerry;
        DataRow[] pRows;
        string sBuffer;
        int i;
        string sShVal;
        string sValues;
        int j;
        int k;
        string sAllowableS;

        try
        {
            sTable = sVariableID.Substring(0, 2);
            if (sTable == "90")
            {
                // Removes the record number from table IDs, e.g. "903_assignment" becomes
                // "90assignment", so every row shares one list.
                s = sVariableID.IndexOf("_");
                if (s != -1)
                {
                    sVariableID = sVariableID.Substring(s + 1);
                    sVariableID = "90" + sVariableID;
                }
                switch (sVariableID.ToUpper())
                {
                    // When PacSelected is 1, the assignment lists are replaced by the fill
                    // variants.
                    case "90ASSIGNMENT":
                        if (PacSelected == 1)
                            sVariableID = "90FillAssignment";
                        break;

                    case "90OASSIGNMENT":
                        if (PacSelected == 1)
                            sVariableID = "90OFillAssignment";
                        break;
                }
            }
            else if (sTable == "99")
            {
                // IDs that are not in the map give -1 and keep their own list.
                object oLocal = LookupCaches.ScaleCache[sVariableID.ToUpper()];
                switch (null == oLocal ? -1 : (int)oLocal)
                {
                    case 0:             // Discrete Input Assignment
                        // Unless ax0101 stores "2", the discrete input assignment uses the list of
                        // ax0102 instead.
                        sAx         = GetCurrentValue("ax0101", true);
                        if (sAx != "2") // Not Comm
                            sVariableID = "ax0102";
                        break;
                    case 1:             // Discrete Input 1
                    case 2:             // Discrete Input 2
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:            // Discrete Input 10
                    case 11:            // Discrete Output 1
                    case 12:            // Discrete Output 2
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:            // Discrete Output 10

                        // Characters 4 and 5 give the channel number, e.g. 99DC05 reads dc0507; a
                        // stored "2" or "16" switches to the 99C2DC or 99NETDC list, and any other
                        // value keeps the channel's own list.
                        sDc         = sVariableID.Substring(4, 2);
                        sQuerry     = "dc" + sDc + "07";
                        sDcvalue    = GetCurrentValue(sQuerry, true);

                        // The comparison is made against the stored dc..07 code, so the chosen
                        // list does not depend on the display language.
                        if (String.Compare(sDcvalue, "2") == 0)
                            sVariableID = "99C2DC";
                        else if (String.Compare(sDcvalue, "16") == 0)
                            sVariableID = "99NETDC";
                        break;
                }
            }

            nTruno      = GetVariableRecord(sVariableID);
            if (nTruno < 0)
            {
                return "";
            }

            // m_dtValues is indexed by the same record number that GetVariableRecord returned.
            sQuerry     = string.Format("Values_Id = {0}", m_dtValues.Rows[nTruno]["Values_Id"].ToString());

            pRows       = m_dtValueGroup.Select(sQuerry);
            if (null == pRows || pRows.Length <= 0)
            {
                return "";
            }
            else if (pRows.Length > 1)
            {
                // When several groups share a Values_Id, the row whose ID equals characters 2 and
                // 3 of the variable ID wins, e.g. "DC" for 99DC05; failing that, the "XX" row is
                // used, and with neither the result is empty.
                sBuffer = sVariableID.Substring(2, 2);
                for (i = 0; i < pRows.Length; i++)
                {
                    if (pRows[i]["ID"].ToString() == sBuffer)
                    {
                        sShVal      = pRows[i]["ValueGroup_Text"].ToString();

                        // Display the text in the selected language
                        sShVal      = GetMultilingualAllValues(sShVal);

                        return sShVal;
                    }
                }
                for (j = 0; j < pRows.Length; j++)
                {
                    if (pRows[j]["ID"].ToString().ToUpper() == "XX")
                    {
                        sShVal      = pRows[j]["ValueGroup_Text"].ToString();

                        // Display the text in the selected language
                        sShVal      = GetMultilingualAllValues(sShVal);

                        return sShVal;
                    }
                }
            }
            else
            {
                // 99AVSC builds its list from m_byAvailableScales after calling GetAvailableScales
                // instead of reading the table: each nonzero byte at index k adds "k+1=byte,", so
                // bytes {1,0,3} give "1=1,3=3,". This list is not translated.
                if (sVariableID == "99AVSC")
                {
                    GetAvailableScales();
                    sValues = "";
                    for (k = 0; k < m_byAvailableScales.Length; k++)
                    {
                        if (m_byAvailableScales[k] != 0)
                            sValues = sValues + (k + 1) + "=" + Convert.ToInt32(m_byAvailableScales[k]) + ",";
                    }
                    return sValues;
                }
                else
                {
                    // A single group is used as is, after translation into the selected language.
                    sAllowableS = pRows[0]["ValueGroup_Text"].ToString();

                    // Display the text in the selected language
                    sAllowableS = GetMultilingualAllValues(sAllowableS);

                    return sAllowableS;
                }
            }
        }
        catch (Exception e)
        {
            // Exceptions are logged and give an empty list.
            Console.WriteLine(e.Message);
        }
        return "";
    }
}
}
