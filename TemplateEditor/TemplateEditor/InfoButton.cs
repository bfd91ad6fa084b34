using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TemplateEditor
{
	/// <summary>
	/// Summary description for InfoButton.
	/// </summary>
	public class InfoButton : Button
	{
		public InfoButton()
		{
		}

		// Needed to add next four functions to button class to make if perfectly round.  
		// The rectangle was an off because rectangle size and ellipse sizes where slightly 
		// different, corners of rectangle where showing.
		protected override void InitLayout() 
		{
			// Clipping to an ellipse of the client area makes the corners outside the circle
			// neither drawn nor clickable.
			Rectangle r = base.ClientRectangle;
			GraphicsPath p = new GraphicsPath();    
			p.AddEllipse(r);    
			base.Region = new Region(p);
			base.InitLayout();
		}
    
		protected override void OnSizeChanged(EventArgs e) 
		{
			// The region is rebuilt here because the client rectangle changes with the size and
			// the old ellipse would no longer fit.
			Rectangle r = base.ClientRectangle;
			GraphicsPath p = new GraphicsPath();
			p.AddEllipse(r);
			base.Region = new Region(p);
			base.OnSizeChanged(e);
		}

		protected override void OnClick(EventArgs e) 
		{
			base.OnClick(e);
		}
	
		protected override void OnPaint(PaintEventArgs e) 
		{
			Rectangle r = base.ClientRectangle;
			Graphics g = e.Graphics;
			SolidBrush sb = new SolidBrush(this.BackColor);
			g.FillRectangle(sb, r);
			// The ellipse is shrunk by one pixel on each side so the 2-pixel outline stays inside
			// the clipping region.
			r.X += 1; 
			r.Y += 1; 
			r.Width -= 2; 
			r.Height -= 2;
			GraphicsPath p = new GraphicsPath();
			p.AddEllipse(r);
			SolidBrush sbg = new SolidBrush(this.BackColor);
			g.FillPath(sbg, p);
			Pen penLight = new Pen(Brushes.LightGray, 2F);
			g.DrawEllipse(penLight, r);
			// The icon is loaded from an embedded resource on every paint and is scaled to the
			// inner rectangle.
			using (Icon icon = new Icon(this.GetType(), "Info.ico"))
			{
				g.DrawIcon(icon, r);
			}
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// blue
			if (this.Enabled == true)
			{
				// The enabled colour is set before the base call, so handlers of EnabledChanged
				// see the new BackColor.
				this.BackColor = Color.FromArgb(24, 52, 135);
			}
			else	// grey - System.Drawing.SystemColors.Control
			{
				this.BackColor = System.Drawing.SystemColors.Control;
			}
			base.OnEnabledChanged(e);
		}
	}
}
