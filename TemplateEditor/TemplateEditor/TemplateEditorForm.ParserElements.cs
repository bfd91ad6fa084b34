/*
 * Reverses the last recorded edit, cut, insert or paste on the template grid, m_dtDataTable, using
 * snapshot rows kept in m_dtUndoTable under the code held in m_enumUndoCode. It also loads
 * session, product and language settings from the decrypted BLADE.XML, and keeps the clipboard
 * item table and its child record rows in step with the tree. It handles two parser control
 * events: one feeds stored template text to the parser, and the other collects each parsed element
 * as a row of m_dtReadTable. It also writes a template's records to an XML file. OpenBladeInfo
 * fills m_dsBladeXML and then calls LoadProductDetails, which needs that data set already loaded;
 * WriteTemplateXML opens m_RecordWriter before ExpandTemplate writes through it.
 */
using System;
using System.Windows;
using System.IO;
using System.Drawing;
using System.Text;
using System.Data;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml;

using Blade;

namespace TemplateEditor
{
	public partial class TemplateEditorForm : Form
	{
		#region UNDO functions

		/// <summary>
		/// Undo is one level deep: after any case runs, the undo code is reset to NONE and the Undo
		/// menu item and toolbar button are disabled. If an exception is thrown inside a case, that
		/// reset is skipped because control jumps straight to the catch block.
		/// </summary>
		private void Undo_Current_Action()
		{
			try
			{
				int OldLength = 0;
				int NewLength = 0;
				string szToken = "";
				int nRow = 0;
				DataRow r;

                int iRecordCount = m_dtUndoTable.Rows.Count;
                // An empty undo table returns here, before the highlight is cleared and without
                // resetting the undo code.
                if (iRecordCount <= 0) return;

				TemplateLayout.ClearHighlight();

				switch(m_enumUndoCode)
				{
					#region Single Action
					case UNDO_ACTION_CODE.UNDO_ACTION_CODE_EDIT:
						// An edit undo uses only the first undo row; its Position is the grid row
						// to restore.
						m_nActiveIndex = Convert.ToInt32(m_dtUndoTable.Rows[0]["Position"]);	// Row Number on which the action is required

						// Usage is adjusted by the saved token length minus the current one. For
						// example, a current token of length 4 and a saved token of length 2
						// change m_nUsage by 2 - 4 = -2.
						szToken = (string) m_dtDataTable.Rows[m_nActiveIndex]["TemplateToken"]; // Template token for the Current State
						OldLength = szToken.Length;

						szToken = (string) m_dtUndoTable.Rows[0]["TemplateToken"]; // Template token before action
						NewLength = szToken.Length;

						bool bNewRecord = Convert.ToBoolean(m_dtUndoTable.Rows[0]["NewRecord"]);
						int nNewActiveIndex = m_nActiveIndex;
						
						// If the edit inserted a new row, undo removes that row. The active index
						// then steps back one row, unless the removed row was row 0.
						if(Convert.ToBoolean(m_dtUndoTable.Rows[0]["CodeInserted"]) == true)
						{						
							m_dtDataTable.Rows[m_nActiveIndex].Delete();
							m_dtDataTable.AcceptChanges();

							if(m_nActiveIndex > 0)
							{
								nNewActiveIndex = m_nActiveIndex - 1;
							}
						}
						else
							if(bNewRecord == true)
						{
							// A row that was a new record goes back to placeholder form: type
							// NONE, left justification, the new-record message as both data and
							// display text, and an empty token.
							string szNewRecord = GetMessage(MSG_NEW_RECORD);

							m_dtDataTable.Rows[m_nActiveIndex]["TemplateID"] = m_dtUndoTable.Rows[0]["TemplateID"];
							m_dtDataTable.Rows[m_nActiveIndex]["Type"] = Convert.ToInt32(RECORD_TYPE.RECORD_TYPE_NONE).ToString();
							m_dtDataTable.Rows[m_nActiveIndex]["Data"] = szNewRecord;
							m_dtDataTable.Rows[m_nActiveIndex]["Justification"] = Convert.ToInt32(JUSTIFICATION_TYPE.JUSTIFICATION_LEFT).ToString();
							m_dtDataTable.Rows[m_nActiveIndex]["DataLength"] = m_dtUndoTable.Rows[0]["DataLength"];
							m_dtDataTable.Rows[m_nActiveIndex]["RecordLength"] = m_dtUndoTable.Rows[0]["RecordLength"];
							m_dtDataTable.Rows[m_nActiveIndex]["DisplayString"] = szNewRecord;
							m_dtDataTable.Rows[m_nActiveIndex]["NewRecord"] = true;
							m_dtDataTable.Rows[m_nActiveIndex]["TemplateToken"] = "";
							m_dtDataTable.Rows[m_nActiveIndex]["Color"] = m_dtUndoTable.Rows[0]["Color"];
							m_dtDataTable.Rows[m_nActiveIndex]["CodeInserted"] = m_dtUndoTable.Rows[0]["CodeInserted"];
							m_dtDataTable.Rows[m_nActiveIndex]["RecordStatus"] = m_dtUndoTable.Rows[0]["RecordStatus"];
							m_dtDataTable.Rows[m_nActiveIndex]["SplValue"] = m_dtUndoTable.Rows[0]["SplValue"];
							m_dtDataTable.Rows[m_nActiveIndex]["LeadZero"] = m_dtUndoTable.Rows[0]["LeadZero"];

							m_dtDataTable.AcceptChanges();
						}
						else
						{
							// Otherwise every saved column is copied back except DisplayString.
							// UpdateRecordString then rebuilds the display text from the restored
							// values, which is why it runs after AcceptChanges.
							m_dtDataTable.Rows[m_nActiveIndex]["TemplateID"] = m_dtUndoTable.Rows[0]["TemplateID"];
							m_dtDataTable.Rows[m_nActiveIndex]["Type"] = m_dtUndoTable.Rows[0]["Type"];
							m_dtDataTable.Rows[m_nActiveIndex]["Data"] = m_dtUndoTable.Rows[0]["Data"];
							m_dtDataTable.Rows[m_nActiveIndex]["DataLength"] = m_dtUndoTable.Rows[0]["DataLength"];
							m_dtDataTable.Rows[m_nActiveIndex]["RecordLength"] = m_dtUndoTable.Rows[0]["RecordLength"];
							m_dtDataTable.Rows[m_nActiveIndex]["Justification"] = m_dtUndoTable.Rows[0]["Justification"];
							m_dtDataTable.Rows[m_nActiveIndex]["sharePrefix"] = m_dtUndoTable.Rows[0]["sharePrefix"];
							m_dtDataTable.Rows[m_nActiveIndex]["TemplateToken"] = m_dtUndoTable.Rows[0]["TemplateToken"];
							m_dtDataTable.Rows[m_nActiveIndex]["Color"] = m_dtUndoTable.Rows[0]["Color"];
							m_dtDataTable.Rows[m_nActiveIndex]["CodeInserted"] = m_dtUndoTable.Rows[0]["CodeInserted"];
							m_dtDataTable.Rows[m_nActiveIndex]["RecordStatus"] = m_dtUndoTable.Rows[0]["RecordStatus"];
							m_dtDataTable.Rows[m_nActiveIndex]["SplValue"] = m_dtUndoTable.Rows[0]["SplValue"];
							m_dtDataTable.Rows[m_nActiveIndex]["LeadZero"] = m_dtUndoTable.Rows[0]["LeadZero"];

							m_dtDataTable.AcceptChanges();

							UpdateRecordString(m_nActiveIndex);
						}

						// The two indices differ only when an inserted row was removed above; the
						// layout is then redrawn from the row before it.
						TemplateLayout.UpdateRecord(nNewActiveIndex, m_nActiveIndex);
						m_nUsage += NewLength - OldLength;

                        // Display the current usage string
						TemplateUsage.Text = string.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);

						break;

					#endregion 

					#region Multiple Cut Action
					// Undoing a cut puts each saved row back at its own saved Position, in
					// undo-table order. For rows cut from positions 3 and 4, the row for 3 goes in
					// first, so the row for 4 lands right after it.
					case UNDO_ACTION_CODE.UNDO_ACTION_CODE_DELETE:
						iRecordCount = m_dtUndoTable.Rows.Count;

						// Every restored token counts toward usage again, so the sum of their
						// lengths is added to m_nUsage in full.
						NewLength = 0;

						TemplateLayout.ClearAllSelectedRecords();

						for(int i = 0; i < iRecordCount; i++)
						{
							szToken = (string) m_dtUndoTable.Rows[i]["TemplateToken"]; // Template token before action
							NewLength += szToken.Length;

							nRow = Convert.ToInt32(m_dtUndoTable.Rows[i]["Position"]);

							r = m_dtDataTable.NewRow();
							r["TemplateID"] = m_dtUndoTable.Rows[i]["TemplateID"];
							r["Type"] = m_dtUndoTable.Rows[i]["Type"];
							r["Data"] = m_dtUndoTable.Rows[i]["Data"];
							r["DataLength"] = m_dtUndoTable.Rows[i]["DataLength"];
							r["RecordLength"] = m_dtUndoTable.Rows[i]["RecordLength"];
							r["Justification"] = m_dtUndoTable.Rows[i]["Justification"];
							r["sharePrefix"] = m_dtUndoTable.Rows[i]["sharePrefix"];
							r["TemplateToken"] = m_dtUndoTable.Rows[i]["TemplateToken"];
							// Layout and state fields start at zero or false, and DisplayString
							// starts empty; UpdateRecordString fills in the display text after the
							// insert.
							r["DisplayString"] = "";
							r["StartRow"] = 0;
							r["StartCol"] = 0;
							r["EndRow"] = 0;
							r["EndCol"] = 0;
							r["EndLength"] = 0;
							r["Selected"] = false;
							r["Highlight"] = false;
							r["EOL"] = false;
							r["NewRecord"] = false;
							r["Color"] = m_dtUndoTable.Rows[i]["Color"];
							r["CodeInserted"] = m_dtUndoTable.Rows[i]["CodeInserted"];
							r["RecordStatus"] = m_dtUndoTable.Rows[i]["RecordStatus"];
							r["SplValue"] = m_dtUndoTable.Rows[i]["SplValue"];
							r["LeadZero"] = m_dtUndoTable.Rows[i]["LeadZero"];
							m_dtDataTable.Rows.InsertAt(r, nRow);

							// Each insert is committed before the display string of that same row
							// is rebuilt.
							m_dtDataTable.AcceptChanges();
							UpdateRecordString(nRow);
						}

						// The selection and drawing start from the Position of the first undo row.
						nRow = Convert.ToInt32(m_dtUndoTable.Rows[0]["Position"]);

						TemplateLayout.Add_to_Selection(nRow, false);
						TemplateLayout.DrawPastedRecord(nRow);
						TemplateLayout.ActiveRecordIndex = nRow;

						m_nUsage += NewLength;

                        // Display the current usage string
						TemplateUsage.Text = string.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);

						break;

					#endregion

					#region Multiple Action Request
					// Insert and paste undos share one path. Each undo row carries its own
					// UndoActionCode: rows marked CUT are put back, and any other row names a grid
					// row that the action added, which is now removed. The rows are walked from
					// last to first.
					case UNDO_ACTION_CODE.UNDO_ACTION_CODE_INSERT:
					case UNDO_ACTION_CODE.UNDO_ACTION_CODE_PASTE:
						ACTION_CODE ActionCode = ACTION_CODE.ACTION_CODE_CUT;

						iRecordCount = m_dtUndoTable.Rows.Count;
						int nPasteLoop = 0;
						bool bDataTableUpdated = false;

						TemplateLayout.ClearAllSelectedRecords();

						// This tracks the smallest Position seen, starting from the row count.
						// Drawing is redone from there.
						int nLocal_ActiveIndex = m_dtDataTable.Rows.Count;
						for (int i = iRecordCount - 1; i >= 0; i--)
						{
							nRow = Convert.ToInt32(m_dtUndoTable.Rows[i]["Position"]);

							if(nLocal_ActiveIndex > nRow)
								nLocal_ActiveIndex = nRow;

							ActionCode = (ACTION_CODE) Convert.ToInt32(m_dtUndoTable.Rows[i]["UndoActionCode"]);
							if(ActionCode == ACTION_CODE.ACTION_CODE_CUT)
							{
								// Delete() only marks a row; it stays in Rows until AcceptChanges.
								// The first put-back commits the pending deletions so that insert
								// positions count only live rows. Rows deleted after that point
								// are committed only once the loop ends.
								if(bDataTableUpdated == false)
								{
									m_dtDataTable.AcceptChanges();
									bDataTableUpdated = true;
								}

								// nPasteLoop goes down by one for each row put back and up by one
								// for each row removed; it then shifts the saved Position. After
								// two removals and one put-back it is 1, so a saved Position of 5
								// becomes insert index 4. Negative results are clamped to 0.
								nPasteLoop--;

								szToken = (string) m_dtUndoTable.Rows[i]["TemplateToken"]; // Template token before action
								NewLength += szToken.Length;

								r = m_dtDataTable.NewRow();
								r["TemplateID"] = m_dtUndoTable.Rows[i]["TemplateID"];
								r["Type"] = m_dtUndoTable.Rows[i]["Type"];
								r["Data"] = m_dtUndoTable.Rows[i]["Data"];
								r["DataLength"] = m_dtUndoTable.Rows[i]["DataLength"];
								r["RecordLength"] = m_dtUndoTable.Rows[i]["RecordLength"];
								r["Justification"] = m_dtUndoTable.Rows[i]["Justification"];
								r["sharePrefix"] = m_dtUndoTable.Rows[i]["sharePrefix"];
								r["TemplateToken"] = m_dtUndoTable.Rows[i]["TemplateToken"];
								r["DisplayString"] = "";
								r["StartRow"] = 0;
								r["StartCol"] = 0;
								r["EndRow"] = 0;
								r["EndCol"] = 0;
								r["EndLength"] = 0;
								r["Selected"] = false;
								r["Highlight"] = false;
								r["EOL"] = false;
								r["NewRecord"] = false;
								r["Color"] = m_dtUndoTable.Rows[i]["Color"];
								r["CodeInserted"] = m_dtUndoTable.Rows[i]["CodeInserted"];
								r["RecordStatus"] = m_dtUndoTable.Rows[i]["RecordStatus"];
								r["SplValue"] = m_dtUndoTable.Rows[i]["SplValue"];
								r["LeadZero"] = m_dtUndoTable.Rows[i]["LeadZero"];

								nRow -= nPasteLoop;
								if(nRow < 0)
									nRow = 0;
								m_dtDataTable.Rows.InsertAt(r, nRow);

								// Here the display text is built directly from the new row's
								// fields with UpdateRecordInfo, not with UpdateRecordString.
								m_dtDataTable.Rows[nRow]["DisplayString"] = UpdateRecordInfo( (string) m_dtDataTable.Rows[nRow]["Data"],
																				Convert.ToInt32(m_dtDataTable.Rows[nRow]["DataLength"]), 
																				Convert.ToInt32(m_dtDataTable.Rows[nRow]["RecordLength"]), 
																				(RECORD_TYPE) Convert.ToInt32(m_dtDataTable.Rows[nRow]["Type"]),
																				(JUSTIFICATION_TYPE) Convert.ToInt32(m_dtDataTable.Rows[nRow]["Justification"]),
																				nRow,
																				Convert.ToInt32(m_dtDataTable.Rows[nRow]["SplValue"]),
																				Convert.ToBoolean(m_dtDataTable.Rows[nRow]["LeadZero"]) );
							}
							else
							{ 
								// A row that the action added is removed, and its token length is
								// taken out of the usage total.
								szToken = (string) m_dtDataTable.Rows[nRow]["TemplateToken"]; // Template token before action
								NewLength -= szToken.Length;

								m_dtDataTable.Rows[nRow].Delete();	
								nPasteLoop ++;
							}
						} // for

						// This commits any deletions marked after the first put-back.
						m_dtDataTable.AcceptChanges();

						m_nUsage += NewLength;

                        // Display the current usage string
						TemplateUsage.Text = string.Format("{0}: {1}/{2}", GetMessage(MSG_USAGE), m_nUsage, 1000);

						// nRow holds the position computed for the first undo row, since that row
						// is handled last. That row becomes active and selected, while drawing
						// starts at the lowest position seen.
						TemplateLayout.ActiveRecordIndex = nRow;
						TemplateLayout.Add_to_Selection(nRow, false);
						TemplateLayout.DrawPastedRecord(nLocal_ActiveIndex);

						break;
					#endregion

					case UNDO_ACTION_CODE.UNDO_ACTION_CODE_NONE:
						break;

					default:
						break;
				}

				m_enumUndoCode = UNDO_ACTION_CODE.UNDO_ACTION_CODE_NONE;
				miEdit_Undo.Enabled = false;
				tbEditUndo.Enabled = false;
			}
			catch(System.Exception ex)
			{
				// Failures are only written to the console, with a prefix naming the method.
				Console.WriteLine("Layout:Undo_Current_Action" + ex.Message);
			}

		}


		#endregion
		
		#region Properties

		/// <summary>
		/// GetBladeDirectory
		/// </summary>
		public string GetBladeDirectory
		{ 
			// This directory is the base for the BLADE.XML path and for each product's path, icon
			// path and message file path.
			get{ return m_sBladeDir; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Open BLADE Data File
		/// </summary>
		private void OpenBladeInfo()
		{
			// The settings file is always BLADE.XML directly inside the BLADE directory.
			string szFile = string.Format("{0}\\BLADE.XML", GetBladeDirectory);
			string szMsg;

			// A new empty data set replaces any earlier one before the file is checked, so an
			// early return leaves it empty.
			m_dsBladeXML = new DataSet("BladeXML");
			FileStream fs;
	
			try
			{
				// The stream is opened only to confirm the file can be read and is closed right
				// away. A missing file gets its own message naming the path; any other error shows
				// the exception text. Both cases return without loading anything.
				fs = new FileStream(szFile, System.IO.FileMode.Open, FileAccess.Read);
			}
			catch (System.Exception ex)
			{
				if(ex is FileNotFoundException)
				{
					szMsg = string.Format (@"Specified file '{0}' is not available in the specified path. Please verify the path.", szFile);
					MessageBox.Show(this, szMsg, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
					MessageBox.Show(this, ex.Message, GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
				
			}
			fs.Close();

            // Decrypt the file.
            InsiteSecurity.SecurityUtils.DecryptFile(m_dsBladeXML, szFile);
		
			// A product name that was already set wins; otherwise the last session's product is
			// used.
			if(m_szProductName.Length > 0)
			{
				m_clProduct.CurrentProduct = m_szProductName;
            }
			else
			{
				m_clProduct.CurrentProduct = m_dsBladeXML.Tables["TemplateLastSession"].Rows[0]["LastProduct"].ToString();
			}
			// Language, mode and data file name all come from the first TemplateLastSession row.
			m_CurLanguage = (enumLanguages)Convert.ToInt32(m_dsBladeXML.Tables["TemplateLastSession"].Rows[0]["LastLanguage"]);
			m_sCommMode = m_dsBladeXML.Tables["TemplateLastSession"].Rows[0]["Mode"].ToString();
			m_clProduct.DataXMLFile = m_dsBladeXML.Tables["TemplateLastSession"].Rows[0]["FileName"].ToString();

			DataTable LocalProductTable = m_dsBladeXML.Tables["Product"];

			m_clProduct.ProductCount = LocalProductTable.Rows.Count;

			// Each Product row is registered with its row index and its label, version, install
			// date and template count.
			for(int i = 0; i < LocalProductTable.Rows.Count; i++)
			{
				string szProductName;
				string szVersion;
				string szInstallDate;
				szProductName = LocalProductTable.Rows[i]["Label"].ToString();
				szVersion = LocalProductTable.Rows[i]["Version"].ToString();
				szInstallDate = LocalProductTable.Rows[i]["InstallDate"].ToString();

				m_clProduct.AddProducts(i, szProductName, szVersion, szInstallDate, Convert.ToInt32(LocalProductTable.Rows[i]["AvailableTemplates"]));
			}

			DataTable LocalLanguageTable = m_dsBladeXML.Tables["Language"];

			System.Console.WriteLine("Loading English....");
			m_BladeMsgTranslator.SetEnglishMessageFile((int)enumLanguages.LNG_ENGLISH, m_sCurrentDir + "\\English.xml");

			System.Console.WriteLine("Loading Other Languages....");
			// The Language table is indexed by the language enum's integer value, so row N must
			// describe language N. Here the file is looked up in m_sCurrentDir; LoadProductDetails
			// sets it again from the BLADE directory.
			m_BladeMsgTranslator.SetMessageFile((int)m_CurLanguage, m_sCurrentDir + "\\" + LocalLanguageTable.Rows[(int)m_CurLanguage]["File"].ToString());

			LoadProductDetails();
		}

		/// <summary>
		/// LoadProductDetails
		/// </summary>
		private void LoadProductDetails()
		{
			// The first Product row whose Label matches the current product fills in the paths and
			// file names. If none matches, those fields keep their earlier values, but the
			// product's details are still loaded at the end.
			DataTable LocalProductTable = m_dsBladeXML.Tables["Product"];

			for(int i = 0; i < LocalProductTable.Rows.Count; i++)
			{
				string szTest = LocalProductTable.Rows[i]["Label"].ToString();

				if(szTest == m_clProduct.CurrentProduct)
				{
					m_clProduct.ProductPath = GetBladeDirectory + "\\" + LocalProductTable.Rows[i]["Path"].ToString();
					m_clProduct.ProductIconPath = GetBladeDirectory + "\\" + LocalProductTable.Rows[i]["IconPath"].ToString();
					m_clProduct.ProductFile = LocalProductTable.Rows[i]["PdtFile"].ToString();
					m_clProduct.TreeFile = LocalProductTable.Rows[i]["TreeFile"].ToString();
					m_clProduct.ProductDataFile = LocalProductTable.Rows[i]["SchemaFile"].ToString();
					m_clProduct.ProductVersion = LocalProductTable.Rows[i]["Version"].ToString();
					m_clProduct.ProductDLL = LocalProductTable.Rows[i]["DllFile"].ToString();
					break;
				}
			}

			DataTable LocalLanguageTable = m_dsBladeXML.Tables["Language"];
			m_BladeMsgTranslator.SetMessageFile((int)m_CurLanguage, GetBladeDirectory + "\\" + LocalLanguageTable.Rows[(int)m_CurLanguage]["File"].ToString());

			m_clProduct.LoadProductDetails();
		}

		#region Product Specific methods

		/// <summary>
		/// Rename a user item in the BLADE tree
		/// </summary>
		/// <param name="ChildIndex">Index of the item to rename</param>
		/// <param name="ItemText">Text to assign for the item</param>
		public void UpdateItemLabel(int ChildIndex, string ItemText)
		{
			try
			{
				// Tree children map to clipboard rows in reverse. With 5 rows, ChildIndex 0 maps
				// to row 4 and ChildIndex 4 maps to row 0. A negative result is clamped, so a
				// ChildIndex past the end renames row 0.
				int nActionRow = (m_ClipboardDataTable.Rows.Count - (ChildIndex + 1));
				if(nActionRow < 0)
					nActionRow = 0;

				m_ClipboardDataTable.Rows[nActionRow]["Name"] = ItemText;
				m_ClipboardDataTable.AcceptChanges();
			}
			catch(System.Exception ex)
			{
				Console.WriteLine(ex.Message);
			}

		}
		
		/// <summary>
		/// Deletes a clipboard item after a Yes/No prompt. The item is removed from tree node 2
		/// before the row index is checked. Rows are not removed in place: each later row's Name,
		/// TipText and ShuffleIndex move down one row, its records are moved onto the earlier row's
		/// ID, and then the last row is deleted. For rows A, B, C with A deleted, row 0 takes B's
		/// content, row 1 takes C's, and row 2 is removed.
		/// </summary>
		public void DeleteItemLabel(int ChildIndex)
		{
			try
			{
				DialogResult result = MessageBox.Show(this, GetMessage(MSG_DELETE_MYDATA_ITEM), GetMessage(MSG_CAPTION), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if(result == DialogResult.No)
					return;

				TemplateTree.DeleteItemLabel(2, ChildIndex);
				// This uses the same reverse mapping as UpdateItemLabel, but an out-of-range row
				// returns instead of being clamped.
				int nActionRow = (m_ClipboardDataTable.Rows.Count - ChildIndex - 1);

				if((nActionRow < 0) || (nActionRow >= m_ClipboardDataTable.Rows.Count))
					return;
				DataRow r = m_ClipboardDataTable.Rows[nActionRow];

				// First delete all records associated with the data table.
				foreach(DataRow dataRow in r.GetChildRows(m_ClipboardTableRel))
				{
					dataRow.Delete();
				}

				// All new item labels go inside (parent row) of the already existing table.
				// Shuffle all the rows until the action code row
				for(int i = nActionRow; i < (m_ClipboardDataTable.Rows.Count - 1); i++)
				{
					r = m_ClipboardDataTable.Rows[i];
					DataRow r1 = m_ClipboardDataTable.Rows[i + 1];

					// Update the associated records to new parent row
					foreach(DataRow dataRow in r1.GetChildRows(m_ClipboardTableRel))
					{
						// Re-parenting sets TableID to the ID of the row one above, so the records
						// follow their moved label.
						dataRow["TableID"] = r["ID"];
					}
					m_ClipboardRecordsTable.AcceptChanges();

					r["Name"] = r1["Name"];
					r["TipText"] = r1["TipText"];
					r["ShuffleIndex"] = r1["ShuffleIndex"];
					m_ClipboardDataTable.AcceptChanges();
				}
				
				// Delete the last row (because we have already shuffled)
				r = m_ClipboardDataTable.Rows[m_ClipboardDataTable.Rows.Count - 1];

				// First delete all records associated with the data table.
				foreach(DataRow dataRow in r.GetChildRows(m_ClipboardTableRel))
				{
					dataRow.Delete();
				}

				r.Delete();
				m_ClipboardDataTable.AcceptChanges();
				m_ClipboardRecordsTable.AcceptChanges();	
			}
			catch(System.Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		/// <summary>
		/// Returns true to reject a name, after showing an error, when the name is empty or exactly
		/// matches an existing Name (a case-sensitive string compare). It returns false when the
		/// name can be used.
		/// </summary>
		public bool CheckItemLabelExist(string ItemName)
		{
			if(ItemName.Length == 0)
			{
				MessageBox.Show(this, GetMessage(MSG_LABEL_EMPTY), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}

			foreach(DataRow r in m_ClipboardDataTable.Rows)
			{
				if(ItemName == (string) r["Name"])
				{
					MessageBox.Show(this, GetMessage(MSG_LABEL_ALREADY_EXIST), GetMessage(MSG_CAPTION), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Template related methods

		/// <summary>
		/// When the parser asks for an element, names pt0101 through pt0110 select Templates[0]
		/// through Templates[9]. The character buffer is cut to the length stored in
		/// m_TemplateSize. Any other name leaves the text empty, and that empty string is still
		/// passed to the parser.
		/// </summary>
		private void TemplateParser_GetSDElement(object sender, 
			AxTEMPLATEPARSERLib._DTemplateParserEvents_GetSDElementEvent e)
		{
			try
			{
				string TargetTemplate = "";
				switch (e.sDElement)
				{
					case "pt0101":
						// A stored size larger than the buffer makes Substring throw. That error
						// is caught and logged, and SDValue is left unchanged.
						TargetTemplate = new string((char[])m_FileHeader.Templates[0]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[0]);
						break;
					case "pt0102":
						TargetTemplate = new string((char[])m_FileHeader.Templates[1]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[1]);
						break;
					case "pt0103":
						TargetTemplate = new string((char[])m_FileHeader.Templates[2]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[2]);
						break;
					case "pt0104":
						TargetTemplate = new string((char[])m_FileHeader.Templates[3]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[3]);
						break;
					case "pt0105":
						TargetTemplate = new string((char[])m_FileHeader.Templates[4]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[4]);
						break;
					case "pt0106":
						TargetTemplate = new string((char[])m_FileHeader.Templates[5]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[5]);
						break;
					case "pt0107":
						TargetTemplate = new string((char[])m_FileHeader.Templates[6]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[6]);
						break;
					case "pt0108":
						TargetTemplate = new string((char[])m_FileHeader.Templates[7]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[7]);
						break;
					case "pt0109":
						TargetTemplate = new string((char[])m_FileHeader.Templates[8]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[8]);
						break;
					case "pt0110":
						TargetTemplate = new string((char[])m_FileHeader.Templates[9]);
						TargetTemplate = TargetTemplate.Substring(0, m_FileHeader.m_TemplateSize[9]);
						break;
				}

				// Replace all '!/"/' tokens
				TargetTemplate = ReplaceToken(TargetTemplate);

				// Substring from 0 for the full length yields the whole string.
				m_Parser.SDValue = TargetTemplate.Substring(0, TargetTemplate.Length);
			}
			catch(System.Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Replaces each four-character sequence exclamation mark, slash, double quote, slash with
		/// "][". The text before a match is kept, and the search goes on in the rest of the string,
		/// so nStart stays 0. For A!/"/B!/"/C the result is A][B][C. A match is replaced only when
		/// it is found after the start of the remaining text.
		/// </summary>
		private string ReplaceToken(string szTemplate)
		{
			string szNewTemplate = "";
			int nStart = 0;
			int nFind = szTemplate.IndexOf(@"!/""/", 0);
			if(nFind > 0)
			{
				while(nFind > 0)
				{
					szNewTemplate = szNewTemplate + szTemplate.Substring(nStart, nFind - nStart) + "][";
					szTemplate = szTemplate.Substring(nFind + 4);
					nFind = szTemplate.IndexOf(@"!/""/", 0);
				}
			}

			szNewTemplate += szTemplate;
			
			return szNewTemplate;
		}

		/// <summary>
		/// Each parsed element becomes one new row of m_dtReadTable. A null Data or DisplayString
		/// becomes a single space, and a null sharePrefix or token becomes an empty string. Layout
		/// fields start at zero and the flags start false, with RecordStatus taken from the event.
		/// </summary>
		private void TemplateParser_WriteElement(object sender, 
			AxTEMPLATEPARSERLib._DTemplateParserEvents_WriteElementEvent e)
		{
			try
			{
				DataRow r = m_dtReadTable.NewRow();
							
				// The template index is stored as the text of its integer value.
				r["TemplateID"] = Convert.ToInt32(e.templateIndex).ToString();
				r["Type"] = e.tokenType;

				if (e.data == null)
					r["Data"] = " ";
				else
					r["Data"] = e.data;
				r["DataLength"] = e.dataLength;
				r["Justification"] = Convert.ToInt32(e.justification).ToString();
				r["RecordLength"] = e.recordLength;
				if (e.sharePrefix == null)
					r["sharePrefix"] = "";
				else
					r["sharePrefix"] = e.sharePrefix;
				if (e.displayString == null)
					r["DisplayString"] = " ";
				else
					r["DisplayString"] = e.displayString;
				r["LeadZero"] = e.leadZero;
				r["SplValue"] = e.splValue;
				r["StartRow"] = 0;
				r["StartCol"] = 0;
				r["EndRow"] = 0;
				r["EndCol"] = 0;
				r["EndLength"] = 0;

				if (e.token == null)
					r["TemplateToken"] = "";
				else 
					r["TemplateToken"] = e.token;
				// Each element's token, data and length are echoed to the console.
				Console.WriteLine("Tok : {0}, Data: {1} Len : {2}", 
								  e.token, e.data, e.dataLength);

				r["NewRecord"] = false;
				r["Selected"] = false;
				r["EOL"] = false;
				r["Highlight"] = false;
				r["CodeInserted"] = false;
				r["RecordStatus"] = e.recordStatus;
				m_dtReadTable.Rows.Add(r);
			}
			catch(System.Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// Writes the records of one template under a Records root element in a UTF-8 file. The
		/// return value is whatever the last WriteRecord call returned. It is false when the
		/// template has no records or when an exception occurs.
		/// </summary>
		private bool WriteTemplateXML(int TemplateIndex, string szOutputFileName)
		{
			bool	bret = false;

			try
			{
				// Open the temp file for writing
				m_RecordWriter = new XmlTextWriter(szOutputFileName, System.Text.Encoding.UTF8);
				m_RecordWriter.WriteStartElement("Records");
				m_RecordWriter.Formatting = System.Xml.Formatting.Indented;
				m_RecordWriter.Indentation = 4;

				ExpandTemplate(TemplateIndex, ref bret);

				m_RecordWriter.WriteEndElement();   // </Records>
				m_RecordWriter.Close();

			}
			catch(System.Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		
			return bret;
		}

		private void ExpandTemplate(int TemplateIndex, ref bool bret)
		{
			// TemplateIndex is 1-based, so index 1 reads row 0. Each child record is written in
			// turn, and bret is overwritten each time, so only the last result is kept.
			DataRow r = m_dtTemplateTable.Rows[TemplateIndex - 1];
			
			foreach(DataRow dataRow in r.GetChildRows(m_TableRelation))
			{
				bret = WriteRecord(m_RecordWriter, dataRow);
			}
		}

		#endregion

		#endregion
	}
}
