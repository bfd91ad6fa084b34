/*
 * Refreshes the template editor's localized menus, status bar, toolbox tree, toolbar tooltips and
 * template header, toggles menu and toolbar availability around the info and notes editors, and
 * loads a template project into the record table. Loading runs from LoadTemplateProject, which
 * reads the file header and parses every template slot, into LoadTemplate. LoadTemplate writes the
 * chosen slot as XML to m_szOutputFileName. PopulateTemplateData reads that XML back into
 * m_dtDataTable, filling each row's display string and token through UpdateRecordString and
 * UpdateRecordInfo, and TemplateLayout then shows the rows. SaveMenuState must run before
 * RestoreMenuState, because restore reads only the m_bmi flags that save captured.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Media;
using System.Xml;
using System.Data;
using RenreVex.Windows.Forms;
using System.IO.Ports;
using InsiteSecurity;

namespace TemplateEditor
{
    public partial class TemplateEditorForm : Form
    {
        /// <summary>
        /// Rebuilds the menu and the recent-file list, then creates a new BladeMenus on
        /// this.components and assigns each menu item an image index from the form's ImageList. The
        /// global MenuDarkColor2 is set before any picture is added, and Start(this) comes last,
        /// after every item has its picture.
        /// </summary>
        private void UpdateMenu()
        {
            CreateMenu();
            Refresh_Recent_List();
            m_ctrlMenu = new BladeMenus(this.components);

            m_ctrlMenu.ImageList = ImageList;
            RenreVex.Windows.Forms.Globals.MenuDarkColor2 = m_MTGreenColor;
            m_ctrlMenu.AddPicture(miFile_New, 0);
            m_ctrlMenu.AddPicture(miFile_Open, 1);
            m_ctrlMenu.AddPicture(miFile_Save, 2);
            m_ctrlMenu.AddPicture(miView_PageWidth, 4);
            m_ctrlMenu.AddPicture(miTerminal_Connect, 8);
            m_ctrlMenu.AddPicture(miTerminal_DisConnect, 11);
            m_ctrlMenu.AddPicture(miTerminal_Read, 6);
            m_ctrlMenu.AddPicture(miTerminal_Write, 7);
            m_ctrlMenu.AddPicture(miFile_Print, 3);
            m_ctrlMenu.AddPicture(m_miToolsSettings, 9);
            m_ctrlMenu.AddPicture(miHelp_About, 10);
            m_ctrlMenu.AddPicture(miFile_Exit, 12);
            m_ctrlMenu.AddPicture(miEdit_Cut, 13);
            m_ctrlMenu.AddPicture(miEdit_Copy, MSG_TOOLS);
            m_ctrlMenu.AddPicture(miEdit_Paste, MSG_OPTIONS);
            m_ctrlMenu.AddPicture(miEdit_Undo, 16);
            m_ctrlMenu.AddPicture(miView_Wrap, 5);
            m_ctrlMenu.Start(this);
        }


        /// <summary>
        /// Resets the four status panels to their localized texts, so the port panel always goes
        /// back to the ready message.
        /// </summary>
        private void UpdateStatusBar()
        {
            FileStatus.Text = GetMessage(MSG_STATUS_FILE);
            PortStatus.Text = GetMessage(MSG_READY);
            TX.Text = GetMessage(MSG_TX);
            RX.Text = GetMessage(MSG_RX);
        }


        /// <summary>
        /// Sets the toolbox tree labels. Parent 0 holds the text items, parent 1 holds shared data
        /// with a single new-item child, and parent 2 holds my data. Each child gets the same
        /// localized string for both of its text arguments.
        /// </summary>
        private void UpdateToolbox()
        {
            TemplateTree.SetParentNodeText(0, GetMessage(MSG_TEXT));
            TemplateTree.SetChildNodeText(0, 0, GetMessage(MSG_STRING), GetMessage(MSG_STRING));
            TemplateTree.SetChildNodeText(0, 1, GetMessage(MSG_REPEAT_STRING), GetMessage(MSG_REPEAT_STRING));
            // For IND560 no Character entry is set. Special Character, Line and New Line therefore
            // move up one slot to child indexes 2 to 4; every other product uses indexes 2 to 5.
            if (m_szProductName != "IND560")
            {
                TemplateTree.SetChildNodeText(0, 2, GetMessage(MSG_CHARACTER), GetMessage(MSG_CHARACTER));
                TemplateTree.SetChildNodeText(0, 3, GetMessage(MSG_SPEICALCHARACTER), GetMessage(MSG_SPEICALCHARACTER));
                TemplateTree.SetChildNodeText(0, 4, GetMessage(MSG_LINE), GetMessage(MSG_LINE));
                TemplateTree.SetChildNodeText(0, 5, GetMessage(MSG_NEWLINE), GetMessage(MSG_NEWLINE));
            }
            else
            {
                TemplateTree.SetChildNodeText(0, 2, GetMessage(MSG_SPEICALCHARACTER), GetMessage(MSG_SPEICALCHARACTER));
                TemplateTree.SetChildNodeText(0, 3, GetMessage(MSG_LINE), GetMessage(MSG_LINE));
                TemplateTree.SetChildNodeText(0, 4, GetMessage(MSG_NEWLINE), GetMessage(MSG_NEWLINE));
            }
            TemplateTree.SetParentNodeText(1, GetMessage(MSG_SHARED_DATA));
            TemplateTree.SetChildNodeText(1, 0, GetMessage(MSG_NEW_SHARED_DATA_ITEM), GetMessage(MSG_NEW_SHARED_DATA_ITEM));
            TemplateTree.SetParentNodeText(2, GetMessage(MSG_MY_DATA));
        }


        /// <summary>
        /// Applies localized tooltip texts to every toolbar button.
        /// </summary>
        private void SetToolBarText()
        {
            tbNew.ToolTipText = GetMessage(MSG_NEW_TEMPLATE);
            tbOpen.ToolTipText = GetMessage(MSG_OPEN_TEMPLATE);
            tbSave.ToolTipText = GetMessage(MSG_SAVE_TEMPLATE);
            tbEditCut.ToolTipText = GetMessage(MSG_CUT_TIP_TEXT);
            tbEditCopy.ToolTipText = GetMessage(MSG_COPY_TIP_TEXT);
            tbEditPaste.ToolTipText = GetMessage(MSG_PASTE_TIP_TEXT);
            tbEditUndo.ToolTipText = GetMessage(MSG_UNDO_TIP_TEXT);
            tbTerminalRead.ToolTipText = GetMessage(MSG_READ_FROM_TERMINAL);
            tbTerminalWrite.ToolTipText = GetMessage(MSG_WRITE_TO_TERMINAL);
            tbTerminalConnect.ToolTipText = GetMessage(MSG_CONNECT_TO_TERMINAL);
            tbTerminalDisConnect.ToolTipText = GetMessage(MSG_DISCONNECT_FROM_TERMINAL);
            tbSettings.ToolTipText = GetMessage(MSG_PORT_SETTINGS);
            tbPrint.ToolTipText = GetMessage(MSG_PRINT_TEMPLATE);
            string szToolTipText = "";
            // The page width button's tooltip has two lines: hide grid or show grid, depending on
            // m_bShowGrid, and then select page width. It must be rebuilt whenever m_bShowGrid
            // changes, or the first line will offer the wrong action.
            if (m_bShowGrid)
                szToolTipText = GetMessage(MSG_HIDE_GRID);
            else
                szToolTipText = GetMessage(MSG_SHOW_GRID);
            tbPageWidth.ToolTipText = szToolTipText + "\r\n" + GetMessage(MSG_SELECT_PAGE_WIDTH);
            tbAbout.ToolTipText = GetMessage(MSG_ABOUT_BOX);
        }


        /// <summary>
        /// Re-localizes the template header: the tooltips, the product and template captions, the
        /// numbered template list, the close buttons and the usage counter.
        /// </summary>
        private void UpdateTemplateLayout()
        {
            //update localized strings
            TemplateNameLabel.InfoTooltip.SetToolTip(TemplateNameLabel.m_InfoButton, GetMessage(MSG_INFO_TIP));
            TemplateNameLabel.NotesTooltip.SetToolTip(TemplateNameLabel.m_NotesPictureBox, GetMessage(MSG_NOTES_TIP));
            TemplateNameLabel.m_ProductLabel.Text = GetMessage(MSG_PRODUCT) + " :";
            TemplateNameLabel.m_TemplateLabel.Text = GetMessage(MSG_TEMPLATE) + " :";
            // The selection is saved before Items.Clear, which drops the current selection, and is
            // put back after the list is rebuilt. Example: if index 2 ("Template 3") was selected,
            // index 2 is selected again in the new list.
            int templateIndex = TemplateNameLabel.m_TemplateCombo.SelectedIndex;

            // Update template combo box list
            string szTemplate = "";
            TemplateNameLabel.m_TemplateCombo.Items.Clear();
            for (int i = 0; i < m_nMaxTemplates; i++)
            {
                // Entries are numbered from 1 while combo indexes start at 0, so i = 0 gives the
                // localized word for template followed by " 1".
                szTemplate = string.Format("{0} {1}", GetMessage(MSG_TEMPLATE), i + 1);
                TemplateNameLabel.m_TemplateCombo.Items.Add(szTemplate);
            }
            TemplateNameLabel.m_TemplateCombo.SelectedIndex = templateIndex;
            // The close buttons get the localized text as their Name as well as their Text.
            btnCloseInfo.Name = GetMessage(MSG_CLOSE);
            btnCloseInfo.Text = GetMessage(MSG_CLOSE);
            btnCloseNotes.Name = GetMessage(MSG_CLOSE);
            btnCloseNotes.Text = GetMessage(MSG_CLOSE);
            // Shows the usage as "<localized usage>: m_nUsage/1000", with the fixed limit of 1000.
            TemplateUsage.Text = string.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);
        }

        /// <summary>
        /// Closes the outline (info) editor: hides it and its close button, re-enables the layout,
        /// properties, header controls and tree, writes the edited text back into
        /// m_FileHeader.m_szInfo and restores the menus.
        /// </summary>
        private void btnCloseInfo_Click(object sender, EventArgs e)
        {

            OutlineEditor.Visible = false;
            OutlineEditor.Enabled = false;
            btnCloseInfo.Visible = false;
            btnCloseInfo.Enabled = false;
            PropertiesLayout.Visible = true;
            PropertiesLayout.Enabled = true;
            TemplateLayout.Enabled = true;
            TemplateNameLabel.m_TemplateCombo.Enabled = true;
            TemplateNameLabel.m_ProductCombo.Enabled = true;
            TemplateNameLabel.m_InfoButton.Enabled = true;
            TemplateNameLabel.m_NotesPictureBox.Enabled = true;
            //trim the trailing null characters of the stored info text
            string strTemp = new string(m_FileHeader.m_szInfo);
            // m_szInfo is a fixed char buffer padded with '\0'. Trimming the padding turns
            // "abc\0\0..." into "abc", so it can be compared with the editor text, and the
            // modified flag is set only on a real change.
            strTemp = strTemp.TrimEnd(new char[] { '\0' });
            if (OutlineEditor.Text.CompareTo(strTemp) != 0)
            {
                m_bTemplateModified = true;
            }
            // A fresh 512-char buffer starts all '\0'. The edited text is copied in from index 0
            // and the rest stays '\0', which is the padding the trim above removes on the next
            // close.
            m_FileHeader.m_szInfo = new char[512];
            OutlineEditor.Text.ToCharArray().CopyTo(m_FileHeader.m_szInfo, 0);
            // Puts back the enabled states that SaveMenuState last recorded, then returns focus to
            // the layout.
            RestoreMenuState();
            TemplateTree.Enabled = true;
            TemplateLayout.Visible = true;
            TemplateLayout.Focus();
        }


        /// <summary>
        /// Closes the notes editor the same way as the info editor. The notes text is not copied
        /// anywhere here, and the modified flag is not touched.
        /// </summary>
        private void btnCloseNotes_Click(object sender, EventArgs e)
        {
            NotesEditor.Visible = false;
            NotesEditor.Enabled = false;
            btnCloseNotes.Visible = false;
            btnCloseNotes.Enabled = false;
            PropertiesLayout.Visible = true;
            PropertiesLayout.Enabled = true;
            TemplateLayout.Enabled = true;
            TemplateNameLabel.m_TemplateCombo.Enabled = true;
            TemplateNameLabel.m_ProductCombo.Enabled = true;
            TemplateNameLabel.m_InfoButton.Enabled = true;
            TemplateNameLabel.m_NotesPictureBox.Enabled = true;
            RestoreMenuState();
            TemplateTree.Enabled = true;
            TemplateLayout.Visible = true;
            TemplateLayout.Focus();
        }


        //Save the state of Menu items and Toolbar items
        private void SaveMenuState()
        {
            //File Menu
            m_bmiNewFlag = miFile_New.Enabled;
            // Each item's Enabled value is stored in its m_bmi flag before the item and its
            // toolbar twin are disabled. The order matters: disabling first would store false.
            miFile_New.Enabled = false;
            tbNew.Enabled = false;

            m_bmiOpenFlag = miFile_Open.Enabled;
            miFile_Open.Enabled = false;
            tbOpen.Enabled = false;

            m_bmiSaveFlag = miFile_Save.Enabled;
            miFile_Save.Enabled = false;
            tbSave.Enabled = false;

            // Save As and the five recent-file items are disabled without any flag of their own.
            // RestoreMenuState re-enables them from the Save and Open flags.
            miFile_SaveAs.Enabled = false;
            miRecent_List1.Enabled = false;
            miRecent_List2.Enabled = false;
            miRecent_List3.Enabled = false;
            miRecent_List4.Enabled = false;
            miRecent_List5.Enabled = false;

            //Edit Menu
            m_bmiUndoFlag = miEdit_Undo.Enabled;
            miEdit_Undo.Enabled = false;
            tbEditUndo.Enabled = false;
            m_bmiCopyFlag = miEdit_Copy.Enabled;
            miEdit_Copy.Enabled = false;
            tbEditCopy.Enabled = false;
            m_bmiCutFlag = miEdit_Cut.Enabled;
            miEdit_Cut.Enabled = false;
            tbEditCut.Enabled = false;
            m_bmiPasteFlag = miEdit_Paste.Enabled;
            miEdit_Paste.Enabled = false;
            tbEditPaste.Enabled = false;
            m_bmiInsertAfterFlag = miEdit_InsertAfter.Enabled;
            miEdit_InsertAfter.Enabled = false;
            m_bmiInsertBeforeFlag = miEdit_InsertBefore.Enabled;
            miEdit_InsertBefore.Enabled = false;
            m_bmiEditFlag = miEdit_EditRecord.Enabled;
            miEdit_EditRecord.Enabled = false;
            m_bmiDeleteFlag = miEdit_DeleteRecord.Enabled;
            miEdit_DeleteRecord.Enabled = false;

            //View menu
            m_bmiShowGridFlag = miView_Grid.Enabled;
            // The View menu flags are recorded here, but RestoreMenuState enables the View items
            // unconditionally instead of reading these flags.
            miView_Grid.Enabled = false;
            m_bmiShowCtrlCharFlag = miView_ControlChar.Enabled;
            miView_ControlChar.Enabled = false;
            m_bmiWrapFlag = miView_Wrap.Enabled;
            miView_Wrap.Enabled = false;

            //Terminal Menu
            m_bmiTerminalReadFlag = miTerminal_Read.Enabled;
            miTerminal_Read.Enabled = false;
            tbTerminalRead.Enabled = false;
            m_bmiTerminalWriteFlag = miTerminal_Write.Enabled;
            miTerminal_Write.Enabled = false;
            tbTerminalWrite.Enabled = false;
            m_bmiTerminalConnectFlag = miTerminal_Connect.Enabled;
            miTerminal_Connect.Enabled = false;
            tbTerminalConnect.Enabled = false;
            m_bmiTerminalDisconnectFlag = miTerminal_DisConnect.Enabled;
            miTerminal_DisConnect.Enabled = false;
            tbTerminalDisConnect.Enabled = false;
            // Print, Settings and Page Width are stored in flags named for the terminal, although
            // the items sit in the File, Tools and View menus.
            m_bmiTerminalPrintFlag = miFile_Print.Enabled;
            miFile_Print.Enabled = false;
            tbPrint.Enabled = false;
            m_bmiTerminalSettingsFlag = m_miToolsSettings.Enabled;
            m_miToolsSettings.Enabled = false;
            tbSettings.Enabled = false;
            m_bmiTerminalPageWidthFlag = miView_PageWidth.Enabled;
            miView_PageWidth.Enabled = false;
            tbPageWidth.Enabled = false;
        }


        //Restore the state of Menu items and Toolbar items
        private void RestoreMenuState()
        {
            //File Menu
            miFile_Open.Enabled = m_bmiOpenFlag;
            // Every recent-file item follows the Open flag, and Save As follows the Save flag,
            // because SaveMenuState kept no separate state for them. Calling this without a prior
            // SaveMenuState applies whatever values the flags last held.
            tbOpen.Enabled = m_bmiOpenFlag;
            miRecent_List1.Enabled = m_bmiOpenFlag;
            miRecent_List2.Enabled = m_bmiOpenFlag;
            miRecent_List3.Enabled = m_bmiOpenFlag;
            miRecent_List4.Enabled = m_bmiOpenFlag;
            miRecent_List5.Enabled = m_bmiOpenFlag;
            miFile_Save.Enabled = m_bmiSaveFlag;
            tbSave.Enabled = m_bmiSaveFlag;
            miFile_SaveAs.Enabled = m_bmiSaveFlag;
            miFile_New.Enabled = m_bmiNewFlag;
            tbNew.Enabled = m_bmiNewFlag;

            //View Menu
            miView_PageWidth.Enabled = true;
            // The View items and the page width button are always re-enabled here, whatever they
            // were before SaveMenuState.
            miView_Wrap.Enabled = true;
            miView_Grid.Enabled = true;
            miView_ControlChar.Enabled = true;
          
            //Toolbar
            tbPageWidth.Enabled = true;
            TemplateNameLabel.m_TemplateCombo.Enabled = true;
            TemplateNameLabel.m_ProductCombo.Enabled = true;

            //Edit Menu
            miEdit_Undo.Enabled = m_bmiUndoFlag;
            tbEditUndo.Enabled = m_bmiUndoFlag;
            miEdit_Copy.Enabled = m_bmiCopyFlag;
            tbEditCopy.Enabled = m_bmiCopyFlag;
            miEdit_Cut.Enabled = m_bmiCutFlag;
            tbEditCut.Enabled = m_bmiCutFlag;
            miEdit_Paste.Enabled = m_bmiPasteFlag;
            tbEditPaste.Enabled = m_bmiPasteFlag;
            miEdit_InsertAfter.Enabled = m_bmiInsertAfterFlag;
            miEdit_InsertBefore.Enabled = m_bmiInsertBeforeFlag;
            miEdit_EditRecord.Enabled = m_bmiEditFlag;
            miEdit_DeleteRecord.Enabled = m_bmiDeleteFlag;

            //Terminal Menu
            miTerminal_Read.Enabled = m_bmiTerminalReadFlag;
            // Each terminal item and its toolbar button get the same saved flag, so menu and
            // toolbar stay in step.
            tbTerminalRead.Enabled = m_bmiTerminalReadFlag;
            miTerminal_Write.Enabled = m_bmiTerminalWriteFlag;
            tbTerminalWrite.Enabled = m_bmiTerminalWriteFlag;
            miTerminal_Connect.Enabled = m_bmiTerminalConnectFlag;
            tbTerminalConnect.Enabled = m_bmiTerminalConnectFlag;
            miTerminal_DisConnect.Enabled = m_bmiTerminalDisconnectFlag;
            tbTerminalDisConnect.Enabled = m_bmiTerminalDisconnectFlag;
            miFile_Print.Enabled = m_bmiTerminalPrintFlag;
            tbPrint.Enabled = m_bmiTerminalPrintFlag;
            m_miToolsSettings.Enabled = m_bmiTerminalSettingsFlag;
            tbSettings.Enabled = m_bmiTerminalSettingsFlag;
        }

        /// <summary>
        /// Returns false if the header read fails, if the user stops after a parse error, or on any
        /// exception. An empty szFileName skips the header read, so the templates already held in
        /// m_FileHeader are reprocessed.
        /// </summary>
        private bool LoadTemplateProject(string szFileName, bool bSelectFirst)
        {
            try
            {
                if (szFileName.Length > 0 && m_FileHeader.ReadTemplate(szFileName) == false)
                {
                    return false;
                }
                if (bSelectFirst == true)
                {
                    // force to loadtemplate doesn't get called
                    m_nTemplateIndex = 0;
                    // m_nTemplateIndex is set before SelectedIndex changes, so the final
                    // LoadTemplate call loads slot 1.
                    TemplateNameLabel.m_TemplateCombo.SelectedIndex = 0;
                }
                // The template tables are rebuilt and the parser cleared before any slot is
                // processed, so results from an earlier project do not mix with this one.
                CreateTemplateTables();
                m_Parser.ClearTemplates();
                int selectedIndex = TemplateNameLabel.m_TemplateCombo.SelectedIndex;
                // Slots are numbered from 1 to m_nMaxTemplates inclusive, while the combo index is
                // 0-based; the final load uses SelectedIndex + 1.
                for (int i = 1; i <= m_nMaxTemplates; i++)
                {
                    // D2 pads the slot number to two digits: slot 3 shows as pt0103 and slot 12 as
                    // pt0112.
                    PortStatus.Text = GetMessage(MSG_PROCESSING) + " " + string.Format("pt01{0:D2}", i);
                    if (m_Parser.ProcessTemplate((short)i, 0, "") == false)
                    {
                        // The parser's raw status is cast to TEMPLATE_STATUS. A nesting error also
                        // reports the offending nested template index, in the same pt01NN form.
                        TEMPLATE_STATUS nStatus = (TEMPLATE_STATUS)m_Parser.GetStatus();
                        string szErr = "";
                        if (nStatus == TEMPLATE_STATUS.INVALID_NESTING)
                        {
                            szErr = string.Format("{0} : pt01{1:D2} {2} \r\n {3} : {4} - pt01{5:D2}\r\n\r\n {6}", GetMessage(MSG_TEMPLATE), i, GetMessage(MSG_CONTAINS_ERROR), GetMessage(MSG_ERROR), nStatus, m_Parser.GetInvalidNestIndex(), GetMessage(MSG_CONTINUE_NEX_TEMPLATE));
                        }
                        else
                        {
                            szErr = string.Format("{0} : pt01{1:D2} {2} \r\n {3} : {4}\r\n\r\n {5}", GetMessage(MSG_TEMPLATE), i, GetMessage(MSG_CONTAINS_ERROR), GetMessage(MSG_ERROR), nStatus, GetMessage(MSG_CONTINUE_NEX_TEMPLATE));
                        }
                        // Yes moves on to the next slot and leaves this one as the parser left it.
                        // No resets the editor with OnNewTemplate and abandons the load with
                        // false.
                        if (DialogResult.No == MessageBox.Show(szErr, GetMessage(MSG_CAPTION), MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                        {
                            OnNewTemplate();
                            return false;
                        }
                    }
                }
                // Once every slot is processed, the terminal-write flag is cleared, paste and undo
                // are disabled and the modified flag is reset, so the freshly loaded project
                // starts with nothing to undo or paste.
                m_bWroteToTerminal = false;
                miEdit_Paste.Enabled = false;
                tbEditPaste.Enabled = false;
                miEdit_Undo.Enabled = false;
                tbEditUndo.Enabled = false;
                miEdit_Undo.Enabled = false;
                tbEditUndo.Enabled = false;
                m_bTemplateModified = false;
                // Loads whichever slot is selected; after bSelectFirst this is slot 1.
                return LoadTemplate(TemplateNameLabel.m_TemplateCombo.SelectedIndex + 1);
            }
            catch (Exception)
            {
                // Any exception during header reading or parsing ends the load with false and
                // shows no message.
                return false;
            }
        }

        /// <summary>
        /// TemplateIndex is 1-based. The slot is exported as XML to m_szOutputFileName and read
        /// back through PopulateTemplateData, and TemplateLayout then shows its rows. A failed
        /// export shows a message and returns false; populate or display failures are only logged
        /// to the console before returning false.
        /// </summary>
        private bool LoadTemplate(int TemplateIndex)
        {
            try
            {
                OutlineEditor.Text = "";
                PortStatus.Text = GetMessage(MSG_READY);
                if (WriteTemplateXML(TemplateIndex, m_szOutputFileName) == false)
                {
                    MessageBox.Show(GetMessage(MSG_INVALID_TEMPLATE_FORMAT));
                    return false;
                }
                // The stored index is 0-based, matching the combo box, and the active record is
                // reset to the first.
                m_nTemplateIndex = TemplateIndex - 1;
                m_nActiveIndex = 0;
                if (PopulateTemplateData(m_szOutputFileName) == true)
                {
                    if (TemplateLayout.Display_Records_From_Table() == false)
                    {
                        Console.WriteLine("TemplateEditor:LoadTemplate LoadXMLRecords to TemplateLayout failed");
                        return false;
                    }
                }
                else
                {
                    Console.WriteLine("TemplateEditor:LoadTemplate Error occured while populating Data");
                    return false;
                }
                // The properties panel shows record 1 of Rows.Count - 1, and only when there is
                // more than one row. Example: 5 rows give 1 of 4.
                if (m_dtDataTable.Rows.Count > 1)
                {
                    PropertiesLayout.Update_Record_Status(1, m_dtDataTable.Rows.Count - 1);
                }
            }
            catch (System.Exception ex)
            {
                // An exception here is only written to the console, and control then reaches the
                // return true below.
                Console.WriteLine(ex.Message);
            }
            return true;
        }

        //Reads the template XML file and fills the record table
        private bool PopulateTemplateData(string szXMLFileName)
        {
            // Replaces m_dsTemplateRecordset with the XML file's contents and takes its "Record"
            // table as m_dtDataTable. Each row's display fields are refreshed and its
            // TemplateToken computed, then the table is committed, the usage is recounted and the
            // properties panel is cleared. Returns false on any failure.
            try
            {
                m_dsTemplateRecordset = new DataSet("TemplateXML");
                FileStream fsReadXml;
                try
                {
                    // An open failure ends the load. A missing file gets a message naming the
                    // path; any other error shows the exception's own message. Both return false.
                    fsReadXml = new FileStream(szXMLFileName, FileMode.Open, FileAccess.Read);
                }
                catch (System.Exception ex)
                {
                    if (ex is FileNotFoundException)
                    {
                        string strText = string.Format("Specified file '{0}' is not available in the specified path. Please verify the path.",  szXMLFileName);
                        MessageBox.Show(strText, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    else
                    {
                        MessageBox.Show(ex.Message, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                XmlTextReader reader = new XmlTextReader(fsReadXml);
                // A null XmlResolver keeps the reader from resolving external resources, such as
                // DTDs, that the document refers to.
                reader.XmlResolver = null;
                m_dsTemplateRecordset.ReadXml(reader);
                reader.Close();

                // If the XML has no Record elements, this table is null. The Rows access below
                // then throws, and the outer catch returns false.
                m_dtDataTable = m_dsTemplateRecordset.Tables["Record"];
                int count = m_dtDataTable.Rows.Count;

                string szToken = "";
                int nDataIndex = 0;
                string szValue = "";
                string szColumnData = "";
                RECORD_TYPE nRecordType = 0;
                for (int nCount = 0; nCount < count; nCount++)
                {
                    szColumnData = (string)m_dtDataTable.Rows[nCount]["Data"];
                    nRecordType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[nCount]["Type"]);
                    // Rows that reference another template skip UpdateRecordString here, so they
                    // keep the display string, lengths and color read from the XML.
                    if (nRecordType != RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE && nRecordType != RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE)
                    {
                        UpdateRecordString(nCount);
                    }
                    nDataIndex = 0;
                    // An empty sharePrefix leaves the shared-data index at 0; otherwise the text
                    // is parsed, so "7" gives 7. Non-numeric text throws, and the method returns
                    // false.
                    szValue = (string)m_dtDataTable.Rows[nCount]["sharePrefix"];
                    if (szValue.Length > 0)
                    {
                        nDataIndex = Convert.ToInt32(szValue);
                    }
                    // The token is built after UpdateRecordString, so it uses any DisplayString,
                    // RecordLength, DataLength and Color values that call rewrote for this row.
                    // Reversing the order would build tokens from stale lengths.
                    szToken = m_CodeEmitter.GetTokenString(szColumnData,
                                    Convert.ToInt32(m_dtDataTable.Rows[nCount]["DataLength"]),
                                    Convert.ToInt32(m_dtDataTable.Rows[nCount]["RecordLength"]),
                                    (JUSTIFICATION_TYPE)Convert.ToInt32(m_dtDataTable.Rows[nCount]["Justification"]),
                                    (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[nCount]["Type"]),
                                    nDataIndex,
                                    (string)m_dtDataTable.Rows[nCount]["DisplayString"],
                                    Convert.ToBoolean(m_dtDataTable.Rows[nCount]["EOL"]),
                                    Convert.ToInt32(m_dtDataTable.Rows[nCount]["SplValue"]),
                                    Convert.ToBoolean(m_dtDataTable.Rows[nCount]["LeadZero"]));

                    // An empty token leaves the row's TemplateToken column as it was read from the
                    // XML.
                    if (szToken.Length > 0)
                    {
                        m_dtDataTable.Rows[nCount]["TemplateToken"] = szToken;
                    }
                }

                // Commits every edit made in the loop, so the freshly loaded table starts with no
                // pending changes.
                m_dtDataTable.AcceptChanges();
                Update_TemplateUsage();
                PropertiesLayout.ClearProperties();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recomputes the display fields of one row according to its record type. An index outside
        /// the table returns silently, and exceptions are only logged.
        /// </summary>
        private void UpdateRecordString(int RecordIndex)
        {
            try
            {
                int recordCount = m_dtDataTable.Rows.Count;
                if (RecordIndex < 0 || recordCount <= RecordIndex)
                {
                    return;
                }

                string szData = "";
                szData = (string)(m_dtDataTable.Rows[RecordIndex]["Data"]);
                RECORD_TYPE nRecordType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[RecordIndex]["Type"]);
                int nFrameTemplate = 0;
                string szFrameTemplateStr = "";
                // Most types get their display string from UpdateRecordInfo. The two
                // template-reference types instead build a frame string for the nested template.
                switch (nRecordType)
                {
                    case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
                    case RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE:
                    case RECORD_TYPE.RECORD_TYPE_LINE:
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
                    case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
                    case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
                    case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
                    case RECORD_TYPE.RECORD_TYPE_ERROR:
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
                    case RECORD_TYPE.RECORD_TYPE_NONE:
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
                        m_dtDataTable.Rows[RecordIndex]["DisplayString"] = UpdateRecordInfo(szData, Convert.ToInt32(m_dtDataTable.Rows[RecordIndex]["DataLength"]), Convert.ToInt32(m_dtDataTable.Rows[RecordIndex]["RecordLength"]), nRecordType, (JUSTIFICATION_TYPE)Convert.ToInt32(m_dtDataTable.Rows[RecordIndex]["Justification"]), RecordIndex, Convert.ToInt32(m_dtDataTable.Rows[RecordIndex]["SplValue"]), Convert.ToBoolean(m_dtDataTable.Rows[RecordIndex]["LeadZero"]));
                        break;
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
                        // Characters 4 and 5 of Data give the nested slot number. For Data shaped
                        // like the pt01NN names built in LoadTemplateProject, pt0107 yields 7.
                        // Shorter or non-numeric Data throws, and the exception is logged.
                        nFrameTemplate = Convert.ToInt32(szData.Substring(4, 2));
                        FrameDisplayString(nFrameTemplate, ref szFrameTemplateStr);
                        m_dtDataTable.Rows[RecordIndex]["DisplayString"] = szFrameTemplateStr;
                        // Both lengths are set to the frame string's length, so the record's width
                        // matches the text it displays. The row takes the nested template color.
                        m_dtDataTable.Rows[RecordIndex]["RecordLength"] = szFrameTemplateStr.Length.ToString();
                        m_dtDataTable.Rows[RecordIndex]["DataLength"] = szFrameTemplateStr.Length.ToString();
                        m_dtDataTable.Rows[RecordIndex]["Color"] = m_NestTemplateColor.ToArgb().ToString();
                        break;
                    // RECORD_TYPE_LAST_USED leaves the row unchanged.
                    case RECORD_TYPE.RECORD_TYPE_LAST_USED:
                        break;
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("UpdateRecordString" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the text to display for a record and may also write RecordLength, DataLength or
        /// Color into the same row. An index outside the table returns an empty string; an
        /// exception returns sData unchanged.
        /// </summary>
        private string UpdateRecordInfo(string sData, int DataLength, int RecordLength, RECORD_TYPE RecordType, JUSTIFICATION_TYPE JustificationType, int RecordIndex, int SplCharValue, bool bLeadZero)
        {
            int recordCount = m_dtDataTable.Rows.Count;
            if (RecordIndex < 0 || recordCount <= RecordIndex)
            {
                return "";
            }
            string szData = "";
            try
            {
                switch (RecordType)
                {
                    case RECORD_TYPE.RECORD_TYPE_LINE:
                        {
                            // Lines and end-of-template records are built with the stored length
                            // first, then widened to the page width in the row. The returned
                            // string therefore uses the old length, and only the stored
                            // RecordLength changes.
                            szData = GetRecordString(sData, DataLength, RecordLength, RecordType, JustificationType, SplCharValue, bLeadZero);
                            RecordLength = TemplateLayout.PageWidth;
                            m_dtDataTable.Rows[RecordIndex]["RecordLength"] = RecordLength.ToString();
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE:
                        {
                            szData = GetRecordString(sData, DataLength, RecordLength, RecordType, JustificationType, SplCharValue, bLeadZero);
                            // End-of-template rows also take the active template color.
                            m_dtDataTable.Rows[RecordIndex]["Color"] = m_ActiveTemplateColor.ToArgb().ToString();
                            RecordLength = TemplateLayout.PageWidth;
                            m_dtDataTable.Rows[RecordIndex]["RecordLength"] = RecordLength.ToString();
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
                        {
                            // If the product does not accept the variable name, the record is
                            // widened to the full page width before its string is built, so this
                            // string does use the widened length.
                            if (!m_clProduct.IsVariableValid(sData))
                            {
                                RecordLength = TemplateLayout.PageWidth;
                                m_dtDataTable.Rows[RecordIndex]["RecordLength"] = RecordLength.ToString();
                            }
                            szData = GetRecordString(sData, DataLength, RecordLength, RecordType, JustificationType, SplCharValue, bLeadZero);
                            m_dtDataTable.Rows[RecordIndex]["Color"] = m_ActiveTemplateColor.ToArgb().ToString();
                        }
                        break;
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
                    case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
                    case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
                    case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
                    case RECORD_TYPE.RECORD_TYPE_ERROR:
                    case RECORD_TYPE.RECORD_TYPE_NONE:
                        // These character, new-line, error and none types build their string with
                        // the stored values and only take the active template color.
                        szData = GetRecordString(sData, DataLength, RecordLength, RecordType, JustificationType, SplCharValue, bLeadZero);
                        m_dtDataTable.Rows[RecordIndex]["Color"] = m_ActiveTemplateColor.ToArgb().ToString();
                        break;
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
                    case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
                        if (sData.Length == 0)
                        {
                            // An empty repeat string becomes a single space, so the repetition
                            // still has one character to repeat.
                            sData = " ";
                        }
                        szData = GetRecordString(sData, DataLength, RecordLength, RecordType, JustificationType, SplCharValue, bLeadZero);
                        if (RecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING)
                        {
                            // For repeated literal strings, DataLength serves as the repeat count.
                            // Example: "ab" with DataLength 3 gives RecordLength 6. Repeated
                            // format strings keep their stored length.
                            m_dtDataTable.Rows[RecordIndex]["RecordLength"] = (sData.Length * DataLength).ToString();
                        }
                        m_dtDataTable.Rows[RecordIndex]["Color"] = m_ActiveTemplateColor.ToArgb().ToString();
                        break;
                    case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
                    case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
                        szData = GetRecordString(sData, DataLength, RecordLength, RecordType, JustificationType, SplCharValue, bLeadZero);
                        // Template references take both lengths from the built string, as
                        // UpdateRecordString does for them.
                        m_dtDataTable.Rows[RecordIndex]["RecordLength"] = szData.Length.ToString();
                        m_dtDataTable.Rows[RecordIndex]["DataLength"] = szData.Length.ToString();
                        break;
                    case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
                        // Plain literal strings are shown exactly as stored, with no padding,
                        // length change or color change.
                        szData = sData;
                        break;
                    case RECORD_TYPE.RECORD_TYPE_LAST_USED:
                        break;
                }
            }
            catch (System.Exception)
            {
                return sData;
            }
            return szData;
        }

        /// <summary>
        /// Fits sData into RecordLength characters. Longer non-empty text is cut from the start:
        /// "ABCDEF" with length 4 gives "ABCD". Shorter text is padded on the side set by the
        /// justification, and empty text becomes RecordLength pad characters.
        /// </summary>
        private string GetJustifiedString(JUSTIFICATION_TYPE JustificationType, string sData, int RecordLength, bool bLeadZero)
        {
            string sPad = "";
            if (sData.Length > 0 && RecordLength < sData.Length)
                return sData.Substring(0, RecordLength);
            switch (JustificationType)
            {
                case JUSTIFICATION_TYPE.JUSTIFICATION_CENTER:
                    {
                        // Centering puts the rounded-down half of the spare width on the left and
                        // the remainder on the right. Example: "AB" at length 7 gets 2 spaces,
                        // "AB", then 3 spaces.
                        sPad = new string(' ', (RecordLength - sData.Length) / 2);
                        sPad += sData;
                        sPad += new string(' ', RecordLength - sPad.Length);
                    }
                    break;
                case JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT:
                    {
                        // With bLeadZero, right justification pads with zeros: "42" at length 5
                        // gives "00042". Without it, the padding is spaces.
                        if (bLeadZero == true)
                        {
                            sPad = new string('0', RecordLength - sData.Length);
                        }
                        else
                        {
                            sPad = new string(' ', RecordLength - sData.Length);
                        }
                        sPad += sData;
                    }
                    break;
                case JUSTIFICATION_TYPE.JUSTIFICATION_LEFT:
                default:
                    {
                        // Left justification, and any unlisted justification value, puts the text
                        // first and fills the rest with spaces: "AB" at length 5 gives "AB"
                        // followed by 3 spaces.
                        sPad = sData + new string(' ', RecordLength - sData.Length);
                    }
                    break;
            }
            return sPad;
        }
    }
}
