using System;
using System.IO;
using Autodesk.Ace.AceMigrationUtil.Properties;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Default catalog database process; uses the "-C" switch of the external tool.
    /// </summary>
    public class DefaultCatalogDBProcess : DBProcess
    {
        /// <summary>
        /// Struct-like options; flags stay false unless named in the other-options text.
        /// </summary>
        private DatabaseOptions m_dbOptions;

        /// <summary>
        /// Small Catalog Merge Constructor
        /// </summary>
        /// <param name="source">Source name</param>
        /// <param name="destination">Destination name</param>
        /// <param name="overwrite">Overwrite option</param>
        /// <param name="processType">file type</param>
        /// <param name="copyMergeOption">copyMergeOption </param>
        /// <param name="copyType">copyType </param>
        /// <param name="recursive">recursive search files </param>
        /// <param name="firstFound">If only first found file, need to merge</param>
        /// <param name="isBackup">If need backup</param>
        /// <param name="otherOptions">other operation need to be finished</param>
        /// <param name="defaultSource">default path of source</param>
        /// <param name="defaultDestination">default path of destination</param>
        public DefaultCatalogDBProcess(string source, string destination, bool overwrite, 
                                 string processType, string copyMergeOption,
                                 CopyType copyType, bool recursive, bool firstFound, bool isBackup,
                                 string otherOptions, string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption,
                    copyType, recursive, firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
            // otherOptions must not be null here, or Contains throws.
            SetDBOptions(otherOptions);
        }

        /// <summary>
        ///  Get or Set Dbfile option
        /// </summary>
        public DatabaseOptions DbOptions
        {
            get
            {
                return m_dbOptions;
            }
            set
            {
                m_dbOptions = value;
            }
        }

        // Get and set Database parameters information
        private void SetDBOptions(string dbOptions)
        {
            // Matched by substring of resource key names, not localized text.
            if (dbOptions.Contains("IDS_OPTION_USER"))
            {
                m_dbOptions.maintainUserFields = true;
            }

            if (dbOptions.Contains("IDS_OPTION_TEXTVAL"))
            {
                m_dbOptions.maintainTextValue = true;
            }

            if (dbOptions.Contains("IDS_OPTION_WEBLINK"))
            {
                m_dbOptions.maintainWebLink = true;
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
                        // A read-only destination passes without running the tool, as Merge skips
                        // it too.
                        return true;
                    }
                }

                // execute valid app
                // Fields are separated by two spaces, so a path holding single spaces stays one field.
                string strCmd = "ValidateDB  -C  " + file + "  " + isSource.ToString();
                return DBWrapperProcess.ExecDBMerge(strCmd);

            }
            catch (Exception e)
            {
                // The message is kept for the caller to show.
                ErrMsg = e.Message;
                return false;
            }
        }


        /// <summary>
        /// Merge Default Cagtalog Database
        /// </summary>
        /// <returns>Success or Fail</returns>
        public override bool Merge()
        {
            // return true if destination is read only
            if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // A read-only destination counts as success and is not merged or backed up.
                return true;
            }

            // execute merge app
            bool sucess = false;
            // Order matters to the tool: title, source, destination, overwrite, then user fields,
            // text value and web link flags.
            string strCmd = "MergeDatabase  -C  " + Resources.IDS_CATLOG_MERGE_STATUS_TITLE + "  " +
                            Source + "  " + Destination + "  " + Overwrite.ToString() + "  " + DbOptions.maintainUserFields.ToString() + "  " + 
                            DbOptions.maintainTextValue.ToString() + "  " + DbOptions.maintainWebLink.ToString();
            sucess = DBWrapperProcess.ExecDBMerge(strCmd);

            // The backup path is set after the merge, whatever its result.
            BackupPath = GetBackupFilePath(Destination);

            return sucess;
        }
    }
}
