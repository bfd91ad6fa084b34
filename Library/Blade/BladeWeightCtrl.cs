/*
 * A weight-entry control pairs a text box for the number with either a drop-down of units or a
 * fixed unit label, chosen once in the constructor. After AddToPanel the child boxes become
 * siblings of this control inside a panel, and UpdateControlPosition places them from this
 * control's own Location and size on every resize. Setting Text parses a "value unit" string into
 * the two parts; reading it joins them again with '.' as the decimal mark. Focus, edit and
 * Enter-key activity is posted to OnControlEvent and OnEnterKeyPressed with argument objects that
 * callers assign. On Validating the text is restored if left blank, and then OnControlValidate is
 * consulted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Blade;
using RenreVex.Windows.Forms;

namespace Blade
{
    /// <summary>
    /// This control represents a weight input. It consists of a textbox for weight value
    /// and a combobox to select a unit
    /// </summary>
    public class BladeWeightCtrl:System.Windows.Forms.Control
	{

        #region Events
        /// <summary>
        /// Raised only by OnWeightValueChange and OnWeightUnitChange, each with a WeightControlArgs
        /// snapshot of the current text and unit.
        /// </summary>
        public event					UIWeightValueChanged WgtValChange;
        public event					UIWeightUnitChanged WgtUnitChange;

        /// <summary>
        /// In label mode this is raised from Weight_LostFocus, and only while OnControlEvent has a
        /// subscriber and the text box is enabled, visible and writable; in combo mode
        /// Unit_LostFocus raises it without those conditions.
        /// </summary>
        public event                    System.EventHandler LostFocus;
        public event EnterKeyPressed EnterKeyPress;
        /// <summary>
        /// Raised on Enter in the unit combo, or in the text box when there is no combo; the
        /// argument passed is LostFocusArgs, which is null until a caller assigns it.
        /// </summary>
        public event EnterKeyPressed OnEnterKeyPressed;


        public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
        /// <summary>
        /// Single channel for got-focus, edit and lost-focus posts; subscribers tell them apart by
        /// which of GotFocusArgs, EditArgs or LostFocusArgs arrives.
        /// </summary>
        public event ControlEvent OnControlEvent;

        /// <summary>
        /// Returning false makes ValidateData fail, which cancels the text box's Validating and
        /// keeps focus in it.
        /// </summary>
        public delegate bool ValidateEvent(object sender, ValidateEventArgs vldEventArgs);

        public event ValidateEvent OnControlValidate;  


        #endregion

        #region Variables

        private System.Windows.Forms.TextBox				m_txtWtValue;
        private RenreVex.Windows.Forms.BladeFlatComboBox	m_cmbWtUnit;
        private System.Windows.Forms.Label					m_lblWtUnit;
        /// <summary>
        /// Fixed by the constructor: when true only m_cmbWtUnit is created, otherwise only
        /// m_lblWtUnit, and the other stays null.
        /// </summary>
        private bool					m_bUnitCombo;
        private System.Windows.Forms.Label					m_LabelBuddy;

        private string					m_sControlId;
        /// <summary>
        /// Assigned only by AddToPanel; ResizeControl reads its width, so AddToPanel has to run
        /// first.
        /// </summary>
        private System.Windows.Forms.Panel					m_ParentPanel;

        // Dynamic UI variables
        private ControlEventArgs		m_GotFocusArgs;
        /// <summary>
        /// These argument objects come from outside; their getters overwrite ControlId, Value and
        /// ArrayIndex on every read.
        /// </summary>
        private ControlEventArgs		m_LostFocusArgs;
        private ControlEventArgs        m_EditArgs;

        private int m_nArrayIndex = -1;
        private bool m_bValidateRequired = false;
        
       
		#endregion


		#region Constructors / destructor

        /// <summary>
        /// Validating calls DisplayFormMessage on this form when ValidateData fails, so
        /// SetParentForm has to be called before a validation can fail.
        /// </summary>
        private BladeForm m_bParentForm = null;

        public void SetParentForm(BladeForm bladeForm) { m_bParentForm = bladeForm;  }


        /// <summary>
        /// With the default false, ValidateData returns true even when OnControlValidate has a
        /// subscriber.
        /// </summary>
        public bool ValidateRequired { get{ return m_bValidateRequired; } set { m_bValidateRequired = value; } }
		/// <summary>
		/// bCombo specifies if the user should select the weight
		/// units from a combobox or use a static label. If bCombo is true
		/// it will use combobox otherwise it will use label
		/// </summary>
		public			BladeWeightCtrl(bool bCombo)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // Dynamic UI code
            m_sControlId = "";

			this.GotFocus += new System.EventHandler(this.BladeWeightCtrl_GotFocus);

			// Create text box and attach it as a child
			m_bUnitCombo				= bCombo;
			// The text box exists in both modes; it starts as a child of this control and
			// AddToPanel later re-adds it to the panel, which moves it there.
			m_txtWtValue				= new System.Windows.Forms.TextBox();
			m_txtWtValue.Parent			= this;
			if (m_bUnitCombo)
			{
				m_cmbWtUnit					= new RenreVex.Windows.Forms.BladeFlatComboBox();
				m_cmbWtUnit.Parent			= this;
				// DropDownList allows only listed items, so the unit can only be one of the
				// entries added by LoadUnits.
				m_cmbWtUnit.DropDownStyle	= ComboBoxStyle.DropDownList;
				// SelectionChangeCommitted fires for user choices only, so the WeightUnit and Unit
				// setters, which set SelectedIndex, post no edit event.
				m_cmbWtUnit.SelectionChangeCommitted	+= new System.EventHandler(this.Weight_UnitChanged);
			

                m_cmbWtUnit.KeyPress += new KeyPressEventHandler(m_cmbWtUnit_KeyPress);

               m_cmbWtUnit.LostFocus += new EventHandler(Unit_LostFocus);
            }
			else
			{
				m_lblWtUnit					= new System.Windows.Forms.Label();
				m_lblWtUnit.Parent			= this;
                m_lblWtUnit.TextAlign       = ContentAlignment.MiddleLeft;

				// Keeps tabbing from the text box going straight to the next control rather than
				// stopping on the label.
				m_lblWtUnit.TabStop			= false;

                
			}
		
			// Set text box properties
			
			m_txtWtValue.MaxLength		= 11;
			m_txtWtValue.TextAlign		= System.Windows.Forms.HorizontalAlignment.Left;
			// TextChanged also fires when the text is set in code, so the Text and WeightValue
			// setters can post EditArgs through Weight_ValueChanged.
			m_txtWtValue.TextChanged	+= new System.EventHandler(this.Weight_ValueChanged);
			m_txtWtValue.LostFocus	+= new System.EventHandler(this.Weight_LostFocus);
			m_txtWtValue.KeyPress += new KeyPressEventHandler(Edit_KeyPress);
			this.m_txtWtValue.GotFocus		+= new System.EventHandler(this.m_txtWtValue_GotFocus);
			// Validating runs before focus leaves; cancelling it in m_txtWtValue_Validating keeps
			// the caret in the text box.
			this.m_txtWtValue.Validating	+= new System.ComponentModel.CancelEventHandler(this.m_txtWtValue_Validating);
		}
		protected override void Dispose(bool disposing) 
		{
			// Child controls are disposed only on an explicit dispose, not from a finalizer.
			if (disposing)
			{
				if (m_txtWtValue != null)
					m_txtWtValue.Dispose();
				if (m_cmbWtUnit != null)
					m_cmbWtUnit.Dispose();
				if (m_lblWtUnit != null)
					m_lblWtUnit.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
        // Position the text box and combo box within the control
        private void UpdateControlPosition()
        {
            // The text box takes 57% of the width, truncated, and the unit part takes the rest:
            // Width 200 gives 114 and 86, with the unit part starting 2 pixels past the text box.
            int nCtrlWidth = (int)(this.Width * .57);
            int nComboWidth = this.Width - nCtrlWidth;

            m_txtWtValue.Width = nCtrlWidth;
            m_txtWtValue.Height = this.Height;
            // The text box is placed at this control's own Location rather than (0,0) because
            // after AddToPanel it is a sibling in the panel, so both use the panel's coordinates.
            m_txtWtValue.Location = new Point(this.Location.X, this.Location.Y);
            m_txtWtValue.BorderStyle = BorderStyle.FixedSingle;

            if (m_bUnitCombo)
            {
                m_cmbWtUnit.Width = nComboWidth;
                m_cmbWtUnit.Height = this.Height;
                m_cmbWtUnit.Location = new Point(m_txtWtValue.Location.X + m_txtWtValue.Width + 2, m_txtWtValue.Location.Y);
                // A combo's height follows its font, so this control takes the combo's actual
                // height; the change raises SizeChanged once more, and the layout settles when the
                // heights match.
                this.Height = m_cmbWtUnit.Height;
            }
            else
            {
                this.Height = m_txtWtValue.Height;
                m_lblWtUnit.Width = nComboWidth;
                m_lblWtUnit.Height = this.Height;
                m_lblWtUnit.Location = new Point(m_txtWtValue.Location.X + m_txtWtValue.Width + 2, m_txtWtValue.Location.Y);
            }
        }

		private void InitializeComponent()
		{
            this.SizeChanged += new System.EventHandler(this.Weight_SizeChanged);
		}

        /// <summary>
        /// Wired in InitializeComponent, so every size change, including Width set by
        /// ResizeControl, runs the layout again.
        /// </summary>
        private void Weight_SizeChanged(object sender, System.EventArgs e)
        {
            UpdateControlPosition();
        }

        #region Properties
		/// <summary>
		/// Returns the raw text, so a comma entered as the decimal mark is kept, unlike in Text.
		/// </summary>
		public string		WeightValue
		{
			get 
			{
				return m_txtWtValue.Text;
			}
			set 
			{
				m_txtWtValue.Text = value;
			}
		}
		
		public string		WeightUnit
		{
			get
			{
				// Empty string when no unit is selected, for example after an unmatched WeightUnit
				// assignment.
				if (m_bUnitCombo)
					return (m_cmbWtUnit.SelectedItem != null) ? m_cmbWtUnit.SelectedItem.ToString() : "";
                else
                    return m_lblWtUnit.Text;
                
              
			}
			set
			{
				if (m_bUnitCombo)
				{
					// Set to dropdown list style
					m_cmbWtUnit.DropDownStyle = ComboBoxStyle.DropDownList;

					// Select the unit.		
					int nItem = m_cmbWtUnit.FindString(value);
					// FindString matches a case-insensitive prefix, so "l" selects the first unit
					// starting with l; with no match it returns -1, which clears the selection.
					m_cmbWtUnit.SelectedIndex = nItem;
				}
				else
				{
                    
					m_lblWtUnit.Text = value;
				}
			}
		}

		/// <summary>
		/// This method takes a string that has a unit and its conversion
		/// value separated by '='. The two values are separated by ','.
		/// E.g. g = 0.1, k = 0.0001, lb = 0.000221, oz = 0.0035274
		/// </summary>
		/// <param name="sUnits">String that contains the values</param>
		public void			LoadUnits(string sUnits)
		{
			// Only combo mode keeps a list, and an empty string adds nothing; items are appended,
			// so calling it twice lists each unit twice.
			if (!m_bUnitCombo || sUnits.Length == 0)
				return;
            string s = sUnits;
            while (true)
            {
                string sUnit;
                // Trace of "g = 0.1, k = 0.0001": the comma at 7 gives "g = 0.1", cut at '=' and
                // trimmed to "g"; the rest " k = 0.0001" has no comma and yields "k".
                int nIndex = s.IndexOf(',');
                if (nIndex == -1)
                {
                    // Get the last unit and exit
                    if (s.Length > 0)
                    {
                        int nSeparatorIndex = s.IndexOf('=');
                        if (nSeparatorIndex != -1)
                            sUnit = s.Substring(0, nSeparatorIndex);
                        else
                            sUnit = s;

                        sUnit = sUnit.Trim();
                        m_cmbWtUnit.Items.Add(sUnit);
                    }
                    return;
                }
                // An empty segment, as in "a,,b", adds an empty item; a segment without '=' is
                // added whole after trimming.
                sUnit = s.Substring(0, nIndex);
                int nSep = sUnit.IndexOf('=');
                if (nSep != -1)
                {
                    sUnit = sUnit.Substring(0, nSep);
                }
                sUnit = sUnit.Trim();
                s = s.Remove(0, nIndex + 1);

                m_cmbWtUnit.Items.Add(sUnit);
            }
        }

        /// <summary>
        /// Pass in the weight in the following format: x.y u
        /// x is the integral value, y is the fraction, u is the unit
        /// </summary>
        private void		ParseWeightAndUpdate(string sWeight)
        {
            sWeight = sWeight.Trim();
			// Only the first space splits value from unit: "12.5 lb" gives index 4, value "12.5"
			// and unit "lb", which goes through the prefix match in WeightUnit.
			int nUnitIndex = sWeight.IndexOf(" ");

            string sValue;
            string sUnit;
			if (nUnitIndex == -1)
			{
				// Without a space the whole string must convert as a number in the current
				// culture; if it does, it becomes the text, and in either case the first unit is
				// selected.
				try
				{
					// Will fail if it is not a numerical value (watch for a invalid weight unit value)
					double dVal = Convert.ToDouble(sWeight);
					
					m_txtWtValue.Text = sWeight;
					if ((m_bUnitCombo) && (m_cmbWtUnit.Items.Count > 0))
						m_cmbWtUnit.SelectedIndex = 0;
				}
				catch (Exception)
				{
					if ((m_bUnitCombo) && (m_cmbWtUnit.Items.Count > 0))
						m_cmbWtUnit.SelectedIndex = 0;
				}
			}
			else
			{
                // The value part is not checked as a number here, and everything after the first
                // space, spaces included, is handed to WeightUnit as the unit.
                sValue = sWeight.Substring(0, nUnitIndex+1);
                sUnit = sWeight.Remove(0, nUnitIndex + 1);
				WeightValue = sValue.Trim();
				WeightUnit = sUnit.Trim();
			}
        }

        #endregion
        #region Overriden methods
        public string Weight
        {
			// Alias of Text, so it reads and writes the same "value unit" form.
			set { Text = value; }
			get { return Text; }
		}
		public override string Text 
		{
			get 
			{
				// A comma is returned as '.', so "3,5" with unit "kg" reads as "3.5 kg", a form
				// the Text setter parses back into the same parts.
				string sValue = m_txtWtValue.Text.Replace(',','.');
				if (m_bUnitCombo)
				{
					return String.Format("{0} {1}",sValue ,m_cmbWtUnit.Text);
				}
				else
				{
					return String.Format("{0} {1}", sValue, m_lblWtUnit.Text);
				}
				
			}
			set
			{
				ParseWeightAndUpdate(value);
				// The parsed value becomes the fallback that VerifyTextAndUpdateDef restores when
				// the user leaves the field blank.
				m_sInitialNumbers = WeightValue;
			}

		}

        #endregion
        #region Event handlers
        /// <summary>
        /// Notify any callback that weight value has changed
        /// </summary>
        /// 
        private void Weight_ValueChanged(object sender,System.EventArgs e)
        {
            // No Post event for UI Builder forms
            if ((OnControlEvent != null) && (m_txtWtValue.Enabled == true) && (m_txtWtValue.Visible == true) && (m_txtWtValue.ReadOnly == false) && (LostFocusArgs != null))
                OnControlEvent(this, EditArgs);

        }


        /// <summary>
        /// Notify any callback that weight unit has changed
        /// </summary>
        /// 
        private void Weight_UnitChanged(object sender,System.EventArgs e)
        {
            // No Post event for UI Builder forms
            if ((OnControlEvent != null) && (m_txtWtValue.Enabled == true) && (m_txtWtValue.Visible == true) && (m_txtWtValue.ReadOnly == false) && (LostFocusArgs != null))
                OnControlEvent(this, EditArgs);
        }

        /// <summary>
        /// Notify the container that value has been changed. The container will
        /// update the weight and unit to correct values.
        /// </summary>
        /// 
        private void Weight_LostFocus(object sender,System.EventArgs e)
        {
            // No Post event for UI Builder forms
            if ((OnControlEvent != null) && (m_txtWtValue.Enabled == true) && (m_txtWtValue.Visible == true) && (m_txtWtValue.ReadOnly == false))
            {
                // In label mode leaving the text box means leaving the whole control; in combo
                // mode focus usually moves on to the combo, whose handler raises LostFocus
                // instead.
                if (!m_bUnitCombo)
                {
                    if (LostFocus != null)
                        LostFocus(this, e);
                }
                if (LostFocusArgs != null)
                    OnControlEvent(this, LostFocusArgs);
            }
        }

        /// <summary>
        /// Also raises the control's own LostFocus in combo mode, before the lost-focus post to
        /// OnControlEvent.
        /// </summary>
        private void Unit_LostFocus(object sender,System.EventArgs e)
        {
            if (m_bUnitCombo)
            {
                if (LostFocus != null)
                    LostFocus(this, e);
            }

            // No Post event for UI Builder forms
            if ((OnControlEvent != null) && (m_txtWtValue.Enabled == true) && (m_txtWtValue.Visible == true) && (m_txtWtValue.ReadOnly == false) && (LostFocusArgs != null))
                OnControlEvent(this, LostFocusArgs);
        }


        /// <summary>
        /// Method called to raise WeightValueChanged event
        /// </summary>
        /// 
        protected virtual void OnWeightValueChange()
        {
            // The unit comes from whichever unit part exists, so this works in both modes.
            WeightControlArgs wta;
            if (m_bUnitCombo)
                wta = new WeightControlArgs(m_txtWtValue.Text, m_cmbWtUnit.Text);
            else
                wta = new WeightControlArgs(m_txtWtValue.Text, m_lblWtUnit.Text);

            if (WgtValChange != null)
                WgtValChange(this, wta);
        }


        /// <summary>
        /// Method called to raise WeightUnitChanged event
        /// </summary>
        /// 
        protected virtual void OnWeightUnitChange()
        {
            // Reads m_cmbWtUnit directly, which exists only in combo mode.
            WeightControlArgs wua = new WeightControlArgs(m_txtWtValue.Text, m_cmbWtUnit.Text);
            if (WgtUnitChange != null)
                WgtUnitChange(this, wua);
        }
        /// <summary>
        /// Method called to handle key press in text box
        /// </summary>
        /// 
        private void Edit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Allowed keys are digits, '.', ',' and backspace (8); Enter (13) moves focus to the
            // combo or raises OnEnterKeyPressed, and every other key, Enter included, is
            // swallowed.
            System.Windows.Forms.TextBox txtbox = (System.Windows.Forms.TextBox)sender;

            if ((e.KeyChar < '0') || (e.KeyChar > '9'))
            {
                if ((e.KeyChar != '.') && (e.KeyChar != (char)8)
                    && (e.KeyChar != ','))
                {
                    if (e.KeyChar == (char)13)
                    {
                        if (m_bUnitCombo)
                            m_cmbWtUnit.Focus();
                        else
                            if (OnEnterKeyPressed != null)
                                OnEnterKeyPressed(txtbox, LostFocusArgs);
                    }
                    e.Handled = true;
                }
                else
                {
                    // A second separator, '.' or ',', is refused unless the current selection
                    // contains the existing one, because typing then replaces that selection.
                    if (e.KeyChar == '.' || e.KeyChar == ',')
                    {
                        // Example: with text "1,5" the normalized "1.5" has '.' at 1, so a new ','
                        // is refused unless the selection includes the existing comma.
                        int index = m_txtWtValue.Text.Replace(',', '.').IndexOf(".");
                        if ((index != -1) && (m_txtWtValue.SelectedText.Replace(',', '.').IndexOf(".") == -1))
                            e.Handled = true;
                    }
                }
            }
        }
        private void BladeWeightCtrl_GotFocus(object sender,System.EventArgs e)
        {
            
        }
        #endregion
        #region Dynamic UI methods

        public string ControlId
        {
            set { m_sControlId = value; }
            get { return m_sControlId; }
        }
        public Label LabelBuddy
        {
            get { return m_LabelBuddy; }
            set { m_LabelBuddy = value; }
        }

        /// <summary>
        /// Only the label buddy and the child boxes are added to the panel, each given this
        /// control's Font; the panel is also the width base used by ResizeControl.
        /// </summary>
        public void AddToPanel(Panel parentPanel)
        {
            m_ParentPanel = parentPanel;

            if (m_LabelBuddy != null)
                m_ParentPanel.Controls.Add(m_LabelBuddy);

            m_txtWtValue.Font = Font;
            m_ParentPanel.Controls.Add(m_txtWtValue);

            if (m_bUnitCombo)
            {
                m_cmbWtUnit.Font = Font;
                m_ParentPanel.Controls.Add(m_cmbWtUnit);
            }
            else
            {
                m_lblWtUnit.Font = Font;
                m_ParentPanel.Controls.Add(m_lblWtUnit);
            }
        }

        /// <summary>
        /// Shifts the label buddy and this control; the child boxes take their place from
        /// this.Location only when UpdateControlPosition runs.
        /// </summary>
        public void InflateLocation(int xPos, int yPos)
        {
            if (m_LabelBuddy != null)
                m_LabelBuddy.Left += xPos;
            this.Left += xPos;
        }

        /// <summary>
        /// Unlike Dispose(bool), this also disposes the label buddy.
        /// </summary>
        public new void Dispose()
        {
            if (m_LabelBuddy != null)
                m_LabelBuddy.Dispose();

            if (m_txtWtValue != null)
                m_txtWtValue.Dispose();

            if (m_cmbWtUnit != null)
                m_cmbWtUnit.Dispose();

            if (m_lblWtUnit != null)
                m_lblWtUnit.Dispose();

            base.Dispose();
        }

        public string Condition { set { m_sCondition = value; } get { return m_sCondition; } }
        public string Action { set { m_sAction = value; } get { return m_sAction; } }

        /// <summary>
        /// Each read stamps the current ControlId, Text ("value unit") and ArrayIndex into the
        /// shared instance; it stays null if never assigned.
        /// </summary>
        public ControlEventArgs GotFocusArgs
        {
            get
            {
                if (m_GotFocusArgs != null)
                {
                    m_GotFocusArgs.ControlId = ControlId;
                    m_GotFocusArgs.Value = Text;
                    m_GotFocusArgs.ArrayIndex = this.ArrayIndex;
                }
                return m_GotFocusArgs;
            }
            set { m_GotFocusArgs = value; }
        }

        public ControlEventArgs LostFocusArgs
        {
            get
            {
                if (m_LostFocusArgs != null)
                {
                    m_LostFocusArgs.ControlId = ControlId;
                    m_LostFocusArgs.Value = Text;
                    m_LostFocusArgs.ArrayIndex = this.ArrayIndex;
                }
                return m_LostFocusArgs;
            }

            set { m_LostFocusArgs = value; }
        }

        public ControlEventArgs EditArgs
        {
            get
            {
                if (m_EditArgs != null)
                {
                    m_EditArgs.ControlId = ControlId;
                    m_EditArgs.Value = Text;
                    m_EditArgs.ArrayIndex = this.ArrayIndex;
                }
                return m_EditArgs;
            }
            set { m_EditArgs = value; }
        }

        /// <summary>
        /// Posts on entry only under the same enabled, visible and writable conditions as the other
        /// handlers.
        /// </summary>
        private void m_txtWtValue_GotFocus(object sender, System.EventArgs e)
        {
            // No Post event for UI Builder forms
            if ((OnControlEvent != null) && (m_txtWtValue.Enabled == true) && (m_txtWtValue.Visible == true) && (m_txtWtValue.ReadOnly == false))
                OnControlEvent(this, GotFocusArgs);
        }

        /// <summary>
        /// Hides the base property: the children live in the panel after AddToPanel, so they are
        /// shown or hidden one by one, and only when set through this type.
        /// </summary>
        public new bool Visible
        {
            set
            {
                base.Visible = value;
                this.m_txtWtValue.Visible = value;
                if (LabelBuddy != null)
                    LabelBuddy.Visible = value;
                if (m_lblWtUnit != null)
                {
                    m_lblWtUnit.Visible = value;
                }
                if (m_cmbWtUnit != null)
                {
                    m_cmbWtUnit.Visible = value;
                }

            }
            get { return base.Visible; }
        }

        /// <summary>
        /// The text box becomes read-only rather than disabled; since the handlers require ReadOnly
        /// to be false, disabling also stops the OnControlEvent posts.
        /// </summary>
        public new bool Enabled
        {
            set
            {
                base.Enabled = value;
                this.m_txtWtValue.ReadOnly = !value;
                if (LabelBuddy != null)
                    LabelBuddy.Enabled = value;
                if (m_lblWtUnit != null)
                {
                    m_lblWtUnit.Enabled = value;
                }
                if (m_cmbWtUnit != null)
                {
                    m_cmbWtUnit.Enabled = value;
                }

            }
            get { return base.Enabled; }
        }
        #endregion Dynamic UI methods

        /// <summary>
        /// The combo itself is passed as the sender here, not this control.
        /// </summary>
        private void m_cmbWtUnit_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((e.KeyChar == (char)13) && (OnEnterKeyPressed != null))
                OnEnterKeyPressed(sender, LostFocusArgs);
        }

        /// <summary>
        /// Returns false only when a handler exists, ValidateRequired is true, and the handler
        /// rejects the ControlId and Text pair.
        /// </summary>
        public bool ValidateData()
        {
            if ((OnControlValidate != null) && ValidateRequired)
            {
                ValidateEventArgs btnEventArgs = new ValidateEventArgs("", ControlId, Text);
                if (OnControlValidate(this, btnEventArgs) == false)
                    return false;
            }
            return true;
        }

		private void VerifyTextAndUpdateDef()
		{
			string strText = m_txtWtValue.Text;
			strText = strText.Trim();
			
			// Blank, whitespace-only or a lone separator counts as no value: "  " trims to "" and
			// the last value set through Text, or "" initially, is put back.
			if (strText.Length == 0 || strText == "." || strText == ",")
				m_txtWtValue.Text = m_sInitialNumbers;

			return;
		}
        private void m_txtWtValue_Validating(object sender,CancelEventArgs e)
        {

            // The text is restored first, so the validator sees the fallback rather than a blank
            // field.
            VerifyTextAndUpdateDef();
            if (ValidateData() == false)
            {
                m_bParentForm.DisplayFormMessage(1940, 2);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Percentages of the parent panel's width, used by ResizeControl.
        /// </summary>
        private int m_nPercentLabelX = 0;
        private int m_nPercentX = 0;
        private int m_nPercentWidth = 0;

        public int PercentLabelX
        {
            get { return m_nPercentLabelX; }
            set { m_nPercentLabelX = value; }
        }
        public int PercentX
        {
            get { return m_nPercentX; }
            set { m_nPercentX = value; }
        }

        public int PercentWidth
        {
            get { return m_nPercentWidth; }
            set { m_nPercentWidth = value; }
        }

        public int ArrayIndex
        {
            get { return m_nArrayIndex; }
            set { m_nArrayIndex = value; }
        }

		public bool WeightCombo { get { return m_bUnitCombo; } }

        public void ResizeControl()
        {
            Point pt = new Point();

            if (LabelBuddy != null)
            {
                // Multiplies before dividing to keep integer precision: PercentX 25 on a 400-pixel
                // panel gives x = 100, and PercentWidth 50 gives width 200, which
                // UpdateControlPosition splits 114/86.
                pt.X = PercentLabelX * m_ParentPanel.Width / 100;
                pt.Y = LabelBuddy.Location.Y;
                LabelBuddy.Location = pt;
            }
            pt.X = PercentX * m_ParentPanel.Width / 100;
            pt.Y = Location.Y;
            Location = pt;
            Width = PercentWidth * m_ParentPanel.Width / 100;

            UpdateControlPosition();

        }
        public int TabOrder
        {
            get { return m_txtWtValue.TabIndex; }
            set
            {
                m_txtWtValue.TabIndex = value;
                // The combo gets the next index so that Tab goes from the number to its unit.
                if (m_bUnitCombo)
                    m_cmbWtUnit.TabIndex = value + 1;
            }
        }

        public string UnitSharedVariable { get { return m_sUnitSharedVariable; } set { m_sUnitSharedVariable = value; } }
        private string m_sUnitSharedVariable;

        public string Unit
        {
            get { return m_sUnit; }
            set
            {
                m_sUnit = value;
                if (!m_bUnitCombo)
                    m_lblWtUnit.Text = m_sUnit;
                else
                {
                    // Matches exactly, unlike WeightUnit's prefix match; with no match the
                    // selection is left unchanged, yet the getter still returns the requested
                    // value.
                    int nIndex = m_cmbWtUnit.FindStringExact(m_sUnit);
                    if (nIndex != -1)
                    {
                        m_cmbWtUnit.SelectedIndex = nIndex;
                    }
                }
            }
        }
        private string m_sUnit;
        private string m_sAction;
        private string m_sCondition;

        /// <summary>
        /// Value restored by VerifyTextAndUpdateDef; set from WeightValue each time Text is
        /// assigned.
        /// </summary>
        private string m_sInitialNumbers = "";
	}
    /// <summary>
	/// Argument passed to handle the ValueChanged or UnitChanged event
	/// </summary>
	public class WeightControlArgs : System.EventArgs
	{
		/// <summary>
		/// Values are fixed at construction, so handlers get a snapshot rather than a live view of
		/// the control.
		/// </summary>
		private string sWeightVal;
		private string sWeightUnit;

		public WeightControlArgs(string sWgtVal, string sWgtUnit)
		{
			sWeightVal	= sWgtVal;
			sWeightUnit = sWgtUnit;
		}
		public string WeightValue
		{
			get {return sWeightVal;}
		}

		public string WeightUnit
		{
			get { return sWeightUnit; }
		}
	}
}
