// Stand-in for the CAD host's managed API: only the members the plug-in calls. The host program
// (stubs/Host) fills HostApplicationServices.Current with its settings.
using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// The running host's registry key and folders.
    /// </summary>
    public class HostApplicationServices
    {
        private static HostApplicationServices m_current = new HostApplicationServices();

        /// <summary>
        /// The services of the running host.
        /// </summary>
        public static HostApplicationServices Current
        {
            get { return m_current; }
            set { m_current = value; }
        }

        /// <summary>
        /// The product's key under the local machine's registry, such as Software\Vendor\Host\R2\P-2:409.
        /// </summary>
        public string RegistryProductRootKey { get; set; }

        /// <summary>
        /// The product's folder for per-machine user data.
        /// </summary>
        public string LocalRootFolder { get; set; }

        /// <summary>
        /// The product's folder for roaming user data.
        /// </summary>
        public string RoamableRootFolder { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>
    /// The host application.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// Shows a help topic. The stand-in has no help viewer, so it names the topic in a message.
        /// </summary>
        public static void InvokeHelp(string helpFile, string topic)
        {
            MessageBox.Show(string.Format("Help file {0}, topic {1}", helpFile, topic), "Help");
        }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Marks a method that the host calls as a command of the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        /// <summary>
        /// The command's name.
        /// </summary>
        public string GlobalName { get; private set; }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// The host's file save dialog, handed on to the Windows Forms one.
    /// </summary>
    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags
        {
            AllowAnyExtension = 1,
        }

        private System.Windows.Forms.SaveFileDialog m_dialog = new System.Windows.Forms.SaveFileDialog();

        /// <param name="title">the dialog's title</param>
        /// <param name="defaultName">a file name, or the folder to start in</param>
        /// <param name="extension">the default extension, without its dot</param>
        /// <param name="dialogName">the name the host keeps the dialog's state under</param>
        /// <param name="flags">options</param>
        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags)
        {
            m_dialog.Title = title;
            m_dialog.DefaultExt = extension;
            m_dialog.Filter = string.Format("*.{0}|*.{0}", extension);
            if ((flags & SaveFileDialogFlags.AllowAnyExtension) != 0)
            {
                m_dialog.Filter += "|*.*|*.*";
            }
            if (System.IO.Directory.Exists(defaultName))
            {
                m_dialog.InitialDirectory = defaultName;
            }
            else
            {
                m_dialog.FileName = defaultName;
            }
        }

        /// <summary>
        /// The chosen file.
        /// </summary>
        public string Filename
        {
            get { return m_dialog.FileName; }
        }

        public DialogResult ShowDialog()
        {
            return m_dialog.ShowDialog();
        }
    }
}
