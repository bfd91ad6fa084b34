/*
 * Shows a vertical stack of parent nodes, each a header with an optional child list below it,
 * inside a user control. The Add*Node methods place each new header under the existing ones by
 * walking the list. ResizeNodes works out every position again after a size change, an expansion,
 * or a child being added or deleted. Calls that name a parent by NodeID go to the matching node,
 * and item selection, label edits, deletions and name checks go to delegate fields that the host
 * assigns.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Manages & displays a series of related Treeview's.
	/// </summary>
	public class BladeToolbox : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// LeftOffset and TopOffset place the first header at (5, 10); TopOffset is also taken off
		/// the width, so NodeWidth is client width minus 12.
		/// </summary>
		private const int LeftOffset = 5, TopOffset = 10;
		/// <summary>
		/// Each header row takes this height plus a 10-pixel gap, so 35 pixels per parent node.
		/// </summary>
		public const int ParentNodeHeight = 25;
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Holds the TreeNode objects in display order; OnNodeExpanded and ExpandNode take a
		/// position in this list, which is not the same as a NodeID.
		/// </summary>
		ArrayList NodesArray;
		private Color m_clrNodeBackColor = Color.Green;
		private Color m_clrNodeForeColor = Color.Black;
		private int NodeWidth;
		public delegate void DgTreeItemSelected(object RecType, int ChildIndex, bool dragDrop, Point pt);
		public delegate void DgUpdateItemLabel(int ChildIndex, string ItemText);
		public delegate void DgDeleteItem(int ChildIndex);
		public delegate bool DgCheckNameExist(string ItemName);

		/// <summary>
		/// Callbacks assigned by the host; when one is null, the matching On* method does nothing.
		/// </summary>
		public DgTreeItemSelected		GetTreeItemSelected = null;
		public DgUpdateItemLabel		UpdateItemLabel		= null;
		public DgDeleteItem				DeleteItem			= null;
		public DgCheckNameExist			CheckNameExist		= null;

		public BladeToolbox()
		{
			InitializeComponent();

			// With the designer default of 200x100, NodeWidth becomes 200 - 10 - 2 = 188.
			NodeWidth = ClientSize.Width - TopOffset - 2;
			
			// create node list
			NodesArray = new ArrayList();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
			NodeWidth = ClientSize.Width - TopOffset - 2;
			// Every header gets the new width and a new vertical position.
			ResizeNodes();
		}

		protected override void InitLayout()
		{
			base.InitLayout();
			NodeWidth = ClientSize.Width - TopOffset - 2;
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			// Item backgrounds use the Window colour when enabled and the greyer Control colour
			// when disabled.
			foreach (TreeNode node in NodesArray) {
				if (Enabled) {
					node.SetItemBackColor(System.Drawing.SystemColors.Window);
				}
				else {
					node.SetItemBackColor(System.Drawing.SystemColors.Control);
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.BackColor = System.Drawing.Color.White;
			this.Name = "Tree";
			this.Size = new System.Drawing.Size(200, 100);
		}
		#endregion


		/// <summary>
		/// Adds a standard parent node after the existing nodes.
		/// </summary>
		public void AddParentNode(int NodeID, string NodeName)
		{
			//Textual node data is placed after each previous node
			Rectangle tmpNodeRect = new Rectangle(new Point(LeftOffset, TopOffset), ClientSize);
			// Finds the Y of the next header: each node adds 35, and an expanded node also adds
			// its ChildListHeight + 20; two collapsed nodes give Y = 10 + 70 = 80.
			int i = NodesArray.Count;
			for (i = 0; i < NodesArray.Count; i++) 
			{
				TreeNode Node = (TreeNode)NodesArray[i]; 
				if (Node.NodeExpanded) tmpNodeRect.Y += Node.ChildListHeight + 20;
				tmpNodeRect.Y += ParentNodeHeight + 10;
			}

			//Lets make the temp node box
			tmpNodeRect.Width = NodeWidth;
			tmpNodeRect.Height = ParentNodeHeight;

			// The node gets the computed rectangle and this toolbox, and is appended so it shows
			// last.
			TreeNode newNode = new TreeNode(this, NodeName, tmpNodeRect, NodeID);
			NodesArray.Add(newNode);
		}

		public void Clear()
		{
			NodesArray.Clear();

			// Removing the child controls as well takes the header and list controls of the
			// removed nodes off the surface.
			Controls.Clear();
		}

		public void AddExistingNode(TreeNode NewNode)
		{
			Rectangle tmpNodeRect = new Rectangle(new Point(LeftOffset, TopOffset), ClientSize);
			int i = NodesArray.Count;
			for (i = 0; i < NodesArray.Count; i++) 
			{
				TreeNode Node = (TreeNode)NodesArray[i]; 
				if (Node.NodeExpanded) tmpNodeRect.Y += Node.ChildListHeight + 20;
				tmpNodeRect.Y += ParentNodeHeight + 10;
			}
			// The NodeID passed in is replaced with the node's list position, which is the count
			// before the add.
			NewNode.NodeID = i;

			tmpNodeRect.Width = NodeWidth;
			tmpNodeRect.Height = ParentNodeHeight;

			NodesArray.Add(NewNode);

			NewNode.ControlNode.Location = new Point(tmpNodeRect.Left, tmpNodeRect.Top);
			NewNode.ControlNode.Size = new Size(tmpNodeRect.Width, tmpNodeRect.Height);

			int w = NewNode.ExpandKey.Width;
			// Right-aligns the expand key and centres it vertically; with width 188, height 25 and
			// a 15-pixel key it sits at x = 173, y = top + 5.
			NewNode.ExpandKey.Location = new Point(tmpNodeRect.Width - w, tmpNodeRect.Top + (tmpNodeRect.Height - w) / 2);

			// Giving the controls this parent puts them on this toolbox's surface.
			NewNode.ControlNode.Parent = this;

			NewNode.ExpandKey.Parent = this;

			if (NewNode.ChildListView != null) {
				NewNode.ChildListView.Parent = this;
			}
			ResizeNodes();
		}

		public TreeNode AddCustomNode(int NodeID, string NodeName)
		{
			//Textual node data is placed after each previous node
			Rectangle tmpNodeRect = new Rectangle(new Point(LeftOffset, TopOffset), ClientSize);
			int i = NodesArray.Count;
			for (i = 0; i < NodesArray.Count; i++) 
			{
				TreeNode Node = (TreeNode)NodesArray[i]; 
				if (Node.NodeExpanded) tmpNodeRect.Y += Node.ChildListHeight + 20;
				tmpNodeRect.Y += ParentNodeHeight + 10;
			}

			//Lets make the temp node box
			tmpNodeRect.Width = NodeWidth;
			tmpNodeRect.Height = ParentNodeHeight;

			//Creates the node
			TreeNode newNode = new CustomNode(this, NodeName, tmpNodeRect, NodeID);
			NodesArray.Add(newNode);
			return newNode;
		}

		public SearchNode AddParentSearchNode(int NodeID, string NodeName, string searchLabelText)
		{
			//Textual node data is placed after each previous node
			Rectangle tmpNodeRect = new Rectangle(new Point(LeftOffset, TopOffset), ClientSize);
			int i = NodesArray.Count;
			for (i = 0; i < NodesArray.Count; i++) 
			{
				TreeNode Node = (TreeNode)NodesArray[i]; 
				if (Node.NodeExpanded) tmpNodeRect.Y += Node.ChildListHeight + 20;
				tmpNodeRect.Y += ParentNodeHeight + 10;
			}

			//Lets make the temp node box
			tmpNodeRect.Width = NodeWidth;
			tmpNodeRect.Height = ParentNodeHeight;

			//Creates the node
			TreeNode newNode = new SearchNode(this, NodeName, tmpNodeRect, NodeID, searchLabelText);
			NodesArray.Add(newNode);
			return (SearchNode)newNode;
		}

		/// <summary>
		/// Collapses every node except the one at NodeIndex, so at most that one stays expanded,
		/// and then lays everything out again.
		/// </summary>
		public void OnNodeExpanded(int NodeIndex)
		{
			for (int i = 0; i < NodesArray.Count; i++) 
			{
				TreeNode tmpNode = (TreeNode)NodesArray[i];
				if (tmpNode.NodeExpanded && i != NodeIndex) tmpNode.NodeExpanded = false;
			}

			// GetType().Equals matches SearchNode exactly, so a subclass would not get the search
			// box focus.
			if (NodesArray[NodeIndex] != null && NodesArray[NodeIndex].GetType().Equals(typeof(SearchNode))) {
				((SearchNode)NodesArray[NodeIndex]).SearchBox.Focus();
			}

			ResizeNodes();

		}

		/// <summary>
		/// The request goes to the first node whose NodeID matches; if none matches, nothing
		/// happens.
		/// </summary>
		public void AddChildNode(int ParentNodeID, string NodeName, string IconFileName, object Type, string TipText, bool bDeletable, bool Editable)
		{			
			foreach (TreeNode node in NodesArray) {
				if (node.NodeID == ParentNodeID) {
					node.AddChildNode(NodeName, IconFileName, Type, TipText, bDeletable, Editable);
					ResizeNodes();
					break;
				}
			}
		}

		public void disableChildNode(int ParentNodeID, string nodeName, bool option)
		{
			foreach (TreeNode node in NodesArray) {
				if (node.NodeID == ParentNodeID) {
					node.DisableChildNode(nodeName, option);
					break;
				}
			}
		}

		public void disableParentNode(int ParentNodeID, bool option)
		{
			foreach (TreeNode node in NodesArray) {
				if (node.NodeID == ParentNodeID) {
					node.DisableAllChildNodes(option);
					break;
				}
			}
		}

		/// <summary>
		/// Walks the nodes top-down from (5, 10) and gives an expanded node room for its child
		/// list. That room is nChilds+1 times 300 for a search node, 0 for a node with no children,
		/// or nChilds+1 times 30 otherwise. It is cut back when it would push past the client
		/// height.
		/// </summary>
		private void ResizeNodes()
		{
			// InitializeComponent sets Size before the constructor creates the list, so
			// OnSizeChanged can arrive here while it is still null.
			if (NodesArray == null) return;

			int nodeCnt = NodesArray.Count;
			int clientHeight = ClientSize.Height;
			
			clientHeight = clientHeight - TopOffset;
			Point pt = new Point(LeftOffset, TopOffset);
			Size	s	= new Size(NodeWidth, ParentNodeHeight);
			Rectangle tmpNodeRect = new Rectangle(pt, s);

			int offset, visibleHeight;
			for (int i = 0; i < nodeCnt; i++) {
				TreeNode tmpNode = (TreeNode)NodesArray[i];
				tmpNode.MoveNode(tmpNodeRect);

				// force the node's button into the foreground.
				if (tmpNode.GetType().Equals(typeof(SearchNode))) {
					tmpNode.ExpandKey.Visible = true;
					tmpNode.ExpandKey.BringToFront();
					offset = (tmpNode.nChilds + 1) * 300;
				}
				else if (tmpNode.nChilds == 0) {
					offset = 0;
					tmpNode.ExpandKey.Visible = false;
				}
				else {
					tmpNode.ExpandKey.Visible = true;
					tmpNode.ExpandKey.BringToFront();
					offset = (tmpNode.nChilds + 1) * 30;
				}
				// visibleHeight is the room all headers need. For a 300-high client with 3 nodes
				// (105), a node with 4 children keeps 150; with 8 children, 270 + 105 ≥ 300, so it
				// drops to 290 - 105 = 185.
				visibleHeight = NodesArray.Count * (ParentNodeHeight + 10);
				if (visibleHeight + offset >= ClientSize.Height) {
					offset = clientHeight - visibleHeight;
				}
				// Only an expanded node pushes later headers down and records the space it
				// reserved in ChildListHeight.
				if (tmpNode.NodeExpanded) {
					tmpNodeRect.Y  += offset;
					tmpNode.ChildListHeight = offset;
				}
				tmpNodeRect.Y += ParentNodeHeight + 10;
			}
		}

		public void SetListStyle(int ParentNodeID, View Style)
		{
			foreach (TreeNode node in NodesArray) {
				if (node.NodeID == ParentNodeID) {
					node.SetListStyle(Style);
					break;
				}
			}
		}

		/// <summary>
		/// Returns false when no name-check callback is assigned.
		/// </summary>
		public bool Check_Item_Name_Exist(string ItemName)
		{
			if (CheckNameExist != null)
				return CheckNameExist(ItemName);
			else // hardly matters what we return up here.
				return false;
		}

		public void DeleteItemLabel(int ParentID, int ChildIndex)
		{
			foreach (TreeNode node in NodesArray) {
				if (node.NodeID == ParentID) {
					node.DeleteItemLabel(ChildIndex);
					// Layout is run again because the child count feeds the space reserved for the
					// list.
					ResizeNodes();
					break;
				}
			}
		}

		#region Properties
		/// <summary>
		/// Setting the colour also pushes it to every node already in the list.
		/// </summary>
		public Color NodeBackColor
		{
			get {return m_clrNodeBackColor;}
			set 
			{
				m_clrNodeBackColor = value;
				foreach (TreeNode node in NodesArray) {
					node.NodeBackColor = m_clrNodeBackColor;
				}
			}
		}

		public Color NodeForeColor
		{
			get { return m_clrNodeForeColor;}
			set
			{
				m_clrNodeForeColor = value;
				foreach (TreeNode node in NodesArray) {
					node.NodeForeColor = m_clrNodeForeColor;
				}
			}
		}
		#endregion

		public void SetChildNodeInfo(int ParentNodeID, int Index, string NodeName, string szTooltip, bool bEditable, bool bDeletable)
		{
			foreach (TreeNode Node in NodesArray) {
				if (Node.NodeID == ParentNodeID) {
					Node.SetChildNodeInfo(Index, NodeName, szTooltip, bEditable, bDeletable);
					break;
				}
			}
		}

		public void SetChildNodeTag(int ParentNodeID, int Index, object Tag)
		{
			foreach (TreeNode Node in NodesArray) {
				if (Node.NodeID == ParentNodeID) {
					Node.SetChildNodeTag(Index, Tag);
					break;
				}
			}
		}

		/// <summary>
		/// on Item Select, invoke the tree item selected callback.
		/// </summary>
		public void OnItemSelected(object RecordType, int ChildIndex)
		{
			// The drag-drop flag is always false and the point empty, because this path comes from
			// a plain selection.
			if (GetTreeItemSelected != null)
				GetTreeItemSelected(RecordType, ChildIndex, false, Point.Empty);
		}

		public void OnItemLabelEdited(int ChildIndex, string ItemText)
		{
			if (UpdateItemLabel != null)
				UpdateItemLabel(ChildIndex, ItemText);
		}

		public void OnItemDelete(int ChildIndex)
		{
			if (DeleteItem != null)
				DeleteItem(ChildIndex);
		}

		/// <summary>
		/// Acts like a click on the node's expand key: it sets the key's flag and calls its expand
		/// handler directly; an index outside the list throws from ArrayList.
		/// </summary>
		public void ExpandNode(int index)
		{
			if (NodesArray[index] != null) {
				((TreeNode)NodesArray[index]).ExpandKey.bExpanded = true;
				((TreeNode)NodesArray[index]).Expand_Parent(this, new EventArgs());
			}
		}

		#region more-properties
		/// <summary>
		/// Returns the live list itself, so changes a caller makes affect this control's layout.
		/// </summary>
		public ArrayList NodesList {
			get {
				return NodesArray;
			}
		}
		#endregion properties


		public void SetChildNodeText(int ParentNodeID, int NodeID, string NodeName, string szTooltip)
		{
			foreach (TreeNode Node in NodesArray) {
				if (Node.NodeID == ParentNodeID) {
					// The second argument is passed on as the child's identifier within that
					// parent.
					Node.SetChildNodeText(NodeID, NodeName, szTooltip);
					break;
				}
			}
		}

		/// <summary>
		/// There is no break here, so every node with the given ID is renamed.
		/// </summary>
		public void SetParentNodeText(int ParentNodeID, string NodeName)
		{
			foreach (TreeNode Node in NodesArray) {
				if (Node.NodeID == ParentNodeID) {
					Node.NodeName = NodeName;
				}
			}
		}
	}
}
