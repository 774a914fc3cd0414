using System;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;
using Autodesk.Ace.AceMigrationUtil.Properties;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Provide methods to deal with wd.env file, such as comparing, modyfing.
    /// </summary>
    public class WdEnvProcess : TextFileProcess
    {
        /// <summary>
        /// Initializes a new instance of the WdEnvProcess class.
        /// </summary>
        /// <param name="source">The process source.</param>
        /// <param name="destination">The process destination.</param>
        /// <param name="overwrite">Whether overwrites destination or not.</param>
        /// <param name="processType">The type of process.</param>
        /// <param name="copyMergeOption">Copy or merge.</param>
        /// <param name="copyType">The copy type of process.</param>
        /// <param name="recursive">Whether copy the contents of subfolder or not.</param>
        /// <param name="firstFound">Used to distinguish first found and specified location options.</param>
        /// <param name="isBackup">Whether to backup the overwritten files.</param>
        /// <param name="otherOptions">Other options, such as filter.</param>
        public WdEnvProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption, 
                            CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions,
                            string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
        }

        /// <summary>
        /// Checks whether is there any change when compares.
        /// </summary>
        /// <returns>True if there are any changes; false otherwise.</returns>
        public override bool IsChanged()
        {
            // Reflects only what Compare recorded into the changed and added lists.
            return m_changedText.Count > 0 || m_addedText.Count > 0;
        }

        /// <summary>
        /// Check whether it is comment or not.
        /// </summary>
        /// <param name="text">The string to check.</param>
        /// <returns>True if is comment; false otherwise.</returns>
        protected override bool IsComment(string text)
        {
            // Only "*" alone, "* ..." and "**..." count as comments. A line like "*WD_CAT,..."
            // (star directly before a name) is content, and Compare strips that star when matching
            // keys.
            return string.IsNullOrEmpty(text) ||
                text.StartsWith("* ") || text.StartsWith("**") || text.Equals("*");
        }

        /// <summary>
        /// Check whether is a valid content or not.
        /// </summary>
        /// <param name="file">File to check.</param>
        /// <param name="isSource">A source file if true; user config file if false.</param>
        /// <returns>True if is valid; false otherwise.</returns>
        public override bool ValidateContent(string file, bool isSource)
        {
            try
            {
                // A missing file is reported as invalid without setting ErrMsg.
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return false;
                }

                // if is user config file and is readonly, use it without validation
                if (!isSource && ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
                {
                    // A read-only user file is accepted as is and never scanned.
                    return true;
                }

                using (StreamReader sr = new StreamReader(file, Encoding.Default))
                {
                    string text;
                    while (!sr.EndOfStream)
                    {
                        // Upper-casing makes the marker search case-insensitive, so
                        // "wd,%pf_dir%/support/" also matches.
                        text = sr.ReadLine().ToUpper();
                        if (text.Contains("WD,%PF_DIR%/SUPPORT/"))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any read or attribute error makes the file invalid, and the message is kept in
                // ErrMsg.
                this.ErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Comapre the source and destination file, do merge if current mode is merge mode.
        /// </summary>
        /// <returns>True if success; false otherwise.</returns>
        /// <remarks>
        /// Comparison scheme is as below:
        /// 1. First, the line by line comparison is done.
        /// 2. If the source data has matched the destination data, then go to handle the next.
        /// 3. If there is no match in step 2, the comparison of each element of two lines is done.
        ///    If the value is duplicated, the current line will be marked for change.
        /// </remarks>
        public override bool Compare()
        {
            try
            {
                m_changedText.Clear();
                m_addedText.Clear();
                Collection<string> source = Common.ReadFileInfo(Source);
                Collection<string> dest = Common.ReadFileInfo(Destination);
                int lastIndex = 0;
                bool isMarked = false;

                // The paths compared are recorded before any exception, so they are set even when
                // the compare fails.
                this.m_comparedSource = Source;
                this.m_comparedDest = Destination;

                foreach (string text in source)
                {
                    if (IsComment(text))
                    {
                        continue;
                    }

                    // Line by line compare
                    if (dest.Contains(text))
                    {
                        // to record the last matched position
                        lastIndex = dest.IndexOf(text);
                    }
                    else  // if doesn't match, do element by element comparison
                    {
                        // Only the first comma field is compared. For "WD_CAT,x.mdb" the key is
                        // "WD_CAT", and a destination line "*WD_CAT,old" matches once its star is
                        // removed.
                        string[] texts = text.Split(',');
                        isMarked = false;
                        for (int i = 0; i < dest.Count; i++)
                        {
                            string destString = dest[i];
                            string sourceString = texts[0];
                            // Remove "*" mark
                            if (dest[i].StartsWith("*"))
                            {
                                destString = dest[i].Substring(1);
                            }
                            if (texts[0].StartsWith("*"))
                            {
                                sourceString = texts[0].Substring(1);
                            }

                            // The first destination line whose own key, before its first comma,
                            // equals the source key wins.
                            if (destString.Split(',')[0].Equals(sourceString))
                            {
                                // Without Overwrite, a key match only stops the line from being
                                // added. Nothing is recorded as changed.
                                if (Overwrite)
                                {
                                    // Mark current line as Changed line for user view.
                                    dest[i] = text + " IDS_MERGE_CHANGED_LINE";
                                    // The destination line is replaced wholesale by the source
                                    // line plus the marker.
                                    m_changedText.Add(dest[i]);
                                }
                                isMarked = true;
                                break;
                            }
                        }

                        if (!isMarked)
                        {
                            // Mark current line as Added line for user view.
                            string newLine = text + " IDS_MERGE_ADDED_LINE";
                            // Each added line goes right after the last matched or added line, so
                            // additions keep source order. With no earlier match, the first one
                            // lands at index 1, or at 0 in an empty destination.
                            lastIndex = Math.Min(lastIndex + 1, dest.Count);
                            dest.Insert(lastIndex, newLine);
                            m_addedText.Add(newLine);
                        }
                    }
                }

                // The merge result is the edited destination list, not a fresh copy of the source.
                m_mergedText = dest;
                if (m_changedText.Count > 0 || m_addedText.Count > 0)
                {
                    // False covers both "differences found" and "exception". Only the exception
                    // path sets ErrMsg.
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.ErrMsg = ex.Message;
                return false;
            }
            return true;
        }
    }
}
