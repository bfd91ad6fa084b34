using System;
using System.Drawing;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// The Help About dialog of both programs: the program's name and version.
	/// </summary>
	public class AboutBlade : Form
	{
		public AboutBlade()
		{
			Label lblName = new Label();
			lblName.Text = Application.ProductName + "\nVersion " + Application.ProductVersion;
			lblName.Font = new Font("Arial", 12, FontStyle.Bold);
			lblName.SetBounds(12, 12, 276, 60);
			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.SetBounds(213, 80, 75, 25);
			Controls.AddRange(new Control[] { lblName, btnOK });
			AcceptButton = btnOK;
			CancelButton = btnOK;
			ClientSize = new Size(300, 115);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "About " + Application.ProductName;
		}

		/// <summary>
		/// The dialog is shown over the given window.
		/// </summary>
		public void SetParent(Form parent)
		{
			Owner = parent;
			Icon = parent.Icon;
		}
	}
}
