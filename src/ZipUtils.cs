/*
 * Writes zip archives to disk with SharpZipLib, either empty or holding the given files, and
 * returns a FileInfo for the path; File.Create overwrites any existing file there.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using ICSharpCode.SharpZipLib.Core;

namespace Box.GlobalLibrary
{
    public class ZipUtils
    {
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="path">压缩后输出文件的路径</param>
        public static FileInfo CreateEmptyZipFile(string path)
        {
            // Finish writes the zip trailer, so the result is a valid archive with no entries.
            ZipOutputStream outStream = new ZipOutputStream(File.Create(path));
            outStream.Finish();
            outStream.Close();
            return new FileInfo(path);
        }
        /// <summary>
        /// Compresses the defined files into the specified zip file.
        /// </summary>
        public static FileInfo CreateZipFile(string path, List<string> newFiles)
        {
            return CreateZipFile(path, newFiles, null);
        }

        /// <summary>
        ///  Compresses the defined files into the specified zip file.
        /// </summary>
        public static FileInfo CreateZipFile(string path, List<string> newFiles, string rootPath)
        {

            ZipEntry entry;
            byte[] buffer = new byte[4096];
            // A null list gives an empty archive, and an empty list also produces one with no
            // entries.
            if (newFiles == null)
            {
                return CreateEmptyZipFile(path);
            }

            ZipOutputStream outStream = new ZipOutputStream(File.Create(path));
            try
            {
                outStream.SetLevel(9);
                foreach (string file in newFiles)
                {
                    // Paths that do not exist are skipped without error.
                    if (File.Exists(file))
                    {
                        // With no rootPath each entry takes the bare file name; otherwise every
                        // occurrence of rootPath is removed from the path, so C:\logs\ and
                        // C:\logs\app\a.log give app\a.log. An empty rootPath counts as none.
                        if (string.IsNullOrEmpty(rootPath))
                        {
                            entry = new ZipEntry(Path.GetFileName(file));
                        }
                        else
                        {
                            entry = new ZipEntry(file.Replace(rootPath, ""));
                        }
                        // Each entry records the current time, not the file's own timestamp.
                        entry.DateTime = DateTime.Now;

                        outStream.PutNextEntry(entry);
                        using (FileStream fs = File.OpenRead(file))
                        {
                            StreamUtils.Copy(fs, outStream, buffer);
                        }
                    }
                }
                outStream.Finish();
                outStream.Close();
            }
            finally
            {
                if (null != outStream)
                    outStream.Dispose();
            }

            return new FileInfo(path);
        }
    }
}
