/*
 * Keeps a scale terminal's configuration as a bit image and moves it between the product
 * definition, saved XML files and the terminal. An embedded definition gives each variable a hex
 * bit Start and Size, a terminal encoding (ENUM, BCD, BYTE, INT, UINT) and a UI type; the defaults
 * fill m_bitaData, and m_baData holds the same image as bytes, marking the state last read,
 * written or saved. GetCurrentValue decodes a field from the image and SetVariable encodes it
 * back; when connected, SetVariable sends each changed byte as an "EW" command inside service mode
 * ("TE" to enter, "TX" to leave). Every command goes out through OnProductTalk with id 21. Replies
 * enter through ProcessDataFromTerminal, which frames them and passes them to
 * ProcessDataFromInternal, where they clear the wait that SendDataAndWaitForResponse spins on, or
 * the 10-second Tx timer clears it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using InsiteSecurity;

namespace Blade
{
	public partial class IND130
	{
        /// <summary>
        /// The integer picks the kind of message, matching enumProductTalkID. Within this class, 1
        /// and 2 carry message ids, 12 carries status ids, 13 carries control strings such as
        /// "VALUE,Status,1586", and 21 carries a command for the host to send to the terminal. Most
        /// raises do not test for a subscriber, so a handler must be attached before any terminal
        /// method runs. GetDataFromTerminal and WriteDataToTerminal are the only methods that test
        /// it. The bool result is read only in ResetAll, where it is then discarded.
        /// </summary>
        public delegate bool OnProductTalkHandler(int iID, String sData);
        public event OnProductTalkHandler OnProductTalk;
        public delegate void OnSendStringToTerminal(String sData);
        public event OnSendStringToTerminal OnSendString;
        public delegate void OnSendBytesToTerminal(byte[] byData, int iLen);
        public event OnSendBytesToTerminal OnSendBytes;

        //Multilingual
        public delegate string GetMultilingualComboValues(string sData);
        /// <summary>
        /// Raised by GetMultilingualAllValues with a "raw=text,raw=text" list; the handler returns
        /// the list to show. With no handler the list is shown unchanged.
        /// </summary>
        public event GetMultilingualComboValues OnGetMultilingualComboValues;

        /// <summary>
        /// Capacity of m_byRxData. ProcessDataFromTerminal stops storing bytes once this many are
        /// buffered without a terminator.
        /// </summary>
        public const int BUFFLEN = 1024;
        /// <summary>
        /// Used three ways: it names the embedded definition resource ("Blade." + name +
        /// "Data.xml"), it is written into the Product element of saved files, and ReadFromDataXML
        /// compares it case-sensitively against that element.
        /// </summary>
        private const string PRODUCT_NAME = "IND130";

		// private attributes for this class
        private string m_sPdtXML;
        private string m_sPdtData;
        private string m_sDataXMLFile;
        /// <summary>
        /// Filled from the embedded definition by the main constructor. The tables below are taken
        /// from it by name, and a table that is missing stays null.
        /// </summary>
        private DataSet m_dsPdtDataXML;
        /// <summary>
        /// m_dtVariables and m_dtVarTypes are read with the same row index throughout, so row i of
        /// VarType must describe the variable in row i of Variable. Reordering one table without
        /// the other would decode fields with the wrong encoding.
        /// </summary>
        private DataTable m_dtVariables;
        private DataTable m_dtVarTypes;
        private DataTable m_dtMajorGroup;
        private DataTable m_dtGroup;
        private DataTable m_dtTerminalType;
        private DataTable m_dtFormType;
        private DataTable m_dtTEType;
        private DataTable m_dtValues;
        private DataTable m_dtValueGroup;
        private DataTable m_dtTEXType;

        /// <summary>
        /// The header fields below are filled by ReadFromDataXML, written by WriteToDataXML and
        /// cleared by ClearUpdateValues. m_sSavedFileVersion is replaced by "1.04" on every save
        /// and by the file's Version on every load.
        /// </summary>
        private byte m_byAccessLimit = 4;
        private string m_sCreatedDate = "";
        private string m_sModifiedDate = "";
        private string m_sUser = "";
        private string m_sChecksum = "";
        private string m_sNotes = "Comments : ";
        private string m_sSavedFileVersion = "1.03f";

        private DataSet m_dsUpdateXML;
        private DataTable m_dtUpdate;

		/// <summary>
		/// Returned by IsDataModified. Within this class it is only ever set to false.
		/// </summary>
		private bool m_bIsModified = false;
        /// <summary>
        /// Changed only through the TerminalConnected property, whose setter also resets the ready
        /// flags and may start a full read.
        /// </summary>
        private bool m_bConnectedToTerminal;
        private bool m_bWaitForResponse;
        private string m_sTxVariableID;

        private bool m_bTerminalReady;

        /// <summary>
        /// Working bit image, m_iDataLength bits long. Bit k*8+b is bit b (least significant first)
        /// of byte k, because BitArray built from a byte array numbers bits that way. Variable
        /// Start and Size values are positions in this image.
        /// </summary>
        private BitArray m_bitaData;
        /// <summary>
        /// Byte copy of the image as it stood after the last read, write, save or default load.
        /// SetVariable compares the new image byte by byte against it to decide which addresses to
        /// send with "EW". WriteDataToTerminal and SendDataToDevice send their blocks from it.
        /// </summary>
        private byte[] m_baData;
        /// <summary>
        /// Rebuilt from m_baData every time m_baData is brought in line with the image.
        /// </summary>
        private BitArray m_bitaDataOriginal;
        /// <summary>
        /// Raw stored value of the variable named by m_sPrimaryUnitVarName. It is refreshed by
        /// GetPrimaryUnit after defaults load, after a terminal read, after a save, and when
        /// SetVariable writes that variable.
        /// </summary>
        private string m_sPrimaryUnit;
        private string m_sPrimaryUnitVarName;
        /// <summary>
        /// Image size in bits, parsed as hex from the Memory table; for example "400" gives 1024
        /// bits, or 128 bytes. The byte conversions divide it by 8, so it is expected to be a
        /// multiple of 8.
        /// </summary>
        private int m_iDataLength;

        /// <summary>
        /// Path handed to SecurityUtils.DecryptFile by ResetNode. The result must contain the
        /// Group, VarGroup and Variable tables.
        /// </summary>
        private string m_sResetXMLFile = "";
        private string m_sSoftKeysXML = "";
        private DataTable m_dtAvailKeys;
        private DataSet m_dsSoftKeys;
        private string m_sRxResponse;
        private string m_sDownloadApp = "";

        /// <summary>
        /// m_bErrorReading, m_bWaitingForResponse and m_sCmdSent form the handshake for one
        /// exchange. SendDataAndWaitForResponse sets them, ProcessDataFromInternal or the Tx timer
        /// clears the wait, and the first two characters of m_sCmdSent decide how a reply is read.
        /// </summary>
        private bool m_bErrorReading = false;
        private bool m_bWaitingForResponse;
        private string m_sCmdSent;
        /// <summary>
        /// Cleared by StopRepeatTimer; Sleep spins until it is false. The repeat timer is shared
        /// between Sleep and weight polling.
        /// </summary>
        private bool m_bRepeatTimerEnabled = false;
		private bool m_bTxTimerEnabled = false;
        /// <summary>
        /// Set only after a "TE" exchange succeeds and cleared only after a "TX" exchange succeeds.
        /// Methods test it to avoid sending "TE" again inside a sequence that already entered
        /// service mode.
        /// </summary>
        private bool m_bServiceModeStarted;
        /// <summary>
        /// True while weight polling is on. The repeat timer tick resends the last command every
        /// 500 ms, and ProcessDataFromInternal shows RA and RL replies as live values.
        /// </summary>
        private bool m_bReadWeightAndCount;
        /// <summary>
        /// Both are System.Threading timers armed one-shot (period 0), so their callbacks run on
        /// thread-pool threads, not on the UI thread.
        /// </summary>
        private System.Threading.Timer m_TxTimer;
        private System.Threading.Timer m_RepeatTimer;
        /// <summary>
        /// RxCount counts ACKs for commands that need two of them ("EW", "LE") and is reset before
        /// each send. RxData collects reply text for the waiting caller. Most read handlers append
        /// to it, so callers clear it before sending.
        /// </summary>
        private int RxCount = 0;
        private string RxData = "";
        private string m_MaxCellWeight = "";
        /// <summary>
        /// m_PushButtonZero is "0" or "1" and mirrors XPBZERO ("00" gives "0"). m_sWeightView "0"
        /// makes ReadWgtAndCount send "RA"; any other value sends "RL".
        /// </summary>
        private string m_PushButtonZero ;
        private string m_sWeightView;
        private string m_sReadWriteAllFile = "";
        /// <summary>
        /// While true, SetVariable only updates the image and skips its per-byte "EW" sends.
        /// WriteAllToTerminal sets it so a loaded file goes out later as whole blocks.
        /// </summary>
        private bool m_bWriteAllInProgress = false;

        private int m_nDebug = 0;

        private bool m_bTerminalDataReady = false;

        private string m_sServerName = "";
        private string m_sWorkingDir = "";

        /// <summary>
        /// Bit flags from enumStringFrame naming the framing characters. Both constructors set
        /// STX|ETX, which is 4 | 8 = 12.
        /// </summary>
        private byte m_byStringFrame;
        /// <summary>
        /// A received byte equal to this ends a message in ProcessDataFromTerminal. Both
        /// constructors set it to ETX.
        /// </summary>
        private byte m_byLastChar;
        private byte[] m_byRxData;
        private int m_iRxDataLen;

        /// <summary>
        /// Loads no definition. The variable tables, image and byte copy stay null, so only the
        /// timers, receive buffer and framing are usable after this constructor.
        /// </summary>
        public IND130()
		{
            m_sPdtXML = "";
            m_sPdtData = "";
            m_sDataXMLFile = "";
            m_dsPdtDataXML = null;
            m_bConnectedToTerminal = false;
            m_bWaitForResponse = false;
            m_bIsModified = false;
            m_bTerminalReady = false;
            m_bServiceModeStarted = false;
            m_bReadWeightAndCount = false;

            // Both timers start armed. A repeat tick with polling off only clears its flag, and a
            // Tx tick with nothing pending only disarms itself, so these first ticks change
            // nothing else.
            m_RepeatTimer = new System.Threading.Timer(this.m_RepeatTimerOnTick, null, 500, 0);
            m_TxTimer = new System.Threading.Timer(this.TxTimerOnTick, null, 10000, 0);
            
            m_byRxData = new byte[BUFFLEN];
            m_iRxDataLen = 0;
            m_byStringFrame = (byte)(enumStringFrame.SF_STX | enumStringFrame.SF_ETX);
            m_byLastChar = (byte)enumASCII.ETX;
		}

        /// <summary>
        /// Only sResetXmlFile is used further; sPdtXML, sPdtData and sDataXMLFile are stored. The
        /// definition itself is always read from the embedded resource.
        /// </summary>
        public IND130(string sPdtXML, string sPdtData, string sDataXMLFile, string sResetXmlFile)
        {
            m_bServiceModeStarted = false;
            m_bReadWeightAndCount = false;
            m_sResetXMLFile = sResetXmlFile;
            m_sPdtXML = sPdtXML;
            m_sPdtData = sPdtData;
            m_sDataXMLFile = sDataXMLFile;

            m_bConnectedToTerminal = false;
            m_bWaitForResponse = false;
            m_bIsModified = false;


            // An empty sPdtData ends construction here: no definition, no timers and no receive
            // buffer are created.
            if (m_sPdtData.Length <= 0) return;

            m_dsPdtDataXML = new DataSet("PdtDataXML");
            m_bIsModified = false;
            try
            {
                // A missing resource or unreadable XML shows the exception text in a message box
                // and returns. The tables stay unset and the timers are not created.
                Stream stream = GetXMLDataStream();
                XmlTextReader reader = new XmlTextReader(stream);
                m_dsPdtDataXML.ReadXml(reader);
                reader.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return;
            }

            m_dtVariables = m_dsPdtDataXML.Tables["Variable"];
            m_dtVarTypes = m_dsPdtDataXML.Tables["VarType"];
            m_dtMajorGroup = m_dsPdtDataXML.Tables["MajorGroup"];
            m_dtGroup = m_dsPdtDataXML.Tables["Group"];
            m_dtTerminalType = m_dsPdtDataXML.Tables["Terminal"];
            m_dtFormType = m_dsPdtDataXML.Tables["Form"];
            m_dtTEType = m_dsPdtDataXML.Tables["TE"];
            m_dtValues = m_dsPdtDataXML.Tables["Values"];
            m_dtValueGroup = m_dsPdtDataXML.Tables["ValueGroup"];
            m_dtTEXType = m_dsPdtDataXML.Tables["TEX"];

            //Update dataset
            m_dsUpdateXML = new DataSet();
            m_dtUpdate = new DataTable("Update");
            m_dsUpdateXML.Tables.Add(m_dtUpdate);

            m_dtUpdate.Columns.Add("ID", typeof(System.String));
            m_dtUpdate.Columns.Add("Value", typeof(System.String));
            m_dtUpdate.Columns.Add("DefaultValue", typeof(System.String));
            m_dtUpdate.Columns.Add("ModifiedValue", typeof(System.String));

            DataTable dtMemory = m_dsPdtDataXML.Tables["Memory"];
            // Example: Size "400" is hex for 1024 bits, giving a 128-byte m_baData.
            m_iDataLength = Convert.ToInt32(dtMemory.Rows[0]["Size"].ToString(), 16);

            DataTable dtPrimaryUnit = m_dsPdtDataXML.Tables["PrimaryUnit"];
            m_sPrimaryUnitVarName = dtPrimaryUnit.Rows[0]["VarName"].ToString();
            m_baData = new byte[m_iDataLength/8];

            m_RepeatTimer = new System.Threading.Timer(this.m_RepeatTimerOnTick, null, 500, 0);
            m_TxTimer = new System.Threading.Timer(this.TxTimerOnTick, null, 10000, 0);

            // Must follow the assignments above. LoadDefaultValues needs m_dtVariables,
            // m_iDataLength and m_sPrimaryUnitVarName, which GetPrimaryUnit reads.
            LoadDefaultValues();
            LoadDefaultLocalVars();

            
            m_byRxData = new byte[BUFFLEN];
            m_iRxDataLen = 0;
            m_byStringFrame = (byte)(enumStringFrame.SF_STX | enumStringFrame.SF_ETX);
            m_byLastChar = (byte)enumASCII.ETX;
        }

        private void LoadDefaultLocalVars()
        {
            m_PushButtonZero = "1";
            m_sWeightView = "0";
        }
        
        public string SoftKeysXML
        {
            get { return m_sSoftKeysXML; }
            // Assigning a path decrypts that file into a fresh DataSet and keeps its AvailKeys
            // table. Any exception is logged and leaves m_dtAvailKeys null, so later readers must
            // allow for null.
            set
            {
                m_sSoftKeysXML = value;
                m_dsSoftKeys = new DataSet();
                try
                {
                    SecurityUtils.DecryptFile(m_dsSoftKeys, m_sSoftKeysXML);
                    m_dtAvailKeys = m_dsSoftKeys.Tables["AvailKeys"];
                }
                catch (Exception Err)
                {
                    Console.WriteLine("IND780 SoftKeysXML " + Err.Message);
                    m_dtAvailKeys = null;
                }
            }
        }

        /// <summary>
        /// These group and variable queries return fixed results without consulting the definition;
        /// GetGroupInfo and GetVariableInfo fill their out values with empty strings and zeros.
        /// </summary>
        public bool LoadProductDetails()
        {
            return true;
        }

        public bool IsGroupValid(string sGroupID)
        {

            return false;
        }

        public bool GetGroupInfo(string sGroupID, out string sGroupName, out int iInstance, out string sPermission, out int iNoVars)
        {
            sGroupName = "";
            iInstance = 0;
            sPermission = "";
            iNoVars = 0;
            return true;
        }

        public bool IsVariableValid(string sVariableID)
        {
            return true;
        }

        public bool GetVariableInfo (string sVariableID, out string sVariableName, out string sDefaultValue, out string sJustfication, out string sTermType, out int iTermLength, out string sFormType, out int iFormLength, out bool bVisible, out string sTrigger, out string sPermission)
        {
            sVariableName = "";
            sPermission = "";
            sDefaultValue = "";
            sJustfication = "";
            sTermType = "";
            sFormType = "";
            iTermLength = 0;
            iFormLength = 0;
            bVisible = false;
            sTrigger = "";

            return true;
        }

        /// <summary>
        /// Linear scan by Label; the first match returns its Default column, and no match returns
        /// "". The default is the field's bits written as '0'/'1' digits, most significant first,
        /// which LoadDefaultValues passes to StringToBits. The id argument is ignored.
        /// </summary>
        public string GetDefaultValue(string sVariableID, byte id)
        {
            for(int i=0; i < m_dtVariables.Rows.Count; i++)
            {
                string sName = m_dtVariables.Rows[i]["Label"].ToString();
                if(sName == sVariableID)
                {
                    return m_dtVariables.Rows[i]["Default"].ToString();
                }
            }

            return "";
        }

        public string GetCurrentValue(string sVariableID, int nArrayIndex)
        {
            return "";
        }

        /// <summary>
        /// Names handled by the first switch are derived values computed from other variables or
        /// from local state. Any other name is looked up in the definition and decoded from the
        /// image. With getStoredValue false, a raw value is mapped through the variable's Values
        /// list to its display text. With true, the raw form is returned, which for ENUM fields is
        /// the bit string.
        /// </summary>
        public string GetCurrentValue(string sVariableID, bool getStoredValue)
        {
            string sValue = "";

            switch(sVariableID)
            {
            case "TerminalConnected":
                if(TerminalConnected) return "1";
                return "0";
            case "XEXP1Unit":
                return GetCurrentValue(m_sPrimaryUnitVarName, false);
            // Built from display values. Example: XFSCLI1 "1000", XEXP1 "0.0x" and XINC1 "x5" give
            // "0.05" once the 'x' is replaced by the second character of XINC1, so 1000 * 0.05 =
            // 50 and the result is "50". The value is also cached in m_MaxCellWeight, which
            // GetAllValues("99XEXP1") needs.
            case "MaxCellWeight":
                string sVar1 = GetCurrentValue("XFSCLI1", false);
                string sVar2 = GetCurrentValue("XEXP1", false);
                string sVar3 = GetCurrentValue("XINC1", false);
                if(sVar3.Length == 2)
                {
                    int index = sVar2.IndexOf("x", 0);
                    sVar2 = sVar2.Remove(index, 1);
                    sVar2 = sVar2.Insert(index, sVar3[1].ToString());
                }
                double dVar1 = Convert.ToDouble(sVar1);
                double dVar2 = Convert.ToDouble(sVar2);
                double dResult = dVar1 * dVar2;
                sValue = dResult.ToString("F0");
                m_MaxCellWeight = sValue;
                return sValue;
            case "WgtTestLoad":
                return "1";
            case "FineZero":
                // The Smart calibration form shows the fine zero that XFINE01 holds.
                return GetCurrentValue("XFINE01", false);
            // GetMaxLoad multiplies the division count by the resolution; the result is 0 when any
            // of the three variables is missing.
            case "WgtBuildCapacity":
                double a,b;
                dResult = GetMaxLoad(out a, out b);
                return dResult.ToString("F0");
            // Keeps the text before the first space, for example "2.0 abc" gives "2.0". A value
            // without a space is returned whole.
            case "X3_MVVValue":
                sValue = GetCurrentValue("X3_MVV", false);
                int index1 = sValue.IndexOf(" ");
                if( index1 >= 0)
                    sValue = sValue.Substring(0, index1);
                return sValue;
            // Performs the same 'x' substitution as MaxCellWeight but returns the resolution text
            // itself, for example "0.05". The XFSCLI1 read here has no effect on the result.
            case "99XEXP1":
                GetCurrentValue("XFSCLI1", false);
                sVar2 = GetCurrentValue("XEXP1", false);
                sVar3 = GetCurrentValue("XINC1", false);
                if(sVar3.Length == 2)
                {
                    int index = sVar2.IndexOf("x", 0);
                    sVar2 = sVar2.Remove(index, 1);
                    sVar2 = sVar2.Insert(index, sVar3[1].ToString());
                }
                sValue = sVar2;
                return sValue;
            // These "99" entries report the definition's default, not the image. 99AUTOZERO
            // returns the raw default bits; the others map them through the variable's own Values
            // list to display text. A SetVariable on one of them therefore does not change what is
            // reported here.
            case "99AUTOZERO":
                sValue = GetDefaultValue(sVariableID, 0);
                return sValue;
            case "99View":
                return m_sWeightView;
            case "99CENTEROFZERO":
                sValue = GetDefaultValue(sVariableID, 0);
                return GetEnumVarFromID(sVariableID, sValue);
            case "99POWERUPZERO":
                sValue = GetDefaultValue(sVariableID, 0);
                return GetEnumVarFromID(sVariableID, sValue);
            case "99POWERUPRANGE":
                sValue = GetDefaultValue(sVariableID, 0);
                return GetEnumVarFromID(sVariableID, sValue);
            case "99AUTOTARE":
                sValue = GetDefaultValue(sVariableID, 0);
                return GetEnumVarFromID(sVariableID, sValue);
            case "99AUTOCLEARTARE":
                sValue = GetDefaultValue(sVariableID, 0);
                return GetEnumVarFromID(sVariableID, sValue);
            case "99XAPRNT1":
                sValue = GetDefaultValue(sVariableID, 0);
                return GetEnumVarFromID(sVariableID, sValue);
            case "99OUT1":
               sValue = GetDefaultValue(sVariableID, 0);
               return GetEnumVarFromID(sVariableID, sValue);
            case "99OUT2":
               sValue = GetDefaultValue(sVariableID, 0);
               return GetEnumVarFromID(sVariableID, sValue);
            case "99OUT3":
               sValue = GetDefaultValue(sVariableID, 0);
               return GetEnumVarFromID(sVariableID, sValue);
            // Derives the switch from the stored XPBZERO: exactly "00" gives "0" and anything else
            // gives "1". The result is cached for SetVariable("XPBZERO").
            case "99PUSHBUTTONZERO":
                string sTempPbZero = GetCurrentValue("XPBZERO",true);
                if(sTempPbZero == "00")
                    m_PushButtonZero = "0";
                else
                    m_PushButtonZero = "1";
                return m_PushButtonZero;
            // Fixed placeholders. Live readings reach the form through SetControlValue when RA and
            // RL replies arrive during polling.
            case "ExpandedWeight":
                return "000000";
            case "LoadCellWeight":
                return "000000";
                
            }
            // The loop does not stop at a match, so with duplicate labels the last row wins. Start
            // and Size are hex bit positions in m_bitaData.
            for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
            {
                string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
                if(sName == sVariableID)
                {
                    int iStart = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Start"].ToString(), 16);
                    int iSize = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Size"].ToString(), 16);
                    string sTermType = m_dtVarTypes.Rows[iIndex]["Terminal"].ToString().ToUpper();
                    string sUIType = m_dtVarTypes.Rows[iIndex]["UI"].ToString().ToUpper();
                    string sVals = m_dtVariables.Rows[iIndex]["Values"].ToString();

                    sValue = GetCurrentValue(iStart, iSize, sTermType, sUIType, sVals); 

                    switch(sName)
                    {
                        // The image holds setpoint digits without a decimal point. Example: raw
                        // "001250" with XEXP1 "010" (factor 0.1, one decimal) gives 1250 * 0.1 =
                        // 125 and the text "125.0". SetVariable performs the reverse.
                        case "XSETPT1":
                            byte bRes = 0;
                            double dDiv = GetResolutionFactor(out bRes);
                            double dResult = Convert.ToDouble(sValue) * dDiv;
                            string sVar = String.Format("F{0}", bRes);
                            sValue = dResult.ToString(sVar);
                            break;
                    	case "XRACK_ADDR":
                            break;
						// XAZMOFF and XTINTLK always report their definition default, whatever the
						// image holds.
						case "XAZMOFF":
                            sValue = GetDefaultValue("XAZMOFF", 0);							
                            break;
						case "XTINTLK":
                            sValue = GetDefaultValue("XTINTLK", 0);							
                            break;
                        // The field holds span scaled by 2^23. Example: 4194304 / 8388608 = 0.5,
                        // shown as "0.5000000".
                        case "XFSPAN1":
                            int dVal = Convert.ToInt32(sValue, 10);
                            double dVal1 = Convert.ToDouble(dVal);
                            dVal1 = dVal1 / Math.Pow(2, 23);
                            sValue = dVal1.ToString("F7");
                            break;

                        default:
                            break;
                    }

                    

                    // Mapping runs only for display requests on variables with a Values list. A
                    // raw value missing from the list maps to "".
                    if (getStoredValue == false)
                    { 
                        if (sVals.Length > 0)
                        { 
                            sValue = GetEnumValue(sVals, sValue); 
                        }
                    }
                }
            }

            return sValue;
        }

        /// <summary>
        /// Copies iLength bits starting at iOffset into their own BitArray, decodes them by
        /// terminal type, then reformats the result for HEX and FNIBBLE UI types. An unknown
        /// terminal type leaves sValue "".
        /// </summary>
        private string GetCurrentValue(int iOffset, int iLength, string sTerminalDataType, string sUIDataType, string sValues)
        {

            BitArray baByte = new BitArray(iLength);
            int biIndex;

            for(biIndex=0; biIndex < iLength; biIndex++)
                baByte[biIndex] = m_bitaData[iOffset + biIndex];
            
            string sBinaryString;
            string sValue = "";
            if(sTerminalDataType == "ENUM")
            {
                // Most significant bit first; for example a 3-bit field whose bit 0 alone is set
                // gives "001".
                BitsToExactString(baByte, out sBinaryString);
                sValue = sBinaryString;
            }
            else if(sTerminalDataType == "BCD")
            {
                sValue = "";
                int iSz = baByte.Length / 8;
                if (baByte.Length % 8 > 0) iSz++;
                Array dArray;
                dArray = Array.CreateInstance(typeof(byte), iSz);
                baByte.CopyTo(dArray, 0);
                // A field that starts mid-byte has its first two bytes regrouped by nibble. byte1
                // becomes (byte1 << 4) | (byte0 >> 4) truncated to a byte, and the low nibble of
                // byte0 moves to its high nibble. For example 0x21, 0x43 become 0x10, 0x32.
                if (iOffset % 8 > 0)
                {
                    byte bTempVal1 = (byte) dArray.GetValue(0);
                    byte bTempVal2 = (byte) dArray.GetValue(1);

                    bTempVal2 <<= 4;
                    bTempVal2 |= (byte)(bTempVal1 >> 4);

                    bTempVal1 = (byte)((bTempVal1 & 0x0F) << 4);
                    dArray.SetValue(bTempVal2, 1);
                    dArray.SetValue(bTempVal1, 0);
                }
                // The highest byte holds the leading digits. For example image bytes 50 12 00
                // reverse to 00 12 50 and read as "001250".
                Array.Reverse(dArray);
                sValue = BCDToString(dArray,baByte.Length);
            }
            else if(sTerminalDataType == "BYTE")
            {
                sValue = "";

                int iSz = baByte.Length / 8;
                if (baByte.Length % 8 > 0) iSz++;
                Array dArray;
                dArray = Array.CreateInstance(typeof(byte), iSz);
                baByte.CopyTo(dArray, 0);

                int iResult = 0;
                for(int iIndex = dArray.Length - 1; iIndex >= 0; iIndex--)
                {
                    iResult = iResult * 256;
                    iResult = iResult + Convert.ToInt32((byte)dArray.GetValue(iIndex));
                }
                sValue = iResult.ToString();
            }
            else if(sTerminalDataType == "INT")
            {
                sValue = "";

                Array dArray;
                dArray = Array.CreateInstance(typeof(byte), 4);
                // A 4-byte buffer, so INT and UINT fields can be at most 32 bits. Bit 23 is taken
                // as the sign and extended into the top byte, which reads 24-bit fields as signed:
                // FF FF FF gives -1. Fields of 16 bits or fewer never read as negative.
                baByte.CopyTo(dArray, 0);
                byte bNegTest = (byte) dArray.GetValue(2);
                if( (bNegTest & 0x80) == 0x80)
                    dArray.SetValue((byte)0xFF, 3);

                int iResult = 0;
                for(int iIndex = dArray.Length - 1; iIndex >= 0; iIndex--)
                {
                    iResult = iResult * 256;
                    iResult = iResult + Convert.ToInt32((byte)dArray.GetValue(iIndex));
                }
                sValue = iResult.ToString();
            }
            else if(sTerminalDataType == "UINT")
            {
                sValue = "";

                Array dArray;
                dArray = Array.CreateInstance(typeof(byte), 4);
                baByte.CopyTo(dArray, 0);

                int iResult = 0;
                for(int iIndex = dArray.Length - 1; iIndex >= 0; iIndex--)
                {
                    iResult = iResult * 256;
                    iResult = iResult + Convert.ToInt32((byte)dArray.GetValue(iIndex));
                }
                sValue = iResult.ToString();
            }

            sUIDataType = sUIDataType.ToUpper();
            if(sUIDataType == "HEX")
            {
                // Formats as "0x" plus six uppercase hex digits, for example 255 gives "0x0000FF".
                int iVal = Convert.ToInt32(sValue, 10);
                sValue = "0x" + iVal.ToString("X6");
            }
            else if(sUIDataType == "FNIBBLE")
            {
                // The byte's two hex digits become "d.d": 0x25 = 37 gives "2.5" and 0x07 gives
                // "0.7". A letter digit such as in 0x2A gives "0.0".
                int iValue = Convert.ToInt32(sValue, 10);
                string sVal = iValue.ToString("X");

                if(sVal.Length != 1)
                    sValue = sVal.Substring(0, 1) + "." + sVal.Substring(1, 1);
                else
                    sValue = "0." + sVal;
                if((sValue[0] < 0x30 || sValue[0] > 0x39) || (sValue[2] < 0x30 || sValue[2] > 0x39))
                    sValue = "0.0";
            }

            return sValue;
        }

        /// <summary>
        /// Looks up the display values of XFSCLI1 (the division count), XINC1 and XEXP1. The 'x' in
        /// the XEXP1 text is replaced by the second character of XINC1 and the text is cut at the
        /// first space to form the resolution. Example: 1000 and "0.0x" with "x2" give 1000 * 0.02
        /// = 20. If any of the three is missing or empty, both outputs and the result are 0.
        /// </summary>
        private double GetMaxLoad(out double fDivisions, out double fResolution)
        {
            double dMaxLoad = 0;
            string sVar1 = "";
            string sVar2 = "";
            string sVar3 = "";

            for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
            {
                string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
                if(sName == "XFSCLI1" || sName == "XINC1" || sName == "XEXP1")
                {
                    string sVal = GetCurrentValue(sName, false);
                    if(sName == "XFSCLI1")
                        sVar1 = sVal;
                    else if(sName == "XINC1")
                        sVar2 = sVal;
                    else
                        sVar3 = sVal;
                }
            }
            fDivisions = 0;
            fResolution = 0;
            if(sVar1 != "" && sVar2 != "" && sVar3 != "")
            {
                byte[] w = new byte[sVar3.Length];
                w = InSiteEncoding.GetBytes(sVar3);
                int idx = 0;
                for(; idx < w.Length; idx++)
                {
                    // 0x20 is a space, which ends the number; 0x78 is 'x', which is replaced by
                    // the increment digit.
                    if(w[idx] == 0x20)
                    {
                        w[idx] = 0;
                        break;
                    }
                    if(w[idx] == 0x78)
                    {
                        w[idx] = (byte)Convert.ToChar(sVar2.Substring(1,1));
                    }
                }
                sVar3 = InSiteEncoding.GetString(w, 0, idx);
                
                fDivisions = Convert.ToDouble(sVar1);
                fResolution = Convert.ToDouble(sVar3);
                dMaxLoad = fDivisions * fResolution;
            }
            return dMaxLoad;
        }

        /// <summary>
        /// Writes the highest index first, so the string reads most significant bit first; this
        /// reverses StringToBits. An empty BitArray gives "".
        /// </summary>
        private void BitsToExactString(BitArray baData, out string sBinaryString)
        {
            if(baData.Length == 0)
            {
                sBinaryString = "";
            }
            sBinaryString = "";

            for(int iIndex = baData.Length -1; iIndex >= 0; iIndex--)
            {
                if(baData[iIndex])
                    sBinaryString += "1";
                else
                    sBinaryString += "0";

            }
        }

        /// <summary>
        /// Each byte gives two digits, high nibble first. nLen / 4 is the digit count the field
        /// holds, and the surplus digits from the last byte are cut from the end. Example: a 12-bit
        /// field in 2 bytes yields 4 digits, nRemDigits = 3 - 4 = -1, so one digit is dropped and 3
        /// remain. A nibble above 9 shows an error box and returns "0".
        /// </summary>
        private string BCDToString(Array byVal, int nLen)
        {
            if(byVal.Length == 0)
            {
                MessageBox.Show("Input value cannot be empty", "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "0";
            }

            int nRemDigits = nLen/4;
            byte[] nByteVal = new byte[2];
            string nVal, tempStr;
            nVal = "";

            for (int i = 0; i < byVal.Length; i++)
            {
                nByteVal[0] = (byte)(((byte)byVal.GetValue(i)) & 0x0F); nByteVal[1] = (byte)((((byte)byVal.GetValue(i)) & 0xF0) >> 4); 

                if (nByteVal[0] > 9 || nByteVal[1] > 9)
                {
                    MessageBox.Show("Input value is not a correct BCD byte value", "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return "0";
                }
                tempStr = String.Format("{0}{1}", (int)nByteVal[1], nByteVal[0]);
                nVal +=tempStr;
                nRemDigits-=2;
            }
            nVal = nVal.Remove(nVal.Length-Math.Abs(nRemDigits),Math.Abs(nRemDigits));
            return nVal;

        }

        /// <summary>
        /// Packs decimal digits two to a byte, the first digit in the high nibble: "001250" gives
        /// 00 12 50. An odd last digit goes in the high nibble of the last byte ("005" gives 00 50).
        /// </summary>
        private byte[] StringToBCD(string sDigits)
        {
            byte[] byBCD = new byte[(sDigits.Length + 1) / 2];
            for (int i = 0; i < sDigits.Length; i++)
                byBCD[i / 2] |= (byte)((sDigits[i] - '0') << ((i % 2 == 0) ? 4 : 0));
            return byBCD;
        }

        /// <summary>
        /// The Values list has the form "raw=text,raw=text". GetEnumValue matches the raw side and
        /// returns the text; GetEnumID matches the text and returns the raw side. Both matches
        /// ignore case. Example with "00=Off,01=On": GetEnumValue gives "On" for "01", and
        /// GetEnumID gives "01" for "on".
        /// </summary>
        private string GetEnumValue(string sEnumString, string sID)
        {
            return GetEnum(sEnumString, sID, 0);
        }

        private string GetEnumID(string sEnumString, string sUIData)
        {
            return GetEnum(sEnumString, sUIData, 1);
        }

        /// <summary>
        /// Takes one comma-separated entry at a time and trims both sides of its '='. An entry
        /// without '=' ends the search with "", as do empty inputs and no match. Text containing a
        /// comma would be split into separate entries.
        /// </summary>
        private string GetEnum(string sEnumString, string sData, int nType)
        {
            if (sEnumString.Length == 0 || sData.Length == 0)
                return "";
            string sTemp;
            int iIndex = 0;
            int iTemp = 0;

            do
            {
                iIndex = sEnumString.IndexOf(",");
                if(iIndex >= 0)
                {
                    sTemp = sEnumString.Substring(0, iIndex);
                    sEnumString = sEnumString.Remove(0, iIndex+1);
                }
                else
                {
                    sTemp = sEnumString;
                    sEnumString = "";
                }
                iTemp = sTemp.IndexOf("=");
                if(iTemp == -1)
                    return "";

                string sSearch = sTemp.Substring(0, iTemp);
                sSearch = sSearch.Trim();
                string sRet = sTemp.Substring(iTemp+1, sTemp.Length - iTemp-1);
                sRet = sRet.Trim();

                switch(nType)
                {
                    case 0://User Data
                        if(sData.ToLower() == sSearch.ToLower())
                            return sRet;
                        break;
                    case 1://Terminal Data
                        if(sData.ToLower() == sRet.ToLower())
                            return sSearch;
                        break;
                    default:
                        break;
                }

            }while (sEnumString.Length != 0);

            return "";
        }

        /// <summary>
        /// Returns the raw stored value of the primary unit variable. It is "" when no name is set
        /// or the name is not in the definition.
        /// </summary>
        private string GetPrimaryUnit()
        {
            string sPU = "";
            if(m_sPrimaryUnitVarName != null)
            {

                for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
                {
                    string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
                    if(sName == m_sPrimaryUnitVarName)
                    {
                        int iStart = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Start"].ToString(), 16);
                        int iSize = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Size"].ToString(), 16);
                        sPU = GetCurrentValue(m_sPrimaryUnitVarName ,true);
                        break;
                    }
                }
            }

            return sPU;
        }

        private void GetShDataDisplayValue(ref string shdataValue , int recordIndex)   
        {
        }

        /// <summary>
        /// Supplies the choice list for a control. "99XEXP1" is built from the cached
        /// m_MaxCellWeight, so GetCurrentValue("MaxCellWeight") or SetVariable("MaxCellWeight")
        /// must come first. The listed IDs are compared in upper case (so "99View" matches
        /// "99VIEW") and go through the translation event; other variables return their list
        /// unchanged, and unknown IDs return "".
        /// </summary>
        public string GetAllValues(string sVariableID)
        {
            int nTableCount = m_dtVariables.Rows.Count;

            switch(sVariableID)
            {
            	case "99XEXP1":
                    double fWgt1 = Convert.ToDouble(m_MaxCellWeight);
                    return GetAllResolution(fWgt1);
            }

            for (int iIndex = 0; iIndex < nTableCount; iIndex++)
            {
               string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
               if (sName == sVariableID)
               {
                  string sVals = m_dtVariables.Rows[iIndex]["Values"].ToString();

                  switch(sVariableID.ToUpper())
                  {
                        case "XTARACT":
                        case "XTINTLK":
                        case "XAZMNET":
                        case "XSTX":
                        case "XDATA_FMT":
                        case "XFNOISE":
                        case "XCHECKSUM":
                        case "XNEG_BLANK":
                        case "99AUTOZERO":
                        case "99CENTEROFZERO":
                        case "99POWERUPZERO":
                        case "99PUSHBUTTONZERO":
                        case "99AUTOTARE":
                        case "99AUTOCLEARTARE":
                        case "99XAPRNT1":
                        case "99VIEW":
                        case "XMTNSTV":
                        case "XZERTOL":
                        case "XLAST_RACK":
                           return GetMultilingualAllValues(sVals);
                  }
                  return sVals;
             }
          }
          return "";
        }

        //Multilingual
        private string GetMultilingualAllValues(string sValues)
        {
            if (OnGetMultilingualComboValues != null)
            {
                sValues = OnGetMultilingualComboValues.Invoke(sValues);
            }
            return sValues;
        }

        /// <summary>
        /// Offers each resolution step (1, 2 and 5 times powers of ten, from 0.001 to 50) for which
        /// weight / step is exactly one of the listed division counts, as a "step=step" list. For
        /// example 10000 / 5 = 2000 is listed, while 10000 / 50 = 200 is not. An empty result makes
        /// ValidateData reject the weight.
        /// </summary>
        private string GetAllResolution(double fWgt)
        {
            string sRes;
            sRes = "";
            double[] dRes = new double[15]{0.001, 0.002, 0.005, 0.01, 0.02, 0.05, 0.1, 0.2, 0.5,
                              1.0, 2.0, 5.0, 10.0, 20.0, 50.0};
            double a = 0.001, b = 0.002, c = 0.005;
            int index = 0;

            // Refills the table in the same order by repeated multiplication by ten, so each step
            // is compared as the value this arithmetic produces.
            for(int i=0; i < 5; i++)
            {
                dRes[index++] = a;
                dRes[index++] = b;
                dRes[index++] = c;
                a *= 10;
                b *= 10;
                c *= 10;
            }


            index =0;
            for(; index < dRes.Length; index++)
            {
                double d = Convert.ToDouble(fWgt / dRes[index]);
                // The comparison is exact on doubles, so a quotient that is not exactly one of
                // these counts is skipped.
                if(d == 1000 ||
                        d == 2000 ||
                            d == 3000 ||
                                d == 4000 ||
                                    d == 5000 ||
                                        d == 6000 ||
                                            d == 8000 ||
                                                d == 10000)
                {
                    sRes += Convert.ToString(dRes[index]) + "=" +
                            Convert.ToString(dRes[index]) + ",";
                }
            }

            if(sRes != "")
                sRes = sRes.Remove(sRes.Length - 1, 1);

            return sRes;
        }

        public StringCollection GetVariableRange(string sVariableID, int iFrom, int iCount)
        {            
            return null;
        }

        public StringCollection GetEnumRangeValue(string sSharedVar, int nFrom, int nCount)
        {
            return null;
        }
        
        public bool GetSharedDataActualAndDispValue(string sharedData, ref string shdataActualValue , ref string shdataDispValue )
        {
            return true;
        }

        /// <summary>
        /// First, a value for any BCD variable must parse as a number. Then a few IDs have range
        /// checks: XCORNER 0.1 to 9.9, XRACK_ADDR 0 to 64 on form "PLCABRIO" and 0 to 126
        /// otherwise, XFSPAN1 above 0 up to 1.1, and XFINE01 within the signed 24-bit range.
        /// MAXCELLWEIGHT needs at least one resolution from GetAllResolution. Any other ID passes.
        /// </summary>
        public bool ValidateData(string sForm, string sVariableID, string sValue)
        {
            double nOutVal, nCheckZero;
            string resString;

        	for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
			{
				string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
				if(sVariableID == sName)
				{
                    string sTermType = m_dtVarTypes.Rows[iIndex]["Terminal"].ToString().ToUpper();
                    if (sTermType == "BCD")
                    {
                        try
                        {
                            Convert.ToDouble(sValue);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    break;
				}
			}

            nOutVal = 0;
            switch(sVariableID.ToUpper())
            {
                case "XCORNER":
                    try
                    {
                        nOutVal = Convert.ToDouble(sValue);
                        if (nOutVal < 0.1 || nOutVal > 9.9)
                            return false;
                    }
                    catch (Exception)
                    {
                        return false; 
                    }
                    break;

                case "MAXCELLWEIGHT":
                    try
                    {
                        nOutVal = Convert.ToDouble(sValue);
                        resString = GetAllResolution(nOutVal);
                        if (resString == "")
                            return false;
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                case "XRACK_ADDR":
                    int nAddVal;
                    nAddVal = 0;
                    try
                    {
                        nAddVal = Convert.ToInt32(sValue, 10);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    if (sForm == "PLCABRIO")
                    {
                        if (nAddVal >= 0 && nAddVal <= 64)
                            break;
                        else
                            return false;
                    }
                    if (nAddVal >= 0 && nAddVal <= 126) 
                        break;
                    return false;

                case "XFSPAN1":
                    try
                    {
                        nOutVal = Convert.ToDouble(sValue);
                        if (nOutVal <= 0.0 || nOutVal > 1.1)
                            return false;

                    }
                    catch (Exception)
                    {
                        return false; 
                    }
                    break;

                case "XFINE01":
                    try
                    {
                        // Convert.ToInt32 rejects fractional text such as "1.5" by throwing, which
                        // fails the check; the bounds are -2^23 and 2^23 - 1.
                        nCheckZero = Convert.ToInt32(sValue);
                        if (nCheckZero < -8388608 || nCheckZero > 8388607)
                            return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                   break;

                default:
                    break;
            }
            return true;
        }

        public bool SetVariable(string sVariableID, int nArrayIndex, string sValue)
        {
            return true;
        }

        /// <summary>
        /// Converts display text to the raw value through the named variable's Values list. The
        /// result is "" when the variable or the text is not found.
        /// </summary>
        private string GetEnumIDFromVar(string sVar, string sValue)
        {
            for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
            {
                string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
                if(String.Compare(sName, sVar) == 0)
                {
                    int nStart = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Start"].ToString(), 16);
                    int nSize = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Size"].ToString(), 16);
                    string sTermType = m_dtVarTypes.Rows[iIndex]["Terminal"].ToString().ToUpper();
                    string sUIType = m_dtVarTypes.Rows[iIndex]["UI"].ToString().ToUpper();
                    string sVals = m_dtVariables.Rows[iIndex]["Values"].ToString();
                    return GetEnumID(sVals, sValue);
                }
            }

            return "";
        }

        /// <summary>
        /// Converts a raw value to its display text through the named variable's Values list, with
        /// the same "" result on a miss.
        /// </summary>
        private string GetEnumVarFromID(string sVar, string sID)
        {
            for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
            {
                string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
                if(String.Compare(sName, sVar) == 0)
                {
                    int nStart = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Start"].ToString(), 16);
                    int nSize = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Size"].ToString(), 16);
                    string sTermType = m_dtVarTypes.Rows[iIndex]["Terminal"].ToString().ToUpper();
                    string sUIType = m_dtVarTypes.Rows[iIndex]["UI"].ToString().ToUpper();
                    string sVals = m_dtVariables.Rows[iIndex]["Values"].ToString();
                    string sResult = GetEnumValue(sVals, sID);

                    return sResult;

                }
            }

            return "";
        }

		/// <summary>
		/// Applies one value in three stages: the switch handles special names (some return early,
		/// others rewrite sValue); the table loop encodes the value into m_bitaData; and, when
		/// connected and no write-all is running, each byte that differs from m_baData is sent. The
		/// image is then copied into m_baData. Exceptions are logged and the method still returns
		/// true. It returns false only when another exchange is pending or service mode cannot
		/// start.
		/// </summary>
		public bool SetVariable (string sVariableID, string sValue)
		{
            try
            {
                switch(sVariableID)
                {

					// Only caches the text; the image is not touched.
					case "MaxCellWeight":
						m_MaxCellWeight = sValue;
						return true;
                    // Splits a chosen resolution into three stored settings. Example: "0.05" with
                    // m_MaxCellWeight "50" gives divisions 50 / 0.05 = "1000". The first '1', '2'
                    // or '5' (searched in that order) is '5', so XINC1 becomes "x5" and XEXP1
                    // becomes "0.0x". Each is converted to its raw value and written by a nested
                    // SetVariable, which may send on its own.
                    case "99XEXP1":
                    {
                        double dVal1 = Convert.ToDouble(sValue);
                        double dVal2 = Convert.ToDouble(m_MaxCellWeight);

                        string sVar1 = (dVal2 / dVal1).ToString("F0");

                        string sVar3 = "0.0x";
                        if(sValue.Length == 0) break;

                        int index1 = sValue.IndexOf("1", 0);
                        if(index1 < 0) index1 = sValue.IndexOf("2", 0);
                        if(index1 < 0) index1 = sValue.IndexOf("5", 0);

                        if(index1 >= 0)
                        {
                            sVar3 = "x" + sValue[index1];
                            sValue = sValue.Remove(index1, 1);
                            sValue = sValue.Insert(index1, "x");
                        }

                        SetVariable("XFSCLI1", GetEnumIDFromVar("XFSCLI1", sVar1));
                        SetVariable("XINC1", GetEnumIDFromVar("XINC1", sVar3));
                        SetVariable("XEXP1", GetEnumIDFromVar("XEXP1", sValue));

                        break;
                    }
                    // Caches the switch and writes XPBZERO as "00" or "01". It returns before the
                    // table loop, so no "99PUSHBUTTONZERO" field is written.
                    case "99PUSHBUTTONZERO":
                        m_PushButtonZero = sValue;
                        if(m_PushButtonZero == "0")
                        {
                            SetVariable("XPBZERO","00");
                            sValue = "00";
                        }
                        else
                        {
                            SetVariable("XPBZERO","01");
                            sValue = "01";
                        }
                        return true;
                    case "XPBZERO":
                        // With the cached switch at "0" the field is forced to "00" whatever value
                        // was given; with "1" the given value is kept.
                        if(m_PushButtonZero == "0")
                        {
                            sValue = "00";
                        } 
                        break;     
                    case "XFSPAN1":
                        // Reverses the display scaling: "0.5" * 2^23 = 4194304, stored as
                        // "4194304". An empty value stores 0.
                        double dValSpan = 0;
                        if(sValue.Length > 0)
                            dValSpan = Convert.ToDouble(sValue) * Math.Pow(2, 23);
                        int lzSpan = Convert.ToInt32(dValSpan);
                        sValue = lzSpan.ToString(); 
                        break;
                    case "99View":
                        // Polling is only stopped here. The next "startreadwgtandcount" picks RA
                        // or RL from the new view.
                        m_sWeightView = sValue;
                        if(m_bReadWeightAndCount)//When already in this mode the reading has to be renewed
                            InvokeFunction("StopReadWgtAndCount",null);
                        break;
                }

                // Stops at the first matching label. A name that is not in the definition changes
                // no bits but still reaches the byte comparison below.
                for (int iIndex = 0; iIndex < m_dtVariables.Rows.Count; iIndex++)
				{
					string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
					if(string.Compare(sName, sVariableID) == 0)
					{
						int sStart = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Start"].ToString(), 16);
						int sSize = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Size"].ToString(), 16);
						string sTermType = m_dtVarTypes.Rows[iIndex]["Terminal"].ToString().ToUpper();
						string sUIType = m_dtVarTypes.Rows[iIndex]["UI"].ToString().ToUpper();
						string sVals = m_dtVariables.Rows[iIndex]["Values"].ToString(); 
                        string sbinValue="";
						

                        // Remove weight unit from sValue
                        if (sUIType == "WEIGHT" || sUIType == "WEIGHTPU")
                        {
                            // Only a space after the first character splits off a unit, for
                            // example "12.5 kg" gives "12.5".
                            int nSpaceIndex = sValue.IndexOf(' ');
                            if (nSpaceIndex > 0)
                                sValue = sValue.Substring(0, nSpaceIndex);
                        }

						// The value must be a binary digit string with at least sSize digits, last
						// digit for bit 0. Fewer digits make baByte[i] throw, and the outer catch
						// logs it with the earlier bits already written. An empty value leaves the
						// field as it was.
						if (sTermType == "ENUM")
						{

                            if (sValue.Length > 0)
                            {
                                BitArray baByte = new BitArray(sValue.Length);

                                StringToBits(sValue, out baByte);
                                for (int i = 0; i < sSize; i++)
                                    m_bitaData[sStart + i] = baByte[i];
                            }
                        }

                        else if (sTermType == "BCD")
                        {
                            byte[] m_byarr = new byte[2];
                            // Example with one decimal: "125.0" is formatted "125.0", the point is
                            // removed to give "1250", padded to "001250", packed to 00 12 50, then
                            // first and last bytes are swapped to 50 12 00. GetCurrentValue
                            // reverses the swap when reading. Unparsable text counts as 0, and
                            // more than six digits keeps the first six.
                            if (sVariableID == "XSETPT1")
                            {
                                byte bRes = 0;
                                GetResolutionFactor(out bRes);
                                double dSetpoint = 0;
                                if (sValue.Length > 0)
                                {
                                    try
                                    {
                                        dSetpoint = Convert.ToDouble(sValue);
                                    }
                                    catch (Exception)
                                    {
                                        dSetpoint = 0; 
                                    }
                                }
                                string sRes1;
                                sRes1 = String.Format("F{0}", bRes);
                                sbinValue  =  dSetpoint.ToString(sRes1);
                                int decimal_index = sbinValue.IndexOf(".");
                                if(decimal_index >= 0)
                                {
                                    sbinValue = sbinValue.Remove(decimal_index , 1);
                                    if (sbinValue.Length < 6)
                                    {
                                        sbinValue = sbinValue.PadLeft(6, '0');
                                    }
                                }
                                else
                                {
                                    if (sbinValue.Length < 6)
                                    {
                                        sbinValue = sbinValue.PadLeft(6, '0');
                                    }
                                }
                                if (sbinValue.Length > 6)
                                {
                                    sbinValue = sbinValue.Remove(6, sbinValue.Length - 6);
                                }

                                m_byarr = StringToBCD(sbinValue);
                                if (m_byarr.Length != 3)
                                {
                                    m_byarr = new byte[3];
                                    m_byarr[0] = 0x00;
                                    m_byarr[1] = 0x00;
                                    m_byarr[2] = 0x00;
                                }

                                byte temparr = m_byarr[0];

                                m_byarr[0] = m_byarr[2];

                                m_byarr[2] = temparr;
                            }
                            else if (sVariableID == "XRACK_ADDR")
                            {
                                // Three digits go in little-endian nibble order. Example "123":
                                // the BCD is 12 30, the second byte shifted gives 03, the swap
                                // gives 03 12, byte0 |= 0x12 << 4 (truncated to 0x20) gives 0x23,
                                // and byte1 >> 4 gives 0x01, so the result is 23 01. Shorter input
                                // is zero-padded, so "5" gives 05 00.
                                if (sValue.Length > 3)
                                {
                                    sValue = sValue.Substring(0, 3);
                                }
                                else if (sValue.Length < 3)
                                {
                                    sValue = sValue.PadLeft(3, '0');
                                }
                                m_byarr = StringToBCD(sValue);

                                m_byarr[1] = (byte)(m_byarr[1] >> 4);

                                byte Temparr = m_byarr[0];

                                m_byarr[0] = m_byarr[1];

                                m_byarr[1] = Temparr;

                                m_byarr[0] |= (byte)(m_byarr[1] << 4);
                                m_byarr[1] = (byte)(m_byarr[1] >> 4);
                            }

                            // Bits are taken least significant first from byte 0, and only sSize
                            // of them are copied.
                            BitArray baByte = new BitArray(m_byarr);

                            for (int i = 0; i < sSize; i++)
                                m_bitaData[sStart + i] = baByte[i];
                        }
                        else if (sTermType == "BYTE" || sTermType == "INT" || sTermType == "UINT")
                        {
                            if (sUIType == "FNIBBLE")
                            {
                                // Expects one digit before the point: "2.5" gives 2 * 16 + 5 =
                                // 0x25, and all 8 bits are written whatever sSize is.
                                string strExponent = (Convert.ToDouble(sValue)).ToString("F1");
                                int nIntegerValue = (byte)(((byte)strExponent[0]) - 48);
                                int nDecimalValue = (byte)(((byte)strExponent[2]) - 48);
                                byte[] m_byArr = new byte[1];
                                m_byArr[0] = (byte)((nIntegerValue * 16) + nDecimalValue);

                                BitArray baByte = new BitArray(m_byArr);

                                for (int i = 0; i < baByte.Length; i++)
                                    m_bitaData[sStart + i] = baByte[i];
                            }
                            else
                            {
                                if (sUIType == "HEX")
                                {
                                    // Parses hex text such as "FF" and continues with its decimal
                                    // text "255" for the shared integer path.
                                    int iSet = Convert.ToInt32(sValue, 16);
                                    sValue = iSet.ToString();
                                }

                                int nSz = sSize / 8;
                                if (sSize % 8 > 0)
                                    nSz++;
                                if (nSz > 4) nSz = 4;

                                int nVal = 0;
                                if (sValue.Length > 0)
                                    nVal = Convert.ToInt32(sValue, 10);

                                // The 32-bit two's-complement form is used, so -1 fills a 24-bit
                                // field with ones. A field wider than 32 bits makes the copy
                                // throw.
                                BitArray baByte = new BitArray(32);
                                IntToBitArray(nVal, out baByte);

                                for (int i = 0; i < sSize; i++)
                                    m_bitaData[sStart + i] = baByte[i];
                            }//endelse
                        }


						if (sVariableID == m_sPrimaryUnitVarName)
						{
							//refresh
							m_sPrimaryUnit = GetPrimaryUnit();
						}

						break;
					}
				}//End For
                
                Array dArray;
                dArray = Array.CreateInstance(typeof(byte), m_bitaData.Length / 8);
                m_bitaData.CopyTo(dArray, 0);

                // Offline edits and edits during a write-all change only the image; m_baData is
                // still updated below, so those bytes count as current.
                if(TerminalConnected && m_bWriteAllInProgress == false)
                {
                    // Returning here skips the m_baData update, so the changed bytes still differ
                    // and go out with the next SetVariable made while connected.
                    if(m_bWaitingForResponse == true)
                        return false;

                    for(int i=0; i < dArray.Length; i++)
                    {
                        byte bData = (byte) dArray.GetValue(i);
                        if(bData != m_baData[i])
                        {
                            // Service mode is entered only at the first differing byte, so a call
                            // that changes nothing sends no commands.
                            if(m_bServiceModeStarted == false)
                            {
                                Sleep(200);
                                StartServiceMode();
                                if(m_bServiceModeStarted == false)
                                    return false;
                            }
                            Sleep(200);
                            TestSwitchSettings();

                            // Address and data are hex digits, for example byte index 10 changed
                            // to 0x3C is sent as "EW0A,3C". Index 256 and above gives a
                            // three-digit address.
                            string sLoop = Convert.ToString(i, 16).ToUpper();
                            sLoop = sLoop.PadLeft(2, '0');
                            string sCmd = "EW" + sLoop + "," + InSiteEncoding.GetString(Hex2Ascii(bData), 0, 2).ToUpper();
                            if(SendDataAndWaitForResponse(sCmd) == false)
                            {
                                // After a failed write the loop stops, yet the later differing
                                // bytes are still copied into m_baData below and will not be
                                // retried.
                                break;
                            }
                        }
                    }
                    // Leaves service mode whether this call or an earlier one entered it.
                    if(m_bServiceModeStarted == true)
                    { 
                        StopServiceMode();

                        if(sVariableID == "XCHECKSUM" || sVariableID == "XSTX")
                            UpdateStringFraming();
                    }
                }

                for (int i = 0; i < dArray.Length; i++)
                {
                    m_baData[i] = (byte)dArray.GetValue(i);
                }
                m_bitaDataOriginal = new BitArray(m_baData);
            }
            catch(Exception Err)
            {
                Console.WriteLine("Katana SetValue " + Err.Message);
            }

			return true;
		}

        private void IntToBitArray(int nData, out BitArray baData)
        {
            int[] temp = new int[1];
            temp[0] = nData;
            baData = new BitArray(temp);
        }

        private int GetVariableRecord(string sVariableID)
        {
            return -1;
        }

        /// <summary>
        /// Checks for a Header table and the product name, then applies every Variable row through
        /// SetVariable in file order. While connected (and outside WriteAllToTerminal), each value
        /// may be sent to the terminal as it is applied. Failures report message ids through
        /// OnProductTalk id 1, or show a box; each returns false.
        /// </summary>
        public bool ReadFromDataXML(string sFileName)
        {
            try
            {
                if (sFileName.Length <= 0)
                    return false;
                DataSet ds = new DataSet("Update");
                FileStream fs;

                try
                {
                    fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
                }
                catch (Exception e)
                {
                    string sTemp = e.Message;
                    MessageBox.Show(sTemp, "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Console.WriteLine(e.Message);
                    return false;
                }

                XmlTextReader reader = new XmlTextReader(fs);
                // A null resolver keeps the reader from fetching any external entity or DTD the
                // file refers to.
                reader.XmlResolver = null;
                ds.ReadXml(reader);
                reader.Close();
                fs.Close();

                DataTable dtTemp = ds.Tables["Header"];
                if (dtTemp == null)
                {
                    OnProductTalk(1, "1943");
                    return false;
                }
                // Header fields are taken before the product check, so a file from another product
                // still overwrites them. A Header without rows or columns throws and is reported
                // by the outer catch.
                SavedFileVersion = dtTemp.Rows[0]["Version"].ToString();
                CreatedDate = dtTemp.Rows[0]["Created"].ToString();
                ModifiedDate = dtTemp.Rows[0]["Modified"].ToString();
                User = dtTemp.Rows[0]["User"].ToString();
                // The note is written beside the header, so it is a column of the root's table.
                DataTable dtNotes = ds.Tables["ProductData"];
                if (dtNotes != null && dtNotes.Columns.Contains("Notes"))
                    Notes = dtNotes.Rows[0]["Notes"].ToString();

                DataTable dtVars = ds.Tables["Variable"];

                string sProdName = dtTemp.Rows[0]["Product"].ToString();
                if (string.Compare(sProdName, PRODUCT_NAME, false) != 0)
                {
                    //This file is for another product so throw an error back.

                    string sMessage="Unable to read File. File belongs to product " + sProdName;
                    MessageBox.Show(sMessage, "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // A file with a valid header but no variables succeeds without changing the image.
                if (dtVars == null)
                {
                    return true;
                }

                string sID;
                Object sValue;
                // Values are raw forms as WriteToDataXML stores them, for example ENUM bit
                // strings, so SetVariable encodes them directly.
                for(int iIndex = 0; iIndex < dtVars.Rows.Count; iIndex++)
                {
                    sID = dtVars.Rows[iIndex]["ID"].ToString();
                    sValue = dtVars.Rows[iIndex]["Value"].ToString();
                    SetVariable(sID, sValue.ToString());

                }
            }
            catch(Exception Err)
            {
                OnProductTalk(1, "2013");
                Console.WriteLine(Err.Message);
                return false;
            }
           
            return true;
        }
        /// <summary>
        /// Saves the raw value of every variable that has a FormName, sorted by FormId, under
        /// ProductData with a Header, a Variables list and Notes. It returns false without creating
        /// a file when no variable qualifies. Errors from the writer are not caught here. The image
        /// is then marked current in m_baData.
        /// </summary>
        public bool WriteToDataXML(string sFileName)
        {
            string sID;
            DataTable dtData = new DataTable();
            dtData.Columns.Add("FormId", System.Type.GetType("System.String"));
            dtData.Columns.Add("ColumnId", System.Type.GetType("System.String"));
            dtData.Columns.Add("Value", System.Type.GetType("System.String"));

            for(int iIndex = 0; iIndex < m_dtVariables.Rows.Count; iIndex++)
            {
                if(m_dtVariables.Rows[iIndex]["FormName"].ToString().Length != 0)
                {
                    object[] entry = new object[3];
                    entry[0] = m_dtVariables.Rows[iIndex]["FormName"].ToString();
                    entry[1] = m_dtVariables.Rows[iIndex]["Label"].ToString();

                    int iStart = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Start"].ToString(), 16);
                    int iSize = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Size"].ToString(), 16);

                    entry[2] = GetCurrentValue((string) entry[1], true);
                    dtData.Rows.Add(entry);
                }
            }

            // An empty filter returns every row; the sort is on the FormId text.
            DataRow[] drData = dtData.Select("", "FormId");
            if (drData.Length <= 0)
                return false;

            System.Xml.XmlTextWriter myXmlTextWriter = null;
            myXmlTextWriter = new System.Xml.XmlTextWriter(sFileName, System.Text.Encoding.UTF8);
            myXmlTextWriter.Formatting = System.Xml.Formatting.Indented;
            myXmlTextWriter.Indentation = 4;
            myXmlTextWriter.WriteStartElement("ProductData");
            myXmlTextWriter.WriteStartElement("Header");
            myXmlTextWriter.WriteStartElement("Product");
            myXmlTextWriter.WriteString(PRODUCT_NAME);
            myXmlTextWriter.WriteEndElement();
            myXmlTextWriter.WriteStartElement("Version");
            m_sSavedFileVersion = "1.04";
            myXmlTextWriter.WriteString(m_sSavedFileVersion);
            myXmlTextWriter.WriteEndElement();

            String sCurrentTime;
            DateTime dt = System.DateTime.Now;
            // Short date and time follow the current culture. Created keeps a loaded or earlier
            // value and only takes the current time when empty.
            sCurrentTime = dt.ToShortDateString() + " " + dt.ToShortTimeString();
            myXmlTextWriter.WriteStartElement("Created");
            if(m_sCreatedDate.Length <= 0)
                m_sCreatedDate = sCurrentTime;
            myXmlTextWriter.WriteString(m_sCreatedDate);
            myXmlTextWriter.WriteEndElement();
            myXmlTextWriter.WriteStartElement("Modified");
            myXmlTextWriter.WriteString(sCurrentTime);
            myXmlTextWriter.WriteEndElement();
            myXmlTextWriter.WriteStartElement("User");
            myXmlTextWriter.WriteString("");
            myXmlTextWriter.WriteEndElement();
            myXmlTextWriter.WriteStartElement("Checksum");
            myXmlTextWriter.WriteString("Not Implemented");
            myXmlTextWriter.WriteEndElement();
            myXmlTextWriter.WriteEndElement();
            myXmlTextWriter.WriteStartElement("Variables");

            string sName;
            string sValue;
            for (int iIndex = 0; iIndex < drData.Length; iIndex++)
            {
                sID = drData[iIndex]["FormId"].ToString();
                sName = drData[iIndex]["ColumnId"].ToString();
                sValue = drData[iIndex]["Value"].ToString();
                myXmlTextWriter.WriteStartElement("Variable");
                myXmlTextWriter.WriteAttributeString("ID", sName);
                myXmlTextWriter.WriteStartElement("Value");
                myXmlTextWriter.WriteString(sValue);
                myXmlTextWriter.WriteEndElement();
                myXmlTextWriter.WriteEndElement();
            }
            myXmlTextWriter.WriteEndElement();
            // Written after Variables, inside ProductData, where ReadFromDataXML looks for it.
            myXmlTextWriter.WriteElementString("Notes", Notes);

            myXmlTextWriter.WriteEndElement();
            myXmlTextWriter.Close();

            Array dArray;
            dArray = Array.CreateInstance(typeof(byte), m_bitaData.Length / 8);
            m_bitaData.CopyTo(dArray, 0);

            for (int i = 0; i < dArray.Length; i++)
            {
                m_baData[i] = (byte)dArray.GetValue(i);
            }
            m_bitaDataOriginal = new BitArray(m_baData);
            m_sPrimaryUnit = GetPrimaryUnit();

            return true;
        }


        /// <summary>
        /// Reloads the definition defaults into the image and m_baData, then empties the header
        /// fields. Exceptions are only logged.
        /// </summary>
        public void ClearUpdateValues()
        {
            try
            {
                LoadDefaultValues();
                m_dtUpdate.Rows.Clear();
                m_sCreatedDate = "";
                CreatedDate = "";
                ModifiedDate = "";
                User = "";
                Notes = "";
                m_bIsModified = false;
            }
            catch(Exception Err)
            {
                Console.WriteLine(Err.Message);
            }
        }

        public bool TerminalConnected
        {
            get { return m_bConnectedToTerminal; }
            // Stores the flag before the prompt because GetDataFromTerminal refuses to run while
            // TerminalConnected is false. Answering No counts as ready with data. Setting false
            // only clears the flags and sends nothing to the terminal.
            set
            {
                m_bTerminalDataReady = false;

                m_bConnectedToTerminal = value;
                m_bTerminalReady = false;
                if (m_bConnectedToTerminal)
                {
                    bool bRet = false;

                    DialogResult dlg =  MessageBox.Show("Read Data From Terminal ?","Insite",MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if(DialogResult.Yes == dlg)
                      bRet = GetDataFromTerminal();
                    else
                      bRet = true;
                  m_bTerminalReady = true;

                  m_bTerminalDataReady = bRet;
                }
            }
        }
		
		private bool IsAsciiType(string sVariableID)
		{
			return false;
		}

        private string ConvertTerminalDataToString(string sVariableID, string sRxResponse)
        {
            return "";
        }

        /// <summary>
        /// Adds an Int32 "Variable Index" column numbering rows from 0. Any exception, including
        /// the column already existing, gives false.
        /// </summary>
        private bool CreateVariableTable()
        {
            try
            {
				m_dtVariables = m_dsPdtDataXML.Tables["Variable"];
                DataColumn dtIndex = new DataColumn("Variable Index", System.Type.GetType("System.Int32"));
                m_dtVariables.Columns.Add(dtIndex);
                int iStart=0;
                foreach(System.Data.DataRow drRow in m_dtVariables.Rows)
                {
                    drRow["Variable Index"] = iStart++;
                }
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        public string Notes
        {
            get { return m_sNotes; }
            set { m_sNotes = value; }
        }

        public string CreatedDate
        {
            get { return m_sCreatedDate; }
            set { m_sCreatedDate = value; }
        }
        public string ModifiedDate
        {
            get 
            {
                // An empty modified date takes the created date and keeps it.
                if( m_sModifiedDate.Length <= 0 )
                    m_sModifiedDate = m_sCreatedDate;
                return m_sModifiedDate;            
            }
            set { m_sModifiedDate = value; }
        }
        public string User
        {
            get { return m_sUser; }
            set { m_sUser = value; }
        }
        public string CheckSum
        {
            get { return m_sChecksum; }
            set { m_sChecksum = value; }
        }
        public string SavedFileVersion
        {
            get { return m_sSavedFileVersion; }
            set { m_sSavedFileVersion = value; }
        }

        /// <summary>
        /// These group queries return null collections and a count of 0.
        /// </summary>
        public int GetSubGroupsInfo(string sMajorGroup, out StringCollection scGroupID, out StringCollection scGroupName)
        {
            scGroupID = null;
            scGroupName = null;
            return 0;
        }

        public int GetAllVariablesInfo(string sGroupID, out StringCollection scVariableID, out StringCollection scVariableName)
        {
            scVariableID = null;
            scVariableName = null;
            return 0;
        }

        public int GetMajorGroupsInfo(out StringCollection scMajorGroupID, out StringCollection scMajorGroupName)
        {
            scMajorGroupID = null;
            scMajorGroupName = null;
            return 0;
        }

        private bool IsMajorGroupValid(string sMajorGroupID)
        {

            return false;
        }

        private void ReadFromTerminal(string sVariableID, out string sValue)
        {
            sValue = "";
        }

        private void FormatLocalVariable(string sVariableID, int iRecNo, out string sValue)
        {
            sValue = "";
        }

		public bool IsDataModified()
		{
			return m_bIsModified;
		}
		private bool TerminalWriteAllowed(string sGroupID)
		{

			return false;
		}


        public void TestingProduct()
        {
            Console.WriteLine("Inside IND130");
        }
        
        public bool IsTerminalReady
        {
            get { return m_bTerminalReady; }
            set { m_bTerminalReady = value; }
        }

        /// <summary>
        /// Ends any SendDataAndWaitForResponse wait as failed, releasing calls that are spinning on
        /// it. The TerminalConnected flag is unchanged.
        /// </summary>
        public bool DisconnectFromTerminal()
        {
            //Cause any waiting loops to exit.
            m_bWaitingForResponse = false;
		  	m_bErrorReading = true;
            return true;
        }

        // The IND130 has one scale, so the position is not used.
        public bool ResetScale(int nScalePos)
        {
            return ResetNode("Scale");
        }

        public bool ResetApplication()
        {
            return ResetNode("Application");
        }

        public bool ResetTerminal()
        {
            return ResetNode("Terminal");
        }

        public bool ResetCommunication()
        {
            return ResetNode("Communication");
        }

        public bool ResetMaintenance()
        {
            return ResetNode("Maintenance");
        }

        /// <summary>
        /// Sets the variables of the named group of the reset file to their defaults through
        /// ClearValues. A group missing from the file counts as success.
        /// </summary>
        private bool ResetNode(string sNode)
        {
            try
            {
                DataSet xmldataset = new DataSet();
                // The reset file is decrypted into the DataSet; the Group, VarGroup and Variable
                // tables are then linked through their Group_Id and VarGroup_Id columns.
                SecurityUtils.DecryptFile(xmldataset, m_sResetXMLFile);

                DataRow[] foundRows = xmldataset.Tables["Group"].Select("Name = '" + sNode + "'");
                if(foundRows.Length <= 0)
                    return true;

                StringCollection VariableCollect = new StringCollection();
                // Collects the Variable_Text of every variable in every VarGroup of the first
                // matching group. These texts must be definition labels for ClearValues to reset
                // anything.
                foreach(DataRow VarGroupRow in xmldataset.Tables["VarGroup"].Select("Group_Id = " + foundRows[0]["Group_Id"]))
                {
                    foreach(DataRow VariableRow in xmldataset.Tables["Variable"].Select("VarGroup_Id = " + VarGroupRow["VarGroup_Id"]))
                        VariableCollect.Add(VariableRow["Variable_Text"].ToString());
                }
                return ClearValues(VariableCollect);
            }
            catch(Exception Err)
            {
                Console.WriteLine("IND130 ResetNode " + Err.Message);
                return false;
            }
        }

        /// <summary>
        /// Dispatches by name, ignoring case; unknown names return true. "startsmartcalibration"
        /// needs exactly five strings and "startspanadjust" one, and a null collection there
        /// throws. The reset entries other than "resetall" return true whatever the reset reports.
        /// </summary>
        public bool InvokeFunction(string sFunc, StringCollection sCol)
        {
            switch(sFunc.ToLower())
            {
                case "startsmartcalibration":
                    if(sCol.Count != 5)
                        return false;
                    StartSmartCalibration(sCol[0], sCol[1], sCol[2], sCol[3], sCol[4]);
                    break;
                case "clearvalues":
                    if(sCol == null)
                        return true;
                    return ClearValues(sCol);
                case "startcapturezero":
                    if(TerminalConnected == false)
                    {
                        OnProductTalk(1, "1722");//1722-Terminal Communications Error
                        return false;
                    } 
                    StartCalibration("CaptureZero", "0");
                    break;
                case "startspanadjust":
                    if(sCol.Count != 1)
                        return false;
                    if(TerminalConnected == false)
                    {
                        OnProductTalk(1, "1722");
                        return false;
                    }
                    StartCalibration("SpanAdjust", sCol[0]);
                    break;
                case "startreadwgtandcount":
                    // Polling starts by entering service mode and sending one read. A failure
                    // returns true with polling left off. Afterwards every repeat tick resends
                    // m_sCmdSent, the RA or RL just sent.
                    if(m_bReadWeightAndCount == true)
                        return true;
                    StartServiceMode();
                    Sleep(100);
                    if(m_bServiceModeStarted == false ||
                        ReadWgtAndCount() == false)
                    {
                
                        return true;
                    }
                    m_bReadWeightAndCount = true;
                    StartRepeatTimer(500);
                    Console.WriteLine("ReadWeight&Count = {0}", m_bReadWeightAndCount);
                    break;
                case "stopreadwgtandcount":
                    if(m_bReadWeightAndCount == false)
                        return true;
                    // The flag is cleared before "TX", so a tick that arrives meanwhile does not
                    // resend. The timer is re-armed only so that its tick clears the repeat flag.
                    m_bReadWeightAndCount = false;
                    StopServiceMode();
                    StartRepeatTimer(500);
                    Console.WriteLine("ReadWeight&Count = {0}", m_bReadWeightAndCount);
                    break;
                case "resetall":
                    return ResetAll();
                case "resetapplication":
                    ResetApplication();
                    break;
                case "resetterminal":
                    ResetTerminal();
                    break;
                case "resetcommunication":
                    ResetCommunication();
                    break;
                case "resetmaintenance":
                    ResetMaintenance();
                    break;
                case "resetscale":
                    ResetScale(0);
                    break;
                default:
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// Enters service mode and sends "CE", then runs the zero or span step and finally rereads
        /// the whole image. That read enters and leaves service mode itself, so the session ends
        /// with "TX". It returns true once "CE" succeeded, whatever the step reports; btnOK is
        /// re-enabled only when the step fails.
        /// </summary>
        public bool StartCalibration(string sMode, string sWeight)
        {
            StartServiceMode();
            if(m_bServiceModeStarted == false)
                return false;
            Sleep(100);

            SetControlEnable("btnOK", false);

            if(SendDataAndWaitForResponse("CE") == false)
            {
                StopServiceMode();
                return false;
            }
            Sleep(100);

            if(sMode == "CaptureZero")
            {
                if(StartRecordZero("000000") == false)
                    SetControlEnable("btnOK", true);
            }
            else if(sMode == "SpanAdjust")
            {   
                if(StartSpanAdjust(sWeight, true) == false)
                    SetControlEnable("btnOK", true);
            }
            
			GetDataFromTerminal();
            return true;
        }

        /// <summary>
        /// Sends "CZ", then polls "RS" about every 100 ms, reading characters 4 and 5 of the reply
        /// as a number. 1 keeps polling; any other value ends the loop, and only 2 continues to the
        /// span step with a zero weight. Replies shorter than 6 characters are polled again. The
        /// loop ends only on a status other than 1 or a failed exchange, which includes the
        /// 10-second timeout.
        /// </summary>
        private bool StartRecordZero(string sWeight)
        {

            SetControlValue("Status", "1715");
            SetControlEnable("btnOK", false);

            if(SendDataAndWaitForResponse("CZ") == false)
            {
                return false;
            }

            int iSec = 0;
            while(true)
            {
                RxData = "";
                Sleep(100);
                if(SendDataAndWaitForResponse("RS") == false)
                {
                    SetControlValue("Status", "1716");
                    SetControlEnable("btnOK", true);
                    return false;
                }
                if(RxData.Length >= 6)
                {
                    iSec = Convert.ToInt16(RxData.Substring(4, 2));
                    if(iSec == 1)
                        Sleep(100);//Wait and keep checking for stability
                    else
                        break;

                }
            }
            SetControlEnable("btnOK", true);
            
            if(iSec == 2)//Call Span Adjust
            {
                SetControlValue("Status", "1717");
                OnProductTalk(12, "1717");
                StartSpanAdjust(sWeight, false);
                return true;
            } 
            
            SetControlValue("Status", "1716");
            OnProductTalk(12, "1716");
            return false;
        }

        /// <summary>
        /// For a span, the weight text ("number unit") must not exceed GetMaxLoad, which is 0 when
        /// the scale variables are missing. It becomes six digits without a point. Example with
        /// XEXP1 "001" (factor 0.01, two decimals): "50" is formatted "50.00", then "5000", then
        /// "005000", and sent as "CF,005000". With factor 10 the weight is divided first, so 500
        /// gives "000050". Polling "RS" then waits for status 9 (success) or 7.
        /// </summary>
        private bool StartSpanAdjust(string sWeight, bool bIsSpan)
        {
            string sWgt = "";

            if(TerminalConnected == false)
                return false;

            if(bIsSpan == true)
            {
                double dWgt = 0;
                double dSpanWgt = 0;
                string sUnit;

                if(GetWeightAndUnit(sWeight, out dWgt, out sUnit) == false)
                {
                    OnProductTalk(1, "1732");
                    return false;
                }
                dSpanWgt = dWgt;
                if(dSpanWgt != 0)
                {
                    double fDivision = 0;
                    double fResolution = 0;
                    double dMax = GetMaxLoad(out fDivision, out fResolution);

                    if(dSpanWgt > dMax)
                    {
                        OnProductTalk(1, "1718");
                        return false;
                    }
                    byte nRes = 0;
                    double dFactor;
                    dFactor = GetResolutionFactor(out nRes);
                    // Only the factor 10 is larger than 1; smaller factors leave the weight as
                    // entered and affect only the decimals.
                    if(dFactor > 1)  
                    {
                        dSpanWgt = dSpanWgt / dFactor;
                    }

                    string st = String.Format("F{0}", nRes);
                    sWgt = dSpanWgt.ToString(st);

                    int nIndx = sWgt.IndexOf(".");
                    if(nIndx >= 0)
                    {
                        sWgt = sWgt.Remove(nIndx, 1);
                        if(sWgt.Length < 6)
                        {
                            sWgt = sWgt.PadLeft(6, '0');
                        }
                    }
                    else
                    {
                        if(sWgt.Length < 6)
                        {
                            sWgt = sWgt.PadLeft(6, '0');
                        }
                    }
                    if(sWgt.Length > 6)
                    {
                        sWgt = sWgt.Remove(6,sWgt.Length-6);
                    }
                }
            }
            // The zero step (bIsSpan false) and a zero span weight both send "000000".
            if(sWgt == "")
                sWgt = "000000";

            if(bIsSpan == true)
                SetControlValue("Status", "1960");
            else
                SetControlValue("Status", "1715");

            SetControlEnable("btnOK", false);
            SetControlVisible("btnOK", false);

            if(SendDataAndWaitForResponse("CF," + sWgt) != true)
            {
                return false;
            }

            int iSec = 0;
            while(true)
            {
                RxData = "";
                Sleep(100);
                if(SendDataAndWaitForResponse("RS") == false)
                {
                    SetControlEnable("btnOK", false);
                    SetControlVisible("btnOK", false);
                    if(bIsSpan == true)
                        SetControlValue("Status", "1720");
                    else
                        SetControlValue("Status", "1716");
                    return false;
                }
                if(RxData.Length >= 6)
                {
                    // Statuses other than 9 and 7 keep the loop going, with no limit on retries.
                    iSec = Convert.ToInt16(RxData.Substring(4, 2));
                    if(iSec == 9 || iSec == 7)
                        break;
                    Sleep(100);
                }
            }
            SetControlEnable("btnOK", false);
            SetControlVisible("btnOK", false);

            if(iSec == 9)
            {   
                if(bIsSpan == true)
                {
                    SetControlValue("Status", "1721");
                    OnProductTalk(12, "1721");
                }
                else
                {
                    SetControlValue("Status", "1717");
                    OnProductTalk(12, "1717");
                }
                return true;
            } 
                
            if(bIsSpan == true)
            {
                SetControlValue("Status", "1720");
                OnProductTalk(12, "1720");
            }
            else
            {
                SetControlValue("Status", "1716");
                OnProductTalk(12, "1716");
            }

            return false;
        }

        private void SetControlValue(string sControl, string sValue)
        {
            string sCtrl;
            // Control strings have the form "kind,control,value" and go out with id 13. In
            // SetControlEnable and SetControlVisible the value is bool.ToString(), which is "True"
            // or "False".
            sCtrl = "VALUE," + sControl + "," + sValue;
            OnProductTalk(13, sCtrl);

        }

        private void SetControlEnable(string sControl, bool bEnable)
        {
            string sCtrl;
            sCtrl = "ENABLE," + sControl + "," + bEnable.ToString();
            OnProductTalk(13, sCtrl);
        }

        private void SetControlVisible(string sControl, bool bVisible)
        {
            string sCtrl;
            sCtrl = "VISIBLE," + sControl + "," + bVisible.ToString();
            OnProductTalk(13, sCtrl);
        }
        
        /// <summary>
        /// Computes the fine span and fine zero from entered capacities. Fine span is (divisions /
        /// 100000) / (build / cell) * (XMVV / rated output), scaled by 2^23. Fine zero is preload /
        /// cell, scaled by 10^6. Both are shown on the form. When connected they are written to the
        /// terminal with one "EW00" command and the image is reread; otherwise they are written
        /// into the image at XFINE01 and XFSPAN1 and marked current. Parse errors report message id
        /// 1587 or are logged.
        /// </summary>
        private void StartSmartCalibration(string sWgtCellCapacity, string sWgtBuildCapacity, string
            sXMVVValue, string sRatedCellOutput, string sWgtEstPreload)
        {

            double dWgtCellCapacityLbs = 0;
            double dWgtBuildCapacityLbs = 0;
            double dWgtEstPreloadLbs = 0;

            double dXMVV = 0;
            double dRCO = 0;
            sWgtCellCapacity = sWgtCellCapacity.Trim();
            sWgtBuildCapacity = sWgtBuildCapacity.Trim();
            sXMVVValue = sXMVVValue.Trim();
            sRatedCellOutput = sRatedCellOutput.Trim();
            sWgtEstPreload = sWgtEstPreload.Trim();

            if(sWgtCellCapacity.Length < 0 || sWgtBuildCapacity.Length < 0 || sXMVVValue.Length < 0 ||
                sRatedCellOutput.Length < 0 || sWgtEstPreload.Length < 0)
            {
                OnProductTalk(2, "1587");
            }

            try
            {
                string sUnit;
                double fDivisions = 0;
                double fScaleCapacity = 0;
                GetMaxLoad(out fDivisions, out fScaleCapacity);
                bool res = false;
                res = GetWeightAndUnit(sWgtCellCapacity, out dWgtCellCapacityLbs, out sUnit);
                if(res == false)
                {
                    OnProductTalk(2, "1587");
                    return;
                }
                res = GetWeightAndUnit(sWgtBuildCapacity, out dWgtBuildCapacityLbs, out sUnit);
                if(res == false)
                {
                    OnProductTalk(2, "1587");
                    return;
                }
                res = GetWeightAndUnit(sWgtEstPreload, out dWgtEstPreloadLbs, out sUnit);
                if(res == false)
                {
                    OnProductTalk(2, "1587");
                    return;
                }

                dXMVV = Convert.ToDouble(sXMVVValue);
                dRCO = Convert.ToDouble(sRatedCellOutput);

                // Preload plus build capacity may not exceed the cell capacity.
                if((dWgtEstPreloadLbs + dWgtBuildCapacityLbs) > dWgtCellCapacityLbs)
                {
                    OnProductTalk(1, "1776");
                    return;
                }

                double dMaxLoadLbs = (fDivisions / 100000);
                //CellConfidence = MLC/LSC
                double dCellConfidence = dWgtBuildCapacityLbs / dWgtCellCapacityLbs;
                
                double dSpanAdjustScale = dMaxLoadLbs / dCellConfidence;
                double dTemp1 = dXMVV / dRCO;
                double dFineSpan = dSpanAdjustScale * dTemp1;
                
                // Example: 1000 divisions give 0.01; build 500 over cell 1000 gives 0.5; 0.01 /
                // 0.5 = 0.02; XMVV 2 over output 2 gives 1; so the fine span is 0.02 and 0.02 *
                // 8388608 = 167772.16, rounded to 167772.
                int lFineSpan = Convert.ToInt32(dFineSpan * Math.Pow(2, 23));
                string sFine = dFineSpan.ToString("F7");
                
                //dFineZero = DEL_P/WGTCELLCAPACITYLBS * 10^6
                double dFineZero = dWgtEstPreloadLbs / dWgtCellCapacityLbs;
                // Example: preload 100 over cell 1000 gives 0.1, times 10^6 = 100000.
                int lFineZero = Convert.ToInt32(dFineZero * 1000000);
                string sFineZero = lFineZero.ToString();

                string sUnitLocalSetting = "VALUE,FineSpan," + sFine;
                OnProductTalk(13, sUnitLocalSetting);
                sUnitLocalSetting = "VALUE,FineZero," + sFineZero;
                OnProductTalk(13, sUnitLocalSetting);

                // Six hex digits with the byte order reversed to little-endian: 167772 = 0x028F5C
                // becomes "5C8F02", and 100000 = 0x0186A0 becomes "A08601".
                string strFineSpan = Convert.ToString(lFineSpan, 16).ToUpper();
                strFineSpan = strFineSpan.PadLeft(6, '0');                
                string half1Zero = strFineSpan.Substring(0,2);
                string half2Zero = strFineSpan.Substring(2,2);
                string half3Zero = strFineSpan.Substring(4,2);
                strFineSpan = half3Zero + half2Zero + half1Zero;

                string strFineZero = Convert.ToString(lFineZero, 16).ToUpper();
                strFineZero = strFineZero.PadLeft(6, '0');
                half1Zero = strFineZero.Substring(0,2);
                half2Zero = strFineZero.Substring(2,2);
                half3Zero = strFineZero.Substring(4,2);
                strFineZero = half3Zero + half2Zero + half1Zero;
                
                sUnitLocalSetting = "VALUE,Status,1586";
                OnProductTalk(13, sUnitLocalSetting);

                sUnitLocalSetting = "VISIBLE,btnOK,false";
                OnProductTalk(13, sUnitLocalSetting);
                
                if(TerminalConnected == true)
                {
                    StartServiceMode();
                    if(m_bServiceModeStarted == false)
                        return;
                    Sleep(100);

                    // Six bytes from address 00, fine zero first: with the examples above,
                    // "EW00,A086015C8F02".
                    string sCmdToSend = "EW00," + strFineZero + strFineSpan;

                    if(SendDataAndWaitForResponse(sCmdToSend) == false)
                    {
                        return;
                    }
                    GetDataFromTerminal();
                }
                else
                {
                    int nOffset, nLen;
                    string sTermType;
           
            
                    // A name missing from the definition gives length 0, so nothing is written for
                    // it.
                    GetControlDetails("XFINE01", out nOffset, out nLen, out sTermType);
                    int nSz = nLen / 8;
                    if(nLen % 8 > 0)
                        nSz++;
                    if(nSz > 4) nSz = 4;

                    BitArray baByte = new BitArray(32);
                    IntToBitArray (lFineZero, out baByte);
                    for(int i=0; i < nLen; i++)
                       m_bitaData[nOffset + i] = baByte[i];

                    GetControlDetails("XFSPAN1", out nOffset, out nLen, out sTermType);
                    nSz = nLen / 8;
                    if(nLen % 8 > 0)
                        nSz++;
                    if(nSz > 4) nSz = 4;

                    baByte = new BitArray(32);
                    IntToBitArray(lFineSpan, out baByte);
                    for(int i=0; i < nLen; i++)
                       m_bitaData[nOffset + i] = baByte[i];
                    
                    Array dArray;
                    dArray = Array.CreateInstance(typeof(byte), m_bitaData.Length / 8);
                    m_bitaData.CopyTo(dArray, 0);

                    for(int i = 0; i < dArray.Length; i++)
                    {
                        m_baData[i] = (byte)dArray.GetValue(i);
                    }
                    m_bitaDataOriginal = new BitArray(m_baData);
                }
            }
            catch(Exception Err)
            {
                Console.WriteLine("IND130 StartSmartCalibration " + Err.Message);
            }
        }

        /// <summary>
        /// Looks up the first row with the given label and returns its bit offset, bit length and
        /// upper-cased terminal type. It returns false with zeros and "" when there is none.
        /// </summary>
        private bool GetControlDetails(string sControl, out int iOffset, out int iLength, out string sTerminalType)
        {
            iOffset = 0; iLength = 0; sTerminalType = "";
            for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
            {
                string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
                if(sControl == sName)
                {
                    iOffset = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Start"].ToString(), 16);
                    iLength = Convert.ToInt32(m_dtVariables.Rows[iIndex]["Size"].ToString(), 16);
                    sTerminalType = m_dtVarTypes.Rows[iIndex]["Terminal"].ToString().ToUpper();
                return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The number is the text before the first space, and the unit is everything after that
        /// space. "12.5 kg" gives 12.5 and "kg"; "12.5" gives 12.5 and "". Empty text, a leading
        /// space or a non-numeric part gives false with 0 and "".
        /// </summary>
        private bool GetWeightAndUnit(string swgt, out double fwgt, out string sunit)
        {
            fwgt = 0; sunit = "";
            if(swgt.Length == 0)
                return false;
            
            byte[] nWgt = new byte[swgt.Length];
            nWgt = InSiteEncoding.GetBytes(swgt);
            int iRun = 0;
            string sTempWgt = "";
            
            for(iRun = 0; iRun < swgt.Length; iRun++)
            {
                 if(nWgt[iRun] == 0x20)
                 {
                     break;
                 }
                 sTempWgt = sTempWgt + (Char) nWgt[iRun];
            }
            if(sTempWgt.Length <= 0)
                return false;

            try
            {
                fwgt = Convert.ToDouble(sTempWgt);
                sunit = (iRun < swgt.Length) ? swgt.Substring(iRun + 1) : "";
            }
            catch(Exception)
            {
                fwgt = 0;
                sunit = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The last character becomes bit 0; only '1' sets a bit, any other character clears it.
        /// Example "011" sets bits 0 and 1 and clears bit 2. An empty string gives a single cleared
        /// bit.
        /// </summary>
        private static void StringToBits(string sBinaryString, out BitArray baData)
        {
            if(sBinaryString.Length == 0)
            {
                baData = new BitArray(1);
                baData[0] = false;
                return;
            }
            baData = new BitArray(sBinaryString.Length);
            baData.SetAll(false);

            int iIndex = 0;
            for(int i = sBinaryString.Length -1; i >= 0; i--)
            {
                if(sBinaryString[i] == '1')
                    baData[iIndex] = true;
                else
                    baData[iIndex] = false;
				iIndex++;
            }
        }


        private void LoadDefaultValues()
        {
            // Starts from an all-zero image, so bits not covered by any variable are 0, and
            // overlapping fields take the later row's default.
            m_bitaData = new BitArray(m_iDataLength);

            int iStart, iSize;
            string sVal;
            BitArray baData;
            for(int i=0; i < m_dtVariables.Rows.Count; i++)
            {
                sVal = m_dtVariables.Rows[i]["Default"].ToString();
                string sName = m_dtVariables.Rows[i]["Label"].ToString();
                iStart = Convert.ToInt32(m_dtVariables.Rows[i]["Start"].ToString(), 16);
                iSize = Convert.ToInt32(m_dtVariables.Rows[i]["Size"].ToString(), 16);
                baData = new BitArray(iSize);
                // The copy runs over Size bits, so every default needs at least Size digits; a
                // shorter default throws here.
                StringToBits(sVal, out baData);
                for(int j=0; j < iSize; j++)
                    m_bitaData[iStart + j] = baData[j];
            }

			// m_baData is reallocated and filled from the image, so the defaults count as the
			// current state.
			m_baData = new byte[m_iDataLength/8];
            Array dArray;
            dArray = Array.CreateInstance(typeof(byte), m_bitaData.Length / 8);
            m_bitaData.CopyTo(dArray, 0);

            for(int i = 0; i < dArray.Length; i++)
            {
                m_baData[i] = (byte)dArray.GetValue(i);
            }
            m_bitaDataOriginal = new BitArray(m_baData);
            m_sPrimaryUnit = GetPrimaryUnit();
        }

        /// <summary>
        /// Maps the raw XEXP1 bits to a scale factor and the number of decimals: "000" gives 0.001
        /// and 3, "001" gives 0.01 and 2, "010" gives 0.1 and 1, "011" gives 1 and 0, and "100"
        /// gives 10 and 0. Any other value, or no XEXP1, gives 1 and 0.
        /// </summary>
        private double GetResolutionFactor(out byte bRes)
        {
            for(int iIndex=0; iIndex < m_dtVariables.Rows.Count; iIndex++)
            {
                string sName = m_dtVariables.Rows[iIndex]["Label"].ToString();
                if(sName == "XEXP1")//PhysicalUnit Variable
                {
                    string sVals = m_dtVariables.Rows[iIndex]["Values"].ToString();
                    string sVal1 = GetCurrentValue(sName, true);

                    switch(sVal1)
                    {
                        case "000":
                            bRes = 3;
                            return 0.001;
                        case "001":
                            bRes = 2;
                            return 0.01;
                        case "010":
                            bRes = 1;
                            return 0.1;
                        case "011":
                            bRes = 0;
                            return 1;
                        case "100":
                            bRes = 0;
                            return 10;
                    }
                }
            }
            bRes = 0;
            return 1;
        }

        /***************************RX-HANDLER***********************/
        public bool ProcessDataFromTerminal(byte[] byData, int iLen)
        {
            // Scans the incoming bytes one at a time. ACK and NACK are passed on at once as
            // two-byte messages and discard any partial text. Zero bytes are skipped. Other bytes
            // collect in m_byRxData until m_byLastChar (a framed message) or CR. Once the buffer
            // is full, the rest of each chunk is dropped until an ACK or NACK resets the count.
            // The method always returns true.
            int iRealLen = iLen;
			m_nDebug = iLen;
            {
                for(int iRun = 0; iRun < iRealLen; iRun++)
                {
                    if(byData[iRun] == 0x06 || byData[iRun] == 0x15)//ACK NACK
                    {
                        byte[] byTemp = new byte[2];
                        byTemp[0] = byData[iRun];
                        byTemp[1] = 0;
                        ProcessDataFromInternal(byTemp, byTemp.Length);
                        m_iRxDataLen = 0;
                    }
                    else
                    {
                        if(m_iRxDataLen >= BUFFLEN)//Added To Avoid Junk Assignment
							break;

                        byte bData;
                        bData = byData[iRun];
                        if(bData != 0)
                        {
                            m_byRxData[m_iRxDataLen++] = bData;
                            // The collected bytes, terminator included, lose their framing
                            // characters; an empty result is not passed on.
                            if(bData == m_byLastChar)
                            {
                                byte[] byTemp = CheckForStringFraming(m_byRxData, m_iRxDataLen);
                                if(byTemp.Length > 0)
                                {
                                    ProcessDataFromInternal(byTemp, byTemp.Length);
                                }
                                m_iRxDataLen = 0;
                            }
                            else if(bData == (byte)enumASCII.CR)
                            {
                                int iTemp = m_iRxDataLen - 1;
                                m_byRxData[iTemp] = 0;

                                // A CR-ended line passes on only its last 15 characters, plus a
                                // trailing zero byte, as a 16-byte message; for example 20
                                // characters before CR keep characters 6 to 20. Lines shorter than
                                // 15 characters are dropped.
                                if(iTemp >= 15)
                                {
                                    byte[] byTemp = new byte[16];
                                    for(int i=0; i < 15; i++)
                                    {
                                        byTemp[15 - (i+1)] = m_byRxData[iTemp - (i+1)];
                                    }
                                    byTemp[15] = 0;
                                    ProcessDataFromInternal(byTemp, byTemp.Length);
                                }
                                m_iRxDataLen = 0;
                            }
                        }
                    }
                }//End-For
            }

            return true;
        }//End-Function

        /// <summary>
        /// Copies every byte except STX, ETX, CR and LF, wherever they appear. For example STX
        /// "0012" ETX gives "0012". The bOp bookkeeping does not affect the result.
        /// </summary>
        private byte[] CheckForStringFraming(byte[] byData, int m_iRxDataLen)
        {
            byte bOp = m_byStringFrame;
            int i;
            int j;
            
            byte[] byTemp;
            byTemp = new byte[m_iRxDataLen + 1];
            for(i = 0, j = 0; i < m_iRxDataLen; i++)
            {
                byte b = byData[i];
                if(b == (byte)enumASCII.STX)
                {
                    if((bOp & (byte)enumStringFrame.SF_STX) == (byte)enumStringFrame.SF_STX)
                    {
                        bOp &= (byte)(0xFF ^ (byte)enumStringFrame.SF_STX);
                    }
                    continue;
                }
                if(b == (byte)enumASCII.ETX)
                {
                    if((bOp & (byte)enumStringFrame.SF_ETX) == (byte)enumStringFrame.SF_ETX)
                    {
                        bOp &= (byte)(0xFF ^ (byte)enumStringFrame.SF_ETX);
                    }
                    continue;
                }
                if(b == (byte)enumASCII.CR)
                {
                    if((bOp & (byte)enumStringFrame.SF_CR) == (byte)enumStringFrame.SF_CR)
                    {
                        bOp &= (byte)(0xFF ^ (byte)enumStringFrame.SF_CR);
                    }
                    continue;
                }
                if(b == (byte)enumASCII.LF)
                {
                    if((bOp & (byte)enumStringFrame.SF_LF) == (byte)enumStringFrame.SF_LF)
                    {
                        bOp &= (byte)(0xFF ^ (byte)enumStringFrame.SF_LF);
                    }
                    continue;
                }
                byTemp[j++] = b;
            }//End-For

            byte[] byTemp2 = new byte[j];
            for(i = 0; i < j; i++)
            {
                byTemp2[i] = byTemp[i];
            }
            return byTemp2;
        }
        /// <summary>
        /// Wraps data in the characters chosen by m_byStringFrame, in the order STX, data, ETX, CR,
        /// LF, then the BCC byte. With the default STX|ETX, "RS" becomes STX R S ETX. The 10 spare
        /// bytes cover the at most five framing bytes.
        /// </summary>
        private void FrameString(out byte[] lbyData, byte[] byData)
        {
            int iLength = byData.Length;
            int iIndx = 0, iIndex = 0;
            byte bChecksum = 0;
            byte[] byActData;

            byActData = new byte[byData.Length + 10];

            if((m_byStringFrame & (byte)enumStringFrame.SF_STX) == (byte)enumStringFrame.SF_STX)
            {
                byActData[iIndx++] = (byte)enumASCII.STX;
            }
            for(iIndex = 0; iIndex < iLength; iIndex++)
            {
                byActData[iIndx++] = byData[iIndex];
            }
            if((m_byStringFrame & (byte)enumStringFrame.SF_ETX) == (byte)enumStringFrame.SF_ETX)
            {
                byActData[iIndx++] = (byte)enumASCII.ETX;
            }
            if((m_byStringFrame & (byte)enumStringFrame.SF_CR) == (byte)enumStringFrame.SF_CR)
            {
                byActData[iIndx++] = (byte)enumASCII.CR;
            }
            if((m_byStringFrame & (byte)enumStringFrame.SF_LF) == (byte)enumStringFrame.SF_LF)
            {
                byActData[iIndx++] = (byte)enumASCII.LF;
            }
            if((m_byStringFrame & (byte)enumStringFrame.SF_BCC) == (byte)enumStringFrame.SF_BCC)
            {
                byActData[iIndx++] = bChecksum;
            }

            lbyData = new byte[iIndx];
            for(iIndex = 0; iIndex < iIndx; iIndex++)
            {
                lbyData[iIndex] = byActData[iIndex];
            }
        }

        /// <summary>
        /// With no command pending, the whole message is shown as ScaleWeight. Otherwise the first
        /// two characters of m_sCmdSent select the handler. "TE", "TX", "CE", "CZ" and "CF" finish
        /// on ACK. The reads finish on the first non-ACK message and ignore ACKs. "EW" and "LE"
        /// need two ACKs. A NACK always sets the error and ends the wait. An unknown command
        /// returns false and leaves the wait to the Tx timer.
        /// </summary>
        public bool ProcessDataFromInternal(byte[] baResponse, int iCount)
        {
            if(m_bWaitingForResponse == false)
            {
                string sDisplay = InSiteEncoding.GetString(baResponse);
                SetControlValue("ScaleWeight", sDisplay);
            }
            else//Received Acknowledgement For Commands Initiated
            {
                Console.WriteLine("IND130 Rx:{0}", InSiteEncoding.GetString(baResponse));
			    Console.WriteLine(iCount.ToString());
                switch(m_sCmdSent.Substring(0, 2))
                {
					case "TE":			//TE-Entered Service Mode
						if(baResponse[0] == (byte)enumASCII.ACK)
						{
		            		OnProductTalk(12, "1588");
							m_bWaitingForResponse = false; 
						}
						else if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bWaitingForResponse = false;
							m_bErrorReading = true;
		            		OnProductTalk(12, "1589");
		            		OnProductTalk(1, "1589");
						}
						break;
					
					case "ER": 			//ER-Non-volatile Read
						if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bWaitingForResponse = false;
							m_bErrorReading = true;
		            		OnProductTalk(12, "1590");
		            		OnProductTalk(1, "1590");
						}
						else if(baResponse[0] != (byte)enumASCII.ACK)
						{
							// An "ER" block replaces RxData; GetDataFromTerminal collects the
							// blocks itself.
							RxData = InSiteEncoding.GetString(baResponse, 0, iCount);
							m_bWaitingForResponse = false; 
		            		OnProductTalk(12, "1591");
						}
						break;

					case "EW": 			//EW-Non-volatile Write
						if(baResponse[0] == (byte)enumASCII.ACK)
						{
							// RxCount is reset by each send, so the second ACK for this write ends
							// the wait.
							RxCount++;
							if(RxCount >= 2)
							{
		            			OnProductTalk(12, "1592");
								m_bWaitingForResponse = false;
							}
						}
						else if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bWaitingForResponse = false;
							m_bErrorReading = true;
		            		OnProductTalk(12, "1593");
		            		OnProductTalk(1, "1593");
						}
						break;

					case "TX":			//TX-Exit Service Mode
						if(baResponse[0] == (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false;
						}
						else if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bWaitingForResponse = false;
							m_bErrorReading = true;
		            		OnProductTalk(12, "1594");
		            		OnProductTalk(1, "1594");
						}
						break;

					case "CE":		//CE Capture Zero Entered
						if(baResponse[0] == (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1595");
						}
						else if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bWaitingForResponse = false;
							m_bErrorReading = true;
		            		OnProductTalk(12, "1596");
		            		OnProductTalk(1, "1596");
						}
						break;

					case "CZ":		//CZ Capture Zero Started
						if(baResponse[0] == (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1597");
						}
						else if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false; 
		            		OnProductTalk(12, "1598");
						}
						break;

					case "CF":		//CF Capture Span Started
						if(baResponse[0] == (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1599");
						}
						else if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false; 
		            		OnProductTalk(12, "1700");
						}
						break;

					case "LE":		//LE Load Factory Default
						if(baResponse[0] == (byte)enumASCII.ACK)
						{
							RxCount++;
							if(RxCount == 1)
							{
		            			OnProductTalk(12, "1701");
							}
							else if(RxCount >= 2)
							{
								m_bWaitingForResponse = false;
		            			OnProductTalk(12, "1702");
							}
						}
						else if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false; 
		            		OnProductTalk(12, "1703");
		            		OnProductTalk(1, "1703");
						}
						break;

					case "RA":		//RA Read Weight & Status
						if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1704");
						}
						else if(baResponse[0] != (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false; 
							// A reply shorter than 6 bytes ends the wait without storing any text.
							if(baResponse.Length < 6)
							{
		            			OnProductTalk(12, "1705");
								break;
							}
							RxData = InSiteEncoding.GetString(baResponse, 0, iCount);
							if(m_bReadWeightAndCount == true)
							{
								SetControlValue("ExpandedWeight", RxData);
								RxData = "";
							}
						}
						break;

					case "RI":		//RI Read Service Switch
						if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1706");
						}
						else if(baResponse[0] != (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false; 
							RxData += InSiteEncoding.GetString(baResponse, 0, iCount);
						}
						break;

					case "RL":		//RL Read Continuous Weight & Count
						if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1707");
						}
						else if(baResponse[0] != (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false; 
							if(baResponse.Length < 12)
							{
		            			OnProductTalk(12, "1708");
								break;
							}
							RxData += InSiteEncoding.GetString(baResponse,0,iCount);
							if(m_bReadWeightAndCount == true)
							{
								// Characters 6 to 11 are a 24-bit hex count; bit 23 makes it
								// negative. Example: "FFFFFE" = 16777214, minus 16777216, gives
								// -2.
								int temp = Convert.ToInt32(RxData.Substring(6, 6), 16);
								if((temp & 0x00800000) == 0x00800000) 
									temp += -16777216;
								string strRet = String.Format("{0}", temp);
								SetControlValue("LoadCellWeight", strRet);
							}
							RxData = "";
						}
						break;

					case "RO":
						if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1709");
						}
						else if(baResponse[0] != (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false; 
							RxData += InSiteEncoding.GetString(baResponse,0,iCount);
						}
						break;

					case "RS":		//RS Read Device/System Status
						if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1710");
						}
						else if(baResponse[0] != (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false; 
							RxData += InSiteEncoding.GetString(baResponse,0,iCount);
						}
						break;

					case "SN":		//SN Read Serial Numbers
						if(baResponse[0] == (byte)enumASCII.NACK)
						{
							m_bErrorReading = true;
							m_bWaitingForResponse = false;
		            		OnProductTalk(12, "1711");
						}
						else if(baResponse[0] != (byte)enumASCII.ACK)
						{
							m_bWaitingForResponse = false; 
							RxData += InSiteEncoding.GetString(baResponse,0,iCount);
						}
						break;

					default:
						return false;
				}
			}
			return true;
		}
		
        /// <summary>
        /// Sends "TE" on every call, even when already in service mode, and sets the flag only when
        /// it succeeds. It does nothing while disconnected.
        /// </summary>
        public void StartServiceMode()
        {
            if(TerminalConnected == false)
                return;

            if(SendDataAndWaitForResponse("TE") == false)
                return;
         
            m_bServiceModeStarted = true;
        }
        /// <summary>
        /// When "TX" fails the flag stays set, so the next StartServiceMode sends "TE" again.
        /// </summary>
        public void StopServiceMode()
        {
            if(m_bServiceModeStarted == false || TerminalConnected == false)
                return;
            
            if(SendDataAndWaitForResponse("TX") == false)
                return;
            
            m_bServiceModeStarted = false;
        }

        /// <summary>
        /// Sets the wait state before raising the send, so a reply that arrives during the raise is
        /// matched to this command. The loop pumps Windows messages, so UI events and other calls
        /// into this class can run during the wait; SetVariable and SendDataToDevice check
        /// m_bWaitingForResponse to avoid starting a second exchange. The loop ends when
        /// ProcessDataFromInternal or the 10-second Tx timer clears the flag, and the result is
        /// true unless a NACK or the timeout marked an error.
        /// </summary>
        private bool SendDataAndWaitForResponse(string str)
        {
            m_bWaitingForResponse = true;
            m_bErrorReading = false;
            RxCount = 0;
            m_sCmdSent = str;
            StartTxTimer(10000);
            OnProductTalk(21, m_sCmdSent);
            while(m_bWaitingForResponse == true)
            {
                Application.DoEvents();
            }
            StopTxTimer();
            return (!m_bErrorReading);
        }

        /// <summary>
        /// This runs on a thread-pool thread. If an exchange is still pending, the tick clears
        /// m_bRepeatTimerEnabled and, while polling, re-arms the timer without sending.
        /// </summary>
        private void m_RepeatTimerOnTick(Object state)
        {
            //This Timer Is Used To Repeatedly Send Request To IND130 For Weight
            if(m_bWaitingForResponse == true){
                StopRepeatTimer();
                if(m_bReadWeightAndCount == true)
                    m_RepeatTimer.Change(500, 0);
                return;
            }
            // Clearing the flag here is what ends a Sleep wait. While polling, the last command in
            // m_sCmdSent is sent again and the timer re-armed, so a Sleep during polling also
            // causes a resend.
            StopRepeatTimer();
            if(m_bReadWeightAndCount == true)
            {
               SendDataAndWaitForResponse(m_sCmdSent);
               StartRepeatTimer(500);
            }
        }
		
		/// <summary>
		/// Timeout path: a pending exchange ends as failed, which SendDataAndWaitForResponse
		/// returns as false.
		/// </summary>
		private void TxTimerOnTick(Object state)
		{
			StopTxTimer();
			if(m_bWaitingForResponse == true)
			{
				m_bWaitingForResponse = false;
				m_bErrorReading = true;
			}
		}
        /// <summary>
        /// Raises a status message with id 12 only when the timer was not already running, then
        /// arms it one-shot.
        /// </summary>
        private void StartTxTimer(int time)
        {
			if(m_bTxTimerEnabled == false)
				OnProductTalk(12, "33");
			m_TxTimer.Change(time, 0);
			m_bTxTimerEnabled = true;
        }
        private void StopTxTimer()
        {
            // -1 is Timeout.Infinite, which disarms the timer without disposing it.
            m_TxTimer.Change(-1, -1);
			m_bTxTimerEnabled = false;
        }

        /// <summary>
        /// Reads the raw XCHECKSUM and XSTX values; each is reported as true only when the raw
        /// value is exactly "0".
        /// </summary>
        private void GetStringFraming(out bool bSTX, out bool bChecksum)
        {
            string temp1 = GetCurrentValue("XCHECKSUM", true);
            string temp2 = GetCurrentValue("XSTX", true);
            bChecksum = (temp1.ToUpper() == "0");
            bSTX = (temp2.ToUpper() == "0");
        }

        private void UpdateStringFraming()
        {
            bool bSTX;
			bool bChecksum;
            GetStringFraming(out bSTX, out bChecksum);
        }
        
        /// <summary>
        /// Reads the whole image in blocks of at most 64 bytes: a 128-byte image gives "ER00,40"
        /// and "ER40,40", and the last block asks for the remainder. The reply texts are
        /// concatenated and each pair of hex characters becomes one byte of m_baData; bytes beyond
        /// the received text keep their old values. The image and primary unit are then rebuilt and
        /// service mode is left. It returns false when no handler is attached, when disconnected,
        /// or when service mode, a read or the conversion fails.
        /// </summary>
        public bool GetDataFromTerminal()
        {
            int iOffset = 0;
            int iIndex = 0;
            byte[] byTemp;
            byTemp = new byte[3];

            if(OnProductTalk == null)
                return false;

            if(TerminalConnected == false)
            { 
                return false;
            }
            
            StartServiceMode();
            if(m_bServiceModeStarted == false)
                return false;
            Sleep(100);
            TestSwitchSettings();
            
            
            int iLength = m_iDataLength/8;
            string cpCmdToSend;
            string sData = "";

            string sLoop;
            for(iIndex = 0; iIndex < iLength; iIndex+=64)
            {
                sLoop = Convert.ToString(iIndex,16);
                sLoop = sLoop.PadLeft(2, '0') + ",";
                if(iLength - iIndex > 64)
                    sLoop += "40";
                else
                   sLoop +=  (iLength - iIndex).ToString("X02"); 

                cpCmdToSend = m_sCmdSent = "ER" + sLoop;
                RxData = "";
                Sleep(200);
                if(SendDataAndWaitForResponse(cpCmdToSend) == false)
                {
                    StopServiceMode();
                    return false;
                }
                sData += RxData;
            }

            byTemp[2] = 0;
            iIndex = 0;
            iOffset = 0;
            for(iLength = 0; iLength < sData.Length; iLength += 2)
            {
                try
                {
                    byTemp[0] = (byte)sData[iLength];
                    byTemp[1] = (byte)sData[iLength + 1];
                    // byTemp[2] stays 0, which ends the Ascii2Hex loop after two digits.
                    // Odd-length text or more bytes than the image holds throws and is reported as
                    // message id 1714.
                    m_baData[iOffset++] = Ascii2Hex(byTemp);
                }catch(Exception Err)
				{
					Console.WriteLine("IND130 GetDataFromTerminal " + Err.Message);
					OnProductTalk(1, "1714");
					StopServiceMode();
					return false;
				}
            }

            m_bitaData = new BitArray(m_baData);
            m_bitaDataOriginal = new BitArray(m_baData);
            m_sPrimaryUnit =  GetPrimaryUnit();
            StopServiceMode();

            UpdateStringFraming();
			return true;
		}

		/// <summary>
		/// Accumulates hex digits until a zero byte; the byte arithmetic wraps, so only the last
		/// two digits count. Example: "3C" gives 3 * 16 + 12 = 60.
		/// </summary>
		public static byte Ascii2Hex(byte[] cptr)
		{
			byte val = 0;

			for (int i = 0; (cptr[i]) != 0; i++)
			{
				val *= 16;
				val += Conv2Bin(cptr[i]);
			}
			return val;
		}

        /// <summary>
        /// A wait that keeps the UI responsive. It spins until a repeat tick or StopRepeatTimer
        /// clears the flag, so another call to StopRepeatTimer can end it early.
        /// </summary>
        private void Sleep(int time)
        {
            StartRepeatTimer(time);
            while(m_bRepeatTimerEnabled == true)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Sends "RI" and reads the reply as a number. A clear bit 0 reports message id 1724 and a
        /// set bit 1 reports 1723. Non-numeric text counts as 0 and so reports 1724, while a failed
        /// exchange reports nothing.
        /// </summary>
        private void TestSwitchSettings()
        {
            RxData = "";
            
            if(SendDataAndWaitForResponse("RI") == false) 
                return;

            if(RxData.Length > 0)
            {
                int nSwitch;
                try
                {
                    nSwitch = Convert.ToInt16(RxData);
                }catch(Exception)
				{
					nSwitch = 0;
				}
                if((nSwitch & 1) == 0)
                    OnProductTalk(1, "1724");
                if((nSwitch & 2) == 2)
                    OnProductTalk(1, "1723");
            }
        }

        private void StartRepeatTimer(int time)
        {
            m_RepeatTimer.Change(time, 0);
            m_bRepeatTimerEnabled = true;
        }

        private void StopRepeatTimer()
        {
            m_RepeatTimer.Change(-1, -1);
            m_bRepeatTimerEnabled = false;
        }

        /// <summary>
        /// '0' to '9' give 0 to 9; anything else is taken as an uppercase letter, c - 'A' + 10, so
        /// lowercase hex gives values above 15.
        /// </summary>
        public static byte Conv2Bin(byte hex)
        {
            if(hex >= 0x30 && hex <= 0x39)
                return (byte)(hex - 0x30);

            byte val = (byte)(hex - 0x41);
            val += 10;
            return val;
        }

        /// <summary>
        /// Needs an open service mode; sends "RA" when the view is "0" and "RL" otherwise.
        /// </summary>
        public bool ReadWgtAndCount()
        {
            if(TerminalConnected == false || m_bServiceModeStarted == false)
                return false;

            string sCmd;
            if(m_sWeightView == "0")
                sCmd = "RA";
            else
                sCmd = "RL";

            if(SendDataAndWaitForResponse(sCmd) == false)
                return false;
            return true;
        }

        /// <summary>
        /// When connected, sends "LE" (two ACKs) in service mode and rereads the image from the
        /// terminal. Offline, it reloads the definition defaults and pauses a second before
        /// reporting the status. It returns false only when service mode or "LE" fails.
        /// </summary>
        public bool ResetAllValues()
        {
            if(TerminalConnected == true)
            {
                StartServiceMode();
                if(m_bServiceModeStarted == false)
                    return false;
                Sleep(100);

                SetControlValue("Status", "1727");
                SetControlEnable("btnOK", false);

                if(SendDataAndWaitForResponse("LE") == false)
                {
                    StopServiceMode();
                    SetControlValue("Status", "1728");
                    SetControlVisible("btnOK", false);
                    return false;
                }
                SetControlValue("Status", "1729");
                SetControlVisible("btnOK", false);
                GetDataFromTerminal();
            }
            else
            {
                SetControlValue("Status", "1727");
                SetControlEnable("btnOK", false);
                LoadDefaultValues();
                Sleep(1000);
                SetControlValue("Status", "1729");
                SetControlVisible("btnOK", false);
            }
            return true;
        }

        private bool ResetAll()
        {
            bool bRet = true;
            try
            {
                // Success reports message id 1753 with id 2 and failure reports 1754 with id 1.
                // The method returns true in both cases.
                bRet = ResetAllValues();
            }
            catch(Exception Err)
            {
                Console.WriteLine("IND130 ResetAll " + Err.Message);
                bRet = false;
            }

            if(bRet)
                bRet = OnProductTalk(2, "1753");
            else
                bRet = OnProductTalk(1, "1754");
            return true;
        }

        /// <summary>
        /// Returns two uppercase ASCII hex digits and a trailing zero byte: 0x3C gives '3', 'C', 0.
        /// The zero lets the result go straight back through Ascii2Hex. Senders take only the first
        /// two bytes.
        /// </summary>
        public static byte[] Hex2Ascii(byte hexdata)
		{
		   byte temp;
		   byte[] res = new byte[3];
		   
		   temp = hexdata;
		   hexdata /= 16;
		   if (hexdata <= 9)
		   {
			   res[0] = (byte)(hexdata + 0x30);
		   }
		   else
		   {
			   res[0] = (byte)((byte)0x41 + (byte)(hexdata - 0xa));
		   }

		   temp &= 0x0f;
		   if (temp <= 9)
		   {
			   res[1] = (byte)((byte) temp + 0x30);
		   }
		   else
		   { 
			   res[1] = (byte)((byte)0x41+ (byte)(temp - 0xa));
		   }

		   return res;
		}

        /// <summary>
        /// Forces XAZMOFF "000" and XTINTLK "0" first. Because the terminal is connected, those
        /// SetVariable calls may already send their bytes. Then each Dump row, whose Start and Size
        /// are hex byte offsets into m_baData, goes out as one command: Start "10" with Size "4"
        /// gives "EW10," plus eight hex digits. A failed block ends the loop, but service mode is
        /// still left and the method returns true.
        /// </summary>
        public bool WriteDataToTerminal()
        {
            if(OnProductTalk == null || TerminalConnected == false)
                return false;

			SetVariable("XAZMOFF", "000");
			SetVariable("XTINTLK", "0");

            StartServiceMode();
            if(m_bServiceModeStarted == false)
                return false;
            Sleep(100);
            TestSwitchSettings();
            string sCmdSent;

            DataTable dtDump = m_dsPdtDataXML.Tables["Dump"];
            for(int iIndex = 0; iIndex < dtDump.Rows.Count; iIndex++)
            {
                int nStart = Convert.ToInt32(dtDump.Rows[iIndex]["Start"].ToString(), 16);
                int nSize = Convert.ToInt32(dtDump.Rows[iIndex]["Size"].ToString(), 16);
                string sLoop = Convert.ToString(nStart, 16).ToUpper();
                sLoop = sLoop.PadLeft(2, '0');
                sCmdSent = "EW" + sLoop + ",";
                {
                    for (int i = 0; i < nSize; i++)
                    {

                       sLoop = InSiteEncoding.GetString(Hex2Ascii(m_baData[nStart + i]), 0, 2);
                       sCmdSent += sLoop;

                    }

                    if(SendDataAndWaitForResponse(sCmdSent) == false)
                    {
                        break;
                    }

                }
            }
            StopServiceMode();

            UpdateStringFraming();
            return true;
        }
        
        public void AfterTerminalConnect()
        {
        }

        public bool LoadDataTable(string sTable, string sFileName, ref DataTable dtTable)
        {
            dtTable = null;
            return true;
        }

        
        public void UpdateTable(string sTable)
        {
        }

        public string ServerName
        {
            get { return m_sServerName; }
            set { m_sServerName = value;}
        }

        public void ReadAllFromTerminal()
        {
            if(GetDataFromTerminal())
            {
                OnProductTalk(2, "1539");
                return;
            }
            OnProductTalk(2, "1590");
        }

        /// <summary>
        /// Sends the same Dump blocks as WriteDataToTerminal, without forcing any variables, and
        /// does nothing while disconnected or while another exchange is pending.
        /// </summary>
        private void SendDataToDevice()
        {
            if (TerminalConnected == true)
            {
                if (m_bWaitingForResponse == true)
                    return;

                StartServiceMode();
                if (m_bServiceModeStarted == false)
                    return;

                Sleep(100);
                TestSwitchSettings();
                string sCmdSent;

                DataTable dtDump = m_dsPdtDataXML.Tables["Dump"];
                for (int iIndex = 0; iIndex < dtDump.Rows.Count; iIndex++)
                {
                    int nStart = Convert.ToInt32(dtDump.Rows[iIndex]["Start"].ToString(), 16);
                    int nSize = Convert.ToInt32(dtDump.Rows[iIndex]["Size"].ToString(), 16);
                    string sLoop = Convert.ToString(nStart, 16).ToUpper();
                    sLoop = sLoop.PadLeft(2, '0');
                    sCmdSent = "EW" + sLoop + ",";
                    for (int i = 0; i < nSize; i++)
                    {
                        // ASCII here and the Latin-1 encoding elsewhere give the same characters
                        // for hex digits.
                        sLoop = Encoding.ASCII.GetString(Hex2Ascii(m_baData[nStart + i]), 0, 2);                    
                        sCmdSent += sLoop;
                    }
                    if (SendDataAndWaitForResponse(sCmdSent) == false)
                    {
                        break;
                    }
                }
                StopServiceMode();

                UpdateStringFraming();
            }
        }

        //Read From File and Write it to the Terminal
        public void WriteAllToTerminal(string sWriteFile)
        {
            try
            {
                // Set before the file is read so that neither the loaded values nor the two forced
                // settings are sent one byte at a time; SendDataToDevice then writes the whole
                // image. Every path clears the flag again.
                m_bWriteAllInProgress = true;
                if (ReadFromDataXML(sWriteFile) == false)
                {
                    m_bWriteAllInProgress = false;
                    return;
                }

                SetVariable("XAZMOFF", "000");
                SetVariable("XTINTLK", "0");
                SendDataToDevice();

                m_bWriteAllInProgress = false;
            }
            catch(Exception Err)
            {
                Console.WriteLine("IND130 WriteAllToTerminal " + Err.Message);
                m_bWriteAllInProgress = false;
            }
        }
        /// <summary>
        /// Each listed variable is reset to its default and written through SetVariable. The
        /// definition holds a default as the field's bits (LoadDefaultValues), which SetVariable
        /// takes for an ENUM only: the bits go into the image and SetVariable gets the value read
        /// back from there.
        /// </summary>
        public bool ClearValues(StringCollection VariableCollect)
        {
            if(VariableCollect==null)
                return true;
            foreach(string sVariableID in VariableCollect)
            {
                string sValue = GetDefaultValue(sVariableID, 0);
                for(int i=0; i < m_dtVariables.Rows.Count; i++)
                {
                    if(m_dtVariables.Rows[i]["Label"].ToString() == sVariableID)
                    {
                        int iStart = Convert.ToInt32(m_dtVariables.Rows[i]["Start"].ToString(), 16);
                        BitArray baData;
                        StringToBits(sValue, out baData);
                        // Copies every digit of the default, not just Size bits as
                        // LoadDefaultValues does, so a longer default runs into the next field.
                        for(int j=0; j < baData.Length; j++)
                            m_bitaData[iStart + j] = baData[j];
                        sValue = GetCurrentValue(sVariableID, true);
                    }
                }
                // An ID missing from the definition arrives with an empty value. It changes no
                // field, but while connected SetVariable still runs its byte comparison and sends
                // anything that differs.
                SetVariable(sVariableID, sValue);
            }
            return true;
        }
        public string WorkingDir
        {
            get { return m_sWorkingDir; }
            set { m_sWorkingDir = value; }
        }
        public DataTable GetDataTable(int nTableId, string sFileName)
        {
            return null;
        }
        public string ProductName
        {
            get { return PRODUCT_NAME; }
        }
        private bool m_bLoginCompleted = true;
        public bool LoginCompleted
        {
            get { return m_bLoginCompleted; }
            set { m_bLoginCompleted = value; }
        }
        public DataTable GetParamValueTable(DataRow dFormInfoRow)
        {
            return null;
        }
        string m_sProductPath = "";
        public string ProductPath
        {
            get { return m_sProductPath; }
            set { m_sProductPath = value; }
        }
        public string GetAccessRights(string sUserName)
        {
            return "";
        }
        public string AccessLevel
        {
            get
            {
                return "";
            }
        }
        public string AccessLimit
        {
            get
            {
                return "";
            }
        }
        int m_nPacSelected = 0;
        public int PacSelected
        {
            get { return m_nPacSelected; }
            set { m_nPacSelected = value; }
        }
        int m_nTemplateCount = 0;
        public DataTable GetTemplateTable()
        {
            return null;
        }

        bool m_bEthernetConnection = false;
        public bool IsEthernetConnection
        {
            get{ return m_bEthernetConnection; }
            set{ m_bEthernetConnection = value; }
        }

        private Stream GetXMLDataStream()
        {
            // The definition is the manifest resource "Blade.IND130Data.xml". When it is missing
            // the stream is null, and the main constructor's catch shows the resulting error.
            ResourceManager res = new ResourceManager(PRODUCT_NAME, Assembly.GetExecutingAssembly());
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Blade." + PRODUCT_NAME + "Data.xml");
            return stream;
        }

        public bool VerifyConnectedProduct()
        {
            return true;
        }

        public bool OnUnloadForm(string sForm)
        {
            return true;
        }
        /// <summary>
        /// Starts an external flashing tool. With no registered path the user may pick an
        /// executable. A registered path whose file is missing gets no prompt; starting it fails
        /// and the error is shown in a message box.
        /// </summary>
        public void InvokeFlashDownload()
        {
            string sPath = GetFlashMagicPath();
            if (System.IO.File.Exists(sPath) == false || sPath.Length == 0)
            {
                if (sPath == "")
                {
                    DialogResult diaRes = MessageBox.Show("Flash Magic tool path is not configured. Wish to select the path ?","InSite", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (diaRes == DialogResult.Yes)
                    {
                        OpenFileDialog openRegFile = new OpenFileDialog();
                        openRegFile.InitialDirectory = "C:\\";
                        openRegFile.Filter = "Executable files (*.exe)|*.exe|All files (*.*)|*.*";
                        openRegFile.FilterIndex = 1;
                        openRegFile.RestoreDirectory = true;
                        openRegFile.CheckFileExists = true;
                        if (openRegFile.ShowDialog() == DialogResult.OK)
                        {
                            sPath = openRegFile.FileName;
                        }
                        else
                        {
                            sPath = "";
                        }
                    }
                }
            }
            if (sPath.Length > 0)
            {
                try
                {
                    Process.Start(sPath);
                }
                catch(Exception e)
                {
                    MessageBox.Show(e.Message, "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Reads the default value of the registered open command, upper-cases it, and takes the
        /// text from the first double quote up to the executable name, then appends that name in
        /// lower case. Any failure, such as a missing key, returns "".
        /// </summary>
        private string GetFlashMagicPath()
        {
            string sPath;
            
            try
            {
                RegistryKey myReg = Registry.ClassesRoot.OpenSubKey(@"FlashMagicSettings\shell\open\command");
                String sp = (String)(myReg.GetValue(""));
                sp = sp.ToUpper();
                int nStart = sp.IndexOf((char)0x22, 0);
                int n = sp.IndexOf("FLASHMAGIC.EXE");
                sPath = sp.Substring(nStart + 1, n - nStart - 1);
                sPath +=  "flashmagic.exe";
            }
            catch(Exception)
            {
                return "";
            }
            return sPath;
        }

        public string DownloadApp
        {
            get { return m_sDownloadApp; }
            set { m_sDownloadApp = value; }
        }

        public string DeviceInfo
        {
            get
            {
                return "";
            }
        }

        public string ProductVersion
        {
            get
            {
                return "";
            }
        }

        public string ReadWriteAllFile
        {
            get { return m_sReadWriteAllFile; }
            set { m_sReadWriteAllFile = value; }
        }

        /// <summary>
        /// Ends any pending exchange as failed, in the same way as DisconnectFromTerminal.
        /// </summary>
        public void ResetProduct()
        {
            m_bWaitingForResponse = false;
		  	m_bErrorReading = true;
        }
        public bool IsReportMustDisplay(string sSharedVar)
        {
			return false;
		}

        public bool CheckForApprovalAndModify(string sFormFile)
        {
            return true;
        }

        public bool HasTemplateWriteAccess()
        {
            return true;
        }


        // Enumerators
        public enum enumProductTalkID //Enum Used For InSite-ProductTalk
        {
            /// <summary>
            /// The ids this class raises are 1, 2, 12, 13 and 21; the host decides how each is
            /// handled.
            /// </summary>
            MSGID_ERR_OK = 1,
            MSGID_INFO_OK = 2,
            MSGID_ERR_YESNO = 3,
            MSGSTR_ERR_OK = 4,
            MSGSTR_STATUS = 11,
            MSGID_STATUS = 12,
            MSG_ID_CONTROL_STAT = 13, //Enables/Disables Controls
            MSGSENDDATATOPORT = 21,
            CHANGEPORTMODE = 22, //Transparent Mode
            MSG_DLD_FILE = 31, // Download
            MSG_UPLD_FILE = 32, // Upload
            MSG_OPENPORT = 33, // Open Com Port
            MSG_CLOSEPORT = 34, // Close Com Port
            WND_DISABLEFORMOPER = 41, // Disable Form For Operator
            WND_ENABLEFORMOPER = 42, // Enable Form For Operator
        };

        /// <summary>
        /// Control characters for framing and for acknowledging replies; ProcessDataFromTerminal
        /// passes on ACK and NACK as soon as they arrive.
        /// </summary>
        public enum enumASCII
        {
            STX = 0x02,
            ETX = 0x03,
            ACK = 0x06,
            NACK = 0x15,
            LF = 0x0A,
           CR = 0x0D
        }

        /// <summary>
        /// Bit flags that may be combined; m_byStringFrame holds the set in use, STX|ETX by
        /// default.
        /// </summary>
        public enum enumStringFrame
        {
            SF_NONE = 0,
            SF_CR = 1, /*<CR> Appears at the end of each line in the output message (condition B)*/
            SF_LF = 2, /*<LF> Appears at the end of each line in the output message (condition B)*/
            SF_STX= 4, /*<STX> Appears at the beginning of each output message*/
            SF_ETX= 8, /*<ETX> Appears at the end of each output message (condition A)*/
            SF_BCC= 16,/*<BCC> Appears at the end of each line in the output message (condition B)*/
        };

        static private Encoding m_InSiteEncoding = null;
        /// <summary>
        /// Created lazily as Latin-1, which maps every byte 0 to 255 to one character and back, so
        /// received bytes survive the conversion to text. ASCII is used if Latin-1 is unavailable.
        /// The field is static, so all instances share it.
        /// </summary>
        static private Encoding InSiteEncoding
        {
            get
            {
                if (m_InSiteEncoding == null)
                {
                    try
                    {
                        m_InSiteEncoding = Encoding.GetEncoding("ISO-8859-1");
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Globals InSiteEncoding " + e.Message);
                        m_InSiteEncoding = Encoding.ASCII;
                    }
                }
                return m_InSiteEncoding;
            }
        }
        
	}//End-Class
}//End-Namespace
