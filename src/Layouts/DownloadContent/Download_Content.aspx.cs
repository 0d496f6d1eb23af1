/*
 * Application page with a field for the download-content user control and an empty load handler;
 * any behaviour comes from the controls placed on the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
namespace DownloadContentKit.Layouts.DownloadContent
{
    public class Download_Content : LayoutsPageBase
    {
        protected UserControl UserControlDownloadContent;

        #region " Page Load "

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
