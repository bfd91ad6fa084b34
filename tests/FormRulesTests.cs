/*
 * These tests load forms into frmBladeMain through the helpers of Ind130310JobsTests and check
 * what reaches the model through m_clProduct.GetCurrentValue. Type imitates a user typing: it sets
 * a box's text, raises the protected OnLostFocus through reflection and pumps messages so the
 * form's handlers run. Click starts a timer that answers any message box with OK before it clicks
 * a button, so a box the click opens can't block the test.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The shipped IND560/IND310 forms edit the names the models check and convert: users reach the
	/// terminal only through a passing Verify, the zero range and the capacity ranges go through
	/// their 99 names, and every discrete entry has a slot.
	/// </summary>
	public class FormRulesTests
	{
		static TextBox Box(frmBladeMain main, string sId)
		{
			return Ind130310JobsTests.FormControls(main).OfType<TextBox>()
				.Single(b => b.GetType().GetProperty("ControlId") != null && (string)b.GetType().GetProperty("ControlId").GetValue(b, null) == sId);
		}

		static void Type(frmBladeMain main, string sId, string sValue)
		{
			TextBox box = Box(main, sId);
			box.Text = sValue;
			typeof(Control).GetMethod("OnLostFocus", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
			Application.DoEvents();
		}

		static void Click(frmBladeMain main, string sText)
		{
			Timer t = Ind130310JobsTests.Answer("OK");
			Ind130310JobsTests.FormControls(main).OfType<Button>().Single(b => b.Text == sText).PerformClick();
			Application.DoEvents();
			// Stopped after the click so the timer doesn't answer a later test's boxes.
			t.Stop();
		}

		[Fact]
		public void UserFieldsReachTheModelOnlyThroughAPassingVerify()
		{
			Ind130310JobsTests.WithInSite("IND560", main =>
			{
				Assert.True(main.m_ctrlForm.LoadForm("Users.xml", ""));
				Application.DoEvents();
				Type(main, "xu0102", "a");
				Type(main, "Pwd2", "b");
				// Typing alone doesn't reach the model; the user field waits for Verify.
				Assert.Equal("", main.m_clProduct.GetCurrentValue("xu0102", true));
				Click(main, "Verify user");
				// The passwords "a" and "b" differ, so this Verify fails and the model stays
				// empty.
				Assert.Equal("", main.m_clProduct.GetCurrentValue("xu0102", true));
				Type(main, "Pwd2", "a");
				Click(main, "Verify user");
				Assert.Equal("a", main.m_clProduct.GetCurrentValue("xu0102", true));
			});
			// The IND310's user 1 left blank stays the administrator.
			Ind130310JobsTests.WithInSite("IND310", main =>
			{
				Assert.True(main.m_ctrlForm.LoadForm("Users.xml", ""));
				Application.DoEvents();
				Type(main, "XU0101", "");
				Click(main, "Verify user");
				Assert.Equal("Admin", main.m_clProduct.GetCurrentValue("XU0101", true));
			});
		}

		[Fact]
		public void Ind560ZeroRangeIsCheckedAndStoredInTenths()
		{
			Ind130310JobsTests.WithInSite("IND560", main =>
			{
				Assert.True(main.m_ctrlForm.LoadForm("Zero.xml", ""));
				Application.DoEvents();
				TextBox box = Box(main, "99zr0105");
				MethodInfo validate = box.GetType().GetMethod("ValidateData");
				box.Text = "150";
				// "150" is set without Type and fails the range check; "1.5" passes and is stored
				// in tenths, 1.5 × 10 = "15".
				Assert.False((bool)validate.Invoke(box, null));
				Type(main, "99zr0105", "1.5");
				Assert.True((bool)validate.Invoke(box, null));
				Assert.Equal("15", main.m_clProduct.GetCurrentValue("zr0105", true));
			});
		}

		[Fact]
		public void Ind560CheckedRangesReachTheRangeVariables()
		{
			Ind130310JobsTests.WithInSite("IND560", main =>
			{
				Assert.True(main.m_ctrlForm.LoadForm("Ranges.xml", ""));
				Application.DoEvents();
				ComboBox ranges = Ind130310JobsTests.FormControls(main).OfType<ComboBox>().Single();
				// Choosing "2" ranges brings up the second range's boxes that the Type calls below
				// fill.
				ranges.SelectedIndex = ranges.Items.IndexOf("2");
				Application.DoEvents();
				Type(main, "99ce0108", "30");
				Type(main, "99ce0105", "0.01");
				Type(main, "99ce0109", "60");
				Type(main, "99ce0106", "0.02");
				Click(main, "Check ranges");
				Assert.Equal("2", main.m_clProduct.GetCurrentValue("ce0104", true));
				Assert.Equal("30", main.m_clProduct.GetCurrentValue("ce0108", true));
				Assert.Equal("0.01", main.m_clProduct.GetCurrentValue("ce0105", true));
				// The 99 names don't map one to one by number: 99ce0109 lands in ce0110 and
				// 99ce0106 in ce0107.
				Assert.Equal("60", main.m_clProduct.GetCurrentValue("ce0110", true));
				Assert.Equal("0.02", main.m_clProduct.GetCurrentValue("ce0107", true));
			});
		}

		[Fact]
		public void Ind560FiveDiscreteEntriesAllHaveASlot()
		{
			// This test uses the model directly, with no form, and runs each list's update before
			// UpdateTable.
			InSiteTerminal m = new Ind560CommScaleTests().New560();
			DataTable dt = null;
			Assert.True(m.LoadDataTable("discreteinputlist", "", ref dt));
			Assert.True(m.InvokeFunction("updatediscreteinput", Ind560CommScaleTests.Col("2", "0.1.3", "+", "pr0101")));
			m.UpdateTable("discreteinputlist");
			Assert.True(m.LoadDataTable("discreteoutputlist", "", ref dt));
			Assert.True(m.InvokeFunction("updatediscreteoutput", Ind560CommScaleTests.Col("1", "0.1.2", "mo0101")));
			m.UpdateTable("discreteoutputlist");
			// One discrete input and one discrete output give a count of 5 in ll0101, and the
			// output's entry lands in ll0106.
			Assert.Equal("5", m.GetCurrentValue("ll0101", true));
			Assert.Equal("e mo0101,di0106", m.GetCurrentValue("ll0106", true));
		}
	}
}
