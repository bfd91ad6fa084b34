using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Table rows as InSite's forms give them: the IND310 list's row forms (Add, Insert, Edit)
	/// hand their values to the model's table, and a list whose Add is refused still hands its
	/// table to UpdateTable when it is left.
	/// </summary>
	public class TableRowsTests
	{
		static BladeListCtrl List(frmBladeMain main)
		{
			return Ind130310JobsTests.FormControls(main).OfType<BladeListCtrl>().Single();
		}

		// The list's menu item that names sCall (the first item, the list's double-click, for ""),
		// on a row (-1: the list's last, "add" row), as its context menu runs it.
		static void Menu(frmBladeMain main, string sCall, int nRow)
		{
			BladeListCtrl list = List(main);
			list.Items[nRow < 0 ? list.Items.Count - 1 : nRow].Selected = true;
			Application.DoEvents();
			main.m_ctrlForm.HandleMenuEvent(list.MenuEvents.First(e => (e.FormName + e.FuncName).Contains(sCall)), list);
			Application.DoEvents();
		}

		// Types the values into the loaded form and clicks its OK button.
		static void Ok(frmBladeMain main, params string[] idValues)
		{
			for (int i = 0; i < idValues.Length; i += 2)
				main.m_ctrlForm.SetValue(idValues[i], idValues[i + 1]);
			Ind130310JobsTests.FormControls(main).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
			Application.DoEvents();
		}

		[Fact]
		public void Ind310A1RowsAddedInsertedAndEditedTakeTheValuesTyped()
		{
			Ind130310JobsTests.WithInSite("IND310", main =>
			{
				Assert.True(main.m_ctrlForm.LoadForm("A1Table.xml", ""));
				Application.DoEvents();
				Menu(main, "addnewrecord", -1);
				Ok(main, "a1quickid", "11", "a1shortanid", "C11", "a1description", "First", "a1total", "5");
				Menu(main, "addnewrecord", -1);
				Ok(main, "a1quickid", "12", "a1shortanid", "C12", "a1description", "Second", "a1total", "6");
				Menu(main, "insertatrecord", 1);
				Ok(main, "a1quickid", "13", "a1shortanid", "C13", "a1description", "Between", "a1total", "7");
				Menu(main, "", 2);
				Ok(main, "902_description", "Edited", "902_total", "60");

				DataTable table = null;
				Assert.True(main.m_clProduct.LoadDataTable("a1table", "", ref table));
				Assert.Equal(new[] { "11,C11,First,5", "13,C13,Between,7", "12,C12,Edited,60" },
					table.Rows.Cast<DataRow>().Select(r => r["id"] + "," + r["customerid"] + "," + r["description1"] + "," + r["total"]).ToArray());
			});
		}

		[Fact]
		public void ListLeftAfterARefusedAddStillUpdatesItsTable()
		{
			string sForm = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IND310", "RefusedAdd.xml");
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "forms", "RefusedAdd.xml"), sForm, true);
			try
			{
				Ind130310JobsTests.WithInSite("IND310", main =>
				{
					List<string> updated = new List<string>();
					main.m_ctrlForm.UpdateTable += s => updated.Add(s);
					Assert.True(main.m_ctrlForm.LoadForm("RefusedAdd.xml", ""));
					Application.DoEvents();
					// The list's Add gives no id, so the model refuses it and the form stays.
					Menu(main, "addnewrecord", -1);
					Assert.Empty(updated);
					main.m_ctrlForm.UnLoadForm(false);
					Assert.Equal(new[] { "a1table" }, updated);
				});
			}
			finally
			{
				File.Delete(sForm);
			}
		}
	}
}
