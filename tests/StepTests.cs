/*
 * Runs each kind of step that Sample.Step builds on files written to fresh scratch folders, then
 * reads the files back to check the outcome. The tests cover plain copies (lists, wildcards,
 * recursion, numbered backups, read-only and unbackupable targets), merges of wd.env, symbol menu
 * and line type files, database merge steps and the preview dialog's colouring. Merged files are
 * compared line by line with marker lines that carry Today, so the expected text follows the
 * machine's short date format. All tests share Sample's one-time installation, and test
 * parallelization is disabled.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Autodesk.Ace.AceMigrationUtil.Tests
{
    /// <summary>
    /// Each kind of step run on files made here.
    /// </summary>
    public class StepTests
    {
        /// <summary>
        /// Taken once when the class loads, in the current culture's short date form, to match the
        /// date in merge marker lines.
        /// </summary>
        private static readonly string Today = DateTime.Now.ToShortDateString();

        [Fact]
        public void FileCopyOfAListOverwritesWithNumberedBackups()
        {
            string source = Sample.Folder("copy-list-src");
            string target = Sample.Folder("copy-list-dst");
            Sample.Write(Path.Combine(source, "a.txt"), "new a");
            Sample.Write(Path.Combine(source, "b.txt"), "new b");
            Sample.Write(Path.Combine(target, "a.txt"), "old a");
            // The bare "b.txt" takes the first entry's folder. Overwrite is on, so existing
            // targets are backed up first.
            FileProcess step = Sample.Step("FileProcess", Path.Combine(source, "a.txt") + ";b.txt", target, "IDS_OPTION_COPY", true);

            Assert.True(step.StartProcess());
            // A second run finds a.txt.bak taken, so it backs up the new a.txt as a.txt.bak1. Only
            // the old a.txt is kept as a.txt.bak, while b.txt now exists and gets b.txt.bak.
            Assert.True(step.StartProcess());

            Assert.Equal("new b", File.ReadAllText(Path.Combine(target, "b.txt")).Trim());
            Assert.Equal("old a", File.ReadAllText(Path.Combine(target, "a.txt.bak")).Trim());
            Assert.Equal("new a", File.ReadAllText(Path.Combine(target, "a.txt.bak1")).Trim());
            // BackupPath lists the latest run's backups, joined by ";".
            Assert.EndsWith("a.txt.bak1;b.txt.bak", step.BackupPath);
        }

        [Fact]
        public void FileCopyKeepsATargetThatCannotBeBackedUp()
        {
            string source = Sample.Folder("copy-nobak-src");
            string target = Sample.Folder("copy-nobak-dst");
            // A name at the file system's limit leaves no room for the backup's ".bak".
            string name = new string('a', 251) + ".txt";
            Sample.Write(Path.Combine(source, name), "new");
            string kept = Sample.Write(Path.Combine(target, name), "old");
            FileProcess step = Sample.Step("FileProcess", Path.Combine(source, name), target, "IDS_OPTION_COPY", true);

            // The result is not asserted. What counts is that the target stays untouched, no
            // backup is listed and an error message is set.
            step.StartProcess();

            Assert.Equal("old", File.ReadAllText(kept).Trim());
            Assert.Equal(string.Empty, step.BackupPath);
            Assert.NotEmpty(step.ErrMsg);
        }

        [Fact]
        public void FileCopyOfAWildcardTakesOnlyMatchingTopLevelFiles()
        {
            string source = Sample.Folder("copy-wild-src");
            string target = Sample.Folder("copy-wild-dst");
            Sample.Write(Path.Combine(source, "a.dwg"), "a");
            Sample.Write(Path.Combine(source, "b.txt"), "b");
            Sample.Write(Path.Combine(source, "sub", "c.dwg"), "c");

            // Not recursive: b.txt fails the pattern, and sub/c.dwg is below the top level.
            Assert.True(Sample.Step("FileProcess", Path.Combine(source, "*.dwg"), target, "IDS_OPTION_COPY", false).StartProcess());

            // Lists the whole target tree, so this also shows that no sub folder was made.
            Assert.Equal(new[] { "a.dwg" }, Directory.GetFiles(target, "*", SearchOption.AllDirectories).Select(Path.GetFileName));
        }

        [Fact]
        public void FileCopyRecursiveMirrorsSubfolders()
        {
            string source = Sample.Folder("copy-deep-src");
            string target = Sample.Folder("copy-deep-dst");
            Sample.Write(Path.Combine(source, "a.dwg"), "a");
            Sample.Write(Path.Combine(source, "sub", "deeper", "c.dwg"), "c");
            Sample.Write(Path.Combine(source, "sub", "c.txt"), "not matched");

            // The sixth argument turns on recursion, so matching files keep their relative
            // folders, as in sub/deeper/c.dwg.
            Assert.True(Sample.Step("FileProcess", Path.Combine(source, "*.dwg"), target, "IDS_OPTION_COPY", false, true).StartProcess());

            Assert.True(File.Exists(Path.Combine(target, "a.dwg")));
            Assert.True(File.Exists(Path.Combine(target, "sub", "deeper", "c.dwg")));
            Assert.False(File.Exists(Path.Combine(target, "sub", "c.txt")));
        }

        [Fact]
        public void FileCopyLeavesAReadOnlyTargetAlone()
        {
            string source = Sample.Folder("copy-ro-src");
            string target = Sample.Folder("copy-ro-dst");
            Sample.Write(Path.Combine(source, "a.txt"), "new");
            string locked = Sample.Write(Path.Combine(target, "a.txt"), "old");
            File.SetAttributes(locked, FileAttributes.ReadOnly);

            // The step still reports success, even though the read-only file is neither replaced
            // nor backed up.
            Assert.True(Sample.Step("FileProcess", Path.Combine(source, "a.txt"), target, "IDS_OPTION_COPY", true).StartProcess());

            Assert.Equal("old", File.ReadAllText(locked).Trim());
            Assert.False(File.Exists(locked + ".bak"));
        }

        [Fact]
        public void WdEnvMergeWritesChangedAndAddedLinesUnderDatedHeaders()
        {
            string folder = Sample.Folder("wdenv");
            string source = Sample.Write(Path.Combine(folder, "old.env"), "* settings", "WD,%PF_DIR%/support/", "WD_SCRATCH,c:/new/", "WD_PROJ,c:/proj/");
            // The target has WD_SCRATCH commented out with "*" and a WD_PROJS line the source
            // lacks. The source changes WD_SCRATCH and adds WD_PROJ.
            string target = Sample.Write(Path.Combine(folder, "wd.env"), "* settings", "WD,%PF_DIR%/support/", "*WD_SCRATCH,c:/old/", "WD_PROJS,c:/all/");
            FileProcess step = Sample.Step("WdEnvProcess", source, target, "IDS_OPTION_MERGE", true);
            Assert.IsType<WdEnvProcess>(step);
            // The source passes because it holds the WD support line.
            Assert.True(step.ValidateContent(source, true));

            Assert.True(step.StartProcess());

            // Unchanged lines stay. WD_PROJ is added, since WD_PROJS is a different name. The
            // commented-out WD_SCRATCH is replaced by the source value, and each edit gets its own
            // dated header.
            Assert.Equal(new[] { "* settings", "WD,%PF_DIR%/support/",
                "* Added by migration " + Today, "WD_PROJ,c:/proj/",
                "* Changed by migration " + Today, "WD_SCRATCH,c:/new/", "WD_PROJS,c:/all/" }, File.ReadAllLines(target));
            // Overwrite was on, so the target's old content is kept beside it as .bak.
            Assert.True(File.Exists(target + ".bak"));
        }

        [Fact]
        public void WdEnvMergeIntoAnEmptyFileAddsEachLine()
        {
            string folder = Sample.Folder("wdenv-empty");
            string source = Sample.Write(Path.Combine(folder, "old.env"), "WD,%PF_DIR%/support/", "WD_PROJ,c:/proj/");
            // No lines are given, so the target is an empty file.
            string target = Sample.Write(Path.Combine(folder, "wd.env"));

            Assert.True(Sample.Step("WdEnvProcess", source, target, "IDS_OPTION_MERGE", true).StartProcess());

            // With nothing to match, every source line is added under its own header.
            Assert.Equal(new[] { "* Added by migration " + Today, "WD,%PF_DIR%/support/",
                "* Added by migration " + Today, "WD_PROJ,c:/proj/" }, File.ReadAllLines(target));
        }

        [Fact]
        public void WdEnvWithoutTheSupportLineFailsValidation()
        {
            // The file has WD_CAT but no WD line, so content validation rejects it.
            string file = Sample.Write(Path.Combine(Sample.Folder("wdenv-bad"), "wd.env"), "* settings", "WD_CAT,c:/cat/");

            Assert.False(Sample.Step("WdEnvProcess", file, file, "IDS_OPTION_MERGE", true).ValidateContent(file, true));
        }

        [Fact]
        public void SymbolMenuMergePutsEachLineInItsGroup()
        {
            string folder = Sample.Folder("menu");
            string source = Sample.Write(Path.Combine(folder, "old.dat"), "**M100=*STANDARD", "Symbols", "Push Buttons|pb.png|PB1",
                "Switch|ss.png|SS1", "**M200=*PANEL", "Panel", "Terminal|t.png|TRM");
            // Groups begin at "**M" lines. M100 differs only by the name "Push Button(s)" and a
            // new Switch line, M200 exists only in the source and M300 only in the target.
            string target = Sample.Write(Path.Combine(folder, "menu.dat"), "**M100=*STANDARD", "Symbols", "Push Button|pb.png|PB1",
                "**M300=*OTHER", "Lamp|l.png|LMP");
            FileProcess step = Sample.Step("SymbolMenuProcess", source, target, "IDS_OPTION_MERGE", true);
            Assert.True(step.ValidateContent(source, true));

            Assert.True(step.StartProcess());

            // The renamed entry is replaced under a Changed header. Switch is added inside M100,
            // and the whole M200 group goes in under one Added header before M300, which is kept.
            Assert.Equal(new[] { "**M100=*STANDARD", "Symbols",
                "; Changed by migration " + Today, "Push Buttons|pb.png|PB1",
                "; Added by migration " + Today, "Switch|ss.png|SS1",
                "; Added by migration " + Today, "**M200=*PANEL", "Panel", "Terminal|t.png|TRM",
                "**M300=*OTHER", "Lamp|l.png|LMP" }, File.ReadAllLines(target));
        }

        [Fact]
        public void LineTypeMergeInsertsANewTypeWithItsPattern()
        {
            string folder = Sample.Folder("lin");
            string source = Sample.Write(Path.Combine(folder, "old.lin"), ";; types", "*DASHED,Dashed __ __", "A,.5,-.25", "*BORDER,Border", "A,.5,-.25,0");
            string target = Sample.Write(Path.Combine(folder, "lines.lin"), ";; types", "*BORDER,Border", "A,.5,-.25,0", "*CENTER,Center", "A,1,-.5");
            // Overwrite is off. BORDER is identical in both files, and only DASHED is new.
            FileProcess step = Sample.Step("LineTypeProcess", source, target, "IDS_OPTION_MERGE", false);
            Assert.True(step.ValidateContent(source, true));

            Assert.True(step.StartProcess());

            // DASHED and its pattern line go in together after the leading ";;" comment, under one
            // Added header. CENTER, found only in the target, stays.
            Assert.Equal(new[] { ";; types", "; Added by migration " + Today, "*DASHED,Dashed __ __", "A,.5,-.25",
                "*BORDER,Border", "A,.5,-.25,0", "*CENTER,Center", "A,1,-.5" }, File.ReadAllLines(target));
        }

        [Fact]
        public void LineTypeMergeOverwritesOnlyTheEntrysOwnPattern()
        {
            string folder = Sample.Folder("lin-overwrite");
            string source = Sample.Write(Path.Combine(folder, "old.lin"), "*BORDER,Border", "A,.5,-.25,0,.5");
            string target = Sample.Write(Path.Combine(folder, "lines.lin"), "*DASHED,Dashed __ __", "A,.5,-.25", "*BORDER,Border", "A,.5,-.25,0");

            Assert.True(Sample.Step("LineTypeProcess", source, target, "IDS_OPTION_MERGE", true).StartProcess());

            // Only BORDER's pattern line is replaced, with the Changed header between the name and
            // the pattern. DASHED's pattern starts with the same numbers and is left alone.
            Assert.Equal(new[] { "*DASHED,Dashed __ __", "A,.5,-.25", "*BORDER,Border",
                "; Changed by migration " + Today, "A,.5,-.25,0,.5" }, File.ReadAllLines(target));
        }

        /// <summary>
        /// Each database step type is run once, and only the catalog step is given extra options.
        /// </summary>
        [Theory]
        [InlineData("DefaultCatalogDBProcess", "IDS_OPTION_USER;IDS_OPTION_WEBLINK")]
        [InlineData("FootprintLookupDBProcess", "")]
        [InlineData("PlcDBProcess", "")]
        public void DatabaseStepValidatesAndMergesThroughTheHelper(string processType, string otherOptions)
        {
            // The folder's path holds a space and the databases' base name.
            string folder = Sample.Folder("db x " + processType);
            string source = Sample.Write(Path.Combine(folder, "old", "x.mdb"), "old database");
            string target = Sample.Write(Path.Combine(folder, "new", "x.mdb"), "new database");
            // A second database beside the target, which must not be mistaken for it.
            Sample.Write(Path.Combine(folder, "new", "other.mdb"), "another database");
            // The source starts as a missing file to check the failure path first.
            FileProcess step = Sample.Step(processType, Path.Combine(folder, "missing.mdb"), target, "IDS_OPTION_MERGE", true, false, otherOptions);
            Assert.IsAssignableFrom<DBProcess>(step);
            // A missing source makes the run fail, with no backup recorded.
            Assert.False(step.StartProcess());
            Assert.Equal(string.Empty, step.BackupPath);
            // Points the step at the real source before running it again.
            step.Source = source;

            Assert.True(step.ValidateContent(source, true));
            // The second argument selects the source check (true) or the destination check
            // (false). Both pass here.
            Assert.True(step.ValidateContent(target, false));
            Assert.True(step.StartProcess());

            // The backup replaces the extension, so x.mdb becomes x.bak in the destination folder.
            Assert.Equal("x.bak", Path.GetFileName(step.BackupPath));
            Assert.True(File.Exists(Path.Combine(folder, "new", "x.bak")));
            Assert.False(step.ValidateContent(Path.Combine(folder, "missing.mdb"), true));
        }

        [Fact]
        public void DatabaseStepLeavesAReadOnlyDestinationAlone()
        {
            string folder = Sample.Folder("db-ro");
            string source = Sample.Write(Path.Combine(folder, "old", "x.mdb"), "old database");
            string target = Sample.Write(Path.Combine(folder, "new", "x.mdb"), "new database");
            File.SetAttributes(target, FileAttributes.ReadOnly);
            FileProcess step = Sample.Step("FootprintLookupDBProcess", source, target, "IDS_OPTION_MERGE", true);

            // A read-only destination still passes validation.
            Assert.True(step.ValidateContent(target, false));
            Assert.True(step.StartProcess());

            Assert.Equal(string.Empty, step.BackupPath);
            // The run succeeds without a backup, and x.mdb stays the folder's only file.
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "new")));
        }

        [Fact]
        public void PreviewShowsChangedLinesRedAndAddedLinesBlueWithoutTags()
        {
            // The tags mark a line as added or changed for the dialog.
            var text = new System.Collections.ObjectModel.Collection<string> { "kept", "new IDS_MERGE_ADDED_LINE", "changed IDS_MERGE_CHANGED_LINE" };
            using (PreviewDlg dialog = new PreviewDlg("/tmp/wd.env", text))
            {
                RichTextBox box = dialog.Controls.OfType<RichTextBox>().Single();
                // The tags are stripped and each line ends in a newline. Carriage returns are
                // removed before comparing.
                Assert.Equal("kept\nnew\nchanged\n", box.Text.Replace("\r", string.Empty));
                Assert.Equal(Color.Black.ToArgb(), ColorAt(box, "kept").ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), ColorAt(box, "new").ToArgb());
                Assert.Equal(Color.Red.ToArgb(), ColorAt(box, "changed").ToArgb());
                // The dialog's title ends with the file path it was given.
                Assert.EndsWith("/tmp/wd.env", dialog.Text);
            }
        }

        /// <summary>
        /// Selects the first ordinal match of the word in the box and returns the colour of that
        /// selection.
        /// </summary>
        private static Color ColorAt(RichTextBox box, string word)
        {
            box.Select(box.Text.IndexOf(word, StringComparison.Ordinal), word.Length);
            return box.SelectionColor;
        }
    }
}
