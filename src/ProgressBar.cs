using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Autodesk.Ace.Controls;
using System.Threading;
using System.Collections;
using System.Globalization;

using Autodesk.Ace.AceMigrationUtil.Properties;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Progress bar.
    /// </summary>
    public class ProgressBar : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ProgressBar processProgressBar;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label toLabel;
        private System.Windows.Forms.Label fromLabel;
        private System.Windows.Forms.Label itemLabel;
        private System.Windows.Forms.Label fromFileLabel;
        private System.Windows.Forms.Label itemsProgressLabel;
        private System.Windows.Forms.Label toFileLabel;

        /// <summary>
        /// Callback used to post the status to the main task progress bar.
        /// </summary>
        public UpdateLabelStatus m_UpdateStatus;

        /// <summary>
        /// The thread which executes the processes.
        /// </summary>
        private Thread m_ProcessThread;

        /// <summary>
        /// The process being executed.
        /// </summary>
        private FileProcess m_currentProcess;

        /// <summary>
        /// Use to wait for dialog invoke done.
        /// </summary>
        private AutoResetEvent m_waitEvent = new AutoResetEvent(true);

        /// <summary>
        /// Initializes a new instance of the ProgressBar class.
        /// </summary>
        public ProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes all custom widgets.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBar));
            this.processProgressBar = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toLabel = new System.Windows.Forms.Label();
            this.fromLabel = new System.Windows.Forms.Label();
            this.itemLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.toFileLabel = new System.Windows.Forms.Label();
            this.fromFileLabel = new System.Windows.Forms.Label();
            this.itemsProgressLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // processProgressBar
            // 
            resources.ApplyResources(this.processProgressBar, "processProgressBar");
            this.processProgressBar.Maximum = 1000;
            this.processProgressBar.Name = "processProgressBar";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.toLabel);
            this.panel1.Controls.Add(this.fromLabel);
            this.panel1.Controls.Add(this.itemLabel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // toLabel
            // 
            resources.ApplyResources(this.toLabel, "toLabel");
            this.toLabel.Name = "toLabel";
            // 
            // fromLabel
            // 
            resources.ApplyResources(this.fromLabel, "fromLabel");
            this.fromLabel.Name = "fromLabel";
            // 
            // itemLabel
            // 
            resources.ApplyResources(this.itemLabel, "itemLabel");
            this.itemLabel.Name = "itemLabel";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.toFileLabel);
            this.panel2.Controls.Add(this.fromFileLabel);
            this.panel2.Controls.Add(this.itemsProgressLabel);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // toFileLabel
            // 
            resources.ApplyResources(this.toFileLabel, "toFileLabel");
            this.toFileLabel.Name = "toFileLabel";
            // 
            // fromFileLabel
            // 
            resources.ApplyResources(this.fromFileLabel, "fromFileLabel");
            this.fromFileLabel.Name = "fromFileLabel";
            // 
            // itemsProgressLabel
            // 
            resources.ApplyResources(this.itemsProgressLabel, "itemsProgressLabel");
            this.itemsProgressLabel.Name = "itemsProgressLabel";
            // 
            // ProgressBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.processProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBar";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.ProgressBar_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Delegate to excute Database related process.
        /// </summary>
        private delegate void ExecuteDBProcessDelegate(FileProcess process);

        /// <summary>
        /// Delegate to show progress.
        /// </summary>
        private delegate void ShowProgressDelegate(int totalStep, int currentStep, string text);

        /// <summary>
        /// Delegate to update label.
        /// </summary>
        public delegate void UpdateLabelStatus(string migrationItemName, int completeProcessNumber, int processCount);

        /// <summary>
        /// Delegate to update progress bar.
        /// </summary>
        private delegate void UpdateProgressBarDelegate(int totalStep, int currentStep, 
            string source, string dest);

        /// <summary>
        /// Show the progress of migration.
        /// </summary>
        /// <param name="totalStep">Totol number of migration items.</param>
        /// <param name="currentStep">Current index of migration items.</param>
        /// <param name="text">Migration item name.</param>
        private void ShowProgress(int totalStep, int currentStep, string text)
        {
            // Try to call Invoke method if has not created yet.
            if (this.InvokeRequired)
            {
                // Invoke blocks the worker until the UI thread has applied the update.
                ShowProgressDelegate showDelegate = new ShowProgressDelegate(ShowProgress);
                this.Invoke(showDelegate, new object[] { totalStep, currentStep, text });
                return;
            }

            // While a database merge runs the dialog is hidden, and updates are dropped.
            if (this.Visible)
            {
                // Maximum is set before Value so the new Value is never outside the old range,
                // which would throw.
                this.processProgressBar.Maximum = totalStep;
                this.processProgressBar.Value = currentStep;
                this.itemsProgressLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0} ({1}/{2})",
                    Common.GetElementName(text), currentStep, totalStep);
                this.itemsProgressLabel.Refresh();
                // The title keeps everything up to and including the first '-'. "Migrating - Old"
                // becomes "Migrating - Item". With no '-', IndexOf gives -1, so the whole title
                // becomes " Item".
                this.Text = this.Text.Substring(0, this.Text.IndexOf('-') + 1) +
                    " " + Common.GetElementName(text);
                // File labels are cleared per item so the previous item's paths don't linger.
                this.fromFileLabel.Text = string.Empty;
                this.toFileLabel.Text = string.Empty;
            }
        }

        /// <summary>
        /// Show the progress of executing.
        /// </summary>
        /// <param name="totalStep">Totol step of current item.</param>
        /// <param name="currentStep">Current index of current item.</param>
        /// <param name="source">The source of current item.</param>
        /// <param name="dest">The dest of current item.</param>
        private void UpdateProgressBar(int totalStep, int currentStep, string source, string dest)
        {
            // Try to call Invoke method if has not created yet.
            if (this.InvokeRequired)
            {
                UpdateProgressBarDelegate progressDelegate = new UpdateProgressBarDelegate(UpdateProgressBar);
                this.Invoke(progressDelegate, new object[] { totalStep, currentStep, source, dest });
                return;
            }

            if (this.Visible)
            {
                // Same order as ShowProgress: Maximum first, then Value.
                this.processProgressBar.Maximum = totalStep;
                this.processProgressBar.Value = currentStep;
                this.fromFileLabel.Text = Common.SquishPath(source, Common.DISPLAY_PATH_LEN, 38, 22);
                this.fromFileLabel.Refresh();
                this.toFileLabel.Text = Common.SquishPath(dest, Common.DISPLAY_PATH_LEN, 38, 22);
                this.toFileLabel.Refresh();
            }
        }

        /// <summary>
        /// Close progress bar and mark migration as complete.
        /// </summary>
        private void ProcessFinished()
        {
            // Try to call Invoke method if has not created yet.
            if (this.InvokeRequired)
            {
                // This runs from the worker after the last item and from the UI thread on cancel.
                this.Invoke(new MethodInvoker(ProcessFinished));
                return;
            }

            Close();

            // close main window
            if (null != this.Owner)
            {
                // Closing the owner ends the main window as well, so migration finishing or being
                // cancelled closes the application window.
                this.Owner.Close();
            }
        }

        /// <summary>
        /// Update the status of processes and post to main task progress bar.
        /// </summary>
        /// <param name="totalStep">The number of processes.</param>
        /// <param name="currentStep">The number of current complete process.</param>
        /// <param name="text">The name of migration item.</param>
        private void UpdateProcessStatus(int totalStep, int currentStep, string text)
        {
            try
            {
                // Try to call Invoke method if has not created yet.
                if (this.InvokeRequired)
                {
                    if (null != m_UpdateStatus)
                    {
                        // The arguments are passed in UpdateLabelStatus order: name, completed
                        // count, total.
                        this.Invoke(m_UpdateStatus, new object[] { text, currentStep, totalStep });
                    }
                }
                else
                {
                    if (null != m_UpdateStatus)
                    {
                        m_UpdateStatus(text, currentStep, totalStep);
                    }
                }
            }
            catch (Exception ex)
            {
                // Callback errors are shown to the user and not passed back to the worker.
                TaskDlg.ShowDialog(this, ex.Message);
            }
        }

        /// <summary>
        /// Excute database related process.
        /// </summary>
        /// <param name="process">The current process.</param>
        private void ExecuteDBProcess(FileProcess process)
        {
            // Try to call Invoke method if has not created yet.
            if (this.InvokeRequired)
            {
                // The whole database merge runs on the UI thread, and the worker waits inside
                // Invoke until it returns.
                ExecuteDBProcessDelegate dbDelegate = new ExecuteDBProcessDelegate(ExecuteDBProcess);
                this.Invoke(dbDelegate, new object[] { process });
                return;
            }

            if (this.Visible)
            {
                this.Visible = false;
            }

            //Update flag.
            process.IsComplete = process.StartProcess();

            // A failed merge goes through the cancel prompt, so the user decides whether the rest
            // of the migration stops.
            if (!process.IsComplete)
            {
                //Make forms can't operate untill current process is complete.
                this.cancelButton_Click(null, EventArgs.Empty);
            }

            if (!this.Visible)
            {
                this.Visible = true;
                // This path requires the dialog to have an Owner.
                this.Owner.Refresh();
            }
        }

        /// <summary>
        /// Execute process.
        /// </summary>
        private void RunTask()
        {
            // There are two passes per selected item: first count the runnable processes for the
            // bar's total, then run them.
            try
            {
                IDictionaryEnumerator enumerator = MigrationSettings.Instance.SettingData.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    // if current item is not selected, discard it.
                    EntriesInfo entriesInfo = enumerator.Value as EntriesInfo;
                    if ((null != entriesInfo) && entriesInfo.selected)
                    {
                        // count total task which needs process
                        int totalStep = 0;
                        IDictionaryEnumerator entryEnumerator = entriesInfo.entryData.GetEnumerator();
                        while (entryEnumerator.MoveNext())
                        {
                            // if current item is selected, then goto next, 
                            // otherwise discard it
                            EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                            if (entryInfo == null || !entryInfo.selected || entryInfo.processes.Count == 0)
                            {
                                continue;
                            }

                            // if there are processes, then check whether the process is valid or not
                            foreach (FileProcess fileProcess in entryInfo.processes)
                            {
                                // if process is visible and valid, then count it.
                                if (fileProcess != null && fileProcess.IsValid && fileProcess.Visible)
                                {
                                    ++totalStep;
                                }
                            }
                        }

                        // If there aren't any processes, skip current options.
                        if (totalStep == 0)
                        {
                            // Items with nothing runnable never touch the progress bar.
                            continue;
                        }

                        FileProcess process = null;
                        // Rewinds the entry enumerator for the run pass.
                        entryEnumerator.Reset();
                        // The count restarts per top-level item, so the bar restarts for each.
                        int currentStep = 0;

                        // scan process list
                        while (entryEnumerator.MoveNext())
                        {
                            EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                            if (entryInfo != null && entryInfo.selected)
                            {
                                // excute process
                                ArrayList processList = entryInfo.processes;
                                for (int processIndex = 0; processIndex < processList.Count; processIndex++)
                                {
                                    try
                                    {
                                        // check whether the dialog has been disposed.
                                        m_waitEvent.WaitOne();
                                        // WaitOne consumes the auto-reset signal, and Set restores
                                        // it at once. While cancelButton_Click holds the event
                                        // reset, the worker blocks here before the next process.
                                        m_waitEvent.Set();

                                        process = processList[processIndex] as FileProcess;
                                        if (null == process || !process.IsValid || !process.Visible)
                                        {
                                            continue;
                                        }

                                        // record current process
                                        process.waitEvent = m_waitEvent;
                                        // The current process is recorded so a cancel can write
                                        // its abort message.
                                        m_currentProcess = process;

                                        // Only database merges run on the UI thread. Everything
                                        // else runs on this worker and reports file progress
                                        // through UpdateStatus.
                                        if ((process is DBProcess) && process.CopyMergeOption.Equals("IDS_OPTION_MERGE"))
                                        {
                                            ExecuteDBProcess(process);
                                            UpdateProcessStatus(totalStep, currentStep + 1, enumerator.Key.ToString());
                                        }
                                        else
                                        {
                                            ShowProgress(totalStep, currentStep, enumerator.Key.ToString());
                                            process.UpdateStatus = new FileProcess.UpdateProgressBar(UpdateProgressBar);
                                            process.IsComplete = process.StartProcess();
                                            UpdateProcessStatus(totalStep, currentStep + 1, enumerator.Key.ToString());
                                        }

                                        // It is not reached when a process throws, so a failed
                                        // process does not advance the count.
                                        currentStep++;
                                    }
                                    catch (Exception ex)
                                    {
                                        if (null != process)
                                        {
                                            // A failure is stored on its process and the loop goes
                                            // on with the next one.
                                            process.ErrMsg = ex.Message;
                                        }
                                    }// end try catch
                                }// end of for
                            }
                        }
                    }
                }
                // An abort from cancel never reaches here: ThreadAbortException is re-raised after
                // each catch. In that case the cancel handler closes the dialog itself.
                ProcessFinished();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {
                // A failure while walking the settings still closes the dialog, so the migration
                // does not hang open.
                ProcessFinished();
            }
        }

        /// <summary>
        /// Starts the background thread which executes the processes.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void ProgressBar_Shown(object sender, EventArgs e)
        {
            // The thread starts on Shown, so the window handle exists before the worker calls
            // Invoke.
            m_ProcessThread = new Thread(new ThreadStart(RunTask));
            // As a background thread, it does not keep the application alive after the windows
            // close.
            m_ProcessThread.IsBackground = true;
            // Apartment state can only be set before Start.
            m_ProcessThread.SetApartmentState(ApartmentState.STA);
            m_ProcessThread.Start();
        }

        /// <summary>
        /// Asks the user whether to cancel the migration and stops it if confirmed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // pause the processing while the user decides.
            m_waitEvent.Reset();

            if (TaskDlg.Show(this, "AceMigrationUtil.CancelMigration") != (int)DialogResult.Yes)
            {
                // Declining still records the abort message on a running database merge. This is
                // the path taken when ExecuteDBProcess reports a failure.
                if (null != m_currentProcess && (m_currentProcess is DBProcess) &&
                    m_currentProcess.CopyMergeOption.Equals("IDS_OPTION_MERGE"))
                {
                    m_currentProcess.ErrMsg = Resources.IDS_USER_ABORT_EXECUTING;
                }
                // Reopens the gate so the worker continues with the next process.
                m_waitEvent.Set();
                return;
            }

            if (null != m_ProcessThread)
            {
                // The worker receives a ThreadAbortException. Clearing the field keeps a second
                // cancel from aborting again.
                m_ProcessThread.Abort();
                m_ProcessThread = null;
                if (null != m_currentProcess)
                {
                    m_currentProcess.ErrMsg = Resources.IDS_USER_ABORT_EXECUTING;
                }
                this.Refresh();
            }

            ProcessFinished();
        }
    }
}
