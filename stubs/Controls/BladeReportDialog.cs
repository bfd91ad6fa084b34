// The print dialog of the BladeReport stand-in (see BladeReport.cs): a checkable report tree
// (checking a node checks its branch), the printer, and the three print options.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Stubs
{
	public class PrintDialogForm : Form
	{
		public readonly TreeView Tree = new TreeView();
		public readonly ComboBox Printer = new ComboBox();
		public readonly CheckBox PrintToFile = new CheckBox();
		public readonly CheckBox ManualDuplex = new CheckBox();
		public readonly CheckBox IncludeSDPair = new CheckBox();

		public PrintDialogForm()
		{
			Text = "Print";
			ClientSize = new Size(420, 420);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;

			Label printer = new Label();
			printer.Text = "Printer:";
			printer.SetBounds(10, 14, 60, 20);
			Printer.DropDownStyle = ComboBoxStyle.DropDown;
			Printer.SetBounds(75, 10, 335, 24);

			Tree.CheckBoxes = true;
			Tree.SetBounds(10, 42, 400, 260);
			Tree.AfterCheck += new TreeViewEventHandler(OnAfterCheck);

			PrintToFile.Text = "Print to file";
			PrintToFile.SetBounds(10, 310, 200, 22);
			ManualDuplex.Text = "Manual duplex";
			ManualDuplex.SetBounds(10, 334, 200, 22);
			IncludeSDPair.Text = "Include shared data pairs";
			IncludeSDPair.SetBounds(10, 358, 250, 22);

			Button ok = new Button();
			ok.Text = "Print";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(250, 386, 75, 26);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(335, 386, 75, 26);
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.AddRange(new Control[] { printer, Printer, Tree, PrintToFile, ManualDuplex, IncludeSDPair, ok, cancel });
		}

		/// <summary>
		/// Fills the printer list with the installed printers; the current name stays selected.
		/// </summary>
		public void SetPrinters(string current)
		{
			try
			{
				foreach (string name in PrinterSettings.InstalledPrinters)
					Printer.Items.Add(name);
			}
			catch (Exception) { }
			Printer.Text = current;
		}

		void OnAfterCheck(object sender, TreeViewEventArgs e)
		{
			if (e.Action == TreeViewAction.Unknown)
				return;
			SetBranch(e.Node.Nodes, e.Node.Checked);
		}

		static void SetBranch(TreeNodeCollection nodes, bool check)
		{
			foreach (TreeNode node in nodes)
			{
				node.Checked = check;
				SetBranch(node.Nodes, check);
			}
		}
	}
}
