using System;
using System.Collections;
using System.Xml.Serialization;

namespace Autodesk.Ace.AceMigrationUtil
{
    #region Setting Obj for Serialization and Deserialization

    /// <summary>
    /// XmlRoot on this and the nested classes only applies when the type itself is the document
    /// root. When nested, the XmlElement on the parent gives the element name.
    /// </summary>
    [XmlRoot("Settings")]
    public class Settings
    {
        /// <summary>
        /// Each Version element sits directly under Settings with no wrapper element. On saving, an
        /// item of any other type in this list makes XmlSerializer throw.
        /// </summary>
        [XmlElement(Type = typeof(Version), ElementName = "Version")]
        public ArrayList Versions = new ArrayList();
    }

    [XmlRoot("Version")]
    public class Version
    {
        [XmlAttribute("name")]
        public string VersionName;
        
        /// <summary>
        /// A missing attribute keeps the field initializer's value, so unmarked items start
        /// unselected.
        /// </summary>
        [XmlAttribute("selected")]
        public bool Selected = false;

        [XmlElement(Type = typeof(Entries), ElementName = "Entries")]
        public ArrayList AllEntries = new ArrayList();
    }

    [XmlRoot("Entries")]
    public class Entries
    {
        [XmlAttribute("name")]
        public string EntriesName;
        
        [XmlAttribute("selected")]
        public bool Selected = false;
        
        [XmlAttribute("copyType")]
        public string CopyType;

        [XmlElement(Type = typeof(Entry), ElementName = "Entry")]
        public ArrayList AllEntry = new ArrayList();
    }

    [XmlRoot("Entry")]
    public class Entry
    {
        [XmlAttribute("name")]
        public string EntryName;
        
        [XmlAttribute("selected")]
        public bool Selected = false;
        
        [XmlAttribute("processType")]
        public string ProcessType;

        [XmlAttribute("defineInWdEnv")]
        public bool DefineInWdEnv = false;

        [XmlAttribute("extSupported")]
        public string ExtSupported;

        [XmlAttribute("firstFound")]
        public bool FirstFound = false;

        [XmlAttribute("recursive")]
        public bool Recursive = false;

        /// <summary>
        /// The default is true, so an Entry with no backup attribute is backed up.
        /// </summary>
        [XmlAttribute("backup")]
        public bool IsBackup = true;

        [XmlElement(Type = typeof(FileInformation), ElementName = "File")]
        public ArrayList Files = new ArrayList();
    }

    [XmlRoot("File")]
    public class FileInformation
    {
        [XmlAttribute("overwrite")]
        public bool Overwrite = false;
        
        [XmlAttribute("copyMergeOption")]
        public string CopyMergeOption;

        [XmlAttribute("otherOptions")]
        public string OtherOptions;

        [XmlAttribute("createDestFolder")]
        public bool CreateDestFolder = false;

        [XmlAttribute("customizedPath")]
        public bool CustomizedPath = false;

        [XmlAttribute("customizedExtension")]
        public string CustomizedExtension;

        /// <summary>
        /// Starts non-null so an absent Source element still gives an object, with all fields null.
        /// </summary>
        [XmlElement(Type = typeof(Source), ElementName = "Source")]
        public Source Source = new Source();

        [XmlElement(Type = typeof(Destination), ElementName = "Destination")]
        public Destination Destination = new Destination();
    }

    public class Source
    {
        // This store the full source path that will be got from Settings.xml
        [XmlElement("DefaultPath")]
        public string DefaultPath;

        // This store the registry key that will be got from Settings.xml
        [XmlElement("RegistryKey")]
        public string RegistryKey;

        // This store the source path that will be read from registry
        [XmlElement("Path")]
        public string Path;

        // This store the filename that will be read from Settings.xml
        [XmlElement("Filename")] 
        public string Filename;
    }

    public class Destination
    {
        // This store the full destination path that will be got from Settings.xml
        [XmlElement("DefaultPath")]
        public string DefaultPath;

        // This store the registry key that will be got from Settings.xml
        [XmlElement("RegistryKey")]
        public string RegistryKey;

        // This store the destination path that will be read from registry.
        [XmlElement("Path")]
        public string Path;

        // This store the filename that will be read from Settings.xml
        [XmlElement("Filename")]
        public string Filename;
    }

    #endregion
} 
