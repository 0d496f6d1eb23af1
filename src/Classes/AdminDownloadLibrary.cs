/*
 * Owns the "Download Library" tracking list. One method creates the list when it is absent and
 * gives it a required text Status column. Another copies each item's ID, Title and Status into a
 * three-column DataSet for grid binding. Both open their own site and web from the current context
 * URL and dispose them. Both also swallow exceptions, so failure shows only as a false result or a
 * DataSet without a table.
 */
using Microsoft.SharePoint;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data;

namespace DownloadContentKit.Classes
{
    public class AdminDownloadLibrary
{
    /// <summary>
    /// The single list title used for lookups here and by the admin control.
    /// </summary>
    public string ListName
    {
        get { return "Download Library"; }
    }
    #region " GetListData "
    /// <summary>
    /// If any step throws, for example because the list does not exist, the DataSet is returned
    /// with no table in it.
    /// </summary>
    public DataSet GetListData()
    {
        DataSet myDataSet = new DataSet();
        try
        {
            DataTable myDataTable = new DataTable();
            DataColumn myDataColumn;
             myDataColumn= new DataColumn("ID");
             myDataTable.Columns.Add(myDataColumn);

             myDataColumn = new DataColumn("Title");
             myDataTable.Columns.Add(myDataColumn );

             myDataColumn = new DataColumn("Status");
             myDataTable.Columns.Add(myDataColumn);
            using (SPSite site = new SPSite(SPContext.Current.Web.Url))
            {
               using( SPWeb myWeb = site.OpenWeb())
               {
                   myWeb.AllowUnsafeUpdates = true;
                   SPList downloadList = myWeb.Lists[ListName];
                   SPQuery query = new SPQuery();
                   // Ordering by ID ascending keeps the grid rows in the order the items were
                   // created.
                   query.Query = "<OrderBy><FieldRef Name='ID' Ascending='True'/></OrderBy>";
                   SPListItemCollection queryResults = downloadList.GetItems(query);
                   foreach (SPListItem item in queryResults)
                   {
                       DataRow row = myDataTable.NewRow();
                       // All three columns hold strings; a null field value throws on ToString,
                       // and the catch then returns the DataSet without the table.
                       row["ID"] = item["ID"].ToString();
                       row["Title"] = item["Title"].ToString();
                       row["Status"] = item["Status"].ToString();
                       myDataTable.Rows.Add(row);
                   }
               }   
            }
            myDataSet.Tables.Add(myDataTable);
        }
        catch
        {
        
        }

        return myDataSet;
    }

    #endregion

    #region "AddDownloadLibraryList"
    /// <summary>
    /// Returns true when the list and its Status column exist or were added, and false when any
    /// step threw.
    /// </summary>
    public  bool AddDownloadLibraryList()
    {
        bool bStatus=true;
        try
        {
            bool exist;
            exist = SharepointManager.ListExists(SPContext.Current.Web, ListName);

            //If the list is does not exist crate a custom list with name "Download Library"
            if (exist == false)
            {
                 
                 // Creation goes through SharepointManager, which swallows its own errors, so a
                 // failed create shows up only when the list is indexed below.
                 SharepointManager.CreateNewList(ListName, ListName, SPListTemplateType.GenericList);
                

            }
            using (SPSite site = new SPSite(SPContext.Current.Web.Url))
            {
                using (SPWeb myWeb = site.OpenWeb())
                {
                    myWeb.AllowUnsafeUpdates = true;
                    SPList downloadList = myWeb.Lists[ListName];
                    downloadList.OnQuickLaunch = false;
                    bool fieldExist = downloadList.Fields.ContainsField("Status");
                    if (downloadList != null && !fieldExist)
                    {
                        //If "Status" column does not exists create the column.
                        downloadList.Fields.Add("Status", SPFieldType.Text, true);
                        // The list must be updated so that the new required text field exists
                        // before the default view is edited to include it.
                        downloadList.Update();

                        // Show the field in all views. 
                        SPView view = downloadList.DefaultView;
                        // Only the default view gets the column; other views are left as they are.
                        view.ViewFields.Add("Status");
                        view.Update();


                    }
                }
               
            }
            bStatus = true;
        }
        catch
        {
            bStatus = false;
        }
        return bStatus;
    }
    #endregion
}
}
