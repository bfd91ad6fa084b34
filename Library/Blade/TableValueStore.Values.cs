/*
 * Resolves, converts, validates and writes the values of configuration variables identified by
 * string IDs. GetCurrentValue is the central read path: it serves a value from the m_dtUpdate
 * cache table when one row matches, otherwise builds it from a prefix-specific formatter, the
 * terminal, a fixed special value or the form-type default, and then caches it. Enumerated
 * variables carry comma-separated "actual=display" pairs in m_dtValueGroup, found through the
 * Values_Id of the variable's row in m_dtValues, and several methods here parse those pairs to
 * turn stored values into display text. Range methods expand a "##" placeholder into two-digit
 * indexes or split space-separated array values, and SetVariable rewrites one element of such an
 * array before storing it.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;

namespace Blade
{
	public partial class TableValueStore
	{
		/// <summary>
		/// Returns the current value of the variable
		/// </summary>
		/// <param name="sVariableID">ID of the variable</param>
        /// <param name="getStoredValue">to indicate if Stored value or Display Value is sent back</param>
        public string GetCurrentValue(string sVariableID, bool getStoredValue)
		{
			// Without the cache table no lookup is attempted, so every ID, including the "90" and
			// "97" ones, reads as empty until m_dtUpdate exists.
			if ( m_dtUpdate == null )
				return "";

			int indexOfVarInFormTypeTable = 0;
            string sValue = "";
            try
            {
                // The cache filter and all prefix checks use the uppercased ID. A null ID throws
                // here and an ID shorter than two characters throws at Substring; both are caught
                // below and give "".
                sVariableID = sVariableID.ToUpper();
                string sId = sVariableID.Substring(0, 2);

                // The "90" and "97" IDs return before the record lookup, so they are never cached
                // in m_dtUpdate and never pass through display conversion, even when
                // getStoredValue is false.
                if (sId.Equals("90")) //CAL5
                {
                    return GetCurrentTableValue(sVariableID);
                }
                else if (sVariableID.Substring(0, 2) == "97") //Alpha numeric serial number generation
                {
                    FormatLocalVariable97(sVariableID, out sValue);
                    return sValue;
                }

                // The returned record index is used below both as a row of m_dtFormType for the
                // default value and, in GetShDataDisplayValue, as a row of m_dtValues, so both
                // tables are read at the same position.
                indexOfVarInFormTypeTable = GetVariableRecord(sVariableID);
                if (indexOfVarInFormTypeTable < 0) return "";

                string sRowFind = "ID = '" + sVariableID + "'";
                DataRow[] foundAllRows = m_dtUpdate.Select(sRowFind);
                DataRow dRow;
                // Only a single matching row counts as a cached value; any other count falls
                // through and computes the value again.
                if (foundAllRows != null && foundAllRows.Length == 1)
                {
                    sValue = foundAllRows[0][CHANGE_VALUE].ToString();
                }
                else
                {
                    // Sources are tried in a fixed order: the "99" and "98" formatters first, then
                    // the terminal when connected, then GetSpecialValue, and only when that
                    // reports no match the DefaultValue column of the form-type row.
                    if (sVariableID.Substring(0, 2) == "99") //local or getting sensor 
                    {
                        FormatLocalVariable(sVariableID, indexOfVarInFormTypeTable, out sValue);
                    }
                    else if (sVariableID.Substring(0, 2) == "98") //Date time 
                    {
                        FormatLocalVariable98(sVariableID, indexOfVarInFormTypeTable, out sValue);
                    }
                    else if (m_bConnectedToTerminal)
                    {
                        ReadFromTerminal(sVariableID, out sValue);
                    }
                    else if (!GetSpecialValue(sVariableID, ref sValue))
                    {
                        sValue = m_dtFormType.Rows[indexOfVarInFormTypeTable]["DefaultValue"].ToString();
                    }

                    // The computed value is cached with ModifiedValue and CHANGE_VALUE both set to
                    // it, so the next call for this ID takes the single-row path above and does
                    // not read the terminal or defaults again.
                    dRow = m_dtUpdate.NewRow();
                    dRow["ID"] = sVariableID;
                    dRow["ModifiedValue"] = sValue;
                    dRow[CHANGE_VALUE] = sValue;
                    dRow["DefaultValue"] = "";
                    m_dtUpdate.Rows.Add(dRow);
                }

                //convert special devices strings to display values 
                if (!getStoredValue)
                {
                    // Display conversion runs on the already cached stored value; the cache itself
                    // always keeps the stored form.
                    GetShDataDisplayValue(ref sValue, indexOfVarInFormTypeTable);
                }
            }
            catch (System.Exception exception)
            {
                // Any failure, such as a missing column or a row index out of range, is logged and
                // reported as "" rather than thrown.
                Console.WriteLine(exception.Message);
                return "";
            }

			return sValue;
		}

		/// <summary>
		/// Fixed values of user 1 (the administrator): its defaults, and the values shown when not
		/// connected to a terminal and nothing is cached.
		/// </summary>
		private bool GetSpecialValue(string sVar, ref string sVal)
		{
			// The match is case-insensitive. For unknown IDs sVal is left as the caller passed it
			// and false is returned, which makes GetCurrentValue fall back to the form-type
			// default.
			switch(sVar.ToUpper())
			{
				case "XU0101":
					sVal = "Admin";
					return true;
				case "XU0102":
					sVal = "Admin";
					return true;
				case "XU0103":
					sVal = "4";
					return true;
					
					
			}
			return false;
		}

		/// <param name="sAllValues">all the enumerated values with delimiters ( , ) like ( 0=Alibi, 1=Storage) </param>
		/// <param name="sStoredVal">Actual value to find matching string for</param>
        private string GetShDataDisplayValue(string sAllValues, string sStoredVal)
        {
            // Without any '=' the text is not an enumeration and "" is returned. Pairs are read
            // left to right and the first pair whose trimmed actual value equals sStoredVal wins;
            // for example "0=Alibi, 1=Storage" with "1" skips "0=Alibi", trims " 1=Storage" and
            // returns "Storage".
            if (sAllValues.IndexOf('=') != -1)
            {
                int index = 0;
                int savedIndex = 0;
                string sValues = "";
                while (index != -1 && savedIndex < sAllValues.Length)
                {
                    // Each pass cuts one segment up to the next comma; the segment after the last
                    // comma ends the loop because index becomes -1. A trailing comma leaves
                    // savedIndex at the text length, so no empty segment is read.
                    index = sAllValues.IndexOf(',', savedIndex);
                    if (-1 == index)
                    {
                        sValues = sAllValues.Substring(savedIndex, sAllValues.Length - savedIndex);
                    }
                    else
                    {
                        sValues = sAllValues.Substring(savedIndex, index - savedIndex);
                        savedIndex = index + 1;
                    }
                    string shdataActualValue = "";
                    string shdataDispValue = "";
                    // A segment without '=', such as the empty segment between two adjacent
                    // commas, ends the search with "" even if a later pair would match.
                    if (!GetSharedDataActualAndDispValue(sValues, ref shdataActualValue, ref shdataDispValue))
                    {
                        return "";
                    }
                    if (shdataActualValue == sStoredVal)
                        return shdataDispValue;
                }
            }
            return "";
        }

		/// <param name="shdataValue">shared data valyue string buffer </param>
		/// <param name="recordIndex">index in values table to find record in values group table </param>
		private void GetShDataDisplayValue(ref string shdataValue, int recordIndex)
		{
			try
			{
				// An empty value or a negative record index is left unchanged.
				if (shdataValue.Length > 0 && recordIndex >= 0)
				{
					// The Values_Id is inserted unquoted into the filter, so it is compared as a
					// number against m_dtValueGroup.
					string sRow = string.Format("Values_Id = {0}", m_dtValues.Rows[recordIndex]["Values_Id"].ToString());
					DataRow[] drGroup = m_dtValueGroup.Select(sRow);
					// Only the first group row is used here, unlike GetAllValues, which picks
					// among several.
					if (drGroup != null && drGroup.Length > 0)
					{
						string sharedatGroup = drGroup[0]["ValueGroup_Text"].ToString();
						//get shared data text ( values like 0=use,1=Don't use) 
						if (sharedatGroup.IndexOf('=') != -1)
						{
							int index = 0;
							int savedIndex = 0;
							string sDevices = "";
							while (index != -1 && savedIndex < sharedatGroup.Length)
							{
								index = sharedatGroup.IndexOf(',', savedIndex);
								if (-1 == index)
								{
									sDevices = sharedatGroup.Substring(savedIndex, sharedatGroup.Length - savedIndex);
								}
								else
								{
									sDevices = sharedatGroup.Substring(savedIndex, index - savedIndex);
									savedIndex = index + 1;
								}
								string shdataActualValue = "";
								string shdataDispValue = "";
								// A malformed pair stops the scan and leaves shdataValue as the
								// stored value; a value with no matching pair also stays as it is.
								if (!GetSharedDataActualAndDispValue(sDevices, ref shdataActualValue, ref shdataDispValue))
								{
									return;
								}
								if (shdataActualValue == shdataValue)
								{
									shdataValue = shdataDispValue;
									break;
								}
							}

						}
					}
				}
			}
			catch (System.Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
		}


        /// <summary>
        /// Returns the enumeration text ("actual=display" pairs) that lists the choices for a
        /// variable, or "" when the variable or its group is unknown or on any exception.
        /// </summary>
        public string GetAllValues(string sVariableID)
        {
            try
            {
                string sId = sVariableID.Substring(0, 2);
                if (sId.Equals("90")) //CAL5
                {
                    // A "90" ID with an underscore keeps only what follows the first underscore,
                    // with "90" put in front again; for example "90AB_CD01" becomes "90CD01".
                    int index = sVariableID.IndexOf("_");
                    if (index != -1)
                    {
                        sVariableID = sVariableID.Substring(index + 1);
                        sVariableID = "90" + sVariableID;
                    }
                }

                int recordIndex = GetVariableRecord(sVariableID);
                if (recordIndex < 0)
                {
                    return "";
                }
                string sRow = string.Format("Values_Id = {0}", m_dtValues.Rows[recordIndex]["Values_Id"].ToString());
                DataRow[] drGroup = m_dtValueGroup.Select(sRow);
                if (drGroup == null || drGroup.Length <= 0)
                {
                    return "";
                }
                // With several group rows the one whose ID equals characters 2 and 3 of the
                // variable ID is chosen, e.g. "03" for "DC0304".
                if (drGroup.Length > 1)
                {//MR NIO from the list 
                    string sNioIndex = sVariableID.Substring(2, 2);
                    for (int i = 0; i < drGroup.Length; i++)
                    {
                        if (drGroup[i]["ID"].ToString() == sNioIndex)
                        {
                            return drGroup[i]["ValueGroup_Text"].ToString();
                        }
                    }
                    // If no row matches those two characters, a row with ID "XX" (any case) is
                    // used; if there is none either, control leaves the branch and the method
                    // returns "".
                    for (int i = 0; i < drGroup.Length; i++)
                    {
                        if (drGroup[i]["ID"].ToString().ToUpper() == "XX")
                        {
                            return drGroup[i]["ValueGroup_Text"].ToString();
                        }
                    }
                }
                else
                {
                    // This ID builds its list from m_byAvailableScales instead of the group text,
                    // after GetAvailableScales has filled that array.
                    if (sVariableID == "99AVSC")
                    {
                        GetAvailableScales();
                        string sAvailableScales = "";
                        for (int i = 0; i < m_byAvailableScales.Length; i++)
                        {
                            if (m_byAvailableScales[i] != 0)
                            {
                                // Each nonzero entry at position i becomes "(i+1)=value,"; for
                                // example bytes {3, 0, 1} give "1=3,3=1," with a trailing comma
                                // and no entry for the zero.
                                sAvailableScales = sAvailableScales + (i + 1) + "=" + Convert.ToInt32(m_byAvailableScales[i]) + ",";
                            }
                        }
                        return sAvailableScales;
                    }

                    string sValue = drGroup[0]["ValueGroup_Text"].ToString();
                    switch (sVariableID.ToUpper())
                    {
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
                        case "DC2004":
                            // For these IDs the stored value of the matching "99DC" variable
                            // decides the list: "DC0304" reads "99DC03", and when that value is
                            // "1", "5" or "10" the list of "99DCTR" is returned instead.
                            string sNio = sVariableID.Substring(2, 2);
                            string sTruckScaleId = "99DC" + sNio;
                            string sValueStored = GetCurrentValue(sTruckScaleId, true);
                            if (sValueStored == "1" || sValueStored == "5" || sValueStored == "10")
                            {
                                // "99DCTR" is not one of the cases above, so this call cannot
                                // recurse again.
                                return GetAllValues("99DCTR");
                                
                            }
                            break;
                    }
                    return sValue;
                }
            }
            catch (System.Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
            return "";
        }


		/// <summary>
		/// Picks the table selected by m_nLoadedTable. A null table or a value not listed leaves
		/// strCollect unchanged.
		/// </summary>
		private void LoadTableData(string sVariableID, ref StringCollection strCollect)
		{
			switch (m_nLoadedTable)
			{
				case EXCALTABLES.TABLE_CALTEST1:
					if (m_dtCalTest1 != null) 
						LoadTableData(m_dtCalTest1, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_CALTEST2:
					if (m_dtCalTest2 != null) 
						LoadTableData(m_dtCalTest2, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_CALTEST3:
					if (m_dtCalTest3 != null) 
						LoadTableData(m_dtCalTest3, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_CALTEST4:
					if (m_dtCalTest4 != null) 
						LoadTableData(m_dtCalTest4, sVariableID, ref strCollect);
					break;


				case EXCALTABLES.TABLE_CALFREE1:
					if (m_dtCalFree1 != null) 
						LoadTableData(m_dtCalFree1, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_CALFREE2:
					if (m_dtCalFree2 != null) 
						LoadTableData(m_dtCalFree2, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_CALFREE3:
					if (m_dtCalFree3 != null) 
						LoadTableData(m_dtCalFree3, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_CALFREE4:
					if (m_dtCalFree4 != null) 
						LoadTableData(m_dtCalFree4, sVariableID, ref strCollect);
					break;


				case EXCALTABLES.TABLE_SHIFTVAL1:
					if (m_dtShiftVal1 != null) 
						LoadTableData(m_dtShiftVal1, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_SHIFTVAL2:
					if (m_dtShiftVal2 != null) 
						LoadTableData(m_dtShiftVal2, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_SHIFTVAL3:
					if (m_dtShiftVal3 != null) 
						LoadTableData(m_dtShiftVal3, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_SHIFTVAL4:
					if (m_dtShiftVal4 != null) 
						LoadTableData(m_dtShiftVal4, sVariableID, ref strCollect);
					break;

				case EXCALTABLES.TABLE_TARETABLE:
					if (m_dtTareTable != null) 
						LoadTableData(m_dtTareTable, sVariableID, ref strCollect);
					break;

				case EXCALTABLES.TABLE_TARGETTABLE:
					if (m_dtTargetTable != null) 
						LoadTableData(m_dtTargetTable, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_ALIBI:
					if (m_dtAlibiTable != null) 
						LoadTableData(m_dtAlibiTable, sVariableID, ref strCollect);
					break;

				case EXCALTABLES.TABLE_ERROR:
					if (m_dtErrorTable != null) 
						LoadTableData(m_dtErrorTable, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_MAINTENANCE:
					if (m_dtMaintenanceTable != null) 
						LoadTableData(m_dtMaintenanceTable, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_CHANGE:
					if (m_dtChangeTable != null) 
						LoadTableData(m_dtChangeTable, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_DISCRETE_INPUT:
					if (m_dtDIOInputTable != null) 
						LoadTableData(m_dtDIOInputTable, sVariableID, ref strCollect);
					break;
				case EXCALTABLES.TABLE_DISCRETE_OUTPUT:
					if (m_dtDIOOutputTable != null) 
						LoadTableData(m_dtDIOOutputTable, sVariableID, ref strCollect);
					break;

			}

		}

		private void LoadTableData(DataTable dTable,string sVariableID, ref StringCollection strCollect)
		{
			// Appends the sVariableID column of every row in row order. A missing column makes the
			// row indexer throw, which reaches the caller; a DBNull cell becomes "".
			DataRowCollection dRows = dTable.Rows;
			if (dRows != null && dRows.Count > 0)
			{
				string []sData = new string[dRows.Count];
				for (int i=0; i<dRows.Count; i++)
				{
					sData[i] = dRows[i][sVariableID].ToString();
				}
				strCollect.AddRange(sData);
			}
		}

		/// <summary>
		/// Returns the values of a variable range in stored form, or null if anything throws.
		/// </summary>
		public StringCollection GetVariableRange(string sVariableID, int iFrom, int iCount)
		{
			StringCollection strArr = null;
			try
			{
				strArr = new StringCollection(); 
				// A count of -1 means the whole column of the currently loaded table; iFrom is
				// then ignored.
				if (iCount == -1)
				{
					LoadTableData(sVariableID, ref strArr);
					return strArr;
				}

				// Any other negative count makes this allocation throw, which returns null; a
				// count of 0 gives an empty collection.
				string []arrStr = new string[iCount];
				int nPosHash = sVariableID.IndexOf("##", 0);
				string sPre = "";
				string sPost = "";
				string sVariable = sVariableID;
				// Only a "##" after the first character is substituted; an ID starting with "##"
				// takes the single-value branch below.
				if (nPosHash > 0)
				{
					sPre = sVariableID.Substring(0, nPosHash);
					sPost = sVariableID.Substring(nPosHash+2);	
					//loop through a range 
					for (int nCount = iFrom + iCount, i=iFrom; i< nCount; i++)
					{
						if (nPosHash > 0)
						{
							// The placeholder becomes the index with at least two digits, so
							// "DC##04" with iFrom 1 and iCount 3 reads DC0104, DC0204 and DC0304;
							// indexes from 100 on give three digits.
							sVariable = sPre + i.ToString("D2") + sPost;
						}
						// Values are read in stored form, so a range never passes through display
						// conversion here.
						arrStr[i - iFrom] = GetCurrentValue(sVariable, true);
					}
					strArr.AddRange(arrStr);
				}
				else
				{
					string sValue = GetCurrentValue(sVariable, true);
					// Without a placeholder the single value is one space-separated array;
					// elements iFrom .. iFrom+iCount-1 are taken from it, and slots past its
					// last element are empty, so e.g. "a b" with iFrom 0 and iCount 3 gives
					// a, b, "".
					for (int nCount = iFrom + iCount, i = iFrom; i < nCount; i++)
					{
						arrStr[i - iFrom] = GetArrayIndexedData(sValue, i);
					}
					strArr.AddRange(arrStr);
				}
			}
			catch(Exception exception)
			{				
				Console.WriteLine(exception.Message);
				return null;
			}
			return strArr;
		}


		/// <summary>
		/// Get range values of the enumerated string, that is restrict the values to selected ( data to display )
		/// </summary>
		/// <param name="sSharedVar">shared Data variable string</param>
		/// <param name="nFrom">start position of the rangs start point</param>
		/// <param name="nCount">number of variable rows to take default data. </param>
		public StringCollection GetEnumRangeValue(string sSharedVar, int nFrom, int nCount)
		{
			StringCollection strArr = null;
			try
			{
				//check if array contains of indexing , if so, use to extract desired 
				int nIndexPosition = sSharedVar.IndexOf(":", 0);//-1 inidicates array with row index
				// A ":n" suffix selects element n of each space-separated stored value; for
				// example "DC##05:2" reads the range of "DC##05" and keeps element 2 of each. A
				// non-numeric suffix throws and the method returns null.
				int nIndex = 0;
				if(nIndexPosition != -1)
				{
					string strArrIndex = sSharedVar.Substring(nIndexPosition + 1);
					nIndex = Convert.ToInt32(strArrIndex);
					sSharedVar = sSharedVar.Remove(nIndexPosition, sSharedVar.Length - nIndexPosition);
				}


				// A null range result makes the later Count or foreach throw, which the catch
				// turns into null.
				StringCollection strValues = GetVariableRange(sSharedVar, nFrom, nCount);
				//check if the shared variable name has ## ( means that first values is truck scale
				//and values should start from current truck scale.
				int nPosHash = sSharedVar.IndexOf("##", 0);
				// The "##" is replaced by nFrom only to find one record, so the value group of the
				// first variable in the range is used for every entry.
				if (nPosHash != -1)
				{
					string sPre = sSharedVar.Substring(0, nPosHash);
					string sPost = sSharedVar.Substring(nPosHash+2);
					sSharedVar = sPre + nFrom.ToString("D2") + sPost;
				}

				//get corrsponding values for display
				int indexOfVarInFormTypeTable = GetVariableRecord(sSharedVar);
				if (indexOfVarInFormTypeTable < 0)
				{
					return null;
				}
				string sRow = string.Format("Values_Id = {0}", m_dtValues.Rows[indexOfVarInFormTypeTable]["Values_Id"].ToString());
				DataRow[] drGroup = m_dtValueGroup.Select(sRow);
				if (drGroup == null || drGroup.Length <= 0)
				{
					return null;
				}
				// Column 1 of the first group row is read here, by position rather than by name.
				string sharedatGroup = drGroup[0][1].ToString(); //valuegroup text 
				//get shared data text ( values like 0=use,1=Don't use) 
				int index = 0;
				int savedIndex = 0;
				string sSharedVal = "";
				Hashtable hashValues = new Hashtable();
				while (index != -1 && savedIndex < sharedatGroup.Length)
				{

					index = sharedatGroup.IndexOf(',', savedIndex);
					if (-1 == index)
					{
						sSharedVal = sharedatGroup.Substring(savedIndex, sharedatGroup.Length - savedIndex);
					}
					else
					{
						sSharedVal = sharedatGroup.Substring(savedIndex, index - savedIndex);
						savedIndex = index + 1;
					}
					string shdataActualValue = "";
					string shdataDispValue = "";
					if (!GetSharedDataActualAndDispValue(sSharedVal, ref shdataActualValue, ref shdataDispValue))
					{
						return null;
					}
					// A duplicate actual value makes Hashtable.Add throw and the whole call return
					// null; an empty group text adds no pairs, so every entry later becomes "".
					hashValues.Add(shdataActualValue, shdataDispValue);
				}

				strArr = new StringCollection(); 
				// Element extraction happens before the lookup, so each ":n" element, not the
				// whole array string, is matched against the pairs.
				if (nIndexPosition != -1)
				{
					for (int i = 0; i < strValues.Count; i++)
					{
						string sValue = strValues[i];
						sValue = GetArrayIndexedData(sValue, nIndex);
						strValues[i] = sValue;
					}
				}

				foreach (string sVal in strValues)
				{
					// The result has one entry per stored value, in range order; a value not in
					// the table becomes "".
					string sDataToAdd = (string) hashValues[sVal];
                    
					// The special handler sees the ID after "##" substitution, so "DC##07" only
					// matches its case when nFrom is 1.
					if (!GetSpecialEnumRangeHandler(sSharedVar, sVal, ref sDataToAdd))
					{
						strArr.Add("");
						continue;
					}

					if (hashValues.Contains(sVal))
					{
						strArr.Add(sDataToAdd);
					}
					else
					{
						strArr.Add("");
					} 
				}
			}
			catch (System.Exception)
			{
				return null;
			}
			return strArr;
		}

		/// <summary>
		/// Returns false to blank an entry; for "DC0107" a stored "0" is shown as empty instead of
		/// its display text. Every other ID and value returns true and leaves sData alone.
		/// </summary>
		private bool GetSpecialEnumRangeHandler(string sVar, string sEnum, ref string sData)
		{
			switch(sVar.ToUpper())
			{
				case "DC0107":
					if(sEnum == "0")
					{
						sData = "";
						return false;
					}
					break;


			}
			return true;
		}

		/// <summary>
		/// Returns element nPos of a value split on single spaces, or "" when there are fewer
		/// elements or nPos is negative.
		/// </summary>
		private string GetArrayIndexedData(string sData, int nPos)
		{
			int nStarted = 0;
			bool bExit = false;
			for (int nCounter = 0; ; nCounter++)
			{
				// The last element has no space after it, so the end of the text stands in for it
				// and the loop stops after checking it.
				int nSpaceNext = sData.IndexOf(" ", nStarted);
				if (nSpaceNext == -1)
				{
					nSpaceNext = sData.Length;
					bExit = true;
				}

				// Tracing "10 20 30" with nPos 1: element 0 ends at 2, the start moves to 3,
				// element 1 ends at 5 and "20" is returned. Two adjacent spaces yield an empty
				// element.
				if (nCounter == nPos)
				{
					return sData.Substring(nStarted, nSpaceNext - nStarted);
				}
				if (bExit)
				{
					break;
				}
				nStarted = nSpaceNext+1;

			}
			
			return "";
		}


		/// <summary>
		/// Get data from string like ( 0=use,)
		/// </summary>
		/// <param name="sharedData">string A=B</param>
		/// <param name="shdataActualValue"> A</param>
		/// <param name="shdataDispValue">B</param>
		public bool GetSharedDataActualAndDispValue(string sharedData, ref string shdataActualValue, ref string shdataDispValue)
		{
			try
			{
				//get values
				int trainingIndex = sharedData.IndexOf("=", 0);
				// Text without '=' returns false and leaves both ref arguments as passed; a null
				// string throws and is caught as false.
				if (trainingIndex < 0)
				{
					return false;
				}
				// Only the first '=' splits, so "a=b=c" gives actual "a" and display "b=c"; both
				// sides are trimmed, turning " 1=Storage" into "1" and "Storage".
				shdataActualValue = sharedData.Substring(0, trainingIndex); 
				shdataActualValue = shdataActualValue.Trim();
				trainingIndex ++;
				shdataDispValue = sharedData.Substring(trainingIndex, sharedData.Length -trainingIndex);
				shdataDispValue = shdataDispValue.Trim();
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}


		
		
		/// <summary>
		/// validates the selected value against the variable ID
		/// </summary>
		/// <param name="sVariableID">ID of the variable</param>
		/// <param name="sValue">Value to be validated</param>
		public bool ValidateData(string sForm, string sVariableID, string sValue)
		{
			// An ID without a record is rejected before any range check.
			int indexOfVarInFormTypeTable = GetVariableRecord(sVariableID);
			if (indexOfVarInFormTypeTable < 0)
			{
				return false;
			}

			string sId = sVariableID.Substring(0, 2);
            try
            {
			// Only for "90" IDs, the text from index 5 on, lowercased, is compared with
			// SHIFTVAL_VALUE; on a match the value must lie in 0.1 to 9.9. These IDs then also go
			// through the switch below.
			if (sId.Equals("90")) //CAL5
			{
				string sShift = sVariableID.Substring(5);
				switch (sShift.ToLower())
				{
					case SHIFTVAL_VALUE:
						double nVal = Convert.ToDouble(sValue);
						if (nVal < 0.1 || nVal > 9.9)
						{
							return false;
						}
						break;
				}

			}

			// IDs not listed in this switch pass with any value.
			string sID = sVariableID.ToLower();
                switch (sID)
                {
                    //NMMAX validate <xs0122>
                    case "xs0122":
                        {
                            // Integer check; for example "31" passes and "32" fails.
                            int nVal = Convert.ToInt32(sValue);
                            if ((nVal < 0) || (nVal > 31))
                            {
                                return false;
                            }
                            break;
                        }
                    //GAIN validate <99zr0105>, <99zr0205>, <99zr0305>, <99zr0405>, <99zr0505>
                    case "99zr0105":
                    case "99zr0205":
                    case "99zr0305":
                    case "99zr0405":
                    case "99zr0505":
                        {
                            // Decimal range 0 to 9.9 inclusive for these five IDs.
                            double dVal = Convert.ToDouble(sValue);
                            if ((dVal < 0) || (dVal > 9.9))
                            {
                                return false;
                            }
                            break;	
                        }
                    //CAL3,5.. validate <cs0114> <cs0214> <cs0314>  <cs0414> <cs0514>
                    case "cs0114":
                    case "cs0214":
                    case "cs0314":
                    case "cs0414":
                    case "cs0514":
                        {
                            // Same upper bound as above but a lower bound of 0.1, so "0" fails
                            // here.
                            double dVal = Convert.ToDouble(sValue);
                            if ((dVal < 0.1) || (dVal > 9.9))
                            {
                                return false;
                            }
                            break;
                        }
                    //SHIFT1..4, validate <cs0116> <cs0216> <cs0316>  <cs0416> <cs0516>
                    case "cs0116":
                    case "cs0216":
                    case "cs0316":
                    case "cs0416":
                    case "cs0516":
                        {
                            // Decimal range 0 to 99 inclusive.
                            double dVal = Convert.ToDouble(sValue);
                            if ((dVal < 0) || (dVal > 99))
                            {
                                return false;
                            }
                            break;
                        }
                    //CANID, validate <Ce0102> <Ce0202> <Ce0302> <Ce0402> <Ce0502>
                    case "ce0102":
                    case "ce0202":
                    case "ce0302":
                    case "ce0402":
                    case "ce0502":
                        {
                            // Integer range 2 to 24 inclusive; a decimal such as "3.5" fails to
                            // parse and is rejected.
                            int nVal = Convert.ToInt32(sValue);
                            if ((nVal < 2) || (nVal > 24))
                            {
                                return false;
                            }
                            break;
                        }
                    //TOLERANCE validate <ce0126> <ce0226> <ce0326>  <ce0426> <ce0526>
                    case "ce0126":
                    case "ce0226":
                    case "ce0326":
                    case "ce0426":
                    case "ce0526":
                        {
                            // Decimal range 0.1 to 2.0 inclusive.
                            double dVal = Convert.ToDouble(sValue);
                            if ((dVal < 0.1) || (dVal > 2.0))
                            {
                                return false;
                            }
                            break;
                        }
                    //freq,validate <99ce0127> <99ce0227> <99ce0327>  <99ce0427> <99ce0527>
                    case "99ce0127":
                    case "99ce0227":
                    case "99ce0327":
                    case "99ce0427":
                    case "99ce0527":
                        {
                            // Decimal range 0 to 2.0 inclusive.
                            double dVal = Convert.ToDouble(sValue);
                            if ((dVal < 0) || (dVal > 2.0))
                            {
                                return false;
                            }
                            break;
                        }
                    //rcr,validate <99ce0105> <99ce0205> <99ce0305>  <99ce0405> <99ce0505>
                    case "99ce0105":
                    case "99ce0205":
                    case "99ce0305":
                    case "99ce0405":
                    case "99ce0505":
                        try
                        {
                            string sWeight = "";
                            string sDivision = "";
                            // Only the numeric part returned by GetWeightAndUnit is checked; it
                            // must lie in 0 to 100000.
                            GetWeightAndUnit(sValue, out sWeight, out sDivision);
                            double dRow = Convert.ToDouble(sWeight);
                            double nVal = dRow;
                            if ((nVal < 0) || (nVal > 100000))
                            {
                                return false;
                            }
                            //get collect value 
                            string sTrkVal = sVariableID.Substring(4, 2);
                            string sVariableName = "99ce" + sTrkVal + "08";
                            string sCollect = GetCurrentValue(sVariableName, true);
                            double nCol = Convert.ToDouble(sCollect);
                            // The other value divided by the new weight must lie in 1 to 1000000;
                            // for example a stored 500 with a weight of 10 gives 50 and passes,
                            // while a weight of 1000 gives 0.5 and fails.
                            double nRcrVal = nCol / nVal;
                            if ((nRcrVal < 1) || (nRcrVal > 1000000))
                            {
                                return false;
                            }
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        break;
                    //dr, validate <99ce0106> <99ce0206> <99ce0306>  <99ce0406> <99ce0506>
                    case "99ce0106":
                    case "99ce0206":
                    case "99ce0306":
                    case "99ce0406":
                    case "99ce0506":
                        try
                        {
                            string sWeight = "";
                            string sDivision = "";
                            GetWeightAndUnit(sValue, out sWeight, out sDivision);
                            double dRow = Convert.ToDouble(sWeight);
                            double nVal = dRow;
                            if ((nVal < 0) || (nVal > 100000))
                            {
                                return false;
                            }

                            //get delivery value 
                            string sTrkVal = sVariableID.Substring(4, 2);
                            // Same pattern as above, with "99ce0306" checked against the stored
                            // "99ce0309".
                            string sVariableName = "99ce" + sTrkVal + "09";
                            string sDel = GetCurrentValue(sVariableName, true);
                            double nDel = Convert.ToDouble(sDel);
                            double nDrVal = nDel / nVal;
                            if ((nDrVal < 1) || (nDrVal > 1000000))
                            {
                                return false;
                            }
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        break;
                    //target, validate <99ce0107> <99ce0207> <99ce0307>  <99ce0407> <99ce0507>
                    case "99ce0107":
                    case "99ce0207":
                    case "99ce0307":
                    case "99ce0407":
                    case "99ce0507":
                        try
                        {
                            string sWeight = "";
                            string sDivision = "";
                            GetWeightAndUnit(sValue, out sWeight, out sDivision);
                            double dRow = Convert.ToDouble(sWeight);
                            double nVal = dRow;
                            if ((nVal < 0) || (nVal > 100000))
                            {
                                return false;
                            }

                            //get d min value 
                            string sTrkVal = sVariableID.Substring(4, 2);
                            // Same pattern, with "99ce0307" checked against the stored "99ce0310".
                            string sVariableName = "99ce" + sTrkVal + "10";
                            string sDmin = GetCurrentValue(sVariableName, true);
                            double nDmin = Convert.ToDouble(sDmin);
                            double ndmVal = nDmin / nVal;
                            if ((ndmVal < 1) || (ndmVal > 1000000))
                            {
                                return false;
                            }
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        break;
                    //preset1..15 validate <99ce0108>~<99ce0110> <99ce0208>~<99ce0210> <99ce0308>~<99ce0310> <99ce0408>~<99ce0410> <99ce0508>~<99ce0510>
                    case "99ce0108":
                    case "99ce0208":
                    case "99ce0308":
                    case "99ce0408":
                    case "99ce0508":
                    case "99ce0109":
                    case "99ce0209":
                    case "99ce0309":
                    case "99ce0409":
                    case "99ce0509":
                    case "99ce0110":
                    case "99ce0210":
                    case "99ce0310":
                    case "99ce0410":
                    case "99ce0510":
                        {
                            // Plain decimal range 0 to 1000000, with no check against other
                            // variables.
                            double dVal = Convert.ToDouble(sValue);
                            if ((dVal < 0) || (dVal > 1000000))
                            {
                                return false;
                            }
                            break;
                        }
                    //valve delayopen,valve delay close, sheet, CANID_D, tolerance from <ce0132> <ce0232> <ce0332>  <ce0432> <ce0532>
                    case "ce0132":
                    case "ce0232":
                    case "ce0332":
                    case "ce0432":
                    case "ce0532":
                        {
                            // Integer range 0 to 99 inclusive.
                            int nVal = Convert.ToInt32(sValue);
                            if ((nVal < 0) || (nVal > 99))
                            {
                                return false;
                            }
                            break;
                        }
                    case "pl0101":
                        {
                            int nVal = Convert.ToInt32(sValue);
                            // The allowed range depends on the form: 0 to 59, 1 to 99 or 1 to 127
                            // for the three named forms; any other form only needs an integer.
                            if (sForm == "CommPLCInterfaceABRIO")
                            {
                                if (nVal < 0 || nVal > 59)
                                {
                                    return false;
                                }
                            }
                            else if (sForm == "CommPLCInterfaceControlNet")
                            {
                                if (nVal < 1 || nVal > 99)
                                {                                    
                                    return false;
                                }
                            }
                            else if (sForm == "CommPLCInterfaceProfibus")
                            {
                                if (nVal < 1 || nVal > 127)
                                {
                                    return false;
                                }
                            }                            
                            break;
                        }
                }
            }
			catch (System.Exception exception)
			{
				Console.WriteLine(" IND780 ValidateData " + exception.Message );
				return false;
			}
			// Reached when no range check failed or the ID has no check.
			return true;
		}

		/// <summary>
		/// Set the variable for the specified array index ( for single posistion variable index 0)
		/// </summary>
		/// <param name="sVariableID">Variable ID</param>
		/// <param name="nArrayIndex">0 based index</param>
		/// <param name="sValue">Value to set for array position</param>
		public bool SetVariable(string sVariableID, int nArrayIndex, string sValue)
		{
			try
			{
				//check the permission of variable, only allow if the permission is A
				string sVariableName;
				string sVariableIDs;
				string sVariableLength;
				string sPermission;
				int nArrayLength;
				string sRows;
				int nRows;
				bool bIsProductVar;
				string sActions;
				string sSubLngRows;
				// Unknown variables are rejected; of the returned info only the permission and
				// nArrayLength are used below.
				if(!GetVariableInfo(sVariableID, out sVariableName, out sVariableIDs, out sVariableLength,
					out sPermission, out nArrayLength, out sRows, out nRows, out bIsProductVar, 
					out sActions, out sSubLngRows))
				{
					return false;
				}
				//retrieve current value ( collection of array rows)
				string sCurrentValue = GetCurrentValue(sVariableID, true);
				// The element is spliced into the current stored value, so an empty current value
				// cannot be edited.
				if (sCurrentValue.Length <= 0)
				{
					return false;
				}
                sPermission = sPermission.ToUpper();
				// Only these three permission codes, compared in uppercase, allow a write.
				if (sPermission != "ABY" && sPermission != "ABL" && sPermission != "AL")
				{
					return false;
				}
				//replace value at selected index
				if (nArrayIndex > 0) //replace in Value string at proper index
				{
					// Each pass finds the next space; when i reaches nArrayIndex - 1 that space is
					// the one before the target element.
					for(int nSpaceFrom = 0, i = 0; i < nArrayLength;i ++)
					{
						int nSpaceNext = sCurrentValue.IndexOf(" " , nSpaceFrom);
						// No space before element nArrayIndex: the element is not there.
						if (nSpaceNext < 0)
							return false;
						if (i == nArrayIndex - 1)
						{//if index matches, replace
							// Splices sValue in after the space that precedes element nArrayIndex,
							// in place of the old element, which runs to the next space.
							int nSpaceAfter = sCurrentValue.IndexOf(" ", nSpaceNext + 1);
							// Tracing "5 6 7" with index 1: the first space is at 1, the next at
							// 3, so the result is "5 " + sValue + " 7"; with index 2 there is no
							// later space and the result is "5 6 " + sValue.
							string sComplete = sCurrentValue.Substring(0, nSpaceNext+1) + sValue
								+ (nSpaceAfter < 0 ? "" : sCurrentValue.Substring(nSpaceAfter));
							// The rebuilt string is written through the two-argument SetVariable
							// overload and its result is returned.
							return SetVariable(sVariableID,sComplete);
						}
						nSpaceFrom = nSpaceNext +1;
					}
				}
				else //replace in Value string at positions
				{
					// Any index of 0 or below takes this branch and replaces the first element.
					int nSpaceNext = sCurrentValue.IndexOf(" ", 0);
					// Element 0 path: keeps the tail from the first space on.
					string sComplete = sValue + (nSpaceNext < 0 ? "" : sCurrentValue.Substring(nSpaceNext));
					return SetVariable(sVariableID,sComplete);
					
				}
			}
			catch (System.Exception exception)
			{
				Console.WriteLine("IND780.cs SetVariable(string sVariableID, int nArrayIndex, string sValue) " + exception.Message );
			}
			// Reached only after an exception is logged, so a write that threw reports false.
			return false;
		}

        /// <summary>
        /// Produces the ASCII bytes of the character's decimal code, not of the character itself;
        /// for example 'A' has code 65, giving the bytes of "65", and a code of 233 gives the three
        /// bytes of "233".
        /// </summary>
        public static byte[] GetABytesFromChar(char ch)
		{
			int nASCIICode = ch;
			string sTemp = nASCIICode.ToString();
			return System.Text.Encoding.ASCII.GetBytes(sTemp);

		}
    }
}
