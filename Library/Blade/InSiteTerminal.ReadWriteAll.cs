/*
 * Reads and writes the whole terminal setup for the InSiteTerminal partial class, and holds
 * helpers around that work. ReadAllDataFromTerminal walks the Group, VarGroup and Variable tables
 * of the decrypted read/write-all file and reads each listed variable from the terminal, expanding
 * per-instance names. WriteAllToTerminal loads a setup file through ReadFromDataXML, then sends
 * each tare, target, container and calibration-test table marked available, one at a time, by
 * setting m_nLoadedTable before UpdateTable. Access rights, approval state and device information
 * are read live through GetCurrentValue, so properties such as AccessLimit query the terminal on
 * each get. The ReadWriteAllFile setter must run before variable approval checks, since it fills
 * m_dtApproval from that file.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Xml.Serialization;
using InsiteSecurity;
namespace Blade
{

public partial class InSiteTerminal
{
    /// <summary>
    /// Mirrors LOADTABLES value for value (TABLE_CALFREE1 = 1 through TABLE_CONTAINERTABLE = 21),
    /// so members must not be reordered on one side only. TABLE_NO_TABLE is 0.
    /// ReadAllDataFromTerminal resets m_nLoadedTable to it, and WriteAllToTerminal sets
    /// m_nLoadedTable to a table member before each UpdateTable call.
    /// </summary>
    private enum EXCALTABLES
    {
        TABLE_NO_TABLE,
        TABLE_CALFREE1,
        TABLE_CALFREE2,
        TABLE_CALFREE3,
        TABLE_CALFREE4,
        TABLE_TARETABLE,
        TABLE_TARGETTABLE,
        TABLE_SHIFTVAL1,
        TABLE_SHIFTVAL2,
        TABLE_SHIFTVAL3,
        TABLE_SHIFTVAL4,
        TABLE_ALIBI,
        TABLE_MAINTENANCE,
        TABLE_ERROR,
        TABLE_CALTEST1,
        TABLE_CALTEST2,
        TABLE_CALTEST3,
        TABLE_CALTEST4,
        TABLE_CHANGE,
        TABLE_DISCRETE_INPUT,
        TABLE_DISCRETE_OUTPUT,
        TABLE_CONTAINERTABLE,
    };

    /// <summary>
    /// Pack = 1 asks for sequential layout with no padding between fields. The constructor is the
    /// only place caDesctiption gets a buffer; a default-constructed TareTable leaves it null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct TareTable
    {
        public int nTareID;
        public int nUnit;
        public double dTareWeight;
        public Byte[] caDesctiption;
        public int nNValue;
        public double dTotal;
        public TareTable(int nSize)
        {
            nTareID = 0;
            nUnit = 0;
            dTareWeight = 0;
            nNValue = 0;
            dTotal = 0;
            caDesctiption = new byte[nSize];
        }
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct ContainerTareTable
    {
        public int nTareID;
        public int nUnit;
        public double dTareWeight;
        public double dMinTareWeight;
        public double dMaxTareWeight;
        public Byte[] caDesctiption;
        public int nNValue;
        public double dTotal;
        /// <summary>
        /// Like TareTable but with minimum and maximum tare weights. Every numeric field starts at
        /// zero and the description buffer gets nSize bytes.
        /// </summary>
        public ContainerTareTable(int nSize)
        {
            nTareID = 0;
            nUnit = 0;
            dTareWeight = 0;
            nNValue = 0;
            dTotal = 0;
            dMinTareWeight = 0;
            dMaxTareWeight = 0;
            caDesctiption = new byte[nSize];
        }
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct TargetTable
    {
        public int nTareID;
        public int nUnit;
        public double dTareWeight;
        public double dSpill;
        public double dPlusTol;
        public double dMinusTol;
        public double dFine;
        public Byte[] caDesctiption;
        /// <summary>
        /// All numeric fields start at zero and caDesctiption is allocated with nSize bytes, so
        /// code that fills a description needs a value built through this constructor.
        /// </summary>
        public TargetTable(int nSize)
        {
            nTareID = 0;
            nUnit = 0;
            dTareWeight = 0;
            dSpill = 0;
            dPlusTol = 0;
            dMinusTol = 0;
            dFine = 0;
            caDesctiption = new byte[nSize];
        }
    };

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct AlibiTable
    {
        public int nTimeStamp;
        public Byte[] bTransaction;
        public Byte[] bNet;
        public Byte[] bTare;
        public Byte bCompositeA;
        public Byte bCompositeB;
        public Byte bCheckDigit;
        /// <summary>
        /// The transaction, net and tare buffers each get nWtSize bytes, so all three weights share
        /// one width. The time stamp and the single-byte fields start at zero.
        /// </summary>
        public AlibiTable(int nWtSize)
        {
            nTimeStamp = 0;
            bCompositeA = 0;
            bCompositeB = 0;
            bCheckDigit = 0;
            bTransaction = new byte[nWtSize];
			bNet = new byte[nWtSize];
			bTare = new byte[nWtSize];
        }

    };

    private struct CONNECTIONS_TABLE
    {
        public string IOConnection;
        public string OutputTrigger;
        public string PrintTemplates;
        public string IOPort;
        public string AddCheckSum;
        public string NoOfNodes;
        //Assign to Use based on Trigger
        public string AssUsagePort1;
        public string AssUsagePort2;
        public string AssUsagePort3;

    };

    /// <summary>
    /// The values are the standard ASCII control codes, so a cast to byte gives the framing byte
    /// directly. For example, (byte)enumASCII.STX is 0x02, the first byte CheckPacket requires.
    /// </summary>
    public enum enumASCII
    {
        STX = 2,
        ETX = 3,
        EOT = 4,
        ACK = 6,
        LF = 10,
        CR = 13,
        NACK = 21
    }

    /// <summary>
    /// Ids fall in blocks starting at 1, 11, 21, 31 and 41, each counting up from its explicit
    /// value. The four alias members at the end reuse existing numbers, so SHOW_PROGRESS equals
    /// WND_DISABLEFORMOPER (41).
    /// </summary>
    public enum enumProductTalkID
    {
        MSGID_ERR_OK = 1,
        MSGID_INFO_OK,
        MSGID_ERR_YESNO,
        MSGSTR_ERR_OK,
        MSGSTR_STATUS = 11,
        MSGID_STATUS,
        MSG_ID_CONTROL_STAT,
        MSGSENDDATATOPORT = 21,
        CHANGEPORTMODE,
        MSG_DLD_FILE = 31,
        MSG_UPLD_FILE,
        MSG_OPENPORT,
        MSG_CLOSEPORT,
        WND_DISABLEFORMOPER = 41,
        WND_ENABLEFORMOPER,
        // The names IND560.Class.cs uses (through the alias Action).
        DOWNLOAD_FILE = MSG_DLD_FILE,
        UPLOAD_FILE = MSG_UPLD_FILE,
        SHOW_PROGRESS = WND_DISABLEFORMOPER,
        HIDE_PROGRESS = WND_ENABLEFORMOPER
    }

    // The same numbers as EXCALTABLES: LoadDataTable unboxes an EXCALTABLES value as LOADTABLES.
    private enum LOADTABLES
    {
        CALIBRATIONFREECALC1 = 1, CALIBRATIONFREECALC2, CALIBRATIONFREECALC3, CALIBRATIONFREECALC4,
        TARETABLELIST, TARGETTABLELIST, SHIFTLIST1, SHIFTLIST2, SHIFTLIST3, SHIFTLIST4,
        ALIBILIST, MAINTENANCELIST, ERRORLIST,
        CALIBRATIONTESTLIST1, CALIBRATIONTESTLIST2, CALIBRATIONTESTLIST3, CALIBRATIONTESTLIST4,
        CHANGELIST, DISCRETEINPUTLIST, DISCRETEOUTPUTLIST, CONTAINERTABLELIST
    }

    // The DIOValidity column of the discrete I/O table.
    private enum DIOValidity
    {
        INPUT_DIO = DIO_DISCRETEINPUT,
        OUTPUT_DIO = DIO_DISCRETEOUTPUT
    }

    // Talk ids used when a setup file is read: an error message, and the yes/no question.
    private static class OnProductEventHandler
    {
        public static class ResourceSource
        {
            public const int Error = (int)enumProductTalkID.MSGID_ERR_OK;
            public const int ConfigFile = (int)enumProductTalkID.MSGID_ERR_YESNO;
        }
    }
    
    //Events
    public delegate string GetMultilingualComboValues(string sData);
    public delegate bool OnProductTalkHandler(int iID, string sData);
    public delegate void OnSendStringToTerminal(string sData);
    public delegate void OnSendBytesToTerminal(byte[] byData, int iLen);

    /// <summary>
    /// Follows each group to its variable groups and then to their variables, and asks the terminal
    /// for each variable's current value; the returned values are discarded here. Any exception,
    /// such as a non-numeric Instance or Pac, ends the whole read and is only written to the
    /// console, which also skips the table creation after the loop.
    /// </summary>
    private void ReadAllDataFromTerminal()
    {
        try
        {
            DataSet dsXmlDataSet = new DataSet();

            // A missing Group, VarGroup or Variable table leaves the matching DataTable null, and
            // the first use below then throws into the catch.
            SecurityUtils.DecryptFile(dsXmlDataSet, ReadWriteAllFile);
            DataTable dtFormGroup = dsXmlDataSet.Tables["Group"];
            DataTable dtFormVarGroup = dsXmlDataSet.Tables["VarGroup"];
            DataTable dtFormVariable = dsXmlDataSet.Tables["Variable"];


            int nTotalGroups = dtFormGroup.Rows.Count;
            string sGroupName;
            string sExpression;
            string sInstance;
            string sVariable;
            string sPac;
            int nInstance;
            int nPac;
            string sID;

            for (int i = 0; i < nTotalGroups; i++)
            {
                sGroupName = dtFormGroup.Rows[i]["Name"].ToString();
                // The first row carrying this name supplies the Group_Id that selects its variable
                // groups.
                sExpression = "Name = '" + sGroupName + "'";
                DataRow[] drGroup = dtFormGroup.Select(sExpression);
                if (drGroup == null)
                {
                    continue;
                }

                if (drGroup.Length <= 0)
                {
                    continue;
                }

				sExpression = "Group_Id = " + drGroup[0]["Group_Id"];
				DataRow[] drVarGroup = dtFormVarGroup.Select(sExpression);
				if (drVarGroup == null)
				{
					continue;
				}

				if (drVarGroup.Length <= 0)
				{
					continue;
				}

				int nTotalVarGroup = drVarGroup.Length;

				for (int j = 0; j < nTotalVarGroup; j++)
				{
					sInstance = drVarGroup[j]["Instance"].ToString();

					// "NA" means a single unnumbered variable. A number n means the variable text
					// is a template that is read n times.
					if (sInstance == "NA")
						nInstance = 0;
					else
						nInstance = Convert.ToInt32(sInstance);

					sPac = drVarGroup[j]["Pac"].ToString();
					nPac = Convert.ToInt32(sPac);
					// Pac 0 marks variable groups read under every selection. Any other Pac is
					// read only when it equals PacSelected.
					if (nPac == 0 || (nPac == PacSelected))
					{
						sExpression = "VarGroup_Id = " + drVarGroup[j]["VarGroup_Id"];
						DataRow[] drVar = dtFormVariable.Select(sExpression);
						if (drVar == null)
						{
							continue;
						}

						if (drVar.Length <= 0)
						{
							continue;
						}

						int nTotalVariables = drVar.Length;

						for (int k = 0; k < nTotalVariables; k++)
						{
							sVariable = drVar[k]["Variable_Text"].ToString();
							if (nInstance == 0)
								GetCurrentValue(sVariable, true);
							else
							{
								// Each instance index is formatted with two digits and replaces
								// every occurrence of m_sReplaceVariable. For example, Instance 3
								// reads the name three times, with "01", "02" and "03"
								// substituted.
								for (int iIndx = 1; iIndx <= nInstance; iIndx++)
								{
									sID = iIndx.ToString("D2");
									string sVariableList = sVariable.Replace(m_sReplaceVariable, sID);
									GetCurrentValue(sVariableList, true);

								}
							}
						}
					}
				}
			}

            // The tare, target and calibration-test lists are built only when not already present.
            // The container list also requires PacSelected 1. CreateDiscreteIOList runs on every
            // read-all.
            if (m_dtTareTable == null)
                CreateTareTableList();

            if (m_dtTargetTable == null)
                CreateTargetTableList();

            if (PacSelected == 1)
            {
                if (m_dtContainerTable == null)
                    CreateContainerTableList();
            }

            CreateDiscreteIOList();

            if (m_dtCalTest1 == null)
                CreateCalTestTable(1);


            // After every read-all that completes without an exception, m_nLoadedTable is left at
            // TABLE_NO_TABLE.
            m_nLoadedTable = EXCALTABLES.TABLE_NO_TABLE;
        }
        catch (Exception ex)
        {
            System.Console.WriteLine("IND780 ReadAll" + ex.Message);
        }

    }

    /// <summary>
    /// Reads the setup file through ReadFromDataXML, then sends each table it marked available in a
    /// fixed order (tare, target, container, calibration test), followed by UpdateRestartTriggers.
    /// </summary>
    public void WriteAllToTerminal(string sWriteFile)
    {
        // These flags are cleared first, so a flag found true after ReadFromDataXML returns was
        // set during this load and not left over from an earlier one.
        m_bTareTableAvail = false;
        m_bTargetTableAvail = false;
            m_bContTareTableAvail = false;
        m_bCalTestTableAvail = false;
        // m_bWriteAllInProgress is true only while ReadFromDataXML runs and is cleared on both its
        // paths. When ReadFromDataXML fails, nothing below runs, including the closing command.
        m_bWriteAllInProgress = true;
        bool Status = ReadFromDataXML(sWriteFile);
        if (!Status)
        {
            m_bWriteAllInProgress = false;
            return;
        }
        m_bWriteAllInProgress = false;

        try
        {

            if (m_bTareTableAvail == true)
            {
                // UpdateTable gets no table argument here, so m_nLoadedTable must name the table
                // to send before each call. The 100 ms sleep spaces out consecutive table updates.
                m_nLoadedTable = EXCALTABLES.TABLE_TARETABLE;
                UpdateTable("");
                System.Threading.Thread.Sleep(100);
            }


            if (m_bTargetTableAvail == true)
            {
                m_nLoadedTable = EXCALTABLES.TABLE_TARGETTABLE;
                UpdateTable("");
                System.Threading.Thread.Sleep(100);
            }

			// The container tare table is sent only under PacSelected 1, matching
			// ReadAllDataFromTerminal, which builds that list only for the same selection.
			if (m_bContTareTableAvail == true && PacSelected == 1)
			{
				m_nLoadedTable = EXCALTABLES.TABLE_CONTAINERTABLE;
				UpdateTable("");
				System.Threading.Thread.Sleep(100);
			}


            if (m_bCalTestTableAvail == true)
            {
                UpdateCalTestTableToDevice();
            }

            UpdateRestartTriggers();
        }
        catch (Exception ex)
        {
            System.Console.WriteLine("IND560 ReadAll" + ex.Message);
        }

        // This runs after the try block, so the "qc0149" write and the MSG_CLOSEPORT request
        // happen even if a table update threw, as long as the terminal is still connected.
        if (TerminalConnected)
        {
            SendDataToDevice("qc0149", "1");
            productTalkHandler(Convert.ToInt32(enumProductTalkID.MSG_CLOSEPORT), "");
        }
    }
 
    /// <summary>
    /// Writes each listed variable's default, from GetDefaultValue with 0, back through
    /// SetVariable. A null collection does nothing. The result is true in every case, so it never
    /// reports a failed write.
    /// </summary>
    public bool ClearValues(StringCollection VariableCollect)
    {
        if (VariableCollect == null)
            return true;
        foreach (string sVariable in VariableCollect)
        {
            string sDefValue = GetDefaultValue(sVariable, 0);
            SetVariable(sVariable, sDefValue);
        }
        return true;
    }

    private bool GetWeightAndUnit(string swgt, out string sfwgt, out string sunit)
    {
        sunit = "";
        sfwgt = "";


        swgt = swgt.Trim();
        if (swgt.Length == 0)
            return false;

        string sVal;

        // InSiteEncoding is ISO-8859-1 or ASCII, both one byte per character, so bVal[n] lines up
        // with swgt[n] in the loop below.
        Byte[] bVal = new Byte[swgt.Length];
        bVal = InSiteEncoding.GetBytes(swgt);

        int nLen = 0;
        sVal = "";

        int nIndex = swgt.IndexOf(" ");
        if (nIndex == -1)
        {
            sVal = "0";
            try
            {
                double dVal = Convert.ToDouble(swgt);
                sfwgt = swgt;
                sunit = "";

            }
            catch (Exception)
            {
                sunit = swgt;
                sfwgt = sVal;
            }
            return true;
        }



        for (nLen = 0; nLen < swgt.Length; nLen++)
        {
            if (bVal[nLen] == 0x20)
                break;

            sVal = sVal + (char)(bVal[nLen]);
        }

        if (sVal.Length <= 0)
        {
            sVal = "0";
            try
            {
                double dVal = Convert.ToDouble(swgt);
                sfwgt = swgt;
                sunit = "";

            }
            catch (Exception)
            {
                sunit = swgt;
                sfwgt = sVal;
            }
            return true;
        }

        // nLen stopped at the first space, so the unit is everything after it.
        sunit = swgt.Substring(nLen + 1);
        sfwgt = sVal;
        return true;
    }

    public string WorkingDir
    {
        get
        {
            return this.m_sWorkingDir;
        }
        set
        {
            this.m_sWorkingDir = value;
        }
    }

    public string ProductName
    {
        get { return PRODUCT_NAME; }
    }

    public bool LoginCompleted
    {
        get
        {
            return this.m_bLoginCompleted;
        }
        set
        {
            this.m_bLoginCompleted = value;
        }
    }

    /// <summary>
    /// Always returns null, whatever row is passed.
    /// </summary>
    public DataTable GetParamValueTable(DataRow dFormInfoRow)
    {
        return null;
    }

    public string ProductPath
    {
        get
        {
            return this.m_sProductPath;
        }
        set
        {
            this.m_sProductPath = value;
        }
    }

    /// <summary>
    /// Searches user names xu0101 to xu1901 (19 slots) for a case-insensitive match and reads that
    /// user's level from xu{nn}03. An empty level counts as 4. The display text is always resolved
    /// against the list read from xu0103. With no match, the level string is empty and the limit
    /// is 0.
    /// </summary>
    public string GetAccessRights(string sUserName)
    {
        try
        {
            string sUserID = "xu{0}01";
            string sAccessID = "xu{0}03";
            m_sAccessLevel = "";
            m_byAccessLimit = 0;
            string sID;
            string sValue;
            string sShValue;
            string SshValue;
            string sVal;

            int x = 1;
            sID = string.Format(sAccessID, x.ToString("D2"));
            sShValue = GetAllValues(sID);

            for (x = 1; x < 20; x++)
            {
                sID = string.Format(sUserID, x.ToString("D2"));
                sValue = GetCurrentValue(sID, true);
                if (string.Compare(sUserName, sValue, true) == 0)
                {
                    sID = string.Format(sAccessID, x.ToString("D2"));
                    SshValue = GetCurrentValue(sID, true);
                    sVal = SshValue;
                    // Convert.ToByte throws for a non-numeric or out-of-range level. The catch
                    // then returns "", with the limit still 0 from the reset above.
                    if (sVal.Length > 0)
                        m_byAccessLimit = Convert.ToByte(sVal);
                    else
                        m_byAccessLimit = 0x04;
                    m_sAccessLevel = GetShDataDisplayValue(sShValue, SshValue);
                    break;
                }
            }
            return m_sAccessLevel;
        }
        catch (Exception ex)
        {
            System.Console.WriteLine("IND560 GetAccessRights " + ex.Message);
        }
        return "";
    }

    /// <summary>
    /// Each get queries the terminal again through GetAccessRights for m_sUserName, refreshing both
    /// m_sAccessLevel and m_byAccessLimit. When disconnected it returns "" and leaves both fields
    /// untouched.
    /// </summary>
    public string AccessLevel
    {
        get
        {
            if (TerminalConnected)
            {
                m_sAccessLevel = GetAccessRights(this.m_sUserName);
                return m_sAccessLevel;
            }
            return "";
        }
    }

    /// <summary>
    /// Refreshes the same way as AccessLevel, then returns the limit; the result is 0 when
    /// disconnected.
    /// </summary>
    public Byte AccessLimit
    {
        get
        {
            if (TerminalConnected)
            {
                m_sAccessLevel = GetAccessRights(this.m_sUserName);
                return m_byAccessLimit;
            }
            return 0;
        }
    }

    public int PacSelected
    {
        get
        {
            return m_nPacSelected;
        }
        set
        {
            m_nPacSelected = value;
        }
    }

    /// <summary>
    /// Builds one row per template from 1 to m_nTemplateCount, each holding the value of "pt01"
    /// plus the two-digit index; for example, template 3 reads "pt0103". AcceptChanges marks every
    /// row Unchanged, so the table starts with no pending edits.
    /// </summary>
    public DataTable GetTemplateTable()
    {
        DataTable dtTemplates = new DataTable("Templates");

        string sID = "pt01{0}";

        dtTemplates.Columns.Add("TemplateData", System.Type.GetType("System.String"));

        for (int i = 1; i <= m_nTemplateCount; i++)
        {

            DataRow dr = dtTemplates.NewRow();

            string sTemplateID = string.Format(sID, i.ToString("D2"));
            string sTemplateValue = GetCurrentValue(sTemplateID, true);

            dr["TemplateData"] = sTemplateValue;
            dtTemplates.Rows.Add(dr);
        }
        dtTemplates.AcceptChanges();
        return dtTemplates;
    }

    public bool IsEthernetConnection
    {
        get
        {
            return m_bEthernetConnection;
        }

        set
        {
            m_bEthernetConnection = value;
        }
    }

    /// <summary>
    /// Returns the embedded resource "Blade.IND560Data.xml" from this assembly.
    /// GetManifestResourceStream gives null when no resource has that name, and the caller owns the
    /// stream it returns.
    /// </summary>
    private Stream GetXMLDataStream()
    {
        Assembly myAssembly = Assembly.GetExecutingAssembly();
        string[] names = myAssembly.GetManifestResourceNames();
        string s = "";
        foreach (string str in names)
        {
            s = s + str + "\r\n";
        }

        ResourceManager resourceManager = new ResourceManager(PRODUCT_NAME, Assembly.GetExecutingAssembly());

        Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Blade." + "IND560Data.xml");
        return myStream;
    }

    /// <summary>
    /// Starts the program named by DownloadApp inside WorkingDir. A failure to start is shown in a
    /// message box instead of being thrown.
    /// </summary>
    public void InvokeFlashDownload()
    {
        string appPath = WorkingDir + "\\" + DownloadApp;

        if (appPath.Length > 0)
        {
            try
            {
                System.Diagnostics.Process.Start(appPath);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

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
    /// Decodes packed BCD, high nibble first, two digits per byte: { 0x12, 0x05 } gives "1205". An
    /// empty array or any nibble above 9 shows a message box and returns "0".
    /// </summary>
    public static string BCDToString(Byte[] byVal)
    {
        if (byVal.Length == 0)
        {
            System.Windows.Forms.MessageBox.Show("Input value cannot be empty", "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return "0";
        }

        string sValue;
        string sTempValue;
        byte[] byTemp = new byte[2];
        sValue = "";
        for (int i = 0; i < byVal.Length; i++)
        {
            byTemp[0] = (byte)(byVal[i] & 0xF);
            byTemp[1] = (byte)((byVal[i] & 0xF0) >> 4);
            if (byTemp[0] > 9 || byTemp[1] > 9)
            {
                System.Windows.Forms.MessageBox.Show("Input value is not a correct BCD byte value", "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "0";
            }
            sTempValue = string.Format("{0}{1}", (int)byTemp[1], byTemp[0]);
            sValue = sValue + sTempValue;
        }
        return sValue;
    }

    /// <summary>
    /// Decodes the same way as the public overload but shows no box for an empty array. nLen / 4 is
    /// the digit count to keep. Each byte subtracts 2 from it, and the absolute value of what is
    /// left is cut from the end. For example, nLen 12 gives 3; bytes 0x12 and 0x34 leave -1, so
    /// "1234" becomes "123".
    /// </summary>
    private string BCDToString(Array byVal, int nLen)
    {
        if (byVal.Length == 0)
        {
            return "0";
        }

        int nTempLen = (nLen / 4);
        string sValue;
        string sTempValue;


        byte[] byTemp = new byte[2];
        sValue = "";
        for (int i = 0; i < byVal.Length; i++)
        {
            byTemp[0] = (byte)((byte)byVal.GetValue(i) & 0xF);
            byTemp[1] = (byte)(((byte)byVal.GetValue(i) & 0xF0) >> 4);
            if (byTemp[0] > 9 || byTemp[1] > 9)
            {
                System.Windows.Forms.MessageBox.Show("Input value is not a correct BCD byte value", "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "0";
            }
            sTempValue = string.Format("{0}{1}", (int)byTemp[1], byTemp[0]);
            sValue = sValue + sTempValue;
            nTempLen -= 2;
        }
        sValue = sValue.Remove((sValue.Length - Math.Abs(nTempLen)), Math.Abs(nTempLen));
        return sValue;
    }

    /// <summary>
    /// Waits 100 ms, reads bd0102 and compares it case-insensitively with PRODUCT_NAME. Any other
    /// value, including an empty one, gives false.
    /// </summary>
    public bool VerifyConnectedProduct()
    {
        System.Threading.Thread.Sleep(100);
        string ProductID = "bd0102";
        string RetValue = GetCurrentValue(ProductID, true);

        if (string.Compare(RetValue, ProductName, true) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Form names are matched in lower case. When "scalezeroranges1" closes with both zr0101 and
    /// zr0102 at "0", 9901zr is also set to "0"; other forms need nothing. Always returns true.
    /// </summary>
    public bool OnUnloadForm(string sForm)
    {
        string sFormInsenitive = sForm.ToLower();
        switch (sFormInsenitive)
        {
            case "scalezeroranges1":
                {
                    string sUnderZeroRange = GetCurrentValue("zr0101", true);
                    string sOverZeroRange = GetCurrentValue("zr0102", true);
                    if ((sUnderZeroRange == "0") && (sOverZeroRange == "0"))
                        UpdateValue("9901zr", "0", true);
                }
                break;
            default:

                break;

        }
        return true;
    }

    /// <summary>
    /// Accepts a frame laid out as 0x02, a packet number, 255 minus that number, 1024 data bytes,
    /// then the CRC of the data, high byte first; packet 1, for example, needs 254 in the third
    /// byte. Arrays longer than 1029 bytes pass if these positions match. The data is copied into
    /// the crcPacket field before CRC runs, so that buffer must hold at least 1024 bytes.
    /// </summary>
    private bool CheckPacket(Byte[] RXPacket)
    {
        if (RXPacket.Length < 1029)
            return false;
        if (RXPacket[0] != 0x02)
            return false;
        int pid = RXPacket[1];
        if (RXPacket[2] != (255 - pid))
            return false;

        Array.Copy(RXPacket, 3, crcPacket, 0, 1024);
        UInt16 CRCval = CRC(crcPacket, 1024);
        if (RXPacket[1027] != (Byte)((CRCval & 0xFF00) >> 8 & 0xFF))
            return false;
        if (RXPacket[1028] != (Byte)(CRCval & 0x00FF))
            return false;

        return true;
    }

    /// <summary>
    /// Lists the three serial-number parts and the boot and standard software values, one per CRLF
    /// line. It is empty when no terminal is connected. The standard value is the same xs0104 that
    /// ProductVersion returns.
    /// </summary>
    public string DeviceInfo
    {
        get
        {
            string sNewLine = "\r\n";
            string sDeviceInfo = "";
            string sValue = "";
            if (TerminalConnected)
            {
                sDeviceInfo = "S/N:" + sNewLine;

                sValue = "ID1: " + GetCurrentValue("xs0106", true) + sNewLine;
                sDeviceInfo = sDeviceInfo + sValue;

                sValue = "ID2: " + GetCurrentValue("xs0107", true) + sNewLine;
                sDeviceInfo = sDeviceInfo + sValue;

                sValue = "ID3: " + GetCurrentValue("xs0108", true) + sNewLine;
                sDeviceInfo = sDeviceInfo + sValue;


                sDeviceInfo = sDeviceInfo + "Software " + sNewLine;
                sValue = " Boot: " + GetCurrentValue("xs0150", true) + sNewLine;
                sDeviceInfo = sDeviceInfo + sValue;
                sValue = " Standard: " + GetCurrentValue("xs0104", true) + sNewLine;
                sDeviceInfo = sDeviceInfo + sValue;
            }
            return sDeviceInfo;
        }
    }

    public string ProductVersion
    {
        get
        {
            string strVersion = "";
            if (TerminalConnected)
            {
                strVersion = GetCurrentValue("xs0104", true);
            }
            return strVersion;
        }
    }

    /// <summary>
    /// Setting the path also decrypts that file at once and keeps its ApprVar table in m_dtApproval
    /// for CheckVarForApprovalAndModify. m_dsRWDataSet is replaced before decryption, so on failure
    /// it stays empty while m_dtApproval keeps its previous table.
    /// </summary>
    public string ReadWriteAllFile
    {
        get
        {
            return m_sReadWriteAllFile;
        }
        set
        {
            m_sReadWriteAllFile = value;
            try
            {
                m_dsRWDataSet = new DataSet();
                SecurityUtils.DecryptFile(m_dsRWDataSet, ReadWriteAllFile);
                m_dtApproval = m_dsRWDataSet.Tables["ApprVar"];
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("IND560 ReadWriteAllFile " + ex.Message);
            }

        }
    }

    /// <summary>
    /// Returns the session to logged out with no response awaited.
    /// </summary>
    public void ResetProduct()
    {
        m_bWaitForResponse = false;
        LoginCompleted = false;
        this.m_bTableUpld_C_Received = true;
        this.m_bTableDldComplete = true;
        this.m_bErrorOccuredInTableTransaction = true;
    }

    /// <summary>
    /// Matching is case-insensitive; only cs0101 and pl0102 give true.
    /// </summary>
    public bool IsReportMustDisplay(string sSharedVar)
    {
        string sVar = sSharedVar.ToLower();

        switch (sVar)
        {
            case "cs0101":
            case "pl0102":
                return true;

            default:
                return false;
        }
    }
    #region "Verify for Un Approval and warn for Write All"

    /// <summary>
    /// A disconnected terminal counts as not approved, as does the value "4" of 99Approval; every
    /// other value counts as approved.
    /// </summary>
    private bool IsDeviceNotApproved()
    {
        if (TerminalConnected == false)
            return true;
        string sID = "99Approval";
        string sValue = GetCurrentValue(sID, true);
        if (sValue == "4")
            return true;
        return false;
    }

    /// <summary>
    /// Returns true when the form may be changed. That is always the case for a device that is not
    /// approved; on an approved device it holds for every form except the listed scale forms,
    /// matched in lower case.
    /// </summary>
    public bool CheckForApprovalAndModify(string sFormFile)
    {
        bool bNotApproved = IsDeviceNotApproved();
        if (bNotApproved)
            return true;

        string sViewFile = sFormFile.ToLower();
        switch (sViewFile)
        {
            case "scalecapandinc.xml":
            case "scalecalibration.xml":
            case "scalecalfree.xml":
            case "scalecalfreecalculate.xml":
            case "scaleazmanddisplay.xml":
            case "scalezeroranges.xml":
            case "scaleunits.xml":
            case "scalestability.xml":
            case "maintenance_run_diagnostics_scale1_calval.xml":


                return false;

            default:
                break;
        }
        return true;
    }

    /// <summary>
    /// On an approved device, a variable is locked when its lower-case name appears in the
    /// ApprVar_Text column of m_dtApproval. The ReadWriteAllFile setter must have filled that table
    /// first.
    /// </summary>
    private bool CheckVarForApprovalAndModify(string sSharedVar)
    {

        bool bNotApproved = IsDeviceNotApproved();
        if (bNotApproved)
            return true;



        string sExpression = "ApprVar_Text = '" + sSharedVar.ToLower() + "'";
        DataRow[] rows = m_dtApproval.Select(sExpression);
        if (rows != null && rows.Length > 0)
            return false;


        return true;
    }

    #endregion
    /// <summary>
    /// AccessLimit queries the terminal, so this reflects the user's current level. Below 3, it
    /// sends info message "2010" through productTalkHandler and returns false. A user with an empty
    /// level counts as 4 and passes.
    /// </summary>
    public bool HasTemplateWriteAccess()
    {
        if (AccessLimit < 3)
        {
            productTalkHandler(Convert.ToInt32(enumProductTalkID.MSGID_INFO_OK), "2010");
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when the value has at most five decimals and is 1, 2 or 5 times a power of ten, from
    /// 0.00001 upward. For example, 0.02 scales to 2000 and the loop strips three zeros down to 2,
    /// so it passes; 0.25 scales to 25000, stops at 25 with remainder 5, and fails. Zero and
    /// negative values fail.
    /// </summary>
    public bool CheckIncrementSize(double dVal)
    {

        double dTemp = dVal;
        dVal = dVal * 100000;
        int i, j;
        j = (int)dVal;
        double k = (double)j;
        k = k / 100000;

        // Rejects values that change when cut to five decimals: 0.000015 scales to 1.5, truncates
        // to 1, and 0.00001 differs from the input.
        if (k != dTemp)
            return false;
        j = (int)dVal;
        while (j > 5)
        {
            i = (j % 10);
            if (i != 0)
                return false;
            j = j / 10;
        }

        if (j == 1 || j == 2 || j == 5)
            return true;

        return false;
    }

    //Checks if the target enable field in the target is true, 
    private bool IsTargetEnableInTargetTable()
    {
        // The result is false only when ds0111 reads "2" and ds0113 reads "1"; every other pair,
        // empty values included, gives true.
        string sIntType = GetCurrentValue("ds0111", true);
        string sSymbol = GetCurrentValue("ds0113", true);

        if (sIntType == "2" && sSymbol == "1")
            return false;

        return true;
    }
    /// <summary>
    /// Created once on first use and shared statically. If ISO-8859-1 is unavailable it falls back
    /// to ASCII, which still gives one byte per character.
    /// </summary>
    private static Encoding InSiteEncoding
    {
        get
        {
            if (m_InSiteEncoding == null)
            {
                try
                {
                    m_InSiteEncoding = Encoding.GetEncoding("ISO-8859-1");
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine("Globals InSiteEncoding " + ex.Message);
                    m_InSiteEncoding = Encoding.ASCII;
                }
            }
            return m_InSiteEncoding;
        }
    }
    /// <summary>
    /// Maps ¤, ¼ and ½ to the control codes 0x14, 0x15 and 0x16, which UndoReplaceSpecialCharacters
    /// maps back. A value that already holds one of those codes comes back from the undo as the
    /// symbol.
    /// </summary>
    private string ReplaceSpecialCharacters(string sValue)
    {
        sValue = sValue.Replace('¤', (char)0x14);
        sValue = sValue.Replace('¼', (char)0x15);
        sValue = sValue.Replace('½', (char)0x16);
        return sValue;
    }

    private string UndoReplaceSpecialCharacters(string sValue)
    {
        sValue = sValue.Replace((char)0x14, '¤');
        sValue = sValue.Replace((char)0x15, '¼');
        sValue = sValue.Replace((char)0x16, '½');
        return sValue;
    }

    #region Avoid Permanent Lockout of User
    /// <summary>
    /// Returns true when the change table has a value in any of these user settings: a non-blank
    /// name in an xu..01 slot other than xu0101 and xu0201, a non-blank xu..02 value, nf0102 or
    /// nf0108 set to anything but exactly "admin" (case-sensitive), or a non-blank nf0103 to
    /// nf0107. A null table or no matching rows gives false.
    /// </summary>
    private bool CheckForUsers(DataTable dtUpdateTable)
    {
        if (dtUpdateTable == null)
            return false;

        //Check for var xu{0}01
        string sExpression = "ID LIKE 'xu%' AND ID LIKE '%01'";

        string sID;
        string sValue;

        // The two LIKE patterns match by prefix and suffix only, so every id starting with xu and
        // ending in 01 is included, for example xu0301 and xu1901.
        DataRow[] rows = dtUpdateTable.Select(sExpression);
        if (rows != null && rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                sID = rows[i]["ID"].ToString();


                switch (sID.ToUpper())
                {
                    case "XU0101":
                    case "XU0201":
                        continue;
                }
                sValue = rows[i][CHANGE_VALUE].ToString();
                if (sValue.Trim().Length > 0)
                    return true;
            }
        }

        sExpression = "ID LIKE 'xu%' AND ID LIKE '%02'";
        rows = dtUpdateTable.Select(sExpression);
        if (rows != null && rows.Length > 0)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                sValue = rows[i][CHANGE_VALUE].ToString();
                if (sValue.Trim().Length > 0)
                    return true;
            }
        }



        //Check for var nf010*
        sExpression = "ID LIKE 'nf%'";
        rows = dtUpdateTable.Select(sExpression);
        // With no nf rows, the method returns false here, after both xu checks found nothing.
        if (rows == null || rows.Length <= 0)
            return false;
        for (int i = 0; i < rows.Length; i++)
        {
            sID = rows[i]["ID"].ToString();


            switch (sID.ToUpper())
            {
                case "NF0102":
                case "NF0108":
                    sValue = rows[i][CHANGE_VALUE].ToString();
                    if (string.Compare(sValue, "admin", false) == 0)
                        continue;
                    return true;

                case "NF0103":
                case "NF0104":
                case "NF0105":
                case "NF0106":
                case "NF0107":
                    sValue = rows[i][CHANGE_VALUE].ToString();
                    if (sValue.Trim().Length > 0)
                        return true;
                    break;
            }
        }
        return false;
    }
    #endregion

    /// <summary>
    /// For a Float, Double, WeightL or WeightC field at row nRowPos of m_dtFormType (type matched
    /// in lower case), keeps only the number before the first space: "  5.00 kg" becomes "5.00".
    /// Other types return sVal unchanged. If the row lookup throws, the error is logged and the
    /// value passed in is returned.
    /// </summary>
    private string CheckForWeightValue(string sVar, string sVal, int nRowPos)
    {
        try
        {
            string sType = m_dtFormType.Rows[nRowPos]["Type"].ToString();
            switch (sType.ToLower())
            {
                case "float":
                case "double":
                case "weightl":
                case "weightc":

                    string sIntVal;
                    string sUnit;

                    sVal = sVal.Trim();

                    GetWeightAndUnit(sVal, out sIntVal, out sUnit);
                    sVal = sIntVal;


                    break;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("IND560 CheckForWeightValue " + ex.Message);
        }
        return sVal;

    }
	#region struct
	private struct TableColumn
	{
		public string sName;
		public string sSharedVar;
		public string sType;
		public int nStartPos;
	}
	#endregion
}
}
