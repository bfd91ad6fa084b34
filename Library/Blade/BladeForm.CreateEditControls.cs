/*
 * Builds six kinds of form controls (weight, static label, discrete edit, IP address, text box and
 * button) from a DataSet that describes the form, one control per call, selected by row index
 * nControl. Each method reads that row from the "Control", "location", "size" and "attributes"
 * tables. It turns percentage coordinates into pixels against m_pControlPanel.Width and
 * m_nPanelHeight and keeps the raw percentages on the control. Most methods also attach an
 * optional buddy Label, focus event arguments, and a refresh condition and action, then subscribe
 * the form's handlers. The weight and button methods read some tables by the shared counters
 * m_nWeightCount and m_nButtonCount instead of nControl, so the caller must keep those counters in
 * step with the controls created; none of these methods changes them. Any exception makes a method
 * return false, leaving the control configured only up to the failing step.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;


namespace Blade
{
	/// <summary>
	/// BladeForm is a class derived from Form class and
	/// creates the form/window for an application.
	/// This class has a <see cref="Blade.XMLData"/> object, which parses
	/// the xml file to get the form filename, function name and returns a dataset
	/// which holds which all the information about the controls to create tham dynamically.
	/// </summary>
	/// <remarks>
	/// BladeForm has overridden constructor to handle when the application is installed and
	/// when the application is revived(restored).
	/// BladeForm class is also responsible for creating the controls, and this is implemented by
	/// create fuctions. There are functions for different types of controls to help in the
	/// creation of the new controls. New controls can be created easily by using "add" function
	/// in provided by comboBox, Boxedit, DiscreteEdit or the Grid Edit class.
	/// </remarks>
	public partial class BladeForm
	{
		/// <summary>
		/// Creates a weight control box.
		/// </summary>
		/// <param name="dataSet"></param>
		/// <param name="nControl"></param>
		/// <param name="bladeWeight"></param>
		/// <returns></returns>
		private bool CreateWeight(DataSet dataSet, int nControl, ref BladeWeightCtrl bladeWeight)
		{
			// Point and Size start at zero, so a percentage of 0 or less leaves that coordinate or
			// width at 0 instead of computing it.
			Point point = new Point();
			Point btnPoint = new Point();
			Label weightLabel;
			Size ctrlSize = new Size();
			try
			{
				int tmpX, tmpY, tmpWidth, tmpHeight;
				// The "label" column holds a numeric text id passed to GetMultilingualText, not
				// display text; an empty value means no buddy label is made, and a non-numeric
				// value throws and ends in the catch returning false.
				string label = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				if (label.Length > 0)
				{
					weightLabel = new Label();
					weightLabel.Text = GetMultilingualText(Convert.ToInt32(label));
					// x1/y1 place the buddy label, x2/y2 the control itself. Example: x1 = 25 on a
					// panel 800 pixels wide gives 25 * 800 / 100 = 200; the integer division
					// truncates any fraction.
					tmpX = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
					if (tmpX > 0)
						point.X = tmpX * m_pControlPanel.Width / 100;
					bladeWeight.PercentLabelX = tmpX;
					tmpY = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
					if (tmpY > 0)
						point.Y = tmpY * m_nPanelHeight / 100;
					weightLabel.Location = point;
					weightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
					// Keeps the label's current default width and adds 5 pixels to its height;
					// this runs before m_LabelFont is assigned, so the size is not based on that
					// font.
					weightLabel.Size = new System.Drawing.Size(weightLabel.Width, weightLabel.Height + 5);
					weightLabel.Font = m_LabelFont;
					bladeWeight.LabelBuddy = weightLabel;
				}
				bladeWeight.SetParentForm(this);
				// "MiscID" is optional; its row is picked by m_nWeightCount, not nControl, so a
				// counter past the last row throws and the method returns false.
				DataTable tmpTbl = dataSet.Tables["MiscID"];
				if (tmpTbl!= null)
				{
					string strUnit = tmpTbl.Rows[m_nWeightCount]["Unit"].ToString();
					// ReplaceParameters rewrites the string in place through ref before it is
					// stored as the shared-variable unit.
					ReplaceParameters(ref strUnit, 0);
					bladeWeight.UnitSharedVariable = strUnit;
				}
				DataTable attr = dataSet.Tables["attributes"];
				// The font is set before the size below, so the fallback height uses this font;
				// the other edit controls set their font after sizing.
				bladeWeight.Font = GetFont(attr, nControl);
				tmpX= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
				if (tmpX > 0)
					btnPoint.X = tmpX * m_pControlPanel.Width /100;
				bladeWeight.PercentX = tmpX;
				tmpY= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
				if (tmpY > 0)
					btnPoint.Y = tmpY * m_nPanelHeight / 100;
				bladeWeight.Location = btnPoint;
				tmpWidth = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (tmpWidth > 0)
					ctrlSize.Width = tmpWidth * m_pControlPanel.Width / 100;
				bladeWeight.PercentWidth = tmpWidth;
				tmpHeight = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				// With no positive height percentage the control is one font line tall.
				if (tmpHeight > 0)
					ctrlSize.Height = tmpHeight * m_nPanelHeight / 100;
				else
					ctrlSize.Height = bladeWeight.Font.Height;
				bladeWeight.Size = ctrlSize;

				// Each argument object stays null when its table is absent, so the control
				// receives null rather than an empty argument set.
				ControlEventArgs eventArgs = null;
				ControlEventArgs evntArgs1 = null;
				ControlEventArgs evntArgs2 = null;
				DataTable temptbl = dataSet.Tables["OnGotFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref eventArgs);
				bladeWeight.GotFocusArgs = eventArgs;

				temptbl = dataSet.Tables["OnLostFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref evntArgs1);
				bladeWeight.LostFocusArgs = evntArgs1;

				temptbl = dataSet.Tables["OnEdit"];
				// Unlike the focus tables, "OnEdit" is indexed by m_nWeightCount, the position
				// among weight controls, not by nControl.
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, m_nWeightCount, ref evntArgs2);
				bladeWeight.EditArgs = evntArgs2;

				Color foreColor = m_pControlPanel.ForeColor;
				label = attr.Rows[nControl]["color"].ToString();
				if (label.Length > 0)
					foreColor = FormUtils.GetColor(label);
				bladeWeight.ForeColor = foreColor;

				// "readonly" is inverted into Enabled: "true" disables the control.
				// Convert.ToBoolean accepts only "True"/"False" in any case, so a value such as
				// "1" throws.
				label  = attr.Rows[nControl]["readonly"].ToString();
				if (label.Length > 0)
					bladeWeight.Enabled = !(Convert.ToBoolean(label));

				DataTable tempTable = dataSet.Tables["refresh"];
				string condition = "", action = "";
				// GetConditionAction fills both strings from the "refresh" table; only the
				// condition then goes through ReplaceParameters, the action is stored unchanged.
				GetConditionAction(tempTable, nControl, ref condition, ref action);
				ReplaceParameters(ref condition, 0);
				bladeWeight.Action = action;
				bladeWeight.Condition = condition;


				// Handlers are subscribed last, so a failure at any earlier step leaves the
				// control without them.
				bladeWeight.OnControlEvent += new BladeWeightCtrl.ControlEvent(OnControlEvent);
				bladeWeight.OnEnterKeyPressed += new EnterKeyPressed(Control_OnEnterKeyPressed);
				bladeWeight.OnControlValidate +=new BladeWeightCtrl.ValidateEvent(OnControlValidate);
		
			}
			catch (System.Exception)
			{
				// Swallows any failure, from a missing table or row to a bad number or boolean;
				// the caller only sees false.
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Builds a read-only display label with the same label and layout steps as the weight
		/// control, plus alignment, "enabled", border and focus events; it sets no parent form and
		/// subscribes only OnControlEvent, with no Enter key or validation handler.
		/// </summary>
		private bool CreateStaticLabel(DataSet dataSet, int nControl, ref BladeStaticLabel bladeStLabel)
		{
			Point point = new Point();
			Point btnPoint = new Point();
			Label label1;
			Size ctrlSize = new Size();
			try
			{
				int tmpX, tmpY, tmpWidth, tmpHeight;
				string label = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				
				if (label.Length > 0)
				{
					label1 = new Label();
					label1.Text = GetMultilingualText(Convert.ToInt32(label));
					tmpX = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
					if (tmpX > 0)
						point.X = tmpX * m_pControlPanel.Width / 100;
					bladeStLabel.PercentLabelX = tmpX;
					tmpY = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
					if (tmpY > 0)
						point.Y = tmpY * m_nPanelHeight / 100;
					label1.Location = point;
					label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
					label1.Size = new System.Drawing.Size(label1.Width, label1.Height + 5);
					label1.Font = m_LabelFont;
					bladeStLabel.LabelBuddy = label1;
				}
				
				tmpX= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
				if (tmpX > 0)
					btnPoint.X = tmpX * m_pControlPanel.Width /100;
				bladeStLabel.PercentX = tmpX;
				tmpY= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
				if (tmpY > 0 )
					btnPoint.Y = tmpY * m_nPanelHeight / 100;
				bladeStLabel.Location = btnPoint;
				tmpWidth = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (tmpWidth > 0)
					ctrlSize.Width = tmpWidth * m_pControlPanel.Width / 100;
				bladeStLabel.PercentWidth = tmpWidth;
				tmpHeight = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				if (tmpHeight > 0)
					ctrlSize.Height = tmpHeight * m_nPanelHeight / 100;
				else 
					ctrlSize.Height = bladeStLabel.Font.Height;
				bladeStLabel.Size = ctrlSize;
				
				Color foreColor = m_pControlPanel.ForeColor;
				DataTable attr = dataSet.Tables["attributes"];
				label = attr.Rows[nControl]["color"].ToString();
				if (label.Length > 0)
					foreColor = FormUtils.GetColor(label);
				bladeStLabel.ForeColor = foreColor;

				bladeStLabel.Font = GetFont(attr, nControl);

				// Static labels use FormUtils.GetAlignment, while the text box uses
				// GetTextAlignment for its own alignment type.
				label = attr.Rows[nControl]["align"].ToString();
				if (label.Length > 0)
					bladeStLabel.TextAlign = FormUtils.GetAlignment(label);

				// "enabled" is applied directly, the opposite sense of the "readonly" attribute
				// the weight control and text box use.
				label = attr.Rows[nControl]["enabled"].ToString();
				if (label.Length > 0)
					bladeStLabel.Enabled = Convert.ToBoolean(label);
			
				ControlEventArgs eventArgs = null;
				ControlEventArgs evntArgs1 = null;
				DataTable temptbl = dataSet.Tables["OnGotFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref eventArgs);
				bladeStLabel.GotFocusArgs = eventArgs;
				temptbl = dataSet.Tables["OnLostFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref evntArgs1);
				bladeStLabel.LostFocusArgs = evntArgs1;

				// A true "border" gives a single-line border; false or empty leaves the control's
				// default border.
				label = attr.Rows[nControl]["border"].ToString();
				if (label.Length > 0)
				{
					bool temp = Convert.ToBoolean(label);
					if (temp)
						bladeStLabel.BorderStyle = BorderStyle.FixedSingle;
				}
				DataTable tempTable = dataSet.Tables["refresh"];
				string condition = "", action = "";
				// An empty condition and action stay empty when GetConditionAction finds nothing
				// for this row.
				GetConditionAction(tempTable, nControl, ref condition, ref action);
				ReplaceParameters(ref condition, 0);
				bladeStLabel.Action = action;
				bladeStLabel.Condition = condition;

				bladeStLabel.OnControlEvent += new BladeStaticLabel.ControlEvent(OnControlEvent);
			}
			catch (System.Exception)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Builds a discrete edit control. It follows the shared layout and focus-event steps and
		/// adds the slot attributes "enableslot" and "defaultslot"; with no height percentage it is
		/// one font line plus 12 pixels tall.
		/// </summary>
		private bool CreateDiscreteEdit(DataSet dataSet, int nControl, ref BladeDiscreteEdit bladeDiscrete)
		{
			Point point = new Point();
			Point btnPoint = new Point();
			Label label1;
			Size ctrlSize = new Size();
			try
			{
				int tmpX, tmpY, tmpWidth, tmpHeight;
				string label;
				label  = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				if (label.Length > 0)
				{
					label1 = new Label();
					label1.Text = GetMultilingualText(Convert.ToInt32(label));
					tmpX = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
					if (tmpX > 0)
						point.X = tmpX * m_pControlPanel.Width / 100;
					bladeDiscrete.PercentLabelX = tmpX;
					tmpY = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
					if (tmpY > 0)
						point.Y = tmpY * m_nPanelHeight / 100;
					label1.Location = point;
					label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
					label1.Size = new System.Drawing.Size(label1.Width, label1.Height + 5);
					label1.Font = m_LabelFont;
					bladeDiscrete.LabelBuddy = label1;
				}
				tmpX= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
				if (tmpX > 0)
					btnPoint.X = tmpX * m_pControlPanel.Width /100;
				bladeDiscrete.PercentX = tmpX;
				tmpY= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
				if (tmpY > 0)
					btnPoint.Y = tmpY * m_nPanelHeight / 100;
				bladeDiscrete.Location = btnPoint;
				tmpWidth = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (tmpWidth > 0)
					ctrlSize.Width = tmpWidth * m_pControlPanel.Width / 100;
				bladeDiscrete.PercentWidth = tmpWidth;
				tmpHeight = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				if (tmpHeight > 0)
					ctrlSize.Height = tmpHeight * m_nPanelHeight / 100;
				else 
					ctrlSize.Height = bladeDiscrete.Font.Height + 12;
				bladeDiscrete.Size = ctrlSize;

				// The colour is resolved here but assigned after the slot settings; an unparsable
				// colour makes the method fail before any slot value is set.
				Color foreColor = m_pControlPanel.ForeColor;
				DataTable attr = dataSet.Tables["attributes"];
				label = attr.Rows[nControl]["color"].ToString();
				if (label.Length > 0)
					foreColor = FormUtils.GetColor(label);

				label = attr.Rows[nControl]["enableslot"].ToString();
				if (label.Length > 0)
					bladeDiscrete.EnableSlot = Convert.ToBoolean(label);

				label = attr.Rows[nControl]["defaultslot"].ToString();
				// "defaultslot" is passed on as raw text, with no parsing or ReplaceParameters.
				if (label.Length > 0)
					bladeDiscrete.DefaultSlot = label;

				bladeDiscrete.ForeColor = foreColor;
				bladeDiscrete.Font = GetFont(attr, nControl);
			
				ControlEventArgs eventArgs = null;
				ControlEventArgs evntArgs1 = null;
				DataTable temptbl = dataSet.Tables["OnGotFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref eventArgs);
				bladeDiscrete.GotFocusArgs = eventArgs;
				temptbl = dataSet.Tables["OnLostFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref evntArgs1);
				bladeDiscrete.LostFocusArgs = evntArgs1;
				DataTable tempTable = dataSet.Tables["refresh"];
				string condition = "", action = "";
				GetConditionAction(tempTable, nControl, ref condition, ref action);
				ReplaceParameters(ref condition, 0);
				bladeDiscrete.Action = action;
				bladeDiscrete.Condition = condition;

				// Discrete edits get the control-event and Enter key handlers but no validation
				// handler.
				bladeDiscrete.OnControlEvent += new BladeDiscreteEdit.ControlEvent(OnControlEvent);
				bladeDiscrete.OnEnterKeyPressed += new EnterKeyPressed(Control_OnEnterKeyPressed);
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Builds an IP address control with the same layout, colour, font, focus and refresh steps
		/// as the discrete edit, including the font-plus-12 fallback height, and with no
		/// control-specific attributes.
		/// </summary>
		private bool CreateIPAddress(DataSet dataSet, int nControl, ref BladeIPAddress bladeIP)
		{
			Point point = new Point();
			Point btnPoint = new Point();
			Label label1;
			Size ctrlSize = new Size();
			try
			{
				int tmpX, tmpY, tmpWidth, tmpHeight;
				string label = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				if (label.Length > 0)
				{
					label1 = new Label();
					label1.Text = GetMultilingualText(Convert.ToInt32(label));
					tmpX = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
					if (tmpX > 0)
						point.X = tmpX * m_pControlPanel.Width / 100;
					bladeIP.PercentLabelX = tmpX;
					tmpY = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
					if (tmpY > 0)
						point.Y = tmpY * m_nPanelHeight / 100;
					label1.Location = point;
					label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
					label1.Size = new System.Drawing.Size(label1.Width, label1.Height + 5);
					label1.Font = m_LabelFont;
					bladeIP.LabelBuddy = label1;
				}
				tmpX= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
				if (tmpX > 0)
					btnPoint.X = tmpX * m_pControlPanel.Width /100;
				bladeIP.PercentX = tmpX;
				tmpY= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
				if (tmpY > 0)
					btnPoint.Y = tmpY * m_nPanelHeight / 100;
				bladeIP.Location = btnPoint;
				tmpWidth = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (tmpWidth > 0)
					ctrlSize.Width = tmpWidth * m_pControlPanel.Width / 100;
				bladeIP.PercentWidth = tmpWidth;
				tmpHeight = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				if (tmpHeight > 0)
					ctrlSize.Height = tmpHeight * m_nPanelHeight / 100;
				else 
					ctrlSize.Height = bladeIP.Font.Height + 12;
				bladeIP.Size = ctrlSize;

				Color foreColor = m_pControlPanel.ForeColor;
				DataTable attr = dataSet.Tables["attributes"];
				label = attr.Rows[nControl]["color"].ToString();
				if (label.Length > 0)
					foreColor = FormUtils.GetColor(label);

				bladeIP.ForeColor = foreColor;
				bladeIP.Font = GetFont(attr, nControl);
				
				ControlEventArgs eventArgs = null;
				ControlEventArgs evntArgs1 = null;
				DataTable temptbl = dataSet.Tables["OnGotFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref eventArgs);
				bladeIP.GotFocusArgs = eventArgs;
				temptbl = dataSet.Tables["OnLostFocus"];
				if (temptbl != null)
					LoadEvents(m_sFormId, temptbl, nControl, ref evntArgs1);
				bladeIP.LostFocusArgs = evntArgs1;
				DataTable tempTable = dataSet.Tables["refresh"];
				string condition = "", action = "";
				GetConditionAction(tempTable, nControl, ref condition, ref action);
				ReplaceParameters(ref condition, 0);
				bladeIP.Action = action;
				bladeIP.Condition = condition;

				// Like the discrete edit, it subscribes control-event and Enter key handlers only.
				bladeIP.OnControlEvent += new BladeIPAddress.ControlEvent(OnControlEvent);
				bladeIP.OnEnterKeyPressed += new EnterKeyPressed(Control_OnEnterKeyPressed);
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Builds a text box, the most configurable control here. On top of the shared steps it
		/// reads alignment, border, value type and precision, maximum length, read-only, multiline,
		/// password masking and integer bounds, and it subscribes a validation handler as well as
		/// the event and Enter key ones.
		/// </summary>
		private bool CreateEdit(DataSet dataSet, int nControl, ref BladeTextBox bladeText)
		{
			Point point = new Point();
			Point btnPoint = new Point();
			Label label1;
			Size ctrlSize = new Size();
			string label;
			try
			{
				label = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				if (label.Length > 0)
				{
					label1 = new Label();
					label1.Text = GetMultilingualText(Convert.ToInt32(label));
					int tmpX;
					tmpX = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x1"].ToString());
					if (tmpX > 0)
						point.X = tmpX * m_pControlPanel.Width / 100;
					bladeText.PercentLabelX = tmpX;
					int tmpY;
					tmpY = Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y1"].ToString());
					if (tmpY > 0)
						point.Y = tmpY * m_nPanelHeight / 100;
					label1.Location = point;
					label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
					label1.Size = new System.Drawing.Size(label1.Width, label1.Height + 5);
					label1.Font = m_LabelFont;
					// Sets the size a second time from the already enlarged label, so its height
					// ends 10 pixels above the default.
					label1.Size = new System.Drawing.Size(label1.Width, label1.Height + 5);
					bladeText.LabelBuddy = label1;
				}
				// Binds the text box to this form before layout, as CreateWeight does for its
				// control.
				bladeText.SetParentForm(this);
				int tmpX1;
				tmpX1= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
				if (tmpX1 > 0)
					btnPoint.X = tmpX1 * m_pControlPanel.Width /100;
				bladeText.PercentX = tmpX1;
				int tmpY1;
				tmpY1= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
				if (tmpY1 > 0)
					btnPoint.Y = tmpY1 * m_nPanelHeight / 100;
				bladeText.Location = btnPoint;
				int tmpWidth;
				tmpWidth = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (tmpWidth > 0)
					ctrlSize.Width = tmpWidth * m_pControlPanel.Width / 100;
				bladeText.PercentWidth = tmpWidth;
				int tmpHeight;
				tmpHeight = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				if (tmpHeight > 0)
					ctrlSize.Height = tmpHeight * m_nPanelHeight / 100;
				else 
					ctrlSize.Height = bladeText.Font.Height;
				bladeText.Size = ctrlSize;

				Color foreColor = m_pControlPanel.ForeColor;
				DataTable attr = dataSet.Tables["attributes"];
				label = attr.Rows[nControl]["color"].ToString();
				if (label.Length > 0)
					foreColor = FormUtils.GetColor(label);

				bladeText.ForeColor = foreColor;
				bladeText.Font = GetFont(attr, nControl);

				label = attr.Rows[nControl]["align"].ToString();
				if (label.Length > 0)
					bladeText.TextAlign = FormUtils.GetTextAlignment(label);
			
				ControlEventArgs eventArgs = null;
				ControlEventArgs evntArgs1 = null;
				DataTable tempTbl;
				tempTbl = dataSet.Tables["OnGotFocus"];
				if (tempTbl != null)
					LoadEvents(m_sFormId, tempTbl, nControl, ref eventArgs);
				bladeText.GotFocusArgs = eventArgs;

				tempTbl = dataSet.Tables["OnLostFocus"];
				if (tempTbl != null)
					LoadEvents(m_sFormId, tempTbl, nControl, ref evntArgs1);
				bladeText.LostFocusArgs = evntArgs1;
			
				label = attr.Rows[nControl]["border"].ToString();
				if (label.Length > 0)
				{
					bool temp = Convert.ToBoolean(label);
					if (temp)
						bladeText.BorderStyle = BorderStyle.FixedSingle;
				}
				label = attr.Rows[nControl]["type"].ToString();
				// The match is case-sensitive: "float" turns on Decimal and an optional Precision,
				// "number" turns on Number, and any other value, including empty, leaves both off.
				switch(label)
				{
					case "float":
						bladeText.Decimal = true;
						label = attr.Rows[nControl]["precision"].ToString();
						if (label.Length > 0)
							bladeText.Precision = Convert.ToInt32(label);
						break;
					case "number":
						bladeText.Number = true;
						break;
					default:
						break;
				}
				label = attr.Rows[nControl]["length"].ToString();
				if (label.Length > 0)
					bladeText.MaxLength = Convert.ToInt32(label);
				label = attr.Rows[nControl]["readonly"].ToString();
				if (label.Length > 0)
					bladeText.Enabled = !(Convert.ToBoolean(label));

				// DataRow's indexer returns DBNull.Value for an empty cell, and its ToString is
				// empty, so the Length test is what skips unset values; a missing column throws
				// instead.
				object temp1 = attr.Rows[nControl]["multiline"];
				if (temp1 != null)
				{
					label = temp1.ToString();
					if (label.Length > 0)
						bladeText.Multiline = Convert.ToBoolean(label);
				}

				temp1 = attr.Rows[nControl]["password"];
				if (temp1 != null)
				{
					label = temp1.ToString();
					if (label.Length > 0)
					{
						bool temp = Convert.ToBoolean(label);
						if (temp)
							bladeText.PasswordChar = '*';
					}
				}
				label = attr.Rows[nControl]["Min"].ToString();
				// Min and Max must be whole numbers; a value such as "1.5" throws and the method
				// returns false.
				if (label.Length > 0)
					bladeText.MinValue = Convert.ToInt32(label);
				label = attr.Rows[nControl]["Max"].ToString();
				if (label.Length > 0)
					bladeText.MaxValue = Convert.ToInt32(label);
				
				DataTable tempTable = dataSet.Tables["refresh"];
				string condition = "", action = "";
				GetConditionAction(tempTable, nControl, ref condition, ref action);
				ReplaceParameters(ref condition, 0);
				bladeText.Action = action;
				bladeText.Condition = condition;
				
				
				// The validation handler is what lets the form check input; static labels,
				// discrete edits and IP controls never get one.
				bladeText.OnControlEvent += new BladeTextBox.ControlEvent(OnControlEvent);
				bladeText.OnEnterKeyPressed += new EnterKeyPressed(Control_OnEnterKeyPressed);
				bladeText.OnControlValidate += new BladeTextBox.ValidateEvent(OnControlValidate);
			}
			catch (System.Exception)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Builds a button without a buddy label. Its font comes from GetButtonFont, and its click
		/// target comes from the "OnClick" table row selected by m_nButtonCount rather than
		/// nControl. A click raises OnButtonClick with those prepared arguments.
		/// </summary>
		private bool CreateButton(DataSet dataSet, int nControl, ref BladeButton bladeButton)
		{
			Point point = new Point();
			Size ctrlSize = new Size();
			DataTable globalSection;
			ButtonEventArgs args;
			string tempString;
			try
			{
				string label = dataSet.Tables["Control"].Rows[nControl]["label"].ToString();
				if (label.Length > 0)
					bladeButton.Text = GetMultilingualText(Convert.ToInt32(label));
				
				DataTable attr = dataSet.Tables["attributes"];
				bladeButton.Font = GetButtonFont(attr, nControl);

				int BtnX, BtnY, tmpWidth, tmpHeight;
				// Buttons are placed only by x2/y2; the x1/y1 columns are not read here.
				BtnX= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["x2"].ToString());
				if (BtnX > 0)
					point.X = BtnX * m_pControlPanel.Width /100;
				bladeButton.PercentX = BtnX;
				BtnY= Convert.ToInt32(dataSet.Tables["location"].Rows[nControl]["y2"].ToString());
				if (BtnY > 0)
					point.Y = BtnY * m_nPanelHeight / 100;
				bladeButton.Location = point;
				tmpWidth = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["width"].ToString());
				if (tmpWidth > 0)
					ctrlSize.Width = tmpWidth * m_pControlPanel.Width / 100;
				bladeButton.PercentWidth = tmpWidth;
				tmpHeight = Convert.ToInt32(dataSet.Tables["size"].Rows[nControl]["height"].ToString());
				if (tmpHeight > 0)
					ctrlSize.Height = tmpHeight * m_nPanelHeight / 100;
				else
					ctrlSize.Height = bladeButton.Size.Height;
				bladeButton.Size = ctrlSize;

				Color foreColor = m_pControlPanel.ForeColor;
				label = attr.Rows[nControl]["color"].ToString();
				if (label.Length > 0)
					foreColor = FormUtils.GetColor(label);
				bladeButton.ForeColor = Color.White;
				label = attr.Rows[nControl]["align"].ToString();
				if (label.Length > 0)
					bladeButton.TextAlign = FormUtils.GetAlignment(label);
              
				
				// "OnClick" is not null-checked like the focus tables, so a missing table throws
				// and the method returns false; a counter past its last row does the same.
				globalSection = dataSet.Tables["OnClick"];
				// Form, function, Read and Write values go through ReplaceParameters; the call
				// order value is used as read.
				tempString = globalSection.Rows[m_nButtonCount][constColNameForm].ToString();
				ReplaceParameters(ref tempString, 0);
				string tempString2;
				tempString2 = globalSection.Rows[m_nButtonCount][constColNameFunction].ToString();
				ReplaceParameters(ref tempString2, 0);
				string tempString3;
				tempString3 = globalSection.Rows[m_nButtonCount][constColNameCallOrder].ToString();
				string tempString4 = globalSection.Rows[m_nButtonCount]["Read"].ToString();
				ReplaceParameters(ref tempString4, 0);
				string tempString5 = globalSection.Rows[m_nButtonCount]["Write"].ToString();
				ReplaceParameters(ref tempString5, 0);
				
				// The five strings are passed in the order form, function, call order, read,
				// write.
				args = new ButtonEventArgs(tempString, tempString2, tempString3, tempString4, tempString5);
				bladeButton.ButtonEvent = args;

				DataTable tempTable = dataSet.Tables["refresh"];
				string condition = "", action = "";
				// As with the other controls, only the condition is put through ReplaceParameters.
				GetConditionAction(tempTable, nControl, ref condition, ref action);
				ReplaceParameters(ref condition, 0);
				bladeButton.Action = action;
				bladeButton.Condition = condition;

				// Only the click handler is subscribed; buttons get no focus, Enter key or
				// validation handlers here.
				bladeButton.OnButtonClick += new BladeButton.ButtonClickEvent(OnButtonClick);

			}
			catch (System.Exception)
			{
				// Any error leaves the button partly set up, possibly without ButtonEvent, and
				// reports false.
				return false;
			}

			return true;
		}
	}
}
