/*
 * Builds five kinds of form controls (list, weight display, soft key box, picture box and combo)
 * from a DataSet that describes a form's layout, using nControl as the row index into the
 * per-control tables. Each builder reads an optional label, position and size as percentages and
 * turns them into pixels against m_pControlPanel.Width and either m_pControlPanel.Height or
 * m_nPanelHeight. It stores the raw percentages on the control, loads got-focus and lost-focus
 * event arguments, and reads the refresh condition and action. It then subscribes the form's own
 * handlers. The soft key box instead reads row 0 of its own tables, and the combo reads its
 * selection-change event row by m_nComboCount. Every builder returns false as soon as any step
 * throws, leaving the control partly configured, and returns true otherwise.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Data.OleDb;

namespace Blade
{
	/// <summary>
	/// Provides overridable class for Blade Forms
	/// </summary>
	public partial class BladeForm
	{
		/// <summary>
		/// to create the list control
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="nControl"></param>
		/// <param name="ctrlList"></param>
		/// <returns></returns>
		private bool CreateListControl(DataSet dataSet, int nControl, ref BladeListCtrl ctrlList)
		{
            // clocation is shared by the label and the list control, so a non-positive x2 or y2
            // leaves the control at the label's coordinate. For example, x1=10 and x2=0 on a
            // 500-pixel-wide panel puts the control at X=50; with no label it stays at 0.
            System.Drawing.Point clocation = new System.Drawing.Point();
            System.Drawing.Size sz = new System.Drawing.Size();

            // A missing table or column, a non-numeric text or a bad boolean anywhere in this
            // block lands in the outer catch and returns false, with ctrlList holding whatever was
            // set before the failure.
            try
            {
                // The parent form is attached first, before any property of the control is set.
                ctrlList.SetParentForm(this);
                // The label cell holds a numeric text id for GetMultilingualText; an empty cell
                // means the control gets no label at all.
                string strLabel = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();

                if (strLabel.Length > 0)
                {
                    Label lblCtrl = new Label();
                    lblCtrl.Text = GetMultilingualText(Convert.ToInt32(strLabel));

                    int nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
                    // Positions are percentages of the panel with integer truncation: x1=25 on an
                    // 800-pixel panel gives 25*800/100 = 200. Zero or a negative value leaves the
                    // coordinate at 0.
                    if (nPos > 0) clocation.X = (nPos * m_pControlPanel.Width) / 100;

                    nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
                    // The label's vertical position is taken as a percentage of m_nPanelHeight,
                    // not of the panel's Height property.
                    if (nPos > 0) clocation.Y = (nPos * m_nPanelHeight) / 100;

                    lblCtrl.Location = clocation;
                    lblCtrl.TextAlign = ContentAlignment.MiddleLeft;

                    // The label keeps its current width and gains 5 pixels of height.
                    lblCtrl.Size = new System.Drawing.Size(lblCtrl.Width, lblCtrl.Height + 5);
                    lblCtrl.Font = m_LabelFont;

                    // The label is only handed to the control as LabelBuddy; it is not added to
                    // the panel here.
                    ctrlList.LabelBuddy = lblCtrl;
                }

                DataTable dt = dataSet.Tables["attributes"];
                // The font is applied before the size is worked out, because the height fallback
                // below uses ctrlList.Font.Height.
                Font ctrlFont = GetFont(dt, nControl);
                ctrlList.Font = ctrlFont;

                //position control relative to top control
                int nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
                // x2 overwrites the X taken from x1 only when it is positive.
                if (nPos2 > 0) clocation.X = (nPos2 * m_pControlPanel.Width) / 100;
                // The raw percentage is stored even when it is zero or negative, while the pixel
                // value was only changed for positive input.
                ctrlList.PercentX = nPos2;

                nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
                // For the list control the vertical percentage is taken of m_pControlPanel.Height,
                // whereas the label above used m_nPanelHeight.
                if (nPos2 > 0) clocation.Y = (nPos2 * m_pControlPanel.Height) / 100;
                ctrlList.PercentY = nPos2;

                ctrlList.Location = clocation;

                string strLength = dataSet.Tables["size"].Rows[nControl]["width"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                // A non-positive width leaves sz.Width at 0.
                if (nPos2 > 0)
                    sz.Width = (nPos2 * m_pControlPanel.Width) / 100;
                ctrlList.PercentWidth = nPos2;

                strLength = dataSet.Tables["size"].Rows[nControl]["height"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                if (nPos2 > 0)
                    sz.Height = (nPos2 * m_pControlPanel.Height) / 100;
                else
                    sz.Height = ctrlList.Font.Height + 2; 
                
                ctrlList.PercentHeight = nPos2;
                ctrlList.Size = sz;

                // The foreground colour defaults to the panel's colour; a non-empty color cell is
                // parsed by FormUtils.GetColor instead.
                System.Drawing.Color ctrlColor = m_pControlPanel.ForeColor;
                strLength = dt.Rows[nControl]["color"].ToString();

                if (strLength.Length > 0)
                    ctrlColor = FormUtils.GetColor(strLength);

                ctrlList.ForeColor = ctrlColor;

                strLength = dt.Rows[nControl]["border"].ToString();

                if (strLength.Length > 0)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case; any other text
                    // throws and the method returns false.
                    bool blnBorder = Convert.ToBoolean(strLength);

                    // A false value leaves the BorderStyle the control already had.
                    if (blnBorder)
                        ctrlList.BorderStyle = BorderStyle.FixedSingle;
                }

                strLength = dt.Rows[nControl]["sort"].ToString();

                if (strLength.Length > 0)
                    ctrlList.SortAllowed = Convert.ToBoolean(strLength);

                // An empty rowcount leaves MaxRows at whatever the control already holds.
                strLength = dt.Rows[nControl]["rowcount"].ToString();

                if (strLength.Length > 0 )
                {
                    nPos2 = Convert.ToInt32(strLength);
                    ctrlList.MaxRows = nPos2;
                }


                strLength = dt.Rows[nControl]["border"].ToString();

                if (strLength.Length > 0)
                {
                    bool blnBorder = Convert.ToBoolean(strLength);

                    if (blnBorder)
                        ctrlList.BorderStyle = BorderStyle.FixedSingle;
                }

                strLength = dt.Rows[nControl]["query"].ToString();

                if (strLength.Length > 0)
                {
                    // Parameter placeholders in the query are substituted before it is stored on
                    // the control.
                    ReplaceParameters(ref strLength, 0);
                    ctrlList.Query = strLength;
                }

                // Both focus arguments stay null when their table is absent from the DataSet.
                ControlEventArgs evtGotFocus=null,evtLostFocus=null;

                DataTable dtEvent = dataSet.Tables["OnGotFocus"];

                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtGotFocus);

                ctrlList.GotFocusArgs = evtGotFocus;

                dtEvent = dataSet.Tables["OnLostFocus"];

                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtLostFocus);

                ctrlList.LostFocusArgs = evtLostFocus;
			
                // Every row of the Column table is a candidate column for this list; the loop does
                // not filter by nControl.
                DataTable table = dataSet.Tables["Column"];
                int nCount = 0;

                if (table == null)
                {
                    nCount = 0;
                }
                else
                    nCount = table.Rows.Count;

                for (int i = 0; i < nCount; i++)
                {
                    BladeColumnHeader columnHeader = new BladeColumnHeader();

                    strLength = table.Rows[i]["Label"].ToString();

                    // A row with an empty Label is skipped entirely, and no header is added for
                    // it.
                    if (strLength.Length > 0 )
                    {
                        columnHeader.Text = GetMultilingualText(Convert.ToInt32(strLength));
                        strLength = (string)table.Rows[i]["Align"].ToString();
                        columnHeader.TextAlign = FormUtils.GetTextAlignment(strLength);
                        // Column widths are percentages of the panel width: 30 on a 600-pixel
                        // panel gives 180 pixels. A non-positive value leaves the header's default
                        // width.
                        nPos2 = Convert.ToInt32(table.Rows[i]["Width"].ToString());                
                        columnHeader.PercentWidth = nPos2;
                        if (nPos2 > 0)
                            columnHeader.Width = (nPos2 * m_pControlPanel.Width) / 100;
                        // A failure while reading the remaining column fields is only written to
                        // the console. The header is still added with the fields set before the
                        // failure.
                        try
                        {
                            strLength = (string)table.Rows[i]["DisplayTag"].ToString();
                            columnHeader.DisplayTag = Convert.ToBoolean(strLength);
                            strLength = (string)table.Rows[i]["SharedVariable"].ToString();
                            ReplaceParameters(ref strLength, 0);	
                            columnHeader.SharedVariable =  strLength;
                            strLength = (string)table.Rows[i][constColNameNode].ToString();
                            columnHeader.Name = strLength;
                            strLength = (string)table.Rows[i]["DataType"].ToString();
                            columnHeader.Type     =  strLength;
                            strLength = (string)table.Rows[i]["DataBeginPos"].ToString();

                            // An empty DataBeginPos means the data starts at position 0.
                            if (strLength.Length > 0)
                                columnHeader.DataStartPos = Convert.ToInt32(strLength); 
                            else
                                columnHeader.DataStartPos = 0;

                            strLength = (string)table.Rows[i]["Parameter"].ToString();
                            columnHeader.Parameter  =  strLength;
                            strLength = (string)table.Rows[i]["MustEntry"].ToString();
                            // MustEntry must hold boolean text; an empty cell throws here and
                            // drops into the inner catch.
                            columnHeader.MustEntry  = Convert.ToBoolean(strLength);	
                            
                            strLength = (string)table.Rows[i]["DisplayCondition"].ToString();
                            string sCondition = strLength;
                            if (sCondition.Length > 0)
                            {
                                // A DisplayCondition that CheckVariableCondition rejects skips the
                                // Add below, so that column is left out of the list.
                                if (!CheckVariableCondition(sCondition)) continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("BladeForm CreateListControl " + ex.Message);
                        }
                        ctrlList.Columns.Add(columnHeader);
                    }
                }

                // Without a refresh table, both Condition and Action stay empty strings.
                DataTable tableTimer = dataSet.Tables["refresh"];
                string strCondition = "";
                string strAction = "";

                if (tableTimer != null)
                {
                    GetConditionAction(tableTimer, nControl, ref strCondition, ref strAction);
                    // Only the condition goes through parameter replacement; the action is stored
                    // as read.
                    ReplaceParameters(ref strCondition, 0);
                }

                ctrlList.Action = strAction;
                ctrlList.Condition = strCondition;

                //Read menu details

                DataTable tblControl = dataSet.Tables["MenuItem"];

                if (tblControl != null)
                {
                    int nMenuCount = tblControl.Rows.Count;

                    if (nMenuCount > 0)
                    {
                        // A context menu is built only when the MenuItem table exists and has
                        // rows. Every row of that table becomes an item, and nControl is not used
                        // to filter them.
                        ContextMenu menuControl = new ContextMenu();
                        ButtonEventArgs[] events = new ButtonEventArgs[nMenuCount];

                        for (int i = 0; i < nMenuCount; i++)
                        {
                            strLength = (string)tblControl.Rows[i]["Text"].ToString();

                            MenuItem	menuItem;
                            // The menu Text cell is a numeric text id; non-numeric text throws and
                            // makes the whole method return false.
                            string strMenuText = GetMultilingualText(Convert.ToInt32(strLength));
                            menuItem = new MenuItem(strMenuText);
                            // Item i and events[i] are filled in the same iteration, so the menu
                            // items and the event array line up by index.
                            menuItem.Index = i;
                            // Every item shares the same click handler.
                            menuItem.Click += new System.EventHandler(this.menuItem_ListControl_Click);

                            // Each menu event carries the form, function and CallOrder texts from
                            // its row, and the Id is assigned afterwards.
                            events[i] = new ButtonEventArgs(tblControl.Rows[i][constColNameForm].ToString(), 
                                                                tblControl.Rows[i][constColNameFunction].ToString(), 
                                                                tblControl.Rows[i]["CallOrder"].ToString());
                            events[i].ID = tblControl.Rows[i]["Id"].ToString();				
                            menuControl.MenuItems.Add(menuItem);
                        }

                        ctrlList.MenuEvents = events;
                        ctrlList.ContextMenu = menuControl;
                    }
                }

                // The handlers are subscribed last, so they are attached only when every step
                // above succeeded.
                ctrlList.OnParameterValueChange +=new BladeListCtrl.ParameterValueChange(ctrlList_OnParameterValueChange);
                ctrlList.OnButtonEvent += new BladeListCtrl.ButtonEventsHandler(this.OnButtonClick);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
		}

		/// <summary>
		/// to create the weight control
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="nControl"></param>
		/// <param name="bladeWeightDis"></param>
		/// <returns></returns>
		private bool CreateWeightDisplayControl(DataSet dataSet, int nControl, ref BladeWeightDisplayCtrl  bladeWeightDis)
		{
            // The label uses clocation and the control uses controlPos, so a non-positive x2 or y2
            // puts the control at 0 rather than at the label's position.
            System.Drawing.Point clocation = new System.Drawing.Point();
            System.Drawing.Point controlPos = new System.Drawing.Point();
            System.Drawing.Size size = new System.Drawing.Size();

            // SetParentForm and InitKeys run outside the try block, so an exception from them is
            // not turned into a false result.
            bladeWeightDis.SetParentForm(this);
            bladeWeightDis.InitKeys();
            

            try
            {
                string strLabel = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();

                if (strLabel.Length > 0)
                {
                    Label lblCtrl = new Label();
                    lblCtrl.Text = GetMultilingualText(Convert.ToInt32(strLabel));

                    int nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
                    if (nPos > 0) clocation.X = (nPos * m_pControlPanel.Width) / 100;
                    // Only the label's horizontal percentage is stored; y1 is used for placement
                    // but not kept.
                    bladeWeightDis.PercentLabelX = nPos;

                    nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
                    if (nPos > 0) clocation.Y = (nPos * m_nPanelHeight) / 100;

                    lblCtrl.Location = clocation;
                    lblCtrl.TextAlign = ContentAlignment.MiddleLeft;

                    lblCtrl.Size = new System.Drawing.Size(lblCtrl.Width, lblCtrl.Height + 5);
                    lblCtrl.Font = m_LabelFont;

                    bladeWeightDis.LabelBuddy = lblCtrl;
                }
                
                // dt is read here and used later for the enabled flag.
                DataTable dt = dataSet.Tables["attributes"];

                //position control relative to top control
                int nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
                if (nPos2 > 0) controlPos.X = (nPos2 * m_pControlPanel.Width) / 100;
                bladeWeightDis.PercentX = nPos2;

                nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
                // The control's vertical position here uses m_nPanelHeight, as the label does.
                if (nPos2 > 0) controlPos.Y = (nPos2 * m_nPanelHeight) / 100;

                bladeWeightDis.Location = controlPos;

                string strLength = dataSet.Tables["size"].Rows[nControl]["width"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                if (nPos2 > 0)
                    size.Width = (nPos2 * m_pControlPanel.Width) / 100;

                bladeWeightDis.PercentWidth = nPos2;

                strLength = dataSet.Tables["size"].Rows[nControl]["height"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                if (nPos2 > 0)
                    size.Height = (nPos2 * m_nPanelHeight) / 100;
                else
                    size.Height = bladeWeightDis.Font.Height;

                bladeWeightDis.Size = size;

                ControlEventArgs evtGotFocus=null,evtLostFocus=null;

                DataTable dtEvent = dataSet.Tables["OnGotFocus"];

                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtGotFocus);

                bladeWeightDis.GotFocusArgs = evtGotFocus;

                dtEvent = dataSet.Tables["OnLostFocus"];

                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtLostFocus);

                bladeWeightDis.LostFocusArgs = evtLostFocus;

                strLength = dt.Rows[nControl]["enabled"].ToString();

                // An empty enabled cell leaves Enabled unchanged.
                if (strLength.Length > 0)
                    bladeWeightDis.Enabled = Convert.ToBoolean(strLength);
						
                DataTable tableTimer = dataSet.Tables["refresh"];
                string strCondition = "";
                string strAction = "";
                GetConditionAction(tableTimer, nControl, ref strCondition, ref strAction);
                // The condition gets parameter replacement and the action is stored as read, as in
                // the other builders.
                ReplaceParameters(ref strCondition, 0);
                bladeWeightDis.Action = strAction;
                bladeWeightDis.Condition = strCondition;
                bladeWeightDis.OnControlEvent +=new BladeWeightDisplayCtrl.ControlEvent(OnControlEvent);
                // Weight time-out events are routed to their own form handler, separate from the
                // general control event.
                bladeWeightDis.OnWeightTimeOutEvent +=new BladeWeightDisplayCtrl.WeightTimeOutEvent(bladeWeightDis_OnWeightTimeOutEvent);
            }
            catch (Exception)
            {
                return false;
            }
            
            return true;
		}

              
		/// <summary>
		/// Creates a control for soft key sets.
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="nControl"></param>
		/// <param name="bladeSoftKeyBox"></param>
		/// <returns></returns>
		private bool CreateSoftKeyBox(DataSet dataSet, int nControl, ref BladeSoftKeyBox bladeSoftKeyBox)
		{
            // Geometry comes only from row 0 of the SourceKeys and SoftKeys tables; nControl is
            // not read in this method.
            System.Drawing.Point clocation = new System.Drawing.Point();
            System.Drawing.Size sz = new System.Drawing.Size();


            try
            {
                DataTable tableSource = dataSet.Tables["SourceKeys"];

                // The source file path is the product directory, a backslash and the file cell,
                // joined as text.
                bladeSoftKeyBox.SourceFile = m_sProductDir +"\\"+ tableSource.Rows[0]["file"].ToString();
                bladeSoftKeyBox.IconPath = m_sIconDir;  // icon path
			
                string strSourceType = tableSource.Rows[0]["type"].ToString();
			
                bladeSoftKeyBox.SetParentForm(this);
                // The handler is subscribed before the type checks, so it stays attached even when
                // a later check throws and false is returned.
                bladeSoftKeyBox.OnCheckPacCondition+= new BladeSoftKeyBox.CheckPacCondition(bladeSoftKeyBox_OnCheckPacCondition);
                
                // The comparison ignores case; any source type other than "listcontrol" aborts
                // creation through the catch.
                if (String.Compare(strSourceType, "listcontrol", true) != 0)
                    throw new Exception("Invalid source control type");

                
                // A header-less ListView is built here, sized from the source row, and handed to
                // LoadSourceControl once its position and size are set.
                ListView ctrlSourceControl = new ListView();   // source control
                ctrlSourceControl.HeaderStyle = ColumnHeaderStyle.None;

                // The cell object is converted directly, so an empty or null cell throws and the
                // method returns false. The destination fields below check for empty text first
                // instead.
                int nPos = Convert.ToInt32(tableSource.Rows[0]["x1"]);
                if (nPos > 0) clocation.X = (nPos * m_pControlPanel.Width) / 100;
                bladeSoftKeyBox.SourcePercentX = nPos;

                nPos = Convert.ToInt32(tableSource.Rows[0]["y1"]);
                if (nPos > 0) clocation.Y = (nPos * m_nPanelHeight) / 100;
                ctrlSourceControl.Location = clocation;
                
                nPos = Convert.ToInt32(tableSource.Rows[0]["width"]);
                if (nPos > 0) sz.Width = (nPos * m_pControlPanel.Width) / 100;
                bladeSoftKeyBox.SourcePercentWidth = nPos;
                

                nPos = Convert.ToInt32(tableSource.Rows[0]["height"]);
                // The source list's height is a percentage of m_nPanelHeight, e.g. 40 of a
                // 500-pixel height gives 200.
                if (nPos > 0) sz.Height = (nPos * m_nPanelHeight) / 100;                
                ctrlSourceControl.Size = sz;

                bladeSoftKeyBox.DefaultImage = tableSource.Rows[0]["defaultimg"].ToString();
                bladeSoftKeyBox.IconPath = m_sIconDir;	// icon path
                bladeSoftKeyBox.LoadSourceControl(ctrlSourceControl);

                //Destination control

                DataTable tableDestination = dataSet.Tables["SoftKeys"];

                string strDestinationType =	tableDestination.Rows[0]["type"].ToString();

                // The destination must be of type "button", compared ignoring case.
                if (String.Compare(strDestinationType, "button", true) != 0)
                    throw new Exception("Invalid destination type");

                strDestinationType = tableDestination.Rows[0]["count"].ToString();

                // An empty count leaves SoftKeyCount at the box's existing value.
                if (strDestinationType.Length > 0)
                    bladeSoftKeyBox.SoftKeyCount = Convert.ToInt32(strDestinationType);

                Point posStart;
                posStart = new Point();
                Size szButton;
                szButton = new Size();
                Size szDiff;
                szDiff = new Size();

                // y and nY are reused for three pairs (start X/Y, key width/height,
                // horizontal/vertical gap) and reset to 0 between pairs, so an empty cell yields
                // 0.
                int y = 0, nY = 0;
                strDestinationType = tableDestination.Rows[0]["x2"].ToString();
                
                if (strDestinationType.Length > 0)
                    y = Convert.ToInt32(strDestinationType);

                bladeSoftKeyBox.SoftKeyPercentX = y;


                strDestinationType = tableDestination.Rows[0]["y2"].ToString();

                if (strDestinationType.Length > 0)
                    nY = Convert.ToInt32(strDestinationType);

                // The start point is in pixels: x2=10 on a 600-pixel-wide panel gives X=60.
                // Non-positive values leave 0.
                if (y > 0) posStart.X = (y * m_pControlPanel.Width) / 100;
                if (nY > 0) posStart.Y = (nY * m_nPanelHeight) / 100;

                bladeSoftKeyBox.SoftKeyStartPoint = posStart;
                y = 0; nY = 0;

                strDestinationType = tableDestination.Rows[0]["keywidth"].ToString();

                if (strDestinationType.Length > 0)
                    y = Convert.ToInt32(strDestinationType);

                bladeSoftKeyBox.PercentKeyWidth = y;
                strDestinationType = tableDestination.Rows[0]["keyheight"].ToString();

                if (strDestinationType.Length > 0)
                    nY = Convert.ToInt32(strDestinationType);
                
                // keywidth=20 on a 600-pixel panel gives 120-pixel-wide keys; keyheight is taken
                // of m_nPanelHeight.
                if (y > 0) szButton.Width = (y * m_pControlPanel.Width) / 100;
                if (nY > 0) szButton.Height = (nY * m_nPanelHeight) / 100;               

                bladeSoftKeyBox.SoftKeySize = szButton;
                y = 0; nY = 0;

                strDestinationType = tableDestination.Rows[0]["keyhorzdiff"].ToString();

                if (strDestinationType.Length > 0)
                    y = Convert.ToInt32(strDestinationType);

                bladeSoftKeyBox.PercentHorizDiff = y;

                strDestinationType = tableDestination.Rows[0]["keyvertdiff"].ToString();

                if (strDestinationType.Length > 0)
                    nY = Convert.ToInt32(strDestinationType);

                // The gaps between keys are converted the same way as the key size, horizontally
                // against the panel width and vertically against m_nPanelHeight.
                if (y > 0) szDiff.Width = (y * m_pControlPanel.Width) / 100;
                if (nY > 0) szDiff.Height = (nY * m_nPanelHeight) / 100;

                bladeSoftKeyBox.SoftKeyDiff = szDiff;
                strDestinationType = tableDestination.Rows[0]["sharedvar"].ToString();
                bladeSoftKeyBox.SoftKeySharedVariable = strDestinationType;
                strDestinationType = tableDestination.Rows[0]["indexbased"].ToString();
                // indexbased has no empty-text check, so an empty or non-boolean cell throws and
                // the method returns false.
                bladeSoftKeyBox.IndexBased = Convert.ToBoolean(strDestinationType);
                strDestinationType = tableDestination.Rows[0]["startpos"].ToString();

                if (strDestinationType.Length > 0)
                    bladeSoftKeyBox.SoftKeySharedVariableStartPos = Convert.ToInt32(strDestinationType);

				// CreateSoftKeys is called only after every count, size, gap and shared-variable
				// property above has been assigned.
				bladeSoftKeyBox.CreateSoftKeys();
                
                bladeSoftKeyBox.OnControlEvent += new BladeSoftKeyBox.ControlEvent(OnControlEvent);
                bladeSoftKeyBox.OnButtonClick +=new BladeSoftKeyBox.ButtonClickEvent(this.OnButtonClick);
            }
            catch (Exception ex)
            {
                // The failure reason is written to the console before returning false.
                Console.WriteLine("BladeForm CreateSoftKeyBox " + ex.Message);
                return false;
            }

            return true;
		}

		/// <summary>
		/// to create the picture box
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="nControl"></param>
		/// <param name="bladePicBox"></param>
		/// <returns></returns>
		private bool CreatePictureBox(DataSet dataSet, int nControl, ref BladePictureBox bladePicBox)
		{
            // clocation places the label and controlPos places the picture box, so the two
            // positions are independent.
            System.Drawing.Point clocation = new System.Drawing.Point();
            System.Drawing.Point controlPos = new System.Drawing.Point();
            System.Drawing.Size size = new System.Drawing.Size();

            try
            {
                string strLabel = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();

                if (strLabel.Length > 0)
                {
                    Label lblCtrl = new Label();
                    lblCtrl.Text = GetMultilingualText(Convert.ToInt32(strLabel));

                    int nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
                    if (nPos > 0) clocation.X = (nPos * m_pControlPanel.Width) / 100;
                    // Only the label's horizontal percentage is kept on the picture box.
                    bladePicBox.PercentLabelX = nPos;

                    nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
                    if (nPos > 0) clocation.Y = (nPos * m_nPanelHeight) / 100;
                    lblCtrl.Location = clocation;
                    lblCtrl.TextAlign = ContentAlignment.MiddleLeft;

                    lblCtrl.Size = new System.Drawing.Size(lblCtrl.Width, lblCtrl.Height + 5);
                    lblCtrl.Font = m_LabelFont;

                    bladePicBox.LabelBuddy = lblCtrl;
                }
                
                int nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
                if (nPos2 > 0) controlPos.X = (nPos2 * m_pControlPanel.Width) / 100;
                bladePicBox.PercentX = nPos2;

                nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
                if (nPos2 > 0) controlPos.Y = (nPos2 * m_nPanelHeight) / 100;

                bladePicBox.Location = controlPos;

                string strLength = dataSet.Tables["size"].Rows[nControl]["width"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                if (nPos2 > 0)
                    size.Width = (nPos2 * m_pControlPanel.Width) / 100;

                bladePicBox.PercentWidth = nPos2;

                strLength = dataSet.Tables["size"].Rows[nControl]["height"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                if (nPos2 > 0)
                    size.Height = (nPos2 * m_nPanelHeight) / 100;
                else
                    size.Height = bladePicBox.Font.Height;

                bladePicBox.Size = size;
                // The foreground colour defaults to the panel's colour unless the attributes row
                // gives one.
                System.Drawing.Color ctrlColor = m_pControlPanel.ForeColor;
                DataTable dt = dataSet.Tables["attributes"];
                strLength = dt.Rows[nControl]["color"].ToString();

                if (strLength.Length > 0)
                    ctrlColor = FormUtils.GetColor(strLength);

                bladePicBox.ForeColor = ctrlColor;


                ControlEventArgs evtGotFocus=null,evtLostFocus=null;

                DataTable dtEvent = dataSet.Tables["OnGotFocus"];

                // A missing focus table leaves the corresponding argument null.
                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtGotFocus);

                bladePicBox.GotFocusArgs = evtGotFocus;

                dtEvent = dataSet.Tables["OnLostFocus"];

                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtLostFocus);

                bladePicBox.LostFocusArgs = evtLostFocus; 
			
                strLength = dt.Rows[nControl]["border"].ToString();

                if (strLength.Length > 0)
                {
                    // A non-boolean border cell throws and the method returns false.
                    bool blnBorder = Convert.ToBoolean(strLength);

                    if (blnBorder)
                        bladePicBox.BorderStyle = BorderStyle.FixedSingle;
                }
						
                DataTable tableTimer = dataSet.Tables["refresh"];
                string strCondition = "";
                string strAction = "";
                // The refresh table is passed on as-is, and the condition then gets parameter
                // replacement before both values are stored.
                GetConditionAction(tableTimer, nControl, ref strCondition, ref strAction);
                ReplaceParameters(ref strCondition, 0);
                bladePicBox.Action = strAction;
                bladePicBox.Condition = strCondition;
                bladePicBox.OnControlEvent +=new BladePictureBox.ControlEvent(OnControlEvent);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
		}
		
		/// <summary>
		/// to create the combo control
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="nControl"></param>
		/// <param name="bladeCombo"></param>
		/// <returns></returns>
		private bool CreateCombo(DataSet dataSet, int nControl, ref BladeComboBox bladeCombo)
		{
            System.Drawing.Point clocation = new System.Drawing.Point();
            System.Drawing.Point controlPos = new System.Drawing.Point();
            System.Drawing.Size size = new System.Drawing.Size();

            // The parent form is set outside the try block, so a failure there is not turned into
            // a false result.
            bladeCombo.SetParentForm(this);

            try
            {
                DataTable dt = dataSet.Tables["attributes"];
                // The font is applied before sizing because the height fallback below reads
                // bladeCombo.Font.Height.
                Font ctrlFont = GetFont(dt, nControl);
                bladeCombo.Font = ctrlFont;
                string strLabel = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();

                if (strLabel.Length > 0)
                {
                    Label lblCtrl = new Label();
                    lblCtrl.Text = GetMultilingualText(Convert.ToInt32(strLabel));

                    int nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
                    if (nPos > 0) clocation.X = (nPos * m_pControlPanel.Width) / 100;
                    // Only the label's horizontal percentage is stored.
                    bladeCombo.PercentLabelX = nPos;

                    nPos = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
                    if (nPos > 0) clocation.Y = (nPos * m_nPanelHeight) / 100;

                    lblCtrl.Location = clocation;
                    lblCtrl.TextAlign = ContentAlignment.MiddleLeft;

                    lblCtrl.Size = new System.Drawing.Size(lblCtrl.Width, lblCtrl.Height + 5);
                    lblCtrl.Font = m_LabelFont;

                    bladeCombo.LabelBuddy = lblCtrl;
                }


                //position control relative to top control
                int nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
                if (nPos2 > 0) controlPos.X = (nPos2 * m_pControlPanel.Width) / 100;
                bladeCombo.PercentX = nPos2;

                nPos2 = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
                if (nPos2 > 0) controlPos.Y = (nPos2 * m_nPanelHeight) / 100;
                // A non-positive x2 or y2 leaves the combo at 0 on that axis, independent of the
                // label.
                bladeCombo.Location = controlPos;

                string strLength = dataSet.Tables["size"].Rows[nControl]["width"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                if (nPos2 > 0)
                    size.Width = (nPos2 * m_pControlPanel.Width) / 100;

                bladeCombo.PercentWidth = nPos2;

                strLength = dataSet.Tables["size"].Rows[nControl]["height"].ToString();
                nPos2 = Convert.ToInt32(strLength);

                if (nPos2 > 0)
                    size.Height = (nPos2 * m_nPanelHeight) / 100;
                else
                    size.Height = bladeCombo.Font.Height;

                bladeCombo.Size = size;
                System.Drawing.Color ctrlColor = m_pControlPanel.ForeColor;
                strLength = dt.Rows[nControl]["color"].ToString();

                if (strLength.Length > 0)
                    ctrlColor = FormUtils.GetColor(strLength);

                // An empty enabled cell leaves Enabled unchanged; a non-boolean value throws and
                // returns false.
                strLength = dt.Rows[nControl]["enabled"].ToString();

                if (strLength.Length > 0)
                    bladeCombo.Enabled = Convert.ToBoolean(strLength);

                // The colour is applied after the enabled flag, and falls back to the panel's
                // foreground colour.
                bladeCombo.ForeColor = ctrlColor;


                ControlEventArgs evtGotFocus=null,evtLostFocus=null;

                DataTable dtEvent = dataSet.Tables["OnGotFocus"];

                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtGotFocus);

                bladeCombo.GotFocusArgs = evtGotFocus;

                dtEvent = dataSet.Tables["OnLostFocus"];

                if (dtEvent != null)
                    LoadEvents(m_sFormId, dtEvent, nControl, ref evtLostFocus);

                bladeCombo.LostFocusArgs = evtLostFocus;

                DataTable tableSelChange = dataSet.Tables["OnSelChange"];

                // The selection-change row is picked by m_nComboCount rather than nControl, so the
                // combos take OnSelChange rows in the order given by that counter. This method
                // does not change the counter, and a missing table or row throws and returns
                // false.
                DataRow dr = tableSelChange.Rows[m_nComboCount];
                
                ControlEventArgs evtSelChange = null;
                // This LoadEvents overload takes one DataRow instead of a table and control index.
                LoadEvents(m_sFormId, dr, ref evtSelChange);
                bladeCombo.SetControlEventArgs(evtSelChange);
                
                DataTable tableTimer = dataSet.Tables["refresh"];
                string strCondition = "";
                string strAction = "";
                GetConditionAction(tableTimer, nControl, ref strCondition, ref strAction);
                ReplaceParameters(ref strCondition, 0);
                bladeCombo.Action = strAction;
                bladeCombo.Condition = strCondition;
                bladeCombo.OnControlEvent += new BladeComboBox.ControlEvent(OnControlEvent);
                // Enter key presses in the combo are passed to the form's shared
                // Control_OnEnterKeyPressed handler.
                bladeCombo.OnEnterKeyPressed += new EnterKeyPressed(Control_OnEnterKeyPressed);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
		}
	}

}
