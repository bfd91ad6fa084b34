/*
 * Provides a text box with alphanumeric, integer or decimal editing, chosen through Number and
 * Decimal. KeyPress filters keys for the active mode, and Enter runs the same restore-and-validate
 * step as the Validating event before raising OnEnterKeyPressed. Validation is delegated to an
 * OnControlValidate subscriber when ValidateRequired is set, and a failure while focused shows a
 * message through the form set by SetParentForm. Text reads commas as dots, and in decimal mode it
 * formats assigned values with Precision.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// The textbox for Blade Console that can be used for numbers and text.
	/// </summary>
	internal class BladeTextBox : System.Windows.Forms.TextBox
	{
		// values for m_nEditType
		private const int BLADETEXT_ALPHANUMERIC = 0;
		private const int BLADETEXT_NUMBER		 = 1;
		private const int BLADETEXT_FLOAT		 = 2;

		private System.Windows.Forms.Panel m_ParentPanel;

		/// <summary>
		/// The edit mode; the Number and Decimal setters switch it.
		/// </summary>
		private int m_nEditType = BLADETEXT_ALPHANUMERIC;
		/// <summary>
		/// -1 leaves assigned decimal text unformatted.
		/// </summary>
		private int m_nPrecision = -1;
		private double m_dMinVal = Double.MinValue;
		private double m_dMaxVal = Double.MaxValue;
		private string m_sControlId;
		private string m_LastString = "0";
		private ControlEventArgs m_GotFocusArgs;
		private ControlEventArgs m_LostFocusArgs;
		public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
		public event ControlEvent OnControlEvent;
		public delegate bool ValidateEvent(object sender,
			ValidateEventArgs vldEventArgs);
		public event ValidateEvent OnControlValidate;
		public event EnterKeyPressed OnEnterKeyPressed;
		private string m_sAction;
		private string m_sCondition;
		private System.Windows.Forms.Label m_LabelBuddy;
		private int		m_nArrayIndex = -1;
		private string m_sFormName = "";

		// flag to tell the console parameters to be checked for any
		// range requirements
		private bool m_bValidateRequired = false;

		// use this string to avoid the weird string manipulation
		// as the user tries to enter a double 
		private string m_sInitialString = "";

		// hold a pointer to the Blade form for in case we need
		// to present a warning
		private BladeForm m_bParentForm = null;

		private int m_nPercentLabelX = 0;
		private int m_nPercentX = 0;
		private int m_nPercentWidth = 0;

		internal BladeTextBox()
		{
			this.KeyPress += new KeyPressEventHandler(BladeTextBox_KeyPress);
			this.GotFocus += new EventHandler(BladeTextBox_GotFocus);
			this.LostFocus += new EventHandler(BladeTextBox_LostFocus);
			this.Validating += new
				System.ComponentModel.CancelEventHandler(BladeTextBox_Validating);
			m_sControlId = "";
		}

		public  void SetParentForm(BladeForm bladeForm)
		{
			m_bParentForm = bladeForm;
		}

		public System.Windows.Forms.Label LabelBuddy
		{
			get {return 	m_LabelBuddy;}
			set {	m_LabelBuddy = value;}
		}


		public void AddToPanel(System.Windows.Forms.Panel parentPanel)
		{
			m_ParentPanel = parentPanel;
			if(LabelBuddy != null)
				m_ParentPanel.Controls.Add(m_LabelBuddy);
			m_ParentPanel.Controls.Add(this);
		}


		public string ControlId 
		{
			get{ return m_sControlId; }
			set{ m_sControlId = value; }
		}

		public ControlEventArgs GotFocusArgs 
		{
			get
			{
				if(m_GotFocusArgs != null)
				{
					m_GotFocusArgs.ControlId = ControlId;
					m_GotFocusArgs.Value = Text;
					m_GotFocusArgs.ArrayIndex = ArrayIndex;
				}
				return m_GotFocusArgs;
			}

			set{ m_GotFocusArgs = value; }
		}

		public ControlEventArgs LostFocusArgs 
		{
			get
			{
				if(m_LostFocusArgs != null)
				{
					m_LostFocusArgs.ControlId = ControlId;
					m_LostFocusArgs.Value = Text;
					m_LostFocusArgs.ArrayIndex = ArrayIndex;
				}
				return m_LostFocusArgs;
			}

			set{ m_LostFocusArgs = value; }
		}

		private void BladeTextBox_KeyPress(object sender,
				System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter is handled only when OnEnterKeyPressed has a subscriber. Blank input is
			// restored first, and a failed validation stops the event; otherwise subscribers
			// receive the refreshed LostFocusArgs. Enter never reaches the character filter.
			if(e.KeyChar == '\r')
			{
				if(OnEnterKeyPressed != null)
				{

					VerifyTextAndUpdateDef();
					if(!ValidateData())
					{
						if( this.Focused )
						{
							m_bParentForm.DisplayFormMessage(1940, BladeForm.MESSAGEBOX_ERROR);
						}
						return;
					}
					OnEnterKeyPressed(this, LostFocusArgs);
				}
				return;
			}

			// Alphanumeric mode accepts every key.
			switch(m_nEditType)
			{
				case BLADETEXT_ALPHANUMERIC:
				default:
					return;

				case BLADETEXT_FLOAT:
				{
					// handle only 0-9, \b for backspace and '.' or ',' for decimal point
					if( !((e.KeyChar >= '0' && e.KeyChar <= '9') || 
						  (e.KeyChar == '.')    ||
						  (e.KeyChar == ','	   ) ||
						  (e.KeyChar == '\b')))
					{
						e.Handled = true;
						break;
					}

					// handle only one '.' character
					if(e.KeyChar == '.')
					{
						// A second '.' is rejected unless the selection it replaces contains the
						// existing one. For example, with "1.5" and no selection '.' is rejected,
						// but with "1.5" selected it is accepted.
						int nDecimalPoint = Text.IndexOf(".");
						// Period is always invalid if decimal point is not first period
						if(nDecimalPoint != -1 && -1 == SelectedText.IndexOf("."))
						{
							e.Handled = true;
							break;
						}
						break;
					}

					// handle only one ',' character
					if(e.KeyChar == ',')
					{
						int nComma = Text.IndexOf(".");
						// Comma is always invalid if decimal point is not first comma
						if(nComma != -1 && -1 == SelectedText.Replace(',', '.').IndexOf("."))
						{
							e.Handled = true;
							break;
						}
						break;
					}
					if(e.KeyChar == '\b')
						break;

					int nDecimalPointIndex;
					nDecimalPointIndex = Text.IndexOf(".");
		
					int nCommaPointIndex;
					nCommaPointIndex = Text.IndexOf(",");

					// When a separator is present it does not count toward MaxLength. With
					// MaxLength 4, "12.3" still accepts a digit, but "1234" does not; the limit
					// applies only when nothing is selected.
					if(nDecimalPointIndex != -1 || nCommaPointIndex != -1)
					{
						if(Text.Length-1 >= MaxLength && SelectionLength == 0)
						{
							e.Handled = true;
							break;
						}
					}
					else
					{
						if(Text.Length  >= MaxLength && SelectionLength == 0)
						{
							e.Handled = true;
							break;
						}
					}
					break;

				}
				case BLADETEXT_NUMBER:
				{
					// handle only 0-9 and \b for backspace
					if(!((e.KeyChar >= '0' && e.KeyChar <= '9') ||
						(e.KeyChar == '\b')))
					{
						e.Handled = true;
					}
                    m_LastString = Text;

					break;
				}
			}
		}

		/// <summary>
		/// Setting false resets the mode only if it is currently integer, so Number=false leaves
		/// decimal mode alone; the same holds for Decimal.
		/// </summary>
		public bool Number
		{
			get
			{
				if(m_nEditType == BLADETEXT_NUMBER)
					return true;
				return false;
			}
			set
			{
				if(value)
					m_nEditType = BLADETEXT_NUMBER;
				else
				{
					if(m_nEditType == BLADETEXT_NUMBER)
						m_nEditType = BLADETEXT_ALPHANUMERIC;
				}
			}
		}

		public bool Decimal
		{
			get
			{
				if(m_nEditType == BLADETEXT_FLOAT)
					return true;
				return false;
			}
			set
			{
				if(value)
					m_nEditType = BLADETEXT_FLOAT;
				else
				{
					if(m_nEditType == BLADETEXT_FLOAT)
						m_nEditType = BLADETEXT_ALPHANUMERIC;
				}
			}
		}

		
		/// <summary>
		/// For numeric modes, blank text or a lone separator is replaced by the last accepted
		/// value; any other text becomes the new accepted value. For example, after "12" is
		/// accepted and then cleared, validation puts "12" back.
		/// </summary>
		private void VerifyTextAndUpdateDef()
		{
			if(( m_nEditType == BLADETEXT_FLOAT ) ||
				 ( m_nEditType == BLADETEXT_NUMBER ))
			{
				string sTemp;

				sTemp = base.Text;
				sTemp = sTemp.Trim();
				if(sTemp.Length == 0 ||
					sTemp == "." ||
					sTemp == ",")
				{
					base.Text = m_sInitialString;
					return;
				}
				m_sInitialString = base.Text;
			}
		}

		public new string Text
		{
			get
			{
				String aString;
				aString = base.Text;
				aString = aString.Replace(',', '.');
				return aString;
			}

			set
			{
				m_sInitialString = value;

				if(m_nEditType == BLADETEXT_FLOAT )
				{
					string sTemp;

					sTemp = value;
					if( sTemp.Length > 0 && m_nPrecision >= 0)
					{
						string sFormatting;
						double dVal = System.Convert.ToDouble(sTemp);
						sFormatting = "F" + m_nPrecision;
						sTemp = dVal.ToString(sFormatting);
						base.Text = sTemp;
					}
					else
						base.Text = sTemp;
					m_LastString = sTemp;
				}
				else
					base.Text = value;
			}
		}
		
		private void BladeTextBox_GotFocus(object sender, System.EventArgs e)
		{
            // Focus events are raised only while the box is enabled, visible and not read-only.
            if ((OnControlEvent != null) && Enabled && Visible && !base.ReadOnly)
			{
				OnControlEvent(this, GotFocusArgs);
			}
		}

		private void BladeTextBox_LostFocus(object sender, System.EventArgs e)
		{
			if ((OnControlEvent != null) && Enabled && Visible && !base.ReadOnly)
			{
				OnControlEvent(this, LostFocusArgs);
			}
		}
	
		public int Precision
		{
			get {return m_nPrecision;}
			set {m_nPrecision = value;}
		}

		public void Dispose()
		{
			if(m_LabelBuddy != null)
				m_LabelBuddy.Dispose();
			base.Dispose();
		}
	
		public new bool Visible
		{
			get{ return base.Visible; }
			set
			{
				base.Visible = value;
				if(LabelBuddy != null)
					LabelBuddy.Visible = value;
			}
		}

		/// <summary>
		/// This setter toggles ReadOnly rather than base Enabled, so the getter still reports
		/// base.Enabled; the focus handlers check ReadOnly, so setting it false stops their events.
		/// </summary>
		public new bool Enabled
		{
			get{ return base.Enabled; }
			set
			{
				base.ReadOnly = !value;

				if(LabelBuddy != null)
					LabelBuddy.Enabled = value;
			}
		}

		public string Condition 
		{
			get{ return m_sCondition; }
			set{ m_sCondition = value; }
		}

		public string Action 
		{
			get{ return m_sAction; }
			set{ m_sAction = value; }
		}

		private void BladeTextBox_TextChanged(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// Cancelling keeps focus in the box until the value passes validation.
		/// </summary>
		private void BladeTextBox_Validating(object sender, 
			System.ComponentModel.CancelEventArgs e)
		{
			VerifyTextAndUpdateDef();
			if(!ValidateData())
			{
				if( this.Focused )
				{
					m_bParentForm.DisplayFormMessage(1940, BladeForm.MESSAGEBOX_ERROR);

				}
				e.Cancel = true;
			}
			
		}

		/// <summary>
		/// Returns true when there is no subscriber or ValidateRequired is off; otherwise it
		/// returns the subscriber's verdict on FormName, ControlId and the comma-normalised Text.
		/// </summary>
		public bool ValidateData()
		{
			if(OnControlValidate != null && ValidateRequired)
			{
				ValidateEventArgs vEventArgs
					= new ValidateEventArgs(FormName, ControlId, this.Text);
				if(!OnControlValidate(this, vEventArgs))
					return false;
			}
			return true;
		}

		public int PercentLabelX
		{
			get {return m_nPercentLabelX;}
			set {m_nPercentLabelX = value;}
		}
		public int PercentX
		{
			get {return m_nPercentX;}
			set {m_nPercentX = value;}
		}
		public int PercentWidth
		{
			get {return m_nPercentWidth;}
			set {m_nPercentWidth = value;}
		}


		/// <summary>
		/// Uses the same percentage layout as the static label: X positions and width come from
		/// integer percentages of Parent.Width, and Y is kept.
		/// </summary>
		public void ResizeControl()
		{
			Point aPoint;
			
			aPoint = new Point();
			if(LabelBuddy != null)
			{
				
				aPoint.X = (PercentLabelX * Parent.Width) / 100;
				aPoint.Y = LabelBuddy.Location.Y;
				LabelBuddy.Location = aPoint;
			}
			aPoint.X = (PercentX * Parent.Width) / 100;
			aPoint.Y = this.Location.Y;
			this.Location = aPoint;
			Width = (PercentWidth * Parent.Width) / 100;
		}

		public int ArrayIndex
		{
			get {return m_nArrayIndex;}
			set {m_nArrayIndex = value;}
		}

		public string FormName
		{
			get {return m_sFormName;}
			set {m_sFormName = value;}
		}

		public bool ValidateRequired
		{
			get {return m_bValidateRequired;}
			set {m_bValidateRequired = value;}
		}

		public double MinValue
		{
			get {return m_dMinVal;}
			set {m_dMinVal = value;}
		}

		public double MaxValue
		{
			get {return m_dMaxVal;}
			set {m_dMaxVal = value;}
		}

	}
}
