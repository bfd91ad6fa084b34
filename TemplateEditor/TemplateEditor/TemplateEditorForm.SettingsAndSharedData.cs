/*
 * Loads, keeps and checks the editor's saved settings and the short lists shown in the template
 * tree and the File menu. Read_settings_From_XML decrypts the settings file and reads it into
 * m_ClipboardDataSet, or builds the same tables empty when the file is absent. It then fills the
 * last-used and clipboard branches of TemplateTree, the recent-file menu and the view options from
 * those tables. AddSharedData_to_tree, AddRecentFileList and AddMYDATA_to_tree each keep a capped
 * list in one table of that data set and mirror it in the tree or menu, so the tables and the tree
 * must change together. Validate_Inputdata, CheckValidChar and Check_With_Template check an edit
 * to the active row of m_dtDataTable. Check_With_Template uses the 1000-character token budget
 * that Update_TemplateUsage totals into m_nUsage.
 */
namespace TemplateEditor
{
    using System;
    using System.IO;
    using System.Resources;
    using InsiteSecurity;

    public partial class TemplateEditorForm : System.Windows.Forms.Form
     {
        /// <summary>
        /// Adds the empty clipboard tables, ClipboardItems and Records, and the relation between
        /// them to the settings data set.
        /// </summary>
        private void AddClipboardTables()
        {
            // Columns.Add with only a name creates string columns, so values such as ShuffleIndex
            // and ID are stored as text and are read back through Convert.ToInt32 or casts.
            m_ClipboardDataTable = m_ClipboardDataSet.Tables.Add("ClipboardItems");
            m_ClipboardRecordsTable = m_ClipboardDataSet.Tables.Add("Records");
            m_ClipboardDataTable.Columns.Add("ID");
            m_ClipboardDataTable.Columns.Add("Name");
            m_ClipboardDataTable.Columns.Add("TipText");
            m_ClipboardDataTable.Columns.Add("ShuffleIndex");
            m_ClipboardRecordsTable.Columns.Add("TableID");
            m_ClipboardRecordsTable.Columns.Add("TemplateID");
            m_ClipboardRecordsTable.Columns.Add("Type");
            m_ClipboardRecordsTable.Columns.Add("Data");
            m_ClipboardRecordsTable.Columns.Add("DataLength");
            m_ClipboardRecordsTable.Columns.Add("Justification");
            m_ClipboardRecordsTable.Columns.Add("RecordLength");
            m_ClipboardRecordsTable.Columns.Add("SharePrefix");
            m_ClipboardRecordsTable.Columns.Add("TemplateToken");
            m_ClipboardRecordsTable.Columns.Add("NewRecord");
            m_ClipboardRecordsTable.Columns.Add("EOL");
            m_ClipboardRecordsTable.Columns.Add("Color");
            m_ClipboardRecordsTable.Columns.Add("RecordStatus");
            m_ClipboardRecordsTable.Columns.Add("SplValue");
            m_ClipboardRecordsTable.Columns.Add("LeadZero");

            // The final true asks DataRelation to create constraints: a unique constraint on
            // ClipboardItems.ID and a foreign key on Records.TableID. Every Records row must
            // therefore point at an existing clipboard item ID.
            m_ClipboardTableRel = new System.Data.DataRelation("MyDataRel",
                m_ClipboardDataSet.Tables["ClipboardItems"].Columns["ID"],
                m_ClipboardDataSet.Tables["Records"].Columns["TableID"], true);
            // Nested makes WriteXml and ReadXml keep each item's Records elements inside its
            // ClipboardItems element, so the saved file holds the relation.
            m_ClipboardTableRel.Nested = true;
            m_ClipboardDataSet.Relations.Add(m_ClipboardTableRel);
        }

        /// <summary>
        /// Fills m_ClipboardDataSet from the settings file and then pushes its contents into the
        /// tree, menus and TemplateLayout. On first run, when there is no file, only the empty
        /// tables and default rows are created. The table fields set here (m_LastusedTable,
        /// m_RecentLisTable, m_ClipboardDataTable, m_ClipboardRecordsTable, m_ClipboardTableRel,
        /// m_ClipboardShuffleTable, m_DefSettingsTable) are the ones the other methods in this file
        /// read.
        /// </summary>
        private void Read_settings_From_XML()
        {
            System.Data.DataRow dr;
            System.Data.DataRow drDefSettings;
            try
            {
                System.IO.FileStream fileStr = null;
                if (!(File.Exists(m_szSettingsFileName))) // if file doesn't exist, create an empty dataset
                {
                    // The tables get the same names and columns that a saved file supplies, so
                    // later code finds them by name either way.
                    AddClipboardTables();
                    m_ClipboardShuffleTable = m_ClipboardDataSet.Tables.Add("LastClip");
                    m_DefSettingsTable = m_ClipboardDataSet.Tables.Add("Settings");
                    m_ClipboardShuffleTable.Columns.Add("Index");
                    dr = m_ClipboardShuffleTable.NewRow();
                    // LastClip always starts with one row whose Index is "0".
                    dr["Index"] = "0";
                    m_ClipboardShuffleTable.Rows.Add(dr);

                    m_LastusedTable = m_ClipboardDataSet.Tables.Add("LastUsedSD");
                    m_LastusedTable.Columns.Add("SharedData");

                    m_RecentLisTable = m_ClipboardDataSet.Tables.Add("MRU");
                    m_RecentLisTable.Columns.Add("RecentList");

                    m_DefSettingsTable.Columns.Add("ShowGrid");
                    m_DefSettingsTable.Columns.Add("ShowControlChar");
                    m_DefSettingsTable.Columns.Add("PageWidth");
                    m_DefSettingsTable.Columns.Add("Wrap");
                    if ((null == m_DefSettingsTable) || m_DefSettingsTable.Rows.Count == 0)
                    {
                        // The defaults row takes the current field values for grid, control
                        // characters and wrap, and a page width of 40. That is the same width the
                        // switch below falls back to for unknown values.
                        drDefSettings = m_DefSettingsTable.NewRow();
                        drDefSettings["ShowGrid"] = m_bShowGrid;
                        drDefSettings["ShowControlChar"] = m_bShowControlChar;
                        drDefSettings["Wrap"] = m_bWrap;
                        drDefSettings["PageWidth"] = 40;
                        m_DefSettingsTable.Rows.Add(drDefSettings);
                        m_DefSettingsTable.AcceptChanges();
                    }
                    // Returning here leaves the tree and menus untouched; with new, empty tables
                    // there is nothing to list.
                    return;
                }
                string ext = Path.GetExtension(m_szSettingsFileName);
                // The file's extension is passed to SecurityInfo. DecryptFile gets the same path
                // as source and target, and the XML is then opened from that path.
                SecurityInfo obecu = new SecurityInfo("", ext);
                securityManager.DecryptFile(obecu, m_szSettingsFileName, m_szSettingsFileName);
                fileStr = new System.IO.FileStream(m_szSettingsFileName, FileMode.Open, FileAccess.Read);
                System.Xml.XmlTextReader myXmlReader = new System.Xml.XmlTextReader(fileStr);
                // ReadXml adds to m_ClipboardDataSet the tables and columns it finds in the file.
                // Any table the file lacks is absent afterwards and is looked up below as null.
                m_ClipboardDataSet.ReadXml(myXmlReader);
                myXmlReader.Close();
                // An empty LastUsedSD table is added when the file has none, because
                // AddSharedData_to_tree later reads and appends to it.
                m_LastusedTable = m_ClipboardDataSet.Tables["LastUsedSD"];
                if (null == m_LastusedTable)
                {
                    m_LastusedTable = m_ClipboardDataSet.Tables.Add("LastUsedSD");
                    m_LastusedTable.Columns.Add("SharedData");
                }
                if (null != m_LastusedTable)
                {
                    string IconName;
                    // Tree nodes are numbered from 1 and take the icon for their position. For
                    // example, row 0 becomes node 1 with icon "Lastuse1.ico", and row 2 becomes
                    // node 3 with "Lastuse3.ico".
                    for (int i = 0; i < m_LastusedTable.Rows.Count; i++)
                    {
                        IconName = String.Format(m_szIconsDir + "Lastuse{0}.ico", i + 1);
                        TemplateTree.AddChildNode(TreeHead.LASTUSED, 
                            m_LastusedTable.Rows[i]["SharedData"].ToString(), 
                            IconName, 
                            new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_LAST_USED, i + 1), "", false, false);
                    }
                }

                // The MRU table is created if missing so that Refresh_Recent_List and
                // AddRecentFileList always have a table to read.
                m_RecentLisTable = m_ClipboardDataSet.Tables["MRU"];
                if (null == m_RecentLisTable)
                {
                    m_RecentLisTable = m_ClipboardDataSet.Tables.Add("MRU");
                    m_RecentLisTable.Columns.Add("RecentList");
                }
                if (null != m_RecentLisTable)
                {
                    Refresh_Recent_List();
                }

                // These lookups return null for any table or relation that the file did not
                // contain; the checks below cover LastClip and the two clipboard tables.
                m_ClipboardDataTable = m_ClipboardDataSet.Tables["ClipboardItems"];
                m_ClipboardRecordsTable = m_ClipboardDataSet.Tables["Records"];
                m_ClipboardTableRel = m_ClipboardDataSet.Relations["MyDataRel"];
                m_ClipboardShuffleTable = m_ClipboardDataSet.Tables["LastClip"];
                m_DefSettingsTable = m_ClipboardDataSet.Tables["Settings"];
                if (null == m_ClipboardShuffleTable)
                {
                    m_ClipboardShuffleTable = m_ClipboardDataSet.Tables.Add("LastClip");
                    m_ClipboardShuffleTable.Columns.Add("Index");
                    System.Data.DataRow dr1 = m_ClipboardShuffleTable.NewRow();
                    dr1["Index"] = "0";
                    m_ClipboardShuffleTable.Rows.Add(dr1);
                }
                // A file saved with no clipboard items holds neither table, nor their relation.
                if (null == m_ClipboardDataTable && null == m_ClipboardRecordsTable)
                {
                    AddClipboardTables();
                }

                string szMyDataName = "";
                string szTooltiptext = "";
                int nNumber = 0;
                int nLen = m_ClipboardDataTable.Rows.Count;
                // Clipboard items are walked from the last row to the first, so the most recently
                // added item is the first node under MULTISELECT.
                for (int i = nLen - 1; i >= 0; i--)
                {
                    szMyDataName = (string)m_ClipboardDataTable.Rows[i]["Name"];
                    szTooltiptext = (string)m_ClipboardDataTable.Rows[i]["TipText"];
                    // The drop number counts down from the row count. For example, with 3 items, a
                    // row whose ShuffleIndex is 3 gets 0 and one whose ShuffleIndex is 1 gets 2.
                    nNumber = nLen - System.Convert.ToInt32(m_ClipboardDataTable.Rows[i]["ShuffleIndex"]);
                    TemplateTree.AddChildNode(TreeHead.MULTISELECT, szMyDataName,
                        m_szIconsDir + "MultiSelect.ico",
                        new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_CLIPBOARD, nNumber), szTooltiptext, true, true);
                }
                // A file without a Settings row gets the default row. Otherwise the stored row 0
                // is applied to the menus, the toolbar button and TemplateLayout.
                if ((null == m_DefSettingsTable) || m_DefSettingsTable.Rows.Count == 0)
                {
                    drDefSettings = m_DefSettingsTable.NewRow();
                    drDefSettings["ShowGrid"] = m_bShowGrid;
                    drDefSettings["ShowControlChar"] = m_bShowControlChar;
                    drDefSettings["Wrap"] = m_bWrap;
                    drDefSettings["PageWidth"] = 40;
                    m_DefSettingsTable.Rows.Add(drDefSettings);
                    m_DefSettingsTable.AcceptChanges();
                }
                else
                {
                    // The stored values are strings such as "True" or "40", converted back with
                    // Convert.ToBoolean and Convert.ToInt32.
                    m_bShowGrid = System.Convert.ToBoolean(m_DefSettingsTable.Rows[0]["ShowGrid"]);

                    tbPageWidth.Pushed = m_bShowGrid;
                    miView_Grid.Checked = m_bShowGrid;
                    TemplateLayout.ShowGrid = m_bShowGrid;
                    m_bShowControlChar = System.Convert.ToBoolean(m_DefSettingsTable.Rows[0]["ShowControlChar"]);
                    miView_ControlChar.Checked = m_bShowControlChar;
                    TemplateLayout.ShowControlChar = m_bShowControlChar;
                    int nPageWidth = System.Convert.ToInt32(m_DefSettingsTable.Rows[0]["PageWidth"]);
                    // Only 80 and 132 are kept as they are. Any other stored width becomes 40, and
                    // both page menus are set so that exactly one width is checked.
                    switch (nPageWidth)
                    {
                        case 80:
                            miView_PageMenu_40.Checked = false;
                            miView_PageMenu_80.Checked = true;
                            miView_PageMenu_132.Checked = false;
                            PageMenu_40.Checked = false;
                            PageMenu_80.Checked = true;
                            PageMenu_132.Checked = false;
                            break;
                        case 132:
                            miView_PageMenu_40.Checked = false;
                            miView_PageMenu_80.Checked = false;
                            miView_PageMenu_132.Checked = true;
                            PageMenu_40.Checked = false;
                            PageMenu_80.Checked = false;
                            PageMenu_132.Checked = true;
                            break;
                        default:
                            nPageWidth = 40;
                            miView_PageMenu_40.Checked = true;
                            miView_PageMenu_80.Checked = false;
                            miView_PageMenu_132.Checked = false;
                            PageMenu_40.Checked = true;
                            PageMenu_80.Checked = false;
                            PageMenu_132.Checked = false;
                            break;
                    }
                    TemplateLayout.PageWidth = nPageWidth;
                    // Wrap drives two menu items, so On and Off are always set to opposite checked
                    // states.
                    m_bWrap = System.Convert.ToBoolean(m_DefSettingsTable.Rows[0]["Wrap"]);
                    miView_Wrap_On.Checked = m_bWrap;
                    miView_Wrap_Off.Checked = !(m_bWrap);
                    TemplateLayout.WrapRecords = m_bWrap;
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Moves SharedData to the front of the last-used list, keeping at most 10 entries, and
        /// rewrites the LASTUSED tree nodes (numbered from 1) to match. For example, rows [A,B,C]
        /// with D added become [D,A,B,C]. Rows [A,B,C] with B added become [B,A,C]. A full list of
        /// 10 with a new value drops its last entry.
        /// </summary>
        private void AddSharedData_to_tree(string SharedData)
        {
            try
            {
                int nIndex = -1;
                bool bExist = SharedData_Exist_in_LU(SharedData, ref nIndex);

                // A new value only gets a new row and tree node while there are fewer than 10. At
                // first the row holds the value itself, but the shift below overwrites it.
                if ((!bExist) && m_LastusedTable.Rows.Count < 10)
                {
                    string IconName = String.Format(m_szIconsDir + "Lastuse{0}.ico", m_LastusedTable.Rows.Count + 1);
                    TemplateTree.AddChildNode(TreeHead.LASTUSED, SharedData, IconName,
                        new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_LAST_USED, m_LastusedTable.Rows.Count + 1), "", false, false);
                    System.Data.DataRow dtrow = m_LastusedTable.NewRow();
                    dtrow["SharedData"] = SharedData;
                    m_LastusedTable.Rows.Add(dtrow);
                }
                // The shift starts at the last row for a new value, or at the value's current row
                // when it already exists. Rows after an existing value keep their places.
                int nlen = m_LastusedTable.Rows.Count - 1;
                
                if (bExist)
                {
                    nlen = nIndex;
                }
                // Each row takes the value of the row before it. The matching node i+1 gets its
                // text and a fresh drop tag, so node numbers stay equal to row position plus one.
                for (int i = nlen; i > 0; i--)
                {
                    m_LastusedTable.Rows[i]["SharedData"] = m_LastusedTable.Rows[i - 1]["SharedData"];
                    TemplateTree.SetChildNodeInfo(TreeHead.LASTUSED, i + 1,
                        m_LastusedTable.Rows[i]["SharedData"].ToString(), "", false, false);
                    TemplateTree.SetChildNodeTag(TreeHead.LASTUSED, i + 1,
                        new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_LAST_USED, i + 1));
                }

                // Row 0 and node 1 always end up holding the value just used.
                m_LastusedTable.Rows[0]["SharedData"] = SharedData;
                TemplateTree.SetChildNodeInfo(TreeHead.LASTUSED, 1,
                        m_LastusedTable.Rows[0]["SharedData"].ToString(), "", false, false);
                TemplateTree.SetChildNodeTag(TreeHead.LASTUSED, 1,
                    new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_LAST_USED, 1));               
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Moves szPath to the front of the recent-file list, keeping at most 5 entries, the same
        /// way AddSharedData_to_tree keeps its list, and then rebuilds the menu items.
        /// </summary>
        private void AddRecentFileList(string szPath)
        {
            try
            {
                int nIndex = -1;
                bool bExist = File_Exist_in_MRU(szPath, ref nIndex);

                if ((!bExist) && m_RecentLisTable.Rows.Count < 5)
                {                   
                    System.Data.DataRow dtrow = m_RecentLisTable.NewRow();
                    // The new row starts empty; the shift below fills it from the row before it,
                    // and row 0 then receives szPath.
                    dtrow["RecentList"] = "";
                    m_RecentLisTable.Rows.Add(dtrow);
                }
                int nlen = m_RecentLisTable.Rows.Count - 1;

                if (bExist)
                {
                    nlen = nIndex;
                }
                for (int i = nlen; i > 0; i--)
                {
                    m_RecentLisTable.Rows[i]["RecentList"] = m_RecentLisTable.Rows[i - 1]["RecentList"];               
                }

                // Refresh_Recent_List must run after the table changes, because the menu items are
                // only rebuilt from the table there.
                m_RecentLisTable.Rows[0]["RecentList"] = szPath;
                Refresh_Recent_List();
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Rebuilds the five recent-file menu items from the MRU table. Each item is hidden first
        /// and then shown only for rows that exist, so a shorter list leaves the extra items
        /// hidden.
        /// </summary>
        private void Refresh_Recent_List()
        {
            string szPath = "";
            string szFileName = "";
            miRecent_List1.Visible = false;
            miRecent_List2.Visible = false;
            miRecent_List3.Visible = false;
            miRecent_List4.Visible = false;
            miRecent_List5.Visible = false;

            for (int i = 0; i < m_RecentLisTable.Rows.Count; i++)
            {
                // Root plus file name equals the full path only for a file sitting directly in the
                // root. For example, "C:\a.tpl" is shown as is, while "C:\Docs\Work\a.tpl" is
                // shown as "C:\..\a.tpl".
                szFileName = Path.GetPathRoot(m_RecentLisTable.Rows[i]["RecentList"].ToString()) + Path.GetFileName(m_RecentLisTable.Rows[i]["RecentList"].ToString());
                szPath = Path.GetPathRoot(m_RecentLisTable.Rows[i]["RecentList"].ToString());
                if (szFileName != m_RecentLisTable.Rows[i]["RecentList"].ToString())
                {
                    szPath = szPath + @"..\";
                }
                szPath = szPath + Path.GetFileName(m_RecentLisTable.Rows[i]["RecentList"].ToString());

                // Only rows 0 to 4 map to menu items; mimenuItem3 is shown only when there is at
                // least one entry.
                switch (i)
                {
                    case 0:
                        // The leading "&" in the text makes the digit the item's keyboard
                        // mnemonic, so the first item reads "1 C:\..\a.tpl" with 1 underlined.
                        miRecent_List1.Text = string.Format("&{0} {1}", i + 1, szPath);
                        miRecent_List1.Visible = true;
                        mimenuItem3.Visible = true;
                        break;
                    case 1:
                        miRecent_List2.Text = string.Format("&{0} {1}", i + 1, szPath);
                        miRecent_List2.Visible = true;
                        break;
                    case 2:
                        miRecent_List3.Text = string.Format("&{0} {1}", i + 1, szPath);
                        miRecent_List3.Visible = true;
                        break;
                    case 3:
                        miRecent_List4.Text = string.Format("&{0} {1}", i + 1, szPath);
                        miRecent_List4.Visible = true;
                        break;
                    case 4:
                        miRecent_List5.Text = string.Format("&{0} {1}", i + 1, szPath);
                        miRecent_List5.Visible = true;
                        break;
                }

               
            }
        }

        /// <summary>
        /// Returns true and sets Index to the first row whose SharedData matches; when nothing
        /// matches, Index keeps the value the caller passed in.
        /// </summary>
        private bool SharedData_Exist_in_LU(string SharedData, ref int Index)
        {
            for (int i = 0; i < m_LastusedTable.Rows.Count; i++)
            {
                // string.CompareTo(object) compares with the current culture, so a match is
                // decided by that culture's ordering equality and not by ordinal character codes.
                if (SharedData.CompareTo(m_LastusedTable.Rows[i]["SharedData"]) == 0)
                {
                    Index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search as SharedData_Exist_in_LU over the MRU table; the row value is converted
        /// with ToString before the culture-sensitive comparison.
        /// </summary>
        private bool File_Exist_in_MRU(string szPath, ref int Index)
        {
            for (int i = 0; i < m_RecentLisTable.Rows.Count; i++)
            {
                if (szPath.CompareTo(m_RecentLisTable.Rows[i]["RecentList"].ToString()) == 0)
                {
                    Index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shortens a path for display to about 40 characters. For example,
        /// "C:\Projects\Templates\Receipts\Store\header.tpl" (47 characters) keeps only its last
        /// folder and becomes "C:\...\Store\header.tpl".
        /// </summary>
        private string GetShortName(string szPath)
        {
            if (szPath.Length < 40)
            {
                return szPath;
            }

            string szTemp = Path.GetPathRoot(szPath);
            string szFileName = Path.GetFileName(szPath);
            int nTempLen = szTemp.Length + szFileName.Length;
            // When even the root plus the file name is longer than 40, only the file name is
            // returned.
            if (nTempLen > 40)
            {
                return szFileName;
            }

            string szDirName = Path.GetDirectoryName(szPath);            
            string szPathRoot = szTemp;
            int Index = -1;
            // The directory is cut to its last folder only when it and the file name together
            // exceed 40. In the example, "C:\Projects\Templates\Receipts\Store" (36) plus
            // "header.tpl" (10) gives 46, so it becomes "Store".
            if ((szDirName.Length + szFileName.Length) > 40)
            {
                Index = szDirName.LastIndexOf('\\');
                if (Index > 0)
                {
                    szDirName = szDirName.Substring(Index + 1);
                }
            }
            // If the last folder is still too long, the folder is left out entirely and only root,
            // "...\" and the file name remain.
            if ((szDirName.Length + szFileName.Length) > 40)
            {
                return szPathRoot = szPathRoot + "...\\" + szFileName;
            }
            return szPathRoot = szPathRoot + "...\\" + szDirName + "\\" + szFileName;
        }

        /// <summary>
        /// Checks one edited field value against the type of the active record in m_dtDataTable. It
        /// shows an error box and returns false on the first rule broken; values that pass, or
        /// fields with no rule, return true.
        /// </summary>
        public bool Validate_Inputdata(FIELD_TYPE FieldType, string szValidationData)
        {
            int nRecordsCount = m_dtDataTable.Rows.Count;
            // Without an active record inside the table's range there is nothing to check against,
            // so the edit is refused without a message.
            if (m_nActiveIndex < 0 || m_nActiveIndex >= nRecordsCount)
            {
                return false;
            }

            RECORD_TYPE nRecordType = RECORD_TYPE.RECORD_TYPE_NONE;
            int MtI = -1;
            int nTemplateNo = 0;
            string szVarable = "";
            string szDefaultVal = "";
            string szJustification = "";
            string szType = "";
            int nLength = 0;
            try
            {
                // The record's Type column holds the RECORD_TYPE as a number, so it is converted
                // to int before the cast.
                nRecordType = (RECORD_TYPE)System.Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex]["Type"]);
                nTemplateNo = 0;
                switch (FieldType)
                {
                    case FIELD_TYPE.FIELD_TYPE_RECORD_LEN:
                        // An empty record length is accepted. A non-empty one must parse as a
                        // decimal number greater than zero.
                        if ((szValidationData.Length > 0) && System.Convert.ToInt32(szValidationData, 10) <= 0)
                        {
                            System.Windows.Forms.MessageBox.Show(GetMessage(MSG_LEN_SHOULD_BE_GREATER), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return false;
                        }
                        break;
                    // Only the repeat record types are checked. An empty or non-numeric value
                    // makes Convert.ToInt32 throw, and the catch below returns false without a
                    // message.
                    case FIELD_TYPE.FIELD_TYPE_REPEAT:
                        if ((nRecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING) || (nRecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING) ||
                            (nRecordType == RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR) || (nRecordType == RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN))
                        {
                            if (System.Convert.ToInt32(szValidationData, 10) <= 0)
                            {
                                System.Windows.Forms.MessageBox.Show(GetMessage(MSG_REPEAT_SHOULD_BE_GREATER_THAN_ZERO), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                return false;
                            }
                        }
                        break;
                    case FIELD_TYPE.FIELD_TYPE_TEXT:
                        switch (nRecordType)
                        {
                            case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
                            case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
                            case RECORD_TYPE.RECORD_TYPE_LINE:
                            case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
                                // Character records must be non-empty. CheckValidChar then decides
                                // whether the text is one literal character, a hex code or a
                                // decimal code.
                                if (szValidationData.Length <= 0)
                                {
                                     System.Windows.Forms.MessageBox.Show(GetMessage(MSG_CHAR_CANNOT_BE_EMPTY), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                return CheckValidChar(szValidationData);
                            case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
                            case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
                            case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
                                if (szValidationData.Length <= 0)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_STRING_CANNOT_BE_EMPTY), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                // Literal strings may not contain "~".
                                MtI = szValidationData.IndexOf("~", 0);
                                if (MtI != -1)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_STRING_CANNOT_HAVE_TILDE_CARROT), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                break;
                            case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
                            case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
                            case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
                            case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
                                if (szValidationData.Length <= 0)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_SHARED_DATA_CANNOT_BE_EMPTY), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                // Shared data needs at least 6 characters because characters 4 and
                                // 5 are read as a two-digit template number. For example, "pt0103"
                                // gives template 3.
                                if (szValidationData.Length < 6)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_SHARED_DATA), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                // If those two characters are not digits, Convert.ToInt32 throws
                                // and the catch returns false before GetSharedData_Details is
                                // tried.
                                nTemplateNo = System.Convert.ToInt32(szValidationData.Substring(4, 2));
                                // A "pt01" prefix with a template number from 1 to m_nMaxTemplates
                                // is taken as a nested template reference and accepted only if
                                // CheckValidNesting allows it. Any other value must be a variable
                                // known to GetSharedData_Details.
                                if ((string.Compare(szValidationData, 0, "pt01", 0, 4) == 0) && nTemplateNo > 0 && nTemplateNo <= m_nMaxTemplates)
                                {
                                    if (CheckValidNesting(nTemplateNo))
                                    {
                                        return true;
                                    }
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_NESTING), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }

                                if (!GetSharedData_Details(szValidationData, out szVarable, out szDefaultVal, out szJustification, out szType, out nLength))
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_SHARED_DATA), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                break;
                            case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
                                if (szValidationData.Length <= 0)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_NEWLINE_CANNOT_BE_EMPTY), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                // The new-line value is a repeat count and must be a decimal
                                // number above zero.
                                if (System.Convert.ToInt32(szValidationData, 10) <= 0)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_NEWLINE_REPEAT_SHOULD_GREATER), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                break;
                            case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
                            case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
                                // Length 5 or less is refused here, which gives the same
                                // 6-character minimum as the shared-data case before the two-digit
                                // template number is read.
                                if (szValidationData.Length <= 5)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_SHARED_DATA), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                nTemplateNo = System.Convert.ToInt32(szValidationData.Substring(4, 2));
                                if (string.Compare(szValidationData, 0, "pt01", 0, 4) == 0 && nTemplateNo > 0 && nTemplateNo <= m_nMaxTemplates)
                                {
                                    if (CheckValidNesting(nTemplateNo))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_NESTING), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                        return false;
                                    }
                                }
                                if (!GetSharedData_Details(szValidationData, out szVarable, out szDefaultVal, out szJustification, out szType, out nLength))
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_SHARED_DATA), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false;
                                }
                                break;
                         }
                        break;
                    case FIELD_TYPE.FIELD_TYPE_REMOTE_EXCAL:
                        if (nRecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA || nRecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA ||
                            nRecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT || nRecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT ||
                            nRecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE || nRecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE)
                        {
                            if (szValidationData.Length > 0)
                            {
                                // For shared-data, format and template records, a non-empty value
                                // must be a decimal number from 0 to 20 inclusive.
                                if (System.Convert.ToInt32(szValidationData, 10) < 0 || System.Convert.ToInt32(szValidationData, 10) > 20)
                                {
                                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_REMOTE_EXCAL_SHOULDBE_LESS_20), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    return false; ;
                                }
                            }
                        }
                        break;
                    case FIELD_TYPE.FIELD_TYPE_ALIGNMENT:
                        break;
                    case FIELD_TYPE.FIELD_TYPE_NONE:
                        break;
                    default:break;
                }
            }
            catch
            {
                // Any conversion exception in the checks above, such as a non-numeric count, makes
                // the field invalid.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts a single character as itself, "x" or "X" followed by hex digits as a hex code,
        /// or otherwise a decimal code from 1 to 65535. For example, "A", "x41" and "65" all pass,
        /// while "0" as two or more digits, "70000" and "x4G" are refused with a message.
        /// </summary>
        private bool CheckValidChar(string szValidationData)
        {
            int nLength = szValidationData.Length;
            if (nLength <= 0)
            {
                System.Windows.Forms.MessageBox.Show(GetMessage(MSG_CHAR_CANNOT_BE_EMPTY), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            // A length of one covers any single character, including a lone "x" or a digit.
            if (nLength == 1) // Ascii Char
            {
                return true;
            }
            // Uri.IsHexDigit accepts 0-9, a-f and A-F for every character after the prefix.
            if (szValidationData[0] == 'x' || szValidationData[0] == 'X') // hex
            {
                for (int i = 1; i < nLength; i++)
                {
                    if (!Uri.IsHexDigit(szValidationData[i]))
                    {
                        System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_INPUT_HEX_CHAR), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return false;
                    }
                }
            }
            else
            {
                try
                {
                    for (int i = 0; i < nLength; i++)
                    {
                        if (!char.IsNumber(szValidationData[i]))
                        {
                            System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_INPUT_NUMBER), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return false;
                        }
                    }
                    // The digit check above runs first, so this parse is given digits only, and
                    // the value must fall in the 1 to 65535 range.
                    if (System.Convert.ToInt32(szValidationData, 10) == 0 || System.Convert.ToInt32(szValidationData, 10) > 65535)
                    {
                        System.Windows.Forms.MessageBox.Show(GetMessage(MSG_INVALID_INPUT_NUMBER), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Looks up szSharedData through m_clProduct and returns the variable's name, default
        /// value, justification, type and length. IsVariableValid must pass before GetVariableInfo
        /// is asked, and the result of GetVariableInfo becomes the return value.
        /// </summary>
        public bool GetSharedData_Details(string szSharedData, out string sVar, out string sDefVal, out string sJust, out string sType, out int iLen)
        {
            // All out values are set to empty or zero first, so callers see those values whenever
            // the method returns false, including on null or empty input.
            sVar = "";
            sDefVal = "";
            sJust = "";
            sType = "";
            iLen = 0;
            string szchlabel = "";
            int nchlen = 0;
            string szAlarm = "";
            string szrecordstatus = "";
            if ((szSharedData == null) || (szSharedData.Length == 0))
            {
                return false;
            }

            try
            {
                bool bFound = m_clProduct.IsVariableValid(szSharedData);

                if (bFound == true)
                {
                    bool bLeadingZeroPresent;
                    // GetVariableInfo also returns a label, its length, a leading-zero flag, an
                    // alarm and a record status, which are not passed on to the caller.
                    bFound = m_clProduct.GetVariableInfo(szSharedData, out sVar, out sDefVal, out sJust, out sType, out iLen,
                                                          out szchlabel, out nchlen, out bLeadingZeroPresent, out szAlarm, out szrecordstatus);

                }

                return bFound;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sums the TemplateToken lengths of every record into m_nUsage and shows it against the
        /// limit of 1000. Check_With_Template relies on m_nUsage being current.
        /// </summary>
        private void Update_TemplateUsage()
        {
            int RecordsCount = m_dtDataTable.Rows.Count;

            m_nUsage = 0;
            string TempStr = "";
            for (int i = 0; i < RecordsCount; i++)
            {
                TempStr = (string)m_dtDataTable.Rows[i]["TemplateToken"];
                m_nUsage += TempStr.Length;
            }
            // The label reads, for example, "Usage: 640/1000" when the tokens add up to 640
            // characters.
            TemplateUsage.Text = String.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);
        }

        /// <summary>
        /// Works out whether changing the active record to the given values keeps the template
        /// within 1000 token characters. The new token is built with m_CodeEmitter and measured
        /// against the record's current token; the table itself is not changed here.
        /// </summary>
        public bool Check_With_Template(string sData,
            int DataLength, int RecordLength, JUSTIFICATION_TYPE Justification,
                RECORD_TYPE RecordType, int shareprefix, bool bEndofLine, int SplCharValue, bool bLeadZero)
        {
            try
            {
                string OldtokenString = (string)m_dtDataTable.Rows[m_nActiveIndex]["TemplateToken"];
                int OldtokenStrLen = OldtokenString.Length;

                string szTerminatedData = "";
                if (RecordType == RECORD_TYPE.RECORD_TYPE_LITERAL_STRING)
                {
                    // Only literal strings are padded and justified to RecordLength first; other
                    // types pass an empty terminated string to the emitter.
                    szTerminatedData = GetJustifiedString(Justification, sData, RecordLength, bLeadZero);
                }

                OldtokenString = m_CodeEmitter.GetTokenString(sData, DataLength,
                                    RecordLength, Justification, RecordType, shareprefix, szTerminatedData, bEndofLine, SplCharValue, bLeadZero);

                int newTokenStrLen = OldtokenString.Length; 
                int nTokenDifference = m_nUsage;
                                 
                // The projected usage swaps the old token length for the new one. For example,
                // with m_nUsage 980, an old token of 20 and a new one of 45, the total is 1005 and
                // the change is refused.
                nTokenDifference += (newTokenStrLen - OldtokenStrLen);

                if (nTokenDifference > 1000)
                {
                    System.Windows.Forms.MessageBox.Show(GetMessage(MSG_TEMPLATE_SIZE_EXCEEDS_MAX_SIZE), GetMessage(MSG_CAPTION), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return false;
                }
                return true;

            }
            catch
            {
                // Any failure, such as a null TemplateToken or an out-of-range m_nActiveIndex,
                // refuses the change.
                return false;
            }
        }

        /// <summary>
        /// Adds a clipboard item named through GetMyDataItemName to m_ClipboardDataTable, keeping
        /// at most 10 items, and redraws the MULTISELECT nodes. It returns the number under which
        /// the caller's records belong and hands the chosen name back through MyDataName.
        /// </summary>
        private int AddMYDATA_to_tree(ref string MyDataName, string szTooltip)
        {
            // While there is room, the returned number is the new row's ID, one more than the
            // current row count; for a full list it is set to 10 below.
            int MyDataNumber = m_ClipboardDataTable.Rows.Count + 1;

            try
            {
                // The display number wraps back to 1 past 10, and GetMyDataItemName may change it
                // through ref before it is stored as ShuffleIndex.
                int MyDataNumber19 = m_ClipboardDataTable.Rows.Count + 1;

                if (MyDataNumber19 > 10)
                {
                    MyDataNumber19 = 1;
                }
                MyDataName = GetMyDataItemName(ref MyDataNumber19);

                // With fewer than 10 items, the new item is appended as a new row with its own
                // tree node.
                if (m_ClipboardDataTable.Rows.Count < 10)
                {
                    string IconName = m_szIconsDir + "MultiSelect.ico";
                    System.Data.DataRow dtrow = m_ClipboardDataTable.NewRow();
                    dtrow["ID"] = MyDataNumber.ToString();
                    dtrow["Name"] = MyDataName;
                    dtrow["TipText"] = szTooltip;
                    dtrow["ShuffleIndex"] = MyDataNumber19;
                    m_ClipboardDataTable.Rows.Add(dtrow);
                    TemplateTree.AddChildNode(TreeHead.MULTISELECT, MyDataName, IconName,
                        new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_CLIPBOARD, MyDataNumber19), szTooltip, true, true);
                }
                else
                {
                    // With 10 items the oldest, row 0, is dropped: its child Records rows are
                    // deleted, and its ShuffleIndex is reused for the new item's name.
                    System.Data.DataRow dr = m_ClipboardDataTable.Rows[0];
                    System.Data.DataRow drnewParent;
                    System.Data.DataRow[] DRcols = dr.GetChildRows(m_ClipboardTableRel);
                    foreach (System.Data.DataRow dr1 in DRcols)//Remove the child
                    {
                        dr1.Delete();
                    }

                    MyDataNumber19 = System.Convert.ToInt32(dr["ShuffleIndex"]);
                    MyDataName = GetMyDataItemName(ref MyDataNumber19);

                    {
                        // Each later item moves up one row. Its Records rows are re-pointed to the
                        // lower row's ID, and its name, tip and ShuffleIndex are copied down, so
                        // the IDs stay fixed to row positions and only the contents move.
                        for (int i = 0; i < 9; i++)
                        {
                            dr = m_ClipboardDataTable.Rows[i];
                            drnewParent = m_ClipboardDataTable.Rows[i + 1];
                            DRcols = drnewParent.GetChildRows(m_ClipboardTableRel);
                            foreach (System.Data.DataRow dr1 in DRcols)
                            {
                                dr1["TableID"] = dr["ID"];
                            }
                            // AcceptChanges here commits the deletions and the new TableID values,
                            // so deleted rows leave the Records table before the next shift.
                            m_ClipboardRecordsTable.AcceptChanges();

                            dr["Name"] = drnewParent["Name"];
                            dr["TipText"] = drnewParent["TipText"];
                            dr["ShuffleIndex"] = drnewParent["ShuffleIndex"];
                            m_ClipboardDataTable.AcceptChanges();

                            TemplateTree.SetChildNodeInfo(TreeHead.MULTISELECT, i, (string)dr["Name"],
                                (string)dr["TipText"], true, true);
                            TemplateTree.SetChildNodeTag(TreeHead.MULTISELECT, i, new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_CLIPBOARD,
                                System.Convert.ToInt32(dr["ShuffleIndex"])));
                        }
                        // After the shift, row 9 has no child records left and takes the new item;
                        // 10 is returned as its number.
                        dr = m_ClipboardDataTable.Rows[9];
                        dr["Name"] = MyDataName;
                        dr["TipText"] = szTooltip;
                        dr["ShuffleIndex"] = MyDataNumber19;
                        m_ClipboardDataTable.AcceptChanges();
                        MyDataNumber = 10;

                    }
                }
                // The nodes are rewritten in reverse, so node 0 shows the newest, last row. For
                // example, with 3 rows, node 0 shows row 2 and node 2 shows row 0, each tagged
                // with its node number.
                int nIlen = (m_ClipboardDataTable.Rows.Count - 1);

                {
                    for (int i = nIlen; i >= 0; i--)
                    {
                        TemplateTree.SetChildNodeInfo(TreeHead.MULTISELECT, (nIlen - i), (string)m_ClipboardDataTable.Rows[i]["Name"],
                            (string)m_ClipboardDataTable.Rows[i]["TipText"], true, true);
                        TemplateTree.SetChildNodeTag(TreeHead.MULTISELECT, (nIlen - i), new ToolboxDropDetail(RECORD_TYPE.RECORD_TYPE_CLIPBOARD,
                            nIlen - i));
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
            return MyDataNumber;
        }

     }
}
