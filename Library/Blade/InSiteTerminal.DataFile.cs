/*
 * Loads and saves a product configuration as XML and resets it between uses. ReadFromDataXML
 * checks the header's product name and applies each variable through UpdateValue.
 * CheckforRestartTriggerAndUser holds back selected variables in parallel Ethernet and serial
 * lists so that UpdateRestartTriggers can apply them last. The tare, target, container,
 * calibration-test and calibration-free tables are then rebuilt from quoted CSV strings.
 * WriteToDataXML emits the same layout from the live tables, so the field order it writes must
 * match the indexes the Update*Table readers take. m_bWriteAllInProgress decides how triggers and
 * user variables are handled, and both load and save reset m_bIsModified.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Data;
using System.Windows.Forms;
namespace Blade
{

public partial class InSiteTerminal
{
        #region Private Functions
        /// <summary>
        /// Finds the row in m_dtVariables for a six-character ID made of command, subcommand and
        /// option pairs, returning -1 when nothing matches. IDs containing "[XX]" after position 0,
        /// or starting with "99", need an exact case-insensitive match. Otherwise a table entry
        /// such as "AB[XX]02" stands for an array. A request "AB0302" matches it when option "02"
        /// agrees and 3 lies between 1 and the group's maxValCount. The first matching row wins. A
        /// non-numeric subcommand, or a table ID shorter than six characters, throws inside the try
        /// and yields -1.
        /// </summary>
        private int GetVariableRecord(string sVariableID)
        {
            try
            {
                sVariableID = sVariableID.ToUpper();
                if (sVariableID.Length < 6)
                {
                    return (-1);
                }

                int i;
                string sCommand;
                string sSubCommand;
                string sOption;

                int loc = sVariableID.IndexOf("[XX]", 0);
                // loc > 0 excludes a match at position 0, so only IDs with text before "[XX]" take
                // the exact-match path.
                if ((loc > 0) || (sVariableID.Substring(0, 2) == "99"))
                {
                    i = 0;
                    while (i < m_dtVariables.Rows.Count)
                    {
                        if (sVariableID == m_dtVariables.Rows[i]["ID"].ToString().ToUpper())
                        {
                            return (i);
                        }
                        i++;
                    }
                    return (-1);
                }
                sCommand = sVariableID.Substring(0, 2);
                sSubCommand = sVariableID.Substring(2, 2);
                sOption = sVariableID.Substring(4, 2);

                i = 0;
                while (i < m_dtVariables.Rows.Count)
                {
                    string sTempID = m_dtVariables.Rows[i]["ID"].ToString().ToUpper();
                    string sCmd = sTempID.Substring(0, 2);
                    if (sCommand == sCmd)
                    {
                        string sSubCmd, sOpt;
                        // A table ID with "[XX]" is read as if the marker sits at position 2, so
                        // the subcommand spans four characters and the option follows at 6.
                        loc = sTempID.IndexOf("[XX]", 0);
                        if (loc < 0)
                        {
                            sSubCmd = sTempID.Substring(2, 2);
                            sOpt = sTempID.Substring(4, 2);
                        }
                        else
                        {
                            sSubCmd = sTempID.Substring(2, 4);
                            sOpt = sTempID.Substring(6, 2);
                        }
                        if (sOption == sOpt)
                        {
                            if (sSubCmd == "[XX]")
                            {
                                // The requested subcommand is read as a decimal index. "00" is
                                // rejected, so array slots count from 1.
                                int nValue = Convert.ToInt32(sSubCommand, 10);
                                if (nValue == 0)
                                {
                                    return (-1);
                                }
                                string sGroup;
                                int maxValCount, arraysize;
                                string sDataSource;
                                if (GetGroupInfo(sCmd, out sGroup, out maxValCount, out sDataSource, out arraysize) == false)
                                {
                                    return (-1);
                                }
                                if (nValue > maxValCount)
                                {
                                    return (-1);
                                }
                                return (i);
                            }
                            else
                            {
                                if (sSubCmd == sSubCommand)
                                {
                                    return (i);
                                }
                            }
                        }
                    }
                    i++;
                }
            }
            catch (Exception e)
            {
				System.Console.WriteLine(e.Message);
                return (-1);
            }
            return (-1);
        }

        /// <summary>
        /// Returns true when the caller must not apply the variable now. "NT" variables go to the
        /// Ethernet lists and "RP"/"DC" variables to the serial lists, to be applied later by
        /// UpdateRestartTriggers. "XU"/"NF" are dropped only while a write-all is running and
        /// bUpdateUser is false. Anything else returns false so it is applied at once. Each name is
        /// added at the same index as its value, keeping the paired collections aligned.
        /// </summary>
        private bool CheckforRestartTriggerAndUser(string sSharedVar, string sValue, bool bUpdateUser)
		{
			// IDs shorter than two characters throw here; this method has no catch of its own.
			switch (sSharedVar.Substring(0,2).ToUpper())
			{
				case "NT":
					m_sEthernetVarColl.Add(sSharedVar);
					m_sEthernetValColl.Add(sValue);
					return (true);
				case "RP":
				case "DC":
					m_sSerialVarColl.Add(sSharedVar);
					m_sSerialValColl.Add(sValue);
					return (true);
				case "XU":
				case "NF":
					if (m_bWriteAllInProgress && (bUpdateUser == false))
					{
						return (true);
					}
					break;
				default:
					break;
			}
			return (false);
		}

        /// <summary>
        /// Applies the deferred restart-trigger variables, serial ones first and then Ethernet
        /// ones. It relies on each name collection having the same count and order as its value
        /// collection.
        /// </summary>
        private void UpdateRestartTriggers()
        {
            int i = 0;
            while (i < m_sSerialVarColl.Count)
            {
                // Update value but do not write to file.
                UpdateValue(m_sSerialVarColl[i], m_sSerialValColl[i], true);
				i++;
            }
			i = 0;
			while (i < m_sEthernetVarColl.Count)
			{
				// Update value but do not write to file.
				UpdateValue(m_sEthernetVarColl[i], m_sEthernetValColl[i], true);
				i++;
			}
		}
		#endregion

        #region Public Functions
        /// <summary>
        /// Replaces the current configuration with the contents of an XML file. It returns false on
        /// an empty name, an unopenable file, a missing header, a product mismatch, a failed table
        /// setup or any exception. Errors "1943" and "2013" are raised through productTalkHandler.
        /// Variables are applied before the tables, and restart triggers are applied last.
        /// </summary>
        public bool ReadFromDataXML(string sFileName)
        {
		    DataTable myTable = null;
            int i;
            string sId, sValue;

            try
            {
				// The trigger queues are emptied before any early return, so a failed read never
				// leaves triggers from an earlier file behind.
				m_sEthernetVarColl.Clear();
				m_sEthernetValColl.Clear();
				m_sSerialVarColl.Clear();
				m_sSerialValColl.Clear();
				if (sFileName.Length <= 0)
				{
					return (false);
				}

                DataSet dsTemp = new DataSet("Update");
				FileStream fs;
				try
				{
					fs = new FileStream(sFileName, FileMode.Open, FileAccess.Read);
				}
				catch (Exception e)
				{
					productTalkHandler(OnProductEventHandler.ResourceSource.Error, "1943");
					System.Console.WriteLine(e.Message);
					return (false);
				}
				XmlTextReader xmlReader = new XmlTextReader(fs);
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched while the DataSet reads it.
				xmlReader.XmlResolver = null;
				dsTemp.ReadXml(xmlReader);
				xmlReader.Close();
				fs.Close();

				DataTable dtHeader = dsTemp.Tables["Header"];
				if (dtHeader == null)
				{
					productTalkHandler(OnProductEventHandler.ResourceSource.Error, "1943");
					return (false);
				}
				// Only the first header row is read. A Header element with no rows throws and ends
				// in the "2013" error path.
				SavedFileVersion = dtHeader.Rows[0]["Version"].ToString();
				CreatedDate = dtHeader.Rows[0]["Created"].ToString();
				ModifiedDate = dtHeader.Rows[0]["Modified"].ToString();
				User = dtHeader.Rows[0]["User"].ToString();

			    DataTable dt = dsTemp.Tables["Variable"];
				string sProduct = dtHeader.Rows[0]["Product"].ToString();
				// The comparison is case-sensitive. A file saved for a different product is
				// refused with a message box before any state beyond the trigger queues and header
				// properties changes.
				if (String.Compare(sProduct, PRODUCT_NAME, false) != 0)     // 0 Equal
				{
					string sErrorMessage;
					sErrorMessage = "Unable to read File. File belongs to product " + sProduct;
					MessageBox.Show(sErrorMessage, "InSite", MessageBoxButtons.OK, MessageBoxIcon.Error);            
					return (false);
				}
				// A file without a Variable table counts as success, and the tables below are left
				// untouched.
				if (dt == null)
				{
					return (true);
				}
				bool bSerialTriggerUpdate = true;
				// When users are present during a write-all, the "2021" prompt decides whether the
				// XU/NF variables from this file are applied.
				bool bUpdateUser = CheckForUsers(dt);
				if (bUpdateUser && m_bWriteAllInProgress)
				{
					bSerialTriggerUpdate = productTalkHandler(OnProductEventHandler.ResourceSource.ConfigFile, "2021");
				}
				// Update variables first and then the tables. Do not write variables to file
				// The restart triggers should remain at the bottom
				m_dtUpdate.Rows.Clear();
				// While IsDeviceNotApproved is true every variable is applied. Otherwise each ID
				// must pass CheckVarForApprovalAndModify.
				bool bReadOnly = IsDeviceNotApproved();
				for (i = 0; i < dt.Rows.Count; i++)
				{
					sId = dt.Rows[i]["ID"].ToString();
					sValue = dt.Rows[i][CHANGE_VALUE].ToString();
					if (bReadOnly || CheckVarForApprovalAndModify(sId))
					{
						if (CheckforRestartTriggerAndUser(sId, sValue, bSerialTriggerUpdate) == false)
						{
							UpdateValue(sId, sValue, true);
						}
					}
				}

				// Update Tare table
				bReadOnly = CreateTareTableList();
				if (bReadOnly == false)
				{
					return (false);
				}
				m_dtTareTable.Rows.Clear();
				myTable = dsTemp.Tables[TARE_TABLE];
				if (myTable != null)
				{
					DataRowCollection dataRows = myTable.Rows;				
					m_bTareTableAvail = true;   
					for (i = 0; i < dataRows.Count; i++)
					{
						UpdateTareTable(dataRows[i]["ID"].ToString());
					}
				}

				// Update target table
				bReadOnly = CreateTargetTableList();
				if (bReadOnly == false)
				{
					return (false);
				}
				m_dtTargetTable.Rows.Clear();

				myTable = dsTemp.Tables[TARGET_TABLE];
				if (myTable != null)
				{
					DataRowCollection dataRows = myTable.Rows;						
					m_bTargetTableAvail = true;
					for (i = 0; i < dataRows.Count; i++)	
					{
						UpdateTargetTable(dataRows[i]["ID"].ToString());					
					}
				}

				// Update container tare table
				bReadOnly = CreateContainerTableList();
				if (bReadOnly == false)
				{
					return (false);
				}
				m_dtContainerTable.Rows.Clear();
				myTable = dsTemp.Tables[CONTAINER_TABLE];
				if (myTable != null)
				{
					DataRowCollection dataRows = myTable.Rows;						
					m_bContTareTableAvail = true;
					for (i = 0; i < dataRows.Count; i++)
					{
						UpdateContainerTable(dataRows[i]["ID"].ToString());						
					}
				}

				// Update Calibration test tables
                int nScale = 1;
                string sScaleCalTestTag;
                // The element name comes from m_sCalText with the scale number formatted as one
                // digit ("1"), the same name UpdateCalibrationTestToFile writes.
                sScaleCalTestTag = String.Format(m_sCalText, nScale.ToString("D1"));
                myTable = dsTemp.Tables[sScaleCalTestTag];
                // The field is set to null before CreateCalTestTable. Rows.Clear below depends on
                // that call having assigned the table again.
                m_dtCalTest1 = null;
                bReadOnly = CreateCalTestTable(nScale);
                if (bReadOnly == false)
                {
                    return (false);
                }
                m_dtCalTest1.Rows.Clear();
                UpdateCalibrationTestFromFile(1, myTable, m_dtCalTest1);

				// Update Calibration FREE tables
				myTable = dsTemp.Tables[CALFREE_TABLE];
                // Unlike the other tables, the calibration-free table is only created and cleared
                // when the file contains it.
                if (myTable != null)
                {
                    CreateCalFREETable(1);
					DataRowCollection dataRows = myTable.Rows;
                    m_dtCalFree1.Rows.Clear();
					for (i = 0; i < dataRows.Count; i++)				
					{
						UpdateCalFreeTableFromFile(m_dtCalFree1, dataRows[i]["Cell"].ToString());
					}
				}
				// During a write-all, queued restart triggers are not applied here and stay in the
				// lists.
				if (m_bWriteAllInProgress == false)
				{
					UpdateRestartTriggers();
				}
                DataTable dtNotes = dsTemp.Tables["Notes"];
                // Without a Notes table the method returns here, so AcceptChanges and the
                // modified-flag reset below run only for files that carry notes.
                if (dtNotes == null)
                {
                    return (true);
                }
                Notes = dtNotes.Rows[0]["Text"].ToString();
				m_dsUpdateXML.AcceptChanges();
				m_bIsModified = false;
            }
            catch (Exception e)
            {
                productTalkHandler(OnProductEventHandler.ResourceSource.Error, "2013");
				System.Console.WriteLine(e.Message);
				return (false);
            }
            return (true);
        }

        /// <summary>
        /// Rebuilds dtDest from rows whose CALTEST_STEP column holds six comma-separated fields:
        /// step, test load, tolerance, two prompts and units. Rows with fewer fields throw on
        /// indexing, and ReadFromDataXML catches that. A null source leaves the availability flag
        /// unchanged. An empty source still sets the flag.
        /// </summary>
        private void UpdateCalibrationTestFromFile(int nScale, DataTable dtSource, DataTable dtDest)
        {
            if (dtSource == null)
            {
                return;
            }
            m_bCalTestTableAvail = true;
            string myColumn;
            StringCollection strColl;
            DataRow myRow;
            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                myRow = dtDest.NewRow();
                myColumn = dtSource.Rows[i][InSiteTerminal.CALTEST_STEP].ToString();
                strColl = GetStringCollectionFromCSV(myColumn);
                myRow[CALTEST_STEP] = strColl[0];
                myRow[CALTEST_TESTLOAD] = strColl[1];
                myRow[CALTEST_TOLERANCE] = strColl[2];
                myRow[CALTEST_PROMPT1] = strColl[3];
                myRow[CALTEST_PROMPT2] = strColl[4];
                myRow["Units"] = strColl[5];
                dtDest.Rows.Add(myRow);
            }
            // The first row's units are pushed to the "90CALUNIT" variable, with the same final
            // argument as the other non-writing UpdateValue calls.
            if (dtDest.Rows.Count > 0)
            {
                UpdateValue("90CALUNIT", dtDest.Rows[0]["Units"].ToString(), true);
            }
            // Accepting changes marks the loaded rows unmodified, so they do not look like user
            // edits.
            dtDest.AcceptChanges();
        }

        /// <summary>
        /// Adds one alibi row from a seven-field CSV record and ignores records of any other
        /// length. The ALIBI_*_POS constants pick the fields.
        /// </summary>
        private void UpdateAlibiTable(string sData)
        {
            StringCollection strColl;
            strColl = GetStringCollectionFromCSV(sData);
	        if (strColl.Count != 7)
			{
				return;
			}

			DataRow myRow = m_dtAlibiTable.NewRow();
			myRow["Date"] = strColl[ALIBI_DATE_POS];
			myRow[ALIBI_TRANSACTION] = strColl[ALIBI_TRANS_POS];
			myRow["T"] = strColl[ALIBI_T_POS];
			myRow["N"] = strColl[ALIBI_N_POS];
			myRow["Units"] = strColl[ALIBI_UNIT_POS];

			// ALIBI_BG is the numeric sum of T and N, parsed with the current culture: T "2.5" and
			// N "10" give "12.5". It is left unset if either is empty.
			if ((strColl[ALIBI_T_POS] != "") && (strColl[ALIBI_N_POS] != ""))
			{
				double dTemp = Convert.ToDouble(strColl[ALIBI_T_POS]) + Convert.ToDouble(strColl[ALIBI_N_POS]);
				myRow[ALIBI_BG] = dTemp.ToString();
			}

			m_dtAlibiTable.Rows.Add(myRow);
		}

        /// <summary>
        /// Adds an error-log row from a four-field CSV record; other lengths are ignored.
        /// </summary>
        private void UpdateErrorTable(string sData)
        {
            StringCollection strColl;
            strColl = GetStringCollectionFromCSV(sData);
	        if (strColl.Count != 4)
			{
				return;
			}

			DataRow myRow = m_dtErrorTable.NewRow();
			myRow["Date"] = strColl[ERROR_DATE_POS];
			myRow[ERROR_SOURCE] = strColl[ERROR_SOURCE_POS];
			myRow[ERROR_MESSAGE] = strColl[ERROR_MESSAGE_POS];
			m_dtErrorTable.Rows.Add(myRow);
		}

        /// <summary>
        /// Adds a maintenance row from a six-field CSV record. Field 3 is not stored.
        /// </summary>
        private void UpdateMaintenanceTable(string sData)
        {
            StringCollection strColl;
            strColl = GetStringCollectionFromCSV(sData);
			if (strColl.Count != 6)
			{
				return;
			}

			DataRow myRow = m_dtMaintenanceTable.NewRow();
			myRow["Date"] = strColl[0];	// Date.
			myRow["Username"] = strColl[1];	// Username
			myRow[MAINT_DEVICE] = strColl[2];
			myRow[MAINT_EVENT] = strColl[4];		// Event
			myRow[MAINT_STATUS] = strColl[5];
			m_dtMaintenanceTable.Rows.Add(myRow);
        }

        /// <summary>
        /// Adds a change-log row from exactly four fields: date, user, shared-data name and value.
        /// </summary>
        private void UpdateChangeTable(string sData)
        {
            StringCollection strColl;
            strColl = GetStringCollectionFromCSV(sData);
			if (strColl.Count != 4)
			{
				return;
			}

			DataRow myRow = m_dtChangeTable.NewRow();
			myRow["Date"] = strColl[0];		// Date
			myRow["Username"] = strColl[1];	// Username
			myRow[CHANGE_SDNAME] = strColl[2]; // shared data name
			myRow[CHANGE_VALUE] = strColl[3]; // shared data value
			m_dtChangeTable.Rows.Add(myRow);
        }

        /// <summary>
        /// Adds a tare row from a ten-field record in the order WriteToDataXML produces. Fields 0–6
        /// are ID, description, tare, units, N, total and units position, and the last three are
        /// empty padding.
        /// </summary>
        private void UpdateTareTable(string sData)
        {
            StringCollection strColl;
            strColl = GetStringCollectionFromCSV(sData);
	        if (strColl.Count != 10)
			{
				return;
			}
			DataRow myRow = m_dtTareTable.NewRow();
			myRow["ID"] = strColl[0];
            myRow["Tare"] = strColl[2];
		    myRow["Description"] = strColl[1];
		    myRow["N"] = strColl[4];
		    myRow["Total"] = strColl[5];
		    myRow["Units"] = strColl[3];
            myRow["UnitsPos"] = strColl[6];
            m_dtTareTable.Rows.Add(myRow);
        }

        /// <summary>
        /// The container record is checked against CONTAINER_TABLE_COL_COUNT. Fields 6 and 7 carry
        /// the minimum and maximum weights, and field 8 the units position.
        /// </summary>
        private void UpdateContainerTable(string sData)
        {
            StringCollection strColl;
            strColl = GetStringCollectionFromCSV(sData);
            if (strColl.Count != CONTAINER_TABLE_COL_COUNT)
            {
                return;
            }
            DataRow myRow = m_dtContainerTable.NewRow();
            myRow["ID"] = strColl[0];
            myRow["Tare"] = strColl[2];
			myRow[CONTAINER_MINWT] = strColl[6];
			myRow[CONTAINER_MAXWT] = strColl[7];
            myRow["Description"] = strColl[1];
            myRow["N"] = strColl[4];
            myRow["Total"] = strColl[5];
            myRow["Units"] = strColl[3];
            myRow["UnitsPos"] = strColl[8];
            m_dtContainerTable.Rows.Add(myRow);
        }

        /// <summary>
        /// Reads the ten-field target record written by WriteToDataXML. Fields 4/5 fill both the
        /// minus/plus tolerances and the lower/upper limits, field 6 is fine and field 7 is spill.
        /// </summary>
        private void UpdateTargetTable(string sData)
        {
            StringCollection strColl;
            strColl = GetStringCollectionFromCSV(sData);
            if (strColl.Count != 10)
            {
                return;
            }
            DataRow myRow = m_dtTargetTable.NewRow();
            myRow["ID"] = strColl[0];
            myRow["Description"] = strColl[1];
			myRow[TARGET_TARGET] = strColl[2];
            myRow["Units"] = strColl[3];
			myRow[TARGET_SPILL] = strColl[7];
			myRow[TARGET_PTOL] = strColl[5];
			myRow[TARGET_MTOL] = strColl[4];
			myRow[TARGET_UPPERLIMIT] = strColl[5];
			myRow[TARGET_LOWERLIMIT] = strColl[4];
			myRow[TARGET_FINE] = strColl[6];
            myRow["UnitsPos"] = strColl[8];
			m_dtTargetTable.Rows.Add(myRow);
        }

        /// <summary>
        /// Splits a record with FillArrayList, then trims double quotes from both ends of each
        /// field, so "\"Box\"" becomes "Box". Trim removes every consecutive quote at either end,
        /// so a value that itself begins or ends with a quote loses it.
        /// </summary>
        private StringCollection GetStringCollectionFromCSV(string sData)
        {
            StringCollection strColl = new StringCollection();
            FillArrayList(sData, ref strColl);
            for (int i = 0; i < strColl.Count; i++)
            {
                strColl[i] = strColl[i].Trim('\"');
            }
            return (strColl);
        }

        /// <summary>
        /// Saves the configuration as a ProductData element holding Header, Variables, TableData
        /// and Notes, the layout ReadFromDataXML expects. Any exception is written to the console
        /// and returns false; success clears m_bIsModified.
        /// </summary>
        public bool WriteToDataXML(string sFileName)
        {
            XmlTextWriter tw;
            string sLocal;
            try
            {
                tw = null;
                tw = new XmlTextWriter(sFileName, System.Text.Encoding.UTF8);
                tw.Formatting = Formatting.Indented;
                tw.Indentation = 4;

                tw.WriteStartElement("ProductData");

                // Header
                tw.WriteStartElement("Header");

                tw.WriteStartElement("Product");
                tw.WriteString(InSiteTerminal.PRODUCT_NAME);
                tw.WriteEndElement();

                tw.WriteStartElement("Pac");
                tw.WriteString(PacSelected.ToString());
                tw.WriteEndElement();


                tw.WriteStartElement("Version");
				// Every save stamps version "1.04" and stores it in the field as well.
				m_sSavedFileVersion = "1.04";
                tw.WriteString(m_sSavedFileVersion);
                tw.WriteEndElement();

				DateTime dt = DateTime.Now;
                sLocal = dt.ToShortDateString() + " " + dt.ToShortTimeString();
                tw.WriteStartElement("Created");
                // The creation date is set only on the first save after ClearUpdateValues;
                // Modified is always the current local time.
                if (m_sCreatedDate.Length <= 0)
                {
                    m_sCreatedDate = sLocal;
                }
                tw.WriteString(m_sCreatedDate);
                tw.WriteEndElement();

                tw.WriteStartElement("Modified");
                tw.WriteString(sLocal);
                tw.WriteEndElement();


                tw.WriteStartElement("User");
                tw.WriteString("");
                tw.WriteEndElement();

                tw.WriteStartElement("Checksum");
                tw.WriteString("Not Implemented");
                tw.WriteEndElement();

                tw.WriteEndElement();

                // Variables
                tw.WriteStartElement("Variables");
                // Each variable is written with its ID as an attribute and its value as a
                // CHANGE_VALUE child. On reading, the DataSet maps both into columns of the
                // Variable table.
                for (int i = 0; i < m_dtUpdate.Rows.Count; i++)
                {
                    tw.WriteStartElement("Variable");
					tw.WriteAttributeString("ID", m_dtUpdate.Rows[i]["ID"].ToString());
					tw.WriteStartElement(CHANGE_VALUE);
                    tw.WriteString(m_dtUpdate.Rows[i][CHANGE_VALUE].ToString());
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                }
				tw.WriteEndElement();

				// Table data
				tw.WriteStartElement("TableData");
				if (m_dtTareTable != null)
				{
					DataRowCollection coll = m_dtTareTable.Rows;
					string sTable;
					foreach (DataRow row in coll)
					{
						tw.WriteStartElement(TARE_TABLE);
						// Seven quoted fields plus three empty ones make the ten fields
						// UpdateTareTable requires.
						sTable = "\"" + row["ID"].ToString() + "\",\"" + row["Description"].ToString() + "\",\"" + row["Tare"].ToString() +
							"\",\"" + row["Units"].ToString() + "\",\"" + row["N"].ToString() +  "\",\"" + row["Total"].ToString() + "\",\"" + 
							row["UnitsPos"].ToString() + "\",\"\",\"\",\"\"";
						tw.WriteStartElement("ID");
						tw.WriteString(sTable);
						tw.WriteEndElement();
						tw.WriteEndElement();
					}
				}

				if (m_dtContainerTable != null)
				{
					DataRowCollection coll = m_dtContainerTable.Rows;
					string sTable;
					foreach (DataRow row in coll)
					{
						tw.WriteStartElement(CONTAINER_TABLE);
						// Nine quoted fields followed by three empty ones; UpdateContainerTable
						// checks the total against CONTAINER_TABLE_COL_COUNT.
						sTable = "\"" + row["ID"].ToString() + "\",\"" + row["Description"].ToString() + "\",\"" + row["Tare"].ToString() +
							"\",\"" + row["Units"].ToString() + "\",\"" + row["N"].ToString() +  "\",\"" + row["Total"].ToString() + 
							"\",\"" + row[CONTAINER_MINWT].ToString() + "\",\"" + row[CONTAINER_MAXWT].ToString() + 
							"\",\"" + row["UnitsPos"].ToString() + "\",\"\",\"\",\"\"";
						tw.WriteStartElement("ID");
						tw.WriteString(sTable);
						tw.WriteEndElement();
						tw.WriteEndElement();
					}
				}
				if (m_dtTargetTable != null)
				{
					DataRowCollection coll = m_dtTargetTable.Rows;
					string sTable;
					foreach (DataRow row in coll)
					{
						tw.WriteStartElement(TARGET_TABLE);
						// Field order matches the indexes UpdateTargetTable reads, and the single
						// empty field brings the count to ten.
						sTable = "\"" + row["ID"].ToString() + "\",\"" + row["Description"].ToString() + "\",\"" + row[TARGET_TARGET].ToString() +
							"\",\"" + row["Units"].ToString() + "\",\"" + row[TARGET_MTOL].ToString() +  "\",\"" + row[TARGET_PTOL].ToString() + 
							"\",\"" + row[TARGET_FINE].ToString() + "\",\"" + row[TARGET_SPILL].ToString() + "\",\"" + row["UnitsPos"].ToString() + "\",\"\"";
						tw.WriteStartElement("ID");
						tw.WriteString(sTable);
						tw.WriteEndElement();
						tw.WriteEndElement();
					}
				}
				if (m_dtCalFree1 != null)
				{
					DataRowCollection coll = m_dtCalFree1.Rows;
					string sCalFREE;
					foreach (DataRow row in coll)
					{
						tw.WriteStartElement(CALFREE_TABLE);
						// Calibration-free rows are written unquoted as cell, serial and output,
						// and read back from the "Cell" column.
						sCalFREE = row["Cell"].ToString() + "," + row[CALFREE_SERIAL].ToString() + "," + row[CALFREE_OUTPUT].ToString();
						tw.WriteStartElement("Cell");
						tw.WriteString(sCalFREE);
						tw.WriteEndElement();
						tw.WriteEndElement();
					}
				}
				// Calibration-test elements go inside TableData, just before the element is
				// closed.
				UpdateCalibrationTestToFile(1, m_dtCalTest1, tw);
				tw.WriteEndElement();
                tw.WriteStartElement("Notes");
                tw.WriteStartElement("Text");
                tw.WriteString(this.Notes);
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();

                tw.Close();
				m_bIsModified = false;
            }
            catch (Exception e)
            {
				System.Console.WriteLine(e.Message);
				return (false);
            }
            return (true);
        }

        /// <summary>
        /// Writes one element per calibration-test row. Each holds a CALTEST_STEP child with the
        /// six fields comma-joined, unquoted, in the order UpdateCalibrationTestFromFile indexes
        /// them. A null table writes nothing.
        /// </summary>
        private void UpdateCalibrationTestToFile(int nScale, DataTable dtCalTest, XmlTextWriter textWriter)
        {
            if (dtCalTest == null)
            {
				return;
            }
            string sCalElement = String.Format(m_sCalText, nScale.ToString("D1"));
			string myRow;
            for (int i = 0; i < dtCalTest.Rows.Count; i++)
            {
                myRow = dtCalTest.Rows[i][CALTEST_STEP].ToString() + "," + dtCalTest.Rows[i][CALTEST_TESTLOAD].ToString() + "," +
                    dtCalTest.Rows[i][CALTEST_TOLERANCE].ToString() + "," + dtCalTest.Rows[i][CALTEST_PROMPT1].ToString() + "," +
                    dtCalTest.Rows[i][CALTEST_PROMPT2].ToString() + "," + dtCalTest.Rows[i]["Units"].ToString();
				textWriter.WriteStartElement(sCalElement);
                textWriter.WriteStartElement(CALTEST_STEP);
                textWriter.WriteString(myRow);
                textWriter.WriteEndElement();
                textWriter.WriteEndElement();
            }
        }

		/// <summary>
		/// Resets the header strings and the modified flag, then drops all configuration tables.
		/// Exceptions are only logged. Emptying m_sCreatedDate makes the next save record a new
		/// creation date.
		/// </summary>
		public void ClearUpdateValues()
		{
		    try
		    {
				m_sCreatedDate = "";
				this.SavedFileVersion = "";
				this.CreatedDate = "";
				this.ModifiedDate = "";
			    m_bIsModified = false;
			    ClearConfigDetails();
		    }
		    catch (Exception e)
		    {
			    System.Console.WriteLine(e.Message);
		    }
		}

		/// <summary>
		/// Empties the notes and the rows of m_dtUpdate, keeping that table itself. Every other
		/// configuration table is cleared, disposed and set to null. Afterwards WriteToDataXML
		/// skips the nulled tables, and ReadFromDataXML builds them again through its Create*
		/// calls.
		/// </summary>
		private void ClearConfigDetails()
		{
			// Reset all variables
            this.Notes = "";
		    m_dtUpdate.Rows.Clear();
		    if (m_dtTareTable != null)
		    {
			    m_dtTareTable.Clear();
			    m_dtTareTable.Dispose();
			    m_dtTareTable = null;
		    }
		    if (m_dtDIOTable != null)
		    {
			    m_dtDIOTable.Clear();
			    m_dtDIOTable.Dispose();
			    m_dtDIOTable = null;
		    }
		    if (m_dtDIOInputTable != null)
		    {
			    m_dtDIOInputTable.Clear();
			    m_dtDIOInputTable.Dispose();
			    m_dtDIOInputTable = null;
		    }
		    if (m_dtDIOOutputTable != null)
		    {
			    m_dtDIOOutputTable.Clear();
			    m_dtDIOOutputTable.Dispose();
			    m_dtDIOOutputTable = null;
		    }
            if (m_dtTargetTable != null)
		    {
			    m_dtTargetTable.Clear();
			    m_dtTargetTable.Dispose();
			    m_dtTargetTable = null;
		    }
		    if (m_dtAlibiTable != null)
		    {
			    m_dtAlibiTable.Clear();
			    m_dtAlibiTable.Dispose();
			    m_dtAlibiTable = null;
		    }
		    if (m_dtErrorTable != null)
		    {
			    m_dtErrorTable.Clear();
			    m_dtErrorTable.Dispose();
			    m_dtErrorTable = null;
		    }
		    if (m_dtMaintenanceTable != null)
		    {
			    m_dtMaintenanceTable.Clear();
			    m_dtMaintenanceTable.Dispose();
			    m_dtMaintenanceTable = null;
		    }
		    if (m_dtChangeTable != null)
		    {
			    m_dtChangeTable.Clear();
			    m_dtChangeTable.Dispose();
			    m_dtChangeTable = null;
		    }
            if (m_dtCalTest1 != null)
            {
	            m_dtCalTest1.Clear();
	            m_dtCalTest1.Dispose();
	            m_dtCalTest1 = null;
            }
            if (m_dtCalFree1 != null)
            {
	            m_dtCalFree1.Clear();
	            m_dtCalFree1.Dispose();
	            m_dtCalFree1 = null;
            }
            if (m_dtContainerTable != null)
		    {
			    m_dtContainerTable.Clear();
			    m_dtContainerTable.Dispose();
			    m_dtContainerTable = null;
		    }
		}
		#endregion
}
}
