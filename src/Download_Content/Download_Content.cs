/*
 * Web Part that loads the download-content user control from its fixed template path and adds it
 * as its single child control.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace DownloadContentKit.Download_Content
{
    /// <summary>
    /// Web Part that hosts the download content user control.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class Download_Content : WebPart
    {
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/DownloadContentKit/Download Content/Download ContentUserControl.ascx";

        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
