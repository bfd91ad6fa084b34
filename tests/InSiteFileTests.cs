using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The configuration tool's File jobs on a .bcf setup file, through frmBladeMain on the shipped
	/// data: File Save and New are its menu items; Open is OpenExistingConfigurationFile, which the
	/// File Open handler calls with the file chosen in its dialog.
	/// </summary>
	public class InSiteFileTests : IDisposable
	{
		readonly string m_sFile = Path.Combine(Path.GetTempPath(), "insite-" + Guid.NewGuid().ToString("N") + ".bcf");
		readonly Dictionary<string, byte[]> m_Kept = new Dictionary<string, byte[]>();
		readonly frmBladeMain m_Main;

		static string Beside(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

		static FieldInfo Field(string name) { return typeof(frmBladeMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public); }

		public InSiteFileTests()
		{
			// The files the program rewrites on exit, restored in Dispose.
			m_Kept[Beside("BLADE.XML")] = File.ReadAllBytes(Beside("BLADE.XML"));
			foreach (string model in new string[] { "IND130", "IND310", "IND560", "IND780" })
				m_Kept[Beside(Path.Combine(model, model + ".xml"))] = File.ReadAllBytes(Beside(Path.Combine(model, model + ".xml")));
			m_Main = new frmBladeMain();
			Field("m_sCurrentDir").SetValue(m_Main, AppDomain.CurrentDomain.BaseDirectory);
			m_Main.Show();
			Application.DoEvents();
		}

		public void Dispose()
		{
			// Should a test stop with unsaved values, the exit's offer to save is declined.
			Timer t = Answer("No", new List<string>());
			try
			{
				m_Main.Close();
			}
			finally
			{
				foreach (KeyValuePair<string, byte[]> file in m_Kept)
					File.WriteAllBytes(file.Key, file.Value);
				File.Delete(m_sFile);
				t.Stop();
			}
		}

		// The user answers each message box with the named button; the texts shown are kept.
		static Timer Answer(string sButton, List<string> shown)
		{
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.GetType().Name != "MessageBoxForm")
						continue;
					shown.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
					Descendants(f).OfType<Button>().Single(b => b.Text == sButton).PerformClick();
					return;
				}
			};
			t.Start();
			return t;
		}

		void Choose(string sProduct)
		{
			ComboBox products = (ComboBox)Field("m_cbProduct").GetValue(m_Main);
			products.SelectedIndex = products.Items.IndexOf(sProduct);
			Application.DoEvents();
			Assert.Equal(sProduct, m_Main.m_clProduct.ProductName);
		}

		void Click(string sMenuItem)
		{
			((MenuItem)Field(sMenuItem).GetValue(m_Main)).PerformClick();
			Application.DoEvents();
		}

		// File Save on a file the program already holds as its data source (as after Save As).
		void SaveTo(string sFile)
		{
			Field("m_sFileName").SetValue(m_Main, sFile);
			Field("m_bIsDefaultFile").SetValue(m_Main, false);
			Click("m_miFileSave");
		}

		bool Open(string sFile)
		{
			return (bool)typeof(frmBladeMain).GetMethod("OpenExistingConfigurationFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m_Main, new object[] { sFile, false });
		}

		[Fact]
		public void SaveNewAndOpenASetupFileOfIND560()
		{
			Choose("IND560");
			Assert.Equal("2", m_Main.m_clProduct.GetCurrentValue("ce0101", true));

			// The user picks the other unit on the Capacity form.
			Assert.True(m_Main.m_ctrlForm.LoadForm("Capacity.xml", ""));
			Application.DoEvents();
			ComboBox unit = Descendants((Control)Field("m_pnlUI").GetValue(m_Main)).OfType<ComboBox>().Single(c => c.GetType().Name == "BladeComboBox");
			unit.SelectedIndex = unit.Items.IndexOf("lb");
			Application.DoEvents();
			m_Main.m_ctrlForm.UnLoadForm(false);
			Assert.Equal("3", m_Main.m_clProduct.GetCurrentValue("ce0101", true));

			SaveTo(m_sFile);
			string sSaved = File.ReadAllText(m_sFile);
			Assert.Contains("<InsiteData>", sSaved);
			Assert.DoesNotContain("ce0101", sSaved);

			Click("m_miFileNew");
			Assert.Equal("2", m_Main.m_clProduct.GetCurrentValue("ce0101", true));

			Assert.True(Open(m_sFile));
			Assert.Equal("3", m_Main.m_clProduct.GetCurrentValue("ce0101", true));
			Assert.Contains(m_sFile, m_Main.Text);
		}

		[Fact]
		public void ASetupFileOfAnotherProductIsRefused()
		{
			Choose("IND780");
			SaveTo(m_sFile);
			Choose("IND560");

			List<string> shown = new List<string>();
			Timer t = Answer("OK", shown);
			bool bOpened = Open(m_sFile);
			t.Stop();
			Assert.False(bOpened);
			Assert.Equal(new string[] { "Unable to read File. File belongs to product IND780" }, shown);
		}

		[Fact]
		public void NewKeepsTheValuesWhenTheirSaveFails()
		{
			Choose("IND560");
			Assert.True(m_Main.m_clProduct.SetVariable("ce0101", "3"));
			Field("m_sFileName").SetValue(m_Main, Path.Combine(m_sFile, "setup.bcf"));
			Field("m_bIsDefaultFile").SetValue(m_Main, false);

			// Yes to saving the changes, then OK to the failed write (its folder is not there).
			List<string> shown = new List<string>();
			Timer yes = Answer("Yes", shown), ok = null;
			yes.Tick += delegate { if (shown.Count > 0 && ok == null) { yes.Stop(); ok = Answer("OK", shown); } };
			Click("m_miFileNew");
			yes.Stop();
			if (ok != null)
				ok.Stop();
			Assert.Equal(2, shown.Count);
			Assert.Equal("3", m_Main.m_clProduct.GetCurrentValue("ce0101", true));
		}

		static IEnumerable<Control> Descendants(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control d in Descendants(child))
					yield return d;
			}
		}
	}
}
