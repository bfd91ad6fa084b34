/*
 * Shows a set of trees in tabs, loaded from an encrypted XML file. Each row of the "Group" table
 * gets one tab, and each tab holds a BladeTreeView built from the same DataSet. CreateTree
 * destroys the existing trees and tabs, then CreateTabPagesAndLoadTree decrypts the file, adds a
 * "Created" column to the "Node" table, creates every tab page and only then fills each tree. Tree
 * callbacks for before-select, after-select, node name and refresh type are passed on to this
 * control's public events, with fixed defaults when nobody subscribes. Most methods catch
 * exceptions and return false, showing the message in a message box or writing it to the console.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using FenlaVo;

namespace Blade
{  
	public class FenneTecView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// These column names are used to read each group's ID and to build the filter in
		/// GetSetupTreeFieldInfo.
		/// </summary>
		private const string constColNameForm = "FormName";
		private const string constColNameShow = "Show";
		private const string constColNameUniqueId = "ID";

		private FenlaVo.JalnotecTabCtrl jalnotecTabCtrl1;
		private System.ComponentModel.Container components = null;

		public FenneTecView(){InitializeComponent();}
		protected override void Dispose( bool disposing )
		{if( disposing ){if( components != null ){components.Dispose();}} base.Dispose( disposing );}
		private void InitializeComponent()
		{
			this.jalnotecTabCtrl1 = new FenlaVo.JalnotecTabCtrl();
			this.SuspendLayout();
			this.jalnotecTabCtrl1.BackColor = System.Drawing.Color.White;
			this.jalnotecTabCtrl1.BoldSelectedPage = true;
			this.jalnotecTabCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.jalnotecTabCtrl1.DockPadding.All = 1;
			this.jalnotecTabCtrl1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.jalnotecTabCtrl1.HideTabsMode = FenlaVo.JalnotecTabCtrl.HideTabsModes.ShowAlways;
			this.jalnotecTabCtrl1.Location = new System.Drawing.Point(0, 0);
			this.jalnotecTabCtrl1.Name = "jalnotecTabCtrl1";
			this.jalnotecTabCtrl1.TabIndex = 0;
			this.jalnotecTabCtrl1.Tabposition = FenlaVo.JalnotecTabCtrl.TABPOSITION.Top;
			this.jalnotecTabCtrl1.SelectionChanging += new FenlaVo.JalnotecTabCtrl.SelEventHandler(this.jalnotecTabCtrl1_SelectionChanging);
			this.jalnotecTabCtrl1.SelectionChanged += new System.EventHandler(this.jalnotecTabCtrl1_SelectionChanged);
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(jalnotecTabCtrl1);
			this.Name = "FenneTecView";
			this.ResumeLayout(false);
		}
		public bool CreateTabPagesAndLoadTree(string xmlFileName)
		{
			// An empty name returns false before any file is read.
			if (xmlFileName.Length <= 0)
				return false;

			try
			{
				DataSet dsDataSet = new DataSet("BladeTree_Groups");
				// stream decrypts the file and then reads it to give us a DataSet object
				TreeUtils.DecryptFile(dsDataSet, xmlFileName);

				// If the file has no "Node" table, tableNode is null and adding the column throws;
				// the catch below shows the message and returns false.
				DataTable tableNode = dsDataSet.Tables["Node"];
				System.Type dataType = System.Type.GetType("System.Boolean");
				// The "Created" column is added before any tree receives the DataSet in
				// CreateNodes. Each call builds a new DataSet, so the column name never exists
				// twice.
				DataColumn column = new DataColumn("Created",dataType);
				tableNode.Columns.Add(column);

				// All pages must exist before trees are loaded, because LoadTreeInTabPages walks
				// the tab collection rather than the group rows.
				if (!CreateTabPages(dsDataSet))
					return false;

				if (!LoadTreeInTabPages(dsDataSet))
					return false;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Tree creation error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}
		private bool CreateTabPages(DataSet dsDataSet)
		{
			try
			{
				DataTable tableGroup = dsDataSet.Tables["Group"];
				// Tab indexes are numbered from 1 in group-row order, so three groups give pages
				// 1, 2 and 3.
				int index = 1;

				foreach (DataRow row in tableGroup.Rows)
				{
					// The result of CreateTabPage is ignored, so a group with an empty ID gets no
					// tab and the loop goes on with the next row.
					CreateTabPage(row[constColNameUniqueId].ToString(),index ++);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "TabPage creation error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}
		private bool CreateTabPage(string treeGroupId, int index)
		{
			if (treeGroupId.Length <= 0)
				return false;

			try
			{
				string messageId = "";
				// The tab title is looked up by the group ID converted to int. A non-numeric ID
				// throws here and is reported by the catch below. With no subscriber the title
				// stays empty.
				if (GetBladeTreeNodeName != null)
					messageId = GetBladeTreeNodeName(Convert.ToInt32(treeGroupId));

				Control tabPageTree = null;
				// create the tree
				BladeTreeView tree = new BladeTreeView(treeGroupId);
				tabPageTree = tree;

				// create the tab page with messageId and control
				FenlaVo.TabPage newTabPage = new FenlaVo.TabPage(messageId, tabPageTree, index);

				tabPageTree.ForeColor = Color.Black;
				tabPageTree.BackColor = Color.White;

				// add the tab page and the tree
				jalnotecTabCtrl1.TabPages.Add(newTabPage);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "TabPage creation error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}
		private bool LoadTreeInTabPages(DataSet dsDataSet)
		{
			try
			{
				foreach (FenlaVo.TabPage tab in jalnotecTabCtrl1.TabPages)
				{
					// Each page's control is cast to BladeTreeView. Loading stops at the first
					// tree that fails, and no message is shown for it.
					if (!CreateAndLoadTree((BladeTreeView)tab.Control, dsDataSet))
						return false;
				}
			}
			catch(Exception)
			{
				return false;
			}

			return true;
		}
		public bool CreateAndLoadTree(BladeTreeView tvTabTree, DataSet dsDataSet)
		{
			try
			{
				tvTabTree.BackColor = this.BackColor;
				tvTabTree.ForeColor = this.ForeColor;
				tvTabTree.Font = new System.Drawing.Font("Verdana", 9, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

				tvTabTree.Location = new System.Drawing.Point(2, 2);
				// The tree is sized from this control's current size, so a 300x400 control gives a
				// 270x395 tree.
				tvTabTree.Size = new System.Drawing.Size(this.Size.Width - 30, this.Size.Height - 5);

				// These subscriptions pass the tree's events through the private forwarders below
				// to this control's public events.
				tvTabTree.BeforeNodeSelect += new BladeTreeView.TreeNodeBeforeClickHandler(bladetree_BeforeNodeSelect);
				tvTabTree.AfterNodeSelect += new BladeTreeView.TreeNodeAfterClickHandler(bladetree_AfterNodeSelect);
				tvTabTree.GetNodeName += new BladeTreeView.GetNodeNameHandler(tvTabTree_GetNodeName);
				tvTabTree.GetNodeRefresh += new BladeTreeView.NodeRefreshHandler(tvTabTree_GetNodeRefresh);

				if (!tvTabTree.CreateNodes(dsDataSet))
					return false;
			}
			catch(Exception)
			{
				return false;
			}	
			
			return true;
		}
		private bool bladetree_BeforeNodeSelect()
		{
			//when BladeTree is init don't have handler for BeforeNodeSelect
			if (BladeTreeBeforeNodeSelect != null)
				return BladeTreeBeforeNodeSelect(true);	// fired from tree

			// With no subscriber, true is returned.
			return true;
		}
		private void bladetree_AfterNodeSelect(TreeEventArgs treeEventArgs)
		{
			if (BladeTreeAfterNodeSelect != null)
				BladeTreeAfterNodeSelect(treeEventArgs);
		}
		private string tvTabTree_GetNodeName(int messageId)
		{
			if (GetBladeTreeNodeName != null)
				return GetBladeTreeNodeName(messageId);

			return "";
		}
		private RefreshType tvTabTree_GetNodeRefresh(TreeEventArgs treeEventArgs)
		{
			if (GetBladeTreeNodeRefresh != null)
				return GetBladeTreeNodeRefresh(treeEventArgs);

			// With no subscriber, no refresh is requested.
			return RefreshType.RefreshNone;
		}
		public bool CreateTree(string xmlFileName)
		{
			if (xmlFileName.Length <= 0)
				return false;

			try
			{
				// destroy trees
				this.DestroyTree();

				// -----------destroy tab pages---------
				for (int i = 0; i < jalnotecTabCtrl1.TabPages.Count; i++)
				{
					jalnotecTabCtrl1.TabPages.Remove(jalnotecTabCtrl1.TabPages[i]);
				}

				// Any pages still in the collection after the removal loop are cleared here, so
				// the new tabs start from an empty collection.
				if (jalnotecTabCtrl1.TabPages.Count > 0)
				{
					jalnotecTabCtrl1.TabPages.Clear();
				}

				// The tab control is repainted empty before the new pages are built.
				jalnotecTabCtrl1.Update();
				// -----------destroy tab pages---------

				// create tab pages and load the trees
				if (!CreateTabPagesAndLoadTree(xmlFileName))
					return false;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Tree creation error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			return true;
		}
		public bool DestroyTree()
		{
			BladeTreeView tvCurrentTree = null;

			try
			{
				// Each tab's tree is destroyed in turn. An exception from any tree returns false
				// and leaves the remaining trees untouched.
				foreach (FenlaVo.TabPage tab in jalnotecTabCtrl1.TabPages)
				{
					tvCurrentTree = (BladeTreeView)tab.Control;
					tvCurrentTree.DestroyTree();
				}
			}
			catch(Exception)
			{
				return false;
			}

			return true;
		}
		public void CollapseAllNodes()
		{
			try
			{
				// Only the selected tab's tree is collapsed. An out-of-range SelectedIndex throws,
				// and the message is only written to the console.
				BladeTreeView tvTabTree = (BladeTreeView)jalnotecTabCtrl1.TabPages[jalnotecTabCtrl1.SelectedIndex].Control;
				if (tvTabTree != null)
					tvTabTree.CollapseAll();
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		public void SetFocus()
		{
			try
			{
				BladeTreeView tvTabTree = (BladeTreeView)jalnotecTabCtrl1.TabPages[jalnotecTabCtrl1.SelectedIndex].Control;
				if (tvTabTree != null)
					tvTabTree.SetFocus();
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		public bool RefreshTree()
		{
			BladeTreeView tvCurrentTree = null;

			try
			{
				foreach (FenlaVo.TabPage tab in jalnotecTabCtrl1.TabPages)
				{
					tvCurrentTree = (BladeTreeView)tab.Control;
					// Stops at the first tree that returns false. An exception is logged to the
					// console, and the method still returns true.
					if (!tvCurrentTree.RefreshTree())
						return false;
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}

			return true;
		}
		public bool RefreshTree(string treeUniqueId)
		{
			BladeTreeView tvCurrentTree = null;

			try
			{
				foreach (FenlaVo.TabPage tab in jalnotecTabCtrl1.TabPages)
				{
					tvCurrentTree = (BladeTreeView)tab.Control;
					// The same ID is passed to every tree, not only to the tree on one tab.
					if (!tvCurrentTree.RefreshTree(treeUniqueId))
						return false;
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}

			return true;
		}
		public DataRow[] GetSetupTreeFieldInfo(int nTabPage)
		{
			BladeTreeView tvTabTree = (BladeTreeView)jalnotecTabCtrl1.TabPages[nTabPage].Control;
			DataTable NodeInfoTable = tvTabTree.GetNodeInfoTable();

			// The filter reads Show='true' AND FormName <> '', and the matching rows come back
			// sorted by ID. There is no range check here, so a bad nTabPage throws to the caller.
			string filter = constColNameShow + "='true' AND " + constColNameForm + " <> ''";
			DataRow[] arrDataRow = NodeInfoTable.Select(filter,constColNameUniqueId);

			return arrDataRow;
		}
		public int GetTabPageCount()
		{
			return jalnotecTabCtrl1.TabPages.Count;
		}
		public string GetTabPageName(int nTabPage)
		{
			// An index out of range gives an empty title instead of throwing.
			if (nTabPage >= 0 && nTabPage < jalnotecTabCtrl1.TabPages.Count)
				return jalnotecTabCtrl1.TabPages[nTabPage].Title;

			return "";
		}
		private void jalnotecTabCtrl1_SelectionChanged(object sender, System.EventArgs e)
		{
			try
			{
				// The range check guards the cast and lookup. The newly shown tree is then asked
				// to select its current node again.
				if (jalnotecTabCtrl1.SelectedIndex >= 0 && jalnotecTabCtrl1.SelectedIndex < jalnotecTabCtrl1.TabPages.Count)
				{
					BladeTreeView tvSelectedTab = (BladeTreeView)jalnotecTabCtrl1.TabPages[jalnotecTabCtrl1.SelectedIndex].Control;
					tvSelectedTab.SelectCurrentNode();
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		private void jalnotecTabCtrl1_SelectionChanging(object sender, System.EventArgs e)
		{
			Console.WriteLine("jalnotecTabCtrl1_SelectionChanging");
		}
		/// <summary>
		/// This overload is the one wired to the tab control. false tells the subscriber that a tab
		/// change raised it, and the subscriber's answer goes back to the tab control.
		/// </summary>
		private bool jalnotecTabCtrl1_SelectionChanging(FenlaVo.JalnotecTabCtrl sender, System.EventArgs eArgs)
		{
			//when TabCtrl is init don't have handler for BeforeNodeSelect
			if (BladeTreeBeforeNodeSelect != null)
				return BladeTreeBeforeNodeSelect(false);	// fired from tab

			return true;
		}
		#region public enums, handlers, and events
		/// <summary>
		/// Supplies the display text for tab titles and tree nodes, keyed by integer ID.
		/// </summary>
		public delegate string GetNodeNameHandler(int messageId);
		public event GetNodeNameHandler GetBladeTreeNodeName;

		/// <summary>
		/// bFromTree is true when a tree click raised the event and false when a tab change did.
		/// </summary>
		public delegate bool BladeTreeBeforeClickHandler(bool bFromTree);
		public event BladeTreeBeforeClickHandler BladeTreeBeforeNodeSelect;

		public delegate void BladeTreeAfterClickHandler(TreeEventArgs treeEventArgs);
		public event BladeTreeAfterClickHandler BladeTreeAfterNodeSelect;

		/// <summary>
		/// Trees query this to learn how to refresh a node. With no subscriber, RefreshNone is
		/// used.
		/// </summary>
		public delegate RefreshType NodeRefreshHandler(TreeEventArgs treeEventArgs);
		public event NodeRefreshHandler GetBladeTreeNodeRefresh;
		#endregion
	}//public class FenneTecView : System.Windows.Forms.UserControl
}//namespace Blade
