/*
 * Adds an entry to the desktop application's document Send menu that exports the metadata of the
 * selected documents into a file built from a template, then can run a configured command.
 * AfterConnect loads ExportMetadataConfig, which every later step reads, and DocumentContextMenu
 * offers the entry only when that load succeeded. A click chooses the output path and handles an
 * existing file by waiting or deleting it. It then calls exportMetadataIntoFile, which takes one
 * single-row table per selected version from getMetadata, fills the template tags and starts the
 * post-process command. The other interface members do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FileHold.Common;
using System.IO;
using System.Security;
using FileHold.DesktopApplication.Helpers;
using ExportMetadata.Properties;
using FileHold.DesktopApplication;
using DocumentFinderService = FileHold.DesktopApplication.DocumentFinderService;
using DocumentSchemaManagerService = FileHold.DesktopApplication.DocumentSchemaManagerService;

namespace ExportMetadata
{
   public class PlugIn : IDesktopApplicationPlugIn
   {
      /// <summary>
      /// Kept so the click handler can fall back to the directory of the main form's assembly.
      /// </summary>
      private Form _mainForm;
      /// <summary>
      /// Created once in AfterConnect and read by every later call.
      /// </summary>
      private ExportMetadataConfig config;
      
      #region Implementation of IDesktopApplicationPlugIn

      public void AfterConnect(Form mainForm, MenuStrip menuStrip)
      {
         _mainForm = mainForm;
         config = new ExportMetadataConfig();
      }

      public void BeforeDisconnect() { }

      public void Shutdown() { }

      public void HandleArguments(string[] args, bool fromOtherInstance) { }

      public void HandleFdaLink(string url) { }

      public void SetupView(int type, int id) { }

      public void ClearView() { }

      public void SetupToolbar(ToolStrip toolStrip) { }

      /// <summary>
      /// The entry is created once and found by name on later openings. It is placed just before
      /// the item named itemEmail by rebuilding the dropdown list, and it is added to visible so
      /// the host shows it.
      /// </summary>
      public void DocumentContextMenu(ContextMenuStrip menuStrip, List<ToolStripItem> visible, Array documents)
      {
         if (config.ConfigurationSuccessful)
         {
            ToolStripMenuItem menuSend = (ToolStripMenuItem)menuStrip.Items["menuSend"];
            ToolStripItem menuItem = menuSend.DropDownItems["itemExportMetadata"];
            if (menuItem == null)
            {
               menuItem = new ToolStripMenuItem();
               menuItem.Name = "itemExportMetadata";
               menuItem.Text = config.DictFields["PlugInName"];
               menuItem.Click += new EventHandler(itemExportMetadata_Click);
               menuItem.Visible = true;

               // One extra slot for the new entry; c moves past it and past each existing item, so
               // their order is kept.
               ToolStripItem[] items = new ToolStripItem[menuSend.DropDownItems.Count + 1];
               int c = 0;
               foreach (ToolStripItem tmpItem in menuSend.DropDownItems)
               {
                  if (tmpItem.Name == "itemEmail")
                     items[c++] = menuItem;

                  items[c++] = tmpItem;
               }

               menuSend.DropDownItems.Clear();
               menuSend.DropDownItems.AddRange(items);

               visible.Add(menuItem);
            }
         }
      }

      public void LibraryContextMenu(ContextMenuStrip menuStrip, TreeNode node, int type, int id) { }

      public void PopulateMetadataPanel(Control panel, TableLayoutPanel table, bool editMode, Array fields, object document) { }

      public void ClearMetadataPanel(Control panel) { }

      public void ImportDocument(string path, string batchPath, object file, object import) { }

      public void DocumentAdded(int metadataVersionId, string path, object file) { }

      public void DocumentCheckedIn(int documentId, string path, object file) { }

      public void DocumentDownloaded(int metadataVersionId, string path, int downloadType, object file) { }

      #endregion Implementation of IDesktopApplicationPlugIn

      /// <summary>
      /// Builds one DataTable per metadata version in the first snapshot selection, each with
      /// exactly one row. Fixed columns are named by the config entry under the field's name, or by
      /// that name itself. The column names must match the template's tag names for values to be
      /// filled. fullFilePath becomes the OutputFileName column.
      /// </summary>
      private DataSet getMetadata(string fullFilePath)
      {
         var selection = MainForm.Instance.CreateSelection();
         DocumentFinderService.DocumentFinder docFinder = new DocumentFinderService.DocumentFinder();
         Connection.AuthenticateService(docFinder);

         DocumentSchemaManagerService.DocumentSchemaManager dsm = new DocumentSchemaManagerService.DocumentSchemaManager();
         Connection.AuthenticateService(dsm);

         DataSet metadata = new DataSet();
         string separatorBetweenFieldValues = config.DictFields["SeparatorBetweenFieldValues"];
         // Caches schema names by schema id, so each schema is fetched from the service once per
         // export.
         Dictionary<int, string> dsmDictionary = new Dictionary<int, string>();

         foreach (int metadataVersionId in selection.SnapshotSelection[0].MetadataVersionIdList)
         {
            DataTable dataTable = new DataTable();

            DocumentFinderService.ColumnsWithValues columnsWithValues = docFinder.GetDocumentDetails(metadataVersionId);
            DocumentFinderService.DocumentSystemFields systemFields = docFinder.GetDocumentSystemDetails(metadataVersionId);
            string documentSchemaName;

            if (!dsmDictionary.TryGetValue(columnsWithValues.DocumentValues[0].DocumentSchemaId, out documentSchemaName))
            {
               documentSchemaName = dsm.GetDocumentSchema(columnsWithValues.DocumentValues[0].DocumentSchemaId).Name;
               dsmDictionary.Add(columnsWithValues.DocumentValues[0].DocumentSchemaId, documentSchemaName);
            }

            string value;

            if (!config.DictFields.TryGetValue("DocumentId", out value))
               value = "DocumentId";

            // Adding this first value creates the row; every later column writes into Rows[0].
            dataTable.Columns.Add(value, columnsWithValues.DocumentValues[0].DocumentId.GetType());
            dataTable.Rows.Add(new object[] { columnsWithValues.DocumentValues[0].DocumentId });

            if (!config.DictFields.TryGetValue("DocumentSchemaId", out value))
               value = "DocumentSchemaId";

            dataTable.Columns.Add(value, columnsWithValues.DocumentValues[0].DocumentSchemaId.GetType());
            dataTable.Rows[0][value] = columnsWithValues.DocumentValues[0].DocumentSchemaId;

            if (!config.DictFields.TryGetValue("DocumentSchema", out value))
               value = "DocumentSchema";

            dataTable.Columns.Add(value, documentSchemaName.GetType());
            dataTable.Rows[0][value] = documentSchemaName;

            if (!config.DictFields.TryGetValue("DocumentName", out value))
               value = "DocumentName";

            // Element 0 of DataColumns is stored as the document name, which is why the loop below
            // starts at 1.
            dataTable.Columns.Add(value, ((object[])columnsWithValues.DocumentValues[0].DataColumns)[0].GetType());
            dataTable.Rows[0][value] = ((object[])columnsWithValues.DocumentValues[0].DataColumns)[0];

            // Each further column is named by its header text and holds the formatted string. A
            // header equal to a column already added makes Columns.Add throw, and the click
            // handler reports that error.
            for (int j = 1; j < columnsWithValues.Columns.Length; ++j)
            {
               dataTable.Columns.Add(columnsWithValues.Columns[j].MetadataHeaderText, typeof(string));
               string metadataField = MetadataHelper.FormatValue(columnsWithValues.Columns[j], ((object[])columnsWithValues.DocumentValues[0].DataColumns)[j]);

               // Multi-value metadata joined by ", " and database values joined by their path
               // separator both get the configured separator instead; for example, "A, B" with ";"
               // becomes "A;B".
               if (columnsWithValues.Columns[j].Type == DocumentFinderService.FieldTypes.Meta)
                  dataTable.Rows[0][columnsWithValues.Columns[j].MetadataHeaderText] = metadataField.Replace(", ", separatorBetweenFieldValues);
               else if (columnsWithValues.Columns[j].Type == DocumentFinderService.FieldTypes.Database)
                  dataTable.Rows[0][columnsWithValues.Columns[j].MetadataHeaderText] = metadataField.Replace(columnsWithValues.Columns[j].DisplayFormat.PathSeparator, separatorBetweenFieldValues);
               else
                  dataTable.Rows[0][columnsWithValues.Columns[j].MetadataHeaderText] = metadataField;
            }

            if (!config.DictFields.TryGetValue("Version", out value))
               value = "Version";

            dataTable.Columns.Add(value, typeof(string));
            dataTable.Rows[0][value] = systemFields.Version.ToString();

            if (!config.DictFields.TryGetValue("DocumentControlNumber", out value))
               value = "DocumentControlNumber";

            dataTable.Columns.Add(value, typeof(string));
            // Null or empty control numbers are stored as empty strings.
            dataTable.Rows[0][value] = !String.IsNullOrEmpty(systemFields.DocumentControlNumber) ? systemFields.DocumentControlNumber : "";

            if (!config.DictFields.TryGetValue("VersionControlNumber", out value))
               value = "VersionControlNumber";

            dataTable.Columns.Add(value, typeof(string));
            dataTable.Rows[0][value] = !String.IsNullOrEmpty(systemFields.VersionControlNumber) ? systemFields.VersionControlNumber : "";

            if (!config.DictFields.TryGetValue("ApprovalStatus", out value))
               value = "ApprovalStatus";

            dataTable.Columns.Add(value, typeof(string));
            dataTable.Rows[0][value] = systemFields.ApprovalStatus.ToString();

            if (!config.DictFields.TryGetValue("Owner", out value))
               value = "Owner";

            dataTable.Columns.Add(value, typeof(string));
            dataTable.Rows[0][value] = systemFields.Owner.ToString();

            if (!config.DictFields.TryGetValue("OutputFileName", out value))
               value = "OutputFileName";

            dataTable.Columns.Add(value, fullFilePath.GetType());
            dataTable.Rows[0][value] = fullFilePath;

            metadata.Tables.Add(dataTable);
         }

         return metadata;
      }

      /// <summary>
      /// Writes the whole template once per selected document, one copy after another, into a newly
      /// created file. Each tag is replaced by the document's column value or, when no column has
      /// that name, by the tag name followed by the NoMatchingField text.
      /// </summary>
      private void exportMetadataIntoFile(string fullFilePath)
      {
         DataSet metadata = getMetadata(fullFilePath);
         string[] templateFile = File.ReadAllLines(config.DictFields["TemplatePath"]);
         string postProcessCommand = config.DictFields["PostProcessCommand"];
         // The program and its arguments, split at the spaces outside quotes, so that a tag's value stays within its argument
         string[] commandParts = Regex.Matches(postProcessCommand, "(\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(match => match.Value.Replace("\"", "")).ToArray();

         // The writer is closed before the command starts, so the command sees the finished file.
         using (StreamWriter sw = File.CreateText(fullFilePath))
         {
            string startChar = config.DictFields["TagStartCharacters"];
            string endChar = config.DictFields["TagEndCharacters"];
            string noMatchField;

            if (!config.DictFields.TryGetValue("NoMatchingField", out noMatchField))
               noMatchField = Resources.NoMatchingField;

            foreach (DataTable dataTable in metadata.Tables)
            {
               foreach (string line in templateFile)
               {
                  string fileLine = line;
                  foreach (string field in config.MetadataFieldList)
                  {
                     string fullField = startChar + field + endChar;

                     // Only tags collected by LoadTemplate are replaced; any other text between
                     // markers stays as it is.
                     if (dataTable.Columns.Contains(field))
                        fileLine = fileLine.Replace(fullField, dataTable.Rows[0][field].ToString());
                     else
                        fileLine = fileLine.Replace(fullField, field + noMatchField);
                  }
                  sw.WriteLine(fileLine);
               }

               // Tags in the command parts are replaced from each table in turn. Tags matched by
               // the first table are already gone when later tables are applied, so those tags
               // carry the first document's values.
               foreach (DataColumn column in dataTable.Columns)
               {
                  string fullColumnName = startChar + column.ColumnName + endChar;
                  for (int i = 0; i < commandParts.Length; ++i)
                     commandParts[i] = commandParts[i].Replace(fullColumnName, dataTable.Rows[0][column.ColumnName].ToString());
               }
            }
         }

         // A blank command skips this step; the file has already been written.
         if (!config.IsStringNullOrWhiteSpace(postProcessCommand))
         {
            try
            {
               Process postProcessProcess = new Process();
               postProcessProcess.StartInfo.FileName = commandParts.FirstOrDefault();
               // Each argument is quoted whole: backslashes before a quote or the end are doubled and quotes escaped
               postProcessProcess.StartInfo.Arguments = string.Join(" ", commandParts.Skip(1).Select(argument => "\"" + Regex.Replace(argument, @"(\\*)(?=""|\z)", "$1$1").Replace("\"", "\\\"") + "\""));
               // For an argument C:\out\, the trailing backslash is doubled, giving "C:\out\\",
               // which standard Windows argument parsing reads back as C:\out\. The rebuilt text
               // replaces postProcessCommand so an error message shows the command as it was run.
               postProcessCommand = postProcessProcess.StartInfo.FileName + " " + postProcessProcess.StartInfo.Arguments;

               // Start returns without waiting for the process to finish.
               postProcessProcess.Start();
            }
            catch (Exception ex)
            {
               // Start failures, such as an empty program name or a program that cannot be found,
               // are shown with the command and the file path filled into the message. Any other
               // exception is rethrown to the click handler.
               if (ex is InvalidOperationException || ex is System.ComponentModel.Win32Exception)
               {
                  StringBuilder message = new StringBuilder();
                  message.AppendLine(Resources.ErrorMessageInvalidOperation);
                  message.AppendLine(config.GetMessageStackTraceFromException(ex));
                  config.ShowErrorMessageBox(String.Format(message.ToString(), postProcessCommand, fullFilePath),
                     MessageBoxButtons.OK, MessageBoxIcon.Error);
               }
               else
                  throw;
            }
         }
      }

      /// <summary>
      /// Builds the output path from FileName and FilePath, then either waits for an existing file
      /// to be removed or deletes it before exporting. Errors from any step, including the export,
      /// are shown in a message box.
      /// </summary>
      private void itemExportMetadata_Click(object sender, EventArgs e)
      {
         string fileName = config.DictFields["FileName"];
         string filePath = config.DictFields["FilePath"];

         // The fallback is the directory of the assembly that defines the main form's type.
         if (String.IsNullOrEmpty(filePath))
            filePath = Path.GetDirectoryName(_mainForm.GetType().Assembly.Location);

         string fullFilePath = config.PrepareFullFilePath(fileName, filePath);
         string plugInName = config.DictFields["PlugInName"];
         string caption = String.Format(Resources.ErrorExportMetadataCaption, plugInName);
         string text = Resources.MessageFileExistsText;

         try
         {
            bool fileExists = File.Exists(fullFilePath);

            // In wait mode the user is asked again and again until the file is gone or they
            // cancel; nothing is written after a cancel.
            if (config.WaitForDeletion)
            {
               bool cancelled = false;
               while (fileExists && !cancelled)
               {
                  string details = String.Format(Resources.MessageFileExistsTextDetails,
                     config.PrepareFilename(fileName, config.AppendDateAndTime), 
                     filePath, 
                     Resources.ExportMetadataConfigFilename);
                  
                  DialogResult dialogResult = ShowMessageBoxWithDetails.Show(MainForm.Instance, 
                     details, 
                     text, 
                     caption, 
                     MessageBoxButtons.RetryCancel, 
                     MessageBoxIcon.Warning);

                  if (dialogResult == DialogResult.Retry)
                  {
                     // When the name carries a timestamp, the path is rebuilt on each retry, so a
                     // changed stamp can give a name that does not yet exist.
                     if (config.AppendDateAndTime)
                        fullFilePath = config.PrepareFullFilePath(fileName, filePath);

                     fileExists = File.Exists(fullFilePath);
                  }
                  else
                     cancelled = true;
               }
               
               if(!cancelled)
                  exportMetadataIntoFile(fullFilePath);
            }
            else
            {
               // Outside wait mode, an existing file is deleted without asking.
               if (fileExists)
                  File.Delete(fullFilePath);

               exportMetadataIntoFile(fullFilePath);
            }
         }
         catch (Exception ex)
         {
            StringBuilder message = new StringBuilder();

            // Access denied adds a line naming the output path and the config file before the
            // exception text.
            if (ex is UnauthorizedAccessException)
               message.AppendLine(String.Format(Resources.ErrorUnauthorizedAccess, fullFilePath, config.ConfigName));

            message.AppendLine(config.GetMessageStackTraceFromException(ex));
            config.ShowErrorMessageBox(message.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }
   }
}
