/*
 * Hosts the download-library management screen as a Web Part. When ASP.NET builds its child
 * controls, it loads the user control at the fixed template path and adds it as its single child,
 * so all of the behaviour lives in that control.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.HtmlControls;

namespace DownloadContentKit.Admin_Download_Library
{
    /// <summary>
    /// Web Part that allow to manage status of document library for downloading.
    /// 
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class Admin_Download_Library : System.Web.UI.WebControls.WebParts.WebPart
    {
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/DownloadContentKit/Admin Download Library/Admin Download LibraryUserControl.ascx";

        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
