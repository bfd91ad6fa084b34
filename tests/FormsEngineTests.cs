/*
 * Hosts a BladeForm in a panel of a shown 640 by 480 window and answers its callbacks the way the
 * main tool does. Values come from the dictionary, any Unit variable gets the list
 * "0=kg,1=lb,2=g", refresh rules get whatever refresh holds, and validation returns valid.
 * Control, form and button events and sent commands are recorded for the assertions. Tests load
 * Scale.xml with a parameter to check placement, change reports, refresh rules, padding and the
 * print table. Weight.xml is loaded to feed weight frames, and the list search dialog is checked
 * for the queries it builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The forms engine driven as the configuration tool (frmBladeMain) drives it: a
	/// BladeForm in a panel of a shown window, its events answered by the host.
	/// </summary>
	public class FormsEngineTests : IDisposable
	{
		static readonly string Dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "forms");

		readonly Form window = new Form();
		readonly Panel panel = new Panel();
		readonly BladeForm form;
		readonly Dictionary<string, string> values = new Dictionary<string, string>();
		readonly List<Blade.ControlEventArgs> controlEvents = new List<Blade.ControlEventArgs>();
		readonly List<FormEventArgs> formEvents = new List<FormEventArgs>();
		readonly List<ButtonEventArgs> buttonEvents = new List<ButtonEventArgs>();
		readonly List<string> sent = new List<string>();
		string refreshCondition;
		RefreshType refresh = RefreshType.None;
		bool valid = true;

		public FormsEngineTests()
		{
			window.ClientSize = new Size(640, 480);
			panel.Size = new Size(600, 400);
			window.Controls.Add(panel);
			window.Show();

			form = new BladeForm(panel, Dir, Dir);
			// A label shows "Text" plus its node id, so the label of node 11 can be found by the
			// text "Text11".
			form.GetNodeName += delegate(int id) { return "Text" + id; };
			form.GetValue += GetValue;
			// Each entry pairs a stored value with its shown text, so a Unit value of "1" displays
			// as "lb".
			form.GetAllValues += delegate(string var) { return var.StartsWith("Unit") ? "0=kg,1=lb,2=g" : ""; };
			form.GetControlRefresh += delegate(string condition, string action) { refreshCondition = condition; return refresh; };
			form.OnFormsEvent += delegate(FormEventArgs e)
			{
				if (e == null)
					return;
				formEvents.Add(e);
				// ProcessFormEvents.ProcessEvents: read the variables into the form, then refresh its UI list
				foreach (string var in e.ReadVariables.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (form.IsComboVariable(var))
						form.SetComboValues(var, "0=kg,1=lb,2=g");
					form.SetValue(var, GetValue(var));
				}
				form.RefreshControls(e.FormOperations);
			};
			form.OnControlsEvent += delegate(Blade.ControlEventArgs e) { controlEvents.Add(e); };
			form.ControlValidating += delegate(ValidateEventArgs e) { return valid; };
			form.OnUnloadForm += delegate(string formId) { return true; };
			form.OnButtonEvent += delegate(ButtonEventArgs e) { buttonEvents.Add(e); };
			form.SendDataToDeviceWithoutFrame += delegate(string command) { sent.Add(command); };
			form.DisplayMessage += delegate(int msg, int option) { };
			form.DisplayStatusMessage += delegate(int msg) { };
		}

		string GetValue(string var)
		{
			string value;
			// An unknown variable reads as an empty string, not as null.
			return values.TryGetValue(var, out value) ? value : "";
		}

		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own window, which is
		/// released here.
		/// </summary>
		public void Dispose()
		{
			form.UnLoadForm(false);
			window.Dispose();
		}

		/// <summary>
		/// The form's controls live in a single Panel placed inside the host panel; Single throws
		/// if there is none or more than one.
		/// </summary>
		Panel ControlPanel { get { return panel.Controls.OfType<Panel>().Single(); } }

		Control Find(string typeName, string text)
		{
			// Matches the runtime type name and, unless text is null, the Text; exactly one
			// control must match.
			return ControlPanel.Controls.Cast<Control>().Single(c => c.GetType().Name == typeName && (text == null || c.Text == text));
		}

		/// <summary>
		/// Converts percentages to pixels with integer division; on a 600 by 400 panel, At(40, 10)
		/// is (240, 40).
		/// </summary>
		Point At(int x, int y) { return new Point(x * ControlPanel.Width / 100, y * ControlPanel.Height / 100); }

		[Fact]
		public void LoadFormBuildsTheControlsAtTheirPlacesWithTheHostsValues()
		{
			// The parameter "3" is padded to two digits, so this form's variables end in 03.
			values["Capacity03"] = "1500";
			values["Unit03"] = "1";

			Assert.True(form.LoadForm("Scale.xml", "3"));
			Application.DoEvents();

			Control edit = Find("BladeTextBox", null);
			Assert.Equal("1500", edit.Text);
			Assert.Equal(At(40, 10), edit.Location);
			Assert.Equal("Text11", Find("Label", "Text11").Text);

			Control combo = Find("BladeComboBox", null);
			Assert.Equal("lb", combo.Text);
			Assert.Equal("1", form.GetControlValue("Unit03"));
			Assert.Equal(At(40, 25), combo.Location);

			Assert.Equal(At(40, 40), Find("BladeCheckBox", "Text13").Location);
			Control button = Find("BladeButton", "Text14");
			Assert.Equal(At(40, 60), button.Location);
			Assert.Equal(new Size(20 * ControlPanel.Width / 100, 10 * ControlPanel.Height / 100), button.Size);
		}

		[Fact]
		public void ComboChangeIsReportedAndFailingValidationKeepsTheForm()
		{
			values["Capacity03"] = "1500";
			Assert.True(form.LoadForm("Scale.xml", "3"));
			Application.DoEvents();

			((ComboBox)Find("BladeComboBox", null)).SelectedIndex = 2;
			// Picking index 2 reports the stored value "2", not the shown text, with Unit03 as the
			// variable to write.
			Blade.ControlEventArgs changed = controlEvents.Last();
			Assert.Equal("Unit03", changed.ControlId);
			Assert.Equal("2", changed.Value);
			Assert.Equal("Unit03", changed.WriteVariables);

			// A value the host sets while the combo is hidden does not swallow the user's next pick.
			refresh = RefreshType.REFRESHTYPE_INVISABLE;
			form.RefreshControls("Unit03");
			form.SetValue("Unit03", "1");
			refresh = RefreshType.REFRESHTYPE_SHOW;
			form.RefreshControls("Unit03");
			((ComboBox)Find("BladeComboBox", null)).SelectedIndex = 0;
			Assert.Equal("0", controlEvents.Last().Value);

			Control edit = Find("BladeTextBox", null);
			// Focus puts the text box under validation, so a failing ControlValidating makes
			// UnLoadForm return false and leaves the same control in place.
			edit.Focus();
			Application.DoEvents();
			valid = false;
			Assert.False(form.UnLoadForm(false));
			Assert.Same(edit, Find("BladeTextBox", null));

			valid = true;
			Assert.True(form.UnLoadForm(false));
			// A successful unload reports the edited variable in a form event and removes the text
			// box.
			Assert.Equal("Capacity03", formEvents.Last().WriteVariables);
			Assert.Empty(ControlPanel.Controls.OfType<TextBox>());
		}

		[Fact]
		public void RefreshRuleShowsHidesEnablesAndDisablesItsControl()
		{
			values["Unit03"] = "0";
			Assert.True(form.LoadForm("Scale.xml", "3"));
			Application.DoEvents();
			Control combo = Find("BladeComboBox", null);
			Control label = Find("Label", "Text12");

			refresh = RefreshType.REFRESHTYPE_INVISABLE;
			form.RefreshControls("Unit03");
			// The rule's condition reaches the host with the parameter already put in.
			Assert.Equal("Approved03==0", refreshCondition);
			Assert.False(combo.Visible);
			// The combo's label is hidden along with it.
			Assert.False(label.Visible);

			refresh = RefreshType.REFRESHTYPE_HIDE;
			// REFRESHTYPE_HIDE keeps the combo visible but disables it.
			form.RefreshControls("Unit03");
			Assert.True(combo.Visible);
			Assert.False(combo.Enabled);

			values["Unit03"] = "2";
			// REFRESHTYPE_SHOWRELOAD reads the value again from the host, so the new "2" shows as
			// "g".
			refresh = RefreshType.REFRESHTYPE_SHOWRELOAD;
			form.RefreshControls("Unit03");
			Assert.True(combo.Visible);
			Assert.True(combo.Enabled);
			Assert.Equal("g", combo.Text);
		}

		[Fact]
		public void ParametersArePaddedInIdsAndReplacedInButtonFunctions()
		{
			values["Capacity07"] = "250";
			Assert.True(form.LoadForm("Scale.xml", "7"));
			Application.DoEvents();

			Assert.Equal("250", form.GetControlValue("Capacity07"));
			Assert.True(form.IsComboVariable("Unit07"));
			// The unpadded id "Unit7" is not known, so the lookup gives -1.
			Assert.Equal(-1, form.GetControlPos("Unit7"));

			((Button)Find("BladeButton", "Text14")).PerformClick();
			ButtonEventArgs click = buttonEvents.Single();
			// The button's function gets the field value 250 and the parameter 7 put in.
			Assert.Equal("ResetScale,250,7", click.FuncName);
			Assert.Equal("3", click.CallOrder);
		}

		[Fact]
		public void PrintTableListsTheValueControlsOfTheNodesForm()
		{
			DataTable nodes = new DataTable("Node");
			nodes.Columns.Add("FormName");
			nodes.Columns.Add("NodeRepeatation");
			DataRow node = nodes.Rows.Add("Scale.xml", "3");

			// Only the node's FormName and NodeRepeatation are given; the table is built without
			// loading the form.
			DataTable print = form.GetPrintTable(node);
			Assert.Equal(new[] { "11", "12" }, print.Rows.Cast<DataRow>().Select(r => r["VariableName"].ToString()));
			Assert.Equal("Capacity03", print.Rows[0]["SDVariable"]);
			Assert.Equal("Unit03", print.Rows[1]["SDVariable"]);
			Assert.Equal("Approved03==0", print.Rows[1]["Condition"]);
			Assert.Equal("show", print.Rows[1]["Action"]);
		}

		static string Frame(int factor, int flags, int unit, string net, string tare)
		{
			// A frame is three single characters (factor, flags, unit), then the net and tare
			// text, then a NUL.
			return string.Concat((char)factor, (char)flags, (char)unit, net, tare, "\0");
		}

		[Fact]
		public void WeightDisplayShowsTheFramesWeightOrItsInvalidState()
		{
			Assert.True(form.LoadForm("Weight.xml", ""));
			Application.DoEvents();
			BladeWeightDisplayCtrl display = (BladeWeightDisplayCtrl)Find("BladeWeightDisplayCtrl", null);

			// With factor 3, "  1234" shows as 123.4 and "   100" as 10.0; unit character 0 shows
			// as "kg " padded to three.
			form.SetValue("Weight", Frame(3, 0x10, 0, "  1234", "   100"));
			Assert.Equal("123.4", display.NetWeight);
			Assert.Equal("10.0", display.TareWeight);
			Assert.Equal("kg ", display.Unit);
			Assert.True(display.ShowNet);
			Assert.True(display.ShowStable);
			Assert.Equal(0, display.InvalidWeight);

			// With factor 2 the same digits show whole, and these flags give a negative net that
			// is neither net nor stable.
			form.SetValue("Weight", Frame(2, 0x08 | 0x02, 1, "    50", "     0"));
			Assert.Equal("-50", display.NetWeight);
			Assert.Equal("g  ", display.Unit);
			Assert.False(display.ShowNet);
			Assert.False(display.ShowStable);

			form.SetValue("Weight", Frame(2, 0x04, 1, "999999", "     0"));
			Assert.Equal(1, display.InvalidWeight);
			// Flag 0x04 alone gives invalid state 1, and adding 0x02 makes it 2.
			form.SetValue("Weight", Frame(2, 0x04 | 0x02, 1, "999999", "     0"));
			Assert.Equal(2, display.InvalidWeight);
		}

		static string Search(BladeListCtrl list, int column, string value)
		{
			// Picks the column, types the value, clicks OK and returns the Query, which
			// DataTable.Select then applies.
			using (BladeListSearchForm search = new BladeListSearchForm())
			{
				search.SetColumnHeader(list);
				search.Show();
				search.Controls.OfType<ComboBox>().Single().SelectedIndex = column;
				search.Controls.OfType<TextBox>().Single().Text = value;
				search.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
				return search.Query;
			}
		}

		[Fact]
		public void ListSearchFiltersByNumberOrByTextInTheChosenColumn()
		{
			BladeListCtrl list = new BladeListCtrl();
			// A header Type of "number" selects numeric matching; the empty Type gives text
			// matching.
			list.Columns.Add(new BladeColumnHeader { Text = "No", Name = "Id", Type = "number" });
			list.Columns.Add(new BladeColumnHeader { Text = "Name", Name = "Name", Type = "" });
			DataTable table = new DataTable();
			table.Columns.Add("Id", typeof(int));
			table.Columns.Add("Name");
			table.Rows.Add(1, "Flour");
			table.Rows.Add(12, "O'Brien's flour");
			table.Rows.Add(2, "Sugar");

			// Numeric matching is exact, so "12" finds neither 1 nor 2.
			Assert.Equal(12, table.Select(Search(list, 0, "12")).Single()["Id"]);
			// Text matching finds "flour" anywhere in the name, regardless of case.
			Assert.Equal(2, table.Select(Search(list, 1, "flour")).Length);
			Assert.Equal(12, table.Select(Search(list, 1, "o'b")).Single()["Id"]);
			// Brackets are taken literally and match no name; a blank value gives an empty query.
			Assert.Empty(table.Select(Search(list, 1, "[F]")));
			Assert.Equal("", Search(list, 0, " "));
		}
	}
}
