/*
 * Wraps DotNetZip to pack a folder into a zip file with an archive comment, extract a zip into a
 * folder, and read that comment back. Each method opens its own ZipFile in a using block, so no
 * archive stays open between calls, and any library failure reaches the caller as a rethrown
 * exception.
 */
using System;

namespace GarveRen
{
  public  class ZipUnzipHandler
    {
        #region Zip
        /// <summary>
        /// Zip using DotNetZip
        /// </summary>
        /// <param name="sourcePath">Source Folder</param>
        /// <param name="fileName">FilePath with Zip Extension</param>
        /// <param name="comment">Comment attached with Zip</param>
        public static bool ZipFile(string sourcePath, string fileName, string comment)
        {
            bool blRetn = false;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    // Adds the folder's contents recursively; the comment is set before Save so
                    // that it is written into the archive.
                    zip.AddDirectory(sourcePath);
                    zip.Comment = comment;
                    zip.Save(fileName);
                    // Set only after Save returns, so true means the zip was written; a failure
                    // leaves through the rethrow instead of returning false.
                    blRetn = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return blRetn;
        }
        #endregion

        #region UnZip
        /// <summary>
        /// UnZip using DotNetZip
        /// </summary>
        /// <param name="ZipFilepath">Zip FilePath</param>
        /// <param name="destinationFolder">UnZip Destination Folder</param>
        public static bool UnZipFile(string ZipFilepath, string destinationFolder)
        {
            bool b = true;
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(ZipFilepath))
                {
                    // OverwriteSilently replaces any file of the same name already in
                    // destinationFolder instead of stopping the extraction.
                    zip.ExtractAll(destinationFolder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception)
            {
                b = false;
                throw;
            }
            return b;
        }
        #endregion

        #region Extract Comments
        /// <summary>
        /// UnZip the Comments of Zipped File
        /// </summary>
        public static string ExtractComments(string ZipFilepath)
        {
            string comment = "";
            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(ZipFilepath))
                {
                    // This is the archive-level comment, the same field ZipFile sets from its
                    // comment argument.
                    comment = zip.Comment;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return comment;
        }
        #endregion

    }
}
