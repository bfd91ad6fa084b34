/*
 * A dialog for editing the left, center and right sections of a header or footer as rich text,
 * which on OK turns each section into rows of a table supplied by the host. The host sets the
 * GetMessage, GetCurrentTable, GetActiveFormatIndex and UpdateFormatInfo delegates and can fill
 * the sections through UpdateSection before the form is shown. Entering a section editor marks it
 * as the active section, and the font and tag buttons act on whichever section was entered last.
 * On OK, the rows carrying the current format ID are removed, and each section's text is split
 * into runs that share one font. Each run is then split into tag, newline and text pieces that are
 * added as new rows, and the host is told through UpdateFormatInfo.
 */
namespace Blade {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Summary description for HeadFootSelector.
    /// </summary>
    public class HeadFootSelector : System.Windows.Forms.Form {
        // Header message string
        private const int MSG_LEFT_SECTION = 40016;
        /// <summary>
        /// Each of these IDs is passed to GetMessage in HeadFootSelector_Load to fetch a section
        /// label, a line of the instruction text or a button tooltip.
        /// </summary>
        private const int MSG_CENTER_SECTION = 40017;
        private const int MSG_RIGHT_SECTION = 40018;
        private const int MSG_FORMAT_STRING = 40019;
        private const int MSG_INSERT_PAGE_STRING = 40020;
        private const int MSG_FONT = 45010;
        private const int MSG_PAGE = 40022;
        private const int MSG_PAGENOFM = 40023;
        private const int MSG_DATE = 1238;
        private const int MSG_TIME = 1239;

        /// <summary>
        /// Used as the window caption; FormName sets it, and HeadFootSelector_Load applies it
        /// again.
        /// </summary>
        private string m_szFormName = "";

        /// <summary>
        /// The three section editors; their Enter handlers set m_nActiveSection, and
        /// UpdateSectionData reads their text on OK.
        /// </summary>
        private SectionEditView LeftSection;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private SectionEditView CenterSection;
        private System.Windows.Forms.Label label3;
        private SectionEditView RightSection;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnFont;
        private System.Windows.Forms.Button btnPage;
        private System.Windows.Forms.Button btnPageNofM;
        private System.Windows.Forms.Button btnDate;
        private System.Windows.Forms.Button btnTime;
        private System.Windows.Forms.Button btnImage;

        /// <summary>
        /// Chooses the editor and default font that the toolbar buttons use. It starts as the left
        /// section and is changed only by the three Enter handlers, so before any section is
        /// entered the buttons act on the left one.
        /// </summary>
        private HeaderFooterConst.SECTION_TYPE m_nActiveSection = HeaderFooterConst.SECTION_TYPE.LEFT_SECTION;

        private ToolTip TipFont;
        private ToolTip TipPage;
        private ToolTip TipPageNofM;
        private ToolTip TipDate;
        private ToolTip TipTime;

        /// <summary>
        /// Supplies display text by message ID; when it is null, HeadFootSelector_Load keeps the
        /// designer's label texts and sets no tooltips.
        /// </summary>
        public GetMessageString GetMessage;

        /// <summary>
        /// Per-section default fonts, used for inserted tags and to seed the font dialog when the
        /// editor reports no selection font; the font button, UpdateSection and the public font
        /// properties replace them.
        /// </summary>
        private System.Drawing.Font m_LeftSectionFont;
        private System.Drawing.Font m_CenterSectionFont;
        private System.Drawing.Font m_RightSectionFont;
        /// <summary>
        /// Returns the table that holds the rows of every format. On OK, only the rows whose ID
        /// equals GetActiveFormatIndex() are replaced, and UpdateFormatInfo is called once the new
        /// rows are in. Only GetCurrentTable is checked for null there, and any exception in that
        /// path is written to the console.
        /// </summary>
        public GetActiveTable GetCurrentTable;
        public UpdateFormat UpdateFormatInfo;
        public GetFormatIndex GetActiveFormatIndex;

        public delegate DataTable GetActiveTable();
        public delegate void UpdateFormat();
        public delegate int GetFormatIndex();
        public delegate string GetMessageString(int nMsgID);

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Builds the controls, then creates the tooltips, which receive their text in
        /// HeadFootSelector_Load, and gives each section its own starting font.
        /// </summary>
        public HeadFootSelector() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            TipFont = new ToolTip();
            TipPage = new ToolTip();
            TipPageNofM = new ToolTip();
            TipDate = new ToolTip();
            TipTime = new ToolTip();

            // Each section starts with its own Arial 12 font object, so replacing one section's
            // field leaves the other two untouched.
            m_LeftSectionFont = new System.Drawing.Font("Arial",12);
            m_CenterSectionFont = new System.Drawing.Font("Arial",12);
            m_RightSectionFont = new System.Drawing.Font("Arial",12);

            // The editors show these fonts as their base font. When the fields are replaced later,
            // the new font is not assigned back to the editor's Font property.
            LeftSection.Font = m_LeftSectionFont;
            CenterSection.Font = m_CenterSectionFont;
            RightSection.Font = m_RightSectionFont;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HeadFootSelector));
            this.LeftSection = new SectionEditView();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.CenterSection = new SectionEditView();
            this.label3 = new System.Windows.Forms.Label();
            this.RightSection = new SectionEditView();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.btnFont = new System.Windows.Forms.Button();
            this.btnPage = new System.Windows.Forms.Button();
            this.btnPageNofM = new System.Windows.Forms.Button();
            this.btnDate = new System.Windows.Forms.Button();
            this.btnTime = new System.Windows.Forms.Button();
            this.btnImage = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LeftSection
            // 
            this.LeftSection.AcceptsTab = true;
            this.LeftSection.DefJustification = System.Windows.Forms.HorizontalAlignment.Left;
            this.LeftSection.Location = new System.Drawing.Point(10, 157);
            this.LeftSection.MaxLength = 255;
            this.LeftSection.Name = "LeftSection";
            this.LeftSection.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.LeftSection.Size = new System.Drawing.Size(230,129);
            this.LeftSection.TabIndex = 0;
            this.LeftSection.Text = "";
            this.LeftSection.Enter += new System.EventHandler(this.LeftSection_Enter);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10,129);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(230,23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Left Section";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(242,129);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(231,23);
            this.label2.TabIndex = 3;
            this.label2.Text = "Center Section";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CenterSection
            // 
            this.CenterSection.DefJustification = System.Windows.Forms.HorizontalAlignment.Left;
            this.CenterSection.Location = new System.Drawing.Point(242, 157);
            this.CenterSection.MaxLength = 255;
            this.CenterSection.Name = "CenterSection";
            this.CenterSection.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.CenterSection.Size = new System.Drawing.Size(231,129);
            this.CenterSection.TabIndex = 2;
            this.CenterSection.Text = "";
            this.CenterSection.Enter += new System.EventHandler(this.CenterSection_Enter);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(475,129);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(231,23);
            this.label3.TabIndex = 5;
            this.label3.Text = "Right Section";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // RightSection
            // 
            this.RightSection.DefJustification = System.Windows.Forms.HorizontalAlignment.Left;
            this.RightSection.Location = new System.Drawing.Point(475, 157);
            this.RightSection.MaxLength = 255;
            this.RightSection.Name = "RightSection";
            this.RightSection.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.RightSection.Size = new System.Drawing.Size(231,129);
            this.RightSection.TabIndex = 4;
            this.RightSection.Text = "";
            this.RightSection.Enter += new System.EventHandler(this.RightSection_Enter);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Navy;
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif",8.25F,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,((System.Byte)(0)));
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.Location = new System.Drawing.Point(595, 55);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(106,30);
            this.button1.TabIndex = 6;
            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.Navy;
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Font = new System.Drawing.Font("Microsoft Sans Serif",8.25F,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,((System.Byte)(0)));
            this.button2.ForeColor = System.Drawing.Color.White;
            this.button2.Location = new System.Drawing.Point(595, 18);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(106,30);
            this.button2.TabIndex = 7;
            this.button2.Text = "Esc";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(10, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(576, 74);
            this.label4.TabIndex = 8;
            // 
            // btnFont
            // 
            this.btnFont.BackColor = System.Drawing.Color.Navy;
            this.btnFont.Image = ((System.Drawing.Image)(resources.GetObject("btnFont.Image")));
            this.btnFont.Location = new System.Drawing.Point(240,89);
            this.btnFont.Name = "btnFont";
            this.btnFont.Size = new System.Drawing.Size(29,28);
            this.btnFont.TabIndex = 9;
            this.btnFont.Click += new System.EventHandler(this.btnFont_Click);
            // 
            // btnPage
            // 
            this.btnPage.BackColor = System.Drawing.Color.Navy;
            this.btnPage.Image = ((System.Drawing.Image)(resources.GetObject("btnPage.Image")));
            this.btnPage.Location = new System.Drawing.Point(288,89);
            this.btnPage.Name = "btnPage";
            this.btnPage.Size = new System.Drawing.Size(29,28);
            this.btnPage.TabIndex = 10;
            this.btnPage.Click += new System.EventHandler(this.btnPage_Click);
            // 
            // btnPageNofM
            // 
            this.btnPageNofM.BackColor = System.Drawing.Color.Navy;
            this.btnPageNofM.Image = ((System.Drawing.Image)(resources.GetObject("btnPageNofM.Image")));
            this.btnPageNofM.Location = new System.Drawing.Point(326,89);
            this.btnPageNofM.Name = "btnPageNofM";
            this.btnPageNofM.Size = new System.Drawing.Size(29,28);
            this.btnPageNofM.TabIndex = 11;
            this.btnPageNofM.Click += new System.EventHandler(this.btnPageNofM_Click);
            // 
            // btnDate
            // 
            this.btnDate.BackColor = System.Drawing.Color.Navy;
            this.btnDate.Image = ((System.Drawing.Image)(resources.GetObject("btnDate.Image")));
            this.btnDate.Location = new System.Drawing.Point(374,89);
            this.btnDate.Name = "btnDate";
            this.btnDate.Size = new System.Drawing.Size(29,28);
            this.btnDate.TabIndex = 12;
            this.btnDate.Click += new System.EventHandler(this.btnDate_Click);
            // 
            // btnTime
            // 
            this.btnTime.BackColor = System.Drawing.Color.Navy;
            this.btnTime.Image = ((System.Drawing.Image)(resources.GetObject("btnTime.Image")));
            this.btnTime.Location = new System.Drawing.Point(413,89);
            this.btnTime.Name = "btnTime";
            this.btnTime.Size = new System.Drawing.Size(29,28);
            this.btnTime.TabIndex = 13;
            this.btnTime.Click += new System.EventHandler(this.btnTime_Click);
            // 
            // btnImage
            // 
            this.btnImage.BackColor = System.Drawing.Color.Silver;
            this.btnImage.Enabled = false;
            this.btnImage.Image = ((System.Drawing.Image)(resources.GetObject("btnImage.Image")));
            this.btnImage.Location = new System.Drawing.Point(461,89);
            this.btnImage.Name = "btnImage";
            this.btnImage.Size = new System.Drawing.Size(29,28);
            this.btnImage.TabIndex = 14;
            this.btnImage.Visible = false;
            this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
            // 
            // HeadFootSelector
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6,15);
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(712,293);
            this.Controls.Add(this.btnImage);
            this.Controls.Add(this.btnTime);
            this.Controls.Add(this.btnDate);
            this.Controls.Add(this.btnPageNofM);
            this.Controls.Add(this.btnPage);
            this.Controls.Add(this.btnFont);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.RightSection);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.CenterSection);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.LeftSection);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "HeadFootSelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Header";
            this.Load += new System.EventHandler(this.HeadFootSelector_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Opens a font dialog for the active section. If text is selected, the chosen font goes on
        /// that selection only; otherwise it replaces the section's default font, which changes
        /// only text inserted afterwards by the tag buttons.
        /// </summary>
        private void btnFont_Click(object sender, System.EventArgs e) {
            SectionEditView CurView = null;
            System.Drawing.Font CurFont = null;

            switch( m_nActiveSection ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                    CurView = CenterSection;
                    CurFont = m_CenterSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                    CurView = RightSection;
                    CurFont = m_RightSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                default :
                    CurView = LeftSection;
                    CurFont = m_LeftSectionFont;
                    break;
            }

            FontDialog fDialog = new FontDialog();

            // A rich text box reports a null SelectionFont when the selection mixes fonts, so the
            // dialog then starts from the section default instead.
            if (null == CurView.SelectionFont)
                fDialog.Font = CurFont;
            else
                fDialog.Font = CurView.SelectionFont;

            if( DialogResult.OK == fDialog.ShowDialog() ) {
                // With no selection, the existing text is left as it is and only the stored
                // default changes.
                if (CurView.SelectionLength > 0)
                    CurView.SelectionFont = fDialog.Font;
                else {
                    switch( m_nActiveSection ) {
                        case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                            m_CenterSectionFont = fDialog.Font;
                            break;
                        case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                            m_RightSectionFont = fDialog.Font;
                            break;
                        case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                        default :
                            m_LeftSectionFont = fDialog.Font;
                            break;
                    }
                }
            }

            // Focus goes back to the editor so that typing continues in the same section.
            if (null != CurView)
                CurView.Focus();
        }

        /// <summary>
        /// Appends predefined tag 0 at the end of the active section's text, in that section's
        /// default font.
        /// </summary>
        private void btnPage_Click(object sender, System.EventArgs e) {
            SectionEditView CurView = null;
            System.Drawing.Font CurFont = null;
            int nOldTextLength = 0;

            switch( m_nActiveSection ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                    CurView = CenterSection;
                    CurFont = m_CenterSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                    CurView = RightSection;
                    CurFont = m_RightSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                default :
                    CurView = LeftSection;
                    CurFont = m_LeftSectionFont;
                    break;
            }

            // CurFont is null only when a caller has stored a null font through UpdateSection or a
            // font property; nothing is inserted in that case.
            if (null == CurView || null == CurFont)
                return;

            nOldTextLength = CurView.Text.Length;
            // The caret is moved to the end so the tag is appended wherever the cursor was.
            // Setting SelectionFont before SelectedText makes the inserted text take the section
            // font.
            CurView.SelectionStart = nOldTextLength;
            CurView.SelectionLength = HeaderFooterConst.m_szPredefinedTags[0].Length;
            CurView.SelectionFont = CurFont;
            CurView.SelectedText = HeaderFooterConst.m_szPredefinedTags[0];

            CurView.Focus();
        }

        /// <summary>
        /// Same steps as btnPage_Click, but with predefined tag 1.
        /// </summary>
        private void btnPageNofM_Click(object sender, System.EventArgs e) {
            SectionEditView CurView = null;
            System.Drawing.Font CurFont = null;
            int nOldTextLength = 0;

            switch( m_nActiveSection ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                    CurView = CenterSection;
                    CurFont = m_CenterSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                    CurView = RightSection;
                    CurFont = m_RightSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                default :
                    CurView = LeftSection;
                    CurFont = m_LeftSectionFont;
                    break;
            }

            if (null == CurView || null == CurFont)
                return;

            nOldTextLength = CurView.Text.Length;
            CurView.SelectionStart = nOldTextLength;
            CurView.SelectionLength = HeaderFooterConst.m_szPredefinedTags[1].Length;
            CurView.SelectionFont = CurFont;
            CurView.SelectedText = HeaderFooterConst.m_szPredefinedTags[1];

            CurView.Focus();
        }

        /// <summary>
        /// Same steps as btnPage_Click, but with predefined tag 2.
        /// </summary>
        private void btnDate_Click(object sender, System.EventArgs e) {
            SectionEditView CurView = null;
            System.Drawing.Font CurFont = null;
            int nOldTextLength = 0;

            switch( m_nActiveSection ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                    CurView = CenterSection;
                    CurFont = m_CenterSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                    CurView = RightSection;
                    CurFont = m_RightSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                default :
                    CurView = LeftSection;
                    CurFont = m_LeftSectionFont;
                    break;
            }

            if (null == CurView || null == CurFont)
                return;

            nOldTextLength = CurView.Text.Length;
            CurView.SelectionStart = nOldTextLength;
            CurView.SelectionLength = HeaderFooterConst.m_szPredefinedTags[2].Length;
            CurView.SelectionFont = CurFont;
            CurView.SelectedText = HeaderFooterConst.m_szPredefinedTags[2];

            CurView.Focus();
        }

        /// <summary>
        /// Same steps as btnPage_Click, but with predefined tag 3.
        /// </summary>
        private void btnTime_Click(object sender, System.EventArgs e) {
            SectionEditView CurView = null;
            System.Drawing.Font CurFont = null;
            int nOldTextLength = 0;

            switch( m_nActiveSection ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                    CurView = CenterSection;
                    CurFont = m_CenterSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                    CurView = RightSection;
                    CurFont = m_RightSectionFont;
                    break;
                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                default :
                    CurView = LeftSection;
                    CurFont = m_LeftSectionFont;
                    break;
            }

            if (null == CurView || null == CurFont)
                return;

            nOldTextLength = CurView.Text.Length;
            CurView.SelectionStart = nOldTextLength;
            CurView.SelectionLength = HeaderFooterConst.m_szPredefinedTags[3].Length;
            CurView.SelectionFont = CurFont;
            CurView.SelectedText = HeaderFooterConst.m_szPredefinedTags[3];

            CurView.Focus();
        }

        /// <summary>
        /// Lets the user pick an image file, wraps its name and bitmap in a BitmapTag, and pastes
        /// it into the active section through the clipboard using a custom data format.
        /// </summary>
        private void btnImage_Click(object sender, System.EventArgs e) {
            OpenFileDialog ofdMap = new OpenFileDialog();
            ofdMap.InitialDirectory = Directory.GetCurrentDirectory();
            ofdMap.Filter = "Image Files(*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
            ofdMap.FilterIndex = 1;
            ofdMap.RestoreDirectory = true;
            if ( DialogResult.OK != ofdMap.ShowDialog() ) 
                return;

            SectionEditView CurView = null;

            switch( m_nActiveSection ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                    CurView = CenterSection;
                    break;
                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                    CurView = RightSection;
                    break;
                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                default :
                    CurView = LeftSection;
                    break;
            }

            if( null == CurView )
                return;

            Bitmap bitmap = new Bitmap(ofdMap.FileName);
            BitmapTag bt = new BitmapTag(ofdMap.FileName, bitmap);
			
            // GetFormat registers the format name if it is not yet known, so the same name yields
            // the same format for both the clipboard write and the paste check.
            DataFormats.Format tagsformat = System.Windows.Forms.DataFormats.GetFormat("InsiteReportTag");

            DataObject so = new DataObject(tagsformat.Name, bt);
            // This replaces whatever the system clipboard held before.
            System.Windows.Forms.Clipboard.SetDataObject(so);

			// The paste happens only if the editor accepts the custom format; otherwise the object
			// stays on the clipboard and the section is unchanged.
			if(CurView.CanPaste(tagsformat)) {
				CurView.Paste(tagsformat);
			}
        }


        /// <summary>
        /// Applies the caption and each section's justification, which overrides the designer's
        /// Left for center and right. It then loads the labels, the two-line instruction text and
        /// the tooltips through GetMessage.
        /// </summary>
        private void HeadFootSelector_Load(object sender, System.EventArgs e) {
            // If FormName was never set, this clears the designer caption, because m_szFormName
            // starts empty.
            this.Text = m_szFormName;

            LeftSection.DefJustification = System.Windows.Forms.HorizontalAlignment.Left;
            CenterSection.DefJustification = System.Windows.Forms.HorizontalAlignment.Center;
            RightSection.DefJustification = System.Windows.Forms.HorizontalAlignment.Right;

            if( null == GetMessage )
               return;
            label1.Text = GetMessage(MSG_LEFT_SECTION);
            label2.Text = GetMessage(MSG_CENTER_SECTION);
            label3.Text = GetMessage(MSG_RIGHT_SECTION);

            label4.Text = GetMessage(MSG_FORMAT_STRING) + "\r\n" + GetMessage(MSG_INSERT_PAGE_STRING);

            TipFont.SetToolTip(btnFont, GetMessage(MSG_FONT) );
            TipPage.SetToolTip(btnPage, GetMessage(MSG_PAGE) );
            TipPageNofM.SetToolTip(btnPageNofM, GetMessage(MSG_PAGENOFM) );
            TipDate.SetToolTip(btnDate, GetMessage(MSG_DATE) );
            TipTime.SetToolTip(btnTime, GetMessage(MSG_TIME) );
        }

        /// <summary>
        /// Each Enter handler records its section as the target for the font, tag and image
        /// buttons.
        /// </summary>
        private void LeftSection_Enter(object sender, System.EventArgs e) {
            m_nActiveSection = HeaderFooterConst.SECTION_TYPE.LEFT_SECTION;
        }

        private void CenterSection_Enter(object sender, System.EventArgs e) {
            m_nActiveSection = HeaderFooterConst.SECTION_TYPE.CENTER_SECTION;
        }

        private void RightSection_Enter(object sender, System.EventArgs e) {
            m_nActiveSection = HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION;
        }

       /// <summary>
       /// OK handler that rewrites the current format's rows. The button carries DialogResult.OK,
       /// so the form closes after this handler even when an exception was caught.
       /// </summary>
       private void button1_Click(object sender, System.EventArgs e) {
            if( null == GetCurrentTable )
                return;
            DataTable dtTable = null;
            try {
                dtTable = GetCurrentTable();
                DataRowCollection rows = dtTable.Rows;

                int nCurIndex = GetActiveFormatIndex();

                // Stepping i back after RemoveAt rechecks the row that moved into slot i. With IDs
                // [3,3,5] and current index 3, the loop removes index 0 twice and then keeps 5.
                for( int i = 0; i < rows.Count; i ++ ) {
                    int nTempInx = Convert.ToInt32(rows[i]["ID"]);
                    if( nCurIndex == nTempInx ) {
                        rows.RemoveAt(i);
                        i --;
                    }
                }
                // The sections are written in the order left, center, right, so their rows follow
                // one another in that order.
                UpdateSectionData(HeaderFooterConst.SECTION_TYPE.LEFT_SECTION,dtTable);
                UpdateSectionData(HeaderFooterConst.SECTION_TYPE.CENTER_SECTION,dtTable);
                UpdateSectionData(HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION,dtTable);

                UpdateFormatInfo();
            }
            catch(Exception exp) {
                Console.WriteLine("HeadFootSelector button1_Click "+exp.Message);
            }

   		}


        /// <summary>
        /// Passes the editor and name for the given section to UpdateRowData, then commits all
        /// pending table changes. It returns true in every case.
        /// </summary>
        private bool UpdateSectionData(HeaderFooterConst.SECTION_TYPE Section, DataTable dtTable) {
            switch( Section ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION : 
                    UpdateRowData("CenterSection",CenterSection,dtTable,Section);
                    break;

                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION : 
                    UpdateRowData("RightSection",RightSection,dtTable,Section);
                    break;

                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION : 
                default :
                    UpdateRowData("LeftSection",LeftSection,dtTable,Section);
                    break;
            }

            // AcceptChanges commits the removals and additions, so the rows no longer show as
            // added or deleted.
            dtTable.AcceptChanges();
            return true;
        }

        /// <summary>
        /// Turns one editor's text into table rows: one row for each piece of each run of
        /// characters that share a font. Each row carries the format ID, the section and the run
        /// font's attributes.
        /// </summary>
        private void UpdateRowData(string szSectionName, SectionEditView ActiveView, DataTable dtTable, HeaderFooterConst.SECTION_TYPE Section) {
            if( 0 == szSectionName.Length )
                return;
            if( null == ActiveView )
                return;
            if( null == dtTable )
                return;
            if( null == GetActiveFormatIndex )
                return;

            // An editor with no RTF produces no rows, so the section's old rows stay removed.
            if (0 == ActiveView.Rtf.Length) {
                return;
            }

            int nCurIndex = GetActiveFormatIndex();

            // Seeds the first run with the font character 0 is shown in.
            ActiveView.SelectionStart = 0;
            ActiveView.SelectionLength = 1;
            // The font of character 0 is the font recorded for the first run.
            Font CurFont = ActiveView.SelectionFont;
            string szNewStr = "";

            HeaderFooterConst.TOKEN_TYPE TokenType = HeaderFooterConst.TOKEN_TYPE.TEXT;
            string szNameToken = "";

            DataRow NewRow = null;

            int i;
            // Walks the text one character at a time from index 0. Setting SelectionStart keeps
            // the length of 1, so each step selects only character i. The pending run is written
            // out on the last character, on a newline, or when the font changes. On a font change,
            // character i is not part of the run being written; it starts the next run.
            for (i = 0; i < ActiveView.Text.Length; i ++) {
                ActiveView.SelectionStart = i;
                // A character whose selection is not plain text, such as an embedded object, is
                // skipped and not added to any run.
                if (ActiveView.SelectionType != RichTextBoxSelectionTypes.Text) {
                    continue;
                }

                // Font colour is not compared, so a change of colour alone does not start a new
                // run.
                if (i == ActiveView.Text.Length - 1           ||
                     ActiveView.SelectedText == "\n"          ||
                     CurFont.Name            != ActiveView.SelectionFont.Name ||
                     CurFont.Size            != ActiveView.SelectionFont.Size ||
                     CurFont.Bold            != ActiveView.SelectionFont.Bold ||
                     CurFont.Underline       != ActiveView.SelectionFont.Underline ||
                     CurFont.Italic          != ActiveView.SelectionFont.Italic ||
                     CurFont.Strikeout       != ActiveView.SelectionFont.Strikeout ) {
                    // On the last character or a newline, character i belongs to the run being
                    // written. For example, with plain "ab" followed by bold "cd", "ab" is written
                    // in plain at i=2, and "cd" is written in bold at i=3.
                    if (i == ActiveView.Text.Length - 1 || ActiveView.SelectedText == "\n") {
                        szNewStr += ActiveView.SelectedText;
                    }

					// Splitting around each "&[...]" keeps it as a piece of its own. For
					// "Pg &[X] ok" the pieces are "Pg ", "&[X]" and " ok". Empty pieces are
					// dropped below.
					string[] ss = System.Text.RegularExpressions.Regex.Split(szNewStr, @"(&\[[^\]]*\])");
					foreach ( string s in ss ) {
						// A newline is kept at the end of its run's text, so a piece is typed
						// NEWLINE only when the whole run is just "\n", as on an empty line.
						szNameToken = s;

						if(szNameToken.Length > 0) {
							// A piece is a tag only when it equals a predefined tag. Any other
							// piece is stored as text, as typed.
							if ( szNameToken.StartsWith("&[") && IsTag(szNameToken.Substring(1)) ) {   
								TokenType = HeaderFooterConst.TOKEN_TYPE.TAG;
							}
							else if (szNameToken == "\n") {
								TokenType = HeaderFooterConst.TOKEN_TYPE.NEWLINE;
							}
							else {
								TokenType = HeaderFooterConst.TOKEN_TYPE.TEXT;
							}

							NewRow = dtTable.NewRow();
							// The ID is stored as a string, Justification as the section enum's
							// integer value, and Type as the token enum's name; every piece of a
							// run gets the font of the run's first character.
							NewRow["ID"] = Convert.ToInt32(nCurIndex).ToString();
							NewRow["Justification"] = Convert.ToInt32(Section);
							NewRow["Type"] = TokenType.ToString();
							NewRow["Data"] = szNameToken;
							NewRow["FontName"] = CurFont.Name;
							NewRow["FontSize"] = CurFont.Size;
							NewRow["Bold"] = CurFont.Bold;
							NewRow["Italic"] = CurFont.Italic;
							NewRow["Underline"] = CurFont.Underline;
							NewRow["Strikeout"] = CurFont.Strikeout;
							dtTable.Rows.Add(NewRow);
						}
					}

                    // After a font change, character i starts the next run with its own font.
                    // After a newline the run starts empty and keeps the previous font.
                    if (ActiveView.SelectedText != "\n") {
                        szNewStr = ActiveView.SelectedText;
                        CurFont = ActiveView.SelectionFont;
                    }
                    else
                        szNewStr = "";
                }
                else {
                    szNewStr += ActiveView.SelectedText;
                }
            }
        }

        /// <summary>
        /// Called by the host to load stored content. It makes DispFont the section's default font,
        /// sets the alignment, and appends szData in that font at the end; repeated calls build a
        /// section up run by run.
        /// </summary>
        public void UpdateSection(HeaderFooterConst.SECTION_TYPE Section, string szData, Font DispFont) {
            SectionEditView CurView = null;
            
            switch( Section ) {
                case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION :
                    CurView = CenterSection;
                    m_CenterSectionFont = DispFont;
                    // The alignment is set on the selection, so it applies to the paragraph at the
                    // end of the text where szData is appended.
                    CurView.SelectionAlignment = HorizontalAlignment.Center;
                    break;
                case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION :
                    CurView = RightSection;
                    m_RightSectionFont = DispFont;
                    CurView.SelectionAlignment = HorizontalAlignment.Right;
                    break;
                case HeaderFooterConst.SECTION_TYPE.LEFT_SECTION :
                default :
                    CurView = LeftSection;
                    m_LeftSectionFont = DispFont;
                    CurView.SelectionAlignment = HorizontalAlignment.Left;
                    break;
            }

            int nOldTextLength = CurView.Text.Length;
            CurView.SelectionStart = nOldTextLength;
            CurView.SelectionLength = szData.Length;
            CurView.SelectionFont = DispFont;
            CurView.SelectedText = szData;
        }

        /// <summary>
        /// Setting the name updates the caption at once; HeadFootSelector_Load applies it again
        /// when the form loads.
        /// </summary>
        public string FormName {
            get{
                return m_szFormName;
            }
            set{
                m_szFormName = value;
                this.Text = m_szFormName;
            }
        }

        /// <summary>
        /// Setting these section font properties changes only the stored default, which is used by
        /// the font dialog and the tag buttons; the editor's displayed text is not restyled.
        /// </summary>
        public System.Drawing.Font LeftSectionFont {
            get {
                return m_LeftSectionFont;
            }
            set {
                m_LeftSectionFont = value;
            }
        }

        public System.Drawing.Font CenterSectionFont {
            get {
                return m_CenterSectionFont;
            }
            set {
                m_CenterSectionFont = value;
            }
        }

        public System.Drawing.Font RightSectionFont {
            get {
                return m_RightSectionFont;
            }
            set {
                m_RightSectionFont = value;
            }
        }


        /// <summary>
        /// Takes a token without its leading "&amp;". It returns true only when the token is
        /// bracketed and "&amp;" plus the token equals one of the predefined tags; for example,
        /// "[X]" is compared as "&amp;[X]".
        /// </summary>
        private bool IsTag(string szToken) {
            if(szToken.Length<0)
                return false;

            if ( szToken[0]=='[' && szToken[szToken.Length-1]==']') {
                szToken = "&"+szToken;
                for (int i = 0; i < HeaderFooterConst.m_szPredefinedTags.Length; i ++) {
                    if( szToken == HeaderFooterConst.m_szPredefinedTags[i] ) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
