using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Resources;

namespace Autodesk.Ace.AceMigrationUtil
{
    #region FileProcess

    /// <summary>
    /// the base class that copy or merge files.
    /// </summary>
    public class FileProcess
    {
        protected string m_source;
        protected string m_destination;
        protected string m_defaultSource;
        protected string m_defaultDestination;
        protected string m_processType;
        protected string m_copyMergeOption;
        protected bool m_overwrite;
        protected CopyType m_copyType;
        protected string m_openOption;
        protected bool m_isComplete;
        protected bool m_recursive;
        protected bool m_firstFound;
        protected string m_status;
        protected string m_backupPath;
        protected bool m_isBackup;
        protected string m_errMsg;
        protected bool m_isValid;
        protected bool m_visible;
        protected string m_customizedExtension;
    

        /// <summary>
        /// Gets or sets a value indicating whether [overwrite].
        /// </summary>
        /// <value><c>true</c> if [overwrite]; otherwise, <c>false</c>.</value>
        public bool Overwrite
        {
            get { return m_overwrite; }
            set { m_overwrite = value; }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public string Source
        {
            get { return m_source; }
            set { m_source = value; }
        }

        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        /// <value>The destination.</value>
        public string Destination
        {
            get { return m_destination; }
            set { m_destination = value; }
        }

        /// <summary>
        /// Gets the default source.
        /// </summary>
        /// <value>The default source.</value>
        public string DefaultSource
        {
            get { return m_defaultSource; }
        }

        /// <summary>
        /// Gets the default destination.
        /// </summary>
        /// <value>The default destination.</value>
        public string DefaultDestination
        {
            get { return m_defaultDestination; }
        }

        /// <summary>
        /// Gets or sets the copy option, it must be copy or merge.
        /// </summary>
        /// <value>The copy Option.</value>
        public string CopyMergeOption
        {
            get { return m_copyMergeOption; }
            set { m_copyMergeOption = value; }
        }

        /// <summary>
        /// Gets the process type, one of these types:Base configuration, Local settings/Local configuration, Legacy files.
        /// </summary>
        /// <value>The process type.</value>
        public string ProcessType
        {
            get { return m_processType; }
        }

        /// <summary>
        /// Gets the type of the copy.
        /// </summary>
        /// <value>The type of the copy.</value>
        public CopyType DialogCopyType
        {
            get { return m_copyType; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is complete.
        /// </summary>
        /// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
        public bool IsComplete
        {
            get { return m_isComplete; }
            set { m_isComplete = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the first time to search a file.
        /// If true, it start searching recursively from the current configuration root directory;
        /// otherwise, directly from the migrate contents root directory or the migrate destination.
        /// </summary>
        /// <value><c>true</c> if [first found]; otherwise, <c>false</c>.</value>
        public bool FirstFound
        {
            get { return m_firstFound; }
        }

        /// <summary>
        /// Gets a value indicating whether search recursively.
        /// </summary>
        /// <value><c>true</c> if recursively; otherwise, <c>false</c>.</value>
        public bool Recursive
        {
            get { return m_recursive; }
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        /// <summary>
        /// Gets or sets the backup path.
        /// </summary>
        /// <value>The backup path.</value>
        public string BackupPath
        {
            get { return m_backupPath; }
            set { m_backupPath = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is backup.
        /// </summary>
        /// <value><c>true</c> if this instance is backup; otherwise, <c>false</c>.</value>
        public bool IsBackup
        {
            get { return m_isBackup; }
            set { m_isBackup = value; }
        }
        

        /// <summary>
        /// Gets or sets the err MSG.
        /// </summary>
        /// <value>The err MSG.</value>
        public string ErrMsg
        {
            get { return m_errMsg; }
            set { m_errMsg = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get { return m_isValid; }
            set { m_isValid = value; }
        }

        public string CustomizedExtension
        {
            get { return m_customizedExtension; }
            set { m_customizedExtension = value; }
        }

        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        /// <summary>
        /// the delegate of updating the progressBar
        /// </summary>
        /// <param name="completeProcessNumber">The successfully completed file number.</param>
        /// <param name="processCount">The processed file number.</param>
        /// <param name="source">The source .</param>
        /// <param name="dest">The dest.</param>
        public delegate void UpdateProgressBar(int completeProcessNumber, int processCount, string source, string dest);
        /// <summary>
        /// Called after every entry in a copy batch with the batch length and the 1-based position
        /// of that entry, including entries that were skipped.
        /// </summary>
        public UpdateProgressBar UpdateStatus = null;

        /// <summary>
        /// Pause gate for copying: each file waits on this event and then sets it again straight
        /// away. While it is reset from elsewhere, the loop blocks before the next file. Leave it
        /// null to never block.
        /// </summary>
        public AutoResetEvent waitEvent = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileProcess"/> class.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destination">The destination.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        /// <param name="processType">Type of the process.</param>
        /// <param name="copyMergeOption">The copy merge option.</param>
        /// <param name="copyType">Type of the copy.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        /// <param name="firstFound">if set to <c>true</c> [first found].</param>
        /// <param name="isBackup">if set to <c>true</c> [is backup].</param>
        /// <param name="otherOptions">The other options.</param>
        /// <param name="defaultSource">The default source.</param>
        /// <param name="defaultDestination">The default destination.</param>
        public FileProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption, 
            CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions, string defaultSource, string defaultDestination)
        {
            m_source = source;
            m_destination = destination;
            m_overwrite = overwrite;
            m_processType = processType;
            // Stored upper-cased so the literal "IDS_OPTION_COPY" checks in ValidateDestination
            // and StartProcess match whatever casing the caller passed. A null option throws here.
            m_copyMergeOption = copyMergeOption.ToUpper();

            m_copyType = copyType;
            m_recursive = recursive;
            m_firstFound = firstFound;
            m_status = string.Empty;
            m_backupPath = string.Empty;
            m_isBackup = isBackup;
            // Until StartProcess clears it, the message reports that the process has not run.
            m_errMsg = Properties.Resources.IDS_NO_EXECUTE;
            m_isValid = true;

            m_defaultSource = defaultSource;
            m_defaultDestination = defaultDestination;

            m_visible = true;
        }

        /// <summary>
        /// Determines whether [is valid option] [the specified options].
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="copyType">Type of the copy.</param>
        /// <returns>true if it's valid; otherwise false</returns>
        public virtual bool ValidateOption(string options, CopyType copyType)
        {
            return Common.ValidOption(options, copyType);
        }

        /// <summary>
        /// Determines whether [is valid source] [the specified source and validExts].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="validExts">The valid exts.</param>
        /// <returns>
        /// true if it's valid; otherwise false
        /// </returns>
        public virtual bool ValidateSource(string source, string validExts)
        {
            return Common.ValidateFiles(source, validExts, false);
        }

        /// <summary>
        /// Determines whether [is valid destination] [the specified destination and validExts].
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="validExts">The valid exts.</param>
        /// <returns>
        /// true if it's valid; otherwise false
        /// </returns>
        public virtual bool ValidateDestination(string destination, string validExts)
        {
            try
            {
                // An empty destination counts as valid.
                if (string.IsNullOrEmpty(destination))
                {
                    return true;
                }

                // Only one destination is allowed; a ';'-separated list is rejected.
                string[] allDests = destination.Split(';');
                if (allDests.Length > 1)
                {
                    return false;
                }

                // In copy mode the destination must be an existing folder, and any path with an
                // extension is refused. In merge mode it must pass the file check.
                if (m_copyMergeOption.Contains("IDS_OPTION_COPY"))
                {
                    if (!string.IsNullOrEmpty(Path.GetExtension(destination)))
                    {
                        return false;
                    }

                    return Directory.Exists(destination);
                }

                return Common.ValidateFiles(destination, validExts, false);
            }
            catch
            {
                // Any exception during the checks counts as invalid.
                return false;
            }
        }

        /// <summary>
        /// Determines whether [is valid content] [the specified file].
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>true if it's valid; otherwise false</returns>
        public virtual bool ValidateContent(string file, bool isSource)
        {
            // The base class accepts any content; derived types override this with a format check.
            return true;
        }
        
        /// <summary>
        /// Compares the source file and destination file.
        /// </summary>
        /// <returns>true if it's succeeded; otherwise false</returns>
        public virtual bool Compare()
        {
            return true;
        }

        /// <summary>
        /// Merges the source file into destination file.
        /// </summary>
        /// <returns>true if it's succeeded; otherwise false</returns>
        public virtual bool Merge()
        {
            return true;
        }

        /// <summary>
        /// Copies the "source" to "destination"
        /// </summary>
        /// <returns>true if it's succeeded; otherwise false</returns>
        public virtual bool Copy()
        {
            try
            {
                // Both folders must exist before anything is copied.
                string destDir = Common.GetDirectory(m_destination);
                string sourceDir = Common.GetDirectory(m_source);

                if (!System.IO.Directory.Exists(destDir) || !Directory.Exists(sourceDir))
                {
                    m_errMsg = Properties.Resources.IDS_INVALID_PROCESS;
                    return false;
                }

                // Recursive mode uses the file-name part of Source as the search pattern at every
                // folder level. The backup path is then only a "*.bak" pattern, not a list of
                // names.
                if (m_recursive)
                {
                    string folder = Path.GetFileName(m_source);
                    if (m_overwrite && m_isBackup)
                    {
                        m_backupPath = Path.Combine(destDir, "*.bak");
                    }
                    // Failures inside the helpers stop their loop and are stored in m_errMsg
                    // without changing the result. A true return can therefore come with a
                    // non-empty ErrMsg.
                    CopyFolder(sourceDir, destDir, folder, m_overwrite);
                }
                else
                {
                    string[] files = null;
                    // A wildcard source copies only the matching files in the top folder.
                    if (m_source.Contains("*."))
                    {
                        string fileType = Path.GetFileName(m_source);
                        files = Directory.GetFiles(sourceDir, fileType, SearchOption.TopDirectoryOnly);
                        if (m_overwrite && m_isBackup)
                        {
                            m_backupPath = Path.Combine(destDir, "*.bak");
                        }

                        CopyFilesToFolder(files, destDir, m_overwrite, false);
                    }
                    else
                    {
                        // A ';'-separated list; bare names are resolved against the source folder.
                        files = m_source.Split(';');
                        for (int i = 0; i < files.Length; i++)
                        {
                            if (string.IsNullOrEmpty(Path.GetDirectoryName(files[i])))
                            {
                                files[i] = Path.Combine(sourceDir, files[i]);
                            }
                        }
                        // Reset so that this run's backups are appended with a ';' after each
                        // name. The trailing ';' is trimmed below.
                        m_backupPath = string.Empty;
                        CopyFilesToFolder(files, destDir, m_overwrite, true);
                        if (m_backupPath.EndsWith(";"))
                        {
                            m_backupPath = m_backupPath.Remove(m_backupPath.LastIndexOf(";"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_errMsg = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Backups the specified file.
        /// </summary>
        /// <param name="file">The file.</param>
        public virtual string BackupFile(string file)
        {
            // Returns empty when backups are off or the file does not exist. Callers treat empty
            // as "no backup made". A backup that can't be written throws.
            if (!IsBackup)
            {
                return string.Empty;
            }
            string backupFileName = string.Empty;
            try
            {
                if (File.Exists(file))
                {
                    string dir = Common.GetDirectory(file);
                    string destFileName = Path.GetFileName(file);
                    backupFileName = Path.Combine(dir, destFileName + ".bak");
                    // Picks the first free name: "x.ini.bak", then "x.ini.bak1", "x.ini.bak2" and
                    // so on. Older backups are never overwritten.
                    if (File.Exists(backupFileName))
                    {
                        for (int i = 1; i < int.MaxValue; i++)
                        {
                            backupFileName = Path.Combine(dir, destFileName + ".bak" + i);
                            if (!File.Exists(backupFileName))
                            {
                                break;
                            }
                        }
                    }
                    File.Copy(file, backupFileName);
                }
            }
            catch (Exception ex)
            {
                // Without its backup the file must not be overwritten, so the failure goes on to
                // the caller.
                m_errMsg = ex.Message;
                throw;
            }
            return backupFileName;
        }

        /// <summary>
        /// Copies the files to folder.
        /// </summary>
        /// <param name="srcFileArray">The source file array.</param>
        /// <param name="dstFolder">The destination folder.</param>
        /// <param name="isOverwrite">if set to <c>true</c> [is overwrite].</param>
        /// <param name="isRecordBackupFile">if set to <c>true</c> [is record backup file].</param>
        private void CopyFilesToFolder(string[] srcFileArray, string dstFolder, bool isOverwrite, bool isRecordBackupFile)
        {
            try
            {
                for (int i = 0; i < srcFileArray.Length; i++)
                {
                    // Blocks here while the gate is reset, then sets it again so the next file can
                    // pass.
                    if (waitEvent != null)
                    {
                        waitEvent.WaitOne();
                        waitEvent.Set();
                    }

                    // A missing source file is skipped but still counted in the progress.
                    if (File.Exists(srcFileArray[i]))
                    {
                        string destFile = Path.Combine(dstFolder, Path.GetFileName(srcFileArray[i]));
                        // An existing target is replaced only when Overwrite is on and the target
                        // is not read-only. Otherwise it is left untouched.
                        if (File.Exists(destFile))
                        {
                            //Copy the files that are NOT read-only to backup
                            if (Overwrite && ((File.GetAttributes(destFile) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly))
                            {
                                // The backup must come before the overwrite, or the old content is
                                // lost.
                                string backupFile = BackupFile(destFile);
                                if (isRecordBackupFile && !string.IsNullOrEmpty(backupFile))
                                {
                                    if (string.IsNullOrEmpty(m_backupPath))
                                    {
                                        m_backupPath = dstFolder;
                                    }
                                    m_backupPath += Path.GetFileName(backupFile) + ";";
                                }
                                File.Copy(srcFileArray[i], destFile, true);
                            }
                        }
                        else
                        {
                            // No overwrite flag here, so this throws if the target appears in the
                            // meantime.
                            File.Copy(srcFileArray[i], destFile);
                        }
                    }

                    if (UpdateStatus != null)
                    {
                        UpdateStatus(srcFileArray.Length, i + 1, srcFileArray[i], dstFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                // The first exception ends the loop, so the remaining files in this batch are not
                // copied.
                m_errMsg = ex.Message;
            }
        }

        /// <summary>
        /// Copies the folder.
        /// </summary>
        /// <param name="srcFolder">The source folder.</param>
        /// <param name="dstFolder">The destination folder.</param>
        /// <param name="searchPattern">The search pattern.</param>
        /// <param name="isOverwrite">if set to <c>true</c> [is overwrite].</param>
        private void CopyFolder(string srcFolder, string dstFolder, string searchPattern, bool isOverwrite)
        {
            try
            {
                // Subfolders are mirrored, and created if missing, even when they hold no matching
                // files.
                string[] srcFileArray = Directory.GetFiles(srcFolder, searchPattern);
                string[] srcSubFolder = Directory.GetDirectories(srcFolder);
                if (srcFileArray.Length > 0)
                {
                    CopyFilesToFolder(srcFileArray, dstFolder, isOverwrite, false);
                }

                if (srcSubFolder.Length > 0)
                {
                    foreach (string folder in srcSubFolder)
                    {
                        string srcChildFolder = Path.Combine(srcFolder, Path.GetFileName(folder));
                        string dstChildFolder = Path.Combine(dstFolder, Path.GetFileName(folder));
                        if (!Directory.Exists(dstChildFolder))
                        {
                            Directory.CreateDirectory(dstChildFolder);
                        }

                        // The recursive call catches its own errors, so a failure in one subtree
                        // does not stop its siblings. m_errMsg keeps only the last message.
                        CopyFolder(srcChildFolder, dstChildFolder, searchPattern, isOverwrite);
                    }
                }
            }
            catch (Exception ex)
            {
                m_errMsg = ex.Message;
            }
        }

        /// <summary>
        /// Starts the process.
        /// </summary>
        /// <returns>true if it's succeeded; otherwise false</returns>
        public bool StartProcess()
        {
            try
            {
                // Cleared so that any message after this call belongs to this run.
                m_errMsg = string.Empty;

                if (!m_isValid)
                {
                    m_errMsg = Properties.Resources.IDS_INVALID_PROCESS;
                    return false;
                }

                // Only an exact match copies. Every other option, merge included, goes to Merge,
                // which does nothing in the base class.
                if (m_copyMergeOption.Equals("IDS_OPTION_COPY"))
                {
                    return Copy();
                }
                return Merge();
            }
            catch (Exception ex)
            {
                m_errMsg = ex.Message;
                return false;
            }
        }     
    }
    #endregion

    #region Text FileProcess

    /// <summary>
    /// the class that copy or merge files which are text format.
    /// </summary>
    public class TextFileProcess : FileProcess
    {
        protected string m_comparedSource;
        protected string m_comparedDest;
        /// <summary>
        /// Filled by Compare, which clears them first.
        /// </summary>
        protected Collection<string> m_changedText = new Collection<string>();
        protected Collection<string> m_addedText = new Collection<string>();
        protected Collection<string> m_mergedText = new Collection<string>();

        /// <summary>
        /// Gets the changed text.
        /// </summary>
        /// <value>The changed text.</value>
        public Collection<string> ChangedText
        {
            get { return m_changedText; }
        }

        /// <summary>
        /// Gets the added text.
        /// </summary>
        /// <value>The added text.</value>
        public Collection<string> AddedText
        {
            get { return m_addedText; }
        }

        /// <summary>
        /// Gets the merged text.
        /// </summary>
        /// <value>The merged text.</value>
        public Collection<string> MergedText
        {
            get { return m_mergedText; }
        }

        public TextFileProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption,
            CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions, string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
        }
        /// <summary>
        /// Determines whether the merged text are changed.
        /// </summary>
        /// <returns>
        /// true if has; otherwise, false.
        /// </returns>
        public virtual bool IsChanged()
        {
            return false;
        }

        /// <summary>
        /// Determines whether the specified line is comment.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns>true if it's comment; otherwise, false.</returns>
        protected virtual bool IsComment(string line)
        {
            return false;
        }

        /// <summary>
        /// Compares the source file and destination file.
        /// </summary>
        /// <returns>true if it's succeeded; otherwise false</returns>
        public override bool Compare()
        {
            try
            {
                m_changedText.Clear();
                m_addedText.Clear();
                Collection<string> srcFileInfo = Common.ReadFileInfo(Source);
                Collection<string> destFileInfo = Common.ReadFileInfo(Destination);

                // Added lines go in just after the last source line found verbatim in the
                // destination. Before any such match, they go in at index 1, or 0 in an empty
                // destination. Because this index is not advanced after an insert, consecutive
                // added lines come out reversed. For example, dest [A,B,C] and source [B,X,Y] give
                // [A,B,Y,X,C].
                int destIndex = 0;
                bool hasFound = false;
                m_comparedSource = Source;
                m_comparedDest = Destination;
                foreach (string srcInfo in srcFileInfo)
                {
                    if (IsComment(srcInfo))
                    {
                        continue;
                    }
                    else if (destFileInfo.Contains(srcInfo))
                    {
                        destIndex = destFileInfo.IndexOf(srcInfo);
                    }
                    else
                    {
                        // The key is the text before the first comma. The first destination line
                        // that contains it anywhere, as a substring, is taken as the same entry.
                        string[] compareString = srcInfo.Split(',');
                        hasFound = false;
                        for (int i = 0; i < destFileInfo.Count; i++)
                        {
                            if (destFileInfo[i].Contains(compareString[0]))
                            {
                                // Without Overwrite, a matching line is counted as found and kept
                                // as it is.
                                if (Overwrite)
                                {
                                    // The tag, with its leading space, is stripped by that exact
                                    // text in FormatMergedResult and in the preview.
                                    destFileInfo[i] = srcInfo + " IDS_MERGE_CHANGED_LINE";
                                    m_changedText.Add(destFileInfo[i]);
                                }
                                hasFound = true;
                                break;
                            }
                        }

                        if (!hasFound)
                        {
                            string appendLine = srcInfo + " IDS_MERGE_ADDED_LINE";
                            destFileInfo.Insert(Math.Min(destIndex + 1, destFileInfo.Count), appendLine);
                            m_addedText.Add(appendLine);
                        }
                    }
                }
                // The merged result is the destination's lines with tagged replacements and
                // insertions.
                m_mergedText = destFileInfo;
                // False here means differences were found, not that Compare failed. Merge relies
                // on true meaning "nothing to merge". An exception also returns false.
                if (m_changedText.Count > 0 || m_addedText.Count > 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Merges the source file into destination file.
        /// </summary>
        /// <returns>true if it's succeeded; otherwise false</returns>
        public override bool Merge()
        {
            // Skip the read-only files.
            if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Read-only destinations are reported as done without being written. A missing
                // destination throws here, and StartProcess turns that into false.
                return true;
            }
            // The earlier Compare result is reused only if it was made for the same source and
            // destination, ignoring case. Otherwise the files are compared again.
            if (string.IsNullOrEmpty(m_comparedSource)
                || string.IsNullOrEmpty(m_comparedDest) 
                || m_mergedText == null 
                || !m_comparedSource.Equals(Source, StringComparison.CurrentCultureIgnoreCase) 
                || !m_comparedDest.Equals(Destination, StringComparison.CurrentCultureIgnoreCase))
            {
                if (Compare())
                {
                    return true;
                }
            }

            // The base IsChanged is always false, so only subclasses that override it ever write.
            if (!IsChanged())
            {
                return true;
            }

            // The backup is taken before the file is rewritten. It stays empty when backups are
            // off.
            m_backupPath = BackupFile(Destination);

            // Format merged file
            FormatMergedResult(m_mergedText);

            // Write to Destination
            using (StreamWriter sw = new StreamWriter(Destination, false))
            {
                // The whole file is rewritten, in UTF-8 without a BOM (the StreamWriter default).
                foreach (string newLine in m_mergedText)
                {
                    sw.WriteLine(newLine);
                }
            }

            return true;
        }

        /// <summary>
        /// Formats the merged result.
        /// </summary>
        /// <param name="mergedText">The merged text.</param>
        private void FormatMergedResult(Collection<string> mergedText)
        {
            // Each tagged line loses its tag and gets a header line above it: "; " (or "* " for
            // WdEnvProcess), the resource text and today's date. The i++ after an insert keeps i
            // on the content line.
            bool isAdded = false;
            for (int i = 0; i < mergedText.Count; i++)
            {
                if (this is SymbolMenuProcess || this is LineTypeProcess)
                {
                    // For menu and line-type files, a line containing '*' starts a new entry, so
                    // it ends the previous added block.
                    if (mergedText[i].Contains("*"))
                    {
                        if (isAdded)
                        {
                            isAdded = false;
                        }
                    }
                }

                if (mergedText[i].Contains("IDS_MERGE_CHANGED_LINE"))
                {
                    mergedText[i] = mergedText[i].Replace(" IDS_MERGE_CHANGED_LINE", string.Empty);
                    string prefix = Properties.Resources.IDS_MERGE_CHANGED_LINE + " " + DateTime.Now.ToShortDateString();
                    if (this is WdEnvProcess)
                    {
                        prefix = "* " + prefix;
                    }
                    else
                    {
                        prefix = "; " + prefix;
                    }
                    // A header left above the line by an earlier merge is replaced with a freshly
                    // dated one, so headers do not pile up across runs.
                    if (i > 0 && mergedText[i - 1].Contains(Properties.Resources.IDS_MERGE_CHANGED_LINE))
                    {
                        mergedText[i - 1] = prefix;
                    }
                    else
                    {
                        mergedText.Insert(i, prefix);
                        i++;
                    }
                }

                if (mergedText[i].Contains("IDS_MERGE_ADDED_LINE"))
                {
                    mergedText[i] = mergedText[i].Replace(" IDS_MERGE_ADDED_LINE", string.Empty);
                    if (this is SymbolMenuProcess || this is LineTypeProcess)
                    {
                        // The lines after an added '*' line belong to the same entry, so they get
                        // no header of their own. Their tag has already been stripped above.
                        if (isAdded)
                        {
                            continue;
                        }
                        if (mergedText[i].Contains("*"))
                        {
                            isAdded = true;
                        }
                    }
                    string prefix = Properties.Resources.IDS_MERGE_ADDED_LINE + " " + DateTime.Now.ToShortDateString();
                    if (this is WdEnvProcess)
                    {
                        prefix = "* " + prefix;
                    }
                    else
                    {
                        prefix = "; " + prefix;
                    }
                    if (i > 0 && mergedText[i - 1].Contains(Properties.Resources.IDS_MERGE_ADDED_LINE))
                    {
                        mergedText[i - 1] = prefix;
                    }
                    else
                    {
                        mergedText.Insert(i, prefix);
                        i++;
                    }
                }
            }
        }
    }
    #endregion
}
