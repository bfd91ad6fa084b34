using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Class used to load and save a form
	/// </summary>
	public partial class BladeForm
	{
		#region CheckBox
		/// <summary>
		/// Creates a new checkbox control
		/// </summary>
		/// <param name="dataSet">dataset</param>
		/// <param name="nControl">position</param>
		/// <param name="bladeCheckBox">newly created control</param>
		/// <returns>true for success</returns>
		private bool CreateCheckBox(DataSet dataSet, int nControl, ref BladeCheckBox bladeCheckBox)
		{
			Point location = new Point();
			Size size = new Size();

			try
			{
				// control properties
				string sValue = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				if (sValue.Length > 0)
					bladeCheckBox.Text = GetMultilingualText(Convert.ToInt32(sValue));
    
				// fonts
				DataTable dtAttributes = dataSet.Tables["attributes"];
				// The font is assigned before sizing because the fallback height is read from it.
				bladeCheckBox.Font = GetFont(dtAttributes, nControl);

				// positions
				int nValue = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
				// Zero or a negative value leaves the coordinate at 0, so the control sits at the
				// panel's left edge.
				if (nValue > 0)
				{
					// Percent of the panel width, truncated by integer division: 25 on a 640-pixel
					// panel gives 25 * 640 / 100 = 160. The multiply comes first so small
					// percentages are not lost to rounding.
					location.X = nValue * m_pControlPanel.Width / 100;
				}
				// The raw percentage is kept, including zero, so the control can be placed again
				// when the panel width changes.
				bladeCheckBox.PercentX = nValue;

				nValue = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
				if (nValue > 0)
				{
					// Height percentages scale against m_nPanelHeight rather than the panel's own
					// Height; with 800 and 10 percent, Y = 80.
					location.Y = nValue * m_nPanelHeight / 100;
				}
				bladeCheckBox.Location = location;

				// sizes
				nValue = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (nValue > 0)
				{
					size.Width = nValue * m_pControlPanel.Width / 100;
				}
				bladeCheckBox.PercentWidth = nValue;

				nValue = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				if (nValue > 0)
				{
					size.Height = nValue * m_nPanelHeight / 100;
				}
				else
					size.Height = bladeCheckBox.Font.Height + 2;

				bladeCheckBox.Size = size;

				// Attributes
				Color colorControl = m_pControlPanel.ForeColor;
				sValue = dtAttributes.Rows[nControl]["color"].ToString();
				if (sValue.Length > 0)
				{
					colorControl = FormUtils.GetColor(sValue);
				}
				bladeCheckBox.ForeColor = colorControl;
	
				// checkalign
				sValue = dtAttributes.Rows[nControl]["checkalign"].ToString();
				if (sValue.Length > 0)
				{
					bladeCheckBox.CheckAlign = FormUtils.GetAlignment(sValue);
				}

				// align
				sValue = dtAttributes.Rows[nControl]["align"].ToString();
				if (sValue.Length > 0)
				{
					bladeCheckBox.TextAlign = FormUtils.GetAlignment(sValue);
				}
                
				// refresh
				DataTable dtRefresh = dataSet.Tables["refresh"];
				string sCondition = "";
				string sAction = "";
				GetConditionAction(dtRefresh, nControl, ref sCondition, ref sAction);
	
				// Only the condition has its parameters substituted; the action is stored exactly
				// as read.
				ReplaceParameters(ref sCondition, 0);
				bladeCheckBox.Action = sAction;
				bladeCheckBox.Condition = sCondition;
			}

			catch(Exception)
			{ 
				// Any missing table, column or row, or any unparsable number, ends up here; the
				// caller sees only false, and the control keeps whatever properties were already
				// set.
				return false;
			}

			return true;
		}
		#endregion

		#region Static
		/// <summary>
		/// Builds a label from row nControl of the layout tables, using the x1/y1 columns, and
		/// wires its focus events and control event through to the form. Returns false on the first
		/// failure.
		/// </summary>
		private bool CreateStatic(DataSet dataSet, int nControl, ref BladeLabel bladeLabel)
		{
			Point location = new Point();
			Size size = new Size();

			try
			{
				// control properties
				string sValue = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				if (sValue.Length > 0)
					bladeLabel.Text = GetMultilingualText(Convert.ToInt32(sValue));
                
               
				// fonts
				DataTable dtAttributes = dataSet.Tables["attributes"];
				bladeLabel.Font = GetFont(dtAttributes, nControl);

				// positions
				int nValue = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
				if (nValue > 0)
				{
					location.X = nValue * m_pControlPanel.Width / 100;
				}
				bladeLabel.PercentX = nValue;
				
				nValue = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
				
				if (nValue > 0)
				{			
					location.Y = nValue * m_nPanelHeight / 100;		
				}
				bladeLabel.Location = location;

				// sizes
				nValue = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (nValue > 0)
				{
					size.Width = nValue * m_pControlPanel.Width / 100;
				}
				bladeLabel.PercentWidth = nValue;

				nValue = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				if (nValue > 0)
				{
					size.Height = nValue * m_nPanelHeight / 100;
				}
				else
					size.Height = bladeLabel.Font.Height + 2;

				bladeLabel.Size = size;

				// Attributes
				Color colorControl = m_pControlPanel.ForeColor;
				sValue = dtAttributes.Rows[nControl]["color"].ToString();
				if (sValue.Length > 0)
				{
					colorControl = FormUtils.GetColor(sValue);
				}
				bladeLabel.ForeColor = colorControl;

				// border
				sValue = dtAttributes.Rows[nControl]["border"].ToString();
				if (sValue.Length > 0)
				{
					bool bVal = Convert.ToBoolean(sValue);
					if (bVal == true) 
					{
						bladeLabel.BorderStyle = BorderStyle.FixedSingle;
					}
				}

				// align
				sValue = dtAttributes.Rows[nControl]["align"].ToString();
				if (sValue.Length > 0)
				{
					bladeLabel.TextAlign = FormUtils.GetAlignment(sValue);
				}
                
				// OnGotFocus and OnLostFocus
				ControlEventArgs OnGotFocusEvent = null;
				ControlEventArgs OnLostFocusEvent = null;

				// OnGotFocus
				DataTable dtEventTable = dataSet.Tables["OnGotFocus"];
				// The focus event tables are optional. When a table is absent, or its row cannot
				// be read, the event args stay null.
				if (dtEventTable != null)
					LoadEvents(m_sFormId, dtEventTable, nControl, ref OnGotFocusEvent);
				bladeLabel.GotFocusArgs = OnGotFocusEvent;
            
				// OnLostFocus
				dtEventTable = dataSet.Tables["OnLostFocus"];
				if (dtEventTable != null)
					LoadEvents(m_sFormId, dtEventTable, nControl, ref OnLostFocusEvent);
				bladeLabel.LostFocusArgs = OnLostFocusEvent;

				// refresh
				DataTable dtRefresh = dataSet.Tables["refresh"];

				string sCondition = "";
				string sAction = "";
				GetConditionAction(dtRefresh, nControl, ref sCondition, ref sAction);

				ReplaceParameters(ref sCondition, 0);
				bladeLabel.Action = sAction;
				bladeLabel.Condition = sCondition;
				// The handler is attached last, so a label that fails earlier never forwards
				// events.
				bladeLabel.OnControlEvent += new BladeLabel.ControlEvent(OnControlEvent);
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}
		#endregion

		#region CFontAttrib and Panel Buttons
		/// <summary>
		/// Returns the font attributes (The attributes are not mandatory. The default attribute 
		/// value of parent (form panel) will be returned when the attribute is absent)
		/// </summary>
		/// <param name="nControl">Current control position</param>
		/// <returns>Control font with default arguments filled in.</returns>
		private Font GetFont(DataTable dtAttributes, int nControl)
		{
			Font fontControl;

			// fontsize
			string sFontSize = dtAttributes.Rows[nControl]["fontsize"].ToString();
			float fSize;
			if (sFontSize.Length > 0)
			{
				// Parsed with the current culture, so the decimal separator in stored sizes has to
				// match it.
				fSize = (float)Convert.ToDouble(sFontSize);
			}
			else
			{
				fSize = m_pControlPanel.Font.Size;
			}

			// bold and underline
			FontStyle fontStyle; 
			bool bBold = m_pControlPanel.Font.Bold;
			sFontSize = dtAttributes.Rows[nControl]["bold"].ToString();
			if (sFontSize.Length > 0)
			{
				bBold = Convert.ToBoolean(sFontSize);
			}
        
			bool bUnderline = m_pControlPanel.Font.Underline;
			sFontSize = dtAttributes.Rows[nControl]["underline"].ToString();
			if (sFontSize.Length > 0)
			{
				bUnderline = Convert.ToBoolean(sFontSize);
			}

			// A style of neither bold nor underline yields Regular (0). Assigning Bold first and
			// then OR-ing in Underline keeps both when both are set.
			fontStyle = new FontStyle();
			if (bBold)
			{
				fontStyle = FontStyle.Bold;
			}
			if (bUnderline)
			{
				fontStyle |= FontStyle.Underline;
			}

			// new font
			fontControl = new Font(m_pControlPanel.Font.FontFamily, fSize, fontStyle, m_pControlPanel.Font.Unit, m_pControlPanel.Font.GdiCharSet, m_pControlPanel.Font.GdiVerticalFont);
			return fontControl;
		}

		/// <summary>
		/// Returns the font attributes for a button at run time (The attributes are not mandatory.)
		/// </summary>
		/// <param name="dtAttributes"></param>
		/// <param name="nControl"></param>
		/// <returns></returns>
		private Font GetButtonFont(DataTable dtAttributes, int nControl)
		{
			Font fontControl;

			// fontsize
			string sFontSize = dtAttributes.Rows[nControl]["fontsize"].ToString();
			float fSize;
			if (sFontSize.Length > 0)
			{
				fSize = (float)Convert.ToDouble(sFontSize);
			}
			else
			{
				fSize = 11f;
			}

			// bold and underline
			FontStyle fontStyle; 
			bool bBold = m_pControlPanel.Font.Bold;
			sFontSize = dtAttributes.Rows[nControl]["bold"].ToString();
			if (sFontSize.Length > 0)
			{
				bBold = Convert.ToBoolean(sFontSize);
			}
        
			bool bUnderline = m_pControlPanel.Font.Underline;
			sFontSize = dtAttributes.Rows[nControl]["underline"].ToString();
			if (sFontSize.Length > 0)
			{
				bUnderline = Convert.ToBoolean(sFontSize);
			}

			fontStyle = new FontStyle();
			if (bBold)
			{
				fontStyle = FontStyle.Bold;
			}
			if (bUnderline)
			{
				fontStyle |= FontStyle.Underline;
			}

			// new font
			fontControl = new Font(m_pControlPanel.Font.FontFamily, fSize, fontStyle, m_pControlPanel.Font.Unit, m_pControlPanel.Font.GdiCharSet, m_pControlPanel.Font.GdiVerticalFont);
			return fontControl;
		}
        
		/// <summary>
		/// Loads the buttons. If there is a problem loading the icon the button stands alone for another chance
		/// </summary>
		/// <param name="dtButtonEventTable">datatable with button events</param>
		private void LoadPanelButtons(DataTable dtButtonEventTable)
		{ 
			// start
			UnloadPanelButtons();
			try
			{
				// create tooltip control
				CreatePanelBtnToolTipCtrl();

				string sBtnID;
				string sText;
				string sIconName;
				string sTooltip;
				string sFormName;
				string sFuncName;
				string sCallOrder;

				// get the buttonevents data table
				int nTotButton = dtButtonEventTable.Rows.Count;
				for(int nButton = 0; nButton < nTotButton; nButton++) 
				{
					try
					{
					sBtnID = dtButtonEventTable.Rows[nButton]["id"].ToString();
					sText = dtButtonEventTable.Rows[nButton]["Text"].ToString();
					sIconName = dtButtonEventTable.Rows[nButton][constColNameIcon].ToString();
					sTooltip = dtButtonEventTable.Rows[nButton]["Tooltip"].ToString();
					sFormName = dtButtonEventTable.Rows[nButton]["Formname"].ToString();
					sFuncName = dtButtonEventTable.Rows[nButton][constColNameFunction].ToString();
					sCallOrder = dtButtonEventTable.Rows[nButton]["CallOrder"].ToString();
					
					//replace any dynamic parameters for the form name
					ReplaceParameters(ref sFormName, 0);

					// Load in originial button images
					int intId = Convert.ToInt32(sBtnID);
					if(intId > 0 && intId <= 5)
					{
						m_PanelButton[intId - 1].Enabled = true;

						ButtonEventArgs BtnEvent = new ButtonEventArgs(sFormName, sFuncName, sCallOrder);

						m_PanelButton[intId-1].ButtonEvent = BtnEvent;

						// Text takes precedence; an icon or bitmap is loaded only when the text is
						// empty.
						if(sText.Length > 0)
						{	
							m_PanelButton[intId - 1].Text = sText;
						}
						else
						{
							// Any name containing ".ico", wherever it appears, is loaded as an
							// icon into the shared image list, and every other name is loaded as a
							// bitmap. An empty icon name falls into the bitmap branch.
							if(sIconName.IndexOf(".ico") != -1)
							{
								// Icon
								Icon icon = new Icon(m_sIconDir + "\\" + sIconName);
								m_PanelButtonImages.Images.Add(icon);
								// Icons are appended to the list and never replaced here, so the
								// index is that of the image just added.
								m_PanelButton[intId - 1].ImageIndex = m_PanelButtonImages.Images.Count - 1;
							}
							else
							{
								// Bitmap
								Bitmap bitmap = new Bitmap(m_sIconDir + "\\" + sIconName);
								// White pixels become see-through so the bitmap blends with the
								// button background.
								bitmap.MakeTransparent(System.Drawing.Color.White);
								m_PanelButton[intId - 1].Image = bitmap;
							}
						}

						// add tooltip
						if(sTooltip.Length > 0)
						{
							// The tooltip column holds a message id, not the text itself, so it
							// must parse as an integer.
							m_PanelBtnToolTip.SetToolTip(m_PanelButton[intId - 1], GetMultilingualText( Convert.ToInt32(sTooltip) ) );
						}
					} // if(intId > 0 && intId <= 5)
					}
					catch(Exception eX)
					{
						Console.WriteLine("BladeForm LoadPanelButtons " + eX.Message);
					}
				} // for(int nButton = 0; nButton < nTotButton; nButton++) 

			} // try
			catch(Exception)
			{				
			}
		}
		/// <summary>
		/// Created once and reused across reloads. Delays are in milliseconds, and ShowAlways lets
		/// tips appear even when the form is not active.
		/// </summary>
		private void CreatePanelBtnToolTipCtrl()
		{
			if (m_PanelBtnToolTip != null)
			{
				return;
			}
			
			try
			{
				m_PanelBtnToolTip = new ToolTip();
				m_PanelBtnToolTip.AutoPopDelay  = 5000;
				m_PanelBtnToolTip.InitialDelay = 500;
				m_PanelBtnToolTip.ReshowDelay = 100;
				m_PanelBtnToolTip.ShowAlways = true;
			}
			catch (Exception eX)
			{
				Console.WriteLine(eX.Message);
			}
		}
		#endregion

		#region Load Form Events
		/// <summary>
		/// Gets the formevent data
		/// </summary>
		/// <param name="sFormID">form name</param>
		/// <param name="drEventRow">form event row</param>
		/// <param name="EventArgs">populated formevent class</param>
		private void LoadEvents(  string sFormID, DataRow drEventRow, ref FormEventArgs EventArgs)
		{
			//read, write, tree, UI and misc
			string sReadFunctionName = "";
			string sWriteFunctionName = "";
			string sTreeFunctionName = "";
			string sUIFunctionName = "";
			string sMisc = "";

			// read
			object osVal = drEventRow["Read"];
			// The indexer throws for a missing column rather than returning null, and a DBNull
			// value gives an empty string. Misc is the only field that skips parameter
			// replacement.
			if(osVal != null)
			{
				sReadFunctionName = osVal.ToString();
				ReplaceParameters(ref sReadFunctionName, 0);
			}
			
			// write
			osVal = drEventRow["Write"];
			if(osVal != null)
			{
				sWriteFunctionName = osVal.ToString();
				ReplaceParameters(ref sWriteFunctionName, 0);
			}

			// tree
			osVal = drEventRow["Tree"];
			if(osVal != null)
			{
				sTreeFunctionName = osVal.ToString();
				ReplaceParameters(ref sTreeFunctionName, 0);
			}
			
			// UI
			osVal = drEventRow["UI"];
			if(osVal != null)
			{
				sUIFunctionName = osVal.ToString();
				ReplaceParameters(ref sUIFunctionName, 0);
			}
			
			// Misc
			osVal = drEventRow["Misc"];
			if(osVal != null)
			{
				sMisc = osVal.ToString();
			}

			EventArgs = new FormEventArgs(sFormID, sReadFunctionName, sWriteFunctionName, sTreeFunctionName, sUIFunctionName, sMisc);
		}
        
		/// <summary>
		/// Gets the controls event data
		/// </summary>
		/// <param name="sFormID">form name</param>
		/// <param name="drEventRow">form event row</param>
		/// <param name="EventArgs">populated control event class</param>
		private void LoadEvents(  string sFormID, DataRow drEventRow, ref ControlEventArgs EventArgs)
		{
			//read, write, tree, UI and misc
			string sReadFunctionName = "";
			string sWriteFunctionName = "";
			string sTreeFunctionName = "";
			string sUIFunctionName = "";
			string sMisc = "";

			// read
			object osVal = drEventRow["Read"];
			if(osVal != null)
			{
				sReadFunctionName = osVal.ToString();
				ReplaceParameters(ref sReadFunctionName, 0);
			}
			
			// write
			osVal = drEventRow["Write"];
			if(osVal != null)
			{
				sWriteFunctionName = osVal.ToString();
				ReplaceParameters(ref sWriteFunctionName, 0);
			}

			// tree
			osVal = drEventRow["Tree"];
			if(osVal != null)
			{
				sTreeFunctionName = osVal.ToString();
				ReplaceParameters(ref sTreeFunctionName, 0);
			}
			
			// UI
			osVal = drEventRow["UI"];
			if(osVal != null)
			{
				sUIFunctionName = osVal.ToString();
				ReplaceParameters(ref sUIFunctionName, 0);
			}
			
			// Misc
			osVal = drEventRow["Misc"];
			if(osVal != null)
			{
				sMisc = osVal.ToString();
			}

			EventArgs = new ControlEventArgs(sFormID, sReadFunctionName, sWriteFunctionName, sTreeFunctionName, sUIFunctionName, sMisc);
		}

		/// <summary>
		/// A missing row, or a missing column in that row, returns null args instead of throwing,
		/// which is how controls without events are represented.
		/// </summary>
		private void LoadEvents(string sFormID, DataTable dtEventTable, int nRowPos, ref FormEventArgs EventArgs)
		{
			try
			{
				DataRow drEventRow = dtEventTable.Rows[nRowPos];	

				LoadEvents(sFormID, drEventRow, ref EventArgs);
			}
			catch(Exception)
			{
				EventArgs = null;
			}
		}

		private void LoadEvents(string sFormID, DataTable dtEventTable, int nRowPos, ref ControlEventArgs EventArgs)
		{
			try
			{
				DataRow drEventRow = dtEventTable.Rows[nRowPos];	

				LoadEvents(sFormID, drEventRow, ref EventArgs);
			}
			catch(Exception)
			{
				EventArgs = null;
			}
		}
		#endregion

		#region Position adjustments
		/// <summary>
		/// Finds the label associated with the interface item so the labels can be resized.
		/// </summary>
		/// <param name="control">the interface item</param>
		/// <returns>the label</returns>
		private Label GetLabel(Control control)
		{ 
			Label label = null;

			if(control == null)
			{
				return null;
			}
			
			try
			{
				switch(control.GetType().ToString())
				{	
					case "Blade.BladeLabel" :
						label = null;
						break;
					case "Blade.BladeStaticLabel" :
						label = ((BladeStaticLabel)control).LabelBuddy;
						break;
					case "Blade.BladeTextBox" :
						label = ((BladeTextBox)control).LabelBuddy;
						break;
					case "Blade.BladeComboBox" :
						label = ((BladeComboBox)control).LabelBuddy;
						break;
					case "Blade.BladeWeightCtrl" :
						label = ((BladeWeightCtrl)control).LabelBuddy;
						break;
					case "Blade.BladeIPAddress" :
						label = ((BladeIPAddress)control).LabelBuddy;
						break;						
					case "Blade.BladeDiscreteEdit" :
						label = ((BladeDiscreteEdit)control).LabelBuddy;
						break;						
					case "Blade.BladeWeightDisplayCtrl" :
						label = ((BladeWeightDisplayCtrl)control).LabelBuddy;
						break;					
				}
			}
			catch(Exception eX)
			{
				Console.WriteLine("BladeForm GetLabel " + eX.Message);
			}
			
			return label;
		}

		/// <summary>
		/// Adjusts labels and controls so that the controls are centered nicely.
		/// </summary>
		private void AdjustPositions()
		{
			try
			{	
				// need to have both labels and controls in suitable places
				int nLabelLeft = GetMaxLabelLength();
			
				// The labels aim to end at 49 percent of the panel width.
				int nMid = 49 * m_pControlPanel.Width / 100;

				int nLeftCtrl = SCREEN_MID_POS_PERCENT * m_pControlPanel.Width/100;
			
				int nMaxWidth = GetMaxControlWidth();
						
				
				// if the maximum text length was too much to fit on the right side of the control panel, 
				// but by inflating it by a bit it may fit
				nLabelLeft += nLabelLeft / 5;
				int nAdjust = nMid - nLabelLeft;
			
				// There's also a gap between the control and its label, so recognise that for the maths
				nAdjust -= 30;
			
				int nCtrlAdjust = 0;
				// When the labels do not fit left of the middle, labels start at 0 and the
				// controls shift right by the shortfall. With nMid 300 and nLabelLeft 400, nAdjust
				// is -130, so the controls move 130 px right.
				if(nAdjust < 0)
				{
					nCtrlAdjust = -nAdjust;
					nAdjust = 0;
				}

				// The max width of the controls can go beyond the parent control panel width so readjust here.
				// @ the extreme adjust everything more
				if(nLeftCtrl + nMaxWidth + nCtrlAdjust > m_pControlPanel.Width)
				{
					nLeftCtrl = m_pControlPanel.Width - nMaxWidth - 10;
					nAdjust = 0;
					nLabelLeft = m_pControlPanel.Width - nMaxWidth - 20;
					nCtrlAdjust = 0;
				}
			
				for(int nControl = 0; nControl < m_FormControls.Length; nControl++)
				{
					Control control  = m_FormControls[nControl];
				
					if(control != null)
					{
						Label label = GetLabel(control);
				
						//adjust position
						if(label != null)
						{
							label.Location = new Point(nAdjust, label.Location.Y); 
							label.Size = new Size(nLabelLeft, label.Size.Height);
							control.Location = new Point(nLeftCtrl + nCtrlAdjust, control.Location.Y);
							// Each call widens the control by one more pixel, so repeated
							// adjustment keeps growing it.
							control.Size = new Size(control.Size.Width + 1, control.Size.Height);
						}
					}
				}
			}
			catch(Exception eX)
			{
				Console.WriteLine("BladeForm AdjustPositions " + eX.Message);
			}
		}

		/// <summary>
		/// Get the maximum length of the control's labels.
		/// </summary>
		/// <returns></returns>
		private int GetMaxLabelLength()
		{
			int nMaxLabelLength = 0;

			try
			{
				// Measures text on the panel's own graphics so the widths match its rendering. An
				// exception skips the Dispose call.
				Graphics g = m_pControlPanel.CreateGraphics();
				Control control;
				for(int nControl = 0; nControl < m_FormControls.Length; nControl++)
				{
					control = m_FormControls[nControl];
					if(control != null)
					{
						Label label = GetLabel(control);
						if(label != null)
						{
							SizeF sizeF = g.MeasureString(label.Text, label.Font);

							// The fractional width is truncated to whole pixels.
							if(nMaxLabelLength < sizeF.Width)
								nMaxLabelLength = (int)sizeF.Width;
						}
					}
				}
				g.Dispose();
			}
			catch(Exception eX)
			{
				Console.WriteLine("BladeForm GetMaxLabelLength " + eX.Message);
			}
			
			return nMaxLabelLength;
		}

		/// <summary>
		/// Gets the maximum width that a filled in text box can take up.
		/// Ignore the button because we don't want the buttons to go in the middle of the labels
		/// </summary>
		/// <returns></returns>
		private int GetMaxControlWidth()
		{
			Control control;
			int nMaxWidth = 0;

			try
			{
				for(int nControl = 0; nControl < m_FormControls.Length; nControl++)
				{
					control  = m_FormControls[nControl];
				
					if(control != null)
					{
						switch(control.GetType().ToString())
						{
							// Only exact BladeLabel and BladeButton types are excluded; any other
							// control counts toward the width, even one without a label.
							case "Blade.BladeLabel" :
							case "Blade.BladeButton":
								break;
							
							default:
								if(nMaxWidth < control.Size.Width)
									nMaxWidth = control.Size.Width;
								break;
						}
					}
				}
			}
			catch(Exception eX)
			{
				Console.WriteLine("BladeForm GetMaxControlWidth " + eX.Message);
			}
			
			return nMaxWidth;
		}
		#endregion

		#region Misc
		/// <summary>
		/// Get multilingual text
		/// </summary>
		/// <returns>Output message</returns>
		public string GetMultilingualText(int nMsgId)
		{
			if(GetNodeName != null)
			{
				return GetNodeName(nMsgId);							
			}

			// With no text provider, every message id resolves to an empty string.
			return("");	      				
		}

		/// <summary>
		/// Returns the condition and action for a refresh data row
		/// </summary>
		/// <param name="dtRefresh">data</param>
		/// <param name="nControl">current table pos</param>
		/// <param name="sCondition">condition</param>
		/// <param name="sAction">action</param>
		private void GetConditionAction(DataTable dtRefresh, int nControl, ref string sCondition, ref string sAction)
		{
			sCondition = dtRefresh.Rows[nControl]["condition"].ToString();
			sAction = dtRefresh.Rows[nControl]["action"].ToString();
		}
		#endregion

		#region Events
		/// <summary>
		/// For passing on the event from the class to the program
		/// </summary>
		private void OnFormEvent(object sender, FormEventArgs FormsEvent)
		{
			if(OnFormsEvent != null)
				OnFormsEvent(FormsEvent);
		}

		/// <summary>
		/// For passing on the event from the class to the program
		/// </summary>
		private void OnControlEvent(object sender, ControlEventArgs ControlsEvent)
		{	
			// compare  with ID If the ID is same then send keyvariables event
			if(m_LocalVariables != null)
			{
				LocalVariables localVariables;
				for(int nCtrlPos = 0; nCtrlPos < m_LocalVariables.Length; nCtrlPos++)
				{
					localVariables = m_LocalVariables[nCtrlPos];
					if((localVariables != null) && (String.Compare(ControlsEvent.ControlId, localVariables.ID, true)== 0))
					{
						// LocalVariables
						if(OnLocalEvent != null)
							OnLocalEvent(ControlsEvent);

						return;
					}
				} // for(int nCtrlPos = 0; nCtrlPos < m_LocalVariables.Length; nCtrlPos++)
			} // if(m_LocalVariables != null)

			// Control Events
			if(OnControlsEvent != null)
				OnControlsEvent(ControlsEvent);
		}

		/// <summary>
		/// For passing on the event from the class to the program
		/// </summary>
		private void OnButtonClick( object sender, ButtonEventArgs btnEventArgs )
		{
			try
			{
				if(OnButtonEvent != null)
				{
					string sFunction = btnEventArgs.FuncName;
					// Arguments are substituted when the button is clicked, so they carry the
					// values the controls hold at that moment.
					ReplaceFunctionParameters(ref sFunction);

					ButtonEventArgs NewButtonsEvent = new ButtonEventArgs(btnEventArgs.FormName, sFunction, btnEventArgs.CallOrder, btnEventArgs.ReadVariables, btnEventArgs.WriteVariables);
					OnButtonEvent(NewButtonsEvent);
				}
			}
			catch(Exception eX)
			{
				Console.WriteLine("BladeForm OnButtonClick " + eX.Message);
			}
		}

		/// <summary>
		/// Replaces any of the actual control ids that has in the function parameters with the control value.
		/// Makes any function called easier to write.
		/// </summary>
		/// <param name="sFuncParameters">the string containing all of the other strings for all the controls</param>
		private void ReplaceFunctionParameters(ref string sFuncParameters)
		{
			try
			{
				ArrayList	alParam = new ArrayList();
				FormUtils.FillArrayList(sFuncParameters, ref alParam);

				ArrayList alIds = new ArrayList();
				ArrayList alValues = new ArrayList();
				// get arglist (optional)
				for(int nParam = 1; nParam < alParam.Count; nParam++)
				{
					// check if arg is control
					if(GetControlPos(alParam[nParam].ToString()) != -1)
					{	
						// replace arg with control value
						string sValue = GetControlValue(alParam[nParam].ToString());
						// Each id is replaced only where it stands whole after the function
						// name, and substituted values are not matched again.
						alIds.Add(alParam[nParam].ToString());
						alValues.Add(sValue);
					}
				}
				if(alIds.Count > 0)
				{
					string sName = alParam[0].ToString();
					int nStart = sFuncParameters.IndexOf(sName);
					nStart = (nStart == -1) ? 0 : nStart + sName.Length;
					sFuncParameters = ReplaceWholeIds(sFuncParameters, nStart, alIds, alValues);
				}

			}
			catch(Exception eX)
			{
				Console.WriteLine("BladeForm ReplaceFunctionParameters " + eX.Message);
			}
		}
		private static string ReplaceWholeIds(string sText, int nStart, ArrayList alIds, ArrayList alValues)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(sText.Substring(0, nStart));
			int nPos = nStart;
			while(nPos < sText.Length)
			{
				int nMatch = -1;
				for(int nId = 0; nId < alIds.Count; nId++)
				{
					string sId = (string)alIds[nId];
					if(sId.Length > 0 && nPos + sId.Length <= sText.Length
						&& String.CompareOrdinal(sText, nPos, sId, 0, sId.Length) == 0
						&& !IsIdChar(sText, nPos - 1) && !IsIdChar(sText, nPos + sId.Length)
						&& (nMatch == -1 || sId.Length > ((string)alIds[nMatch]).Length))
						nMatch = nId;
				}
				if(nMatch == -1)
				{
					sb.Append(sText[nPos]);
					nPos++;
				}
				else
				{
					sb.Append((string)alValues[nMatch]);
					nPos += ((string)alIds[nMatch]).Length;
				}
			}
			return sb.ToString();
		}

		private static bool IsIdChar(string sText, int nPos)
		{
			return nPos >= 0 && nPos < sText.Length && (Char.IsLetterOrDigit(sText[nPos]) || sText[nPos] == '_');
		}
		#endregion Events
	}
}
