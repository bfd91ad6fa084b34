using System;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// The terminal login dialog of the terminal models. On OK it hands the user name and password
	/// to its owner's public fields m_sUserName and m_sPassword.
	/// </summary>
	public class frmLogin : ComboTextDialog
	{
		public ComboBox cbUserName;
		public TextBox tbPassword;
		private object m_Parent;

		public frmLogin() : this(false)
		{
		}

		/// <summary>
		/// With bUserList the name is chosen from the users the owner put in cbUserName.
		/// </summary>
		public frmLogin(bool bUserList) : this(new ComboBox(), new TextBox())
		{
			cbUserName.DropDownStyle = bUserList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
			tbPassword.PasswordChar = '*';
			StartPosition = FormStartPosition.CenterScreen;
		}

		private frmLogin(ComboBox combo, TextBox text) : base("Login", "User name", combo, "Password", text)
		{
			cbUserName = combo;
			tbPassword = text;
			btnOK.Click += new EventHandler(btnOK_Click);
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
