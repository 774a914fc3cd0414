// Stand-in for the controls library's task dialog: only the members the plug-in calls, on
// Windows Forms message boxes.
using System.Windows.Forms;

namespace Autodesk.Ace.Controls
{
    /// <summary>
    /// Messages and questions shown to the user.
    /// </summary>
    public static class TaskDlg
    {
        /// <summary>
        /// Shows a message.
        /// </summary>
        public static void ShowDialog(IWin32Window owner, string message)
        {
            MessageBox.Show(owner, message);
        }

        /// <summary>
        /// Asks the question named by the id with Yes and No.
        /// </summary>
        /// <returns>the number of the button pressed: 6 for Yes, 7 for No</returns>
        public static int Show(IWin32Window owner, string id)
        {
            return (int)MessageBox.Show(owner, id + "?", id, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
