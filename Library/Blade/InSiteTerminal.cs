/*
 * Holds the connection, table-transfer and product-definition state for a terminal, and answers
 * questions about groups and variables from an XML data set loaded by the public constructor. That
 * constructor reads the XML through GetXMLDataStream, keeps references to its named tables, runs
 * CreateVariableTable and then builds an empty Update table; every lookup below depends on those
 * steps having succeeded. A variable lookup turns an ID into one row index with GetVariableRecord
 * and then reads that same index from the Variables, TE, Terminal, Form and TEX tables, so those
 * tables must stay row-aligned. GetCurrentValue with an index picks one element out of a
 * space-separated array value.
 */
using System;
using System.Text;
using System.Data;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Security.Principal;

using InsiteSecurity;
namespace Blade
{

#region InSiteTerminal
public partial class InSiteTerminal
{
	#region <EVENTS>
	/// <summary>
	/// Backing delegates for the four events below. The add and remove accessors only combine or
	/// remove handlers on these fields, so any code that raises an event must invoke the field,
	/// which is null while no handler is attached.
	/// </summary>
	private OnProductTalkHandler productTalkHandler;
	private OnSendStringToTerminal sendStringHandler;
	private GetMultilingualComboValues multilingualComboHandler;
	private OnSendBytesToTerminal sendBytesHandler;

	/// <summary>
	/// Delegate += and -= build new combined delegates, so adding the same handler twice makes it
	/// run twice, and removing it once leaves one copy attached.
	/// </summary>
	public event OnProductTalkHandler OnProductTalk
	{
		add
		{
			productTalkHandler += value;
		}
		remove
		{
			productTalkHandler -= value;
		}
	}

	public event OnSendStringToTerminal OnSendString
	{
		add
		{
			sendStringHandler += value;
		}
		remove
		{
			sendStringHandler -= value;
		}
	}

	public event GetMultilingualComboValues OnGetMultilingualComboValues
	{
		add
		{
			multilingualComboHandler += value;
		}
		remove
		{
			multilingualComboHandler -= value;
		}
	}

	public event OnSendBytesToTerminal OnSendBytes
	{
		add
		{
			sendBytesHandler += value;
		}
		remove
		{
			sendBytesHandler -= value;
		}
	}

	#endregion

	#region <CONSTANTS>

	public const string RealTime = "rt";
	public const string NotApplicable = "na";
	public const string RealTimeCommands = "rc";

	// Access level defined for update calibration tab controls
	// and full access controls update
	private const byte ACCESS_ADMINLEVEL = 0x04;
	/// <summary>
	/// The admin level (4) is numerically above the maintenance level (3); m_byAccessLimit starts
	/// at the admin value.
	/// </summary>
	private const byte ACCESS_MAINTLEVEL = 0x03;

	// Buffer len sent in packets when downloading/uploading table
	public const int	BUFFLEN = 1024;

	// Tare and Target table
	private const int	TAR_DESC_SIZE = 24;

	private const string	DOUBLEQUOTE	= "\"";
	private const string	COMMA		= ",";

	private const char  TABSPACE = '\t';

	private const int	CONST_DEC_1000000X = 0x1000000;

	#endregion

	#region <PRIVATE VARIABLES>

	private frmLogin	m_frmLogin;
	/// <summary>
	/// Public and writable from outside; the public constructor resets the user name and password
	/// to empty and the access level to "Default".
	/// </summary>
	public string		m_sPassword;
	public string		m_sUserName;
	public string		m_sAccessLevel;

	private string		m_sPdtXML;
	/// <summary>
	/// An empty value here makes the public constructor return before the data set and its tables
	/// are created, leaving them null.
	/// </summary>
	private string		m_sPdtData;
	private string		m_sDataXMLFile;
	private	string		m_sSoftKeysXML	= "";
	/// <summary>
	/// Table query template; for example string.Format(QueryFormat, "Tare") gives "Select * from
	/// Tare".
	/// </summary>
	private string		QueryFormat		= "Select * from {0}";

	/// <summary>
	/// Whole product-definition data set. The m_dt fields below are references to tables inside it,
	/// looked up by name, so a field is null when the XML holds no table of that name.
	/// </summary>
	private DataSet		m_dsPdtDataXML;
	private DataTable	m_dtMajorGroup;
	private DataTable	m_dtGroup;
	private DataTable	m_dtVariables;
	private DataTable	m_dtTerminalType;
	private DataTable	m_dtFormType;
	private DataTable	m_dtTEType;
	private DataTable	m_dtValues;
	private DataTable	m_dtValueGroup;
	private DataTable	m_dtTEXType;

	/// <summary>
	/// A separate data set holding one Update table with four string columns (ID, Value,
	/// DefaultValue, ModifiedValue). It is created only after CreateVariableTable succeeds.
	/// </summary>
	private DataSet		m_dsUpdateXML;
	private DataTable	m_dtUpdate;

	private bool		m_bConnectedToTerminal;
	private bool		m_bWaitForResponse;
	private string		m_sTxVariableID;
	private	string		m_sRxResponse;
	/// <summary>
	/// Receive buffer of 1024 bytes, created by both constructors; m_iRxDataLen counts the bytes
	/// held in it and starts at 0.
	/// </summary>
	private byte[]		m_byRxData;
	private int			m_iRxDataLen;
	private bool		m_bTerminalReady;
	public byte[]		m_byAvailableScales;
	private DataTable	m_dtAvailKeys;

	private DataSet		m_dsSoftKeys = null;

	/// <summary>
	/// Static, so a single encoding is shared by every instance of the class.
	/// </summary>
	private static Encoding m_InSiteEncoding;

	//---------------- Declarations related to table configuration ---------------
	#region <TABLE VARIABLES>
	// Datatable for loaded table
	private EXCALTABLES	m_nLoadedTable;

	// CalFree1
	private DataTable	m_dtCalFree1;

	// CalFree2
	private DataTable	m_dtCalFree2;

	// CalFree3
	private DataTable	m_dtCalFree3;

	// CalFree4
	private DataTable	m_dtCalFree4;

	// CalTest1
	private DataTable	m_dtCalTest1;

	// CalTest2
	private DataTable	m_dtCalTest2;

	// CalTest3
	private DataTable	m_dtCalTest3;

	// CalTest4
	private DataTable	m_dtCalTest4;

	// ShiftValues1
	private DataTable	m_dtShiftVal1;

	// ShiftValues2
	private DataTable	m_dtShiftVal2;

	// ShiftValues3
	private DataTable	m_dtShiftVal3;

	// ShiftValues4
	private DataTable	m_dtShiftVal4;

	// Tare Table
	private DataTable	m_dtTareTable;

	// Container Table
	private DataTable	m_dtContainerTable;

	// Target Table
	private DataTable	m_dtTargetTable;

	// Alibi Table
	private DataTable	m_dtAlibiTable;

	// Error Log Table
	private DataTable	m_dtErrorTable;

	// Cal Table
	private DataTable	m_dtMaintenanceTable;

	// Change Table
       private DataTable m_dtChangeTable;

       private DataTable m_dtApproval;

	// DIO Table
	private DataTable	m_dtDIOTable;
	private DataTable   m_dtDIOInputTable;
	private DataTable	m_dtDIOOutputTable;
	/// <summary>
	/// Created by the public constructor, together with the four string collections that follow;
	/// the private constructor leaves all five null.
	/// </summary>
	private CONNECTIONS_TABLE	m_TempConnections;
       private StringCollection m_sEthernetVarColl;
	private StringCollection m_sEthernetValColl;

	private StringCollection m_sSerialVarColl;
	private StringCollection m_sSerialValColl;

       // Flag to identify that only the Read/write all table is loaded
       private DataSet m_dsRWDataSet = null;
	#endregion

	#region <TABLE CONSTANTS>
	#region <CALFREE>
	// Table Constants
	private const string CALFREE_TABLE				= "CalFREE";
	private const string CALFREE_CELL				= "Cell";
	private const string CALFREE_SERIAL				= "Serial";
	private const string CALFREE_OUTPUT				= "Output";
	/// <summary>
	/// Format pattern for a numbered text name; for example string.Format(m_sCalText, 3) gives
	/// "CalText3".
	/// </summary>
	private const string m_sCalText					= "CalText{0}";
	/// <summary>
	/// Instance fields rather than constants, so they can differ per object; they start at 12 and
	/// 24.
	/// </summary>
	private short		m_nCalFreeCount				= 12;
	private short		MAX_POWERCELLS				= 24;
	#endregion

	#region <DIO>
	// DIO Table
	private const string DIO_TABLE					= "DIO";
	private const string DIO_LOCATION				= "Location";
	private const string DIO_POLARITY				= "Polarity";
	private const string DIO_CHANNEL				= "Channel";
	private const string DIO_ASSIGNMENT				= "Assignment";
	private const string DIO_CHANNEL_INDEX			= "ChanIndex";
	private const string DIO_ASSN_INDEX				= "AssnIndex";
	private const string DIO_ISVALIDDIO				= "DIOValidity";
	private const string DIO_ORIG_VALUE				= "OriginalValue";

	/// <summary>
	/// Three distinct category codes (1, 2 and 3) for discrete input, discrete output and other
	/// discrete points.
	/// </summary>
	private const int	 DIO_DISCRETEINPUT			= 1;
	private const int	 DIO_DISCRETEOUTPUT			= 2;
	private const int	 DIO_DISCRETEOTHERS			= 3;
	#endregion

	#region <CALTEST>
	//Cal Test Table
	private const string CALTEST_STEP				= "Step";
	private const string CALTEST_TESTLOAD			= "TestLoad";
	private const string CALTEST_UNITS				= "Units";
	private const string CALTEST_TOLERANCE			= "Tolerance";
	private const string CALTEST_PROMPT1			= "Prompt1";
	private const string CALTEST_PROMPT2			= "Prompt2";
	#endregion

	#region <SHIFTED>
	// Shift Values Table
	private const string SHIFTVAL_CELL				= "Cell";
	private const string SHIFTVAL_VALUE				= "shiftvalue";
	#endregion
	
	#region <TARE>
	// Tare Table
	private const string TARE_TABLE					= "TareTable";
	private const string TARE_ID					= "ID";
	private const string TARE_TAREWT				= "Tare";
	private const string TARE_DESC					= "Description";
	private const string TARE_TOTAL					= "N";
	private const string TARE_TOTALWT				= "Total";
	private const string TARE_UNIT					= "Units";
	private const string TARE_UNIT_DATAPOS			= "UnitsPos";

	private const int	TARE_TABLE_COL_COUNT		= 10;
	private const string TARE_TABLE_FILE			= "Tare.bin";
	/// <summary>
	/// Table files come in pairs. The DEVICE_ name carries a storage prefix such as flash:, gen: or
	/// ram:, and the other name is the bare file name.
	/// </summary>
	private const string DEVICE_TARE_TABLE_FILE		= "flash:\\Tare.bin";
	/// <summary>
	/// Field positions run ID 0, Description 1, Tare 2, Units 3, N 4, Total 5 and UnitsPos 6. This
	/// is not the order in which the name constants are declared, so match each name to its
	/// position by suffix, not by line order.
	/// </summary>
	private const byte	 TARE_ID_POS				= 0;
	private const byte	 TARE_TAREWT_POS			= 2;
	private const byte	 TARE_DESC_POS				= 1;
	private const byte	 TARE_TOTAL_POS				= 4;
	private const byte	 TARE_TOTALWT_POS			= 5;
	private const byte	 TARE_UNIT_POS				= 3;
	private const byte	 TARE_UNIT_DATAPOS_POS		= 6;
	private const string TARE_TABLE_LOCATION		= "";
	#endregion

	#region <CONTAINER>
	// Container Tare Table
	private const string CONTAINER_TABLE			= "ContainerTareTable";
	private const string CONTAINER_ID				= "ID";
	private const string CONTAINER_TAREWT			= "Tare";
	private const string CONTAINER_MINWT			= "Min";
	private const string CONTAINER_MAXWT			= "Max";
	private const string CONTAINER_DESC				= "Description";
	private const string CONTAINER_TOTAL			= "N";
	private const string CONTAINER_TOTALWT			= "Total";
	private const string CONTAINER_UNIT				= "Units";
	private const string CONTAINER_UNIT_DATAPOS		= "UnitsPos";
	private const int	CONTAINER_TABLE_COL_COUNT	= 12;
	private const string CONTAINER_TABLE_FILE		= "Cont.bin";
	/// <summary>
	/// Field positions run ID 0, Description 1, Tare 2, Units 3, N 4, Total 5, Min 6, Max 7 and
	/// UnitsPos 8.
	/// </summary>
	private const byte	CONTAINER_ID_POS			= 0;
	private const byte	CONTAINER_TAREWT_POS		= 2;
	private const byte	CONTAINER_MINWT_POS			= 6;
	private const byte	CONTAINER_MAXWT_POS			= 7;
	private const byte	CONTAINER_DESC_POS			= 1;
	private const byte	CONTAINER_TOTAL_POS			= 4;
	private const byte	CONTAINER_TOTALWT_POS		= 5;
	private const byte	CONTAINER_UNIT_POS			= 3;
	private const byte	CONTAINER_UNIT_DATAPOS_POS	= 8;
	private const string CONTAINER_TABLE_LOCATION	= "";
	private const string DEVICE_CONTAINER_TABLE_FILE		= "flash:\\Cont.bin";
	#endregion

	#region <TARGET>
	// Target Table
	private const string TARGET_TABLE				= "TargetTable";
	private const string TARGET_ID					= "ID";
	private const string TARGET_DESC				= "Description";
	private const string TARGET_TARGET				= "Target";
	private const string TARGET_UNIT				= "Units";
	private const string TARGET_SPILL				= "Spill";
	private const string TARGET_PTOL				= "PlusTol";
	private const string TARGET_MTOL				= "MinusTol";
	private const string TARGET_FINE				= "Fine";
	private const string TARGET_UPPERLIMIT			= "UpperLimit";
	private const string TARGET_LOWERLIMIT			= "LowerLimit";
	private const string TARGET_UNIT_DATAPOS		= "UnitsPos";

	private const int	TARGET_TABLE_COL_COUNT		= 10;
	private const string TARGET_TABLE_FILE			= "Target.bin";
	private const string DEVICE_TARGET_TABLE_FILE	= "flash:\\Target.bin";
	/// <summary>
	/// Field positions run ID 0, Description 1, Target 2, Units 3, MinusTol 4, PlusTol 5, Fine 6,
	/// Spill 7 and UnitsPos 8. UpperLimit and LowerLimit have column names but no position
	/// constant.
	/// </summary>
	private const byte	TARGET_ID_POS				= 0;
	private const byte	TARGET_DESC_POS				= 1;
	private const byte	TARGET_TARGET_POS			= 2;
	private const byte	TARGET_UNIT_POS				= 3;
	private const byte	TARGET_SPILL_POS			= 7;
	private const byte	TARGET_PTOL_POS				= 5;
	private const byte	TARGET_MTOL_POS				= 4;
	private const byte	TARGET_FINE_POS				= 6;
	private const byte	TARGET_UNIT_DATAPOS_POS		= 8;
	private const string TARGET_TABLE_LOCATION		= "";
	#endregion

	#region <ALIBI>
	// Alibi Table
	private const string ALIBI_TABLE				= "Alibi";
	private const string ALIBI_DATE					= "Date";
	private const string ALIBI_BG					= "BG";
	private const string ALIBI_TRANSACTION			= "Transaction";
	private const string ALIBI_T					= "T";
	private const string ALIBI_N					= "N";
	private const string ALIBI_UNIT					= "Units";

	// Total Alibi Transaction counters
	private const int	ALIBI_TABLE_COL_COUNT		= 7;

	private const string ALIBI_TABLE_FILE			= "alibi.bin";
	private const string DEVICE_ALIBI_TABLE_FILE	= "flash:\\alibi.bin";
	private const string ALIBI_TABLE_LOCATION		= "";

	private byte		 ALIBI_DATE_POS				= 0;
	private byte		 ALIBI_TRANS_POS			= 2;
	private byte		 ALIBI_BG_POS				= 2;
	private byte		 ALIBI_T_POS				= 4;
	private byte		 ALIBI_N_POS				= 3;
	private byte		 ALIBI_UNIT_POS				= 5;
	#endregion

	#region <ERROR LOG>
	// Error Log Table
	private const string ERROR_TABLE				= "Error";
	private const string ERROR_DATE					= "Date";
	private const string ERROR_SOURCE				= "Source";
	private const string ERROR_MESSAGE				= "Message";
	private const int	ERROR_TABLE_COL_COUNT		= 4;
	private const string ERROR_TABLE_FILE			= "Error.csv";

	/// <summary>
	/// Mutable byte fields, unlike the other tables' const positions: Date is 0, Source is 1 and
	/// Message is 3.
	/// </summary>
	private byte		 ERROR_DATE_POS				= 0;
	private byte		 ERROR_SOURCE_POS			= 1;
	private byte		 ERROR_MESSAGE_POS			= 3;

	private const string ERROR_TABLE_LOCATION		= "\\Terminal\\his";
	#endregion

	#region <MAINTENNCE>
	// Calibration Table
	private const string MAINT_TABLE				= "Maintenance";
	private const string MAINT_DATE					= "Date";
	private const string MAINT_USER					= "Username";
	private const string MAINT_DEVICE				= "Device";
	private const string MAINT_EVENT				= "Event";
	private const string MAINT_STATUS				= "Status";

	/// <summary>
	/// Positions are Date 0, User 1, Device 2, Event 4 and Status 5, out of MAINT_TABLE_COL_COUNT
	/// columns.
	/// </summary>
	private const byte	MAINT_DATE_POS				= 0;
	private const byte	MAINT_USER_POS				= 1;
	private const byte	MAINT_DEVICE_POS			= 2;
	private const byte	MAINT_EVENT_POS				= 4;
	private const byte	MAINT_STATUS_POS			= 5;

	private const int	MAINT_TABLE_COL_COUNT		= 6;
	private const string MAINT_TABLE_FILE			= "Maint.csv";
	private const string MAINT_TABLE_LOCATION		= "";
	private const string DEVICE_MAINT_TABLE_FILE	= "gen:\\Maint.csv";
	#endregion
	#region <CHANGED>
	// Change Table
	private const string CHANGE_TABLE				= "Change";
	private const string CHANGE_DATE				= "Date";
	private const string CHANGE_USER				= "Username";
	private const string CHANGE_SDNAME				= "SDName";
	private const string CHANGE_VALUE				= "Value";

	/// <summary>
	/// Positions 0 to 3 line up one-to-one with the four columns counted by CHANGE_TABLE_COL_COUNT.
	/// </summary>
	private const byte	CHANGE_DATE_POS				= 0;
	private const byte	CHANGE_USER_POS				= 1;
	private const byte	CHANGE_SDNAME_POS			= 2;
	private const byte	CHANGE_VALUE_POS			= 3;

	private const int	CHANGE_TABLE_COL_COUNT		= 4;
	private const string CHANGE_TABLE_FILE			= "Change.csv";
	private const string DEVICE_CHANGE_TABLE_FILE	= "gen:\\Change.csv";
	private const string CHANGE_TABLE_LOCATION		= "";
	#endregion

	#region <CALTEST FILES>
	private const string	CALTEST1_TABLE_FILE			= "CalTest1.cfg";
	private const string	DEVICE_CALTEST1_TABLE_FILE	= "ram:\\CalTest1.cfg";
	private	const string	CALTEST2_TABLE_FILE			= "CalTest2.cfg";
	private const string	CALTEST3_TABLE_FILE			= "CalTest3.cfg";
	private const string	CALTEST4_TABLE_FILE			= "CalTest4.cfg";
	/// <summary>
	/// Format pattern; for example string.Format(m_sCalTextUnit, 2) gives "ce219".
	/// </summary>
	private const string	m_sCalTextUnit				= "ce{0}19";

	private const string	CALTEST_TABLE_LOCATION		= "";

	// Flag to check table availability
	private bool			m_bTareTableAvail			= false;
	/// <summary>
	/// All four availability flags start false.
	/// </summary>
	private bool			m_bTargetTableAvail			= false;
	private bool			m_bContTareTableAvail		= false;
	private bool			m_bCalTestTableAvail		= false;

	#endregion

	#region <PAC VALUES>

	/// <summary>
	/// Values stored in m_nPacSelected; both constructors reset it to PAC_NONE (0).
	/// </summary>
	private const int PAC_NONE = 0x00000000;
	private const int PAC_FILL = 0x00000001;

	// Euro symbol and fraction symbol have ASCII values above 127. The XML handling
	// does not recognize it as a std char, so the values are altered before updating/storing
	// in XML and then re-altered to original values while writing to the terminal.

	private const byte	EURO_CURR_ASCII				= 0xA4;
	private const byte	FRACT_ONE_QUART_ASCII		= 0xBC;
	private const byte	FRACT_ONE_HALF_ASCII		= 0xBD;

	/// <summary>
	/// Each high byte maps to exactly one low replacement: 0xA4 to 0x14, 0xBC to 0x15 and 0xBD to
	/// 0x16. A value survives the round trip only if the swap is reversed with the same pairs, so
	/// the replacement bytes must not otherwise appear in the stored text.
	/// </summary>
	private const byte	EURO_CURR_ALTER				= 0x14;
	private const byte	FRACT_ONE_QUART_ALTER		= 0x15;
	private const byte	FRACT_ONE_HALF_ALTER		= 0x16;
	#endregion

	#region <UPLOAD DOWNLOAD CONSTANTS>
	//Download Constants		
	private bool			m_bInitSerTableDownload			= false;
	private bool			m_bInitSerTableDldSuccess		= false;
	private bool			m_bTableSerDownloadInProgress	= false;
	private bool			m_bTableDldComplete				= false;

	//Upload Constants
	private bool			m_bTableSerUploadInProgress		= false;

	// Global Table constants
	private bool			m_bErrorOccuredInTableTransaction = false;
	/// <summary>
	/// Like the download and upload flags above, this starts false for each new instance.
	/// </summary>
	private bool			m_bTableUpld_C_Received			= false;
	private const int		PACKETSIZE						= BUFFLEN;
	#endregion

	#region <PACKET VARIABLES>

	byte [] crcPacket		= new byte[PACKETSIZE];
	private const byte START_FILE_DLD = 0x43;

	/// <summary>
	/// Packet staging buffer of BUFFLEN plus 5 bytes (1029), while m_bActualData holds exactly
	/// BUFFLEN (1024) data bytes. Changing BUFFLEN resizes both buffers and PACKETSIZE together.
	/// </summary>
	private byte[] m_bTableBuff				= new byte[BUFFLEN + 5];
	private byte[] m_bActualData			= new byte[BUFFLEN];
	/// <summary>
	/// Count and current position within m_bTableBuff; both start at 0.
	/// </summary>
	private int m_nTableBuffCount			= 0;
	private int m_nTableBuffPos				= 0;
	#endregion

	#region <COM MODE DEFINITION>
	/* Com Mode is either text or binary */
	private short MODE_TEXT					= 0;
	private short MODE_BINARY				= 1;
	/// <summary>
	/// Starts at 0, the same value as MODE_TEXT, so the mode is text until it is changed.
	/// </summary>
	private short m_nCOMMode				= 0;		
	#endregion

	//Packet Number 1 to 255
	private short m_nPacketNumber			= 0;

	// First Found, start "!" and end with LF
	private bool m_bFirst_LF_Found			= false;

	// Binary read and write table..
	private FileStream m_fsTableStream;
	private BinaryWriter m_bwToFile;
	private BinaryReader m_brFromFile;			
	#endregion

	private System.Windows.Forms.Form frmMessage;
	private string m_sServerName			= "";
	private string m_sWorkingDir			= "";
	private bool m_bLoginCompleted			= false;
	private const string PRODUCT_NAME		= "IND560";
	private string m_sProductPath			= "";
	private int	m_nPacSelected				= PAC_NONE;
	private int m_nTemplateCount			= 5;
	private bool m_bEthernetConnection 		= true;
	private string m_sCreatedDate			= "";
	private string m_sModifiedDate			= "";
	private string m_sUser					= "";
	private string m_sChecksum				= "";
	private string m_sNotes					= "Comments : ";
	private string m_sSavedFileVersion		= "1.04";
	/// <summary>
	/// Starts at the admin level (4), the higher of the two access constants.
	/// </summary>
	private byte m_byAccessLimit			= ACCESS_ADMINLEVEL;
	private string m_sReplaceVariable		= "[XX]";	// For Discrete IO's

	private bool m_bIsModified				= false;
	private string m_sDownloadApp			= "";
	private string m_sResetXMLFile			= "";
	private string m_sReadWriteAllFile		= "";
	private bool m_bWriteAllInProgress		= false;
	private bool m_bReadAllInProgress		= false;
	private bool m_bIsTargetEnable			= false;
	#endregion

	public string SoftKeysXML
	{
		get
		{
			return m_sSoftKeysXML;
		}
		set
		{
			m_sSoftKeysXML = value;
			// Assigning a path also loads it. A fresh DataSet replaces any earlier one before
			// loading, so keys from a previous file are not kept.
			m_dsSoftKeys = new DataSet();
			try
			{
				// The new data set and the assigned value are passed to SecurityUtils.DecryptFile.
				// If that throws, the message goes to the console and m_dtAvailKeys becomes null,
				// while m_sSoftKeysXML keeps the new value.
				SecurityUtils.DecryptFile(m_dsSoftKeys, m_sSoftKeysXML);
				// The DataSet indexer returns null when no AvailKeys table exists, so this can
				// also leave m_dtAvailKeys null without an exception.
				m_dtAvailKeys = m_dsSoftKeys.Tables["AvailKeys"];
			}
			catch(Exception e)
			{
				Console.WriteLine("IND560 SoftKeysXML " + e.Message);
				m_dtAvailKeys = null;
			}
		}
	}

	/* This constructor if used would not load the ProductDef XML table properly */
	private InSiteTerminal()
	{
		// Do not use this Constructor
		m_sPdtXML = "";
		m_sPdtData = "";
		m_sDataXMLFile = "";
		m_dsPdtDataXML = null;
		m_bConnectedToTerminal = false;
		m_bWaitForResponse = false;
		m_bIsModified = false;
		m_nPacSelected = PAC_NONE;
		m_frmLogin = new frmLogin();
		// No calibration table counts as loaded at start.
		m_nLoadedTable = EXCALTABLES.TABLE_NO_TABLE;
		m_byRxData = new byte[1024];
		m_iRxDataLen = 0;
	}

	/// <summary>
	/// The path fields are stored first, so they are set even when construction stops early.
	/// Construction can stop in three places: when sPdtData is empty (data set and tables stay
	/// null), when reading the XML throws (a message box is shown and the tables stay null), and
	/// when CreateVariableTable returns false (the Update table, credentials, receive buffer and
	/// collections stay unset). None of these throws to the caller.
	/// </summary>
	public InSiteTerminal(string sPdtXML, string sPdtData, string sDataXMLFile, string sResetXmlFile)
	{
		m_sResetXMLFile = sResetXmlFile;
		m_sPdtXML = sPdtXML;
		m_sPdtData = sPdtData;
		m_sDataXMLFile = sDataXMLFile;
		m_bConnectedToTerminal = false;
		m_bWaitForResponse = false;

		// Only emptiness is tested here; a null sPdtData would make this Length call throw out of
		// the constructor.
		if(m_sPdtData.Length <= 0)
		{
			return;
		}

		m_dsPdtDataXML = new DataSet("PdtDataXML");
		m_bIsModified = false;
		try
		{
			Stream strm = this.GetXMLDataStream();

			//get the reader
			XmlTextReader reader = new System.Xml.XmlTextReader(strm);

			// ReadXml fills m_dsPdtDataXML with the tables named in the XML, and those names are
			// looked up below.
			m_dsPdtDataXML.ReadXml(reader);

			//close the reader.
			reader.Close();
		}
		catch(Exception e)
		{
			MessageBox.Show(e.Message);
			return;
		}

		// Each lookup is by table name; a missing name leaves that field null, and later lookups
		// then fail inside their own try blocks and return false or "".
		m_dtMajorGroup = m_dsPdtDataXML.Tables["MajorGroup"];
		m_dtGroup = m_dsPdtDataXML.Tables["Group"];
		m_dtTerminalType = m_dsPdtDataXML.Tables["Terminal"];
		m_dtFormType = m_dsPdtDataXML.Tables["Form"];
		m_dtTEType = m_dsPdtDataXML.Tables["TE"];
		m_dtValues = m_dsPdtDataXML.Tables["Values"];
		m_dtValueGroup = m_dsPdtDataXML.Tables["ValueGroup"];
		m_dtTEXType = m_dsPdtDataXML.Tables["TEX"];
		if(CreateVariableTable() == false)
		{
			return;
		}

		// Reached only after CreateVariableTable reports success.
		m_dsUpdateXML = new DataSet();
		m_dtUpdate = new DataTable("Update");
		m_dsUpdateXML.Tables.Add(m_dtUpdate);
		m_dtUpdate.Columns.Add("ID", typeof(string));
		m_dtUpdate.Columns.Add("Value", typeof(string));
		m_dtUpdate.Columns.Add("DefaultValue", typeof(string));
		m_dtUpdate.Columns.Add("ModifiedValue", typeof(string));

		m_sUserName = "";
		m_sPassword = "";
		m_sAccessLevel = "Default";
		m_bTerminalReady = false;

		m_byRxData = new byte[1024];
		m_iRxDataLen = 0;
		m_nPacSelected = PAC_NONE;
		m_frmLogin = new frmLogin();
		m_nLoadedTable = EXCALTABLES.TABLE_NO_TABLE;
		m_TempConnections = new CONNECTIONS_TABLE();
		m_sEthernetVarColl = new StringCollection();
		m_sEthernetValColl = new StringCollection();
		m_sSerialVarColl = new StringCollection();
		m_sSerialValColl = new StringCollection();
	}


	public bool LoadProductDetails()
	{
		return true;
	}

	/* Command to check whether the Group with the GroupID exisists or not */
	public bool IsGroupValid(string sGroupID)
	{
		try
		{
			// The comparison is case-sensitive, unlike GetGroupInfo, which upper-cases both sides:
			// "g1" against a stored "G1" is false here but matches there. A null m_dtGroup throws
			// inside the try, and the method returns false.
			for(int i = 0; i < m_dtGroup.Rows.Count; i++)
			{
				if(m_dtGroup.Rows[i]["ID"].ToString() == sGroupID)
					return true;
			}
		}
		catch(Exception e)
		{
			Console.WriteLine(e.Message);
			return false;
		}
		return false;
	}

	/* Command to get Group Info */
	public bool GetGroupInfo(string sGroupID, out string sGroupName, out int iInstance, out string sPermission, out int iNoVars)
	{
		sGroupName	= "";
		iInstance	= 0;
		sPermission	= "";
		iNoVars		= 0;

		try
		{
			for(int i = 0; i < m_dtGroup.Rows.Count; i++)
			{
				// Case-insensitive match, and the first matching row wins when several rows share
				// an ID.
				if(m_dtGroup.Rows[i]["ID"].ToString().ToUpper() == sGroupID.ToUpper())
				{
					sGroupName		= m_dtGroup.Rows[i]["GroupName"].ToString();
					// Base-10 parse. An empty or non-numeric Instance or NoVars cell throws
					// FormatException, which is caught, and the method returns false with
					// sGroupName already filled in.
					iInstance		= Convert.ToInt32(m_dtGroup.Rows[i]["Instance"].ToString(), 10);
					sPermission		= m_dtGroup.Rows[i]["Permission"].ToString();
					iNoVars			= Convert.ToInt32(m_dtGroup.Rows[i]["NoVars"].ToString(), 10);
					return true;
				}
			}
		}
		catch(Exception e)
		{
			Console.WriteLine(e.Message);
			return false;
		}
		return true;
	}

	/* Command to check whether the variable exists or not */
	public bool IsVariableValid(string sVariableID)
	{
		// GetVariableRecord gives a negative row index for an unknown ID.
		int iRow = GetVariableRecord(sVariableID);
		if(iRow < 0)
			return false;
		return true;
	}

	public bool GetVariableInfo(string sVariableID, out string sVariableName, out string sDefaultValue, out string sJustfication,
		out string sTermType, out int iTermLength, out string sFormType, out int iFormLength, out bool bVisible, out string sTrigger,
		out string sPermission)
	{
		sVariableName		= "";
		sDefaultValue		= "";
		sJustfication		= "";
		sTermType			= "";
		iTermLength			= 0;
		sFormType			= "";
		iFormLength			= 0;
		bVisible			= false;
		sTrigger			= "";
		sPermission			= "";

		try
		{
               // This single row index is used for every table read below, which relies on the
               // Variables, TE, Terminal, Form and TEX tables having their rows in the same order.
               int intCurrentRow = GetVariableRecord(sVariableID);

			if(intCurrentRow < 0)
			{
				return false;
			}

			sVariableName		= m_dtVariables.Rows[intCurrentRow]["VariableName"].ToString();
			// The default value and justification come from the TE table. GetDefaultValue with id
			// 0 reads the Form table's default instead, so the two can differ.
			sDefaultValue		= m_dtTEType.Rows[intCurrentRow]["DefaultValue"].ToString();

			sJustfication		= m_dtTEType.Rows[intCurrentRow]["Justification"].ToString();

			// Read in its own try block, so a missing Permission column gives an empty permission
			// rather than failing the whole call.
			try
			{
				sPermission			= m_dtVariables.Rows[intCurrentRow]["Permission"].ToString();
			}
			catch
			{
				sPermission			= "";
			}
			// Fallback to the variable's group. For a Group_Id of 7 the filter is "Group_id = 7",
			// and exactly one matching row is required. Anything else, including a failed cast, is
			// swallowed and the permission stays empty.
			if(null == sPermission || sPermission.Length == 0)
			{
				//	Try to get the permissions from the Group Table as back-up
				try
				{
					int intGroup_Id = (int)m_dtVariables.Rows[intCurrentRow]["Group_Id"];
					DataRow [] rows = m_dtGroup.Select(string.Format("Group_id = {0}", intGroup_Id));
					if(rows.Length != 1)
					{
						throw(new System.InvalidOperationException("Requested group not found."));
					}
					sPermission	= (string)rows[0]["Permission"];
				}
				catch
				{
				}
			}

			sTermType			= m_dtTerminalType.Rows[intCurrentRow]["Type"].ToString();
			// An empty Length cell counts as 1; for example "" gives 1 and "8" gives 8.
			if(m_dtTerminalType.Rows[intCurrentRow]["Length"].ToString().Length > 0)
			{
				iTermLength			= Convert.ToInt32(m_dtTerminalType.Rows[intCurrentRow]["Length"].ToString(), 10);
			}
			else
			{
				iTermLength = 1;
			}

			sFormType			= m_dtFormType.Rows[intCurrentRow]["Type"].ToString();
			// The Form table's length uses the same rule: an empty cell gives 1, otherwise a
			// base-10 parse.
			if(m_dtFormType.Rows[intCurrentRow]["Length"].ToString().Length >0)
			{
				iFormLength			= Convert.ToInt32(m_dtFormType.Rows[intCurrentRow]["Length"].ToString(), 10);
			}
			else
			{
				iFormLength = 1;
			}

			// Trigger is cast directly, so a DBNull cell throws InvalidCastException. That is
			// caught below, and the method returns false after the earlier outputs are already
			// filled in.
			bVisible			= Convert.ToBoolean(m_dtTEXType.Rows[intCurrentRow]["Visible"]);
			sTrigger			= (string) m_dtTEXType.Rows[intCurrentRow]["Trigger"];
		}
		catch(Exception e)
		{
			Console.WriteLine(e.Message);
			return false;
		}
		return true;
	}

	public string GetDefaultValue(string sVariableID, byte id)
	{
           try
           {
               int intCurrentRow = 0;
               // id 0 selects the Form table's default, and any other id selects the TE table's
               // default. Only the Form branch understands array-indexed IDs.
               if (id == 0)
               {
                   // An ID containing a colon, such as "abc:2", is split into variable "abc" and
                   // array index 2. The method then returns element 2 of that variable's form
                   // default through GetArrayIndexedData.
                   int index = sVariableID.IndexOf(":");
                   if (index >= 0)
                   {
                       string strFormTypeVarID = sVariableID.Substring(0, index);
                       // Length minus the prefix minus the colon is everything after the colon;
                       // for "abc:2" that is 5 - 3 - 1 = 1 character from index 4, giving "2".
                       string strArrayIndex = sVariableID.Substring(index + 1, sVariableID.Length - strFormTypeVarID.Length - 1);

                       // A non-numeric index throws FormatException, which is caught below, and
                       // the method returns "".
                       int arrayIndex = Convert.ToInt32(strArrayIndex);
                       intCurrentRow = GetVariableRecord(strFormTypeVarID);
                       if (intCurrentRow < 0)
                       {
                           return "";
                       }

                       string strFormTypeDefaultValue = m_dtFormType.Rows[intCurrentRow]["DefaultValue"].ToString();
                       return GetArrayIndexedData(strFormTypeDefaultValue, arrayIndex);
                   }
                   else
                   {
                       intCurrentRow = GetVariableRecord(sVariableID);
                       if (intCurrentRow < 0)
                       {
                           return "";
                       }
                       return m_dtFormType.Rows[intCurrentRow]["DefaultValue"].ToString();
                   }
               }
               else
               {
                   intCurrentRow = GetVariableRecord(sVariableID);
                   if (intCurrentRow < 0)
                   {
                       return "";
                   }
                   return m_dtTEType.Rows[intCurrentRow]["DefaultValue"].ToString();
               }
           }
           catch (Exception e)
           {
               Console.WriteLine(e.Message);
           }
		return "";
	}
	public string GetCurrentValue(string sVariableID, int nArrayIndex)
	{
		try
		{
			string sVarName;
			string sDefaultValue;
			string sJustfication;
			string sTermType;
			int iTermLength;
			string sFormType;
			int iFormLength;
			bool bVisible;
			string sTrigger;
			string sPermission;


			// Called only for the terminal type and length; an unknown variable or a failed read
			// returns "".
			if(GetVariableInfo(sVariableID, out sVarName, out sDefaultValue, out sJustfication, out sTermType, out iTermLength,
				out sFormType, out iFormLength, out bVisible, out sTrigger, out sPermission) == false)
			{
				return "";
			}

			// The overload that takes a bool supplies the whole stored value; an empty result ends
			// the call with "".
			string strData = GetCurrentValue(sVariableID, true);
			if (strData.Length <= 0)
			{
				return "";
			}

			sTermType = sTermType.ToUpper();
			// After ToUpper, only ABY, ABL and AL are treated as space-separated arrays. Every
			// other type returns the whole value and ignores nArrayIndex.
			if(sTermType	!= "ABY" && sTermType != "ABL" && sTermType != "AL")
			{
				return strData;
			}
			// Array type data
			int nScanStart = 0;
			int nLoop;
			int nNextSpace;
			string strElemData;

			// Walks at most iTermLength elements, with nScanStart marking where the current
			// element begins. For "10 20 30" and index 1: pass 0 finds the space at 2 and moves
			// the start to 3; pass 1 finds the space at 5 and returns Substring(3, 2), "20". A
			// negative index, or one at or above iTermLength, never matches and gives "".
			for(nLoop = 0 ; nLoop < iTermLength ; nLoop++)
			{
				nNextSpace	= strData.IndexOf(" ", nScanStart);
				if(nLoop == nArrayIndex)
				{
					// The last element has no trailing space, so the end of the string closes it;
					// index 2 of "10 20 30" gives "30".
					if(-1 == nNextSpace)
						nNextSpace = strData.Length;
					strElemData = strData.Substring(nScanStart, nNextSpace - nScanStart);
					return strElemData;
				}
				// If a space is missing before the requested index, no further elements exist, so
				// the scan stops and the method returns "".
				if(-1 == nNextSpace) break;
				nScanStart = nNextSpace+1;
			}
		}
		catch(Exception e)
		{
			Console.WriteLine("IND560.cs GetCurrentValue(string sVariableID,int nArrayIndex) " + e.Message);
		}
		return "";
	}

   }
#endregion
}
