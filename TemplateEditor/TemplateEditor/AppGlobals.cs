/*
 * Lazily builds the ISO-8859-1 encoding on first read of InSiteEncoding and caches it in the
 * public static field, so later reads return that same object.
 */
using System;
using System.Text;

namespace TemplateEditor
{
    public class AppGlobals
    {
        public static System.Text.Encoding m_JalnoTecEncoding;
        public static System.Text.Encoding InSiteEncoding
        {
            get
            {

                if (m_JalnoTecEncoding == null)
                {
                    try
                    {
                        m_JalnoTecEncoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Globals JalnoTecEncoding " + ex.Message);
                        // Falling back to ASCII keeps the getter from returning null when that
                        // code page cannot be obtained.
                        m_JalnoTecEncoding = System.Text.Encoding.ASCII;


                    }

                }

                return m_JalnoTecEncoding;
            }
        }
    }
}
