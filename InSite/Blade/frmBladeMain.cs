/*
 * Main window of a Windows Forms configuration tool. At load it builds the menus, toolbar, status
 * bar, tree panel, product panel and form-hosting panel in code, then passes tree selections, form
 * callbacks and terminal traffic between the tree control, BladeForm, BladeProduct and
 * ucCommServer. The last product, language, comm mode and data file are read from an encrypted
 * BLADE.XML beside the executable at load and written back on close. Connect, read and write run
 * on a worker thread that the UI thread joins, and a one-shot watchdog timer disconnects when a
 * terminal reply is late. The shared flag m_bReadNecData blocks most commands and tree selections
 * while such an operation runs.
 */
using System;
using System.IO;
using System.Data;
using System.Threading;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Specialized;
using RenreVex.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Summary description for frmBladeMain.
	/// </summary>
	public class frmBladeMain : Form
	{
		// enum to hold the different languages aviable.
		enum eLanguages
		{
			/// <summary>
			/// Values run from 0 to 4. The current language index built from them is used both as
			/// the index of the language menu item and as the row in BLADE.XML's Language table, so
			/// their order must match that table.
			/// </summary>
			LNG_ENGLISH = 0,
			LNG_FRENCH,
			LNG_GERMAN,
			LNG_ITALIAN,
			LNG_SPANISH
		}
		/// <summary>
		/// Column names of the table returned by BladeForm.GetPrintTable. PrnGetParamValuePair
		/// reads the shared-variable, condition and action columns and writes the value column.
		/// </summary>
		private const string PRINT_VARNAME = "VariableName";
		private const string PRINT_VALUE = "Value";
		private const string PRINT_SDVAR = "SDVariable";
		private const string PRINT_SDVALUE = "SDValue";
		private const string PRINT_REFRESHCOND = "Condition";
		private const string PRINT_REFRESHACT = "Action";
		private const string PRINT_STATE = "State";

		/// <summary>
		/// Message IDs passed to GetMessageString for the connect-state panel of the status bar.
		/// The terminal text is set by AfterTerminalConnect, and the file text is set at startup
		/// and after every disconnect.
		/// </summary>
		private const int MSG_TERMINAL_STATUS = 161;
		private const int MSG_FILE_STATUS = 162;
		/// <summary>
		/// Message IDs for the Print and Page Setup menu texts; MSG_PRINT is also the print
		/// button's tool tip.
		/// </summary>
		private const int MSG_PRINT = 40007;
		private const int MSG_PAGESETUP = 40006;

		/// <summary>
		/// Same column names that evt_GetBladeTreeNodeRefresh reads from the Refresh table.
		/// </summary>
		private const string constColNameRefCondition = "Condition";
		private const string constColNameRefAction = "Action";
		/// <summary>
		/// Delay used to arm the reply watchdog on every send. If no terminal response stops it
		/// within 10000 ms, WgtTimerOnTick reports the timeout and disconnects.
		/// </summary>
		private const int WAIT_TIME_MILLI_SEC = 10000;
		// the second minimum size of tbToolBar toolbar button
		private const int TOOLBAR_HEIGHT = 40;

		/// <summary>
		/// Status window shared by the connect, read, write and "reading necessary data" steps.
		/// Whichever thread runs the step creates it. It is closed by CloseStatusDlg,
		/// DisConnectFromTerminal or the watchdog.
		/// </summary>
		private Form frmMessage;
		/// <summary>
		/// Non-null while a connect, read, write or status worker is running. The connect, read and
		/// write handlers return early while it is set, so only one of them runs at a time.
		/// </summary>
		public Thread threadMessage;

		//Declarations of the controls
		private System.ComponentModel.IContainer components;

		// Blade MessageTranslator instance variable.
		private BladeMsgTranslator m_ctrlTranslator;

		//Blade Menu instance variable.
		private BladeMenus m_ctrlMenu;

		//MainMenu Items.
		MainMenu m_mmBlade;

		MenuItem m_miFile;
		MenuItem m_miTerminal;
		MenuItem m_miView;
		MenuItem m_miTools;
		MenuItem m_miHelp; 

		MenuItem m_miFileNew;
		MenuItem m_miFileOpen;
		MenuItem m_miFileSave;
		MenuItem m_miFileSaveAs;
		MenuItem m_miFileConvert;
		MenuItem m_miFilePrint;
		MenuItem m_miFilePageSetup;
		MenuItem m_miPrintSep;
		MenuItem m_miFileExit;
		MenuItem m_miFileSep1;
		MenuItem m_miFileSep2;
		MenuItem m_miFileSep3;

		MenuItem m_miTerminalConnect;
		MenuItem m_miTerminalDisconnect;
		MenuItem m_miTerminalSep1;
		MenuItem m_miTerminalRead;
		MenuItem m_miTerminalWrite;

		MenuItem m_miViewHeaderFooter;

		MenuItem m_miToolsOptions;
		MenuItem m_miToolsLanguage;
		MenuItem m_miToolsSep1;
		MenuItem m_miToolsSettings;
		MenuItem m_miToolsSep2;
		MenuItem m_miToolsFlash;
		/// <summary>
		/// Five language items. Their positions match the eLanguages values, and the loops in
		/// CreateMenu and evtMenuLanguageOnClick use the literal 5.
		/// </summary>
		MenuItem[] m_miLanguage = new MenuItem[5];

		MenuItem m_miHelpHelpTopics;
		MenuItem m_miHelpAboutBlade;
		// Context Menu for connect.
		ContextMenu m_cmConnect;
		MenuItem m_miConnectWithSerialPort;
		MenuItem m_miConnectWithEthernet;

		//Toolbar instance variables
		private ImageList m_imgToolbar;
		private ToolBar m_ctrlToolBar;
		ToolBarButton m_tbbNew;
		ToolBarButton m_tbbOpen;
		ToolBarButton m_tbbSave;
		ToolBarButton m_tbbSep1;
		ToolBarButton m_tbbConnect;
		ToolBarButton m_tbbDisconnect;
		ToolBarButton m_tbbRead;
		ToolBarButton m_tbbWrite;
		ToolBarButton m_tbbSettings;
		ToolBarButton m_tbbSep2;
		ToolBarButton m_tbbPrint;
		ToolBarButton m_tbbSep3;
		ToolBarButton m_tbbHelp;
		ToolBarButton m_tbbFlashMagic;

		//Status bar instance variables
		private	BladeStatusBar m_ctrlStatusBar;
		private StatusBarPanel m_sbpConnect;
		public StatusBarPanel m_sbpMessage;
		private StatusBarPanel m_sbpMisc1;
		private StatusBarPanel m_sbpMisc2;
		private StatusBarPanel m_sbpMisc3;

		//Panels
		private Panel m_pnlTree;
		private Panel m_pnlProduct;
		private BladeFlatComboBox m_cbProduct;
		private BladeFlatComboBox m_cbPac;

		//Product Panel controls
		private ToolTip m_toolTip;

		private TextBox m_txtAccess;
		private Label lblProduct;
		private Label m_lblAccess;
		private Label lblUser;
		private PictureBox pbFile;
		private PictureBox pbInfo;
		private Button btnClose;
		
		private System.Windows.Forms.Button btnNotesClose;
		private Panel m_pnlUI;
		/// <summary>
		/// One-shot timer that switches the TX icon off 100 ms after the last send. SendToTerminal
		/// re-arms it on each send.
		/// </summary>
		private System.Threading.Timer m_TxTimer;
		/// <summary>
		/// One-shot timer that switches the RX icon off 100 ms after the last terminal response.
		/// </summary>
		private System.Threading.Timer m_RxTimer;
		/// <summary>
		/// Reply watchdog. It is created disarmed, armed by StartWgtTimer and stopped by any
		/// terminal response or by a disconnect.
		/// </summary>
		private System.Threading.Timer m_WgtTimer;

		//Info panel
		private Panel m_pnlInfo;
		private Label m_lbInfo;
		//Notes Panel
		private System.Windows.Forms.Panel m_pnlNotes;
		private System.Windows.Forms.TextBox m_txtNotes;

		/// <summary>
		/// Decrypted contents of BLADE.XML. The code uses its ConfigLastSession, Product and
		/// Language tables.
		/// </summary>
		private DataSet m_dsBladeXML ;
		private String m_sCurrentDir;
		public BladeProduct m_clProduct;

		private  System.Drawing.Icon m_inTXOn ;
		private  System.Drawing.Icon m_inTXOff ;

		private  System.Drawing.Icon m_inRXOn ;
		private  System.Drawing.Icon m_inRXOff ;
		/// <summary>
		/// Index into m_miLanguage and into the Language table. OpenBladeInfo replaces it with the
		/// stored LastLanguage.
		/// </summary>
		private  int m_iCurrentLanguage = (int)eLanguages.LNG_ENGLISH;

		private Color m_GreenColor = Color.FromArgb(91, 191, 26);
		private Color m_BlueColor = Color.FromArgb(24, 52, 135);

		/// <summary>
		/// Lets the layout handler run its one-time work on the first Layout event only.
		/// </summary>
		bool m_bLayoutCalled = false;
		//Tree control
		private FenneTecView m_ctrlBladeTree;

		//Form instance variables
		public BladeForm m_ctrlForm;
		private ProcessFormEvents m_ProcessEvent;

		/// <summary>
		/// True while the data is product defaults rather than an opened or saved .bcf. It selects
		/// the title text and makes SaveFile ask for a path.
		/// </summary>
		bool m_bIsDefaultFile = true;
		/// <summary>
		/// Starts at -1, so the first product selection made in CreateProductPanel differs from it
		/// and runs AfterProductChange. That call loads the product, tree and PAC list for the
		/// first time.
		/// </summary>
		private int m_currentProductIndex = -1;
		/// <summary>
		/// Product label read from the header of a .bcf passed on the command line. When it is not
		/// blank, it replaces LastProduct as the product chosen in OpenBladeInfo.
		/// </summary>
		string m_sOpenProduct = "";
		/// <summary>
		/// False while an open, connect, read or write is in progress. Save, Save As, Read, Write
		/// and tree selection return early while it is false, and ShowStatusDialog spins until it
		/// turns true.
		/// </summary>
		bool m_bReadNecData = true;

		/// <summary>
		/// Cache of the current product's decrypted tree-refresh XML. It is loaded on first use and
		/// discarded whenever the product, PAC or language changes.
		/// </summary>
		private DataSet m_dsRefreshTree = null;

		public FTPFileHandler m_FTPFileHandler;
		//Communication settings

		private string m_sCommMode = "";
		public ucCommServer m_clCommCtrl;
		public Label m_lblProduct = null;
		/// <summary>
		/// Full path of the opened or last saved .bcf. It is only meaningful while m_bIsDefaultFile
		/// is false.
		/// </summary>
		string m_sFileName = "";

		/// <summary>
		/// Starts as the .bcf chosen for writing and is then replaced by the path of its decrypted
		/// temp copy. The write worker reads this copy, and the handler deletes it afterwards.
		/// </summary>
		string m_sWriteFile = "";

		//Added for Printing
		Report m_BladeReport;
		
		//custom event handler for onterminalconnect
		public delegate void OnTerminalConnectEventHandler ();
		/// <summary>
		/// Subscribed in the Load handler by a handler that runs AfterTerminalConnect.
		/// </summary>
		public event OnTerminalConnectEventHandler OnTerminalConnectEvent;
		private AxBLADEREPORTLib.AxBladeReport axBladeReport;
		/// <summary>
		/// Set by Main from the second command-line argument before the form is constructed. Load
		/// only acts on it when it ends in .bcf.
		/// </summary>
		static string initialFileName = "";
		/// <summary>
		/// When false, DisConnectFromTerminal skips unloading the form and collapsing the tree.
		/// Every path that clears it sets it back to true afterwards.
		/// </summary>
		bool m_bUnloadForm = true;
		/// <summary>
		/// Guards WgtTimerOnTick against overlapping runs, since thread-pool timer callbacks can
		/// run concurrently.
		/// </summary>
		bool m_bWgtTimerTick = false;

		/// <summary>
		/// Shows the wait cursor, builds the designer parts, fixes the base directory and creates
		/// the product model, event processor, FTP handler and disarmed watchdog. Every other
		/// control is built later in the Load handler.
		/// </summary>
		public frmBladeMain()
		{
			this.Cursor = Cursors.WaitCursor;
			//Initialisations of the component. 
			InitializeComponent();
			Console.WriteLine(m_sCurrentDir );
			// The executable's own folder becomes the base for BLADE.XML, the language files, the
			// product folders and ConfigurationFiles. The process current directory is used only
			// when no command line is available.
			String[] arrCmdLine = Environment.GetCommandLineArgs();
			if(arrCmdLine != null && arrCmdLine.Length > 0)
			{
				m_sCurrentDir = Path.GetFullPath(Path.GetDirectoryName(arrCmdLine[0]));
			}
			else 
			{
				m_sCurrentDir = Environment.CurrentDirectory;
			}

			// Default initializaions.
			m_currentProductIndex = -1;

			// The product model and the event processor both get a back-reference to this form,
			// which they may call into.
			m_clProduct = new BladeProduct();
			m_clProduct.SetParent(this);

			m_ProcessEvent = new ProcessFormEvents(this);

			//Create FTP file handler.
			m_FTPFileHandler = new FTPFileHandler();
			m_FTPFileHandler.SetParent(this);

			// A due time of Infinite with a period of 0 creates the timer disarmed and one-shot.
			// StartWgtTimer later sets only the due time.
			TimerCallback TimerDelegate = new TimerCallback(WgtTimerOnTick);
			//Create a timer and Timeout the transmission if no response from terminal 
			m_WgtTimer = new System.Threading.Timer(TimerDelegate,null ,Timeout.Infinite ,0);


		}
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmBladeMain));
			this.m_mmBlade = new System.Windows.Forms.MainMenu();
			this.m_imgToolbar = new System.Windows.Forms.ImageList(this.components);
			// 
			// m_imgToolbar
			// 
			this.m_imgToolbar.ImageSize = new System.Drawing.Size(32, 32);
			this.m_imgToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imgToolbar.ImageStream")));
			this.m_imgToolbar.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// frmBladeMain
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.m_mmBlade;
			this.MinimumSize = new System.Drawing.Size(800, 620);
			this.Name = "frmBladeMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "InSite";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.evtfrmBladeMainOnClosing);
			this.Load += new System.EventHandler(this.evtfrmBladeMainOnLoad);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.evtfrmBladeMainOnLayout);
			this.Activated += new System.EventHandler(this.evtfrmBladeMainOnActivated);
			this.Paint += new PaintEventHandler(this.frmBladeMain_OnPaint);
			}
		#endregion

		/// <summary>
		/// Windows Forms and the hosted ActiveX report control need a single-threaded apartment on
		/// the UI thread.
		/// </summary>
		[STAThread]
		static void Main()
		{
			try
			{
				try
				{
					// The culture is forced to en-US for the whole run. If that culture cannot be
					// created, the user is told and the program exits before any window appears.
					System.Globalization.CultureInfo ci;
					ci = new System.Globalization.CultureInfo("en-US");
					Application.CurrentCulture = ci;
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message);
					MessageBox.Show("Please Install .NET Framework English version. InSite Configuration Tool quits now." , "IND130 Toolbox");
					return;
				}
				// A named mutex, requested with initial ownership, allows only one running copy.
				// wasCreated is false when another process already created it, and that copy then
				// exits.
				bool AllowOnlyOneInstance = true;
				bool wasCreated;
				Mutex m = new Mutex(AllowOnlyOneInstance,"BladeMutex",out wasCreated);
				if ( AllowOnlyOneInstance && !wasCreated )
				{
					MessageBox.Show("Another instance of "+AppGlobals.APPTITLE+" is already running.",AppGlobals.APPTITLE,MessageBoxButtons.OK,MessageBoxIcon.Stop);
					return;
				}

				// Shows the splash screen and keeps it up for at least two seconds. The main form
				// closes it when it is activated.
				Cursor.Current = Cursors.WaitCursor;
				SplashScreen.ShowSplashScreen("1.04", null);
				Application.DoEvents();
				Thread.Sleep(2000);
				Cursor.Current = Cursors.Default;

				// Argument 0 is the executable, so argument 1 is taken as a file to open at
				// startup.
				String[] strCmdLineArgs = Environment.GetCommandLineArgs();
				if(strCmdLineArgs != null && strCmdLineArgs.Length > 1)
				{
					initialFileName = strCmdLineArgs[1];
				}

				Application.Run(new frmBladeMain());

				// Runs only after the message loop ends, releasing the single-instance mutex for
				// the next start.
				m.ReleaseMutex();
			}
			catch(Exception ex)
			{
				Console.WriteLine("frmBladeMain Main() " + ex.Message);
			}
		}
		/// <summary>
		/// This event is invoked before form is closed.
		/// </summary>
		/// <param name="sender">Form reference invoking the event.</param>
		/// <param name="e">Cnacel Event Args.</param>
		private void evtfrmBladeMainOnClosing(Object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A prompt appears only when data changed while offline. Cancel keeps the window open;
			// Yes saves, and if the save fails or is cancelled the window also stays open; No
			// closes without saving. The comm settings are then persisted, the port closed and the
			// session stored. Exceptions are only logged, so the close still proceeds.
			try
			{
				// first check if any changes were happend on the screen. If so prompt user to save.
				bool bReturn = true;
				if(m_clProduct.IsDataModified() && !m_clProduct.TerminalConnected )
				{
					DialogResult result = MessageBox.Show(GetMessageString(1931), AppGlobals.APPTITLE, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if(result == DialogResult.Cancel)
					{
						e.Cancel = true;
						return;
					}
					else if(result == DialogResult.Yes)
					{
						bReturn = SaveFile();
						if(bReturn == false)
						{
							e.Cancel = true;
							return;
						}
					}
				}
				// Save the  baud rate informations
				m_clProduct.SetCommunicationDetails();

				//Close the ComPort.(don't care for the return value, since we are quiting the settings may be different from what we have now)
				m_clCommCtrl.ClosePort();
				// Runs last so that the product, language, mode and file it records are those in
				// effect at close.
				StoreLastSession();
			}
			catch(Exception ex)
			{
				Console.WriteLine("frmBladeMain - evtfrmBladeMainOnClosing " + ex.Message);
			}
		}

		/// <summary>
		/// BLADE.XML is read again from disk instead of reusing memory, so only the four
		/// ConfigLastSession fields set here change. If decryption fails, nothing is written.
		/// </summary>
		private void StoreLastSession()
		{
			try
			{
				string sXMLPath = string.Format("{0}\\BLADE.XML", GetCurrentDirectory);

				// Clearing first keeps rows loaded earlier from doubling up when the file is read
				// into the same DataSet.
				m_dsBladeXML.Clear();
				bool bOK = FormUtils.DecryptFile(m_dsBladeXML,sXMLPath);
				if(!bOK)
					return;

				m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["LastProduct"] = m_clProduct.CurrentProduct;
				m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["LastLanguage"] = m_iCurrentLanguage;
				m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["Mode"] = m_sCommMode;
				m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["FileName"] = m_clProduct.DataXMLFile;
				m_dsBladeXML.AcceptChanges();
				FormUtils.EncryptFile(m_dsBladeXML, sXMLPath);
			}
			catch(Exception e)
			{
				Console.WriteLine("frmBladeMain - evtfrmBladeMainOnClosing " + e.Message);
			}
		}
		/// <summary>
		/// This function event handler is invoked in the beginning when form is loaded.
		/// </summary>
		/// <param name="sender">Form reference invoking the event.</param>
		/// <param name="e">Event parameters.</param>

		private void evtfrmBladeMainOnLoad(Object sender, System.EventArgs e)
		{
			// The order of steps matters. The translator must exist before OpenBladeInfo loads
			// message files and before the Create methods ask for texts. The comm control must
			// exist before the product combo's first selection calls LoadCommSettingsFromProduct.
			// The tree panel must exist before the product panel, whose position and first
			// selection depend on it.
			this.Cursor = Cursors.WaitCursor;
			// Addition For Terminal Connect event Handling
			OnTerminalConnectEvent += new OnTerminalConnectEventHandler(frmBladeMain_OnTerminalConnectEvent);

			// Create Message translator instance and get the default (English) messages into memory.
			m_ctrlTranslator = new BladeMsgTranslator();
			m_clCommCtrl = new ucCommServer();
			m_clCommCtrl.Visible = false;

			m_clCommCtrl.IPPortNumberAlwaysDisabled = false;
			m_clCommCtrl.OnTerminalResponse += new ucCommServer.CommEventHandler(this.evtCommCtrlOnTerminalResponse);
			m_clCommCtrl.OnEthServerNotFound += new ucCommServer.EthServerNotFoundHandler(m_clCommCtrl_OnEthServerNotFound);
			
			// Only a .bcf argument, compared case-insensitively, has its product read from the
			// file header, so that OpenBladeInfo selects that product.
			if(initialFileName != "" && Path.GetExtension(initialFileName) != null && Path.GetExtension(initialFileName).ToLower().Equals(".bcf"))
			{
				// We have to know the product name for which the file was created and open that.  
				m_sOpenProduct = GetLoadedProduct(initialFileName);
			}

			//Open the blade info xml
			OpenBladeInfo();

			// CreateProductPanel selects the initial product, which runs AfterProductChange before
			// CreateUIPanel. That is why AfterProductChange tests m_ctrlForm for null. The info
			// and notes panels come after the UI panel because they copy its bounds.
			this.CreateMenu();
			this.CreateToolBar();
			this.CreateStatusBar();
			this.CreateTreePanel();
			this.CreateProductPanel();
			this.CreateUIPanel();
			this.CreateInfoPanel();
			this.CreateNotesPanel();
			this.InitFormItems();
			this.InitializeReports();
			this.Cursor = Cursors.Default;

			// The file is opened only after every control exists. Passing false makes
			// OpenExistingConfigurationFile run its own unload and save prompts and update the
			// title.
			if(initialFileName != "" && Path.GetExtension(initialFileName) != null && Path.GetExtension(initialFileName).ToLower().Equals(".bcf"))
			{
				this.OpenExistingConfigurationFile(initialFileName, false);
			}
		}
		
		/// <summary>
		/// Hidden overlay with exactly the UI panel's bounds. It holds a read-only text label and a
		/// Close button, and evtpbInfoOnClick shows it.
		/// </summary>
		private void CreateInfoPanel()
		{
			m_pnlInfo = new Panel();
			m_pnlInfo.Parent = this;
			m_pnlInfo.Font = this.Font;
			m_pnlInfo.Location = new Point(m_pnlUI.Left, m_pnlUI.Top);
			m_pnlInfo.Size = new Size(m_pnlUI.Width, m_pnlUI.Height);
			m_pnlInfo.BorderStyle = BorderStyle.FixedSingle;
			m_pnlInfo.BackColor = this.BackColor;
			m_pnlInfo.Visible = false;
			btnClose = new Button();
			btnClose.Parent = m_pnlInfo;
			btnClose.FlatStyle = FlatStyle.Popup;
			btnClose.Size = new Size(105,30);
			btnClose.Font = new Font(btnClose.Font,FontStyle.Bold);
			int nHorzSpace = 12;
			// Centres the button horizontally, 12 px above the bottom edge. For a 400×300 panel
			// the button lands at (147, 258).
			btnClose.Location = new Point((m_pnlInfo.Width - btnClose.Width)/2 ,m_pnlInfo.Height - btnClose.Height - nHorzSpace);
			btnClose.Text = "Close";
			btnClose.BackColor = Color.FromArgb(50,60,141);
			btnClose.ForeColor = Color.White;			
			btnClose.Click += new EventHandler(this.btnCloseOnClick);
			m_lbInfo = new Label();
			m_lbInfo.Parent = m_pnlInfo;
			m_lbInfo.BorderStyle = BorderStyle.FixedSingle;
			m_lbInfo.BackColor = m_pnlInfo.BackColor;
			m_lbInfo.ForeColor = m_pnlInfo.ForeColor;
			// The label fills the space above the button. For a 400×300 panel it is 396×246, since
			// 300 − 30 − 24 = 246. OnSizeChanged repeats these formulas.
			m_lbInfo.Size = new Size(m_pnlInfo.Width -4, m_pnlInfo.Height - btnClose.Height - 2*nHorzSpace);
			m_lbInfo.Location = new Point(1, 1);
			m_lbInfo.Font = new Font("Courier New", 10 , FontStyle.Regular);
			this.Controls.Add(m_pnlInfo);
		}

		/// <summary>
		/// Second overlay on the UI panel, laid out like the info panel but holding an editable
		/// multi-line text box. btnNotesClose_Click copies the text back into the product's notes.
		/// </summary>
		private void CreateNotesPanel()
		{
			m_pnlNotes = new Panel();
			m_pnlNotes.Parent = this;
			m_pnlNotes.Font = this.Font;
			m_pnlNotes.Location = new Point(this.m_pnlUI.Left, this.m_pnlUI.Top);
			m_pnlNotes.Size = new Size(this.m_pnlUI.Width, this.m_pnlUI.Height);
			m_pnlNotes.BorderStyle = BorderStyle.FixedSingle;
			m_pnlNotes.BackColor = this.BackColor;
			m_pnlNotes.Visible = false;
			btnNotesClose = new Button();
			btnNotesClose.Parent = m_pnlNotes;
			btnNotesClose.FlatStyle = FlatStyle.Popup;
			btnNotesClose.Size = new Size(105,30);
			int nHorzSpace = 12;
			btnNotesClose.Font = new Font(btnNotesClose.Font,FontStyle.Bold);
			btnNotesClose.Location = new Point((m_pnlNotes.Width - btnNotesClose.Width)/2 ,m_pnlNotes.Height - btnNotesClose.Height - nHorzSpace);
			btnNotesClose.Text = "Close";
			btnNotesClose.BackColor = Color.FromArgb(50,60,141);
			btnNotesClose.ForeColor = Color.White;
			btnNotesClose.Click += new EventHandler(this.btnNotesClose_Click);
			m_txtNotes = new TextBox();
			m_txtNotes.Parent = m_pnlNotes;
			m_txtNotes.Font = new Font("Arial", 10 , FontStyle.Regular);
			m_txtNotes.Multiline= true;
			m_txtNotes.ReadOnly= false;
			m_txtNotes.BorderStyle = BorderStyle.FixedSingle;
			m_txtNotes.BackColor = m_txtNotes.Parent.BackColor;
			m_txtNotes.ForeColor = m_txtNotes.Parent.ForeColor;
			// Same sizing as the info label: the panel width minus 4, and the height minus the
			// button and two 12 px gaps.
			m_txtNotes.Size = new Size(m_pnlNotes.Width - 4, m_pnlNotes.Height - btnNotesClose.Height - 2 * nHorzSpace);
			m_txtNotes.Location = new Point(1, 1);
			m_txtNotes.ScrollBars = ScrollBars.None;
			m_txtNotes.Text = "Comments";

			this.Controls.Add(m_pnlNotes);
		}
		
		/// <summary>
		/// Runs on every activation. The first one follows the Activate call in the layout handler
		/// and removes the splash screen.
		/// </summary>
		private void evtfrmBladeMainOnActivated(Object sender, System.EventArgs e)
		{
			// Close Splash screen.
			SplashScreen.CloseForm();
		}

		// Only overridden to handle Escape key of the runmode form.
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape key cancels the screen.
			if ( keyData == Keys.Escape )
			{
				// The key is still passed to the base handler afterwards, so the usual dialog-key
				// processing also happens.
				m_ctrlForm.ProcessEscapeKey();
			}
			return base.ProcessDialogKey (keyData);
		}

		// This function initializes the items on the Blade.
		private  void InitFormItems()
		{
			// Puts the window in its offline state: the title reflects the default or opened file,
			// the access fields are hidden and cleared, and the labels are translated.
			UpdateTitle();
			DisplayAccessInfo(false);
			RefreshMainUI();
		}
		/// <summary>
		/// Executable folder fixed in the constructor. Every file path in this form is built from
		/// it.
		/// </summary>
		public string GetCurrentDirectory
		{
			get{return m_sCurrentDir;}
		}

		// Sets the status bar components on the Blade.
		private void CreateStatusBar()
		{
			// Panel widths are fractions of the form width: for 800 px they are 120 (connect), 400
			// (message, which also springs), 160, 60 and 60. The TX and RX timers are created here
			// with a 100 ms first tick and no period, so each fires once. Their callbacks disarm
			// them and check IsHandleCreated, since that first tick can come before the window
			// exists.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmBladeMain));

			m_ctrlStatusBar = new BladeStatusBar();
			m_sbpConnect = new StatusBarPanel();
			m_sbpMessage = new StatusBarPanel();
			m_sbpMisc1 = new StatusBarPanel();
			m_sbpMisc2 = new StatusBarPanel();
			m_sbpMisc3 = new StatusBarPanel();

			// Icons are loaded from resources embedded next to this type. Both panels start with
			// their "off" icon.
			m_inRXOn = new System.Drawing.Icon(this.GetType(),"TransmitOn.ico");
			m_inRXOff = new System.Drawing.Icon(this.GetType(),"TransmitOff.ico");
			m_inTXOn = new System.Drawing.Icon(this.GetType(),"TransmitOn.ico");
			m_inTXOff = new System.Drawing.Icon(this.GetType(),"TransmitOff.ico");

			m_sbpMisc2.Icon = m_inTXOff;
			m_sbpMisc3.Icon  = m_inRXOff;

			((System.ComponentModel.ISupportInitialize)(m_sbpConnect)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(m_sbpMessage)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(m_sbpMisc1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(m_sbpMisc2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(m_sbpMisc3)).BeginInit();

			// 
			// m_ctrlStatusBar
			// 
			m_ctrlStatusBar.Parent = this;
			m_ctrlStatusBar.Name = "sbBladeMain";
			m_ctrlStatusBar.Font=new Font("Arial", 10 ,FontStyle.Regular);
			m_ctrlStatusBar.Panels.AddRange(new StatusBarPanel[] { m_sbpConnect, m_sbpMessage, m_sbpMisc1,m_sbpMisc2,m_sbpMisc3});
			m_ctrlStatusBar.RightToLeft = RightToLeft.No;
			m_ctrlStatusBar.ShowPanels = true;
			m_ctrlStatusBar.Size = new Size(this.Width, 25);
			m_ctrlStatusBar.SizingGrip = false;
			// 
			// m_sbpConnect
			//

			m_sbpConnect.BorderStyle = StatusBarPanelBorderStyle.None;
			m_sbpConnect.Alignment = HorizontalAlignment.Left;
			m_sbpConnect.Style    = StatusBarPanelStyle.OwnerDraw;
			m_sbpConnect.Text = GetMessageString(MSG_FILE_STATUS);
			m_sbpConnect.Width = (int)(this.Width*0.15);
			// 
			// m_sbpMessage
			// 
			m_sbpMessage.BorderStyle = StatusBarPanelBorderStyle.None;
			m_sbpMessage.Style    = StatusBarPanelStyle.OwnerDraw;
			m_sbpMessage.Text = GetMessageString(33);
			m_sbpMessage.AutoSize = StatusBarPanelAutoSize.Spring;
			m_sbpMessage.Width = (int)(this.Width*0.5);
			// 
			// m_sbpMisc1
			// 
			m_sbpMisc1.BorderStyle = StatusBarPanelBorderStyle.None;
			m_sbpMisc1.Alignment = HorizontalAlignment.Center;
			m_sbpMisc1.Text = "";
			m_sbpMisc1.Width = (int)(this.Width*0.2);

			m_sbpMisc2.BorderStyle = StatusBarPanelBorderStyle.None;
			m_sbpMisc2.Alignment = HorizontalAlignment.Left;
			m_sbpMisc2.Text = "TX";
			m_sbpMisc2.Width = (int)(this.Width*0.075);

			m_sbpMisc3.BorderStyle = StatusBarPanelBorderStyle.None;
			m_sbpMisc3.Alignment = HorizontalAlignment.Left;
			m_sbpMisc3.Text = "RX";
			m_sbpMisc3.Width = (int)(this.Width*0.075);
			
			// Create a delegate that invokes methods for the timer.
			TimerCallback TxTimerDelegate = new TimerCallback(TxCheckStatus);
		
			// Create a timer that fires once after 100 ms.
			m_TxTimer = new System.Threading.Timer(TxTimerDelegate, null, 100, 0);

			// Create a delegate that invokes methods for the timer.
			TimerCallback RxTimerDelegate = new TimerCallback(RxCheckStatus);
		
			// Create a timer that fires once after 100 ms.
			m_RxTimer = new System.Threading.Timer(RxTimerDelegate, null, 100, 0);
		}
		
		// Get the respective message from the message translator.
		public string GetMessageString(int iMessID)
		{
			// Valid only after the Load handler has created m_ctrlTranslator. Every menu, tool tip
			// and label text is read through here.
			return m_ctrlTranslator.GetMessage(iMessID);
		}


		//Creates the UI panel of the Blade.
		private void CreateUIPanel()
		{
			// Panel that hosts BladeForm's dynamic forms. Every BladeForm callback is connected
			// here to a handler of this window, so BladeForm reaches the product, the event
			// processor and the terminal only through them.
			m_pnlUI = new Panel();

			m_pnlUI.Parent = this;
			m_pnlUI.Font = new Font(this.Font.FontFamily, 10, this.Font.Style, this.Font.Unit, this.Font.GdiCharSet, this.Font.GdiVerticalFont);
			
			// Placed 10 px below the product panel.
			m_pnlUI.Location = new Point(m_pnlProduct.Left, m_pnlProduct.Top + m_pnlProduct.Height + 10);
			// The height leaves the bottom edge level with the tree panel. A 480 px tree and a 55
			// px product panel give 415 px.
			m_pnlUI.Size = new Size(this.Width - m_pnlTree.Width - 35, m_pnlTree.Height - m_pnlProduct.Height - 10);
			m_pnlUI.BorderStyle = BorderStyle.FixedSingle;
			m_pnlUI.SizeChanged += new EventHandler(this.m_pnlUI_SizeChanged);
			m_pnlUI.BackColor  = Color.White;
			m_pnlUI.ForeColor = Color.FromArgb(0,0,102);

			//Get the path
			string sPath = m_clProduct.ProductPath;
			string sIconPath = m_clProduct.ProductIconPath;

			// BladeForm loads form definitions and icons from the product's folders, and
			// AfterProductChange changes them when another product is chosen.
			m_ctrlForm = new BladeForm(m_pnlUI, sPath, sIconPath);
			m_ctrlForm.GetNodeName += new BladeForm.GetNodeNameHandler(this.evt_GetNodeName);
			m_ctrlForm.OnFormsEvent += new BladeForm.FormEventsHandler(this.m_ctrlForm_OnFormsEvent);
			m_ctrlForm.OnButtonEvent += new BladeForm.ButtonEventsHandler(this.m_ctrlForm_OnButtonEvent);
			m_ctrlForm.GetControlRefresh += new BladeForm.ControlRefreshHandler(this.evt_GetControlRefresh);
			m_ctrlForm.OnControlsEvent += new BladeForm.ControlEventsHandler(this.m_ctrlForm_OnControlsEvent);
			m_ctrlForm.GetAllValues += new BladeForm.GetAllValuesHandler(this.evt_ctrlForm_GetAllValues);
			m_ctrlForm.GetValue += new BladeForm.GetValueHandler(this.evt_ctrlForm_GetValue);
			m_ctrlForm.GetDisplayValue += new BladeForm.GetDisplayValueHandler(this.m_ctrlForm_GetDisplayValue);
			m_ctrlForm.OnLocalEvent += new BladeForm.LocalEventsHandler(this.m_ctrlForm_OnLocalEvent);
			m_ctrlForm.GetRangeValue += new BladeForm.GetRangeValueHandler(this.m_ctrlForm_GetRangeValue);
			m_ctrlForm.GetEnumRangeValue +=new BladeForm.GetRangeValueHandler(this.m_ctrlForm_GetEnumRangeValue);
			m_ctrlForm.DisplayMessage += new BladeForm.DisplayMessageHandler(this.UI_DisplayMessage);
			m_ctrlForm.ControlValidating += new BladeForm.ValidateEvent(this.m_ctrlForm_ValidateControl);
			m_ctrlForm.DisplayStatusMessage += new BladeForm.DisplayStatusMessageHandler(this.m_ctrlForm_DisplayStatusMessage);
			m_ctrlForm.SendDataToDeviceWithoutFrame += new BladeForm.SendDataToDeviceHandlerWithoutFrame(this.m_ctrlForm_SendDataToDeviceWithoutFrame);
			m_ctrlForm.CheckVariableCondition +=new BladeForm.CheckVariableConditionHandler(this.m_ctrlForm_CheckVariableCondition);
			m_ctrlForm.UpdateTable += new BladeForm.UpdateTableHandler(this.m_ctrlForm_UpdateTable);
			m_ctrlForm.OnPacLoadCompleted += new BladeForm.PacLoadedHandler(this.m_ctrlForm_OnPacLoadCompleted);
			m_ctrlForm.OnUnloadForm += new BladeForm.UnloadFormHandler(this.m_ctrlForm_OnUnloadForm);
			m_ctrlForm.OnCommTimeOutEvent += new BladeForm.CommTimeOutEvent(this.m_ctrlForm_OnCommTimeOutEvent);
			//sets the control's tabindex

			m_pnlUI.TabIndex = 2;
			this.Controls.Add(m_pnlUI);
		}

		// Invoked by form controls when any of the form events happen.
		// Note : Program designer to see this new event is caught in this event method.
		private void m_ctrlForm_OnFormsEvent(FormEventArgs FormEvent)
		{
			// Null events are dropped; the rest go to ProcessFormEvents.
			if(FormEvent == null)
				return;

			this.m_ProcessEvent.ProcessEvents(FormEvent);
		}

		// Invoked by form controls when any of the form controls invokes an event
		// Note : Program designer to see this new event is caught in this event method.
		private void m_ctrlForm_OnControlsEvent(ControlEventArgs ControlEvent)
		{
			// Null events are dropped, as for form events.
			if(ControlEvent == null)
				return;

			this.m_ProcessEvent.ProcessControlEvents(ControlEvent);
		}

		// Method invoked by Form to get all the possible range values of any shared variable.
		private string evt_ctrlForm_GetAllValues(string sSharedVar)
		{
			// Forwards through GetAllValues, which asks the product for the display texts of every
			// allowed value.
			return GetAllValues(sSharedVar);
		}

		// Method invoked by Form to get an stored shared variable property value..
		private string evt_ctrlForm_GetValue(string sSharedVar)
		{
			// Goes through GetValue, which lets the loaded form decide whether display text or ID
			// is returned.
			return GetValue(sSharedVar);
		}
		private string m_ctrlForm_GetDisplayValue(string sSharedVar, bool bDisplayVal)
		{
			// Unlike GetValue, the caller chooses between display text and ID.
			return this.m_clProduct.GetCurrentValue(sSharedVar, bDisplayVal);
		}

		// Invoked by form components when any of the button is pressed.
		private void m_ctrlForm_OnButtonEvent(ButtonEventArgs btnEvent)
		{
			// Button events go to the processor as they are, with no null check.
			this.m_ProcessEvent.ProcessButtonEventArgs(btnEvent);
		}
	
		// Called by the Tree to know the refresh property of the selected Node.
		// Note :  Blade Configuration tool - programmers need not alter or add anything here.
		// 
		private RefreshType evt_GetControlRefresh(string sRefConditions, string sRefActions)
		{
			// Evaluates at repetition 0, so any "{...}" placeholder in a variable name becomes
			// zeros. If GetRefresh fails to parse, the result is REFRESH_NONE, whatever state was
			// reached.
			RefreshType eNodeRefresh = RefreshType.REFRESH_NONE; 

			if(GetRefresh(ref eNodeRefresh, sRefConditions, sRefActions, 0) == false)
				return RefreshType.REFRESH_NONE;
				
			return eNodeRefresh;
		}
		/// <summary>
		/// Reads BLADE.XML and sets up the session. It chooses the current product, language, comm
		/// mode and data file, registers every product row, copies the chosen product's paths and
		/// files into m_clProduct, and loads the English and selected message files.
		/// </summary>
		private void OpenBladeInfo()
		{
			string sXMLPath = string.Format("{0}\\BLADE.XML", GetCurrentDirectory);
			m_dsBladeXML = new DataSet("BladeXML");
			FileStream fs;
			try
			{
				// The stream is opened only to check that the file exists and can be read. On
				// failure a message is shown and the method returns, leaving the DataSet empty.
				fs = new FileStream(sXMLPath, FileMode.Open, FileAccess.Read);
			}
			catch(Exception e)
			{
				if(e is FileNotFoundException)
				{
					string sMessage = string.Format("Specified file '{0}' is not available in the specified path. Please verify the path.", sXMLPath);
					MessageBox.Show(this, sMessage, AppGlobals.APPTITLE,MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				else
				{
					MessageBox.Show(this, e.Message, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
				return;
			}

			fs.Close();
			// The real read goes through FormUtils.DecryptFile, which fills the DataSet from the
			// encrypted file.
			FormUtils.DecryptFile(m_dsBladeXML,sXMLPath);

			//Read the last product that was calibrated and set the loggged user
			if(m_sOpenProduct.Trim().Length <= 0)
				m_clProduct.CurrentProduct = m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["LastProduct"].ToString();
			else
				m_clProduct.CurrentProduct = m_sOpenProduct;

			// LastLanguage is an integer index and must be a valid row of the Language table and a
			// valid language menu position (0–4).
			m_iCurrentLanguage = Convert.ToInt32(m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["LastLanguage"]);
			m_sCommMode = m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["Mode"].ToString();
			m_clProduct.DataXMLFile = m_dsBladeXML.Tables["ConfigLastSession"].Rows[0]["FileName"].ToString();

			//Create products available
			DataTable product = m_dsBladeXML.Tables["Product"];
			// Each row is registered with the product by its index. Only the row whose label
			// equals the current product fills the product's path and file properties.
			m_clProduct.ProductCount = product.Rows.Count;
			for(int i=0; i<product.Rows.Count; i++)
			{
				string sLabel = product.Rows[i]["Label"].ToString();
				string sVersion = product.Rows[i]["Version"].ToString();
				string sInstallDate = product.Rows[i]["InstallDate"].ToString();
				m_clProduct.AddProducts(i, sLabel, sVersion, sInstallDate);
				//If the current product is equal to the one that has been selected then assign them to product properties.
				if(sLabel == m_clProduct.CurrentProduct)
				{
					// Product folders are relative to the executable folder.
					m_clProduct.ProductPath = GetCurrentDirectory + "\\" + product.Rows[i]["Path"].ToString();
					m_clProduct.ProductIconPath = GetCurrentDirectory + "\\" + product.Rows[i]["IconPath"].ToString();
					m_clProduct.ProductFile = product.Rows[i]["PdtFile"].ToString();
					m_clProduct.TreeFile = product.Rows[i]["TreeFile"].ToString();
					m_clProduct.ProductDataFile = product.Rows[i]["SchemaFile"].ToString();
					m_clProduct.ProductVersion = product.Rows[i]["Version"].ToString();
					m_clProduct.ProductDLL = product.Rows[i]["DllFile"].ToString();
					m_clProduct.ResetFile = product.Rows[i]["ResetFile"].ToString();
					m_clProduct.ReadWriteAllFile = product.Rows[i]["ReadWriteAll"].ToString();
					m_clProduct.DownloadAvailable = Convert.ToBoolean(product.Rows[i]["DownloadAvailable"]);
					m_clProduct.DownloadIcon = product.Rows[i]["DownloadIcon"].ToString();
					m_clProduct.DownloadApp = product.Rows[i]["DownloadApp"].ToString();
				}
			}
			// On the startup path this runs before CreateMenu and CreateToolBar, so both
			// references are still null and nothing changes. AfterProductChange sets the
			// visibility once they exist.
			if(m_clProduct.DownloadAvailable)
			{
				if(m_miToolsFlash != null)
					m_miToolsFlash.Visible = true;
				if(m_tbbFlashMagic != null)
					m_tbbFlashMagic.Visible = true;
			}
			else
			{
				if(m_miToolsFlash != null)
					m_miToolsFlash.Visible = false;
				if(m_tbbFlashMagic != null)
					m_tbbFlashMagic.Visible = false;
			}

			//Read the language
			DataTable lang = m_dsBladeXML.Tables["Language"];
			Console.WriteLine("Loading English....");
			// The English file is always loaded as well as the chosen language.
			m_ctrlTranslator.SetEnglishMessageFile(1 , m_sCurrentDir+"\\English.xml");
			Console.WriteLine("Loading Other Languages....");
			// The file name comes from the Language row at the current language index.
			m_ctrlTranslator.SetMessageFile(m_iCurrentLanguage, GetCurrentDirectory + "\\" + lang.Rows[m_iCurrentLanguage]["File"].ToString());
		}

		private void CreateProductPanel()
		{
			// Top strip to the right of the tree. It holds the product and PAC combos, the access
			// display and the notes/info picture buttons, laid out as percentages of its client
			// area. m_pnlProduct_SizeChanged repeats the layout.
			m_pnlProduct = new Panel();
			m_pnlProduct.Parent = this;
			m_pnlProduct.Location = new Point(m_pnlTree.Width + 20, m_pnlTree.Top);
			m_pnlProduct.Size = new Size(this.Width - m_pnlTree.Width - 35, 55);
			m_pnlProduct.BorderStyle = BorderStyle.FixedSingle;
			m_pnlProduct.BackColor  = Color.White;
			m_pnlProduct.Paint +=new PaintEventHandler(this.m_pnlProduct_OnPaint);
			m_pnlProduct.SizeChanged+=new EventHandler(m_pnlProduct_SizeChanged);

			lblProduct = new Label();
			// With a client height of 53 px, 4% gives a top of 2 px (integer division), 40% gives
			// a height of 21 px, and 53% gives the second row at 28 px. TOOLBAR_HEIGHT (40) is
			// used here as that percentage.
			lblProduct.Location = new Point(1, m_pnlProduct.ClientRectangle.Height * 4/100);
			lblProduct.Size = new Size(m_pnlProduct.ClientRectangle.Width * 20/100, m_pnlProduct.ClientRectangle.Height * TOOLBAR_HEIGHT/100);
			lblProduct.Text = GetMessageString(146) + " :"; 
			lblProduct.TextAlign = ContentAlignment.MiddleRight;
			lblProduct.TabIndex = 1;
			lblProduct.TabStop = false;
			lblProduct.BackColor = Color.Transparent;
			lblProduct.Font = new Font(m_pnlProduct.Font.FontFamily,m_pnlProduct.Font.Size,FontStyle.Bold);
			m_pnlProduct.Controls.Add(lblProduct);


			m_cbProduct = new BladeFlatComboBox();
			m_cbProduct.Location = new Point(m_pnlProduct.ClientRectangle.Width* 22/100,m_pnlProduct.ClientRectangle.Height * 4/100);
			// The product combo starts at 22% of the width and is 40% wide: for a 500 px client
			// that is x = 110 and a width of 200.
			m_cbProduct.Size = new Size(m_pnlProduct.ClientRectangle.Width * TOOLBAR_HEIGHT/100,m_pnlProduct.ClientRectangle.Height * TOOLBAR_HEIGHT/100);
			m_cbProduct.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cbProduct.TabIndex = 0;
			m_pnlProduct.Controls.Add(m_cbProduct);

			Bitmap bm = new Bitmap(this.GetType(), "FILE.bmp");  
			// Red pixels of the file bitmap become transparent.
			bm.MakeTransparent(Color.Red);
			pbFile = new PictureBox();
			pbFile.BorderStyle = BorderStyle.None;  
			pbFile.Image = bm;
			pbFile.Size = new Size(25, 25);
			// The file button sits 7 px from the right edge, and the info button one 32 px slot
			// further left.
			pbFile.Location = new Point(m_pnlProduct.Width - (pbFile.Width+7), m_pnlProduct.ClientRectangle.Height * 4/100);
			pbFile.SizeMode = PictureBoxSizeMode.StretchImage;
			pbFile.Click += new EventHandler(this.evtpbFileOnClick);
			pbFile.TabIndex = 1;
			pbFile.TabStop = false;
			pbFile.BackColor = Color.Transparent;
			m_pnlProduct.Controls.Add(this.pbFile);

			Bitmap bmInfo = new Bitmap(this.GetType(), "INFO.BMP");  
			// The info bitmap uses its own pixel at (1,1) as the transparent colour.
			bmInfo.MakeTransparent(bmInfo.GetPixel(1,1)); 
			pbInfo = new PictureBox();
			pbInfo.BorderStyle = BorderStyle.None;  
			pbInfo.Image = bmInfo;
			pbInfo.Size = new Size(25, 25);
			pbInfo.Location = new Point(m_pnlProduct.Width - (2*(pbFile.Width+7)), m_pnlProduct.ClientRectangle.Height * 4/100);
			pbInfo.SizeMode = PictureBoxSizeMode.StretchImage;
			pbInfo.Click += new EventHandler(this.evtpbInfoOnClick);
			pbInfo.TabIndex = 1;
			pbInfo.TabStop = false;
			pbInfo.BackColor = Color.Transparent;
			m_pnlProduct.Controls.Add(this.pbInfo);

			m_toolTip = new ToolTip(components);
			m_toolTip.SetToolTip(this.pbInfo , GetMessageString(147));
			m_toolTip.SetToolTip(this.pbFile , GetMessageString(148));

			m_pnlProduct.TabIndex = 1;
			this.Controls.Add(m_pnlProduct);

			lblUser = new Label();
			lblUser.Size = new Size(m_pnlProduct.ClientRectangle.Width*20/100,m_pnlProduct.ClientRectangle.Height*TOOLBAR_HEIGHT/100);
			lblUser.Text = GetMessageString(1856)+ " :"; 
			lblUser.Location = new Point(1, m_pnlProduct.ClientRectangle.Height * 53/100);
			lblUser.TabIndex = 1;
			lblUser.TabStop = false;
			lblUser.TextAlign = ContentAlignment.MiddleRight;
			lblUser.BackColor = Color.Transparent;
			lblUser.Font = new Font(m_pnlProduct.Font.FontFamily,m_pnlProduct.Font.Size,FontStyle.Bold);
			m_pnlProduct.Controls.Add(lblUser);

			m_cbPac = new BladeFlatComboBox();
			// The PAC combo's items come later from UpdatePacInfo. Choosing one triggers
			// m_cbPac_SelectedIndexChanged.
			m_cbPac.Text = m_clProduct.LoginUserName;
			m_cbPac.Size = new Size(m_pnlProduct.ClientRectangle.Width*27/100,m_pnlProduct.ClientRectangle.Height*TOOLBAR_HEIGHT/100);
			m_cbPac.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cbPac.Location = new Point(m_pnlProduct.ClientRectangle.Width* 22/100,m_pnlProduct.ClientRectangle.Height * 53/100);
			m_cbPac.SelectedIndexChanged += new EventHandler(this.m_cbPac_SelectedIndexChanged);
			m_pnlProduct.Controls.Add(m_cbPac);

			m_lblAccess = new Label();
			m_lblAccess.Text = GetMessageString(1146) + " :"; 
			m_lblAccess.Location = new Point(m_pnlProduct.ClientRectangle.Width * 50/100, m_pnlProduct.ClientRectangle.Height * 55/100);
			m_lblAccess.Size = new Size(m_pnlProduct.ClientRectangle.Width*15/100,m_pnlProduct.ClientRectangle.Height*TOOLBAR_HEIGHT/100);
			m_lblAccess.TabIndex = 1;
			m_lblAccess.TabStop = false;
			m_lblAccess.BackColor = Color.Transparent;
			m_lblAccess.TextAlign = ContentAlignment.MiddleRight;
			m_lblAccess.Font = new Font(m_pnlProduct.Font.FontFamily,m_pnlProduct.Font.Size,FontStyle.Bold);
			m_pnlProduct.Controls.Add(m_lblAccess);
			
			m_txtAccess = new TextBox();
			m_txtAccess.Text = m_clProduct.AccessLevel;
			m_txtAccess.Size = new Size(m_pnlProduct.ClientRectangle.Width*30/100,m_pnlProduct.ClientRectangle.Height*TOOLBAR_HEIGHT/100);
			m_txtAccess.Location = new Point(m_pnlProduct.ClientRectangle.Width * 66/100, m_pnlProduct.ClientRectangle.Height * 55/100);
			m_txtAccess.Font = new Font(m_pnlProduct.Font.FontFamily, m_pnlProduct.Font.Size, FontStyle.Bold);
			m_txtAccess.BorderStyle = BorderStyle.FixedSingle;
			m_txtAccess.ReadOnly = true;
			m_pnlProduct.Controls.Add(m_txtAccess);

			// The handler is attached before an index is chosen, so selecting the item that
			// matches the current product runs the first product load. If no item matches, the
			// index stays -1 and nothing loads.
			if(m_clProduct != null && m_clProduct.AvailableProducts != null)
			{
				m_cbProduct.Items.AddRange(m_clProduct.AvailableProducts);
				m_cbProduct.SelectedIndexChanged +=new EventHandler(OnProductSelectedIndexChanged);
				m_cbProduct.SelectedIndex = -1;
				for(int i=0; i<m_cbProduct.Items.Count; i++)
				{
					if(m_cbProduct.Items[i].ToString() == m_clProduct.CurrentProduct)
					{
						m_cbProduct.SelectedIndex = i;
						break;
					}
				}
			}
		}

		// Show or hide the extra access info (hide for online mode and show for Offline Mode).
		private void DisplayAccessInfo(bool bDisplay)
		{
			// Returns quietly when called before the product panel exists.
			if(m_lblAccess == null || m_txtAccess == null)
				return;

			m_lblAccess.Visible = bDisplay;
			m_txtAccess.Visible = bDisplay;
			// Hiding also clears the text, so the last user and level are not shown again.
			if(bDisplay == false)
				m_txtAccess.Text = "";
		}

		// Invoked when user clicks on the picture to view product notes.
		// Note : User can add comments in the data XML also..
		private void evtpbFileOnClick(object sender, System.EventArgs e)
		{
			// The notes and info overlays share the same area, so showing one hides the other.
			m_txtNotes.Text = m_clProduct.Notes;
			this.m_pnlNotes.Visible = true;
			this.m_pnlInfo.Visible = false;
			m_pnlNotes.BringToFront();
		}

		// Invoked when user clicks on the picture to view product information obtained from the terminal connected on offline mode.
		private void evtpbInfoOnClick(object sender, System.EventArgs e)
		{
			// Three outputs are possible. While connected it shows the product, device and
			// connection details. Offline with defaults it shows only the product and version.
			// Offline with an opened file it adds the file's path, dates, saved version, user and
			// checksum.
			string sLineFeed = "\r\n";
			this.m_pnlInfo.Visible = true;
			this.m_pnlNotes.Visible = false;
			m_pnlInfo.BringToFront();
			string sInformation = "";
			sInformation += "Product : " + m_clProduct.CurrentProduct + sLineFeed;
			if(m_clProduct.TerminalConnected == true)
			{
				sInformation += m_clProduct.DeviceInfo + sLineFeed;
				sInformation += m_clProduct.ConnectionInfo;
			}
			else
			{
				sInformation += "Version : " + m_clProduct.ProductVersion + sLineFeed + sLineFeed;
				if(m_bIsDefaultFile == false)
				{
					sInformation += "Data File     : " + m_sFileName + sLineFeed + sLineFeed;
					sInformation += "Created On    : " + m_clProduct.CreatedDate + sLineFeed;
					sInformation += "Modified On   : " + m_clProduct.ModifiedDate + sLineFeed;
					sInformation += "File Version  : " + m_clProduct.SavedFileVersion + sLineFeed;
					sInformation += "User          : " + m_clProduct.User + sLineFeed;
					sInformation += "File Checksum : " + m_clProduct.CheckSum + sLineFeed;
				}
			}
			m_lbInfo.Text = sInformation;

		}

		private void btnCloseOnClick(object sender, System.EventArgs e)
		{
			// Only hides the panel; nothing is stored.
			m_pnlInfo.Visible = false;
		}

		private void btnNotesClose_Click(object sender, System.EventArgs e)
		{
			// The only place where edited notes are written back to the product.
			m_pnlNotes.Visible = false;
			m_clProduct.Notes = m_txtNotes.Text;
		}

		// A new PAC has been selected so get the new data sets from all the selected data stores.
		private void m_cbPac_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignored while connected or when the index equals the stored PAC. So the index-0
			// selection made by UpdatePacInfo reloads only if the product's PAC differs.
			if(this.m_clProduct != null && this.m_clProduct.TerminalConnected == false && m_clProduct.PacSelected != m_cbPac.SelectedIndex)
			{
				m_clProduct.PacSelected = m_cbPac.SelectedIndex;
				this.AfterPacChange();
			}
		}

		public void AfterPacChange()
		{
			// Disconnects if needed, unloads the open form without asking, drops the cached
			// refresh data and rebuilds the tree from the product's tree file for the new PAC.
			if(m_clProduct.TerminalConnected == true)
				DisConnectFromTerminal(true);

			if(m_ctrlForm != null)
			{
				Console.WriteLine("AfterPacChange 6");
				m_ctrlForm.UnLoadForm(false);
			}
			// Cleared so the next refresh query reloads the refresh XML.
			if(m_dsRefreshTree != null)
			{
				Console.WriteLine("AfterPacChange 8");
				this.m_dsRefreshTree.Clear();
				Console.WriteLine("AfterPacChange 9");
				this.m_dsRefreshTree.Dispose();
				Console.WriteLine("AfterPacChange 10");
				this.m_dsRefreshTree = null;
			}
			Console.WriteLine("AfterPacChange 11");

			if(m_ctrlBladeTree.CreateTree(m_clProduct.ProductPath + "\\" + m_clProduct.TreeFile) == false || m_ctrlBladeTree.RefreshTree() == false)
			{
				Console.WriteLine("AfterPacChange 12");
				return;
			}			
		}

		// A new product has been selected so change all the relevant data.
		public void AfterProductChange()
		{
			// Runs on every product combo change, including the first selection at load. While
			// connected it disconnects with a quit; offline with unsaved edits it asks Yes/No
			// before saving. It then loads the new product's files, comm settings, defaults, tree
			// and PAC list, and resets the title to the default file.
			if(m_clProduct.TerminalConnected == true)
				DisConnectFromTerminal(true);
			else
			{
				if(m_clProduct.IsDataModified() == true)
				{
					DialogResult aDialogResult = MessageBox.Show("Do you want to save the changes?", AppGlobals.APPTITLE,MessageBoxButtons.YesNo,MessageBoxIcon.Question );
					if(aDialogResult == DialogResult.Yes)
						this.SaveFile();
				}
			}
			Console.WriteLine("OnProductSelectedIndexChanged 2");
			// Recorded here so that OnProductSelectedIndexChanged skips repeats of the same index.
			this.m_currentProductIndex = m_cbProduct.SelectedIndex;

			// Product fields are copied only when the combo label differs from the current
			// product. At startup they already match, because OpenBladeInfo filled them.
			if( m_cbProduct.Text != m_clProduct.CurrentProduct)
			{
				m_ctrlBladeTree.DestroyTree();
				Console.WriteLine("OnProductSelectedIndexChanged 3");

				DataTable product = m_dsBladeXML.Tables["Product"];
				for(int i=0; i<product.Rows.Count; i++)
				{
					string sLabel = product.Rows[i]["Label"].ToString();
					if(sLabel == m_cbProduct.Text)
					{
						m_clProduct.CurrentProduct = sLabel;
						m_clProduct.ProductPath = GetCurrentDirectory + "\\" + product.Rows[i]["Path"].ToString();
						m_clProduct.ProductIconPath = GetCurrentDirectory + "\\" + product.Rows[i]["IconPath"].ToString();
						m_clProduct.ProductFile = product.Rows[i]["PdtFile"].ToString();
						m_clProduct.TreeFile = product.Rows[i]["TreeFile"].ToString();
						m_clProduct.ProductDataFile = product.Rows[i]["SchemaFile"].ToString();
						m_clProduct.ProductVersion = product.Rows[i]["Version"].ToString();
						m_clProduct.ProductDLL = product.Rows[i]["DllFile"].ToString();
						m_clProduct.ResetFile = product.Rows[i]["ResetFile"].ToString();
						m_clProduct.ReadWriteAllFile = product.Rows[i]["ReadWriteAll"].ToString();
						m_clProduct.DownloadAvailable = Convert.ToBoolean(product.Rows[i]["DownloadAvailable"]);
						m_clProduct.DownloadIcon = product.Rows[i]["DownloadIcon"].ToString();
						m_clProduct.DownloadApp = product.Rows[i]["DownloadApp"].ToString();
						break;
					}
				}
				Console.WriteLine("OnProductSelectedIndexChanged 4");
			}
			Console.WriteLine("OnProductSelectedIndexChanged 5");
			// Shows or hides the flash download menu item and toolbar button according to the
			// product's DownloadAvailable value.
			if(m_clProduct.DownloadAvailable)
			{
				if(m_miToolsFlash != null)
					m_miToolsFlash.Visible = true;
				if(m_tbbFlashMagic != null)
					m_tbbFlashMagic.Visible = true;
			}
			else
			{
				if(m_miToolsFlash != null)
					m_miToolsFlash.Visible = false;
				if(m_tbbFlashMagic != null)
					m_tbbFlashMagic.Visible = false;
			}

			// Passing false unloads without prompting, since the user was already asked about
			// saving above. The form then reads from the new product's folders.
			if(m_ctrlForm != null)
			{
				Console.WriteLine("OnProductSelectedIndexChanged 6");
				m_ctrlForm.UnLoadForm(false);
				m_ctrlForm.ProductDirectory = m_clProduct.ProductPath;
				m_ctrlForm.IconDirectory = m_clProduct.ProductIconPath;
			}
			Console.WriteLine("OnProductSelectedIndexChanged 7");

			if(m_dsRefreshTree != null)
			{
				Console.WriteLine("OnProductSelectedIndexChanged 8");
				this.m_dsRefreshTree.Clear();
				Console.WriteLine("OnProductSelectedIndexChanged 9");
				this.m_dsRefreshTree.Dispose();
				Console.WriteLine("OnProductSelectedIndexChanged 10");
				this.m_dsRefreshTree = null;
			}
			Console.WriteLine("OnProductSelectedIndexChanged 11");
			// Product details are loaded first so that the comm settings and defaults below come
			// from the new product.
			m_clProduct.LoadProductDetails();	
			Console.WriteLine("OnProductSelectedIndexChanged 14");

			this.LoadCommSettingsFromProduct();
			// Defaults are in place before the tree is built, so refresh conditions read values of
			// the new product.
			m_clProduct.LoadDefaultValues();
			Console.WriteLine("OnProductSelectedIndexChanged 15");


			// If the tree cannot be built or refreshed, the method stops here and the default-file
			// state, title and PAC list are left unchanged.
			if(m_ctrlBladeTree.CreateTree(m_clProduct.ProductPath + "\\" + m_clProduct.TreeFile) == false || m_ctrlBladeTree.RefreshTree() == false)
			{
				Console.WriteLine("OnProductSelectedIndexChanged 12");
				return;
			}
			Console.WriteLine("OnProductSelectedIndexChanged 13");

			// A newly selected product always starts from defaults, not from the previously opened
			// file.
			m_bIsDefaultFile = true;
			UpdateTitle();
			UpdatePacInfo();
		}

		// Event function handler when a new item is selected in the Product combo.
		// Note : When intialising the combobox this method is not necessary and hence bdoes get trigered.
		private void OnProductSelectedIndexChanged(object sender, System.EventArgs e )
		{
			// Runs AfterProductChange only when the index differs from the last one handled.
			System.Windows.Forms.ComboBox cbo = (System.Windows.Forms.ComboBox)sender;
			Console.WriteLine("OnProductSelectedIndexChanged 1");
			if(m_currentProductIndex == cbo.SelectedIndex)
				return;

			AfterProductChange();
		}

		// Update the Pac information whenever the product is changed.
		// Note : Pac combo box will be disabled if a product has only one pac and so auto selects corresponding pac.
		private void UpdatePacInfo()
		{
			// More than one PAC gives an enabled combo with the first PAC selected. Exactly one
			// PAC is selected in a disabled combo. No PACs leaves the combo empty and disabled,
			// and a null list leaves it cleared with its enabled state unchanged. Setting
			// SelectedIndex raises m_cbPac_SelectedIndexChanged.
			if(m_cbPac == null)
				return;

			m_cbPac.Items.Clear();
			if(m_clProduct.AvailablePacs != null)
			{
				// There can be Zero or N number of pacs available for a single product.
				if(m_clProduct.AvailablePacs.Length > 1)
				{
					m_cbPac.Items.AddRange(m_clProduct.AvailablePacs);
					m_cbPac.SelectedIndex = 0;
					m_cbPac.Enabled = true;
				}
				else if(m_clProduct.AvailablePacs.Length == 1)
				{
					m_cbPac.Items.AddRange(m_clProduct.AvailablePacs);
					m_cbPac.SelectedIndex = 0;
					m_cbPac.Enabled = false;
				}
				else
				{
					m_cbPac.Enabled = false;
				}
			}

			// Toolbar image 11 is used for this one product label and image 13 for every other
			// product.
			if(m_clProduct.CurrentProduct == "IND560")
				m_tbbFlashMagic.ImageIndex = 11;
			else
				m_tbbFlashMagic.ImageIndex = 13;
			
		}
		// Update/Refresh communication settings from the new product selected.
		private void LoadCommSettingsFromProduct()
		{
			// Copies the product's stored comm settings into the comm control. The connect and
			// settings handlers copy the other way after the user edits them.
			m_clCommCtrl.SelectEthernet = m_clProduct.IsEthernetDefault;
			m_clCommCtrl.PortNumber = m_clProduct.SerialPortNumber;
			m_clCommCtrl.BaudRate = m_clProduct.BaudRate;
			m_clCommCtrl.Parity = m_clProduct.Parity;
			m_clCommCtrl.DataBits = m_clProduct.DataBits;
			m_clCommCtrl.StopBits = m_clProduct.StopBits;
			m_clCommCtrl.EthernetIPAddress = m_clProduct.IPAddress;
			m_clCommCtrl.EthernetPortNumber = m_clProduct.EthernetPortNumber;
			m_clCommCtrl.SerialEnable = m_clProduct.SerialEnabled;
			m_clCommCtrl.SerialConfigurable= m_clProduct.SerialConfigurable;
			m_clCommCtrl.EthernetEnable= m_clProduct.EthernetEnabled;
			m_clCommCtrl.EthernetConfigurable= m_clProduct.EthernetConfigurable;
		}

		// This function gets the value of the shared variable and sends to the UI.
		// Note : If the value is a Combo variable then the ID value is sent.
		public string GetValue(string sSharedVariable)
		{
			// The flag passed to GetCurrentValue is whatever IsComboVariable returns for the
			// loaded form. With no form it stays true.
			bool bDisplayVal = true;
			if(m_ctrlForm != null)
				bDisplayVal = m_ctrlForm.IsComboVariable(sSharedVariable);
			return m_clProduct.GetCurrentValue(sSharedVariable, bDisplayVal);
		}
		// This function gets the value of the shared variable and sends to the UI.
		// Note : In all the cases the DISPLAY value is sent (and not the ID values.
		private string GetStoredValue(string sSharedVariable)
		{
			// CheckRefreshCondition relies on this, so values in refresh conditions are compared
			// against display text, not IDs.
			return m_clProduct.GetCurrentValue(sSharedVariable,true);
		}

		// Set the variable value from the UI.
		// Note : Whenever a user enters a new value in any of the UI control the values are temporarily stored in the data set.
		// At the time of creating the XML data file, the stored values in the data set will be verified for its validity and then set to XML.
		public bool SetValue(string sSharedVariable, string sValue)
		{
			// Just passes through to the product, which validates and stores the value.
			return m_clProduct.SetVariable(sSharedVariable, sValue);
		}

		// This function is invoked to see all the possible values of any shared variable.
		// Note : Here the Display value in the variable drop down information will be returned.
		public string GetAllValues(string sSharedVariable)
		{
			// Passes through to the product's list of display values.
			return m_clProduct.GetAllValues(sSharedVariable);
		}
		
		// Method to create Blade menu items.
		private void CreateMenu()
		{
			// Builds the whole menu from new MenuItem objects and translated texts, wires each to
			// its handler, and hands nine items and their images to BladeMenus. The language
			// handler calls it again. Language changes are only possible offline (that item is
			// disabled while connected), so the enabled states set here are the disconnected ones.
			m_miFile = new MenuItem();
			m_miTerminal = new MenuItem();
			m_miView = new MenuItem();
			m_miTools = new MenuItem();
			m_miHelp = new MenuItem();
			
			m_miFileNew = new MenuItem();
			m_miFileOpen = new MenuItem();
			m_miFileSave = new MenuItem();
			m_miFileSaveAs = new MenuItem();
			m_miFileConvert = new MenuItem();
			m_miFileExit = new MenuItem();
			m_miFileSep1 = new MenuItem();
			m_miFileSep2 = new MenuItem();
			m_miFileSep3 = new MenuItem();
			m_miFilePrint = new MenuItem();
			m_miFilePageSetup = new MenuItem();
			m_miPrintSep = new MenuItem();

			m_miViewHeaderFooter = new MenuItem();

			m_miTerminalConnect = new MenuItem();
			m_miTerminalDisconnect = new MenuItem();
			m_miTerminalSep1 = new MenuItem();
			m_miTerminalRead = new MenuItem();
			m_miTerminalWrite = new MenuItem();

			m_miToolsOptions = new MenuItem();
			m_miToolsLanguage = new MenuItem();
			m_miToolsSep1 = new MenuItem();
			m_miToolsSettings = new MenuItem();
			m_miToolsSep2 = new MenuItem();
			m_miToolsFlash = new MenuItem();
			// One item per language; text comes from messages 21 to 25.
			for(int i=0;i<5;i++)
			{
				m_miLanguage[i] = new MenuItem();
			}

			m_miHelpHelpTopics = new MenuItem();
			m_miHelpAboutBlade = new MenuItem();
			// BladeMenus is created in the components container. It uses the toolbar image list to
			// draw pictures next to menu items.
			m_ctrlMenu = new BladeMenus(this.components);
			m_miConnectWithSerialPort = new MenuItem();
			m_miConnectWithEthernet = new MenuItem();
			
			//Construction of Terminal->Connect menu item
			m_cmConnect = new ContextMenu();
			m_cmConnect.MenuItems.Clear();
			m_cmConnect.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.m_miConnectWithSerialPort,
														this.m_miConnectWithEthernet});
			
			m_miConnectWithSerialPort.Index = 0;
			m_miConnectWithSerialPort.Text = GetMessageString(155);
			m_miConnectWithSerialPort.Checked = false;
			m_miConnectWithSerialPort.Click += new EventHandler(this.evtMenuTerminalConnectOnClick);

			m_miConnectWithEthernet.Index = 1;
			m_miConnectWithEthernet.Text = GetMessageString(156);
			m_miConnectWithEthernet.Checked = false;
			m_miConnectWithEthernet.Click +=new EventHandler(this.evtMenuTerminalConnectOnClick);
	

			//Construction of MainMenu Items.
			m_mmBlade.MenuItems.Clear();
			// Setting Index later moves an item within its parent, so View ends up before Terminal
			// even though Terminal is second here.
			m_mmBlade.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {	
														this.m_miFile,
														this.m_miTerminal,
														this.m_miView,
														this.m_miTools,
														this.m_miHelp});

			// Construction Of File Menu Items
			m_miFile.Index = 0;
			m_miFile.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.m_miFileNew,
														this.m_miFileOpen,
														this.m_miFileSep1,
														this.m_miFileSave,
														this.m_miFileSaveAs,
														this.m_miFileSep2,
														this.m_miFileConvert,
														this.m_miFileSep3,
														this.m_miFilePrint,
														this.m_miFilePageSetup,
														this.m_miPrintSep,
														this.m_miFileExit});
			m_miFile.Text = GetMessageString(2);
			m_miFileNew.Index = 0;
			m_miFileNew.Shortcut = Shortcut.CtrlN;
			m_miFileNew.ShowShortcut = true;
			m_miFileNew.Text = GetMessageString(3);
			m_miFileNew.Click += new EventHandler(this.evtMenuFileNewOnClick);
			m_miFileOpen.Index = 1;
			m_miFileOpen.Text = GetMessageString(4);
			m_miFileOpen.Shortcut = Shortcut.CtrlO;
			m_miFileOpen.Click += new EventHandler(this.evtMenuFileOpenOnClick);
			m_miFileSep1.Index = 2;
			m_miFileSep1.Text ="-";
			m_miFileSave.Index = 3;
			m_miFileSave.Text = GetMessageString(5);
			m_miFileSave.Shortcut = Shortcut.CtrlS;
			m_miFileSave.Click += new EventHandler(this.evtMenuFileSaveOnClick);
			m_miFileSaveAs.Index = 4;
			m_miFileSaveAs.Text = GetMessageString(6);
			m_miFileSaveAs.Click += new EventHandler(this.evtMenuFileSaveAsOnClick);
			m_miFileSep2.Index = 5;
			m_miFileSep2.Text ="-";
			m_miFileConvert.Index = 6;
			m_miFileConvert.Text = GetMessageString(7);
			m_miFileConvert.Enabled = false;
			m_miFileConvert.Click +=new EventHandler(this.evtMenuFileConvertOnClick);
			m_miFileSep3.Index = 7;
			m_miFileSep3.Text ="-";

			// For the same reason, Page Setup (Index 8) ends up above Print (Index 9), although
			// Print comes first in the AddRange above.
			m_miFilePageSetup.Index = 8;
			m_miFilePageSetup.Text = GetMessageString(MSG_PAGESETUP);
			m_miFilePageSetup.Enabled = true;
			m_miFilePageSetup.Click +=new EventHandler(this.evtMenuFilePageSetupOnClick);

			m_miFilePrint.Index = 9;
			m_miFilePrint.Text = GetMessageString(MSG_PRINT);
			m_miFilePrint.Enabled = true;
			m_miFilePrint.Click +=new EventHandler(this.evtMenuFilePrintOnClick);

			m_miPrintSep.Index = 10;
			m_miPrintSep.Text ="-";

			m_miFileExit.Index = 11;
			m_miFileExit.Text = GetMessageString(8);
			m_miFileExit.Shortcut = Shortcut.AltF4;
			m_miFileExit.Click += new EventHandler(this.evtMenuFileExitOnClick);

			// Construction Of View Menu 
			m_miView.Index = 1;
			m_miView.Text = GetMessageString(40008);
			m_miView.MenuItems.AddRange(
					new System.Windows.Forms.MenuItem[] {
							this.m_miViewHeaderFooter});

			m_miViewHeaderFooter.Index = 0;
			m_miViewHeaderFooter.Text = GetMessageString(40005);
			m_miViewHeaderFooter.Click+=new EventHandler(m_miViewHeaderFooter_Click);

			// Construction Of Terminal Menu 
			m_miTerminal.Index = 2;
			m_miTerminal.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.m_miTerminalConnect,
														this.m_miTerminalDisconnect,
														this.m_miTerminalSep1,
														this.m_miTerminalRead,
														this.m_miTerminalWrite});
			m_miTerminal.Text = GetMessageString(9);

			m_miTerminalConnect.Index = 0;
			m_miTerminalConnect.Text = GetMessageString(10);
			m_miTerminalConnect.Click += new EventHandler(this.evtMenuTerminalConnectDirect);

			m_miTerminalDisconnect.Index = 1;
			m_miTerminalDisconnect.Text = GetMessageString(11);
			// Disconnect, Read and Write start disabled and are enabled only by
			// AfterTerminalConnect.
			m_miTerminalDisconnect.Enabled = false;
			m_miTerminalDisconnect.Click +=new EventHandler(this.evtMenuTerminalDisconnectOnClick);

			m_miTerminalSep1.Index = 2;
			m_miTerminalSep1.Text = "-";
		
			m_miTerminalRead.Index = 3;
			m_miTerminalRead.Text  = GetMessageString(12);
			m_miTerminalRead.Click +=new EventHandler(this.evtMenuTerminalReadOnClick);
			m_miTerminalRead.Enabled=false;

			m_miTerminalWrite.Index = 4;
			m_miTerminalWrite.Text = GetMessageString(13);
			m_miTerminalWrite.Click +=new EventHandler(this.evtMenuTerminalWriteOnClick);
			m_miTerminalWrite.Enabled = false;

			// Construction Of Tools Menu 
			m_miTools.Index = 3;
			m_miTools.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.m_miToolsOptions,
														this.m_miToolsLanguage,
														this.m_miToolsSep1,
														this.m_miToolsSettings,
														this.m_miToolsSep2,
														this.m_miToolsFlash});
			m_miTools.Text = GetMessageString(14);

			m_miToolsOptions.Index = 0;
			m_miToolsOptions.Text = GetMessageString(15);
			m_miToolsOptions.Click += new EventHandler(this.evtMenuToolsOptionsOnClick);

			m_miToolsLanguage.Index = 1;
			// The language items are inserted at positions 0 to 4, which are the Index values the
			// language handler treats as language numbers.
			for(int i=0;i<5;i++)
			{
				m_miToolsLanguage.MenuItems.Add(i,m_miLanguage[i]);
			}
			m_miToolsLanguage.Text = GetMessageString(19);
			for(int i=0;i<5;i++)
			{
				m_miLanguage[i].Index = i;
				m_miLanguage[i].Text = m_ctrlTranslator.GetMessage(21+i);
				m_miLanguage[i].Checked = false;
				m_miLanguage[i].Click +=new EventHandler(evtMenuLanguageOnClick);
			}
			// Fails with an index error if LastLanguage is outside 0–4.
			m_miLanguage[m_iCurrentLanguage].Checked = true;

			m_miToolsSep1.Index = 2;
			m_miToolsSep1.Text = "-";

			m_miToolsSettings.Index = 3;
			m_miToolsSettings.Text = GetMessageString(16);
			m_miToolsSettings.Click += new EventHandler(this.evtMenuToolsSettingsOnClick);

			m_miToolsSep2.Index = 4;
			m_miToolsSep2.Text = "-";

			m_miToolsFlash.Index = 5;
			m_miToolsFlash.Text = GetMessageString(1962);
			m_miToolsFlash.Click +=new EventHandler(this.evtMenuToolsFlashOnClick);

			// Construction Of Help Menu Items
			m_miHelp.Index = 4;
			m_miHelp.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
														this.m_miHelpHelpTopics,
														this.m_miHelpAboutBlade});
			m_miHelp.Text = GetMessageString(17);

			m_miHelpHelpTopics.Index = 0;
			m_miHelpHelpTopics.Text = GetMessageString(17);
			m_miHelpHelpTopics.Click += new EventHandler(this.evtMenuHelpTopicsOnClick);

			m_miHelpAboutBlade.Index = 1;
			m_miHelpAboutBlade.Text = GetMessageString(18);
			m_miHelpAboutBlade.Click += new EventHandler(this.evtMenuHelpAboutBladeOnClick);

			// A seperate menu for buttons on the right side of the form.
			m_ctrlMenu.ImageList = m_imgToolbar;
			// These picture indexes equal the ImageIndex of the matching toolbar buttons, so a
			// menu item and its button show the same image.
			m_ctrlMenu.AddPicture(m_miFileNew, 0);
			m_ctrlMenu.AddPicture(m_miFileOpen, 1);
			m_ctrlMenu.AddPicture(m_miFileSave, 2);                    
			m_ctrlMenu.AddPicture(m_miTerminalRead, 3);
			m_ctrlMenu.AddPicture(m_miTerminalWrite, 4); 
			m_ctrlMenu.AddPicture(m_miTerminalConnect , 5);
			m_ctrlMenu.AddPicture(m_miTerminalDisconnect, 6);
			m_ctrlMenu.AddPicture(m_miToolsSettings, 7);
			m_ctrlMenu.AddPicture(m_miHelpHelpTopics, 8);
			// Called after every item and picture is registered, so BladeMenus starts from the
			// finished menu.
			m_ctrlMenu.Start(this);

			// Sets a static colour in the menu library to this form's green, which that library
			// then uses for all its menus.
			RenreVex.Windows.Forms.Globals.MenuDarkColor2 = this.m_GreenColor;

		}

		// Method to create the toolbar buttons.
		private void CreateToolBar()
		{
			// Builds the toolbar. Each button carries its menu item in Tag, so a click runs the
			// same handler as the menu.
			this.m_ctrlToolBar = new System.Windows.Forms.ToolBar();
			this.m_tbbNew = new System.Windows.Forms.ToolBarButton();
			this.m_tbbOpen = new System.Windows.Forms.ToolBarButton();
			this.m_tbbSave = new System.Windows.Forms.ToolBarButton();
			this.m_tbbSep1 = new System.Windows.Forms.ToolBarButton();
			this.m_tbbConnect = new System.Windows.Forms.ToolBarButton();
			this.m_tbbDisconnect = new System.Windows.Forms.ToolBarButton();
			this.m_tbbRead = new System.Windows.Forms.ToolBarButton();
			this.m_tbbWrite = new System.Windows.Forms.ToolBarButton();
			this.m_tbbSettings = new System.Windows.Forms.ToolBarButton();
			this.m_tbbSep2 = new System.Windows.Forms.ToolBarButton();
			this.m_tbbPrint = new System.Windows.Forms.ToolBarButton();
			this.m_tbbSep3 = new System.Windows.Forms.ToolBarButton();
			this.m_tbbHelp = new System.Windows.Forms.ToolBarButton();
			this.m_tbbFlashMagic = new System.Windows.Forms.ToolBarButton();

			this.m_ctrlToolBar.BorderStyle = BorderStyle.FixedSingle;
			this.m_ctrlToolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			// The button order differs from the ImageIndex numbers: Read and Write appear before
			// Connect and Disconnect.
			this.m_ctrlToolBar.Buttons.AddRange(
				new System.Windows.Forms.ToolBarButton[] {	
															this.m_tbbNew,
															this.m_tbbOpen,
															this.m_tbbSave,
															this.m_tbbSep1,
															this.m_tbbRead,
															this.m_tbbWrite,
															this.m_tbbConnect,
															this.m_tbbDisconnect,
															this.m_tbbSettings,
															this.m_tbbSep2,
															this.m_tbbPrint,
															this.m_tbbSep3,
															this.m_tbbHelp,
															this.m_tbbFlashMagic});
			this.m_ctrlToolBar.Divider = false;
			this.m_ctrlToolBar.ImageList = this.m_imgToolbar;
			this.m_ctrlToolBar.Name = "tbBladeMain";
			this.m_ctrlToolBar.ShowToolTips = true;
			this.m_ctrlToolBar.Size = new System.Drawing.Size(488, TOOLBAR_HEIGHT);
			this.m_ctrlToolBar.TabIndex = 0;
			this.m_ctrlToolBar.ButtonClick += new ToolBarButtonClickEventHandler(this.evtToolBarOnButtonClick);
			this.Controls.Add(m_ctrlToolBar);
			
			// 
			// tbToolBar toolbar buttons
			//
			this.m_tbbNew.ImageIndex = 0;
			this.m_tbbNew.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
			// evtToolBarOnButtonClick casts Tag back to MenuItem and calls PerformClick.
			this.m_tbbNew.Tag = this.m_miFileNew;
			this.m_tbbOpen.ImageIndex = 1;
			this.m_tbbOpen.Tag = this.m_miFileOpen;
			this.m_tbbSave.ImageIndex = 2;
			this.m_tbbSave.Tag = this.m_miFileSave;
			this.m_tbbSave.Enabled = true;
			this.m_tbbSep1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.m_tbbRead.ImageIndex = 3;
			this.m_tbbRead.Tag = this.m_miTerminalRead;
			this.m_tbbRead.Enabled=false;
			this.m_tbbWrite.ImageIndex = 4;
			this.m_tbbWrite.Tag = this.m_miTerminalWrite;
			this.m_tbbWrite.Enabled=false;
			this.m_tbbConnect.ImageIndex = 5;
			this.m_tbbConnect.Tag = this.m_miTerminalConnect;
			this.m_tbbDisconnect.ImageIndex = 6;
			this.m_tbbDisconnect.Tag = this.m_miTerminalDisconnect;
			this.m_tbbDisconnect.Enabled = false;
			this.m_tbbSettings.ImageIndex = 7;
			this.m_tbbSettings.Tag = this.m_miToolsSettings;
			this.m_tbbSep2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.m_tbbPrint.ImageIndex = 12;
			this.m_tbbPrint.Tag = this.m_miFilePrint;
			this.m_tbbSep3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			this.m_tbbHelp.ImageIndex = 8;
			this.m_tbbHelp.Tag = this.m_miHelpHelpTopics;
			this.m_tbbFlashMagic.ImageIndex = 11;
			this.m_tbbFlashMagic.Tag = this.m_miToolsFlash;
			// Hidden until the chosen product reports that a download is available.
			this.m_tbbFlashMagic.Visible = false;
			// Tool tips are set in a separate method because a language change resets them.
			this.SetToolBarText();
		}
		// GetMessageStrings for tool tips on toolstrip buttons.
		private void SetToolBarText()
		{
			// Runs at creation and again after a language change.
			this.m_tbbNew.ToolTipText = GetMessageString(26);
			this.m_tbbOpen.ToolTipText = GetMessageString(27);
			this.m_tbbSave.ToolTipText = GetMessageString(28);
			this.m_tbbRead.ToolTipText = GetMessageString(29);
			this.m_tbbWrite.ToolTipText = GetMessageString(30);
			this.m_tbbConnect.ToolTipText = GetMessageString(31);
			this.m_tbbDisconnect.ToolTipText = GetMessageString(32);
			this.m_tbbSettings.ToolTipText = GetMessageString(16);
			this.m_tbbPrint.ToolTipText = GetMessageString(MSG_PRINT);
			this.m_tbbHelp.ToolTipText = GetMessageString(17);
			this.m_tbbFlashMagic.ToolTipText = GetMessageString(1962);
		}

		// Creates a new BCF file with user selected product.
		private  void evtMenuFileNewOnClick(Object sender,System.EventArgs e)
		{
			// The form is unloaded with a prompt before the modified check, so pending form edits
			// count toward the question. Cancel, or a failed save, stops here. Otherwise the
			// method disconnects, restores defaults, redraws the tree and marks the data as the
			// default file.
			if(m_ctrlForm.UnLoadForm(true) == false)
				return;

			if(m_clProduct.IsDataModified() == true)
			{
				DialogResult aDialogResult = MessageBox.Show(GetMessageString(1931), AppGlobals.APPTITLE,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question );
				if(aDialogResult == DialogResult.Cancel)
				{
					return;
				}
				else if(aDialogResult == DialogResult.Yes)
				{
					if(this.SaveFile() == false)
						return;
				}
			}

			// Disconnects with a quit, so the terminal session ends before the data is reset.
			if(m_clProduct.TerminalConnected == true)
				this.DisConnectFromTerminal(true);

			m_ctrlBladeTree.CollapseAllNodes();
			m_clProduct.LoadDefaultValues();
			m_ctrlBladeTree.RefreshTree();
			// Later saves will ask for a new path.
			m_bIsDefaultFile = true;
			m_bReadNecData = true;
			UpdateTitle();
		}

		// Open existing file form a data source.
		private void evtMenuFileOpenOnClick(Object sender,System.EventArgs e)
		{
			// Same unload and save prompts as New. After a file is chosen it disconnects and opens
			// the file with bFromOpenDlg true, so OpenExistingConfigurationFile does not prompt
			// again.
			if(m_ctrlForm.UnLoadForm(true) == false)
				return;

			if(m_clProduct.IsDataModified() == true)
			{
				DialogResult aDialogResult = MessageBox.Show(GetMessageString(1931), AppGlobals.APPTITLE,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question );
				if(aDialogResult == DialogResult.Cancel)
				{
					return;
				}
				else if(aDialogResult == DialogResult.Yes)
				{
					if(this.SaveFile() == false)
						return;
				}
			}

			// The ConfigurationFiles folder is created when missing, so the dialog always starts
			// there.
			OpenFileDialog aofdSelectPath = new OpenFileDialog();
			DirectoryInfo dir = new DirectoryInfo(GetCurrentDirectory + "\\ConfigurationFiles");
			if(!dir.Exists)
				dir.Create();
			aofdSelectPath.InitialDirectory = GetCurrentDirectory + "\\ConfigurationFiles";
			aofdSelectPath.Filter = "BCF files (*.bcf)|*.bcf|All files (*.*)|*.*";
			aofdSelectPath.FilterIndex = 1;
			aofdSelectPath.RestoreDirectory = true;
			aofdSelectPath.CheckFileExists = true;
			if(aofdSelectPath.ShowDialog() == DialogResult.OK)
			{
				// The disconnect happens only after a file is chosen, so cancelling keeps the
				// terminal connected.
				if(m_clProduct.TerminalConnected == true)
					this.DisConnectFromTerminal(true);

				bool bOk = this.OpenExistingConfigurationFile(aofdSelectPath.FileName, true);

				if(bOk == false)
					return;
			}
			else
			{
				// Cancelling while connected resets the title to the plain tool title.
				if(m_clProduct.TerminalConnected == true)
					this.UpdateEmptyTitle();
			}

			UpdateTitle();
			m_bReadNecData = true;
		}

		/// <summary>
		/// Reads the Product field from the file's Header table and selects the matching combo
		/// entry, which raises the normal product change. Errors are only logged.
		/// </summary>
		private void UpdateProduct(string sFileName)
		{
			try
			{
				DataSet dsBladeConstantDetails = new DataSet("Update");
				InsiteSecurity.SecurityUtils.DecryptFile(dsBladeConstantDetails,sFileName);

				DataTable headerInfo = dsBladeConstantDetails.Tables["Header"];
				string sProduct = headerInfo.Rows[0]["Product"].ToString();

				for(int i=0;i<this.m_cbProduct.Items.Count;i++)
				{
					if(m_cbProduct.Items[i].ToString() == sProduct)
					{
						this.m_cbProduct.SelectedIndex = i;
						break;
					}
				}
			}
			catch(Exception)
			{
				Console.WriteLine("frmBladeMain UpdateProduct(string sFileName)");
			}
		}


		/// <summary>
		/// Returns false when the user cancels, the terminal is connected, the file cannot be
		/// decrypted, or the product rejects the data. On success the data replaces the current
		/// values, the tree is redrawn and the file becomes the current one.
		/// </summary>
		private bool OpenExistingConfigurationFile(string sFileName, bool bFromOpenDlg)
		{
			// Callers other than the Open dialog have not prompted yet, so the unload and save
			// questions are asked here.
			if(!bFromOpenDlg)
			{
				if(m_ctrlForm.UnLoadForm(true) == false)
					return false;

				if(m_clProduct.IsDataModified() == true)
				{
					DialogResult aDialogResult = MessageBox.Show(GetMessageString(1931), AppGlobals.APPTITLE,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question );
					if(aDialogResult == DialogResult.Cancel)
					{
						return false;
					}
					else if(aDialogResult == DialogResult.Yes)
					{
						if(this.SaveFile() == false)
							return false;
					}
				}
			}

			// Only offline data can be replaced from a file.
			if(m_clProduct.TerminalConnected == true)
			{
				MessageBox.Show(this, GetMessageString(1932), AppGlobals.APPTITLE, MessageBoxButtons.OK , MessageBoxIcon.Information);
				return false;
			}
			
			// Blocks save, read, write and tree selection until the load finishes. Every exit
			// below sets it back to true, except the terminal-connected refusal above, which
			// returns before it is cleared.
			m_bReadNecData = false;
			//Decode the BCF and save it as XML
			string sTempFile = "";
			// The .bcf is decrypted into a new temp file, which the product then reads as plain
			// XML.
			if(DecryptFile(sFileName, out sTempFile) == false)
			{
				m_bReadNecData = true ;
				MessageBox.Show(this, GetMessageString(2013), AppGlobals.APPTITLE, MessageBoxButtons.OK , MessageBoxIcon.Error);
				return false;
			}
			
			// First load all the default values before loading the file (to make sure tree parameters are having values)
			m_clProduct.LoadDefaultValues();
			// If the product cannot read the data, the temp file is made writable and deleted
			// before the method returns false.
			if(m_clProduct.ReadFromDataXML(sTempFile) == false)
			{
				try
				{
					File.SetAttributes(sTempFile ,FileAttributes.Normal);
					File.Delete(sTempFile);
				}
				catch(Exception e)
				{
					Console.WriteLine("frmBladeMain Delete file 1" + e.Message);
				}

				m_bReadNecData = true ;
				return false;
			}
			//Delete the temp files
			try
			{
				// The decrypted copy is removed once it has been read. Failures are only logged.
				File.Delete(sTempFile);
			}
			catch(Exception e)
			{
				Console.WriteLine("frmBladeMain Delete file 1" + e.Message);
			}

			// Nodes are collapsed before the PAC is applied and the tree is redrawn, so no form of
			// the old data stays open.
			m_ctrlBladeTree.CollapseAllNodes();
			m_bIsDefaultFile = false;
			m_sFileName = sFileName;
			//Update the PAC
			if(m_cbPac.Items.Count > m_clProduct.PacSelected)
				m_cbPac.SelectedIndex = m_clProduct.PacSelected;

			//Update the tree with new data.
			m_ctrlBladeTree.RefreshTree();
			
			// The Open handler sets the title itself, so it is only set here for other callers.
			if(!bFromOpenDlg)
				UpdateTitle();

			m_bReadNecData = true ;

			return true;

		}

		// Save file..
		private void evtMenuFileSaveOnClick(Object sender,System.EventArgs e)
		{
			// Save does nothing while another operation is running.
			if(!m_bReadNecData)
				return;

			// The unload result is not checked, so the save goes ahead even if the user keeps the
			// form.
			m_ctrlForm.UnLoadForm(true);

			SaveFile();
			m_bReadNecData = true;
		}

		/// <summary>
		/// Encrypts the file in place (source and target are the same path), replacing the plain
		/// XML that WriteToDataXML wrote.
		/// </summary>
		private bool EncryptFile(string sFile)
		{
			InsiteSecurity.SecurityManager objSecurity = new InsiteSecurity.SecurityManager();
			InsiteSecurity.SecurityInfo objSecurityInfo = new InsiteSecurity.SecurityInfo(AppGlobals.APPTITLE, "bcf");
			if(!objSecurity.EncryptFile(objSecurityInfo, sFile, sFile))
				return false;
			return true;
		}

		/// <summary>
		/// On success sTempFile names a new temp file holding the plain XML, which the caller must
		/// delete. On failure it may already name the empty temp file.
		/// </summary>
		private bool DecryptFile(string sFile, out string sTempFile)
		{
			bool bReturn = false;
			sTempFile = "";
			try
			{
				InsiteSecurity.SecurityManager objSecurity = new InsiteSecurity.SecurityManager();
				InsiteSecurity.SecurityInfo objSecurityInfo = new InsiteSecurity.SecurityInfo(AppGlobals.APPTITLE, "bcf");
				// Path.GetTempFileName creates an empty file in the user's temp folder and returns
				// its path.
				sTempFile = Path.GetTempFileName();
				bReturn = objSecurity.DecryptFile(objSecurityInfo, sFile, sTempFile);
			}
			catch(Exception e)
			{
				Console.WriteLine("Main DecryptFile " + e.Message);
				bReturn = false;
			}
			return bReturn;
		}

		// Writes the XML data into CBF file.
		private bool SaveFile()
		{
			// A path is requested when the data is still defaults or comes from a connected
			// terminal; otherwise the opened file is overwritten. Returns false on cancel or write
			// failure, which the close, New, Open and connect flows use to stop.
			if(m_bIsDefaultFile == true || m_clProduct.TerminalConnected == true)
			{
				SaveFileDialog asfdSelectPath = new SaveFileDialog();
				DirectoryInfo dir = new DirectoryInfo(GetCurrentDirectory + "\\ConfigurationFiles");
				if(!dir.Exists)
					dir.Create();
				asfdSelectPath.InitialDirectory = GetCurrentDirectory + "\\ConfigurationFiles";
				asfdSelectPath.Filter = "BCF files (*.bcf)|*.bcf|All files (*.*)|*.*";
				asfdSelectPath.FilterIndex = 1;
				asfdSelectPath.RestoreDirectory = true;
				asfdSelectPath.CheckFileExists = false;
				if(asfdSelectPath.ShowDialog() == DialogResult.OK)
				{
					if(!m_clProduct.WriteToDataXML(asfdSelectPath.FileName))
					{
						string sMessage = GetMessageString(1933) + " ";
						MessageBox.Show(this, sMessage +  asfdSelectPath.FileName, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
					EncryptFile(asfdSelectPath.FileName);
					// While connected the chosen file does not become the current file, so the
					// window still represents the terminal session.
					if(m_clProduct.TerminalConnected == false)
					{
						m_sFileName = asfdSelectPath.FileName;
						m_bIsDefaultFile = false;
						UpdateTitle();
					}
				}
				else
					return false;
			}
			else
			{
				//File is already opened and just gets saved
				if(!m_clProduct.WriteToDataXML(m_sFileName))
				{
					string sMessage = GetMessageString(1933) + " ";
					MessageBox.Show(this, sMessage +  m_sFileName, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
				// Writes plain XML to the same path and then encrypts it in place.
				EncryptFile(m_sFileName);
				UpdateTitle();
			}
			return true;
		}

		// Explicitly saves the file when user chooses so.
		private void evtMenuFileSaveAsOnClick(Object sender,System.EventArgs e)
		{
			// Always asks for a path, even when a file is open. Both the write and the encryption
			// happen before the new path is adopted.
			if(!m_bReadNecData)
				return;

			if(m_ctrlForm.UnLoadForm(true) == false)
				return;
			
			SaveFileDialog asfdSelectPath = new SaveFileDialog();
			DirectoryInfo dir = new DirectoryInfo(GetCurrentDirectory + "\\ConfigurationFiles");
			if(!dir.Exists)
				dir.Create();
			asfdSelectPath.InitialDirectory = GetCurrentDirectory + "\\ConfigurationFiles";
			asfdSelectPath.Filter = "BCF files (*.bcf)|*.bcf|All files (*.*)|*.*";
			asfdSelectPath.FilterIndex = 1;
			asfdSelectPath.RestoreDirectory = true;
			asfdSelectPath.CheckFileExists = false;
			if(asfdSelectPath.ShowDialog() == DialogResult.OK)
			{
				if(!m_clProduct.WriteToDataXML(asfdSelectPath.FileName))
				{
					string sMessage = GetMessageString(1933) + " ";
					MessageBox.Show(this, sMessage +  asfdSelectPath.FileName, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				EncryptFile(asfdSelectPath.FileName);
				// As in SaveFile, a save made while connected leaves the current file unchanged.
				if(m_clProduct.TerminalConnected == false)
				{
					m_sFileName = asfdSelectPath.FileName;
					m_bIsDefaultFile = false;
					UpdateTitle();
				}
			}
			m_bReadNecData = true;
		}
		// Update the title to empty.
		private void UpdateEmptyTitle()
		{
			// Title used while connected, when no file name applies.
			this.Text = AppGlobals.APPTITLE + "- Configuration Tool";
		}

		// Sets the version, product, PAC, file title.
		private void UpdateTitle()
		{
			// Update the window title
			string sTitle ;
			// Default data shows message 1524 in parentheses; an opened file shows its full path.
			if(m_bIsDefaultFile == true)
			{
				string sFileMessage = GetMessageString(1524);
				sTitle = string.Format( "{0} - Configuration Tool ({1})", AppGlobals.APPTITLE,sFileMessage);	
			}
			else
				sTitle = string.Format( "{0} - Configuration Tool ({1})", AppGlobals.APPTITLE,m_sFileName);	

			this.Text = sTitle;	
		}

		private void evtMenuFileConvertOnClick(Object sender,System.EventArgs e)
		{
			// Placeholder that only shows a message.
			MessageBox.Show("Not available in this version",AppGlobals.APPTITLE, MessageBoxButtons.OK,MessageBoxIcon.Information);
		}

		// Set the printable tree and bring up print dialog and pass values to the product.
		private void evtMenuFilePrintOnClick(Object sender,System.EventArgs e)
		{
			// First confirm whether the printing required for selected product.
			if("IND560" != m_cbProduct.SelectedItem.ToString())
			{
				MessageBox.Show(GetMessageString(1934));
				return;
			}
			// The report's ActiveX tree is cleared and refilled by the Report object through
			// PrnAddReportNode. The user's last choice of including shared-data pairs is carried
			// over into the dialog.
			this.axBladeReport.ClearTree();
			this.m_BladeReport.LoadBladeTree();
			this.axBladeReport.IncludeSDPair = m_BladeReport.IncludeSDVars;
			// A return of 0 from the print dialog ends printing.
			if(this.axBladeReport.ShowPrintDialog()==0)
			{
				return;
			}
			// The dialog's choices are copied back before UpdateCheckStates reads the node check
			// boxes through PrnGetNodeState.
			m_BladeReport.IncludeSDVars = this.axBladeReport.IncludeSDPair;
			m_BladeReport.UpdateCheckStates();
			m_BladeReport.SpoolerName = this.axBladeReport.PrinterName;
			m_BladeReport.PrintToFile = this.axBladeReport.PrintToFile;
			m_BladeReport.ManualDuplex = this.axBladeReport.ManualDuplex;
			// Printing ends in a preview rather than printing directly.
			m_BladeReport.ShowPreview();
		}

		// Closes the Blade Application.
		private void evtMenuFileExitOnClick(Object sender,System.EventArgs e)
		{
			// Goes through the Closing handler, so the save prompt and session storage also apply
			// to the menu exit.
			this.Close();
		}

		private void evtMenuTerminalConnectDirect(Object sender,System.EventArgs e)
		{
			// Connection flow. It unloads the form, offers to save, copies the comm control's
			// settings into the product and picks the frame format from the product label. It then
			// runs ConnectToTerminal on a worker while this thread waits. After a successful login
			// it reads the terminal's data and switches the UI to connected.
			if(threadMessage != null)
				return;
			Console.WriteLine("threadMessage = null");
			// The unload is done first, so pending form edits count in the modified check.
			if(m_ctrlForm.UnLoadForm(true) == false)
				return;

			Console.WriteLine("escaped unload form");
			if(m_clProduct.IsDataModified() == true)
			{
				DialogResult aDialogResult = MessageBox.Show(GetMessageString(1931), AppGlobals.APPTITLE,MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question );
				if(aDialogResult == DialogResult.Cancel)
				{
					return;
				}
				else if(aDialogResult == DialogResult.Yes)
				{
					this.SaveFile();
				}
			}

			// Product comm settings are overwritten from the comm control. The casts assume port
			// numbers fit in a short and data and stop bits fit in a byte.
			m_ctrlBladeTree.CollapseAllNodes();
			m_clProduct.IsEthernetDefault	= m_clCommCtrl.SelectEthernet;
			m_clProduct.SerialPortNumber	= (short)m_clCommCtrl.PortNumber;
			m_clProduct.BaudRate			= m_clCommCtrl.BaudRate;
			m_clProduct.Parity				= m_clCommCtrl.Parity;
			m_clProduct.DataBits			= (byte)m_clCommCtrl.DataBits;
			m_clProduct.StopBits			= (byte)m_clCommCtrl.StopBits;
			m_clProduct.IPAddress			= m_clCommCtrl.EthernetIPAddress;
			m_clProduct.EthernetPortNumber	= m_clCommCtrl.EthernetPortNumber;
			// Two product labels share one frame format. A label not listed here keeps whatever
			// frame the control had.
			if("IND780" == m_cbProduct.SelectedItem.ToString())
			{
				m_clCommCtrl.StringFrame = ucCommServer.enumStringFrame.ieEx780Frame;
			}
			else if("IND310" == m_cbProduct.SelectedItem.ToString())
			{
				m_clCommCtrl.StringFrame = ucCommServer.enumStringFrame.ieEx310Frame;
			}
			else if("IND560" == m_cbProduct.SelectedItem.ToString())
			{
				m_clCommCtrl.StringFrame = ucCommServer.enumStringFrame.ieEx780Frame;
			}
			else if("IND130" == m_cbProduct.SelectedItem.ToString())
			{
				m_clCommCtrl.StringFrame = ucCommServer.enumStringFrame.ieEx680Frame;
			}

			// Must be false before the status worker starts, because ShowStatusDialog loops until
			// it turns true.
			m_bReadNecData = false;

			Console.WriteLine("about to connect to terminal");
			// This window is built and shown on the UI thread. ConnectToTerminal, WgtTimerOnTick
			// or DisConnectFromTerminal may close it.
			frmMessage = new Form();
			frmMessage.FormBorderStyle = FormBorderStyle.None;
			frmMessage.ControlBox = false;
			frmMessage.MaximizeBox = false;
			frmMessage.MinimizeBox = false;
			frmMessage.ShowInTaskbar = false;
			frmMessage.TabStop = false;
			frmMessage.Name = "frmMessage";
			frmMessage.TopMost = false;
			frmMessage.Size = new System.Drawing.Size(400, 80);
			frmMessage.StartPosition = FormStartPosition.CenterScreen;

			GroupBox gbTemp = new GroupBox();
			gbTemp.Location = new Point(10,10);
			gbTemp.Parent = frmMessage;
			gbTemp.Size = new Size(frmMessage.Width-20,frmMessage.Height-20);
			gbTemp.Name = "gbMessage";
			gbTemp.FlatStyle = FlatStyle.Standard;
			gbTemp.Visible = true;
			
			Label lbTemp = new Label();
			lbTemp.Parent = gbTemp;
			lbTemp.Text = "Connecting to Terminal! Please wait...";
			lbTemp.AutoSize = true;
			lbTemp.Location = new Point(10,20);
			lbTemp.Visible = true;
			lbTemp.Font = new Font(frmMessage.Font.FontFamily, 12f, FontStyle.Bold, frmMessage.Font.Unit, frmMessage.Font.GdiCharSet, frmMessage.Font.GdiVerticalFont);
			frmMessage.Show();
			frmMessage.Update();


			// Use seperate thred so UI does not hang, since MessageBox was modal thats why this approach.
			threadMessage = new Thread( new ThreadStart(ConnectToTerminal));
			// ConnectToTerminal opens the port and pumps messages until the terminal is ready, the
			// login fails or the watchdog fires.
			threadMessage.Start( );
			// This thread stays blocked until the worker returns.
			threadMessage.Join() ;
			threadMessage.Abort();
			threadMessage = null;
			Console.WriteLine("threadMessage  = null;");
			frmMessage.Close();
			// AppGlobals.NO_ERROR stays the result unless the product check below fails.
			int nRet = AppGlobals.NO_ERROR;
			// A connected but failed login skips this block and is handled by the check further
			// down.
			if(m_clProduct.TerminalConnected == true && m_clProduct.LoginCompleted == true)
			{
				// The status worker shows its own window while this thread runs
				// AfterTerminalConnect. Setting m_bReadNecData to true next ends the worker's
				// loop, and Join waits for its window to close.
				threadMessage = new Thread( new ThreadStart(ShowStatusDialog));
				threadMessage.Start( );
				nRet = AfterTerminalConnect();
				m_bReadNecData = true;
				threadMessage.Join() ;
				threadMessage.Abort();
				threadMessage = null;
				// A product mismatch is reported, the cursor left by AfterTerminalConnect is reset
				// and the link is dropped with a quit.
				if(nRet == AppGlobals.PRODUCT_MISMATCH)
				{
					MessageBox.Show(this, GetMessageString(1961), AppGlobals.APPTITLE,MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.Cursor = Cursors.Default;
					DisConnectFromTerminal(true);
				}
			}
			
			// Port open but login not completed: disconnect without sending quit.
			if(m_clProduct.TerminalConnected == true && m_clProduct.LoginCompleted == false)
			{
				System.Console.WriteLine("m_clProduct.LoginCompleted false;");
				DisConnectFromTerminal(false);
			}
			// Set on every path, so a failed connect does not leave the commands blocked.
			m_bReadNecData = true;
		}
	
		private void ShowStatusDialog()
		{

			// Runs on the worker thread. It builds its own status form and pumps messages until
			// the UI thread sets m_bReadNecData after AfterTerminalConnect, then closes the form.
			frmMessage = new Form();
			frmMessage.FormBorderStyle = FormBorderStyle.None;
			frmMessage.ControlBox = false;
			frmMessage.MaximizeBox = false;
			frmMessage.MinimizeBox = false;
			frmMessage.ShowInTaskbar = false;
			frmMessage.Name = "frmMessage";
			frmMessage.TopMost = false;
			frmMessage.Size = new System.Drawing.Size(400, 80);
			frmMessage.StartPosition = FormStartPosition.CenterScreen;

			GroupBox gbTemp = new GroupBox();
			gbTemp.Location = new Point(10,10);
			gbTemp.Parent = frmMessage;
			gbTemp.Size = new Size(frmMessage.Width-20,frmMessage.Height-20);
			gbTemp.Name = "gbMessage";
			gbTemp.FlatStyle = FlatStyle.Standard;
			gbTemp.Visible = true;
			
			Label lbTemp = new Label();
			lbTemp.Parent = gbTemp;
			lbTemp.Text = "Reading necessary data...";
			lbTemp.AutoSize = true;
			lbTemp.Location = new Point(10,20);
			lbTemp.Visible = true;
			lbTemp.Font = new Font(frmMessage.Font.FontFamily, 12f, FontStyle.Bold, frmMessage.Font.Unit, frmMessage.Font.GdiCharSet, frmMessage.Font.GdiVerticalFont);
			frmMessage.Show();
			frmMessage.Update();

			while(m_bReadNecData == false)
			{
				Application.DoEvents();
			}
			CloseStatusDlg();
		}

		private void CloseStatusDlg()
		{
			// Errors are only logged, because the shared window may already have been closed by
			// DisConnectFromTerminal or the watchdog.
			try
			{
				frmMessage.Close();
				frmMessage.Update();
			}
			catch(Exception e)
			{
				Console.WriteLine("frmBladeMain CloseStatusDlg " + e.Message);
			}
		}

		// Event function handle for the connect context menu items.
		private void evtMenuTerminalConnectOnClick(Object sender,System.EventArgs e)
		{
			// Handler of the serial and Ethernet context menu items; it only shows a message.
			MessageBox.Show("Not used");
			return;
		}

		// Disconnect file form terminal.
		private void evtMenuTerminalDisconnectOnClick(Object sender, System.EventArgs e)
		{
			// Sends quit before closing the port.
			DisConnectFromTerminal(true);
			UpdateTitle();
		}

		public void DisConnectFromTerminal(bool bSendQuit, bool bUnloadForm)
		{
			// Applies bUnloadForm for this one disconnect, then restores the default of unloading
			// the form.
			m_bUnloadForm = bUnloadForm;
			DisConnectFromTerminal(bSendQuit);
			m_bUnloadForm = true ;
		}
		public void DisConnectFromTerminal(bool bSendQuit)
		{
			try
			{
				// Set before the connected check, so even a call made while offline releases a
				// waiting ShowStatusDialog loop.
				m_bReadNecData = true ;
				if(m_clProduct.TerminalConnected == false)
					return;
				try
				{
					// Errors on closing the status window are ignored.
					if(frmMessage != null)
						frmMessage.Close();
				}
				catch(Exception)
				{
					;
				}

				// If user Alt-Q quits then unload the form without asking user even if any data in the form is hanged.
				if(this.m_bUnloadForm == true)
				{
					// If the user keeps the open form, the method returns and the terminal stays
					// connected.
					if(m_ctrlForm.UnLoadForm(true) == false)
						return;					
					m_ctrlBladeTree.CollapseAllNodes();
				}
				
				// Product state is reset before the quit command is sent and before the port is
				// closed.
				m_clProduct.ResetProduct();
				bool bStatusOK = true ;
				// When bSendQuit is true, the product sends its disconnect command over the
				// still-open port.
				if(bSendQuit)
					m_clProduct.DisconnectFromTerminal();

				// If the port does not close, the error is shown and the UI stays in the connected
				// state.
				bStatusOK = m_clCommCtrl.ClosePort();
				if(bStatusOK == false)
				{
					MessageBox.Show(GetMessageString(152), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
					m_sbpMessage.Text = GetMessageString(152);
					return;
				}
				// The UI returns to offline only after the port has closed.
				this.AfterDisConnectFromTerminal();
			}
			catch(Exception)
			{
				;
			}

		}
		// Revert back all UI operations after disconnecting from the terminal.
		private void AfterDisConnectFromTerminal()
		{
			// Undoes AfterTerminalConnect: it stops the watchdog, resets the status bar, restores
			// the offline menu and toolbar states and hides the access fields.
			this.StopWgtTimer();
			m_sbpConnect.Text = GetMessageString(MSG_FILE_STATUS);
			m_sbpMessage.Text = GetMessageString(33);
			m_sbpMisc1.Text = "";
			m_miTerminalConnect.Enabled = true;
			m_miTerminalDisconnect.Enabled = false;
			m_miTerminalRead.Enabled = false;
			m_miTerminalWrite.Enabled = false;
			m_miToolsSettings.Enabled = true;
			m_miFileNew.Enabled = true;
			m_miFileOpen.Enabled = true;
			m_miToolsLanguage.Enabled = true;
			// The PAC combo is re-enabled only when the product has more than one PAC, matching
			// UpdatePacInfo.
			if(m_clProduct.AvailablePacs != null && m_clProduct.AvailablePacs.Length > 1)
				m_cbPac.Enabled = true;

			m_tbbConnect.Enabled = true;
			m_tbbDisconnect.Enabled = false;
			m_tbbRead.Enabled = false;
			m_tbbWrite.Enabled = false;
			m_tbbSettings.Enabled = true;
			m_tbbNew.Enabled = true; 
			m_tbbOpen.Enabled = true;
			// TerminalConnected is cleared last, after the UI is back in its offline state.
			m_clProduct.TerminalConnected = false;
			DisplayAccessInfo(false);
		}

		// Read all data from the connected terminal.
		private void evtMenuTerminalReadOnClick(Object sender,System.EventArgs e)
		{
			// Runs InitateReadAllFromTerminal on a worker while this thread waits, then redraws
			// the tree from the values read.
			if(!m_bReadNecData)
				return;

			if(m_ctrlForm.UnLoadForm(true) == false)
				return;

			if(m_clProduct.TerminalConnected == false)
				return;

			// A connect or other worker still running blocks a new read.
			if(threadMessage != null)
				return;
			threadMessage = new Thread( new ThreadStart(this.InitateReadAllFromTerminal));
			threadMessage.Start( );
			// The UI thread is blocked until the read finishes; the worker shows the progress
			// window.
			threadMessage.Join() ;
			threadMessage.Abort();
			threadMessage = null;
			// The worker has already called CloseStatusDlg, so this is a second close of the same
			// window.
			frmMessage.Close();
			m_ctrlBladeTree.RefreshTree();

		}

		private void InitateReadAllFromTerminal()
		{
			// Runs on the worker thread. It creates and shows its own status window before reading
			// every value from the terminal.
			frmMessage = new Form();
			frmMessage.FormBorderStyle = FormBorderStyle.None;
			frmMessage.ControlBox = false;
			frmMessage.MaximizeBox = false;
			frmMessage.MinimizeBox = false;
			frmMessage.ShowInTaskbar = false;
			frmMessage.Name = "frmMessage";
			frmMessage.TopMost = false;
			frmMessage.Size = new System.Drawing.Size(400, 80);
			frmMessage.StartPosition = FormStartPosition.CenterScreen;

			GroupBox gbTemp = new GroupBox();
			gbTemp.Location = new Point(10,10);
			gbTemp.Parent = frmMessage;
			gbTemp.Size = new Size(frmMessage.Width-20,frmMessage.Height-20);
			gbTemp.Name = "gbMessage";
			gbTemp.FlatStyle = FlatStyle.Standard;
			gbTemp.Visible = true;
			
			Label lbTemp = new Label();
			lbTemp.Parent = gbTemp;
			lbTemp.Text = "Retrieving Data from the Terminal...";
			lbTemp.AutoSize = true;
			lbTemp.Location = new Point(10,20);
			lbTemp.Visible = true;
			lbTemp.Font = new Font(frmMessage.Font.FontFamily, 12f, FontStyle.Bold, frmMessage.Font.Unit, frmMessage.Font.GdiCharSet, frmMessage.Font.GdiVerticalFont);
			frmMessage.Show();
			frmMessage.Update();
			// A failed read is only logged; the window is closed in every case.
			try
			{
				m_clProduct.ReadAllFromTerminal();
			}
			catch (Exception e)
			{
				Console.WriteLine("Read all fail" + e.Message);
			}
			CloseStatusDlg();

		}

		private void evtMenuTerminalWriteOnClick(Object sender,System.EventArgs e)
		{
			// Writing requires an access limit of at least 4, an extra Yes/No confirmation for one
			// product label, a .bcf choice and a successful decryption. The decrypted copy is then
			// sent on a worker while this thread waits.
			if(!m_bReadNecData)
				return;

			if(m_ctrlForm.UnLoadForm(true) == false)
				return;
			
			if(m_clProduct.TerminalConnected == false)
				return;

			// Access limits below 4 are refused with a message.
			if(m_clProduct.AccessLimit < 4)
			{
				MessageBox.Show(GetMessageString(2010), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			
			if(m_clProduct.CurrentProduct == "IND560")
			{
				if(DialogResult.Yes != MessageBox.Show(GetMessageString(1956),AppGlobals.APPTITLE, MessageBoxButtons.YesNo,MessageBoxIcon.Question))
				{
					return;
				}
			}
			// Checked only after the confirmation, so a busy worker makes the click end without
			// further message.
			if(threadMessage != null)
				return;

			OpenFileDialog aofdSelectPath = new OpenFileDialog();
			DirectoryInfo dir = new DirectoryInfo(GetCurrentDirectory + "\\ConfigurationFiles");
			if(!dir.Exists)
				dir.Create();
			aofdSelectPath.InitialDirectory = GetCurrentDirectory + "\\ConfigurationFiles";
			aofdSelectPath.Filter = "Configuration files (*.bcf)|*.bcf|All files (*.*)|*.*";
			aofdSelectPath.FilterIndex = 1;
			aofdSelectPath.RestoreDirectory = true;
			aofdSelectPath.CheckFileExists = true;
			if(aofdSelectPath.ShowDialog() == DialogResult.OK)
			{
				m_sWriteFile = aofdSelectPath.FileName;
				//Decode the BCF and save it as XML
				string sTempFile = "";
				// A file that cannot be decrypted ends the write silently.
				if(DecryptFile(m_sWriteFile, out sTempFile) == false)
				{
					m_sWriteFile = "";
					m_bReadNecData = true ;
					return;
				}
				// From here m_sWriteFile names the plain temp copy rather than the user's file.
				m_sWriteFile = sTempFile;
				// The worker reads m_sWriteFile, which was set before the thread started.
				threadMessage = new Thread( new ThreadStart(this.InitateWriteAllToTerminal));
				threadMessage.Start( );
				threadMessage.Join() ;
				threadMessage.Abort();
				threadMessage = null;
			}
			// The tree is redrawn whether or not a file was written.
			m_ctrlBladeTree.RefreshTree();
			
			//Delete the temp files
			try
			{
				// The temp copy is made writable and deleted. Failures are only logged.
				File.SetAttributes(m_sWriteFile ,FileAttributes.Normal);
				File.Delete(m_sWriteFile);
			}
			catch(Exception ex)
			{
				Console.WriteLine("frmBladeMain File delete 2" + ex.Message);
			}
		}

		private void InitateWriteAllToTerminal()
		{
			// Runs on the worker thread. Like the read worker it shows its own window and closes
			// it in every case; errors are only logged.
			frmMessage = new Form();
			frmMessage.FormBorderStyle = FormBorderStyle.None;
			frmMessage.ControlBox = false;
			frmMessage.MaximizeBox = false;
			frmMessage.MinimizeBox = false;
			frmMessage.ShowInTaskbar = false;
			frmMessage.Name = "frmMessage";
			frmMessage.TopMost = false;
			frmMessage.Size = new System.Drawing.Size(400, 80);
			frmMessage.StartPosition = FormStartPosition.CenterScreen;

			GroupBox gbTemp = new GroupBox();
			gbTemp.Location = new Point(10,10);
			gbTemp.Parent = frmMessage;
			gbTemp.Size = new Size(frmMessage.Width-20,frmMessage.Height-20);
			gbTemp.Name = "gbMessage";
			gbTemp.FlatStyle = FlatStyle.Standard;
			gbTemp.Visible = true;
			
			Label lbTemp = new Label();
			lbTemp.Parent = gbTemp;
			lbTemp.Text = "Writing Data to Terminal...";
			lbTemp.AutoSize = true;
			lbTemp.Location = new Point(10,20);
			lbTemp.Visible = true;
			lbTemp.Font = new Font(frmMessage.Font.FontFamily, 12f, FontStyle.Bold, frmMessage.Font.Unit, frmMessage.Font.GdiCharSet, frmMessage.Font.GdiVerticalFont);
			frmMessage.Show();
			frmMessage.Update();
			try
			{
				m_clProduct.WriteAllToTerminal(m_sWriteFile);
			}
			catch (Exception)
			{
				Console.WriteLine("Write all failed");
			}
			CloseStatusDlg();
		}

		// Event function handler to invoke the modal dialog for selecting settings.
		private void evtMenuToolsOptionsOnClick(Object sender, System.EventArgs e)
		{
			// Placeholder that only shows a message.
			MessageBox.Show("Not available in this version",AppGlobals.APPTITLE, MessageBoxButtons.OK,MessageBoxIcon.Information);

		}

		// Method to invoke the language selection.
		private void evtMenuLanguageOnClick(Object sender, System.EventArgs e)
		{
			// The clicked item's Index is the language number. Picking the current language skips
			// the reload and only refreshes the check marks and labels.
			MenuItem miTemp = (MenuItem)sender;
			if(miTemp.Index != m_iCurrentLanguage)
			{
				m_iCurrentLanguage = miTemp.Index;
				DataTable lang = m_dsBladeXML.Tables["Language"];
				// If the language file cannot be loaded, an error is shown and the menu, tree and
				// labels are left as they were.
				if (m_ctrlTranslator.SetMessageFile(m_iCurrentLanguage, GetCurrentDirectory + "\\" + lang.Rows[m_iCurrentLanguage]["File"].ToString()) == false)
				{
					MessageBox.Show( GetMessageString(1935), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				// Now reconstruct all the UI and redraw them.
				// Main Form.
				this.m_ctrlForm.UnLoadForm(false);
				// The menu is rebuilt from new items carrying the new texts, and the toolbar tips
				// are reset.
				this.CreateMenu();
				this.SetToolBarText();
				// The refresh cache is dropped before the tree is rebuilt.
				if(m_dsRefreshTree != null)
				{
					Console.WriteLine("AfterPacChange 8");
					this.m_dsRefreshTree.Clear();
					Console.WriteLine("AfterPacChange 9");
					this.m_dsRefreshTree.Dispose();
					Console.WriteLine("AfterPacChange 10");
					this.m_dsRefreshTree = null;
				}
				Console.WriteLine("AfterPacChange 11");

				// Rebuilding the tree retranslates node names through evt_GetNodeName. If the
				// rebuild fails, the method returns before the check marks and labels are updated.
				if(m_ctrlBladeTree.CreateTree(m_clProduct.ProductPath + "\\" + m_clProduct.TreeFile) == false || m_ctrlBladeTree.RefreshTree() == false)
				{
					Console.WriteLine("AfterPacChange 12");
					return;
				}			

			}

			// Exactly one language item ends up checked.
			for(int i=0;i<5;i++)
			{
				m_miLanguage[i].Checked = false;
			}
			m_miLanguage[m_iCurrentLanguage].Checked = true;
			this.RefreshMainUI();
		}

		// Tool to download the application to the terminal.
		private void evtMenuToolsFlashOnClick(Object sender, System.EventArgs e)
		{
			// Only allowed offline; while connected a message is shown instead.
			if(m_clProduct.TerminalConnected == true)
			{
				MessageBox.Show(this, GetMessageString(1936), AppGlobals.APPTITLE, MessageBoxButtons.OK , MessageBoxIcon.Information);
				return;
			}
			m_clProduct.InvokeFlashDownload();
		}

		// Event function handler to create widget showing the product settings.
		private void evtMenuToolsSettingsOnClick(Object sender, System.EventArgs e)
		{
			// Invoke the modal dialog for choosing communication settings.
			this.LoadCommSettingsFromProduct();

			// The product's settings are copied into the dialog before it opens, so it shows the
			// stored values.
			m_clCommCtrl.OpenPropertyPage();
			// The product changes only when the dialog reports a changed value.
			if(m_clCommCtrl.ValueChanged == false)
				return;

			// Same copy and casts as in the connect handler.
			m_clProduct.IsEthernetDefault	= m_clCommCtrl.SelectEthernet;
			m_clProduct.SerialPortNumber	= (short)m_clCommCtrl.PortNumber;
			m_clProduct.BaudRate			= m_clCommCtrl.BaudRate;
			m_clProduct.Parity				= m_clCommCtrl.Parity;
			m_clProduct.DataBits			= (byte)m_clCommCtrl.DataBits;
			m_clProduct.StopBits			= (byte)m_clCommCtrl.StopBits;
			m_clProduct.IPAddress			= m_clCommCtrl.EthernetIPAddress;
			m_clProduct.EthernetPortNumber	= m_clCommCtrl.EthernetPortNumber;
			// The new settings are persisted straight away, not only at close.
			m_clProduct.SetCommunicationDetails();
		}

		/// <summary>
		/// Handler attached in the Load handler that runs AfterTerminalConnect.
		/// </summary>
		void frmBladeMain_OnTerminalConnectEvent ()
		{
			AfterTerminalConnect ();
		}

		// Menu item to invoke the help file.
		private void evtMenuHelpTopicsOnClick(Object sender, System.EventArgs e)
		{
			try
			{
				string sHelpFile = GetCurrentDirectory+"\\InSite User Manual.pdf";
				// The PDF opens through its shell file association. Errors such as a missing file
				// or no associated viewer are shown to the user.
				System.Diagnostics.Process.Start(sHelpFile);
			}
			catch(Exception ex)
			{			
				MessageBox.Show(ex.Message);
			}
		}

		// Invoke the about me dialog.
		private void evtMenuHelpAboutBladeOnClick(Object sender, System.EventArgs e)
		{
			// Modal About dialog, given this form as its parent.
			AboutBlade aAboutBlade = new AboutBlade();
			aAboutBlade.SetParent(this);
			aAboutBlade.ShowDialog();
		}

		// Event function to process toolbar buttons.
		private void evtToolBarOnButtonClick(Object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			ToolBarButton tbb = e.Button;
			// A button with no menu item in Tag does nothing.
			MenuItem mi = (MenuItem)tbb.Tag;
			if(mi != null)
				mi.PerformClick();
		}

		// Method to construct the tree view.
		// Note : Default size and font will be used from Product Consts..
		private void CreateTreePanel()
		{
			// Builds the bordered tree panel and the tree view that fills it, and wires the tree's
			// selection, naming and refresh callbacks. Errors are shown as a warning.
			try
			{
				m_pnlTree = new Panel();

				m_pnlTree.Parent = this;
				m_pnlTree.BorderStyle = BorderStyle.FixedSingle;
				m_pnlTree.TabIndex = 0;
				m_pnlTree.Location = new Point(10, m_ctrlToolBar.Height + 10);
				// 40% of the form width; 800 px gives 320 px.
				int nWidth = (int)(this.Width * 0.4);
				// The client height minus the toolbar, the status bar and 20 px of margin. A 566
				// px client with a 40 px toolbar and a 25 px status bar gives 481 px.
				int nHeight = (int)(this.ClientRectangle.Height - (this.m_ctrlToolBar.Height + m_ctrlStatusBar.Height + 20));
				m_pnlTree.Size = new Size(nWidth, nHeight);
				m_pnlTree.BackColor  = Color.White;
				m_pnlTree.ForeColor = Color.FromArgb(0,0,102);
				this.Controls.Add(m_pnlTree);

				//Create tree view.
				m_ctrlBladeTree = new FenneTecView();
				m_ctrlBladeTree.Location = new Point(0, 0);
				m_ctrlBladeTree.Size = new Size(m_pnlTree.Size.Width, m_pnlTree.Height);
				// Before/after selection, node names and node refresh are all answered by this
				// form.
				m_ctrlBladeTree.BladeTreeBeforeNodeSelect	+= new FenneTecView.BladeTreeBeforeClickHandler(this.evt_BeforeBladeTreeNodeSelect);
				m_ctrlBladeTree.BladeTreeAfterNodeSelect	+= new FenneTecView.BladeTreeAfterClickHandler(this.evt_AfterBladeTreeNodeSelect);
				m_ctrlBladeTree.GetBladeTreeNodeName		+= new FenneTecView.GetNodeNameHandler(this.evt_GetNodeName);
				m_ctrlBladeTree.GetBladeTreeNodeRefresh		+= new FenneTecView.NodeRefreshHandler(this.evt_GetBladeTreeNodeRefresh);
				m_pnlTree.Controls.Add(m_ctrlBladeTree);

			}
			catch(Exception e)
			{
				// A failure here leaves m_pnlTree or m_ctrlBladeTree unset, and the product panel
				// and later code depend on both.
				MessageBox.Show(e.Message, "Tree creation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		// Event handler which gets triggerred when user clicks on the tree node.
		// Note : This method will get trigerred before selection.
		private bool evt_BeforeBladeTreeNodeSelect(bool bFromTree)
		{
			// Returning false vetoes the selection, as happens while an open, connect, read or
			// write is running.
			if(!m_bReadNecData)
				return false;

			// Before the overlays and form host exist, the selection is allowed without further
			// checks.
			if(m_pnlInfo == null || m_pnlNotes == null || m_ctrlForm == null)
				return true;


			// Both overlays are hidden so the newly loaded form is visible.
			m_pnlInfo.Visible = false;
			m_pnlNotes.Visible = false;

			// If user clicks on any tree controls then unload the form without asking user even if any data in the form is hanged.
			
			bool bResult = true;
			// A click in the tree unloads with a prompt. Other callers unload without one.
			if(bFromTree == true)
			{
				bResult= m_ctrlForm.UnLoadForm(true);
			}
			else
			{
				bResult = m_ctrlForm.UnLoadForm(false);
			}
			
			// The status message is reset only when the form actually unloaded.
			if(bResult == true)
				this.SetStatusMessage(33);
			return bResult;
		}

		public void SetStatusMessage(int nMsgId)
		{
			// Public so other classes can show a translated status message.
			m_sbpMessage.Text = GetMessageString(nMsgId);
		}

		// This will be trigerred when selection is complete.
		private void evt_AfterBladeTreeNodeSelect(TreeEventArgs treeEventArgs)
		{
			// Loads the node's form and runs its function in the order the node asks for. While
			// connected it then applies the node's access level, together with the product's
			// approval check for that form.
			if(!m_bReadNecData)
				return;

			string sNodeRepeatation;
			// A repetition of 0 is passed to LoadForm as an empty string, any other value as its
			// decimal text.
			if(treeEventArgs.NodeRepeatation > 0)
				sNodeRepeatation = treeEventArgs.NodeRepeatation.ToString();
			else
				sNodeRepeatation = "";

			// LoadForm, Function
			bool bStatus;
			// Order 0 loads the form and then runs the function, order 1 the reverse, and any
			// other value behaves like 0. A failed step ends the method, so access limits are not
			// applied.
			switch(treeEventArgs.CallingOrder)
			{
				case 0:		// LFM	
					if(treeEventArgs.FormName.Length > 0)
					{
						bStatus = m_ctrlForm.LoadForm(treeEventArgs.FormName, sNodeRepeatation);
						if(bStatus == false)
							return;
					}
					if(treeEventArgs.FunctionName.Length > 0)
					{
						bStatus = m_ProcessEvent.InvokeFormFunction(treeEventArgs.FunctionName);
						if(bStatus == false)
							return;
					}
					break;
				case 1:		//FLM
					if(treeEventArgs.FunctionName.Length > 0)
					{
						bStatus = m_ProcessEvent.InvokeFormFunction(treeEventArgs.FunctionName);
						if(bStatus == false)
							return;
					}
					if(treeEventArgs.FormName.Length > 0)
					{
						bStatus = m_ctrlForm.LoadForm(treeEventArgs.FormName, sNodeRepeatation);
						if(bStatus == false)
							return;
					}
					break;
				default:	//LFMF		//FLFM
					if(treeEventArgs.FormName.Length > 0)
					{
						bStatus = m_ctrlForm.LoadForm(treeEventArgs.FormName, sNodeRepeatation);
						if(bStatus == false)
							return;
					}
					if(treeEventArgs.FunctionName.Length > 0)
					{
						bStatus = m_ProcessEvent.InvokeFormFunction(treeEventArgs.FunctionName);
						if(bStatus == false)
							return;
					}
					break;
			}

			// Access limits are applied only while connected.
			if(m_clProduct.TerminalConnected == true)
			{
				m_ctrlForm.ProcessAccessLimit(treeEventArgs.AccessLevel, m_clProduct.CheckForApprovalAndModify(treeEventArgs.FormName));
			}
		}

		// evt used to refresh the Appropriate tree node based on the parameter supplied.
		private RefreshType evt_GetBladeTreeNodeRefresh(TreeEventArgs treeEventArgs)
		{

			// Decides whether a tree node is shown, hidden, enabled, disabled or reloaded. It
			// looks up every Refresh row with the node's UniqueId and folds each row's condition
			// and action into one result.
			RefreshType eNodeRefresh = RefreshType.REFRESH_NONE;

			// Any parse or file error shows a message box and returns REFRESH_NONE.
			try
			{
				// Check whether the data is already retrieved if not read the xml.
				if(object.Equals(m_dsRefreshTree, null))
				{
					m_dsRefreshTree = new DataSet("TreeRefresh_Dataset");

					//Get the tree refresh file dependant on which product is selected
					string sTreeRefFile = m_clProduct.ProductPath;
					// The refresh file is chosen by product label, and any product not listed uses
					// the last file name. The file is decrypted once and kept until the product,
					// PAC or language changes.
					if("IND560" == m_cbProduct.SelectedItem.ToString())
					{
						sTreeRefFile += "\\IND560TreeRefresh.xml";
					}
					else if("IND310" == m_cbProduct.SelectedItem.ToString())
					{
						sTreeRefFile += "\\IND310TreeRefresh.xml";
					}
					else if("IND780" == m_cbProduct.SelectedItem.ToString())
					{
						sTreeRefFile += "\\IND780TreeRefresh.xml";
					}
					else
					{
						sTreeRefFile += "\\IND130TreeRefresh.xml";
					}

					FormUtils.DecryptFile(m_dsRefreshTree, sTreeRefFile);
				}

				DataTable table = m_dsRefreshTree.Tables["Refresh"];

				// UniqueId is placed inside single quotes in the filter, so it must not contain a
				// quote itself.
				string strFilter = string.Format("UniqueId='{0}'", treeEventArgs.UniqueId);

				DataRow[] rows = table.Select(strFilter);

				// Rows are applied in table order onto the same eNodeRefresh. The false return of
				// GetRefresh is ignored here, so a parse failure keeps the state reached so far.
				for(int i=0;i<rows.Length;i++)
				{
					string sRefConditions = rows[i]["Condition"].ToString();
					string sRefActions = rows[i]["Action"].ToString();
					GetRefresh(ref eNodeRefresh, sRefConditions, sRefActions, treeEventArgs.NodeRepeatation);
				}
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return RefreshType.REFRESH_NONE;
			}
			return eNodeRefresh;
		}

		// To get GetMessageStrings from the Message translator.
		private string evt_GetNodeName(int messageId)
		{
			// Tree and form controls get translated names from message IDs through this.
			return GetMessageString(messageId);
		}
		// When the firest or last tree node reached just to keep track.
		private void evt_onNodePosReached(TreeNavigation eNodePos, bool bReached)
		{
			// Top and bottom positions are accepted and ignored; any other value throws.
			switch (eNodePos)
			{
				case TreeNavigation.TREE_NODE_POSITION_TOP:
					break;

				case TreeNavigation.TREE_NODE_POSITION_BOTTOM:
					break;
				default:
					throw new Exception("Invalid argument passed through the event - OnNodePosReached.");
			}
		}

		// Gets the refresh action, condition and total node repetition.
		// Note : Blade Configuration tool - programmers need not alter or add anything here.
		private bool  GetRefresh(ref RefreshType eNodeRefresh, String sRefConditions, String sRefActions, byte byNodeRepeatation)
		{
			// Splits the condition and action strings on ';' and pairs them by position. For each
			// pair it takes the action when the condition holds and the opposite action when it
			// does not, and combines that with the current state. If the original action text
			// contains "reload", the result is upgraded to its reload form.
			int nPos1;
			int nPos2;
			int nPos3;
			int nPos4;
			try
			{
				nPos1 = nPos2 = nPos3 = nPos4 = 0;
				// Runs once per condition, so actions beyond the number of conditions are never
				// parsed. With conditions "A = 1" and actions "show;reload", only "show" is
				// evaluated, and the reload step below then turns SHOW into SHOWANDRELOAD.
				while ( (nPos1 != -1) && (nPos2 < sRefConditions.Length) )
				{
					nPos1 = sRefConditions.IndexOf(';',nPos2);
				
					string sRefCond;
					if(-1 == nPos1)
						sRefCond = sRefConditions.Substring(nPos2, sRefConditions.Length - nPos2);
					else
					{
						sRefCond = sRefConditions.Substring(nPos2, nPos1 - nPos2);
						nPos2 = nPos1 + 1;
					}

					// The action position advances separately from the condition position, which
					// keeps the i-th action paired with the i-th condition.
					nPos3 = sRefActions.IndexOf(';', nPos4);

					string sRefAct;
					if(-1 == nPos3)
						sRefAct = sRefActions.Substring(nPos4, sRefActions.Length - nPos4);
					else
					{
						sRefAct = sRefActions.Substring(nPos4, nPos3 - nPos4);
						nPos4 = nPos3 + 1;
					}
					// Lowercased so the action keywords match in any case. The "reload" check
					// below searches the original string and is case-sensitive.
					sRefAct = sRefAct.ToLower();

					string sSharedData;
					StringCollection strcolValues;
					string sOperator;
					GetRefreshDetails(sRefCond, out sSharedData, out strcolValues, out sOperator);
					GetActualSharedData(byNodeRepeatation, ref sSharedData);
					RefreshType eRefAction = RefreshType.REFRESH_NONE;
					// Example with conditions "A = 1;B = 2" and actions "show;disable". If A is 1,
					// the first pair gives SHOW. If B is not 2, the second gives the inverse of
					// disable, ENABLE. SHOW combined with ENABLE becomes ENABLEANDSHOW.
					if(CheckRefreshCondition(sSharedData, strcolValues, sOperator))
							eRefAction = GetRefreshAction(sRefAct);
					else
							eRefAction = GetInverseRefreshAction(sRefAct);
					// A hidden or shown state absorbs an enable or disable into a combined value.
					// A disabled state keeps everything except enable. An empty or enabled state
					// takes the new action.
					switch(eNodeRefresh)
					{
						case RefreshType.REFRESH_SHOW: 
							if(eRefAction == RefreshType.REFRESH_ENABLE)
									eNodeRefresh = RefreshType.REFRESH_ENABLEANDSHOW;
							else if(eRefAction == RefreshType.REFRESH_DISABLE) 
									eNodeRefresh = RefreshType.REFRESH_SHOWANDDISABLE;
							break;
						case RefreshType.REFRESH_HIDE: 
							if(eRefAction == RefreshType.REFRESH_ENABLE)
									eNodeRefresh = RefreshType.REFRESH_HIDEANDENABLE;
							else if(eRefAction == RefreshType.REFRESH_DISABLE)
									eNodeRefresh = RefreshType.REFRESH_HIDEANDDISABLE;
							break;
						// A disabled node stays disabled when a later pair enables it, but takes
						// show, hide or another disable.
						case RefreshType.REFRESH_DISABLE:
							if(eRefAction != RefreshType.REFRESH_ENABLE)
									eNodeRefresh = eRefAction;
							break;
						case RefreshType.REFRESH_NONE: 
						case RefreshType.REFRESH_ENABLE: 
							eNodeRefresh = eRefAction;
							break;
						// A combined state, which two pairs can already produce, reaches this
						// default when another pair follows. The exception ends evaluation with a
						// false return.
						default:
							throw new Exception("Invalid value returned by the function - GetRefreshAction()/GetInverseRefreshAction()");
					}
				}

				// Adds reload to the final state. States not listed, such as the hide
				// combinations, stay as they are.
				if(sRefActions.IndexOf(("reload")) != -1)
				{
					switch(eNodeRefresh)
					{
						case RefreshType.REFRESH_ENABLEANDSHOW: 
							eNodeRefresh = RefreshType.REFRESH_SHOWANDENABLEANDRELOAD; 
							break;
						case RefreshType.REFRESH_SHOW: 
							eNodeRefresh = RefreshType.REFRESH_SHOWANDRELOAD; 
							break;
						case RefreshType.REFRESH_ENABLE: 
							eNodeRefresh = RefreshType.REFRESH_ENABLEANDRELOAD; 
							break;
						case RefreshType.REFRESH_DISABLE: 
							eNodeRefresh = RefreshType.REFRESH_DISABLEANDRELOAD; 
							break;
						case RefreshType.REFRESH_NONE: 
							eNodeRefresh = RefreshType.REFRESH_RELOAD; 
							break;
						case RefreshType.REFRESH_SHOWANDDISABLE: 
							eNodeRefresh = RefreshType.REFRESH_SHOWANDDISABLEANDRELOAD; 
							break;
					}
				}
			}
			catch(Exception)
			{
				// Every exception, including those from the helper parsers, becomes a false return
				// while keeping the state reached so far.
				return false;
			}
			return true;
		}

		// Gets actual ID name, Operator and possible values for refresh.
		private bool GetRefreshDetails(String sRefCondition, out String sSharedData,out StringCollection strcolValues,out String sOperator)
		{
			// Splits a condition on single spaces into exactly three parts: variable, operator and
			// value list. "Var{00} != 1/2" gives "Var{00}", "!=" and the values "1" and "2". A
			// fourth part, or an empty condition, throws.
			sSharedData = String.Empty ;
			sOperator = String.Empty;
			strcolValues = new StringCollection();
			strcolValues.Clear();

			if(sRefCondition.Length <= 0)
				throw new Exception("Invalid Refresh condition stored in Xml file.");

			int nPos1 = 0;
			int nPos2 = 0;
			int nPos3 = 0;
				
			// Stops once the last part has been read (no further space) or the position passes the
			// end.
			while ( (nPos2 != -1) && (nPos1 < sRefCondition.Length) )
			{
				nPos2 = sRefCondition.IndexOf(" ",nPos1);
				
				string sData;
				if(-1 == nPos2)
					sData = sRefCondition.Substring(nPos1,sRefCondition.Length - nPos1);
				else
					sData = sRefCondition.Substring(nPos1,nPos2 - nPos1);
				// The counter picks which part the text belongs to, so values cannot contain
				// spaces. A double space creates an empty part that ends up in the wrong slot.
				switch(nPos3++)
				{
					case 0:
					{
						sSharedData = sData;
						break;
					}
					case 1:
					{
						sOperator = sData;
						break;
					}
					case 2:
					{
						ParseAndGetNodeRefreshValues(sData,ref strcolValues);
						break;
					}
					default:
						throw new Exception("Invalid Refresh condition stored in Xml file.");
				}

				// After the last part the position becomes 0, but the loop ends because no further
				// space was found.
				nPos1 = nPos2 + 1;
				
			}				
			return true;
		}

		// Parses the ID , if found changes the repeated strings in nodes into appropriate nodes index.
		private void GetActualSharedData(byte byNodeRepeat, ref String sSharedData)
		{	
			// Replaces the first "{...}" in a variable name with the node repetition, zero-padded
			// to the number of characters between the braces. "Scale{xx}Type" with repetition 3
			// becomes "Scale03Type". A name without a closing brace is left unchanged.
			int nIndex1 = 0;
			int nIndex2 =0;

			if((nIndex1 = sSharedData.IndexOf("{")) != -1)
			{
				if( ( nIndex2 = sSharedData.IndexOf("}")) != -1 )
				{
					nIndex1++;
					string sLength = sSharedData.Substring(nIndex1, nIndex2-nIndex1);

					// For "{xx}" this builds "0:D2", and wrapping it in braces gives the format
					// "{0:D2}".
					string sFormat = string.Format("0:D{0}", sLength.Length);

					// D only pads, so a repetition wider than the placeholder is kept whole: 12 in
					// "{x}" gives "12".
					string sTemp = string.Format("{" + sFormat + "}", byNodeRepeat);

					nIndex1--;
					// Removes the braces and their content, then inserts the formatted number at
					// the brace's position.
					string sTempId = sSharedData.Remove(nIndex1, nIndex2-nIndex1+1);
					sSharedData = sTempId.Insert(nIndex1, sTemp);
				}
			}
			return;
		}

		// Verifies the refresh conditions and returns whether the conditional actions to be performed.
		private bool CheckRefreshCondition(String sSharedData, StringCollection strcolValues, String sOperator)
		{
			// Only "=" and "!=" are accepted; any other operator throws. The stored display value
			// is compared, case-sensitively, with each listed value, and the loop stops at the
			// first match. An empty value list gives false.
			bool bOperatorEqual = true;
			switch(sOperator)
			{
				case "=":
					bOperatorEqual = true;
					break;
				case "!=":
					bOperatorEqual = false;
					break;
				default:
					throw new Exception("Invalid Operator type stored in the xml.");
			}

			// Reads the display text, not the ID, so refresh values must be written as display
			// text.
			String sData = GetStoredValue(sSharedData);

			bool bResult = false;
			// With "!=", one differing value is enough. A stored "1" against "1/2" fails on "1"
			// but succeeds on "2", so the result is true.
			foreach( string sValue in strcolValues)
			{
				if(bOperatorEqual)
					bResult = (sData == sValue) ? true: false;
				else
					bResult = (sData != sValue) ? true: false;
				if(bResult)
					break;
			}

			return bResult;
		}

		// Find tha conditional action.
		private RefreshType GetRefreshAction(String sRefAction)
		{
			// Maps the four lowercase keywords to their refresh types; anything else throws.
			RefreshType eNodeRefresh = RefreshType.REFRESH_NONE;
			switch(sRefAction)
			{
				case "show":
					eNodeRefresh = RefreshType.REFRESH_SHOW;
					break;
				case "hide":
					eNodeRefresh = RefreshType.REFRESH_HIDE;
					break;
				case "enable":
					eNodeRefresh = RefreshType.REFRESH_ENABLE;
					break;
				case "disable":
					eNodeRefresh = RefreshType.REFRESH_DISABLE;
					break;
				default:
					throw new Exception("Invalid Refresh - Action stored in Xml file.");									
			}
			return eNodeRefresh;
		}

		// Find the inverse condition of the conditional action.
		private RefreshType GetInverseRefreshAction(String sRefAction)
		{
			// Maps each keyword to its opposite, which is applied when the condition is false;
			// anything else throws.
			RefreshType eNodeRefresh = RefreshType.REFRESH_NONE;
			switch(sRefAction)
			{
				case "show":
					eNodeRefresh = RefreshType.REFRESH_HIDE;
					break;
				case "hide":
					eNodeRefresh = RefreshType.REFRESH_SHOW;
					break;
				case "enable":
					eNodeRefresh = RefreshType.REFRESH_DISABLE;
					break;
				case "disable":
					eNodeRefresh = RefreshType.REFRESH_ENABLE;
					break;
				default:
					throw new Exception("Invalid Refresh - Action stored in Xml.");
			}
			return eNodeRefresh;
		}

		// Parses the node refresh values in the data file with appropriate refresh type.
		private void ParseAndGetNodeRefreshValues(String sRefresh, ref StringCollection strcolValues)
		{
			// Splits a value list on '/'. "1/2/3" gives three values and "1/" gives only "1". An
			// empty list throws.
			if(sRefresh.Length <= 0)
				throw new Exception("Invalid Refresh condition stored in Xml file.");
						
			int nPos1 = 0;
			// The next search starts after the slash just found. The loop ends when no slash
			// remains or the start position reaches the end.
			for (int nPos2 = 0; (nPos1 != -1) && (nPos2 < sRefresh.Length); nPos2 = nPos1 + 1 )
			{
				nPos1 = sRefresh.IndexOf("/", nPos2);
				
				string sData;
				if(-1 == nPos1)
					sData = sRefresh.Substring(nPos2, sRefresh.Length - nPos2);
				else
					sData = sRefresh.Substring(nPos2, nPos1 - nPos2);
				strcolValues.Add(sData);
				
			}
			return;
		}
		// Re reads the correct values from the terminal and reupdate the data sets.
		// This function is used in cases where the UI or the underlying data needs to be refreshed asynchronously.
		public void RefreshTree(string sTreeUniqueIDs)
		{
			// Takes a comma-separated list of tree unique IDs and asks the tree to refresh each
			// one. An empty string refreshes nothing, and "a,b," refreshes a and b.
			int nPos1 = 0;
			int nPos2 = 0;
			string sTreeUniqueID = "";

			// Same split pattern as GetRefresh: it ends after the last part without a comma, or
			// when the position reaches the end.
			while ( (nPos1 != -1) && (nPos2 < sTreeUniqueIDs.Length) )
			{
				nPos1 = sTreeUniqueIDs.IndexOf(',',nPos2);
				
				if(-1 == nPos1)
					sTreeUniqueID = sTreeUniqueIDs.Substring(nPos2,sTreeUniqueIDs.Length - nPos2);
				else
				{
					sTreeUniqueID = sTreeUniqueIDs.Substring(nPos2,nPos1 - nPos2);
					nPos2 = nPos1 + 1;
				}

				m_ctrlBladeTree.RefreshTree(sTreeUniqueID);
			}
		}

		// Special hack when form layout was called the first time.
		private void evtfrmBladeMainOnLayout(Object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			// By setting this flag we are preventing it to call when layout is called by code at
			// various places.
			if(m_bLayoutCalled == false)
			{
				m_bLayoutCalled = true;
				if(SplashScreen.SplashForm!=null)
				{
					// The splash form is owned by this window from then on, which keeps it above
					// the main window.
					SplashScreen.SplashForm.Owner = this;
				}
				// Activation raises Activated, and that handler closes the splash screen.
				this.Activate();
			}
		}

		// Event function handler when any of the user control invokes the Local event.
		private void m_ctrlForm_OnLocalEvent(ControlEventArgs FormEvent)
		{
			// Local control events are accepted and ignored.
			return ;			
		}

		// Send buffer to the terminal.
		public bool SendToTerminal(string sData)
		{
			// Text is converted to bytes with the application encoding before sending.
			Console.WriteLine("Send to comm:{0}", sData);
			return (SendToTerminal(AppGlobals.InSiteEncoding.GetBytes(sData)));
		}

		// Send bytes to the terminal.
		public bool SendToTerminal(byte[] byData)
		{
			// Sends only while connected and returns false otherwise. Each send arms the 10 s
			// reply watchdog, lights the TX icon and restarts the 100 ms timer that turns it off.
			if(m_clProduct.TerminalConnected) 
			{
				StartWgtTimer(WAIT_TIME_MILLI_SEC);
				// Sends and replies come on other threads too (connect, the link's reader): the
				// status icons are set on the form's thread, without waiting for it.
				BeginInvoke((MethodInvoker)delegate { this.m_sbpMisc2.Icon =  m_inTXOn; });
				// Repeated sends keep pushing the TX-off tick back, so the icon stays lit during
				// bursts.
				m_TxTimer.Change(100, 0);
				return (m_clCommCtrl.SendDataToTerminal(byData));
			}
			// No data is sent and no timer is armed while offline.
			return false;
		}

		private void TxCheckStatus(Object state)
		{
			// Disarms itself so the tick happens once per arming. The icon is switched on the UI
			// thread, and only if the window handle exists.
			m_TxTimer.Change(Timeout.Infinite, Timeout.Infinite);
			if(IsHandleCreated)
				BeginInvoke((MethodInvoker)delegate { this.m_sbpMisc2.Icon =  m_inTXOff; });
		}
		private void RxCheckStatus(Object state)
		{
			// RX counterpart of TxCheckStatus, armed again by every terminal response.
			m_RxTimer.Change(Timeout.Infinite, Timeout.Infinite);
			if(IsHandleCreated)
				BeginInvoke((MethodInvoker)delegate { this.m_sbpMisc3.Icon =  m_inRXOff; });
		}

		// UserControl invokes this method for getting a range of numeric values.
		private StringCollection m_ctrlForm_GetRangeValue(String sSharedVar, int nFrom, int nCount)
		{
			// Returns null if no product model exists.
			if(m_clProduct != null)
				return m_clProduct.GetRangeValue(sSharedVar, nFrom, nCount);
			return null;
		}

		// UserControl invokes this method for getting a range of enum values.
		private StringCollection m_ctrlForm_GetEnumRangeValue(String sSharedVar, int nFrom, int nCount)
		{
			// Returns null if no product model exists, like the numeric range.
			if(m_clProduct != null)
				return m_clProduct.GetEnumRangeValue(sSharedVar, nFrom, nCount);
			return null;
		}

		private void frmBladeMain_OnPaint(object sender, PaintEventArgs e)
		{
			// Fills the whole client area with WhiteSmoke on every paint.
			e.Graphics.FillRectangle(new SolidBrush(Color.WhiteSmoke),this.ClientRectangle);
		}

		private void m_pnlUI_onPaint(object sender, PaintEventArgs e)
		{
			HatchBrush b1 = new HatchBrush(HatchStyle.DiagonalBrick, Color.LightSkyBlue, this.BackColor);

			e.Graphics.FillRectangle(b1,this.ClientRectangle);
		}

		private void m_pnlProduct_OnPaint(object sender, PaintEventArgs e)
		{
			Control c = (Control)sender;
			
			// Horizontal gradient from the form's green on the left to white on the right, with a
			// black border.
			LinearGradientBrush gb = new LinearGradientBrush(c.ClientRectangle,m_GreenColor,Color.White,LinearGradientMode.Horizontal);
			e.Graphics.FillRectangle(gb,c.ClientRectangle);
			e.Graphics.DrawRectangle(System.Drawing.Pens.Black,c.ClientRectangle);
		}
		private void m_pnlProduct_OnPaint_Label(object sender, PaintEventArgs e)
		{
			// Paints a label's background with the same green-to-white gradient and draws its text
			// right-aligned and vertically centred in black.
			Label lb = (Label)sender;
			LinearGradientBrush gb = new LinearGradientBrush(lb.ClientRectangle,m_GreenColor,Color.White,LinearGradientMode.Horizontal);
			e.Graphics.FillRectangle(gb,lb.ClientRectangle);
			StringFormat stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Far;
			e.Graphics.DrawString(lb.Text, lb.Font, new SolidBrush(Color.Black), lb.ClientRectangle, stringFormat);
		}

		// NOTE : this function basically wraps the common message display method to to just pass ID.
		private  void UI_DisplayMessage(int nMessage, int nOption)
		{
			// Option 1 shows an information icon; every other option shows an error icon.
			if(nOption == 1)
				MessageBox.Show(GetMessageString(nMessage), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information); 
			else if(nOption == 2)
				MessageBox.Show(GetMessageString(nMessage), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error); 
			else
				MessageBox.Show(GetMessageString(nMessage), AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error); 
		}

		private bool m_ctrlForm_ValidateControl(ValidateEventArgs vldEventArgs)
		{
			// The product validates the value by form and control ID, and the result decides
			// whether the control accepts it.
			return m_clProduct.ValidateData(vldEventArgs.FormName, vldEventArgs.ControlId, vldEventArgs.Value);
		}

		private void m_ctrlForm_DisplayStatusMessage(int nMsgId)
		{
			// Lets the form show a translated status message.
			this.SetStatusMessage(nMsgId);
		}

		private void m_ctrlForm_SendDataToDeviceWithoutFrame(string sCommand)
		{
			// Goes straight to the comm control, so unlike SendToTerminal it does not arm the
			// watchdog or light the TX icon.
			m_clCommCtrl.SendDataToTerminalWithoutFrame(sCommand);
		}

		private bool m_ctrlForm_CheckVariableCondition(string sCondition)
		{
			//There can be multiple conditions seperated by ';'
			string sSharedData;
			StringCollection strcolValues;
			string sOperator;
			// Every ';'-separated condition must hold, unlike GetRefresh, which evaluates each one
			// separately. Placeholders are not replaced here, so names are used as written. An
			// empty or malformed condition throws to the calling form.
			char[] delimiter = new char[1];
			delimiter[0] = ';';
			string[] conditions = sCondition.Split(delimiter);
			for(int i=0; i<conditions.Length; i++)
			{
				// The same parsers as tree refresh, so the same "variable operator value/value"
				// syntax applies.
				GetRefreshDetails(conditions[i], out sSharedData, out strcolValues, out sOperator);
				bool bReturn = this.CheckRefreshCondition(sSharedData , strcolValues, sOperator);
				if(bReturn == false)
					return false;
			}
			return true;
		}

		private void m_ctrlForm_UpdateTable(string sTable)
		{
			// Passes the table name on to the product.
			m_clProduct.UpdateTable(sTable);
		}

		/// <summary>
		/// Compares the selected PAC index as text, so a selected index of 2 matches only "2".
		/// </summary>
		private bool m_ctrlForm_OnPacLoadCompleted(string sPac)
		{
			//PAC - Pac_id for each Pac
			if(this.m_clProduct.PacSelected.ToString() == sPac)
				return true;
			return false;
		}

		private bool m_ctrlForm_OnUnloadForm(string sForm)
		{
			// The product decides whether the form may be unloaded.
			return m_clProduct.UnloadForm(sForm);
		}

		// Callback function invoked when terminal response happens.
		private void evtCommCtrlOnTerminalResponse(int iEvent,byte[] byData,int iLen)
		{
			// Any response counts as a reply: the RX icon lights through the UI thread, the
			// watchdog stops and the RX-off timer restarts. The data is then handed to the
			// product.
			BeginInvoke((MethodInvoker)delegate { m_sbpMisc3.Icon = m_inRXOn; });
			// The watchdog is stopped before the data is processed, so a reply that starts another
			// send can arm it again.
			StopWgtTimer();
			m_RxTimer.Change(100, 0);
			// Process data in BladeProduct class.
			if(m_clProduct != null)
				m_clProduct.ProcessDataFromTerminal(byData, iLen);
		}


		private void m_clCommCtrl_OnEthServerNotFound() 
		{
			// A 1 ms due time makes the watchdog fire almost at once, so a missing Ethernet server
			// goes through the normal timeout-and-disconnect path.
			StartWgtTimer(1);
		}

		

		// Method invoked by using Thread to connect with the terminal.
		private void ConnectToTerminal()
		{
			try
			{
				// Runs on the connect worker. It opens the serial or Ethernet link and writes the
				// connection summary to the status bar. TerminalConnected stays false if the port
				// does not open, which the connect handler then sees.
				string sSettings;
				// The status text joins the serial settings as baud, parity, data bits and stop
				// bits, or the Ethernet settings as address and port, separated by commas.
				if(m_clCommCtrl.SelectEthernet == false)
				{
					sSettings = string.Format("{0},{1},{2},{3}", m_clProduct.BaudRate, m_clProduct.Parity, m_clProduct.DataBits, m_clProduct.StopBits);
				}
				else
				{
					sSettings = string.Format("{0},{1}", m_clProduct.IPAddress, m_clProduct.EthernetPortNumber);
				}

				bool bStatusOK = m_clCommCtrl.OpenPort(m_clCommCtrl.SelectEthernet);

				// On failure it shows a serial or Ethernet message and restores the offline
				// status-bar texts.
				if(bStatusOK == false)
				{
					string sNotAvailable = "";
					if(m_clCommCtrl.SelectEthernet == false)
						sNotAvailable = GetMessageString(150);
					else
						sNotAvailable = GetMessageString(157);
					MessageBox.Show(sNotAvailable, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
					m_sbpMessage.Text = sNotAvailable;
					m_sbpConnect.Text = GetMessageString(MSG_FILE_STATUS);
					m_sbpMisc1.Text = "";
				}
				else
				{
					//Set status bar, message bar and title
					if(m_clCommCtrl.SelectEthernet == false)
					{
						// Serial port 2 shows as "COM2:" followed by the four settings.
						m_sbpMisc1.Text = "COM"+ m_clProduct.SerialPortNumber.ToString() + ":" + sSettings;
						m_sbpMessage.Text = GetMessageString(151);
					}
					else
					{
						m_sbpMisc1.Text = "IP:" + sSettings;
						m_sbpMessage.Text = GetMessageString(159);
					}
					// Records which link type is actually open.
					m_clProduct.IsEthernetConnection = m_clCommCtrl.SelectEthernet;

					// Set before the wait loop, because both the loop and the watchdog check it.
					m_clProduct.TerminalConnected = true;

					// Pumps messages on this thread until IsTerminalReady is true. A missed reply
					// sets it through WgtTimerOnTick, and an Ethernet server not found (or a link
					// the terminal closed) starts that timer with 1 ms. A failed login (52) clears
					// TerminalConnected, which WgtTimerOnTick ignores, so that ends the wait too.
					while(!m_clProduct.IsTerminalReady && m_clProduct.TerminalConnected)
					{
						System.Windows.Forms.Application.DoEvents();
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("Connect Terminal : " + ex.Message);
			}

		}

		// Read necessary data from the terminal and load them in the form.
		// Note : Additonal programmer data need to be added below or call after terminal connected.
		private int AfterTerminalConnect()
		{
			// Lets the product run its post-connect exchange, waits 100 ms and checks that the
			// connected device matches the selected product. On a match it switches every menu,
			// button and field to the connected state and returns NO_ERROR.
			this.Cursor = Cursors.WaitCursor;

			m_clProduct.AfterTerminalConnect();

			//Wait for the terminal to respond
			System.Threading.Thread.Sleep(100);

			// On a mismatch the UI is left unchanged and the wait cursor stays on; the caller
			// resets the cursor and disconnects.
			if(m_clProduct.VerifyConnectedProduct() == false)
			{
				return AppGlobals.PRODUCT_MISMATCH;
			}

			// Connect, Settings, New, Open, the PAC combo and Language are disabled while
			// connected; Disconnect, Read and Write are enabled.
			m_miTerminalConnect.Enabled = false;
			m_miTerminalDisconnect.Enabled = true;
			m_miTerminalRead.Enabled = true;
			m_miTerminalWrite.Enabled = true;
			m_miToolsSettings.Enabled = false;
			m_miFileNew.Enabled = false;
			m_miFileOpen.Enabled = false;
			m_cbPac.Enabled = false;
			m_miToolsLanguage.Enabled = false;

			m_tbbConnect.Enabled = false;
			m_tbbDisconnect.Enabled = true;
			m_tbbRead.Enabled = true;
			m_tbbWrite.Enabled = true;
			m_tbbSettings.Enabled = false;
			m_tbbNew.Enabled = false;
			m_tbbOpen.Enabled = false;

			m_sbpConnect.Text = GetMessageString(MSG_TERMINAL_STATUS);
			// Shows "user (level)", or just the user when the level is blank.
			string sAccess = m_clProduct.AccessLevel.Trim();
			if(sAccess.Length > 0)
				m_txtAccess.Text = m_clProduct.LoginUserName + " (" + sAccess + ")";
			else
				m_txtAccess.Text = m_clProduct.LoginUserName;

			
			// Update form accesslevel.
			m_ctrlForm.AccessLimit = m_clProduct.AccessLimit;

			//Update the PAC
			if(m_cbPac.Items.Count > m_clProduct.PacSelected)
				m_cbPac.SelectedIndex = m_clProduct.PacSelected;

			// The tree is redrawn with the values read from the terminal.
			m_ctrlBladeTree.RefreshTree();

			// No file name applies while connected, so the plain title is used.
			this.UpdateEmptyTitle();
			this.DisplayAccessInfo(true);

			this.Cursor = Cursors.Default;
			return AppGlobals.NO_ERROR;
		}

		/// <summary>
		/// This file is invoked by the PAC to get the files specified to the terminal.
		/// </summary>
		/// <param name="sFileSpec">Filename specification.</param>
		/// <returns>Whether the file got ftp'd or not.</returns>
		public bool GetFileToTerminal(string sFileSpec)
		{
			// The spec is split into parameters by the event processor, and exactly five are
			// required. The FTP server is the product's IP address. The fifth parameter must be
			// "true" or "false" text for Convert.ToBoolean.
			StringCollection strcolParams = new StringCollection();

			m_ProcessEvent.FillArrayList(sFileSpec, ref strcolParams);

			if(strcolParams.Count != 5)
				return false;
			m_FTPFileHandler.FTPServer = this.m_clProduct.IPAddress;
			return m_FTPFileHandler.DownloadFile(strcolParams[0], strcolParams[1], strcolParams[2],strcolParams[3], Convert.ToBoolean(strcolParams[4]));
		}

		/// <summary>
		/// This file is invoked by the PAC to send the files specified to the terminal.
		/// </summary>
		/// <param name="sFileSpec">Filename specification.</param>
		/// <returns>Whether the file got ftp'd or not.</returns>
		public bool SendFileToTerminal(string sFileSpec)
		{
			// Upload counterpart of GetFileToTerminal, with the same five-parameter rule.
			StringCollection strcolParams = new StringCollection();

			m_ProcessEvent.FillArrayList(sFileSpec, ref strcolParams);

			if(strcolParams.Count != 5)
				return false;
			m_FTPFileHandler.FTPServer = this.m_clProduct.IPAddress;
			return m_FTPFileHandler.UploadFile(strcolParams[0], strcolParams[1], strcolParams[2],strcolParams[3], Convert.ToBoolean(strcolParams[4]));
		}

		/// <summary>
		/// Arms the watchdog once; a period of 0 means it does not repeat.
		/// </summary>
		private void StartWgtTimer(int time)
		{
			m_WgtTimer.Change(time, 0);		
		}

		/// <summary>
		/// Disarms both the due time and the period.
		/// </summary>
		private void StopWgtTimer()
		{
			m_WgtTimer.Change(Timeout.Infinite, Timeout.Infinite);	
		}

		private void WgtTimerOnTick(Object state) 
		{
			// Runs on a thread-pool thread. It closes any status window and disarms itself. If the
			// link is already down it just returns; otherwise it reports the timeout and
			// disconnects without quit or form unload.
			if(m_bWgtTimerTick)
				return ;

			try
			{
				m_bWgtTimerTick = true;
				try
				{
					if(frmMessage != null)
						frmMessage.Close();
				}
				catch(Exception)
				{
					;
				}
				StopWgtTimer();
				// A reply that came in, or a disconnect that already happened, makes the tick
				// harmless.
				if(!m_clProduct.TerminalConnected)
				{
					m_bWgtTimerTick = false;
					return ;
				}
				string sMessage = GetMessageString(1937);
			
				MessageBox.Show(this, sMessage, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Releases ConnectToTerminal's wait loop.
				m_clProduct.IsTerminalReady = true;
				// Disconnects without unloading the form or sending quit, since the terminal is
				// not answering.
				m_bUnloadForm = false ;
				DisConnectFromTerminal(false);
				m_bUnloadForm = true ;
				// Releases ShowStatusDialog's loop and reopens the commands.
				m_bReadNecData = true;
				this.Cursor = Cursors.Default ;
			}
			catch(Exception e)
			{
				Console.WriteLine("frmBladeMain WgtTimerOnTick " + e.Message);
			}
			m_bWgtTimerTick = false;
		}
		private void PrnAddReportNode(int ParentNode, int NodeID, string NodeName,bool bChecked)
		{
			// Node IDs are narrowed to short for the ActiveX control, so they must stay within the
			// 16-bit range.
			this.axBladeReport.AddChild((short)ParentNode,(short)NodeID,NodeName,bChecked);
			return;
		}
		/// <summary>
		/// Node ID is narrowed to short in the same way.
		/// </summary>
		private bool PrnGetNodeState(int NodeID)
		{
			return this.axBladeReport.GetCheckState((short)NodeID);
		}
		private void InitializeReports()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmBladeMain));
			// Hidden ActiveX control that the Report object drives for the print dialog and
			// check-box tree. It has to be added to Controls to be hosted. Its initial state comes
			// from the form's resources.
			this.axBladeReport = new AxBLADEREPORTLib.AxBladeReport();
			((System.ComponentModel.ISupportInitialize)(this.axBladeReport)).BeginInit();
			this.axBladeReport.Enabled = true;
			this.axBladeReport.Location = new System.Drawing.Point(144, 128);
			this.axBladeReport.Name = "axBladeReport1";
			this.axBladeReport.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axBladeReport1.OcxState")));
			this.axBladeReport.Size = new System.Drawing.Size(48, 48);
			this.axBladeReport.TabIndex = 0;
			this.axBladeReport.TabStop = false;
			this.axBladeReport.Visible = false;
			this.Controls.Add(this.axBladeReport);
			((System.ComponentModel.ISupportInitialize)(this.axBladeReport)).EndInit();
			
			// The Report pulls all its data through these callbacks: tree pages and fields from
			// the tree control, values and tables from the product and form, and texts from the
			// translator.
			this.m_BladeReport = new Report(this.m_sCurrentDir);
			this.m_BladeReport.AddChildNode += new Report.AddChild(this.PrnAddReportNode);
			this.m_BladeReport.GetMessage += new Report.GetMessageString(this.GetMessageString);
			this.m_BladeReport.GetNodeState += new Report.GetCheckState(this.PrnGetNodeState);
			this.m_BladeReport.GetTareTable += new Report.GetTareDataTable(this.PrnGetTareTable);
			this.m_BladeReport.GetReportTreePath += new Report.GetPrintReportTreePath(this.PrnGetPrintReportTreePath);
			this.m_BladeReport.GetProductPath += new Report.GetProductxmlPath(this.PrnGetProductPath);
			this.m_BladeReport.GetSetupPageCount += new Report.GetTabPageCount(this.PrnGetTabPageCount);
			this.m_BladeReport.GetTabPageFields +=new Report.GetTabFields(PrnGetSetupTreeFields);
			this.m_BladeReport.GetParamValuePair +=new Report.GetParameterValuePair(PrnGetParamValuePair);
			this.m_BladeReport.GetPageName +=new Report.GetTabPageName(PrnGetTabPageName);
			this.m_BladeReport.GetProductString +=new Report.GetProductName(PrnGetProductName);
			this.m_BladeReport.GetVersionString +=new Report.GetVersionNumber(PrnGetVersionnumber);
			this.m_BladeReport.GetNotesInfo +=new Report.GetNotes(PrnGetNotes);
			this.m_BladeReport.GetTemplates +=new Report.GetTemplateData(PrnGetTemplateData);
			this.m_BladeReport.GetPacString +=new Report.GetPacName(PrnGetPacName);
			// Initialize runs only after every callback is attached.
			this.m_BladeReport.Initialize();
		}
		private string PrnGetPrintReportTreePath()
		{
			// The product supplies the report tree path.
			return this.m_clProduct.GetPrintReportTreePath();
		}
		private string PrnGetProductPath()
		{
			// Product folder, already joined to the executable folder.
			return this.m_clProduct.ProductPath;
		}
		private DataTable PrnGetTareTable( int TableID, string szFileName )
		{
			// The product returns the requested table for the given file.
			return this.m_clProduct.GetPrintDataTable( TableID, szFileName );
		}
		private int PrnGetTabPageCount()
		{
			// Page count comes from the tree control.
			return this.m_ctrlBladeTree.GetTabPageCount();
		}
		private DataRow[] PrnGetSetupTreeFields(int nTabPage)
		{
			// Field rows of one setup page, as the tree control holds them.
			return this.m_ctrlBladeTree.GetSetupTreeFieldInfo(nTabPage);
		}
		private string PrnGetTabPageName(int nTabPage)
		{
			// Page name comes from the tree control.
			return this.m_ctrlBladeTree.GetTabPageName(nTabPage); 
		}
		private DataTable PrnGetParamValuePair( DataRow dFormInfo )
		{
			// Fills the print table of one form. Rows whose refresh result would hide or disable
			// them are removed, unless the product says they must always be reported. Every other
			// row gets the variable's current value.
			DataTable dTemp = m_ctrlForm.GetPrintTable(dFormInfo);
			if(dTemp != null)
			{
				string strVarid,strVarVal,sRefCond,sRefAction;
				DataRowCollection drRows = dTemp.Rows;
				for(int i=0;i<drRows.Count;i++)
				{
					strVarid = drRows[i][PRINT_SDVAR].ToString();
					sRefCond = drRows[i][PRINT_REFRESHCOND].ToString();
					sRefAction = drRows[i][PRINT_REFRESHACT].ToString();

					// Rows with no refresh action are always kept.
					if(sRefAction.Trim().Length > 0)
					{
						if(!m_clProduct.IsReportMustDisplay(strVarid))
						{
							// Evaluated at repetition 0, like form controls.
							RefreshType eRefType = this.evt_GetControlRefresh(sRefCond, sRefAction);

							switch(eRefType)
							{
								case RefreshType.REFRESH_DISABLE:
								case RefreshType.REFRESH_DISABLEANDRELOAD:
								case RefreshType.REFRESH_HIDE:
								case RefreshType.REFRESH_HIDEANDDISABLE:
								case RefreshType.REFRESH_SHOWANDDISABLEANDRELOAD:
								case RefreshType.REFRESH_SHOWANDDISABLE:
									drRows[i].Delete();
									// Stepping i back assumes Delete removed the row from Rows at
									// once, which DataTable does for rows still in the Added
									// state.
									i--;
									continue;
							}
						}
					}
					// The value passed is false, so the report gets the variable's ID value rather
					// than its display text.
					strVarVal = m_clProduct.GetCurrentValue(strVarid,false);
					drRows[i][PRINT_VALUE] = strVarVal;
				}
				// Commits the deletions and value changes before the table goes to the Report.
				dTemp.AcceptChanges();
			}
			return dTemp;
		}
		private string PrnGetProductName()
		{
			// Product name for the report header.
			return this.m_clProduct.ProductName;
		}
		private string PrnGetVersionnumber()
		{
			// Product version for the report.
			return this.m_clProduct.ProductVersion;
		}
		private string PrnGetNotes()
		{
			// Notes as last stored by the Notes panel or loaded with the data.
			return this.m_clProduct.Notes;
		}
		private string PrnGetPacName()
		{
			// PAC name as the product reports it.
			return this.m_clProduct.PacName;
		}
		private DataTable PrnGetTemplateData()
		{
			// The product supplies the template table.
			return m_clProduct.GetTemplateTable();
		}

		// Set page attribute.
		private void evtMenuFilePageSetupOnClick(object sender, System.EventArgs e)
		{
			try
			{
				// Errors from page setup are shown rather than thrown.
				this.m_BladeReport.ShowPageSetup();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		// Show Header/Footer dialog.
		private void m_miViewHeaderFooter_Click(object sender, System.EventArgs e)
		{
			// The dialog gets the executable folder and the translator callback.
			HeaderFooterDialog hfdTemp = new HeaderFooterDialog(m_sCurrentDir);
			hfdTemp.GetMessage+=new HeaderFooterDialog.GetMessageString(this.GetMessageString);
			hfdTemp.ShowDialog();
		}

		// Refreshes the translated label texts of the main UI.
		private void RefreshMainUI()
		{
			// Retranslates the three product-panel labels after a language change.
			lblProduct.Text = GetMessageString(146) + " :";
			lblUser.Text = GetMessageString(1856) + " :";
			m_lblAccess.Text = GetMessageString(1146) + " :";
		}

		// Method gets invoked when a resize happens.
		// Note : Since the percentage calculations are difficult, to make the UI work on all the resolutions
		// resetting the screen for resizing.
		protected override void OnSizeChanged(EventArgs e) 
		{ 
			//Redesign the Menu items to fit into Picture and Text layout

			if(m_ctrlMenu != null)
			{
				// Runs from the first size set in InitializeComponent onward, before most controls
				// exist, so every block tests for null. The tree is sized first, the product panel
				// from the tree, the UI panel from both, and the overlays from the UI panel.
				m_ctrlMenu.RedrawItems();
			}

			//Redesign the tree to fit with the screen size
			//Note : Scale the panel first and then the tree.
			if(m_pnlTree != null)
			{
				// Unlike CreateTreePanel, the top is a fixed 50 px and the height uses
				// TOOLBAR_HEIGHT rather than the toolbar's measured height.
				m_pnlTree.Location = new Point(10, 50);
				int nWidth = (int)(this.Width * 0.4);
				int nHeight = (int)(this.ClientRectangle.Height - (TOOLBAR_HEIGHT + m_ctrlStatusBar.Height + 20));
				m_pnlTree.Size = new Size(nWidth, nHeight);
				if(m_ctrlBladeTree != null)
				{
					m_ctrlBladeTree.Location = new Point(0, 0);
					m_ctrlBladeTree.Size = new Size(m_pnlTree.Size.Width, m_pnlTree.Height); 
				}

			}

			// Redesign the Product panel first and all other panels.
			if(m_pnlProduct != null)
			{
				// For an 800 px form with a 320 px tree, the panel sits at x = 340 and is 445 px
				// wide.
				m_pnlProduct.Location = new Point(m_pnlTree.Width + 20, m_pnlTree.Top);
				m_pnlProduct.Size = new Size(this.Width - m_pnlTree.Width - 35, 55);
			}
			if(m_pnlUI!=null)
			{
				// Resizing the UI panel raises m_pnlUI_SizeChanged, which resizes the hosted form.
				m_pnlUI.Location = new Point(m_pnlProduct.Left, m_pnlProduct.Top + m_pnlProduct.Height + 10);
				m_pnlUI.Size = new Size(this.Width - m_pnlTree.Width - 35, m_pnlTree.Height - m_pnlProduct.Height - 10);
			}
			if(m_pnlInfo != null)
			{
				int nHorzSpace = 12;
				m_pnlInfo.Location = new Point(m_pnlUI.Left, m_pnlUI.Top);
				m_pnlInfo.Size = new Size(m_pnlUI.Width, m_pnlUI.Height);
				btnClose.Location = new Point((m_pnlInfo.Width - btnClose.Width)/2 ,m_pnlInfo.Height - btnClose.Height - nHorzSpace);
				m_lbInfo.Size = new Size(m_pnlInfo.Width -4, m_pnlInfo.Height - btnClose.Height - 2*nHorzSpace);
			}
			if(m_pnlNotes != null)
			{
				int nHorzSpace = 12;
				m_pnlNotes.Location = new Point(m_pnlUI.Left, m_pnlUI.Top);
				m_pnlNotes.Size = new Size(m_pnlUI.Width, m_pnlUI.Height);
				btnNotesClose.Location = new Point((m_pnlNotes.Width - btnNotesClose.Width)/2 ,m_pnlNotes.Height - btnNotesClose.Height - nHorzSpace);
				m_txtNotes.Size = new Size(m_pnlNotes.Width - 4, m_pnlNotes.Height - btnNotesClose.Height - 2*nHorzSpace);
			}
			// Invalidating the whole bounds repaints the form background behind the moved panels.
			base.OnSizeChanged(e); 
			this.Invalidate(this.Bounds);
		}

		// Method gets trigerred when product panel is resized and recalculates all the sizes and redraws.
		private void m_pnlProduct_SizeChanged(object sender, System.EventArgs e)
		{
			// Repeats the percentage layout of CreateProductPanel whenever the panel changes size.
			if(m_pnlProduct != null)
			{
				lblProduct.Location = new Point(1, m_pnlProduct.ClientRectangle.Height * 4/100);
				lblProduct.Size = new Size(m_pnlProduct.ClientRectangle.Width * 20/100, m_pnlProduct.ClientRectangle.Height * TOOLBAR_HEIGHT/100);
				lblProduct.Update();
			
				m_cbProduct.Location = new Point(m_pnlProduct.ClientRectangle.Width* 22/100,m_pnlProduct.ClientRectangle.Height * 4/100);
				m_cbProduct.Size = new Size(m_pnlProduct.ClientRectangle.Width * TOOLBAR_HEIGHT/100,m_pnlProduct.ClientRectangle.Height * TOOLBAR_HEIGHT/100);
				m_cbProduct.Update();

				lblUser.Size = new Size(m_pnlProduct.ClientRectangle.Width*20/100,m_pnlProduct.ClientRectangle.Height*TOOLBAR_HEIGHT/100);
				lblUser.Location = new Point(1, m_pnlProduct.ClientRectangle.Height * 53/100);
				lblUser.Update();
				m_cbPac.Size = new Size(m_pnlProduct.ClientRectangle.Width*27/100,m_pnlProduct.ClientRectangle.Height* TOOLBAR_HEIGHT/100);
				m_cbPac.Location = new Point(m_pnlProduct.ClientRectangle.Width * 22/100,m_pnlProduct.ClientRectangle.Height * 53/100);
				m_cbPac.Update();
				pbFile.Size = new Size(25, 25);
				pbFile.Location = new Point(m_pnlProduct.Width - (pbFile.Width+7), m_pnlProduct.ClientRectangle.Height * 4/100);
				pbFile.Update();
				pbInfo.Size = new Size(25, 25);
				pbInfo.Location = new Point(m_pnlProduct.Width - (2*(pbFile.Width+7)), m_pnlProduct.ClientRectangle.Height * 4/100);
				pbInfo.Update();

				// Here the access label is at 45% and its box at 61% of the width. For a 500 px
				// client that gives a label at x = 225, 75 px wide, and a box at x = 305, 150 px
				// wide.
				m_lblAccess.Location = new Point(m_pnlProduct.ClientRectangle.Width * 45/100, m_pnlProduct.ClientRectangle.Height * 55/100);
				m_lblAccess.Size = new Size(m_pnlProduct.ClientRectangle.Width*15/100,m_pnlProduct.ClientRectangle.Height*TOOLBAR_HEIGHT/100);
				m_lblAccess.Update();

				m_txtAccess.Size = new Size(m_pnlProduct.ClientRectangle.Width*30/100,m_pnlProduct.ClientRectangle.Height*TOOLBAR_HEIGHT/100);
				m_txtAccess.Location = new Point(m_pnlProduct.ClientRectangle.Width * 61/100, m_pnlProduct.ClientRectangle.Height * 55/100);
				m_txtAccess.Update();

				m_pnlProduct.Update();
				m_pnlProduct.Invalidate();
			}
		}
		// Method gets trigerred when UI panel is resized and recalculates all the sizes and redraws.
		private void m_pnlUI_SizeChanged(object sender, System.EventArgs e)
		{
			// The handler is attached after the panel's first size is set, and m_ctrlForm is
			// created in the same method, so it exists whenever this runs.
			m_ctrlForm.ResizeForm();
		}

		// Method to enable/disable Form controls operation.
		public void EnableFormOperations(bool bEnable)
		{
			// Lets other classes set the gate that blocks save, read, write and tree selection.
			m_bReadNecData = bEnable == true?true:false;
		}

		private void m_ctrlForm_OnCommTimeOutEvent()
		{
			// Form-side timeouts use the watchdog's disconnect path with a 1 ms delay.
			StartWgtTimer(1);
		}

		// Returns the loaded product name
		private string GetLoadedProduct(string sFileName)
		{
			// Reads the Product value from the Header table of an encrypted .bcf. Returns an empty
			// string when decryption fails, the table is missing or reading throws.
			string sLoadedProduct = "";
			try
			{
				DataSet dsBladeConstantDetails = new DataSet();

				bool bOK = FormUtils.DecryptFile(dsBladeConstantDetails,sFileName);
				if(!bOK)
					return "";

				// The first Header row is used. A table without rows throws, and the catch turns
				// that into an empty result.
				DataTable headerInfo = dsBladeConstantDetails.Tables["Header"];
				if(headerInfo == null)
					return "";
				sLoadedProduct = headerInfo.Rows[0]["Product"].ToString();
				return sLoadedProduct;
			}
			catch(Exception e)
			{
				Console.WriteLine("frmBladeMain GetLoadedProduct " + e.Message);
				sLoadedProduct = "";
			}
			return sLoadedProduct;
		}
	}
}
