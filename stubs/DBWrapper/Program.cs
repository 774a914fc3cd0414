// Stand-in for the external database helper that the plug-in's DBWrapperProcess runs. The real
// helper opens and merges the databases; their format can't be opened here, so this one checks
// the command line and the files, backs the destination up as a merge does, and leaves the
// contents alone.
using System;
using System.IO;

namespace DBWrapper
{
    /// <summary>
    /// Takes one command line whose fields are separated by two spaces:
    /// ValidateDB  -C|-F|-P  file  isSource, or
    /// MergeDatabase  -C|-F|-P  title  source  destination  overwrite  [flags and category strings].
    /// Exits with 0 on success.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                string[] fields = string.Join(" ", args).Split(new string[] { "  " }, StringSplitOptions.None);
                if (fields.Length == 4 && fields[0] == "ValidateDB" && FlagPositions(fields[1]) != null)
                {
                    bool.Parse(fields[3]);
                    FileInfo database = new FileInfo(fields[2]);
                    if (database.Exists && database.Length > 0)
                    {
                        return 0;
                    }
                    throw new ArgumentException("Not a database: " + fields[2]);
                }
                if (fields[0] == "MergeDatabase" && fields.Length > 1 && FlagPositions(fields[1]) != null)
                {
                    Merge(fields, FlagPositions(fields[1]));
                    return 0;
                }
                throw new ArgumentException("Unknown command: " + string.Join(" ", args));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// The positions of the true/false fields of a merge, by database switch; the last one
        /// ends the command. Null for an unknown switch.
        /// </summary>
        private static int[] FlagPositions(string databaseSwitch)
        {
            switch (databaseSwitch)
            {
                case "-C":
                    // overwrite, user fields, text values, web links
                    return new int[] { 5, 6, 7, 8 };
                case "-F":
                    // overwrite
                    return new int[] { 5 };
                case "-P":
                    // overwrite, three unused flags, input, output and combo strings, category overwrite
                    return new int[] { 5, 6, 7, 8, 12 };
            }
            return null;
        }

        private static void Merge(string[] fields, int[] flagPositions)
        {
            if (fields.Length != flagPositions[flagPositions.Length - 1] + 1)
            {
                throw new ArgumentException("Wrong number of fields: " + fields.Length);
            }
            foreach (int position in flagPositions)
            {
                bool.Parse(fields[position]);
            }
            string source = fields[3];
            string destination = fields[4];
            if (!File.Exists(source) || !File.Exists(destination))
            {
                throw new FileNotFoundException("Missing database: " + (File.Exists(source) ? destination : source));
            }

            // The backup sits beside the destination: name.bak, then name1.bak, name2.bak...
            string folder = Path.GetDirectoryName(destination);
            string name = Path.GetFileNameWithoutExtension(destination);
            string backup = Path.Combine(folder, name + ".bak");
            for (int i = 1; File.Exists(backup); i++)
            {
                backup = Path.Combine(folder, name + i + ".bak");
            }
            File.Copy(destination, backup);
        }
    }
}
