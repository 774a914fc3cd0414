/*
 * Builds and holds, as one shared object, the migration plan: it deserializes a settings XML from
 * a given file or from a resource embedded in the assembly, resolves %ALIAS% and registry paths
 * against the selected (old) and current product folders, and turns the files listed under each
 * entry into FileProcess objects kept in a two-level map of groups and entries. InitializeSettings
 * must run first; it fills the alias dictionaries, builds the map, then drops processes whose
 * source is missing. After an environment file is read with ResolvePathsBasedOnWdEnv, the two
 * Update methods move processes of entries defined in that file between its customized folders and
 * the default folders. ExportSettings walks the map back into a Settings tree, turning folders
 * back into aliases, and SaveSettingsToFile writes that tree out.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;


namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// One shared object reached through Instance; every field is an instance field, so every
    /// caller reads and changes the same maps and alias dictionaries. The Instance getter takes no
    /// lock.
    /// </summary>
    public class MigrationSettings
    {
        #region fields

        /// <summary>
        /// Created on first access to Instance and never replaced, so each later InitializeSettings
        /// call rebuilds the state of this one object in place.
        /// </summary>
        private static MigrationSettings m_instance;

        // To check if user wants to use the External Migration Settings File, instead of the one found in the Resource folder
        private bool m_isCustom = false;

        // Default Settings
        private Settings m_defaultSettings = new Settings();
        
        /// <summary>
        /// Parsed form of the environment file most recently passed to ResolvePathsBasedOnWdEnv;
        /// null until then, and set back to null by each InitializeSettings call.
        /// </summary>
        private EnvFileInfo m_currentWdEnv;
        /// <summary>
        /// The environment info that was current before the latest read; on the first read it ends
        /// up as the same object as m_currentWdEnv, so both name the same folders.
        /// </summary>
        private EnvFileInfo m_prevWdEnv;

        // a dictionary to store environment Aliases and its corresponding values
        private Dictionary<string, string> m_selectedProductPath = new Dictionary<string, string>();

        /// <summary>
        /// Alias-to-folder map for the current product, the target of the migration; it uses the
        /// same four keys as m_selectedProductPath, and destinations are resolved through it.
        /// </summary>
        private Dictionary<string, string> m_currentProductPath = new Dictionary<string, string>();

        // a dictionary to store the settings
        private Dictionary<string, EntriesInfo> m_entriesMap = new Dictionary<string, EntriesInfo>();

        /// <summary>
        /// Keyed by entry name and filled by InitializeWdEnvMap from m_rollBackEntryMap; a value is
        /// null for an entry whose name matches no case in that method's switch.
        /// </summary>
        private Dictionary<string, RollBackInfo> m_wdEnvItemMap = new Dictionary<string, RollBackInfo>();

        /// <summary>
        /// Maps the name of each entry flagged DefineInWdEnv to the name of its group, so the
        /// environment methods can find the entry in m_entriesMap from the entry name alone.
        /// Because Add is used, an entry name flagged this way must not appear in two groups.
        /// </summary>
        private Dictionary<string, string> m_rollBackEntryMap = new Dictionary<string, string>();

        /// <summary>
        /// Path given to the last InitializeSettings call; stored here and not read back in this
        /// class.
        /// </summary>
        private string m_externalFilePath;
        #endregion

        /// <summary>
        /// Creates the single object on first access and returns the same one afterwards.
        /// </summary>
        public static MigrationSettings Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new MigrationSettings();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// With no installed products the object starts in custom mode, where InitializeEntriesMap
        /// leaves every group and entry unselected and builds no FileProcess objects.
        /// </summary>
        private MigrationSettings() 
        {
            if (ProductInfo.InstalledProducts.Length == 0) IsCustom = true;
        }
        
        /// <summary>
        /// Returns the live group map, not a copy, so changes made through it change the plan that
        /// ExportSettings writes.
        /// </summary>
        public Dictionary<string, EntriesInfo> SettingData
        {
            get { return m_entriesMap; }
        }

        /// <summary>
        /// Also set by InitializeSettings; read while the map is built, so changing it afterwards
        /// has no effect until the map is rebuilt.
        /// </summary>
        public bool IsCustom
        {
            get { return m_isCustom; }
            set { m_isCustom = value; }
        }

        public Dictionary<string, string> CurrentProductPaths
        {
            get
            {
                return m_currentProductPath;
            }
        }

        public Dictionary<string, string> SelectedProductPaths
        {
            get
            {
                return m_selectedProductPath;
            }
        }

        /// <summary>
        /// Empty until an environment file has been read through ResolvePathsBasedOnWdEnv.
        /// </summary>
        public string CurrentWdEnvFilePath
        {
            get
            {
                if (m_currentWdEnv != null) return m_currentWdEnv.WdEnvFile;
                return string.Empty;
            }
        }

        /// <summary>
        /// The steps must keep this order: the file is read before the product is chosen, the
        /// product must be chosen before the alias dictionaries are filled from it, the
        /// dictionaries must be filled before InitializeEntriesMap resolves paths, and
        /// RemoveInValidProcesses runs last on the finished map.
        /// </summary>
        public void InitializeSettings(string settingFilePath, bool custom)
        {
            m_externalFilePath = settingFilePath;
            m_isCustom = custom;
            m_rollBackEntryMap.Clear();

            // ReadXml returns null on any failure; the later steps then leave the entry map empty.
            m_defaultSettings = this.ReadXml(settingFilePath);
            // Environment info from an earlier run is dropped, so IsCustomizedPaths and
            // GetItemsWithEnvPath report nothing until a new environment file is read.
            m_prevWdEnv = null;
            m_currentWdEnv = null;

            // The name of the first version becomes the selected product only when an explicit
            // path was given; with an empty path the embedded defaults are read and
            // ProductInfo.SelectedProduct keeps its current value.
            if (m_defaultSettings != null && m_defaultSettings.Versions.Count > 0 && !string.IsNullOrEmpty(settingFilePath))
            {
                Version defaultVersion = m_defaultSettings.Versions[0] as Version;
                // A first version that does not cast to Version ends initialization here, before
                // the alias dictionaries and the entry map are rebuilt.
                if (defaultVersion == null) return;

                ProductInfo.SelectedProduct = defaultVersion.VersionName;

            }
            // The boolean result is not needed; this call only refills the two alias dictionaries.
            InitializeWdEnvAliasDictionary();

            InitializeEntriesMap();

            RemoveInValidProcesses();
        }

        /// <summary>
        /// Creates an instance of the Settings type by deserializing the MigrationSettings XML file specified
        /// </summary>
        /// <param name="path">The fully qualified path of the migration settings file</param>
        /// <returns>An instance of the Settings type</returns>
        public Settings ReadXml(string path)
        {
            // Every failure, such as a missing resource, malformed XML or a root element the
            // serializer does not expect, comes back as null instead of an exception.
            try
            {
                Settings parsedSetting = null;
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));

                // An empty path or a path with no file behind it falls back to the settings
                // embedded in the assembly as a manifest resource next to this type's namespace.
                if (string.IsNullOrEmpty(path) || !Common.FileExisted(path))
                {
                    using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(MigrationSettings),@"Resources.DefaultSettings.migr"))
                    {
                        parsedSetting = serializer.Deserialize(resourceStream) as Settings;
                    }
                }
                else
                {
                    using (XmlTextReader reader = new XmlTextReader(path))
                    {
                        // With XmlResolver set to null the reader does not fetch external entities
                        // or DTDs that the file refers to.
                        reader.XmlResolver = null;
                        parsedSetting = serializer.Deserialize(reader) as Settings;
                    }
                }
 
                return parsedSetting;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Builds up a map containing all the migration entries to be dealt with by the selected version specified in the Migration Settings file passed in</summary>
        public void InitializeEntriesMap()
        {
            // Both maps are rebuilt from scratch on each call, so processes added through
            // AddNewProcess or changed by the Update methods do not survive a rebuild.
            m_rollBackEntryMap.Clear();
            m_entriesMap.Clear();

            // No settings or no versions leaves the maps empty.
            if (m_defaultSettings == null || m_defaultSettings.Versions.Count == 0) return;

            // The first version in the file is the base; a second pass further down lays the
            // version named after the selected product over it.
            Version defaultVersion = m_defaultSettings.Versions[0] as Version;
            if (defaultVersion == null) return;

            // isFirstRun decides when the entry defaults are captured. This happens for the first
            // file of an entry, after any file whose destination is missing, and for every file
            // that creates its destination folder.
            bool isFirstRun = true;

            foreach (Entries entries in defaultVersion.AllEntries)
            {
                Dictionary<string, EntryInfo> entryMap = new Dictionary<string, EntryInfo>();
                // Enum.Parse throws for a CopyType text that is not a member of the enum; this
                // line is outside the per-file try, so the exception leaves the method.
                CopyType copyType = (CopyType)Enum.Parse(typeof(CopyType), entries.CopyType);
                //initial setting
                foreach (Entry entry in entries.AllEntry)
                {
                    EntryInfo entryInfo = new EntryInfo();
                    // Reset for each entry, so each entry captures its own defaults from its first
                    // file.
                    isFirstRun = true;
                    ArrayList fileProcessList = new ArrayList();
                    foreach (FileInformation file in entry.Files)
                    {
                        // An exception from one file skips only that file; the entry is still
                        // stored with the processes made before it.
                        try
                        {
                            // Set again for each file, so the entry keeps the flag of the last
                            // file that reached this line.
                            entryInfo.createDestFolder = file.CreateDestFolder;
                            if (file.Source != null)
                            {
                                // A registry key takes precedence over Path: the source folder is
                                // read from under the selected product's registry root and given a
                                // trailing backslash. This is skipped when no selected product was
                                // found, because its alias dictionary is then empty.
                                if (!string.IsNullOrEmpty(file.Source.RegistryKey)) 
                                {
                                    //if there exists registry entry - resolve product root flag does not matter - the source can only be from current AEW
                                    if (m_selectedProductPath.Count != 0)
                                    {
                                        file.Source.Path = ProductInfo.GetRootRegistryValue( ProductInfo.SelectedProductInfo.registryProductRootKey,file.Source.RegistryKey,false);
                                        if (!file.Source.Path.EndsWith("\\")) file.Source.Path = file.Source.Path + "\\";
                                        entryInfo.sourceRegistryKey = file.Source.RegistryKey;
                                    }
                                }
                                else if (!string.IsNullOrEmpty(file.Source.Path))
                                {
                                    // Aliased paths are resolved in place; files marked
                                    // CustomizedPath take their source from the current product's
                                    // folders, all others from the selected product's folders.
                                    if (file.Source.Path.Contains("%"))
                                    {
                                        if(file.CustomizedPath)
                                            ResolveAliasPath(ref file.Source.Path, m_currentProductPath, false,ProductInfo.CurrentProductInfo);
                                        else
                                            ResolveAliasPath(ref file.Source.Path, m_selectedProductPath, false,ProductInfo.SelectedProductInfo);
                                    }
                                    else
                                    {
                                        // A path without an alias is reduced to its directory by
                                        // Common.GetDirectory.
                                        file.Source.Path = Common.GetDirectory(file.Source.Path);
                                    }
                                }
                            }

                            if (file.Destination != null)
                            {
                                // When the source names a registry key, the destination folder is
                                // read with that same key under the current product's registry
                                // root.
                                if (!string.IsNullOrEmpty(file.Source.RegistryKey))
                                {
                                    //if there exists registry entry - resolve product root flag does not matter - the dest can only be from current AEW
                                    if (m_currentProductPath.Count != 0)
                                    {
                                        file.Destination.Path = ProductInfo.GetRootRegistryValue(ProductInfo.CurrentProductInfo.registryProductRootKey, file.Source.RegistryKey,false);
                                        if (!file.Destination.Path.EndsWith("\\")) file.Destination.Path = file.Destination.Path + "\\";
                                        entryInfo.destinationRegistryKey = file.Destination.RegistryKey;

                                    }
                                }
                                else if (!string.IsNullOrEmpty(file.Destination.Path))
                                {
                                    if (file.Destination.Path.Contains("%"))
                                    {
                                        // Passing CreateDestFolder makes ResolveAliasPath create
                                        // the resolved folder when it does not exist yet.
                                        ResolveAliasPath(ref file.Destination.Path, m_currentProductPath, file.CreateDestFolder,ProductInfo.CurrentProductInfo);
                                    }
                                    else
                                    {
                                        file.Destination.Path = Common.GetDirectory(file.Destination.Path);
                                    }
                                }
                            }

                            // With no Filename the folder itself stands for the file; with one,
                            // for example folder C:\A\ and filename x.dat, the result is
                            // C:\A\x.dat.
                            string srcFile = file.Source.Path;
                            string destFile = file.Destination.Path;
                            if (!string.IsNullOrEmpty(file.Source.Filename))
                            {
                                srcFile = Path.Combine(file.Source.Path, file.Source.Filename);
                            }
                            if (!string.IsNullOrEmpty(file.Destination.Filename))
                            {
                                destFile = Path.Combine(file.Destination.Path, file.Destination.Filename);
                            }

                            // Defaults come from DefaultPath when it is set, resolved through the
                            // alias dictionaries, and otherwise from the resolved Path; the source
                            // default resolves through the current product's aliases when no
                            // selected product exists.
                            if (isFirstRun || file.CreateDestFolder)
                            {
                                //default Path
                                if (!string.IsNullOrEmpty(file.Source.DefaultPath))
                                {
                                    entryInfo.defaultSource = file.Source.DefaultPath;
                                    if (m_selectedProductPath.Count < 1) ResolveAliasPath(ref entryInfo.defaultSource, m_currentProductPath,false,ProductInfo.SelectedProductInfo);
                                    else ResolveAliasPath(ref entryInfo.defaultSource, m_selectedProductPath, false,ProductInfo.SelectedProductInfo);
                                }
                                else
                                {
                                    entryInfo.defaultSource = file.Source.Path;
                                }
                                // A path still ending in % is an alias that stayed unresolved
                                // because its dictionary was empty, so no backslash is added to
                                // it.
                                if (!entryInfo.defaultSource.EndsWith("\\") && !entryInfo.defaultSource.EndsWith("%")) entryInfo.defaultSource += "\\";

                                if (!string.IsNullOrEmpty(file.Destination.DefaultPath))
                                {
                                    entryInfo.defaultDest = file.Destination.DefaultPath;
                                    // Resolving the default destination also creates that folder
                                    // when the file asks for CreateDestFolder.
                                    ResolveAliasPath(ref entryInfo.defaultDest, m_currentProductPath, file.CreateDestFolder,ProductInfo.CurrentProductInfo);
                                }
                                else
                                {
                                    entryInfo.defaultDest = file.Destination.Path;
                                }
                                if (!entryInfo.defaultDest.EndsWith("\\") && !entryInfo.defaultDest.EndsWith("%")) entryInfo.defaultDest += "\\";

                                // The default copy/merge option and overwrite flag are taken only
                                // from a file that names an option; otherwise the values from an
                                // earlier file stay.
                                if (!string.IsNullOrEmpty(file.CopyMergeOption))
                                {
                                    entryInfo.defaultCopyMergeOption = file.CopyMergeOption;
                                    entryInfo.defaultOverwrite = file.Overwrite;
                                }
                                isFirstRun = false;
                            }

                            // A missing destination makes the next file capture defaults again; a
                            // file not marked CustomizedPath goes no further, so it gets no
                            // process, while a customized one continues.
                            if (!Common.FileExisted(destFile))
                            {
                                isFirstRun = true;
                                if (!file.CustomizedPath) continue;
                            }
                            // A missing source leaves the process with an empty source; in a
                            // first-found entry the file is skipped instead, so the next file can
                            // be tried.
                            if (!Common.FileExisted(srcFile))
                            {
                                srcFile = string.Empty;
                                if (entry.FirstFound) continue;
                            }
                            // In custom mode no processes are made; the entry keeps only its
                            // defaults and flags.
                            if (!m_isCustom)
                            {
                                // CreateProcess appends the new process to fileProcessList itself
                                // and returns the same object, so the checks below act on the
                                // listed item.
                                FileProcess fileProcess = CreateProcess( copyType,
                                    entry.ProcessType,
                                    file.CopyMergeOption,
                                    srcFile,
                                    destFile,
                                    file.Overwrite,
                                    entry.Recursive,
                                    entry.FirstFound,
                                    entry.IsBackup,
                                    file.OtherOptions,
                                    entryInfo.defaultSource,
                                    entryInfo.defaultDest,
                                    ref fileProcessList);
                                // A merge process for a non-customized file is taken out of the
                                // list again when ValidateContent fails for the source (called
                                // with true) or for the destination (called with false).
                                if (fileProcess != null && fileProcess.CopyMergeOption.Equals("IDS_OPTION_MERGE") && !file.CustomizedPath)
                                {
                                    if (!fileProcess.ValidateContent(srcFile, true) || !fileProcess.ValidateContent(destFile, false))
                                        fileProcessList.Remove(fileProcess);
                                }
                                if (fileProcess != null)
                                {
                                    // A process with a CustomizedExtension starts hidden;
                                    // UpdateProcessWithWdEnvCustomizedPaths makes it visible when
                                    // an environment folder is in use.
                                    fileProcess.CustomizedExtension = file.CustomizedExtension;
                                    fileProcess.Visible = string.IsNullOrEmpty(file.CustomizedExtension) ? true : false;
                                }
                            }

                            // A first-found entry stops at the first file that got past the checks
                            // above; a file left through continue lets the loop try the next one.
                            if (entry.FirstFound) break;
                        }

                        catch
                        {
                        }
                    }
                    // Custom mode leaves every entry unselected whatever the file says.
                    entryInfo.selected = m_isCustom ? false : entry.Selected;
                    entryInfo.processType = entry.ProcessType;
                    entryInfo.processes = fileProcessList;
                    entryInfo.extensions = entry.ExtSupported;
                    entryInfo.name = entry.EntryName;
                    entryInfo.defineInWdEnv = entry.DefineInWdEnv;
                    entryInfo.backup = entry.IsBackup;
                    entryInfo.recursive = entry.Recursive;
                    entryInfo.firstFound = entry.FirstFound;
                    // A second entry with the same name in one group makes Add throw; this is
                    // outside the try, so the exception leaves the method.
                    entryMap.Add(entry.EntryName, entryInfo);

                    // Only entries flagged DefineInWdEnv are registered for the environment
                    // methods.
                    if(entry.DefineInWdEnv)
                        m_rollBackEntryMap.Add(entry.EntryName, entries.EntriesName);
                }

                EntriesInfo entriesInfo = new EntriesInfo();
                // Custom mode leaves every group unselected as well.
                entriesInfo.selected = m_isCustom ? false : entries.Selected;
                entriesInfo.copyType = copyType;
                entriesInfo.entryData = entryMap;
                entriesInfo.name = entries.EntriesName;

                // Group names must be unique within the base version, since Add throws on a
                // repeated key.
                m_entriesMap.Add(entries.EntriesName, entriesInfo);
            }

            //Overwrite settings from the version matching the selected product
            if (defaultVersion.VersionName.Equals(ProductInfo.SelectedProduct, StringComparison.CurrentCultureIgnoreCase)) return;
            else
            {
                Version externalVersion = null;
                // The overlay is the first version whose name matches the selected product; when
                // none matches, the base map stays as built.
                foreach (Version version in m_defaultSettings.Versions)
                {
                    if (version.VersionName.Equals(ProductInfo.SelectedProduct, StringComparison.CurrentCultureIgnoreCase))
                    {
                        externalVersion = version;
                        break;
                    }
                }

                if (externalVersion == null) return;

                foreach (Entries entries in externalVersion.AllEntries)
                {
                    // The same Enum.Parse rule as in the first pass holds, with no try around it.
                    CopyType copyType = (CopyType)Enum.Parse(typeof(CopyType), entries.CopyType);
                    // A group that the first version lacks is added to the map.
                    EntriesInfo entriesInfo;
                    m_entriesMap.TryGetValue(entries.EntriesName, out entriesInfo);

                    if (entriesInfo == null)
                    {
                        entriesInfo = new EntriesInfo();
                        entriesInfo.entryData = new Dictionary<string, EntryInfo>();
                        entriesInfo.name = entries.EntriesName;
                        m_entriesMap.Add(entries.EntriesName, entriesInfo);
                    }

                    // Flags set here replace the base values; fields this pass does not set, such
                    // as recursive, firstFound, createDestFolder and the registry keys, keep what
                    // the first pass gave them.
                    entriesInfo.selected = m_isCustom ? false : entries.Selected;
                    entriesInfo.copyType = copyType;

                    foreach (Entry entry in entries.AllEntry)
                    {
                        EntryInfo entryInfo;
                        entriesInfo.entryData.TryGetValue(entry.EntryName, out entryInfo);
                        // An entry new in the overlay is added to the group, but not to
                        // m_rollBackEntryMap, so the environment methods do not see it.
                        if (entryInfo == null)
                        {
                            entryInfo = new EntryInfo();
                            entryInfo.processes = new ArrayList();
                            entriesInfo.entryData.Add(entry.EntryName, entryInfo);
                        }

                        ArrayList fileProcessList = entryInfo.processes;
                        // As in the first pass, each entry captures its own defaults.
                        isFirstRun = true;

                        entryInfo.selected = m_isCustom ? false : entry.Selected;
                        entryInfo.processType = entry.ProcessType;
                        entryInfo.extensions = entry.ExtSupported;
                        entryInfo.name = entry.EntryName;
                        entryInfo.defineInWdEnv = entry.DefineInWdEnv;
                        entryInfo.backup = entry.IsBackup;

                        if (!m_isCustom)
                        {
                            // In normal mode the base processes are thrown away and rebuilt from
                            // the overlay's files; in custom mode the base list is kept as it is.
                            if (fileProcessList != null) fileProcessList.Clear();

                            foreach (FileInformation file in entry.Files)
                            {
                                // A path with neither an alias nor a "registry:" prefix is reduced
                                // to its directory; aliased and registry paths are resolved only
                                // when the matching dictionary has entries.
                                if (!file.Source.Path.Contains("%") && !file.Source.Path.ToLower(CultureInfo.CurrentCulture).Contains("registry:") )
                                {
                                    file.Source.Path = Common.GetDirectory(file.Source.Path);
                                }
                                else
                                {
                                    if (m_selectedProductPath.Count != 0)
                                        ResolveAliasPath(ref file.Source.Path, m_selectedProductPath, false, ProductInfo.SelectedProductInfo);
                                }

                                if (!file.Destination.Path.Contains("%") && !file.Destination.Path.ToLower(CultureInfo.CurrentCulture).Contains("registry:"))
                                {
                                    file.Destination.Path = Common.GetDirectory(file.Destination.Path);
                                }
                                else
                                {
                                    if (m_currentProductPath.Count != 0)
                                        ResolveAliasPath(ref file.Destination.Path, m_currentProductPath, file.CreateDestFolder, ProductInfo.CurrentProductInfo);
                                }

                                // Unlike the first pass, Filename is always combined here, and no
                                // registry key or CustomizedPath handling takes place.
                                string srcFile = Path.Combine(file.Source.Path, file.Source.Filename);
                                string destFile = Path.Combine(file.Destination.Path, file.Destination.Filename);

                                // Defaults come straight from the resolved paths; DefaultPath
                                // values in the overlay are not read.
                                if (isFirstRun)
                                {
                                    entryInfo.defaultSource = file.Source.Path;
                                    if (!entryInfo.defaultSource.EndsWith("\\")) entryInfo.defaultSource += "\\";

                                    entryInfo.defaultDest = file.Destination.Path;
                                    if (!entryInfo.defaultDest.EndsWith("\\")) entryInfo.defaultDest += "\\";

                                    if (!string.IsNullOrEmpty(file.CopyMergeOption))
                                    {
                                        entryInfo.defaultCopyMergeOption = file.CopyMergeOption;
                                        entryInfo.defaultOverwrite = file.Overwrite;
                                    }
                                    isFirstRun = false;
                                }

                                // Both files must exist, otherwise no process is made and the next
                                // file captures defaults again.
                                if (!Common.FileExisted(destFile) || !Common.FileExisted(srcFile))
                                {
                                    isFirstRun = true;
                                    continue;
                                }

                                // The resolved file paths also serve as default source and
                                // destination, where the first pass passes the entry's default
                                // folders; no content check, Visible or CustomizedExtension step
                                // follows.
                                CreateProcess(copyType,
                                    entry.ProcessType,
                                    file.CopyMergeOption,
                                    srcFile,
                                    destFile,
                                    file.Overwrite,
                                    entry.Recursive,
                                    entry.FirstFound,
                                    entry.IsBackup,
                                    file.OtherOptions,
                                    srcFile,
                                    destFile,
                                    ref fileProcessList);
                                if (entry.FirstFound) break;
                            }
                        }   
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the maps with the aliases used for the important file paths of the selected and the current product
        /// </summary>
        private bool InitializeWdEnvAliasDictionary()
        {
            // Cleared first because the dictionaries are refilled on each initialization and Add
            // would throw on keys already present.
            m_selectedProductPath.Clear();
            m_currentProductPath.Clear();

            // Null when no product is selected; the dictionary then stays empty, and the resolving
            // code skips aliases or leaves them in the path.
            ProductPaths selected = ProductInfo.SelectedProductInfo;
            if (selected != null)
            {
                // Keys are kept upper case because ResolveAliasPath upper-cases the alias it finds
                // before the lookup.
                m_selectedProductPath.Add(@"%DS_DIR%", selected.supportDir); // WD_SUPPORT
                m_selectedProductPath.Add(@"%WD_DIR%", selected.aeDataFolder);
                m_selectedProductPath.Add(@"%PF_DIR%", selected.installDir);
                m_selectedProductPath.Add(@"%SL_DIR%", selected.libraryDir);
            }
            ProductPaths current = ProductInfo.CurrentProductInfo;
            if (current != null)
            {
                m_currentProductPath.Add(@"%DS_DIR%", current.supportDir); // WD_SUPPORT
                m_currentProductPath.Add(@"%WD_DIR%", current.aeDataFolder);
                m_currentProductPath.Add(@"%PF_DIR%", current.installDir);
                m_currentProductPath.Add(@"%SL_DIR%", current.libraryDir);
            }
            // Always returns true.
            return true;
        }


        /// <summary>
        /// Passed in a path with alias strings specified, it'll replace those alias strings with the appropriate values
        /// from the alias dictionary passed in
        /// </summary>
        /// <param name="path">The path containing an alias string</param>
        private void ResolveAliasPath(ref string path, Dictionary<string, string> aliasPathDictionary, bool createDestFolder, ProductPaths productInfo)
        {
            // A null or empty path is left untouched.
            if (string.IsNullOrEmpty(path)) return;

            // Slashes become backslashes only in the working copy; when the method returns before
            // assigning path, the caller's string keeps its own slashes.
            string originalPath = path.Replace("/", "\\");
            string wdEnvKey = string.Empty;

            //Check registry entries first
            string registry = "registry:";
            // The search is case-sensitive and finds the prefix anywhere, but the key is taken
            // from character 9 on, which matches only when the prefix starts the path; for example
            // "registry:Foo" gives the key "Foo".
            int registryIndex = originalPath.IndexOf(registry);
            if(registryIndex > -1)
            {
                wdEnvKey = originalPath.Substring(registry.Length);
                // The registry value gets a trailing backslash; createDestFolder plays no part for
                // registry paths.
                path = ProductInfo.GetRootRegistryValue(productInfo.registryProductRootKey,wdEnvKey,false);
                if (!path.EndsWith("\\")) path = path + "\\";
                return;
            }
            
            //Only deal with the string from the first "%" sign up to the last "%" sign
            int index = originalPath.IndexOf("%");
            string tailPart = string.Empty;
            string headPart = string.Empty;
            if (index > -1)
            {
                // The span runs from the first % to the last % inclusive. For "%WD_DIR%/catalogs"
                // (slash already turned into a backslash) index is 0, the last % is at 7, counter
                // becomes 8 and the head is "%WD_DIR%".
                int counter = originalPath.LastIndexOf("%") + 1;

                counter = counter - index;
                // The last % can never come before the first one, so this guard does not stop a
                // path that has a %.
                if (counter < 0) return;
                
                // The head is upper-cased so that aliases written in any case match the upper-case
                // dictionary keys.
                headPart = originalPath.Substring(index, counter).ToUpper(CultureInfo.CurrentCulture);
                // One character after the closing % is skipped as the separator; in the example
                // counter becomes 9 and the tail is "catalogs". The skipped character is dropped
                // whatever it is.
                counter++;  //Start at the second "\"
                // When nothing follows the alias the tail stays empty and the result is the folder
                // alone.
                if (counter < originalPath.Length)
                {
                    tailPart = originalPath.Substring(counter);
                }
            }
            
            // Without a head or with an empty dictionary the path is returned unchanged, % signs
            // included.
            if (string.IsNullOrEmpty(headPart) || aliasPathDictionary.Count == 0) return;
            
            //selecting the replacement string based on the key
            string resolvedPath = aliasPathDictionary[headPart];
            if (!string.IsNullOrEmpty(resolvedPath))
            {
                if (!resolvedPath.EndsWith("\\")) resolvedPath = resolvedPath + "\\";
                
                // For example C:\Data\ combined with "catalogs" gives C:\Data\catalogs.
                path = Path.Combine(resolvedPath, tailPart);
                // The whole combined path, tail included, is created as a directory when asked and
                // missing.
                if (createDestFolder && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            else path = string.Empty;

            return;
        }

        /// <summary>
        /// Pairs the environment file's folder for each entry defined there with the entry's
        /// default source folder. A group or entry name missing from the map makes the indexer
        /// throw; the catch skips that entry, so it gets no record. A folder equal to the entry's
        /// default is blanked on m_currentWdEnv itself, so IsCustomizedPaths and
        /// GetItemsWithEnvPath do not count it as customized.
        /// </summary>
        private void InitializeWdEnvMap()
        {
            m_wdEnvItemMap.Clear();

            // Go through the new Map with only the affected plugins from WD env file 
            IDictionaryEnumerator envItemEnumerator = m_rollBackEntryMap.GetEnumerator();

            while (envItemEnumerator.MoveNext())
            {
                try
                {
                    string entryName = envItemEnumerator.Key.ToString();

                    EntryInfo entryInfo = m_entriesMap[envItemEnumerator.Value.ToString()].entryData[entryName];

                    if (entryInfo == null) continue;

                    RollBackInfo rollBackInfo = null;

                    // An entry name not listed in the switch is stored with a null RollBackInfo.
                    switch (entryName)
                    {
                        case "IDS_CATALOG_LOOKUP":
                        case "IDS_FOOTPRINT_LOOKUP":
                        case "IDS_SCHEMATIC_LOOKUP":
                        case "IDS_PICKLIST_DATABASE":
                        case "IDS_DINRAIL_LOOKUP":
                        case "IDS_LANGUAGE_DATABASE":
                            // The six catalog-style entries share one CatalogPath, so once the
                            // first of them blanks it, the later ones compare an empty string with
                            // their default and are stored with an empty customized path.
                            if (m_currentWdEnv.CatalogPath.Equals(entryInfo.defaultSource, StringComparison.CurrentCultureIgnoreCase))
                                m_currentWdEnv.CatalogPath = string.Empty;

                            rollBackInfo = new RollBackInfo(m_currentWdEnv.CatalogPath, entryInfo.defaultSource);
                            break;
                        case "IDS_LIBRARIES":
                        case "IDS_INDEPENDENT":
                            if (m_currentWdEnv.WdSlb.Equals(entryInfo.defaultSource, StringComparison.CurrentCultureIgnoreCase))
                                m_currentWdEnv.WdSlb = string.Empty;

                            rollBackInfo = new RollBackInfo(m_currentWdEnv.WdSlb, entryInfo.defaultSource);
                            break;
                        case "IDS_USER_CIRCUITS":
                        case "IDS_USER_CIRCUIT":
                            if (m_currentWdEnv.WdUsercktdir.Equals(entryInfo.defaultSource, StringComparison.CurrentCultureIgnoreCase))
                                m_currentWdEnv.WdUsercktdir = string.Empty;

                            rollBackInfo = new RollBackInfo(m_currentWdEnv.WdUsercktdir, entryInfo.defaultSource);
                            break;
                    }
                    // Keys cannot repeat here, since the map was cleared at the start and the keys
                    // of m_rollBackEntryMap are unique.
                    m_wdEnvItemMap.Add(entryName, rollBackInfo);
                }
                catch (Exception)
                {
                }
            }
        }
        

        /// <summary>
        /// Throws KeyNotFoundException for an entry that has no record; returns null for a recorded
        /// entry outside the switch cases.
        /// </summary>
        public RollBackInfo GetEnvResolvedPath(string key)
        {
            return m_wdEnvItemMap[key];
        }

        /// <summary>
        /// Builds a text list of the display names of entries whose environment folder is
        /// customized. Each name is followed by " ," and the last character is then removed, so
        /// names A and B give "A ,B ".
        /// </summary>
        public string GetItemsWithEnvPath()
        {
            if (m_currentWdEnv == null)
                return string.Empty;

            // Nothing is listed when all three environment folders are empty, including those
            // blanked by InitializeWdEnvMap.
            if (!IsCustomizedPaths())   return string.Empty;
            
            StringBuilder itemsWithEnvPath = new StringBuilder();

            IDictionaryEnumerator envItemEnumerator = m_wdEnvItemMap.GetEnumerator();
            
            while (envItemEnumerator.MoveNext())
            {
                if (envItemEnumerator.Value != null)
                {
                    RollBackInfo rollBackinfo = envItemEnumerator.Value as RollBackInfo;
                    if (rollBackinfo != null && !string.IsNullOrEmpty(rollBackinfo.envCustomizedPath))
                    {
                        // The display name is looked up in the resources by the entry name; when
                        // the key is missing GetString gives null and Append adds nothing, though
                        // the separator is still added.
                        itemsWithEnvPath.Append(Autodesk.Ace.AceMigrationUtil.Properties.Resources.ResourceManager.GetString(envItemEnumerator.Key.ToString()));
                        itemsWithEnvPath.Append(" ,");
                    }
                }
            }
            if (itemsWithEnvPath.Length > 0)
                itemsWithEnvPath = itemsWithEnvPath.Remove(itemsWithEnvPath.Length-1,1); //remove the ',' at the end of string            
            return itemsWithEnvPath.ToString();
        }


        /// <summary>
        /// A helper method that instantiates a FileProcess object</summary>
        private FileProcess CreateProcess(CopyType copyType,
            string processType, 
            string copyMergeOption, 
            string source, 
            string destination, 
            bool overwrite, 
            bool recursive, 
            bool firstFound, 
            bool isBackup,
            string otherOptions,
            string defaultSource,
            string defaultDestination,
            ref ArrayList processes)
        {
            // The same inputs feed the factory, and processType is passed again to choose the
            // FileProcess subclass.
            ProcessFactory processFactory = new ProcessFactory(source,
                destination,
                overwrite,
                processType,
                copyMergeOption,
                copyType,
                recursive,
                isBackup,
                firstFound,
                otherOptions,
                defaultSource,
                defaultDestination);

            if (processFactory == null) return null;

            // Create the processor
            FileProcess process = processFactory.CreateProcessByType(processType);

            if (process == null) return null;

            // Add new process to the list
            processes.Add(process);

            return process;
        }

        /// <summary>
        /// Validate Settings File from opening - .migr as well as can be deserialized
        /// </summary>
        public bool IsValidSettingsFile(string file)
        {
            // A file counts as valid only when it exists, has the extension .migr in any letter
            // case and deserializes to Settings; any exception counts as invalid. Unlike ReadXml
            // there is no fallback to the embedded resource.
            try
            {
                if (string.IsNullOrEmpty(file)) return false;
                if (!Common.FileExisted(file)) return false;

                if (!Path.GetExtension(file).Equals(".migr", StringComparison.CurrentCultureIgnoreCase))
                    return false;

                Settings parsedSetting;
                using (XmlTextReader reader = new XmlTextReader(file))
                {
                    reader.XmlResolver = null;
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    parsedSetting = serializer.Deserialize(reader) as Settings;
                }
                if (parsedSetting != null)
                    return true;
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A helper method to check whether or not the source path passed in is valid
        /// </summary>
        private bool IsValidSourcePath(string path)
        {
            // The path may hold several members separated by semicolons, with empty members
            // removed; each member's directory must exist, and a member without * must also exist
            // as a file. For example "C:\a\*.dwg;C:\b\x.mdb" passes when C:\a exists and
            // C:\b\x.mdb exists. A string of semicolons alone has no members and passes.
            if (string.IsNullOrEmpty(path)) return false;

            // Possible multiple paths are delimited by the semi-colon character, so split it up and check each one each its contents
            string[] members = path.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(string member in members)
            {
                if (!Directory.Exists(Common.GetDirectory(member) )) return false;

                if (!member.Contains("*") && !File.Exists(member)) return false;

            }

            return true;

        }

        /// <summary>
        /// A method to allow users to add new Processes from the Migration Utility UI</summary>
        public bool AddNewProcess(string source, 
            string destination, 
            bool overwrite, 
            string processType, 
            string copyMergeOption, 
            CopyType copyType, 
            bool recursive, 
            bool firstFound,
            string entriesName, 
            string entryName, 
            bool isBackup, 
            string otherOptions,
            string defaultSource,
            string defaultDestination)
        {
            // The process is built in a scratch list first, so a failed creation leaves the map
            // untouched.
            ArrayList fileProcessList = new ArrayList();
            if (CreateProcess(copyType, processType, copyMergeOption,
                source, destination,
                overwrite, recursive,
                firstFound,
                isBackup, otherOptions,
                defaultSource, defaultDestination,
                ref fileProcessList) == null)
                return false;

            // Add the process to the map
            EntriesInfo curEntriesInfo = m_entriesMap[entriesName];
            // Unknown group or entry names make the indexers throw KeyNotFoundException, after the
            // process was created but before it is added.
            EntryInfo curEntryInfo = curEntriesInfo.entryData[entryName];
            if (curEntryInfo == null) return false;
            curEntryInfo.processes.AddRange(fileProcessList);

            return true;
        }

        /// <summary>
        /// Removes a FileProcess entry from the Map</summary>
        /// <param name="entriesName">The Entries name of the selected FileProcess</param>
        /// <param name="entryName">The Entry name of the selected FileProcess</param>
        /// <param name="proc">The deleted FileProcess</param>
        public void RemoveProcessFromMap(string entriesName, string entryName, FileProcess proc)
        {
            // Names must exist in the map or the indexers throw; a process not in the list is
            // ignored by ArrayList.Remove.
            if (string.IsNullOrEmpty(entriesName) || string.IsNullOrEmpty(entryName)) return;

            EntryInfo curEntryInfo = m_entriesMap[entriesName].entryData[entryName];
            
            if (curEntryInfo == null) return;

            curEntryInfo.processes.Remove(proc);
        }

        /// <summary>
        /// Writes the map as one Version named after the selected product, turning folders back
        /// into aliases: destinations through the current product's aliases and sources through the
        /// selected product's, swapped for destinations that equal the environment file's folder.
        /// An entry with no processes, and a process that is null or has illegal characters in its
        /// paths, are written as a file holding only the entry's defaults.
        /// </summary>
        private Settings ExportSettings()
        {
            // The Settings root object
            Settings settings = new Settings();

            // Although we'll only ever have one version, the entire structure including the VersionName node is still necessary
            // It'll allow future expandabilty 
            Version version = new Version();

            // Iterate through the stored Map to save latest options to XML
            IDictionaryEnumerator enumerator = Instance.SettingData.GetEnumerator();
            // The version is named after the selected product, so the file written here is read
            // back as both the base and the matching overlay.
            version.VersionName = ProductInfo.SelectedProduct; 
            version.Selected = true;

            while (enumerator.MoveNext())
            {
                EntriesInfo entriesInfo = enumerator.Value as EntriesInfo;
                if (entriesInfo != null)
                {
                    IDictionaryEnumerator entryEnumerator = entriesInfo.entryData.GetEnumerator();
                    Entries entries = new Entries();
                    entries.EntriesName = entriesInfo.name;
                    entries.CopyType = entriesInfo.copyType.ToString();
                    entries.Selected = entriesInfo.selected;

                    while (entryEnumerator.MoveNext())
                    {
                        Entry entry = new Entry();
                        EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                        if (entryInfo != null)
                        {
                            entry.EntryName = entryInfo.name;
                            entry.ProcessType = entryInfo.processType;
                            entry.Selected = entryInfo.selected;
                            entry.ExtSupported = entryInfo.extensions;
                            entry.IsBackup = entryInfo.backup;
                            entry.FirstFound = entryInfo.firstFound;
                            entry.Recursive = entryInfo.recursive;
                            entry.DefineInWdEnv = entryInfo.defineInWdEnv;

                            //Extra checks for special cases where there is no migration necessary and should not save empty process
                            if (entryInfo.processes.Count < 1)
                            {
                                FileInformation file = new FileInformation();
                                file.CopyMergeOption = entryInfo.defaultCopyMergeOption;
                                file.Overwrite = entryInfo.defaultOverwrite;
                                file.CreateDestFolder = entryInfo.createDestFolder;
                                if (!string.IsNullOrEmpty(entryInfo.defaultDest))
                                {
                                    file.Destination.DefaultPath = this.GetAliasForPath(m_currentProductPath, entryInfo.defaultDest);
                                }
                                if (!string.IsNullOrEmpty(entryInfo.defaultSource))
                                {
                                    file.Source.DefaultPath = this.GetAliasForPath(m_selectedProductPath, entryInfo.defaultSource);
                                }
                                if (!string.IsNullOrEmpty(entryInfo.destinationRegistryKey))
                                {
                                    file.Destination.RegistryKey = entryInfo.destinationRegistryKey;
                                }
                                if (!string.IsNullOrEmpty(entryInfo.sourceRegistryKey))
                                {
                                    file.Source.RegistryKey = entryInfo.sourceRegistryKey;
                                }

                                entry.Files.Add(file);
                            }
                            else
                            {
                                foreach(FileProcess fileProcess in entryInfo.processes)
                                {
                                    FileInformation file = new FileInformation();
                                    // An invalid process starts from the entry defaults; a null
                                    // process or one with illegal characters is written with only
                                    // those defaults, while an invalid process with usable paths
                                    // falls through and its own values overwrite them below.
                                    if (fileProcess == null || !fileProcess.IsValid)
                                    {
                                        file.CopyMergeOption = entryInfo.defaultCopyMergeOption;
                                        file.Overwrite = entryInfo.defaultOverwrite;
                                        file.CreateDestFolder = entryInfo.createDestFolder;
                                        if (!string.IsNullOrEmpty(entryInfo.defaultDest))
                                        {
                                            file.Destination.DefaultPath = this.GetAliasForPath(m_currentProductPath, entryInfo.defaultDest);
                                        }
                                        if (!string.IsNullOrEmpty(entryInfo.defaultSource))
                                        {
                                            file.Source.DefaultPath = this.GetAliasForPath(m_selectedProductPath, entryInfo.defaultSource);
                                        }
                                        if (!string.IsNullOrEmpty(entryInfo.destinationRegistryKey))
                                        {
                                            file.Destination.RegistryKey = entryInfo.destinationRegistryKey;
                                        }
                                        if (!string.IsNullOrEmpty(entryInfo.sourceRegistryKey))
                                        {
                                            file.Source.RegistryKey = entryInfo.sourceRegistryKey;
                                        }

                                        if(fileProcess == null || Common.HasIllegalCharacter(fileProcess.Source) || Common.HasIllegalCharacter(fileProcess.Destination))
                                        {
                                            entry.Files.Add(file);
                                            continue;
                                        }
                                    }

                                    // Only the folder parts are aliased; the file names are
                                    // written separately below.
                                    string desComDir = Common.GetDirectory(fileProcess.Destination);

                                    string origDir = Common.GetDirectory(fileProcess.Source);

                                    file.CopyMergeOption = fileProcess.CopyMergeOption;
                                    file.Overwrite = fileProcess.Overwrite;
                                    file.CreateDestFolder = entryInfo.createDestFolder;
                                    // Empty when no environment file has been read or the entry is
                                    // outside the known names.
                                    string wdEnvPath = GetWdEnvPath(entryInfo.name,m_currentWdEnv);

                                    if (!string.IsNullOrEmpty(fileProcess.CustomizedExtension))
                                    {
                                        file.CustomizedExtension = fileProcess.CustomizedExtension;
                                    }

                                    // A destination equal to the environment folder is marked
                                    // CustomizedPath; its destination is aliased with the selected
                                    // product's folders and its source with the current product's,
                                    // the same way round that InitializeEntriesMap resolves
                                    // CustomizedPath sources.
                                    if (entryInfo.defineInWdEnv && !string.IsNullOrEmpty(desComDir) && desComDir.Equals(wdEnvPath, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        file.Destination.Path = this.GetAliasForPath(m_selectedProductPath, desComDir);
                                        file.Source.Path = this.GetAliasForPath(m_currentProductPath, origDir);
                                        file.CustomizedPath = true;
                                    }
                                    else
                                    {
                                        file.Destination.Path = this.GetAliasForPath(m_currentProductPath, desComDir);
                                        file.Source.Path = this.GetAliasForPath(m_selectedProductPath, origDir);
                                        file.CustomizedPath = false;
                                    }

                                    // GetAliasForPath returns empty only for empty input, so these
                                    // fallbacks apply when a process has no folder part; the
                                    // default folder is written instead.
                                    if (string.IsNullOrEmpty(file.Destination.Path))
                                    {
                                        file.Destination.DefaultPath = this.GetAliasForPath(m_currentProductPath, Common.GetDirectory(fileProcess.DefaultDestination));
                                    }
                                    if (string.IsNullOrEmpty(file.Source.Path))
                                    {
                                        file.Source.DefaultPath = this.GetAliasForPath(m_selectedProductPath, Common.GetDirectory(fileProcess.DefaultSource));
                                    }
                                    if (!string.IsNullOrEmpty(Path.GetFileName(fileProcess.Destination)))
                                    {
                                        file.Destination.Filename = Path.GetFileName(fileProcess.Destination);
                                    }
                                    if (!string.IsNullOrEmpty(Path.GetFileName(fileProcess.Source)))
                                    {
                                        file.Source.Filename = Path.GetFileName(fileProcess.Source);
                                    }

                                    // A registry-keyed side is written with its key and a null
                                    // Path, so the next load reads the folder from the registry
                                    // again.
                                    if (!string.IsNullOrEmpty(entryInfo.destinationRegistryKey))
                                    {
                                        file.Destination.RegistryKey = entryInfo.destinationRegistryKey;
                                        file.Destination.Path = null;
                                    }
                                    if (!string.IsNullOrEmpty(entryInfo.sourceRegistryKey))
                                    {
                                        file.Source.RegistryKey = entryInfo.sourceRegistryKey;
                                        file.Source.Path = null;
                                    }

                                    // Catalog database options are saved as tokens; with all three
                                    // options on the text grows by
                                    // "IDS_OPTION_USER;IDS_OPTION_TEXTVAL;IDS_OPTION_WEBLINK".
                                    DefaultCatalogDBProcess def = fileProcess as DefaultCatalogDBProcess;
                                    if(def != null)
                                    {
                                        file.OtherOptions += def.DbOptions.maintainUserFields ? @"IDS_OPTION_USER;" : "";
                                        file.OtherOptions += def.DbOptions.maintainTextValue ? @"IDS_OPTION_TEXTVAL;" : "";
                                        file.OtherOptions += def.DbOptions.maintainWebLink ? @"IDS_OPTION_WEBLINK" : "";
                                    }
                                    entry.Files.Add(file);
                                }
                            }
                            entries.AllEntry.Add(entry);
                        }
                    }
                    version.AllEntries.Add(entries);
                }
            }

            settings.Versions.Add(version);

            return settings;
        }

        /// <summary>
        /// FileMode.Create replaces any file already at the path.
        /// </summary>
        public void SaveSettingsToFile(string path)
        {
            Settings settings = ExportSettings();

            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            
            FileStream file = new FileStream(path, System.IO.FileMode.Create, FileAccess.Write);
            serializer.Serialize(file, settings);
            file.Close();

        }

        /// <summary>
        /// Reads the environment file and builds the map of its customized paths
        /// </summary>
        public void ResolvePathsBasedOnWdEnv(string fileName) 
        {
            //Open  For reading
            Collection<string> wdEnv = Common.ReadFileInfo(fileName);
            // Common.ReadFileInfo supplies the lines of the file, which the overload below parses
            // together with the file name.
            ResolvePathsBasedOnWdEnv(wdEnv,fileName);
        }

        /// <summary>
        /// Keeps the earlier environment info as previous before parsing the new one; after the
        /// first call previous and current are the same object. Must run after InitializeSettings,
        /// because InitializeWdEnvMap reads m_rollBackEntryMap and the entry defaults, and its
        /// blanking of folders also shows through previous when both are one object.
        /// </summary>
        public void ResolvePathsBasedOnWdEnv(Collection<string> wdEnv, string fileName)
        {
            //Keep old EnvFileInfo for comparson to customization
            m_prevWdEnv = m_currentWdEnv;
            m_currentWdEnv = new EnvFileInfo(wdEnv, fileName);

            InitializeWdEnvMap();

            if (m_prevWdEnv == null) m_prevWdEnv = m_currentWdEnv;
        }

        /// <summary>
        /// Maps an entry name to the folder the environment info gives for it: six catalog-style
        /// entries share CatalogPath, two library entries use WdSlb and two circuit entries use
        /// WdUsercktdir. Any other name, or null info, gives an empty string.
        /// </summary>
        private string GetWdEnvPath(string entryName, EnvFileInfo wdEnvInfo)
        {
            if (wdEnvInfo == null) return string.Empty;
            
            string wdEnvPath = string.Empty;
            switch (entryName)
            {
                case "IDS_CATALOG_LOOKUP":
                case "IDS_FOOTPRINT_LOOKUP":
                case "IDS_SCHEMATIC_LOOKUP":
                case "IDS_PICKLIST_DATABASE":
                case "IDS_DINRAIL_LOOKUP":
                case "IDS_LANGUAGE_DATABASE":
                    wdEnvPath = wdEnvInfo.CatalogPath;
                    break;
                case "IDS_LIBRARIES":
                case "IDS_INDEPENDENT":
                    wdEnvPath = wdEnvInfo.WdSlb;
                    break;
                case "IDS_USER_CIRCUITS":
                case "IDS_USER_CIRCUIT":
                    wdEnvPath = wdEnvInfo.WdUsercktdir;
                    break;
            }
            return wdEnvPath;
        }

        /// <summary>
        /// True only when an environment file has been read and at least one of its three folders
        /// is still non-empty after InitializeWdEnvMap blanked those equal to defaults.
        /// </summary>
        public bool IsCustomizedPaths()
        {
            if(m_currentWdEnv == null)
                return false;

            if (string.IsNullOrEmpty(m_currentWdEnv.CatalogPath) && string.IsNullOrEmpty(m_currentWdEnv.WdSlb) && string.IsNullOrEmpty(m_currentWdEnv.WdUsercktdir))
                return false;

            return true;
        }

        /// <summary>
        /// For each entry with a rollback record, retargets processes whose destination folder is
        /// the default destination or the previous environment folder. When a customized folder
        /// exists, the process reads from the default destination folder and writes to the
        /// customized folder; when none exists, both sides go back to the defaults. With
        /// isFixedPath a side is changed only while it still equals its default.
        /// </summary>
        public void UpdateProcessWithWdEnvCustomizedPaths(bool isFixedPath)
        {
            IDictionaryEnumerator enumerator = m_wdEnvItemMap.GetEnumerator();

            while (enumerator.MoveNext())
            {
                try
                {
                    RollBackInfo rollBackInfo = enumerator.Value as RollBackInfo;
                    // An entry without a rollback record is skipped; the walk goes on with the
                    // next one.
                    if (rollBackInfo == null) continue;

                    string entryName = enumerator.Key.ToString();
                    // An entry missing from m_rollBackEntryMap, or a null process list, throws
                    // here or in the loop; the catch then skips the rest of that entry.
                    string entriesName = m_rollBackEntryMap[entryName];

                    //Should only have a few processes
                    EntryInfo entryInfo = m_entriesMap[entriesName].entryData[entryName];
                    ArrayList processes = GetProcesses(entriesName,entryName);
                    // The previous environment folder lets processes that already point at an
                    // earlier environment file's folder be found too.
                    string defPath = GetWdEnvPath(entryName, m_prevWdEnv);

                    foreach (FileProcess process in processes)
                    {
                        if (process == null || Common.HasIllegalCharacter(process.Source) || Common.HasIllegalCharacter(process.Destination)) continue;

                        string destComDir = Common.GetDirectory(process.Destination); 
                        if ( (!string.IsNullOrEmpty(destComDir) && destComDir.Equals(process.DefaultDestination, StringComparison.CurrentCultureIgnoreCase)) || (!string.IsNullOrEmpty(defPath) && destComDir.Equals(defPath, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            string srcFilename = Path.GetFileName(process.Source);
                            string destFilename = Path.GetFileName(process.Destination);

                            if (!string.IsNullOrEmpty(rollBackInfo.envCustomizedPath)  || rollBackInfo.envCustomizedPath.Contains("%"))
                            {
                                // A copy writes into a folder while a merge writes into a file, so
                                // in the merge case the names cross: the source takes the
                                // destination's file name and the destination takes the source's.
                                if (process.CopyMergeOption.Equals("IDS_OPTION_COPY"))
                                {
                                    // Source is compared with DefaultSource as whole strings, so
                                    // with isFixedPath a source already holding a file name is
                                    // left alone unless the default holds the same one.
                                    if (!isFixedPath || (isFixedPath && process.Source.Equals(process.DefaultSource))) process.Source = Path.Combine(process.DefaultDestination, srcFilename);
                                    if (!isFixedPath || (isFixedPath && process.Destination.Equals(process.DefaultDestination))) process.Destination = rollBackInfo.envCustomizedPath;
                                }
                                else
                                {

                                    if (!isFixedPath || (isFixedPath && process.Source.Equals(process.DefaultSource))) process.Source = Path.Combine(process.DefaultDestination, destFilename);
                                    if (!isFixedPath || (isFixedPath && process.Destination.Equals(process.DefaultDestination))) process.Destination = Path.Combine(rollBackInfo.envCustomizedPath, srcFilename);
                                }

                                // Libraries become an overwriting copy and the independent and
                                // circuit entries a copy that does not overwrite; the branch
                                // without a customized folder sets the opposite overwrite flags.
                                if (entryName.Equals("IDS_LIBRARIES"))
                                {
                                    process.CopyMergeOption = "IDS_OPTION_COPY";
                                    process.Overwrite = true;
                                }
                                else if (entryName.Equals("IDS_INDEPENDENT") || entryName.Equals("IDS_USER_CIRCUIT") || entryName.Equals("IDS_USER_CIRCUITS"))
                                {
                                    process.CopyMergeOption = "IDS_OPTION_COPY";
                                    process.Overwrite = false;
                                }

                                // Using a customized folder unselects the entry when it belongs to
                                // the IDS_MISCELLANEOUS_CONTENT group.
                                if (entriesName.Equals("IDS_MISCELLANEOUS_CONTENT", StringComparison.CurrentCultureIgnoreCase) && entryInfo.selected) entryInfo.selected = false;

                                // The customized extension is shown and added to the entry's list
                                // with a ";" unless the list already contains it, ignoring case.
                                if (!string.IsNullOrEmpty(process.CustomizedExtension))
                                {
                                    process.Visible = true;
                                    if (!entryInfo.extensions.ToLower().Contains(process.CustomizedExtension.ToLower()))
                                    {
                                        entryInfo.extensions = entryInfo.extensions + ";" + process.CustomizedExtension;
                                    }
                                }
                            }
                            else
                            {
                                if (entryName.Equals("IDS_LIBRARIES"))
                                {
                                    process.CopyMergeOption = "IDS_OPTION_COPY";
                                    process.Overwrite = false;
                                }
                                else if (entryName.Equals("IDS_INDEPENDENT") || entryName.Equals("IDS_USER_CIRCUIT") || entryName.Equals("IDS_USER_CIRCUITS"))
                                {
                                    process.CopyMergeOption = "IDS_OPTION_COPY";
                                    process.Overwrite = true;
                                }

                                if (process.CopyMergeOption.Equals("IDS_OPTION_COPY"))
                                {
                                    process.Source = Path.Combine(process.DefaultSource, srcFilename);
                                    process.Destination = process.DefaultDestination;
                                }
                                else
                                {
                                    process.Source = Path.Combine(process.DefaultSource, srcFilename);
                                    process.Destination = Path.Combine(process.DefaultDestination, destFilename);
                                }
                                if (!string.IsNullOrEmpty(process.CustomizedExtension))
                                {
                                    process.Visible = false;
                                    // Replace removes the extension text but not its separator;
                                    // for example "*.dwg;*.xyz" without "*.xyz" becomes "*.dwg;",
                                    // and this branch leaves the trailing ";" in place.
                                    entryInfo.extensions = entryInfo.extensions.Replace(process.CustomizedExtension, "");
                                }
                            }
                        }
                        // Validation runs for each non-null process with legal paths, moved or
                        // not; copies may overwrite an existing destination, merges may not. A
                        // failed check sets IsValid to false, and a passing check does not set it
                        // back to true.
                        bool allowOverWrite = false;
                        if (process.CopyMergeOption.Equals("IDS_OPTION_COPY"))
                        {
                            allowOverWrite = true;                            
                        }
                        
                        if (!Common.ValidateFiles(process.Source, entryInfo.extensions, false) || !Common.ValidateFiles(process.Destination, entryInfo.extensions, allowOverWrite))
                        {
                            process.IsValid = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        
        /// <summary>
        /// Points processes back at their defaults when their destination folder equals the current
        /// environment folder for their entry; entries with no environment folder are skipped. It
        /// uses the same cross-over of file names for merges and the same overwrite flags as the
        /// branch without a customized folder above.
        /// </summary>
        public void UpdateProcessToDefaultPaths()
        {
            if (m_rollBackEntryMap == null || m_rollBackEntryMap.Count == 0) return;

            IDictionaryEnumerator enumerator = m_rollBackEntryMap.GetEnumerator();

            while (enumerator.MoveNext())
            {
                try
                {
                    string entryName = enumerator.Key.ToString();
                    string envPath = GetWdEnvPath(entryName, m_currentWdEnv);
                    if (string.IsNullOrEmpty(envPath)) continue;

                    string entriesName = m_rollBackEntryMap[entryName];
                    ArrayList processes = GetProcesses(entriesName, entryName);
                    EntryInfo entryInfo = m_entriesMap[entriesName].entryData[entryName];
                    foreach (FileProcess process in processes)
                    {
                        if (process == null || string.IsNullOrEmpty(process.Destination) || Common.HasIllegalCharacter(process.Source) || Common.HasIllegalCharacter(process.Destination))
                            continue;
                        
                        // The comparison ignores letter case, so C:\Lib and c:\lib are the same
                        // folder here.
                        if (Common.GetDirectory(process.Destination).Equals(envPath, StringComparison.CurrentCultureIgnoreCase))
                        {
                            string orgFilename = Path.GetFileName(process.Source);
                            string destFilename = Path.GetFileName(process.Destination);

                            if (process.CopyMergeOption.Equals("IDS_OPTION_COPY"))
                            {
                                process.Source = Path.Combine(process.DefaultSource, orgFilename);
                                process.Destination = process.DefaultDestination;
                            }
                            else
                            {
                                // As in the customized branch, a merge's source takes the
                                // destination's file name and its destination takes the source's.
                                process.Source = Path.Combine(process.DefaultSource, destFilename);
                                process.Destination = Path.Combine(process.DefaultDestination, orgFilename);
                            }

                            if (entryName.Equals("IDS_LIBRARIES"))
                            {
                                process.CopyMergeOption = "IDS_OPTION_COPY";
                                process.Overwrite = false;
                            }
                            else if (entryName.Equals("IDS_INDEPENDENT") || entryName.Equals("IDS_USER_CIRCUIT") || entryName.Equals("IDS_USER_CIRCUITS"))
                            {
                                process.CopyMergeOption = "IDS_OPTION_COPY";
                                process.Overwrite = true;
                            }

                            if (!string.IsNullOrEmpty(process.CustomizedExtension))
                            {
                                process.Visible = false;
                                entryInfo.extensions = entryInfo.extensions.Replace(process.CustomizedExtension, "");
                                // One trailing ";" left by Replace is trimmed; for example
                                // "*.dwg;*.xyz" without "*.xyz" gives "*.dwg;" and then "*.dwg".
                                if (entryInfo.extensions.EndsWith(";")) entryInfo.extensions = entryInfo.extensions.Remove(entryInfo.extensions.Length - 1);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the entry's live list, so changes to it change the plan; unknown names make the
        /// indexers throw.
        /// </summary>
        public ArrayList GetProcesses(string entriesName, string entryName)
        {
            EntriesInfo entriesInfo = MigrationSettings.Instance.SettingData[entriesName];
            EntryInfo entryInfo = entriesInfo.entryData[entryName];
            if (entryInfo == null) return null;

            return entryInfo.processes;
        }

        /// <summary>
        /// With all false only selected entries contribute; the returned list is new but holds the
        /// same process objects, in the map's enumeration order.
        /// </summary>
        public ArrayList GetProcesses(string entriesName, bool all)
        {
            ArrayList alProcess = new ArrayList();

            EntriesInfo entriesInfo = MigrationSettings.Instance.SettingData[entriesName];
            IDictionaryEnumerator entryEnumerator = entriesInfo.entryData.GetEnumerator();

            while (entryEnumerator.MoveNext())
            {
                EntryInfo entryInfo = (EntryInfo)entryEnumerator.Value;
                if (entryInfo.processes.Count > 0)
                {
                    if (all || entryInfo.selected)
                    {
                        alProcess.AddRange(entryInfo.processes);
                    }
                }
            }
            return alProcess;
        }

        /// <summary>
        /// Maps a flat index over the processes of a group, counted in the order
        /// GetProcesses(entriesName, true) lists them, to the entry that owns that process. With
        /// entry A holding 2 processes and B holding 3, index 3 gives count 2 after A, then 5 after
        /// B, and 5 &gt;= 4 returns "B". An index past the end gives an empty string.
        /// </summary>
        public string GetEntryName(string entriesName, int index)
        {
            EntriesInfo entriesInfo = MigrationSettings.Instance.SettingData[entriesName];
            IDictionaryEnumerator entryEnumerator = entriesInfo.entryData.GetEnumerator();
            int count = 0;
            while (entryEnumerator.MoveNext())
            {
                EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                if (entryInfo != null && entryInfo.processes.Count > 0)
                {
                    if (count < index + 1) count += entryInfo.processes.Count;
                    
                    if (count >= index + 1)
                    {
                        return entryInfo.name;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Unknown names make the indexers throw instead of returning the empty string.
        /// </summary>
        public string GetExtensions(string entriesName, string entryName)
        {
            EntriesInfo entriesInfo = MigrationSettings.Instance.SettingData[entriesName];
            EntryInfo entryInfo = entriesInfo.entryData[entryName];
            if (entryInfo != null)
            {
                return entryInfo.extensions;
            }
            return string.Empty;
        }

        /// <summary>
        /// Merges the extension lists of the group's entries, adding ";" after each new member; for
        /// example "*.dwg;*.dxf" and "*.dwg" give "*.dwg;*.dxf;". An entry with no extensions
        /// replaces the text gathered so far with "*". The test is a substring check, so a member
        /// contained in one already gathered is not added.
        /// </summary>
        public string GetExtensions(string entriesName)
        {
            EntriesInfo entriesInfo = MigrationSettings.Instance.SettingData[entriesName];
            IDictionaryEnumerator entryEnumerator = entriesInfo.entryData.GetEnumerator();
            string ext = string.Empty;
            while (entryEnumerator.MoveNext())
            {
                EntryInfo entryInfo = (EntryInfo)entryEnumerator.Value;
                if (string.IsNullOrEmpty(entryInfo.extensions))
                {
                    ext = "*";
                }
                else
                {
                    foreach (string member in entryInfo.extensions.Split(';'))
                    {
                        if (!ext.Contains(member)) ext = ext + member + ";";
                    }
                }
            }
            return ext;
        }

        #region Resolve Path
        /// <summary>
        /// Replaces the first dictionary folder found inside path, ignoring case, with its alias
        /// and lower-cases the rest. With %WD_DIR% mapped to C:\Data, "C:\Data\Cat\" becomes
        /// "%WD_DIR%cat\", then a backslash is inserted after the last %, giving "%WD_DIR%\cat\". A
        /// path equal to the folder ends in % and gets no backslash. When several folders match,
        /// the first in the dictionary's enumeration order wins; a path with no match comes back
        /// unchanged, case kept.
        /// </summary>
        public string GetAliasForPath(Dictionary<string, string> productPaths, string path)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;
            IDictionaryEnumerator enumerator = productPaths.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (path.ToLower(CultureInfo.CurrentCulture).Contains(enumerator.Value.ToString().ToLower(CultureInfo.CurrentCulture))
                    && !string.IsNullOrEmpty(enumerator.Value.ToString())
                    && !string.IsNullOrEmpty(enumerator.Key.ToString()))
                {
                    string aliasDir = enumerator.Value.ToString().ToLower(CultureInfo.CurrentUICulture);

                    // A trailing backslash is added to the folder only when the path has one, so
                    // the replacement also removes the separator after the folder.
                    if (path.EndsWith("\\"))
                    {
                        if (!aliasDir.EndsWith("\\"))
                        {
                            aliasDir += "\\";
                        }
                    }

                    path = path.ToLower(CultureInfo.CurrentUICulture).Replace(aliasDir, enumerator.Key.ToString());
                    if (!path.EndsWith("%"))
                    {
                        path = path.Replace("/", "\\");
                        int index = path.LastIndexOf("%");
                        if (index > 0) // should not be the first
                        {
                            path = path.Insert(index + 1, "\\");
                        }
                    }
                    return path;
                }
            }
            return path;
        }
        #endregion

        /// <summary>
        /// A method to traverse and remove from the map all Processes that have Source or Destination 
        /// which are either are empty or otherwise do not exist on the current machine
        /// </summary>
        private void RemoveInValidProcesses()
        {
            IDictionaryEnumerator enumerator = m_entriesMap.GetEnumerator();
            while (enumerator.MoveNext())
            {
                EntriesInfo entriesInfo = enumerator.Value as EntriesInfo;
                if (entriesInfo != null)
                {
                    IDictionaryEnumerator entryEnumerator = entriesInfo.entryData.GetEnumerator();

                    while (entryEnumerator.MoveNext())
                    {
                        EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                        if (entryInfo != null)
                        {
                            ArrayList processList = entryInfo.processes;

                            for (int i = 0; i < processList.Count; i++)
                            {
                                FileProcess process = processList[i] as FileProcess;
                                if (string.IsNullOrEmpty(process.Source) || !Common.FileExisted(process.Source))
                                {
                                    processList.Remove(process);
                                    // Stepping back re-examines the slot the removal shifted the
                                    // next process into, so no process is skipped.
                                    i--;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

}
