/*
 * A status bar that paints itself: a white background with a dark blue border, then each panel
 * left to right as an inset, gray-bordered box with its text and optional icon. Panels that run
 * past the right edge are clipped or skipped. Text direction follows the control's RightToLeft
 * setting, falling back to the system's menu alignment when it is inherited, and is recomputed
 * whenever that setting changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Resources;

namespace TemplateEditor
{
	public class TemplateStatusbar : System.Windows.Forms.StatusBar
	{
		private System.ComponentModel.Container components = null;
		private bool rtl = false;
		private Color m_FillColor = Color.Gray;
		private Size m_StatusBarSize = new Size();	
		// Constructor
		public TemplateStatusbar() {
			InitializeComponent();
			// UserPaint with AllPaintingInWmPaint and DoubleBuffer makes OnPaint do all the
			// drawing, into an off-screen buffer, without a separate background erase.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			rtl = getrtl();
			// No sizing grip, and the bar docks along the bottom edge.
			SizingGrip = false;
			Dock = DockStyle.Bottom;
		}

		public void SetBarSize(Size sBarSize)
		{
			// Stored only; painting uses the control's own Width and Height.
			m_StatusBarSize = sBarSize;
		}
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// ---------------------------------------------------
		// Private methods
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		protected override void OnDrawItem(StatusBarDrawItemEventArgs e) {
			// Override the OnDrawItem method to prevent the system 
			// from drawing text on the status bar.
		}

		/// <summary>
		/// Base handling runs first, then the text direction is recomputed and the bar repainted.
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e) {
			base.OnRightToLeftChanged(e);
			rtl = getrtl();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e) {
			Rectangle r1 = new Rectangle(0,0,Width,Height);
			e.Graphics.FillRectangle(new SolidBrush(Color.White), r1); //LM-IND-301 -Blue toolbox statusbar in F5,F6 screens
            e.Graphics.DrawRectangle(new Pen(Color.FromArgb(50, 60, 141)), r1);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			int nX = r1.X, nY = r1.Y, nHeight = r1.Height, nWidth = r1.Width;
			int nOffset = 0;
			int nAdd;
			// Panels are laid end to end from x = 0, and the offset advances by each panel's full
			// width. Example: a bar 300 wide with three panels of 120 draws the third at 240,
			// narrowed to 60; a fourth would be skipped.
			foreach (StatusBarPanel p in Panels) {
				nAdd = p.Width;
				if (nOffset < r1.Width) {
					if (nOffset + nAdd > r1.Width) {
						nAdd = r1.Width - nOffset;
					}//if nOffset
					Rectangle r2 = new Rectangle(nOffset, nY, nAdd, nHeight);
					DrawPanel(e.Graphics, r2, p);
					nOffset += p.Width;
				}// 	if (nOffset < r1.Width)
			}//foreach
		}


		/// <summary>
		/// Inherit leaves the system's right-aligned menu setting in effect; only Yes or No
		/// override it.
		/// </summary>
		private bool getrtl() {
			bool rtl = SystemInformation.RightAlignedMenus;
			if (RightToLeft == RightToLeft.Yes) {
				rtl = true;
			}
			if (RightToLeft == RightToLeft.No) {
				rtl = false;
			}
			return rtl;
		}//getrtl

		private void DrawPanel(Graphics g, Rectangle rect, StatusBarPanel panel) {
			// The box is inset 2 pixels on each side, so a panel exactly 4 pixels wide or tall
			// draws nothing.
			Rectangle r_in = new Rectangle(rect.X+2, rect.Y+2, (rect.Width-4), (rect.Height-4));
			if (r_in.Width == 0 || r_in.Height == 0){
				return;
			}
			Size strSize = g.MeasureString(panel.Text, Font).ToSize();
			SolidBrush b = new SolidBrush(SystemColors.Control);
			g.FillRectangle(b, r_in);
			g.DrawRectangle(Pens.Gray, r_in);
			if (panel.Icon != null) {
				Point pp = rect.Location;
				// Text and icon are centered as one block. Example: inner width 100, text 40 and
				// icon 16 put the text at left + 22, with the icon 5 pixels after the text and
				// vertically centered.
				pp.X = r_in.Left + ((r_in.Width - (strSize.Width + panel.Icon.Width)) / 2);
				rect.Location = pp;
				DrawText(g, rect, panel);
				 Rectangle r_icon = new Rectangle(rect.Left + strSize.Width+5, r_in.Top+2+((r_in.Height-panel.Icon.Height)/2), panel.Icon.Width, panel.Icon.Height); 
				g.DrawIcon(panel.Icon, r_icon);
			}
			else {
				DrawText(g, rect, panel);
			}
		}//drawpanel

		private void DrawText(Graphics g, Rectangle rect, StatusBarPanel panel) {
			StringFormat stringFormat = new StringFormat();
			stringFormat.Trimming = StringTrimming.EllipsisWord;
			switch(panel.Alignment) {
				case HorizontalAlignment.Left:
				stringFormat.Alignment = StringAlignment.Near;
				break;
				case HorizontalAlignment.Right:
				stringFormat.Alignment = StringAlignment.Far;
				break;
				case HorizontalAlignment.Center:
				stringFormat.Alignment = StringAlignment.Center;
				break;
			}
			if (rtl) {
				stringFormat.FormatFlags = StringFormatFlags.DirectionRightToLeft;
			}		
			rect.X+=2;
			// The text rectangle is exactly one font height tall and vertically centered. Example:
			// a height of 22 with a 13-pixel font starts 4 pixels down. Trimming ends overflowing
			// text with an ellipsis at a word break.
			Rectangle rText= new Rectangle(rect.X, rect.Y+((rect.Height-Font.Height)/2), rect.Width, rect.Height-(rect.Height-Font.Height));
			SolidBrush sbrush = new SolidBrush(Color.Black);
			g.DrawString(panel.Text, Font, sbrush, rText, stringFormat);
		}//drawtext

		public void SetPanelIcon(short nPanel, Icon ico) {
			if ( Panels != null) 
			{
				// nPanel indexes Panels directly, so an index out of range throws.
				Panels[nPanel].Icon = ico;
			}
		}

		public Color FillColor {
			get{
				return m_FillColor;
			}
			// Setting the color repaints the bar.
			set{
				m_FillColor = value;
				Invalidate();
			}
		}
	}
}
