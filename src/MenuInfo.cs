using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Provide a Hashtable to store all id entries in each menu file, 
    /// using id as a key of hashtable.
    /// </summary>
    public class MenuFile
    {
        /// <summary>
        /// Keyed by the trimmed id line text, for example "**M100=*STANDARD". The values are
        /// MenuInfo.
        /// </summary>
        public Hashtable menuTable = new Hashtable();
    }

    /// <summary>
    /// Provide informations of each id entries.
    /// </summary>
    public class MenuInfo
    {
        public string id;
        /// <summary>
        /// Non-command lines of the entry, kept only up to its first command line.
        /// </summary>
        public Collection<string> menuInfos = new Collection<string>();
        /// <summary>
        /// Keyed by the third '|' field. Later lines with the same command go to duplicatedCommands
        /// as full text.
        /// </summary>
        public Dictionary<string, CommandInfo> commandTable = new Dictionary<string, CommandInfo>();
        public Collection<string> duplicatedCommands = new Collection<string>();
    }

    /// <summary>
    /// Provide informations of each command in id entry.
    /// </summary>
    public class CommandInfo
    {
        public string content;
        public string commandName;
        public string imageName;
        public string command;
    }

    /// <summary>
    /// Provide changed informations in each id entry to show.
    /// </summary>
    public class MarkMenu
    {
        public Collection<string> addedContentList = new Collection<string>();
        public Collection<string> changedContentList = new Collection<string>();
    }
}
