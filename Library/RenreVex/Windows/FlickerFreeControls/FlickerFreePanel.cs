using System.Windows.Forms;

namespace RenreVex.Windows.FlickerFreeControls
{
	/// <summary>
	/// A panel that paints through a double buffer, so redrawing does not flicker.
	/// </summary>
	public class FlickerFreePanel : Panel
	{
		public FlickerFreePanel()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
		}
	}
}
