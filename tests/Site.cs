/*
 * Acts as both the browser and the site's author for the tests. Write replaces the XML site file
 * that the stub SharePoint reads, and Client, Get, PostBack and Unzip make requests to SITE_URL.
 * The stub reads the file again at a request's first SPContext whenever its write time has
 * changed, so a test's Write takes effect from its next request.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DownloadContentKit.Tests
{
    // The site that `bash run.sh test` serves, and a browser's requests to it.
    internal static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL");
        private static readonly string SiteFile = Environment.GetEnvironmentVariable("SITE_FILE");

        // The current user is CONTOSO\alice.
        public static void Write(bool isSiteAdmin, string webTemplate, params string[] lists)
        {
            // The admin flag is written lower-case so that it reads as an XML boolean; the lists
            // go in as given, so their markup must be well-formed.
            File.WriteAllText(SiteFile, "<Site WebTemplate='" + webTemplate + "' CurrentUser='CONTOSO\\alice' IsSiteAdmin='"
                + isSiteAdmin.ToString().ToLower() + "'>" + string.Concat(lists) + "</Site>");
        }

        public static string Library(string title, string content = "")
        {
            // The library's URL is its title, so "/Shared%20Documents" finds "Shared Documents"
            // once GetList unescapes it.
            return "<List Title='" + title + "' Type='DocumentLibrary' Url='" + title + "'>" + content + "</List>";
        }

        public static string SiteFileText()
        {
            return File.ReadAllText(SiteFile);
        }

        public static WebClient Client(string referer = null)
        {
            WebClient client = new WebClient { BaseAddress = Url, Encoding = Encoding.UTF8 };
            if (referer != null)
            {
                client.Headers[HttpRequestHeader.Referer] = Url + referer;
            }
            return client;
        }

        public static string Get(string path, string referer = null)
        {
            return Client(referer).DownloadString(path);
        }

        // Posts the page back as the browser does when the control named by target is clicked.
        public static string PostBack(string path, string page, string target, string argument, params string[] nameEndsValue)
        {
            NameValueCollection form = new NameValueCollection();
            foreach (Match field in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                // Hidden inputs are copied with HTML-decoded values, as the browser would send
                // them.
                form[field.Groups[1].Value] = WebUtility.HtmlDecode(field.Groups[2].Value);
            }
            // A select counts only when its first option is the selected one, since the pattern
            // reads the first option after the tag.
            foreach (Match select in Regex.Matches(page, "<select name=\"([^\"]+)\"[^>]*>\\s*<option selected=\"selected\" value=\"([^\"]*)\""))
            {
                form[select.Groups[1].Value] = select.Groups[2].Value;
            }
            for (int i = 0; i < nameEndsValue.Length; i += 2)
            {
                // The pairs give a name suffix, then a value; Single throws unless exactly one
                // field name ends with the suffix.
                form[form.AllKeys.Single(k => k.EndsWith(nameEndsValue[i]))] = nameEndsValue[i + 1];
            }
            // Picks the first __doPostBack target on the page that ends with target, since ASP.NET
            // prefixes control names with their containers' IDs.
            form["__EVENTTARGET"] = Regex.Matches(page, "__doPostBack\\(&#39;([^&]+)&#39;").Cast<Match>()
                .Select(m => m.Groups[1].Value).First(t => t.EndsWith(target));
            form["__EVENTARGUMENT"] = argument;
            return Encoding.UTF8.GetString(Client().UploadValues(path, form));
        }

        // The grid's rows: ID, Title, Status and the drop-down's selected value.
        public static string[] Rows(string page)
        {
            // A row of <td>7</td><td>Plan</td>, a span reading X and a selected option with value
            // Y gives "7 Plan X Y".
            return Regex.Matches(page, "<td>(\\d+)</td><td>([^<]*)</td><td>\\s*<span[^>]*>([^<]*)</span>\\s*<select[^>]*>\\s*(?:<option value[^>]*>[^<]*</option>\\s*)*<option selected=\"selected\" value=\"([^\"]*)\"")
                .Cast<Match>().Select(m => m.Groups[1] + " " + m.Groups[2] + " " + m.Groups[3] + " " + m.Groups[4]).ToArray();
        }

        // A zip attachment's entries and their contents.
        public static Dictionary<string, string> Unzip(WebClient client, string path)
        {
            byte[] data = client.DownloadData(path);
            // The response must be an attachment; contents are read as UTF-8 text, and
            // ToDictionary throws on a repeated entry name.
            Assert.StartsWith("attachment; filename=", client.ResponseHeaders["Content-Disposition"]);
            using (ZipFile zip = new ZipFile(new MemoryStream(data)))
            {
                return zip.Cast<ZipEntry>().ToDictionary(e => e.Name, e => new StreamReader(zip.GetInputStream(e)).ReadToEnd());
            }
        }
    }
}
