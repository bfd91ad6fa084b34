/*
 * Copies selected template records to a clipboard table and pastes them back into the record
 * table. It also keeps an undo snapshot, switches the right panel to an info or notes view, and
 * handles sending to and receiving from a terminal. Add_to_Clipboard creates a clipboard entry and
 * adds one child row per copyable record. PasteSelection reads an entry's child rows through
 * m_ClipboardTableRel and inserts them at m_nActiveIndex, within a limit of 1000 on m_nUsage.
 * Copy_Record_State replaces the snapshot in m_dtUndoTable, while Add_Record_State appends to it.
 * On the terminal side, sends and replies light the TX and RX icons, and one-shot 100 ms timers
 * turn them off again.
 */
namespace TemplateEditor
{
    using System;
    using System.Text;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Timers;
    using System.Threading;
    using System.Windows.Forms;
    using System.Security.Permissions;
    using Blade;

    public partial class TemplateEditorForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns true once the guard passes, even if no record ends up copied. szTooltip is
        /// handed to AddMYDATA_to_tree, which creates the entry and returns the ID that tags every
        /// row copied below.
        /// </summary>
        private bool Add_to_Clipboard(string szTooltip)
        {
            try
            {
                // Nothing is copied, and false is returned, when the selection or the table is
                // empty. The same happens when exactly one record is selected and row 0 is a
                // RECORD_TYPE_END_OF_TEMPLATE.
                if ((TemplateLayout.SelectedList.Count <= 0) ||
                    (m_dtDataTable.Rows.Count == 0) ||
                    ((TemplateLayout.SelectedList.Count == 1) &&
                    (Convert.ToInt32(m_dtDataTable.Rows[0]["Type"]) == (int)RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE)))
                {
                    return false;
                }

                int nTableID = 0;
                string szTipText = "";

                // The clipboard entry is created before the records are scanned. If every selected
                // record is RECORD_TYPE_END_OF_TEMPLATE or RECORD_TYPE_NONE, the entry has no child rows, and
                // PasteSelection then does nothing with it.
                nTableID = AddMYDATA_to_tree(ref szTipText, szTooltip);

                DataRow dr;
                RECORD_TYPE nRecordType = RECORD_TYPE.RECORD_TYPE_NONE;

                // Rows are added in the order of SelectedList, and that is the order in which
                // PasteSelection later inserts them.
                foreach (int nMyDataIndex in TemplateLayout.SelectedList)
                {
                    nRecordType = (RECORD_TYPE)(Convert.ToInt32(m_dtDataTable.Rows[nMyDataIndex]["Type"]));

                    // RECORD_TYPE_END_OF_TEMPLATE and RECORD_TYPE_NONE records are never put on the clipboard.
                    if ((nRecordType != RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE) &&
                        (nRecordType != RECORD_TYPE.RECORD_TYPE_NONE))
                    {
                        // Only record content is copied. Layout columns such as StartRow, Selected
                        // or Highlight are not kept, and PasteSelection resets them on insert. The
                        // source column is "sharePrefix" but the clipboard column is
                        // "SharePrefix".
                        dr = m_ClipboardRecordsTable.NewRow();
                        dr["TableID"] = nTableID.ToString();
                        dr["TemplateID"] = m_dtDataTable.Rows[nMyDataIndex]["TemplateID"];
                        dr["Type"] = m_dtDataTable.Rows[nMyDataIndex]["Type"];
                        dr["Data"] = m_dtDataTable.Rows[nMyDataIndex]["Data"];
                        dr["DataLength"] = m_dtDataTable.Rows[nMyDataIndex]["DataLength"];
                        dr["Justification"] = m_dtDataTable.Rows[nMyDataIndex]["Justification"];
                        dr["RecordLength"] = m_dtDataTable.Rows[nMyDataIndex]["RecordLength"];
                        dr["SharePrefix"] = m_dtDataTable.Rows[nMyDataIndex]["sharePrefix"];
                        dr["Color"] = m_dtDataTable.Rows[nMyDataIndex]["Color"];
                        dr["TemplateToken"] = m_dtDataTable.Rows[nMyDataIndex]["TemplateToken"];
                        dr["NewRecord"] = m_dtDataTable.Rows[nMyDataIndex]["NewRecord"];
                        dr["RecordStatus"] = m_dtDataTable.Rows[nMyDataIndex]["RecordStatus"];
                        dr["SplValue"] = m_dtDataTable.Rows[nMyDataIndex]["SplValue"];
                        dr["LeadZero"] = m_dtDataTable.Rows[nMyDataIndex]["LeadZero"];
                        m_ClipboardRecordsTable.Rows.Add(dr);
                    }
                }
            }
            catch (Exception e) { }

            return true;
        }

        /// <summary>
        /// PasteIndex selects a row of m_ClipboardDataTable. An index outside the table throws
        /// inside the try, and the method then returns with nothing pasted.
        /// </summary>
        private void PasteSelection(bool bReplace, int PasteIndex)
        {
            try
            {
                DataRow drParentRow = m_ClipboardDataTable.Rows[PasteIndex];

                if (drParentRow == null)
                {
                    return;
                }

                // m_nUsage is raised here by the TemplateToken length of each pasted record. Once
                // it reaches 1000, nothing more can be pasted.
                if (m_nUsage >= 1000)
                {
                    return;
                }

                DataRow[] dchildRows = drParentRow.GetChildRows(m_ClipboardTableRel);

                // The nesting check runs before the layout or the table is touched, so a rejected
                // paste leaves everything unchanged.
                if (!CheckPasteRecords_Records(drParentRow))
                {
                    MessageBox.Show(GetMessage(MSG_PASTE_RESULTS_INVALID_NESTING));
                    return;
                }

                if (dchildRows.Length > 0)
                {
                    int nCutCount = 0;

                    // For a cut, the selection is snapshotted for undo before CutSelectedList
                    // removes it. CutSelectedList returns the new active index and reports the
                    // amount to subtract from usage in nCutCount.
                    if (m_nActionCode == ACTION_CODE.ACTION_CODE_CUT)
                    {
                        Copy_Record_State(UNDO_ACTION_CODE.UNDO_ACTION_CODE_PASTE);
                        m_nActiveIndex = TemplateLayout.CutSelectedList(ref nCutCount);
                        m_nUsage -= nCutCount;
                    }
                    else if (m_nActionCode == ACTION_CODE.ACTION_CODE_COPY)
                    {
                        // A copy leaves the source records in place and only clears their
                        // highlight.
                        TemplateLayout.ClearHighlight();
                    }
                    else
                    {
                        TemplateLayout.ClearAllSelectedRecords();
                    }

                    DataRow drMyDataSource;
                    int nMyDataSourceCount = dchildRows.Length;
                    DataRow drMyDataChild;
                    // Each record is inserted at nIndex and then nIndex is incremented. The pasted
                    // rows therefore appear in clipboard order, ahead of the record that was at
                    // m_nActiveIndex.
                    int nIndex = m_nActiveIndex;

                    TemplateLayout.DeSelectRecord(m_nActiveIndex);

                    string szRecordString = "";
                    // nCutCount is reused here as the running total of TemplateToken lengths
                    // actually inserted.
                    nCutCount = 0;
                    for (int i = 0; i < nMyDataSourceCount; i++)
                    {
                        drMyDataChild = dchildRows[i];
                        drMyDataSource = m_dtDataTable.NewRow();

                        if (drMyDataSource != null)
                        {
                            szRecordString = (string)(drMyDataChild["TemplateToken"]);
                            nCutCount += szRecordString.Length;

                            // With m_nUsage 990 and tokens of lengths 6 and 5, the first gives 996
                            // and is inserted. The second gives 1001, so its length is taken back
                            // off and the loop stops, leaving 996. If even the first record does
                            // not fit, the user is told and the active record is selected again.
                            if ((m_nUsage + nCutCount) >= 1000)
                            {
                                nCutCount -= szRecordString.Length;
                                if (i == 0)
                                {
                                    MessageBox.Show(GetMessage(MSG_TEMPLATE_SIZE_EXCEEDS_MAX_SIZE), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    TemplateLayout.Add_to_Selection(m_nActiveIndex, false);
                                }
                                break;
                            }

                            drMyDataSource["Type"] = drMyDataChild["Type"];
                            // TemplateID comes from the active template, not from the clipboard
                            // row, so records can be pasted into a different template than the one
                            // they came from.
                            drMyDataSource["TemplateID"] = GetActiveTemplateID().ToString();
                            drMyDataSource["Data"] = drMyDataChild["Data"];
                            drMyDataSource["DataLength"] = drMyDataChild["DataLength"];
                            drMyDataSource["Justification"] = drMyDataChild["Justification"];
                            drMyDataSource["RecordLength"] = drMyDataChild["RecordLength"];
                            drMyDataSource["sharePrefix"] = drMyDataChild["SharePrefix"];
                            drMyDataSource["TemplateToken"] = drMyDataChild["TemplateToken"];
                            drMyDataSource["NewRecord"] = drMyDataChild["NewRecord"];
                            // The position and state columns start at zero or false with Selected
                            // true, because the clipboard does not carry them.
                            drMyDataSource["StartRow"] = 0;
                            drMyDataSource["StartCol"] = 0;
                            drMyDataSource["Selected"] = true;
                            drMyDataSource["Modified"] = false;
                            drMyDataSource["EndRow"] = 0;
                            drMyDataSource["EndCol"] = 0;
                            drMyDataSource["Highlight"] = false;
                            drMyDataSource["EndLength"] = 0;
                            drMyDataSource["Color"] = drMyDataChild["Color"];
                            drMyDataSource["RecordStatus"] = drMyDataChild["RecordStatus"];
                            drMyDataSource["SplValue"] = drMyDataChild["SplValue"];
                            drMyDataSource["LeadZero"] = drMyDataChild["LeadZero"];
                            m_dtDataTable.Rows.InsertAt(drMyDataSource, nIndex);
                            // Changes are accepted after each insert, and then UpdateRecordString
                            // works on the row just placed at nIndex.
                            m_dtDataTable.AcceptChanges();
                            UpdateRecordString(nIndex);

                            RECORD_TYPE nRecordType = (RECORD_TYPE)Convert.ToInt32(drMyDataSource["Type"]);
                            string szPrefix = (string)drMyDataSource["Data"];
                            // For local or remote template records, the two characters of Data
                            // starting at index 4 are read as a template number. That template is
                            // linked as a child of the active template, and the active template as
                            // its parent.
                            if ((nRecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE) ||
                                (nRecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE))
                            {
                                AddChild(GetActiveTemplateID(), Convert.ToInt32(szPrefix.Substring(4, 2)));
                                AddParent(Convert.ToInt32(szPrefix.Substring(4, 2)), GetActiveTemplateID());
                            }

                            // Each inserted row is added to the selection, so SelectedList holds
                            // the pasted records when the undo state is recorded below.
                            TemplateLayout.Add_to_Selection(nIndex, false);
                        }
                        ++nIndex;
                    }

                    // After a cut, the pasted records are appended to the snapshot taken before
                    // the cut, so both the removed and the inserted rows are kept. Otherwise the
                    // snapshot is replaced with the pasted selection.
                    if (m_nActionCode == ACTION_CODE.ACTION_CODE_CUT)
                    {
                        Add_Record_State(UNDO_ACTION_CODE.UNDO_ACTION_CODE_PASTE, nMyDataSourceCount);
                    }
                    else
                    {
                        Copy_Record_State(UNDO_ACTION_CODE.UNDO_ACTION_CODE_PASTE);
                    }

                    // Only the records actually inserted count toward usage. For example, the
                    // label could show "Usage: 996/1000".
                    m_nUsage += nCutCount;
                    TemplateUsage.Text = string.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);
                    m_dtDataTable.AcceptChanges();

                    // The data set is written out after the final AcceptChanges, so the XML holds
                    // the pasted rows.
                    WriteDatasetToXML();

                    TemplateLayout.DrawPastedRecord(m_nActiveIndex);
                    m_bTemplateModified = true;
                    TemplateLayout.Focus();
                }
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Returns true when the text of the current selection equals the TipText of the newest
        /// clipboard entry. It returns false for an empty clipboard or on an exception. szTooltip
        /// is filled before the table is checked, so it holds the text even when false is returned.
        /// </summary>
        private bool CheckLastSelection(ref string szTooltip)
        {
            try
            {
                szTooltip = GetMyDataTipText();
                int nRows = m_ClipboardDataTable.Rows.Count;

                if (nRows <= 0)
                {
                    return false;
                }

                DataRow dr = m_ClipboardDataTable.Rows[nRows - 1];
                if (szTooltip == (string)dr["TipText"])
                {
                    return true;
                }
            }
            catch (Exception e) { }

            return false;
        }

        /// <summary>
        /// Joins the TemplateToken of each selected record with "\n", trimming only spaces. For
        /// example, " A1 " and "B " give "A1\nB". If an exception occurs, the message is logged and
        /// the text built so far is returned.
        /// </summary>
        private string GetMyDataTipText()
        {
            string szTipText = "";
            try
            {
                string szToken = "";
                int nIndex = 0;

                for (int i = 0; i < TemplateLayout.SelectedList.Count; i++)
                {
                    // The separator is added only once text exists. A first token that trims to
                    // empty therefore means the next token gets no leading newline.
                    if (szTipText.Length > 0)
                    {
                        szTipText += "\n";
                    }

                    nIndex = (int)TemplateLayout.SelectedList[i];
                    szToken = (string)(m_dtDataTable.Rows[nIndex]["TemplateToken"]);

                    szTipText += szToken.Trim(' '); ;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("TemplateEditor:GetMyDataTipText " + e.Message);
            }
            return (szTipText);
        }

        /// <summary>
        /// Does nothing if the info editor is already showing. Otherwise it hides the layout, loads
        /// the editor from the header's m_szInfo characters with the caret at the end, and disables
        /// the combos, buttons and tree. SaveMenuState is called before the tree is disabled.
        /// </summary>
        private void ShowInfoView()
        {
            if (OutlineEditor.Visible == true)
            {
                return;
            }

            string szText = "";

            TemplateLayout.Visible = false;
            TemplateLayout.Enabled = false;

            szText = new string( m_FileHeader.m_szInfo );
            // Read from file header...
            OutlineEditor.Text = szText;
            OutlineEditor.SelectionStart = szText.Length;
            OutlineEditor.SelectionLength = 0;

            PropertiesLayout.Visible = false;
            PropertiesLayout.Enabled = false;
            TemplateNameLabel.m_TemplateCombo.Enabled = false;
            TemplateNameLabel.m_ProductCombo.Enabled = false;
            TemplateNameLabel.m_InfoButton.Enabled = false;
            TemplateNameLabel.m_NotesPictureBox.Enabled = false;
            SaveMenuState();
            TemplateTree.Enabled = false;

            Rectangle ScreenRect = RightPanel.ClientRectangle;

            // The editor starts 55 pixels down and leaves 90 pixels of height. The close button
            // sits at two fifths of the width, 30 pixels above the bottom. For a 500×400 panel,
            // the editor is 499×310 and the button is at (200, 370).
            OutlineEditor.Location = new System.Drawing.Point(0, 55);          
            OutlineEditor.Size = new System.Drawing.Size(ScreenRect.Width - 1, ScreenRect.Height - 90);
            btnCloseInfo.Location = new System.Drawing.Point(ScreenRect.Left + (ScreenRect.Width * 2) / 5, ScreenRect.Bottom - 30);
            btnCloseInfo.Size = new System.Drawing.Size(100, 25);

            OutlineEditor.Visible = true;
            OutlineEditor.Enabled = true;
            btnCloseInfo.Visible = true;
            btnCloseInfo.Enabled = true;

            OutlineEditor.Focus();
        }

        /// <summary>
        /// The notes text is rebuilt from empty each time. Each SelectedText insertion takes the
        /// font and color set just before it, which is how the heading, the usage lines and the
        /// rule get their different styles.
        /// </summary>
        private void ShowNotesView()
        {
            if (NotesEditor.Visible == true)
            {
                return;
            }

            TemplateLayout.Visible = false;
            TemplateLayout.Enabled = false;

            NotesEditor.Text = "";

            NotesEditor.SelectionFont = new Font("Arial", 13.0f);
            NotesEditor.SelectionColor = m_MTBlueColor;

            if (m_szOpenFileName.Length > 0)
            {
                NotesEditor.SelectedText = GetMessage(MSG_FILE_NAME) + ": " + m_szOpenFileName;
            }
            else
            {
                NotesEditor.SelectedText = GetMessage(MSG_FILE_NAME) + ": <" + GetMessage(MSG_NEW_TEMPLATE) + ">";
            }

            NotesEditor.SelectedText = "\n\n";

            string szText = "";
            string szTemplate = "";
            NotesEditor.SelectionFont = new Font("Arial", 12.0f, FontStyle.Underline);
            NotesEditor.SelectionColor = Color.Green;
            NotesEditor.SelectedText = GetMessage(MSG_USAGE) + "\n\n";

            // The current template shows the live m_nUsage value, and every other template shows
            // the size stored in the file header. {0,-15} pads the name to 15 characters so the
            // colons line up.
            for (int i = 0; i < m_nMaxTemplates; i++)
            {
                szTemplate = string.Format("{0} {1}", GetMessage(MSG_TEMPLATE), i + 1);

                if (i == m_nTemplateIndex)
                {
                    szText = string.Format("{0,-15} : {1}/{2} {3}\n", szTemplate, m_nUsage, 1000, GetMessage(MSG_BYTES));
                }
                else
                {
                    szText = string.Format("{0,-15} : {1}/{2} {3}\n", szTemplate, m_FileHeader.m_TemplateSize[i], 1000, GetMessage(MSG_BYTES));
                }

                NotesEditor.SelectionFont = new Font("Arial", 10.0f);
                NotesEditor.SelectionColor = Color.Black;
                NotesEditor.SelectedText = szText;
            }

            NotesEditor.SelectionFont = new Font("Arial", 10.0f, FontStyle.Regular);
            NotesEditor.SelectionColor = Color.Black;
            NotesEditor.SelectedText = "------------------------------------------------------------\n";

            // Same disabling sequence and layout as ShowInfoView, applied to the notes editor and
            // its close button.
            PropertiesLayout.Visible = false;
            PropertiesLayout.Enabled = false;
            TemplateNameLabel.m_TemplateCombo.Enabled = false;
            TemplateNameLabel.m_ProductCombo.Enabled = false;
            TemplateNameLabel.m_InfoButton.Enabled = false;
            TemplateNameLabel.m_NotesPictureBox.Enabled = false;
            SaveMenuState();
            TemplateTree.Enabled = false;

            Rectangle   ScreenRect = RightPanel.ClientRectangle;

            NotesEditor.Location = new System.Drawing.Point(0, 55);
            NotesEditor.Size = new System.Drawing.Size(ScreenRect.Width - 1, ScreenRect.Height - 90);
            btnCloseNotes.Location = new System.Drawing.Point(ScreenRect.Left + (ScreenRect.Width * 2) / 5, ScreenRect.Bottom - 30);
            btnCloseNotes.Size = new System.Drawing.Size(100, 25);

            NotesEditor.Visible = true;
            NotesEditor.Enabled = true;
            btnCloseNotes.Visible = true;
            btnCloseNotes.Enabled = true;

            NotesEditor.Focus();
        }

        /// <summary>
        /// Stops the response wait timer and lights RX. m_RxTimer is set to fire once after 100 ms,
        /// and RxCheckStatus then turns the icon off. Every reply restarts the timer, so the icon
        /// stays lit during a burst. The bytes are handed to m_clProduct only when one is set.
        /// </summary>
        private void evtCommCtrlOnTerminalResponse(int iEvent, byte[] byData, int iLen)
        {
            StopWgtTimer();
            // The reply comes on the link's own thread: the icon is set on the form's thread.
            BeginInvoke((MethodInvoker)delegate { RX.Icon = m_inRXOn; });
            m_RxTimer.Change(100, 0);
            if (m_clProduct != null)
            {
                m_clProduct.ProcessDataFromTerminal(byData, iLen);
            }
        }

        public bool SendToTerminal(string sData)
        {
            // The string is converted to bytes with AppGlobals.InSiteEncoding before the byte
            // overload is called.
            return SendToTerminal(AppGlobals.InSiteEncoding.GetBytes(sData));
        }

        public bool SendToTerminal(byte[] byData)
        {
            // The wait timer starts before the send, and evtCommCtrlOnTerminalResponse stops it
            // when a reply arrives. The TX icon is lit and m_TxTimer is armed to turn it off after
            // 100 ms. The result of SendDataToTerminal is returned unchanged.
            StartWgtTimer(WAIT_TIME_MILLI_SEC);
            // Sends come from the link's thread too (the login replies): the icons are set on the
            // form's thread.
            BeginInvoke((MethodInvoker)delegate { TX.Icon = m_inTXOn; });
            m_TxTimer.Change(100, 0);
            return (m_clCommCtrl.SendDataToTerminal(byData));
        }

        void TxCheckStatus(object state)
        {
            // Timeout.Infinite for both due time and period disarms the timer, so each send
            // produces exactly one turn-off tick.
            m_TxTimer.Change(Timeout.Infinite, Timeout.Infinite);
            // A timer thread: the first tick may come before the form has a handle.
            if (IsHandleCreated)
                BeginInvoke((MethodInvoker)delegate { TX.Icon = m_inTXOff; });
        }

        void RxCheckStatus(object state)
        {
            // Same one-shot turn-off as TxCheckStatus, for the RX icon.
            m_RxTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (IsHandleCreated)
                BeginInvoke((MethodInvoker)delegate { RX.Icon = m_inRXOff; });
        }

        /// <summary>
        /// Chooses Ethernet or serial from the product's default and builds the settings text shown
        /// in the status bar: "baud,parity,databits,stopbits" for serial, or "ip,port" for
        /// Ethernet.
        /// </summary>
        private void ConnectToTerminal()
        {
            m_clCommCtrl.SelectEthernet = m_clProduct.IsEthernetDefault;

            string szMsg;
            if (!m_clCommCtrl.SelectEthernet)
            {
                szMsg = string.Format("{0},{1},{2},{3}", m_clProduct.BaudRate,
                                                m_clProduct.Parity, m_clProduct.DataBits, m_clProduct.StopBits);
            }
            else
            {
                szMsg = string.Format("{0},{1}", m_clProduct.IPAddress, m_clProduct.EthernetPortNumber);
            }

            bool bRetVal = m_clCommCtrl.OpenPort(m_clCommCtrl.SelectEthernet);
            // On failure, the error is shown both in a message box and in the status bar, the file
            // status and port text are reset, and frmMessage is closed before returning.
            if (bRetVal == false)
            {
                string szErrorMsg = "";
                if (!m_clCommCtrl.SelectEthernet)
                {
                    szErrorMsg = GetMessage(1978) ;
                }
                else
                {
                    szErrorMsg = GetMessage(157);
                }

                MessageBox.Show(szErrorMsg, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
                PortStatus.Text = szErrorMsg;
                FileStatus.Text = GetMessage(MSG_STATUS_FILE);
                PortSettings.Text = "";

                frmMessage.Close();

                return;
            }

            // TerminalConnected is set before the wait loop, because the loop also ends when it
            // becomes false.
            m_clProduct.IsEthernetConnection = m_clCommCtrl.SelectEthernet;
            m_clProduct.TerminalConnected = true;

            FileStatus.Text = GetMessage(MSG_STATUS_TERMINAL);

            if (!m_clCommCtrl.SelectEthernet)
            {
                PortSettings.Text = "COM" + m_clProduct.SerialPortNumber.ToString() + ":" + szMsg;
                PortStatus.Text = GetMessage(151);
            }
            else
            {
                PortSettings.Text = "IP:" + szMsg;
                PortStatus.Text = GetMessage(159);
            }

            // Returns once the terminal reports ready, or drops the connection (a failed login).
            // DoEvents keeps the form responsive and lets terminal responses be handled meanwhile.
            while (m_clProduct.IsTerminalReady == false && m_clProduct.TerminalConnected)
            {
                Application.DoEvents();

            }

        }

        /// <summary>
        /// Always clears the snapshot first. Each saved row records its index in the record table
        /// as Position, and the current m_nActionCode rather than UndoActionCode. Any other undo
        /// code saves no rows but is still recorded below.
        /// </summary>
        private void Copy_Records_for_Undo(UNDO_ACTION_CODE UndoActionCode)
        {
            Clear_Undo_Table();

            DataRow dr;
            RECORD_TYPE nRecordType = RECORD_TYPE.RECORD_TYPE_NONE;

            switch (UndoActionCode)
            {
                case UNDO_ACTION_CODE.UNDO_ACTION_CODE_EDIT:
                case UNDO_ACTION_CODE.UNDO_ACTION_CODE_INSERT:
                {
                    // When the active record has CodeInserted set, an insert returns here. The
                    // table stays cleared and m_enumUndoCode keeps its previous value.
                    if ((UndoActionCode == UNDO_ACTION_CODE.UNDO_ACTION_CODE_INSERT) &&
                        (Convert.ToBoolean(m_dtDataTable.Rows[m_nActiveIndex]["CodeInserted"]) == true))
                    {
                        return;
                    }

                    dr = m_dtUndoTable.NewRow();
                    dr["Position"] = m_nActiveIndex.ToString();
                    dr["UndoActionCode"] = ((int)m_nActionCode).ToString();
                    dr["TemplateID"] = m_dtDataTable.Rows[m_nActiveIndex]["TemplateID"];
                    dr["Type"] = m_dtDataTable.Rows[m_nActiveIndex]["Type"];
                    dr["Data"] = m_dtDataTable.Rows[m_nActiveIndex]["Data"];
                    dr["DataLength"] = m_dtDataTable.Rows[m_nActiveIndex]["DataLength"];
                    dr["RecordLength"] = m_dtDataTable.Rows[m_nActiveIndex]["RecordLength"];
                    dr["Justification"] = m_dtDataTable.Rows[m_nActiveIndex]["Justification"];
                    dr["sharePrefix"] = m_dtDataTable.Rows[m_nActiveIndex]["sharePrefix"];
                    dr["TemplateToken"] = m_dtDataTable.Rows[m_nActiveIndex]["TemplateToken"];
                    dr["NewRecord"] = m_dtDataTable.Rows[m_nActiveIndex]["NewRecord"];
                    dr["Color"] = m_dtDataTable.Rows[m_nActiveIndex]["Color"];
                    dr["CodeInserted"] = m_dtDataTable.Rows[m_nActiveIndex]["CodeInserted"];
                    dr["RecordStatus"] = m_dtDataTable.Rows[m_nActiveIndex]["RecordStatus"];
                    dr["SplValue"] = m_dtDataTable.Rows[m_nActiveIndex]["SplValue"];
                    dr["LeadZero"] = m_dtDataTable.Rows[m_nActiveIndex]["LeadZero"];
                    m_dtUndoTable.Rows.Add(dr);
                }
                break;

                case UNDO_ACTION_CODE.UNDO_ACTION_CODE_DELETE:
                case UNDO_ACTION_CODE.UNDO_ACTION_CODE_PASTE:
                    // Delete and paste snapshot every record in SelectedList instead of only the
                    // active one.
                    foreach (int nIndex in TemplateLayout.SelectedList)
                    {
                        nRecordType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[nIndex]["Type"]);

                        if (nRecordType != RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE)
                        {
                            // RECORD_TYPE_END_OF_TEMPLATE is never saved. RECORD_TYPE_NONE is saved for
                            // UNDO_ACTION_CODE_DELETE but not for UNDO_ACTION_CODE_PASTE.
                            if ( !((nRecordType == RECORD_TYPE.RECORD_TYPE_NONE) &&
                                (UndoActionCode == UNDO_ACTION_CODE.UNDO_ACTION_CODE_PASTE)))
                            {
                                dr = m_dtUndoTable.NewRow();
                                dr["Position"] = nIndex.ToString();
                                dr["UndoActionCode"] = ((int)m_nActionCode).ToString();
                                dr["TemplateID"] = m_dtDataTable.Rows[nIndex]["TemplateID"];
                                dr["Type"] = m_dtDataTable.Rows[nIndex]["Type"];
                                dr["Data"] = m_dtDataTable.Rows[nIndex]["Data"];
                                dr["DataLength"] = m_dtDataTable.Rows[nIndex]["DataLength"];
                                dr["RecordLength"] = m_dtDataTable.Rows[nIndex]["RecordLength"];
                                dr["Justification"] = m_dtDataTable.Rows[nIndex]["Justification"];
                                dr["sharePrefix"] = m_dtDataTable.Rows[nIndex]["sharePrefix"];
                                dr["TemplateToken"] = m_dtDataTable.Rows[nIndex]["TemplateToken"];
                                dr["NewRecord"] = m_dtDataTable.Rows[nIndex]["NewRecord"];
                                dr["Color"] = m_dtDataTable.Rows[nIndex]["Color"];
                                dr["CodeInserted"] = m_dtDataTable.Rows[nIndex]["CodeInserted"];
                                dr["RecordStatus"] = m_dtDataTable.Rows[nIndex]["RecordStatus"];
                                dr["SplValue"] = m_dtDataTable.Rows[nIndex]["SplValue"];
                                dr["LeadZero"] = m_dtDataTable.Rows[nIndex]["LeadZero"];
                                m_dtUndoTable.Rows.Add(dr);
                            }
                        }
                    }
                break;

            }

            // Read together with the rows in m_dtUndoTable to know which kind of change the
            // snapshot belongs to.
            m_enumUndoCode = UndoActionCode;
        }

        /// <summary>
        /// Appends the selected records after the existing snapshot without clearing it. These rows
        /// are tagged ACTION_CODE.ACTION_CODE_NONE, which sets them apart from the rows saved before the cut.
        /// Unlike Copy_Records_for_Undo, every selected type is included, and CodeInserted is not
        /// copied.
        /// </summary>
        private void Add_Record_State(UNDO_ACTION_CODE UndoActionCode, int nCutCount)
        {
            DataRow dr;
            int nIndex = 0;

            // Position is the index at the time of the call. After a paste, that is where the
            // pasted records now sit, not where the cut records were.
            foreach (int nArrayIndex in TemplateLayout.SelectedList)
            {
                nIndex = nArrayIndex;
                dr = m_dtUndoTable.NewRow();
                dr["Position"] = nIndex.ToString();
                dr["UndoActionCode"] = ((int)ACTION_CODE.ACTION_CODE_NONE).ToString();
                dr["TemplateID"] = m_dtDataTable.Rows[nArrayIndex]["TemplateID"];
                dr["Type"] = m_dtDataTable.Rows[nArrayIndex]["Type"];
                dr["Data"] = m_dtDataTable.Rows[nArrayIndex]["Data"];
                dr["DataLength"] = m_dtDataTable.Rows[nArrayIndex]["DataLength"];
                dr["RecordLength"] = m_dtDataTable.Rows[nArrayIndex]["RecordLength"];
                dr["Justification"] = m_dtDataTable.Rows[nArrayIndex]["Justification"];
                dr["sharePrefix"] = m_dtDataTable.Rows[nArrayIndex]["sharePrefix"];
                dr["TemplateToken"] = m_dtDataTable.Rows[nArrayIndex]["TemplateToken"];
                dr["NewRecord"] = m_dtDataTable.Rows[nArrayIndex]["NewRecord"];
                dr["Color"] = m_dtDataTable.Rows[nArrayIndex]["Color"];
                dr["RecordStatus"] = m_dtDataTable.Rows[nArrayIndex]["RecordStatus"];
                dr["SplValue"] = m_dtDataTable.Rows[nArrayIndex]["SplValue"];
                dr["LeadZero"] = m_dtDataTable.Rows[nArrayIndex]["LeadZero"];
                m_dtUndoTable.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Any exception from clearing the rows is written to the console and is not passed on.
        /// </summary>
        private void Clear_Undo_Table()
        {
            try
            {
                m_dtUndoTable.Rows.Clear();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Template Editor : Clear_Undo_Table" + e.Message);
            }
        }

        /// <summary>
        /// Enables the Undo menu item and toolbar button and sets m_bmiUndoFlag. This happens even
        /// when the snapshot ends up empty, as with an insert on a CodeInserted record.
        /// </summary>
        public void Copy_Record_State(UNDO_ACTION_CODE ActionCode)
        {
            Copy_Records_for_Undo(ActionCode);

            miEdit_Undo.Enabled = true;
            tbEditUndo.Enabled = true;
            m_bmiUndoFlag = true;
        }
    }
}
