#region Using Directives

using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Terminal130 = Blade.IND130;
using Terminal310 = Blade.TerminalDataManager;
using Terminal560 = Blade.InSiteTerminal;
using Terminal780 = Blade.TableValueStore;

#endregion

namespace Blade
{
	/// <summary>
	/// Facade over the terminal model modules. After GetProductDetails at most one of the four
	/// terminal fields is non-null, and nearly every member forwards to that one. They are checked
	/// in the fixed order 780, 310, 560, 130. When no model is loaded, each member falls back to
	/// the default value it returns.
	/// </summary>
	public class BladeProduct
	{
		#region Member Variables

		private const byte EURO_CURR_ASCII = 164;
		private const byte FRACT_ONE_QUART_ASCII = 188;
		private const byte FRACT_ONE_HALF_ASCII = 189;
		private const byte EURO_CURR_ALTER = 20;
		private const byte FRACT_ONE_QUART_ALTER = 21;
		private const byte FRACT_ONE_HALF_ALTER = 22;

		private Terminal780 m_clIND780;
		private Terminal310 m_clIND310;
		private Terminal560 m_clIND560;
		private Terminal130 m_clIND130;

		private frmBladeMain m_fBladeMain;

		private string[] m_sAvailProductName;
		private string[] m_sAvailProductVersion;
		private string[] m_sAvailProductInstallDate;
		private string[] m_sAvailPacName;
		private string[] m_sAvailPacId;

		private string m_sCurrentProduct;
		private string m_sPdtVersion;
		private string m_sPdtPath;
		private string m_sPdtIconPath;
		private string m_sPdtDLL;
		private string m_sPdtXML;
		private string m_sPdtData;
		private string m_sPdtTree;
		private string m_sDownloadApp;
		private string m_sDataXMLFile;
		private string m_sResetXML;

		private int m_iProductCount;
		private int m_iPacCount;

		private DataSet m_dsProductXML;

		private bool m_bSerialEnabled;
		private short m_iPortNumber;
		private int m_iBaudRate;
		private byte m_iDataBits;
		private byte m_iStopBits;
		private char m_cParity;
		private bool m_bAlterSerialSettings;

		private bool m_bEthernetEnabled;
		private string m_sIPAddress;
		private int m_iEthernetPortNumber;
		private bool m_bAlterEthernetSettings;

		private bool m_bLoginRequired;
		private bool m_bIsEthernetDefault;
		private string m_sHandshake;
		private string m_sStringFrame;
		private string m_sUserName;
		private string m_sPassword;

		private bool m_bSerialConfigurable = true;
		private bool m_bEthernetConfigurable = true;
		private string m_sReadWriteAllFile = "";
		private bool m_bDownloadAvailable = false;
		private string m_sDownloadIcon = "";
		private string m_sDldComPortSettings = "";
		private string m_sDldEthernetSettings = "";

		#endregion Member Variables

		#region Constructor and Deconstructor

		//============================================================================
		/// \Function	BladeProduct()
		/// \brief		Constructor for the BladeProduct Class
		/// \param		
		/// \notes		
		//============================================================================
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
			m_iPacCount = 0;
			
			m_sUserName = "";
			m_sPassword = "";
		}

        public void SetParent(frmBladeMain fParent)
        {
            m_fBladeMain = fParent;
        }


		#endregion Constructor and Deconstructor

		#region Internal functions

		//============================================================================
		/// \Function	ProductCount()
		/// \return		int
		/// \brief		Number of Blade Products available as seen in the main XML 
		/// \param		None
		/// \notes		
		//============================================================================
		public int ProductCount
		{
			get { return m_iProductCount; }
			// Setting the count reallocates the three product arrays. Entries added earlier are
			// lost, so the count must be set before any AddProducts call.
			set
			{
				m_iProductCount = value;
				m_sAvailProductName = new string[m_iProductCount];
				m_sAvailProductVersion = new string[m_iProductCount];
				m_sAvailProductInstallDate = new string[m_iProductCount];
			}
		}

		//============================================================================
		/// \Function	PacCount()
		/// \return		int
		/// \brief		Number of Pac available as seen in the product XML 
		/// \param		None
		/// \notes		
		//============================================================================
		public int PacCount
		{
			get { return m_iPacCount; }
			// Setting the count reallocates both pac arrays and drops existing entries.
			// GetPacDetails relies on this by setting the count between its two passes.
			set
			{
				m_iPacCount = value;
				m_sAvailPacName = new string[m_iPacCount];
				m_sAvailPacId = new string[m_iPacCount];
			}
		}
		
		//============================================================================
		/// \Function	AvailablePacs()
		/// \return		string[]
		/// \brief		List of Blade Pacs available as seen in the XML 
		/// \param		None
		/// \notes		
		//============================================================================
		public string[] AvailablePacs { get { return m_sAvailPacName; } }

		//============================================================================
		/// \Function	AvailableProducts()
		/// \return		string[]
		/// \brief		List of Blade Products that are in the Blade.exe folder 
		/// \param		None
		/// \notes		
		//============================================================================
		public string[] AvailableProducts { get { return m_sAvailProductName; } }

		//============================================================================
		/// \Function	AddProducts()
		/// \return		void
		/// \brief		Add a product to the list of blade products
		/// \param		index - array index to be updated
		/// \param		sPdtName - Product Name
		/// \param		sVersion - Product's version
		/// \param		sDate - Installed date
		/// \notes		
		//============================================================================
		public void AddProducts(int index, string sPdtName, string sVersion, string sDate)
		{
			// An index at or beyond the count is silently ignored. A negative index throws.
			if (index < m_iProductCount)
			{
				m_sAvailProductName[index] = sPdtName;
				m_sAvailProductVersion[index] = sVersion;
				m_sAvailProductInstallDate[index] = sDate;
			}
		}

		//============================================================================
		/// \Function	AddPac()
		/// \return		void
		/// \brief		Add a Pac to the list of pacs
		/// \param		index - array index to be updated
		/// \param		sPacName - Pac Name
		/// \param		sPacId - Pac ID
		/// \notes		
		//============================================================================
		public void AddPac(int index, string sPacName, string sPacId)
		{
			// An index at or beyond the count is silently ignored. A negative index throws.
			if (index < m_iPacCount)
			{
				m_sAvailPacName[index] = sPacName;
				m_sAvailPacId[index] = sPacId;
			}
		}

		//============================================================================
		/// \Function	CurrentProduct()
		/// \return		string
		/// \brief		Current Blade product that is in use
		/// \param		set/get name of the Current Product
		/// \notes		
		//============================================================================
		public string CurrentProduct
		{
			set
			{
				m_sCurrentProduct = value;
			}

			get { return m_sCurrentProduct; }
		}

		//============================================================================
		/// \Function	Notes()
		/// \return		string
		/// \brief		Notes for current setup values
		/// \param		None
		/// \notes		Value is appended to setup data file
		//============================================================================
		public string Notes
		{
			set
			{
				// Notes go to the loaded model only. With none loaded, the setter does nothing and
				// the getter returns an empty string.
				if (m_clIND780 != null)
					m_clIND780.Notes = value;
				else if (m_clIND310 != null)
					m_clIND310.Notes = value;
				else if (m_clIND560 != null)
					m_clIND560.Notes = value;
                else if (m_clIND130 != null)
                    m_clIND130.Notes = value;
			}

			get
			{
				if (m_clIND780 != null)
					return m_clIND780.Notes;
				else if (m_clIND310 != null)
					return m_clIND310.Notes;
				else if (m_clIND560 != null)
					return m_clIND560.Notes;
                else if (m_clIND130 != null)
                    return m_clIND130.Notes;
                return "";
			}
		}
		//============================================================================
		/// \Function	ProductFile()
		/// \return		String
		/// \brief		Set/Get the Blade Product's XML file 
		/// \param		None
		/// \notes		
		//============================================================================
		public string ProductFile
		{
			set { m_sPdtXML = value; }
			get { return m_sPdtXML; }
		}

		//============================================================================
		/// \Function	ReadWriteAllFile()
		/// \return		String
		/// \brief		Set/Get the Blade Product Read/Write all XML file 
		/// \param		None
		/// \notes		
		//============================================================================
		public string ReadWriteAllFile
		{
			set { m_sReadWriteAllFile = value; }
			get { return m_sReadWriteAllFile; }
		}

		//============================================================================
		/// \Function	ResetFile()
		/// \return		String
		/// \brief		Set/Get the Blade Product's Reset XML file 
		/// \param		None
		/// \notes		
		//============================================================================
		public string ResetFile
		{
			set { m_sResetXML = value; }
			get { return m_sResetXML; }
		}

		//============================================================================
		/// \Function	TreeFile()
		/// \return		String
		/// \brief		Set/Get the Blade Product Tree's XML name
		/// \param		None
		/// \notes		
		//============================================================================
		public string TreeFile
		{
			set { m_sPdtTree = value; }
			get { return m_sPdtTree; }
		}

		//============================================================================
		/// \Function	DataXMLFile()
		/// \return		String
		/// \brief		Set/Get the Blade Product's Data XML file 
		/// \param		None
		/// \notes		
		//============================================================================
		public string DataXMLFile
		{
			set { m_sDataXMLFile = value; }
			get { return m_sDataXMLFile; }
		}		

		//============================================================================
		/// \Function	ProductPath()
		/// \return		String
		/// \brief		Set/Get the Blade Product's Path  
		/// \param		None
		/// \notes		
		//============================================================================
		public string ProductPath
		{
			set { m_sPdtPath = value; }
			get { return m_sPdtPath; }
		}

		//============================================================================
		/// \Function	ProductIconPath()
		/// \return		String
		/// \brief		Set/Get the Blade Product's Icon Path
		/// \param		None
		/// \notes		
		//============================================================================
		public string ProductIconPath
		{
			set { m_sPdtIconPath = value; }
			get { return m_sPdtIconPath; }
		}

		//============================================================================
		/// \Function	ProductDataFile()
		/// \return		String
		/// \brief		Set/Get the Blade Product's Data file 
		/// \param		None
		/// \notes		
		//============================================================================
		public string ProductDataFile
		{
			set { m_sPdtData = value; }
			get { return m_sPdtData; }
		}

		//============================================================================
		/// \Function	ProductVersion()
		/// \return		String
		/// \brief		Get the Blade Product's Version Number 
		/// \param		None
		/// \notes		
		//============================================================================
		public string ProductVersion
		{
			set 
			{
				m_sPdtVersion = value;
			}
			get 
			{ 
				// While no terminal is connected, the version comes from the stored value. Once
				// connected, the module's version is used if a model is loaded.
				if (TerminalConnected == false)
					return m_sPdtVersion;
              

                if (m_clIND780 != null)
                    return m_clIND780.ProductVersion;
                else if (m_clIND310 != null)
                    return m_clIND310.ProductVersion;
                else if (m_clIND560 != null)
                    return m_clIND560.ProductVersion;
                else if (m_clIND130 != null)
                    return m_clIND130.ProductVersion;
                return m_sPdtVersion;
			}
		}

		//============================================================================
		/// \Function	ProductDLL()
		/// \return		String
		/// \brief		Set/Get the Blade Product's DLL (logic) file name
		/// \param		None
		/// \notes		
		//============================================================================
		public string ProductDLL
		{
			set { m_sPdtDLL = value; }
			get { return m_sPdtDLL; }
		}

		//============================================================================
		/// \Function	LoadProductDetails()
		/// \return		boolean
		/// \brief		Loads the Blade Product details as in the products XML file
		/// \param		None
		/// \notes		
		//============================================================================
		public bool LoadProductDetails()
		{
			// Always returns true, even when GetProductDetails fails to load the file.
			GetProductDetails();
			return true;
		}

		//============================================================================
		/// \Function	SerialEnabled()
		/// \return		bool
		/// \brief		Get whether Serial communication is enabled for this product
		/// \param		None
		/// \notes		
		//============================================================================
		public bool SerialEnabled
		{
			set { m_bSerialEnabled = value; }
			get { return m_bSerialEnabled; }
		}

		//============================================================================
		/// \Function	SerialConfigurable()
		/// \return		bool
		/// \brief		Get whether Serial communication is configurable for this product
		/// \param		None
		/// \notes		
		//============================================================================
		public bool SerialConfigurable
		{
			set { m_bSerialConfigurable = value; }
			get { return m_bSerialConfigurable; }
		}
		
		//============================================================================
		/// \Function	EthernetEnabled()
		/// \return		bool
		/// \brief		Get whether Ethernet communication is enabled for this product
		/// \param		None
		/// \notes		
		//============================================================================
		public bool EthernetEnabled
		{
			set { m_bEthernetEnabled = value; }
			get { return m_bEthernetEnabled; }
		}

		//============================================================================
		/// \Function	EthernetConfigurable()
		/// \return		bool
		/// \brief		Get whether Ethernet communication is configurable for this product
		/// \param		None
		/// \notes		
		//============================================================================
		public bool EthernetConfigurable
		{
			set { m_bEthernetConfigurable = value; }
			get { return m_bEthernetConfigurable; }
		}

		//============================================================================
		/// \Function	GetProductDetails()
		/// \return		bool
		/// \brief		Loads the product XML file and creates the product specific object
		/// \param		None
		/// \notes		
		//============================================================================
		private bool GetProductDetails()
		{

			// An empty product file name means nothing is loaded. The terminal objects from an
			// earlier load stay in place.
			if (m_sPdtXML.Length <= 0)
				return false;

            m_dsProductXML = new DataSet("ProductXML");
            try
            {
                // Opening and closing the file first means a missing or locked file shows a
                // message and returns false. The failure is not left to DecryptFile.
                FileStream fs = new FileStream(m_sPdtPath + @"\" + m_sPdtXML, FileMode.Open, FileAccess.Read);
                fs.Close();
            }
            catch (Exception)
            {
                MessageBox.Show("Product File Open Error", AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
			
            FormUtils.DecryptFile(m_dsProductXML, m_sPdtPath + "\\" + m_sPdtXML);

            // All four objects are cleared before one is created, so the single non-null rule
            // holds after switching products. A product name that matches no case leaves all four
            // null, and every forwarding member returns its fallback.
            m_clIND780 = null;
            m_clIND310 = null;
            m_clIND560 = null;
            m_clIND130 = null;

			string sPath;

			sPath = m_sPdtPath + @"\";
			
			// The name match ignores case. Only these four names create a terminal object.
			switch(m_sCurrentProduct.ToUpper())
			{
				case "IND780":
					m_clIND780 = new Terminal780(sPath + m_sPdtXML, sPath + m_sPdtData, sPath + m_sDataXMLFile,sPath + m_sResetXML); 
					// m_fBladeMain must have been set through SetParent before this runs,
					// otherwise this line throws.
					m_clIND780.WorkingDir = m_fBladeMain.GetCurrentDirectory;
					m_clIND780.ReadWriteAllFile = sPath + ReadWriteAllFile;
					m_clIND780.SoftKeysXML = sPath + "TerminalAvailSoftKeys.xml";
					// These handlers route the module's messages, outgoing bytes and strings, and
					// text lookups back through this class to the main form.
					m_clIND780.OnProductTalk += new Terminal780.OnProductTalkHandler(evtOnProductTalk);
					m_clIND780.OnSendBytes += new Terminal780.OnSendBytesToTerminal(evtOnSendBytes);
					m_clIND780.OnSendString += new Terminal780.OnSendStringToTerminal(evtOnSendString);
					m_clIND780.OnGetMultilingualComboValues += new Terminal780.GetMultilingualComboValues(evtOnGetMultilingualComboValues);
					m_clIND780.ProductPath = m_sPdtPath;
					m_clIND780.DownloadApp = DownloadApp;
					break;

				case "IND310":
                    m_clIND310 = new Terminal310(sPath + m_sPdtXML, sPath + m_sPdtData, sPath + m_sDataXMLFile, sPath + m_sResetXML);
					m_clIND310.SoftKeysXML = sPath + "TerminalAvailSoftKeys.xml";
					m_clIND310.WorkingDir = m_fBladeMain.GetCurrentDirectory;
					m_clIND310.ReadWriteAllFile = sPath + ReadWriteAllFile;
					m_clIND310.OnProductTalk += new Terminal310.OnProductTalkHandler(evtOnProductTalk);
					m_clIND310.OnSendBytes += new Terminal310.OnSendBytesToTerminal(evtOnSendBytes);
					m_clIND310.OnSendString += new Terminal310.OnSendStringToTerminal(evtOnSendString);
					m_clIND310.OnGetMultilingualComboValues += new Terminal310.GetMultilingualComboValues(evtOnGetMultilingualComboValues);
					m_clIND310.ProductPath = m_sPdtPath;
					m_clIND310.DownloadApp = DownloadApp;
					break;

				case "IND560":
                    m_clIND560 = new Terminal560(sPath + m_sPdtXML, sPath + m_sPdtData, sPath + m_sDataXMLFile,sPath + m_sResetXML); 
					m_clIND560.SoftKeysXML = sPath + "TerminalAvailSoftKeys.xml";
					m_clIND560.WorkingDir = m_fBladeMain.GetCurrentDirectory;
					m_clIND560.ReadWriteAllFile = sPath + ReadWriteAllFile;
					m_clIND560.OnProductTalk += new Terminal560.OnProductTalkHandler(evtOnProductTalk);
					m_clIND560.OnSendBytes += new Terminal560.OnSendBytesToTerminal(evtOnSendBytes);
					m_clIND560.OnSendString += new Terminal560.OnSendStringToTerminal(evtOnSendString);
					m_clIND560.OnGetMultilingualComboValues += new Terminal560.GetMultilingualComboValues(evtOnGetMultilingualComboValues);
					m_clIND560.ProductPath = m_sPdtPath;
					m_clIND560.DownloadApp = DownloadApp;
					break;

                case "IND130":
                    m_clIND130 = new Terminal130(sPath + m_sPdtXML, sPath + m_sPdtData, sPath + m_sDataXMLFile,sPath + m_sResetXML);
                    m_clIND130.WorkingDir = m_fBladeMain.GetCurrentDirectory;
                    m_clIND130.ReadWriteAllFile = sPath + ReadWriteAllFile;
                    m_clIND130.OnProductTalk += new Terminal130.OnProductTalkHandler(evtOnProductTalk);
                    m_clIND130.OnSendBytes += new Terminal130.OnSendBytesToTerminal(evtOnSendBytes);
                    m_clIND130.OnSendString += new Terminal130.OnSendStringToTerminal(evtOnSendString);
                    m_clIND130.OnGetMultilingualComboValues += new Terminal130.GetMultilingualComboValues(evtOnGetMultilingualComboValues);
                    m_clIND130.ProductPath = m_sPdtPath;
                    m_clIND130.DownloadApp = DownloadApp;
                    break;
			}
            // Communication and pac details are read from the decrypted DataSet after the terminal
            // object exists. The result of GetCommunicationDetails is ignored, so a malformed
            // serial setting still leaves this method returning true.
            GetCommunicationDetails();
            GetPacDetails();

			return true;
		}

        private void GetPacDetails()
        {
            // Two passes are needed because the PacCount setter reallocates both pac arrays. The
            // first pass counts installed pacs; the second fills the fresh arrays by position. For
            // example, with rows marked installed true, false, true, the count is 2, and the pacs
            // land at indexes 0 and 1.
            int iPacCount = 0;
            string sPacName, sPacID;
            bool bPacInstalled;

            DataTable dtPac = m_dsProductXML.Tables["Pac"];

            // When the product file has no Pac table, PacCount and both pac arrays keep their
            // values from the previous product.
            if (dtPac != null)
            {
                for (int i = 0; i < dtPac.Rows.Count; i++)
                {
                    sPacName = dtPac.Rows[i]["Name"].ToString();
                    sPacID = dtPac.Rows[i]["ID"].ToString();
                    // Convert.ToBoolean accepts only "True" or "False" in any case. Any other text
                    // in Installed throws.
                    bPacInstalled = Convert.ToBoolean(dtPac.Rows[i]["Installed"].ToString());
                    if (bPacInstalled == true)
                        iPacCount++;
                }

                PacCount = iPacCount;
                iPacCount = 0;
                for (int i = 0; i < dtPac.Rows.Count; i++)
                {
                    sPacName = dtPac.Rows[i]["Name"].ToString();
                    sPacID = dtPac.Rows[i]["ID"].ToString();
                    bPacInstalled = Convert.ToBoolean(dtPac.Rows[i]["Installed"].ToString());
                    if (bPacInstalled == true)
                    {
                        AddPac(iPacCount, sPacName, sPacID);
                        iPacCount++;
                    }
                }
            }
        }
		//============================================================================
		/// \Function	GetProductDetails()
		/// \return		boolean
		/// \brief		Loads the Blade Product Name and details  
		/// \param		iIndex - index of the product parameter to be retreived
		/// \param		sProductName - Reference String where Prouct Name will be returned
		/// \param		sVersion - Reference String where Version will be returned
		/// \param		sInstallDate - Reference String where Installed Date will be returned
		/// \notes		
		//============================================================================
		public bool GetProductDetails(int iIndex, 
										out string sProductName, 
										out string sVersion, 
										out string sInstallDate)
		{
			sProductName =			"";
			sVersion =				"";
			sInstallDate =			"";

			// An index beyond the list returns false and leaves the out values as empty strings. A
			// negative index throws.
			if (iIndex >= m_iProductCount)
				return false;

			string sName = m_sAvailProductName[iIndex];
			string sVer = m_sAvailProductVersion[iIndex];
			string sDate = m_sAvailProductInstallDate[iIndex];

			sProductName = sName;
			sVersion = sVer;
			sInstallDate = sDate;

			return true;
		}
		
		#endregion Internal functions

		#region Public functions

		//============================================================================
		/// \Function	IsGroupValid()
		/// \return		bool
		/// \brief		Validates a group ID in the current product 
		/// \param		sGroupID - provided group id
		/// \notes		
		//============================================================================
		public bool IsGroupValid(string sGroupID)
		{
			if (m_clIND780 != null)
				return m_clIND780.IsGroupValid(sGroupID);
			else if (m_clIND310 != null)
				return m_clIND310.IsGroupValid(sGroupID);
            else if (m_clIND560 != null)
                return m_clIND560.IsGroupValid(sGroupID);
            else if (m_clIND130 != null)
                return m_clIND130.IsGroupValid(sGroupID);
            return false;
		}

		//============================================================================
		/// \Function	GetGroupInfo()
		/// \return		bool
		/// \brief		Returns the details of provided group ID 
		/// \param		sGroupID - provided group id
		/// \param		sGroupName - reference group name
		/// \param		iInstance - reference instance of the group
		/// \param		sPermission - reference permission with which the group is set
		/// \param		iNoVars - reference number of variables in the group
		/// \notes		
		//============================================================================
		public bool GetGroupInfo(string sGroupID, 
									out string sGroupName, 
									out int iInstance, 
									out string sPermission, 
									out int iNoVars)
		{
			sGroupName = "";
			iInstance  = 0;
			sPermission = "";
			iNoVars = 0;

			if (m_clIND780 != null)
				return m_clIND780.GetGroupInfo(sGroupID, out sGroupName, out iInstance, out sPermission, out iNoVars);
			else if (m_clIND310 != null)
				return m_clIND310.GetGroupInfo(sGroupID, out sGroupName, out iInstance, out sPermission, out iNoVars);
			else if (m_clIND560 != null)
				return m_clIND560.GetGroupInfo(sGroupID, out sGroupName, out iInstance, out sPermission, out iNoVars);
            else if (m_clIND130 != null)
                return m_clIND130.GetGroupInfo(sGroupID, out sGroupName, out iInstance, out sPermission, out iNoVars);
            return false;
		}

		//============================================================================
		/// \Function	IsVariableValid()
		/// \return		bool
		/// \brief		Validates a variable ID in the current product 
		/// \param		sVariableID - provided variable id
		/// \notes		
		//============================================================================
		public bool IsVariableValid(string sVariableID)
		{
			if (m_clIND780 != null)
				return m_clIND780.IsVariableValid(sVariableID);
			else if (m_clIND310 != null)
				return m_clIND310.IsVariableValid(sVariableID);
			else if (m_clIND560 != null)
				return m_clIND560.IsVariableValid(sVariableID);
            else if (m_clIND130 != null)
                return m_clIND130.IsVariableValid(sVariableID);
            return false;
		}

		//============================================================================
		/// \Function	GetVariableInfo()
		/// \return		bool
		/// \brief		Returns the details of a variable ID in the current product 
		/// \param		sVariableID - provided variable ID
		/// \param		sVariableName - reference variable name
		/// \param		sDefaultValue - reference default value
		/// \param		sJustfication - reference justification
		/// \param		sTermType - reference data type
		/// \param		iTermLength - reference data length
		/// \param		sFormType - reference form data type
		/// \param		iFormLength - reference form data length
		/// \param		bVisible - reference variable visibility
		/// \param		sTrigger - reference value for the event on variable change
		/// \param		sPermission - reference permission value for the variable
		/// \notes		
		//============================================================================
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

			if (m_clIND780 != null)
				return m_clIND780.GetVariableInfo(sVariableID, out sVariableName, out sDefaultValue, out sJustfication,
												 out sTermType, out iTermLength, out sFormType, out iFormLength, 
												 out bVisible, out sTrigger, out sPermission);
			else if (m_clIND310 != null)
				return m_clIND310.GetVariableInfo(sVariableID, out sVariableName, out sDefaultValue, out sJustfication,
												 out sTermType, out iTermLength, out sFormType, out iFormLength, 
												 out bVisible, out sTrigger, out sPermission);
			else if (m_clIND560 != null)
				return m_clIND560.GetVariableInfo(sVariableID, out sVariableName, out sDefaultValue, out sJustfication,
												 out sTermType, out iTermLength, out sFormType, out iFormLength, 
												 out bVisible, out sTrigger, out sPermission);
            else if (m_clIND130 != null)
                return m_clIND130.GetVariableInfo(sVariableID, out sVariableName, out sDefaultValue, out sJustfication,
                                                 out sTermType, out iTermLength, out sFormType, out iFormLength,
                                                 out bVisible, out sTrigger, out sPermission);
            return false;
		}

		//============================================================================
		/// \Function	GetCurrentValue()
		/// \return		string
		/// \brief		Returns the current value of the provided variable ID 
		/// \param		sVariableID - provided variable ID
		/// \notes		
		//============================================================================
		public string GetCurrentValue(string sVariableID, bool bDisplayValue)
		{
			if (m_clIND780 != null)
			{
				// An ID of the form "name:index" addresses one element of an array shared
				// variable. For example, "ABC:3" gives the name "ABC" and index 3. Only the first
				// colon splits the ID. Text after it that is not an integer makes Convert.ToInt32
				// throw, and the exception is not caught here.
				int iPos = sVariableID.IndexOf(":");

				//Array Shared Variable
				if (iPos >= 0)
				{
					string sName = sVariableID.Substring(0, iPos);
					// The length is the full length minus the name and the colon, which is
					// everything after the colon. For "ABC:3" that is 5 - 3 - 1 = 1 character,
					// "3".
					string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

					int iIndex = Convert.ToInt32(sIndex);

					return m_clIND780.GetCurrentValue(sName, iIndex);
				}
				else
				{
					return m_clIND780.GetCurrentValue(sVariableID, bDisplayValue);
				}
			}
			else if (m_clIND310 != null)
			{
				int iPos = sVariableID.IndexOf(":");

				//Array Shared Variable
				if (iPos >= 0)
				{
					string sName = sVariableID.Substring(0, iPos);
					string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

					int iIndex = Convert.ToInt32(sIndex);

					return m_clIND310.GetCurrentValue(sName, iIndex);
				}
				else
				{
					return m_clIND310.GetCurrentValue(sVariableID, bDisplayValue);
				}
			}
			else if (m_clIND560 != null)
			{
				int iPos = sVariableID.IndexOf(":");
				string sVal = "";

				//Array Shared Variable
				if (iPos >= 0)
				{
					string sName = sVariableID.Substring(0, iPos);
					string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

					int iIndex = Convert.ToInt32(sIndex);

					sVal = m_clIND560.GetCurrentValue(sName, iIndex);
				}
				else
				{
					sVal = m_clIND560.GetCurrentValue(sVariableID, bDisplayValue);
				}

				// Applied to both the indexed read and the plain read, so every 560 value the
				// caller sees uses the _ALTER codes. SetVariable undoes this for the same model.
				sVal = ReplaceSpecialCharacters(sVal);

				return sVal;
			}
            else if (m_clIND130 != null)
            {
                int iPos = sVariableID.IndexOf(":");

                //Array Shared Variable
                if (iPos >= 0)
                {
                    string sName = sVariableID.Substring(0, iPos);
                    string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

                    int iIndex = Convert.ToInt32(sIndex);

                    return m_clIND130.GetCurrentValue(sName, iIndex);
                }
                else
                {
                    return m_clIND130.GetCurrentValue(sVariableID, bDisplayValue);
                }
            }
			return "";
		}

		//============================================================================
		/// \Function	GetCurrentValue()
		/// \return		string
		/// \brief		Returns the current value of the provided variable ID 
		/// \param		sVariableID - provided variable ID
		/// \param		nArrayIndex - the array index to be given for dimensioned variables like shared variables
		/// \notes		
		//============================================================================
		public string GetCurrentValue(string sVariableID, int nArrayIndex)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.GetCurrentValue(sVariableID, nArrayIndex);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.GetCurrentValue(sVariableID, nArrayIndex);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.GetCurrentValue(sVariableID, nArrayIndex);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.GetCurrentValue(sVariableID, nArrayIndex);
            }
			return "";
		}

		//============================================================================
		/// \Function	GetRangeValue()
		/// \return		StringCollection
		/// \brief		Returns the current range value of the provided variable ID 
		/// \param		sSharedVar - provided variable ID
		/// \notes		
		//============================================================================
		public StringCollection GetRangeValue(string sSharedVar, int nFrom, int nCount)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.GetVariableRange(sSharedVar, nFrom, nCount);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.GetVariableRange(sSharedVar, nFrom, nCount);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.GetVariableRange(sSharedVar, nFrom, nCount);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.GetVariableRange(sSharedVar, nFrom, nCount);
            }
			return null;
		}

		//============================================================================
		/// \Function	GetEnumRangeValue()
		/// \return		StringCollection
		/// \brief		Returns the Enumerator value for the provided range
		/// \param		sSharedVar - provided variable ID
		/// \notes		
		//============================================================================
		public StringCollection GetEnumRangeValue(string sSharedVar, int nFrom, int nCount)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.GetEnumRangeValue(sSharedVar, nFrom, nCount);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.GetEnumRangeValue(sSharedVar, nFrom, nCount);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.GetEnumRangeValue(sSharedVar, nFrom, nCount);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.GetEnumRangeValue(sSharedVar, nFrom, nCount);
            }
			return null;
		}

		//============================================================================
		/// \Function	GetDefaultValue()
		/// \return		string
		/// \brief		Returns the default value of the provided variable ID 
		/// \param		sVariableID - provided variable ID
		/// \notes		
		//============================================================================
		public string GetDefaultValue(string sVariableID, byte id)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.GetDefaultValue(sVariableID, id);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.GetDefaultValue(sVariableID, id);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.GetDefaultValue(sVariableID, id);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.GetDefaultValue(sVariableID, id);
            }

			return "";
		}

		//============================================================================
		/// \Function	GetAllValues()
		/// \return		string
		/// \brief		Returns all values of the provided variable ID 
		/// \param		sVariableID - provided variable ID
		/// \notes		
		//============================================================================
		public string GetAllValues(string sVariableID)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.GetAllValues(sVariableID); 
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.GetAllValues(sVariableID); 
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.GetAllValues(sVariableID); 
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.GetAllValues(sVariableID);
            }
			return "";
		}

		//============================================================================
		/// \Function	ValidateData()
		/// \return		bool
		/// \brief		Validates the variable value 
		/// \param		sVariableID - provided variable ID
		/// \param		sValue - provided variable value
		/// \notes		
		//============================================================================
		public bool ValidateData(string sForm, string sVariableID, string sValue)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.ValidateData(sForm, sVariableID, sValue);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.ValidateData(sForm, sVariableID, sValue);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.ValidateData(sForm, sVariableID, sValue);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.ValidateData(sForm, sVariableID, sValue);
            }
			// With no model loaded, every value counts as valid.
			return true;
		}

		//============================================================================
		/// \Function	SetVariable()
		/// \return		bool
		/// \brief		Sets the current value of a dimensioned variable
		/// \param		sVariableID - provided variable ID
		/// \param		nArrayIndex - Array index of the variable
		/// \param		sValue - provided variable value
		/// \notes		
		//============================================================================
		public bool SetVariable(string sVariableID, int nArrayIndex, string sValue)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.SetVariable(sVariableID, nArrayIndex, sValue);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.SetVariable(sVariableID, nArrayIndex, sValue);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.SetVariable(sVariableID, nArrayIndex, sValue);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.SetVariable(sVariableID, nArrayIndex, sValue);
            }
			return false;
		}

		//============================================================================
		/// \Function	SetVariable()
		/// \return		bool
		/// \brief		Sets the current value of a variable 
		/// \param		sVariableID - provided variable ID
		/// \param		sValue - provided variable value
		/// \notes		
		//============================================================================
		public bool SetVariable(string sVariableID, string sValue)
		{
			if (m_clIND780 != null)
			{
				// Same "name:index" split as in GetCurrentValue. An indexed ID goes to the array
				// overload and a plain ID goes to the scalar overload.
				int iPos = sVariableID.IndexOf(":");

				//Array Shared Variable
				if (iPos >= 0)
				{
					string sName = sVariableID.Substring(0, iPos);
					string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

					int iIndex = Convert.ToInt32(sIndex);

					return m_clIND780.SetVariable(sName, iIndex, sValue);
				}
				else
				{
					return m_clIND780.SetVariable(sVariableID, sValue);
				}
			}
			else if (m_clIND310 != null)
			{
				int iPos = sVariableID.IndexOf(":");

				//Array Shared Variable
				if (iPos >= 0)
				{
					string sName = sVariableID.Substring(0, iPos);
					string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

					int iIndex = Convert.ToInt32(sIndex);

					return m_clIND310.SetVariable(sName, iIndex, sValue);
				}
				else
				{
					return m_clIND310.SetVariable(sVariableID, sValue);
				}
			}
			else if (m_clIND560 != null)
			{
				// Must run before the name:index split. That way the converted value is what both
				// SetVariable overloads receive for the 560 model.
				sValue = UndoReplaceSpecialCharacters(sValue);

				int iPos = sVariableID.IndexOf(":");

				//Array Shared Variable
				if (iPos >= 0)
				{
					string sName = sVariableID.Substring(0, iPos);
					string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

					int iIndex = Convert.ToInt32(sIndex);

					return m_clIND560.SetVariable(sName, iIndex, sValue);
				}
				else
				{
					return m_clIND560.SetVariable(sVariableID, sValue);
				}
			}
            else if (m_clIND130 != null)
            {
                int iPos = sVariableID.IndexOf(":");

                //Array Shared Variable
                if (iPos >= 0)
                {
                    string sName = sVariableID.Substring(0, iPos);
                    string sIndex = sVariableID.Substring(iPos + 1, sVariableID.Length - sName.Length - 1);

                    int iIndex = Convert.ToInt32(sIndex);

                    return m_clIND130.SetVariable(sName, iIndex, sValue);
                }
                else
                {
                    return m_clIND130.SetVariable(sVariableID, sValue);
                }
            }
			return false;
		}

		//============================================================================
		/// \Function	LoadDefaultValues()
		/// \return		void
		/// \brief		Loads all variable values to their default value 
		/// \param		None
		/// \notes		
		//============================================================================
		public void LoadDefaultValues()
		{
			// Despite the name, this forwards to the module's ClearUpdateValues.
			if (m_clIND780 != null)
			{
				m_clIND780.ClearUpdateValues();
			}
			else if (m_clIND310 != null)
			{
				m_clIND310.ClearUpdateValues();
			}
			else if (m_clIND560 != null)
			{
				m_clIND560.ClearUpdateValues();
			}
            else if (m_clIND130 != null)
            {
                m_clIND130.ClearUpdateValues();
            }
		}


		//============================================================================
		/// \Function	ReadFromDataXML()
		/// \return		bool
		/// \brief		Loads all variable values from a given XML file 
		/// \param		sFileName - Name of the XML file containing the data
		/// \notes		
		//============================================================================
		public bool ReadFromDataXML(string sFileName)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.ReadFromDataXML(sFileName);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.ReadFromDataXML(sFileName);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.ReadFromDataXML(sFileName);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.ReadFromDataXML(sFileName);
            }
			return false;
		}

		//============================================================================
		/// \Function	WriteToDataXML()
		/// \return		bool
		/// \brief		Saves all variable values as a XML file. This file can be used
		///				for loading the data for use across the product and also used for 
		///				naming the data files based on the content.
		///
		///				Additional values can be added to the data file, using the
		///				SetVariable() functions.
		///				
		/// \param		sFileName - XML file name where the data should be exported
		/// \notes		
		//============================================================================
		public bool WriteToDataXML(string sFileName)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.WriteToDataXML(sFileName);
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.WriteToDataXML(sFileName);
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.WriteToDataXML(sFileName);
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.WriteToDataXML(sFileName);
            }
			// With no model loaded, this reports success without writing a file.
			return true;
		}

		//============================================================================
		/// \Function	GetCommunicationDetails()
		/// \return		bool
		/// \brief		Perform operations for updating the communication settings 
		/// \param		void
		/// \notes		
		//============================================================================
		private bool GetCommunicationDetails()
		{
			// Rows[0] of the Communication, Serial and Ethernet tables is read without any check.
			// The decrypted product file must contain all three tables with at least one row,
			// otherwise this throws.
			DataTable dtDataTable;

			dtDataTable = m_dsProductXML.Tables["Communication"];
			LoginRequired			= Convert.ToBoolean(dtDataTable.Rows[0]["RequireLogin"].ToString());
			IsEthernetDefault		= Convert.ToBoolean(dtDataTable.Rows[0]["EthernetDefault"].ToString());

			dtDataTable = m_dsProductXML.Tables["Serial"];
			SerialEnabled			= Convert.ToBoolean(dtDataTable.Rows[0]["Enabled"].ToString());
			SerialConfigurable		= Convert.ToBoolean(dtDataTable.Rows[0]["Configurable"].ToString());

			if (SerialEnabled)
			{
				string sCOMSettings = dtDataTable.Rows[0]["Settings"].ToString();
				int iStart = 0;
				//COM1:9600,8,N,1
				int iIndex = sCOMSettings.IndexOf(':');
				
				if (iIndex == -1)
					return false;

				// Only the single character just before the colon is read as the port number.
				// "COM1:" gives 1; a two-digit port such as "COM12:" would give 2. A colon at
				// position 0 makes Substring throw.
				m_iPortNumber = Convert.ToInt16(sCOMSettings.Substring(iIndex - 1, 1));
				// Ports outside 0..4 stop parsing. Returning false here, or at any missing comma,
				// also skips all the Ethernet settings below, so they keep their earlier values.
				if (m_iPortNumber < 0 || m_iPortNumber > 4)
					return false;

				iStart = iIndex + 1;

				iIndex = sCOMSettings.IndexOf(',', iStart);
				//Index of first comma
				if (iIndex == -1)
					return false;
				
				// The text between the colon and the first comma, for example "9600". A
				// non-numeric value throws instead of returning false.
				m_iBaudRate = Convert.ToInt32(sCOMSettings.Substring(iStart, iIndex - iStart));
				iStart = iIndex + 1;

				iIndex = sCOMSettings.IndexOf(',', iStart);
				if (iIndex == -1)
					return false;

				m_iDataBits = Convert.ToByte(sCOMSettings.Substring(iStart, iIndex - iStart));
				iStart = iIndex + 1;

				iIndex = sCOMSettings.IndexOf(',', iStart);
				if (iIndex == -1)
					return false;

				// Only the first character of the parity field is kept, so "N" and "None" both
				// give 'N'. An empty field between two commas makes cTemp[0] throw.
				char[] cTemp = new char[2];
				cTemp = sCOMSettings.Substring(iStart, iIndex - iStart).ToCharArray();
				m_cParity =cTemp[0];
				iStart = iIndex + 1;

				// Stop bits take everything after the last comma parsed, so there must be no
				// trailing field.
				m_iStopBits = Convert.ToByte(sCOMSettings.Substring(iStart));
				
				m_sHandshake		=	dtDataTable.Rows[0]["Handshake"].ToString();
				m_sStringFrame		=	dtDataTable.Rows[0]["StringFrame"].ToString();
				m_bAlterSerialSettings	=	Convert.ToBoolean(dtDataTable.Rows[0]["ChangeSettings"].ToString());
				m_sDldComPortSettings	=   dtDataTable.Rows[0]["Download"].ToString();
			}			
			//Ethernet settings
			dtDataTable = m_dsProductXML.Tables["Ethernet"];
			EthernetEnabled			= Convert.ToBoolean(dtDataTable.Rows[0]["Enabled"].ToString());
			EthernetConfigurable	= Convert.ToBoolean(dtDataTable.Rows[0]["Configurable"].ToString());
			if (EthernetEnabled)
			{
				m_sIPAddress			= dtDataTable.Rows[0]["IPAddress"].ToString();
				m_iEthernetPortNumber	= Convert.ToInt32(dtDataTable.Rows[0]["Port"].ToString());
				// The string frame is one field shared by serial and Ethernet. When Ethernet is
				// enabled, its value replaces the one just read from the Serial table.
				m_sStringFrame			= dtDataTable.Rows[0]["StringFrame"].ToString();
				m_bAlterEthernetSettings = Convert.ToBoolean(dtDataTable.Rows[0]["ChangeSettings"].ToString());
				m_sDldEthernetSettings	= dtDataTable.Rows[0]["Download"].ToString();
			}
			return true;
		}

        //============================================================================
        /// \Function	SetCommunicationDetails()
        /// \return		void
        /// \brief		Asociates the values set for the communication settings to the product XML file
        /// \param		void
        /// \notes		
        //============================================================================
        public void SetCommunicationDetails()
        {
            // Only enabled interfaces are written back. The whole DataSet is then encrypted over
            // the product file. Any failure, including a missing table, is only written to the
            // console, so the caller gets no signal.
            try
            {
                DataTable dtDataTable;

                if (m_bEthernetEnabled)
                {
                    dtDataTable = m_dsProductXML.Tables["Ethernet"];
                    dtDataTable.Rows[0]["IPAddress"] = this.m_sIPAddress;
                    dtDataTable.Rows[0]["Port"] = this.m_iEthernetPortNumber;
                    // The serial block below writes the same m_sStringFrame. Both tables therefore
                    // end up with one shared value.
                    dtDataTable.Rows[0]["StringFrame"] = m_sStringFrame;
                    dtDataTable.Rows[0]["ChangeSettings"] = m_bAlterEthernetSettings;
                    dtDataTable.AcceptChanges();
                }

                if (m_bSerialEnabled == true)
                {
                    dtDataTable = m_dsProductXML.Tables["Serial"];
                    // Writes the settings back in the same "COMn:baud,data,parity,stop" form that
                    // GetCommunicationDetails parses. For example, port 1, 9600, 8, 'N', 1 gives
                    // "COM1:9600,8,N,1".
                    dtDataTable.Rows[0]["Settings"] = string.Format("COM{0}:{1},{2},{3},{4}", m_iPortNumber, m_iBaudRate, m_iDataBits, m_cParity, m_iStopBits);
                    dtDataTable.Rows[0]["Handshake"] = this.m_sHandshake;
                    dtDataTable.Rows[0]["StringFrame"] = this.m_sStringFrame;
                    dtDataTable.AcceptChanges();
                }

                dtDataTable = m_dsProductXML.Tables["Communication"];
                // EthernetDefault is saved every time, whichever interfaces are enabled.
                dtDataTable.Rows[0]["EthernetDefault"] = IsEthernetDefault;

                string sFile = this.m_sPdtPath + (@"\") + this.m_sPdtXML;
                FormUtils.EncryptFile(m_dsProductXML, sFile);

            }
            catch (Exception e)
            {
                Console.WriteLine("BladeProduct - SetCommunicationDetails() " + e.Message);
            }
       }

		//============================================================================
		/// \Function	SerialParamsChangeable()
		/// \return		bool
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public bool SerialParamsChangeable { get { return m_bAlterSerialSettings; }}
		
		//============================================================================
		/// \Function	SerialPortNumber()
		/// \return		short
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public short SerialPortNumber { set { m_iPortNumber = value; } get { return m_iPortNumber; } }
		
		//============================================================================
		/// \Function	BaudRate()
		/// \return		int
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public int BaudRate { set { m_iBaudRate = value; } get { return m_iBaudRate; } }

		//============================================================================
		/// \Function	DataBits()
		/// \return		byte
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public byte DataBits { set { m_iDataBits = value; } get { return m_iDataBits; } }

		//============================================================================
		/// \Function	StopBits()
		/// \return		byte
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public byte StopBits { set { m_iStopBits = value; } get { return m_iStopBits; } }
		
		//============================================================================
		/// \Function	Parity()
		/// \return		char
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public char Parity { set { m_cParity = value; } get { return m_cParity; } }

		//============================================================================
		/// \Function	EthernetParamsChangeable()
		/// \return		bool
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public bool EthernetParamsChangeable { get { return m_bAlterEthernetSettings; }}

		//============================================================================
		/// \Function	IPAddress()
		/// \return		string
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public string IPAddress	
		{ 
			// Also passes the address to the loaded module as its server name. With no model
			// loaded, only the local field changes.
			set 
			{ 
				m_sIPAddress = value; 
				ServerName = value;
			}
			get 
			{ 
				return m_sIPAddress;
			}
		}


		//============================================================================
		/// \Function	EthernetPortNumber()
		/// \return		int
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public int EthernetPortNumber
		{
			set { m_iEthernetPortNumber = value;}
			get { return m_iEthernetPortNumber; }
		}


		//============================================================================
		/// \Function	LoginRequired()
		/// \return		bool
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public bool LoginRequired
		{
			set { m_bLoginRequired = value;}
			get { return m_bLoginRequired; }
		}


		//============================================================================
		/// \Function	IsEthernetDefault()
		/// \return		bool
		/// \brief		
		/// \param		void
		/// \notes		
		//============================================================================
		public bool IsEthernetDefault
		{
			set 
			{ 
				m_bIsEthernetDefault = value;
			}
			get { return m_bIsEthernetDefault; }
		}
		
		//============================================================================
		/// \Function	UserName()
		/// \return		String
		/// \brief		User Name for logging onto the terminal
		/// \param		void
		/// \notes		
		//============================================================================
		public string UserName {set{m_sUserName = value;}get{return m_sUserName;}}


		//============================================================================
		/// \Function	Password()
		/// \return		String
		/// \brief		password for logging onto the terminal
		/// \param		void
		/// \notes		
		//============================================================================
		public	string Password {set{m_sPassword = value;}get{return m_sPassword;}}
		

		//============================================================================
		/// \Function	ProcessDataFromTerminal()
		/// \return		bool
		/// \brief		Processes the data read from the terminal
		/// \param		buffer holding the Data to be processed
		/// \param		Length of the data in the buffer
		/// \notes		
		//============================================================================
		public bool ProcessDataFromTerminal(byte[] byData, int iLen)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.ProcessDataFromTerminal(byData, iLen); 
			}
			else if (m_clIND310 != null)
			{
				return m_clIND310.ProcessDataFromTerminal(byData, iLen); 
			}
			else if (m_clIND560 != null)
			{
				return m_clIND560.ProcessDataFromTerminal(byData, iLen); 
			}
            else if (m_clIND130 != null)
            {
                return m_clIND130.ProcessDataFromTerminal(byData, iLen);
            }
			return false;
		}


		//============================================================================
		/// \Function	evtOnSendBytes()
		/// \return		void
		/// \brief		Send bytes to the terminal - called by the product DLL 
		///				when data needs to be forwarded to the terminal
		/// \param		bytes holding the data to be sent to the terminal
		/// \notes		
		//============================================================================
		private void evtOnSendBytes(byte[] byData, int iLen)
		{
			m_fBladeMain.SendToTerminal(byData);
		}

		//============================================================================
		/// \Function	evtOnSendString()
		/// \return		void
		/// \brief		Send a string to the terminal - called by the product DLL 
		///				when data needs to be forwarded to the terminal
		/// \param		string holding the data to be sent to the terminal
		/// \notes		
		//============================================================================
		private void evtOnSendString(string sData)
		{
			m_fBladeMain.SendToTerminal(sData);
		}

		//============================================================================
		/// \Function	evtOnGetMultilingualComboValues()
		/// \return		string
		/// \brief		Multi lingual support
		/// \param		string - ID for the message in resource
		/// \notes		
		//============================================================================
		private string evtOnGetMultilingualComboValues(string sData)
		{
			// The input is a list of "value=messageID" entries. For example, the entries "0=12"
			// and "1=13" become "0=<text 12>,1=<text 13>", joined with commas and with no trailing
			// comma.
			ArrayList clData = new ArrayList();
			FormUtils.FillArrayList(sData, ref clData);

			string sEnumData, sValue;

			char [] charSplit = new char[1]; charSplit[0] = '='; 
			sValue = "";
			for (int nCount = 0; nCount < clData.Count; nCount++)
			{
				sEnumData = (string)clData[nCount];
				
				string[] split = sEnumData.Split(charSplit);
				// Any entry that does not split into exactly two parts on '=' makes the whole
				// result an empty string. Earlier entries are thrown away too.
				if (split.Length != 2)
					return "";

				sValue += split[0];
				sValue += "="; 
				sValue += m_fBladeMain.GetMessageString(Convert.ToInt32(split[1].Trim()));

				if (nCount != clData.Count -1 )
					sValue += ",";
			}
			return sValue;

		}

		//============================================================================
		/// \Function	IsDataModified()
		/// \return		bool
		/// \brief		checks if the setup values are changed or not
		/// \param		None
		/// \notes		
		//============================================================================

		public bool IsDataModified()
		{
			if (m_clIND780 != null)
				return m_clIND780.IsDataModified();

			if (m_clIND310 != null)
				return m_clIND310.IsDataModified();

			if (m_clIND560 != null)
				return m_clIND560.IsDataModified();

            if (m_clIND130 != null)
                return m_clIND130.IsDataModified();

			return false;
		}

		public enum enumProductTalkID
		{
			MSGID_ERR_OK		= 1,
			MSGID_INFO_OK		= 2,
			MSGID_ERR_YESNO		= 3,
			MSGSTR_ERR_OK		= 4,
			MSGSTR_STATUS		= 21,
			MSGID_STATUS		= 22
		}

		/// <summary>
		/// Callback from the terminal module. The return value matters only for 3 (true when the
		/// user answers Yes) and for 31 and 32 (the file transfer result). Every other ID returns
		/// true.
		/// </summary>
		private bool evtOnProductTalk(int iID, string sData)
		{
			DialogResult drOption;

			switch (iID)
			{
				case 1:							//MSGID_ERR_OK
					// For the MSGID cases, sData must be a decimal message ID. A non-numeric value
					// throws from Convert.ToInt32.
					MessageBox.Show(m_fBladeMain.GetMessageString(Convert.ToInt32(sData, 10)), 
									AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case 2:							//MSGID_INFO_OK
					MessageBox.Show(m_fBladeMain.GetMessageString(Convert.ToInt32(sData, 10)), 
									AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
					break;
				case 3:							//MSGID_ERR_YESNO
					drOption = MessageBox.Show(m_fBladeMain.GetMessageString(Convert.ToInt32(sData, 10)),
												AppGlobals.APPTITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (drOption == DialogResult.Yes)
						return true;
					return false;
				case 4:							//MSGSTR_ERR_OK
					MessageBox.Show(sData, AppGlobals.APPTITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				// 11 shows raw text in the status bar. 12 looks up the text from a message ID
				// first. The terminal's replies come on the link's thread: the text is set on the
				// form's thread, without waiting for it.
				case 11:
				case 12:
					string sText = (iID == 11) ? sData : m_fBladeMain.GetMessageString(Convert.ToInt32(sData, 10));
					if (m_fBladeMain.InvokeRequired)
						m_fBladeMain.BeginInvoke((MethodInvoker)delegate { m_fBladeMain.m_sbpMessage.Text = sText; });
					else
						m_fBladeMain.m_sbpMessage.Text = sText;
					break;
				case 31:
					return m_fBladeMain.GetFileToTerminal(sData);
				case 32:
					return m_fBladeMain.SendFileToTerminal(sData);
				case 41:
					// 41 disables form operations and 42 re-enables them. Every 41 the module
					// sends needs a matching 42.
					m_fBladeMain.EnableFormOperations(false);
					break;
				case 42:
					m_fBladeMain.EnableFormOperations(true);
					break;
				case 34:
					m_fBladeMain.DisConnectFromTerminal(false, false);
					break;
				case 13://MSGID_CTRL_EVENT:
					m_fBladeMain.m_ctrlForm.ProcessControlEvent(sData);
					break;
				case 33:						//MSGID_CUSTOM_ERROR_OK:
					break;
				case 21:						//MSGID_SENDMSG:
					m_fBladeMain.SendToTerminal(sData);
					break;
				case 22:						//MSGID_CLOSEPORT:
					// Closes the port, sets the data mode ("1" gives mode 1 and anything else
					// gives 0), then reopens the port. The port must be closed before the mode
					// changes.
					m_fBladeMain.m_clCommCtrl.ClosePort();
					if (sData == "1")
						m_fBladeMain.m_clCommCtrl.DataMode = 1;
					else
						m_fBladeMain.m_clCommCtrl.DataMode = 0;
                    m_fBladeMain.m_clCommCtrl.OpenPort(false);

					break;
				default:
					break;
			}
			return true;
		}

		//============================================================================
		/// \Function	ClearValues()
		/// \return		bool
		/// \brief		Clears setup values. Load default values into data structure and 
		///				store continuous log in data file.
		/// \param		none
		/// \notes		
		//============================================================================
		public bool ClearValues(StringCollection VariableCollect)
		{
			// A null or empty collection returns false before any module is called.
			if (VariableCollect == null || VariableCollect.Count <= 0 )
				return false;

			if (m_clIND780 != null)
				return m_clIND780.InvokeFunction("ClearValues", VariableCollect);
			else if (m_clIND310 != null)
				return m_clIND310.InvokeFunction("ClearValues", VariableCollect);
			else if (m_clIND560 != null)
				return m_clIND560.InvokeFunction("ClearValues", VariableCollect);
            else if (m_clIND130 != null)
                return m_clIND130.InvokeFunction("ClearValues", null);

			return true;
		}

		//============================================================================
		/// \Function	ResetScale()
		/// \return		bool
		/// \brief		Resets Scale. Sends a request to the terminal and retrieves the
		///				Default setup values.
		/// \param		none
		/// \notes		
		//============================================================================
		public bool ResetScale(StringCollection VariableCollect)
		{
			if (m_clIND780 != null)
				return m_clIND780.InvokeFunction("ResetScale", VariableCollect);
			else if (m_clIND310 != null)
				return m_clIND310.InvokeFunction("ResetScale", VariableCollect);
            else if (m_clIND560 != null)
                return m_clIND560.InvokeFunction("ResetScale", VariableCollect);
            else if (m_clIND130 != null)
                return m_clIND130.InvokeFunction("ResetScale", null);

			return false;			
		}

		//============================================================================
		/// \Function	ResetApplication()
		/// \return		bool
		/// \brief		Resets Application. Resets only the application status.
		/// \param		none
		/// \notes		
		//============================================================================
        public bool ResetApplication()
        {
            if (m_clIND780 != null)
                return m_clIND780.InvokeFunction("ResetApplication", null);
            else if (m_clIND310 != null)
                return m_clIND310.InvokeFunction("ResetApplication", null);
            else if (m_clIND560 != null)
                return m_clIND560.InvokeFunction("ResetApplication", null);
            else if (m_clIND130 != null)
                return m_clIND130.InvokeFunction("ResetApplication", null);

			return false;			
		}

		//============================================================================
		/// \Function	ResetTerminal()
		/// \return		bool
		/// \brief		Resets Terminal. Resets Terminal only
		/// \param		none
		/// \notes		
		//============================================================================
        public bool ResetTerminal()
        {
            if (m_clIND780 != null)
                return m_clIND780.InvokeFunction("ResetTerminal", null);
            else if (m_clIND310 != null)
                return m_clIND310.InvokeFunction("ResetTerminal", null);
            else if (m_clIND560 != null)
                return m_clIND560.InvokeFunction("ResetTerminal", null);
            else if (m_clIND130 != null)
                return m_clIND130.InvokeFunction("ResetTerminal", null);

			return false;			
		}

		//============================================================================
		/// \Function	ResetCommunication()
		/// \return		bool
		/// \brief		Resets Communication. Resets the default values for Communication
		/// \param		none
		/// \notes		
		//============================================================================
        public bool ResetCommunication()
        {
            if (m_clIND780 != null)
                return m_clIND780.InvokeFunction("ResetCommunication", null);
            else if (m_clIND310 != null)
                return m_clIND310.InvokeFunction("ResetCommunication", null);
            else if (m_clIND560 != null)
                return m_clIND560.InvokeFunction("ResetCommunication", null);
            else if (m_clIND130 != null)
                return m_clIND130.InvokeFunction("ResetCommunication", null);

			return false;			
		}

		//============================================================================
		/// \Function	ResetMaintenance()
		/// \return		bool
		/// \brief		Resets Maintenance. Resets the default values for Maintenance
		/// \param		none
		/// \notes		
		//============================================================================
        public bool ResetMaintenance()
        {
            if (m_clIND780 != null)
                return m_clIND780.InvokeFunction("ResetMaintenance", null);
            else if (m_clIND310 != null)
                return m_clIND310.InvokeFunction("ResetMaintenance", null);
            else if (m_clIND560 != null)
                return m_clIND560.InvokeFunction("ResetMaintenance", null);
            else if (m_clIND130 != null)
                return m_clIND130.InvokeFunction("ResetMaintenance", null);

			return false;			
		}

		//============================================================================
		/// \Function	ResetAll()
		/// \return		bool
		/// \brief		Resets All setup variables to their default values
		/// \param		none
		/// \notes		
		//============================================================================
        public bool ResetAll()
        {
            if (m_clIND780 != null)
                return m_clIND780.InvokeFunction("ResetAll", null);
            else if (m_clIND310 != null)
                return m_clIND310.InvokeFunction("ResetAll", null);
            else if (m_clIND560 != null)
                return m_clIND560.InvokeFunction("ResetAll", null);
            else if (m_clIND130 != null)
                return m_clIND130.InvokeFunction("ResetAll", null);

			return false;			
		}


		//============================================================================
		/// \Function	ServerName()
		/// \return		string
		/// \brief		Sets or returns the terminal name
		/// \notes		
		//============================================================================
		public string ServerName
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.ServerName;

				if (m_clIND310 != null)
					return m_clIND310.ServerName;

				if (m_clIND560 != null)
					return m_clIND560.ServerName;

                if (m_clIND130 != null)
                    return m_clIND130.ServerName;


				return "";
			}

			set
			{
				if (m_clIND780 != null)
				{
					m_clIND780.ServerName = value;
					return;
				}

				if (m_clIND310 != null)
				{
					m_clIND310.ServerName = value;
					return;
				}

				if (m_clIND560 != null)
				{
					m_clIND560.ServerName = value;
					return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.ServerName = value;
                    return;
                }
			}
		}

		//============================================================================
		/// \Function	TerminalConnected()
		/// \return		bool
		/// \brief		Sets or returns whether terminal is connected or not
		/// \notes		
		//============================================================================
		public bool TerminalConnected
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.TerminalConnected;

				if (m_clIND310 != null)
					return m_clIND310.TerminalConnected;

				if (m_clIND560 != null)
					return m_clIND560.TerminalConnected;

                if (m_clIND130 != null)
                    return m_clIND130.TerminalConnected;

				return false;
			}

			set
			{
				if (m_clIND780 != null)
				{
					m_clIND780.TerminalConnected = value;
					return;
				}

				if (m_clIND310 != null)
				{
					m_clIND310.TerminalConnected = value;
					return;
				}

				if (m_clIND560 != null)
				{
					m_clIND560.TerminalConnected = value;
					return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.TerminalConnected = value;
                    return;
                }
			}
		}

		//============================================================================
		/// \Function	CreatedDate()
		/// \return		string
		/// \brief		Sets or returns the date and time, setup values were created
		/// \notes		
		//============================================================================
		public string CreatedDate
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.CreatedDate;

				if (m_clIND310 != null)
					return m_clIND310.CreatedDate;

				if (m_clIND560 != null)
					return m_clIND560.CreatedDate;

                if (m_clIND130 != null)
                    return m_clIND130.CreatedDate;

				return "";
			}

			set
			{
				if (m_clIND780 != null)
				{
					m_clIND780.CreatedDate = value;
					return;
				}

				if (m_clIND310 != null)
				{
					m_clIND310.CreatedDate = value;
					return;
				}

				if (m_clIND560 != null)
				{
					m_clIND560.CreatedDate = value;
					return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.CreatedDate = value;
                    return;
                }
			}
		}

		//============================================================================
		/// \Function	ModifiedDate()
		/// \return		string
		/// \brief		Sets or returns the date and time, setup values were Modified
		/// \notes		
		//============================================================================
		public string ModifiedDate
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.ModifiedDate;

				if (m_clIND310 != null)
					return m_clIND310.ModifiedDate;

				if (m_clIND560 != null)
					return m_clIND560.ModifiedDate;

                if (m_clIND130 != null)
                    return m_clIND130.ModifiedDate;


				return "";
			}

			set
			{
				if (m_clIND780 != null)
				{
					m_clIND780.ModifiedDate = value;
					return;
				}

				if (m_clIND310 != null)
				{
					m_clIND310.ModifiedDate = value;
					return;
				}

				if (m_clIND560 != null)
				{
					m_clIND560.ModifiedDate = value;
					return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.ModifiedDate = value;
                    return;
                }
			}
		}


		//============================================================================
		/// \Function	User()
		/// \return		string
		/// \brief		Sets or returns the user name for operation
		/// \notes		
		//============================================================================
		public string User
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.User;

				if (m_clIND310 != null)
					return m_clIND310.User;

				if (m_clIND560 != null)
					return m_clIND560.User;

                if (m_clIND130 != null)
                    return m_clIND130.User;

				return "";
			}

			set
			{
				if (m_clIND780 != null)
				{
					m_clIND780.User = value;
					return;
				}

				if (m_clIND310 != null)
				{
					m_clIND310.User = value;
					return;
				}

				if (m_clIND560 != null)
				{
					m_clIND560.User = value;
					return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.User = value;
                    return;
                }
			}
		}

		//============================================================================
		/// \Function	CheckSum()
		/// \return		string
		/// \brief		Sets or returns the checksum value
		/// \notes		
		//============================================================================
		public string CheckSum
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.CheckSum;

				if (m_clIND310 != null)
					return m_clIND310.CheckSum;

				if (m_clIND560 != null)
					return m_clIND560.CheckSum;

                if (m_clIND130 != null)
                    return m_clIND130.CheckSum;

				return "";
			}

			set
			{
				if (m_clIND780 != null)
				{
					m_clIND780.CheckSum = value;
					return;
				}

				if (m_clIND310 != null)
				{
					m_clIND310.CheckSum = value;
					return;
				}

				if (m_clIND560 != null)
				{
					m_clIND560.CheckSum = value;
					return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.CheckSum = value;
                    return;
                }
			}
		}

		//============================================================================
		/// \Function	SavedFileVersion()
		/// \return		string
		/// \brief		Sets or returns the Version for the data file
		/// \notes		
		//============================================================================
		public string SavedFileVersion
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.SavedFileVersion;

				if (m_clIND310 != null)
					return m_clIND310.SavedFileVersion;

				if (m_clIND560 != null)
					return m_clIND560.SavedFileVersion;

                if (m_clIND130 != null)
                    return m_clIND130.SavedFileVersion;
				return "";
			}

			set
			{
				if (m_clIND780 != null)
				{
					m_clIND780.SavedFileVersion = value;
					return;
				}

				if (m_clIND310 != null)
				{
					m_clIND310.SavedFileVersion = value;
					return;
				}

				if (m_clIND560 != null)
				{
					m_clIND560.SavedFileVersion = value;
					return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.SavedFileVersion = value;
                    return;
                }
			}
		}

		//============================================================================
		/// \Function	LoginUserName()
		/// \return		string
		/// \brief		Sets or returns the user name, used to login into terminal
		/// \notes		
		//============================================================================
		public string LoginUserName
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.m_sUserName;

				if (m_clIND310 != null)
					return m_clIND310.m_sUserName;

				if (m_clIND560 != null)
					return m_clIND560.m_sUserName;

				return "";
			}

		}

		//============================================================================
		/// \Function	AccessLevel()
		/// \return		string
		/// \brief		Returns the current access level of the product
		/// \notes		
		//============================================================================
		public string AccessLevel
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.AccessLevel;

				if (m_clIND310 != null)
					return m_clIND310.AccessLevel;

				if (m_clIND560 != null)
					return m_clIND560.AccessLevel;

				return "";
			}
		}

		//============================================================================
		/// \Function	AccessLimit()
		/// \return		byte
		/// \brief		Returns the current access limit of the product
		/// \notes		
		//============================================================================
		public byte AccessLimit
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.AccessLimit;

				if (m_clIND310 != null)
					return m_clIND310.AccessLimit;

				if (m_clIND560 != null)
					return m_clIND560.AccessLimit;

				// With no supported model loaded, the limit defaults to 4. The 130 model is not
				// consulted here, nor in AccessLevel and LoginUserName, so it always gets these
				// fallbacks.
				return (byte)4;
			}
		}


		//============================================================================
		/// \Function	IsTerminalReady()
		/// \return		bool
		/// \brief		Returns if Terminal is Ready for communication
		/// \notes		
		//============================================================================
		public bool IsTerminalReady
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.IsTerminalReady;

				if (m_clIND310 != null)
					return m_clIND310.IsTerminalReady;

				if (m_clIND560 != null)
					return m_clIND560.IsTerminalReady;

                if (m_clIND130 != null)
                    return m_clIND130.IsTerminalReady;

				return false;
			}

			set
			{
				if (m_clIND780 != null)
				{
					 m_clIND780.IsTerminalReady = value;
					 return;
				}

				if (m_clIND310 != null)
				{
					 m_clIND310.IsTerminalReady = value;
					 return;
				}

				if (m_clIND560 != null)
				{
					 m_clIND560.IsTerminalReady = value;
					 return;
				}

                if (m_clIND130 != null)
                {
                    m_clIND130.IsTerminalReady = value;
                    return;
                }
			}

		}

		//============================================================================
		/// \Function	DisconnectFromTerminal()
		/// \return		bool
		/// \brief		Terminates the communication between data in memory and
		///				the values in terminal
		/// \notes		
		//============================================================================
		public bool DisconnectFromTerminal()
		{
			if (m_clIND780 != null)
				return m_clIND780.DisconnectFromTerminal();

			if (m_clIND310 != null)
				return m_clIND310.DisconnectFromTerminal();

			if (m_clIND560 != null)
				return m_clIND560.DisconnectFromTerminal();

            if (m_clIND130 != null)
                return m_clIND130.DisconnectFromTerminal();

			return false;
		}

		//============================================================================
		/// \Function	InvokeFunction()
		/// \return		bool
		/// \brief		Enables a custom function in the DLL
		/// \param		string - method name
		/// \param		string collection - Parameters
		/// \notes		
		//============================================================================
		public bool InvokeFunction(string sFunc, StringCollection sColl)
		{
			if (m_clIND780 != null)
				return m_clIND780.InvokeFunction(sFunc, sColl); 

			if (m_clIND310 != null)
				return m_clIND310.InvokeFunction(sFunc, sColl); 

			if (m_clIND560 != null)
				return m_clIND560.InvokeFunction(sFunc, sColl); 

            if(m_clIND130 != null)
                return m_clIND130.InvokeFunction(sFunc, sColl);

			return false;
		}


		//============================================================================
		/// \Function	UnloadForm()
		/// \return		bool
		/// \brief		Unloads a form if it exists
		/// \param		Name of the form to be unloaded
		/// \notes		
		//============================================================================
		public bool UnloadForm(string sName)
		{
			if (m_clIND780 != null)
			{
				return m_clIND780.OnUnloadForm(sName);
			}

			if (m_clIND310 != null)
			{
				return m_clIND310.OnUnloadForm(sName);
			}

			if (m_clIND560 != null)
			{
				return m_clIND560.OnUnloadForm(sName);
			}

            if (m_clIND130 != null)
                return m_clIND130.OnUnloadForm(sName);

			// With no model loaded, this reports the form as unloaded.
			return true;
		}

        //============================================================================
        /// \Function	AfterTerminalConnect()
        /// \return		void
        /// \brief		Call after terminal connection is established
        /// \notes	
        //============================================================================
        public void AfterTerminalConnect()
        {
            if (m_clIND780 != null)
            {
                m_clIND780.AfterTerminalConnect();
            }
            else if (m_clIND310 != null)
            {
                m_clIND310.AfterTerminalConnect();
            }
            else if (m_clIND560 != null)
            {
                m_clIND560.AfterTerminalConnect();
            }
            else if (m_clIND130 != null)
            {
                m_clIND130.AfterTerminalConnect();
            }
        }

        //==============================================================================
		/// \Function	LoadDataTable()
		/// \return		bool
		/// \brief		Loads a Data File into data table
		/// \param		sTable - Table ID.  See Blade product DLLs for IDs
		/// \param		sFileName - File Name
		/// \param		dTable - data table where the file needs to be loaded
		/// \notes		
		//==============================================================================
		public bool LoadDataTable(string sTable, string sFileName, ref DataTable dTable)
		{
		
            if (m_clIND780 != null)
				return m_clIND780.LoadDataTable(sTable, sFileName, ref dTable);

			if (m_clIND310 != null)
				return m_clIND310.LoadDataTable(sTable, sFileName, ref dTable);

			if (m_clIND560 != null)
				return m_clIND560.LoadDataTable(sTable, sFileName, ref dTable);

			if (m_clIND130 != null)
				return m_clIND130.LoadDataTable(sTable, sFileName, ref dTable);

            return false;
		}

		//==============================================================================
		/// \Function	UpdateTable()
		/// \return		void
		/// \brief		Updates a Data File from data table
		/// \param		sTable - Table ID
		/// \notes		
		//==============================================================================
		public void UpdateTable(string sTable)
		{
			
		    if (m_clIND780 != null)
			    m_clIND780.UpdateTable(sTable);

			else if (m_clIND310 != null)
				m_clIND310.UpdateTable(sTable);

			else if (m_clIND560 != null)
				m_clIND560.UpdateTable(sTable);

			else if (m_clIND130 != null)
				m_clIND130.UpdateTable(sTable);
		}

		//==============================================================================
		/// \Function	ReadAllFromTerminal()
		/// \return		void
		/// \brief		Read all setup values from Terminal
		/// \param		None
		/// \notes		
		//==============================================================================
		public void ReadAllFromTerminal()
		{
			if (m_clIND780 != null)
				m_clIND780.ReadAllFromTerminal();

			else if (m_clIND310 != null)
				m_clIND310.ReadAllFromTerminal();

			else if (m_clIND560 != null)
				m_clIND560.ReadAllFromTerminal();

			else if (m_clIND130 != null)
				m_clIND130.ReadAllFromTerminal();

		}

		//==============================================================================
		/// \Function	WriteAllToTerminal()
		/// \return		void
		/// \brief		Write all setup values to terminal
		/// \param		Write File to be sent to terminal
		/// \notes
		//==============================================================================
		public void WriteAllToTerminal(string sWriteFile)
		{
			if (m_clIND780 != null)
				m_clIND780.WriteAllToTerminal(sWriteFile);

			else if (m_clIND310 != null)
				m_clIND310.WriteAllToTerminal(sWriteFile);

			else if (m_clIND560 != null)
				m_clIND560.WriteAllToTerminal(sWriteFile);

            else if (m_clIND130 != null)
                m_clIND130.WriteAllToTerminal(sWriteFile);
		}

		//==============================================================================
		/// \Function	GetPrintDataTable()
		/// \return		DataTable
		/// \brief		Returns Print Data Table as shown in XML File
		/// \param		GroupID
		/// \param		Data File Name
		/// \notes
		//==============================================================================
		public DataTable GetPrintDataTable(int TableID, string szFileName)
		{
			if (m_clIND780 != null)
				return m_clIND780.GetDataTable(TableID, szFileName);

			if (m_clIND310 != null)
				return m_clIND310.GetDataTable(TableID, szFileName);

			if (m_clIND560 != null)
				return m_clIND560.GetDataTable(TableID, szFileName);

            if (m_clIND130 != null)
                return m_clIND130.GetDataTable(TableID, szFileName);
			
			return null;
		
		}

		//==============================================================================
		/// \Function	GetPrintReportTreePath()
		/// \return		string
		/// \brief		Returns PrintReportTree.xml absolute path
		/// \notes
		//==============================================================================
		public string GetPrintReportTreePath()
		{
			// Built from ProductPath with a backslash separator, for example "C:\Prod" gives
			// "C:\Prod\PrintReportTree.xml".
			return ProductPath + "\\PrintReportTree.xml";
		}

		//==============================================================================
		/// \Function	LoginCompleted()
		/// \return		bool
		/// \brief		Checks whether processing asked for login is completed or not
		/// \notes
		//==============================================================================
		public bool LoginCompleted
		{
			get
			{
				if (m_clIND780 != null)
					return m_clIND780.LoginCompleted;

				if (m_clIND310 != null)
					return m_clIND310.LoginCompleted;

				if (m_clIND560 != null)
					return m_clIND560.LoginCompleted;

                if (m_clIND130 != null)
                    return m_clIND130.LoginCompleted;

				// With no model loaded, login counts as completed.
				return true;
			}
		}

		//==============================================================================
		/// \Function	ProductName()
		/// \return		string
		/// \brief		Returns the connected instrument product name
		/// \notes
		//==============================================================================
		public string ProductName
		{
			get
			{
				if( m_clIND780 !=null )
					return m_clIND780.ProductName;

				if( m_clIND310 != null)
					return m_clIND310.ProductName;

				if( m_clIND560 != null)
					return m_clIND560.ProductName;

                if (m_clIND130 != null)
                    return m_clIND130.ProductName;

				return "";
			}
		}

		//==============================================================================
		/// \Function	GetAccessRights()
		/// \return		string
		/// \brief		Get the current control state for a given name
		/// \param		sUserName - Provided User Name
		/// \notes
		//==============================================================================
		public string GetAccessRights(string sUserName)
		{
			if( m_clIND780 != null)
				return m_clIND780.GetAccessRights(sUserName);

			if( m_clIND310 != null)
				return m_clIND310.GetAccessRights(sUserName);

			if( m_clIND560 != null)
				return m_clIND560.GetAccessRights(sUserName);

            if (m_clIND130 != null)
                return m_clIND130.GetAccessRights(sUserName);

            return "";
		}
		
		//==============================================================================	
		/// \Function	PacSelected()
		/// \return		int
		/// \brief		Returns index of selected pac / Sets the selected pac
		/// \notes
		//==============================================================================	
		public int PacSelected
		{
			// Returns the position of the selected pac in the installed-pac list, not its ID. For
			// example, with installed IDs {"0","3"} and the module reporting ID 3, this returns 1.
			// An unknown ID, or no pacs, returns 0.
			get
			{
                if (m_sAvailPacId == null)
                    return 0;

                int nPacID = 0;

				if( m_clIND780 != null)
					nPacID = m_clIND780.PacSelected;

				else if( m_clIND310 != null)
					nPacID = m_clIND310.PacSelected;

				else if( m_clIND560 != null)
					nPacID = m_clIND560.PacSelected;

                else if (m_clIND130 != null)
                    nPacID = m_clIND130.PacSelected;


                int iPacID;
                for (int i = 0; i < m_sAvailPacId.Length; ++i)
                {
                    // Every stored ID must be numeric, or Convert.ToInt32 throws out of this
                    // getter.
                    iPacID = Convert.ToInt32(m_sAvailPacId[i]);
                    if (iPacID == nPacID)
                        return i;
                }
            
                return 0;
            }

			// Takes a list position, looks up the pac ID at that position and passes the ID to the
			// module. A bad position or non-numeric ID is only logged to the console.
			set
			{
                try
                {
                    string sPacID = m_sAvailPacId[value];
                    int iPacID = Convert.ToInt32(sPacID);

                    if( m_clIND780 != null)
					    m_clIND780.PacSelected = iPacID;

                    else if (m_clIND310 != null)
                        m_clIND310.PacSelected = iPacID;

                    else if (m_clIND560 != null)
                        m_clIND560.PacSelected = iPacID;

                    else if (m_clIND130 != null)
                        m_clIND130.PacSelected = iPacID;
                }
                catch(Exception e)
                {
                    Console.WriteLine("BladeProduct PacSelected " + e.Message);
                }
			}
		}

		//==============================================================================
        /// \Function	GetTemplateTable()
		/// \return		DataTable
		/// \brief		Returns Template Data Table
		/// \param		None
		/// \notes
		//==============================================================================	
		public DataTable GetTemplateTable()
		{
			if( m_clIND780 != null)
				return m_clIND780.GetTemplateTable();

			if( m_clIND310 != null)
				return m_clIND310.GetTemplateTable();

			if( m_clIND560 != null)
				return m_clIND560.GetTemplateTable();

            if (m_clIND130 != null)
                return m_clIND130.GetTemplateTable();

			return null;
		}

		//==============================================================================
        /// \Function	IsEthernetConnection()
		/// \return		bool
		/// \brief		Sets/Returns whether the ethernet is connection preferred
		/// \param		None
		/// \notes
		//==============================================================================	
		public bool IsEthernetConnection
		{
            get
            {
                if (m_clIND780 != null)
                    return m_clIND780.IsEthernetConnection;

                if (m_clIND310 != null)
                    return m_clIND310.IsEthernetConnection;

                if (m_clIND560 != null)
                    return m_clIND560.IsEthernetConnection;

                if (m_clIND130 != null)
                    return m_clIND130.IsEthernetConnection;

                // Defaults to true when no model is loaded.
                return true;
            }

            // Each model is checked on its own, not with else-if. Only one object is ever
            // non-null, so at most one assignment takes effect.
            set
            {
                if (m_clIND780 != null)
                    m_clIND780.IsEthernetConnection = value;

                if (m_clIND310 != null)
                    m_clIND310.IsEthernetConnection = value;

                if (m_clIND560 != null)
                    m_clIND560.IsEthernetConnection = value;

                if (m_clIND130 != null)
                    m_clIND130.IsEthernetConnection = value;
            }
		}

		//==============================================================================
        /// \Function	PacName()
		/// \return		string
		/// \brief		Returns selected Pac's name
		/// \param		None
		/// \notes
		//==============================================================================	
		public string PacName
		{
			get
			{
				// Works from the list position given by PacSelected, not the pac ID. Position 1 is
				// "Fill"; every other position is "None".
				switch(PacSelected)
				{
					case 0: return "None";
					case 1: return "Fill";
					default:
						break;
				}
				return "None";
			}
		}

		//==============================================================================
        /// \Function	VerifyConnectedProduct()
		/// \return		bool
		/// \brief		Verifies whether connected product in terminal is same as expected product, If not
        ///             it will request user to connect next matching product.
		/// \param		None
		/// \notes
		//==============================================================================	
		public bool VerifyConnectedProduct()
		{
			// With no model loaded, this returns true, so the check passes.
			if( m_clIND780 != null)
				return m_clIND780.VerifyConnectedProduct();

			if( m_clIND310 != null)
				return m_clIND310.VerifyConnectedProduct();

			if( m_clIND560 != null)
				return m_clIND560.VerifyConnectedProduct();

            if (m_clIND130 != null)
                return m_clIND130.VerifyConnectedProduct();

			return true;
		}
			
		//==============================================================================
        /// \Function	DownloadIcon()
		/// \return		string
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================
		public string DownloadIcon
		{
			get{return m_sDownloadIcon;}
			set{m_sDownloadIcon = value;}
		}
		
		//==============================================================================
        /// \Function	DownloadAvailable()
		/// \return		bool
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public bool DownloadAvailable
		{
			get{return m_bDownloadAvailable;}
			set{m_bDownloadAvailable = value;}
		}

		//==============================================================================
        /// \Function	InvokeFlashDownload()
		/// \return		void
		/// \brief		invokes the Flash Download Application
		/// \param		None
		/// \notes
		//==============================================================================	
		public void InvokeFlashDownload()
		{
			// Separate if statements rather than else-if. Only one object is non-null, so the
			// download starts at most once.
			if( m_clIND780 != null)
				m_clIND780.InvokeFlashDownload();

			if( m_clIND310 != null)
				m_clIND310.InvokeFlashDownload();

			if( m_clIND560 != null)
				m_clIND560.InvokeFlashDownload();

            if (m_clIND130 != null)
                m_clIND130.InvokeFlashDownload();

		}
		
		//==============================================================================
        /// \Function	COMPortDownloadSettings()
		/// \return		string
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public string COMPortDownloadSettings
		{
			get{return m_sDldComPortSettings;}
		}
		
		//==============================================================================
        /// \Function	EthernetDownloadSettings()
		/// \return		string
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public string EthernetDownloadSettings
		{
			get{return m_sDldEthernetSettings;}
		}
		
		//==============================================================================
        /// \Function	DownloadApp()
		/// \return		string
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public string DownloadApp
		{
			get{return m_sDownloadApp;}
			set{m_sDownloadApp = value;}
		}

		//==============================================================================
        /// \Function	DeviceInfo()
		/// \return		string
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public string DeviceInfo
		{
			get
			{
                if (m_clIND780 != null)
					return m_clIND780.DeviceInfo;

				if (m_clIND310 != null)
					return m_clIND310.DeviceInfo;

				if (m_clIND560 != null)
					return m_clIND560.DeviceInfo;

                if (m_clIND130 != null)
                    return m_clIND130.DeviceInfo;

                return "";
			}
		}

		//==============================================================================
        /// \Function	ConnectionInfo()
		/// \return		string
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public string ConnectionInfo
		{
			get
			{
				if (TerminalConnected == false)
					return "";

				string sInfo = "Connection:\r\n";
				if (IsEthernetConnection == true)
				{
					sInfo += " Ethernet: " + IPAddress + ", " + EthernetPortNumber.ToString();
				}
				else
				{
					sInfo += " Serial: " + BaudRate + ", " + DataBits + ", " + Parity + ", " + StopBits;
				}

				return sInfo;
			}
		}

		//==============================================================================
        /// \Function	ResetProduct()
		/// \return		void
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public void ResetProduct()
		{
			// Each branch returns as soon as the loaded model has been reset.
			if (m_clIND780 != null)
			{
				m_clIND780.ResetProduct();
				return;
			}
			if (m_clIND310 != null)
			{
				m_clIND310.ResetProduct();
				return;
			}
			if (m_clIND560 != null)
			{
				m_clIND560.ResetProduct();
				return;
			}
            if (m_clIND130 != null)
                m_clIND130.ResetProduct();
		}

		//==============================================================================
        /// \Function	IsReportMustDisplay()
		/// \return		bool
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public bool IsReportMustDisplay(string sSharedVar)
		{
			if (m_clIND780 !=null)
				return m_clIND780.IsReportMustDisplay(sSharedVar);

			if (m_clIND310 !=null)
				return m_clIND310.IsReportMustDisplay(sSharedVar);

			if (m_clIND560 !=null)
				return m_clIND560.IsReportMustDisplay(sSharedVar);

            if (m_clIND130 != null)
                return m_clIND130.IsReportMustDisplay(sSharedVar);

			return true;
		}

		//==============================================================================
		/// \Function	CheckForApprovalAndModify()
		/// \return		bool
		/// \brief		
		/// \param		None
		/// \notes
		//==============================================================================	
		public bool CheckForApprovalAndModify(string sFormName)
		{
			if( m_clIND780 != null)
		       return m_clIND780.CheckForApprovalAndModify(sFormName);


			if( m_clIND310 != null)
				return m_clIND310.CheckForApprovalAndModify(sFormName);

			if( m_clIND560 != null)
				return m_clIND560.CheckForApprovalAndModify(sFormName);

            if (m_clIND130 != null)
                return m_clIND130.CheckForApprovalAndModify(sFormName);
			return true;
		}

		//==============================================================================
		/// \Function	HasTemplateWriteAccess()
		/// \return		bool
		/// \brief		
		/// \notes
		//==============================================================================	
		public bool HasTemplateWriteAccess()
		{
			if( m_clIND780 != null)
				return m_clIND780.HasTemplateWriteAccess();


			if( m_clIND310 != null)
				return m_clIND310.HasTemplateWriteAccess();

			if( m_clIND560 != null)
				return m_clIND560.HasTemplateWriteAccess();

            if (m_clIND130 != null)
                return m_clIND130.HasTemplateWriteAccess();
			return true;
		}

		#endregion Public functions


		/// <summary>
		/// Used only for the 560 model, when a value is read. The euro, one-quarter and one-half
		/// characters are swapped for the matching _ALTER codes before the value reaches the
		/// caller. The three swaps are independent, so their order does not matter.
		/// </summary>
		private string ReplaceSpecialCharacters(string sValue)
		{
			char chFrom, chTo;

			chFrom = (char)BladeProduct.EURO_CURR_ASCII; chTo = (char)BladeProduct.EURO_CURR_ALTER;
			sValue = sValue.Replace(chFrom, chTo);

			chFrom = (char)BladeProduct.FRACT_ONE_QUART_ASCII; chTo = (char)BladeProduct.FRACT_ONE_QUART_ALTER;
			sValue = sValue.Replace(chFrom, chTo);

			chFrom = (char)BladeProduct.FRACT_ONE_HALF_ASCII; chTo = (char)BladeProduct.FRACT_ONE_HALF_ALTER;
			sValue = sValue.Replace(chFrom, chTo);

			return sValue;
		}

		/// <summary>
		/// Reverses ReplaceSpecialCharacters before a 560 value is written. Each _ALTER code goes
		/// back to its _ASCII character, so a value read and then written unchanged reaches the
		/// module as it was stored. Any 20, 21 or 22 character a user types is also converted here.
		/// </summary>
		private string UndoReplaceSpecialCharacters(string sValue)
		{
			char chFrom, chTo;

			chFrom = (char)BladeProduct.EURO_CURR_ALTER; chTo = (char)BladeProduct.EURO_CURR_ASCII;
			sValue = sValue.Replace(chFrom, chTo);

			chFrom = (char)BladeProduct.FRACT_ONE_QUART_ALTER; chTo = (char)BladeProduct.FRACT_ONE_QUART_ASCII;
			sValue = sValue.Replace(chFrom, chTo);

			chFrom = (char)BladeProduct.FRACT_ONE_HALF_ALTER; chTo = (char)BladeProduct.FRACT_ONE_HALF_ASCII;
			sValue = sValue.Replace(chFrom, chTo);

			return sValue;
		}
	}

}
