namespace RenreVex.Windows.Forms
{
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for ListViewEdit.
	/// </summary>

	public class ListViewEdit : System.Windows.Forms.ListView
	{
		const int WM_HSCROLL = 0x0114;
		const int WM_VSCROLL = 0x0115;
		
		private System.ComponentModel.Container components = null;

        /// <summary>
		/// Initializes a new instance of the <see cref="ListViewEdit"/> class.
		/// </summary>
        public ListViewEdit()
			: base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		// NOTE: give the focus to the ListView for correct scrolling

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
		/// Raises the <see cref="M:System.Windows.Forms.Control.WndProc(System.Windows.Forms.Message@)"></see> method.
		/// </summary>
		/// <param name="msg">The Windows Message to process.</param>

		protected override void WndProc(ref Message msg)
		{
			// Focus the list before the base handler performs the scroll, so scrolling with the
			// bars also moves keyboard focus into the list.
			if ((msg.Msg == WM_VSCROLL) || (msg.Msg == WM_HSCROLL))
			{
				Focus();
			}
			// Every message, scroll or not, still reaches the base handler, so the scrolling
			// itself is unchanged.
			base.WndProc (ref msg);
		}
	}
}
