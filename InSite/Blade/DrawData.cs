using System;
using System.Drawing;
namespace Blade
{
	/// <summary> Data required for a draw
	/// </summary>
	public class DrawData

	{
		#region private data
		/// <summary>
		/// Holds the font reference only; this class never disposes it.
		/// </summary>
		Font m_DrawFont;
		SizeF m_DrawSize;
		/// <summary>
		/// Starts empty rather than null, so a default-constructed instance yields an empty string;
		/// the three-argument constructor and the setter accept null and overwrite this.
		/// </summary>
		string m_szDrawString="";
		#endregion
		#region constructors
		public DrawData()
		{
		}

		/// <summary>
		/// Stores the size as given; nothing here measures the text or checks it against the font.
		/// </summary>
		public DrawData(string szDrawString, Font DrawFont, SizeF DrawSize)

		{
			m_szDrawString = szDrawString;
			m_DrawFont= DrawFont;
			m_DrawSize = DrawSize;
		}
		#endregion
		#region properties
		
		/// <summary> String to draw </summary>
		public string DrawString
		{
			get
			{
				return m_szDrawString;
			}
			set
			{
				m_szDrawString = value;
			}
		}
		
		/// <summary> Font to use when drawing </summary>
		public Font DrawFont 
		{ 
			set
			{
				m_DrawFont= value;
			}
			get
			{
				return m_DrawFont ;
			}
		}
		
		/// <summary> Size of the string being drawn </summary>
		public SizeF DrawSize
		{
			set
			{
				m_DrawSize = value;
			}
			get
			{
				return m_DrawSize;
			}
		}
		#endregion
	}
}
