using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Runs the external database helper that sits beside this assembly.
    /// </summary>
    public static class DBWrapperProcess
    {
        /// <summary>
        /// File name of the database helper.
        /// </summary>
        public const string HELPERFILENAME = "DBWrapper.exe";

        /// <summary>
        /// Runs the helper with a command line whose fields are separated by two spaces.
        /// </summary>
        /// <param name="commandLine">the command line, handed on whole as one argument</param>
        /// <returns>true when the helper exits with 0</returns>
        public static bool ExecDBMerge(string commandLine)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(
                Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), HELPERFILENAME),
                "\"" + commandLine + "\"");
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            using (Process helper = Process.Start(startInfo))
            {
                helper.WaitForExit();
                return helper.ExitCode == 0;
            }
        }
    }
}
