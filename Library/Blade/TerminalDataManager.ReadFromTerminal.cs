/*
 * Turns the "99"-prefixed setting IDs used by the form into the single value each one shows, by
 * reading one to four underlying terminal variables and combining them. FormatLocalVariable works
 * in three steps: a first switch picks the real variable IDs, a loop reads each one, and a second
 * switch on the same upper-cased command turns the readings into a code or text. A reading comes
 * from the live terminal through ReadFromTerminal when connected, and otherwise from the
 * DefaultValue column of m_dtFormType. ReadFromTerminal blocks by pumping Windows messages until
 * the shared m_bWaitForResponse flag is cleared.
 */
using System;
using System.Xml.XPath;
using System.Windows.Forms;

namespace Blade
{
public partial class TerminalDataManager
{	
	#region SET_DEFAULT_VALUE
	/// <summary>
	/// Sends a read request for one variable and blocks until a reply arrives, then returns the
	/// reply converted for that same variable ID.
	/// </summary>
	private void ReadFromTerminal(string sVariableID,out string sValue)
	{
		m_sTxVariableID = sVariableID;
		SendData(sVariableID,1);

		// Nothing in this loop clears m_bWaitForResponse, so it ends only when other code clears
		// the flag, for example code that runs while DoEvents pumps messages; if no reply ever
		// clears it, this call never returns.
		while(m_bWaitForResponse)
		{
			System.Windows.Forms.Application.DoEvents();	
		}

		// Reads m_sRxResponse only after the wait ends, so the value comes from the reply to this
		// request.
		sValue = ConvertTerminalDataToString(sVariableID, m_sRxResponse);
	}


	/// <summary>
	/// Fills sValue with the form value for a composite "99" ID; unknown IDs, a missing record or
	/// any exception leave it as "" (or whatever a case had set before the failure), because the
	/// outer catch discards all errors.
	/// </summary>
	private void FormatLocalVariable(string sVariableID,int iRecNo,out string sValue)
	{
		sValue = "";

		try
		{
			int iVariableCount =0;
			// Ten slots are allocated, but no case uses more than four; slots past iVariableCount
			// stay null.
			string[]	sVarID = new String [10];
			string[]	sValueID = new String [10];
			string		sKeyItems;
			string		sMulti;

			// Only the case labels use the upper-cased copy; the Substring calls below cut pieces
			// from the original sVariableID, so a lower-case ID yields lower-case pieces.
			string sCommand = sVariableID.ToUpper();

			switch (sCommand)
			{
					#region XS
				case "99APPROVAL": //99Approval 
					iVariableCount = 2;
					sVarID[0] = "xs0101";  //Min value
					sVarID[1]= "xs0102"; //Increment update value
					break;
					#endregion XS

				case "9901AZ":
				case "9902AZ":
				case "9903AZ":
				case "9904AZ":
				case "9905AZ":
					#region AZ
					//9901AZ ; 9902AZ ; 9903AZ ; 9904AZ ; 9905AZ
					sMulti =sVariableID.Substring(2,2);
					iVariableCount = 2;
					// Example: "9903AZ" gives sMulti "03", so the variables read are "zr0308" and
					// "zr0309".
					sVarID[0] = "zr" + sMulti +"08";
					sVarID[1]= "zr" + sMulti +"09";
					break;
					#endregion
				case "9901ZR":
				case "9902ZR":
				case "9903ZR":
				case "9904ZR":
				case "9905ZR":
					#region ZR
					//9901ZR ; 9902ZR ; 9903ZR ; 9904ZR ; 9905ZR
					iVariableCount = 2;
					// Unlike the AZ and CZ cases, these IDs are built with an upper-case prefix,
					// e.g. "9902ZR" reads "ZR0201" and "ZR0202".
					sVarID[0] = "ZR" + sVariableID.Substring(2,2) +"01";
					sVarID[1]= "ZR" + sVariableID.Substring(2,2) +"02";
					break;
					#endregion
				case "9901CZ":
				case "9902CZ":
				case "9903CZ":
				case "9904CZ":
				case "9905CZ":
					#region CZ
					//9901CZ ; 9902CZ ; 9903CZ ; 9904CZ ; 9905CZ
					sMulti =sVariableID.Substring(2,2);
					iVariableCount = 2;
					sVarID[0] = "zr" + sMulti +"10";
					sVarID[1]= "zr" + sMulti +"11";
					break;
					#endregion
				case "99TS0103":
				case "99TS0203":
				case "99TS0303":
				case "99TS0403":
				case "99TS0503":
					#region Tare Setting
					//Tare Setting
					//99TS0103 ; 99TS0203 ; 99TS0303 ; 99TS0403 ; 99TS0503
					iVariableCount = 1;
					// Takes characters 4-5, so "99TS0303" reads "ts0303".
					sVarID[0] = "ts" + sVariableID.Substring(4,2) + "03";
					break;
					#endregion
				case "9916XA":
					#region Accumulate Value
					//Accumulate Value
					//9916XA
					iVariableCount = 2;
					sVarID[0] = "xa0102";
					sVarID[1]= "xa0116";
					break;
					#endregion
				case "99DS13":
					#region Serial Output Mode
					//99DS13
					//Serial Output Mode
					iVariableCount = 1;
					sVarID[0] = "ds0113";
					break;
					#endregion
				case "99NA14":
				case "99NA15":
				case "99NA16":
				case "99NA17":
				case "99NA18":
				case "99NA19":
					#region Key Function
					//99NA14 - 99NA19 6 variables
					iVariableCount = 2;
					sKeyItems = sVariableID.Substring(4,2);
					sVarID[0] = "na01" + sKeyItems;
					// The second key variable is six numbers higher, e.g. "99NA15" reads "na0115"
					// and "na0121"; the ToString("d2") keeps two digits.
					int iKeyNumber = Convert.ToInt32(sKeyItems,10)+6;
					sVarID[1] = "na01" + iKeyNumber.ToString("d2");
					break;
					#endregion
				case "9901RF":
				case "9902RF":
				case "9903RF":
				case "9904RF":
				case "9905RF":
					#region Range Number Set Mode
					//9901RF; 9902RF; 9903RF; 9904RF; 9905RF
					iVariableCount = 2;
					sKeyItems = sVariableID.Substring(2,2);
					// Note the reversed order: "9902RF" reads "cm0230" first and "cm0229" second,
					// and the second switch relies on that order.
					sVarID[0] = "cm" + sKeyItems +"30";
					sVarID[1] = "cm" + sKeyItems +"29";
					break;
					#endregion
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
					#region Comparator Output
					//99DC01 -99DC20
					iVariableCount = 2;
					sKeyItems = sVariableID.Substring(4,2);
					// "99DC07" reads "dc0107" and "dc0207".
					sVarID[0] = "dc01" + sKeyItems;
					sVarID[1] = "dc02" + sKeyItems;
					break; 
					#endregion
				case "99AVSC":
					#region Over Code
					//Overcode must be read from digital terminal
					//Format is depended on the location, not read from Digital terminal
					iVariableCount = 1;
					// This ID starts with "99", so the loop below always takes it from the local
					// table, even while connected; the "" in slot 0 is overwritten by that read.
					sVarID[0] = "99AVSC";
					sValueID[0] = "";
					break;
					#endregion
				case "99CE0138":
				case "99CE0238":
				case "99CE0338":
				case "99CE0438":
				case "99CE0538":
					#region User defined CH
					//99CE0138-99CE0538
					sMulti = sVariableID.Substring(4,2);
					iVariableCount = 1;
					sVarID[0] = "ce" + sMulti + "38";
					break;
					#endregion
				case "99CE0105":
				case "99CE0205":
				case "99CE0305":
				case "99CE0405":
				case "99CE0505":
				case "99CE0106":
				case "99CE0206":
				case "99CE0306":
				case "99CE0406":
				case "99CE0506":
				case "99CE0107":
				case "99CE0207":
				case "99CE0307":
				case "99CE0407":
				case "99CE0507":
					#region Time Preset
					//99CE0105-99CE0505
					//99CE0106-99CE0506
					//99CE0107-99CE0507
					iVariableCount = 4;
					sKeyItems = sVariableID.Substring(4,2);
					// Every Time Preset ID in this group reads the same four variables for its
					// channel, e.g. "99CE0306" reads CE0304 to CE0307; slot 0 is the selector the
					// second switch uses.
					sVarID[0] = "CE" + sKeyItems + "04";
					sVarID[1] = "CE" + sKeyItems + "05";
					sVarID[2] = "CE" + sKeyItems + "06";
					sVarID[3] = "CE" + sKeyItems + "07";
					break;
					#endregion
				case "99CE0108":
				case "99CE0208":
				case "99CE0308":
				case "99CE0408":
				case "99CE0508":
				case "99CE0109":
				case "99CE0209":
				case "99CE0309":
				case "99CE0409":
				case "99CE0509":
				case "99CE0110":
				case "99CE0210":
				case "99CE0310":
				case "99CE0410":
				case "99CE0510":
					#region Time Preset
					//99CE0108-99CE0508
					//99CE0109-99CE0509
					//99CE0110-99CE0510
					iVariableCount = 4;
					sKeyItems = sVariableID.Substring(4,2);
					// Same as the group above, but the three candidate values come from CE..08 to
					// CE..10 instead of CE..05 to CE..07.
					sVarID[0] = "CE" + sKeyItems + "04";
					sVarID[1] = "CE" + sKeyItems + "08";
					sVarID[2] = "CE" + sKeyItems + "09";
					sVarID[3] = "CE" + sKeyItems + "10";
					break;
					#endregion
				case "99CE0142":
				case "99CE0242":
				case "99CE0342":
				case "99CE0442":
				case "99CE0542":
					#region Dead Load Setting
					//99CE0142-99CE0542
					iVariableCount = 2;
					//Set minimum value
					//Enable dead load setting
					sKeyItems = sVariableID.Substring(4,2);
					// "99CE0342" reads "CE0342" and "CE0343"; the second switch decides only from
					// the first.
					sVarID[0] = "CE" + sKeyItems + "42";
					sVarID[1] = "CE" + sKeyItems + "43";
					break;
					#endregion
				case "99CE0144":
				case "99CE0244":
				case "99CE0344":
				case "99CE0444":
				case "99CE0544":
					#region Dead Load Setting Value
					//99CE0144-99CE0544

					iVariableCount = 1;
					sKeyItems = sVariableID.Substring(4,2);
					sVarID[0] = "CE" + sKeyItems + "44";
					break;
					#endregion
				case "99DP0108":
				case "99DP0208":
				case "99DP0308":
				case "99DP0408":
				case "99DP0508":
					#region Auto Power OFF
					//99DP0108-99DP0508
					iVariableCount = 1;
					sVarID[0] = "DP" + sVariableID.Substring(4,2) + "08";
					
					break;
					#endregion
				
				case "99KH0101":
				case "99KH0102": 
				case "99KH0103":
				case "99KH0104":
					#region Display Color Setting
					//99KH0101
					//99KH0102
					//99KH0103
					//99KH0104
					iVariableCount =1;
					// Reads the variable named by the ID without its "99" prefix, e.g. "99KH0102"
					// reads "KH0102".
					sVarID[0] = sVariableID.Substring(2,6);
					break;
					#endregion

				// Returns the default value for the ID unchanged and skips the read loop and the
				// second switch entirely.
				case "99TRUN": 
					#region Trim_BO
					//99TRUN
					//The format is zero so no need to convert or manipulate value.
					sValue = GetDefaultValue(sVariableID,0);
					return ;
					#endregion

			}

			// Fills sValueID in the same order as sVarID, which the second switch relies on.
			for (int iVariableCounter =0; iVariableCounter< iVariableCount ;iVariableCounter++)
			{
				// Only real terminal variables are read from the device; IDs beginning with "99"
				// are always looked up locally.
				if(m_bConnectedToTerminal && sVarID[iVariableCounter].Substring(0,2)!= "99")
				{
					string tempValue="";
					ReadFromTerminal(sVarID[iVariableCounter] ,out tempValue);
					sValueID[iVariableCounter] = tempValue;
				}
				else
				{
					int i = GetVariableRecord(sVarID[iVariableCounter]);
					// A variable missing from the table aborts the whole conversion before the
					// second switch, so sValue stays "" even if earlier variables were read.
					if (i<0)
					{
						return;
					}
					sValueID[iVariableCounter] = m_dtFormType.Rows[i]["DefaultValue"].ToString();
				}
			}


			// IDs with no case here, and value combinations that no branch covers, leave sValue at
			// "".
			switch (sCommand)
			{
					#region XS
				case "99APPROVAL": //99Approval 
					// When xs0102 reads "0" the fixed code "4" is returned; otherwise the xs0101
					// value passes through as is.
					if (sValueID[1]=="0")
					{
						sValue = "4";
					}
					else
					{
						sValue = sValueID[0]; 
					}
					break;
					#endregion

				// Two on/off flags collapse into one code: 0/0 gives "0", 1/0 gives "1", 1/1 gives
				// "2"; 0/1 matches no branch and leaves "".
				case "9901AZ":
				case "9902AZ":
				case "9903AZ":
				case "9904AZ":
				case "9905AZ":
					#region AZ 
					//9901AZ ; 9902AZ ; 9903AZ ; 9904AZ ; 9905AZ
					if (sValueID[0] == "0" && sValueID[1] == "0")
					{
						sValue = "0";
					}
					else if (sValueID[0] == "1" && sValueID[1] == "1")
					{
						sValue = "2";
					}
					else if (sValueID[0] == "1" && sValueID[1] == "0")
					{
						sValue = "1";
					}
					break;
					#endregion
				case "9901CZ":
				case "9902CZ":
				case "9903CZ":
				case "9904CZ":
				case "9905CZ":
					#region CZ 
					//9901CZ ; 9902CZ ; 9903CZ ; 9904CZ ; 9905CZ
					if (sValueID[0] == "0" && sValueID[1] == "0")
					{
						sValue = "0";
					}
					else if (sValueID[0] == "1" && sValueID[1] == "1")
					{
						sValue = "2";
					}
					else if (sValueID[0] == "1" && sValueID[1] == "0")
					{
						sValue = "1";
					}
					break;
					#endregion
				// Any non-zero reading in either variable gives "1"; only 0/0 gives "0".
				case "9901ZR":
				case "9902ZR":
				case "9903ZR":
				case "9904ZR":
				case "9905ZR":
					#region ZR
					//9901ZR ; 9902ZR ; 9903ZR ; 9904ZR ; 9905ZR
					if (sValueID[0] != "0" || sValueID[1] != "0")
					{
						sValue = "1";
					}
					else
					{
						sValue = "0";
					}
					break;
					#endregion
				// Any reading other than exactly "0", including a multi-digit one, gives "1".
				case "99TS0103":
				case "99TS0203":
				case "99TS0303":
				case "99TS0403":
				case "99TS0503":
					#region Tare Setting
					//Tare Setting
					//99TS0103 ; 99TS0203 ; 99TS0303 ; 99TS0403 ; 99TS0503
					if ( sValueID[0] == "0")
					{
						sValue = "0";
					}
					else
					{
						sValue = "1";
					}
					break;
					#endregion
				// The xa0116 value is returned only when xa0102 reads "1"; any other flag gives
				// "0".
				case "9916XA":
					#region Accumulate Value
					//Accumulate Value
					//9916XA
					if (sValueID[0] == "1")
					{
						sValue = sValueID[1];
					}
					else
					{
						sValue = "0";
					}
					break;
					#endregion
				// A reading of "1" is shown as "0"; every other reading passes through unchanged.
				case "99DS13":
					#region Serial Output Mode
					//99DS13
					//Serial Output Mode
					if (sValueID[0] == "1")
					{
						sValue = "0";
					}
					else
					{
						sValue = sValueID[0];
						//continuous or single
					}
					break;
					#endregion
				// The key variables hold six space-separated numbers; both all-zero gives "0",
				// only the second set gives "2", only the first set gives "1", both set gives "3".
				case "99NA14":
				case "99NA15":
				case "99NA16":
				case "99NA17":
				case "99NA18":
				case "99NA19":
					#region Key Function
					//99NA14 - 99NA19 6 variables
					if (sValueID[0]== "0 0 0 0 0 0")
					{
						//Not Enabled 
						if ( sValueID[1]== "0 0 0 0 0 0")
						{
							//Still Not Enabled
							sValue = "0";
						}
						else
						{
							//Hold
							sValue = "2";
						}
					}
					else
					{
						if (sValueID[1] == "0 0 0 0 0 0")
						{
							//Tare (clear W format also clears , 0 and target)
							sValue = "1";
						}
						else
						{
							//Point selection
							sValue = "3";
						}
					}
					break;
					#endregion
				// Checked in order: cm..30 equal to "0" gives "0" regardless of cm..29; otherwise
				// cm..29 equal to "0" gives "2", else "1".
				case "9901RF":
				case "9902RF":
				case "9903RF":
				case "9904RF":
				case "9905RF":
					#region Range Number Set Mode
					//9901RF; 9902RF; 9903RF; 9904RF; 9905RF
					if (sValueID[0]=="0")
					{
						sValue = "0";
					}
					else if (sValueID[1] == "0")
					{
						sValue = "2";
					}
					else
					{
						sValue = "1";
					}
					break;
					#endregion
				// Only one of the two readings may be non-zero; dc01 = 0 maps dc02 values 1-4 to
				// 5, 10, 0, 7 (and 0 to 0), dc02 = 0 maps dc01 values 1-4 to 6, 4, 2, 3. Example:
				// dc01 "3" with dc02 "0" gives "2"; both non-zero leaves "".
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
					#region Comparator Output
					//99DC01 -99DC20
					if (sValueID[0] == "0")
					{
						if ( sValueID[1] == "1")
						{
							sValue ="5";
						}
						else if ( sValueID[1] == "2")
						{
							sValue = "10";
						}
						else if ( sValueID[1] == "3")
						{
							sValue = "0";
						}
						else if ( sValueID[1] == "4")
						{
							sValue = "7";
						}
						else if ( sValueID[1] == "0")
						{
							sValue = "0";
						}
					}
					else if (sValueID[1] == "0")
					{
						if (sValueID[0] == "1")
						{
							sValue = "6";
						}
						else if ( sValueID[0] == "2")
						{
							sValue = "4";
						}
						else if ( sValueID[0] == "3")
						{
							sValue = "2";
						}
						else if ( sValueID[0] == "4")
						{
							sValue = "3";
						}
					}
					break; 
					#endregion
				case "99AVSC":
					#region Over Code
					//Overcode must be read from digital terminal
					//Format is depended on the location, not read from Digital terminal
					sValue = sValueID[0]; 
					break;
					#endregion
				case "99CE0138":
				case "99CE0238":
				case "99CE0338":
				case "99CE0438":
				case "99CE0538":
					#region User defined CH
					//99CE0138-99CE0538
					string sUser = sValueID[0];
					// Decodes space-separated decimal character codes into text, stopping at the
					// first 0; e.g. "65 66 0" becomes "AB". An empty group, as from two spaces in
					// a row, makes Convert.ToInt32 throw and the outer catch leaves "".
					int iUserLength = sUser.Length;

					// Each character needs at least one digit, so length + 1 slots always hold
					// every decoded character plus the terminator.
					char[] sUserTemp = new char[iUserLength+1];
					int iTempLocation = 0;
					int iTempValue =0;
					int iUserTemp = 0;
					int iUserLength2 = 0;

					for (int iIndex =0; iIndex< iUserLength; iIndex ++)
					{
						// The last index also closes a group; the extra increment includes that
						// final character, which the else branch would otherwise count.
						if (sUser[iIndex]==' ' ||iIndex == (iUserLength-1) )
						{
							if (iIndex == (iUserLength-1) )
							{
								iUserLength2++;
							}
							iTempValue = Convert.ToInt32(sUser.Substring(iUserTemp,iUserLength2));
							// A code of 0 ends the text, so any codes after it are ignored.
							if (iTempValue == 0)
							{
								break; 
							}
							sUserTemp[iTempLocation++] =(char) iTempValue;
							iUserTemp = iIndex +1;
							iUserLength2 =0;
						}
						else
						{
							iUserLength2++;
						}
					}
					sUserTemp[iTempLocation] = '\0';
					// The string is built from the first iTempLocation characters only, so the
					// '\0' written above is not part of the result.
					sValue = new string(sUserTemp, 0, iTempLocation);
					break;

					#endregion
				// CE..04 selects which reading to show: "3" or "5" take slot 1, "2" or "4" take
				// slot 2, "1" takes slot 3; any other selector leaves "".
				case "99CE0105":
				case "99CE0205":
				case "99CE0305":
				case "99CE0405":
				case "99CE0505": 
					#region Time Preset
					//99CE0105
					//99CE0205
					//99CE0305
					//99CE0405
					//99CE0505
					switch (sValueID[0])
					{
						case "3":
						case "5":
							sValue = sValueID[1];
							break;
						case "2":
						case "4":
							sValue = sValueID[2];
							break;
						case "1" :
							sValue = sValueID[3];
							break;
					}
					break;
					#endregion
				// Same selector shifted by one slot: "3"/"5" take slot 2, "2"/"4" take slot 3, and
				// "1" gives an empty value.
				case "99CE0106":
				case "99CE0206":
				case "99CE0306":
				case "99CE0406":
				case "99CE0506":
					#region Time Preset
					//99CE0106
					//99CE0206
					//99CE0306
					//99CE0406
					//99CE0506
					switch (sValueID[0])
					{
						case "3":
						case "5":
							sValue = sValueID[2];
							break;
						case "2":
						case "4":
							sValue = sValueID[3];
							break;
						case "1" :
							sValue = "";
							break;
					}
					break;
					#endregion
				// Only selectors "3" or "5" have a value here (slot 3); "1", "2" and "4" give an
				// empty value.
				case "99CE0107":
				case "99CE0207":
				case "99CE0307":
				case "99CE0407":
				case "99CE0507":
					#region Time Preset
					//99CE0107
					//99CE0207
					//99CE0307
					//99CE0407
					//99CE0507
					switch (sValueID[0])
					{
						case "3":
						case "5":
							sValue = sValueID[3];
							break;
						case "2":
						case "4":
							sValue = "";
							break;
						case "1" :
							sValue = "";
							break;
					}
					break;
					#endregion
				// Same selector mapping as 99CE0105, applied to the CE..08 to CE..10 readings.
				case "99CE0108":
				case "99CE0208":
				case "99CE0308":
				case "99CE0408":
				case "99CE0508": 
					#region Time Preset
					//99CE0108
					//99CE0208
					//99CE0308
					//99CE0408
					//99CE0508
					switch (sValueID[0])
					{
						case "3":
						case "5":
							sValue = sValueID[1];
							break;
						case "2":
						case "4":
							sValue = sValueID[2];
							break;
						case "1" :
							sValue = sValueID[3];
							break;
					}
					break;
					#endregion
				// Same mapping as 99CE0106, applied to the CE..08 to CE..10 readings.
				case "99CE0109":
				case "99CE0209":
				case "99CE0309":
				case "99CE0409":
				case "99CE0509":
					#region Time Preset
					//99CE0109
					//99CE0209
					//99CE0309
					//99CE0409
					//99CE0509
					switch (sValueID[0])
					{
						case "3":
						case "5":
							sValue = sValueID[2];
							break;
						case "2":
						case "4":
							sValue = sValueID[3];
							break;
						case "1" :
							sValue = "";
							break;
					}
					break;
					#endregion
				// Same mapping as 99CE0107, applied to the CE..08 to CE..10 readings.
				case "99CE0110":
				case "99CE0210":
				case "99CE0310":
				case "99CE0410":
				case "99CE0510":
					#region Time Preset
					//99CE0110
					//99CE0210
					//99CE0310
					//99CE0410
					//99CE0510
					switch (sValueID[0])
					{
						case "3":
						case "5":
							sValue = sValueID[3];
							break;
						case "2":
						case "4":
							sValue = "";
							break;
						case "1" :
							sValue = "";
							break;
					}
					break;
					#endregion
				// The single CE..44 reading is returned as read.
				case "99CE0144":
				case "99CE0244":
				case "99CE0344":
				case "99CE0444":
				case "99CE0544":
					#region Dead Load Setting Value
					//99CE0144-99CE0544
					sValue = sValueID[0];
					break;
					#endregion
				case "99CE0142":
				case "99CE0242":
				case "99CE0342":
				case "99CE0442":
				case "99CE0542":
					#region Dead Load Setting
					//99CE0142-99CE0542
					sValue = "0";
					try
					{
						// Only a reading that parses to exactly 45 gives "1"; any other number
						// gives "0", and a non-numeric reading is logged and also leaves "0".
						double dValueID = Convert.ToDouble(sValueID[0]);
						if (dValueID == 45)
						{
							//No Empty Setting
							sValue = "1";
						}
						else
						{
							sValue = "0";
						}
					}
					catch(Exception ex)
					{
						System.Console.WriteLine("IND780 FormatLocalVariable 99CE0142 "+ex.Message);	
					}
					break;
					#endregion
				case "99DP0108":
				case "99DP0208":
				case "99DP0308":
				case "99DP0408":
				case "99DP0508":
					#region Auto Power OFF
					//99DP0108-99DP0508
					sValue = "0";
					try
					{
						//IND480 and IND781 are reversed
						double dValueID = Convert.ToDouble(sValueID[0]);
						// Inverts the reading: any non-zero number gives "0", zero gives "1"; a
						// non-numeric reading is logged and leaves "0".
						if (dValueID != 0)
						{
							sValue = "0";
						}
						else
						{
							sValue = "1";
						}
					}
					catch(Exception ex)
					{
						System.Console.WriteLine("IND780 FormatLocalVariable 99dp0108 "+ex.Message);	
					}
					break;
					#endregion

				case "99KH0101":
				case "99KH0102": 
				case "99KH0103":
				case "99KH0104":	
					#region Display Color Setting
					//99KH0101
					//99KH0102
					//99KH0103
					//99KH0104
					sValue = "0";
					try
					{
						// An empty reading returns early with "0".
						if (sValueID[0]== "" || sValueID[0].Length<=0)
						{
							//No data in the sValueID
							return ;
						}

						int i_Locate;

						// Drops everything up to and including the first two '^' marks, then keeps
						// the text up to the next one; e.g. "a^b^c^d" becomes "c".
						for (int i_Counter =0; i_Counter < 2; i_Counter ++) //Remove 2 from the value
						{
							i_Locate = sValueID[0].IndexOf("^",0);
							sValueID[0] =sValueID[0].Remove(0,i_Locate+1);
						}
						i_Locate = sValueID[0].IndexOf("^",0);
						// With fewer than three '^' marks IndexOf returns -1, Substring throws,
						// and the catch logs the error and leaves "0".
						sValue = sValueID[0].Substring(0,i_Locate); //Rest of the value is color region


					}
					catch(Exception ex)
					{
						System.Console.WriteLine("IND780 FormatLocalVariable 99KH0101 "+ex.Message);	
					}
					break;
					#endregion

			}
		}
		catch(Exception)
		{
		}
	}

	#endregion

	#region GET_AND_SET_DEFAULT_TERMINAL_DATA

	/// <summary>
	/// Returns the m_bIsModified flag as stored; this method does not change it.
	/// </summary>
	public bool IsDataModified()
	{
		return 	m_bIsModified;
	}
	#endregion

	/// <summary>
	/// Group IDs "99", "98", "97", "90" and "80" may not be written to the terminal; any other
	/// value, including an empty string, is allowed.
	/// </summary>
	private bool TerminalWriteAllowed(string sGroupID)
	{
		//Group defined by terminal group

		if (sGroupID != "99" &&
			sGroupID != "98" &&
			sGroupID != "97" &&
			sGroupID != "90" &&
			sGroupID != "80" )
			return true;
	
		return false;		
	}
	
	#region TestingFunction
	/// <summary>
	/// Only writes a fixed line to the console.
	/// </summary>
	public void TestingProduct()
	{
		System.Console.WriteLine("Inside IND310");
	}
	#endregion
	#region TERMINAL_READY
	/// <summary>
	/// Plain read/write access to m_bTerminalReady with no checks or side effects.
	/// </summary>
	public bool IsTerminalReady
	{
		set{m_bTerminalReady= value;}
		get{return m_bTerminalReady;}
	}
	#endregion
}
}
