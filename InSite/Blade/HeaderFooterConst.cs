/*
 * Constants for page header and footer layout: three section positions, four token kinds, and the
 * predefined tag strings.
 */
namespace Blade
{
    public class HeaderFooterConst
    {
        public enum SECTION_TYPE
        {
            LEFT_SECTION,
            CENTER_SECTION,
            RIGHT_SECTION,
        }
        
        public enum TOKEN_TYPE
        {
            TEXT,
            TAG,
            NEWLINE,
            BITMAP,
        }
        /// <summary>
        /// Each tag uses the &amp;[Name] form.
        /// </summary>
        public static string[] m_szPredefinedTags = new string[] { "&[Page]", "&[Pages]", "&[Date]", "&[Time]", "&[Bitmap]" };
    }
}
