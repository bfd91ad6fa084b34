/*
 * Checks the configuration tool's main window against the shipped data beside the test host. The
 * first test lists the products and loads each product's first-tab form and a default value. It
 * then checks that closing the window stores the last product in the encrypted BLADE.XML. Keep
 * snapshots the files that closing rewrites, and a finally block writes them back. A nested
 * FtpServer runs a Python pyftpdlib process on a free loopback port so the FTPClient tests can
 * upload, download and fail to log in. The last test checks the rows the header/footer selector
 * writes to its format table on OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Blade;
using InsiteSecurity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The configuration tool: its start with the shipped data beside it, and its FTP client
	/// against a loopback FTP server.
	/// </summary>
	public class ConfigToolTests
	{
		static string Beside(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

		static T Field<T>(object o, string name)
		{
			// Finds the field whether public or not; an unknown name makes GetField return null,
			// so the call fails with a NullReferenceException instead of returning a default.
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		}

		/// <summary>The files the program rewrites on exit, restored afterwards.</summary>
		static Dictionary<string, byte[]> Keep()
		{
			Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
			// The files are read as raw bytes so the restore writes back exactly what was there; a
			// missing file throws here, before the window is created.
			kept[Beside("BLADE.XML")] = File.ReadAllBytes(Beside("BLADE.XML"));
			foreach (string model in new string[] { "IND130", "IND310", "IND560", "IND780" })
			{
				string file = Beside(Path.Combine(model, model + ".xml"));
				kept[file] = File.ReadAllBytes(file);
			}
			return kept;
		}

		[Fact]
		public void StartListsTheModelsLoadsEachTreeAndFormAndExitStoresTheProduct()
		{
			Dictionary<string, byte[]> kept = Keep();
			try
			{
				frmBladeMain main = new frmBladeMain();
				// The program's folder comes from argument 0, here the test host's.
				main.GetType().GetField("m_sCurrentDir", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(main, AppDomain.CurrentDomain.BaseDirectory);
				// Show raises the form's Load, and DoEvents pumps the pending messages so the
				// product list is filled before it is read.
				main.Show();
				Application.DoEvents();
				ComboBox products = Field<ComboBox>(main, "m_cbProduct");
				FenneTecView tree = Field<FenneTecView>(main, "m_ctrlBladeTree");
				// The items are compared in order, so the product list must hold exactly these
				// four models in this sequence.
				Assert.Equal(new object[] { "IND130", "IND310", "IND560", "IND780" }, new List<object>(System.Linq.Enumerable.Cast<object>(products.Items)).ToArray());

				// A form of each model's first tab, and one of its values: the model's default.
				string[,] expected = { { "Capacity.xml", "XUNIT1", "00" }, { "Scales.xml", "CS0102", "60" },
				                       { "Capacity.xml", "99ce0105", "0.02" }, { "Capacity.xml", "ce0103", "60 kg" } };
				// Row i of expected belongs to product i and holds the form file, a control id and
				// its default; for example, row 0 expects IND130's Capacity.xml to show "00" in
				// XUNIT1.
				for (int i = 0; i < products.Items.Count; i++)
				{
					// Setting SelectedIndex raises the selection change, and DoEvents lets the
					// product switch finish before m_clProduct is checked.
					products.SelectedIndex = i;
					Application.DoEvents();
					Assert.Equal(products.Items[i].ToString(), main.m_clProduct.ProductName);
					// GetSetupTreeFieldInfo(0) yields the rows of the first tab, and one row's
					// FormName must be the expected file.
					Assert.Contains(expected[i, 0], System.Linq.Enumerable.Select(tree.GetSetupTreeFieldInfo(0), row => row["FormName"]));
					Assert.True(main.m_ctrlForm.LoadForm(expected[i, 0], ""));
					Application.DoEvents();
					Assert.Equal(expected[i, 2], main.m_ctrlForm.GetControlValue(expected[i, 1]));
					main.m_ctrlForm.UnLoadForm(false);
				}

				// Closing runs the exit path that writes BLADE.XML; the loop ended on index 3, so
				// the stored LastProduct must be IND780.
				main.Close();
				DataSet blade = new DataSet();
				Assert.True(SecurityUtils.DecryptFile(blade, Beside("BLADE.XML")));
				Assert.Equal("IND780", blade.Tables["ConfigLastSession"].Rows[0]["LastProduct"]);
			}
			finally
			{
				// The restore runs even when an assertion fails, so the next test starts from the
				// shipped files.
				foreach (KeyValuePair<string, byte[]> file in kept)
					File.WriteAllBytes(file.Key, file.Value);
			}
		}

		/// <summary>
		/// Debian's pyftpdlib serving a temporary folder on 127.0.0.1 with one account.
		/// </summary>
		class FtpServer : IDisposable
		{
			/// <summary>
			/// A random name under the temp folder gives each server its own root, which Dispose
			/// deletes with everything in it.
			/// </summary>
			public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			public readonly int Port;
			readonly Process m_Process;

			public FtpServer()
			{
				// The login folder gets a subfolder "gen:" so the client has a device-style folder
				// to change into.
				Directory.CreateDirectory(Path.Combine(Root, "gen:"));
				// Binding port 0 lets the system pick a free port; the listener is stopped so the
				// Python server can bind the same port.
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				// auth_failed_timeout = 0 makes pyftpdlib answer a refused login without its usual
				// delay.
				string script = "from pyftpdlib.authorizers import DummyAuthorizer\n" +
				                "from pyftpdlib.handlers import FTPHandler\n" +
				                "from pyftpdlib.servers import FTPServer\n" +
				                "a = DummyAuthorizer(); a.add_user('admin', 'secret', '" + Root + "', perm='elradfmw')\n" +
				                "FTPHandler.authorizer = a; FTPHandler.auth_failed_timeout = 0\n" +
				                "FTPServer(('127.0.0.1', " + Port + "), FTPHandler).serve_forever()\n";
				string file = Path.Combine(Root, "server.py");
				File.WriteAllText(file, script);
				// Standard error is redirected and drained by an empty handler so the server's
				// logging cannot fill the pipe and block the process.
				m_Process = Process.Start(new ProcessStartInfo("/usr/bin/python3", file) { UseShellExecute = false, RedirectStandardError = true });
				m_Process.ErrorDataReceived += delegate { };
				m_Process.BeginErrorReadLine();
				// Polls up to 100 times, 100 ms apart (about 10 s), until a connection succeeds;
				// if none does, the constructor still returns and the failure shows up at login.
				for (int i = 0; i < 100; i++)
				{
					try { new TcpClient("127.0.0.1", Port).Close(); return; }
					catch (SocketException) { Thread.Sleep(100); }
				}
			}

			public FTPClient Client(string password)
			{
				FTPClient client = new FTPClient();
				client.FTPServer = "127.0.0.1";
				client.FTPPort = Port;
				client.FTPUsername = "admin";
				client.FTPPassword = password;
				client.FTPTimeout = 10;
				return client;
			}

			public void Dispose()
			{
				// WaitForExit makes sure the process has ended before its root folder is deleted
				// recursively.
				m_Process.Kill();
				m_Process.WaitForExit();
				Directory.Delete(Root, true);
			}
		}

		[Fact]
		public void FtpClientSendsAndFetchesAFileInTheTerminalsFolder()
		{
			using (FtpServer server = new FtpServer())
			{
				string local = Path.Combine(server.Root, "Tare.csv");
				File.WriteAllText(local, "1,10.5,kg,Crate\r\n");
				FTPClient client = server.Client("secret");
				string error;
				Assert.True(client.FTPLogin(out error));
				// After changing into gen:, the relative name "Tare.csv" lands in gen:/Tare.csv,
				// which the assertion reads straight from disk.
				client.FTPChangeDir("gen:");
				client.FTPUpload(local, "Tare.csv");
				client.FTPClose();
				Assert.Equal("1,10.5,kg,Crate\r\n", File.ReadAllText(Path.Combine(server.Root, "gen:", "Tare.csv")));

				// A remote name with the terminal's device prefix, from the login folder.
				string back = Path.Combine(server.Root, "back.csv");
				Assert.True(client.FTPLogin(out error));
				client.FTPDownload(@"gen:\Tare.csv", back);
				client.FTPClose();
				Assert.Equal("1,10.5,kg,Crate\r\n", File.ReadAllText(back));
			}
		}

		[Fact]
		public void FtpClientReportsARefusedLoginAndAMissingFolder()
		{
			using (FtpServer server = new FtpServer())
			{
				string error;
				Assert.False(server.Client("wrong").FTPLogin(out error));
				// 530 is the FTP reply for a login that was not accepted, and it must appear in
				// the error text.
				Assert.Contains("530", error);

				FTPClient client = server.Client("secret");
				Assert.True(client.FTPLogin(out error));
				// A folder the server does not have reaches the test as a WebException, not as a
				// false result.
				Assert.Throws<WebException>(() => client.FTPChangeDir("flash:"));
				client.FTPClose();
			}
		}

		/// <summary>
		/// View › Header/Footer › Customize: OK writes each section's runs as rows of the format;
		/// text keeps its '&' and brackets, a tag is a row of its own, and a one-character
		/// section is written too.
		/// </summary>
		[Fact]
		public void HeaderSectionsAreWrittenAsTyped()
		{
			DataTable table = new DataTable();
			foreach (string column in new string[] { "ID", "Justification", "Type", "Data", "FontName", "FontSize", "Bold", "Italic", "Underline", "Strikeout" })
				table.Columns.Add(column);
			using (HeadFootSelector selector = new HeadFootSelector())
			{
				// The selector pulls its target table, the active format index and an after-update
				// callback through these three delegates.
				selector.GetCurrentTable += () => table;
				selector.GetActiveFormatIndex += () => 1;
				selector.UpdateFormatInfo += () => { };
				Font font = new Font("Arial", 10);
				// The left section mixes plain text containing '&' and brackets with a tag, the
				// center section is a tag alone, and the right section is one character.
				selector.UpdateSection(HeaderFooterConst.SECTION_TYPE.LEFT_SECTION, "R&D [1] &[Page]", font);
				selector.UpdateSection(HeaderFooterConst.SECTION_TYPE.CENTER_SECTION, "&[Date]", font);
				selector.UpdateSection(HeaderFooterConst.SECTION_TYPE.RIGHT_SECTION, "X", font);
				selector.Show();
				Application.DoEvents();
				// button1 is the dialog's OK button, which writes the sections into the table.
				Field<Button>(selector, "button1").PerformClick();
			}
			// Rows appear in section order (left, center, right), and a run of text is split from
			// the tag that follows it.
			Assert.Equal(new string[] { "TEXT:R&D [1] ", "TAG:&[Page]", "TAG:&[Date]", "TEXT:X" }, table.Rows.Cast<DataRow>().Select(r => r["Type"] + ":" + r["Data"]).ToArray());
		}
	}
}
