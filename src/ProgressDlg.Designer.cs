using System;
using System.Windows.Forms;

namespace Autodesk.Ace.AceMigrationUtil
{
    public partial class ProgressDlg : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Collections.Hashtable m_migrationLabelTable;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDlg));
            this.SuspendLayout();
            // 
            // ProgressDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDlg";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.ProgressDlg_Shown);
            this.ResumeLayout(false);

        }
    }
}
