/*
 * A fixed-size dialog that shows serial-line choices (port, baud rate, parity, data bits, stop
 * bits) as radio buttons in separate group boxes, plus an Ethernet checkbox with IP and port text
 * boxes. InitializeComponent builds the whole layout and wires Load and the three button handlers.
 * In the shown code, no handler reads or sets any selection. OK and Cancel only close the form.
 * SetParentForm stores a reference to the editor form after construction.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TemplateEditor
{
	/// <summary>
	/// Summary description for frmPortSettings.
	/// </summary>
	public class frmPortSettings : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each group box is the container that makes its radio buttons mutually exclusive, so
		/// moving a button to another parent lets two settings in one group be checked at once.
		/// </summary>
		private System.Windows.Forms.GroupBox gbPort;
		/// <summary>
		/// The four port buttons carry the captions COM.1 to COM.4, in top-to-bottom order.
		/// </summary>
		private System.Windows.Forms.RadioButton rbPort1;
		private System.Windows.Forms.RadioButton rbPort2;
		private System.Windows.Forms.RadioButton rbPort3;
		private System.Windows.Forms.RadioButton rbPort4;
		private System.Windows.Forms.GroupBox gbBaud;
		/// <summary>
		/// The baud buttons are numbered in ascending rate order, 2400 through 57600. rbBaud5 and
		/// rbBaud6 sit in a second column at x = 69.
		/// </summary>
		private System.Windows.Forms.RadioButton rbBaud4;
		private System.Windows.Forms.RadioButton rbBaud3;
		private System.Windows.Forms.RadioButton rbBaud2;
		private System.Windows.Forms.RadioButton rbBaud1;
		private System.Windows.Forms.RadioButton rbBaud5;
		private System.Windows.Forms.RadioButton rbBaud6;
		private System.Windows.Forms.GroupBox gbParity;
		private System.Windows.Forms.RadioButton rbParity3;
		private System.Windows.Forms.RadioButton rbParity2;
		private System.Windows.Forms.RadioButton rbParity1;
		/// <summary>
		/// rbData1 is "Seven" and rbData2 is "Eight". rbStop1 is "One" and rbStop2 is "Two". Each
		/// pair is placed in gbData or gbStop.
		/// </summary>
		private System.Windows.Forms.RadioButton rbData2;
		private System.Windows.Forms.RadioButton rbData1;
		private System.Windows.Forms.RadioButton rbStop2;
		private System.Windows.Forms.RadioButton rbStop1;
		private System.Windows.Forms.GroupBox gbEthernet;
		private System.Windows.Forms.CheckBox cbEthernet;
		private System.Windows.Forms.Label lblEthernetIP;
		/// <summary>
		/// The port box holds plain text, defaulting to "8000", so any consumer must parse it and
		/// handle non-numeric input.
		/// </summary>
		private System.Windows.Forms.TextBox txtEthernetIP;
		private System.Windows.Forms.TextBox txtEthernetPort;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnStandard;
		private System.Windows.Forms.GroupBox gbData;
		private System.Windows.Forms.GroupBox gbStop;

        /// <summary>
        /// Stays null until SetParentForm is called, so any use of it must allow for null.
        /// </summary>
        private TemplateEditorForm m_fParentForm = null;

		/// <summary>
		/// InitializeComponent never assigns this container, so it stays null here; the null check
		/// in Dispose covers that.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmPortSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose; on the finalizer path
			// they may already be finalized.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Always runs, since the base form also disposes the controls added to its Controls
			// collection.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPortSettings));
			this.gbPort = new System.Windows.Forms.GroupBox();
			this.rbPort4 = new System.Windows.Forms.RadioButton();
			this.rbPort3 = new System.Windows.Forms.RadioButton();
			this.rbPort2 = new System.Windows.Forms.RadioButton();
			this.rbPort1 = new System.Windows.Forms.RadioButton();
			this.gbBaud = new System.Windows.Forms.GroupBox();
			this.rbBaud6 = new System.Windows.Forms.RadioButton();
			this.rbBaud5 = new System.Windows.Forms.RadioButton();
			this.rbBaud4 = new System.Windows.Forms.RadioButton();
			this.rbBaud3 = new System.Windows.Forms.RadioButton();
			this.rbBaud2 = new System.Windows.Forms.RadioButton();
			this.rbBaud1 = new System.Windows.Forms.RadioButton();
			this.gbParity = new System.Windows.Forms.GroupBox();
			this.rbParity3 = new System.Windows.Forms.RadioButton();
			this.rbParity2 = new System.Windows.Forms.RadioButton();
			this.rbParity1 = new System.Windows.Forms.RadioButton();
			this.gbData = new System.Windows.Forms.GroupBox();
			this.rbData2 = new System.Windows.Forms.RadioButton();
			this.rbData1 = new System.Windows.Forms.RadioButton();
			this.gbStop = new System.Windows.Forms.GroupBox();
			this.rbStop2 = new System.Windows.Forms.RadioButton();
			this.rbStop1 = new System.Windows.Forms.RadioButton();
			this.gbEthernet = new System.Windows.Forms.GroupBox();
			this.txtEthernetPort = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtEthernetIP = new System.Windows.Forms.TextBox();
			this.lblEthernetIP = new System.Windows.Forms.Label();
			this.cbEthernet = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnStandard = new System.Windows.Forms.Button();
			this.gbPort.SuspendLayout();
			this.gbBaud.SuspendLayout();
			this.gbParity.SuspendLayout();
			this.gbData.SuspendLayout();
			this.gbStop.SuspendLayout();
			this.gbEthernet.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbPort
			// 
			this.gbPort.Controls.Add(this.rbPort4);
			this.gbPort.Controls.Add(this.rbPort3);
			this.gbPort.Controls.Add(this.rbPort2);
			this.gbPort.Controls.Add(this.rbPort1);
			this.gbPort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbPort.ForeColor = System.Drawing.SystemColors.ControlText;
			this.gbPort.Location = new System.Drawing.Point(7, 6);
			this.gbPort.Name = "gbPort";
			this.gbPort.Size = new System.Drawing.Size(75, 112);
			this.gbPort.TabIndex = 0;
			this.gbPort.TabStop = false;
			this.gbPort.Text = "Port";
			// 
			// rbPort4
			// 
			this.rbPort4.Location = new System.Drawing.Point(7, 88);
			this.rbPort4.Name = "rbPort4";
			this.rbPort4.Size = new System.Drawing.Size(62, 18);
			this.rbPort4.TabIndex = 5;
			this.rbPort4.Text = "COM.4";
			// 
			// rbPort3
			// 
			this.rbPort3.Location = new System.Drawing.Point(7, 65);
			this.rbPort3.Name = "rbPort3";
			this.rbPort3.Size = new System.Drawing.Size(62, 19);
			this.rbPort3.TabIndex = 4;
			this.rbPort3.Text = "COM.3";
			// 
			// rbPort2
			// 
			this.rbPort2.Location = new System.Drawing.Point(7, 42);
			this.rbPort2.Name = "rbPort2";
			this.rbPort2.Size = new System.Drawing.Size(62, 19);
			this.rbPort2.TabIndex = 3;
			this.rbPort2.Text = "COM.2";
			// 
			// rbPort1
			// 
			this.rbPort1.Location = new System.Drawing.Point(7, 20);
			this.rbPort1.Name = "rbPort1";
			this.rbPort1.Size = new System.Drawing.Size(62, 18);
			this.rbPort1.TabIndex = 2;
			this.rbPort1.Text = "COM.1";
			// 
			// gbBaud
			// 
			this.gbBaud.Controls.Add(this.rbBaud6);
			this.gbBaud.Controls.Add(this.rbBaud5);
			this.gbBaud.Controls.Add(this.rbBaud4);
			this.gbBaud.Controls.Add(this.rbBaud3);
			this.gbBaud.Controls.Add(this.rbBaud2);
			this.gbBaud.Controls.Add(this.rbBaud1);
			this.gbBaud.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbBaud.Location = new System.Drawing.Point(89, 6);
			this.gbBaud.Name = "gbBaud";
			this.gbBaud.Size = new System.Drawing.Size(137, 112);
			this.gbBaud.TabIndex = 1;
			this.gbBaud.TabStop = false;
			this.gbBaud.Text = "Baud Rate";
			// 
			// rbBaud6
			// 
			this.rbBaud6.Location = new System.Drawing.Point(69, 42);
			this.rbBaud6.Name = "rbBaud6";
			this.rbBaud6.Size = new System.Drawing.Size(61, 19);
			this.rbBaud6.TabIndex = 7;
			this.rbBaud6.Text = "57600";
			// 
			// rbBaud5
			// 
			this.rbBaud5.Location = new System.Drawing.Point(69, 20);
			this.rbBaud5.Name = "rbBaud5";
			this.rbBaud5.Size = new System.Drawing.Size(61, 18);
			this.rbBaud5.TabIndex = 6;
			this.rbBaud5.Text = "38400";
			// 
			// rbBaud4
			// 
			this.rbBaud4.Location = new System.Drawing.Point(7, 88);
			this.rbBaud4.Name = "rbBaud4";
			this.rbBaud4.Size = new System.Drawing.Size(62, 18);
			this.rbBaud4.TabIndex = 5;
			this.rbBaud4.Text = "19200";
			// 
			// rbBaud3
			// 
			this.rbBaud3.Location = new System.Drawing.Point(7, 65);
			this.rbBaud3.Name = "rbBaud3";
			this.rbBaud3.Size = new System.Drawing.Size(62, 19);
			this.rbBaud3.TabIndex = 4;
			this.rbBaud3.Text = "9600";
			// 
			// rbBaud2
			// 
			this.rbBaud2.Location = new System.Drawing.Point(7, 42);
			this.rbBaud2.Name = "rbBaud2";
			this.rbBaud2.Size = new System.Drawing.Size(62, 19);
			this.rbBaud2.TabIndex = 3;
			this.rbBaud2.Text = "4800";
			// 
			// rbBaud1
			// 
			this.rbBaud1.Location = new System.Drawing.Point(7, 20);
			this.rbBaud1.Name = "rbBaud1";
			this.rbBaud1.Size = new System.Drawing.Size(62, 18);
			this.rbBaud1.TabIndex = 2;
			this.rbBaud1.Text = "2400";
			// 
			// gbParity
			// 
			this.gbParity.Controls.Add(this.rbParity3);
			this.gbParity.Controls.Add(this.rbParity2);
			this.gbParity.Controls.Add(this.rbParity1);
			this.gbParity.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbParity.Location = new System.Drawing.Point(233, 6);
			this.gbParity.Name = "gbParity";
			this.gbParity.Size = new System.Drawing.Size(76, 112);
			this.gbParity.TabIndex = 2;
			this.gbParity.TabStop = false;
			this.gbParity.Text = "Parity";
			// 
			// rbParity3
			// 
			this.rbParity3.Location = new System.Drawing.Point(7, 65);
			this.rbParity3.Name = "rbParity3";
			this.rbParity3.Size = new System.Drawing.Size(62, 19);
			this.rbParity3.TabIndex = 4;
			this.rbParity3.Text = "Even";
			// 
			// rbParity2
			// 
			this.rbParity2.Location = new System.Drawing.Point(7, 42);
			this.rbParity2.Name = "rbParity2";
			this.rbParity2.Size = new System.Drawing.Size(62, 19);
			this.rbParity2.TabIndex = 3;
			this.rbParity2.Text = "Odd";
			// 
			// rbParity1
			// 
			this.rbParity1.Location = new System.Drawing.Point(7, 20);
			this.rbParity1.Name = "rbParity1";
			this.rbParity1.Size = new System.Drawing.Size(62, 18);
			this.rbParity1.TabIndex = 2;
			this.rbParity1.Text = "None";
			// 
			// gbData
			// 
			this.gbData.Controls.Add(this.rbData2);
			this.gbData.Controls.Add(this.rbData1);
			this.gbData.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbData.Location = new System.Drawing.Point(315, 6);
			this.gbData.Name = "gbData";
			this.gbData.Size = new System.Drawing.Size(76, 55);
			this.gbData.TabIndex = 3;
			this.gbData.TabStop = false;
			this.gbData.Text = "Data";
			// 
			// rbData2
			// 
			this.rbData2.Location = new System.Drawing.Point(7, 31);
			this.rbData2.Name = "rbData2";
			this.rbData2.Size = new System.Drawing.Size(62, 19);
			this.rbData2.TabIndex = 3;
			this.rbData2.Text = "Eight";
			// 
			// rbData1
			// 
			this.rbData1.Location = new System.Drawing.Point(7, 15);
			this.rbData1.Name = "rbData1";
			this.rbData1.Size = new System.Drawing.Size(62, 19);
			this.rbData1.TabIndex = 2;
			this.rbData1.Text = "Seven";
			// 
			// gbStop
			// 
			this.gbStop.Controls.Add(this.rbStop2);
			this.gbStop.Controls.Add(this.rbStop1);
			this.gbStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbStop.Location = new System.Drawing.Point(315, 62);
			this.gbStop.Name = "gbStop";
			this.gbStop.Size = new System.Drawing.Size(76, 56);
			this.gbStop.TabIndex = 4;
			this.gbStop.TabStop = false;
			this.gbStop.Text = "Stop";
			// 
			// rbStop2
			// 
			this.rbStop2.Location = new System.Drawing.Point(7, 32);
			this.rbStop2.Name = "rbStop2";
			this.rbStop2.Size = new System.Drawing.Size(62, 19);
			this.rbStop2.TabIndex = 3;
			this.rbStop2.Text = "Two";
			// 
			// rbStop1
			// 
			this.rbStop1.Location = new System.Drawing.Point(7, 16);
			this.rbStop1.Name = "rbStop1";
			this.rbStop1.Size = new System.Drawing.Size(62, 19);
			this.rbStop1.TabIndex = 2;
			this.rbStop1.Text = "One";
			// 
			// gbEthernet
			// 
			this.gbEthernet.Controls.Add(this.txtEthernetPort);
			this.gbEthernet.Controls.Add(this.lblPort);
			this.gbEthernet.Controls.Add(this.txtEthernetIP);
			this.gbEthernet.Controls.Add(this.lblEthernetIP);
			this.gbEthernet.Controls.Add(this.cbEthernet);
			this.gbEthernet.Location = new System.Drawing.Point(7, 117);
			this.gbEthernet.Name = "gbEthernet";
			this.gbEthernet.Size = new System.Drawing.Size(384, 50);
			this.gbEthernet.TabIndex = 5;
			this.gbEthernet.TabStop = false;
			// 
			// txtEthernetPort
			// 
			this.txtEthernetPort.Location = new System.Drawing.Point(315, 19);
			this.txtEthernetPort.Name = "txtEthernetPort";
			this.txtEthernetPort.Size = new System.Drawing.Size(42, 21);
			this.txtEthernetPort.TabIndex = 4;
			this.txtEthernetPort.Text = "8000";
			// 
			// lblPort
			// 
			this.lblPort.AutoSize = true;
			this.lblPort.Location = new System.Drawing.Point(274, 20);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(31, 17);
			this.lblPort.TabIndex = 3;
			this.lblPort.Text = "Port:";
			// 
			// txtEthernetIP
			// 
			this.txtEthernetIP.Location = new System.Drawing.Point(130, 19);
			this.txtEthernetIP.Name = "txtEthernetIP";
			this.txtEthernetIP.Size = new System.Drawing.Size(103, 21);
			this.txtEthernetIP.TabIndex = 2;
			this.txtEthernetIP.Text = "203.0.113.20";
			// 
			// lblEthernetIP
			// 
			this.lblEthernetIP.AutoSize = true;
			this.lblEthernetIP.Location = new System.Drawing.Point(48, 20);
			this.lblEthernetIP.Name = "lblEthernetIP";
			this.lblEthernetIP.Size = new System.Drawing.Size(70, 17);
			this.lblEthernetIP.TabIndex = 1;
			this.lblEthernetIP.Text = "Ethernet IP:";
			// 
			// cbEthernet
			// 
			this.cbEthernet.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.cbEthernet.Location = new System.Drawing.Point(21, 19);
			this.cbEthernet.Name = "cbEthernet";
			this.cbEthernet.Size = new System.Drawing.Size(20, 18);
			this.cbEthernet.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.Navy;
			this.btnOK.Font = new System.Drawing.Font("Arial Black", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnOK.ForeColor = System.Drawing.Color.Yellow;
			this.btnOK.Location = new System.Drawing.Point(91, 168);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(65, 25);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOKOnClick);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Navy;
			this.btnCancel.Font = new System.Drawing.Font("Arial Black", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnCancel.ForeColor = System.Drawing.Color.Yellow;
			this.btnCancel.Location = new System.Drawing.Point(166, 168);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(65, 25);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancelOnClick);
			// 
			// btnStandard
			// 
			this.btnStandard.BackColor = System.Drawing.Color.Navy;
			this.btnStandard.Font = new System.Drawing.Font("Arial Black", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnStandard.ForeColor = System.Drawing.Color.Yellow;
			this.btnStandard.Location = new System.Drawing.Point(241, 168);
			this.btnStandard.Name = "btnStandard";
			this.btnStandard.Size = new System.Drawing.Size(65, 25);
			this.btnStandard.TabIndex = 8;
			this.btnStandard.Text = "Default";
			this.btnStandard.Click += new System.EventHandler(this.btnStandardOnClick);
			// 
			// frmPortSettings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(397, 196);
			this.Controls.Add(this.btnStandard);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.gbEthernet);
			this.Controls.Add(this.gbStop);
			this.Controls.Add(this.gbData);
			this.Controls.Add(this.gbParity);
			this.Controls.Add(this.gbBaud);
			this.Controls.Add(this.gbPort);
			this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = (((System.Drawing.Icon)(resources.GetObject("$this.Icon"))));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPortSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Port Settings";
			this.Load += new System.EventHandler(this.frmPortSettingsOnLoad);
			this.gbPort.ResumeLayout(false);
			this.gbBaud.ResumeLayout(false);
			this.gbParity.ResumeLayout(false);
			this.gbData.ResumeLayout(false);
			this.gbStop.ResumeLayout(false);
			this.gbEthernet.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Replaces any earlier reference; passing null clears it.
        /// </summary>
        public void SetParentForm(TemplateEditorForm fParent)
        {
            m_fParentForm = fParent;
        }

        /// <summary>
        /// No radio button is set to Checked during initialization, and this handler is empty, so
        /// the dialog opens with nothing selected in any group.
        /// </summary>
        private void frmPortSettingsOnLoad(object sender, System.EventArgs e)
        {

        }

        private void btnCancelOnClick(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The body is empty, so clicking Default changes no control.
        /// </summary>
        private void btnStandardOnClick(object sender, System.EventArgs e)
        {
        }

        private void btnOKOnClick(object sender, System.EventArgs e)
        {
            // This behaves exactly like Cancel: it closes without assigning DialogResult or
            // reading any control.
            this.Close();
        }
    }
}
