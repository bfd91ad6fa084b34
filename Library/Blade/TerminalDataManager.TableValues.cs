/*
 * Reads and writes single cells of whichever in-memory table is currently loaded, and answers a
 * few system and "97" variable IDs. GetCurrentTableValue and SetCurrentTableValue parse an ID the
 * same way: they drop the first two characters, split the rest at the first underscore into a row
 * index and a field name, then branch on m_nLoadedTable and the lower-cased field name. Both
 * depend on shared state that these methods read but never set: the m_nLoadedTable selector and
 * the table fields, any of which may be null. GetSystemValue returns the current date or time, and
 * GetCurrentValue97 rewrites "97" IDs into other IDs for GetCurrentValue.
 */
using System;

namespace Blade
{
    public partial class TerminalDataManager
    {
        /// <summary>
        /// Returns the text of one cell of the loaded table. For example, "ab3_portno" becomes
        /// "3_portno", so the index is 3 and the field is "portno", which returns row 3 of the
        /// connection table's port-number column. The ID must be at least two characters long, or
        /// Substring throws. This method catches nothing, so a bad index or row number raises an
        /// exception in the caller.
        /// </summary>
        private string GetCurrentTableValue(string sVariableID) {
            // this function is called internaly to get the value for
            // the table display
            //
            string sInVariableID = sVariableID;
            // Strip off the prefix
            sVariableID = sVariableID.Substring(2);
            // get off the index
            int iDot = sVariableID.IndexOf("_");
            // Without an underscore there is no row index, so the original unstripped ID goes to
            // GetUpdateOrDefaultValue instead of a table lookup.
            if (iDot == -1) {
                return GetUpdateOrDefaultValue(sInVariableID);
            }
            // The index is everything between the prefix and the first underscore, so a field name
            // may contain further underscores, as "shortan_id" does.
            string sIndex = sVariableID.Substring(0, iDot);
            // Strip off the SnPPP
            sVariableID = sVariableID.Substring(iDot + 1);
            // convert index to integer
            int iIndex = Convert.ToInt32(sIndex);
            // Only the branch matching m_nLoadedTable is tried. The other tables are ignored even
            // if loaded, so the same ID reads different data depending on the current selector.
            if (m_nLoadedTable == SABRETABLES.TABLE_CONNECTIONS) {
                // A selected table that is not yet loaded yields an empty string rather than an
                // exception.
                if (m_ConnTable == null) return "";
                // The field name is lower-cased before matching, so matching is case-insensitive.
                // A case label that is a constant matches only if that constant is itself all
                // lower case.
                switch (sVariableID.ToLower()) {
                    case "portno":
                        // Only the stored port number is read here. The display text column that
                        // SetCurrentTableValue fills alongside it is not returned.
                        return m_ConnTable.Rows[iIndex][CONNTABLE_COMPORTNO].ToString();
                    case "assignmentno":
                        return m_ConnTable.Rows[iIndex][CONNTABLE_ASSNNO].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_CALTEST1) {
                if (m_CalTest1Table == null) return "";
                switch (sVariableID.ToLower()) {
                    case "id":
                        // The literal "id" field maps straight to the "id" column. The test-load
                        // and tolerance fields use their constant both as the match text and as
                        // the column name.
                        return m_CalTest1Table.Rows[iIndex]["id"].ToString();
                    case CALTESTTABLE_TESTLOAD:
                        return m_CalTest1Table.Rows[iIndex][CALTESTTABLE_TESTLOAD].ToString();
                    case CALTESTTABLE_TOLERANCE:
                        return m_CalTest1Table.Rows[iIndex][CALTESTTABLE_TOLERANCE].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_CALTEST2) {
                if (m_CalTest2Table == null) return "";
                switch (sVariableID.ToLower()) {
                    case "id":
                        return m_CalTest2Table.Rows[iIndex]["id"].ToString();
                    case CALTESTTABLE_TESTLOAD:
                        return m_CalTest2Table.Rows[iIndex][CALTESTTABLE_TESTLOAD].ToString();
                    case CALTESTTABLE_TOLERANCE:
                        return m_CalTest2Table.Rows[iIndex][CALTESTTABLE_TOLERANCE].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_SHIFTVAL1) {
                if (m_dtShiftVal1 == null) return "";
                switch (sVariableID.ToLower()) {
                    case SHIFTVAL_VALUE:
                        // Shift-value tables expose the value column and, under the name "cell",
                        // the SHIFTVAL_CELL column.
                        return m_dtShiftVal1.Rows[iIndex][SHIFTVAL_VALUE].ToString();
                    case "cell":
                        return m_dtShiftVal1.Rows[iIndex][SHIFTVAL_CELL].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_SHIFTVAL2) {
                if (m_dtShiftVal2 == null) return "";
                switch (sVariableID.ToLower()) {
                    case SHIFTVAL_VALUE:
                        return m_dtShiftVal2.Rows[iIndex][SHIFTVAL_VALUE].ToString();
                    case "cell":
                        return m_dtShiftVal2.Rows[iIndex][SHIFTVAL_CELL].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_A1TABLE) {
                if (m_A1Table == null) return "";
                switch (sVariableID.ToLower()) {
                    case "quickid":
                        // In the A tables, "quickid" reads the "id" column and "description" reads
                        // "description1". The ID names and column names differ, so the mapping
                        // must stay in step with SetCurrentTableValue.
                        return m_A1Table.Rows[iIndex]["id"].ToString();
                    case "shortan_id":
                        return m_A1Table.Rows[iIndex][A1TABLE_SHORTID].ToString();
                    case "description":
                        return m_A1Table.Rows[iIndex]["description1"].ToString();
                    case "total":
                        return m_A1Table.Rows[iIndex]["total"].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_A2TABLE) {
                if (m_A2Table == null) return "";
                switch (sVariableID.ToLower()) {
                    case "quickid":
                        return m_A2Table.Rows[iIndex]["id"].ToString();
                    case "shortan_id":
                        return m_A2Table.Rows[iIndex][A2TABLE_SHORTID].ToString();
                    case "description":
                        return m_A2Table.Rows[iIndex]["description1"].ToString();
                    case "total":
                        return m_A2Table.Rows[iIndex]["total"].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_A3TABLE) {
                if (m_A3Table == null) return "";
                switch (sVariableID.ToLower()) {
                    case "quickid":
                        return m_A3Table.Rows[iIndex]["id"].ToString();
                    case "shortan_id":
                        return m_A3Table.Rows[iIndex][A3TABLE_SHORTID].ToString();
                    case "description":
                        return m_A3Table.Rows[iIndex]["description1"].ToString();
                    case "total":
                        return m_A3Table.Rows[iIndex]["total"].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_A4TABLE) {
                if (m_A4Table == null) return "";
                switch (sVariableID.ToLower()) {
                    case "quickid":
                        return m_A4Table.Rows[iIndex]["id"].ToString();
                    case "shortan_id":
                        return m_A4Table.Rows[iIndex][A4TABLE_SHORTID].ToString();
                    case "description":
                        return m_A4Table.Rows[iIndex]["description1"].ToString();
                    case "total":
                        return m_A4Table.Rows[iIndex]["total"].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_INDEXTABLE) {
                if (m_IndexTable == null) return "";
                switch (sVariableID.ToLower()) {
                    case "index":
                        // The index table maps each of its field names to a separate column. The
                        // "inda1table" to "inda3table" fields read the A-table reference columns,
                        // and there is no field for A4 here.
                        return m_IndexTable.Rows[iIndex][INDEXTABLE_INDEXID].ToString();
                    case "vehicleid":
                        return m_IndexTable.Rows[iIndex]["vehicleID"].ToString();
                    case "inda1table":
                        return m_IndexTable.Rows[iIndex][INDEXTABLE_A1ID].ToString();
                    case "inda2table":
                        return m_IndexTable.Rows[iIndex][INDEXTABLE_A2ID].ToString();
                    case "inda3table":
                        return m_IndexTable.Rows[iIndex][INDEXTABLE_A3ID].ToString();
                    case "total":
                        return m_IndexTable.Rows[iIndex]["total"].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_VEHICLETABLE) {
                if (m_VehicleTable == null) return "";
                switch (sVariableID.ToLower()) {
                    case "quickid":
                        // The vehicle and temporary tables use the column "vehicleID" for
                        // "shortan_id" and a plain "description" column, unlike the A tables'
                        // "description1".
                        return m_VehicleTable.Rows[iIndex]["id"].ToString();
                    case "shortan_id":
                        return m_VehicleTable.Rows[iIndex]["vehicleID"].ToString();
                    case "description":
                        return m_VehicleTable.Rows[iIndex]["description"].ToString();
                    case "tare":
                        return m_VehicleTable.Rows[iIndex]["tare"].ToString();
                    case "unit":
                        return m_VehicleTable.Rows[iIndex]["unit"].ToString();
                    case "total":
                        return m_VehicleTable.Rows[iIndex]["total"].ToString();
                }
            } else if (m_nLoadedTable == SABRETABLES.TABLE_TEMPORARYTABLE) {
                if (m_TemporaryTable == null) return "";
                switch (sVariableID.ToLower()) {
                    case "quickid":
                        return m_TemporaryTable.Rows[iIndex]["id"].ToString();
                    case "shortan_id":
                        return m_TemporaryTable.Rows[iIndex]["vehicleID"].ToString();
                    case "description":
                        return m_TemporaryTable.Rows[iIndex]["description"].ToString();
                    case "tare":
                        return m_TemporaryTable.Rows[iIndex]["tare"].ToString();
                    case "unit":
                        return m_TemporaryTable.Rows[iIndex]["unit"].ToString();
                    // The temporary table adds four A-table columns whose constants are used as
                    // both the field name and the column name.
                    case TEMPORARYTABLE_A1:
                        return m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A1].ToString();
                    case TEMPORARYTABLE_A2:
                        return m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A2].ToString();
                    case TEMPORARYTABLE_A3:
                        return m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A3].ToString();
                    case TEMPORARYTABLE_A4:
                        return m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A4].ToString();
                }
            }
            // Reached when the field name matches no case in the chosen branch, or when
            // m_nLoadedTable is none of the listed tables.
            return "";
        }

        /// <summary>
        /// Writes sValue into one cell of the loaded table, using the same ID parsing as
        /// GetCurrentTableValue. It returns false when the ID has no underscore, when the selected
        /// table is null, or when any exception is thrown. It returns true otherwise, including
        /// when the field name matches no case and nothing is written.
        /// </summary>
        private bool SetCurrentTableValue(string sVariableID, string sValue) {

            // this function is called internaly to change a value
            // in the loaded table.
            //

            try {
                // Strip off the prefix
                sVariableID = sVariableID.Substring(2);
                // Unlike the getter, an ID without a row index has no fallback and simply fails.
                int iDot = sVariableID.IndexOf("_");
                if (iDot == -1) {
                    return false;
                }
                string sIndex = sVariableID.Substring(0, iDot);
                // Strip off the SnPPP

                sVariableID = sVariableID.Substring(iDot + 1);

                // convert index to integer
                int iIndex = Convert.ToInt32(sIndex);
                string sValueReceived;
                // Values are assigned as strings; the DataRow converts them to each column's type.
                // If that conversion throws, the catch below turns it into false.
                if (m_nLoadedTable == SABRETABLES.TABLE_CONNECTIONS) {
                    if (m_ConnTable == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "portno":
                            // The port number is stored first. Then the display text for that
                            // number is derived from the list returned by GetAllValues("90PORTNO")
                            // and written to CONNTABLE_COMPORT, so the number and its text column
                            // change together.
                            m_ConnTable.Rows[iIndex][CONNTABLE_COMPORTNO] = sValue;
                            sValueReceived = GetAllValues("90PORTNO");
                            m_ConnTable.Rows[iIndex][CONNTABLE_COMPORT] = GetShDataDisplayValue(sValueReceived, sValue);
                            break;
                        case "assignmentno":
                            // The same two-column update as the port, using the "90ASSIGNMENTNO"
                            // list to fill the assignment display column.
                            m_ConnTable.Rows[iIndex][CONNTABLE_ASSNNO] = sValue;
                            sValueReceived = GetAllValues("90ASSIGNMENTNO");
                            m_ConnTable.Rows[iIndex][CONNTABLE_ASSN] = GetShDataDisplayValue(sValueReceived, sValue);
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_CALTEST1) {
                    if (m_CalTest1Table == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "id":
                            m_CalTest1Table.Rows[iIndex]["id"] = sValue;
                            break;
                        case CALTESTTABLE_TESTLOAD:
                            m_CalTest1Table.Rows[iIndex][CALTESTTABLE_TESTLOAD] = sValue;
                            break;
                        case CALTESTTABLE_TOLERANCE:
                            m_CalTest1Table.Rows[iIndex][CALTESTTABLE_TOLERANCE] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_CALTEST2) {
                    if (m_CalTest2Table == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "id":
                            m_CalTest2Table.Rows[iIndex]["id"] = sValue;
                            break;
                        case CALTESTTABLE_TESTLOAD:
                            m_CalTest2Table.Rows[iIndex][CALTESTTABLE_TESTLOAD] = sValue;
                            break;
                        case CALTESTTABLE_TOLERANCE:
                            m_CalTest2Table.Rows[iIndex][CALTESTTABLE_TOLERANCE] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_SHIFTVAL1) {
                    if (m_dtShiftVal1 == null) return false;
                    switch (sVariableID.ToLower()) {
                        case SHIFTVAL_VALUE:
                            // Only the value column is writable in the shift tables. A "cell" ID
                            // reaches no case, leaves the row unchanged and still returns true.
                            m_dtShiftVal1.Rows[iIndex][SHIFTVAL_VALUE] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_SHIFTVAL2) {
                    if (m_dtShiftVal2 == null) return false;
                    switch (sVariableID.ToLower()) {
                        case SHIFTVAL_VALUE:
                            m_dtShiftVal2.Rows[iIndex][SHIFTVAL_VALUE] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_A1TABLE) {
                    if (m_A1Table == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "quickid":
                            // The column mapping mirrors the getter: "quickid" goes to "id" and
                            // "description" goes to "description1".
                            m_A1Table.Rows[iIndex]["id"] = sValue;
                            break;
                        case "shortan_id":
                            m_A1Table.Rows[iIndex][A1TABLE_SHORTID] = sValue;
                            break;
                        case "description":
                            m_A1Table.Rows[iIndex]["description1"] = sValue;
                            break;
                        case "total":
                            m_A1Table.Rows[iIndex]["total"] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_A2TABLE) {
                    if (m_A2Table == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "quickid":
                            m_A2Table.Rows[iIndex]["id"] = sValue;
                            break;
                        case "shortan_id":
                            m_A2Table.Rows[iIndex][A2TABLE_SHORTID] = sValue;
                            break;
                        case "description":
                            m_A2Table.Rows[iIndex]["description1"] = sValue;
                            break;
                        case "total":
                            m_A2Table.Rows[iIndex]["total"] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_A3TABLE) {
                    if (m_A3Table == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "quickid":
                            m_A3Table.Rows[iIndex]["id"] = sValue;
                            break;
                        case "shortan_id":
                            m_A3Table.Rows[iIndex][A3TABLE_SHORTID] = sValue;
                            break;
                        case "description":
                            m_A3Table.Rows[iIndex]["description1"] = sValue;
                            break;
                        case "total":
                            m_A3Table.Rows[iIndex]["total"] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_A4TABLE) {
                    if (m_A4Table == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "quickid":
                            m_A4Table.Rows[iIndex]["id"] = sValue;
                            break;
                        case "shortan_id":
                            m_A4Table.Rows[iIndex][A4TABLE_SHORTID] = sValue;
                            break;
                        case "description":
                            m_A4Table.Rows[iIndex]["description1"] = sValue;
                            break;
                        case "total":
                            m_A4Table.Rows[iIndex]["total"] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_INDEXTABLE) {
                    if (m_IndexTable == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "index":
                            m_IndexTable.Rows[iIndex][INDEXTABLE_INDEXID] = sValue;
                            break;
                        case "vehicleid":
                            m_IndexTable.Rows[iIndex]["vehicleID"] = sValue;
                            break;
                        case "inda1table":
                            m_IndexTable.Rows[iIndex][INDEXTABLE_A1ID] = sValue;
                            break;
                        case "inda2table":
                            m_IndexTable.Rows[iIndex][INDEXTABLE_A2ID] = sValue;
                            break;
                        case "inda3table":
                            m_IndexTable.Rows[iIndex][INDEXTABLE_A3ID] = sValue;
                            break;
                        case "total":
                            m_IndexTable.Rows[iIndex]["total"] = sValue;
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_VEHICLETABLE) {
                    if (m_VehicleTable == null) return false;
                    switch (sVariableID.ToLower()) {
                        case "quickid":
                            m_VehicleTable.Rows[iIndex]["id"] = sValue;
                            break;
                        case "shortan_id":
                            m_VehicleTable.Rows[iIndex]["vehicleID"] = sValue;
                            break;
                        case "description":
                            m_VehicleTable.Rows[iIndex]["description"] = sValue;
                            break;
                        case "tare":
                            m_VehicleTable.Rows[iIndex]["tare"] = sValue;
                            break;
                        case "unit":
                            m_VehicleTable.Rows[iIndex]["unit"] = sValue;
                            break;
                        case "total":
                            m_VehicleTable.Rows[iIndex]["total"] = sValue;
                            break;
                        // "80currdate" ignores sValue and stamps the current local date into the
                        // "savedate" column using IND310_DATE_FORMAT. For example,
                        // "ab0_80currdate" stamps row 0. The getter has no matching case, so this
                        // field can be written but not read back.
                        case "80currdate":
                            DateTime currentTime1 = new DateTime();
                            currentTime1 = DateTime.Now;
                            m_VehicleTable.Rows[iIndex]["savedate"] = currentTime1.ToString(IND310_DATE_FORMAT);
                            break;
                        // Like the date case, but stores the current local time in "savetime" with
                        // IND310_TIME_FORMAT. The date and time come from separate DateTime.Now
                        // calls when both are set.
                        case "80currtime":
                            DateTime currentTime2 = new DateTime();
                            currentTime2 = DateTime.Now;
                            m_VehicleTable.Rows[iIndex]["savetime"] = currentTime2.ToString(IND310_TIME_FORMAT);
                            break;
                    }
                } else if (m_nLoadedTable == SABRETABLES.TABLE_TEMPORARYTABLE) {
                    if (m_TemporaryTable == null) return false;
                    // A single variable is shared by the two timestamp cases below, because it is
                    // declared once for the whole switch.
                    DateTime currentTime;
                    switch (sVariableID.ToLower()) {
                        case "quickid":
                            m_TemporaryTable.Rows[iIndex]["id"] = sValue;
                            break;
                        case "shortan_id":
                            m_TemporaryTable.Rows[iIndex]["vehicleID"] = sValue;
                            break;
                        case "description":
                            m_TemporaryTable.Rows[iIndex]["description"] = sValue;
                            break;
                        case "tare":
                            m_TemporaryTable.Rows[iIndex]["tare"] = sValue;
                            break;
                        case "unit":
                            m_TemporaryTable.Rows[iIndex]["unit"] = sValue;
                            break;
                        case TEMPORARYTABLE_A1:
                            m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A1] = sValue;
                            break;
                        case TEMPORARYTABLE_A2:
                            m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A2] = sValue;
                            break;
                        case TEMPORARYTABLE_A3:
                            m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A3] = sValue;
                            break;
                        case TEMPORARYTABLE_A4:
                            m_TemporaryTable.Rows[iIndex][TEMPORARYTABLE_A4] = sValue;
                            break;
                        // The temporary table supports the same write-only timestamp fields as the
                        // vehicle table, writing to its own "savedate" and "savetime" columns.
                        case "80currdate":
                            currentTime = new DateTime();
                            currentTime = DateTime.Now;
                            m_TemporaryTable.Rows[iIndex]["savedate"] = currentTime.ToString(IND310_DATE_FORMAT);
                            break;
                        case "80currtime":
                            currentTime = new DateTime();
                            currentTime = DateTime.Now;
                            m_TemporaryTable.Rows[iIndex]["savetime"] = currentTime.ToString(IND310_TIME_FORMAT);
                            break;
                    }
                }
            } catch (Exception e) {
                // Parse and row errors are logged to the console with the exception message, and
                // the caller sees only false.
                Console.WriteLine("IND310 SetCurrentTableValue " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Drops the first two characters and answers "currdate" or "currtime", in any letter case,
        /// with the current local date or time formatted by the IND310 constants. For example,
        /// "abcurrtime" returns the time. Any other name returns an empty string, and an ID shorter
        /// than two characters throws.
        /// </summary>
        private String GetSystemValue(String sVariableID) {
            // Strip off the SnPPP
            sVariableID = sVariableID.Substring(2);
            switch (sVariableID.ToLower()) {
                case "currdate":
                    DateTime currentTime1 = new DateTime();
                    currentTime1 = DateTime.Now;
                    return currentTime1.ToString(IND310_DATE_FORMAT);
                case "currtime":
                    DateTime currentTime2 = new DateTime();
                    currentTime2 = DateTime.Now;
                    return currentTime2.ToString(IND310_TIME_FORMAT);
            }
            return "";
        }

        /// <summary>
        /// Maps a "97" ID onto another variable ID and returns that variable's value from
        /// GetCurrentValue with true as its second argument. Matching is case-insensitive. The
        /// characters copied into the new ID come from the original text, but these are digits, so
        /// letter case does not affect them.
        /// </summary>
        public String GetCurrentValue97(String sVariableID) {
            string sValueReceived = "";
            switch (sVariableID.ToLower()) {
                case "97xu01":
                case "97xu02":
                case "97xu03":
                case "97xu04":
                case "97xu05":
                case "97xu06":
                case "97xu07":
                case "97xu08":
                case "97xu09":
                case "97xu10":
                case "97xu11":
                case "97xu12":
                case "97xu13":
                case "97xu14":
                case "97xu15":
                case "97xu16":
                case "97xu17":
                case "97xu18":
                case "97xu19":
                case "97xu20":
                    // The two digits after "97xu" select the unit. For example, "97xu05" yields
                    // "05", and the value of "xu0502" is returned.
                    string strSelectedUnitNo = sVariableID.Substring(4, 2);
                    string sGetVariableID = ("xu") + strSelectedUnitNo + ("02");
                    sValueReceived = GetCurrentValue(sGetVariableID, true);
                    break;
                case "97nf08":
                case "97nf09":
                case "97nf10":
                case "97nf11":
                case "97nf12":
                case "97nf13":
                    // The two digits after "97nf" are appended to "NF01". For example, "97nf10"
                    // becomes "NF0110". Only channels 08 to 13 are mapped.
                    string strCurrNatNumChNo = sVariableID.Substring(4, 2);
                    string sGetID = ("NF01") + strCurrNatNumChNo;
                    sValueReceived = GetCurrentValue(sGetID, true);
                    break;
                case "97cm0101":
                case "97cm0201":
                    // "97cm0101" and "97cm0201" take "01" or "02" after "97cm" and rebuild
                    // "cm0101" or "cm0201", so the result is the same ID without its "97" prefix.
                    string strSelectedCmn01ChNo = sVariableID.Substring(4, 2);
                    string sGetDispCmn01ID = ("cm") + strSelectedCmn01ChNo + ("01");
                    sValueReceived = GetCurrentValue(sGetDispCmn01ID, true);
                    break;
                case "97cm0102":
                case "97cm0202":
                    // The same rebuild as above but ending in "02". For example, "97cm0202" reads
                    // "cm0202".
                    string strSelectedCmn02ChNo = sVariableID.Substring(4, 2);
                    string sGetDispCmn02ID = ("cm") + strSelectedCmn02ChNo + ("02");
                    sValueReceived = GetCurrentValue(sGetDispCmn02ID, true);
                    break;
                case "97devstate":
                    // The device state is answered directly from TerminalConnected as "1" or "0",
                    // without calling GetCurrentValue.
                    if (TerminalConnected) return "1";
                    else return "0";
            }
            // An ID that matches no case returns the initial empty string.
            return sValueReceived;
        }
    }
}
