/*
 * Runs the migration command: loads the settings, retargets step paths through the earlier
 * product's wd.env when it has one, and previews each text merge whose Compare() returns false. It
 * then hands over to the review dialog and, on OK, the progress dialog.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// The command that the host calls to start the migration.
    /// </summary>
    public class MigrationCommand
    {
        /// <summary>
        /// Loads the default settings, applies the earlier product's wd.env, previews each text
        /// merge, then shows the review and, on OK, runs the steps.
        /// </summary>
        [CommandMethod("ACEMIGRATIONUTIL")]
        public void Migrate()
        {
            MigrationSettings settings = MigrationSettings.Instance;
            // A null file loads the defaults. Passing IsCustom on keeps the current mode; in
            // custom mode nothing is selected and no steps are built.
            settings.InitializeSettings(null, settings.IsCustom);

            ProductPaths selected = ProductInfo.SelectedProductInfo;
            // With no earlier product selected, or no wd.env path for it, every step keeps the
            // paths it was loaded with.
            if (selected != null && !string.IsNullOrEmpty(selected.wdEnvFile))
            {
                settings.ResolvePathsBasedOnWdEnv(selected.wdEnvFile);
                if (settings.IsCustomizedPaths())
                {
                    settings.UpdateProcessWithWdEnvCustomizedPaths(false);
                }
            }

            foreach (EntriesInfo entries in settings.SettingData.Values)
            {
                foreach (EntryInfo entry in entries.entryData.Values)
                {
                    foreach (FileProcess process in entry.processes)
                    {
                        TextFileProcess textProcess = process as TextFileProcess;
                        // CopyMergeOption holds the resource id, not the shown text. Steps of
                        // unselected entries, hidden or invalid steps, and copy steps get no
                        // preview.
                        if (entry.selected && textProcess != null && textProcess.IsValid && textProcess.Visible
                            && textProcess.CopyMergeOption.Equals("IDS_OPTION_MERGE") && !textProcess.Compare())
                        {
                            using (PreviewDlg preview = new PreviewDlg(textProcess.Destination, textProcess.MergedText))
                            {
                                preview.ShowDialog();
                            }
                        }
                    }
                }
            }

            using (ReviewDlg review = new ReviewDlg())
            {
                // Closing the review any way but OK ends the command before the progress dialog
                // opens.
                if (review.ShowDialog() == DialogResult.OK)
                {
                    using (ProgressDlg progress = new ProgressDlg())
                    {
                        progress.ShowDialog();
                    }
                }
            }
        }
    }
}
