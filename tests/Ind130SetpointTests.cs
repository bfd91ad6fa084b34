using System;
using System.IO;
using Blade;
using Xunit;

namespace Tests
{
	public class Ind130SetpointTests
	{
		/// <summary>
		/// The setpoint form's weight control hands its value over as "value unit"; the BCD
		/// setpoint is stored from the number, not zeroed.
		/// </summary>
		[Fact]
		public void Ind130SetpointFromTheWeightControlKeepsItsValue()
		{
			string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "models130310");
			IND130 model = new IND130(Path.Combine(dir, "IND130.xml"), Path.Combine(dir, "IND130Data.xml"), Path.Combine(dir, "IND130.bcf"), Path.Combine(dir, "IND130Reset.xml"));
			Assert.True(model.SetVariable("XSETPT1", "987.6 kg"));
			Assert.Equal("987.60", model.GetCurrentValue("XSETPT1", true));
		}
	}
}
