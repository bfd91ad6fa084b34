using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The IND560 functions the communication, scale and discrete I/O forms call by name
	/// (InSiteTerminal.InvokeFunction), offline, with the parameters the forms pass.
	/// </summary>
	public class Ind560CommScaleTests
	{
		readonly List<string> m_Talk = new List<string>();

		static readonly string Product = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "models560780");

		internal InSiteTerminal New560()
		{
			string sPath = Product + @"\";
			InSiteTerminal m = new InSiteTerminal(sPath + "IND560.xml", sPath + "IND560Data.xml", sPath + "IND560Setup.xml", sPath + "IND560Reset.xml");
			m.WorkingDir = Path.GetTempPath();
			m.ProductPath = Product;
			// The host shows the message and answers Yes to a question.
			m.OnProductTalk += new InSiteTerminal.OnProductTalkHandler((iID, sData) => { m_Talk.Add(iID + ":" + sData); return true; });
			m.OnGetMultilingualComboValues += new InSiteTerminal.GetMultilingualComboValues(s => s.Replace("=3145", "=Print").Replace("=3631", "=Motion"));
			return m;
		}

		internal static StringCollection Col(params string[] sValues)
		{
			StringCollection sCol = new StringCollection();
			sCol.AddRange(sValues);
			return sCol;
		}

		[Fact]
		public void Ind560_CommConnections()
		{
			InSiteTerminal m = New560();
			// Both connections start on port 1 with a shareable assignment (4).
			Assert.Equal("4", m.GetCurrentValue("99dc01", true));
			Assert.True(m.InvokeFunction("storecurrentconnection", Col("1")));

			// An exclusive assignment (6) may not share its port.
			Assert.True(m.SetVariable("99dc01", "6"));
			Assert.Equal("2", m.GetCurrentValue("dc0102", true));
			Assert.False(m.InvokeFunction("validatecommconnections", Col("1")));
			Assert.Contains("1:1848", m_Talk);
			Assert.True(m.InvokeFunction("restorestoredconnections", Col("1")));
			Assert.Equal("4", m.GetCurrentValue("99dc01", true));
			Assert.Equal("5", m.GetCurrentValue("dc0101", true));

			// Two of 0, 3 and 7 may not share a port; other assignments share only with 4, 5 or 7.
			m.SetVariable("99dc01", "3");
			m.SetVariable("99dc02", "0");
			Assert.False(m.InvokeFunction("validatecommconnections", Col("1")));
			Assert.Contains("1:1849", m_Talk);
			m.SetVariable("99dc01", "1");
			m.SetVariable("99dc02", "2");
			Assert.False(m.InvokeFunction("validatecommconnections", Col("1")));
			Assert.Contains("1:1850", m_Talk);

			// Alone on its port the exclusive assignment passes and marks the port's use.
			m.SetVariable("99dc01", "6");
			m.SetVariable("dc0207", "2 0 0");
			Assert.True(m.InvokeFunction("validatecommconnections", Col("1")));
			Assert.Equal("1", m.GetCurrentValue("rp0108", true));
			Assert.Equal("3", m.GetCurrentValue("rp0208", true));
			// A shareable assignment marks its port's use too.
			m.SetVariable("99dc01", "4");
			Assert.True(m.InvokeFunction("validatecommconnections", Col("1")));
			Assert.Equal("3", m.GetCurrentValue("rp0108", true));

			// Clearing takes the two-digit connection number and frees the port.
			Assert.True(m.InvokeFunction("clearcommvalues", Col("01")));
			Assert.Equal("0 0 0", m.GetCurrentValue("dc0107", true));
			Assert.Equal("0", m.GetCurrentValue("dc0102", true));
			Assert.True(m.InvokeFunction("validatecommconnections", Col("1")));

			// The port settings also take the two-digit port: "1" names no variable.
			Assert.True(m.InvokeFunction("applycomchanges", Col("1", "4800", "0", "7", "2", "1")));
			Assert.Equal("9600", m.GetCurrentValue("rp0102", true));
			Assert.True(m.InvokeFunction("applycomchanges", Col("01", "19200", "1", "7", "2", "1")));
			Assert.Equal("19200", m.GetCurrentValue("rp0102", true));
			Assert.Equal("1", m.GetCurrentValue("rp0105", true));
			Assert.Equal("7", m.GetCurrentValue("rp0103", true));
			Assert.Equal("2", m.GetCurrentValue("rp0104", true));
			Assert.Equal("1", m.GetCurrentValue("rp0101", true));

			// Offline the network settings are written without a question.
			Assert.True(m.InvokeFunction("applyethernetchanges", Col("1702", "255.255.0.0", "10.0.0.1", "1")));
			Assert.Equal("255.255.0.0", m.GetCurrentValue("nt0103", true));
			Assert.Equal("10.0.0.1", m.GetCurrentValue("nt0104", true));
			Assert.DoesNotContain("3:1956", m_Talk);
		}

		[Fact]
		public void Ind560_ScaleCalibrationAndDiscreteValues()
		{
			InSiteTerminal m = New560();
			Assert.True(m.InvokeFunction("setzeroandspan", Col("500", "12.5", "2", "0", "0")));
			Assert.Equal("1", m.GetCurrentValue("ce0141", true));
			Assert.Equal("500", m.GetCurrentValue("ce0142", true));

			// The rated cell output is the average of the cells that have an output.
			DataTable dt = null;
			Assert.True(m.LoadDataTable("calfreecalculatelist1", "", ref dt));
			Assert.True(m.SetVariable("900_celloutput", "2"));
			Assert.True(m.SetVariable("901_celloutput", "2.2"));
			Assert.True(m.InvokeFunction("updateratedcelloutput", Col("1")));
			Assert.Equal("2.1", m.GetCurrentValue("ce0144", true));

			Assert.True(m.InvokeFunction("clearvalues", Col("ce0141", "ce0142")));
			Assert.Equal("0", m.GetCurrentValue("ce0141", true));
			Assert.Equal("0", m.GetCurrentValue("ce0142", true));

			// Discrete inputs: a used location is refused, input pins run 1-4.
			Assert.True(m.LoadDataTable("discreteinputlist", "", ref dt));
			Assert.Equal("0.1.2", dt.Rows[1]["Location"]);
			Assert.False(m.InvokeFunction("updatediscreteinput", Col("2", "0.1.2", "+", "pr0101")));
			Assert.Contains("1:1969", m_Talk);
			// So is another row's location for a row that has one.
			Assert.False(m.InvokeFunction("updatediscreteinput", Col("0", "0.1.2", "+", "pr0101")));
			Assert.Equal("0.1.1", dt.Rows[0]["Location"]);
			Assert.False(m.InvokeFunction("updatediscreteinput", Col("2", "0.1.5", "+", "pr0101")));
			Assert.Contains("1:1979", m_Talk);
			Assert.True(m.InvokeFunction("updatediscreteinput", Col("2", "0.1.3", "-", "pr0101")));
			Assert.Equal("0.1.3", dt.Rows[2]["Location"]);
			Assert.Equal("-", dt.Rows[2]["Polarity"]);
			Assert.Equal("Print", dt.Rows[2]["Assignment"]);

			// Discrete outputs: pins run 1-6; assignment 0 empties the row.
			Assert.True(m.LoadDataTable("discreteoutputlist", "", ref dt));
			m_Talk.Clear();
			Assert.False(m.InvokeFunction("updatediscreteoutput", Col("1", "0.1.7", "mo0101")));
			Assert.Contains("1:1979", m_Talk);
			Assert.True(m.InvokeFunction("updatediscreteoutput", Col("1", "0.1.6", "mo0101")));
			Assert.Equal("Motion", dt.Rows[1]["Assignment"]);
			Assert.True(m.InvokeFunction("updatediscreteoutput", Col("0", "0.1.1", "0")));
			Assert.Equal("", dt.Rows[0]["Location"]);
		}

		[Fact]
		public void Ind560_CapacityIncrementAndMinimumWeigh()
		{
			InSiteTerminal m = New560();
			// One range: capacity over increment must lie between 100 and 100000, and the
			// increment must be 1, 2 or 5 times a power of ten.
			Assert.False(m.InvokeFunction("validateandupdatecapinc", Col("1", "60", "", "", "1", "", "")));
			Assert.Contains("1:1922", m_Talk);
			Assert.False(m.InvokeFunction("validateandupdatecapinc", Col("1", "60", "", "", "0.25", "", "")));
			Assert.Contains("1:2018", m_Talk);
			Assert.True(m.InvokeFunction("validateandupdatecapinc", Col("1", "60", "", "", "0.02 kg", "", "")));
			Assert.Equal("60", m.GetCurrentValue("99ce0108", true));
			Assert.Equal("0.02 kg", m.GetCurrentValue("99ce0105", true));

			// Two ranges: the second increment must be larger than the first.
			Assert.False(m.InvokeFunction("validateandupdatecapinc", Col("2", "30", "60", "", "0.02", "0.01", "")));
			Assert.Contains("1:1927", m_Talk);
			Assert.True(m.InvokeFunction("validateandupdatecapinc", Col("2", "30", "60", "", "0.01", "0.02", "")));
			Assert.Equal("60", m.GetCurrentValue("99ce0109", true));
			Assert.Equal("0.02", m.GetCurrentValue("99ce0106", true));

			// Minimum weight = capacity / (tolerance / 100) * factor, stored and shown in wk<mode>19.
			Assert.True(m.InvokeFunction("calculateandupdateminweigh", Col("01", "60 kg", "0.1", "2")));
			Assert.Equal("120000", m.GetCurrentValue("wk0119", true));
			Assert.Contains("13:VALUE,wk0119,120000", m_Talk);
		}
	}
}
