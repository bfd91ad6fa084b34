/*
 * These tests build IND130 and TerminalDataManager models from the definition, data, bcf and reset
 * files in the test data folder. They check values set offline and round trips through a setup
 * file, then drive the connected paths through fake terminals. Terminal130 hooks OnProductTalk and
 * Terminal310 hooks OnSendBytes, and each answers inside the event by calling the model's
 * ProcessDataFromTerminal, so a test can check the fake's records right after the call that
 * talked. Dialogs opened while connecting are handled by a polling timer, so WhenDialogOpens,
 * AnswerMessageBox or LoginAs must be set up before TerminalConnected is set to true.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The terminal models IND130 and IND310 (TerminalDataManager), made as BladeProduct
	/// makes them, with a simulated terminal behind their events.
	/// </summary>
	public class Models130310Tests
	{
		/// <summary>
		/// Resolves names under data/models130310 beside the test assembly, so these files must be
		/// copied to the output folder.
		/// </summary>
		static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "models130310", name); }

		/// <summary>
		/// Internal so other test classes can build the same model; the four files are passed as
		/// definition, data, bcf and reset, in that order.
		/// </summary>
		internal static IND130 New130()
		{
			return new IND130(Data("IND130.xml"), Data("IND130Data.xml"), Data("IND130.bcf"), Data("IND130Reset.xml"));
		}

		internal static TerminalDataManager New310()
		{
			return new TerminalDataManager(Data("IND310.xml"), Data("IND310Data.xml"), Data("IND310.bcf"), Data("IND310Reset.xml"));
		}

		/// <summary>
		/// Acts on the next dialog the code opens: a WinForms timer ticks inside the dialog's modal
		/// loop and hands each open form to act until it returns true.
		/// </summary>
		static void WhenDialogOpens(Func<Form, bool> act)
		{
			// This is the WinForms timer, whose Tick runs from the UI message loop, so it still
			// fires while a modal dialog runs its own loop and blocks the calling test.
			Timer timer = new Timer();
			// The open forms are polled every 50 ms; if no form ever satisfies act, the timer
			// keeps ticking and is never disposed.
			timer.Interval = 50;
			timer.Tick += delegate
			{
				// OpenForms is copied first because act may close a form, which would change the
				// collection while it is being enumerated.
				foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
				{
					if (form.Visible && act(form))
					{
						// The timer is stopped on the first success, so a later dialog in the same
						// test needs its own WhenDialogOpens call.
						timer.Stop();
						timer.Dispose();
						return;
					}
				}
			};
			timer.Start();
		}

		static void AnswerMessageBox(string button)
		{
			WhenDialogOpens(form =>
			{
				foreach (Control control in form.Controls)
				{
					// Removes the ampersand mnemonic marker, so "Yes" matches a button captioned
					// "&Yes".
					if (control is Button && control.Text.Replace("&", "") == button)
					{
						((Button)control).PerformClick();
						return true;
					}
				}
				return false;
			});
		}

		/// <summary>
		/// The IND130 behind OnProductTalk(21): acknowledges TE, TX and (twice) EW, answers RI with
		/// the service switch and ER with its memory as hex, all framed STX ... ETX.
		/// </summary>
		internal class Terminal130
		{
			/// <summary>
			/// Every command the model sends on talk ID 21 is recorded in order, without its reply,
			/// so tests can compare whole exchanges.
			/// </summary>
			public readonly List<string> Sent = new List<string>();
			public readonly byte[] Memory;
			readonly IND130 m_Model;

			public Terminal130(IND130 model)
			{
				string hex = File.ReadAllText(Data("IND130Memory.txt")).Trim();
				// Two hex characters make one byte, so "0A1B" gives two bytes; an odd trailing
				// character is dropped by the integer division.
				Memory = new byte[hex.Length / 2];
				for (int i = 0; i < Memory.Length; i++)
					Memory[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
				m_Model = model;
				model.OnProductTalk += Talk;
			}

			bool Talk(int iID, string sData)
			{
				// Other talk IDs are accepted and not recorded.
				if (iID != 21)
					return true;
				Sent.Add(sData);
				int comma = sData.IndexOf(',');
				// The first two characters choose the command, and the text after the comma holds
				// the count (ER) or the bytes (EW).
				switch (sData.Substring(0, 2))
				{
					case "RI":
						Reply("\x02" + "1" + "\x03");
						break;
					case "ER":
						// For "ER00,10" the address is 0x00 and the count 0x10, so 16 bytes go
						// back as 32 hex digits once BitConverter's dashes are removed.
						int address = Convert.ToInt32(sData.Substring(2, comma - 2), 16);
						int count = Convert.ToInt32(sData.Substring(comma + 1), 16);
						Reply("\x02" + BitConverter.ToString(Memory, address, count).Replace("-", "") + "\x03");
						break;
					case "EW":
						// For "EW0D,35" the address is 13 and the single byte 0x35 is stored at
						// Memory[13], which the connected-change test checks.
						address = Convert.ToInt32(sData.Substring(2, comma - 2), 16);
						for (int i = comma + 1; i < sData.Length; i += 2)
							Memory[address++] = Convert.ToByte(sData.Substring(i, 2), 16);
						Reply("\x06\x06");
						break;
					default:
						// TE, TX and any other command get a single ACK.
						Reply("\x06");
						break;
				}
				return true;
			}

			void Reply(string s)
			{
				byte[] reply = Encoding.ASCII.GetBytes(s);
				m_Model.ProcessDataFromTerminal(reply, reply.Length);
			}
		}

		/// <summary>
		/// The IND310 behind OnSendBytes: answers reads from its store, stores writes, and answers
		/// SWITCH with SWITCH_ON, in the reply frame ProcessDataFromTerminal reads.
		/// </summary>
		internal class Terminal310
		{
			/// <summary>
			/// Each packet is kept as the array the model passed, so a model that reuses its buffer
			/// would change earlier entries.
			/// </summary>
			public readonly List<byte[]> Packets = new List<byte[]>();
			/// <summary>
			/// Keys are upper-case six-character IDs, seeded from the Variable rows of
			/// IND310Terminal.xml; writes replace entries.
			/// </summary>
			public readonly Dictionary<string, string> Store = new Dictionary<string, string>();
			readonly TerminalDataManager m_Model;

			public Terminal310(TerminalDataManager model)
			{
				DataSet ds = new DataSet();
				ds.ReadXml(Data("IND310Terminal.xml"));
				foreach (DataRow row in ds.Tables["Variable"].Rows)
					Store[(string)row["ID"]] = (string)row["Value"];
				m_Model = model;
				// Talk calls are accepted and ignored, so only OnSendBytes carries terminal
				// traffic.
				model.OnProductTalk += (iID, sData) => true;
				model.OnSendBytes += Receive;
			}

			void Receive(byte[] packet, int iLen)
			{
				Packets.Add(packet);
				// Skips the nine header bytes (five FF, STX, length, target, command) and the
				// final checksum; for the 17-byte write of CS0103 this leaves "CS01032".
				string data = Encoding.ASCII.GetString(packet, 9, iLen - 10);
				// Upper-casing lets a lower-case ID such as "pt0102" find its stored value.
				string id = data.Substring(0, 6).ToUpper();
				string value;
				// Byte 8 is the command byte: 2 stores the text after the ID and answers with an
				// empty value, and 1 is a read.
				if (packet[8] == 2)
				{
					Store[id] = data.Substring(6);
					value = "";
				}
				else if (id == "SWITCH")
					value = "SWITCH_ON";
				else if (!Store.TryGetValue(id, out value))
					value = "";
				// ISO-8859-1 maps each char to the byte with the same value, so the length char
				// survives above 127 where ASCII would give '?'; a value "150" gives length byte
				// 11 and a 15-byte reply.
				byte[] reply = Encoding.GetEncoding("ISO-8859-1").GetBytes("\xFF\x02" + (char)(8 + value.Length) + "\x01\x01" + id + value + "\0");
				m_Model.ProcessDataFromTerminal(reply, reply.Length);
			}
		}

		internal static void LoginAs(string password)
		{
			WhenDialogOpens(form =>
			{
				frmLogin login = form as frmLogin;
				// Other forms return false, so the timer keeps waiting for the login form.
				if (login == null)
					return false;
				login.tbPassword.Text = password;
				login.AcceptButton.PerformClick();
				return true;
			});
		}

		[Fact]
		public void Ind130ValueSetReadsBackAndEnumListsItsValues()
		{
			IND130 model = New130();
			Assert.True(model.SetVariable("XSETPT1", "12.5"));
			// The stored value comes back formatted to two decimals.
			Assert.Equal("12.50", model.GetCurrentValue("XSETPT1", true));

			model.SetVariable("XUNIT1", "01");
			Assert.Equal("01", model.GetCurrentValue("XUNIT1", true));
			// Passing false gives the enum's text instead of its code.
			Assert.Equal("lb", model.GetCurrentValue("XUNIT1", false));
			Assert.Equal("00=kg,01=lb,10=g", model.GetAllValues("XUNIT1"));
		}

		[Fact]
		public void Ind130SetupFileRoundTrip()
		{
			string[] labels = { "XSETPT1", "XRACK_ADDR", "XFINE01", "XFSPAN1", "XCORNER", "XUNIT1" };
			IND130 model = New130();
			model.SetVariable("XSETPT1", "12.5");
			model.SetVariable("XRACK_ADDR", "42");
			model.SetVariable("XFINE01", "-2");
			model.SetVariable("XFSPAN1", "0.75");
			model.SetVariable("XCORNER", "2.5");
			model.SetVariable("XUNIT1", "10");
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(model.WriteToDataXML(file));
				IND130 back = New130();
				Assert.True(back.ReadFromDataXML(file));
				foreach (string label in labels)
					Assert.Equal(model.GetCurrentValue(label, true), back.GetCurrentValue(label, true));
				// "42" reads back padded to three digits.
				Assert.Equal("042", back.GetCurrentValue("XRACK_ADDR", true));
				Assert.Equal("g", back.GetCurrentValue("XUNIT1", false));
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void Ind130ReadAllSendsMemoryReadAndDecodesTheReply()
		{
			IND130 model = New130();
			Terminal130 terminal = new Terminal130(model);
			// The prompt appears during the TerminalConnected assignment, so the answer must be
			// armed first.
			AnswerMessageBox("Yes");        // "Read Data From Terminal ?"
			model.TerminalConnected = true;

			// Connecting with a read wraps one 16-byte memory read between TE and TX, after the RI
			// service-switch query.
			Assert.Equal(new[] { "TE", "RI", "ER00,10", "TX" }, terminal.Sent);
			Assert.Equal("123.45", model.GetCurrentValue("XSETPT1", true));      // BCD weight at 0.01
			Assert.Equal("123", model.GetCurrentValue("XRACK_ADDR", true));     // 12-bit BCD
			Assert.Equal("-2", model.GetCurrentValue("XFINE01", true));          // signed 24 bits
			Assert.Equal("0.7500000", model.GetCurrentValue("XFSPAN1", true));   // 2^23 fixed point
			Assert.Equal("2.5", model.GetCurrentValue("XCORNER", true));         // nibble byte
			Assert.Equal("7", model.GetCurrentValue("XFILTER1", true));
			Assert.Equal("lb", model.GetCurrentValue("XEXP1Unit", true));
			Assert.Equal("100", model.GetCurrentValue("MaxCellWeight", true));  // 5000 x 0.02
		}

		[Fact]
		public void Ind130ConnectedChangeWritesOnlyTheChangedByte()
		{
			IND130 model = New130();
			Terminal130 terminal = new Terminal130(model);
			// Answering "No" skips the read, so connecting sends nothing.
			AnswerMessageBox("No");
			model.TerminalConnected = true;
			Assert.Empty(terminal.Sent);

			model.SetVariable("XCORNER", "3.5");
			// A later change opens its own exchange and writes only byte 0D; 3.5 is stored as the
			// nibbles 3 and 5.
			Assert.Equal(new[] { "TE", "RI", "EW0D,35", "TX" }, terminal.Sent);
			Assert.Equal(0x35, terminal.Memory[13]);
		}

		[Fact]
		public void Ind310ValueSetReadsBackAndEnumListsItsValues()
		{
			TerminalDataManager model = New310();
			Assert.True(model.SetVariable("CS0102", "75"));
			Assert.Equal("75", model.GetCurrentValue("CS0102", true));

			Assert.True(model.SetVariable("CS0103", "2"));
			Assert.Equal("lb", model.GetCurrentValue("CS0103", false));
			Assert.Equal("1=kg,2=lb,3=g", model.GetAllValues("CS0103"));

			Assert.True(model.SetVariable("XU0301", "clerk"));      // a "[XX]" row, site 03
			Assert.Equal("clerk", model.GetCurrentValue("xu0301", true));
			Assert.False(model.SetVariable("XU2101", "nobody"));   // past the group's 20 instances
		}

		[Fact]
		public void Ind310SetupFileRoundTrip()
		{
			TerminalDataManager model = New310();
			model.SetVariable("CS0102", "75");
			model.SetVariable("CS0103", "3");
			model.SetVariable("XU0201", "clerk");
			model.Notes = "Line 1";
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(model.WriteToDataXML(file));
				TerminalDataManager back = New310();
				Assert.True(back.ReadFromDataXML(file));
				Assert.Equal("75", back.GetCurrentValue("CS0102", true));
				Assert.Equal("g", back.GetCurrentValue("CS0103", false));
				Assert.Equal("clerk", back.GetCurrentValue("XU0201", true));
				Assert.Equal("Line 1", back.Notes);
				// A freshly read file leaves the model marked unmodified.
				Assert.False(back.IsDataModified());
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void Ind310ConnectedWriteAndReadGoOutAsPacketsAndTheReplySetsTheValue()
		{
			TerminalDataManager model = New310();
			Terminal310 terminal = new Terminal310(model);
			LoginAs("SECRET");              // the password is compared without case
			model.TerminalConnected = true;
			Assert.True(model.LoginCompleted);
			// The user name is taken from the login whose password matched.
			Assert.Equal("admin", model.m_sUserName);

			// Clears the login traffic, so Packets[0] is the first packet caused by SetVariable.
			terminal.Packets.Clear();
			Assert.True(model.SetVariable("CS0103", "2"));
			// After writing CS0103 the model reads CS0102, as the second packet shows, and "150"
			// comes from the fake's seeded store.
			Assert.Equal("150", model.GetCurrentValue("CS0102", true));

			// FF x5, STX, length (data + 2), target 01, 2 = write / 1 = read, id and value, checksum
			Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x02, 0x09, 0x01, 0x02,
				(byte)'C', (byte)'S', (byte)'0', (byte)'1', (byte)'0', (byte)'3', (byte)'2', 0x68 }, terminal.Packets[0]);
			Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x02, 0x08, 0x01, 0x01,
				(byte)'C', (byte)'S', (byte)'0', (byte)'1', (byte)'0', (byte)'2', 0x9D }, terminal.Packets[1]);
			Assert.Equal(2, terminal.Packets.Count);
			Assert.Equal("2", terminal.Store["CS0103"]);
		}

		[Fact]
		public void Ind310LoginWithAWrongPasswordAfterAGoodOneIsNotCompleted()
		{
			TerminalDataManager model = New310();
			new Terminal310(model);
			LoginAs("secret");
			model.TerminalConnected = true;
			Assert.True(model.LoginCompleted);
			// Disconnecting and reconnecting logs in again, and an earlier good login is not
			// carried over.
			model.TerminalConnected = false;
			LoginAs("wrong");
			model.TerminalConnected = true;
			Assert.False(model.LoginCompleted);
		}

		[Fact]
		public void Ind310ArrayElementSetByIndexKeepsTheOtherElements()
		{
			TerminalDataManager model = New310();
			Assert.True(model.SetVariable("CX0101", 0, "8388608"));
			Assert.True(model.SetVariable("CX0101", 1, "4194304"));
			// The elements are joined with a single space when read as one value.
			Assert.Equal("8388608 4194304", model.GetCurrentValue("CX0101", true));
			Assert.Equal("4194304", model.GetCurrentValue("CX0101", 1));
			Assert.False(model.SetVariable("CX0101", 2, "1"));     // there is no third element
			Assert.Equal("8388608 4194304", model.GetCurrentValue("CX0101", true));
		}

		[Fact]
		public void Ind310LocalSettingWrittenTwiceSetsItsTerminalVariables()
		{
			TerminalDataManager model = New310();
			model.SetVariable("9901AZ", "1");
			model.SetVariable("9901AZ", "2");
			Assert.Equal("2", model.GetCurrentValue("9901AZ", true));
			// After the second write, both ZR0108 and ZR0109 are expected to be 1.
			Assert.Equal("1", model.GetCurrentValue("ZR0108", true));
			Assert.Equal("1", model.GetCurrentValue("ZR0109", true));
		}

		[Fact]
		public void Ind310ConnectionRowsEditedAndWrittenBackToThePortVariables()
		{
			TerminalDataManager model = New310();
			DataTable table = null;
			Assert.True(model.LoadDataTable("ConnectionsList", "", ref table));
			Assert.Equal(2, table.Rows.Count);      // SU0138 = 5: assignments 1 and 3 on COM1
			Assert.Equal("COM1", table.Rows[1]["Port"]);
			Assert.Equal("Host Interface", table.Rows[1]["Assignment"]);

			Assert.True(model.InvokeFunction("AddNewRecord", new StringCollection { "2", "2" }));
			model.InvokeFunction("DeleteTableRow", new StringCollection { "0" });
			model.UpdateTable("");
			// The expected numbers fit one bit per assignment: assignments 1 and 3 give 1 + 4 = 5;
			// deleting row 0 leaves 3 on COM1 for 4, and assignment 2 on the second port gives 2.
			Assert.Equal("4", model.GetCurrentValue("SU0138", true));
			Assert.Equal("2", model.GetCurrentValue("SU0139", true));
		}
	}
}
