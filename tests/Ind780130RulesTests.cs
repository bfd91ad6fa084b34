using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// IND780 and IND130 rules on the shipped data: Write all sends the file's users and keeps the
	/// administrator, a cleared connection reads Disabled, the Users list shows a cleared user's
	/// level, the IND130's note is read back from its file, and the Smart calibration form reads
	/// the cleared fine zero.
	/// </summary>
	public class Ind780130RulesTests : IDisposable
	{
		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "ind780130-" + Guid.NewGuid().ToString("N"));
		readonly List<string> m_Sent = new List<string>();

		public Ind780130RulesTests()
		{
			Directory.CreateDirectory(m_sDir);
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		static string Beside(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

		// The IND780 on the shipped product folder, behind a terminal that acknowledges each write
		// and has empty tare and target tables (fetched by FTP, 31).
		TableValueStore Shipped780()
		{
			string sPath = Beside("IND780") + @"\";
			TableValueStore m = new TableValueStore(sPath + "IND780.xml", sPath + "IND780Data.xml", sPath + "IND780Setup.xml", sPath + "IND780Reset.xml");
			m.WorkingDir = m_sDir;
			m.OnProductTalk += new TableValueStore.OnProductTalkHandler((id, s) =>
			{
				string[] f = s.Split(',');
				if (id == 31)
					File.WriteAllText(Path.Combine(f[2], f[3]), "");
				return true;
			});
			m.OnSendString += new TableValueStore.OnSendStringToTerminal(s =>
			{
				m_Sent.Add(s);
				byte[] b = Encoding.ASCII.GetBytes("00W~~\r\n");
				m.ProcessDataFromTerminal(b, b.Length);
			});
			return m;
		}

		/// <summary>
		/// User 2 set offline reaches the terminal by Write all; user 1, which the file does not
		/// hold, is sent as the administrator (Admin, level 4), not blank.
		/// </summary>
		[Fact]
		public void Ind780_WriteAllSendsTheFilesUsersAndKeepsTheAdministrator()
		{
			string sFile = Path.Combine(m_sDir, "users.xml");
			TableValueStore m = Shipped780();
			Assert.True(m.SetVariable("xu0201", "oper2"));
			Assert.True(m.SetVariable("xu0202", "pw2"));
			Assert.True(m.SetVariable("xu0203", "2"));
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = Shipped780();
			m2.TerminalConnected = true;
			m2.WriteAllToTerminal(sFile);
			Assert.Contains("WRITE XU0201 oper2", m_Sent);
			Assert.Contains("WRITE XU0202 pw2", m_Sent);
			Assert.Contains("WRITE XU0101 Admin", m_Sent);
			Assert.Contains("WRITE XU0103 4", m_Sent);
		}

		/// <summary>The connection form's Clear (clearcommvalues) leaves its type Disabled.</summary>
		[Fact]
		public void Ind780_ClearedConnectionReadsDisabled()
		{
			TableValueStore m = Shipped780();
			Assert.True(m.SetVariable("99DC02", "5"));
			Assert.Equal("Up", m.GetCurrentValue("99DC02", false));
			StringCollection args = new StringCollection();
			args.AddRange(new string[] { "02", "dc0207:00" });
			Assert.True(m.InvokeFunction("clearcommvalues", args));
			Assert.Equal("Disabled", m.GetCurrentValue("99DC02", false));
		}

		/// <summary>
		/// The Users list's Clear (clearvalues on the selected row) shows the cleared user's level,
		/// Operator, as the model holds it.
		/// </summary>
		[Fact]
		public void Ind780_UsersListShowsTheClearedUsersLevel()
		{
			Ind130310JobsTests.WithInSite("IND780", main =>
			{
				TableValueStore model = (TableValueStore)Ind130310JobsTests.Field(main.m_clProduct, "m_clIND780");
				Assert.True(model.SetVariable("xu0301", "bob"));
				Assert.True(model.SetVariable("xu0303", "3"));
				Assert.True(main.m_ctrlForm.LoadForm("Users.xml", ""));
				Application.DoEvents();
				BladeListCtrl list = Ind130310JobsTests.Descendants((Control)Ind130310JobsTests.Field(main, "m_pnlUI")).OfType<BladeListCtrl>().Single();
				Assert.Equal("Maintenance", list.Items[2].SubItems[2].Text);
				list.Items[2].Selected = true;
				main.m_ctrlForm.HandleMenuEvent(list.MenuEvents[1], list);
				Application.DoEvents();
				Assert.Equal("1", model.GetCurrentValue("xu0303", true));
				list = Ind130310JobsTests.Descendants((Control)Ind130310JobsTests.Field(main, "m_pnlUI")).OfType<BladeListCtrl>().Single();
				Assert.Equal("", list.Items[2].SubItems[1].Text);
				Assert.Equal("Operator", list.Items[2].SubItems[2].Text);
			});
		}

		[Fact]
		public void Ind130_NoteReadBackFromTheFile()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			IND130 model = Models130310Tests.New130();
			model.Notes = "scale at the gate";
			Assert.True(model.WriteToDataXML(sFile));
			IND130 back = Models130310Tests.New130();
			Assert.True(back.ReadFromDataXML(sFile));
			Assert.Equal("scale at the gate", back.Notes);
		}

		/// <summary>
		/// The Smart calibration form's Clear clears XFINE01 and reads back its fine zero box, which
		/// then shows the cleared value.
		/// </summary>
		[Fact]
		public void Ind130_SmartCalibrationClearShowsTheClearedFineZero()
		{
			XmlDocument form = new XmlDocument();
			form.Load(Beside(Path.Combine("IND130", "SmartCalibration.xml")));
			XmlElement click = (XmlElement)form.SelectSingleNode("//Control[@Id='btnClear']/OnClick");
			string sRead = click.GetAttribute("Read");
			Assert.NotNull(form.SelectSingleNode("//Control[@Id='" + sRead + "']"));

			IND130 model = Models130310Tests.New130();
			Assert.True(model.SetVariable("XFINE01", "50000"));
			StringCollection args = new StringCollection();
			args.AddRange(click.GetAttribute("FuncName").Split(',')[1].Split(','));
			Assert.True(model.InvokeFunction("clearvalues", args));
			Assert.Equal("0", model.GetCurrentValue(sRead, false));
		}
	}
}
