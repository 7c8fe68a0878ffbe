// Stand-in for the host's connection to its document server: the server is a small XML store (see README.md).
using System;
using System.IO;
using System.Xml;

namespace FileHold.DesktopApplication
{
   public static class Connection
   {
      public static string StorePath
      {
         get { return Path.Combine(Path.GetDirectoryName(typeof(Connection).Assembly.Location), "Documents.xml"); }
      }

      public static void AuthenticateService(StoreService service)
      {
         service.Url = StorePath;
      }
   }

   public abstract class StoreService
   {
      public string Url { get; set; }

      protected XmlElement FindElement(string name, string idAttribute, int id)
      {
         XmlDocument store = new XmlDocument();
         store.Load(Url);
         return FindElement(store, name, idAttribute, id);
      }

      public static XmlElement FindElement(XmlDocument store, string name, string idAttribute, object id)
      {
         XmlElement element = (XmlElement)store.SelectSingleNode(string.Format("//{0}[@{1}='{2}']", name, idAttribute, id));
         if (element == null)
            throw new ArgumentException(string.Format("No {0} with {1} {2} in the store.", name, idAttribute, id));
         return element;
      }
   }
}
