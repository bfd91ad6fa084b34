/*
 * Loads the scale terminal's editable tables into DataTables for a grid and writes edits back.
 * LoadDataTable maps a table name to a builder and records the choice in m_nLoadedTable, which
 * UpdateTable later reads. Shift lists and port connections are built from shared variables read
 * with GetCurrentValue and saved with SetVariable. Database tables come through OdbcDataAdapters
 * on SabreConnection when TerminalConnected, and are otherwise empty local tables with the same
 * columns. Any other name is built from an encrypted form file whose column definitions point at
 * shared variables.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Services;
using System.Data.Odbc;

using InsiteSecurity;

namespace Blade
{
	public partial class TerminalDataManager	: MarshalByRefObject	, IScaleInterface
	{
		/// <summary>
		/// Calls ConfigureDSN before opening, so the data source named in the connection string is
		/// set up first; on any exception it logs and returns false.
		/// </summary>
		private bool CreateODBCConnection()
		{
			try
			{
				ConfigureDSN();
				
				string constring = "DSN=Sabre310;DATABASE=Sabre;SERVER={0};PORT=5432;UID=root;PWD=YOUR_PASSWORD";
				// ServerName replaces the {0} placeholder, so only the server changes between
				// terminals.
				string constring2 = string.Format(constring, ServerName);
				// SabreConnection is assigned before Open, so after a failed Open it holds a
				// connection that is not open.
				SabreConnection = new OdbcConnection(constring2);
				SabreConnection.Open();
                
			}
			catch(Exception ex)
            {
                System.Console.WriteLine("IND310 CreateODBCConnection " + ex.Message);
				return false;
            }
			return true;
		
		}
		/// <summary>
		/// Closes the connection but keeps the object, and does nothing if none was ever created.
		/// </summary>
		private void CloseODBCConnection()
		{
			if(SabreConnection != null)
			{
				SabreConnection.Close();
			}
		}

		/// <summary>
		/// Loads the table into a DataTable that is used to for the display in a grid
		/// </summary>
		/// <param name="sTable">The table to load</param>
		/// <param name="sFileName">The form file used for tables that are not predefined</param>
		/// <param name="dtTable">The DataTable with the associated fields and data</param>
		/// <returns>true if successful</returns>
		public bool LoadDataTable(String sTable, String sFileName, ref DataTable dtTable)
		{
			// Cleared first so that on an exception, or when no builder produces a table, the
			// caller receives null.
			dtTable = null;
			try
			{
				// Names are matched case-insensitively; for example "ShiftList1" and "shiftlist1"
				// both pick shift list 1.
				switch(sTable.ToLower())
				{
					case "connectionslist":
						// The table kind is recorded before the builder runs, so UpdateTable
						// targets this table even if the build fails partway.
						m_nLoadedTable = SABRETABLES.TABLE_CONNECTIONS;
						CreateConnectionsTable();
						dtTable = m_ConnTable;
						break;
					case "shiftlist1":
						m_nLoadedTable = SABRETABLES.TABLE_SHIFTVAL1;
						CreateShiftList(1);
						dtTable = m_dtShiftVal1;
						break;
					case "shiftlist2":
						m_nLoadedTable = SABRETABLES.TABLE_SHIFTVAL2;
						CreateShiftList(2);
						dtTable = m_dtShiftVal2;
						break;
					case "caltest1":
						m_nLoadedTable = SABRETABLES.TABLE_CALTEST1;
						CreateCalTest1Table();
						dtTable = m_CalTest1Table;
						break;
					case "caltest2":
						m_nLoadedTable = SABRETABLES.TABLE_CALTEST2;
						CreateCalTest2Table();
						dtTable = m_CalTest2Table;
						break;
					case "a1table":
						m_nLoadedTable = SABRETABLES.TABLE_A1TABLE;
						CreateA1Table();
						dtTable = m_A1Table;
						break;
					case "a2table":
						m_nLoadedTable = SABRETABLES.TABLE_A2TABLE;
						CreateA2Table();
						dtTable = m_A2Table;
						break;
					case "a3table":
						m_nLoadedTable = SABRETABLES.TABLE_A3TABLE;
						CreateA3Table();
						dtTable = m_A3Table;
						break;
					case "a4table":
						m_nLoadedTable = SABRETABLES.TABLE_A4TABLE;
						CreateA4Table();
						dtTable = m_A4Table;
						break;
					case "indextable":
						m_nLoadedTable = SABRETABLES.TABLE_INDEXTABLE;
						CreateIndexTable();
						dtTable = m_IndexTable;
						break;
					case "vehicleidtable":
						m_nLoadedTable = SABRETABLES.TABLE_VEHICLETABLE;
						CreateVehicleTable();
						dtTable = m_VehicleTable;
						break;
					case "temporaryidtable":
						m_nLoadedTable = SABRETABLES.TABLE_TEMPORARYTABLE;
						CreateTemporaryTable();
						dtTable = m_TemporaryTable;
						break;
					case "alibitable":
						m_nLoadedTable = SABRETABLES.TABLE_ALIBITABLE;
						CreateAlibiTable();
						dtTable = m_AlibiTable;
						break;
					case "maintlogtable":
						m_nLoadedTable = SABRETABLES.TABLE_MAINTENANCELOG;
						CreateMaintLogTable();
						dtTable = m_MaintLog;
						break;
					default:
						// Any other name is built from the form file; callers must check dtTable
						// for null, because this path returns true even when the file yields no
						// table.
						CreateSharedVarDataTable(sFileName, ref dtTable, false);
						break;
				}
			}
			catch(Exception ex)
			{
                System.Console.WriteLine("IND310 LoadDataTable " + ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes back the table that LoadDataTable loaded last (m_nLoadedTable): shift lists and
		/// connections into their variables, database tables through their adapters. Tables
		/// built offline have no adapter and are kept in the setup file only.
		/// </summary>
		public void UpdateTable(string sTable)
		{
			try
			{
				// Uses m_nLoadedTable rather than sTable, so the table written back is the one the
				// last LoadDataTable call recorded.
				switch(m_nLoadedTable)
				{
					case SABRETABLES.TABLE_SHIFTVAL1:
						if(m_dtShiftVal1 != null)
							UpdateShiftValues(1, m_dtShiftVal1);
						break;
					case SABRETABLES.TABLE_SHIFTVAL2:
						if(m_dtShiftVal2 != null)
							UpdateShiftValues(2, m_dtShiftVal2);
						break;
					case SABRETABLES.TABLE_CONNECTIONS:
						if(m_ConnTable == null)
							break;
						// Each row sets the bit of its assignment in its port's value, the
						// inverse of AddConnValues.
						int[] nConnValue = new int[2];
						foreach(DataRow row in m_ConnTable.Rows)
						{
							// The port number must be 1 or 2; any other value indexes outside
							// nConnValue, and the exception ends the whole update through the
							// catch below. Example: port "2", assignment "3" adds 1 << 2 = 4 to
							// the second value.
							if(row.RowState != DataRowState.Deleted)
								nConnValue[Convert.ToInt32(row[CONNTABLE_COMPORTNO]) - 1] |= 1 << (Convert.ToInt32(row[CONNTABLE_ASSNNO]) - 1);
						}
						SetVariable(COMM_PORT1_SHAREDVAR, nConnValue[0].ToString());
						SetVariable(COMM_PORT2_SHAREDVAR, nConnValue[1].ToString());
						break;
					case SABRETABLES.TABLE_CALTEST1:
						// Update sends each added, modified or deleted row to the adapter's
						// insert, update or delete command according to its row state.
						if(m_CalTest1TableAdapter != null)
							m_CalTest1TableAdapter.Update(m_CalTest1TableDataSet);
						break;
					case SABRETABLES.TABLE_CALTEST2:
						if(m_CalTest2TableAdapter != null)
							m_CalTest2TableAdapter.Update(m_CalTest2TableDataSet);
						break;
					case SABRETABLES.TABLE_A1TABLE:
						if(m_A1TableAdapter != null)
							m_A1TableAdapter.Update(m_A1TableDataSet);
						break;
					case SABRETABLES.TABLE_A2TABLE:
						if(m_A2TableAdapter != null)
							m_A2TableAdapter.Update(m_A2TableDataSet);
						break;
					case SABRETABLES.TABLE_A3TABLE:
						if(m_A3TableAdapter != null)
							m_A3TableAdapter.Update(m_A3TableDataSet);
						break;
					case SABRETABLES.TABLE_A4TABLE:
						if(m_A4TableAdapter != null)
							m_A4TableAdapter.Update(m_A4TableDataSet);
						break;
					case SABRETABLES.TABLE_INDEXTABLE:
						if(m_IndexTableAdapter != null)
							m_IndexTableAdapter.Update(m_IndexTableDataSet);
						break;
					case SABRETABLES.TABLE_VEHICLETABLE:
						if(m_VehicleTableAdapter != null)
							m_VehicleTableAdapter.Update(m_VehicleTableDataSet);
						break;
					case SABRETABLES.TABLE_TEMPORARYTABLE:
						if(m_TemporaryTableAdapter != null)
							m_TemporaryTableAdapter.Update(m_TemporaryTableDataSet);
						break;
					// The logs are only ever cleared as a whole (Rows.Clear leaves no deleted
					// rows for Update), so their delete command runs once.
					case SABRETABLES.TABLE_ALIBITABLE:
						if(m_AlibiTableAdapter != null)
							m_AlibiTableAdapter.DeleteCommand.ExecuteNonQuery();
						break;
					case SABRETABLES.TABLE_MAINTENANCELOG:
						if(m_MaintLogAdapter != null)
							m_MaintLogAdapter.DeleteCommand.ExecuteNonQuery();
						break;
				}
			}
			catch(Exception ex)
			{
				// Errors are only logged, not returned or rethrown, so callers cannot tell whether
				// the write-back succeeded.
				System.Console.WriteLine("IND310 UpdateTable " + ex.Message);
			}
		}

		/// <summary>
		/// Writes a grid of shift values back as one space-separated list in variable
		/// CX&lt;scale&gt;01, the same variable CreateShiftList reads.
		/// </summary>
		private void UpdateShiftValues(int nScale, DataTable dtTable)
		{
			int nRows = dtTable.Rows.Count;
			int i;
			string strDC = "";
			for(i = 0; i < nRows; i++)
			{
				string sLocalCounts = dtTable.Rows[i][SHIFTVAL_VALUE].ToString();
				// A blank cell is saved as 0 instead of failing the conversion.
				if(sLocalCounts.Trim().Length <= 0)
					sLocalCounts = "0";
				double d = Convert.ToDouble(sLocalCounts);
				// Grid values are scaled up by 16777216 for storage, the inverse of the division
				// in CreateShiftList; for example 0.5 is stored as 8388608.
				double d2 = d * 16777216.0;
				strDC += d2.ToString();
				strDC += " ";
			}
			// Pads with zeros up to MAX_POWERCELLS entries, so cells beyond the grid's rows are
			// stored as 0; a grid with more rows than that gets no padding.
			for(; i < MAX_POWERCELLS; i++)
			{
				strDC += "0";
				strDC += " ";
			}
			strDC.Trim();
			// Scale 1 gives "CX0101" and scale 2 gives "CX0201".
			String str = "CX" + nScale.ToString("D2") + "01";
			SetVariable(str, strDC);
		}

		/// <summary>
		/// Splits a space-separated value into its tokens in order; returns false and leaves
		/// arrayList unchanged for null or empty input.
		/// </summary>
		private bool ParseShiftListValue(string sVal, ref StringCollection arrayList)
		{
			if(sVal == null || sVal == "")
				return false;
			string strTemp = sVal;
			string s; 
			arrayList = new StringCollection();
			while(true)
			{
				// Each pass cuts the token before the next space; two spaces in a row add an empty
				// token, while the text after the last space is added only if it is not empty.
				int nStartIndex = strTemp.IndexOf(' ');
				if(nStartIndex == -1)
				{
					if(strTemp.Length > 0)
						arrayList.Add(strTemp);
					break;
				}
				s = strTemp.Substring(0,nStartIndex);
				strTemp = strTemp.Remove(0,nStartIndex+1);
				arrayList.Add(s);
			}
			return true;
		}
		/// <summary>
		/// Rebuilds a shift list grid with one row per shift cell, numbered from 1, holding that
		/// cell's stored value divided by 16777216.
		/// </summary>
		private bool CreateShiftList(int nScale, DataTable dShiftTable)
		{
			String strConfigValue;
			StringCollection arr = null;
			DataRow row;
			int nShiftCells;
			double dCnts, dShiftVal;

			String strShiftCell = "CE" + nScale.ToString("D2") + "02";
			String strShiftValue = "CX" + nScale.ToString("D2") + "01";

			// The cell count comes from CE<scale>02, for example "CE0102" for scale 1.
			strConfigValue = GetCurrentValue(strShiftCell, true);

			//Get the number of shift cells
			try
			{
				nShiftCells = Convert.ToInt32(strConfigValue);
			}
			catch(Exception ex)
			{
				// A count that cannot be converted falls back to 24 cells.
				nShiftCells = 24;
                System.Console.WriteLine(" IND780 CreateShiftList " + ex.Message);
			}

			// When the row count already matches, the grid is returned as is, so values shown
			// earlier, edited or not, are not reread from the variable.
			if(nShiftCells == dShiftTable.Rows.Count)
				return true;

			strConfigValue = GetCurrentValue(strShiftValue, true);
			// Rows are cleared and re-added before parsing, so every cell has a row even when the
			// stored list is shorter.
			dShiftTable.Rows.Clear();
			for(int i = 0; i < nShiftCells; i++)
			{
				row = dShiftTable.NewRow();
				row[SHIFTVAL_CELL] = i+1;
				dShiftTable.Rows.Add(row);
			}
			// If the stored value is empty, arr stays null, indexing it throws, and every cell
			// gets 0 through the catch below; a list shorter than the count sets only the missing
			// cells to 0.
			ParseShiftListValue(strConfigValue, ref arr);
			for(int i = 0; i < nShiftCells; i++)
			{
				try
				{
					// Example: a stored 8388608 gives 8388608 / 16777216 = 0.5, saved as its
					// string form.
					dCnts = Convert.ToDouble(arr[i]);
					dShiftVal = dCnts / 16777216;
				}
				catch(System.Exception ex)
				{
					System.Console.WriteLine(ex.Message);
					dShiftVal = 0;
				}

				int j = i+1;
				dShiftTable.Rows[i][SHIFTVAL_CELL] = j;
				dShiftTable.Rows[i][SHIFTVAL_VALUE] = dShiftVal.ToString();
			}
			return true;
		}
		/// <summary>
		/// Creates each scale's two-column grid on first use and keeps it in its field, so later
		/// loads reuse the same table; scales other than 1 and 2 do nothing and return true.
		/// </summary>
		private bool CreateShiftList(int nScale)
		{
			switch(nScale)
			{
				case 1:
					if(m_dtShiftVal1 == null)
					{
						m_dtShiftVal1 = new DataTable("ShiftVal");
						m_dtShiftVal1.Columns.Add(SHIFTVAL_CELL, System.Type.GetType("System.Int32"));
						m_dtShiftVal1.Columns.Add(SHIFTVAL_VALUE, System.Type.GetType("System.String"));
					}
					return CreateShiftList(1, m_dtShiftVal1);
				case 2:
					if(m_dtShiftVal2 == null)
					{
						m_dtShiftVal2 = new DataTable("ShiftVal");
						m_dtShiftVal2.Columns.Add(SHIFTVAL_CELL, System.Type.GetType("System.Int32"));
						m_dtShiftVal2.Columns.Add(SHIFTVAL_VALUE, System.Type.GetType("System.String"));
					}
					return CreateShiftList(2, m_dtShiftVal2);
			}
			return true;
		}


		/// <summary>
		/// Builds a grid from a form file: the file's "Column" rows define the columns and which
		/// shared variable feeds each, "attributes" gives the row count, and each column's values
		/// are read from its variable starting at its DataBeginPos. Returns false with dtTable null
		/// when the file name is empty or the row count is not positive.
		/// </summary>
		private bool CreateSharedVarDataTable(String sFileName, ref DataTable dtTable, bool bRestrictEmpty)
		{
			dtTable = null;
			if(sFileName == "")
				return false;

			DataSet dTable = new DataSet("Table");
			// The file is decrypted into a DataSet; the tables "Column", "FormProperties" and
			// "attributes" read below must be present.
			SecurityUtils.DecryptFile(dTable, sFileName);

			DataTable dTemplate;
			dTemplate = dTable.Tables["Column"];
			String sFormName = dTable.Tables["FormProperties"].Rows[0]["Name"].ToString();

			int nCols = 0, nDataColPos = -1, nDataRows = 0;
			nCols = dTemplate.Rows.Count;
			TableColumn[] arrColProp = new TableColumn[nCols];
			// A column flagged DisplayTag becomes the row-number column; if several are flagged,
			// the last one wins.
			for(int i = 0; i < nCols; i++)
			{
				arrColProp[i].sName = dTemplate.Rows[i]["Name"].ToString();
				arrColProp[i].sSharedVar = dTemplate.Rows[i]["SharedVariable"].ToString();
				arrColProp[i].sType = dTemplate.Rows[i]["DataType"].ToString();
				arrColProp[i].nStartPos = Convert.ToInt32(dTemplate.Rows[i]["DataBeginPos"].ToString());
				bool bDispTag = Convert.ToBoolean(dTemplate.Rows[i]["DisplayTag"]);
				if(bDispTag)
					nDataColPos = i;
			}

			DataTable dAttrib = dTable.Tables["attributes"];

			// The row count from the attributes table sets how many values are read for every
			// column.
			nDataRows = Convert.ToInt32(dAttrib.Rows[0]["rowcount"]);
			if(nDataRows <= 0)
				return false;

			dtTable = new DataTable("Data");
			for(int i = 0; i < nCols; i++)
			{
				// Type names "number" and "float" are matched ignoring case and map to Int32 and
				// Double; any other type, including enum, becomes a string column.
				if(String.Compare(arrColProp[i].sType, "number", true) == 0)
				{
					dtTable.Columns.Add(arrColProp[i].sName, System.Type.GetType("System.Int32"));
				}
				else if(String.Compare(arrColProp[i].sType,"float", true) == 0)
				{
					dtTable.Columns.Add(arrColProp[i].sName, System.Type.GetType("System.Double"));
				}
				else
				{
					dtTable.Columns.Add(arrColProp[i].sName, System.Type.GetType("System.String"));
				}
			}
			DataRow row;
			///DataRow numbering starts from 1 not 0
			for(int i = 0; i < nDataRows; i++)
			{
				row = dtTable.NewRow();
				// The display column gets row numbers 1 to nDataRows; all other cells start empty.
				if(nDataColPos >= 0)
				{
					row[nDataColPos] = i+1;
				}
				dtTable.Rows.Add(row);
			}

			///there is at least one row and therefore Tables[0].Rows[0] is valid
			DataRowCollection dRowCol;
				dRowCol = dtTable.Rows;

			StringCollection arrList;
			for(int j = 0; j < nCols; j++)
			{
				if(j == nDataColPos)
					continue;
				//get the shared variable configuration and add the column to the grid
				if(String.Compare(arrColProp[j].sType, "enum", false) == 0)
				{
					// The enum test is case-sensitive, unlike the type tests above, so only "enum"
					// in lower case reads through GetEnumRangeValue.
					arrList = GetEnumRangeValue(arrColProp[j].sSharedVar, arrColProp[j].nStartPos, nDataRows);
				}
				else
				{
					arrList = GetVariableRange(arrColProp[j].sSharedVar, arrColProp[j].nStartPos, nDataRows);
				}
				// A column whose variable returns a different number of values than rows is left
				// empty instead of being partly filled.
				if(nDataRows != arrList.Count)
				{
					//Some lists may not have data from the Configuration file
					System.Console.WriteLine("IND780 CreateSharedVarDataTable Count MISMATCH");
				}
				else
				{
					for(int i = 0; i < nDataRows; i++)
					{
						dRowCol[i][j] = arrList[i];
					}
				}
			}
			// Marks all loaded values as unchanged, so only later grid edits show as
			// modifications.
			dtTable.AcceptChanges();

			///Remove empty entries 
			if(bRestrictEmpty)
			{
				DataTable dTempTable = dtTable.Clone();
				dTempTable = dtTable.Clone();
				String strFilter;
				String strEmptyCol;
				if(nDataColPos >= 0)
				{
					// The emptiness test uses the column right after the display column, or the
					// first column when none follows. Example: display column 0 of three gives
					// column 1.
					if(dtTable.Columns.Count > nDataColPos+1)
						strEmptyCol = arrColProp[nDataColPos+1].sName;
					else
						strEmptyCol = arrColProp[0].sName;
				}
				else
				{
					strEmptyCol = arrColProp[0].sName;
				}
				// Select keeps rows whose test column is not an empty string, and each kept row is
				// copied into a clone of the schema.
				strFilter = strEmptyCol + "<> ''";
				DataRow[] dRows = dtTable.Select(strFilter);
				foreach(DataRow row1 in dRows)
				{
					DataRow row2 = dTempTable.NewRow();
					for(int c = 0; c < dtTable.Columns.Count; c++)
					{
						row2[c] = row1[c];
					}
					dTempTable.Rows.Add(row2);
				}
				// The filtered copy replaces the full table, so the caller receives only the
				// non-empty rows.
				dtTable = dTempTable;
			}
			return true;
		}

		/// <summary>
		/// Loads the maintenance log from the database once and caches its adapter, DataSet and
		/// table; offline it returns true without building anything, so LoadDataTable hands back
		/// null.
		/// </summary>
		private bool CreateMaintLogTable()
		{
			if(!TerminalConnected)
				return true;
			// Later calls reuse the cached table without refilling, so rows added in the database
			// after the first load do not appear.
			if(m_MaintLogAdapter == null || m_MaintLogDataSet == null || m_MaintLog == null)
			{
				String queryString = String.Format(QueryFormat, MAINTLOGTABLE);
				m_MaintLogAdapter = new OdbcDataAdapter(queryString, SabreConnection);
				m_MaintLogDataSet = new DataSet();

				// Only a delete command is attached, which UpdateTable runs to clear the whole
				// log; there are no insert or update commands.
				OdbcCommand cmdDelete = new OdbcCommand("DELETE * FROM fmaintenancelog", SabreConnection);
				m_MaintLogAdapter.DeleteCommand = cmdDelete;
				m_MaintLogAdapter.Fill(m_MaintLogDataSet);
				if(m_MaintLogDataSet.Tables == null && m_MaintLogDataSet.Tables.Count != 1)
				{
					return false;
				}
				m_MaintLog = m_MaintLogDataSet.Tables[0];
				if(m_MaintLog == null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Same pattern as the maintenance log: one fill cached on first use, a delete command to
		/// clear the whole table, and nothing built when offline.
		/// </summary>
		private bool CreateAlibiTable()
		{
			if(!TerminalConnected)
				return true;
			if(m_AlibiTableAdapter == null || m_AlibiTableDataSet == null || m_AlibiTable == null)
			{
				String queryString = String.Format(QueryFormat, ALIBITABLE);
				m_AlibiTableAdapter = new OdbcDataAdapter(queryString, SabreConnection);
				m_AlibiTableDataSet = new DataSet();

				OdbcCommand cmdDelete = new OdbcCommand("DELETE * FROM falibi", SabreConnection);
				m_AlibiTableAdapter.DeleteCommand = cmdDelete;

				m_AlibiTableAdapter.Fill(m_AlibiTableDataSet);
				if(m_AlibiTableDataSet.Tables == null && m_AlibiTableDataSet.Tables.Count != 1)
				{
					return false;
				}
				m_AlibiTable = m_AlibiTableDataSet.Tables[0];
				if(m_AlibiTable == null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Offline, builds an empty table with the columns of the database table but no adapter, so
		/// UpdateTable has nothing to write; online, it fills once and attaches insert, update and
		/// delete commands, then reuses the cache.
		/// </summary>
		private bool CreateTemporaryTable()
		{
			if(!TerminalConnected)
			{
				if(m_TemporaryTable == null)
				{
					m_TemporaryTable = new DataTable("ftare");
					m_TemporaryTable.Columns.Add("id", System.Type.GetType("System.Int32"));
					m_TemporaryTable.Columns.Add("vehicleID", System.Type.GetType("System.String"));
					m_TemporaryTable.Columns.Add("description", System.Type.GetType("System.String"));
					m_TemporaryTable.Columns.Add("tare", System.Type.GetType("System.Int32"));
					m_TemporaryTable.Columns.Add("unit", System.Type.GetType("System.String"));
					m_TemporaryTable.Columns.Add("savedate", System.Type.GetType("System.DateTime"));
					m_TemporaryTable.Columns.Add("savetime", System.Type.GetType("System.DateTime"));
					m_TemporaryTable.Columns.Add(TEMPORARYTABLE_A1, System.Type.GetType("System.String"));
					m_TemporaryTable.Columns.Add(TEMPORARYTABLE_A2, System.Type.GetType("System.String"));
					m_TemporaryTable.Columns.Add(TEMPORARYTABLE_A3, System.Type.GetType("System.String"));
					m_TemporaryTable.Columns.Add(TEMPORARYTABLE_A4, System.Type.GetType("System.String"));
				}
			}
			else if(m_TemporaryTableAdapter == null || m_TemporaryTableDataSet == null || m_TemporaryTable == null)
			{
				// The rows are filled from ftemptare, the same table the insert, update and delete
				// commands write to.
				String queryString = String.Format(QueryFormat, "ftemptare");
				m_TemporaryTableAdapter = new OdbcDataAdapter(queryString, SabreConnection);
				// AddWithKey brings the table's primary key into the filled DataTable, so rows can
				// be located by key.
				m_TemporaryTableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				m_TemporaryTableDataSet = new DataSet();

				OdbcCommand cmdInsert = new OdbcCommand("INSERT INTO ftemptare (id, vehicleID,description,tare,unit,savedate,savetime,a1,a2,a3,a4) VALUES (?,?,?,?,?,?,?,?,?,?,?)", SabreConnection);
				cmdInsert.Parameters.Add("@id", OdbcType.Numeric, 9, "id");
				cmdInsert.Parameters.Add("@vehicleID", OdbcType.NVarChar, 20, "vehicleID");
				cmdInsert.Parameters.Add("@description", OdbcType.NVarChar, 50, "description");
				cmdInsert.Parameters.Add("@tare", OdbcType.Decimal, 15, "tare");
				cmdInsert.Parameters.Add("@unit", OdbcType.NVarChar, 5, "unit");
				cmdInsert.Parameters.Add("@savedate", OdbcType.Date, 12, "savedate");
				cmdInsert.Parameters.Add("@savetime", OdbcType.Time, 12, "savetime");
				cmdInsert.Parameters.Add("@a1", OdbcType.NVarChar, 50, TEMPORARYTABLE_A1);
				cmdInsert.Parameters.Add("@a2", OdbcType.NVarChar, 50, TEMPORARYTABLE_A2);
				cmdInsert.Parameters.Add("@a3", OdbcType.NVarChar, 50, TEMPORARYTABLE_A3);
				cmdInsert.Parameters.Add("@a4", OdbcType.NVarChar, 50, TEMPORARYTABLE_A4);
				m_TemporaryTableAdapter.InsertCommand = cmdInsert;

				OdbcCommand cmdUpdate = new OdbcCommand("UPDATE ftemptare SET id = ?, vehicleID = ?,description = ?,tare = ?,unit = ?,savedate = ?,savetime = ?,a1 = ? ,a2 = ? ,a3 = ? ,a4 = ? WHERE id = ?", SabreConnection);
				cmdUpdate.Parameters.Add("@id", OdbcType.Numeric, 9, "id");
				cmdUpdate.Parameters.Add("@vehicleID", OdbcType.NVarChar, 20, "vehicleID");
				cmdUpdate.Parameters.Add("@description", OdbcType.NVarChar, 50, "description");
				cmdUpdate.Parameters.Add("@tare", OdbcType.Decimal, 15, "tare");
				cmdUpdate.Parameters.Add("@unit", OdbcType.NVarChar, 5, "unit");
				cmdUpdate.Parameters.Add("@savedate", OdbcType.Date, 12, "savedate");
				cmdUpdate.Parameters.Add("@savetime", OdbcType.Time, 12, "savetime");
				cmdUpdate.Parameters.Add("@a1", OdbcType.NVarChar, 50, TEMPORARYTABLE_A1);
				cmdUpdate.Parameters.Add("@a2", OdbcType.NVarChar, 50, TEMPORARYTABLE_A2);
				cmdUpdate.Parameters.Add("@a3", OdbcType.NVarChar, 50, TEMPORARYTABLE_A3);
				cmdUpdate.Parameters.Add("@a4", OdbcType.NVarChar, 50, TEMPORARYTABLE_A4);

				// ODBC parameters are bound by position to the ? marks, so this must stay last;
				// reading the original id lets a row whose id was edited still match its stored
				// record.
				OdbcParameter param = cmdUpdate.Parameters.Add("@oldid", OdbcType.Numeric, 9, "id");
				param.SourceVersion = DataRowVersion.Original;

				m_TemporaryTableAdapter.UpdateCommand = cmdUpdate;

				
                OdbcCommand cmdDelete = new OdbcCommand("DELETE FROM ftemptare WHERE id = ?", SabreConnection);
				cmdDelete.Parameters.Add("@id", OdbcType.Numeric, 9, "id");
				m_TemporaryTableAdapter.DeleteCommand = cmdDelete;

				m_TemporaryTableAdapter.Fill(m_TemporaryTableDataSet);
				if(m_TemporaryTableDataSet.Tables == null && m_TemporaryTableDataSet.Tables.Count != 1)
				{
					return false;
				}
				m_TemporaryTable = m_TemporaryTableDataSet.Tables[0];
				if(m_TemporaryTable == null)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Same pattern as the temporary table, on ftare with a total column in place of a1 to a4;
		/// offline it is an empty local table with no adapter.
		/// </summary>
		private bool CreateVehicleTable()
		{
			if(!TerminalConnected)
			{
				if(m_VehicleTable == null)
				{
					m_VehicleTable = new DataTable("ftare");
					m_VehicleTable.Columns.Add("id", System.Type.GetType("System.Int32"));
					m_VehicleTable.Columns.Add("vehicleID", System.Type.GetType("System.String"));
					m_VehicleTable.Columns.Add("description", System.Type.GetType("System.String"));
					m_VehicleTable.Columns.Add("tare", System.Type.GetType("System.Int32"));
					m_VehicleTable.Columns.Add("unit", System.Type.GetType("System.String"));
					m_VehicleTable.Columns.Add("savedate", System.Type.GetType("System.DateTime"));
					m_VehicleTable.Columns.Add("savetime", System.Type.GetType("System.DateTime"));
					m_VehicleTable.Columns.Add("total", System.Type.GetType("System.String"));
				}
			}
			else if(m_VehicleTableAdapter == null || m_VehicleTableDataSet == null || m_VehicleTable == null)
			{
				String queryString = String.Format(QueryFormat, "ftare");
				m_VehicleTableAdapter = new OdbcDataAdapter(queryString, SabreConnection);
				m_VehicleTableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				m_VehicleTableDataSet = new DataSet();

				OdbcCommand cmdInsert = new OdbcCommand("INSERT INTO ftare (id, vehicleID,description,tare,unit,savedate,savetime,total) VALUES (?,?,?,?,?,?,?,?)", SabreConnection);
				cmdInsert.Parameters.Add("@id", OdbcType.Numeric, 9, "id");
				cmdInsert.Parameters.Add("@vehicleID", OdbcType.NVarChar, 20, "vehicleID");
				cmdInsert.Parameters.Add("@description", OdbcType.NVarChar, 50, "description");
				cmdInsert.Parameters.Add("@tare", OdbcType.Decimal, 15, "tare");
				cmdInsert.Parameters.Add("@unit", OdbcType.NVarChar, 5, "unit");
				cmdInsert.Parameters.Add("@savedate", OdbcType.Date, 12, "savedate");
				cmdInsert.Parameters.Add("@savetime", OdbcType.Time, 12, "savetime");
				cmdInsert.Parameters.Add("@total", OdbcType.NVarChar, 12, "total");
				m_VehicleTableAdapter.InsertCommand = cmdInsert;

				OdbcCommand cmdUpdate = new OdbcCommand("UPDATE ftare SET id = ?, vehicleID = ?,description = ?,tare = ?,unit = ?,savedate = ?,savetime = ?,total = ? WHERE id = ?", SabreConnection);
				cmdUpdate.Parameters.Add("@id", OdbcType.Numeric, 9, "id");
                cmdUpdate.Parameters.Add("@vehicleID", OdbcType.NVarChar, 20, "vehicleID");
                cmdUpdate.Parameters.Add("@description", OdbcType.NVarChar, 50, "description");
                cmdUpdate.Parameters.Add("@tare", OdbcType.Decimal, 15, "tare");
                cmdUpdate.Parameters.Add("@unit", OdbcType.NVarChar, 5, "unit");
                cmdUpdate.Parameters.Add("@savedate", OdbcType.Date, 12, "savedate");
                cmdUpdate.Parameters.Add("@savetime", OdbcType.Time, 12, "savetime");
                cmdUpdate.Parameters.Add("@total", OdbcType.NVarChar, 12, "total");


				OdbcParameter param = cmdUpdate.Parameters.Add("@oldid", OdbcType.Numeric, 9, "id");
				param.SourceVersion = DataRowVersion.Original;

				m_VehicleTableAdapter.UpdateCommand = cmdUpdate;

				
                OdbcCommand cmdDelete = new OdbcCommand("DELETE FROM ftare WHERE id = ?", SabreConnection);
				cmdDelete.Parameters.Add("@id", OdbcType.Numeric, 9, "id");

				m_VehicleTableAdapter.DeleteCommand = cmdDelete;

				m_VehicleTableAdapter.Fill(m_VehicleTableDataSet);
				if(m_VehicleTableDataSet.Tables == null && m_VehicleTableDataSet.Tables.Count != 1)
				{
					return false;
				}
				m_VehicleTable = m_VehicleTableDataSet.Tables[0];
				if(m_VehicleTable == null)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Same pattern on the index table, keyed by indexid; parameter order must follow the ?
		/// marks, with the original indexid last in the update.
		/// </summary>
		private bool CreateIndexTable()
		{
			if(!TerminalConnected)
			{
				if(m_IndexTable == null)
				{
					m_IndexTable = new DataTable(INDEXTABLE);
					m_IndexTable.Columns.Add(INDEXTABLE_INDEXID, System.Type.GetType("System.Int32"));
					m_IndexTable.Columns.Add("vehicleID", System.Type.GetType("System.Int32"));
					m_IndexTable.Columns.Add(INDEXTABLE_A1ID, System.Type.GetType("System.Int32"));
					m_IndexTable.Columns.Add(INDEXTABLE_A2ID, System.Type.GetType("System.Int32"));
					m_IndexTable.Columns.Add(INDEXTABLE_A3ID, System.Type.GetType("System.Int32"));
					m_IndexTable.Columns.Add("total", System.Type.GetType("System.String"));
				}
			}
			else if(m_IndexTableAdapter == null || m_IndexTableDataSet == null || m_IndexTable == null)
			{
				String queryString = String.Format(QueryFormat, INDEXTABLE);
				m_IndexTableAdapter = new OdbcDataAdapter(queryString, SabreConnection);
				m_IndexTableAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
				m_IndexTableDataSet = new DataSet();

				OdbcCommand cmdInsert = new OdbcCommand("INSERT INTO findex (indexid, vehicleID,a1id,a2id,a3id,total) VALUES (?,?,?,?,?,?)", SabreConnection);
				cmdInsert.Parameters.Add("@indexid", OdbcType.Numeric, 9, INDEXTABLE_INDEXID);
				cmdInsert.Parameters.Add("@vehicleID", OdbcType.Numeric, 9, "vehicleID");
				cmdInsert.Parameters.Add("@a1id", OdbcType.Numeric, 9, INDEXTABLE_A1ID);
				cmdInsert.Parameters.Add("@a2id", OdbcType.Numeric, 9, INDEXTABLE_A2ID);
				cmdInsert.Parameters.Add("@a3id", OdbcType.Numeric, 9, INDEXTABLE_A3ID);
				cmdInsert.Parameters.Add("@total", OdbcType.NVarChar, 12, "total");
				m_IndexTableAdapter.InsertCommand = cmdInsert;

				OdbcCommand cmdUpdate = new OdbcCommand("UPDATE findex SET indexid = ?, vehicleID = ?,a1id = ?,a2id = ? ,a3id = ? ,total = ? WHERE indexid = ?", SabreConnection);
				cmdUpdate.Parameters.Add("@indexid", OdbcType.Numeric, 9, INDEXTABLE_INDEXID);
				cmdUpdate.Parameters.Add("@vehicleID", OdbcType.Numeric, 9, "vehicleID");
				cmdUpdate.Parameters.Add("@a1id", OdbcType.Numeric, 9, INDEXTABLE_A1ID);
				cmdUpdate.Parameters.Add("@a2id", OdbcType.Numeric, 9, INDEXTABLE_A2ID);
				cmdUpdate.Parameters.Add("@a3id", OdbcType.Numeric, 9, INDEXTABLE_A3ID);
				cmdUpdate.Parameters.Add("@total", OdbcType.NVarChar, 12, "total");

				OdbcParameter param = cmdUpdate.Parameters.Add("@oldindexid", OdbcType.Numeric, 9, INDEXTABLE_INDEXID);
				param.SourceVersion = DataRowVersion.Original;

				m_IndexTableAdapter.UpdateCommand = cmdUpdate;

				
                OdbcCommand cmdDelete = new OdbcCommand("DELETE FROM findex WHERE indexid = ?", SabreConnection);
				cmdDelete.Parameters.Add("@indexid", OdbcType.Numeric, 9, INDEXTABLE_INDEXID);
				m_IndexTableAdapter.DeleteCommand = cmdDelete;

				m_IndexTableAdapter.Fill(m_IndexTableDataSet);
				if(m_IndexTableDataSet.Tables == null && m_IndexTableDataSet.Tables.Count != 1)
				{
					return false;
				}
				m_IndexTable = m_IndexTableDataSet.Tables[0];
				if(m_IndexTable == null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Builds the connections grid once from the two port variables; afterwards the cached
		/// table is returned without rereading them.
		/// </summary>
		private bool CreateConnectionsTable()
		{
			if(m_ConnTable == null)
			{
				m_ConnTable = new DataTable(CONNTABLE);
				m_ConnTable.Columns.Add(CONNTABLE_COMPORT, System.Type.GetType("System.String"));
				m_ConnTable.Columns.Add(CONNTABLE_ASSN, System.Type.GetType("System.String"));
				m_ConnTable.Columns.Add(CONNTABLE_COMPORTNO, System.Type.GetType("System.String"));
				m_ConnTable.Columns.Add(CONNTABLE_ASSNNO, System.Type.GetType("System.String"));
				String sSVarName = COMM_PORT1_SHAREDVAR;
				// A blank value adds no rows for that port.
				String s = GetCurrentValue(sSVarName, true);
				s = s.Trim();
				if(s.Length > 0)
				{
					try{
						// A non-numeric value is logged and skipped, leaving that port without
						// rows; otherwise the number is passed to AddConnValues with port number 1
						// or 2.
						int n = Convert.ToInt32(s);
						AddConnValues(n, 1);
					}catch(Exception ex)
					{
						System.Console.WriteLine(ex.Message);
					}
				}
				sSVarName = COMM_PORT2_SHAREDVAR;
				s = GetCurrentValue(sSVarName, true);
				s = s.Trim();
				if(s.Length > 0)
				{
					try{
						int n = Convert.ToInt32(s);
						AddConnValues(n, 2);
					}catch(Exception ex)
					{
						System.Console.WriteLine(ex.Message);
					}
				}
			}
			return true;
		}
	}
}
