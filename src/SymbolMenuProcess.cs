using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Collections.ObjectModel;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Provide methods to deal with symbol menu files, such as compare. modify.
    /// </summary>
    public class SymbolMenuProcess : TextFileProcess
    {
        /// <summary>
        /// A Hashtable used to store result after compare.
        /// </summary>
        public Hashtable MarkResultTable
        {
            get
            {
                return m_markForChangeTable;
            }
        }

        /// <summary>
        /// Store result.
        /// </summary>
        private Hashtable m_markForChangeTable = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the SymbolMenuProcess class.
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
        public SymbolMenuProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption,
            CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions,
            string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
        }

        /// <summary>
        /// Check whether there is any change or not. 
        /// </summary>
        /// <returns>True if there are any changes; false otherwise.</returns>
        public override bool IsChanged()
        {
            // Filled only by Compare. Before the first Compare this is false.
            return m_markForChangeTable.Count > 0;
        }

        /// <summary>
        /// Check whether it is comment.
        /// </summary>
        /// <param name="text">The string to check.</param>
        /// <returns>True if is comment; false otherwise.</returns>
        protected override bool IsComment(string text)
        {
            // Id lines written as ";**M..." therefore count as comments when parsing.
            return string.IsNullOrEmpty(text) || text.StartsWith(";");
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
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return false;
                }

                // if is user config file and is readonly, use it without validation
                if (!isSource && ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
                {
                    return true;
                }

                // Encoding.Default, the system ANSI code page, as in CreateMenuFile.
                using (StreamReader sr = new StreamReader(file, Encoding.Default))
                {
                    string text = string.Empty;
                    while (!sr.EndOfStream)
                    {
                        //seek to the next Id.
                        if (sr.ReadLine().StartsWith("**M"))
                        {
                            //goto the content or next Id.
                            while (!sr.EndOfStream && !string.IsNullOrEmpty(text = sr.ReadLine()))
                            {
                                // The file is valid as soon as any line under a "**M" line has
                                // exactly three '|' fields. A blank line ends that group's scan.
                                string[] texts = text.Split('|');
                                // validate the contents.
                                if (texts.Length == 3)
                                {
                                    return true;
                                }
                            }// end of while - contents
                        }
                    }// end of while - Id
                }// end of using
                return false;
            }
            catch (Exception ex)
            {
                this.ErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Comare the source and destination file, do merge if current mode is merge mode.
        /// </summary>
        /// <returns>True if success; false otherwise.</returns>
        /// <remarks>
        /// Comparison scheme is as below:
        /// 1. In symbol menu, the lines could be in any sequence.
        ///    But there are line groups, these groups is separated by ID line "**M100=*STANDARD".
        ///    Each group may have mutiple menu lines.
        /// 2. The source file is compared with destination file group by group, menu line by menu line.
        /// 3. If there is a new id entry, all of its menu line will be added to list.
        ///    If in an id entry, there are sub-entries which are in source file, but not in destination file.
        ///    Then all properties of sub-entries will be marked as added properties.
        /// 4. If there is any change in properties of menu (in each menu line, the value of second and third options),
        ///    then a mark of change will be added in list named changedContentList of MarkMenu class.
        /// 5. If the source data doesn't match the destination data, comparison of each element of lines is done.
        ///    If the value is duplicated in any sub-entry of id entry, the menu line will be marked for change id line.
        /// 
        /// "**Mn=mnModifyResults|11|Modify Attributes"
        /// "**Mn=mnModifyResults|11|Modify Color"
        /// "**Mn=mnModifyResults|11|Modify Layers"
        /// "[&amp;Area Display Options]\[Check &amp;Off]^C^C+OFFSET_DOFF"
        /// "[&amp;Area Display Options]\[Check &amp;On]^C^C+OFFSET_DON"
        /// "[&amp;Modify Attributes]\[Copy &amp;Attributes]^C^C+COPYATTRIBUTES"
        /// "[&amp;Modify Attributes]\[Copy &amp;Properties]^C^C+COPYCELL"
        /// </remarks>
        public override bool Compare()
        {
            // Results of an earlier Compare are dropped so repeated calls don't accumulate.
            m_markForChangeTable.Clear();
            m_mergedText.Clear();

            // Unlike the env comparison, read errors from either file are not caught here and
            // reach the caller.
            MenuFile sourceMenuFile = CreateMenuFile(Source);
            MenuFile destMenuFile = CreateMenuFile(Destination);

            this.m_comparedSource = Source;
            this.m_comparedDest = Destination;

            if (null == sourceMenuFile || null == destMenuFile)
            {
                return true;
            }

            // Only compares id entry, ignore the menu line.
            IDictionaryEnumerator sourceMenu = sourceMenuFile.menuTable.GetEnumerator();
            while (sourceMenu.MoveNext())
            {
                MenuInfo sourceMenuInfo = sourceMenu.Value as MenuInfo;
                if (null == sourceMenuInfo)
                {
                    continue;
                }

                string sourceId = sourceMenu.Key.ToString();
                // Mark this entry and all its sub-entries as added if no same id entry in destination file.
                if (!destMenuFile.menuTable.ContainsKey(sourceId))
                {
                    // The whole entry is marked as added, starting with its id line, so it is
                    // inserted as a new group.
                    AddToChangedList(sourceId, sourceMenuInfo, true);
                }
                else
                {
                    // Ids match only on exact line text after trimming.
                    MenuInfo destMenuInfo = destMenuFile.menuTable[sourceId] as MenuInfo;
                    // Compare menu line by menu line
                    IDictionaryEnumerator commands = sourceMenuInfo.commandTable.GetEnumerator();
                    while (commands.MoveNext())
                    {
                        string command = commands.Key.ToString();
                        CommandInfo commandInfo = commands.Value as CommandInfo;
                        if (!destMenuInfo.commandTable.ContainsKey(command))
                        {
                            // A command missing from the destination is added as the full source
                            // line.
                            AddToChangedList(sourceId, commandInfo.content, true);
                        }
                        else
                        {
                            // only mark in these two cases:
                            // 1. set overwrite as true; 
                            // 2. commandName or iconFile is different.
                            if (Overwrite)
                            {
                                CommandInfo destCommandInfo = destMenuInfo.commandTable[command];
                                // Commands are matched by the third field, and only the first two
                                // fields are compared, ignoring case. Without Overwrite,
                                // differences are ignored.
                                if (string.Compare(commandInfo.commandName,
                                        destCommandInfo.commandName,
                                        StringComparison.CurrentCultureIgnoreCase) != 0 ||
                                    string.Compare(commandInfo.imageName,
                                        destCommandInfo.imageName,
                                        StringComparison.CurrentCultureIgnoreCase) != 0)
                                {
                                    AddToChangedList(sourceId, commandInfo.content, false);
                                }
                            }
                        }
                    }

                    if (sourceMenuInfo.duplicatedCommands.Count > 0)
                    {
                        foreach (string menuContent in sourceMenuInfo.duplicatedCommands)
                        {
                            // Duplicates are compared by full line text, not by command.
                            if (!destMenuInfo.duplicatedCommands.Contains(menuContent))
                            {
                                AddToChangedList(sourceId, menuContent, true);
                            }
                        }
                    }
                }
            }

            #region marking for change

            int index = 0;
            // merge file, if in merge mode, add menu line which not exists in dest file, using "||" as marker.
            Collection<string> mergedSourceText = Common.ReadFileInfo(Destination);
            IDictionaryEnumerator markForChangeEnumerator = m_markForChangeTable.GetEnumerator();
            while (markForChangeEnumerator.MoveNext())
            {
                string markForChangeKey = markForChangeEnumerator.Key.ToString();
                MarkMenu markedMenu = markForChangeEnumerator.Value as MarkMenu;

                // find Id line if it exists.
                index = mergedSourceText.IndexOf(markForChangeKey);
                // The id line exists in the destination, so changes are applied inside its group.
                if (index > -1)
                {
                    // goto the next line.
                    index++; 
                    // The scan runs from the line after the id to the next "**M" line or end of
                    // file.
                    while (index < mergedSourceText.Count && !mergedSourceText[index].StartsWith("**M"))
                    {
                        string[] destStrings = mergedSourceText[index].Split('|');
                        // No menu line, continue finding next.
                        if (destStrings.Length != 3)
                        {
                            index++;
                            continue;
                        }
                        foreach (string text in markedMenu.changedContentList)
                        {
                            string[] sourceStrings = text.Split('|');
                            //In fact the changedContentList only stores the menu line, so this condition is addtional.
                            if (sourceStrings.Length != 3)
                            {
                                continue;
                            }
                            //Find the matched line.
                            if (sourceStrings[2].Equals(destStrings[2], StringComparison.CurrentCultureIgnoreCase))
                            {
                                // The destination line with the same command (third field,
                                // ignoring case) is replaced by the source line plus the marker.
                                mergedSourceText[index] = text + " IDS_MERGE_CHANGED_LINE";
                                break;
                            }
                        }
                        //Go to next line.
                        index++;
                    }// end of while
                    // Want to add new content at the end of this id entry.
                    foreach (string text in markedMenu.addedContentList)
                    {
                        // After the scan, index points at the next id line or at Count, so new
                        // lines go at the end of the group in list order.
                        mergedSourceText.Insert(index++, text + " IDS_MERGE_ADDED_LINE");
                    }
                }
                else
                {
                    // If the Id isn't existed in current file, add the menu lines after previous id entry.
                    string previousId = markForChangeEnumerator.Key.ToString().Replace("**M", "");
                    int digitCount = 0;
                    // This reads the digits after "**M". "**M100=*STANDARD" gives "100", and
                    // existingId becomes 100.
                    for (digitCount = 0; digitCount < previousId.Length; digitCount++)
                    {
                        if (!Char.IsNumber(previousId, digitCount))
                        {
                            break;
                        }
                    }

                    int existingId = -1;
                    // With no leading digits, existingId stays -1 and the new group is appended at
                    // the end of the file.
                    if (digitCount > 0)
                    {
                        existingId = Convert.ToInt32(previousId.Substring(0, digitCount));
                    }

                    do
                    {
                        if (existingId < 0)
                        {
                            break;
                        }
                        // Find previous id line if exist, otherwise goto previous id.
                        existingId--;
                        previousId = existingId.ToString();
                        // This looks for the id line of the decremented number, "**M99=...",
                        // trying 99, 98 and so on. Past 0 the loop stops with index still
                        // negative.
                        index = -1;
                        for (int line = 0; line < mergedSourceText.Count && index < 0; line++)
                        {
                            if (mergedSourceText[line].StartsWith("**M" + previousId + "="))
                            {
                                index = line;
                            }
                        }
                    } while (index < 0);

                    // goto end of file, otherwise after previous id line.
                    int insertIndex = mergedSourceText.Count - 1;
                    // When such a line was found, insertion goes after the last line of its group.
                    // The group ends before the next "**M" or ";**M" line.
                    if (index > -1)
                    {
                        insertIndex = index + 1;
                        for (; insertIndex < mergedSourceText.Count; insertIndex++)
                        {
                            // find next id line
                            if (mergedSourceText[insertIndex].StartsWith("**M") ||
                                mergedSourceText[insertIndex].StartsWith(";**M"))
                            {
                                break;
                            }
                        }
                        // goto end of this id entry.
                        insertIndex--;
                    }

                    // add new menu line at the end of this id entry.
                    foreach (string text in markedMenu.addedContentList)
                    {
                        // The pre-increment inserts after insertIndex. Starting from Count - 1, the
                        // first line is appended at the end of the file.
                        mergedSourceText.Insert(++insertIndex, text + " IDS_MERGE_ADDED_LINE");
                    }
                }
            }

            m_mergedText = mergedSourceText;

            #endregion

            if (m_markForChangeTable.Count > 0)
            {
                // As in the env comparison, false means differences were found.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parse symbol file.
        /// </summary>
        /// <param name="file">The symbol menu file to parse.</param>
        /// <returns>A MenuFile object that contains Id information and menu line information.</returns>
        private MenuFile CreateMenuFile(string file)
        {
            MenuFile result = new MenuFile();
            using (StreamReader sr = new StreamReader(file, Encoding.Default))
            {
                // An empty file gives an empty MenuFile, so every source entry counts as added.
                if (sr.EndOfStream)
                {
                    return result;
                }

                MenuInfo menu;
                bool isInfoInRange = true;
                string currentLine = string.Empty;
                do
                {
                    // When the inner loop stopped on an id line, that line is already in
                    // currentLine. It is not read again, so the id is not lost.
                    if (!currentLine.StartsWith("**M"))
                    {
                        currentLine = sr.ReadLine().Trim();
                    }
                    // New id line or get an available line.
                    if (!IsComment(currentLine) && currentLine.StartsWith("**M"))
                    {
                        // create new id entry.
                        menu = new MenuInfo();
                        menu.id = currentLine;
                        // record that if this line is an id line
                        isInfoInRange = true;
                        // go to next line
                        while (!sr.EndOfStream)
                        {
                            currentLine = sr.ReadLine().Trim();
                            if (currentLine == null || currentLine.StartsWith("**M"))
                            {
                                break;
                            }

                            // discard comments and empty line.
                            if (IsComment(currentLine) || currentLine.Equals("||"))
                            {
                                // Lines that are just "||" are discarded, not kept as content.
                                continue;
                            }

                            // record the menu line.
                            try
                            {
                                string[] fields = currentLine.Split('|');
                                // Exactly three '|' fields make a command line: name, image,
                                // command.
                                if (fields.Length == 3)
                                {
                                    // After the first command line, other non-command lines of the
                                    // entry are no longer kept.
                                    isInfoInRange = false;
                                    CommandInfo commandInfo = new CommandInfo();
                                    commandInfo.content = currentLine.Trim();
                                    commandInfo.commandName = fields[0].Trim();
                                    commandInfo.imageName = fields[1].Trim();
                                    commandInfo.command = fields[2].Trim();
                                    // A line with an empty command is dropped entirely.
                                    if (!string.IsNullOrEmpty(commandInfo.command))
                                    {
                                        if (!menu.commandTable.ContainsKey(commandInfo.command))
                                        {
                                            menu.commandTable.Add(commandInfo.command, commandInfo);
                                        }
                                        else
                                        {
                                            // A repeated command keeps its first line in
                                            // commandTable. The later lines are stored whole.
                                            menu.duplicatedCommands.Add(commandInfo.content);
                                        }
                                    }
                                }
                                else if (isInfoInRange)
                                {//Record all non id lines.
                                    // Only non-command lines that come before the first command
                                    // line reach here.
                                    menu.menuInfos.Add(currentLine.Trim());
                                }
                            }
                            catch
                            {
                            }
                        }
                        // When an id repeats, the first group is kept and later groups are
                        // discarded.
                        if (!result.menuTable.ContainsKey(menu.id))
                        {
                            result.menuTable.Add(menu.id, menu);
                        }
                    }
                } while (!sr.EndOfStream);
            }

            return result;
        }

        /// <summary>
        /// Add a line to MarkMenu and add this line to the changed list.
        /// </summary>
        /// <param name="key">The key used to find all changed lines of MarkMenu.</param>
        /// <param name="value">New line content.</param>
        /// <param name="isAddedValue">If this line contents is a new added line, it will be set true;
        /// otherwise, it is consider a changed line.</param>
        private void AddToChangedList(string key, string value, bool isAddedValue)
        {
            // The Hashtable indexer gives null for a missing key, so a MarkMenu is created on
            // first use per id.
            MarkMenu result = m_markForChangeTable[key] as MarkMenu;
            if (null == result)
            {
                result = new MarkMenu();
            }

            // Mark as added property or changed property.
            if (isAddedValue)
            {
                // There is no de-duplication: the same line can be listed twice.
                result.addedContentList.Add(value);
            }
            else
            {
                result.changedContentList.Add(value);
            }

            // The MarkMenu is stored once. Later calls change the stored object.
            if (!m_markForChangeTable.ContainsKey(key))
            {
                m_markForChangeTable.Add(key, result);
            }
        }

        /// <summary>
        /// Add all lines in Id entry to the change list.
        /// </summary>
        /// <param name="key">The Id line content.</param>
        /// <param name="menuLine">MenuInfo which contains all menu lines.</param>
        /// <param name="isAdded">True if all lines are added one; otherwise, false.</param>
        private void AddToChangedList(string key, MenuInfo menuLine, bool isAdded)
        {
            // mark id content as info.
            AddToChangedList(key, menuLine.id, isAdded);

            // mark other contents of the entry.
            foreach (string content in menuLine.menuInfos)
            {
                // The order of additions is the order of insertion: id line first, then
                // non-command lines, then commands, then duplicates.
                AddToChangedList(key, content, isAdded);
            }

            // mark command contents of current entry.
            IDictionaryEnumerator commandEnumerator = menuLine.commandTable.GetEnumerator();
            while (commandEnumerator.MoveNext())
            {
                CommandInfo commandInfo = commandEnumerator.Value as CommandInfo;
                if (null != commandInfo)
                {
                    AddToChangedList(key, commandInfo.content, isAdded);
                }
            }

            foreach (string menuContent in menuLine.duplicatedCommands)
            {
                AddToChangedList(key, menuContent, isAdded);
            }
        }
    }
}
