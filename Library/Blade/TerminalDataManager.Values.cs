/*
 * Reads, lists, validates and writes terminal variable values keyed by string IDs, where the first
 * two characters of an ID choose how the value is obtained. For IDs not routed elsewhere,
 * GetCurrentValue caches each first read as a row in m_dtUpdate, so later reads of the same ID,
 * including those made by the range, scale and validation helpers, return the cached row and not a
 * fresh terminal read. A record index from GetVariableRecord leads through m_dtValues to
 * m_dtValueGroup rows whose text is a comma-separated list of "actual=display" pairs;
 * GetSharedDataActualAndDispValue splits one pair, and several methods use it to map stored values
 * to display text. Ranges either expand a "##" placeholder into two-digit indices or split one
 * space-separated value by position, and SetVariable rewrites one such element before handing the
 * whole string to another overload. Most failures are reported through productTalkHandler with
 * code 4 and turn into "", null or false.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace Blade
{
public partial class TerminalDataManager {
    /// <summary>
    /// Returns "" at once when m_dtUpdate is null, even for the "90", "80" and "97" prefixes, which
    /// are routed to their own readers before the cache is consulted. getStoredValue true returns
    /// the raw stored value; false maps it through the record's value group to display text.
    /// </summary>
    public string GetCurrentValue(string sVariableID, bool getStoredValue) {
        // Return if the data table is empty
        if (m_dtUpdate == null) {
            return "";
        }

        int dataIndex = 0;
        String sReadValue = "";
        // This Substring sits outside the try, so an ID shorter than two characters throws
        // ArgumentOutOfRangeException to the caller instead of returning "".
        string sVariableType = sVariableID.Substring(0, 2);
        if (sVariableType == "90") {
            return GetCurrentTableValue(sVariableID);
        } else if (sVariableType == "80") {
            return GetSystemValue(sVariableID);
        } else if (sVariableType == "97") {
            return GetCurrentValue97(sVariableID);
        }
        try {
            // Upper-casing makes letter case irrelevant for the cache key and the record lookup,
            // so "cs0101" and "CS0101" share one cached row.
            sVariableID = sVariableID.ToUpper();

            // Get the index for the variable
            dataIndex = GetVariableRecord(sVariableID);
            // An unknown ID returns "" without adding any row to m_dtUpdate.
            if (dataIndex < 0) {
                return "";
            }

            // First check whether the value has already been updated 
            // This will happen when the user modified the values -  
            // used the case where a value on DCP need to be modified depending on the
            // modification of a another variable - so the cashed value has to be checked
            string sFilter = "ID = '" + sVariableID.Replace("'", "''") + "'";
            // The filter above doubles single quotes so the ID stays one string literal in the
            // DataTable expression. Only exactly one matching row counts as a hit; zero matches,
            // or two or more, take the read path below and append another row.
            DataRow[] foundRows = m_dtUpdate.Select(sFilter);
            if (foundRows != null && foundRows.Length == 1) {
                sReadValue = foundRows[0]["Value"].ToString();
            } else {
                // Read the value from the terminal or the defaults
                String TempValue = "";
                // IDs starting with "99" are formatted locally from the record and never read from
                // the terminal.
                if (sVariableID.Substring(0, 2) == "99") {
                    // Local variables
                    FormatLocalVariable(sVariableID, dataIndex, out TempValue);
                } else {
                    // When disconnected, GetSpecialValue gets the first chance and only on false
                    // is DefaultValue used; dataIndex serves as a row index into m_dtFormType here
                    // and into m_dtValues later, so both tables are addressed by the same record
                    // position.
                    if (m_bConnectedToTerminal) {
                        ReadFromTerminal(sVariableID, out TempValue);
                    } else {
                        if (!GetSpecialValue(sVariableID, ref TempValue)) {
                            TempValue = m_dtFormType.Rows[dataIndex]["DefaultValue"].ToString();
                        }
                    }
                }

                // The fresh value goes into both Value and ModifiedValue with an empty
                // DefaultValue, and the row is added before any display mapping, so the cache
                // always holds the stored form and the next call for this ID stops at the lookup
                // above.
                DataRow dr = m_dtUpdate.NewRow();
                dr["ID"] = sVariableID;
                dr["ModifiedValue"] = TempValue;
                dr["Value"] = TempValue;
                dr["DefaultValue"] = "";
                m_dtUpdate.Rows.Add(dr);
                sReadValue = TempValue;
            }

            // Check whether the display value is also needed
            if (!getStoredValue) {
                // sReadValue is replaced only when the value group holds a matching pair;
                // otherwise the stored value is returned unchanged.
                GetShDataDisplayValue(ref sReadValue, dataIndex);
            }

        } catch (System.Exception e) {
            // handle any other exception that might occur.
            productTalkHandler(4, e.Message);
            return "";
        }
        return sReadValue;
    }
    /// <summary>
    /// Example: group text "0=Off,1=On" turns "1" into "On", while "2" stays "2". An empty value or
    /// negative index returns at once, an entry without '=' ends the scan with the value untouched,
    /// and exceptions go only to the console, not to productTalkHandler.
    /// </summary>
    private void GetShDataDisplayValue(ref string shdataValue, int recordIndex) {
        try {
            if (shdataValue.Length <= 0 || recordIndex < 0) {
                return;
            }
            // Values_Id is placed in the filter without quotes, so it is compared as a number;
            // only the first matching group row is used below.
            string strFilter1 = string.Format("Values_Id = {0}", m_dtValues.Rows[recordIndex]["Values_Id"].ToString());

            DataRow[] foundRows1 = m_dtValueGroup.Select(strFilter1);
            if (foundRows1 == null || foundRows1.Length <= 0) {
                return;
            }

            string shdataText = foundRows1[0]["ValueGroup_Text"].ToString();

            // The shared data is given not stored value, hence no need to 
            // decode it
            if (shdataText.IndexOf('=') != -1) {
                int separator = 0;
                int start = 0;
                string sValues = "";
                // Each pass takes the text up to the next comma; the last piece is taken when no
                // comma remains, which ends the loop. Example "0=Off,1=On" yields "0=Off" then
                // "1=On"; a trailing comma ends the loop because start reaches the length, but
                // ",," yields an empty piece with no '=' and stops the whole scan.
                while (separator != -1 && start < shdataText.Length) {
                    separator = shdataText.IndexOf(',', start);
                    if (-1 == separator) {
                        sValues = shdataText.Substring(start, shdataText.Length - start);
                    } else {
                        sValues = shdataText.Substring(start, (separator - start));
                        start = separator + 1;
                    }
                    string shdataActualValue = "";
                    string shdataDispValue = "";
                    if (!GetSharedDataActualAndDispValue(sValues, ref shdataActualValue, ref shdataDispValue)) {
                        return;
                    }
                    // Pair parts are trimmed but shdataValue is not, so a stored value with
                    // surrounding spaces never matches.
                    if (shdataActualValue == shdataValue) {
                        shdataValue = shdataDispValue;
                        break;
                    }
                }
            }
        } catch (System.Exception e) {
            System.Console.WriteLine(e.Message);
        }
    }
    /// <summary>
    /// Applies the same pair scan to a list passed in directly, returning the display text for
    /// sStoredVal. Unlike the ref overload it returns "" when nothing matches, when the list has no
    /// '=', or when an entry is malformed.
    /// </summary>
    private string GetShDataDisplayValue(string sAllValues, string sStoredVal) {
        // The shared data is given not stored value, hence no need to 
        // decode it
        if (sAllValues.IndexOf('=') != -1) {
            int separator = 0;
            int start = 0;
            string sValues = "";
            while (separator != -1 && start < sAllValues.Length) {
                separator = sAllValues.IndexOf(',', start);
                if (-1 == separator) {
                    sValues = sAllValues.Substring(start, sAllValues.Length - start);
                } else {
                    sValues = sAllValues.Substring(start, (separator - start));
                    start = separator + 1;
                }
                string shdataActualValue = "";
                string shdataDispValue = "";
                if (!GetSharedDataActualAndDispValue(sValues, ref shdataActualValue, ref shdataDispValue)) {
                    return "";
                }
                if (shdataActualValue == sStoredVal) {
                    return shdataDispValue;
                }
            }
        }
        return "";
    }
    /// <summary>
    /// Returns the raw pair-list text of the variable's value group, or "" when the record or group
    /// is missing or an exception is reported.
    /// </summary>
    public string GetAllValues(string sVariableID) {
        string strRetAllValues = "";
        try {
            // For the variables of type 90, ignore the single digit/table index
            string sVariableType = sVariableID.Substring(0, 2);
            // For a "90" ID everything up to and including the first underscore is dropped and
            // "90" prefixed again, e.g. "902_abc" becomes "90abc"; an ID without an underscore is
            // looked up as given.
            if (sVariableType == "90") {
                int idx = sVariableID.IndexOf("_");
                if (idx != -1) {
                    sVariableID = sVariableID.Substring(idx + 1);
                    sVariableID = "90" + sVariableID;
                }
            }

            int idxData = GetVariableRecord(sVariableID);
            if (idxData < 0) {
                return "";
            }
            string strFilter1 = string.Format("Values_Id = {0}", m_dtValues.Rows[idxData]["Values_Id"].ToString());

            DataRow[] foundRows1 = m_dtValueGroup.Select(strFilter1);
            if (foundRows1 == null || foundRows1.Length <= 0) {
                return "";
            }

            // More than one item
            if (foundRows1.Length > 1) {
                // This is specific to IND310 only - since this 
                // product uses only CS?? sharedData variable
                string sGroupID = sVariableID.Substring(2, 2);
                for (int idx = 0; idx < foundRows1.Length; idx++) {
                    if (foundRows1[idx]["ID"].ToString() == sGroupID) {
                        return foundRows1[idx]["ValueGroup_Text"].ToString();
                    }
                }
                // If this didn't return, see if XX value exists - This is for
                // better readability of the sharedData file
                for (int idx = 0; idx < foundRows1.Length; idx++) {
                    if (foundRows1[idx]["ID"].ToString().ToUpper() == "XX") {
                        return foundRows1[idx]["ValueGroup_Text"].ToString();
                    }
                }
            } else {
                // "99AVSC" is only reached with a single group row; its list is built from
                // m_byAvailableScales, where each non-zero entry at position idx yields
                // "idx+1=scale,". Example {1,3,0,0} gives "1=1,2=3,", whose trailing comma the
                // pair scan ignores.
                if (sVariableID == "99AVSC") {
                    GetAvailableScales();
                    string strValues = "";
                    for (int idx = 0; idx < m_byAvailableScales.Length; idx++) {
                        if (0 != m_byAvailableScales[idx]) {
                            strValues += (idx + 1).ToString() + "=" + Convert.ToInt32(m_byAvailableScales[idx]).ToString() + ",";
                        }
                    }
                    return strValues;
                }

                strRetAllValues = foundRows1[0]["ValueGroup_Text"].ToString();

                // The switch compares the upper-cased ID, so any case of these twenty IDs matches.
                switch (sVariableID.ToUpper()) {
                    case "DC0104":
                    case "DC0204":
                    case "DC0304":
                    case "DC0404":
                    case "DC0504":
                    case "DC0604":
                    case "DC0704":
                    case "DC0804":
                    case "DC0904":
                    case "DC1004":
                    case "DC1104":
                    case "DC1204":
                    case "DC1304":
                    case "DC1404":
                    case "DC1504":
                    case "DC1604":
                    case "DC1704":
                    case "DC1804":
                    case "DC1904":
                    case "DC2004": {
                            // It is special variable just return the all values list
                            // So that it can be replaced by any components of the Input block
                            string strBaseSetup = sVariableID.Substring(2, 2);
                            string sModeVarID = "99DC" + strBaseSetup;
                            string strVal = GetCurrentValue(sModeVarID, true);
                            if ("1" == strVal || "5" == strVal || "10" == strVal) {
                                // "99DCTR" matches none of these cases, so the recursion ends
                                // after one level.
                                return GetAllValues("99DCTR");
                            }
                            break;
                        }
                }
            }
        } catch (System.Exception e) {
            // handle any other exception that might occur.
            productTalkHandler(4, e.Message);
        }
        return strRetAllValues;
    }
    /// <summary>
    /// Probes "CS" + two-digit index + "01" for each index from 1 to the count GetGroupInfo gives
    /// for "CS", and packs every index whose value is not "N" in any case into m_byAvailableScales,
    /// ending with a 0. Each probe goes through GetCurrentValue, so an ID already in m_dtUpdate
    /// yields its cached value. If GetGroupInfo fails, the array keeps whatever it held before.
    /// </summary>
    public void GetAvailableScales() {
        // Force to load the values from terminal - This is done to 
        // reset any previous caching of the values
        string sVariableType = "CS"; // This is spec by IND310
        string sPatch = "01"; // This is spec by IND310
        int nMaxValues = 0;
        string sVariableID = sVariableType;

        string strDataNodes;
        string unitsXpath;
        int nValueID;
        if (!GetGroupInfo(sVariableID, out strDataNodes, out nMaxValues, out unitsXpath, out nValueID)) {
            return;
        }

        // This function is terminal specific and device spec - Hard coded
        // this part, hoping that the template files are same across all devices
        m_byAvailableScales = new byte[nMaxValues + 1];
        string sReadValue;
        int idxValidScales = 0;
        for (int idx = 1; idx <= nMaxValues; idx++) {
            sVariableID = sVariableType;
            // Indices below 10 get a leading zero, so index 3 probes "CS0301" and index 12 probes
            // "CS1201".
            if (idx < 10) {
                sVariableID += "0" + idx.ToString() + sPatch;
            } else {
                sVariableID += idx.ToString() + sPatch;
            }
            sReadValue = GetCurrentValue(sVariableID, true);
            if (sReadValue.ToUpper() != "N") {
                m_byAvailableScales[idxValidScales++] = (byte)idx;
            }
        }
        m_byAvailableScales[idxValidScales] = 0;
    }
    /// <summary>
    /// Chooses the DataTable that matches m_nLoadedTable and appends its column; a null table or an
    /// unlisted enum value leaves strCollect untouched, so GetVariableRange then returns an empty
    /// collection.
    /// </summary>
    private void LoadTableData(String sVariableID, ref System.Collections.Specialized.StringCollection strCollect) {
        switch (m_nLoadedTable) {
            case SABRETABLES.TABLE_SHIFTVAL1:
                if (null != m_dtShiftVal1) {
                    LoadTableData(m_dtShiftVal1, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_SHIFTVAL2:
                if (null != m_dtShiftVal2) {
                    LoadTableData(m_dtShiftVal2, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_CALTEST1:
                if (null != m_CalTest1Table) {
                    LoadTableData(m_CalTest1Table, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_CALTEST2:
                if (null != m_CalTest2Table) {
                    LoadTableData(m_CalTest2Table, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_A1TABLE:
                if (null != m_A1Table) {
                    LoadTableData(m_A1Table, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_CONNECTIONS:
                if (null != m_ConnTable) {
                    LoadTableData(m_ConnTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_A2TABLE:
                if (null != m_A2Table) {
                    LoadTableData(m_A2Table, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_A3TABLE:
                if (null != m_A3Table) {
                    LoadTableData(m_A3Table, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_A4TABLE:
                if (null != m_A4Table) {
                    LoadTableData(m_A4Table, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_INDEXTABLE:
                if (null != m_IndexTable) {
                    LoadTableData(m_IndexTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_VEHICLETABLE:
                if (null != m_VehicleTable) {
                    LoadTableData(m_VehicleTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_TEMPORARYTABLE:
                if (null != m_TemporaryTable) {
                    LoadTableData(m_TemporaryTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_ALIBITABLE:
                if (null != m_AlibiTable) {
                    LoadTableData(m_AlibiTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case SABRETABLES.TABLE_MAINTENANCELOG:
                if (null != m_MaintLog) {
                    LoadTableData(m_MaintLog, sVariableID, ref strCollect);
                    return;
                }
                break;
        }
    }
    /// <summary>
    /// sVariableID is used as a column name here, so a name the table lacks makes the row indexer
    /// throw. Values are appended in row order, DBNull becomes "", and an empty table adds nothing.
    /// </summary>
    private void LoadTableData(DataTable dTable, String sVariableID, ref System.Collections.Specialized.StringCollection strCollect) {
        // Create and populate the arrary from the table
        DataRowCollection drCollection = dTable.Rows;
        if (null != drCollection && drCollection.Count > 0) {
            String[] strData = new String[drCollection.Count];
            for (int idx = 0; idx < drCollection.Count; idx++) {
                strData[idx] = drCollection[idx][sVariableID].ToString();
            }
            strCollect.AddRange(strData);
        }
    }
    /// <summary>
    /// An iCount of -1 returns the whole column of the loaded table. Any other count reads that
    /// many values starting at iFrom, always in stored form, either by expanding "##" or by
    /// splitting one space-separated value. Another negative count makes the array allocation
    /// throw, which is reported and returns null.
    /// </summary>
    public System.Collections.Specialized.StringCollection GetVariableRange(string sVariableID, int iFrom, int iCount) {
        System.Collections.Specialized.StringCollection strGblCol;
        try {
            strGblCol = new System.Collections.Specialized.StringCollection();

            if (-1 == iCount) {
                LoadTableData(sVariableID, ref strGblCol);
                return strGblCol;
            }

            String[] strData = new String[iCount];

            // Check whether it is array variable
            const string sTo = "##";
            int nToPos = sVariableID.IndexOf(sTo, 0);
            string sVariableIDStart = "";
            string sVariableIDEnd = "";
            string sTempVariableID = sVariableID;
            int nEnd;
            int nStart;
            // Only a "##" after the first character counts as a pattern; one at position 0 falls
            // to the split branch. Example "AB##CD", iFrom 1, iCount 3 reads AB01CD, AB02CD and
            // AB03CD; D2 is a minimum width, so index 100 gives "AB100CD".
            if (nToPos > 0) {
                sVariableIDStart = sVariableID.Substring(0, nToPos);
                sVariableIDEnd = sVariableID.Substring(nToPos + 2);
                nEnd = iFrom + iCount;
                for (nStart = iFrom; nStart < nEnd; nStart++) {
                    if (nToPos > 0) {
                        sTempVariableID = sVariableIDStart + nStart.ToString("D2") + sVariableIDEnd;
                    }
                    strData[nStart - iFrom] = GetCurrentValue(sTempVariableID, true);
                }
                strGblCol.AddRange(strData);
            } else {
                // Multipe data given in one variable
                string strData1 = GetCurrentValue(sTempVariableID, true);
                nEnd = iFrom + iCount;
                for (nStart = iFrom; nStart < nEnd; nStart++) {
                    strData[nStart - iFrom] = GetArrayIndexedData(strData1, nStart);
                }
                strGblCol.AddRange(strData);
            }
        } catch (System.Exception e) {
            productTalkHandler(4, e.Message);
            return null;
        }
        return strGblCol;
    }
    /// <summary>
    /// Turns a range of stored values into display texts using one value group, returning null on
    /// any failure without reporting it. An optional ":n" suffix is cut off before reading and then
    /// picks the nth space-separated element of each read value; e.g. "AB##CD:1" reads the range
    /// for "AB##CD" and keeps element 1 of each result.
    /// </summary>
    public System.Collections.Specialized.StringCollection GetEnumRangeValue(string sSharedVar, int nFrom, int nCount) {
        System.Collections.Specialized.StringCollection strGblCol = null;
        try {
            int idxIndex = sSharedVar.IndexOf(":", 0);
            int nSubIndex = 0;
            if (idxIndex != -1) {
                string strReadData = sSharedVar.Substring(idxIndex + 1);
                // A suffix that is not a whole number throws here, giving null.
                nSubIndex = Convert.ToInt32(strReadData);
                sSharedVar = sSharedVar.Remove(idxIndex, (sSharedVar.Length - idxIndex));
            }

            StringCollection strCollect = GetVariableRange(sSharedVar, nFrom, nCount);

            // Check whether it is array variable
            const string sTo = "##";
            int nToPos = sSharedVar.IndexOf(sTo, 0);
            if (nToPos != -1) {
                string sVariableIDStart = sSharedVar.Substring(0, nToPos);
                string sVariableIDEnd = sSharedVar.Substring(nToPos + 2);
                // The display map comes from the record of the element at nFrom only, so every
                // element of the range is translated with that one group.
                sSharedVar = sVariableIDStart + nFrom.ToString("D2") + sVariableIDEnd;
            }

            int nItemIndex = GetVariableRecord(sSharedVar);
            if (nItemIndex < 0) {
                return null;
            }
            string strFilter1 = string.Format("Values_Id = {0}", m_dtValues.Rows[nItemIndex]["Values_Id"].ToString());
            DataRow[] foundRows1 = m_dtValueGroup.Select(strFilter1);
            if (foundRows1 == null || foundRows1.Length <= 0) {
                return null;
            }

            // Column position 1 of the first group row is read as the pair list, and unlike the
            // other methods the text is parsed even when it has no '='.
            string shdataText = foundRows1[0][1].ToString();

            int separator = 0;
            int start = 0;
            string sValues = "";
            Hashtable sharedData = new Hashtable();
            string shdataActualValue, shdataDispValue;
            while (separator != -1 && start < shdataText.Length) {
                separator = shdataText.IndexOf(',', start);
                if (-1 == separator) {
                    sValues = shdataText.Substring(start, shdataText.Length - start);
                } else {
                    sValues = shdataText.Substring(start, (separator - start));
                    start = separator + 1;
                }
                shdataActualValue = "";
                shdataDispValue = "";
                if (!GetSharedDataActualAndDispValue(sValues, ref shdataActualValue, ref shdataDispValue)) {
                    return null;
                }
                // Hashtable.Add throws on a repeated actual value, so a group listing one value
                // twice makes the whole call return null.
                sharedData.Add(shdataActualValue, shdataDispValue);
            }

            strGblCol = new System.Collections.Specialized.StringCollection();
            string disp; ;
            // Each collected value is reduced in place to its sub-index element before
            // translation.
            if (idxIndex != -1) {
                for (int nLoop = 0; nLoop < strCollect.Count; nLoop++) {
                    disp = strCollect[nLoop];
                    disp = GetArrayIndexedData(disp, nSubIndex);
                    strCollect[nLoop] = disp;
                }
            }

            // If GetVariableRange returned null, this foreach throws and the catch returns null. A
            // value missing from the map gets "", as does any value the special handler rejects.
            foreach (string sData in strCollect) {
                disp = (string)sharedData[sData];
                if (!GetSpecialEnumRangeHandler(sSharedVar, sData, ref disp)) {
                    strGblCol.Add("");
                    continue;
                }
                if (sharedData.Contains(sData)) {
                    strGblCol.Add(disp);
                } else {
                    strGblCol.Add("");
                }
            }
        } catch (System.Exception) {
            return null;
        }
        return strGblCol;
    }
    /// <summary>
    /// Returning false makes the caller add "" for that value. It receives the ID expanded at
    /// nFrom, so "DC##07" from nFrom 1 becomes "DC0107" and blanks every "0" in the range, while
    /// from nFrom 2 it is "DC0207" and nothing is blanked.
    /// </summary>
    private bool GetSpecialEnumRangeHandler(string sVar, string sEnum, ref string sData) {
        switch (sVar.ToUpper()) {
            case "DC0107":
                if (sEnum == "0") {
                    sData = "";
                    return false;
                }
                break;
        }
        return true;
    }
    /// <summary>
    /// Returns the nPos-th piece, counting from 0, between single spaces; two spaces in a row give
    /// an empty piece. Example "10 20 30": nPos 1 gives "20", while nPos 3 or any negative nPos
    /// gives "".
    /// </summary>
    private string GetArrayIndexedData(string sData, int nPos) {
        // Multipe data given in one variable
        int idx1 = 0;
        bool bLast = false;
        int nLoop2 = 0;
        while (true) {
            int idx2 = sData.IndexOf(" ", idx1);
            // This is the last value
            if (idx2 == -1) {
                idx2 = sData.Length;
                bLast = true;
            }
            if (nLoop2 == nPos) {
                return sData.Substring(idx1, (idx2 - idx1));
            }
            if (bLast) {
                break;
            }
            idx1 = idx2 + 1;
            nLoop2++;
        }
        return "";
    }
    /// <summary>
    /// Splits at the first '=' only and trims both parts, so " 1 = On " gives "1" and "On", and
    /// "a=b=c" gives "a" and "b=c". Without '=' it returns false with both outputs untouched; a
    /// null string throws inside the try and also gives false.
    /// </summary>
    public bool GetSharedDataActualAndDispValue(string sharedData, ref string shdataActualValue, ref string shdataDispValue) {
        try {
            int lPos = sharedData.IndexOf("=", 0);
            if (lPos < 0) {
                return false;
            }
            shdataActualValue = sharedData.Substring(0, lPos);
            shdataActualValue = shdataActualValue.Trim();
            lPos++;
            shdataDispValue = sharedData.Substring(lPos, sharedData.Length - lPos);
            shdataDispValue = shdataDispValue.Trim();
        } catch (System.Exception) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Returns false for an unknown ID, an out-of-range value or text that fails to convert; IDs
    /// not listed below pass with any value. Bounds are inclusive on both ends.
    /// </summary>
    public bool ValidateData(string sForm, string sVariableID, string sValue) {
        int dataIndex = GetVariableRecord(sVariableID);
        if (dataIndex < 0) {
            return false;
        }

        string sVariableType = sVariableID.Substring(0, 2);
        string sCurrVal;
        double dblVal;
        int nVal;
        try {
            if (sVariableType == "90") {
                // For the variables of type 90, ignore the single digit/table index
                string sTableVarID = sVariableID.Substring(5);
                // Static variables with predefined range
                switch (sTableVarID.ToLower()) {
                    case SHIFTVAL_VALUE: {
                            dblVal = Convert.ToDouble(sValue);
                            if (dblVal < 0.1 || dblVal > 9.9) {
                                return false;
                            }
                            break;
                        }
                } // switch(sVariableID)
            } // sVariableType
            string sVarIDLC = sVariableID.ToLower();
            // Lower-casing lets an ID in any case hit these cases.
            switch (sVarIDLC) {
                case "zr0105":
                case "zr0205":
                case "zr0305":
                case "zr0405":
                case "zr0505":
                    dblVal = Convert.ToDouble(sValue);
                    if (dblVal < 0d || dblVal > 10d) {
                        return false;
                    }
                    break;

                case "zr0106":
                case "zr0206":
                case "zr0306":
                case "zr0406":
                case "zr0506":
                    // Convert.ToInt32 rejects text such as "5.5", so the resulting exception
                    // returns false rather than rounding.
                    nVal = Convert.ToInt32(sValue);
                    if (nVal < 0 || nVal > 99) {
                        return false;
                    }
                    break;

                case "ce0132":
                case "ce0232":
                case "ce0332":
                case "ce0432":
                case "ce0532":
                    nVal = Convert.ToInt32(sValue);
                    if (nVal < 0 || nVal > 99) {
                        return false;
                    }
                    break;

                case "ce0125":
                case "ce0225":
                case "ce0325":
                case "ce0425":
                case "ce0525":
                    nVal = Convert.ToInt32(sValue);
                    if (nVal < 0 || nVal > 31) {
                        return false;
                    }
                    break;

                case "ce0102":
                case "ce0202":
                case "ce0302":
                case "ce0402":
                case "ce0502":
                    nVal = Convert.ToInt32(sValue);
                    if (nVal < 1 || nVal > 24) {
                        return false;
                    }
                    break;

                case "wk0101":
                case "wk0201":
                case "wk0103":
                case "wk0203":
                case "dp0105":
                case "dp0205":
                case "dp0103":
                case "dp0203":
                case "dp0108":
                case "dp0208":
                case "vw0103":
                    dblVal = Convert.ToDouble(sValue);
                    if (dblVal < 0d || dblVal > 99999999d) {
                        return false;
                    }
                    break;

                case "ce0126":
                case "ce0226":
                    dblVal = Convert.ToDouble(sValue);
                    if (dblVal < 0d || dblVal > (999999d)) {
                        return false;
                    }
                    break;

                case "ce0127":
                case "ce0227":
                    dblVal = Convert.ToDouble(sValue);
                    if (dblVal < 0d || dblVal > (9999d)) {
                        return false;
                    }
                    break;

                case "cs0114":
                case "cs0214":
                    dblVal = Convert.ToDouble(sValue);
                    if (dblVal < (0) || dblVal > (9.9d)) {
                        return false;
                    }
                    break;

                // The new value must also not exceed the stored value of wk0101, e.g. 600 is
                // rejected when wk0101 holds 500. If that read gives "" the conversion throws and
                // the result is false; the read also caches wk0101.
                case "wk0102": {
                        sCurrVal = GetCurrentValue("wk0101", true);
                        dblVal = Convert.ToDouble(sValue);
                        if (dblVal < 0d || dblVal > 99999999d) {
                            return false;
                        }
                        double dblCurrVal = Convert.ToDouble(sCurrVal);
                        if (dblVal > dblCurrVal) {
                            return false;
                        }
                        break;
                    }
                case "wk0202": {
                        sCurrVal = GetCurrentValue("wk0201", true);
                        dblVal = Convert.ToDouble(sValue);
                        if (dblVal < 0d || dblVal > 99999999d) {
                            return false;
                        }
                        double dblCurrVal = Convert.ToDouble(sCurrVal);
                        if (dblVal > dblCurrVal) {
                            return false;
                        }
                        break;
                    }
            }//switch
        } catch (System.Exception e) {
            Console.WriteLine(" IND780 ValidateData " + e.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Writes one element of a space-separated array value. nArrayIndex counts from 0, as in
    /// GetCurrentValue(sVariableID, nArrayIndex), and less than 0 also means the first element.
    /// Only ABY, ABL and AL controls are accepted.
    /// </summary>
    public bool SetVariable(string sVariableID, int nArrayIndex, string sValue) {
        // See if the variable is array type first
        try {
            string sVarType, szVal, szCntrl, szURL, sUnitStr;
            int lCount, lDecPt;
            bool bInhibit;
            string szTblName;
            // GetVariableInfo supplies the control type in szCntrl and the element count in
            // lCount; an unknown variable gives false.
            if (!GetVariableInfo(sVariableID, out sVarType, out szVal, out szURL, out szCntrl,
                 out lCount, out sUnitStr, out lDecPt, out bInhibit, out szTblName,
                 out szVal)) {
                return false;
            }

            // Get the current value
            string tWhole = GetCurrentValue(sVariableID, true);
            if (tWhole.Length <= 0) {
                return false;
            }

            szCntrl = szCntrl.ToUpper();
            if (szCntrl != "ABY" && szCntrl != "ABL" && szCntrl != "AL") {
                return false;
            }
            // Iteration i finds the space that ends element i; when i equals nArrayIndex - 1, the
            // text after that space up to the next one is replaced. Example "1 2 3" with value
            // "9": index 1 gives "1 9 3", index 2 gives "1 2 9". Running out of spaces first
            // returns false.
            if (nArrayIndex > 0) {
                int nStart = 0;
                for (int i = 0; i < lCount; i++) {
                    int iIndex1 = tWhole.IndexOf(" ", nStart);
                    // Element i + 1 starts after this space; without it, it is missing.
                    if (iIndex1 < 0) {
                        return false;
                    }
                    if (i == nArrayIndex - 1) {
                        // T should have the current value
                        int iIndex2 = tWhole.IndexOf(" ", iIndex1 + 1);
                        string szSetValue =
                            tWhole.Substring(0, iIndex1 + 1)
                            + sValue + (iIndex2 < 0 ? "" : tWhole.Substring(iIndex2));
                        // The rebuilt full string goes to the two-argument SetVariable, whose
                        // result is returned.
                        return SetVariable(sVariableID, szSetValue);
                    }
                    nStart = iIndex1 + 1;
                }
            } else {
                // Index 0 or below replaces the text before the first space, so "1 2 3" becomes "9
                // 2 3" and a single "7" becomes "9".
                int iIndex1 = tWhole.IndexOf(" ", 0);
                string szSetValue = sValue + (iIndex1 < 0 ? "" : tWhole.Substring(iIndex1));
                return SetVariable(sVariableID, szSetValue);
            }
        } catch (Exception ex) {
            // After an exception is reported, the method returns false.
            productTalkHandler(4, ex.Message);
            return false;
        }
        return true;
    }
}
}
