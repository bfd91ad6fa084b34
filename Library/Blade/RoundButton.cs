/*
 * A Button clipped to an ellipse that toggles an expanded flag on each click and draws a double
 * chevron showing that state. The elliptical Region is rebuilt from the client rectangle at layout
 * and on every resize, so the clickable area matches the size. Painting fills an inset ellipse
 * with a diagonal white-to-BackColor gradient and outlines it in light gray. It then draws two
 * chevrons that point down while collapsed and up while expanded, black when focused and gray
 * otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// Summary description for RoundButton.
	/// </summary>
	public class RoundButton : Button
	{
        public bool bExpanded = false; // default to collapsed position
		public RoundButton()
		{
            this.BackColor = Color.FromArgb(91, 191, 26);
		}
        protected override void InitLayout()
        {
            Rectangle r = ClientRectangle;
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(r);
            this.Region = new Region(path);
            base.InitLayout ();
        }
        protected override void OnSizeChanged(EventArgs e)
        {
            Rectangle r = ClientRectangle;
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(r);
            this.Region = new Region(path);
            base.OnSizeChanged (e);
        }
        protected override void OnClick(EventArgs e)
        {
            // The flag flips before base.OnClick raises Click, so Click handlers read the new
            // state.
            bExpanded = !bExpanded;
            base.OnClick (e);
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e) 
        {

            Rectangle r = ClientRectangle;
            Graphics g = e.Graphics;
            SolidBrush BkBrush = new SolidBrush(BackColor);
            g.FillRectangle(BkBrush, r);
            // The ellipse is inset by one pixel so the two-pixel outline is not cut off by the
            // elliptical Region.
            r.X = r.X + 1;
            r.Y = r.Y + 1;
            r.Width = r.Width - 2;
            r.Height = r.Height - 2;
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(r);
            LinearGradientBrush GB = new LinearGradientBrush(ClientRectangle,
                Color.White, BackColor,LinearGradientMode.ForwardDiagonal);
            g.FillPath(GB, path);
            Pen p = new Pen(Brushes.LightGray, 2);
            g.DrawEllipse(p, r);

            int len = 8;

            // Centres an 8-pixel square; on a 20x20 button it spans 6 to 14 on each axis.
            r.X = ClientRectangle.Left + (ClientRectangle.Width - len)/2;
            r.Y = ClientRectangle.Top + (ClientRectangle.Height - len)/2;
            r.Width = len;
            r.Height = len;
            int gap = 5;
            Pen cp ;
            if(this.Focused)
                cp = new Pen(Brushes.Black, 2);
            else
                cp = new Pen(Brushes.Gray, 2);
            if(!bExpanded) // draw the expand
            {
                // Collapsed: with that square, the lower chevron runs (6,11), (10,15), (14,11),
                // and the upper one sits gap pixels higher at (6,6), (10,10), (14,6).
                g.DrawLines(cp, new Point[] { new Point(r.Left, r.Bottom -len/2 + 1),
                                                new Point(r.Left + len/2, r.Bottom + 1),
                                                new Point(r.Right, r.Bottom - len/2 + 1)
                }
                    );
                g.DrawLines(cp, new Point[] { new Point(r.Left, r.Bottom - len/2 - gap + 1),
                                                new Point(r.Left + len/2, r.Bottom - gap + 1),
                                                new Point(r.Right, r.Bottom - len/2 - gap + 1)
                }
                    );
                    return;
            }
            else // Draw collapse
            {
                // Expanded: the chevrons point up, (6,10), (10,6), (14,10) and then (6,15),
                // (10,11), (14,15) in the 20x20 case.
                g.DrawLines(cp, new Point[] { new Point(r.Left, r.Top + len/2),
                                                new Point(r.Left + len/2, r.Top),
                                                new Point(r.Right, r.Top + len/2)
                }
                    );
                g.DrawLines(cp, new Point[] { new Point(r.Left, r.Top + len/2 + gap),
                                                new Point(r.Left + len/2, r.Top + gap),
                                                new Point(r.Right, r.Top + len/2 + gap)
                }
                    );
            }


        }
        protected override void OnEnabledChanged(EventArgs e) 
        {
            // Restores the constructor's green when enabled; setting BackColor also recolours the
            // painted gradient.
            if (Enabled)
                this.BackColor = Color.FromArgb(91, 191, 26);
            else
                this.BackColor = SystemColors.Control;
            base.OnEnabledChanged (e);
        }
	}
}
