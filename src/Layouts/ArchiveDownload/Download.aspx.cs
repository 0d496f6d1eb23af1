/*
 * Builds in memory a ZIP from the current web's document libraries and sends it as an attachment.
 * It walks every library item whose author is the requesting user. Folders among those items are
 * added recursively with all of their files, and files are added directly, each under a path that
 * starts with the library title. Any checked-out file met on the way sets a shared flag that stops
 * the walk; the page then shows an alert and closes its window instead of sending the archive. An
 * exception's message is shown the same way.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using System.IO;
using DownloadContentKit.Classes;
namespace DownloadContentKit.Layouts.ArchiveDownload
{
    public class Download : LayoutsPageBase
    {
        /// <summary>
        /// 0 until AddFile meets a checked-out file, then 1; a page instance serves one request, so
        /// the flag starts at 0 for each download.
        /// </summary>
        private int checkoutStatus = 0;      
        #region " Page Load "
        /// <summary>
        /// Page load method.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The whole archive is held in memory before any byte is sent to the client.
                using (MemoryStream ms = new MemoryStream())
                {
                    using (ZipFileBuilder builder = new ZipFileBuilder(ms))
                    {
                        using (SPSite siteIns = new SPSite(SPContext.Current.Web.Url))
                        {
                            using (SPWeb myWeb = siteIns.OpenWeb())
                            {
                                myWeb.AllowUnsafeUpdates = true;
                                // Login name of current login user.
                                string currLogin = myWeb.CurrentUser.LoginName;

                                //Loop to retrieve all the document libraries available in current site.
                                for (int i = 0; i < SPContext.Current.Web.Lists.Count; i++)
                                {
                                    // Only document libraries are walked; the loop bound comes
                                    // from the context web, while the lists are read from the
                                    // separately opened web of the same URL.
                                    if (myWeb.Lists[i].BaseType == SPBaseType.DocumentLibrary)
                                    {
                                        SPDocumentLibrary library = (SPDocumentLibrary)myWeb.Lists[i];
                                        //For each document in the loop
                                        foreach (SPListItem file in library.Items)
                                        {
                                            SPFile spFile = file.File;
                                            //Login name of document author.
                                            string strAuthorLoginName = spFile.Author.LoginName;

                                            //Check with the user who created the file.
                                            if (currLogin == strAuthorLoginName)
                                            {
                                                // Once the flag is 1, this break leaves the
                                                // library's item loop and the check below leaves the
                                                // library loop, so nothing more is added.
                                                if (checkoutStatus == 0)
                                                {
                                                    // Folders bring their whole subtree; both branches
                                                    // use the library title as the top of the entry
                                                    // path.
                                                    if (file.IsFolder())
                                                    {
                                                        AddFolder(builder, file.Folder, library.Title);
                                                    }
                                                    else
                                                    {
                                                        AddFile(builder, file.File, library.Title);
                                                    }
                                                }

                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        if (checkoutStatus == 1)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }                     
                        // Only a walk that met no checked-out file finishes and sends the archive;
                        // the entries already written are otherwise discarded with the stream.
                        if (checkoutStatus == 0)
                        {
                            // Finish writes the ZIP central directory; without it the bytes would
                            // not form a readable archive.
                            builder.Finish();
                            // Delay in downloading the file by 10 seconds.
                            System.Threading.Thread.Sleep(10000);
                            // Sending happens inside the builder's using block because disposing
                            // the builder closes the memory stream.
                            WriteStreamToResponse(ms);
                        }
                        else
                        {
                            System.Text.StringBuilder s = new System.Text.StringBuilder();

                            s.Append("<script language='javascript'>");
                            s.Append("alert('Please download the files later on. Currently one or more files are checked out by other users.');");
                            s.Append("window.close();");
                            s.Append("</script>");
                            // The script alerts the user and closes the pop-up window that the
                            // download button opened for this page.
                            Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", s.ToString());
                        }
                    }
                }
            }
            //Catch any error occurred while downloading.
            catch (Exception ex)
            {
                string errmsg = ex.Message;
                // Single quotes are removed so the message cannot end the alert's string literal:
                // "Can't open" becomes "Cant open".
                errmsg = errmsg.Replace("'", "");
                System.Text.StringBuilder s = new System.Text.StringBuilder();
                s.Append("<script language='javascript'>");
                s.Append("alert('" + errmsg + "');");
                s.Append("window.close();");
                s.Append("</script>");
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", s.ToString());
            }
        }
        #endregion

        #region " AddFile "
        /// <summary>
        /// Method to add a document to zip file.
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="file"></param>
        /// <param name="folder"></param>
        public void AddFile(ZipFileBuilder builder, SPFile file, string folder)
        {
            //If the document is checked in then only allow to download the file,else not.
            if (file.CheckOutStatus == SPFile.SPCheckOutStatus.None)
            {

                // Only files with no checkout are read; each becomes an entry named parent path,
                // backslash, file name, for example "Documents\report.docx".
                using (Stream stream = file.OpenBinaryStream())
                {
                    builder.Add(folder + "\\" + file.Name, stream);
                    stream.Close();
                }
            }
            else
            {
                // The checked-out file is skipped, and the flag tells Page_Load to abandon the
                // archive.
                checkoutStatus = 1;
            }
        }

        #endregion
        #region " AddFolder "

        public void AddFolder(ZipFileBuilder builder, SPFolder folder, string parentFolder)
        {
            // An empty parent gives only the folder name; otherwise the name is joined with a
            // backslash, so "Documents" and "Reports" give "Documents\Reports".
            string currentFolder = parentFolder == string.Empty ? folder.Name : parentFolder + "\\" + folder.Name;
            // The directory entry is written before its files, so the folder appears in the
            // archive even when it is empty.
            builder.AddDirectory(currentFolder);
            // The recursion does not check the flag, so a checked-out file here stops nothing
            // until control returns to Page_Load.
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
        /// <summary>
        /// Method to write stream to output so that the file download appears in the browser.
        /// </summary>
        /// <param name="ms">Memory stream of the files</param>
        private void WriteStreamToResponse(MemoryStream ms)
        {
            if (ms.Length > 0)
            {
                //Get the filename. It has changed to filetime so that any two archived files at same time has different name.
                String myFile = (DateTime.Now.ToFileTime()).ToString() + ".zip";

                // Clears buffered output and headers so that only the archive and the headers set
                // below reach the client.
                Response.Clear();
                Response.ClearHeaders();
                Response.ClearContent();

                Response.AddHeader("Content-Length", ms.Length.ToString());
                // The file name is the current time as a Windows file time, a count of
                // 100-nanosecond intervals, followed by ".zip".
                Response.AddHeader("Content-Disposition", "attachment; filename=" + myFile);
                Response.ContentType = "application/octet-stream";

                // The buffer is as large as the stream, so the first Read returns every byte, the
                // second returns 0 and writes nothing, and the loop ends.
                byte[] b = new byte[ms.Length];
                ms.Position = 0;
                int n;
                do
                {
                    n = ms.Read(b, 0, b.Length);
                    Response.OutputStream.Write(b, 0, n);
                }
                while (n > 0);
                // Flush sends the headers and archive bytes to the client immediately.
                Response.Flush();
                Response.Clear();
            }
        }

        #endregion
    }
}
