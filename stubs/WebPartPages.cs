// Stand-in for the web part zone of a SharePoint 2010 web part page (Microsoft.SharePoint.WebPartPages):
// it holds web parts and renders each part's child controls, as SharePoint's zone renders a part.
// Mono's WebPart cannot render itself, and Mono has no WebPartManager or WebPartZone.
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPartZone : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (Control part in Controls)
            {
                foreach (Control child in part.Controls)
                {
                    child.RenderControl(writer);
                }
            }
        }
    }
}
