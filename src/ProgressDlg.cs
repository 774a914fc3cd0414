/*
 * Shows one row of labels for each selected migration group that has at least one valid, visible
 * process, and updates that row as work goes on. The constructor builds the rows from
 * MigrationSettings before the form appears. When the form is shown, it hands UpdateProgressStatus
 * to a ProgressBar as a callback and opens that bar modally over itself. The callback finds a row
 * by group name in m_migrationLabelTable, where each name maps to a two-label list: the status
 * label first and the hidden done label second.
 */
using System;
using System.Windows.Forms;
using Autodesk.Ace.Controls;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Ace.AceMigrationUtil
{
    public partial class ProgressDlg : Form
    {
        private ProgressBar progressBar = new ProgressBar();

        public ProgressDlg()
        {
            InitializeComponent();
            // Fills m_migrationLabelTable, which UpdateProgressStatus reads, so this must run
            // before the form is shown.
            InitMigrationItems();
        }

        private void ProgressDlg_Shown(object sender, EventArgs e)
        {
            // The callback is set before ShowDialog because the modal call blocks until the
            // progress dialog closes.
            progressBar.m_UpdateStatus = new ProgressBar.UpdateLabelStatus(this.UpdateProgressStatus);
            progressBar.ShowDialog(this);
        }

        /// <summary>
        /// Create Label for each item to be migrated.
        /// </summary>
        private void InitMigrationItems()
        {
            m_migrationLabelTable = new Hashtable();
            // Rows start at y = 20 and move down 25 per row, so the third row sits at 70.
            int labelTop = 20;
            Label statusLabel = null;
            Label doneLabel = null;
            List<Label> labelList = null;
            IDictionaryEnumerator entriesEnumerator = MigrationSettings.Instance.SettingData.GetEnumerator();
            while (entriesEnumerator.MoveNext())
            {
                EntriesInfo entriesInfo = entriesEnumerator.Value as EntriesInfo;
                if (entriesInfo != null && entriesInfo.selected)
                {
                    int processCount = 0;
                    IDictionaryEnumerator entryEnumerator = entriesInfo.entryData.GetEnumerator();
                    while (entryEnumerator.MoveNext())
                    {
                        EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                        if (entryInfo != null 
                            && entryInfo.selected
                            && entryInfo.processes.Count > 0)
                        {
                            foreach (FileProcess fileProcess in entryInfo.processes)
                            {
                                // Only non-null, valid, visible processes count toward the total
                                // shown as the denominator.
                                if (fileProcess != null && fileProcess.IsValid && fileProcess.Visible)
                                    processCount++;
                            }
                        }
                    }

                    // A group with no countable processes gets no row and no table entry.
                    if (processCount > 0)
                    {
                        statusLabel = new Label();
                        // For example, a group with 4 countable processes starts as "Name (0/4)".
                        statusLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} (0/{1})", Common.GetElementName(entriesInfo.name), processCount);
                        statusLabel.Left = 20;
                        statusLabel.Top = labelTop;
                        statusLabel.Width = 275;
                        statusLabel.AutoEllipsis = true;

                        doneLabel = new Label();
                        doneLabel.Text = Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_LABEL_DONE;
                        // The status label spans x = 20 to 295, so the done label at 300 sits just
                        // to its right on the same row.
                        doneLabel.Left = 300;
                        doneLabel.Top = statusLabel.Top;
                        doneLabel.Visible = false;


                        labelList = new List<Label>();
                        labelList.Add(statusLabel);
                        labelList.Add(doneLabel);

                        // Hashtable.Add throws if two groups share the same name.
                        m_migrationLabelTable.Add(entriesInfo.name, labelList);
                        this.Controls.Add(statusLabel);
                        this.Controls.Add(doneLabel);

                        labelTop += 25;
                    }
                }
            }
        }

        /// <summary>
        /// Update progress.
        /// </summary>
        /// <param name="migrationItemName">migration item name</param>
        /// <param name="completeProcessNumber">complete process number</param>
        private void UpdateProgressStatus(string migrationItemName, int completeProcessNumber, int processCount)
        {
            try
            {
                List<Label> labelList = (List<Label>)m_migrationLabelTable[migrationItemName];
                Label statusLabel = labelList[0];
                statusLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1}/{2})", Common.GetElementName(migrationItemName), completeProcessNumber, processCount);
                // When the group finishes, the done label is shown and dots are appended to the
                // status text.
                if (completeProcessNumber == processCount)
                {
                    Label doneLabel = labelList[1];
                    doneLabel.Visible = true;
                    // Appends one dot for each unit of label width beyond the name length. A
                    // 10-character name with width 275 gets 265 dots, and AutoEllipsis trims
                    // whatever does not fit.
                    for (int i = migrationItemName.Length; i < statusLabel.Width; i++)
                    {
                        statusLabel.Text += ".";
                    }
                }
                // Forces an immediate repaint so each update is visible while the modal progress
                // dialog runs.
                this.Refresh();
            }
            catch (Exception ex)
            {
                // Any failure is shown in a dialog instead of being thrown. This includes an
                // unknown name, whose lookup returns null and then fails on indexing.
                TaskDlg.ShowDialog(this, ex.Message);
            }
        }

    }
}
