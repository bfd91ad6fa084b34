using System;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// The terminal login dialog of the terminal models. On OK it hands the user name and password
	/// to its owner's public fields m_sUserName and m_sPassword.
	/// </summary>
	public class frmLogin : Form
	{
		public ComboBox cbUserName = new ComboBox();
		public TextBox tbPassword = new TextBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();
		private object m_Parent;

		public frmLogin() : this(false)
		{
		}

		/// <summary>
		/// With bUserList the name is chosen from the users the owner put in cbUserName.
		/// </summary>
		public frmLogin(bool bUserList)
		{
			Label lblUser = new Label();
			Label lblPassword = new Label();
			lblUser.Text = "User name";
			lblUser.SetBounds(12, 15, 80, 20);
			lblPassword.Text = "Password";
			lblPassword.SetBounds(12, 45, 80, 20);
			cbUserName.SetBounds(95, 12, 160, 21);
			cbUserName.DropDownStyle = bUserList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			tbPassword.SetBounds(95, 42, 160, 21);
			tbPassword.PasswordChar = '*';
			btnOK.Text = "OK";
			btnOK.SetBounds(95, 75, 75, 25);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(180, 75, 75, 25);
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lblUser, cbUserName, lblPassword, tbPassword, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(270, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Login";
		}

		/// <summary>
		/// The terminal object that receives the login.
		/// </summary>
		public void SetParent(object parent)
		{
			m_Parent = parent;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			if (m_Parent != null)
			{
				m_Parent.GetType().GetField("m_sUserName").SetValue(m_Parent, cbUserName.Text);
				m_Parent.GetType().GetField("m_sPassword").SetValue(m_Parent, tbPassword.Text);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
