using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// IND560 (InSiteTerminal) jobs with the shipped product folder (IND560 beside the tests): soft
	/// keys, the capacity's unit box, Write all on a terminal that is not approved, the Users and
	/// Reset form functions and the tare table's Add.
	/// </summary>
	public class Ind560JobsTests : IDisposable
	{
		static readonly string Product = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IND560");

		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "ind560jobs-" + Guid.NewGuid().ToString("N"));
		readonly List<string> m_Sent = new List<string>();
		readonly List<string> m_Talk = new List<string>();
		readonly Dictionary<string, string> m_Terminal = new Dictionary<string, string>();
		bool m_bAnswerYes = true;
		InSiteTerminal m_Model;

		public Ind560JobsTests()
		{
			Directory.CreateDirectory(Path.Combine(m_sDir, "work"));
			Directory.CreateDirectory(Path.Combine(m_sDir, "terminal"));
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		string Terminal { get { return Path.Combine(m_sDir, "terminal"); } }

		// The host side of OnProductTalk: 3 asks the user (yes or no), 31/32 fetch and send a table
		// file over FTP (five comma-separated fields, as frmBladeMain takes them).
		bool OnTalk(int iID, string sData)
		{
			m_Talk.Add(iID + ":" + sData);
			string[] f = sData.Split(',');
			if (iID == 3)
				return m_bAnswerYes;
			return Models560780Tests.TerminalFiles(Terminal, iID, f);
		}

		// The terminal answers READ from its variables and acknowledges WRITE, at once, as the
		// communication side hands replies back.
		void OnSend(string sData)
		{
			m_Sent.Add(sData);
			string[] p = sData.Split(new char[] { ' ' }, 3);
			string sReply = null;
			if (p[0] == "READ")
			{
				string sValue;
				m_Terminal.TryGetValue(p[1], out sValue);
				sReply = "00R~" + sValue + "~\r\n";
			}
			else if (p[0] == "WRITE")
				sReply = "00W~~\r\n";
			if (sReply != null)
				Feed(sReply);
		}

		void Feed(string sReply)
		{
			byte[] b = Encoding.GetEncoding("ISO-8859-1").GetBytes(sReply);
			m_Model.ProcessDataFromTerminal(b, b.Length);
		}

		InSiteTerminal New560()
		{
			string sPath = Product + @"\";
			InSiteTerminal m = new InSiteTerminal(sPath + "IND560.xml", sPath + "IND560Data.xml", sPath + "IND560Setup.xml", sPath + "IND560Reset.xml");
			m.SoftKeysXML = sPath + "TerminalAvailSoftKeys.xml";
			m.WorkingDir = Path.Combine(m_sDir, "work");
			m.ReadWriteAllFile = sPath + "IND560ReadWriteAll.xml";
			m.OnProductTalk += new InSiteTerminal.OnProductTalkHandler(OnTalk);
			m.OnSendString += new InSiteTerminal.OnSendStringToTerminal(OnSend);
			// As the host does: "code=messageId" entries become "code=text" (English.xml's units).
			m.OnGetMultilingualComboValues += new InSiteTerminal.GetMultilingualComboValues(s => s.Replace("=3200", "=g").Replace("=3201", "=kg").Replace("=3202", "=lb").Replace("=3203", "=t"));
			m.ProductPath = Product;
			m_Model = m;
			return m;
		}

		static StringCollection Args(params string[] s)
		{
			StringCollection c = new StringCollection();
			c.AddRange(s);
			return c;
		}

		[Fact]
		public void Ind560_SoftKeyKeptThroughSaveAndOpenAndDefaultSoftKeysClearsIt()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			InSiteTerminal m = New560();
			// The soft-key form writes the dragged key's text to its variable (kh0105 is key 1).
			Assert.True(m.SetVariable("kh0105", "1^T^Tare^SoftKey.bmp"));
			Assert.True(m.WriteToDataXML(sFile));

			InSiteTerminal m2 = New560();
			Assert.True(m2.ReadFromDataXML(sFile));
			Assert.Equal("1^T^Tare^SoftKey.bmp", m2.GetCurrentValue("kh0105", true));
			m2.InvokeFunction("loaddefaultsoftkeys", Args("kh01##"));
			Assert.Equal("", m2.GetCurrentValue("kh0105", true));
		}

		[Fact]
		public void Ind560_CapacityUnitBoxListsUnitNamesAndFollowsPrimaryUnit()
		{
			InSiteTerminal m = New560();
			using (Form window = new Form())
			{
				Panel panel = new Panel();
				panel.Size = new Size(600, 400);
				window.ClientSize = new Size(640, 480);
				window.Controls.Add(panel);
				window.Show();
				// The form as frmBladeMain joins it to the model (GetValue gives a combo its code).
				BladeForm form = new BladeForm(panel, Product, Product);
				form.GetNodeName += delegate(int id) { return "Text" + id; };
				form.GetValue += delegate(string var) { return m.GetCurrentValue(var, form.IsComboVariable(var)); };
				form.GetAllValues += delegate(string var) { return m.GetAllValues(var); };
				form.GetDisplayValue += delegate(string var, bool bDisplay) { return m.GetCurrentValue(var, bDisplay); };
				form.GetControlRefresh += delegate(string condition, string action) { return RefreshType.EnableAndReload; };
				form.OnFormsEvent += delegate(FormEventArgs e)
				{
					if (e == null)
						return;
					foreach (string var in e.ReadVariables.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (form.IsComboVariable(var))
							form.SetComboValues(var, m.GetAllValues(var));
						form.SetValue(var, m.GetCurrentValue(var, form.IsComboVariable(var)));
					}
				};
				form.OnUnloadForm += delegate(string formId) { return true; };
				Assert.True(form.LoadForm("Capacity.xml", ""));

				ComboBox unitBox = panel.Controls.OfType<Panel>().Single().Controls.OfType<RenreVex.Windows.Forms.BladeFlatComboBox>().Single(c => c.GetType().Name == "BladeFlatComboBox");
				Assert.Equal(new string[] { "g", "kg", "lb", "t" }, unitBox.Items.Cast<object>().Select(o => o.ToString()).ToArray());
				Assert.Equal("kg", unitBox.Text);

				// Primary unit's selection writes ce0101 and refreshes the weight control (UI="ce0103").
				Assert.True(m.SetVariable("ce0101", "3"));
				form.RefreshControls("ce0103");
				Assert.Equal("lb", unitBox.Text);
				form.UnLoadForm(false);
			}
		}

		[Fact]
		public void Ind560_WriteAllSendsCapacityWhenTheTerminalIsNotApproved()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			InSiteTerminal m = New560();
			Assert.True(m.SetVariable("ce0103", "999"));
			Assert.True(m.WriteToDataXML(sFile));

			// Approval 1 but not approved (xs0102 = 0): 99Approval is 4, so the approval-bound
			// capacity is written too.
			m_Terminal["xs0101"] = "1";
			m_Terminal["xs0102"] = "0";
			InSiteTerminal m2 = New560();
			m2.TerminalConnected = true;
			Feed("12 Access OK\r\n");
			Assert.True(m2.LoginCompleted);
			Assert.Equal("4", m2.GetCurrentValue("99APPROVAL", true));
			Assert.Contains("READ xs0102", m_Sent);
			m2.WriteAllToTerminal(sFile);
			
			Assert.Contains("WRITE ce0103 999", m_Sent);
		}

		[Fact]
		public void Ind560_EveryListValueReadsBackFromTheTerminal()
		{
			// A value of a list (combo) read from the terminal is shown as it came; a type the
			// model turns into "" (BL) leaves the form's box empty and refresh rules unmatched.
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(typeof(InSiteTerminal).Assembly.GetManifestResourceStream("Blade.IND560Data.xml"));
			List<string> ids = new List<string>();
			foreach (System.Xml.XmlElement v in doc.SelectNodes("//Variable[Form/@Type='COMBO']"))
				if (Char.IsLetter(v.GetAttribute("ID")[0]))
					ids.Add(v.GetAttribute("ID").Replace("[XX]", "01"));
			InSiteTerminal m = New560();
			m.TerminalConnected = true;
			Feed("12 Access OK\r\n");
			foreach (string id in ids)
				m_Terminal[id] = "1";
			Assert.Equal("", string.Join(",", ids.Where(id => m.GetCurrentValue(id, true) == "")));
		}

		[Fact]
		public void Ind560_UsersAreVerifiedAndDeletedByTheirRules()
		{
			InSiteTerminal m = New560();
			Assert.True(m.SetVariable("xu0301", "bob"));

			// User 1 is the administrator; a name already held by another user is refused; both
			// passwords must match.
			Assert.False(m.InvokeFunction("verifyuserinfo", Args("1", "bob", "", "", "4")));
			Assert.Contains("2:1781", m_Talk);
			Assert.False(m.InvokeFunction("verifyuserinfo", Args("4", "bob", "", "", "2")));
			Assert.Contains("1:2019", m_Talk);
			Assert.False(m.InvokeFunction("verifyuserinfo", Args("1", "admin", "a", "b", "4")));
			Assert.Contains("1:1780", m_Talk);
			Assert.True(m.InvokeFunction("verifyuserinfo", Args("1", "admin", "a", "a", "4")));
			// FTP user 2 is the administrator.
			Assert.False(m.InvokeFunction("verifyftpuserinfo", Args("2", "bob", "", "", "4")));
			Assert.True(m.InvokeFunction("verifyftpuserinfo", Args("3", "bob", "x", "x", "2")));

			// Users 1 and 2 stay; user 3 (typed "3") is blanked in its own slot.
			Assert.False(m.InvokeFunction("deleteterminaluser", Args("1")));
			Assert.Contains("2:1965", m_Talk);
			Assert.True(m.InvokeFunction("deleteterminaluser", Args("3")));
			Assert.Equal("", m.GetCurrentValue("xu0301", true).Trim());
			Assert.Equal("admin", m.GetCurrentValue("xu0101", true));
			Assert.True(m.SetVariable("nf0103", "ftpbob"));
			Assert.True(m.InvokeFunction("deleteftpuser", Args("3")));
			Assert.Equal("", m.GetCurrentValue("nf0103", true).Trim());
		}

		[Fact]
		public void Ind560_TareTableAddAndResetOnTheTerminal()
		{
			// The terminal's tare table holds only its end record.
			File.WriteAllBytes(Path.Combine(Terminal, "Tare.bin"), new byte[52]);
			InSiteTerminal m = New560();
			m.TerminalConnected = true;
			DataTable dt = null;
			Assert.True(m.LoadDataTable("TareTableList", "", ref dt));
			Assert.Equal(0, dt.Rows.Count);

			// The list's Add: ID (the <End> row's number), tare, unit index, description, N, total.
			Assert.True(m.InvokeFunction("addnewrecord", Args("1", "0", "2", "", "0", "0")));
			Assert.False(m.InvokeFunction("addnewrecord", Args("1", "0", "2", "", "0", "0")));
			Assert.Contains("1:1829", m_Talk);
			Assert.False(m.InvokeFunction("addnewrecord", Args("0", "0", "2", "", "0", "0")));
			Assert.Contains("1:2009", m_Talk);
			Assert.Equal(1, dt.Rows.Count);
			Assert.Equal("kg", dt.Rows[0]["Units"]);
			m.UpdateTable("TareTableList");
			Assert.Equal(2 * 52, File.ReadAllBytes(Path.Combine(Terminal, "Tare.bin")).Length);

			// Declining the question keeps the table; agreeing empties it on the terminal too.
			m_bAnswerYes = false;
			m.InvokeFunction("resettaretable", Args());
			Assert.Contains("3:2004", m_Talk);
			Assert.Equal(1, dt.Rows.Count);
			m_bAnswerYes = true;
			m.InvokeFunction("resettaretable", Args());
			Assert.Equal(0, dt.Rows.Count);
			Assert.Equal(52, File.ReadAllBytes(Path.Combine(Terminal, "Tare.bin")).Length);

			// The logs are emptied on the terminal without being read first.
			File.WriteAllText(Path.Combine(Terminal, "Maint.csv"), "2026-12-01,10:00,calibrated,admin\n");
			m.InvokeFunction("resetmaintenancelog", Args());
			Assert.Contains("3:2006", m_Talk);
			Assert.Equal(0, new FileInfo(Path.Combine(Terminal, "Maint.csv")).Length);
		}
	}
}
