/*
 * Writes lines through each Logging entry point and reads back the shared log file to check the
 * level, the "[Windows Application]" field, the caller or context field and the exception text.
 * Every test tags its lines with a new GUID, so lines left by other tests or earlier runs cannot
 * match. Caller naming is checked directly against stack frames.
 */
using System;
using System.Diagnostics;
using System.IO;
using Box.GlobalLibrary;
using Xunit;

namespace Box.GlobalLibrary.Tests
{
    public class LoggingTests
    {
        // The file that the FileAppender in src/App.config writes.
        internal static string ReadLog()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "GlobalLibrary.log");
            // FileShare.ReadWrite lets this reader open the file while the appender still holds it
            // open for writing.
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void MessagesAreLoggedWithLevelUserAndCaller()
        {
            string id = Guid.NewGuid().ToString();
            Logging.LogInfo("info {0}", id);
            Logging.LogDebug("debug " + id);
            Logging.LogError("error {0} {1}", id, 2);
            Logging.Log("warn " + id, Logging.LogLevel.Warn);
            Logging.Log("fatal " + id, Logging.LogLevel.Fatal, "Some.Context");
            // 9 is not a defined LogLevel, and the expected line shows it is written as DEBUG.
            Logging.Log("unknown " + id, (Logging.LogLevel)9, "Some.Context");

            string log = ReadLog();
            string caller = @"\S*\[\d+\] LoggingTests\.MessagesAreLoggedWithLevelUserAndCaller - ";
            // INFO and WARN are followed by two spaces because the level is padded to five
            // characters.
            Assert.Matches(@"INFO  \[Windows Application\] " + caller + "info " + id, log);
            Assert.Matches(@"DEBUG \[Windows Application\] " + caller + "debug " + id, log);
            Assert.Matches(@"ERROR \[Windows Application\] " + caller + "error " + id + " 2", log);
            Assert.Matches(@"WARN  \[Windows Application\] " + caller + "warn " + id, log);
            // A passed context takes the caller field's place, so no file or line number appears.
            Assert.Contains("FATAL [Windows Application] Some.Context - fatal " + id, log);
            Assert.Contains("DEBUG [Windows Application] Some.Context - unknown " + id, log);
        }

        [Fact]
        public void ExceptionsAndDataAreLogged()
        {
            string id = Guid.NewGuid().ToString();
            Exception ex = new InvalidOperationException("outer " + id, new IOException("inner " + id));
            Logging.LogException(ex, "first " + id);
            Logging.LogException(new IOException("second " + id), "Upload failed", "Foo.Bar");
            Logging.LogData(" data " + id, "Foo.Bar", Logging.LogLevel.Warn);

            string log = ReadLog();
            // Without a context, the exception text follows the message after a single space; with
            // a context it starts on a new line.
            Assert.Contains(" - first " + id + " System.InvalidOperationException: outer " + id, log);
            Assert.Contains("System.IO.IOException: inner " + id, log);
            Assert.Contains(" - Foo.Bar - Upload failed" + Environment.NewLine + "System.IO.IOException: second " + id, log);
            // LogData adds no separator, so its leading space gives "Foo.Bar data"; the double
            // space before "-" is the empty caller field.
            Assert.Contains("WARN  [Windows Application]  - Foo.Bar data " + id, log);
        }

        [Fact]
        public void ExceptionWithEmptyMessageSaysItHasAnError()
        {
            string id = Guid.NewGuid().ToString();
            Logging.LogException(new IOException(id), "", "Foo.Bar");

            // An empty message is replaced by the context followed by " has an error!!!".
            Assert.Contains("Foo.Bar has an error!!!" + Environment.NewLine + "System.IO.IOException: " + id, ReadLog());
        }

        [Fact]
        public void NamesTheCallingCode()
        {
            // The trailing $ shows that nothing comes after the method name.
            Assert.Matches(@"LoggingTests\.cs\[\d+\] LoggingTests\.NamesTheCallingCode$", Logging.GetModuleAndMethodName());
        }

        [Fact]
        public void LevelPastTheStackGivesEmptyName()
        {
            // Inside GetModuleAndMethodName the stack is one frame deeper than here, so this level
            // is exactly its frame count.
            int level = new StackTrace().FrameCount + 1;

            Assert.Equal("", Logging.GetModuleAndMethodName(level));
        }
    }
}
