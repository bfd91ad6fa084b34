namespace Blade {
	using System;
	using System.Data;
	using System.IO;
	using System.Reflection;
	using System.Resources;
	using System.Xml;

	/// <summary>
	/// Descriptions : This is the code content for the Mesage Translation.
	/// </summary>
	public class BladeMsgTranslator {
		// class attributes
		private int m_iLanguage;
		private string m_sEnglishXMLFile;
		private DataSet m_dsEnglish;
		private string m_sLanguageXMLFile;
		private DataSet m_dsLanguage;
		private DataTable m_dtLanguageTable;
		private DataTable m_dtEnglishTable;


		/// <summary>
		/// Default constructor
		/// </summary>
		public BladeMsgTranslator() {
			m_iLanguage = 1;
			m_sEnglishXMLFile = null;
			m_sLanguageXMLFile = null;
		}


		/// <summary>
		/// To get error message provided a XML file has been opened
		/// </summary>
		/// <param name="iMsgID">error (message) code</param>
		/// <returns>an error message in a string, an empty string is returned 
		/// 		 if no message is found.</returns>
		public string GetMessage(int iMsgID) {
			string sMessage = "";
			// Message columns are named "M" plus the code zero-padded to six digits, e.g. 42 gives
			// "M000042"; a negative code gives "M-000042".
			string sMsgID = "M" + iMsgID.ToString("D6");
			// Language 0 means English, so the language table is skipped even when one was loaded
			// earlier.
			if ((m_iLanguage != 0) && (null != m_dsLanguage)) {
				try {
					if (null != m_dtLanguageTable) {
						// Only the first row of the Messages table is read, so each message is a
						// column of that row. A missing column or empty table throws and is
						// treated as not found.
						sMessage = m_dtLanguageTable.Rows[0][sMsgID].ToString();
					}
				}
				catch (Exception exp) {
					Console.WriteLine(exp.Message);
					sMessage = "";
				}
			}
			// An empty string in the language file counts as not found, so the English text is
			// used instead.
			if ((null == sMessage) || (0 == sMessage.Length)) {
				try {
					if (null != m_dtEnglishTable) {
						sMessage = m_dtEnglishTable.Rows[0][sMsgID].ToString();
					}
				}
				catch (Exception exp) {
					Console.WriteLine(exp.Message);
					sMessage = "";
				}
			}

			return sMessage;
		}


		/// <summary>
		/// Property to get the current language that the translator is working
		/// </summary>
		/// <value> an integer specifying the current language that the translator is working
		/// </value>
		public int Language {
			get {
				return m_iLanguage;
			}
		}



		public bool SetEnglishMessageFile(int iLanguageID, string sXMLFile) {
			bool bSuccess;
			// This also sets the current language, so calling it after SetMessageFile overwrites
			// that language ID.
			m_iLanguage = iLanguageID;
			m_sEnglishXMLFile = sXMLFile;
			Console.WriteLine("Before");

			bSuccess = CreateDataSet(sXMLFile, out m_dsEnglish);
			Console.WriteLine("After");
			if (!bSuccess) {
				return false;
			}
			bSuccess = CreateTable(m_dsEnglish, out m_dtEnglishTable);
			return bSuccess;
		}


		public bool SetMessageFile(int iLanguageID, string sXMLFile) {
			m_iLanguage = iLanguageID;

			// For language 0 no file is read and the previous language dataset is kept, so
			// GetMessage relies on the language check to ignore it.
			if (m_iLanguage == 0) {
				return true;
			}

			m_sLanguageXMLFile = sXMLFile;

			// If language is not english, open the corresponding XML file (if any) for translation
			bool bSuccess = CreateDataSet(sXMLFile, out m_dsLanguage);
			if (!bSuccess) {
				return false;
			}
			bSuccess = CreateTable(m_dsLanguage, out m_dtLanguageTable);
			return bSuccess;
		}


		/// <summary>
		/// Create a table based on the input dataset
		/// </summary>
		/// <param name="dsMessage">translated message dataset</param>
		/// <param name="dtTable">message table, null is returned if somehow we could not 
		/// get message table (should be an error)</param>
		private bool CreateTable(DataSet dsMessage, out DataTable dtTable) {
			dtTable = null;
			try {
				// Indexing Tables by a missing name gives null rather than throwing, so this can
				// return true with a null table; GetMessage then falls back or returns "".
				dtTable = dsMessage.Tables["Messages"];
			}
			catch (Exception exp) {
				Console.WriteLine(exp.Message);
				return false;
			}
		    return true;
		}

		/// <summary>
		/// Create dataset from a give XML file
		/// </summary>
		private bool CreateDataSet(string sXMLFile, out DataSet dsMessage) {
			dsMessage = null;

			try {
				// The file path becomes the DataSet name, and the table name comes from the XML
				// elements.
				dsMessage = new DataSet(sXMLFile);
				using (XmlReader reader = XmlReader.Create(sXMLFile, CreateReaderSettings())) {
					dsMessage.ReadXml(reader);
				}
			}
			catch (Exception exp){
				Console.WriteLine(exp.Message);
				return false;
			}
		    return true;
		}

		/// <summary>
		/// Create dataset from a given XML stream
		/// </summary>
		private bool CreateDataSet(Stream sData, out DataSet dsMessage) {
			dsMessage = null;

			try {
				dsMessage = new DataSet();
				using (XmlReader reader = XmlReader.Create(sData, CreateReaderSettings())) {
					dsMessage.ReadXml(reader);
				}
			}
			catch (Exception exp){
				Console.WriteLine(exp.Message);
				return false;
			}
		    return true;
		}

		private static XmlReaderSettings CreateReaderSettings() {
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are refused and no resolver is set, so the message file cannot pull in external
			// entities or documents.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			return settings;
		}


		private Stream GetXMLDataStream(int language) {
			ResourceManager rm = new ResourceManager("BladeMsgTranslator", Assembly.GetExecutingAssembly());
			Stream resourceStream;
			switch (language) {
				case 1:
					resourceStream = Assembly.GetExecutingAssembly().
						GetManifestResourceStream("Blade.English.xml");
					break;
				default:
					// default to English
					resourceStream = Assembly.GetExecutingAssembly().
						GetManifestResourceStream("Blade.English.xml");
					break;
			}
			return resourceStream;
		}

	}
}
