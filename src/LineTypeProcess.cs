using System;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// the class that copy or merge line type files.
    /// </summary>
    public class LineTypeProcess : TextFileProcess
    {
        public LineTypeProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption,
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
        public override bool IsChanged()
        {
            // Any recorded change or addition makes Merge write the file.
            return (m_changedText.Count > 0 || m_addedText.Count > 0);
        }

        /// <summary>
        /// Determines whether the specified line is comment.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <returns>true if it's comment; otherwise, false.</returns>
        protected override bool IsComment(string line)
        {
            // Lines starting with ';' are comments and are skipped during the comparison.
            return line.StartsWith(";");
        }

        /// <summary>
        /// Determines whether [is valid content] [the specified file].
        /// </summary>
        /// <param name="file">The file.</param>
        /// <returns>
        /// true if [is valid content] [the specified file]; otherwise, false.
        /// </returns>
        public override bool ValidateContent(string file, bool isSource)
        {
            try
            {
                // A missing or unnamed file is invalid.
                if (string.IsNullOrEmpty(file)
                    || !File.Exists(file))
                {
                    return false;
                }

                // A read-only destination is accepted unread, because Merge skips read-only
                // targets anyway.
                if (!isSource &&
                    ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
                {
                    return true;
                }

                // Linetype file
                using (StreamReader sr = new StreamReader(file, Encoding.Default))
                {
                    while (!sr.EndOfStream)
                    {
                        // The second ReadLine runs only when the first line starts with '*'. The
                        // file is valid if some '*' line is immediately followed by a line
                        // starting with 'A'. When that pair is not found, both lines are consumed.
                        if (sr.ReadLine().StartsWith("*") && sr.ReadLine().StartsWith("A"))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                m_errMsg = ex.Message;
                return false;
            }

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

                int destIndex = 0;
                bool hasFound = false;
                m_comparedSource = Source;
                m_comparedDest = Destination;
                for (int i = 0; i < srcFileInfo.Count; i++)
                {
                    if (IsComment(srcFileInfo[i]))
                    {
                        continue;
                    }
                    else if (destFileInfo.Contains(srcFileInfo[i]))
                    {
                        destIndex = destFileInfo.IndexOf(srcFileInfo[i]);
                    }
                    else
                    {
                        string[] compareString = srcFileInfo[i].Split(',');
                        hasFound = false;

                        // The key search runs over the whole list, where inserts have shifted the
                        // original lines. A "*NAME" line matches the line with the same key; a
                        // pattern line matches only the line after its own entry's name line.
                        for (int j = 0; j < destFileInfo.Count; j++)
                        {
                            if (destFileInfo[j].Split(',')[0].Equals(compareString[0])
                                && (compareString[0].StartsWith("*") || j == destIndex + 1))
                            {
                                if (Overwrite)
                                {
                                    destFileInfo[j] = srcFileInfo[i] + " IDS_MERGE_CHANGED_LINE";
                                    m_changedText.Add(destFileInfo[j]);
                                }
                                hasFound = true;
                                destIndex = j;
                                break;
                            }
                        }

                        if (!hasFound)
                        {
                            string appendLine = srcFileInfo[i] + " IDS_MERGE_ADDED_LINE";
                            // Incrementing keeps added lines in source order. For example, after a
                            // match at index 1, a new entry goes to 2 and its next line to 3. In an
                            // empty destination the entry starts at 0.
                            destIndex = Math.Min(destIndex + 1, destFileInfo.Count);
                            destFileInfo.Insert(destIndex, appendLine);
                            m_addedText.Add(appendLine);

                            //log the next line of the linetype information as well
                            if (i + 1 < srcFileInfo.Count)
                            {
                                appendLine = srcFileInfo[++i] + " IDS_MERGE_ADDED_LINE";
                                destFileInfo.Insert(++destIndex, appendLine);
                                m_addedText.Add(appendLine);

                            }
                        }
                    }
                }

                m_mergedText = destFileInfo;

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
    }
}
