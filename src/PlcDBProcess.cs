using System;
using System.IO;
using Autodesk.Ace.AceMigrationUtil.Properties;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// PLC database process; validation and merging run through the external tool with the "-P"
    /// switch.
    /// </summary>
    public class PlcDBProcess : DBProcess {
        // properties for category setting following
        private CategorySettings m_catSettings;


        /// <summary>
        /// PLC Database Merge Constructor
        /// </summary>
        /// <param name="source">Source name</param>
        /// <param name="destination">Destination name</param>
        /// <param name="overwrite">Overwrite option</param>
        /// <param name="processType">Processes need to include</param>
        /// <param name="copyMergeOption">copyMergeOption </param>
        /// <param name="copyType">copyType </param>
        /// <param name="recursive">recursive search files </param>
        /// <param name="firstFound">If only first found file, need to merge</param>
        /// <param name="isBackup">If need backup</param>
        /// <param name="otherOptions">other operation need to be finished</param>
        /// <param name="defaultSource">default path of source</param>
        /// <param name="defaultDestination">default path of destination</param>
        public PlcDBProcess(string source, string destination, bool overwrite, 
                                 string processType, string copyMergeOption,
                                 CopyType copyType, bool recursive, bool firstFound, bool isBackup,
                                 string otherOptions, string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption,
                    copyType, recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
            // The copy type is always forced to category merge, whatever the caller passed.
            m_copyType = CopyType.CategoryMerge;
            // Settings start at the default category; Initialize fills the shared defaults.
            m_catSettings = CategorySettings.DefaultCategory;

            // default values for category settings
            CategorySettings.Initialize();
        }

        /// <summary>
        /// Get or Set plc merge option type
        /// </summary>
        public CategorySettings CatSettings
        {
            get
            {
                return m_catSettings;
            }
            set
            {
                m_catSettings = value;
            }
        }

        /// <summary>
        /// Validate the Category file is valid or not
        /// </summary>
        /// <param name="file">File name the validate</param>
        /// <param name="isSource">whether is validteing source or not </param>
        /// <returns>Success or Fail</returns>
        public override bool ValidateContent(string file, bool isSource)
        {
            try
            {
                // return false if the file does not exist 
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    // A missing file fails validation for both source and destination.
                    return false;
                }

                if (!isSource)
                {
                    // return true if destination is read only
                    if ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // A read-only destination is accepted without running the tool, matching
                        // Merge, which skips it.
                        return true;
                    }
                }

                // execute valid app
                // Fields are separated by two spaces, so a path holding single spaces stays one
                // field.
                string strCmd = "ValidateDB  -P  " + file + "  " + isSource.ToString();
                return DBWrapperProcess.ExecDBMerge(strCmd);

            }
            catch (Exception e)
            {
                // The message is kept for the caller instead of rethrowing.
                ErrMsg = e.Message;
                return false;
            }
        }


        /// <summary>
        /// Merge Plc Database
        /// </summary>
        /// <returns>Success or Fail</returns>
        public override bool Merge()
        {
            // return true if destination is read only
            if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // A read-only destination is reported as success and left untouched; no backup
                // path is set.
                return true;
            }
            
            // execute merge app
            bool sucess = false;
            // Argument order is fixed by the merge tool: title, source, destination, overwrite,
            // three false flags, then the category settings.
            string strCmd = "MergeDatabase  -P  " + Resources.IDS_PLC_MERGE_STATUS_TITLE + "  " +
                            Source + "  " + Destination + "  " + Overwrite.ToString() + 
                            "  false  false  false  " + m_catSettings.inputStr + "  " + m_catSettings.outputStr + 
                            "  " + m_catSettings.comboStr + "  " + m_catSettings.overwrite.ToString();

            sucess = DBWrapperProcess.ExecDBMerge(strCmd);

            // The backup path is recorded after the tool runs, even when it fails.
            BackupPath = GetBackupFilePath(Destination);

            return sucess;
        }
    }
}
