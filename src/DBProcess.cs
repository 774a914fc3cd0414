/*
 * Base for processes over style and design check files, adding a lookup of the newest backup of a
 * target file on top of FileProcess copying and merging. GetBackupFilePath scans the target's
 * folder for sibling files whose name contains the target's base name and returns the one created
 * most recently.
 */
using System;
using System.IO;
using System.Globalization;

namespace Autodesk.Ace.AceMigrationUtil
{
    #region DBProcess

    /// <summary>
    /// The derived class from FileProgress to adapt with Styles and Design check files.
    /// </summary>
    public abstract class DBProcess : FileProcess
    {
        public DBProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption,
            CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions, string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
            UpdateStatus = null;
        }

        /// <summary>
        /// Gets the last created backup path.
        /// </summary>
        /// <param name="targetFile">The target file.</param>
        /// <returns></returns>
        protected string GetBackupFilePath(string targetFile)
        {
            string backupFile = string.Empty;
            if (File.Exists(targetFile))
            {
                string fileName = Path.GetFileNameWithoutExtension(targetFile).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                string fileExt = Path.GetExtension(targetFile).ToLower(System.Globalization.CultureInfo.CurrentCulture);

                // Starts at DateTime.MinValue, so the first qualifying file always becomes the
                // candidate.
                DateTime createDate = new DateTime();
                // Only the target's own folder is searched, not its subfolders.
                string[] existFiles = Directory.GetFiles(Common.GetDirectory(targetFile));
                foreach (string file in existFiles)
                {
                    string existFileExt = Path.GetExtension(file).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                    // This is a lower-cased substring match: for target "Data.txt", both
                    // "data.txt.bak" and "Data_old.txt" qualify, while the target itself is
                    // excluded by a case-insensitive name compare.
                    if (Path.GetFileName(file).ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains(fileName)
                        && string.Compare(Path.GetFileName(file), Path.GetFileName(targetFile), StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        // Only a ".bak" extension or the target's own extension counts.
                        if (string.Compare(existFileExt, ".bak", StringComparison.CurrentCultureIgnoreCase) == 0
                            || string.Compare(existFileExt, fileExt, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            DateTime existFileCreateDate = File.GetCreationTime(file);
                            // Strictly later wins, so on equal creation times the file listed
                            // first is kept.
                            if (DateTime.Compare(createDate, existFileCreateDate) < 0)
                            {
                                createDate = existFileCreateDate;
                                backupFile = file;
                            }
                        }
                    }
                }
            }
            // Empty when the target does not exist or no sibling qualifies.
            return backupFile;
        }
    }
    #endregion
}
