/*
 * Handles replies that arrive from a connected terminal, along with the lookups that feed those
 * replies and interpret them. ProcessDataFromTerminal receives every incoming chunk. It first
 * diverts the bytes to an active table download, a table upload or table-download setup. Otherwise
 * it assembles a serial message between two LF bytes, or takes an Ethernet chunk as it is, and
 * dispatches on the message's two-character reply code. ReadFromTerminal and
 * SendDataAndWaitForResponse send a command and then spin on Application.DoEvents until the
 * receive path clears m_bWaitForResponse. Login and the TerminalConnected setter drive the login
 * exchange, and the remaining methods read group and variable rows from loaded DataTables and turn
 * raw reply text into display strings.
 */
#region Using directives

using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Collections.Specialized;
using Blade;

#endregion
namespace Blade
{

//**********************************************
//Includes the Load, Save, Upload, Download 
//Functionality
//**********************************************
#region PDT Import

public partial class InSiteTerminal {
	/// <summary>
	/// Returns false only when a serial chunk has not yet completed a message; every other path
	/// returns true. iLen is the count of valid bytes in byRxData.
	/// </summary>
	public bool ProcessDataFromTerminal(byte[] byRxData, int iLen)
	{
		if(m_bTableSerDownloadInProgress) {
			// During a table download, an EOT byte ends the transfer: the flag and the partial
			// receive buffer are reset and a single ACK byte goes out through productTalkHandler.
			// Any other chunk is passed whole to UpdateTableData.
			if(byRxData[0] == 4) {	 //EOT received; end of mostlikely read data packets
				//we are in proper state to send back ACK
				byte[] abyData = new byte[1];
				abyData[0] = 6;
				m_bTableSerDownloadInProgress = false;
				m_iRxDataLen = 0;
				productTalkHandler(21, InSiteEncoding.GetString(abyData));
			}
			else {
				UpdateTableData(byRxData);
			}
			return true;
		}

		// During an upload, each ACK advances m_nPacketNumber and sends that next packet. A 'C'
		// only records its arrival. A NAK ends the upload by sending EOT, clearing the flag and
		// closing the file reader and its stream. Any other byte is logged and otherwise ignored.
		if(m_bTableSerUploadInProgress) {
			Console.WriteLine(string.Format("PRD:{0:x}", byRxData[0]));
			if(byRxData[0] == 6) {     //ACK
				m_nPacketNumber++;
				SendPacket(m_nPacketNumber);
			}
			else if(byRxData[0] == 67) {   //C received
				m_bTableUpld_C_Received = true;
			}
			else if(byRxData[0] == 21) {   //NAK received for packet
				byte[] abyData = new byte[1];
				abyData[0] = 4;
				m_bTableSerUploadInProgress = false;

				m_iRxDataLen = 0;
				productTalkHandler(21, InSiteEncoding.GetString(abyData));
				m_brFromFile.Close();
				m_fsTableStream.Close();
			}
			return true;
		}
		// The first reply during table-download setup decides m_bInitSerTableDldSuccess. Once that
		// is true, later replies are only scanned for "ER" and "OK".
		if(m_bInitSerTableDownload) {
			String str = InSiteEncoding.GetString(byRxData);
			Console.WriteLine("InSide Process dataTable dld:" + str);
			if(m_bInitSerTableDldSuccess == false) {
				// After an error has been recorded, further replies only release the waiting
				// caller.
				if(m_bErrorOccuredInTableTransaction) {
					m_bWaitForResponse = false;
					return true;
				}
				Console.WriteLine("false-InSide Process dataTable dld:" + str);
				// The test for "8" also covers "81" and "83", so any reply containing the digit 8
				// counts as an error here; for example, "98" sets the error flag.
				if((str.IndexOf("ER") >= 0) || (str.IndexOf("81") >= 0)  || (str.IndexOf("83") >= 0) || (str.IndexOf("8") >= 0)) {	//Ready Error message
					//this is ERROR Message, dld wont complete, reset and exit
					m_bInitSerTableDldSuccess = false;
					m_bErrorOccuredInTableTransaction = true;
				}
				else {
					m_bInitSerTableDldSuccess = true;
				}
				System.Threading.Thread.Sleep(10);
			}
			else {
				Console.WriteLine("true-InSide Process dataTable dld:" + str);
				if(str.IndexOf("ER") >= 0) {	//Ready Error message
					//this is ERROR Message, dld wont complete, reset and exit
					m_bErrorOccuredInTableTransaction = true;
				}
				// A reply holding both "ER" and "OK" sets both the error flag and the completion
				// flag.
				if(str.IndexOf("OK") >= 0) {		//OK message
					m_bTableDldComplete = true;	//success
				}
				System.Threading.Thread.Sleep(10);
			}
			m_iRxDataLen = 0;
			// Clearing this flag ends the DoEvents loops in ReadFromTerminal and
			// SendDataAndWaitForResponse.
			m_bWaitForResponse = false;
			return true;
		}
		// remove garbage at front
		int nStartIndex = 0;
		byte[] abyBuffer = null;
		bool bMessageComplete = false;
		int nLfIndex = -1;
		// Keeps the chunk's own length, because iLen is replaced by the assembled message length
		// when a serial message completes.
		int iReceivedLen = iLen;

		if(IsEthernetConnection == false) {
			//only for serial interface
			if(m_bInitSerTableDownload == false) {
				// A serial message is the bytes between two LFs. The first LF sets
				// m_bFirst_LF_Found, later bytes (CR excluded) accumulate in m_byRxData across
				// calls, and the second LF completes it. Example: the chunk LF '1' '2' CR LF
				// yields the message "12" with nLfIndex 4.
				for(nStartIndex = 0; nStartIndex < iLen; nStartIndex++) {
					// A zero byte is skipped only when it is the chunk's last byte; anywhere else
					// it is stored like data once the first LF has been seen.
					if((byRxData[nStartIndex] == 0) && (nStartIndex == (iLen - 1))) {
						//trailing null is ignored
					}
					else if(byRxData[nStartIndex] == 10) {		//LF
						if(m_bFirst_LF_Found) {
							m_bFirst_LF_Found = false;
							bMessageComplete = true;

							// abyBuffer refers to m_byRxData itself, so the switch below reads the
							// message from the shared array before the tail scan can write into it
							// again.
							abyBuffer = m_byRxData;
							iLen = m_iRxDataLen;

							nLfIndex = nStartIndex;
							m_iRxDataLen = 0;
							break;
						}
						else {
							m_bFirst_LF_Found = true;
						}
					}
					else if(byRxData[nStartIndex] == 13) {		//skip CR
					}
					else if(m_bFirst_LF_Found) {
						// On overflow the write position restarts at 0, so the oldest bytes are
						// overwritten and accumulation continues.
						if(m_iRxDataLen >= m_byRxData.Length) {	//if buffer is full and no LF received, clear 
							m_iRxDataLen = 0;
						}
						m_byRxData[m_iRxDataLen] = byRxData[nStartIndex];
						m_iRxDataLen++;
					}
				}
			}
			if(bMessageComplete == false) {	 //return from here, no complete message received yet
				return false;
			}
			// An assembled serial message always starts at index 0 of m_byRxData.
			nStartIndex = 0;

		}
		else {	//ethenet connection
			// ethernet : for security, no KV_LF is passed
			abyBuffer = byRxData;
			nStartIndex = 0;
			// Skips leading CR/LF bytes. The increment inside each branch advances past exactly
			// one byte, so for example a CR LF pair is consumed over two passes. A chunk of line
			// breaks only is no reply.
			for(; nStartIndex < iLen; ) {
				if(abyBuffer[nStartIndex] == 10) {        //LF
					nStartIndex++;
				}
				else if(abyBuffer[nStartIndex] == 13) {   // CR
					nStartIndex++;
				}
				else break;
			}
			if(nStartIndex >= iLen) {
				return true;
			}
			// A chunk whose first byte after the line breaks is '>' is treated as a prompt and
			// produces no dispatch.
			if(abyBuffer[nStartIndex] == 62) {   //hMt telnet prompt
				return true;
			}
		}

		// The first two characters are the reply code, so at least two bytes must follow
		// nStartIndex.
		string strType = InSiteEncoding.GetString(abyBuffer, nStartIndex, 2);
		nStartIndex += 2;

		switch(strType) {
		    case "02":		 //RI - Ready Input
			     break;
                
		    // Reply "00" carries a command letter in its third byte. Only 'R' and 'W' store a
		    // value; the error letters are matched and otherwise dropped.
		    case "00":
			if(m_bInitSerTableDownload) {
				break;
			}

			byte byCommand = (byte)(abyBuffer[nStartIndex]);
			switch(byCommand) {
				case (byte)'B':
					// Buffer full error
					break;

				case (byte)'C':
					// Command error
					break;

				case (byte)'G':
					// Search Group error
					break;

				case (byte)'S':
					//Value out of range error
					break;

				case (byte)'T':
					// Line Set status error
					break;

				case (byte)'U':
					// User mode error
					break;

				case (byte)'V':
					// Variable read error
					break;

				case (byte)'X':
					// Index out of range error
					break;

				case (byte)'W':
				case (byte)'R':
				{
					// The value is the text between the first two '~' bytes; the scan starts at
					// the command letter itself. Example: the message 00R~123~ gives "123".
					// Without a closing '~' the value runs to the end of the message; with no '~'
					// at all it is empty.
					bool bQuote = false;
					int iValueStartIndex = 0;
					int iValueLen = 0;

					for(int i = nStartIndex; i < iLen; i++) {
						if((abyBuffer[i]) == '~') {
							if(bQuote) {
								break;
							}
							else {
								iValueStartIndex = i + 1;
								bQuote = true;
							}
						}
						else if(bQuote) {
							iValueLen++;
						}
					}
					m_sRxResponse = InSiteEncoding.GetString(abyBuffer, iValueStartIndex, iValueLen);
					if(byCommand == (byte)'R') {
						productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1539");	//Read complete
					}
					else {
						productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1540");	//Write complete
					}
					break;
				} // case R or W
			} // switch byCommand
			break;
	    
        // Reply "12" completes login and marks the terminal ready.
        case "12":
			{
				LoginCompleted = true;

				// Terminal is ready
				m_bTerminalReady = true;
				productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1942");	//Ready
				break;
			}
		case "51":
			{	// USER password
				// Reply "51" asks for the password. A stored password is sent as "PASS
				// <password>"; an empty one reopens the login dialog instead.
				if(m_sPassword != "") {
					String strPass = "PASS " + m_sPassword;
					if(sendStringHandler != null) {
						sendStringHandler(strPass);
					}
				}
				else {
					Console.WriteLine("Test 1");
					Login();
				}
				break;
			}
		// Reply "52" clears the connected, ready and logged-in state together.
		case "52":
			{
				// End Connection(Login failed)
				m_bConnectedToTerminal = false;
				m_bTerminalReady = false;
				LoginCompleted = false;
				productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1945");	//Disconnect
				break;
			}
		case "53":
			{	//Logout
				Console.WriteLine("Test 2");
				Login();
				break;
			}
		// Timeout is always reported, but login is reprompted only while not logged in.
		case "81":
			{
				// Timeout
				productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1946");	//Timeout
				Console.WriteLine("Test 3");
				if(LoginCompleted == false) {
					Login();
				}
				break;
			}

		case "83":
			{
				Console.WriteLine("Test 4");
				if(LoginCompleted == false) {
					Login();
				}
				productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1947");	//Permit Ng
				break;
			}

		// Both branches leave the terminal ready and the login cleared. Only the logged-in branch
		// sends the 2 and 34 notifications.
		case "93":
			{		// Cancel data sending
				if(LoginCompleted) {
					productTalkHandler(2, "2014");	//Ready
					productTalkHandler(34, "");
					m_bTerminalReady = true;
					LoginCompleted = false;
					m_bWaitForResponse = false;
				}
				else {
					m_bTerminalReady = true;
					LoginCompleted = false;
					productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1948");	//Cancel data sending
				}
				break;
			}

		case "99":
			{
				// File Read/Write error
				productTalkHandler(CONTAINER_TABLE_COL_COUNT, "1949");	//Read/Write Error
				Console.WriteLine("Read/Write Error");
				break;
			}
		default:
			{
				// Logs from index 0 for iLen bytes, which for serial input is the assembled
				// message length rather than the chunk length.
				Console.WriteLine("Unknown : " + InSiteEncoding.GetString(abyBuffer, 0, iLen));
				break;
			}
		} // switch strType

		if(IsEthernetConnection == false) {
			// The bytes after the closing LF still belong to this chunk. m_bFirst_LF_Found was
			// cleared when the message completed, so a later LF in this scan passes the rest of
			// the chunk back through this method as a new message. The scan starts after nLfIndex,
			// which is always set here because an incomplete serial message returned earlier.
			for(nStartIndex = nLfIndex + 1; nStartIndex < iReceivedLen; nStartIndex++) {
				if((byRxData[nStartIndex] == 0) && (nStartIndex == (iReceivedLen - 1))) {
					//trailing null is ignored
				}
				else if(byRxData[nStartIndex] == 10) {		//LF
					// The copy starts at the LF itself, so the recursive call sees that LF as the
					// first one and resumes normal assembly. Each further message in one chunk
					// adds one level of recursion.
					byte[] abyRest = new byte[iReceivedLen - nStartIndex];
					Array.Copy(byRxData, nStartIndex, abyRest, 0, abyRest.Length);
					ProcessDataFromTerminal(abyRest, abyRest.Length);
					break;
				}
				else if(m_bFirst_LF_Found) {
					if(m_iRxDataLen >= m_byRxData.Length) {	//if buffer is full and no LF received, clear 
						m_iRxDataLen = 0;
					}
					m_byRxData[m_iRxDataLen] = byRxData[nStartIndex];
					m_iRxDataLen++;
				}
			}
		}
		// Every dispatched reply releases any caller waiting in a DoEvents loop.
		m_bWaitForResponse = false;
		return true;
	}

	/// <summary>
	/// frmMessage is built by CreateStatusDialog, so that method must run before this one. Update
	/// repaints at once, so the text appears before the caller goes on to blocking work.
	/// </summary>
	void ShowStatusDialog(bool bShow)
	{
		if(bShow) {
			frmMessage.Show();
			frmMessage.Update();
		}
		else {
			frmMessage.Hide();
		}
	}

	void CreateStatusDialog()
	{
		frmMessage = new Form();

		frmMessage.FormBorderStyle = FormBorderStyle.None;
		frmMessage.ControlBox = false;
		frmMessage.MaximizeBox = false;
		frmMessage.MinimizeBox = false;
		frmMessage.ShowInTaskbar = false;
		frmMessage.TabStop = false;
		frmMessage.Name = "frmMessage";
		frmMessage.TopMost = false;
		frmMessage.Size = new System.Drawing.Size(400, 80);
		frmMessage.StartPosition = FormStartPosition.CenterScreen;
		GroupBox groupbox1 = new GroupBox();
		groupbox1.Location = new System.Drawing.Point(10, 10);
		groupbox1.Parent = frmMessage;
		// Insets the group box by 10 pixels on each side of the 400 by 80 form.
		groupbox1.Size = new System.Drawing.Size(frmMessage.Width - 20, frmMessage.Height - 20);
		groupbox1.Name = "gbMessage";
		groupbox1.FlatStyle = FlatStyle.Standard;
		groupbox1.Visible = true;
		Label label = new Label();
		label.Parent = groupbox1;
		label.Text = "Connecting to Terminal! Please wait...!!";
		label.AutoSize = true;
		label.Location = new System.Drawing.Point(10, 20);
		label.Visible = true;
		label.Font = new System.Drawing.Font(frmMessage.Font.FontFamily, 12, System.Drawing.FontStyle.Bold, frmMessage.Font.Unit, frmMessage.Font.GdiCharSet, frmMessage.Font.GdiVerticalFont);
	}

    /// <summary>
    /// Clears the stored credentials and then shows frmLogin modally. Cancel leaves the terminal
    /// ready but not logged in. OK with a user name sends "USER &lt;name&gt;", and the terminal's
    /// "51" reply then leads to the PASS step. OK with an empty m_sUserName reports failure twice
    /// and calls Login again, reopening the dialog until a name is set or the dialog is cancelled.
    /// </summary>
    void Login()
    {
	        LoginCompleted = false;

        m_sUserName = "";   
        m_sPassword = ""; 
        {   //create dialog here
	        m_frmLogin = new frmLogin();
	        m_frmLogin.SetParent(this);
	        DialogResult ret = m_frmLogin.ShowDialog();

	        if(ret != DialogResult.OK) {
		        m_bTerminalReady = true;
		        LoginCompleted = false;
		        return;
	        }
	        else {//send setting command                    
               
		        if(m_sUserName != "") {	//send user + login
			        string strPass = "USER " + m_sUserName;
			        if(sendStringHandler != null) {
				        sendStringHandler(strPass);
			        }
		        }
		        else {
			        m_bTerminalReady = false;
			        LoginCompleted = false;
			        if(productTalkHandler != null) {
				        productTalkHandler(4, "Login Failed");
			        }

			        productTalkHandler(11, "Login Failed");
			        Console.WriteLine("Test 6");
			        Login();
		        }
	        }
        }
    }

    public bool TerminalConnected
	{
		get 
		{ 
			return m_bConnectedToTerminal;
		}
		// Resets line assembly, the receive buffer and the table values on every assignment,
		// whether connecting or disconnecting. Only a serial connection starts Login here; on
		// Ethernet, Login is reached only through the reply codes handled in
		// ProcessDataFromTerminal.
		set
		{
			m_bFirst_LF_Found = false;
			m_bConnectedToTerminal = value;
			InitTableValues();
			m_iRxDataLen = 0;
			if(m_bConnectedToTerminal) {
				m_bTerminalReady = false;
			}
			Console.WriteLine("Test 7");
			if(IsEthernetConnection == false) {
				if(m_bConnectedToTerminal) {
					Login();
				}
			}
		}
	}
    bool IsAsciiType(string sVariableID)
    {
	        // The ID is upper-cased first, so the match ignores case.
	        switch(sVariableID.ToUpper()) {
	        case "CS0101":
	        case "CS0301":
	        case "CS0201":
	        case "CS0401":
	        case "CS0501": //these variables contain only unicode charaters
	        {
		        return true;
	        }
        }
        return false;
    }

    /// <summary>
    /// Picks a conversion by the type text that GetVariableInfo returns in strbuf. "BL" and
    /// "STRUCT" yield an empty string, and most other types pass the trimmed reply through. The
    /// numeric cases use Convert, which throws on text that is not a number, and nothing in this
    /// method catches that.
    /// </summary>
    string ConvertTerminalDataToString(string sVariableID, string sRxResponse)
    {
        string sValue ="";

        string sComponetType;
        string sGroup;
        string sVari;
        string strbuf;
        int iNoOfValues;
        string sTemp;
        int iDigit;

        sVariableID = sVariableID.ToUpper();

        bool isVariableReadOnly;
        string sMinValue;
        string sMaxValue;

        GetVariableInfo(sVariableID, out sComponetType, out sGroup, out sVari, out strbuf, out iNoOfValues, out sTemp, out iDigit, out isVariableReadOnly, out sMinValue, out sMaxValue);
    	
        sRxResponse = sRxResponse.Trim();
        strbuf = strbuf.Trim();

        switch(strbuf.ToUpper()) {
	        case "BL":
	        case "STRUCT":
            {
		        break;
	        }
	        case "BY":
	        {
		        sValue = sRxResponse.Trim();
		        break;
	        }
	        case "US":
            {
		        // Re-parses as a decimal integer, so "007" becomes "7".
		        if(sTemp.ToUpper() == "NUMBER") {
			        sValue = (Convert.ToInt32(sRxResponse, 10)).ToString();
                }
		        else if((sTemp.ToUpper() == "COMBO") && (IsAsciiType(sVariableID))) {
			        // Treats the reply as a single character code: "65" becomes the one character
			        // that InSiteEncoding maps byte 65 to. Values above 255 throw in
			        // Convert.ToByte. The second byte is never read, because GetString takes one
			        // byte.
			        byte []tempBuf = new byte[2];
			        tempBuf[0] = Convert.ToByte(sRxResponse, 10);
			        tempBuf[1] = 0;
			        sValue = InSiteEncoding.GetString(tempBuf, 0, 1);
                }
		        else {
			        sValue = sRxResponse.Trim();
		        }
		        break;
            }
        
	        case "L":
	        case "UL":
	        {
		        sValue = sRxResponse;
		        break;
	        }
	        case "F":
            {
		        sValue = sRxResponse;
		        break;
            }            
            case "D":
	        {
		        double ddVal = Convert.ToDouble(sRxResponse);
		        // Parses with the current culture and narrows to float, so a long value such as
		        // 1.23456789 prints with fewer digits.
		        sValue = ((float)ddVal).ToString();
		        break;
            }	          
            case "ABY":
            {
		        sValue = sRxResponse;
		        break;
            }             		    
            case "ABL":
	        case "AL":
	        case "S":
	        {
		        sValue = sRxResponse;	//take as is..
		        break;
            }	            
	        default :
	        {
		        sValue = sRxResponse.Trim();
		        break;
	        }
        
        }

        return sValue;
    }

    /// <summary>
    /// Adds a "Variable Index" column and numbers the rows 0, 1, 2 in table order. It returns false
    /// if the "Variable" table is missing or the column already exists, so a second call fails.
    /// </summary>
    bool CreateVariableTable()
    {
        try {
	        m_dtVariables = m_dsPdtDataXML.Tables["Variable"];

	        // Create a new DataColumn
	        DataColumn dtCol = new DataColumn("Variable Index", System.Type.GetType("System.Int32"));

	        // Add the new DataColumn to Columns collection of the DataTable.
	        m_dtVariables.Columns.Add(dtCol);
	        int iIndex = 0;
	        foreach(DataRow dr in m_dtVariables.Rows) {
		        dr["Variable Index"] = iIndex++;
	        }
        }
        catch(Exception) {
			return false;
        }

        return true;
    }

    public string Notes
    {
        get
        {
	        return m_sNotes;
        }
        set
        {
	        m_sNotes = value;
        }
    }
    public string CreatedDate
    {
        get
        {
	        return m_sCreatedDate;
        }
        set
        {
	        m_sCreatedDate = value;
        }
    }
    public string ModifiedDate
    {
        get
        {
	        // An empty modified date falls back to the created date and stores it.
	        if(m_sModifiedDate.Length <= 0) {
		        m_sModifiedDate = m_sCreatedDate;
	        }
	        return m_sModifiedDate;
        }
        set
        {
	        m_sModifiedDate = value;
        }
    }
    public string User
    {
        get
        {
	        return m_sUser;
        }
        set
        {
	        m_sUser = value;
        }
    }
    public string CheckSum
    {
        get
        {
	        return m_sChecksum;
        }
        set
        {
	        m_sChecksum = value;
        }
    }
    public string SavedFileVersion
    {
        get
        {
	        return m_sSavedFileVersion;
        }
        set
        {
	        m_sSavedFileVersion = value;
        }
    }
	

	//XML TABLE LOADING FUNCTIONS
	//converts to array
    public int GetSubGroupsInfo(string sMajorGroup, out System.Collections.Specialized.StringCollection scGroupID, out System.Collections.Specialized.StringCollection scGroupName)
	{
		// The arrays are sized to every group row and then trimmed to the matches. Returns -1 for
		// an unknown major group and otherwise the match count.
		int iGroupCount = m_dtGroup.Rows.Count;
		string[] astrGroupID = new string[iGroupCount];
		string[] astrGroupName = new string[iGroupCount];

		StringCollection sc1 = new StringCollection();
		StringCollection sc2 = new StringCollection();

		int iRowCount = 0;
		int iInsertCount = 0;
		try {
			if(IsMajorGroupValid(sMajorGroup) == false) {
				scGroupID = sc1;
				scGroupName = sc2;
				return -1;
			}
			iRowCount = 0;
			for(; iRowCount < iGroupCount; iRowCount++) {
				if(m_dtGroup.Rows[iRowCount]["MajorGroupID"].ToString() == sMajorGroup) {
					astrGroupID[iInsertCount] = m_dtGroup.Rows[iRowCount]["ID"].ToString();
					astrGroupName[iInsertCount] = m_dtGroup.Rows[iRowCount]["GroupName"].ToString();
					iInsertCount++;
				}
			}

			Array.Resize(ref astrGroupID, iInsertCount);
			Array.Resize(ref astrGroupName, iInsertCount);
			sc1.AddRange(astrGroupID);
			sc2.AddRange(astrGroupName);
		}
		catch(System.Exception exc) {
			Console.WriteLine(exc.Message);
		}
		scGroupID = sc1;
		scGroupName = sc2;
		return iInsertCount;
	}

    /// <summary>
    /// Returns the number of variables added to the collections. The collections stay empty when
    /// sGroupID is not found.
    /// </summary>
    public int GetAllVariablesInfo(string sGroupID, out System.Collections.Specialized.StringCollection scVariableID, out System.Collections.Specialized.StringCollection scVariableName)
	{
		// Only the first group row whose ID equals sGroupID is used. Its Group_Id goes into a
		// DataTable.Select filter; for example, Group_Id 5 selects with "Group_Id = 5".
		int iVariableCount = m_dtVariables.Rows.Count;
		int iGroupCount = m_dtGroup.Rows.Count;
		string[] astrID = null;
		string[] astrName = null;

		StringCollection sc1 = new StringCollection();
		StringCollection sc2 = new StringCollection();

		try {
			for(int iIndex = 0; iIndex < iGroupCount; iIndex++) {
				if(m_dtGroup.Rows[iIndex]["ID"].ToString() != sGroupID) {
					continue;
				}
				string sValue = string.Format("Group_Id = {0}", m_dtGroup.Rows[iIndex]["Group_Id"].ToString());
				DataRow[] foundRows = m_dtVariables.Select(sValue);

				int iMatchedCount = foundRows.Length;

				astrID = new string[iMatchedCount];
				astrName = new string[iMatchedCount];
				for(int i = 0; i < iMatchedCount; i++) {
					astrID[i] = foundRows[i]["ID"].ToString(); ;
					astrName[i] = foundRows[i]["VariableName"].ToString(); ;
				}

				sc1.AddRange(astrID);
				sc2.AddRange(astrName);
				break;
			}
		}
		catch(System.Exception exc) {
			Console.WriteLine(exc.Message);
		}
		scVariableID = sc1;
		scVariableName = sc2;
		return sc1.Count;
	}

    public int GetMajorGroupsInfo(out System.Collections.Specialized.StringCollection scMajorGroupID, out System.Collections.Specialized.StringCollection scMajorGroupName)
	{
		// Returns the table's row count, even if the copy loop stopped early.
		int iMajorGroupTableCount = m_dtMajorGroup.Rows.Count;
		string[] astrID = new string[iMajorGroupTableCount];
		string[] astrName = new string[iMajorGroupTableCount];

		StringCollection sc1 = new StringCollection();
		StringCollection sc2 = new StringCollection();

		try {
			for(int iIndex = 0; iIndex < iMajorGroupTableCount; iIndex++) {
				astrID[iIndex] = m_dtMajorGroup.Rows[iIndex]["ID"].ToString(); ;
				astrName[iIndex] = m_dtMajorGroup.Rows[iIndex]["Name"].ToString(); ;
			}

			sc1.AddRange(astrID);
			sc2.AddRange(astrName);
		}
		catch(System.Exception exc) {
			Console.WriteLine(exc.Message);
		}
		scMajorGroupID = sc1;
		scMajorGroupName = sc2;
		return iMajorGroupTableCount;
	}
    bool IsMajorGroupValid(string sMajorGroupID)
    {
        int iMajorGroupTableCount = m_dtMajorGroup.Rows.Count;

        for(int iIndex = 0; iIndex < iMajorGroupTableCount; iIndex++) {
	        if(m_dtMajorGroup.Rows[iIndex]["ID"].ToString() == sMajorGroupID) {
		        return true;
	        }
        }
        return false;
    }
    /// <summary>
    /// Variables starting with "XU" whose fifth and sixth characters are "02" are not read.
    /// Variables starting with "NF" whose fifth and sixth characters form a number from 8 to 13 are
    /// not read either; for example, "nf0110" yields 10, so it is refused. IDs too short for these
    /// substrings throw into the catch, which falls through to true.
    /// </summary>
    bool IsReadAllowed(string sVariableID)      //not all variables are readable from terminal
    {
        try {
	        string strVal = sVariableID.Substring(0, 2);

	        switch(strVal.ToUpper()) {
		        case "XU":
		        {
			        strVal = sVariableID.Substring(4, 2);
			        if(string.Compare(strVal, "02", true) == 0) {
				        return false;
			        }
			        return true;
		        }
		        case "NF":
		        {
			        strVal = sVariableID.Substring(4, 2);
			        int iVal = Convert.ToInt32(strVal);
			        if((iVal >= 8) && (iVal <= 13)) {  //dwel var, nf08 to nf13; not rqd
				        return false;
			        }
			        return true;
		        }
	        }
        }
        catch(System.Exception exc) {
	        Console.WriteLine("IND560 IsReadAllowed " + exc.Message);
        }
        return true;
    }

    /// <summary>
    /// Falls back to GetSpecialValue and then GetDefaultValue when the terminal is unavailable, the
    /// variable is not readable, or another read is pending. Otherwise it sends "READ &lt;id&gt;",
    /// pumps messages until the reply handler clears m_bWaitForResponse, and converts
    /// m_sRxResponse.
    /// </summary>
    void ReadFromTerminal(string sVariableID, out string sValue)
    {
        sValue = "";

        if((TerminalConnected == false) || (LoginCompleted == false) || (IsReadAllowed(sVariableID) == false)) {
	        if(GetSpecialValue(sVariableID, ref sValue) == false) {
		        sValue = GetDefaultValue(sVariableID, 0);
	        }
	        m_bWaitForResponse = false;
	        return;
        }

        // Only one READ may be outstanding at a time. A re-entrant call made from DoEvents gets
        // the fallback value and leaves the flag set.
        if(m_bWaitForResponse) {	// previous command was still active do not send another read
	        if(GetSpecialValue(sVariableID, ref sValue) == false) {
		        sValue = GetDefaultValue(sVariableID, 0);
            }
	        return;
        }
        m_sTxVariableID = sVariableID;
        string str = "READ " + sVariableID.ToLower();
        m_bWaitForResponse = true;
        m_sRxResponse = "";
        if(sendStringHandler != null) {
	        sendStringHandler(str);
        }
        while(m_bWaitForResponse) {
	        System.Windows.Forms.Application.DoEvents();
        }
        // The connection can drop while messages are pumped, so the state is checked again before
        // the reply is used.
        if((TerminalConnected == false) || (LoginCompleted == false)) {
	        sValue = GetDefaultValue(sVariableID, 0);
	        m_bWaitForResponse = false;
	        return;
        }
        sValue = ConvertTerminalDataToString(sVariableID, m_sRxResponse);
    }

    /// <summary>
    /// Always returns true. When disconnected or not logged in, it returns without sending
    /// anything.
    /// </summary>
    bool SendDataAndWaitForResponse(string str)
    {
        if((TerminalConnected == false) || (LoginCompleted == false)) {
	        m_bWaitForResponse = false;
	        return true;
        }
        m_bWaitForResponse = true;
        productTalkHandler(21, str);
        while(m_bWaitForResponse) {
	        System.Windows.Forms.Application.DoEvents();
        }
        return true;
    }

    /// <summary>
    /// Only the "IP" and "OP" groups report "NA" for unusable format text; every other group gets
    /// an empty string.
    /// </summary>
    string GetInvalidFormatValue(string strGroup)
    {
        switch(strGroup.ToUpper()) {
	        case "IP":
	        case "OP":
	        {
		        return "NA";
	        }
        }
        return "";
    }

    /// <summary>
    /// Reads format text such as "E DI0403,RI1601" for the "ll01"+minor variable, from the terminal
    /// when connected or from the DefaultValue column of m_dtFormType otherwise. Traced: type "E",
    /// reference "DI0403", target "RI1601", reference value 4, last field 3. Group IP gives
    /// "0.4.3", while OP gives "NA" because 3 is not above 4.
    /// </summary>
    void FormatLocalVariable98(string sVariableID, int iRecNo, out string sValue)
    {
        sValue = "";

        try {
            string strVar;
	        string strGroup = sVariableID.Substring(4, 2);//group
	        string strMinor = sVariableID.Substring(2, 2);//minorgroup
	        strVar = "ll01" + strMinor;	//plus 01


	        string sTemp;
	        int iRowNo;

	        if(m_bConnectedToTerminal && (strVar.Substring(0, 2) != "98")) {
		        string strTemp;
		        ReadFromTerminal(strVar, out strTemp);
		        sTemp = strTemp;
	        }
	        else {
		        iRowNo = GetVariableRecord(strVar);
		        if(iRowNo < 0) {
			        return;
		        }
		        sTemp = m_dtFormType.Rows[iRowNo]["DefaultValue"].ToString();
	        }

	        sTemp = sTemp.Trim();
	        if(sTemp.Length <= 0) {
		        sValue = GetDefaultValue(sVariableID, 0);
		        return;
	        }

	        // Looks for the space that separates the type from the position pair.
	        int iCommaFound = sTemp.IndexOf(" ");
	        if(iCommaFound == -1) {
		        sValue = GetInvalidFormatValue(strGroup);
		        return;
	        }

	        sTemp = sTemp.ToUpper();
	        string sType = sTemp.Substring(0, iCommaFound);	//STS |MOV
	        string sPosition = sTemp.Substring(iCommaFound + 1, sTemp.Length - (sType.Length + 1));//DI04,0 | RI16,0
	        sPosition = sPosition.Trim();

            int iDIFound = sPosition.IndexOf("DI");//DISTANCE IS
	        int iRIFound = sPosition.IndexOf("RI");//REDUCTION
	        iCommaFound = sPosition.IndexOf(",");

	        // The && binds first, so the text is invalid when there is no comma, or when neither
	        // "DI" nor "RI" appears.
	        if((iCommaFound == -1) || (iDIFound == -1) && (iRIFound == -1)) {
		        sValue = GetInvalidFormatValue(strGroup);
		        return;
	        }

	        string sFirst = sPosition.Substring(0, iCommaFound);
	        string sSecond = sPosition.Substring(iCommaFound + 1, sPosition.Length - (sFirst.Length + 1));

	        int iDI_Found = sFirst.IndexOf("DI");
	        int iDI_Found2 = sFirst.IndexOf("DI");

	        string sRef;	//reference
	        string sTarget;	//Target  

	        // The part holding "DI" becomes the reference; otherwise the second part is the
	        // reference.
	        if((iDI_Found >= 0) || (iDI_Found2 >= 0)) {
		        sRef = sFirst;
		        sTarget = sSecond;
	        }
	        else {
		        sRef = sSecond;
		        sTarget = sFirst;
	        }
	        // sType was upper-cased with the rest of the format text.
	        switch(sType) {
		        case "E":
		        case "U":
		        {
			        break;
		        }
		        default:
		        {
			        sValue = GetInvalidFormatValue(strGroup);
			        return;
		        }
	        }

	        string str2 = sTarget.Substring(2, 2);	//target
	        string str3 = sTarget.Substring(4, 2);	//feet/inches
	        string str1 = sTarget.Substring(0, 2);	//Dimension



	        string sRefVal = sRef.Substring(2, 2);		//reference
	        string sTargetVal = sRef.Substring(4, 2);	//target

	        int iFeetVal = Convert.ToInt32(sTargetVal);	//INCHES
	        int iRefVal = Convert.ToInt32(sRefVal);

	        string sDimension = "0";
	        string sDecimal = ".";

	        switch(strGroup.ToUpper()) {
		        case "IP":
		        {
			        // iDIFound and iRIFound describe the whole position text, so the DI branch
			        // wins whenever "DI" appears anywhere in it.
			        if((iDIFound >= 0) && (iFeetVal <= 4)) {
				        sValue = sDimension + sDecimal + iRefVal.ToString() + sDecimal + iFeetVal.ToString(); //STROKE
			        }
			        else if((iRIFound >= 0) && (iFeetVal <= 4)) {
				        sValue = iRefVal.ToString() + sDecimal + sDimension + sDecimal + iFeetVal.ToString(); //STROKE
			        }
			        else {
				        sValue = "NA";
			        }
			        break;
		        }

		        case "OP":
		        {
			        if((iDIFound >= 0) && (iFeetVal > 4)) {
				        iFeetVal = iFeetVal - 4;
				        sValue = sDimension + sDecimal + iRefVal.ToString() + sDecimal + iFeetVal.ToString(); //STROKE
			        }
			        else if((iRIFound >= 0) && (iFeetVal > 4)) {
				        iFeetVal = iFeetVal - 4;
				        sValue = iRefVal.ToString() + sDecimal + sDimension + sDecimal + iFeetVal.ToString(); //STROKE
			        }
			        else {
				        sValue = "NA";
			        }
			        break;
		        }

		        case "PY":	//polarity
		        {
			        if(sType == "E") {	//stroke
				        sValue = "+";
			        }
			        else {	//movement
				        sValue = "-";
			        }

			        break;
		        }
		        case "AS":
		        case "OA":
		        {
			        string all = GetAllValues(sVariableID);
			        string allPos = sTarget;

			        // When the target is not among GetAllValues, its middle two characters become
			        // "[xx]"; for example, "RI1601" yields "ri[xx]01".
			        if(all.IndexOf(sTarget) == -1) {
				        allPos = str1 + "[xx]" + str3;
			        }
			        sValue = allPos.ToLower();
			        break;
		        }
		        case "SC":		//soft close
		        case "SE":		//soft end
		        {
			        string all = GetAllValues(sVariableID);

			        // When the target is not among GetAllValues, its middle two digits are
			        // returned as a number, so "RI1601" gives "16"; when it is found, the result
			        // is "0".
			        if(all.IndexOf(sTarget) == -1) {
				        sValue = Convert.ToInt32(str2).ToString();
			        }
			        else {
				        sValue = "0";
			        }
			        break;
		        }
		        default:
		        {
			        break;
		        }
	        }
        }
        catch(System.Exception exc) {
	        // Short or non-numeric fields throw into this catch, which logs and leaves sValue as
	        // last assigned, usually empty.
	        Console.WriteLine("IND560 FormatLocalVariable98 " + exc.Message);
        }
    }


    /// <summary>
    /// Splits on commas into arrayList after clearing it. A null sData returns before the clear, so
    /// the list keeps its old contents. Empty fields between commas are kept and only an empty last
    /// field is dropped; for example, "a,,b," gives "a", "", "b".
    /// </summary>
    void FillArrayList(string sData, ref System.Collections.Specialized.StringCollection arrayList)
    {
        if(sData == null) {
	        return;
        }

        string strBuf;
        string strTemp = sData;

        arrayList.Clear();
        while(true) {
	        int iIndex = strTemp.IndexOf(',');
	        if(iIndex == -1) {
		        if(strTemp.Length > 0) {
			        arrayList.Add(strTemp);
		        }
		        break;
	        }
	        strBuf = strTemp.Substring(0, iIndex);
	        strTemp = strTemp.Remove(0, iIndex + 1);
	        arrayList.Add(strBuf);
        }
    }
}
#endregion
}
