/*
 * Builds and edits the in-memory DataTables behind the terminal's list screens, and starts an
 * external template editor. LoadDataTable maps a list name to one of the built-in tables, records
 * that choice in m_nLoadedTable and builds the table from terminal variables; any other name is
 * built from a column-definition file by CreateSharedVarDataTable. AddNewRecord then adds a
 * user-entered row to whichever table m_nLoadedTable names, so LoadDataTable has to run first. The
 * discrete I/O parse depends on PacSelected, which UpdatePacInfo derives from a terminal variable,
 * and on lookup text from GetAllValues. Failures are reported through productTalkHandler message
 * codes and Console output, and many of them end in a false return rather than an exception.
 */
using System;
using System.Data;		//for AddNewRecord
using System.Diagnostics;	//for FileVersion
using System.Windows.Forms; //for text box return
using System.Collections;
using System.Collections.Specialized;
using InsiteSecurity;
using LookupCaches = HashtableRegistry;
namespace Blade
{

public partial class InSiteTerminal
{

    #region CALTEST

    /// <summary>
    /// Adds one row built from strParams to the table chosen by m_nLoadedTable, which LoadDataTable
    /// sets. The calibration test tables are handed to AddNewCalTestRecord; tare, container and
    /// target rows are validated and inserted here. Any other loaded table leaves the switch and
    /// returns true without adding anything. strParams is positional, and the expected count
    /// differs per table: 6, 8 or 10.
    /// </summary>
    private bool AddNewRecord(StringCollection strParams)
    {
        // The flag is raised before any validation, so it stays true even when the add is rejected
        // below.
        m_bIsModified = true;

        try
        {
            switch (m_nLoadedTable)
            {
                case EXCALTABLES.TABLE_CALTEST1:
                    // The four calibration test tables share one helper, which receives the table
                    // to add to.
                    return AddNewCalTestRecord(m_dtCalTest1, strParams);
                case EXCALTABLES.TABLE_CALTEST2:
                    return AddNewCalTestRecord(m_dtCalTest2, strParams);
                case EXCALTABLES.TABLE_CALTEST3:
                    return AddNewCalTestRecord(m_dtCalTest3, strParams);
                case EXCALTABLES.TABLE_CALTEST4:
                    return AddNewCalTestRecord(m_dtCalTest4, strParams);
                case EXCALTABLES.TABLE_TARETABLE:
                    #region Tare Table
                    // Tare parameters in order: ID, tare weight, units position, description, N,
                    // total. A missing table or any other count rejects the call with only a
                    // console line and no user message.
                    if (m_dtTareTable == null || strParams.Count != 6)
                    {
                        Console.WriteLine("\tIND560 AddNewRecord Count mismatch ");

                        return false;
                    }

                    // NewRow only creates a detached row with the table's schema. It joins the
                    // table only at InsertAt or Add, so every early return below simply discards
                    // it.
                    DataRow drTare = m_dtTareTable.NewRow();

                    if (strParams[0].Length <= 0)
                    {
                        productTalkHandler(1, "1827");//Please specify the code
                        return false;
                    }

                    if (strParams[1].Length <= 0)
                    {
                        productTalkHandler(1, "1828");//Please specify the tareweight
                        return false;
                    }

                    // Doubling single quotes keeps an ID that contains an apostrophe from ending
                    // the filter's string literal. The match is made on the ID column compared as
                    // text.
                    string strSearch = "ID = '" + strParams[0].Replace("'", "''") + "'";
                    DataRow[] DupRow = m_dtTareTable.Select(strSearch);
                    if (DupRow != null && DupRow.Length >= 1)
                    {
                        productTalkHandler(1, "1829");//Tare already exists
                        return false;
                    }

                    // Any exception in this block ends in message 1852 and false. Examples are a
                    // non-numeric ID reaching Convert.ToInt32, or a value the column type rejects.
                    try
                    {
                        drTare["ID"] = strParams[0];
                        drTare["Tare"] = strParams[1];
                        drTare["UnitsPos"] = strParams[2];
                        drTare["Description"] = strParams[3];
                        drTare["N"] = strParams[4];
                        drTare["Total"] = strParams[5];

                        //Display Units
                        string strDTable = GetAllValues("90Trun");
                        // The 90Trun lookup text maps the units position to the units text shown
                        // in the grid.
                        drTare["Units"] = GetShDataDisplayValue(strDTable, strParams[2]);

                        #region Check if New Tare can be inserted inbetween
                        // The ID is checked as a number only after the text fields are filled. The
                        // row is still detached, so a rejection here leaves the table unchanged.
                        int nNewID = System.Convert.ToInt32(strParams[0]);
                        if (nNewID <= 0)
                        {
                            productTalkHandler(1, "2009"); //ID has to be > 0
                            return false;
                        }

                        // Keeps the table ordered by numeric ID: the row goes in before the first
                        // existing row with a larger ID. With IDs 1, 3, 7 and a new ID 5, the loop
                        // stops at index 2 and inserts there; a new ID 9 finds no larger ID and is
                        // appended.
                        int nID;
                        int nCount = m_dtTareTable.Rows.Count;
                        for (int i = 0; i < nCount; i++)
                        {
                            // Existing IDs are parsed again on every pass, so a stored ID that is
                            // not a whole number throws and ends in message 1852.
                            nID = System.Convert.ToInt32(m_dtTareTable.Rows[i]["ID"].ToString());
                            if (nNewID < nID)
                            {
                                //Insert
                                m_dtTareTable.Rows.InsertAt(drTare, i);
                                return true;
                            }
                        }

                        m_dtTareTable.Rows.Add(drTare);
                        #endregion
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("IND560 Addnewrecord " + e.Message);
                        productTalkHandler(1, "1852");//Tare could not be added.
                        return false;
                    }

                    // Breaking out of the switch reaches the final return true.
                    break;

                #endregion

                #region CONTAINER Table

                case EXCALTABLES.TABLE_CONTAINERTABLE:
                    // Container parameters in order: ID, tare, units position, minimum weight,
                    // maximum weight, description, N, total. The units position is index 2 even
                    // though it is written last below.
                    if (m_dtContainerTable == null || strParams.Count != 8)
                    {
                        Console.WriteLine("\tIND560 AddNewRecord Count mismatch ");

                        return false;
                    }

                    DataRow drContainer = m_dtContainerTable.NewRow();

                    if (strParams[0].Length <= 0)
                    {
                        productTalkHandler(1, "1827");//Please specify the code
                        return false;
                    }

                    if (strParams[1].Length <= 0)
                    {
                        productTalkHandler(1, "1828");//Please specify the tareweight
                        return false;
                    }

                    // This is the same duplicate test as for tares, and the message codes are
                    // shared with the tare table.
                    string strcSearch = "ID = '" + strParams[0].Replace("'", "''") + "'";
                    DataRow[] DDupRow = m_dtContainerTable.Select(strcSearch);
                    if (DDupRow != null && DDupRow.Length >= 1)
                    {
                        productTalkHandler(1, "1829");//Tare already exists
                        return false;
                    }

                    try
                    {
                        drContainer["ID"] = strParams[0];
                        drContainer["Tare"] = strParams[1];
                        drContainer[CONTAINER_MINWT] = strParams[3];
                        drContainer[CONTAINER_MAXWT] = strParams[4];
                        drContainer["Description"] = strParams[5];
                        drContainer["N"] = strParams[6];
                        drContainer["Total"] = strParams[7];
                        drContainer["UnitsPos"] = strParams[2];

                        //Display Units
                        string strContainerTable = GetAllValues("90Trun");
                        drContainer["Units"] = GetShDataDisplayValue(strContainerTable, strParams[2]);

                        #region Check if New Tare can be inserted inbetween
                        // Same ordered insertion by numeric ID as the tare table, applied to
                        // container IDs.
                        int nNewcID = System.Convert.ToInt32(strParams[0]);
                        if (nNewcID <= 0)
                        {
                            productTalkHandler(1, "2009"); //ID has to be > 0
                            return false;
                        }

                        int ncID;
                        int ncCount = m_dtContainerTable.Rows.Count;
                        for (int i = 0; i < ncCount; i++)
                        {
                            ncID = System.Convert.ToInt32(m_dtContainerTable.Rows[i]["ID"].ToString());
                            if (nNewcID < ncID)
                            {
                                //Insert
                                m_dtContainerTable.Rows.InsertAt(drContainer, i);
                                return true;
                            }
                        }

                        m_dtContainerTable.Rows.Add(drContainer);
                        #endregion
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("IND560 Addnewrecord " + e.Message);
                        productTalkHandler(1, "1852");//Tare could not be added.
                        return false;
                    }

                    break;

                #endregion

                #region TARGET Table

                case EXCALTABLES.TABLE_TARGETTABLE:
                    // Target parameters: ID, description, target, units position, spill, the
                    // non-symmetrical tolerance pair at 5 and 6, fine, and the symmetrical pair at
                    // 8 and 9. Only one tolerance pair is stored, chosen by ds0113.
                    if (m_dtTargetTable == null || strParams.Count != 10)
                    {
                        Console.WriteLine("\tIND560 AddNewRecord Count mismatch ");

                        return false;
                    }

                    DataRow drTarget = m_dtTargetTable.NewRow();

                    // ds0113 is read once and decides two things below: whether an empty target is
                    // allowed, and which tolerance pair is stored (8 and 9 when it is "1",
                    // otherwise 5 and 6).
                    string strVal = GetCurrentValue("ds0113", true);

                    if (strParams[0].Length <= 0)
                    {
                        productTalkHandler(1, "1827");//Please specify the id
                        return false;
                    }

                    // An empty target passes only when ds0113 is "1"; it is then stored as 0.
                    if (strParams[2].Length <= 0 && strVal != "1")
                    {
                        productTalkHandler(1, "1828");//Please specify the target
                        return false;
                    }

                    string strTarSearch = "ID = '" + strParams[0].Replace("'", "''") + "'";
                    DataRow[] DupTarRow = m_dtTargetTable.Select(strTarSearch);
                    if (DupTarRow != null && DupTarRow.Length >= 1)
                    {
                        productTalkHandler(1, "1829");//Target already exists
                        return false;
                    }

                    try
                    {
                        drTarget["ID"] = strParams[0];
                        drTarget["Description"] = strParams[1];
                        if(strParams[2].Trim().Length<=0)
                        {
                            strParams[2]="0";
                        }
                        drTarget[TARGET_TARGET] = strParams[2];
                        drTarget["UnitsPos"] = strParams[3];
                      
                        if(strParams[4].Trim().Length<=0)
                        {
                            strParams[4]="0";
                        }
                        drTarget[TARGET_SPILL] = strParams[4];
                        //Check if Spill is Greater than Target
                        double nTarget = System.Convert.ToDouble(strParams[2]);
                        double nSpill = System.Convert.ToDouble(strParams[4]);

                        // Each later check reuses nSpill for the value being compared and rejects
                        // when that value exceeds the target. The checks apply only while
                        // m_bIsTargetEnable is set, and LoadDataTable refreshes that flag for the
                        // target table. Example: target 10 with spill 12 gives message 2008; with
                        // target checks off, the row is accepted.
                        if (nTarget < nSpill && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008"); //Target can't be Smaller than Spill
                            return false;
                        }

                        // The chosen tolerance pair is written to both the tolerance columns and
                        // the upper and lower limit columns, so for a new row the two column pairs
                        // hold the same values.
                        if (strVal == "1")
                        {
                            //Symmetrical
                            drTarget[TARGET_PTOL] = strParams[8];
                            drTarget[TARGET_MTOL] = strParams[9];
                            drTarget[TARGET_UPPERLIMIT] = strParams[8];
                            drTarget[TARGET_LOWERLIMIT] = strParams[9];

                            nSpill = System.Convert.ToDouble(strParams[8]);
                            if (nTarget < nSpill && m_bIsTargetEnable)
                            {
                                productTalkHandler(1, "2008"); //Target can't be Smaller than Spill
                                return false;
                            }

                            nSpill = System.Convert.ToDouble(strParams[9]);
                            if (nTarget < nSpill && m_bIsTargetEnable)
                            {
                                productTalkHandler(1, "2008"); //Target can't be Smaller than Spill
                                return false;
                            }
                        }  
                        else
                        {
                            //Non-Symmetrical
                            drTarget[TARGET_PTOL] = strParams[5];
                            drTarget[TARGET_MTOL] = strParams[6];
                            drTarget[TARGET_UPPERLIMIT] = strParams[5];
                            drTarget[TARGET_LOWERLIMIT] = strParams[6];

                            nSpill = System.Convert.ToDouble(strParams[5]);
                            if (nTarget < nSpill && m_bIsTargetEnable)
                            {
                                productTalkHandler(1, "2008"); //Target can't be Smaller than Spill
                                return false;
                            }

                            nSpill = System.Convert.ToDouble(strParams[6]);
                            if (nTarget < nSpill && m_bIsTargetEnable)
                            {
                                productTalkHandler(1, "2008"); //Target can't be Smaller than Spill
                                return false;
                            }
                        }

                        // Fine is checked last, after the tolerances, and the first failing check
                        // decides the message.
                        if(strParams[7].Trim().Length<=0)
                        {
                            strParams[7]="0";
                        }
                        drTarget[TARGET_FINE] = strParams[7];
                        nSpill = System.Convert.ToDouble(strParams[7]);
                        if (nTarget < nSpill && m_bIsTargetEnable)
                        {
                            productTalkHandler(1, "2008"); //Target can't be Smaller than Spill
                            return false;
                        }

                        //Display Units
                        string strDTable = GetAllValues("90Trun");
                        drTarget["Units"] = GetShDataDisplayValue(strDTable, strParams[3]);

                        #region Check if New Tare can be inserted inbetween
                        // Same ordered insertion by numeric ID as the tare table. The ID test
                        // comes after all the weight checks, so a bad weight is reported before a
                        // non-positive ID.
                        int nNewID = System.Convert.ToInt32(strParams[0]);
                        if (nNewID <= 0)
                        {
                            productTalkHandler(1, "2009"); //ID has to be > 0
                            return false;
                        }

                        int nID;
                        int nCount = m_dtTargetTable.Rows.Count;
                        for (int i = 0; i < nCount; i++)
                        {
                            nID = System.Convert.ToInt32(m_dtTargetTable.Rows[i]["ID"].ToString());
                            if (nNewID < nID)
                            {
                                //Insert
                                m_dtTargetTable.Rows.InsertAt(drTarget, i);
                                return true;
                            }
                        }

                        m_dtTargetTable.Rows.Add(drTarget);
                        #endregion
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("IND560 Addnewrecord " + e.Message);
                        productTalkHandler(1, "1852");//Target could not be added.
                        return false;
                    }

                    break;
                #endregion

            }
        }
        catch (Exception e)
        {
            // Exceptions outside the per-table try blocks end here without any user message.
            // Examples are one from AddNewCalTestRecord, or reading Count on a null strParams.
            Console.WriteLine("IND310 AddNewRecord " + e.Message);
            return false;
        }

        // Reached after an append at the end of a table, after a break, or when the loaded table
        // has no case.
        return true;
    }

    #endregion

    #region Template

    /// <summary>
    /// sCol[0] is the program beside InSite; sCol[1] and sCol[2] are joined with a space to form
    /// its arguments. While a terminal is connected the editor is not started.
    /// </summary>
    private bool InvokeTemplateEditor(StringCollection sCol)
    {
        // While a terminal is connected, only message 1964 is sent. Nothing is started, and the
        // method still returns true.
        if (TerminalConnected)
        {
            productTalkHandler(2, "1964");
        }
        else
        {
            try
            {
                // The program and its session files are in InSite's folder, whatever the current
                // directory.
                System.Diagnostics.ProcessStartInfo psEditor = new System.Diagnostics.ProcessStartInfo(System.IO.Path.Combine(WorkingDir, sCol[0]), sCol[1] + " " + sCol[2]);
                psEditor.WorkingDirectory = WorkingDir;
                // Process.Start returns once the program is launched, and its exit is not awaited.
                // A missing program, or an sCol with fewer than three entries, throws and is
                // reported as 1807.
                System.Diagnostics.Process.Start(psEditor);
            }
            catch (Exception)
            {
                productTalkHandler(1, "1807");
                return false;
            }
            productTalkHandler(2, "1963");
        }
        return true;
    }

    /// <summary>
    /// Resets soft-key variables kh0105 through kh0119 to their default values. For i = 5, "kh01"
    /// plus the two-digit "05" gives "kh0105"; 15 variables are reset, and kh0101 to kh0104 are
    /// left as they are.
    /// </summary>
    private void LoadDefaultSoftKeys()
    {
        string strkey = "kh01";
        for (int i = 5; i <= 19; i++)
        {
            string strsvar = strkey + i.ToString("D2");
            string strval = GetDefaultValue(strsvar, 0);
            SetVariable(strsvar, strval);
        }
        return;
    }

    #endregion

    #region AfterTerminalConnect

    /// <summary>
    /// Public hook whose only step is ClearUpdateValues.
    /// </summary>
    public void AfterTerminalConnect()
    {
        //Clear the cache
        ClearUpdateValues();
    }

    /// <summary>
    /// Sets PacSelected from bit 3 (value 8) of the second space-separated token of xd0151;
    /// CreateDiscreteIOList uses it to choose between the fill and non-fill assignment lookups.
    /// Example: a token of 12 gives 12 &amp; 8 = 8, so PacSelected becomes 1; a token of 5 gives 0.
    /// </summary>
    private void UpdatePacInfo()
    {
        try
        {
            string strVal = GetCurrentValue("xd0151", true);
            // Split on single spaces keeps empty tokens, so doubled spaces change the token count.
            // A count other than 40, a non-numeric second token, or any other exception leaves
            // PacSelected at 0.
            string[] strTokens = strVal.Split(' ');
            //Check if we have 40 tokens
            if (strTokens.Length != 40)
            {
                //Something wrong 
                PacSelected = 0;
                return;
            }
            int nPos = System.Convert.ToInt32(strTokens[1]);
            if ((nPos & 8) == 8) // Bit position 
            {
                //Fillweighing
                PacSelected = 1;
            }
            else
            {
                //Batch
                PacSelected = 0;
            }
        }
        catch (Exception e)
        {
            PacSelected = 0;
            Console.WriteLine("IND560 UpdatePacInfo" + e.Message);
        }
    }
    #endregion

    #region LoadDataTable
    /// <summary>
    /// Selects and builds the table for list name sTable and returns it through dtTable. Built-in
    /// names set m_nLoadedTable, the table AddNewRecord edits, and call the matching builder. Any
    /// other name is built from sFileName by CreateSharedVarDataTable with empty rows kept. The
    /// return value is the builder's result; dtTable is assigned regardless of it, so a false
    /// return can still come with a table.
    /// </summary>
    public bool LoadDataTable(string sTable, string sFileName, ref DataTable dtTable)
    {
        // The name lookup is built once and kept in the static HashtableRegistry.IndexCache,
        // reached through the LookupCaches alias, so later calls reuse it. Its keys are lowercase
        // to match the ToLower applied to sTable.
        if (LookupCaches.IndexCache == null)
        {
            //Create a hash table first
            Hashtable ht = new Hashtable(44, 0.50F);

            ht.Add("calibrationtestlist1", EXCALTABLES.TABLE_CALTEST1);
            ht.Add("calibrationtestlist2", EXCALTABLES.TABLE_CALTEST2);
            ht.Add("calibrationtestlist3", EXCALTABLES.TABLE_CALTEST3);
            ht.Add("calibrationtestlist4", EXCALTABLES.TABLE_CALTEST4);
            ht.Add("calfreecalculatelist1", EXCALTABLES.TABLE_CALFREE1);
            ht.Add("calfreecalculatelist2", EXCALTABLES.TABLE_CALFREE2);
            ht.Add("calfreecalculatelist3", EXCALTABLES.TABLE_CALFREE3);
            ht.Add("calfreecalculatelist4", EXCALTABLES.TABLE_CALFREE4);
            ht.Add("shiftlist1", EXCALTABLES.TABLE_SHIFTVAL1);
            ht.Add("shiftlist2", EXCALTABLES.TABLE_SHIFTVAL2);
            ht.Add("shiftlist3", EXCALTABLES.TABLE_SHIFTVAL3);
            ht.Add("shiftlist4", EXCALTABLES.TABLE_SHIFTVAL4);
            ht.Add("taretablelist", EXCALTABLES.TABLE_TARETABLE);
            ht.Add("targettablelist", EXCALTABLES.TABLE_TARGETTABLE);
            ht.Add("containertablelist", EXCALTABLES.TABLE_CONTAINERTABLE);
            ht.Add("alibilist", EXCALTABLES.TABLE_ALIBI);
            ht.Add("errorlist", EXCALTABLES.TABLE_ERROR);
            ht.Add("maintenancelist", EXCALTABLES.TABLE_MAINTENANCE);
            ht.Add("changelist", EXCALTABLES.TABLE_CHANGE);
            ht.Add("discreteinputlist", EXCALTABLES.TABLE_DISCRETE_INPUT);
            ht.Add("discreteoutputlist", EXCALTABLES.TABLE_DISCRETE_OUTPUT);

            //Assign to global
            LookupCaches.IndexCache = ht;
        }
        // Cleared first so the caller's variable does not keep a table from an earlier call when
        // the name fails.
        dtTable = null;
        // These two calls run before any build. The matching 33 and 42 pair is sent on both the
        // normal and the exception path.
        productTalkHandler(41, "1976");
        productTalkHandler(41, "");
        bool bRet = false;
        try
        {
            //returns false if fails
            object o = LookupCaches.IndexCache[sTable.ToLower()];
            // A null lookup means the name is not built in, and the file-based builder is used
            // instead.
            if (o != null)
            {
                LOADTABLES index = (LOADTABLES)o;
                switch (index)
                {
                    case LOADTABLES.CALIBRATIONTESTLIST1: //calibrationtestlist1
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALTEST1;
                            bRet = CreateCalTestTable(1);
                            dtTable = m_dtCalTest1;
                            break;
                        }

                    case LOADTABLES.CALIBRATIONTESTLIST2: //calibrationtestlist2
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALTEST2;
                            bRet = CreateCalTestTable(2);
                            dtTable = m_dtCalTest2;
                            break;
                        }
                    case LOADTABLES.CALIBRATIONTESTLIST3: //calibrationtestlist3
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALTEST3;
                            bRet = CreateCalTestTable(3);
                            dtTable = m_dtCalTest3;
                            break;
                        }
                    case LOADTABLES.CALIBRATIONTESTLIST4: //calibrationtestlist4
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALTEST4;
                            bRet = CreateCalTestTable(4);
                            dtTable = m_dtCalTest4;
                            break;
                        }
                    case LOADTABLES.CALIBRATIONFREECALC1: //calfreecalculatelist1
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALFREE1;
                            bRet = CreateCalFREETable(1);
                            dtTable = m_dtCalFree1;
                            break;
                        }
                    case LOADTABLES.CALIBRATIONFREECALC2: //calfreecalculatelist2
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALFREE2;
                            bRet = CreateCalFREETable(2);
                            dtTable = m_dtCalFree2;
                            break;
                        }
                    case LOADTABLES.CALIBRATIONFREECALC3: //calfreecalculatelist3
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALFREE3;
                            bRet = CreateCalFREETable(3);
                            dtTable = m_dtCalFree3;
                            break;
                        }
                    case LOADTABLES.CALIBRATIONFREECALC4: //calfreecalculatelist4
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CALFREE4;
                            bRet = CreateCalFREETable(4);
                            dtTable = m_dtCalFree4;
                            break;
                        }
                    case LOADTABLES.SHIFTLIST1: //shiftlist1
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL1;
                            bRet = CreateShiftList(1);
                            dtTable = m_dtShiftVal1;
                            break;
                        }
                    case LOADTABLES.SHIFTLIST2: //shiftlist2
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL2;
                            bRet = CreateShiftList(2);
                            dtTable = m_dtShiftVal2;
                            break;
                        }
                    case LOADTABLES.SHIFTLIST3: //shiftlist3
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL3;
                            bRet = CreateShiftList(3);
                            dtTable = m_dtShiftVal3;
                            break;
                        }
                    case LOADTABLES.SHIFTLIST4: //shiftlist4
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL4;
                            bRet = CreateShiftList(4);
                            dtTable = m_dtShiftVal4;
                            break;
                        }
                    case LOADTABLES.TARETABLELIST: //taretablelist
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_TARETABLE;
                            bRet = CreateTareTableList();
                            dtTable = m_dtTareTable;
                            break;
                        }
                    case LOADTABLES.TARGETTABLELIST: //targettablelist
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_TARGETTABLE;
                            bRet = CreateTargetTableList();
                            // The target checks in AddNewRecord read m_bIsTargetEnable, so it is
                            // refreshed each time the target table loads.
                            m_bIsTargetEnable = IsTargetEnableInTargetTable();
                            dtTable = m_dtTargetTable;
                            break;
                        }
                    case LOADTABLES.CONTAINERTABLELIST: //Container
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CONTAINERTABLE;
                            bRet = CreateContainerTableList();
                            dtTable = m_dtContainerTable;
                            break;
                        }
                    case LOADTABLES.ALIBILIST: //Alibi
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_ALIBI;
                            bRet = CreateAlibiTableList();
                            dtTable = m_dtAlibiTable;
                            break;
                        }
                    case LOADTABLES.ERRORLIST: //Error
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_ERROR;
                            bRet = CreateErrorTableList();
                            dtTable = m_dtErrorTable;
                            break;
                        }
                    case LOADTABLES.MAINTENANCELIST: //Maintenance
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_MAINTENANCE;
                            bRet = CreateMaintenanceTableList();
                            dtTable = m_dtMaintenanceTable;
                            break;
                        }
                    case LOADTABLES.CHANGELIST: //Change
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_CHANGE;
                            bRet = CreateChangeTableList();
                            dtTable = m_dtChangeTable;
                            break;
                        }
                    case LOADTABLES.DISCRETEINPUTLIST: //discreteinputlist
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_DISCRETE_INPUT;
                            // The input and output lists share one builder, which fills
                            // m_dtDIOInputTable and m_dtDIOOutputTable together on its first
                            // successful run. The case only decides which of the two is returned.
                            bRet = CreateDiscreteIOList();
                            dtTable = m_dtDIOInputTable;
                            break;
                        }

                    case LOADTABLES.DISCRETEOUTPUTLIST: //discreteoutputlist
                        {
                            m_nLoadedTable = EXCALTABLES.TABLE_DISCRETE_OUTPUT;
                            bRet = CreateDiscreteIOList();
                            dtTable = m_dtDIOOutputTable;
                            break;
                        }
                }
            }
            else
            {
                // Passing false keeps rows whose key column is empty.
                bRet = CreateSharedVarDataTable(sFileName, ref dtTable,false);
            }
        }
        catch (Exception e)
        {
            // The exception path sends the same closing messages as the normal path before
            // returning false.
            productTalkHandler(41, "33");
            productTalkHandler(42, "");
            Console.WriteLine("IND560 LoadDataTable " + e.Message);
            return false;
        }

        productTalkHandler(41, "33");
        productTalkHandler(42, "");
        return bRet;

    }
    #endregion

    #region Discrete I/O

    /// <summary>
    /// The discrete I/O table is built only when it is still null. Later calls reuse the earlier
    /// result and do not read the terminal again. A caught exception discards the partial table
    /// and returns false.
    /// </summary>
    private bool CreateDiscreteIOList()
    {
        // Each configured entry is read from the terminal variables from ll0102 on and parsed into
        // location, polarity, assignment and channel. It is stored in m_dtDIOTable with a validity
        // code: 1 for input, 2 for output, 3 for rejected, or none when the text lacks a comma or
        // DI/RI. The rows are then split by validity into the input and output tables that
        // LoadDataTable returns.
        try
        {
            if (m_dtDIOTable == null)
            {
                m_dtDIOTable = new DataTable(DIO_TABLE);
                m_dtDIOTable.Columns.Add(DIO_LOCATION, System.Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add(DIO_POLARITY, System.Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add(DIO_CHANNEL, System.Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add(DIO_ASSIGNMENT, System.Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add(DIO_CHANNEL_INDEX, System.Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add(DIO_ASSN_INDEX, System.Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add(DIO_ORIG_VALUE, System.Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add(DIO_ISVALIDDIO, System.Type.GetType("System.Int32"));

                //Get the end marker
                string svar;
                string sval;
                string strFormat = "ll01{0}";
                //Get the number sets 
                svar = "ll0101";
                // ll0101 gives how many entries to read, and a non-numeric value falls back to 99.
                // With 3, the variables ll0102, ll0103 and ll0104 are read.
                sval = GetCurrentValue(svar, true);
                int nMaxRows = 99;
                try
                {
                    nMaxRows = System.Convert.ToInt32(sval);
                }
                catch (Exception)
                {
                    nMaxRows = 99;
                }
                int nXVar;
                DataRow dtRow = null;
                int nStartDI = 2;
                int x;
                for (x = 0; x < nMaxRows; x++)
                {
                    dtRow = m_dtDIOTable.NewRow();
                    // Entry x lives in ll01 followed by x + 2 as two digits, so x = 0 reads ll0102
                    // and x = 10 reads ll0112.
                    nXVar = nStartDI + x;
                    //construct the variable
                    svar = string.Format(strFormat, nXVar.ToString("D2"));

                    sval = GetCurrentValue(svar, true);
                    sval = sval.Trim();
                    // Empty entries add no row, and neither does text without a space, so row
                    // positions in m_dtDIOTable need not match entry numbers.
                    if (sval.Length > 0)
                    {
                        #region Parse Discrete
                        string sUc = sval.ToUpper();
                        //add the orignal set for testing
                        dtRow[DIO_ORIG_VALUE] = sUc;
                        // The text before the first space is the polarity letter, and only E or U
                        // is accepted below. The rest holds two comma-separated fields.
                        int nCurLoc = sUc.IndexOf(" ");
                        if (nCurLoc != (-1))
                        {
                            //Input or output
                            string sInOut = sUc.Substring(0, nCurLoc);
                            string sCrit = sUc.Substring(nCurLoc + 1, sUc.Length - (sInOut.Length + 1));
                            sCrit = sCrit.Trim();
                            //Find out if any DI position
                            int nDILoc = sCrit.IndexOf("DI");
                            int nRILoc = sCrit.IndexOf("RI");
                            int nNomalLoc = sCrit.IndexOf(",");
                            // An entry whose criteria lack a comma, or contain neither DI nor RI,
                            // is kept with only its original text and no validity. It is therefore
                            // left out of both filtered tables.
                            if (nNomalLoc != (-1) && (nRILoc != (-1) || nDILoc != (-1)))
                            {
                                string DIorRI;
                                // Have all
                                string strLoc = sCrit.Substring(0, nNomalLoc); //"ri00099"
                                string strPolCha = sCrit.Substring(nNomalLoc + 1, sCrit.Length -
                                    (strLoc.Length + 1));
                                // Whichever field contains DI or RI becomes the module field
                                // DIorRI, and the other becomes strLoc, so both field orders parse
                                // the same way.
                                int nLoc = strLoc.IndexOf("DI");
                                int nLoc2 = strLoc.IndexOf("RI");
                                if (nLoc >= 0 || nLoc2 >= 0)
                                {
                                    DIorRI = strLoc;
                                    strLoc = strPolCha;
                                    strPolCha = DIorRI;
                                }
                                else
                                {
                                    DIorRI = strPolCha;
                                }
                                // DI or RI is taken from the module field only, not from the assignment.
                                nDILoc = DIorRI.IndexOf("DI");
                                nRILoc = DIorRI.IndexOf("RI");
                                // Any polarity other than E or U marks the row invalid (3).
                                if (sInOut != "E" && sInOut != "U")
                                {
                                    dtRow[DIO_ISVALIDDIO] = 3; //invalid
                                    m_dtDIOTable.Rows.Add(dtRow);
                                }
                                else
                                {
                                    // Both fields are read at fixed positions, so each must be at
                                    // least six characters long. strLoc gives the assignment index
                                    // at 0-1, the channel at 2-3 and an index at 4-5; DIorRI gives
                                    // the module at 2-3 and the pin at 4-5. A shorter field, or a
                                    // non-numeric module or pin, throws and discards the whole
                                    // table.
                                    string strCh = strLoc.Substring(2, 2);
                                    string strIndex = strLoc.Substring(4, 2);
                                    string strAssIndex = strLoc.Substring(0, 2);

                                    string strMod = DIorRI.Substring(2, 2);
                                    string strPin = DIorRI.Substring(4, 2);

                                    int nPin = System.Convert.ToInt32(strPin);
                                    int nMod = System.Convert.ToInt32(strMod);

                                    string sLoca = DIorRI.Substring(0, 2);

                                    string sModule;
                                    string sDecimal = ".";
                                    bool bInputDIO = true;
                                    // Pins up to 4 are inputs, and higher pins are outputs
                                    // renumbered from 1. DI puts the module in the middle, RI puts
                                    // it first. Example: DIorRI "DI0206" gives module 2, pin 6, so
                                    // an output at "0.2.2"; "RI0303" gives an input at "3.0.3".
                                    if (nDILoc >= 0 && nPin <= 4)
                                    {
                                        //set the active module
                                        //calculate sModule
                                        sModule = "0" + sDecimal + nMod.ToString() + sDecimal + nPin.ToString();
                                        bInputDIO = true;
                                        dtRow[DIO_LOCATION] = sModule;
                                        dtRow[DIO_ISVALIDDIO] = 1;
                                    }
                                    else if (nRILoc >= 0 && nPin <= 4)
                                    {
                                        sModule = nMod.ToString() + sDecimal + "0" + sDecimal + nPin.ToString();
                                        bInputDIO = true;
                                        dtRow[DIO_LOCATION] = sModule;
                                        dtRow[DIO_ISVALIDDIO] = 1;
                                    }
                                    else if (nDILoc >= 0 && nPin > 4)
                                    {
                                        nPin -= 4;
                                        sModule = "0" + sDecimal + nMod.ToString() + sDecimal + nPin.ToString();
                                        bInputDIO = false;
                                        dtRow[DIO_LOCATION] = sModule;
                                        dtRow[DIO_ISVALIDDIO] = 2;
                                    }
                                    else if (nRILoc >= 0 && nPin > 4)
                                    {
                                        nPin -= 4;
                                        sModule = nMod.ToString() + sDecimal + "0" + sDecimal + nPin.ToString();
                                        bInputDIO = false;
                                        dtRow[DIO_LOCATION] = sModule;
                                        dtRow[DIO_ISVALIDDIO] = 2;
                                    }
                                    else
                                    {
                                        dtRow[DIO_ISVALIDDIO] = 3; //invalid
                                        m_dtDIOTable.Rows.Add(dtRow);
                                        continue;
                                    }

                                    //set the polarity
                                    if (sInOut == "E")
                                    {
                                        sModule = "+";
                                    }
                                    else
                                    {
                                        sModule = "-";
                                    }
                                    dtRow[DIO_POLARITY] = sModule;

                                    //Check if we have this as an Assignment
                                    string sTable;
                                    // The assignment lookup depends on direction and on
                                    // PacSelected as last set by UpdatePacInfo, so the
                                    // fill-weighing lookups are used only after that flag is 1.
                                    if (bInputDIO)
                                    {
                                        if (PacSelected == 1)
                                        {
                                            sTable = GetAllValues("90FillAssignment");
                                        }
                                        else
                                        {
                                            sTable = GetAllValues("90Assignment");
                                        }
                                    }
                                    else
                                    {
                                        if (PacSelected == 1)
                                        {
                                            sTable = GetAllValues("90OFillAssignment");
                                        }
                                        else
                                        {
                                            sTable = GetAllValues("90OAssignment");
                                        }
                                    }
                                    string sSrch = strLoc;
                                    sSrch = sSrch.ToLower();
                                    // This is a plain substring search: the lowercase strLoc must
                                    // appear anywhere in the lookup text, or the row is invalid
                                    // (3). When found, the lowercase text is stored as the
                                    // assignment index, and its display text is looked up in the
                                    // same table.
                                    if (sTable.IndexOf(sSrch) == (-1))
                                    {
                                        dtRow[DIO_ISVALIDDIO] = 3; //invalid
                                        m_dtDIOTable.Rows.Add(dtRow);
                                        continue;
                                    }
                                    sModule = sSrch;
                                    dtRow[DIO_ASSN_INDEX] = sModule;
                                    string strDisp = GetShDataDisplayValue(sTable, sModule); //display
                                    dtRow[DIO_ASSIGNMENT] = strDisp;

                                    //Check if we have this as an Channel
                                    sTable = GetAllValues("90Channel");
                                    sSrch = strLoc.ToLower();
                                    if (sTable.IndexOf(strLoc) == (-1))
                                    {
                                        sModule = System.Convert.ToInt32(strCh).ToString();
                                    }
                                    else
                                    {
                                        sModule = "0";
                                    }
                                    dtRow[DIO_CHANNEL_INDEX] = sModule;
                                    strDisp = GetShDataDisplayValue(sTable, sModule); //display
                                    dtRow[DIO_CHANNEL] = strDisp;

                                    //Add the row 
                                    m_dtDIOTable.Rows.Add(dtRow);
                                }
                            }
                            else
                            {
                                m_dtDIOTable.Rows.Add(dtRow);
                            }
                        }
                        #endregion Parse Discrete
                    }
                }

                //Check if we have 99 rows 
                #region Create valid Input and Output
                String strExp = "DIOValidity=" + ((int)InSiteTerminal.DIOValidity.INPUT_DIO).ToString();
                // Rows matching the DIOValidity input value are copied value by value into a
                // schema-only clone, so the result table shares no rows with m_dtDIOTable.
                m_dtDIOInputTable = m_dtDIOTable.Clone();
                DataRow[] dtRows = m_dtDIOTable.Select(strExp);
                for (x = 0; x < dtRows.Length; x++)
                {
                    dtRow = m_dtDIOInputTable.NewRow();
                    DataRow drMainRow = dtRows[x];
                    for (int xtemp = 0; xtemp < m_dtDIOTable.Columns.Count; xtemp++)
                    {
                        dtRow[xtemp] = drMainRow[xtemp];
                    }
                    m_dtDIOInputTable.Rows.Add(dtRow);
                }
                //Add Empty Ones
                for (; x < 99; x++)
                {
                    //Add a new row
                    dtRow = m_dtDIOInputTable.NewRow();
                    // Each result table is padded with empty rows up to 99 rows in total; 3 input
                    // entries give 96 empty rows. A table with 99 or more matches gets no padding.
                    m_dtDIOInputTable.Rows.Add(dtRow);
                }
                // The output table is built the same way, from rows with the output validity
                // value.
                strExp = "DIOValidity=" + ((int)InSiteTerminal.DIOValidity.OUTPUT_DIO).ToString();
                m_dtDIOOutputTable = m_dtDIOTable.Clone();
                dtRows = m_dtDIOTable.Select(strExp);
                for (x = 0; x < dtRows.Length; x++)
                {
                    dtRow = m_dtDIOOutputTable.NewRow();
                    DataRow drMainRow = dtRows[x];
                    for (int xtemp = 0; xtemp < m_dtDIOTable.Columns.Count; xtemp++)
                    {
                        dtRow[xtemp] = drMainRow[xtemp];
                    }
                    m_dtDIOOutputTable.Rows.Add(dtRow);
                }
                //Add Empty Ones
                for (; x < 99; x++)
                {
                    //Add a new row
                    dtRow = m_dtDIOOutputTable.NewRow();
                    m_dtDIOOutputTable.Rows.Add(dtRow);
                }
                #endregion
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("IND780 CreateDiscreteIOList " + e.Message);
            // Only the combined table is reset. Because the build runs only while m_dtDIOTable is
            // null, the next call starts again from the terminal; the input and output tables keep
            // whatever they held.
            m_dtDIOTable = null;
            return false;
        }
        return true;
    }

    #endregion Discrete I/O

    #region CreateSharedVarDataTable

    /// <summary>
    /// Builds a list table from a form file. Column definitions come from its Column table and the
    /// row count from its attributes table; each column's values are read from its shared variable
    /// starting at that column's start position. The display-tag column is numbered 1 to n instead
    /// of read. bRestrictEmpty drops rows whose key column is an empty string.
    /// </summary>
    private bool CreateSharedVarDataTable(string sFileName, ref DataTable dtTable,bool bRestrictEmpty)
    {
        dtTable = null;
        // An empty file name returns false with dtTable null.
        if (sFileName == "")
        {
            return false;
        }
        //Decrypt the script first
        DataSet iDs = new DataSet("Table");
        // The data set must hold tables named Column, FormProperties (Name from the first row) and
        // attributes (rowcount from the first row). A missing one throws, and this method has no
        // handler, so the exception reaches the caller; LoadDataTable catches it.
        SecurityUtils.DecryptFile(iDs, sFileName);
        DataTable dColTable = iDs.Tables["Column"];
        string sFormName = iDs.Tables["FormProperties"].Rows[0]["Name"].ToString();

        //Go thru the column table and get attributes
        int nCount = 0;
        int nCounter = 0;
        int iOldIndex = -1;
        //Get the column count
        nCount = dColTable.Rows.Count;
        bool bValue;
        TableColumn[] Cols = new TableColumn[nCount];
        // Each Column row supplies a name, shared variable, data type and start position. When
        // more than one row has DisplayTag true, the last becomes the display column.
        // Convert.ToBoolean throws on a value it cannot read as a boolean.
        for (int i = 0; i < nCount; i++)
        {
            Cols[i].sName = dColTable.Rows[i]["Name"].ToString();
            Cols[i].sSharedVar = dColTable.Rows[i]["SharedVariable"].ToString();
            Cols[i].sType = dColTable.Rows[i]["DataType"].ToString();
            Cols[i].nStartPos = System.Convert.ToInt32(dColTable.Rows[i]["DataBeginPos"].ToString());
            //Check if we have display tag and make this the main col
            bValue = System.Convert.ToBoolean(dColTable.Rows[i]["DisplayTag"]);
            if (bValue == true)
            {
                iOldIndex = i;
            }
        }
        //Get the number of rows
        DataTable dRowTable = iDs.Tables["attributes"];
        nCounter = System.Convert.ToInt32(dRowTable.Rows[0]["rowcount"]);
        // A row count of zero or less returns false after dtTable was cleared, so the caller gets
        // null.
        if (nCounter <= 0)
        {
            return false;
        }
        //This gets you the output datatable strucutre
        //Create a data table
        dtTable = new DataTable("Data");
        //Add all the columns
        StringCollection sCol;
        for (int x = 0; x < nCount; x++)
        {
            // Type names are matched case-insensitively: number becomes Int32, float becomes
            // Double, and anything else, enum included, is a string column.
            if (String.Compare(Cols[x].sType, "number", true) == 0)
            {
                dtTable.Columns.Add(Cols[x].sName, System.Type.GetType("System.Int32"));
            }
            else if (String.Compare(Cols[x].sType, "float", true) == 0)
            {
                dtTable.Columns.Add(Cols[x].sName, System.Type.GetType("System.Double"));
            }
            else
            {
                dtTable.Columns.Add(Cols[x].sName, System.Type.GetType("System.String"));
            }
        }
        //Add all the Rows
        DataRow dtRow;
        //this allows you to insert data directly
        for (int x = 0; x < nCounter; x++)
        {
            dtRow = dtTable.NewRow();
            // The display column gets a 1-based sequence, so 3 rows hold 1, 2 and 3. All other
            // cells start as DBNull.
            if (iOldIndex >= 0)
            {
                dtRow[iOldIndex] = x + 1;
            }
            dtTable.Rows.Add(dtRow);
        }
        //Got all the below 

        DataRowCollection dRows = dtTable.Rows;
        for (int x = 0; x < nCount; x++)
        {
            //skip the display col that we created
            if (x != iOldIndex)
            {
                // Here "enum" is compared case-sensitively, unlike the type checks above, so a
                // column typed "Enum" is read with GetVariableRange. Each column reads nCounter
                // values starting at its own start position.
                if (String.Compare(Cols[x].sType, "enum", false) == 0)
                {
                    sCol = GetEnumRangeValue(Cols[x].sSharedVar, Cols[x].nStartPos, nCounter);
                }
                else
                {
                    sCol = GetVariableRange(Cols[x].sSharedVar, Cols[x].nStartPos, nCounter);
                }
                // A column whose read returns a different number of values stays DBNull rather
                // than failing the whole table.
                if (nCounter != sCol.Count)
                {
                    Console.WriteLine("IND780 CreateSharedVarDataTable Count MISMATCH");
                    continue;
                }
                for (int y = 0; y < nCounter; y++)
                {
                    // Strings are stored into Int32 and Double columns as well, so the DataTable
                    // converts them. A value that does not convert throws out of this method.
                    dRows[y][x] = sCol[y];
                }
            }
        }

        // For the form named CommConnections, in any case, cells are blanked by connection type
        // before AcceptChanges, so the blanks count as original values.
        if (String.Compare(sFormName, "CommConnections", true) == 0)
        {
            VerifyCommConnections(dtTable, Cols[0].nStartPos, nCounter);
        }
        // AcceptChanges marks every row Unchanged, so later edits show up as changes against the
        // values read here.
        dtTable.AcceptChanges();

        if(bRestrictEmpty)
        {
            //Copy only required rows into a new datatable
            DataTable dtNewTable=dtTable.Clone();
            dtNewTable = dtTable.Clone();
            string strEx;
            string sCol1;
            // The filter column is the one after the display column, or the first column when
            // there is no display column or it is the last. Example: with the display column at 0
            // and three columns, rows are kept only when column 1 is not an empty string.
            if (iOldIndex >= 0)
            {
                if (dtTable.Columns.Count > (iOldIndex + 1))
                {
                    sCol1 = Cols[iOldIndex + 1].sName;
                }
                else
                {
                    sCol1 = Cols[0].sName;
                }
            }
            else
            {
                sCol1 = Cols[0].sName;
            }
            strEx = sCol1 + "<> ''";
            DataRow[] dRow = dtTable.Select(strEx); //no test ID can be empty
            // The kept rows are added to a fresh clone, so in the returned table they are in the
            // Added state, not Unchanged.
            for (int x = 0; x < dRow.Length; x++)
            {
                DataRow dRTemp;
                DataRow drRow = dtNewTable.NewRow();
                dRTemp = dRow[x];
                for (int y = 0; y < dtTable.Columns.Count; y++)
                {
                    drRow[y] = dRTemp[y];
                }
                dtNewTable.Rows.Add(drRow);
            }
            dtTable = dtNewTable;
        }
        return true;
    }

    /// <summary>
    /// Returns a new table with the same columns, holding copies of the rows whose column nCol is
    /// not an empty string; the input table is not changed. The filter names the column by its
    /// Caption, which equals the column name unless it was set separately.
    /// </summary>
    private DataTable RemoveEmptyRows(DataTable dtTable,int nCol)
    {
        string strEx = dtTable.Columns[nCol].Caption + "<> ''";
        DataRow[] dRow = dtTable.Select(strEx); //no test ID can be empty
        DataTable dtNewTable = dtTable.Clone();

        for (int x = 0; x < dRow.Length; x++)
        {
            DataRow drRow = dtNewTable.NewRow();
            DataRow dRTemp;
            dRTemp = dRow[x];
            for (int y = 0; y < dtTable.Columns.Count; y++)
            {
                drRow[y] = dRTemp[y];
            }
            dtNewTable.Rows.Add(drRow);
        }
        return dtNewTable;
    }

    #endregion CreateSharedVarDataTable


    #region CommConnections specifics
    //The table shd have only valid enteries
    private void VerifyCommConnections(DataTable dTable, int nStartPos, int nRowCount)
    {
        // Reads one connection-type value per row from the 99dc## range, starting at the first
        // column's position. The first empty value ends the pass, so later rows keep their values.
        StringCollection sCol = GetVariableRange("99dc##", nStartPos, nRowCount);
        for (int x = 0; x < sCol.Count; x++)
        {
            if (sCol[x] == "")
            {
                //After this we dont have any valid values
                return;
            }
            // Column 2 keeps its value only for type 4, and column 3 only for types 2, 4 and 7.
            // Example: type 2 blanks column 2 and keeps column 3, while type 1 blanks both.
            if (sCol[x] != "4")
            {
                dTable.Rows[x][2] = "";
            }
            if ((sCol[x] != "2") && (sCol[x] != "4") && (sCol[x] != "7"))
            {
                dTable.Rows[x][3] = "";
            }
        }
    }
    #endregion
}
}
