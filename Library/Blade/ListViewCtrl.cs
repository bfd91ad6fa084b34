using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.ComponentModel;

namespace Blade
{
	public class BladeListCtrl : System.Windows.Forms.ListView
	{
		private int m_nMaxRows = 0;
		private string m_sQuery = ""; //reset search query
		private int m_nArrayIndex = -1; //Use by xml page program only.
		private bool m_bSortAllowed = false;	//Indicate if sorting is allow or not, the caller can set it
		private bool m_bCheckDefault = false;
		private bool m_bDisableOperations = false; //used when on Add or Edit mode, disable Add, Edit or Delete a record
		private BladeForm m_bParentForm = null;

		public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
		private ControlEvent m_OnControlEvent ;
		public event ControlEvent OnControlEvent
		{
			add {	m_OnControlEvent += value; }
			remove { m_OnControlEvent -= value; }
		}
		public delegate void ParameterValueChange(string sParamName, string sParamValue);
		private ParameterValueChange m_OnParameterValueChange ;
		public event ParameterValueChange OnParameterValueChange
		{
			add {	m_OnParameterValueChange += value; }
			remove { m_OnParameterValueChange -= value; }
		}
		string m_sControlId;
		ControlEventArgs m_GotFocusArgs;
		ControlEventArgs m_LostFocusArgs;
		System.Windows.Forms.Panel m_ParentPanel;
		System.Windows.Forms.Label m_LabelBuddy;

		DataTable m_DataTable;
		DataRow[] m_dSelRows;
		ButtonEventArgs[] m_ButtonEventArgs;

		public void SetParentForm(BladeForm bladeForm)
		{
			m_bParentForm = bladeForm;
		}

		public BladeListCtrl()
		{
			this.GotFocus += new EventHandler(BladeListCtrl_GotFocus);
			this.LostFocus += new EventHandler(BladeListCtrl_LostFocus);
			this.SelectedIndexChanged +=new EventHandler(BladeListCtrl_SelectedIndexChanged);
			this.DoubleClick +=new EventHandler(BladeListCtrl_DoubleClick);
			this.MouseDown +=new MouseEventHandler(BladeListCtrl_MouseDown);
			this.ColumnClick += new ColumnClickEventHandler(BladeListCtrl_ColumnClick);
			this.KeyDown +=new KeyEventHandler(BladeListCtrl_KeyDown);
			// Set listview's view properties:
			this.FullRowSelect = true;
			this.MultiSelect = false;
			this.GridLines = true;
			m_sControlId = "";
		}

		public bool CheckDefault
		{
			get
			{
				return m_bCheckDefault;
			}
			set
			{
				m_bCheckDefault = value;
			}
		}


		//Indicate if sorting is allow or not, the caller can set it
		public bool SortAllowed
		{
			get
			{
				return m_bSortAllowed;
			}
			set
			{
				m_bSortAllowed = value;
			}
		}

		public int ArrayIndex
		{
			get
			{
				return m_nArrayIndex;
			}
			set
			{
				m_nArrayIndex = value;
			}
		}

		public ButtonEventArgs[] MenuEvents
		{
			get
			{
				return m_ButtonEventArgs;
			}
			set
			{
				m_ButtonEventArgs = value;
			}
		}

		public DataTable DataStore
		{
			get
			{
				return m_DataTable;
			}
			set
			{
				m_DataTable = value;
				UpdateTagValue();
			}
		}

		/// <summary>
		/// Numbers the rows 0..n-1 in a "Tag" column only when menu events are set. DisplayData
		/// copies this value into each item's Tag, and the selection handler turns it into a
		/// parameter value. MenuEvents must therefore be set before DataStore, or no tags are
		/// written.
		/// </summary>
		void UpdateTagValue()
		{
			if(m_ButtonEventArgs != null) //Add dummny value if for sorting, control event
			{
				if(!m_DataTable.Columns.Contains("Tag"))
				{
					m_DataTable.Columns.Add("Tag", System.Type.GetType("System.Int32"));
				}
				DataRowCollection dAllRows = m_DataTable.Rows;
				for(int x=0; x<dAllRows.Count; ++x)
				{
					dAllRows[x]["Tag"] = x;
				}
			}
		}

		public int MaxRows
		{
			get
			{
				return m_nMaxRows;
			}
			set
			{
				m_nMaxRows = value;
			}
		}

	
		/// <summary>
		/// Provide search query to search/filter records. Sorting is not allow on filter records use only use as display query
		/// </summary>
		public string Query
		{
			get
			{
				return m_sQuery;
			}
			set
			{
				m_sQuery = value;
			}
		}

		public delegate void ButtonEventsHandler(object sender, ButtonEventArgs btnEvent);

		private ButtonEventsHandler m_OnButtonEvent;
		public event ButtonEventsHandler OnButtonEvent
		{
			add {	m_OnButtonEvent += value; }
			remove { m_OnButtonEvent -= value; }
		}

		public ControlEventArgs GotFocusArgs
		{
			get
			{
				// The stored args object is changed in place on each read, filling in the current
				// id and array index with an empty value.
				if(m_GotFocusArgs != null)
				{
					m_GotFocusArgs.ControlId = this.ControlId;
					m_GotFocusArgs.Value = "";
					m_GotFocusArgs.ArrayIndex = this.ArrayIndex;
				}
				return m_GotFocusArgs;
			}
			set
			{
				m_GotFocusArgs = value;
			}
		}

		public ControlEventArgs LostFocusArgs
		{
			get
			{
				if(m_LostFocusArgs != null)
				{
					m_LostFocusArgs.ControlId = this.ControlId;
					m_LostFocusArgs.Value = "";
					m_LostFocusArgs.ArrayIndex = this.ArrayIndex;
				}
				return m_LostFocusArgs;
			}
			set
			{
				m_LostFocusArgs = value;
			}
		}
     
		private void BladeListCtrl_GotFocus(object sender, EventArgs e)
		{
			if(m_OnControlEvent != null && this.GotFocusArgs != null)
			{
				m_OnControlEvent(this, this.GotFocusArgs);  //to fire the control event, in the form class
			}
		}

		private void BladeListCtrl_LostFocus(object sender, EventArgs e)
		{
			if(m_OnControlEvent != null && this.LostFocusArgs != null)
			{
				m_OnControlEvent(this, this.LostFocusArgs);  //to fire the control event, in the form class
			}
		}

		public Label LabelBuddy
		{
			get
			{
				return m_LabelBuddy;
			}
			set
			{
				m_LabelBuddy = value;
			}
		}

		public void AddToPanel(System.Windows.Forms.Panel parentPanel)
		{
			m_ParentPanel = parentPanel;
			// The label is added to the panel before the list, so it comes earlier in the panel's
			// control order.
			if(m_LabelBuddy != null)
			{
				m_ParentPanel.Controls.Add(m_LabelBuddy);
			}
			m_ParentPanel.Controls.Add(this);
		}

		/// <summary>
		/// This hides Control.Dispose rather than overriding it, so the buddy label is disposed
		/// only when Dispose is called through this type.
		/// </summary>
		public void Dispose()
		{
			if(m_LabelBuddy != null)
			{
				m_LabelBuddy.Dispose();
			}

			base.Dispose();
		}

		string m_sCondition;

		public string Condition
		{
			get
			{
				return m_sCondition;
			}
			set
			{
				m_sCondition = value;
			}
		}

		string m_sAction;
		public string Action
		{
			get
			{
				return m_sAction;
			}
			set
			{
				m_sAction = value;
			}
		}
            
		public string ControlId 
		{
			get
			{
				return m_sControlId;
			}
			set
			{
				m_sControlId = value;
			}
		}
 
		/// <summary>
		/// These hide the base members, so the label is shown, hidden, enabled or disabled along
		/// with the list only when the call goes through this type.
		/// </summary>
		public new bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				if(this.LabelBuddy != null)
					this.LabelBuddy.Visible = value;
			}
		}

		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				if(this.LabelBuddy != null)
					this.LabelBuddy.Enabled = value;
			}
		}

		public void DisplayData()
		{
			m_dSelRows = null;
			if(m_DataTable == null)  //not tableview data yet
				return;
			try
			{
				// An empty query selects every row in table order. A query that fails to parse
				// falls back to all rows, and the error is only written to the console.
				if(m_sQuery == null || m_sQuery.Length <= 0)
				{
					m_dSelRows = m_DataTable.Select("");
				}
				else
				{
					string sSortData = m_DataTable.Columns.Contains("Tag") ? "Tag" : "";
					m_dSelRows = m_DataTable.Select(m_sQuery, sSortData);
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine("BladeListCtrl DisplayData()" + ex.Message);
				m_dSelRows = m_DataTable.Select("");
			}
			if(m_dSelRows == null)
				return;
		 
			// Now loop through all the rows and display them
			this.Items.Clear();
			object dData;
			string sData;
			BladeColumnHeader colHeader;
			bool bEmptyRow;
			int i,j;
			int nTotalCol = this.Columns.Count;
			for(i=0; i< m_dSelRows.Length; ++i)
			{
				bEmptyRow = false;
				for(j=0; j< nTotalCol;++j)
				{
					colHeader = (BladeColumnHeader)this.Columns[j];
					// Each column's Name must match a column in the DataTable, otherwise reading
					// the row throws and the display stops partway through.
					dData = m_dSelRows[i][colHeader.Name];
					if(dData == null)
						sData = "";
					else
						sData = dData.ToString();
					
					if(colHeader.MustEntry)
					{
						sData = sData.Trim();
						if(sData.Length <= 0)
						{
							// If any must-entry column is blank, the row's non-tag cells are
							// cleared after they are added, so the row still takes up a slot and
							// keeps its Tag.
							bEmptyRow = true; //indicate all collumns whose entry is Must, are blank
						}
					}

					// With CheckDefault on, a cell whose value equals the column's default is
					// shown blank.
					if(CheckDefault && (colHeader.DefaultValue == sData))
					{
						sData = "";
					}

					if(j==0)
					{
						this.Items.Add(sData);
					}
					else
					{
						// This depends on item i being the one added for j == 0, which holds
						// because Items was cleared above.
						this.Items[i].SubItems.Add(sData);
					}
				}

				if(bEmptyRow)  //need to cancel the data display
				{
					for(j=0; j< this.Columns.Count;++j)
					{
						colHeader = (BladeColumnHeader)this.Columns[j];
						if(!colHeader.DisplayTag)
						{
							this.Items[i].SubItems[j].Text = "";
						}
					}
				}
				if(this.MenuEvents != null)
				{
					this.Items[i].Tag = m_dSelRows[i]["Tag"]; //copy the original row index, for update/delete data,
					                                          //allow the row values changed
				}
			}//for(i=0; i< dSelRows.Length; ++i)
			AddEndItem(); //to add the menu command to 'Add' the new entry
		}

		void AddEndItem()
		{
			int nPos = this.Items.Count;
			// The "add" text goes into the second column, so with fewer than two columns no
			// trailing row is added at all.
			if(this.Columns.Count >= 2) //width is Value column width is 2, must have the test casue it lose data table source if not
			{
				this.Items.Add("");
				// The parent form must be set first with SetParentForm, because the text for this
				// row comes from it.
				this.Items[nPos].SubItems.Add(m_bParentForm.GetMultilingualText(20074));
				// The Tag is one past both this item's index and the table's row count, so it
				// cannot equal any row number that UpdateTagValue gives out (0..n-1).
				int nRows = (m_DataTable == null) ? 0 : m_DataTable.Rows.Count;
				this.Items[nPos].Tag = Math.Max(nPos, nRows)+1; //Make sure it is not matching of current seq number
			}
		}

		void RemoveEndItem()
		{
			int nPos = this.Items.Count;
			if(nPos >= 1 && this.Columns.Count >= 2)
			{
				this.Items.RemoveAt(nPos-1);
			}
		}

		private void BladeListCtrl_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if(this.SelectedItems != null && this.SelectedItems.Count > 0) 
					//if moves around the list, the index may lost. Somehow I dare raise click event when click inside the box
				{
					BladeColumnHeader colHeader;
					string sValue;
					int j;
					//Loop to get the row seq stored to each column of this table, to hold to reference index to update/delete
					for(j=0; j< this.Columns.Count;++j)
					{
						colHeader = (BladeColumnHeader)this.Columns[j];
						if(colHeader.Parameter != null && colHeader.Parameter.Length > 0)
						{
							// Selecting the trailing "add" row gives a Tag past every row, which
							// is never a real row number.
							sValue = this.SelectedItems[0].Tag.ToString();
							if(sValue != null && sValue.Length > 0)
							{
								// The parameter value is the column's start offset plus the row's
								// Tag; for example DataStartPos 100 on row Tag 3 gives "103".
								// Negative results are skipped.
								int nValue = colHeader.DataStartPos + Convert.ToInt32(sValue);
								if(nValue >= 0)
								{
									colHeader.ParameterValue = nValue.ToString();
								}
							}
						}
					}//for(j=0; j< this.Columns.Count;++j)
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		public bool IsSelectedLastEntry()
		{
			// With nothing selected this reports true, so double-click and Delete act as if the
			// "add" row were picked and only show the message.
			bool bLastEntry = true; //presume the last 'Add New' something is selected
			if(this.SelectedItems != null && this.SelectedItems.Count > 0)
			{
				int nSelectedIndex = this.SelectedItems[0].Index ;
				if(nSelectedIndex == this.Items.Count-1)
				{
					bLastEntry = true;
				}
				else
				{
					bLastEntry = false;
				}
			}
			return bLastEntry;
		}

		private void BladeListCtrl_DoubleClick(object sender, EventArgs e)
		{
			if(m_bDisableOperations)
				return;
			if(MenuEvents == null || MenuEvents.Length <= 0)
				return;
			if(IsSelectedLastEntry())
			{
				m_bParentForm.DisplayFormMessage(1938, BladeForm.MESSAGEBOX_INFORMATION);
				return; //do nothing
			}
			// MenuEvents[0] is the double-click action and MenuEvents[1] is the Delete key action;
			// Delete does nothing unless at least two events are set.
			ButtonEventArgs btnEventArgs = MenuEvents[0];
			m_bParentForm.HandleMenuEvent(btnEventArgs, this);
		}

		public void ClearSelectedEntry()
		{
			try
			{
				if(this.SelectedItems != null && this.SelectedItems.Count > 0) 
					//if moves around the list, the index may lost. Somehow I dare raise click event when click inside the box
				{
					BladeColumnHeader colHeader;
					int j;
					//Loop to get the row seq stored to each column of this table, to hold to reference index to update/delete
					for(j=0; j< this.Columns.Count;++j)
					{
						colHeader = (BladeColumnHeader)this.Columns[j];
						if(!colHeader.DisplayTag) //allow the row values changed
						{
							if(this.SelectedItems[0].Index >= 0)
								this.Items[this.SelectedItems[0].Index].SubItems[j].Text = "";
						}
					}//for(j=0; j< this.Columns.Count;++j)
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		public void DeleteTableRow()
		{
			try
			{
				if(this.SelectedItems != null && this.SelectedItems.Count > 0) 
					//if moves around the list, the index may lost. Somehow I dare raise click event when click inside the box
				{
					int nValue = this.SelectedItems[0].Index ;
					if(nValue >= 0)
					{
						// Removing the item does not remove the DataTable row. Because DisplayData
						// rebuilds the list from the table, the item comes back unless the caller
						// has already deleted the row from the table.
						this.Items[nValue].Remove();
						UpdateTagValue(); //move the original row up 1 when delete a row
						DisplayData(); //For allow fully update when delete a row
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void BladeListCtrl_MouseDown(object sender, MouseEventArgs e)
		{
		}

		private void BladeListCtrl_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			if(SortAllowed)
			{
				// The trailing "add" row is taken off before sorting so it is not mixed into the
				// data, and the finally block puts it back at the end even if the sort throws.
				RemoveEndItem();
				try
				{
					ListViewItemComparer sortMethod = new ListViewItemComparer(e.Column, DataStore);
					sortMethod.SelectedRows = this.m_dSelRows;
					this.ListViewItemSorter = sortMethod;
					this.Sort();
				}
				catch(Exception ex)
				{
					Console.WriteLine("BladeListCtrl BladeListCtrl_ColumnClick" + ex.Message);
				}
				finally
				{
					// The sorter is cleared straight after Sort so that adding items later does
					// not sort them again.
					this.ListViewItemSorter = null;
					AddEndItem();
				}
			}
		}

		private void BladeListCtrl_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete)
			{
				if(MenuEvents == null || MenuEvents.Length <= 1)
					return;
				if(IsSelectedLastEntry())
				{
			     	m_bParentForm.DisplayFormMessage(1938, BladeForm.MESSAGEBOX_INFORMATION);
					return; //do nothing
				}
				ButtonEventArgs btnEventArgs = MenuEvents[1];
				m_bParentForm.HandleMenuEvent(btnEventArgs, this);
			}
		}

		public void AddNewRecord()
		{
			RemoveEndItem();
			this.Items.Add("");
			AddEndItem();
		}

		public void InsertBeforeRecord()
		{
		}

		public void InsertAfterRecord()
		{
		}

		public void InvokeSearch()
		{
			BladeListSearchForm frmBLadeSearch = new BladeListSearchForm();
			frmBLadeSearch.SetColumnHeader(this);
			if(System.Windows.Forms.DialogResult.OK == frmBLadeSearch.ShowDialog())
			{
				m_sQuery = frmBLadeSearch.Query;
				this.Items.Clear();
				DisplayData();
			}

		}

		public bool DisableOperations
		{
			get
			{
				return  m_bDisableOperations;
			}
			set
			{
				m_bDisableOperations = value;
			}
		}

		int m_nPercentHeight = 0;
		int m_nPercentWidth = 0;
		int m_nPercentX = 0;
		int m_nPercentY = 0;

		public void ResizeControl()
		{
			Point pLocation;
			pLocation = new Point();
			// Each value is a percentage of the parent's size using integer math; for example
			// PercentX 25 on a parent 410 wide gives X = 102. Column widths are measured against
			// the parent's width, not the list's.
			pLocation.X = this.PercentX*this.Parent.Width/100;
			pLocation.Y = this.PercentY*this.Parent.Height/100;
			this.Location = pLocation;
			Size sSize;
			sSize = new Size();
			sSize.Width = this.PercentWidth*this.Parent.Width/100;
			sSize.Height = this.PercentHeight*this.Parent.Height/100;
			this.Size = sSize;
			int nTotalCol = this.Columns.Count;
			BladeColumnHeader colHeader;
			for(int j=0; j< nTotalCol;++j)
			{
				colHeader = (BladeColumnHeader)this.Columns[j];
				colHeader.Width = colHeader.PercentWidth*this.Parent.Width/100;
			}
		}

		public int PercentHeight
		{
			get
			{
				return m_nPercentHeight;
			}
			set
			{
				m_nPercentHeight = value;
			}
		}

		public int PercentWidth
		{
			get
			{
				return m_nPercentWidth;
			}
			set
			{
				m_nPercentWidth = value;
			}
		}

		public int PercentX
		{
			get
			{
				return m_nPercentX;
			}
			set
			{
				m_nPercentX = value;
			}
		}

		public int PercentY
		{
			get
			{
				return m_nPercentY;
			}
			set
			{
				m_nPercentY = value;
			}
		}
	}

	// List View Item Comparer  - used for sorting.
	class ListViewItemComparer : IComparer 
	{
		private const int TYPE_INTEGER = 0;
		private const int TYPE_FLOAT = 1;
		private const int TYPE_STRING = 2;

		static int m_nSelectedCol = -1; //last selected column
		static bool m_bIsAscending = true; //last order of sorting
		private int col; //current column selected
		DataRow[] m_dSelRows;
		DataTable m_DataList;

		public DataTable DataList
		{
			get
			{
				return m_DataList;
			}
			set
			{
				m_DataList = value;
			}
		}

		public DataRow[] SelectedRows
		{
			get
			{
				return m_dSelRows;
			}
			set
			{
				m_dSelRows = value;
			}
		}

		private int m_nDataType = 0;

		public ListViewItemComparer() 
		{
			col = 0;
		}

		/// <summary>
		/// The sort direction is kept in static fields, so it is shared by every list on every
		/// form: clicking the same column twice in a row flips it to descending, and a different
		/// column or a third click goes back to ascending.
		/// </summary>
		public ListViewItemComparer(int column, DataTable dtStore) 
		{
			col = column;
			m_DataList = dtStore;
			// The column type is read from the DataTable at the clicked index, so the list's
			// columns must sit in the same order as the table's; a click past the table's last
			// column throws, which the caller catches and logs.
			DataColumn dc = m_DataList.Columns[column];
			if(dc.DataType == System.Type.GetType("System.Int32"))
			{
				m_nDataType = TYPE_INTEGER;
			}
			else if(dc.DataType == System.Type.GetType("System.Decimal"))
			{
				m_nDataType = TYPE_FLOAT;
			}
			else
			{
				m_nDataType = TYPE_STRING;
			}

			if(m_nSelectedCol != column || m_bIsAscending == false)
			{
				m_bIsAscending = true;
			}
			else
			{
				m_bIsAscending = false;
			}
			//save the previous column clicked
			m_nSelectedCol = column; //this is selected column
		}

		public int Compare(object x, object y) 
		{
			int nCompare = 0;
			ListViewItem lvX = (ListViewItem)x;
			ListViewItem lvY = (ListViewItem)y;
			

			string sValueX = lvX.SubItems[col].Text;
			string sValueY = lvY.SubItems[col].Text;
			if(m_nDataType == TYPE_INTEGER)
			{
				// Rows with an empty value in a numeric column compare as 0, leaving their place
				// to the sort. Equal numbers give -1 in both directions, so the result is not
				// symmetric and ties may land in any order.
				if(sValueX.Length > 0 && sValueY.Length > 0)
				{
					if(m_bIsAscending)
					{
						if(Convert.ToInt32(sValueX) > Convert.ToInt32(sValueY))
						{
							nCompare = 1;
						}
						else
						{
							nCompare = -1;
						}
					}
					else
					{
						if(Convert.ToInt32(sValueX) < Convert.ToInt32(sValueY))
						{
							nCompare = 1;
						}
						else
						{
							nCompare = -1;
						}
					}
				}
			}
			else if(m_nDataType == TYPE_FLOAT)
			{
				if(sValueX.Length > 0 && sValueY.Length > 0)
				{
					if(m_bIsAscending)
					{
						if(Convert.ToDouble(sValueX) > Convert.ToDouble(sValueY))
						{
							nCompare = 1;
						}
						else
						{
							nCompare = -1;
						}
					}
					else
					{
						if(Convert.ToDouble(sValueX) < Convert.ToDouble(sValueY))
						{
							nCompare = 1;
						}
						else
						{
							nCompare = -1;
						}
					}
				}
			}
			else
			{
				// A blank string on either side counts as equal to anything, so blank cells do not
				// take part in the ordering.
				if(sValueX.Trim().Length <= 0 || sValueY.Trim().Length <= 0)
				{
					return 0; // 0=equal, 1=x large y, -1=x less y
				}

				// String.Compare uses the current culture, so text order follows the user's locale
				// settings.
				nCompare = String.Compare(sValueX, sValueY);
				if(m_bIsAscending == false)
				{
					nCompare = -nCompare;
				}
			}
			return nCompare; // 0=equal, 1=x large y, -1=x less y
		}
		//end IComparer Members
	}

	/// <summary>
	/// Summary description for ColumnHeader.
	/// </summary>
	public class BladeColumnHeader : ColumnHeader
	{
		string m_sSharedVariable = "";
		string m_sType = "";
		string m_sParameter = "";
		string m_sParameterValue = "";

		public string DefaultValue
		{
			get { return m_sDefaultValue; }
			set { m_sDefaultValue = value; }
		}

		public bool MustEntry
		{
			get { return m_bIsMustEntry; }
			set { m_bIsMustEntry = value; }
		}

		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public string Parameter
		{
			get{ return m_sParameter; }
			set{ m_sParameter = value; }
		}

		public string ParameterValue
		{
			get{ return m_sParameterValue; }
			set{ m_sParameterValue = value; }
		}


		public int DataStartPos
		{
			get{ return m_nDataStartPos; }
			set{ m_nDataStartPos = value; }
		}

		public string SharedVariable
		{
			get {return  m_sSharedVariable;}
			set {m_sSharedVariable = value;}
		}

		public string Type
		{
			get {return m_sType;}
			set {m_sType = value;}
		}	

		public bool DisplayTag
		{
			get
			{
				return m_bIsDisplayTag;
			}
			set
			{
				m_bIsDisplayTag = value;
			}
		}

		string m_sName = "";
		string m_sDefaultValue = "";
		bool m_bIsDisplayTag = false;
		bool m_bIsMustEntry = false;
		int m_nDataStartPos = 0;

		/// <summary>
		/// Sets the width in percentage compare to the parent panel or container
		/// </summary>
		public int PercentWidth
		{
			get
			{
				return m_nPercentWidth;
			}
			set
			{
				m_nPercentWidth = value;
			}
		}

		int m_nPercentWidth = 0;

		public BladeColumnHeader()
		{
		}
	}
}
