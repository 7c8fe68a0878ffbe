// Stand-in for the host's document finder web-service proxy: it reads the documents of the XML store (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace FileHold.DesktopApplication.DocumentFinderService
{
   public enum FieldTypes
   {
      Meta,
      Database,
      Other
   }

   public class DisplayFormat
   {
      public string PathSeparator { get; set; }
   }

   public class Column
   {
      public string MetadataHeaderText { get; set; }
      public FieldTypes Type { get; set; }
      public DisplayFormat DisplayFormat { get; set; }
   }

   public class DocumentValue
   {
      public int DocumentId { get; set; }
      public int DocumentSchemaId { get; set; }
      public object[] DataColumns { get; set; }
   }

   public class ColumnsWithValues
   {
      public Column[] Columns { get; set; }
      public DocumentValue[] DocumentValues { get; set; }
   }

   public class DocumentSystemFields
   {
      public int Version { get; set; }
      public string DocumentControlNumber { get; set; }
      public string VersionControlNumber { get; set; }
      public string ApprovalStatus { get; set; }
      public string Owner { get; set; }
   }

   public class DocumentFinder : StoreService
   {
      public ColumnsWithValues GetDocumentDetails(int metadataVersionId)
      {
         XmlElement document = FindElement("Document", "MetadataVersionId", metadataVersionId);
         int schemaId = int.Parse(document.GetAttribute("SchemaId"));
         XmlElement schema = FindElement(document.OwnerDocument, "Schema", "Id", schemaId);

         List<Column> columns = new List<Column>();
         columns.Add(new Column { MetadataHeaderText = "Document name", Type = FieldTypes.Other, DisplayFormat = new DisplayFormat() });
         foreach (XmlElement field in schema.SelectNodes("Field"))
         {
            columns.Add(new Column
            {
               MetadataHeaderText = field.GetAttribute("Name"),
               Type = (FieldTypes)Enum.Parse(typeof(FieldTypes), field.GetAttribute("Type")),
               DisplayFormat = new DisplayFormat { PathSeparator = field.GetAttribute("PathSeparator") }
            });
         }

         List<object> values = new List<object>();
         values.Add(document.GetAttribute("Name"));
         foreach (XmlElement value in document.SelectNodes("Value"))
         {
            XmlNodeList items = value.SelectNodes("Item");
            if (items.Count > 0)
               values.Add(items.Cast<XmlNode>().Select(item => item.InnerText).ToArray());
            else
               values.Add(value.InnerText);
         }

         DocumentValue documentValue = new DocumentValue
         {
            DocumentId = int.Parse(document.GetAttribute("DocumentId")),
            DocumentSchemaId = schemaId,
            DataColumns = values.ToArray()
         };
         return new ColumnsWithValues { Columns = columns.ToArray(), DocumentValues = new DocumentValue[] { documentValue } };
      }

      public DocumentSystemFields GetDocumentSystemDetails(int metadataVersionId)
      {
         XmlElement document = FindElement("Document", "MetadataVersionId", metadataVersionId);
         return new DocumentSystemFields
         {
            Version = int.Parse(document.GetAttribute("Version")),
            DocumentControlNumber = document.GetAttribute("DocumentControlNumber"),
            VersionControlNumber = document.GetAttribute("VersionControlNumber"),
            ApprovalStatus = document.GetAttribute("ApprovalStatus"),
            Owner = document.GetAttribute("Owner")
         };
      }
   }
}
