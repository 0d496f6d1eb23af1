/*
 * On first load, makes sure the tracking list exists, adds a row with status "0" for each document
 * library of the current web that has no row yet, and binds the list's rows to the grid. Paging
 * rebinds from the list. The row-bound handler selects the dropdown entry that matches each row's
 * stored status and attaches a confirmation prompt to the update link. The update handler lets
 * only site administrators write the chosen status back to the item whose ID is the row's data
 * key. Any exception's message is shown in the label.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DownloadContentKit.Classes;
using Microsoft.SharePoint;

namespace DownloadContentKit.Admin_Download_Library
{
    public class Admin_Download_LibraryUserControl : System.Web.UI.UserControl
    {
        protected UpdatePanel upnlManageDownloadLibrary;
        protected Label lblMessage;
        protected GridView gvDownload;

        /// <summary>
        /// Supplies the tracking list name, creates the list and reads its rows; a new instance
        /// exists for each request.
        /// </summary>
        AdminDownloadLibrary objList = new AdminDownloadLibrary();
       
        #region "Page Load"
        protected void Page_Load(object sender, EventArgs e)
        {
           
            try
            {
                
                if (!Page.IsPostBack)
                {

                    // A false result only sets the warning text; the loop below still runs, and if
                    // the list is missing, indexing it by title throws and the catch replaces that
                    // text with the exception message.
                    bool listAdded = objList.AddDownloadLibraryList();
                    if (!listAdded)
                    {
                        lblMessage.Text = "You don't have sufficient priviledges to manage list";
                    }
                    SPSite siteIns = new SPSite(SPContext.Current.Web.Url);
                    SPWeb myWeb = siteIns.OpenWeb();
                    myWeb.AllowUnsafeUpdates = true;
                    
                    //Loop to retrieve all the document libraries available in current site.
                    for (int i = 0; i < SPContext.Current.Web.Lists.Count; i++)
                    {
                        // Only document libraries get a tracking row; the loop bound is the
                        // context web's list count, while the lists are read from the separately
                        // opened web of the same URL.
                        if (myWeb.Lists[i].BaseType == SPBaseType.DocumentLibrary)
                        {

                            SPDocumentLibrary doclib = (SPDocumentLibrary)myWeb.Lists[i];
                            SPList downloadList = myWeb.Lists[objList.ListName];
                            SPQuery query = new SPQuery();
                            // Matching by title keeps a library that already has a row from being
                            // added twice; Escape keeps characters in a title from breaking the
                            // CAML XML, so "R&D" is sent as "R&amp;D".
                            query.Query = "<OrderBy><FieldRef Name='ID' Ascending='True'/></OrderBy><Where><Eq><FieldRef Name='Title'/><Value Type='Text'>" + System.Security.SecurityElement.Escape(doclib.Title) + "</Value></Eq></Where>";
                            SPListItemCollection queryResults = downloadList.GetItems(query);

                            //If there is no record add it in Download Library.
                            if (queryResults.Count == 0)
                            {
                                SPListItem newItem = downloadList.Items.Add();
                                newItem["Title"] = doclib.Title;
                                // New libraries start at status "0", stored as text, and the
                                // row-bound handler needs that value among the dropdown's items.
                                newItem["Status"] = "0";
                                newItem.Update();
                                    
                            }
                                
                        }
                    }
                    // Binding happens only on the first request; on postbacks the grid keeps its
                    // rows from view state unless a paging handler rebinds.
                    BindGrid();
                   
                }
            }
            catch (Exception ex)
            {
                lblMessage.Text = ex.Message;
            }
            
        }
        #endregion

        #region"BindGrid"

        /// <summary>
        /// Method for binding the dataset to grid.
        /// </summary>
        private void BindGrid()
        {
            
            gvDownload.DataSource = objList.GetListData();
            gvDownload.DataBind();
        }
        #endregion

        #region"GV_DownloadLibrary Events"
        protected void gvDownload_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {

            // The data source is not kept across postbacks, so the new page index only takes
            // effect after rebinding.
            gvDownload.PageIndex = e.NewPageIndex;
            BindGrid();
        }
        protected void gvDownload_PageIndexChanged(object sender, EventArgs e)
        {
            BindGrid();
        }

        protected void gvDownload_Update(object s, GridViewUpdateEventArgs e)
        {
            
            try
            {
                //Get the Datakey of  Gridview
                string downLoadId = gvDownload.DataKeys[e.RowIndex].Value.ToString();

                //Find the dropdown from the Gridview Template Field
                DropDownList ddlStatusValue = (DropDownList)gvDownload.Rows[e.RowIndex].FindControl("ddlStatus");
                // The web is opened from the context site; only a site administrator, checked
                // next, may change a status.
                SPSite site = SPContext.Current.Site;
                SPWeb myWeb = site.OpenWeb();

                // Proceed after checking the user credentials for List Updation
                if (myWeb.CurrentUser.IsSiteAdmin)
                {
                    myWeb.AllowUnsafeUpdates = true;
                    SPList downloadList = myWeb.Lists[objList.ListName];
                    SPQuery query = new SPQuery();
                    // The grid's data key is the list item ID, so this query matches at most one
                    // item; if none matches, indexing [0] fails and the catch shows that message.
                    query.Query = "<OrderBy><FieldRef Name='ID' Ascending='True'/></OrderBy><Where><Eq><FieldRef Name='ID'/><Value Type='Number'>" + downLoadId + "</Value></Eq></Where>";
                    SPListItemCollection queryResults = downloadList.GetItems(query);
                    SPListItem item = queryResults[0];

                    // Set the new value to the libray record
                    item["Status"] = ddlStatusValue.SelectedItem.Value;

                    //Library record update
                    item.Update();
                    downloadList.Update();
                    lblMessage.Text = "Record has been changed successfully.";
                }
                else
                {
                    lblMessage.Text = "You do not have sufficient priviledges to download the documents.";
                }
                
            }
            catch (Exception ex)
            {
                lblMessage.Text = ex.Message;

            }
        }
 
        // To set the dropdown value based on the field value in database.
        protected void gvDownload_ItemDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows carry the link, label and dropdown; header, footer and pager rows are
            // skipped.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                LinkButton lnkUpdate = (LinkButton)e.Row.FindControl("lnkUpdate");

                //Confirmation for the update button click.
                lnkUpdate.Attributes.Add("onclick", "return ConfirmUpdate('" + HttpUtility.JavaScriptStringEncode(DataBinder.Eval(e.Row.DataItem, "Title").ToString()) + "');");

                //Find the controls from GridView Template Field
                Label lblStatus = (Label)e.Row.FindControl("lblStatus");
                DropDownList dropdown = (DropDownList)e.Row.FindControl("ddlStatus");
                // Steps forward from the current selection until its value equals the status
                // label's text: with stored status "0" and items "0","1", no step is taken. Every
                // stored status must therefore appear among the dropdown values at or after the
                // initial selection.
                while (dropdown.SelectedItem.Value != lblStatus.Text)
                {
                    dropdown.SelectedIndex = dropdown.SelectedIndex + 1;
                }
            }
        }
        #endregion 
    }
}
