using System.Drawing;

namespace RenreVex.Drawing
{
	/// <summary>
	/// Colour arithmetic for the blended system colours.
	/// </summary>
	public class Colors
	{
		private Colors() {}

		/// <summary>
		/// Lays the front colour over the back colour with the given alpha (0 shows only the back
		/// colour, 255 only the front colour).
		/// </summary>
		public static Color CalculateColor(Color front, Color back, int alpha)
		{
			return Color.FromArgb(
				(front.R * alpha + back.R * (255 - alpha)) / 255,
				(front.G * alpha + back.G * (255 - alpha)) / 255,
				(front.B * alpha + back.B * (255 - alpha)) / 255);
		}
	}
}
