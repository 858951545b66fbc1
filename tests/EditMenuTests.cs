/*
 * Checks frmMain's Edit menu end to end through the Ui harness. Each test writes a settings file
 * to a fresh temporary folder and opens the editor on it. It then selects a tree node, and often a
 * list row, and clicks a menu item while an Answers object replies to the dialogs in the order
 * given. Results are checked both on screen and in the file reread from disk, so each edit must
 * already be saved when its click returns.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CDRSettings.Tests
{
	public class EditMenuTests
	{
		// A category nested in another, and one whose name holds both kinds of quote.
		private const string strQuoted = "A\\It's \"odd\"";
		/// <summary>
		/// The quoted category is a child element of A, yet its name attribute holds the full path,
		/// and &amp;quot; decodes so that name equals strQuoted.
		/// </summary>
		private const string strSettings = "<CDRSettings><category name=\"A\">"
			+ "<setting name=\"s1\" type=\"string\" value=\"one\"/><setting name=\"s2\" type=\"int\" value=\"2\"/>"
			+ "<category name=\"A\\It's &quot;odd&quot;\"><setting name=\"q\" type=\"string\" value=\"quoted\"/></category>"
			+ "</category></CDRSettings>";

		/// <summary>
		/// A lists only s1 and s2, because the setting inside the nested category belongs to that
		/// category's node.
		/// </summary>
		[Fact]
		public void SelectingNodeListsItsSettings()
		{
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, "A");
				Assert.Equal(new[] { "s1|string|one", "s2|int|2" }, Ui.Rows(main));
				Ui.Select(main, strQuoted);
				Assert.Equal(new[] { "q|string|quoted" }, Ui.Rows(main));
			});
		}

		[Fact]
		public void ModifyWritesNewTypeAndValue()
		{
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, strQuoted);
				Ui.SelectRow(main, "q");
				string strShown = null;
				// Records the dialog's fields before changing them, which shows that Modify fills
				// the dialog from the selected row.
				using(new Answers(dialog =>
				{
					frmEditSetting edit = (frmEditSetting)dialog;
					strShown = edit.SettingName + "|" + edit.SettingType + "|" + edit.SettingValue;
					edit.SettingType = "int";
					edit.SettingValue = "7";
					dialog.AcceptButton.PerformClick();
				}))
					Ui.Click(main, "Edit", "Modify Setting");
				Assert.Equal("q|string|quoted", strShown);
				Assert.Equal(new[] { "q|int|7" }, Ui.SettingsInFile(strPath, strQuoted));
				Assert.Equal(new[] { "q|int|7" }, Ui.Rows(main));
			});
		}

		/// <summary>
		/// Only the name changes: type and value keep their prefilled values, and the renamed
		/// setting stays first, where s1 was.
		/// </summary>
		[Fact]
		public void ModifyWithNewNameRenames()
		{
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, "A");
				Ui.SelectRow(main, "s1");
				using(new Answers(dialog =>
				{
					((frmEditSetting)dialog).SettingName = "renamed";
					dialog.AcceptButton.PerformClick();
				}))
					Ui.Click(main, "Edit", "Modify Setting");
				Assert.Equal(new[] { "renamed|string|one", "s2|int|2" }, Ui.SettingsInFile(strPath, "A"));
				Assert.Equal(new[] { "renamed|string|one", "s2|int|2" }, Ui.Rows(main));
			});
		}

		/// <summary>
		/// Cancel leaves the file and list as they were. OK with a name and value but an untouched
		/// type appends s3 last, with type string.
		/// </summary>
		[Fact]
		public void InsertAddsSettingOnOkAndNothingOnCancel()
		{
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, "A");
				using(new Answers(Ui.Cancel))
					Ui.Click(main, "Edit", "Insert Setting");
				Assert.Equal(new[] { "s1|string|one", "s2|int|2" }, Ui.SettingsInFile(strPath, "A"));
				Assert.Equal(new[] { "s1|string|one", "s2|int|2" }, Ui.Rows(main));

				using(new Answers(dialog =>
				{
					frmEditSetting edit = (frmEditSetting)dialog;
					edit.SettingName = "s3";
					edit.SettingValue = "three";
					dialog.AcceptButton.PerformClick();
				}))
					Ui.Click(main, "Edit", "Insert Setting");
				Assert.Equal(new[] { "s1|string|one", "s2|int|2", "s3|string|three" }, Ui.SettingsInFile(strPath, "A"));
			});
		}

		/// <summary>
		/// The confirmation box decides the outcome: No keeps s1 on disk, and Yes removes it from
		/// the file and the list.
		/// </summary>
		[Fact]
		public void DeleteSettingRemovesItOnlyAfterYes()
		{
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, "A");
				Ui.SelectRow(main, "s1");
				using(new Answers(Ui.Reply(DialogResult.No)))
					Ui.Click(main, "Edit", "Delete Setting");
				Assert.Equal(new[] { "s1|string|one", "s2|int|2" }, Ui.SettingsInFile(strPath, "A"));

				using(new Answers(Ui.Reply(DialogResult.Yes)))
					Ui.Click(main, "Edit", "Delete Setting");
				Assert.Equal(new[] { "s2|int|2" }, Ui.SettingsInFile(strPath, "A"));
				Assert.Equal(new[] { "s2|int|2" }, Ui.Rows(main));
			});
		}

		/// <summary>
		/// Deleting A removes A and every category whose name starts with A and a backslash, at any
		/// depth, while AB, which only shares the letters, survives.
		/// </summary>
		[Fact]
		public void DeleteKeyRemovesCategoryAndAllBelowIt()
		{
			string strPath = Ui.WriteSettings("<CDRSettings><category name=\"A\"/><category name=\"A\\B\"/><category name=\"A\\B\\C\"/><category name=\"AB\"/></CDRSettings>");
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, "A");
				using(new Answers(Ui.Reply(DialogResult.Yes)))
					Ui.Click(main, "Edit", "Delete Key");
				Assert.Equal(new[] { "AB" }, Ui.CategoriesInFile(strPath));
				Assert.Equal(new[] { "AB" }, Ui.Nodes(main));
			});
		}

		/// <summary>
		/// The file is broken after loading. Each edit is confirmed with Yes and its error box
		/// closed with OK, and saving shows one box. The file keeps the broken text, and the quoted
		/// category then lists nothing.
		/// </summary>
		[Fact]
		public void EditsAfterAFailedReloadLeaveTheFileAlone()
		{
			const string strBroken = "<CDRSettings><category name=\"A\">";
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, "A");
				Ui.SelectRow(main, "s1");
				File.WriteAllText(strPath, strBroken);
				using(new Answers(Ui.Reply(DialogResult.Yes), Ui.Reply(DialogResult.OK)))
					Ui.Click(main, "Edit", "Delete Setting");
				using(new Answers(Ui.Reply(DialogResult.Yes), Ui.Reply(DialogResult.OK)))
					Ui.Click(main, "Edit", "Delete Key");
				using(new Answers(Ui.Reply(DialogResult.OK)))
					Ui.Click(main, "File", "Save Formatted");
				Assert.Equal(strBroken, File.ReadAllText(strPath));
				Ui.Select(main, strQuoted);
				Assert.Empty(Ui.Rows(main));
			});
		}

		/// <summary>
		/// Cancel adds nothing. A typed name is joined to the selected path with a backslash. X\Y
		/// writes the single category A\X\Y, yet the tree also shows an A\X node.
		/// </summary>
		[Fact]
		public void NewKeyAddsCategoryUnderSelection()
		{
			string strPath = Ui.WriteSettings("<CDRSettings><category name=\"A\"/></CDRSettings>");
			Ui.Run(strPath, main =>
			{
				Ui.Select(main, "A");
				using(new Answers(Ui.Cancel))
					Ui.Click(main, "Edit", "New Key");
				Assert.Equal(new[] { "A" }, Ui.CategoriesInFile(strPath));

				using(new Answers(Ui.Enter("Sub")))
					Ui.Click(main, "Edit", "New Key");
				Assert.Equal(new[] { "A", "A\\Sub" }, Ui.CategoriesInFile(strPath));
				Assert.Equal(new[] { "A", "A\\Sub" }, Ui.Nodes(main));

				Ui.Select(main, "A");
				using(new Answers(Ui.Enter("X\\Y")))
					Ui.Click(main, "Edit", "New Key");
				Assert.Equal(new[] { "A", "A\\Sub", "A\\X\\Y" }, Ui.CategoriesInFile(strPath));
				Assert.Equal(new[] { "A", "A\\Sub", "A\\X", "A\\X\\Y" }, Ui.Nodes(main));
			});
		}

		/// <summary>
		/// On an empty root, answering Yes adds six distinct categories, among them the one below
		/// with settings 1 to 5 in order, and its node shows in the tree.
		/// </summary>
		[Fact]
		public void AddDefaultWritesDefaultSettingsOnce()
		{
			string strPath = Ui.WriteSettings("<CDRSettings/>");
			string strModules = "Software\\Melretra Technologies, Inc.\\CDR\\Modules";
			Ui.Run(strPath, main =>
			{
				using(new Answers(Ui.Reply(DialogResult.Yes)))
					Ui.Click(main, "Edit", "Add Default Data Settings");
				string[] categories = Ui.CategoriesInFile(strPath);
				Assert.Equal(6, categories.Length);
				Assert.Equal(6, categories.Distinct().Count());
				Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Ui.SettingsInFile(strPath, strModules).Select(row => row.Split('|')[0]));
				Assert.Contains(strModules, Ui.Nodes(main));
			});
		}
	}
}
