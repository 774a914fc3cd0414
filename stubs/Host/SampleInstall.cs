// Stand-in for a machine with an earlier and a current product installed: their folders and
// files, and their keys in Mono's registry.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;

namespace AceHost
{
    /// <summary>
    /// Lays out the sample installation: r1 is the earlier product, r2 the current one.
    /// </summary>
    public static class SampleInstall
    {
        /// <summary>
        /// The name that ProductInfo looks for in an installed product's ProductName.
        /// </summary>
        public const string ProductFamily = "AutoCAD Electrical";

        /// <summary>
        /// The earlier product's name.
        /// </summary>
        public const string EarlierProduct = ProductFamily + " 2001";

        /// <summary>
        /// The earlier product's registry key.
        /// </summary>
        public const string EarlierKey = @"Software\Vendor\Host\R1.0\ACE-1:409";

        /// <summary>
        /// The current product's registry key.
        /// </summary>
        public const string CurrentKey = @"Software\Vendor\Host\R2.0\ACE-2:409";

        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkPath);

        /// <summary>
        /// Lays out both products in the folder if it is not there, writes their registry keys
        /// (the earlier one only when asked, else it is removed) and returns the current product's
        /// host settings.
        /// </summary>
        /// <param name="folder">a folder whose path is all lower case, as ProductInfo stores paths</param>
        /// <param name="withEarlier">whether the earlier product is registered</param>
        public static HostApplicationServices Create(string folder, bool withEarlier)
        {
            string root = Path.GetFullPath(folder);
            if (root != root.ToLowerInvariant())
            {
                throw new ArgumentException("The sample folder's path must be lower case: " + root);
            }
            if (!Directory.Exists(root))
            {
                LayOut(Path.Combine(root, "r1"), true);
                LayOut(Path.Combine(root, "r2"), false);
            }

            Register(CurrentKey, ProductFamily + " 2002", Path.Combine(root, "r2"));
            if (withEarlier)
            {
                Register(EarlierKey, EarlierProduct, Path.Combine(root, "r1"));
            }
            else
            {
                Registry.LocalMachine.DeleteSubKeyTree(EarlierKey, false);
            }

            HostApplicationServices current = new HostApplicationServices();
            current.RegistryProductRootKey = CurrentKey;
            current.LocalRootFolder = Path.Combine(root, "r2", "local") + "/";
            current.RoamableRootFolder = Path.Combine(root, "r2", "roaming") + "/";
            return current;
        }

        private static void Register(string key, string productName, string folder)
        {
            using (RegistryKey product = Registry.LocalMachine.CreateSubKey(key))
            {
                product.SetValue("ProductName", productName);
                product.SetValue("ACADLocation", Path.Combine(folder, "install"));
            }
            using (RegistryKey user = Registry.CurrentUser.CreateSubKey(key))
            {
                user.SetValue("RoamingUserMyDocsAcadeFolder", Path.Combine(folder, "docs"));
                user.SetValue("RoamableRootFolder", Path.Combine(folder, "roaming"));
                user.SetValue("LocalRootFolder", Path.Combine(folder, "local"));
            }
            using (RegistryKey profiles = Registry.CurrentUser.CreateSubKey(key + @"\Profiles"))
            {
                profiles.SetValue("", "<<ACADE>>");
            }
            using (RegistryKey general = Registry.CurrentUser.CreateSubKey(key + @"\Profiles\<<ACADE>>\General"))
            {
                general.SetValue("ACAD", Path.Combine(folder, "roaming", "support") + ";" + Path.Combine(folder, "install"));
            }
        }

        /// <summary>
        /// One product's folders and files. The code checks some folders under mixed-case names
        /// before it lower-cases them, so those get a mixed-case link as well.
        /// </summary>
        private static void LayOut(string folder, bool earlier)
        {
            string aeData = Path.Combine(folder, "docs", "aedata");
            string support = Path.Combine(folder, "roaming", "support");
            Directory.CreateDirectory(aeData);
            Directory.CreateDirectory(Path.Combine(folder, "local"));
            Directory.CreateDirectory(Path.Combine(support, "user"));
            Directory.CreateDirectory(Path.Combine(folder, "install", "libs"));
            symlink("libs", Path.Combine(folder, "install", "Libs"));
            symlink("aedata", Path.Combine(folder, "docs", "AeData"));

            foreach (string name in new string[] { "catalogs/catalog.mdb", "catalogs/footprint.mdb", "plc/plc.mdb" })
            {
                Write(Path.Combine(aeData, name), "sample database of " + Path.GetFileName(folder));
            }
            symlink("catalogs", Path.Combine(aeData, "Catalogs"));
            symlink("plc", Path.Combine(aeData, "Plc"));

            Write(Path.Combine(aeData, "wd.env"),
                "* Environment settings",
                "WD,%PF_DIR%/support/",
                earlier ? "WD_SCRATCH,%WD_DIR%/temp/" : "WD_SCRATCH,%WD_DIR%/scratch/",
                earlier ? "WD_PROJ,%WD_DIR%/projects/" : "*");
            Write(Path.Combine(support, "menu.dat"),
                "**M100=*STANDARD",
                "Schematic symbols",
                earlier ? "Push Buttons|pb.png|PB1" : "Push Button|pb.png|PB1",
                earlier ? "Selector Switch|ss.png|SS1" : "");
            if (earlier)
            {
                File.AppendAllText(Path.Combine(support, "menu.dat"), "**M200=*PANEL\nPanel symbols\nTerminal|term.png|TRM\n");
            }
            Write(Path.Combine(support, "lines.lin"),
                ";; Line types",
                "*BORDER,Border __ __ . __ __ .",
                "A,.5,-.25,.5,-.25,0,-.25");
            if (earlier)
            {
                File.AppendAllText(Path.Combine(support, "lines.lin"), "*DASHED,Dashed __ __ __\nA,.5,-.25\n");
                Write(Path.Combine(folder, "install", "libs", "s1.dwg"), "symbol s1");
                Write(Path.Combine(folder, "install", "libs", "panel", "p1.dwg"), "panel symbol p1");
                Write(Path.Combine(aeData, "circuits", "c1.dwg"), "user circuit c1");
            }
        }

        private static void Write(string file, params string[] lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines);
        }
    }
}
