/*
 * A flat-styled button that stores layout percentages and string settings for its owner and
 * reports clicks through its own event. A click goes to ButtonClickHandler, which passes the
 * ButtonEventArgs object set by the owner on to OnButtonClick subscribers. After AddToPanel has
 * placed the button, ResizeControl recomputes its X position and width from the parent's width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Blade
{
	internal class BladeButton : System.Windows.Forms.Button
	{
		

		/// <summary>
		/// Set by the owner through ButtonEvent, and the same instance is passed on every click;
		/// while it is null, clicks are not reported.
		/// </summary>
		private ButtonEventArgs m_ButtonEventArgs;
		private Panel m_ParentPanel;


		// delegate stuff
		public delegate void ButtonClickEvent(Object sender, ButtonEventArgs btnEventArgs);

		public event BladeButton.ButtonClickEvent OnButtonClick;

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

		/// <summary>
		/// -1 means no index has been assigned yet.
		/// </summary>
		private int m_nArrayIndex = -1;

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

		private string m_sControlId;
		private string m_sAction;
		private string m_sCondition;
		private int m_nPercentX = 0;
		private int m_nPercentWidth = 0;


		internal BladeButton()
		{
			this.Click += new System.EventHandler(this.ButtonClickHandler);
			this.FlatStyle = FlatStyle.Flat;
			BackColor = Color.FromArgb(50, 60, 141);
			ForeColor = Color.Yellow;

			// initial the button Id to nothing, every button should really have a string Id to identify it
			m_sControlId = "";
		}


		public ButtonEventArgs ButtonEvent
		{
			get
			{
				return m_ButtonEventArgs;
			}
			set
			{
				m_ButtonEventArgs = value;
			}
		}


		private void ButtonClickHandler(Object sender, System.EventArgs e)
		{
			// Nothing is raised unless the owner has supplied args and at least one handler is
			// subscribed.
			if(m_ButtonEventArgs != null && OnButtonClick != null)
				OnButtonClick(sender, m_ButtonEventArgs);
		}

		public void AddToPanel(Panel parentPanel)
		{
			m_ParentPanel = parentPanel;
			m_ParentPanel.Controls.Add(this);
		}

		public void Dispose()
		{
			base.Dispose();
		}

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
		/// Parent.Width is read here, so the button must already have a parent, for example through
		/// AddToPanel. Integer division truncates: PercentX 25 and PercentWidth 33 on a 250-pixel
		/// parent give X = 62 and Width = 82, and Y stays as it was.
		/// </summary>
		public void ResizeControl()
		{
			Point p;


			p = new Point();
		
			// position the controls
			p.X = (PercentX * Parent.Width)/ 100;
			p.Y = Location.Y;
			

			Location = p;

			Width = (PercentWidth * Parent.Width)/100;
		}

	}

}
