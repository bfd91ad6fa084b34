using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Blade;
using Microsoft.CSharp;
using Terminal;
using TemplateEditor;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Small jobs: File New after a note (InSite), Cut then Paste in the Template
	/// Editor's grid, and the Template Editor's IND310 template read and write over its link.
	/// </summary>
	public class SmallSlipsTests
	{
		static string Base { get { return AppDomain.CurrentDomain.BaseDirectory; } }

		static object Get(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		[Fact]
		public void FileNewClearsTheNoteOfEachModel()
		{
			byte[] blade = File.ReadAllBytes(Path.Combine(Base, "BLADE.XML"));
			frmBladeMain main = new frmBladeMain();
			try
			{
				typeof(frmBladeMain).GetField("m_sCurrentDir", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, Base);
				main.Show();
				Application.DoEvents();
				ComboBox products = (ComboBox)Get(main, "m_cbProduct");
				foreach (string model in new string[] { "IND130", "IND310", "IND780" })
				{
					products.SelectedIndex = products.Items.IndexOf(model);
					Application.DoEvents();
					main.m_clProduct.Notes = "Checked by Smith";
					((MenuItem)Get(main, "m_miFileNew")).PerformClick();
					Assert.Equal(model + ":", model + ":" + main.m_clProduct.Notes);
				}
			}
			finally
			{
				main.Dispose();
				File.WriteAllBytes(Path.Combine(Base, "BLADE.XML"), blade);
			}
		}

		// The Template Editor takes its files from beside the program that runs (not the test
		// host): a small program beside a copy of the editor opens the template, cuts AAA, clicks
		// CCC (cells 6-8 of the first row) and pastes, printing the records before and after.
		const string Driver = @"
using System; using System.Data; using System.Linq; using System.Reflection; using System.Windows.Forms; using TemplateEditor;
static class Drive
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
	static object Get(object o, string name) { return o.GetType().GetField(name, All).GetValue(o); }
	[STAThread] static void Main(string[] args)
	{
		typeof(TemplateEditorForm).GetField(""m_sCurrentDir"", All).SetValue(null, Environment.CurrentDirectory);
		typeof(TemplateEditorForm).GetField(""initialFileName"", All).SetValue(null, args[0]);
		TemplateEditorForm editor = new TemplateEditorForm();
		editor.Show();
		Application.DoEvents();
		DataTable records = (DataTable)Get(editor, ""m_dtDataTable"");
		Console.WriteLine(""Records: "" + string.Join("" "", records.Rows.Cast<DataRow>().Select(r => (string)r[""Data""])));
		TemplateEditor.Layout grid = (TemplateEditor.Layout)Get(editor, ""TemplateLayout"");
		((MenuItem)Get(editor, ""miEdit_Cut"")).PerformClick();
		typeof(Control).GetMethod(""OnMouseDown"", All).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 4 + 7 * grid.CellSize, 4, 0) });
		((MenuItem)Get(editor, ""miEdit_Paste"")).PerformClick();
		Console.WriteLine(""Records: "" + string.Join("" "", records.Rows.Cast<DataRow>().Select(r => (string)r[""Data""])));
		Environment.Exit(0);
	}
}";

		[Fact]
		public void CutThenPasteMovesTheCutRecordBeforeTheClickedOne()
		{
			string dir = Path.Combine(Path.GetTempPath(), "SmallSlips" + Guid.NewGuid().ToString("N"));
			try
			{
				TemplateEditorTests.CopyProgramsWithData(dir);
				FileHeader header = TemplateEditorTests.Header("IND560");
				for (int i = 0; i < 5; i++)
					TemplateEditorTests.SetTemplate(header, i, (i == 0) ? "\"AAA\"\"BBB\"\"CCC\"!/E0" : "!/E0");
				Assert.True(header.WriteTemplate(Path.Combine(dir, "ABC.tpr")));

				CompilerParameters build = new CompilerParameters(new string[] { "System.dll", "System.Core.dll", "System.Data.dll", "System.Xml.dll", "System.Windows.Forms.dll", Path.Combine(dir, "TemplateEditor.exe") }, Path.Combine(dir, "Drive.exe"));
				build.GenerateExecutable = true;
				Assert.Empty(new CSharpCodeProvider().CompileAssemblyFromSource(build, Driver).Errors);
				ProcessStartInfo start = new ProcessStartInfo("mono", "Drive.exe ABC.tpr");
				start.UseShellExecute = false;
				start.RedirectStandardOutput = true;
				start.WorkingDirectory = dir;
				using (Process drive = Process.Start(start))
				{
					System.Threading.Tasks.Task<string> output = drive.StandardOutput.ReadToEndAsync();
					if (!drive.WaitForExit(60000))
						drive.Kill();
					string[] lines = output.Result.Split('\n').Where(l => l.StartsWith("Records: ")).ToArray();
					Assert.Equal(new string[] { "Records: AAA BBB CCC !/E0", "Records: BBB AAA CCC !/E0" }, lines);
				}
			}
			finally { Directory.Delete(dir, true); }
		}

		[Fact]
		public void TemplateEditorLinkReadsAndWritesIND310Templates()
		{
			TerminalServer terminal = new TerminalServer("IND310", new VariableStore(null));
			terminal.Store.Set("PT0101", "\"AB\"!/E0");
			terminal.Start(0);
			// The link as the Template Editor sets it for every model; the model as its BladeProduct joins it.
			ucCommServer comm = new ucCommServer();
			comm.EthernetIPAddress = "127.0.0.1";
			comm.EthernetPortNumber = terminal.Port;
			comm.StringFrame = ucCommServer.enumStringFrame.MTHardwareStringMode;
			TerminalDataManager model = Models130310Tests.New310();
			model.OnProductTalk += delegate { return true; };
			model.OnSendBytes += delegate(byte[] data, int len) { comm.SendDataToTerminal(data); };
			comm.OnTerminalResponse += delegate(int e, byte[] data, int len) { model.ProcessDataFromTerminal(data, len); };
			// A reply the link never passes on would keep the model waiting: after 10 s every wait
			// gets an empty reply, so the test fails instead of hanging.
			byte[] none = { 0xFF, 0x02, 0x08, 0x00, 0x01, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x00 };
			using (new System.Threading.Timer(delegate { model.ProcessDataFromTerminal(none, none.Length); }, null, 10000, 50))
			{
				try
				{
					Assert.True(comm.OpenPort(true));
					Models130310Tests.LoginAs("Admin");
					model.TerminalConnected = true;
					Assert.True(model.LoginCompleted);
					Assert.Equal("\"AB\"!/E0", model.GetCurrentValue("pt0101", true));
					Assert.True(model.SetVariable("pt0102", "\"CD\"!/E0"));
					Assert.Equal("\"CD\"!/E0", terminal.Store.Get("pt0102"));
				}
				finally
				{
					comm.ClosePort();
					terminal.Stop();
				}
			}
		}
	}
}
