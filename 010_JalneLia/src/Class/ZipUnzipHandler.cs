/*
 * Packs a directory into a zip file and unpacks zip files. Errors are logged to the company path
 * given to the constructor, and success is reported as a bool instead of an exception. ZipFile
 * times its work through debug log lines and removes .mir and .jpg files from the source directory
 * once the archive is saved. UnZipFile checks every entry path with IsInsideFolder before anything
 * is extracted.
 */
using Ionic.Zip;
using System;
using System.IO;

namespace JalneLia.Class
{
    public class ZipUnzipHandler
    {
        /// <summary>
        /// Set at the start of ZipFile and used to log the elapsed seconds at its end.
        /// </summary>
        private DateTime StartTime;
        string _CmpPath = "";
        public ZipUnzipHandler(string CompanyPath)
        {
            _CmpPath = CompanyPath;
        }
        public bool ZipFile(string DirectoryPath, string flnm)
        {
            StartTime = DateTime.Now;
            GlobalClass.TMPDebugLOGWRITE("FileName: " + flnm + " Start ZIP " + StartTime.ToString());
            bool functionReturnValue = true;
            try
            {
                using (ZipFile ZipMainFile = new ZipFile())
                {
                    // -1 turns off DotNetZip's parallel deflate, so entries are compressed on a
                    // single thread.
                    ZipMainFile.ParallelDeflateThreshold = -1;

                    ZipMainFile.AddDirectory(DirectoryPath);

                    ZipMainFile.Save(flnm);
                }

                // Runs only after Save returns, so files are deleted only once the archive is
                // written. GetFiles here looks only in the top directory, not in subfolders.
                var DinLocDirInfo = new DirectoryInfo(DirectoryPath);
                foreach (FileInfo xTmp in DinLocDirInfo.GetFiles("*.mir"))
                {
                    xTmp.Delete();
                }
                foreach (FileInfo xTmp in DinLocDirInfo.GetFiles("*.jpg"))
                {
                    xTmp.Delete();
                }

            }
            catch (Exception ex)
            {
                functionReturnValue = false;
                GlobalClass.WriteLog(ex, LogType.Error, _CmpPath);
            }

            GlobalClass.TMPDebugLOGWRITE("FileName: " + flnm + " End ZIP " + DateTime.Now.Subtract(StartTime).TotalSeconds.ToString() + " Sec.");

            return functionReturnValue;
        }
        public bool UnZipFile(string ZipFilepath, string destinationFolder)
        {
            bool functionReturnValue = true;
            try
            {
                using (ZipFile zip = new ZipFile(ZipFilepath))
                {
                    zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                    string baseDir = Path.GetFullPath(string.IsNullOrEmpty(destinationFolder) ? "." : destinationFolder);
                    // One entry that resolves outside baseDir stops the whole extraction before
                    // any file is written; the exception is logged and false is returned.
                    foreach (ZipEntry entry in zip)
                    {
                        if (!IsInsideFolder(baseDir, entry.FileName))
                        {
                            throw new IOException("Zip entry is outside the destination folder: " + entry.FileName);
                        }
                    }
                    zip.ExtractAll(destinationFolder);
                }
            }
            catch (Exception ex)
            {
                functionReturnValue = false;
                GlobalClass.WriteLog(ex, LogType.Error, _CmpPath);
            }
            return functionReturnValue;
        }

        private static bool IsInsideFolder(string baseDir, string entryName)
        {
            // The trailing separator keeps a sibling such as out2/x from passing as inside out. A
            // target equal to baseDir itself is also accepted.
            string root = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(baseDir, entryName));
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                || string.Equals(target, baseDir, StringComparison.OrdinalIgnoreCase);
        }


    }
}
