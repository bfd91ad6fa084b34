namespace Blade
{
public partial class InSiteTerminal
{
	/// <summary>
	/// Stores one terminal setting, then derives and stores dependent settings. Returns false when
	/// the ID has no record, the value fails validation, or any step throws; returns true
	/// otherwise, including for the read-only 97 group.
	/// </summary>
	public bool SetVariable(string sVariableID, string sValue)
	{
		try
		{
			double dTemp;
			double dBackup;
			string sOldSerial = "";

			sVariableID = sVariableID.ToUpper();
			int iIndex;
			// IDs shorter than two characters throw here and end in the outer catch, so the call
			// returns false.
			string sGroup = sVariableID.Substring(0, 2);
			if (sGroup == "90")
			{
				return SetCurrentTableValue(sVariableID, sValue);
			}
			else if (sGroup == "97")
			{
				System.Console.WriteLine("97 group cannot be written or updated");
				return true;
			}
			int iRecord = GetVariableRecord(sVariableID);
			if (iRecord < 0)
			{
				return false;
			}

			if (!ValidateData("", sVariableID, sValue))
				return false;

			// The previous value must be read before UpdateValue overwrites it, so the old and new
			// values can both be used below.
			if (sVariableID == "CS0102" || sVariableID == "CS0202" || sVariableID == "CS0302" || sVariableID == "CS0402")
			{
				sOldSerial = GetCurrentValue(sVariableID, true);
			}

			// The value passed through CheckForWeightValue is what gets stored for the ID itself.
			// The derived entries below still use the raw sValue.
			string sCheckVal = CheckForWeightValue(sVariableID, sValue, iRecord);

			UpdateValue(sVariableID, sCheckVal, true);

			// The derived IDs and values are gathered here and written in one loop. iSuppCount
			// limits how many slots are used, so a branch may fill one more ID slot than it
			// writes, as the 99TS cases do.
			string[] sSuppIDs   = new string[10];
			string[] sSuppVals  = new string[10];
			int iSuppCount = 0;
			string sProductCode;
			if (sVariableID == "CS0102" || sVariableID == "CS0202" || sVariableID == "CS0302" || sVariableID == "CS0402")
			{
				if (sOldSerial != sValue)
				{
					// The value of the CS..02 setting is used in RP0<value>08 IDs. The entry for
					// the old value is cleared to 0 and the one for the new value is set to 1.
					// When the value does not change, nothing is written.
					iSuppCount = 2;
					sSuppIDs[0] = "RP0" + sOldSerial + "08";
					sSuppVals[0] = "0";
					sSuppIDs[1] = "RP0" + sValue + "08";
					sSuppVals[1] = "1";
				}

				for (iIndex = 0; iIndex < iSuppCount; iIndex++)
				{
					UpdateValue(sSuppIDs[iIndex], sSuppVals[iIndex], true);
				}
			}
			else if (sVariableID.Substring(0, 2) == "99")
			{
				switch (sVariableID.ToUpper())
				{
					case "99APPROVAL":
						iSuppCount = 2;
						sSuppIDs[0] = "xs0101";
						sSuppIDs[1] = "xs0102";
						if (sValue == "4")
						{
							sSuppVals[0] = "0";
							sSuppVals[1] = "0";
						}
						else
						{
							sSuppVals[0] = sValue;
							sSuppVals[1] = "1";
						}
						break;
					case "99TS0103":
					case "99TS0203":
					case "99TS0303":
					case "99TS0403":
					case "99TS0503":
						// Characters 4-5 of the ID are the two-digit index, for example 99TS0203
						// gives 02. The ts..01 ID is built only so its stored value can be copied
						// into ts..03 when the new value is not 0.
						sSuppVals[0] = sVariableID.Substring(4, 2);
						iSuppCount = 1;
						sSuppIDs[0] = "ts" + sSuppVals[0] + "03";
						sSuppIDs[1] = "ts" + sSuppVals[0] + "01";
						if (sValue == "0")
						{
							sSuppVals[0] = "0";
						}
						else
						{
							sSuppVals[0] = GetCurrentValue(sSuppIDs[1], true);
						}
						break;
					case "99ZR0105":
					case "99ZR0205":
					case "99ZR0305":
					case "99ZR0405":
					case "99ZR0505":
						try
						{
							sSuppVals[0] = sVariableID.Substring(4, 2);
							iSuppCount = 1;
							sSuppIDs[0] = "zr" + sSuppVals[0] + "05";
							// The input is multiplied by ten before it is stored, for example 1.5
							// becomes 15. If it cannot be parsed, 20 is stored, which is ten times
							// the default of 2 named in the message.
							dTemp = System.Convert.ToDouble(sValue);
							dBackup = dTemp*10;
							sSuppVals[0] = dBackup.ToString();
						}
						catch (System.Exception)
						{
							System.Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
							sSuppVals[0] = "20";
						}
						break;
					case "99XS35":
						iSuppCount = 1;
						sSuppIDs[0] = "xs0135";
						sSuppVals[0]= sValue;
						break;
					case "99NA14":	// Net autozero
					case "99NA15":
					case "99NA16":
					case "99NA17":
					case "99NA18":
					case "99NA19":
						string sNum = sVariableID.Substring(4, 2);
						iSuppCount = 2;
						sSuppIDs[0] = "na01" +  sNum;
						// The paired ID is the first one plus 6, for example 99NA14 gives na0114
						// and na0120. Any value other than 0-3 leaves both values null.
						int iTemp = System.Convert.ToInt32(sNum, 10) + 6;
						sSuppIDs[1] = "na01" + iTemp.ToString("d2");
						if (sValue == "0")
						{
							// none 
							sSuppVals[0] = "0 0 0 0 0 0";
							sSuppVals[1] = "0 0 0 0 0 0";
						}
						else if (sValue == "1")
						{
							// zero only
							sSuppVals[0] = "1 1 1 1 1 1";
							sSuppVals[1] = "0 0 0 0 0 0";
						}
						else if (sValue == "2")
						{
							// full only
							sSuppVals[0] = "0 0 0 0 0 0";
							sSuppVals[1] = "1 1 1 1 1 1";
						}
						else if (sValue == "3")
						{
							// both
							sSuppVals[0] = "1 1 1 1 1 1";
							sSuppVals[1] = "1 1 1 1 1 1";
						}
						break;
					case "9916XA":	// Advanced autozero
						iSuppCount = 4;
						sSuppIDs[0] = "xa0101";
						sSuppIDs[1] = "xa0102";
						sSuppIDs[2] = "xa0111";
						sSuppIDs[3] = "xa0116";
						// Each option writes a fixed set of three xa values. xa0116 receives the
						// option number itself, so option 0 writes 0.
						if (sValue == "0")
						{
							sSuppVals[0] = "1";
							sSuppVals[1] = "2";
							sSuppVals[2] = "3";
							sSuppVals[3] = "0";
						}
						else if (sValue == "1")
						{
							sSuppVals[0] = "1";
							sSuppVals[1] = "1";
							sSuppVals[2] = "2";
							sSuppVals[3] = sValue;
						}
						else if (sValue == "2")
						{
							sSuppVals[0] = "1";
							sSuppVals[1] = "1";
							sSuppVals[2] = "1";
							sSuppVals[3] = sValue;
						}
						else if (sValue == "3")
						{
							sSuppVals[0] = "2";
							sSuppVals[1] = "1";
							sSuppVals[2] = "0";
							sSuppVals[3] = sValue;
						}
						break;
					case "9901AZ":
					case "9902AZ":
					case "9903AZ":
					case "9904AZ":
					case "9905AZ":
						// For the AZ, RF and ZR groups the index is at characters 2-3, because the
						// suffix letters follow the number, for example 9903AZ gives 03.
						sSuppVals[0] = sVariableID.Substring(2, 2);
						iSuppCount = 2;
						sSuppIDs[0] = "zr" + sSuppVals[0] + "08";
						sSuppIDs[1] = "zr" + sSuppVals[0] + "09";
						if (sValue == "0")
						{
							sSuppVals[0] = "0";
							sSuppVals[1] = "0";
						}
						else if (sValue == "1")
						{
							sSuppVals[0] = "1";
							sSuppVals[1] = "0";
						}
						else if (sValue == "2")
						{
							sSuppVals[0] = "1";
							sSuppVals[1] = "1";
						}
						break;
					case "9901RF":
					case "9902RF":
					case "9903RF":
					case "9904RF":
					case "9905RF":
						sSuppVals[0] = sVariableID.Substring(2, 2);
						iSuppCount = 2;
						sSuppIDs[0] = "cm" + sSuppVals[0] + "30";
						sSuppIDs[1] = "cm" + sSuppVals[0] + "29";
						if (sValue == "0")
						{
							sSuppVals[0] = "0";
							sSuppVals[1] = "0";
						}
						else if (sValue == "2")
						{
							sSuppVals[0] = "1";
							sSuppVals[1] = "0";
						}
						else if (sValue == "1")
						{
							// Option 1 writes only cm..30. cm..29 keeps its current value.
							iSuppCount = 1;
							sSuppVals[0] = "1";
						}
						break;
					case "99DC01":
					case "99DC02":
					case "99DC03":
					case "99DC04":
					case "99DC05":
					case "99DC06":
					case "99DC07":
					case "99DC08":
					case "99DC09":
					case "99DC10":
					case "99DC11":
					case "99DC12":
					case "99DC13":
					case "99DC14":
					case "99DC15":
					case "99DC16":
					case "99DC17":
					case "99DC18":
					case "99DC19":
					case "99DC20":
						// This table maps each option 0-8 to a fixed dc..01/dc..02 pair. An
						// unlisted option leaves the values null while iSuppCount stays 2.
						sSuppVals[0] = sVariableID.Substring(4, 2);
						iSuppCount = 2;
						sSuppIDs[0] = "dc" + sSuppVals[0] + "01";
						sSuppIDs[1] = "dc" + sSuppVals[0] + "02";
						if (sValue == "0")
						{
							sSuppVals[0] = "0";
							sSuppVals[1] = "3";
						}
						else if (sValue == "1")
						{
							sSuppVals[0] = "6";
							sSuppVals[1] = "0";
						}
						else if (sValue == "2")
						{
							sSuppVals[0] = "7";
							sSuppVals[1] = "0";
						}
						else if (sValue == "3")
						{
							sSuppVals[0] = "0";
							sSuppVals[1] = "1";
						}
						else if (sValue == "4")
						{
							sSuppVals[0] = "5";
							sSuppVals[1] = "0";
						}
						else if (sValue == "5")
						{
							sSuppVals[0] = "8";
							sSuppVals[1] = "0";
						}
						else if (sValue == "6")
						{
							sSuppVals[0] = "0";
							sSuppVals[1] = "2";
						}
						else if (sValue == "7")
						{
							sSuppVals[0] = "30";
							sSuppVals[1] = "0";
						}
						else if (sValue == "8")
						{
							sSuppVals[0] = "0";
							sSuppVals[1] = "5";
						}
						break;
					case "99CE0105":
					case "99CE0205":
					case "99CE0305":
					case "99CE0405":
					case "99CE0505":
						sSuppVals[0] = sVariableID.Substring(4, 2);
						// The stored CE..04 value decides which CE field receives the first
						// space-separated token of the input. sOldSerial is reused here only as a
						// scratch variable.
						sOldSerial = GetCurrentValue("CE" + sSuppVals[0] + "04", true);
						iIndex = sValue.IndexOf(" ", 0);
						if (iIndex < 0)
						{
							sSuppVals[1] = sValue;
						}
						else
						{
							sSuppVals[1] = sValue.Substring(0, iIndex);
						}

						// For values other than 1, 2 or 3, iSuppCount stays 0 and nothing extra is
						// written.
						switch (sOldSerial)
						{
							case "1":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "05";
								sSuppVals[0] = sSuppVals[1];
								break;
							case "2":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "05";
								sSuppVals[0] = sSuppVals[1];
								break;
							case "3":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "05";
								sSuppVals[0] = sSuppVals[1];
								break;
							default:
								break;
						}
						break;
					case "99CE0106":
					case "99CE0206":
					case "99CE0306":
					case "99CE0406":
					case "99CE0506":
						sSuppVals[0] = sVariableID.Substring(4, 2);
						sOldSerial = GetCurrentValue("CE" + sSuppVals[0] + "04", true);
						iIndex = sValue.IndexOf(" ", 0);
						if (iIndex < 0)
						{
							sSuppVals[1] = sValue;
						}
						else
						{
							sSuppVals[1] = sValue.Substring(0, iIndex);
						}

						// Under mode 2 the value goes to CE..07, and under mode 3 it goes to
						// CE..06. Mode 1 writes nothing.
						switch (sOldSerial)
						{
							case "1":
								iSuppCount = 0;
								break;
							case "2":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "07";
								sSuppVals[0] = sSuppVals[1];
								break;
							case "3":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "06";
								sSuppVals[0] = sSuppVals[1];
								break;
							default:
								break;
						}
						break;
					case "99CE0107":
					case "99CE0207":
					case "99CE0307":
					case "99CE0407":
					case "99CE0507":
						sSuppVals[0] = sVariableID.Substring(4, 2);
						sOldSerial = GetCurrentValue("CE" + sSuppVals[0] + "04", true);
						iIndex = sValue.IndexOf(" ", 0);
						if (iIndex < 0)
						{
							sSuppVals[1] = sValue;
						}
						else
						{
							sSuppVals[1] = sValue.Substring(0, iIndex);
						}

						switch (sOldSerial)
						{
							case "1":
							case "2":
								iSuppCount = 0;
								break;
							case "3":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "07";
								sSuppVals[0] = sSuppVals[1];
								break;
							default:
								break;
						}
						break;
					case "99CE0108":
					case "99CE0208":
					case "99CE0308":
					case "99CE0408":
					case "99CE0508":
						sSuppVals[0] = sVariableID.Substring(4, 2);
						sOldSerial = GetCurrentValue("CE" + sSuppVals[0] + "04", true);
						iIndex = sValue.IndexOf(" ", 0);
						if (iIndex < 0)
						{
							sSuppVals[1] = sValue;
						}
						else
						{
							sSuppVals[1] = sValue.Substring(0, iIndex);
						}

						switch (sOldSerial)
						{
							case "1":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "08";
								sSuppVals[0] = sSuppVals[1];
								break;
							case "2":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "08";
								sSuppVals[0] = sSuppVals[1];
								break;
							case "3":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "08";
								sSuppVals[0] = sSuppVals[1];
								break;
							default:
								break;
						}
						break;
					case "99CE0109":
					case "99CE0209":
					case "99CE0309":
					case "99CE0409":
					case "99CE0509":
						sSuppVals[0] = sVariableID.Substring(4, 2);
						sOldSerial = GetCurrentValue("CE" + sSuppVals[0] + "04", true);
						iIndex = sValue.IndexOf(" ", 0);
						if (iIndex < 0)
						{
							sSuppVals[1] = sValue;
						}
						else
						{
							sSuppVals[1] = sValue.Substring(0, iIndex);
						}

						// Under mode 2 the value goes to CE..10, and under mode 3 it goes to
						// CE..09.
						switch (sOldSerial)
						{
							case "1":
								iSuppCount = 0;
								break;
							case "2":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "10";
								sSuppVals[0] = sSuppVals[1];
								break;
							case "3":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "09";
								sSuppVals[0] = sSuppVals[1];
								break;
							default:
								break;
						}
						break;
					case "99CE0110":
					case "99CE0210":
					case "99CE0310":
					case "99CE0410":
					case "99CE0510":
						sSuppVals[0] = sVariableID.Substring(4, 2);
						sOldSerial = GetCurrentValue("CE" + sSuppVals[0] + "04", true);
						iIndex = sValue.IndexOf(" ", 0);
						if (iIndex < 0)
						{
							sSuppVals[1] = sValue;
						}
						else
						{
							sSuppVals[1] = sValue.Substring(0, iIndex);
						}

						switch (sOldSerial)
						{
							case "1":
							case "2":
								iSuppCount = 0;
								break;
							case "3":
								iSuppCount = 1;
								sSuppIDs[0] = "CE" + sSuppVals[0] + "10";
								sSuppVals[0] = sSuppVals[1];
								break;
							default:
								break;
						}
						break;
					case "9901ZR":
					case "9902ZR":
					case "9903ZR":
					case "9904ZR":
					case "9905ZR":
						sSuppVals[0] = sVariableID.Substring(2, 2);
						sSuppIDs[0] = "ZR" + sSuppVals[0] + "01";
						sSuppIDs[1] = "ZR" + sSuppVals[0] + "02";
						// Only option 0 clears ZR..01 and ZR..02. Other options write nothing
						// extra.
						if (sValue == "0")
						{
							iSuppCount = 2;
							sSuppVals[0] = "0";
							sSuppVals[1] = "0";
						}
						else
						{
							iSuppCount = 0;
						}
						break;
					case "99CE0127":
					case "99CE0227":
					case "99CE0327":
					case "99CE0427":
					case "99CE0527":
						try
						{
							sSuppVals[0] = sVariableID.Substring(4, 2);
							iSuppCount = 1;
							sSuppIDs[0] = "ce" + sSuppVals[0] + "27";
							dTemp = System.Convert.ToDouble(sValue);
							dBackup = dTemp*10;
							sSuppVals[0] = dBackup.ToString();
						}
						catch (System.Exception)
						{
							System.Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
							sSuppVals[0] = "5";
						}
						break;
					case "99CE0126":
						try
						{
							sSuppVals[0] = sVariableID.Substring(4, 2);
							iSuppCount = 1;
							sSuppIDs[0] = "ce" + sSuppVals[0] + "26";
							dTemp = System.Convert.ToDouble(sValue);
							dBackup = dTemp*10;
							sSuppVals[0] = dBackup.ToString();
						}
						catch (System.Exception)
						{
							System.Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
							sSuppVals[0] = "5";
						}
						break;
					case "99CE0138":
					case "99CE0238":
					case "99CE0338":
					case "99CE0438":
					case "99CE0538":
						sSuppVals[0] = sVariableID.Substring(4, 2);
						iSuppCount = 1;
						sSuppIDs[0] = "ce" + sSuppVals[0] + "38";
						// Each input character is expanded into bytes, each followed by a space,
						// and the list is padded with "0 " up to 14 characters. The loop runs over
						// the trimmed length but indexes the untrimmed string.
						int j = sValue.Trim().Length;
						byte[] tBuf = new byte[57];
						int k = 0;
						for (iIndex = 0; iIndex < j; iIndex++)
						{
							byte [] buff = GetABytesFromChar(sValue[iIndex]);
							for (int l = 0; l < buff.Length; l++)
							{
								tBuf[k++] = buff[l];
							}
							tBuf[k++] = 32;
						}
						// Pad up to 14 characters with '0'
						int i1;
						for (i1 = iIndex; i1 < 14; i1++)
						{
							tBuf[k++] = 48;	// 0
							tBuf[k++] = 32;
						}
						// The last byte is always a space, so dropping it leaves a list separated
						// by single spaces.
						k--; // Drop the trailing space.
						sSuppVals[0] = InSiteEncoding.GetString(tBuf, 0, k);
						break;
					case "99CS0104":
						iSuppCount = 2;
						sSuppIDs[0] = "cs0104";
						sSuppVals[0] = sValue;
						sSuppIDs[1] = "cs0120";
						string sTemp = GetCurrentValue("ce0111", true);
						// cs0120 is 0 only when both cs0104 and ce0111 are 0. The 99SU0111 case
						// below applies the same rule from the other side.
						if (sValue == "0" && sTemp == "0")
						{
							sSuppVals[1] = "0";
						}
						else
						{
							sSuppVals[1] = "1";
						}
						break;
					case "99CE0142":
					case "99CE0242":
					case "99CE0342":
					case "99CE0442":
					case "99CE0542":
						iSuppCount = 2;
						sSuppVals[0] = sVariableID.Substring(4, 2);
						sSuppIDs[0] = "CE" + sSuppVals[0] + "42";
						sSuppIDs[1] = "CE" + sSuppVals[0] + "43";
						if (sValue == "0")
						{
							sSuppVals[0] = "22.5";
						}
						else
						{
							sSuppVals[0] = "45";
						}
						sSuppVals[1] = "4";
						break;
					case "99CE0144":
					case "99CE0244":
					case "99CE0344":
					case "99CE0444":
					case "99CE0544":
						iSuppCount = 1;
						string sScale = sVariableID.Substring(4, 2);
						sSuppIDs[0] = "CE" + sScale + "44";
						sSuppVals[0] = sValue;
						// When the new value equals the stored one numerically, the method returns
						// before anything is written and before the calibration table is rebuilt.
						sTemp = GetCurrentValue(sSuppIDs[0], true);
						try
						{
							double d1 = System.Convert.ToDouble(sValue);
							double d2 = System.Convert.ToDouble(sTemp);
							if (d1 == d2)
							{
								return true;
							}
						}
						catch (System.Exception e)
						{
							System.Console.WriteLine("IND560 SetVariable " + e.Message);
						}
						UpdateCalFreeTable(System.Convert.ToInt32(sScale), sValue);
						break;
					case "99DS13":
						iSuppCount = 1;
						sSuppIDs[0] = "DS0113";
						sSuppVals[0] = sValue;
						break;
					case "99DP0108":
					case "99DP0208":
					case "99DP0308":
					case "99DP0408":
					case "99DP0508":
						iSuppCount = 2;
						sSuppVals[0] = sVariableID.Substring(4, 2);
						sSuppIDs[0] = "DP" + sSuppVals[0] + "04";
						sSuppIDs[1] = "DP" + sSuppVals[0] + "08";
						// The replicated setting moves the nonzero weight into DP..04 or DP..08
						// and zeroes the other. It prefers the value already held in DP..04.
						sSuppVals[0] = GetCurrentValue(sSuppIDs[0], true);
						sSuppVals[1] = GetCurrentValue(sSuppIDs[1], true);
						string sUnits, sWeight;
						GetWeightAndUnit(sSuppVals[0], out sUnits, out sWeight);
						double d = System.Convert.ToDouble(sUnits);
						GetWeightAndUnit(sSuppVals[1], out sUnits, out sWeight);
						dBackup = System.Convert.ToDouble(sUnits);
						if (sValue == "0")
						{
							sSuppVals[0] = "0";
							if (d > 0)
							{
								sSuppVals[1] = d.ToString();
							}
							else
							{
								sSuppVals[1] = dBackup.ToString();
							}
						}
						else
						{
							sSuppVals[1] = "0";
							if (d > 0)
							{
								sSuppVals[0] = d.ToString();
							}
							else
							{
								sSuppVals[0] = dBackup.ToString();
							}
						}
						break;
					case "99DP04":
					{
						// This case writes nothing itself. It forwards the value to dp0108 or
						// dp0104 through a recursive call, and the recursive call's result is
						// ignored.
						string sReplicate = GetCurrentValue("99DP0108", true);
						if (sReplicate == "0")
						{
							SetVariable("dp0108", sValue);
						}
						else
						{
							SetVariable("dp0104", sValue);
						}   
					}
						break;
					case "99KH0101":
					case "99KH0102":
					case "99KH0103":
					case "99KH0104":
						iSuppCount = 1;
						sSuppIDs[0] = sVariableID.Substring(2, 6);

						if (sValue != "0")
						{
							// A nonzero option is used as a row index into m_dtAvailKeys. An index
							// outside the table throws and makes the method return false.
							iIndex = System.Convert.ToInt32(sValue);

							sSuppVals[0] = m_dtAvailKeys.Rows[iIndex]["Key_Text"].ToString();
						}
						else
							sSuppVals[0] = "";

						break;
					case "99AX02":
						iSuppCount = 1;
						sSuppIDs[0] = "AX0102";
						sSuppVals[0] = sValue;
						break;
					case "99RP01":
					case "99RP02":
					case "99RP03":
					{
						iSuppCount = 1;
						sProductCode = sVariableID.Substring(4, 2);
						sSuppIDs[0] = "rp" + sProductCode + "01";
						sSuppVals[0]= sValue;
					}
						break;
					case "99SU0111":
						iSuppCount = 2;
						sSuppIDs[0] = "ce0111";
						sSuppVals[0]= sValue;
						sSuppIDs[1] = "cs0120";
						string sTemp1 = GetCurrentValue("cs0104", true);
						if (sValue == "0" && sTemp1 == "0")
						{
							sSuppVals[1] = "0";
						}
						else
						{
							sSuppVals[1] = "1";
						}
						break;
				}

				// All derived values are stored before anything is sent, so the device sees the
				// same values as the local store.
				for (iIndex = 0; iIndex < iSuppCount; iIndex++)
				{
					UpdateValue(sSuppIDs[iIndex], sSuppVals[iIndex], true);
				}
				// The qc0149 write is sent after the other sends. In the 9916XA case, all xa
				// values are transmitted before it.
				if (TerminalConnected)
				{
					switch (sVariableID.ToUpper())
					{
						case "99CS0104":
						case "99SU0111":
						case "99XS35":
							SendDataToDevice("qc0149", "1");
							break;
						case "9916XA":
							for (iIndex = 0; iIndex < iSuppCount; iIndex++) 
							{
								SendDataToDevice(sSuppIDs[iIndex], sSuppVals[iIndex]);
							}
							SendDataToDevice("qc0149", "1");
							break;
					}
				}
			}
			else if (sVariableID.Substring(0, 2) == "98")
			{
				// For 98 IDs, characters 2-3 are the setpoint number and characters 4-5 are the
				// parameter, for example 9803AS gives setpoint 03 and AS.
				string sIPB    = sVariableID.Substring(4, 2);
				string sSP     = sVariableID.Substring(2, 2);
				switch (sIPB.ToUpper())
				{
					case "AS":	// Approaching
					{
						string sParam = "98" + sSP + "PY";
						string sTemp = GetCurrentValue(sParam, true);
						string sOutput;
						if (sTemp == "+")
						{
							sOutput = "e";
						}
						else
						{
							sOutput = "u";
						}
						sParam = "98"+ sSP + "IP";
						sTemp = GetCurrentValue(sParam, true);
						// The IP value must have the form a.b.c. Without two dots, Substring
						// throws and the method returns false.
						iIndex = sTemp.IndexOf(".");
						string sTArr = sTemp.Substring(0, iIndex);
						int i1 = System.Convert.ToInt32(sTArr);
						sTemp = sTemp.Substring(iIndex + 1);
						iIndex = sTemp.IndexOf(".");
						sTArr = sTemp.Substring(0, iIndex);
						int i2 = System.Convert.ToInt32(sTArr);
						sTemp = sTemp.Substring(iIndex + 1);
						sTArr = sTemp;
						int i3 = System.Convert.ToInt32(sTArr);

						// When the first part is 0, the output name is built from the second and
						// third parts, for example 0.1.3 gives di0103. Otherwise it is built from
						// the first and third parts, for example 2.1.3 gives ri0203.
						if (i1 == 0)
						{
							sTArr = "di" + i2.ToString("D2") + i3.ToString("D2");
						}
						else
						{
							sTArr = "ri" + i1.ToString("D2") + i3.ToString("D2");
						}
						
						sOutput = sOutput + " " + sTArr;
						string sTarget = "";
						if (ProductName == "IND780")
						{
							sParam = "98" + sSP + "SE";
							sTarget = GetCurrentValue(sParam, true);
							int iReplacer = System.Convert.ToInt32(sTarget);
							if (iReplacer > 0)
							{
								// For IND780, [xx] in the value is replaced by the two-digit SE
								// number.
								sTArr = sValue.Replace("[xx]", iReplacer.ToString("D2"));
							}
							else
							{
								sTArr = sValue;
							}
						}
						else
						{
							sTArr = sValue;
						}

						sOutput = sOutput + " " + sTArr;

						string sTSC = "";
						string sFixedResolution = "";
						if (ProductName == "IND780")
						{
							sTSC = "98" + sSP + "SC";
							if (sValue.IndexOf("[xx]") < 0)
							{
								sFixedResolution = "0";
							}
							else
							{
								sFixedResolution = sTarget;
							}
						}

						string sLL = "ll01" + sSP;

						if (ProductName == "IND780")
						{
							iSuppCount = 3;
						}
						else
						{
							iSuppCount = 2;
						}
						// A value of 0 clears the ll01 output and empties the IP entry. iSuppCount
						// is forced to 3, so that clear is written on every product.
						if (sTArr == "0")
						{
							sOutput = "";
							sTSC = "98" + sSP + "IP";
							sFixedResolution = "";
							iSuppCount = 3;
						}
						sSuppIDs[0] = sVariableID;
						sSuppVals[0] = sValue;
						sSuppIDs[1] = sLL;
						sSuppVals[1]= sOutput;
						sSuppIDs[2] = sTSC;
						sSuppVals[2] = sFixedResolution;
					}
						break;
					case "OA":		// Over approaching
					{
						string sOutput = "e";
						string sParam = "98" + sSP + "OP";
						string sTemp = GetCurrentValue(sParam, true);
						int iPos, i1, i2;
						iPos = sTemp.IndexOf(".");
						string sTArr = sTemp.Substring(0, iPos);
						i1 = System.Convert.ToInt32(sTArr);
						sTemp = sTemp.Substring(iPos + 1);
						iPos = sTemp.IndexOf(".");
						sTArr = sTemp.Substring(0, iPos);
						i2 = System.Convert.ToInt32(sTArr);
						sTemp = sTemp.Substring(iPos + 1);
						sTArr = sTemp;
						int i3 = System.Convert.ToInt32(sTArr);
						// Outputs above 4 are mapped back into 1-4, for example 6 becomes 2.
						if (i3 > 4)
						{
							i3 = i3-4;
						}

						if (i1 == 0)
						{
							sTArr = "di" + i2.ToString("D2") + i3.ToString("D2");
						}
						else
						{
							sTArr = "ri" + i1.ToString("D2") + i3.ToString("D2");
						}
						
						sOutput = sOutput + " " + sTArr;
						string sTarget = "";
						if (ProductName == "IND780")
						{
							sParam = "98" + sSP + "SE";
							sTarget = GetCurrentValue(sParam, true);
							int iReplacer = System.Convert.ToInt32(sTarget);
							if (iReplacer > 0)
							{
								sTArr = sValue.Replace("[xx]", iReplacer.ToString("D2"));
							}
							else
							{
								sTArr = sValue;
							}
						}
						else
						{
							sTArr = sValue;
						}

						sOutput = sOutput + " " + sTArr;
						string sTSC = "";
						string sFixedResolution = "";
						if (ProductName == "IND780")
						{
							sTSC = "98" + sSP + "SC";
							if (sValue.IndexOf("[xx]") < 0)
							{
								sFixedResolution = "0";
							}
							else
							{
								sFixedResolution = sTarget;
							}
						}

						string sLL = "ll01" + sSP;
						if (ProductName == "IND780")
						{
							iSuppCount = 3;
						}
						else
						{
							iSuppCount = 2;
						}
						if (sTArr == "0")
						{
							sOutput = "";
							sTSC = "98" + sSP + "OP";
							sFixedResolution = "";
							iSuppCount = 3;
						}
						sSuppIDs[0] = sVariableID;
						sSuppVals[0] = sValue;
						sSuppIDs[1] = sLL;
						sSuppVals[1]= sOutput;
						sSuppIDs[2] = sTSC;
						sSuppVals[2] = sFixedResolution;
					}
						break;
					default:
						iSuppCount = 1;
						sSuppIDs[0] = sVariableID;
						sSuppVals[0] = sValue;
						break;
				}

				for (iIndex = 0; iIndex < iSuppCount; iIndex++)
				{
					UpdateValue(sSuppIDs[iIndex], sSuppVals[iIndex], true);
				}
			}
		}
		catch (System.Exception e)
		{
			System.Console.WriteLine(e.Message);
			return false;
		}
		return true;
	}
}
}
