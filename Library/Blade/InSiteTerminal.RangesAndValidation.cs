/*
 * Reads, translates, checks and writes terminal settings kept as text. GetVariableRange gets a run
 * of values from one of three places: a column of the DataTable chosen by m_nLoadedTable, a series
 * of numbered variables whose names contain "##", or the space-separated elements of one array
 * value. GetEnumRangeValue builds on that range. It turns each raw value into display text using
 * the "actual=display" pairs linked to the variable through m_dtValues and m_dtValueGroup.
 * ValidateData checks a proposed value against a fixed range chosen by variable ID, using a lookup
 * table built once and kept in LookupCaches.MessageCache. SetVariable rewrites one element of an
 * array value and passes the whole string to the two-argument SetVariable.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Resources;
using System.Windows.Forms;
using System.IO.Ports;
using Microsoft.Win32;
using LookupCaches = HashtableRegistry;
namespace Blade
{

public partial class InSiteTerminal
{
    /// <summary>
    /// Copies the sVariableID column of the table selected by m_nLoadedTable into strCollect. If
    /// the selected table is null, or m_nLoadedTable matches no case, strCollect is left unchanged,
    /// so the caller gets an empty collection rather than an error.
    /// </summary>
    private void LoadTableData(string sVariableID, ref StringCollection strCollect)
    {
        // Each case passes its table to the DataTable overload and returns. The break after each
        // null check is reached only when that table has not been loaded.
        switch (m_nLoadedTable)
        {
            case EXCALTABLES.TABLE_CALTEST1:
                if (m_dtCalTest1 != null)
                {
                    LoadTableData(m_dtCalTest1, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CALTEST2:
                if (m_dtCalTest2 != null)
                {
                    LoadTableData(m_dtCalTest2, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CALTEST3:
                if (m_dtCalTest3 != null)
                {
                    LoadTableData(m_dtCalTest3, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CALTEST4:
                if (m_dtCalTest4 != null)
                {
                    LoadTableData(m_dtCalTest4, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CALFREE1:
                if (m_dtCalFree1 != null)
                {
                    LoadTableData(m_dtCalFree1, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CALFREE2:
                if (m_dtCalFree2 != null)
                {
                    LoadTableData(m_dtCalFree2, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CALFREE3:
                if (m_dtCalFree3 != null)
                {
                    LoadTableData(m_dtCalFree3, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CALFREE4:
                if (m_dtCalFree4 != null)
                {
                    LoadTableData(m_dtCalFree4, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_SHIFTVAL1:
                if (m_dtShiftVal1 != null)
                {
                    LoadTableData(m_dtShiftVal1, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_SHIFTVAL2:
                if (m_dtShiftVal2 != null)
                {
                    LoadTableData(m_dtShiftVal2, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_SHIFTVAL3:
                if (m_dtShiftVal3 != null)
                {
                    LoadTableData(m_dtShiftVal3, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_SHIFTVAL4:
                if (m_dtShiftVal4 != null)
                {
                    LoadTableData(m_dtShiftVal4, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_TARETABLE:
                if (m_dtTareTable != null)
                {
                    LoadTableData(m_dtTareTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CONTAINERTABLE:
                if (m_dtContainerTable != null)
                {
                    LoadTableData(m_dtContainerTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_TARGETTABLE:
                if (m_dtTargetTable != null)
                {
                    LoadTableData(m_dtTargetTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_ALIBI:
                if (m_dtAlibiTable != null)
                {
                    LoadTableData(m_dtAlibiTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_ERROR:
                if (m_dtErrorTable != null)
                {
                    LoadTableData(m_dtErrorTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_MAINTENANCE:
                if (m_dtMaintenanceTable != null)
                {
                    LoadTableData(m_dtMaintenanceTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_CHANGE:
                if (m_dtChangeTable != null)
                {
                    LoadTableData(m_dtChangeTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_DISCRETE_INPUT:
                if (m_dtDIOInputTable != null)
                {
                    LoadTableData(m_dtDIOInputTable, sVariableID, ref strCollect);
                    return;
                }
                break;
            case EXCALTABLES.TABLE_DISCRETE_OUTPUT:
                if (m_dtDIOOutputTable != null)
                {
                    LoadTableData(m_dtDIOOutputTable, sVariableID, ref strCollect);
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Appends the value in column sVariableID of every row, in row order, to strCollect. A table
    /// with no rows adds nothing. A column name that the table lacks makes the row indexer throw,
    /// and the exception reaches the caller.
    /// </summary>
    private void LoadTableData(DataTable dTable, string sVariableID, ref StringCollection strCollect)
    {
        DataRowCollection rowCollect = dTable.Rows;
        if (rowCollect != null && rowCollect.Count > 0)
        {
            // Values are gathered into an array first, so they can be added to the collection in
            // one AddRange call.
            string[] strArr = new string[rowCollect.Count];
            for (int i = 0; i < rowCollect.Count; ++i)
            {
                // ToString turns a database null cell into an empty string, so such a row still
                // takes one slot in the result.
                strArr[i] = rowCollect[i][sVariableID].ToString();
            }
            strCollect.AddRange(strArr);
        }
    }

    /// <summary>
    /// Returns iCount values starting at element or suffix iFrom. Any exception, such as a failed
    /// read or a negative iCount other than -1, is written to the console and null is returned.
    /// Callers must therefore check for null.
    /// </summary>
    public StringCollection GetVariableRange(string sVariableID, Int32 iFrom, Int32 iCount)
    {
        StringCollection strCollect;
        try
        {
            strCollect = new StringCollection();

            // If the count value is -1, the values are loaded from the loaded table
            // and not from sharedvariables
            if (iCount == -1)
            {
                LoadTableData(sVariableID, ref strCollect);
                return strCollect;
            }

            // A negative iCount other than -1 makes this allocation throw, which ends in the null
            // return below.
            string[] sData = new string[iCount];
            // A "##" marks where a two-digit index goes in a family of numbered variable names.
            // Only a "##" after the first character counts, because n must be greater than zero.
            Int32 n = sVariableID.IndexOf(@"##", 0);
            Int32 j;
            Int32 k;
            string sPrefix = @"";
            string sSuffix = @"";
            string sTemp = sVariableID;

            if (n > 0)
            {
                sPrefix = sVariableID.Substring(0, n);
                sSuffix = sVariableID.Substring(n + 2);
                // Example: "ab##cd" with iFrom 1 and iCount 3 reads "ab01cd", "ab02cd" and
                // "ab03cd". The D2 format pads to two digits, so an index of 100 or more gives
                // three digits.
                for (j = iFrom + iCount, k = iFrom; k < j; ++k)
                {
                    if (n > 0)
                    {
                        sTemp = sPrefix + k.ToString(@"D2") + sSuffix;
                    }
                    // k - iFrom maps the index to a zero-based slot, so the first value read
                    // always lands in sData[0].
                    sData[k - iFrom] = GetCurrentValue(sTemp, true);
                }
                strCollect.AddRange(sData);
            }
            else
            {
                // Without a placeholder the variable is read once, and its text is treated as a
                // space-separated array. Example: "5 6 7" with iFrom 1 and iCount 2 gives "6" and
                // "7". An index past the end gives an empty string, not an error.
                string s = GetCurrentValue(sTemp, true);
                int iTotal = iFrom + iCount;
                for (Int32 i = iFrom; i < iTotal; ++i)
                {
                    sData[i - iFrom] = GetArrayIndexedData(s, i);
                }
				strCollect.AddRange(sData);
            }
        }
        catch (System.Exception e)
        {
            // Display the necessary message
            System.Console.WriteLine(e.Message);
            return null;
        }

        return strCollect;
    }

    /// <summary>
    /// Returns display text for nCount raw values of an enumerated variable. A ":n" suffix on
    /// sSharedVar picks element n of each value. Returns null if the variable record or its value
    /// group cannot be found, if an enum entry has no "=", if an actual value appears twice, or if
    /// any exception occurs.
    /// </summary>
    public StringCollection GetEnumRangeValue(string sSharedVar, Int32 nFrom, Int32 nCount)
    {
        StringCollection strCollect = null;

        try
        {
            // Find whether it is indexed array text example #1:2 #1:4 etc
            int indexArray = sSharedVar.IndexOf(@":", 0);
            int iPos = 0;
            string strTempPos;
            // It is an Array
            if (indexArray != -1)
            {
                // Example: "ab0101:2" sets iPos to 2 and leaves "ab0101" as the variable name. A
                // non-numeric suffix makes Convert throw, which leads to the null return.
                strTempPos = sSharedVar.Substring(indexArray + 1);
                iPos = System.Convert.ToInt32(strTempPos);
                // remove the ":x" part
                sSharedVar = sSharedVar.Remove(indexArray, sSharedVar.Length - indexArray);
            }

            // This function is only called for ITEM_ENUMERATED or RANGEENUM type 
            // variable(Audit settings for example)...
            StringCollection strByteData = GetVariableRange(sSharedVar, nFrom, nCount);

            // For a "##" family the enum definition is looked up through the first member of the
            // range. Example: "ab##cd" with nFrom 3 is looked up as "ab03cd".
            int nSharedPos = sSharedVar.IndexOf(@"##", 0);
            string sPrefix;
            string sSuffix;
            if (nSharedPos != -1)
            {
                sPrefix = sSharedVar.Substring(0, nSharedPos);
                sSuffix = sSharedVar.Substring(nSharedPos + 2);
                sSharedVar = sPrefix + nFrom.ToString(@"D2") + sSuffix;
            }

            int nRecCount = GetVariableRecord(sSharedVar);
            if (nRecCount < 0) return null;

            // The record's Values_Id links it to its row in m_dtValueGroup. The filter expression
            // is built from the value's text, so it depends on how that ID prints.
            object obj = m_dtValues.Rows[nRecCount]["Values_Id"];
            string sFilter = @"Values_Id = " + obj.ToString();

            DataRow[] drVGroup = m_dtValueGroup.Select(sFilter);
            if (drVGroup == null || drVGroup.Length <= 0) return null;

            // Column 1 of the first matching group row holds the comma-separated "actual=display"
            // list. It goes through GetMultilingualAllValues before it is parsed.
            string str = drVGroup[0][1].ToString();
            str = GetMultilingualAllValues(str);

            // Split the str for each enum value
            int nStartIndex = 0;
            int nEndIndex = 0;
            string sEnumString = @"";
            Hashtable htable = new Hashtable();
            // Splits the list on commas. Example: "0=Off,1=On" gives the pairs 0→Off and 1→On. A
            // trailing comma ends the loop cleanly, because nStartIndex reaches the end of the
            // string. An empty entry between two commas has no "=" and makes the method return
            // null.
            while (nEndIndex != -1 && nStartIndex < str.Length)
            {
                nEndIndex = str.IndexOf((Char)',', nStartIndex);
                if (-1 == nEndIndex)
                {
                    // This is the last entry. nEndIndex is now -1, which stops the loop after this
                    // pass.
                    sEnumString = str.Substring(nStartIndex, str.Length - nStartIndex);
                }
                else
                {
                    sEnumString = str.Substring(nStartIndex, nEndIndex - nStartIndex);
                    nStartIndex = nEndIndex + 1;
                }
                // Parse for the actual valiue and the display value
                string sActVal = @"";
                string sDispVal = @"";
                if (!GetSharedDataActualAndDispValue(sEnumString, ref sActVal, ref sDispVal))
                {
                    return null;
                }
                // Hashtable.Add throws on a repeated actual value, so a list with duplicates gives
                // null through the catch, not a partial result.
                htable.Add(sActVal, sDispVal);	// Number, range - has a hashtable with the value of the enumvalue
            }

            strCollect = new StringCollection();

            // Get only the selected element if the variable is an array
            if (indexArray != -1)
            {
                // Each raw value is cut down to element iPos before translation, so the lookup
                // below compares single elements and not whole arrays.
                for (int v = 0; v < strByteData.Count; v++)
                {
                    string tData = strByteData[v];
                    tData = GetArrayIndexedData(tData, iPos);
                    // Assign the new single data
                    strByteData[v] = tData;
                }
            }

            // Every raw value adds exactly one entry, so the result has the same count and order
            // as the range read. Blank strings fill the slots that cannot be shown.
            foreach (string s in strByteData)
            {
                //add the value according to the uniformity
                string shdataDispValue = (string)htable[s];

                // Cardinal x tolerance special handling
                if (GetSpecialEnumRangeHandler(sSharedVar, s, ref shdataDispValue) == false)
                {
                    // Special handler indicated don't add
                    strCollect.Add(@"");
                    continue;
                }

                if (htable.Contains(s) == true)
                {
                    strCollect.Add(shdataDispValue);
                }
                // else do not add since the value does not exist for this language
                else
                {
                    strCollect.Add(@"");
                }
            }
        }
        catch (System.Exception e)
        {
            return null;
        }

        return strCollect;
    }

    /// <summary>
    /// Returns false, and blanks sData, only for variable DC0107 (compared without regard to case)
    /// with raw value "0". Every other pair returns true and leaves sData unchanged.
    /// </summary>
    private bool GetSpecialEnumRangeHandler(string sVar, string sEnum, ref string sData)
    {
        switch (sVar.ToUpper())
        {
            case @"DC0107":
                {
                    if (sEnum == @"0")
                    {
                        // Filter the "2 AND " value for cardinal, it shouldn't appear if tolerance is not
                        // configured.  Instead of reloading the combobox, simple "blank" out the element.
                        sData = @"";
                        return false;
                    }
                }
                break;
            default:
                break;
        }
        return true;
    }
    // This function  sets the value according to the array type.
    private string GetArrayIndexedData(string sData, int nPos)
    {
        Int32 nPrevPos = 0;
        bool bIsLastCount = false;
        Int32 iCount = 0;
        while (true)
        {
            // When no space is left, the end of the string ends the element, and this pass is the
            // last one whatever nPos is.
            Int32 nPos1 = sData.IndexOf(@" ", nPrevPos);
            if (nPos1 == -1)
            {
                nPos1 = sData.Length;
                bIsLastCount = true;
            }
            // The match is checked before the last-element test, so the final element can still be
            // returned.
            if (iCount == nPos)
            {
                return sData.Substring(nPrevPos, nPos1 - nPrevPos);
            }

            // This is the last iteration
            if (bIsLastCount == true)
            {
                break;
            }

            nPrevPos = nPos1 + 1;
            iCount += 1;
        }
        return @"";
    }

    // Query the value and Display value from the data
    public bool GetSharedDataActualAndDispValue(string sharedData, ref string shdataActualValue, ref string shdataDispValue)
    {
        try
        {
            Int32 nPos = sharedData.IndexOf(@"=", 0);
            if (nPos < 0)
            {
                return false;
            }

            shdataActualValue = sharedData.Substring(0, nPos);
            shdataActualValue = shdataActualValue.Trim();

            // Advance the pointer to get the display value
            nPos += 1;
            shdataDispValue = sharedData.Substring(nPos, sharedData.Length - nPos);
            shdataDispValue = shdataDispValue.Trim();
        }
        catch (Exception e)
        {
            // A null sharedData throws from IndexOf and ends up here as a false result.
            return false;
        }
        return true;
    }

    // This function will check for out of range values
    public bool ValidateData(string sForm, string sVariableID, string sValue)
    {
        // The ID-to-case table is built on the first call and then shared through
        // LookupCaches.MessageCache. Its keys are lower case to match the lowered ID used for
        // lookup. The case numbers in the switch below must stay in step with the numbers given
        // here.
        if (LookupCaches.MessageCache == null)
        {
            // The table holds 82 entries, numbered 0 to 81. The given capacity and load factor
            // leave plenty of free buckets.
            Hashtable h = new Hashtable(164, 0.5f);

            h.Add(@"xs0122", 0);
            h.Add(@"99zr0105", 1);
            h.Add(@"99zr0205", 2);
            h.Add(@"99zr0305", 3);
            h.Add(@"99zr0405", 4);
            h.Add(@"99zr0505", 5);
            h.Add(@"cs0114", 6);
            h.Add(@"cs0214", 7);
            h.Add(@"cs0314", 8);
            h.Add(@"cs0414", 9);
            h.Add(@"cs0514", 10);
            h.Add(@"ay0116", 11);
            h.Add(@"ay0117", 12);
            h.Add(@"cs0116", 13);
            h.Add(@"cs0216", 14);
            h.Add(@"cs0316", 15);
            h.Add(@"cs0416", 16);
            h.Add(@"cs0516", 17);
            h.Add(@"ay0119", 18);
            h.Add(@"ce0102", 19);
            h.Add(@"ce0202", 20);
            h.Add(@"ce0302", 21);
            h.Add(@"ce0402", 22);
            h.Add(@"ce0502", 23);
            h.Add(@"ax0118", 24);
            h.Add(@"ax0119", 25);
            h.Add(@"bt0102", 26);
            h.Add(@"bt0101", 27);
            h.Add(@"bt0103", 28);
            h.Add(@"rt0102", 29);
            h.Add(@"rt0105", 30);
            h.Add(@"xp0101", 31);
            h.Add(@"99dp04", 32);
            h.Add(@"99ce0126", 33);
            h.Add(@"99ce0226", 34);
            h.Add(@"99ce0326", 35);
            h.Add(@"99ce0426", 36);
            h.Add(@"99ce0526", 37);
            h.Add(@"99ce0127", 38);
            h.Add(@"99ce0227", 39);
            h.Add(@"99ce0327", 40);
            h.Add(@"99ce0427", 41);
            h.Add(@"99ce0527", 42);
            h.Add(@"99ce0105", 43);
            h.Add(@"99ce0205", 44);
            h.Add(@"99ce0305", 45);
            h.Add(@"99ce0405", 46);
            h.Add(@"99ce0505", 47);
            h.Add(@"99ce0106", 48);
            h.Add(@"99ce0206", 49);
            h.Add(@"99ce0306", 50);
            h.Add(@"99ce0406", 51);
            h.Add(@"99ce0506", 52);
            h.Add(@"99ce0107", 53);
            h.Add(@"99ce0207", 54);
            h.Add(@"99ce0307", 55);
            h.Add(@"99ce0407", 56);
            h.Add(@"99ce0507", 57);
            h.Add(@"99ce0108", 58);
            h.Add(@"99ce0208", 59);
            h.Add(@"99ce0308", 60);
            h.Add(@"99ce0408", 61);
            h.Add(@"99ce0508", 62);
            h.Add(@"99ce0109", 63);
            h.Add(@"99ce0209", 64);
            h.Add(@"99ce0309", 65);
            h.Add(@"99ce0409", 66);
            h.Add(@"99ce0509", 67);
            h.Add(@"99ce0110", 68);
            h.Add(@"99ce0210", 69);
            h.Add(@"99ce0310", 70);
            h.Add(@"99ce0410", 71);
            h.Add(@"99ce0510", 72);
            h.Add(@"wk0117", 73);
            h.Add(@"cm0104", 74);
            h.Add(@"wk0118", 75);
            h.Add(@"ce0132", 76);
            h.Add(@"ce0232", 77);
            h.Add(@"ce0332", 78);
            h.Add(@"ce0432", 79);
            h.Add(@"ce0532", 80);
            h.Add(@"pl0101", 81);

            LookupCaches.MessageCache = h;
        }

        // The record check comes before any range test, so an unknown variable fails even when it
        // has no range rule.
        int nRecCount = GetVariableRecord(sVariableID);
        if (nRecCount < 0) return false;

        string sWT = "";
        string sUT = "";

        try
        {
            // Check initially for 90ky1405 variable
            string sTestData;
            // An ID shorter than two characters, or an ID starting with "90" that is shorter than
            // five, makes Substring throw. The catch turns that into false.
            string sVal = sVariableID.Substring(0, 2);
            if (sVal == @"90")
            {
                sTestData = sVariableID.Substring(5);
                switch (sTestData.ToLower())
                {
                    // This check applies only to "90" IDs whose text from position 5 on matches
                    // SHIFTVAL_VALUE in lower case. Afterwards the ID is still looked up in the
                    // table below.
                    case SHIFTVAL_VALUE:
                        {
                            double doVal = System.Convert.ToDouble(sValue);
                            if (doVal < 0.1 || doVal > 9.9)
                            {
                                return false;
                            }
                        }
                        break;
                }
            }

            // Use the lower case version for easier handling
            string lv = sVariableID.ToLower();
            object value;

            // An ID with no table entry gives null here. It skips all range checks and the method
            // returns true.
            if ((value = LookupCaches.MessageCache[lv]) != null)
            {
                int iVal;
                double doVal;
                
                // Each case converts sValue with the current culture. The integer cases use
                // ToInt32, so a decimal value such as "2.5" fails conversion and the method
                // returns false. Every bound is inclusive unless the comparison shows otherwise.
                switch ((int)value)
                {
                    case 0: // xs0122
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 0 || iVal > 31)
                        {
                            return false;
                        }
                        break;
                    case 1: // Auto zero range ('99zr0105')
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 2: // Zero maintenance range ('99zr0205')
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 3: // Motion detect range ('99zr0305')
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 4: // Step zero range ('99zr0405')
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 5: // Center of zero range ('99zr0505')
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 6: // cs0114
                    case 7: // cs0214
                    case 8: // cs0314
                    case 9: // cs0414
                    case 10: // cs0514
                        doVal = System.Convert.ToDouble(sValue);
                        // The lower bound here is 0.1, so 0 is rejected, while the 99zr cases
                        // above accept 0.0.
                        if (doVal < 0.1 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 11: // ay0116
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.1 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 12: // ay0117
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 9.9)
                        {
                            return false;
                        }
                        break;
                    case 13: // cs0116
                    case 14: // cs0216
                    case 15: // cs0316
                    case 16: // cs0416
                    case 17: // cs0516
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 99.0)
                        {
                            return false;
                        }
                        break;
                    case 18: // ay0119
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 1.0 || doVal > 999.9)
                        {
                            return false;
                        }
                        break;
                    case 19: // ce0102
                    case 20: // ce0202
                    case 21: // ce0302
                    case 22: // ce0402
                    case 23: // ce0502
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 2 || iVal > 24)
                        {
                            return false;
                        }
                        break;
                    case 24: // ax0118
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 1 || iVal > 9)
                        {
                            return false;
                        }
                        break;
                    case 25: // ax0119
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 1 || iVal > 99)
                        {
                            return false;
                        }
                        break;
                    case 26: // bt0102
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 1 || iVal > 40)
                        {
                            return false;
                        }
                        break;
                    case 27: // bt0101
                    case 28: // bt0103
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 0 || iVal > 255)
                        {
                            return false;
                        }
                        break;
                    case 29: // rt0102
                    case 30: // rt0105
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 0 || iVal > 99)
                        {
                            return false;
                        }
                        break;
                    case 31: // xp0101
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 1 || iVal > 1500000)
                        {
                            return false;
                        }
                        break;
                    case 32: // 99dp04
                        // The lower bound for the weight depends on variable 99dp0108. When it
                        // reads "0", the weight must be above zero. When it reads anything else,
                        // zero is also accepted. Only the weight part that GetWeightAndUnit takes
                        // from sValue is tested, and no upper limit applies.
                        sTestData = GetCurrentValue("99dp0108", true);
                        GetWeightAndUnit(sValue, out sWT, out sUT);
                        doVal = System.Convert.ToDouble(sWT);
                        if (sTestData == "0")
                        {
                            if (doVal <= 0)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (doVal < 0)
                            {
                                return false;
                            }
                        }
                        break;
                    case 33: // 99ce0126
                    case 34: // 99ce0226
                    case 35: // 99ce0326
                    case 36: // 99ce0426
                    case 37: // 99ce0526
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.1 || doVal > 99.9)
                        {
                            return false;
                        }
                        break;
                    case 38: // 99ce0127
                    case 39: // 99ce0227
                    case 40: // 99ce0327
                    case 41: // 99ce0427
                    case 42: // 99ce0527
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 2.0)
                        {
                            return false;
                        }
                        break;
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        // These cases accept a value with a unit: only the weight part is
                        // converted. Example: a weight of 0.000001 is below .00001 and is
                        // rejected, while 500 passes.
                        GetWeightAndUnit(sValue, out sWT, out sUT);
                        doVal = System.Convert.ToDouble(sWT);
                        if (doVal < .00001 || doVal > 500.0)
                        {
                            return false;
                        }
                        break;
                    case 58: // 99ce0108 Cal test #1 Weight
                    case 59: // 99ce0208 Cal test #2 Weight
                    case 60: // 99ce0308 Cal test #3 Weight
                    case 61: // 99ce0408 Cal test #4 Weight
                    case 62: // 99ce0508 Cal test #0 Weight
                    case 63: // 99ce0109 Cal test #1 Weight
                    case 64: // 99ce0209 Cal test #2 Weight
                    case 65: // 99ce0309 Cal test #3 Weight
                    case 66: // 99ce0409 Cal test #4 Weight
                    case 67: // 99ce0509 Cal test #0 Weight
                    case 68: // 99ce0110 Cal test #1 Weight
                    case 69: // 99ce0210 Cal test #2 Weight
                    case 70: // 99ce0310 Cal test #3 Weight
                    case 71: // 99ce0410 Cal test #4 Weight
                    case 72: // 99ce0510 Cal test #0 Weight
                        // The bounds are 1 and 1000000 inclusive. A value in exponent form such as
                        // "1E3" still converts and passes.
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 1.0 || doVal > 1000000.0)
                        {
                            return false;
                        }
                        break;
                    case 73: // wk0117
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.1 || doVal > 99.9)
                        {
                            return false;
                        }
                        break;
                    case 74: // cm0104 Verify Display Count
                        doVal = System.Convert.ToDouble(sValue);
                        if (doVal < 0.0 || doVal > 99999)
                        {
                            return false;
                        }
                        break;
                    case 75: // wk0118
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 1 || iVal > 10)
                        {
                            return false;
                        }
                        break;
                    case 76:
                    case 77:
                    case 78:
                    case 79:
                    case 80:
                        // Cases 76 to 80 are ce0132 to ce0532. They allow whole numbers 0 to 99
                        // inclusive.
                        iVal = System.Convert.ToInt32(sValue);
                        if (iVal < 0 || iVal > 99)
                        {
                            return false;
                        }
                        break;
                    case 81: // pl0101
                        {
                            // The value must be an integer for every form. The ABRIO form allows 0
                            // to 62. The ControlNet form allows 1 to 99 and the Profibus form 1 to
                            // 125, because those two use exclusive comparisons. Any other form
                            // name has no range check.
                            iVal = System.Convert.ToInt32(sValue);
                            if (sForm == @"CommPLCInterfaceABRIO")
                            {
                                if ((iVal < 0) || (iVal > 62))
                                {
                                    return false;
                                }
                            }
                            else if (sForm == @"CommPLCInterfaceControlNet")
                            {
                                if ((iVal <= 0) || (iVal >= 100))
                                {
                                    return false;
                                }
                            }
                            else if (sForm == @"CommPLCInterfaceProfibus")
                            {
                                if ((iVal <= 0) || (iVal >= 126))
                                {
                                    return false;
                                }
                            }
                        }
                        break;
                    default:
                        // Nothing here, success
                        break;
                }
            }
        }
        catch (System.Exception e)
        {
            // Conversion failures and short IDs both end here. The message goes to the console and
            // the value counts as invalid.
            System.Console.WriteLine(@" IND560 ValidateData " + e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes one element of an array setting by rebuilding the whole space-separated value and
    /// writing it back. Only raw config types ABY, ABL and AL are handled. Any other type, an
    /// unknown variable, or an empty current value returns false. Exceptions are logged and the
    /// method then returns false.
    /// </summary>
    public bool SetVariable(string sVariableID, Int32 nArrayIndex, string sValue)
    {
        // This function is used to set values to registers
        try
        {
            // These outputs are filled by GetVariableInfo. Only sRawConfig and nArraySize are used
            // afterwards.
            string sFriendlyName;
            string sConfigType;
            string sFieldsetName;
            string sRawConfig;
            Int32 nArraySize;
            string sCharSupport;
            Int32 nDecimals;
            bool bIsLimitVerify;
            string sMinimumLimit;
            string sMaximumLimit;

            if (!GetVariableInfo(sVariableID, out sFriendlyName, out sConfigType, out sFieldsetName, out sRawConfig,
                out nArraySize, out sCharSupport, out nDecimals, out bIsLimitVerify, out sMinimumLimit, out sMaximumLimit))
            {
                return false;
            }

            // An empty current value returns false before the type check, so an empty array can
            // never be written through this method.
            string sData = GetCurrentValue(sVariableID, true);
            if (sData.Length <= 0) return false;

            // Check for the user type
            sRawConfig = sRawConfig.ToUpper();
            if (sRawConfig != "ABY" && sRawConfig != "ABL" && sRawConfig != "AL")
            {
                return false;    // Not an user type variable
            }

            // The search treats the index as the number of spaces before the element to replace.
            // Example: "5 6 7" with nArrayIndex 1 becomes "5 X 7", and with nArrayIndex 2 it
            // becomes "5 6 X". An index of 0 or below takes the else branch and replaces the first
            // element.
            if (nArrayIndex > 0)
            {
                // Index starts from 1, otherwise the first element is replaced
                Int32 nStartPos = 0;
                // The loop runs at most nArraySize times. An index larger than nArraySize leaves
                // the loop without a write, and the method returns false at the end.
                for (Int32 i = 0; i < nArraySize; ++i)
                {
                    Int32 nEndPos = sData.IndexOf(@" ", nStartPos);
                    // No space before element nArrayIndex: the element is not there.
                    if (nEndPos < 0)
                        return false;
                    if (i == nArrayIndex - 1)
                    {
                        // Get the replaced string
                        Int32 nNextPos = sData.IndexOf(@" ", nEndPos + 1);
                        // The string is kept up to and including the space before the target, then
                        // sValue is added, then everything from the next space on. When the target
                        // is the last element, nothing follows it.
                        string sReplace = sData.Substring(0, nEndPos + 1) + sValue + (nNextPos < 0 ? "" : sData.Substring(nNextPos));
                        return SetVariable(sVariableID, sReplace);
                    }
                    nStartPos = nEndPos + 1;
                }
            }
            else
            {
                // Everything from the first space on is kept after sValue. A single-element value
                // is replaced entirely.
                Int32 nStartPos = sData.IndexOf(@" ", 0);
                string sReplace = sValue + (nStartPos < 0 ? "" : sData.Substring(nStartPos));
                return SetVariable(sVariableID, sReplace);
            }
        }
        catch (System.Exception e)
        {
            System.Console.WriteLine(@"IND560.cs SetVariable(string sVariableID, int nArrayIndex, string sValue) " + e.Message);
        }

        return false;
    }

    /// <summary>
    /// Turns the character's code into its decimal digits and encodes that text with
    /// InSiteEncoding. Example: 'A' becomes the string "65" before encoding, not the single
    /// character.
    /// </summary>
    static public byte[] GetABytesFromChar(char ch)
    {
        int i = (int)ch;
        string chval = i.ToString();
        return InSiteEncoding.GetBytes(chval);
    }
}
}
