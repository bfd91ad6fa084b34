/*
 * Paints a check box itself instead of leaving it to the standard control: it fills the
 * background, lays out a square box beside the text, mirrors that layout when right-to-left
 * drawing applies, and greys the whole control when disabled. The rtl flag is computed at
 * construction and again whenever RightToLeft changes, and both paint helpers read it. Mouse enter
 * and leave force a repaint so the box border can switch between the highlight and normal text
 * colour.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using RenreVex.Drawing;

namespace RenreVex.Windows.Forms
{
	/// <summary>
	/// A styled checkbox.
	/// </summary>
	public class BladeCheckBoxCntrl : System.Windows.Forms.CheckBox
	{
		private System.ComponentModel.Container components = null;
		private bool rtl = false;

		/// <summary>
		/// Default constructor
		/// </summary>
		public BladeCheckBoxCntrl()
		{
			InitializeComponent();
			rtl = getrtl();

			// UserPaint sends painting to OnPaint; double buffering with AllPaintingInWmPaint
			// avoids flicker, and ResizeRedraw repaints on every resize.
			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			SetStyle(ControlStyles.ResizeRedraw,true);	
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(SystemBrushes.Control, e.ClipRectangle);
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			Rectangle boxRect = new Rectangle
				(
					ClientRectangle.X,
					ClientRectangle.Y,
					SystemInformation.SmallIconSize.Width,
					ClientRectangle.Height
				);

			Rectangle textRect = new Rectangle
				(
					ClientRectangle.X + SystemInformation.SmallIconSize.Width,
					ClientRectangle.Y,
					ClientRectangle.Width - SystemInformation.SmallIconSize.Width,
					ClientRectangle.Height
				);

			// In right-to-left mode the box moves to the right edge and the text starts at the
			// left; with a client width of 100 and an icon width of 16, the box sits at X 84.
			if(rtl) 
			{
				boxRect.X = ClientRectangle.X + ClientRectangle.Width - SystemInformation.SmallIconSize.Width;
				textRect.X = ClientRectangle.X;
			}

			Point mousePos = PointToClient(Control.MousePosition);
			// The box counts as hot only when the cursor lies inside the clip rectangle, which on
			// a partial repaint may be smaller than the control.
			bool hot = e.ClipRectangle.Contains(mousePos);

			DrawBox(e.Graphics, boxRect, hot);
			DrawText(e.Graphics, textRect);

			if(!Enabled) 
			{
				e.Graphics.FillRectangle
					(
					new
					System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(127, System.Drawing.SystemColors.Control)),
					e.ClipRectangle
					);
			}
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			Invalidate();
		}

		protected override void OnRightToLeftChanged(EventArgs e) 
		{
			base.OnRightToLeftChanged (e);
			rtl = getrtl();
			Invalidate();
		}

		private void DrawBox(Graphics g, Rectangle rect, bool hot)
		{
			int lineSize = Font.Height;

			// Centres a square of side Font.Height minus 2 inside rect; a rect 16 wide and 20 high
			// with a font height of 14 gives an X offset of 1, a Y offset of 3 and a side of 12.
			Rectangle boxReal = new Rectangle
				(
					rect.X + (rect.Width - lineSize) / 2, 
					rect.Y + (rect.Height - lineSize) / 2, 
					lineSize - 2, 
					lineSize - 2
				);
			 
			Rectangle boxExt = new Rectangle(boxReal.X - 1, boxReal.Y - 1, boxReal.Width + 2, boxReal.Height + 2);

			g.FillRectangle(new SolidBrush(System.Drawing.SystemColors.Window), boxExt);

			if(CheckState != CheckState.Unchecked) 
			{
				ControlPaint.DrawMenuGlyph(g, boxExt, MenuGlyph.Checkmark);
			}

			// The indeterminate state keeps the checkmark drawn above, then veils it with a
			// half-transparent control colour.
			if(CheckState == CheckState.Indeterminate) 
			{
				g.FillRectangle
					(
						new
						System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(127, System.Drawing.SystemColors.Control)),
						boxExt
					);
			}

			g.DrawRectangle(new Pen(System.Drawing.SystemColors.Control), boxExt);

			if(hot) 
			{
				g.DrawRectangle(new Pen(RenreVex.Drawing.SystemColors.SelectionBorderColor), boxReal);
			} 
			else 
			{
				g.DrawRectangle(new Pen(System.Drawing.SystemColors.ControlText), boxReal);
			}
		}

		private void DrawText(Graphics g, Rectangle rect)
		{
			g.FillRectangle(SystemBrushes.Control, rect);

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Center;

			if(rtl) 
			{
				sf.FormatFlags = StringFormatFlags.DirectionRightToLeft;
			}

			g.DrawString(this.Text, this.Font, SystemBrushes.ControlText, rect, sf);
		}

		/// <summary>
		/// Gets the rtl value for drawing as dictated by the right to left menu setting and/or the control property settings.
		/// </summary>
		private bool getrtl()
		{
			bool retval = SystemInformation.RightAlignedMenus;
			// An explicit Yes or No overrides the system menu alignment, while Inherit keeps the
			// system setting.
			if (RightToLeft==RightToLeft.Yes)
			{
				retval=true;
			}
			if (RightToLeft==RightToLeft.No)
			{
				retval=false;
			}
			return(retval);
		}
	}
}
