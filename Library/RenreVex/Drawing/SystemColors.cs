using System.Drawing;
using System.Windows.Forms;

namespace RenreVex.Drawing
{
	/// <summary>
	/// Colors extracted from the current system colors.
	/// </summary>
	public class SystemColors
	{
		/// <summary>
		/// Only static members, so no instances are needed.
		/// </summary>
		private SystemColors() {}

		/// <summary>
		/// The background color for controls.
		/// </summary>
		public static Color BackgroundColor
		{
			get 
			{
				// Recomputed on every read, so the value follows changes to the system colours
				// while the program runs.
				return Colors.CalculateColor(System.Drawing.SystemColors.Window, System.Drawing.SystemColors.Control, 220);
			}
		}

		/// <summary>
		/// The border color for selected controls.
		/// </summary>
		public static Color SelectionBorderColor
		{
			get 
			{
				return System.Drawing.SystemColors.Highlight;
			}
		}

		/// <summary>
		/// The tint for checked controls.
		/// </summary>
		public static Color CheckedColor
		{
			get 
			{
				return Colors.CalculateColor(System.Drawing.SystemColors.Highlight, System.Drawing.SystemColors.Window, 30);
			}
		}

		/// <summary>
		/// The color used for drawing controls.
		/// </summary>
		public static Color ControlColor
		{
			get 
			{
				// Built on BackgroundColor, so it changes whenever that value does.
				return Colors.CalculateColor(System.Drawing.SystemColors.Control, BackgroundColor, 195);
			}
		}

		/// <summary>
		/// The color of a pressed control.
		/// </summary>
		public static Color PressedColor
		{
			get 
			{
				// Built on SelectionColor, so changing that tint also changes this one.
				return Colors.CalculateColor(System.Drawing.SystemColors.Highlight, SelectionColor, 70);
			}
		}

		/// <summary>
		/// The color of a selected control.
		/// </summary>
		public static Color SelectionColor
		{
			get
			{
				return Colors.CalculateColor(System.Drawing.SystemColors.Highlight, System.Drawing.SystemColors.Window, 70);
			}
		}
	}
}
