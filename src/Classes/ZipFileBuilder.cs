/*
 * Writes a ZIP archive into a caller-supplied stream through a buffered wrapper, at maximum
 * compression. Entries are added one at a time. Finish writes the archive's central directory and
 * flushes, and it must run before the caller reads the stream. Dispose closes the zip stream and
 * with it the underlying stream, so the caller must use the bytes before disposing the builder.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace DownloadContentKit.Classes
{
    public class ZipFileBuilder : IDisposable
    {
        private ZipOutputStream zipFile = null;
        public ZipFileBuilder(Stream stream)
        {
            zipFile = new ZipOutputStream(new BufferedStream(stream));
            zipFile.SetLevel(9); // 0 - store only to 9 - means best compression
        }

        #region IDisposable Members

        public void Dispose()
        {
            zipFile.Close();
        }

        #endregion
        public void Finish()
        {
            zipFile.Finish();
            zipFile.Flush();
        }
        public void Add(String filename, Stream stream)
        {
            zipFile.PutNextEntry(new ZipEntry(filename));
            // Copies the source into the current entry in 4 KB chunks until the source reports its
            // end.
            byte[] buffer = new byte[4096];
            StreamUtils.Copy(stream, zipFile, buffer);
            zipFile.CloseEntry();
        }
        public void AddDirectory(String filename)
        {
            ZipEntry zipEntry = new ZipEntry(filename);
            // The directory entry is written with no data and its name flagged as Unicode.
            zipEntry.IsUnicodeText = true;
            zipFile.PutNextEntry(zipEntry);
            zipFile.CloseEntry();
        }
    }
}
