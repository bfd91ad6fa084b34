/*
 * Keeps a local table of terminal variable values, sends changes to the connected device as WRITE
 * commands, and resets groups of configuration variables to their defaults. UpdateValue records
 * each change in m_dtUpdate and, when the device is connected and logged in, passes it to
 * SendDataToDevice. SendDataToDevice blocks on m_bWaitForResponse until the flag is cleared, for
 * example by DisconnectFromTerminal. The Reset methods read the variable lists for a group from
 * the decrypted reset XML, write each default through SetVariable, and report progress to the UI
 * as control messages through productTalkHandler. The rest checks user, communication and discrete
 * I/O settings before storing them, and keeps the per-scale CalFree tables and their averaged
 * rated output.
 */
using System;
using System.Collections.Generic;

using System.Collections.Specialized;

using System.Windows.Forms;
using System.Data;
using System.Threading;

using InsiteSecurity;
namespace Blade
{

public partial class InSiteTerminal
{
    /// <summary>
    /// Reports m_bIsModified. UpdateValue sets it on every call, whether or not the value actually
    /// changed, and nothing here clears it.
    /// </summary>
    public bool IsDataModified()
    {
        return m_bIsModified;
    }

    /// <summary>
    /// Decides whether a variable may be written to the device. IDs whose first two characters are
    /// 99, 98, 97 or 90 are refused, and so are the two listed IDs. The ID must be at least two
    /// characters long, or Substring throws.
    /// </summary>
    private bool TerminalWriteAllowed(string sVariableID)
    {
        //sometimes the device sends reply with lower case letters, for this the below mentioned statement is added
        sVariableID = sVariableID.ToUpper();

        string sTemp = sVariableID.Substring(0, 2);
        if (sTemp == "99" || sTemp == "98" || sTemp == "97" || sTemp == "90")
        {
            return false;
        }

        switch (sVariableID)
        {
            case "CS0101":
            case "PL0102":
                return false;
        }
        return true;
    }

    /// <summary>
    /// Writes a fixed line to the console and has no other effect.
    /// </summary>
    public void TestingProduct()
    {
        Console.WriteLine("Inside IND560");
    }

    /// <summary>
    /// Plain read/write wrapper around m_bTerminalReady; no other logic depends on it in this part
    /// of the class.
    /// </summary>
    public bool IsTerminalReady
    {
        get
        {
            return m_bTerminalReady;
        }
        set
        {
            m_bTerminalReady = value;
        }
    }

    /// <summary>
    /// Clears m_bWaitForResponse so that a SendDataToDevice wait loop ends. It also marks the table
    /// upload and download flags as finished and errored, so no table transaction is left pending.
    /// QUIT is sent only while m_bConnectedToTerminal is set, and this method does not clear that
    /// flag. The method always returns true.
    /// </summary>
    public bool DisconnectFromTerminal()
    {
        m_bWaitForResponse = false;

        m_bTableUpld_C_Received = true;
        m_bTableDldComplete = true;
        m_bErrorOccuredInTableTransaction = true;

        if (m_bConnectedToTerminal)
        {
            string dataString = "QUIT";
            if (sendStringHandler != null)
            {
                sendStringHandler(dataString);
            }

            // Gives the QUIT string 100 ms to go out before the caller continues.
            Thread.Sleep(100);
        }

        return true;
    }



    /// <summary>
    /// Only xs0112, compared case-insensitively, may be sent with a blank value. UpdateValue
    /// replaces every other blank with "~".
    /// </summary>
    private bool IsSpaceUsed(string sSharedVar)
    {
        switch (sSharedVar.ToLower())
        {
            case "xs0112":
                return true;
        }
        return false;
    }

    /// <summary>
    /// Matches on ID case-insensitively and stores the caller's spelling of the ID. A change counts
    /// as new when sValue differs from the row's previous CHANGE_VALUE under a case-sensitive
    /// compare. An ID with no row gets a new row with an empty DefaultValue and always counts as
    /// new. Example: row CE0144 holds CHANGE_VALUE "2". Calling with "2" and bCheckModified true
    /// updates the table but sends nothing, while "3" is sent.
    /// </summary>
    private void UpdateValue(string sVariableID, string sValue, bool bCheckModified)
    {
        int nRow;
        bool bValueModified = false;
        for (nRow = 0; nRow < m_dtUpdate.Rows.Count; nRow++)
        {
            if (m_dtUpdate.Rows[nRow]["ID"].ToString().ToUpper() == sVariableID.ToUpper())
            {
                m_bIsModified = true;
                m_dtUpdate.Rows[nRow]["ID"] = sVariableID;
                m_dtUpdate.Rows[nRow]["ModifiedValue"] = sValue;

                // ModifiedValue was just set to sValue, so this compares the new value with
                // CHANGE_VALUE before it is overwritten on the next step.
                if (string.Compare(m_dtUpdate.Rows[nRow]["ModifiedValue"].ToString(),
                        m_dtUpdate.Rows[nRow][CHANGE_VALUE].ToString(), false) == 0)
                {
                    bValueModified = false;
                }
                else
                {
                    bValueModified = true;
                }
                m_dtUpdate.Rows[nRow][CHANGE_VALUE] = sValue;
                break;
            }
        }
        // The loop ends with nRow equal to the row count only when no ID matched, so this branch
        // handles first-time IDs.
        if (nRow >= m_dtUpdate.Rows.Count)
        {
            m_bIsModified = true;
            DataRow dr = m_dtUpdate.NewRow();
            dr["ID"] = sVariableID;
            dr["ModifiedValue"] = sValue;
            dr[CHANGE_VALUE] = sValue;
            dr["DefaultValue"] = "";
            m_dtUpdate.Rows.Add(dr);
            bValueModified = true;
        }
        // Both the table and its DataSet are committed, so the stored values carry no pending row
        // states.
        m_dtUpdate.AcceptChanges();
        m_dsUpdateXML.AcceptChanges();

        // With bCheckModified false the value is sent even when unchanged, which lets callers
        // force a rewrite.
        if (bValueModified || !bCheckModified)
        {
            if (TerminalConnected && LoginCompleted)
            {
                if (m_bConnectedToTerminal && TerminalWriteAllowed(sVariableID))
                {
                    // Records the ID being written for the reply handling that clears
                    // m_bWaitForResponse.
                    m_sTxVariableID = sVariableID;
                    if (sValue.Trim().Length <= 0)
                    {
                        if (!IsSpaceUsed(sVariableID))
                        {
                            sValue = "~"; //space is not allowed in message format as of now
                        }
                    }
                    SendDataToDevice(sVariableID, sValue);
                }
            }
        }
    }

    /// <summary>
    /// Returns at once, without sending, when the terminal is not connected and logged in or when
    /// an earlier write is still awaiting its reply. The ID is lower-cased in the WRITE line
    /// regardless of the caller's casing.
    /// </summary>
    private void SendDataToDevice(string sVariableID, string sValue)
    {
        if (!(TerminalConnected && LoginCompleted))
        {
            return;
        }

        if (m_bWaitForResponse)
        {
            return;
        }
        string sData = "WRITE " + sVariableID.ToLower() + " " + sValue;

        m_bWaitForResponse = true;
        if (sendStringHandler != null)
        {
            sendStringHandler(sData);
        }

        // Blocks the caller while pumping Windows messages. The loop ends only when some other
        // code clears m_bWaitForResponse, such as the reply processing or DisconnectFromTerminal.
        while (m_bWaitForResponse)
        {
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Fills m_byAvailableScales with the numbers of the scales whose CSnn01 value is not "N",
    /// followed by a 0 terminator. The array has nMaxScaleCnt + 1 slots, so the terminator fits
    /// even when every scale is present. Example: with 4 scales where scales 2 and 4 read "N", the
    /// result is {1, 3, 0, 0, 0}.
    /// </summary>
    public void GetAvailableScales()
    {
        string sVarID = "CS";
        string sNum = "01";
        int nMaxScaleCnt = 0;
        string sNode = sVarID;

        string sDesc, sInstances;
        int nInstanceCount, nWord;
        // When the CS group is unknown, the method returns and the array keeps whatever it held
        // before.
        if (!GetGroupInfo(sNode, out sDesc, out nMaxScaleCnt, out sInstances, out nInstanceCount))
        {
            return;
        }

        m_byAvailableScales = new byte[nMaxScaleCnt + 1];

        string sValue;
        nWord = 0;

        for (int nScale = 1; nScale <= nMaxScaleCnt; nScale++)
        {
            sVarID = "CS";
            // Scale numbers below 10 are zero-padded, so scale 3 reads CS0301 and scale 12 reads
            // CS1201.
            if (nScale < 10)
            {
                sVarID = sVarID + "0" + nScale.ToString() + sNum;
            }
            else
            {
                sVarID = sVarID + nScale.ToString() + sNum;
            }

            sValue = GetCurrentValue(sVarID, true);
            if (sValue.ToUpper() != "N")
            {
                m_byAvailableScales[nWord++] = (byte)nScale;
            }
        }
        m_byAvailableScales[nWord] = 0;
    }

    /// <summary>
    /// Resets the Scale group for one scale position. Group, VarGroup and Variable tables are
    /// joined by their Id columns through DataTable.Select. For instanced variable groups,
    /// m_sReplaceVariable in each ID is replaced with the two-digit position, so position 2 turns
    /// the placeholder into "02". Only variables that CheckVarForApprovalAndModify accepts are
    /// reset. The first SetVariable failure aborts with false, and variables already written keep
    /// their new values.
    /// </summary>
    public bool ResetScale(int nScalePos)
    {
        try
        {
            bool bModify;
            DataSet ds = new DataSet();
            SecurityUtils.DecryptFile(ds, (m_sResetXMLFile));
            DataTable dtGroup = ds.Tables["Group"];
            DataTable dtVarGroup = ds.Tables["VarGroup"];
            DataTable dtVar = ds.Tables["Variable"];

            string sSelect = "Name = 'Scale'";
            DataRow[] drArray = dtGroup.Select(sSelect);

            // A missing Scale group or an empty VarGroup list means there is nothing to reset,
            // which counts as success.
            if (drArray == null || drArray.Length <= 0)
            {
                return true;
            }

            sSelect = "Group_Id = " + drArray[0]["Group_Id"];

            drArray = dtVarGroup.Select(sSelect);
            if (drArray == null || drArray.Length <= 0)
            {
                return true;
            }

            string sInst, sValue, sVariableID;
            string sScale = nScalePos.ToString("D2");
            int nInst, nNodeCount;
            DataRow[] drInstArray;
            int nRowCount;

            for (nNodeCount = 0; nNodeCount < drArray.Length; nNodeCount++)
            {
                sInst = drArray[nNodeCount]["Instance"].ToString();
                if (sInst == "NA")
                {
                    nInst = 0;
                }
                else
                {
                    // A non-numeric Instance throws here, and the catch turns that into a false
                    // result.
                    nInst = System.Convert.ToInt32(sInst);
                }

                sSelect = "VarGroup_Id = " + drArray[nNodeCount]["VarGroup_Id"];
                drInstArray = dtVar.Select(sSelect);

                if (drInstArray != null && drInstArray.Length > 0)
                {
                    for (nRowCount = 0; nRowCount < drInstArray.Length; nRowCount++)
                    {
                        sVariableID = drInstArray[nRowCount]["Variable_Text"].ToString();
                        if (nInst != 0)
                        {
                            sVariableID = sVariableID.Replace(m_sReplaceVariable, sScale);
                        }

                        bModify = CheckVarForApprovalAndModify(sVariableID);

                        if (bModify)
                        {
                            sValue = GetDefaultValue(sVariableID, 0);

                            if (!SetVariable(sVariableID, sValue))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560  ResetScale(int nScalePos) " + Ex.Message);
            return false;
        }
        return true;//other wise every thing works properly
    }

    /// <summary>
    /// Resets every variable of the named group to the default from GetDefaultValue. VarGroups
    /// whose Pac is 0 apply to every package; any other Pac value applies only when it equals
    /// PacSelected. Unlike ResetScale, it ignores SetVariable results and has no approval check. It
    /// returns false only when an exception is thrown.
    /// </summary>
    private bool ResetNode(string sNode)
    {
        try
        {
            DataSet ds = new DataSet();
            SecurityUtils.DecryptFile(ds, (m_sResetXMLFile));
            DataTable dtGroup = ds.Tables["Group"];
            DataTable dtVarGroup = ds.Tables["VarGroup"];
            DataTable dtVar = ds.Tables["Variable"];

            // sNode is placed between quotes in the filter as given, so callers pass fixed group
            // names.
            string sSelect = "Name = '" + sNode + "'";
            DataRow[] drArray = dtGroup.Select(sSelect);

            if (drArray == null || drArray.Length <= 0)
            {
                return true;
            }

            sSelect = "Group_Id = " + drArray[0]["Group_Id"];

            drArray = dtVarGroup.Select(sSelect);
            if (drArray == null || drArray.Length <= 0)
            {
                return true;
            }

            string sInst, sValue, sVariableID, sVerVal, sScale;
            int nInst, nVarGroupCount, nPac;
            DataRow[] drInstArray;
            int nRowCount;

            for (nVarGroupCount = 0; nVarGroupCount < drArray.Length; nVarGroupCount++)
            {
                sInst = drArray[nVarGroupCount]["Instance"].ToString();
                if (sInst == "NA")
                {
                    nInst = 0;
                }
                else
                {
                    nInst = System.Convert.ToInt32(sInst);
                }

                sVerVal = drArray[nVarGroupCount]["Pac"].ToString();
                // Pac must be numeric; a missing or non-numeric value throws and ends the whole
                // reset with false.
                nPac = System.Convert.ToInt32(sVerVal);

                if (nPac == 0 || nPac == PacSelected)
                {
                    sSelect = "VarGroup_Id = " + drArray[nVarGroupCount]["VarGroup_Id"];
                    drInstArray = dtVar.Select(sSelect);

                    if (drInstArray != null && drInstArray.Length > 0)
                    {
                        for (nRowCount = 0; nRowCount < drInstArray.Length; nRowCount++)
                        {
                            sVariableID = drInstArray[nRowCount]["Variable_Text"].ToString();
                            if (nInst == 0)
                            {
                                sValue = GetDefaultValue(sVariableID, 0);
                                SetVariable(sVariableID, sValue);
                            }
                            else
                            {
                                // An instanced variable is expanded once per instance. With
                                // Instance 3, the placeholder becomes 01, 02 and 03 in turn, and
                                // each resulting ID is reset.
                                for (int nInstCnt = 1; nInstCnt <= nInst; nInstCnt++)
                                {
                                    sScale = nInstCnt.ToString("D2");
                                    string sTemp = sVariableID.Replace(m_sReplaceVariable, sScale);

                                    sValue = GetDefaultValue(sTemp, 0);
                                    SetVariable(sTemp, sValue);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 ResetNode " + Ex.Message);
            return false;
        }
        return true;//other wise every thing works properly
    }



    /// <summary>
    /// The returned result comes from ResetNode alone, and the tare, target and container tare
    /// table resets run whatever it returned. Container tares are reset only when PacSelected is 1.
    /// The three DIO tables are dropped so that later code does not reuse their old contents.
    /// </summary>
    public bool ResetApplication()
    {
        bool bRet = true;
        SetControlValue("Continue", "1779"); // "Resetting Application. Please wait..."
        SetControlVisible("btnOk", false);

        try
        {

            bRet = ResetNode("Application");
            ResetTareTable(false);
            ResetTargetTable(false);
            if (PacSelected == 1)
            {
                ResetContainerTareTable(false);
            }

            m_dtDIOTable = null;
            m_dtDIOInputTable = null;
            m_dtDIOOutputTable = null;
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560  ResetApplication " + Ex.Message);
            bRet = false;
        }
        if (!bRet)
        {
            SetControlValue("Continue", "1742");  // "Resetting application failed."  
        }
        else
        {
            SetControlValue("Continue", "1741");  // "Resetting application succeeded."
        }

        return bRet;
    }

    /// <summary>
    /// Resets the Terminal group, then resets the three xu variables of connections 03 to 20 to
    /// their defaults. Connections 01 and 02 only have their 02 variable set to an empty string.
    /// The "please wait" message is always shown, but the final message only when bUpdateMessage is
    /// true. ResetAllValues passes false so that its own messages are not overwritten.
    /// </summary>
    public bool ResetTerminal(bool bUpdateMessage)
    {
        bool bRet = true;
        SetControlValue("Continue", "1779"); // "Resetting terminal. Please wait..."
        SetControlVisible("btnOk", false);

        try
        {
            bRet = ResetNode("Terminal");

            //reset all alibi results
            for (int nRow = 3; nRow <= 20; nRow++)
            {
                string sConn = nRow.ToString("D2");
                string sVariableID = "xu" + sConn + "01";

                SetVariable(sVariableID, GetDefaultValue(sVariableID, 0));
                sVariableID = "xu" + sConn + "02";
                SetVariable(sVariableID, GetDefaultValue(sVariableID, 0));
                sVariableID = "xu" + sConn + "03";
                SetVariable(sVariableID, GetDefaultValue(sVariableID, 0));
            }

            string sVariable = "xu0102";
            SetVariable(sVariable, "");
            sVariable = "xu0202";
            SetVariable(sVariable, "");
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560  ResetTerminal " + Ex.Message);
            bRet = false;
        }
        if (bUpdateMessage)
        {
            if (!bRet)
            {
                SetControlValue("Continue", "1745");  // "Resetting terminal failed." 
            }
            else
            {
                SetControlValue("Continue", "1744");  // "Resetting terminal succeeded."
            }
        }
        return bRet;
    }

    /// <summary>
    /// UpdateCommunincationDefaults runs after ResetNode so that its fixed values replace the XML
    /// defaults for those variables. The refresh code goes out only when a terminal is connected.
    /// </summary>
    public bool ResetCommunication()
    {
        bool bRet = true;
        SetControlValue("Continue", "1779"); // "Resetting communication. Please wait..."
        SetControlVisible("btnOk", false);

        try
        {
            bRet = ResetNode("Communication");
            UpdateCommunincationDefaults();
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560  ResetCommunication " + Ex.Message);
            bRet = false;
        }
        if (!bRet)
        {
            SetControlValue("Continue", "1748");  // "Resetting communication failed." 
        }
        else
        {
            SetControlValue("Continue", "1747");  // "Resetting communication succeeded."
        }

        if (TerminalConnected)
        {
            productTalkHandler(34, ""); //Refresh Flag
        }
        return bRet;
    }

    /// <summary>
    /// Writes fixed values that override the generic defaults for these communication variables.
    /// nf0102 is the value that VerifyFTPUserInfo reads as the connection 2 user name. It must run
    /// after ResetNode("Communication"), or the group reset would overwrite these values.
    /// </summary>
    private void UpdateCommunincationDefaults()
    {
        #region send clear values commands list
        SetVariable("nf0102", "admin");
        SetVariable("nf0108", "admin");

        SetVariable("nf0114", "4");

        SetVariable("dc0107", "1 0 0");
        SetVariable("dc0101", "5");
        SetVariable("dc0102", "0");
        SetVariable("dc0104", "1");
        SetVariable("dc0105", "0 1 0 0 0 0 0 0 0 0 0");
        #endregion
    }



    /// <summary>
    /// Resets the group named by MAINT_TABLE and then the calibration test table. As in the other
    /// single-group resets, the table reset's outcome does not affect the result.
    /// </summary>
    public bool ResetMaintenance()
    {
        bool bRet = true;
        SetControlValue("Continue", "1779"); // "Resetting maintenance. Please wait..."
        SetControlVisible("btnOk", false);

        try
        {
            bRet = ResetNode(MAINT_TABLE);

            ResetCalTestTable(false);

        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560  ResetMaintenance " + Ex.Message);
            bRet = false;
        }
        if (!bRet)
        {
            SetControlValue("Continue", "1751");  // "Resetting maintenance failed."
        }
        else
        {
            SetControlValue("Continue", "1750");  // "Resetting maintenance succeeded."
        }

        return bRet;
    }

    /// <summary>
    /// Asks for confirmation or notice through productTalkHandler code 3, with a different text
    /// depending on whether a terminal is connected. When that call returns false, nothing is reset
    /// and the UI is not updated. After the reset, the result is shown in the Continue control and
    /// also sent through code 2 on success or code 1 on failure.
    /// </summary>
    public bool ResetAll()
    {
        bool bRet = true;
        if (TerminalConnected)
        {
            bRet = productTalkHandler(3, "1956"); // "Resetting all values. Please wait..."
        }
        else
        {
            bRet = productTalkHandler(3, "1752"); // "Resetting all values in database. Please wait..."            
        }
        if (!bRet)
        {
            return false;
        }

        // On failure, ResetAllValues has already set the failure text, and the same text is set
        // again below after the wait message.
        bRet = ResetAllValues();

        SetControlValue("Continue", "1779"); // "Resetting all values. Please wait..."
        SetControlVisible("btnOk", false);

        if (!bRet)
        {
            SetControlValue("Continue", "1754");  // "Resetting all values failed."  
        }
        else
        {
            SetControlValue("Continue", "1753");  // "Resetting all values succeeded."
        }

        if (TerminalConnected)
        {
            productTalkHandler(34, ""); //Refresh Flag
        }

        if (bRet)
            productTalkHandler(2, "1753");// "Resetting all values succeeded."
        else
            productTalkHandler(1, "1754"); // "Resetting all values failed."

        return bRet;
    }

    /// <summary>
    /// Removes every row of m_dtUpdate whose ID starts with 99 before a full reset. The matches are
    /// collected into an array first, so removing rows does not shift the rows still to be visited.
    /// Errors are only logged, and the reset continues.
    /// </summary>
    private void Remove99Variables()
    {
        try
        {
            if (m_dtUpdate == null)
            {
                return;
            }

            DataRow[] dr = m_dtUpdate.Select("ID LIKE '99%'");

            // DataTable.Select returns an empty array rather than null when nothing matches, so
            // the loop simply runs zero times.
            if (dr == null)
            {
                return;
            }

            for (int nRow = 0; nRow < dr.Length; nRow++)
            {
                m_dtUpdate.Rows.Remove(dr[nRow]);
            }
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 Remove99Variables " + Ex.Message);
        }
    }

    /// <summary>
    /// The reset order is Scale 1, Application, Terminal, Maintenance, Communication, then the
    /// tables. Any group failure stops the sequence with the failure message. An exception is
    /// logged and returns false, so the caller reports the failure.
    /// </summary>
    private bool ResetAllValues()
    {
        try
        {
            Remove99Variables();

            // Only scale position 1 is reset in a full reset.
            bool bRet = ResetScale(1);

            if (!bRet)
            {
                SetControlValue("Continue", "1754");  // "Resetting all values failed."
                return false;
            }
            bRet = ResetNode("Application");
            if (!bRet)
            {
                SetControlValue("Continue", "1754");  // "Resetting all values failed."
                return false;
            }

            // The DIO tables are dropped as in ResetApplication, so a full reset leaves no stale
            // discrete I/O rows.
            m_dtDIOTable = null;
            m_dtDIOInputTable = null;
            m_dtDIOOutputTable = null;

            // ResetTerminal is used instead of ResetNode("Terminal") so that the xu variables are
            // reset as well, and false keeps its per-group messages off the UI.
            bRet = ResetTerminal(false);
            if (!bRet)
            {
                SetControlValue("Continue", "1754");  // "Resetting all values failed."
                return false;
            }
            bRet = ResetNode(MAINT_TABLE);
            if (!bRet)
            {
                SetControlValue("Continue", "1754");  // "Resetting all values failed."
                return false;
            }
            bRet = ResetNode("Communication");
            if (!bRet)
            {
                SetControlValue("Continue", "1754");  // "Resetting all values failed."
                return false;
            }
            UpdateCommunincationDefaults();

            ResetTareTable(false);
            ResetTargetTable(false);
            if (PacSelected == 1)
            {
                ResetContainerTareTable(false);
            }

            ResetCalTestTable(false);
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560  ResetAll " + Ex.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds "VALUE,control,value" and sends it with productTalkHandler code 13. Any exception,
    /// including a null handler, is logged and swallowed, so UI updates never stop a reset.
    /// </summary>
    private void SetControlValue(string sControl, string sValue)
    {
        try
        {
            string sMessage = "VALUE," + sControl + "," + sValue;
            productTalkHandler(13, sMessage);
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 SetControlValue " + Ex.Message);
        }
    }

    /// <summary>
    /// Same message path as SetControlValue with the ENABLE keyword; a bool is formatted as "True"
    /// or "False".
    /// </summary>
    private void SetControlEnable(string sControl, bool bEnable)
    {
        try
        {
            string sMessage = "ENABLE," + sControl + "," + bEnable;
            productTalkHandler(13, sMessage);
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 SetControlEnable " + Ex.Message);
        }
    }

    /// <summary>
    /// Same message path with the VISIBLE keyword. The reset methods use it to hide btnOk while a
    /// reset is running.
    /// </summary>
    private void SetControlVisible(string sControl, bool bVisible)
    {
        try
        {
            string sMessage = "VISIBLE," + sControl + "," + bVisible;
            productTalkHandler(13, sMessage);
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 SetControlVisible " + Ex.Message);
        }
    }


    /// <summary>
    /// strCol1 holds, in order, the connection number, user name, password, password confirmation
    /// and access level. An empty collection passes. Connection 1 must be "admin" with level 4, and
    /// connection 2 must be "anonymous" with level 1. The name must be non-blank and must differ
    /// from the xuNN01 name of every other connection 1 to 20. Both passwords must then match. The
    /// first failing check sends its message and returns false.
    /// </summary>
    private bool VerifyUserInfo(StringCollection strCol1)
    {
        if (strCol1.Count < 1)
        {
            return true;
        }

        string sConn = strCol1[0];
        string sUser = strCol1[1];
        string sPwd1 = strCol1[2];
        string sPwd2 = strCol1[3];
        string sAccL = strCol1[4];
        string sVarID, sValue;

        int nConn = System.Convert.ToInt32(sConn);
        if (nConn == 1)
        {
            // User names are compared case-sensitively, while the access level compare ignores
            // case.
            if (string.Compare(sUser, "admin", false) != 0)
            {
                productTalkHandler(2, "1781"); // "Username not same as administrator"
                return false;
            }
            if (string.Compare(sAccL, "4", true) != 0)
            {
                productTalkHandler(2, "1800"); //"This user must have the Administrator access level."
                return false;
            }
        }
        if (nConn == 2)
        {
            if (string.Compare(sUser, "anonymous", false) != 0)
            {
                productTalkHandler(2, "1966"); //"Username should be anonymous"
                return false;
            }
            if (string.Compare(sAccL, "1", true) != 0)
            {
                productTalkHandler(2, "1967"); //"Access Level should be 1 for ERS Connection"
                return false;
            }
        }
        if (sUser.Trim().Length < 1)
        {
            productTalkHandler(2, "1782"); // "Username should not be empty"    
            return false;
        }

        // The connection's own slot is skipped, so saving an unchanged name for the same
        // connection does not count as a duplicate. Example: connection 5 named "op" fails only if
        // some other xuNN01, such as xu0701, already holds "op".
        for (int nRow = 1; nRow <= 20; nRow++)
        {
            if (nRow != nConn)
            {
                sVarID = "xu" + nRow.ToString("D2") + "01";
                sValue = GetCurrentValue(sVarID, true);
                if (string.Compare(sUser, sValue, false) == 0)
                {
                    productTalkHandler(1, "2019"); //"User Name already exists."
                    return false;
                }
            }
        }
        if (string.Compare(sPwd1, sPwd2, false) != 0)
        {
            productTalkHandler(1, "1780"); //Passwords are not same.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same collection layout and check order as VerifyUserInfo, but for connections 2 to 7, whose
    /// names are read from nf01NN. Connection 2 must be "admin" with level 4, and there is no
    /// anonymous rule.
    /// </summary>
    private bool VerifyFTPUserInfo(StringCollection strCol1)
    {
        if (strCol1.Count < 1)
        {
            return true;
        }

        string sConn = strCol1[0];
        string sUser = strCol1[1];
        string sPwd1 = strCol1[2];
        string sPwd2 = strCol1[3];
        string sAccL = strCol1[4];
        string sVarID, sValue;

        int nConn = System.Convert.ToInt32(sConn);
        if (nConn == 2)
        {
            if (string.Compare(sUser, "admin", false) != 0)
            {
                productTalkHandler(2, "1781"); // "Username not same as administrator"
                return false;
            }
            if (string.Compare(sAccL, "4", true) != 0)
            {
                productTalkHandler(2, "1800"); //"This user must have the Administrator access level."
                return false;
            }
        }

        if (sUser.Trim().Length < 1)
        {
            productTalkHandler(2, "1782"); // "Username should not be empty"    
            return false;
        }

        for (int nRow = 2; nRow <= 7; nRow++)
        {
            if (nRow != nConn)
            {
                sVarID = "nf01" + nRow.ToString("D2");
                sValue = GetCurrentValue(sVarID, true);
                if (string.Compare(sUser, sValue, false) == 0)
                {
                    productTalkHandler(1, "2019"); //"User Name already exists."
                    return false;
                }
            }
        }

        if (string.Compare(sPwd1, sPwd2, false) != 0)
        {
            productTalkHandler(1, "1780"); //Passwords are not same.
            return false;
        }

        return true;
    }


    /// <summary>
    /// sCol[0] is placed into the IDs as given, so it must already be two digits. For example, "03"
    /// clears DC0301, DC0302, DC0304 and element 0 of DC0307.
    /// </summary>
    public void ClearCommValues(StringCollection sCol)
    {
        string sConn = sCol[0];

        string sVarID = "DC" + sConn + "01";
        SetVariable(sVarID, "0");

        sVarID = "DC" + sConn + "02";
        SetVariable(sVarID, "0");

        sVarID = "DC" + sConn + "04";
        SetVariable(sVarID, "0");

        sVarID = "DC" + sConn + "07:0";
        SetIndexedVariable(sVarID, "0");
    }

    /// <summary>
    /// Splits an "ID:index" form and writes only that element through the indexed SetVariable; IDs
    /// without a colon are written whole. Example: "DC0307:0" has its colon at index 6, which gives
    /// the ID "DC0307" and the index text of length 8 - 6 - 1 = 1, "0". A non-numeric index throws,
    /// is logged, and nothing is written.
    /// </summary>
    private void SetIndexedVariable(string sVariableId, string sValue)
    {
        try
        {
            string sVariabless, sIndex;
            int nIndex = sVariableId.IndexOf(":");
            if (nIndex >= 0)
            {
                sVariabless = sVariableId.Substring(0, nIndex);
                sIndex = sVariableId.Substring(nIndex + 1, sVariableId.Length - sVariabless.Length - 1);
                int nPos = System.Convert.ToInt32(sIndex);
                SetVariable(sVariabless, nPos, sValue);
                return;
            }
            SetVariable(sVariableId, sValue);
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 SetIndexedVariable " + Ex.Message);
        }
    }

    #region Update Calfree table
    /// <summary>
    /// Appends one row built from a CSV line of cell, serial and output. Missing fields default to
    /// "0", "" and "0", and fields beyond the third are ignored. The table is not cleared first, so
    /// repeated calls accumulate rows.
    /// </summary>
    private void UpdateCalFreeTableFromFile(DataTable dTable, string sValue)
    {
        DataRow dRow = dTable.NewRow();

        StringCollection sCol = GetStringCollectionFromCSV(sValue);

        if (sCol.Count > 0)
        {
            dRow["Cell"] = sCol[0];
        }
        else
        {
            dRow["Cell"] = "0";
        }
        if (sCol.Count > 1)
        {
            dRow[CALFREE_SERIAL] = sCol[1];
        }
        else
        {
            dRow[CALFREE_SERIAL] = "";
        }
        if (sCol.Count > 2)
        {
            dRow[CALFREE_OUTPUT] = sCol[2];
        }
        else
        {
            dRow[CALFREE_OUTPUT] = "0";
        }
        dTable.Rows.Add(dRow);
    }

    /// <summary>
    /// Rebuilds the table so that its first row carries the label and the rated output in the
    /// output column, followed by m_nCalFreeCount - 1 blank rows. With m_nCalFreeCount 4 the table
    /// ends with four rows. With a count of 1 or less only the first row is added.
    /// </summary>
    private void UpdateCalFreeTable(DataTable dTable, string sValue)
    {
        dTable.Clear();

        DataRow dRow = dTable.NewRow();

        dRow[CALFREE_SERIAL] = "Rated Cell Output";
        dRow[CALFREE_OUTPUT] = sValue;

        dTable.Rows.Add(dRow);

        for (int nCnt = 1; nCnt < m_nCalFreeCount; nCnt++)
        {
            dRow = dTable.NewRow();
            dTable.Rows.Add(dRow);
        }
    }

    /// <summary>
    /// Scale IDs 1 to 4 select the matching CalFree table; any other ID is ignored.
    /// </summary>
    private void UpdateCalFreeTable(int nScaleId, string sValue)
    {
        switch (nScaleId)
        {
            case 1:
                UpdateCalFreeTable(m_dtCalFree1, sValue);
                break;
            case 2:
                UpdateCalFreeTable(m_dtCalFree2, sValue);
                break;
            case 3:
                UpdateCalFreeTable(m_dtCalFree3, sValue);
                break;
            case 4:
                UpdateCalFreeTable(m_dtCalFree4, sValue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Averages every non-zero output in the table, including the first row set by
    /// UpdateCalFreeTable. The result is written both to ceNN44 and to 99ceNN44. Example: outputs
    /// "2.0", "0" and "1.5" give a count of 2 and a total of 3.5, so the average is 1.75. It is
    /// formatted as 1.75000000000000 and trimmed to "1.75". A null table writes nothing.
    /// </summary>
    private void UpdateRatedCellOutput(DataTable dTable, int nScale)
    {
        int nCounter = 0;
        double fValue, fTotalValue = 0.000;

        if (dTable != null)
        {
            //reading each block
            for (int nCnt = 0; nCnt < dTable.Rows.Count; nCnt++)
            {
                string sValue = dTable.Rows[nCnt][CALFREE_OUTPUT].ToString();

                if (sValue.Length > 0 && sValue != "0")
                {
                    fValue = System.Convert.ToDouble(sValue);
                    if (fValue != 0)
                    {
                        nCounter++;
                        fTotalValue += fValue;
                    }
                }
            }

            double fAvgValue = 0.000;
            // When the total is zero or below, the average stays 0 and no division is done.
            if (fTotalValue > 0)
                fAvgValue = fTotalValue / nCounter;

            string Result = fAvgValue.ToString("F14");

            // Trailing zeros are trimmed only when the text contains a '.', so a value without a
            // decimal point keeps its zeros.
            if (Result.IndexOf('.') >= 0)
                Result = Result.TrimEnd('0');

            string sVarID = "ce" + nScale.ToString("D2") + "44";

            SetVariable(sVarID, Result);

            sVarID = "99ce" + nScale.ToString("D2") + "44";

            SetVariable(sVarID, Result);
        }
    }

    /// <summary>
    /// sCol[0] names the scale from 1 to 4, and other numbers are ignored. Parse or conversion
    /// errors are logged and nothing is written.
    /// </summary>
    private void UpdateRatedCellOutput(StringCollection sCol)
    {
        try
        {
            int nCol = System.Convert.ToInt32(sCol[0]);

            switch (nCol)
            {
                case 1:
                    UpdateRatedCellOutput(m_dtCalFree1, 1);
                    break;
                case 2:
                    UpdateRatedCellOutput(m_dtCalFree2, 2);
                    break;
                case 3:
                    UpdateRatedCellOutput(m_dtCalFree3, 3);
                    break;
                case 4:
                    UpdateRatedCellOutput(m_dtCalFree4, 4);
                    break;
                default:
                    break;
            }
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 UpdateRatedCellOutput" + Ex.Message);
        }
    }

    #endregion

    /// <summary>
    /// sCol holds one connection number from 1 to 20. The method loads every connection's port
    /// (dcNN07) and assignment (99dcNN), then applies the sharing rules for the chosen connection.
    /// A connection whose port value is "0" is accepted at once, without updating the rp variables.
    /// After every rule passes, the rp summary for ports 1 to 3 is rebuilt.
    /// </summary>
    private bool ValidateCommConnections(StringCollection sCol)
    {
        if (sCol == null || sCol.Count != 1)
        {
            Console.WriteLine("IND560 ValidateCommConnections Invalid count");
            return false;
        }
        int nMaxConns = 20;

        int nWChange = System.Convert.ToInt32(sCol[0]);

        if (nWChange < 1 || nWChange > 20)
        {
            return false;
        }

        string sConnsVar = "dc" + nWChange.ToString("D2") + "07";
        sConnsVar = "99dc" + nWChange.ToString("D2");
        int i;

        StringCollection sColConns = new StringCollection();
        StringCollection sColAssns = new StringCollection();

        for (i = 1; i <= nMaxConns; i++)
        {
            sConnsVar = "dc" + i.ToString("D2") + "07";
            // Ports are read through the index overload of GetCurrentValue, while assignments are
            // read through the boolean overload.
            sColConns.Add(GetCurrentValue(sConnsVar, 0));
            sConnsVar = "99dc" + i.ToString("D2");
            sColAssns.Add(GetCurrentValue(sConnsVar, true));
        }

        string sConns = sColConns[nWChange - 1];
        if (sConns == "0")
        {
            return true;
        }

        string sAssns = sColAssns[nWChange - 1];
        // Assignments 6 and 8 may not share a port with any other connection. In the other
        // direction, no connection may join a port already used by a 6 or 8. Example: connection 3
        // with assignment 2 on port "1" fails here if connection 7 on port "1" has assignment 6.
        if (sAssns == "6" || sAssns == "8")
        {
            for (i = 1; i <= 20; i++)
            {
                if (i != nWChange && sConns == sColConns[i - 1])
                {
                    productTalkHandler(1, "1848");
                    return false;
                }
            }
        }
        else
        {
            for (i = 1; i <= 20; i++)
            {
                if (i != nWChange && sConns == sColConns[i - 1])
                {
                    if (sColAssns[i - 1] == "6" || sColAssns[i - 1] == "8")
                    {
                        productTalkHandler(1, "1848");
                        return false;
                    }
                }
            }
        }

        // Two connections with assignments from the set 0, 3 and 7 may not share a port.
        if (sAssns == "0" || sAssns == "3" || sAssns == "7")
        {
            for (i = 1; i <= 20; i++)
            {
                if ((i != nWChange) && (sConns == sColConns[i - 1]))
                {
                    if (sColAssns[i - 1] == "0" || sColAssns[i - 1] == "3" || sColAssns[i - 1] == "7")
                    {
                        productTalkHandler(1, "1849");
                        return false;
                    }
                }
            }
        }
        else
        {
            // Assignments 4, 5 and 7 may share a port with any connection that is not 6 or 8.
            bool bSharesFreely = (sAssns == "4" || sAssns == "5" || sAssns == "7");

            // The loop runs only when the chosen assignment is not 4, 5 or 7. Another connection
            // on the same port then fails the check unless its assignment is 0, 3, 4, 5 or 7.
            // Example: assignments 2 and 9 on the same port fail, while 2 and 4 pass.
            for (i = 1; i <= 20 && !bSharesFreely; i++)
            {
                if ((i != nWChange) && (sConns == sColConns[i - 1]) &&
                    sColAssns[i - 1] != "0" &&
                    sColAssns[i - 1] != "3" &&
                    sColAssns[i - 1] != "7")
                {
                    if (sColAssns[i - 1] == "4" || sColAssns[i - 1] == "5" || sColAssns[i - 1] == "7")
                    {
                        continue;
                    }
                    productTalkHandler(1, "1850");
                    return false;
                }
            }
        }

        UpdateRPVariable("1", sColConns, sColAssns);
        UpdateRPVariable("2", sColConns, sColAssns);
        UpdateRPVariable("3", sColConns, sColAssns);

        return true;
    }



    /// <summary>
    /// Sets rpNN08 for one port from the connections that use it, scanned in order from 1 to 20.
    /// The first one found with assignment 6 gives "1", with 8 gives "2", and with any other
    /// non-zero assignment gives "3". Connections with assignment "0" are passed over, and the port
    /// gets "0" when none remains. Example: port "2" whose first non-zero user has assignment 8
    /// gets rp0208 = "2".
    /// </summary>
    private void UpdateRPVariable(string sConn, StringCollection sConnColl, StringCollection sAssColl)
    {
        int nConn = System.Convert.ToInt32(sConn);
        string sVariableID = "rp" + nConn.ToString("D2") + "08";

        for (int nRow = 1; nRow <= 20; nRow++)
        {
            if (sConn == sConnColl[nRow - 1])
            {
                if (sAssColl[nRow - 1] == "6")
                {
                    SetVariable(sVariableID, "1");
                    return;
                }
                if (sAssColl[nRow - 1] == "8")
                {
                    SetVariable(sVariableID, "2");
                    return;
                }
                if (sAssColl[nRow - 1] != "0")
                {
                    SetVariable(sVariableID, "3");
                    return;
                }
            }
        }
        SetVariable(sVariableID, "0");
    }

    /// <summary>
    /// sCol holds the row index, the location as first.orientation.pin, the polarity and the
    /// assignment index. Orientation 1 requires a first part of 0 and a pin from 1 to 4.
    /// Orientation 0 requires a first part from 1 to 3 and a pin from 1 to 4. Other orientations
    /// are not range-checked. There is no catch here, so a location with fewer than three parts or
    /// non-numeric parts throws to the caller.
    /// </summary>
    private bool UpdateDiscreteInput(StringCollection sCol)
    {
        if (sCol == null || sCol.Count != 4)
        {
            return false;
        }

        int nRow = System.Convert.ToInt32(sCol[0]);


        char[] cSplit = { '.' };
        string[] sArray = sCol[1].Split(cSplit);

        int nFirstByte = System.Convert.ToInt32(sArray[0]);
        int nOrientation = System.Convert.ToInt32(sArray[1]);
        int nPin = System.Convert.ToInt32(sArray[2]);

        if (nOrientation == 1)
        {
            if (nFirstByte != 0)
            {
                productTalkHandler(1, "1979"); //"Location is not valid"
                return false;
            }
            if (nPin < 1 || nPin > 4)
            {
                productTalkHandler(1, "1979"); //"Location is not valid"
                return false;
            }
        }
        else if (nOrientation == 0)
        {
            if (nFirstByte < 1 || nFirstByte > 3)
            {
                productTalkHandler(1, "1979"); //"Location is not valid"
                return false;
            }
            if (nPin < 1 || nPin > 4)
            {
                productTalkHandler(1, "1979"); //"Location is not valid"
                return false;
            }
        }
        // m_dtDIOInputTable must already be loaded, and nRow must be a valid row index.
        string sFilter = m_dtDIOInputTable.Rows[nRow][DIO_LOCATION].ToString();
        sFilter = sFilter.Trim();

        int nCnt = 0;

        if (sFilter.Length > 0)
        {
            nCnt = 1;
        }

        // Duplicate check: nCnt stays 1 only when this row itself is among the matches, so that
        // match is tolerated; with an empty current location any existing match is a duplicate. Quotes are
        // doubled so the value stays a valid DataTable filter literal.
        sFilter = "Location= '" + sCol[1].Replace("'", "''") + "'";

        DataRow[] dr = m_dtDIOInputTable.Select(sFilter);

        // When the current row is not among the matches, any match is a duplicate. Example: row 2
        // holding 0.1.3 and saving 0.1.3 again gives one match, itself, and passes. If row 5 also
        // holds 0.1.3, the two matches exceed 1 and the save fails.
        if (dr != null && Array.IndexOf(dr, m_dtDIOInputTable.Rows[nRow]) < 0)
        {
            nCnt = 0;
        }

        //check whether the location is already used by another row
        if (dr != null && dr.Length > nCnt)
        {
            productTalkHandler(1, "1969"); // "Duplicates"   
            return false;
        }

        // Assignment "0" frees the input: its location, polarity and assignment are all cleared,
        // so the freed location no longer counts as a duplicate.
        if (sCol[3] == "0")
        {
            sCol[1] = "";
            sCol[2] = "";
            sCol[3] = "";
        }

        m_dtDIOInputTable.Rows[nRow][DIO_LOCATION] = sCol[1];
        m_dtDIOInputTable.Rows[nRow][DIO_POLARITY] = sCol[2];
        m_dtDIOInputTable.Rows[nRow][DIO_ASSN_INDEX] = sCol[3];

        if (sCol[3].Length > 0)
        {
            // The display text is looked up by assignment index in the list of values held under
            // 90ASSIGNMENT.
            string sValues = GetAllValues("90ASSIGNMENT");
            m_dtDIOInputTable.Rows[nRow][DIO_ASSIGNMENT] = GetShDataDisplayValue(sValues, sCol[3]);
        }
        else
        {
            m_dtDIOInputTable.Rows[nRow][DIO_ASSIGNMENT] = "";
        }
        m_dtDIOInputTable.AcceptChanges();

        return true;
    }

    /// <summary>
    /// Works like UpdateDiscreteInput with three fields (row, location, assignment index), no
    /// polarity, and pins from 1 to 6. Parse errors and bad row indexes are caught, logged and
    /// returned as false.
    /// </summary>
    private bool UpdateDiscreteOutput(StringCollection sCol)
    {
        if (sCol == null || sCol.Count != 3)
        {
            return false;
        }
        try
        {
            int nRow = System.Convert.ToInt32(sCol[0]);

            char[] cSplit = { '.' };
            string[] sArray = sCol[1].Split(cSplit);

            int nFirstByte = System.Convert.ToInt32(sArray[0]);
            int nOrientation = System.Convert.ToInt32(sArray[1]);
            int nPin = System.Convert.ToInt32(sArray[2]);

            if (nOrientation == 1)
            {
                if (nFirstByte != 0)
                {
                    productTalkHandler(1, "1979"); //"Location is not valid"
                    return false;
                }
                if (nPin < 1 || nPin > 6)
                {
                    productTalkHandler(1, "1979"); //"Location is not valid"
                    return false;
                }
            }
            else if (nOrientation == 0)
            {
                if (nFirstByte < 1 || nFirstByte > 3)
                {
                    productTalkHandler(1, "1979"); //"Location is not valid"
                    return false;
                }
                if (nPin < 1 || nPin > 6)
                {
                    productTalkHandler(1, "1979"); //"Location is not valid"
                    return false;
                }
            }

            string sFilter = m_dtDIOOutputTable.Rows[nRow][DIO_LOCATION].ToString();
            sFilter = sFilter.Trim();

            int nCnt = 0;

            if (sFilter.Length > 0)
            {
                nCnt = 1;
            }

            // Same duplicate rule as for inputs: one match is allowed only when it is this row
            // itself; quotes are doubled for the filter syntax.
            sFilter = "Location= '" + sCol[1].Replace("'", "''") + "'";

            DataRow[] dr = m_dtDIOOutputTable.Select(sFilter);

            if (dr != null && Array.IndexOf(dr, m_dtDIOOutputTable.Rows[nRow]) < 0)
            {
                nCnt = 0;
            }

            if (dr != null && dr.Length > nCnt)
            {
                productTalkHandler(1, "1969"); // "Duplicates"   
                return false;
            }

            // Assignment "0" clears the output's location and assignment, which frees that
            // location for other rows.
            if (sCol[2] == "0")
            {
                sCol[1] = "";
                sCol[2] = "";
            }

            m_dtDIOOutputTable.Rows[nRow][DIO_LOCATION] = sCol[1];
            m_dtDIOOutputTable.Rows[nRow][DIO_ASSN_INDEX] = sCol[2];

            if (sCol[2].Length > 0)
            {
                // Output display names come from the 90OASSIGNMENT list rather than the input
                // list.
                string sValues = GetAllValues("90OASSIGNMENT");
                m_dtDIOOutputTable.Rows[nRow][DIO_ASSIGNMENT] = GetShDataDisplayValue(sValues, sCol[2]);
            }
            else
            {
                m_dtDIOOutputTable.Rows[nRow][DIO_ASSIGNMENT] = "";
            }

            m_dtDIOOutputTable.AcceptChanges();
        }
        catch (Exception Ex)
        {
            Console.WriteLine("IND560 UpdateDiscreteOutput " + Ex.Message);
            return false;
        }
        return true;
    }
}
}
