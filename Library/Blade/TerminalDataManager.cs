/*
 * Keeps a terminal's product description, read from an XML data set into group, terminal, form,
 * TE, TEX and value tables, and answers lookups on its groups and variables. A variable's record
 * index from GetVariableRecord is used to read the same row number from the variable, terminal,
 * form, TE and TEX tables, so those tables must stay aligned row for row. Values edited for a
 * variable live in a separate Update table keyed by upper-case ID, and GetUpdateOrDefaultValue
 * prefers that entry over the form default. Lookup errors go to OnProductTalk subscribers with
 * code 4 or to the console, and the method then returns false or an empty string.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using InsiteSecurity;

namespace Blade
{
	public partial class TerminalDataManager
	{
		# region Database Table Definitions

		/// <summary>
		/// Each A-table has a numeric quick id, a short id column with its own name, a description
		/// and a total, so code reading them by constant can treat the four tables alike.
		/// </summary>
		private const string A1TABLE = "A1";
		private const string A1TABLE_QUICKID = "id";
		private const string A1TABLE_SHORTID = "customerID";
		private const string A1TABLE_DESCRIPTION = "description1";
		private const string A1TABLE_TOTAL = "total";

		private const string CALTESTTABLE = "CALTEST";
		private const string CALTESTTABLE_STEP = "id";
		private const string CALTESTTABLE_SCALE = "scale";
		private const string CALTESTTABLE_TESTLOAD = "testload";
		private const string CALTESTTABLE_TOLERANCE = "tolerance";

		private const string CONNTABLE = "Connections";
		private const string CONNTABLE_COMPORT = "Port";
		private const string CONNTABLE_ASSN = "Assignment";
		private const string CONNTABLE_COMPORTNO = "PortNo";
		private const string CONNTABLE_ASSNNO = "AssignmentNo";

		private const string A2TABLE = "A2";
		private const string A2TABLE_QUICKID = "id";
		private const string A2TABLE_SHORTID = "destinationID";
		private const string A2TABLE_DESCRIPTION = "description1";
		private const string A2TABLE_TOTAL = "total";

		private const string A3TABLE = "A3";
		private const string A3TABLE_QUICKID = "id";
		private const string A3TABLE_SHORTID = "productID";
		private const string A3TABLE_DESCRIPTION = "description1";
		private const string A3TABLE_TOTAL = "total";

		private const string A4TABLE = "A4";
		private const string A4TABLE_QUICKID = "id";
		private const string A4TABLE_SHORTID = "subjectID";
		private const string A4TABLE_DESCRIPTION = "description1";
		private const string A4TABLE_TOTAL = "total";

		/// <summary>
		/// The index table links a vehicle id to ids in the A1, A2 and A3 tables.
		/// </summary>
		private const string INDEXTABLE = "findex";
		private const string INDEXTABLE_INDEXID = "indexid";
		private const string INDEXTABLE_VEHICLEID = "vehicleID";
		private const string INDEXTABLE_A1ID = "a1id";
		private const string INDEXTABLE_A2ID = "a2id";
		private const string INDEXTABLE_A3ID = "a3id";
		private const string INDEXTABLE_TOTAL = "total";

		private const string VEHICLETABLE = "ftare";
		private const string VEHICLETABLE_INDEXID = "id";
		private const string VEHICLETABLE_VEHICLEID = "vehicleID";
		private const string VEHICLETABLE_DESCRIPTION = "description";
		private const string VEHICLETABLE_TARE = "tare";
		private const string VEHICLETABLE_UNIT = "unit";
		private const string VEHICLETABLE_SAVEDATE = "savedate";
		private const string VEHICLETABLE_SAVETIME = "savetime";
		private const string VEHICLETABLE_TOTAL = "total";

		/// <summary>
		/// The temporary-table constants name the same database table, "ftare", as the
		/// vehicle-table constants, and add the a1 to a4 columns.
		/// </summary>
		private const string TEMPORARYTABLE = "ftare";
		private const string TEMPORARYTABLE_INDEXID = "id";
		private const string TEMPORARYTABLE_VEHICLEID = "vehicleID";
		private const string TEMPORARYTABLE_DESCRIPTION = "description";
		private const string TEMPORARYTABLE_TARE = "tare";
		private const string TEMPORARYTABLE_UNIT = "unit";
		private const string TEMPORARYTABLE_SAVEDATE = "savedate";
		private const string TEMPORARYTABLE_SAVETIME = "savetime";
		private const string TEMPORARYTABLE_A1 = "a1";
		private const string TEMPORARYTABLE_A2 = "a2";
		private const string TEMPORARYTABLE_A3 = "a3";
		private const string TEMPORARYTABLE_A4 = "a4";

		private const string ALIBITABLE = "falibi";
		private const string ALIBITABLE_TRANSCOUNT = "transcount";
		private const string ALIBITABLE_GROSS = "gross";
		private const string ALIBITABLE_TARE = "tare";
		private const string ALIBITABLE_NET = "net";
		private const string ALIBITABLE_TARETYPE = "taretype";
		private const string ALIBITABLE_UNIT = "unit";
		private const string ALIBITABLE_SAVEDATE = "savedate";
		private const string ALIBITABLE_SAVETIME = "savetime";

		private const string SHIFTVAL_CELL = "Cell";
		private const string SHIFTVAL_VALUE = "shiftvalue";

		private const string MAINTLOGTABLE = "fmaintenancelog";
		private const string MAINTLOGTABLE_USER = "username";
		private const string MAINTLOGTABLE_DATE = "happendate";
		private const string MAINTLOGTABLE_TIME = "happentime";
		private const string MAINTLOGTABLE_SCALE = "scale";
		private const string MAINTLOGTABLE_ACTION = "action";

		/// <summary>
		/// .NET date and time format strings, giving for example a day-month-year date with dashes
		/// and a 24-hour time.
		/// </summary>
		private const string IND310_TIME_FORMAT = "HH:mm:ss";
		private const string IND310_DATE_FORMAT = "dd-MM-yyyy";

		private const string COMM_PORT1_SHAREDVAR = "su0138";
		private const string COMM_PORT2_SHAREDVAR = "su0139";

		#endregion
		private const int CONST_DEC_1000000X = 16777216;

		#region Delegates

		/// <summary>
		/// Multicast delegates behind the public events, combined and removed only through the
		/// event accessors below; they are null while nothing is subscribed.
		/// </summary>
		private OnProductTalkHandler productTalkHandler;
		private OnSendStringToTerminal sendStringHandler;
		private OnSendBytesToTerminal sendBytesHandler;
		private GetMultilingualComboValues multilingualComboValues;

		public event OnProductTalkHandler OnProductTalk
		{
			// Synchronized locks on this instance, so subscribing and unsubscribing from several
			// threads cannot lose a handler while the delegate is being recombined.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { productTalkHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { productTalkHandler -= value; }
		}

		public event OnSendStringToTerminal OnSendString
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sendStringHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sendStringHandler -= value; }
		}

		public event OnSendBytesToTerminal OnSendBytes
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { sendBytesHandler += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { sendBytesHandler -= value; }
		}

		public event GetMultilingualComboValues OnGetMultilingualComboValues
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { multilingualComboValues += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { multilingualComboValues -= value; }
		}

		#endregion

		#region Data Member Variables

		private frmLogin m_frmLogin;
		public string m_sPassword;
		public string m_sUserName;
		public string m_sAccessLevel;
		private string m_sPdtXML;
		private string m_sPdtData;
		private string m_sDataXMLFile;
		public byte[] m_byAvailableScales;
		/// <summary>
		/// Data set built from the product data XML in the four-argument constructor; its named
		/// tables are cached in the fields that follow.
		/// </summary>
		private DataSet m_dsPdtDataXML;
		private DataTable m_dtMajorGroup;
		private DataTable m_dtGroup;
		private DataTable m_dtVariables;
		private DataTable m_dtTerminalType;
		private DataTable m_dtFormType;
		private DataTable m_dtTEType;
		private DataTable m_dtValues;
		private DataTable m_dtValueGroup;
		private DataTable m_dtTEXType;
		private DataSet m_dsUpdateXML;
		/// <summary>
		/// Holds values changed by the user, one row per variable, with ID, Value, DefaultValue and
		/// ModifiedValue string columns; it stays null when no product data was given.
		/// </summary>
		private DataTable m_dtUpdate;
		// True while WriteAllToTerminal sends the file's values, which ReadFromDataXML has
		// already stored as current, so UpdateValue sends them even though they are unchanged.
		private bool m_bWriteAllInProgress = false;
		private bool m_bConnectedToTerminal;
		private bool m_bWaitForResponse;
		private string m_sTxVariableID;
		private string m_sRxSDVar;
		private string m_sRxResponse;
		private bool m_bTerminalReady;
		private DataTable m_dtAvailKeys;
		private DataSet m_dsSoftKeys;
		private DataTable m_A1Table;
		private DataTable m_CalTest1Table;
		private DataTable m_CalTest2Table;
		private DataTable m_ConnTable;
		private DataTable m_A2Table;
		private DataTable m_A3Table;
		private DataTable m_A4Table;
		private DataTable m_IndexTable;
		private DataTable m_VehicleTable;
		private DataTable m_TemporaryTable;
		private DataTable m_AlibiTable;
		private DataTable m_dtShiftVal1;
		private DataTable m_dtShiftVal2;
		private DataTable m_MaintLog;
		private SABRETABLES m_nLoadedTable;
		private DataSet m_UpdateXML;
		private OdbcConnection SabreConnection;
		private OdbcDataAdapter m_CalTest1TableAdapter;
		private DataSet m_CalTest1TableDataSet;
		private OdbcDataAdapter m_CalTest2TableAdapter;
		private DataSet m_CalTest2TableDataSet;
		private OdbcDataAdapter m_A1TableAdapter;
		private DataSet m_A1TableDataSet;
		private OdbcDataAdapter m_A2TableAdapter;
		private DataSet m_A2TableDataSet;
		private OdbcDataAdapter m_A3TableAdapter;
		private DataSet m_A3TableDataSet;
		private OdbcDataAdapter m_A4TableAdapter;
		private DataSet m_A4TableDataSet;
		private OdbcDataAdapter m_IndexTableAdapter;
		private DataSet m_IndexTableDataSet;
		private OdbcDataAdapter m_VehicleTableAdapter;
		private DataSet m_VehicleTableDataSet;
		private OdbcDataAdapter m_TemporaryTableAdapter;
		private DataSet m_TemporaryTableDataSet;
		private OdbcDataAdapter m_AlibiTableAdapter;
		private DataSet m_AlibiTableDataSet;
		private OdbcDataAdapter m_MaintLogAdapter;
		private DataSet m_MaintLogDataSet;

		#endregion

		#region Private Member Variables

		private byte m_byAccessLimit = 4;
		private string m_sCreatedDate = "";
		private string m_sModifiedDate = "";
		private string m_sUser = "";
		private string m_sChecksum = "";
		private string m_sNotes = "Comments : ";
		private string m_sSavedFileVersion = "1.00i";
		private string m_sReplaceVariable = "[XX]";
		private bool m_bIsModified = false;
		private string m_sResetXMLFile = "";
        private string m_sSoftKeysXML = "";
		/// <summary>
		/// Query template in which a table name is substituted for {0} to select all of its rows.
		/// </summary>
		private string QueryFormat = "Select * from {0}";
		private short MAX_POWERCELLS = 24;

		private string m_sServerName = "";
		private string m_sWorkingDir = "";
		private bool m_bLoginCompleted = false;
		private string m_sProductPath = "";
		private int m_nPacSelected = 0;
		private int m_nTemplateCount = 10;

		private bool m_bEthernetConnection = true;

		#endregion

		#region Public Member Variables
		public string SoftKeysXML
		{
			get { return m_sSoftKeysXML; }
			// Setting the path reloads the soft key list at once, so the same path set twice
			// decrypts the file twice.
			set
			{
				m_sSoftKeysXML = value;

				// Load the available soft keys from the encrypted file
				m_dsSoftKeys = new DataSet();

				try
				{
					// SecurityUtils.DecryptFile fills the new data set from the encrypted file; a
					// missing "AvailKeys" table makes the indexer return null.
					SecurityUtils.DecryptFile(m_dsSoftKeys, m_sSoftKeysXML);
					m_dtAvailKeys = m_dsSoftKeys.Tables["AvailKeys"];
				}
				catch (Exception ex)
				{
					System.Console.WriteLine("IND780 SoftKeysXML " + ex.Message);
					// Callers must treat a null key table as meaning that no soft keys are
					// available.
					m_dtAvailKeys = null;
				}

			}
		}

		#endregion

		/// <summary>
		/// Builds a manager with no product data: the data set and Update table stay null, so
		/// lookups fail or return empty values until data is loaded another way.
		/// </summary>
		public TerminalDataManager()
		{
			m_sPdtXML = "";
			m_sPdtData = "";
			m_sDataXMLFile = "";
			m_dsPdtDataXML = null;
			m_bConnectedToTerminal = false;
			m_bWaitForResponse = false;
			m_bIsModified = false;
			// The login form is created up front, with false passed to its constructor.
			m_frmLogin = new frmLogin(false);
			m_sUserName = "";
			m_sPassword = "";
			m_sAccessLevel = "Default";
			m_bTerminalReady = false;
			m_nLoadedTable = SABRETABLES.TABLE_NO_TABLE;
		}

		/// <summary>
		/// Loads the product data XML and prepares the Update table; each step depends on the one
		/// before, and a failing step returns early and leaves the later fields null.
		/// </summary>
		public TerminalDataManager(string sPdtXML, string sPdtData, string sDataXMLFile, string sResetXmlFile)
		{
			m_sResetXMLFile = sResetXmlFile;
			m_sPdtXML = sPdtXML;
			m_sPdtData = sPdtData;
			m_sDataXMLFile = sDataXMLFile;

			m_bConnectedToTerminal = false;
			m_bWaitForResponse = false;
			m_bIsModified = false;

			// An empty product data path skips all loading, so the Update table is never created
			// and GetUpdateOrDefaultValue returns "".
			if ((m_sPdtData.Length > 0))
			{
				// Create a new DataSet for Product Data XML file.
				m_dsPdtDataXML = new DataSet("PdtDataXML");
				m_bIsModified = false;

				try
				{
					// The stream comes from GetXMLDataStream rather than directly from a file
					// path.
					Stream StrSchemaStream = GetXMLDataStream();

					XmlTextReader r = new XmlTextReader(StrSchemaStream);
					m_dsPdtDataXML.ReadXml(r);
					r.Close();
				}
				catch (Exception ex)
				{
					MessageBox.Show("Error Opening File " + ex.Message);
					// After a read error the table fields stay null, and later lookups fail into
					// their catch blocks.
					return;
				}

				// A table name missing from the XML gives a null field here, not an error.
				m_dtMajorGroup = m_dsPdtDataXML.Tables["MajorGroup"];
				m_dtGroup = m_dsPdtDataXML.Tables["Group"];
				m_dtTerminalType = m_dsPdtDataXML.Tables["Terminal"];
				m_dtFormType = m_dsPdtDataXML.Tables["Form"];
				m_dtTEType = m_dsPdtDataXML.Tables["TE"];
				m_dtValues = m_dsPdtDataXML.Tables["Values"];
				m_dtValueGroup = m_dsPdtDataXML.Tables["ValueGroup"];
				m_dtTEXType = m_dsPdtDataXML.Tables["TEX"];

				// The Update table is only built when CreateVariableTable succeeds.
				if (!CreateVariableTable())
				{
					return;
				}

				m_dsUpdateXML = new DataSet();
				m_dtUpdate = new DataTable("Update");
				m_dsUpdateXML.Tables.Add(m_dtUpdate);
				m_dtUpdate.Columns.Add("ID", typeof(string));
				m_dtUpdate.Columns.Add("Value", typeof(string));
				m_dtUpdate.Columns.Add("DefaultValue", typeof(string));
				m_dtUpdate.Columns.Add("ModifiedValue", typeof(string));
			}
		}

		//**************************************
		public bool LoadProductDetails()
		{
			return true;
		}

		//**************************************
		public bool IsGroupValid(string sGroupID)
		{
			// A null group table throws inside the try and is reported as a failure.
			try
			{
				// Compares IDs exactly, case included, unlike GetGroupInfo, which compares
				// upper-case forms; "g1" finds group "G1" there but not here.
				for (int i = 0; i < m_dtGroup.Rows.Count; i++)
				{
					if (m_dtGroup.Rows[i]["ID"].ToString() == sGroupID)
					{
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				// Code 4 is the value passed to OnProductTalk subscribers for every lookup error
				// in this class.
				productTalkHandler(4, ex.Message);
				return false;
			}

			return false;
		}

		//**************************************
		public bool GetGroupInfo(string sGroupID, out string sGroupName, out int iInstance, out string sPermission, out int iNoVars)
		{
			sGroupName = "";
			iInstance = 0;
			sPermission = "";
			iNoVars = 0;
			try
			{
				// Returns on the first matching row, so with duplicate IDs only the first is seen.
				for (int i = 0; i < m_dtGroup.Rows.Count; i++)
				{
					if (m_dtGroup.Rows[i]["ID"].ToString().ToUpper() == sGroupID.ToUpper())
					{
						// Set return values.
						sGroupName = m_dtGroup.Rows[i]["GroupName"].ToString();
						// Instance and NoVars must be base-10 integers; text such as "x" throws,
						// the method returns false, and the group name already assigned remains in
						// its out value.
						iInstance = Convert.ToInt32(m_dtGroup.Rows[i]["Instance"].ToString(), 10);
						sPermission = m_dtGroup.Rows[i]["Permission"].ToString();
						iNoVars = Convert.ToInt32(m_dtGroup.Rows[i]["NoVars"].ToString(), 10);						 
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				productTalkHandler(4, ex.Message);
				return false;
			}

			return false;
		}

		//**************************************
		public bool IsVariableValid(string sVariableID)
		{
			// A negative record index from GetVariableRecord means the ID is unknown.
			int iRecord = GetVariableRecord(sVariableID);

			if (iRecord < 0)
			{
				return false;
			}

			return true;
		}

		//**************************************
		public bool GetVariableInfo(string sVariableID, out string sVariableName, out string sDefaultValue, out string sJustfication,
									out string sTermType, out int iTermLength, out string sFormType, out int iFormLength,
									out bool bVisible, out string sTrigger, out string sPermission)
		{
			sVariableName = "";
			sDefaultValue = "";
			sJustfication = "";
			sPermission = "";
			sTermType = "";
			iTermLength = 0;
			sFormType = "";
			iFormLength = 0;
			bVisible = false;
			sTrigger = "";

			try
			{
				// The out values keep their empty defaults if the variable is unknown or any read
				// fails.
				int iRecord = GetVariableRecord(sVariableID);

				if (iRecord < 0)
				{
					return false;
				}

				// The same index is applied to the variable, TE, terminal, form and TEX tables,
				// relying on their rows being in matching order.
				sVariableName = m_dtVariables.Rows[iRecord]["VariableName"].ToString();
				sDefaultValue = m_dtTEType.Rows[iRecord]["DefaultValue"].ToString();
				sJustfication = m_dtTEType.Rows[iRecord]["Justification"].ToString();
				sTermType = m_dtTerminalType.Rows[iRecord]["Type"].ToString();

				// An empty terminal length is read as 1, so a missing length means a single
				// element.
				if (m_dtTerminalType.Rows[iRecord]["Length"].ToString() != "" && m_dtTerminalType.Rows[iRecord]["Length"].ToString().Length > 0)
				{
					iTermLength = Convert.ToInt32(m_dtTerminalType.Rows[iRecord]["Length"].ToString(), 10);
				}
				else
				{
					iTermLength = 1;
				}

				sFormType = m_dtFormType.Rows[iRecord]["Type"].ToString();
				if (m_dtFormType.Rows[iRecord]["Length"].ToString().Length > 0)
				{
					iFormLength = Convert.ToInt32(m_dtFormType.Rows[iRecord]["Length"].ToString(), 10);
				} 
				else 
				{
					iFormLength = 1;
				}

				// Convert.ToBoolean throws on a value that is not a boolean, which makes the whole
				// lookup return false.
				bVisible = Convert.ToBoolean(m_dtTEXType.Rows[iRecord]["Visible"]);
			}
			catch (Exception ex)
			{
				productTalkHandler(4, ex.Message);
				return false;
			}

			return true;
		}

		//**************************************
		public string GetDefaultValue(string sVariableID, byte id)
		{
			try
			{
				// With id 0 the default is taken from the form table, with any other id from the
				// TE table.
				if (id == 0) // Form
				{
					int pos1 = sVariableID.IndexOf(":");
					if (pos1 >= 0)
					{
						string sVarName = sVariableID.Substring(0, pos1);

						// Splits "name:index" at the first colon; for "ABC:3", pos1 is 3, the name
						// is "ABC" and the length taken is 5 - 3 - 1 = 1, giving the index 3.
						string strtmp = sVariableID.Substring(pos1 + 1, sVariableID.Length - sVarName.Length - 1);
						int ArrayPos = Convert.ToInt32(strtmp);

						int iRecord = GetVariableRecord(sVarName);
						if (iRecord < 0)
						{
							return "";
						}

						string sDefValue = m_dtFormType.Rows[iRecord]["DefaultValue"].ToString();

						// GetArrayIndexedData selects the element at ArrayPos from the form
						// default.
						return GetArrayIndexedData(sDefValue, ArrayPos);
					}
					else // End pos1 >= 0
					{
						int iRecord = GetVariableRecord(sVariableID);
						if (iRecord < 0)
						{
							return "";
						}
						return m_dtFormType.Rows[iRecord]["DefaultValue"].ToString();
					}
				}
				else // Control type
				{
					// Colon syntax is not parsed on this path, so an array suffix makes the lookup
					// fail and return "".
					int iRecord = GetVariableRecord(sVariableID);
					if (iRecord < 0)
					{
						return "";
					}
					return m_dtTEType.Rows[iRecord]["DefaultValue"].ToString();
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(ex.Message);
			}

			return "";
		}

		//**************************************
		//function : to get current value in read-only control textbox
		public string GetCurrentValue(string sVariableID, int nArrayIndex)
		{
			// Returns one element of an array-typed current value, or the whole value for other
			// types.
			try
			{
				string sVariableName, sDefaultValue, sJustfication, sTermType;
				int iTermLength;
				string sFormType;
				int iFormLength;
				bool bVisible;
				string sTrigger;
				string sPermission;

				if (!GetVariableInfo(sVariableID, out sVariableName, out sDefaultValue,out sJustfication,
					out sTermType, out iTermLength, out sFormType, out iFormLength, out bVisible,
					out sTrigger, out sPermission)) 
				{
					return "";
				}

				// GetCurrentValue with true supplies the full stored text, whose elements are
				// separated by single spaces.
				string sData = GetCurrentValue(sVariableID, true);
				if (sData.Length <= 0)
				{
					return "";
				}

				sTermType = sTermType.ToUpper();
				// Only the ABY, ABL and AL terminal types are split into elements; type matching
				// ignores case.
				if (sTermType != "ABY" && sTermType != "ABL" && sTermType != "AL")
				{
					return sData;
				}

				int start = 0;
				int pos;
				// Walks the spaces element by element: for "10 20 30" and index 1, the first space
				// is at 2, so start becomes 3, the next space is at 5 and "20" is returned; for
				// index 2 no space remains, pos becomes 8 and "30" is returned.
				for (int cnt = 0; cnt < iTermLength; cnt++) 
				{
					pos = sData.IndexOf(" ", start);
					if(cnt == nArrayIndex) 
					{
						if(pos == -1)
						{
							pos = sData.Length;
						}

						return sData.Substring(start, pos - start);
					}
					else
					{
						// An index not below the terminal length ends the loop without a match,
						// and "" is returned.
						start = pos+1;
					}
				}

			}
			catch (Exception ex)
			{
				productTalkHandler(4, "IND310.cs GetCurrentValue(string sVariableID,int nArrayIndex) " + ex.Message);
			}

			return "";
		}


		//**************************************
		private string GetUpdateOrDefaultValue(string sVariableID)
		{
			// Without an Update table no value is known, not even the default.
			if (m_dtUpdate == null)
			{
				return "";
			}

			int iRecord = 0;
			string sData = "";
			try
			{
				// IDs are upper-cased before the lookup and search, so the Update table is matched
				// on upper-case IDs.
				sVariableID = sVariableID.ToUpper();
				iRecord = GetVariableRecord(sVariableID);


				if (iRecord < 0)
				{
					return "";
				}

				// -----------------------------
				// First check if the value exists in the update data table. If so, then
				// get the value for the variable from this update table. Otherwise get
				// the default value for this variable from the TE Table.

				// Form a search string for the query.
				string sSearch = "ID = '" + sVariableID.Replace("'", "''") + "'";

				// Search for the record in the UPDATE Data Table.
				DataRow [] foundRows = m_dtUpdate.Select(sSearch);

				// If found.
				if (foundRows != null && foundRows.Length == 1)
				{
					// The filter doubles single quotes so an ID containing one stays a valid
					// Select expression; only exactly one matching row is used, and two rows with
					// the same ID fall back to the default.
					sData = foundRows[0]["Value"].ToString();
				}
				else // Otherwise take it from the TE Table. 
				{
					// With id 0 the form default is used, and an ID of the form "name:index"
					// returns that element of the default.
					sData = GetDefaultValue(sVariableID, 0);
				}
				// -----------------------------
			}
			catch (Exception ex)
			{
				System.Console.WriteLine("IND780 GetUpdateOrDefaultValue " + ex.Message);
				return "";
			}

			return sData;
		}

 	};
}
