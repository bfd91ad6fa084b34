/*
 * A Label that paints itself with a horizontal gradient from GradientColor to white and a
 * one-pixel black border. Its text is vertically centred, left-aligned and indented five pixels.
 * GradientColor follows BackColor, except that disabling the label switches it to the system
 * control colour.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Summary description for ParentLabel.
	/// </summary>
	public class ParentLabel : Label
    {
        LinearGradientBrush BkBrush;
        StringFormat Strfmt;
        SolidBrush TextBrush;
        Color GradientColor;
        public ParentLabel()
        {
            Strfmt = new StringFormat();
            Strfmt.LineAlignment = StringAlignment.Center;
            Strfmt.Alignment = StringAlignment.Near;
            GradientColor = BackColor;
        }
        protected override void OnPaint(PaintEventArgs e) 
        {
                Rectangle r = ClientRectangle;
                // The brush is built from the current client rectangle on each paint, so the
                // gradient always spans the label's present width.
                BkBrush = new LinearGradientBrush(r, GradientColor, Color.White, LinearGradientMode.Horizontal);                
                TextBrush = new SolidBrush(ForeColor);
                Graphics g = e.Graphics;
                g.FillRectangle(BkBrush, r);
                // DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
                // border inside the client area.
                r.Width -= 1;
                r.Height -= 1;
                g.DrawRectangle(Pens.Black, r);
                r.Offset(5, 0);
                g.DrawString(Text,
                    Font,
                    TextBrush,
                    r,
                    Strfmt);
        }
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged (e);
            this.GradientColor = BackColor;
        }
        protected override void OnEnabledChanged(EventArgs e) 
        {
            if (Enabled)
                GradientColor = BackColor;
            else
                GradientColor = SystemColors.Control;
            base.OnEnabledChanged (e);
        }
    }
}
