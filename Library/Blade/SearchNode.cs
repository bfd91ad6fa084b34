/*
 * A toolbox node whose dropdown panel holds a labelled search box above a results list. The
 * constructor builds these controls. Only when the base has no ChildsListView yet does it create
 * that dropdown below the parent node and route the results list's events to the base class's
 * child-list handlers. Typing in the box clears the images, results and child info, then calls
 * searchTextChanged so a subscriber can refill the list through AddChildNode. Each added item owns
 * two consecutive image slots, its icon and a grayed copy, which DisableChildNode switches
 * between.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Blade
{
    public class SearchNode : CustomNode
    {
        readonly Label searchLabel;

        readonly TextBox searchTextBox;
        readonly Panel searchTextPanel;

        //list for search results
        private NodesListView searchResultsList;

        public delegate void DgSearchTextChanged(string query);
        /// <summary>
        /// Subscriber that receives the query text; while it is null, typing leaves the current
        /// results untouched.
        /// </summary>
        public DgSearchTextChanged searchTextChanged;

        string labelName;

        public SearchNode(BladeToolbox ParentForm, string NodeName, Rectangle DrawRect, int Index, string labelName)
            : base(ParentForm, NodeName, DrawRect, Index)
        {
            searchLabel = new Label();
            searchLabel.Text = labelName;
            Font searchFont = new Font("Arial", 9.0f);
            searchLabel.Font = searchFont;

            Graphics graphics = searchLabel.CreateGraphics();
            // The layout width of int.MaxValue keeps the text on one line, so the label is sized
            // to the full text width, rounded up.
            searchLabel.Width = (int)Math.Ceiling(graphics.MeasureString(searchLabel.Text, searchFont, int.MaxValue).Width);
            graphics.Dispose();
            searchLabel.Height = searchFont.Height;
										
						searchLabel.Dock = DockStyle.Left;

            searchTextBox = new TextBox();
            searchTextBox.Height = (int)searchFont.Height;
            searchTextBox.Dock = DockStyle.Fill;

						searchTextBox.TextChanged += new System.EventHandler(searchTextBox_TextChanged);

            searchTextPanel = new Panel();
            // Only the height is set, to match the text box; the panel keeps its current width and
            // docking at the top stretches it.
            searchTextPanel.Size = new Size(searchTextPanel.Width, searchTextBox.Height);
            searchTextPanel.Dock = DockStyle.Top;
            searchTextPanel.Controls.Add(searchTextBox);
            searchTextPanel.Controls.Add(searchLabel);

            //Fill the search results
            searchResultsList = new NodesListView();
            searchResultsList.Dock = DockStyle.Fill;

            this.labelName = labelName;

            if (ChildsListView == null)
            {
                Rectangle NodeRect = new Rectangle(ParentNode.Location, ParentNode.Size);

                int width = NodeRect.Width;

                // Holds the parent's left edge and is used as the X coordinate of the dropdown.
                int top = NodeRect.Left;
                int bottom = NodeRect.Bottom;

                ImagesList = new ImageList();

                // Layout is suspended while the dropdown and its children are configured, and
                // resumed without forcing an immediate layout pass.
                MainForm.SuspendLayout();
                ChildsListView = new NodesListView();
                ChildsListView.Visible = false;
                // Y is one pixel above the parent's bottom edge, so the dropdown overlaps the node
                // by one pixel.
                ChildsListView.Location = new Point(top, bottom-1);
                ChildsListView.Size = new Size(width, 300);
                ChildsListView.BorderStyle = BorderStyle.FixedSingle;

                searchResultsList.View = View.LargeIcon;
                searchResultsList.LargeImageList = ImagesList;
                searchResultsList.SmallImageList = ImagesList;
                searchResultsList.Size = new Size(width, 300);
                Font arial = new Font("Arial", 9.0f);
                ChildsListView.Font = arial;
                searchResultsList.Font = arial;
                ChildsListView.Parent = MainForm;
                ChildsListView.MultiSelect = false;
                searchResultsList.MultiSelect = false;
                ChildsListView.FullRowSelect = true;
                searchResultsList.FullRowSelect = true;
                ChildsListView.GridLines = true;
                searchResultsList.GridLines = true;
                // The results list reuses the base class's child-list handlers for double-click,
                // tips, label edits, keys and drag.
                searchResultsList.DoubleClick += new System.EventHandler(ChildsListView_DoubleClick);
                searchResultsList.OnShowInfoTipText
                  += new NodesListView.ShowInfoTipText(ChildListView_ShowInfoTip);
                searchResultsList.AfterLabelEdit +=
                  new LabelEditEventHandler(ChildsListView_AfterLabelEdit);
                searchResultsList.KeyDown +=
                  new KeyEventHandler(ChildsListView_KeyDown);
                searchResultsList.AllowDrop = true;

                ChildsListView.Controls.Add(searchResultsList);
                ChildsListView.Controls.Add(searchTextPanel);

                MainForm.ResumeLayout(false);


                // The expand key becomes visible only once the dropdown exists.
                ExpandKey.Visible = true;

                searchResultsList.MouseDown +=
                  new MouseEventHandler(ChildsListView_MouseDown);
                searchResultsList.MouseMove +=
                  new MouseEventHandler(ChildsListView_MouseMove);
                searchResultsList.DragEnter +=
                  new DragEventHandler(ChildsListView_DragEnter);

            }

        }

        public override void AddChildNode(string NodeName, string IconName, object RecType, string TipText, bool bDeletable, bool bEditable)
        {
            // LabelEdit applies to the whole list, so the flag from the most recently added item
            // governs every item.
            searchResultsList.LabelEdit = bEditable;

            Icon icon = new Icon(IconName);
            ImagesList.Images.Add(icon);
            Bitmap img = icon.ToBitmap();
            Graphics g = Graphics.FromImage(img);
            // Draws the grayed rendering over the bitmap copy of the icon, which is then stored
            // right after the normal icon.
            ControlPaint.DrawImageDisabled(g, img, 0, 0, Color.DarkGray);
            ImagesList.Images.Add(img);
            g.Dispose();

            // Relies on images being added in pairs. For example, with two items already listed,
            // the new item uses image 4 and its grayed copy is image 5.
            ListViewItem NewNode = new ListViewItem(NodeName, searchResultsList.Items.Count * 2);
            NewNode.Tag = RecType;
            searchResultsList.Items.Add(NewNode);
            // Child info is kept at the same index as its list item, which DisableChildNode
            // depends on.
            m_ChildInfoList.Add(new ChildNodeInfo(bEditable, bDeletable, TipText));
        }

				public void searchTextBox_TextChanged(object sender, EventArgs e){
					if(this.searchTextChanged != null){
						// Clearing images, items and child info together keeps the item index,
						// image pair and info entry aligned.
						ImagesList.Images.Clear();
						searchResultsList.Items.Clear();
						m_ChildInfoList.Clear();
						this.searchTextChanged(this.searchTextBox.Text);
					}
				}

				public NodesListView SearchResultsList{
         get{
					 return this.searchResultsList;
				 }
        }
        
        public TextBox SearchBox{
          get{
            return this.searchTextBox;
          }
        }
        
   			public override void DisableChildNode(string nodeName, bool option){
          if(searchResultsList != null){
						// Linear scan by exact item text; only the first match with non-null info
						// is changed.
						for (int i=0; i<searchResultsList.Items.Count; i++){
							if (searchResultsList.Items[i].Text.Equals(nodeName)){
								ListViewItem li = searchResultsList.Items[i];
								ChildNodeInfo ci = (ChildNodeInfo)m_ChildInfoList[i];
								if (ci!=null)
								{
									ci.Disable = option;
									if (option) {
										// Odd slot i*2+1 is the grayed copy added for this item;
										// the even slot i*2 is its normal icon.
										li.ImageIndex = i*2+1;
										li.Font = new Font(li.Font.FontFamily, li.Font.Size, FontStyle.Italic);
									} else {
										li.ImageIndex = i*2;
										li.Font = new Font(li.Font.FontFamily, li.Font.Size, FontStyle.Regular);
									}
									break;
								}
							}
						}
        	}
        }
        
			 
    }   // class SearchNode

} //namespace Blade
