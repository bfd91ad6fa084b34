/*
 * Wraps one WinForms TabControl that fills the user control and re-raises its selection events
 * under this control's name. The nested TabPageCollection keeps no list of its own: each of its
 * members reads or changes m_Tabs.TabPages, so a page added through it shows in the inner control
 * at once. A page switch passes through SelectionChanging first, where a false answer cancels it,
 * and then through SelectionChanged once the index has moved.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace FenlaVo
{
	/// <summary>
	/// Tab control of the FenlaVo library; the pages are shown by a WinForms TabControl.
	/// </summary>
	public class JalnotecTabCtrl : UserControl
	{
		public enum HideTabsModes { ShowAlways, HideAlways }
		public enum TABPOSITION { Top, Bottom }
		/// <summary>
		/// Return true to allow the page switch and false to cancel it. With several handlers
		/// attached, only the last one's return value counts, since a multicast delegate returns
		/// its final result.
		/// </summary>
		public delegate bool SelEventHandler(JalnotecTabCtrl sender, EventArgs e);
		public event SelEventHandler SelectionChanging;
		public event EventHandler SelectionChanged;

		private System.Windows.Forms.TabControl m_Tabs = new System.Windows.Forms.TabControl();
		private TabPageCollection m_Pages;
		private bool m_bBoldSelectedPage;
		private HideTabsModes m_HideTabsMode;

		public JalnotecTabCtrl()
		{
			m_Pages = new TabPageCollection(m_Tabs);
			m_Tabs.Dock = DockStyle.Fill;
			m_Tabs.Selecting += new TabControlCancelEventHandler(m_Tabs_Selecting);
			m_Tabs.SelectedIndexChanged += new EventHandler(m_Tabs_SelectedIndexChanged);
			Controls.Add(m_Tabs);
		}

		public TabPageCollection TabPages { get { return m_Pages; } }
		public int SelectedIndex { get { return m_Tabs.SelectedIndex; } set { m_Tabs.SelectedIndex = value; } }
		public bool BoldSelectedPage { get { return m_bBoldSelectedPage; } set { m_bBoldSelectedPage = value; } }
		public HideTabsModes HideTabsMode { get { return m_HideTabsMode; } set { m_HideTabsMode = value; } }
		public TABPOSITION Tabposition
		{
			// Left and Right alignment, which the setter never sets, read back as Top.
			get { return m_Tabs.Alignment == TabAlignment.Bottom ? TABPOSITION.Bottom : TABPOSITION.Top; }
			set { m_Tabs.Alignment = value == TABPOSITION.Bottom ? TabAlignment.Bottom : TabAlignment.Top; }
		}

		private void m_Tabs_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (SelectionChanging != null && !SelectionChanging(this, EventArgs.Empty))
				e.Cancel = true;
		}

		private void m_Tabs_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The sender is this control, not the inner TabControl, and the inner control's e is
			// passed through unchanged.
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}

		/// <summary>
		/// The pages of the control, typed as FenlaVo pages.
		/// </summary>
		public class TabPageCollection : IEnumerable
		{
			private System.Windows.Forms.TabControl m_Tabs;
			internal TabPageCollection(System.Windows.Forms.TabControl tabs) { m_Tabs = tabs; }
			public int Count { get { return m_Tabs.TabPages.Count; } }
			/// <summary>
			/// The cast holds because Add takes only FenlaVo pages and the inner control is
			/// private. An index outside 0 to Count - 1 throws from the inner collection.
			/// </summary>
			public TabPage this[int index] { get { return (TabPage)m_Tabs.TabPages[index]; } }
			public void Add(TabPage page) { m_Tabs.TabPages.Add(page); }
			public void Remove(TabPage page) { m_Tabs.TabPages.Remove(page); }
			public void Clear() { m_Tabs.TabPages.Clear(); }
			public IEnumerator GetEnumerator() { return m_Tabs.TabPages.GetEnumerator(); }
		}
	}

	/// <summary>
	/// A page with a title and the one control it shows.
	/// </summary>
	public class TabPage : System.Windows.Forms.TabPage
	{
		private Control m_Control;

		public TabPage(string title, Control control, int index)
		{
			Text = title;
			m_Control = control;
			// Filling the page makes the control resize along with it.
			control.Dock = DockStyle.Fill;
			Controls.Add(control);
		}

		public string Title { get { return Text; } set { Text = value; } }
		public Control Control { get { return m_Control; } }
	}
}
