/*
 * Provides a button that stands for one soft-key slot inside a BladeSoftKeyBox and holds up to
 * five fields parsed from a "^"-separated string. Writing FormattedString first clears the key
 * with InitStrings. It then parses the given text, or, when the box is IndexBased, takes the text
 * as a row index into the box's KeyTable and parses that row's Key_Text. A right-click builds a
 * context menu from the key's current state, and its Insert, Delete and Clear All actions go
 * through the owning box. Copy and Paste share the box's BufferSoftKey, and Delete and Paste
 * report the new value to the box through SendControlEventArgs under this key's ControlId.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Collections.Specialized;

namespace Blade
{
	public class BladeSoftKey : System.Windows.Forms.Button
	{
		public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
		public event ControlEvent OnControlEvent;

		/// <summary>
		/// These five fields are filled in order by AddString; the single-space defaults count as
		/// blank because FormattedString tests their trimmed length.
		/// </summary>
		private string 		m_sApplicationIndex = " ";
		private string 		m_sSoftKeyIdentifier = " ";
		private string 		m_sTextMessageIndex = " ";
		private string 		m_sGraphicsFileName = " ";
		private string 		m_sExeFileName = " ";
		private DataTable	m_dtMessageTable;
		/// <summary>
		/// Position of this key in the box; it is compared with SoftKeyCount-1 to find the last
		/// slot and is passed to InsertAt.
		/// </summary>
		private int			m_nIndex = -1;
		private string		m_sControlId = " ";
		/// <summary>
		/// Owning box; the constructor already reads ParentForm through it, so it must be non-null
		/// when the key is created.
		/// </summary>
		private BladeSoftKeyBox m_BladeSoftKeyBox;
		private string		m_sSeperator = "^";
		private string		m_sFormattedString = " ";
		/// <summary>
		/// Set by a successful parse or by any field setter and cleared by InitStrings; it decides
		/// whether the menu offers Delete and Copy or Paste.
		/// </summary>
		private bool		m_bAllocated = false;

		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuInsert;
		private System.Windows.Forms.MenuItem menuDelete;
		private System.Windows.Forms.MenuItem menuCopy;
		private System.Windows.Forms.MenuItem menuPaste;
		private System.Windows.Forms.MenuItem menuClearAll;

		/// <summary>
		/// Row of the box's KeyTable used in IndexBased mode; -1 means no row.
		/// </summary>
		private int m_nSourceTableRecIndex = -1;

		/// <summary>
		/// The menu items are created once and reused, with captions from the parent form's
		/// multilingual lookup; the menu itself is filled on each mouse-up, not here.
		/// </summary>
		public BladeSoftKey(int nIndex, BladeSoftKeyBox bSoftkey)
		{
			m_nIndex = nIndex;
			m_sApplicationIndex = "";
			m_sSoftKeyIdentifier = "";
			m_sTextMessageIndex = "";
			m_sGraphicsFileName = "";
			m_sExeFileName = "";
			m_BladeSoftKeyBox = bSoftkey;

			contextMenu = new System.Windows.Forms.ContextMenu();
			menuInsert = new System.Windows.Forms.MenuItem();
			menuInsert.Index = 0;
			menuInsert.Text = SoftKeyBox.ParentForm.GetMultilingualText(2000);
			menuInsert.Click += new System.EventHandler(OnInsertItem);
			menuDelete = new System.Windows.Forms.MenuItem();
			menuDelete.Index = 1;
			menuDelete.Text = SoftKeyBox.ParentForm.GetMultilingualText(2001);
			menuDelete.Click += new System.EventHandler(OnDeleteItem);
			menuCopy = new System.Windows.Forms.MenuItem();
			menuCopy.Index = 2;
			menuCopy.Text = SoftKeyBox.ParentForm.GetMultilingualText(95);
			menuCopy.Click += new System.EventHandler(OnCopyItem);
			menuPaste = new System.Windows.Forms.MenuItem();
			menuPaste.Index = 2;
			menuPaste.Text = SoftKeyBox.ParentForm.GetMultilingualText(20141);
			menuPaste.Click += new System.EventHandler(OnPasteItem);
			menuClearAll = new System.Windows.Forms.MenuItem();
			menuClearAll.Index = 3;
			menuClearAll.Text = SoftKeyBox.ParentForm.GetMultilingualText(1439);
			menuClearAll.Click += new System.EventHandler(menuClearAll_Click);

			this.MouseUp += new MouseEventHandler(BladeSoftKey_MouseUp);
			this.KeyDown += new KeyEventHandler(BladeSoftKey_KeyDown);
		}

		private void OnInsertItem(Object sender, System.EventArgs e)
		{
			// Insertion is refused with a message when the box says its last key cannot be
			// deleted; otherwise the copy buffer is cleared and the box inserts at this key's
			// index.
			if(!m_BladeSoftKeyBox.CanBeDeleted(SoftKeyBox.BladeSoftKeys[SoftKeyBox.SoftKeyCount-1]))
			{
				SoftKeyBox.ParentForm.DisplayFormMessage(1959, BladeForm.MESSAGEBOX_EXCLAMATION);
				return;
			}
			SoftKeyBox.BufferSoftKey = null;
			m_BladeSoftKeyBox.InsertAt(m_nIndex);
		}
		private void OnDeleteItem(Object sender, System.EventArgs e)
		{
			DeleteKeyValue();
		}
		private void DeleteKeyValue()
		{
			// After InitStrings every field is blank, so the FormattedString sent to the box is
			// "", which tells the box this slot is now empty.
			if(!m_BladeSoftKeyBox.CanBeDeleted(this))
			{
				SoftKeyBox.ParentForm.DisplayFormMessage(1958, BladeForm.MESSAGEBOX_EXCLAMATION);
				return;
			}
			SoftKeyBox.BufferSoftKey = null;
			InitStrings();
			ControlEventArgs btnEvent = new ControlEventArgs("","",ControlId,"","","");
			btnEvent.Value = FormattedString;
			btnEvent.ControlId = ControlId;

			SoftKeyBox.SendControlEventArgs(btnEvent);
		}
		private void OnCopyItem(Object sender, System.EventArgs e)
		{
			// Copy keeps a reference to the source key, not its string, so Paste reads the
			// source's value as it is at paste time.
			SoftKeyBox.BufferSoftKey = this;
		}
		private void OnPasteItem(Object sender, System.EventArgs e)
		{
			if(SoftKeyBox.BufferSoftKey != null)
			{
				// Assigning through the setter parses the copied value; in IndexBased mode that
				// value is a row index and is resolved against KeyTable again.
				FormattedString = SoftKeyBox.BufferSoftKey.FormattedString;
				ControlEventArgs btnEvent = new ControlEventArgs("","",ControlId,"","","");
				btnEvent.Value = FormattedString;
				btnEvent.ControlId = ControlId;
				SoftKeyBox.SendControlEventArgs(btnEvent);
			}
		}


		public bool Allocated
		{
			get {return m_bAllocated;}
		}


		public int SourceTableRecIndex
		{
			get {return m_nSourceTableRecIndex;}
			set {m_nSourceTableRecIndex = value;}
		}

		public DataTable MessageTable
		{
			get {return m_dtMessageTable;}
			set {m_dtMessageTable = value;}
		}

		/// <summary>
		/// Resets the key to an empty slot: blank fields, no row, no caption, image or tooltip, and
		/// not allocated; every FormattedString assignment starts here.
		/// </summary>
		public void InitStrings()
		{
			m_sApplicationIndex = " ";
			m_sSoftKeyIdentifier = " ";
			m_sTextMessageIndex = " ";
			m_sGraphicsFileName = " ";
			m_sExeFileName = " ";
			SourceTableRecIndex = -1;

			Text = "";
			Image = null;
			m_bAllocated = false;
			SoftKeyBox.SoftKeyToolTip.SetToolTip(this, "");
		}


		public string FormattedString
		{
			get
			{
				// Only the first four fields are checked and joined; ExeFileName never appears in
				// the result. For example, fields "1","K","Hello","a.bmp" give "1^K^Hello^a.bmp",
				// while in IndexBased mode the row index such as "3" is returned instead.
				if(   m_sApplicationIndex.Trim().Length <= 0 
					&& m_sSoftKeyIdentifier.Trim().Length <= 0 
					&& m_sTextMessageIndex.Trim().Length <= 0
					&& m_sGraphicsFileName.Trim().Length <= 0)
					return "";

				m_sFormattedString =   m_sApplicationIndex 
					+ m_sSeperator + m_sSoftKeyIdentifier 
					+ m_sSeperator + m_sTextMessageIndex
					+ m_sSeperator + m_sGraphicsFileName;

                if (SoftKeyBox.IndexBased)
                {
                    return SourceTableRecIndex.ToString();
                }
                return m_sFormattedString;
			}

			set
			{
				try
				{
					// Clearing first means no field from an earlier value survives when the new
					// value has fewer segments.
					InitStrings();
					string sString = value;

					if(    SoftKeyBox.IndexBased
						&& sString.Trim().Length > 0)
					{

							// Non-numeric text makes Convert.ToInt32 throw, and a negative index
							// throws in the row lookup; both are caught below, leaving the key
							// blank. An index at or past the row count also leaves it blank.
							SourceTableRecIndex
								= Convert.ToInt32(value);
							if(SourceTableRecIndex >= 
								SoftKeyBox.KeyTable.Rows.Count)
							{
								m_sFormattedString = "";
							}
							else
								m_sFormattedString = 
									SoftKeyBox.KeyTable.Rows
									[SourceTableRecIndex]["Key_Text"].ToString();
						

					}
					else
						m_sFormattedString = value;

					// A blank value returns here, before the key is marked allocated.
					m_sFormattedString = m_sFormattedString.Trim();
					if(m_sFormattedString.Length <= 0)
						return;
					string sTemp;
					string sWorkString;
					int nVar = 0;
					
					sWorkString = m_sFormattedString;
					// Each segment up to the next separator goes to the next field slot, and the
					// tail goes to the last one unless it is empty. For example, "1^K^" fills only
					// the first two fields, and segments past the fifth fall to AddString's
					// default and are dropped.
					while(true)
					{
						int n = sWorkString.IndexOf(m_sSeperator);
						if(n == -1)
						{
							if(sWorkString.Length <= 0)
								break;
							AddString(nVar, sWorkString);
							break;
						}
						sTemp = sWorkString.Substring(0, n);
						sWorkString = sWorkString.Remove(0, n+1);
						AddString(nVar, sTemp);
						nVar ++;
					}
					m_bAllocated = true;

					string sToolTip = TextMessageIndex;

					SoftKeyBox.SoftKeyToolTip.SetToolTip(this, sToolTip);
					// When no icon file exists, the TextMessageIndex text is shown as the caption
					// instead of an image.
					string iconFileName
						= SoftKeyBox.IconPath + "\\" + GraphicsFileName;

					if(!File.Exists(iconFileName))
						Text = sToolTip;
					else
						Image = Image.FromFile(iconFileName.Replace('\\', Path.DirectorySeparatorChar));
				}
				catch(Exception ex)
				{
					// Any failure in parsing or image loading is only written to the console; the
					// key keeps whatever fields were filled before the exception.
					Console.WriteLine("BladeSoftKey FormattedString " + ex.Message);
				}
			}
		}

		public int KeyIndex
		{
			get {return m_nIndex;}
		}

		/// <summary>
		/// Maps a segment's position (0 to 4) to its field after trimming; any other position is
		/// logged and ignored.
		/// </summary>
		private void AddString(int nVar, string sText)
		{
			sText = sText.Trim();
			switch(nVar)
			{
				case 0:
					m_sApplicationIndex = sText;
					break;
				case 1:
					m_sSoftKeyIdentifier = sText;
					break;
				case 2:
					m_sTextMessageIndex = sText;
					break;
				case 3:
					m_sGraphicsFileName = sText;
					break;
				case 4:
					m_sExeFileName = sText;
					break;
				default:
					Console.WriteLine("Invalid switch in Blade Softkey AddString");
					break;
			}
		}

		public string ControlId { 
			get{ return m_sControlId; }
			set{ m_sControlId = value; }
		}

		/// <summary>
		/// Each field setter trims the value and marks the key allocated, even for an empty value;
		/// the TextMessageIndex setter also refreshes the tooltip.
		/// </summary>
		public string ExeFileName 
		{
			get {return m_sExeFileName;}
			set 
			{ 
				m_bAllocated = true;
				m_sExeFileName = value;
				m_sExeFileName = m_sExeFileName.Trim();
			}
		}
		public string GraphicsFileName
		{
			get {return m_sGraphicsFileName;}
			set 
			{
				m_bAllocated = true;
				m_sGraphicsFileName = value;
				m_sGraphicsFileName = m_sGraphicsFileName.Trim();
			}
		}
		public string TextMessageIndex
		{
			get {return m_sTextMessageIndex;}
			set
			{
				m_bAllocated = true;
				m_sTextMessageIndex = value;
				m_sTextMessageIndex =m_sTextMessageIndex.Trim();

				string sToolTip = this.m_sTextMessageIndex;

				SoftKeyBox.SoftKeyToolTip.SetToolTip(this, sToolTip);
			}
		}
		public string SoftKeyIdentifier
		{
			get {return m_sSoftKeyIdentifier;}
			set 
			{
				m_bAllocated = true;
				m_sSoftKeyIdentifier = value;
				m_sSoftKeyIdentifier = m_sSoftKeyIdentifier.Trim();
			}
		}
		public string ApplicationIndex
		{
			get {return m_sApplicationIndex;}
			set 
			{
				m_bAllocated = true;
				m_sApplicationIndex = value;
				m_sApplicationIndex = m_sApplicationIndex.Trim();
			}
		}
		public BladeSoftKeyBox SoftKeyBox
		{
			get {return m_BladeSoftKeyBox; }
			set {m_BladeSoftKeyBox = value;}
		}

		private void BladeSoftKey_MouseUp(object sender, 
			System.Windows.Forms.MouseEventArgs e)
		{
			// The menu is rebuilt on every button release. Insert is left out on the last slot,
			// Delete and Copy appear only for an allocated key, Paste appears only on an empty key
			// while a key is buffered, and Clear All always appears. The menu is shown only for
			// the right button.
			if(SoftKeyBox.DisableOperations)
				return;

			contextMenu.MenuItems.Clear();
			if(m_nIndex != SoftKeyBox.SoftKeyCount -1)
			{
				contextMenu.MenuItems.Add(menuInsert);
			}
			if(m_bAllocated)
			{
				contextMenu.MenuItems.Add(menuDelete);
				contextMenu.MenuItems.Add(menuCopy);
			}
			else if(SoftKeyBox.BufferSoftKey != null)
				contextMenu.MenuItems.Add(menuPaste);
			contextMenu.MenuItems.Add(menuClearAll);
			if(e.Button == MouseButtons.Right)
				contextMenu.Show(this, new Point(e.X, e.Y));
		}

		private void BladeSoftKey_KeyDown(object sender, 
			System.Windows.Forms.KeyEventArgs e)
		{
			if ( SoftKeyBox.DisableOperations)
				return;

			// The Delete key follows the same path and the same refusal check as the Delete menu
			// item.
			if(e.KeyCode == Keys.Delete)
				DeleteKeyValue();
		}


		private void menuClearAll_Click(object sender, System.EventArgs e)
		{
			SoftKeyBox.ClearAllItems();
		}

        /// <summary>
        /// In IndexBased mode, sFormat is compared with the second "^"-separated field of each
        /// KeyTable row's Key_Text. Each match assigns that row's index, so with duplicates the
        /// last matching row wins, and with no match the key is left unchanged. Otherwise the
        /// string is parsed directly.
        /// </summary>
        public void SetSoftKeyValue(string sFormat)
        {
            if (    SoftKeyBox.IndexBased 
                 && sFormat.Trim().Length > 0)
            {
                for (int n = 0;
                        n < SoftKeyBox.KeyTable.Rows.Count;
                            n++)
                {
                    string sKey =
                        SoftKeyBox.KeyTable.Rows[n]["Key_Text"].ToString();
                    StringCollection sList =
                        FormUtils.RemoveDelimiter(sKey, m_sSeperator);

                    if (sList[1] == sFormat)
                        this.FormattedString = n.ToString();
                }
            }
            else
                this.FormattedString = sFormat;
        }
	}
}
