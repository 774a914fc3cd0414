namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// The class to keep ValueFilter parameters
    /// </summary>
    public class CategorySettings
    {
        /// <summary>
        /// Input StringValue
        /// </summary>
        public string inputStr;

        /// <summary>
        /// Output StringValue
        /// </summary>
        public string outputStr;

        /// <summary>
        /// comboBox SelectedValue
        /// </summary>
        public string comboStr;

        /// <summary>
        /// overwrite file or not
        /// </summary>
        public bool overwrite;

        /// <summary>
        /// Constructor
        /// </summary>
        public CategorySettings()
        {

        }

        /// <summary>
        /// Constructors the specified input STR.
        /// </summary>
        /// <param name="inputStr">The input STR.</param>
        /// <param name="outputStr">The output STR.</param>
        /// <param name="comboStr">The combo STR.</param>
        /// <param name="overwrite">if set to <c>true</c> [overwrite].</param>
        public CategorySettings(string inputStr, string outputStr, string comboStr, bool overwrite)
        {
            this.inputStr = inputStr;
            this.outputStr = outputStr;
            this.comboStr = comboStr;
            this.overwrite = overwrite;
        }

        /// <summary>
        /// The default settings for ValueFilters
        /// </summary>
        private static CategorySettings m_default = new CategorySettings();

        /// <summary>
        /// Initializes the default ValueFilter.
        /// </summary>
        public static void Initialize()
        {
            // Defaults are filled in only while all three strings are still empty. Later calls
            // keep any values that have been set. overwrite is never touched, so it stays false.
            if (string.IsNullOrEmpty(m_default.inputStr)
                && string.IsNullOrEmpty(m_default.outputStr)
                && string.IsNullOrEmpty(m_default.comboStr))
            {
                //set the default value
                m_default.inputStr = NativeMethods.GetDefaultStringFromAppropriateLocale(PlcSettingStrType.IntputStr);
                m_default.outputStr = NativeMethods.GetDefaultStringFromAppropriateLocale(PlcSettingStrType.OutputStr);
                m_default.comboStr = NativeMethods.GetDefaultStringFromAppropriateLocale(PlcSettingStrType.ComboStr);
            }
        }

        /// <summary>
        /// The shared instance itself is returned, not a copy, so changes made through it are seen
        /// everywhere.
        /// </summary>
        public static CategorySettings DefaultCategory
        {
            get
            {
                return m_default;
            }
        }
    }
}
