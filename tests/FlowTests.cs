/*
 * Exercises the plug-in against the sample installation of an earlier and a current product. The
 * tests cover product and folder detection, the default steps and their paths, the review text
 * with a save and reload, settings files with several versions, wd.env retargeting, adding and
 * removing steps, custom mode and the whole command. xUnit builds a new FlowTests for each test,
 * so each test starts from freshly loaded defaults. The sample folders on disk are shared, though,
 * so a test that moves a file puts it back. The last test runs the command and answers its dialogs
 * from a timer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AceHost;
using Xunit;

namespace Autodesk.Ace.AceMigrationUtil.Tests
{
    /// <summary>
    /// The plug-in's jobs on the sample installation, as the start joins them.
    /// </summary>
    public class FlowTests
    {
        /// <summary>
        /// Loaded again for each test; tests that call InitializeSettings replace its contents with
        /// their own settings file.
        /// </summary>
        private readonly MigrationSettings settings = Sample.LoadDefaults();

        /// <summary>
        /// Makes paths of either separator style comparable: a\b\\c becomes a/b//c and then a/b/c.
        /// One pass only halves a run of slashes, so /// is left as //.
        /// </summary>
        private static string Norm(string path)
        {
            return path.Replace('\\', '/').Replace("//", "/");
        }

        /// <summary>
        /// Single throws unless the entry holds exactly one step, so every lookup through this also
        /// checks the count. Cast&lt;object&gt; lets LINQ run over what GetProcesses returns.
        /// </summary>
        private static FileProcess OnlyStep(MigrationSettings loaded, string entries, string entry)
        {
            return (FileProcess)loaded.GetProcesses(entries, entry).Cast<object>().Single();
        }

        [Fact]
        public void ProductDetectionFindsTheEarlierProductAndItsFolders()
        {
            // The three installed products in the order detection returns them, with the selected
            // one last in the list.
            Assert.Equal(new[] { SampleInstall.ProductFamily + " 1999", SampleInstall.ProductFamily + " 2000", SampleInstall.EarlierProduct },
                Sample.Installed);
            Assert.Equal(SampleInstall.EarlierProduct, ProductInfo.SelectedProduct);
            ProductPaths earlier = ProductInfo.SelectedProductInfo;
            Assert.Equal(Sample.Earlier + "/install/", Norm(earlier.installDir));
            Assert.Equal(Sample.Earlier + "/install/libs/", Norm(earlier.libraryDir));
            Assert.Equal(Sample.Earlier + "/docs/aedata/", Norm(earlier.aeDataFolder));
            Assert.Equal(Sample.Earlier + "/docs/aedata/wd.env", Norm(earlier.wdEnvFile));
            Assert.Equal(Sample.Earlier + "/docs/aedata/catalogs/", Norm(earlier.catalogsDir));
            Assert.Equal(Sample.Earlier + "/roaming/support/user/", Norm(earlier.userDir));
            Assert.Equal(Sample.Current + "/docs/aedata/plc/", Norm(ProductInfo.CurrentProductInfo.plcDir));
            // The profile's ACAD value lists roaming/support before install, so menu.dat is found
            // in the current product's roaming support folder.
            Assert.Equal(Sample.Current + "/roaming/support/menu.dat",
                Norm(ProductInfo.FindFirstProfileSupportFile(true, "menu.dat", SampleInstall.CurrentKey)));
        }

        [Fact]
        public void ProductDetectionFallsBackWhereTheUserKeysLackAFolder()
        {
            // The 2000 product's user keys lack folders. Its roaming root falls back to the
            // earlier product's install folder, and its aedata to a folder under the profile's my
            // documents.
            ProductPaths neverRun = ProductInfo.GetInstalledProductInfo(SampleInstall.ProductFamily + " 2000");
            Assert.Equal(Sample.Earlier + "/install/", Norm(neverRun.roamableRootFolder));
            Assert.Equal(Sample.Root + "/profile/my documents/acade 2000/aedata/", Norm(neverRun.aeDataFolder));

            // The 1999 product's catalog and PLC folders come out as the earlier product's
            // docs/aedata ones.
            ProductPaths profileOnly = ProductInfo.GetInstalledProductInfo(SampleInstall.ProductFamily + " 1999");
            Assert.Equal(Sample.Earlier + "/docs/aedata/catalogs/", Norm(profileOnly.catalogsDir));
            Assert.Equal(Sample.Earlier + "/docs/aedata/plc/", Norm(profileOnly.plcDir));
        }

        [Fact]
        public void DefaultSettingsGiveEachEntryItsStepTypeWithResolvedPaths()
        {

            Assert.IsType<WdEnvProcess>(OnlyStep(settings, "IDS_SUPPORT_FILES", "IDS_WD_ENV"));
            Assert.IsType<SymbolMenuProcess>(OnlyStep(settings, "IDS_SUPPORT_FILES", "IDS_SYMBOL_MENU"));
            Assert.IsType<LineTypeProcess>(OnlyStep(settings, "IDS_SUPPORT_FILES", "IDS_LINE_TYPES"));
            Assert.IsType<FootprintLookupDBProcess>(OnlyStep(settings, "IDS_DATABASES", "IDS_FOOTPRINT_LOOKUP"));
            Assert.IsType<PlcDBProcess>(OnlyStep(settings, "IDS_DATABASES", "IDS_PLC_DATABASE"));
            DefaultCatalogDBProcess catalog = Assert.IsType<DefaultCatalogDBProcess>(OnlyStep(settings, "IDS_DATABASES", "IDS_CATALOG_LOOKUP"));
            // The default catalog merge keeps the destination's user fields, text values and web
            // links.
            Assert.True(catalog.DbOptions.maintainUserFields && catalog.DbOptions.maintainTextValue && catalog.DbOptions.maintainWebLink);
            FileProcess libraries = OnlyStep(settings, "IDS_MISCELLANEOUS_CONTENT", "IDS_LIBRARIES");
            Assert.True(libraries.Recursive);
            // The library step copies every .dwg under the folder, subfolders included, into a
            // destination folder rather than into a file.
            Assert.Equal(Sample.Earlier + "/install/libs/*.dwg", Norm(libraries.Source));
            Assert.Equal(Sample.Current + "/install/libs/", Norm(libraries.Destination));
            FileProcess wdEnv = OnlyStep(settings, "IDS_SUPPORT_FILES", "IDS_WD_ENV");
            Assert.Equal(Sample.Earlier + "/docs/aedata/wd.env", Norm(wdEnv.Source));
            Assert.Equal(Sample.Current + "/docs/aedata/wd.env", Norm(wdEnv.Destination));

            string lines = Path.Combine(Sample.Earlier, "roaming", "support", "lines.lin");
            // With the earlier lines.lin missing, a fresh load builds no line-type step. The file
            // is restored in finally because every test shares the sample folder.
            File.Move(lines, lines + ".away");
            try
            {
                Assert.Empty(Sample.LoadDefaults().GetProcesses("IDS_SUPPORT_FILES", "IDS_LINE_TYPES"));
            }
            finally
            {
                File.Move(lines + ".away", lines);
            }
        }

        [Fact]
        public void ReviewListsEachStepAndSaveAsWritesSettingsThatLoadBack()
        {
            string text;
            // The dialog is built but never shown; its construction alone fills the rich text box.
            using (ReviewDlg review = new ReviewDlg())
            {
                text = Norm(review.Controls.OfType<RichTextBox>().Single().Text);
            }

            Assert.Contains("Migration item: Support files", text);
            // Carriage returns are dropped so the expected lines match on either line-ending
            // style.
            Assert.Contains("Action: Merge / Overwrite\n    Source: " + Sample.Earlier + "/docs/aedata/wd.env\n    Destination: "
                + Sample.Current + "/docs/aedata/wd.env\n", text.Replace("\r", string.Empty));
            Assert.Contains("Action: Merge\n    Source: " + Sample.Earlier + "/docs/aedata/catalogs/footprint.mdb", text.Replace("\r", string.Empty));
            Assert.Contains("Action: Copy\n    Source: " + Sample.Earlier + "/install/libs/*.dwg", text.Replace("\r", string.Empty));

            List<string> before = Steps(settings);
            string saved = Path.Combine(Sample.Folder("saved"), "mine.migr");
            settings.SaveSettingsToFile(saved);
            Assert.True(settings.IsValidSettingsFile(saved));
            // Loading the saved file must rebuild the same steps in the same order, including
            // their types, paths, options and overwrite flags.
            settings.InitializeSettings(saved, false);
            Assert.Equal(before, Steps(settings));
        }

        private static List<string> Steps(MigrationSettings loaded)
        {
            // One string per step of every group, in settings order, so the round trip compares
            // both content and order.
            return loaded.SettingData.Keys.SelectMany(name => loaded.GetProcesses(name, true).Cast<FileProcess>())
                .Select(step => step.GetType().Name + " " + Norm(step.Source) + " > " + Norm(step.Destination) + " " + step.CopyMergeOption + " " + step.Overwrite)
                .ToList();
        }

        [Fact]
        public void ASecondVersionNamedAfterTheSelectedProductOverlaysTheFirst()
        {
            string folder = Sample.Folder("overlay");
            foreach (string name in new[] { "one", "two", "dest" })
            {
                Sample.Write(Path.Combine(folder, name, "a.lin"), "*" + name + ",line", "A,1");
            }
            // Base and Custom both define the support group, with a line-type step from folder one
            // and folder two. Only Custom has the miscellaneous group.
            string file = Sample.Write(Path.Combine(folder, "two.migr"), "<Settings>", Version("Base", Group("IDS_SUPPORT_FILES", folder + "/one")),
                Version("Custom", Group("IDS_SUPPORT_FILES", folder + "/two"), Group("IDS_MISCELLANEOUS_CONTENT", folder + "/two")), "</Settings>");

            settings.InitializeSettings(file, false);

            // Custom becomes the selected product. Its support group replaces Base's rather than
            // adding a second step, and its extra group is added.
            Assert.Equal("Custom", ProductInfo.SelectedProduct);
            Assert.Equal(folder + "/two/a.lin", Norm(OnlyStep(settings, "IDS_SUPPORT_FILES", "IDS_LINE_TYPES").Source));
            Assert.Equal(folder + "/two/a.lin", Norm(OnlyStep(settings, "IDS_MISCELLANEOUS_CONTENT", "IDS_LINE_TYPES").Source));
        }

        [Fact]
        public void SaveAsKeepsAFirstFoundEntry()
        {
            string folder = Sample.Folder("first-found");
            foreach (string name in new[] { "one", "dest" })
            {
                Sample.Write(Path.Combine(folder, name, "a.lin"), "*" + name + ",line", "A,1");
            }
            // This entry carries firstFound, which Group leaves out by default.
            settings.InitializeSettings(Sample.Write(Path.Combine(folder, "first.migr"),
                "<Settings>", Version("Base", Group("IDS_SUPPORT_FILES", folder + "/one", " firstFound=\"true\"")), "</Settings>"), false);
            string saved = Path.Combine(folder, "saved.migr");

            settings.SaveSettingsToFile(saved);

            // Saving must write firstFound back out, or a reload of the saved file would lose the
            // flag.
            Assert.Contains("firstFound=\"true\"", File.ReadAllText(saved));
        }

        private static string Version(string name, params string[] groups)
        {
            // Wraps the groups in a Version element whose name can become the selected product.
            return "<Version name=\"" + name + "\">" + string.Concat(groups) + "</Version>";
        }

        private static string Group(string name, string source, string entryAttributes = "")
        {
            // Builds one FileMerge group holding a single line-type merge of a.lin. The
            // destination is the dest folder beside the source folder, so x/one maps to x/dest.
            // Extra entry attributes must begin with a space.
            return "<Entries name=\"" + name + "\" selected=\"true\" copyType=\"FileMerge\">"
                + "<Entry name=\"IDS_LINE_TYPES\" selected=\"true\" processType=\"LineTypeProcess\" extSupported=\"lin\"" + entryAttributes + ">"
                + "<File copyMergeOption=\"IDS_OPTION_MERGE\"><Source><Path>" + source + "</Path><Filename>a.lin</Filename></Source>"
                + "<Destination><Path>" + Path.GetDirectoryName(source) + "/dest</Path><Filename>a.lin</Filename></Destination></File>"
                + "</Entry></Entries>";
        }

        [Fact]
        public void WdEnvCatalogPathRetargetsTheCatalogStepAndRollsBack()
        {
            // The folders are named by an alias alone: under MONO_IOMAP, Path.GetDirectoryName
            // turns '\\' into '/', so the code's folder comparisons only match such paths.
            string folder = Sample.Folder("wdenv-paths");
            foreach (string product in new[] { Sample.Earlier + "/docs/aedata", Sample.Current + "/docs/aedata", Sample.Earlier + "/install" })
            {
                // cat.mdb exists in each folder the step can point to, so the step stays valid
                // before and after retargeting.
                Sample.Write(Path.Combine(product, "cat.mdb"), "catalog");
            }
            settings.InitializeSettings(Sample.Write(Path.Combine(folder, "cat.migr"),
                "<Settings><Version name=\"" + SampleInstall.EarlierProduct + "\">",
                "<Entries name=\"IDS_DATABASES\" selected=\"true\" copyType=\"DatabaseMerge\">",
                "<Entry name=\"IDS_CATALOG_LOOKUP\" selected=\"true\" processType=\"DefaultCatalogDBProcess\" defineInWdEnv=\"true\" extSupported=\"mdb\">",
                "<File overwrite=\"true\" copyMergeOption=\"IDS_OPTION_MERGE\" otherOptions=\"\">",
                "<Source><Path>%WD_DIR%</Path><Filename>cat.mdb</Filename></Source>",
                "<Destination><Path>%WD_DIR%</Path><Filename>cat.mdb</Filename></Destination>",
                "</File></Entry></Entries></Version></Settings>"), false);
            FileProcess catalog = OnlyStep(settings, "IDS_DATABASES", "IDS_CATALOG_LOOKUP");
            // At load, %WD_DIR% resolves to the earlier product's aedata folder for the source and
            // to the current one for the destination.
            Assert.Equal(Sample.Earlier + "/docs/aedata/cat.mdb", Norm(catalog.Source));

            // This wd.env adds a WD_CAT entry, which the test expects to count as a customized
            // path.
            settings.ResolvePathsBasedOnWdEnv(Sample.Write(Path.Combine(folder, "wd.env"), "WD,%PF_DIR%/support/", "WD_CAT,%PF_DIR%/"));
            Assert.True(settings.IsCustomizedPaths());
            settings.UpdateProcessWithWdEnvCustomizedPaths(false);

            // After the update, the source is the current product's cat.mdb and the destination is
            // the copy in the earlier product's install folder.
            Assert.Equal(Sample.Current + "/docs/aedata/cat.mdb", Norm(catalog.Source));
            Assert.Equal(Sample.Earlier + "/install/cat.mdb", Norm(catalog.Destination));
            Assert.True(catalog.IsValid);
            // The catalog step is the only item reported as taking its path from wd.env.
            Assert.Equal("Catalog lookup database", settings.GetItemsWithEnvPath().Trim());

            // Rolling back restores both paths as they were loaded.
            settings.UpdateProcessToDefaultPaths();

            Assert.Equal(Sample.Earlier + "/docs/aedata/cat.mdb", Norm(catalog.Source));
            Assert.Equal(Sample.Current + "/docs/aedata/cat.mdb", Norm(catalog.Destination));
        }

        [Fact]
        public void StepsAreAddedFoundAndRemovedInTheirEntry()
        {
            string lines = Path.Combine(Sample.Earlier, "roaming", "support", "lines.lin");

            // Adds a second line-type step whose source and destination are both the earlier
            // lines.lin; it lands after the default step, at index 1.
            Assert.True(settings.AddNewProcess(lines, lines, false, "LineTypeProcess", "IDS_OPTION_MERGE", CopyType.FileMerge,
                false, false, "IDS_SUPPORT_FILES", "IDS_LINE_TYPES", true, string.Empty, lines, lines));
            FileProcess added = (FileProcess)settings.GetProcesses("IDS_SUPPORT_FILES", "IDS_LINE_TYPES")[1];
            Assert.IsType<LineTypeProcess>(added);
            // Entry names are looked up by index in the group's order. Index 4 is past the last
            // entry and gives an empty string, not an error.
            Assert.Equal("IDS_WD_ENV", settings.GetEntryName("IDS_SUPPORT_FILES", 0));
            Assert.Equal("IDS_SYMBOL_MENU", settings.GetEntryName("IDS_SUPPORT_FILES", 1));
            Assert.Equal("IDS_LINE_TYPES", settings.GetEntryName("IDS_SUPPORT_FILES", 3));
            Assert.Equal(string.Empty, settings.GetEntryName("IDS_SUPPORT_FILES", 4));

            settings.RemoveProcessFromMap("IDS_SUPPORT_FILES", "IDS_LINE_TYPES", added);

            Assert.Single(settings.GetProcesses("IDS_SUPPORT_FILES", "IDS_LINE_TYPES"));
            // The extensions of one entry come back bare; those of a whole group each end with a
            // semicolon.
            Assert.Equal("lin", settings.GetExtensions("IDS_SUPPORT_FILES", "IDS_LINE_TYPES"));
            Assert.Equal("env;dat;lin;", settings.GetExtensions("IDS_SUPPORT_FILES"));
            // The current aedata folder at the start of a path is replaced by the %WD_DIR% alias,
            // and the rest is kept with its backslashes.
            Assert.Equal("%WD_DIR%\\catalogs\\",
                settings.GetAliasForPath(settings.CurrentProductPaths, ProductInfo.CurrentProductInfo.aeDataFolder + "catalogs\\"));
        }

        [Fact]
        public void CustomModeSelectsNothingAndBuildsNoSteps()
        {
            // A null file in custom mode keeps every group and entry but selects none of them and
            // builds no steps.
            settings.InitializeSettings(null, true);

            Assert.NotEmpty(settings.SettingData);
            foreach (EntriesInfo entries in settings.SettingData.Values)
            {
                Assert.False(entries.selected);
                Assert.All(entries.entryData.Values, entry => Assert.False(entry.selected || entry.processes.Count > 0));
            }
        }

        [Fact]
        public void TheCommandPreviewsReviewsAndRunsEveryStep()
        {
            List<string> previews = new List<string>();
            string review = null;
            List<string> prompts = new List<string>();
            // A Windows Forms timer ticks on the thread running the modal dialogs' message loops,
            // so each tick can close whichever dialog is open. Previews and the review get OK, and
            // progress windows are left alone. Any other form is answered No and recorded.
            using (Timer answer = new Timer { Interval = 200 })
            {
                answer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList())
                    {
                        if (form is PreviewDlg)
                        {
                            previews.Add(Norm(form.Text));
                            form.DialogResult = DialogResult.OK;
                        }
                        else if (form is ReviewDlg)
                        {
                            // The review text is captured before the form closes.
                            review = form.Controls.OfType<RichTextBox>().Single().Text;
                            form.DialogResult = DialogResult.OK;
                        }
                        else if (!(form is ProgressDlg) && !(form is ProgressBar))
                        {
                            prompts.Add(form.Text);
                            form.DialogResult = DialogResult.No;
                        }
                    }
                };
                answer.Start();
                new MigrationCommand().Migrate();
            }

            // No question may be asked during the run.
            Assert.Empty(prompts);
            // Three text merges differ from the current files, with wd.env first in settings
            // order.
            Assert.Equal(3, previews.Count);
            Assert.EndsWith("wd.env", previews[0]);
            Assert.Contains("Migration item: Databases", review);
            string aeData = Path.Combine(Sample.Current, "docs", "aedata");
            // Each merged text file gains the earlier product's extra line: the projects entry,
            // the selector switch and the dashed line type.
            Assert.Contains("WD_PROJ,%WD_DIR%/projects/", File.ReadAllLines(Path.Combine(aeData, "wd.env")));
            Assert.Contains("Selector Switch|ss.png|SS1", File.ReadAllLines(Path.Combine(Sample.Current, "roaming", "support", "menu.dat")));
            Assert.Contains("*DASHED,Dashed __ __ __", File.ReadAllLines(Path.Combine(Sample.Current, "roaming", "support", "lines.lin")));
            // The database helper leaves a name.bak backup beside each merged destination.
            Assert.True(File.Exists(Path.Combine(aeData, "catalogs", "catalog.bak")));
            Assert.True(File.Exists(Path.Combine(aeData, "plc", "plc.bak")));
            // Copies reach the circuits folder and, through the recursive library step, the panel
            // subfolder.
            Assert.True(File.Exists(Path.Combine(aeData, "circuits", "c1.dwg")));
            Assert.True(File.Exists(Path.Combine(Sample.Current, "install", "libs", "panel", "p1.dwg")));
            // Every step must report complete; a failing step is named by its source.
            Assert.All(settings.SettingData.Keys.SelectMany(name => settings.GetProcesses(name, true).Cast<FileProcess>()),
                step => Assert.True(step.IsComplete, step.Source));
            // Every dialog must be closed by the time the command returns.
            Assert.Empty(Application.OpenForms.Cast<Form>().Where(form => form.Visible));
        }
    }
}
