/*
 * Provides a label that carries a ControlId, Condition and Action, and an optional buddy label
 * that it adds, shows, enables and disposes along with itself. On focus changes it raises
 * OnControlEvent with stored event args that are refreshed with its current id, text and array
 * index on every read. ResizeControl places the label and its buddy horizontally as percentages of
 * the parent's width.
 */
using System;
using System.Drawing;

using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// This is the base class for a Blade Static Label
	/// </summary>
	public class BladeStaticLabel : System.Windows.Forms.Label
	{
		public delegate void ControlEvent(object sender, ControlEventArgs btnEventArgs);
		public event ControlEvent OnControlEvent;

		private System.Windows.Forms.Panel m_ParentPanel;
		private string m_sControlId;
		/// <summary>
		/// Null args mean no event is raised for that focus change.
		/// </summary>
		private ControlEventArgs m_GotFocusArgs;
		private ControlEventArgs m_LostFocusArgs;
		private string m_sAction;
		private string m_sCondition;
		private System.Windows.Forms.Label m_LabelBuddy;


		// used to identify the line to be set in the Runtime product
		private int		m_nArrayIndex = -1;

		private int m_nPercentLabelX = 0;
		private int m_nPercentX = 0;
		private int m_nPercentWidth = 0;
		
		public BladeStaticLabel()
		{
			this.GotFocus += new EventHandler(BladeStaticLabel_GotFocus);
			this.LostFocus += new EventHandler(BladeStaticLabel_LostFocus);
			m_sControlId = "";
		}

		public System.Windows.Forms.Label LabelBuddy
		{
			get {return 	m_LabelBuddy;}
			set {	m_LabelBuddy = value;}
		}

		public void AddToPanel(System.Windows.Forms.Panel parentPanel)
		{
			m_ParentPanel = parentPanel;
			if(m_LabelBuddy != null)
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
				// The same args object is refreshed on each read, so subscribers always see the
				// current id, text and ArrayIndex.
				if(m_GotFocusArgs != null)
				{
					m_GotFocusArgs.ControlId = ControlId;
					m_GotFocusArgs.Value = this.Text;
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
					m_LostFocusArgs.Value = this.Text;
					m_LostFocusArgs.ArrayIndex = ArrayIndex;
				}
				return m_LostFocusArgs;
			}

			set{ m_LostFocusArgs = value; }
		}


		private void BladeStaticLabel_GotFocus(object sender, System.EventArgs e)
		{
			// An event is raised only when there is a subscriber and args have been supplied.
			if((OnControlEvent != null) && (GotFocusArgs != null))
			{
				OnControlEvent(this, GotFocusArgs);
			}
		}

		private void BladeStaticLabel_LostFocus(object sender, System.EventArgs e)
		{
			if((OnControlEvent != null) && (LostFocusArgs != null))
			{
				OnControlEvent(this, LostFocusArgs);
			}
		}

		/// <summary>
		/// Disposes the buddy label together with this one.
		/// </summary>
		public void Dispose()
		{
			if(m_LabelBuddy != null)
				m_LabelBuddy.Dispose();
			base.Dispose();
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

		/// <summary>
		/// These members hide the base ones, so the buddy follows along only when they are set
		/// through a BladeStaticLabel reference.
		/// </summary>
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

		public new bool Enabled
		{
			get{ return base.Enabled; }
			set
			{
				base.Enabled = value;
				if(LabelBuddy != null)
					LabelBuddy.Enabled = value;
			}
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
		/// Positions use integer percentages of Parent.Width, truncated, and keep each control's Y.
		/// For example, width 800 with PercentX 25 gives X 200, and PercentWidth 50 gives width
		/// 400; Parent must be set.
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
	}
}
