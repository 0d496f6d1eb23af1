/*
 * Drives the running site over HTTP. Each test rewrites the site file through Site.Write, requests
 * a page, and then checks either the zip the page sends (through Site.Unzip) or the script it
 * renders. Documents and Policies build the libraries. The current user, alice, authors files 1
 * and 4 of Documents and every Policies file; bob authors the rest. The refusal cases expect an
 * alert followed by script that closes the window or returns to the referring library view.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace DownloadContentKit.Tests
{
    // Jobs 4 to 6: the Download Content button, the archive of my documents and the chosen documents.
    public class DownloadTests
    {
        /// <summary>
        /// Items are passed as the list's URL followed by &amp;itemIDs= and a semicolon-separated
        /// ID list, as in ChosenFilesAndFoldersAreZipped.
        /// </summary>
        private const string Zip = "/_layouts/DownloadMultipleDocuments/DownloadZip.aspx?sourceUrl=";
        private const string CheckedOut = "alert('Please download the files later on. Currently one or more files are checked out by other users.');";

        private static readonly string Documents = Site.Library("Shared Documents",
            "<File ID='1' Name='Plan.txt' Author='CONTOSO\\alice'>Project plan</File>"
            + "<File ID='2' Name='Notes.txt' Author='CONTOSO\\bob'>Bob's notes</File>"
            + "<Folder ID='3' Name='Reports'><File ID='4' Name='Q1.txt' Author='CONTOSO\\alice'>First quarter</File>"
            + "<Folder ID='5' Name='Drafts'><File ID='6' Name='Q2.txt' Author='CONTOSO\\bob'>Second quarter</File></Folder></Folder>");

        private static string Policies(bool checkedOut)
        {
            // The flag is lower-cased because the stub reads it as an XML boolean, which accepts
            // "true" but not "True".
            return Site.Library("Policies", "<File ID='1' Name='Travel.txt' Author='CONTOSO\\alice' CheckedOut='" + checkedOut.ToString().ToLower() + "'>Travel policy</File>");
        }

        [Fact]
        public void DownloadButtonOpensTheArchivePage()
        {
            Site.Write(false, "STS", Policies(false));

            Assert.Contains("id=\"DownloadContent_ctl00_imbDownload\"", Site.Get("/default.aspx"));
            string page = Site.Get("/_layouts/DownloadContent/Download_Content.aspx");
            Assert.Contains("function openCenteredWindow(url)", page);
            // The rendered onClick encodes the quotes around the URL as &#39;, so the group
            // captures the URL between them.
            string archive = Regex.Match(page, "<input type=\"image\" name=\"[^\"]*imbDownload\"[^>]*onClick=\"javascript:openCenteredWindow\\(&#39;([^&]+)&#39;\\)").Groups[1].Value;
            Assert.Equal(new Dictionary<string, string> { { "Policies/Travel.txt", "Travel policy" } }, Site.Unzip(Site.Client(), archive));
        }

        [Fact]
        public void ArchiveHoldsExactlyTheCurrentUsersDocuments()
        {
            Site.Write(false, "STS", Documents, Policies(false));

            // Bob's Notes.txt and Drafts/Q2.txt are left out, and Q1.txt stands under its
            // library's title without its Reports folder.
            Assert.Equal(new Dictionary<string, string>
            {
                { "Shared Documents/Plan.txt", "Project plan" },
                { "Shared Documents/Q1.txt", "First quarter" },
                { "Policies/Travel.txt", "Travel policy" },
            }, Site.Unzip(Site.Client(), "/_layouts/ArchiveDownload/Download.aspx"));
        }

        [Fact]
        public void ArchiveWithACheckedOutDocumentAsksToComeBackLater()
        {
            Site.Write(false, "STS", Documents, Policies(true));

            Assert.Contains(CheckedOut + "window.close();", Site.Get("/_layouts/ArchiveDownload/Download.aspx"));
        }

        [Theory]
        [InlineData(true, "STS")]
        [InlineData(false, "SPSMSITEHOST")]
        public void ChosenFilesAndFoldersAreZipped(bool isSiteAdmin, string webTemplate)
        {
            Site.Write(isSiteAdmin, webTemplate, Documents);

            // IDs 2 and 3 pick Notes.txt and the Reports folder, which comes whole with its
            // subfolder. Folders are entries with empty contents, and entry names start at the
            // chosen items, not at the library.
            Assert.Equal(new Dictionary<string, string>
            {
                { "Notes.txt", "Bob's notes" },
                { "Reports", "" },
                { "Reports/Q1.txt", "First quarter" },
                { "Reports/Drafts", "" },
                { "Reports/Drafts/Q2.txt", "Second quarter" },
            }, Site.Unzip(Site.Client("/Shared%20Documents/Forms/AllItems.aspx"), Zip + Site.Url + "/Shared%20Documents&itemIDs=2;3"));
        }

        // The library's view is open in a folder whose name holds a quote.
        [Theory]
        [InlineData(false, false, "1", "alert('You do not have sufficient priviledges to download the documents.');")]
        [InlineData(true, true, "1", CheckedOut)]
        [InlineData(true, false, "9", "alert('Item does not exist. It may have been deleted by another user.');")]
        public void RefusedDownloadAlertsAndReturnsToTheLibrary(bool isSiteAdmin, bool checkedOut, string itemIDs, string alert)
        {
            Site.Write(isSiteAdmin, "STS", Policies(checkedOut));

            Assert.Contains(alert + "window.location.replace('" + Site.Url + "/Policies/Forms/AllItems.aspx?RootFolder=Bob\\u0027s');",
                Site.Get(Zip + "/Policies&itemIDs=" + itemIDs, "/Policies/Forms/AllItems.aspx?RootFolder=Bob%27s"));
        }

        [Theory]
        [InlineData("/Policies")]
        [InlineData("/Lists/Tasks&itemIDs=1")]
        public void NoItemsOrNoLibraryReturnsThePageAlone(string query)
        {
            Site.Write(true, "STS", Policies(false), "<List Title='Tasks' Type='GenericList' Url='Lists/Tasks'><Item ID='1' Title='Task' /></List>");

            // Neither a request without itemIDs nor one for a list that is not a library renders
            // an alert script.
            Assert.DoesNotContain("<script language='javascript'>", Site.Get(Zip + query, "/Policies"));
        }
    }
}
