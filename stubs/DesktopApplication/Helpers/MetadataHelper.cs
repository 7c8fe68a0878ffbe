// Stand-in for the host's metadata helper (see README.md).
using System;
using System.Linq;
using FileHold.DesktopApplication.DocumentFinderService;

namespace FileHold.DesktopApplication.Helpers
{
   public static class MetadataHelper
   {
      public static string FormatValue(Column column, object value)
      {
         Array values = value as Array;
         if (values == null)
            return Convert.ToString(value);

         string separator = column.Type == FieldTypes.Database ? column.DisplayFormat.PathSeparator : ", ";
         return String.Join(separator, values.Cast<object>());
      }
   }
}
