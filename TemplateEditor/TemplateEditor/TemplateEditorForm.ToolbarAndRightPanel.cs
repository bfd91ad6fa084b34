/*
 * Builds the Template Editor form's toolbar and right-hand panel in code. Create_Toolbar makes
 * twenty toolbar buttons, five of them separators, stores a menu item in most of their Tags, sets
 * tooltips through GetMessage and sends clicks to EditorToolBar_ButtonClick. Create_Right_Panel
 * builds the template layout grid, the caption bar, the properties editor, hidden outline and
 * notes editors with close buttons, and the ActiveX template parser. It wires their events back to
 * form methods, so the layout and the properties editor share the same data, XML-writing and
 * message callbacks. RightPanel must already exist before Create_Right_Panel runs, because it
 * calls into RightPanel directly.
 */
namespace TemplateEditor {
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Resources;
    using AxTEMPLATEPARSERLib;
    using TEMPLATEPARSERLib;
    using RenreVex.Windows.FlickerFreeControls;

    /// <summary>
    /// This is the main Template Editor Form.
    /// </summary>
    public partial class TemplateEditorForm : System.Windows.Forms.Form {

        /// <summary>
        /// Creates every toolbar button, configures it, adds the buttons to the toolbar in display
        /// order and places the toolbar on the form itself, not on RightPanel. The menu fields are
        /// read here, so each Tag holds whatever those fields refer to at the moment this method
        /// runs.
        /// </summary>
        private void Create_Toolbar() {
            ResourceManager resources = new ResourceManager(typeof(TemplateEditorForm));

            // The toolbar and its buttons are new objects on every call, so calling this method
            // twice would add a second toolbar to the form.
            EditorToolBar = new System.Windows.Forms.ToolBar();

            tbNew = new System.Windows.Forms.ToolBarButton();
            tbOpen = new System.Windows.Forms.ToolBarButton();
            tbSave = new System.Windows.Forms.ToolBarButton();
            tbPrint = new System.Windows.Forms.ToolBarButton();
            tbSeperator1 = new System.Windows.Forms.ToolBarButton();
            tbEditCut = new System.Windows.Forms.ToolBarButton();
            tbEditCopy = new System.Windows.Forms.ToolBarButton();
            tbEditPaste = new System.Windows.Forms.ToolBarButton();
            tbEditUndo = new System.Windows.Forms.ToolBarButton();
            Seperator3 = new System.Windows.Forms.ToolBarButton();
            tbSeperator2 = new System.Windows.Forms.ToolBarButton();
            tbTerminalRead = new System.Windows.Forms.ToolBarButton();
            tbTerminalWrite = new System.Windows.Forms.ToolBarButton();
            tbTerminalConnect = new System.Windows.Forms.ToolBarButton();
            tbTerminalDisConnect = new System.Windows.Forms.ToolBarButton();
            tbSettings = new System.Windows.Forms.ToolBarButton();
            tbSeparator3 = new System.Windows.Forms.ToolBarButton();
            tbPageWidth = new System.Windows.Forms.ToolBarButton();
            tbSeparator = new System.Windows.Forms.ToolBarButton();
            tbAbout = new System.Windows.Forms.ToolBarButton();

            //
            // New Template
            //
            tbNew.ImageIndex = 0;
            // The Tag pairs the button with its File menu item. It is the only per-button link set
            // here besides the image and the tooltip, and the click handler receives the clicked
            // button through its event arguments.
            tbNew.Tag = miFile_New;
            // Tooltip texts come from GetMessage with a message constant rather than literals, so
            // they follow whatever message source that method uses.
            tbNew.ToolTipText = GetMessage(MSG_NEW_TEMPLATE);

            //
            // Open Template
            //
            tbOpen.ImageIndex = 1;
            tbOpen.Tag = miFile_Open;
            tbOpen.ToolTipText = GetMessage(MSG_OPEN_TEMPLATE);

            //
            // Save template
            //
            tbSave.ImageIndex = 2;
            tbSave.Tag = miFile_Save;
            tbSave.ToolTipText = GetMessage(MSG_SAVE_TEMPLATE);

            //
            // First seperator ------------------------------------
            //
            tbSeperator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

            //
            // Cut record from template
            //
            tbEditCut.ImageIndex = 13;
            // PushButton is already the default style; the edit buttons set it explicitly, while
            // the file and terminal buttons rely on the default.
            tbEditCut.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
            tbEditCut.Tag = miEdit_Cut;
            tbEditCut.ToolTipText = GetMessage(MSG_CUT_TIP_TEXT);

            //
            // Copy record
            //
            tbEditCopy.ImageIndex = 14;
            tbEditCopy.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
            tbEditCopy.Tag = miEdit_Copy;
            tbEditCopy.ToolTipText = GetMessage(MSG_COPY_TIP_TEXT);

            //
            // Paste record
            //
            tbEditPaste.ImageIndex = 15;
            tbEditPaste.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
            tbEditPaste.Tag = miEdit_Paste;
            tbEditPaste.ToolTipText = GetMessage(MSG_PASTE_TIP_TEXT);
            // Paste starts disabled, unlike Cut and Copy.
            tbEditPaste.Enabled = false;

            //
            // Second seperator ------------------------------------
            //
            tbSeperator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

            //
            // Undo last operation
            //
            tbEditUndo.ImageIndex = 16;
            tbEditUndo.Style = System.Windows.Forms.ToolBarButtonStyle.PushButton;
            tbEditUndo.Tag = miEdit_Undo;
            tbEditUndo.ToolTipText = GetMessage(MSG_UNDO_TIP_TEXT);

            //
            // Third seperator ------------------------------------
            //
            Seperator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

            //
            // Read from terminal
            //
            tbTerminalRead.ImageIndex = 6;
            tbTerminalRead.Tag = miTerminal_Read;
            tbTerminalRead.ToolTipText = GetMessage(MSG_READ_FROM_TERMINAL);
            // Read, Write, Disconnect and Print all start disabled; only Connect and Settings are
            // usable at startup among the terminal-related buttons.
            tbTerminalRead.Enabled = false;

            //
            // Write to terminal
            //
            tbTerminalWrite.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // DropDownButton gives Write a separate arrow that opens the menu assigned a few lines
            // below.
            tbTerminalWrite.ImageIndex = 7;
            tbTerminalWrite.Tag = miTerminal_Write;
            tbTerminalWrite.ToolTipText = GetMessage(MSG_WRITE_TO_TERMINAL);
            tbTerminalWrite.Enabled = false;

            //
            // Connect to terminal
            //
            tbTerminalWrite.DropDownMenu = m_cmWrite;
            tbTerminalConnect.ImageIndex = 8;
            tbTerminalConnect.Tag = miTerminal_Connect;
            tbTerminalConnect.ToolTipText = GetMessage(MSG_CONNECT_TO_TERMINAL);

            //
            // Disconnect to terminal
            //
            tbTerminalDisConnect.ImageIndex = 11;
            tbTerminalDisConnect.Tag = miTerminal_DisConnect;
            tbTerminalDisConnect.ToolTipText = GetMessage(MSG_DISCONNECT_FROM_TERMINAL);
            tbTerminalDisConnect.Enabled = false;

            //
            // Setup communication port
            //
            tbSettings.ImageIndex = 9;
            // Settings is tagged with m_miToolsSettings, which uses a different naming pattern
            // from the other menu fields.
            tbSettings.Tag = m_miToolsSettings;
            tbSettings.ToolTipText = GetMessage(MSG_PORT_SETTINGS);
            
            //
            // Print Template  
            //
            tbPrint.ImageIndex = 3;
            // Print is configured here, but its place on the toolbar comes from the AddRange list
            // below, where it follows Settings.
            tbPrint.Tag = miFile_Print;
            tbPrint.ToolTipText = GetMessage(MSG_PRINT_TEMPLATE);
            tbPrint.Enabled = false;

            //
            // Fourth seperator ------------------------------------
            //
            tbSeparator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

            //
            // Show grid
            //
            tbPageWidth.ImageIndex = 4;
            // The page-width button has two roles: its face is tagged with the grid menu item, and
            // its drop-down arrow opens PageMenu for choosing a page width.
            tbPageWidth.DropDownMenu = PageMenu;
            tbPageWidth.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            tbPageWidth.Tag = miView_Grid;
            // Pushed is set to true whatever the value of m_bShowGrid.
            tbPageWidth.Pushed = true;
            string strTemp = "";
            // The first tooltip line offers the opposite of the current grid state. For example,
            // with m_bShowGrid true the text reads the hide-grid message, a line break, then the
            // select-page-width message. m_bShowGrid is read only here, when the toolbar is built.
            if (m_bShowGrid == true)
                strTemp = GetMessage(MSG_HIDE_GRID);
            else
                strTemp = GetMessage(MSG_SHOW_GRID);        
            tbPageWidth.ToolTipText = strTemp + "\r\n" + GetMessage(MSG_SELECT_PAGE_WIDTH);

            //
            // Last seperator ------------------------------------
            //
            tbSeparator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;

            //
            // Help
            //
            tbAbout.ImageIndex = 10;
            tbAbout.Tag = miHelp_Contents;
            tbAbout.ToolTipText = GetMessage(MSG_HELP);

            // 
            // Toolbar
            // 
            EditorToolBar.Appearance = ToolBarAppearance.Flat;
            EditorToolBar.BorderStyle = BorderStyle.FixedSingle;
            // Each button is 38 by 38 pixels. ImageIndex values refer to positions in the form's
            // ImageList assigned on the next line.
            EditorToolBar.ButtonSize = new System.Drawing.Size(38, 38);
            EditorToolBar.ShowToolTips = true;
            EditorToolBar.ImageList = ImageList;
            // Toolbar order is set by this list, not by the order of the configuration blocks
            // above. Separators sit between groups: file, edit, undo, terminal and print, page
            // width, help.
            EditorToolBar.Buttons.AddRange(new ToolBarButton[] {
                tbNew,
                tbOpen,
                tbSave,
                tbSeperator1,
                tbEditCut,
                tbEditCopy,
                tbEditPaste,
                tbSeperator2,
                tbEditUndo,
                Seperator3,
                tbTerminalRead,
                tbTerminalWrite,
                tbTerminalConnect,
                tbTerminalDisConnect,
                tbSettings,
                tbPrint,
                tbSeparator3,
                tbPageWidth,
                tbSeparator,
                tbAbout});

            // A single handler serves all buttons. It tells them apart through the ToolBarButton
            // passed in its event arguments.
            EditorToolBar.ButtonClick +=
                new ToolBarButtonClickEventHandler(this.EditorToolBar_ButtonClick);

            //
            // Add to the Parent Control
            //
            Controls.Add(EditorToolBar);
        }

        /// <summary>
        /// Creates and wires the right panel's child controls, then fills the product list. Layout
        /// is suspended for the whole build, and the ActiveX parser is kept inside a
        /// BeginInit/EndInit pair so that its OcxState is applied before the control finishes
        /// initializing.
        /// </summary>
        private void  Create_Right_Panel() {
            TemplateLayout = new Layout();
            TemplateNameLabel = new CaptionbarLabel();
            PropertiesPanel = new FlickerFreePanel();
            PropertiesLayout = new PropertiesEditor();
            // The ActiveX host is created here, but its state is loaded from resources further
            // down, between BeginInit and EndInit.
            m_Parser   = new AxTEMPLATEPARSERLib.AxTemplateParser();
            ResourceManager resources = new ResourceManager(typeof(TemplateEditorForm));
            ((System.ComponentModel.ISupportInitialize)(this.m_Parser)).BeginInit();
            // Suspending layout stops RightPanel from re-laying-out after each property change and
            // each control added; ResumeLayout(false) at the end releases it without forcing an
            // immediate layout pass.
            RightPanel.SuspendLayout();
            // 
            // Right Panel
            // 
            RightPanel.DockPadding.All = 1;         

            //
            // TemplateLayout
            //
            TemplateLayout.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            // Location and Size on this control and on the other docked controls are overridden by
            // their Dock settings once layout runs.
            TemplateLayout.AllowDrop = true;
            TemplateLayout.BackColor = System.Drawing.Color.White;
            // CellSize and PageWidth set the grid geometry: cells are 15 units, and a record line
            // starts 40 cells wide until the user picks another width from PageMenu.
            TemplateLayout.CellSize = 15;
            TemplateLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            TemplateLayout.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            TemplateLayout.GridColor = System.Drawing.Color.FromArgb(((System.Byte)(211)), ((System.Byte)(211)), ((System.Byte)(211)));
            TemplateLayout.Location = new System.Drawing.Point(0, 40);
            TemplateLayout.Name = "TemplateLayout";
            TemplateLayout.PageWidth = 40;
            // ShowGrid and ShowControlChar copy the form's current flags once. Later changes to
            // the form fields do not reach the layout through this assignment.
            TemplateLayout.ShowGrid = m_bShowGrid;
            TemplateLayout.ShowControlChar = m_bShowControlChar; 
            TemplateLayout.Size = new System.Drawing.Size(621, 295);
            TemplateLayout.TabIndex = 0;
            // The layout gets no data of its own here. Record editing, insertion, deletion, XML
            // writing, data table lookup, template usage and colour, the active template ID and
            // message text are all requested through these events and answered by form methods.
            TemplateLayout.OnSelectionChanged += new Layout.DgSelectionChanged(this.OnRecordSelectionChanged);
            TemplateLayout.DgateEditRecord += new Layout.DgEditRecord(this.OnRecordEdit);
            TemplateLayout.WriteRecordsToXML += new TemplateEditor.Layout.DgWriteToXML(this.WriteDatasetToXML);
            TemplateLayout.GetDataTable += new TemplateEditor.Layout.DgGetDataTable(this.GetDataTable);
            TemplateLayout.GetMessageString += new TemplateEditor.Layout.DgGetMessage(this.GetMessage);
            TemplateLayout.DgateDeleteRecord +=new TemplateEditor.Layout.DgDeleteRecord(OnRecordDelete);
            TemplateLayout.DgateInsertRecord+=new Layout.DgInsertRecord(this.OnRecordInsert);
            TemplateLayout.DgateGetTemplateUsage+=new Layout.DgGetTemplateUsage(this.GetTemplateUsage);
            TemplateLayout.DgateDispContextMenu+=new TemplateEditor.Layout.DgateShowContextMenu(this.OnTrackPopMenu);
            // Copy_Record_State, DeleteParent, WriteDatasetToXML, GetDataTable,
            // GetActiveTemplateID and GetMessage are also attached to PropertiesLayout below. Both
            // editors therefore reach the same form state, and changing one of these methods
            // affects both.
            TemplateLayout.Copy_Record_Status += new Layout.dgCopy_Record_Status(this.Copy_Record_State);
            TemplateLayout.GetTreeItemSelected += new Layout.DgTreeItemSelected(this.GetTreeItemSelected);
            TemplateLayout.GetActiveTemplateID += new Layout.DgGetActiveTemplateID(this.GetActiveTemplateID);
            TemplateLayout.GetTemplateColor += new Layout.DgGetTemplateColor(this.GetTemplateColor);
            TemplateLayout.DeleteParent += new Layout.DgDeleteParent(this.DeleteParent);
            TemplateLayout.UpdateRecordString += new TemplateEditor.Layout.DgUpdateRecordString(this.UpdateRecordString);
            // WrapRecords is taken from m_bWrap, just like PropertiesLayout.WrapRecords below, so
            // both editors start with the same wrap setting.
            TemplateLayout.WrapRecords = m_bWrap;


            //
            // TemplateNameLabel
            //
            TemplateNameLabel.BackColor =  m_MTGreenColor;
            TemplateNameLabel.ForeColor = m_clrForeColor;
            TemplateNameLabel.Dock = System.Windows.Forms.DockStyle.Top;
            TemplateNameLabel.Font = new Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            TemplateNameLabel.Location = new System.Drawing.Point(0, 0);
            TemplateNameLabel.Name = "TemplateNameLabel";
            TemplateNameLabel.Size = new System.Drawing.Size(621, 50);
            TemplateNameLabel.TabStop = false;
            TemplateNameLabel.Text = "";
            TemplateNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;  
            // The caption bar raises template, product, info and notes events; the form handles
            // them in OnTemplateSelChanged, OnProductSelectionChanged, ShowInfoView and
            // ShowNotesView.
            TemplateNameLabel.TemplateSelectionChanged += new CaptionbarLabel.OnTemplateSelecionChanged (this.OnTemplateSelChanged);
            TemplateNameLabel.ShowInfo += new CaptionbarLabel.OnShowInfo(this.ShowInfoView);
            TemplateNameLabel.ShowNotes += new CaptionbarLabel.OnShowNotes(this.ShowNotesView);
            TemplateNameLabel.ProductSelectionChanged +=new CaptionbarLabel.OnProductSelectionChanged(this.OnProductSelectionChanged);
            TemplateNameLabel.InfoTooltip.SetToolTip(TemplateNameLabel.m_InfoButton, GetMessage(MSG_INFO_TIP));
            TemplateNameLabel.NotesTooltip.SetToolTip(TemplateNameLabel.m_NotesPictureBox, GetMessage(MSG_NOTES_TIP));
            // The product and template captions are the message text followed by " :".
            TemplateNameLabel.m_ProductLabel.Text = GetMessage(MSG_PRODUCT) + " :";
            TemplateNameLabel.m_TemplateLabel.Text = GetMessage(MSG_TEMPLATE) + " :";

            // Fills the template combo with one numbered entry per allowed template, counting from
            // 1. With m_nMaxTemplates equal to 3, it gets the template message followed by 1, 2
            // and 3. With zero or a negative value, the loop adds nothing.
            for (int i=0; i<m_nMaxTemplates; i++) {
                TemplateNameLabel.m_TemplateCombo.Items.Add(string.Format("{0} {1}",GetMessage(MSG_TEMPLATE),(i+1)));
            }
     
            // 
            // PropertiesPanel
            // 
            PropertiesPanel.BackColor = Color.White; 
            PropertiesPanel.BorderStyle = BorderStyle.FixedSingle;     
            // PropertiesPanel docks to the bottom with a fixed height of 132. TemplateLayout,
            // docked Fill, takes whatever height remains between this panel and the caption bar.
            PropertiesPanel.Dock = DockStyle.Bottom;
            PropertiesPanel.Location = new System.Drawing.Point(0, 305);
            PropertiesPanel.Name = "PropertiesPanel";
            PropertiesPanel.Size = new System.Drawing.Size(621, 132);
            PropertiesPanel.TabStop = false;
            

            //
            // Properties Layout
            //
            PropertiesLayout.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            PropertiesLayout.BackColor = System.Drawing.Color.White;
            PropertiesLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            PropertiesLayout.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            PropertiesLayout.Location = new System.Drawing.Point(0, 0);
            PropertiesLayout.Name = "Properties Layout";
            // PropertiesLayout fills PropertiesPanel, so its 102 height only matters until the
            // panel lays it out.
            PropertiesLayout.Size = new System.Drawing.Size(621, 102);
            PropertiesLayout.TabIndex = 1;
            PropertiesLayout.GetMessageString += new PropertiesEditor.GetMessage(this.GetMessage);
            PropertiesLayout.CancelOperation += new PropertiesEditor.CancelMode(this.OnCancelOperation);
            PropertiesLayout.SaveOperation += new PropertiesEditor.SaveMode(this.OnSaveOperation);
            PropertiesLayout.WriteRecordsToXML += new PropertiesEditor.WriteToXML(this.WriteDatasetToXML);
            PropertiesLayout.GetDataTable += new PropertiesEditor.DgGetDataTable(this.GetDataTable);
            PropertiesLayout.CaptionBackColor = m_MTGreenColor; 
            PropertiesLayout.CaptionForeColor = m_clrForeColor;
            // UpdateMessages runs after GetMessageString has its handler attached; moving it above
            // that line would run it before the form's GetMessage is reachable through that event.
            PropertiesLayout.UpdateMessages();
            // These handlers are attached after UpdateMessages, so that call runs before
            // validation, template checks and shared-data updates have handlers.
            PropertiesLayout.ValidateInputData += new PropertiesEditor.DgValidateInputData(this.Validate_Inputdata);
            PropertiesLayout.Check_with_template += new PropertiesEditor.DgCheck_With_Template(this.Check_With_Template);
            PropertiesLayout.UpdateSharedDataDesc += new PropertiesEditor.DgUpdateSharedDataDesc(this.OnUpdateSharedDataDesc);
            PropertiesLayout.Copy_Record_Status += new PropertiesEditor.dgCopy_Record_Status(this.Copy_Record_State);
            PropertiesLayout.DeleteParent +=new PropertiesEditor.DgDeleteParent(this.DeleteParent);
            PropertiesLayout.GetActiveTemplateID += new PropertiesEditor.DgGetActiveTemplateID(this.GetActiveTemplateID);
            PropertiesLayout.WrapRecords = m_bWrap;

            //
            //Code emitter
            //

            m_CodeEmitter = new TemplateCodeEmitter();

            // 
            // OutlineEditor
            // 
            OutlineEditor = new System.Windows.Forms.RichTextBox();
            // The outline editor starts hidden and zero-sized. It is added to RightPanel but takes
            // no space until something resizes it and makes it visible.
            OutlineEditor.BackColor = System.Drawing.Color.LightGoldenrodYellow;
            OutlineEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            OutlineEditor.Location = new System.Drawing.Point(0, 40);
            OutlineEditor.Name = "OutlineEditor";
            OutlineEditor.Size = new System.Drawing.Size(0, 0);
            OutlineEditor.TabStop = false;
            OutlineEditor.Text = "";
            OutlineEditor.Visible = false;
            // MaxLength limits what can be typed into the editor to 512 characters.
            OutlineEditor.MaxLength = 512;
            OutlineEditor.Font = new Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            OutlineEditor.ForeColor = Color.Red;

            // 
            // Close Info
            // 
            btnCloseInfo = new Button();
            btnCloseInfo.BackColor = Color.Navy;
            btnCloseInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCloseInfo.Location = new System.Drawing.Point(260, 410);
            // The button's Name is set to the same localized close text as its caption.
            btnCloseInfo.Name = GetMessage(MSG_CLOSE);
            btnCloseInfo.Size = new System.Drawing.Size(0, 0);
            btnCloseInfo.TabStop = false;
            btnCloseInfo.Text = GetMessage(MSG_CLOSE);
            btnCloseInfo.Visible = false;
            btnCloseInfo.Font = new Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            btnCloseInfo.ForeColor = Color.White;
            // Each close button has its own Click handler.
            btnCloseInfo.Click += new EventHandler(btnCloseInfo_Click);

            // 
            // NotesEditor
            // 
            NotesEditor = new System.Windows.Forms.RichTextBox();
            NotesEditor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            NotesEditor.Location = new System.Drawing.Point(0, 40);
            NotesEditor.Name = "NotesEditor";
            NotesEditor.Size = new System.Drawing.Size(0, 0);
            // Unlike the outline editor, the notes editor is read-only, so the user cannot type
            // into it.
            NotesEditor.ReadOnly = true; 
            NotesEditor.TabStop = false;
            NotesEditor.Text = "";
            NotesEditor.Visible = false;
            NotesEditor.MaxLength = 512;
            NotesEditor.Font = new Font("Arial", 10F, System.Drawing.FontStyle.Regular);

            // 
            // Close Notes
            // 
            btnCloseNotes = new Button();
            btnCloseNotes.BackColor = Color.Navy;
            btnCloseNotes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            // Both close buttons share the location 260, 410 and start hidden and zero-sized, so
            // they overlap whenever both are shown.
            btnCloseNotes.Location = new System.Drawing.Point(260, 410);
            btnCloseNotes.Name = GetMessage(MSG_CLOSE);
            btnCloseNotes.Size = new System.Drawing.Size(0, 0);
            btnCloseNotes.TabStop = false;
            btnCloseNotes.Text = GetMessage(MSG_CLOSE);
            btnCloseNotes.Visible = false;
            btnCloseNotes.Font = new Font("Arial", 10F, System.Drawing.FontStyle.Regular);
            btnCloseNotes.ForeColor = Color.White;
            btnCloseNotes.Click += new EventHandler(btnCloseNotes_Click);
            

            // 
            // TemplateParser
            // 
            this.m_Parser.Enabled = true;
            this.m_Parser.Location = new System.Drawing.Point(80, 128);
            this.m_Parser.Name = "TemplateParser";
            // The parser's saved ActiveX state is read from the form's resources under the key
            // TemplateParser.OcxState. A missing or wrong-typed resource would fail here, while
            // the control is still between BeginInit and EndInit.
            this.m_Parser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("TemplateParser.OcxState")));
            this.m_Parser.Size = new System.Drawing.Size(100, 50);
            this.m_Parser.TabIndex = 0;
            // The parser asks for shared-data elements and share-data validation through events,
            // and sends template, parent, child and element writes back through events. Each one
            // is handled by a TemplateParser_ or m_Parser_ method on the form.
            this.m_Parser.GetSDElement += new AxTEMPLATEPARSERLib._DTemplateParserEvents_GetSDElementEventHandler(this.TemplateParser_GetSDElement);
            this.m_Parser.WriteParent += new AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteParentEventHandler(this.TemplateParser_WriteParent);
            this.m_Parser.ValidateShareData += new AxTEMPLATEPARSERLib._DTemplateParserEvents_ValidateShareDataEventHandler(this.m_Parser_ValidateShareData);
            this.m_Parser.WriteElement += new AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteElementEventHandler(this.TemplateParser_WriteElement);
            this.m_Parser.WriteChild += new AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteChildEventHandler(this.TemplateParser_WriteChild);
            this.m_Parser.WriteTemplate += new AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteTemplateEventHandler(this.TemplateParser_WriteTemplate);
            //
            // Add controls to parent control
            //
            PropertiesPanel.Controls.Add(PropertiesLayout);
            // Add order matters for docking: controls added later are docked first.
            // PropertiesPanel (bottom) and TemplateNameLabel (top) therefore take their edges
            // before TemplateLayout fills the rest. Adding TemplateLayout after them would let it
            // cover the whole panel.
            RightPanel.Controls.Add(OutlineEditor);
            RightPanel.Controls.Add(btnCloseInfo);
            RightPanel.Controls.Add(NotesEditor);
            RightPanel.Controls.Add(btnCloseNotes);
            RightPanel.Controls.Add(TemplateLayout);
            RightPanel.Controls.Add(TemplateNameLabel);
            RightPanel.Controls.Add(PropertiesPanel);
            // The parser is added last and is not docked, so it keeps its fixed location and size
            // and does not take part in the dock layout above.
            RightPanel.Controls.Add(this.m_Parser);
            ((System.ComponentModel.ISupportInitialize)(this.m_Parser)).EndInit();
            // EndInit comes after the parser is added to RightPanel, completing the init pair
            // opened at the start; layout resumes only after that.
            RightPanel.ResumeLayout(false);


            // LoadProducts runs last, after the caption bar and every other control here exist and
            // have their event handlers attached.
            LoadProducts();
        }     
    }
}
