/*
 * Paints a label as a caption bar: a horizontal gradient from BackColor to white inside a black
 * border, with Text left-aligned in about 70% of the width and RecordStatus right-aligned in the
 * remaining space.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TemplateEditor
{
	public class Captionbar : Label
	{
		private string m_szRecordStatus;

		public Captionbar()
		{
			// Starts empty, so no status text appears until RecordStatus is set.
			m_szRecordStatus = "";
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = ClientRectangle;
			Rectangle rect1;
				
			System.Drawing.Drawing2D.LinearGradientBrush lbrush = 
				new System.Drawing.Drawing2D.LinearGradientBrush
					(rect, BackColor, Color.White,
						System.Drawing.Drawing2D.LinearGradientMode.Horizontal);

			Graphics dc = e.Graphics;
			dc.FillRectangle(lbrush, rect);

			// Shrinking by one pixel keeps the right and bottom border lines inside the client
			// area.
			rect.Width -= 1;
			rect.Height -= 1;

			dc.DrawRectangle(Pens.Black, rect);

			rect.Offset(5,  0);

			rect1 = rect;
			// The split uses integer math: for a 200-pixel-wide control, the text gets 199*70/100
			// = 139 pixels starting at x=5, and the status starts at x=144 with 200-(139+12) = 49
			// pixels.
			rect.Width = rect.Width * 70 / 100;
			rect1.Location = new Point(rect.Right, rect.Top);
			rect1.Width = ClientRectangle.Width - (rect.Width + 12);

			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			format.Alignment = StringAlignment.Near;

			SolidBrush sbrush = new SolidBrush(ForeColor);
			dc.DrawString(Text, this.Font, sbrush, rect, format);

			rect1.Inflate(0, -2);
			format.Alignment = StringAlignment.Far;

			dc.DrawString(m_szRecordStatus, this.Font, sbrush, rect1, format);
		}

		public string RecordStatus {
			get {
				return m_szRecordStatus;
			}
			set {
				m_szRecordStatus = value;
			}
		}
	}
}
