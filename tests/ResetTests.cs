using System.Collections.Generic;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	public class ResetTests
	{
		/// <summary>
		/// Reset scale sets the Scale group of the shipped reset file back to the definition's
		/// defaults and writes the changed bytes to the terminal: the unit (byte 07, lb) and the
		/// filter (byte 0E, 7) of the terminal's memory.
		/// </summary>
		[Fact]
		public void Ind130ResetScaleWritesTheScaleGroupsDefaults()
		{
			IND130 model = Ind130310JobsTests.New130(new List<string>());
			Models130310Tests.Terminal130 terminal = new Models130310Tests.Terminal130(model);
			Timer t = Ind130310JobsTests.Answer("Yes");     // "Read Data From Terminal ?"
			model.TerminalConnected = true;
			t.Stop();
			Assert.True(model.InvokeFunction("resetscale", null));
			Assert.Contains("EW07,04", terminal.Sent);
			Assert.Contains("EW0E,04", terminal.Sent);
			Assert.Equal("4", model.GetCurrentValue("XFILTER1", true));
			model.TerminalConnected = false;
		}
	}
}
