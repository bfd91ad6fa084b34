/*
 * Serializes a template record row to XML and keeps, per template, reference-counted parent and
 * child link rows that the template parser reports through events. Template IDs are 1-based, so
 * each lookup reads row ID - 1 of m_dtTemplateTable. The same link tables decide whether clipboard
 * template records may be pasted into the selected template without self or nested references.
 * Product switching, clipboard item naming, opening a template file and a one-shot timer that
 * disconnects from the terminal also live here. Most methods catch exceptions and only write them
 * to the console, so a failure shows up as false or as no change.
 */
using Hashtable = System.Collections.Hashtable;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Security;
using System.Security.Permissions;
using System.Data;

namespace TemplateEditor
{
	public partial class TemplateEditorForm : System.Windows.Forms.Form
	{
		static string initialFileName = "";
		static string sSplashIcondir = "";
		static string m_szProductName = "IND560"; //PR#941
		static enumLanguages m_nCmdLanguage = new enumLanguages();
		static bool m_bCmdLanguage = false;		//Param to set whether cmd line language setting was provided

		// Write the Record in XML
		private bool WriteRecord(System.Xml.XmlTextWriter writer, DataRow Row)
		{
			int nTemplateText=0;				

			// If anything throws, the caller gets false and any elements already started stay open
			// on the writer.
			try
			{
				// Children are written in a fixed order. Values copied from the row are written as
				// text, while StartRow, StartCol, NewRecord, Selected, Modified, EndRow, EndCol,
				// EndLength, EOL, Highlight and CodeInserted are always written as 0 or false,
				// whatever the row holds.
				writer.WriteStartElement("Record");

				// TemplateID goes through Convert.ToInt32, so a non-numeric or DBNull value throws
				// here and the method returns false before any child element is written.
				nTemplateText = Convert.ToInt32(Row["TemplateID"]);	
				writer.WriteStartElement("TemplateID");
				writer.WriteString(nTemplateText.ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("Type");
				writer.WriteString(Row["Type"].ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("Data");
				writer.WriteString(Row["Data"].ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("DataLength");
				writer.WriteString(Row["DataLength"].ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("Justification");
				writer.WriteString(Row["Justification"].ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("RecordLength");
				writer.WriteString(Row["RecordLength"].ToString());	
				writer.WriteEndElement();

				writer.WriteStartElement("sharePrefix");
				writer.WriteString(Row["sharePrefix"].ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("DisplayString");
				writer.WriteString(Row["DisplayString"].ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("StartRow");
				writer.WriteString("0");		
				writer.WriteEndElement();

				writer.WriteStartElement("StartCol");
				writer.WriteString("0");		
				writer.WriteEndElement();

				writer.WriteStartElement("NewRecord");
				writer.WriteString("false");
				writer.WriteEndElement();

				writer.WriteStartElement("Selected");
				writer.WriteString("false");
				writer.WriteEndElement();

				writer.WriteStartElement("Modified");
				writer.WriteString("false");
				writer.WriteEndElement();

				writer.WriteStartElement("EndRow");
				writer.WriteString("0");
				writer.WriteEndElement();

				writer.WriteStartElement("EndCol");
				writer.WriteString("0");
				writer.WriteEndElement();

				writer.WriteStartElement("EndLength");
				writer.WriteString("0");
				writer.WriteEndElement();

				writer.WriteStartElement("EOL");
				writer.WriteString("false");
				writer.WriteEndElement();

				writer.WriteStartElement("Highlight");
				writer.WriteString("false");
				writer.WriteEndElement();

				writer.WriteStartElement("TemplateToken");
				writer.WriteString(Row["TemplateToken"].ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("Color");
				// Color comes from the form's active template color, not from the row, and is
				// written as a signed ARGB integer; for example, opaque red gives -65536.
				writer.WriteString(m_ActiveTemplateColor.ToArgb().ToString());	
				writer.WriteEndElement();

				writer.WriteStartElement("CodeInserted");
				writer.WriteString("0");		
				writer.WriteEndElement();

				writer.WriteStartElement("RecordStatus");
				writer.WriteString(Row["RecordStatus"].ToString());	
				writer.WriteEndElement();

				writer.WriteStartElement("SplValue");
				writer.WriteString(Row["SplValue"].ToString());			
				writer.WriteEndElement();

				writer.WriteStartElement("LeadZero");
				writer.WriteString(Row["LeadZero"].ToString());			
				writer.WriteEndElement();

				// Closes Record, which is only balanced because every child above opened and
				// closed its own element.
				writer.WriteEndElement();
			}
			catch( Exception e)
			{
				Console.WriteLine(e.Message);
				return false;
			}

			return true;
		}

		private void TemplateParser_WriteParent(object sender, AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteParentEvent e)
		{//Apply element refers to the template writing:element
			// Parser IDs are cast to int and passed on unchanged; AddParent does the range
			// checking.
			AddParent((int)e.templateID,(int)e.parentID);
		}

		private void TemplateParser_WriteChild(object sender, AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteChildEvent e)
		{//Apply element refers to the template writing:element
			AddChild((int)e.templateID,(int)e.childID);
		}
		
		private void TemplateParser_WriteTemplate(object sender, AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteTemplateEvent e)
		{
			try
			{				
				// The parser's ID is 1-based, hence the minus one. AcceptChanges commits the
				// status rather than leaving it pending, and an out-of-range ID is only logged.
				m_dtTemplateTable.Rows[(int)e.iD - 1]["TemplateStatus"] = Convert.ToInt32(e.nStatus);
				m_dtTemplateTable.AcceptChanges();
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
	}

		private void AddParent(int TemplateID,int ParentID)
		{//Info can be modified: updated template checking.Add new parent to a template
			DataRow ParentRow;
			DataRow ChildRow;
			int nCount = 0;

			try
			{
				// Only ParentID is range-checked; a bad TemplateID throws further down and is
				// caught.
				if (ParentID <= 0 || ParentID > m_nMaxTemplates)
					return;

				//----------------------------------------checking for templates
				ParentRow = m_dtTemplateTable.Rows[ParentID - 1];
				// The new parent's own parents are copied onto this template first. Example:
				// giving template 3 the parent 5, where 5 already has parent 7, creates (3,7,1)
				// and then (3,5,1), and repeating the call raises both counts to 2.
				foreach (DataRow Row in ParentRow.GetChildRows(m_ParentRelation))
				{
					if (ParentExist(TemplateID, Convert.ToInt32(Row["ParentID"])))
					{
						// Count is a reference count: a repeated link raises this template's own
						// row instead of adding a second one.
						DataRow OwnRow = m_dtParentTable.Select("TemplateID = '" + TemplateID + "' AND ParentID = '" + Row["ParentID"] + "'")[0];
						// Select compares both columns as quoted strings, and [0] relies on
						// ParentExist having just found the row.
						nCount = Convert.ToInt32(OwnRow["Count"]);
						nCount++;
						OwnRow["Count"] = nCount.ToString();
					}
					else
					{
						ChildRow = m_dtParentTable.NewRow();
						ChildRow["TemplateID"] = TemplateID;
						ChildRow["ParentID"] = Row["ParentID"];
						ChildRow["Count"] = 1;
						m_dtParentTable.Rows.Add(ChildRow);
					}
				}
				//---------------------------------------
				ChildRow = m_dtTemplateTable.Rows[TemplateID - 1];
				bool bParentExist = false;
				// Then the direct parent itself is either counted up or added.
				foreach (DataRow Row in ChildRow.GetChildRows(m_ParentRelation))
				{
					if (Convert.ToInt32(Row["ParentID"]) == ParentID)
					{
						nCount = Convert.ToInt32(Row["Count"]);
						nCount++;
						Row["Count"] = nCount.ToString();
						bParentExist = true;
						break;
					}
				}
				if (!bParentExist)
				{
					ChildRow = m_dtParentTable.NewRow();
					ChildRow["TemplateID"] = TemplateID;
					ChildRow["ParentID"] = ParentID;
					ChildRow["Count"] = 1;
					m_dtParentTable.Rows.Add(ChildRow);
					// Counts changed in place are not committed here, only new rows.
					m_dtParentTable.AcceptChanges();
				}

				//--displaying
				ParentRow = m_dtTemplateTable.Rows[TemplateID - 1];
				Console.WriteLine("TemplateID {0}:", TemplateID);
				foreach (DataRow Row in ParentRow.GetChildRows(m_ParentRelation))
					Console.WriteLine("ParentID : {0}, Count : {1}", Row["ParentID"], Row["Count"]);
				Console.WriteLine("---------------------------");
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Returns true when TemplateID's parent rows already name ParentID; an invalid TemplateID
		/// is logged and yields false.
		/// </summary>
		private bool ParentExist(int TemplateID, int ParentID)
		{
			try
			{
				DataRow ChildRow;
				ChildRow = m_dtTemplateTable.Rows[TemplateID - 1];
				foreach (DataRow Row in ChildRow.GetChildRows(m_ParentRelation))
				{
					if (Convert.ToInt32(Row["ParentID"]) == ParentID)
					{
						return true;
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Unlike AddParent, only the direct child is recorded, with its own reference count;
		/// nothing is copied from the child's children.
		/// </summary>
		private void AddChild(int TemplateID, int ChildID)
		{//Updates the child with the last added one.
			try
			{
				// TemplateID is not range-checked, so a bad one throws and is only logged.
				if (ChildID > 0 && ChildID <= m_nMaxTemplates)
				{//Avoids wrong values parsing the template 
				
					DataRow ChildRow = m_dtTemplateTable.Rows[TemplateID - 1];
					bool bChildButNotRow = false;
					int nCount = 0;
					foreach (DataRow Row in ChildRow.GetChildRows(m_ChildRelation))
					{
						if (Convert.ToInt32(Row["ChildID"]) == ChildID)
						{
							bChildButNotRow = true;
							nCount = Convert.ToInt32(Row["Count"]);
							nCount++;
							Row["Count"] = nCount.ToString();
							break;
						}
					}
					if (!bChildButNotRow)
					{
						// ChildRow is reused to hold the new link row.
						ChildRow = m_dtChildTable.NewRow();
						ChildRow["TemplateID"] = TemplateID;
						ChildRow["ChildID"] = ChildID;
						ChildRow["Count"] = 1;
						m_dtChildTable.Rows.Add(ChildRow);
						m_dtChildTable.AcceptChanges();
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Undoes AddParent's copying: each parent row of TemplateID that is ParentID itself or one
		/// of ParentID's own parents loses one reference. Example: with (3,5,1) and (3,7,2), where
		/// 5 has parent 7, DeleteParent(3,5) deletes (3,5) and leaves (3,7,1).
		/// </summary>
		public void DeleteParent(int TemplateID, int ParentID)
		{//Removes the most exterior parent
			try
			{
				DataRow ChildRow = m_dtTemplateTable.Rows[TemplateID - 1];
				DataRow ParentRow = m_dtTemplateTable.Rows[ParentID - 1];
				int nCount = 0;
				foreach (DataRow ChildRowItem in ChildRow.GetChildRows(m_ParentRelation))
				{
					// The direct parent starts as common; the inner loop marks shared ancestors.
					bool bCommon = Convert.ToInt32(ChildRowItem["ParentID"]) == ParentID;
					foreach (DataRow ParentRowItem in ParentRow.GetChildRows(m_ParentRelation))
					{//Look for common items most exterior parents
						if (Convert.ToInt32(ChildRowItem["ParentID"]) == Convert.ToInt32(ParentRowItem["ParentID"]))
							bCommon = true;
					}
					if (bCommon)
					{//Common most exterior: decrease count
						nCount = Convert.ToInt32(ChildRowItem["Count"]);
						nCount--;
						if(nCount > 0)
						{
							ChildRowItem["Count"] = nCount.ToString();
						}
						else
						{
							// GetChildRows returns an array, so deleting the current row does not
							// disturb this loop, and the AcceptChanges below removes it from the
							// table.
							ChildRowItem.Delete();
						}
						m_dtParentTable.AcceptChanges();
					}					
				}
				//--displaying
				ChildRow = m_dtTemplateTable.Rows[TemplateID - 1];
				Console.WriteLine("TemplateID {0}:", TemplateID);
				foreach (DataRow Row in ChildRow.GetChildRows(m_ParentRelation))
					Console.WriteLine("ParentID : {0}, Count : {1}", Row["ParentID"], Row["Count"]);
				Console.WriteLine("---------------------------");
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Only the first matching link is changed. An unknown ChildID changes nothing, and a count
		/// that reaches zero removes the row.
		/// </summary>
		public void DeleteChild(int TemplateID, int ChildID)
		{//Removes a child
			try
			{
				DataRow ChildRow = m_dtTemplateTable.Rows[TemplateID - 1];	
				int nCount = 0;
				foreach (DataRow Row in ChildRow.GetChildRows(m_ChildRelation))
				{//Look for child ID: number of references
					if (Convert.ToInt32(Row["ChildID"]) == ChildID)
					{//Decrease number of references
						nCount = Convert.ToInt32(Row["Count"]);
						nCount--;
						if(nCount > 0)
						{
							Row["Count"] = nCount.ToString();
						}
						else
						{//There is no references, so delete this reference
							Row.Delete();
						}
						m_dtChildTable.AcceptChanges();
						break;
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		
		/// <summary>
		/// TemplateIndex is 1-based, while the combo index is 0-based, hence the +1. Pasting is
		/// refused when the source is the destination, when the source is already a parent of the
		/// destination, or when any child of the source is a parent of the destination. A
		/// destination with no parents always passes, and any exception also refuses.
		/// </summary>
		private bool CheckValidNesting(int TemplateIndex)
		{	// PR824
			//Can't paste a self reference template
			try
			{
				if (TemplateIndex == TemplateNameLabel.m_TemplateCombo.SelectedIndex + 1) 
					return false;

				//Can't paste if it exists
				DataRow DestinationTemplate = m_dtTemplateTable.Rows[TemplateNameLabel.m_TemplateCombo.SelectedIndex];//Template where templatedata will be pasted	
				DataRow SourceTemplate = m_dtTemplateTable.Rows[TemplateIndex - 1];//Template which is going to be pasted
				foreach (DataRow DstRow in DestinationTemplate.GetChildRows(m_ParentRelation))
				{
					if (Convert.ToInt32(DstRow["ParentID"]) == TemplateIndex)
					{
						return false;
					}
					foreach (DataRow SourceRow in SourceTemplate.GetChildRows(m_ChildRelation))
					{
						if (Convert.ToInt32(SourceRow["ChildID"]) == Convert.ToInt32(DstRow["ParentID"]))//Look for nested references
						{
							return false;
						}
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				return false;
			}
			return true;
		}

		private bool CheckPasteRecords_Records(DataRow TableRow)
		{//Input is the	clip board row
			DataRow[] RecordsInfo;//Retrieve all the records
			RECORD_TYPE nRecordType = new RECORD_TYPE();
			string szRecordData = "";
			try
			{
				RecordsInfo = TableRow.GetChildRows(m_ClipboardTableRel);				
				foreach (DataRow Row in RecordsInfo)
				{
					nRecordType = (RECORD_TYPE)(Convert.ToInt32(Row["Type"]));
					szRecordData = (string)Row["Data"];

					if (nRecordType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE || nRecordType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE)
					{//Checks the Template: Nested templates. Info from clipboard
						// The nested template number is the two characters at positions 4 and 5 of
						// Data. For example, a Data whose fifth and sixth characters are "12"
						// checks template 12. Shorter data is rejected, and non-digits throw and
						// give false.
						if (szRecordData.Length < 6)
						{
							return false;
						}
						if (!CheckValidNesting(Convert.ToInt32(szRecordData.Substring(4,2))))
						{							
							return false;
						}
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tries up to ten names built from the MSG_ITEM text and the index. Once the index is 10
		/// or more it restarts at 1, so a start of 9 tries 9, 10, 1, 2 and so on. The final index
		/// goes back through the ref, and if all ten names are taken, the last candidate is
		/// returned anyway.
		/// </summary>
		private string GetMyDataItemName(ref int nShuffleIndex)
		{
			string szItemName = string.Format("{0}{1}", GetMessage(MSG_ITEM), nShuffleIndex);
			try
			{
				for (int index = 0; index < 10; index++)
				{
					if (!ItemNameAlreadyExist(szItemName))
					{
						return szItemName; 
					}
					if (nShuffleIndex >= 10)
					{
						nShuffleIndex = 0;
					}
					nShuffleIndex++;
					szItemName = string.Format("{0}{1}", GetMessage(MSG_ITEM), nShuffleIndex);
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("TemplateEditor:GetMyDataItemName " + ex.Message);
			}
			return szItemName;			
		}

		/// <summary>
		/// Linear scan with an exact, case-sensitive match on Name. A DBNull name makes the cast
		/// throw, which ends the scan with false.
		/// </summary>
		private bool ItemNameAlreadyExist(string szItemName)
		{
			try
			{
				DataRow oColumnsRow;
		
				int nRowCount = m_ClipboardDataTable.Rows.Count;
				for (int nIndex=0;nIndex < nRowCount;nIndex++)
				{
					oColumnsRow = m_ClipboardDataTable.Rows[nIndex];					
					if ((string)oColumnsRow["Name"] == szItemName)
						return true;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("TemplateEditor:ItemNameAlreadyExist " + ex.Message);
			}
			return false;			
		}

		private void LoadProducts()
		{
			TemplateNameLabel.m_ProductCombo.Items.Clear();
			for (int nIndex = 0; nIndex < m_clProduct.ProductCount; nIndex++)
			{
				// Only products with a positive template count are listed, so a combo index is not an
				// AvailableProducts index; the product is known by its name.
				if (m_clProduct.TemplateProducts[nIndex] > 0)
				{
					TemplateNameLabel.m_ProductCombo.Items.Add(m_clProduct.AvailableProducts[nIndex]);
					// Only the entry equal to CurrentProduct is selected.
					if (m_clProduct.CurrentProduct == m_clProduct.AvailableProducts[nIndex])
						TemplateNameLabel.m_ProductCombo.SelectedIndex = TemplateNameLabel.m_ProductCombo.Items.Count - 1;
				}
			}
		}

		public void OnProductSelectionChanged()
		{            
			// Also the state that the revert below leaves, so a repeated call stops here.
			if (TemplateNameLabel.m_ProductCombo.SelectedIndex == m_nActiveProductIndex)
				return;
			
			// The selection is reverted only when saving is not confirmed and the template is
			// modified.
			if(!Verify_Save_Template(false,m_bWroteToTerminal) && m_bTemplateModified)
			{
				//User has confirmed dont save.. revert to the above selected index..
				TemplateNameLabel.m_ProductCombo.SelectedIndex = m_nActiveProductIndex;
				return ;
			}
			// The template limit is looked up by product name, because combo indexes do not match
			// AvailableProducts.
			m_nMaxTemplates = GetMaxTemplates(TemplateNameLabel.m_ProductCombo.Items[TemplateNameLabel.m_ProductCombo.SelectedIndex].ToString());//LM-IND-301
			PropertiesLayout.MaxTemplates = m_nMaxTemplates;
			m_clProduct.CurrentProduct = TemplateNameLabel.m_ProductCombo.Items[TemplateNameLabel.m_ProductCombo.SelectedIndex].ToString();
			
			if (m_FileHeader != null)
			{
				// Overwrites the start of the header's product buffer in place. A buffer shorter
				// than the name makes CopyTo throw, and nothing here catches it.
				m_clProduct.CurrentProduct.CopyTo(0,m_FileHeader.m_szProduct, 0, m_clProduct.CurrentProduct.Length);
			}

			LoadProductDetails();
			
			TemplateNameLabel.m_TemplateCombo.Items.Clear();
			// Rebuilds the template list as 1..m_nMaxTemplates. Selecting index 0 below needs at
			// least one entry, so a product with zero templates throws.
			for (int nIndex = 0; nIndex < m_nMaxTemplates; nIndex++)
			{
				TemplateNameLabel.m_TemplateCombo.Items.Add(string.Format("{0} {1}", GetMessage(MSG_TEMPLATE), (nIndex+1)));
			}
			
			TemplateNameLabel.m_TemplateCombo.SelectedIndex = 0;
			
			// The active index is updated only after the switch has gone through, so the early
			// return and the revert above compare against the previous product.
			m_nActiveProductIndex = TemplateNameLabel.m_ProductCombo.SelectedIndex;

			OnNewTemplate();
		}

		private bool OpenTemplate(string szTemplateFile)
		{
			try
			{
				//Yes, proceed with loading..					
				if (LoadTemplateProject(szTemplateFile, true))
				{
					// Only on a successful load are the file name, title, recent list and file
					// status updated, and a connected terminal disconnected.
					m_szOpenFileName = szTemplateFile;
					DisplayTitle(GetShortName(m_szOpenFileName));				
					AddRecentFileList(m_szOpenFileName);
					FileStatus.Text = GetMessage(MSG_STATUS_FILE);

					if (m_clProduct.TerminalConnected)
						miTerminal_DisConnect.PerformClick();				
				}
				// The result reports only whether an exception occurred. Undo is disabled and the
				// success status is shown even when LoadTemplateProject returns false.
				miEdit_Undo.Enabled = false;
				tbEditUndo.Enabled = false;
				PortStatus.Text = GetMessage(MSG_FILE_OPEN_SUCESSFULL);
				return true;
			}
			catch (Exception ex)
			{
				Console.WriteLine("Open Template: " + ex.Message);	
				return false;
			}
		}

		/// <summary>
		/// AvailableProducts and TemplateProducts are read as parallel arrays; an unknown name
		/// gives 0.
		/// </summary>
		public int GetMaxTemplates(string szProductName)
		{
			for (int nProducts=0;nProducts < m_clProduct.AvailableProducts.Length;nProducts++)
			{
				if (m_clProduct.AvailableProducts[nProducts] == szProductName)
					return m_clProduct.TemplateProducts[nProducts];
			}
			return 0;
		}

		private void StartWgtTimer(int time)
		{
			// With a period of 0, the System.Threading.Timer callback runs once after time
			// milliseconds.
			m_WgtTimer.Change(time,0);
		}

		private void StopWgtTimer()
		{
			// A due time and period of -1 disable the timer.
			m_WgtTimer.Change(-1,-1);
		}
		
		/// <summary>
		/// Runs as the timer callback. It closes any open message form, ignoring errors, and stops
		/// the timer. When a terminal is connected, it shows message 1937, marks the terminal ready
		/// and then disconnects.
		/// </summary>
		private void WgtTimerOnTick(object state)
		{
			try
			{
				if (frmMessage != null)
					frmMessage.Close();
			}
			catch ( Exception)
			{
			}

			StopWgtTimer();

			if(m_clProduct.TerminalConnected)
			{
				string szMessage;
				szMessage = GetMessage(1937);
				MessageBox.Show(szMessage,GetMessage(MSG_CAPTION),MessageBoxButtons.OK,MessageBoxIcon.Error);
				m_clProduct.IsTerminalReady = true;
				DisconnectFromTerminal(false);
			}
		}

		private void m_clCommCtrl_OnEthServerNotFound( )
		{
			// A 1 ms due time makes WgtTimerOnTick run almost at once.
			StartWgtTimer(1);
		}

		private void m_Parser_ValidateShareData(object sender, AxTEMPLATEPARSERLib._DTemplateParserEvents_ValidateShareDataEvent e)
		{//Template field, file variable(e.szFieldName) - AddFieldBundleEntriesForUI(CBladeParserWrapper& parser, BSTR fieldName)
			int nDefLen;
			string szDetail1, szDetail2, szDetail3, szDetail4;
			bool bValid = m_clProduct.IsVariableValid(e.szFieldName);

			if (bValid)
			{
				e.nValid = 1;
			}
			else
			{				
				e.nValid = 0;
			}

			GetSharedData_Details(e.szFieldName, out szDetail1, out szDetail2, out szDetail3, out szDetail4, out nDefLen);
			// The cast to short keeps only the low 16 bits, so lengths above 32767 wrap.
			e.nDefLen = (short)nDefLen;
		}
		/// <summary>
		/// Converts the character code of one hex digit: 48-57 ('0'-'9') give 0-9, and every other
		/// code is treated as an uppercase letter, so 'A' (65) gives 10 and 'F' (70) gives 15,
		/// while lowercase 'a' (97) gives 42.
		/// </summary>
		private int Conv2Bin(int hex)
		{
			if ((hex>47) && (hex<58) )
				return hex-48;
			
			int View = hex-65;
			View = View+10;
			return (View);
		}
	}
}
