/*
 * Pairs a file path string with a Bitmap in one mutable holder; neither value is checked, and the
 * path is never used to load the image.
 */
using System;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Blade
{
    public class BitmapTag
    {
        private string m_szPath = "";
        private Bitmap m_Bitmap;

        /// <summary>
        /// Starts with an empty path and a null Picture.
        /// </summary>
        public BitmapTag()
        {
            m_szPath = "";
            m_Bitmap = null;
        }
        public BitmapTag(string szPath, Bitmap Picture)
        {
            m_szPath = szPath;
            m_Bitmap = Picture;
        }
        public String FilePath
        {
            get { return m_szPath; }
            set { m_szPath = value; }
        }
        public Bitmap Picture
        {
            get { return m_Bitmap; }
            set { m_Bitmap = value; }
        }
    }
}
