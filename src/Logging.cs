/*
 * Wraps a static log4net logger so callers can log text or exceptions at a chosen level, with the
 * caller's location attached. The static constructor loads the log4net settings once, before any
 * member runs. The LogInfo, LogDebug and LogError overloads and the two-argument Log first format
 * the text. They then find their caller through GetModuleAndMethodName and pass everything to the
 * three-argument Log, which pushes the location onto the NDC stack for that one call. The methods
 * that write to log4net catch and drop their own errors, but formatting in the wrappers happens
 * earlier and can still throw.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Web;
using System.Diagnostics;
using System.Reflection;

namespace Box.GlobalLibrary
{
    public sealed class Logging
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(Logging));
        private const String WINDOWS_APPLICATION = "Windows Application";
        private const String USER = "user";
        private static string box_Application_Debug_Mode = "true";
        #region constructors
        /// <summary>
        /// Reads the log4net section of the application configuration; a failure is ignored and
        /// leaves log4net without its configured appenders.
        /// </summary>
        static Logging()
        {
            try
            {
                log4net.Config.XmlConfigurator.Configure();
            }
            catch { }
        }
        #endregion
        /// <summary>
        /// Values outside these five are logged as Debug by both Log and LogWithLevel.
        /// </summary>
        public enum LogLevel { Debug = 0, Info = 1, Warn = 2, Err = 3, Fatal = 4 }
        public static string Box_Application_Debug_Mode
        {
            get { return Logging.box_Application_Debug_Mode; }
            set { Logging.box_Application_Debug_Mode = value; }
        }
        #region logging methods
        /// <summary>
        /// Returns "file[line] Class.Method" for the frame that is level steps up the stack, where
        /// frame 0 is this method and 1 its caller. The wrappers pass 2 so the result names their
        /// own caller: Form1.Load calling LogInfo gives the frames GetModuleAndMethodName, LogInfo
        /// and Load, and Load is reported.
        /// </summary>
        public static string GetModuleAndMethodName(int level = 1)
        {
            string retString = String.Empty;

            // Passing true captures file names and line numbers; without debug symbols GetFileName
            // is null and the line is 0, so the text starts with "[0]".
            StackTrace stackTrace = new StackTrace(true);

            // This returns an empty string when the stack has no frame at the requested level.
            if (stackTrace.FrameCount <= level)
                return retString;

            StackFrame stackFrame = stackTrace.GetFrame(level);

            // Retries without file information when the first trace gave no frame at this level.
            if (stackFrame == null)
            {
                stackTrace = new StackTrace();
                stackFrame = stackTrace.GetFrame(level);
            }

            MethodBase mb = stackFrame.GetMethod();
            string className = mb.DeclaringType != null ? mb.DeclaringType.Name : String.Empty;

            retString = stackFrame.GetFileName() + "[" + stackFrame.GetFileLineNumber() + "] " + className + "." + mb.Name;

            return retString;
        }
        #region string message
        public static void LogInfo(string message)
        {
            Logging.Log(message, LogLevel.Info, GetModuleAndMethodName(2));
        }

        public static void LogInfo(string format, object arg0)
        {
            // String.Format runs outside any try block, so a bad format string throws a
            // FormatException to the caller before anything is logged.
            string message = String.Format(format, arg0);
            Logging.Log(message, LogLevel.Info, GetModuleAndMethodName(2));
        }

        public static void LogInfo(string format, object arg0, object arg1)
        {
            string message = String.Format(format, arg0, arg1);
            Logging.Log(message, LogLevel.Info, GetModuleAndMethodName(2));
        }

        public static void LogInfo(string format, object arg0, object arg1, object arg2)
        {
            string message = String.Format(format, arg0, arg1, arg2);
            Logging.Log(message, LogLevel.Info, GetModuleAndMethodName(2));
        }

        public static void LogDebug(string message)
        {
            Logging.Log(message, LogLevel.Debug, GetModuleAndMethodName(2));
        }

        public static void LogDebug(string format, object arg0)
        {
            string message = String.Format(format, arg0);
            Logging.Log(message, LogLevel.Debug, GetModuleAndMethodName(2));
        }

        public static void LogDebug(string format, object arg0, object arg1)
        {
            string message = String.Format(format, arg0, arg1);
            Logging.Log(message, LogLevel.Debug, GetModuleAndMethodName(2));
        }

        public static void LogDebug(string format, object arg0, object arg1, object arg2)
        {
            string message = String.Format(format, arg0, arg1, arg2);
            Logging.Log(message, LogLevel.Debug, GetModuleAndMethodName(2));
        }

        public static void LogError(string message)
        {
            Logging.Log(message, LogLevel.Err, GetModuleAndMethodName(2));
        }

        public static void LogError(string format, object arg0)
        {
            string message = String.Format(format, arg0);
            Logging.Log(message, LogLevel.Err, GetModuleAndMethodName(2));
        }

        public static void LogError(string format, object arg0, object arg1)
        {
            string message = String.Format(format, arg0, arg1);
            Logging.Log(message, LogLevel.Err, GetModuleAndMethodName(2));
        }

        public static void LogError(string format, object arg0, object arg1, object arg2)
        {
            string message = String.Format(format, arg0, arg1, arg2);
            Logging.Log(message, LogLevel.Err, GetModuleAndMethodName(2));
        }

        /// <summary>
        /// Passes 2 for the same reason as the wrappers, so the recorded location is the code that
        /// called Log.
        /// </summary>
        public static void Log(string message, LogLevel level)
        {
            Logging.Log(message, level, GetModuleAndMethodName(2));
        }

        public static void Log(string message, LogLevel level, string context)
        {
            try
            {
                // Sets the thread-local MDC "user" key, which a layout can print with %X{user};
                // the value stays set on this thread after the call.
                log4net.MDC.Set(USER, WINDOWS_APPLICATION);
                // The Pop in finally removes this entry, so the NDC stack returns to its earlier
                // depth whether logging succeeds or throws.
                log4net.NDC.Push(context);

                if (level == LogLevel.Debug)
                {
                    logger.Debug(message);
                }
                else if (level == LogLevel.Err)
                {
                    logger.Error(message);
                }
                else if (level == LogLevel.Fatal)
                {
                    logger.Fatal(message);
                }
                else if (level == LogLevel.Info)
                {
                    logger.Info(message);
                }
                else if (level == LogLevel.Warn)
                {
                    logger.Warn(message);
                }
                else
                {
                    logger.Debug(message);
                }
            }
            catch
            {
            }
            finally
            {
                log4net.NDC.Pop();
            }
        }
        #endregion string message

        #region exception message
        /// <summary>
        /// Appends ex.ToString(), then walks the InnerException chain adding each nested
        /// exception's text, and logs the whole string at Error under an empty NDC entry.
        /// </summary>
        public static void LogException(Exception ex, string additionalMessage)
        {
            try
            {
                StringBuilder sb = new StringBuilder("");
                sb.Append(additionalMessage + " " );
                sb.Append(ex);

                Exception iex = ex.InnerException;
                                   
                while (iex != null)
                {
                    sb.Append(iex);
                    iex = iex.InnerException;
                }
                log4net.NDC.Push("");
                logger.Error(sb.ToString());
              
            }
            catch { }
            finally
            {
                log4net.NDC.Pop();
            }
        }
        /// <summary>
        /// Logs the exception including any inner exceptions.
        /// </summary>
        public static void LogException(Exception ex, string additionalMessage, string classAndModuleName)
        {
            try
            {
                StringBuilder sb = new StringBuilder("");

                // An empty additionalMessage becomes " has an error!!!" and any other value gets a
                // " - " prefix, so "Sync.Run" with "timeout" gives "Sync.Run - timeout". The
                // exception goes to log4net as its own argument, and the layout renders it.
                additionalMessage = additionalMessage == string.Empty ? " has an error!!!" : " - " + additionalMessage;
                sb.Append(classAndModuleName + additionalMessage);

                log4net.MDC.Set(USER, WINDOWS_APPLICATION);
                log4net.NDC.Push("");
                logger.Error(sb.ToString(), ex);

            }
            catch { }
            finally
            {
                log4net.NDC.Pop();
            }
        }
        public static void LogData(string additionalMessage, string classAndModuleName, LogLevel level)
        {
            try
            {
                StringBuilder sb = new StringBuilder("");
                // Joins the two strings with no separator, so the caller must supply any spacing.
                sb.Append(classAndModuleName + additionalMessage);

                log4net.NDC.Push("");
                log4net.MDC.Set(USER, WINDOWS_APPLICATION);

                LogWithLevel(sb.ToString(), level);

            }
            catch { }
            finally
            {
                log4net.NDC.Pop();
            }
        }

        /// <summary>
        /// Uses the same level dispatch as the three-argument Log but has no error handling of its
        /// own; it relies on the try block in LogData.
        /// </summary>
        private static void LogWithLevel(string message, LogLevel level)
        {

            if (level == LogLevel.Debug)
            {
                logger.Debug(message);
            }
            else if (level == LogLevel.Err)
            {
                logger.Error(message);
            }
            else if (level == LogLevel.Fatal)
            {
                logger.Fatal(message);
            }
            else if (level == LogLevel.Info)
            {
                logger.Info(message);
            }
            else if (level == LogLevel.Warn)
            {
                logger.Warn(message);
            }
            else
            {
                logger.Debug(message);
            }
           
        }

        #endregion exception message
        #endregion
    }
}
