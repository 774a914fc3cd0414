/*
 * Holds a fixed set of migration options and, on request, builds a FileProcess subtype chosen by a
 * type name, handing it those options through reflection. The twelve values are captured once by
 * the constructor. CreateProcessByType can then be called any number of times, and each call
 * builds a new process object from the same stored values. If the named type cannot be created as
 * a FileProcess, the call falls back to the base FileProcess.
 */
using System.Reflection;

namespace Autodesk.Ace.AceMigrationUtil
{
    public class ProcessFactory 
    {
        /// <summary>
        /// Set only in the constructor and never changed, so every process this factory builds gets
        /// identical values.
        /// </summary>
        private string m_source;
        private string m_destination;
        private string m_processType;
        private string m_option;
        private bool m_overwrite;
        private bool m_recursive;
        private bool m_firstFound;
        private CopyType m_copyType;
        private bool m_isBackup;
        private string m_otherOptions;
        private string m_defaultSource;
        private string m_defaultDestination;


        /// <summary>
        /// Stores each argument as given, with no validation, so null strings reach the created
        /// processes unchanged.
        /// </summary>
        public ProcessFactory(string source, string destination, bool overwrite, string processType, string copyMergeOption,
            CopyType copyType, bool recursive, bool isBackup, bool firstFound, string otherOptions, string defaultSource, string defaultDestination)
        {
            this.m_source = source;
            this.m_destination = destination;
            this.m_overwrite = overwrite;
            this.m_processType = processType; 
            this.m_option = copyMergeOption;
            this.m_copyType = copyType;
            this.m_recursive = recursive;
            this.m_firstFound = firstFound;
            this.m_isBackup = isBackup;
            this.m_otherOptions = otherOptions;
            this.m_defaultSource = defaultSource;
            this.m_defaultDestination = defaultDestination;
        }

        // Create specific migration file process instance by type name with the stored values, falling back to FileProcess
        public FileProcess CreateProcessByType(string name)
        {
            // The name is resolved only inside the executing assembly's namespace: for name "X",
            // the type looked up is "Autodesk.Ace.AceMigrationUtil.X".
            string fullName = string.Format("Autodesk.Ace.AceMigrationUtil.{0}", name);

            // Passed positionally, so this array's order and types must match a constructor on the
            // target type.
            object[] arguments = new object[]{ this.m_source,
                                             this.m_destination,
                                             this.m_overwrite,
                                             this.m_processType,
                                             this.m_option,
                                             this.m_copyType,
                                             this.m_recursive,
                                             this.m_firstFound,
                                             this.m_isBackup,
                                             this.m_otherOptions,
                                             this.m_defaultSource,
                                             this.m_defaultDestination};

            Assembly assembly = Assembly.GetExecutingAssembly();
            // The lookup ignores case. CreateInstance yields null when no such type exists, and
            // the "as" cast yields null when the created object is not a FileProcess.
            FileProcess process = assembly.CreateInstance(fullName, true,
                BindingFlags.CreateInstance, null, arguments, null, null) as FileProcess;
            // In either null case, the same arguments are used to build the plain FileProcess
            // instead.
            if (null == process)
            {
                process = assembly.CreateInstance("Autodesk.Ace.AceMigrationUtil.FileProcess", true,
                    BindingFlags.CreateInstance, null, arguments, null, null) as FileProcess;
            }
            return process;
        }
    }
}
