using Xunit;

namespace DownloadContentKit.Tests
{
    // Jobs 1 to 3: the Admin Download Library user control, on its page and in its web part.
    public class AdminDownloadLibraryTests
    {
        private const string Page = "/_layouts/DownloadLibrary/Download_Library.aspx";

        [Fact]
        public void FirstVisitListsEachLibraryOnce()
        {
            // The generic Tasks list must get no row; only the two document libraries do.
            Site.Write(true, "STS", Site.Library("Shared Documents"), Site.Library("Policies"), "<List Title='Tasks' Type='GenericList' Url='Lists/Tasks' />");

            Assert.Equal(new[] { "1 Shared Documents 0 0", "2 Policies 0 0" }, Site.Rows(Site.Get(Page)));
            // A second visit must add no rows and keep the same IDs.
            Assert.Equal(new[] { "1 Shared Documents 0 0", "2 Policies 0 0" }, Site.Rows(Site.Get(Page)));
            string stored = Site.SiteFileText();
            Assert.Contains("Title=\"Download Library\"", stored);
            Assert.Contains("<Field Name=\"Status\" Type=\"Text\"", stored);
            Assert.Contains("<ViewField Name=\"Status\" />", stored);
        }

        [Theory]
        [InlineData(Page)]
        [InlineData("/default.aspx")]
        public void SiteAdminUpdatesTheStatus(string path)
        {
            // The apostrophe in this title exercises escaping both in the CAML query and in the
            // confirm script.
            Site.Write(true, "STS", Site.Library("Shared Documents"), Site.Library("Bob&apos;s Files"));
            string before = Site.Get(path);
            Assert.Contains("onclick=\"return ConfirmUpdate(&#39;Bob\\u0027s Files&#39;);\"", before);

            // The update targets the second library, so only its row may change, to status 1.
            string page = Site.PostBack(path, before, "ctl03$lnkUpdate", "", "ctl03$ddlStatus", "1");

            Assert.Contains("Record has been changed successfully.", page);
            Assert.Equal(new[] { "1 Shared Documents 0 0", "2 Bob&#39;s Files 1 1" }, Site.Rows(Site.Get(path)));
        }

        [Fact]
        public void UpdateByOtherThanSiteAdminStoresNothing()
        {
            Site.Write(false, "STS", Site.Library("Shared Documents"), Site.Library("Policies"));

            // A user who is not a site admin posts the same update, and the stored statuses must
            // stay at 0.
            string page = Site.PostBack(Page, Site.Get(Page), "ctl03$lnkUpdate", "", "ctl03$ddlStatus", "1");

            Assert.Contains("You do not have sufficient priviledges to download the documents.", page);
            Assert.Equal(new[] { "1 Shared Documents 0 0", "2 Policies 0 0" }, Site.Rows(Site.Get(Page)));
        }

        [Fact]
        public void PagerShowsTheNextPage()
        {
            string[] libraries = new string[12];
            for (int i = 0; i < libraries.Length; i++)
            {
                libraries[i] = Site.Library("Library " + (i + 1));
            }
            // With twelve libraries the grid shows ten rows first; Page$2 is the second page and
            // holds the last two.
            Site.Write(true, "STS", libraries);

            string page = Site.Get(Page);
            Assert.Equal(10, Site.Rows(page).Length);
            Assert.Equal(new[] { "11 Library 11 0 0", "12 Library 12 0 0" }, Site.Rows(Site.PostBack(Page, page, "gvDownload", "Page$2")));
        }
    }
}
