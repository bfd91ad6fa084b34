using System;
using System.Drawing;

namespace Blade
{
    public partial class Report
    {
        #region Header Footer Functions

        /// <summary>
        /// Queues szDrawText on the current line of the section, starting at DrawRect.Left, and
        /// moves DrawRect.Left past it. Text that does not fit, and a "\n", finish the line: it is
        /// drawn at SectionRect.Top, which then moves down by the line height. Returns the text of
        /// the lines drawn here.
        /// </summary>
        private string DrawString(string szDrawText, Graphics grfx, ref RectangleF DrawRect, Font DrawFont, HeaderFooterConst.SECTION_TYPE SectionType, ref RectangleF SectionRect)
        {
            string szDrawn = "";
            if (szDrawText == "\n")
            {
                if (m_fLineHeight == 0)
                    m_fLineHeight = DrawFont.GetHeight(grfx);
                return DrawSectionLine(grfx, ref DrawRect, SectionType, ref SectionRect);
            }
            while (szDrawText.Length > 0)
            {
                string szFit = GetFitString(grfx, ref szDrawText, DrawFont, DrawRect);
                // A piece wider than a whole empty line is cut after its first character.
                if (szFit.Length == 0 && m_DrawInfo.Count == 0)
                {
                    szFit = szDrawText.Substring(0, 1);
                    szDrawText = szDrawText.Substring(1);
                }
                if (szFit.Length > 0)
                {
                    // Trailing spaces count, so "Page " and "1" stay apart.
                    SizeF FitSize = grfx.MeasureString(szFit, DrawFont, PointF.Empty, new StringFormat(StringFormatFlags.MeasureTrailingSpaces));
                    m_DrawInfo.Add(new DrawData(szFit, DrawFont, FitSize));
                    m_fLineHeight = Math.Max(m_fLineHeight, FitSize.Height);
                    DrawRect.X += FitSize.Width;
                    DrawRect.Width = SectionRect.Right - DrawRect.Left;
                }
                if (szDrawText.Length > 0)
                    szDrawn += DrawSectionLine(grfx, ref DrawRect, SectionType, ref SectionRect);
            }
            return szDrawn;
        }

        /// <summary>
        /// Draws the queued line with the section's alignment (as DrawContents does for the last
        /// line) and starts the next line below it.
        /// </summary>
        private string DrawSectionLine(Graphics grfx, ref RectangleF DrawRect, HeaderFooterConst.SECTION_TYPE SectionType, ref RectangleF SectionRect)
        {
            float SectionOffset = 0;
            if (SectionType == HeaderFooterConst.SECTION_TYPE.CENTER_SECTION)
                SectionOffset = (SectionRect.Right - DrawRect.Left) / 2;
            else if (SectionType == HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION)
                SectionOffset = SectionRect.Right - DrawRect.Left;
            string szLine = DrawLine(grfx, SectionRect, m_fLineHeight, SectionOffset, SectionType);
            SectionRect.Y += m_fLineHeight;
            SectionRect.Height -= m_fLineHeight;
            DrawRect = SectionRect;
            m_fLineHeight = 0;
            return szLine;
        }

        #endregion Header Footer Functions

        #region Setup Tree Report Functions

        /// <summary>
        /// One info row: the label (m_szRowData[0]) and its value (m_szRowData[1]) in columns
        /// whose widths are percentages of the row. When the row does not fit, the part of the
        /// value that fits is drawn, the rest stays in m_szRowData[1] for the next page, and false
        /// is returned; DrawRect then has no height left.
        /// </summary>
        private bool DrawSetupHeadRow(Graphics grfx, ref RectangleF DrawRect, int[] Width, StringFormat TitleFormat, StringFormat DataFormat, bool bDraw)
        {
            RectangleF TitleRect = new RectangleF(DrawRect.Left, DrawRect.Top, DrawRect.Width * Width[0] / 100f, DrawRect.Height);
            RectangleF DataRect = new RectangleF(TitleRect.Right, DrawRect.Top, DrawRect.Width * Width[1] / 100f, DrawRect.Height);
            float fHeight = Math.Max(GetFitRectangle(grfx, m_szRowData[0], TitleRect, m_SetupHeaderFont).Height,
                                     GetFitRectangle(grfx, m_szRowData[1], DataRect, m_SetupDataFont).Height);
            bool bFits = fHeight <= DrawRect.Height;
            string szData = m_szRowData[1];
            if (bFits)
            {
                TitleRect.Height = DataRect.Height = fHeight;
            }
            else
            {
                szData = GetFitString(grfx, DataRect, m_SetupDataFont, m_szRowData[1], DataFormat);
                m_szRowData[1] = m_szRowData[1].Substring(szData.Length);
            }
            if (bDraw)
            {
                grfx.DrawString(m_szRowData[0], m_SetupHeaderFont, Brushes.Black, TitleRect, TitleFormat);
                grfx.DrawString(szData, m_SetupDataFont, Brushes.Black, DataRect, DataFormat);
            }
            if (!bFits)
            {
                DrawRect.Y = DrawRect.Bottom;
                DrawRect.Height = 0;
                return false;
            }
            DrawRect.Y += fHeight;
            DrawRect.Height -= fHeight;
            // The row is done, so the next row takes its texts afresh.
            m_nHeader = 0;
            return true;
        }

        /// <summary>
        /// One row of the setup table at DrawRect.Top: nColumns cells whose widths are
        /// percentages, on BackColor, boxed. The row is as high as its tallest wrapped cell.
        /// DrawRect then starts below it, and ContentHeight is the row's bottom. A first line
        /// (a heading) gets its top border; other rows close on the row above.
        /// </summary>
        private void DrawSetupRow(Graphics grfx, ref RectangleF DrawRect, Font DrawFont, StringFormat DrawFormat, int nColumns, int[] Width, string[] szRowData, Color BackColor, bool bfirstline, ref float ContentHeight, bool bDraw)
        {
            RectangleF[] Cells = new RectangleF[nColumns];
            float sx = DrawRect.Left;
            float fHeight = 0;
            for (int i = 0; i < nColumns; i++)
            {
                Cells[i] = new RectangleF(sx, DrawRect.Top, DrawRect.Width * Width[i] / 100f, DrawRect.Height);
                fHeight = Math.Max(fHeight, GetFitRectangle(grfx, szRowData[i], Cells[i], DrawFont).Height);
                sx = Cells[i].Right;
            }
            if (bDraw)
            {
                using (Brush BackBrush = new SolidBrush(BackColor))
                    grfx.FillRectangle(BackBrush, DrawRect.Left, DrawRect.Top, DrawRect.Width, fHeight);
                for (int i = 0; i < nColumns; i++)
                {
                    Cells[i].Height = fHeight;
                    grfx.DrawString(szRowData[i], DrawFont, Brushes.Black, Cells[i], DrawFormat);
                    grfx.DrawLine(Pens.Black, Cells[i].Left, Cells[i].Top, Cells[i].Left, Cells[i].Bottom);
                }
                grfx.DrawLine(Pens.Black, DrawRect.Right, DrawRect.Top, DrawRect.Right, DrawRect.Top + fHeight);
                grfx.DrawLine(Pens.Black, DrawRect.Left, DrawRect.Top + fHeight, DrawRect.Right, DrawRect.Top + fHeight);
                if (bfirstline)
                    grfx.DrawLine(Pens.Black, DrawRect.Left, DrawRect.Top, DrawRect.Right, DrawRect.Top);
            }
            DrawRect.Y += fHeight;
            DrawRect.Height -= fHeight;
            ContentHeight = DrawRect.Top;
        }

        #endregion Setup Tree Report Functions

        #region Templates Report Functions

        /// <summary>
        /// Draws szText at the top of ContentsRect and moves ContentsRect below it. A heading is
        /// drawn whole. Template text that does not fit is drawn as far as it fits, the rest is
        /// kept in m_szTemplate for the next page and false is returned; when all of it is drawn,
        /// m_szTemplate is emptied.
        /// </summary>
        private bool DrawTemplateString(Graphics grfx, string szText, ref RectangleF ContentsRect, Font DrawFont, StringFormat DrawFormat, bool bDraw, bool bHeader)
        {
            RectangleF TextRect = GetFitRectangle(grfx, szText, ContentsRect, DrawFont);
            if (bHeader || TextRect.Height <= ContentsRect.Height)
            {
                if (bDraw)
                    grfx.DrawString(szText, DrawFont, Brushes.Black, TextRect, DrawFormat);
                ContentsRect.Y += TextRect.Height;
                ContentsRect.Height -= TextRect.Height;
                if (!bHeader)
                    m_szTemplate = "";
                return true;
            }
            string szFit = GetFitString(grfx, ContentsRect, DrawFont, szText, DrawFormat);
            if (bDraw)
                grfx.DrawString(szFit, DrawFont, Brushes.Black, ContentsRect, DrawFormat);
            m_szTemplate = szText.Substring(szFit.Length);
            ContentsRect.Y = ContentsRect.Bottom;
            ContentsRect.Height = 0;
            return false;
        }

        #endregion Templates Report Functions
    }
}
