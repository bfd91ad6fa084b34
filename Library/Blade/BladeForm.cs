namespace Blade {
    #region Using directives

    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Data;
    using AxBLADEWEIGHTDISPLAYLib;
    
    #endregion

	/// <summary>
	/// Summary description for BladeForm.
	/// </summary>
    public partial class BladeForm {

		#region Constants

		//form control type
		private const int LABELFONT = 11;

		//Form print datatable column names
		private const string PRINT_VARNAME = "VariableName";
		private const string PRINT_VALUE = "Value";
		private const string PRINT_SDVAR = "SDVariable";
		private const string PRINT_SDVALUE = "SDValue";
		private const string PRINT_REFRESHCOND = "Condition";
		private const string PRINT_REFRESHACT = "Action";
		private const string PRINT_STATE = "State";

		//message box icons
		public const int MESSAGEBOX_EXCLAMATION = 0;
		public const int MESSAGEBOX_INFORMATION = 1;
		public const int MESSAGEBOX_ERROR = 2;

		//Panel button factors
		private const int PANELBUTTON_COUNT = 5;
		private const int PANELBUTTON_FACTOR = 8;
		private const int SCREEN_MID_POS_PERCENT = 50;

		//used for label auto aligning
		private const int LABEL_APAPT_HT = 5;

		//node table names
		private const string constDataTableName = "Node";
		private const string constColNameNode = "Name";
		private const string constColNamePrintNode = "PrintName";
		private const string constColNameIcon = "Icon";
		private const string constColNameAccessLevel = "AccessLevel";
		private const string constColNameUniqueId = "ID";
		private const string constColNameChild = "ChildIDs";
		private const string constColNameEnabled = "Enabled";
		private const string constColNameShow = "Show";
		private const string constColNameForm = "FormName";
		private const string constColNameFunction = "FuncName";
		private const string constColNameCallOrder = "CallingOrder";
		private const string constColNameToolTip = "ToolTip";
		private const string constColNameCreated = "Created";
		private const string constColNameNodeId = "NodeId";
		private const string constColNameParentId = "ParentId";
		private const string constColNameItemCount = "ItemNoFromParent";
		private const string constColNameNodeRepeatation = "NodeRepeatation";
		private const string constColNameTreeNode = "TreeNode";
		private const string constColNameRefresh = "Refresh";
		private const string constColNameRepeatingNode = "RepeatingNode";
		private const string colnameGroupId = "ID";

		#endregion

		#region Private Variables

		private Panel m_pBladeUI;

		private int m_nControls = 0;

		private int m_nComboCount = -1;
		private int m_nEditCount = -1;
		private int m_nButtonCount = -1;
		private int m_nWeightCount = -1;

		private int m_nAvailableHeight = 0;

		private string m_sFormId;
		private string m_sFormTitle;

		private string m_sValidateString = "";

		//used to work out the total height of the panel
		//after drawing the controls
		private int m_nPanelHeight = 0;

        //list mode data members
        private bool m_bIsTableMode = false;
        private bool m_bIsEditMode = false;
        private bool m_bIsToBeEditMode = false;
        private string m_sTableForm = "";

        private byte m_byAccessLimit = 4;
        private bool m_bIsRestricted = false;

        ArrayList m_saParametersVariables;
        ArrayList m_saParameterValues;
        LocalVariables[] m_LocalVariables;

		//keeps track of whether controls would be autoligned
		private bool m_bAutoAlign;

		private FormEventArgs m_OnLoadArgs;
		private FormEventArgs m_OnUnLoadArgs;

		private BladeButton[] m_PanelButton;
		private ImageList m_PanelButtonImages;

		private Control[] m_FormControls;
		private Label m_lblFrmTitle;

		private  DataTable m_dtPrintTable;

		private string m_sIconDir;
		private string m_sProductDir;
		private string m_sXMLFileName;

		private ToolTip m_PanelBtnToolTip;
		private Panel m_pControlPanel;
		private Font m_LabelFont;

		#endregion

		#region Events

        public event GetNodeNameHandler GetNodeName;

		public event UpdateTableHandler UpdateTable;

		public event FormEventsHandler OnFormsEvent;

		public event ControlEventsHandler OnControlsEvent;

		public event LocalEventsHandler OnLocalEvent;

		public event ButtonEventsHandler OnButtonEvent;

		public event PacLoadedHandler OnPacLoadCompleted;

		public event CommTimeOutEvent OnCommTimeOutEvent;
		
		public event ControlRefreshHandler GetControlRefresh;

		public event GetRangeValueHandler GetRangeValue;

		public event GetRangeValueHandler GetEnumRangeValue;

		public event GetAllValuesHandler GetAllValues;

		public event GetValueHandler GetValue;

		public event GetDisplayValueHandler GetDisplayValue;

		public event DisplayMessageHandler DisplayMessage;
		
		public event DisplayStatusMessageHandler DisplayStatusMessage;

		public event SendDataToDeviceHandlerWithoutFrame SendDataToDeviceWithoutFrame;

		public event ValidateEvent ControlValidating;

		public event CheckVariableConditionHandler CheckVariableCondition;

        public event UnloadFormHandler OnUnloadForm;

		#endregion

		#region Private Functions

		//Create a data table in the FormName.blade ResourceUnlock structure
		private void CreatePrintTable()
		{
			// Columns are added in this fixed order, and rows are later set by column name, so
			// only the name constants need to stay stable.
			m_dtPrintTable = new DataTable("Print Table");
			m_dtPrintTable.Columns.Add(PRINT_VARNAME,Type.GetType("System.String"));
			m_dtPrintTable.Columns.Add(PRINT_VALUE,Type.GetType("System.String"));
			m_dtPrintTable.Columns.Add(PRINT_REFRESHCOND,Type.GetType("System.String"));
			m_dtPrintTable.Columns.Add(PRINT_REFRESHACT,Type.GetType("System.String"));
			m_dtPrintTable.Columns.Add(PRINT_SDVAR,Type.GetType("System.String"));
			m_dtPrintTable.Columns.Add(PRINT_SDVALUE,Type.GetType("System.String"));
			m_dtPrintTable.Columns.Add(PRINT_STATE,Type.GetType("System.String"));
		}
		
		#endregion

		#region Public Methods

		public BladeForm(Panel fpPnl, string sProductdir, string fsIconDir) {

			// With no host panel nothing is initialised, leaving the print table and child
			// controls null; later calls such as GetPrintTable then fail.
			if (fpPnl == null)
				return;

			m_pBladeUI = fpPnl;
			m_sProductDir = sProductdir;

		    m_sIconDir = fsIconDir;
		
			m_bAutoAlign = false;

            m_pControlPanel = new Panel();
			m_lblFrmTitle = new Label();

			// Calculate the portion of the form reserved for the control panel.
			int iPanelButtonHeight = m_pBladeUI.Height/PANELBUTTON_FACTOR;

			// The available height for the form is the total height - button 
			// panel height - title label height.
			m_pBladeUI.SuspendLayout();
			// This uses the label's default height, taken before its size is set from the measured
			// text below.
			m_nAvailableHeight = m_pBladeUI.Height - iPanelButtonHeight - m_lblFrmTitle.Height;
            Graphics g = m_pBladeUI.CreateGraphics();
            // Measuring a string with ascenders and descenders gives a full line height for the
            // current font; the title is this plus 10 px.
            SizeF tMeasureSizeF = g.MeasureString("AglWM", m_pBladeUI.Font);
            Size tMeasureSize = tMeasureSizeF.ToSize();
            g.Dispose();

			//Set the label properties      
			m_lblFrmTitle.Font = new Font( m_lblFrmTitle.Font.FontFamily, LABELFONT, FontStyle.Bold, m_lblFrmTitle.Font.Unit, m_lblFrmTitle.Font.GdiCharSet, m_lblFrmTitle.Font.GdiVerticalFont);
			m_lblFrmTitle.Location = new Point(0, 0);
			m_lblFrmTitle.Size = new Size( m_pBladeUI.Width, tMeasureSize.Height+10);
			m_lblFrmTitle.Text = "";
			m_lblFrmTitle.TextAlign = ContentAlignment.MiddleCenter;
			// SCREEN_MID_POS_PERCENT is used here only as the red component of the title colour
			// (50).
			m_lblFrmTitle.BackColor = Color.FromArgb(SCREEN_MID_POS_PERCENT, 60, 141);
			m_lblFrmTitle.ForeColor = Color.White;
			m_lblFrmTitle.TabStop = false;
			// The title is hidden until a form is shown.
			m_lblFrmTitle.Visible = false;

			// Assign the paint event.
			m_lblFrmTitle.Paint += new PaintEventHandler(m_lblFrmTitle_OnPaint);

			m_pControlPanel.Font = m_pBladeUI.Font;
			m_pControlPanel.Location = new Point(2,m_lblFrmTitle.Height+2);
			// 4 px less than the available height leaves a 2 px margin above and below, matching
			// the offset of 2 in the location.
			m_nPanelHeight = m_nAvailableHeight - 4;
			m_pControlPanel.Size = new Size(m_pBladeUI.Width, m_nPanelHeight);
			m_pControlPanel.BackColor = m_pBladeUI.BackColor;			
			m_pControlPanel.TabIndex = 2;

			//create the larger label font
			m_LabelFont = new Font(m_pBladeUI.Font.FontFamily, LABELFONT, m_pBladeUI.Font.Style, m_pBladeUI.Font.Unit, m_pBladeUI.Font.GdiCharSet, m_pBladeUI.Font.GdiVerticalFont);


			// false skips an immediate relayout; the controls are added after this call.
			m_pBladeUI.ResumeLayout(false);
      
			//add these to the main panel
			m_pBladeUI.Controls.Add(m_lblFrmTitle);
			m_pBladeUI.Controls.Add(m_pControlPanel);
      
			CreatePrintTable();
		}



		/// <summary>	
		///		Returns a print table
		///		
		///		Pass the FormInfo from the "App" table
		/// </summary>
		/// <param name="dFormInfo"></param>
		/// <returns></returns>
		public DataTable GetPrintTable(DataRow dFormInfo)
		{
			// Forms live directly under the product directory; the file name comes from the node
			// row's FormName column, so a missing form surfaces only as the null return below.
			string sFileLocation = String.Format("{0}\\{1}",m_sProductDir,dFormInfo[constColNameForm].ToString());

			string sValue,sSDInfo,sAlarmTxt;
			string sRefreshCon="",sRefreshAct="";
	    
			string[] sTemp = new string[5];

			//GET NODE NUMBER OF THE CURRENT FORM AND PASS IT 
			//TO LOCALVARIABLES FUNCTIONS
			//FOR REPEATING NODES
			string sCurNodeNum = dFormInfo[constColNameNodeRepeatation].ToString();
			// A repeat number of "0" marks a non-repeating node and becomes empty, so no parameter
			// value is added for it and ReplaceParameters has nothing to substitute.
			if(sCurNodeNum.Trim() == "0")
				sCurNodeNum = "";

			// The table is a single reused instance, so each call wipes the previous form's rows;
			// a caller holding an earlier result sees it emptied or refilled.
			m_dtPrintTable.Rows.Clear();
			try
			{

				//	Each form should have its own set of LocalVariables

				m_saParametersVariables = new ArrayList();
				m_saParameterValues = new ArrayList();

				//Clear out the array of localvariabes
				m_LocalVariables = null;

				// Any failure from here on, such as a bad decrypt, a missing table or fewer
				// Control rows than ControlCount, is caught below and turns into a null return
				// instead of a partial table.
				DataSet dsResUnlockInfo = new DataSet("PrintTable");
				FormUtils.DecryptFile(dsResUnlockInfo, sFileLocation);


				//Get the parameters & variables for the Node's form

				string sTemp1 = dsResUnlockInfo.Tables["FormProperties"].Rows[0]["Parameters"].ToString();
				// Parameters and values are kept per form, so both lists are rebuilt on every call
				// rather than carried over from the last form.
				m_saParametersVariables.Clear();
				FormUtils.FillArrayList(sTemp1,ref m_saParametersVariables);

				//some forms do not have group parameters
				//some forms have group parameters
				m_saParameterValues.Clear();
				if(sCurNodeNum!=null)
					FormUtils.FillArrayList(sCurNodeNum,ref m_saParameterValues);

				DataTable dt = dsResUnlockInfo.Tables["FormProperties"];
				// ControlCount drives the loop and is trusted to match the row counts of the
				// Control, controltype and refresh tables; a larger count throws and the whole
				// call returns null.
				m_nControls = Convert.ToInt32(dt.Rows[0]["ControlCount"]);


				for(int nControl=0;nControl<m_nControls;nControl++)
				{ 
					sSDInfo = dsResUnlockInfo.Tables["Control"].Rows[nControl]["Id"].ToString();
					// The device variable id may hold parameter placeholders that are filled from
					// the node's repeat number before it is printed.
					ReplaceParameters(ref sSDInfo,0);

					sTemp[0] = dsResUnlockInfo.Tables["controltype"].Rows[nControl]["type"].ToString();
					sTemp[0] = sTemp[0].Trim().ToLower();
					// Only value-holding controls are printed: an empty type and display-only or
					// action types are skipped.
					if(sTemp[0]!=""
						&& sTemp[0]!="static" 
						&& sTemp[0]!="button" 
						&& sTemp[0]!="listcontrol" 
						&& sTemp[0]!="checkbox" 
						&& sTemp[0]!="picturebox"  
						&& sTemp[0]!="softkeybox" 
						&& sTemp[0]!="weightdisplay")
					{  
						sValue = dsResUnlockInfo.Tables["Control"].Rows[nControl]["label"].ToString();

                        // Controls without a label are left out, so an unlabeled edit control
                        // never appears in the print table.
                        if (sValue.Length > 0)
                        {
                            sAlarmTxt = sValue;

                            //Get the Refresh and the condition only if it is hidden or unhidden
                            DataTable dtRefresh = dsResUnlockInfo.Tables["refresh"];

                            // Condition and action are passed by reference and reused across
                            // iterations, so a control gets whatever GetConditionAction leaves in
                            // them.
                            GetConditionAction(dtRefresh, nControl, ref sRefreshCon, ref sRefreshAct);

                            ReplaceParameters(ref sRefreshCon, 0);

                            // Only the name, device variable, condition and action columns are
                            // filled; Value, SDValue and State stay DBNull here.
                            DataRow drNew = m_dtPrintTable.NewRow();
                            drNew[PRINT_VARNAME] = sAlarmTxt;
                            drNew[PRINT_SDVAR] = sSDInfo;
                            drNew[PRINT_REFRESHCOND] = sRefreshCon;
                            drNew[PRINT_REFRESHACT] = sRefreshAct;
                            m_dtPrintTable.Rows.Add(drNew);
                        }
                    }
				}
				
			}
			catch(Exception e)
			{
				// Errors are only written to the console; callers must treat null as failure.
				System.Console.WriteLine("BladeForm GetPrintTable "+e.Message);
				return null;
			}
			
			return m_dtPrintTable;

		}

		public string ProductDirectory
		{
            set { m_sProductDir = value; }
            get { return m_sProductDir; }
		}

		public string XMLFileName
		{
			get { return m_sXMLFileName; }
		}
		
		public string IconDirectory
		{
            set { m_sIconDir = value; }
            get { return m_sIconDir; }
		}
		/// <summary>
		/// Rebuilds the title label with the same settings as the constructor but docked to the
		/// top. Each call adds another Paint handler and adds the label to the host again.
		/// </summary>
		private void CreateTitleLabel()
		{

			m_pBladeUI.SuspendLayout();
        
            Graphics g = m_pBladeUI.CreateGraphics();
            SizeF tMeasureSizeF = g.MeasureString("AglWM", m_pBladeUI.Font);
            Size tMeasureSize = tMeasureSizeF.ToSize();
            g.Dispose();

			//Set the label properties
			m_lblFrmTitle.Dock = DockStyle.Top;
			m_lblFrmTitle.Font = new Font( m_lblFrmTitle.Font.FontFamily, LABELFONT, FontStyle.Bold, m_lblFrmTitle.Font.Unit, m_lblFrmTitle.Font.GdiCharSet, m_lblFrmTitle.Font.GdiVerticalFont);
			m_lblFrmTitle.Location = new Point(0, 0);
			m_lblFrmTitle.Size = new Size( m_pBladeUI.Width, tMeasureSize.Height+10);
			m_lblFrmTitle.Text = "";
			m_lblFrmTitle.TextAlign = ContentAlignment.MiddleCenter;
			m_lblFrmTitle.BackColor = Color.FromArgb(SCREEN_MID_POS_PERCENT, 60, 141);
			m_lblFrmTitle.ForeColor = Color.White;
			m_lblFrmTitle.TabStop = false;
			m_lblFrmTitle.Visible = false;

            // Assign the paint event.
            m_lblFrmTitle.Paint += new PaintEventHandler(m_lblFrmTitle_OnPaint);

			m_pBladeUI.ResumeLayout(false);
      
			//add these to the main panel
			m_pBladeUI.Controls.Add(m_lblFrmTitle);
		}
        
		/// <summary>
		/// Creates the panel buttons and their associated events
		/// </summary>
		private void CreatePanelButtons() {
			// Create the button icons.
			m_PanelButtonImages = new ImageList();
			m_PanelButtonImages.ImageSize = new Size(32,32);

			// Suspend the layout function.
			m_pBladeUI.SuspendLayout();
      
			// Calculate the height of the panel buttons.
			int nHeight = m_pBladeUI.Height/PANELBUTTON_FACTOR;
      
			// Calculate the width of the panel buttons;
			int nWidth = m_pBladeUI.Width/PANELBUTTON_COUNT;
      
			// Set the top & left vaiables for where
			// we would be positioning our buttons.
			int nLeft = 2;
			// The buttons sit flush with the bottom edge of the host panel.
			int nTop = m_pBladeUI.Height-nHeight;
      
			//Do the buttons
			m_PanelButton = new BladeButton[PANELBUTTON_COUNT];

			for(int nCount = 0; nCount < PANELBUTTON_COUNT; nCount++) {
        
				m_PanelButton[nCount] = new BladeButton();

				// The button is attached to the host before being positioned and sized.
				m_PanelButton[nCount].AddToPanel(m_pBladeUI);

				m_PanelButton[nCount].Location = new Point(nLeft, nTop);
				// Each step is one pixel less than the width, so neighbouring buttons overlap by
				// one pixel and share a border line.
				nLeft += nWidth-1;

				m_PanelButton[nCount].Name = "pnlBtn"+nCount;
				if(nCount ==  (PANELBUTTON_COUNT-1)) { 
					// Make the last panel button narrower to avoid a 
					// blank line at the right edge of control panel.
					nWidth--;
				}
				m_PanelButton[nCount].Size = new Size(nWidth,nHeight);
				m_PanelButton[nCount].TabIndex = nCount;
				m_PanelButton[nCount].Text = "";
				m_PanelButton[nCount].FlatStyle = System.Windows.Forms.FlatStyle.Flat;
				// Buttons start disabled and hidden; a form has to enable and show the ones it
				// uses.
				m_PanelButton[nCount].Enabled = false;
				m_PanelButton[nCount].ImageList = m_PanelButtonImages;
				m_PanelButton[nCount].Visible = false;

				// Get an event from the BladeButton class telling us that the button has been clicked.
				m_PanelButton[nCount].OnButtonClick += new BladeButton.ButtonClickEvent(OnButtonClick);

				// Start the button numbering at two higher than the focus control for the control panel.
				m_PanelButton[nCount].TabIndex = nCount+2;
			}

			// Resume Layout.
			m_pBladeUI.ResumeLayout(false);

		}

		#endregion

	}
}
