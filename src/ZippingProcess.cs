/*
 * Collects the log files written today from the folder of the log4net file appender and packs them
 * into a dated zip, returning a message that describes the outcome. getLogPath finds that folder.
 * processLogToZipFile copies each of today's logs to the user's Documents folder, zips the copies
 * with ZipUtils.CreateZipFile and then deletes them. The zip goes to a configured folder or to
 * Documents, and its base name comes from configuration or from the caller.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Configuration;
using System.Security.Permissions;
using log4net;

namespace Box.GlobalLibrary
{
    /// <summary>
    /// Class to handle the logs zipping process.
    /// </summary>
    public class ZippingProcess
    {
        #region private methods
        /// <summary>
        /// Get the logs path from log4net
        /// </summary>
        private static String getLogPath()
        {
            string logPath = string.Empty;
            try
            {
                // Get the log path from the file appender.
                log4net.Repository.ILoggerRepository rep = LogManager.GetRepository();
                // If there are several file appenders the loop keeps the folder of the last one;
                // if there are none the result is an empty string.
                log4net.Appender.IAppender[] appenders = rep.GetAppenders();
                logPath = "";
                foreach (log4net.Appender.IAppender appender in appenders)
                {
                    log4net.Appender.FileAppender fileAppend = appender as log4net.Appender.FileAppender;
                    if (fileAppend != null)
                    {
                        logPath = Path.GetDirectoryName(fileAppend.File);
                    }
                }
                return logPath;
                
            }
            catch (Exception ex)
            {
                // After an error the method returns the empty path, which the caller treats as no
                // logs found.
                Logging.LogException(ex, Logging.GetModuleAndMethodName());
                return logPath;
            }

        }
        /// <summary>
        /// Create the log file into a zip file using the Zip Utility which uses SharpZipLib.
        /// </summary>
        public static string processLogToZipFile(string zipFileName)
        {
            // Returns only the message and drops the success flag of the overload below.
            string displayMessage;
            processLogToZipFile(zipFileName, out displayMessage);
            return displayMessage;
        }
        public static bool processLogToZipFile(string zipFileName, out string displayMessage)
        {
            displayMessage = string.Empty;
            List<string> newFiles = null;
            string logFilename=string.Empty;
            string logPath = string.Empty;
            string configZipFileName = string.Empty;
            string zipFilePath = string.Empty;
            string homepath = string.Empty;
            try
            {
                newFiles = new List<string>();
                // Both appSettings keys must exist: a missing key gives null, ToString throws, and
                // the catch reports a creation failure. A non-empty configured name replaces the
                // zipFileName argument.
                zipFilePath = ConfigurationSettings.AppSettings["Box_Application_Log_Zip_File_Path"].ToString();
                configZipFileName = ConfigurationSettings.AppSettings["Box_Application_Log_Zip_File_Name"].ToString();
                if (configZipFileName == "")
                    configZipFileName = zipFileName;
                else
                    zipFileName = configZipFileName;
                // Month and day are padded to two digits and the year follows; month 3 and day 7
                // give "_0307" followed by the year.
                zipFileName = zipFileName + "_" + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + DateTime.Now.Year + ".zip";
                logPath = getLogPath();
                if (logPath != "")
                {
                    string[] files = System.IO.Directory.GetFiles(logPath);
                    foreach (string s in files)
                    {
                        // Compares local calendar dates, so only files last written today are
                        // included and older logs in the folder are left out.
                        if (System.IO.File.GetLastWriteTime(s).Date == DateTime.Now.Date)
                        {
                            logFilename = System.IO.Path.GetFileName(s);
                            if (logFilename != "")
                            {
                                homepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                                // File.Copy without overwrite throws when the target exists, so
                                // any earlier copy is deleted first.
                                if (File.Exists(homepath + "\\" + logFilename))
                                {
                                    File.Delete(homepath + "\\" + logFilename);
                                }
                                // Demand throws a SecurityException when the code lacks full
                                // access to the Documents folder, and the catch turns it into the
                                // failure message.
                                FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.AllAccess, homepath);
                                permission.Demand();
                                // The copy, not the live log file, is what gets zipped and later
                                // deleted.
                                File.Copy( logPath + "\\"+ logFilename, homepath + "\\" + logFilename);
                                newFiles.Add(homepath + "\\" + logFilename);
                            }
                        }
                    }
                    if (newFiles.Count > 0)
                    {
                        if (zipFilePath == "")
                        {
                            zipFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        }
                        if (!Directory.Exists(zipFilePath + "\\"))
                        {
                            Directory.CreateDirectory(zipFilePath + "\\");
                        }
                        // An earlier zip with the same name from today is removed before the new
                        // one is written.
                        if (File.Exists(zipFilePath + "\\" + zipFileName))
                        {
                            File.Delete(zipFilePath + "\\" + zipFileName);
                        }
                        // Uses the SharpZipLib to zip the specified files.
                        ZipUtils.CreateZipFile(zipFilePath + "\\" + zipFileName, newFiles, "");
                        // Because rootPath was empty, each entry carries its bare file name; the
                        // temporary copies in Documents are deleted now.
                        foreach (string newFile in newFiles)
                        {
                            if (File.Exists(newFile))
                            {
                                File.Delete(newFile);
                            }
                        }
                        displayMessage = String.Format(ZippingProcessRuntime.ZIP_SUCCESSFULLY_CREATED, zipFileName, zipFilePath);
                        return true;
                    }
                    // Reached when the log folder holds no file written today.
                    displayMessage = ZippingProcessRuntime.LOGS_NOT_FOUND ;
                    return false;
                }
                // Reached when no file appender was found or when getLogPath failed.
                displayMessage = ZippingProcessRuntime.LOGS_NOT_FOUND;
                return false;
            }
            catch (Exception ex)
            {
                Logging.LogException(ex, Logging.GetModuleAndMethodName());
                // zipFileName already carries the date suffix if the failure happened after that
                // step.
                displayMessage = String.Format(ZippingProcessRuntime.ZIP_CREATION_FAILED, zipFileName, zipFilePath);
                return false;
            }
        }
        #endregion
    }
}
