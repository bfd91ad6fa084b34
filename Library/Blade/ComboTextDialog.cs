using System;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// A small dialog with a combo box and a text box under their captions, and OK and Cancel;
	/// the subclass handles btnOK.Click and sets DialogResult there.
	/// </summary>
	public class ComboTextDialog : Form
	{
		protected Button btnOK = new Button();
		private Button btnCancel = new Button();

		protected ComboTextDialog(string sTitle, string sComboCaption, ComboBox combo, string sTextCaption, TextBox text)
		{
			Label lblCombo = new Label();
			Label lblText = new Label();
			lblCombo.Text = sComboCaption;
			lblCombo.SetBounds(12, 15, 80, 20);
			lblText.Text = sTextCaption;
			lblText.SetBounds(12, 45, 80, 20);
			combo.SetBounds(95, 12, 160, 21);
			text.SetBounds(95, 42, 160, 21);
			btnOK.Text = "OK";
			btnOK.SetBounds(95, 75, 75, 25);
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(180, 75, 75, 25);
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lblCombo, combo, lblText, text, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(270, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = sTitle;
		}
	}
}
