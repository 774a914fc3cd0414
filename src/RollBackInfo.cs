/*
 * Pairs two path strings, a customized environment path and an install default path, which the
 * constructor sets together and exposes as public fields.
 */
namespace Autodesk.Ace.AceMigrationUtil
{
    public class RollBackInfo
    {
        public RollBackInfo(string envPath, string installPath)
        {
            // Both paths are stored exactly as given, with no null, empty or existence check.
            envCustomizedPath = envPath;
            defaultPath = installPath;
        }
        /// <summary>
        /// XXX/acetcm/enu/current/Env/CustomEnv
        /// </summary>
        public string envCustomizedPath;
        /// <summary>
        /// /users/username/acetcm/enu/current/Env/Default
        /// </summary>
        public string defaultPath;
    }

}
