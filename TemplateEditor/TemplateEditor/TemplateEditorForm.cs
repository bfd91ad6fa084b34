/*
 * Defines the main window of the template editor and the program's entry point. Main fixes the
 * process culture to en-US and refuses to start a second instance. It reads optional command-line
 * arguments (a .tpr file, a no-splash switch, a product name and a language index) into static
 * fields, may show a splash screen, and only then constructs and runs the form. The constructor
 * uses the folder held in the static m_sCurrentDir to place the Templates folder and the session
 * files. It builds the designer controls, menus, panels, status bar and toolbar, calls
 * Read_settings_From_XML, attaches images to menu items and creates a timer that stays idle until
 * it is changed. Dispose releases whatever was registered with the components container.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;     
using System.Data.OleDb;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Xml;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Globalization;
using System.Resources;

using Blade;
using AxTEMPLATEPARSERLib;
using RenreVex.Windows.FlickerFreeControls;
using RenreVex.Windows.Forms;
using InsiteSecurity;


namespace TemplateEditor
{
	public partial class TemplateEditorForm : System.Windows.Forms.Form
	{
		#region Private Member Variables

		/// <summary>
		/// Number of language slots; it sizes m_miLanguage, and Main's own range check, written
		/// with the literal 5, accepts the same count of indexes, 0 to 4.
		/// </summary>
		private const int MAX_LANGUAGES			=	5;		

		// Define some more message numbers from the message file
		private const int			MSG_PRODUCT						=	146;	// Product
		private const int			MSG_STATUS_TERMINAL				=	161;	// TERMINAL: Host:%s Device:%s
		private const int			MSG_STATUS_FILE					=	162;	// FILE: %s
		private const int			MSG_NO							=	20001;
		private const int			MSG_FILE						=	20012;
		private const int			MSG_NEW							=	20013;
		private const int			MSG_OPEN						=	20014;
		private const int			MSG_SAVE						=	20015;
		private const int			MSG_SAVE_AS						=	20016;
		private const int			MSG_PRINT						=	20017;
		private const int			MSG_EXIT						=	20018;
		private const int			MSG_VIEW						=	20019;
		private const int			MSG_GRID						=	20020;
		private const int			MSG_CONTROL_CHAR				=	20021;
		private const int			MSG_OUTLINE						=	20022;
		private const int			MSG_PROPERTIES					=	20023;
		private const int			MSG_SEL_PAGE_WIDTH				=	20024;
		private const int			MSG_TERMINAL					=	20025;
		private const int			MSG_CONNECT						=	20026;
		private const int			MSG_SETTINGS					=	20027;
		private const int			MSG_READ_TEMPLATE				=	20028;
		private const int			MSG_WRITE_TEMPLATE				=	20029;
		private const int			MSG_CONTENTS					=	20030;
		private const int			MSG_ABOUT						=	20031;
		private const int			MSG_HELP						=	20032;
		private const int			MSG_PORT_STATUS					=	20034;
		private const int			MSG_PORT_SETTINGS				=	20035;
		private const int			MSG_TX							=	20036;
		private const int			MSG_RX							=	20037;
		private const int			MSG_NEW_TEMPLATE				=	20038;
		private const int			MSG_OPEN_TEMPLATE				=	20039;
		private const int			MSG_SAVE_TEMPLATE				=	20040;
		private const int			MSG_PRINT_TEMPLATE				=	20041;
		private const int			MSG_SHOW_GRID					=	20042;
		private const int			MSG_OUTLINE_VIEW				=	20043;
		private const int			MSG_READ_FROM_TERMINAL			=	20044;
		private const int			MSG_WRITE_TO_TERMINAL			=	20045;
		private const int			MSG_CONNECT_TO_TERMINAL			=	20046;
		private const int			MSG_SELECT_PAGE_WIDTH			=	20047;
		private const int			MSG_ABOUT_BOX					=	20048;
		private const int			MSG_DISCONNECT					=	20049;
		private const int			MSG_TEXT						=	20050;
		private const int			MSG_STRING						=	20051;
		private const int			MSG_CHARACTER					=	20052;
		private const int			MSG_SPEICALCHARACTER			=	20053;
		private const int			MSG_LINE						=	20054;
		private const int			MSG_NEWLINE						=	20055;
		private const int			MSG_SHARED_DATA					=	20056;
		private const int			MSG_LAST_USED_1					=	20057;
		private const int			MSG_LAST_USED_2					=	20058;
		private const int			MSG_LAST_USED_3					=	20059;
		private const int			MSG_LAST_USED_4					=	20060;
		private const int			MSG_LAST_USED_5					=	20061;
		private const int			MSG_LAST_USED_6					=	20062;
		private const int			MSG_LAST_USED_7					=	20063;
		private const int			MSG_LAST_USED_8					=	20064;
		private const int			MSG_LAST_USED_9					=	20065;
		private const int			MSG_LAST_USED_10				=	20066;
		private const int			MSG_NEW_SHARED_DATA_ITEM	    =	20067;
		private const int			MSG_REPEAT_CHAR					=	20069;
		private const int			MSG_SPECIAL_CHAR				=	20070;
		private const int			MSG_NEW_LINE					=	20071;
		private const int			MSG_LOCAL_SHARED_DATA			=	20072;
		private const int			MSG_REMOTE_SHARED_DATA			=	20073;
		private const int			MSG_END_OF_TEMPLATE				=	20074;
		private const int			MSG_LOCAL_TEMPLATE				=	20075;
		private const int			MSG_REMOTE_TEMPLATE				=	20076;
		/// <summary>
		/// These three keys are listed in descending order; only the value of each constant
		/// matters, so their order in the source has no effect.
		/// </summary>
		private const int			MSG_NEW_STRING					=  20082;
		private const int			MSG_NEW_RECORD					=  20081;
		private const int			MSG_CAPTION						=  20080;
		private const int			MSG_SAVE_TEMPLATE_FILE			= 20083;
		private const int			MSG_OPEN_TEMPLATE_FILE			= 20084;
		private const int			MSG_READY						= 20088;
		private const int			MSG_RECENT_LIST					= 20089;
		private const int			MSG_EMPTY_TEMPLATE				= 20092;
		private const int			MSG_RECORD_TYPE_NOT_SPECIFIED	= 20093;
		private const int			MSG_WANT_TO_SAVE				= 20094;
		private const int			MSG_E0_EXPECTED					= 20095;
		private const int			MSG_LEN_SHOULD_BE_GREATER		= 20097;
		private const int			MSG_REPEAT_SHOULD_BE_GREATER_THAN_ZERO =	20098;
		private const int			MSG_NEWLINE_REPEAT_SHOULD_GREATER = 20099;
		private const int			MSG_CHAR_CANNOT_BE_EMPTY		= 20100;
		private const int			MSG_INVALID_INPUT_HEX_CHAR		= 20101;
		private const int			MSG_INVALID_INPUT_NUMBER		= 20102;
		private const int			MSG_USAGE						= 20103;
		private const int			MSG_NEW_SHARED_DATA				= 20104;
		private const int			MSG_INVALID_SHARED_DATA			= 20105;
		private const int			MSG_FILE_NO_EXIST				= 20106;
		private const int			MSG_DISCONNECT_FROM_TERMINAL	= 20107;
		private const int			MSG_REMOTE_EXCAL_SHOULDBE_LESS_20 = 20108;
		private const int			MSG_NEW_REPEAT_CHAR					= 20109;
		private const int			MSG_NEW_SPECIAL_CHAR				= 20110;
		private const int			MSG_NEW_NEW_LINE					= 20111;
		private const int			MSG_CANNOT_SAVE_IN_EDIT_MODE		= 20112;
		private const int			MSG_CANNOT_OPEN_IN_EDIT_MODE		= 20113;
		private const int			MSG_INVALID_TEMPLATE_FILE			= 20125;
		private const int			MSG_TEMPLATE_SIZE_EXCEEDS_MAX_SIZE	= 20126;
		private const int			MSG_READING_TEMPLATE				= 20128;
		private const int			MSG_STRING_CANNOT_BE_EMPTY			= 20129;
		private const int			MSG_SHARED_DATA_CANNOT_BE_EMPTY		= 20130;
		private const int			MSG_NEWLINE_CANNOT_BE_EMPTY			= 20131;
		private const int			MSG_EDIT							= 20132;
		private const int			MSG_UNDO							= 20133;
		private const int			MSG_CUT								= 20134;
		private const int			MSG_PASTE							= 20135;
		private const int			MSG_INSERT_AFTER					= 20136;
		private const int			MSG_INSERT_BEFORE					= 20137;
		private const int			MSG_COPY							= 20138;
		private const int			MSG_CUT_TIP_TEXT					= 20139;
		private const int			MSG_COPY_TIP_TEXT					= 20140;
		private const int			MSG_PASTE_TIP_TEXT					= 20141;
		private const int			MSG_UNDO_TIP_TEXT					= 20142;
		private const int			MSG_DELETE							= 20143;
		private const int			MSG_WRAP							= 20144;
		private const int			MSG_WRAP_ON							= 20145;
		private const int			MSG_WRAP_OFF						= 20146;
		private const int			MSG_MY_DATA							= 20148;
		private const int			MSG_INSERT_CUT_CELLS				= 20149;
		private const int			MSG_INSERT_COPIED_CELLS				= 20150;
		private const int			MSG_ITEM							= 20151;
		private const int			MSG_PASTED_CELL_EXCEEDS_MAXSIZE		= 20152;
		private const int			MSG_CONNECT_SERIAL					= 155;
		private const int			MSG_CONNECT_ETHERNET				= 156;
		private const int			MSG_OPTIONS							= 15;
		private const int			MSG_TOOLS							= 14;
		private const int			MSG_LANGUAGE						= 19;
		private const int			MSG_DUTCH							= 20;
		private const int			MSG_ENGLISH							= 21;
		private const int			MSG_FRENCH							= 22;
		private const int			MSG_GERMAN							= 23;
		private const int			MSG_ITALIAN							= 24;
		private const int			MSG_SPANISH							= 25;
		private const int			MSG_WANT_TO_WRITE_TERMINAL			= 20153;
		private const int			MSG_CLOSE							= 20154;
		private const int			MSG_LABEL_ALREADY_EXIST				= 20155;
		private const int			MSG_LABEL_EMPTY						= 20156;
		private const int			MSG_DELETE_MYDATA_ITEM				= 20157;
		private const int			MSG_INVALID_TEMPLATE_FORMAT			= 20158;
		private const int			MSG_NEW_TEMPLATE_DATA_ITEM			= 20159;
		private const int			MSG_NEW_TEMPLATE_STRING				= 20160;
		private const int			MSG_INVALID_NESTING					= 20161;
		private const int			MSG_INVALID_SHARED_DATA_NAME		= 20162;
		private const int			MSG_INVALID_SCALE_NUMBER			= 20163;
		private const int			MSG_INVALID_TEMPLATE_INDEX			= 20164;
		private const int			MSG_INVALID_FORMAT_SPECIFIER		= 20165;
		private const int			MSG_PASTE_RESULTS_INVALID_NESTING	= 20166;
		private const int			MSG_REPEAT_STRING					= 20167;
		private const int			MSG_NEW_REPEAT_STRING				= 20168;
		private const int			MSG_CANNOT_CLOSE_IN_EDITMODE			= 20170;
		private const int			MSG_PROCESSING						= 20171;
		private const int			MSG_COLUMNS							= 20172;
		private const int			MSG_HIDE_GRID						= 20173;
		private const int			MSG_ERROR_RECORD					= 20174;
		private const int			MSG_CONTAINS_ERROR					= 20175;
		private const int			MSG_CONTINUE_NEX_TEMPLATE			= 20176;
		private const int			MSG_TEMPLATE						= 1119;		//	Template
		private const int			MSG_ERROR							= 20177;
		private const int			MSG_ERROR_RECORD_IS_PRESENT			= 20178;
		private const int			MSG_ERROR_NESTING					= 20179;
		private const int			MSG_INFO_TIP						= 20180;
		private const int			MSG_NOTES_TIP						= 20181;
		private const int			MSG_CANNOT_SAVE_EXCEEDS_MAX_SIZE	= 20182;
		private const int			MSG_WRITE_CURRENT_TEMPLATE			= 20183;
		private const int			MSG_WRITE_ALL_TEMPLATE				= 20184;
		private const int			MSG_INVALID_TOKEN_STRING			= 20185;
		private const int			MSG_FILE_OPEN_SUCESSFULL			= 20186;
		private const int			MSG_SAVE_SUCESSFULL					= 20187;
		private const int			MSG_IN_RECORD						= 20188;
		private const int			MSG_TEMPLATE_CONTAINS_ERRORS		= 20189;
		private const int			MSG_BLOCK_CONTAINS_ERROR			= 20190;
		private const int			MSG_QUIT_WITHOUT_SAVE				= 20191;
		private const int			MSG_OPERATION_CANCELLED				= 20192;
		private const int			MSG_BYTES							= 20193;
		private const int			MSG_INSITE_TEMPLATE				    = 20194;
		private const int			MSG_FILE_NAME						= 1544;		//	File Name:
		private const int			MSG_STRING_CANNOT_HAVE_TILDE_CARROT = 20196;
		private const int			MSG_PROCEED_WRITE_TO_TERMINAL		= 20197;
		private const int			MSG_UNICODE_CHARS_NOT_SUPPORTED     = 20198;
		private const int			MSG_DO_YOU_WANT_TO_SAVE				= 20199;
		//End Global Definitions

		// The file menu has a list of recently opened files (MSG_RECENT_LIST)
		private const int			m_nMaxMyData			=	10;
		/// <summary>
		/// Ten entries, matching the ten keys MSG_LAST_USED_1 to MSG_LAST_USED_10 declared above.
		/// </summary>
		private const int			m_nMaxLastUsedSharedData=	10;
		/// <summary>
		/// Five entries, matching the five miRecent_List menu items declared below.
		/// </summary>
		private const int			m_nMaxRecentList		=	5;

		// Fixed values used in the app
		private const int	WRAP_CHARS_SIZE					=	140;
		/// <summary>
		/// Given in milliseconds, so 10000 is a ten-second wait.
		/// </summary>
		private const int   WAIT_TIME_MILLI_SEC				=	10000;


		#endregion

		#region Private Member Variables

		private System.Windows.Forms.Form			frmMessage;
		public Thread								threadMessage;
		public ucCommServer				            m_clCommCtrl;

		// Directory Info
		private static	string		           		m_sCurrentDir;

		/// <summary>
		/// Container created in InitializeComponent; ImageList and the BladeMenus helper are given
		/// it, and Dispose releases it together with everything it holds.
		/// </summary>
		private System.ComponentModel.IContainer	components;

		private Blade.BladeMsgTranslator			m_BladeMsgTranslator   = new Blade.BladeMsgTranslator();
		private RenreVex.Windows.Forms.BladeMenus m_ctrlMenu;

		private MainMenu							miEditorMenu;
		private MenuItem							miFile;
		private MenuItem							miEdit;
		private MenuItem							miView;
		private MenuItem							miTerminal;
		private MenuItem							miTools;
		private MenuItem							miHelp;
		private MenuItem							miEdit_Undo;
		private MenuItem							miEdit_Cut;
		private MenuItem							miEdit_Copy;
		private MenuItem							miEdit_Paste;
		private MenuItem							miEdit_Insert_Clipboard;
		private MenuItem							miEdit_InsertAfter;
		private MenuItem							miEdit_InsertBefore;
		private MenuItem							miEdit_EditRecord;
		private MenuItem							miEdit_DeleteRecord;
		private MenuItem							miFile_New;
		private MenuItem							miFile_Open;
		private MenuItem							miFile_Save;
		private MenuItem							miFile_SaveAs;
		private MenuItem							miFile_Print;
		private MenuItem							miFile_Exit;

		private MenuItem							miRecent_List1;
		private MenuItem							miRecent_List2;
		private MenuItem							miRecent_List3;
		private MenuItem							miRecent_List4;
		private MenuItem							miRecent_List5;

		private MenuItem							miView_PageMenu_40;
		private MenuItem							miView_PageMenu_80;
		private MenuItem							miView_PageMenu_132;
		private MenuItem							miView_Grid;
		private MenuItem							miView_ControlChar;
		private MenuItem							miView_PageWidth;
		private MenuItem							miView_Wrap;
		private MenuItem							miView_Wrap_On;
		private MenuItem							miView_Wrap_Off;

		private MenuItem							miTerminal_Connect;
		private MenuItem							miTerminal_DisConnect;
		private MenuItem							miTerminal_Read;
		private MenuItem							miTerminal_Write;
		private MenuItem							miTerminal_Write_Template;
		private MenuItem							miTerminal_WriteAllTemplate;

		private MenuItem						    m_miToolsOptions;
		private MenuItem						    m_miToolsLanguage;
		private MenuItem						    m_miToolsSep1;
		private MenuItem							m_miToolsSettings;

		private MenuItem							miHelp_Contents;
		private MenuItem							miHelp_About;

		private MenuItem							mimenuItem1;
		private MenuItem							mimenuItem2;
		private MenuItem							mimenuItem3;
		private MenuItem							mimenuItem4;
		private MenuItem							mimenuItem6;
		private MenuItem							mimenuItem7;
		private MenuItem							mimenuItem8;
		private MenuItem							mimenuItem9;
		private MenuItem							mimenuItem10;
		private MenuItem							mimenuItem11;
		private MenuItem							mimenuItem12;
		private MenuItem							mimenuItem13;
		/// <summary>
		/// One slot per language; the array exists as soon as the field is initialised, but its
		/// elements start as null until menu items are assigned to them.
		/// </summary>
		private	MenuItem[]							m_miLanguage = new MenuItem [MAX_LANGUAGES];

		private	ContextMenu							m_cmConnect;
		private ContextMenu							m_cmWrite;
		private MenuItem							m_miConnectWithSerialPort;
		private MenuItem							m_miConnectWithEthernet;

		// The Toolbar and its elements
		private	TemplateStatusbar					EditorStatus;
		private StatusBarPanel						FileStatus;
		/// <summary>
		/// Public, unlike the other status bar panels, so code outside this form can reach the port
		/// status panel directly.
		/// </summary>
		public StatusBarPanel					    PortStatus;
		private StatusBarPanel						PortSettings;
		private StatusBarPanel						TX;
		private StatusBarPanel						RX;

		private ToolBar								EditorToolBar;
		private ToolBarButton						tbNew;
		private ToolBarButton						tbOpen;
		private ToolBarButton						tbSave;
		private ToolBarButton						tbPrint;
		private ToolBarButton						tbEditCut;
		private ToolBarButton						tbEditCopy;
		private ToolBarButton						tbEditPaste;
		private ToolBarButton						tbEditUndo;
		private ToolBarButton						Seperator3;
		private ToolBarButton						tbTerminalRead;
		private ToolBarButton						tbTerminalWrite;
		private ToolBarButton						tbTerminalConnect;
		private ToolBarButton						tbTerminalDisConnect;
		private ToolBarButton						tbSettings;
		private ToolBarButton						tbPageWidth;
		private ToolBarButton						tbAbout;
		private ToolBarButton						tbSeperator1;
		private ToolBarButton						tbSeperator2;
		private ToolBarButton						tbSeparator3;
		private ToolBarButton	                    tbSeparator;

		// The 3 SplitPanels and their contents
		private System.Windows.Forms.Splitter		LayoutSplitter;
		private System.Windows.Forms.Panel			LeftPanel;
		private System.Windows.Forms.ImageList		ImageList;
		private FlickerFreePanel					RightPanel;
		private Blade.BladeToolbox					TemplateTree;
		private System.Windows.Forms.Label			TemplateUsage;
		private Layout								TemplateLayout;
		private FlickerFreePanel					PropertiesPanel;
		private CaptionbarLabel						TemplateNameLabel;		
		private PropertiesEditor					PropertiesLayout;		
		private System.Windows.Forms.RichTextBox	OutlineEditor;
		private System.Windows.Forms.Button			btnCloseInfo;
		private System.Windows.Forms.RichTextBox	NotesEditor;
		private System.Windows.Forms.Button			btnCloseNotes;

		private ContextMenu							PageMenu;
		private MenuItem							PageMenu_40;
		private MenuItem							PageMenu_80;
		private MenuItem							PageMenu_132;
		 
		private int									m_nActiveIndex;
		/// <summary>
		/// The grid and control characters start visible and wrapping starts off; field
		/// initialisers run before the constructor body, so Read_settings_From_XML sees these
		/// defaults first.
		/// </summary>
		private bool								m_bShowGrid				=		true;
		private bool								m_bShowControlChar		=		true;
		private bool								m_bWrap					=		false;
		/// <summary>
		/// Given as RGB components 91, 191, 26; the constructor copies it into
		/// Globals.MenuDarkColor2 before m_ctrlMenu.Start is called.
		/// </summary>
		private Color								m_MTGreenColor			=		Color.FromArgb ( 91, 191, 26 );
		private Color								m_MTBlueColor			=		Color.FromArgb ( 24, 52, 135);
		private Color								m_clrForeColor			=		Color.Black;
		
		// File Menu Description
		private bool								m_bTemplateModified =		false;
		private bool								m_bWroteToTerminal =		false;
		private string								m_szOpenFileName =			"";
		private string								m_szOutputFileName;
		private string								m_szTemplatesDir;
		private string								m_szErrorFileName;
		private string								m_szSettingsFileName;
		private string								m_szIconsDir;
		private bool								m_bSaveAllTemplates =		false;

		/// <summary>
		/// 0 is enumLanguages.LNG_ENGLISH. A language passed on the command line is held separately by
		/// Main in m_nCmdLanguage.
		/// </summary>
		private enumLanguages						m_CurLanguage		=		0;
		private bool								m_bEditing = false;
		// Editor State values
        private AxTEMPLATEPARSERLib.AxTemplateParser m_Parser;
		private bool								m_bLayoutCalled = false;
		public DataSet								m_dsTemplateRecordset;

		private DataTable							m_dtDataTable;

		private XmlTextWriter						m_RecordWriter;

		public DataSet								m_dsReadSet;
		private DataTable							m_dtTemplateTable;
		private DataTable							m_dtParentTable;
		private DataTable							m_dtChildTable;
		private DataTable							m_dtReadTable;
		private DataRelation						m_TableRelation;
		private DataRelation						m_ParentRelation;
		private DataRelation						m_ChildRelation;

		private int									m_nUsage = 0;
		private ACTION_CODE							m_nActionCode = 0;

		private TemplateCodeEmitter		m_CodeEmitter;

		private FileHeader							m_FileHeader;
		private int									m_nTemplateIndex;

		private DataSet								m_ClipboardDataSet;
		private DataTable							m_ClipboardDataTable;
		private DataTable							m_ClipboardRecordsTable;
		private DataTable							m_ClipboardShuffleTable;
		private DataRelation						m_ClipboardTableRel;
		private DataTable							m_LastusedTable;
		private DataTable							m_RecentLisTable;
		private DataTable							m_DefSettingsTable;
		private DataTable							m_dtUndoTable;
		private bool								m_bDroppedRecord	= false;
		private Color								m_ActiveTemplateColor;
		private Color								m_NestTemplateColor;
		private int									m_nMaxTemplates			=	5;
		private int									m_nActiveProductIndex	=	-1;
		private bool								m_bAskUsertoWrite		=	false;	

		// Timers
		private System.Threading.Timer					m_WgtTimer		= null;
		/// <summary>
		/// Only m_WgtTimer is created in the constructor; these two remain null there.
		/// </summary>
		private System.Threading.Timer					m_TxTimer		= null;
		private System.Threading.Timer					m_RxTimer		= null;

		// Icons
		private System.Drawing.Icon					m_inTXOn;
		private System.Drawing.Icon					m_inTXOff;
		private System.Drawing.Icon					m_inRXOn;
		private System.Drawing.Icon					m_inRXOff;

		// Enable/Disable State of Flags
		private bool								m_bmiNewFlag = false;
		private bool								m_bmiOpenFlag = false;
		private bool								m_bmiSaveFlag = false;
		private bool								m_bmiUndoFlag = false;
		private bool								m_bmiCopyFlag = false;
		private bool								m_bmiCutFlag = false;
		private bool								m_bmiPasteFlag = false;
		private bool								m_bmiShowGridFlag = false;
		private bool								m_bmiShowCtrlCharFlag = false;
		private bool								m_bmiWrapFlag = false;
		private bool								m_bmiTerminalReadFlag = false;
		private bool								m_bmiTerminalWriteFlag = false;
		private bool								m_bmiTerminalConnectFlag = false;
		private bool								m_bmiTerminalDisconnectFlag = false;
		private bool								m_bmiTerminalPrintFlag = false;
		private bool								m_bmiTerminalSettingsFlag = false;
		private bool								m_bmiTerminalPageWidthFlag = false;
		private bool								m_bmiInsertAfterFlag = false;
		private bool								m_bmiInsertBeforeFlag = false;
		private bool								m_bmiEditFlag = false;
		private bool								m_bmiDeleteFlag = false;

		private UNDO_ACTION_CODE					m_enumUndoCode = 0;
		/// <summary>
		/// Created by the field initialiser, so it already exists when the constructor's first
		/// statement calls SetParent on it.
		/// </summary>
		public	BladeProduct						m_clProduct = new BladeProduct();

		// Security Manager
		private InsiteSecurity.SecurityManager securityManager;
		// Begin PreSecurity Object Definitions Marker

		private DataSet m_dsBladeXML;
		private string m_sBladeDir;
		private string m_sCommMode;

		#endregion

		#region Public Methods	

		/// <summary>
		/// Builds the whole editor window. The order of steps matters because later steps read
		/// fields that earlier steps set, and it depends on Main having set the static
		/// m_sCurrentDir first.
		/// </summary>
		public TemplateEditorForm()
		{
			m_clProduct.SetParent(this);
			securityManager = new SecurityManager();
			
			// m_sCurrentDir still holds the value Main gave it, because it is recomputed only a
			// few lines below. The Templates folder and the output, error and settings files are
			// all placed under this earlier value, while the Icons folder uses the recomputed one.
			// For example, when Main skipped the splash screen, this earlier value is the process
			// working directory.
			String sDirectory = m_sCurrentDir;
			//Create template dir
			m_szTemplatesDir = Path.Combine(sDirectory, "Templates");
			// The Exists check means Create runs only when the folder is missing;
			// DirectoryInfo.Create also creates any missing parent folders in the path.
			System.IO.DirectoryInfo _dir = new DirectoryInfo(m_szTemplatesDir);
			if (!_dir.Exists)
			{
				_dir.Create();
			}
			//create template dir ends here

			string[] parameters = System.Environment.GetCommandLineArgs();
			// GetCommandLineArgs puts the executable path in element 0, so the folder of that path
			// is the application folder, whatever the working directory is.
			if(null != parameters && parameters.Length > 0)
			{
				// get the app folder path
				m_sCurrentDir = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(parameters[0]));
			}
			else
				m_sCurrentDir = System.Environment.CurrentDirectory;

			// Get the initial blade directory.  Default is that the editor is in the blade directory.
			m_sBladeDir = m_sCurrentDir;

			// The trailing separator lets a bare file name be appended to this path by plain
			// concatenation.
			m_szIconsDir = Path.Combine(m_sCurrentDir, "Icons") + Path.DirectorySeparatorChar;

			// This has to be done first to get the correct blade folder.
			OpenBladeInfo();

			// Required to init the controls
			InitializeComponent();


			// Set the files to be used in this session
			m_szOutputFileName =	Path.Combine(sDirectory, "NewTemplate.xml");
			m_szErrorFileName =		sDirectory + "\\Errors.xml";
			m_szSettingsFileName =	Path.Combine(sDirectory, "TemplateEditor.xml");

			// Template color states
			m_ActiveTemplateColor = Color.White;
			// White marks the active template and Gainsboro, a light grey, marks nested ones.
			m_NestTemplateColor = Color.Gainsboro;

			// Active Index in Template
			m_nActiveIndex = 0;
			
			//
			// Initialize the menu
			//

			CreateMenu();

			//
			// Create user interface
			//

			Create_UI();

			//
			// Left Panel and contents
			//

			Create_Left_Panel();
       
			//
			// Create Status Bar
			//

			Create_StatusBar();

			//
			// Create Toolbar
			//

			Create_Toolbar();

			//
			// Create the contents of the Right Panel and all toolboxes
			//

			m_ClipboardDataSet = new DataSet ( "Clipboard" );

			// The clipboard dataset is created just before this call, so code run from
			// Create_Right_Panel finds a non-null DataSet named Clipboard.
			Create_Right_Panel();

    	  
			//
			// Read the settings and load the previously active file.
			//

			Read_settings_From_XML();
			// The menu helper is given the form's components container and uses the ImageList that
			// InitializeComponent filled from the form's embedded resources.
			m_ctrlMenu = new BladeMenus				( components );
			m_ctrlMenu.ImageList					= ImageList;
         
			Globals.MenuDarkColor2					= m_MTGreenColor;

			// Each number is an index into ImageList. The seventeen calls use the indexes 0 to 16,
			// each exactly once, so the image strip is expected to hold at least seventeen images
			// in that order.
			m_ctrlMenu.AddPicture					( miFile_New,							0  );
			m_ctrlMenu.AddPicture					( miFile_Open,							1  );
			m_ctrlMenu.AddPicture					( miFile_Save,							2  );
			m_ctrlMenu.AddPicture					( miView_PageWidth,						4  );
			m_ctrlMenu.AddPicture					( miTerminal_Connect,					8  );
			m_ctrlMenu.AddPicture					( miTerminal_DisConnect,				11 );
			m_ctrlMenu.AddPicture					( miTerminal_Read,						6  );
			m_ctrlMenu.AddPicture					( miTerminal_Write,						7  );
			m_ctrlMenu.AddPicture					( miFile_Print,							3  );
			m_ctrlMenu.AddPicture					( m_miToolsSettings,					9  );
			m_ctrlMenu.AddPicture					( miHelp_Contents,						10 );
			m_ctrlMenu.AddPicture					( miFile_Exit,							12 );
			m_ctrlMenu.AddPicture					( miEdit_Cut,							13 );
			m_ctrlMenu.AddPicture					( miEdit_Copy,							14 );
			m_ctrlMenu.AddPicture					( miEdit_Paste,							15 );
			m_ctrlMenu.AddPicture					( miEdit_Undo,							16 );
			m_ctrlMenu.AddPicture					( miView_Wrap,							5  );
  			// Start runs only after all seventeen images are registered. After it, the timer is
  			// created with a due time of Timeout.Infinite and a period of 0, so WgtTimerOnTick
  			// never runs until Change is called on m_WgtTimer.
  			m_ctrlMenu.Start						( this );
			// Set the timers to their limit.
			TimerCallback WgtTimer = new TimerCallback( WgtTimerOnTick );

			// Create the timers
			m_WgtTimer = new System.Threading.Timer( WgtTimer, null, Timeout.Infinite,
				0 );
		}

		/// <summary>
		/// disposing is true when called through Dispose() and false from the finalizer. Only in
		/// the first case is the managed components container released; the base Form receives the
		/// call in both cases.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if ( components != null )
					components.Dispose();
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code		
           
		/// <summary>
		/// Loads the 32-by-32 image strip and the form icon from the form's embedded resources and
		/// builds the page-width context menu. Its three radio items start with empty text, and the
		/// 40-column item is checked. Sets the window size, where MinimumSize covers the whole
		/// window including borders and menu while ClientSize covers only the inside. Finally it
		/// registers the size, layout and activation handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components		= new System.ComponentModel.Container();
			this.ImageList		= new System.Windows.Forms.ImageList( components );
			
			System.Resources.ResourceManager resources = 
				new System.Resources.ResourceManager(typeof(TemplateEditorForm));
			this.ImageList.ImageSize = new Size(32,32);
			this.ImageList.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream"));
			this.ImageList.TransparentColor = Color.Transparent;

			this.PageMenu = new ContextMenu();
			this.PageMenu_40 = new MenuItem();
			this.PageMenu_80 = new MenuItem();
			this.PageMenu_132 = new MenuItem();

			this.PageMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.PageMenu_40,
																					 this.PageMenu_80,
																					 this.PageMenu_132});

			//Add menu - 40 chars per line
			this.PageMenu_40.Checked = true;
			this.PageMenu_40.Index = 0;
			this.PageMenu_40.RadioCheck = true;
			this.PageMenu_40.Text = "";		
			this.PageMenu_40.Click += new System.EventHandler(this.PageMenu_40_Click);
			//80 chars per line
			this.PageMenu_80.Index = 1;
			this.PageMenu_80.RadioCheck = true;
			this.PageMenu_80.Text = "";
			this.PageMenu_80.Click += new System.EventHandler(this.PageMenu_80_Click);
			//132 chars per line
			this.PageMenu_132.Index = 2;
			this.PageMenu_132.RadioCheck = true;
			this.PageMenu_132.Text = "";
			this.PageMenu_132.Click += new System.EventHandler(this.PageMenu_132_Click);
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(786, 562);
			this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
			this.MinimumSize = new System.Drawing.Size(794, 590);
			this.Name = "TemplateEditorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			//Register events to Main Window
			this.SizeChanged += new System.EventHandler(this.TemplateEditorForm_SizeChanged);
			this.Layout+=new LayoutEventHandler(TemplateEditorForm_Layout);
			this.Activated+=new EventHandler(TemplateEditorForm_Activated);
		}
		#endregion
             
		#region Public Methods
       
		/// <summary>
		/// STAThread puts the main thread in a single-threaded apartment, which Windows Forms and
		/// the hosted ActiveX template parser control require.
		/// </summary>
		[STAThread]
		static void Main()
		{
            //Set system culture default at application start
            try
            {
                // Fixing en-US means number parsing, such as Convert.ToInt32 on the language
                // argument below, follows English rules whatever the user's regional settings. If
                // the culture cannot be set, the two messages are shown and Main returns without
                // opening a window.
                CultureInfo objCulture = new CultureInfo("en-US");
                Application.CurrentCulture = objCulture;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                MessageBox.Show("Please Install .NET Framework English version. Template Editor Toolbox quits now.", "IND130 Toolbox");
                return;
            }

			//Allow only one instance of the application to run
			if(!(SingleApplication.IsAlreadyRunning()))
			{	
                // This is Main's value for the static m_sCurrentDir. It is replaced by the
                // executable's folder only when the splash screen is shown, and the form
                // constructor reads whichever value is left.
                m_sCurrentDir = System.Environment.CurrentDirectory;

                String[] paraMeters = System.Environment.GetCommandLineArgs();

                // Compared case-insensitively against the first eight characters of the first
                // argument, so both nosplash and NoSplashNow match.
                const string sNoSplash = "NOSPLASH";

                //Check if the last parameter is a tpr file
                bool bDisplaySplashScreen = true;
                // Exactly one argument with a .tpr extension, compared in lower case so File.TPR
                // also matches, is taken as a file to open. Path.GetExtension returns an empty
                // string rather than null for a name with no extension, so such names simply fail
                // the comparison.
                if (paraMeters.Length == 2 && Path.GetExtension(paraMeters[1]) != null && Path.GetExtension(paraMeters[1]).ToLower().Equals(".tpr"))
                {
                    // Because of the else, the NOSPLASH test is not made in the file case, so the
                    // splash screen stays on whenever a .tpr file is given.
                    bDisplaySplashScreen = true;
                    initialFileName = paraMeters[1];
                } 
                else if(paraMeters.Length > 1 && String.Compare(paraMeters[1],0,sNoSplash, 0, sNoSplash.Length, true) == 0)
                {
                    bDisplaySplashScreen = false;
                }


                // The splash screen is shown by default and for a .tpr file, and is skipped only
                // for the NOSPLASH switch.
                if (bDisplaySplashScreen)
                {
                //Splash Screen
                if (null != paraMeters && paraMeters.Length > 0)
                {
                    // get the app folder path
                    m_sCurrentDir = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(paraMeters[0]));
                }
                // Uses the executable's folder just computed, so the bitmap is loaded from the
                // Icons folder next to the program; Image.FromFile throws if that file is missing.
                sSplashIcondir = Path.Combine(m_sCurrentDir, "Icons");
                Blade.SplashScreen.ShowSplashScreen("1.04",System.Drawing.Image.FromFile(Path.Combine(sSplashIcondir, "TemplateEd_Splash.bmp")));
                // DoEvents lets the splash window paint before the thread sleeps for 2000 ms, two
                // seconds during which this thread handles no messages.
                Application.DoEvents();
                System.Threading.Thread.Sleep( 2000 );
                //End Splash Screen
                }

				
				//
				// Below parameters are used by Product Manager only
				//

				//Second parameter - Product name to be shown in Template Edtior Window
				if(2 < paraMeters.Length) 
					m_szProductName =  paraMeters[2];

				//Third parameter -Default language to display
				if(3 < paraMeters.Length && 0 < paraMeters[3].Length) 
				{
					// Convert.ToInt32 throws FormatException for text that is not a whole number,
					// and nothing here catches it. Example: the arguments exe NOSPLASH MyProduct 2
					// skip the splash screen and set the product name to MyProduct. They also pass
					// the language index 2, which lies in range and so is stored.
					int nLangIndex =  Convert.ToInt32(paraMeters[3]);	
					// Only 0 to 4 are accepted, which maps to English, French, German, Italian and
					// Spanish. Any other number is ignored, and the default language stays in force.
					if(0 <= nLangIndex && 5 > nLangIndex)	//Index between 0 to 4
					{
						// The .tpr form of the command line has exactly two arguments, so neither
						// this value nor the product name is ever read in that case.
						m_nCmdLanguage	=	(enumLanguages)nLangIndex;
						m_bCmdLanguage	=	true;
					}
				}


				// The form is constructed only now, after the static fields above are set, so its
				// constructor sees Main's m_sCurrentDir, the product name and any command-line
				// language.
				SingleApplication.Run(new TemplateEditorForm());
			}
			else
			{
				// Reached when SingleApplication.IsAlreadyRunning returns true; no form is
				// created, and Main returns once the message box is closed.
				MessageBox.Show  ( "Another instance of InSite Template Editor  is already running.", "InSite", MessageBoxButtons.OK,
					MessageBoxIcon.Error ); 	
			}
		}
		#endregion	
	}
}
