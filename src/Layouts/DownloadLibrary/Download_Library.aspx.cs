/*
 * Application page with a field for the admin download-library user control and an empty load
 * handler; any behaviour comes from the controls placed on the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
namespace DownloadContentKit.Layouts.DownloadLibrary
{
    public class Download_Library : LayoutsPageBase
    {
        protected UserControl UserControlAdminDownloadLibrary;

        #region " Page Load "

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
