using System;
using System.IO;
using AceHost;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Autodesk.Ace.AceMigrationUtil.Tests
{
    /// <summary>
    /// The sample installation and scratch folders the tests work in.
    /// </summary>
    internal static class Sample
    {
        /// <summary>
        /// Lower case, as ProductInfo stores every path.
        /// </summary>
        internal const string Root = "/tmp/acemigration-tests";

        internal static readonly string Earlier = Path.Combine(Root, "sample", "r1");
        internal static readonly string Current = Path.Combine(Root, "sample", "r2");

        /// <summary>
        /// Lays out the sample installation once per run, before ProductInfo reads the host.
        /// </summary>
        static Sample()
        {
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            HostApplicationServices.Current = SampleInstall.Create(Path.Combine(Root, "sample"), true);

            // Two older products beside the earlier one while ProductInfo scans the registry, so
            // that the scan has a latest one to choose. The user never ran the first, which has
            // its data folder in the user's documents; the second has only a profile whose search
            // path holds a data folder.
            using (RegistryKey older = Registry.LocalMachine.CreateSubKey(OlderKey))
            {
                older.SetValue("ProductName", SampleInstall.ProductFamily + " 2000");
                older.SetValue("ACADLocation", Path.Combine(Earlier, "install"));
            }
            Environment.SetEnvironmentVariable("USERPROFILE", Path.Combine(Root, "profile"));
            Write(Path.Combine(Root, "profile", "My Documents", "Acade 2000", "AeData", "Catalogs", "x.mdb"), "database");
            using (RegistryKey older = Registry.LocalMachine.CreateSubKey(ProfileOnlyKey))
            {
                older.SetValue("ProductName", SampleInstall.ProductFamily + " 1999");
                older.SetValue("ACADLocation", Path.Combine(Earlier, "install"));
            }
            using (RegistryKey general = Registry.CurrentUser.CreateSubKey(ProfileOnlyKey + @"\Profiles\<<ACADE>>\General"))
            {
                general.SetValue("ACAD", Path.Combine(Earlier, "docs"));
            }
            Installed = ProductInfo.InstalledProducts;
            Registry.LocalMachine.DeleteSubKeyTree(OlderKey);
            Registry.LocalMachine.DeleteSubKeyTree(ProfileOnlyKey);
            Registry.CurrentUser.DeleteSubKeyTree(ProfileOnlyKey);
        }

        private const string OlderKey = @"Software\Vendor\Host\R0.5\ACE-0:409";

        private const string ProfileOnlyKey = @"Software\Vendor\Host\R0.4\ACE-4:409";

        /// <summary>
        /// The products that ProductInfo found.
        /// </summary>
        internal static readonly string[] Installed;

        /// <summary>
        /// Loads the default settings of the sample installation afresh.
        /// </summary>
        internal static MigrationSettings LoadDefaults()
        {
            ProductInfo.SetDefaultProduct();
            MigrationSettings.Instance.InitializeSettings(null, false);
            return MigrationSettings.Instance;
        }

        /// <summary>
        /// A new empty folder.
        /// </summary>
        internal static string Folder(string name)
        {
            string folder = Path.Combine(Root, "work", name);
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                }
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes the lines to the file, making its folder, and returns its path.
        /// </summary>
        internal static string Write(string file, params string[] lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>
        /// A step made the way the settings loader makes it.
        /// </summary>
        internal static FileProcess Step(string processType, string source, string destination, string option, bool overwrite,
            bool recursive = false, string otherOptions = "")
        {
            CopyType copyType = option == "IDS_OPTION_COPY" ? CopyType.FileCopy : CopyType.FileMerge;
            return new ProcessFactory(source, destination, overwrite, processType, option, copyType, recursive, true, false,
                otherOptions, source, destination).CreateProcessByType(processType);
        }
    }
}
