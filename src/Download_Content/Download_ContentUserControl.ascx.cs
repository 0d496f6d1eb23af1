/*
 * Wires the download image button to open the archive download page of the current site collection
 * in a small pop-up. On every load it registers a client function that opens a URL in a 10-by-10
 * window named 'subWind'. It then sets the button's click handler to call that function with the
 * site URL plus the layouts path. Any exception's message goes to the label.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
namespace DownloadContentKit.Download_Content
{
    public class Download_ContentUserControl : System.Web.UI.UserControl
    {
        protected Label lblMessage;
        protected ImageButton imbDownload;
     
        #region Page Load
        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {
                SPSite site = SPContext.Current.Site;
                
                //Register script to show invisible pop up window.
                string strScript = @"function openCenteredWindow(url) {
                       var width = 10;
                       var height = 10;
                       var left = parseInt((screen.availWidth/2) -100);
                       var top = parseInt((screen.availHeight/2) -100);
                       var windowFeatures = 'width=' + width + ',height=' + height + ',status,resizable,left=' + left + ',top=' + top + 'screenX=' + left + ',screenY=' + top;
                       myWindow = window.open(url, 'subWind', windowFeatures);
                       }";


                // Registering under the page type and the key "CallWindow" means a second instance
                // on the same page does not emit the function again; the true argument adds the
                // script tags.
                this.Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "CallWindow",strScript, true);
                // The URL is built from the site collection's root URL, so the download page runs
                // in the context of the root web rather than the current subsite.
                imbDownload.Attributes.Add("onClick", "javascript:openCenteredWindow('" + site.Url + "/_layouts/ArchiveDownload/Download.aspx')");
            }
            catch (Exception ex)
            {
                lblMessage.Text = ex.Message;
                
            }
        }
        #endregion
    }
}
