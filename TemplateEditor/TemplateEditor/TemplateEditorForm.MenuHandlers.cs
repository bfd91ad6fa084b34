/*
 * Wires the editor form's menus and toolbar to their actions: it builds the left toolbox panel and
 * handles file open, new and save, view toggles, page width, recent files, clipboard edits,
 * terminal connect, read, write and settings, and language switching. The handlers share form
 * state. m_bEditing, m_bTemplateModified and m_bWroteToTerminal feed Verify_Save_Template before
 * the current template is replaced, and each view toggle stores its new value in the first row of
 * m_DefSettingsTable. Several actions go through menu items: toolbar buttons click the MenuItem
 * held in their Tag, and Open, New and Save disconnect by clicking miTerminal_DisConnect.
 * Connecting runs ConnectToTerminal on a worker thread while a borderless status form is shown,
 * then enables or disables the terminal controls as a group.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Collections.Generic;
using System.Media;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Resources;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using Blade;



namespace TemplateEditor
{
	public partial class TemplateEditorForm : Form
	{
		/// <summary>
		/// Builds the toolbox tree and the usage label inside LeftPanel, subscribes the form to the
		/// tree's events, and then fills the groups. Layout is suspended while both controls are
		/// docked, so the Fill and Bottom docking are resolved together at ResumeLayout. Nodes are
		/// added only after layout resumes.
		/// </summary>
		private void Create_Left_Panel()  
		{
            TemplateTree = new Blade.BladeToolbox();
            TemplateUsage = new System.Windows.Forms.Label();
            LeftPanel.SuspendLayout();

            //
            // TemplateTree
            //
            TemplateTree.BackColor = System.Drawing.Color.White;
            TemplateTree.Dock = System.Windows.Forms.DockStyle.Fill;
            TemplateTree.Location = new System.Drawing.Point(0, 0);
            TemplateTree.Name = "TemplateTree";
            TemplateTree.Size = new System.Drawing.Size(144, 400);
            TemplateTree.TabIndex = 3;
            TemplateTree.Parent = this.LeftPanel;
            // Without these four subscriptions, GetTreeItemSelected, UpdateItemLabel,
            // DeleteItemLabel and CheckItemLabelExist would never be called for events raised by
            // this tree.
            TemplateTree.GetTreeItemSelected +=new Blade.BladeToolbox.DgTreeItemSelected(this.GetTreeItemSelected);
            TemplateTree.UpdateItemLabel +=new Blade.BladeToolbox.DgUpdateItemLabel(this.UpdateItemLabel);
            TemplateTree.DeleteItem +=new Blade.BladeToolbox.DgDeleteItem(this.DeleteItemLabel);
            TemplateTree.CheckNameExist +=new Blade.BladeToolbox.DgCheckNameExist(this.CheckItemLabelExist);

            // TemplateUsage 
            //
            TemplateUsage.BackColor = System.Drawing.Color.White;
            TemplateUsage.Dock = System.Windows.Forms.DockStyle.Bottom;
            TemplateUsage.Location = new System.Drawing.Point(0, 400);
            // The label text comes from GetMessage, so UpdateToolbox or a rebuild is needed to
            // show it in another language.
            TemplateUsage.Text = GetMessage(MSG_USAGE);
            TemplateUsage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            TemplateUsage.Size = new System.Drawing.Size(144, 35);
            TemplateUsage.TextAlign = ContentAlignment.MiddleCenter;
            TemplateUsage.Font = new Font("Arial", 11f, FontStyle.Bold);
            TemplateUsage.Parent = this.LeftPanel;
            TemplateUsage.TabStop = false;
            LeftPanel.ResumeLayout(false);

            // Children are keyed by the parent id cast from enumToolboxGroups, so a group's parent
            // node must exist before its children are added. Each ToolboxDropDetail pairs the
            // record type created on drop with the item's position in its group enum.
            TemplateTree.AddParentNode((int)enumToolboxGroups.enumGrpText, GetMessage(MSG_TEXT));
            TemplateTree.AddChildNode((int)enumToolboxGroups.enumGrpText, GetMessage(MSG_STRING),
                m_szIconsDir + "String.ico", new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_LITERAL_STRING, (int)enumToolboxGroupText.enumTextString),"",false,false);
            TemplateTree.AddChildNode((int)enumToolboxGroups.enumGrpText, GetMessage(MSG_REPEAT_STRING),
                m_szIconsDir + "RepeatString.ico", new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING, (int)enumToolboxGroupText.enumTextRepeatedString),"",false,false);
            // The repeated-character item is skipped for one product name, so the number of items
            // in the text group depends on m_szProductName. Icon paths are m_szIconsDir joined
            // directly to the file name, so that directory string must end with a separator.
            if(m_szProductName != "IND560")
            {
                TemplateTree.AddChildNode((int)enumToolboxGroups.enumGrpText, GetMessage(MSG_CHARACTER),
                    m_szIconsDir + "char.ico", new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR, (int)enumToolboxGroupText.enumTextCharacter),"",false,false);
            }
            TemplateTree.AddChildNode((int)enumToolboxGroups.enumGrpText, GetMessage(MSG_SPEICALCHARACTER),
                m_szIconsDir + "SpecialChar.ico", new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR, (int)enumToolboxGroupText.enumTextSpecialCharacter),"",false,false);
            TemplateTree.AddChildNode((int)enumToolboxGroups.enumGrpText, GetMessage(MSG_LINE), 
                m_szIconsDir + "Line.ico", new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_LINE, (int)enumToolboxGroupText.enumTextLine),"",false,false);
            TemplateTree.AddChildNode((int)enumToolboxGroups.enumGrpText, GetMessage(MSG_NEWLINE),
                m_szIconsDir + "NewLine.ico", new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_NEW_LINE, (int)enumToolboxGroupText.enumTextNewLine),"",false,false);

            // The shared-data group gets a single child, which creates a local shared-data record.
            TemplateTree.AddParentNode((int)enumToolboxGroups.enumGrpSharedData, GetMessage(MSG_SHARED_DATA));
            TemplateTree.AddChildNode((int)enumToolboxGroups.enumGrpSharedData, GetMessage(MSG_NEW_SHARED_DATA_ITEM), 
                m_szIconsDir + "NewData.ico",new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA, (int)enumSharedDataItems.enumDataNewSharedItem),"",false,false);

            // The My Data group is created empty; this method adds no children to it.
            TemplateTree.AddParentNode((int)enumToolboxGroups.enumGrpMyData, GetMessage(MSG_MY_DATA));

            // Colours are set after every node exists, so they cover all the nodes added above.
            TemplateTree.NodeBackColor = m_MTGreenColor;
            TemplateTree.NodeForeColor = m_clrForeColor;

		}

        /// <summary>
        /// Every toolbar button's Tag must hold a MenuItem, so the toolbar and the menu run the
        /// same handler through PerformClick. A null Tag makes mi null and the call throws. A Tag
        /// of another type fails the cast.
        /// </summary>
        private void EditorToolBar_ButtonClick(System.Object sender, ToolBarButtonClickEventArgs e)
        {
            ToolBarButton tb = e.Button;
            System.Windows.Forms.MenuItem mi = (System.Windows.Forms.MenuItem)tb.Tag;
            mi.PerformClick();
        }

        #region File Menu
        /// <summary>
        /// Open is refused while a record is being edited. Otherwise any terminal is disconnected
        /// and the modified flag is forced if the template was written to a terminal.
        /// Verify_Save_Template then gets the chance to save or cancel before the file dialog
        /// appears.
        /// </summary>
        private void FileOpen_OnClick(object sender, System.EventArgs e)
        {
            if (m_bEditing)
            {
                MessageBox.Show(this, GetMessage(MSG_CANNOT_OPEN_IN_EDIT_MODE), GetMessage(MSG_CAPTION), 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (m_clProduct.TerminalConnected)
            {
                // Clicking the menu item runs whatever handler is attached to it, rather than
                // calling disconnect code directly.
                miTerminal_DisConnect.PerformClick();
            }

            // if we are connected then any saving should be assumed as modification
            // regardless of what Verify says
            if (m_bWroteToTerminal)
            {
                m_bTemplateModified = true;
            }

            // Verify and save template to save current work if any before opening a template.
            if (!Verify_Save_Template(false, m_bWroteToTerminal))
            {
                // A false result means the user cancelled or saving failed, so the current
                // template stays loaded and no dialog opens.
                return;
            }

            OpenFileDialog fileDialog = new OpenFileDialog();
            // Template projects are listed first, so the dialog opens on *.tpr files.
            // CheckFileExists makes the dialog reject names that do not exist when they are
            // chosen.
            fileDialog.Filter = "Template Projects (*.tpr)|*.tpr|All Files (*.*)|*.*";
            fileDialog.CheckFileExists = true;
            fileDialog.CheckPathExists = true;
            fileDialog.InitialDirectory = m_szTemplatesDir;
            fileDialog.Title = GetMessage(MSG_OPEN_TEMPLATE_FILE);
            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // OpenTemplate receives the full path picked in the dialog.
            OpenTemplate(fileDialog.FileName);
        }

        private void File_Exit_Click(object sender, System.EventArgs e) 
        {
            this.Close();
        }

        /// <summary>
        /// Follows the same disconnect, flag and verify steps as FileOpen_OnClick but has no
        /// edit-mode check. OnNewTemplate runs only when Verify_Save_Template returns true.
        /// </summary>
        private void File_New_Click(object sender, System.EventArgs e) 
        {	
            if (m_clProduct.TerminalConnected)
            {
                miTerminal_DisConnect.PerformClick();
            }

            // if we are connected then any saving should be assumed as modification
            // regardless of what Verify says
            if (m_bWroteToTerminal)
            {
                m_bTemplateModified = true;
            }

            if(Verify_Save_Template(false, m_bWroteToTerminal))
            {
                OnNewTemplate();
            }
        }

        /// <summary>
        /// Saves using the current all-templates choice and returns at once on failure, leaving
        /// every flag as it was. After a successful save, m_bWroteToTerminal is cleared. If a
        /// terminal is still connected, the project is reloaded from m_szOpenFileName, the title
        /// and recent list are refreshed, and the terminal is disconnected.
        /// </summary>
        private void File_Save_Click(object sender, System.EventArgs e)
        {
            if (!SaveTemplate(true, m_bSaveAllTemplates, false, true))
            {
                return;				// Error while saving
            }

            m_bWroteToTerminal = false;
            if (m_clProduct.TerminalConnected)
            {
                // reload the template from file, we will have double Ctrl+c/Ctrl+v problem otherwise
                if (LoadTemplateProject(m_szOpenFileName, true))
                {
                    DisplayTitle(GetShortName(m_szOpenFileName));
                    AddRecentFileList(m_szOpenFileName);			        
                    FileStatus.Text = GetMessage(MSG_STATUS_FILE);
                    if (m_clProduct.TerminalConnected)
                    {
                        miTerminal_DisConnect.PerformClick();
                    }
                }

                // Template was reloaded, so we cannot Undo the last Save
                miEdit_Undo.Enabled = false;
                // The menu item and toolbar button are disabled together so they stay in step.
                // This happens whether or not LoadTemplateProject succeeded.
                tbEditUndo.Enabled = false;
            }

            // The success text goes into the PortStatus panel and is reached only after
            // SaveTemplate returned true.
            PortStatus.Text = GetMessage(MSG_SAVE_SUCESSFULL);
        }

        /// <summary>
        /// Passes the same argument pattern that File_Save_Click gives SaveTemplate. Unlike that
        /// handler, no flag reset, terminal reload or status text follows here.
        /// </summary>
        private void File_SaveAs_Click(object sender, EventArgs e)
        {
            if (!Save_Template_As(false, m_bSaveAllTemplates, false, true))
            { }
        }

        private void File_Print_Click(object sender, System.EventArgs e)
        {
            // Print only shows the generic unavailable message.
            ShowNotImplemented();
        }
        #endregion

        #region View Menu

        /// <summary>
        /// The grid toggle is mirrored into several places in turn: the pushed state of the
        /// page-width toolbar button, the layout, the menu check, the tooltip, and finally the
        /// stored settings.
        /// </summary>
        private void View_Grid_Click(object sender, System.EventArgs e)
        {
            m_bShowGrid = !m_bShowGrid;
            if (m_bShowGrid)
            {
                tbPageWidth.Pushed = true;
            }
            else
            {
                tbPageWidth.Pushed = false;

            }

            TemplateLayout.ShowGrid = m_bShowGrid;
            miView_Grid.Checked = m_bShowGrid;
 
            // tool tip update
            string szText="";
            if(m_bShowGrid)
            {
                szText = GetMessage(MSG_HIDE_GRID);
            }
            else
            {
                szText = GetMessage(MSG_SHOW_GRID);
            }
            // The button serves both grid and page width, so its tooltip joins two messages. When
            // the grid has just been shown, it reads the hide-grid text, then " / ", then the
            // page-width text.
            tbPageWidth.ToolTipText = szText + " / " + GetMessage(MSG_SELECT_PAGE_WIDTH);

            // Storing is skipped when there is no settings table or it has no row. The on-screen
            // state has already changed by then, so the toggle still works for the session.
            if(m_DefSettingsTable == null || m_DefSettingsTable.Rows.Count == 0)
                return;
			m_DefSettingsTable.Rows[0]["ShowGrid"] = m_bShowGrid;
			// AcceptChanges marks the row unchanged right after the write, so a later check for
			// changes on this table will not see this edit as pending.
			m_DefSettingsTable.AcceptChanges();
        }

        /// <summary>
        /// Uses the same toggle-then-store pattern as the grid, with no toolbar button involved.
        /// </summary>
        private void View_ControlChar_Click(object sender, System.EventArgs e)
        {   
            m_bShowControlChar = !m_bShowControlChar;
            TemplateLayout.ShowControlChar = m_bShowControlChar;
            miView_ControlChar.Checked = m_bShowControlChar;

            if(m_DefSettingsTable == null || m_DefSettingsTable.Rows.Count == 0)
                return;
			m_DefSettingsTable.Rows[0]["ShowControlChar"] = m_bShowControlChar;
			m_DefSettingsTable.AcceptChanges();
        }

        #endregion

        #region Terminal Menu

        /// <summary>
        /// Copies the product's communication values into the comm control so the property page
        /// opens showing them. It also copies the enabled and configurable flags, which
        /// Terminal_Settings_Click never copies back.
        /// </summary>
        private void LoadCommSettingsFromProduct()
        {
            m_clCommCtrl.SelectEthernet = m_clProduct.IsEthernetDefault;
            m_clCommCtrl.PortNumber = m_clProduct.SerialPortNumber;
            m_clCommCtrl.BaudRate = m_clProduct.BaudRate;
            m_clCommCtrl.Parity = m_clProduct.Parity;
            m_clCommCtrl.DataBits = m_clProduct.DataBits;
            m_clCommCtrl.StopBits = m_clProduct.StopBits;
            m_clCommCtrl.EthernetIPAddress = m_clProduct.IPAddress;
            m_clCommCtrl.EthernetPortNumber = m_clProduct.EthernetPortNumber;
            m_clCommCtrl.SerialEnable = m_clProduct.SerialEnabled;
            m_clCommCtrl.SerialConfigurable = m_clProduct.SerialConfigurable;
            m_clCommCtrl.EthernetEnable = m_clProduct.EthernetEnabled;
            m_clCommCtrl.EthernetConfigurable = m_clProduct.EthernetConfigurable;
        }

        /// <summary>
        /// Values are written back to the product only when the page reports ValueChanged, so
        /// closing without changes leaves the product untouched.
        /// </summary>
        private void Terminal_Settings_Click(object sender, System.EventArgs e)
        {
            LoadCommSettingsFromProduct();
            m_clCommCtrl.OpenPropertyPage();

            if (m_clCommCtrl.ValueChanged)
            {
                m_clProduct.IsEthernetDefault = m_clCommCtrl.SelectEthernet;
                // The port number is cast to short and the data and stop bits to byte. These
                // product fields match the control's values only when those values fit the
                // narrower types.
                m_clProduct.SerialPortNumber = (short)m_clCommCtrl.PortNumber;
                m_clProduct.BaudRate = m_clCommCtrl.BaudRate;
                m_clProduct.Parity = m_clCommCtrl.Parity;
                m_clProduct.DataBits = (byte)m_clCommCtrl.DataBits;
                m_clProduct.StopBits = (byte)m_clCommCtrl.StopBits;
                m_clProduct.IPAddress = m_clCommCtrl.EthernetIPAddress;
                m_clProduct.EthernetPortNumber = m_clCommCtrl.EthernetPortNumber;
            }
        }
        /// <summary>
        /// Reads every template from the terminal into m_FileHeader and then reloads the editor.
        /// Verify_Save_Template runs first. If it returns false, the combo goes back to
        /// m_nTemplateIndex and nothing is read. LoadDefaultValues is called before the loop, ahead
        /// of the per-template GetCurrentValue reads.
        /// </summary>
        private void Terminal_Read_Click(object sender, System.EventArgs e)
        {
            string szLabel = "";
            string szTemplate = "";
            try
            {
                if (!Verify_Save_Template(false, false))
                {
                    TemplateNameLabel.m_TemplateCombo.SelectedIndex = m_nTemplateIndex;
                    return;
                }

                m_clProduct.LoadDefaultValues();

                for (int ctr = 1; ctr <= m_nMaxTemplates; ctr++)
                {
                    // Builds the label for each slot from 1 to m_nMaxTemplates. For example, ctr 3
                    // gives "pt0103" and ctr 12 gives "pt0112".
                    szLabel = string.Format("pt01{0:D2}", ctr);      // template number format
                    szTemplate = m_clProduct.GetCurrentValue(szLabel, true);
                    if (szTemplate.Length <= 0)
                    {
                        // An empty value is replaced by a fixed literal, so every slot receives
                        // some content and a nonzero size.
                        szTemplate = "!/E0";
                    }
                    // Copies the characters into the char array already held in Templates[ctr -
                    // 1]. That array must be at least as long as the value, or CopyTo throws and
                    // the catch below reports it. Characters past the new length are not cleared;
                    // m_TemplateSize records how many are in use.
                    szTemplate.CopyTo(0, (char[])m_FileHeader.Templates[ctr - 1], 0, szTemplate.Length);
                    m_FileHeader.m_TemplateSize[ctr - 1] = szTemplate.Length;
                }

                // Index and combo are reset to the first template only after every slot is filled.
                // LoadTemplateProject is then called with an empty path.
                m_nTemplateIndex = 0;
                TemplateNameLabel.m_TemplateCombo.SelectedIndex = 0;
                LoadTemplateProject("", true);
            }
            catch (System.Exception ex) 
            {
                // Any failure, including a buffer that is too short, shows its message. Slots
                // already copied before the failure stay in the header.
                MessageBox.Show(this, ex.Message, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Syncs the two write-mode checkmarks with m_bSaveAllTemplates. It records in
        /// m_bAskUsertoWrite whether the template was unmodified before this call, then forces
        /// m_bTemplateModified to true so Verify_Save_Template treats the template as changed. For
        /// example, an unmodified template gives m_bAskUsertoWrite = true.
        /// </summary>
        private void Terminal_Write_Click(object sender, EventArgs e)
        {
            try
            {
                miTerminal_Write_Template.Checked = !m_bSaveAllTemplates;
                miTerminal_WriteAllTemplate.Checked = m_bSaveAllTemplates;

                if (!m_bTemplateModified)
                {
                    m_bAskUsertoWrite = true;
                }
                else
                {
                    m_bAskUsertoWrite = false;
                }
                m_bTemplateModified = true;
                if (!Verify_Save_Template(false, false))
                {
                    // On a false result, the combo returns to the template that was selected
                    // before.
                    TemplateNameLabel.m_TemplateCombo.SelectedIndex = m_nTemplateIndex;
                    return;
                }

            }
            catch (Exception ex)
            {
                // Exceptions here are written only to the console; no message box is shown.
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// The flag is set before the call so that Terminal_Write_Click updates the checkmarks and
        /// saves with this choice. Null arguments are passed because that handler does not use
        /// sender or e.
        /// </summary>
        private void Terminal_CurrentTemplate_Click(object sender, System.EventArgs e)
        {
            m_bSaveAllTemplates = false;
            Terminal_Write_Click(null, null);
        }

        /// <summary>
        /// Same as the current-template handler, but selects writing all templates.
        /// </summary>
        private void Terminal_AllTemplates_Click(object sender, System.EventArgs e)
        {
            m_bSaveAllTemplates = true;
            Terminal_Write_Click(null, null);
        }

        #endregion

        #region Help Menu

        /// <summary>
        /// Process.Start opens the manual PDF next to the program through the shell's .pdf
        /// association. If the file is missing or no viewer is associated, an exception is raised
        /// and shown as plain text.
        /// </summary>
        private void Help_Contents_Click(object sender, System.EventArgs e)
        {
            try
            {
                string docPath = m_sCurrentDir + "\\InSite User Manual.pdf";
                Process.Start(docPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

		/// <summary>
		/// The body text is a literal and does not pass through GetMessage, so it stays the same
		/// after a language change; only the caption is translated.
		/// </summary>
		private void ShowNotImplemented()
		{
			MessageBox.Show("Not available in this version", GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

        private void Help_About_Click(object sender, System.EventArgs e)
        {
            // SetParent receives this form before the dialog is shown modally with this form as
            // owner.
            AboutBlade dlg = new AboutBlade();
            dlg.SetParent(this);
            dlg.ShowDialog(this);
        }

        #endregion

        /// <summary>
        /// Reformats width-dependent records first, then sets the layout width. Each chained
        /// assignment keeps a View menu item and its page-menu counterpart checked the same way,
        /// with exactly one of the three widths checked.
        /// </summary>
        private void PageMenu_40_Click(object sender, System.EventArgs e)
        {
            OnPageWidthChanged(40);
            TemplateLayout.PageWidth = 40;
            this.miView_PageMenu_40.Checked = this.PageMenu_40.Checked = true;
            this.miView_PageMenu_80.Checked = this.PageMenu_80.Checked = false;
            this.miView_PageMenu_132.Checked = this.PageMenu_132.Checked = false;
        }

        /// <summary>
        /// Same steps as PageMenu_40_Click, for a width of 80 columns.
        /// </summary>
        private void PageMenu_80_Click(object sender, System.EventArgs e)
        {
            OnPageWidthChanged(80);
            TemplateLayout.PageWidth = 80;
            this.miView_PageMenu_40.Checked = this.PageMenu_40.Checked = false;
            this.miView_PageMenu_80.Checked = this.PageMenu_80.Checked = true;
            this.miView_PageMenu_132.Checked = this.PageMenu_132.Checked = false;
        }

        /// <summary>
        /// Same steps as PageMenu_40_Click, for a width of 132 columns.
        /// </summary>
        private void PageMenu_132_Click(object sender, System.EventArgs e)
        {
            OnPageWidthChanged(132);
            TemplateLayout.PageWidth = 132;
            this.miView_PageMenu_40.Checked = this.PageMenu_40.Checked = false;
            this.miView_PageMenu_80.Checked = this.PageMenu_80.Checked = false;
            this.miView_PageMenu_132.Checked = this.PageMenu_132.Checked = true;
        }

        /// <summary>
        /// Rewrites the display data of records whose look depends on page width. The parameter
        /// shadows the toolbar field of the same name and holds the new column count. The method
        /// returns early with no data table or no rows, and also when the settings table has no
        /// row, in which case no record is reformatted.
        /// </summary>
        private void OnPageWidthChanged(int tbPageWidth)
        {
            if (m_dtDataTable == null)
                return;
            int nRows = m_dtDataTable.Rows.Count;
            if (nRows <= 0)
                return;
            int nRcdLen = 0;
            RECORD_TYPE RcdType = RECORD_TYPE.RECORD_TYPE_NONE;
            string szDisplayStr = "";
            string szData = "";
            int nDataLen = 0;
            bool bLeadZero = false;

			if(m_DefSettingsTable == null || m_DefSettingsTable.Rows.Count == 0)
				return;
			m_DefSettingsTable.Rows[0]["PageWidth"] = tbPageWidth;
			m_DefSettingsTable.AcceptChanges();

            // Each row is read on its own. A row whose fields do not convert is skipped by the
            // catch, and the loop moves on to the next row.
            for (int ctr = 0; ctr < nRows; ctr++)
            {
                szData = (string)(m_dtDataTable.Rows[ctr]["Data"]);
                try
                {
                    nRcdLen = Convert.ToInt32(m_dtDataTable.Rows[ctr]["RecordLength"]);
                    RcdType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[ctr]["Type"]);
                    nDataLen = Convert.ToInt32(m_dtDataTable.Rows[ctr]["DataLength"]);
                    // The justification value is read but not used by any case below.
                    int just = Convert.ToInt32(m_dtDataTable.Rows[ctr]["Justification"]);
                    bLeadZero = Convert.ToBoolean(m_dtDataTable.Rows[ctr]["LeadZero"]);

                    switch (RcdType)
                    {
                        // The end marker is left-justified across the full width, and its
                        // RecordLength becomes the width. For example, at 80 columns both the
                        // padded text and the length are 80.
                        case RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE:
                            szDisplayStr = GetJustifiedString(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT, GetMessage(MSG_END_OF_TEMPLATE), tbPageWidth, bLeadZero);
                            nRcdLen = tbPageWidth;
                            m_dtDataTable.Rows[ctr]["RecordLength"] = nRcdLen.ToString();
                            m_dtDataTable.Rows[ctr]["DisplayString"] = szDisplayStr;
                            break;
                        // Starts with one pilcrow and, for each extra line in DataLength, adds a
                        // width of spaces and another pilcrow. With DataLength 3 and width 80 this
                        // gives 1 + 2 × 81 = 163 characters. DataLength 0 or 1 gives a single
                        // pilcrow. RecordLength is left unchanged here.
                        case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
                            char pi = Convert.ToChar('\u00B6');
                            szDisplayStr = pi.ToString();
                            for (int ctr2 = 1; ctr2 < nDataLen; ctr2++)
                            {
                                szDisplayStr += (new String(' ', tbPageWidth));
                                szDisplayStr += pi.ToString();
                            }
                            m_dtDataTable.Rows[ctr]["DisplayString"] = szDisplayStr;
                            break;
                        // Repeats the first character of Data across the width, so a "-" at 40
                        // columns becomes 40 dashes and a record length of 40. An empty Data
                        // throws, and the catch skips that row.
                        case RECORD_TYPE.RECORD_TYPE_LINE:
                            szDisplayStr = new String(szData[0], tbPageWidth);
                            nRcdLen = tbPageWidth;
                            m_dtDataTable.Rows[ctr]["RecordLength"] = nRcdLen.ToString();
                            m_dtDataTable.Rows[ctr]["DisplayString"] = szDisplayStr;
                            break;
                    }
                }
                catch (System.Exception)
                {
                    // Record types not handled by the switch pass through unchanged; failing rows
                    // are skipped the same way.
                    continue;
                }
            }
        }

		#region Recent files
		/// <summary>
		/// The five recent-file handlers pass zero-based row indexes 0 to 4 into m_RecentLisTable.
		/// </summary>
		private void Recent_List1_Click(System.Object sender, System.EventArgs e)
		{
			Open_Recent_File(0);
		}

        private void Recent_List2_Click(System.Object sender, System.EventArgs e)
        {
            Open_Recent_File(1);
        }

        private void Recent_List3_Click(System.Object sender, System.EventArgs e)
        {
            Open_Recent_File(2);
        }

        private void Recent_List4_Click(System.Object sender, System.EventArgs e)
        {
            Open_Recent_File(3);
        }

        private void Recent_List5_Click(System.Object sender, System.EventArgs e)
        {
            Open_Recent_File(4);
        }

        /// <summary>
        /// Does nothing for an index outside the table or for the file that is already open.
        /// Verify_Save_Template then gets its chance to save or cancel. A file that no longer
        /// exists has its row deleted and the list refreshed before the error is shown.
        /// </summary>
        private void Open_Recent_File(int index)
        {
            if (index < 0 || index >= m_RecentLisTable.Rows.Count)
                return;
            // The names are compared as exact strings, so the same file reached by a differently
            // written path is opened again.
            if (m_szOpenFileName == m_RecentLisTable.Rows[index]["RecentList"].ToString())
                return;

            if (!Verify_Save_Template(false, m_bWroteToTerminal))
            {
                return;
            }

            if (!File.Exists(m_RecentLisTable.Rows[index]["RecentList"].ToString()))
            {
                m_RecentLisTable.Rows[index].Delete();
                Refresh_Recent_List();
                MessageBox.Show(GetMessage(MSG_FILE_NO_EXIST), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // m_szOpenFileName, the title and the recent list change only when the load succeeds.
            // The status text and terminal disconnect below run either way.
            if (LoadTemplateProject(m_RecentLisTable.Rows[index]["RecentList"].ToString(), true))
            {
                m_szOpenFileName = m_RecentLisTable.Rows[index]["RecentList"].ToString();
                DisplayTitle(GetShortName(m_szOpenFileName));
                AddRecentFileList(m_szOpenFileName);
            }

            FileStatus.Text = GetMessage(MSG_STATUS_FILE);
            if (m_clProduct.TerminalConnected)
            {
                miTerminal_DisConnect.PerformClick();
            }
        }
		#endregion //Recent files

        #region Edit Menu
        private void Edit_Undo_Click(System.Object sender, System.EventArgs e)
        {
            Undo_Current_Action();
        }

        /// <summary>
        /// Cut and Copy share one routine. The difference is stored only in m_nActionCode, where
        /// the later paste can read it.
        /// </summary>
        private void Edit_Cut_Click(System.Object sender, System.EventArgs e)
        {
            OnCut_CopyAction(ACTION_CODE.ACTION_CODE_CUT);
        }

        private void Edit_Copy_Click(System.Object sender, System.EventArgs e)
        {
            OnCut_CopyAction(ACTION_CODE.ACTION_CODE_COPY);
        }

        /// <summary>
        /// Does nothing while the layout is disabled. Every selected row is checked first, and an
        /// end marker or any record whose status is not successful stops the action with a message
        /// before the clipboard changes.
        /// </summary>
        private void OnCut_CopyAction(ACTION_CODE ActionCode)
        {
            if (!TemplateLayout.Enabled)
                return;
            TEMPLATE_STATUS status = TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL;
            RECORD_TYPE rcdType = 0;

            foreach (int row in TemplateLayout.SelectedList)
            {
                rcdType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[row]["Type"]);
                status = (TEMPLATE_STATUS)Convert.ToInt32(m_dtDataTable.Rows[row]["RecordStatus"]);
                if (rcdType == RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE ||
                    status != TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL)
                {
                    MessageBox.Show(GetMessage(MSG_BLOCK_CONTAINS_ERROR), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // With a highlight present, the selection collapses to the single active record before
            // the cells are highlighted.
            if (TemplateLayout.HightLighted)
            {
                TemplateLayout.ClearHighlight();
                TemplateLayout.SelectedList.Clear();
                TemplateLayout.SelectedList.Add(TemplateLayout.ActiveRecordIndex);
            }
            TemplateLayout.HighlightSelectedCell();

            string szErrMsg = "";

            // sort the list in ascending order so that data is added in the correct order
            TemplateLayout.SelectedList.Sort();
            // Add_to_Clipboard runs only when CheckLastSelection returns false, and it receives
            // the message text that CheckLastSelection filled in.
            if (!CheckLastSelection(ref szErrMsg))
            {
                Add_to_Clipboard(szErrMsg);
            }

            m_nActionCode = ActionCode;
            // Paste becomes available once this point is reached, on both the menu and the
            // toolbar.
            miEdit_Paste.Enabled = true;
            tbEditPaste.Enabled = true;
        }

        private void Edit_Paste_Click(System.Object sender, System.EventArgs e)
        {
            if (!TemplateLayout.Enabled)
                return;
            // The last clipboard row index is passed on, so an empty clipboard gives -1.
            // Afterwards m_nActionCode returns to none, so the stored cut or copy applies to one
            // paste.
            int nClipRows = m_ClipboardDataTable.Rows.Count;
            PasteSelection(true, (nClipRows - 1));
            m_nActionCode = ACTION_CODE.ACTION_CODE_NONE;
        }

        private void Edit_Insert_Clipboard_Click(System.Object sender, System.EventArgs e)
        {
            // Unlike Edit_Paste_Click, this does not check whether the layout is enabled and
            // leaves m_nActionCode as it is.
            int nClipRows = m_ClipboardDataTable.Rows.Count;
            PasteSelection(false, nClipRows - 1);
        }

        /// <summary>
        /// The insert, edit and delete handlers below pass straight to the layout control.
        /// </summary>
        private void Edit_InsertAfter_Click(System.Object sender, System.EventArgs e)
        {
            TemplateLayout.InsertAfter();
        }

        private void Edit_InsertBefore_Click(System.Object sender, System.EventArgs e)
        {
            TemplateLayout.InsertRecord(false, false);
        }

        private void Edit_EditRecord_Click(System.Object sender, System.EventArgs e)
        {
            TemplateLayout.EditRecord();
        }
        private void Edit_DeleteRecord_Click(System.Object sender, System.EventArgs e)
        {
            TemplateLayout.DeleteRecord(true);
        }

        #endregion

        #region View Menu
        /// <summary>
        /// The menu checks are set from the old value before it flips. For example, an old value of
        /// false checks On, unchecks Off, and leaves m_bWrap true. Both layouts then get the same
        /// value, which is finally stored in the settings.
        /// </summary>
        private void View_Wrap_ON_OFF_Click(object sender, System.EventArgs e)
        {
            miView_Wrap_On.Checked = !m_bWrap;
            miView_Wrap_Off.Checked = m_bWrap;
            m_bWrap = !m_bWrap;
            TemplateLayout.WrapRecords = m_bWrap;

            PropertiesLayout.WrapRecords = m_bWrap;

			if(m_DefSettingsTable == null || m_DefSettingsTable.Rows.Count == 0)
				return;
			m_DefSettingsTable.Rows[0]["Wrap"] = m_bWrap;
			m_DefSettingsTable.AcceptChanges();
        }
        #endregion

        #region Terminal Menu
        /// <summary>
        /// Sets the string framing mode, then returns if a connect thread already exists. Update
        /// repaints the form before the status form is built in code: a 400 × 80 borderless window,
        /// centred on screen, holding a group box and a label.
        /// </summary>
        private void evtMenuTerminalConnectOnClick(object sender, System.EventArgs e)
        {
            m_clCommCtrl.StringFrame = Blade.ucCommServer.enumStringFrame.MTHardwareStringMode;

            if (threadMessage != null)
                return;

            Update();
            // Overkill alert: Unless we need further flexibility
            // this is probably easier to implement as a Panel with
            // invisible border as the main form background
            frmMessage = new Form();

            frmMessage.FormBorderStyle = FormBorderStyle.None;
            frmMessage.ControlBox = false;
            frmMessage.MaximizeBox = false;
            frmMessage.MinimizeBox = false;
            frmMessage.ShowInTaskbar = false;
            frmMessage.Name = "frmMessage";
            frmMessage.TopMost = false;
            frmMessage.Size = new Size(400, 80);
            frmMessage.StartPosition = FormStartPosition.CenterScreen;
            GroupBox gbMessage = new GroupBox();
            gbMessage.Location = new Point(10, 10);
            gbMessage.Parent = frmMessage;
            gbMessage.Size = new Size(frmMessage.Width - 20, frmMessage.Height - 20);
            gbMessage.Name = "gbMessage";
            gbMessage.FlatStyle = FlatStyle.Standard;
            gbMessage.Visible = true;

            Label lbText = new Label();
            lbText.Parent = gbMessage;
            lbText.Text = "Connecting to Terminal! Please wait...";
            lbText.AutoSize = true;
            lbText.Location = new Point(10, 20);
            lbText.Visible = true;
            lbText.Font = new Font(frmMessage.Font.FontFamily, 12f, FontStyle.Bold, frmMessage.Font.Unit, frmMessage.Font.GdiCharSet, frmMessage.Font.GdiVerticalFont);

            // Show followed by Update paints the status form once, before the worker starts.
            frmMessage.Show();
            frmMessage.Update();

            threadMessage = new System.Threading.Thread(new ThreadStart(this.ConnectToTerminal));
            threadMessage.Start();
            // Join blocks the UI thread until ConnectToTerminal returns, so no messages are
            // processed while connecting. The status form shows only what its Update call painted.
            threadMessage.Join();
            threadMessage.Abort();
            // Clearing the field after the thread ends lets the next connect get past the guard at
            // the top.
            threadMessage = null;
            frmMessage.Close();

            // Success needs both a connection and a completed login. Defaults are loaded, and
            // after a 100 ms pause the product is checked. A mismatch shows a message and
            // disconnects with a quit. Otherwise the read, write and print controls are enabled,
            // and settings and connect are disabled.
            if (m_clProduct.TerminalConnected == true && m_clProduct.LoginCompleted == true)
            {
                m_clProduct.LoadDefaultValues();
                System.Threading.Thread.Sleep(100);
                if (!m_clProduct.VerifyConnectedProduct())
                {
                    MessageBox.Show(this, GetMessage(1961), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    DisconnectFromTerminal(true);
                }
                else
                {
                    tbTerminalRead.Enabled = true;
                    tbTerminalWrite.Enabled = true;
                    miTerminal_Read.Enabled = true;
                    miTerminal_Write.Enabled = true;
                    tbPrint.Enabled = true;
                    miFile_Print.Enabled = true;
                    tbSettings.Enabled = false;
                    m_miToolsSettings.Enabled = false;
                    miTerminal_Connect.Enabled = false;
                    tbTerminalConnect.Enabled = false;
                    miTerminal_DisConnect.Enabled = true;
                    tbTerminalDisConnect.Enabled = true;
                }
            }
            // Connected without a completed login disconnects without sending quit. If neither
            // condition holds, no controls change.
            if (m_clProduct.TerminalConnected == true && m_clProduct.LoginCompleted == false)
            {
                DisconnectFromTerminal(false);
            }
            this.Cursor = Cursors.Default;
        }

        private void evtMenuTerminalDisconnectOnClick(object sender, System.EventArgs e)
        {
            DisconnectFromTerminal(true);
        }
        /// <summary>
        /// Resets the product and sends quit only when bSendQuit is true, then closes the port. It
        /// toggles exactly the controls that a successful connect set, each to the opposite state,
        /// clears the connected flag and stops the weight timer.
        /// </summary>
        private void DisconnectFromTerminal(bool bSendQuit)
        {
            m_clProduct.ResetProduct();
            if (bSendQuit == true)
               m_clProduct.DisconnectFromTerminal();
            m_clCommCtrl.ClosePort();
            FileStatus.Text = GetMessage(MSG_STATUS_FILE);
            PortStatus.Text = GetMessage(153);
            PortSettings.Text = "";
            tbTerminalRead.Enabled = false;
            tbTerminalWrite.Enabled = false;
            miTerminal_Read.Enabled = false;
            miTerminal_Write.Enabled = false;
            tbPrint.Enabled = false;
            miFile_Print.Enabled = false;
            tbSettings.Enabled = true;
            m_miToolsSettings.Enabled = true;
            miTerminal_Connect.Enabled = true;
            tbTerminalConnect.Enabled = true;
            miTerminal_DisConnect.Enabled = false;
            tbTerminalDisConnect.Enabled = false;
            m_clProduct.TerminalConnected = false;
            StopWgtTimer();
        }
        #endregion

        #region Tools Menu / Language
        /// <summary>
        /// The options menu only shows the unavailable message.
        /// </summary>
        private void evtMenuToolsOptionsOnClick(object sender, System.EventArgs e)
        {
			ShowNotImplemented();
	}

        /// <summary>
        /// The menu item's Index, its position in its parent menu, is used both as the
        /// enumLanguages value and as the row in the Language table. The menu order, the enum and
        /// the table rows must therefore line up.
        /// </summary>
        private void evtMenuLanguageOnClick(object sender, System.EventArgs e)
        {
            System.Windows.Forms.MenuItem m = (System.Windows.Forms.MenuItem)sender;
            if (m.Index != (int)m_CurLanguage)
            {
                m_CurLanguage = (enumLanguages)m.Index;
                DataTable table = m_dsBladeXML.Tables["Language"];
                int nIdx = (int)m_CurLanguage;
                // m_CurLanguage already holds the new index when this load runs. If the load
                // fails, the method returns before any text is refreshed or any checkmark changes.
                if (!m_BladeMsgTranslator.SetMessageFile((int)m_CurLanguage, m_sCurrentDir + "\\" + table.Rows[nIdx]["File"].ToString()))
                {
                    System.Windows.Forms.MessageBox.Show(GetMessage(1935), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // After a successful load, every visible text source is refreshed, starting with
                // the product's caption.
                m_clProduct.Caption = GetMessage(MSG_CAPTION);
                UpdateMenu();
                UpdateStatusBar();
                UpdateToolbox();
                UpdateTemplateLayout();
                SetToolBarText();
                PropertiesLayout.UpdateMessages();
            }

            // Clears exactly five entries, so m_miLanguage must hold at least five items, and the
            // current language index must be one of them.
            for (int ctr = 0; ctr < 5; ctr++)
            {
                m_miLanguage[ctr].Checked = false;
            }
            m_miLanguage[(int)m_CurLanguage].Checked = true;
        }
        #endregion
	}
}
