/*
 * Sends framed commands to a connected device and reads back its replies, runs reset routines that
 * write default values into variables, and edits in-memory tables chosen by m_nLoadedTable.
 * SendData builds each frame, sets m_bWaitForResponse and passes the bytes to sendBytesHandler.
 * Login then pumps window messages until that flag drops and reads m_sRxResponse, so each command
 * must be answered before the next one is sent. Each reset reads an encrypted XML definition,
 * resolves variable names and writes their defaults through SetVariable, and posts progress
 * through productTalkHandler. InvokeFunction maps lower-cased function names onto these routines
 * and onto the table row editors.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Threading;
using System.Collections.Specialized;

using InsiteSecurity;

namespace Blade
{
    public partial class TerminalDataManager
    {
        #region Login Operation
        /// <summary>
        /// Fills the login dialog with names read from up to 20 user slots, then shows it. It
        /// checks the chosen name and password against the device and sends SWITCH. Every normal
        /// exit path sets m_bTerminalReady to true, and LoginCompleted ends true only after a
        /// SWITCH_ON reply.
        /// </summary>
        private void Login()
        {
            try
            {

                // sUserArray holds 20 entries, one for each slot the loop below can query, so
                // index i always refers to slot i+1 in the command strings.
                int i = 0, nCnt = 0;
                string[] sUserArray = new string[20];
                string sVar="";
                m_sUserName = "";
                m_sPassword = "";
                m_sRxResponse = "";

                frmLogin objLoginFrm = new frmLogin(true);
                objLoginFrm.SetParent(this);

                string sSendVar;
                // Slots are read in order, and the first slot that gives an empty reply or a
                // "000000" m_sRxSDVar ends the scan. Names in later slots are then never offered.
                for (i = 0; i < 20; i++)
                {
                    try
                    {
                        // The slot number is padded to two digits: i = 0 gives "xu0101" and i = 19
                        // gives "xu2001".
                        sSendVar = String.Format("xu{0:D2}01", i+1);
                        SendData(sSendVar, 1);
                        // SendData has just set m_bWaitForResponse to true, so this loop keeps the
                        // UI responsive through Application.DoEvents until the flag turns false.
                        // Only then is m_sRxResponse read.
                        while (m_bWaitForResponse)
                        {
                            Application.DoEvents();
                        }
                        m_sRxResponse = m_sRxResponse.Trim();
                        // A reply counts as a user name only when both checks pass. The trimmed
                        // text is stored under the same index as the slot, which later lets the
                        // name be mapped back to its slot number.
                        if (m_sRxSDVar != "000000" && m_sRxResponse != "")
                        {
                            sUserArray[i] = m_sRxResponse;
                            objLoginFrm.cbUserName.Items.Add(m_sRxResponse);
                            nCnt++;
                        }
                        else
                            break;
                        Thread.Sleep(100);
                        m_sRxResponse = "";
                    }
                    catch (Exception logEx)
                    {
                        // An exception in one slot shows a message and moves on to the next slot.
                        // In that case the sleep and the clearing of m_sRxResponse for that slot
                        // are skipped.
                        System.Windows.Forms.MessageBox.Show("Before ShowDialog :" + logEx.Message);
                    }

                }
                // With no users found, the method sets m_bTerminalReady again and returns.
                if (nCnt <= 0)
                {
                    productTalkHandler.Invoke(4, "No Users available for Login");
                    m_bTerminalReady = true;
                    return;
                }
                // Preselects the first user found, so the dialog opens with a name already chosen.
                if (objLoginFrm.cbUserName.Items.Count > 0)
                {
                    ((ComboBox)objLoginFrm.cbUserName).SelectedIndex = 0;
                }
                else
                {
                    LoginCompleted = false;
                    m_bTerminalReady = true;
                    return;
                }
                // ShowDialog blocks until the form closes. Any result other than OK ends the login
                // with LoginCompleted false and the terminal marked ready.
                DialogResult SelVal = objLoginFrm.ShowDialog();
                if (SelVal != System.Windows.Forms.DialogResult.OK)
                {
                    LoginCompleted = false;
                    m_bTerminalReady = true;
                    return;
                }
                // m_sUserName was cleared at the start of the method, so an empty value here means
                // no name was set while the dialog ran.
                if (m_sUserName != "")
                {
                    try
                    {
                        LoginCompleted = false;
                        // The name match ignores case. A slot whose name matches but whose
                        // password does not leaves the loop running, so a later slot with the same
                        // name can still succeed.
                        for (i = 0; i < nCnt; i++)
                        {
                            if (sUserArray[i] != null && sUserArray[i].ToUpper() == m_sUserName.ToUpper())
                            {
                                // The index of the matching entry is turned back into its slot
                                // number. A match at index 2 sends "xu0302", and then "xu0303"
                                // below.
                                sSendVar = String.Format("xu{0:D2}02", i + 1);
                                SendData(sSendVar, 1);
                                while (m_bWaitForResponse)
                                {
                                    Application.DoEvents();
                                }
                                // The reply to the "02" query is kept as the value that the
                                // password from the dialog is compared against.
                                sVar = m_sRxResponse;
                                sSendVar = String.Format("xu{0:D2}03", i + 1);
                                SendData(sSendVar, 1);
                                while (m_bWaitForResponse)
                                {
                                    Application.DoEvents();
                                }
                                System.Convert.ToByte(m_sRxResponse, 10);
                                Thread.Sleep(100);
                                // The password is also compared without regard to case. If no slot
                                // matches the name, or the password differs, LoginCompleted stays
                                // false and no message is shown.
                                if (sVar.ToUpper() == m_sPassword.ToUpper())
                                {
                                    // SWITCH is sent only after the password matches. The reply
                                    // must be exactly "SWITCH_ON", with no trimming, for
                                    // LoginCompleted to become true.
                                    sSendVar = "SWITCH";
                                    SendData(sSendVar, 1);
                                    while (m_bWaitForResponse)
                                    {
                                        Application.DoEvents();
                                    }
                                    Thread.Sleep(100);
                                    if (m_sRxResponse == "SWITCH_ON")
                                    {
                                        LoginCompleted = true;
                                        productTalkHandler.Invoke(2, "1846");
                                    }
                                    else
                                    {
                                        LoginCompleted = false;
                                        productTalkHandler.Invoke(1, "1847");
                                    }
                                    // Leaves the slot loop after the first slot whose password
                                    // matched, whatever the SWITCH reply was.
                                    break;
                                }
                            }

                        }
                    }
                    catch (Exception logEx)
                    {
                        System.Windows.Forms.MessageBox.Show("After show : " + logEx.Message);
                    }

                }
                else
                {
                    LoginCompleted = false;
                    productTalkHandler.Invoke(4, "Login Failed");
                }
                m_bTerminalReady = true;
            }
            catch (Exception enew)
            {
                Console.WriteLine("Login : "+enew.Message);
            }

        }
        #endregion

        #region SendData function for 30 series protocol
        /// <summary>
        /// Builds one frame: five 0xFF bytes, 0x02 at index 5, a length byte at 6, 0x01 at 7,
        /// byReadWrite at 8, the command text from index 9, then one checksum byte. For "SWITCH"
        /// with byReadWrite 1, the length byte is 6 + 2 = 8, the text fills indexes 9 to 14, the
        /// checksum sits at 15 and the packet is 16 bytes long.
        /// </summary>
        private void SendData(string sData, byte byReadWrite)
        {

            // The buffer is fixed at 50 bytes. Nine header bytes plus the text plus the checksum
            // must fit, so sData can be at most 40 characters; longer text makes the index run
            // past 49 and throws.
            byte [] byRawData = new byte[50];
            

            int nCnt,nInd;
            byte byCheckSum = 0;
            //Msb setting
            for (nCnt = 0; nCnt < 5; nCnt++)
                byRawData[nCnt] = 0xFF;

            // Starts with Stx
            byRawData[5]=0x02;
            // Target device
            byRawData[7]=0x01;
            // read/write value
            byRawData[8]=byReadWrite;
            
            // nInd ends one past the last text byte, which makes it the checksum position and also
            // the final frame length minus one.
            nInd=9;
            for(nCnt=0;nCnt<sData.Length;nCnt++)
            {
                // Each char becomes a single byte, so the command text is expected to use
                // single-byte characters only.
                byRawData[nInd] = (byte)sData[nCnt];
                nInd++;
            }

            //Command Length
            byRawData[6]= (byte)(nCnt+2);
            
            // The checksum adds up indexes 6 through the last text byte; the 0xFF preamble and the
            // 0x02 at index 5 are left out. The byte stored is the negated sum, so adding those
            // bytes and the checksum gives 0 modulo 256.
            for (nCnt = 6; nCnt < nInd; nCnt++)
            {
                byCheckSum += byRawData[nCnt];
            }
            //CheckSum to be calculated and negated
            byRawData[nInd] = (byte)(0 - byCheckSum);

            // The packet is trimmed to exactly nInd + 1 bytes, so the unused tail of the 50-byte
            // buffer is never sent.
            byte[] tcpPacket = new byte[nInd+1];

            for(nCnt=0;nCnt<=nInd;nCnt++)
            {
                tcpPacket[nCnt] = byRawData[nCnt];
            }
            // The flag is raised before the bytes go out, so a reply cannot arrive before the
            // caller starts waiting on it.
            m_bWaitForResponse = true;
           if (sendBytesHandler != null)
                sendBytesHandler(tcpPacket, tcpPacket.Length);

        }

        #endregion

        #region User Interactive Functions
        // Disconnects the connection with devices
        public bool DisconnectFromTerminal()
        {
            // Closes the ODBC connection opened by AfterTerminalConnect and returns true in every
            // case.
            CloseODBCConnection();
            return true;
        }


        /// <summary>
        /// Writes default values into every variable of the "Scale" group for one scale position.
        /// The position replaces m_sReplaceVariable in each variable name of a repeated group. It
        /// returns false on the first failed write or on any exception; writes already made stay in
        /// place.
        /// </summary>
        public bool ResetScale(int nScalePos)
        {
            try
            {
                DataSet xmldataset = new DataSet();
                // The reset definition is read from the encrypted m_sResetXMLFile on every call.
                // It must contain Group, VarGroup and Variable tables, because a missing table
                // gives a null DataTable and the exception path returns false.
                SecurityUtils.DecryptFile(xmldataset, m_sResetXMLFile);


                DataTable GroupTable = xmldataset.Tables["Group"];
                DataTable VarGroupTable = xmldataset.Tables["VarGroup"];
                DataTable VariableTable = xmldataset.Tables["Variable"];

                string sExpr = "Name = 'Scale'";
                // Only the first group named "Scale" is used, even if the XML contains several.
                DataRow[] foundRows = GroupTable.Select(sExpr);

                // A missing group or one with no VarGroup rows counts as success, because there is
                // nothing to reset.
                if (foundRows == null || foundRows.Length <= 0)
                    return true;

                sExpr = "Group_Id = " + foundRows[0]["Group_Id"];

                foundRows = VarGroupTable.Select(sExpr);

                if (foundRows == null || foundRows.Length <= 0)
                    return true;

                string sInstant;
                string sVarID;
                string sVarNewID;
                string sVarValue;
       
                // The position is padded to two digits, so nScalePos 3 becomes "03" and 12 becomes
                // "12".
                string sScalePosition = nScalePos.ToString("D2");
    
                
                int nRepeat;
                int nRepeatIndex;
                DataRow[] VariableRows;
                int nPosVar;

                for (nRepeatIndex = 0; nRepeatIndex < foundRows.Length; nRepeatIndex++)
                {
                    // An Instance of "NA" marks a group that is not repeated. Any other value must
                    // parse as an integer, otherwise Convert.ToInt32 throws and the method returns
                    // false.
                    sInstant = foundRows[nRepeatIndex]["Instance"].ToString();

                    if (sInstant == "NA")
                        nRepeat = 0;
                    else
                        nRepeat = System.Convert.ToInt32(sInstant);

                    sExpr = "VarGroup_Id = " + foundRows[nRepeatIndex]["VarGroup_Id"];

                    VariableRows = VariableTable.Select(sExpr);

                    if (VariableRows == null || VariableRows.Length <= 0)
                        continue;

                    for (nPosVar = 0; nPosVar < VariableRows.Length; nPosVar++)
                    {
                        sVarID = VariableRows[nPosVar]["Variable_Text"].ToString();
                        if (nRepeat != 0)
                        {
                            // For a repeated group only the named position is written: with
                            // position "03", every occurrence of m_sReplaceVariable in the name
                            // becomes "03". The instance count itself is used only to tell whether
                            // the group repeats.
                            sVarNewID = sVarID.Replace(m_sReplaceVariable,sScalePosition);
                        }
                        else
                        {
                            sVarNewID = sVarID;
                        }
                        // GetDefaultValue is asked for the default of the already resolved name,
                        // so each position's own default is looked up.
                        sVarValue = GetDefaultValue(sVarNewID,0);

                        // Stops on the first failed write. Variables later in the list, and later
                        // groups, are left untouched.
                        if (SetVariable(sVarNewID, sVarValue) == false)
                        {
                            return false;
                        }

                    }
                }
            }
    		catch(Exception e1)
    		{
    		    // Parse errors, missing tables and columns, and decrypt failures all end up here
    		    // and give false.
    		    System.Console.WriteLine("IND780  ResetScale(int nScalePos) " + e1.Message);
    		    return false;
    		}
    		return true;
    	}
    
    	/// <summary>
    	/// Builds a comma-separated instruction such as "VALUE,Continue,1779" and hands it to
    	/// productTalkHandler under code 13, the code shared with the ENABLE and VISIBLE messages
    	/// below.
    	/// </summary>
    	private void SetControlValue(string sControl, string sValue)
      	{
      	    string sData = "VALUE" + "," + sControl + "," + sValue;
      	    productTalkHandler.Invoke(13, sData );
      	}
      
      
      	private void SetControlEnable(string sControl, bool bEnable)
      	{
      	    // The bool is written in its .NET text form, so SetControlEnable("x", true) sends
      	    // "ENABLE,x,True".
      	    string sData = "ENABLE" + "," + sControl + "," + bEnable;
      	    productTalkHandler.Invoke(13, sData );
      	}
      
      	private void SetControlVisible(string sControl, bool bVisible)
      	{
      	    string sData = "VISIBLE" + "," + sControl + "," + bVisible;
      	    productTalkHandler.Invoke(13, sData );
      	}
      
      	/// <summary>
      	/// Resets every variable of the named group in the same way ResetScale does, except that a
      	/// repeated group is written once for each instance from 1 up to its Instance count. The
      	/// return values and the early exit on the first failed write match ResetScale.
      	/// </summary>
      	private bool ResetNode(string sNode)
      	{
      	    try
      	    {
                DataSet xmldataset = new DataSet();
                SecurityUtils.DecryptFile(xmldataset, m_sResetXMLFile);

                DataTable GroupTable = xmldataset.Tables["Group"];
                DataTable VarGroupTable = xmldataset.Tables["VarGroup"];
                DataTable VariableTable = xmldataset.Tables["Variable"];

                // The node name is placed between single quotes inside a DataTable filter
                // expression. The callers in this document pass only fixed names.
                string sExpr = "Name = '" + sNode+"'";
                DataRow[] foundRows = GroupTable.Select(sExpr);

                if (foundRows == null || foundRows.Length <= 0)
                    return true;

                sExpr = "Group_Id = " + foundRows[0]["Group_Id"];

                foundRows = VarGroupTable.Select(sExpr);

                if (foundRows == null || foundRows.Length <= 0)
                    return true;

                string sInstant;
                string sVarID;
                string sVarNewID;
                string sScalePosition;
                string sVarValue;
                int nRepeat;
                int nRepeatIndex;
                DataRow[] VariableRows;
                int nPosVar,nScalePosIndex;

                for (nRepeatIndex = 0; nRepeatIndex < foundRows.Length; nRepeatIndex++)
                {
                    sInstant = foundRows[nRepeatIndex]["Instance"].ToString();

                    if (sInstant == "NA")
                        nRepeat = 0;
                    else
                        nRepeat = System.Convert.ToInt32(sInstant);

                    sExpr = "VarGroup_Id = " + foundRows[nRepeatIndex]["VarGroup_Id"];

                    VariableRows = VariableTable.Select(sExpr);

                    if (VariableRows == null || VariableRows.Length <= 0)
                        continue;

                    for (nPosVar = 0; nPosVar < VariableRows.Length; nPosVar++)
                    {
                        sVarID = VariableRows[nPosVar]["Variable_Text"].ToString();
                        if (nRepeat == 0)
                        {
                            sVarValue = GetDefaultValue(sVarID, 0);
                            if (SetVariable(sVarID, sVarValue) == false)
                                return false;
                        }
                        else
                        {
                            // An Instance of "3" expands one variable name into three, with the
                            // placeholder replaced by "01", "02" and "03" in turn. An Instance of
                            // 0 or less was already routed to the plain branch or writes nothing.
                            for (nScalePosIndex = 1; nScalePosIndex <= nRepeat; nScalePosIndex++)
                            {
                                sScalePosition = nScalePosIndex.ToString("D2");
                                sVarNewID = sVarID.Replace(m_sReplaceVariable, sScalePosition);
                                sVarValue = GetDefaultValue(sVarNewID, 0);

                                if (SetVariable(sVarNewID, sVarValue) == false)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
		}
    		catch(Exception e1)
    		{
    		    System.Console.WriteLine("IND780 ResetNode "+e1.Message);
    		    return false;
    		}
    		return true;
	    }
        
        /// <summary>
        /// Runs the "Application" reset between two status updates on the Continue control. It
        /// posts "1779" first and hides btnOk, then posts a success or failure code that depends on
        /// the result. btnOk is not shown again here.
        /// </summary>
        public bool ResetApplication()
        {
            bool bRetStat = true;
            
            // The starting status goes out before the reset runs, so the UI receives it while
            // variables are still being written.
            SetControlValue("Continue", "1779");
            SetControlVisible("btnOk", false);
            
            try
            {
        	    // ResetNode catches its own exceptions and returns false, so a failure normally
        	    // arrives here as a return value.
        	    bRetStat = ResetNode("Application");
        	}
            catch(Exception e1)
            {
                System.Console.WriteLine("IND780  ResetApplication "+e1.Message);
                bRetStat = false;
            }
            
            // Only the code posted to Continue differs between the outcomes; the value returned is
            // the result of ResetNode.
            if(bRetStat == false)
            {
                SetControlValue("Continue", "1742");
            }
            else
            {
                SetControlValue("Continue", "1741");
            }
            
            return bRetStat;
        }
        
        /// <summary>
        /// Works like ResetApplication but resets the "Terminal" node and posts the status codes
        /// for that node.
        /// </summary>
        public bool ResetTerminal()
        {
            bool bRetStat = true;
            
            SetControlValue("Continue", "1779");
            SetControlVisible("btnOk",false);
            
            try
            {
        	    bRetStat = ResetNode("Terminal");
        	}
            catch(Exception e1)
            {
                System.Console.WriteLine("IND780  ResetTerminal "+e1.Message);
                bRetStat = false;
            }
            
            if(bRetStat == false)
            {
                SetControlValue("Continue", "1745");
            }
            else
            {
                SetControlValue("Continue", "1744");
            }
            
            return bRetStat;
        }
        
        /// <summary>
        /// Works like ResetApplication but resets the "Communication" node and posts the status
        /// codes for that node.
        /// </summary>
        public bool ResetCommunication()
        {
            bool bRetStat = true;
            
            SetControlValue("Continue", "1779");
            SetControlVisible("btnOk",false);            

            try
            {
        	    bRetStat = ResetNode("Communication");
        	}
            catch(Exception e1)
            {
                System.Console.WriteLine("IND780  ResetCommunication "+e1.Message);
                bRetStat = false;
            }
            
            if(bRetStat == false)
            {
                SetControlValue("Continue", "1748");
            }
            else
            {
                SetControlValue("Continue", "1747");
            }
            
            return bRetStat;
        }
        /// <summary>
        /// Works like ResetApplication but resets the "Maintenance" node and posts the status codes
        /// for that node.
        /// </summary>
        public bool ResetMaintenance()
        {
            bool bRetStat = true;
            
            SetControlValue("Continue", "1779");            
            SetControlVisible("btnOk",false);
            
            try
            {
        	    bRetStat = ResetNode("Maintenance");
        	}
            catch(Exception e1)
            {
                System.Console.WriteLine("IND780  ResetMaintenance "+e1.Message);
                bRetStat = false;
            }
            
            if(bRetStat == false)
            {
                SetControlValue("Continue", "1751");
            }
            else
            {
                SetControlValue("Continue", "1750");
            }
            
            return bRetStat;
        }
        /// <summary>
        /// Resets scale positions 1 to 5, then the Application, Terminal, Communication and
        /// Maintenance nodes, in that order. It stops at the first failure and posts "1754". Resets
        /// that already ran are not undone, so a failure at Terminal leaves the scales and
        /// Application already at their defaults.
        /// </summary>
        public bool ResetAll()
        {
            bool bRetStat = true;
            SetControlValue("Continue", "1779");
            SetControlVisible("btnOk",false);

            try
            {
                int nScalePosIndex;
                // The number of scale positions is fixed at five here, whatever the XML defines.
                for (nScalePosIndex = 1; nScalePosIndex <= 5; nScalePosIndex++)
                {
                    bRetStat = ResetScale(nScalePosIndex);
                    if (bRetStat == false)
                    {
                        SetControlValue("Continue", "1754");
                        return false;
                    }
                }
                // The order of the node resets decides which of them have already run when a later
                // one fails.
                bRetStat = ResetNode("Application");
                if (bRetStat == false)
                {
                    SetControlValue("Continue", "1754");
                    return false;
                }
                bRetStat = ResetNode("Terminal");
                if (bRetStat == false)
                {
                    SetControlValue("Continue", "1754");
                    return false;
                }

                bRetStat = ResetNode("Communication");
                if (bRetStat == false)
                {
                    SetControlValue("Continue", "1754");
                    return false;
                }

                bRetStat = ResetNode("Maintenance");
                if (bRetStat == false)
                {
                    SetControlValue("Continue", "1754");
                    return false;
                }

            }
            catch (Exception eall)
            {
                System.Console.WriteLine("IND780  ResetAll " + eall.Message);
                bRetStat = false;
            }
            // Reached on normal completion or after an exception; the exception path always gives
            // false and posts "1754".
            if (bRetStat == false)
            {
                SetControlValue("Continue", "1754");
            }
            else
            {
                SetControlValue("Continue", "1753");
            }
            return bRetStat;
        }
         

      /// <summary>
      /// Writes defaults into the variables "kh0105" to "kh0119", 15 in all, and ignores any failed
      /// write.
      /// </summary>
      private void LoadDefaultSoftKeys()
      {
            string strSoftKey, strDefaultValue;

            strSoftKey = "kh01";

            // The "kh01" prefix gets a two-digit counter: 5 gives "kh0105" and 19 gives "kh0119".
            for (int nCnt = 5; nCnt <= 19; nCnt++)
            {
                string SoftKeyID;
                SoftKeyID = strSoftKey + nCnt.ToString("D2");
                strDefaultValue = GetDefaultValue(SoftKeyID,0);
                // The result of SetVariable is discarded, so one failed key does not stop the
                // rest.
                SetVariable(SoftKeyID, strDefaultValue);
            }
      }

      /// <summary>
      /// Dispatches a function name, ignoring case, to its handler and returns true unless a
      /// handler that reports a result fails. Only clearvalues, resetapplication, addnewrecord,
      /// insertatrecord and verifyuserinfo pass their own result back. A null sFunc throws at
      /// ToLower, because nothing here catches it.
      /// </summary>
      public bool InvokeFunction(string sFunc, StringCollection sCol)
      {
            switch (sFunc.ToLower())
            {
                case "loaddefaultsoftkeys":
                    LoadDefaultSoftKeys();
                    break;
                case "clearvalues":
                    // A null argument list makes clearvalues a no-op that reports success.
                    if (sCol == null) return true;
                    return ClearValues(sCol);
                case "resetapplication":
                    return ResetApplication();
                case "resetterminal":
                    // The result of the reset is dropped, so this call always returns true; the
                    // outcome reaches the UI only through the status code posted to Continue.
                    ResetTerminal();
                    break;
                case "resetcommunication":
                    ResetCommunication();
                    break;
                case "resetmaintenance":
                    ResetMaintenance();
                    break;
                case "resetscale":
                    // Only a missing argument list, or one with a count other than 1, returns
                    // false. A non-numeric argument makes Convert.ToInt32 throw out of
                    // InvokeFunction, since the parse runs outside ResetScale's try block.
                    if (sCol == null || sCol.Count != 1) return false;
                    ResetScale(System.Convert.ToInt32(sCol[0]));
                    break;
                case "resetall":
                    ResetAll();
                    break;
                case "resetmaintenancelog":
                    ResetMaintenanceLog();
                    break;
                case "resetalibi":
                    ResetAlibi();
                    break;
                case "addnewrecord":
                    return AddNewRecord(sCol);
                case "insertatrecord":
                    return InsertAtRecord(sCol);
                case "deletetablerow":
                    DeleteTableRow(sCol);
                    break;
                case "verifyuserinfo":
                    return VerifyUserInfo(sCol);
                // An unknown name is only logged, and the method still returns true.
                default:
                    System.Console.WriteLine("IND310 InvokeFunction Specified Function not found");
                    break;
            }
            return true;
        }

        #endregion

        #region Maintenance Log and Alibi Log
        /// <summary>
        /// Makes sure the maintenance log table exists, asks the user to confirm, and on Yes
        /// empties the table and saves it through UpdateTable. Choosing No or having a null table
        /// changes nothing.
        /// </summary>
        public void ResetMaintenanceLog()
        {
            CreateMaintLogTable();
            if (m_MaintLog != null)
            {
                string strMsg = "Do you want to reset Maintenance Log?";
                DialogResult dRes = MessageBox.Show(strMsg, "Insite", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dRes == DialogResult.Yes)
                {
                    // Rows.Clear removes the rows outright instead of marking them Deleted.
                    m_MaintLog.Rows.Clear();
                    // m_nLoadedTable is switched before UpdateTable runs, so the loaded-table
                    // selection used by the row editors now points at the cleared log.
                    m_nLoadedTable = SABRETABLES.TABLE_MAINTENANCELOG;
                    UpdateTable("");

                }
            }
        }

        /// <summary>
        /// Same confirm-and-clear sequence as ResetMaintenanceLog, applied to the alibi table.
        /// </summary>
        public void ResetAlibi()
        {
            CreateAlibiTable();
            if (m_AlibiTable != null)
            {
                string strMsg = "Do you want to reset Alibi?";
                DialogResult dRes = MessageBox.Show(strMsg, "Insite", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dRes == DialogResult.Yes)
                {
                    m_AlibiTable.Rows.Clear();
                    m_nLoadedTable = SABRETABLES.TABLE_ALIBITABLE;
                    UpdateTable("");

                }
            }
        }
        #endregion

        /// <summary>
        /// Marks the row at the index given by the single parameter as deleted, in whichever table
        /// m_nLoadedTable selects. A wrong parameter count, a null table or a table with no case
        /// here does nothing. A bad index or a non-numeric value is only logged.
        /// </summary>
        private void DeleteTableRow(StringCollection strParams)
        {
            try
            {
                if (strParams == null || strParams.Count != 1)
                    return;
                // The parameter is a zero-based row position, so "0" deletes the first row.
                int nValue = System.Convert.ToInt32(strParams[0]);
                switch (m_nLoadedTable)
                {
                    case SABRETABLES.TABLE_CALTEST1:
                        if (m_CalTest1Table != null)
                        {
                            // DataRow.Delete removes a row added since the last AcceptChanges. A
                            // row loaded earlier stays in Rows in the Deleted state, so later
                            // positions do not shift until the changes are accepted.
                            m_CalTest1Table.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_CALTEST2:
                        if (m_CalTest2Table != null)
                        {
                            m_CalTest2Table.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_A1TABLE:
                        if (m_A1Table != null)
                        {
                            m_A1Table.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_CONNECTIONS:
                        if (m_ConnTable != null)
                        {
                            m_ConnTable.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_A2TABLE:
                        if (m_A2Table != null)
                        {
                            m_A2Table.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_A3TABLE:
                        if (m_A3Table != null)
                        {
                            m_A3Table.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_A4TABLE:
                        if (m_A4Table != null)
                        {
                            m_A4Table.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_INDEXTABLE:
                        if (m_IndexTable != null)
                        {
                            m_IndexTable.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_VEHICLETABLE:
                        if (m_VehicleTable != null)
                        {
                            m_VehicleTable.Rows[nValue].Delete();
                        }
                        break;
                    case SABRETABLES.TABLE_TEMPORARYTABLE:
                        if (m_TemporaryTable != null)
                        {
                            m_TemporaryTable.Rows[nValue].Delete();
                        }
                        break;


                }
            }
            catch (Exception etable)
            {
                System.Console.WriteLine(" IND310 DeleteTableRow " + etable.Message);
            }
        }

        /// <summary>
        /// Appends a row built from strParams to the table selected by m_nLoadedTable. The expected
        /// parameter count depends on the table. It returns false on a null table, a wrong count,
        /// an empty required field or any exception. A table with no case here adds nothing and
        /// returns true.
        /// </summary>
        private bool AddNewRecord(StringCollection strParams)
        {
            try
            {
                DataRow dRow;
                switch (m_nLoadedTable)
                {
                    case SABRETABLES.TABLE_CALTEST1:
                        // A null strParams throws on .Count, and the catch below turns that into
                        // false, unless the table is null, in which case the check stops first.
                        if (m_CalTest1Table == null || strParams.Count != 3)
                            return false;
                        // NewRow only creates a detached row, so returning false after it leaves
                        // the table unchanged.
                        dRow = m_CalTest1Table.NewRow();
                        if (strParams[0].Length <= 0 ||
                            strParams[1].Length <= 0 ||
                            strParams[2].Length <= 0)
                            return false;
                        dRow["id"] = strParams[0];
                        dRow[CALTESTTABLE_TESTLOAD] = strParams[1];
                        dRow[CALTESTTABLE_TOLERANCE] = strParams[2];
                        // CalTest1 rows are stamped with scale 1 and CalTest2 rows with scale 2,
                        // which keeps the two tables' rows apart.
                        dRow["scale"] = 1;

                        // Rows.Add enforces the table's constraints, so a duplicate key throws and
                        // the method returns false.
                        m_CalTest1Table.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_CALTEST2:
                        if (m_CalTest2Table == null || strParams.Count != 3)
                            return false;

                        dRow = m_CalTest2Table.NewRow();

                        if (strParams[0].Length <= 0 ||
                            strParams[1].Length <= 0 ||
                            strParams[2].Length <= 0)
                            return false;

                        dRow["id"] = strParams[0];
                        dRow[CALTESTTABLE_TESTLOAD] = strParams[1];
                        dRow[CALTESTTABLE_TOLERANCE] = strParams[2];
                        dRow["scale"] = 2;


                        m_CalTest2Table.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_A1TABLE:
                        if (m_A1Table == null || strParams.Count != 5)
                            return false;

                        dRow = m_A1Table.NewRow();

                        // strParams[0] is read but not used when appending. It carries the
                        // position in the matching InsertAtRecord layout, so for A1 the list
                        // {"0","7","S7","Desc","0"} stores id "7".
                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A1TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];


                        m_A1Table.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_CONNECTIONS:
                        if (m_ConnTable == null || strParams.Count != 2)
                            return false;

                        dRow = m_ConnTable.NewRow();

                        // Connection rows are not checked for empty values. The two raw parameters
                        // are stored as given, and each is paired with a display text looked up
                        // from the list returned by GetAllValues for that field.
                        dRow[CONNTABLE_COMPORTNO] = strParams[0];
                        dRow[CONNTABLE_ASSNNO] = strParams[1];

                        // The lookup lists are fetched again for every new connection row.
                        string dCombo = GetAllValues("90PORTNO");
                        dRow[CONNTABLE_COMPORT] = GetShDataDisplayValue(dCombo, strParams[0]);
                        dCombo = GetAllValues("90ASSIGNMENTNO");
                        dRow[CONNTABLE_ASSN] = GetShDataDisplayValue(dCombo, strParams[1]);


                        m_ConnTable.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_A2TABLE:
                        if (m_A2Table == null || strParams.Count != 5)
                            return false;

                        dRow = m_A2Table.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A2TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];

                        m_A2Table.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_A3TABLE:
                        if (m_A3Table == null || strParams.Count != 5)
                            return false;

                        dRow = m_A3Table.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A3TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];

                        m_A3Table.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_A4TABLE:
                        if (m_A4Table == null || strParams.Count != 5)
                            return false;

                        dRow = m_A4Table.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A4TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];

                        m_A4Table.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_INDEXTABLE:
                        if (m_IndexTable == null || strParams.Count != 7)
                            return false;

                        dRow = m_IndexTable.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow[INDEXTABLE_INDEXID] = strParams[1];
                        dRow["vehicleID"] = strParams[2];
                        dRow[INDEXTABLE_A1ID] = strParams[3];
                        dRow[INDEXTABLE_A2ID] = strParams[4];
                        dRow[INDEXTABLE_A3ID] = strParams[5];
                        dRow["total"] = strParams[6];

                        m_IndexTable.Rows.Add(dRow);

                        break;
                    case SABRETABLES.TABLE_VEHICLETABLE:
                        if (m_VehicleTable == null || strParams.Count != 9)
                            return false;

                        dRow = m_VehicleTable.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow["vehicleID"] = strParams[2];
                        dRow["description"] = strParams[3];
                        dRow["tare"] = strParams[4];
                        dRow["unit"] = strParams[5];
                        dRow["savedate"] = strParams[6];
                        dRow["savetime"] = strParams[7];
                        dRow["total"] = strParams[8];

                        m_VehicleTable.Rows.Add(dRow);

                        break;

                    case SABRETABLES.TABLE_TEMPORARYTABLE:
                        if (m_TemporaryTable == null || strParams.Count != 12)
                            return false;

                        dRow = m_TemporaryTable.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow["vehicleID"] = strParams[2];
                        dRow["description"] = strParams[3];
                        dRow["tare"] = strParams[4];
                        dRow["unit"] = strParams[5];
                        dRow["savedate"] = strParams[6];
                        dRow["savetime"] = strParams[7];

                        dRow[TEMPORARYTABLE_A1] = strParams[8];
                        dRow[TEMPORARYTABLE_A2] = strParams[9];
                        dRow[TEMPORARYTABLE_A3] = strParams[10];
                        dRow[TEMPORARYTABLE_A4] = strParams[11];

                        m_TemporaryTable.Rows.Add(dRow);

                        break;

                }
            }
            catch (Exception e1)
            {
                // Covers conversion errors when a string is put into a typed column, constraint
                // errors from Rows.Add and a null strParams.
                System.Console.WriteLine("IND310 AddNewRecord " + e1.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Inserts a row at a position instead of appending it. It uses the same parameter layouts
        /// as AddNewRecord, with strParams[0] read as the target index. Negative positions are
        /// raised to 0, and a non-numeric position throws and gives false. TABLE_CONNECTIONS and
        /// any table with no case here add nothing and still return true.
        /// </summary>
        private bool InsertAtRecord(StringCollection strParams)
        {
            try
            {
                DataRow dRow;
                int nValue;
                switch (m_nLoadedTable)
                {
                    case SABRETABLES.TABLE_CALTEST1:
                        if (m_CalTest1Table == null || strParams.Count != 3)
                            return false;
                        // For CalTest tables the same first value is both the position and the id:
                        // {"2","50","0.1"} inserts a row with id "2" at index 2.
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow = m_CalTest1Table.NewRow();
                        if (strParams[0].Length <= 0 ||
                            strParams[1].Length <= 0 ||
                            strParams[2].Length <= 0)
                            return false;
                        dRow["id"] = strParams[0];
                        dRow[CALTESTTABLE_TESTLOAD] = strParams[1];
                        dRow[CALTESTTABLE_TOLERANCE] = strParams[2];
                        dRow["scale"] = 1;

                        // DataRowCollection.InsertAt puts a row whose position is past the end at
                        // the end of the table, so large positions append.
                        m_CalTest1Table.Rows.InsertAt(dRow, nValue);

                        break;
                    case SABRETABLES.TABLE_CALTEST2:
                        if (m_CalTest2Table == null || strParams.Count != 3)
                            return false;
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow = m_CalTest2Table.NewRow();

                        if (strParams[0].Length <= 0 ||
                            strParams[1].Length <= 0 ||
                            strParams[2].Length <= 0)
                            return false;

                        dRow["id"] = strParams[0];
                        dRow[CALTESTTABLE_TESTLOAD] = strParams[1];
                        dRow[CALTESTTABLE_TOLERANCE] = strParams[2];
                        dRow["scale"] = 2;


                        m_CalTest2Table.Rows.InsertAt(dRow,nValue);

                        break;
                    case SABRETABLES.TABLE_A1TABLE:
                        if (m_A1Table == null || strParams.Count != 5)
                            return false;
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow = m_A1Table.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A1TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];


                        m_A1Table.Rows.InsertAt(dRow,nValue);

                        break; 
                    case SABRETABLES.TABLE_A2TABLE:
                        if (m_A2Table == null || strParams.Count != 5)
                            return false;
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow = m_A2Table.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A2TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];

                        m_A2Table.Rows.InsertAt(dRow, nValue);

                        break;
                    case SABRETABLES.TABLE_A3TABLE:
                        if (m_A3Table == null || strParams.Count != 5)
                            return false;
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow = m_A3Table.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A3TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];

                        m_A3Table.Rows.InsertAt(dRow, nValue);

                        break;
                    case SABRETABLES.TABLE_A4TABLE:
                        if (m_A4Table == null || strParams.Count != 5)
                            return false;
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow = m_A4Table.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow["id"] = strParams[1];
                        dRow[A4TABLE_SHORTID] = strParams[2];
                        dRow["description1"] = strParams[3];
                        dRow["total"] = strParams[4];

                        m_A4Table.Rows.InsertAt(dRow, nValue);

                        break;
                    case SABRETABLES.TABLE_INDEXTABLE:
                        if (m_IndexTable == null || strParams.Count != 7)
                            return false;
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow = m_IndexTable.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;

                        dRow[INDEXTABLE_INDEXID] = strParams[1];
                        dRow["vehicleID"] = strParams[2];
                        dRow[INDEXTABLE_A1ID] = strParams[3];
                        dRow[INDEXTABLE_A2ID] = strParams[4];
                        dRow[INDEXTABLE_A3ID] = strParams[5];
                        dRow["total"] = strParams[6];

                        m_IndexTable.Rows.InsertAt(dRow, nValue);

                        break;
                    case SABRETABLES.TABLE_VEHICLETABLE:
                        if (m_VehicleTable == null || strParams.Count != 9)
                            return false;
                        dRow = m_VehicleTable.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;
                        // Here the position is parsed after the id check rather than before it. A
                        // failure gives the same false result in either order.
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow["id"] = strParams[1];
                        dRow["vehicleID"] = strParams[2];
                        dRow["description"] = strParams[3];
                        dRow["tare"] = strParams[4];
                        dRow["unit"] = strParams[5];
                        dRow["savedate"] = strParams[6];
                        dRow["savetime"] = strParams[7];
                        dRow["total"] = strParams[8];

                        m_VehicleTable.Rows.InsertAt(dRow, nValue);

                        break;

                    case SABRETABLES.TABLE_TEMPORARYTABLE:
                        if (m_TemporaryTable == null || strParams.Count != 12)
                            return false;

                        dRow = m_TemporaryTable.NewRow();

                        if (strParams[1].Length <= 0)
                            return false;
                        nValue = System.Convert.ToInt32(strParams[0]);
                        if (nValue < 0)
                            nValue = 0;
                        dRow["id"] = strParams[1];
                        dRow["vehicleID"] = strParams[2];
                        dRow["description"] = strParams[3];
                        dRow["tare"] = strParams[4];
                        dRow["unit"] = strParams[5];
                        dRow["savedate"] = strParams[6];
                        dRow["savetime"] = strParams[7];

                        dRow[TEMPORARYTABLE_A1] = strParams[8];
                        dRow[TEMPORARYTABLE_A2] = strParams[9];
                        dRow[TEMPORARYTABLE_A3] = strParams[10];
                        dRow[TEMPORARYTABLE_A4] = strParams[11];

                        m_TemporaryTable.Rows.InsertAt(dRow, nValue);

                        break;

                }
            }
            catch (Exception e1)
            {
                // Every failure here gives false without changing the table.
                System.Console.WriteLine("IND310 AddNewRecord " + e1.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the pending update values and only then opens the ODBC connection, which
        /// DisconnectFromTerminal closes again.
        /// </summary>
        public void AfterTerminalConnect()
      {
      	ClearUpdateValues();
      	CreateODBCConnection();
      }
    }
}
