using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using System.IO;
using DownloadContentKit.Classes;
namespace DownloadContentKit.Layouts.DownloadMultipleDocuments
{
/// <summary>
/// Zips the items whose IDs are given in "itemIDs" from the library at "sourceUrl", then returns
/// the browser to the referring page.
/// </summary>
public class DownloadZip : LayoutsPageBase
{
    protected Label lblmessage;

    #region " Page Load "
    private int checkoutStatus =0 ;
    private string webTemplate = string.Empty;
    private string urlReferrer = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
             string strSourceURL = Request.Params["sourceUrl"];
             System.Text.StringBuilder s = new System.Text.StringBuilder();
            urlReferrer = Request.UrlReferrer.ToString();
            if (string.IsNullOrEmpty(strSourceURL)) return;

             
            SPWeb ownerWeb = SPControl.GetContextWeb(Context);                 
            // With this off, an access-denied error reaches the catch below instead of redirecting
            // to the access-denied page.
            ownerWeb.Site.CatchAccessDeniedException = false;
            webTemplate = ownerWeb.WebTemplate;     
            // This throws when the URL does not resolve to a list. The catch below handles it.
            SPList list = SPContext.Current.Web.GetList(strSourceURL);
            if (!list.IsDocumentLibrary()) return;

            String strItemIDs = Request.Params["itemIDs"];
            if (string.IsNullOrEmpty(strItemIDs)) return;

            SPDocumentLibrary library = (SPDocumentLibrary)list;

            // Example: "3;7;;12" gives 3, 7 and 12. Empty entries are dropped, and a non-numeric
            // entry throws FormatException into the catch.
            string[] itemIDs = strItemIDs.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            int[] iItemID = new int[itemIDs.Length];
            for (int i = 0; i < itemIDs.Length; i++)
            {
                iItemID[i] = Convert.ToInt32(itemIDs[i]);
            }           
            // Input made only of separators, such as ";;", leaves this empty. Then nothing is sent
            // and no script is registered.
            if (iItemID.Length > 0)
            {
                s.Append("<script language='javascript'>");
                // On sites with this template any user may download. On other sites only site
                // collection administrators may.
                if (webTemplate == "SPSMSITEHOST")
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (ZipFileBuilder builder = new ZipFileBuilder(ms))
                        {

                            foreach (int itemId in iItemID)
                            {
                                // GetItemById throws when the ID is not in this library, and the
                                // catch below reports it.
                                SPListItem file = library.GetItemById(itemId);
                                if (file.IsFolder())
                                {
                                    // Selected items sit at the archive root. A selected file gets
                                    // the entry name "\" plus its file name, e.g. "\a.docx".
                                    AddFolder(builder, file.Folder, string.Empty);
                                }
                                else
                                {
                                    AddFile(builder, file.File, string.Empty);
                                }
                                // This is checked after each whole selected item, folders
                                // included. Items already added stay in the unsent archive.
                                if (checkoutStatus == 1)
                                {
                                    s.Append("alert('Please download the files later on. Currently one or more files are checked out by other users.');");
                                    break;
                                }

                            }
                            if (checkoutStatus == 0)
                            {
                                builder.Finish();

                                WriteStreamToResponse(ms);
                            }
                        }
                    }
                }
                else
                {


                    if (ownerWeb.CurrentUser.IsSiteAdmin)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (ZipFileBuilder builder = new ZipFileBuilder(ms))
                            {

                                foreach (int itemId in iItemID)
                                {
                                    SPListItem file = library.GetItemById(itemId);
                                    if (file.IsFolder())
                                    {
                                        AddFolder(builder, file.Folder, string.Empty);
                                    }
                                    else
                                    {
                                        AddFile(builder, file.File, string.Empty);
                                    }
                                    if (checkoutStatus == 1)
                                    {
                                        s.Append("alert('Please download the files later on. Currently one or more files are checked out by other users.');");
                                        break;
                                    }

                                }
                                if (checkoutStatus == 0)
                                {
                                    builder.Finish();

                                    WriteStreamToResponse(ms);
                                }
                            }
                        }
                    }
                    else
                    {
                        s.Append("alert('You do not have sufficient priviledges to download the documents.');");
                    }
                }
                // Every path through the script ends by returning to the referrer. It is encoded
                // so that quotes in the URL cannot break the string.
                s.Append("window.location.replace('" + HttpUtility.JavaScriptStringEncode(urlReferrer) + "');");
                s.Append("</script>");
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", s.ToString());
            }
        }
        catch (Exception ex)
        {
            string errmsg = ex.Message;
            // Single quotes are removed so the message cannot close the JavaScript string in
            // alert('...').
            errmsg = errmsg.Replace("'", "");
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.Append("<script language='javascript'>");
            s.Append("alert('" + errmsg + "');");
            s.Append("window.location.replace('" + HttpUtility.JavaScriptStringEncode(urlReferrer) + "');");
            s.Append("</script>");
            Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", s.ToString());
        }
    }
    #endregion
    #region " AddFile "

    public void AddFile(ZipFileBuilder builder, SPFile file, string folder)
    {
        // Only files with no checkout are added. Any other status flags the whole request.
        if (file.CheckOutStatus == SPFile.SPCheckOutStatus.None)
        {
            using (Stream stream = file.OpenBinaryStream())
            {
                builder.Add(folder + "\\" + file.Name, stream);
                stream.Close();
            }
        }
        else
        {
            checkoutStatus = 1;
        }
    }

    #endregion
    #region " AddFolder "

    /// <summary>
    /// Directory first, then files, then subfolders depth-first, e.g. parent "A" and folder "B"
    /// give "A\B".
    /// </summary>
    private void AddFolder(ZipFileBuilder builder, SPFolder folder, string parentFolder)
    {
        string currentFolder = parentFolder == string.Empty ? folder.Name : parentFolder + "\\" + folder.Name;
        builder.AddDirectory(currentFolder);
        foreach (SPFile file in folder.Files)
        {
            AddFile(builder, file, currentFolder);
        }
        foreach (SPFolder subFolder in folder.SubFolders)
        {
            AddFolder(builder, subFolder, currentFolder);
        }
    }

    #endregion
     #region " WriteStreamToResponse "

    private void WriteStreamToResponse(MemoryStream ms)
    {
        if (ms.Length > 0)
        {
            // The name is the current time as Windows file time, so two downloads at different
            // instants get different names.
            String myFile = (DateTime.Now.ToFileTime()).ToString() + ".zip";
            
            Response.Clear();
            Response.ClearHeaders();
            Response.ClearContent();

            Response.AddHeader("Content-Length", ms.Length.ToString());
            Response.AddHeader("Content-Disposition", "attachment; filename=" + myFile);
            Response.ContentType = "application/octet-stream";

            // The buffer holds the whole stream, so the first Read copies everything and the
            // second returns 0, which ends the loop.
            byte[] b = new byte[ms.Length];
            ms.Position = 0;
            int n;
            do
            {
                n = ms.Read(b, 0, b.Length);
                Response.OutputStream.Write(b, 0, n);
            }
            while (n > 0);
            Response.Flush();
            Response.Clear();
        }
    }

    #endregion
}
}
