using System.Collections.Specialized;
using System.Data;
using Blade;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The IND310's ODBC table job against the database stand-in (stubs/Sabre310/setup.sh on a
	/// running PostgreSQL; .ci/run starts both): a row added to the A1 table reaches the database
	/// on UpdateTable and loads back in a new session.
	/// </summary>
	public class Ind310OdbcTests
	{
		internal static TerminalDataManager Connect()
		{
			TerminalDataManager model = Models130310Tests.New310();
			new Models130310Tests.Terminal310(model);
			Models130310Tests.LoginAs("SECRET");
			model.TerminalConnected = true;
			model.AfterTerminalConnect();
			return model;
		}

		[Fact]
		public void Ind310A1RowAddedIsWrittenToTheDatabaseAndLoadedBack()
		{
			TerminalDataManager model = Connect();
			DataTable table = null;
			Assert.True(model.LoadDataTable("A1Table", "", ref table));
			int id = 1;
			foreach (DataRow row in table.Rows)
				id = System.Math.Max(id, System.Convert.ToInt32(row["id"]) + 1);
			Assert.True(model.InvokeFunction("AddNewRecord", new StringCollection { "", id.ToString(), "C1", "First customer", "12" }));
			model.UpdateTable("A1Table");
			model.DisconnectFromTerminal();

			TerminalDataManager back = Connect();
			DataTable loaded = null;
			Assert.True(back.LoadDataTable("A1Table", "", ref loaded));
			DataRow[] rows = loaded.Select("id = " + id);
			Assert.Single(rows);
			Assert.Equal("C1", rows[0]["customerid"].ToString().Trim());
			Assert.Equal("First customer", rows[0]["description1"].ToString().Trim());

			back.InvokeFunction("DeleteTableRow", new StringCollection { loaded.Rows.IndexOf(rows[0]).ToString() });
			back.UpdateTable("A1Table");
			back.DisconnectFromTerminal();
		}
	}
}
