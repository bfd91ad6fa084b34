/*
 * Validates and writes a single variable into the update table. It then spreads the change to
 * related variables and sends changed values to a connected terminal. SetVariable is the entry
 * point: GetVariableRecord checks the ID against m_dtVariables and accepts exact IDs or template
 * rows whose site is "[XX]", ValidateData checks the value, and UpdateValue writes the row into
 * m_dtUpdate. For group "99" aliases, a case number from the lazily built LookupTables.Aliases
 * table selects which dependent variables get derived values, and these also go through
 * UpdateValue. ReadFromDataXML replaces m_dtUpdate and several table references with the contents
 * of a decrypted file. The three paths share m_dtUpdate and m_bIsModified.
 */
using System;
using System.Text;

using System.Collections;
using System.Data;
using System.IO.Ports;
using System.Windows.Forms;
using System.IO;


namespace Blade
{
public partial class TerminalDataManager
{
    #region INTERFACE TO UTILITY

    /// <summary>
    /// SetVariable_ support function.This Method is used for Updating Variables
    /// </summary>
    /// <returns>if function performes supported task then returns True else returns False</returns>
    public bool SetVariable(string sVariableID, string sValue)
    {
        
        
        //code for move the switch table to outside the function since it is constant
        
        if (LookupTables.Aliases == null)
        {

            // The alias table is built on the first call only and reused after that. It maps each
            // group "99" alias ID to the case number the switch below dispatches on. There are 108
            // keys (cases 0 to 107), so capacity 216 with load factor 0.5 leaves room without a
            // resize. Every key is upper-case because the lookup upper-cases the ID first, and
            // Hashtable.Add throws if a key is repeated.
            Hashtable tempHashTable = new Hashtable(216, 0.50f);
            
                tempHashTable.Add("99APPROVAL", 0);

                // Within each block of five, the keys differ only in one two-digit number. Giving
                // them consecutive case numbers lets one switch section serve the whole block and
                // read that number back out of the ID.
                tempHashTable.Add("9901AZ", 1);
                tempHashTable.Add("9902AZ", 2);
                tempHashTable.Add("9903AZ", 3);
                tempHashTable.Add("9904AZ", 4);
                tempHashTable.Add("9905AZ", 5);

                tempHashTable.Add("9901ZR", 6);
                tempHashTable.Add("9902ZR", 7);
                tempHashTable.Add("9903ZR", 8);
                tempHashTable.Add("9904ZR", 9);
                tempHashTable.Add("9905ZR", 10);

                tempHashTable.Add("9901CZ", 11);
                tempHashTable.Add("9902CZ", 12);
                tempHashTable.Add("9903CZ", 13);
                tempHashTable.Add("9904CZ", 14);
                tempHashTable.Add("9905CZ", 15);

                tempHashTable.Add("99TS0103", 16);
                tempHashTable.Add("99TS0203", 17);
                tempHashTable.Add("99TS0303", 18);
                tempHashTable.Add("99TS0403", 19);
                tempHashTable.Add("99TS0503", 20);

                tempHashTable.Add("9916XA", 21);

                // This block has six keys, 14 to 19, which share cases 22 to 27.
                tempHashTable.Add("99NA14", 22);
                tempHashTable.Add("99NA15", 23);
                tempHashTable.Add("99NA16", 24);
                tempHashTable.Add("99NA17", 25);
                tempHashTable.Add("99NA18", 26);
                tempHashTable.Add("99NA19", 27);

                tempHashTable.Add("9901RF", 28);
                tempHashTable.Add("9902RF", 29);
                tempHashTable.Add("9903RF", 30);
                tempHashTable.Add("9904RF", 31);
                tempHashTable.Add("9905RF", 32);

                // Twenty keys, 99DC01 to 99DC20, all fall into one switch section, cases 33 to 52.
                tempHashTable.Add("99DC01", 33);
                tempHashTable.Add("99DC02", 34);
                tempHashTable.Add("99DC03", 35);
                tempHashTable.Add("99DC04", 36);
                tempHashTable.Add("99DC05", 37);
                tempHashTable.Add("99DC06", 38);
                tempHashTable.Add("99DC07", 39);
                tempHashTable.Add("99DC08", 40);
                tempHashTable.Add("99DC09", 41);
                tempHashTable.Add("99DC10", 42);
                tempHashTable.Add("99DC11", 43);
                tempHashTable.Add("99DC12", 44);
                tempHashTable.Add("99DC13", 45);
                tempHashTable.Add("99DC14", 46);
                tempHashTable.Add("99DC15", 47);
                tempHashTable.Add("99DC16", 48);
                tempHashTable.Add("99DC17", 49);
                tempHashTable.Add("99DC18", 50);
                tempHashTable.Add("99DC19", 51);
                tempHashTable.Add("99DC20", 52);

                tempHashTable.Add("99CE0138", 53);
                tempHashTable.Add("99CE0238", 54);
                tempHashTable.Add("99CE0338", 55);
                tempHashTable.Add("99CE0438", 56);
                tempHashTable.Add("99CE0538", 57);

                tempHashTable.Add("99CE0105", 58);
                tempHashTable.Add("99CE0205", 59);
                tempHashTable.Add("99CE0305", 60);
                tempHashTable.Add("99CE0405", 61);
                tempHashTable.Add("99CE0505", 62);

                tempHashTable.Add("99CE0106", 63);
                tempHashTable.Add("99CE0206", 64);
                tempHashTable.Add("99CE0306", 65);
                tempHashTable.Add("99CE0406", 66);
                tempHashTable.Add("99CE0506", 67);

                tempHashTable.Add("99CE0107", 68);
                tempHashTable.Add("99CE0207", 69);
                tempHashTable.Add("99CE0307", 70);
                tempHashTable.Add("99CE0407", 71);
                tempHashTable.Add("99CE0507", 72);

                tempHashTable.Add("99CE0108", 73);
                tempHashTable.Add("99CE0208", 74);
                tempHashTable.Add("99CE0308", 75);
                tempHashTable.Add("99CE0408", 76);
                tempHashTable.Add("99CE0508", 77);

                tempHashTable.Add("99CE0109", 78);
                tempHashTable.Add("99CE0209", 79);
                tempHashTable.Add("99CE0309", 80);
                tempHashTable.Add("99CE0409", 81);
                tempHashTable.Add("99CE0509", 82);

                tempHashTable.Add("99CE0110", 83);
                tempHashTable.Add("99CE0210", 84);
                tempHashTable.Add("99CE0310", 85);
                tempHashTable.Add("99CE0410", 86);
                tempHashTable.Add("99CE0510", 87);

                tempHashTable.Add("99CE0142", 88);
                tempHashTable.Add("99CE0242", 89);
                tempHashTable.Add("99CE0342", 90);
                tempHashTable.Add("99CE0442", 91);
                tempHashTable.Add("99CE0542", 92);

                tempHashTable.Add("99CE0144", 93);
                tempHashTable.Add("99CE0244", 94);
                tempHashTable.Add("99CE0344", 95);
                tempHashTable.Add("99CE0444", 96);
                tempHashTable.Add("99CE0544", 97);

                // 99DS13 stands alone as case 98; the five DP keys after it form cases 99 to 103.
                tempHashTable.Add("99DS13", 98);
                tempHashTable.Add("99DP0108", 99);
                tempHashTable.Add("99DP0208", 100);
                tempHashTable.Add("99DP0308", 101);
                tempHashTable.Add("99DP0408", 102);
                tempHashTable.Add("99DP0508", 103);

                // Each of these four keys has its own case number, though all four switch sections
                // do the same work.
                tempHashTable.Add("99KH0101", 104);
                tempHashTable.Add("99KH0102", 105);
                tempHashTable.Add("99KH0103", 106);
                tempHashTable.Add("99KH0104", 107);

            // The table is published only after every Add has succeeded, so a later call never
            // sees a partly filled table.
            LookupTables.Aliases = tempHashTable;
        }
        

        //end of outside the function that doesnt change

        

        try
        {
            // The group is read before the ID is upper-cased. This makes no difference for the
            // digit groups tested next. A null ID, or one shorter than two characters, throws
            // here, and the catch at the end then returns false.
            string sGroup = sVariableID.Substring(0, 2);

            // Group "90" is handed off whole: the result of SetCurrentTableValue is returned as
            // is. The record lookup, validation, update-table write and alias propagation below do
            // not run for it.
            if (sGroup == "90")
            {
                //this group is a current table, so no need to update it within batch
                //but connection to terminal may be on, so terminal write allowed check
                //else the function returns without updating any value
                return SetCurrentTableValue(sVariableID, sValue);
            }

            // Group "97" returns true even though nothing is written, so the return value alone
            // does not show that the write was refused.
            if (sGroup == "97")
            {
                Console.WriteLine("97 group cannot be written or updated");
                return true;
            }


            //MAIN CODE
            sVariableID = sVariableID.ToUpper();
            // GetVariableRecord returns a row index in m_dtVariables, or -1 when the ID is
            // malformed, unknown or out of range. Only the sign is used here.
            int iRow = GetVariableRecord(sVariableID);

            if (iRow < 0)
            {
                return false;
            }

            // This check runs before any update. A rejected value therefore leaves m_dtUpdate and
            // the terminal untouched.
            if (!ValidateData("", sVariableID, sValue))        //extra check if called from another program
            {
                return false;
            }

            //update the value for the variable
            UpdateValue(sVariableID, sValue);       //this will update

            //the variable cohesion - other variables that are affected by the update of this variable
            string sVehicleID;
            string sInputString;
            string sCurrentValue;
            int iRange;

            // iCount is how many dependent pairs the loop at the end writes. It stays 0 for non-99
            // IDs, for aliases missing from the table, and for alias values that a switch section
            // does not handle.
            int iCount = 0;
            // The arrays hold up to ten pairs, but no switch section fills more than two.
            string[] sTempVariableID = new string[10];
            string[] sTempValue = new string[10];

            if (sVariableID.Substring(0, 2) == "99")
            {
                // An ID that is not in the alias table yields null. That maps to -1, which reaches
                // the default section and writes no dependents.
                object oCaseIndex = LookupTables.Aliases[sVariableID.ToUpper()];
                switch (oCaseIndex == null ? -1 : (int)oCaseIndex)
                {
                    // For 99APPROVAL, the value "4" clears both xs0101 and xs0102. Any other value
                    // sets xs0101 to "1" and copies itself into xs0102; for example, "2" gives "1"
                    // and "2".
                    case 0:
                        iCount = 2;
                        sTempVariableID[0] = "xs0101";
                        sTempVariableID[1] = "xs0102";
                        if (sValue == "4")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "0";
                        }
                        else
                        {
                            sTempValue[0] = "1";
                            sTempValue[1] = sValue;
                        }
                        break;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                        // The two digits after "99" pick the target pair. For 9903AZ, "03" gives
                        // zr0308 and zr0309. The value "0" clears both, "1" sets only the first,
                        // and "2" sets both.
                        sVehicleID = sVariableID.Substring(2, 2);
                        iCount = 2;
                        sTempVariableID[0] = "zr" + sVehicleID + "08";
                        sTempVariableID[1] = "zr" + sVehicleID + "09";

                        if (sValue == "0")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "1")
                        {
                            sTempValue[0] = "1";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "2")
                        {
                            sTempValue[0] = "1";
                            sTempValue[1] = "1";
                        }
                        break;
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        // For 9902ZR, only the value "0" produces writes, clearing ZR0201 and
                        // ZR0202. Any other value leaves iCount at 0, so only the alias itself was
                        // updated.
                        sVehicleID = sVariableID.Substring(2, 2);
                        if (sValue == "0")
                        {
                            iCount = 2;
                            sTempVariableID[0] = "ZR" + sVehicleID + "01";
                            sTempValue[0] = "0";
                            sTempVariableID[1] = "ZR" + sVehicleID + "02";
                            sTempValue[1] = "0";
                        }
                        break;

                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        // This uses the same mapping as the AZ block, aimed at positions 10 and
                        // 11. For example, 9904CZ with "2" sets zr0410 and zr0411 to "1".
                        sVehicleID = sVariableID.Substring(2, 2);
                        iCount = 2;
                        sTempVariableID[0] = "zr" + sVehicleID + "10";
                        sTempVariableID[1] = "zr" + sVehicleID + "11";
                        if (sValue == "0")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "1")
                        {
                            sTempValue[0] = "1";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "2")
                        {
                            sTempValue[0] = "1";
                            sTempValue[1] = "1";
                        }
                        break;

                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                        // Here the number is at characters 4-5. For 99TS0103 the suffix is "01",
                        // which gives ts0103. Since iCount is 1, only ts0103 is written; the
                        // second entry, ts0101, is just the variable whose current value is copied
                        // into ts0103 when the alias value is not "0".
                        sVehicleID = sVariableID.Substring(4, 2);
                        iCount = 1;
                        sTempVariableID[0] = "ts" + sVehicleID + "03";
                        sTempVariableID[1] = "ts" + sVehicleID + "01";
                        if (sValue == "0")
                        {
                            sTempValue[0] = "0";
                        }
                        else                
                        {
                            sTempValue[0] = GetCurrentValue(sTempVariableID[1], true);
                        }
                        break;

                    case 21:
                        // xa0102 receives a 0/1 flag for whether the value is non-zero, and xa0116
                        // receives the raw value.
                        iCount = 2;
                        sTempVariableID[0] = "xa0102";
                        sTempVariableID[1] = "xa0116";
                        if (sValue == "0")
                        {
                            sTempValue[0] = "0";
                        }
                        else
                        {
                            sTempValue[0] = "1";
                        }
                        sTempValue[1] = sValue;
                        break;

                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                        // The second target is numbered six above the first. For 99NA14, the
                        // suffix "14" gives na0114, and 14 + 6 formatted as two digits gives
                        // na0120. The value's two low bits choose which of the pair get six ones:
                        // "1" sets the first, "2" the second, "3" both, and "0" neither.
                        sVehicleID = sVariableID.Substring(4, 2);
                        iCount = 2;
                        sTempVariableID[0] = "na01" + sVehicleID;
                        iRange = System.Convert.ToInt32(sVehicleID, 10);
                        iRange += 6;
                        sTempVariableID[1] = "na01" + iRange.ToString("d2");
                        if (sValue == "0")
                        {
                            sTempValue[0] = "0 0 0 0 0 0";
                            sTempValue[1] = "0 0 0 0 0 0";
                        }
                        else if (sValue == "1")
                        {
                            sTempValue[0] = "1 1 1 1 1 1";
                            sTempValue[1] = "0 0 0 0 0 0";
                        }
                        else if (sValue == "2")
                        {
                            sTempValue[0] = "0 0 0 0 0 0";
                            sTempValue[1] = "1 1 1 1 1 1";
                        }
                        else if (sValue == "3")
                        {
                            sTempValue[0] = "1 1 1 1 1 1";
                            sTempValue[1] = "1 1 1 1 1 1";
                        }
                        break;
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                        // For 9901RF the targets are cm0130 and cm0129. "0" clears both, and "2"
                        // sets cm0130 and clears cm0129. "1" lowers iCount to 1 so that only
                        // cm0130 is set and cm0129 keeps its value.
                        sVehicleID = sVariableID.Substring(2, 2);
                        iCount = 2;
                        sTempVariableID[0] = "cm" + sVehicleID + "30";
                        sTempVariableID[1] = "cm" + sVehicleID + "29";
                        if (sValue == "0")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "2")
                        {
                            sTempValue[0] = "1";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "1")
                        {
                            iCount = 1;
                            sTempVariableID[0] = "cm" + sVehicleID + "30";
                            sTempValue[0] = "1";
                        }
                        break;
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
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
                        // For 99DC07 the targets are dc0107 and dc0207. The values 5, 10 and 7
                        // zero the first and put 1, 2 or 4 in the second. The values 6, 4, 2 and 3
                        // put 1, 2, 3 or 4 in the first and zero the second. "0" clears both. For
                        // example, "10" gives "0" and "2".
                        sVehicleID = sVariableID.Substring(4, 2);
                        iCount = 2;
                        sTempVariableID[0] = "dc01" + sVehicleID;
                        sTempVariableID[1] = "dc02" + sVehicleID;
                        if (sValue == "5")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "1";
                        }
                        else if (sValue == "10")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "2";
                        }
                        else if (sValue == "0")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "7")
                        {
                            sTempValue[0] = "0";
                            sTempValue[1] = "4";
                        }
                        else if (sValue == "6")
                        {
                            sTempValue[0] = "1";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "4")
                        {
                            sTempValue[0] = "2";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "2")
                        {
                            sTempValue[0] = "3";
                            sTempValue[1] = "0";
                        }
                        else if (sValue == "3")
                        {
                            sTempValue[0] = "4";
                            sTempValue[1] = "0";
                        }
                        break;

                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                        // For 99CE0138 the single target is ce0138. Its value is rebuilt as
                        // space-separated text with 14 entries.
                        sVehicleID = sVariableID.Substring(4, 2);
                        iCount = 1;
                        sTempVariableID[0] = "ce" + sVehicleID + "38";
                        // The trimmed length sets how many characters of sValue are converted.
                        // Each character's bytes from GetABytesFromChar are followed by a space
                        // (byte 32).
                        int iStringLength = sValue.Trim().Length;

                        byte[] arrByte = new byte[43];
                        int iByteIndex = 0;

                        int i;
                        for (i = 0; i < iStringLength; i++)
                        {
                            byte[] valByte = GetABytesFromChar(sValue[i]);
                            for (int j = 0; j < valByte.Length; j++)
                            {
                                arrByte[iByteIndex++] = valByte[j];
                            }
                            arrByte[iByteIndex++] = 32;
                        }

                        // Positions the value did not fill are padded with "0 " up to 14 entries.
                        // If each character gives one byte, the value "12" becomes "1 2" followed
                        // by twelve more "0" entries.
                        for (; i < 14; i++)
                        {
                            arrByte[iByteIndex++] = 48;     //the ascii value of 0
                            arrByte[iByteIndex++] = 32;     //the ascii value of " "
                        }

                        // Stepping back one byte drops the final space from the count passed to
                        // GetString, so the text ends in a digit.
                        iByteIndex -= 1;        //the last space
                        sTempValue[0] = System.Text.Encoding.ASCII.GetString(arrByte, 0, iByteIndex);
                        break;


                    case 58:
                    case 59:
                    case 60:
                    case 61:
                    case 62: 
                        // The suffix at characters 4-5 names the CE set. The current value of
                        // CE..04 in that set decides which sibling receives the copy. For 99CE0105
                        // that is CE0104.
                        sVehicleID = sVariableID.Substring(4, 2);
                        sInputString = GetCurrentValue("CE" + sVehicleID + "04", true);

                        // Only the text before the first space is propagated; for example, "12 5"
                        // becomes "12". A value with no space is used whole.
                        iRange = sValue.IndexOf(" ", 0);
                        if (iRange < 0)
                        {
                            sCurrentValue = sValue;
                        }
                        else
                        {
                            sCurrentValue = sValue.Substring(0, iRange);
                        }
                
                        // If CE..04 is "1", the copy goes to CE..07. "2" or "4" sends it to
                        // CE..06, and "3" or "5" to CE..05. Any other setting writes nothing.
                        switch (sInputString)
                        {
                            case "1":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "07";
                                sTempValue[0] = sCurrentValue;
                                break;
                            case "2":
                            case "4":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "06";
                                sTempValue[0] = sCurrentValue;
                                break;
                            case "3":
                            case "5":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "05";
                                sTempValue[0] = sCurrentValue;
                                break;
                            default:
                                break;
                        }
                        break;

                    case 63:
                    case 64:
                    case 65:
                    case 66:
                    case 67:
                        sVehicleID = sVariableID.Substring(4, 2);
                        sInputString = GetCurrentValue("CE" + sVehicleID + "04", true);

                        iRange = sValue.IndexOf(" ", 0);
                        if (iRange < 0)
                        {
                            sCurrentValue = sValue;
                        }
                        else
                        {
                            sCurrentValue = sValue.Substring(0, iRange);
                        }

                        // Compared with the section above, every destination moves up one. "1"
                        // writes nothing, "2"/"4" target CE..07, and "3"/"5" target CE..06.
                        switch (sInputString)
                        {
                            case "1":
                                iCount = 0;
                                break;
                            case "2":
                            case "4":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "07";
                                sTempValue[0] = sCurrentValue;
                                break;
                            case "3":
                            case "5":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "06";
                                sTempValue[0] = sCurrentValue;
                                break;
                            default:
                                break;
                        }
                        break;     
            
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                        sVehicleID = sVariableID.Substring(4, 2);
                        sInputString = GetCurrentValue("CE" + sVehicleID + "04", true);

                        iRange = sValue.IndexOf(" ", 0);
                        if (iRange < 0)
                        {
                            sCurrentValue = sValue;
                        }
                        else
                        {
                            sCurrentValue = sValue.Substring(0, iRange);
                        }

                        // Only a CE..04 setting of "3" propagates, to CE..07. The settings "1",
                        // "2" and any other value write nothing.
                        switch (sInputString)
                        {
                            case "1":
                            case "2":
                                iCount = 0;
                                break;
                            case "3":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "07";
                                sTempValue[0] = sCurrentValue;
                                break;
                            default:
                                break;
                        }
                        break; 

                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 77:
                        sVehicleID = sVariableID.Substring(4, 2);
                        sInputString = GetCurrentValue("CE" + sVehicleID + "04", true);

                        iRange = sValue.IndexOf(" ", 0);
                        if (iRange < 0)
                        {
                            sCurrentValue = sValue;
                        }
                        else
                        {
                            sCurrentValue = sValue.Substring(0, iRange);
                        }

                        // This mirrors the CE..05 section with destinations ten, nine and eight
                        // instead of seven, six and five.
                        switch (sInputString)
                        {
                            case "1":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "10";
                                sTempValue[0] = sCurrentValue;
                                break;
                            case "2":
                            case "4":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "09";
                                sTempValue[0] = sCurrentValue;
                                break;
                            case "3":
                            case "5":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "08";
                                sTempValue[0] = sCurrentValue;
                                break;
                            default:
                                break;
                        }
                        break;

                    case 78:
                    case 79:
                    case 80:
                    case 81:
                    case 82:
                        sVehicleID = sVariableID.Substring(4, 2);
                        sInputString = GetCurrentValue("CE" + sVehicleID + "04", true);

                        iRange = sValue.IndexOf(" ", 0);
                        if (iRange < 0)
                        {
                            sCurrentValue = sValue;
                        }
                        else
                        {
                            sCurrentValue = sValue.Substring(0, iRange);
                        }

                        // "1" writes nothing, "2"/"4" target CE..10, and "3"/"5" target CE..09.
                        switch (sInputString)
                        {
                            case "1":
                                iCount = 0;
                                break;
                            case "2":
                            case "4":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "10";
                                sTempValue[0] = sCurrentValue;
                                break;
                            case "3":
                            case "5":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "09";
                                sTempValue[0] = sCurrentValue;
                                break;
                            default:
                                break;
                        }
                        break;

                    case 83:
                    case 84:
                    case 85:
                    case 86:
                    case 87:
                        sVehicleID = sVariableID.Substring(4, 2);
                        sInputString = GetCurrentValue("CE" + sVehicleID + "04", true);

                        iRange = sValue.IndexOf(" ", 0);
                        if (iRange < 0)
                        {
                            sCurrentValue = sValue;
                        }
                        else
                        {
                            sCurrentValue = sValue.Substring(0, iRange);
                        }

                        // Only the setting "3" propagates, to CE..10. All other settings write
                        // nothing.
                        switch (sInputString)
                        {
                            case "1":
                            case "2":
                                iCount = 0;
                                break;
                            case "3":
                                iCount = 1;
                                sTempVariableID[0] = "CE" + sVehicleID + "10";
                                sTempValue[0] = sCurrentValue;
                                break;
                            default:
                                break;
                        }
                        break;

                    case 88:
                    case 89:
                    case 90:
                    case 91:
                    case 92:
                        iCount = 2;
                        // For 99CE0142 the targets are CE0142 and CE0143. The first becomes "22.5"
                        // for the value "0" and "45" otherwise. The second is always set to "4".
                        sVehicleID = sVariableID.Substring(4, 2);
                        sTempVariableID[0] = "CE" + sVehicleID + "42";
                        sTempVariableID[1] = "CE" + sVehicleID + "43";
                        if (sValue == "0")
                        {
                            sTempValue[0] = "22.5";
                        }
                        else
                        {
                            sTempValue[0] = "45";
                        }

                        sTempValue[1] = "4";
                        break;

                    case 93:
                    case 94:
                    case 95:
                    case 96:
                    case 97:
                        iCount = 1;
                        sVehicleID = sVariableID.Substring(4, 2);
                        // The value is copied unchanged to CE..44 of the same set.
                        sTempVariableID[0] = "CE" + sVehicleID + "44";
                        sTempValue[0] = sValue;
                        break;

                    case 98:
                        iCount = 1;
                        // The value is copied unchanged to DS0113.
                        sTempVariableID[0] = "DS0113";
                        sTempValue[0] = sValue;
                        break;

                    case 99:
                    case 100:
                    case 101:
                    case 102:
                    case 103:
                        iCount = 1;
                        sVehicleID = sVariableID.Substring(4, 2);
                        sTempVariableID[0] = "DP" + sVehicleID + "08";
                        // The alias is the reverse of DP..08: any non-zero value clears it and
                        // "0" sets it, as the alias is read back.
                        if (sValue != "0")
                        {
                            sTempValue[0] = "0";
                        }
                        else
                        {
                            sTempValue[0] = "1";
                        }
                        break;

                    case 104:
                        iCount = 1;
                        // The target is the alias with its "99" prefix removed, so 99KH0101 writes
                        // KH0101. A non-zero value is taken as a zero-based row index into
                        // m_dtAvailKeys, and that row's Key_Text is written. "0" writes an empty
                        // string. A non-numeric value or a missing row throws, which reaches the
                        // catch after the alias itself has already been updated.
                        sTempVariableID[0] = sVariableID.Substring(2, 6);
                        if (sValue != "0")
                        {
                            iRange = System.Convert.ToInt32(sValue);
                            sTempValue[0] = m_dtAvailKeys.Rows[iRange]["Key_Text"].ToString();
                        }
                        else
                        {
                            sTempValue[0] = "";
                        }
                        break;

                    case 105:
                        iCount = 1;
                        // Same rule as 99KH0101, applied to 99KH0102 and target KH0102.
                        sTempVariableID[0] = sVariableID.Substring(2, 6);
                        if (sValue != "0")
                        {
                            iRange = System.Convert.ToInt32(sValue);
                            sTempValue[0] = m_dtAvailKeys.Rows[iRange]["Key_Text"].ToString();
                        }
                        else
                        {
                            sTempValue[0] = "";
                        }
                        break;

                    case 106:
                        iCount = 1;
                        // Same rule as 99KH0101, applied to 99KH0103 and target KH0103.
                        sTempVariableID[0] = sVariableID.Substring(2, 6);
                        if (sValue != "0")
                        {
                            iRange = System.Convert.ToInt32(sValue);
                            sTempValue[0] = m_dtAvailKeys.Rows[iRange]["Key_Text"].ToString();
                        }
                        else
                        {
                            sTempValue[0] = "";
                        }
                        break;

                    case 107:
                        iCount = 1;
                        // Same rule as 99KH0101, applied to 99KH0104 and target KH0104.
                        sTempVariableID[0] = sVariableID.Substring(2, 6);
                        if (sValue != "0")
                        {
                            iRange = System.Convert.ToInt32(sValue);
                            sTempValue[0] = m_dtAvailKeys.Rows[iRange]["Key_Text"].ToString();
                        }
                        else
                        {
                            sTempValue[0] = "";
                        }
                        break;  
                    // Aliases without a section, and IDs outside the alias table, leave iCount at
                    // 0.
                    default:
                        break;
                }    

            }

            // Dependents are written in array order after the alias itself. Each write can trigger
            // its own transmission to the terminal.
            for (int i = 0; i < iCount; i++)
                UpdateValue(sTempVariableID[i], sTempValue[i]);
        }
        catch (Exception e)
        {
            // The message goes to productTalkHandler with code 4. Updates made before the
            // exception are not rolled back.
            productTalkHandler.Invoke(4, e.Message);
            return false;
        }


        // True here means the alias and every dependent named by iCount passed through
        // UpdateValue.
        return true;
    }

    /// <summary>
    /// UpdateValue Method is used for Updating Variables in the particular datatable
    /// </summary>
    private void UpdateValue(string sVariableID, string sValue)
    {
        // This is set only when the stored value actually changes or a new row is created.
        // Together with the write-all flag, it gates the transmission at the end.
        bool bUploadToTerminal = false;

        //now update the value in the Table
        int iIndex = 0;
        // Both IDs are upper-cased before they are compared.
        for (iIndex = 0; iIndex < m_dtUpdate.Rows.Count; iIndex++)
        {
            // The scan is linear and matches IDs case-insensitively, so the lower-case IDs built
            // in SetVariable find their upper-case rows.
            if (m_dtUpdate.Rows[iIndex]["ID"].ToString().ToUpper() == sVariableID.ToUpper())
            {
                // The update table is marked modified even when the new value equals the old one.
                m_bIsModified = true;
                //found the row for the variableID hence update the value
                m_dtUpdate.Rows[iIndex]["ID"] = sVariableID;
                m_dtUpdate.Rows[iIndex]["ModifiedValue"] = sValue;
                // ModifiedValue now holds the new value, while Value still holds the previous one,
                // so object.Equals compares new with old. An old "1" rewritten as "1" gives no
                // upload.
                if (Equals(m_dtUpdate.Rows[iIndex]["ModifiedValue"], m_dtUpdate.Rows[iIndex]["Value"]))
                {
                    bUploadToTerminal = false;
                }
                else
                {
                    bUploadToTerminal = true;
                }
                // After this assignment, Value and ModifiedValue hold the same value.
                m_dtUpdate.Rows[iIndex]["Value"] = sValue;
                break;
            }
        }

        // The loop only runs to the row count when no break occurred, which means the ID was not
        // found.
        if (iIndex >= m_dtUpdate.Rows.Count)
        {
            m_bIsModified = true;
            //did not find the variable in that table - create a row
            DataRow drNewRow = m_dtUpdate.NewRow();
            drNewRow["ID"] = sVariableID;
            drNewRow["ModifiedValue"] = sValue;
            drNewRow["Value"] = sValue;
            // New rows get an empty DefaultValue, the same as rows loaded from a file.
            drNewRow["DefaultValue"] = "";

            m_dtUpdate.Rows.Add(drNewRow);

            // A newly created row always counts as changed.
            bUploadToTerminal = true;
        }


        // This commits pending row changes on m_dsUpdateXML, so the edit is not left as a pending
        // change.
        m_dsUpdateXML.AcceptChanges(); 

        

        //if value has changed (or a write-all runs) and if connected do transmit to terminal
        if ((bUploadToTerminal || m_bWriteAllInProgress) && m_bConnectedToTerminal && TerminalWriteAllowed(sVariableID.Substring(0, 2).ToUpper()))
        {
            // m_sTxVariableID records which ID is in flight for code that handles the terminal's
            // reply.
            m_sTxVariableID = sVariableID;
            // The frame is the ID followed directly by the value; for example, "CE0107" and "12"
            // give "CE010712".
            string sSendingData = sVariableID + sValue;
            SendData(sSendingData, 2);                       //send it to the COM port
            // The call blocks until m_bWaitForResponse is cleared. Meanwhile DoEvents keeps
            // processing window messages so the interface stays responsive.
            while (m_bWaitForResponse)
            {
                Application.DoEvents();
            }
        }
    }

    /// <summary>
    /// GetVariableRecord Method Fetches RowNumber for Variable ID from the Particular Datatable
    /// </summary>
    private int GetVariableRecord(string sVariableID)
    {
        try
        {
            sVariableID = sVariableID.ToUpper();
            // IDs shorter than six characters (group, site and vehicle, two each) are rejected;
            // for example, "CE01" returns -1.
            if (sVariableID.Length < 6)     //have 'XX' padded already, but we still need all the six to proceed
            {
                return -1;
            }

            int i;
            // An ID that itself contains "[XX]" after its start must match a table ID exactly.
            // There is no range check in that case.
            int iPos = sVariableID.IndexOf("[XX]", 0);
            if (iPos > 0)
            {
                for (i = 0; i < m_dtVariables.Rows.Count; i++)
                {
                    if (sVariableID == m_dtVariables.Rows[i]["ID"].ToString().ToUpper())
                    {
                        return i;     //found
                    }
                }

                return -1;      //not found
            }


            //from here on we can send a [XX]
            string sGroup = sVariableID.Substring(0, 2);
            // The ID is split into a two-character group, site and vehicle; for example, "CE0304"
            // gives group "CE", site "03" and vehicle "04".
            string sSite = sVariableID.Substring(2, 2);
            string sVehicle = sVariableID.Substring(4, 2);
            string sVariableInTable;
            string sGroupInTable;
            string sSiteInTable;
            string sVehicleInTable;

            int iTempRow;
            for (i = 0; i < m_dtVariables.Rows.Count; i++)
            {
                // Table IDs are upper-cased too, so stored casing does not affect matching.
                sVariableInTable = m_dtVariables.Rows[i]["ID"].ToString().ToUpper();

                sGroupInTable = sVariableInTable.Substring(0, 2);
                if (sGroup != sGroupInTable)
                {
                    continue;
                }

                // In a template row, the four characters "[XX]" stand in for the site and push the
                // vehicle to characters 6-7. For example, "CE[XX]04" gives site "[XX]" and vehicle
                // "04". This split assumes "[XX]" starts at index 2.
                iPos = sVariableInTable.IndexOf("[XX]", 0);
                if (iPos < 0)
                {
                    sSiteInTable = sVariableInTable.Substring(2, 2);
                    sVehicleInTable = sVariableInTable.Substring(4, 2);
                }
                else
                {
                    sSiteInTable = sVariableInTable.Substring(2, 4);
                    sVehicleInTable = sVariableInTable.Substring(6, 2);
                }

                // Rows whose group matches but whose vehicle differs are skipped.
                if (sVehicle != sVehicleInTable)
                {
                    continue;   //vehicle do not match for this group.
                }


                // A template row accepts any numeric site, subject to the checks below. A
                // non-numeric site throws in the conversion and the catch returns -1.
                if (sSiteInTable == "[XX]")     
                {
                    //This means [XX] was sent
                    iTempRow = System.Convert.ToInt32(sSite, 10); //top convert it back to number
                    // Site "00" is refused.
                    if (iTempRow == 0)
                    {
                        return -1;  //do not want [XX] tp be sent
                    }

                    string groupNum;
                    int indexMin;
                    string controlnums;
                    int endusers;

                    // GetGroupInfo supplies endusers, the upper bound for the site number. If the
                    // group is unknown, the ID is rejected.
                    if (!GetGroupInfo(sGroupInTable, out groupNum, out endusers, out controlnums, out indexMin))
                    {
                        return -1;
                    }

                    
                    // With endusers 5, site "05" returns the template row and "06" returns -1. The
                    // first template row that matches the group and vehicle settles the result;
                    // the scan does not continue past it.
                    if (iTempRow > endusers)
                    {
                        return -1;      //quantity configured max check.
                    }
                    else
                    {
                        return i;
                    }
                }

                // For a non-template row, the site must match exactly.
                if (sSiteInTable == sSite)
                {
                    return i;
                }
            }

        }
        catch (Exception e)
        {
            // Any exception is reported through productTalkHandler with code 4, and the caller
            // sees it as an unknown ID.
            productTalkHandler.Invoke(4, e.Message);
            return -1;
        }

        // The scan ended with no row matching group, vehicle and site.
        return -1;
    }

    /// <summary>
    /// Its used for reading the encrypted XML data file into the utility
    /// </summary>
    public bool ReadFromDataXML(string sFileName)
    {

        try
        {
            // An empty name returns false. A null name throws here, and the outer catch shows it
            // as an error.
            if (sFileName.Length <= 0)
            {
                return false;
            }

            // m_UpdateXML is replaced before the file is checked, so a failed open still leaves it
            // as a new, empty DataSet.
            m_UpdateXML = new DataSet("Update");

            //check the existance of the file before doing a DecryptFile
            FileStream fs;
            try
            {
                // The stream is opened only to confirm the file can be read, so an open failure is
                // shown as a message instead of surfacing from the decrypt call.
                fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
            }
            catch (Exception e)
            {
                string sMessage = e.Message;
                MessageBox.Show(sMessage, "Blade", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Console.WriteLine(e.Message);
                return false;
            }
            // The test stream is closed before DecryptFile opens the file by name.
            fs.Close();
            InsiteSecurity.SecurityUtils.DecryptFile(m_UpdateXML, sFileName);

            // Check file version is there or not.
            DataTable tableHeader = m_UpdateXML.Tables["Header"];
            // A file without a Header table is treated as unreadable.
            if (tableHeader == null)
            {
                string sMsg1 = "Unable to read File. File '" + sFileName + "' is Invalid / Corrupted";
                MessageBox.Show(sMsg1, "Blade", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            //read the version
            SavedFileVersion = tableHeader.Rows[0]["Version"].ToString();
            // The header fields come from row 0. An empty Header table throws into the outer
            // catch. These properties are set before the product check, so a file from another
            // product still overwrites them.
            CreatedDate = tableHeader.Rows[0]["Created"].ToString();
            ModifiedDate = tableHeader.Rows[0]["Modified"].ToString();
            User = tableHeader.Rows[0]["User"].ToString();
            

            DataTable Varaibletable = m_UpdateXML.Tables["Variable"];

            string sProduct = tableHeader.Rows[0]["Product"].ToString();
            // The product name must equal PRODUCT_NAME, compared case-sensitively.
            if (String.Compare(sProduct, PRODUCT_NAME, false) != 0)
            {
                string sMsg2 = "Unable to read File. File '" + sFileName + "' belongs to product " + sProduct;
                MessageBox.Show(sMsg2, "Blade", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Without a Variable table the method returns true before clearing m_dtUpdate, so the
            // previously loaded values stay in place.
            if (Varaibletable == null) //it can be null if file was empty
            {
                return true;
            }

            //now get the records and add it to the respective datatable and c#table
            m_dtUpdate.Rows.Clear();

            DataRow tempRow;
            int iIndex = 0;
            // Each file row is copied with ModifiedValue equal to Value, so nothing loaded counts
            // as changed.
            for (iIndex = 0; iIndex < Varaibletable.Rows.Count; iIndex++)
            {
                tempRow = m_dtUpdate.NewRow();
                tempRow["ID"] = Varaibletable.Rows[iIndex]["ID"];
                tempRow["ModifiedValue"] = Varaibletable.Rows[iIndex]["Value"];
                tempRow["Value"] = Varaibletable.Rows[iIndex]["Value"];
                tempRow["DefaultValue"] = "";
                m_dtUpdate.Rows.Add(tempRow);
            }

            // The string indexer of DataTableCollection returns null for a missing name, so any of
            // these references can be null afterward.
            m_CalTest1Table = m_UpdateXML.Tables["CALTEST1"];
            m_CalTest2Table = m_UpdateXML.Tables["CALTEST2"];
            m_A1Table = m_UpdateXML.Tables[A1TABLE];
            m_A2Table = m_UpdateXML.Tables[A2TABLE];
            m_A3Table = m_UpdateXML.Tables[A3TABLE];
            m_A4Table = m_UpdateXML.Tables[A4TABLE];
            m_IndexTable = m_UpdateXML.Tables[INDEXTABLE];
            // Both fields refer to the same "ftare" DataTable object.
            m_VehicleTable = m_UpdateXML.Tables["ftare"];
            m_TemporaryTable = m_UpdateXML.Tables["ftare"];

            //------- Read notes also 
            DataTable tableNotes = m_UpdateXML.Tables["Notes"];

            //its ok if it doesn't have Notes
            if (tableNotes == null)
            {
                // When Notes is missing, the method returns here and skips the AcceptChanges and
                // the reset of m_bIsModified below.
                return true;
            }

            //read the Notes
            Notes = tableNotes.Rows[0]["Text"].ToString();
            //--------------- end of code to read Notes
            m_dsUpdateXML.AcceptChanges();
            // Only a file that has Notes reaches this reset of the modified flag.
            m_bIsModified = false;
        }
        catch (Exception e)
        {
            string strError = e.Message;
            // All failures not caught earlier end here with a message box, and the method returns
            // false.
            MessageBox.Show(strError, "Blade", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Console.WriteLine(e.Message);
            return false;
        }

        return true;
    }
    #endregion
}
}
