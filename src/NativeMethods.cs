using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.Ace.AceMigrationUtil.Properties;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Platform calls and locale defaults.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Gets the path of a special folder named by its CSIDL value.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        internal static extern int SHGetFolderPath(int hwndOwner, int nFolder, int hToken, int dwFlags, StringBuilder pszPath);

        /// <summary>
        /// Gets the default PLC category string of the given kind in the current UI culture.
        /// </summary>
        /// <param name="type">which string of the category settings</param>
        /// <returns>the default string</returns>
        internal static string GetDefaultStringFromAppropriateLocale(PlcSettingStrType type)
        {
            string name = "IDS_PLC_DEFAULT_COMBO";
            if (type == PlcSettingStrType.IntputStr)
            {
                name = "IDS_PLC_DEFAULT_INPUT";
            }
            else if (type == PlcSettingStrType.OutputStr)
            {
                name = "IDS_PLC_DEFAULT_OUTPUT";
            }
            return Resources.ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }
    }
}
