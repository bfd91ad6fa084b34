/*
 * These tests check SecurityUtils file round trips, BladeMsgTranslator's choice between the chosen
 * language and English, and how FenneTecView builds its tabs and handles arrow keys. Data files
 * are read from the data folder beside the test assembly. The tree tests resolve node names
 * through GetBladeTreeNodeName, so each title is "Text" plus its ID and can be checked.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Blade;
using InsiteSecurity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The security file format, the message translator and the tree view.
	/// </summary>
	public class SharedPartsTests
	{
		static string Data(string name) { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name); }

		static DataSet Sample()
		{
			DataSet ds = new DataSet("Setup");
			DataTable t = ds.Tables.Add("Variable");
			t.Columns.Add("ID"); t.Columns.Add("Value");
			t.Rows.Add("CapacityUnit", "kg");
			// The non-ASCII character checks that encryption and decryption keep characters
			// outside ASCII.
			t.Rows.Add("Description", "Scale ¤ one");
			return ds;
		}

		[Fact]
		public void EncryptedFileReadsBackAndHidesItsText()
		{
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(SecurityUtils.EncryptFile(Sample(), file));
				// A column name absent from the raw file shows that the text is not stored as
				// plain XML.
				Assert.DoesNotContain("CapacityUnit", File.ReadAllText(file));

				DataSet back = new DataSet();
				Assert.True(SecurityUtils.DecryptFile(back, file));
				Assert.Equal(2, back.Tables["Variable"].Rows.Count);
				Assert.Equal("kg", back.Tables["Variable"].Rows[0]["Value"]);
				Assert.Equal("Scale ¤ one", back.Tables["Variable"].Rows[1]["Value"]);
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void PlainXmlPassesThroughDecrypt()
		{
			string file = Path.GetTempFileName();
			try
			{
				// DecryptFile is given a plain WriteXml file, so it must also accept unencrypted
				// input.
				Sample().WriteXml(file);
				DataSet back = new DataSet();
				Assert.True(SecurityUtils.DecryptFile(back, file));
				Assert.Equal("kg", back.Tables["Variable"].Rows[0]["Value"]);
			}
			finally { File.Delete(file); }
		}

		[Fact]
		public void TranslatorPrefersLanguageThenFallsBackToEnglish()
		{
			BladeMsgTranslator translator = new BladeMsgTranslator();
			Assert.True(translator.SetEnglishMessageFile(1, Data("English.xml")));
			Assert.Equal("Scale", translator.GetMessage(100));

			Assert.True(translator.SetMessageFile(2, Data("German.xml")));
			Assert.Equal("Waage", translator.GetMessage(100));
			Assert.Equal("Application", translator.GetMessage(101));   // missing column
			Assert.Equal("Capacity", translator.GetMessage(201));      // empty text
			// An ID found in neither file gives an empty string, not null.
			Assert.Equal("", translator.GetMessage(999));

			// Language 0 with the same German file makes lookups return the English text.
			Assert.True(translator.SetMessageFile(0, Data("German.xml")));
			Assert.Equal("Scale", translator.GetMessage(100));
		}

		[Fact]
		public void CreateTreeMakesOneTitledTabPerGroup()
		{
			FenneTecView view = new FenneTecView();
			view.Size = new System.Drawing.Size(300, 400);
			view.GetBladeTreeNodeName += delegate(int id) { return "Text" + id; };

			Assert.True(view.CreateTree(Data("Tree.xml")));
			Assert.Equal(2, view.GetTabPageCount());
			Assert.Equal("Text100", view.GetTabPageName(0));
			Assert.Equal("Text101", view.GetTabPageName(1));

			DataRow[] forms = view.GetSetupTreeFieldInfo(0);
			Assert.Single(forms);
			Assert.Equal("Zero.xml", forms[0]["FormName"]);
			Assert.Equal("Unit.xml", view.GetSetupTreeFieldInfo(1)[0]["FormName"]);
		}

		[Fact]
		public void ArrowKeyRefusedByTheHostLeavesTheTreeWhereItWas()
		{
			FenneTecView view = new FenneTecView();
			view.GetBladeTreeNodeName += delegate(int id) { return "Text" + id; };
			bool leave = true;
			view.BladeTreeBeforeNodeSelect += delegate(bool fromTree) { return leave; };
			Assert.True(view.CreateTree(Data("Tree.xml")));
			Form window = new Form();
			window.Controls.Add(view);
			window.Show();
			Control first = view;
			// Descends through each first child until the BladeTreeView is reached, which requires
			// it to be nested along first children.
			while (!(first is BladeTreeView))
				first = first.Controls[0];
			BladeTreeView tree = (BladeTreeView)first;
			tree.ExpandAll();
			tree.SelectedNode = tree.Nodes[0];
			// The private key handler is invoked through reflection with the tree as sender, so no
			// real keystroke or focus is needed.
			MethodInfo key = typeof(BladeTreeView).GetMethod("onKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);

			leave = false;   // the shown form is not valid: the host keeps it
			// With the host refusing, Down must leave the selection on Text201; once the host
			// allows it, the same key moves on to Text202.
			key.Invoke(tree, new object[] { tree, new KeyEventArgs(Keys.Down) });
			Assert.Equal("Text201", tree.SelectedNode.Text);
			leave = true;
			key.Invoke(tree, new object[] { tree, new KeyEventArgs(Keys.Down) });
			Assert.Equal("Text202", tree.SelectedNode.Text);
			window.Dispose();
		}
	}
}
