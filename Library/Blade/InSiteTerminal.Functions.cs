/*
 * Routes named commands to terminal operations. InvokeFunction lowercases the command name, turns
 * it into a number through a shared table built on first use, and switches to the matching method,
 * passing the StringCollection arguments through. Most handlers read or write terminal variables
 * whose names are built from fixed prefixes and argument values, and call productTalkHandler with
 * a numeric code; when the mode is 3, a false result stops the operation before anything is
 * written. The table-reset methods record the table they cleared in m_nLoadedTable, and
 * DeleteTableRow later acts on that table. StoreCurrentConnection and RestoreStoredConnections
 * share m_TempConnections, so a store must run before its restore.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using LookupCaches = HashtableRegistry;
namespace Blade
{

public partial class InSiteTerminal
{
    #region INDIFunCall Overrides
    /// <summary>
    /// Handles all calls to the InSiteTerminal instance
    /// </summary>
    public bool InvokeFunction(string sFunc, StringCollection sCol)
    {
        // The name-to-id table is built only once, on the first call. It is kept in the shared
        // MapCache rather than in a local, so later calls reuse it.
        if (LookupCaches.MapCache == null)
        {
            // An initial capacity of 70 with a load factor of .5 leaves room for the 34 entries
            // below. All keys are lowercase because the lookup lowercases the command first.
            Hashtable dict = new Hashtable(70, .5f);
            dict.Add("updatediscreteoutput", 0);
            dict.Add("updatediscreteinput", 1);
            dict.Add("loaddefaultsoftkeys", 2);
            dict.Add("validatecommconnections", 3);
            dict.Add("updateratedcelloutput", 4);
            dict.Add("clearcommvalues", 5);
            dict.Add("clearvalues", 6);
            dict.Add("verifyuserinfo", 7);
            dict.Add("verifyftpuserinfo", 8);
            dict.Add("resetapplication", 9);
            dict.Add("resetterminal", 10);
            dict.Add("resetcommunication", 11);
            dict.Add("resetmaintenance", 12);
            dict.Add("setzeroandspan", 13);
            dict.Add("resetscale", 14);
            dict.Add("invoketemplateeditor", 15);
            dict.Add("applycomchanges", 16);
            dict.Add("applyethernetchanges", 17);
            dict.Add("resetall", 18);
            dict.Add("addnewrecord", 19);
            dict.Add("deletetablerow", 20);
            dict.Add("resettaretable", 21);
            dict.Add("resetcontainertaretable", 22);
            dict.Add("resetcaltesttable", 23);
            dict.Add("resettargettable", 24);
            dict.Add("resetchangelog", 25);
            dict.Add("resetmaintenancelog", 26);
            dict.Add("reseterrorlog", 27);
            dict.Add("deleteterminaluser", 28);
            dict.Add("deleteftpuser", 29);
            dict.Add("calculateandupdateminweigh", 30);
            dict.Add("validateandupdatecapinc", 31);
            dict.Add("storecurrentconnection", 32);
            dict.Add("restorestoredconnections", 33);
            LookupCaches.MapCache = dict;
        }

        // Lowercasing makes matching case-insensitive; for example, "ResetAll" and "RESETALL" both
        // find id 18.
        string sCommand = sFunc.ToLower();
        // Hashtable returns null for a missing key. The switch maps that null to -1, so an unknown
        // name reaches the default case instead of failing on an int cast.
        object oFunctionId = LookupCaches.MapCache[sCommand];
        // Cases that "break" fall through to the final "return true", so the caller gets true
        // whatever the called method did. Only the cases that "return" report their handler's
        // result.
        switch (oFunctionId == null ? -1 : (int)oFunctionId)
        {
            case 0:
                return UpdateDiscreteOutput(sCol);
            case 1:
                return UpdateDiscreteInput(sCol);
            case 2:
                LoadDefaultSoftKeys();
                break;
            case 3:
                return ValidateCommConnections(sCol);
            case 4:
                UpdateRatedCellOutput(sCol);
                break;
            case 5:
                ClearCommValues(sCol);
                break;
            case 6:
                // A null argument list counts as success here and skips ClearValues altogether.
                if (sCol == null)
                    return true;
                else
                    return ClearValues(sCol);
            case 7:
                return VerifyUserInfo(sCol);
            case 8:
                return VerifyFTPUserInfo(sCol);
            case 9:
                // Cases 9, 10, 12 and 14 all call Remove99Variables before their reset runs.
                Remove99Variables();
                return ResetApplication();
            case 10:
                Remove99Variables();
                return ResetTerminal(true);
            case 11:
                return ResetCommunication();
            case 12:
                Remove99Variables();
                ResetMaintenance();
                break;
            case 13:
                SetZeroAndSpan(sCol);
                break;
            case 14:
                // The "Continue" control is given a value and btnOk is hidden before ResetScale
                // runs. The "Continue" value is then replaced by one of two others depending on
                // ResetScale's result.
                SetControlValue("Continue", "1779");
                SetControlVisible("btnOk", false);
                Remove99Variables();
                bool result = ResetScale(1);
                if (result == false)
                    SetControlValue("Continue", "1738");
                else
                    SetControlValue("Continue", "1737");
                return result;
            case 15:
                // Cases 15, 16 and 17 check the exact argument count here (3, 6 and 4). Their
                // handlers index into sCol without checking its count again.
                if (sCol == null || sCol.Count != 3)
                    return false;
                return InvokeTemplateEditor(sCol);
            case 16:
                if (sCol == null || sCol.Count != 6)
                    return false;
                return ApplyComChanges(sCol);
            case 17:
                if (sCol == null || sCol.Count != 4)
                    return false;
                return ApplyEthernetChanges(sCol);
            case 18:
                return ResetAll();
            case 19:
                return AddNewRecord(sCol);
            case 20:
                DeleteTableRow(sCol);
                break;
            case 21:
                ResetTareTable(true);
                break;
            case 22:
                ResetContainerTareTable(true);
                break;
            case 23:
                ResetCalTestTable(true);
                break;
            case 24:
                ResetTargetTable(true);
                break;
            case 25:
                ResetChangeLog(true);
                break;
            case 26:
                ResetMaintenanceLog(true);
                break;
            case 27:
                ResetErrorLog();
                break;
            case 28:
                return DeleteTerminalUser(sCol);
            case 29:
                return DeleteFTPUser(sCol);
            case 30:
                CalculateAndUpdateMinWeigh(sCol);
                break;
            case 31:
                return ValidateAndUpdateCapInc(sCol);
            case 32:
                return StoreCurrentConnection(sCol);
            case 33:
                return RestoreStoredConnections(sCol);
            default:
                // Unknown commands are only logged. Execution then falls to "return true", so the
                // caller cannot tell a missing function from a success.
                System.Console.WriteLine("IND560" + " InvokeFunction" + " Specified Function not found");
                break;
        }
        return true;
    }

    /// <summary>
    /// Writes back the nine values saved by StoreCurrentConnection, using the same variable names.
    /// It needs an earlier store into m_TempConnections for the same port.
    /// </summary>
    private bool RestoreStoredConnections(StringCollection sCol)
    {
        if (sCol == null || sCol.Count != 1)
            return false;
        // The port number is zero-padded to two digits. For example, "3" gives "03", which makes
        // "99dc03" and "dc0307". A non-numeric entry makes Convert.ToInt32 throw, and this method
        // does not catch it.
        int nPort = Convert.ToInt32(sCol[0]);
        string sPort = nPort.ToString("D2");
        string sVar = "99dc" + sPort;
        SetVariable(sVar, m_TempConnections.IOConnection);
        sVar = "dc" + sPort + "07";
        SetVariable(sVar, m_TempConnections.IOPort);
        sVar = "dc" + sPort + "04";
        SetVariable(sVar, m_TempConnections.OutputTrigger);
        sVar = "dc" + sPort + "05";
        SetVariable(sVar, m_TempConnections.PrintTemplates);
        sVar = "dc" + sPort + "08";
        SetVariable(sVar, m_TempConnections.AddCheckSum);
        // xs0127 and the three rp..08 variables use fixed names, so they are restored no matter
        // which port is given.
        sVar = "xs0127";
        SetVariable(sVar, m_TempConnections.NoOfNodes);
        sVar = "rp0108";
        SetVariable(sVar, m_TempConnections.AssUsagePort1);
        sVar = "rp0208";
        SetVariable(sVar, m_TempConnections.AssUsagePort2);
        sVar = "rp0308";
        SetVariable(sVar, m_TempConnections.AssUsagePort3);
        return true;
    }

    /// <summary>
    /// Copies nine current values into m_TempConnections: five whose names depend on the port and
    /// four with fixed names. RestoreStoredConnections later writes them back in the same pairing.
    /// </summary>
    private bool StoreCurrentConnection(StringCollection sCol)
    {
        if (sCol == null || sCol.Count != 1)
            return false;
        int nPort = Convert.ToInt32(sCol[0]);
        string sPort = nPort.ToString("D2");
        string sVar = "99dc" + sPort;
        m_TempConnections.IOConnection = GetCurrentValue(sVar, true);
        sVar = "dc" + sPort + "07";
        m_TempConnections.IOPort = GetCurrentValue(sVar, true);
        sVar = "dc" + sPort + "04";
        m_TempConnections.OutputTrigger = GetCurrentValue(sVar, true);
        sVar = "dc" + sPort + "05";
        m_TempConnections.PrintTemplates = GetCurrentValue(sVar, true);
        sVar = "dc" + sPort + "08";
        m_TempConnections.AddCheckSum = GetCurrentValue(sVar, true);
        sVar = "xs0127";
        m_TempConnections.NoOfNodes = GetCurrentValue(sVar, true);
        sVar = "rp0108";
        m_TempConnections.AssUsagePort1 = GetCurrentValue(sVar, true);
        sVar = "rp0208";
        m_TempConnections.AssUsagePort2 = GetCurrentValue(sVar, true);
        sVar = "rp0308";
        m_TempConnections.AssUsagePort3 = GetCurrentValue(sVar, true);
        return true;
    }

    /// <summary>
    /// Requires exactly five values. ce0141 is set to "1" first, then the five inputs go to ce0142,
    /// ce0143, ce0144, ce0146 and ce0147, skipping ce0145.
    /// </summary>
    private bool SetZeroAndSpan(StringCollection sCol)
    {
        try
        {
            if (sCol == null || sCol.Count != 5)
                return false;
            SetVariable("ce0141", "1");
            SetVariable("ce0142", sCol[0]);
            SetVariable("ce0143", sCol[1]);
            SetVariable("ce0144", sCol[2]);
            SetVariable("ce0146", sCol[3]);
            SetVariable("ce0147", sCol[4]);
            if (TerminalConnected)
            {
                // The device message is sent only when a terminal is connected. Without a
                // connection the variables are still set and the method returns true.
                productTalkHandler(2, "1968");
            }
        }
        catch (Exception e)
        {
            // Any exception from the variable writes is logged and reported as false.
            System.Console.WriteLine("IND130 StartSmartCalibration " + e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// sCol[0] selects how many ranges are checked: "1", "2" or "3". Capacities come from
    /// sCol[1..3], and the increments come from sCol[4..6] through GetWeightAndUnit. Each failed
    /// check shows its own code through productTalkHandler(1, ...) and returns false before any
    /// variable is written.
    /// </summary>
    private bool ValidateAndUpdateCapInc(StringCollection sCol)
    {
        double dInc, dInc2, dcap2, dcap3, dInc3;
        double dRatio;
        string sResult, sResult2, sResultUnit;
        // Any sCol[0] other than "1", "2" or "3" matches no branch, so nothing is written and the
        // method returns true.
        string sCapUnit = sCol[0];
        try
        {
            if (sCapUnit == "1")     // One Capacity only
            {
                dcap2 = Convert.ToDouble(sCol[1]);
                sResultUnit = (sCol[4]);

                // GetWeightAndUnit splits the increment text, and only its first output is parsed
                // as the number.
                GetWeightAndUnit(sResultUnit, out sResult, out sResult2);
                dInc = Convert.ToDouble(sResult);
                // The ratio is computed before the range checks, but it is used only after the
                // capacity and increment have passed them. For example, capacity 60 with increment
                // 0.01 gives 6000, which lies inside 100..100000.
                dRatio = dcap2 / dInc;

                if (dcap2 <= 0 || dcap2 > 1000000)
                {
                    productTalkHandler(1, "2015");
                    return false;
                }

                if (dInc < .00001 || dInc > 500)
                {
                    productTalkHandler(1, "2016");
                    return false;
                }
                if (CheckIncrementSize(dInc) == false)
                {
                    productTalkHandler(1, "2018");
                    return false;
                }
                if (dRatio < 100 || dRatio > 100000)
                {
                    productTalkHandler(1, "1922");
                    return false;
                }

                // The values are stored exactly as entered, including the unit text of the
                // increment, not as the parsed numbers.
                SetVariable("99ce0108", sCol[1]);
                SetVariable("99ce0105", sCol[4]);
            }
            else if (sCapUnit == "2")                // Two Capacities
            {
                dcap2 = Convert.ToDouble(sCol[1]);
                sResultUnit = (sCol[4]);
                GetWeightAndUnit(sResultUnit, out sResult, out sResult2);
                dInc = Convert.ToDouble(sResult);
                dInc2 = Convert.ToDouble(sCol[2]);
                sResultUnit = (sCol[5]);
                GetWeightAndUnit(sResultUnit, out sResult, out sResult2);
                dInc3 = Convert.ToDouble(sResult);
                if (dcap2 <= 0 || dcap2 > 1000000)
                {
                    productTalkHandler(1, "2015");
                    return false;
                }

                if (dInc < .00001 || dInc > 500)
                {
                    productTalkHandler(1, "2016");
                    return false;
                }

                // In this branch dInc2 holds the second capacity (sCol[2]) and dInc3 holds the
                // second increment. It gets the same limit check as the first capacity.
                if (dInc2 <= 0 || dInc2 > 1000000)
                {
                    productTalkHandler(1, "2015");
                    return false;
                }

                if (dInc3 < .00001 || dInc3 > 500)
                {
                    productTalkHandler(1, "2016");
                    return false;
                }

                if (CheckIncrementSize(dInc) == false)
                {
                    productTalkHandler(1, "2018");
                    return false;
                }
                if (CheckIncrementSize(dInc3) == false)
                {
                    productTalkHandler(1, "2018");
                    return false;
                }

                dRatio = dcap2 / dInc;
                if (dRatio < 100 || dRatio > 100000)
                {
                    productTalkHandler(1, "1922");
                    return false;
                }
                dRatio = dInc2 / dInc3;
                if (dRatio < 100 || dRatio > 100000)
                {
                    productTalkHandler(1, "1923");
                    return false;
                }
                // Each range must be larger than the one before, both in capacity and in
                // increment. Equal values are rejected as well.
                if (dInc2 <= dcap2)
                {
                    productTalkHandler(1, "1925");
                    return false;
                }
                if (dInc3 <= dInc)
                {
                    productTalkHandler(1, "1927");
                    return false;
                }
                // The largest increment must be under 100 times the smallest. For example, 0.01
                // and 2 give 200, which is rejected with 2017, while 0.01 and 0.5 give 50, which
                // passes.
                dRatio = dInc3 / dInc;
                if (dRatio >= 100.0)
                {
                    productTalkHandler(1, "2017");
                    return false;
                }

                SetVariable("99ce0108", sCol[1]);
                SetVariable("99ce0105", sCol[4]);
                SetVariable("99ce0109", sCol[2]);
                SetVariable("99ce0106", sCol[5]);
            }
            else if (sCapUnit == "3")            // Three Capacities
            {
                // Same checks as the two-range branch, plus limit, ratio and ordering checks for
                // the third capacity (dcap3) and the third increment (dInc4).
                dcap2 = Convert.ToDouble(sCol[1]);
                sResultUnit = (sCol[4]);
                GetWeightAndUnit(sResultUnit, out sResult, out sResult2);
                dInc = Convert.ToDouble(sResult);
                dInc2 = Convert.ToDouble(sCol[2]);
                sResultUnit = (sCol[5]);
                GetWeightAndUnit(sResultUnit, out sResult, out sResult2);
                dInc3 = Convert.ToDouble(sResult);
                dcap3 = Convert.ToDouble(sCol[3]);
                sResultUnit = (sCol[6]);
                GetWeightAndUnit(sResultUnit, out sResult, out sResult2);
                double dInc4 = Convert.ToDouble(sResult);
                if (dcap2 <= 0 || dcap2 > 1000000)
                {
                    productTalkHandler(1, "2015");
                    return false;
                }

                if (dInc < .00001 || dInc > 500)
                {
                    productTalkHandler(1, "2016");
                    return false;
                }

                if (dInc2 <= 0 || dInc2 > 1000000)
                {
                    productTalkHandler(1, "2015");
                    return false;
                }

                if (dInc3 < .00001 || dInc3 > 500)
                {
                    productTalkHandler(1, "2016");
                    return false;
                }

                if (dcap3 <= 0 || dcap3 > 1000000)
                {
                    productTalkHandler(1, "2015");
                    return false;
                }

                if (dInc4 < .00001 || dInc4 > 500)
                {
                    productTalkHandler(1, "2016");
                    return false;
                }
                if (CheckIncrementSize(dInc) == false)
                {
                    productTalkHandler(1, "2018");
                    return false;
                }
                if (CheckIncrementSize(dInc3) == false)
                {
                    productTalkHandler(1, "2018");
                    return false;
                }
                if (CheckIncrementSize(dInc4) == false)
                {
                    productTalkHandler(1, "2018");
                    return false;
                }
                dRatio = dcap2 / dInc;
                if (dRatio < 100 || dRatio > 100000)
                {
                    productTalkHandler(1, "1922");
                    return false;
                }
                dRatio = dInc2 / dInc3;
                if (dRatio < 100 || dRatio > 100000)
                {
                    productTalkHandler(1, "1923");
                    return false;
                }
                dRatio = dcap3 / dInc4;
                if (dRatio < 100 || dRatio > 100000)
                {
                    productTalkHandler(1, "1924");
                    return false;
                }
                if (dInc2 <= dcap2)
                {
                    productTalkHandler(1, "1925");
                    return false;
                }
                if (dInc3 <= dInc)
                {
                    productTalkHandler(1, "1927");
                    return false;
                }
                if (dcap3 <= dInc2)
                {
                    productTalkHandler(1, "1926");
                    return false;
                }
                if (dInc4 <= dInc3)
                {
                    productTalkHandler(1, "1928");
                    return false;
                }
                // The spread check compares the third increment with the first, the smallest and
                // largest of the three increments.
                dRatio = dInc4 / dInc;
                if (dRatio >= 100.0)
                {
                    productTalkHandler(1, "2017");
                    return false;
                }

                SetVariable("99ce0108", sCol[1]);
                SetVariable("99ce0105", sCol[4]);
                SetVariable("99ce0109", sCol[2]);
                SetVariable("99ce0106", sCol[5]);
                SetVariable("99ce0110", sCol[3]);
                SetVariable("99ce0107", sCol[6]);
            }
        }
        catch (Exception)
        {
            // Any parse or conversion failure in any branch ends up here and shows code 1713.
            productTalkHandler(1, "1713");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Users 1 and 2 cannot be deleted. Any other user's three xu entries are overwritten with a
    /// single space; for example, user 5 clears xu0501, xu0502 and xu0503.
    /// </summary>
    private bool DeleteTerminalUser(StringCollection sCol)
    {
        if (sCol.Count != 1)
            return false;

        int nUserNumber = Convert.ToInt32(sCol[0]);
        if (nUserNumber == 1 || nUserNumber == 2)
        {
            productTalkHandler(2, "1965");
            return false;
        }

        string sValue = "xu" + nUserNumber.ToString("D2") + "01";
        SetVariable(sValue, " ");

        sValue = "xu" + nUserNumber.ToString("D2") + "02";
        SetVariable(sValue, " ");

        sValue = "xu" + nUserNumber.ToString("D2") + "03";
        SetVariable(sValue, " ");

        return true;
    }

    /// <summary>
    /// FTP user 2 cannot be deleted. The three fields of a user sit 6 apart in the nf01 block. For
    /// example, user 3 clears nf0103, nf0109 and nf0115.
    /// </summary>
    private bool DeleteFTPUser(StringCollection sCol)
    {
        if (sCol.Count != 1)
            return false;

        int nUserNumber = Convert.ToInt32(sCol[0]);
        if (nUserNumber == 2)
        {
            productTalkHandler(2, "1965");
            return false;
        }

        string sValue = "nf01" + nUserNumber.ToString("D2");
        SetVariable(sValue, " ");

        nUserNumber = nUserNumber + 6;
        sValue = "nf01" + nUserNumber.ToString("D2");
        SetVariable(sValue, " ");

        nUserNumber = nUserNumber + 6;
        sValue = "nf01" + nUserNumber.ToString("D2");
        SetVariable(sValue, " ");

        return true;
    }

    /// <summary>
    /// Writes five port settings plus the 99rp variable. The variable names use sCol[0] as passed,
    /// so "01" gives "rp0102". The numeric value of sCol[0] only decides whether port 1 needs the
    /// extra steps.
    /// </summary>
    private bool ApplyComChanges(StringCollection sCol)
    {
        int nPort = Convert.ToInt32(sCol[0]);
        // For port 1 on a connected, non-Ethernet terminal, productTalkHandler(3, "1954") must
        // return true before anything is written. A false result leaves all settings unchanged.
        if (nPort == 1 && TerminalConnected == true && IsEthernetConnection == false)
        {
            bool bResult = productTalkHandler(3, "1954");

            if (bResult == false)
                return false;
        }
        string sValue = "rp" + sCol[0] + "02";
        SetVariable(sValue, sCol[1]);

        sValue = "rp" + sCol[0] + "05";
        SetVariable(sValue, sCol[2]);

        sValue = "rp" + sCol[0] + "03";
        SetVariable(sValue, sCol[3]);

        sValue = "rp" + sCol[0] + "04";
        SetVariable(sValue, sCol[4]);

        sValue = "99rp" + sCol[0];
        SetVariable(sValue, sCol[5]);
        // After the writes, the same port-1 condition triggers productTalkHandler(34, ""). The
        // condition is checked again rather than reused.
        if (nPort == 1 && TerminalConnected == true && IsEthernetConnection == false)
        {
            productTalkHandler(34, "");
        }
        return true;
    }

    /// <summary>
    /// Writes four network values to nt0102..nt0105. When a terminal is connected,
    /// productTalkHandler(3, "1956") must return true first, and afterwards qc0149 is sent as "1"
    /// and productTalkHandler(34, "") runs.
    /// </summary>
    private bool ApplyEthernetChanges(StringCollection sCol)
    {
        if (TerminalConnected == true)
        {
            bool bResult = productTalkHandler(3, "1956");
            if (bResult == false)
                return false;
        }
        string sValue = "nt0102";
        SetVariable(sValue, sCol[0]);
        sValue = "nt0103";
        SetVariable(sValue, sCol[1]);
        sValue = "nt0104";
        SetVariable(sValue, sCol[2]);
        sValue = "nt0105";
        SetVariable(sValue, sCol[3]);

        if (TerminalConnected == true)
        {
            SendDataToDevice("qc0149", "1");
            productTalkHandler(34, "");
        }
        return true;
    }

    /// <summary>
    /// Expects mode, capacity, percentage and unit factor in that order. The result is written both
    /// to the wk&lt;mode&gt;19 variable and to the control of the same name. Wrong input, or any
    /// parse error, leaves both unchanged without reporting it.
    /// </summary>
    public void CalculateAndUpdateMinWeigh(StringCollection sCol)
    {
        if (sCol == null || sCol.Count != 4)
            return;

        try
        {
            string sMode = sCol[0];
            string sCapacity = sCol[1];

            string strV1;
            string strV2;

            GetWeightAndUnit(sCapacity, out strV1, out strV2);
            sCapacity = strV1;

            string sMinWeigh = sCol[2];
            string sUnit = sCol[3];

            double dCapacity = Convert.ToDouble(sCapacity);
            double dMinWeigh = Convert.ToDouble(sMinWeigh);
            double dUnit = Convert.ToDouble(sUnit);
            // The percentage becomes a fraction before dividing. For example, capacity 50, value 2
            // and factor 1 give 2 / 100 = 0.02, then 50 / 0.02 * 1 = 2500.
            dMinWeigh = dMinWeigh / 100.0;
            double dMinWeight = dCapacity / dMinWeigh * dUnit;
            string sMinWeight = dMinWeight.ToString();

            string sMinWeightID = "wk" + sMode + "19";
            SetVariable(sMinWeightID, sMinWeight);

            SetControlValue(sMinWeightID, sMinWeight);
        }
        catch (Exception)
        {
            // Do nothing
        }
    }

    /// <summary>
    /// Reset CalTest Test Table information.
    /// </summary>
    /// <param name="bShowMsg"></param>
    public void ResetCalTestTable(bool bShowMsg)
    {
        // The write-all flag is raised only while CreateCalTestTable(1) runs, and lowered before
        // the reset continues.
        m_bWriteAllInProgress = true;
        CreateCalTestTable(1);
        m_bWriteAllInProgress = false;
        // When the table could not be created, nothing is reset and the method just returns.
        if (m_dtCalTest1 != null)
        {
            // When bShowMsg is true, a false result from productTalkHandler(3, ...) cancels the
            // clear. When it is false, the rows are cleared without asking.
            if (bShowMsg)
            {
                bool bResult = productTalkHandler(3, "2002");
                if (bResult == false)
                    return;
            }
            m_dtCalTest1.Rows.Clear();
            // Recording the loaded table is what lets a later DeleteTableRow act on this table.
            m_nLoadedTable = EXCALTABLES.TABLE_CALTEST1;
            UpdateTable("");
        }
    }

    /// <summary>
    /// Reset Container Tare Table information.
    /// </summary>
    /// <param name="bShowMsg"></param>
    public void ResetContainerTareTable(bool bShowMsg)
    {
        // Follows the same sequence as ResetCalTestTable, but for the container table and with
        // code 2003.
        m_bWriteAllInProgress = true;
        CreateContainerTableList();
        m_bWriteAllInProgress = false;
        if (m_dtContainerTable != null)
        {
            if (bShowMsg)
            {
                bool bResult = productTalkHandler(3, "2003");
                if (bResult == false)
                    return;
            }
            m_dtContainerTable.Rows.Clear();
            m_nLoadedTable = EXCALTABLES.TABLE_CONTAINERTABLE;
            UpdateTable("");
        }
    }

    /// <summary>
    /// Reset TareTable information.
    /// </summary>
    /// <param name="bShowMsg"></param>
    public void ResetTareTable(bool bShowMsg)
    {
        // Follows the same sequence as ResetCalTestTable, but for the tare table and with code
        // 2004.
        m_bWriteAllInProgress = true;
        CreateTareTableList();
        m_bWriteAllInProgress = false;
        if (m_dtTareTable != null)
        {
            if (bShowMsg)
            {
                bool bResult = productTalkHandler(3, "2004");
                if (bResult == false)
                    return;
            }
            m_dtTareTable.Rows.Clear();
            m_nLoadedTable = EXCALTABLES.TABLE_TARETABLE;
            UpdateTable("");
        }
    }

    /// <summary>
    /// Reset ChangeLog information.
    /// </summary>
    /// <param name="bShowMsg"></param>
    public void ResetChangeLog(bool bShowMsg)
    {
        // Unlike the table resets, no table is created first. The optional gate runs before
        // anything else.
        if (bShowMsg)
        {
            bool bResult = productTalkHandler(3, "2005");
            if (bResult == false)
                return;
        }

        if (m_dtChangeTable != null)
        {
            m_dtChangeTable.Rows.Clear();
        }

        // The loaded table and the update are set even when m_dtChangeTable is null.
        m_nLoadedTable = EXCALTABLES.TABLE_CHANGE;
        UpdateTable("");
    }

    /// <summary>
    /// Reset Error Log information.
    /// </summary>
    public void ResetErrorLog()
    {
        // Takes no bShowMsg argument. It always asks through a Windows Forms Yes/No box instead of
        // productTalkHandler, and any answer other than Yes leaves the log as it was.
        CreateErrorTableList();
        if (m_dtErrorTable != null)
        {
            string sMessage = "Do you want to reset Error Log?";
            if (System.Windows.Forms.DialogResult.Yes == MessageBox.Show(sMessage, "InSite", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                m_dtErrorTable.Rows.Clear();
                m_nLoadedTable = EXCALTABLES.TABLE_ERROR;
                UpdateTable("");
            }
        }
    }

    /// <summary>
    /// Reset Maintenance Log information.
    /// </summary>
    /// <param name="bShowMsg"></param>
    public void ResetMaintenanceLog(bool bShowMsg)
    {
        // Follows the same order as ResetChangeLog: optional gate, clear if the table exists, then
        // set TABLE_MAINTENANCE and update even when the table is null.
        if (bShowMsg)
        {
            bool bResult = productTalkHandler(3, "2006");
            if (bResult == false)
                return;
        }

        if (m_dtMaintenanceTable != null)
        {
            m_dtMaintenanceTable.Rows.Clear();
        }

        m_nLoadedTable = EXCALTABLES.TABLE_MAINTENANCE;
        UpdateTable("");
    }

    /// <summary>
    /// Reset Target Table information.
    /// </summary>
    /// <param name="bShowMsg"></param>
    public void ResetTargetTable(bool bShowMsg)
    {
        // Follows the same sequence as ResetCalTestTable, but for the target table and with code
        // 2007.
        m_bWriteAllInProgress = true;
        CreateTargetTableList();
        m_bWriteAllInProgress = false;
        if (m_dtTargetTable != null)
        {
            if (bShowMsg)
            {
                bool bResult = productTalkHandler(3, "2007");
                if (bResult == false)
                    return;
            }
            m_dtTargetTable.Rows.Clear();
            m_nLoadedTable = EXCALTABLES.TABLE_TARGETTABLE;
            UpdateTable("");
        }
    }

    /// <summary>
    /// Delete row specified from the DataTable depending upon the table Loaded currently
    /// </summary>
    /// <param name="strParams"></param>
    private void DeleteTableRow(StringCollection strParams)
    {
        try
        {
            if (strParams == null || strParams.Count != 1)
            {
                return;
            }

            // The row is picked by position in the table recorded in m_nLoadedTable. Loaded-table
            // values without a case below do nothing.
            int nRowNum = Convert.ToInt32(strParams[0]);
            switch (m_nLoadedTable)
            {
                // The row is taken out of Rows: a row only marked deleted (one accepted before,
                // as when the list was left offline) stayed there, and the next Add's ordered
                // insert could not read it.
                case EXCALTABLES.TABLE_TARETABLE:
                    if (m_dtTareTable != null)
                        m_dtTareTable.Rows.RemoveAt(nRowNum);
                    break;
                case EXCALTABLES.TABLE_CONTAINERTABLE:
                    if (m_dtContainerTable != null)
                        m_dtContainerTable.Rows.RemoveAt(nRowNum);
                    break;
                case EXCALTABLES.TABLE_TARGETTABLE:
                    if (m_dtTargetTable != null)
                        m_dtTargetTable.Rows.RemoveAt(nRowNum);
                    break;
                case EXCALTABLES.TABLE_DISCRETE_INPUT:
                    // The discrete input and output tables only mark the row deleted. It stays in
                    // Rows until AcceptChanges is called on that table.
                    if (m_dtDIOInputTable != null)
                        m_dtDIOInputTable.Rows[nRowNum].Delete();
                    break;
                case EXCALTABLES.TABLE_DISCRETE_OUTPUT:
                    if (m_dtDIOOutputTable != null)
                        m_dtDIOOutputTable.Rows[nRowNum].Delete();
                    break;
                case EXCALTABLES.TABLE_CALTEST1:
                    if (m_dtCalTest1 != null)
                    {
                        // The row is marked deleted and then accepted, which takes it out of Rows.
                        // Steps are then renumbered from 1; for example, deleting index 1 from
                        // steps 1, 2, 3 leaves steps 1, 2.
                        m_dtCalTest1.Rows[nRowNum].Delete();
                        m_dtCalTest1.AcceptChanges();
                        int nRowCount = m_dtCalTest1.Rows.Count;

                        for (int nCount = 0; nCount < nRowCount; nCount++)
                        {
                            m_dtCalTest1.Rows[nCount][CALTEST_STEP] = nCount + 1;
                        }
                        m_dtCalTest1.AcceptChanges();
                    }
                    break;
            }
        }
        catch (Exception e)
        {
            // A bad index or parse error is only logged, and the tables are left as they were at
            // the point of failure.
            Console.WriteLine(" IND560 DeleteTableRow " + e.Message);
            return;
        }
    }


    #region CALTEST SECTION METHODS

    /// <summary>
    /// Add New CalTest Test record specfied to DataTable specified.
    /// </summary>
    /// <param name="dTable"></param>
    /// <param name="strParams"></param>
    private bool AddNewCalTestRecord(DataTable dTable, StringCollection strParams)
    {
        // Expects index, test load, tolerance and two prompt texts. An empty test load or
        // tolerance shows code 1587 and returns false before any row is added.
        if (dTable == null || strParams == null || strParams.Count != 5)
            return false;

        DataRow drRow = dTable.NewRow();
        if (strParams[1].Trim().Length > 0)
            drRow[CALTEST_TESTLOAD] = Convert.ToDouble(strParams[1]);
        else
        {
            productTalkHandler(1, "1587");
            return false;
        }

        if (strParams[2].Trim().Length > 0)
            drRow[CALTEST_TOLERANCE] = Convert.ToDouble(strParams[2]);
        else
        {
            productTalkHandler(1, "1587");
            return false;
        }

        drRow[CALTEST_PROMPT1] = strParams[3];
        drRow[CALTEST_PROMPT2] = strParams[4];
        // Every new row takes its unit from the current 90CALUNIT value, not from the arguments.
        drRow["Units"] = GetCurrentValue("90CALUNIT", true);
        int nIndex = Convert.ToInt32(strParams[0]);

        //If nIndex is greater than Source Table Rows Add the row
        if (nIndex >= dTable.Rows.Count)
        {
            // An index at or past the end appends the row, with Step set to the row count before
            // the add plus 1. For example, with 3 rows and index 5 the new row gets step 4. This
            // branch does not call AcceptChanges.
            nIndex = dTable.Rows.Count + 1;
            drRow[CALTEST_STEP] = nIndex;
            dTable.Rows.Add(drRow);
        }
        else //if nIndex is less then source table rows insert the row at the specified index
        {
            drRow[CALTEST_STEP] = nIndex;
            // Inserting moves later rows down, so every Step is rewritten as position + 1 and the
            // changes are accepted. For example, inserting at index 1 among 3 rows gives steps 1
            // to 4 in the new order.
            dTable.Rows.InsertAt(drRow, nIndex);
            //Recalculate the Step values
            int nRowCount = dTable.Rows.Count;

            for (int nCount = 0; nCount < nRowCount; nCount++)
            {
                dTable.Rows[nCount][CALTEST_STEP] = nCount + 1;
            }
            dTable.AcceptChanges();
        }
        return true;

    }

    #endregion CALTEST SECTION METHODS

    #endregion INDIFunCall Overrides



}
}
