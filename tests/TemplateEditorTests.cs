/*
 * Tests the Template Editor's parts from the record token up to the running program. The emitter
 * turns record fields into template text. FileHeader writes and reads the .tpr file. The Layout
 * grid and the PropertiesEditor panel are driven through delegates that stand in for the form. The
 * form's parent bookkeeping and the editor started as its own process are checked too. The helpers
 * Header, SetTemplate and CopyProgramsWithData are internal and are reused by other test classes,
 * and tests reach private members by reflection.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using TemplateEditor;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The Template Editor: the code emitter, the .tpr file (FileHeader), the record grid
	/// (Layout) and the program's template load path through the parser control.
	/// </summary>
	public class TemplateEditorTests
	{
		/// <summary>
		/// The folder the test assembly runs from; the built programs are copied from here, and
		/// data/ is found three folders above it.
		/// </summary>
		static string Base { get { return AppDomain.CurrentDomain.BaseDirectory; } }

		/// <summary>
		/// Builds a five-template header and copies the product name into the start of m_szProduct.
		/// The rest of that buffer keeps its default chars, and a name longer than the buffer makes
		/// CopyTo throw.
		/// </summary>
		internal static FileHeader Header(string product)
		{
			FileHeader header = new FileHeader(5);
			product.CopyTo(0, header.m_szProduct, 0, product.Length);
			return header;
		}

		/// <summary>
		/// Copies text into the fixed char buffer of one template. The size array, not the buffer,
		/// tells how many characters count, so "\"AB\"!/E0" records 8, which the read-back test
		/// expects.
		/// </summary>
		internal static void SetTemplate(FileHeader header, int index, string text)
		{
			text.CopyTo(0, (char[])header.Templates[index], 0, text.Length);
			header.m_TemplateSize[index] = text.Length;
		}

		// The built programs in a new folder dir with the data they ship with (data/ at the root).
		internal static void CopyProgramsWithData(string dir)
		{
			// File.Copy below does not overwrite, so dir must be new or empty; callers pass a
			// fresh GUID-named folder.
			Directory.CreateDirectory(dir);
			foreach (string pattern in new string[] { "*.exe", "*.dll" })
				foreach (string file in Directory.GetFiles(Base, pattern))
					File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
			string data = Path.GetFullPath(Path.Combine(Base, "..", "..", "..", "data"));
			foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
			{
				// Cutting off the data root and its separator keeps the tree under data/, so
				// data/forms/X.xml is copied to dir/forms/X.xml.
				string target = Path.Combine(dir, file.Substring(data.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
		}

		/// <summary>
		/// Each GetTokenString call is checked against the string at the same index. The embedded
		/// quote in "AB\"C" comes out as !/"/ inside the quoted literal. The end-of-template record
		/// gives an empty token, so the table below supplies !/E0 itself.
		/// </summary>
		[Fact]
		public void EmitterWritesEachRecordInTheTemplateLanguage()
		{
			TemplateCodeEmitter emitter = new TemplateCodeEmitter();
			string[] tokens =
			{
				emitter.GetTokenString("AB\"C", 4, 8, JUSTIFICATION_TYPE.JUSTIFICATION_LEFT, RECORD_TYPE.RECORD_TYPE_LITERAL_STRING, 0, "", false, 0, false),
				emitter.GetTokenString("2", 2, 40, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_NEW_LINE, 0, "", false, 0, false),
				emitter.GetTokenString("*", 12, 12, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR, 0, "", false, 0, false),
				emitter.GetTokenString(" ", 3, 3, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_REPEAT_CHAR, 0, "", false, 0, false),
				emitter.GetTokenString("\r", 1, 1, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_SPECIAL_CHAR, 0, "", false, 13, false),
				emitter.GetTokenString("ab", 3, 3, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_REPEAT_LITERAL_STRING, 0, "", false, 0, false),
				emitter.GetTokenString("wt0101", 6, 10, JUSTIFICATION_TYPE.JUSTIFICATION_RIGHT, RECORD_TYPE.RECORD_TYPE_REMOTE_SHARED_DATA, 7, "", false, 0, true),
				emitter.GetTokenString("pt0103", 6, 6, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_REMOTE_TEMPLATE, 3, "", false, 0, false),
				emitter.GetTokenString("XY", 2, 2, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_LITERAL_STRING, 0, "", true, 0, false),
				emitter.GetTokenString("!/Q", 3, 3, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_ERROR, 0, "", false, 0, false),
				emitter.GetTokenString("!/E0", 4, 40, JUSTIFICATION_TYPE.JUSTIFICATION_DEFAULT, RECORD_TYPE.RECORD_TYPE_END_OF_TEMPLATE, 0, "", false, 0, false)
			};
			Assert.Equal(new string[] { "\"AB!/\"/C\"!/X1/!/L8/", "!/n002/", "!/D*12/", "!/D!/A20h/3/", "!/ADh/", "\"ab\"!/X3/",
				"!/07/wt0101!/R10/!/Z/", "!/03/pt0103", "\"XY\"!/n001/", "!/Q", "" }, tokens);

			// EmitTemplate only needs the TemplateToken column here; it joins the tokens in row
			// order, as the expected text shows.
			DataTable table = new DataTable();
			table.Columns.Add("TemplateToken");
			foreach (string token in new string[] { "\"XY\"!/n001/", "!/03/pt0103", "!/E0" })
				table.Rows.Add(token);
			string template;
			Assert.True(emitter.EmitTemplate(table, out template));
			Assert.Equal("\"XY\"!/n001/!/03/pt0103!/E0", template);
		}

		[Fact]
		public void TemplateFileReadsBackForItsProductOnly()
		{
			// GetTempFileName creates an empty file, which WriteTemplate then writes over.
			string file = Path.GetTempFileName();
			try
			{
				FileHeader written = Header("IND560");
				"Labels for line 2".CopyTo(0, written.m_szInfo, 0, 17);
				SetTemplate(written, 1, "\"AB\"!/E0");
				Assert.True(written.WriteTemplate(file));
				byte[] bytes = File.ReadAllBytes(file);
				// A 1024-byte header plus five 1000-byte template areas gives 6024 bytes, however
				// short the texts are.
				Assert.Equal(1024 + 5 * 1000, bytes.Length);
				Assert.Equal(137, BitConverter.ToInt32(bytes, 2));

				// The lower-case name still reads the file written for IND560, as the test
				// expects.
				FileHeader read = Header("ind560");
				Assert.True(read.ReadTemplate(file));
				// The version is never set by the test; it comes from what WriteTemplate stored.
				Assert.Equal("v1.04", new string(read.m_Version).TrimEnd('\0'));
				Assert.Equal(written.m_CreationDate, read.m_CreationDate);
				Assert.Equal("Labels for line 2", new string(read.m_szInfo).TrimEnd('\0'));
				Assert.Equal(8, read.m_TemplateSize[1]);
				// The buffer is longer than the text, so only the first 8 chars, the stored size,
				// are compared.
				Assert.Equal("\"AB\"!/E0", new string((char[])read.Templates[1], 0, 8));

				// The refusal asks for its message first; throwing there keeps its message box away.
				FileHeader other = Header("IND780");
				// Records the message id the refusal asks for; 20195 is the id expected.
				// ReadTemplate must still return false after the delegate throws.
				int message = 0;
				other.GetMessage = delegate(int id) { message = id; throw new InvalidOperationException(); };
				Assert.False(other.ReadTemplate(file));
				Assert.Equal(20195, message);
				// The refused file is closed again, so it can be saved over.
				new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void GridKeepsTheEndRecordAndTheUsageLimit()
		{
			// The grid reads its rows from this table, named Record. It holds a literal record
			// followed by the end record, typed 269 and 259 as the program stores them.
			DataTable table = new DataTable("Record");
			foreach (string column in new string[] { "TemplateID", "Type", "Data", "DataLength", "RecordLength", "DisplayString", "TemplateToken", "NewRecord", "CodeInserted", "RecordStatus" })
				table.Columns.Add(column);
			table.Rows.Add("1", "269", "AB", "2", "2", "AB", "\"AB\"", "False", "False", "0");
			table.Rows.Add("1", "259", "!/E0", "4", "40", "End of template", "!/E0", "False", "False", "0");

			// usage is handed to the grid through DgateGetTemplateUsage. The other variables catch
			// what the grid reports through its callbacks.
			int usage = 1000, deletedLength = -1, inserted = -1;
			UNDO_ACTION_CODE undo = UNDO_ACTION_CODE.UNDO_ACTION_CODE_NONE;
			Layout grid = new Layout();
			grid.GetDataTable = delegate { return table; };
			grid.GetMessageString = delegate(int id) { return id == 20081 ? "New record" : ""; };
			grid.DgateGetTemplateUsage = delegate { return usage; };
			grid.GetActiveTemplateID = delegate { return 1; };
			grid.Copy_Record_Status = delegate(UNDO_ACTION_CODE code) { undo = code; };
			grid.DgateDeleteRecord = delegate(int index, int length) { deletedLength = length; };
			grid.DgateInsertRecord = delegate(int index) { inserted = index; };
			Assert.True(grid.Display_Records_From_Table());

			// While usage reads 1000 the grid refuses the insert, and the table stays at two rows.
			grid.InsertRecord(false, false);
			Assert.Equal(2, table.Rows.Count);

			usage = 10;
			// Index 1 is the end record. With usage at 10 the new record goes in before it, at
			// index 1, and DgateInsertRecord reports that index.
			grid.ActiveRecordIndex = 1;
			grid.InsertRecord(false, false);
			Assert.Equal(3, table.Rows.Count);
			Assert.Equal(1, inserted);
			// The new row's Data is the message text for id 20081, and its Type is "0".
			Assert.Equal("New record", table.Rows[1]["Data"]);
			Assert.Equal("0", table.Rows[1]["Type"]);

			// Selects rows 0 and 2; row 2 is now the end record.
			grid.Add_to_Selection(0, true);
			grid.Add_to_Selection(2, false);
			// Afterwards the end record is still at index 1. The last DgateDeleteRecord call
			// reports a length of 4.
			grid.DeleteRecord(true);
			Assert.Equal(UNDO_ACTION_CODE.UNDO_ACTION_CODE_DELETE, undo);
			Assert.Equal(4, deletedLength);
			Assert.Equal(2, table.Rows.Count);
			Assert.Equal("259", table.Rows[1]["Type"]);
		}

		[Fact]
		public void OpenedTemplateFillsTheRecordTable()
		{
			// A fresh GUID folder, so the non-overwriting copies succeed and runs do not collide.
			string dir = Path.Combine(Path.GetTempPath(), "TemplateEditorTest" + Guid.NewGuid().ToString("N"));
			Process editor = null;
			try
			{
				// The program with the data it ships with (data/ at the root) beside it.
				CopyProgramsWithData(dir);

				// Template 1 holds a string, a shared-data field and a call of template 2.
				FileHeader header = Header("IND560");
				// Every template first gets an end marker, then templates 0 and 1 get their
				// contents.
				for (int i = 0; i < 5; i++)
					SetTemplate(header, i, "!/E0");
				SetTemplate(header, 0, "\"AB\"!/ce0103!/pt0102!/E0");
				SetTemplate(header, 1, "\"XY\"!/E0");
				string tpr = Path.Combine(dir, "Labels.tpr");
				Assert.True(header.WriteTemplate(tpr));

				string exe = Path.Combine(dir, "TemplateEditor.exe");
				// Under Mono the exe is run through the mono launcher; otherwise it is started
				// directly. Paths are quoted in case they hold spaces.
				bool mono = Type.GetType("Mono.Runtime") != null;
				ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "\"" + tpr + "\"");
				start.UseShellExecute = false;
				start.WorkingDirectory = dir;
				editor = Process.Start(start);

				// The program writes the records of the template it shows to NewTemplate.xml and
				// reads its record table from there.
				DataTable records = null;
				string shown = Path.Combine(dir, "NewTemplate.xml");
				// Polls every 100 ms, up to 600 times (about 60 s). It stops early once the
				// records are read or the program has exited.
				for (int wait = 0; wait < 600 && records == null && !editor.HasExited; wait++)
				{
					Thread.Sleep(100);
					try
					{
						// Waiting for pt0102 to appear means an earlier or half-written file is
						// not taken. Read errors while the file is being written are swallowed,
						// and the loop tries again.
						if (File.Exists(shown) && File.ReadAllText(shown).Contains("pt0102"))
						{
							DataSet set = new DataSet();
							set.ReadXml(shown);
							records = set.Tables["Record"];
						}
					}
					catch (Exception) { }
				}
				Assert.NotNull(records);
				Assert.Equal(4, records.Rows.Count);
				Assert.Equal(new string[] { "269", "263", "265", "259" }, new string[] { (string)records.Rows[0]["Type"], (string)records.Rows[1]["Type"], (string)records.Rows[2]["Type"], (string)records.Rows[3]["Type"] });
				Assert.Equal("AB", records.Rows[0]["Data"]);
				Assert.Equal("ce0103", records.Rows[1]["Data"]);
				Assert.Equal("pt0102", records.Rows[2]["Data"]);
				// The call record shows XY, the text stored as template index 1.
				Assert.Equal("XY", records.Rows[2]["DisplayString"]);
				foreach (DataRow row in records.Rows)
					Assert.Equal("0", row["RecordStatus"]);
			}
			finally
			{
				// Kills the editor only if it is still running, then waits so its files are
				// released before the folder is deleted.
				if (editor != null && !editor.HasExited)
					editor.Kill();
				if (editor != null)
					editor.WaitForExit(5000);
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// The parent lists kept for the parser's template calls: a template keeps one row per
		/// ancestor, counted on its own row, and a call removed from a template no template calls
		/// drops the link.
		/// </summary>
		[Fact]
		public void ParentListsCountEachAncestorOnTheTemplateItself()
		{
			// Makes the form without running its constructor, so no window or controls exist.
			// SuppressFinalize keeps the finalizer off this half-made object.
			TemplateEditorForm editor = (TemplateEditorForm)FormatterServices.GetUninitializedObject(typeof(TemplateEditorForm));
			GC.SuppressFinalize(editor);
			// The only field set by hand; the tables themselves come from the form's own
			// CreateTemplateTables.
			typeof(TemplateEditorForm).GetField("m_nMaxTemplates", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, 5);
			// Reaches private methods by reflection; exceptions they throw arrive wrapped in
			// TargetInvocationException.
			Action<string, object[]> call = (name, args) => typeof(TemplateEditorForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(editor, args);
			call("CreateTemplateTables", null);
			// After 2<1, 3<1 and 3<2, template 3 counts parent 1 twice: once directly and once
			// through template 2, whose parent is 1. This gives 3<1x2.
			call("AddParent", new object[] { 2, 1 });
			call("AddParent", new object[] { 3, 1 });
			call("AddParent", new object[] { 3, 2 });
			DataTable parents = (DataTable)typeof(TemplateEditorForm).GetField("m_dtParentTable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
			Func<string> links = () => string.Join(" ", parents.Rows.Cast<DataRow>().Select(r => r["TemplateID"] + "<" + r["ParentID"] + "x" + r["Count"]));
			Assert.Equal("2<1x1 3<1x2 3<2x1", links());
			// Removing template 2's link to 1 drops only that row; template 3's counts stay as
			// they were.
			call("DeleteParent", new object[] { 2, 1 });
			Assert.Equal("3<1x2 3<2x1", links());
		}

		/// <summary>
		/// The properties panel saving a shared-data record: a template call typed into its
		/// upper-case data box becomes a template record, and one the template check refuses keeps
		/// its type and parent link.
		/// </summary>
		[Fact]
		public void PanelSavesATypedTemplateCallOnlyWhenTheCheckTakesIt()
		{
			// One shared-data record (type 263) holding ce0103. AcceptChanges makes the row start
			// out unchanged.
			DataTable records = new DataTable();
			foreach (string column in new string[] { "Type", "Data", "DataLength", "Justification", "RecordLength", "sharePrefix", "EOL", "SplValue", "RecordStatus", "LeadZero" })
				records.Columns.Add(column);
			records.Rows.Add("263", "ce0103", "6", "0", "0", "", "False", "0", "0", "False");
			records.AcceptChanges();
			// accept is what the template check returns; unlinked counts DeleteParent calls.
			bool accept = false;
			int unlinked = 0;
			using (PropertiesEditor panel = new PropertiesEditor())
			{
				panel.GetDataTable = () => records;
				panel.GetMessageString = id => "";
				panel.ValidateInputData = (field, data) => true;
				panel.Check_with_template = (data, dataLength, recordLength, justification, type, share, eol, special, leadZero) => accept;
				panel.GetActiveTemplateID = () => 1;
				panel.DeleteParent = (template, parent) => unlinked++;
				panel.MaxTemplates = 5;
				panel.OnRecordSelected(0);
				panel.ReadOnly = false;
				((TextBox)typeof(PropertiesEditor).GetField("TextEdit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel)).Text = "PT0103";
				Func<bool> save = () => (bool)typeof(PropertiesEditor).GetMethod("UpdateFields_To_XML", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null);

				// With the check refusing, save returns false and the row keeps its type and data.
				Assert.False(save());
				Assert.Equal(new object[] { "263", "ce0103" }, new object[] { records.Rows[0]["Type"], records.Rows[0]["Data"] });

				accept = true;
				// Once accepted, the record becomes type 265 and keeps the upper-case PT0103 as
				// typed.
				Assert.True(save());
				Assert.Equal(new object[] { "265", "PT0103" }, new object[] { records.Rows[0]["Type"], records.Rows[0]["Data"] });

				// Now a template record: a refused edit leaves its parent link alone.
				accept = false;
				Assert.False(save());
				Assert.Equal(0, unlinked);
				accept = true;
				Assert.True(save());
				// An accepted save of a template record calls DeleteParent once.
				Assert.Equal(1, unlinked);

				// Return saves only in edit mode.
				panel.ReadOnly = true;
				// Return while ReadOnly does not save, so unlinked stays 1.
				typeof(PropertiesEditor).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { Keys.Return });
				Assert.Equal(1, unlinked);
			}
		}
	}
}
