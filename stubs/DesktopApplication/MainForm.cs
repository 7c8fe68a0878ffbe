// Stand-in for the host desktop application's main window: it lists the store's documents and hosts the plug-in
// (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using FileHold.Common;

namespace FileHold.DesktopApplication
{
   public class SelectionSnapshot
   {
      public int[] MetadataVersionIdList { get; set; }
   }

   public class Selection
   {
      public SelectionSnapshot[] SnapshotSelection { get; set; }
   }

   public class MainForm : Form
   {
      private ListView documentList;
      private IDesktopApplicationPlugIn plugIn;
      private ContextMenuStrip documentContextMenu;

      public static MainForm Instance { get; private set; }

      [STAThread]
      public static void Main()
      {
         Application.Run(new MainForm());
      }

      public MainForm()
      {
         Instance = this;
         Text = "Desktop application (stand-in)";
         Width = 600;
         Height = 400;

         documentList = new ListView();
         documentList.Name = "documentList";
         documentList.Dock = DockStyle.Fill;
         documentList.View = View.Details;
         documentList.FullRowSelect = true;
         documentList.MultiSelect = true;
         documentList.Columns.Add("Name", 300);
         documentList.Columns.Add("Schema", 200);
         documentList.MouseUp += documentList_MouseUp;
         Controls.Add(documentList);

         MenuStrip menuStrip = new MenuStrip();
         menuStrip.Items.Add("File");
         Controls.Add(menuStrip);
         MainMenuStrip = menuStrip;

         XmlDocument store = new XmlDocument();
         store.Load(Connection.StorePath);
         foreach (XmlElement document in store.SelectNodes("//Document"))
         {
            XmlElement schema = StoreService.FindElement(store, "Schema", "Id", document.GetAttribute("SchemaId"));
            ListViewItem item = documentList.Items.Add(document.GetAttribute("Name"));
            item.SubItems.Add(schema.GetAttribute("Name"));
            item.Tag = int.Parse(document.GetAttribute("MetadataVersionId"));
         }

         string plugInPath = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "ExportMetadata.dll");
         Type plugInType = Assembly.LoadFrom(plugInPath).GetTypes().First(type => typeof(IDesktopApplicationPlugIn).IsAssignableFrom(type));
         plugIn = (IDesktopApplicationPlugIn)Activator.CreateInstance(plugInType);
         plugIn.AfterConnect(this, menuStrip);
      }

      public Selection CreateSelection()
      {
         int[] ids = documentList.SelectedItems.Cast<ListViewItem>().Select(item => (int)item.Tag).ToArray();
         return new Selection { SnapshotSelection = new SelectionSnapshot[] { new SelectionSnapshot { MetadataVersionIdList = ids } } };
      }

      // Builds the document context menu once, then hands the same strip to the plug-in each time it opens.
      public ContextMenuStrip PrepareDocumentContextMenu()
      {
         if (documentContextMenu == null)
         {
            documentContextMenu = new ContextMenuStrip();
            ToolStripMenuItem menuSend = new ToolStripMenuItem("Send");
            menuSend.Name = "menuSend";
            ToolStripMenuItem itemEmail = new ToolStripMenuItem("E-mail");
            itemEmail.Name = "itemEmail";
            menuSend.DropDownItems.Add(itemEmail);
            documentContextMenu.Items.Add(menuSend);
         }

         List<ToolStripItem> visible = new List<ToolStripItem>();
         plugIn.DocumentContextMenu(documentContextMenu, visible, CreateSelection().SnapshotSelection[0].MetadataVersionIdList);
         foreach (ToolStripItem item in visible)
            item.Visible = true;
         return documentContextMenu;
      }

      private void documentList_MouseUp(object sender, MouseEventArgs e)
      {
         if (e.Button == MouseButtons.Right)
            PrepareDocumentContextMenu().Show(documentList, e.Location);
      }
   }
}
