using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CDRSettings.Tests
{
	/// <summary>
	/// Drives frmMain as its user does: started as Main starts it, then through its menus, its
	/// controls and the modal dialogs it opens, all on one UI thread as in the program.
	/// </summary>
	internal static class Ui
	{
		private static readonly BlockingCollection<Action> s_work = new BlockingCollection<Action>();

		static Ui()
		{
			Thread thread = new Thread(() => { foreach(Action work in s_work.GetConsumingEnumerable()) work(); });
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public static void Run(Action body)
		{
			Exception error = null;
			ManualResetEventSlim done = new ManualResetEventSlim();
			s_work.Add(() => { try { body(); } catch(Exception ex) { error = ex; } finally { done.Set(); } });
			Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "the window did not return");
			if(error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>Writes a settings file into a new temporary folder.</summary>
		public static string WriteSettings(string strXml)
		{
			string strFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(strFolder);
			string strPath = Path.Combine(strFolder, "CDRSettings.xml");
			File.WriteAllText(strPath, strXml);
			return strPath;
		}

		/// <summary>
		/// Starts the editor on a settings file as Main does, shows its window, runs body on it
		/// on the UI thread, and closes it.
		/// </summary>
		public static void Run(string strPath, Action<frmMain> body)
		{
			Run(() =>
			{
				frmMain main = new frmMain();
				if(main.LoadXMLSettings(strPath))
					main.PopulateCategories();
				main.Show();
				try { body(main); }
				finally { main.Dispose(); }
			});
		}

		/// <summary>Whether another thread can take the settings file's lock now.</summary>
		public static bool LockIsFree(frmMain main)
		{
			return Task.Run(() =>
			{
				using(Mutex mutex = new Mutex(false, main.XML_GLOBAL_MUTEX))
				{
					bool bFree = mutex.WaitOne(0);
					if(bFree)
						mutex.ReleaseMutex();
					return bFree;
				}
			}).Result;
		}

		/// <summary>Clicks a menu item named by its texts, without accelerators and dots.</summary>
		public static void Click(Form form, params string[] path)
		{
			Menu menu = form.Menu;
			foreach(string strText in path)
				menu = menu.MenuItems.Cast<MenuItem>().Single(item => item.Text.Replace("&", "").TrimEnd('.') == strText);
			((MenuItem)menu).PerformClick();
		}

		public static TreeView Tree(Form form)
		{
			return form.Controls.OfType<TreeView>().Single();
		}

		/// <summary>The settings list, a row each as "name|type|value".</summary>
		public static string[] Rows(Form form)
		{
			return form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
				.Select(item => item.Text + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text).ToArray();
		}

		/// <summary>The tree, a line each as a node's full path.</summary>
		public static string[] Nodes(Form form)
		{
			return All(Tree(form).Nodes).Select(node => node.FullPath).ToArray();
		}

		/// <summary>Selects the tree node with this full path, as a click on it does.</summary>
		public static void Select(Form form, string strFullPath)
		{
			Tree(form).SelectedNode = All(Tree(form).Nodes).Single(node => node.FullPath == strFullPath);
		}

		public static void SelectRow(Form form, string strName)
		{
			ListView list = form.Controls.OfType<ListView>().Single();
			list.SelectedItems.Clear();
			list.Items.Cast<ListViewItem>().Single(item => item.Text == strName).Selected = true;
		}

		/// <summary>The category names in the file on disk, in document order.</summary>
		public static string[] CategoriesInFile(string strPath)
		{
			return Categories(strPath).Select(category => category.GetAttribute("name")).ToArray();
		}

		/// <summary>A category's settings in the file on disk, each as "name|type|value".</summary>
		public static string[] SettingsInFile(string strPath, string strCategory)
		{
			return Categories(strPath).Where(category => category.GetAttribute("name") == strCategory)
				.SelectMany(category => category.ChildNodes.OfType<XmlElement>().Where(setting => setting.Name == "setting"))
				.Select(setting => setting.GetAttribute("name") + "|" + setting.GetAttribute("type") + "|" + setting.GetAttribute("value")).ToArray();
		}

		private static IEnumerable<XmlElement> Categories(string strPath)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(strPath);
			return doc.GetElementsByTagName("category").Cast<XmlElement>();
		}

		private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
		{
			return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(All(node.Nodes)));
		}

		/// <summary>Answers a message box.</summary>
		public static Action<Form> Reply(DialogResult result)
		{
			return dialog => dialog.DialogResult = result;
		}

		public static readonly Action<Form> Cancel = dialog => dialog.CancelButton.PerformClick();

		/// <summary>
		/// Types into the dialog's text box, or a file dialog's file name box, and presses its
		/// default button.
		/// </summary>
		public static Action<Form> Enter(string strText)
		{
			return dialog =>
			{
				dialog.Controls.Cast<Control>().First(box => box is TextBox
					|| box.GetType() == typeof(ComboBox) && ((ComboBox)box).DropDownStyle == ComboBoxStyle.DropDown).Text = strText;
				dialog.AcceptButton.PerformClick();
			};
		}
	}

	/// <summary>
	/// Answers the modal dialogs that open while it is alive, one step each in turn, from a
	/// timer on the UI thread. A dialog beyond the steps is cancelled and fails the test. Dispose
	/// checks that every step was taken.
	/// </summary>
	internal sealed class Answers : IDisposable
	{
		private readonly Queue<Action<Form>> m_steps;
		private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
		private Form m_last;
		private Exception m_error;

		public Answers(params Action<Form>[] steps)
		{
			m_steps = new Queue<Action<Form>>(steps);
			m_timer.Interval = 50;
			m_timer.Tick += OnTick;
			m_timer.Start();
		}

		private void OnTick(object sender, EventArgs e)
		{
			Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
			if(dialog == null || dialog == m_last)
				return;
			m_last = dialog;
			try { m_steps.Dequeue()(dialog); }
			catch(Exception ex) { m_error = ex; dialog.DialogResult = DialogResult.Cancel; }
		}

		public void Dispose()
		{
			m_timer.Dispose();
			if(m_error != null)
				ExceptionDispatchInfo.Capture(m_error).Throw();
			Assert.True(m_steps.Count == 0, m_steps.Count + " dialog(s) never opened");
		}
	}
}
