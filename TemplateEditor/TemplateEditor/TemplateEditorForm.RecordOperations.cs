/*
 * Implements the editor form's record-level behaviour: reacting to record selection, entering,
 * cancelling and saving record edits, dropping toolbox or clipboard items into the template, and
 * the form's load, close and resize handling. All handlers work on the shared record table
 * m_dtDataTable, and the index in m_nActiveIndex links selection to the later edit, cancel and
 * save calls. Edit mode starts in OnRecordEdit, which locks the template tree and combos and saves
 * the menu state. It ends in OnCancelOperation or OnSaveOperation, which unlock them and restore
 * the menus. Saving recomputes the record's token and adjusts the running usage count m_nUsage,
 * which is shown against a cap of 1000.
 */
namespace TemplateEditor
{
	#region "Using Directives"

	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using System.Data;
	using System.Resources;
	using System.Xml.XPath;
	using System.Reflection.Emit;
	using Blade;
	using InsiteSecurity;
	
	using TEMPLATEPARSERLib;

	#endregion

	public partial class TemplateEditorForm : System.Windows.Forms.Form
	{
		#region "TemplateLayout control events"

		/// <summary>
		/// Sets which Edit menu items and toolbar buttons are enabled for the selected record's
		/// type, and sets the matching m_bmi*Flag fields to the same values. It then shows a status
		/// message for the record's RecordStatus and makes the record the active one. Any exception
		/// is swallowed with no message.
		/// </summary>
		private void OnRecordSelectionChanged(int RecordIndex)
		{
			try
			{
				// 
				// Validate Data
				//
				if (m_dtDataTable == null)
				{
					Console.WriteLine("Data table is undefined");
					return;
				}
				
				int RecordCount = m_dtDataTable.Rows.Count;
				if (RecordIndex < 0 || RecordIndex >= RecordCount)
				{
					Console.WriteLine(string.Format("Invalid Record Index {0}", RecordIndex));
					return;
				}

				// The Type column holds the enum's integer value, which may be stored as a string,
				// so it is converted before the cast.
				RECORD_TYPE nType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[RecordIndex]["Type"]);
				TEMPLATE_STATUS nRecordStatus;
				
				switch(nType)
				{
					// The end-of-template marker can't be edited, deleted or used as an anchor for
					// insert-after.
					case RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE:
						miEdit_InsertAfter.Enabled 		= false;
						m_bmiInsertAfterFlag 			= false;

						miEdit_EditRecord.Enabled 		= false;
						m_bmiEditFlag 					= false;

						miEdit_DeleteRecord.Enabled 	= false;
						m_bmiDeleteFlag 				= false;
						
						// Copy and cut are disabled only when this marker is the sole selection;
						// with several records selected, their earlier state is left as it was.
						if (TemplateLayout.SelectedList.Count == 1)
						{ 
							miEdit_Copy.Enabled 			= false;
							tbEditCopy.Enabled				= false;
							m_bmiCopyFlag 					= false;

							miEdit_Cut.Enabled 				= false;
							tbEditCut.Enabled				= false;
							m_bmiCutFlag 					= false;
						}
						break;

					// An empty placeholder record has no editable properties, but it can still be
					// moved, copied or deleted.
					case RECORD_TYPE.RECORD_TYPE_NONE:
						miEdit_InsertAfter.Enabled 		= true;
						m_bmiInsertAfterFlag 			= true;

						miEdit_EditRecord.Enabled 		= false;
						m_bmiEditFlag 					= false;

						miEdit_DeleteRecord.Enabled 	= true;
						m_bmiDeleteFlag 				= true;

						miEdit_Copy.Enabled 			= true;
						m_bmiCopyFlag 					= true;
						tbEditCopy.Enabled				= true;

						miEdit_Cut.Enabled 				= true;
						tbEditCut.Enabled				= true;
						m_bmiCutFlag 					= true;
						break;

					// A record in error can be deleted or replaced by insertion, but not edited,
					// copied or cut.
					case RECORD_TYPE.RECORD_TYPE_ERROR:
						miEdit_InsertAfter.Enabled 		= true;
						m_bmiInsertAfterFlag 			= true;

						miEdit_EditRecord.Enabled 		= false;
						m_bmiEditFlag 					= false;

						miEdit_DeleteRecord.Enabled 	= true;
						m_bmiDeleteFlag 				= true;

						miEdit_Copy.Enabled 			= false;
						m_bmiCopyFlag 					= false;
						tbEditCopy.Enabled				= false;

						miEdit_Cut.Enabled 				= false;
						tbEditCut.Enabled				= false;
						m_bmiCutFlag 					= false;
						break;

					default:
						miEdit_Copy.Enabled 			= true;

						miEdit_InsertAfter.Enabled 	= true;
						m_bmiInsertAfterFlag 			= true;

						miEdit_EditRecord.Enabled 		= true;
						m_bmiEditFlag 					= true;

						miEdit_DeleteRecord.Enabled 	= true;
						m_bmiDeleteFlag 				= true;

						miEdit_Copy.Enabled 			= true;
						m_bmiCopyFlag 					= true;
						tbEditCopy.Enabled				= true;

						miEdit_Cut.Enabled 				= true;
						tbEditCut.Enabled				= true;
						m_bmiCutFlag 					= true;
						break;
				}
				// At or above the usage cap of 1000, anything that would add records is disabled.
				// Below the cap only insert-before is re-enabled here; paste is not turned back on
				// by this method.
				if(m_nUsage >= 1000)
				{
					miEdit_InsertAfter.Enabled 	= false;
					m_bmiInsertAfterFlag 			= false;

					miEdit_InsertBefore.Enabled 	= false;
					m_bmiInsertBeforeFlag 			= false;

					miEdit_Paste.Enabled 			= false;
					tbEditPaste.Enabled				= false;
					m_bmiPasteFlag 					= false;
				}
				else
				{
					miEdit_InsertBefore.Enabled 	= true;
					m_bmiInsertBeforeFlag 			= true;
				}
				
				// RecordStatus is narrowed to short before the cast to TEMPLATE_STATUS.
				nRecordStatus = (TEMPLATE_STATUS)(short)Convert.ToInt32(m_dtDataTable.Rows[RecordIndex]["RecordStatus"]);
				switch(nRecordStatus)
				{
					case TEMPLATE_STATUS.INVALID_TEMPLATE_FORMAT:
						PortStatus.Text = GetMessage(MSG_INVALID_TOKEN_STRING);
						break;

					case TEMPLATE_STATUS.INVALID_SHARED_DATA_NAME:
						PortStatus.Text = GetMessage(MSG_INVALID_SHARED_DATA);
						break;

					case TEMPLATE_STATUS.INVALID_INPUT_NUMBER:
						PortStatus.Text = GetMessage(MSG_INVALID_INPUT_NUMBER);
						break;

					default:
						PortStatus.Text = GetMessage(MSG_READY);
						break;
				}

				// Later edit, cancel and save calls act on the row stored in m_nActiveIndex.
				m_nActiveIndex = RecordIndex;
				PropertiesLayout.OnRecordSelected(m_nActiveIndex);
			}
			catch(Exception)
			{
			}

		}
		/// <summary>
		/// Puts the editor into edit mode for a record: the properties pane becomes writable, and
		/// template switching and the tree are locked. OnClosing treats a disabled TemplateTree
		/// (while the notes editor is hidden) as edit mode and refuses to close.
		/// </summary>
		public void OnRecordEdit(int RecordIndex)
		{
			try
			{
				// 
				// Validate Data
				//
				if (m_dtDataTable == null)
				{
					Console.WriteLine("Data table is undefined");
					return;
				}
				
				int RecordCount = m_dtDataTable.Rows.Count;
				if (RecordIndex < 0 || RecordIndex >= RecordCount)
				{
					Console.WriteLine(string.Format("Invalid Record Index {0}", RecordIndex));
					return;
				}
			
				//
				// Properties layout
				//

				if (!m_bDroppedRecord)
					m_dtDataTable.Rows[RecordIndex]["CodeInserted"] = false;
				
				
				PropertiesLayout.ReadOnly = false;
				m_bEditing = true;
				TemplateNameLabel.m_TemplateCombo.Enabled = false;
				TemplateNameLabel.m_ProductCombo.Enabled = false;
				TemplateTree.Enabled = false;
				// The menu state is saved here and brought back by RestoreMenuState when the edit
				// is cancelled or saved.
				SaveMenuState();
				
				TemplateNameLabel.m_InfoButton.Enabled = false;
				TemplateNameLabel.m_NotesPictureBox.Enabled = false;
			}
			catch(Exception exp)
			{
				Console.WriteLine("TemplateEditor:OnRecordEdit " + exp.Message);		    
			}
		}
		/// <summary>
		/// Leaves edit mode without saving. A row that is still marked NewRecord is either removed,
		/// when CodeInserted is true, or reset to an empty placeholder record. Then the locked
		/// controls are unlocked and the menus are restored.
		/// </summary>
		public void OnCancelOperation()
		{
			try
			{
				// NewRecord is read as a string. An empty value counts as not new, and any other
				// value must parse as a boolean.
				string str = (string)m_dtDataTable.Rows[m_nActiveIndex]["NewRecord"];
				if(str.Length > 0 && Convert.ToBoolean(str))
				{
					bool bCode_inserted = Convert.ToBoolean(m_dtDataTable.Rows[m_nActiveIndex]["CodeInserted"]);
					if(bCode_inserted)
					{
						// An inserted row is removed outright, and undo is turned off so the
						// removal can't be undone.
						TemplateLayout.DeleteRecord(false);
						m_bmiUndoFlag = false;
					}
					else
					{
						// The placeholder gets type NONE, the new-record message as its text, left
						// justification and the layout's blank width.
						string szOrg = GetMessage(MSG_NEW_RECORD);
						m_dtDataTable.Rows[m_nActiveIndex]["Type"] = Convert.ToInt32(RECORD_TYPE.RECORD_TYPE_NONE).ToString();
						m_dtDataTable.Rows[m_nActiveIndex]["Data"] = szOrg;
						m_dtDataTable.Rows[m_nActiveIndex]["DataLength"] = TemplateLayout.GetBlankWidth();
						m_dtDataTable.Rows[m_nActiveIndex]["Justification"] = Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
						m_dtDataTable.Rows[m_nActiveIndex]["DisplayString"] = szOrg;
					}
				}
				TemplateTree.Enabled = true;
				TemplateNameLabel.m_TemplateCombo.Enabled = true;
				TemplateNameLabel.m_ProductCombo.Enabled = true;
				// Commits the edits so the properties pane and the layout read the settled values.
				m_dtDataTable.AcceptChanges();
				PropertiesLayout.OnRecordSelected(m_nActiveIndex);
				TemplateLayout.ClearEditMode();
				m_bEditing = false;

				RestoreMenuState();

				TemplateNameLabel.m_InfoButton.Enabled = true;
				TemplateNameLabel.m_NotesPictureBox.Enabled = true;

				TemplateLayout.Focus();
			}
			catch(Exception)
			{
		    
			}			
		}
		/// <summary>
		/// Commits the active record's edit. It rebuilds the record string and links referenced
		/// templates, writes the dataset out, and regenerates the record's token. When the record
		/// has an EOL flag, it inserts a newline record after it. It then updates the usage count,
		/// refreshes the layout and leaves edit mode. On any exception the user sees the message
		/// and edit mode stays open.
		/// </summary>
		public void OnSaveOperation()
		{
			try
			{					
				// The record string is rebuilt first so that the Type and Data read next reflect
				// the edited values.
				UpdateRecordString(m_nActiveIndex);

				RECORD_TYPE	nType     = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex]["Type"]);
				string szNAV          = (string)m_dtDataTable.Rows[m_nActiveIndex]["Data"];

				if (nType == RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE || nType == RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE)
				{
					// For template references, the two characters at zero-based positions 4 and 5
					// of Data are parsed as the referenced template ID and linked both ways. Data
					// shorter than six characters throws and ends the save in the catch.
					AddChild(GetActiveTemplateID(), Convert.ToInt32(szNAV.Substring(4, 2)));
					AddParent(Convert.ToInt32(szNAV.Substring(4, 2)), GetActiveTemplateID());
				}
				
				m_dtDataTable.Rows[m_nActiveIndex]["Modified"] = true;
				m_dtDataTable.AcceptChanges();
				WriteDatasetToXML();


				// The length of the old token is kept so the usage count can be adjusted by the
				// change in size.
				string szTemplateToken = (string)m_dtDataTable.Rows[m_nActiveIndex]["TemplateToken"];

				int nTokenLen = szTemplateToken.Length;
				int nPrefixVal = 0;
				string szPrefix;
				
				nPrefixVal = 0;
				// An empty sharePrefix is treated as prefix 0.
				szPrefix = (string)m_dtDataTable.Rows[m_nActiveIndex]["sharePrefix"];
				if (szPrefix.Length > 0)
				{
					nPrefixVal = Convert.ToInt32(szPrefix);
				}

				szTemplateToken = m_CodeEmitter.GetTokenString((string)m_dtDataTable.Rows[m_nActiveIndex]["Data"],
									Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex]["DataLength"]),
									Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex]["RecordLength"]),
									(JUSTIFICATION_TYPE)Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex]["Justification"]),
									(RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex]["Type"]),
									nPrefixVal,
									(string)m_dtDataTable.Rows[m_nActiveIndex]["DisplayString"],
									false,
									Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex]["SplValue"]),
									Convert.ToBoolean(m_dtDataTable.Rows[m_nActiveIndex]["LeadZero"]));

				int nActiveIndex = m_nActiveIndex;
				// nDiff starts as the new token's length and grows by any extra token added below.
				int nDiff = szTemplateToken.Length;

				// With EOL set, a separate newline record is inserted right after the active
				// record and carries its own fixed token.
				if(Convert.ToBoolean(m_dtDataTable.Rows[m_nActiveIndex]["EOL"]))
				{
					DataRow row;
					row = m_dtDataTable.NewRow();
					row["TemplateID"]     	= GetActiveTemplateID();
					row["Type"]           	= Convert.ToInt32(RECORD_TYPE.RECORD_TYPE_NEW_LINE).ToString();
					row["Data"]				= "";
					row["DataLength"]     	= 1;
					row["Justification"]  	= Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
					row["RecordLength"]   	= 1;
					row["sharePrefix"]    	= "";
					row["DisplayString"]  	= "";
					row["StartRow"]       	= 0;
					row["StartCol"]       	= 0;
					row["NewRecord"]      	= false;
					row["Selected"]      	= false;
					row["Modified"]      	= true;
					row["EndRow"]         	= 0;
					row["EndCol"]         	= 0;
					row["EndLength"]      	= 0;
					row["EOL"]        		= false;
					row["Highlight"]      	= false;
					row["RecordStatus"]		= Convert.ToInt32(TEMPLATE_STATUS.TEMPLATE_OPERATION_SUCCESSFUL).ToString();
					row["SplValue"]			= 0;
					row["LeadZero"]			= false;

					// The newline token adds its 7 characters to the usage change.
					nDiff += "!/n001/".Length;
					row["TemplateToken"]	 = "!/n001/";
					m_dtDataTable.Rows.InsertAt(row, m_nActiveIndex+1);
					m_dtDataTable.AcceptChanges();
					// The display text is computed only after the row is inserted and committed,
					// because UpdateRecordInfo takes the row's final index.
					m_dtDataTable.Rows[m_nActiveIndex + 1]["DisplayString"] = UpdateRecordInfo((string)m_dtDataTable.Rows[m_nActiveIndex + 1]["Data"],
																				Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex + 1]["DataLength"]),
																				Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex + 1]["RecordLength"]),
																				(RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex + 1]["Type"]),
																				(JUSTIFICATION_TYPE)Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex + 1]["Justification"]),
																				m_nActiveIndex + 1,
																				Convert.ToInt32(m_dtDataTable.Rows[m_nActiveIndex + 1]["SplValue"]),
																				Convert.ToBoolean(m_dtDataTable.Rows[m_nActiveIndex + 1]["LeadZero"]));
					// Moves the end of the range passed to UpdateRecord past the inserted newline
					// row.
					nActiveIndex++;
				}

				int nUse = m_nUsage;
				
				// Usage changes by the new total token length minus the old one. Example: usage
				// 500, old token 10, new token 14 plus the 7-character newline token gives 500 +
				// 21 - 10 = 511.
				nUse += nDiff - nTokenLen;
				
				
				m_dtDataTable.Rows[m_nActiveIndex]["NewRecord"] = false;

				// An empty generated token leaves the existing TemplateToken in place.
				if(szTemplateToken.Length > 0)
					m_dtDataTable.Rows[m_nActiveIndex]["TemplateToken"] = szTemplateToken;

				m_nUsage = nUse;
				TemplateUsage.Text = string.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);
			    
				// Records that refer to shared data, formats or templates by name are added to the
				// tree.
				switch(nType)
				{
					case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE	:
					case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE	:
					case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA	:
					case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA	:
					case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT	:
					case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT	:
						AddSharedData_to_tree((string)m_dtDataTable.Rows[m_nActiveIndex]["Data"]);
						break;
				}

				nActiveIndex++;
				// The second argument is one past the saved row, or two past it when a newline row
				// was inserted.
				TemplateLayout.UpdateRecord(m_nActiveIndex, nActiveIndex);
				TemplateLayout.ClearEditMode();
				m_bEditing = false;

				TemplateLayout.Focus();
				m_bTemplateModified = true;

				m_bAskUsertoWrite = false;

				RestoreMenuState();

				TemplateNameLabel.m_InfoButton.Enabled = true;
				TemplateNameLabel.m_NotesPictureBox.Enabled = true;
				TemplateTree.Enabled = true;

				TemplateNameLabel.m_TemplateCombo.Enabled = true;
				TemplateNameLabel.m_ProductCombo.Enabled = true;
				TemplateLayout.Focus();

				// Clearing this flag means the next edit of a record that was not dropped resets
				// CodeInserted again.
				m_bDroppedRecord = false;
			}	
			catch(Exception exp)
			{
				MessageBox.Show(exp.Message, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The editor opens again, so the record can be corrected or the edit cancelled.
				PropertiesLayout.ReadOnly = false;
			}
		}
		/// <summary>
		/// Reduces the usage count by the deleted record's length and marks the template as
		/// modified.
		/// </summary>
		public void OnRecordDelete(int RecordIndex, int delRecLength)
		{			
			m_bTemplateModified = true;
			
			m_nUsage -= delRecLength;
			TemplateUsage.Text = string.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);
		}
		/// <summary>
		/// Records an insert entry for undo before marking the template as modified.
		/// </summary>
		public void OnRecordInsert(int RecordIndex)
		{
			Copy_Record_State(UNDO_ACTION_CODE.UNDO_ACTION_CODE_INSERT);
			m_bTemplateModified = true;
			
		}
		/// <summary>
		/// Applies an item dropped or picked from the toolbox tree to the layout's active record.
		/// Unless the active record is an empty placeholder or the item is a clipboard entry, it
		/// first inserts a new record. It then fills in default Data, DisplayString and the related
		/// columns for the item's type, sets the type and refreshes the layout.
		/// </summary>
		public void GetTreeItemSelected(object Type, int ChildIndex, bool dragDrop, Point pt)
		{
			// Type must be a ToolboxDropDetail, or the cast throws to the caller.
			ToolboxDropDetail cls = (ToolboxDropDetail)Type;
			RECORD_TYPE nRectype = cls.RecType;
			if(m_dtDataTable == null)
				return;
			
			int nRecordIndex = TemplateLayout.ActiveRecordIndex;

			int RecordCount = m_dtDataTable.Rows.Count;
			// An index equal to the row count passes this check. The row lookup below then throws
			// and the catch returns without changes.
			if (nRecordIndex < 0 || nRecordIndex > RecordCount)
				return;
            
			RECORD_TYPE nType = RECORD_TYPE.RECORD_TYPE_NONE;
			
			try
			{
				nType = (RECORD_TYPE)Convert.ToInt32(m_dtDataTable.Rows[nRecordIndex]["Type"]);
			}
			catch(Exception)
			{
				return;
			}

			if(nType != RECORD_TYPE.RECORD_TYPE_NONE && nRectype != RECORD_TYPE.RECORD_TYPE_CLIPBOARD)
			{
				// Marks the record as dropped so that OnRecordEdit keeps its CodeInserted value.
				// The fields below are written to the row at nRecordIndex, which was read before
				// the insert.
				m_bDroppedRecord = true;
				TemplateLayout.InsertRecord(false, true);
			}

			RECORD_TYPE 	nRecordType = nRectype;
			switch(nRectype)
			{
				case RECORD_TYPE.RECORD_TYPE_LITERAL_STRING:
				{
						m_dtDataTable.Rows[nRecordIndex]["Justification"]       = Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
						m_dtDataTable.Rows[nRecordIndex]["Data"]                = GetMessage(MSG_NEW_STRING);
						m_dtDataTable.Rows[nRecordIndex]["DisplayString"]       = GetMessage(MSG_NEW_STRING);
				}
				break;

				case RECORD_TYPE.RECORD_TYPE_NEW_LINE:
					m_dtDataTable.Rows[nRecordIndex]["DataLength"]          = 1;
					m_dtDataTable.Rows[nRecordIndex]["DisplayString"]       = GetMessage(MSG_NEW_NEW_LINE);
					break;

				case RECORD_TYPE.RECORD_TYPE_LINE:
				case RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR:
				case RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN:
					m_dtDataTable.Rows[nRecordIndex]["Data"]				= "*";
					if( nRectype == RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR || nRectype == RECORD_TYPE.REPEAT_SPECIAL_CHARACTER_TOKEN)
						m_dtDataTable.Rows[nRecordIndex]["DisplayString"]      = GetMessage(MSG_NEW_REPEAT_CHAR);
					else
						m_dtDataTable.Rows[nRecordIndex]["DisplayString"]      = GetMessage(MSG_NEW_LINE);
					break;

				case RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR:
					m_dtDataTable.Rows[nRecordIndex]["DataLength"]          = 1;
					m_dtDataTable.Rows[nRecordIndex]["Data"]                = "*";
					m_dtDataTable.Rows[nRecordIndex]["SplValue"]            = "42";
					m_dtDataTable.Rows[nRecordIndex]["DisplayString"]       = GetMessage(MSG_NEW_SPECIAL_CHAR);
					break;
				
				case RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_FORMAT:
				case RECORD_TYPE.RECORD_TYPE_REMOTE_FORMAT:
					m_dtDataTable.Rows[nRecordIndex]["Justification"]       = Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
					m_dtDataTable.Rows[nRecordIndex]["Data"]                = "";
					m_dtDataTable.Rows[nRecordIndex]["DisplayString"]       = GetMessage(MSG_NEW_SHARED_DATA);
					break;

				case RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE:
				case RECORD_TYPE.RECORD_TYPE_LOCAL_TEMPLATE:
					m_dtDataTable.Rows[nRecordIndex]["Justification"]       = Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
					m_dtDataTable.Rows[nRecordIndex]["Data"]                = "";
					m_dtDataTable.Rows[nRecordIndex]["DisplayString"]       = GetMessage(MSG_NEW_TEMPLATE_STRING);
					break;

				// A last-used entry becomes a local shared data record. Its data comes from the
				// last-used table, where ChildIndex is one-based, so row ChildIndex-1 is used.
				case RECORD_TYPE.RECORD_TYPE_LAST_USED:
					nRecordType = RECORD_TYPE.RECORD_TYPE_LOCAL_SHARED_DATA;

					m_dtDataTable.Rows[nRecordIndex]["Justification"]       = Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
					m_dtDataTable.Rows[nRecordIndex]["Data"]                = m_LastusedTable.Rows[ChildIndex-1]["SharedData"]; ;
					m_dtDataTable.Rows[nRecordIndex]["DisplayString"]       = GetMessage(MSG_NEW_SHARED_DATA);
					break;
			
				// Clipboard entries are pasted rather than converted, and the method returns
				// before Type and Selected are written. The index is counted from the end: with 5
				// clipboard rows, ChildIndex 0 pastes row 4.
				case RECORD_TYPE.RECORD_TYPE_CLIPBOARD:
				{
					// No paste is done once usage has reached the cap of 1000.
					if(m_nUsage >= 1000)
						return;
						
					TemplateLayout.ClearHighlight();
					TemplateLayout.ClearAllSelectedRecords();
					PasteSelection(false, m_ClipboardDataTable.Rows.Count - ChildIndex - 1);
				}
				return;

				case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING:
				case RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_FORMAT_STRING:
				{
						m_dtDataTable.Rows[nRecordIndex]["DataLength"]          = 1;
						m_dtDataTable.Rows[nRecordIndex]["Justification"]       = Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
						m_dtDataTable.Rows[nRecordIndex]["Data"]                = GetMessage(MSG_NEW_STRING);
						m_dtDataTable.Rows[nRecordIndex]["DisplayString"]       = GetMessage(MSG_NEW_REPEAT_STRING);
				}
				break;

			}

			
			m_dtDataTable.Rows[nRecordIndex]["Selected"]    = true;
			m_dtDataTable.Rows[nRecordIndex]["Type"]        = Convert.ToInt32(nRecordType).ToString();
			m_dtDataTable.AcceptChanges();
			TemplateLayout.UpdateRecordType(nRecordIndex);
			
		
			//
			//Update Property Window and select the default property page
			//
			if(nRectype == RECORD_TYPE.RECORD_TYPE_LAST_USED)
			{
				string szPrefixVal = m_LastusedTable.Rows[ChildIndex-1]["SharedData"].ToString();
				
				string szSharedData, szRecLen, szPrefix, szJustify;
				int nSplVal;

				if(GetSharedData_Details(szPrefixVal, out szSharedData, out szRecLen, out szPrefix, out szJustify, out nSplVal))
					PropertiesLayout.SetSharedData_Attributes(szSharedData, szRecLen, szPrefix, szJustify, nSplVal, true);
				else
					MessageBox.Show(GetMessage(MSG_INVALID_SHARED_DATA), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);

			}
		}

		#endregion


		#region "TemplateTree events"

		/// <summary>
		/// Shows a context menu over the layout at MousePosition. The menu is built from clones of
		/// the Edit menu items, so it keeps their Enabled states and click handlers as they stood
		/// when it was built. The cut, copy, paste and undo clones are registered with the menu
		/// drawer along with their image indices.
		/// </summary>
		public bool OnTrackPopMenu(Point MousePosition)
		{
			MenuItem mnuCutCopy = miEdit_Cut.CloneMenu();
			MenuItem mnuCopy = miEdit_Copy.CloneMenu();
			MenuItem mnuPaste = miEdit_Paste.CloneMenu();
			MenuItem mnuUndo = miEdit_Undo.CloneMenu();


			m_ctrlMenu.AddPicture(mnuUndo, 16);
			m_ctrlMenu.AddPicture(mnuCutCopy, 13);
			m_ctrlMenu.AddPicture(mnuCopy, 12);
			m_ctrlMenu.AddPicture(mnuPaste, 10);
			
			ContextMenu PopMenu = new ContextMenu(new MenuItem[]{mnuUndo,
																    mimenuItem10.CloneMenu(),
																    mnuCutCopy,
																    mnuCopy,
																    mnuPaste,
																    mimenuItem11.CloneMenu(),
																    miEdit_Insert_Clipboard.CloneMenu(),
																    miEdit_InsertBefore.CloneMenu(),
																    miEdit_InsertAfter.CloneMenu(),
																    mimenuItem12.CloneMenu(),
																    miEdit_EditRecord.CloneMenu(),
																    mimenuItem13.CloneMenu(),
																    miEdit_DeleteRecord.CloneMenu()
								}
							);												

			if(PopMenu == null)
				return false;

			PopMenu.Show(TemplateLayout, MousePosition);
			return true;			
		}

		/// <summary>
		/// Loads the attributes of the named shared data into the properties pane. A name shorter
		/// than six characters, or one that can't be parsed, loads blank attributes with prefix
		/// "0". Exceptions, for example from a null name, are swallowed.
		/// </summary>
		public void OnUpdateSharedDataDesc(string szSharedData)
		{
			try
			{	

				if(szSharedData.Length < 6)
				{
					PropertiesLayout.SetSharedData_Attributes("", "", "0", "", 40, true);
					return;
				}
				
				string Prefix;
				
				string szSharedRecLen;
				string szSharedDataPrefix;
				string szSharedJust;
				int nSplValue;

				if(GetSharedData_Details(szSharedData, out Prefix, out szSharedRecLen, out szSharedDataPrefix, out szSharedJust, out nSplValue))
					PropertiesLayout.SetSharedData_Attributes(Prefix, szSharedRecLen, szSharedDataPrefix, szSharedJust, nSplValue, true);
				else
					PropertiesLayout.SetSharedData_Attributes("", "", "0", "", 40, true);
			}
			catch(Exception)
			{
		    
			}	
			return;
		}
		#endregion


			
		#region "Misc Functions"

		/// <summary>
		/// The combo's index is zero-based and template IDs start at 1, so the first entry is ID 1
		/// and no selection (-1) gives 0.
		/// </summary>
		public int GetActiveTemplateID()
		{
			return (TemplateNameLabel.m_TemplateCombo.SelectedIndex + 1); 
		}

		/// <summary>
		/// Records of the template at m_nTemplateIndex get the active color; records of any other
		/// template get the nested color.
		/// </summary>
		public Color GetTemplateColor(int TemplateIndex)
		{
			try
			{
				if(TemplateIndex == m_nTemplateIndex)
					return m_ActiveTemplateColor;
				else
					return m_NestTemplateColor;
			}
			catch(Exception exp)
			{
				Console.WriteLine(exp.Message);
				return m_ActiveTemplateColor;
			}
		}
	

		#endregion
		

		#region FormEvents

		/// <summary>
		/// Sets up a hidden communication control from the current product's port settings and
		/// creates the undo table. It then starts a new template and opens initialFileName only if
		/// that file exists, so a blank template is loaded when there is no such file.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			m_clCommCtrl = new Blade.ucCommServer();
			m_clCommCtrl.Visible = false;
			m_clCommCtrl.OnTerminalResponse += new Blade.ucCommServer.CommEventHandler(this.evtCommCtrlOnTerminalResponse);
			m_clCommCtrl.OnEthServerNotFound += new Blade.ucCommServer.EthServerNotFoundHandler(this.m_clCommCtrl_OnEthServerNotFound);
			m_clCommCtrl.IPPortNumberAlwaysDisabled = false;

			m_clCommCtrl.SelectEthernet = m_clProduct.IsEthernetDefault;
			m_clCommCtrl.PortNumber = (int)m_clProduct.SerialPortNumber;
			m_clCommCtrl.BaudRate = m_clProduct.BaudRate;
			m_clCommCtrl.Parity = m_clProduct.Parity;
			m_clCommCtrl.DataBits = (int)m_clProduct.DataBits;
			m_clCommCtrl.StopBits = (int)m_clProduct.StopBits;
			m_clCommCtrl.EthernetIPAddress = m_clProduct.IPAddress;
			m_clCommCtrl.EthernetPortNumber = m_clProduct.EthernetPortNumber;
			m_clCommCtrl.SerialEnable = m_clProduct.SerialEnabled;
			m_clCommCtrl.SerialConfigurable = m_clProduct.SerialConfigurable;
			m_clCommCtrl.EthernetEnable = m_clProduct.EthernetEnabled;
			m_clCommCtrl.EthernetConfigurable = m_clProduct.EthernetConfigurable;
		
			// The undo table mirrors the record columns, plus Position and UndoActionCode. Columns
			// added by name alone are string columns.
			m_dtUndoTable						= new DataTable("Undo");

			m_dtUndoTable.Columns.Add("Position");
			m_dtUndoTable.Columns.Add("UndoActionCode");
			m_dtUndoTable.Columns.Add("TemplateID");
			m_dtUndoTable.Columns.Add("Type");
			m_dtUndoTable.Columns.Add("Data");
			m_dtUndoTable.Columns.Add("DataLength");
			m_dtUndoTable.Columns.Add("RecordLength");
			m_dtUndoTable.Columns.Add("Justification");
			m_dtUndoTable.Columns.Add("sharePrefix");
			m_dtUndoTable.Columns.Add("TemplateToken");
			m_dtUndoTable.Columns.Add("NewRecord");
			m_dtUndoTable.Columns.Add("Color");
			m_dtUndoTable.Columns.Add("CodeInserted");
			m_dtUndoTable.Columns.Add("RecordStatus");
			m_dtUndoTable.Columns.Add("SplValue");
			m_dtUndoTable.Columns.Add("LeadZero");

			OnNewTemplate();
			if (initialFileName != "" && File.Exists(initialFileName))
			{
				OpenTemplate(initialFileName);
			}
		}
		/// <summary>
		/// Refuses to close while a record is being edited. Otherwise it disconnects any terminal
		/// and lets the user save or cancel. It then stores the last product and language in
		/// BLADE.XML, writes the clipboard settings, closes the port and deletes the output file.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (NotesEditor.Visible == false && TemplateTree.Enabled == false)
			{
				MessageBox.Show(GetMessage(MSG_CANNOT_CLOSE_IN_EDITMODE), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
				base.OnClosing(e);
				return;
			}
			if (m_clProduct.TerminalConnected)
			{
				miTerminal_DisConnect.PerformClick();
			}
			// Having written to the terminal counts as a modification, so the save check runs.
			if(m_bWroteToTerminal)
				m_bTemplateModified = true;			

			// A false result cancels the close and leaves every setting unwritten.
			if(!Verify_Save_Template(true, m_bWroteToTerminal))
			{
				e.Cancel = true;
				base.OnClosing(e);
				return;
			}

			m_dsBladeXML.Tables["TemplateLastSession"].Rows[0]["LastProduct"] = m_clProduct.CurrentProduct;
			m_dsBladeXML.Tables["TemplateLastSession"].Rows[0]["LastLanguage"] = (int)m_CurLanguage;
			
			
			string sourcepath = string.Format("{0}\\BLADE.XML", GetBladeDirectory);
			SecurityUtils.EncryptFile(m_dsBladeXML, sourcepath);

			Write_Settings_To_XML();
			m_clProduct.SetCommunicationDetails(); //Update m_dsBladeXML's Templates Tables with Latest COM settings

			m_clCommCtrl.ClosePort();
			// File.Delete does not throw when the file is absent.
			File.Delete(m_szOutputFileName);
			base.OnClosing(e);
		}

		/// <summary>
		/// Runs its body only on the first layout pass. It makes the form the owner of any open
		/// splash screen and activates the form.
		/// </summary>
		private void TemplateEditorForm_Layout(object sender, LayoutEventArgs e)
		{
			if (m_bLayoutCalled == false)
			{
				m_bLayoutCalled = true;
				if (Blade.SplashScreen.SplashForm != null)
				{
						Blade.SplashScreen.SplashForm.Owner = this; //this is a blade editor need to get ownership
				}
				Activate();
			}
		}

		private void TemplateEditorForm_Activated(object sender, EventArgs e)
		{
			Blade.SplashScreen.CloseForm(); // Close once the screen is loaded up.
		}

		private void TemplateEditorForm_SizeChanged(object sender, EventArgs e)
		{
			if( TemplateUsage != null && TemplateUsage.ClientSize.Width > 0 && TemplateUsage.ClientSize.Height > 0)
			{
					// The label's font size follows its area. Example: 200 by 40 pixels gives
					// 200*40*0.25/100 = 20 points. The size checks keep the font size above zero.
					TemplateUsage.Font = new Font("Arial", (TemplateUsage.ClientSize.Width*TemplateUsage.ClientSize.Height*0.25F)/100, FontStyle.Bold);
			}

			if(OutlineEditor != null && btnCloseInfo != null
				&& OutlineEditor.Visible && btnCloseInfo.Visible)
			{
				Rectangle rect;
				rect  = RightPanel.ClientRectangle;

				// The visible editor fills the right panel below a 55-pixel top band and leaves
				// room for its close button, which is centred near 2/5 of the width, 35 pixels
				// above the bottom. A 500-pixel-wide panel puts the button at x = 200.
				OutlineEditor.Location = new Point(0, 55);
				OutlineEditor.Size = new Size(rect.Width - 1, rect.Height - 95);

				btnCloseInfo.Location = new Point(rect.Left + ((rect.Width * 2)/5), rect.Bottom - 35);
				btnCloseInfo.Size = new Size(100, 25); //Fixed button size
			}

			if(NotesEditor != null && btnCloseNotes != null
				&& NotesEditor.Visible && btnCloseNotes.Visible)
			{
				Rectangle rect;
				rect  = RightPanel.ClientRectangle;

				NotesEditor.Location = new Point(0, 55);
				NotesEditor.Size = new Size(rect.Width - 1, rect.Height - 95);

				btnCloseNotes.Location = new Point(rect.Left + ((rect.Width * 2)/5), rect.Bottom - 35);
				btnCloseNotes.Size = new Size(100, 25); //Fixed button size
			}
			
			if (m_ctrlMenu != null)
			{
				m_ctrlMenu.RedrawItems();
			}
			
		}

		/// <summary>
		/// Saves the clipboard dataset with its schema to the settings file, then encrypts that
		/// file in place with security info built from the file's extension. Errors are swallowed,
		/// so a failed write doesn't stop the form from closing.
		/// </summary>
		private void Write_Settings_To_XML()
		{
			try
			{
				m_ClipboardDataSet.AcceptChanges();

				string szNewExt = Path.GetExtension(m_szSettingsFileName);
				SecurityInfo Info = new InsiteSecurity.SecurityInfo("", szNewExt);
				m_ClipboardDataSet.WriteXml(m_szSettingsFileName, XmlWriteMode.WriteSchema);
				securityManager.EncryptFile(Info, m_szSettingsFileName, m_szSettingsFileName);

			}
			catch(Exception)
			{
			}	
		}
		

		#endregion
	}
}
