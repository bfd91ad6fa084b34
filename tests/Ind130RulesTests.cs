using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// IND130 rules on the shipped data: the note is read back from its file, and the Smart
	/// calibration form reads the cleared fine zero.
	/// </summary>
	public class Ind130RulesTests : IDisposable
	{
		readonly string m_sDir = Path.Combine(Path.GetTempPath(), "ind130rules-" + Guid.NewGuid().ToString("N"));

		public Ind130RulesTests()
		{
			Directory.CreateDirectory(m_sDir);
		}

		public void Dispose()
		{
			Directory.Delete(m_sDir, true);
		}

		static string Beside(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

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
