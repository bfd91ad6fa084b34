/*
 * Turns composite local variable IDs into single values and records edited values, writing them to
 * a connected terminal. FormatLocalVariable works in three steps. It maps the upper-cased ID to up
 * to four source addresses, then reads each address from the terminal or from the stored table,
 * then folds the raw readings into one result code for that ID. UpdateValue and
 * DisconnectFromTerminal send text through sendStringCallback. Each then spins on
 * Application.DoEvents until a flag it waits on (m_bWaitForResponse or m_bConnectedToTerminal) is
 * cleared outside its loop.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;

namespace Blade
{
	public partial class TableValueStore
	{	
		#region IND780: Format Local Variable
		/// <summary>
		/// sValue starts empty and the outer catch swallows every exception, so a null ID, an
		/// unmatched ID or any failed read or parse leaves the result as "" rather than throwing.
		/// </summary>
		private void FormatLocalVariable(string sVariableID, int iRecNo, out string sValue)
		{
			sValue = "";

			try 
			{
				double dRadixPoint;
				double dVariable;

				int iAddressCount = 0;
				// Both arrays are indexed in parallel: arrValuesReceived[i] holds the reading for
				// arrAddresses[i], and no case fills more than four slots.
				string[] arrAddresses = new string[10];
				string[] arrValuesReceived = new string[10];
				
				// Matching is on the upper-cased ID, but the substrings below come from
				// sVariableID as passed, so their letters keep the caller's case.
				switch (sVariableID.ToUpper())
				{
					case "99APPROVAL":	// Approval
						iAddressCount = 2;
						arrAddresses[0] = "xs0101";
						arrAddresses[1] = "xs0102";
					break;
			
					case "9901AZ":	// Axis Zero
					case "9902AZ":
					case "9903AZ":
					case "9904AZ":
					case "9905AZ":
					{
						// The two digits after "99" select the instance, e.g. "9903AZ" gives "03"
						// and reads zr0308 and zr0309.
						string sWeighhOrGrSweepNumber = sVariableID.Substring(2,2);
						iAddressCount = 2;
						arrAddresses[0] = "zr"+ sWeighhOrGrSweepNumber + "08";
						arrAddresses[1] = "zr"+ sWeighhOrGrSweepNumber + "09";
					}
					break;

					case "99TS0103":	// Tilt Sensor
					case "99TS0203":	// Tilt Sensor
					case "99TS0303":	// Tilt Sensor
					case "99TS0403":	// Tilt Sensor
					case "99TS0503":	// Tilt Sensor
						{
							// Here the instance digits sit after the two letters, e.g. "99TS0203"
							// gives "02" and reads ts0203.
							string sSweepNumber = sVariableID.Substring(4,2);
							iAddressCount = 1;
							arrAddresses[0] = "ts" + sSweepNumber + "03";
						}
						break;

					case "99ZR0105":
					case "99ZR0205":
					case "99ZR0305":
					case "99ZR0405":
					case "99ZR0505":
						{
							string sSweepNumber = sVariableID.Substring(4,2);
							iAddressCount = 1;
							arrAddresses[0] = "zr" + sSweepNumber + "05";
						}
						break;
				
					case "99CE0138":
					case "99CE0238":
					case "99CE0338":
					case "99CE0438":
					case "99CE0538":
						{
							string sSweepNumber = sVariableID.Substring(4,2);
							iAddressCount = 1;
							arrAddresses[0] = "ce" + sSweepNumber + "38";
						}
						break;

					case "99CE0127":
					case "99CE0227":
					case "99CE0327":
					case "99CE0427":
					case "99CE0527":
						{
							string sSweepNumber = sVariableID.Substring(4,2);
							iAddressCount = 1;
							arrAddresses[0] = "ce" + sSweepNumber + "27";
						}
						break;

					case "9916XA":
					{
						iAddressCount = 2;
						arrAddresses[0] = "xa0102";
						arrAddresses[1] = "xa0116";
					}
					break;

					case "99DS13":
						iAddressCount = 1;
						arrAddresses[0] = "ds0113";
						break;
				
					case "99NA14":
					case "99NA15":
					case "99NA16":
					case "99NA17":
					case "99NA18":
					case "99NA19":
						{
							// The second address is six past the first, with d2 keeping two
							// digits: "99NA16" reads na0116 and na0122, and the range 14 to 19
							// pairs with 20 to 25.
							string sWeighhOrGrSweepNumber = sVariableID.Substring(4,2);
							iAddressCount = 2;
							arrAddresses[0] = "na01" + sWeighhOrGrSweepNumber;
							int iCalcNumber = Convert.ToInt32(sWeighhOrGrSweepNumber,10) + 6;
							arrAddresses[1] = "na01" + iCalcNumber.ToString("d2");
						}
						break;
	
					case "9901RF":
					case "9902RF":
					case "9903RF":
					case "9904RF":
					case "9905RF":
						{
							string sSweepNumber = sVariableID.Substring(2,2);
							iAddressCount = 2;
							arrAddresses[0] = "cm" + sSweepNumber + "30";
							arrAddresses[1] = "cm" + sSweepNumber + "29";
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
					{
						// For example "99DC07" reads dc0701 and dc0702.
						string sWeighhOrGrSweepNumber = sVariableID.Substring(4,2);
						iAddressCount = 2;
						arrAddresses[0] = "dc" + sWeighhOrGrSweepNumber + "01";
						arrAddresses[1] = "dc" + sWeighhOrGrSweepNumber + "02";
					}
					break;
                               
					case "99AVSC":
						// 99AVSC returns at once with an empty value and reads nothing.
						sValue = "";
					return;
				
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
						// Slot 0 always holds the mode address ending 04, and the second switch
						// picks one of the other slots by that mode. For example, "99CE0306" reads
						// CE0304, CE0305, CE0306 and CE0307.
						iAddressCount = 4;
						arrAddresses[0] = "CE" + sVariableID.Substring(4,2) + "04";
						arrAddresses[1] = "CE" + sVariableID.Substring(4,2) + "05";
						arrAddresses[2] = "CE" + sVariableID.Substring(4,2) + "06";
						arrAddresses[3] = "CE" + sVariableID.Substring(4,2) + "07";
						break;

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
						// Same layout as above with slots 08, 09 and 10, e.g. "99CE0409" reads
						// CE0404, CE0408, CE0409 and CE0410.
						iAddressCount = 4;
						arrAddresses[0] = "CE" + sVariableID.Substring(4,2) + "04";
						arrAddresses[1] = "CE" + sVariableID.Substring(4,2) + "08";
						arrAddresses[2] = "CE" + sVariableID.Substring(4,2) + "09";
						arrAddresses[3] = "CE" + sVariableID.Substring(4,2) + "10";
						break;
						
					case "99CE0142":
					case "99CE0242":
					case "99CE0342":
					case "99CE0442":
					case "99CE0542":
						iAddressCount = 2;
						arrAddresses[0] = "CE" + sVariableID.Substring(4,2) + "42";
						arrAddresses[1] = "CE" + sVariableID.Substring(4,2) + "43";
						break;

					case "9901ZR":
					case "9902ZR":
					case "9903ZR":
					case "9904ZR":
					case "9905ZR":
						iAddressCount = 2;
						arrAddresses[0] = "ZR" + sVariableID.Substring(2,2) + "01";
						arrAddresses[1] = "ZR" + sVariableID.Substring(2,2) + "02";
						break;

					case "99CE0144":
					case "99CE0244":
					case "99CE0344":
					case "99CE0444":
					case "99CE0544":
						iAddressCount = 1;
						arrAddresses[0] = "CE" + sVariableID.Substring(4,2) + "44";
						break;

					case "99DP0108":
					case "99DP0208":
					case "99DP0308":
					case "99DP0408":
					case "99DP0508":
						iAddressCount = 1;
						arrAddresses[0] = "DP" + sVariableID.Substring(4,2) + "08";
						break;

					case "99KH0101":
					case "99KH0102":
					case "99KH0103":
					case "99KH0104":
						iAddressCount = 1;
						// The address is the ID without its "99" prefix, e.g. "99KH0103" reads
						// KH0103.
						arrAddresses[0] = sVariableID.Substring(2,6);
						break;

					case "99TRUN":
						// 99TRUN returns the default value at index 0 without any reads.
						sValue = GetDefaultValue(sVariableID, 0);
						return;

				}
			
				// A terminal read is used only while connected and for addresses not starting with
				// "99". Otherwise the value comes from GetCurrentValue, so results can be formed
				// offline from stored data.
				for (int i = 0; i < iAddressCount; i++)
				{
					if (m_bConnectedToTerminal == true && arrAddresses[i].Substring(0,2) != "99")
					{
						string sReadValue = "";
						ReadFromTerminal(arrAddresses[i], out sReadValue);
					
						arrValuesReceived[i] = sReadValue;
					}
					else
					{
						arrValuesReceived[i] = GetCurrentValue(arrAddresses[i], true);
					}
				}
				// The second switch must use the same ID groups as the first, because each case
				// relies on the slot order set up there.
				switch (sVariableID.ToUpper())
				{
					case "99APPROVAL":	// Approval
						// A second reading of "0" overrides the first and yields "4". Any other
						// second reading passes the first reading through.
						if (arrValuesReceived[1] == "0")
						{
							sValue = "4"; // Missing
						}
						else
						{
							sValue = arrValuesReceived[0];
						}
						break;

					case "9901AZ":	// Axis Zero
					case "9902AZ":
					case "9903AZ":
					case "9904AZ":
					case "9905AZ":
					{
						// Pairs (0,0), (1,0) and (1,1) give 0, 1 and 2. Any other pair, such as
						// (0,1), leaves sValue as "".
						if (arrValuesReceived[0] == "0" && arrValuesReceived[1] == "0") 
							sValue = "0";
						else if (arrValuesReceived[0] == "1" && arrValuesReceived[1] == "1") 
							sValue = "2";
						else if (arrValuesReceived[0] == "1" && arrValuesReceived[1] == "0") 
							sValue = "1";
					}
					break;
				
					case "99TS0103":	// Tilt Sensor
					case "99TS0203":	// Tilt Sensor
					case "99TS0303":	// Tilt Sensor
					case "99TS0403":	// Tilt Sensor
					case "99TS0503":	// Tilt Sensor
						// Any reading other than "0", including an empty one, gives "1".
						if (arrValuesReceived[0] == "0") 
							sValue = "0";
						else 
							sValue = "1";
						break;

					case "99CE0138":
					case "99CE0238":
					case "99CE0338":
					case "99CE0438":
					case "99CE0538":
						{
							// The value is a space-separated list of character codes; each number
							// becomes one character and a 0 ends the text. For "72 105 0" the
							// result is "Hi".
							string sData = arrValuesReceived[0];
							int iLenght = sData.Length;
							char [] charValue = new char[iLenght + 1];
				
							int j = 0;
							int iNumber = 0;
							int iPosition = 0;
							int digits = 0;

							for (int i= 0; i < iLenght; i++)
							{
								// A number ends at a space or at the last character of the text.
								if (sData[i] == ' ' || i == iLenght-1)										// spacer
								{
									// The last character never reaches the else branch, so it is
									// counted here, or its digit would be cut off.
									if (i == iLenght-1) digits++;
									// Two spaces in a row give an empty substring, and
									// Convert.ToInt32 then throws. The outer catch then returns
									// "".
									iNumber = Convert.ToInt32(sData.Substring(iPosition, digits));
									if (iNumber == 0)
									{
										break;
									}
									// The character buffer is one longer than the text, which is
									// enough because every number takes at least one digit.
									charValue[j++] = (char) (iNumber);
									iPosition = i+1;
									digits = 0;
								}
								else
								{
									digits++;
								}
							}
							charValue[j] = '\0';

							// Only the first j characters become the string, so the '\0' written
							// above is not part of the result.
							sValue = new String(charValue, 0, j);
						}
						break;

					case "99CE0127":
					case "99CE0227":
					case "99CE0327":
					case "99CE0427":
					case "99CE0527":
					{
						try 
						{
							// The raw reading is scaled down by ten, e.g. "125" becomes 12.5,
							// formatted with the current culture. A reading that does not parse
							// gives "2".
							dVariable = Convert.ToDouble(arrValuesReceived[0]);
							dRadixPoint = dVariable / 10.0;
							sValue = dRadixPoint.ToString();
						}
						catch (Exception)
						{
							Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
							sValue = "2";
						}
					}	
						break;

					case "99ZR0105":
					case "99ZR0205":
					case "99ZR0305":
					case "99ZR0405":
					case "99ZR0505":
					{
						try 
						{
							// Same scaling as the group above: "30" becomes 3 and a parse failure
							// gives "2".
							dVariable = Convert.ToDouble(arrValuesReceived[0]);
							dRadixPoint = dVariable/10.0;
							sValue = dRadixPoint.ToString();
						}
						catch (Exception)
						{
							Console.WriteLine("99ZR[XX]05 .. exception thrown assigned to default 2");
							sValue = "2";
						}
					}	
					break;

				
					// Analog Output
					case "9916XA":
					{
						// Enable flag "1" passes through the second reading. Any other flag value
						// gives "0".
						if (arrValuesReceived[0] == "1")
						{
							//analogged
							sValue = arrValuesReceived[1];
						}
						else 
						{
							// analog dissabled
							sValue = "0";
						}
					}
					break;
					// Master Terminal
					case "99DS13":
					{
						// A reading of "1" maps to "0". Any other reading is returned as it is.
						if (arrValuesReceived[0] == "1" )
						{
							//terminal disconnected
							sValue = "0";
						}
						else
						{
							//terminal connected
							sValue = arrValuesReceived[0];
						}
					}
					break;
						
					// Net Scale
					case "99NA14":
					case "99NA15":
					case "99NA16":
					case "99NA17":
					case "99NA18":
					case "99NA19":
					{
						// Each reading counts as set unless it is exactly "0 0 0 0 0 0". Only the
						// first set gives 1, only the second gives 2, both give 3 and neither
						// gives 0.
						if (arrValuesReceived[0] == "0 0 0 0 0 0")
						{
							if (arrValuesReceived[1] == "0 0 0 0 0 0")
								//net mode non selected
								sValue = "0";
							else
								// Display with out header and specal character
								sValue = "2";
						}
						else if (arrValuesReceived[1] == "0 0 0 0 0 0")
							// display with header
							sValue = "1";
						else 
							//display with header and special
							sValue = "3";
					}
					break;

					// Sweep Mode
					case "9901RF":
					case "9902RF":
					case "9903RF":
					case "9904RF":
					case "9905RF":
					{
						// A first reading of "0" wins and gives 0. Otherwise the second reading
						// decides: "0" gives 2 and anything else gives 1.
						if (arrValuesReceived[0] == "0")
							//no sweep mode
							sValue = "0";
						else if (arrValuesReceived[1] == "0")
							//display without lights
							sValue = "2";
						else
							//display with lights
							sValue = "1";
					}
					break;

					// Dynamic Close Loop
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
					{
						// When the first reading is "0", the second selects the code, e.g. (0,2)
						// gives "10". When only the second is "0", the first selects it, e.g.
						// (3,0) gives "2". Both non-zero, or unlisted values, leave "".
						if (arrValuesReceived[0] == "0")
						{
							if (arrValuesReceived[1] == "1")
								//"Up"
								sValue = "5";
							else if (arrValuesReceived[1] == "2")
								//"Down"
								sValue = "10";
							else if (arrValuesReceived[1] == "3")
								//"Disable"
								sValue = "0";
							else if (arrValuesReceived[1] == "4")
								// "Duplex"
								sValue = "7";
							else if (arrValuesReceived[1] == "0")
								//"Disable"
								sValue = "0";
						}
						else if (arrValuesReceived[1] == "0")
						{
							if (arrValuesReceived[0] == "1")
								// "External Up"
								sValue = "6";
							else if (arrValuesReceived[0] == "2")
								// "External Down"
								sValue = "4";
							else if (arrValuesReceived[0] == "3")
								// "Manual Up"
								sValue = "2";
							else if (arrValuesReceived[0] == "4")
								// "Manual Down"
								sValue = "3";
						}
					}
					break;

					// Unit set -- Gross Unit
					// M/D/A
					case "99CE0105":
					case "99CE0205":
					case "99CE0305":
					case "99CE0405":
					case "99CE0505":
					{
						// Slot 0 holds the mode "1", "2" or "3", and any other mode leaves "". In
						// this group every listed mode returns the CE..05 reading.
						switch (arrValuesReceived[0])
						{
							case "1":	// M
								sValue = arrValuesReceived[1];	// F0
								break;
							case "2":	// D
								sValue = arrValuesReceived[1];	// F0
								break;
							case "3":	// A
								sValue = arrValuesReceived[1];	// F0
								break;
						}
					}
					break;
					
					// Unit set -- Net Unit
					// M/D/A
					case "99CE0106":
					case "99CE0206":
					case "99CE0306":
					case "99CE0406":
					case "99CE0506":
					{
						// Mode 2 returns the CE..07 reading and mode 3 the CE..06 reading. For
						// example, "99CE0206" with CE0204 = "3" returns the CE0206 value.
						switch (arrValuesReceived[0])
						{
							case "1":	// M
								sValue = "";	
								break;
							case "2":	// D
								sValue = arrValuesReceived[3]; // F2
								break;
							case "3":	// A
								sValue = arrValuesReceived[2];	//F1
								break;
						}
					}
					break;


					// Unit set -- Tare Units
					// M/D/A
					case "99CE0107":
					case "99CE0207":
					case "99CE0307":
					case "99CE0407":
					case "99CE0507":
					{
						// Only mode 3 gives a value, the CE..07 reading.
						switch (arrValuesReceived[0])
						{
							case "1":	// M
								sValue = "";	
								break;
							case "2":	// D
								sValue = "";	
								break;
							case "3":	// A
								sValue = arrValuesReceived[3];	// F2
								break;
						}
					}
					break;

					// Unit set -- Prices Units
					// M/D/A
					case "99CE0108":
					case "99CE0208":
					case "99CE0308":
					case "99CE0408":
					case "99CE0508":
					{
						// In the 08 to 10 group, slot 1 is CE..08 and slot 3 is CE..10. Mode 1
						// returns CE..10, and modes 2 and 3 return CE..08.
						switch (arrValuesReceived[0])
						{
							case "1":	// M
								sValue = arrValuesReceived[3];	// F2
								break;
							case "2":	// D
								sValue = arrValuesReceived[1];	// F0
								break;
							case "3":	// A
								sValue = arrValuesReceived[1];	// F0
								break;
						}
					}
					break;


					// Unit set -- Rate Units
					// M/D/A
					case "99CE0109":
					case "99CE0209":
					case "99CE0309":
					case "99CE0409":
					case "99CE0509":
					{
						// Mode 2 returns the CE..10 reading and mode 3 the CE..09 reading.
						switch (arrValuesReceived[0])
						{
							case "1":	// M
								sValue = "";	
								break;
							case "2":	// D
								sValue = arrValuesReceived[3];	// F2
								break;
							case "3":	// A
								sValue = arrValuesReceived[2];	// F1
								break;
						}
					}
					break;

					// Unit set -- Area measure Units
					// M/D/A
					case "99CE0110":
					case "99CE0210":
					case "99CE0310":
					case "99CE0410":
					case "99CE0510":
					{
						// Only mode 3 gives a value, the CE..10 reading.
						switch (arrValuesReceived[0])
						{
							case "1":	// M
								sValue = "";	
								break;
							case "2":	// D
								sValue = "";	
								break;
							case "3":	// A
								sValue = arrValuesReceived[3];	// F2
								break;
						}
					}
					break;
					
					// In Weigh Mode = 1, otherwise 0
					case "9901ZR":
					case "9902ZR":
					case "9903ZR":
					case "9904ZR":
					case "9905ZR":
					{
						// Either reading being anything other than "0" gives "1". Only two "0"
						// readings give "0".
						if (arrValuesReceived[0] != "0" || arrValuesReceived[1] != "0")
						{
							sValue = "1";
						}
						else 
						{
							sValue = "0";
						}
					}
					break;

					// Get HI Limit Setting
					case "99CE0144":
					case "99CE0244":
					case "99CE0344":
					case "99CE0444":
					case "99CE0544":
					{
						// The single reading is passed through without change.
						sValue = arrValuesReceived[0];
					}
					break;

					// Greater Than (value 45)
					case "99CE0142":
					case "99CE0242":
					case "99CE0342":
					case "99CE0442":
					case "99CE0542":
					{
						// The result starts at "0" so a reading that does not parse still returns
						// "0" after logging. Only a numeric value of exactly 45 gives "1".
						sValue = "0";
						try 
						{
							dVariable = Convert.ToDouble(arrValuesReceived[0]);
							if (dVariable == 45.0)
							{
								sValue = "1";
							}
							else 
							{
								sValue = "0";
							}
						}
						catch (Exception e)
						{
							Console.WriteLine("IND780 FormatLocalVariable 99CE0142 " + e.Message);
						}
					}	
						break;

					// Motor Timeout
					case "99DP0108":
					case "99DP0208":
					case "99DP0308":
					case "99DP0408":
					case "99DP0508":
					{
						// The result is inverted: a reading of zero gives "1" and any non-zero
						// number gives "0". A parse failure logs and keeps "0".
						sValue = "0";
						try 
						{
							dVariable = Convert.ToDouble(arrValuesReceived[0]);
							if (dVariable != 0)
							{
								sValue = "0";
							}
							else 
							{
								sValue = "1";
							}
						}
						catch (Exception e)
						{
							Console.WriteLine("IND780 FormatLocalVariable 99dp0108 " + e.Message);
						}
					}
						break;
					// Keyboard Codes
					case "99KH0101":
					case "99KH0102":
					case "99KH0103":
					case "99KH0104":
					{
						// The result starts at "0", which is also what an empty reading returns.
						sValue = "0";
						try 
						{
							//"01F^13^PGDN 1^1101B1^B3^10C3^63^"
							if (arrValuesReceived[0] == "" || arrValuesReceived[0].Length <= 0)
							{
								return;
							}
							int redirectCheck;
							// Each pass drops everything up to and including the next '^'. With
							// the sample above, two passes leave "PGDN 1^1101B1^...".
							for (int i = 0; i < 2; i++)
							{
								redirectCheck = arrValuesReceived[0].IndexOf("^",0);
								arrValuesReceived[0] = arrValuesReceived[0].Remove(0, redirectCheck + 1);
							}
							redirectCheck = arrValuesReceived[0].IndexOf("^",0);
							// Returns the text before the third '^', "PGDN 1" in the sample. With
							// fewer than three '^', IndexOf gives -1 and Substring throws, so the
							// catch logs and the result stays "0".
							sValue = arrValuesReceived[0].Substring(0,redirectCheck);
						}
						catch (Exception e)
						{
							Console.WriteLine("IND780 FormatLocalVariable 99KH0101 " + e.Message);
						}
					}
						break;
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion
			      
		
		#region IsDataModified
		/// <summary>
		/// Returns the flag that UpdateValue sets to true whenever it records a value.
		/// </summary>
		public bool IsDataModified()
		{
			return m_bIsModified;
		}
	
		#endregion

	
		#region Access helper functions
		// This function is used to handle changes in how a terminal read or write is handled.
		// Different terminal types may allow/dissallow certain operations.  This is separated out
		// to make it easier to maintain code.
		private bool TerminalWriteAllowed(string sGroupID)
		{
			// Groups 99, 98, 97 and 90 are never written to the terminal. For example, UpdateValue
			// passes "99" for "99APPROVAL", which returns false.
			if (sGroupID != "99" &&
				sGroupID != "98" &&
				sGroupID != "97" &&
				sGroupID != "90")
			{
				return true;
			}
			return false;
		}
		#endregion

		// returns the ready state of the terminal.  This is used to indicate that
		// it is okay to take a reading from the front panel or press a key
		public bool IsTerminalReady
		{
			get { return m_bTerminalReady;}
			set { m_bTerminalReady = value;}
		}

		#region IND780: Test
		public void TestingProduct()
		{
			Console.WriteLine("Inside IND780");
		}
		#endregion
				
				
		public bool DisconnectFromTerminal()
		{
			// Sends QUIT and then blocks, pumping messages, until m_bConnectedToTerminal is
			// cleared outside this loop. If no callback is set, nothing is sent and the wait still
			// runs.
			string sQuit = "QUIT";
			// let them know we are going to be waiting for a response
			m_bWaitForResponse = true;
			if (sendStringCallback != null) sendStringCallback(sQuit);
			
			
			while (m_bConnectedToTerminal == true)
			{
				Application.DoEvents();
			}
			
			// The return value is the negation of the flag the loop just waited to become false.
			return !m_bConnectedToTerminal;
		}

		/// <summary>
		/// Records an edited value in the update table. It adds a row if the ID is new, then writes
		/// the value to the terminal when it differs from the last change (or a write-all runs) and
		/// the group allows writes. sVariableID is compared against upper-cased IDs, so it must
		/// already be upper case to match an existing row.
		/// </summary>
		private void UpdateValue(string sVariableID, string sValue)
		{
			int i;
			bool bTerminalChanged = false;
			
			for (i = 0; i < m_dtUpdate.Rows.Count; i++)
			{
				if (m_dtUpdate.Rows[i]["ID"].ToString().ToUpper() == sVariableID)
				{
					m_bIsModified = true;
					// The row's ID is overwritten with the ID as passed, so a match found by
					// upper-casing is stored in that form.
					m_dtUpdate.Rows[i]["ID"] = sVariableID;
					m_dtUpdate.Rows[i]["ModifiedValue"] = sValue;

					// ModifiedValue now equals sValue, so this really compares the new value with
					// the previous CHANGE_VALUE. For example, "5" after "5" means no terminal
					// write unless a write-all is running.
					if (object.Equals(m_dtUpdate.Rows[i]["ModifiedValue"], m_dtUpdate.Rows[i][CHANGE_VALUE])) 
						bTerminalChanged = false;
					else 
						bTerminalChanged = true;
					
					// CHANGE_VALUE is updated only after the comparison, so the next call compares
					// against this value.
					m_dtUpdate.Rows[i][CHANGE_VALUE] = sValue;
					break;
				}
			}
			// The index reaches the row count only when the loop ended without a match, so an
			// unknown ID gets a new row and always counts as changed.
			if (i >= m_dtUpdate.Rows.Count)
			{
				m_bIsModified = true;
				DataRow myDataRow;
				myDataRow = m_dtUpdate.NewRow();
				myDataRow["ID"] = sVariableID;
				myDataRow["ModifiedValue"] = sValue;
				myDataRow[CHANGE_VALUE] = sValue;
				myDataRow["DefaultValue"] = "";
					
				m_dtUpdate.Rows.Add(myDataRow);
				bTerminalChanged = true;
			}
			// Committing both the table and its data set clears pending row states, so the
			// recorded value is treated as current.
			m_dtUpdate.AcceptChanges();
			m_dsUpdateXML.AcceptChanges();

			// Short-circuiting means the group check runs only when a write is otherwise due. An
			// ID shorter than two characters makes Substring throw, which is not caught in this
			// method.
			if ((bTerminalChanged == true || m_bWriteAllInProgress) && m_bConnectedToTerminal == true
				&& TerminalWriteAllowed(sVariableID.Substring(0,2).ToUpper()))
			{
				m_sTxVariableID = sVariableID;
				string sWriteToTerminal;

				// For example, ID "XS0101" with value "1" sends "WRITE XS0101 1".
				sWriteToTerminal = "WRITE " + sVariableID + " " + sValue;

				// let them know we are going to be waiting for a response
				m_bWaitForResponse = true;
				if (sendStringCallback != null) sendStringCallback(sWriteToTerminal);
				
				// Blocks the caller while letting messages run, until m_bWaitForResponse is
				// cleared outside this loop. If no callback is set, nothing is sent but the wait
				// still happens.
				while (m_bWaitForResponse == true)
				{
					Application.DoEvents();
				}
			}
		}
	
	}
}
