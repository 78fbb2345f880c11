/*
 * Drives the library from the command line: a URL and zero or more file paths come in, and one
 * result per line goes out. For each file it builds a tree node, sets the node's icon keys from
 * the file's extension, and names every application list that holds that extension. It then
 * URL-encodes the URL, reads the installed version, writes log lines at each level, zips the given
 * files into the temp folder and zips the logs written today. Proxy settings are read first,
 * because the auto-detect flag and script URL they return are what GetDynamicProxy needs to choose
 * a proxy for the URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Box.GlobalLibrary;

namespace Box.GlobalLibrary.Example
{
    /// <summary>
    /// Plays the calling program's part: calls each part of the library on a URL and files given
    /// on the command line and prints one line per result.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // The URL is required; exit code 2 reports a usage error and 0 a completed run.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example.exe URL [FILE...]");
                return 2;
            }
            string url = args[0];
            // With no files the loop does nothing and the zip is created from an empty list.
            List<string> files = args.Skip(1).ToList();
            // Keys are the application names printed below; one extension can sit in several
            // lists, as ".mht" does.
            var lists = new Dictionary<string, List<string>>
            {
                { "Word", Extensions.WordSupportedFormats }, { "Excel", Extensions.ExcelSupportedFormats },
                { "PowerPoint", Extensions.PowerpointSupportedFormats }, { "Visio", Extensions.VisioSupportedFormats },
                { "Project", Extensions.ProjectSupportedFormats }
            };

            foreach (string file in files)
            {
                // GetExtension keeps the dot and the case, so "Report.PDF" gives ".PDF", which
                // neither the icon lookup nor the list lookup matches.
                string ext = Path.GetExtension(file);
                // The node starts on the "Default" key; SetImageForExtension then replaces both of
                // its image keys.
                ServerExplorerNode node = new ServerExplorerNode(Path.GetFileName(file), "Default");
                node.DataContext = file;
                Extensions.SetImageForExtension(ext, node);
                // Gives "" when no list holds the extension, and that is printed as "none".
                string apps = string.Join(", ", lists.Where(l => l.Value.Contains(ext)).Select(l => l.Key));
                Console.WriteLine("{0}: icon {1}, node keys {2}/{3}, opens in: {4}", file, Extensions.GetImageForExtension(ext),
                    node.ImageKey, node.SelectedImageKey, apps == "" ? "none" : apps);
            }

            Console.WriteLine("URL encoded: " + Utils.UrlEncode(url));
            Console.WriteLine("Installed version: '" + Utils.GetBoxForOfficeVersion() + "'");

            Console.WriteLine("Caller: " + Logging.GetModuleAndMethodName(1));
            Logging.LogDebug("Example started with {0} file(s)", files.Count);
            Logging.LogInfo("Encoding {0}", url);
            Logging.LogError("Example error line");
            Logging.Log("Example warning line", Logging.LogLevel.Warn);
            // A third argument replaces the caller's name in the written line.
            Logging.Log("Example fatal line", Logging.LogLevel.Fatal, "Example.Main");
            Logging.LogException(new InvalidOperationException("example", new IOException("inner")), "Example exception");
            // An empty message makes the log line read "Program.Main has an error!!!" before the
            // exception text.
            Logging.LogException(new IOException("example"), "", "Program.Main");
            Logging.LogData(" example data", "Program.Main", Logging.LogLevel.Info);
            Console.WriteLine("Logged at each level to " + Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs")));

            FileInfo zip = ZipUtils.CreateZipFile(Path.Combine(Path.GetTempPath(), "GlobalLibraryExample.zip"), files);
            Console.WriteLine("Zipped files: {0} ({1} bytes)", zip.FullName, zip.Length);

            string message;
            // Succeeds only if a log file was written today; the logging calls above make sure one
            // was.
            bool zipped = ZippingProcess.processLogToZipFile("Logs", out message);
            Console.WriteLine("Zipped today's logs: {0}: {1}", zipped, message);

            bool autoDetect;
            string autoConfigUrl, proxySetting, proxyBypass, proxy;
            int errorCode;
            // The out values are passed straight into the proxy resolution below.
            bool read = WinINETProxyInfo.GetProxyConfig(out autoDetect, out autoConfigUrl, out proxySetting, out proxyBypass, out errorCode);
            Console.WriteLine("Proxy settings read: {0}, auto-detect {1}, script '{2}', proxy '{3}', bypass '{4}', error {5}",
                read, autoDetect, autoConfigUrl, proxySetting, proxyBypass, errorCode);
            // On success the proxy can be null, which means the script chose a direct connection.
            bool resolved = WinINETProxyInfo.GetDynamicProxy(autoDetect, autoConfigUrl, url, out proxy, out errorCode);
            Console.WriteLine("Proxy for {0}: {1}, '{2}', error {3}", url, resolved, proxy, errorCode);
            return 0;
        }
    }
}
