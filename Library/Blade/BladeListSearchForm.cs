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
	public class BladeListSearchForm : ComboTextDialog
	{
		private ComboBox cbColumn;
		private TextBox tbValue;
		private BladeColumnHeader[] m_Columns = new BladeColumnHeader[0];
		private string m_sQuery = "";

		public BladeListSearchForm() : this(new ComboBox(), new TextBox())
		{
		}

		private BladeListSearchForm(ComboBox combo, TextBox text) : base("Search", "Column", combo, "Value", text)
		{
			cbColumn = combo;
			tbValue = text;
			cbColumn.DropDownStyle = ComboBoxStyle.DropDownList;
			btnOK.Click += new EventHandler(btnOK_Click);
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
