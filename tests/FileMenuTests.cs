/*
 * Checks the File menu and the load and save calls behind it, each on a settings file in its own
 * temporary folder, with file dialogs answered by typing a path and pressing OK.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CDRSettings.Tests
{
	public class FileMenuTests
	{
		private const string strSettings = "<CDRSettings><category name=\"A\"><setting name=\"s\" type=\"string\" value=\"1\"/></category></CDRSettings>";

		/// <summary>
		/// Starting on a missing file gives an empty tree. After Open, A\B and A\C share one A
		/// node, though no category named A is in the file.
		/// </summary>
		[Fact]
		public void OpenLoadsCategoryPathsAsOneTree()
		{
			string strPath = Ui.WriteSettings("<CDRSettings><category name=\"A\\B\"/><category name=\"A\\C\"/></CDRSettings>");
			Ui.Run(Path.Combine(Path.GetDirectoryName(strPath), "missing.xml"), main =>
			{
				Assert.Empty(Ui.Nodes(main));
				using(new Answers(Ui.Enter(strPath)))
					Ui.Click(main, "File", "Open");
				Assert.Equal(new[] { "A", "A\\B", "A\\C" }, Ui.Nodes(main));
			});
		}

		/// <summary>
		/// A missing file and a root other than CDRSettings fail with no dialog, while malformed
		/// XML and a save into a missing folder fail after one box each. Another thread can take
		/// the mutex afterwards.
		/// </summary>
		[Fact]
		public void FailedLoadAndSaveReturnFalseAndFreeTheLock()
		{
			string strForeign = Ui.WriteSettings("<Other><category name=\"A\"/></Other>");
			string strMalformed = Ui.WriteSettings("<CDRSettings><category name=\"A\"></CDRSettings>");
			Ui.Run(() =>
			{
				frmMain main = new frmMain();
				Assert.False(main.LoadXMLSettings(strForeign + ".missing"));
				Assert.False(main.LoadXMLSettings(strForeign));
				using(new Answers(Ui.Reply(DialogResult.OK)))
					Assert.False(main.LoadXMLSettings(strMalformed));
				Assert.True(Ui.LockIsFree(main));
				using(new Answers(Ui.Reply(DialogResult.OK)))
					Assert.False(main.SaveFormattedXML(Path.Combine(strMalformed + ".missing", "CDRSettings.xml")));
				Assert.True(Ui.LockIsFree(main));
				main.Dispose();
			});
		}

		[Fact]
		public void ReloadPicksUpChangeOnDisk()
		{
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				File.WriteAllText(strPath, "<CDRSettings><category name=\"A\"/><category name=\"B\"/></CDRSettings>");
				Ui.Click(main, "File", "Reload");
				Assert.Equal(new[] { "A", "B" }, Ui.Nodes(main));
			});
		}

		/// <summary>
		/// Save Formatted indents two spaces per level, with either line ending, and Save As writes
		/// the same text to the chosen file.
		/// </summary>
		[Fact]
		public void SaveFormattedIndentsAndSaveAsWritesChosenFile()
		{
			string strPath = Ui.WriteSettings(strSettings);
			string strCopy = Path.Combine(Path.GetDirectoryName(strPath), "copy.xml");
			Ui.Run(strPath, main =>
			{
				using(new Answers(Ui.Reply(DialogResult.OK)))
					Ui.Click(main, "File", "Save Formatted");
				Assert.Matches("\n  <category name=\"A\">\r?\n    <setting name=\"s\"", File.ReadAllText(strPath));
				using(new Answers(Ui.Enter(strCopy), Ui.Reply(DialogResult.OK)))
					Ui.Click(main, "File", "Save As");
				Assert.Equal(File.ReadAllText(strPath), File.ReadAllText(strCopy));
			});
		}

		[Fact]
		public void QuitClosesWindow()
		{
			string strPath = Ui.WriteSettings(strSettings);
			Ui.Run(strPath, main =>
			{
				Ui.Click(main, "File", "Quit");
				Assert.True(main.IsDisposed);
			});
		}
	}
}
