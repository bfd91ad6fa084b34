using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// IND780 (TableValueStore) jobs of its forms: soft keys kept in the setup file, Write all, and
	/// the form functions (users, table resets and adds, communication, calibration values) as
	/// InvokeFunction runs them for the program.
	/// </summary>
	public class Ind780JobsTests : IDisposable
	{
		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "ind780jobs-" + Guid.NewGuid().ToString("N"));
		readonly List<string> m_Sent = new List<string>();
		readonly List<string> m_Talk = new List<string>();

		public Ind780JobsTests()
		{
			Directory.CreateDirectory(m_sDir);
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		// The shipped product folder beside the program.
		static readonly string Shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IND780");

		// The IND780 on a product folder: the test's data/writeall780 unless one is named.
		TableValueStore Open780(string sFolder = null)
		{
			string sPath = (sFolder ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "writeall780")) + @"\";
			TableValueStore m = new TableValueStore(sPath + "IND780.xml", sPath + "IND780Data.xml", sPath + "IND780Setup.xml", sPath + "IND780Reset.xml");
			m.WorkingDir = m_sDir;
			return m;
		}

		TableValueStore New780()
		{
			TableValueStore m = Open780();
			m.OnProductTalk += new TableValueStore.OnProductTalkHandler((id, s) =>
			{
				m_Talk.Add(id + ":" + s);
				return true;
			});
			m.OnSendString += new TableValueStore.OnSendStringToTerminal(s => m_Sent.Add(s));
			return m;
		}

		// Write all, as BladeProduct drives it: the setup file goes to a connected terminal through
		// the product folder's reset list.
		TableValueStore New780Acknowledging(string sFolder = null)
		{
			TableValueStore m = Open780(sFolder);
			// The terminal's tare and target tables, fetched by FTP (31), are empty.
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
				// The terminal acknowledges each write.
				byte[] b = Encoding.ASCII.GetBytes("00W~~\r\n");
				m.ProcessDataFromTerminal(b, b.Length);
			});
			return m;
		}

		static StringCollection Args(params string[] args)
		{
			StringCollection c = new StringCollection();
			c.AddRange(args);
			return c;
		}

		/// <summary>
		/// A soft key dropped on key 1 (the form writes kh0105) is kept in the setup file and read
		/// back; "Default soft keys" puts the keys back to their defaults (empty).
		/// </summary>
		[Fact]
		public void Ind780_SoftKeySurvivesSaveAndOpenAndDefaultsClearIt()
		{
			string sFile = Path.Combine(m_sDir, "setup.bcf");
			TableValueStore m = New780();
			Assert.True(m.SetVariable("kh0105", "1^T^Tare^SoftKey.bmp"));
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = New780();
			Assert.True(m2.ReadFromDataXML(sFile));
			Assert.Equal("1^T^Tare^SoftKey.bmp", m2.GetCurrentValue("kh0105", true));
			Assert.True(m2.InvokeFunction("loaddefaultsoftkeys", Args("kh01##")));
			Assert.Equal("", m2.GetCurrentValue("kh0105", true));
		}

		[Fact]
		public void Ind780_WriteAllSendsTheFilesValues()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			TableValueStore m = New780Acknowledging();
			Assert.True(m.SetVariable("ce0103", "150"));
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = New780Acknowledging();
			m2.TerminalConnected = true;
			m2.WriteAllToTerminal(sFile);
			// The file's value is sent although reading the file already stored it; a variable the
			// file lacks is sent at its default.
			Assert.Contains("WRITE CE0103 150", m_Sent);
			Assert.Contains("WRITE CE0104 1", m_Sent);

			// A reset list that holds no groups stops the write, and the host is told.
			string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "writeall780") + @"\";
			TableValueStore m3 = new TableValueStore(sPath + "IND780.xml", sPath + "IND780Data.xml", sPath + "IND780Setup.xml", sFile);
			m3.OnProductTalk += (id, s) => { m_Talk.Add(id + ":" + s); return true; };
			m3.WriteAllToTerminal(sFile);
			Assert.Contains(m_Talk, s => s.StartsWith("4:"));
		}

		[Fact]
		public void Ind780_WriteAllSendsAWeightWithoutItsUnit()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			TableValueStore m = New780Acknowledging();
			// The capacity form's weight control hands its value over with the unit.
			Assert.True(m.SetVariable("ce0103", "999 kg"));
			Assert.Equal("999", m.GetCurrentValue("ce0103", true));
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = New780Acknowledging();
			m2.TerminalConnected = true;
			m2.WriteAllToTerminal(sFile);
			Assert.Contains("WRITE CE0103 999", m_Sent);
		}

		/// <summary>
		/// User N's Apply (verifyuserinfo: slot, name, password, confirmation, access level) and
		/// the list's Clear (clearvalues); the FTP user's Apply (verifyftpuserinfo).
		/// </summary>
		[Fact]
		public void Ind780_UserFunctionsKeepTheAdministratorAndMatchThePasswords()
		{
			TableValueStore m = New780();
			Assert.False(m.InvokeFunction("verifyuserinfo", Args("1", "boss", "", "", "4")));
			Assert.False(m.InvokeFunction("verifyuserinfo", Args("1", "admin", "", "", "3")));
			Assert.True(m.InvokeFunction("verifyuserinfo", Args("1", "ADMIN", "", "", "4")));
			Assert.False(m.InvokeFunction("verifyuserinfo", Args("3", " ", "a", "a", "1")));
			Assert.False(m.InvokeFunction("verifyuserinfo", Args("3", "bob", "pw", "PW", "2")));
			Assert.True(m.InvokeFunction("verifyuserinfo", Args("3", "bob", "pw", "pw", "2")));
			Assert.False(m.InvokeFunction("verifyftpuserinfo", Args("1", "", "a", "a", "")));
			Assert.Equal(new string[] { "2:1781", "2:1800", "2:1782", "1:1780", "2:1782" }, m_Talk.ToArray());

			// Clear resets a slot to its defaults, but never the administrator's.
			Assert.True(m.SetVariable("xu0301", "bob"));
			Assert.True(m.InvokeFunction("clearvalues", Args("xu0301", "xu0302", "xu0303")));
			Assert.Equal("", m.GetCurrentValue("xu0301", true));
			Assert.False(m.InvokeFunction("clearvalues", Args("xu0101", "xu0102", "xu0103")));
			Assert.Equal("1:1783", m_Talk[m_Talk.Count - 1]);
			Assert.Equal("Admin", m.GetCurrentValue("xu0101", true));
		}

		/// <summary>
		/// The tare list's Add (addnewrecord with ID, tare, unit, description, N, total) and the
		/// Reset form's log reset against the terminal's FTP folder: the emptied log is what is sent.
		/// </summary>
		[Fact]
		public void Ind780_TareAddChecksItsFieldsAndALogResetSendsTheEmptiedLog()
		{
			TableValueStore m = New780();
			System.Data.DataTable list = null;
			Assert.True(m.LoadDataTable("taretablelist", "", ref list));
			Assert.False(m.InvokeFunction("addnewrecord", Args("", "3", "kg", "Box", "0", "0")));
			Assert.False(m.InvokeFunction("addnewrecord", Args("2", "", "kg", "Box", "0", "0")));
			Assert.True(m.InvokeFunction("addnewrecord", Args("2", "3", "kg", "Box", "0", "0")));
			Assert.False(m.InvokeFunction("addnewrecord", Args("2", "4", "kg", "Crate", "0", "0")));
			Assert.Equal(new string[] { "1:1827", "1:1828", "1:1829" }, m_Talk.ToArray());
			Assert.Equal(1, list.Rows.Count);

			// Connected: the change log comes from the terminal (31) and goes back to it (32).
			TableValueStore t = New780();
			string sSent = null;
			t.OnProductTalk += new TableValueStore.OnProductTalkHandler((id, s) =>
			{
				string[] f = s.Split(',');
				if (id == 31)
					File.WriteAllText(Path.Combine(f[2], f[3]), "\"2026-12-01\",\"admin\",\"ce0103\",\"60\",\"50\",\"ok\"\r\n");
				if (id == 32)
					sSent = File.Exists(Path.Combine(f[0], f[1])) ? File.ReadAllText(Path.Combine(f[0], f[1])) : null;
				return true;
			});
			t.TerminalConnected = true;
			// The user answers the code's Yes/No question.
			Timer yes = Ind130310JobsTests.Answer("Yes");
			Assert.True(t.InvokeFunction("resetchangelog", Args()));
			yes.Stop();
			Assert.Equal("", sSent);
		}

		/// <summary>
		/// Connection N's Check (validatecommconnections) and Clear (clearcommvalues): a port may be
		/// shared only as the connection types allow.
		/// </summary>
		[Fact]
		public void Ind780_ConnectionCheckAndClear()
		{
			TableValueStore m = New780();
			// Connection 1 "Down" (10) on port 1, connection 2 "Up" (5) on the same port.
			Assert.True(m.SetVariable("99DC01", "10"));
			Assert.True(m.SetVariable("dc0107", 0, "1"));
			Assert.True(m.SetVariable("99DC02", "5"));
			Assert.True(m.SetVariable("dc0207", 0, "1"));
			Assert.False(m.InvokeFunction("validatecommconnections", Args("2")));
			// Types 0, 5 and 7 may not share with each other.
			Assert.True(m.SetVariable("99DC01", "7"));
			Assert.False(m.InvokeFunction("validatecommconnections", Args("2")));
			Assert.Equal(new string[] { "1:1848", "1:1849" }, m_Talk.ToArray());

			Assert.True(m.InvokeFunction("clearcommvalues", Args("02", "dc0207:00")));
			Assert.Equal("0 0 0", m.GetCurrentValue("dc0207", true));
			Assert.Equal("0", m.GetCurrentValue("dc0202", true));
			Assert.True(m.InvokeFunction("validatecommconnections", Args("2")));
		}

		/// <summary>
		/// Load cells' Update rated cell output (the mean of the non-zero outputs) and Minimum
		/// weigh's Calculate (weight / (factor * MWV)), both stored in the setup.
		/// </summary>
		[Fact]
		public void Ind780_CalibrationValuesComputedFromTheForms()
		{
			TableValueStore m = New780();
			System.Data.DataTable list = null;
			Assert.True(m.LoadDataTable("calfreecalculatelist1", "", ref list));
			// The cell edit form writes the rows through 90<row>_celloutput.
			Assert.True(m.SetVariable("900_celloutput", "2.0"));
			Assert.True(m.SetVariable("902_celloutput", "2.5"));
			Assert.True(m.InvokeFunction("updateratedcelloutput", Args("1")));
			Assert.Equal("2.250", m.GetCurrentValue("ce0144", true));

			Assert.True(m.InvokeFunction("calculateandupdateminweigh", Args("01", "500 kg", "4", "1")));
			Assert.Equal("125", m.GetCurrentValue("wk0119", true));
			Assert.Equal("13:VALUE,wk0119,125", m_Talk[m_Talk.Count - 1]);
		}

		/// <summary>
		/// User 2 set offline reaches the terminal by Write all; user 1, which the file does not
		/// hold, is sent as the administrator (Admin, level 4), not blank.
		/// </summary>
		[Fact]
		public void Ind780_WriteAllSendsTheFilesUsersAndKeepsTheAdministrator()
		{
			string sFile = Path.Combine(m_sDir, "users.xml");
			TableValueStore m = New780Acknowledging(Shipped);
			Assert.True(m.SetVariable("xu0201", "oper2"));
			Assert.True(m.SetVariable("xu0202", "pw2"));
			Assert.True(m.SetVariable("xu0203", "2"));
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = New780Acknowledging(Shipped);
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
			TableValueStore m = New780Acknowledging(Shipped);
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
				BladeListCtrl list = Ind130310JobsTests.FormControls(main).OfType<BladeListCtrl>().Single();
				Assert.Equal("Maintenance", list.Items[2].SubItems[2].Text);
				list.Items[2].Selected = true;
				main.m_ctrlForm.HandleMenuEvent(list.MenuEvents[1], list);
				Application.DoEvents();
				Assert.Equal("1", model.GetCurrentValue("xu0303", true));
				list = Ind130310JobsTests.FormControls(main).OfType<BladeListCtrl>().Single();
				Assert.Equal("", list.Items[2].SubItems[1].Text);
				Assert.Equal("Operator", list.Items[2].SubItems[2].Text);
			});
		}
	}
}
