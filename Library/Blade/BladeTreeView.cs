/*
 * Builds and maintains a WinForms tree of navigation nodes from a DataSet. In that DataSet, a
 * Group table names tree groups and related Node rows describe each node, and a private node-info
 * DataTable is kept in step with the visible tree. CreateNodes picks the group row matching the
 * constructor's name, clones the Node schema into the node-info table, recursively creates
 * TreeNodes and rows through CreateTreeNode, then hides rows whose Show value is "false". Each
 * TreeNode's Tag holds its node-info row and each row's TreeNode column holds the TreeNode, so
 * RefreshTree asks the GetNodeRefresh subscriber what to do per row and then hides, re-creates,
 * enables or disables whole subtrees. Selection and the navigation keys only land on rows whose
 * Enabled value is the string "true", and each accepted selection is reported through
 * AfterNodeSelect as a TreeEventArgs built from the row.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// The refresh and destroy members return false until CreateNodes has built the node-info
	/// table, because they read it directly.
	/// </summary>
	public class BladeTreeView : TreeView
	{
		// definition of delegates
		public delegate bool TreeNodeBeforeClickHandler ();
		/// <summary>
		/// Receives the TreeEventArgs built from the selected node's row, or null when
		/// GetTreeEventArgs fails to build it.
		/// </summary>
		public delegate void TreeNodeAfterClickHandler (TreeEventArgs treeEventArgs);
		/// <summary>
		/// Maps the numeric message id parsed from a node's Name column to the text shown for the
		/// node.
		/// </summary>
		public delegate string GetNodeNameHandler(int messageId);
		/// <summary>
		/// Decides, for each row with Refresh set to "true", whether the node is shown, hidden,
		/// enabled or disabled; NO_CHANGE leaves it as is and any value outside the listed cases
		/// makes the refresh fail.
		/// </summary>
		public delegate RefreshType NodeRefreshHandler (TreeEventArgs treeEventArgs);

		#region Constants
		/// <summary>
		/// Name of the DataSet table whose schema, without its rows, becomes the node-info table.
		/// </summary>
		private const string constDataTableName	 		= "Node";
		private const string constColNameNode	 		= "Name";
		private const string constColNamePrintNode 		= "PrintName";
		private const string constColNameIcon	 		= "Icon";
		private const string constColNameAccessLevel 	= "AccessLevel";
		private const string constColNameUniqueId 		= "ID";
		/// <summary>
		/// Comma-separated unique ids of a node's children; in source rows it drives recursive
		/// creation, and in node-info rows it starts empty and is filled as children are created.
		/// </summary>
		private const string constColNameChild   		= "ChildIDs";
		private const string constColNameEnabled 		= "Enabled";
		private const string constColNameShow	 		= "Show";
		private const string constColNameForm	 		= "FormName";
		private const string constColNameFunction 		= "FuncName";
		private const string constColNameCallOrder 		= "CallingOrder";
		private const string constColNameToolTip 		= "ToolTip";
		/// <summary>
		/// Source-row flag set once a row has been turned into a node, so a row reached twice is
		/// created once; the column is removed from the node-info table.
		/// </summary>
		private const string constColNameCreated 		= "Created";
		/// <summary>
		/// Path id built from the parent's NodeId plus a two-digit item number, e.g. top-level item
		/// 3 under "00" is "0003" and its first child "000301"; sorting and LIKE prefix queries on
		/// it give parent-before-child order and whole subtrees.
		/// </summary>
		private const string constColNameNodeId 		= "NodeId";
		private const string constColNameParentId 		= "ParentId";
		/// <summary>
		/// 1-based position of the node among its parent's children as first created; used to put a
		/// re-shown node back in its place.
		/// </summary>
		private const string constColNameItemCount 		= "ItemNoFromParent";
		/// <summary>
		/// Repeat number of the node itself, or of the repeated ancestor it was created under.
		/// </summary>
		private const string constColNameNodeRepeatation= "NodeRepeatation";
		/// <summary>
		/// Holds the TreeNode currently on screen for the row, or DBNull once the node is hidden.
		/// </summary>
		private const string constColNameTreeNode 		= "TreeNode";
		private const string constColNameRefresh	 	= "Refresh";
		/// <summary>
		/// True only for rows created from a source id carrying a {count} suffix; re-shown nodes
		/// then put their repeat number in the name.
		/// </summary>
		private const string constColNameRepeatingNode	= "RepeatingNode";
		/// <summary>
		/// Same column as the unique id; used both to find the group row by name and to look up
		/// nodes by id.
		/// </summary>
		private const string colnameGroupId 			= "ID";
		/// <summary>
		/// Parent id given to top-level nodes; a row whose ParentId equals it has no parent row to
		/// look up.
		/// </summary>
		private const string constRootItemId 			= "00";
		/// <summary>
		/// Separates the replacement text from the text to find inside the braces of a Name value.
		/// </summary>
		private const char constFormatSpecDelimiter		= ';';
		#endregion

		#region Events
		/// <summary>
		/// Private events raised by this class; the public events below only add and remove
		/// handlers on them.
		/// </summary>
		private event TreeNodeBeforeClickHandler BeforeNodeSelectHandler;
		private event TreeNodeAfterClickHandler AfterNodeSelectHandler;
		private event GetNodeNameHandler NodeNameHandler;
		private event NodeRefreshHandler GetNodeRefreshHandler;
		#endregion

		#region Private Member Variables
		/// <summary>
		/// Matched against the Group table's ID column; an empty name makes CreateNodes return
		/// false.
		/// </summary>
		private readonly string m_xmlTreeGroupName;		// Name of the tree group
		/// <summary>
		/// One row per created node, with each repeat copy counted separately, linking it to its
		/// TreeNode; null until CreateNodes reaches CreateNodeInfoTable.
		/// </summary>
		private DataTable m_nodeinfoTable;		// data table
		/// <summary>
		/// Last node that passed through AfterSelect, or the first root set by SelectCurrentNode;
		/// the navigation keys move relative to it.
		/// </summary>
		private System.Windows.Forms.TreeNode m_selectedNode ;		// gets set to current node
		#endregion

		#region Events
		public event TreeNodeBeforeClickHandler BeforeNodeSelect
		{
			add{ BeforeNodeSelectHandler += value; }
			remove{ BeforeNodeSelectHandler -= value; }
		}

		public event TreeNodeAfterClickHandler AfterNodeSelect
		{
			add{ AfterNodeSelectHandler += value; }
			remove{ AfterNodeSelectHandler -= value; }
		}

		public event GetNodeNameHandler GetNodeName
		{
			add{ NodeNameHandler += value; }
			remove{ NodeNameHandler -= value; }
		}

		public event NodeRefreshHandler GetNodeRefresh
		{
			add{ GetNodeRefreshHandler += value; }
			remove{ GetNodeRefreshHandler -= value; }
		}
		#endregion
		 
		#region 'Constructors'

		#region constructor
		/// <summary>
		/// Only stores the group name and hooks the selection and key events; no nodes exist until
		/// CreateNodes is called.
		/// </summary>
		public BladeTreeView (string xmlTreeGroupName)
		{
			m_xmlTreeGroupName = xmlTreeGroupName;
	
			BorderStyle = BorderStyle.None;

			#region waits for node to be selected
			BeforeSelect += new TreeViewCancelEventHandler (onNodeBeforeSelect);
			#endregion

			#region selects node
			AfterSelect += new TreeViewEventHandler (onNodeAfterSelect);
			#endregion

			#region gets key from keyboard
			KeyDown += new KeyEventHandler (onKeyDown);
			#endregion
		}
		#endregion

		#endregion

		#region Event Handlers

		#region NodeBeforeSelect
		/// <summary>
		/// Cancels the selection when the target row's Enabled value is not "true" or a
		/// BeforeNodeSelect subscriber returns false; the enabled test runs first, so subscribers
		/// are not asked about disabled nodes.
		/// </summary>
		private void onNodeBeforeSelect (object sender, TreeViewCancelEventArgs cancelEventArgs)
		{
			try
			{
				if ( (!IsEnabledNode (cancelEventArgs.Node )) || ((BeforeNodeSelectHandler != null) && (!BeforeNodeSelectHandler ())) )
					cancelEventArgs.Cancel = true;
			}
			catch (Exception e)
			{
				// An exception, such as a node with no row in its Tag, is only logged, and the
				// selection then goes ahead uncancelled.
				System.Console.WriteLine (e.Message);
			}
		}
		#endregion

		#region NodeAfterSelect
		private void onNodeAfterSelect (object sender, TreeViewEventArgs treeviewEventArgs)
		{			
			try
			{
				// Stored before raising the event so navigation keys and SelectCurrentNode work
				// from this node even if a subscriber throws.
				m_selectedNode = treeviewEventArgs.Node;
				// Tag holds the node-info row put there by AddNodeInDataTable, or by
				// CreateTreeNode when a node is re-shown.
				TreeEventArgs	treeEventArgs =	GetTreeEventArgs ((DataRow)m_selectedNode.Tag);
				if (AfterNodeSelectHandler != null)
					AfterNodeSelectHandler (treeEventArgs);
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
			}
		}
		#endregion

		#region KeyDown
		/// <summary>
		/// Replaces the tree's own handling of the arrow, page and Home/End keys with moves that
		/// skip disabled nodes.
		/// </summary>
		private void onKeyDown (object sender, KeyEventArgs e)
		{			
			try
			{
				bool	keyFound = true;
				
				switch (e.KeyData)
				{
					case Keys.Up		:	//Up arrow
						GoToEnabledNode (TreeNavigation.PREVIOUS_NODE);
						break;

					case Keys.Down		:	//Down arrow
						GoToEnabledNode (TreeNavigation.NEXT_NODE);
						break;

					case Keys.PageUp	:	//Page up
						GoToEnabledNode (TreeNavigation.PAGEUP_NODE);
						break;

					case Keys.PageDown	:	//Page down
						GoToEnabledNode (TreeNavigation.PAGEDOWN_NODE);
						break;

					case Keys.Home		:	//Home
						GoToEnabledNode (TreeNavigation.TOP_NODE);
						break;

					case Keys.End		:	//End
						GoToEnabledNode (TreeNavigation.LAST_NODE);
						break;

					default				:
						keyFound = false;
						break;
				}
				
				// Marking the six keys handled keeps the base TreeView from also moving the
				// selection; other keys pass through untouched.
				e.Handled = keyFound;
			}
			catch (Exception exception)
			{
				System.Console.WriteLine (exception.Message);
			}
		}
		#endregion

		#endregion

		#region	'Public Interface'

		#region CreateNodes
		//members of the current list are removed and nodes are created based upon the data provided
		public bool CreateNodes (DataSet dsDataSet)
		{						
			try
			{	
				// Returns false, leaving the tree as is, when there is no group name, no matching
				// Group row or no child Node rows; any exception also yields false.
				if (m_xmlTreeGroupName.Length <= 0)
					return false;			
				
				DataTable 	groupTable 	= dsDataSet.Tables["Group"];
				DataRow		drGroupRow	= GetTreeGroupRow (groupTable);
				
				if (drGroupRow == null)
					return false;
				
				// Top-level nodes are the rows reached through the Group table's first child
				// relation.
				DataRow[]  drTreeNodes = drGroupRow.GetChildRows (groupTable.ChildRelations[0]);
				
				if (drTreeNodes.Length <= 0)
					return false;

				//Create nodeinfo datatable if not existing
				if ( !CreateNodeInfoTable (dsDataSet) )
					return false;
				
				Console.WriteLine ("++++++++ NEW GROUP +++++++++");
				//Create tree nodes 
				byte	byItemNoFromParent = 1;

				// Each top-level row gets the next item number, advanced by its repeat count, so a
				// row with {3} starting at n takes positions n, n+1 and n+2.
				foreach (DataRow drTempNodeInfo in drTreeNodes)
				{								
					Console.WriteLine ("FORMNAME is " + drTempNodeInfo[constColNameForm].ToString());
		
					// A row already marked Created is skipped before the counter moves, so it does
					// not use up a position.
					if (drTempNodeInfo[constColNameCreated].Equals(true))		// Created before so as to avoid multiple creation of same nodes.
						continue;		
	
					// A null parent and parent id "00" insert into the root collection; true makes
					// CreateTreeNode add node-info rows and mark source rows as Created.
					CreateTreeNode (null, constRootItemId, byItemNoFromParent, 0, drTempNodeInfo, true);

					int nNodeRepeatAttribute = GetNodeRepeatCount(drTempNodeInfo[constColNameUniqueId].ToString());
					
					if (nNodeRepeatAttribute > 0)
						byItemNoFromParent	+=	(byte) nNodeRepeatAttribute;
					else
						byItemNoFromParent +=	1;
				}	
				
				// Nodes whose Show value is "false" are built first and removed here, so every
				// node still has a row and a NodeId for later refreshes.
				if (!InitializeCreatedNodes () )
					return false;
	
			}
			catch (Exception)
			{
				return false;
			}		
	
			return true;
		}	
		#endregion

		#region RefreshTree
		// Public method for refreshing tree
		public	bool RefreshTree ()
		{
			bool		bRet = true;
			
			try
			{
				// Only rows flagged for refresh go to the subscriber, in ascending NodeId order,
				// so a parent is handled before its children and a child's SHOW sees the parent's
				// new state.
				string		strWhere = string.Format ("{0}='true'", constColNameRefresh);
				string		strOrderBy = string.Format ("{0} ASC", constColNameNodeId);

				DataRow[]	drRowCount = m_nodeinfoTable.Select (strWhere, strOrderBy);

				// Stops at the first row RefreshTreeNode fails on, which happens at once when
				// nobody subscribes to GetNodeRefresh; no matching rows returns true.
				foreach (DataRow drCurRow in drRowCount)
					if (!(bRet = RefreshTreeNode(drCurRow)))
						break;
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
				bRet = false;
			}
			
			return bRet;
		}
		#endregion

		#region RefreshTree - with ID
		// Public method for refreshing given node in the tree
		public	bool RefreshTree (string sUniqueId)
		{
			bool		bRet = true;
			
			try
			{				
				// Get the current node
				string strWhereUniqueId = string.Format ("{0} = '{1}'", colnameGroupId, (sUniqueId ?? string.Empty).Replace ("'", "''"));
				// The id is matched exactly against stored unique ids, which for repeated nodes
				// include the repeat suffix, e.g. "Acct2" rather than "Acct".
				DataRow[]	drRowCount = m_nodeinfoTable.Select (strWhereUniqueId);
				
				if (drRowCount.Length == 0)
					return true; // Node doesnt exist yet - may be its child of other node, that hasnt been created because of its Hide attribute
 
				// More than one row with the id is treated as an error, and the method returns
				// false through the catch.
				if (drRowCount.Length != 1)
					throw new Exception ("Invalid Unique Id.");
				
				// Create SQL
				string	strWhere = string.Format ("{0} LIKE '{1}%' AND {2} = 'true'", constColNameNodeId, drRowCount[0][constColNameNodeId].ToString(), constColNameRefresh);
				string	strOrderBy = string.Format ("{0} ASC", constColNameNodeId);

				// The LIKE prefix on NodeId matches the node itself and all its descendants, since
				// each child's NodeId starts with its parent's; e.g. "0003" matches "0003" and
				// "000301" but not "0004".
				DataRow[] drCurRow = m_nodeinfoTable.Select (strWhere, strOrderBy);
				
				foreach (DataRow drCurrNode in drCurRow)
					if (!(bRet = RefreshTreeNode(drCurrNode)))
						break;
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
				bRet = false;
			}
			
			return bRet;
		}
		#endregion
		
		#region CollapseAllNodes
		/// <summary>
		/// Returns false only when CollapseAll throws.
		/// </summary>
		public bool CollapseAllNodes ()
		{
			try
			{
				CollapseAll ();
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
				return false;
			}
		
			return true;
		}
		#endregion

		#region 'Public method for setting focus'
		/// <summary>
		/// Focus is only requested when the control can take it, so calling this while hidden or
		/// disabled does nothing.
		/// </summary>
		public void SetFocus ()
		{
			if (CanFocus)
				Focus ();
		}
		#endregion

		#region DestroyTestTree
		/// <summary>
		/// Clears both the visible nodes and the node-info rows but keeps the table's columns;
		/// returns false if CreateNodes never built the table.
		/// </summary>
		public bool DestroyTree ()
		{
			try
			{
				Console.WriteLine ("DestroyTree 1111");
				if (Nodes != null && Nodes.Count > 0)
				{
					Console.WriteLine ("DestroyTree 1112");
					Nodes.Clear ();
					Console.WriteLine ("DestroyTree 1113");
				}
				m_nodeinfoTable.Clear ();
				Console.WriteLine ("DestroyTree 1114");
			}
			catch (Exception)
			{
				return false;
			}			
			
			return true;
		}
		#endregion
		 
		#region 'SelectCurrentNode'
		/// <summary>
		/// With no selection the first root is selected; a selection that differs from the
		/// remembered node is moved back to it; a matching one re-raises AfterNodeSelect.
		/// </summary>
		public void SelectCurrentNode ()
		{
			try
			{
				if ( Nodes.Count <= 0)
					return ; 
				
				// m_selectedNode is set to the first root even if BeforeSelect then cancels the
				// selection because that node is disabled.
				if (SelectedNode == null)
				{
					//If no node is selected, select the first node 						
					SelectedNode = m_selectedNode = Nodes[0];
					return ;
				}

				if (m_selectedNode == null)
					m_selectedNode = SelectedNode;
				
				if (SelectedNode == m_selectedNode)
				{
					// Unlike onNodeBeforeSelect, AfterNodeSelect is re-raised here only when a
					// BeforeNodeSelect subscriber exists and returns true.
					if ( (BeforeNodeSelectHandler != null) && (BeforeNodeSelectHandler()) )
					{
						TreeEventArgs	treeEventArgs =	GetTreeEventArgs((DataRow)m_selectedNode.Tag);
						if (AfterNodeSelectHandler != null)
							AfterNodeSelectHandler (treeEventArgs);
					}						
				}
				else
					SelectedNode = m_selectedNode;
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
			}
		}
		#endregion

		#endregion

		#region 'Tree Construction Functions'
		
		#region Create datatable for storing nodeinfo of tree
		/// <summary>
		/// Rebuilt on every call, so rows from an earlier CreateNodes go away with the old table.
		/// </summary>
		private bool CreateNodeInfoTable(DataSet dsDataSet)
		{
			try
			{
				m_nodeinfoTable = new DataTable (string.Format("NodeTable-{0}", m_xmlTreeGroupName));

				// copy structure but no data
				m_nodeinfoTable = dsDataSet.Tables[constDataTableName].Clone();		
				
				// add other columns to data table.
				DataColumn	dcNodeId = new DataColumn (constColNameNodeId, Type.GetType ("System.String"));
				m_nodeinfoTable.Columns.Add (dcNodeId);

				DataColumn	dcParentId = new DataColumn (constColNameParentId, Type.GetType ("System.String"));
				m_nodeinfoTable.Columns.Add (dcParentId);

				DataColumn	dcItemCount = new DataColumn ( constColNameItemCount, Type.GetType("System.Byte"));
				m_nodeinfoTable.Columns.Add (dcItemCount);	// Absolute number of node as far as parent is
				// concerned
				
				DataColumn	dcNodeRepeatation = new DataColumn ( "NodeRepeatation", Type.GetType("System.Byte"));
				m_nodeinfoTable.Columns.Add (dcNodeRepeatation);

				DataColumn	dcRepeatingNode = new DataColumn ( constColNameRepeatingNode, Type.GetType("System.Boolean"));
				m_nodeinfoTable.Columns.Add (dcRepeatingNode);

				DataColumn	dcTreeNode = new DataColumn ( constColNameTreeNode, Type.GetType("System.Object"));
				m_nodeinfoTable.Columns.Add (dcTreeNode);

				// Remove created column.
				m_nodeinfoTable.Columns.Remove (constColNameCreated);

				// define a primary key constraint
				DataColumn[]	dataColumn	 = new DataColumn[2];
				dataColumn[0] = m_nodeinfoTable.Columns[constColNameNodeId];
				dataColumn[1] = m_nodeinfoTable.Columns[constColNameUniqueId];

				// NodeId plus ID form the key, so adding a second row with the same pair throws
				// and AddNodeInDataTable reports false.
				m_nodeinfoTable.PrimaryKey = dataColumn;
			}
			catch (Exception)
			{
				return false;
			}					

			return true;
		}
		#endregion
 
		#region create treenodes
		/// <summary>
		/// Works in two modes: with bUpdateMainDataset true it reads source Node rows, marks them
		/// Created, adds node-info rows and fills parent ChildIDs; with false it re-shows a
		/// node-info row, storing the new TreeNode in it and setting Show to "true".
		/// </summary>
		private void CreateTreeNode (System.Windows.Forms.TreeNode	parentNode, 
									 string		sParentId,
									 byte		byItemCountFromParent,
									 int		nNodeRepeatingCount,
									 DataRow	treeNode,
									 bool		bUpdateMainDataset)
		{			
			string sFunctionString	= treeNode[constColNameFunction].ToString();
			string sForm			= treeNode[constColNameForm].ToString();
			string sUniqueId		= treeNode[constColNameUniqueId].ToString();
			// A source id such as "Acct{3}" makes the loop below run three times with repeat
			// numbers 1, 2 and 3; an id without braces runs once.
			int nNodeRepeatCount = GetNodeRepeatCount(sUniqueId);
			string sUniqIdStrip = GetNodeUniqueId (sUniqueId);
			
			// A node that is not itself repeated inherits the parent's repeat number, so in source
			// mode children under the second copy of a repeated node get suffix 2 in their unique
			// ids.
			int nRepeatCount = nNodeRepeatingCount;
			if ( nNodeRepeatCount > 0 )
				nRepeatCount = 1;
			
			do
			{			
				//Set the Node Id to be the combination of ParentId & ItemCountFromParent for unique-identification 
				string sNodeId		= string.Format ("{0}{1:D2}", sParentId, byItemCountFromParent); 

				// Node name does not contain {..;..} format spec	
				string	sNodeName;
				
				// In source mode the repeat number appears in the name only for a node that is
				// itself repeated; when re-showing, the stored NodeRepeatation is used only if
				// RepeatingNode is true.
				if (bUpdateMainDataset)
					sNodeName = GetDisplayedNodeName(treeNode, 
													nNodeRepeatCount > 0 ? nRepeatCount : 0);
				else
				{
					int		nRepeatation = 0;
					
					if (treeNode[constColNameRepeatingNode].Equals (true))
						nRepeatation = Convert.ToInt32 (treeNode[constColNameNodeRepeatation].ToString());

					sNodeName = GetDisplayedNodeName(treeNode, nRepeatation);
				}
				
				// Repeated nodes get the stripped id plus their own number ("Acct" and 2 give
				// "Acct2"); in source mode children of repeated nodes get the inherited number;
				// other nodes keep the stripped id.
				string sNodeUniqueId;
				if (nNodeRepeatCount > 0)
					sNodeUniqueId = string.Format ("{0}{1}", GetNodeUniqueId (sUniqueId), nRepeatCount);
				else if (nNodeRepeatingCount > 0) // repeating node details stays same.
				{
					if (bUpdateMainDataset)
						sNodeUniqueId = string.Format ("{0}{1}", GetNodeUniqueId (sUniqueId), nNodeRepeatingCount);
					else
						sNodeUniqueId = sUniqIdStrip;
				}
				else
					sNodeUniqueId = sUniqIdStrip;
												
				// Create new tree node and insert it into parent node
				System.Windows.Forms.TreeNode tnTreeNode;
				// Nodes with neither a form nor a function use image index 2 in both states; the
				// others use 0 normally and 1 when selected.
				if (sForm.Length <= 0 && sFunctionString.Length <= 0)
					tnTreeNode = new System.Windows.Forms.TreeNode (sNodeName, 2, 2);
				else
					tnTreeNode = new System.Windows.Forms.TreeNode (sNodeName, 0, 1);
				
				byte		byItemNoFromParent = byItemCountFromParent;	
					
				// When re-showing a child, its stored item number can point past hidden siblings,
				// so the real slot is counted among the children now present.
				if ( (!bUpdateMainDataset) && ( parentNode != null ) )
					byItemNoFromParent = GetNodeInsertionPosition ( tnTreeNode, parentNode, byItemCountFromParent);
				
				// Insert takes a 0-based index while item numbers start at 1.
				if (parentNode == null)
					Nodes.Insert (byItemNoFromParent - 1, tnTreeNode);
				else
					parentNode.Nodes.Insert (byItemNoFromParent - 1, tnTreeNode);
				
				if (bUpdateMainDataset)
				{
					treeNode[constColNameCreated] = true;
					
					#region Add NewRow
					// The row is added before the children are built, because each child's
					// AddChildNodeUniqueIdInParent looks this row up by NodeId; a failed add ends
					// this node's creation, including its children and remaining repeats.
					if (!AddNodeInDataTable (tnTreeNode, sNodeUniqueId, sNodeId, sParentId, byItemCountFromParent,
							(byte) nRepeatCount, nNodeRepeatCount > 0 ? true : false, treeNode))
						return; 
					#endregion
				
					#region Update child ids of parent node
					// Top-level nodes have no parent row, so only deeper nodes are appended to a
					// parent's ChildIDs.
					if (sParentId.CompareTo (constRootItemId) != 0)
						AddChildNodeUniqueIdInParent (sParentId, sNodeUniqueId);
					#endregion
				}
				else
				{
					tnTreeNode.Tag = treeNode;			// assign node to treenode
					treeNode[constColNameTreeNode] = tnTreeNode; // Also mark this node with new created treenode, so that, this can 
					// be deleted/inserted later on
					// by RefreshTreeNode()
					treeNode[constColNameShow] = "true";
				}

				#region Set font for treenode
				// Root nodes are bold Verdana, inner nodes with children bold Arial and leaves
				// plain Arial, all at size 9.
				string sChildNodes = treeNode[constColNameChild].ToString();
				System.Drawing.Font tmpFont = null;
				
				if (parentNode == null)
					tmpFont = new System.Drawing.Font("Verdana", 9, System.Drawing.FontStyle.Bold);
				else
					if (sChildNodes.Length > 0)
						tmpFont = new System.Drawing.Font("Arial", 9, System.Drawing.FontStyle.Bold);
					else
						tmpFont = new System.Drawing.Font("Arial", 9 );
				
				tnTreeNode.NodeFont = tmpFont;
				#endregion

				#region Create children of tree node
				// Children are looked up in the same table as this row, so source ids are matched
				// in the Node table and created ids in the node-info table; anything but one match
				// throws out of the recursion.
				if (sChildNodes.Length > 0 )
				{										
					int nStartPos			= 0;
					int nEnd				= 0;
					byte byItemNo			= 0;
					byItemNo				= 1;

					// Splits ChildIDs on commas: for "A,B" the first pass takes "A" and moves past
					// the comma, the second finds no comma and takes the rest, and the loop ends
					// because nEnd is -1.
					while  ( nEnd != -1 && nStartPos < sChildNodes.Length)
					{
						nEnd = sChildNodes.IndexOf (',',nStartPos);
						string sTempStr;
						if (-1 == nEnd)
							sTempStr = sChildNodes.Substring (nStartPos,sChildNodes.Length - nStartPos);
						else
						{
							sTempStr = sChildNodes.Substring (nStartPos, nEnd - nStartPos);
							nStartPos = nEnd + 1;
						}
			
						string sClauseStr =  string.Format("{0} = '{1}'", constColNameUniqueId, sTempStr);                
						DataRow[] drTempTreeNodes = treeNode.Table.Select (sClauseStr);

						if (drTempTreeNodes.Length != 1)
							throw new Exception("Invalid XML file.");
						
						// Each child's NodeId is built under this copy's NodeId, and the child
						// inherits this copy's repeat number.
						CreateTreeNode (tnTreeNode, sNodeId, byItemNo, 
											nRepeatCount, 
											drTempTreeNodes[0], bUpdateMainDataset);
						
						// A child with {n} takes n item positions, matching how its copies were
						// numbered inside the recursive call.
						int	nChildRepeatCount = GetNodeRepeatCount (drTempTreeNodes[0][constColNameUniqueId].ToString());
						
						if (nChildRepeatCount > 0)
							byItemNo	+=	(byte) nChildRepeatCount;
						else
							byItemNo +=	1;
					}
				}
				#endregion
				
				// Each repeat copy takes the next item number and repeat number, while
				// nNodeRepeatCount counts down the copies left.
				byItemCountFromParent++;			// increment the number of node
				nRepeatCount++;
			} while ( --nNodeRepeatCount > 0 );
	
			return; // Need for tree creation.
		}
		#endregion

		#region GetNodeRepeatCount
		
		//Gets repeat count specified in the xml file for a particular node.
		private int	GetNodeRepeatCount (string sUniqueId)
		{
			// An empty id throws, and so does "{}"; non-numeric text between the braces makes
			// Convert.ToInt32 throw. E.g. "Acct{3}" gives 3 and "Acct" gives 0.
			if (sUniqueId.Length <= 0)
				throw new Exception("Invalid UniqueID found in XML file");
		
			//Format of UniqueId := <"None">/<UniqueIdString>/<UniqueIdString>\{RepeatCount\}
			int			nRet				= 0;		
			int			nStart				= 0;
			int			nEnd				= 0;
			
			if ((nStart = sUniqueId.IndexOf("{")) != -1)
			{
				if ((nEnd = sUniqueId.IndexOf("}")) != -1)
				{
					// ++nStart skips the opening brace before the length is computed, so for
					// "Acct{3}", with braces at 4 and 6, it reads one character from index 5.
					string sTempStr = sUniqueId.Substring(++nStart, (nEnd - nStart));
					
					if (sTempStr.Length <= 0)
						throw new Exception("Invalid XML file - Repeat count is not specified.");
	
					nRet = Convert.ToInt32(sTempStr);
				}
			}	
			
			return nRet;
		}
		#endregion

		#region GetNodeUniqueId
		//Gets the unique id of a particular node without its repeat count.
		private string GetNodeUniqueId (string sUniqueId)
		{
			// Keeps the text before the opening brace only when both braces are present, e.g.
			// "Acct{3}" gives "Acct"; ids without them come back unchanged.
			if (sUniqueId.Length <= 0)
				throw new Exception("Given UniqueID not found in the Xml file");
	
			int				nStart				= 0;			
			string			sRet = sUniqueId;

			if ((nStart = sUniqueId.IndexOf("{")) != -1 && sUniqueId.IndexOf("}") != -1)
				sRet = sUniqueId.Substring(0, nStart);
		
			return sRet;
		}
		#endregion
										
		#region GetDisplayedNodeName
		/// <summary>
		/// Builds the shown text from the subscriber's text for the parsed message id (or the raw
		/// Name if nobody subscribes), then adds the repeat number, then applies the
		/// find-and-replace from the format spec; any failure returns an empty string.
		/// </summary>
		private string GetDisplayedNodeName(DataRow nodeinfoRow, int nRepeatCount)
		{
			//Format of node name := {<uniquereadableid>;<repeatstyletext>][string to be repeated if repeat count is specified in XML file]}
			//i.e. 1{ChartOfAccounts;Acct[}egory} Setup {'Account}'s}'
			//		^stringid!    ^definition of repeat text	         ^defn of node name (name will not be repeated)
			try
			{
				string		sNodeName		= nodeinfoRow[constColNameNode].ToString();
				int			nMsgId			= 0;
				string		sFindString;
				string		sReplaceString;

				ParseNodeName (sNodeName, out nMsgId, out sFindString, out sReplaceString);

				if (NodeNameHandler != null)
					sNodeName = NodeNameHandler (nMsgId);

				if (nRepeatCount > 0)
				{
					int			nStart				= 0;			
					int			nEnd				= 0;
	
					// The first [...] span is swapped for the number, e.g. "Acct[x] Setup" with 2
					// becomes "Acct2 Setup"; without a bracket pair the number is appended, so
					// "Setup" becomes "Setup2".
					if ((nStart = sNodeName.IndexOf('[')) != -1 && (nEnd = sNodeName.IndexOf(']')) != -1)
					{
						sNodeName = sNodeName.Remove(nStart , (nEnd - nStart + 1));
						sNodeName	=	sNodeName.Insert( ( nStart ), nRepeatCount.ToString());
					}
					else
					{						
						sNodeName += nRepeatCount.ToString();
					}				
				}
										
				// The replacement runs after the repeat number is placed, and only when both
				// halves of the spec are non-empty.
				if ((sFindString.Length > 0) && (sReplaceString.Length > 0))
					sNodeName = sNodeName.Replace(sFindString, sReplaceString);
				
				return sNodeName;
			}
			
			catch (Exception e)
			{
				Console.WriteLine("BladeTreeview::GetDisplayedNodeName" + e.Message);
			}
			return "";
		}
		#endregion

		#region ParseNodeName
		/// <summary>
		/// Splits a Name value into a leading message id and an optional {replace;find} spec. For
		/// "12{abc;xyz}" it yields id 12, replacement "abc" and find text "xyz"; a value with no
		/// braces must be wholly numeric.
		/// </summary>
		private void ParseNodeName	(string sNodeName, 
									 out int nMsgId, 
									 out string sFindString, 
									 out string sReplaceString)
		{			
			nMsgId = 0;
			sFindString = sReplaceString = string.Empty;
			int nStart				= 0;
			int nEnd;
				
			if ( (nStart = sNodeName.IndexOf("{")) != -1 )
			{					
				if ( (nEnd = sNodeName.IndexOf("}")) != -1 )
				{	
					nMsgId	= Convert.ToInt32 (sNodeName.Substring (0,nStart));							
					// The length taken runs through the closing brace, so the text keeps a
					// trailing "}" (e.g. "abc;xyz}"), which the find-string length below drops.
					string sTempNodeName = sNodeName.Substring (nStart + 1, (nEnd - nStart));

					if (sTempNodeName.Length <= 0)
						return ;
				
					if ((nStart = sTempNodeName.IndexOf(constFormatSpecDelimiter)) != -1)
					{
						// Text before the delimiter is the replacement, and text after it, minus
						// the brace, is what gets found.
						sReplaceString	= sTempNodeName.Substring (0, nStart++);
						
						sFindString	=  sTempNodeName.Substring (nStart, (sTempNodeName.Length - nStart - 1));							
					}		
					return;
				}
			}	
			
			// Without a brace pair the whole value is the message id; non-numeric text throws to
			// GetDisplayedNodeName, which then returns an empty name.
			nMsgId	= Convert.ToInt32 (sNodeName);					
			
			return;
		}
		#endregion
		
		#region GetNodeInsertionPosition
		/// <summary>
		/// Returns the 1-based slot among the parent's current children: one past the number of
		/// leading children whose stored item number is not greater. With children numbered 1, 2
		/// and 5 and an item number of 4 it returns 3, placing the node between 2 and 5.
		/// </summary>
		private byte GetNodeInsertionPosition (System.Windows.Forms.TreeNode tnInsertedNode, System.Windows.Forms.TreeNode tnParentNode, byte byItemNoFromParent)
		{
			if (tnInsertedNode == null || tnParentNode == null)		// should not occur..sometimes does occur when xml file is wrong
				return byItemNoFromParent;
			
			byte	byReturn	= 1;
			
			try
			{
				TreeNodeCollection childNodeCol = tnParentNode.Nodes;

				foreach (System.Windows.Forms.TreeNode curNode in childNodeCol)
				{
					// Each child's Tag must be a node-info row; a missing row is logged and the
					// position counted so far is returned.
					DataRow curNodeInfo = (DataRow) curNode.Tag;
					
					if (curNodeInfo == null)
						throw new Exception ("Invalid DataRow stored in the node");
					
					byte byCurnodeItemNo = Convert.ToByte (curNodeInfo[constColNameItemCount].ToString());
				
					if (byItemNoFromParent < byCurnodeItemNo)
						break;
				
					byReturn++;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine (e.Message);
			}
			
			return byReturn;
		}
		#endregion
		 
		#region AddNodeInDataTable
		//	AddNodeInDataTable
		private bool AddNodeInDataTable (System.Windows.Forms.TreeNode tnTreeNode,
										string	 sUniqueId,
										string   sNodeId,
										string   sParentId, 
										byte	 byItemNoFromParent, 
										byte	 byNodeRepeatation, 										
										bool	 bRepeatingNode, 
										DataRow	 drTempNodeInfo) 
		{	
			try
			{
				// Copies the descriptive columns from the given row but uses the computed ids and
				// numbers, and starts ChildIDs empty so that only ids actually created under this
				// node get listed.
				DataRow	drToAdd		= m_nodeinfoTable.NewRow();
				drToAdd[constColNameNode]		= drTempNodeInfo[constColNameNode];
				drToAdd[constColNamePrintNode]	= drTempNodeInfo[constColNamePrintNode];
				drToAdd[constColNameUniqueId]	= sUniqueId;
				drToAdd[constColNameNodeId]		= sNodeId;
				drToAdd[constColNameParentId]	= sParentId;
				drToAdd[constColNameItemCount]	= byItemNoFromParent;
				drToAdd[constColNameNodeRepeatation] = byNodeRepeatation;
				drToAdd[constColNameRepeatingNode] = bRepeatingNode;
				drToAdd[constColNameTreeNode]	= tnTreeNode;
				drToAdd[constColNameFunction]	= drTempNodeInfo[constColNameFunction];
				drToAdd[constColNameForm]		= drTempNodeInfo[constColNameForm];
				drToAdd[constColNameChild]		= string.Empty;
				drToAdd[constColNameIcon]		= drTempNodeInfo[constColNameIcon];
				drToAdd[constColNameAccessLevel] = drTempNodeInfo[constColNameAccessLevel];
				drToAdd[constColNameEnabled]	= drTempNodeInfo[constColNameEnabled];
				drToAdd[constColNameShow]		= drTempNodeInfo[constColNameShow];
				drToAdd[constColNameRefresh]	= drTempNodeInfo[constColNameRefresh];
				drToAdd[constColNameCallOrder]	= drTempNodeInfo[constColNameCallOrder];
				drToAdd[constColNameToolTip]	= drTempNodeInfo[constColNameToolTip];
												
				m_nodeinfoTable.Rows.Add(drToAdd);

				// Links the TreeNode back to its row so selection, insertion and refresh code can
				// read its state.
				tnTreeNode.Tag = drToAdd;	// Set treenode tag to datarow
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
		#endregion

		#region AddChildNodeUniqueIdInParent
		//AddChildNodeUniqueIdInParent
		private void AddChildNodeUniqueIdInParent (string sParentId, string sChildNodeUniqueId)
		{
			try
			{
				// Appends the child's unique id to the parent row's comma-separated ChildIDs, e.g.
				// "" becomes "Acct1" and then "Acct1,Acct2"; a parent found zero or several times
				// throws.
				string	strWhere	= string.Format ("{0}='{1}'", constColNameNodeId, sParentId);
				DataRow[]	drParentRow = m_nodeinfoTable.Select (strWhere);

				if (drParentRow.Length != 1)
					throw new Exception ("Invalid datatable created.");
				
				string	sChildIDs = drParentRow[0][constColNameChild].ToString();
			
				if (sChildIDs.Length > 0)
					sChildIDs += ",";
			
				sChildIDs += sChildNodeUniqueId;
			
				drParentRow[0][constColNameChild] = sChildIDs;
			}
			catch (Exception e)
			{
				// Failures are rethrown with the same message, which ends CreateTreeNode and makes
				// CreateNodes return false.
				throw new Exception (e.Message);
			}
			
		}
		#endregion

		#region IsEnabledNode
		/// <summary>
		/// Only the exact string "true" counts as enabled; the row comes from the node's Tag, so a
		/// node without one throws.
		/// </summary>
		private bool IsEnabledNode (System.Windows.Forms.TreeNode treeNode)
		{
			DataRow	drTempChild = (DataRow) treeNode.Tag;

			if (drTempChild[constColNameEnabled].Equals("true"))
				return true;
				
			return false;
		}
		#endregion

		#region IsValidNode
		private bool IsValidNode (System.Windows.Forms.TreeNode treeNode)
		{
			DataRow	drTempChild = (DataRow) treeNode.Tag;
			string	sForm		= drTempChild[constColNameForm].ToString();
			string	sFunction	= drTempChild[constColNameFunction].ToString();
			string	sEnabled	= drTempChild[constColNameEnabled].ToString();
			
			if (sEnabled.Equals("true") && (sForm.Length > 0 || sFunction.Length > 0))
				return true;

			return false;
		}
		#endregion
	
		#region	RefreshTreeNode
		/// <summary>
		/// Applies the subscriber's answer only where it changes state, so repeating the same
		/// answer does nothing; returns false only when no GetNodeRefresh subscriber exists.
		/// </summary>
		private bool RefreshTreeNode (DataRow nodeinfoRow)
		{
			if (GetNodeRefreshHandler == null)
				return false;
			
			switch (GetNodeRefreshHandler (GetTreeEventArgs (nodeinfoRow)))
			{
				case (RefreshType.SHOW) :
					// SHOW re-creates the node only under a visible parent; the combined SHOW_
					// cases rely on ShowTreeNode's own check of the parent row.
					if (IsParentNodeVisible (nodeinfoRow))
						if (nodeinfoRow[constColNameShow].Equals ("false"))
							ShowTreeNode (nodeinfoRow);
					break;

				case (RefreshType.HIDE) :
					if (nodeinfoRow[constColNameShow].Equals ("true"))
						HideTreeNode (nodeinfoRow);
					break;
						
				case (RefreshType.ENABLE) :
					if (nodeinfoRow[constColNameEnabled].Equals ("false"))
						EnableTreeNode (nodeinfoRow, true);
					break;
					
				case (RefreshType.DISABLE) :
					if (nodeinfoRow[constColNameEnabled].Equals ("true"))
						EnableTreeNode (nodeinfoRow, false);
					break;
					
				case (RefreshType.SHOW_AND_ENABLE) :
					if (nodeinfoRow[constColNameShow].Equals ("false"))
						ShowTreeNode (nodeinfoRow);
							
					if (nodeinfoRow[constColNameEnabled].Equals ("false"))
						EnableTreeNode (nodeinfoRow, true);
					break;
					
				case (RefreshType.SHOW_AND_DISABLE) :
					if (nodeinfoRow[constColNameShow].Equals ("false")) 
						ShowTreeNode (nodeinfoRow);
							
					if (nodeinfoRow[constColNameEnabled].Equals ("true"))
						EnableTreeNode (nodeinfoRow, false);
					break;
					
				case (RefreshType.HIDE_AND_ENABLE) :
					if (nodeinfoRow[constColNameShow].Equals ("true")) 
						HideTreeNode (nodeinfoRow);
							
					if (nodeinfoRow[constColNameEnabled].Equals ("false"))
						EnableTreeNode (nodeinfoRow, true);
					break;
					
				case (RefreshType.HIDE_AND_DISABLE) :
					if (nodeinfoRow[constColNameShow].Equals ("true")) 
						HideTreeNode (nodeinfoRow);
							
					if (nodeinfoRow[constColNameEnabled].Equals ("true"))
						EnableTreeNode (nodeinfoRow, false);
					break;
					
				case (RefreshType.NO_CHANGE) :
					break;

				default :
					// Values outside the listed cases stop the refresh; RefreshTree's catch turns
					// this into false.
					throw new Exception ("Invalid value returned by the Event - 'GetNodeRefresh'");
			}
				
			return true;
		}
		#endregion
		
		#region EnableTreeNode ()
		/// <summary>
		/// Sets Enabled to "true" or "false" on the row and, through ChildIDs, on all its
		/// descendants; TreeNodes are left unchanged because selection and key navigation read the
		/// row. Returns false if a child id is missing or repeated.
		/// </summary>
		private bool EnableTreeNode (DataRow drNodeInfo, bool bEnable)
		{
			try
			{
				drNodeInfo[constColNameEnabled] = (bEnable == true) ? "true" : "false" ;			// Enable this node
	
				string	sChildNodes		= drNodeInfo[constColNameChild].ToString();
							
				if (sChildNodes.Length > 0)
				{
					int		nStartPos	= 0;
					int		nEnd		= 0;
					
					while (nEnd != -1 && nStartPos < sChildNodes.Length)
					{
						nEnd			= sChildNodes.IndexOf (',', nStartPos);
						string	sTempStr;
						
						if (-1 == nEnd)
							sTempStr	= sChildNodes.Substring (nStartPos, sChildNodes.Length - nStartPos);
						else
						{
							sTempStr	= sChildNodes.Substring (nStartPos, nEnd - nStartPos);
							nStartPos	= nEnd + 1;
						}
			
						string		sClauseStr = string.Format ("{0} = '{1}'", constColNameUniqueId, sTempStr);
						
						DataRow[]	drArrRow = drNodeInfo.Table.Select (sClauseStr);

						if (drArrRow.Length != 1)
							throw new Exception ("Invalid dataset stored.");
						
						EnableTreeNode (drArrRow[0], bEnable);		// Enable child nodes of this node
					}
				}
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);	
				return false;
			}
			
			return true;
		}
		#endregion

		#region ShowTreeNode
		/// <summary>
		/// Re-creates a hidden node under its parent's current TreeNode, or at the root, with its
		/// stored item and repeat numbers; CreateTreeNode then rebuilds its whole subtree from
		/// ChildIDs and marks every row in it shown.
		/// </summary>
		private void ShowTreeNode (DataRow drNodeInfo)
		{
			try
			{
				System.Windows.Forms.TreeNode	parentNode	= null;
				if (!drNodeInfo[constColNameParentId].Equals (constRootItemId))
				{	
					//	if this node is not a RootNode
					string	sClauseString	= 	string.Format ("{0}='{1}'", constColNameNodeId, drNodeInfo[constColNameParentId].ToString());
					DataRow[]	drArrRow		= m_nodeinfoTable.Select (sClauseString);
							
					if (drArrRow.Length != 1)
						throw new Exception ("Unable to show the nodes - NodeId is not unique or invalid dataset.");
				
					if (drArrRow[0][constColNameShow].Equals("false")) 				// If parent node is hidden no need to show this node
						return;
				
					parentNode	= (System.Windows.Forms.TreeNode) drArrRow[0][constColNameTreeNode];			// Parent node will receive new children
				}
				
				string		sParentId		= drNodeInfo[constColNameParentId].ToString();
				// These columns are typed byte in the node-info table, so direct unboxing casts
				// hold.
				byte		byItemNoFromParent = (byte) drNodeInfo[constColNameItemCount];
				byte		byNodeRepeation= (byte) drNodeInfo[constColNameNodeRepeatation];
			
				CreateTreeNode (parentNode, sParentId, byItemNoFromParent, byNodeRepeation, drNodeInfo, false);
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
			}
		}
		#endregion

		#region HideTreeNode
		/// <summary>
		/// Hides depth first: children through ChildIDs, then the node's own TreeNode, whose column
		/// is reset to DBNull, so a second call on the same row only sets Show again. A missing or
		/// repeated child id throws to the caller's catch.
		/// </summary>
		private void HideTreeNode (DataRow drNodeInfo)
		{
			// Remove the children for this node 
			string	sChildNodes = drNodeInfo[constColNameChild].ToString();
			
			if (sChildNodes.Length > 0)			// If child nodes exists
			{
				int		nStartPos = 0;
				int		nEnd = 0;
						
				while (nEnd != -1 && nStartPos < sChildNodes.Length)
				{
					nEnd = sChildNodes.IndexOf (',',nStartPos);
					string	sTempStr;
					if (-1 == nEnd)
						sTempStr	= sChildNodes.Substring (nStartPos, sChildNodes.Length - nStartPos);
					else
					{
						sTempStr	=	sChildNodes.Substring (nStartPos, nEnd - nStartPos);
						nStartPos	=	nEnd + 1;
					}
			
					string		sClauseStr = string.Format ("{0} = '{1}'", constColNameUniqueId, sTempStr);
					DataRow[]	drArrRow = drNodeInfo.Table.Select (sClauseStr);

					if (drArrRow.Length != 1)
						throw new Exception ("Invalid dataset stored.");
							
					HideTreeNode (drArrRow[0]);
				}
			}

			if (!drNodeInfo.IsNull(constColNameTreeNode))
			{
				System.Windows.Forms.TreeNode treeNode = (System.Windows.Forms.TreeNode) drNodeInfo[constColNameTreeNode];
		
				if (!treeNode.Equals(System.DBNull.Value))
				{
					// The selection is cleared before removal; m_selectedNode keeps its value.
					if ( treeNode == SelectedNode )
						SelectedNode = null;
					
					treeNode.Remove ();
					drNodeInfo[constColNameTreeNode] = System.DBNull.Value;
				}
			}

			drNodeInfo[constColNameShow] = "false";
		}
		#endregion

		#endregion

		#region 'Tree Traversal & Status Functions'
		
		#region GetTreeGroupRow
		/// <summary>
		/// Returns the first Group row whose ID text equals the group name, or null when none
		/// matches or the lookup throws.
		/// </summary>
		private DataRow GetTreeGroupRow (DataTable groupTable)
		{
			DataRow	drGroup			= null;
			
			try
			{
				foreach (DataRow dataRow in groupTable.Rows)
				{	
					if (m_xmlTreeGroupName == dataRow[colnameGroupId].ToString())
					{
						drGroup			= dataRow;
						break;
					}
				}

				return drGroup;
			}

			catch (Exception)
			{
				return null;
			}
		}
		#endregion

		#region IsParentNodeVisible	
		/// <summary>
		/// Top-level nodes always count as having a visible parent; others look up the parent row
		/// by NodeId and need its Show value to be "true"; lookup failures count as hidden.
		/// </summary>
		private bool IsParentNodeVisible (DataRow nodeinfoRow)
		{
			bool bRet = false;

			try
			{
				if ( nodeinfoRow[constColNameParentId].Equals (constRootItemId) )
					return true;
			
				string		sClauseStr	= string.Format ("{0} = '{1}'", constColNameNodeId, nodeinfoRow[constColNameParentId].ToString());
				DataRow[]	drArrRow	= m_nodeinfoTable.Select (sClauseStr);

				if (drArrRow.Length != 1)
					throw new Exception ("Invalid id stored in xml-IsParentNodeVisible()");
			
				if (drArrRow[0][constColNameShow].Equals ("true"))
					bRet = true;
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
				return false;
			}

			return bRet;
		}
		#endregion

		#region GoToEnabledNode
		/// <summary>
		/// Moves the selection to an enabled visible node chosen by the navigation kind; nothing
		/// happens before a first selection or when no enabled target exists, and selecting still
		/// passes through onNodeBeforeSelect.
		/// </summary>
		private void GoToEnabledNode (TreeNavigation eNodeNavigation)
		{			
			if (m_selectedNode == null)
				return;
			
			System.Windows.Forms.TreeNode	nodeToGo	= null;  
			
			switch (eNodeNavigation)
			{
				// Home picks the first enabled node, scanning from the first root down.
				case TreeNavigation.TOP_NODE		:
					for (System.Windows.Forms.TreeNode node = Nodes[0]; node != null; node = node.NextVisibleNode)
					{
						if (IsEnabledNode (node))
						{
							nodeToGo = node;
							break;
						}
					}
					break;
				
				// End keeps overwriting the match, so it lands on the last enabled visible node
				// after the current one.
				case TreeNavigation.LAST_NODE		:	
					for (System.Windows.Forms.TreeNode node = m_selectedNode.NextVisibleNode; node != null; node = node.NextVisibleNode)
						if (IsEnabledNode (node))
							nodeToGo = node;
					break;
				
				case TreeNavigation.NEXT_NODE		:
					for (System.Windows.Forms.TreeNode node = m_selectedNode.NextVisibleNode; node != null; node = node.NextVisibleNode)
					{
						if (IsEnabledNode (node))
						{
							 nodeToGo = node;
							 break;
						}
					}
					break;
				
				case TreeNavigation.PREVIOUS_NODE	:	
					for (System.Windows.Forms.TreeNode node = m_selectedNode.PrevVisibleNode; node != null; node = node.PrevVisibleNode)
					{
						if (IsEnabledNode (node))
						{
							nodeToGo = node;
							break;
						}
					}
					break;
				
				// The logic used below works as follows. A temp node pointer tempNode is set to toppost node in
				//	the Tree. Also, the length of the selected text from top is measured and noted down into temp
				//	integer.
				// 
				//	Further, until there are nodes available in existing and upward/downwards direction, and 
				//	integer temp hasnt reached visible count (=> a page has worth of nodes checked are over)
				//	traverse upwards/downwards.
				//
				//	Once it goes out of loop, search through the nodes where nodes displayed are in ascending 
				//	order. Once the node is found , !! return !!.
				
				case TreeNavigation.PAGEUP_NODE		:	
					// tempInt starts at the current node's row in the view, e.g. bottom 80 with
					// ItemHeight 16 gives 5; each step moves tempNode one node above the top node
					// and tempSelectNode one below the current node, until either reaches an end
					// or tempInt reaches VisibleCount.
					System.Windows.Forms.TreeNode	tempNode		= TopNode;
					System.Windows.Forms.TreeNode	tempSelectNode	= m_selectedNode;
					int			tempInt;
					
					for (tempInt = (m_selectedNode.Bounds.Bottom /(ItemHeight)); 
						 (tempNode.PrevVisibleNode != null) && (tempSelectNode.NextVisibleNode != null) && (tempInt < VisibleCount);
						 tempNode = tempNode.PrevVisibleNode, tempSelectNode = tempSelectNode.NextVisibleNode,tempInt++);
					
					// If tempNode never moved, the search goes downward from the top node;
					// otherwise it goes upward from where the walk stopped.
					bool		traverseUp		= false;
					if (tempNode == TopNode)
						traverseUp = true;
					
					while(tempNode != null)
					{
						if (IsEnabledNode(tempNode))
						{
							nodeToGo = tempNode;
							break;
						}
						
						if (traverseUp)
							tempNode = tempNode.NextVisibleNode;
						else
							tempNode = tempNode.PrevVisibleNode;
					}
					break;
				
				case TreeNavigation.PAGEDOWN_NODE	:
					System.Windows.Forms.TreeNode	pageNode		= m_selectedNode;
					int			nodeCount;

					// Walks at most VisibleCount - 1 nodes forward from the current node, e.g. 9
					// steps when 10 rows fit, stopping early at the last visible node.
					for (nodeCount = VisibleCount; pageNode.NextVisibleNode != null && nodeCount > 1; pageNode = pageNode.NextVisibleNode, nodeCount--);
					
					bool		traverseDown	= false;

					// At the end of the tree the search for an enabled node goes backward;
					// otherwise it goes forward.
					if (pageNode.NextVisibleNode == null)
						traverseDown = true;
					
					while(pageNode != null)
					{						
						if (IsEnabledNode(pageNode))
						{	
							nodeToGo = pageNode;	
							break;
						}						

						if (traverseDown)
							pageNode = pageNode.PrevVisibleNode;
						else
							pageNode = pageNode.NextVisibleNode;
					}
					break;

				default :
					throw new Exception ("Invalid function argument - eNodeNavigation in GoToEnabledNode()");
			}

			// EnsureVisible expands and scrolls so the target is on screen before it is selected.
			if (nodeToGo != null && m_selectedNode != nodeToGo)
			{
				nodeToGo.EnsureVisible ();
				SelectedNode = nodeToGo;
			}
		}
		#endregion

		#region GetTreeEventArgs
		/// <summary>
		/// Builds the event data from a node-info row; an empty AccessLevel becomes 4, and a
		/// non-numeric or out-of-range number makes it log and return null, which subscribers then
		/// receive.
		/// </summary>
		private TreeEventArgs GetTreeEventArgs (DataRow drNodeInfo)
		{
			TreeEventArgs	tempTreeEventArgs = null;
			
			try
			{
				string sFunctionString 	= drNodeInfo[constColNameFunction].ToString();
				string sForm			= drNodeInfo[constColNameForm].ToString();
				string sNodeId			= drNodeInfo[constColNameUniqueId].ToString();
				byte byCallingOrder		= Convert.ToByte(drNodeInfo[constColNameCallOrder].ToString());
				byte byNodeRepeatation	= Convert.ToByte(drNodeInfo[constColNameNodeRepeatation].ToString());
				string sAccessLevel		= drNodeInfo[constColNameAccessLevel].ToString();

				byte byAccessLevel;
				
				if (sAccessLevel.Trim().Length <= 0)	
					byAccessLevel = 4;
				else
					byAccessLevel	= Convert.ToByte(sAccessLevel);
				
				if (byNodeRepeatation > 0)	// Remove the Repeat count suffixed to node id
				{
					int		nStart;

					// Cuts from the last occurrence of the repeat number to the end, e.g. "Acct2"
					// with repeat 2 gives "Acct" and "Acct12" with 12 gives "Acct".
					if ((nStart = sNodeId.LastIndexOf(byNodeRepeatation.ToString())) != -1)
						sNodeId = sNodeId.Remove (nStart, (sNodeId.Length - nStart));
				}
					
				tempTreeEventArgs = new TreeEventArgs (sForm, sFunctionString, 
										sNodeId, byCallingOrder, byNodeRepeatation, byAccessLevel);
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
				tempTreeEventArgs = null;
			}

			return tempTreeEventArgs;
		}
		#endregion

		#endregion

		#region 'Post Tree Creation Member Functions'

		#region InitializeCreatedNodes
		/// <summary>
		/// Removes each node whose source Show value was "false" right after creation; hiding a
		/// parent also hides its children, and a child met again later is only marked again.
		/// </summary>
		private bool InitializeCreatedNodes ()
		{
			try
			{
				string		strQuery = string.Format ("{0}='false'",constColNameShow);
				DataRow[]	drNodeToDelete = m_nodeinfoTable.Select (strQuery);
				
				foreach (DataRow drTempNodeInfo in drNodeToDelete)
					HideTreeNode (drTempNodeInfo);
			}
			catch (Exception e)
			{
				System.Console.WriteLine (e.Message);
				return false;
			}
		
			return true;
		}
		#endregion

		#region GetNodeInfoTable
		/// <summary>
		/// Returns the live table, not a copy, so callers' changes affect later refreshes; null
		/// before CreateNodes builds it.
		/// </summary>
		public DataTable GetNodeInfoTable()
		{
			return m_nodeinfoTable;
		}
		#endregion
			
		#endregion
	}
}
