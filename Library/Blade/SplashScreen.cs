/*
 * Shows a borderless, centred splash window, kept out of the taskbar, in one static form that
 * other code can reach through SplashForm. ShowSplashScreen closes any earlier splash before
 * building and showing a new one. CloseForm closes and clears it, and does nothing when none is
 * open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// The start-up screen both programs show while their main window loads.
	/// </summary>
	public class SplashScreen
	{
		private static Form m_SplashForm;

		public static Form SplashForm
		{
			get { return m_SplashForm; }
		}

		/// <summary>
		/// Shows the image, or the program's title when there is none, with the version.
		/// </summary>
		public static void ShowSplashScreen(string version, Image image)
		{
			CloseForm();
			m_SplashForm = new Form();
			m_SplashForm.FormBorderStyle = FormBorderStyle.None;
			m_SplashForm.StartPosition = FormStartPosition.CenterScreen;
			m_SplashForm.ShowInTaskbar = false;
			m_SplashForm.BackColor = Color.White;
			// Without an image the window is 360 by 200 pixels and a title label fills it.
			m_SplashForm.ClientSize = image != null ? image.Size : new Size(360, 200);
			if (image != null)
				m_SplashForm.BackgroundImage = image;
			else
			{
				Label lblTitle = new Label();
				lblTitle.Text = Application.ProductName;
				lblTitle.Font = new Font("Arial", 24, FontStyle.Bold);
				lblTitle.TextAlign = ContentAlignment.MiddleCenter;
				lblTitle.Dock = DockStyle.Fill;
				m_SplashForm.Controls.Add(lblTitle);
			}
			Label lblVersion = new Label();
			lblVersion.Text = "Version " + version;
			lblVersion.BackColor = Color.Transparent;
			lblVersion.TextAlign = ContentAlignment.MiddleRight;
			lblVersion.Dock = DockStyle.Bottom;
			m_SplashForm.Controls.Add(lblVersion);
			m_SplashForm.Show();
			// Update paints the form at once, so it appears while the calling thread is still
			// busy.
			m_SplashForm.Update();
		}

		public static void CloseForm()
		{
			if (m_SplashForm != null)
			{
				m_SplashForm.Close();
				// Clearing the field means a second CloseForm call does nothing.
				m_SplashForm = null;
			}
		}
	}
}
