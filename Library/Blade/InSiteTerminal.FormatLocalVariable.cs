/*
 * Turns a composite variable ID, a key beginning with "99", into one value built from one or more
 * underlying fields. On first use it fills two shared static lookup tables, and each one maps
 * every accepted ID to an integer index. The first switch uses the StateCache index to choose
 * which field names to read. The loop then reads each field, from the terminal when connected and
 * from local data otherwise. The second switch uses the ParamCache index to choose how to combine
 * the strings that were read. The tables, both switches and the read loop must stay in step,
 * because many IDs get a different index in each table.
 */
using System;
using System.Collections;
using LookupCaches = HashtableRegistry;

namespace Blade
{
    public partial class InSiteTerminal
    {
        /// <summary>
        /// sValue is left empty when the ID is in neither table. When a step throws, sValue keeps
        /// whatever was assigned before the failure, because the outer catch only logs. Matching is
        /// case-insensitive through ToUpper. Field names taken from Substring keep the caller's
        /// casing, though, so "99kh0101" reads "kh0101" rather than "KH0101".
        /// </summary>
        private void FormatLocalVariable(string sVariableID, int iRecNo, out string sValue)
        {
        	// This is used to get the current value of a variable
        	// from the terminal and return it
        
            if(LookupCaches.ParamCache == null)
            {
                // Builds the formatting table, ParamCache: 123 IDs numbered 0 to 122, whose index
                // selects the combining branch in the second switch. The constructor arguments set
                // an initial capacity and a load factor. Add throws ArgumentException on a
                // repeated key, so each ID may appear only once. Keys are upper-case to match the
                // upper-cased lookups.
                Hashtable htLocalVariables = new Hashtable(246, .5f);
                htLocalVariables.Add("99APPROVAL", 0);
                htLocalVariables.Add("9901AZ", 1);
                htLocalVariables.Add("9902AZ", 2);
                htLocalVariables.Add("9903AZ", 3);
                htLocalVariables.Add("9904AZ", 4);
                htLocalVariables.Add("9905AZ", 5);
                htLocalVariables.Add("99TS0103", 6);
                htLocalVariables.Add("99TS0203", 7);
                htLocalVariables.Add("99TS0303", 8);
                htLocalVariables.Add("99TS0403", 9);
                htLocalVariables.Add("99TS0503", 10);
                htLocalVariables.Add("99NT05", 11);
                // These five IDs take indexes 12 to 16 here but 22 to 26 in StateCache, which
                // orders the groups differently. For example, "99CE0127" is 12 here and 22 there.
                htLocalVariables.Add("99CE0127", 12);
                htLocalVariables.Add("99CE0227", 13);
                htLocalVariables.Add("99CE0327", 14);
                htLocalVariables.Add("99CE0427", 15);
                htLocalVariables.Add("99CE0527", 16);
                htLocalVariables.Add("99CE0126", 17);
                // The 99ZR0x05 IDs are 18 to 22 here but 12 to 16 in StateCache. The 99CE0x38 IDs
                // that follow are 23 to 27 here and 17 to 21 there.
                htLocalVariables.Add("99ZR0105", 18);
                htLocalVariables.Add("99ZR0205", 19);
                htLocalVariables.Add("99ZR0305", 20);
                htLocalVariables.Add("99ZR0405", 21);
                htLocalVariables.Add("99ZR0505", 22);
                htLocalVariables.Add("99CE0138", 23);
                htLocalVariables.Add("99CE0238", 24);
                htLocalVariables.Add("99CE0338", 25);
                htLocalVariables.Add("99CE0438", 26);
                htLocalVariables.Add("99CE0538", 27);
                htLocalVariables.Add("9916XA", 28);
                htLocalVariables.Add("99XS35", 29);
                htLocalVariables.Add("99DS13", 30);
                htLocalVariables.Add("99NA14", 31);
                htLocalVariables.Add("99NA15", 32);
                htLocalVariables.Add("99NA16", 33);
                htLocalVariables.Add("99NA17", 34);
                htLocalVariables.Add("99NA18", 35);
                htLocalVariables.Add("99NA19", 36);
                htLocalVariables.Add("9901RF", 37);
                htLocalVariables.Add("9902RF", 38);
                htLocalVariables.Add("9903RF", 39);
                htLocalVariables.Add("9904RF", 40);
                htLocalVariables.Add("9905RF", 41);
                htLocalVariables.Add("99DC01", 42);
                htLocalVariables.Add("99DC02", 43);
                htLocalVariables.Add("99DC03", 44);
                htLocalVariables.Add("99DC04", 45);
                htLocalVariables.Add("99DC05", 46);
                htLocalVariables.Add("99DC06", 47);
                htLocalVariables.Add("99DC07", 48);
                htLocalVariables.Add("99DC08", 49);
                htLocalVariables.Add("99DC09", 50);
                htLocalVariables.Add("99DC10", 51);
                htLocalVariables.Add("99DC11", 52);
                htLocalVariables.Add("99DC12", 53);
                htLocalVariables.Add("99DC13", 54);
                htLocalVariables.Add("99DC14", 55);
                htLocalVariables.Add("99DC15", 56);
                htLocalVariables.Add("99DC16", 57);
                htLocalVariables.Add("99DC17", 58);
                htLocalVariables.Add("99DC18", 59);
                htLocalVariables.Add("99DC19", 60);
                htLocalVariables.Add("99DC20", 61);
                // From "99CE0105" through "99CE0510" the index here is one lower than in
                // StateCache, because StateCache inserts "99AVSC" at 62. For example, "99CE0105"
                // is 62 here and 63 there.
                htLocalVariables.Add("99CE0105", 62);
                htLocalVariables.Add("99CE0205", 63);
                htLocalVariables.Add("99CE0305", 64);
                htLocalVariables.Add("99CE0405", 65);
                htLocalVariables.Add("99CE0505", 66);
                htLocalVariables.Add("99CE0106", 67);
                htLocalVariables.Add("99CE0206", 68);
                htLocalVariables.Add("99CE0306", 69);
                htLocalVariables.Add("99CE0406", 70);
                htLocalVariables.Add("99CE0506", 71);
                htLocalVariables.Add("99CE0107", 72);
                htLocalVariables.Add("99CE0207", 73);
                htLocalVariables.Add("99CE0307", 74);
                htLocalVariables.Add("99CE0407", 75);
                htLocalVariables.Add("99CE0507", 76);
                htLocalVariables.Add("99CE0108", 77);
                htLocalVariables.Add("99CE0208", 78);
                htLocalVariables.Add("99CE0308", 79);
                htLocalVariables.Add("99CE0408", 80);
                htLocalVariables.Add("99CE0508", 81);
                htLocalVariables.Add("99CE0109", 82);
                htLocalVariables.Add("99CE0209", 83);
                htLocalVariables.Add("99CE0309", 84);
                htLocalVariables.Add("99CE0409", 85);
                htLocalVariables.Add("99CE0509", 86);
                htLocalVariables.Add("99CE0110", 87);
                htLocalVariables.Add("99CE0210", 88);
                htLocalVariables.Add("99CE0310", 89);
                htLocalVariables.Add("99CE0410", 90);
                htLocalVariables.Add("99CE0510", 91);
                // The 99xxZR IDs are 92 to 96 here but 98 to 102 in StateCache. The 99CE0x42 IDs
                // are 102 to 106 here but 93 to 97 there, because that table lists them before the
                // ZR group.
                htLocalVariables.Add("9901ZR", 92);
                htLocalVariables.Add("9902ZR", 93);
                htLocalVariables.Add("9903ZR", 94);
                htLocalVariables.Add("9904ZR", 95);
                htLocalVariables.Add("9905ZR", 96);
                htLocalVariables.Add("99CE0144", 97);
                htLocalVariables.Add("99CE0244", 98);
                htLocalVariables.Add("99CE0344", 99);
                htLocalVariables.Add("99CE0444", 100);
                htLocalVariables.Add("99CE0544", 101);
                htLocalVariables.Add("99CE0142", 102);
                htLocalVariables.Add("99CE0242", 103);
                htLocalVariables.Add("99CE0342", 104);
                htLocalVariables.Add("99CE0442", 105);
                htLocalVariables.Add("99CE0542", 106);
                htLocalVariables.Add("99DP0108", 107);
                htLocalVariables.Add("99DP0208", 108);
                htLocalVariables.Add("99DP0308", 109);
                htLocalVariables.Add("99DP0408", 110);
                htLocalVariables.Add("99DP0508", 111);
                htLocalVariables.Add("99DP04", 112);
                // The 99KH01xx IDs are 113 to 116 here and 114 to 117 in StateCache. That table
                // also puts "99TRUN" at 118, and "99TRUN" has no entry here.
                htLocalVariables.Add("99KH0101", 113);
                htLocalVariables.Add("99KH0102", 114);
                htLocalVariables.Add("99KH0103", 115);
                htLocalVariables.Add("99KH0104", 116);
                htLocalVariables.Add("99AX02", 117);
                htLocalVariables.Add("99RP01", 118);
                htLocalVariables.Add("99RP02", 119);
                htLocalVariables.Add("99RP03", 120);
                htLocalVariables.Add("99SU0111", 121);
                htLocalVariables.Add("99CS0104", 122);
                // The table is stored only after every Add has run, so a partly filled table is
                // never placed in ParamCache. The null test above means this block runs again only
                // if ParamCache becomes null again.
                LookupCaches.ParamCache = htLocalVariables;

                // StateCache is filled only inside the branch that fills ParamCache. If ParamCache
                // is already set while StateCache is null, the StateCache lookup below throws. The
                // outer catch then logs it and sValue stays empty.
                if(LookupCaches.StateCache == null)
                {
                    // Builds the read-plan table, StateCache: 125 IDs numbered 0 to 124, whose
                    // index selects the field names in the first switch. It holds all 123
                    // ParamCache IDs plus "99AVSC" and "99TRUN". Both of those extra IDs return
                    // early and never reach the second switch.
                    Hashtable htLocalVariableReverse = new Hashtable(250, .5f);
                    htLocalVariableReverse.Add("99APPROVAL", 0);
                    htLocalVariableReverse.Add("9901AZ", 1);
                    htLocalVariableReverse.Add("9902AZ", 2);
                    htLocalVariableReverse.Add("9903AZ", 3);
                    htLocalVariableReverse.Add("9904AZ", 4);
                    htLocalVariableReverse.Add("9905AZ", 5);
                    htLocalVariableReverse.Add("99TS0103", 6);
                    htLocalVariableReverse.Add("99TS0203", 7);
                    htLocalVariableReverse.Add("99TS0303", 8);
                    htLocalVariableReverse.Add("99TS0403", 9);
                    htLocalVariableReverse.Add("99TS0503", 10);
                    htLocalVariableReverse.Add("99NT05", 11);
                    htLocalVariableReverse.Add("99ZR0105", 12);
                    htLocalVariableReverse.Add("99ZR0205", 13);
                    htLocalVariableReverse.Add("99ZR0305", 14);
                    htLocalVariableReverse.Add("99ZR0405", 15);
                    htLocalVariableReverse.Add("99ZR0505", 16);
                    htLocalVariableReverse.Add("99CE0138", 17);
                    htLocalVariableReverse.Add("99CE0238", 18);
                    htLocalVariableReverse.Add("99CE0338", 19);
                    htLocalVariableReverse.Add("99CE0438", 20);
                    htLocalVariableReverse.Add("99CE0538", 21);
                    htLocalVariableReverse.Add("99CE0127", 22);
                    htLocalVariableReverse.Add("99CE0227", 23);
                    htLocalVariableReverse.Add("99CE0327", 24);
                    htLocalVariableReverse.Add("99CE0427", 25);
                    htLocalVariableReverse.Add("99CE0527", 26);
                    htLocalVariableReverse.Add("99CE0126", 27);
                    htLocalVariableReverse.Add("9916XA", 28);
                    htLocalVariableReverse.Add("99XS35", 29);
                    htLocalVariableReverse.Add("99DS13", 30);
                    htLocalVariableReverse.Add("99NA14", 31);
                    htLocalVariableReverse.Add("99NA15", 32);
                    htLocalVariableReverse.Add("99NA16", 33);
                    htLocalVariableReverse.Add("99NA17", 34);
                    htLocalVariableReverse.Add("99NA18", 35);
                    htLocalVariableReverse.Add("99NA19", 36);
                    htLocalVariableReverse.Add("9901RF", 37);
                    htLocalVariableReverse.Add("9902RF", 38);
                    htLocalVariableReverse.Add("9903RF", 39);
                    htLocalVariableReverse.Add("9904RF", 40);
                    htLocalVariableReverse.Add("9905RF", 41);
                    htLocalVariableReverse.Add("99DC01", 42);
                    htLocalVariableReverse.Add("99DC02", 43);
                    htLocalVariableReverse.Add("99DC03", 44);
                    htLocalVariableReverse.Add("99DC04", 45);
                    htLocalVariableReverse.Add("99DC05", 46);
                    htLocalVariableReverse.Add("99DC06", 47);
                    htLocalVariableReverse.Add("99DC07", 48);
                    htLocalVariableReverse.Add("99DC08", 49);
                    htLocalVariableReverse.Add("99DC09", 50);
                    htLocalVariableReverse.Add("99DC10", 51);
                    htLocalVariableReverse.Add("99DC11", 52);
                    htLocalVariableReverse.Add("99DC12", 53);
                    htLocalVariableReverse.Add("99DC13", 54);
                    htLocalVariableReverse.Add("99DC14", 55);
                    htLocalVariableReverse.Add("99DC15", 56);
                    htLocalVariableReverse.Add("99DC16", 57);
                    htLocalVariableReverse.Add("99DC17", 58);
                    htLocalVariableReverse.Add("99DC18", 59);
                    htLocalVariableReverse.Add("99DC19", 60);
                    htLocalVariableReverse.Add("99DC20", 61);
                    // "99AVSC" has no ParamCache entry. Its case in the first switch returns an
                    // empty value at once.
                    htLocalVariableReverse.Add("99AVSC", 62);
                    htLocalVariableReverse.Add("99CE0105", 63);
                    htLocalVariableReverse.Add("99CE0205", 64);
                    htLocalVariableReverse.Add("99CE0305", 65);
                    htLocalVariableReverse.Add("99CE0405", 66);
                    htLocalVariableReverse.Add("99CE0505", 67);
                    htLocalVariableReverse.Add("99CE0106", 68);
                    htLocalVariableReverse.Add("99CE0206", 69);
                    htLocalVariableReverse.Add("99CE0306", 70);
                    htLocalVariableReverse.Add("99CE0406", 71);
                    htLocalVariableReverse.Add("99CE0506", 72);
                    htLocalVariableReverse.Add("99CE0107", 73);
                    htLocalVariableReverse.Add("99CE0207", 74);
                    htLocalVariableReverse.Add("99CE0307", 75);
                    htLocalVariableReverse.Add("99CE0407", 76);
                    htLocalVariableReverse.Add("99CE0507", 77);
                    htLocalVariableReverse.Add("99CE0108", 78);
                    htLocalVariableReverse.Add("99CE0208", 79);
                    htLocalVariableReverse.Add("99CE0308", 80);
                    htLocalVariableReverse.Add("99CE0408", 81);
                    htLocalVariableReverse.Add("99CE0508", 82);
                    htLocalVariableReverse.Add("99CE0109", 83);
                    htLocalVariableReverse.Add("99CE0209", 84);
                    htLocalVariableReverse.Add("99CE0309", 85);
                    htLocalVariableReverse.Add("99CE0409", 86);
                    htLocalVariableReverse.Add("99CE0509", 87);
                    htLocalVariableReverse.Add("99CE0110", 88);
                    htLocalVariableReverse.Add("99CE0210", 89);
                    htLocalVariableReverse.Add("99CE0310", 90);
                    htLocalVariableReverse.Add("99CE0410", 91);
                    htLocalVariableReverse.Add("99CE0510", 92);
                    htLocalVariableReverse.Add("99CE0142", 93);
                    htLocalVariableReverse.Add("99CE0242", 94);
                    htLocalVariableReverse.Add("99CE0342", 95);
                    htLocalVariableReverse.Add("99CE0442", 96);
                    htLocalVariableReverse.Add("99CE0542", 97);
                    htLocalVariableReverse.Add("9901ZR", 98);
                    htLocalVariableReverse.Add("9902ZR", 99);
                    htLocalVariableReverse.Add("9903ZR", 100);
                    htLocalVariableReverse.Add("9904ZR", 101);
                    htLocalVariableReverse.Add("9905ZR", 102);
                    htLocalVariableReverse.Add("99CE0144", 103);
                    htLocalVariableReverse.Add("99CE0244", 104);
                    htLocalVariableReverse.Add("99CE0344", 105);
                    htLocalVariableReverse.Add("99CE0444", 106);
                    htLocalVariableReverse.Add("99CE0544", 107);
                    htLocalVariableReverse.Add("99DP0108", 108);
                    htLocalVariableReverse.Add("99DP0208", 109);
                    htLocalVariableReverse.Add("99DP0308", 110);
                    htLocalVariableReverse.Add("99DP0408", 111);
                    htLocalVariableReverse.Add("99DP0508", 112);
                    htLocalVariableReverse.Add("99DP04", 113);
                    htLocalVariableReverse.Add("99KH0101", 114);
                    htLocalVariableReverse.Add("99KH0102", 115);
                    htLocalVariableReverse.Add("99KH0103", 116);
                    htLocalVariableReverse.Add("99KH0104", 117);
                    // "99TRUN" has no ParamCache entry. Its case takes the value from
                    // GetDefaultValue and returns before any field is read.
                    htLocalVariableReverse.Add("99TRUN", 118);
                    htLocalVariableReverse.Add("99AX02", 119);
                    htLocalVariableReverse.Add("99RP01", 120);
                    htLocalVariableReverse.Add("99RP02", 121);
                    htLocalVariableReverse.Add("99RP03", 122);
                    htLocalVariableReverse.Add("99SU0111", 123);
                    htLocalVariableReverse.Add("99CS0104", 124);
                    LookupCaches.StateCache = htLocalVariableReverse;
                }
            }

            // Starting empty gives sValue a value on every path, as an out parameter requires.
            // That includes unknown IDs, early returns from catch paths and exceptions caught by
            // the outer handler.
            sValue = "";
            try
            {
                // d and d1 hold the parsed numbers for the numeric formatting branches. rtnData
                // first holds the digits cut from the ID, then each terminal reply in turn.
                double d;
                double d1;
                string rtnData;
                // lLookupCount tells the loop how many lVarDef entries to read. It stays 0 for an
                // ID missing from StateCache, so nothing is read.
                int lLookupCount = 0;
                // lVarDef holds the field names and cValues holds the values read for them, index
                // for index. The largest plan uses four of the ten slots.
                string[] lVarDef = new string[10];
                string[] cValues = new string[10];

                // A null ID throws here. The outer catch handles it and sValue stays empty.
                string sComparand = sVariableID.ToUpper();

                // The Hashtable indexer returns null for a missing key instead of throwing, and
                // the null check below relies on that.
                object oStateIndex = LookupCaches.StateCache[sComparand];
                if(oStateIndex != null)
                {
                // Each case sets lLookupCount and fills lVarDef in the order the matching
                // formatting case expects. Most names are made by putting two characters of the ID
                // between a fixed prefix and suffix.
                switch((int)oStateIndex)
                {
                    // 99APPROVAL reads "xs0101" and "xs0102". Formatting case 0 then tests the
                    // second of these and may return the first.
                    case 0 :
                        lLookupCount = 2;
                        lVarDef[0] = "xs0101";
                        lVarDef[1] = "xs0102";
                        break;
                    case 1:                                 // Med/High level condition
                    case 2:                                 // Med/High level condition
                    case 3:                                 // Med/High level condition
                    case 4:                                 // Med/High level condition
                    case 5:                                 // Med/High level condition
                        // The number sits at characters 2-3. For example, "9903AZ" gives "03", so
                        // the fields read are "zr0308" and "zr0309".
                        rtnData = sVariableID.Substring(2,2);
                        lLookupCount = 2;
                        lVarDef[0] = "zr" + rtnData + "08";
                        lVarDef[1] = "zr" + rtnData + "09";
                        break;
                    case 6:                                 // LOW \ NONE alarm settings
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        // For "99TS0203", characters 4-5 are "02", which gives "ts0203".
                        // Formatting cases 6-10 reduce that reply to "0" or "1".
                        rtnData = sVariableID.Substring(4,2);
                        lLookupCount = 1;
                        lVarDef[0] = "ts" + rtnData + "03";
                        break;
                    // "99NT05" reads the fixed field "nt0105", and formatting case 11 passes it
                    // through unchanged.
                    case 11:
                        lLookupCount = 1;
                        lVarDef[0] = "nt0105";
                        break;
                    case 12:                                // span data
                    case 13:
                    case 14:
                    case 15:
                    case 16:                                // span data
                        // StateCache 12-16 are the 99ZR0x05 IDs. For example, "99ZR0305" reads
                        // "zr0305", which formatting cases 18-22 divide by ten.
                        rtnData = sVariableID.Substring(4,2);
                        lLookupCount = 1;
                        lVarDef[0] = "zr" + rtnData + "05";
                        break;
                    case 17:                                // temperature
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                        // StateCache 17-21 are the 99CE0x38 IDs. Each reads "ce0x38", and
                        // formatting cases 23-27 decode the reply as a list of character codes.
                        rtnData = sVariableID.Substring(4,2);
                        lLookupCount = 1;
                        lVarDef[0] = "ce" + rtnData + "38";
                        break;
                    case 22:                                // weight
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                        // StateCache 22-26 are the 99CE0x27 IDs. For example, "99CE0427" reads
                        // "ce0427", which formatting cases 12-16 divide by ten.
                        rtnData = sVariableID.Substring(4,2);
                        lLookupCount = 1;
                        lVarDef[0] = "ce" + rtnData + "27";
                        break;
                    case 27:                                // weight
                        // Only "99CE0126" reaches this case, so rtnData is "01" and the one field
                        // read is "ce0126".
                        rtnData = sVariableID.Substring(4,2);
                        lLookupCount = 1;
                        lVarDef[0] = "ce" + rtnData + "26";
                        break;

                    case 28:                                // Pieces
                        // Reads a flag first and a value second. Formatting case 28 returns the
                        // value only when the flag is "1".
                        lLookupCount = 2;
                        lVarDef[0] = "xa0102";
                        lVarDef[1] = "xa0116";
                        break;
                    case 29:                                // port1 Rx
                        lLookupCount = 1;
                        lVarDef[0] = "xs0135";
                        break;
                    case 30:                                // TARE name
                        lLookupCount = 1;
                        lVarDef[0] = "ds0113";
                        break;
                    case 31:                                // IP address
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                        // Reads two fields six apart. For "99NA14", the first is "na0114"; then
                        // 14+6=20 gives "na0120". The "d2" format pads to two digits, so "99NA19"
                        // reads "na0119" and "na0125".
                        rtnData = sVariableID.Substring(4,2);
                        lLookupCount = 2;
                        lVarDef[0] = "na01" + rtnData;
                        int lNetAddrSuffix = System.Convert.ToInt32(rtnData,10)+6;
                        lVarDef[1] = "na01" + lNetAddrSuffix.ToString("d2");
                        break;

                    case 37:                                // HS Offset settings
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                        // The number is at characters 2-3. For example, "9904RF" reads "cm0430"
                        // then "cm0429". The order matters, because formatting cases 37-41 treat
                        // cValues[0] as the on/off flag and cValues[1] as the mode.
                        rtnData = sVariableID.Substring(2,2);
                        lLookupCount = 2;
                        lVarDef[0] = "cm" + rtnData + "30";
                        lVarDef[1] = "cm" + rtnData + "29";
                        break;
                    case 42:
                    case 43:                // Discrete setpoints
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
                    case 58:
                    case 59:
                    case 60:
                    case 61:
                        // The twenty 99DCxx IDs read "dcxx01" then "dcxx02". For example, "99DC07"
                        // reads "dc0701" and "dc0702", which formatting cases 42-61 map to a
                        // single code.
                        rtnData = sVariableID.Substring(4,2);
                        lLookupCount = 2;
                        lVarDef[0] = "dc" + rtnData + "01";
                        lVarDef[1] = "dc" + rtnData + "02";
                        break;
                    case 62:                                // flow rate Weigh Unit
                        // Returns at once, skipping both the reads and the formatting switch.
                        sValue = "";
                        return;
                    case 63:                                // flow rate (lb)
                    case 64:                                // flow rate (oz)
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 77:
                        // StateCache 63-77 cover the 99CE0x05, 0x06 and 0x07 IDs, and all read the
                        // same four fields. For example, "99CE0306" reads CE0304, CE0305, CE0306
                        // and CE0307. The formatting case then uses the first field as a selector
                        // to pick one of the others.
                        lLookupCount = 4;
                        lVarDef[0] = "CE" + sVariableID.Substring(4,2) + "04";

                        lVarDef[1] = "CE" + sVariableID.Substring(4,2) + "05";

                        lVarDef[2] = "CE" + sVariableID.Substring(4,2) + "06";

                        lVarDef[3] = "CE" + sVariableID.Substring(4,2) + "07";
                        break;
                    case 78:
                    case 79:
                    case 80:
                    case 81:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 86:
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                    case 92:
                        // StateCache 78-92 cover 99CE0x08 to 0x10. They keep the CE..04 field
                        // first as the selector but read the ...08, ...09 and ...10 fields into
                        // slots 1 to 3.
                        lLookupCount = 4;
                        lVarDef[0] = "CE" + sVariableID.Substring(4,2) + "04";

                        lVarDef[1] = "CE" + sVariableID.Substring(4,2) + "08";

                        lVarDef[2] = "CE" + sVariableID.Substring(4,2) + "09";

                        lVarDef[3] = "CE" + sVariableID.Substring(4,2) + "10";
                        break;
                    case 93:                                // Kg
                    case 94:                                // lb
                    case 95:
                    case 96:
                    case 97:
                        // StateCache 93-97 are the 99CE0x42 IDs, which read CE0x42 and CE0x43.
                        // Formatting cases 102-106 test cValues[0] as a number.
                        lLookupCount = 2;
                        lVarDef[0] = "CE" + sVariableID.Substring(4,2) + "42";

                        lVarDef[1] = "CE" + sVariableID.Substring(4,2) + "43";
                        break;
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                    case 102:
                        lLookupCount = 2;
                        // StateCache 98-102 are the 99xxZR IDs, with the number at characters 2-3.
                        // For example, "9902ZR" reads "ZR0201" and "ZR0202".
                        lVarDef[0] = "ZR" + sVariableID.Substring(2,2) + "01";
                        lVarDef[1] = "ZR" + sVariableID.Substring(2,2) + "02";
                        break;
                    case 103:
                    case 104:
                    case 105:
                    case 106:
                    case 107:
                        lLookupCount = 1;
                        // StateCache 103-107 are the 99CE0x44 IDs. Each reads one field, which
                        // formatting cases 97-101 pass through unchanged.
                        lVarDef[0] = "CE" + sVariableID.Substring(4,2) + "44";
                        break;
                    case 108:
                    case 109:
                    case 110:
                    case 111:
                    case 112:
                        lLookupCount = 2;
                        // StateCache 108-112 are the 99DP0x08 IDs. For example, "99DP0208" reads
                        // "DP0204" and "DP0208", and formatting cases 107-111 parse both as
                        // numbers.
                        lVarDef[0] = "DP" + sVariableID.Substring(4,2) + "04";

                        lVarDef[1] = "DP" + sVariableID.Substring(4,2) + "08";
                        break;
                    case 113:
						// The third name begins with "99", so the loop reads it through
						// GetCurrentValue even when connected to the terminal. Formatting case 112
						// uses it to choose between the first two values.
						lLookupCount = 3;
                        lVarDef[0] = "DP0104"; // Type
                        lVarDef[1] = "DP0108"; // Ammount
						lVarDef[2] = "99DP0108";
                        break;

                    case 114:
                    case 115:
                    case 116:
                    case 117:
						lLookupCount = 1;
                        // Drops the "99" prefix. For example, "99KH0102" reads the field "KH0102",
                        // and formatting cases 113-116 split that reply on "^".
                        lVarDef[0] = sVariableID.Substring(2,6);
                        break;
    
					case 118:
                        sValue = GetDefaultValue(sVariableID, 0);
                        return;

                    case 119:               // change units Kg/Lb
						// "99AX02" reads the fixed field "AX0102", which formatting case 117
						// passes through.
						lLookupCount = 1;
                        lVarDef[0] = "AX0102";
                        break;
                    case 120:               // Erroneous request
                    case 121:               // Current Wt display unit
                    case 122:
						lLookupCount = 1;
                        // Characters 4-5 give the number. "99RP01" to "99RP03" read "rp0101",
                        // "rp0201" and "rp0301", each passed through unchanged.
                        lVarDef[0] = "rp" + sVariableID.Substring(4,2) + "01";
                        break;
                    case 123:
						lLookupCount = 1;
                        // "99SU0111" reads "ce0111" and "99CS0104" reads "cs0104". Formatting
                        // cases 121 and 122 pass both through as they are.
                        lVarDef[0] = "ce0111";
                        break;
                    case 124:
						lLookupCount = 1;
                        lVarDef[0] = "cs0104";
                        break;
                }
                }
                // Read each value from the terminal when connected,
                // otherwise from the local data
                for(int lLoopCount = 0; lLoopCount < lLookupCount; lLoopCount++)
                {
                    // Names that start with "99" are never sent to the terminal. Those names, and
                    // every name while disconnected, come from GetCurrentValue. Names are used in
                    // the case they were built with: lower case for some groups and upper case for
                    // others.
                    if(m_bConnectedToTerminal && lVarDef[lLoopCount].Substring(0,2) != "99")
                    {
                        rtnData = "";
                        ReadFromTerminal(lVarDef[lLoopCount], out rtnData);
                        cValues[lLoopCount] = rtnData;
                    }
                    else
                    {
                        cValues[lLoopCount] = GetCurrentValue(lVarDef[lLoopCount], true);
                    }
                }

                // Parse together varied description variables

                string sComparand2 = sVariableID.ToUpper();

                // Looks up the same upper-cased ID again, this time in ParamCache, whose index
                // differs from the StateCache one for many IDs. If the ID is missing here, sValue
                // stays empty.
                object oParamIndex = LookupCaches.ParamCache[sComparand2];
                if(oParamIndex != null)
                {
                // Each case turns the raw strings in cValues into the output. Comparisons are
                // exact string matches, so a reply such as "01" or " 1" does not equal "1".
                switch((int)oParamIndex)
                {
                    // Returns "4" when the second field is exactly "0"; otherwise it returns the
                    // first field as read.
                    case 0 :
                        if(cValues[1] == "0")
                            sValue = "4";
                        else
                            sValue = cValues[0];
                        break;
                    case 1:                             // hs # 1
                    case 2:                             // hs # 2
                    case 3:                             // hs # 3
                    case 4:                             // hs # 4
                    case 5:                             // hs # 5
                        // Two flags give three codes: both "0" gives "0", both "1" gives "2", and
                        // "1" then "0" gives "1". Any other pair, such as "0" then "1", leaves
                        // sValue empty.
                        if(cValues[0] == "0" && cValues[1] == "0")
                            sValue = "0";
                        else if(cValues[0] == "1" && cValues[1] == "1")
                            sValue = "2";
                        else if(cValues[0] == "1" && cValues[1] == "0")
                            sValue = "1";
                        break;
                    case 6:                             // Low level alarm corp/disable
                    case 7:
                    case 8:
                    case 9:
                    case 10:                             // Low level alarm HS#5 corp/disable
                        // Any reply other than exactly "0" gives "1", and that includes an empty
                        // reply.
                        if(cValues[0] == "0")
                            sValue = "0";
                        else
                            sValue = "1";
                        break;
                    case 11:                            // Checksum Enable/Disable
                        sValue = cValues[0];
                        break;

                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                        try
                        {
                            d = System.Convert.ToDouble(cValues[0]);
                            d1 = d/10;
                            sValue = d1.ToString();
                        }
                        catch(System.Exception)
                        {
                            System.Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
                            sValue = "2";
                        }
                        break;
                    case 17:
                        try
                        {
							// Applies the same divide-by-ten rule, with the same "2" fallback, to
							// the single 99CE0126 ID.
							d = System.Convert.ToDouble(cValues[0]);
							d1 = d/10;
							sValue = d1.ToString();
                        }
                        catch(System.Exception)
                        {
                            System.Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
                            sValue = "2";
                        }
                        break;
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                        try
                        {
                            // Applies the same rule to 99ZR0105 to 0505. All three groups write
                            // the same log text when parsing fails.
                            d = System.Convert.ToDouble(cValues[0]);
                            d1 = d/10;
                            sValue = d1.ToString();
                        }
                        catch(System.Exception)
                        {
                            System.Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
                            sValue = "2";
                        }
                        break;
                    case 23:                            // general purpose variable
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                        // Decodes space-separated decimal character codes into text. Tracing "65
                        // 66": the first token "65" becomes 'A', and the last token "66" is closed
                        // by the end of the string and becomes 'B'. The buffer then holds "AB"
                        // followed by '\0' characters, and the trim leaves "AB". A code of 0 stops
                        // decoding early.
                        string sDatChars = cValues[0];
                        int iDSLen = sDatChars.Length;
                        char[] cOutData = new Char[iDSLen+1];
                        int iOutIndex = 0;
                        int iChValue = 0;
                        int iChStart = 0;
                        int iChEnd = 0;

                        for(int iStrLoop = 0; iStrLoop < iDSLen; iStrLoop++)
                        {
                            // A space, or the last character, ends the current token. Until then,
                            // iChEnd counts the token's length from iChStart.
                            if(sDatChars[iStrLoop] != 0x20 && iStrLoop != (iDSLen -1))
                            {
                                iChEnd ++;
                            }
                            else
                            {
                                // we are at the end of the string
                                if(iStrLoop == (iDSLen -1))
                                {
                                    // The last character belongs to the final token, so it is
                                    // counted before the substring is taken.
                                    iChEnd ++;
                                }

                                // Two spaces in a row give an empty token, and ToInt32 rejects it.
                                // That exception reaches the outer catch, so sValue stays empty.
                                iChValue = System.Convert.ToInt32(sDatChars.Substring(iChStart,iChEnd));
                                System.Console.WriteLine("ch val is-" + iChValue);
                                // A code of 0 ends the text, and any tokens after it are ignored.
                                if(iChValue == 0)
                                {
                                    break;
                                }
                                // Each code becomes one character of the output. cOutData has one
                                // slot more than the input length, which covers every possible
                                // token plus the terminator.
                                cOutData[iOutIndex++] = (char)iChValue;
                                System.Console.WriteLine("bastr is -" + cOutData[iOutIndex -1]);
                                iChStart = iStrLoop + 1;
                                iChEnd = 0;
                            }
                        }

                        // iChStart is still 0 only when no token was stored, for example with an
                        // empty reply or a first code of 0. Return then leaves the whole method
                        // with an empty value.
                        if(iChStart == 0)
                        {
                            sValue = "";
                            return;
                        }

                        // Marks the end after the last character. Slots that were never written
                        // are already '\0', and Trim removes them from both ends.
                        cOutData[iOutIndex] = '\0';

                        sValue = new string(cOutData);
                        char[] cTrims = new char[1]{'\0'};
                        sValue = sValue.Trim(cTrims);
                        break;

                    case 28:                            // Pieces On/Off
                        // A flag of "1" returns the second field; any other flag gives "0".
                        if(cValues[0] == "1")
                            sValue = cValues[1];
                        else
                            sValue = "0";
                        break;
                    case 29:                            // port1 Rx
                        sValue = cValues[0];
                        break;
                    case 30:                            // dsp name
                        // A reply of exactly "1" becomes "0"; anything else passes through
                        // unchanged.
                        if(cValues[0] == "1")
                            sValue = "0";
                        else
                            sValue = cValues[0];
                        break;
                    case 31:                            // IP address
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                        // An address equal to six space-separated zeros counts as unset. The two
                        // addresses combine like two bits: neither set gives "0", only the second
                        // gives "2", only the first gives "1", and both give "3".
                        if(cValues[0] == "0 0 0 0 0 0")
                        {
                            if(cValues[1] == "0 0 0 0 0 0")
                                sValue="0";
                            else
                                sValue="2";
                        }
                        else
                        {
                            if(cValues[1] == "0 0 0 0 0 0")
                                sValue="1";
                            else
                                sValue="3";
                        }
                        break;

                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                        // A first field of "0" gives "0" whatever the second is. Otherwise a
                        // second field of "0" gives "2", and any other second value gives "1".
                        if(cValues[0] == "0")
                        {
                            sValue = "0";
                        }
                        else
                        {
                            if(cValues[1] == "0")
                            {
                                sValue = "2";
                            }
                            else
                            {
                                sValue = "1";
                            }
                        }

                        break;
                    case 42:                            // Discrete setpoints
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
                    case 58:
                    case 59:
                    case 60:
                    case 61:
                        // Maps a pair of (type, value) fields to one code. When cValues[0] is "0",
                        // a cValues[1] of 1, 2, 3, 5 or 0 gives 3, 6, 0, 8 or 0. Otherwise only a
                        // cValues[1] of "0" counts, and then a cValues[0] of 6, 7, 5, 8 or 30
                        // gives 1, 2, 4, 5 or 7. For example, ("7","0") gives "2", while ("7","1")
                        // leaves sValue empty.
                        if(cValues[0] == "0")
                        {
                            if(cValues[1] == "1")
                                sValue = "3";
                            else if(cValues[1] == "2")
                                sValue = "6";
                            else if(cValues[1] == "3")
                                sValue = "0";
                            else if(cValues[1] == "5")
                                sValue = "8";
                            else if(cValues[1] == "0")
                                sValue = "0";
                        }
                        else
                        {
                            if(cValues[1] == "0")
                            {
                                if(cValues[0] == "6")
                                    sValue = "1";
                                else if(cValues[0] == "7")
                                    sValue = "2";
                                else if(cValues[0] == "5")
                                    sValue = "4";
                                else if(cValues[0] == "8")
                                    sValue = "5";
                                else if(cValues[0] == "30")
                                    sValue = "7";
                            }
                        }
                        break;

                    case 62:
                    case 63:
                    case 64:
                    case 65:
                    case 66:

                        // For the 99CE0x05 IDs, a selector of "1", "2" or "3" returns the CE..05
                        // field. Any other selector leaves sValue empty.
                        switch(cValues[0])
                        {
                            case "1" :
                                sValue = cValues[1];
                                break;

                            case "2" :
                                sValue = cValues[1];
                                break;

                            case "3" :
                                sValue = cValues[1];
                                break;
                        }
                        break;

                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                        // For the 99CE0x06 IDs, selector "1" gives an empty value, "2" gives the
                        // CE..07 field and "3" gives the CE..06 field.
                        switch(cValues[0])
                        {
                            case "1" :
                                sValue = "";
                                break;

                            case "2" :
                                sValue = cValues[3];
                                break;

                            case "3" :
                                sValue = cValues[2];
                                break;
                        }
                        break;

                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                        // For the 99CE0x07 IDs, only selector "3" produces a value, the CE..07
                        // field.
                        switch(cValues[0])
                        {
                            case "1" :
                                sValue = "";
                                break;

                            case "2" :
                                sValue = "";
                                break;

                            case "3" :
                                sValue = cValues[3];
                                break;
                        }

                        break;

                    case 77:
                    case 78:
                    case 79:
                    case 80:
                    case 81:
                        // For the 99CE0x08 IDs, selectors "1" to "3" all return the CE..08 field,
                        // which StateCache cases 78-92 placed in cValues[1].
                        switch(cValues[0])
                        {
                            case "1" :
                                sValue = cValues[1];
                                break;

                            case "2" :
                                sValue = cValues[1];
                                break;

                            case "3" :
                                sValue = cValues[1];
                                break;
                        }

                        break;

                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 86:

                        // For the 99CE0x09 IDs, "2" gives the CE..10 field, "3" gives the CE..09
                        // field and "1" gives an empty value.
                        switch(cValues[0])
                        {
                            case "1" :
                                sValue = "";
                                break;

                            case "2" :
                                sValue = cValues[3];
                                break;

                            case "3" :
                                sValue = cValues[2];
                                break;
                        }

                        break;
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                        // For the 99CE0x10 IDs, only selector "3" produces a value, the CE..10
                        // field.
                        switch(cValues[0])
                        {
                            case "1" :
                                sValue = "";
                                break;

                            case "2" :
                                sValue = "";
                                break;

                            case "3" :
                                sValue = cValues[3];
                                break;
                        }

                        break;
                    case 92:
                    case 93:
                    case 94:
                    case 95:
                    case 96:
                        // For the 99xxZR IDs, the result is "0" only when both fields are exactly
                        // "0". Every other pair, empty replies included, gives "1".
                        if(cValues[0] == "0" && cValues[1] == "0")
                        {
                            sValue = "0";
                        }
                        else
                        {
                            sValue = "1";
                        }
                        break;
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                        // For the 99CE0x44 IDs, the single field passes through unchanged.
                        sValue = cValues[0];
                        break;
                    case 102:
                    case 103:
                    case 104:
                    case 105:
                    case 106:
                        sValue = "0";
                        // For the 99CE0x42 IDs, the result is "1" only when the first field parses
                        // to exactly 45, so "45.0" also qualifies. Text that will not parse is
                        // logged and the preset "0" stands.
                        try
                        {
                            d = System.Convert.ToDouble(cValues[0]);
                            if(d == 45)
                            {
                                sValue = "1";
                            }
                            else
                            {
                                sValue = "0";
                            }
                        }
                        catch(System.Exception e)
                        {
                            System.Console.WriteLine("IND560 FormatLocalVariable 99CE0142 " + e.Message);
                        }

                        break;
                    case 107:
                    case 108:
                    case 109:
                    case 110:
                    case 111:
                        // For the 99DP0x08 IDs, the result is "1" whenever the second value is 0,
                        // whatever the first is, and "0" otherwise. If either field fails to
                        // parse, the exception is logged and the preset "0" stands.
                        sValue = "0";

                        try
                        {
                            d = System.Convert.ToDouble(cValues[0]);
                            d1 = System.Convert.ToDouble(cValues[1]);
                            if(d1 == 0 && d == 0)   // SP is blank
                            {
                                sValue = "1";
                            }
                            else if(d1 == 0)        // SP is Off
                            {
                                sValue = "1";
                            }
                            else
                            {
                                sValue = "0";
                            }
                        }
                        catch(System.Exception e)
                        {
                            System.Console.WriteLine("IND560 FormatLocalVariable 99dp0108 " + e.Message);
                        }

                        break;
                    case 112:
                        // For 99DP04, the third value, read locally from "99DP0108", decides the
                        // result. If it is "0", the DP0108 field is returned; anything else
                        // returns the DP0104 field.
                        if(cValues[2] == "0")
                        {
                            sValue = cValues[1];
                        }
                        else
                        {
                            sValue = cValues[0];
                        }
                        break;
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                        sValue = "0";
                        try
                        {
                            // An empty reply returns at once, keeping the preset "0".
                            if(cValues[0] == "" || (cValues[0]).Length <= 0)
                            {
                              return;
                            }

                            // Drops the first two "^"-separated fields and returns the third,
                            // which must be followed by a "^". For example, "a^b^c^d" becomes
                            // "c^d" and then "c". For "a^b^c", the last IndexOf returns -1, so
                            // Substring(0,-1) throws, the catch logs it and sValue stays "0".
                            for(int dpCh = 0; dpCh < 2; dpCh++)
                            {
                                int iDelimPos = cValues[0].IndexOf("^",0);
                                cValues[0] = cValues[0].Remove(0, iDelimPos+1);
                            }

                            int iDelim2Pos = cValues[0].IndexOf("^",0);
                            sValue = cValues[0].Substring(0,iDelim2Pos);
                        }
                        catch(System.Exception e)
                        {
                            System.Console.WriteLine("IND560 FormatLocalVariable 99KH0101 " + e.Message);
                        }

                        break;
                    // The IDs from 99AX02 through 99CS0104 each pass their single field through
                    // unchanged.
                    case 117:
                        sValue = cValues[0];
                        break;
                    case 118:
                    case 119:
                    case 120:
                        sValue = cValues[0];
                        break;
                    case 121:
                        sValue = cValues[0];
                        break;
                    case 122:
                        sValue = cValues[0];
                        break;

                }
                }
            }
            catch(System.Exception e)
            {
                // This catches anything an inner handler did not. It logs the message, and sValue
                // keeps what was assigned before the failure, which is "" unless a formatting case
                // had already set it.
                System.Console.WriteLine("IND560 FormatLocalVariable " + e.Message);
            }
        }

    }
}
