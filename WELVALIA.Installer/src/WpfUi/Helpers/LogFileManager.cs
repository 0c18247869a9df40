/*
 * Packs the installer's log files into an in-memory package for export. ZipUpLogFiles opens a
 * System.IO.Packaging package over a new MemoryStream. It adds every file in the logs folder at
 * the package root and the .log files in the Elasticsearch log folder under an elastic folder,
 * each through AddFileToZip, which copies the bytes with CopyStream.
 */
using System;
using System.IO;
using WELVALIA.Constants;
using NLog;
using System.IO.Packaging;

namespace WELVALIA.Installer.WpfUi.Helpers
{
    public class LogFileManager
    {
        // Setup Nlog
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        public bool CanExportLogFiles { get { return true; } }
        public string LogFolder { get { return WELVALIAConstants.InstallationLogsLocation; } }
        /// <summary>
        /// The package is disposed at the end of the using block, before the stream is returned,
        /// because closing it is what writes the package into the memory stream. A missing folder
        /// is skipped, so with neither folder present the result holds an empty package.
        /// </summary>
        public MemoryStream ZipUpLogFiles()
        {
            MemoryStream memoryStream = new MemoryStream();
            using (var zip = System.IO.Packaging.Package.Open(memoryStream, FileMode.CreateNew))
            {
                DirectoryInfo logDirInfo = new DirectoryInfo(WELVALIAConstants.LogsLocation);
                if (logDirInfo.Exists)
                {
                    foreach (var file in logDirInfo.GetFiles())
                    {
                        AddFileToZip(zip, file);
                    }
                }
                DirectoryInfo elasticDirInfo = new DirectoryInfo(WELVALIAConstants.ElasticsearchLogsDir);
                if (elasticDirInfo.Exists)
                {
                    foreach (var file in elasticDirInfo.GetFiles("*.log"))
                    {
                        AddFileToZip(zip, file, "elastic");
                    }
                }
            }
            return memoryStream;
        }
        static void AddFileToZip(Package zip, FileInfo file, string destinationDirectory = "")
        {
            // With destinationDirectory "elastic" and a file a.log the relative path is
            // .\elastic\a.log, and with none it is .\a.log. Files from the two folders land in
            // different package folders, so their names cannot clash. Each file is opened with
            // FileShare.ReadWrite so that files still open for writing can be read.
            var uri = PackUriHelper.CreatePartUri(new Uri("." + (string.IsNullOrEmpty(destinationDirectory) ? "" : "\\" + destinationDirectory) + "\\" + file.Name, UriKind.Relative));

            using (var outputStream = zip.CreatePart(uri, "text/plain", CompressionOption.Normal).GetStream())
            using (var inputStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                CopyStream(inputStream, outputStream);
        }
        public static void CopyStream(Stream input, Stream output, int bufferSize = 4096)
        {
            byte[] array = new byte[bufferSize];
            // Rewinds the input, so the input must be seekable; the output is written from its
            // current position.
            input.Seek(0L, SeekOrigin.Begin);
            int count;
            // Read returns 0 at the end of the stream, which ends the loop; a bufferSize of 0
            // copies nothing.
            while ((count = input.Read(array, 0, array.Length)) > 0)
            {
                output.Write(array, 0, count);
            }
        }
    }
}
