/*
 * Extension helpers that tell whether a list item is a folder and whether a list is a document
 * library.
 */
using Microsoft.SharePoint;

namespace DownloadContentKit.Classes
{
    public static  class SPExtensions
    {
        public static bool IsFolder(this SPListItem item)
        {
            return item.Folder != null;
        }

        public static bool IsDocumentLibrary(this SPList list)
        {
            return list.BaseType == SPBaseType.DocumentLibrary;
        }
    }
}
