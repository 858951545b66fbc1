/*
 * A Windows Forms editor for an XML settings document whose root element must be CDRSettings.
 * Categories are flat category elements whose name attribute holds a backslash-separated path, and
 * each one holds setting children with name, type and value attributes. The tree is built by
 * splitting those paths, and selecting a tree node lists its settings. Every edit first reloads
 * the file, then changes the in-memory XmlDocument and writes it back indented. Each load and save
 * holds a named system mutex, so processes using the same name do not interleave. The document,
 * its navigator and the file path are shared by all handlers, and PopulateCategories works only
 * after a successful LoadXMLSettings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Threading;


namespace CDRSettings
{
	/// <summary>
	/// Main window: category tree on the left, settings of the selected category on the right. All
	/// document state lives in the three m_ fields, which every handler reads and most reload.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		#region Private Data Members
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuFileOpen;
		private System.Windows.Forms.MenuItem menuQuit;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.TreeView treeNodes;
		private System.Windows.Forms.ListView listSettings;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.ColumnHeader colSetting;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colValue;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The document being edited. LoadXMLSettings replaces it with a new instance on every
		/// call, so nodes taken from it before a reload belong to the old document.
		/// </summary>
		private XmlDocument m_xmlDocSettings;
		/// <summary>
		/// Set only when a load succeeds with a CDRSettings root. It is null after any failed load,
		/// which treeNodes_AfterSelect checks.
		/// </summary>
		private XPathNavigator m_xmlDocNavigator;
		/// <summary>
		/// File that later reloads and saves use. It is set once the file parses, even when the
		/// root name is then rejected, so Reload retries the same file.
		/// </summary>
		private string m_strSettingsFilePath;
		/// <summary>
		/// The Global\ prefix places the mutex in the machine-wide namespace, so processes in other
		/// sessions that open this name contend for the same lock.
		/// </summary>
		public string XML_GLOBAL_MUTEX = @"Global\ScHiCkteCH_CdRxmLSeTtIngs_file";
		private System.Windows.Forms.MenuItem menuEdit;
		private System.Windows.Forms.MenuItem menuEditInsert;
		private System.Windows.Forms.MenuItem menuEditDelete;
		private System.Windows.Forms.MenuItem menuEditModify;
		private System.Windows.Forms.ImageList imageListFolders;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuEditNewKey;
		private System.Windows.Forms.MenuItem menuEditDeleteKey;
		private System.Windows.Forms.MenuItem menuFileSaveFormatted;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuFileReload;
        private System.Windows.Forms.MenuItem menuFileSaveAs;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.MenuItem menuEditAddDefault;
        private System.Windows.Forms.MenuItem menuItem6;
        private ContextMenu contextEditSettings;
        private MenuItem menuContextEditInsert;
        private MenuItem menuContextEditModify;
        private MenuItem menuContextEditDelete;
        private ContextMenu contextEditKeys;
        private MenuItem menuEditKeysNew;
        private MenuItem menuEditKeysDelete;
        private OpenFileDialog openFileDialog1;
		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Only builds the controls. No document exists until LoadXMLSettings is called.
		/// </summary>
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuFileOpen = new System.Windows.Forms.MenuItem();
            this.menuFileReload = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuFileSaveFormatted = new System.Windows.Forms.MenuItem();
            this.menuFileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuQuit = new System.Windows.Forms.MenuItem();
            this.menuEdit = new System.Windows.Forms.MenuItem();
            this.menuEditInsert = new System.Windows.Forms.MenuItem();
            this.menuEditModify = new System.Windows.Forms.MenuItem();
            this.menuEditDelete = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuEditNewKey = new System.Windows.Forms.MenuItem();
            this.menuEditDeleteKey = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuEditAddDefault = new System.Windows.Forms.MenuItem();
            this.treeNodes = new System.Windows.Forms.TreeView();
            this.contextEditKeys = new System.Windows.Forms.ContextMenu();
            this.menuEditKeysNew = new System.Windows.Forms.MenuItem();
            this.menuEditKeysDelete = new System.Windows.Forms.MenuItem();
            this.imageListFolders = new System.Windows.Forms.ImageList(this.components);
            this.listSettings = new System.Windows.Forms.ListView();
            this.colSetting = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colValue = new System.Windows.Forms.ColumnHeader();
            this.contextEditSettings = new System.Windows.Forms.ContextMenu();
            this.menuContextEditInsert = new System.Windows.Forms.MenuItem();
            this.menuContextEditModify = new System.Windows.Forms.MenuItem();
            this.menuContextEditDelete = new System.Windows.Forms.MenuItem();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuEdit});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileOpen,
            this.menuFileReload,
            this.menuItem2,
            this.menuFileSaveFormatted,
            this.menuFileSaveAs,
            this.menuItem4,
            this.menuQuit});
            this.menuFile.Text = "&File";
            // 
            // menuFileOpen
            // 
            this.menuFileOpen.Index = 0;
            this.menuFileOpen.Text = "&Open";
            this.menuFileOpen.Click += new System.EventHandler(this.menuFileOpen_Click);
            // 
            // menuFileReload
            // 
            this.menuFileReload.Index = 1;
            this.menuFileReload.Text = "&Reload";
            this.menuFileReload.Click += new System.EventHandler(this.menuFileReload_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.Text = "-";
            // 
            // menuFileSaveFormatted
            // 
            this.menuFileSaveFormatted.Index = 3;
            this.menuFileSaveFormatted.Text = "&Save Formatted";
            this.menuFileSaveFormatted.Click += new System.EventHandler(this.menuFileSaveFormatted_Click);
            // 
            // menuFileSaveAs
            // 
            this.menuFileSaveAs.Index = 4;
            this.menuFileSaveAs.Text = "Save &As...";
            this.menuFileSaveAs.Click += new System.EventHandler(this.menuFileSaveAs_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 5;
            this.menuItem4.Text = "-";
            // 
            // menuQuit
            // 
            this.menuQuit.Index = 6;
            this.menuQuit.Text = "&Quit";
            this.menuQuit.Click += new System.EventHandler(this.menuQuit_Click);
            // 
            // menuEdit
            // 
            this.menuEdit.Index = 1;
            this.menuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuEditInsert,
            this.menuEditModify,
            this.menuEditDelete,
            this.menuItem1,
            this.menuEditNewKey,
            this.menuEditDeleteKey,
            this.menuItem6,
            this.menuEditAddDefault});
            this.menuEdit.Text = "&Edit";
            // 
            // menuEditInsert
            // 
            this.menuEditInsert.Index = 0;
            this.menuEditInsert.Text = "&Insert Setting...";
            this.menuEditInsert.Click += new System.EventHandler(this.menuEditInsert_Click);
            // 
            // menuEditModify
            // 
            this.menuEditModify.Index = 1;
            this.menuEditModify.Text = "&Modify Setting...";
            this.menuEditModify.Click += new System.EventHandler(this.menuEditModify_Click);
            // 
            // menuEditDelete
            // 
            this.menuEditDelete.Index = 2;
            this.menuEditDelete.Text = "&Delete Setting";
            this.menuEditDelete.Click += new System.EventHandler(this.menuEditDelete_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // menuEditNewKey
            // 
            this.menuEditNewKey.Index = 4;
            this.menuEditNewKey.Text = "New Key...";
            this.menuEditNewKey.Click += new System.EventHandler(this.menuEditNewKey_Click);
            // 
            // menuEditDeleteKey
            // 
            this.menuEditDeleteKey.Index = 5;
            this.menuEditDeleteKey.Text = "Delete Key";
            this.menuEditDeleteKey.Click += new System.EventHandler(this.menuEditDeleteKey_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 6;
            this.menuItem6.Text = "-";
            this.menuItem6.Visible = false;
            // 
            // menuEditAddDefault
            // 
            this.menuEditAddDefault.Index = 7;
            this.menuEditAddDefault.Text = "Add Default Data Settings";
            this.menuEditAddDefault.Visible = false;
            this.menuEditAddDefault.Click += new System.EventHandler(this.menuEditAddDefault_Click);
            // 
            // treeNodes
            // 
            this.treeNodes.ContextMenu = this.contextEditKeys;
            this.treeNodes.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeNodes.FullRowSelect = true;
            this.treeNodes.HideSelection = false;
            this.treeNodes.HotTracking = true;
            this.treeNodes.ImageList = this.imageListFolders;
            this.treeNodes.Location = new System.Drawing.Point(0, 0);
            this.treeNodes.Name = "treeNodes";
            this.treeNodes.SelectedImageIndex = 1;
            this.treeNodes.Size = new System.Drawing.Size(216, 417);
            this.treeNodes.TabIndex = 0;
            this.treeNodes.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.treeNodes_AfterExpand);
            this.treeNodes.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.treeNodes_AfterCollapse);
            this.treeNodes.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeNodes_AfterSelect);
            // 
            // contextEditKeys
            // 
            this.contextEditKeys.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuEditKeysNew,
            this.menuEditKeysDelete});
            // 
            // menuEditKeysNew
            // 
            this.menuEditKeysNew.Index = 0;
            this.menuEditKeysNew.Text = "New Key...";
            this.menuEditKeysNew.Click += new System.EventHandler(this.menuEditNewKey_Click);
            // 
            // menuEditKeysDelete
            // 
            this.menuEditKeysDelete.Index = 1;
            this.menuEditKeysDelete.Text = "Delete Key";
            this.menuEditKeysDelete.Click += new System.EventHandler(this.menuEditDeleteKey_Click);
            // 
            // imageListFolders
            // 
            this.imageListFolders.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imageListFolders.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListFolders.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListFolders.ImageStream")));
            this.imageListFolders.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // listSettings
            // 
            this.listSettings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSetting,
            this.colType,
            this.colValue});
            this.listSettings.ContextMenu = this.contextEditSettings;
            this.listSettings.Dock = System.Windows.Forms.DockStyle.Right;
            this.listSettings.FullRowSelect = true;
            this.listSettings.GridLines = true;
            this.listSettings.Location = new System.Drawing.Point(216, 0);
            this.listSettings.Name = "listSettings";
            this.listSettings.Size = new System.Drawing.Size(584, 417);
            this.listSettings.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listSettings.TabIndex = 1;
            this.listSettings.View = System.Windows.Forms.View.Details;
            this.listSettings.DoubleClick += new System.EventHandler(this.listSettings_DoubleClick);
            // 
            // colSetting
            // 
            this.colSetting.Text = "Setting";
            this.colSetting.Width = 235;
            // 
            // colType
            // 
            this.colType.Text = "Type";
            this.colType.Width = 97;
            // 
            // colValue
            // 
            this.colValue.Text = "Value";
            this.colValue.Width = 248;
            // 
            // contextEditSettings
            // 
            this.contextEditSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuContextEditInsert,
            this.menuContextEditModify,
            this.menuContextEditDelete});
            // 
            // menuContextEditInsert
            // 
            this.menuContextEditInsert.Index = 0;
            this.menuContextEditInsert.Text = "&Insert Setting...";
            this.menuContextEditInsert.Click += new System.EventHandler(this.menuEditInsert_Click);
            // 
            // menuContextEditModify
            // 
            this.menuContextEditModify.Index = 1;
            this.menuContextEditModify.Text = "&Modify Setting...";
            this.menuContextEditModify.Click += new System.EventHandler(this.menuEditModify_Click);
            // 
            // menuContextEditDelete
            // 
            this.menuContextEditDelete.Index = 2;
            this.menuContextEditDelete.Text = "&Delete Setting";
            this.menuContextEditDelete.Click += new System.EventHandler(this.menuEditDelete_Click);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(216, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 417);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(800, 417);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.listSettings);
            this.Controls.Add(this.treeNodes);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "frmMain";
            this.Text = "CDR Settings Editor";
            this.ResumeLayout(false);

        }
		#endregion

		#region Main entry point
		/// <summary>
		/// Windows Forms and its common dialogs need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() 
		{

			frmMain m = new frmMain();
			
			string strAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			string strSettingsFile = "Melretra Technologies\\CDR\\CDRSettings.xml";
			string strSettingsPath = strAppDataFolder + "\\"+ strSettingsFile;
			// The tree is filled only on success, because PopulateCategories queries the
			// navigator. On failure the window still opens with an empty tree.
			if(m.LoadXMLSettings(strSettingsPath))
				m.PopulateCategories();
			
			Application.Run(m);
		}
		#endregion

		#region Private Methods and Functions
		private void menuQuit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuFileOpen_Click(object sender, System.EventArgs e)
		{
			// On OK, a successful load replaces the document and path, and the tree is rebuilt
			// from the new file.
			openFileDialog1.DefaultExt = ".xml";
			DialogResult res = openFileDialog1.ShowDialog(this);
			if(res == DialogResult.OK)
				if(LoadXMLSettings(openFileDialog1.FileName))
					PopulateCategories();
		}

		/// <summary>
		/// Returns true only when the file exists, the lock is obtained within one second, the XML
		/// parses and the root is CDRSettings. Parse, I/O and access errors are shown in a message
		/// box and give false. A missing file or a lock timeout gives false silently.
		/// </summary>
		public bool LoadXMLSettings(string strFilePath)
		{
			bool bResult = false;

			try
			{
				// Reset before the existence check, so every failed load leaves an empty document
				// with no root and a null navigator.
				m_xmlDocNavigator = null;
				m_xmlDocSettings = new XmlDocument();
				// With no resolver, external resources referenced by the file, such as a DTD, are
				// not fetched.
				m_xmlDocSettings.XmlResolver = null;
				if(!File.Exists(strFilePath))
					return false;

				Mutex mutex = new Mutex(false, this.XML_GLOBAL_MUTEX);
				// The mutex is created unowned and waited on for up to 1000 ms. On timeout, only
				// the handle is closed, since the lock was never held.
				if(!mutex.WaitOne(1000, false))
				{
					mutex.Close();
					return false;
				}

				// The lock is released also when the file cannot be read or parsed.
				try
				{
					m_xmlDocSettings.Load(strFilePath);
				}
				finally
				{
					mutex.ReleaseMutex();
					mutex.Close();
				}

				m_strSettingsFilePath = strFilePath;
				if(m_xmlDocSettings.DocumentElement.Name == "CDRSettings") 
				{ 
					m_xmlDocNavigator = m_xmlDocSettings.CreateNavigator();
					bResult = true; 
				}
				else bResult = false;
			}
			catch(XmlException ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message);
			}
			catch(IOException ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message);
			}
			catch(UnauthorizedAccessException ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message);
			}

			return bResult;
		}

		/// <summary>
		/// Writes the whole in-memory document to the given path while holding the same lock, and
		/// returns true only if the write completed. It does not change m_strSettingsFilePath, so
		/// Save As writes a copy and later edits still go to the loaded file.
		/// </summary>
		public bool SaveFormattedXML(string strDestinationFilePath)
		{
			bool bResult = false;
			if(strDestinationFilePath == null)
				return false;
			try
			{
				Mutex mutex = new Mutex(false, this.XML_GLOBAL_MUTEX);
				if(!mutex.WaitOne(1000, false))
				{
					mutex.Close();
					return false;
				}

				// A null encoding makes the writer use UTF-8. Indented formatting is why the menu
				// item is called Save Formatted. The writer and the lock are released also when
				// the file cannot be written.
				XmlTextWriter xw = null;
				try
				{
					// Opening the writer with a path creates the file or overwrites an existing
					// one.
					xw = new XmlTextWriter(strDestinationFilePath, null);
					xw.Formatting = Formatting.Indented;
					m_xmlDocSettings.Save(xw);
					xw.Flush();
				}
				finally
				{
					if(xw != null)
						xw.Close();
					mutex.ReleaseMutex();
					mutex.Close();
				}

				bResult = true;
			}
			catch(XmlException ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message);
			}
			catch(IOException ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message);
			}
			catch(UnauthorizedAccessException ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message);
			}
			return bResult;
		}

		/// <summary>
		/// XPath 1.0 string literals have no escape character, so the code picks a quote that the
		/// value lacks. When both kinds occur, it splits on single quotes into concat(). Example:
		/// a'b"c becomes concat('a',"'",'b"c').
		/// </summary>
		private static string XPathLiteral(string value)
		{
			if(value.IndexOf('\'') == -1)
				return "'" + value + "'";
			if(value.IndexOf('"') == -1)
				return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		/// <summary>
		/// Splits only at the first backslash, finds or creates a child node for that segment, then
		/// recurses on the rest. Example: A\B\C gives A then B\C, so A, B and C are found or
		/// created one level at a time. Repeated paths reuse existing nodes through an exact,
		/// case-sensitive text match.
		/// </summary>
		private void SplitCategoryAndAddNodes(TreeNode tnParent, string strCategory)
		{
			string[] strSplit = strCategory.Split(new char[] {'\\'}, 2);
			string strCurrentCategory = strSplit[0];

			TreeNodeCollection nodesContainer = null;
			if(tnParent == null)
				nodesContainer = treeNodes.Nodes;
			else nodesContainer = tnParent.Nodes;

			TreeNode tnCurrent = null;
			foreach(TreeNode tn in nodesContainer)
			{
				if(tn.Text == strCurrentCategory)
				{
					tnCurrent = tn;
					break;
				}
			}

			if(tnCurrent == null)
			{
				// A missing name attribute reads as an empty string, and a leading backslash
				// yields an empty first segment. Both add a node with empty text.
				tnCurrent = nodesContainer.Add(strCurrentCategory);
			}

			if(strSplit.Length > 1)
			{
				SplitCategoryAndAddNodes(tnCurrent, strSplit[1]);
			}
		}

		/// <summary>
		/// Rebuilds the tree from every category element at any depth and returns the number of
		/// top-level nodes. Callers use that count to decide whether Nodes[0] can be selected.
		/// </summary>
		public int PopulateCategories()
		{
			treeNodes.Nodes.Clear();
			// FullPath joins node texts with this separator, so a node's FullPath equals the name
			// attribute that the XPath queries in the handlers match on.
			treeNodes.PathSeparator = @"\";
			try
			{
				XPathNodeIterator objiter = m_xmlDocNavigator.SelectDescendants("category", "", false);
				if(objiter != null)
				{
					while(objiter.MoveNext())
					{
						string strCat = objiter.Current.GetAttribute("name", "");
						SplitCategoryAndAddNodes(null, strCat);
					}
				}
			}
			catch(XPathException ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message);
			}

			// Expanding raises AfterExpand for each node, which switches it to image 1.
			treeNodes.ExpandAll();

			return treeNodes.Nodes.Count;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Lists the setting children of the first category whose name equals the selected node's
		/// full path. The column order (name, type, value) is what menuEditModify reads back
		/// through SubItems[1] and [2].
		/// </summary>
		private void treeNodes_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode node = e.Node;

			try
			{
				listSettings.Items.Clear();
				// After a failed load there is no document to query, and the list stays empty.
				if(m_xmlDocNavigator == null)
					return;

				string sNodeName = node.FullPath;
				XPathNodeIterator objIterCat = m_xmlDocNavigator.Select("//category[@name=" + XPathLiteral(sNodeName) + "]");
				objIterCat.MoveNext();
				XPathNavigator objNavCat = objIterCat.Current;
				XPathNodeIterator objSettings = objNavCat.SelectChildren("setting", "");
				while(objSettings.MoveNext()) 
				{
					string name 		= objSettings.Current.GetAttribute("name", "");
					string type 		= objSettings.Current.GetAttribute("type", "");
					string value 		= objSettings.Current.GetAttribute("value", "");

					ListViewItem itm = listSettings.Items.Add(name);
					itm.SubItems.Add(type);
					itm.SubItems.Add(value);
					// The category path rides in the Tag so that modify can find the setting after
					// the reload.
					itm.Tag = sNodeName;
				}

			} catch(Exception ex)
			{ throw ex; }

		}

		private void listSettings_DoubleClick(object sender, EventArgs e)
		{
			// Double-clicking a row edits the selected setting exactly as the Modify menu does.
			this.menuEditModify_Click(sender, e);
		}

		/// <summary>
		/// Opens the edit dialog prefilled from the first selected row. On OK it reloads the file,
		/// so changes written by others are kept, then calls SetSetting with the row's old name and
		/// category path and saves. The list is rebuilt from the document whether or not the dialog
		/// was confirmed.
		/// </summary>
		private void menuEditModify_Click(object sender, System.EventArgs e)
		{
			try 
			{
				if(listSettings.SelectedItems.Count > 0)
				{
					frmEditSetting feScreen = new frmEditSetting();
					ListViewItem itemConfig = listSettings.SelectedItems[0];
					feScreen.SettingName = itemConfig.Text;
					feScreen.SettingType = itemConfig.SubItems[1].Text;
					feScreen.SettingValue = itemConfig.SubItems[2].Text;
					DialogResult dres = feScreen.ShowDialog();
					if(dres == DialogResult.OK)
					{
						LoadXMLSettings(m_strSettingsFilePath);

						string strNodeName = (string)itemConfig.Tag;
						string strConfigName = itemConfig.Text;

						CDRXMLFile file = new CDRXMLFile(ref m_xmlDocSettings);
						// The old name addresses the setting as it was listed. A rename is then
						// applied as a new name attribute on the node that SetSetting returns.
						XmlNode nodeConfig = file.SetSetting(strNodeName, strConfigName, feScreen.SettingType, feScreen.SettingValue);
						if(strConfigName != feScreen.SettingName)
						{
							XmlAttribute attrName = m_xmlDocSettings.CreateAttribute("name", string.Empty);
							attrName.Value = feScreen.SettingName;
							nodeConfig.Attributes.SetNamedItem(attrName);
						}
						SaveFormattedXML(m_strSettingsFilePath);
					}
					// Rebuilding from the document also drops the placeholder row left by Insert
					// when the dialog is cancelled.
					treeNodes_AfterSelect(this, new TreeViewEventArgs(this.treeNodes.SelectedNode));
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Adds a placeholder row named new setting, of type string with an empty value, tagged
		/// with the selected category's path, and sends it through the modify dialog.
		/// </summary>
		private void menuEditInsert_Click(object sender, System.EventArgs e)
		{
			if(this.treeNodes.SelectedNode == null) return;

			ListViewItem itemNew = listSettings.Items.Add("new setting");
			itemNew.SubItems.Add("string");
			itemNew.SubItems.Add(string.Empty);
			itemNew.Tag = treeNodes.SelectedNode.FullPath;
			// The list is sorted, so the new row may not be last. Clearing the other selections
			// makes it SelectedItems[0] for menuEditModify_Click.
			listSettings.SelectedItems.Clear();
			itemNew.Selected = true;

			menuEditModify_Click(sender, e);
		}
		
		private void menuEditDelete_Click(object sender, System.EventArgs e)
		{
			if(treeNodes.SelectedNode == null) return;

			if(DialogResult.No == MessageBox.Show(@"Are you sure you want to delete the selected settings?", @"CDRSettings", MessageBoxButtons.YesNo))
				return;

			// The category path is captured before the reload. The selected rows are then removed
			// by category and name, and rows already gone from the file are skipped. If the file
			// cannot be reloaded, nothing is removed or saved.
			string nodeName = treeNodes.SelectedNode.FullPath;

			if(!LoadXMLSettings(m_strSettingsFilePath))
				return;

			// The selected rows are still present here, because the list is rebuilt only after the
			// save. Each row removes the first setting that matches its category and name.
			foreach(ListViewItem itmConfig in listSettings.SelectedItems)
			{
				string strConfigName = itmConfig.Text;
				
				// Update XML
				XmlNode nodeSetting = m_xmlDocSettings.SelectSingleNode(@"//category[@name="+XPathLiteral(nodeName)+@"]/setting[@name="+XPathLiteral(strConfigName)+@"]");
				// A row whose setting is already gone from the reloaded file is skipped.
				if(nodeSetting != null)
				{
					XmlNode nodeParent = nodeSetting.ParentNode;
					nodeParent.RemoveChild(nodeSetting);
				}
			}
			SaveFormattedXML(m_strSettingsFilePath);

			// Relists the category from the saved document.
			treeNodes_AfterSelect(this, new TreeViewEventArgs(this.treeNodes.SelectedNode));
		}

		private void treeNodes_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Image 0 marks a collapsed folder and image 1 an expanded one. Both indexes are set
			// so the icon stays the same when the node is selected.
			e.Node.ImageIndex = 0;
			e.Node.SelectedImageIndex = 0;
		}

		private void treeNodes_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			e.Node.ImageIndex = 1;
			e.Node.SelectedImageIndex = 1;
		}
		
		private void menuEditNewKey_Click(object sender, System.EventArgs e)
		{
			// An empty string leaves everything unchanged.
			string strKey = frmInputText.ShowInputDialog(this, "Please enter the name of the key you wish to create.", string.Empty);
			if(strKey != string.Empty)
			{
				TreeNode tnNew;
				TreeNode tnSelected = treeNodes.SelectedNode;
				// With a node selected, the new key nests under it. Example: under A\B, entering C
				// stores the name A\B\C.
				if(tnSelected == null )
					tnNew = treeNodes.Nodes.Add(strKey);
				else tnNew = tnSelected.Nodes.Add(strKey);

				string strKeyFullPath = tnNew.FullPath;

				// The tree node is already added, and the element is appended to the freshly
				// reloaded document. The root check covers a reload that fails and leaves the
				// document empty.
				LoadXMLSettings(m_strSettingsFilePath);
				XmlNode root = m_xmlDocSettings.DocumentElement;
				if(root != null)
				{
					XmlNode nodeNew = m_xmlDocSettings.CreateElement("category", string.Empty);
					XmlAttribute attrName = m_xmlDocSettings.CreateAttribute("name", string.Empty);
					attrName.Value = strKeyFullPath;
					nodeNew.Attributes.SetNamedItem(attrName);
					// Categories are appended directly to the root. Nesting exists only in the
					// name path.
					root.AppendChild(nodeNew);

					SaveFormattedXML(this.m_strSettingsFilePath);
					tnNew.EnsureVisible();
					treeNodes.SelectedNode = tnNew;

					// A name typed with a backslash, such as X\Y, first appears as a single node
					// with that text. Rebuilding from the file splits it into X and Y.
					if(strKey.IndexOf("\\") != -1 && PopulateCategories() > 0)
					{
						treeNodes.SelectedNode = treeNodes.Nodes[0];
					}
				}
			}
		}

		private void menuEditDeleteKey_Click(object sender, System.EventArgs e)
		{
			if(treeNodes.SelectedNode == null) return;

			TreeNode tnSelected = treeNodes.SelectedNode;
			string strKey = tnSelected.FullPath;
            
			// confirm
			if(DialogResult.No == MessageBox.Show("Are you sure you want to delete the " + tnSelected.Text + " category and all of its settings?", @"CDRSettings", MessageBoxButtons.YesNo))
				return;

			// delete any subchildren to avoid an explicit expand later. If the file cannot be
			// reloaded, nothing is removed or saved.
			if(!LoadXMLSettings(this.m_strSettingsFilePath))
				return;
			// Every category below the selection, at any depth, is removed: its name starts with
			// the selection's full path and a backslash.
			XmlNode node;
			// The query is repeated until nothing matches, removing one descendant each time.
			// Example: selecting A removes A\B and A\B\C but not AB, because of the trailing
			// backslash.
			while((node = m_xmlDocSettings.SelectSingleNode(@"//category[starts-with(@name,"+XPathLiteral(strKey + @"\")+@")]")) != null)
			{
				XmlNode nodeParent = node.ParentNode;
				nodeParent.RemoveChild(node); 
			}

			// delete selected category.
			strKey = tnSelected.FullPath;
			XmlNode nodeCat = m_xmlDocSettings.SelectSingleNode(@"//category[@name="+XPathLiteral(strKey)+@"]");
			// A tree node that exists only as an intermediate path segment has no element of its
			// own, so nothing is removed at this step.
			if(nodeCat != null)
			{
				XmlNode nodeParent = nodeCat.ParentNode;
				nodeParent.RemoveChild(nodeCat);
			}
			
			SaveFormattedXML(this.m_strSettingsFilePath);
			// The tree is rebuilt from the saved file and the first top-level node is selected,
			// which refreshes the list.
			if(PopulateCategories() > 0)
			{
				treeNodes.SelectedNode = treeNodes.Nodes[0];
			}
		}

		private void menuFileReload_Click(object sender, System.EventArgs e)
		{
			// Before any successful load the path is null, and File.Exists returns false for null,
			// so nothing changes.
			if(this.LoadXMLSettings(m_strSettingsFilePath))
			{
				this.PopulateCategories();
				if(treeNodes.Nodes.Count > 0)
					treeNodes.SelectedNode = treeNodes.Nodes[0];
			}		

		}

		private void menuFileSaveFormatted_Click(object sender, System.EventArgs e)
		{
			// The file is reloaded first, so this rewrites the on-disk content indented rather
			// than the in-memory document. If it cannot be reloaded, nothing is written.
			if(!this.LoadXMLSettings(m_strSettingsFilePath))
				return;
			if(this.SaveFormattedXML(m_strSettingsFilePath))
				MessageBox.Show(this, "The CDR Settings have been saved to the following file:\n"+ m_strSettingsFilePath, "CDRSettings"); 
		}

		/// <summary>
		/// Writes the in-memory document without reloading it first. The loaded path is unchanged,
		/// so later edits still target the original file.
		/// </summary>
		private void menuFileSaveAs_Click(object sender, System.EventArgs e)
		{
			saveFileDialog1.DefaultExt = ".xml";
			DialogResult res = saveFileDialog1.ShowDialog(this);
			if(res == DialogResult.OK)
			{
				string szFileName = saveFileDialog1.FileName;
				if(this.SaveFormattedXML(szFileName))
					MessageBox.Show(this, "The CDR Settings have been saved to the following file:\n" + szFileName, "CDRSettings");
			}
		}

        /// <summary>
        /// Bound to a menu item that the designer hides. It writes a fixed set of settings into the
        /// in-memory document without reloading, saves it, and then reloads and refreshes the view
        /// only if the save succeeded.
        /// </summary>
        private void menuEditAddDefault_Click(object sender, System.EventArgs e)
        {
            DialogResult res = MessageBox.Show(this, 
                "This action will add a minimal set of default settings for connecting to a database.\n" + 
                "It should be used only in the case where the settings have been lost or deleted.\n\n" + 
                "Do you want to perform this action?", "CDR Settings Editor", MessageBoxButtons.YesNo);
            
            if(res == DialogResult.Yes)
            {
                // Make sure that we at least have a document root
                XmlNode root = m_xmlDocSettings.DocumentElement;
                // After a failed load the document has no root. A CDRSettings root is created so
                // that SetSetting and the next load have one.
                if(root == null)
                {
                    root = m_xmlDocSettings.CreateElement("CDRSettings");
                    m_xmlDocSettings.AppendChild(root);
                    root = m_xmlDocSettings.DocumentElement;
                }

                String strAppDataFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
        		// SetSetting receives the current document by reference and writes into it. Each
        		// call names a category path, a setting name, a type and a value.
        		CDRXMLFile file = new CDRXMLFile(ref m_xmlDocSettings);
                String strCDRKey = @"Software\Melretra Technologies, Inc.\CDR\";
                String strCDRAppDataMelretra = strAppDataFolder + @"\Melretra Technologies\CDR\";
                String strProgramFilesMelretra = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + @"\Melretra Technologies\CDR Dicom For Windows\";

                file.SetSetting(strCDRKey + @"Data", "Library", "string", @"CDRDataDB");
                file.SetSetting(@"Software\Melretra Technologies, Inc.\CDRDataDB\Database", "DSN", "string", @"ODBC;DSN=CDRData;UID=sa;PWD=YOUR_PASSWORD");
                file.SetSetting(strCDRKey + @"Directories", "Viewsets", "string", strCDRAppDataMelretra + @"ViewSets");
                file.SetSetting(strCDRKey + @"Directories", "ReportsRoot", "string", strCDRAppDataMelretra + @"Reports\");
                file.SetSetting(strCDRKey + @"Directories", "CDRDentInfo", "string", strCDRAppDataMelretra);
                file.SetSetting(strCDRKey + @"Directories", "CDRCustNotes", "string", strCDRAppDataMelretra);
                file.SetSetting(strCDRKey + @"Help", "CDRDataAdmin", "string", strProgramFilesMelretra + @"CDRDataAdmin.chm");
                file.SetSetting(strCDRKey + @"Help", "CDRHelp", "string", strProgramFilesMelretra + @"CDRHelp.chm");
                file.SetSetting(strCDRKey + @"Help", "CDRServer", "string", strProgramFilesMelretra + @"CDRServer.chm");
                file.SetSetting(strCDRKey + @"Help", "CDRCeph", "string", strProgramFilesMelretra + @"CephHelp.chm");
                file.SetSetting(strCDRKey + @"Modules", "1", "string", @"{6C9D8966-37F2-11D5-81CB-00B0D0403E92}");
                file.SetSetting(strCDRKey + @"Modules", "2", "string", @"{12B2A260-86C5-11D5-B512-00B0D0403EC5}");
                file.SetSetting(strCDRKey + @"Modules", "3", "string", @"{75113DD1-6F33-4879-95B9-B916230FFC54}");
                file.SetSetting(strCDRKey + @"Modules", "4", "string", @"{FCF0C534-2917-4756-8326-5A5DFC0A501A}");
                file.SetSetting(strCDRKey + @"Modules", "5", "string", @"{B008614F-983E-11D5-BEB2-00A0CC5C3A06}");
                file.SetSetting(@"Software\Melretra Technologies, Inc.\CDR\VIDEO", "Driver", "string", @"vidwdm.dll");

                // Make sure we have a settings file path!
                if(m_strSettingsFilePath == null || m_strSettingsFilePath == String.Empty)
                {
                    // Used when no file has ever loaded, so the save still has a destination. This
                    // is the same path that Main opens at startup.
                    string strSettingsFile = "Melretra Technologies\\CDR\\CDRSettings.xml";
                    string strSettingsPath = strAppDataFolder + "\\"+ strSettingsFile;
                    this.m_strSettingsFilePath = strSettingsPath;
                }

                // Save settings
                if(this.SaveFormattedXML(this.m_strSettingsFilePath))
                {
                    // Load and refresh
                    this.LoadXMLSettings(m_strSettingsFilePath);
			        // The tree is rebuilt from the document that was just reloaded.
			        this.PopulateCategories();
			        // The first top-level node is selected, if any, which lists its settings.
			        if(treeNodes.Nodes.Count > 0)
				        treeNodes.SelectedNode = treeNodes.Nodes[0];
                }
            }
        }

        #endregion



    }
}
