using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenreVex.Windows.Forms
{
	/// <summary>
	/// Colours shared by every BladeMenus; read each time an item is drawn.
	/// </summary>
	public class Globals
	{
		public static Color MenuDarkColor2 = System.Drawing.SystemColors.Highlight;
	}

	/// <summary>
	/// Draws the items of a form's menu with a picture column and a highlight in
	/// Globals.MenuDarkColor2.
	/// </summary>
	public class BladeMenus : Component
	{
		private const int PICTURE_WIDTH = 22;
		private ImageList m_ImageList;
		private Hashtable m_Pictures = new Hashtable();
		private Form m_Form;

		public BladeMenus(IContainer container)
		{
			container.Add(this);
		}

		public ImageList ImageList
		{
			get { return m_ImageList; }
			set { m_ImageList = value; }
		}

		/// <summary>
		/// The item shows the image at the given position of ImageList.
		/// </summary>
		public void AddPicture(MenuItem item, int imageIndex)
		{
			m_Pictures[item] = imageIndex;
		}

		/// <summary>
		/// Takes over the drawing of the form's menu items below the menu bar.
		/// </summary>
		public void Start(Form form)
		{
			m_Form = form;
			RedrawItems();
		}

		/// <summary>
		/// Draws the items again, taking in items added since Start.
		/// </summary>
		public void RedrawItems()
		{
			if (m_Form == null || m_Form.Menu == null)
				return;
			foreach (MenuItem item in m_Form.Menu.MenuItems)
				OwnerDrawChildren(item);
		}

		private void OwnerDrawChildren(MenuItem parent)
		{
			foreach (MenuItem item in parent.MenuItems)
			{
				if (!item.OwnerDraw)
				{
					item.OwnerDraw = true;
					item.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
					item.DrawItem += new DrawItemEventHandler(OnDrawItem);
				}
				OwnerDrawChildren(item);
			}
		}

		private void OnMeasureItem(object sender, MeasureItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			if (item.Text == "-")
			{
				e.ItemHeight = 5;
				return;
			}
			SizeF size = e.Graphics.MeasureString(item.Text.Replace("&", ""), SystemInformation.MenuFont);
			e.ItemWidth = PICTURE_WIDTH + (int)size.Width + 20;
			e.ItemHeight = Math.Max(PICTURE_WIDTH, (int)size.Height + 4);
		}

		private void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			Graphics g = e.Graphics;
			Rectangle bounds = e.Bounds;
			if (item.Text == "-")
			{
				g.FillRectangle(System.Drawing.SystemBrushes.Menu, bounds);
				g.DrawLine(System.Drawing.SystemPens.ControlDark, bounds.Left + PICTURE_WIDTH, bounds.Top + 2, bounds.Right, bounds.Top + 2);
				return;
			}
			bool bSelected = (e.State & DrawItemState.Selected) != 0 && item.Enabled;
			using (Brush back = new SolidBrush(bSelected ? Globals.MenuDarkColor2 : System.Drawing.SystemColors.Menu))
				g.FillRectangle(back, bounds);
			if (m_ImageList != null && m_Pictures.ContainsKey(item))
			{
				int index = (int)m_Pictures[item];
				if (index >= 0 && index < m_ImageList.Images.Count)
					m_ImageList.Draw(g, bounds.Left + 3, bounds.Top + (bounds.Height - m_ImageList.ImageSize.Height) / 2, index);
			}
			else if (item.Checked)
				ControlPaint.DrawMenuGlyph(g, bounds.Left + 3, bounds.Top + 3, 16, 16, MenuGlyph.Checkmark);
			Color text = item.Enabled ? System.Drawing.SystemColors.MenuText : System.Drawing.SystemColors.GrayText;
			using (StringFormat format = new StringFormat())
			using (Brush brush = new SolidBrush(text))
			{
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
				format.LineAlignment = StringAlignment.Center;
				g.DrawString(item.Text, SystemInformation.MenuFont, brush, new RectangleF(bounds.Left + PICTURE_WIDTH + 4, bounds.Top, bounds.Width - PICTURE_WIDTH - 4, bounds.Height), format);
			}
		}
	}
}
