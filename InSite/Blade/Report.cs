/*
 * Turns a tree of report definitions into one paged print job drawn with the standard WinForms
 * printing classes. The tree comes from a decrypted file, and each node is passed to the host
 * through AddChildNode. The node IDs are kept in depth-first order in m_nNodesArray, and printing
 * walks that array. Everything else the reports need comes through the public delegate fields. On
 * the first PrintPage call of a job, every page is laid out once with drawing turned off to count
 * the pages, the cursors are reset, and then each later call draws the header, the footer and one
 * page of the current report, resuming from the stored cursor fields. The expected call order is
 * Initialize, LoadBladeTree, UpdateCheckStates (which adds the Printed column that printing
 * needs), then ShowPreview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;
using System.IO;

namespace Blade
{
    public partial class Report
    {
        #region Deletegate Functions

        /// <summary>
        /// Called once for each tree node as it is loaded: the parent ID (0 for a top-level node),
        /// the node's ID, its display text resolved through GetMessage from the Name column, and
        /// its saved Checked value.
        /// </summary>
        public delegate void AddChild(int ParentNode, int NodeID, string NodeName, bool bChecked);

        /// <summary>
        /// Asked once per tree row by UpdateCheckStates, so the host's current check state replaces
        /// the value stored in the file.
        /// </summary>
        public delegate bool GetCheckState(int NodeID);

        /// <summary>
        /// Maps a numeric message ID to display text; node names, report titles, column labels,
        /// setup header labels and parameter names all go through it.
        /// </summary>
        public delegate string GetMessageString(int MsgID);

        /// <summary>
        /// Supplies the rows of a table report, given the tree row's TableID (-1 when that column
        /// is empty) and the product path joined with the row's XmlPath.
        /// </summary>
        public delegate DataTable GetTareDataTable(int TableID, string szFileName);

        public delegate string GetPrintReportTreePath();

        public delegate string GetProductxmlPath();

        /// <summary>
        /// The number of tab pages in the setup tree report; the setup routines treat any tab index
        /// at or above it as finished.
        /// </summary>
        public delegate int GetTabPageCount();

        /// <summary>
        /// Returns the branch rows of one tab page; each row is passed to GetParamValuePair for its
        /// parameters and read for PrintName and NodeRepeatation.
        /// </summary>
        public delegate DataRow[] GetTabFields(int nTab);

        /// <summary>
        /// Returns the parameter rows of one branch, read through the VariableName and Value
        /// columns; a null or empty table makes the branch be skipped.
        /// </summary>
        public delegate DataTable GetParameterValuePair(DataRow dRowInfo);

        public delegate string GetTabPageName(int nTabPage);

        public delegate string GetProductName();

        public delegate string GetPacName();

        public delegate string GetVersionNumber();

        public delegate string GetNotes();

        /// <summary>
        /// Returns the templates table, whose TemplateData column is printed by DrawTemplate.
        /// </summary>
        public delegate DataTable GetTemplateData();

        #endregion Deletegate Functions

        #region Delegate Function Declaration

        /// <summary>
        /// The host fills these fields before LoadBladeTree and ShowPreview; many methods return
        /// false or skip their work when the delegate they need is still null.
        /// </summary>
        public AddChild AddChildNode = null;
        public GetMessageString GetMessage = null;
        public GetCheckState GetNodeState = null;
        public GetTareDataTable GetTareTable = null;
        public GetPrintReportTreePath GetReportTreePath = null;
        public GetProductxmlPath GetProductPath = null;
        public GetTabPageCount GetSetupPageCount = null;
        public GetTabFields GetTabPageFields = null;
        public GetParameterValuePair GetParamValuePair = null;
        public GetTabPageName GetPageName = null;
        public GetProductName GetProductString = null;
        public GetPacName GetPacString = null;
        public GetVersionNumber GetVersionString = null;
        public GetNotes GetNotesInfo = null;
        public GetTemplateData GetTemplates = null;

        #endregion Delegate Function Declaration

        #region Class Variable Declaration

        #region Report Class Enumerations

        /// <summary>
        /// DrawPageContents and CalcPageContents cast the tree row's ID column to this enum to pick
        /// a renderer. PRINT_SETUP_TREE, PRINT_TEMPLATES and the table-style IDs each have their
        /// own path; any other value, including the ones not listed in those cases, prints only a
        /// title through DrawDefaultPage.
        /// </summary>
        enum PRINT_REPORT_TYPE
        {
            PRINT_ALL_SETUP_AND_TABLES = 1000,
            PRINT_SETUP_TREE = 1001,
            PRINT_DISCRETE_INPUT = 1002,
            PRINT_TEMPLATES = 1003,
            PRINT_CONNECTIONS = 1004,
            PRINT_FTP = 1005,
            PRINT_EMAIL_RECIPIENTS = 1006,
            PRINT_TARE_TABLE = 1007,
            PRINT_MESSAGE_TABLE = 1008,
            PRINT_TARGET_TABLE = 1009,
            PRINT_STRINGS = 1010,
            PRINT_CHANGE_LOG = 1011,
            PRINT_MAINTENANCE_LOG = 1012,
            PRINT_ERROR_LOG = 1013,
            PRINT_TASK_EXPERT = 1014,
            PRINT_USERS = 1015,
            PRINT_DISCRETE_OUTPUT = 1016,
            PRINT_ALIBI_TABLE = 1017,

        }

        #endregion Report Class Enumerations

        #region General Properties

        /// <summary>
        /// m_dsTreeDataSet holds the decrypted tree file, m_dtTreeTable is its ReportNode table and
        /// m_dtSDValueTable its SDValuePair table, which may be null.
        /// </summary>
        DataSet m_dsTreeDataSet;
        DataTable m_dtTreeTable;
        DataTable m_dtSDValueTable;
        PrintDocument m_PrintDocument;
        string m_szPrinterName;
        PrintPreviewDialog m_Preview;
        /// <summary>
        /// The tree row of the report now being paged. It is replaced only when
        /// m_bReportPrintComplete is true, so a report that spans pages keeps its row.
        /// </summary>
        DataRow m_dtCurReportRow = null;
        /// <summary>
        /// m_nPageNumber is the absolute page number that each renderer advances after laying out a
        /// page. m_nReportStartPageNo is the absolute page where the current report began. The
        /// renderers get the page within their own report as m_nPageNumber - m_nReportStartPageNo +
        /// 1.
        /// </summary>
        int m_nPageNumber = 1;
        /// <summary>
        /// Zero means the pages of this job have not been counted yet, and PrintPage runs the
        /// counting pass when it sees zero.
        /// </summary>
        int m_nTotalPages = 0;
        int m_nReportStartPageNo = 1;
        /// <summary>
        /// m_nReportNumber is the index in m_nNodesArray where the search for the next report
        /// starts. m_bReportPrintComplete false means the current report carries on to the next
        /// page.
        /// </summary>
        int m_nReportNumber = 1;
        bool m_bReportPrintComplete = true;
        bool m_bIncludeSDVars = false;
        bool m_bPrintToFile = false;
        bool m_bManualDuplex = false;

        #endregion General Properties

        #region Table Report Properties

        Font m_HeaderFont;
        Font m_FooterFont;
        Font m_ContentsFont;
        Font m_TitleFont;
        Font m_TableHeaderFont;
        /// <summary>
        /// The next data row of the current table report. It returns to 0 when a table ends, and
        /// the page-available checks also read it.
        /// </summary>
        int m_nRowIndex;

        #endregion Table Report Properties

        #region SetupTree Report Properties

        Font m_SetupHeaderFont;
        Font m_SetupTableHeaderFont;
        Font m_SetupDataFont;

        #endregion SetupTree Report Properties

        #region Template Report Properties

        Font m_szTemplateFont;
        Font m_szTemplateHeaderFont;

        #endregion Template Report Properties

        #region Table Report Variables

        DataSet m_dsSearchDataSet;
        DataTable m_dtColumnsTable;

        /// <summary>
        /// The part of a data row that was cut off at the bottom of a page. DrawTable prints it
        /// first on the next page, before resuming at m_nRowIndex.
        /// </summary>
        DataRow m_drSplitRow = null;
        /// <summary>
        /// A two-cell label/value buffer, sized from SetupHeaderWidth in Initialize and filled by
        /// DrawSetupHeader.
        /// </summary>
        string[] m_szRowData;
        /// <summary>
        /// Node IDs in the order LoadTreeNode visited them, so reports print in tree order. The
        /// array is sized to the row count, and slots for rows never visited stay 0.
        /// </summary>
        int[] m_nNodesArray;
        #endregion Table Report Variables

        #region Setup Tree Report Variables

        /// <summary>
        /// SetupHeader holds the message IDs of the four setup header labels, paired by index with
        /// m_szSetupTitle (product, pac, version, notes). SetupHeaderWidth gives the label and
        /// value columns as percentages of the width.
        /// </summary>
        int[] SetupHeader = { 146, 61, 40015, 148 };
        int[] SetupHeaderWidth = { 20, 80 };
        /// <summary>
        /// Column message IDs and percentage widths for the setup table: six columns when SD
        /// variables are included, four otherwise. The widths add up to 100 in both
        /// (20+17+30+13+10+10 and 20+20+30+30).
        /// </summary>
        int[] SDSetupTableHeader = { 40009, 40010, 40011, 40012, 40013, 40014 };
        int[] SDSetupTableWidth = { 20, 17, 30, 13, 10, 10 };
        int[] SetupTableHeader = { 40009, 40010, 40011, 40012 };
        int[] SetupTableWidth = { 20, 20, 30, 30 };
        /// <summary>
        /// These fields let the setup tree report resume on the next page. They hold the tab page,
        /// the branch index in m_drBranchInfo, and the next parameter row. A parameter value of -1
        /// means no branch has parameter rows left to print.
        /// </summary>
        int m_nTabPageNum = 0;
        DataRow[] m_drBranchInfo = null;
        int m_nBranchNumber = 0;
        int m_nParamNumber = -1;
        /// <summary>
        /// m_bDrawHeaderComplete records that all setup header rows are drawn. m_nHeader is the
        /// header row that did not fit, so the header can continue on the next page.
        /// </summary>
        bool m_bDrawHeaderComplete = false;
        string[] m_szSetupTitle = null;
        int m_nHeader = 0;

        #endregion Setup Tree Report Variables

        #region Template Report Variables

        /// <summary>
        /// m_szTemplate holds the template text not yet printed. When it is empty, the template at
        /// m_nTemplateIndex has not started, or the previous one is finished.
        /// </summary>
        DataTable m_dtTemplates;
        string m_szTemplate = "";
        int m_nTemplateIndex = 0;

        #endregion Template Report Variables

        #region Header Footer

        /// <summary>
        /// The active header and footer format IDs and heights, read from the ActiveFormat row. An
        /// index of 0 turns that band off. The heights are multiplied by DpiY, so they are taken as
        /// inches.
        /// </summary>
        int m_nActiveHeaderIndex = 0;
        int m_nActiveFooterIndex = 0;
        decimal m_dHeaderHeight = 0;
        decimal m_dFooterHeight = 0;

        DataSet m_dsHeaderFooter;
        DataTable m_dtHeader;
        DataTable m_dtFooter;
        string m_szHeaderFooterXMLPath;
        /// <summary>
        /// Message IDs used with GetMessage: the nothing-to-print text, the caption of that message
        /// box, and the label that starts each template heading.
        /// </summary>
        const int MSG_NOT_DATA_TO_PRINT = 40004;
        const int MSG_CONFIG_TOOL = 1;
        const int MSG_TEMPLATE = 1119;

        #endregion Header Footer

        #region SpoolDocument

        /// <summary>
        /// m_nNodeIndex is the next free slot in m_nNodesArray while the tree loads. m_fLineHeight
        /// and m_DrawInfo hold the pieces of a header or footer line that are waiting to be drawn;
        /// DrawLine empties m_DrawInfo.
        /// </summary>
        int m_nNodeIndex = 0;
        float m_fLineHeight = 0;
        ArrayList m_DrawInfo = new ArrayList();

        #endregion SpoolDocument

        #endregion Class Variable Declaration

        #region Initialize Functions

        /// <summary>
        /// Only builds the path to HeaderFooter.xml in the given directory. Initialize must still
        /// run before any printing, because it creates the fonts and the PrintDocument.
        /// </summary>
        public Report(string sWorkingDir)
        {
            m_szHeaderFooterXMLPath = sWorkingDir;
            m_szHeaderFooterXMLPath += "\\HeaderFooter.xml";
        }

        /// <summary>
        /// Creates every font and a new PrintDocument, remembers the default printer's name and
        /// hooks PrintDocument_PrintPage. It returns true in every case.
        /// </summary>
        public bool Initialize()
        {
            m_HeaderFont = new Font("Arial", 12, FontStyle.Bold);
            m_FooterFont = new Font("Arial", 12, FontStyle.Bold);
            m_ContentsFont = new Font("Arial", 12, FontStyle.Regular);
            m_TitleFont = new Font("Arial", 14, FontStyle.Bold);
            m_TableHeaderFont = new Font("Arial", 13, FontStyle.Bold);

            m_SetupHeaderFont = new Font("Arial", 13, FontStyle.Bold);
            m_SetupTableHeaderFont = new Font("Arial", 12, FontStyle.Bold);
            m_SetupDataFont = new Font("Arial", 12, FontStyle.Regular);

            m_szTemplateFont = new Font("Arial", 12, FontStyle.Regular);
            m_szTemplateHeaderFont = new Font("Arial", 12, FontStyle.Bold);

            m_nRowIndex = 0;

            m_nPageNumber = 1;
            m_nTotalPages = 0;

            m_PrintDocument = new PrintDocument();
            m_szPrinterName = m_PrintDocument.PrinterSettings.PrinterName;
            m_PrintDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
            m_szRowData = new string[SetupHeaderWidth.Length];
            return true;
        }

        /// <summary>
        /// Returns false when the tree file cannot be opened or read. Otherwise it returns the
        /// result of building the tree nodes.
        /// </summary>
        public bool LoadBladeTree()
        {
            if (!OpenTreeInfo()) return false;
            return CreateTreeNode();
        }

        /// <summary>
        /// Loads the decrypted tree file into m_dsTreeDataSet and reads the SD include flag. Any
        /// exception is logged to the console and turns into false.
        /// </summary>
        private bool OpenTreeInfo()
        {
            try
            {
                if (GetReportTreePath == null) return false;
                string szTreeFilePath = GetReportTreePath();
                // With no path delegate or an empty path, nothing is loaded and LoadBladeTree
                // reports failure.
                if (szTreeFilePath.Length <= 0) return false;
              
                m_dsTreeDataSet = new DataSet("Blade Reports");
                FileStream FileStream;
                try
                {
                    // The stream is opened only to test access: a missing file or any other open
                    // error shows a message box and returns false. The stream is closed before
                    // DecryptFile reads the path itself.
                    FileStream = new FileStream(szTreeFilePath, FileMode.Open, FileAccess.Read);
                }
                catch (Exception err)
                {
                    if (err is FileNotFoundException)
                    {
                        string szErrorMsg = String.Format("Specified file '{0}' is not available in the specified path. Please verify the path.", szTreeFilePath);
                        MessageBox.Show(szErrorMsg, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(err.Message, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }

                FileStream.Close();
                FormUtils.DecryptFile(m_dsTreeDataSet, szTreeFilePath);
                m_dtTreeTable = m_dsTreeDataSet.Tables["ReportNode"];
                m_dtSDValueTable = m_dsTreeDataSet.Tables["SDValuePair"];

                // A transient marker column. It stops a node from being added twice when it is
                // reached both as a child and by the outer loop in CreateTreeNode.
                // UpdateCheckStates removes it before saving.
                m_dtTreeTable.Columns.Add("Loaded");
                // The Include flag in the first SDValuePair row picks the six-column setup layout.
                if (m_dtSDValueTable != null && m_dtSDValueTable.Rows.Count > 0)
                    IncludeSDVars = Convert.ToBoolean(m_dtSDValueTable.Rows[0]["Include"]);
            }
            catch (Exception oErr)
            {
                Console.WriteLine("Reports::OpenTreeInfo" + oErr.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Visits the rows in table order and starts a depth-first load at each row not yet marked
        /// Loaded. Rows already loaded as descendants are skipped, so every other row becomes a
        /// top-level node with parent 0.
        /// </summary>
        private bool CreateTreeNode()
        {
            try
            {
                m_nNodeIndex = 0;
                m_nNodesArray = new int[m_dtTreeTable.Rows.Count];
                foreach (DataRow oRow in m_dtTreeTable.Rows)
                {
                    if (oRow["Loaded"] == System.DBNull.Value || !Convert.ToBoolean(oRow["Loaded"]))
                        LoadTreeNode(oRow, 0, 0);

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Reports::CreateTReeNode" + ex.Message);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Depth-first load of one node. It records the ID, marks the row Loaded, hands it to
        /// AddChildNode and then loads each ID in the comma-separated ChildNode list with this row
        /// as the parent. An exception is logged and ends the load of this row's remaining
        /// children.
        /// </summary>
        private void LoadTreeNode(DataRow Row, int ParentNode, int NodeID)
        {
            try
            {
                // A null Row comes from GetNodeInfo when a child ID is missing or duplicated, and
                // that child is skipped without notice.
                if (Row == null || AddChildNode == null || GetMessage == null)
                    return;

                if (Row["Loaded"] != DBNull.Value && Convert.ToBoolean(Row["Loaded"]))
                    return;

                // Each row is loaded at most once because of the Loaded check, so the index stays
                // within the array sized to the row count.
                m_nNodesArray[m_nNodeIndex] = Convert.ToInt32(Row["ID"]);
                m_nNodeIndex++;

                Row["Loaded"] = true;
                AddChildNode(ParentNode, Convert.ToInt32(Row["ID"]), GetMessage(Convert.ToInt32(Row["Name"])), Convert.ToBoolean(Row["Checked"]));

                int nIndex = 0;
                string ChildNode = Convert.ToString(Row["ChildNode"]);
                string nChildID = "";
                if (ChildNode.Length > 0)
                {
                    do
                    {
                        // Example with ChildNode "5,7": the first pass finds the comma at 1, takes
                        // "5" and keeps "7". The second pass finds no comma, takes "7", and since
                        // nIndex is -1 the loop ends after loading it.
                        nIndex = ChildNode.IndexOf(",", 0);
                        if (nIndex == -1)
                            nChildID = ChildNode;
                        else
                            nChildID = ChildNode.Substring(0, nIndex);

                        DataRow CRow = GetNodeInfo(Convert.ToInt32(nChildID));
                        ChildNode = ChildNode.Substring(nIndex + 1);

                        // NodeID is passed down unchanged; only the parent ID changes with depth.
                        LoadTreeNode(CRow, Convert.ToInt32(Row["ID"]), NodeID);
                    } while (nIndex != -1);
                }
            }
            catch (Exception oErr)
            {
                Console.WriteLine("Reports::LoadTreeNode" + oErr.Message);
            }
        }

        /// <summary>
        /// Looks up one tree row by ID with DataTable.Select. It returns null when no row matches
        /// or more than one row matches.
        /// </summary>
        private DataRow GetNodeInfo(int ID)
        {
            try
            {
                String szQuery = String.Format("ID = {0}", ID);
                DataRow[] rows = m_dtTreeTable.Select(szQuery);
                if (rows.Length == 1)
                    return rows[0];
            }
            catch (Exception oErr)
            {
                Console.WriteLine("Reports::GetNodeInfo" + oErr.Message);
            }
            return null;
        }

        #endregion Initialize Functions

        #region General Functions

        /// <summary>
        /// Copies the host's check states into the tree, saves the tree back encrypted, then adds
        /// the Printed column with every row set to false. GetNextPrintDataRow and
        /// InitializePrintVars need that column, so this must run before printing.
        /// </summary>
        public void UpdateCheckStates()
        {
            if (GetNodeState == null) return;
            foreach (DataRow oRow in m_dtTreeTable.Rows)
                oRow["Checked"] = GetNodeState(Convert.ToInt32(oRow["ID"]));

            // The Loaded helper column is dropped before saving, so it is not written to the file,
            // and AcceptChanges commits the edits first.
            m_dtTreeTable.Columns.Remove("Loaded");
            m_dtTreeTable.AcceptChanges();
            if (m_dtSDValueTable != null && m_dtSDValueTable.Rows.Count > 0)
            {
                m_dtSDValueTable.Rows[0]["Include"] = IncludeSDVars;
                m_dtSDValueTable.AcceptChanges();
            }
            // The file is written to the same path the tree was read from, through the same
            // GetReportTreePath delegate.
            FormUtils.EncryptFile(m_dsTreeDataSet, GetReportTreePath());
            m_dtTreeTable.Columns.Add("Printed");
            foreach (DataRow oRow in m_dtTreeTable.Rows)
                oRow["Printed"] = false;
        }

        /// <summary>
        /// Reloads the header and footer settings on every call and checks that at least one report
        /// is pending. It then applies the stored printer name, print-to-file and duplex settings
        /// and shows a modal preview. Zeroing m_nTotalPages makes the first PrintPage call recount
        /// the pages.
        /// </summary>
        public void ShowPreview()
        {
            try
            {
                OpenHeaderFooterDataSet(m_szHeaderFooterXMLPath);
                // With no report in progress, this searches from m_nReportNumber for a checked
                // row. When none is found, the user sees the nothing-to-print message and no
                // preview opens.
                if (!CheckNextPageAvailable())
                {
                    MessageBox.Show(GetMessage(MSG_NOT_DATA_TO_PRINT), GetMessage(MSG_CONFIG_TOOL), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                m_PrintDocument.PrinterSettings.PrinterName = m_szPrinterName;
                m_PrintDocument.PrinterSettings.PrintToFile = m_bPrintToFile;
                // Duplex is set only when the printer reports it can duplex and ManualDuplex is
                // on.
                if (m_PrintDocument.PrinterSettings.CanDuplex && m_bManualDuplex)
                    m_PrintDocument.PrinterSettings.Duplex = Duplex.Default;
                m_Preview = new PrintPreviewDialog();
                m_nTotalPages = 0;
                m_Preview.Document = m_PrintDocument;
                m_Preview.ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Reports::ShowPreview " + ex.Message);
            }
        }

        /// <summary>
        /// Edits the page settings of the shared PrintDocument, and later previews use them. The
        /// document is kept only when the dialog returns OK.
        /// </summary>
        public void ShowPageSetup()
        {
            PageSetupDialog dlg = new PageSetupDialog();
            dlg.Document = m_PrintDocument;
            if (DialogResult.OK == dlg.ShowDialog())
                m_PrintDocument = dlg.Document;
        }

        /// <summary>
        /// Runs once per page. On the first call of a job it counts every page by laying out the
        /// whole job with drawing turned off. On each call it then draws the header, the footer and
        /// one page of the current report, and sets HasMorePages.
        /// </summary>
        private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics grfx = e.Graphics;
            RectangleF PageRect;
            RectangleF HeaderRect = new RectangleF(0, 0, 0, 0);
            RectangleF FooterRect = new RectangleF(0, 0, 0, 0);
            // A negative clip X means the graphics origin is already at the page corner, so the
            // margin bounds are used as they are. Otherwise the rectangle is moved back by half of
            // the unprintable width and height. Example: page width 850 and printable width 800
            // shift the left edge 25 units.
            if (grfx.VisibleClipBounds.X < 0)
                PageRect = (RectangleF)e.MarginBounds;
            else
                PageRect = new RectangleF(e.MarginBounds.Left - (e.PageBounds.Width - grfx.VisibleClipBounds.Width) / 2,
                                                e.MarginBounds.Top - (e.PageBounds.Height - grfx.VisibleClipBounds.Height) / 2,
                                                e.MarginBounds.Width, e.MarginBounds.Height);

            // A gap of 2% of the page height goes between the header and the contents, and again
            // between the contents and the footer. Example: a height of 1000 gives 20 on each
            // side.
            float fOffset = PageRect.Height * 2 / 100;
            // Counting pass. The header and footer sizes come from GetHeaderRect and
            // GetFooterRect, the cursors are reset, and every page is laid out to get the total.
            // The cursors are then reset again so real drawing starts at the first report.
            if (m_nTotalPages == 0)
            {
                if (m_nActiveHeaderIndex > 0)
                    HeaderRect = GetHeaderRect(grfx, PageRect);
                if (m_nActiveFooterIndex > 0)
                    FooterRect = GetFooterRect(grfx, PageRect);
                RectangleF ContentsRect = new RectangleF(
                                                            new PointF(PageRect.Left, PageRect.Top + HeaderRect.Height + fOffset),
                                                            new SizeF(PageRect.Width, PageRect.Height - (HeaderRect.Height + FooterRect.Height + 2 * fOffset))
                                                        );

                InitializePrintVars();
                m_nTotalPages = GetTotalPages(grfx, ContentsRect);

                Console.WriteLine("--------------------------------------------");
                Console.WriteLine(String.Format("Total Pages {0}", m_nTotalPages));
                Console.WriteLine("--------------------------------------------");
                InitializePrintVars();
            }

            // The header and footer are drawn before the contents because the renderers increment
            // m_nPageNumber. Drawing them first lets the page-number tag show the page now being
            // printed.
            if (m_nActiveHeaderIndex > 0)
                HeaderRect = DrawHeader(grfx, PageRect, m_nPageNumber);

            if (m_nActiveFooterIndex > 0)
                FooterRect = DrawFooter(grfx, PageRect, m_nPageNumber);
            {
                // The contents area is rebuilt from the rectangles the header and footer just
                // returned, and lies between them with the 2% gaps.
                RectangleF ContentsRect = new RectangleF(
                                                            new PointF(PageRect.Left, PageRect.Top + HeaderRect.Height + fOffset),
                                                            new SizeF(PageRect.Width, PageRect.Height - (HeaderRect.Height + FooterRect.Height + 2 * fOffset))
                                                        );
                DrawPageContents(grfx, m_nPageNumber, ContentsRect, true); 
            }

           

            // After the last page, the cursors are reset and m_nTotalPages is set back to 0, so
            // the next preview or print starts clean and recounts.
            if (CheckNextPageAvailable())
                e.HasMorePages = true;
            else
            {
                e.HasMorePages = false;
                InitializePrintVars();
                m_nTotalPages = 0;
            }
        }

        #region Report Class Properties

        /// <summary>
        /// The printer name used by the next ShowPreview. An empty name is ignored, so the last
        /// valid name is kept.
        /// </summary>
        public string SpoolerName
        {
            get
            {
                return m_szPrinterName;
            }
            set
            {
                if (value.Length > 0 && value != m_szPrinterName)
                {
                    m_szPrinterName = value;
                }
            }
        }
        public bool PrintToFile
        {
            get
            {
                return m_bPrintToFile;
            }
            set
            {

                if (value != m_bPrintToFile)
                {
                    m_bPrintToFile = value;
                }
            }
        }
        public bool ManualDuplex
        {
            get
            {
                return m_bManualDuplex;
            }
            set
            {
                if (value != m_bManualDuplex)
                {
                    m_bManualDuplex = value;
                }
            }
        }
        /// <summary>
        /// Selects the six-column setup layout. UpdateCheckStates also writes it back to the
        /// SDValuePair table.
        /// </summary>
        public bool IncludeSDVars
        {
            set
            {
                m_bIncludeSDVars = value;
            }
            get
            {
                return m_bIncludeSDVars;
            }
        }
        #endregion Report Class Properties
        #endregion General Functions

        #region Header Footer Functions

        /// <summary>
        /// Both active indexes are cleared first, so a missing or unreadable file leaves the header
        /// and footer off. When present, the first ActiveFormat row supplies the active header and
        /// footer IDs and their heights.
        /// </summary>
        private bool OpenHeaderFooterDataSet(string szFilePath)
        {
            m_nActiveHeaderIndex = 0;
            m_nActiveFooterIndex = 0;
            if (!File.Exists(szFilePath)) return false;
            m_dsHeaderFooter = OpenHeaderFooterXML(szFilePath);
            if (m_dsHeaderFooter == null) return false;
            m_dtHeader = m_dsHeaderFooter.Tables["Header"];
            m_dtFooter = m_dsHeaderFooter.Tables["Footer"];
            DataTable ActiveFormat = m_dsHeaderFooter.Tables["ActiveFormat"];
            if (ActiveFormat.Rows.Count > 0)
            {
                m_nActiveHeaderIndex = Convert.ToInt32(ActiveFormat.Rows[0]["HeaderIndex"]);
                m_nActiveFooterIndex = Convert.ToInt32(ActiveFormat.Rows[0]["FooterIndex"]);
                m_dHeaderHeight = Convert.ToDecimal(ActiveFormat.Rows[0]["HeaderHeight"]);
                m_dFooterHeight = Convert.ToDecimal(ActiveFormat.Rows[0]["FooterHeight"]);
            }
            return true;
        }

        /// <summary>
        /// Reads the header/footer settings into a new DataSet, with the same
        /// open-test-then-decrypt steps as the tree file. It returns null after showing a message
        /// box when the file cannot be opened.
        /// </summary>
        private DataSet OpenHeaderFooterXML(string szXMLPath)
        {
            DataSet HeaderFooterDs = new DataSet("HeaderFooter");
            FileStream fileStream;
            try
            {
                fileStream = new FileStream(szXMLPath, FileMode.Open, FileAccess.Read);
            }
            catch (Exception err)
            {
                if (err is FileNotFoundException)
                {
                    string szErrorMsg = String.Format("Specified file '{0}' is not available in the specified path. Please verify the path.", szXMLPath);
                    MessageBox.Show(szErrorMsg, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(err.Message, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return null;
            }

            fileStream.Close();
            FormUtils.DecryptFile(HeaderFooterDs, szXMLPath);
            return HeaderFooterDs;
        }

        /// <summary>
        /// The header band is the configured height times DpiY, placed at the top of the page
        /// rectangle. Example: 0.5 at DpiY 100 gives 50. For a height of zero or less, the band is
        /// returned with nothing drawn.
        /// </summary>
        private RectangleF DrawHeader(Graphics grfx, RectangleF RectFull, int PageNum)
        {
            float fHeight = (float)Convert.ToDouble(m_dHeaderHeight);
            fHeight *= grfx.DpiY;

            RectangleF HeaderRect = new RectangleF(RectFull.Left, RectFull.Top, RectFull.Width, fHeight);

            if (m_dHeaderHeight <= 0)
                return HeaderRect;
            Process_Row(grfx, m_dtHeader, m_nActiveHeaderIndex, HeaderRect);
            grfx.DrawRectangle(Pens.Black, HeaderRect.Left, HeaderRect.Top, HeaderRect.Width, HeaderRect.Height);
            return HeaderRect;
        }

        /// <summary>
        /// Same as DrawHeader, but the band is anchored to the bottom of the page rectangle.
        /// </summary>
        private RectangleF DrawFooter(Graphics grfx, RectangleF RectFull, int PageNum)
        {
            float fHeight = (float)Convert.ToDouble(m_dFooterHeight);
            fHeight *= grfx.DpiY;
            RectangleF FooterRect = new RectangleF(RectFull.Left, RectFull.Bottom - fHeight, RectFull.Width, fHeight);

            if (m_dFooterHeight <= 0)
                return FooterRect;

            Process_Row(grfx, m_dtFooter, m_nActiveFooterIndex, FooterRect);
            grfx.DrawRectangle(Pens.Black, FooterRect.Left, FooterRect.Top, FooterRect.Width, FooterRect.Height);
            return FooterRect;
        }

        /// <summary>
        /// Splits the band into three equal thirds and draws the rows for each third. Each third's
        /// rows are chosen by format ID and Justification. Example: width 600 gives sections at 0,
        /// 200 and 400, each 200 wide. Errors are logged and the method still returns true.
        /// </summary>
        private bool Process_Row(Graphics grfx, DataTable FormatTable, int nID, RectangleF DrawRect)
        {
            try
            {
                RectangleF DefRect = DrawRect;
                string szQuery = "";
                DataRow[] dr;

                RectangleF LeftSection = new RectangleF(new PointF(DefRect.Left, DefRect.Top), new SizeF(DefRect.Width / 3, DefRect.Height));
                RectangleF CenterSection = new RectangleF(new PointF(DefRect.Left + DefRect.Width / 3, DefRect.Top), new SizeF(DefRect.Width / 3, DefRect.Height));
                RectangleF RightSection = new RectangleF(new PointF(DefRect.Left + 2 * DefRect.Width / 3, DefRect.Top), new SizeF(DefRect.Width / 3, DefRect.Height));
                // {1:D} writes the enum as its integer value, so the filter compares the numeric
                // Justification column.
                szQuery = String.Format("Justification = {1:D} AND ID = {0}", nID, HeaderFooterConst.SECTION_TYPE.LEFT_SECTION);
                dr = FormatTable.Select(szQuery);
                DrawContents(grfx, LeftSection, dr, HeaderFooterConst.SECTION_TYPE.LEFT_SECTION);

                szQuery = String.Format("Justification = {1:D} AND ID = {0}", nID, HeaderFooterConst.SECTION_TYPE.CENTER_SECTION);
                dr = FormatTable.Select(szQuery);
                DrawContents(grfx, CenterSection, dr, HeaderFooterConst.SECTION_TYPE.CENTER_SECTION);

                szQuery = String.Format("Justification = {1:D} AND ID = {0}", nID, HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION);
                dr = FormatTable.Select(szQuery);
                DrawContents(grfx, RightSection, dr, HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION);
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
            }
            return true;
        }

        /// <summary>
        /// Whites out the section, then builds a font from each TAG, TEXT or NEWLINE row's name,
        /// size and style flags. The row's text goes to the class's DrawString helper with
        /// InnerRect and SectionRect passed by reference. Whatever is still queued in m_DrawInfo at
        /// the end is drawn by DrawLine. It returns all the text drawn, or an empty string on
        /// error.
        /// </summary>
        private string DrawContents(Graphics grfx, RectangleF SectionRect, DataRow[] DrawRowData, HeaderFooterConst.SECTION_TYPE SectionType)
        {
            try
            {
                string szSectionText = "";
                grfx.FillRectangle(Brushes.White, SectionRect.Left, SectionRect.Top, SectionRect.Width, SectionRect.Height);

                if (DrawRowData.Length <= 0)
                    return szSectionText;

                string szDrawText = "";
                Font DrawFont;
                RectangleF InnerRect = SectionRect;
                FontStyle szFontStyle = FontStyle.Regular;
                m_fLineHeight = 0;

                foreach (DataRow dr in DrawRowData)
                {
                    // Rows of any other Type are skipped entirely by the check that follows, so
                    // they use no font and draw nothing.
                    switch (dr["Type"].ToString())
                    {
                        case "TAG":
                            {
                                szDrawText = GetTagString(dr["Data"].ToString());
                                break;
                            }
                        case "NEWLINE":
                            {
                                szDrawText = "\n";
                                break;
                            }
                        case "TEXT":
                            {
                                szDrawText = dr["Data"].ToString();
                                break;
                            }
                    }

                    if ((dr["Type"].ToString() == "TAG") || (dr["Type"].ToString() == "TEXT") || (dr["Type"].ToString() == "NEWLINE"))
                    {
                        szFontStyle = FontStyle.Regular;
                        if (Convert.ToBoolean(dr["Bold"]))
                            szFontStyle |= FontStyle.Bold;
                        if (Convert.ToBoolean(dr["Italic"]))
                            szFontStyle |= FontStyle.Italic;
                        if (Convert.ToBoolean(dr["Underline"]))
                            szFontStyle |= FontStyle.Underline;
                        if (Convert.ToBoolean(dr["Strikeout"]))
                            szFontStyle |= FontStyle.Strikeout;

                        DrawFont = new Font(dr["FontName"].ToString(), (float)Convert.ToDouble(dr["FontSize"].ToString()), szFontStyle);
                        szSectionText += DrawString(szDrawText, grfx, ref InnerRect, DrawFont, SectionType, ref SectionRect);
                    }
                }
                // Horizontal offset of the last line. Centered text moves right by half of the
                // width between InnerRect.Left and the section's right edge; the left section gets
                // no offset. Example: right edge 400 and InnerRect.Left 340 give 30 when centered.
                if (m_DrawInfo.Count > 0)
                {
                    float SectionOffset = 0;
                    switch (SectionType)
                    {
                        case HeaderFooterConst.SECTION_TYPE.CENTER_SECTION:
                            {
                                SectionOffset = (SectionRect.Right - InnerRect.Left) / 2;
                                break;
                            }
                        case HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION:
                            {
                                SectionOffset = SectionRect.Right - InnerRect.Left;
                                break;
                            }
                        default:
                            {
                                SectionOffset = 0;
                                break;
                            }
                    }
                    szSectionText += DrawLine(grfx, SectionRect, m_fLineHeight, SectionOffset, SectionType);
                }
                return szSectionText;
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
                return "";
            }
        }

        /// <summary>
        /// Draws the queued pieces on one line at the section's top and then empties the queue. The
        /// right section goes from the last piece to the first, each ending where the one after it
        /// begins, starting at the right edge, and the offset is not used. Other sections go left
        /// to right from Left plus the offset, stepping by each piece's measured width.
        /// </summary>
        private string DrawLine(Graphics grfx, RectangleF SectionRect, float LineHeight, float SectionOffset, HeaderFooterConst.SECTION_TYPE SectionType)
        {
            try
            {
                string szDrawContents = "";
                RectangleF LineRect = SectionRect;
                float lx = LineRect.Left + SectionOffset;
                float ly = SectionRect.Top;
                StringFormat LineFormat = new StringFormat();
                LineFormat.Alignment = StringAlignment.Near;
                LineFormat.LineAlignment = StringAlignment.Near;

                if (SectionType == HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION)
                {
                    LineFormat.Alignment = StringAlignment.Far;
                    lx = LineRect.Right;
                    for (int nIndex = m_DrawInfo.Count - 1; nIndex >= 0; nIndex--)
                    {
                        DrawData ddt = (DrawData)m_DrawInfo[nIndex];
                        LineRect = new RectangleF(new PointF(lx - ddt.DrawSize.Width, ly), new SizeF(ddt.DrawSize.Width, m_fLineHeight));
                        szDrawContents += ddt.DrawString;
                        grfx.DrawString(ddt.DrawString, ddt.DrawFont, Brushes.Black, LineRect, LineFormat);
                        lx -= ddt.DrawSize.Width;
                    }
                }
                else
                {
                    for (int nIndex = 0; nIndex < m_DrawInfo.Count; nIndex++)
                    {
                        DrawData ddt = (DrawData)m_DrawInfo[nIndex];
                        LineRect = new RectangleF(new PointF(lx, ly), new SizeF(SectionRect.Width, m_fLineHeight));
                        szDrawContents += ddt.DrawString;
                        grfx.DrawString(ddt.DrawString, ddt.DrawFont, Brushes.Black, LineRect, LineFormat);
                        lx += ddt.DrawSize.Width;
                    }
                }
                m_DrawInfo.Clear();
                return szDrawContents;
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
                return "";
            }
        }

        private SizeF GetStringSize(Graphics grfx, string szDisplay, Font DisplayFont)
        {
            return grfx.MeasureString(szDisplay, DisplayFont);
        }

        /// <summary>
        /// Splits szDisplay at the first character where the growing prefix is at least as wide as
        /// DrawRect. It returns the prefix and leaves the rest in szDisplay. Example: if "ABCD"
        /// first reaches the width at i=3, it returns "ABC" and szDisplay becomes "DE" from
        /// "ABCDE". Text narrower than the rectangle is returned whole and szDisplay is emptied.
        /// </summary>
        private string GetFitString(Graphics grfx, ref string szDisplay, Font DisplayFont, RectangleF DrawRect)
        {
            try
            {
                string szFitString = szDisplay;
                SizeF szSize = GetStringSize(grfx, szDisplay, DisplayFont);
                if (szSize.Width < DrawRect.Width)
                {
                    szDisplay = "";
                    return szFitString;
                }

                szFitString = "";
                string szRemString = "";
                string szString = szDisplay;
                SizeF tempSize;
                for (int i = 0; i < szString.Length; i++)
                {
                    szRemString += (new string(szString[i], 1));
                    tempSize = grfx.MeasureString(szRemString, DisplayFont);
                    if (tempSize.Width >= DrawRect.Width)
                    {
                        szDisplay = szString.Substring(i, szString.Length - szFitString.Length);
                        return szFitString;
                    }
                    szFitString += (new string(szString[i], 1));
                }
                return szRemString;
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
                return "";
            }
        }

        /// <summary>
        /// Finds TagName's position in HeaderFooterConst.m_szPredefinedTags. Position 0 gives the
        /// current page number, 1 the total page count, 2 the short date and 3 the short time. An
        /// unknown tag, or a position past 3, yields an empty string.
        /// </summary>
        private string GetTagString(string TagName)
        {
            try
            {
                string RetVal = "";
                DateTime dt = DateTime.Now;
                for (int i = 0; i < HeaderFooterConst.m_szPredefinedTags.Length; i++)
                {
                    if (HeaderFooterConst.m_szPredefinedTags[i] == TagName)
                    {
                        switch (i)
                        {
                            case 0:
                                {
                                    RetVal = String.Format("{0}", (m_nPageNumber));
                                    break;
                                }
                            case 1:
                                {
                                    RetVal = String.Format("{0}", m_nTotalPages);
                                    break;
                                }
                            case 2:
                                {
                                    RetVal = dt.ToShortDateString();
                                    break;
                                }
                            case 3:
                                {
                                    RetVal = dt.ToShortTimeString();
                                    break;
                                }
                        }
                        break;
                    }
                }

                return RetVal;
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
                return "";
            }
        }

        /// <summary>
        /// Lays out one page of the current report, or of the next checked and unprinted one when
        /// the last report finished. The report's page number is PageNumber - m_nReportStartPageNo
        /// + 1. Example: a report started on page 4, so absolute page 6 is its third page. It
        /// returns false only when nothing is left or the product-path delegate is unset.
        /// </summary>
        private bool DrawPageContents(Graphics grfx, int PageNumber, RectangleF DrawRect, bool bDraw)
        {
            try
            {
                if (GetProductPath == null) return false;
                if (m_bReportPrintComplete)
                {
                    // When m_nReportNumber has reached the row count, every report has been
                    // handled.
                    if (m_nReportNumber >= m_dtTreeTable.Rows.Count) return false;
                    m_dtCurReportRow = GetNextPrintDataRow(PageNumber);
                    if (m_dtCurReportRow == null) return false;
                }
                int nTableID = 0;


                switch ((PRINT_REPORT_TYPE)Convert.ToInt32(m_dtCurReportRow["ID"]))
                {
                    case PRINT_REPORT_TYPE.PRINT_SETUP_TREE:
                        {
                            DrawSetupTree_Report(grfx, PageNumber - m_nReportStartPageNo + 1, DrawRect, GetProductPath() + "\\" + m_dtCurReportRow["XmlPath"].ToString(), 0, Convert.ToInt32(m_dtCurReportRow["TitleID"]), bDraw);
                            break;
                        }
                    case PRINT_REPORT_TYPE.PRINT_DISCRETE_INPUT:
                    case PRINT_REPORT_TYPE.PRINT_CONNECTIONS:
                    case PRINT_REPORT_TYPE.PRINT_FTP:
                    case PRINT_REPORT_TYPE.PRINT_EMAIL_RECIPIENTS:
                    case PRINT_REPORT_TYPE.PRINT_TARE_TABLE:
                    case PRINT_REPORT_TYPE.PRINT_MESSAGE_TABLE:
                    case PRINT_REPORT_TYPE.PRINT_TARGET_TABLE:
                    case PRINT_REPORT_TYPE.PRINT_STRINGS:
                    case PRINT_REPORT_TYPE.PRINT_CHANGE_LOG:
                    case PRINT_REPORT_TYPE.PRINT_MAINTENANCE_LOG:
                    case PRINT_REPORT_TYPE.PRINT_ERROR_LOG:
                    case PRINT_REPORT_TYPE.PRINT_DISCRETE_OUTPUT:
                    case PRINT_REPORT_TYPE.PRINT_ALIBI_TABLE:
                        {
                            // An empty TableID becomes -1 for GetTareTable.
                            if (m_dtCurReportRow["TableID"] == null || m_dtCurReportRow["TableID"].ToString().Length == 0)
                                nTableID = -1;
                            else
                                nTableID = Convert.ToInt32(m_dtCurReportRow["TableID"]);
                            DrawTable_Report(grfx, PageNumber - m_nReportStartPageNo + 1, DrawRect, GetProductPath() + "\\" + m_dtCurReportRow["XmlPath"].ToString(), nTableID, Convert.ToInt32(m_dtCurReportRow["TitleID"]), bDraw);
                            break;
                        }
                    case PRINT_REPORT_TYPE.PRINT_TEMPLATES:
                        {
                            DrawTemplate(grfx, PageNumber - m_nReportStartPageNo + 1, DrawRect, Convert.ToInt32(m_dtCurReportRow["TitleID"]), bDraw);
                            break;
                        }
                    default:
                        {
                            DrawDefaultPage(grfx, PageNumber - m_nReportStartPageNo + 1, Convert.ToInt32(m_dtCurReportRow["TitleID"]), DrawRect, bDraw);
                            break;
                        }
                }
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
            }
            return true;
        }

        /// <summary>
        /// Scans m_nNodesArray from m_nReportNumber for the first row that is Checked and not yet
        /// Printed. That row is marked Printed, m_nReportNumber moves past it and the report start
        /// page is recorded. InitializePrintVars sets m_nReportNumber to 1, so a pass never visits
        /// the entry at index 0.
        /// </summary>
        private DataRow GetNextPrintDataRow(int PageNumber)
        {
            try
            {
                DataRow oRow = null;
                for (int nIndex = m_nReportNumber; nIndex < m_nNodesArray.Length; nIndex++)
                {
                    oRow = GetNodeInfo(m_nNodesArray[nIndex]);
                    if (Convert.ToBoolean(oRow["Checked"]) && !Convert.ToBoolean(oRow["Printed"]))
                    {
                        m_nReportNumber = nIndex + 1;
                        m_nReportStartPageNo = PageNumber;
                        oRow["Printed"] = true;
                        return oRow;
                    }
                }
            }
            catch (Exception oErr)
            {
                Console.WriteLine("Report::GetNextPrintDataRow " + oErr.Message);
            }
            return null;
        }

        /// <summary>
        /// A report that is still in progress means there is another page. Otherwise it scans from
        /// m_nReportNumber for a Checked row, or any row while m_nRowIndex is non-zero. Each row
        /// that fails the test moves m_nReportNumber to its index. When the scan finds nothing,
        /// m_nReportNumber becomes the row count, which DrawPageContents treats as the end.
        /// </summary>
        private bool CheckNextPageAvailable()
        {
            if (!m_bReportPrintComplete)
                return true;

            for (int nIndex = m_nReportNumber; nIndex < m_dtTreeTable.Rows.Count; nIndex++)
            {
                DataRow oRow = GetNodeInfo(m_nNodesArray[nIndex]);
                if (oRow != null && (Convert.ToBoolean(oRow["Checked"]) || m_nRowIndex != 0))
                    return true;
                else
                    m_nReportNumber = nIndex;
            }

            m_nReportNumber = m_dtTreeTable.Rows.Count;
            return false;
        }

        #endregion Header Footer Functions

        #region Table Report Functions

        /// <summary>
        /// The title is left-aligned and vertically centred in its rectangle and drawn only when
        /// bDraw is set. The method always returns true.
        /// </summary>
        private bool DrawReportTitle(Graphics grfx, RectangleF TitleRect, string szReportTitle, bool bDraw)
        {
            StringFormat TitleFormat = new StringFormat();
            TitleFormat.Alignment = StringAlignment.Near;
            TitleFormat.LineAlignment = StringAlignment.Center;
            if (bDraw)
                grfx.DrawString(szReportTitle, m_TitleFont, Brushes.Black, TitleRect, TitleFormat);

            return true;
        }

        /// <summary>
        /// Draws the column header row, then any split-row remainder, then data rows from
        /// m_nRowIndex while the next row's rectangle starts above the bottom of the area. It
        /// always advances m_nPageNumber. It marks the report unfinished while rows or a remainder
        /// are left; otherwise it resets m_nRowIndex to 0.
        /// </summary>
        private bool DrawTable(Graphics grfx, RectangleF DrawRect, int RowHeight, DataTable dtDataTable, int PageNumber, bool bDraw)
        {
            RectangleF TempRect = DrawRect;
            RectangleF RowRect, TitleRect;
            StringFormat RowFormat = new StringFormat();
            DataRow DispRow;

            // "gh" is measured to get a line height that covers ascenders and descenders.
            SizeF szDefaultSize = grfx.MeasureString("gh", m_TableHeaderFont, new Size(0, 0));

            TitleRect = new RectangleF(TempRect.Left, TempRect.Top, DrawRect.Width, szDefaultSize.Height);

            DrawTableTitle(grfx, ref TitleRect, bDraw);

            RowRect = new RectangleF(TempRect.Left, TitleRect.Bottom, DrawRect.Width, RowHeight);
            RowFormat.Alignment = StringAlignment.Far;
            RowFormat.LineAlignment = StringAlignment.Near;

            // RowRect is passed by reference and may grow to fit wrapped text, so the next row is
            // placed at its new bottom.
            if (m_drSplitRow != null)
            {
                DrawRow(grfx, m_drSplitRow, dtDataTable, ref RowRect, RowFormat, m_ContentsFont, (int)DrawRect.Bottom, bDraw);
                RowRect.Location = new PointF(RowRect.Left, RowRect.Bottom);
                RowRect.Size = new SizeF(DrawRect.Width, RowHeight);
            }

            // A row that starts above the bottom is drawn even when it is taller than the space
            // left. DrawRow then cuts it at the bottom and stores the rest in m_drSplitRow.
            while (RowRect.Bottom < DrawRect.Bottom && m_nRowIndex < dtDataTable.Rows.Count)
            {
                DispRow = dtDataTable.Rows[m_nRowIndex];
                DrawRow(grfx, DispRow, dtDataTable, ref RowRect, RowFormat, m_ContentsFont, (int)DrawRect.Bottom, bDraw);
                m_nRowIndex++;
                RowRect.Location = new PointF(RowRect.Left, RowRect.Bottom);
                RowRect.Size = new SizeF(DrawRect.Width, RowHeight);
            }

            m_nPageNumber++;

            if (m_nRowIndex < dtDataTable.Rows.Count || m_drSplitRow != null)
                m_bReportPrintComplete = false;
            else
            {
                m_bReportPrintComplete = true;
                m_nRowIndex = 0;
            }


            return true;
        }

        /// <summary>
        /// Works in two passes over the columns. The first pass finds the tallest wrapped label and
        /// makes the header row that tall. The second fills the row grey, draws each label centred
        /// and adds dividers between columns. Example: PrintWidth 25 of width 800 gives a 200-wide
        /// column.
        /// </summary>
        private bool DrawTableTitle(Graphics grfx, ref RectangleF TitleRect, bool bDraw)
        {
            StringFormat TitleFormat = new StringFormat();

            int sx = (int)TitleRect.Left;
            int szwidth = 0;
            int nCount = m_dtColumnsTable.Rows.Count;
            RectangleF ColumnRect, FittedColumnRect;

            TitleFormat.Alignment = StringAlignment.Center;
            TitleFormat.LineAlignment = StringAlignment.Center;

            //Calculate Title Rect
            for (int i = 0; i < nCount; i++)
            {
                DataRow dr = m_dtColumnsTable.Rows[i];
                szwidth = (int)(TitleRect.Width * Convert.ToInt32(dr["PrintWidth"]) / 100f);
                ColumnRect = new RectangleF(sx, TitleRect.Top, szwidth, TitleRect.Height);
                string szDisplayString = GetMessage(Convert.ToInt32(dr["Label"]));
                FittedColumnRect = GetFitRectangle(grfx, szDisplayString, ColumnRect, m_TableHeaderFont);
                if (FittedColumnRect.Height > TitleRect.Height)
                    TitleRect.Size = new SizeF(TitleRect.Width, FittedColumnRect.Height);
            }

            if (bDraw)
                grfx.FillRectangle(Brushes.LightGray, TitleRect.Left, TitleRect.Top, TitleRect.Width, TitleRect.Height);
            //Draw Title
            for (int i = 0; i < nCount; i++)
            {
                DataRow dr = m_dtColumnsTable.Rows[i];
                szwidth = (int)(TitleRect.Width * Convert.ToInt32(dr["PrintWidth"]) / 100f);
                ColumnRect = new RectangleF(sx, TitleRect.Top, szwidth, TitleRect.Height);
                string szDisplayString = GetMessage(Convert.ToInt32(dr["Label"]));
                FittedColumnRect = GetFitRectangle(grfx, szDisplayString, ColumnRect, m_TableHeaderFont);
                if (bDraw)
                    grfx.DrawString(szDisplayString, m_TableHeaderFont, Brushes.Black, FittedColumnRect, TitleFormat);
                sx += szwidth;
                if (i < nCount - 1)
                {
                    if (bDraw)
                        grfx.DrawLine(Pens.Black, new PointF(ColumnRect.Right, TitleRect.Top), new PointF(ColumnRect.Right, TitleRect.Bottom));
                }
            }

            if (bDraw)
                grfx.DrawRectangle(Pens.Black, TitleRect.Left, TitleRect.Top, TitleRect.Width, TitleRect.Height);

            return true;
        }

        /// <summary>
        /// The first pass grows RowRect to the tallest wrapped cell. A row that then passes
        /// PageBottom is cut to the space left, and the text that does not fit is kept in a new
        /// m_drSplitRow. The second pass draws each cell, right-aligned for "number" columns and
        /// left-aligned for all others.
        /// </summary>
        private bool DrawRow(Graphics grfx, DataRow DispRow, DataTable dtDataTable,
                               ref RectangleF RowRect, StringFormat RowFormat, Font DisplayFont, int PageBottom, bool bDraw)
        {
            RectangleF ColumnRect, FittedSize;
            int sx = (int)RowRect.Left;
            int szwidth = 0;
            int nCount = m_dtColumnsTable.Rows.Count;
            DataRow dr;
            string szDisplayString = "";
            string NewString = "";

            StringFormat DispFormat = new StringFormat();
            DispFormat.Alignment = StringAlignment.Far;
            DispFormat.LineAlignment = StringAlignment.Near;

            for (int i = 0; i < nCount; i++)
            {
                dr = m_dtColumnsTable.Rows[i];
                szwidth = (int)(RowRect.Width * Convert.ToInt32(dr["PrintWidth"]) / 100f);
                ColumnRect = new RectangleF(sx, RowRect.Top, szwidth, RowRect.Height);
                szDisplayString = DispRow[dr["Name"].ToString()].ToString();
                FittedSize = GetFitRectangle(grfx, szDisplayString, ColumnRect, DisplayFont);
                if (FittedSize.Height > RowRect.Height)
                    RowRect.Size = new SizeF(RowRect.Width, FittedSize.Height);
                sx += szwidth;
            }

            bool bSplit = false;

            // Example: a row at top 900 that needs 150, with PageBottom 1000, is cut to 100 and
            // marked split.
            if (RowRect.Bottom > PageBottom)
            {
                RowRect.Size = new SizeF(RowRect.Width, PageBottom - RowRect.Top);
                bSplit = true;
                // NewRow gives the table's own columns. Only cells whose text was cut receive
                // their remainder; the other cells stay empty and print blank next page.
                m_drSplitRow = dtDataTable.NewRow();
            }
            else
            {
                m_drSplitRow = null;
            }

            sx = (int)RowRect.Left;
            string szDataType = "";
            for (int i = 0; i < nCount; i++)
            {
                dr = m_dtColumnsTable.Rows[i];
                szwidth = (int)(RowRect.Width * Convert.ToInt32(dr["PrintWidth"]) / 100f);
                ColumnRect = new RectangleF(sx, RowRect.Top, szwidth, RowRect.Height);
                szDataType = Convert.ToString(dr["DataType"]);
                switch (szDataType)
                {
                    case "number":
                        {
                            DispFormat.Alignment = StringAlignment.Far;
                            break;
                        }
                    case "text":
                    default:
                        {
                            DispFormat.Alignment = StringAlignment.Near;
                            break;
                        }
                }
                szDisplayString = DispRow[dr["Name"].ToString()].ToString();
                if (bSplit)
                {
                    NewString = szDisplayString;
                    // Takes the characters that fit in the cut cell, leaving one line height free,
                    // and stores the rest of the text in the split row.
                    szDisplayString = GetFitString(grfx, ColumnRect, DisplayFont, NewString, RowFormat);
                    FittedSize = ColumnRect;
                    if (szDisplayString.Length < NewString.Length)
                        m_drSplitRow[dr["Name"].ToString()] = NewString.Substring(szDisplayString.Length);
                }
                else
                {
                    FittedSize = GetFitRectangle(grfx, szDisplayString, ColumnRect, DisplayFont);
                }
                if (bDraw)
                    grfx.DrawString(szDisplayString, DisplayFont, Brushes.Black, FittedSize, DispFormat);
                sx += szwidth;
                if (i < nCount - 1)
                {
                    if (bDraw)
                        grfx.DrawLine(Pens.Black, new PointF(FittedSize.Right, RowRect.Top), new PointF(FittedSize.Right, RowRect.Bottom));
                }
            }

            if (bDraw)
                grfx.DrawRectangle(Pens.Black, RowRect.Left, RowRect.Top, RowRect.Width, RowRect.Height);

            return true;
        }

        /// <summary>
        /// Keeps the rectangle's position and width, and sets the height to the text's height when
        /// wrapped at that width.
        /// </summary>
        private RectangleF GetFitRectangle(Graphics grfx, string szText, RectangleF DefaultRect, Font DisplayFont)
        {
            RectangleF FitRect = DefaultRect;
            SizeF fitsize = grfx.MeasureString(szText, DisplayFont, (int)(DefaultRect.Width));
            FitRect.Size = new SizeF(DefaultRect.Width, fitsize.Height);
            return FitRect;
        }

        /// <summary>
        /// Asks MeasureString how many characters fit in the cell's width and in its height less
        /// one line, and returns that prefix. Example: cell height 100 with 20-unit lines gives an
        /// 80-unit layout area.
        /// </summary>
        private string GetFitString(Graphics grfx, RectangleF DrawRect, Font DisplayFont, string szRowText, StringFormat sfDisplayformat)
        {
            int nCharFitted, nLinesFitted;
            SizeF tmpSize = grfx.MeasureString("gh", DisplayFont, (int)DrawRect.Width);
            SizeF LayoutSize = new SizeF(DrawRect.Width, DrawRect.Height - tmpSize.Height);

            grfx.MeasureString(szRowText, DisplayFont, LayoutSize, sfDisplayformat, out nCharFitted, out nLinesFitted);
            return szRowText.Substring(0, nCharFitted);
        }

        /// <summary>
        /// On the first page of the report, clears any split row, loads the column layout and draws
        /// the title. The contents then start below the title plus 1% of the height. The data table
        /// is fetched again on every page and paging resumes at m_nRowIndex. Exceptions are logged
        /// and the result is still true.
        /// </summary>
        private bool DrawTable_Report(Graphics grfx, int ReportPageNumber, RectangleF DrawRect, string szXmlPath, int TableID, int szTitleID, bool bDraw)
        {
            try
            {
                if (GetTareTable == null) return false;
                RectangleF TitleRect, ContentsRect;
                TitleRect = ContentsRect = DrawRect;
                SizeF TitleSize, ContentsSize;
                int RelDrawHeight;
                if (ReportPageNumber == 1)
                {
                    m_drSplitRow = null;
                    OpenTableInfo(szXmlPath);
                    if (m_dtColumnsTable == null) return false;
                    TitleSize = grfx.MeasureString("gh", m_TitleFont, new Size(0, 0));
                    // Integer division: a height of 950 gives a gap of 9.
                    RelDrawHeight = (int)DrawRect.Height / 100;
                    TitleRect = new RectangleF(DrawRect.Left, DrawRect.Top, DrawRect.Width, TitleSize.Height);
                    ContentsRect = new RectangleF(DrawRect.Left, DrawRect.Top + TitleSize.Height + RelDrawHeight, DrawRect.Width, DrawRect.Height - (TitleSize.Height + RelDrawHeight));
                    DrawReportTitle(grfx, TitleRect, GetMessage(szTitleID), bDraw);
                }
                ContentsSize = grfx.MeasureString("gh", m_ContentsFont, new Size(0, 0));
                DataTable dt = GetTareTable(TableID, szXmlPath);
                if (dt == null) return false;
                Console.WriteLine("Table {0} has {1} rows", TableID, dt.Rows.Count);
                if (!DrawTable(grfx, ContentsRect, (int)ContentsSize.Height, dt, ReportPageNumber, bDraw)) return false;
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
            }

            return true;
        }

        /// <summary>
        /// Loads the decrypted column-layout file and keeps its Column table in m_dtColumnsTable.
        /// That table supplies PrintWidth, Label, Name and DataType for each column. It returns
        /// false on any failure, after a message box when the file cannot be opened.
        /// </summary>
        private bool OpenTableInfo(string szTareTablePath)
        {
            try
            {
                if (GetReportTreePath == null) return false;
                string szTreeFilePath = szTareTablePath;
                if (szTreeFilePath.Length <= 0) return false;
                m_dsSearchDataSet = new DataSet("TareTableSearch");
                FileStream FileStream;
                try
                {
                    FileStream = new FileStream(szTreeFilePath, FileMode.Open, FileAccess.Read);
                }
                catch (Exception err)
                {
                    if (err is FileNotFoundException)
                    {
                        string szErrorMsg = String.Format("Specified file '{0}' is not available in the specified path. Please verify the path.", szTreeFilePath);
                        MessageBox.Show(szErrorMsg, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show(err.Message, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }

                FileStream.Close();
                FormUtils.DecryptFile(m_dsSearchDataSet, szTreeFilePath);
                m_dtColumnsTable = m_dsSearchDataSet.Tables["Column"];
            }
            catch (Exception oErr)
            {
                Console.WriteLine("Reports::OpenTreeInfo" + oErr.Message);
                return false;
            }
            return true;
        }

        #endregion Table Report Functions

        #region Default Report Functions

        /// <summary>
        /// Prints only the report title on the report's first page. In every case the report is
        /// complete after one page and m_nPageNumber is advanced.
        /// </summary>
        private void DrawDefaultPage(Graphics grfx, int ReportPageNumber, int nTitleID, RectangleF DrawRect, bool bDraw)
        {
            try
            {
                RectangleF TempRect = DrawRect;
                RectangleF TitleRect, ContentsRect;
                SizeF TitleSize;
                int RelDrawHeight;
                if (ReportPageNumber == 1)
                {
                    TitleSize = grfx.MeasureString("gh", m_TitleFont, new Size(0, 0));
                    RelDrawHeight = (int)DrawRect.Height / 100;
                    TitleRect = new RectangleF(DrawRect.Left, DrawRect.Top, DrawRect.Width, TitleSize.Height);
                    ContentsRect = new RectangleF(DrawRect.Left, DrawRect.Top + TitleSize.Height + RelDrawHeight, DrawRect.Width, DrawRect.Height - (TitleSize.Height + RelDrawHeight));
                    DrawReportTitle(grfx, TitleRect, GetMessage(nTitleID), bDraw);
                }
                m_bReportPrintComplete = true;
                m_nPageNumber++;
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
            }
        }

        #endregion Default Report Functions

        #region Setup Tree Report Functions

        /// <summary>
        /// Lays out one page of the setup tree report. Page one draws the title and the product,
        /// pac, version and notes rows; later pages finish those rows if they did not fit. Each
        /// page then draws the column header row and as many tab, branch and parameter rows as fit.
        /// m_nPageNumber advances on every return path after the delegate check.
        /// </summary>
        private bool DrawSetupTree_Report(Graphics grfx, int ReportPageNumber, RectangleF DrawRect, string szXmlPath, int TableID, int nTitleID, bool bDraw)
        {
            if (GetProductString == null || GetVersionString == null || GetNotesInfo == null) return false;
            RectangleF TitleRect, ContentsRect;
            float ContentHeight = 0;
            SizeF TitleSize, ContentsSize = grfx.MeasureString("gh", m_SetupDataFont);
            int RelDrawHeight;
            // Inflate with a negative height trims the area at both top and bottom. Example: 1000
            // tall with a 20-unit line leaves 960.
            DrawRect.Inflate(0, -ContentsSize.Height);//Reduction For Page Number at the bottom of the page
            TitleRect = ContentsRect = DrawRect;
            //== Page 1
            //== Draw Page Header, and Table Headers
            #region Page 1
            if (ReportPageNumber == 1)
            {
                TitleSize = grfx.MeasureString("gh", m_TitleFont, new Size(0, 0));
                RelDrawHeight = (int)DrawRect.Height / 100;
                TitleRect = new RectangleF(DrawRect.Left, DrawRect.Top, DrawRect.Width, TitleSize.Height);
                ContentsRect = new RectangleF(DrawRect.Left, DrawRect.Top + TitleSize.Height + RelDrawHeight, DrawRect.Width, DrawRect.Height - (TitleSize.Height + RelDrawHeight));
                if (bDraw)
                    DrawReportTitle(grfx, TitleRect, GetMessage(nTitleID), bDraw);
                m_szSetupTitle = new string[SetupHeader.Length];
                m_szSetupTitle[0] = GetProductString();
                m_szSetupTitle[1] = GetPacString();
                m_szSetupTitle[2] = GetVersionString();
                m_szSetupTitle[3] = GetNotesInfo();

                m_nTabPageNum = 0;

                // The header rows use the area below the title, and ContentsRect follows wherever
                // DrawSetupHeader leaves it.
                RectangleF TitleInfoRect = new RectangleF(TitleRect.Left, TitleRect.Bottom, TitleRect.Width, DrawRect.Height - TitleRect.Height);
                if (!DrawSetupHeader(grfx, ref TitleInfoRect, ref m_szSetupTitle, bDraw))
                {
                    m_bReportPrintComplete = false;
                    m_nPageNumber++;
                    return true;
                }
                ContentsRect = TitleInfoRect;
            }
            #endregion Page 1
            #region Remaining Pages
            // On page one this is skipped once the header has finished, because
            // m_bDrawHeaderComplete is then true.
            if (!m_bDrawHeaderComplete && !DrawSetupHeader(grfx, ref ContentsRect, ref m_szSetupTitle, bDraw))
            {
                m_bReportPrintComplete = false;
                m_nPageNumber++;
                return true;
            }
            // This branch ends the page with the report still unfinished.
            if (ContentsRect.Height > DrawRect.Height)
            {
                m_bReportPrintComplete = false;
                m_nPageNumber++;
                return true;
            }

            StringFormat ContentFormat = new StringFormat();
            ContentFormat.Alignment = StringAlignment.Center;
            ContentFormat.LineAlignment = StringAlignment.Center;
            if (m_bIncludeSDVars)
            {
                // The column header row is drawn again on every page, using the SD or plain column
                // set to match the data rows.
                DrawSetupRow(grfx, ref ContentsRect, m_SetupTableHeaderFont, ContentFormat, SDSetupTableWidth.Length, SDSetupTableWidth, SDSetupTableHeader, Color.FromArgb(198, 255, 198), true, ref ContentHeight, bDraw);
            }
            else
            {
                DrawSetupRow(grfx, ref ContentsRect, m_SetupTableHeaderFont, ContentFormat, SetupTableWidth.Length, SetupTableWidth, SetupTableHeader, Color.FromArgb(198, 255, 198), true, ref ContentHeight, bDraw);
            }
            // The report is finished only when DrawSetupTreeInfo reports that every tab page is
            // done.
            if (!DrawSetupTreeInfo(grfx, ref ContentsRect, ContentFormat, m_nTabPageNum, bDraw))
                m_bReportPrintComplete = false;
            else
                m_bReportPrintComplete = true;

            m_nPageNumber++;
            #endregion RemainingPages
            return true;
        }

        /// <summary>
        /// Draws tab pages starting at nTabPageNum and recurses to the next tab while space
        /// remains. When a tab finishes, the branch and parameter cursors are reset for the next
        /// one. It returns true when no tabs remain and false when the page filled first. A
        /// horizontal line is drawn at the ContentGap value DrawTabPage reports.
        /// </summary>
        private bool DrawSetupTreeInfo(Graphics grfx, ref RectangleF ContentsRect,
                                        StringFormat DrawFormat, int nTabPageNum, bool bDraw)
        {
            if (GetSetupPageCount == null) return false;
            int nTabPages = GetSetupPageCount();
            // A tab index past the last tab means the whole tree is done.
            if (nTabPageNum >= nTabPages)
                return true;
            float ContentGap = 0;
            if (DrawTabPage(grfx, ref ContentsRect, nTabPageNum, ref ContentGap, bDraw))
            {
                m_nTabPageNum++;
                m_nBranchNumber = 0;
                m_nParamNumber = -1;
                m_drBranchInfo = null;
                if (!IsNextBranchAvailable(m_nTabPageNum, m_nBranchNumber))
                {
                    if (bDraw)
                        grfx.DrawLine(Pens.Black, new PointF(ContentsRect.Left, ContentGap), new PointF(ContentsRect.Right, ContentGap));
                    return true;
                }
            }
            if (bDraw)
                grfx.DrawLine(Pens.Black, new PointF(ContentsRect.Left, ContentGap), new PointF(ContentsRect.Right, ContentGap));
            // The recursion goes one level deeper for each tab that fits on the page.
            if (ContentsRect.Top < ContentsRect.Bottom)
                if (DrawSetupTreeInfo(grfx, ref ContentsRect, DrawFormat, m_nTabPageNum, bDraw))
                    return true;
            return false;
        }

        /// <summary>
        /// Draws the label/value header rows, starting at m_nHeader. If DrawSetupHeadRow returns
        /// false, the index is stored and the method returns false, so the next page resumes at
        /// that row. A resumed call does not refill m_szRowData for its first row, which still
        /// holds that row's cells.
        /// </summary>
        private bool DrawSetupHeader(Graphics grfx, ref RectangleF DrawRect, ref string[] szTitleInfo, bool bDraw)
        {
            StringFormat HeaderTitleFormat = new StringFormat();
            HeaderTitleFormat.Alignment = StringAlignment.Center;
            HeaderTitleFormat.LineAlignment = StringAlignment.Near;
            StringFormat HeaderDataFormat = new StringFormat();
            HeaderDataFormat.Alignment = StringAlignment.Near;
            HeaderDataFormat.LineAlignment = StringAlignment.Center;
            for (int i = m_nHeader; i < SetupHeader.Length; i++)
            {
                if (m_nHeader == 0)
                {
                    m_szRowData[0] = GetMessage(SetupHeader[i]);
                    m_szRowData[1] = szTitleInfo[i];
                }
                if (!DrawSetupHeadRow(grfx, ref DrawRect, SetupHeaderWidth, HeaderTitleFormat, HeaderDataFormat, bDraw))
                {
                    m_nHeader = i;
                    return false;
                }
            }
            m_bDrawHeaderComplete = true;
            return true;
        }

        /// <summary>
        /// Resolves each column message ID through GetMessage, then draws the row with the overload
        /// that takes strings.
        /// </summary>
        private void DrawSetupRow(Graphics grfx, ref RectangleF DrawRect, Font DrawFont, StringFormat DrawFormat, int nColumns, int[] Width, int[] szRowData, Color BackColor, bool bfirstline, ref float ContentHeight, bool bDraw)
        {
            string[] szContent = new string[szRowData.Length];
            for (int nIndex = 0; nIndex < szRowData.Length; nIndex++)
            {
                szContent[nIndex] = GetMessage(szRowData[nIndex]);
            }
            DrawSetupRow(grfx, ref DrawRect, DrawFont, DrawFormat, nColumns, Width, szContent, BackColor, bfirstline, ref ContentHeight, bDraw);
        }

        /// <summary>
        /// First it finishes the parameter rows of a branch cut off on the last page. Then, when
        /// the tab is fresh, it draws the tab name row. Then, for each branch from m_nBranchNumber
        /// that has parameters, it draws the field name row and the parameter rows. When the area
        /// is used up it saves the branch and parameter cursors and returns. It returns true when
        /// this tab has nothing left.
        /// </summary>
        private bool DrawTabPage(Graphics grfx, ref RectangleF ContentsRect, int nTabPage, ref float DrawnHeight, bool bDraw)
        {
            if (GetSetupPageCount == null || GetPageName == null || GetParamValuePair == null || GetTabPageFields == null) return false;
            string[] szRowData = null;
            StringFormat DrawFormat = new StringFormat();
            DrawFormat.Alignment = StringAlignment.Near;
            DrawFormat.LineAlignment = StringAlignment.Center;
            StringFormat PageExtendFormat = new StringFormat();
            PageExtendFormat.Alignment = StringAlignment.Center;
            PageExtendFormat.LineAlignment = StringAlignment.Center;

            DataTable dParamTable;
            // m_nParamNumber is 0 or more only when the previous page ended inside a branch's
            // parameter list.
            if (m_nParamNumber >= 0)
            {
                dParamTable = GetParamValuePair(m_drBranchInfo[m_nBranchNumber]);
                if (dParamTable != null)
                {
                    for (int i = m_nParamNumber; i < dParamTable.Rows.Count; i++)
                    {
                        szRowData = GetParameterValue(dParamTable, i);
                        if (szRowData == null) break;
                        if (m_bIncludeSDVars)
                        {
                            DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, DrawFormat, SDSetupTableWidth.Length, SDSetupTableWidth, szRowData, Color.White, false, ref DrawnHeight, bDraw);
                        }
                        else
                        {
                            DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, DrawFormat, SetupTableWidth.Length, SetupTableWidth, szRowData, Color.White, false, ref DrawnHeight, bDraw);
                        }
                        // DrawSetupRow takes its space from ContentsRect through the reference.
                        // Once the top reaches the bottom the page is full and the next parameter
                        // index is saved.
                        if (ContentsRect.Top >= ContentsRect.Bottom)
                        {
                            m_nParamNumber = i + 1;
                            return false;
                        }
                    }
                    m_nBranchNumber++;
                    m_nParamNumber = -1;
                }
            }
            int nTabPages = GetSetupPageCount();
            // The tab name row is drawn only when no branch or parameter of this tab has been
            // printed yet.
            if (m_nBranchNumber == 0 && m_nParamNumber == -1 && nTabPage < nTabPages)
            {
                szRowData = GetTabPageHeaderName(nTabPage);
                if (szRowData != null)
                {
                    if (m_bIncludeSDVars)
                        DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, PageExtendFormat, SDSetupTableWidth.Length, SDSetupTableWidth, szRowData,
                                            Color.LightBlue, true, ref DrawnHeight, bDraw);
                    else
                        DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, PageExtendFormat, SetupTableWidth.Length, SetupTableWidth, szRowData,
                                            Color.LightBlue, true, ref DrawnHeight, bDraw);
                }
            }
            // The branch list is fetched again on each call, and the loop resumes at
            // m_nBranchNumber.
            m_drBranchInfo = GetTabPageFields(nTabPage);
            for (int i = m_nBranchNumber; i < m_drBranchInfo.Length; i++)
            {
                szRowData = GetFieldHeaderName(m_drBranchInfo[i]);
                dParamTable = GetParamValuePair(m_drBranchInfo[i]);
                // Branches without parameter rows get neither a field name row nor parameters.
                if (dParamTable == null || dParamTable.Rows.Count == 0) continue;
                if (szRowData != null)
                {
                    if (m_bIncludeSDVars)
                    {
                        DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, DrawFormat, SDSetupTableWidth.Length, SDSetupTableWidth, szRowData, Color.White, false, ref DrawnHeight, bDraw);
                    }
                    else
                    {
                        DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, DrawFormat, SetupTableWidth.Length, SetupTableWidth, szRowData, Color.White, false, ref DrawnHeight, bDraw);
                    }
                }
                // Setting 0 here means that if the page fills just after the field name row, the
                // next page goes straight to the first parameter without drawing the name again.
                m_nParamNumber = 0;
                if (ContentsRect.Top >= ContentsRect.Bottom)
                {
                    m_nBranchNumber = i;
                    return false;
                }
                if (dParamTable != null)
                {
                    for (int k = m_nParamNumber; k < dParamTable.Rows.Count; k++)
                    {
                        szRowData = GetParameterValue(dParamTable, k);
                        if (szRowData == null) break;
                        if (m_bIncludeSDVars)
                        {
                            DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, DrawFormat, SDSetupTableWidth.Length, SDSetupTableWidth, szRowData, Color.White, false, ref DrawnHeight, bDraw);
                        }
                        else
                        {
                            DrawSetupRow(grfx, ref ContentsRect, m_SetupDataFont, DrawFormat, SetupTableWidth.Length, SetupTableWidth, szRowData, Color.White, false, ref DrawnHeight, bDraw);
                        }
                        if (ContentsRect.Top >= ContentsRect.Bottom)
                        {
                            m_nParamNumber = k + 1;
                            // If the row that filled the page was the branch's last, the cursor
                            // moves to the next branch with no pending parameters. Example: 5
                            // parameters filling at k=4 give 5, which equals the count, so
                            // m_nBranchNumber becomes i+1.
                            if (m_nParamNumber == dParamTable.Rows.Count)
                            {
                                m_nBranchNumber = i + 1;
                                m_nParamNumber = -1;
                            }
                            else
                                m_nBranchNumber = i;
                            return !IsNextBranchAvailable(nTabPage, m_nBranchNumber);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false past the last tab. It returns true for a tab with no branch list loaded
        /// and no pending parameters. Otherwise it returns whether any branch from BranchNumber
        /// onward has parameter rows.
        /// </summary>
        private bool IsNextBranchAvailable(int nTabPage, int BranchNumber)
        {
            if (GetSetupPageCount == null) return false;
            int nTabPages = GetSetupPageCount();
            if (nTabPage >= nTabPages) return false;
            if (nTabPage < nTabPages && m_nParamNumber < 0 && m_drBranchInfo == null) return true;
            DataTable dParamTable = null;
            for (int nIndex = BranchNumber; nIndex < m_drBranchInfo.Length; nIndex++)
            {
                dParamTable = GetParamValuePair(m_drBranchInfo[nIndex]);
                if (dParamTable != null && dParamTable.Rows.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds an empty row sized to the current column set, with the tab name in the first
        /// cell. It returns null when a delegate is unset or the tab index is out of range.
        /// </summary>
        private string[] GetTabPageHeaderName(int TabNumber)
        {
            int t = 0;
            if (m_bIncludeSDVars) t = SDSetupTableWidth.Length;
            else t = SetupTableWidth.Length;
            string[] RetVal = new string[t];
            for (int nIndex = 0; nIndex < t; nIndex++) RetVal[nIndex] = "";
            if (GetSetupPageCount == null || GetPageName == null) return null;
            int nTabPages = GetSetupPageCount();
            if (TabNumber >= nTabPages) return null;
            RetVal[0] = GetPageName(TabNumber);
            return RetVal;
        }

        /// <summary>
        /// Builds an empty row with the branch's PrintName text in the second cell. A positive
        /// NodeRepeatation is appended after a space, for example " 3"; a blank or zero value adds
        /// nothing.
        /// </summary>
        private string[] GetFieldHeaderName(DataRow RowInfo)
        {
            if (RowInfo == null) return null;
            int t = 0;
            if (m_bIncludeSDVars) t = SDSetupTableWidth.Length;
            else t = SetupTableWidth.Length;
            string[] RetVal = new string[t];
            for (int nIndex = 0; nIndex < t; nIndex++) RetVal[nIndex] = "";
            RetVal[1] = GetMessage(Convert.ToInt32(RowInfo["PrintName"]));
            string szRepeat = RowInfo["NodeRepeatation"].ToString();
            if (szRepeat.Trim().Length > 0 && Convert.ToInt32(szRepeat) > 0)
            {
                RetVal[1] += " " + szRepeat;
            }
            return RetVal;
        }

        /// <summary>
        /// Builds a row with the variable name text in the third cell and the raw value in the
        /// fourth. In the SD layout, the last two cells are set to a single space. It returns null
        /// for a missing table or an index outside its rows.
        /// </summary>
        private string[] GetParameterValue(DataTable ParamTable, int nRowIndex)
        {
            int t = 0;
            if (m_bIncludeSDVars) t = SDSetupTableWidth.Length;
            else t = SetupTableWidth.Length;
            string[] RetVal = new string[t];
            for (int nIndex = 0; nIndex < t; nIndex++) RetVal[nIndex] = "";
            if (ParamTable == null || ParamTable.Rows.Count <= 0 || nRowIndex >= ParamTable.Rows.Count || nRowIndex < 0) return null;
            RetVal[2] = GetMessage(Convert.ToInt32(ParamTable.Rows[nRowIndex]["VariableName"]));
            RetVal[3] = ParamTable.Rows[nRowIndex]["Value"].ToString();
            if (m_bIncludeSDVars)
            {
                RetVal[4] = " ";
                RetVal[5] = " ";
            }
            return RetVal;
        }

        #endregion Setup Tree Report Functions

        #region Templates Report Functions

        /// <summary>
        /// On the first page of the report, loads the templates and draws the title. Then, for each
        /// template from m_nTemplateIndex, it draws a numbered heading and the template text. A
        /// page that fills leaves the unprinted text in m_szTemplate for the next page. It returns
        /// true only when the last template is finished.
        /// </summary>
        private bool DrawTemplate(Graphics grfx, int nReportPageNumber, RectangleF DrawRect, int nTitleID, bool bDraw)
        {
            if (GetTemplates == null) return false;
            RectangleF TitleRect, ContentsRect;
            string szPositionDisp = "";
            StringFormat TemplateFormat = new StringFormat();
            TemplateFormat.Alignment = StringAlignment.Near;
            TemplateFormat.LineAlignment = StringAlignment.Center;

            SizeF HeaderFontSize = grfx.MeasureString("gh", m_szTemplateHeaderFont, new Size(0, 0));
            TitleRect = ContentsRect = DrawRect;
            if (nReportPageNumber == 1)
            {
                m_dtTemplates = GetTemplates();

                SizeF TitleSize = grfx.MeasureString("gh", m_TitleFont, new Size(0, 0));
                int RelDrawHeight = (int)DrawRect.Height / 100;
                TitleRect = new RectangleF(DrawRect.Left, DrawRect.Top, DrawRect.Width, TitleSize.Height);
                ContentsRect = new RectangleF(DrawRect.Left, DrawRect.Top + TitleSize.Height + RelDrawHeight, DrawRect.Width, DrawRect.Height - (TitleSize.Height + RelDrawHeight));
                DrawReportTitle(grfx, TitleRect, GetMessage(nTitleID), bDraw);
            }

            for (int nIndex = m_nTemplateIndex; nIndex < m_dtTemplates.Rows.Count; nIndex++)
            {
                m_nTemplateIndex = nIndex;
                // A new template starts only when no text is pending; a template with empty
                // TemplateData is skipped.
                if (m_szTemplate == null || m_szTemplate.Length == 0)
                {
                    m_szTemplate = m_dtTemplates.Rows[m_nTemplateIndex]["TemplateData"].ToString();
                    if (m_szTemplate.Length == 0) continue;
                    if (nIndex > 0)
                    {
                        // Every template after the first moves down one heading-line height,
                        // leaving a gap before its heading.
                        ContentsRect.Location = new PointF(ContentsRect.Left, ContentsRect.Top + HeaderFontSize.Height);
                        ContentsRect.Size = new SizeF(ContentsRect.Width, ContentsRect.Height - HeaderFontSize.Height);
                    }

                    if (ContentsRect.Top >= ContentsRect.Bottom)
                    {
                        m_nPageNumber++;
                        m_bReportPrintComplete = false;
                        return false;
                    }

                    // The heading is the MSG_TEMPLATE text followed by the 1-based template
                    // number, for example index 2 gives number 3.
                    szPositionDisp = String.Format("{0} {1}", GetMessage(MSG_TEMPLATE), nIndex + 1);
                    DrawTemplateString(grfx, szPositionDisp, ref ContentsRect, m_szTemplateHeaderFont, TemplateFormat, bDraw, true);
                }

                if (ContentsRect.Top >= ContentsRect.Bottom)
                {
                    m_nPageNumber++;
                    m_bReportPrintComplete = false;
                    return false;
                }

                if (m_szTemplate.Length > 0)
                {
                    // False from DrawTemplateString ends the page, and the template continues on
                    // the next one.
                    if (!DrawTemplateString(grfx, m_szTemplate, ref ContentsRect, m_szTemplateFont, TemplateFormat, bDraw, false))
                    {
                        m_nPageNumber++;
                        m_bReportPrintComplete = false;
                        return false;
                    }
                }
            }

            // Complete only when the index has reached the last template and no text is pending.
            // Otherwise the page advances and the report continues.
            if (m_nTemplateIndex >= m_dtTemplates.Rows.Count - 1 && m_szTemplate.Length == 0)
            {
                m_bReportPrintComplete = true;
                m_nPageNumber++;
                return true;
            }
            m_bReportPrintComplete = false;
            m_nPageNumber++;
            return false;
        }

        #endregion Templates Report Functions

        #region SpoolDocument Functions

        /// <summary>
        /// Counts pages by calling CalcPageContents once per page, starting from a count of 1,
        /// until CheckDrawNextPageAvailable reports nothing left. It uses the same renderers with
        /// drawing off, so the cursors move exactly as they will when printing. Example: reports of
        /// 2 and 3 pages give 5.
        /// </summary>
        private int GetTotalPages(Graphics grfx, RectangleF ContentsRect)
        {
            int nReturnPages = 1;
            CalcPageContents(grfx, m_nPageNumber, ContentsRect);
            while (CheckDrawNextPageAvailable())
            {
                nReturnPages++;
                CalcPageContents(grfx, m_nPageNumber, ContentsRect);
            }
            return nReturnPages;
        }

        /// <summary>
        /// Does the same dispatch as DrawPageContents but always passes bDraw false, so it only
        /// moves the page, row, branch and template cursors.
        /// </summary>
        private bool CalcPageContents(Graphics grfx, int PageNumber, RectangleF DrawRect)
        {
            try
            {
                if (GetProductPath == null) return false;
                if (m_bReportPrintComplete)
                {
                    if (m_nReportNumber >= m_dtTreeTable.Rows.Count) return false;
                    m_dtCurReportRow = GetNextPrintDataRow(PageNumber);
                    if (m_dtCurReportRow == null) return false;
                }
                int nTableID = 0;
                switch ((PRINT_REPORT_TYPE)Convert.ToInt32(m_dtCurReportRow["ID"]))
                {
                    case PRINT_REPORT_TYPE.PRINT_SETUP_TREE:
                        {
                            DrawSetupTree_Report(grfx, PageNumber - m_nReportStartPageNo + 1, DrawRect, GetProductPath() + "\\" + m_dtCurReportRow["XmlPath"].ToString(), 0, Convert.ToInt32(m_dtCurReportRow["TitleID"]), false);
                            break;
                        }
                    case PRINT_REPORT_TYPE.PRINT_DISCRETE_INPUT:
                    case PRINT_REPORT_TYPE.PRINT_CONNECTIONS:
                    case PRINT_REPORT_TYPE.PRINT_FTP:
                    case PRINT_REPORT_TYPE.PRINT_EMAIL_RECIPIENTS:
                    case PRINT_REPORT_TYPE.PRINT_TARE_TABLE:
                    case PRINT_REPORT_TYPE.PRINT_MESSAGE_TABLE:
                    case PRINT_REPORT_TYPE.PRINT_TARGET_TABLE:
                    case PRINT_REPORT_TYPE.PRINT_STRINGS:
                    case PRINT_REPORT_TYPE.PRINT_CHANGE_LOG:
                    case PRINT_REPORT_TYPE.PRINT_MAINTENANCE_LOG:
                    case PRINT_REPORT_TYPE.PRINT_ERROR_LOG:
                    case PRINT_REPORT_TYPE.PRINT_DISCRETE_OUTPUT:
                    case PRINT_REPORT_TYPE.PRINT_ALIBI_TABLE:
                        {
                            if (m_dtCurReportRow["TableID"] == null || m_dtCurReportRow["TableID"].ToString().Length == 0)
                                nTableID = -1;
                            else
                                nTableID = Convert.ToInt32(m_dtCurReportRow["TableID"]);
                            DrawTable_Report(grfx, PageNumber - m_nReportStartPageNo + 1, DrawRect, GetProductPath() + "\\" + m_dtCurReportRow["XmlPath"].ToString(), nTableID, Convert.ToInt32(m_dtCurReportRow["TitleID"]), false);
                            break;
                        }
                    case PRINT_REPORT_TYPE.PRINT_TEMPLATES:
                        {
                            DrawTemplate(grfx, PageNumber - m_nReportStartPageNo + 1, DrawRect, Convert.ToInt32(m_dtCurReportRow["TitleID"]), false);
                            break;
                        }
                    default:
                    {
                        DrawDefaultPage(grfx, PageNumber - m_nReportStartPageNo + 1, Convert.ToInt32(m_dtCurReportRow["TitleID"]), DrawRect, false);
                        break;
                    }
                }
            }
            catch (Exception oErr)
            {
                Console.WriteLine(oErr.Message);
            }
            return true;
        }

        /// <summary>
        /// Uses the same test as CheckNextPageAvailable, applied to the counting pass. It updates
        /// m_nReportNumber in the same way.
        /// </summary>
        private bool CheckDrawNextPageAvailable()
        {
            if (!m_bReportPrintComplete)
                return true;

            for (int nIndex = m_nReportNumber; nIndex < m_dtTreeTable.Rows.Count; nIndex++)
            {
                DataRow oRow = GetNodeInfo(m_nNodesArray[nIndex]);
                if (oRow != null && (Convert.ToBoolean(oRow["Checked"]) || m_nRowIndex != 0))
                    return true;
                else
                    m_nReportNumber = nIndex;
            }

            m_nReportNumber = m_dtTreeTable.Rows.Count;
            return false;
        }

        /// <summary>
        /// Header band used only for counting. A height of zero or less is raised to 0.1 before
        /// scaling, so at DpiY 600 the band is 60 tall.
        /// </summary>
        private RectangleF GetHeaderRect(Graphics grfx, RectangleF RectFull)
        {
            float fHeight = (float)Convert.ToDouble(m_dHeaderHeight);
            if (fHeight <= 0)
                fHeight = 0.1f;
            fHeight *= grfx.DpiY;

            RectangleF HeaderRect = new RectangleF(RectFull.Left, RectFull.Top, RectFull.Width, fHeight);

            return HeaderRect;
        }

        /// <summary>
        /// Footer band for counting, anchored at the bottom, with the same 0.1 minimum as
        /// GetHeaderRect.
        /// </summary>
        private RectangleF GetFooterRect(Graphics grfx, RectangleF RectFull)
        {
            float fHeight = (float)Convert.ToDouble(m_dFooterHeight);
            if (fHeight <= 0)
                fHeight = 0.1f;
            fHeight *= grfx.DpiY;
            RectangleF FooterRect = new RectangleF(RectFull.Left, RectFull.Bottom - fHeight, RectFull.Width, fHeight);

            return FooterRect;
        }

        /// <summary>
        /// Puts every page, report, table, setup and template cursor back to its starting value and
        /// clears all Printed flags, so the next pass starts at the first report. The Printed
        /// column must exist, which UpdateCheckStates ensures.
        /// </summary>
        private void InitializePrintVars()
        {
            m_nPageNumber = 1;
            m_nRowIndex = 0;
            m_nReportNumber = 1;
            m_nReportStartPageNo = 1;
            m_drSplitRow = null;
            m_nTabPageNum = 0;
            m_drBranchInfo = null;
            m_nBranchNumber = 0;
            m_nParamNumber = -1;
            m_bDrawHeaderComplete = false;
            m_nHeader = 0;
            m_nNodeIndex = 0;

            foreach (DataRow oRow in m_dtTreeTable.Rows)
                oRow["Printed"] = false;

            m_dtTemplates = null;
            m_szTemplate = "";
            m_nTemplateIndex = 0;

            m_bReportPrintComplete = true;
        }

        #endregion SpoolDocument Functions
    }
}
