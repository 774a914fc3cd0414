/*
 * Checks the path and option helpers in Common, the env file reader and a step's destination
 * check, each against scratch files that Sample lays out. Every test feeds a rule both accepted
 * and rejected input, including empty or null values, and asserts the boolean or string it
 * returns.
 */
using System.Collections.ObjectModel;
using System.IO;
using Xunit;

namespace Autodesk.Ace.AceMigrationUtil.Tests
{
    /// <summary>
    /// The path and option rules that the steps rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ValidOptionNeedsCopyOrMergeAndRejectsTheWrongMix()
        {
            // Copy with an extra Overwrite is accepted, but Overwrite alone is not, so a copy
            // option must be present.
            Assert.True(Common.ValidOption("Copy;Overwrite", CopyType.FileCopy));
            // Lower case "merge" passes, so the option names are matched without regard to case.
            Assert.True(Common.ValidOption("merge", CopyType.DatabaseMerge));
            Assert.False(Common.ValidOption("Overwrite", CopyType.FileCopy));
            Assert.False(Common.ValidOption("Merge", CopyType.FileCopy));
            // A merge step rejects Copy mixed in. The next line shows that an unknown second
            // option such as Move also fails.
            Assert.False(Common.ValidOption("Copy;Merge", CopyType.DatabaseMerge));
            Assert.False(Common.ValidOption("Copy;Move", CopyType.FileCopy));
            Assert.False(Common.ValidOption(string.Empty, CopyType.FileCopy));
        }

        [Fact]
        public void ValidateFilesChecksExtensionsExistenceAndInheritedFolders()
        {
            string folder = Sample.Folder("rules-files");
            Sample.Write(Path.Combine(folder, "a.mdb"), "a");
            Sample.Write(Path.Combine(folder, "b.mdb"), "b");

            // The bare "b.mdb" is found in the first entry's folder. Either extension in the
            // semicolon list is accepted.
            Assert.True(Common.ValidateFiles(Path.Combine(folder, "a.mdb") + ";b.mdb", "mdb;dwg", false));
            // c.mdb was never written, so one missing entry fails the whole list.
            Assert.False(Common.ValidateFiles(Path.Combine(folder, "a.mdb") + ";c.mdb", "mdb", false));
            Assert.False(Common.ValidateFiles(Path.Combine(folder, "a.mdb"), "dwg", false));
            Assert.True(Common.ValidateFiles(Path.Combine(folder, "a.mdb"), "*", false));
            // With the last argument true, a folder passes even with null extensions, and the next
            // line shows a file then fails.
            Assert.True(Common.ValidateFiles(folder, null, true));
            Assert.False(Common.ValidateFiles(Path.Combine(folder, "a.mdb"), "*", true));
            Assert.False(Common.ValidateFiles(null, "mdb", false));
        }

        [Fact]
        public void FileExistedTakesFoldersWildcardsAndPatterns()
        {
            string folder = Sample.Folder("rules-exist");
            Sample.Write(Path.Combine(folder, "ab.mdb"), "a");

            Assert.True(Common.FileExisted(folder));
            // No dwg file exists, yet the pattern passes, so a wildcard only needs its folder to
            // exist.
            Assert.True(Common.FileExisted(Path.Combine(folder, "*.dwg")));
            Assert.True(Common.FileExisted(Path.Combine(folder, "a?.mdb")));
            Assert.False(Common.FileExisted(Path.Combine(folder, "zz.mdb")));
            Assert.False(Common.FileExisted(Path.Combine(folder, "missing", "*.dwg")));
            Assert.False(Common.FileExisted(string.Empty));
        }

        [Fact]
        public void GetDirectoryUsesTheFirstEntryAndEndsWithASeparator()
        {
            // Only the first entry's folder is kept, and it comes back ending with a backslash.
            Assert.Equal("/a\\", Common.GetDirectory("/a/x.mdb;/b/y.mdb"));
            Assert.Equal("/a\\", Common.GetDirectory("/a"));
            Assert.Equal(string.Empty, Common.GetDirectory(null));
        }

        [Fact]
        public void EnvFileInfoTakesEmptyValuesBareAliasesAndUnknownVariables()
        {
            Sample.LoadDefaults();

            // A "*" comment line, an empty value for WD_SLB and an undefined %MINE% variable are
            // mixed in.
            EnvFileInfo env = new EnvFileInfo(new Collection<string> { "* paths", "WD_CAT,%PF_DIR%", "WD_SLB,", "WD_USERCKTDIR,%MINE%/circuits" }, "wd.env");

            // %PF_DIR% resolves to the earlier sample install folder with a trailing separator.
            // Backslashes are turned to slashes before comparing.
            Assert.Equal(Sample.Earlier + "/install/", env.CatalogPath.Replace('\\', '/'));
            Assert.Equal(string.Empty, env.WdSlb);
            // An unknown variable is left as written, slashes become backslashes and a trailing
            // backslash is added.
            Assert.Equal("%MINE%\\circuits\\", env.WdUsercktdir);
        }

        [Fact]
        public void SquishPathKeepsBothEndsOfALongPath()
        {
            string path = new string('a', 40) + new string('z', 30);

            // The 70-character path is over the 60 limit, so the result is the first 10
            // characters, "...\..." and the last 20, which is 37 characters.
            Assert.Equal(new string('a', 10) + @"...\..." + new string('z', 20), Common.SquishPath(path, 60, 10, 20));
            Assert.Equal("short", Common.SquishPath("short", 60, 10, 20));
        }

        [Fact]
        public void ValidateDestinationWantsOneFolderToCopyIntoOrAFileToMergeInto()
        {
            string folder = Sample.Folder("rules-dest");
            string file = Sample.Write(Path.Combine(folder, "a.lin"), "*A", "A,1");
            // Built like a loaded setting: the copy step uses the plain file type, and the merge
            // step uses the line type with the merge option.
            FileProcess copy = Sample.Step("FileProcess", file, folder, "IDS_OPTION_COPY", false);
            FileProcess merge = Sample.Step("LineTypeProcess", file, file, "IDS_OPTION_MERGE", false);

            Assert.True(copy.ValidateDestination(folder, "lin"));
            // A copy destination must be one existing folder. A file, two folders joined by ";" or
            // a missing folder all fail.
            Assert.False(copy.ValidateDestination(file, "lin"));
            Assert.False(copy.ValidateDestination(folder + ";" + folder, "lin"));
            Assert.False(copy.ValidateDestination(Path.Combine(folder, "missing"), "lin"));
            Assert.True(merge.ValidateDestination(file, "lin"));
            Assert.False(merge.ValidateDestination(file, "dwg"));
            // An empty merge destination is accepted. The line above shows a merge file must still
            // carry the given extension.
            Assert.True(merge.ValidateDestination(string.Empty, "lin"));
        }
    }
}
