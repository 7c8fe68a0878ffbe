// Stand-in for the host desktop application's plug-in interface (see README.md).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FileHold.Common
{
   public interface IDesktopApplicationPlugIn
   {
      void AfterConnect(Form mainForm, MenuStrip menuStrip);
      void BeforeDisconnect();
      void Shutdown();
      void HandleArguments(string[] args, bool fromOtherInstance);
      void HandleFdaLink(string url);
      void SetupView(int type, int id);
      void ClearView();
      void SetupToolbar(ToolStrip toolStrip);
      void DocumentContextMenu(ContextMenuStrip menuStrip, List<ToolStripItem> visible, Array documents);
      void LibraryContextMenu(ContextMenuStrip menuStrip, TreeNode node, int type, int id);
      void PopulateMetadataPanel(Control panel, TableLayoutPanel table, bool editMode, Array fields, object document);
      void ClearMetadataPanel(Control panel);
      void ImportDocument(string path, string batchPath, object file, object import);
      void DocumentAdded(int metadataVersionId, string path, object file);
      void DocumentCheckedIn(int documentId, string path, object file);
      void DocumentDownloaded(int metadataVersionId, string path, int downloadType, object file);
   }
}
