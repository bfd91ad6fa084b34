namespace RenreVex.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
    
	/// <summary>
	/// Summary description for BladeRadioButton.
	/// </summary>
	
	public class BladeRadioButton : System.Windows.Forms.RadioButton
	{
		private System.ComponentModel.Container components = null;

		bool rtl = false;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="BladeRadioButton"/> class.
		/// </summary>
		
		public BladeRadioButton() : base()
		{
			InitializeComponent();
			
			// Read once here; OnRightToLeftChanged refreshes it when the property changes.
			rtl = getrtl();
			
			// UserPaint hands all drawing to OnPaint; double buffering with AllPaintingInWmPaint
			// avoids flicker, and ResizeRedraw repaints on resize.
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="M:System.Windows.Forms.RadioButton.Paint"></see> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(SystemBrushes.Control, e.ClipRectangle);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
		

			// Layout is taken from the client rectangle: a column one small icon wide holds the
			// circle, and the rest holds the text. With a client area 100 wide and 16-pixel icons, the
			// circle column is 16 wide at X and the text gets 84 starting at X+16.
			Rectangle Rect1 = new Rectangle(ClientRectangle.X, ClientRectangle.Y, SystemInformation.SmallIconSize.Width, ClientRectangle.Height);
			Rectangle Rect2 = new Rectangle(ClientRectangle.X + SystemInformation.SmallIconSize.Width, ClientRectangle.Y, ClientRectangle.Width - SystemInformation.SmallIconSize.Width, ClientRectangle.Height);

			// Right to left puts the circle column at the right edge and starts the text at the
			// left.
			if(rtl)
			{
				Rect1.X = ClientRectangle.X + ClientRectangle.Width - SystemInformation.SmallIconSize.Width;
				Rect2.X = ClientRectangle.X;
			}
			
			// Hover is worked out from the cursor at paint time; the mouse enter and leave
			// handlers invalidate so it is checked again.
			Point pt = PointToClient(Control.MousePosition);
			bool hover = e.ClipRectangle.Contains(pt);

			DrawBox(e.Graphics, Rect1, hover);
			DrawText(e.Graphics, Rect2);
			
			// A disabled control gets a half-transparent wash in the control colour over
			// everything drawn.
			if(!Enabled)
				e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(127, SystemColors.Control)), e.ClipRectangle);
		}

		/// <summary>
		/// Raises the <see cref="M:System.Windows.Forms.ButtonBase.OnMouseEnter(System.EventArgs)"></see> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
		
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="M:System.Windows.Forms.ButtonBase.OnMouseLeave(System.EventArgs)"></see> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
		
		protected override void OnMouseLeave(System.EventArgs e)
		{
			base.OnMouseLeave (e);
			Invalidate();
		}

		private void DrawBox(Graphics g, Rectangle rect, bool hot)
		{
			int size = Font.Height;
			// A circle Font.Height across, centred in the column and shrunk by 2 so its outline
			// fits. With a font 13 high in a 16x20 column, the bounds are (X+1, Y+3, 11, 11).
			Rectangle bounds = new Rectangle(rect.X + (rect.Width - size) / 2, rect.Y + (rect.Height - size) / 2, size - 2, size - 2);
			
			g.FillEllipse(new SolidBrush(SystemColors.Window), bounds);
			
			if(Checked)
			{
				// The check dot is inset 3 on every side, so an 11-pixel circle gets a 5-pixel
				// dot.
				Rectangle checkedbounds = new Rectangle(bounds.X + 3, bounds.Y + 3, bounds.Width - 6, bounds.Height - 6);
				g.FillEllipse(new SolidBrush(SystemColors.ControlText), checkedbounds);
			}
			
			if(hot && Enabled)
				g.DrawEllipse(new Pen(RenreVex.Drawing.SystemColors.SelectionBorderColor), bounds);
			else
				g.DrawEllipse(new Pen(SystemColors.ControlText), bounds);

		}

		private void DrawText(Graphics g, Rectangle rect)
		{
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;
			if(rtl)
				format.FormatFlags = StringFormatFlags.DirectionRightToLeft;
			g.DrawString(Text, Font, SystemBrushes.ControlText, rect, format);
		}

		/// <summary>
		/// Raises the <see cref="M:System.Windows.Forms.Control.OnRightToLeftChanged(System.EventArgs)"></see> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
		
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			base.OnRightToLeftChanged (e);
			rtl = getrtl();
			Invalidate();
		}

		private bool getrtl()
		{
			// An explicit Yes or No wins; any other value keeps the system menu-alignment setting.
			bool rtl = SystemInformation.RightAlignedMenus;

			if(RightToLeft == RightToLeft.Yes)
				rtl = true;
			if(RightToLeft == RightToLeft.No)
				rtl = false;

			return rtl;
		}
	}
}
