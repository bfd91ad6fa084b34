using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	public class WeightDisplayTests
	{
		static string Beside(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name); }

		/// <summary>
		/// The IND130 takes a line that comes with no command pending as its continuous output and
		/// hands it on as VALUE,ScaleWeight (BladeProduct passes message 13 to the form): the
		/// shipped form's weight display is the one that shows it.
		/// </summary>
		[Fact]
		public void Ind130ContinuousOutputShowsOnTheZeroFormsWeightDisplay()
		{
			using (Form window = new Form())
			{
				Panel panel = new Panel();
				panel.Size = new Size(600, 400);
				window.Controls.Add(panel);
				window.Show();
				BladeForm form = new BladeForm(panel, Beside("IND130"), Beside("Icons"));
				form.GetNodeName += delegate(int id) { return ""; };
				form.GetValue += delegate(string var) { return ""; };
				form.GetAllValues += delegate(string var) { return ""; };
				form.GetControlRefresh += delegate(string condition, string action) { return RefreshType.None; };
				form.OnFormsEvent += delegate(FormEventArgs e) { };
				form.OnUnloadForm += delegate(string formId) { return true; };
				form.DisplayStatusMessage += delegate(int msg) { };
				Assert.True(form.LoadForm("Zero.xml", ""));

				string dir = Beside(Path.Combine("data", "models130310"));
				IND130 model = new IND130(Path.Combine(dir, "IND130.xml"), Path.Combine(dir, "IND130Data.xml"), Path.Combine(dir, "IND130.bcf"), Path.Combine(dir, "IND130Reset.xml"));
				model.OnProductTalk += delegate(int id, string data)
				{
					if (id == 13)
						form.ProcessControlEvent(data);
					return true;
				};
				// STX, status A (no decimals), B (kg, net), C, net 1234, tare 100, CR.
				byte[] line = Encoding.GetEncoding(28591).GetBytes("\x02*1   1234   100\r");
				model.ProcessDataFromTerminal(line, line.Length);

				BladeWeightDisplayCtrl display = panel.Controls.OfType<Panel>().Single().Controls.OfType<BladeWeightDisplayCtrl>().Single();
				Assert.Equal("ScaleWeight", display.ControlId);
				Assert.Equal("1234", display.NetWeight);
				Assert.Equal("100", display.TareWeight);
				Assert.Equal("kg ", display.Unit);
				Assert.True(display.ShowNet);

				// Ten seconds without a frame: the timeout is reported on the form's own thread.
				int nThread = -1;
				form.OnCommTimeOutEvent += delegate { nThread = Thread.CurrentThread.ManagedThreadId; };
				DateTime until = DateTime.Now.AddSeconds(15);
				while (nThread < 0 && DateTime.Now < until)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				Assert.Equal(Thread.CurrentThread.ManagedThreadId, nThread);
				form.UnLoadForm(false);
			}
		}
	}
}
