/*
 * Shows and edits the properties of one record in a templates DataTable that the host supplies
 * through delegates, laying out only the controls that the record's type needs. OnRecordSelected
 * stores the row index, ResizeControls shows and places the controls for the row's Type column,
 * and UpdateFields_From_XML copies the row's columns into them. In edit mode (ReadOnly false),
 * Save or the Return key runs UpdateFields_To_XML. That method reads the controls, checks them
 * through the host's ValidateInputData and Check_with_template callbacks, writes the row back,
 * commits it and asks the host to write the records out. Cancel or Escape reloads the row from the
 * table. All display text comes from GetMessageString, so the host must set that delegate and
 * GetDataTable before it selects a record.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.Resources;
using RenreVex.Windows.FlickerFreeControls;

namespace TemplateEditor 
{
	/// <summary>
	/// The members share m_nActiveIndex, the row being shown, and m_bReadOnly, which decides
	/// whether the edit controls are enabled and whether Save and Cancel are visible; every handler
	/// reads the row fresh through GetDataTable rather than keeping a copy.
	/// </summary>
	public class PropertiesEditor : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		private Captionbar Captionbar;
		private FlickerFreePanel ContainerPanel;
		private Label AlignmentLabel,RecordLenLabel;
		private ComboBox AlignmentCombo;
		private System.Windows.Forms.TextBox RecordLenEdit,RepeatEdit;
		private System.Windows.Forms.Label RepeatLabel,TextLabel;
		private System.Windows.Forms.TextBox TextEdit;
		private System.Windows.Forms.ComboBox cbnSpecialChar;
		private System.Windows.Forms.Button SaveButton,CancelButton;
		/// <summary>
		/// Defaults to true. When it is false, switching a RECORD_TYPE_LINE record into edit mode
		/// ticks the end-of-line box in the ReadOnly setter.
		/// </summary>
		private bool m_bWrap = true;
		private System.Windows.Forms.TextBox RemoteEdit;
		private System.Windows.Forms.Label SharedDataDescLabel;
		private System.Windows.Forms.Label SharedDataDesc;
		/// <summary>
		/// Row index into the table returned by GetDataTable, with -1 meaning no record is
		/// selected. Each handler checks it against the current row count and returns early when it
		/// is out of range.
		/// </summary>
		private int m_nActiveIndex;
		/// <summary>
		/// Starts true, so Create_Controls builds every child disabled. Only the ReadOnly setter
		/// changes it later.
		/// </summary>
		private bool m_bReadOnly;
		private CheckBox EndofLineButton,LeadZeroButton ;
		/// <summary>
		/// Caption colours used while the control does not have focus; OnGotFocus replaces them
		/// with m_MTBlueColor and yellow text, and OnLostFocus restores these values.
		/// </summary>
		private Color m_CaptionBackColor = Color.Green;
		private Color m_CaptionForeColor = Color.Black;
		private Color m_MTGreenColor = Color.FromArgb(91,191,26);
		private Color m_MTBlueColor = Color.FromArgb(24,52,135);
		/// <summary>
		/// Multiline box that shows the Data text of an error record; it is laid out only for
		/// RECORD_TYPE_ERROR.
		/// </summary>
		private TextBox ErrorLabel;
		/// <summary>
		/// True only while ContainerPanel_SizeChanged runs ResizeControls. It stops a relayout from
		/// clearing and refilling the alignment combo, which would drop its selection, and from
		/// blanking the shared-data description label.
		/// </summary>
		private bool m_bResize = false;
		/// <summary>
		/// Upper bound for the two-digit template number when a shared-data record is saved;
		/// UpdateFields_To_XML classes "pt01" data as a template only when that number is from 1 to
		/// this value.
		/// </summary>
		private int m_nMaxTemplates;
		/// <summary>
		/// Names for character codes 0 to 31 in order, so entry i names code i. ResizeControls
		/// builds the special-character list from it, and UpdateFields_From_XML relies on list
		/// position being equal to the code.
		/// </summary>
		private string[] m_splchar = 
					 {
						"NUL","SOH","STX","ETX","EOT","ENQ","ACK","BEL",
						"BS","HT","LF","VT","FF","CR","SO","SI",
						"DLE","DC1","DC2","DC3","DC4","NAK","SYN","ETB",
						"CAN","EM","SUB","ESC","FS","GS","RS","US"
					 };

		//Constants
		const int MAX_SHARED_DATA_LEN = 2;

		/// <summary>
		/// Message ids passed to GetMessageString, which returns the display text for each id. They
		/// must match the ids the host's callback understands.
		/// </summary>
		const int MSG_NO = 20001;
		const int MSG_PROPERTIES = 20002;
		const int MSG_ALIGNMENT = 20003;
		const int MSG_WIDTH = 20004;
		const int MSG_LEFT = 20005;
		const int MSG_CENTER = 20006;
		const int MSG_RIGHT = 20007;
		const int MSG_PAD = 20008;
		const int MSG_REPEAT = 20009;
		const int MSG_TEXT = 20010;
		const int MSG_CHARACTER = 20052;
		const int MSG_NUMBER_OF_LINES = 20068;
		const int MSG_SAVE = 20077;
		const int MSG_CANCEL = 20078;
		const int MSG_STRING = 20051;
		const int MSG_REPEAT_CHAR = 20069;
		const int MSG_SPECIAL_CHAR = 20070;
		const int MSG_LINE = 20054;
		const int MSG_NEW_LINE = 20071;
		const int MSG_LOCAL_SHARED_DATA = 20072;
		const int MSG_REMOTE_SHARED_DATA = 20073;
		const int MSG_END_OF_TEMPLATE = 20074;
		const int MSG_LOCAL_TEMPLATE = 20075;
		const int MSG_REMOTE_TEMPLATE = 20076;
		const int MSG_SHARED_DATA = 20085;
		const int MSG_SHARED_DATA_ITEM = 20086;
		const int MSG_REMOTE_EXCALIBUR = 20087;
		const int MSG_MULTIPLY = 20091;
		const int MSG_SHARED_DATA_DESC = 20096;
		const int MSG_DESCRIPTION = 20114;
		const int MSG_EOL = 20147;
		const int MSG_REPEAT_LITERAL_STRING = 20168;		
		const int MSG_ERROR_RECORD = 20185;
		const int MSG_DEFAULT = 1524;
		const int MSG_LEADZERO = 20200;
		// delegates


		// Defining a delegate to callback the container to get popup messages
		public delegate string GetMessage(int MsgID);
		/// <summary>
		/// Must be set before a record is selected, because the layout, caption and status code
		/// call it without a null check; only UpdateMessages tests it first.
		/// </summary>
		public GetMessage GetMessageString;

		// Defining a delegate to write the xml document to file
		public delegate void WriteToXML();
		/// <summary>
		/// Invoked only at the end of a successful save, after the row has been written and
		/// AcceptChanges has committed it.
		/// </summary>
		public WriteToXML WriteRecordsToXML;

		// Defining a delegate to indicate CancelMode. Set when save / cancel button is pressed
		public delegate void CancelMode();
		/// <summary>
		/// Invoked by CancelButton_Click after the row has been reloaded into the controls and the
		/// editor has returned to read-only.
		/// </summary>
		public CancelMode CancelOperation;

		// Defining a delegate to indicate SaveMode. Set when save / cancel button is pressed
		public delegate void SaveMode();
		/// <summary>
		/// Invoked only when UpdateFields_To_XML succeeded; a failed save leaves the editor in edit
		/// mode and does not call it.
		/// </summary>
		public SaveMode SaveOperation;

		// Defining a delegate to get handle to the Templates Datatable
		public delegate System.Data.DataTable DgGetDataTable();
		/// <summary>
		/// Called afresh by each method, so the host may return a different table between calls; a
		/// null result makes each caller log and return without changes.
		/// </summary>
		public DgGetDataTable GetDataTable;

		// Defining a delegate to check whether entered characters are valid
		public delegate bool DgValidateInputData( FIELD_TYPE FieldType, string szValidationData ) ;
		/// <summary>
		/// Called by Validate_Record once for each field kind that applies to the record type.
		/// UpdateFields_To_XML refuses to save when this delegate is null.
		/// </summary>
		public DgValidateInputData ValidateInputData;

		/// <summary>
		/// Final host check in UpdateFields_To_XML. It gets the data text, lengths, justification,
		/// the record type read before any rewrite, the share number, end-of-line flag,
		/// special-character value and lead-zero flag; returning false restores the row's old
		/// values.
		/// </summary>
		public delegate bool DgCheck_With_Template(string sData, int DataLength, int RecordLength,
												   JUSTIFICATION_TYPE Justification, RECORD_TYPE RecordType,
												   int shareprefix,bool bEndofLine,int SplCharValue,bool bLeadZero);
		public DgCheck_With_Template Check_with_template;

		/// <summary>
		/// Called with the current data text whenever the text of a shared-data or template record
		/// changes or is loaded, so the host can fill in the description.
		/// </summary>
		public delegate void DgUpdateSharedDataDesc(string szSharedData);
		public DgUpdateSharedDataDesc UpdateSharedDataDesc;

		/// <summary>
		/// Called with UNDO_ACTION_CODE_EDIT at the start of every save, before validation, so it
		/// runs even when the save is then refused.
		/// </summary>
		public delegate void dgCopy_Record_Status(UNDO_ACTION_CODE ActionCode);
		public dgCopy_Record_Status Copy_Record_Status;

		/// <summary>
		/// Called after a template record has passed Check_with_template, with the template number
		/// taken from the data text and the id from GetActiveTemplateID.
		/// </summary>
		public delegate void DgDeleteParent(int TemplateID, int ParentID);
		public DgDeleteParent DeleteParent;

		/// <summary>
		/// Supplies the second argument to DeleteParent; the delete runs only when both this and
		/// DeleteParent are set.
		/// </summary>
		public delegate int DgGetActiveTemplateID();
		public DgGetActiveTemplateID GetActiveTemplateID;
		/// <summary>
		/// Order matters here: Create_Controls reads ContainerPanel's client area and back colour,
		/// so the panel must exist first, and m_bReadOnly is set to true beforehand so every child
		/// is created disabled.
		/// </summary>
		public PropertiesEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// No record is shown until the host calls OnRecordSelected with a valid row.
			m_nActiveIndex = -1;
			m_bReadOnly = true;
			Create_Initial_controls();
			Create_Controls();

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The base size of 360 by 96 drives the derived layout; ContainerPanel_SizeChanged sets
		/// the font to 9% of the height, which is 8.64 points at this size.
		/// </summary>
		private void InitializeComponent() 
		{
			this.BackColor = Color.White;
			this.DockPadding.All = 1;
			this.Name = "PropertiesEditor";
			this.Size = new System.Drawing.Size(360, 96);
		}

		// Creates the captionbar and Container frame on which all controls are placed
		private void Create_Initial_controls()
		{
			// The caption bar shows the record kind in Text and the "n/m" position in
			// RecordStatus; both start empty until a record is selected.
			this.Captionbar = new Captionbar();
			ContainerPanel = new FlickerFreePanel();

			this.Captionbar.Location = new System.Drawing.Point(1, 1);
			this.Captionbar.Size = new System.Drawing.Size(100, 24);
			this.Captionbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.Captionbar.BackColor = m_CaptionBackColor;
			this.Captionbar.ForeColor = m_CaptionForeColor;
			this.Captionbar.RecordStatus = "";
			this.Captionbar.Text = "";
			this.Captionbar.Font = new Font("Arial", 10, FontStyle.Bold);
			

			ContainerPanel.Location = new System.Drawing.Point(1, 24);
			ContainerPanel.Size = new System.Drawing.Size(100, 100);
			ContainerPanel.BackColor = System.Drawing.Color.White;
			ContainerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			ContainerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			ContainerPanel.Font = new Font("Arial", 10, FontStyle.Bold);
			// From now on, every size change of the panel re-lays out the children for the current
			// record.
			ContainerPanel.SizeChanged +=new EventHandler(ContainerPanel_SizeChanged);
			// Adding the panel before the caption bar means the caption bar is docked first. It
			// takes the top strip, and the Fill panel takes the remaining area.
			this.Controls.Add(ContainerPanel);
			this.Controls.Add(this.Captionbar);
		}

		// Creates all controls which will be used depending on the selected record type
		// All controls will not be visible. Only on correct record selected, the appropriate
		// controls will be shown
		private void Create_Controls()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertiesEditor));
			Rectangle ClientArea = ContainerPanel.ClientRectangle;
			// Every child starts at zero size and hidden. ResizeControls later shows and places
			// only those the selected record type needs, and Enabled follows m_bReadOnly.
			AlignmentLabel = new System.Windows.Forms.Label();
			AlignmentCombo = new System.Windows.Forms.ComboBox();
			RecordLenLabel = new System.Windows.Forms.Label();
			RecordLenEdit = new System.Windows.Forms.TextBox();
			RepeatLabel = new System.Windows.Forms.Label();
			RepeatEdit = new System.Windows.Forms.TextBox();
			TextLabel = new System.Windows.Forms.Label();
			TextEdit = new System.Windows.Forms.TextBox();
			RemoteEdit = new System.Windows.Forms.TextBox();
			SaveButton = new System.Windows.Forms.Button();
			CancelButton = new System.Windows.Forms.Button();
			SharedDataDescLabel = new System.Windows.Forms.Label();
			SharedDataDesc = new System.Windows.Forms.Label();
			EndofLineButton = new System.Windows.Forms.CheckBox();
			LeadZeroButton = new CheckBox();
			ErrorLabel = new System.Windows.Forms.TextBox();
			cbnSpecialChar = new System.Windows.Forms.ComboBox();
			// Layout is suspended while the children are configured and added, so the panel does
			// not lay out once for each control.
			ContainerPanel.SuspendLayout();

			AlignmentLabel.Location = new System.Drawing.Point(0, 0);
			AlignmentLabel.Size = new System.Drawing.Size(0, 0);
			AlignmentLabel.BackColor = ContainerPanel.BackColor;
			AlignmentLabel.Text = "";
			AlignmentLabel.TextAlign = ContentAlignment.MiddleRight;
			AlignmentLabel.Enabled = !m_bReadOnly;
			AlignmentLabel.Visible = false;
			
			AlignmentCombo.Location = new System.Drawing.Point(0, 0);
			AlignmentCombo.Size = new System.Drawing.Size(0, 0);
			AlignmentCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			AlignmentCombo.BackColor = ContainerPanel.BackColor;
			AlignmentCombo.Visible = false;
			AlignmentCombo.Enabled = !m_bReadOnly;
			AlignmentCombo.TabStop = true;
			AlignmentCombo.SelectedValueChanged +=new EventHandler(AlignmentCombo_SelectedValueChanged);

			RecordLenLabel.Location = new System.Drawing.Point(0, 0);
			RecordLenLabel.Size = new System.Drawing.Size(0, 0);
			RecordLenLabel.BackColor = ContainerPanel.BackColor;
			RecordLenLabel.Text = "";
			RecordLenLabel.TextAlign = ContentAlignment.MiddleRight;
			RecordLenLabel.Enabled = !m_bReadOnly;
			RecordLenLabel.Visible = false;

			RecordLenEdit.Location = new System.Drawing.Point(0, 0);
			RecordLenEdit.Size = new System.Drawing.Size(0, 0);
			RecordLenEdit.BackColor = ContainerPanel.BackColor;
			RecordLenEdit.Text = "";
			// Shares the digit-only filter with RepeatEdit and RemoteEdit; with MaxLength 3 the
			// typed width can only be 0 to 999.
			RecordLenEdit.KeyPress += new KeyPressEventHandler(RecordLenEdit_KeyPress);
			RecordLenEdit.MaxLength = 3;
			RecordLenEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			RecordLenEdit.Visible = false;
			RecordLenEdit.Enabled = !m_bReadOnly;
			RecordLenEdit.TabStop = true;

			RepeatLabel.Location = new System.Drawing.Point(0, 0);
			RepeatLabel.Size = new System.Drawing.Size(0, 0);
			RepeatLabel.BackColor = ContainerPanel.BackColor;
			RepeatLabel.TextAlign = ContentAlignment.MiddleRight;
			RepeatLabel.Enabled = !m_bReadOnly;
			RepeatLabel.Visible = false;

			RepeatEdit.Location = new System.Drawing.Point(0, 0);
			RepeatEdit.Size = new System.Drawing.Size(0, 0);
			RepeatEdit.BackColor = ContainerPanel.BackColor;
			RepeatEdit.Text = "";
			RepeatEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			RepeatEdit.KeyPress += new KeyPressEventHandler(RecordLenEdit_KeyPress);
			RepeatEdit.MaxLength = 3;
			RepeatEdit.Visible = false;
			RepeatEdit.Enabled = !m_bReadOnly;
			RepeatEdit.TabStop = true;

			TextLabel.Location = new System.Drawing.Point(0, 0);
			TextLabel.Size = new System.Drawing.Size(0, 0);
			TextLabel.BackColor = ContainerPanel.BackColor;
			TextLabel.TextAlign = ContentAlignment.MiddleRight;
			TextLabel.Enabled = !m_bReadOnly;
			TextLabel.Visible = false;


			TextEdit.Location = new System.Drawing.Point(0, 0);
			TextEdit.Size = new System.Drawing.Size(0, 0);
			TextEdit.BackColor = ContainerPanel.BackColor;
			TextEdit.Text = "";
			TextEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			TextEdit.Visible = false;
			TextEdit.Enabled = !m_bReadOnly;
			TextEdit.TabStop = true;
			TextEdit.TextChanged += new EventHandler(TextEdit_TextChanged);

			cbnSpecialChar.Location = new System.Drawing.Point(0, 0);
			cbnSpecialChar.Size = new System.Drawing.Size(0, 0);
			// DropDown rather than DropDownList, so the user can type a single character, a
			// decimal code or an "x"-prefixed hex code as well as pick a listed control character.
			cbnSpecialChar.DropDownStyle = ComboBoxStyle.DropDown;
			cbnSpecialChar.BackColor = ContainerPanel.BackColor;
			cbnSpecialChar.Visible = false;
			cbnSpecialChar.Enabled = !m_bReadOnly;
			cbnSpecialChar.TabStop = true;

			RemoteEdit.Location = new System.Drawing.Point(0, 0);
			RemoteEdit.Size = new System.Drawing.Size(0, 0);
			RemoteEdit.BackColor = ContainerPanel.BackColor;
			RemoteEdit.Text = "";
			RemoteEdit.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			RemoteEdit.Visible = false;
			RemoteEdit.Enabled = !m_bReadOnly;
			RemoteEdit.TabStop = true;
			// The share-number box takes digits only; UpdateFields_From_XML shows it as two digits
			// and UpdateFields_To_XML parses it with Convert.ToInt32.
			RemoteEdit.KeyPress += new KeyPressEventHandler(RecordLenEdit_KeyPress);
	
			SharedDataDescLabel.Location = new System.Drawing.Point(0, 0);
			SharedDataDescLabel.Size = new System.Drawing.Size(0, 0);
			SharedDataDescLabel.BackColor = ContainerPanel.BackColor;
			SharedDataDescLabel.Text = "";
			SharedDataDescLabel.Visible = false;
			SharedDataDescLabel.TextAlign = ContentAlignment.BottomLeft;
			SharedDataDescLabel.Enabled = !m_bReadOnly;
			
			SharedDataDesc.Location = new System.Drawing.Point(0, 0);
			SharedDataDesc.Size = new System.Drawing.Size(0, 0);
			SharedDataDesc.BackColor = ContainerPanel.BackColor;
			SharedDataDesc.Text = "";
			SharedDataDesc.Visible = false;
			SharedDataDesc.TextAlign = ContentAlignment.MiddleRight;
			SharedDataDesc.Enabled = !m_bReadOnly;
	
			ErrorLabel.Location = new System.Drawing.Point(0, 0);
			ErrorLabel.Size = new System.Drawing.Size(0, 0);
			ErrorLabel.BackColor = ContainerPanel.BackColor;
			ErrorLabel.Text = "";
			// Multiline so that a long error text wraps inside the box that ResizeControls sizes
			// to most of the panel.
			ErrorLabel.Multiline = true;
			ErrorLabel.Enabled = !m_bReadOnly;
			ErrorLabel.Visible = false;
			ErrorLabel.BorderStyle = BorderStyle.FixedSingle;

			Assembly Asm;
			Color m_MTBlueColor = Color.FromArgb(24,52,135);
			Asm = Assembly.GetExecutingAssembly();

			SaveButton.BackColor = m_MTBlueColor;
			SaveButton.ForeColor  = Color.White;
			SaveButton.TextAlign = ContentAlignment.MiddleCenter;
			SaveButton.Location = new System.Drawing.Point(0, 0);
			SaveButton.Size = new System.Drawing.Size(0, 0);
			SaveButton.Text = "";
			SaveButton.Visible = false;
			SaveButton.Enabled = !m_bReadOnly;
			SaveButton.TabStop = true;
			SaveButton.Font = new Font("Arial",12,FontStyle.Bold,GraphicsUnit.Point,((byte)(0)));
			SaveButton.Click += new EventHandler(SaveButton_Click);

			CancelButton.BackColor = m_MTBlueColor;
			CancelButton.ForeColor  = Color.White;
			CancelButton.TextAlign = ContentAlignment.MiddleCenter;
			CancelButton.Location = new System.Drawing.Point(0, 0);
			CancelButton.Size = new System.Drawing.Size(0, 0);
			CancelButton.Text = "";
			CancelButton.Visible = false;
			CancelButton.Enabled = !m_bReadOnly;
			CancelButton.TabStop = true;
			CancelButton.Font = new Font("Arial",12,FontStyle.Bold,GraphicsUnit.Point,((byte)(0)));
			CancelButton.Click += new EventHandler(CancelButton_Click);



			EndofLineButton.Location = new System.Drawing.Point(0, 0);
			EndofLineButton.Size = new System.Drawing.Size(0, 0);
			EndofLineButton.BackColor = ContainerPanel.BackColor;
			EndofLineButton.Visible = false;
			EndofLineButton.Enabled = !m_bReadOnly;

			LeadZeroButton.Location = new System.Drawing.Point(0, 0);
			LeadZeroButton.Size = new System.Drawing.Size(0, 0);
			LeadZeroButton.BackColor = ContainerPanel.BackColor;
			LeadZeroButton.Visible = false;
			LeadZeroButton.Enabled = !m_bReadOnly;
			LeadZeroButton.CheckAlign = ContentAlignment.MiddleRight ;
			LeadZeroButton.TextAlign = ContentAlignment.MiddleRight;

		
			ContainerPanel.Controls.Add(AlignmentLabel);
			ContainerPanel.Controls.Add(AlignmentCombo);
			ContainerPanel.Controls.Add(RecordLenLabel);
			ContainerPanel.Controls.Add(RecordLenEdit);
			ContainerPanel.Controls.Add(RepeatLabel);
			ContainerPanel.Controls.Add(RepeatEdit);
			ContainerPanel.Controls.Add(TextLabel);
			ContainerPanel.Controls.Add(TextEdit);
			ContainerPanel.Controls.Add(RemoteEdit);
			ContainerPanel.Controls.Add(SharedDataDescLabel);
			ContainerPanel.Controls.Add(SharedDataDesc);
			ContainerPanel.Controls.Add(SaveButton);
			ContainerPanel.Controls.Add(CancelButton);
			ContainerPanel.Controls.Add(EndofLineButton);
			ContainerPanel.Controls.Add(LeadZeroButton);
			ContainerPanel.Controls.Add(ErrorLabel);
			ContainerPanel.Controls.Add(cbnSpecialChar);
			// Passing false skips an immediate layout, since every child is still zero-sized and
			// hidden.
			ContainerPanel.ResumeLayout(false);
		}

		/// <summary>
		/// KeyPress filter shared by RecordLenEdit, RepeatEdit and RemoteEdit. Digits and backspace
		/// (0x8) pass through unhandled, and any other character is marked handled so it never
		/// reaches the text.
		/// </summary>
		private void RecordLenEdit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if ((e.KeyChar >='0' && e.KeyChar <= '9') || e.KeyChar == 0x8)
			{
				e.Handled = false;
				return;
			}
			else
				e.Handled = true;
		}

		// handles resize to adjust the contents depending on the new size of the container
		private void ContainerPanel_SizeChanged(object sender, System.EventArgs e)
		{
			// A zero width or height, as when the control is minimised, is skipped; a zero height
			// would give a zero font size, which the Font constructor rejects.
			if (ClientSize.Width == 0 || ClientSize.Height == 0)
				return;
			
			// The font scales with the control's own client height, not the panel's. For example,
			// a height of 96 gives 8.64 points, and the child controls inherit that font from the
			// panel.
			ContainerPanel.Font = new Font("Arial",(ClientSize.Height * 9f)/ 100 ,  FontStyle.Regular); 

			// The flag tells ResizeControls that only the size changed, so it keeps the combo
			// items and the shared-data description as they are.
			m_bResize = true;
			ResizeControls();
			m_bResize = false;
		}

		/// <summary>
		/// Refreshes the fixed captions and alignment items from GetMessageString and selects the
		/// first alignment. That assignment raises AlignmentCombo_SelectedValueChanged, which calls
		/// GetDataTable, so that delegate should be set before this is called.
		/// </summary>
		public void UpdateMessages()
		{
			if (GetMessageString != null)
			{
				AlignmentLabel.Text = GetMessageString(MSG_ALIGNMENT);
				RecordLenLabel.Text = GetMessageString(MSG_WIDTH);
				AlignmentCombo.Items.Clear();
				AlignmentCombo.Items.Add(GetMessageString(MSG_DEFAULT));
				AlignmentCombo.Items.Add(GetMessageString(MSG_LEFT));
				AlignmentCombo.Items.Add(GetMessageString(MSG_CENTER));
				AlignmentCombo.Items.Add(GetMessageString(MSG_RIGHT));
				AlignmentCombo.SelectedIndex = 0;
				RepeatLabel.Text = GetMessageString(MSG_REPEAT);
				TextLabel.Text = GetMessageString(MSG_TEXT);
				SaveButton.Text = GetMessageString(MSG_SAVE);
				CancelButton.Text = GetMessageString(MSG_CANCEL);
				EndofLineButton.Text = GetMessageString(MSG_EOL);
				LeadZeroButton.Text = GetMessageString(MSG_LEADZERO);
			}
		}

		// Handles record selection. Need to update all controls, depending on the record type.
		// Record index inturn, corresponds to rows in templates DataTable
		public void OnRecordSelected(int RecordIndex)
		{
			// Each failed check only logs to the console and returns, leaving the previous
			// selection and controls as they were.
			if (GetDataTable == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord GetDataTable delegate is not handled");
				return;
			}

			System.Data.DataTable Table = GetDataTable();

			if (Table == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord DataTable is invalid");
				return;
			}


			int RecordCount = Table.Rows.Count;
			if (RecordIndex < 0 || RecordIndex >= RecordCount)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord invalid RecordIndex");
				return;
			}

			// The layout has to run before the fields are filled: it rebuilds the alignment and
			// special-character lists that UpdateFields_From_XML selects from, and it shows the
			// shared-data controls that the fill step may hide again for "pt" data.
			m_nActiveIndex = RecordIndex;

			ResizeControls();
			UpdateFields_From_XML();

		}

		// Enables / Disables controls according to record selected
		// Also perform the dynamic alignment based on the new client size of the container
		private bool ResizeControls()
		{

			// The null checks let this run safely if the panel is resized before Create_Controls
			// has built the children.
			if (AlignmentLabel == null || AlignmentCombo == null ||RecordLenLabel == null||
				RepeatLabel == null    ||RecordLenEdit == null ||
				TextLabel == null      || TextEdit == null||
				RepeatEdit == null     || cbnSpecialChar == null)
				return false;

			if (GetDataTable == null)
			{
				Console.WriteLine("PropertiesEditor:ResizeControls GetDataTable delegate is not handled");
				return false;
			}

			System.Data.DataTable Table = GetDataTable();

			if (Table == null)
			{
				Console.WriteLine("PropertiesEditor:ResizeControls DataTable is invalid");
				return false;
			}


			int RecordCount = Table.Rows.Count;

			// An index that no longer fits the table, for example after rows were removed, is
			// reset to -1 so that later handlers also treat the editor as empty.
			if (m_nActiveIndex < 0 || m_nActiveIndex >= RecordCount)
			{
				m_nActiveIndex = -1;
				return false;
			}

			// Get Record Type for the selected index
			RECORD_TYPE Record= (RECORD_TYPE)Convert.ToInt32(Table.Rows[m_nActiveIndex]["Type"]);
		
			// Every position and size below is a percentage of this rectangle using integer
			// arithmetic. With a width of 358, for example, 17% gives 60 pixels, because 358 * 17
			// = 6086 and 6086 / 100 truncates to 60.
			Rectangle PanelClientArea  = ContainerPanel.ClientRectangle;

			ContainerPanel.SuspendLayout();

			// Disable all first
			AlignmentLabel.Visible = false;
			// Every control is hidden first, so each case only needs to show its own. A type with
			// no case, such as end of template, shows only the Cancel and Save buttons placed
			// after the switch.
			AlignmentCombo.Visible = false;
			RecordLenLabel.Visible = false;
			RecordLenEdit.Visible = false;
			RepeatLabel.Visible = false;
			RepeatEdit.Visible = false;
			TextLabel.Visible = false;
			TextEdit.Visible = false;
			SaveButton.Visible = false;
			CancelButton.Visible = false;
			RemoteEdit.Visible = false;
			SharedDataDescLabel.Visible = false;
			SharedDataDesc.Visible =false;
			EndofLineButton.Visible =false;
			LeadZeroButton.Visible = false;
			ErrorLabel.Visible = false;
			cbnSpecialChar.Visible = false;

			// Tab order follows the order in which controls are placed, starting at 1, so Cancel
			// and then Save always come last.
			int tabidx = 1;
		
			//Enable as and where required
			switch(Record)
			{
				//String
				case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
					// Literal string layout: the text on the first row, with alignment, width and
					// end of line on the second row and lead zero on the third.
					TextLabel.Text = GetMessageString(MSG_TEXT);
					TextLabel.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 2)/100,
									 PanelClientArea.Top+(PanelClientArea.Height * 3)/100);
					TextLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 30)/100);
					TextLabel.Visible = true;
					
					TextEdit.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 17)/100,
						PanelClientArea.Top+(PanelClientArea.Height * 7)/100);
					TextEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 55)/100,(PanelClientArea.Height * 30)/100);
					TextEdit.Visible = true;
					TextEdit.TabIndex = tabidx++;
					// Literal text is limited to 255 characters. TextEdit_TextChanged copies its
					// length into the width box as the user types.
					TextEdit.MaxLength = 255;
					TextEdit.CharacterCasing = CharacterCasing.Normal ;
					
					AlignmentLabel.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 2)/100,
					PanelClientArea.Top+(PanelClientArea.Height * 36)/100);
					AlignmentLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 30)/100);
					AlignmentLabel.Visible = true;
					
					AlignmentCombo.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 17)/100,
						PanelClientArea.Top+(PanelClientArea.Height * 40)/100);
					AlignmentCombo.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 30)/100);
					AlignmentCombo.Visible = true;
					// Fill the alignment combo
					if (!m_bResize)
					{
						// Clearing the items also clears the selection; UpdateFields_From_XML runs
						// next in OnRecordSelected and selects the stored justification again.
						AlignmentCombo.Items.Clear();
						AlignmentCombo.Items.Add(GetMessageString(MSG_DEFAULT));
						AlignmentCombo.Items.Add(GetMessageString(MSG_LEFT));
						AlignmentCombo.Items.Add(GetMessageString(MSG_CENTER));
						AlignmentCombo.Items.Add(GetMessageString(MSG_RIGHT));
					}
					AlignmentCombo.TabIndex = tabidx++;

					RecordLenLabel.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 34)/100, 
					PanelClientArea.Top+(PanelClientArea.Height * 36)/100);
					RecordLenLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 30)/100);
					RecordLenLabel.Visible = true;
					
					RecordLenEdit.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 50)/100, 
					PanelClientArea.Top+(PanelClientArea.Height * 41)/100);
					RecordLenEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 10)/100,(PanelClientArea.Height * 30)/100);
					RecordLenEdit.Visible = true;
					RecordLenEdit.TabIndex = tabidx++;
					
					EndofLineButton.Location  = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 63)/100, 
					PanelClientArea.Top+(PanelClientArea.Height * 40)/100);
					EndofLineButton.Size = new System.Drawing.Size((PanelClientArea.Width * (23))/100,(PanelClientArea.Height * (25))/100);
					EndofLineButton.Visible = true;
					EndofLineButton.TabIndex = tabidx++;

					LeadZeroButton.Location  = new System.Drawing.Point(PanelClientArea.Left,
						PanelClientArea.Top+(PanelClientArea.Height * 68)/100);
					LeadZeroButton.Size = new System.Drawing.Size((PanelClientArea.Width * (19))/100,(PanelClientArea.Height * (25))/100);
					LeadZeroButton.Visible = true;
					LeadZeroButton.TabIndex = tabidx++;

					break;


				//Repeat Character
				case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
				case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
					// Repeat character layout: character, a multiply sign, the repeat count and
					// end of line on one row. MaxLength 5 fits the "x000D" form that
					// UpdateFields_From_XML uses for non-printable characters.
					TextLabel.Text = GetMessageString(MSG_CHARACTER);
					TextLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width) / 100, 
					PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15) / 100, (PanelClientArea.Height * 24) / 100);
					TextLabel.Visible = true;
					
					TextEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 16) / 100, 
					PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 8) / 100, (PanelClientArea.Height * 30) / 100);
					TextEdit.Visible = true;
					TextEdit.TabIndex = tabidx++;
					TextEdit.MaxLength = 5;
					TextEdit.CharacterCasing = CharacterCasing.Normal ;
					
					RepeatLabel.Text = GetMessageString(MSG_MULTIPLY);
					RepeatLabel.TextAlign = ContentAlignment.MiddleCenter;
					// This position uses a fractional percentage, so the product is computed as a
					// double and truncated; with a width of 358, 24.3% gives 86.
					RepeatLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (int)((PanelClientArea.Width * 24.3) / 100), 
					PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100) ;
					// The multiply label is only 1% wide; its text is centred there.
					RepeatLabel.Size = new System.Drawing.Size((PanelClientArea.Width) / 100, (PanelClientArea.Height * 24) / 100);
					RepeatLabel.Visible = true;
					
					RepeatEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (int)((PanelClientArea.Width * 25.5) / 100), 
						PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					RepeatEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 7) / 100, (PanelClientArea.Height * 30) / 100);
					RepeatEdit.Visible = true;
					RepeatEdit.TabIndex = tabidx++;
					
					EndofLineButton.Location  = new System.Drawing.Point(PanelClientArea.Left+(int)((PanelClientArea.Width * 33.4) / 100), 
					PanelClientArea.Top+(PanelClientArea.Height * (10))/100);
					EndofLineButton.Size = new System.Drawing.Size((PanelClientArea.Width * (30))/100,(PanelClientArea.Height * (30))/100);
					EndofLineButton.Visible = true;
					EndofLineButton.TabIndex = tabidx++;

					break;

				//Repeat Literal String, RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING
				case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
						case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
					// Repeat literal layout: the string, multiply sign, repeat count and end of
					// line on the first row, then alignment, width and lead zero below, as for a
					// literal string.
					TextLabel.Text = GetMessageString(MSG_STRING);
					TextLabel.Location = new System.Drawing.Point(PanelClientArea.Left, 
						PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 21) / 100, (PanelClientArea.Height * 24) / 100);
					TextLabel.Visible = true;
					
					TextEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 21  ) / 100, 
					PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 44) / 100, (PanelClientArea.Height * 30) / 100);
					TextEdit.Visible = true;
					TextEdit.TabIndex = tabidx++;
					TextEdit.MaxLength = 255;
					TextEdit.CharacterCasing = CharacterCasing.Normal ;
					
					RepeatLabel.Text = GetMessageString(MSG_MULTIPLY);
					RepeatLabel.TextAlign = ContentAlignment.MiddleCenter;
					RepeatLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (int)((PanelClientArea.Width * 66.5) / 100), 
					PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100) ;
					RepeatLabel.Size = new System.Drawing.Size((PanelClientArea.Width) / 100, (PanelClientArea.Height * 24) / 100);
					RepeatLabel.Visible = true;
					
					RepeatEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 68) / 100, 
						PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					RepeatEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 7) / 100, (PanelClientArea.Height * 30) / 100);
					RepeatEdit.Visible = true;
					RepeatEdit.TabIndex = tabidx++;
					
					EndofLineButton.Location  = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * (76))/100, 
					PanelClientArea.Top+(PanelClientArea.Height * (10))/100);
					EndofLineButton.Size = new System.Drawing.Size((PanelClientArea.Width * (30))/100,(PanelClientArea.Height * (30))/100);
					EndofLineButton.Visible = true;
					EndofLineButton.TabIndex = tabidx++;

					AlignmentLabel.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 2)/100,
					PanelClientArea.Top+(PanelClientArea.Height * 36)/100);
					AlignmentLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 19)/100,(PanelClientArea.Height * 30)/100);
					AlignmentLabel.Visible = true;
					
					AlignmentCombo.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 21)/100,
						PanelClientArea.Top+(PanelClientArea.Height * 40)/100);
					AlignmentCombo.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 25)/100);
					AlignmentCombo.Visible = true;
					// Fill the alignment combo
					if (!m_bResize)
					{
						AlignmentCombo.Items.Clear();
						AlignmentCombo.Items.Add(GetMessageString(MSG_DEFAULT));
						AlignmentCombo.Items.Add(GetMessageString(MSG_LEFT));
						AlignmentCombo.Items.Add(GetMessageString(MSG_CENTER));
						AlignmentCombo.Items.Add(GetMessageString(MSG_RIGHT));
					}
					AlignmentCombo.TabIndex = tabidx++;

					RecordLenLabel.Location = new System.Drawing.Point(PanelClientArea.Left+(int)((PanelClientArea.Width * 36)/100), 
					PanelClientArea.Top+(PanelClientArea.Height * 36)/100);
					RecordLenLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 30)/100);
					RecordLenLabel.Visible = true;
					
					RecordLenEdit.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 52)/100, 
					PanelClientArea.Top+(PanelClientArea.Height * 40)/100);
					RecordLenEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 10)/100,(PanelClientArea.Height * 30)/100);
					RecordLenEdit.Visible = true;
					RecordLenEdit.TabIndex = tabidx++;
					
					LeadZeroButton.Location  = new System.Drawing.Point(PanelClientArea.Left,
						PanelClientArea.Top+(PanelClientArea.Height * 65)/100);
					LeadZeroButton.Size = new System.Drawing.Size((PanelClientArea.Width * (23))/100,(PanelClientArea.Height * (30))/100);
					LeadZeroButton.Visible = true;
					LeadZeroButton.TabIndex = tabidx++;

					
					break;

				// Repeat new line record
				case RECORD_TYPE.RECORD_TYPE_LINE:
					// A line record is laid out like a repeat character but without a repeat
					// count.
					TextLabel.Text = GetMessageString(MSG_CHARACTER);
					TextLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width) / 100, 
						PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15) / 100, (PanelClientArea.Height * 24) / 100);
					TextLabel.Visible = true;

					TextEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 16) / 100, 
						PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 8) / 100, (PanelClientArea.Height * 30) / 100);
					TextEdit.Visible = true;
					TextEdit.TabIndex = tabidx++;
					TextEdit.MaxLength = 5;
					TextEdit.CharacterCasing = CharacterCasing.Normal ;

					EndofLineButton.Location  = new System.Drawing.Point(PanelClientArea.Left+(int)((PanelClientArea.Width * 25.4) / 100), 
						PanelClientArea.Top+(PanelClientArea.Height * (10))/100);
					EndofLineButton.Size = new System.Drawing.Size((PanelClientArea.Width * (30))/100,(PanelClientArea.Height * (30))/100);
					EndofLineButton.Visible = true;
					EndofLineButton.TabIndex = tabidx++;
					break;

				// Number of lines record
				case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
					// The new-line record has only a count of lines, at most three digits. Its
					// TabIndex is set to 1 directly instead of using tabidx.
					TextLabel.Text = GetMessageString(MSG_NUMBER_OF_LINES);
					TextLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width) / 100, 
						PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextLabel.Size = new System.Drawing.Size((PanelClientArea.Width * (20)) / 100, (PanelClientArea.Height * 24) / 100);
					TextLabel.Visible = true;
					TextLabel.TextAlign = ContentAlignment.MiddleRight;

					TextEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 21) / 100, 
					PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					TextEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 7) / 100, (PanelClientArea.Height * 30) / 100);
					TextEdit.Visible = true;
					TextEdit.TabIndex = 1;
					TextEdit.MaxLength = 3;
					TextEdit.CharacterCasing = CharacterCasing.Normal ;
					
					break;

				// EndofLine Special character
				case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
					// The special-character record uses the combo in place of TextEdit. Its list
					// is rebuilt on every layout, including resizes.
					TextLabel.Text = GetMessageString(MSG_CHARACTER);
					TextLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 2) / 100, 
					PanelClientArea.Top + (PanelClientArea.Height * 7	) / 100);
					TextLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15) / 100, (PanelClientArea.Height * 32) / 100);
					TextLabel.Visible = true;

					cbnSpecialChar.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 17) / 100, 
					PanelClientArea.Top + (PanelClientArea.Height * 10	) / 100);
					cbnSpecialChar.Size = new System.Drawing.Size((PanelClientArea.Width * 20) / 100, (PanelClientArea.Height * 32) / 100);
					cbnSpecialChar.Visible = true;
					cbnSpecialChar.TabIndex = tabidx++;
					cbnSpecialChar.MaxLength = 5;
					// Entry i is formatted from the code and its name; code 13, for example,
					// becomes "0DH - CR". This order lets UpdateFields_From_XML select a stored
					// code below 32 by using it as the index.
					cbnSpecialChar.Items.Clear();
					for( int i = 0; i < 32; i++)
					{				
						cbnSpecialChar.Items.Add(string.Format("{0:X2}H - {1}",i, m_splchar[i]));
					}

					EndofLineButton.Location  = new System.Drawing.Point(PanelClientArea.Left+(int)((PanelClientArea.Width * (39.4)) / 100), 
					PanelClientArea.Top+(PanelClientArea.Height * (10))/100);
					EndofLineButton.Size = new System.Drawing.Size((PanelClientArea.Width * (30))/100,(PanelClientArea.Height * (30))/100);
					EndofLineButton.Visible = true;
					EndofLineButton.TabIndex = tabidx++;
					break;

				// Shared Data / Template Records
				case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
					// All shared-data, format and template types share one layout: a two-digit
					// share-number box, the upper-cased data text of up to six characters such as
					// "PT0103", the description, then alignment, width, end of line and lead zero.
					TextLabel.Text = GetMessageString (MSG_SHARED_DATA_ITEM);
					TextLabel.Location = new System.Drawing.Point(PanelClientArea.Left , 
						PanelClientArea.Top + (PanelClientArea.Height * (3	) / 100));
					TextLabel.Size = new System.Drawing.Size((PanelClientArea.Width * (17)) / 100, (PanelClientArea.Height * 25) / 100);
					TextLabel.TextAlign = ContentAlignment.MiddleRight;
					TextLabel.Visible = true;
					
					RemoteEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * (17)) / 100, 
						PanelClientArea.Top + (PanelClientArea.Height * 7	) / 100);
					RemoteEdit.Size = new System.Drawing.Size((PanelClientArea.Width * (5)) / 100+1, (PanelClientArea.Height * 25) / 100);
					RemoteEdit.Visible = true;
					RemoteEdit.TabIndex = tabidx++;
					// Two digits matches the "{0:D2}" form that UpdateFields_From_XML writes into
					// this box.
					RemoteEdit.MaxLength = 2;
					
					TextEdit.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 22) / 100, 
						PanelClientArea.Top + (PanelClientArea.Height * 7	) / 100);
					TextEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 10) / 100, (PanelClientArea.Height * 25) / 100);
					TextEdit.Visible = true;
					TextEdit.TabIndex = tabidx++;
					TextEdit.MaxLength = 6;
					TextEdit.CharacterCasing = CharacterCasing.Upper ;
					
					SharedDataDesc.Text = GetMessageString(MSG_DESCRIPTION);
					SharedDataDesc.Location =  new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width * 33) / 100, 
						PanelClientArea.Top + (PanelClientArea.Height * 7	) / 100);
					SharedDataDesc.Size = new System.Drawing.Size((PanelClientArea.Width * 17) / 100, (PanelClientArea.Height * 24) / 100);
					SharedDataDesc.Visible = true;
					
					if (!m_bResize)
						SharedDataDescLabel.Text = "" ; // just to force a paint when record is selected
					SharedDataDescLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width*50)/100,
						PanelClientArea.Top + (PanelClientArea.Height * 7	) / 100);
					SharedDataDescLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 47) / 100, (PanelClientArea.Height * 24) / 100);
					SharedDataDescLabel.BorderStyle = BorderStyle.FixedSingle;
					SharedDataDescLabel.Visible = true;

					AlignmentLabel.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 2)/100,
					PanelClientArea.Top+(PanelClientArea.Height * 36)/100);
					AlignmentLabel.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 30)/100);
					AlignmentLabel.Visible = true;
					
					AlignmentCombo.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 17)/100,
						PanelClientArea.Top+(PanelClientArea.Height * 40)/100);
					AlignmentCombo.Size = new System.Drawing.Size((PanelClientArea.Width * 15)/100,(PanelClientArea.Height * 25)/100);
					AlignmentCombo.Visible = true;
					// Fill the alignment combo
					if (!m_bResize)
					{
						AlignmentCombo.Items.Clear();
						AlignmentCombo.Items.Add(GetMessageString(MSG_DEFAULT));
						AlignmentCombo.Items.Add(GetMessageString(MSG_LEFT));
						AlignmentCombo.Items.Add(GetMessageString(MSG_CENTER));
						AlignmentCombo.Items.Add(GetMessageString(MSG_RIGHT));
					}
					AlignmentCombo.TabIndex = tabidx++;

					RecordLenLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width*34)/100, 
					PanelClientArea.Top+(PanelClientArea.Height * (40))/100);
					RecordLenLabel.Size = new System.Drawing.Size((PanelClientArea.Width * (16))/100,(PanelClientArea.Height * (24))/100);
					RecordLenLabel.Visible = true;
					
					RecordLenEdit.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * 50)/100, 
					PanelClientArea.Top+(PanelClientArea.Height * 40)/100);
					RecordLenEdit.Size = new System.Drawing.Size((PanelClientArea.Width * 10)/100,(PanelClientArea.Height * 24)/100);
					RecordLenEdit.Visible = true;
					RecordLenEdit.TabIndex = tabidx++;
					
					EndofLineButton.Location  = new System.Drawing.Point(PanelClientArea.Left+(int)((PanelClientArea.Width * (60.4)) / 100), 
					PanelClientArea.Top+(PanelClientArea.Height * (40))/100);
					EndofLineButton.Size = new System.Drawing.Size((PanelClientArea.Width * (30))/100,(PanelClientArea.Height * (24))/100);
					EndofLineButton.Visible = true;
					EndofLineButton.TabIndex = tabidx++;

					LeadZeroButton.Location  = new System.Drawing.Point(PanelClientArea.Left,
						PanelClientArea.Top+(PanelClientArea.Height * 65)/100);
					LeadZeroButton.Size = new System.Drawing.Size((PanelClientArea.Width * (19))/100,(PanelClientArea.Height * (24))/100);
					LeadZeroButton.Visible = true;
					LeadZeroButton.TabIndex = tabidx++;
					break;

				// Error Record
				case RECORD_TYPE.RECORD_TYPE_ERROR:
					
					// The error record shows its message in the large box and its stored
					// DataLength in the width box; nothing else about it can be edited.
					ErrorLabel.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width) / 100, 
					PanelClientArea.Top + (PanelClientArea.Height * (3)) / 100);
					ErrorLabel.Size = new System.Drawing.Size((PanelClientArea.Width * (98)) / 100, (PanelClientArea.Height * (62)) / 100);
					ErrorLabel.Visible = true;
					
					RecordLenLabel.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * (1))/100, 
					PanelClientArea.Top+(PanelClientArea.Height * (70))/100);
					RecordLenLabel.Size = new System.Drawing.Size((PanelClientArea.Width * (10))/100,(PanelClientArea.Height * (30))/100);
					RecordLenLabel.Visible = true;
					
					RecordLenEdit.Location = new System.Drawing.Point(PanelClientArea.Left+(PanelClientArea.Width * (12))/100, 
					PanelClientArea.Top+(PanelClientArea.Height * (70))/100);
					RecordLenEdit.Size = new System.Drawing.Size((PanelClientArea.Width * (10))/100,(PanelClientArea.Height * (35))/100);
					RecordLenEdit.Visible = true;
					break;


			}

			// Cancel and Save are placed the same way for every record type and are shown only in
			// edit mode.
			CancelButton.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width*34)/100,
						PanelClientArea.Top+(PanelClientArea.Height * (70))/100);
			CancelButton.Size = new System.Drawing.Size((PanelClientArea.Width * (15))/100,(PanelClientArea.Height * (27))/100);
			CancelButton.TabIndex = tabidx++;
			CancelButton.Visible = !m_bReadOnly;
			ContainerPanel.ResumeLayout(false);

			SaveButton.Location = new System.Drawing.Point(PanelClientArea.Left + (PanelClientArea.Width*51)/100,
						PanelClientArea.Top+(PanelClientArea.Height * (70))/100);
			SaveButton.Size = new System.Drawing.Size((PanelClientArea.Width * (15))/100,(PanelClientArea.Height * (27))/100);
			SaveButton.TabIndex = tabidx++;
			SaveButton.Visible = !m_bReadOnly;
		


			// True means a valid record was found and laid out; every early exit returns false and
			// leaves the controls as they were.
			return true;
		}

		// ReadOnly property to set or reset the reinitiale buttons and propertyedit controls
		// according to whether user is allowed to Add / Edit records
		public bool ReadOnly
		{
			set
			{

				// The setter changes nothing, not even the stored flag, unless a valid record is
				// selected; setting ReadOnly before OnRecordSelected has no effect.
				if (GetDataTable == null)
				{
					Console.WriteLine("PropertiesEditor:SelectRecord GetDataTable delegate is not handled");
					return;
				}

				System.Data.DataTable Table = GetDataTable();

				if (Table == null)
				{
					Console.WriteLine("PropertiesEditor:SelectRecord DataTable is invalid");
					return;
				}


				int RecordCount = Table.Rows.Count;

				if (m_nActiveIndex < 0 || m_nActiveIndex >= RecordCount)
				{
					return;
				}
				// Only a real change of mode updates the controls, so setting the same value again
				// does not move the focus.
				if (m_bReadOnly != value) 
				{
					m_bReadOnly = value;
					AlignmentLabel.Enabled = !m_bReadOnly;
					RecordLenLabel.Enabled = !m_bReadOnly;
					RepeatLabel.Enabled = !m_bReadOnly;
					TextLabel.Enabled = !m_bReadOnly;
					SharedDataDesc.Enabled = !m_bReadOnly;
					AlignmentCombo.Enabled = !m_bReadOnly;
					RecordLenEdit.Enabled = !m_bReadOnly;
					RepeatEdit.Enabled = !m_bReadOnly;
					TextEdit.Enabled = !m_bReadOnly;
					RemoteEdit.Enabled = !m_bReadOnly;
					SaveButton.Enabled = !m_bReadOnly;
					CancelButton.Enabled = !m_bReadOnly;
					SharedDataDescLabel.Enabled = !m_bReadOnly;

					EndofLineButton.Enabled = !m_bReadOnly;
					// Lead zero is first enabled like the other controls and then switched off
					// again below when the stored justification is not JUSTIFICATION_RIGHT.
					JUSTIFICATION_TYPE Justification = (JUSTIFICATION_TYPE)Convert.ToInt32(Table.Rows[m_nActiveIndex]["Justification"]);
					LeadZeroButton.Enabled = !m_bReadOnly;
					// Lead zero stays disabled unless the stored justification is JUSTIFICATION_RIGHT, even
					// in edit mode.
					if ( Justification != JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT)
					{
						LeadZeroButton.Enabled = false;
					}

					cbnSpecialChar.Enabled = !m_bReadOnly ;
					
					SaveButton.Visible = !m_bReadOnly;
					CancelButton.Visible = !m_bReadOnly;

					// After entering edit mode, focus goes to the main input for the record type;
					// any conversion error here is swallowed, and the mode change above has
					// already been applied.
					try
					{
						RECORD_TYPE Record= (RECORD_TYPE)Convert.ToInt32(Table.Rows[m_nActiveIndex]["Type"]);

						switch(Record)
						{

							case RECORD_TYPE.RECORD_TYPE_LINE:
								if (m_bWrap == false)
									EndofLineButton.Checked = true;
								TextEdit.Focus();
								break;
							case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
							case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
							case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
							case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
							case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
								TextEdit.Focus();
								break;
							case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
								cbnSpecialChar.Focus();
								break;
							case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
							case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
							case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
							case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
							case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
							case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
								TextEdit.Focus();			
								break;
						}
					}
					catch (Exception ){}
				}
			}
			get{ return m_bReadOnly ;}	
		}

		// Accessor to max templates
		public int MaxTemplates
		{
			// Only read by UpdateFields_To_XML when it decides whether "pt01" data is a template.
			set{ m_nMaxTemplates = value; }
			get{ return m_nMaxTemplates ;}

		}


		// Save button handler
		// Sets the mode as to indicate the container to set the main button states
		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			// Save flow: notify for undo, write and check the row, and only on success return to
			// read-only and tell the container. A failed write returns before the mode changes, so
			// the user can correct the input.
			if (Copy_Record_Status != null)
			{
				Copy_Record_Status(UNDO_ACTION_CODE.UNDO_ACTION_CODE_EDIT);
			}
			if (!UpdateFields_To_XML())
				return;

			// Returning to read-only disables the controls and hides Save and Cancel before
			// SaveOperation is raised.
			ReadOnly = true;

			if (SaveOperation != null)
			{
				SaveOperation();
			}
		}

		// Cancel button handler
		// Sets the mode as to indicate the container to set the main button states	
		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			// Reloading from the table throws away the unsaved edits before the editor becomes
			// read-only again.
			UpdateFields_From_XML();
			ReadOnly = true;
			if (CancelOperation != null)
			{
				CancelOperation();
			}
		}

		// handles textchange for string and shared data records
		// string records update the width, shared data records update the
		// alignment controls and the shared data description
		private void TextEdit_TextChanged(object sender, System.EventArgs e)
		{
			// This runs both when the user types and when UpdateFields_From_XML assigns
			// TextEdit.Text, so it needs the same table and index checks as the other handlers.
			if (GetDataTable == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord GetDataTable delegate is not handled");
				return;
			}

			System.Data.DataTable Table = GetDataTable();

			if (Table == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord DataTable is invalid");
				return;
			}


			int RecordCount = Table.Rows.Count;

			if (m_nActiveIndex < 0 || m_nActiveIndex >= RecordCount)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord invalid RecordIndex");
				return;
			}

			RECORD_TYPE Record = (RECORD_TYPE)Convert.ToInt32(Table.Rows[m_nActiveIndex]["Type"]);
			switch(Record)
			{
				case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
					// For a literal string the width follows the text length: typing "ABC" sets
					// the width box to "3".
					RecordLenEdit.Text = TextEdit.Text.Length.ToString();
					break;

				case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
					bool bVisible = true;
					// Two characters are needed before the "pt" test; shorter text always keeps
					// the alignment, width and lead-zero controls visible.
					if (TextEdit.Text.Length >= MAX_SHARED_DATA_LEN )
					{
                        //"pt"
						if ((TextEdit.Text[0] == 0x70 || TextEdit.Text[0] == 'P') &&
						    (TextEdit.Text[1] == 0x74 || TextEdit.Text[1] == 'T'))
							bVisible = false;
					}
	
					// Data starting with "pt" in either case, such as "PT0103", hides these
					// controls; any other text shows them again.
					AlignmentLabel.Visible = bVisible;
					AlignmentCombo.Visible = bVisible;
					RecordLenLabel.Visible = bVisible;
					RecordLenEdit.Visible = bVisible;
					LeadZeroButton.Visible = bVisible;
									
					if (UpdateSharedDataDesc != null)
						UpdateSharedDataDesc(TextEdit.Text);
										
					break;
			}

				
		}
		
		// Update the controls from XML
		// This function is called when a record is selected or an edit is cancelled
		// Inturn corresponds to rows in the templates DataTable
		private void UpdateFields_From_XML()
		{
			// Returns silently when there is no valid row, so Cancel with no selection only
			// changes the mode.
			if (GetDataTable == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord GetDataTable delegate is not handled");
				return;
			}

			System.Data.DataTable Table = GetDataTable();

			if (Table == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord DataTable is invalid");
				return;
			}


			int RecordCount = Table.Rows.Count;

			if (m_nActiveIndex < 0 || m_nActiveIndex >= RecordCount)
			{
				return;
			}

			RECORD_TYPE RecordType = (RECORD_TYPE)Convert.ToInt32(Table.Rows[m_nActiveIndex]["Type"]);
			
			//Update the caption to the record selected

			switch(RecordType)
			{
				// Caption per type: several types share one message. Local shared data and local
				// format use MSG_LOCAL_SHARED_DATA, remote format and local template use
				// MSG_LOCAL_TEMPLATE, and any type not listed clears the caption.
				case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
					Captionbar.Text = GetMessageString(MSG_STRING);
					break;

				case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
				case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
					Captionbar.Text = GetMessageString(MSG_REPEAT_CHAR);
					break;

				case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
					Captionbar.Text = GetMessageString(MSG_SPECIAL_CHAR);
					break;

				case RECORD_TYPE.RECORD_TYPE_LINE:
					Captionbar.Text = GetMessageString(MSG_LINE);
					break;

				case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
					Captionbar.Text = GetMessageString(MSG_NEW_LINE);
					break;

				case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
					Captionbar.Text = GetMessageString(MSG_REMOTE_SHARED_DATA);
					break;

				case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
					Captionbar.Text = GetMessageString(MSG_LOCAL_SHARED_DATA);
					break;
				case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
					Captionbar.Text = GetMessageString(MSG_LOCAL_TEMPLATE);
					break;
				case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
					Captionbar.Text = GetMessageString(MSG_REMOTE_TEMPLATE);
					break;

				case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
				case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
					Captionbar.Text = GetMessageString(MSG_REPEAT_LITERAL_STRING);
					break;

				case RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE:
					Captionbar.Text = GetMessageString(MSG_END_OF_TEMPLATE);
					break;

				case RECORD_TYPE.RECORD_TYPE_ERROR:
					Captionbar.Text = GetMessageString(MSG_ERROR_RECORD);
					break;

				default:
					Captionbar.Text = "";
					break;
			}

			// Update record no on the container. Note if selected record is RECORD_TYPE_END_OF_TEMPLATE
			// there is no need to show the record number
			if (RecordType == RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE )
				Clear_Record_Status();
			else
				Update_Record_Status(m_nActiveIndex + 1, RecordCount - 1);




			// The caption is already set when this block runs; if any column below is DBNull or
			// holds a value that does not convert, the exception is swallowed and the controls
			// keep whatever values they had.
			try
			{

				// All columns are read up front, whatever the record type, so a bad value in a
				// column the type does not use still stops the fill.
				JUSTIFICATION_TYPE Justification = (JUSTIFICATION_TYPE)Convert.ToInt32(Table.Rows[m_nActiveIndex]["Justification"]);
				int DataLength  = Convert.ToInt32(Table.Rows[m_nActiveIndex]["DataLength"]);
				int RecordLength = Convert.ToInt32(Table.Rows[m_nActiveIndex]["RecordLength"]);
				string shareprefix = (string)Table.Rows[m_nActiveIndex]["sharePrefix"];
				string Data = (string)Table.Rows[m_nActiveIndex]["Data"];
				int SC = Convert.ToInt32(Table.Rows[m_nActiveIndex]["SplValue"]);
				bool LeadZero = Convert.ToBoolean(Table.Rows[m_nActiveIndex]["LeadZero"]);

				// default edit settings

				EndofLineButton.Checked = false;
				LeadZeroButton.Checked = false;
				// Lead zero starts unchecked and disabled. Assigning AlignmentCombo.SelectedIndex
				// below raises AlignmentCombo_SelectedValueChanged when the index changes, and
				// that handler re-enables it for JUSTIFICATION_RIGHT in edit mode.
				LeadZeroButton.Enabled = false;
				
				switch(RecordType)
				{
					// For record string need to update the datalength control
					// record length and justification update handled by common code
					case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
						// The enum value is used directly as the combo position. Assigning
						// TextEdit.Text raises TextEdit_TextChanged, which sets the width to the
						// text length, and the next line then replaces it with the stored
						// RecordLength.
						AlignmentCombo.SelectedIndex = (int)Justification;
						TextEdit.Text = Data;
						RecordLenEdit.Text = RecordLength.ToString();
						LeadZeroButton.Checked = LeadZero;
					
						break;

					// For literal strings and shared data need to update justification and 
					// format specification in justification textbox
					case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
					case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:

						AlignmentCombo.SelectedIndex = (int)Justification;
						// For repeat records DataLength holds the repeat count, not the length of
						// the text.
						RepeatEdit.Text = DataLength.ToString();
						RecordLenEdit.Text = RecordLength.ToString();
						TextEdit.Text = Data;
						LeadZeroButton.Checked = LeadZero;
						break;


					// repeat character and end of line character check for ascii and high ascii
					// set the edit appropriately
					case RECORD_TYPE.RECORD_TYPE_LINE:
					case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
					case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
						
						// Printable codes 32 to 126 are shown as stored, and other codes appear as
						// "x" plus four hex digits. For example, a carriage return, code 13,
						// appears as "x000D", which GetSpecialCharacter turns back into code 13 on
						// save.
						RepeatEdit.Text = DataLength.ToString();
						if (Data.Length == 0)
							TextEdit.Text = "";
						else if (Convert.ToInt32(Data[0]) >= 32 && Convert.ToInt32(Data[0]) <= 126 )
							TextEdit.Text = Data; 
						else 
							TextEdit.Text = string.Format("x{0:X4}",Convert.ToInt32(Data[0])); 
						
						break;

					// Update the number controls
					case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
						// The new-line record keeps its count of lines in DataLength, and it is
						// shown as plain digits.
						TextEdit.Text = DataLength.ToString() ;					
						break;

					// Special characters must be ascii, high ascii or hex
					case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
						
						// Codes 0 to 31 select their list entry, 32 to 126 show the character
						// itself, and anything higher shows hex. For example, 65 shows "A" and 200
						// shows "x00C8".
						if (SC >= 0 && SC < 32)
							cbnSpecialChar.SelectedIndex = SC;
						else if (SC >= 32 && SC <= 126)
							cbnSpecialChar.Text = new string(Convert.ToChar(SC), 1); 
						else 
							cbnSpecialChar.Text = string.Format("x{0:X4}", SC); 

						break;

					// For Shared data and templates, check if the "pt" ab update alignment controls
					// else disable them. The local and remote shared data records detection is s
					// done based on prefix number
					case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
					case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:				
					case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
					case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
					case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
					case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
						// Assigning the text already runs TextEdit_TextChanged; the same
						// visibility test and description update are repeated here so they hold
						// when the text did not change.
						TextEdit.Text = Data;
						
						bool bVisible = true;
						if (TextEdit.Text.Length >= MAX_SHARED_DATA_LEN )
						{
							if ((TextEdit.Text[0] ==  'p' || TextEdit.Text[0] ==  'P') &&
							    (TextEdit.Text[1] ==  't' || TextEdit.Text[1] ==  'T'))
								bVisible = false;
						}
	
						AlignmentLabel.Visible = bVisible;
						AlignmentCombo.Visible = bVisible;
						RecordLenLabel.Visible = bVisible;
						RecordLenEdit.Visible = bVisible;
						LeadZeroButton.Visible = bVisible; 
						
						if (UpdateSharedDataDesc != null)
							UpdateSharedDataDesc(TextEdit.Text);
						
						// The stored alignment and width are restored after the visibility step,
						// so they are correct even when those controls are hidden for "pt" data.
						AlignmentCombo.SelectedIndex = (int)Justification;
						RecordLenEdit.Text = RecordLength.ToString();

						if (shareprefix.Length != 0)
						{
							// The stored prefix is parsed as decimal and padded to two digits, so
							// "5" shows as "05". A non-numeric prefix throws, and the catch then
							// skips the lead-zero check below.
							RemoteEdit.Text = string.Format("{0:D2}",Convert.ToInt32(shareprefix,10));
						}
						else
						{
							RemoteEdit.Text = "";
						}
						LeadZeroButton.Checked = LeadZero;
						break;


					// For error records the display parameters are different
					// Error Message is shown in the error box
					case RECORD_TYPE.RECORD_TYPE_ERROR:
						// For an error record, Data holds the message text and DataLength is shown
						// in the width box.
						ErrorLabel.Text = Data;
						RecordLenEdit.Text = DataLength.ToString();
						break;
														
				}
			}
			catch (Exception)
			{}
		}

		// Update the records on the XML
		// This function is called only when a user has done some modifications and pressed
		// the save button. On any failure during updation, the function returns false
		private bool UpdateFields_To_XML()
		{
			// With no validation callback the save is refused outright, because Validate_Record
			// would have nothing to call.
			if (ValidateInputData == null)
				return false;

			if (GetDataTable == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord GetDataTable delegate is not handled");
				return false;
			}

			System.Data.DataTable Table = GetDataTable();

			if (Table == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord DataTable is invalid");
				return false;
			}

			int RecordCount = Table.Rows.Count;

			if (m_nActiveIndex < 0 || m_nActiveIndex >= RecordCount)
			{
				return false;
			}

			try
			{
				// ShareProfix carries the record's data text for every type, not only a prefix.
				// The other values default to zero, false or empty, so a type that sets nothing,
				// such as an error record, stores those defaults.
				RECORD_TYPE RecordType= (RECORD_TYPE)Convert.ToInt32(Table.Rows[m_nActiveIndex]["Type"]);
				JUSTIFICATION_TYPE Justification = (JUSTIFICATION_TYPE)0;
				int DataLength = 0;
				int RecordLength = 0;
				string ShareProfix = "";
				int Shareno = 0;
				bool bEOL = false;
				int SplCharValue = 0;
				int ScId = 0;
				bool bLeadZero = false;
				char SplCharInvalid = ' ';
				// The end-of-line flag is taken from the check box for every type, including those
				// whose layout hides it.
				bEOL = EndofLineButton.Checked;
				switch(RecordType)
				{
					// For record strings validate the components and update the XML
					case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
						// The combo position is stored directly as the justification; it is -1
						// when nothing is selected.
						Justification = (JUSTIFICATION_TYPE)AlignmentCombo.SelectedIndex;
						if (RecordLenEdit.Text.Length > 0)
							RecordLength = Convert.ToInt32(RecordLenEdit.Text);
						else
							RecordLength = 0;
						// The literal text is the data, and its length is the data length; for
						// "HELLO" this gives 5.
						ShareProfix = TextEdit.Text;
						DataLength = ShareProfix.Length;
						break;
					
					// For literal arrays, validate the components and update the XML
					case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
						// For a repeat literal format string the repeat count goes to DataLength,
						// and RecordLength briefly copies it before the width box overwrites it.
						Justification = (JUSTIFICATION_TYPE)AlignmentCombo.SelectedIndex;
						if (RepeatEdit.Text.Length > 0)
							DataLength = Convert.ToInt32(RepeatEdit.Text);
						else
							DataLength = 0;
						RecordLength = DataLength;

						ShareProfix = TextEdit.Text;
						if (RecordLenEdit.Text.Length > 0)
							RecordLength = Convert.ToInt32(RecordLenEdit.Text);
						else
							RecordLength = 0;
						break;

					// For repeat character and end of line character, validate the components and update the XML
					case RECORD_TYPE.RECORD_TYPE_LINE:
					// These types store the repeat count as both DataLength and RecordLength, and
					// the justification stays 0 because the combo is not read for them.
					case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
					case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:		
						case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
						
						if (RepeatEdit.Text.Length > 0)
							DataLength = Convert.ToInt32(RepeatEdit.Text);
						else
							DataLength = 0;
						RecordLength = DataLength;
						ShareProfix = TextEdit.Text;
						break;

					// For end of line, do common code;
					case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
						// The new-line record stores a fixed record length of 40; its count of
						// lines is parsed from the text after validation.
						ShareProfix = TextEdit.Text;
						RecordLength = 40;
						break;

					// For special chararacter validate the components and update the XML
					case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
						// A picked list entry is turned back into an "x" hex string. For example,
						// "0DH - CR" splits at '-' into "0DH", gains the "x" prefix and loses the
						// trailing H, giving "x0D". Typed text without '-', such as "x1B", is kept
						// as typed.
						ShareProfix = cbnSpecialChar.Text;
						if (cbnSpecialChar.Text.Length > 1)
						{
							char[] splitter = new char[] {'-'};
							string[] arrData = ShareProfix.Split(splitter);
							if (arrData.Length > 1)
							{
								ShareProfix = arrData[0].Trim();
								if (ShareProfix[ShareProfix.Length-1] == 'H' || ShareProfix[ShareProfix.Length-1] =='h')
								{
									if (ShareProfix[0] != 'x' && ShareProfix[0] !='X')
										ShareProfix = "x" + ShareProfix;
									ShareProfix = ShareProfix.Substring(0,ShareProfix.Length-1);
								}
							}
						}
						else
						{
							// A single typed character is stored as its first encoded byte.
							byte[] bytes = AppGlobals.InSiteEncoding.GetBytes(ShareProfix);
							SplCharValue = (int)bytes[0];
						
						}
						// A special character always takes exactly one position.
						DataLength = RecordLength = 1;										
						break;

					// For shared and template records, validate the components and update the XML
					case RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE:
					case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
					case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
					case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:     
					case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
					case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
					case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
						// End-of-template records are read the same way as the shared-data types:
						// text, alignment and width.
						ShareProfix = TextEdit.Text;
						Justification = (JUSTIFICATION_TYPE)AlignmentCombo.SelectedIndex;
						if (RecordLenEdit.Text.Length > 0)
							RecordLength = Convert.ToInt32(RecordLenEdit.Text);
						else
							RecordLength = 0;
						
						DataLength = ShareProfix.Length;
						break;

					// Error Record has no updatable properties
					case RECORD_TYPE.RECORD_TYPE_ERROR:										
						break;

					default:
						break;
				}

				// The lead-zero flag is kept only with JUSTIFICATION_RIGHT justification. Any other
				// alignment stores false whatever the box shows.
				if (Justification == JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT)
					bLeadZero = LeadZeroButton.Checked;
				else
					bLeadZero = false;

				// Validate the record
				if (Validate_Record(RecordType, DataLength, RecordLength, ShareProfix) == false)
					return false;
				
				// Update special header
				if (RecordType == RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN ||
				    RecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR ||
				    RecordType == RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR ||
				    RecordType == RECORD_TYPE.RECORD_TYPE_LINE)
				{
					// These four types are reduced to one character. "x000D" and "13" both become
					// code 13, "A" stays "A", and input that cannot be parsed becomes a space.
					SplCharInvalid = GetSpecialCharacter(ShareProfix);
					ShareProfix = SplCharInvalid.ToString();

					if (RecordType == RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR)
					{
						byte[] bytes = AppGlobals.InSiteEncoding.GetBytes(ShareProfix);
						// The special-character value stored in SplValue is the code of the
						// converted character, for example 13 for "x0D".
						SplCharValue = ShareProfix[0];						
					}
				}


				if (RecordType == RECORD_TYPE.RECORD_TYPE_NEW_LINE)
				{
					// Non-numeric text throws here, and the catch at the end makes the save return
					// false.
					DataLength = Convert.ToInt32(ShareProfix);
				}
				
				// A snapshot of the whole row, taken before the Type and sharePrefix columns are
				// rewritten, so that a refusal from Check_with_template can put it back.
				object[] OldValues = Table.Rows[m_nActiveIndex].ItemArray;
				if (RecordType  == RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA || 
				    RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA || 
				    RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT ||
				    RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT ||
				    RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE ||
					RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE)
				{
					// Check if template, local shared data, remote shared data
					ScId = Convert.ToInt32(ShareProfix.Substring(4,2));
					// ScId uses the same two digits, so data shorter than six characters throws
					// and the save returns false. With a share number the record becomes remote,
					// and without one it becomes local. It becomes a template only when the data
					// starts with "pt01", in either case, and ScId is between 1 and MaxTemplates,
					// e.g. "pt0103" with MaxTemplates 5.
					if (RemoteEdit.Text.Length > 0)
					{
						// The share number is stored without padding, so "05" is saved as "5".
						Shareno = Convert.ToInt32(RemoteEdit.Text);
						Table.Rows[m_nActiveIndex]["sharePrefix"] = Shareno.ToString();
						if (String.Compare(ShareProfix, 0, "pt01" ,0, 4, true) == 0 &&
						    ScId > 0 &&
						    ScId <= MaxTemplates)
						{
							Table.Rows[m_nActiveIndex]["Type"] = Convert.ToInt32(RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE).ToString();
						}
						else
						{
							Table.Rows[m_nActiveIndex]["Type"] = Convert.ToInt32(RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA).ToString();
						}
						// The caption follows the new local or remote classification at once,
						// before the host's check runs.
						Captionbar.Text = GetMessageString(MSG_REMOTE_SHARED_DATA);
					}
					else
					{
						Table.Rows[m_nActiveIndex]["sharePrefix"] ="";
						if (String.Compare(ShareProfix, 0, "pt01" ,0, 4, true) == 0 &&
						    ScId > 0 &&
						    ScId <= MaxTemplates)
						{
							Table.Rows[m_nActiveIndex]["Type"] = Convert.ToInt32(RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE).ToString();
						}
						else
						{
							Table.Rows[m_nActiveIndex]["Type"] = Convert.ToInt32(RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA).ToString();
						}
						Captionbar.Text = GetMessageString(MSG_LOCAL_SHARED_DATA);
					}

				}

				if (Check_with_template != null)
				{
					// RecordType here is the type read before the Type column was rewritten above.
					// Shareno is 0 when the prefix box is empty. A refused record keeps the type
					// and prefix it had.
					if (Check_with_template(ShareProfix, DataLength, RecordLength, Justification, RecordType, Shareno, bEOL,
						SplCharValue, bLeadZero ) == false)
					{
						Table.Rows[m_nActiveIndex].ItemArray = OldValues;
						return false;
					}
				}

				// LocalTemplate Needs the deletion of shared parent
				if (RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE || RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE)
				{
					if (GetActiveTemplateID != null && DeleteParent != null)
					{
						// Characters 5 and 6 of the data give the id passed first, e.g.
						// "pt0103" gives 3. This runs once Check_with_template has accepted the
						// record.
						DeleteParent(Convert.ToInt32(ShareProfix.Substring(4,2)), GetActiveTemplateID());
					}
				}
																						

				// db update
				Table.Rows[m_nActiveIndex]["EOL"] = bEOL;
				Table.Rows[m_nActiveIndex]["Justification"] = Convert.ToInt32(Justification).ToString();
				Table.Rows[m_nActiveIndex]["DataLength"] = DataLength.ToString();
				Table.Rows[m_nActiveIndex]["RecordLength"] = RecordLength.ToString();
				Table.Rows[m_nActiveIndex]["Data"] = ShareProfix;
				Table.Rows[m_nActiveIndex]["SplValue"] = SplCharValue;
				Table.Rows[m_nActiveIndex]["RecordStatus"] = Convert.ToInt32(TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL);
				Table.Rows[m_nActiveIndex]["LeadZero"] = bLeadZero;

				// Committing marks the row as unchanged, so the table's RejectChanges can no
				// longer undo this edit; the host is then asked to write the records out.
				Table.AcceptChanges();
				if (WriteRecordsToXML != null)
				{
					WriteRecordsToXML();
				}

				return true;

			}
			catch (Exception)
			{					
				// Any exception while reading or converting the input, such as a "pt" code shorter
				// than six characters, ends the save with false, and the editor stays in edit
				// mode.
				return false;
			}

		}

		// Update the current record no player on the container
		public void Update_Record_Status(int RecordIndex, int Count)
		{
			// Shows the message for MSG_NO followed by position and count. For example, row index
			// 0 of a 5-row table arrives as 1 and 4 from UpdateFields_From_XML, which passes one
			// less than the row count.
			this.Captionbar.RecordStatus = string.Format ("{0} {1}/{2}",GetMessageString(MSG_NO), RecordIndex,Count);
			this.Captionbar.Invalidate();
		}

		// Clear the current record no  player on the container
		public void Clear_Record_Status()
		{
			this.Captionbar.RecordStatus = "";
		}

		// Captionbar colors
		public Color CaptionBackColor
		{
			get {return m_CaptionBackColor;}
			set 
			{ 
				// The new colour applies at once, even while the control has focus and shows the
				// focus colours.
				m_CaptionBackColor = value;
				this.Captionbar.BackColor = m_CaptionBackColor;
			}
		}

		public Color CaptionForeColor
		{
			get {return m_CaptionForeColor;}
			set 
			{ 
				m_CaptionForeColor = value;
				this.Captionbar.ForeColor = m_CaptionForeColor;
			}
		}
		
		// Get special character based on given input string
		// Input format: single character, hex x0D / X0D or decimal
		private char GetSpecialCharacter(string szInput)
		{
			// Accepts three forms: a single character is taken as is, text starting with 'x' or
			// 'X' is hex, and anything else is decimal. For example, "A", "x41" and "65" all give
			// 'A'.
			try
			{
				char SplChar = ' ';
				if (szInput.Length == 1)
				{
					SplChar = szInput[0];
				}
				else if (szInput[0] == 'x' || szInput[0] == 'X')
				{
					// Everything after the prefix is parsed as base 16, so "x000D" gives 13.
					SplChar = Convert.ToChar(Convert.ToInt32(szInput.Substring(1,szInput.Length-1), 16));
				}	
				else
				{
					SplChar = Convert.ToChar(Convert.ToInt32(szInput, 10));
				}	

				return SplChar;
			}
			catch (Exception  Exp) 
			{
					
			}
			// Empty input, text that does not parse, and values outside the char range all end
			// here and give a space.
			return ' ';

		}
		
		// Read only property to obtain text e ntered by user
		public int TextLength
		{
			// Length of the text in TextEdit, including text that has not been saved.
			get {return TextEdit.Text.Length;}
		}

		// Process when focus comes to current user control
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			// While the control has focus the caption bar uses fixed blue and yellow colours
			// instead of the configurable ones.
			this.Captionbar.BackColor = m_MTBlueColor;
			this.Captionbar.ForeColor = Color.Yellow;
		}

		// Process when focus leaves current user control
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			this.Captionbar.BackColor = m_CaptionBackColor;
			this.Captionbar.ForeColor = m_CaptionForeColor;
		}

		/// <summary>
		/// Fills the alignment and width from host-supplied values when bUpdateRecLen is set, then
		/// puts sVar in the description label. A non-numeric or out-of-range sJust throws, and the
		/// catch then skips the width and the label.
		/// </summary>
		public void SetSharedData_Attributes(string sVar, string sDefVal, string sJust, string sType, int iLen, bool bUpdateRecLen)
		{
			try
			{		
				if (bUpdateRecLen)
				{
					// An empty sJust leaves the current alignment selected and still updates the
					// width.
					if( sJust.Length > 0 )
						AlignmentCombo.SelectedIndex = Convert.ToInt32(sJust);

					RecordLenEdit.Text = iLen.ToString();
				}

				SharedDataDescLabel.Text = sVar;
			}
			catch (Exception Exp)
			{}
			return;
		}

		/// <summary>
		/// Empties the caption and hides the common label, edit and button controls. It leaves
		/// m_nActiveIndex as it is, so a later resize can show the old record's controls again.
		/// </summary>
		public void ClearProperties()
		{
			Captionbar.Text = "";
			Captionbar.RecordStatus = "";
			AlignmentLabel.Visible = false;
			AlignmentCombo.Visible = false;
			RecordLenLabel.Visible = false;
			RecordLenEdit.Visible = false;
			RepeatLabel.Visible = false;
			RepeatEdit.Visible = false;
			TextLabel.Visible = false;
			TextEdit.Visible = false;
			RemoteEdit.Visible = false;
			SaveButton.Visible = false;
			CancelButton.Visible = false;
			SharedDataDescLabel.Visible = false;
			SharedDataDesc.Visible = false;
		}
		// Validation checks to perform on update
		private bool Validate_Record(RECORD_TYPE RecordType, int DataLength, int RecordLength, string sData)
		{
			// Checks run in a fixed order: text, repeat count, alignment and width, then share
			// number. The first failure selects the offending input, gives it focus and returns
			// false, and any exception also gives false.
			try
			{
				if (!ValidateInputData(FIELD_TYPE.FIELD_TYPE_TEXT, sData))
				{
					if (RecordType == RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR)
					{
						cbnSpecialChar.SelectionStart = 0;
						cbnSpecialChar.SelectionLength = cbnSpecialChar.Text.Length;
						cbnSpecialChar.Focus();
					}
					else
					{
						TextEdit.SelectionStart = 0;
						TextEdit.SelectionLength = TextEdit.Text.Length;
						TextEdit.Focus();
					}
					return false;
				}

				if ((RecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING) ||
						(RecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR) ||        
					    (RecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING) ||
					    (RecordType == RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN) ||        
					    (RecordType == RECORD_TYPE.RECORD_TYPE_LINE))
				{
					// Only repeat-style records have their count checked; it is passed as the
					// parsed number, not the raw text.
					if (!ValidateInputData(FIELD_TYPE.FIELD_TYPE_REPEAT, DataLength.ToString()))
					{
						RepeatEdit.SelectionStart = 0;
						RepeatEdit.SelectionLength = RepeatEdit.Text.Length;
						RepeatEdit.Focus();
						return false;
					}
				}

				if ( (RecordType == RECORD_TYPE.RECORD_TYPE_LITERAL_STRING) ||
				    (RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA ) ||  
				    (RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA )  || 
				    (RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT ) ||
				    (RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE ) ||
					(RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT ) ||
				    (RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE )
				   )
				{
					// The alignment is checked by its displayed text. An empty selection makes the
					// index -1, which throws and ends in the catch with false.
					if (!ValidateInputData (FIELD_TYPE.FIELD_TYPE_ALIGNMENT,AlignmentCombo.Items[AlignmentCombo.SelectedIndex].ToString()) )
					{
						AlignmentCombo.Focus();
						return false;
					}

					if (!ValidateInputData(FIELD_TYPE.FIELD_TYPE_RECORD_LEN, RecordLength.ToString()))
					{
						RecordLenEdit.SelectionStart = 0;
						RecordLenEdit.SelectionLength = RecordLenEdit.Text.Length;
						RecordLenEdit.Focus();
						return false;
					}
	  
				}
				if ((RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA ) || 
				    (RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA) ||
				    (RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT) ||
				    (RecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE ) ||
					(RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT ) ||
				    (RecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE )
				   )
				{
					// The share-number text is checked as typed, including when it is empty for a
					// local record.
					if (!ValidateInputData(FIELD_TYPE.FIELD_TYPE_REMOTE_EXCAL, RemoteEdit.Text))
					{
						RemoteEdit.SelectionStart = 0;
						RemoteEdit.SelectionLength = RemoteEdit.Text.Length;
						RemoteEdit.Focus();
						return false;
					}
				}
			
				return true;
			}
			catch (Exception )
			{
			}
			return false;
		}

		// Accessor for wraprecords. Populates wrap accross lines component on user controls
		// code is written keeping in mind future use
		public bool WrapRecords
		{
			// Only read by the ReadOnly setter for RECORD_TYPE_LINE records.
			set { m_bWrap = value ;}
			get { return m_bWrap;}
		}

		// Captures return and escape keys to handle save and cancel properly 
		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			// Return saves (in edit mode only) and Escape cancels from anywhere in the panel. Both
			// keys are consumed, so child controls never receive them, and the handlers get a null
			// sender and null args.
			switch (keyData)
			{
				case System.Windows.Forms.Keys.Return:
					if (!m_bReadOnly)
						SaveButton_Click(null, null);
					return true;
	
				case System.Windows.Forms.Keys.Escape:
					CancelButton_Click(null, null);
					return true;
			}

			// Every other key, such as Tab, keeps the normal dialog handling.
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Maps the digits '0' to '9' to 0 to 9 and the letters 'A' to 'F' to 10 to 15; for
		/// example, 'C' gives 12. Any other character is measured from 'A' plus 10.
		/// </summary>
		private int Conv2Bin(int hex)
		{
			if ( hex >= '0' && hex <= '9' )
			{
				hex -= '0';
			}
			else
			{
				hex -= 'A';
				hex += 10;
			}
			return hex;
		}

		// Enables the leading zero option only for zero fill alignment while editing
		private void AlignmentCombo_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// Runs for user picks and for programmatic SelectedIndex assignments in
			// UpdateMessages, SetSharedData_Attributes and UpdateFields_From_XML.
			System.Data.DataTable Table = GetDataTable();

			if (Table == null)
			{
				Console.WriteLine("PropertiesEditor:SelectRecord DataTable is invalid");
				return;
			}

			int RecordCount = Table.Rows.Count;

			if (m_nActiveIndex < 0 || m_nActiveIndex >= RecordCount)
			{
				return;
			}

			try
			{
				// The combo position is cast straight to the enum, matching the way
				// UpdateFields_To_XML stores the justification.
				JUSTIFICATION_TYPE Justification = 0;
				Justification = (JUSTIFICATION_TYPE)AlignmentCombo.SelectedIndex;
				// Lead zero is enabled only for JUSTIFICATION_RIGHT while editing. A SelectedIndex of -1
				// matches nothing and disables it.
				if ( Justification == JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT && m_bReadOnly == false) 
				{
					LeadZeroButton.Enabled = true;
				}
				else 
				{
					LeadZeroButton.Enabled = false;
				}
			}
			catch (Exception Exp)
			{
				Console.WriteLine("AlignmentCombo_SelectedValueChanged" + Exp.Message);
			}
		}
	}
}
