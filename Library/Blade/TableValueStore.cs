using System;
using System.Xml;
using System.Data;
using System.IO;
using System.Text;
using InsiteSecurity;

namespace Blade
{
	public partial class TableValueStore
	{
        #region -- CONSTANTS .

        public const string RealTime = "rt";
        public const string NotApplicable = "na";
        public const string RealTimeCommands = "rc";
        private const string DOUBLEQUOTE = "\"";
        private const string COMMA = ",";
        /// <summary>
        /// The literal is hexadecimal, so the value is 16,777,216 (2 to the 24th), not one million.
        /// </summary>
        private const Int32 CONST_DEC_1000000X = 0x1000000;

        # region * caltext
        /// <summary>
        /// These are String.Format patterns in which {0} takes a number. For example,
        /// m_sCalTextUnit with "01" yields "ce0119", the same ce{nn}xx id pattern that
        /// FormatLocalVariable97 builds for ce{nn}11.
        /// </summary>
        private const string m_sCalText = "CalText{0}";
        private const string m_sCalTextUnit = "ce{0}19";
        #endregion

        # region THIS IS FOR CAL FREE WEIGHTCAL VARIABLE ID
        private const String CALFREE_CELL = "Cell";
        private const String CALFREE_SERIAL = "Serial";
        private const String CALFREE_OUTPUT = "Output";
        # endregion

        # region THIS IS FOR DIGITAL I/O VARIABLE ID."
        private const string DIO_TABLE = "DIO";
        private const string DIO_LOCATION = "Location";
        private const string DIO_POLARITY = "Polarity";
        private const string DIO_CHANNEL = "Channel";
        private const string DIO_ASSIGNMENT = "Assignment";
        private const string DIO_CHANNEL_INDEX = "ChanIndex";
        private const string DIO_ASSN_INDEX = "AssnIndex";
        private const string DIO_ISVALIDDIO = "DIOValidity";
        private const string DIO_ORIG_VALUE = "OriginalValue";
        private const Int32 DIO_DISCRETEINPUT = 0x01;                            // INPUT BIT - 0x01
        private const Int32 DIO_DISCRETEOUTPUT = 0x02;                           // OUTPUT BIT - 0x02
        private const Int32 DIO_DISCRETEOTHERS = 0x03;                           // OTHERS IS (INPUT BIT & OUTPUT BIT) - 0x03
        # endregion

        # region THIS IS FOR CALTEST VARIABLE ID
        private const string CALTEST_STEP = "Step";
        private const string CALTEST_TESTLOAD = "TestLoad";
        private const string CALTEST_TOLERANCE = "Tolerance";
        private const string CALTEST_PROMPT = "Prompt";
        #endregion

        # region THIS IS FOR CONTROL OFFSET
        private const string SHIFTVAL_CELL = "Cell";
        private const string SHIFTVAL_VALUE = "shiftvalue";
        #endregion

        # region THIS IS FOR TARE TABLE.
        private const string TARE_TABLE = "TareTable";
        private const string TARE_ID = "ID";
        private const string TARE_TAREWT = "Tare";
        private const string TARE_DESC = "Description";
        private const string TARE_TOTAL = "N";
        private const string TARE_TOTALWT = "Total";
        private const string TARE_UNIT = "Units";
        private const Int32 TARE_TABLE_COL_COUNT = 9;
        #endregion
        
        # region THIS IS FOR TARGET TABLE.
        private const string TARGET_TABLE = "TargetTable";
        private const string TARGET_ID = "ID";
        private const string TARGET_DESC = "Description";
        private const string TARGET_TARGET = "Target";
        private const string TARGET_UNIT = "Units";
        private const string TARGET_SPILL = "Spill";
        private const string TARGET_PTOL = "PlusTol";
        private const string TARGET_MTOL = "MinusTol";
        private const string TARGET_FINE = "Fine";
        private const Int32 TARGET_TABLE_COL_COUNT = 9;
        /// <summary>
        /// These are zero-based column positions in a target row, and they do not follow the order
        /// in which the names are declared. ID is 0, Description 1, Target 2 and Units 3, then
        /// MinusTol 4, PlusTol 5, Fine 6 and Spill 7.
        /// </summary>
        private const byte TARGET_ID_POS = 0;
        private const byte TARGET_DESC_POS = 1;
        private const byte TARGET_TARGET_POS = 2;
        private const byte TARGET_UNIT_POS = 3;
        private const byte TARGET_SPILL_POS = 7;
        private const byte TARGET_PTOL_POS = 5;
        private const byte TARGET_MTOL_POS = 4;
        private const byte TARGET_FINE_POS = 6;
        #endregion

        # region THIS IS FOR CALERROR TABLE.
        private const string ERROR_TABLE = "Error";
        private const string ERROR_DATE = "Date";
        private const string ERROR_SOURCE = "Source";
        private const string ERROR_MESSAGE = "Message";
        private const Int32 ERROR_TABLE_COL_COUNT = 4;
        /// <summary>
        /// These are the error column positions: Date 0, Source 1 and Message 3, within a row of
        /// ERROR_TABLE_COL_COUNT (4) columns.
        /// </summary>
        private byte ERROR_DATE_POS = 0;
        private byte ERROR_SOURCE_POS = 1;
        private byte ERROR_MESSAGE_POS = 3;
        #endregion

        # region THIS IS FOR ALIBI TABLE.
        private const string ALIBI_TABLE = "Alibi";
        private const string ALIBI_DATE = "Date";
        private const string ALIBI_BG = "BG";
        private const string ALIBI_TRANSACTION = "Transaction";
        private const string ALIBI_T = "T";
        private const string ALIBI_N = "N";
        private const string ALIBI_UNIT = "Units";
        private const Int32 ALIBI_TABLE_COL_COUNT = 7;
        private byte ALIBI_DATE_POS = 0;
        private byte ALIBI_TRANS_POS = 2;
        private byte ALIBI_BG_POS = 2;
        private byte ALIBI_T_POS = 4;
        private byte ALIBI_N_POS = 3;
        private byte ALIBI_UNIT_POS = 5;
        #endregion
	
        # region THIS IS FOR CHANGE TABLE.
        private const string CHANGE_TABLE = "Change";
        private const string CHANGE_DATE = "Date";
        private const string CHANGE_USER = "Username";
        private const string CHANGE_SDNAME = "SDName";
        private const string CHANGE_VALUE = "Value";
        private const byte CHANGE_DATE_POS = 0;
        private const byte CHANGE_USER_POS = 1;
        private const byte CHANGE_SDNAME_POS = 2;
        private const byte CHANGE_VALUE_POS = 3;
        #endregion

        # region THIS IS FOR MAINTENANCE TABLE.
        private const string MAINT_TABLE = "Maintenance";
        private const string MAINT_DATE = "Date";
        private const string MAINT_USER = "Username";
        private const string MAINT_DEVICE = "Device";
        private const string MAINT_EVENT = "Event";
        private const string MAINT_STATUS = "Status";
        /// <summary>
        /// The maintenance positions skip 3: Event is at 4 and Status at 5 in a six-column row.
        /// </summary>
        private const byte MAINT_DATE_POS = 0;
        private const byte MAINT_USER_POS = 1;
        private const byte MAINT_DEVICE_POS = 2;
        private const byte MAINT_EVENT_POS = 4;
        private const byte MAINT_STATUS_POS = 5;
        private const Int32 MAINT_TABLE_COL_COUNT = 6;
        #endregion

        # region THIS IS FOR TARE TABLE.
        /// <summary>
        /// These are the tare column positions: ID 0, Description 1, Tare 2, Units 3, N 4 and Total
        /// 5.
        /// </summary>
        private const byte TARE_ID_POS = 0;
        private const byte TARE_TAREWT_POS = 2;
        private const byte TARE_DESC_POS = 1;
        private const byte TARE_TOTAL_POS = 4;
        private const byte TARE_TOTALWT_POS = 5;
        private const byte TARE_UNIT_POS = 3;
        #endregion

        # region THIS IS FOR TARE TABLE.
        /// <summary>
        /// These are the file names and folders for each table. The tare and target CSV files share
        /// \Terminal\Tables, while the alibi, error, maintenance and change files share
        /// \Terminal\his.
        /// </summary>
        private const string TARE_TABLE_FILE = "Standard_a1.csv";
        private const string TARE_TABLE_LOCATION = "\\Terminal\\Tables";
        #endregion
        
        # region THIS IS FOR TARGET TABLE.
        private const string TARGET_TABLE_FILE = "Standard_a2.csv";
        private const string TARGET_TABLE_LOCATION = "\\Terminal\\Tables";
        #endregion

        # region THIS IS FOR ALIBI TABLE.
        private const string ALIBI_TABLE_FILE = "alibi.csv";
        private const string ALIBI_TABLE_LOCATION = "\\Terminal\\his";
        #endregion

        # region THIS IS FOR ERROR TABLE.
        private const string ERROR_TABLE_FILE = "Error.csv";
        private const string ERROR_TABLE_LOCATION = "\\Terminal\\his";
        #endregion

        # region THIS IS FOR MAINT TABLE.
        private const string MAINT_TABLE_FILE = "Maintenance.csv";
        private const string MAINT_TABLE_LOCATION = "\\Terminal\\his";
        #endregion

        # region THIS IS FOR CAHNGE TABLE.
        private const string CHANGE_TABLE_FILE = "Change.csv";
        private const string CHANGE_TABLE_LOCATION = "\\Terminal\\his";
        #endregion

        # region * caltest1
        /// <summary>
        /// There is one CalTest configuration file for each number from 1 to 4, numbered like
        /// m_dtCalTest1 to m_dtCalTest4, and all of them sit in \Terminal\caltest.
        /// </summary>
        private const string CALTEST1_TABLE_FILE = "CalTest1.cfg";
        private const string CALTEST2_TABLE_FILE = "CalTest2.cfg";
        private const string CALTEST3_TABLE_FILE = "CalTest3.cfg";
        private const string CALTEST4_TABLE_FILE = "CalTest4.cfg";
        private const string CALTEST_TABLE_LOCATION = "\\Terminal\\caltest";
        #endregion		
        
        #endregion

        /// <summary>
        /// These are the backing delegates for the four events below. Each stays null until a
        /// handler is added, so raising one needs a null check.
        /// </summary>
        private OnProductTalkHandler productTalkHandler;
        private OnSendStringToTerminal sendStringCallback;
        private OnSendBytesToTerminal sendBytesHandler;
        private GetMultilingualComboValues multilingualComboValues;

        /// <summary>
        /// Product event.
        /// </summary>
		public event OnProductTalkHandler OnProductTalk
        {
            // Delegate += builds a new combined delegate and assigns it back. The lock on this
            // makes that read-modify-write atomic, so handlers added or removed from different
            // threads are not lost. The other three events use the same lock.
            add { lock (this) { productTalkHandler += value; } }
            remove { lock (this) { productTalkHandler -= value; } }
        }

        /// <summary>
        /// Event for frmMain to Implement sending string to terminal.
        /// </summary>
        public event OnSendStringToTerminal OnSendString
        {
            add { lock (this) { sendStringCallback += value; } }
            remove { lock (this) { sendStringCallback -= value; } }
        }

        /// <summary>
        /// Event for frmMain to Implement sending Bytes to terminal.
        /// </summary>
        public event OnSendBytesToTerminal OnSendBytes
        {
            add { lock (this) { sendBytesHandler += value; } }
            remove { lock (this) { sendBytesHandler -= value; } }
        }

        /// <summary>
        /// Event for frmMain to get the Multilingual combobox values
        /// </summary>
        public event GetMultilingualComboValues OnGetMultilingualComboValues
        {
            add { lock (this) { multilingualComboValues += value; } }
            remove { lock (this) { multilingualComboValues -= value; } }
        }

        private byte m_byAccessLimit = 4;
        /// <summary>
        /// Created Date of this Product Data file.
        /// </summary>
        private string m_sCreatedDate = "";
        /// <summary>
        /// Last Modified Date of the Product Data file.
        /// </summary>
        private string m_sModifiedDate = "";
        /// <summary>
        /// Name of the User who last modified the Data.
        /// </summary>
        private string m_sUser = "";
        private string m_sChecksum = "";
        /// <summary>
        /// If any Notes to be added in the Data.
        /// </summary>
        private string m_sNotes = "Comments : ";
        /// <summary>
        /// Saved File version.
        /// </summary>
        private string m_sSavedFileVersion = "1.00j";
        /// <summary>
        /// Variable number of Power Cells.
        /// </summary>
        private short m_nCalFreeCount = 12;
        /// <summary>
        /// Maximum number of Power Cells supported by this terminal.
        /// </summary>
        private short MAX_POWERCELLS = 24;
        /// <summary>        
        /// this variable is to replace by [XX] in all Table strings.
        /// </summary>
        private string m_sReplaceVariable = "[XX]";

        /// <summary>
        /// server name
        /// </summary>
        private string m_sServerName = "";
        /// <summary>
        /// Working Directory for the Product DLL
        /// </summary>
        private string m_sWorkingDir = "";        
        /// <summary>
        /// Modified status of the Work file for File Save feature.
        /// </summary>
        private bool m_bIsModified = false;

		// PRODUCT FRIENDLY NAME
        /// <summary>
        /// Name of the Product for Title.        
        /// </summary>
		private const string PRODUCT_NAME = "IND780";


        /// <summary>
        /// Setting the path reloads the available soft keys, while reading returns only the stored
        /// path.
        /// </summary>
        public string SoftKeysXML
        {
            get
            {
                return m_sSoftKeysXML;
            }

            set
            {
                m_sSoftKeysXML = value;
                // A fresh DataSet on every set keeps tables from an earlier file out of the new
                // load.
                m_dsSoftKeys = new DataSet();
                          
                try
                {
                    // SecurityUtils comes from InsiteSecurity. It receives the target DataSet and
                    // the file path, and any exception it throws lands in the catch below.
                    SecurityUtils.DecryptFile(m_dsSoftKeys, m_sSoftKeysXML);

                    // The DataTableCollection indexer returns null for a name it does not hold. So
                    // a file without an AvailKeys table also leaves m_dtAvailKeys null, just
                    // without the console message.
                    m_dtAvailKeys = m_dsSoftKeys.Tables["AvailKeys"];
                }

                catch (System.Exception ex)
                {
                    Console.WriteLine("IND780 SoftKeysXML " + ex.Message);
                    // After a failed load, m_dtAvailKeys is null while m_sSoftKeysXML already
                    // holds the new path, so code that reads the keys must handle null.
                    m_dtAvailKeys = null;
                }
            }
        }

        /// <summary>
        /// XmlFilename for PDT Data.
        /// </summary>
        private string m_sDownloadApp = "";
        /// <summary>
        /// XmlFilename for PDT Reset Command structure.
        /// </summary>
        private string m_sResetXMLFile = "";        
        /// <summary>
        /// XmlFilename for Read/Write All Command structure.
        /// </summary>
        private string m_sReadWriteAllFile = "";

        /// <summary>
        /// XmlFilename for list of Available Soft Keys in the terminal.
        /// </summary>
        private string m_sSoftKeysXML = "";

        /// <summary>
        /// PDT Data XML String.
        /// </summary>
        private string m_sPdtXML;     
        /// <summary>
        /// PDT Data String.
        /// </summary>
        private string m_sPdtData;
        /// <summary>
        /// PDT Data XML filename.
        /// </summary>
        private string m_sDataXMLFile;
        /// <summary>
        /// Form for Login.
        /// </summary>
        private frmLogin m_frmLogin;
        /// <summary>
        /// Login Password set by the Logged in User.
        /// </summary>
        public string m_sPassword;
        /// <summary>
        /// Login Username set by the Logged in User.
        /// </summary>
        public string m_sUserName;
        /// <summary>
        /// Login access Level set by the Logged in User.
        /// </summary>
        public string m_sAccessLevel;
        private bool m_bLoginCompleted = false;
        /// <summary>
        /// Data set and tables to manipulate the Product Data.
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
		/// <summary>
		/// Save Table of updated variables (used by FrmSave)
		/// </summary>
		private DataSet m_dsUpdateXML;
		/// <summary>
		/// This table holds rows with ID, Value, DefaultValue and ModifiedValue columns. Only the
		/// PDT constructor creates it, so it stays null after the default constructor.
		/// </summary>
		private DataTable m_dtUpdate;
		// True while WriteAllToTerminal sends the file's values, which ReadFromDataXML has
		// already stored as current, so UpdateValue sends them even though they are unchanged.
		private bool m_bWriteAllInProgress = false;

        /// <summary>
        /// Product Path.        
        /// </summary>
        private string m_sProductPath = "";
        /// <summary>
        /// Indicator to check if connected to the terminal.
        /// </summary>
        private bool m_bConnectedToTerminal;        
        /// <summary>
        /// Indicates that the variable response from the terminal is pending.
        /// </summary>
        private bool m_bWaitForResponse;
        /// <summary>
        /// TxVariablenumber that is used exclusively for Power Cell variables.
        /// </summary>
        private string m_sTxVariableID;
        /// <summary>
        /// Rx Response received from terminal for the corresponding request.
        /// </summary>
        private string m_sRxResponse;
        /// <summary>
        /// Indicator to check that terminal is connect, else do not write to it.
        /// </summary>
        private bool m_bTerminalReady;
        /// <summary>
        /// Indicator to check, what are the available Scales for the terminal. Canbe extended in future
        /// for Multiple Scale Alibi and CalTest.
        /// </summary>
        public byte[] m_byAvailableScales;
        /// <summary>
        /// Ethernet connection 
        /// </summary>
        private bool m_bEthernetConnection = true;
        private int m_nPacSelected = 0;
        int m_nTemplateCount = 10;
        /// <summary>
        /// Available Softkys on Terminal for Custom Programming.
        /// </summary>
        private DataTable m_dtAvailKeys;
        private DataSet m_dsSoftKeys;
        /// <summary>
        /// Encoding information to convert the Plot Ascii data to HEX.
        /// </summary>
        private Encoding m_InSiteEncoding;

        /// <summary>
        /// Only the default constructor sets this to TABLE_NO_TABLE. The PDT constructor leaves it
        /// at default(EXCALTABLES).
        /// </summary>
        private EXCALTABLES m_nLoadedTable;
        /// <summary>
        /// Tables - Power CAL Free Weight information
        /// </summary>
        private DataTable m_dtCalFree1;
        private DataTable m_dtCalFree2;
        private DataTable m_dtCalFree3;
        private DataTable m_dtCalFree4;
        /// <summary>
        /// Tables - Power CAL Test Loading Steps
        /// </summary>
        private DataTable m_dtCalTest1;
        private DataTable m_dtCalTest2;
        private DataTable m_dtCalTest3;
        private DataTable m_dtCalTest4;
        /// <summary>
        /// Control Offset Table
        /// </summary>
        private DataTable m_dtShiftVal1;
        private DataTable m_dtShiftVal2;
        private DataTable m_dtShiftVal3;
        private DataTable m_dtShiftVal4;
        /// <summary>
        /// Tare Table
        /// </summary>
        private DataTable m_dtTareTable;
        /// <summary>
        /// Target Table
        /// </summary>
        private DataTable m_dtTargetTable;
        /// <summary>
        /// Alibi Table
        /// </summary>
        private DataTable m_dtAlibiTable;
        /// <summary>
        /// Error Table
        /// </summary>
        private DataTable m_dtErrorTable;
        /// <summary>
        /// Maintenance Table
        /// </summary>
        private DataTable m_dtMaintenanceTable;
        /// <summary>
        /// Change Table
        /// </summary>
        private DataTable m_dtChangeTable;
        /// <summary>
        /// Event - Digital Input/Output Table.
        /// </summary>
        private DataTable m_dtDIOTable;
        private DataTable m_dtDIOInputTable;
        private DataTable m_dtDIOOutputTable;
        /// <summary>
        /// This is a format string for a table query; for example, String.Format(QueryFormat,
        /// TARE_TABLE) gives "Select * from TareTable".
        /// </summary>
        private string QueryFormat = "Select * from {0}";
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TableValueStore()
		{
			// No PDT data is loaded here, so m_dsPdtDataXML and every cached table stay null.
			// Lookups such as IsGroupValid then hit a null table, catch the exception and report
			// false.
			m_sPdtXML = "";
			m_sPdtData ="";
			m_sDataXMLFile = "";
			m_dsPdtDataXML = null;
			m_bConnectedToTerminal = false;
			m_bWaitForResponse = false;
			m_bIsModified = false;
			m_nPacSelected = 0;
			
			// The login form is created only in this constructor; the PDT constructor leaves
			// m_frmLogin null.
			m_frmLogin = new frmLogin();

		    m_nLoadedTable = EXCALTABLES.TABLE_NO_TABLE;
		}
		/// <summary>
		/// PDT Product Constructor.
		/// </summary>
		public TableValueStore(string sPdtXML, string sPdtData, string sDataXMLFile, string sResetXmlFile)
		{
            m_sResetXMLFile = sResetXmlFile;
			m_sPdtXML = sPdtXML;
			m_sPdtData = sPdtData;
			m_sDataXMLFile = sDataXMLFile;
			m_bConnectedToTerminal = false;
			m_bWaitForResponse = false;
			m_bIsModified = false;

			// Empty PDT data skips all loading. The dataset, the cached tables, m_dtUpdate and the
			// login fields m_sUserName, m_sPassword and m_sAccessLevel all stay null.
			if (m_sPdtData.Length > 0)
			{
				// This is a named DataSet; if it is ever written out with WriteXml, that name
				// becomes the root element.
				m_dsPdtDataXML = new DataSet("PdtDataXML");
                m_bIsModified = false;    
				
				try
				{
                    // GetXMLDataStream supplies the XML, and ReadXml infers the tables from it
                    // because the dataset has no schema yet.
                    Stream dataStream = GetXMLDataStream();
                    XmlTextReader xreader = new XmlTextReader(dataStream);
                    m_dsPdtDataXML.ReadXml(xreader);
                    xreader.Close();
				}

				catch(Exception ex)
				{
                    // On a read failure the user sees the message and construction ends early,
                    // leaving every cached table and m_dtUpdate null.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
					return;
				}
				
				// Tables are cached by element name. A name missing from the XML gives a null
				// field, and later lookups on that field fail inside their own try blocks.
				m_dtMajorGroup = m_dsPdtDataXML.Tables["MajorGroup"];
				m_dtGroup = m_dsPdtDataXML.Tables["Group"];
				m_dtTerminalType = m_dsPdtDataXML.Tables["Terminal"];
				m_dtFormType = m_dsPdtDataXML.Tables["Form"];
				m_dtTEType = m_dsPdtDataXML.Tables["TE"];
				m_dtValues = m_dsPdtDataXML.Tables["Values"];
				m_dtValueGroup = m_dsPdtDataXML.Tables["ValueGroup"];
				m_dtTEXType = m_dsPdtDataXML.Tables["TEX"];

				// When CreateVariableTable reports failure, the constructor returns before the
				// update table and the login fields below are set.
				if(!CreateVariableTable()) return;
    			
				m_dsUpdateXML = new DataSet();
				// The columns are added in the order ID, Value, DefaultValue, ModifiedValue, with
				// CHANGE_VALUE supplying the name "Value".
				m_dtUpdate = new DataTable("Update");
				m_dsUpdateXML.Tables.Add(m_dtUpdate);
				m_dtUpdate.Columns.Add("ID",typeof(string));
                m_dtUpdate.Columns.Add(CHANGE_VALUE, typeof(string));
				m_dtUpdate.Columns.Add("DefaultValue",typeof(string));
				m_dtUpdate.Columns.Add("ModifiedValue",typeof(string));
                m_sUserName = "";
                m_sPassword = "";
                // The login fields start empty, the access level starts as "Default", and
                // m_bTerminalReady starts false.
                m_sAccessLevel = "Default";
                m_bTerminalReady = false;
			}
		}

		public bool LoadProductDetails()
		{
			return (true);
		}

        /// <summary>
        /// Validate GroupID.
        /// </summary>
        public bool IsGroupValid(string sGroupID)
        {
            // Matching here is exact and case-sensitive, unlike GetGroupInfo, which compares
            // upper-cased IDs. A null m_dtGroup throws, is caught and yields false.
            try
            {
                for (int i = 0; i < m_dtGroup.Rows.Count; i++)
                {
                    if (m_dtGroup.Rows[i]["ID"].ToString() == sGroupID)
                        return (true);
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return (false);
            }

            // This is reached when no row matches, including when the table has no rows.
            return (false);
        }

        /// <summary>
        /// Returns Group Info.
        /// </summary>
        public bool GetGroupInfo(string sGroupID, out string sGroupName, out Int32 iInstance, out string sPermission, out int iNoVars)
        {
            // The outputs are assigned first because out parameters must be set on every path,
            // including the catch.
            sGroupName = "";
            iInstance = 0;
            sPermission = "";
            iNoVars = 0;
            try
            {
                for (int j = 0; j < m_dtGroup.Rows.Count; j++)
                {
                    // Both sides are upper-cased, so "ab" finds a group stored as "AB"; the first
                    // matching row wins. When no row matches, the outputs keep the empty and zero
                    // values set above.
                    if (m_dtGroup.Rows[j]["ID"].ToString().ToUpper() == sGroupID.ToUpper())
                    {
                        sGroupName = m_dtGroup.Rows[j]["GroupName"].ToString();
                        // Convert.ToInt32 with base 10 throws on text that is not a base-10
                        // number, such as "1a". The catch then returns false, but sGroupName may
                        // already hold the group name.
                        iInstance = Convert.ToInt32(m_dtGroup.Rows[j]["Instance"].ToString(), 10);
                        sPermission = m_dtGroup.Rows[j]["Permission"].ToString();
                        iNoVars = Convert.ToInt32(m_dtGroup.Rows[j]["NoVars"].ToString(), 10);
                        return (true);
                    }
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Validates VariableID.
        /// </summary>
        public bool IsVariableValid(string sVariableID)
        {
            // GetVariableRecord yields the variable's row index, or a negative value when the
            // variable is not found; only the sign matters here.
            int nIndex = GetVariableRecord(sVariableID);

            if (nIndex < 0)
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Returns Variable info
        /// </summary>
        public bool GetVariableInfo(string sVariableID, out string sVariableName, out string sDefaultValue,
                                    out string sJustfication, out string sTermType, out Int32 iTermLength,
                                    out string sFormType, out Int32 iFormLength, out bool bVisible,
                                    out string sTrigger, out string sPermission)
        {
            sVariableName = "";
            sDefaultValue = "";
            sJustfication = "";
            sTermType = "";
            iTermLength = 0;
            sFormType = "";
            iFormLength = 0;
            bVisible = false;
            sTrigger = "";
            sPermission = "";
            
            try
            {
                // This one index is used for rows of m_dtVariables, m_dtTEType, m_dtTerminalType,
                // m_dtFormType and m_dtTEXType, so those tables must stay row-aligned: row n of
                // each describes the same variable. A table with fewer rows than the index throws,
                // and the method returns false.
                int nIndex = GetVariableRecord(sVariableID);

                if (nIndex < 0)
                {
                    return (false);
                }
                
                sVariableName = m_dtVariables.Rows[nIndex]["VariableName"].ToString();
                // The default value here comes from the TE table, whereas GetDefaultValue with id
                // 0 reads the Form table's DefaultValue instead.
                sDefaultValue = m_dtTEType.Rows[nIndex]["DefaultValue"].ToString();
                sJustfication = m_dtTEType.Rows[nIndex]["Justification"].ToString();

                try
                {
                    // The inner try lets a table without a Permission column fall through to the
                    // group lookup instead of failing the whole call.
                    sPermission = m_dtVariables.Rows[nIndex]["Permission"].ToString();
                }

                catch
                {
                    sPermission = "";
                }

                // if the permission for this variable is null or empty, take it from the group info instead.
                if(sPermission == null || sPermission.Length == 0)
                {
                    try
                    {
                        // The unboxing cast needs the column to hold an Int32. Any other type,
                        // DBNull, a DBNull permission, or zero or several matching groups all
                        // throw. The empty catch then leaves sPermission empty without failing the
                        // call.
                        Int32 iGroupID = (Int32)m_dtVariables.Rows[nIndex]["Group_Id"];

                        DataRow[] drFound = m_dtGroup.Select(String.Format("Group_id = {0}", iGroupID));

                        if(drFound.Length != 1)
                        {
                            throw new InvalidOperationException("Requested group not found.");
                        }

                        sPermission = (string)drFound[0]["Permission"];
                    }
                    catch
                    {
                    }
                }

                sTermType = m_dtTerminalType.Rows[nIndex]["Type"].ToString();
                
                // An empty Length means a single element: "" gives 1 and "8" gives 8. The Form
                // length below follows the same rule.
                if (m_dtTerminalType.Rows[nIndex]["Length"].ToString().Length > 0)
                {
                    iTermLength = Convert.ToInt32(m_dtTerminalType.Rows[nIndex]["Length"].ToString(), 10);
                }
                
                else
                {
                    iTermLength = 1;
                }

                sFormType = m_dtFormType.Rows[nIndex]["Type"].ToString();
                
                if (m_dtFormType.Rows[nIndex]["Length"].ToString().Length > 0)
                {
                    iFormLength = Convert.ToInt32(m_dtFormType.Rows[nIndex]["Length"].ToString(), 10);
                }
                
                else
                {
                    iFormLength = 1;
                }

                // Convert.ToBoolean accepts a bool or the strings "True" and "False", and a DBNull
                // Trigger fails the string cast. Either failure returns false after most outputs
                // have already been filled.
                bVisible = Convert.ToBoolean(m_dtTEXType.Rows[nIndex]["Visible"]);
                sTrigger = (string)m_dtTEXType.Rows[nIndex]["Trigger"];
            }
               
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                return (false);
            }
            
            return (true);
        }

        /// <summary>
        /// Returns Default values.
        /// </summary>
		public string GetDefaultValue(string sVariableID, byte id)
		{
		    try
		    {
                // An id of 0 reads the Form table defaults; any other id reads the TE table
                // defaults.
                if (id == 0)
                {            
                    // A colon selects one element of an array default. For example, "ab0101:3"
                    // splits into the id "ab0101" and location 3, and GetArrayIndexedData picks
                    // that element from the Form default string.
                    int nIndex = sVariableID.IndexOf(":");
                    if (nIndex >= 0)
                    {
                        string strID = sVariableID.Substring(0, nIndex);
                        // The length is whatever remains after the colon. A non-numeric remainder
                        // makes Convert.ToInt32 throw, and the outer catch returns "".
                        string strData = sVariableID.Substring(nIndex+1, sVariableID.Length - strID.Length - 1);

                        Int32 nLocation = Convert.ToInt32(strData);

                        nIndex = GetVariableRecord(strID);
                        // An unknown variable id gives "" on every path, the same result as a
                        // caught exception.
                        if(nIndex < 0)
                        {
                            return "";
                        }

                        string strDefaults = m_dtFormType.Rows[nIndex]["DefaultValue"].ToString();
                        return GetArrayIndexedData(strDefaults, nLocation);
                    }
                    else
                    {

                        // Only this plain-id Form path consults GetSpecialValue; the colon path
                        // and the TE path do not.
                        nIndex = GetVariableRecord(sVariableID);
                        if (nIndex < 0)
                        {
                            return "";
                        }
                        // User 1 (the administrator) defaults to its fixed values.
                        string sSpecial = "";
                        if (GetSpecialValue(sVariableID, ref sSpecial))
                            return sSpecial;
                        return m_dtFormType.Rows[nIndex]["DefaultValue"].ToString();
                    }
                }

                else
                {
                    int nIndex = GetVariableRecord(sVariableID);
                    if(nIndex < 0)
                    {
                        return "";
                    }
                    return m_dtTEType.Rows[nIndex]["DefaultValue"].ToString();
                }
            }

		    catch(Exception ex)
		    {
		        Console.WriteLine(ex.Message);
		    }

		    return ("");
		}

        /// <summary>
        /// Returns Current Values
        /// </summary>
        public string GetCurrentValue(string sVariableID, int nArrayIndex)
        {
            try
            {
                string sVariableName, sDefaultValue, sJustfication, sTermType, sFormType, sTrigger, sPermission;
                int iTermLength, iFormLength;
                bool bVisible;

                // GetVariableInfo is used here only for the terminal type and length, and an
                // unknown variable returns "".
                if (!GetVariableInfo(sVariableID, out sVariableName, out sDefaultValue, out sJustfication,
                    out sTermType, out iTermLength, out sFormType, out iFormLength, out bVisible, out sTrigger, out sPermission))
                {
                    return ("");
                }

                // The overload that takes a bool supplies the whole stored value. An empty value
                // stops here, before any type check.
                string sValue =  GetCurrentValue(sVariableID, true);
                
                if (sValue.Length <= 0)
                {
                    return ("");
                }

                // Only the ABY, ABL and AL types, compared upper-cased, hold space-separated
                // arrays. Any other type returns the whole value and ignores nArrayIndex.
                sTermType = sTermType.ToUpper();
                if (sTermType != "ABY" && sTermType != "ABL" && sTermType != "AL")
                {
                    return (sValue);
                }

                // The loop walks at most iTermLength elements. For example, with "10 20 30",
                // length 3 and index 1: at i 0 the space at 2 moves nSrt to 3, and at i 1 the
                // space at 5 returns Substring(3, 2), which is "20". An index at or past
                // iTermLength, or a negative index, returns "".
                int nSrt = 0;
                int nEnd;
                
                for(int i=0;i<iTermLength;i++)
                {
                    nEnd = sValue.IndexOf(" ", nSrt);
                    if(i==nArrayIndex)
                    {
                        // The last element has no trailing space, so its end is the string length;
                        // for index 2 of "10 20 30" that is 8, which returns "30".
                        if(nEnd == -1) nEnd = sValue.Length;
                        return sValue.Substring(nSrt, nEnd - nSrt);
                    }
                    // When no space is found, no further elements exist, so the search stops
                    // and the method returns "".
                    if(nEnd == -1) break;
                    nSrt = nEnd +1;
                }
            }

            catch(Exception ex)
            {
                Console.WriteLine("IND780.cs GetCurrentValue(string sVariableID,int nArrayIndex) " + ex.Message);
            }

            return ("");           
        }

		/// <summary>
		/// This resolves the 97-prefixed ids by reading the current values of other variables. An
		/// id not listed, including one in a different letter case, leaves sValue empty.
		/// </summary>
		public void FormatLocalVariable97(string sVariableId, out string sValue)
		{
			sValue = "";
			switch (sVariableId)
			{
			    case "97XU01":
			    case "97XU02":
			    case "97XU03":
			    case "97XU04":
			    case "97XU05":
			    case "97XU06":
			    case "97XU07":
			    case "97XU08":
			    case "97XU09":
			    case "97XU10":
			    case "97XU11":
			    case "97XU12":
			    case "97XU13":
			    case "97XU14":
			    case "97XU15":
			    case "97XU16":
			    case "97XU17":
			    case "97XU18":
			    case "97XU19":
			    case "97XU20":
				{
					// Characters 4 and 5 hold the two-digit number, so "97XU05" gives "05" and
					// reads "xu0502".
					string sID = sVariableId.Substring(4,2);
					string sVarID = "xu" + sID + "02";
					sValue = GetCurrentValue(sVarID,true);
					break;
				}
				
                case "97NF08":
                case "97NF09":
                case "97NF10":
                case "97NF11":
                case "97NF12":
                case "97NF13":
				{
					// "97NF08" gives "08" and reads "NF0108".
					string sID = sVariableId.Substring(4,2);
					string sVarID = "NF01" + sID;
					sValue = GetCurrentValue(sVarID,true);
					break;
				}
				
                case "97CE0111":
                case "97CE0211":
                case "97CE0311":
                case "97CE0411":
                case "97CE0511":
				{
					// "97CE0311" gives "03", so "ce0311" and "cs0304" are read. The result is "1"
					// when either value equals "9", and "0" otherwise, including when both are
					// empty.
					string sID = sVariableId.Substring(4,2);
					string sCalTestType = "ce" + sID +  "11";
					string sCalScaleType = "cs" + sID + "04";
                    
					string s1 = GetCurrentValue(sCalTestType,true);
					string s2 = GetCurrentValue(sCalScaleType,true);
					if(s1=="9" || s2=="9") sValue="1";
					else sValue="0";
					break;
				}
				
				// While connected to the terminal, this case leaves sValue empty; it reports
				// CreatedDate only when offline.
				case "97FLCD":
					if(m_bConnectedToTerminal==false)
						sValue=CreatedDate;
					break;

				case "97PACSELECTED":
					sValue=PacSelected.ToString();
					break;
			    default:
			        break;
			}
		}
	}// class
}// namespace
