using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// The list's search dialog: a column of the list and a value. On OK, Query is the filter the
	/// list applies to its DataTable: a number column matches the number, any other column (or a
	/// value that is no number) matches the text anywhere in the cell. An empty value shows all rows.
	/// </summary>
	public class BladeListSearchForm : Form
	{
		private ComboBox cbColumn = new ComboBox();
		private TextBox tbValue = new TextBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();
		private BladeColumnHeader[] m_Columns = new BladeColumnHeader[0];
		private string m_sQuery = "";

		public BladeListSearchForm()
		{
			Label lblColumn = new Label();
			Label lblValue = new Label();
			lblColumn.Text = "Column";
			lblColumn.SetBounds(12, 15, 80, 20);
			lblValue.Text = "Value";
			lblValue.SetBounds(12, 45, 80, 20);
			cbColumn.SetBounds(95, 12, 160, 21);
			cbColumn.DropDownStyle = ComboBoxStyle.DropDownList;
			tbValue.SetBounds(95, 42, 160, 21);
			btnOK.Text = "OK";
			btnOK.SetBounds(95, 75, 75, 25);
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(180, 75, 75, 25);
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { lblColumn, cbColumn, lblValue, tbValue, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(270, 110);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Search";
		}

		/// <summary>
		/// Offers the list's columns by their captions.
		/// </summary>
		public void SetColumnHeader(BladeListCtrl listCtrl)
		{
			m_Columns = new BladeColumnHeader[listCtrl.Columns.Count];
			cbColumn.Items.Clear();
			for (int i = 0; i < m_Columns.Length; i++)
			{
				m_Columns[i] = (BladeColumnHeader)listCtrl.Columns[i];
				cbColumn.Items.Add(m_Columns[i].Text);
			}
			if (m_Columns.Length > 0)
				cbColumn.SelectedIndex = 0;
		}

		public string Query
		{
			get { return m_sQuery; }
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			m_sQuery = "";
			string sValue = tbValue.Text.Trim();
			if (cbColumn.SelectedIndex >= 0 && sValue.Length > 0)
			{
				BladeColumnHeader colHeader = m_Columns[cbColumn.SelectedIndex];
				string sColumn = "[" + colHeader.Name.Replace("]", "\\]") + "]";
				double dValue;
				bool bNumber = string.Compare(colHeader.Type, "number", true) == 0 || string.Compare(colHeader.Type, "float", true) == 0;
				if (bNumber && double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
					m_sQuery = sColumn + " = " + dValue.ToString(CultureInfo.InvariantCulture);
				else
					m_sQuery = "Convert(" + sColumn + ", 'System.String') LIKE '*" + Regex.Replace(sValue, @"[*%\[\]]", "[$0]").Replace("'", "''") + "*'";
			}
			DialogResult = DialogResult.OK;
		}
	}
}
