using System; 
using System.Collections; 
using System.Drawing; 
using System.Windows.Forms; 
  
namespace Blade  
{ 
    /// <summary>
  /// Summary description for TreeNode.
  /// </summary>
  public class TreeNode
  {
    /// <summary>
    /// A node is a header label, a round expand key and a child list view created on first use; all
    /// three are parented directly on the main form, so the host is responsible for positioning
    /// them.
    /// </summary>
    protected ParentLabel     ParentNode;
    public RoundButton           ExpandKey;
    protected NodesListView   ChildsListView = null;
    protected ImageList       ImagesList = null;
    protected ToolTip         m_ItemTip = new ToolTip();
    protected int             NodeIndex;
    protected int             ListHeight=100;
    protected BladeToolbox    MainForm = null;
    /// <summary>
    /// Entry i describes list item i; every add and remove must change both lists together, or
    /// tips, disable and edit lookups will hit the wrong item.
    /// </summary>
    protected ArrayList       m_ChildInfoList = new ArrayList();
    public const int KeyWidth = 20;           // Width of the expand/collapse key
    protected Point startPoint = Point.Empty; // Mouse position on mouse down
    protected ListViewItem Item = null;       // Item to perform drag operation on
    protected MenuItem[] m_CtxtMenu = new MenuItem[3];
    //---------------------------------------------------------------------------
    //	Function:	TreeNode
    //
    //	Purpose:	Constructor for a TreeNode
    //              
    //	Arguments:	ParentForm		Main Form
    //              NodeName        Text of this Node
    //              DrawRect        Rectangle for this Node
    //              Index           Index of this node
    //
    //	Returns:	Nothing
    //
    public TreeNode(BladeToolbox ParentForm, String NodeName, Rectangle DrawRect, 
                    int Index)
    {
        int i;
        for(i = 0;i<3;i++)
            m_CtxtMenu[i] = new MenuItem();
        MainForm = ParentForm;
        NodeIndex = Index;
        ExpandKey = new RoundButton();
        // The key sits at the header's right edge and is centred vertically; for a rect 200 wide
        // at top 40 and 30 high, it lands at (180, 45).
        ExpandKey.Location = new Point(DrawRect.Width-KeyWidth, 
            DrawRect.Top + (DrawRect.Height - KeyWidth)/2);
		ExpandKey.Size = new Size(KeyWidth, KeyWidth);
		ExpandKey.Parent = ParentForm;
		ExpandKey.Click += new EventHandler(Expand_Parent);
		// Stays hidden until AddChildNode creates the child list, because a node without children
		// has nothing to expand.
		ExpandKey.Visible = false;
        ParentNode = new ParentLabel();
        ParentNode.Location = new Point(DrawRect.Left, DrawRect.Top);
        ParentNode.Size = new Size(DrawRect.Width, DrawRect.Height);
        // This virtual getter runs inside the base constructor, so an override returns its value
        // before the derived constructor body has run and must not depend on derived fields.
        ParentNode.BackColor = NodeBackColor;
        ParentNode.ForeColor = NodeForeColor;
        ParentNode.Font = new Font("Arial", 9, FontStyle.Bold);
        ParentNode.Text = NodeName;
        ParentNode.Parent = MainForm;
        ParentNode.TabStop = false;
		
    }
	
	//---------------------------------------------------------------------------
	//	Function:	Expand_Parent
	//
	//	Purpose:	called when User presses one of Expand/Collapse Key
	//              
	//	Arguments:	Sender  Control object
    //              BtnEventArgs Event Arguments
	//
	//	Returns:	Nothing
	//
	public void Expand_Parent(Object Sender, EventArgs BtnEventArgs)
	{
        if (ChildsListView == null) // there are no child nodes
            return;
    	// RoundButton toggles bExpanded before raising Click, so the key already holds the new
    	// state here.
    	NodeExpanded =  ExpandKey.bExpanded;
    	MainForm.OnNodeExpanded(NodeIndex);
	}
	public int ChildListHeight
	{
	    get { return ListHeight; }
	    set
        {
	        // Stored even before the list exists; AddChildNode reads it when it creates the list.
	        ListHeight = value;
    		if(ChildsListView != null)
                ChildsListView.Height = ListHeight;
        }
	}
	
    
	#region Properties
	
	//---------------------------------------------------------------------------
	//	Function:	Set  & Get NodeID
	//
	//	Purpose:	NodeID is Index to the Root Node
	//              
	//	Arguments:	NodeID
	//
	//	Returns:	Nothing
	//
	public int NodeID 
	{
		get { return NodeIndex;}
		set { NodeIndex = value; }
	} 
    
	//---------------------------------------------------------------------------
	//	Function:	nChilds
	//
	//	Purpose:	Get the number of Childs (read-only)
	//              
	//	Arguments:	None
	//
	//	Returns:	Number of Childs in this Node
	//
	public int nChilds 
	{
        get {
                if(ChildsListView == null)
                    return 0;
                return ChildsListView.Items.Count;
            }
	}
	
	//---------------------------------------------------------------------------
	//	Function:	virtual Set and Get BackColor
	//
	//	Purpose:	Set and Get the Background color for this node
	//              virtual nature allows the Custom Node to do their thing
	//	Arguments:	Color
	//
	//	Returns:	Nothing
	//
	public virtual Color NodeBackColor
	{
		// The getter always returns this fixed color, whatever was last set; the setter only
		// repaints the header.
		get { return Color.Green; }
		set {if(ParentNode != null)
                        ParentNode.BackColor = value; }
	}
	
	//---------------------------------------------------------------------------
	//	Function:	virtual Set and Get ForeColor
	//
	//	Purpose:	Set and Get the Text color for this node
	//              virtual nature allows the Custom Node to do their thing
	//	Arguments:	Color
	//
	//	Returns:	Nothing
	//
	public virtual Color NodeForeColor
	{
		get { return Color.Black; }
		set { if(ParentNode != null)
                        ParentNode.ForeColor = value; }
	}
	
	//---------------------------------------------------------------------------
	//	Function:	Set & Get  NodeExpanded
	//
	//	Purpose:	gets the expanded stated as well as changes the state.
	//              takes care of redrawing the expand/collapse key
	//	Arguments:	true if currently child lists are being displayed
	//
	//	Returns:	true if child lists are opened & to be displayed
	//              false otherwise
	//
	public bool NodeExpanded
	{
		get { return ExpandKey.bExpanded; }
		set { ExpandKey.bExpanded = value;
              ExpandKey.Invalidate();
              // Requires the child list to exist.
              ChildsListView.Visible = value; }
	}

	//---------------------------------------------------------------------------
	//	Function:	Get Node's Rectange
	//
	//	Purpose:	keeps the drawing rectangle of the Node window as Properity
	//              
	//	Arguments:	Rectabgle
	//
	//	Returns:	Node's Rectangle
	//
	public Rectangle NodeRectangle
	{
		get { Rectangle DrawRect = new Rectangle ( ParentNode.Location,
                                                ParentNode.Size); 
              return DrawRect; }
	}
    
	//---------------------------------------------------------------------------
	//	Function:	Get Node's width
	//
	//	Purpose:	 returns Node's width
	//              
	//	Arguments:	Node's Width
	//
	//	Returns:	Node's width
	//
	public int NodeWidth
	{
		get { return ParentNode.Width; }
		// Assignments are ignored; the width follows the header label.
		set { }
	}
	
	//---------------------------------------------------------------------------
	//	Function:	Get and Set Node's Name
	//
	//	Purpose:	Node name is actually the Text that is drawn on the
    //              Node to represent itself
	//	Arguments:	
	//
	//	Returns:	
	//
	public string NodeName
	{
		get {if(ParentNode!= null)
                return ParentNode.Text;
            else
                return "";}
		set { if(ParentNode!= null) 
                    ParentNode.Text = value; }
	}
	#endregion

	//---------------------------------------------------------------------------
	//	Function:	AddChildNode
	//
	//	Purpose:	called whenever a new item is added to the node
    //              in turn it adds an item to the listview.
    //              Virtual function allowing derived class to take extended
    //              actions
	//	Arguments:	NodeName, IconName, RecType, Tip
	//
	//	Returns:	
	//
	public virtual void AddChildNode(String NodeName, string IconName, 
        object RecType, string TipText, bool bDeletable, bool bEditable)
	{
        Rectangle DrawRect;
        int nWidth, nHeight, xPos, yPos;
		// The first child creates the list and image list. Each child then adds two images: normal
		// at 2n, greyed at 2n+1. For example, the third child uses 4 and 5.
		if(ChildsListView == null)
		{
            DrawRect = new Rectangle ( ParentNode.Location,ParentNode.Size);
		    nWidth = DrawRect.Width ;
            // The list is as tall as the header plus ChildListHeight, e.g. 30 + 100 = 130.
            nHeight = DrawRect.Height + ChildListHeight;
		    xPos = DrawRect.Left;
		    yPos = DrawRect.Bottom;
            ImagesList = new ImageList();

            MainForm.SuspendLayout();
			ChildsListView = new NodesListView();
			ChildsListView.Visible = false;
			// Moved up one pixel so the list overlaps the header's bottom border line.
			ChildsListView.Location = new Point(xPos, yPos -1);
			ChildsListView.Size = new Size(nWidth, nHeight);
			ChildsListView.BorderStyle = BorderStyle.FixedSingle;
			ChildsListView.View = View.LargeIcon;
			ChildsListView.LargeImageList = ImagesList;
			ChildsListView.SmallImageList = ImagesList;
			ChildsListView.Font = new Font("Arial", 9);
			ChildsListView.Parent = MainForm;
            ChildsListView.MultiSelect = false;
            ChildsListView.FullRowSelect = true;
            ChildsListView.GridLines = true;
            ChildsListView.DoubleClick += new EventHandler(ChildsListView_DoubleClick);
            ChildsListView.OnShowInfoTipText += new NodesListView.ShowInfoTipText(ChildListView_ShowInfoTip);
            // Only the first child's bEditable sets LabelEdit for the whole list; later children's
            // flag is kept only in their ChildNodeInfo.
            ChildsListView.LabelEdit = bEditable;
            ChildsListView.AfterLabelEdit += new LabelEditEventHandler(ChildsListView_AfterLabelEdit);
            ChildsListView.KeyDown += new KeyEventHandler(ChildsListView_KeyDown);
            ChildsListView.AllowDrop = true;
            MainForm.ResumeLayout(false);
            ExpandKey.Visible = true;
            // Keeps the key drawn above the header label it overlaps.
            ExpandKey.BringToFront();
            ChildsListView.MouseDown += new MouseEventHandler(ChildsListView_MouseDown);
            ChildsListView.MouseMove += new MouseEventHandler(ChildsListView_MouseMove);
            ChildsListView.DragEnter += new DragEventHandler(ChildsListView_DragEnter);
        }
        Icon    child;
		// Loads from a file path and throws if it is missing, before anything is added, so both
		// lists stay in step.
		child = new Icon(IconName);
		ImagesList.Images.Add(child);
        Bitmap bm = child.ToBitmap();
        Graphics g = Graphics.FromImage(bm);
        // Draws the greyed version over the icon's own bitmap copy, which becomes the 2n+1 image.
        ControlPaint.DrawImageDisabled(g, bm, 0, 0, Color.DarkGray);
        ImagesList.Images.Add(bm);
        g.Dispose();
        ListViewItem childToDB = 
            new ListViewItem(NodeName, ImagesList.Images.Count - 2);
        childToDB.Tag = RecType;
        ChildsListView.Items.Add(childToDB);
        m_ChildInfoList.Add(new ChildNodeInfo(bEditable, bDeletable, TipText));
	}
    //---------------------------------------------------------------------------
    //	Function:	DisableChildNode
    //
    //	Purpose:	called whenever a child node needs to be enabled/Disabled
    //              i.e need to show user a dis-abled item
    //              Grayes out the child item if disabled.
    //  
    //	Arguments:	nodeName, option. true means item being diesabled
    //  
    //  
    //	Returns:	Nothing
    //
    public virtual void DisableChildNode(string nodeName, bool option)
    {
        if(ChildsListView != null)
        {
            for(int i=0;i<ChildsListView.Items.Count; ++i)
            {
                // Exact, case-sensitive match; only the first item with this text changes.
                if(ChildsListView.Items[i].Text.Equals(nodeName) )
                {
                    ListViewItem item = ChildsListView.Items[i];
                    ChildNodeInfo info = (ChildNodeInfo) m_ChildInfoList[i];
                    if(info != null)
                    {
                        info.Disable = option;
                        if(option)
                        {
                            // The item's own pair starts at the even index below its current
                            // image; the greyed image follows it.
                            item.ImageIndex = (item.ImageIndex / 2) * 2 + 1;
                            item.Font = new Font(item.Font.FontFamily, item.Font.Size, 
                                                    FontStyle.Italic);
                        }
                        else
                        {
                            item.ImageIndex = (item.ImageIndex / 2) * 2;
                            item.Font = new Font(item.Font.FontFamily, item.Font.Size, 
                                                    FontStyle.Regular);
                        }
                     break;
                    }
                }
            }
        }
    }
    public void DisableAllChildNodes(bool option)
    {
        // Here true enables and false disables the header and key, the opposite sense of
        // DisableChildNode. Requires a child list; with no items, nothing changes.
        for(int i=0;i<ChildsListView.Items.Count; ++i)
        {
            if(!option)
            {
                ParentNode.Enabled = false;
                ExpandKey.Enabled = false;
             }
            else
            {
                ParentNode.Enabled = true;
                ExpandKey.Enabled = true;
             }
        }
    }
    protected void ChildsListView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Variable to hold the current mouse position
        Point Mouse = new Point(e.X,e.Y);
        // Determine whether the mouse has been dragged from the point of the mouse
        // down, by comparing the original mouse down point to the current point.
        // The x and y tolerances provide a certain movement buffer
        if (Item != null)
            if ((e.Button == MouseButtons.Left) &&
                (System.Math.Abs(Mouse.X - startPoint.X) > 2) &&
                (System.Math.Abs(Mouse.Y - startPoint.Y) > 2))
        {
            // Create a drag-and-drop operation, passing the node
            // being dragged as the drag data
            ChildNodeInfo info = (ChildNodeInfo) m_ChildInfoList[Item.Index];
            // Disabled items cannot be dragged.
            if (info.Disable)
                return;
            Item.Selected = true;
            ((NodesListView)sender).DoDragDrop(Item.Tag, DragDropEffects.Move);
            // Clear the drag point and node to drag since we are done
            Item = null;
            this.startPoint = Point.Empty;
        }
    }
    protected void ChildsListView_DoubleClick(object sender, System.EventArgs e)
    {
        // With nothing selected, a double-click only selects the first item; the host is not told.
        if(((NodesListView)sender).SelectedItems.Count == 0)
        {
            if(((NodesListView)sender).SelectedItems.Count == 0)
            {
                if(((NodesListView)sender).Items.Count == 0)
                    return;
                ((NodesListView)sender).Items[0].Selected = true;
            }
            return;
        }
        ListViewItem item =  ((NodesListView)sender).SelectedItems[0];
        if (item == null)
            return;
        ChildNodeInfo info = (ChildNodeInfo) m_ChildInfoList[item.Index];
        // Disabled items are not reported to the host.
        if (info.Disable)
            return;
        MainForm.OnItemSelected( item.Tag, item.Index);
    }

    protected void ChildsListView_DragEnter(Object sender, DragEventArgs e)
    {
		// Every drag entering the list is accepted as a move.
		e.Effect = DragDropEffects.Move;
    } 
    //---------------------------------------------------------------------------
	//	Function:	SetChildNodeInfo
	//
	//	Purpose:	sets the attributes of a particular node
	//              let you update the Name, Tooltip, Update and Delete options
	//	Arguments:	NodeName, tip
	//
	//	Returns:	Nothing
	//
	public void SetChildNodeInfo(int Index, string NodeName, string szTooltip,
                                   bool bEditable, bool bDeletable)
	{
		// Checks only the item count; the info list is assumed to be the same length.
		if( (Index < 0) || Index >= ChildsListView.Items.Count)
			return;
		ChildsListView.Items[Index].Text = NodeName;
        ChildNodeInfo info = (ChildNodeInfo) m_ChildInfoList[Index];
        info.TipText = szTooltip;
        info.Editable = bEditable;
        info.Deletable = bDeletable;
	} 

	//---------------------------------------------------------------------------
	//	Function:	SetChildNodeTag
	//
	//	Purpose:	sets the Tag of a particular node
	//              Tag is usually used as the reference to calling application's
	//              attributes that are used by this application
	//	Arguments:	Index, Tag
	//
	//	Returns:	Nothing
	//
	public void SetChildNodeTag(int Index, object Tag)
	{
		if( (Index < 0) || Index >= ChildsListView.Items.Count)
			return;
		ChildsListView.Items[Index].Tag = Tag;
	} 
	
    public void SetItemBackColor ( Color BackColor)
	{
        if (ChildsListView == null)
            return;
        foreach(ListViewItem item in ChildsListView.Items)
        {
            item.BackColor = BackColor;
        }
    }	
	
    protected void ChildListView_ShowInfoTip(NodesListView sender, int Item)
    {
        int itemCount = m_ChildInfoList.Count;
        if (Item < 0 || Item >= itemCount)
            return;
        ChildNodeInfo info = (ChildNodeInfo) m_ChildInfoList[Item];
        // An empty tip leaves whatever tooltip text was set last on the list.
        if (info.TipText.Length > 0)
            m_ItemTip.SetToolTip(sender, info.TipText);
    }
	
    public void SetListStyle(View Style)
    {
        ChildsListView.View = Style;
    }
    #region Events
    protected void ChildsListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
    {
        try
        {
            // Label is null when the edit was cancelled or left unchanged.
            if (e.Label == null)
                return;
            // A name the host already has is refused, and the editor reopens so the user can
            // retry.
            if (MainForm.Check_Item_Name_Exist(e.Label))
            {
                e.CancelEdit = true;
                if (((NodesListView)sender).SelectedItems.Count == 0)
                    return;
                ListViewItem item = ((NodesListView)sender).SelectedItems[0];
                if (item == null)
                    return;
                item.BeginEdit();
            }
            else
                MainForm.OnItemLabelEdited(e.Item, e.Label);
        }
        catch ( Exception ex )
        {
            // Exceptions are written to the console and not rethrown, so the edit still ends.
            Console.WriteLine ( ex.Message );
        }
    }
    #endregion
    //---------------------------------------------------------------------------
	//	Function:	MoveNode
	//
	//	Purpose:	Moves the node. Usually called on OnSizeChanged() of the
    //              main Form object. 
	//              
	//	Arguments:	Draw RECT
	//
	//	Returns:	Nothing
	//
	public void MoveNode(Rectangle DrawRect)
	{
		ParentNode.Location = DrawRect.Location;
		ParentNode.Size = DrawRect.Size;
        Rectangle nodeRect = new Rectangle(DrawRect.Location, ParentNode.Size);
		// Here the key sits 30 px from the right; for a header at x 0 and 200 wide, that is x 170.
		ExpandKey.Location = new Point(nodeRect.Right - 30, nodeRect.Top + (nodeRect.Height - KeyWidth)/2);
		if(ChildsListView == null)
			return;
		if(ExpandKey.bExpanded)
		{
			// Same one-pixel overlap with the header as at creation.
			Point ListLocation = new Point(DrawRect.Location.X , ParentNode.Location.Y + ParentNode.Size.Height - 1);
			ChildsListView.Location = ListLocation;
			// The list takes the rect's size here, not header height plus ChildListHeight.
			ChildsListView.Size = DrawRect.Size;
            ChildsListView.Visible = true;
		}
		else
			ChildsListView.Visible = false;
    }
    protected void Rename_Click(object sender, System.EventArgs e)
    {
        if(((NodesListView)sender).SelectedItems.Count == 0)
            return;
        ListViewItem item =  ((NodesListView)sender).SelectedItems[0];
        ChildNodeInfo info   = (ChildNodeInfo) m_ChildInfoList[item.Index];
        // Requires both this item's Editable flag and LabelEdit on the list.
        if (item == null || info == null || !info.Editable)
            return;
        item.BeginEdit();
    }
    protected void Delete_Click(object sender, System.EventArgs e)
    {
        if(((NodesListView)sender).SelectedItems.Count == 0)
            return;
        ListViewItem item =  ((NodesListView)sender).SelectedItems[0];
        ChildNodeInfo info   = (ChildNodeInfo) m_ChildInfoList[item.Index];
        if(item == null || info == null || !info.Deletable)
            return;
        // Only notifies the host; nothing is removed here.
        MainForm.OnItemDelete(item.Index);
    }
    protected void ChildsListView_KeyDown(object sender, KeyEventArgs e)
    {
        // KeyData must match exactly, so Delete or F2 with a modifier is ignored.
        if(e.KeyData == Keys.Delete)
            Delete_Click(ChildsListView,null);
        else if(e.KeyData == Keys.F2)
            Rename_Click(ChildsListView,null);
    }
    private void Delete_Item_Click(object sender, System.EventArgs e)
    {
        Delete_Click(ChildsListView,null);
    }
    private void Rename_Item_Click(object sender, System.EventArgs e)
    {
        Rename_Click(ChildsListView,null);
    }

    #region Drag_Drop

    protected void ChildsListView_MouseDown ( object sender, MouseEventArgs e )
    {
        Point Pt = new Point(e.X, e.Y);
        // Get the Item that was clicked
        Item =  ((NodesListView)sender).GetItemAt(Pt.X, Pt.Y);
        if (Item != null)
        {
            // Verify that the drag was from the drag handle
            startPoint = Pt;
        }
	    return;
    }
    #endregion
    public void DeleteItemLabel ( int Index )
    {
        try
        {
            this.ChildsListView.Items [ Index ].Remove ( );
            // The item and its info go together. Images are not removed, so the image pairs no
            // longer follow item positions.
            this.m_ChildInfoList.RemoveAt ( Index );
            if ( this.ChildsListView.Items.Count == 0 )
                this.ChildsListView.Focus();
            else
            {
                if ( Index >= this.ChildsListView.Items.Count )
                    Index --;
                if( Index < 0 )
                    Index = 0 ;
         
                this.ChildsListView.Focus();
            }
        }
        catch ( Exception ex )
        {
            Console.WriteLine ( ex.Message );
        }
    }  
    public NodesListView ChildListView
    {
        get { return ChildsListView; }
        set 
        { 
            // Setting null also removes the current list from the form; a non-null list is not
            // added to the form.
            if(value == null)
                if(ChildsListView != null)
                    MainForm.Controls.Remove(ChildsListView);
            ChildsListView = value;
        }
    }
    public ImageList EnabledImagesList
    {
        get{ return ImagesList;}
    }
	//---------------------------------------------------------------------------
	//	Function:	SetChildNodeText
	//
	//	Purpose:	sets the Text and Tooltip of a particular node
	//              
	//	Arguments:	Index, NodeName, tip
	//
	//	Returns:	Nothing
	//
	public void SetChildNodeText(int Index, string NodeName, string szTooltip)
	{
		if( (Index < 0) || Index >= ChildsListView.Items.Count)
			return;
		ChildsListView.Items[Index].Text = NodeName;
        ChildNodeInfo info = (ChildNodeInfo) m_ChildInfoList[Index];
        info.TipText = szTooltip;

	} 

    public ParentLabel ControlNode
    {
        get { return ParentNode; }
    }
  }
  public class CustomNode : TreeNode
  {
    public CustomNode(BladeToolbox ParentForm, String NodeName, Rectangle DrawRect, 
        int Index):base(ParentForm, NodeName, DrawRect, Index)
	  {
	        // Makes the key match the derived header color.
	        ExpandKey.BackColor = NodeBackColor;
	  }
	  public override Color NodeBackColor
	  {
	      get 
	      {
	          return Color.FromArgb(156, 166, 66);
	      }
	      set
	      {
	          if(ParentNode != null)
                  ParentNode.BackColor = value;
              if(ParentNode != null)
                  this.ExpandKey.BackColor = value;
          }
	  }
  }
} 
