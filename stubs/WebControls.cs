// Stand-in for SharePoint 2010's Microsoft.SharePoint.WebControls: the base of the pages under
// /_layouts and the context web of a request, as DownloadContentKit calls them.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public class LayoutsPageBase : Page
    {
    }

    public class SPControl : Control
    {
        public static SPWeb GetContextWeb(HttpContext context)
        {
            return SPContext.For(context).Web;
        }
    }
}
