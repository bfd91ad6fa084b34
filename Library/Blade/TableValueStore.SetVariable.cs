/*
 * Stores a terminal variable's value and passes the write on to the related keys that depend on
 * it. SetVariable upper-cases the ID and picks a route from its first two characters. The 90 class
 * goes to SetCurrentTableValue and the 97 class is refused. Every other ID is located through
 * GetVariableRecord, loses any weight unit, is validated and is stored with UpdateValue. Up to
 * three further key/value pairs are then derived, for the CS..02 selections, for the 99 settings
 * through a case table built once and kept in HashtableRegistry, and for 98 AS/OA entries from
 * other stored values, and these are written in order. GetVariableRecord maps an ID to a row of
 * m_dtVariables either by exact match or by a CC[XX]II template limited by the group count
 * GetGroupInfo reports.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Windows.Forms;

using InsiteSecurity;
namespace Blade
{

public partial class TableValueStore
{
        /// <summary>
        /// Returns true when the value and its derived keys were stored, for any 97-class ID, and
        /// for a CE..44 setting equal to its stored value. Returns false for an unknown ID, a value
        /// ValidateData rejects, or any exception raised inside the try block.
        /// </summary>
        public bool SetVariable(string sVariableID, string sValue)
        {
            // The ID-to-case table is built on the first call only and kept in
            // HashtableRegistry.SetVariableCases, so later calls reuse it. Its keys are upper-case
            // because the lookup below runs on the already upper-cased ID.
            if (HashtableRegistry.SetVariableCases == null)
            {
                // 113 entries are added with case numbers 0 to 112, below the capacity of 226.
                // Hashtable.Add throws on a duplicate key, so each ID may appear only once, and
                // each number must match a case label in the switch below.
                System.Collections.Hashtable variableIDs = new Hashtable(226, 0.5f);
                variableIDs.Add("99APPROVAL", 0);
                variableIDs.Add("9901AZ", 1);
                variableIDs.Add("9902AZ", 2);
                variableIDs.Add("9903AZ", 3);
                variableIDs.Add("9904AZ", 4);
                variableIDs.Add("9905AZ", 5);
                variableIDs.Add("99TS0103", 6);
                variableIDs.Add("99TS0203", 7);
                variableIDs.Add("99TS0303", 8);
                variableIDs.Add("99TS0403", 9);
                variableIDs.Add("99TS0503", 10);
                variableIDs.Add("99ZR0105", 11);
                variableIDs.Add("99ZR0205", 12);
                variableIDs.Add("99ZR0305", 13);
                variableIDs.Add("99ZR0405", 14);
                variableIDs.Add("99ZR0505", 15);
                variableIDs.Add("99CE0138", 16);
                variableIDs.Add("99CE0238", 17);
                variableIDs.Add("99CE0338", 18);
                variableIDs.Add("99CE0438", 19);
                variableIDs.Add("99CE0538", 20);
                variableIDs.Add("99CE0127", 21);
                variableIDs.Add("99CE0227", 22);
                variableIDs.Add("99CE0327", 23);
                variableIDs.Add("99CE0427", 24);
                variableIDs.Add("99CE0527", 25);
                variableIDs.Add("9916XA", 26);
                variableIDs.Add("99NA14", 27);
                variableIDs.Add("99NA15", 28);
                variableIDs.Add("99NA16", 29);
                variableIDs.Add("99NA17", 30);
                variableIDs.Add("99NA18", 31);
                variableIDs.Add("99NA19", 32);
                variableIDs.Add("9901RF", 33);
                variableIDs.Add("9902RF", 34);
                variableIDs.Add("9903RF", 35);
                variableIDs.Add("9904RF", 36);
                variableIDs.Add("9905RF", 37);
                variableIDs.Add("99DC01", 38);
                variableIDs.Add("99DC02", 39);
                variableIDs.Add("99DC03", 40);
                variableIDs.Add("99DC04", 41);
                variableIDs.Add("99DC05", 42);
                variableIDs.Add("99DC06", 43);
                variableIDs.Add("99DC07", 44);
                variableIDs.Add("99DC08", 45);
                variableIDs.Add("99DC09", 46);
                variableIDs.Add("99DC10", 47);
                variableIDs.Add("99DC11", 48);
                variableIDs.Add("99DC12", 49);
                variableIDs.Add("99DC13", 50);
                variableIDs.Add("99DC14", 51);
                variableIDs.Add("99DC15", 52);
                variableIDs.Add("99DC16", 53);
                variableIDs.Add("99DC17", 54);
                variableIDs.Add("99DC18", 55);
                variableIDs.Add("99DC19", 56);
                variableIDs.Add("99DC20", 57);
                variableIDs.Add("99CE0105", 58);
                variableIDs.Add("99CE0205", 59);
                variableIDs.Add("99CE0305", 60);
                variableIDs.Add("99CE0405", 61);
                variableIDs.Add("99CE0505", 62);
                variableIDs.Add("99CE0106", 63);
                variableIDs.Add("99CE0206", 64);
                variableIDs.Add("99CE0306", 65);
                variableIDs.Add("99CE0406", 66);
                variableIDs.Add("99CE0506", 67);
                variableIDs.Add("99CE0107", 68);
                variableIDs.Add("99CE0207", 69);
                variableIDs.Add("99CE0307", 70);
                variableIDs.Add("99CE0407", 71);
                variableIDs.Add("99CE0507", 72);
                variableIDs.Add("99CE0108", 73);
                variableIDs.Add("99CE0208", 74);
                variableIDs.Add("99CE0308", 75);
                variableIDs.Add("99CE0408", 76);
                variableIDs.Add("99CE0508", 77);
                variableIDs.Add("99CE0109", 78);
                variableIDs.Add("99CE0209", 79);
                variableIDs.Add("99CE0309", 80);
                variableIDs.Add("99CE0409", 81);
                variableIDs.Add("99CE0509", 82);
                variableIDs.Add("99CE0110", 83);
                variableIDs.Add("99CE0210", 84);
                variableIDs.Add("99CE0310", 85);
                variableIDs.Add("99CE0410", 86);
                variableIDs.Add("99CE0510", 87);
                variableIDs.Add("9901ZR", 88);
                variableIDs.Add("9902ZR", 89);
                variableIDs.Add("9903ZR", 90);
                variableIDs.Add("9904ZR", 91);
                variableIDs.Add("9905ZR", 92);
                variableIDs.Add("99CE0142", 93);
                variableIDs.Add("99CE0242", 94);
                variableIDs.Add("99CE0342", 95);
                variableIDs.Add("99CE0442", 96);
                variableIDs.Add("99CE0542", 97);
                variableIDs.Add("99CE0144", 98);
                variableIDs.Add("99CE0244", 99);
                variableIDs.Add("99CE0344", 100);
                variableIDs.Add("99CE0444", 101);
                variableIDs.Add("99CE0544", 102);
                variableIDs.Add("99DS13", 103);
                variableIDs.Add("99DP0108", 104);
                variableIDs.Add("99DP0208", 105);
                variableIDs.Add("99DP0308", 106);
                variableIDs.Add("99DP0408", 107);
                variableIDs.Add("99DP0508", 108);
                variableIDs.Add("99KH0101", 109);
                variableIDs.Add("99KH0102", 110);
                variableIDs.Add("99KH0103", 111);
                variableIDs.Add("99KH0104", 112);
                // Assigned only after every entry is added, so the shared member never holds a
                // partly filled table.
                HashtableRegistry.SetVariableCases = variableIDs;
            }

            try
            {
                // Keeps a previously stored value for the CS..02 comparison and the CE..44 early
                // return.
                string sCurrentValue = "";
                // A null ID throws here, and an ID shorter than two characters throws in the
                // Substring below; both end in the catch and return false.
                sVariableID = sVariableID.ToUpper();
                // The first two characters pick the route: 90, 97, 99, 98 or anything else.
                string slot = sVariableID.Substring(0, 2);
                if (slot == "90")
                {
                    // 90-class IDs skip the record lookup, the validation and every derived key
                    // below.
                    return SetCurrentTableValue(sVariableID, sValue);
                }
                else if (slot == "97")
                {
                    // Nothing is stored for the 97 class, only a console note, yet true is
                    // returned so callers see the call as completed.
                    Console.WriteLine("97 group cannot be written or updated");
                    return true;
                }
                // Row index in m_dtVariables. It is -1 for an unknown ID, a group 00, a group
                // above the class maximum, or an exception inside the lookup.
                int idpos = GetVariableRecord(sVariableID);
                if (idpos < 0)
                {
                    return false; // couldn't identify the variable
                }

                // Remove weight unit from sValue: a weight control hands its value over as
                // "value unit", and a terminal variable holds the number only (the 99 settings
                // split their unit themselves).
                string sFormType = m_dtFormType.Rows[idpos]["Type"].ToString().ToUpper();
                // Example: "12.5 kg" has its first space at 4, so "12.5" is kept; a value with no
                // inner space is left as it is. The row index from m_dtVariables is used on
                // m_dtFormType as well, so both tables must keep the same row order.
                if (slot != "99" && (sFormType == "WEIGHTL" || sFormType == "WEIGHTC") && sValue.Trim().IndexOf(' ') > 0)
                    sValue = sValue.Trim().Substring(0, sValue.Trim().IndexOf(' '));

                // A rejected value returns false before anything is written.
                if (!ValidateData("", sVariableID, sValue))
                {
                    return false;
                }

                // For the four CS..02 variables the stored value must be read before UpdateValue
                // overwrites it, because the RP keys below need both the old value and the new
                // one.
                if (sVariableID == "CS0102" || sVariableID == "CS0202" || sVariableID == "CS0302" || sVariableID == "CS0402")
                {
                    sCurrentValue = GetCurrentValue(sVariableID, true);
                }
                // The variable itself is stored first for every class that reaches this point.
                // Derived keys follow in the loop at the end, and a later failure does not undo
                // this write.
                UpdateValue(sVariableID, sValue);
                string group;
                string match = "";
                // num_keys is the number of leading entries of keys/key_values that the final loop
                // writes. It stays 0 for IDs that derive nothing, so only the write above takes
                // place. No branch fills more than three of the ten slots.
                int num_keys = 0;
                string[] keys = new string[10];
                string[] key_values = new string[10];
                if (sVariableID == "CS0102" || sVariableID == "CS0202" || sVariableID == "CS0302" || sVariableID == "CS0402")
                {
                    // Only a real change moves the flag. Example: old "2" and new "3" write RP0208
                    // = "0" and RP0308 = "1". An unchanged value writes nothing more.
                    if (sCurrentValue != sValue)
                    {
                        num_keys = 2;
                        keys[0] = "RP0" + sCurrentValue + "08";
                        key_values[0] = "0";
                        keys[1] = "RP0" + sValue + "08";
                        key_values[1] = "1";
                    }
                }
                else if (sVariableID.Substring(0, 2) == "99")
                {
                    // A 99 ID that is not in the table returns null and derives no keys.
                    object variableIndex = HashtableRegistry.SetVariableCases[sVariableID.ToUpper()];
                    if (variableIndex != null)
                    {
                    switch ((int)variableIndex)
                    {
                        // Value "4" clears both xs0101 and xs0102. Any other value sets xs0101 to
                        // "1" and copies the value into xs0102.
                        case 0:	//99APPROVAL
                            num_keys = 2;
                            keys[0] = "xs0101";
                            keys[1] = "xs0102";
                            if (sValue == "4")
                            {
                                key_values[0] = "0";
                                key_values[1] = "0";
                            }
                            else
                            {
                                key_values[0] = "1";
                                key_values[1] = sValue;
                            }
                            break;
                        case 1: //9901AZ
                        case 2: //9902AZ
                        case 3: //9903AZ
                        case 4: //9904AZ
                        case 5: //9905AZ
                            // The group is characters 2-3, so "9903AZ" gives "03" and drives
                            // zr0308 and zr0309: "0" gives 0/0, "1" gives 1/0 and "2" gives 1/1.
                            group = sVariableID.Substring(2, 2);
                            num_keys = 2;
                            keys[0] = "zr" + group + "08";
                            keys[1] = "zr" + group + "09";
                            if (sValue == "0")
                            {
                                key_values[0] = "0";
                                key_values[1] = "0";
                            }
                            else if (sValue == "1")
                            {
                                key_values[0] = "1";
                                key_values[1] = "0";
                            }
                            else if (sValue == "2")
                            {
                                key_values[0] = "1";
                                key_values[1] = "1";
                            }
                            break;
                        case 6: //99TS0103
                        case 7: //99TS0203
                        case 8: //99TS0303
                        case 9: //99TS0403
                        case 10: //99TS0503
                            // The group here is characters 4-5, so "99TS0203" gives "02". With
                            // num_keys at 1 only ts..03 is written. keys[1] names ts..01 only so
                            // that its stored value can be read and copied into ts..03 when the
                            // new value is not "0".
                            group = sVariableID.Substring(4, 2);
                            num_keys = 1;
                            keys[0] = "ts" + group + "03";
                            keys[1] = "ts" + group + "01";
                            if (sValue == "0")
                            {
                                key_values[0] = "0";
                            }
                            else
                            {
                                key_values[0] = this.GetCurrentValue(keys[1], true);
                            }
                            break;
                        case 11: //99ZR0105
                        case 12: //99ZR0205
                        case 13: //99ZR0305
                        case 14: //99ZR0405
                        case 15: //99ZR0505
                            try
                            {
                                group = sVariableID.Substring(4, 2);
                                num_keys = 1;
                                keys[0] = "zr" + group + "05";

                                double value = Convert.ToDouble(sValue);
                                value = value * 10;
                                key_values[0] = value.ToString();
                            }
                            catch (Exception)
                            {
                                Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
                                key_values[0] = "20";
                            }
                            break;
                        case 16: //99CE0138
                        case 17: //99CE0238
                        case 18: //99CE0338
                        case 19: //99CE0438
                        case 20: //99CE0538
                            group = sVariableID.Substring(4, 2);
                            num_keys = 1;
                            keys[0] = "ce" + group + "38";
                            // The stored text is built from the bytes GetABytesFromChar returns
                            // for each character, with a space (32) after each character's bytes.
                            // Positions up to 14 are then padded with "0 " pairs (48, 32).
                            int last = sValue.Trim().Length;
                            byte[] sPost = new byte[43];
                            int k = 0, i = 0;
                            for (; i < last; i++)
                            {
                                byte[] lets = GetABytesFromChar(sValue[i]);
                                for (int j = 0; j < lets.Length; j++)
                                {
                                    sPost[k++] = lets[j];
                                }
                                sPost[k++] = 32;
                            }
                            // Example: for a two-character value where each character gives one
                            // byte, the loop above fills 4 bytes and this loop adds 12 pairs, 28
                            // bytes in all; k-- then leaves 27, dropping the final trailing space.
                            for (; i < 14; i++)
                            {
                                sPost[k++] = 48;
                                sPost[k++] = 32;
                            }
                            k--;
                            // Only the first k bytes are decoded as ASCII, so the unused end of
                            // the 43-byte buffer is ignored.
                            key_values[0] = System.Text.Encoding.ASCII.GetString(sPost, 0, k);
                            break;
                        case 21: //99CE0127
                        case 22: //99CE0227
                        case 23: //99CE0327
                        case 24: //99CE0427
                        case 25: //99CE0527
                            // Uses the same times-ten conversion as the ZR..05 case and stores the
                            // result in ce..27. Text that cannot be parsed stores "5" instead.
                            try
                            {
                                group = sVariableID.Substring(4, 2);
                                num_keys = 1;
                                keys[0] = "ce" + group + "27";

                                double value = Convert.ToDouble(sValue);
                                value = value * 10;
                                key_values[0] = value.ToString();
                            }
                            catch (Exception)
                            {
                                Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
                                key_values[0] = "5";
                            }
                            break;
                        case 26: //9916XA
                            // xa0102 becomes "0" when the value is "0" and "1" for anything else.
                            // xa0116 receives the value unchanged.
                            num_keys = 2;
                            keys[0] = "xa0102";
                            keys[1] = "xa0116";
                            if (sValue == "0")
                            {
                                key_values[0] = "0";
                            }
                            else
                            {
                                key_values[0] = "1";
                            }
                            key_values[1] = sValue;
                            break;
                        case 27: //99NA14
                        case 28: //99NA15
                        case 29: //99NA16
                        case 30: //99NA17
                        case 31: //99NA18
                        case 32: //99NA19
                            group = sVariableID.Substring(4, 2);
                            num_keys = 2;
                            keys[0] = "na01" + group;
                            // Each NA item is paired with the item six above it: "99NA15" gives
                            // na0115 and na0121 (15 + 6, padded to two digits by "d2"). Only the
                            // six listed IDs reach this case, so the group always parses.
                            int iPairedItem = System.Convert.ToInt32(group, 10) + 6;

                            keys[1] = "na01" + iPairedItem.ToString("d2");

                            // The value works as two bits: "1" fills the first key with six ones,
                            // "2" fills the second, "3" fills both and "0" fills neither.
                            if (sValue == "0")
                            {
                                key_values[0] = "0 0 0 0 0 0";
                                key_values[1] = "0 0 0 0 0 0";
                            }
                            else if (sValue == "1")
                            {
                                key_values[0] = "1 1 1 1 1 1";
                                key_values[1] = "0 0 0 0 0 0";
                            }
                            else if (sValue == "2")
                            {
                                key_values[0] = "0 0 0 0 0 0";
                                key_values[1] = "1 1 1 1 1 1";
                            }
                            else if (sValue == "3")
                            {
                                key_values[0] = "1 1 1 1 1 1";
                                key_values[1] = "1 1 1 1 1 1";
                            }
                            break;
                        case 33: //9901RF
                        case 34: //9902RF
                        case 35: //9903RF
                        case 36: //9904RF
                        case 37: //9905RF
                            // The group is characters 2-3. "0" clears cm..30 and cm..29, "2" sets
                            // cm..30 and clears cm..29, and "1" sets only cm..30, leaving the
                            // stored cm..29 untouched.
                            group = sVariableID.Substring(2, 2);
                            num_keys = 2;
                            keys[0] = "cm" + group + "30";
                            keys[1] = "cm" + group + "29";
                            if (sValue == "0")
                            {
                                key_values[0] = "0";
                                key_values[1] = "0";
                            }
                            else if (sValue == "2")
                            {
                                key_values[0] = "1";
                                key_values[1] = "0";
                            }
                            else if (sValue == "1")
                            {
                                num_keys = 1;
                                keys[0] = "cm" + group + "30";
                                key_values[0] = "1";
                            }
                            break;
                        case 38: //99DC01
                        case 39: //99DC02
                        case 40: //99DC03
                        case 41: //99DC04
                        case 42: //99DC05
                        case 43: //99DC06
                        case 44: //99DC07
                        case 45: //99DC08
                        case 46: //99DC09
                        case 47: //99DC10
                        case 48: //99DC11
                        case 49: //99DC12
                        case 50: //99DC13
                        case 51: //99DC14
                        case 52: //99DC15
                        case 53: //99DC16
                        case 54: //99DC17
                        case 55: //99DC18
                        case 56: //99DC19
                        case 57: //99DC20
                            // The group is characters 4-5, so "99DC07" gives "07". The value
                            // selects a dc..01/dc..02 pair: 0 gives 0/0, 5 gives 0/1, 10 gives
                            // 0/2, 7 gives 0/4, 6 gives 1/0, 4 gives 2/0, 2 gives 3/0 and 3 gives
                            // 4/0.
                            group = sVariableID.Substring(4, 2);
                            num_keys = 2;
                            keys[0] = "dc" + group + "01";
                            keys[1] = "dc" + group + "02";
                            if (sValue == "5")
                            {
                                key_values[0] = "0";
                                key_values[1] = "1";
                            }
                            else if (sValue == "10")
                            {
                                key_values[0] = "0";
                                key_values[1] = "2";
                            }
                            else if (sValue == "0")
                            {
                                key_values[0] = "0";
                                key_values[1] = "0";
                            }
                            else if (sValue == "7")
                            {
                                key_values[0] = "0";
                                key_values[1] = "4";
                            }
                            else if (sValue == "6")
                            {
                                key_values[0] = "1";
                                key_values[1] = "0";
                            }
                            else if (sValue == "4")
                            {
                                key_values[0] = "2";
                                key_values[1] = "0";
                            }
                            else if (sValue == "2")
                            {
                                key_values[0] = "3";
                                key_values[1] = "0";
                            }
                            else if (sValue == "3")
                            {
                                key_values[0] = "4";
                                key_values[1] = "0";
                            }
                            break;
                        case 58: //99CE0105
                        case 59: //99CE0205
                        case 60: //99CE0305
                        case 61: //99CE0405
                        case 62: //99CE0505
                            // The CE..05 to CE..10 settings all read the stored CE..04 value as a
                            // unit type ("1", "2" or "3") and keep the value text up to its first
                            // space, so "3.5 lb" gives "3.5". The unit type decides which CE key,
                            // if any, receives it. Any other unit type leaves num_keys at 0.
                            group = sVariableID.Substring(4, 2);
                            string sUnitType = GetCurrentValue("CE" + group + "04", true);
                            int pos = sValue.IndexOf(" ", 0);
                            if (pos < 0)
                            {
                                match = sValue;
                            }
                            else
                            {
                                match = sValue.Substring(0, pos);
                            }
                            // Every listed unit type stores into CE..05.
                            switch (sUnitType)
                            {
                                case "1":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "05";
                                    key_values[0] = match;
                                    break;
                                case "2":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "05";
                                    key_values[0] = match;
                                    break;
                                case "3":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "05";
                                    key_values[0] = match;
                                    break;
                            }
                            break;

                        case 63: //99CE0106
                        case 64: //99CE0206
                        case 65: //99CE0306
                        case 66: //99CE0406
                        case 67: //99CE0506
                            group = sVariableID.Substring(4, 2);
                            sUnitType = GetCurrentValue("CE" + group + "04", true);
                            pos = sValue.IndexOf(" ", 0);
                            if (pos < 0)
                            {
                                match = sValue;
                            }
                            else
                            {
                                match = sValue.Substring(0, pos);
                            }
                            // Type 1 stores nothing, type 2 stores into CE..07 and type 3 into
                            // CE..06.
                            switch (sUnitType)
                            {
                                case "1":
                                    num_keys = 0;
                                    break;
                                case "2":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "07";
                                    key_values[0] = match;
                                    break;
                                case "3":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "06";
                                    key_values[0] = match;
                                    break;
                            }
                            break;

                        case 68: //99CE0107
                        case 69: //99CE0207
                        case 70: //99CE0307
                        case 71: //99CE0407
                        case 72: //99CE0507
                            group = sVariableID.Substring(4, 2);
                            sUnitType = GetCurrentValue("CE" + group + "04", true);
                            pos = sValue.IndexOf(" ", 0);
                            if (pos < 0)
                            {
                                match = sValue;
                            }
                            else
                            {
                                match = sValue.Substring(0, pos);
                            }
                            // Only type 3 stores, into CE..07.
                            switch (sUnitType)
                            {
                                case "1":
                                    num_keys = 0;
                                    break;
                                case "2":
                                    num_keys = 0;
                                    break;
                                case "3":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "07";
                                    key_values[0] = match;
                                    break;
                            }
                            break;

                        case 73: //99CE0108
                        case 74: //99CE0208
                        case 75: //99CE0308
                        case 76: //99CE0408
                        case 77: //99CE0508
                            group = sVariableID.Substring(4, 2);
                            sUnitType = GetCurrentValue("CE" + group + "04", true);
                            pos = sValue.IndexOf(" ", 0);
                            if (pos < 0)
                            {
                                match = sValue;
                            }
                            else
                            {
                                match = sValue.Substring(0, pos);
                            }
                            // Type 1 stores into CE..10, and types 2 and 3 store into CE..08.
                            switch (sUnitType)
                            {
                                case "1":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "10";
                                    key_values[0] = match;
                                    break;
                                case "2":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "08";
                                    key_values[0] = match;
                                    break;
                                case "3":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "08";
                                    key_values[0] = match;
                                    break;
                            }
                            break;
                        case 78: //99CE0109
                        case 79: //99CE0209
                        case 80: //99CE0309
                        case 81: //99CE0409
                        case 82: //99CE0509
                            group = sVariableID.Substring(4, 2);
                            sUnitType = GetCurrentValue("CE" + group + "04", true);
                            pos = sValue.IndexOf(" ", 0);
                            if (pos < 0)
                            {
                                match = sValue;
                            }
                            else
                            {
                                match = sValue.Substring(0, pos);
                            }
                            // Type 1 stores nothing, type 2 stores into CE..10 and type 3 into
                            // CE..09.
                            switch (sUnitType)
                            {
                                case "1":
                                    num_keys = 0;
                                    break;
                                case "2":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "10";
                                    key_values[0] = match;
                                    break;
                                case "3":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "09";
                                    key_values[0] = match;
                                    break;
                            }
                            break;

                        case 83: //99CE0110
                        case 84: //99CE0210
                        case 85: //99CE0310
                        case 86: //99CE0410
                        case 87: //99CE0510
                            group = sVariableID.Substring(4, 2);
                            sUnitType = GetCurrentValue("CE" + group + "04", true);
                            pos = sValue.IndexOf(" ", 0);
                            if (pos < 0)
                            {
                                match = sValue;
                            }
                            else
                            {
                                match = sValue.Substring(0, pos);
                            }
                            // Only type 3 stores, into CE..10.
                            switch (sUnitType)
                            {
                                case "1":
                                    num_keys = 0;
                                    break;
                                case "2":
                                    num_keys = 0;
                                    break;
                                case "3":
                                    num_keys = 1;
                                    keys[0] = "CE" + group + "10";
                                    key_values[0] = match;
                                    break;
                            }
                            break;
                        case 88: //9901ZR
                        case 89: //9902ZR
                        case 90: //9903ZR
                        case 91: //9904ZR
                        case 92: //9905ZR
                            // The group is characters 2-3. Value "0" clears ZR..01 and ZR..02, and
                            // any other value derives nothing.
                            group = sVariableID.Substring(2, 2);
                            if (sValue == "0")
                            {
                                num_keys = 2;
                                keys[0] = "ZR" + group + "01";
                                key_values[0] = "0";
                                keys[1] = "ZR" + group + "02";
                                key_values[1] = "0";
                            }
                            else
                            {
                                num_keys = 0;
                            }
                            break;
                        case 93: // 99CE0142
                        case 94: // 99CE0242
                        case 95: // 99CE0342
                        case 96: // 99CE0442
                        case 97: // 99CE0542
                            // CE..42 gets "22.5" for value "0" and "45" for anything else. CE..43
                            // is always set to "4".
                            num_keys = 2;
                            group = sVariableID.Substring(4, 2);
                            keys[0] = "CE" + group + "42";
                            keys[1] = "CE" + group + "43";
                            if (sValue == "0")
                            {
                                key_values[0] = "22.5";
                            }
                            else
                            {
                                key_values[0] = "45";
                            }
                            key_values[1] = "4";
                            break;
                        case 98: // 99CE0144
                        case 99: // 99CE0244
                        case 100: // 99CE0344
                        case 101: // 99CE0444
                        case 102: // 99CE0544
                            num_keys = 1;
                            group = sVariableID.Substring(4, 2);
                            keys[0] = "CE" + group + "44";
                            key_values[0] = sValue;
                            // When the value equals the stored CE..44, the call returns true at
                            // once, with no UpdateCalFreeTable call and no loop. Otherwise
                            // UpdateCalFreeTable receives the group as a number ("03" becomes 3)
                            // before the loop stores CE..44.
                            sCurrentValue = GetCurrentValue(keys[0], true);
                            if (sCurrentValue == sValue)
                            {
                                return true;
                            }
                            UpdateCalFreeTable(System.Convert.ToInt32(group), sValue);
                            break;
                        case 103: // 99DS13
                            // DS0113 receives the value unchanged.
                            num_keys = 1;
                            keys[0] = "DS0113";
                            key_values[0] = sValue;
                            break;

                        case 104: // 99DP0108
                        case 105: // 99DP0208
                        case 106: // 99DP0308
                        case 107: // 99DP0408
                        case 108: // 99DP0508
                            num_keys = 1;
                            group = sVariableID.Substring(4, 2);
                            keys[0] = "DP" + group + "08";
                            // A non-zero value stores "0" in DP..08.
                            if (sValue != "0")
                            {
                                key_values[0] = "0";
                            }
                            break;
                        case 109: // 99KH0101
                        case 110: // 99KH0102
                        case 111: // 99KH0103
                        case 112: // 99KH0104
                            num_keys = 1;
                            // Characters 2-7 form the target key, so "99KH0102" gives "KH0102". A
                            // non-zero value is used as a row index into m_dtAvailKeys, and that
                            // row's Key_Text is stored. "0" stores an empty string. A non-numeric
                            // value or an index outside the table throws into the outer catch and
                            // returns false.
                            keys[0] = sVariableID.Substring(2, 6);
                            if (sValue != "0")
                            {
                                int valueid = System.Convert.ToInt32(sValue);
                                key_values[0] = m_dtAvailKeys.Rows[valueid]["Key_Text"].ToString();
                            }
                            else
                            {
                                key_values[0] = "";
                            }
                            break;

                    }
                    }
                }
                else if (sVariableID.Substring(0, 2) == "98")
                {
                    // A 98 ID is read as 98 + group (characters 2-3) + item (characters 4-5). Only
                    // the AS and OA items derive further keys.
                    string iid = sVariableID.Substring(4, 2);
                    string gid = sVariableID.Substring(2, 2);
                    switch (iid.ToUpper())
                    {
                        case "AS":
                            {
                                string sCurrentUnit;
                                string sCurrentVal;
                                string sDecPoint;

                                string sKeyString = "98" + gid + "PY";
                                sCurrentUnit = GetCurrentValue(sKeyString, true);
                                string sUnitType;
                                // A "+" stored in 98..PY selects the RUNGMOV prefix; anything else
                                // selects RUNGMVNOT.
                                if (sCurrentUnit == "+")
                                {
                                    sUnitType = "RUNGMOV";
                                }
                                else
                                {
                                    sUnitType = "RUNGMVNOT";
                                }
                                sKeyString = "98" + gid + "IP";
                                sCurrentVal = GetCurrentValue(sKeyString, true);
                                int iPos;

                                // 98..IP is parsed as three dot-separated integers. A stored value
                                // without two dots, or with a part that is not numeric, throws
                                // into the outer catch and the call returns false.
                                iPos = sCurrentVal.IndexOf(".");
                                sDecPoint = sCurrentVal.Substring(0, iPos);
                                int iDecPoint = System.Convert.ToInt32(sDecPoint);

                                sCurrentVal = sCurrentVal.Substring(iPos + 1);
                                iPos = sCurrentVal.IndexOf(".");
                                sDecPoint = sCurrentVal.Substring(0, iPos);
                                int iTenthDigit = System.Convert.ToInt32(sDecPoint);

                                sCurrentVal = sCurrentVal.Substring(iPos + 1);
                                sDecPoint = sCurrentVal;
                                int iHundredthDigit = System.Convert.ToInt32(sDecPoint);

                                // A first part of 0 gives "di" + second part + third part;
                                // otherwise the result is "ri" + first part + third part, each in
                                // two digits. So "0.3.2" gives "di0302" and "1.0.2" gives
                                // "ri0102".
                                if (iDecPoint == 0)
                                {
                                    sDecPoint = "di" + iTenthDigit.ToString("D2") + iHundredthDigit.ToString("D2");
                                }
                                else
                                {
                                    sDecPoint = "ri" + iDecPoint.ToString("D2") + iHundredthDigit.ToString("D2");
                                }

                                sUnitType = sUnitType + " " + sDecPoint;

                                string sVar1String = "";
                                // For the product that matches PRODUCT_NAME, a positive number
                                // stored in 98..SE replaces the "[xx]" marker in the value with
                                // that number in two digits, so 5 gives "05". Otherwise the value
                                // is used as it is, and a non-numeric 98..SE throws into the outer
                                // catch.
                                if (ProductName == PRODUCT_NAME)
                                {
                                    sKeyString = "98" + gid + "SE";
                                    sVar1String = GetCurrentValue(sKeyString, true);
                                    int iVar1Char = System.Convert.ToInt32(sVar1String);
                                    if (iVar1Char > 0)
                                    {
                                        sDecPoint = sValue.Replace("[xx]", iVar1Char.ToString("D2"));
                                    }
                                    else
                                    {
                                        sDecPoint = sValue;
                                    }
                                }
                                else
                                {
                                    sDecPoint = sValue;
                                }
                                // Example: prefix RUNGMOV, format di0302 and value "A" produce
                                // "RUNGMOV di0302 A", which is stored under ll01 + group.
                                sUnitType = sUnitType + " " + sDecPoint;

                                string sVarString = "";
                                string sValString = "";
                                // Only the matching product writes a third key, 98..SC. It gets
                                // "0" when the value has no "[xx]" marker and the 98..SE text
                                // otherwise.
                                if (ProductName == PRODUCT_NAME)
                                {
                                    sVarString = "98" + gid + "SC";
                                    if (sValue.IndexOf("[xx]") < 0)
                                    {
                                        sValString = "0";
                                    }
                                    else
                                    {
                                        sValString = sVar1String;
                                    }
                                }
                                string var2 = "ll01" + gid;
                                // The other product writes two keys only, so the empty keys[2] is
                                // never reached by the loop.
                                if (ProductName == PRODUCT_NAME)
                                {
                                    num_keys = 3;
                                }
                                else
                                {
                                    num_keys = 2;
                                }
                                // A value that ends up as "0" blanks the composed string and
                                // writes an empty 98..IP as the third key, for either product,
                                // which is why num_keys is forced to 3.
                                if (sDecPoint == "0")
                                {
                                    sUnitType = "";
                                    sVarString = "98" + gid + "IP";
                                    sValString = "";
                                    num_keys = 3;
                                }
                                // The 98 variable is written again with the same value that was
                                // stored before the switch.
                                keys[0] = sVariableID;
                                key_values[0] = sValue;
                                keys[1] = var2;
                                key_values[1] = sUnitType;
                                keys[2] = sVarString;
                                key_values[2] = sValString;
                            }
                            break;
                        case "OA":
                            {
                                string sCurrentVal;
                                string sDecPoint;
                                string sUnitType = "RUNGMOV";
                                // OA works like AS with three differences: the prefix is always
                                // RUNGMOV, the format comes from 98..OP, and a third part above 4
                                // is reduced by 4, so "1.0.6" gives "ri0102".
                                string sKeyString = "98" + gid + "OP";
                                sCurrentVal = GetCurrentValue(sKeyString, true);
                                int iPos;

                                iPos = sCurrentVal.IndexOf(".");
                                sDecPoint = sCurrentVal.Substring(0, iPos);
                                int iDecPoint = System.Convert.ToInt32(sDecPoint);

                                sCurrentVal = sCurrentVal.Substring(iPos + 1);
                                iPos = sCurrentVal.IndexOf(".");
                                sDecPoint = sCurrentVal.Substring(0, iPos);
                                int iTenthDigit = System.Convert.ToInt32(sDecPoint);

                                sCurrentVal = sCurrentVal.Substring(iPos + 1);
                                sDecPoint = sCurrentVal;
                                int iHundredthDigit = System.Convert.ToInt32(sDecPoint);

                                if (iHundredthDigit > 4)
                                {
                                    iHundredthDigit = iHundredthDigit - 4;
                                }

                                if (iDecPoint == 0)
                                {
                                    sDecPoint = "di" + iTenthDigit.ToString("D2") + iHundredthDigit.ToString("D2");
                                }
                                else
                                {
                                    sDecPoint = "ri" + iDecPoint.ToString("D2") + iHundredthDigit.ToString("D2");
                                }

                                sUnitType = sUnitType + " " + sDecPoint;

                                string sVar1String = "";
                                if (ProductName == PRODUCT_NAME)
                                {
                                    sKeyString = "98" + gid + "SE";
                                    sVar1String = GetCurrentValue(sKeyString, true);
                                    int iVar1Char = System.Convert.ToInt32(sVar1String);
                                    if (iVar1Char > 0)
                                    {
                                        sDecPoint = sValue.Replace("[xx]", iVar1Char.ToString("D2"));
                                    }
                                    else
                                    {
                                        sDecPoint = sValue;
                                    }
                                }
                                else
                                {
                                    sDecPoint = sValue;
                                }
                                sUnitType = sUnitType + " " + sDecPoint;

                                string sVarString = "";
                                string sValString = "";
                                if (ProductName == PRODUCT_NAME)
                                {
                                    sVarString = "98" + gid + "SC";
                                    if (sValue.IndexOf("[xx]") < 0)
                                    {
                                        sValString = "0";
                                    }
                                    else
                                    {
                                        sValString = sVar1String;
                                    }
                                }
                                string var2 = "ll01" + gid;
                                if (ProductName == PRODUCT_NAME)
                                {
                                    num_keys = 3;
                                }
                                else
                                {
                                    num_keys = 2;
                                }
                                // A value of "0" here clears 98..OP rather than 98..IP.
                                if (sDecPoint == "0")
                                {
                                    sUnitType = "";
                                    sVarString = "98" + gid + "OP";
                                    sValString = "";
                                    num_keys = 3;
                                }
                                keys[0] = sVariableID;
                                key_values[0] = sValue;
                                keys[1] = var2;
                                key_values[1] = sUnitType;
                                keys[2] = sVarString;
                                key_values[2] = sValString;
                            }
                            break;
                        // Other 98 items store the variable under its own ID once more and derive
                        // nothing else.
                        default:
                            num_keys = 1;
                            keys[0] = sVariableID;
                            key_values[0] = sValue;
                            break;
                    }
                }
                // Writes the first num_keys derived pairs in index order. An exception from any
                // write leaves the loop through the catch, and the pairs written before it stay
                // stored.
                for (int i = 0; i < num_keys; i++)
                {
                    UpdateValue(keys[i], key_values[i]);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in the steps above is logged to the console and reported as false.
                // Values stored before the exception are not rolled back.
                System.Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        #region Variable access methods
        // ***********************************************************
        // name: GetVariableRecord
        // description: Method to get the variable record index for a
        //              variable ID
        private int GetVariableRecord(string sVariableID)
        {
            try
            {
                sVariableID = sVariableID.ToUpper();
                // IDs shorter than six characters cannot hold class, group and item, so they match
                // no row.
                if (sVariableID.Length < 6)
                {
                    return (-1);
                }
                int idx = sVariableID.IndexOf("[XX]", 0);

                // An ID with a "[XX]" placeholder after its first character, or any 99 ID, needs
                // an exact match against the upper-cased ID column. The first equal row wins, and
                // no match gives -1.
                if (idx > 0 || sVariableID.Substring(0, 2) == "99")
                {
                    for (int i = 0; i < m_dtVariables.Rows.Count; i++)
                    {
                        if (sVariableID == m_dtVariables.Rows[i]["ID"].ToString().ToUpper())
                        {
                            return (i);
                        }
                    }
                    return (-1);
                }
                // Other IDs are split into class, group and item, so "ZR0305" gives ZR, 03 and 05.
                string cls = sVariableID.Substring(0, 2);
                string grp = sVariableID.Substring(2, 2);
                string id = sVariableID.Substring(4, 2);

                for (int i = 0; i < m_dtVariables.Rows.Count; i++)
                {
                    string sClass = m_dtVariables.Rows[i]["ID"].ToString().ToUpper();
                    string sItemClass = sClass.Substring(0, 2);
                    if (cls == sItemClass)
                    {
                        string sGroup;
                        string sItem;
                        idx = sClass.IndexOf("[XX]", 0);
                        // A fixed row ID "CCGGII" has its group at 2-3 and its item at 4-5. A
                        // template "CC[XX]II" takes the four characters "[XX]" as its group and
                        // its item from 6-7, so the placeholder is expected directly after the
                        // class.
                        if (idx < 0)
                        {
                            sGroup = sClass.Substring(2, 2);
                            sItem = sClass.Substring(4, 2);
                        }
                        else
                        {
                            sGroup = sClass.Substring(2, 4);
                            sItem = sClass.Substring(6, 2);
                        }

                        // Rows with a different item are skipped. The first row in table order
                        // whose item and group both match wins.
                        if (id == sItem)
                        {
                            if (sGroup == "[XX]")
                            {
                                // A template row accepts groups 1 up to the groupmax that
                                // GetGroupInfo reports for the class, so "ZR0305" matches
                                // "ZR[XX]05" when groupmax is at least 3. Group "00", a failed
                                // GetGroupInfo, or a group above the maximum returns -1 at once
                                // without checking later rows. A non-numeric group throws and also
                                // ends in -1.
                                int gid = System.Convert.ToInt32(grp, 10);
                                if (gid == 0)
                                {
                                    return (-1);
                                }
                                string sDescription, sProductName;
                                int groupmax, numgroups;
                                if (!GetGroupInfo(sItemClass, out sDescription, out groupmax, out sProductName, out numgroups))
                                {
                                    return (-1);
                                }
                                if (gid > groupmax)
                                {
                                    return (-1);
                                }
                                return (i);
                            } // end IF the groups have XX as the item category IF
                            else if (sGroup == grp)
                            {
                                return (i);
                            }
                        } // end IF the ID is the ending 2 characters of the file IF
                    } // end IF the class of the item is the same as the variable IF
                } // end FOR each record in this table FOR
            }
            catch (System.Exception ex)
            {
                // Any exception in the lookup is logged and treated as no match.
                System.Console.WriteLine(ex.Message);
                return (-1);
            }
            // No row of the class had both a matching item and a matching group.
            return (-1);
        }
        #endregion
}
}
