/*
 * Runs IND130 and IND310 jobs against the shipped definition files, some through the full InSite
 * main form and some on a bare model. WithInSite keeps the bytes of the files the main form may
 * rewrite, shows the form with a product chosen, runs the test body, then unloads the form, closes
 * leftover message boxes, closes the form and writes the kept bytes back. Answer polls the open
 * forms on a timer and clicks a named button on a MessageBoxForm, so it has to be started before
 * the call that raises the box and stopped afterwards. Terminal130 answers the IND130's terminal
 * sends in-process, while the IND310 tests use the Models130310Tests helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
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
	/// IND130 and IND310 jobs on the shipped data: the calibration form's span weight, the tree's
	/// refresh rules, Write all, the shift values' frame and the form functions of both models.
	/// </summary>
	public class Ind130310JobsTests
	{
		/// <summary>
		/// Resolves a name against the test binary's folder, where the shipped model data has to
		/// sit.
		/// </summary>
		static string Beside(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

		internal static object Field(object o, string name)
		{
			// A wrong field name makes GetField return null, and the GetValue call then throws
			// NullReferenceException, which fails the test.
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		/// <summary>
		/// Walks depth-first in pre-order: each child is yielded before its own descendants, and
		/// the starting control itself is not yielded.
		/// </summary>
		internal static IEnumerable<Control> Descendants(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control d in Descendants(child))
					yield return d;
			}
		}

		// The controls of the form InSite shows.
		internal static IEnumerable<Control> FormControls(frmBladeMain main)
		{
			return Descendants((Control)Field(main, "m_pnlUI"));
		}

		/// <summary>InSite started on the shipped data with the product chosen; the files it
		/// rewrites on exit are restored.</summary>
		internal static void WithInSite(string sProduct, Action<frmBladeMain> act)
		{
			// A missing file throws here, before the main form exists, so nothing has to be
			// undone.
			Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
			kept[Beside("BLADE.XML")] = File.ReadAllBytes(Beside("BLADE.XML"));
			foreach (string model in new string[] { "IND130", "IND310", "IND560", "IND780" })
				kept[Beside(Path.Combine(model, model + ".xml"))] = File.ReadAllBytes(Beside(Path.Combine(model, model + ".xml")));
			frmBladeMain main = new frmBladeMain();
			try
			{
				// Set before Show, so anything the form does while showing already sees the test
				// binary's folder.
				main.GetType().GetField("m_sCurrentDir", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, AppDomain.CurrentDomain.BaseDirectory);
				main.Show();
				// DoEvents runs the queued window messages so the form finishes showing before the
				// product combo is touched.
				Application.DoEvents();
				ComboBox products = (ComboBox)Field(main, "m_cbProduct");
				// IndexOf gives -1 for a product not in the list, and SelectedIndex -1 clears the
				// selection rather than throwing, so an unknown product leaves none chosen.
				products.SelectedIndex = products.Items.IndexOf(sProduct);
				Application.DoEvents();
				act(main);
			}
			finally
			{
				main.m_ctrlForm.UnLoadForm(false);
				// The list is copied first because closing a form changes OpenForms while it is
				// being enumerated.
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
					if (f != main && f.GetType().Name == "MessageBoxForm")
						f.Close();
				// The timer runs across Close so a MessageBoxForm raised while closing gets "No"
				// clicked; it is stopped once Close returns.
				Timer t = Answer("No");
				main.Close();
				t.Stop();
				// Restoring after Close overwrites whatever the program wrote while exiting.
				foreach (KeyValuePair<string, byte[]> file in kept)
					File.WriteAllBytes(file.Key, file.Value);
			}
		}

		internal static Timer Answer(string sButton)
		{
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					// The ampersand is stripped because it marks a mnemonic in button text, so
					// "&No" matches "No".
					Button b = Descendants(f).OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == sButton);
					// Only MessageBoxForm windows are clicked, one button per tick; the tick
					// returns after the first click.
					if (f.GetType().Name == "MessageBoxForm" && b != null)
					{
						b.PerformClick();
						return;
					}
				}
			};
			t.Start();
			return t;
		}

		static List<string> TreeNodes(frmBladeMain main)
		{
			List<string> names = new List<string>();
			// Only the top-level nodes of each TreeView are collected, so a nested node is never
			// listed.
			foreach (TreeView tree in Descendants((Control)Field(main, "m_ctrlBladeTree")).OfType<TreeView>())
				foreach (System.Windows.Forms.TreeNode node in tree.Nodes)
					names.Add(node.Text);
			return names;
		}

		/// <summary>
		/// The IND130 behind the model's sends: ACK for each command, RI the service switch, ER
		/// zeros, RS calibration done (9).
		/// </summary>
		static List<string> Terminal130(IND130 model, List<string> messages)
		{
			List<string> sent = new List<string>();
			// Clearing the delegate's backing field drops the handlers already attached, so only
			// the handler below hears the model.
			typeof(IND130).GetField("OnProductTalk", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(model, null);
			model.OnProductTalk += (iID, sData) =>
			{
				// Ids 1 and 2 have their text recorded; every id but 21 is answered true and gets
				// no reply.
				if (iID == 1 || iID == 2)
					messages.Add(sData);
				if (iID != 21)
					return true;
				sent.Add(sData);
				// An ER send's count after the comma is read as hex: for ",10" the count 16 gives
				// 32 zero characters between STX and ETX.
				string reply = "\x06";
				if (sData.StartsWith("RI"))
					reply = "\x02" + "1" + "\x03";
				else if (sData.StartsWith("ER"))
					reply = "\x02" + new string('0', 2 * Convert.ToInt32(sData.Substring(sData.IndexOf(',') + 1), 16)) + "\x03";
				else if (sData.StartsWith("RS"))
					reply = "\x02" + "000009" + "\x03";
				else if (sData.StartsWith("EW"))
					reply = "\x06\x06";
				byte[] b = Encoding.ASCII.GetBytes(reply);
				// The reply goes straight back into the model inside the send callback, so the
				// model has its answer before the send returns.
				model.ProcessDataFromTerminal(b, b.Length);
				return true;
			};
			return sent;
		}

		[Fact]
		public void Ind130SpanWeightTypedOnTheCalibrationFormReachesStartSpanAdjust()
		{
			WithInSite("IND130", main =>
			{
				IND130 model = (IND130)Field(main.m_clProduct, "m_clIND130");
				List<string> messages = new List<string>();
				List<string> sent = Terminal130(model, messages);
				Timer t = Answer("No");         // "Read Data From Terminal ?"
				model.TerminalConnected = true;
				// Stopped right after the setter because the question is raised while connecting.
				t.Stop();

				Assert.True(main.m_ctrlForm.LoadForm("Calibration.xml", ""));
				Application.DoEvents();
				Button span = FormControls(main).OfType<Button>().Single(b => b.Text == "Span adjust");
				// For the expected "CF,002500", 25 with two decimals is 2500, zero-padded to six
				// digits.
				main.m_ctrlForm.SetValue("WgtTestLoad", "25");
				span.PerformClick();
				Application.DoEvents();
				Assert.Contains("CF,002500", sent);         // 25 at 0.02 resolution: two decimals

				// Above the capacity (5000 x 0.02 = 100) StartSpanAdjust refuses with its message.
				sent.Clear();
				main.m_ctrlForm.SetValue("WgtTestLoad", "500");
				span.PerformClick();
				Application.DoEvents();
				// Message 1718 reached the list through Terminal130, which records ids 1 and 2.
				Assert.Contains("1718", messages);
				Assert.DoesNotContain(sent, s => s.StartsWith("CF"));
				model.TerminalConnected = false;
			});
		}

		[Fact]
		public void Ind310ScaleTypeNoneHidesCalibrationAndAnalogShowsItAgain()
		{
			WithInSite("IND310", main =>
			{
				Assert.Contains("Calibration", TreeNodes(main));
				Assert.True(main.m_ctrlForm.LoadForm("Scales.xml", ""));
				Application.DoEvents();
				// The first combo on the Scales form is taken as the scale type.
				ComboBox type = FormControls(main).OfType<ComboBox>().First();
				type.SelectedIndex = type.Items.IndexOf("None");
				Application.DoEvents();
				// Choosing None stores "N" in CS0101 at once, and the tree drops Calibration
				// without a reload.
				Assert.Equal("N", main.m_clProduct.GetCurrentValue("CS0101", true));
				Assert.DoesNotContain("Calibration", TreeNodes(main));

				type.SelectedIndex = type.Items.IndexOf("Analog");
				Application.DoEvents();
				Assert.Contains("Calibration", TreeNodes(main));
			});
		}

		static TerminalDataManager New310(out Models130310Tests.Terminal310 terminal)
		{
			string dir = Beside("IND310");
			// The arguments are, in order, the definition, data, bcf and reset files.
			TerminalDataManager model = new TerminalDataManager(Path.Combine(dir, "IND310.xml"), Path.Combine(dir, "IND310Data.xml"), Path.Combine(dir, "IND310.bcf"), Path.Combine(dir, "IND310Reset.xml"));
			// Terminal310 is attached to the model and handed out so the test can read its Store
			// and Packets.
			terminal = new Models130310Tests.Terminal310(model);
			return model;
		}

		static TerminalDataManager Connected310(out Models130310Tests.Terminal310 terminal)
		{
			TerminalDataManager model = New310(out terminal);
			// The login comes before the connect; Packets is cleared afterwards so a test sees
			// only the frames its own calls produce.
			Models130310Tests.LoginAs("SECRET");
			model.TerminalConnected = true;
			terminal.Packets.Clear();
			return model;
		}

		[Fact]
		public void Ind310WriteAllSendsTheFilesValues()
		{
			Models130310Tests.Terminal310 terminal;
			TerminalDataManager offline = New310(out terminal);
			// The values are changed on an offline model, so they reach the terminal only through
			// the file written below.
			offline.SetVariable("CS0102", "999");
			offline.SetVariable("SU0138", "55");
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(offline.WriteToDataXML(file));
				TerminalDataManager model = Connected310(out terminal);
				model.WriteAllToTerminal(file);
				Assert.Equal("999", terminal.Store["CS0102"]);
				Assert.Equal("55", terminal.Store["SU0138"]);
				Assert.Equal("Admin", terminal.Store["XU0101"]);     // the terminal keeps a user to log in with

				// A reset list that holds no groups stops the write, and the host is told.
				string dir = Beside("IND310");
				List<string> said = new List<string>();
				// The data file just written is passed as the reset list.
				model = new TerminalDataManager(Path.Combine(dir, "IND310.xml"), Path.Combine(dir, "IND310Data.xml"), Path.Combine(dir, "IND310.bcf"), file);
				model.OnProductTalk += (iID, sData) => { said.Add(iID + ":" + sData); return true; };
				model.WriteAllToTerminal(file);
				Assert.Contains(said, s => s.StartsWith("4:"));
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void Ind310ShiftValuesDefaultGoesOutInOneFrameForEachShiftCell()
		{
			Models130310Tests.Terminal310 terminal;
			TerminalDataManager model = Connected310(out terminal);
			string sDefault = model.GetDefaultValue("CX0101", 0);
			Assert.True(model.SetVariable("CX0101", sDefault));
			Assert.Equal(sDefault, terminal.Store["CX0101"]);
			// FF x5, STX, length, target, write, "CX0101" and the value, checksum: within SendData's 50 bytes.
			Assert.Equal(10 + 6 + sDefault.Length, terminal.Packets[0].Length);
			Assert.True(terminal.Packets[0].Length <= 50);
			// CE0102's default of 2 matches the two space-separated cells of that default.
			Assert.Equal(Convert.ToInt32(model.GetDefaultValue("CE0102", 0)), sDefault.Split(' ').Length);
		}
		internal static IND130 New130(List<string> messages)
		{
			string dir = Beside("IND130");
			IND130 model = new IND130(Path.Combine(dir, "IND130.xml"), Path.Combine(dir, "IND130Data.xml"), Path.Combine(dir, "IND130.bcf"), Path.Combine(dir, "IND130Reset.xml"));
			// Every message is recorded as "id:text", which the assertions below match.
			model.OnProductTalk += (iID, sData) => { messages.Add(iID + ":" + sData); return true; };
			return model;
		}

		[Fact]
		public void Ind130SmartCalibrationWritesFineZeroAndSpanWhereTheDefinitionKeepsThem()
		{
			List<string> messages = new List<string>();
			IND130 model = New130(messages);
			Models130310Tests.Terminal130 terminal = new Models130310Tests.Terminal130(model);
			Timer t = Answer("No");             // "Read Data From Terminal ?"
			model.TerminalConnected = true;
			t.Stop();
			// Cell 1000, build 100, 2 mV/V measured of 2 rated, preload 50: one write from address 0.
			Assert.True(model.InvokeFunction("startsmartcalibration", new StringCollection { "1000 kg", "100 kg", "2", "2", "50 kg" }));
			Assert.Contains("EW00,50C300000040", terminal.Sent);
			// The preload of 50 over the cell's 1000 is 0.05, which is 50000 in parts per million.
			Assert.Equal("50000", model.GetCurrentValue("XFINE01", true));     // 50 / 1000 in ppm, read back
			Assert.Equal("0.5000000", model.GetCurrentValue("XFSPAN1", true));
			Assert.Equal("100", model.GetCurrentValue("MaxCellWeight", true));  // capacity left as it was

			messages.Clear();
			// With the cell weight lowered to 100, equal to the build, the function raises message
			// 1776 with id 1.
			model.InvokeFunction("startsmartcalibration", new StringCollection { "100 kg", "100 kg", "2", "2", "50 kg" });
			Assert.Contains("1:1776", messages);

			// Weights typed without a unit are taken as they are.
			terminal.Sent.Clear();
			Assert.True(model.InvokeFunction("startsmartcalibration", new StringCollection { "1000", "100", "2", "2", "50" }));
			Assert.Contains("EW00,50C300000040", terminal.Sent);

			// Clear sets the listed variables back to the definition's defaults.
			Assert.True(model.InvokeFunction("clearvalues", new StringCollection { "XFINE01" }));
			Assert.Equal("0", model.GetCurrentValue("XFINE01", true));
			model.TerminalConnected = false;
		}

		[Fact]
		public void Ind310ClearValuesSendsTheDefaultsOfTheListedVariables()
		{
			Models130310Tests.Terminal310 terminal;
			TerminalDataManager model = Connected310(out terminal);
			model.SetVariable("CE0102", "1");
			Assert.True(model.InvokeFunction("clearvalues", new StringCollection { "CE0102", "CX0101" }));
			// The defaults land in the terminal's Store, so clearing a connected model sends them.
			Assert.Equal("2", terminal.Store["CE0102"]);
			Assert.Equal("16777216 16777216", terminal.Store["CX0101"]);
		}

		[Fact]
		public void Ind310DefaultSoftKeysSetsTheKeysToTheDefinitionsDefaults()
		{
			Models130310Tests.Terminal310 terminal;
			TerminalDataManager model = Connected310(out terminal);
			model.SetVariable("kh0105", "2^Z^Zero^SoftKey.bmp");
			model.SetVariable("kh0119", "3^P^Print^SoftKey.bmp");
			Assert.True(model.InvokeFunction("loaddefaultsoftkeys", null));
			Assert.Equal("1^T^Tare^SoftKey.bmp", model.GetCurrentValue("kh0105", true));
			// kh0119's default is empty, so loading the default keys clears it.
			Assert.Equal("", model.GetCurrentValue("kh0119", true));
			// The variable is set in lower case, but the terminal stores it under the upper-case
			// name.
			Assert.Equal("1^T^Tare^SoftKey.bmp", terminal.Store["KH0105"]);
		}

		[Fact]
		public void Ind310VerifyUserInfoHoldsTheAdministratorAndThePasswordConfirmation()
		{
			List<string> messages = new List<string>();
			Models130310Tests.Terminal310 terminal;
			TerminalDataManager model = New310(out terminal);
			model.OnProductTalk += (iID, sData) => { messages.Add(iID + ":" + sData); return true; };
			Assert.False(model.InvokeFunction("verifyuserinfo", new StringCollection { "1", "clerk", "a", "a", "4" }));
			Assert.False(model.InvokeFunction("verifyuserinfo", new StringCollection { "1", "admin", "a", "a", "3" }));
			Assert.False(model.InvokeFunction("verifyuserinfo", new StringCollection { "1", "Admin", "abc", "ABC", "4" }));
			// One message comes for each refused call, in call order.
			Assert.Equal(new[] { "2:1781", "2:1800", "1:1780" }, messages);
			Assert.True(model.InvokeFunction("verifyuserinfo", new StringCollection { "1", "Admin", "abc", "abc", "4" }));
		}

		[Fact]
		public void Ind310CalTestRowsInsertedAreWrittenToFcaltestAndReadBackThroughCaltest()
		{
			// Connect needs the ODBC database running.
			TerminalDataManager model = Ind310OdbcTests.Connect();
			// The ids are unique over both scales' rows.
			int id = 1;
			DataTable table = null;
			foreach (string sTable in new[] { "CalTest1", "CalTest2" })
			{
				Assert.True(model.LoadDataTable(sTable, "", ref table));
				foreach (DataRow row in table.Rows)
					id = Math.Max(id, Convert.ToInt32(row["id"]) + 1);
			}
			Assert.True(model.InvokeFunction("AddNewRecord", new StringCollection { id.ToString(), "50", "0.5" }));
			Assert.True(model.InvokeFunction("InsertAtRecord", new StringCollection { (id + 1).ToString(), "20", "0.2" }));
			// Only UpdateTable writes the added rows to the database; the disconnect then ends the
			// session.
			model.UpdateTable("CalTest2");
			model.DisconnectFromTerminal();

			// A fresh model and login stand for a new session, so the rows are read from the
			// database and not from the first model's tables.
			TerminalDataManager back = Models130310Tests.New310();
			new Models130310Tests.Terminal310(back);
			Models130310Tests.LoginAs("SECRET");
			back.TerminalConnected = true;
			back.AfterTerminalConnect();
			DataTable loaded = null;
			Assert.True(back.LoadDataTable("CalTest2", "", ref loaded));
			Assert.Equal(20.0, Convert.ToDouble(loaded.Select("id = " + (id + 1))[0]["testload"]));
			// The row added through CalTest2 carries scale 2.
			Assert.Equal(2, Convert.ToInt32(loaded.Select("id = " + id)[0]["scale"]));
			// The test's rows are deleted and committed again so a rerun starts from the same ids.
			foreach (DataRow row in loaded.Select("id >= " + id))
				row.Delete();
			back.UpdateTable("CalTest2");
			back.DisconnectFromTerminal();
		}
	}
}
