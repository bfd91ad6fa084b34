/*
 * Builds the DataTables that this class hands out, from three sources: ladder-logic rung values
 * read from the terminal, encrypted table-definition files whose columns are filled from
 * shared-variable ranges, and CSV history or table files copied from the terminal with
 * productTalkHandler command 31. LoadDataTable selects a table by name and GetDataTable selects
 * one by numeric id, and both hand off to the same Create methods. The m_dt fields act as a cache:
 * once a fixed table has been built, later calls return it as it is. In this file only
 * m_dtDIOTable is ever reset to null, so only the discrete I/O lists can be rebuilt after a
 * failure. File-defined tables are built fresh on every call and are not stored in a field.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Collections.Specialized;
using System.Security.Cryptography;
using InsiteSecurity;
namespace Blade
{


public partial class TableValueStore
{

    #region  Table loading related Methods
    /// <summary>
    /// Returns true and sets dtTable when the table is built. m_nLoadedTable is set before the
    /// build, so it changes even when the build then fails, and the default branch leaves it
    /// unchanged. Any exception gives false, including one from a null sTable. In the fixed cases
    /// dtTable is left untouched on failure. In the default case CreateSharedVarDataTable has
    /// already set it to null.
    /// </summary>
    public bool LoadDataTable(string sTable,string sFileName,ref DataTable dtTable)
    {
        try
        {
            // Lowercasing makes the name match case-insensitive, so "ShiftList2" reaches the
            // "shiftlist2" case.
            switch (sTable.ToLower())                                                               
            {
                    #region Calibration Test List    
                // Every fixed case follows one pattern: record the id, build or reuse the numbered
                // field, and hand that field back. A failed build returns false before dtTable is
                // assigned.
                case "calibrationtestlist1":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALTEST1;    
                    if (!CreateCalTestTable(1))
                        return false;
                    dtTable = m_dtCalTest1;
                    break;
                case "calibrationtestlist2":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALTEST2;
                    if (!CreateCalTestTable(2))
                        return false;
                    dtTable = m_dtCalTest2;
                    break;
                case "calibrationtestlist3":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALTEST3;
                    if (!CreateCalTestTable(3))
                        return false;
                    dtTable = m_dtCalTest3;
                    break;

                case "calibrationtestlist4":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALTEST4;
                    if (!CreateCalTestTable(4))
                        return false;
                    dtTable = m_dtCalTest4;
                    break;
                
#endregion

                #region Cal Free Test List
                case "calfreecalculatelist1":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALFREE1;
                    if (!CreateCalFREETable(1))
                        return false;
                    dtTable = m_dtCalFree1;
                    break;
                case "calfreecalculatelist2":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALFREE2;
                    if (!CreateCalFREETable(2))
                        return false;
                    dtTable = m_dtCalFree2;
                    break;
                
                case "calfreecalculatelist3":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALFREE3;
                    if (!CreateCalFREETable(3))
                        return false;
                    dtTable = m_dtCalFree3;
                    break;

                case "calfreecalculatelist4":
                    m_nLoadedTable = EXCALTABLES.TABLE_CALFREE4;
                    if (!CreateCalFREETable(4))
                        return false;
                    dtTable = m_dtCalFree4;
                    break;
                
#endregion 

                #region ShiftList 
                case "shiftlist1":
                    m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL1;
                    if (!CreateShiftList(1))
                        return false;
                    dtTable = m_dtShiftVal1;
                    break;

                case "shiftlist2":
                    m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL2;
                    if (!CreateShiftList(2))
                        return false;
                    dtTable = m_dtShiftVal2;
                    break;
                
                case "shiftlist3":
                    m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL3;
                    if (!CreateShiftList(3))
                        return false;
                    dtTable = m_dtShiftVal3;
                    break;

                case "shiftlist4":
                    m_nLoadedTable = EXCALTABLES.TABLE_SHIFTVAL4;
                    if (!CreateShiftList(4))
                        return false;
                    dtTable = m_dtShiftVal4;
                    break;
                
#endregion 

                case "taretablelist" :
                    m_nLoadedTable = EXCALTABLES.TABLE_TARETABLE;
                    if(!CreateTareTableList())
                        return false;
                    dtTable = m_dtTareTable;
                    break;

                case "targettablelist":
                    m_nLoadedTable = EXCALTABLES.TABLE_TARGETTABLE;
                    if(!CreateTargetTableList())
                        return false;
                    dtTable = m_dtTargetTable;
                    break;

                case "alibilist":
                    m_nLoadedTable = EXCALTABLES.TABLE_ALIBI;
                    if (!CreateAlibiTableList())
                        return false;
                    dtTable = m_dtAlibiTable;
                    break;

                case "errorlist":
                    m_nLoadedTable = EXCALTABLES.TABLE_ERROR;
                    if (!CreateErrorTableList())
                        return false;
                    dtTable = m_dtErrorTable;
                    break;

                case "maintenancelist":
                    m_nLoadedTable = EXCALTABLES.TABLE_MAINTENANCE;
                    if (!CreateMaintenanceTableList())
                        return false;
                    dtTable = m_dtMaintenanceTable;
                    break;

                case "changelist":
                    m_nLoadedTable = EXCALTABLES.TABLE_CHANGE;
                    if (!CreateChangeTableList())
                        return false;
                    dtTable = m_dtChangeTable;
                    break;

                // Both discrete cases call the same builder, which fills the input and output
                // lists together. Whichever case runs second reuses the cached result.
                case "discreteinputlist":
                    m_nLoadedTable = EXCALTABLES.TABLE_DISCRETE_INPUT;
                    if (!CreateDiscreteIOList())
                        return false;
                    dtTable = m_dtDIOInputTable;
                    break;

                case "discreteoutputlist":
                    m_nLoadedTable = EXCALTABLES.TABLE_DISCRETE_OUTPUT;
                    if (!CreateDiscreteIOList())
                        return false;
                    dtTable = m_dtDIOOutputTable;
                    break;

                // Any other name is treated as a file-defined table. Restriction is off here, so
                // rows with an empty search column are kept, unlike in GetDataTable.
                default:
                    if(!CreateSharedVarDataTable(sFileName, ref dtTable,false))
                        return false;
                    break;
            }
        }
        catch (Exception excp)
        {
            Console.WriteLine("IND780 LoadDataTable " + excp.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds m_dtDIOTable once from the ladder rungs and then splits it into m_dtDIOInputTable
    /// (validity 1) and m_dtDIOOutputTable (validity 2), each padded to 99 rows. When m_dtDIOTable
    /// already exists, nothing is read again and true is returned, so both lists show the terminal
    /// as it was at the first successful build.
    /// </summary>
    bool CreateDiscreteIOList( )
    {
        try
        {
            // A rung is placed in a list only when it starts with one of these two polarity
            // keywords. LL_LOCATION is the prefix of every rung's shared-data name.
            const string RUNG_MOV = "RUNGMOV";
            const string RUNG_MVNT = "RUNGMVNOT";
            const string LL_LOCATION =     "ll01";
            //This may be a brand new load table, or the first time through here.
            //If there is no existing table, create it and fill it, otherwise just
            //assume that it is already loaded.
            if ( m_dtDIOTable == null)
            {
                m_dtDIOTable = new DataTable( DIO_TABLE );
                m_dtDIOTable.Columns.Add( DIO_LOCATION, Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add( DIO_POLARITY, Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add( DIO_CHANNEL, Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add( DIO_ASSIGNMENT, Type.GetType("System.String"));

                m_dtDIOTable.Columns.Add( DIO_CHANNEL_INDEX, Type.GetType("System.String"));
                m_dtDIOTable.Columns.Add( DIO_ASSN_INDEX, Type.GetType("System.String"));

                m_dtDIOTable.Columns.Add( DIO_ORIG_VALUE, Type.GetType("System.String"));

                //This will be 1 for DI, 2 for DO, and 3 if unknown
                m_dtDIOTable.Columns.Add( DIO_ISVALIDDIO, Type.GetType("System.Int32"));

                //Loop to find all the ladder logic commands which control the discrete I/O
                String sLoc;
                // With the "D2" format below, index 2 gives "ll0102" and index 15 gives "ll0115".
                String sLL = LL_LOCATION + "{0}";
                sLoc = "ll0101";
                // ll0101 holds the number of rungs to read. The rungs themselves start one place
                // later, at ll0102.
                String sLLVal = GetCurrentValue(sLoc, true);

                int MaxLadderRungs;
                // A non-numeric rung count throws here, and no table is built. The method then
                // returns false, and the next call tries again.
                MaxLadderRungs = Convert.ToInt32( sLLVal );

                //---------- start at ll0102
                int nLLIndex;
                int nFactor = 2;
                // Example: a count of 3 reads ll0102, ll0103 and ll0104. A count of zero or less
                // reads nothing, and both lists then hold only blank padding.
                for (int i = 0; i < MaxLadderRungs; i++)
                {
                    // A row is made for every rung but is kept only by the branches that call
                    // Rows.Add. An empty rung, or a rung with no space in it, leaves no row at
                    // all.
                    DataRow dtRow = m_dtDIOTable.NewRow();
                    
                    nLLIndex = nFactor + i;
                    sLoc = String.Format(sLL, nLLIndex.ToString("D2"));
                    
                    sLLVal = GetCurrentValue( sLoc, true );
                    sLLVal = sLLVal.Trim();

                    //Ladder rung is empty, so we can skip it
                    if (sLLVal.Length > 0)
                    {
                        // Uppercasing lets the keyword and DI/RI checks match any case.
                        // DIO_ORIG_VALUE keeps this uppercased text, not the raw value.
                        sLLVal = sLLVal.ToUpper();

                        dtRow[DIO_ORIG_VALUE] = sLLVal;

                        // The text before the first space is taken as the polarity keyword and the
                        // rest as the operand list.
                        int nSpacePos = sLLVal.IndexOf(" ");
                        
                        
                        if (nSpacePos != -1)
                        {
                            String sPolarity = sLLVal.Substring(0, nSpacePos);
                            // This length is exactly the rest of the string after the space.
                            String sTail = sLLVal.Substring(nSpacePos+1, 
                                sLLVal.Length - (sPolarity.Length + 1));

                            sTail = sTail.Trim();

                            int nDIPos = sTail.IndexOf("DI");
                            int nRIPos = sTail.IndexOf("RI");
                            int nCommaPos = sTail.IndexOf(",");

                            // Rows added here carry only their original text. Their validity
                            // column stays unset, which matches neither 1 nor 2, so the filters
                            // below skip them.
                            if ( nCommaPos == -1
                                || (nDIPos == -1 && nRIPos == -1) )
                            {
                                //Invalid DI/DO
                                //Add a row, we still need something to write if it gets updated.

                                m_dtDIOTable.Rows.Add( dtRow );
                                continue;   //move on - unknown DIO line
                            }


                            // The operands are split at the first comma only; any later commas
                            // stay in sLast.
                            String sFirst = sTail.Substring(0, nCommaPos);
                            String sLast = sTail.Substring(nCommaPos + 1, 
                                            sTail.Length - (sFirst.Length + 1));

                            //There is no guarantee that the asignment will start the ladder rung

                            int nFirstDI = sFirst.IndexOf("DI");
                            int nFirstRI = sFirst.IndexOf("RI");

                            String sAssignment;
                            String sChannel;

                            // The tail is known to contain DI or RI, and a comma cannot fall
                            // inside those two letters, so the operand chosen as the channel
                            // always holds one of them.
                            if( nFirstDI >= 0 || nFirstRI >= 0 )
                            {
                                sChannel = sFirst;
                                sAssignment = sLast;
                            }
                            else
                            {
                                sAssignment = sFirst;
                                sChannel = sLast;
                            }
                            // DI or RI is taken from the channel only, not from the assignment.
                            nDIPos = sChannel.IndexOf("DI");
                            nRIPos = sChannel.IndexOf("RI");

                            // Any other keyword gets validity 3. The row is kept only for its
                            // original text.
                            if(sPolarity != RUNG_MOV && sPolarity != RUNG_MVNT)
                            {
                                dtRow[DIO_ISVALIDDIO] = 3;
                                //Invalid DI/DO
                                m_dtDIOTable.Rows.Add( dtRow );
                                continue;   //move on - unknown DIO line
                            }
                            else
                            {
                                // The assignment token is read by fixed positions: characters 0-1
                                // are the type, 2-3 the channel type and 4-5 the channel number. A
                                // token shorter than six characters throws here, and the exception
                                // is caught at the end of the method, which drops the table so
                                // that the next call builds it again.
                                String sChanType = sAssignment.Substring(2, 2);
                                String sChannelNumber = sAssignment.Substring(4, 2);

                                String sAssignType = sAssignment.Substring(0, 2);
                                // The channel token is also read by position: characters 2-3 are
                                // its number and 4-5 its value, and both are converted to int. For
                                // "DI0206" the number is 2 and the value is 6. Non-digit text
                                // throws and ends in the catch below.
                                String sAssignNumber = sChannel.Substring(2, 2);
                                String sAssignValue = sChannel.Substring(4, 2);

                                int nAssignValue = Convert.ToInt32(sAssignValue);
                                int nAssignNumber = Convert.ToInt32(sAssignNumber);

                                String sLocationFormat, sLocation;
                                sLocationFormat = "0";
                                String sSeparator = ".";

                                bool bIsInput = true;
                                
                                // Values up to 4 are inputs. Larger values are outputs, renumbered
                                // by subtracting 4. DI gives "0.number.value" and RI gives
                                // "number.0.value". Example: DI0206 has value 6, so it becomes
                                // output 2 at "0.2.2" with validity 2. RI0203 becomes input
                                // "2.0.3" with validity 1. Converting to int drops leading zeros.
                                if (nDIPos >= 0 && nAssignValue <= 4)
                                {
                                    //Input
                                    sLocation = sLocationFormat + sSeparator +
                                                nAssignNumber.ToString() + sSeparator + 
                                                nAssignValue.ToString();

                                    bIsInput = true;
                                    dtRow[DIO_LOCATION] = sLocation;
                                    dtRow[DIO_ISVALIDDIO] = 1;
                                }
                                else if (nRIPos >= 0 && nAssignValue <= 4)
                                {
                                    //Input
                                    sLocation = nAssignNumber + sSeparator + sLocationFormat + sSeparator + nAssignValue;

                                    bIsInput = true;

                                    dtRow[DIO_LOCATION] = sLocation;
                                    dtRow[DIO_ISVALIDDIO] = 1;
                                }
                                else if (nDIPos >= 0 && nAssignValue > 4)
                                {
                                    //Output
                                    nAssignValue -= 4;
                                    sLocation = sLocationFormat + sSeparator + nAssignNumber.ToString() + sSeparator + nAssignValue.ToString();
                                    bIsInput = false;

                                    dtRow[DIO_LOCATION] = sLocation;
                                    dtRow[DIO_ISVALIDDIO] = 2;
                                }
                                else if (nRIPos >= 0 && nAssignValue > 4)
                                {
                                    //Output
                                    nAssignValue -= 4;
                                    sLocation = nAssignNumber + sSeparator + sLocationFormat + sSeparator + nAssignValue;
                                    bIsInput = false;

                                    dtRow[DIO_LOCATION] = sLocation;
                                    dtRow[DIO_ISVALIDDIO] = 2;
                                }
                                else
                                {
                                    dtRow[DIO_ISVALIDDIO] = 3;
                                    //Invalid DI/DO
                                    m_dtDIOTable.Rows.Add( dtRow );
                                    continue;   //something didnt work out
                                }

                                // Only RUNGMOV and RUNGMVNOT reach this point, so anything that is
                                // not RUNGMOV is RUNGMVNOT and gets "-".
                                if (sPolarity == RUNG_MOV)
                                    sPolarity = "+";
                                else
                                    sPolarity = "-";


                                dtRow[DIO_POLARITY] = sPolarity;

                                //Display Names
                                String sControllerAssignLists;
                                if (bIsInput)
                                {
                                    // Inputs and outputs take their display names from different
                                    // assignment lists.
                                    sControllerAssignLists = GetAllValues("90Assignment");
                                }
                                else
                                {
                                    sControllerAssignLists = GetAllValues("90OAssignment");
                                }

                                
                                String sFromController = sAssignment;


                                sAssignment = sAssignment.ToLower();
                                // This is a plain substring search over the whole returned string,
                                // so an assignment that appears inside a longer entry also counts
                                // as found.
                                if (sControllerAssignLists.IndexOf(sAssignment) == -1)
                                {
                                    //The assignment may sit under any card, so in order to provide at least
                                    //a little bit of display name, the first matching assignment is picked,
                                    //no matter which card.

                                    sFromController = sAssignType + "[xx]" + sChannelNumber;
                                }

                                // IndexOf is case-sensitive, and the search text is lowercase, so
                                // only lowercase entries in the list can match.
                                sFromController = sFromController.ToLower();
                                if (sControllerAssignLists.IndexOf(sFromController) == -1)
                                {
                                    dtRow[DIO_ISVALIDDIO] = 3;

                                    //Setting to unknown keeps this from being added to the lists, but we
                                    //still need the original text in case something changes.

                                    m_dtDIOTable.Rows.Add( dtRow );
                                    continue;   //something didnt work out
                                }

                                //Set the values inside the rows.
                                String sValue = sFromController;
                                // The stored index is the lowercased text that matched: either the
                                // assignment itself or its "[xx]" form. For example, type "ab"
                                // with channel number "03" becomes "ab[xx]03".
                                dtRow[DIO_ASSN_INDEX] = sValue;
                                dtRow[DIO_ASSIGNMENT] = GetShDataDisplayValue(sControllerAssignLists, sValue);

                                //Now Channel
                                sControllerAssignLists = GetAllValues("90Channel");

                                sFromController = sAssignment.ToLower();        
                                // When the assignment text is not in the channel list, the index
                                // is the channel-type digits as an int, so "03" gives "3".
                                // Otherwise the index is "0". A non-numeric channel type throws
                                // and ends in the catch.
                                if (sControllerAssignLists.IndexOf(sAssignment) == -1)
                                {
                                    sValue = Convert.ToInt32( sChanType ).ToString();
                                }
                                else
                                {
                                    sValue = "0";
                                }

                                dtRow[DIO_CHANNEL_INDEX] = sValue;
                                dtRow[DIO_CHANNEL] = GetShDataDisplayValue(sControllerAssignLists, sValue);

                                
                                // This is the only place where a row with validity 1 or 2, and
                                // therefore a row that can appear in a list, is added.
                                m_dtDIOTable.Rows.Add( dtRow );
                            }
                        }
                    }
                }

                //-----------------  Populate the Input Table ------------//
                
                String sExpression = "DIOValidity=" + 1.ToString();   // 1 is for input

                //This allows us to have a nicely formatted 99 line table
                m_dtDIOInputTable = m_dtDIOTable.Clone();

                // Clone copies only the columns. The filter names its column by the literal
                // "DIOValidity", so DIO_ISVALIDDIO must carry that exact name.
                DataRow[] dtTemp = m_dtDIOTable.Select(sExpression);
                

                int i7;
                // Values are copied by column index, which works because the clone has the same
                // column order as the source.
                for (i7 = 0; i7  < dtTemp.Length; i7++)
                {
                    DataRow dtRowTarget = m_dtDIOInputTable.NewRow();
                    DataRow dtRowSource = dtTemp[i7];

                    int i8;
                    for (i8 = 0; i8 < m_dtDIOTable.Columns.Count; i8++)
                    {
                        dtRowTarget[i8] = dtRowSource[i8];
                    }

                    m_dtDIOInputTable.Rows.Add( dtRowTarget );
                }

                //We need a 99 line Table

                for ( ; i7 < 99; i7++)
                {
                    // Blank rows pad the list to 99. With 5 inputs, 94 blanks are added. With 99
                    // or more matches, nothing is added and every match is kept.
                    DataRow dtRowTarget = m_dtDIOInputTable.NewRow();
                    m_dtDIOInputTable.Rows.Add(dtRowTarget);
                }

                //-----------------  Populate the Output Table ------------//

                sExpression = "DIOValidity=" + 2.ToString();   // 2 is for Output
                
                //This allows us to have a nicely formatted 99 line table
                m_dtDIOOutputTable = m_dtDIOTable.Clone();

                // The output list repeats the input steps with validity 2. i7 restarts at 0, so
                // the padding counts output rows only.
                dtTemp = m_dtDIOTable.Select(sExpression);
                for (i7 = 0; i7  < dtTemp.Length; i7++)
                {
                    DataRow dtRowTarget = m_dtDIOOutputTable.NewRow();
                    DataRow dtRowSource = dtTemp[i7];

                    int i8;
                    for (i8 = 0; i8 < m_dtDIOTable.Columns.Count; i8++)
                    {
                        dtRowTarget[i8] = dtRowSource[i8];
                    }

                    m_dtDIOOutputTable.Rows.Add( dtRowTarget );
                }

                //We need a 99 line Table

                for ( ; i7 < 99; i7++)
                {
                    DataRow dtRowTarget = m_dtDIOOutputTable.NewRow();
                    m_dtDIOOutputTable.Rows.Add(dtRowTarget);
                }

            }
        }

        catch (Exception excp)
        {
            // Clearing the master table makes the next call rebuild everything instead of
            // returning the cached result.
            Console.WriteLine("IND780 CreateDiscreteIOList " + excp.Message);
            m_dtDIOTable = null;
            return false;
        }
        // This returns true only when the input and output tables have been built, or were
        // already built earlier.
        return true;
    }

    /// <summary>
    /// Builds a table from an encrypted definition file. Its "Column" table gives each column's
    /// name, shared variable, type, start position and DisplayTag flag, and its "attributes" table
    /// gives the row count. Each column is then filled from its shared-variable range. Returns
    /// false with dtTable null when the file name is empty or the row count is zero or less.
    /// Nothing is caught here: a missing table or column, or a failed conversion, throws to the
    /// caller.
    /// </summary>
    bool CreateSharedVarDataTable(String sFileName,ref DataTable dtTable,bool bRestrictEmpty)
    {
        dtTable = null;

        if (sFileName == "")
            return false;

        DataTable dtColumns;
        DataSet dsDT= new DataSet("Table");

        // Every read below depends on this call having filled the dataset with the "Column",
        // "FormProperties" and "attributes" tables.
        SecurityUtils.DecryptFile( dsDT, sFileName);

        dtColumns= dsDT.Tables["Column"];
        // The form name comes from the first FormProperties row and is used only to detect the
        // CommConnections form.
        String sName = dsDT.Tables["FormProperties"].Rows[0]["Name"].ToString();


        int nColCnt= 0;
        int nIndex= -1;
        int nRowCount=0;
        nColCnt = dtColumns.Rows.Count;

        TableColumn[] colAttr = new TableColumn[nColCnt];
        

        for (int i = 0; i < nColCnt; i++)
        {
            colAttr[i].sName= dtColumns.Rows[i]["Name"].ToString();
            colAttr[i].sSharedVar= dtColumns.Rows[i]["SharedVariable"].ToString();
            colAttr[i].sType = dtColumns.Rows[i]["DataType"].ToString();
            colAttr[i].nStartPos = Convert.ToInt32(dtColumns.Rows[i]["DataBeginPos"].ToString());

            // When several columns have DisplayTag set, the last one wins because nIndex is
            // overwritten. -1 means no column has it.
            bool bEnableState= Convert.ToBoolean(dtColumns.Rows[i]["DisplayTag"]);

            if (bEnableState == true)
                nIndex = i;
        }

        DataTable dtDesc = dsDT.Tables["attributes"];

        nRowCount = Convert.ToInt32(dtDesc.Rows[0]["rowcount"]);

        // dtTable was already set to null at the start, so the caller gets no table here.
        if (nRowCount<=0)
            return false;

        dtTable = new DataTable("Data");

        // col count equal to database col count.

        for (int i = 0; i < nColCnt; i++)
        {
            // The type names are compared ignoring case, so "Number" also becomes Int32. "enum"
            // and any unknown type become string columns.
            if ((String.Compare(colAttr[i].sType, "number", true)) == 0)
                dtTable.Columns.Add(colAttr[i].sName, Type.GetType("System.Int32"));
            else if ((String.Compare(colAttr[i].sType, "float", true)) == 0)
                dtTable.Columns.Add(colAttr[i].sName, Type.GetType("System.Double"));
            else
                dtTable.Columns.Add(colAttr[i].sName, Type.GetType("System.String"));
        }

        // add blank rows

        for (int i = 0; i < nRowCount; i++)
        {
            DataRow dtNewRow = dtTable.NewRow();

            // The display column numbers the rows from 1: row 0 gets 1 and row 4 gets 5. The loop
            // below skips this column, so these numbers are never overwritten.
            if(nIndex>=0)
                dtNewRow[nIndex] = i + 1;

            dtTable.Rows.Add(dtNewRow); // add blank rows

        }


        //---------------- Populate the Table with values ----------//
        
        DataRowCollection dtRowCol = dtTable.Rows;

        for (int i = 0; i < nColCnt; i++)
        {
            StringCollection iArray;

            if(i != nIndex)
            {
                // This "enum" check is case-sensitive, unlike the type mapping above. "Enum"
                // therefore gives a string column that is read with GetVariableRange.
                if(String.Compare(colAttr[i].sType,"enum",false)==0)
                    iArray = GetEnumRangeValue(colAttr[i].sSharedVar, colAttr[i].nStartPos, nRowCount);
                else
                    iArray = GetVariableRange(colAttr[i].sSharedVar, colAttr[i].nStartPos, nRowCount);

                // On a count mismatch the column stays unset in every row, and the method still
                // returns true.
                if (nRowCount != iArray.Count)
                {
                    //Console will get us back to it if it happens.
                    Console.WriteLine( "IND780 CreateSharedVarDataTable Count MISMATCH" );
                    continue;	//something went wrong!
                }

                for (int j = 0; j < nRowCount; j++)
                    dtRowCol[j][i] = iArray[j];
            }
        }

        //Comm connections need values restricted based upon other values
        if( String.Compare(sName, "CommConnections", true) == 0)
        {
            // The first column's start position is passed, so the connection types are read from
            // the same starting row as the table's data.
            VerifyCommConnections(dtTable, colAttr[0].nStartPos, nRowCount);
        }

        // AcceptChanges marks every loaded row, including the blanking done just above, as
        // unchanged. Row state then reflects only edits made after loading.
        dtTable.AcceptChanges();

        //------------ Consider Restricting the Output -------------//
        if (bRestrictEmpty)
        {
            //This allows us restrict the results to non-empty fields
            DataTable dtRestricted = dtTable.Clone();
            dtRestricted = dtTable.Clone();

            string sExpression;
            string sSearchCol;
            
            if (nIndex >= 0)
            {
                // The search column is the one right after the display column, or column 0 when
                // there is no such column. With the display column at 0 and four columns, the
                // search uses column 1. With the display column last, it uses column 0.
                if(dtTable.Columns.Count > nIndex + 1)
                    sSearchCol = colAttr[nIndex +1].sName;
                else
                    sSearchCol = colAttr[0].sName;
            }
            else
            {
                sSearchCol = colAttr[0].sName;
            }
            
            // Rows whose search column holds an empty string are left out of the restricted copy.
            sExpression = sSearchCol + "<> ''";

            DataRow[] dtTemp = dtTable.Select(sExpression);

            int i7;
            for(i7 = 0; i7 < dtTemp.Length; i7 ++)
            {
                DataRow dtRowTarget = dtRestricted.NewRow();
                DataRow dtRowSource = dtTemp[i7];

                for(int i8 = 0; i8 < dtTable.Columns.Count; i8 ++)
                {
                    dtRowTarget[i8] = dtRowSource[i8];
                }

                dtRestricted.Rows.Add( dtRowTarget );
            }
            // The filtered copy replaces the ref result; the full table is not kept anywhere.
            dtTable = dtRestricted;
        }
        return true;
    }

    /// <summary>
    /// Reads each row's connection type from the 99dc## range and blanks the columns that type
    /// cannot use. Column 2 is cleared for the listed types, and column 3 for every type except 4
    /// and 5. Type "4" clears only column 2, "5" clears neither, "1" clears only column 3, and "0"
    /// clears both. The i-th value is applied to the i-th row. An empty value stops the loop, and
    /// later rows are left as they are.
    /// </summary>
    void VerifyCommConnections( DataTable  dTable, int nStartPos, int nRowCount )
    {
        StringCollection iArray = GetVariableRange("99dc##", nStartPos, nRowCount);

        for (int i = 0; i < iArray.Count; i++)
        {
            if (iArray[i] == "")
                return;     //should probably never happen

            if (iArray[i] == "0" || //NONE
                iArray[i] == "2" || //USB Printer
                iArray[i] == "3" || //CDL Printer
                iArray[i] == "4" || //LISTEN
                iArray[i] == "7" || //RS422 LogIQ Remote
                iArray[i] == "8" || //RS485 LogIQscope
                iArray[i] == "9" || //LOGIQ LogIQprint
                iArray[i] == "11")  //RS485 AlnolorSicsExt
            {
                //Cannot Use Pin Connections
                dTable.Rows[i][2] = "";
            }

            if (iArray[i] != "4" && //LISTEN
                iArray[i] != "5")   //TALK
            {
                //Cannot Use Serial Connections
                dTable.Rows[i][3] = "";
            }
        }
    }

    /// <summary>
    /// Selects a table by numeric id and returns it, or null on failure. Only the history, tare,
    /// target and discrete ids have fixed builders. Every other id, including the calibration,
    /// cal-free and shift ids, goes to the file path with restriction on. Unlike LoadDataTable, it
    /// does not set m_nLoadedTable and catches nothing.
    /// </summary>
    public DataTable GetDataTable(int nTableId,String sFileName)
    {
        DataTable dtTable;
        bool bRes;

        switch (nTableId)
        {
        case (int)EXCALTABLES.TABLE_TARETABLE:
            bRes = CreateTareTableList();

            if (bRes)
                dtTable = m_dtTareTable;
            else
                return null;
            
            break;

        case (int)EXCALTABLES.TABLE_TARGETTABLE:
            bRes = CreateTargetTableList();

            if (bRes)
                dtTable = m_dtTargetTable;
            else
                return null;

            break;

        case (int)EXCALTABLES.TABLE_MAINTENANCE:
            bRes = CreateMaintenanceTableList();

            if (bRes)
                dtTable = m_dtMaintenanceTable;
            else
                return null;
            break;

        case (int)EXCALTABLES.TABLE_CHANGE:
            bRes = CreateChangeTableList();

            if (bRes)
                dtTable = m_dtChangeTable;
            else
                return null;
            break;

        case (int)EXCALTABLES.TABLE_ERROR:
            bRes = CreateErrorTableList();

            if (bRes)
                dtTable = m_dtErrorTable;
            else
                return null;
            break;
        case (int)EXCALTABLES.TABLE_ALIBI:
            bRes = CreateAlibiTableList();

            if (bRes)
                dtTable = m_dtAlibiTable;
            else
                return null;
            break;
        // Both discrete ids share the builder, so asking for one builds the other as well.
        case (int)EXCALTABLES.TABLE_DISCRETE_INPUT:
            bRes = CreateDiscreteIOList();

            if (bRes)
                dtTable = m_dtDIOInputTable;
            else
                return null;
            break;
        case (int)EXCALTABLES.TABLE_DISCRETE_OUTPUT:
            bRes = CreateDiscreteIOList();

            if (bRes)
                dtTable = m_dtDIOOutputTable;
            else
                return null;
            break;
        default:
            dtTable = null;
            // Restriction is on here, so rows with an empty search column are dropped.
            bRes = CreateSharedVarDataTable(sFileName, ref dtTable, true);
            if (bRes)
                return dtTable;

            return null;
        }

        return dtTable;
    }

   /// <summary>
   /// Builds the maintenance table once. It copies Maintenance.csv from the terminal into
   /// WorkingDir, passes each line to UpdateMaintenanceTable, and deletes the copy. Returns false
   /// only when the copy reports failure or the file is missing. An exception is logged and true is
   /// still returned.
   /// </summary>
   bool CreateMaintenanceTableList()
    {
        try
        {
            //Check if already created. if so return
            if (m_dtMaintenanceTable != null)
                return true;

            m_dtMaintenanceTable = new DataTable(MAINT_TABLE);
            m_dtMaintenanceTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtMaintenanceTable.Columns.Add("Username", Type.GetType("System.String"));
            m_dtMaintenanceTable.Columns.Add(MAINT_DEVICE, Type.GetType("System.String"));
            m_dtMaintenanceTable.Columns.Add(MAINT_EVENT, Type.GetType("System.String"));
            m_dtMaintenanceTable.Columns.Add(MAINT_STATUS, Type.GetType("System.String"));

            
            // The field is already set at this point. An empty table is therefore cached when the
            // terminal is not connected, and later calls return it from the check above even once
            // connected. The copy-failure and missing-file exits below leave the same cached table
            // behind.
            if (!TerminalConnected)
                return true;

            //copy the maintenance history file to the working directory
            String sCommand = "\\Terminal\\his,Maintenance.csv," + WorkingDir +",Maintenance.csv" + ",False";

            // Command 31 copies a file from the terminal. The argument is "source dir,source
            // file,target dir,target file,hide messages".
            bool bReadData = productTalkHandler.Invoke(31, sCommand);
            if (!bReadData)
                return false;

            String sFile = WorkingDir + "\\Maintenance.csv";
            if (File.Exists(sFile) == false)
            {
                System.Console.WriteLine("{0} does not exist.", sFile);
                return false;
            }
            else
            {
                // Each line is echoed to the console and then parsed, until the end of the stream.
                // The working copy is deleted once it has been read.
                System.IO.StreamReader sr = System.IO.File.OpenText(sFile);
                String sLine;

                while ((sLine = sr.ReadLine()) != null)
                {
                    System.Console.WriteLine(sLine);

                    UpdateMaintenanceTable(sLine);
                }
                System.Console.WriteLine("The end of the stream has been reached.");
                sr.Close();
                File.Delete(sFile);               // Delete this file
            }
        }
        catch (Exception excp)
        {
            // After an exception, the partly filled table stays cached and the method still
            // returns true.
            System.Console.WriteLine("IND780 CreateMaintTableList" + excp.Message);
        }
        return true;
    }

    /// <summary>
    /// Follows the same copy, parse and delete flow with Change.csv and UpdateChangeTable, and has
    /// the same caching and return rules.
    /// </summary>
    bool CreateChangeTableList()
    {
        try
        {
            //Check if already created. if so return
            if (m_dtChangeTable != null)
                return true;

            m_dtChangeTable = new DataTable(CHANGE_TABLE);
            m_dtChangeTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtChangeTable.Columns.Add("Username", Type.GetType("System.String"));
            m_dtChangeTable.Columns.Add(CHANGE_SDNAME, Type.GetType("System.String"));
            m_dtChangeTable.Columns.Add(CHANGE_VALUE, Type.GetType("System.String"));

            if (!TerminalConnected)
                return true;

            //copy the change history file to the working directory
            String sCommand = "\\Terminal\\his,Change.csv," + WorkingDir + ",Change.csv" + ",False";

            bool bReadData = productTalkHandler.Invoke(31, sCommand);
            if (!bReadData)
                return false;

            String sFile = WorkingDir + "\\Change.csv";
            if (File.Exists(sFile) == false)
            {
                System.Console.WriteLine("{0} does not exist.", sFile);
                return false;
            }
            else
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(sFile);
                String sLine;

                while ((sLine = sr.ReadLine()) != null)
                {
                    System.Console.WriteLine(sLine);

                    UpdateChangeTable(sLine);
                }
                System.Console.WriteLine("The end of the stream has been reached.");
                sr.Close();
                File.Delete(sFile);               // Delete this file
            }
        }

        catch (Exception excp)
        {
            System.Console.WriteLine("IND780 CreateChangeTableList" + excp.Message);
        }
        return true;
    }


    /// <summary>
    /// Follows the same flow with alibi.csv and UpdateAlibiTable. The table has six string columns.
    /// </summary>
    bool CreateAlibiTableList()
    {
        try
        {
            //Check if already created. if so return
            if (m_dtAlibiTable != null)
                return true;

            m_dtAlibiTable = new DataTable("alibi Table");
            m_dtAlibiTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add(ALIBI_TRANSACTION, Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add(ALIBI_BG, Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add("T", Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add("N", Type.GetType("System.String"));
            m_dtAlibiTable.Columns.Add("Units", Type.GetType("System.String"));


            if (!TerminalConnected)
                return true;

            //copy the alibi history file to the working directory
            String sCommand = "\\Terminal\\his,alibi.csv," + WorkingDir + ",alibi.csv" + ",False";

            bool bReadData = productTalkHandler.Invoke(31, sCommand);
            if (!bReadData)
                return false;

            String sFile = WorkingDir + "\\alibi.csv";
            if (File.Exists(sFile) == false)
            {
                System.Console.WriteLine("{0} does not exist.", sFile);
                return false;
            }
            else
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(sFile);
                String sLine;

                while ((sLine = sr.ReadLine()) != null)
                {
                    System.Console.WriteLine(sLine);

                    UpdateAlibiTable(sLine);
                }
                System.Console.WriteLine("The end of the stream has been reached.");
                sr.Close();
                File.Delete(sFile);               // Delete this file
            }
        }

        catch (Exception excp)
        {
            System.Console.WriteLine("IND780 CreatealibiTableList" + excp.Message);
        }
        return true;
    }

    /// <summary>
    /// Follows the same flow with Error.csv and UpdateErrorTable. The table has three string
    /// columns.
    /// </summary>
    bool CreateErrorTableList()
    {
        try
        {
            //Check if already created. if so return
            if (m_dtErrorTable != null)
                return true;

            m_dtErrorTable = new DataTable("error Table");
            m_dtErrorTable.Columns.Add("Date", Type.GetType("System.String"));
            m_dtErrorTable.Columns.Add(ERROR_SOURCE, Type.GetType("System.String"));
            m_dtErrorTable.Columns.Add(ERROR_MESSAGE, Type.GetType("System.String"));

            if (!TerminalConnected)
                return true;

            //copy the error history file to the working directory
            String sCommand = "\\Terminal\\his,Error.csv," + WorkingDir + ",Error.csv" + ",False";

            bool bReadData = productTalkHandler.Invoke(31, sCommand);
            if (!bReadData)
                return false;

            String sFile = WorkingDir + "\\Error.csv";
            if (File.Exists(sFile) == false)
            {
                System.Console.WriteLine("{0} does not exist.", sFile);
                return false;
            }
            else
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(sFile);
                String sLine;

                while ((sLine = sr.ReadLine()) != null)
                {
                    System.Console.WriteLine(sLine);

                    UpdateErrorTable(sLine);
                }
                System.Console.WriteLine("The end of the stream has been reached.");
                sr.Close();
                File.Delete(sFile);               // Delete this file
            }
        }

        catch (Exception excp)
        {
            System.Console.WriteLine("IND780 CreateerrorTableList" + excp.Message);
        }
        return true;
    }

    /// <summary>
    /// Follows the same flow, but copies Standard_a1.csv from the terminal's Tables folder instead
    /// of the history folder.
    /// </summary>
    bool CreateTareTableList()
    {
        try
        {
            //Check if already created. if so return
            if (m_dtTareTable != null)
                return true;

            m_dtTareTable = new DataTable("Tare Table");
#region Columns
            m_dtTareTable.Columns.Add("ID", Type.GetType("System.String"));
            m_dtTareTable.Columns.Add(TARE_TAREWT, Type.GetType("System.String"));
            m_dtTareTable.Columns.Add("Units", Type.GetType("System.String"));
            m_dtTareTable.Columns.Add("Description", Type.GetType("System.String"));
            // "N" is the only Int32 column, so UpdateTareTable must place a value there that
            // converts to an integer.
            m_dtTareTable.Columns.Add("N", Type.GetType("System.Int32"));
            m_dtTareTable.Columns.Add(TARE_TOTALWT, Type.GetType("System.String"));
#endregion

            if (!TerminalConnected)
                return true;

            //copy the tare table file to the working directory
            String sCommand = "\\Terminal\\Tables,Standard_a1.csv," + WorkingDir + ",Standard_a1.csv" + ",False";

            bool bReadData = productTalkHandler.Invoke(31, sCommand);
            if (!bReadData)
                return false;

            String sFile = WorkingDir + "\\Standard_a1.csv";
            if (File.Exists(sFile) == false)
            {
                System.Console.WriteLine("{0} does not exist.", sFile);
                return false;
            }
            else
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(sFile);
                String sLine;

                while ((sLine = sr.ReadLine()) != null)
                {
                    System.Console.WriteLine(sLine);

                    UpdateTareTable(sLine);
                }
                System.Console.WriteLine("The end of the stream has been reached.");
                sr.Close();
                File.Delete(sFile);               // Delete this file
            }
        }

        catch (Exception excp)
        {
            System.Console.WriteLine("IND780 CreateTareTableList" + excp.Message);
        }
        return true;
    }

    /// <summary>
    /// Follows the same flow with Standard_a2.csv from the Tables folder and UpdateTargetTable. All
    /// eight columns are strings.
    /// </summary>
    bool CreateTargetTableList()
    {
        try
        {
            //Check if already created. if so return
            if (m_dtTargetTable != null)
                return true;

            m_dtTargetTable = new DataTable("Target Table");
#region Columns
            m_dtTargetTable.Columns.Add("ID", Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add("Description", Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add(TARGET_TARGET, Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add("Units", Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add(TARGET_SPILL, Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add(TARGET_PTOL, Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add(TARGET_MTOL, Type.GetType("System.String"));
            m_dtTargetTable.Columns.Add(TARGET_FINE, Type.GetType("System.String"));
#endregion

            if (!TerminalConnected)
                return true;

            //copy the target table file to the working directory
            String sCommand = "\\Terminal\\Tables,Standard_a2.csv," + WorkingDir + ",Standard_a2.csv" + ",False";

            bool bReadData = productTalkHandler.Invoke(31, sCommand);
            if (!bReadData)
                return false;

            String sFile = WorkingDir + "\\Standard_a2.csv";
            if (File.Exists(sFile) == false)
            {
                System.Console.WriteLine("{0} does not exist.", sFile);
                return false;
            }
            else
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(sFile);
                String sLine;

                while ((sLine = sr.ReadLine()) != null)
                {
                    System.Console.WriteLine(sLine);
                    UpdateTargetTable(sLine);
                }
                System.Console.WriteLine("The end of the stream has been reached.");
                sr.Close();
                File.Delete(sFile);               // Delete this file
            }
        }

        catch (Exception excp)
        {
            System.Console.WriteLine("IND780 CreateTargetTableList" + excp.Message);
        }
        return true;
    }

    /// <summary>
    /// Splits a space-separated value into arrayList. Null or empty input returns false and leaves
    /// arrayList as it was passed in. Any other input replaces it with a new collection and returns
    /// true.
    /// </summary>
    bool ParseShiftListValue(String sVal,ref StringCollection arrayList)
    {
        if(sVal==null || sVal=="")
            return false;

        String sTmp, sLeftPart;
        sTmp = sVal;

        arrayList= new StringCollection();

        while(true)
        {
            // Each single space is a separator, so "a b  c" gives "a", "b", "" and "c". A trailing
            // space adds no empty last item, because the empty remainder is skipped.
            int nIndex= sTmp.IndexOf(' ');

            if (nIndex == -1 )
            {
                //0 or 1 items were left, callct the rest
                if (sTmp.Length > 0)
                    arrayList.Add(sTmp);

                return true;
            }

            sLeftPart = sTmp.Substring(0, nIndex);
            sTmp = sTmp.Remove(0, nIndex + 1);
            arrayList.Add(sLeftPart);

        }
      }

#endregion
}
}
