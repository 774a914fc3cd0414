namespace Autodesk.Ace.AceMigrationUtil.Properties
{
    /// <summary>
    /// Strongly typed access to the strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Autodesk.Ace.AceMigrationUtil.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string IDS_CATLOG_MERGE_STATUS_TITLE
        {
            get { return ResourceManager.GetString("IDS_CATLOG_MERGE_STATUS_TITLE"); }
        }

        internal static string IDS_CUSTOM
        {
            get { return ResourceManager.GetString("IDS_CUSTOM"); }
        }

        internal static string IDS_FOOTPRINT_MERGE_STATUS_TITLE
        {
            get { return ResourceManager.GetString("IDS_FOOTPRINT_MERGE_STATUS_TITLE"); }
        }

        internal static string IDS_INVALID_PROCESS
        {
            get { return ResourceManager.GetString("IDS_INVALID_PROCESS"); }
        }

        internal static string IDS_LABEL_DONE
        {
            get { return ResourceManager.GetString("IDS_LABEL_DONE"); }
        }

        internal static string IDS_MERGE_ADDED_LINE
        {
            get { return ResourceManager.GetString("IDS_MERGE_ADDED_LINE"); }
        }

        internal static string IDS_MERGE_CHANGED_LINE
        {
            get { return ResourceManager.GetString("IDS_MERGE_CHANGED_LINE"); }
        }

        internal static string IDS_MIGRATION_ITEM
        {
            get { return ResourceManager.GetString("IDS_MIGRATION_ITEM"); }
        }

        internal static string IDS_NO_EXECUTE
        {
            get { return ResourceManager.GetString("IDS_NO_EXECUTE"); }
        }

        internal static string IDS_OPTION_COPY
        {
            get { return ResourceManager.GetString("IDS_OPTION_COPY"); }
        }

        internal static string IDS_OPTION_MERGE
        {
            get { return ResourceManager.GetString("IDS_OPTION_MERGE"); }
        }

        internal static string IDS_OPTION_OVERWRITE
        {
            get { return ResourceManager.GetString("IDS_OPTION_OVERWRITE"); }
        }

        internal static string IDS_PLC_MERGE_STATUS_TITLE
        {
            get { return ResourceManager.GetString("IDS_PLC_MERGE_STATUS_TITLE"); }
        }

        internal static string IDS_PROCESS_DESTINATION
        {
            get { return ResourceManager.GetString("IDS_PROCESS_DESTINATION"); }
        }

        internal static string IDS_PROCESS_SOURCE
        {
            get { return ResourceManager.GetString("IDS_PROCESS_SOURCE"); }
        }

        internal static string IDS_PROCESS_STATUS
        {
            get { return ResourceManager.GetString("IDS_PROCESS_STATUS"); }
        }

        internal static string IDS_SAVE_SETTINGS_FILE
        {
            get { return ResourceManager.GetString("IDS_SAVE_SETTINGS_FILE"); }
        }

        internal static string IDS_USER_ABORT_EXECUTING
        {
            get { return ResourceManager.GetString("IDS_USER_ABORT_EXECUTING"); }
        }
    }
}
