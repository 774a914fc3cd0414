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
            InitMigrationItems();
        }

        private void ProgressDlg_Shown(object sender, EventArgs e)
        {
            // The callback is set before ShowDialog so the progress bar can update these labels.
            // ShowDialog blocks until the progress bar closes.
            progressBar.m_UpdateStatus = new ProgressBar.UpdateLabelStatus(this.UpdateProgressStatus);
            progressBar.ShowDialog(this);
        }

        /// <summary>
        /// Create Label for each item to be migrated.
        /// </summary>
        private void InitMigrationItems()
        {
            m_migrationLabelTable = new Hashtable();
            int labelTop = 20;
            Label label1 = null;
            Label label2 = null;
            List<Label> labelList = null;
            IDictionaryEnumerator d = MigrationSettings.Instance.SettingData.GetEnumerator();
            while (d.MoveNext())
            {
                EntriesInfo entriesInfo = d.Value as EntriesInfo;
                if (entriesInfo != null && entriesInfo.selected)
                {
                    int processCount = 0;
                    IDictionaryEnumerator d2 = entriesInfo.entryData.GetEnumerator();
                    while (d2.MoveNext())
                    {
                        EntryInfo entryInfo = d2.Value as EntryInfo;
                        if (entryInfo != null 
                            && entryInfo.selected
                            && entryInfo.processes.Count > 0)
                        {
                            foreach (FileProcess fileProcess in entryInfo.processes)
                            {
                                if (fileProcess != null && fileProcess.IsValid && fileProcess.Visible)
                                    processCount++;
                            }
                        }
                    }

                    // Groups with no valid, visible steps get no row and no table entry.
                    if (processCount > 0)
                    {
                        label1 = new Label();
                        label1.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} (0/{1})", Common.GetElementName(entriesInfo.name), processCount);
                        label1.Left = 20;
                        label1.Top = labelTop;
                        label1.Width = 275;
                        label1.AutoEllipsis = true;

                        label2 = new Label();
                        label2.Text = Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_LABEL_DONE;
                        label2.Left = 300;
                        label2.Top = label1.Top;
                        label2.Visible = false;


                        // Index 0 is the status label and index 1 is the done label;
                        // UpdateProgressStatus relies on this order.
                        labelList = new List<Label>();
                        labelList.Add(label1);
                        labelList.Add(label2);

                        // Hashtable.Add throws on a duplicate or null group name.
                        m_migrationLabelTable.Add(entriesInfo.name, labelList);
                        this.Controls.Add(label1);
                        this.Controls.Add(label2);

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
                // An unknown name gives null here, and groups with no countable steps never got
                // labels. The exception that follows is caught below and shown in a dialog.
                List<Label> labelList = (List<Label>)m_migrationLabelTable[migrationItemName];
                Label statusLabel = labelList[0];
                statusLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1}/{2})", Common.GetElementName(migrationItemName), completeProcessNumber, processCount);
                // The row is marked done only on an exact match, so a count past the total never
                // shows the label.
                if (completeProcessNumber == processCount)
                {
                    Label doneLabel = labelList[1];
                    doneLabel.Visible = true;
                    // Appends one dot for each step from the name length up to the label's pixel
                    // width. A 12-character name with Width 275 gets 263 dots; AutoEllipsis cuts
                    // off what does not fit.
                    for (int i = migrationItemName.Length; i < statusLabel.Width; i++)
                    {
                        statusLabel.Text += ".";
                    }
                }
                this.Refresh();
            }
            catch (Exception ex)
            {
                TaskDlg.ShowDialog(this, ex.Message);
            }
        }

    }
}
