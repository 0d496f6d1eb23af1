/*
 * Builds a zip in memory through ZipFileBuilder and reads it back with SharpZipLib to check entry
 * names and contents.
 */
using System.IO;
using System.Linq;
using System.Text;
using DownloadContentKit.Classes;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace DownloadContentKit.Tests
{
    public class ZipFileBuilderTests
    {
        [Fact]
        public void FinishedZipHoldsTheEntriesAdded()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipFileBuilder builder = new ZipFileBuilder(ms))
                {
                    builder.AddDirectory("Reports");
                    // The assert below expects this backslash path as "Reports/Q1.txt" and the
                    // directory as "Reports".
                    builder.Add("Reports\\Q1.txt", new MemoryStream(Encoding.UTF8.GetBytes("First quarter")));
                    builder.Finish();
                    // The pages send the stream once Finish() returns, before the builder is disposed.
                    using (ZipFile zip = new ZipFile(new MemoryStream(ms.ToArray())))
                    {
                        Assert.Equal(new[] { "Reports", "Reports/Q1.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name));
                        Assert.Equal("First quarter", new StreamReader(zip.GetInputStream(zip.GetEntry("Reports/Q1.txt"))).ReadToEnd());
                    }
                }
            }
        }
    }
}
