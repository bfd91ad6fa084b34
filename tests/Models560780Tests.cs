/*
 * Builds IND560 and IND780 models from a product folder's four XML files, hooks their events to
 * this class, and checks values, setup-file round trips, terminal table files and the login
 * exchange. OnSend records each outgoing string and, when m_Reply gives an answer, feeds it back
 * through m_Feed before the send returns, so a READ is answered synchronously. OnTalk records each
 * host request in m_Talk and lets TerminalFiles move files between the per-instance "work" and
 * "terminal" folders. New560 or New780 must run before Feed, because they set m_Feed to the model
 * just built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The terminal models IND560 (InSiteTerminal, 014) and IND780 (TableValueStore, 015), each made
	/// with the 4-string constructor and wired as BladeProduct wires it. The test plays the host
	/// (frmBladeMain behind BladeProduct) and the terminal.
	/// </summary>
	public class Models560780Tests : IDisposable
	{
		/// <summary>
		/// The GUID makes the folder unique per instance, so tests never share files; Dispose
		/// deletes it recursively.
		/// </summary>
		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "models560780-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept in send order; tests index it, so the login's USER must be entry 0 and PASS entry
		/// 1.
		/// </summary>
		readonly List<string> m_Sent = new List<string>();
		readonly List<string> m_Talk = new List<string>();
		/// <summary>
		/// Null means the terminal stays silent; tests swap in a reply before a READ so the value
		/// arrives during the send.
		/// </summary>
		Func<string, string> m_Reply = s => null;
		/// <summary>
		/// Points at the latest model built, so a second New560 or New780 call redirects Feed to
		/// the newer model.
		/// </summary>
		Action<byte[], int> m_Feed;

		public Models560780Tests()
		{
			Directory.CreateDirectory(Path.Combine(m_sDir, "work"));
			Directory.CreateDirectory(Path.Combine(m_sDir, "terminal"));
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		string Work { get { return Path.Combine(m_sDir, "work"); } }

		string Terminal { get { return Path.Combine(m_sDir, "terminal"); } }

		// The product folder: the soft key list and the read/write-all file.
		static readonly string Product = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "models560780");

		// The host side of OnProductTalk: 31 fetches a file from the terminal, 32 sends one
		// (frmBladeMain.GetFileToTerminal / SendFileToTerminal take five comma-separated fields).
		bool OnTalk(int iID, string sData)
		{
			m_Talk.Add(iID + ":" + sData);
			string[] f = sData.Split(',');
			// Only ids 31 and 32 need exactly five fields; message ids pass through and
			// TerminalFiles acknowledges them.
			if ((iID == 31 || iID == 32) && f.Length != 5)
				return false;
			return TerminalFiles(Terminal, iID, f);
		}

		// 31 copies the named file from the folder standing for the terminal (false when it has
		// none), 32 copies one there; f holds the five fields of OnProductTalk.
		internal static bool TerminalFiles(string sTerminal, int iID, string[] f)
		{
			if (iID == 31)
			{
				// Only the name after the last backslash is kept, so a terminal path
				// "x\y\Tare.bin" maps to Terminal\Tare.bin.
				string sSource = Path.Combine(sTerminal, f[1].Substring(f[1].LastIndexOf('\\') + 1));
				// A missing file refuses the fetch; with no Tare.bin in the terminal folder, the
				// first connected load yields zero rows.
				if (!File.Exists(sSource))
					return false;
				// Overwriting lets a repeated fetch replace the earlier working copy.
				File.Copy(sSource, Path.Combine(f[2], f[3]), true);
			}
			else if (iID == 32)
				File.Copy(Path.Combine(f[0], f[1]), Path.Combine(sTerminal, f[3].Substring(f[3].LastIndexOf('\\') + 1)), true);
			// A completed copy for 32, which takes f[0]\f[1] to the terminal under f[3]'s file
			// name, and any id other than 31 and 32 are answered true.
			return true;
		}

		// The host side of OnSendString: what the program sends to the terminal. A reply the
		// terminal gives at once is handed back as the communication side would.
		void OnSend(string sData)
		{
			m_Sent.Add(sData);
			// Feeding the reply inside the send is what lets GetCurrentValue return the terminal's
			// value in the same call.
			string sReply = m_Reply(sData);
			if (sReply != null)
				Feed(sReply);
		}

		void Feed(string sReply)
		{
			// ISO-8859-1 gives one byte per character up to 255, so '¤' goes over the wire as
			// 0xA4, as a terminal sends it.
			byte[] b = Encoding.GetEncoding("ISO-8859-1").GetBytes(sReply);
			m_Feed(b, b.Length);
		}

		InSiteTerminal New560()
		{
			string sPath = Product + @"\";
			InSiteTerminal m = new InSiteTerminal(sPath + "IND560.xml", sPath + "IND560Data.xml", sPath + "IND560Setup.xml", sPath + "IND560Reset.xml");
			m.SoftKeysXML = sPath + "TerminalAvailSoftKeys.xml";
			m.WorkingDir = Work;
			m.ReadWriteAllFile = sPath + "ReadWriteAll.xml";
			m.OnProductTalk += new InSiteTerminal.OnProductTalkHandler(OnTalk);
			m.OnSendString += new InSiteTerminal.OnSendStringToTerminal(OnSend);
			// As the host does: "code=messageId" entries become "code=text" in the chosen language.
			m.OnGetMultilingualComboValues += new InSiteTerminal.GetMultilingualComboValues(s => s.Replace("=3201", "=kg").Replace("=3202", "=lb").Replace("=3211", "=Bediener"));
			m.ProductPath = Product;
			// The lambda captures this model, not the field, so Feed reaches exactly the instance
			// returned here.
			m_Feed = (b, n) => m.ProcessDataFromTerminal(b, n);
			return m;
		}

		TableValueStore New780()
		{
			string sPath = Product + @"\";
			TableValueStore m = new TableValueStore(sPath + "IND780.xml", sPath + "IND780Data.xml", sPath + "IND780Setup.xml", sPath + "IND780Reset.xml");
			m.WorkingDir = Work;
			m.ReadWriteAllFile = sPath + "ReadWriteAll.xml";
			m.SoftKeysXML = sPath + "TerminalAvailSoftKeys.xml";
			m.OnProductTalk += new TableValueStore.OnProductTalkHandler(OnTalk);
			m.OnSendString += new TableValueStore.OnSendStringToTerminal(OnSend);
			// The IND780 list already holds text, so the replacement works on the word, not on a
			// message id.
			m.OnGetMultilingualComboValues += new TableValueStore.GetMultilingualComboValues(s => s.Replace("Operator", "Bediener"));
			m.ProductPath = Product;
			m_Feed = (b, n) => m.ProcessDataFromTerminal(b, n);
			return m;
		}

		// The user answers the login dialog: a timer finds the open frmLogin and fills it in.
		static Timer AnswerLogin(string sUser, string sPassword)
		{
			// A Windows Forms timer ticks on the UI thread's message loop, which runs while the
			// modal login dialog is open.
			Timer t = new Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					frmLogin login = f as frmLogin;
					if (login == null)
						continue;
					// Stopping before filling in the form keeps a later tick from clicking a
					// second time.
					t.Stop();
					login.cbUserName.Text = sUser;
					login.tbPassword.Text = sPassword;
					login.AcceptButton.PerformClick();
					return;
				}
			};
			t.Start();
			// Callers dispose it with using, which also stops it when no login form ever appeared.
			return t;
		}

		// --- IND560 -------------------------------------------------------------------------

		[Fact]
		public void Ind560_SetVariableThenGetCurrentValue()
		{
			InSiteTerminal m = New560();
			// True gives the stored code, false its display text: code 2 shows as kg, and after
			// setting 3 it shows as lb.
			Assert.Equal("2", m.GetCurrentValue("ce0101", true));
			Assert.Equal("kg", m.GetCurrentValue("ce0101", false));

			Assert.True(m.SetVariable("ce0101", "3"));
			Assert.Equal("3", m.GetCurrentValue("ce0101", true));
			Assert.Equal("lb", m.GetCurrentValue("ce0101", false));
			Assert.True(m.IsDataModified());
		}

		[Fact]
		public void Ind560_ValueOutOfRangeIsRefused()
		{
			InSiteTerminal m = New560();
			// 32 is refused and the default 16 stays; 31 is accepted, so 31 is the upper limit.
			Assert.False(m.SetVariable("xs0122", "32"));
			Assert.Equal("16", m.GetCurrentValue("xs0122", true));
			Assert.True(m.SetVariable("xs0122", "31"));
			Assert.Equal("31", m.GetCurrentValue("xs0122", true));
		}

		[Fact]
		public void Ind560_LocalVariableSetsItsTerminalVariable()
		{
			InSiteTerminal m = New560();
			Assert.Equal("0.5", m.GetCurrentValue("99ZR0105", true));
			Assert.True(m.SetVariable("99ZR0105", "1.5"));
			// The terminal variable holds ten times the local one: 1.5 becomes 15.
			Assert.Equal("15", m.GetCurrentValue("zr0105", true));

			Assert.True(m.SetVariable("99NA14", "1"));
			// One local value fills all six elements of na0114 and leaves na0120 untouched.
			Assert.Equal("1 1 1 1 1 1", m.GetCurrentValue("na0114", true));
			Assert.Equal("0 0 0 0 0 0", m.GetCurrentValue("na0120", true));
		}

		[Fact]
		public void Ind560_ArrayElementSetByIndex()
		{
			InSiteTerminal m = New560();
			Assert.Equal("1 0 0", m.GetCurrentValue("dc0107", true));
			// The index replaces one space-separated element and keeps the others.
			Assert.True(m.SetVariable("dc0107", 1, "15"));
			Assert.Equal("1 15 0", m.GetCurrentValue("dc0107", true));
			Assert.Equal("15", m.GetCurrentValue("dc0107", 1));
			Assert.True(m.SetVariable("dc0107", 2, "7"));
			Assert.Equal("1 15 7", m.GetCurrentValue("dc0107", true));
		}

		[Fact]
		public void Ind560_EnumValuesFromGetAllValues()
		{
			InSiteTerminal m = New560();
			Assert.Equal("1=Bediener,2=3212,3=3213,4=3214", m.GetAllValues("xu0203"));
			Assert.Equal("0=3215,1=3216,2=3217,3=3218", m.GetAllValues("99NA14"));
			// A variable with no list gives an empty string.
			Assert.Equal("", m.GetAllValues("xu1103"));
		}

		[Fact]
		public void Ind560_SetupFileRoundTrip()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			InSiteTerminal m = New560();
			m.SetVariable("ce0101", "3");
			m.SetVariable("nt0101", "127.0.0.1");
			m.SetVariable("xu0201", "anna");
			DataTable dt = null;
			Assert.True(m.LoadDataTable("TareTableList", "", ref dt));
			dt.Rows.Add(7, 2.5m, "kg", "Box A", 3, 7.5m, "2");
			m.Notes = "Line one";
			// Units is left out of the comparison below; the other six columns must survive the
			// file.
			Assert.True(m.WriteToDataXML(sFile));

			InSiteTerminal m2 = New560();
			Assert.True(m2.ReadFromDataXML(sFile));
			Assert.Equal("3", m2.GetCurrentValue("ce0101", true));
			Assert.Equal("127.0.0.1", m2.GetCurrentValue("nt0101", true));
			Assert.Equal("anna", m2.GetCurrentValue("xu0201", true));
			Assert.Equal("Line one", m2.Notes);
			DataTable dt2 = null;
			Assert.True(m2.LoadDataTable("TareTableList", "", ref dt2));
			Assert.Equal(1, dt2.Rows.Count);
			foreach (string c in new string[] { "ID", "Tare", "Description", "N", "Total", "UnitsPos" })
				Assert.Equal(dt.Rows[0][c].ToString(), dt2.Rows[0][c].ToString());
		}

		[Fact]
		public void Ind560_MissingSetupFileIsReported()
		{
			InSiteTerminal m = New560();
			// The failed read returns false and also reaches the host through OnProductTalk.
			Assert.False(m.ReadFromDataXML(Path.Combine(m_sDir, "none.xml")));
			Assert.Contains("1:1943", m_Talk);
		}

		[Fact]
		public void Ind560_LoginReadAndErrorOnSerialLink()
		{
			InSiteTerminal m = New560();
			// The serial link logs in at once on connect and frames replies with bare line feeds,
			// unlike the IND780's "\r\n".
			m.IsEthernetConnection = false;
			using (AnswerLogin("admin", "secret"))
				m.TerminalConnected = true;
			Assert.Equal(new string[] { "USER admin" }, m_Sent.ToArray());

			// "51" makes the model send PASS; "12" then completes the login and is reported to the
			// host.
			Feed("\n51\n");
			Assert.Equal("PASS secret", m_Sent[1]);
			Feed("\n12\n");
			Assert.True(m.LoginCompleted);
			Assert.Contains("12:1942", m_Talk);

			// The IND560 sends the name as given in lowercase; the IND780 test expects uppercase.
			m_Reply = s => s == "READ ce0103" ? "\r\n00R~150~\r\n" : null;
			Assert.Equal("150", m.GetCurrentValue("ce0103", true));

			Feed("\n99\n");
			Assert.Contains("12:1949", m_Talk);
		}

		[Fact]
		public void Ind560_TareTableWrittenToBinaryFileReadsBack()
		{
			InSiteTerminal m = New560();
			// Connected, LoadDataTable fetches Tare.bin through id 31; no file there gives an
			// empty grid.
			m.TerminalConnected = true;
			DataTable dt = null;
			m.LoadDataTable("TareTableList", "", ref dt);
			Assert.Equal(0, dt.Rows.Count);
			// The grid holds the terminal's code 0x14 for '¤'; the file holds '¤'.
			dt.Rows.Add(1, 2.5m, "kg", "Box \u0014 1", 4, 10m, "2");
			dt.Rows.Add(2, 0.125m, "lb", "Lid", 0, 0m, "3");
			m.UpdateTable("TareTableList");

			byte[] file = File.ReadAllBytes(Path.Combine(Terminal, "Tare.bin"));
			// Two rows plus one trailing record, each 52 bytes: 3 × 52 = 156.
			Assert.Equal(3 * 52, file.Length);
			// "Box " is four characters, so '¤' sits at index 4 of a description starting at byte
			// 16 of the first record: byte 20.
			Assert.Equal(0xA4, file[16 + 4]);
			// The working copy is removed once sent, so only the terminal folder holds the table.
			Assert.False(File.Exists(Path.Combine(Work, "Tare.bin")));

			InSiteTerminal m2 = New560();
			m2.TerminalConnected = true;
			DataTable dt2 = null;
			Assert.True(m2.LoadDataTable("TareTableList", "", ref dt2));
			Assert.Equal(2, dt2.Rows.Count);
			for (int i = 0; i < 2; i++)
				foreach (string c in new string[] { "ID", "Tare", "Units", "Description", "N", "Total", "UnitsPos" })
					Assert.Equal(dt.Rows[i][c].ToString(), dt2.Rows[i][c].ToString());
		}

		[Fact]
		public void Ind560_LongTareDescriptionIsCutToItsField()
		{
			InSiteTerminal m = New560();
			m.TerminalConnected = true;
			DataTable dt = null;
			m.LoadDataTable("TareTableList", "", ref dt);
			// The description is 32 characters; the file still has 3 × 52 bytes, so a long text
			// never widens a record.
			dt.Rows.Add(1, 2.5m, "kg", "Box of thirty-two characters ...", 4, 10m, "2");
			dt.Rows.Add(2, 0.125m, "lb", "Lid", 0, 0m, "3");
			m.UpdateTable("TareTableList");
			Assert.Equal(3 * 52, File.ReadAllBytes(Path.Combine(Terminal, "Tare.bin")).Length);
		}

		// --- IND780 -------------------------------------------------------------------------

		[Fact]
		public void Ind780_SetVariableThenGetCurrentValue()
		{
			TableValueStore m = New780();
			Assert.Equal("kg", m.GetCurrentValue("ce0101", false));
			Assert.True(m.SetVariable("ce0101", "4"));
			Assert.Equal("4", m.GetCurrentValue("ce0101", true));
			Assert.Equal("t", m.GetCurrentValue("ce0101", false));
		}

		[Fact]
		public void Ind780_ArrayElementSetByIndex()
		{
			TableValueStore m = New780();
			Assert.True(m.SetVariable("dc0107", 1, "15"));
			// Unset IND780 elements start at 0, where the IND560 default is "1 0 0".
			Assert.Equal("0 15 0", m.GetCurrentValue("dc0107", true));
			Assert.True(m.SetVariable("dc0107", 0, "99"));
			Assert.Equal("99 15 0", m.GetCurrentValue("dc0107", true));
			Assert.Equal("15", m.GetCurrentValue("dc0107", 1));
			// A value with fewer elements than the terminal length has nothing past its end.
			Assert.True(m.SetVariable("dc0107", "7 8"));
			Assert.Equal("", m.GetCurrentValue("dc0107", 2));
		}

		[Fact]
		public void Ind780_EnumValuesFromGetAllValues()
		{
			TableValueStore m = New780();
			Assert.Equal("1=OIML,2=USA,3=Canada,4=None", m.GetAllValues("99APPROVAL"));
		}

		[Fact]
		public void Ind780_SetupFileRoundTrip()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			TableValueStore m = New780();
			m.SetVariable("ce0101", "1");
			m.SetVariable("99ZR0105", "2.5");
			DataTable dt = null;
			Assert.True(m.LoadDataTable("TareTableList", "", ref dt));
			// IND780 tare rows take six values, here given as strings.
			dt.Rows.Add("3", "2.5", "kg", "Pail", 2, "5");
			DataTable cal = null;
			Assert.True(m.LoadDataTable("CalibrationTestList1", "", ref cal));
			cal.Rows.Add("1", "10", "0.1", "Load 10 kg, then press OK");
			cal.Rows.Add("2", "20", "0.1", "");
			m.Notes = "Note";
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = New780();
			Assert.True(m2.ReadFromDataXML(sFile));
			Assert.Equal("1", m2.GetCurrentValue("ce0101", true));
			// As on the IND560, the terminal variable holds ten times the local value: 2.5 becomes
			// 25.
			Assert.Equal("25", m2.GetCurrentValue("zr0105", true));
			Assert.Equal("Note", m2.Notes);
			DataTable dt2 = null;
			Assert.True(m2.LoadDataTable("TareTableList", "", ref dt2));
			Assert.Equal(1, dt2.Rows.Count);
			foreach (DataColumn c in dt.Columns)
				Assert.Equal(dt.Rows[0][c.ColumnName].ToString(), dt2.Rows[0][c.ColumnName].ToString());
			Assert.True(m2.LoadDataTable("CalibrationTestList1", "", ref cal));
			// The prompts survive the file, the empty one included.
			Assert.Equal(new object[] { "Load 10 kg, then press OK", "" }, new object[] { cal.Rows[0]["Prompt"], cal.Rows[1]["Prompt"] });
		}

		[Fact]
		public void Ind780_TareTableFromTerminalAndBack()
		{
			// The product folder's copy stands for the terminal's table and serves as the expected
			// text after the write-back.
			string sOriginal = File.ReadAllText(Path.Combine(Product, "Standard_a1.csv"));
			File.WriteAllText(Path.Combine(Terminal, "Standard_a1.csv"), sOriginal);
			TableValueStore m = New780();
			m.TerminalConnected = true;
			DataTable dt = null;
			Assert.True(m.LoadDataTable("TareTableList", "", ref dt));
			Assert.Equal(2, dt.Rows.Count);
			Assert.Equal("Crate ¤ 4", dt.Rows[1]["Description"]);

			// Deleting the terminal's copy proves UpdateTable sends a new file through id 32
			// rather than leaving the old one.
			File.Delete(Path.Combine(Terminal, "Standard_a1.csv"));
			m.UpdateTable("TareTableList");
			Assert.Equal(sOriginal, File.ReadAllText(Path.Combine(Terminal, "Standard_a1.csv")));
		}

		[Fact]
		public void Ind780_LoginReadAndError()
		{
			TableValueStore m = New780();
			// The IND780 connects first and starts the login only when the terminal sends "53
			// User".
			m.TerminalConnected = true;
			using (AnswerLogin("admin", "secret"))
				Feed("53 User\r\n");
			Assert.Equal(new string[] { "USER admin" }, m_Sent.ToArray());
			Feed("51\r\n");
			Assert.Equal("PASS secret", m_Sent[1]);
			Feed("12\r\n");
			Assert.True(m.LoginCompleted);

			m_Reply = s => s == "READ CE0103" ? "00R~150~\r\n" : null;
			Assert.Equal("150", m.GetCurrentValue("ce0103", true));

			Feed("99\r\n");
			// IND780 errors reach the host as text through id 11; the IND560 sends message ids
			// through id 12.
			Assert.Contains("11:Error! Read/Write error", m_Talk);

			// A chunk of line breaks only is ignored; a lone line feed before a reply is skipped.
			Feed("\r\n");
			Feed("\n81\r\n");
			Assert.Contains("11:Error! Parameter syntax error", m_Talk);
		}
	}
}
