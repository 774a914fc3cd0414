using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Ace.AceMigrationUtil
{
    #region PreviewDlg

    /// <summary>
    /// The class that preview the merged result.
    /// </summary>
    public partial class PreviewDlg : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PreviewDlg"/> class.
        /// </summary>
        /// <param name="dstFile">The DST file.</param>
        /// <param name="previewText">The preview text.</param>
        public PreviewDlg(string dstFile, Collection<string> previewText)
        {
            InitializeComponent();
            // The window title gets a shortened form of the destination path.
            this.Text += (" " + Common.SquishPath(dstFile, Common.DISPLAY_PATH_LEN, 38, 22));
            SetPreviewTextBox(previewText);
        }

        /// <summary>
        /// Sets the preview text box.
        /// </summary>
        /// <param name="previewText">The preview text.</param>
        private void SetPreviewTextBox(Collection<string> previewText)
        {
            // A null list leaves the box empty.
            if (previewText == null)
            {
                return;
            }

            string displayedText = string.Empty;
            foreach (string text in previewText)
            {
                displayedText = text;
                // SelectionColor set before AppendText colours the text being appended. It is
                // reset to black on every line so a colour never carries over.
                this.previewRichTextBox.SelectionColor = Color.Black;

                if (text.Contains("IDS_MERGE_CHANGED_LINE"))
                {
                    displayedText = text.Replace(" IDS_MERGE_CHANGED_LINE", string.Empty);
                    this.previewRichTextBox.SelectionColor = Color.Red;
                }

                if (text.Contains("IDS_MERGE_ADDED_LINE"))
                {
                    displayedText = displayedText.Replace(" IDS_MERGE_ADDED_LINE", string.Empty);
                    // If a line carries both tags, it is shown in blue, with both tags stripped.
                    this.previewRichTextBox.SelectionColor = Color.Blue;
                }

                // One CRLF-terminated line per entry.
                this.previewRichTextBox.AppendText(string.Format(System.Globalization.CultureInfo.CurrentCulture,
                    "{0}\r\n", displayedText));
            }
        }
    }

    #endregion
}
