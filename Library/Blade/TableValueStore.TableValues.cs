/*
 * Reads and writes variable values against whichever in-memory DataTable `m_nLoadedTable`
 * currently selects. An ID has its first two characters dropped, and the rest is either a plain
 * name or "row_field", where row is a zero-based index into that table's Rows. On a read, plain
 * names go to the update-or-default lookup, except two names that always read as "0"; on a write,
 * only "trun" has an effect. Row-qualified IDs map a field name, matched in lower case, to a
 * column of the loaded table. Reads let parse and index exceptions reach the caller, while writes
 * catch them and return false.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Microsoft.CSharp;
namespace Blade
{

public partial class TableValueStore
{
    #region Private Methods


    #region Get/SetCurrentTableValue

    /// <summary>
    /// Returns the string form of one cell of the loaded table, or an update/default value for IDs
    /// without an underscore. For "$$3_location" with the discrete input table loaded, the rest
    /// after the prefix is "3_location", so it reads Rows[3][DIO_LOCATION]. An unknown field name,
    /// an unmatched table type or a null table all give "".
    /// </summary>
    private string GetCurrentTableValue(string sVariableID)
    {
        // The unstripped ID is kept because the two fixed-total checks and the update/default
        // lookup below compare against the full ID, prefix included.
        string originalVariableID = sVariableID;
        // The first two characters are removed whatever they are; an ID shorter than two
        // characters makes Substring throw, and there is no catch in this method.
        sVariableID = sVariableID.Substring(2);  //get rid of $$

        // Only the first underscore splits row from field, so a field name may itself contain
        // further underscores.
        int p = sVariableID.IndexOf("_");
        if (p == -1)
        {
            //all of these are dataset stuff
            if (originalVariableID.ToLower() == "90totalcount")
                return "0";
            if (originalVariableID.ToLower() == "90totalweight")
                return "0";

            // Every other plain ID is resolved by GetUpdateOrDefaultValue, which receives the full
            // original ID with its prefix.
            return GetUpdateOrDefaultValue(originalVariableID);
        }

        //parse out row within table
        string sRow = sVariableID.Substring(0, p);
        // After this, sVariableID holds only the field part, for example "location" from
        // "3_location".
        sVariableID = sVariableID.Substring(p + 1);
        // A non-numeric row prefix makes Convert.ToInt32 throw FormatException, and a row past the
        // end makes Rows[row] throw; neither is caught here, so both reach the caller.
        int row = Convert.ToInt32(sRow);


        //VALUES REQUIRING TABLE LOOKUPS

        if (m_nLoadedTable == EXCALTABLES.TABLE_DISCRETE_INPUT)
        {
            // A null table for the loaded type returns "" before any row access, so callers cannot
            // tell a missing table from an unknown field.
            if (m_dtDIOInputTable == null)
                return "";

            // Each branch below uses the same pattern: lower-case the field name, pick the column,
            // and return the cell's ToString(). A DBNull cell therefore reads as an empty string.
            switch (sVariableID.ToLower())
            {
                case "location": return m_dtDIOInputTable.Rows[row][DIO_LOCATION].ToString();
                case "polarity": return m_dtDIOInputTable.Rows[row][DIO_POLARITY].ToString();
                case "assignment": return m_dtDIOInputTable.Rows[row][DIO_ASSN_INDEX].ToString();
                case "channel": return m_dtDIOInputTable.Rows[row][DIO_CHANNEL_INDEX].ToString();
            }
        }
        else if (m_nLoadedTable == EXCALTABLES.TABLE_DISCRETE_OUTPUT)
        {
            if (m_dtDIOOutputTable == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "location": return m_dtDIOOutputTable.Rows[row][DIO_LOCATION].ToString();
                case "oassignment": return m_dtDIOOutputTable.Rows[row][DIO_ASSN_INDEX].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST1)
        {
            if (m_dtCalTest1 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "step": return m_dtCalTest1.Rows[row][CALTEST_STEP].ToString();
                case "testload": return m_dtCalTest1.Rows[row][CALTEST_TESTLOAD].ToString();
                case "tolerance": return m_dtCalTest1.Rows[row][CALTEST_TOLERANCE].ToString();
                case "prompt": return m_dtCalTest1.Rows[row][CALTEST_PROMPT].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST2)
        {
            if (m_dtCalTest2 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "step": return m_dtCalTest2.Rows[row][CALTEST_STEP].ToString();
                case "testload": return m_dtCalTest2.Rows[row][CALTEST_TESTLOAD].ToString();
                case "tolerance": return m_dtCalTest2.Rows[row][CALTEST_TOLERANCE].ToString();
                case "prompt": return m_dtCalTest2.Rows[row][CALTEST_PROMPT].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST3)
        {
            if (m_dtCalTest3 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "step": return m_dtCalTest3.Rows[row][CALTEST_STEP].ToString();
                case "testload": return m_dtCalTest3.Rows[row][CALTEST_TESTLOAD].ToString();
                case "tolerance": return m_dtCalTest3.Rows[row][CALTEST_TOLERANCE].ToString();
                case "prompt": return m_dtCalTest3.Rows[row][CALTEST_PROMPT].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST4)
        {
            if (m_dtCalTest4 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "step": return m_dtCalTest4.Rows[row][CALTEST_STEP].ToString();
                case "testload": return m_dtCalTest4.Rows[row][CALTEST_TESTLOAD].ToString();
                case "tolerance": return m_dtCalTest4.Rows[row][CALTEST_TOLERANCE].ToString();
                case "prompt": return m_dtCalTest4.Rows[row][CALTEST_PROMPT].ToString();
            }
        }
        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE1)
        {
            if (m_dtCalFree1 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                // The CalFree and ShiftVal tables read their "Cell" column by literal name, while
                // their other columns go through named constants.
                case "cell": return m_dtCalFree1.Rows[row]["Cell"].ToString();
                case "serialno": return m_dtCalFree1.Rows[row][CALFREE_SERIAL].ToString();
                case "celloutput": return m_dtCalFree1.Rows[row][CALFREE_OUTPUT].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE2)
        {
            if (m_dtCalFree2 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "cell": return m_dtCalFree2.Rows[row]["Cell"].ToString();
                case "serialno": return m_dtCalFree2.Rows[row][CALFREE_SERIAL].ToString();
                case "celloutput": return m_dtCalFree2.Rows[row][CALFREE_OUTPUT].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE3)
        {
            if (m_dtCalFree3 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "cell": return m_dtCalFree3.Rows[row]["Cell"].ToString();
                case "serialno": return m_dtCalFree3.Rows[row][CALFREE_SERIAL].ToString();
                case "celloutput": return m_dtCalFree3.Rows[row][CALFREE_OUTPUT].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE4)
        {
            if (m_dtCalFree4 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case "cell": return m_dtCalFree4.Rows[row]["Cell"].ToString();
                case "serialno": return m_dtCalFree4.Rows[row][CALFREE_SERIAL].ToString();
                case "celloutput": return m_dtCalFree4.Rows[row][CALFREE_OUTPUT].ToString();
            }
        }
        else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL1)
        {
            if (m_dtShiftVal1 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                // SHIFTVAL_VALUE serves both as the case label and as the column name. Because the
                // field is lower-cased before the switch, this case matches only if the constant's
                // text is itself all lower case.
                case SHIFTVAL_VALUE: return m_dtShiftVal1.Rows[row][SHIFTVAL_VALUE].ToString();
                case "cell": return m_dtShiftVal1.Rows[row]["Cell"].ToString();
            }
        }
        else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL2)
        {
            if (m_dtShiftVal2 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case SHIFTVAL_VALUE: return m_dtShiftVal2.Rows[row][SHIFTVAL_VALUE].ToString();
                case "cell": return m_dtShiftVal2.Rows[row]["Cell"].ToString();
            }
        }
        else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL3)
        {
            if (m_dtShiftVal3 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case SHIFTVAL_VALUE: return m_dtShiftVal3.Rows[row][SHIFTVAL_VALUE].ToString();
                case "cell": return m_dtShiftVal3.Rows[row]["Cell"].ToString();
            }
        }
        else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL4)
        {
            if (m_dtShiftVal4 == null)
                return "";

            switch (sVariableID.ToLower())
            {
                case SHIFTVAL_VALUE: return m_dtShiftVal4.Rows[row][SHIFTVAL_VALUE].ToString();
                case "cell": return m_dtShiftVal4.Rows[row]["Cell"].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_TARETABLE)
        {
            if (m_dtTareTable == null)
                return "";

            switch (sVariableID.ToLower())
            {
                // The tare table answers "totalcount" and "totalweight" per row, while the same
                // names without a row prefix are fixed at "0" by the plain-name branch above.
                case "tarewt": return m_dtTareTable.Rows[row][TARE_TAREWT].ToString();
                case "tareid": return m_dtTareTable.Rows[row]["ID"].ToString();
                case "taredescription": return m_dtTareTable.Rows[row]["Description"].ToString();
                case "totalcount": return m_dtTareTable.Rows[row]["N"].ToString();
                case "totalweight": return m_dtTareTable.Rows[row][TARE_TOTALWT].ToString();
                case "trun": return m_dtTareTable.Rows[row]["Units"].ToString();
            }
        }

        else if (m_nLoadedTable == EXCALTABLES.TABLE_TARGETTABLE)
        {
            if (m_dtTargetTable == null)
                return "";

            switch (sVariableID.ToLower())
            {
                // "trun" is read from a "Units" column in both the target table and the tare
                // table, but without a row prefix it is not handled on read.
                case "targetid": return m_dtTargetTable.Rows[row]["ID"].ToString();
                case "targetdesc": return m_dtTargetTable.Rows[row]["Description"].ToString();
                case "targetwt": return m_dtTargetTable.Rows[row][TARGET_TARGET].ToString();
                case "trun": return m_dtTargetTable.Rows[row]["Units"].ToString();
                case "spill": return m_dtTargetTable.Rows[row][TARGET_SPILL].ToString();
                case "ptol": return m_dtTargetTable.Rows[row][TARGET_PTOL].ToString();
                case "mtol": return m_dtTargetTable.Rows[row][TARGET_MTOL].ToString();
                case "fine": return m_dtTargetTable.Rows[row][TARGET_FINE].ToString();
            }
        }
        
        //value is unknown or from another table
        return "";
    }

    /// <summary>
    /// Writes sValue into one cell of the loaded table, using the same ID parsing as
    /// GetCurrentTableValue. It returns true when the write succeeds, but also when the table type
    /// or field name is not handled, so a field with no case, such as "step" or "cell", is silently
    /// ignored. It returns false only for a null table, an empty tare weight, or any exception.
    /// </summary>
    private bool SetCurrentTableValue(string sVariableID, string sValue)
    {
        // The whole parse and write sit inside this try, so a bad row number, a row out of range,
        // or a value the column rejects all end in the catch below and a false result.
        try
        {
            string originalVariableID = sVariableID;
            sVariableID = sVariableID.Substring(2);  //get rid of $$
            int p = sVariableID.IndexOf("_");

            // Plain IDs do not touch any table. Only "trun" is acted on, and any other plain name
            // still returns true.
            if (p == -1)
            {
                switch (sVariableID.ToLower())
                {
                    case "trun":
                        string sCount, sUnitSet;
                        // GetWeightAndUnit splits the incoming text; only the unit part is kept
                        // and stored under "90TRUN", and the count part is discarded.
                        GetWeightAndUnit(sValue, out sCount, out sUnitSet);
                        UpdateValue("90TRUN", sUnitSet);
                        break;
                }

                return true;
            }

            //parse out row within table
            string sRow = sVariableID.Substring(0, p);
            sVariableID = sVariableID.Substring(p + 1);
            // Unlike the read path, a FormatException from a non-numeric row prefix is caught here
            // and turns into false.
            int row = Convert.ToInt32(sRow);

            

            // Writes go straight into the DataRow with a string value; the column's DataType
            // decides whether the DataTable accepts or converts it.
            if (m_nLoadedTable == EXCALTABLES.TABLE_DISCRETE_INPUT)
            {
                if (m_dtDIOInputTable == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "location":
                        m_dtDIOInputTable.Rows[row][DIO_LOCATION] = sValue;
                        break;
                    case "polarity":
                        m_dtDIOInputTable.Rows[row][DIO_POLARITY] = sValue;
                        break;
                    case "assignment":
                        m_dtDIOInputTable.Rows[row][DIO_ASSN_INDEX] = sValue;
                        // The index column is written first, then the matching display text is
                        // looked up from the value list for the full original ID and stored in
                        // DIO_ASSIGNMENT. This keeps the index and display columns in step, and
                        // skipping the second step would leave the row showing stale text.
                        string sAllValues = GetAllValues(originalVariableID);
                        m_dtDIOInputTable.Rows[row][DIO_ASSIGNMENT] = GetShDataDisplayValue(sAllValues, sValue);

                        break;
                    case "channel":
                        m_dtDIOInputTable.Rows[row][DIO_CHANNEL_INDEX] = sValue;
                        // sAllValues is reused here from the "assignment" case, since C# switch
                        // sections share one scope. It is assigned afresh before use, and the same
                        // paired update is applied to the channel index and DIO_CHANNEL.
                        sAllValues = GetAllValues(originalVariableID);
                        m_dtDIOInputTable.Rows[row][DIO_CHANNEL] = GetShDataDisplayValue(sAllValues, sValue);
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_DISCRETE_OUTPUT)
            {
                if (m_dtDIOOutputTable == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "location":
                        m_dtDIOOutputTable.Rows[row][DIO_LOCATION] = sValue;
                        break;
                    case "oassignment":
                        // As with the inputs, the output assignment index and its DIO_ASSIGNMENT
                        // display text are written together.
                        m_dtDIOOutputTable.Rows[row][DIO_ASSN_INDEX] = sValue;
                        string sAllValues = GetAllValues(originalVariableID);
                        m_dtDIOOutputTable.Rows[row][DIO_ASSIGNMENT] = GetShDataDisplayValue(sAllValues, sValue);
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST1)
            {
                if (m_dtCalTest1 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    // The CalTest tables accept writes to testload, tolerance and prompt only;
                    // "step" is readable above but is not written here.
                    case "testload":
                        m_dtCalTest1.Rows[row][CALTEST_TESTLOAD] = sValue;
                        break;
                    case "tolerance":
                        m_dtCalTest1.Rows[row][CALTEST_TOLERANCE] = sValue;
                        break;
                    case "prompt":
                        m_dtCalTest1.Rows[row][CALTEST_PROMPT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST2)
            {
                if (m_dtCalTest2 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "testload":
                        m_dtCalTest2.Rows[row][CALTEST_TESTLOAD] = sValue;
                        break;
                    case "tolerance":
                        m_dtCalTest2.Rows[row][CALTEST_TOLERANCE] = sValue;
                        break;
                    case "prompt":
                        m_dtCalTest2.Rows[row][CALTEST_PROMPT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST3)
            {
                if (m_dtCalTest3 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "testload":
                        m_dtCalTest3.Rows[row][CALTEST_TESTLOAD] = sValue;
                        break;
                    case "tolerance":
                        m_dtCalTest3.Rows[row][CALTEST_TOLERANCE] = sValue;
                        break;
                    case "prompt":
                        m_dtCalTest3.Rows[row][CALTEST_PROMPT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALTEST4)
            {
                if (m_dtCalTest4 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "testload":
                        m_dtCalTest4.Rows[row][CALTEST_TESTLOAD] = sValue;
                        break;
                    case "tolerance":
                        m_dtCalTest4.Rows[row][CALTEST_TOLERANCE] = sValue;
                        break;
                    case "prompt":
                        m_dtCalTest4.Rows[row][CALTEST_PROMPT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE1)
            {
                if (m_dtCalFree1 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    // The CalFree tables accept writes to serialno and celloutput only; "cell" is
                    // readable but not written here.
                    case "serialno":
                        m_dtCalFree1.Rows[row][CALFREE_SERIAL] = sValue;
                        break;
                    case "celloutput":
                        m_dtCalFree1.Rows[row][CALFREE_OUTPUT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE2)
            {
                if (m_dtCalFree2 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "serialno":
                        m_dtCalFree2.Rows[row][CALFREE_SERIAL] = sValue;
                        break;
                    case "celloutput":
                        m_dtCalFree2.Rows[row][CALFREE_OUTPUT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE3)
            {
                if (m_dtCalFree3 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "serialno":
                        m_dtCalFree3.Rows[row][CALFREE_SERIAL] = sValue;
                        break;
                    case "celloutput":
                        m_dtCalFree3.Rows[row][CALFREE_OUTPUT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_CALFREE4)
            {
                if (m_dtCalFree4 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "serialno":
                        m_dtCalFree4.Rows[row][CALFREE_SERIAL] = sValue;
                        break;
                    case "celloutput":
                        m_dtCalFree4.Rows[row][CALFREE_OUTPUT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL1)
            {
                if (m_dtShiftVal1 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    // Only the value column of a ShiftVal table is writable; "cell" is read-only
                    // here, and the same lower-case constant rule as on the read side applies.
                    case SHIFTVAL_VALUE:
                        m_dtShiftVal1.Rows[row][SHIFTVAL_VALUE] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL2)
            {
                if (m_dtShiftVal2 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case SHIFTVAL_VALUE:
                        m_dtShiftVal2.Rows[row][SHIFTVAL_VALUE] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL3)
            {
                if (m_dtShiftVal3 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case SHIFTVAL_VALUE:
                        m_dtShiftVal3.Rows[row][SHIFTVAL_VALUE] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_SHIFTVAL4)
            {
                if (m_dtShiftVal4 == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case SHIFTVAL_VALUE:
                        m_dtShiftVal4.Rows[row][SHIFTVAL_VALUE] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_TARETABLE)
            {
                if (m_dtTareTable == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "tarewt":
                        // An empty tare weight is rejected before the cell is touched, so the row
                        // keeps its previous weight.
                        if (sValue.Length <= 0)
                        {
                            // The rejection is reported through productTalkHandler with the
                            // arguments shown before false is returned; other tare fields accept
                            // empty strings.
                            productTalkHandler.Invoke(1, "1828");
                            return false;
                        }
                        m_dtTareTable.Rows[row][TARE_TAREWT] = sValue;
                        break;
                    case "tareid":
                        m_dtTareTable.Rows[row]["ID"] = sValue;
                        break;
                    case "taredescription":
                        m_dtTareTable.Rows[row]["Description"] = sValue;
                        break;
                    case "trun":
                        m_dtTareTable.Rows[row]["Units"] = sValue;
                        break;
                    case "totalcount":
                        m_dtTareTable.Rows[row]["N"] = sValue;
                        break;
                    case "totalweight":
                        m_dtTareTable.Rows[row][TARE_TOTALWT] = sValue;
                        break;
                }
            }

            else if (m_nLoadedTable == EXCALTABLES.TABLE_TARGETTABLE)
            {
                if (m_dtTargetTable == null)
                    return false;

                switch (sVariableID.ToLower())
                {
                    case "targetid":
                        m_dtTargetTable.Rows[row]["ID"] = sValue;
                        break;
                    case "targetdesc":
                        m_dtTargetTable.Rows[row]["Description"] = sValue;
                        break;
                    case "targetwt":
                        m_dtTargetTable.Rows[row][TARGET_TARGET] = sValue;
                        break;
                    case "trun":
                        m_dtTargetTable.Rows[row]["Units"] = sValue;
                        break;
                    case "spill":
                        m_dtTargetTable.Rows[row][TARGET_SPILL] = sValue;
                        break;
                    case "ptol":
                        m_dtTargetTable.Rows[row][TARGET_PTOL] = sValue;
                        break;
                    case "mtol":
                        m_dtTargetTable.Rows[row][TARGET_MTOL] = sValue;
                        break;
                    case "fine":
                        m_dtTargetTable.Rows[row][TARGET_FINE] = sValue;
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            // Failures are only written to the console; the caller sees just false, with no detail
            // about which step failed.
            Console.WriteLine("IND310 SetCurrentTableValue " + ex.Message);
            return false;
        }

        // This is reached for successful writes and also for unmatched table types or field names,
        // which change nothing.
        return true;
    }
    #endregion

    /// <summary>
    /// Looks up a plain variable's current value: first as a pending entry in m_dtUpdate, then
    /// through GetDefaultValue. It returns "" when the update table is null, the variable is
    /// unknown, or anything throws.
    /// </summary>
    private string GetUpdateOrDefaultValue(string sVariableID)
    {
        if (m_dtUpdate == null)
            return "";


        // VarRow serves only as an existence check; its value is not used to locate the row.
        int VarRow = 0;
        string sGetValue = string.Empty;

        try
        {
            // IDs are upper-cased before both lookups, so "90trun" and "90TRUN" resolve to the
            // same record.
            sVariableID = sVariableID.ToUpper();
            VarRow = GetVariableRecord(sVariableID);

            // A negative result from GetVariableRecord marks an unknown variable, and it yields ""
            // without consulting either the update or the default source.
            if (VarRow < 0)
                return "";

            // Single quotes in the ID are doubled because DataTable.Select parses this filter as
            // an expression; an ID such as O'K becomes 'O''K' instead of ending the literal early.
            string sSelect = "ID = '" + sVariableID.Replace("'", "''") + "'";
            DataRow[] foundRows = m_dtUpdate.Select(sSelect);

            // Exactly one matching row is needed to use the update value. Zero matches, or several
            // duplicates for the same ID, both fall back to the default.
            if (foundRows != null && foundRows.Length == 1)
            {
                sGetValue = foundRows[0][CHANGE_VALUE].ToString();
            }
            else
            {
                // The second argument 0 is passed as is to GetDefaultValue.
                sGetValue = GetDefaultValue(sVariableID, 0);
            }
        }

        catch (Exception ex)
        {
            // Any exception from the lookups is logged to the console and reported as "", which
            // callers cannot tell apart from an unknown variable.
            Console.WriteLine("IND780 GetUpdateOrDefaultValue "+ex.Message);
            return "";
        }
        
        return sGetValue;
       
    }
    #endregion

}
}
