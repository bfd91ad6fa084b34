/*
 * Builds the serial/Ethernet communication settings dialog entirely in code. The constructor lays
 * out two group boxes of label-and-control rows. SetValues loads the caller's current settings,
 * and SetAccess disables what may not be chosen or edited. Once the dialog closes, the read-only
 * properties return the chosen values. BaudRate, Parity, DataBits and StopBits unbox SelectedItem,
 * so each of those combos needs a selected item, which SetValues provides.
 */
using System;
using System.Windows.Forms;

namespace Blade
{
	/// <summary>
	/// ucCommServer's settings dialog: the choice of serial or Ethernet, the serial port and its
	/// values, the terminal's address and port and its FTP login.
	/// </summary>
	public class frmCommSettings : Form
	{
		/// <summary>
		/// Boxed ints, so BaudRate can cast SelectedItem straight back to int.
		/// </summary>
		private static readonly object[] BaudRates = { 300, 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
		/// <summary>
		/// Boxed chars; SetValues upper-cases its parity so that 'e' finds 'E' here.
		/// </summary>
		private static readonly object[] Parities = { 'N', 'E', 'O', 'M', 'S' };

		private RadioButton rbSerial = new RadioButton();
		private RadioButton rbEthernet = new RadioButton();
		private GroupBox gbSerial = new GroupBox();
		private GroupBox gbEthernet = new GroupBox();
		private ComboBox cbPort = new ComboBox();
		private ComboBox cbBaudRate = new ComboBox();
		private ComboBox cbParity = new ComboBox();
		private ComboBox cbDataBits = new ComboBox();
		private ComboBox cbStopBits = new ComboBox();
		private TextBox tbIPAddress = new TextBox();
		private NumericUpDown nudPort = new NumericUpDown();
		private TextBox tbFTPUserName = new TextBox();
		private TextBox tbFTPPassword = new TextBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();

		public frmCommSettings()
		{
			rbSerial.Text = "Serial";
			rbSerial.SetBounds(12, 10, 100, 20);
			rbEthernet.Text = "Ethernet";
			rbEthernet.SetBounds(232, 10, 100, 20);

			gbSerial.Text = "Serial";
			gbSerial.SetBounds(12, 35, 210, 160);
			// COM1 to COM16; PortNumber drops the first three characters, so "COM12" gives 12.
			for (int i = 1; i <= 16; i++)
				cbPort.Items.Add("COM" + i);
			cbBaudRate.Items.AddRange(BaudRates);
			cbParity.Items.AddRange(Parities);
			cbDataBits.Items.AddRange(new object[] { 7, 8 });
			cbStopBits.Items.AddRange(new object[] { 1, 2 });
			AddRow(gbSerial, 0, "Port", cbPort);
			AddRow(gbSerial, 1, "Baud rate", cbBaudRate);
			AddRow(gbSerial, 2, "Parity", cbParity);
			AddRow(gbSerial, 3, "Data bits", cbDataBits);
			AddRow(gbSerial, 4, "Stop bits", cbStopBits);
			// Every combo in the serial group becomes a drop-down list, so only listed items can
			// be picked and no free text reaches the getters.
			foreach (Control c in gbSerial.Controls)
			{
				if (c is ComboBox)
					((ComboBox)c).DropDownStyle = ComboBoxStyle.DropDownList;
			}

			gbEthernet.Text = "Ethernet";
			gbEthernet.SetBounds(232, 35, 230, 160);
			// The default maximum of 100 is raised so that any TCP port fits.
			nudPort.Maximum = 65535;
			tbFTPPassword.PasswordChar = '*';
			AddRow(gbEthernet, 0, "IP address", tbIPAddress);
			AddRow(gbEthernet, 1, "Port", nudPort);
			AddRow(gbEthernet, 2, "FTP user", tbFTPUserName);
			AddRow(gbEthernet, 3, "FTP password", tbFTPPassword);

			btnOK.Text = "OK";
			btnOK.SetBounds(306, 205, 75, 25);
			btnOK.DialogResult = DialogResult.OK;
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(387, 205, 75, 25);
			btnCancel.DialogResult = DialogResult.Cancel;
			Controls.AddRange(new Control[] { rbSerial, rbEthernet, gbSerial, gbEthernet, btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(474, 240);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Communication settings";
		}

		private static void AddRow(GroupBox group, int nRow, string sLabel, Control control)
		{
			Label label = new Label();
			label.Text = sLabel;
			// Rows are 27 pixels apart; row 3 puts its label at 106 and its control at 103. The
			// control fills the group less 105 pixels, giving 105 wide for serial and 125 for
			// Ethernet.
			label.SetBounds(10, 25 + nRow * 27, 80, 20);
			control.SetBounds(95, 22 + nRow * 27, group.Width - 105, 21);
			group.Controls.Add(label);
			group.Controls.Add(control);
		}

		private static void SelectItem(ComboBox combo, object value)
		{
			// IndexOf compares with Equals, so a boxed 9600 finds the listed 9600. A value not
			// offered, such as COM20 or 14400, is appended so that it can still be shown and
			// selected.
			if (combo.Items.IndexOf(value) < 0)
				combo.Items.Add(value);
			combo.SelectedItem = value;
		}

		public void SetValues(bool bEthernet, int nPort, int nBaudRate, char cParity, int nDataBits, int nStopBits, string sIPAddress, int nEthernetPort, string sFTPUserName, string sFTPPassword)
		{
			rbEthernet.Checked = bEthernet;
			rbSerial.Checked = !bEthernet;
			SelectItem(cbPort, "COM" + nPort);
			SelectItem(cbBaudRate, nBaudRate);
			SelectItem(cbParity, char.ToUpper(cParity));
			SelectItem(cbDataBits, nDataBits);
			SelectItem(cbStopBits, nStopBits);
			tbIPAddress.Text = sIPAddress;
			// A port outside 0 to 65535 makes NumericUpDown throw.
			nudPort.Value = nEthernetPort;
			tbFTPUserName.Text = sFTPUserName;
			tbFTPPassword.Text = sFTPPassword;
		}

		/// <summary>
		/// A link that is not enabled can't be chosen; one not configurable can't be edited.
		/// </summary>
		public void SetAccess(bool bSerialEnable, bool bSerialConfigurable, bool bEthernetEnable, bool bEthernetConfigurable, bool bIPPortAlwaysDisabled)
		{
			rbSerial.Enabled = bSerialEnable;
			// A link that is enabled but not configurable keeps its radio button but locks its
			// fields.
			gbSerial.Enabled = bSerialEnable && bSerialConfigurable;
			rbEthernet.Enabled = bEthernetEnable;
			gbEthernet.Enabled = bEthernetEnable && bEthernetConfigurable;
			nudPort.Enabled = !bIPPortAlwaysDisabled;
		}

		public bool IsEthernet { get { return rbEthernet.Checked; } }
		public int PortNumber { get { return Convert.ToInt32(cbPort.Text.Substring(3)); } }
		public int BaudRate { get { return (int)cbBaudRate.SelectedItem; } }
		public char Parity { get { return (char)cbParity.SelectedItem; } }
		public int DataBits { get { return (int)cbDataBits.SelectedItem; } }
		public int StopBits { get { return (int)cbStopBits.SelectedItem; } }
		/// <summary>
		/// Only the address is trimmed; the FTP login is returned exactly as typed.
		/// </summary>
		public string IPAddress { get { return tbIPAddress.Text.Trim(); } }
		public int EthernetPort { get { return (int)nudPort.Value; } }
		public string FTPUserName { get { return tbFTPUserName.Text; } }
		public string FTPPassword { get { return tbFTPPassword.Text; } }
	}
}
