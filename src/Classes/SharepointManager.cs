/*
 * Static helpers for lists of the current context web. Each helper opens a fresh web from the
 * context site with unsafe updates allowed. The create and fetch helpers close that web afterwards
 * and return Guid.Empty or null when anything throws, so callers must check those values rather
 * than catch exceptions.
 */
using System;
using Microsoft.SharePoint;
using System.Linq;
using System.Web.UI;


namespace DownloadContentKit.Classes
{
 
      public class SharepointManager
    {
        /// <summary>
        /// The caller receives an open web and is responsible for closing it.
        /// </summary>
        public static SPWeb GetCurrentWeb()
        {
            SPSite site = SPContext.Current.Site;
            SPWeb web = site.OpenWeb();
            web.AllowUnsafeUpdates = true;
            return web;
        }
 
        public static Guid CreateNewList(string listName, string listDescription, SPListTemplateType type)
        {
            Guid newListGuid = Guid.Empty;
            try 
            {
                SPWeb web = GetCurrentWeb();
                // Returns the new list's ID, or Guid.Empty if the add threw.
                newListGuid = web.Lists.Add(listName, listDescription, type); 
                web.Close();
            } catch {
            }
            return newListGuid;
        }
        
        public static SPList GetList(string listName){
            SPList list = null;
            try 
            {
                SPWeb web = GetCurrentWeb();
                // Indexing by title throws when no list has that title, and the catch turns that
                // into a null result.
                list = web.Lists[listName];
                web.Close();
            } catch {
            }

            return list;        
        }
  
        public static bool ManageList(string listName , SPField field){
            bool status = false;
            
            SPList list = GetList( listName );
            if (list.Fields.GetField(field.InternalName)==null)
                list.Fields.Add(field);      
            return status;
        }

        public static SPListItem GetListItem(int itemId, string listName){
            SPList list = GetList(listName) ;
            if( list != null)return list.Items.GetItemById(itemId);        
            else return null;
        }
  
        public static  void UpdateItem( SPListItem listItem, string listName){
            SPList list = GetList(listName);
        }
  
        public static bool  ListExists(SPWeb web, string listName){
            // string.Equals compares ordinally and case-sensitively, so "download library" does
            // not match "Download Library".
            return web.Lists.Cast<SPList>().Any(list => string.Equals(list.Title, listName));
        }
  
        public static bool  WebExists(SPSite site, string webName){
            // Matches on the web's URL name, not its title.
            return site.AllWebs.Cast<SPWeb>().Any(web => string.Equals(web.Name, webName));
        }
    }
}
