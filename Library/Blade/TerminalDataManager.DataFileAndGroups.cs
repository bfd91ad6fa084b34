/*
 * Saves the terminal configuration to an XML file, resets that configuration, parses response
 * packets from the terminal, and answers user-interface queries about major groups, groups and
 * variables. WriteToDataXML walks the update table and every data table that is not null, writing
 * their rows under TableData. ClearConfigDetails disposes those same tables and sets them to null,
 * so a save made right after a clear writes only the header, an empty Variables element, an empty
 * TableData element and the notes. The created date is shared state: a save stamps it only when it
 * is empty, and ClearUpdateValues empties it so the next save stamps a fresh one.
 * ProcessDataFromTerminal stores the shared-data name and text from a reply in fields and drops
 * the wait flag, while ConvertTerminalDataToString turns received text into a display string
 * according to the variable's data type.
 */
using System;
using System.Text;
using System.Xml;
using System.Resources;
using System.Data;
using System.Collections.Specialized;
using System.Threading;

namespace Blade
{
    public partial class TerminalDataManager
	{
        #region WriteToDataXMLFile
        //  Call this function to save the current configuration to a file.
        public bool WriteToDataXML(string sFileName)
        {
            // Everything runs in one try block. Any exception goes to the catch, which reports it
            // and returns false without clearing m_bIsModified. This includes an IO failure
            // opening the file or a column missing from one of the tables.
            try
            {
                // Setting up the file.
                XmlTextWriter myXmlTextWriter = null;
                // The writer creates the file at sFileName, or overwrites an existing one, and
                // encodes the text as UTF-8.
                myXmlTextWriter = new XmlTextWriter(sFileName, Encoding.UTF8);

                // Use automatic indentation for readability.
                myXmlTextWriter.Formatting = Formatting.Indented;
                // Each nesting level is indented by four spaces. The element tree is ProductData
                // holding Header, Variables, TableData and Notes, in that order.
                myXmlTextWriter.Indentation = 4;

                // Start the root element node.
                myXmlTextWriter.WriteStartElement("ProductData");

                    // Header Data
                    myXmlTextWriter.WriteStartElement("Header");
                
                        // Product.
                        myXmlTextWriter.WriteStartElement("Product");
                        myXmlTextWriter.WriteString(PRODUCT_NAME);
                        myXmlTextWriter.WriteEndElement();

                        // Version.
                        myXmlTextWriter.WriteStartElement("Version");
                        // The version written is fixed. The field is updated so that
                        // SavedFileVersion reports what was just saved, whatever value was loaded
                        // or set before.
                        m_sSavedFileVersion = "1.00i";
                        myXmlTextWriter.WriteString(m_sSavedFileVersion);
                        myXmlTextWriter.WriteEndElement();

                        // Created Date/Time.  Allow the caller to set the date.  
                        string sNow;
                        DateTime myDateTime = System.DateTime.Now;
                        // The short date and time strings follow the current culture, so the same
                        // moment can be written differently on machines with different regional
                        // settings.
                        sNow = myDateTime.ToShortDateString() + " " + myDateTime.ToShortTimeString();

                        myXmlTextWriter.WriteStartElement("Created");
                        // The created stamp is set only when the field is empty, so it survives
                        // repeated saves. After ClearUpdateValues empties it, the next save stamps
                        // the current time.
                        if(m_sCreatedDate.Length <= 0)
                            m_sCreatedDate = sNow;
                        myXmlTextWriter.WriteString(m_sCreatedDate);
                        myXmlTextWriter.WriteEndElement();

                        // Last Modified Date/Time.
                        myXmlTextWriter.WriteStartElement("Modified");
                        // Modified is always the time of this save, not the value held by the
                        // ModifiedDate property.
                        myXmlTextWriter.WriteString(sNow);
                        myXmlTextWriter.WriteEndElement();

                        // Person that did last modification.
                        myXmlTextWriter.WriteStartElement("User");
                        // The User element is always written empty; the User property is not read
                        // here.
                        myXmlTextWriter.WriteString("");
                        myXmlTextWriter.WriteEndElement();

                        myXmlTextWriter.WriteStartElement("Checksum");
                        // The Checksum element holds a fixed literal, not the CheckSum property.
                        myXmlTextWriter.WriteString("Not Implemented");
                        myXmlTextWriter.WriteEndElement();

                    // End the Header node.
                    myXmlTextWriter.WriteEndElement();

                    // Variables holds only the values from m_dtUpdate, not the variable
                    // definitions held in m_dtVariables.
                    myXmlTextWriter.WriteStartElement("Variables");
                    
                    // Each row of m_dtUpdate becomes a Variable element, with its ID as an
                    // attribute and its Value as a child element. A DBNull value converts to an
                    // empty string. An empty table still yields an empty Variables element.
                    for(int i = 0; i < m_dtUpdate.Rows.Count; i++)
                    {
                        myXmlTextWriter.WriteStartElement("Variable");
                        myXmlTextWriter.WriteAttributeString("ID", m_dtUpdate.Rows[i]["ID"].ToString());
                        myXmlTextWriter.WriteStartElement("Value");
                        myXmlTextWriter.WriteString(m_dtUpdate.Rows[i]["Value"].ToString());
                        myXmlTextWriter.WriteEndElement();
                        myXmlTextWriter.WriteEndElement();
                    }

                    // End the Variables node.
                    myXmlTextWriter.WriteEndElement();

                    // TableData holds one element per row of each loaded table, in the fixed order
                    // below. Tables that are null, as they are after ClearConfigDetails, are
                    // skipped without error.
                    myXmlTextWriter.WriteStartElement("TableData");

                    // Each row of the first calibration-test table is written as CALTEST1 with id,
                    // test load, tolerance and scale children. The column names double as the
                    // child element names.
                    if (m_CalTest1Table != null)
                    {
                        DataRowCollection drc = m_CalTest1Table.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement("CALTEST1");

                            myXmlTextWriter.WriteStartElement("id");
                            myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();
                            
                            myXmlTextWriter.WriteStartElement(CALTESTTABLE_TESTLOAD);
                            myXmlTextWriter.WriteString(drc[i][CALTESTTABLE_TESTLOAD].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement(CALTESTTABLE_TOLERANCE);
                            myXmlTextWriter.WriteString(drc[i][CALTESTTABLE_TOLERANCE].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("scale");
                            myXmlTextWriter.WriteString(drc[i]["scale"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    // Uses the same layout as the block above, under the element name CALTEST2.
                    if (m_CalTest2Table != null)
                    {
                        DataRowCollection drc = m_CalTest2Table.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement("CALTEST2");

                            myXmlTextWriter.WriteStartElement("id");
                            myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();
                            
                            myXmlTextWriter.WriteStartElement(CALTESTTABLE_TESTLOAD);
                            myXmlTextWriter.WriteString(drc[i][CALTESTTABLE_TESTLOAD].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement(CALTESTTABLE_TOLERANCE);
                            myXmlTextWriter.WriteString(drc[i][CALTESTTABLE_TOLERANCE].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("scale");
                            myXmlTextWriter.WriteString(drc[i]["scale"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    // The four A tables share one row layout: id, a short id, description1 and
                    // total. Each table's rows go under the element name held in that table's
                    // constant.
                    if (m_A1Table != null)
                    {
                        DataRowCollection drc = m_A1Table.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement(A1TABLE);

                            myXmlTextWriter.WriteStartElement("id");
                                myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();
                            
                            myXmlTextWriter.WriteStartElement(A1TABLE_SHORTID);
                                myXmlTextWriter.WriteString(drc[i][A1TABLE_SHORTID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("description1");
                                myXmlTextWriter.WriteString(drc[i]["description1"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("total");
                                myXmlTextWriter.WriteString(drc[i]["total"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    if (m_A2Table != null)
                    {
                        DataRowCollection drc = m_A2Table.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement(A2TABLE);

                            myXmlTextWriter.WriteStartElement("id");
                            myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();
                            
                            myXmlTextWriter.WriteStartElement(A2TABLE_SHORTID);
                            myXmlTextWriter.WriteString(drc[i][A2TABLE_SHORTID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("description1");
                            myXmlTextWriter.WriteString(drc[i]["description1"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("total");
                            myXmlTextWriter.WriteString(drc[i]["total"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    if (m_A3Table != null)
                    {
                        DataRowCollection drc = m_A3Table.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement(A3TABLE);

                            myXmlTextWriter.WriteStartElement("id");
                                myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();
                            
                            myXmlTextWriter.WriteStartElement(A3TABLE_SHORTID);
                                myXmlTextWriter.WriteString(drc[i][A3TABLE_SHORTID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("description1");
                                myXmlTextWriter.WriteString(drc[i]["description1"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("total");
                                myXmlTextWriter.WriteString(drc[i]["total"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    if (m_A4Table != null)
                    {
                        DataRowCollection drc = m_A4Table.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement(A4TABLE);

                            myXmlTextWriter.WriteStartElement("id");
                                myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();
                            
                            myXmlTextWriter.WriteStartElement(A4TABLE_SHORTID);
                                myXmlTextWriter.WriteString(drc[i][A4TABLE_SHORTID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("description1");
                                myXmlTextWriter.WriteString(drc[i]["description1"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("total");
                                myXmlTextWriter.WriteString(drc[i]["total"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    // Index rows carry the index id, vehicleID, the values of the columns named by
                    // INDEXTABLE_A1ID through INDEXTABLE_A3ID, and total.
                    if (m_IndexTable != null)
                    {
                        DataRowCollection drc = m_IndexTable.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement(INDEXTABLE);

							myXmlTextWriter.WriteStartElement(INDEXTABLE_INDEXID);
                                myXmlTextWriter.WriteString(drc[i][INDEXTABLE_INDEXID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("vehicleID");
                                myXmlTextWriter.WriteString(drc[i]["vehicleID"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement(INDEXTABLE_A1ID);
                                myXmlTextWriter.WriteString(drc[i][INDEXTABLE_A1ID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement(INDEXTABLE_A2ID);
                                myXmlTextWriter.WriteString(drc[i][INDEXTABLE_A2ID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement(INDEXTABLE_A3ID);
                                myXmlTextWriter.WriteString(drc[i][INDEXTABLE_A3ID].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("total");
                                myXmlTextWriter.WriteString(drc[i]["total"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    // Vehicle rows are written under the element name ftare, with id, vehicleID,
                    // description, tare, unit, save date, save time and total.
                    if (m_VehicleTable != null)
                    {
                        DataRowCollection drc = m_VehicleTable.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement("ftare");

                            myXmlTextWriter.WriteStartElement("id");
                                myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("vehicleID");
                                myXmlTextWriter.WriteString(drc[i]["vehicleID"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("description");
                                myXmlTextWriter.WriteString(drc[i]["description"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("tare");
                                myXmlTextWriter.WriteString(drc[i]["tare"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("unit");
                                myXmlTextWriter.WriteString(drc[i]["unit"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("savedate");
                                myXmlTextWriter.WriteString(drc[i]["savedate"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("savetime");
                                myXmlTextWriter.WriteString(drc[i]["savetime"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("total");
                                myXmlTextWriter.WriteString(drc[i]["total"].ToString());
                            myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    // Temporary rows also use the element name ftare. In the file they differ from
                    // vehicle rows only in carrying the four TEMPORARYTABLE_A children in place of
                    // total.
                    if (m_TemporaryTable != null)
                    {
                        DataRowCollection drc = m_TemporaryTable.Rows;

                        for (int i = 0; i < drc.Count; i++)
                        {
                            myXmlTextWriter.WriteStartElement("ftare");

                            myXmlTextWriter.WriteStartElement("id");
                                myXmlTextWriter.WriteString(drc[i]["id"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("vehicleID");
                                myXmlTextWriter.WriteString(drc[i]["vehicleID"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("description");
                                myXmlTextWriter.WriteString(drc[i]["description"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("tare");
                                myXmlTextWriter.WriteString(drc[i]["tare"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("unit");
                                myXmlTextWriter.WriteString(drc[i]["unit"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("savedate");
                                myXmlTextWriter.WriteString(drc[i]["savedate"].ToString());
                            myXmlTextWriter.WriteEndElement();

                            myXmlTextWriter.WriteStartElement("savetime");
                                myXmlTextWriter.WriteString(drc[i]["savetime"].ToString());
                            myXmlTextWriter.WriteEndElement();

							myXmlTextWriter.WriteStartElement(TEMPORARYTABLE_A1);
								myXmlTextWriter.WriteString(drc[i][TEMPORARYTABLE_A1].ToString());
							myXmlTextWriter.WriteEndElement();

							myXmlTextWriter.WriteStartElement(TEMPORARYTABLE_A2);
								myXmlTextWriter.WriteString(drc[i][TEMPORARYTABLE_A2].ToString());
							myXmlTextWriter.WriteEndElement();

							myXmlTextWriter.WriteStartElement(TEMPORARYTABLE_A3);
								myXmlTextWriter.WriteString(drc[i][TEMPORARYTABLE_A3].ToString());
							myXmlTextWriter.WriteEndElement();

							myXmlTextWriter.WriteStartElement(TEMPORARYTABLE_A4);
								myXmlTextWriter.WriteString(drc[i][TEMPORARYTABLE_A4].ToString());
							myXmlTextWriter.WriteEndElement();
                        
                            myXmlTextWriter.WriteEndElement();
                        }
                    }

                    // Closes TableData; Notes follows as a sibling under the root.
                    myXmlTextWriter.WriteEndElement();

					// Notes are written last, as a single Text child holding m_sNotes.
					myXmlTextWriter.WriteStartElement("Notes");
                    myXmlTextWriter.WriteStartElement("Text");
                    myXmlTextWriter.WriteString(m_sNotes);
                    myXmlTextWriter.WriteEndElement();
					myXmlTextWriter.WriteEndElement();

                //Complete the document.
                myXmlTextWriter.WriteEndElement();
            
                //Write the XML to file and close the myXmlTextWriter
                myXmlTextWriter.Close();

                // The modified flag is cleared only after Close has returned. A save that throws
                // before this point leaves the configuration marked as changed.
                m_bIsModified = false;
            }
            catch(Exception e)
            {
                // The failure is reported through productTalkHandler with code 4 and the exception
                // message, as in ClearUpdateValues, and the caller receives false.
                productTalkHandler.Invoke(4, e.Message);
                return false;
            }
            // Reached only when every element was written and the file was closed.
            return true;
        }
        #endregion


//==============================================================
        private void ClearConfigDetails()
        {
            // Resets notes, empties the update table in place and releases each loaded data table.
            // m_dtUpdate must already exist, because its rows are cleared but the table itself is
            // kept. Each other table is cleared, disposed and set to null.
            Notes = "";
            m_dtUpdate.Rows.Clear();
    
            // Setting a table to null after disposing it lets WriteToDataXML skip it. The null
            // check also makes a second call harmless.
            if (m_CalTest1Table != null)
			{
				m_CalTest1Table.Clear();
                m_CalTest1Table.Dispose();
                m_CalTest1Table = null;
			}

            if (m_CalTest2Table != null)
			{
				m_CalTest2Table.Clear();
                m_CalTest2Table.Dispose();
                m_CalTest2Table = null;
			}

            if (m_A1Table != null)
            {
                m_A1Table.Clear();
                m_A1Table.Dispose();
                m_A1Table = null;
            }

            if (m_A2Table != null)
            {
                m_A2Table.Clear();
                m_A2Table.Dispose();
                m_A2Table = null;
            }

            if (m_A3Table != null)
            {
                m_A3Table.Clear();
                m_A3Table.Dispose();
                m_A3Table = null;
            }

            if (m_A4Table != null)
            {
                m_A4Table.Clear();
                m_A4Table.Dispose();
                m_A4Table = null;
            }
            
            if (m_IndexTable != null)
            {
                m_IndexTable.Clear();
                m_IndexTable.Dispose();
                m_IndexTable = null;
            }
            
            if (m_VehicleTable != null)
            {
                m_VehicleTable.Clear();
                m_VehicleTable.Dispose();
                m_VehicleTable = null;
            }

            if (m_TemporaryTable != null)
            {
                m_TemporaryTable.Clear();
                m_TemporaryTable.Dispose();
                m_TemporaryTable = null;
            }

            // m_AlibiTable and m_MaintLog are released here too, although WriteToDataXML writes
            // neither of them.
            if (m_AlibiTable != null)
			{
				m_AlibiTable.Clear();
                m_AlibiTable.Dispose();
                m_AlibiTable = null;
			}

            if (m_MaintLog != null)
            {
                m_MaintLog.Clear();
                m_MaintLog.Dispose();
                m_MaintLog = null;
            }

            // An emptied configuration is reported as unmodified.
            m_bIsModified = false;
    }

        #region ClearUpdateValues
	    // Clears all configuration details and make it to default state.
        public void ClearUpdateValues()
        {
	        // Header strings are emptied before the tables are cleared. An exception from either
	        // step is reported with code 4 and then swallowed, so the caller gets no sign of a
	        // partial reset.
	        try 
	        {
				// Clear the update table as well.
				m_sCreatedDate = "";
                // The accessors empty the saved version, modified date and user. CreatedDate
                // writes the same field that was just emptied directly, so the next WriteToDataXML
                // stamps a new creation time.
                SavedFileVersion = "";
                CreatedDate = "";
		        ModifiedDate = "";
		        User = "";

		        // ClearConfigDetails then empties the notes, the update rows and the data tables,
		        // and clears the modified flag.
		        ClearConfigDetails();
	        }
	        catch(Exception e)
	        {
		            productTalkHandler.Invoke(4, e.Message);
	        }
        }
        #endregion

//==============================================================
        #region ProcessDataFromTerminal
	    // This function processes the response received from the terminal.
	    public bool ProcessDataFromTerminal(byte[] byData, int iLen)
	    {
		    // Returns false for a buffer with no usable header and true otherwise. Only a status
		    // byte of 0x01 with a long enough packet updates m_sRxSDVar and m_sRxResponse.
		    // m_bWaitForResponse is cleared only on the true path, so a rejected buffer leaves the
		    // caller still waiting.
		    int iPkgLen = 0;
		    int iPos = 0;
            byte byCmdStatus;

		    //Spin to the beginning of the packet, odd 0xFF Tx junk and partial responses
		    for( iPos = 0; iPos < iLen; ++iPos )
		    {
			    if( byData[iPos] != 0xFF )
				    break;
		    }

		    // Every byte was 0xFF, or iLen was zero or negative, so there is no packet.
		    if( iPos >= iLen )    return false;

		    // The first byte after the padding must be 0x02. iPos moves past it whether or not it
		    // matches.
		    if( byData[iPos++] != 0x02 )    return false;
		    // Three more bytes must follow: the length, the destination code and the status.
		    if( iPos + 3 > iLen )    return false;
    		
		    // Trace: take FF FF 02 0C d 01, then six name bytes, then four text bytes. Skipping
		    // ends at iPos 2, and the start byte moves it to 3. The length byte gives iPkgLen 12
		    // and iPos 4, and skipping the destination gives 5. The status 0x01 is read at 5,
		    // leaving iPos at 6.
		    iPkgLen = byData[iPos++];
            ++iPos;		//2 - Dest code
    		
		    // Each call blocks the calling thread for about 10 milliseconds before the status byte
		    // is read.
		    Thread.Sleep(10);

            byCmdStatus = byData[iPos++];
            // Shared data...
		    if( byCmdStatus == 0x01 )
		    {
                // Continuing the trace, 6 + 12 - 2 = 16 must not exceed iLen. That covers the six
                // name bytes at 6 to 11 and the iPkgLen - 8 = 4 text bytes at 12 to 15. A length
                // below 8 would make the text length negative.
                if( iPkgLen < 8 || iPos + iPkgLen - 2 > iLen )    return false;
                m_sRxSDVar = System.Text.Encoding.ASCII.GetString(byData,iPos,6);
                // A shared-data name of "000000" is treated as invalid: the response is emptied,
                // but the packet is still accepted.
                if(m_sRxSDVar != "000000")
                {
                    iPos+=6;
                    // The text starts right after the six-byte name and runs for iPkgLen - 8
                    // bytes, decoded as ASCII.
                    m_sRxResponse = System.Text.Encoding.ASCII.GetString(byData,iPos,iPkgLen-8);
                }
                else
                {
                    m_sRxResponse = "";
                    Console.WriteLine("ind310 ProcessDataFromTerminal Error! Invalid Shared Data");
                }
		    }
		    // Any status other than 0x01 skips decoding, but the wait flag is still cleared and
		    // true is returned.
		    m_bWaitForResponse = false;

		    return true;
	    }
        #endregion

//==============================================================
//==============================================================
        public bool TerminalConnected
        {
            get
            {
                return m_bConnectedToTerminal;
            }

            set
            {
                // Any assignment, true or false, resets the ready flag first. Setting true then
                // calls Login, so readiness has to be established again after each connect.
                m_bTerminalReady = false;
                m_bConnectedToTerminal = value;
                if (m_bConnectedToTerminal)
                    Login();
            }
        }

        #region ConvertTerminalDataToString
        /// <summary>
        /// Checks, without regard to case, whether the ID is one of five fixed variable IDs.
        /// ConvertTerminalDataToString uses the result to decide whether a BY value on a COMBO
        /// control is shown as plain text or decoded as a character.
        /// </summary>
        private bool IsAsciiType(string sVariableID)
        {
            switch(sVariableID.ToUpper())
            {
            case "CS0101":
            case "CS0201":
            case "CS0301":
            case "CS0401":
            case "CS0501":
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a received value string to display text, using the data type and control kind
        /// that GetVariableInfo returns for the variable. The response is trimmed first, so the
        /// later Trim calls change nothing. Parse errors from the Convert calls are not caught here
        /// and reach the caller.
        /// </summary>
        string ConvertTerminalDataToString(string sVariableID, string sRxResponse)
        {
            string sType;
            string sControl;
            string sVarName;
            string sDataType;
            int iIndex;
            string sLen;
            int iOffset;
            bool bWriteable;
            string sDefault;
            string sMax;

            const string sCOMBO = "COMBO";
            const string sNUMBER = "NUMBER";

            string sValue = "";

            // The ID is upper-cased once, so GetVariableInfo and IsAsciiType both see the same
            // form.
            sVariableID = sVariableID.ToUpper();

            GetVariableInfo(sVariableID, out sType, out sControl,
                out sVarName, out sDataType, out iIndex, out sLen,
                out iOffset, out bWriteable, out sDefault, out sMax);
            sRxResponse = sRxResponse.Trim();

            sDataType = sDataType.Trim();
            // Type codes are compared case-insensitively after trimming. An unknown code falls
            // through to default and returns the trimmed text unchanged.
            string sDT = sDataType.ToUpper();
            switch(sDT)
            {
            // A STRUCT value has no text of its own, so the result stays empty.
            case "STRUCT":
                break;
            case "BL":
                sValue = sRxResponse.Trim();
                break;
            case "BY":
                // For a NUMBER control the text is parsed and re-formatted, so "007" becomes "7".
                // For a COMBO control whose ID is not one of the IsAsciiType IDs, the text is kept
                // as it is.
                if (sControl.ToUpper() == sNUMBER)
                    sValue = Convert.ToInt32(sRxResponse).ToString();
                // 30icom has combo boxes with non-numeric values. We must check
                // for this case in order to handle it properly.
                else if (sControl.ToUpper() == sCOMBO
                    && !IsAsciiType(sVariableID))
                    sValue = sRxResponse.Trim();
                else
                {
                    // Any other BY value holds a character code in decimal: "65" becomes byte 65
                    // and then the one-character string "A". Convert.ToByte throws for text
                    // outside 0 to 255. Only one byte is decoded, so the second array element
                    // never reaches the result.
                    byte[] bytes = new byte[2];
                    bytes[0] = Convert.ToByte(sRxResponse);
                    bytes[1] = 0; //Null terminator
                    sValue = System.Text.Encoding.ASCII.GetString(bytes,0,1);
                }
                break;
            case "US":
                sValue = sRxResponse;
                break;
            case "UL":
                sValue = sRxResponse;
                break;
            case "F":
                // The value is parsed as a double and narrowed to float, so digits beyond float
                // precision are lost before formatting. Both parsing and formatting use the
                // current culture.
                sValue = ((float) Convert.ToDouble(sRxResponse)).ToString();
                break;
            case "D":
                // Parsed and formatted as a double, at full precision, using the current culture.
                sValue = Convert.ToDouble(sRxResponse).ToString();
                break;
            // Array and string types pass through as the trimmed text.
            case "ABY":
                sValue = sRxResponse;
                break;
            case "ABL":
            case "AL":
            case "S":
                sValue = sRxResponse;
                break;
            default:
                sValue = sRxResponse.Trim();
                break;
            }
            return sValue;
        }
        #endregion


        #region CreateDataTableStyles
        bool CreateVariableTable()
        {
            // Add columns to the Product Data's Variable table.
            // First, create a variable index column for quick index access.
            // Let it count from 0 for this case.
            DataColumn colVarIndex;
            // Takes the Variable table from m_dsPdtDataXML and adds an Int32 column that numbers
            // its rows 0, 1, 2 and so on, in their current order. m_dtVariables is assigned before
            // anything can fail. Any exception returns false. A second call fails because adding a
            // duplicate column name throws. A dataset without a Variable table leaves
            // m_dtVariables null and fails at the Add.
            try
            {
            // Setting up the data source.
            m_dtVariables = m_dsPdtDataXML.Tables["Variable"];

            // Add an index column to the data table.
            colVarIndex = new DataColumn("Variable Index", 
                System.Type.GetType("System.Int32"));
            m_dtVariables.Columns.Add(colVarIndex);

            // Set values for the new column.
                int id = 0;
                foreach(DataRow row in m_dtVariables.Rows)
                {
                    // The index reflects the row order at this moment; rows added later keep
                    // DBNull in this column.
                    row["Variable Index"] = id++;
                }
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// The backing field is what WriteToDataXML writes under Notes/Text and what
        /// ClearConfigDetails empties.
        /// </summary>
        public string Notes
        {
            set
            {
                m_sNotes = value;
            }
            get
            {
                return m_sNotes;
            }
        }

        public string CreatedDate
        {
            set
            {
                m_sCreatedDate = value;
            }
            get
            {
                return m_sCreatedDate;
            }
        }

        public string ModifiedDate
        {
            set
            {
                m_sModifiedDate = value;
            }

            get
            {
                // Reading ModifiedDate while it is empty copies the created date into the field,
                // so the getter can change state. WriteToDataXML does not use this property; it
                // writes the current time instead.
                if(m_sModifiedDate.Length <= 0) m_sModifiedDate = m_sCreatedDate;
                return m_sModifiedDate;
            }
        }

        public string User
        {
            set
            {
                m_sUser = value;
            }
            get
            {
                return m_sUser;
            }
        }

        /// <summary>
        /// This value is never written to the file; WriteToDataXML puts a fixed literal in the
        /// Checksum element.
        /// </summary>
        public string CheckSum
        {
            set
            {
                m_sChecksum = value;
            }
            get
            {
                return m_sChecksum;
            }
        }

        /// <summary>
        /// WriteToDataXML overwrites this field with the version it writes, and ClearUpdateValues
        /// empties it.
        /// </summary>
        public string SavedFileVersion
        {
            set
            {
                m_sSavedFileVersion = value;
            }
            get
            {
                return m_sSavedFileVersion;
            }

        }

        #endregion

        #region User Interface Functions

        // Returns a set of groups belonging to the current MajorGroup.
        public int GetSubGroupsInfo(string sMajorGroup, out StringCollection scGroupID, out StringCollection scGroupName)
        {
            int iRows = m_dtGroup.Rows.Count;
            // The arrays are sized for every group row. When fewer rows match, they are trimmed
            // to the matched rows before being added to the collections.
            string[] arrID = new string[iRows];
            string[] arrGroupName = new string[iRows];
            StringCollection sc_ID = new StringCollection();
            StringCollection sc_GroupName = new StringCollection();
            int iIndexColumn = 0, iIndexRows = 0;
            try
            {
                // An unknown major group gives -1 and two empty collections. Matching is an exact,
                // case-sensitive comparison of the MajorGroupID text.
                if (!IsMajorGroupValid(sMajorGroup))
                {
                    scGroupID = sc_ID;
                    scGroupName = sc_GroupName;
                    return -1;
                }
                iIndexColumn = 0;
                iIndexRows = 0;
                // Matches are packed at the front of the arrays in table order, so the ID and name
                // at the same position come from the same group row.
                for(iIndexColumn = 0; iIndexColumn < iRows; iIndexColumn++)
                {
                    // Pick out only those variables belonging to the current MajorGroupID.
                    if(m_dtGroup.Rows[iIndexColumn]["MajorGroupID"].ToString() == sMajorGroup)
                    {
                        arrID[iIndexRows] 
                            = m_dtGroup.Rows[iIndexColumn]["ID"].ToString();
                        arrGroupName[iIndexRows] 
                            = m_dtGroup.Rows[iIndexColumn]["GroupName"].ToString();
                        iIndexRows++;
                    }
                }
                // Example: with 10 group rows of which 3 match, both arrays shrink from 10 entries
                // to 3 before AddRange.
                Array.Resize(ref arrID, iIndexRows);
                Array.Resize(ref arrGroupName, iIndexRows);
                sc_ID.AddRange(arrID);
                sc_GroupName.AddRange(arrGroupName);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            scGroupID = sc_ID;
            scGroupName = sc_GroupName;
            // The result is the loop counter, which after a full scan equals the number of group
            // rows, not the number of matches; the match count is the size of the collections. If
            // an exception interrupts the scan, the counter holds the row being read, and the
            // collections stay empty because AddRange had not run.
            return iIndexColumn;
        }

        // This function retrieves all the variable IDs for a particular group 
        // and sends it to the calling function as a string array.
        public int GetAllVariablesInfo(string sGroupID, out StringCollection scVariableID, out StringCollection scVariableName)
        {
            // Returns the total number of variable rows, whether or not anything matched. The
            // variables of the group are returned in the collections.
            int iRowsVar = m_dtVariables.Rows.Count;
            int iRowsGrp = m_dtGroup.Rows.Count;
            StringCollection sc_ID = new StringCollection();
            StringCollection sc_VariableName = new StringCollection();

            try 
            {
                // Only the first group row whose ID equals sGroupID is used, and the loop breaks
                // after it. With no match, both collections stay empty.
                for(int i = 0;i < iRowsGrp;i++)
                {
                    // Find a match for the group id passed as the parameter.
					if(m_dtGroup.Rows[i]["ID"].ToString() != sGroupID) 
						continue;

                    // The group's Group_Id is placed unquoted in a DataTable filter, such as
                    // "Group_Id = 5", so it is compared as a number. If the text is not a valid
                    // operand, Select throws, and the exception is caught and logged, leaving the
                    // collections empty.
                    string sFilter = string.Format("Group_Id = {0}",
                        m_dtGroup.Rows[i]["Group_Id"].ToString());
                    DataRow[] drVariables = m_dtVariables.Select(sFilter);
                    int iCount = drVariables.Length;

					string[] arrID = new string[iCount];
					string[] arrVariableName = new string[iCount];

					for (int j = 0; j < iCount; j++)
					{
						arrID[j] = drVariables[j]["ID"].ToString();
						arrVariableName[j] = drVariables[j]["VariableName"].ToString();
					}

                    // IDs and names are added in the same order, so their positions line up.
                    sc_ID.AddRange(arrID);
                    sc_VariableName.AddRange(arrVariableName);
                    break;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            scVariableID = sc_ID;
            scVariableName = sc_VariableName;
            return iRowsVar;
        }
        // Returns all the MajorGroup info existing for the particular terminal.
        public int GetMajorGroupsInfo(out StringCollection scMajorGroupID, out StringCollection scMajorGroupName)
        {
            // Copies the ID and Name of every major-group row in table order and returns the row
            // count. If reading a row fails, the exception is logged and both collections come
            // back empty, because AddRange runs only after the loop.
            int iRows = m_dtMajorGroup.Rows.Count;
            string[] arrID = new string[iRows];
            string[] arrMajorGroupName = new string[iRows];

            StringCollection sc_ID = new StringCollection();
            StringCollection sc_MajorGroupName = new StringCollection();
            try 
            {
                for(int i = 0;i < iRows;i++)
                {
                    arrID[i] = m_dtMajorGroup.Rows[i]["ID"].ToString();
                    arrMajorGroupName[i] 
                        = m_dtMajorGroup.Rows[i]["Name"].ToString();
                }

                sc_ID.AddRange(arrID);
                sc_MajorGroupName.AddRange(arrMajorGroupName);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            scMajorGroupID = sc_ID;
            scMajorGroupName = sc_MajorGroupName;
		    return iRows;
        }
        // Returns true if the Major Group ID is valid.
        bool IsMajorGroupValid(string sMajorGroupID)
        {
            // A linear scan: an exact, case-sensitive match on the ID column of any major-group
            // row makes the ID valid.
            int iRows = m_dtMajorGroup.Rows.Count;
            for(int i = 0; i < iRows; i ++)
            {
                if(m_dtMajorGroup.Rows[i]["ID"].ToString() == sMajorGroupID)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
