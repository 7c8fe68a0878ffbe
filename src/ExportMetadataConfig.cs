/*
 * Loads the plug-in's XML settings from a file beside the executable, flattens them into a
 * name-to-text dictionary plus two flags, and collects the tag names used in a template file. The
 * constructor does this in one pass. Each section under the document's last top-level node goes
 * through getElementsFromNode, and getStringFromNodeOrResource fills blank values from resource
 * strings. LoadTemplate then scans the template using the configured start and end markers. Any
 * failure is caught, shown in a message box and recorded by ConfigurationSuccessful being false,
 * not thrown. The path and filename helpers are used later to name the export file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using ExportMetadata.Properties;
using System.Windows.Forms;

namespace ExportMetadata
{
   public class ExportMetadataConfig
   {
      /// <summary>
      /// Configured values keyed by element name. The constructor fills it, and other code reads it
      /// through fixed keys such as TemplatePath, PlugInName and the two tag markers.
      /// </summary>
      private Dictionary<string, string> dictFields;
      private bool configurationSuccessful;
      private bool appendDateAndTime;
      private bool waitForDeletion;
      private string configName;
      /// <summary>
      /// Distinct tag names found in the template, stored without their start and end markers.
      /// </summary>
      private HashSet<string> metadataFieldList;

      public Dictionary<string, string> DictFields
      {
         get { return dictFields; }
         set { dictFields = value; }
      }

      public bool ConfigurationSuccessful
      {
         get { return configurationSuccessful; }
         set { configurationSuccessful = value; }
      }

      public bool AppendDateAndTime
      {
         get { return appendDateAndTime; }
         set { appendDateAndTime = value; }
      }

      public bool WaitForDeletion
      {
         get { return waitForDeletion; }
         set { waitForDeletion = value; }
      }

      public string ConfigName
      {
         get { return configName; }
         set { configName = value; }
      }

      public HashSet<string> MetadataFieldList
      {
         get { return metadataFieldList; }
         set { metadataFieldList = value; }
      }

      public ExportMetadataConfig()
      {
         try
         {
            // Set first so that only the catch block can clear it; callers check this flag before
            // relying on DictFields.
            ConfigurationSuccessful = true;

            ConfigName = Resources.ExportMetadataConfigFilename;
            XmlDocument config = new XmlDocument();
            string configPath = GetConfigPath(ConfigName);

            if (File.Exists(configPath))
               config.Load(configPath);
            else
               throw new Exception(Resources.ErrorMessageConfigNotFound);

            // LastChild is taken as the root whose children are the sections, so a document with
            // no nodes or an empty last node is rejected.
            if (!config.HasChildNodes || !config.LastChild.HasChildNodes)
               throw new Exception(String.Format(Resources.ErrorMessageInvalidConfigXML, ConfigName));

            DictFields = new Dictionary<string, string>();

            foreach(XmlNode node in config.LastChild.ChildNodes)
               getElementsFromNode(node.Name, node.ChildNodes);

            // FilePath and FileName get default values when no section supplied them, so later
            // lookups of these two keys find an entry.
            if(!DictFields.ContainsKey("FilePath"))
               DictFields.Add("FilePath", getStringFromNodeOrResource("FilePath", ""));

            if(!DictFields.ContainsKey("FileName"))
               DictFields.Add("FileName", getStringFromNodeOrResource("FileName", ""));

            // Both markers are required. If either key is absent, the lookup throws
            // KeyNotFoundException, which reaches the same catch as the explicit error.
            if (IsStringNullOrWhiteSpace(DictFields["TagStartCharacters"]) || IsStringNullOrWhiteSpace(DictFields["TagEndCharacters"]))
               throw new Exception(Resources.ErrorMessageTagCharactersAreEmptyOrWhiteSpace);

            LoadTemplate(DictFields["TemplatePath"]);
         }
         catch (Exception ex)
         {
            ConfigurationSuccessful = false;
            StringBuilder message = new StringBuilder();
            message.AppendLine(Resources.ErrorExportMetadataFailedConfiguration);

            // XML parse errors get an extra resource line about special symbols before the
            // exception text.
            if (ex is XmlException)
               message.AppendLine(Resources.ErrorMessageSpecialSymbolsXML);

            message.AppendLine(GetMessageStackTraceFromException(ex));
            ShowErrorMessageBox(message.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      /// <summary>
      /// Rebuilds MetadataFieldList from every line of the template. A missing file throws, which
      /// inside the constructor leads to the failure path.
      /// </summary>
      public void LoadTemplate(string path)
      {
         if (File.Exists(path))
         {
            MetadataFieldList = new HashSet<string>();

            string tagStartCharacters = DictFields["TagStartCharacters"];
            string tagEndCharacters = DictFields["TagEndCharacters"];

            foreach (string line in File.ReadAllLines(path))
            {
               string tempString = line;

               // Each pass removes the first start marker, then the first end marker in what
               // remains, and takes the text between them as a tag. For example, with "{{" and
               // "}}", "A {{Title}} B {{Id}}" gives start 2 and becomes "A Title}} B {{Id}}", then
               // end 7 and tag "Title"; the next pass yields "Id". The loop ends because each pass
               // removes both markers.
               while (tempString.Contains(tagStartCharacters) && tempString.Contains(tagEndCharacters))
               {
                  int startIndex = tempString.IndexOf(tagStartCharacters);
                  tempString = tempString.Remove(startIndex, tagStartCharacters.Length);
                  int endIndex = tempString.IndexOf(tagEndCharacters);
                  tempString = tempString.Remove(endIndex, tagEndCharacters.Length);

                  // When the end marker lies before the start marker, both are still removed but
                  // no tag is recorded; adjacent markers give an empty tag, which is skipped.
                  if (endIndex > startIndex)
                  {
                     string substring = tempString.Substring(startIndex, endIndex - startIndex);
                     if (!String.IsNullOrEmpty(substring))
                        MetadataFieldList.Add(substring);
                  }
               }
            }
         }
         else
            throw new Exception(String.Format(Resources.ErrorMessageTemplateFileNotFound, path));
      }

      public bool IsStringNullOrWhiteSpace(string value)
      {
         // Strings made only of whitespace also count as empty.
         return String.IsNullOrEmpty(value) || value.Trim().Length == 0;
      }

      public DialogResult ShowErrorMessageBox(string text, MessageBoxButtons button, MessageBoxIcon icon)
      {
         string plugInName = Resources.PlugInName;

         // DictFields is still null if the constructor failed before creating it, so the resource
         // name serves as the fallback caption part.
         if (DictFields != null && DictFields.ContainsKey("PlugInName") && !IsStringNullOrWhiteSpace(DictFields["PlugInName"]))
            plugInName = DictFields["PlugInName"];

         string caption = String.Format(Resources.ErrorExportMetadataCaption, plugInName);

         return MessageBox.Show(text, caption, button, icon);
      }

      public string GetMessageStackTraceFromException(Exception ex)
      {
         StringBuilder message = new StringBuilder();
         message.AppendLine(Resources.ErrorPlugInSpecificMessage);
         message.AppendLine(ex.Message);
         message.AppendLine(ex.StackTrace);
         return message.ToString();
      }

      /// <summary>
      /// Joins the executable's directory and the name, then turns every backslash into a forward
      /// slash: C:\App with cfg.xml gives C:/App/cfg.xml. An empty name leaves a trailing slash.
      /// </summary>
      public string GetConfigPath(string filename)
      {
         StringBuilder configPath = new StringBuilder(Path.GetDirectoryName(Application.ExecutablePath));
         configPath.Append("\\" + filename);
         return configPath.ToString().Replace(@"\", @"/");
      }

      /// <summary>
      /// Splits at the last dot so only the final extension is set aside: "data.tar.gz" gives
      /// "data.tar" and ".gz". When AppendDateAndTime is set, the formatted current time goes
      /// between them. A name with no dot gets the stamp at its end.
      /// </summary>
      public string PrepareFilename(string filename, bool withDate)
      {
         StringBuilder preFile = new StringBuilder();
         string extension = "";
         if (filename.Contains("."))
         {
            int index = filename.LastIndexOf('.');
            extension = filename.Substring(index);
            preFile.Append(filename.Substring(0, index));
         }
         else
            preFile.Append(filename);
         
         if(AppendDateAndTime)
            preFile.Append(DateTime.Now.ToString(DictFields["DateTimeFormatForFileName"]));

         preFile.Append(extension);

         return preFile.ToString();
      }

      public string PrepareFullFilePath(string filename, string filePath)
      {
         return Path.Combine(filePath, PrepareFilename(filename, AppendDateAndTime));
      }

      /// <summary>
      /// OutputFile sections carry the two boolean flags and other output fields, PlugInName takes
      /// the text of its first child, and any other section adds each child element by name. A name
      /// seen twice makes Add throw, and Boolean.Parse throws on text other than true or false;
      /// both end in the constructor's failure path.
      /// </summary>
      private void getElementsFromNode(string nodeName, XmlNodeList nodeList)
      {
         if (nodeName == "OutputFile")
         {
            foreach (XmlNode node in nodeList)
            {
               if (node.Name == "AppendDateAndTime")
                  AppendDateAndTime = Boolean.Parse(getStringFromNodeOrResource(node.Name, node.InnerText));
               else if (node.Name == "WaitForDeletion")
                  WaitForDeletion = Boolean.Parse(getStringFromNodeOrResource(node.Name, node.InnerText));
               else
                  DictFields.Add(node.Name, getStringFromNodeOrResource(node.Name, node.InnerText));
            }
         }
         else if (nodeName == "PlugInName")
            DictFields.Add(nodeName, getStringFromNodeOrResource(nodeName, nodeList.Count > 0 ? nodeList.Item(0).InnerText : ""));
         else
         {
            foreach (XmlNode node in nodeList)
               DictFields.Add(node.Name, getStringFromNodeOrResource(node.Name, node.InnerText));
         }
      }

      /// <summary>
      /// TemplatePath and FilePath count whitespace as blank; other fields only count an empty
      /// value as blank. A blank TemplatePath becomes a resource string formatted with a path
      /// beside the executable, a blank FilePath becomes the executable's directory, and any other
      /// empty field takes the resource string of the same name.
      /// </summary>
      private string getStringFromNodeOrResource(string fieldName, string fieldValue)
      {
         if (fieldName == "TemplatePath" && IsStringNullOrWhiteSpace(fieldValue))
            return String.Format(Resources.ResourceManager.GetString(fieldName),
               GetConfigPath(fieldName));
         else if (fieldName == "FilePath" && IsStringNullOrWhiteSpace(fieldValue))
            return GetConfigPath("");
         else if (String.IsNullOrEmpty(fieldValue))
            return Resources.ResourceManager.GetString(fieldName);
         else
            return fieldValue;
      }
   }
}
