/*
 * Selects one terminal-model object by product name and forwards nearly every query and command to
 * it, while holding the product list and the communication settings itself. The caller sets
 * ProductFile, ProductPath, CurrentProduct, DownloadApp and the parent form, then calls
 * LoadProductDetails. That call decrypts the product file into m_dsProductXML, clears the four
 * model fields and builds the one that matches. It hooks that model's events to the private
 * handlers, which call back into the parent form, and then parses the Communication, Serial and
 * Ethernet tables into fields. SetCommunicationDetails writes those fields back into the same
 * dataset and re-encrypts the file. The product list is separate state, filled through
 * ProductCount and AddProducts. Every forwarding member tests the models in the order IND780,
 * IND310, IND560, IND130 and returns a fixed fallback when none is loaded.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.IO;
using System.Data;
using InsiteSecurity;
using Blade;
using IND780 = Blade.TableValueStore;
using IND310 = Blade.TerminalDataManager;
using IND560 = Blade.InSiteTerminal;

namespace TemplateEditor
{
    /// <summary>
    /// Summary description for Product.
    /// </summary>
    public class BladeProduct
    {
        /// <summary>
        /// At most one of these four terminal wrappers is non-null after GetProductDetails runs, so
        /// every dispatch below reaches exactly one model or falls through to its default.
        /// </summary>
        private IND780 m_clIND780 = null;
        private IND310 m_clIND310 = null;
        private IND130 m_clIND130 = null;
        private IND560 m_clIND560 = null;

        /// <summary>
        /// Message kinds a terminal wrapper passes to evtOnProductTalk. The MSGID_ kinds carry a
        /// decimal message number in the data string, and the MSGSTR_ kinds carry literal text.
        /// </summary>
        public enum enumProductTalkID
        {
            /// <summary>
            /// evtOnProductTalk compares these values as plain integers, so renumbering one changes
            /// which case a model's message reaches.
            /// </summary>
            MSGID_ERR_OK = 1,
            MSGID_INFO_OK = 2,
            MSGID_ERR_YESNO = 3,
            MSGSTR_ERR_OK = 4,
            /// <summary>
            /// The jump from 4 to 21 leaves 11 and 12 unused here. evtOnProductTalk handles those
            /// two as literal port-status codes.
            /// </summary>
            MSGSTR_STATUS = 21,
            MSGID_STATUS = 22,
        };

        /// <summary>
        /// Set only by SetParent. GetProductDetails reads its directory, and the send and talk
        /// handlers call into it, so it must be set before a load and before any model event fires.
        /// </summary>
        private TemplateEditorForm m_fBladeMain = null;
        /// <summary>
        /// These four arrays run in parallel and are indexed by the same product slot. The
        /// ProductCount setter reallocates all of them together.
        /// </summary>
        private string[] m_sAvailProductName;
        /// <summary>
        /// Holds the template count for each product slot. It is returned as-is by
        /// TemplateProducts.
        /// </summary>
        private int[] m_nTemplateProducts;
        private string[] m_sAvailProductVersion;
        private string[] m_sAvailProductInstallDate;

        /// <summary>
        /// Compared without regard to case in GetProductDetails to choose which model object to
        /// build.
        /// </summary>
        private string m_sCurrentProduct;
        /// <summary>
        /// Returned by ProductVersion whenever TerminalConnected is false. The loaded model is not
        /// consulted then.
        /// </summary>
        private string m_sPdtVersion;
        /// <summary>
        /// Prefix of every product file path. It is joined to each file name with a single
        /// backslash and no check for a trailing one.
        /// </summary>
        private string m_sPdtPath;
        private string m_sPdtIconPath;
        private string m_sPdtDLL;
        /// <summary>
        /// File name of the encrypted product description inside m_sPdtPath. An empty value makes
        /// GetProductDetails return false at once.
        /// </summary>
        private string m_sPdtXML;
        private string m_sPdtData;
        private string m_sPdtTree;
        /// <summary>
        /// Copied into the model object during GetProductDetails. Later changes stay here only.
        /// </summary>
        private string m_sDownloadApp;

        /// <summary>
        /// Third constructor path for the model. m_sPdtData is the second and m_sResetXML the
        /// fourth, each prefixed with the product path.
        /// </summary>
        private string m_sDataXMLFile;
        private string m_sResetXML;
        /// <summary>
        /// Length of the four product arrays. AddProducts and the indexed GetProductDetails compare
        /// indexes against it, and it stays 0 until ProductCount is set.
        /// </summary>
        private int m_iProductCount;
        /// <summary>
        /// Title of every message box this class shows, including those raised for model messages.
        /// </summary>
        private string m_szCaption;
        /// <summary>
        /// Replaced with a new DataSet on each load that passes the file-name check, and null
        /// before the first one. Every table read and write in this class goes through it.
        /// </summary>
        private DataSet m_dsProductXML;

        //Communication specific
        private bool m_bSerialConfigurable = true;
        /// <summary>
        /// Taken from the Serial table's Enabled column. It decides whether the serial fields are
        /// parsed on load and written on save.
        /// </summary>
        private bool m_bSerialEnabled;
        /// <summary>
        /// The single digit read from the Settings text. GetCommunicationDetails accepts 0 to 4
        /// only.
        /// </summary>
        private short m_iPortNumber;
        private int m_iBaudRate;
        private byte m_iDataBits;
        private byte m_iStopBits;
        /// <summary>
        /// First character of the parity field in the Settings text, for example 'N'.
        /// </summary>
        private char m_cParity;
        /// <summary>
        /// Loaded from the Serial table's ChangeSettings column and exposed read-only through
        /// SerialParamsChangeable. Unlike the Ethernet flag, SetCommunicationDetails does not write
        /// it back.
        /// </summary>
        private bool m_bAlterSerialSettings;

        /// <summary>
        /// Stays true until GetCommunicationDetails reads the Ethernet table's Configurable column.
        /// </summary>
        private bool m_bEthernetConfigurable = true;
        private bool m_bEthernetEnabled;
        /// <summary>
        /// Filled from the Ethernet table or through the IPAddress property. ConnectionInfo shows
        /// it when the model reports an Ethernet link.
        /// </summary>
        private string m_sIPAddress;
        private int m_iEthernetPortNumber;
        /// <summary>
        /// Loaded from the Ethernet table's ChangeSettings column and written back there by
        /// SetCommunicationDetails.
        /// </summary>
        private bool m_bAlterEthernetSettings;
    
        /// <summary>
        /// Read from the Communication table's RequireLogin column. SetCommunicationDetails leaves
        /// that column as loaded.
        /// </summary>
        private bool m_bLoginRequired;
        /// <summary>
        /// Read from the Communication table's EthernetDefault column. It is written back on every
        /// SetCommunicationDetails call.
        /// </summary>
        private bool m_bIsEthernetDefault;

        /// <summary>
        /// Loaded and saved only with the Serial table, when serial is enabled.
        /// </summary>
        private string m_sHandshake;
        /// <summary>
        /// Shared by both interfaces. On load the Ethernet value replaces the serial one, and on
        /// save the same text goes into every enabled table.
        /// </summary>
        private string m_sStringFrame;

        /// <summary>
        /// Set only through DownloadAvailable. No code in this class reads it.
        /// </summary>
        private bool m_bDownloadAvailable = false;
        private string m_sDownloadIcon = "";

        /// <summary>
        /// Kept apart from LoginUserName, which reads the model's own user-name field instead of
        /// this one.
        /// </summary>
        private string m_sUserName;
        private string m_sPassword;

        /// <summary>
        /// Download settings stay empty unless the matching interface is enabled in the product
        /// file.
        /// </summary>
        private string m_sDldComPortSettings = "";
        private string m_sDldEthernetSettings = "";

        /// <summary>
        /// Gives the path and name strings an empty value, so the Length check and path joins work
        /// before any setter runs. m_sResetXML, m_sDownloadApp and the communication strings stay
        /// null until they are set or loaded.
        /// </summary>
        public BladeProduct()
        {
            m_sCurrentProduct = "";
            m_sPdtVersion = "";
            m_sPdtPath = "";
            m_sPdtIconPath = "";
            m_sPdtDLL = "";
            m_sPdtXML = "";
            m_sPdtData = "";
            m_sPdtTree = "";
            m_sDataXMLFile = "";
            m_iProductCount = 0;
            m_sUserName = "";
            m_sPassword = "";

            // Used as the message-box title until Caption is changed.
            m_szCaption = "Template Editor";
        }

        /// <summary>
        /// Only stores the form. Nothing is hooked here, and the form is first used during a load
        /// or a model event.
        /// </summary>
        public void SetParent(TemplateEditorForm fParent)
        {
            m_fBladeMain = fParent;
        }

        /// <summary>
        /// Setting the count allocates fresh arrays, which drops every entry added before. Set it
        /// first, then call AddProducts for each slot.
        /// </summary>
        public int ProductCount
        {
            get { return m_iProductCount; }
            set
            {
                // The count is stored before the arrays are made. A negative value is kept in
                // m_iProductCount, and the array creation then throws OverflowException.
                m_iProductCount = value;
                m_sAvailProductName = new string[m_iProductCount];
                m_nTemplateProducts = new int[m_iProductCount];
                m_sAvailProductVersion = new string[m_iProductCount];
                m_sAvailProductInstallDate = new string[m_iProductCount];
            }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller's writes change the names held here. It is
        /// null until ProductCount is first set.
        /// </summary>
        public string[] AvailableProducts
        {
            get 
            { 
                return m_sAvailProductName; 
            }
        }

        /// <summary>
        /// An index at or beyond ProductCount is ignored without error. A negative index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void AddProducts(int index, string sPdtName, string sVersion, string sDate, int nTemplates)
        {
            // Only the upper bound is checked. With ProductCount 3, index 2 fills the last slot
            // and index 3 is skipped.
            if (index < m_iProductCount)
            {
                m_sAvailProductName[index] = sPdtName;
                m_sAvailProductVersion[index] = sVersion;
                m_sAvailProductInstallDate[index] = sDate;
                m_nTemplateProducts[index] = nTemplates;
            }
        }

        /// <summary>
        /// A new value takes effect only on the next LoadProductDetails. The model already built
        /// stays loaded until then.
        /// </summary>
        public string CurrentProduct
        {
            get { return m_sCurrentProduct; }
            set { m_sCurrentProduct = value; }
        }

        /// <summary>
        /// The getter tests IND780, IND310, IND560 and IND130 in that order. It returns an empty
        /// string when no terminal model is loaded.
        /// </summary>
        public string Notes
        {
            get 
            {
                if (null != m_clIND780)
                    return m_clIND780.Notes;
                if (null != m_clIND310)
                    return m_clIND310.Notes;
                if (null != m_clIND560)
                    return m_clIND560.Notes;
                if (null != m_clIND130)
                    return m_clIND130.Notes;
                else
                    return "";
            }
            // The setter discards the value when no terminal model is loaded.
            set 
            {
                if (null != m_clIND780)
                    m_clIND780.Notes = value;
                else if (null != m_clIND310)
                    m_clIND310.Notes = value;
                else if (null != m_clIND560)
                    m_clIND560.Notes = value;
                else if (null != m_clIND130)
                    m_clIND130.Notes = value;
            }
        }

        /// <summary>
        /// A bare file name. GetProductDetails and SetCommunicationDetails both join it to
        /// ProductPath to form the full path.
        /// </summary>
        public string ProductFile
        {
            get { return m_sPdtXML;  }
            set { m_sPdtXML = value; }
        }

        /// <summary>
        /// Passed as the fourth constructor path. If it is null, the concatenation yields just the
        /// directory with its trailing backslash, such as C:\P\.
        /// </summary>
        public string ResetFile
        {
            get { return m_sResetXML; }
            set { m_sResetXML = value; }
        }

        /// <summary>
        /// Kept for callers only. GetProductDetails does not hand it to the model object.
        /// </summary>
        public string TreeFile
        {
            get { return m_sPdtTree; }
            set { m_sPdtTree = value; }
        }

        /// <summary>
        /// Becomes the model's third constructor path, joined to ProductPath.
        /// </summary>
        public string DataXMLFile
        {
            get { return m_sDataXMLFile; }
            set { m_sDataXMLFile = value; }
        }

        /// <summary>
        /// Also copied into the model's ProductPath during a load and used by
        /// GetPrintReportTreePath.
        /// </summary>
        public string ProductPath
        {
            get { return m_sPdtPath;  }
            set { m_sPdtPath = value; }
        }

        /// <summary>
        /// Stored and returned only. No method in this class reads it.
        /// </summary>
        public string ProductIconPath
        {
            get { return m_sPdtIconPath; }
            set { m_sPdtIconPath = value; }
        }

        /// <summary>
        /// Becomes the model's second constructor path.
        /// </summary>
        public string ProductDataFile
        {
            get { return m_sPdtData; }
            set { m_sPdtData = value; }
        }

        /// <summary>
        /// While disconnected, this returns the version stored through the setter. While connected,
        /// it returns the loaded model's own version, and the setter still only changes the stored
        /// copy.
        /// </summary>
        public string ProductVersion
        {
            get
            {
                // With no model loaded, TerminalConnected is false, so the stored version is
                // returned in that case as well.
                if (!TerminalConnected)
                    return m_sPdtVersion;
                if (null != m_clIND780)
                    return m_clIND780.ProductVersion;
                if (null != m_clIND310)
                    return m_clIND310.ProductVersion;
                if (null != m_clIND560)
                    return m_clIND560.ProductVersion;
                if (null != m_clIND130)
                    return m_clIND130.ProductVersion;
                return m_sPdtVersion;
            }
            set { m_sPdtVersion = value; }
        }

        /// <summary>
        /// Stored and returned only. Loading does not read it.
        /// </summary>
        public string ProductDLL
        {
            get { return m_sPdtDLL;  }
            set { m_sPdtDLL = value; }
        }

        /// <summary>
        /// Always returns true, even when GetProductDetails fails, so callers cannot detect a load
        /// failure from this result.
        /// </summary>
        public bool LoadProductDetails()
        {
            // The result of GetProductDetails is discarded here, including a false from an empty
            // or unreadable file.
            GetProductDetails();
            return (true);
        }

        /// <summary>
        /// Besides its own use, this switches the serial parsing in GetCommunicationDetails and the
        /// serial write in SetCommunicationDetails.
        /// </summary>
        public bool SerialEnabled
        {
            get { return m_bSerialEnabled; }
            set { m_bSerialEnabled = value; }
        }

        /// <summary>
        /// Overwritten from the Serial table's Configurable column on every successful parse.
        /// </summary>
        public bool SerialConfigurable
        {
            get { return m_bSerialConfigurable; }
            set { m_bSerialConfigurable = value; }
        }

        public bool EthernetEnabled
        {
            get { return m_bEthernetEnabled; }
            set { m_bEthernetEnabled = value; }
        }

        public bool EthernetConfigurable
        {
            get { return m_bEthernetConfigurable; }
            set { m_bEthernetConfigurable = value; }
        }

        /// <summary>
        /// Loads the encrypted product file and builds the wrapper for CurrentProduct, then reads
        /// the communication settings. ProductFile, ProductPath, CurrentProduct, DownloadApp and
        /// the parent set through SetParent must all be in place first, because the wrapper
        /// constructors read the parent's directory.
        /// </summary>
        bool GetProductDetails()
        {
            string sFname;
            // An empty product file name stops the load before any existing wrapper is cleared.
            if (m_sPdtXML.Length <= 0)
                return false;
            // The dataset is replaced before the file check. A failed open then leaves an empty
            // dataset while the previously built model stays loaded.
            m_dsProductXML = new DataSet("ProductXML");
            // Opening and closing the file right away only checks that it exists and is readable,
            // so the user sees a message instead of an exception from the decryption.
            try
            {
                // FileMode.Open throws when the file is absent, and FileAccess.Read throws when it
                // cannot be read. Both cases reach the catch below.
                FileStream fInput = new FileStream(m_sPdtPath + "\\" + m_sPdtXML, FileMode.Open, FileAccess.Read);                
                fInput.Close();
            }
            catch (Exception e)
            {
                // Every kind of exception from the open gives this same message. The exception
                // text is not shown.
                MessageBox.Show("Product File Open Error",m_szCaption,MessageBoxButtons.OK,MessageBoxIcon.Stop);
                return false;
            }
            // The decrypted content fills m_dsProductXML. GetCommunicationDetails and
            // SetCommunicationDetails both read and write that dataset.
            SecurityUtils.DecryptFile(m_dsProductXML, m_sPdtPath + "\\" + m_sPdtXML);

            // All wrappers are cleared before one is created. This keeps a single model active
            // when the product changes between loads.
            m_clIND780 = null;
            m_clIND310 = null;
            m_clIND560 = null;
            m_clIND130 = null;

            // Every file path handed to a wrapper is ProductPath followed by a backslash and the
            // file name. For example, path C:\P with file A.xml gives C:\P\A.xml.
            sFname = m_sPdtPath + "\\";
            // The match ignores case, so "ind780" selects IND780. Any other name leaves all
            // wrappers null, and every dispatching member then returns its fallback value.
            switch(m_sCurrentProduct.ToUpper())
            {
                // Each case builds its model with the same four joined paths, sets the working
                // directory and soft-key file, and hooks the four events. It then copies
                // ProductPath and DownloadApp.
                case "IND780":
                    m_clIND780 = new IND780(sFname + m_sPdtXML, sFname + m_sPdtData, sFname + m_sDataXMLFile, sFname + m_sResetXML);
                    // A null parent throws NullReferenceException here. By then m_clIND780 is
                    // already assigned but has no event handlers attached.
                    m_clIND780.WorkingDir = m_fBladeMain.GetBladeDirectory;
                    // The soft-key file name is fixed and always sits in the product directory,
                    // for example C:\P\TerminalAvailSoftKeys.xml.
                    m_clIND780.SoftKeysXML = sFname + "TerminalAvailSoftKeys.xml";
                    // The wrapper's messages, outgoing bytes and strings, and combo requests are
                    // routed back through this class to the main window.
                    m_clIND780.OnProductTalk += new IND780.OnProductTalkHandler(this.evtOnProductTalk);
                    m_clIND780.OnSendBytes += new IND780.OnSendBytesToTerminal(this.evtOnSendBytes);
                    m_clIND780.OnSendString += new IND780.OnSendStringToTerminal(this.evtOnSendString);
                    m_clIND780.OnGetMultilingualComboValues += new IND780.GetMultilingualComboValues(this.evtOnGetMultilingualComboValues);
                    m_clIND780.ProductPath = m_sPdtPath;
                    // The wrapper takes a copy of DownloadApp at this point. Changing DownloadApp
                    // afterwards does not reach the wrapper.
                    m_clIND780.DownloadApp = DownloadApp;
                    break;
                // Same steps as IND780, except that SoftKeysXML is set before WorkingDir.
                case "IND310":
                    m_clIND310 = new IND310(sFname + m_sPdtXML, sFname + m_sPdtData, sFname + m_sDataXMLFile, sFname + m_sResetXML);
                    m_clIND310.SoftKeysXML = sFname + "TerminalAvailSoftKeys.xml";
                    m_clIND310.WorkingDir = m_fBladeMain.GetBladeDirectory;
                    m_clIND310.OnProductTalk += new IND310.OnProductTalkHandler(this.evtOnProductTalk);
                    m_clIND310.OnSendBytes += new IND310.OnSendBytesToTerminal(this.evtOnSendBytes);
                    m_clIND310.OnSendString += new IND310.OnSendStringToTerminal(this.evtOnSendString);
                    m_clIND310.OnGetMultilingualComboValues += new IND310.GetMultilingualComboValues(this.evtOnGetMultilingualComboValues);
                    m_clIND310.ProductPath = m_sPdtPath;
                    m_clIND310.DownloadApp = DownloadApp;
                    break;
                // Same steps as IND310, for the IND560 type alias.
                case "IND560":
                    m_clIND560 = new IND560(sFname + m_sPdtXML, sFname + m_sPdtData, sFname + m_sDataXMLFile, sFname + m_sResetXML);
                    m_clIND560.SoftKeysXML = sFname + "TerminalAvailSoftKeys.xml";
                    m_clIND560.WorkingDir = m_fBladeMain.GetBladeDirectory;
                    m_clIND560.OnProductTalk += new IND560.OnProductTalkHandler(this.evtOnProductTalk);
                    m_clIND560.OnSendBytes += new IND560.OnSendBytesToTerminal(this.evtOnSendBytes);
                    m_clIND560.OnSendString += new IND560.OnSendStringToTerminal(this.evtOnSendString);
                    m_clIND560.OnGetMultilingualComboValues += new IND560.GetMultilingualComboValues(this.evtOnGetMultilingualComboValues);
                    m_clIND560.ProductPath = m_sPdtPath;
                    m_clIND560.DownloadApp = DownloadApp;
                    break;
                // IND130 is not given a SoftKeysXML path, unlike the other three models.
                case "IND130":
                    m_clIND130 = new IND130(sFname + m_sPdtXML, sFname + m_sPdtData, sFname + m_sDataXMLFile, sFname + m_sResetXML);
                    m_clIND130.WorkingDir = m_fBladeMain.GetBladeDirectory;
                    m_clIND130.OnProductTalk += new IND130.OnProductTalkHandler(this.evtOnProductTalk);
                    m_clIND130.OnSendBytes += new IND130.OnSendBytesToTerminal(this.evtOnSendBytes);
                    m_clIND130.OnSendString += new IND130.OnSendStringToTerminal(this.evtOnSendString);
                    m_clIND130.OnGetMultilingualComboValues += new IND130.GetMultilingualComboValues(this.evtOnGetMultilingualComboValues);
                    m_clIND130.ProductPath = m_sPdtPath;
                    m_clIND130.DownloadApp = DownloadApp;
                    break;
                default:
                    break;
            }

            // This runs even when no name matched. The communication tables come from the product
            // file, not from the wrapper.
            GetCommunicationDetails();
            // True even when no model matched or GetCommunicationDetails returned false, because
            // that result is dropped.
            return true;
        }

        /// <summary>
        /// Returns the list entry for one product slot. An index at or beyond ProductCount returns
        /// false with all outputs empty.
        /// </summary>
        public bool GetProductDetails(int iIndex, out string sProductName, out string sVersion, out string sInstallDate)
        {
            sProductName = "";
            sVersion = "";
            sInstallDate = "";

            // If ProductCount was never set, the count is 0, so every non-negative index returns
            // false before the null arrays are touched. A negative index passes this test and
            // throws on the array read.
            if (iIndex >= m_iProductCount)
                return false;

            string szPdtName = m_sAvailProductName[iIndex];
            string szVersion = m_sAvailProductVersion[iIndex];
            string szInstallDate = m_sAvailProductInstallDate[iIndex];

            sProductName = szPdtName;
            sVersion = szVersion;
            sInstallDate = szInstallDate;

            return true;
        }

        /// <summary>
        /// With no model loaded this is false, so every group is treated as unknown.
        /// </summary>
        public bool IsGroupValid(string sGroupID)
        {
            if (null != m_clIND780)
                return m_clIND780.IsGroupValid(sGroupID);
            if (null != m_clIND310)
                return m_clIND310.IsGroupValid(sGroupID);
            if (null != m_clIND560)
                return m_clIND560.IsGroupValid(sGroupID);
            if (null != m_clIND130)
                return m_clIND130.IsGroupValid(sGroupID);
            return false;
        }

        /// <summary>
        /// The outputs are cleared first so callers get empty values when no model is loaded.
        /// </summary>
        public bool GetGroupInfo(string sGroupID, out string sGroupName, out int iInstance, out string sPermission, out int iNoVars)
        {
            sGroupName = "";
            iInstance = 0;
            sPermission = "";
            iNoVars = 0;
            if (null != m_clIND780)
                return m_clIND780.GetGroupInfo(sGroupID, out sGroupName,out iInstance,out sPermission,out iNoVars);
            if (null != m_clIND310)
                return m_clIND310.GetGroupInfo(sGroupID, out sGroupName,out iInstance,out sPermission,out iNoVars);
            if (null != m_clIND560)
                return m_clIND560.GetGroupInfo(sGroupID, out sGroupName,out iInstance,out sPermission,out iNoVars);
            if (null != m_clIND130)
                return m_clIND130.GetGroupInfo(sGroupID, out sGroupName,out iInstance,out sPermission,out iNoVars);
           
            return false;
        }

        /// <summary>
        /// Like IsGroupValid, this is false with no model loaded.
        /// </summary>
        public bool IsVariableValid(string sVariableID)
        {
            if (null != m_clIND780)
                return m_clIND780.IsVariableValid(sVariableID);
            if (null != m_clIND310)
                return m_clIND310.IsVariableValid(sVariableID);
            if (null != m_clIND560)
                return m_clIND560.IsVariableValid(sVariableID);
            if (null != m_clIND130)
                return m_clIND130.IsVariableValid(sVariableID);
            return false;
        }

        /// <summary>
        /// All outputs are preset to empty, zero or false so that the no-model path still assigns
        /// every out parameter.
        /// </summary>
        public bool GetVariableInfo(string sVariableID, 
                                        out string sVariableName, 
                                        out string sDefaultValue, 
                                        out string sJustfication, 
                                        out string sTermType,
                                        out int iTermLength, 
                                        out string sFormType, 
                                        out int iFormLength, 
                                        out bool bVisible, 
										out string sTrigger, 
                                        out string sPermission)
        {
            sVariableName = "";
            sDefaultValue = "";
            sJustfication = "";
            sPermission = "";
            sTermType = "";
            iTermLength = 0;
            sFormType = "";
            iFormLength = 0;
            bVisible = false;
            sTrigger = "";
            // The model's out arguments replace the preset values, so the presets remain only when
            // no model is loaded.
            if (null != m_clIND780)
                return m_clIND780.GetVariableInfo(   sVariableID , 
                                                    out sVariableName, 
                                                    out sDefaultValue, 
                                                    out sJustfication, 
                                                    out sTermType, 
                                                    out iTermLength, 
                                                    out sFormType, 
                                                    out iFormLength, 
                                                    out bVisible,
													out sTrigger,
                                                    out sPermission );
            if (null != m_clIND310)
                return m_clIND310.GetVariableInfo(   sVariableID , 
                                                    out sVariableName, 
                                                    out sDefaultValue, 
                                                    out sJustfication, 
                                                    out sTermType, 
                                                    out iTermLength, 
                                                    out sFormType, 
                                                    out iFormLength, 
                                                    out bVisible,
													out sTrigger,
                                                    out sPermission );
            if (null != m_clIND560)
                return m_clIND560.GetVariableInfo(   sVariableID , 
                                                    out sVariableName, 
                                                    out sDefaultValue, 
                                                    out sJustfication, 
                                                    out sTermType, 
                                                    out iTermLength, 
                                                    out sFormType, 
                                                    out iFormLength, 
                                                    out bVisible,
													out sTrigger,
                                                    out sPermission );
            if (null != m_clIND130)
                return m_clIND130.GetVariableInfo(   sVariableID , 
                                                    out sVariableName, 
                                                    out sDefaultValue, 
                                                    out sJustfication, 
                                                    out sTermType, 
                                                    out iTermLength, 
                                                    out sFormType, 
                                                    out iFormLength, 
                                                    out bVisible,
													out sTrigger,
                                                    out sPermission );
            return false;
        }

        /// <summary>
        /// An ID of the form "name:index" addresses one element of an array variable. For example,
        /// "name:2" becomes name "name" with index 2, and it uses the array overload, which ignores
        /// bDisplayValue.
        /// </summary>
        public string GetCurrentValue(string sVariableID, bool bDisplayValue)
        {
            // All four branches split the ID the same way. Only an ID without a colon passes
            // bDisplayValue on to the model.
            if (null != m_clIND780)
            {
                // IndexOf finds the first colon. "a:b:3" gives name "a" and index text "b:3",
                // which Convert.ToInt32 rejects.
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    // The length is the full ID length minus the name and the colon. With
                    // "name:12", that is 7 - 4 - 1 = 2 characters, giving "12".
                    string sArrayIndex = sVariableID.Substring(nIdx+1, sVariableID.Length - sVarID.Length - 1);
                    // A non-numeric index after the colon makes Convert.ToInt32 throw
                    // FormatException.
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND780.GetCurrentValue(sVarID, index);
                }
                return m_clIND780.GetCurrentValue(sVariableID, bDisplayValue);
            }
            if (null != m_clIND310)
            {
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    string sArrayIndex = sVariableID.Substring(nIdx+1, sVariableID.Length - sVarID.Length - 1);
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND310.GetCurrentValue(sVarID, index);
                }
                return m_clIND310.GetCurrentValue(sVariableID, bDisplayValue);
            }
            if (null != m_clIND560)
            {
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    string sArrayIndex = sVariableID.Substring(nIdx+1, sVariableID.Length - sVarID.Length - 1);
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND560.GetCurrentValue(sVarID, index);
                }
                return m_clIND560.GetCurrentValue(sVariableID, bDisplayValue);
            }
            if (null != m_clIND130)
            {
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    string sArrayIndex = sVariableID.Substring(nIdx+1, sVariableID.Length - sVarID.Length - 1);
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND130.GetCurrentValue(sVarID, index);
                }
                return m_clIND130.GetCurrentValue(sVariableID, bDisplayValue);
            }
            // Empty text with no model loaded, whether or not the ID contains a colon.
            return "";
        }
        
        /// <summary>
        /// Takes a name and index that are already split, so no colon parsing happens on this path.
        /// </summary>
        public string GetCurrentValue(string sVariableID, int nArrayIndex)
        {
            if (null != m_clIND780)
                return m_clIND780.GetCurrentValue(sVariableID, nArrayIndex);
            if (null != m_clIND310)
                return m_clIND310.GetCurrentValue(sVariableID, nArrayIndex);
            if (null != m_clIND560)
                return m_clIND560.GetCurrentValue(sVariableID, nArrayIndex);
            if (null != m_clIND130)
                return m_clIND130.GetCurrentValue(sVariableID, nArrayIndex);

            return "";
        }

        /// <summary>
        /// Returns null, not an empty collection, when no model is loaded, so callers must test
        /// before iterating.
        /// </summary>
        public StringCollection GetRangeValue(string sSharedVar, int nFrom, int nCount)
        {
            if (null != m_clIND780)
                return m_clIND780.GetVariableRange( sSharedVar,nFrom,nCount);
            if (null != m_clIND310)
                return m_clIND310.GetVariableRange( sSharedVar,nFrom,nCount);
            if (null != m_clIND560)
                return m_clIND560.GetVariableRange( sSharedVar,nFrom,nCount);
            if (null != m_clIND130)
                return m_clIND130.GetVariableRange( sSharedVar,nFrom,nCount);
            return null;
        }

        /// <summary>
        /// Forwards to the model's GetEnumRangeValue with the same start and count. It returns null
        /// when no model is loaded.
        /// </summary>
        public StringCollection GetEnumRangeValue(string sSharedVar, int nFrom, int nCount)
        {
            if (null != m_clIND780)
                return m_clIND780.GetEnumRangeValue( sSharedVar,nFrom,nCount);
            if (null != m_clIND310)
                return m_clIND310.GetEnumRangeValue( sSharedVar,nFrom,nCount);
            if (null != m_clIND560)
                return m_clIND560.GetEnumRangeValue( sSharedVar,nFrom,nCount);
            if (null != m_clIND130)
                return m_clIND130.GetEnumRangeValue( sSharedVar,nFrom,nCount);
            return null;
        }

        /// <summary>
        /// The byte id reaches the model unchanged. The result is empty text when no model is
        /// loaded.
        /// </summary>
        public string GetDefaultValue(string sVariableID,byte id)
        {
            if (null != m_clIND780)
                return m_clIND780.GetDefaultValue( sVariableID ,id);
            if (null != m_clIND310)
                return m_clIND310.GetDefaultValue( sVariableID,id );
            if (null != m_clIND560)
                return m_clIND560.GetDefaultValue( sVariableID ,id);
            if (null != m_clIND130)
                return m_clIND130.GetDefaultValue( sVariableID,id );
            return "";
        }

        /// <summary>
        /// Empty text when no model is loaded. Otherwise the model's answer is returned as-is.
        /// </summary>
        public string GetAllValues(string sVariableID)
        {
            if (null != m_clIND780)
                return m_clIND780.GetAllValues( sVariableID  );
            if (null != m_clIND310)
                return m_clIND310.GetAllValues( sVariableID );
            if (null != m_clIND560)
                return m_clIND560.GetAllValues( sVariableID );
            if (null != m_clIND130)
                return m_clIND130.GetAllValues( sVariableID );
            return "";
        }

        /// <summary>
        /// With no model loaded, every value is accepted.
        /// </summary>
        public bool ValidateData(string sForm, string sVariableID, string sValue)
        {
            if (null != m_clIND780)
                return m_clIND780.ValidateData(sForm, sVariableID, sValue);
            if (null != m_clIND310)
                return m_clIND310.ValidateData(sForm, sVariableID, sValue);
            if (null != m_clIND560)
                return m_clIND560.ValidateData(sForm, sVariableID, sValue);
            if (null != m_clIND130)
                return m_clIND130.ValidateData(sForm, sVariableID, sValue);
            return true;
        }

        /// <summary>
        /// False with no model loaded, meaning nothing was stored.
        /// </summary>
        public bool SetVariable(string sVariableID, int nArrayIndex, string sValue)
        {
            if (null != m_clIND780)
                return m_clIND780.SetVariable(  sVariableID , nArrayIndex ,sValue);
            if (null != m_clIND310)
                return m_clIND310.SetVariable(  sVariableID , nArrayIndex ,sValue);
            if (null != m_clIND560)
                return m_clIND560.SetVariable(  sVariableID , nArrayIndex ,sValue);
            if (null != m_clIND130)
                return m_clIND130.SetVariable(  sVariableID , nArrayIndex ,sValue);
            return false;
        }

        /// <summary>
        /// Uses the same "name:index" split as GetCurrentValue. An ID with a colon goes to the
        /// indexed SetVariable, and an ID without one goes to the plain SetVariable.
        /// </summary>
        public bool SetVariable(string sVariableID, string sValue)
        {
            // For example, ID "name:3" with value "5" becomes SetVariable("name", 3, "5") on the
            // model. A non-numeric index throws FormatException.
            if (null != m_clIND780)
            {
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    string sArrayIndex = sVariableID.Substring(nIdx + 1, sVariableID.Length - sVarID.Length - 1);
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND780.SetVariable(sVarID, index, sValue);
                }

                // Without a colon, the model's two-argument overload is called, not the indexed
                // one with index 0.
                return m_clIND780.SetVariable(sVariableID , sValue);
            }
            if (null != m_clIND310)
            {
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    string sArrayIndex = sVariableID.Substring(nIdx + 1, sVariableID.Length - sVarID.Length - 1);
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND310.SetVariable(sVarID, index, sValue);
                }
                return m_clIND310.SetVariable(sVariableID, sValue );
            }
            if (null != m_clIND560)
            {
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    string sArrayIndex = sVariableID.Substring(nIdx + 1, sVariableID.Length - sVarID.Length - 1);
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND560.SetVariable(sVarID, index, sValue);
                }
                return m_clIND560.SetVariable(sVariableID, sValue);
            }
            if (null != m_clIND130)
            {
                int nIdx = sVariableID.IndexOf(":");
                if (nIdx >= 0) // array of SharedVariables
                {
                    string sVarID = sVariableID.Substring(0, nIdx);
                    string sArrayIndex = sVariableID.Substring(nIdx + 1, sVariableID.Length - sVarID.Length - 1);
                    int index = Convert.ToInt32(sArrayIndex);
                    return m_clIND130.SetVariable(sVarID, index, sValue);
                }
                return m_clIND130.SetVariable(sVariableID, sValue);
            }
            return false;
        }

        /// <summary>
        /// Clears the pending updates on the loaded model. No file is read here.
        /// </summary>
        public void LoadDefaultValues()
        {
            if (null != m_clIND780)
                m_clIND780.ClearUpdateValues();
            else if (null != m_clIND310)
                m_clIND310.ClearUpdateValues();
            else if (null != m_clIND560)
                m_clIND560.ClearUpdateValues();
            else if (null != m_clIND130)
                m_clIND130.ClearUpdateValues();
        }

        /// <summary>
        /// False with no model loaded, and no file is opened.
        /// </summary>
        public bool ReadFromDataXML(string sFileName)
        {
            if (null != m_clIND780)
                return m_clIND780.ReadFromDataXML(sFileName);
            if (null != m_clIND310)
                return m_clIND310.ReadFromDataXML(sFileName);
            if (null != m_clIND560)
                return m_clIND560.ReadFromDataXML(sFileName);
            if (null != m_clIND130)
                return m_clIND130.ReadFromDataXML(sFileName);
            return false;
        }

        /// <summary>
        /// With no model loaded this reports success, even though nothing was written.
        /// </summary>
        public bool WriteToDataXML(string sFileName)
        {
            if (null != m_clIND780)
                return m_clIND780.WriteToDataXML(sFileName);
            if (null != m_clIND310)
                return m_clIND310.WriteToDataXML(sFileName);
            if (null != m_clIND560)
                return m_clIND560.WriteToDataXML(sFileName);
            if (null != m_clIND130)
                return m_clIND130.WriteToDataXML(sFileName);
            return true;
        }

        /// <summary>
        /// Reads the Communication, Serial and Ethernet tables from the decrypted product file.
        /// Each table must hold at least one row, because row 0 is read directly. A missing table,
        /// a missing column or a non-boolean text throws.
        /// </summary>
        bool GetCommunicationDetails()
        {
            DataTable dt;
            string szPortSettings;
            int i, j;
	
            dt = m_dsProductXML.Tables["Communication"];
            // Convert.ToBoolean accepts "True" or "False" in any letter case. Text such as "1" or
            // "yes" throws FormatException.
            LoginRequired = Convert.ToBoolean(dt.Rows[0]["RequireLogin"].ToString());			
            IsEthernetDefault = Convert.ToBoolean(dt.Rows[0]["EthernetDefault"].ToString());

            // Serial
            dt = m_dsProductXML.Tables["Serial"];
            // The Serial table is read whether or not the Communication table said Ethernet is the
            // default.
            SerialEnabled = Convert.ToBoolean(dt.Rows[0]["Enabled"].ToString());
            SerialConfigurable = Convert.ToBoolean(dt.Rows[0]["Configurable"].ToString());
            if (SerialEnabled)
            {
                // Settings has the layout COMn:baud,data,parity,stop, the same layout
                // SetCommunicationDetails writes. For example, "COM1:9600,8,N,1" gives port 1,
                // baud 9600, 8 data bits, parity 'N' and 1 stop bit.
                szPortSettings = dt.Rows[0]["Settings"].ToString();
                
                // i marks where the current field starts, and j the delimiter that ends it.
                i = 0;
                // A settings string without a colon ends parsing with false. The fields already
                // read stay in place, and Handshake, StringFrame and the Ethernet table are left
                // unread.
                j = szPortSettings.IndexOf(':');
                if (j == -1)
                    return false;
                // Only the single character before the colon is taken as the port number, so ports
                // 0 to 9 fit and "COM12:" would read as 2. A colon at position 0 makes Substring
                // throw.
                m_iPortNumber = Convert.ToInt16(szPortSettings.Substring(j - 1, 1));
                // Port numbers outside 0 to 4 stop parsing with false. The out-of-range value is
                // already stored in m_iPortNumber at this point.
                if ((m_iPortNumber < 0) || (m_iPortNumber > 4 ))
                    return false;
                // For "COM1:9600,8,N,1" the colon is at 4, so i becomes 5, the start of the baud
                // text.
                i = j + 1;

                // In that example j is 9, so the baud text is Substring(5, 4), which gives "9600".
                j = szPortSettings.IndexOf(',', i);
                if (j == -1)
                    return false;
                // The baud rate is the text between the colon and the next comma.
                m_iBaudRate = Convert.ToInt32(szPortSettings.Substring(i, j - i));
                i = j + 1;

                // Next, i is 10 and j is 11, so the data-bits text is "8".
                j = szPortSettings.IndexOf(',', i);
                if (j == -1)
                    return false;
                // Convert.ToByte throws OverflowException above 255 and FormatException for
                // non-digit text.
                m_iDataBits =  Convert.ToByte(szPortSettings.Substring(i, j - i));
                i = j + 1;
                
                // Next, i is 12 and j is 13, so the parity field is "N".
                j = szPortSettings.IndexOf(',', i);
                if (j == -1)
                    return false;
                char[] cValues = new char[2];
                // Only the first character of the parity field is kept. An empty field, as in
                // "9600,8,,1", throws IndexOutOfRangeException.
                cValues = szPortSettings.Substring(i,j-i).ToCharArray();
                m_cParity = cValues[0];
                // i becomes 14, the start of the stop-bits text "1".
                i = j + 1;

                // The stop bits are the remainder after the last comma parsed. A trailing extra
                // field would make Convert.ToByte fail.
                m_iStopBits = Convert.ToByte(szPortSettings.Substring(i));

                // These columns are read only when serial is enabled and the Settings text parsed
                // without an early return.
                m_sHandshake = dt.Rows[0]["Handshake"].ToString();
                m_sStringFrame = dt.Rows[0]["StringFrame"].ToString();

                // Only this flag reaches SerialParamsChangeable. A non-boolean text throws
                // FormatException.
                m_bAlterSerialSettings = Convert.ToBoolean(dt.Rows[0]["ChangeSettings"].ToString());
				// Read only here and returned by COMPortDownloadSettings. SetCommunicationDetails
				// does not write it back.
				m_sDldComPortSettings = dt.Rows[0]["Download"].ToString();
            }
        
            // Ethernet
            dt = m_dsProductXML.Tables["Ethernet"];
            // The Ethernet table is reached only if the serial block did not return false first.
            EthernetEnabled = Convert.ToBoolean(dt.Rows[0]["Enabled"].ToString());
            EthernetConfigurable = Convert.ToBoolean(dt.Rows[0]["Configurable"].ToString());

            if (EthernetEnabled)
            {
                m_sIPAddress = dt.Rows[0]["IPAddress"].ToString();
                // A non-numeric Port value throws FormatException, which leaves the remaining
                // Ethernet fields unread.
                m_iEthernetPortNumber = Convert.ToInt32(dt.Rows[0]["Port"].ToString());
                // When both interfaces are enabled, the Ethernet StringFrame replaces the one just
                // read from the Serial table.
                m_sStringFrame = dt.Rows[0]["StringFrame"].ToString();
                m_bAlterEthernetSettings = Convert.ToBoolean(dt.Rows[0]["ChangeSettings"].ToString());
                m_sDldEthernetSettings = dt.Rows[0]["Download"].ToString();
            }
            // True means all three tables were read. The early false returns above leave some
            // fields holding older values.
            return true;
        }

        /// <summary>
        /// Writes the current serial and Ethernet fields back into the dataset and re-encrypts the
        /// whole product file in place. Only enabled interfaces are written. Any exception is
        /// logged to the console and the file may be left unchanged.
        /// </summary>
        public void SetCommunicationDetails()
        {
            // Everything, including the encryption, runs inside this try, so no exception leaves
            // the method.
            try
            {
                DataTable dt;
                string sPortSettings;
                string szFullPath;

                // Ethernet is written before Serial. When both interfaces are enabled, both tables
                // receive the same m_sStringFrame.
                if (m_bEthernetEnabled)
                {
                    dt = m_dsProductXML.Tables["Ethernet"];
                    // This also needs the Ethernet table to have a row 0, as the parser does.
                    dt.Rows[0]["IPAddress"] = m_sIPAddress;
                    // The port is stored as an integer and the flag as a bool. Both read back
                    // through ToString and Convert as GetCommunicationDetails expects.
                    dt.Rows[0]["Port"] = m_iEthernetPortNumber;
                    dt.Rows[0]["StringFrame"] = m_sStringFrame;
                    dt.Rows[0]["ChangeSettings"] = m_bAlterEthernetSettings;
                    // AcceptChanges marks the rows as unchanged. The new values stay in the
                    // dataset and are encrypted below.
                    dt.AcceptChanges();
                }
                if (m_bSerialEnabled)
                {
                    dt = m_dsProductXML.Tables["Serial"];
                    // Produces the same layout the parser reads. Port 1, 9600 baud, 8 data bits,
                    // parity 'N' and 1 stop bit give "COM1:9600,8,N,1". A port number above 9
                    // would not read back, since the parser takes one digit.
                    sPortSettings = String.Format("COM{0}:{1},{2},{3},{4}", m_iPortNumber, m_iBaudRate,m_iDataBits,m_cParity,m_iStopBits);
                    // Only one digit after COM is read back, so port 12 would be written here but
                    // read as 2 on the next load.
                    dt.Rows[0]["Settings"] = sPortSettings;
                    dt.Rows[0]["Handshake"] = m_sHandshake;
                    dt.Rows[0]["StringFrame"] = m_sStringFrame;
                    dt.AcceptChanges();
                }
                // Only EthernetDefault is written to this table. RequireLogin keeps its loaded
                // value, and no AcceptChanges is called here.
                dt = m_dsProductXML.Tables["Communication"];
                // IsEthernetDefault is always written, even when neither interface is enabled.
                dt.Rows[0]["EthernetDefault"] = IsEthernetDefault;

                // Rebuilt from the current ProductPath and ProductFile, which may differ from the
                // path used at load time.
                szFullPath = m_sPdtPath + "\\" + m_sPdtXML;
                // This overwrites the file named by ProductPath and ProductFile. That file must be
                // the one loaded, or another product's file gets replaced.
                SecurityUtils.EncryptFile(m_dsProductXML, szFullPath);
            }
            catch (Exception e2)
            {
                // Only the message text is printed. The method returns void, so the caller gets no
                // failure signal.
                Console.WriteLine("BladeProduct - SetCommunicationDetails() " + e2.Message);
            }
        }

        ///////////////////////////////////////////////////////
        //              Serial properties
        ///////////////////////////////////////////////////////
        public bool SerialParamsChangeable
        {
            // Read-only here. The value changes only when GetCommunicationDetails reloads it from
            // the product file.
            get { return m_bAlterSerialSettings; }
        }

        /// <summary>
        /// A value outside 0 to 4 is kept and saved. The next GetCommunicationDetails rejects it
        /// and returns false.
        /// </summary>
        public short SerialPortNumber
        {
            get { return m_iPortNumber; }
            set { m_iPortNumber = value; }
        }

        /// <summary>
        /// Stored and saved as the field after the colon. ConnectionInfo shows it for serial links.
        /// </summary>
        public int BaudRate
        {
            get { return m_iBaudRate; }
            set { m_iBaudRate = value; }
        }

        /// <summary>
        /// A byte, so saved values read back through Convert.ToByte without change.
        /// </summary>
        public byte DataBits
        {
            get { return m_iDataBits; }
            set { m_iDataBits = value; }
        }

        public byte StopBits
        {
            get { return m_iStopBits; }
            set { m_iStopBits = value; }
        }

        /// <summary>
        /// Saved as the character itself in the Settings text. A comma here would shift every
        /// following field when read back.
        /// </summary>
        public char Parity
        {
            get { return m_cParity; }
            set { m_cParity = value; }
        }

        ///////////////////////////////////////////////////////
        //              Ethernet properties
        ///////////////////////////////////////////////////////
        public bool EthernetParamsChangeable
        {
            // Read-only here. It reflects the Ethernet table's ChangeSettings column as last
            // loaded.
            get { return m_bAlterEthernetSettings; }
        }

        /// <summary>
        /// Setting the address also sets ServerName on the loaded model, so the next connection
        /// uses it. With no model loaded, only the field changes.
        /// </summary>
        public string IPAddress
        {
            get { return m_sIPAddress; }
            set 
            { 
                // The field always keeps the value, so later reads and SetCommunicationDetails see
                // it even when no model took it.
                m_sIPAddress = value; 
                ServerName = value;
            }
        }

        /// <summary>
        /// Saved as an integer to the Ethernet table's Port column when Ethernet is enabled.
        /// </summary>
        public int EthernetPortNumber
        {
            get { return m_iEthernetPortNumber; }
            set { m_iEthernetPortNumber = value; }
        }
   
        //////////////////////////////
        //  Other properties
        //////////////////////////////
        public bool LoginRequired
        {
            // Loaded from RequireLogin. A value set here is not saved by SetCommunicationDetails.
            get { return m_bLoginRequired; }
            set { m_bLoginRequired = value; }
        }

        public bool IsEthernetDefault
        {
            // Written to the Communication table on every SetCommunicationDetails call, whichever
            // interfaces are enabled.
            get { return m_bIsEthernetDefault; }
            set { m_bIsEthernetDefault = value; }
        }

        //-----SecurityEnhance------
        public string UserName
        {
            // Held here only. Nothing in this class passes it to the model.
            get { return m_sUserName; }
            set { m_sUserName = value; }
        }

        public string Password
        {
            get { return m_sPassword; }
            set { m_sPassword = value; }
        }
        //--End SecurityEnhance----

        public bool ProcessDataFromTerminal(byte[] byData, int iLen)
        {
            // The buffer and iLen go to the model unchanged. The result is false with no model
            // loaded.
            if (null != m_clIND780)
                return m_clIND780.ProcessDataFromTerminal(byData, iLen);
            if (null != m_clIND310)
                return m_clIND310.ProcessDataFromTerminal(byData, iLen);
            if (null != m_clIND560)
                return m_clIND560.ProcessDataFromTerminal(byData, iLen);
            if (null != m_clIND130)
                return m_clIND130.ProcessDataFromTerminal(byData, iLen);

            return false;
        }

        /// <summary>
        /// Bytes from the wrapper go to the main window's terminal connection as the full array.
        /// </summary>
        private void evtOnSendBytes(byte[] byData, int iLen)
        {
            // iLen is not used, so the whole array is sent whatever length the model passed.
            m_fBladeMain.SendToTerminal(byData);
        }

        private void evtOnSendString(string sData)
        {
            // Strings use the parent form's string overload of SendToTerminal. A null parent
            // throws here.
            m_fBladeMain.SendToTerminal(sData);
        }

        /// <summary>
        /// Always answers with an empty string, whatever is requested.
        /// </summary>
        private string evtOnGetMultilingualComboValues(string sData)
        {
            return "";
        }

        /// <summary>
        /// False with no model loaded, so nothing counts as unsaved.
        /// </summary>
        public bool IsDataModified()
        {
            if (null != m_clIND780)
                return m_clIND780.IsDataModified();
            if (null != m_clIND310)
                return m_clIND310.IsDataModified();
            if (null != m_clIND560)
                return m_clIND560.IsDataModified();
            if (null != m_clIND130)
                return m_clIND130.IsDataModified();
            return false;
        }

        //--------------------
        // Terminal Talk
        //--------------------
        private bool evtOnProductTalk(int iID, string sData)
        {
            // The return value matters only to the Yes/No case. Every other code, known or
            // unknown, returns true.
            switch(iID)
            {
                case (int)BladeProduct.enumProductTalkID.MSGID_ERR_OK:
                    // sData must hold a decimal number, which GetMessage turns into text.
                    // Non-numeric data throws FormatException inside this handler.
                    MessageBox.Show(  m_fBladeMain.GetMessage(Convert.ToInt32(sData, 10)),
                                    m_szCaption, MessageBoxButtons.OK,MessageBoxIcon.Stop);
                    break;

                case (int)BladeProduct.enumProductTalkID.MSGID_INFO_OK:
                    MessageBox.Show(  m_fBladeMain.GetMessage(Convert.ToInt32(sData, 10)),
                                    m_szCaption, MessageBoxButtons.OK,MessageBoxIcon.Information);
                    break;

                // The Yes or No choice made in this box is returned to the wrapper.
                case (int)BladeProduct.enumProductTalkID.MSGID_ERR_YESNO:
                    return MessageBox.Show( m_fBladeMain.GetMessage(Convert.ToInt32(sData, 10)),
                                    m_szCaption, MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes;

                case (int)BladeProduct.enumProductTalkID.MSGSTR_ERR_OK:
                    MessageBox.Show(sData, m_szCaption, MessageBoxButtons.OK,MessageBoxIcon.Stop);
                    break;

                // Codes 11 and 12 update the main window's port status text. Code 11 shows the
                // text as given, and code 12 looks up a message number. They are not members of
                // enumProductTalkID.
                case 11:
                    // The text goes straight into the parent's PortStatus control, with no lookup.
                    m_fBladeMain.PortStatus.Text = sData;
                    break;

                case 12:
                    m_fBladeMain.PortStatus.Text = m_fBladeMain.GetMessage(Convert.ToInt32(sData, 10));
                    break;
                
                // Unknown codes, including MSGSTR_STATUS and MSGID_STATUS, are ignored.
                default :
                
                  break;
            }
            return true;
        }

        public bool ClearValues(System.Collections.Specialized.StringCollection VariableCollect)
        {

            // A null or empty list returns false before any model is called.
            if( (null == VariableCollect) || (VariableCollect.Count < 1) )
                return false;

            // The three models that take a list receive the caller's collection itself.
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction("ClearValues", VariableCollect);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction("ClearValues", VariableCollect);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction("ClearValues", VariableCollect);
            // IND130 receives no variable list, so it gets null instead of the collection.
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction("ClearValues", null);
            // Reached only with a non-empty list and no model loaded. It reports success although
            // nothing ran.
            return true;
        }

        /// <summary>
        /// Unlike ClearValues, there is no check for a null or empty list here. IND130 again
        /// receives null.
        /// </summary>
        public bool ResetScale(System.Collections.Specialized.StringCollection VariableCollect)
        {
            // A null list is forwarded unchanged to the first three models.
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction("ResetScale", VariableCollect);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction("ResetScale", VariableCollect);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction("ResetScale", VariableCollect);
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction("ResetScale", null);
            return false;
        }

        public bool ResetApplication()
        {
            // The reset commands below differ only in the function name given to InvokeFunction.
            // None of them passes a list, and each returns false with no model.
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction("ResetApplication", null);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction("ResetApplication", null);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction("ResetApplication", null);
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction("ResetApplication", null);
            return false;
        }

        /// <summary>
        /// Same pattern with "ResetTerminal".
        /// </summary>
        public bool ResetTerminal()
        {
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction("ResetTerminal", null);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction("ResetTerminal", null);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction("ResetTerminal", null);
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction("ResetTerminal", null);
            return false;
        }

        /// <summary>
        /// Same pattern with "ResetCommunication".
        /// </summary>
        public bool ResetCommunication()
        {
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction("ResetCommunication", null);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction("ResetCommunication", null);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction("ResetCommunication", null);
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction("ResetCommunication", null);
            return false;
        }

        /// <summary>
        /// Same pattern with "ResetMaintenance".
        /// </summary>
        public bool ResetMaintenance()
        {
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction("ResetMaintenance", null);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction("ResetMaintenance", null);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction("ResetMaintenance", null);
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction("ResetMaintenance", null);
            return false;
        }

        /// <summary>
        /// Same pattern with "ResetAll". The name reaches the model unchanged.
        /// </summary>
        public bool ResetAll()
        {
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction("ResetAll", null);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction("ResetAll", null);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction("ResetAll", null);
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction("ResetAll", null);
            return false;
        }

        /// <summary>
        /// Reads and writes the loaded model's server name. There is no local copy, so a value set
        /// before a model is loaded is lost.
        /// </summary>
        public string ServerName
        {
            // Empty text with no model loaded, even after IPAddress was set.
            get 
            {
                if (null != m_clIND780)
                    return m_clIND780.ServerName;
                if (null != m_clIND310)
                    return m_clIND310.ServerName;
                if (null != m_clIND560)
                    return m_clIND560.ServerName;
                if (null != m_clIND130)
                    return m_clIND130.ServerName;
                return "";
            }
            set 
            { 
                if (null != m_clIND780)
                    m_clIND780.ServerName = value;
                else if (null != m_clIND310)
                    m_clIND310.ServerName = value;
                else if (null != m_clIND560)
                    m_clIND560.ServerName = value;
                else if (null != m_clIND130)
                    m_clIND130.ServerName = value;
            }
        }

        /// <summary>
        /// False when no model is loaded. ProductVersion and ConnectionInfo both rely on this.
        /// </summary>
        public bool TerminalConnected
        {
            // The getter forwards the model's own flag. The setter below changes the model's flag,
            // not anything held here.
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.TerminalConnected;
                if (null != m_clIND310)
                    return m_clIND310.TerminalConnected;
                if (null != m_clIND560)
                    return m_clIND560.TerminalConnected;
                if (null != m_clIND130)
                    return m_clIND130.TerminalConnected;
                return false;
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.TerminalConnected = value;
                else if (null != m_clIND310)
                    m_clIND310.TerminalConnected = value;
                else if (null != m_clIND560)
                    m_clIND560.TerminalConnected = value;
                else if (null != m_clIND130)
                    m_clIND130.TerminalConnected = value;
            }
        }

        /// <summary>
        /// These date, user, checksum and version properties keep no local copy. Their getters
        /// return empty text and their setters do nothing when no model is loaded.
        /// </summary>
        public string CreatedDate
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.CreatedDate;
                if (null != m_clIND310)
                    return m_clIND310.CreatedDate;
                if (null != m_clIND560)
                    return m_clIND560.CreatedDate;
                if (null != m_clIND130)
                    return m_clIND130.CreatedDate;
                return "";
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.CreatedDate = value;
                else if (null != m_clIND310)
                    m_clIND310.CreatedDate = value;
                else if (null != m_clIND560)
                    m_clIND560.CreatedDate = value;
                else if (null != m_clIND130)
                    m_clIND130.CreatedDate = value;
            }
        }

        public string ModifiedDate
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.ModifiedDate;
                if (null != m_clIND310)
                    return m_clIND310.ModifiedDate;
                if (null != m_clIND560)
                    return m_clIND560.ModifiedDate;
                if (null != m_clIND130)
                    return m_clIND130.ModifiedDate;
                return "";
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.ModifiedDate = value;
                else if (null != m_clIND310)
                    m_clIND310.ModifiedDate = value;
                else if (null != m_clIND560)
                    m_clIND560.ModifiedDate = value;
                else if (null != m_clIND130)
                    m_clIND130.ModifiedDate = value;
            }
        }

        public string User
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.User;
                if (null != m_clIND310)
                    return m_clIND310.User;
                if (null != m_clIND560)
                    return m_clIND560.User;
                if (null != m_clIND130)
                    return m_clIND130.User;
                return "";
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.User = value;
                else if (null != m_clIND310)
                    m_clIND310.User = value;
                else if (null != m_clIND560)
                    m_clIND560.User = value;
                else if (null != m_clIND130)
                    m_clIND130.User = value;
            }
        }

        public string CheckSum
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.CheckSum;
                if (null != m_clIND310)
                    return m_clIND310.CheckSum;
                if (null != m_clIND560)
                    return m_clIND560.CheckSum;
                if (null != m_clIND130)
                    return m_clIND130.CheckSum;
                return "";
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.CheckSum = value;
                else if (null != m_clIND310)
                    m_clIND310.CheckSum = value;
                else if (null != m_clIND560)
                    m_clIND560.CheckSum = value;
                else if (null != m_clIND130)
                    m_clIND130.CheckSum = value;
            }
        }

        public string SavedFileVersion
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.SavedFileVersion;
                if (null != m_clIND310)
                    return m_clIND310.SavedFileVersion;
                if (null != m_clIND560)
                    return m_clIND560.SavedFileVersion;
                if (null != m_clIND130)
                    return m_clIND130.SavedFileVersion;
                return "";
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.SavedFileVersion = value;
                else if (null != m_clIND310)
                    m_clIND310.SavedFileVersion = value;
                else if (null != m_clIND560)
                    m_clIND560.SavedFileVersion = value;
                else if (null != m_clIND130)
                    m_clIND130.SavedFileVersion = value;
            }
        }

        /// <summary>
        /// IND130 is not consulted for the login user, the access level or the access limit, so
        /// with IND130 loaded they return their fallback values.
        /// </summary>
        public string LoginUserName
        {
            get
            {
                // Reads the model's m_sUserName field directly, not this class's UserName
                // property.
                if (null != m_clIND780)
                    return m_clIND780.m_sUserName;
                if (null != m_clIND310)
                    return m_clIND310.m_sUserName;
                if (null != m_clIND560)
                    return m_clIND560.m_sUserName;
                return "";
            }
        }

        public string AccessLevel
        {
            get
            {
                // Empty text with IND130 or no model loaded.
                if (null != m_clIND780)
                    return m_clIND780.AccessLevel;
                if (null != m_clIND310)
                    return m_clIND310.AccessLevel;
                if (null != m_clIND560)
                    return m_clIND560.AccessLevel;
                return "";
            }
        }

        public byte AccessLimit
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.AccessLimit;
                if (null != m_clIND310)
                    return m_clIND310.AccessLimit;
                if (null != m_clIND560)
                    return m_clIND560.AccessLimit;
                // The fallback limit is 4, both with no model loaded and with IND130.
                return 4;
            }
        }

        /// <summary>
        /// False with no model loaded. The setter then does nothing.
        /// </summary>
        public bool IsTerminalReady
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.IsTerminalReady;
                if (null != m_clIND310)
                    return m_clIND310.IsTerminalReady;
                if (null != m_clIND560)
                    return m_clIND560.IsTerminalReady;
                if (null != m_clIND130)
                    return m_clIND130.IsTerminalReady;
                return false;
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.IsTerminalReady = value;
                else if (null != m_clIND310)
                    m_clIND310.IsTerminalReady = value;
                else if (null != m_clIND560)
                    m_clIND560.IsTerminalReady = value;
                else if (null != m_clIND130)
                    m_clIND130.IsTerminalReady = value;
            }
        }

        /// <summary>
        /// False with no model loaded, meaning no disconnect was made.
        /// </summary>
        public bool DisconnectFromTerminal()
        {
            if (null != m_clIND780)
                return m_clIND780.DisconnectFromTerminal();
            if (null != m_clIND310)
                return m_clIND310.DisconnectFromTerminal();
            if (null != m_clIND560)
                return m_clIND560.DisconnectFromTerminal();
            if (null != m_clIND130)
                return m_clIND130.DisconnectFromTerminal();
            return false;
        }

        /// <summary>
        /// The general form of the named commands above, taking any function name and list. It
        /// returns false with no model.
        /// </summary>
        public bool InvokeFunction(string sFunc, StringCollection sColl)
        {
            if (null != m_clIND780)
                return m_clIND780.InvokeFunction(sFunc, sColl);
            if (null != m_clIND310)
                return m_clIND310.InvokeFunction(sFunc, sColl);
            if (null != m_clIND560)
                return m_clIND560.InvokeFunction(sFunc, sColl);
            if (null != m_clIND130)
                return m_clIND130.InvokeFunction(sFunc, sColl);
            return false;
        }

        /// <summary>
        /// Calls the model's OnUnloadForm. True with no model loaded, so the form may close.
        /// </summary>
        public bool UnloadForm(string sName)
        {
            if (null != m_clIND780)
                return m_clIND780.OnUnloadForm(sName);
            if (null != m_clIND310)
                return m_clIND310.OnUnloadForm(sName);
            if (null != m_clIND560)
                return m_clIND560.OnUnloadForm(sName);
            if (null != m_clIND130)
                return m_clIND130.OnUnloadForm(sName);
            return true;
        }

        /// <summary>
        /// No effect when no model is loaded.
        /// </summary>
        public void AfterTerminalConnect()
        {
            if (null != m_clIND780)
                m_clIND780.AfterTerminalConnect();
            else if (null != m_clIND310)
                m_clIND310.AfterTerminalConnect();
            else if (null != m_clIND560)
                m_clIND560.AfterTerminalConnect();
            else if (null != m_clIND130)
                m_clIND130.AfterTerminalConnect();
        }

        /// <summary>
        /// The table is passed by ref, so the model may replace the caller's DataTable. The result
        /// is false with no model.
        /// </summary>
        public bool LoadDataTable(string sTable, string sFileName, ref System.Data.DataTable dTable)
        {
            if (null != m_clIND780)
                return m_clIND780.LoadDataTable(sTable, sFileName, ref dTable);
            if (null != m_clIND310)
                return m_clIND310.LoadDataTable(sTable, sFileName, ref dTable);
            if (null != m_clIND560)
                return m_clIND560.LoadDataTable(sTable, sFileName, ref dTable);
            if (null != m_clIND130)
                return m_clIND130.LoadDataTable(sTable, sFileName, ref dTable);
            return false;
        }

        /// <summary>
        /// No effect when no model is loaded.
        /// </summary>
        public void UpdateTable(string sTable)
        {
            if (null != m_clIND780)
                m_clIND780.UpdateTable(sTable);
            else if (null != m_clIND310)
                m_clIND310.UpdateTable(sTable);
            else if (null != m_clIND560)
                m_clIND560.UpdateTable(sTable);
            else if (null != m_clIND130)
                m_clIND130.UpdateTable(sTable);
        }

        /// <summary>
        /// No effect when no model is loaded.
        /// </summary>
        public void ReadAllFromTerminal()
        {
            if (null != m_clIND780)
                m_clIND780.ReadAllFromTerminal();
            else if (null != m_clIND310)
                m_clIND310.ReadAllFromTerminal();
            else if (null != m_clIND560)
                m_clIND560.ReadAllFromTerminal();
            else if (null != m_clIND130)
                m_clIND130.ReadAllFromTerminal();
        }

        /// <summary>
        /// The file name reaches the model unchanged, and nothing happens when no model is loaded.
        /// </summary>
        public void WriteAllToTerminal(string sWriteFile)
        {
            if (null != m_clIND780)
                m_clIND780.WriteAllToTerminal(sWriteFile);
            else if (null != m_clIND310)
                m_clIND310.WriteAllToTerminal(sWriteFile);
            else if (null != m_clIND560)
                m_clIND560.WriteAllToTerminal(sWriteFile);
            else if (null != m_clIND130)
                m_clIND130.WriteAllToTerminal(sWriteFile);
        }

        /// <summary>
        /// Forwards to the model's GetDataTable with the same table ID and file. It returns null
        /// with no model.
        /// </summary>
        public System.Data.DataTable GetPrintDataTable(int TableID, string szFileName)
        {
            if (null != m_clIND780)
                return m_clIND780.GetDataTable(TableID, szFileName);
            if (null != m_clIND310)
                return m_clIND310.GetDataTable(TableID, szFileName);
            if (null != m_clIND560)
                return m_clIND560.GetDataTable(TableID, szFileName);
            if (null != m_clIND130)
                return m_clIND130.GetDataTable(TableID, szFileName);

            return null;
        }

        /// <summary>
        /// The report tree path is fixed as PrintReportTree.xml under ProductPath, for example
        /// C:\P\PrintReportTree.xml.
        /// </summary>
        public string GetPrintReportTreePath()
        {
            // No trailing-backslash check is made, so ProductPath "C:\P\" gives
            // C:\P\\PrintReportTree.xml.
            return (ProductPath + "\\PrintReportTree.xml");
        }

        /// <summary>
        /// Returns the stored array itself. It is null until ProductCount is set.
        /// </summary>
        public int[] TemplateProducts
        {
            get { return m_nTemplateProducts; }
        }

        /// <summary>
        /// With no model loaded, the login counts as completed.
        /// </summary>
        public bool LoginCompleted
        {
            get
            {
                // The summary's true fallback applies only when all four fields are null.
                if (null != m_clIND780)
                    return m_clIND780.LoginCompleted;
                if (null != m_clIND310)
                    return m_clIND310.LoginCompleted;
                if (null != m_clIND560)
                    return m_clIND560.LoginCompleted;
                if (null != m_clIND130)
                    return m_clIND130.LoginCompleted;
                return true;
            }
        }

        /// <summary>
        /// Comes from the model, not from CurrentProduct. It is empty text with no model loaded.
        /// </summary>
        public string ProductName
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.ProductName;
                if (null != m_clIND310)
                    return m_clIND310.ProductName;
                if (null != m_clIND560)
                    return m_clIND560.ProductName;
                if (null != m_clIND130)
                    return m_clIND130.ProductName;
                return "";
            }
        }

        /// <summary>
        /// The user name reaches the model unchanged. The result is empty text with no model.
        /// </summary>
        public string GetAccessRights(string sUserName)
        {
            if (null != m_clIND780)
                return m_clIND780.GetAccessRights(sUserName);
            if (null != m_clIND310)
                return m_clIND310.GetAccessRights(sUserName);
            if (null != m_clIND560)
                return m_clIND560.GetAccessRights(sUserName);
            if (null != m_clIND130)
                return m_clIND130.GetAccessRights(sUserName);
            return "";
        }

        /// <summary>
        /// Returns 0 with no model loaded, which PacName shows as "None".
        /// </summary>
        public int PacSelected
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.PacSelected;
                if (null != m_clIND310)
                    return m_clIND310.PacSelected;
                if (null != m_clIND560)
                    return m_clIND560.PacSelected;
                if (null != m_clIND130)
                    return m_clIND130.PacSelected;
                return 0;
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.PacSelected = value;
                else if (null != m_clIND310)
                    m_clIND310.PacSelected = value;
                else if (null != m_clIND560)
                    m_clIND560.PacSelected = value;
                else if (null != m_clIND130)
                    m_clIND130.PacSelected = value;
            }
        }

        /// <summary>
        /// Null with no model loaded.
        /// </summary>
        public System.Data.DataTable GetTemplateTable()
        {
            if (null != m_clIND780)
                return m_clIND780.GetTemplateTable();
            if (null != m_clIND310)
                return m_clIND310.GetTemplateTable();
            if (null != m_clIND560)
                return m_clIND560.GetTemplateTable();
            if (null != m_clIND130)
                return m_clIND130.GetTemplateTable();
            return null;
        }

        /// <summary>
        /// Empty until a load finds serial enabled, and then the Serial table's Download column.
        /// </summary>
        public string COMPortDownloadSettings
        {
            get { return m_sDldComPortSettings; }
        }

        /// <summary>
        /// Empty until a load finds Ethernet enabled, and then the Ethernet table's Download
        /// column.
        /// </summary>
        public string EthernetDownloadSettings
        {
            get { return m_sDldEthernetSettings; }
        }

        /// <summary>
        /// With no model loaded, this reports an Ethernet connection.
        /// </summary>
        public bool IsEthernetConnection
        {
            // Also chooses the Ethernet or serial text in ConnectionInfo.
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.IsEthernetConnection;
                if (null != m_clIND310)
                    return m_clIND310.IsEthernetConnection;
                if (null != m_clIND560)
                    return m_clIND560.IsEthernetConnection;
                if (null != m_clIND130)
                    return m_clIND130.IsEthernetConnection;
                return true;
            }
            set
            {
                if (null != m_clIND780)
                    m_clIND780.IsEthernetConnection = value;
                else if (null != m_clIND310)
                    m_clIND310.IsEthernetConnection = value;
                else if (null != m_clIND560)
                    m_clIND560.IsEthernetConnection = value;
                else if (null != m_clIND130)
                    m_clIND130.IsEthernetConnection = value;
            }
        }

        /// <summary>
        /// Maps PacSelected to a display name. The value 1 gives "Fill", and 0 or any other value
        /// gives "None".
        /// </summary>
        public string PacName
        {
            get
            {
                // Case 0 shares the default label, so every value other than 1 gives "None".
                switch(PacSelected)
                {
                    case 0:
                    default:
                        return "None";
                    case 1:
                        return "Fill";
                }
            }
        }

        /// <summary>
        /// With no model loaded, the connected product counts as verified.
        /// </summary>
        public bool VerifyConnectedProduct()
        {
            // The true fallback applies only when all four model fields are null.
            if (null != m_clIND780)
                return m_clIND780.VerifyConnectedProduct();
            if (null != m_clIND310)
                return m_clIND310.VerifyConnectedProduct();
            if (null != m_clIND560)
                return m_clIND560.VerifyConnectedProduct();
            if (null != m_clIND130)
                return m_clIND130.VerifyConnectedProduct();
            return true;
        }

        /// <summary>
        /// Stored and returned only. This class does not read it.
        /// </summary>
        public string DownloadIcon
        {
            get { return m_sDownloadIcon; }
            set { m_sDownloadIcon = value; }
        }

        public bool DownloadAvailable
        {
            get { return m_bDownloadAvailable; }
            set { m_bDownloadAvailable = value; }
        }

        /// <summary>
        /// No effect when no model is loaded.
        /// </summary>
        public void InvokeFlashDownload()
        {
            if (null != m_clIND780)
                m_clIND780.InvokeFlashDownload();
            else if (null != m_clIND310)
                m_clIND310.InvokeFlashDownload();
            else if (null != m_clIND560)
                m_clIND560.InvokeFlashDownload();
            else if (null != m_clIND130)
                m_clIND130.InvokeFlashDownload();
        }

        /// <summary>
        /// Set this before LoadProductDetails, because each model copies it during the load.
        /// </summary>
        public string DownloadApp
        {
            get 
            { 
                return m_sDownloadApp; 
            }
            set 
            { 
                m_sDownloadApp = value; 
            }
        }

        /// <summary>
        /// Empty text with no model loaded.
        /// </summary>
        public string DeviceInfo
        {
            get
            {
                if (null != m_clIND780)
                    return m_clIND780.DeviceInfo;
                if (null != m_clIND310)
                    return m_clIND310.DeviceInfo;
                if (null != m_clIND560)
                    return m_clIND560.DeviceInfo;
                if (null != m_clIND130)
                    return m_clIND130.DeviceInfo;
                return "";
            }
        }

        public string ConnectionInfo
        {
            get
            {
                // Empty text while disconnected, which includes the case where no model is loaded.
                if (!TerminalConnected)
                    return "";
                
                // With baud 9600, 8 data bits, parity 'N' and 1 stop bit on a serial link, the
                // result is "Connection:\r\n Serial: 9600, 8, N, 1".
                string szConnInfo = "Connection:\r\n";
                // The link type comes from the loaded model, not from IsEthernetDefault.
                if (IsEthernetConnection)
                    szConnInfo += " Ethernet: " + IPAddress + ", " + EthernetPortNumber.ToString();
                else
                    szConnInfo += " Serial: " + BaudRate + ", " + DataBits + ", " + Parity + ", " + StopBits;
                return szConnInfo;
            }
        }

        /// <summary>
        /// Changing it affects only message boxes shown after the change.
        /// </summary>
        public string Caption
        {
            get { return m_szCaption;  }
            set { m_szCaption = value; }
        }

        /// <summary>
        /// No effect when no model is loaded.
        /// </summary>
        public void ResetProduct()
        {
            if( null != m_clIND780)
                m_clIND780.ResetProduct();
            else if ( null != m_clIND310)
                m_clIND310.ResetProduct();
            else if ( null != m_clIND560)
                m_clIND560.ResetProduct();
            else if ( null != m_clIND130)
                m_clIND130.ResetProduct();
        }

        /// <summary>
        /// The shared-variable name reaches the model unchanged.
        /// </summary>
        public bool IsReportMustDisplay(string sSharedVar)
        {
            if (null != m_clIND780)
                return m_clIND780.IsReportMustDisplay(sSharedVar);
            if (null != m_clIND310)
                return m_clIND310.IsReportMustDisplay(sSharedVar);
            if (null != m_clIND560)
                return m_clIND560.IsReportMustDisplay(sSharedVar);
            if (null != m_clIND130)
                return m_clIND130.IsReportMustDisplay(sSharedVar);
            // With no model loaded, every report is shown.
            return true;
        }

        /// <summary>
        /// The form name reaches the model unchanged.
        /// </summary>
        public bool CheckForApprovalAndModify(string sFormName)
        {
            if (null != m_clIND780)
                return m_clIND780.CheckForApprovalAndModify(sFormName);
            if (null != m_clIND310)
                return m_clIND310.CheckForApprovalAndModify(sFormName);
            if (null != m_clIND560)
                return m_clIND560.CheckForApprovalAndModify(sFormName);
            if (null != m_clIND130)
                return m_clIND130.CheckForApprovalAndModify(sFormName);
            // With no model loaded, the approval check passes.
            return true;
        }

        /// <summary>
        /// The model decides when one is loaded, and the fallback below applies otherwise.
        /// </summary>
        public bool HasTemplateWriteAccess()
        {
            if (null != m_clIND780)
                return m_clIND780.HasTemplateWriteAccess();
            if (null != m_clIND310)
                return m_clIND310.HasTemplateWriteAccess();
            if (null != m_clIND560)
                return m_clIND560.HasTemplateWriteAccess();
            if (null != m_clIND130)
                return m_clIND130.HasTemplateWriteAccess();
            // With no model loaded, write access is granted.
            return true;
        }
    }
}
