// Stand-in for the maker's BladeWeightDisplay ActiveX control and its AxHost wrapper (no COM
// under Mono). It is the visible control itself: it draws the scale name, net and tare weight,
// unit, net and stable marks, the over/underload display and the key captions, and raises
// OnKeyPress with the index of the key clicked.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxBLADEWEIGHTDISPLAYLib
{
	public delegate void _DBladeWeightDisplayEvents_OnKeyPressEventHandler(object sender, _DBladeWeightDisplayEvents_OnKeyPressEvent e);

	public class _DBladeWeightDisplayEvents_OnKeyPressEvent
	{
		public short index;

		public _DBladeWeightDisplayEvents_OnKeyPressEvent(short index)
		{
			this.index = index;
		}
	}

	public class AxBladeWeightDisplay : UserControl, ISupportInitialize
	{
		private string m_sNetWeight = "";
		private string m_sTareWeight = "";
		private string m_sUnit = "";
		private string m_sScaleName = "";
		private bool m_bShowNet;
		private bool m_bShowStable;
		private bool m_bShowTareWindow;
		private int m_nInvalidWeight;
		private string[] m_sKeyText = new string[0];
		private bool m_bInitializing;

		public event _DBladeWeightDisplayEvents_OnKeyPressEventHandler OnKeyPress;

		public AxBladeWeightDisplay()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			BackColor = Color.Black;
			ForeColor = Color.Lime;
			Size = new Size(240, 100);
		}

		public void BeginInit() { m_bInitializing = true; }

		public void EndInit() { m_bInitializing = false; Redraw(); }

		/// <summary>
		/// A new weight replaces the over/underload display.
		/// </summary>
		public string NetWeight
		{
			get { return m_sNetWeight; }
			// Unlike a wrapper generated by aximp, which throws
			// AxHost.InvalidActiveXStateException when its ActiveX control is not yet created,
			// this stub takes the value at any time, handle or not.
			set { m_sNetWeight = value; m_nInvalidWeight = 0; Redraw(); }
		}

		public string TareWeight
		{
			get { return m_sTareWeight; }
			set { m_sTareWeight = value; Redraw(); }
		}

		public string Unit
		{
			get { return m_sUnit; }
			set { m_sUnit = value; Redraw(); }
		}

		public string ScaleName
		{
			get { return m_sScaleName; }
			set { m_sScaleName = value; Redraw(); }
		}

		public bool ShowNet
		{
			get { return m_bShowNet; }
			set { m_bShowNet = value; Redraw(); }
		}

		public bool ShowStable
		{
			get { return m_bShowStable; }
			set { m_bShowStable = value; Redraw(); }
		}

		public bool ShowTareWindow
		{
			get { return m_bShowTareWindow; }
			set { m_bShowTareWindow = value; Redraw(); }
		}

		/// <summary>
		/// The number of keys drawn along the bottom edge.
		/// </summary>
		public short Keys
		{
			get { return (short)m_sKeyText.Length; }
			set { Array.Resize(ref m_sKeyText, value); Redraw(); }
		}

		public void SetKeyText(short index, string text)
		{
			m_sKeyText[index] = text;
			Redraw();
		}

		/// <summary>
		/// 0 shows the weight, 1 the overload and 2 the underload display.
		/// </summary>
		public void SetInvalidWeight(int code)
		{
			m_nInvalidWeight = code;
			Redraw();
		}

		public int InvalidWeight
		{
			get { return m_nInvalidWeight; }
		}

		/// <summary>
		/// The owner's weight timer sets the weight state from a pool thread.
		/// </summary>
		private void Redraw()
		{
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(Invalidate));
			else
				Invalidate();
		}

		private Rectangle KeyRect(int index)
		{
			int height = Height / 4;
			int width = Width / m_sKeyText.Length;
			return new Rectangle(index * width, Height - height, width - 1, height - 1);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			for (short i = 0; i < m_sKeyText.Length; i++)
			{
				if (KeyRect(i).Contains(e.Location) && OnKeyPress != null)
					OnKeyPress(this, new _DBladeWeightDisplayEvents_OnKeyPressEvent(i));
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (m_bInitializing)
				return;
			Graphics g = e.Graphics;
			int keyHeight = m_sKeyText.Length > 0 ? Height / 4 : 0;
			int rowHeight = (Height - keyHeight) / 4;
			using (Brush fore = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
			using (Font big = new Font(Font.FontFamily, Math.Max(6, rowHeight * 1.4f), FontStyle.Bold, GraphicsUnit.Pixel))
			using (Font small = new Font(Font.FontFamily, Math.Max(6, rowHeight * 0.7f), GraphicsUnit.Pixel))
			{
				StringFormat right = new StringFormat();
				right.Alignment = StringAlignment.Far;
				g.DrawString(m_sScaleName, small, fore, 2, 1);
				string marks = (m_bShowNet ? "NET " : "") + (m_bShowStable ? "\u25BA\u25C4" : "");
				g.DrawString(marks, small, fore, new RectangleF(0, 1, Width - 2, rowHeight), right);

				string weight = m_sNetWeight;
				if (m_nInvalidWeight == 1)
					weight = "\u203E\u203E\u203E\u203E\u203E\u203E";
				else if (m_nInvalidWeight == 2)
					weight = "______";
				RectangleF weightRect = new RectangleF(0, rowHeight, Width - 2, rowHeight * 2);
				g.DrawString(weight + " " + m_sUnit, big, fore, weightRect, right);

				if (m_bShowTareWindow)
					g.DrawString("T " + m_sTareWeight + " " + m_sUnit, small, fore, new RectangleF(0, rowHeight * 3, Width - 2, rowHeight), right);
			}
			for (int i = 0; i < m_sKeyText.Length; i++)
			{
				Rectangle rect = KeyRect(i);
				g.FillRectangle(SystemBrushes.Control, rect);
				g.DrawRectangle(SystemPens.ControlDark, rect);
				TextRenderer.DrawText(g, m_sKeyText[i], Font, rect, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}
	}
}
