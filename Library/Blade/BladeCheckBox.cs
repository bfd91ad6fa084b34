/*
 * A checkbox that stores an array index, condition and action strings, and layout percentages for
 * its owner. AddToPanel adds it to a panel, and ResizeControl then sets its X position and width
 * as percentages of the parent's width while keeping its Y position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Blade
{
	internal class BladeCheckBox : CheckBox
	{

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
		private string m_sAction;
		private string m_sCondition;
		private int m_nPercentLabelX = 0;
		private int m_nPercentX = 0;
		private int m_nPercentWidth = 0;

		internal BladeCheckBox()
		{
			this.Click += new System.EventHandler(this.BladeCheckBox_Click);
		}

		private void BladeCheckBox_Click(object sender, EventArgs e)
		{
		}


		private Panel m_ParentPanel;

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
		/// Parent must be set before this runs. PercentX 10 and PercentWidth 50 on a 300-pixel
		/// parent give X = 30 and Width = 150.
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
