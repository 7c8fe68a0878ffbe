// Stand-in for the host's document schema manager web-service proxy: it reads the schemas of the XML store (see README.md).
namespace FileHold.DesktopApplication.DocumentSchemaManagerService
{
   public class DocumentSchema
   {
      public string Name { get; set; }
   }

   public class DocumentSchemaManager : StoreService
   {
      public DocumentSchema GetDocumentSchema(int documentSchemaId)
      {
         return new DocumentSchema { Name = FindElement("Schema", "Id", documentSchemaId).GetAttribute("Name") };
      }
   }
}
