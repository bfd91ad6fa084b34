using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;


namespace Blade
{
// InSite Container Interface
public partial class TerminalDataManager
{

    #region "Enums"

    /// <summary>
    /// Numeric values are fixed because they identify tables by number; do not reorder or renumber.
    /// </summary>
    private enum SABRETABLES : int
    {
        TABLE_NO_TABLE = 0,
        TABLE_A1TABLE = 1,
        TABLE_A2TABLE = 2,
        TABLE_A3TABLE = 3,
        TABLE_A4TABLE = 4,
        TABLE_INDEXTABLE = 5,
        TABLE_VEHICLETABLE = 6,
        TABLE_TEMPORARYTABLE = 7,
        TABLE_ALIBITABLE = 8,
        TABLE_MAINTENANCELOG = 9,
        TABLE_CONNECTIONS = 10,
        TABLE_CALTEST1 = 11,
        TABLE_CALTEST2 = 12,
        TABLE_SHIFTVAL1 = 13,
        TABLE_SHIFTVAL2 = 14
    };

    #endregion

    #region "Constructor"

    private const string PRODUCT_NAME = "IND310";

    #endregion

    #region "Member Variables"

    private System.Text.Encoding m_InSiteEncoding;

    // Encoding used for data exchanged with InSite, falls back to ASCII if unavailable.
    private System.Text.Encoding InSiteEncoding
    {
        get
        {
            // Resolved once and cached for later reads.
            if (m_InSiteEncoding == null)
            {
                try
                {
                    // ISO-8859-1 maps each byte 0-255 to one character, so bytes pass through
                    // unchanged; ASCII is only used if that code page cannot be loaded.
                    m_InSiteEncoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Globals InSiteEncoding " + e.Message);
                    m_InSiteEncoding = System.Text.Encoding.ASCII;
                }
            }
            return m_InSiteEncoding;
        }
    }

    #endregion

    #region "External Interface Methods"

    #region "InSite Stuff"

    #region "XML File"

    //GetXMLDataStream
    //This method is called by InSite and any associated executables that need to initialize the class.
    //The returned stream is expected to be a valid XML stream>
    private Stream GetXMLDataStream()
    {
        // rm is created but never read; the XML comes from the manifest stream below, not from
        // this resource set.
        ResourceManager rm = new ResourceManager(PRODUCT_NAME, System.Reflection.Assembly.GetExecutingAssembly());
        string sFilePath;
        Stream sm;

        // The manifest resource name is the default namespace plus file name, so with PRODUCT_NAME
        // "IND310" this looks up "Blade.IND310Data.xml"; renaming either part makes the stream
        // null.
        sFilePath = ("Blade." + PRODUCT_NAME) + "Data.xml";
        // Returns null when no resource has this exact name, so callers get no stream rather than
        // an exception.
        sm = Assembly.GetExecutingAssembly().GetManifestResourceStream(sFilePath);
        return sm;
    }


    /// <summary>
    /// Accepts any connected product without checking.
    /// </summary>
    public bool VerifyConnectedProduct()
    {
        return true;
    }

    //Called from InSite just before a form is unloaded, good place to store persistent values
    //if required.
    public bool OnUnloadForm(string sForm)
    {
        return true;
    }

    public void InvokeFlashDownload()
    {

    }

    // Stores the apps file path.
    private string m_sDownloadApp;

    /// <summary>
    /// Only stored here; nothing in this class reads it back.
    /// </summary>
    public string DownloadApp
    {
        set { m_sDownloadApp = value; }
        get { return m_sDownloadApp; }
    }

    /// <summary>
    /// Always empty; no device details are reported.
    /// </summary>
    public string DeviceInfo
    {
        get { return ""; }
    }

    /// <summary>
    /// Always returns an empty version string.
    /// </summary>
    public string ProductVersion
    {
        get
        {
            return "";
        }
    }

    // Stores the read write all config file path.
    private string m_sReadWriteAllFile;

    public string ReadWriteAllFile
    {
        set { m_sReadWriteAllFile = value; }
        get { return m_sReadWriteAllFile; }
    }

    #endregion

    #region "Reset Product"

    public void ResetProduct()
    {

    }

    public bool IsReportMustDisplay(string sSharedVar)
    {
        return false;
    }

    public bool CheckForApprovalAndModify(string sFormFile)
    {
        return true;
    }

    #region "Permission Check"

    public bool HasTemplateWriteAccess()
    {
      return true;
    }

    #endregion
    #endregion

    #endregion

    #endregion

    #region "Private Helper Methods"

    /// <summary>
    /// nStartPos holds a column's start position within a row.
    /// </summary>
    private struct TableColumn
    {
        public string sName;
        public string sSharedVar;
        public string sType;
        public int nStartPos;
    }

    #region "ProductTalkID"

    //I put this in so it can be used by any of the IND programs
    // NOTE :you will need to pass the appropriate sData parameters in some of these events
    public enum enumProductTalkID
    {
        MSGID_ERR_OK = 1,
        MSGID_INFO_OK = 2,
        MSGID_ERR_YESNO = 3,
        MSGSTR_ERR_OK = 4,
        MSGSTR_STATUS = 11,
        MSGID_STATUS = 12,
        MSG_ID_CONTROL_STAT = 13,
        MSGSENDDATATOPORT = 21,
        CHANGEPORTMODE = 22,
        MSG_DLD_FILE = 31,
        MSG_UPLD_FILE = 32,
        MSG_OPENPORT = 33,
        MSG_CLOSEPORT = 34,
        WND_DISABLEFORMOPER = 41,
        WND_ENABLEFORMOPER = 42
    }

    #endregion

    #endregion

    #region "Delegates"

    public delegate bool OnProductTalkHandler(int iID, string sData);
    public delegate void OnSendBytesToTerminal(byte[] byData, int iLen);
    public delegate void OnSendStringToTerminal(string sData);
    public delegate string GetMultilingualComboValues(string sData);

    #endregion

    #region ItemPresentChecks

    #endregion
}
}
