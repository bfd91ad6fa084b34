using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The IND560/IND780 table and log forms in InSite on the shipped data: a list shows the rows
	/// of the terminal's file, and a row added with the values typed on its Add form reaches the
	/// file sent back to the terminal. The model's file transfers (31 fetch, 32 send) go to a
	/// folder standing for the terminal.
	/// </summary>
	public class Ind560780TablesTests : IDisposable
	{
		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "ind560780tables-" + Guid.NewGuid().ToString("N"));
		readonly List<string> m_Talk = new List<string>();

		public Ind560780TablesTests()
		{
			Directory.CreateDirectory(Work);
			Directory.CreateDirectory(Terminal);
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		string Work { get { return Path.Combine(m_sDir, "work"); } }

		string Terminal { get { return Path.Combine(m_sDir, "terminal"); } }

		// The model of the chosen product, its transfers and messages taken over by the test.
		T Model<T>(frmBladeMain main, string sField)
		{
			T m = (T)Ind130310JobsTests.Field(main.m_clProduct, sField);
			Delegate talk = Delegate.CreateDelegate(typeof(T).GetNestedType("OnProductTalkHandler"), this, GetType().GetMethod("OnTalk", BindingFlags.Instance | BindingFlags.NonPublic));
			typeof(T).GetField("productTalkHandler", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m, talk);
			typeof(T).GetProperty("WorkingDir").SetValue(m, Work);
			return m;
		}

		bool OnTalk(int iID, string sData)
		{
			m_Talk.Add(iID + ":" + sData);
			return Models560780Tests.TerminalFiles(Terminal, iID, sData.Split(','));
		}

		// A form the program would load (a missing one stops it with a message box).
		static bool Shipped(string sModel, string sForm)
		{
			return File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sModel, sForm));
		}

		static Control Find(frmBladeMain main, string sId)
		{
			return Ind130310JobsTests.Descendants(main).First(c =>
			{
				PropertyInfo p = c.GetType().GetProperty("ControlId");
				return p != null && (string)p.GetValue(c) == sId;
			});
		}

		// The rows the form's list shows, without its closing <End> row.
		static List<string> Rows(frmBladeMain main, string sList)
		{
			ListView list = (ListView)Find(main, sList);
			return list.Items.Cast<ListViewItem>().Take(list.Items.Count - 1)
				.Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToList();
		}

		static byte[] TargetRecord(int nId, int nUnit, double[] weights, string sDesc)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(nId);
			w.Write(nUnit);
			foreach (double d in weights)
				w.Write(d);
			w.Write(Encoding.ASCII.GetBytes(sDesc.PadRight(24, '\0')));
			return ms.ToArray();
		}

		[Fact]
		public void Ind560780_ListsShowTheRowsOfTheTerminalFiles()
		{
			// IND560 target table: ID, unit 2 (kg), target, spill, +tol, -tol, fine, description;
			// the list ends with an all-zero record.
			File.WriteAllBytes(Path.Combine(Terminal, "Target.bin"),
				TargetRecord(7, 2, new double[] { 100, 2, 1, 1, 5 }, "Flour 100").Concat(new byte[72]).ToArray());
			Ind130310JobsTests.WithInSite("IND560", main =>
			{
				InSiteTerminal m = Model<InSiteTerminal>(main, "m_clIND560");
				m.TerminalConnected = true;
				Assert.True(Shipped("IND560", "TargetTable.xml"));
				Assert.True(main.m_ctrlForm.LoadForm("TargetTable.xml", ""));
				Assert.Equal(new string[] { "7|Flour 100|100|kg|2|1|1|5" }, Rows(main, "targettablelist"));
				main.m_ctrlForm.UnLoadForm(false);
			});

			// IND780 error log; leaving its form sends nothing back (only a reset does).
			File.WriteAllText(Path.Combine(Terminal, "Error.csv"), "\"2026-12-01 09:00\",\"Scale 1\",\"x\",\"Overload\"\r\n");
			m_Talk.Clear();
			Ind130310JobsTests.WithInSite("IND780", main =>
			{
				TableValueStore m = Model<TableValueStore>(main, "m_clIND780");
				m.TerminalConnected = true;
				Assert.True(Shipped("IND780", "ErrorLog.xml"));
				Assert.True(main.m_ctrlForm.LoadForm("ErrorLog.xml", ""));
				Assert.Equal(new string[] { "2026-12-01 09:00|Scale 1|Overload" }, Rows(main, "errorlist"));
				main.m_ctrlForm.UnLoadForm(false);
			});
			Assert.Contains(m_Talk, s => s.StartsWith("31:") && s.Contains("Error.csv"));
			Assert.DoesNotContain(m_Talk, s => s.StartsWith("32:"));
		}

		// The list's menu item (addnew, delete) on its selected row; an Add form gets the typed
		// "control=value" pairs and its Add is clicked.
		static void Menu(frmBladeMain main, string sList, string sItem, int nRow, params string[] typed)
		{
			ListView list = (ListView)Find(main, sList);
			if (nRow >= 0)
				list.Items[nRow].Selected = true;
			ButtonEventArgs[] menu = (ButtonEventArgs[])list.GetType().GetProperty("MenuEvents").GetValue(list);
			main.m_ctrlForm.HandleMenuEvent(menu.Single(e => e.ID == sItem), (BladeListCtrl)list);
			foreach (string t in typed)
				Find(main, t.Split('=')[0]).Text = t.Split('=')[1];
			if (typed.Length > 0)
				((Button)Find(main, "btnAdd")).PerformClick();
		}

		[Fact]
		public void Ind560780_RowAddedWithTypedValuesReachesTheUploadedFile()
		{
			File.WriteAllText(Path.Combine(Terminal, "Standard_a2.csv"), "\"7\",\"Flour 100\",\"100\",\"kg\",\"1\",\"1\",\"5\",\"2\",\"\"\r\n");
			Ind130310JobsTests.WithInSite("IND780", main =>
			{
				TableValueStore m = Model<TableValueStore>(main, "m_clIND780");
				m.TerminalConnected = true;
				Assert.True(Shipped("IND780", "TargetTable.xml") && Shipped("IND780", "TargetAdd.xml"));
				Assert.True(main.m_ctrlForm.LoadForm("TargetTable.xml", ""));
				Menu(main, "targettablelist", "addnew", -1, "TgtID=9", "TgtDesc=Rice", "TgtWt=25", "TgtUnit=kg", "TgtSpill=0.5", "TgtPTol=0.3", "TgtMTol=0.2", "TgtFine=1.5");

				// Back on the list, which leaving sends to the terminal.
				Assert.Equal(new string[] { "7|Flour 100|100|kg|2|1|1|5", "9|Rice|25|kg|0.5|0.3|0.2|1.5" }, Rows(main, "targettablelist"));
				main.m_ctrlForm.UnLoadForm(false);
			});
			Assert.Equal(new string[] { "\"7\",\"Flour 100\",\"100\",\"kg\",\"1\",\"1\",\"5\",\"2\",\"\"", "\"9\",\"Rice\",\"25\",\"kg\",\"0.2\",\"0.3\",\"1.5\",\"0.5\",\"\"" },
				File.ReadAllLines(Path.Combine(Terminal, "Standard_a2.csv")));

			// IND560 offline: leaving the tare list keeps its rows; a row is deleted and another
			// added.
			Ind130310JobsTests.WithInSite("IND560", main =>
			{
				Model<InSiteTerminal>(main, "m_clIND560");
				Assert.True(Shipped("IND560", "TareAdd.xml"));
				Assert.True(main.m_ctrlForm.LoadForm("TareTable.xml", ""));
				Menu(main, "taretablelist", "addnew", -1, "TareID=1", "TareWt=2", "TareDesc=A");
				Menu(main, "taretablelist", "addnew", -1, "TareID=2", "TareWt=3", "TareDesc=B");
				main.m_ctrlForm.UnLoadForm(false);
				Assert.True(main.m_ctrlForm.LoadForm("TareTable.xml", ""));
				Menu(main, "taretablelist", "delete", 0);
				Menu(main, "taretablelist", "addnew", -1, "TareID=5", "TareWt=4", "TareDesc=C");
				Assert.Equal(new string[] { "2|3|kg|B", "5|4|kg|C" }, Rows(main, "taretablelist"));
				main.m_ctrlForm.UnLoadForm(false);
			});
			Assert.DoesNotContain("1:1852", m_Talk);
		}

		[Fact]
		public void Ind780_DiscreteInputEditedIsWrittenAsARungTheListReadsBack()
		{
			Ind130310JobsTests.WithInSite("IND780", main =>
			{
				TableValueStore m = Model<TableValueStore>(main, "m_clIND780");
				Assert.True(Shipped("IND780", "DiscreteInput.xml"));
				Assert.True(main.m_ctrlForm.LoadForm("DiscreteInputs.xml", ""));
				Assert.Equal("0.1.2|-|Tare", Rows(main, "discreteinputlist")[1]);

				// The row's Edit form: a new location typed, then OK back to the list, which
				// leaving writes to the rungs.
				Menu(main, "discreteinputlist", "edit", 1);
				TextBox box = Ind130310JobsTests.Descendants(main).OfType<TextBox>().Single(b =>
				{
					PropertyInfo p = b.GetType().GetProperty("ControlId");
					return p != null && ((string)p.GetValue(b)).EndsWith("_location");
				});
				box.Text = "0.1.4";
				typeof(Control).GetMethod("OnLostFocus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
				((Button)Find(main, "btnOk")).PerformClick();
				Application.DoEvents();
				main.m_ctrlForm.UnLoadForm(false);
				Assert.Equal("RUNGMVNOT di0104,ta0101", m.GetCurrentValue("ll0103", true));

				// Read again from the rungs, as after Read all.
				typeof(TableValueStore).GetField("m_dtDIOTable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m, null);
				Assert.True(main.m_ctrlForm.LoadForm("DiscreteInputs.xml", ""));
				Assert.Equal("0.1.4|-|Tare", Rows(main, "discreteinputlist")[1]);
			});
		}
	}
}
