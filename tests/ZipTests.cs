/*
 * Each test gets its own temp folder holding a.txt and sub/b.log, built by the constructor, which
 * xUnit runs once per test. The files are zipped through ZipUtils, and SharpZipLib reads the entry
 * names back. The ZippingProcess tests depend on log file dates: logs written today are zipped
 * into the documents folder, and otherwise "Logs not found." is reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Box.GlobalLibrary;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Box.GlobalLibrary.Tests
{
    public class ZipTests
    {
        /// <summary>
        /// The trailing "/" lets paths be built by plain concatenation, and the new GUID per
        /// instance keeps tests from sharing files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + "/";

        public ZipTests()
        {
            Directory.CreateDirectory(folder + "sub");
            File.WriteAllText(folder + "a.txt", "alpha");
            File.WriteAllText(folder + "sub/b.log", "beta");
        }

        private static List<string> EntryNames(FileInfo zipFile)
        {
            using (ZipFile zip = new ZipFile(zipFile.FullName))
            {
                // ZipFile enumerates its entries untyped, hence the Cast.
                return zip.Cast<ZipEntry>().Select(entry => entry.Name).ToList();
            }
        }

        [Fact]
        public void FilesAreZippedUnderTheirNames()
        {
            FileInfo zip = ZipUtils.CreateZipFile(folder + "files.zip", new List<string> { folder + "a.txt", folder + "sub/b.log" });

            // With no root path, each entry is named by file name alone, so "sub/b.log" becomes
            // "b.log".
            Assert.Equal(new[] { "a.txt", "b.log" }, EntryNames(zip));
            using (ZipFile archive = new ZipFile(zip.FullName))
            using (StreamReader reader = new StreamReader(archive.GetInputStream(archive.GetEntry("b.log"))))
            {
                Assert.Equal("beta", reader.ReadToEnd());
            }
        }

        [Fact]
        public void RootPathIsStrippedAndMissingFilesAreSkipped()
        {
            // The root folder prefix is stripped, keeping "sub/b.log", and the missing file is
            // left out without an error.
            FileInfo zip = ZipUtils.CreateZipFile(folder + "files.zip", new List<string> { folder + "sub/b.log", folder + "missing.txt" }, folder);

            Assert.Equal(new[] { "sub/b.log" }, EntryNames(zip));
        }

        [Fact]
        public void NullListOrEmptyZipGivesAnArchiveWithNoEntries()
        {
            // A null list still writes a valid archive, with no entries.
            Assert.Empty(EntryNames(ZipUtils.CreateZipFile(folder + "null.zip", null)));
            Assert.Empty(EntryNames(ZipUtils.CreateEmptyZipFile(folder + "empty.zip")));
        }

        // The test command points HOME, the documents folder, at a new temporary folder.
        [Fact]
        public void TodaysLogsAreZippedIntoTheDocumentsFolder()
        {
            // Writing a line first makes sure a log file was modified today.
            Logging.LogInfo("Zipping today's logs");
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The archive name is the month and day as two digits each, followed by the four-digit
            // year.
            string name = "Logs_" + DateTime.Now.ToString("MMdd") + DateTime.Now.Year + ".zip";

            string message;
            Assert.True(ZippingProcess.processLogToZipFile("Logs", out message));
            Assert.Equal(name + " is successfully created in " + documents + " folder", message);
            Assert.Equal(new[] { "GlobalLibrary.log" }, EntryNames(new FileInfo(Path.Combine(documents, name))));
            Assert.False(File.Exists(Path.Combine(documents, "GlobalLibrary.log")));
        }

        [Fact]
        public void NoLogWrittenTodayGivesLogsNotFound()
        {
            Logging.LogInfo("Dating the logs back a day");
            string logs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            foreach (string log in Directory.GetFiles(logs))
            {
                // Backdating every log file means none counts as written today, which relies on
                // tests not running in parallel.
                File.SetLastWriteTime(log, DateTime.Now.AddDays(-1));
            }

            string message;
            Assert.False(ZippingProcess.processLogToZipFile("Logs", out message));
            Assert.Equal("Logs not found.", message);
            // The one-argument overload returns the message instead of a success flag.
            Assert.Equal("Logs not found.", ZippingProcess.processLogToZipFile("Logs"));
        }
    }
}
