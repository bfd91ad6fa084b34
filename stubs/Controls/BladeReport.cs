// Stand-in for the maker's BladeReport ActiveX control (AxBLADEREPORTLib, BLADEREPORTLib), which cannot run here: there is
// no COM under Mono. AxBladeReport takes this class as its control on Mono (Blade.ActiveXStandIn
// finds it by the control's CLSID). It keeps the report tree the program builds with AddChild and
// shows the print dialog: the checkable tree, the printer, print to file, manual duplex and the
// shared-data pairs option.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ActiveXStandIn = Blade.ActiveXStandIn;
using BLADEREPORTLib;

namespace Stubs
{
	[Guid("07F1DC30-10CC-48E7-AA85-D8A440FB1415")]
	public class BladeReport : _DBladeReport, ActiveXStandIn.IEventSource
	{
		class Node
		{
			public short Parent;
			public string Text;
			public bool Checked;
		}

		// In the order added, so parents come before their children.
		readonly List<short> m_Order = new List<short>();
		readonly Dictionary<short, Node> m_Nodes = new Dictionary<short, Node>();
		object m_Sink;

		public string PrinterName { get; set; }
		public bool PrintToFile { get; set; }
		public bool ManualDuplex { get; set; }
		public bool IncludeSDPair { get; set; }

		public BladeReport()
		{
			PrinterName = "";
			try { PrinterName = new PrinterSettings().PrinterName; }
			catch (Exception) { }
		}

		public void Advise(object sink)
		{
			m_Sink = sink;
		}

		public void AboutBox()
		{
			MessageBox.Show("BladeReport", "About");
		}

		/// <summary>
		/// Parent 0 is the root. Returns the new node's id, or -1 when the id is taken or the
		/// parent is unknown.
		/// </summary>
		public short AddChild(short ParentID, short NodeID, string szText, bool bChecked)
		{
			if (m_Nodes.ContainsKey(NodeID) || (ParentID != 0 && !m_Nodes.ContainsKey(ParentID)))
				return -1;
			m_Nodes[NodeID] = new Node { Parent = ParentID, Text = szText, Checked = bChecked };
			m_Order.Add(NodeID);
			return NodeID;
		}

		public bool GetCheckState(short NodeID)
		{
			Node node;
			return m_Nodes.TryGetValue(NodeID, out node) && node.Checked;
		}

		/// <summary>Returns the number of nodes removed.</summary>
		public short ClearTree()
		{
			short count = (short)m_Order.Count;
			m_Order.Clear();
			m_Nodes.Clear();
			return count;
		}

		/// <summary>
		/// 1 when the user pressed Print (the choices are kept), 0 on cancel (nothing changes).
		/// </summary>
		public short ShowPrintDialog()
		{
			using (PrintDialogForm dlg = new PrintDialogForm())
			{
				Dictionary<short, TreeNode> items = new Dictionary<short, TreeNode>();
				foreach (short id in m_Order)
				{
					Node node = m_Nodes[id];
					TreeNode item = new TreeNode(node.Text);
					item.Tag = id;
					item.Checked = node.Checked;
					items[id] = item;
					if (node.Parent == 0)
						dlg.Tree.Nodes.Add(item);
					else
						items[node.Parent].Nodes.Add(item);
				}
				dlg.Tree.ExpandAll();
				dlg.SetPrinters(PrinterName);
				dlg.PrintToFile.Checked = PrintToFile;
				dlg.ManualDuplex.Checked = ManualDuplex;
				dlg.IncludeSDPair.Checked = IncludeSDPair;

				if (dlg.ShowDialog() != DialogResult.OK)
					return 0;

				foreach (KeyValuePair<short, TreeNode> pair in items)
					m_Nodes[pair.Key].Checked = pair.Value.Checked;
				PrinterName = dlg.Printer.Text;
				PrintToFile = dlg.PrintToFile.Checked;
				ManualDuplex = dlg.ManualDuplex.Checked;
				IncludeSDPair = dlg.IncludeSDPair.Checked;
				return 1;
			}
		}
	}
}
