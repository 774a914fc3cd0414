/*
 * Read-only dialog that summarizes the migration currently held in MigrationSettings.Instance.
 * Construction first lays out the controls, then walks the selected entry groups, their selected
 * entries and each entry's valid, visible processes. For each group it writes one bold header, and
 * for each process a status line, a source line and a destination line. As a side effect, building
 * the text rewrites the Status of each listed process. Save As writes the shared settings to a
 * file the user picks, and F1 and Escape are routed to the help and cancel handlers.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Autodesk.Ace.AceMigrationUtil.Properties;
using Autodesk.Ace.Controls;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using SaveFileDialog = Autodesk.AutoCAD.Windows.SaveFileDialog;

#endregion

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// This dialog is used by migration dialog to show the review information from main dialog.
    /// </summary>
    public class ReviewDlg : Form
    {
        #region Private members

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose skips it.
        /// </summary>
        private IContainer components;

        private Label tipLabel;
        private Button saveAsButton;
        private Button okButton;
        private Button cancelButton;
        private Button helpButton;
        private RichTextBox reviewTextBox;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Text, size and position of each control come from the form's resources under the
        /// control's name, with "$this" keyed to the form itself.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReviewDlg));
            this.tipLabel = new System.Windows.Forms.Label();
            this.saveAsButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.reviewTextBox = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // tipLabel
            // 
            resources.ApplyResources(this.tipLabel, "tipLabel");
            this.tipLabel.Name = "tipLabel";
            // 
            // saveAsButton
            // 
            resources.ApplyResources(this.saveAsButton, "saveAsButton");
            this.saveAsButton.Name = "saveAsButton";
            this.saveAsButton.UseVisualStyleBackColor = true;
            this.saveAsButton.Click += new System.EventHandler(this.saveAsButton_Click);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // reviewTextBox
            // 
            resources.ApplyResources(this.reviewTextBox, "reviewTextBox");
            this.reviewTextBox.Name = "reviewTextBox";
            this.reviewTextBox.ReadOnly = true;
            // 
            // ReviewDlg
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.reviewTextBox);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.saveAsButton);
            this.Controls.Add(this.tipLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReviewDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Initializes ReviewDlg.
        /// </summary>
        public ReviewDlg()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes into reviewTextBox.
            InitTextBoxValue();
        }

        /// <summary>
        /// Initializes review textbox value.
        /// </summary>
        private void InitTextBoxValue()
        {
            // Groups appear in the order this dictionary enumerates them.
            IDictionaryEnumerator entriesEnumerator = MigrationSettings.Instance.SettingData.GetEnumerator();

            while (entriesEnumerator.MoveNext())
            {
                EntriesInfo entries = entriesEnumerator.Value as EntriesInfo;
                // Values that are not EntriesInfo are skipped, as are unselected groups.
                if (null == entries || !entries.selected)
                {
                    continue;
                }

                // The header is written lazily, so a group whose processes are all skipped leaves
                // no header at all.
                bool isFirst = true;
                IDictionaryEnumerator entryEnumerator = entries.entryData.GetEnumerator();
                while (entryEnumerator.MoveNext())
                {
                    EntryInfo entry = entryEnumerator.Value as EntryInfo;
                    if (null == entry || !entry.selected || entry.processes.Count == 0)
                    {
                        continue;
                    }

                    foreach (FileProcess process in entry.processes)
                    {
                        if (null == process || !process.IsValid || !process.Visible)
                        {
                            continue;
                        }

                        if (isFirst)
                        {
                            string migrationItem = string.Format(CultureInfo.CurrentCulture,
                                Resources.IDS_MIGRATION_ITEM, Common.GetElementName(entries.name));
                            // SelectionFont applies to text appended after it, which is why it is
                            // set before the header and reset right after.
                            reviewTextBox.SelectionFont = new Font(reviewTextBox.Font.FontFamily, 
                                reviewTextBox.Font.Size, FontStyle.Bold);
                            reviewTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                "{0}\r\n\r\n", migrationItem));
                            // Back to the box's own font for the process lines that follow.
                            reviewTextBox.SelectionFont = reviewTextBox.Font;
                            isFirst = false;
                        }

                        // Status is rebuilt on each pass. For example, "IDS_OPTION_COPY" with
                        // Overwrite true gives the copy text, then " / ", then the overwrite text.
                        // Any other non-null option counts as merge, and a null option throws
                        // here.
                        process.Status = string.Empty;
                        if (process.CopyMergeOption.Equals("IDS_OPTION_COPY"))
                        {
                            process.Status = Resources.IDS_OPTION_COPY;
                        }
                        else
                        {
                            process.Status = Resources.IDS_OPTION_MERGE;
                        }
                        if (process.Overwrite)
                        {
                            process.Status += " / " + Resources.IDS_OPTION_OVERWRITE;
                        }

                        string processStatus = string.Format(CultureInfo.CurrentCulture,
                            Resources.IDS_PROCESS_STATUS, process.Status);
                        reviewTextBox.AppendText(string.Format(CultureInfo.CurrentCulture, "{0}\r\n",
                            processStatus));

                        string source = string.Format(CultureInfo.CurrentCulture, Resources.IDS_PROCESS_SOURCE,
                            process.Source);
                        // Each process block ends with a blank line after its destination line.
                        reviewTextBox.AppendText(string.Format(CultureInfo.CurrentCulture, "{0}\r\n",
                            source));

                        string destination = string.Format(CultureInfo.CurrentCulture,
                            Resources.IDS_PROCESS_DESTINATION, process.Destination);
                        reviewTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                            "{0}\r\n\r\n", destination));
                    }
                }
            }

        }

        /// <summary>
        /// Canel click handler.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The button also carries DialogResult.Cancel, so the dialog reports Cancel to whoever
            // showed it.
            this.Close();
        }

        /// <summary>
        /// Save as click handler.
        /// </summary>
        private void saveAsButton_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog.SaveFileDialogFlags optFlags = SaveFileDialog.SaveFileDialogFlags.AllowAnyExtension;
                // Opens in the product's user folder with "migr" as the default extension.
                SaveFileDialog saveFileDlg = new SaveFileDialog(Resources.IDS_SAVE_SETTINGS_FILE,
                    ProductInfo.CurrentProductInfo.userDir, "migr", string.Empty, optFlags);
                // The file is written only when the user confirms the dialog.
                if (DialogResult.OK == saveFileDlg.ShowDialog())
                {
                    MigrationSettings.Instance.SaveSettingsToFile(saveFileDlg.Filename);
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the dialog or from saving, is shown in a message instead of
                // escaping the handler.
                TaskDlg.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>
        /// Help click handler. Invokes help here.
        /// </summary>
        private void helpButton_Click(object sender, EventArgs e)
        {
            Application.InvokeHelp(Common.ACEHELPFILENAME, "migration_review_dialog");
        }

        /// <summary>
        /// Keyboard accelerator handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            // Win32 message codes for key down and for system key down, the latter being Alt
            // combinations and F10.
            const int WM_KEYDOWN = 0x100;
            const int WM_SYSKEYDOWN = 0x104;

            if ((m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN))
            {
                if (k == Keys.F1)
                {
                    helpButton_Click(this, EventArgs.Empty);
                    // Returning true marks the key as handled, so the form does no further
                    // processing of it.
                    return true;
                }

                if (k == Keys.Escape)
                {
                    cancelButton_Click(this, EventArgs.Empty);
                    return true;
                }
            }

            // Other keys go to the base class, so Enter still triggers the AcceptButton.
            return base.ProcessCmdKey(ref m, k);
        }
    }
}
