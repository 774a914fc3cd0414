using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Settings for one migration entry; the first group holds inputs with defaults, the rest
    /// output values.
    /// </summary>
    public class EntryInfo
    { 
        /**************************定义输入属性及赋初始默认值********************************************/

        /// <summary>
        /// 该条红是否已选
        /// </summary>
        public bool selected = false;

        /// <summary>
        /// 是否递归处理，是 ：true，否：false
        /// </summary>
        public bool recursive = false;

        /// <summary>
        /// 复制或合并类型
        /// </summary>
        public string processType;

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string extensions;

        /// <summary>
        /// 该条记录对应的要处理的文件操作
        /// </summary>
        public ArrayList processes;

        /**************************定义输出属性 NO Default Data********************************************/


        /// <summary>
        /// 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 类型
        /// </summary>
        public bool defineInWdEnv = false;

        /// <summary>
        /// 是否需要备份
        /// </summary>
        public bool backup = false;

        /// <summary>
        /// 默认的源路径
        /// </summary>
        public string defaultSource;
        /// <summary>
        /// 默认的目标路径
        /// </summary>
        public string defaultDest;


        /// <summary>
        /// First Found
        /// </summary>
        public bool firstFound = false;

        /// <summary>
        /// 如果目标文件夹不存在 是否需要创建 是 true 否 false
        /// </summary>
        public bool createDestFolder;

        /// <summary>
        /// source registry key
        /// </summary>
        public string sourceRegistryKey;

        /// <summary>
        /// destination registry key
        /// </summary>
        public string destinationRegistryKey;

        /// <summary>
        /// 复制合并默认选项信息
        /// </summary>
        public string defaultCopyMergeOption = "IDS_OPTION_COPY";


        /// <summary>
        /// Overwrite
        /// </summary>
        public bool defaultOverwrite = true;

        /// <summary>
        /// If is visible
        /// </summary>
        public bool visible = true;
    }
    /// <summary>
    /// A group of entries keyed by name, sharing one copy type and selection state.
    /// </summary>
    public class EntriesInfo
    {
        /// <summary>
        /// checked?
        /// </summary>
        public bool selected = false;

        /// <summary>
        /// copy type
        /// </summary>
        public CopyType copyType;

        /// <summary>
        /// collection of Entries
        /// </summary>
        public Dictionary<string, EntryInfo> entryData;

        /// <summary>
        /// element name of group
        /// </summary>
        public string name;
    }
}
