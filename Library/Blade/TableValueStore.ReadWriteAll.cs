using System;
using System.IO;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Collections.Specialized;
using InsiteSecurity;

namespace Blade
{
	// classes
	public partial class TableValueStore
	{
		public delegate bool OnProductTalkHandler(int iID, string sData);
		public delegate void OnSendStringToTerminal(string sData);
		public delegate void OnSendBytesToTerminal(byte[] byData, int iLen);
		public delegate string GetMultilingualComboValues(string sData);

		struct TableColumn
		{
			public string sName;
			public string sSharedVar;
			public string sType;
			public int    nStartPos;
		};

		enum EXCALTABLES
		{
			TABLE_NO_TABLE       = 0,
			TABLE_CALFREE1       =	1,
			TABLE_CALFREE2       =	2,
			TABLE_CALFREE3       =	3,
			TABLE_CALFREE4       =	4,
			TABLE_TARETABLE      =	5,
			TABLE_TARGETTABLE    =	6,
			TABLE_SHIFTVAL1      =	7,
			TABLE_SHIFTVAL2      = 8,
			TABLE_SHIFTVAL3      =	9,
			TABLE_SHIFTVAL4      =	10,
			TABLE_ALIBI          =	11,
			TABLE_MAINTENANCE    =	12,
			TABLE_ERROR          =	13,
			TABLE_CALTEST1       =	14,
			TABLE_CALTEST2       =	15,
			TABLE_CALTEST3       =	16,
			TABLE_CALTEST4       =	17,
			TABLE_CHANGE         =	18,
			TABLE_DISCRETE_INPUT =	19,
			TABLE_DISCRETE_OUTPUT =	20
		};

		// Reply codes of the terminal, as ProcessDataFromTerminal maps them.
		enum RESPONSE_COMMAND
		{
			PROMPT, HELP, LOGIN, PASS, CLOSE, USER,
			ERROR_SYNTAX, ERROR_CMD_NOT_FOUND, ERROR_ACCESS, ERROR_READWRITE
		};

		// Data types of the product definition's Terminal.Type column.
		enum VARIABLE_DATA
		{
			BOOLEAN, BYTE, USHORT, LONG, ULONG, FLOAT, DOUBLE,
			ARRAY_OF_BYTE, ARRAY_OF_BOOLEAN, ARRAY_OF_LONG, STRING, STRUCT
		};

		/// <summary>
		/// Rebuilds the per-cell shift table only when the terminal's cell count differs from the
		/// current row count, so user edits survive when the count is unchanged.
		/// </summary>
		private bool CreateShiftList(int nScale, DataTable dShiftTable)
		{
			string sNoOfPowerCells,sCell;
			StringCollection strCol = null;
			DataRow dShiftRow;
			int nPowerCells;
			double dTemp, dNewVal;
			string sPowerCells = "CE" + nScale.ToString("D2") + "02";
			string sCellsList = "CX" + nScale.ToString("D2") + "01";

			// get number of cells
			sNoOfPowerCells = GetCurrentValue(sPowerCells, true);
			// Falls back to 24 cells when the count variable is empty or not numeric; the catch
			// sets the same value again.
			nPowerCells = 24;
			try
			{
				nPowerCells = Convert.ToInt32(sNoOfPowerCells);
			}
			catch(Exception e)
			{
				nPowerCells = 24;
				Console.WriteLine(" IND780 CreateShiftList "+ e.Message);
			}

			// Equal counts return early without reading the value list again, so the table keeps
			// what it holds.
			if(nPowerCells == dShiftTable.Rows.Count)
				return true;

			// if not the same fill the table rows accordingly 
			sCell = GetCurrentValue(sCellsList, true);
			// Clearing before refilling means all rows are rebuilt with numbers 1..n in order,
			// matching the index into the parsed value list.
			dShiftTable.Rows.Clear();

			for(int i = 0; i<nPowerCells; i++)
			{
				dShiftRow = dShiftTable.NewRow();
				dShiftRow["Cell"] = i+1;
				dShiftTable.Rows.Add(dShiftRow);
			}

			// strCol holds one entry per cell; a missing or unparseable entry falls through to the
			// catch and becomes 0.0 for that cell.
			ParseShiftListValue(sCell, ref strCol);
			for(int i=0; i < nPowerCells; i++)
			{
				try
				{
					dTemp = Convert.ToDouble(strCol[i]);
					// The terminal stores each shift value scaled by 2^24; for example 16777216
					// becomes 1.0 and 8388608 becomes 0.5.
					dNewVal = dTemp/16777216.0;
				}
				catch(Exception e)
				{
					Console.WriteLine(e.Message);
					dNewVal = 0.0;
				}

				int nIndex = i+1;
				dShiftTable.Rows[i]["Cell"] =nIndex;
				dShiftTable.Rows[i][SHIFTVAL_VALUE] = dNewVal.ToString();
			}

			return true;
		}

		/// <summary>
		/// Creates the two-column shift table for scales 1 to 4 on first use, then fills it; any
		/// other scale number does nothing and reports success.
		/// </summary>
		private bool CreateShiftList(int nScale)
		{
			switch (nScale)
			{
				case 1:
					// create new if not existing
					if(m_dtShiftVal1 == null)
					{
						m_dtShiftVal1 = new DataTable("ShiftVal");
						m_dtShiftVal1.Columns.Add("Cell", typeof(System.Int32));
						m_dtShiftVal1.Columns.Add(SHIFTVAL_VALUE, typeof(System.String));
					}
					return CreateShiftList(1, m_dtShiftVal1);
				case 2:
					// create new if not existing
					if(m_dtShiftVal2 == null)
					{
						m_dtShiftVal2 = new DataTable("ShiftVal");
						m_dtShiftVal2.Columns.Add("Cell", typeof(System.Int32));
						m_dtShiftVal2.Columns.Add(SHIFTVAL_VALUE, typeof(System.String));
					}
					return CreateShiftList(2, m_dtShiftVal2);
				case 3:
					// create new if not existing
					if(m_dtShiftVal3 == null)
					{
						m_dtShiftVal3 = new DataTable("ShiftVal");
						m_dtShiftVal3.Columns.Add("Cell", typeof(System.Int32));
						m_dtShiftVal3.Columns.Add(SHIFTVAL_VALUE, typeof(System.String));
					}
					return CreateShiftList(3, m_dtShiftVal3);
				case 4:
					// create new if not existing
					if(m_dtShiftVal4 == null)
					{
						m_dtShiftVal4 = new DataTable("ShiftVal");
						m_dtShiftVal4.Columns.Add("Cell", typeof(System.Int32));
						m_dtShiftVal4.Columns.Add(SHIFTVAL_VALUE, typeof(System.String));
					}
					return CreateShiftList(4, m_dtShiftVal4);
				default:
					return true;
			}
		}

		/// <summary>
		/// Creates an empty four-column test table for scales 1 to 4 only if none exists yet; rows
		/// are not added here, and other scale numbers are ignored.
		/// </summary>
		private bool CreateCalTestTable(int nScale)
		{
			switch (nScale)
			{
				case 1:
					// create new if not existing
					if(m_dtCalTest1 == null)
					{
						m_dtCalTest1 = new DataTable("CalFREE");
						m_dtCalTest1.Columns.Add(CALTEST_STEP, typeof(System.String));
						m_dtCalTest1.Columns.Add(CALTEST_TESTLOAD, typeof(System.String));
						m_dtCalTest1.Columns.Add(CALTEST_TOLERANCE, typeof(System.String));
						m_dtCalTest1.Columns.Add(CALTEST_PROMPT, typeof(System.String));
					}
					break;

				case 2:
					// create new if not existing
					if(m_dtCalTest2 == null)
					{
						m_dtCalTest2 = new DataTable("CalFREE");
						m_dtCalTest2.Columns.Add(CALTEST_STEP, typeof(System.String));
						m_dtCalTest2.Columns.Add(CALTEST_TESTLOAD, typeof(System.String));
						m_dtCalTest2.Columns.Add(CALTEST_TOLERANCE, typeof(System.String));
						m_dtCalTest2.Columns.Add(CALTEST_PROMPT, typeof(System.String));
					}
					break;

				case 3:
					// create new if not existing
					if(m_dtCalTest3 == null)
					{
						m_dtCalTest3 = new DataTable("CalFREE");
						m_dtCalTest3.Columns.Add(CALTEST_STEP, typeof(System.String));
						m_dtCalTest3.Columns.Add(CALTEST_TESTLOAD, typeof(System.String));
						m_dtCalTest3.Columns.Add(CALTEST_TOLERANCE, typeof(System.String));
						m_dtCalTest3.Columns.Add(CALTEST_PROMPT, typeof(System.String));
					}
					break;

				case 4:
					// create new if not existing
					if(m_dtCalTest4 == null)
					{
						m_dtCalTest4 = new DataTable("CalFREE");
						m_dtCalTest4.Columns.Add(CALTEST_STEP, typeof(System.String));
						m_dtCalTest4.Columns.Add(CALTEST_TESTLOAD, typeof(System.String));
						m_dtCalTest4.Columns.Add(CALTEST_TOLERANCE, typeof(System.String));
						m_dtCalTest4.Columns.Add(CALTEST_PROMPT, typeof(System.String));
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Creates the table on first use with m_nCalFreeCount rows numbered from 1; an existing
		/// table is left as it is, so a later change of the count does not resize it.
		/// </summary>
		private bool CreateCalFREETable(int nScale)
		{
			int i,cell;
			DataRow dCalRow;
			switch (nScale)
			{
				case 1:
					// create new if not existing
					if(m_dtCalFree1 == null)
					{
						m_dtCalFree1 = new DataTable("CalFREE");
						m_dtCalFree1.Columns.Add("Cell", typeof(System.Int32));
						m_dtCalFree1.Columns.Add(CALFREE_SERIAL, typeof(System.String));
						m_dtCalFree1.Columns.Add(CALFREE_OUTPUT, typeof(System.Double));

						for(i=0; i<m_nCalFreeCount; i++)
						{
							dCalRow = m_dtCalFree1.NewRow();
							cell = i+1;
							dCalRow["Cell"] = cell;
							m_dtCalFree1.Rows.Add(dCalRow);
						}
					}
					break;

				case 2:
					// create new if not existing
					if(m_dtCalFree2 == null)
					{
						m_dtCalFree2 = new DataTable("CalFREE");
						m_dtCalFree2.Columns.Add("Cell", typeof(System.Int32));
						m_dtCalFree2.Columns.Add(CALFREE_SERIAL, typeof(System.String));
						m_dtCalFree2.Columns.Add(CALFREE_OUTPUT, typeof(System.Double));
						for(i=0; i<m_nCalFreeCount; i++)
						{
							dCalRow = m_dtCalFree2.NewRow();
							cell = i+1;
							dCalRow["Cell"] = cell;
							m_dtCalFree2.Rows.Add(dCalRow);
						}
					}
					break;

				case 3:
					// create new if not existing
					if(m_dtCalFree3 == null)
					{
						m_dtCalFree3 = new DataTable("CalFREE");
						m_dtCalFree3.Columns.Add("Cell", typeof(System.Int32));
						m_dtCalFree3.Columns.Add(CALFREE_SERIAL, typeof(System.String));
						m_dtCalFree3.Columns.Add(CALFREE_OUTPUT, typeof(System.Double));
						for(i=0; i<m_nCalFreeCount; i++)
						{
							dCalRow = m_dtCalFree3.NewRow();
							cell = i+1;
							dCalRow["Cell"] = cell;
							m_dtCalFree3.Rows.Add(dCalRow);
						}
					}
					break;

				case 4:
					// create new if not existing
					if(m_dtCalFree4 == null)
					{
						m_dtCalFree4 = new DataTable("CalFREE");
						m_dtCalFree4.Columns.Add("Cell", typeof(System.Int32));
						m_dtCalFree4.Columns.Add(CALFREE_SERIAL, typeof(System.String));
						m_dtCalFree4.Columns.Add(CALFREE_OUTPUT, typeof(System.Double));
						for(i=0; i<m_nCalFreeCount; i++)
						{
							dCalRow = m_dtCalFree4.NewRow();
							cell = i+1;
							dCalRow["Cell"] = cell;
							m_dtCalFree4.Rows.Add(dCalRow);
						}
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Writes the shift table back as one space-separated list, reversing the 2^24 scaling; for
		/// example 0.5 is sent as 8388608.
		/// </summary>
		private void UpdateShiftValues(int nScale, DataTable dtTable)
		{
			string sValue, sVarName, sValueList;
			int rows, i;
			double dTemp;
			double temp;

			rows = dtTable.Rows.Count;
			sValueList = "";
			for(i=0; i<rows; i++)
			{
				sValue  = dtTable.Rows[i][SHIFTVAL_VALUE].ToString();
				if(sValue.Trim().Length <= 0)
					sValue = "0";
				temp = Convert.ToDouble(sValue);
				dTemp = temp * 16777216.0;
				sValueList += dTemp.ToString();
				sValueList += " ";
			}
			// Pads the list with zeros up to MAX_POWERCELLS so the terminal always gets a
			// full-length list, whatever the number of rows.
			for(; i<MAX_POWERCELLS; i++)
			{
				sValueList += "0";
				sValueList += " ";
			}
			sValueList.Trim();
			// Same variable name pattern that CreateShiftList reads, so a round trip goes to the
			// same scale's list.
			sVarName = "CX" + nScale.ToString("D2") + "01";
			SetVariable(sVarName, sValueList);
		}

		/// <summary>
		/// Pushes the table currently marked as loaded to the terminal. The sTable argument is not
		/// used to choose the table; it is overwritten and used as a select filter, and an empty
		/// one marks a log reset. Any exception is logged and swallowed.
		/// </summary>
		public void UpdateTable(string sTable)
		{
			try
			{
				int i, length;
				string cmd;
				int nLength, nFilesCount, len;
				DataRow[] found;
				string sSize, sID;
				int chanIdx;
				string sNumber, sVarName, sValue;
				int nChanIdx;
				bool bSuccess;
				FileStream fStream;
				StreamWriter sWriter;
				DataRowCollection dtRows;
				DataRow dRow;
				string sStdLine;
				FileStream fStreamT;
				StreamWriter sWriterT;
				DataRowCollection dtRowsT;
				DataRow dRowT;
				string sTareLine;
				EXCALTABLES nExcalTable;
	
				nExcalTable = m_nLoadedTable;
			
				switch(nExcalTable)
				{
					case EXCALTABLES.TABLE_DISCRETE_INPUT:
					case EXCALTABLES.TABLE_DISCRETE_OUTPUT:
						nFilesCount = 0;
						// Only rows with a location are turned into logic lines.
						sTable = "Location<> ''";
						found = m_dtDIOInputTable.Select(sTable);
						nLength = found.Length;
						nFilesCount += nLength;
						// Logic lines are numbered from 02 upward; slot 01 is kept for the line
						// count written at the end.
						nChanIdx = 2;
						for(len = 0; len < nLength; len++)
						{
							sVarName = "ll01" + nChanIdx.ToString("D2");
							sValue  = found[len][DIO_POLARITY].ToString();
							// A "+" polarity moves the input as is; any other value gives the
							// inverted move.
							if(sValue == "+")
								cmd = "RUNGMOV";
							else
								cmd = "RUNGMVNOT";

							// Location has the form "a.b.c". When a is 0 the point is local,
							// addressed by b and c; otherwise it is remote, addressed by a and c.
							// A location with fewer than two dots throws and ends the whole
							// update.
							sValue = found[len][DIO_LOCATION].ToString();
							i =  sValue.IndexOf(".");
							sNumber = sValue.Substring(0,i);
							chanIdx = Convert.ToInt32(sNumber);
							sValue = sValue.Substring(i+1);
							i = sValue.IndexOf(".");
							sNumber = sValue.Substring(0, i);
							length = Convert.ToInt32(sNumber); 
							sValue = sValue.Substring(i+1);
							sNumber = sValue;
							i = Convert.ToInt32(sNumber);
							if(chanIdx == 0)
								sNumber = "di" + length.ToString("D2") + i.ToString("D2");
							else
								sNumber = "ri" + chanIdx.ToString("D2") + i.ToString("D2");
							cmd = cmd + " " + sNumber;
							sID = "";
							sID = found[len][DIO_CHANNEL_INDEX].ToString();
							sSize = found[len][DIO_ASSN_INDEX].ToString();
							length = Convert.ToInt32(sID);
							// A positive channel index replaces the "[xx]" placeholder in the
							// assignment with two digits; for example 3 gives "03".
							if(length > 0)
								sNumber = sSize.Replace("[xx]",length.ToString("D2"));
							else
								sNumber = sSize;
							cmd = cmd + "," + sNumber;
							SetVariable(sVarName, cmd);
							nChanIdx++;
						}

						// Output lines carry on from the input numbering, so inputs, outputs and
						// extra lines form one run of slots.
						found = m_dtDIOOutputTable.Select(sTable);
						nLength = found.Length;
						nFilesCount += nLength;
						for(len = 0; len < nLength; len++)
						{
							sVarName = "ll01" + nChanIdx.ToString("D2");
							cmd = "RUNGMOV";

							sValue = found[len][DIO_LOCATION].ToString();
							i =  sValue.IndexOf(".");
							sNumber = sValue.Substring(0,i);
							chanIdx = Convert.ToInt32(sNumber);
							sValue = sValue.Substring(i+1);
							i = sValue.IndexOf(".");
							sNumber = sValue.Substring(0, i);
							length = Convert.ToInt32(sNumber); 
							sValue = sValue.Substring(i+1);
							sNumber = sValue;
							i = Convert.ToInt32(sNumber) ;
							// Output points 1 to 4 are shifted up by four, so output 1 is
							// addressed as point 05.
							if(i < 5)
								i = i+4;
							if(chanIdx == 0)
								sNumber = "di" + length.ToString("D2") + i.ToString("D2");
							else
								sNumber = "ri" + chanIdx.ToString("D2") + i.ToString("D2");
							cmd = cmd + " " + sNumber;
							sID = "";
							sID = found[len][DIO_CHANNEL_INDEX].ToString();
							sSize = found[len][DIO_ASSN_INDEX].ToString();
							length = Convert.ToInt32(sID);
							if(length > 0)
								sNumber = sSize.Replace("[xx]", length.ToString("D2"));
							else
								sNumber = sSize;
							cmd = cmd + "," + sNumber;
							SetVariable(sVarName, cmd);
							nChanIdx++;
						}

						// for each entry in table, send a command
						sTable = "DIOValidity= 3";
						found = m_dtDIOTable.Select(sTable);
						nLength = found.Length;
						nFilesCount += nLength;
						for(len = 0; len < nLength; len++)
						{
							sVarName = "ll01" + nChanIdx.ToString("D2");
							sValue  = found[len][DIO_ORIG_VALUE].ToString();
							SetVariable(sVarName, sValue);
							nChanIdx++;
						}

						// Slot 01 gets the total number of lines written, for example 2 inputs, 1
						// output and 3 extra lines give "6".
						sVarName = "ll0101";
						sValue = nFilesCount.ToString();
						SetVariable(sVarName,sValue);
						break;
	
					// change
					case EXCALTABLES.TABLE_CHANGE:
						// Only a reset (empty sTable) sends the emptied log, as on the IND560;
						// leaving the log's form sends nothing.
						if(TerminalConnected == true && sTable.Trim().Length <= 0)
						{
							cmd = WorkingDir + ",Change.csv" + ",\\Terminal\\his,Change.csv" + ",False";
							// Command 32 copies the local file to the terminal path. On failure
							// the method returns at once, keeping the local file and the
							// loaded-table marker.
							bSuccess = productTalkHandler(32, cmd);
							if(bSuccess == false)
								return;
							// The local CSV is removed only after a successful transfer.
							File.Delete(WorkingDir + "\\Change.csv");
						}
						break;

					// error
					case EXCALTABLES.TABLE_ERROR:
						if(TerminalConnected == true && sTable.Trim().Length <= 0)
						{
							cmd = WorkingDir + ",Error.csv" + ",\\Terminal\\his,Error.csv" + ",False";
							bSuccess = productTalkHandler(32, cmd);
							if(bSuccess == false)
								return;
							File.Delete(WorkingDir + "\\Error.csv");
						}
						break;

					// maintenance table
					case EXCALTABLES.TABLE_MAINTENANCE:
						if(TerminalConnected == true && sTable.Trim().Length <= 0)
						{
							cmd = WorkingDir + ",Maintenance.csv" + ",\\Terminal\\his,Maintenance.csv" + ",False";
							bSuccess = productTalkHandler(32, cmd);
							if(bSuccess == false)
								return;
							File.Delete(WorkingDir + "\\Maintenance.csv");
						}
						break;
					
					// shift value 1
					case EXCALTABLES.TABLE_SHIFTVAL1:
						UpdateShiftValues(1, m_dtShiftVal1);
						break;

					// shift value 2
					case EXCALTABLES.TABLE_SHIFTVAL2:
						UpdateShiftValues(2, m_dtShiftVal2);
						break;

					// shift value 3
					case EXCALTABLES.TABLE_SHIFTVAL3:
						UpdateShiftValues(3, m_dtShiftVal3);
						break;

					// shift value 4
					case EXCALTABLES.TABLE_SHIFTVAL4:
						UpdateShiftValues(4, m_dtShiftVal4);
						break;	
		
					// fixed tare table
					case EXCALTABLES.TABLE_TARETABLE:
						// Each row is written as nine quoted fields, and the last three are always
						// empty. No quoting is added inside the values, so a value that contains a
						// quote character changes the field layout.
						if(TerminalConnected == true)
						{
							cmd = WorkingDir + "\\Standard_a1.csv";
							fStream = new FileStream(cmd, FileMode.Create);
							sWriter = new StreamWriter(fStream);
							dtRows = m_dtTareTable.Rows;
							for(len=0; len<dtRows.Count; len++)
							{
								dRow = dtRows[len];
								sStdLine = "\"" + dRow["ID"].ToString() +"\",";
								sStdLine +=	"\"" + dRow["Description"].ToString() +"\",";
								sStdLine +=	"\"" + dRow[TARE_TAREWT].ToString() +"\",";
								sStdLine +=	"\"" + dRow["Units"].ToString() +"\",";
								sStdLine +=	"\"" + dRow["N"].ToString() + "\",";
								sStdLine +=	"\"" + dRow[TARE_TOTALWT].ToString() +"\",";
								sStdLine +=	"\"\",";
								sStdLine +=	"\"\",";
								sStdLine +=	"\"\"";
 
								sWriter.WriteLine(sStdLine);
							}
							sWriter.Flush();
							sWriter.Close();

							cmd = WorkingDir + ",Standard_a1.csv" + ",\\Terminal\\Tables,Standard_a1.csv" + ",False";
							bSuccess = productTalkHandler(32, cmd);
							if(bSuccess == false)
								return;
							File.Delete(WorkingDir + "\\Standard_a1.csv");
						}
						else if(m_dtTareTable != null)
							m_dtTareTable.AcceptChanges();
						break;
		
					// fixed target table
					case EXCALTABLES.TABLE_TARGETTABLE:
						if(TerminalConnected == true)
						{
							cmd = WorkingDir + "\\Standard_a2.csv";
							fStreamT = new FileStream(cmd, FileMode.Create);
							sWriterT = new StreamWriter(fStreamT);
							dtRowsT = m_dtTargetTable.Rows;
							for(len=0; len<dtRowsT.Count; len++)
							{
								dRowT = dtRowsT[len];
								// Same nine-field layout as the tare file, but holding target,
								// tolerance, fine and spill values.
								sTareLine = "\"" + dRowT["ID"].ToString() +"\",";
								sTareLine +=	"\"" + dRowT["Description"].ToString() +"\",";
								sTareLine +=	"\"" + dRowT[TARGET_TARGET].ToString() +"\",";
								sTareLine +=	"\"" + dRowT["Units"].ToString() +"\",";
								sTareLine +=	"\"" + dRowT[TARGET_MTOL].ToString() + "\",";
								sTareLine +=	"\"" + dRowT[TARGET_PTOL].ToString() +"\",";
								sTareLine +=	"\"" + dRowT[TARGET_FINE].ToString() +"\",";
								sTareLine +=	"\"" + dRowT[TARGET_SPILL].ToString() +"\",";
								sTareLine +=	"\"\"";
 
								sWriterT.WriteLine(sTareLine);
							}
							sWriterT.Flush();
							sWriterT.Close();

							cmd = WorkingDir + ",Standard_a2.csv" + ",\\Terminal\\Tables,Standard_a2.csv" + ",False";
							bSuccess = productTalkHandler(32, cmd);
							if(bSuccess == false)
								return;
							File.Delete(WorkingDir + "\\Standard_a2.csv");
						}
						else if(m_dtTargetTable != null)
							m_dtTargetTable.AcceptChanges();
						break;

					case EXCALTABLES.TABLE_CALFREE1:
						break;

					case EXCALTABLES.TABLE_CALFREE2:
						break;

					case EXCALTABLES.TABLE_CALFREE3:
						break;

					case EXCALTABLES.TABLE_CALFREE4:
						break;

					default:
						break;
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("IND780 UpdateTable " + e.Message);
			}
			
			// Clears the loaded-table marker on every path except the early returns after a failed
			// transfer, so a second call without reloading sends nothing.
			m_nLoadedTable = EXCALTABLES.TABLE_NO_TABLE;
		}

		
		//----------------------   Public Member Functions  ------------------------------- //
		#region ==================   Public Member Functions  ===================== //
		//
		//	Summary:
		//		Property gets and sets the value for the device server name.
		//
		//	Parameters:
		//		string -  device server name to be set, return device server name
		//
		//	Returns:
		//		string - device server name
		//
		public string ServerName
		{
			get
			{
				return m_sServerName;
			}
			set
			{
				m_sServerName = value;
			}
		}

		//
		//	Summary:
		//		Function reads all variables from the terminal.
		//
		//	Parameters:
		//		NONE
		//
		//	Returns:
		//		void
		//
		public void ReadAllFromTerminal()
		{
			// Local values are cleared first, so after this call each value comes only from this
			// read.
			ClearConfigDetails();

			try
			{
				DataSet ds = new DataSet();
				// The group, variable-group and variable structure comes from the encrypted reset
				// file, which is decrypted into a fresh DataSet.
				SecurityUtils.DecryptFile(ds, m_sResetXMLFile);
				DataTable dGroupTable = ds.Tables["Group"];
				DataTable dVarGroupTable = ds.Tables["VarGroup"];
				DataTable dVariableTable = ds.Tables["Variable"];

				int groups = dGroupTable.Rows.Count;
				String sGroupName = "";

				for(int i=0; i<groups; i++)
				{
					sGroupName = dGroupTable.Rows[i]["Name"].ToString();
					// Single quotes are doubled because the name is placed inside a
					// DataTable.Select string literal.
					string sSearchCriteria = "Name = '" + sGroupName.Replace("'", "''") + "'";
					DataRow[] foundRows = dGroupTable.Select(sSearchCriteria);				
					if(foundRows != null && foundRows.Length > 0)
					{
						sSearchCriteria = "Group_Id = "+ foundRows[0]["Group_Id"];
						foundRows = dVarGroupTable.Select(sSearchCriteria);
						if(foundRows != null && foundRows.Length > 0)
						{
							int varGroups = foundRows.Length;
							string sInstance, sVarName, sInstanceNumber, sAppVarName;
							int nInstance;
							for(int j=0; j<varGroups; j++)
							{
								sInstance = foundRows[j]["Instance"].ToString();	
								// "NA" marks a variable with one instance; otherwise the variable
								// is read once for each instance 1..n, with the placeholder
								// replaced by two digits.
								if(sInstance == "NA")
									nInstance = 0;
								else
									nInstance = Convert.ToInt32(sInstance);

								sSearchCriteria = "VarGroup_Id = " +  foundRows[j]["VarGroup_Id"];
								DataRow[] foundVariableRows = dVariableTable.Select(sSearchCriteria);
								if(foundVariableRows != null && foundVariableRows.Length > 0)
								{
									int nVariable = foundVariableRows.Length;
									for(int k=0; k<nVariable; k++)
									{
										sVarName = foundVariableRows[k]["Variable_Text"].ToString();	
										if(nInstance == 0)
											GetCurrentValue(sVarName, true);
										else
										{
											for(int l=1; l<=nInstance; l++)
											{
												sInstanceNumber = l.ToString("D2");
												sAppVarName = sVarName.Replace(m_sReplaceVariable, sInstanceNumber);
												GetCurrentValue(sAppVarName, true);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				// Any failure stops the read part way through and is only logged, so values read
				// before the failure are kept.
				Console.WriteLine("IND780 ReadAll"+e.Message);
			}
		}

		//
		//	Summary:
		//		Function writes all variables to the terminal.
		//
		//	Parameters:
		//		string - read xml file path
		//
		//	Returns:
		//		void
		//
		public void WriteAllToTerminal(string sWriteFile)
		{
			if(ReadFromDataXML(sWriteFile) == false)
			{
				return;
			}

			try
			{
				DataSet ds = new DataSet();
				SecurityUtils.DecryptFile(ds, m_sResetXMLFile);
				DataTable dGroupTable = ds.Tables["Group"];
				DataTable dVarGroupTable = ds.Tables["VarGroup"];
				DataTable dVariableTable = ds.Tables["Variable"];

				int groups = dGroupTable.Rows.Count;
				String sGroupName = "";
				m_bWriteAllInProgress = true;

				for(int i=0; i<groups; i++)
				{
					sGroupName = dGroupTable.Rows[i]["Name"].ToString();
					string sSearchCriteria = "Name = '" + sGroupName.Replace("'", "''") + "'";
					DataRow[] foundRows = dGroupTable.Select(sSearchCriteria);				
					if(foundRows != null && foundRows.Length > 0)
					{
						sSearchCriteria = "Group_Id = "+ foundRows[0]["Group_Id"];
						foundRows = dVarGroupTable.Select(sSearchCriteria);
						if(foundRows != null && foundRows.Length > 0)
						{
							int varGroups = foundRows.Length;
							string sInstance, sVarName, sUpdateVal, sInstanceNumber, sAppVarName;
							int nInstance;
							for(int j=0; j<varGroups; j++)
							{
								sInstance = foundRows[j]["Instance"].ToString();	
								if(sInstance == "NA")
									nInstance = 0;
								else
									nInstance = Convert.ToInt32(sInstance);

								sSearchCriteria = "VarGroup_Id = " +  foundRows[j]["VarGroup_Id"];
								DataRow[] foundVariableRows = dVariableTable.Select(sSearchCriteria);
								if(foundVariableRows != null && foundVariableRows.Length > 0)
								{
									int nVariable = foundVariableRows.Length;
									for(int k=0; k<nVariable; k++)
									{
										sVarName = foundVariableRows[k]["Variable_Text"].ToString();	
										if(nInstance == 0)
										{
											sUpdateVal = GetUpdateOrDefaultValue(sVarName);
											SetVariable(sVarName, sUpdateVal);
										}
										else
										{
											for(int l=1; l<=nInstance; l++)
											{
												sInstanceNumber = l.ToString("D2");
												sAppVarName = sVarName.Replace(m_sReplaceVariable, sInstanceNumber);
												sUpdateVal = GetUpdateOrDefaultValue(sAppVarName);
												SetVariable(sAppVarName, sUpdateVal);
											}
										}
									}
								}
							}
						}
					}
				}

			}
			catch(Exception e)
			{
				Console.WriteLine("IND780 ReadAll"+e.Message);
				productTalkHandler(4, e.Message);
			}
			m_bWriteAllInProgress = false;
		}

		//
		//	Summary:
		//		Function clear value to the default value
		//
		//	Parameters:
		//		VariableCollect - collection of variable names
		//
		//	Returns:
		//		bool success or fail
		//
		public bool ClearValues(StringCollection VariableCollect)
		{
			// A null collection counts as success. Reaching "xu0101" stops the loop and returns
			// failure, after sending message 1783; items before it have already been reset to
			// their defaults.
			if(VariableCollect == null)
				return true;
			// "VariableCollect" is collection of strings
			foreach(string item in VariableCollect)
			{
				if(item == "xu0101")
				{
					productTalkHandler(1, "1783");
					return false;
				}
				string sDefValue = GetDefaultValue(item,0);
				SetVariable(item,sDefValue);
			}
			return true;
		}

		//
		//	Summary:
		//		Function splits weight and unit
		//
		//	Parameters:
		//		swgt - weight, sfwgt-out formatted weight, sunit-out unit
		//
		//	Returns:
		//		bool - sucess or failure
		//
		private bool GetWeightAndUnit(string swgt, out string sfwgt, out string sunit)
		{
			// set the out paramaters as empties first
			sunit = "";
			sfwgt = "";
			swgt = swgt.Trim();
			if(swgt.Length == 0)
				return false;

			string strtemp;
			byte[] bytes = new byte[swgt.Length];
			// Scans by ASCII bytes. This lines up with the string indexes because ASCII gives one
			// byte per character, and non-ASCII characters become '?'.
			bytes = Encoding.ASCII.GetBytes(swgt);
			int iLoop=0;
			strtemp = "";
			int index = swgt.IndexOf(" ");

			// space not found means the whole string is taken as unit with zero weight
			if(index == -1)
			{
				strtemp = "0";
				sunit = swgt;
				sfwgt = strtemp;
				return true;
			}

			for(iLoop=0;iLoop<swgt.Length;iLoop++)
			{
				if(bytes[iLoop]==0x20)
					break;
				strtemp = strtemp + (char)bytes[iLoop]; 			
			}
			// empty weight string passed
			if(strtemp.Length <= 0)
			{
				strtemp = "0";
				sunit = swgt;
				sfwgt = strtemp;
				return true;
			}
			// extract the unit out
			sunit = swgt.Substring(iLoop+1); 
			// update the out param with weight
			sfwgt = strtemp;
			return true;
		}

		//
		//	Summary:
		//		Property gets and sets the value for the working directory.
		//
		//	Parameters:
		//		string - working directory to be set, return working directory
		//
		//	Returns:
		//		string - Working directory
		//
		public string WorkingDir
		{
			set
			{
				m_sWorkingDir = value;
			}
			get
			{
				return m_sWorkingDir;
			}
		}

		//
		//	Summary:
		//		Property gets the product name
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		string - Product name
		//
		public string ProductName
		{
			get
			{
				return PRODUCT_NAME;
			}
		}

		//
		//	Summary:
		//		Function returns a flag indicating login has been completed
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		bool - true if logged in, false otherwise
		//
		public bool LoginCompleted
		{
			get
			{
				return m_bLoginCompleted;
			}
			set
			{
				m_bLoginCompleted = value;
			}
		}

		//
		//	Summary:
		//		Function returns the parameter value table; no table is provided
		//
		//	Parameters:
		//		DataRow - form information row
		//
		//	Returns:
		//		DataTable - always null
		//
		public DataTable GetParamValueTable(DataRow dFormInfoRow)
		{
			DataTable dtTemp=null;			
			return dtTemp;
		}


		//
		//	Summary:
		//		Property gets and sets the product path value.
		//
		//	Parameters:
		//		string - product path to be set, return product path
		//
		//	Returns:
		//		string - Product path
		//
		public string ProductPath
		{
			get
			{
				return m_sProductPath;
			}
			set
			{
				m_sProductPath = value;
			}
		}
		
		//
		//	Summary:
		//		Function reads from terminal the access rights for a user. It reads the
		//		username close to the access levels and compares each with the login username
		//
		//	Parameters:
		//		string - username from the log in screen
		//
		//	Returns:
		//		string - returns the string representation of access level
		//		
		//
		public string GetAccessRights(string sUserName)
		{
			string sLevel = "xu{0}01";
			string sLimit = "xu{0}03";
			m_sAccessLevel = "";
			m_byAccessLimit = 0;
			string sID,tempName,haLevel,hsLevel;
			int index = 1;
			sID = String.Format(sLimit,index.ToString("D2"));
			// Gets the full value list for the level variable, used to turn the raw level number
			// into its display text.
			string sTableText = GetAllValues(sID);
			for(index = 1; index<20; index++)
			{
				sID = String.Format(sLevel,index.ToString("D2"));
				tempName = GetCurrentValue(sID, true);
				if(String.Compare(sUserName, tempName, true) == 0)
				{
					sID = String.Format(sLimit,index.ToString("D2"));
					hsLevel = GetCurrentValue(sID,true);
					haLevel = hsLevel;
					// The limit is updated only when the level text is not empty; text that is not
					// a number from 0 to 255 throws out of this method.
					if(haLevel.Length > 0)
						m_byAccessLimit = Convert.ToByte(haLevel);
					m_sAccessLevel = GetShDataDisplayValue(sTableText, hsLevel);
					break;
				}
			}	
			return m_sAccessLevel;
		}

		//
		//	Summary:
		//		Property gets the access level of the product.
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		string - access level of the product
		//
		public string AccessLevel
		{
			get
			{
				// Each read queries the terminal again, so the value reflects the terminal's
				// current user list.
				if(TerminalConnected == true)
				{
					m_sAccessLevel = GetAccessRights(m_sUserName);
					return m_sAccessLevel;
				}
				else
					return "";
			}
		}

		//
		//	Summary:
		//		Property gets the maximum access level allowed for this product
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		byte - access limit value permitted to logged in user
		//	
		//
		public byte AccessLimit
		{
			get
			{
				if(TerminalConnected == true)
				{
					// Calls GetAccessRights for its side effect of setting m_byAccessLimit.
					m_sAccessLevel = GetAccessRights(m_sUserName);
					return m_byAccessLimit;
				}
				else
					return 0;
			}
		}

		//
		//	Summary:
		//		Property gets and sets the pac or controller selected
		//
		//	Parameters:
		//		int - pac controller selected value to be set, return pac controller selected
		//
		//	Returns:
		//		int - PAC or controller selected
		//
		public int PacSelected
		{
			get
			{
				return m_nPacSelected;
			}
			set
			{
				m_nPacSelected = value;
			}
		}

		//
		//	Summary:
		//		Function returns the datatable constructed out of the templates. Each template
		//		value is read from the terminal
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		DataTable - returns a datatable with template values
		//
		public DataTable GetTemplateTable()
		{
			DataTable dTemplateTable = new DataTable("Templates");
			string sTemplate = "pt01{0}";
			dTemplateTable.Columns.Add("TemplateData", typeof(System.String));

			string sID, sTemplateData;
			// Template variables are numbered from 01 to m_nTemplateCount; AcceptChanges makes the
			// filled rows count as unchanged.
			for(int i = 1; i<=m_nTemplateCount; i++)
			{
				DataRow newRow = dTemplateTable.NewRow();
				sID = String.Format(sTemplate,i.ToString("D2"));
				sTemplateData = GetCurrentValue(sID, true);
				newRow["TemplateData"] = sTemplateData;
				dTemplateTable.Rows.Add(newRow);
			}
			dTemplateTable.AcceptChanges();
			return dTemplateTable;
		}

		//
		//	Summary:
		//		Property gets and sets the value connection="Ethernet" or COM
		//
		//	Parameters:
		//		bool - value indicating ethernet or com
		//
		//	Returns:
		//		bool - is it ethernet true or com false
		//
		public bool IsEthernetConnection
		{
			get
			{
				return m_bEthernetConnection;
			}
			set
			{
				m_bEthernetConnection = value;
			}
		}

		// 
		//	Summary:
		//		Function gets the resource stream from the assembly
		//
		//	Paramaters:
		//		NONE
		//
		//	Returns:
		//		Stream xml stream corrresponding to the product symbol file
		//
		Stream GetXMLDataStream()
		{
			// Get the stream which contains the product's symbol information
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(PRODUCT_NAME,
				System.Reflection.Assembly.GetExecutingAssembly()); 
			// The data file is taken from the embedded resource by its full name, and the resource
			// manager built above is not used. The result is null if the resource name does not
			// match.
			Stream xmlStrm = System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream("Blade.IND780Data.xml");

			return xmlStrm;
		}

		// 
		//	Summary:
		//		Function verfies that connected terminal is of right product
		//
		//	Paramaters:
		//		NONE
		//
		//	Returns:
		//		bool - wrong or right pac controller value
		//
		public bool VerifyConnectedProduct()
		{
			return true;
		}

		//
		//	Summary:
		//		Function is called when a currently displayed form is to be unloaded
		//		( when form is not in focus and is to be closed to reopen again )
		//
		//	Parameters:
		//		sForm - form name
		//
		//	Returns:
		//		bool - sucess or failure
		//
		public bool OnUnloadForm(string sForm)
		{
			return true;
		}

		//
		//	Summary:
		//		Function for flash download; does nothing for this product
		//
		//	Paramaters:
		//		void
		//
		//	Returns:
		//		void
		//
		public void InvokeFlashDownload()
		{
		}

		//
		//	Summary:
		//		Property gets the exe component for download
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		string - exe name that is to be launched for the product download
		//
		public string DownloadApp
		{
			get{	return m_sDownloadApp;	}
			set{	m_sDownloadApp = value;	}
		}

		//
		//	Summary:
		//		Function returns the device information
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		string - returns information string
		//
		public string DeviceInfo
		{
			get
			{
				return "";
			}
		}

		//
		//	Summary:
		//		Function returns the version number of the product
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		string - product version number
		//
		public string ProductVersion
		{
			get
			{
				return "";
			}
		}
		//
		//	Summary:
		//		Function sets and gets the path to the read write all xml file
		//
		//	Parameters:
		//		void
		//
		//	Returns:
		//		string - the path
		//
		public string ReadWriteAllFile
		{
			set{ m_sReadWriteAllFile = value; }
			get{	return m_sReadWriteAllFile;	}
		}
		
		//
		//	Summary:
		//		Function for reseting the product; does nothing for this product
		//
		//	Paramaters:
		//		void
		//
		//	Returns:
		//		void
		//
		public void ResetProduct()
		{
		}

		
		//
		//	Summary:
		//		Function checks if we have to explicitly display a report based
		//		on whether shared variable is set or not
		//
		//	Parameters:
		//		sSharedVar - The shared variable to be checked.
		//
		//	Returns:
		//		bool - true if its set , false otherwise
		//
		public bool IsReportMustDisplay(string sSharedVar)
		{
			return false;
		}

		//
		//	Summary:
		//		Function checks if user has correct access rights for current form
		//
		//	Parameters:
		//		sFormFile - The form to be read.
		//
		//	Returns:
		//		bool - always true
		//
		public bool CheckForApprovalAndModify(string sFormFile)
		{
			return true;
		}

		//
		//	Summary:
		//		Function checks if user has write access to the templates
		//		in Tools place holder section
		//
		//	Parameters:
		//		none
		//
		//	Returns:
		//		bool - always true
		public bool HasTemplateWriteAccess()
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Created on first use and cached. If ISO-8859-1 cannot be loaded it falls back to ASCII,
		/// which turns characters above 127 into '?'.
		/// </summary>
		private Encoding InSiteEncoding
		{
			get
			{
				if(m_InSiteEncoding == null)
				{
					try
					{
						m_InSiteEncoding = Encoding.GetEncoding("ISO-8859-1");
					}
					catch(Exception e)
					{
						Console.WriteLine("Globals InSiteEncoding " + e.Message);
						m_InSiteEncoding = Encoding.ASCII;
					}
				}
				return m_InSiteEncoding;
			}
		}
	}
}
