using System;
using System.Collections.ObjectModel;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Provides a friendly interface to accessing all related paths in environment settings.
    /// </summary>
    public sealed class EnvFileInfo
    {
        /// <summary>
        /// Path to catalog file (*.al).
        /// </summary>
        private string m_wdCat = string.Empty;
        /// <summary>
        /// Path to schematic symbol library file (*.slb).
        /// </summary>
        private string m_wdSlb = string.Empty;
        /// <summary>
        /// Path to workspace directory.
        /// </summary>
        private string m_wdUsercktdir = string.Empty;
        /// <summary>
        /// Path to current handled file.
        /// </summary>
        private string m_wdEnvFile = string.Empty;

        /// <summary>
        /// Initializes a new instance of the EnvFileInfo class.
        /// </summary>
        /// <param name="srcFile">The env file to access.</param>
        public EnvFileInfo(Collection<string> srcFile, string srcFileName)
        {
            //Store current file name.
            m_wdEnvFile = srcFileName;
            // The file name is stored before parsing, so it is set even if parsing throws.
            ExtractPaths(srcFile);
        }

        /// <summary>
        /// The path to catalog file.
        /// </summary>
        public string CatalogPath
        {
            get
            {
                return m_wdCat;
            }

            set
            {
                m_wdCat = value;
            }
        }

        /// <summary>
        /// The path to symbol library file.
        /// </summary>
        public string WdSlb
        {
            get
            {
                return m_wdSlb;
            }

            set
            {
                m_wdSlb = value;
            }
        }

        /// <summary>
        /// The path to workspace directory.
        /// </summary>
        public string WdUsercktdir
        {
            get
            {
                return m_wdUsercktdir;
            }

            set
            {
                m_wdUsercktdir = value;
            }
        }

        /// <summary>
        /// The object file name.
        /// </summary>
        public string WdEnvFile
        {
            get
            {
                return m_wdEnvFile;
            }

            set
            {
                m_wdEnvFile = value;
            }
        }

        /// <summary>
        /// Reads all options, and extract needed file path.
        /// </summary>
        /// <param name="srcFile">The path to the option file.</param>
        private void ExtractPaths(Collection<string> srcFile)
        {
            for (int i = 0; i < srcFile.Count; i++)
            {
                string content = srcFile[i];
                // ignor comments
                if (content.StartsWith("* ") || content.StartsWith("**") || content.Equals("*") || content.Length == 0)
                {
                    // These are the same comment rules as WdEnvProcess.IsComment.
                    continue;
                }

                // split to get parameter
                string[] contents = content.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Keys match case-sensitively. Because of RemoveEmptyEntries, "WD_CAT,,x" yields
                // "x" as the value, and "WD_CAT," an empty one.
                string value = contents.Length > 1 ? contents[1] : string.Empty;
                switch (contents[0])
                {
                    case "WD_CAT":
                        SetFilePath(value, ref m_wdCat);
                        break;
                    case "WD_USERCKTDIR":
                        SetFilePath(value, ref m_wdUsercktdir);
                        break;
                    case "WD_SLB":
                        SetFilePath(value, ref m_wdSlb);
                        break;
                }
            }
        }

        /// <summary>
        /// Get all paths in env file.
        /// </summary>
        /// <param name="path">Path in env file.</param>
        /// <param name="result">The absolute path.</param>
        private void SetFilePath(string path, ref string result)
        {
            // Assume there is path found.
            result = string.Empty;
            // The result is cleared first, so an empty value leaves an empty path.
            if (GetEnvValue(path, ref result))
            {
                return;
            }
        }

        /// <summary>
        /// Checks whether the environment setting is valid or not.
        /// </summary>
        /// <param name="path">Env setting to check.</param>
        /// <param name="envPath">If env setting isn't valid, it returns "".</param>
        /// <returns>Return True if this env setting is valid.</returns>
        private bool GetEnvValue(string path, ref string envPath)
        {
            // Get valid path but need to make sure current option is product env path or not.

            path = path.Replace("/", "\\");
            // Forward slashes are turned into backslashes before the value is checked or combined.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            string productPath = string.Empty;
            int index = path.IndexOf("%");

            // if index > -1, indicating user defined path
            // For example: %Cadence%\asddfs
            if (index > -1)
            {
                int lastIndex = path.LastIndexOf("%");
                // For "%ABC%\lib": index 0, lastIndex 4, envKey "%ABC%", and the remainder "lib",
                // with the separator after the closing '%' skipped. "%ABC%" alone leaves "".
                string envKey = path.Substring(index, lastIndex - index + 1);
                string remainder = path.Substring(lastIndex + 1).TrimStart('\\');

                // get product path and remove variables from path
                if (MigrationSettings.Instance.SelectedProductPaths.TryGetValue(envKey, out productPath))
                {
                    // Only paths built from a product variable are lower-cased. A variable with no
                    // selected product path, such as a user's own, stays in the path as written.
                    path = System.IO.Path.Combine(productPath, remainder).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                }
            }

            envPath = path;

            // Make sure there is ending "\"
            if (!envPath.EndsWith("\\"))
            {
                // Every returned path ends with a backslash, so callers can append a file name
                // directly.
                envPath += "\\";
            }
            return true;
        }
    }
}
