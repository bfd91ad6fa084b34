/*
 * An edit control built on BladeDiscreteEditCtrl that reports focus changes and Enter presses
 * through its own events. Each event carries an owner-supplied ControlEventArgs object, refreshed
 * with the control's id, text and array index. Its Text property shows "0.0.0" as an empty string
 * and discards exceptions from the base setter, and this filtered text is what the events carry.
 * An optional label buddy is added to the panel, positioned and disposed along with the control,
 * and ResizeControl lays both out as percentages of the parent's width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Blade
{
	public class BladeDiscreteEdit : RenreVex.Windows.Forms.BladeDiscreteEditCtrl
	{

		// delegate stuff
		public delegate void ControlEvent(Object sender, ControlEventArgs btnEventArgs);

		public event BladeDiscreteEdit.ControlEvent OnControlEvent;

		public event EnterKeyPressed OnEnterKeyPressed;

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

		public BladeDiscreteEdit()
		{
			GotFocus +=new EventHandler(BladeDiscreteEdit_GotFocus);
			LostFocus +=new EventHandler(BladeDiscreteEdit_LostFocus);
			EnterKeyPressed += new RenreVex.Windows.Forms.BladeDiscreteEditCtrl.OnEnterKeyPressed(BladeDiscreteEdit_EnterKeyPressed);
		}

		private void BladeDiscreteEdit_GotFocus(Object sender, System.EventArgs e)
		{
			// Unlike the combo box, there is no Enabled or Visible check here; the event fires
			// whenever a subscriber and an args object exist.
			if(OnControlEvent != null && GotFocusArgs != null)
			{
				OnControlEvent(sender, GotFocusArgs);
			}
		}

		private void BladeDiscreteEdit_LostFocus(Object sender, System.EventArgs e)
		{
			if(OnControlEvent != null && LostFocusArgs != null)
			{
				OnControlEvent(sender, LostFocusArgs);
			}
		}



		public void Dispose()
		{
			if(m_LabelBuddy != null)
				m_LabelBuddy.Dispose();

			base.Dispose();
		}

		System.Windows.Forms.Label m_LabelBuddy;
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

		private Panel m_ParentPanel;

		public void AddToPanel(Panel parentPanel)
		{
			m_ParentPanel = parentPanel;
			if(m_LabelBuddy != null)
				m_ParentPanel.Controls.Add(m_LabelBuddy);
			m_ParentPanel.Controls.Add(this);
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


		private ControlEventArgs m_GotFocusArgs;
		private ControlEventArgs m_LostFocusArgs;

		public ControlEventArgs GotFocusArgs
		{
			get
			{
				// Have to get current value before we return user set vars
				if(m_GotFocusArgs != null)
				{
					m_GotFocusArgs.ControlId = ControlId;
					// Text refers to the property below, so an untouched "0.0.0" is reported as an
					// empty string.
					m_GotFocusArgs.Value = Text;
					m_GotFocusArgs.ArrayIndex = ArrayIndex;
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
					m_LostFocusArgs.Value = Text;
					m_LostFocusArgs.ArrayIndex = ArrayIndex;
				}
				return m_LostFocusArgs;
			}
			set
			{
				m_LostFocusArgs = value;
			}
		}

		private string m_sControlId;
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

		public new string Text
		{
			// Hack to prevent user from seeing the initial "0.0.0" of discrete numerics
			get
			{
				// Only the exact string "0.0.0" is hidden; any other text, such as "0.0.1", is
				// returned unchanged.
				if(string.Compare(base.Text, "0.0.0") == 0)
				{
					return "";
				}
				return base.Text;
			}
			set
			{
				// Exceptions from the base setter are discarded, so callers get no error when a
				// value is refused.
				try
				{
					base.Text = value;
				}
				catch(Exception)
				{
				}
			}
		}


		/// <summary>
		/// Passes on the base control's Enter notification with this control as sender and the same
		/// refreshed args used on focus loss. Nothing is raised when there is no subscriber.
		/// </summary>
		private void BladeDiscreteEdit_EnterKeyPressed(object sender)
		{
			if(OnEnterKeyPressed != null)

				OnEnterKeyPressed(this, LostFocusArgs);
		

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
		/// Parent must be set. The label and the control each keep their own Y, and only the X
		/// positions and the control's width follow the parent; for example, PercentX 50 on a
		/// 120-pixel parent gives X = 60.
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

			// position the controls
			p.X = (PercentX * Parent.Width)/ 100;
			p.Y = Location.Y;
			

			Location = p;

			Width = (PercentWidth * Parent.Width)/100;
		}

	}
}
