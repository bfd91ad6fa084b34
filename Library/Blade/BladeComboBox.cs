/*
 * A drop-down list in which each visible item is paired with a hidden value, stored in
 * m_sSharedValueList at the same index as in Items. SetComboValues builds both lists from one
 * string, and SetSelectedValue and GetSelectedValue convert between hidden values and the selected
 * index. Focus and selection changes are reported through OnControlEvent with ControlEventArgs
 * objects supplied by the owner, which are refreshed in place with the current id, index and value
 * before each raise. The m_bUpdateValues flag lets SetSelectedValue change the selection without
 * that change being reported. An optional label buddy is added, shown, enabled, moved and disposed
 * together with the combo.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace Blade
{
	internal class BladeComboBox : RenreVex.Windows.Forms.BladeFlatComboBox
	{
		private Panel m_ParentPanel;
				
	
		private string m_sControlId;

		/// <summary>
		/// These args objects belong to the caller and are reused: each raise overwrites their
		/// ControlId and ArrayIndex, and also their Value when the selection maps to a hidden
		/// value.
		/// </summary>
		private ControlEventArgs m_GotFocusArgs;
		private ControlEventArgs m_LostFocusArgs;
		private ControlEventArgs m_SelEventArgs;

		private System.Windows.Forms.Label m_LabelBuddy;

		public int ArrayIndex
		{
			get
			{
				return m_nArrayIndex;
			}
			set
			{
				m_nArrayIndex = value;
			}
		}

		private int m_nArrayIndex = -1;

		private BladeForm m_BladeForm;

		public delegate void ControlEvent(Object sender, ControlEventArgs btnEventArgs);
		/// <summary>
		/// Hidden values kept parallel to Items, so entry i belongs to item i. It stays null until
		/// SetComboValues gets a non-blank string.
		/// </summary>
		private StringCollection m_sSharedValueList;

		public event BladeComboBox.ControlEvent OnControlEvent;
		public event EnterKeyPressed OnEnterKeyPressed;

		public BladeComboBox()
		{
			m_sControlId = "";
			GotFocus += new System.EventHandler(BladeComboBox_GotFocus);
			LostFocus += new System.EventHandler(BladeComboBox_LostFocus);
			SelectedIndexChanged += new System.EventHandler(BladeComboBox_SelectedIndexChanged);
			this.KeyPress += new KeyPressEventHandler(BladeComboBox_KeyPress);

		
			// With DropDownList the user can only choose an existing item and cannot type free
			// text.
			base.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		}

		
		public void AddToPanel(Panel parentPanel)
		{
			m_ParentPanel = parentPanel;
			// The label buddy must be assigned before this call to end up in the panel. It is
			// added before the combo itself.
			if(m_LabelBuddy != null)
				m_ParentPanel.Controls.Add(m_LabelBuddy);
			m_ParentPanel.Controls.Add(this);
		}


		public string ControlId
		{
			get
			{
				return m_sControlId;
			}
			set
			{
				m_sControlId = value;
			}
		}

		public ControlEventArgs GotFocusArgs
		{
			get
			{
				// Have to get current value before we return user set vars
				if(m_GotFocusArgs != null)
				{
					m_GotFocusArgs.ControlId = ControlId;
					m_GotFocusArgs.ArrayIndex = ArrayIndex;
					int nIndex = SelectedIndex;
					// When nothing is selected (-1) or no values are loaded, Value keeps whatever
					// it held after the previous raise.
					if(m_sSharedValueList != null && nIndex >= 0 && nIndex < m_sSharedValueList.Count )
					{
						m_GotFocusArgs.Value = m_sSharedValueList[nIndex];
					}
				}
				return m_GotFocusArgs;
			}
			set
			{
				m_GotFocusArgs = value;
			}
		}

		public ControlEventArgs LostFocusArgs
		{
			get
			{
				// Have to get current value before we return user set vars
				if(m_LostFocusArgs != null)
				{
					m_LostFocusArgs.ControlId = ControlId;
					m_LostFocusArgs.ArrayIndex = ArrayIndex;
					int nIndex = SelectedIndex;
					if(m_sSharedValueList != null && nIndex >= 0 && nIndex < m_sSharedValueList.Count )
					{
						m_LostFocusArgs.Value = m_sSharedValueList[nIndex];
					}
				}
				return m_LostFocusArgs;
			}
			set
			{
				m_LostFocusArgs = value;
			}
		}

		private void BladeComboBox_GotFocus(Object sender, System.EventArgs e)
		{
			if(OnControlEvent != null  && Enabled == true && Visible == true)
				OnControlEvent(sender, GotFocusArgs);

		}

		private void BladeComboBox_LostFocus(Object sender, System.EventArgs e)
		{
			if(OnControlEvent != null && Enabled == true && Visible == true)
				OnControlEvent(sender, LostFocusArgs);
		}

		private void InitializeComponent() 
		{
		}

		public void SetControlEventArgs(ControlEventArgs ControlEvents)
		{
			m_SelEventArgs = ControlEvents;
		}


		private bool m_bUpdateValues = false;

		private void BladeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The flag is cleared by the change it announced, also while the control is hidden,
			// disabled or has no handler, so the next change the user makes is reported.
			if(m_bUpdateValues == true)
			{
				m_bUpdateValues = false;
				return;
			}
			if(OnControlEvent != null  && Enabled == true && Visible == true && m_SelEventArgs != null)
			{
				FireComboEvent();
			}
		}

		/// <summary>
		/// Public so the owner can report the current selection without a change. It repeats the
		/// subscriber, Enabled and Visible checks, so a hidden or disabled combo raises nothing.
		/// </summary>
		public void FireComboEvent()
		{
			if(m_SelEventArgs == null)
				return;
			m_SelEventArgs.ControlId = ControlId;
			m_SelEventArgs.ArrayIndex = ArrayIndex;
			int nIndex = SelectedIndex;
			if(m_sSharedValueList != null && nIndex >= 0 && nIndex < m_sSharedValueList.Count )
			{
				m_SelEventArgs.Value = m_sSharedValueList[nIndex];
			}

			if(OnControlEvent != null && Enabled == true && Visible == true)
				OnControlEvent(this, m_SelEventArgs);
		}

		public void InflateLocation(int xPos, int yPos)
		{
			m_LabelBuddy.Left += xPos;
			Left += xPos;
		}

		public System.Windows.Forms.Label LabelBuddy
		{
			get
			{
				return m_LabelBuddy;
			}
			set
			{
				m_LabelBuddy = value;
			}
		}

		public void Dispose()
		{
			if(m_LabelBuddy != null)
				m_LabelBuddy.Dispose();
			base.Dispose();
		}

		private string m_sAction;
		private string m_sCondition;

		public string Condition
		{
			get
			{
				return m_sCondition;
			}
			set
			{
				m_sCondition = value;
			}
		}

		public string Action
		{
			get
			{
				return m_sAction;
			}
			set
			{
				m_sAction = value;
			}
		}

		/// <summary>
		/// This property is declared with new, so the label follows only when Visible is set
		/// through a BladeComboBox reference. Setting it through a Control reference changes only
		/// the combo.
		/// </summary>
		public new bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
				if(LabelBuddy != null)
					LabelBuddy.Visible = value;
			}
		}

		public new bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				base.Enabled  = value;
				if(LabelBuddy != null)
					LabelBuddy.Enabled = value;
			}
		}

		

		/// <summary>
		/// Input that is only whitespace returns at once and leaves the current items and values in
		/// place. FormUtils splits each entry into a hidden value and display text.
		/// </summary>
		public void SetComboValues(string sValues)
		{
			if(sValues.Trim().Length <= 0)
				return;

			ArrayList ItemList = new ArrayList();

			FormUtils.FillArrayList(sValues, ref ItemList);

			m_sSharedValueList = new StringCollection();

			string sVal;
			string sSharedValue = "";
			string sText = "";


			if(ItemList.Count <= 0)
				return;

			Items.Clear();

			string sItem;
			for(int i = 0; i < ItemList.Count; i ++)
			{
				sVal = ItemList[i].ToString();

				FormUtils.GetSharedVariableValue(sVal, ref sSharedValue, ref sText);

				// A blank hidden value becomes a single space so that the entry still holds its
				// index and the two lists stay aligned.
				if(sSharedValue.Trim().Length <= 0)
					sSharedValue = " ";

				m_sSharedValueList.Add(sSharedValue);

				if(sText.Length > 0)
					sItem = sText;
				else
					sItem = "";

				Items.Add(sItem);

			}



		}

		public void SetParentForm(BladeForm bladeForm)
		{
			m_BladeForm = bladeForm;
		}

		/// <summary>
		/// SelectedIndexChanged fires only when the index really changes, so the flag is set only
		/// in that case; otherwise it would swallow the user's next selection. For example, with
		/// values " ", "A" and "B", passing "B" selects index 2, while "Z" is not found and falls
		/// back to index 0.
		/// </summary>
		public void SetSelectedValue(string sVal)
		{
			int nIndex = (m_sSharedValueList == null) ? -1 : m_sSharedValueList.IndexOf(sVal);
			if(nIndex >= 0 && nIndex < Items.Count)
			{
				if(SelectedIndex != nIndex)
					m_bUpdateValues = true;
				SelectedIndex = nIndex;
			}
			else
			{
				if(Items.Count > 0)
				{
					if(SelectedIndex != 0)
						m_bUpdateValues = true;
					SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Returns an empty string when no values are loaded or nothing is selected.
		/// </summary>
		public string GetSelectedValue()
		{
			if(m_sSharedValueList == null)
				return "";

			int nIndex = SelectedIndex;
			if(nIndex < m_sSharedValueList.Count && nIndex >= 0)
				return (m_sSharedValueList[nIndex]);
			else
				return "";
		}

		private void BladeComboBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter is reported with the LostFocusArgs object, refreshed with the current
			// selection, and it is passed even when it is null.
			if((e.KeyChar == '\r') && OnEnterKeyPressed != null)
				OnEnterKeyPressed(sender, LostFocusArgs);
		}

		private int m_nPercentLabelX = 0;
		private int m_nPercentX = 0;
		private int m_nPercentWidth = 0;

		public int PercentLabelX
		{
			get
			{
				return m_nPercentLabelX;
			}
			set
			{
				m_nPercentLabelX = value;
			}
		}

		public int PercentX
		{
			get
			{
				return m_nPercentX;
			}
			set
			{
				m_nPercentX = value;
			}
		}

		public int PercentWidth
		{
			get
			{
				return m_nPercentWidth;
			}
			set
			{
				m_nPercentWidth = value;
			}
		}
		/// <summary>
		/// Parent must be set. The label and the combo use separate X percentages of the same
		/// parent width: PercentLabelX 5, PercentX 30 and PercentWidth 40 on a 200-pixel parent put
		/// the label at 10 and the combo at 60, with a width of 80.
		/// </summary>
		public void ResizeControl()
		{
			Point p;


			p = new Point();

			if(LabelBuddy != null)
			{
				// position the label buddy controls
				p.X = (PercentLabelX * Parent.Width)/ 100;
				p.Y = LabelBuddy.Location.Y;

				LabelBuddy.Location = p;
			}

			p.X = (PercentX * Parent.Width)/ 100;
			p.Y = Location.Y;
			

			Location = p;

			Width = (PercentWidth * Parent.Width)/100;
		}

	}
}
