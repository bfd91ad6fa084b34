namespace RenreVex.Windows.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for BladeStatusBar.
	/// </summary>

	public class BladeStatusBar : System.Windows.Forms.StatusBar
	{
		private System.ComponentModel.Container components = null;

		bool rtl = false;
        Color m_FillColor = Color.Gray;
		private Font m_StatusFont;
        Size m_StatusBarSize = new Size();
		
        /// <summary>
		/// Initializes a new instance of the <see cref="BladeStatusBar"/> class.
		/// </summary>
        public BladeStatusBar()
			: base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// UserPaint makes OnPaint draw the whole bar, panels included.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true); 
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			// The font is captured once; later changes to Font do not update it.
			m_StatusFont = Font;
			
            rtl = getrtl();
			
            // No sizing grip, and the bar is always docked to the bottom.
            SizingGrip = false;
			Dock = DockStyle.Bottom;
		}

        /// <summary>
		/// Sets the size of the bar.
		/// </summary>
		/// <param name="sBarSize">Size of the s bar.</param>
        public void SetBarSize(Size sBarSize)
		{
			m_StatusBarSize = sBarSize;
		}
       
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
		}
		#endregion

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
        /// <summary>
		/// Raises the <see cref="M:System.Windows.Forms.StatusBar.OnDrawItem(System.Windows.Forms.StatusBarDrawItemEventArgs)"></see> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.StatusBarDrawItemEventArgs"></see> object that contains the event data.</param>
        protected override void OnDrawItem(StatusBarDrawItemEventArgs e)
		{
            // Leave this override blank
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

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.StatusBar.Paint"></see> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"></see> that contains the event data.</param>

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle Rect = new Rectangle(0, 0, Width, Height);
			e.Graphics.FillRectangle(new SolidBrush(Color.White), Rect);
			e.Graphics.DrawRectangle(new Pen(Color.FromArgb(50, 60, 141)), Rect);
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
						
			// Start the Rectangle where the painting of material on the statusbar will begin
			int nStart = 0;
			int nRect;
			
			Rectangle rectPanel;
			
            // Panels are laid left to right by Width. A panel that starts past the bar's width is
            // skipped, and one that runs over is cut to the space left. With a bar 300 wide and
            // panels 200 and 150, the second is drawn 100 wide.
            foreach(StatusBarPanel panel in Panels)
            {
                nRect = panel.Width;
                if(nStart < Rect.Width)
                {
                    if (nStart + nRect > Rect.Width)
                        nRect = Rect.Width - nStart;
                    rectPanel = new Rectangle(nStart, Rect.Y, nRect, Rect.Height);
                    DrawPanel(e.Graphics, rectPanel, panel);					
                    nStart += panel.Width;
                }
            }
		}

		private bool getrtl()
		{
			bool rtl = SystemInformation.RightAlignedMenus;

			if(RightToLeft == RightToLeft.Yes)
				rtl = true;
			if(RightToLeft == RightToLeft.No)
				rtl = false;

			return rtl;
		}

		private void DrawPanel(Graphics g, Rectangle rect, StatusBarPanel panel)
		{
            // Inset by 2 on every side; a panel exactly 4 pixels wide or tall leaves nothing to
            // draw and returns early.
            Rectangle rectTemp = new Rectangle(rect.X + 2, rect.Y + 2, rect.Width - 4, rect.Height - 4);

            if (rectTemp.Width == 0 || rectTemp.Height == 0)
                return;
			
			SolidBrush pkBrush = new SolidBrush(SystemColors.Control);
            
			Size textSize = g.MeasureString(panel.Text, m_StatusFont).ToSize();

			g.FillRectangle(pkBrush, rectTemp);
            g.DrawRectangle(Pens.Black, rectTemp);

            if (panel.Icon != null)
            {
				Point pt = rect.Location;
				// Text and icon are centred as a group, with the text starting at this X. With an
				// inner box at 2 that is 96 wide, text 40 wide and an icon 16 wide, X = 2 + (96 -
				// 56) / 2 = 22.
				pt.X = rectTemp.Left + (rectTemp.Width - (textSize.Width + panel.Icon.Width)) / 2;
				rect.Location = pt;

				DrawText(g, rect, panel);
				
				// The icon sits 5 pixels after the text and is centred vertically in the inner
				// box, then moved 2 down.
				Rectangle imageRect = new Rectangle(rect.Left + textSize.Width + 5, rectTemp.Top + 2 + (rectTemp.Height - panel.Icon.Height) / 2, panel.Icon.Width, panel.Icon.Height);
                g.DrawIcon(panel.Icon, imageRect);
            }
			else
				DrawText(g, rectTemp, panel);
		}

		private void DrawText(Graphics g, Rectangle rect, StatusBarPanel panel)
		{
			StringFormat format = new StringFormat();
			format.Trimming = StringTrimming.EllipsisWord;
			
			switch(panel.Alignment)
			{
				case HorizontalAlignment.Left:
					format.Alignment = StringAlignment.Near;
					break;
				case HorizontalAlignment.Center:
					format.Alignment = StringAlignment.Center;
					break;
				case HorizontalAlignment.Right:
					format.Alignment = StringAlignment.Far;
					break;
			}
			
			if(rtl)
				format.FormatFlags = StringFormatFlags.DirectionRightToLeft;

			// A band one font height tall, centred vertically. With a height of 20 and a font 13
			// high, it starts at Y+3 and is 13 tall.
			Rectangle textRect = new Rectangle(rect.X, rect.Y + (rect.Height - m_StatusFont.Height) / 2, rect.Width, rect.Height - (rect.Height - m_StatusFont.Height));
			g.DrawString(panel.Text, m_StatusFont, new SolidBrush(Color.Black), textRect, format);
		}

        /// <summary>
		/// Sets the panel icon.
		/// </summary>
		/// <param name="nPanel">The n panel.</param>
		/// <param name="ico">The ico.</param>
        public void SetPanelIcon(short nPanel, Icon ico)
        {
            if (Panels != null)
            {
                // nPanel must be a valid index into Panels.
                Panels[nPanel].Icon = ico;
            }
        }

		/// <summary>
		/// Gets or sets the color of the fill.
		/// </summary>
		/// <value>The color of the fill.</value>
		public Color FillColor
		{
			get { return m_FillColor; }
			set 
			{ 
				m_FillColor = value; 
				Invalidate();
			}
		}
    }
}
