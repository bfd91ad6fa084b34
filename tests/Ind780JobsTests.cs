using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// IND780 (TableValueStore) jobs of its forms: soft keys kept in the setup file, and the form
	/// functions (users, table resets and adds, communication, calibration values) as InvokeFunction
	/// runs them for the program.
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

		TableValueStore New780()
		{
			string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "writeall780") + @"\";
			TableValueStore m = new TableValueStore(sPath + "IND780.xml", sPath + "IND780Data.xml", sPath + "IND780Setup.xml", sPath + "IND780Reset.xml");
			m.WorkingDir = m_sDir;
			m.OnProductTalk += new TableValueStore.OnProductTalkHandler((id, s) =>
			{
				m_Talk.Add(id + ":" + s);
				return true;
			});
			m.OnSendString += new TableValueStore.OnSendStringToTerminal(s => m_Sent.Add(s));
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
	}
}
