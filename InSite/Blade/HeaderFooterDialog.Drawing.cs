using System;
using System.Drawing;

namespace Blade
{
	public partial class HeaderFooterDialog
	{
		/// <summary>
		/// Queues szDrawString on the current line of the section, starting at DrawRect.Left, and
		/// moves DrawRect.Left past it. Text that does not fit, and a "\n", finish the line: it is
		/// drawn at SectionRect.Top, which then moves down by the line height. Returns the text of
		/// the lines drawn here.
		/// </summary>
		private string DrawString( string szDrawString, Graphics grfx, ref RectangleF DrawRect, Font DrawFont, HeaderFooterConst.SECTION_TYPE SectionType, ref RectangleF SectionRect )
		{
			string szDrawn = "";
			if( szDrawString == "\n" )
			{
				if( m_fLineHeight == 0.0f )
					m_fLineHeight = DrawFont.GetHeight( grfx );
				return DrawSectionLine( grfx, ref DrawRect, SectionType, ref SectionRect );
			}
			while( szDrawString.Length > 0 )
			{
				string szFit = GetFitString( grfx, ref szDrawString, DrawFont, DrawRect );
				// A piece wider than a whole empty line is cut after its first character.
				if( szFit.Length == 0 && m_DrawInfo.Count == 0 )
				{
					szFit = szDrawString.Substring( 0, 1 );
					szDrawString = szDrawString.Substring( 1 );
				}
				if( szFit.Length > 0 )
				{
					// Trailing spaces count, so "Page " and "1" stay apart.
					SizeF FitSize = grfx.MeasureString( szFit, DrawFont, PointF.Empty, new StringFormat( StringFormatFlags.MeasureTrailingSpaces ) );
					m_DrawInfo.Add( new DrawData( szFit, DrawFont, FitSize ) );
					m_fLineHeight = Math.Max( m_fLineHeight, FitSize.Height );
					DrawRect.X += FitSize.Width;
					DrawRect.Width = SectionRect.Right - DrawRect.Left;
				}
				if( szDrawString.Length > 0 )
					szDrawn += DrawSectionLine( grfx, ref DrawRect, SectionType, ref SectionRect );
			}
			return szDrawn;
		}

		/// <summary>
		/// Draws the queued line with the section's alignment (as DrawContents does for the last
		/// line) and starts the next line below it.
		/// </summary>
		private string DrawSectionLine( Graphics grfx, ref RectangleF DrawRect, HeaderFooterConst.SECTION_TYPE SectionType, ref RectangleF SectionRect )
		{
			float fSectionOffset = 0.0f;
			if( SectionType == HeaderFooterConst.SECTION_TYPE.CENTER_SECTION )
				fSectionOffset = (SectionRect.Right - DrawRect.Left) / 2.0f;
			else if( SectionType == HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION )
				fSectionOffset = SectionRect.Right - DrawRect.Left;
			string szLine = DrawLine( grfx, SectionRect, m_fLineHeight, fSectionOffset, SectionType );
			SectionRect.Y += m_fLineHeight;
			SectionRect.Height -= m_fLineHeight;
			DrawRect = SectionRect;
			m_fLineHeight = 0.0f;
			return szLine;
		}
	}
}
