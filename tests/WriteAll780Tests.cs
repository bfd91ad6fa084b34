using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// IND780 (TableValueStore) Terminal Write all, as BladeProduct drives it: a saved setup file is
	/// written to a connected terminal through the product folder's reset list.
	/// </summary>
	public class WriteAll780Tests : IDisposable
	{
		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "writeall780-" + Guid.NewGuid().ToString("N"));
		readonly List<string> m_Sent = new List<string>();

		public WriteAll780Tests()
		{
			Directory.CreateDirectory(m_sDir);
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		TableValueStore New780()
		{
			string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "writeall780") + @"\";
			TableValueStore m = new TableValueStore(sPath + "IND780.xml", sPath + "IND780Data.xml", sPath + "IND780Setup.xml", sPath + "IND780Reset.xml");
			m.WorkingDir = m_sDir;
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

		[Fact]
		public void Ind780_WriteAllSendsTheFilesValues()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			TableValueStore m = New780();
			Assert.True(m.SetVariable("ce0103", "150"));
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = New780();
			m2.TerminalConnected = true;
			m2.WriteAllToTerminal(sFile);
			// The file's value is sent although reading the file already stored it; a variable the
			// file lacks is sent at its default.
			Assert.Contains("WRITE CE0103 150", m_Sent);
			Assert.Contains("WRITE CE0104 0.02", m_Sent);
		}

		[Fact]
		public void Ind780_WriteAllSendsAWeightWithoutItsUnit()
		{
			string sFile = Path.Combine(m_sDir, "setup.xml");
			TableValueStore m = New780();
			// The capacity form's weight control hands its value over with the unit.
			Assert.True(m.SetVariable("ce0103", "999 kg"));
			Assert.Equal("999", m.GetCurrentValue("ce0103", true));
			Assert.True(m.WriteToDataXML(sFile));

			TableValueStore m2 = New780();
			m2.TerminalConnected = true;
			m2.WriteAllToTerminal(sFile);
			Assert.Contains("WRITE CE0103 999", m_Sent);
		}
	}
}
