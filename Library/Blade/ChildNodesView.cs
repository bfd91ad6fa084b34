/*
 * A list box that draws each item as a black-bordered cell 40 pixels high, with the item's text
 * centered in green.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Blade
{
    public class ChildNodesView:ListBox
    {
        public ChildNodesView()
        {
            this.ItemHeight = 40;
        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            // The border is drawn on every call, but the text only when e.Index is a valid item
            // position, so an out-of-range index gives an empty bordered cell.
            g.DrawRectangle(Pens.Black, e.Bounds);
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
            if (e.Index >= 0 && e.Index < this.Items.Count)
                g.DrawString(this.Items[e.Index].ToString(), this.Font,
                    Brushes.Green, e.Bounds, sf);

        }
    }
}
