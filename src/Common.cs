using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Text;
using Autodesk.Ace.AceMigrationUtil.Properties;

namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// Common class about some help functions
    /// </summary>
    public sealed class Common
    {
        // display path size for Overwrite/Preserve dialog box
        public const int DISPLAY_PATH_LEN = 60;

        // display file length
        public const int DISPLAY_EXTERNAL_FILE_LEN = 45;
        // Common help chm file
        public const string ACEHELPFILENAME = "ADMACE_7_0.chm";
        
        /// <summary>
        /// Empty common constructor
        /// </summary>
        private Common() { }

                /// <summary>
        /// Get value of string resource
        /// </summary>
        /// <param name="name">field name of string resource</param>
        /// <returns>a string value of the specified string resource</returns>
        public static string GetElementName(string name)
        {
            // get specified string resource
            return Resources.ResourceManager.GetString(name);
        }
        
        /// <summary>
        /// Validate specified files
        /// </summary>
        /// <param name="files">multiple files that will be validated</param>
        /// <param name="validExts">valid extensions, can be null</param>
        /// <param name="pathOnly">only validate path not files</param>
        /// <returns>if the specified files are validated:
        /// true - validated;
        /// false - not validated.
        /// </returns>
        public static bool ValidateFiles(string files, string validExts, bool pathOnly)
        {
            // A file with no directory part inherits the directory of the last entry that had one,
            // so "c:\a\x.mdb;y.mdb" checks c:\a\y.mdb.
            string file;
            string curDirectory;
            
            // Any exception, such as invalid path characters, makes the whole list invalid rather
            // than escaping to the caller.
            try
            {
                // null string validated:
                if (string.IsNullOrEmpty(files))
                {
                    // Null or empty input is rejected, but a list made only of separators such as
                    // ";;" yields no entries and returns true.
                    return false;
                }
                
                if (validExts == null)
                {
                    // An empty extension list means no extension can match unless "*" is present,
                    // so every file then fails.
                    validExts = string.Empty;
                }
                
                // make sure one is file, it will contain correct path
                files = files.ToLower(System.Globalization.CultureInfo.CurrentCulture);
                // The input is lower-cased before splitting, so extensions in validExts must also
                // be lower case to match.
                file = string.Empty;
                curDirectory = string.Empty;

                // validate multiple file one by one
                foreach (string currentFile in files.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    file = currentFile;
                    // Path.GetDirectoryName throws on invalid characters; the catch below turns
                    // that into false.
                    if (!string.IsNullOrEmpty(Path.GetDirectoryName(file)))
                    {
                        curDirectory = Path.GetDirectoryName(file);
                    }
                    else
                    {
                        // Until an entry with a directory is seen, curDirectory is empty and the
                        // bare name is kept as is, resolved against the working directory.
                        file = Path.Combine(curDirectory, file);
                    }

                    if (pathOnly)
                    {
                        // In path-only mode any entry with an extension fails, because a path here
                        // is expected to name a folder.
                        if (!string.IsNullOrEmpty(Path.GetExtension(file)))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // The leading dot is stripped so "x.mdb" gives "mdb" for the substring
                        // test against validExts.
                        string extension = Path.GetExtension(file).TrimStart(new char[] {'.'});
                    
                        // if valid extensions are not in "*" wildcard
                        if (!validExts.Contains("*"))
                        {
                            // validate file external name
                            if (string.IsNullOrEmpty(extension) || !validExts.Contains(extension))
                            {
                                // The match is a plain substring test, so "md" is accepted when
                                // validExts holds "mdb".
                                return false;
                            }
                        }
                    }

                    // while validate file existed or not
                    if (!FileExisted(file))
                    {
                        // Existence is checked last, after the format tests, and the first missing
                        // entry stops the loop.
                        return false;
                    }
                }
                
                // all the files are validated, it may be empty string
                return true;
            }
            catch
            {
                // A failure on any entry rejects the whole list.
                return false;
            }
        }
        
        /// <summary>
        /// Check specified file existed or not
        /// </summary>
        /// <param name="file">file name</param>
        /// <returns>if the specified file existed:
        /// true - existed;
        /// false - not existed.
        /// </returns>
        public static bool FileExisted(string file)
        {
            // Every failure, including IO and security errors, reports the file as missing.
            try
            {
                if(string.IsNullOrEmpty(file))
                {
                    return false;
                }
                
                // target file or directory
                if (string.IsNullOrEmpty(Path.GetExtension(file)))
                {
                    // A name without an extension is treated as a folder and checked as a
                    // directory.
                    return System.IO.Directory.Exists(file);
                }

                // directory of the file
                string directory = GetDirectory(file);

                // The folder comes from GetDirectory, which always ends with a separator and uses
                // only the first ';' entry.
                if (!System.IO.Directory.Exists(directory))
                {
                    return false;
                }

                // filename wildcard validation
                if (Path.GetFileNameWithoutExtension(file).Equals("*"))
                {
                    // A "*" base name such as "*.mdb" only needs the folder to exist; no matching
                    // file is required.
                    return true;
                }

                // filename of the target file validated
                string filename = Path.GetFileName(file);
                string[] splitFiles = filename.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                if (splitFiles.Length > 0)
                {
                    // split file validation
                    foreach (string str in splitFiles)
                    {
                        // GetFiles treats the name as a search pattern, so wildcards like "a?.mdb"
                        // pass when any file matches.
                        if (System.IO.Directory.GetFiles(directory, Path.GetFileName(str)).Length == 0)
                        {
                            return false;
                        }
                    }
                    
                    // all files are existed
                    return true;
                }
                
                // Reached only when the file name part holds nothing but separators.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Read files contain
        /// </summary>
        /// <param name="file">file path, cannot be null</param>
        /// <returns>string collection for the files contained in specified file</returns>
        public static Collection<string> ReadFileInfo(string file)
        {
            // Precondition: the file must exist; a missing file or read error makes the
            // StreamReader throw to the caller.
            Collection<string> listFiles = new Collection<string>();

            // use StreamReader class to read contents
            using (StreamReader reader = new StreamReader(file, Encoding.Default))
            {
                // Lines are read in the system ANSI code page, so the list file must be in that
                // encoding.
                while (!reader.EndOfStream)
                {
                    // empty line will be added too
                    listFiles.Add(reader.ReadLine());
                }
            }
            
            // return list
            return listFiles;
        }

        /// <summary>
        /// Create specified path if it is not existed
        /// </summary>
        /// <param name="path">file path</param>
        public static void CreatePath(string path)
        {
            // Empty paths are skipped; creation errors such as access denied are not caught here.
            if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Squid the specified path
        /// </summary>
        /// <param name="path">specified path</param>
        /// <param name="displayLen">display length</param>
        /// <param name="start">start point</param>
        /// <param name="end">end point</param>
        /// <returns>the squid path</returns>
        public static string SquishPath(string path, int displayLen, int start, int end)
        {
            // Precondition: start and end must not exceed path.Length, or Substring throws.
            if (path.Length <= displayLen)
            {
                return path;
            }

            // With start 10 and end 20 a 70-char path becomes its first 10 chars, "...\...", then
            // its last 20.
            string midString = path.Substring(path.Length - end);
            string leftString = path.Substring(0, start);
            return string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}...\\...{1}", leftString, midString);
        }
        
        /// <summary>
        /// Validate the specified option
        /// </summary>
        /// <param name="option">specified option</param>
        /// <param name="copyType">copy type</param>
        /// <returns>
        /// true - valid
        /// false - invalid
        /// </returns>
        public static bool ValidOption(string option, CopyType copyType)
        {
            // The option is a ';' list of localized resource names, compared ignoring case.
            if (string.IsNullOrEmpty(option))
            {
                return false;
            }
            
            string[] optionArr = option.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            
            // At least one copy or merge choice is required; overwrite alone is rejected.
            bool isCopyMergeSel = false;
            foreach (string str in optionArr)
            {
                if (str.Equals(Resources.IDS_OPTION_COPY, StringComparison.CurrentCultureIgnoreCase)
                     || str.Equals(Resources.IDS_OPTION_MERGE, StringComparison.CurrentCultureIgnoreCase))
                {
                    isCopyMergeSel = true;
                }
                
                if (!str.Equals(Resources.IDS_OPTION_OVERWRITE, StringComparison.CurrentCultureIgnoreCase) 
                    && !str.Equals(Resources.IDS_OPTION_COPY, StringComparison.CurrentCultureIgnoreCase) 
                    && !str.Equals(Resources.IDS_OPTION_MERGE, StringComparison.CurrentCultureIgnoreCase)) 
                {
                    // Any token other than overwrite, copy or merge makes the whole option
                    // invalid.
                    return false;
                }
            }
            
            if (!isCopyMergeSel)
            {
                return false;
            }
            
            // invalid combine in such situation
            if (copyType == CopyType.FileCopy)
            {
                // A plain file copy cannot merge; this is a substring test on the lower-cased
                // text.
                if (option.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains((Resources.IDS_OPTION_MERGE).ToLower(System.Globalization.CultureInfo.CurrentCulture)))
                {
                    return false;
                }
            }
            else
            {
                if (option.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains((Resources.IDS_OPTION_COPY).ToLower(System.Globalization.CultureInfo.CurrentCulture)) 
                    && option.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains((Resources.IDS_OPTION_MERGE).ToLower(System.Globalization.CultureInfo.CurrentCulture)))
                {
                    // For database types, copy and merge together are rejected since only one can
                    // be applied.
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Get directory of the specified file path
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns>the directory for  specified file</returns>
        public static string GetDirectory(string filePath)
        {
            // directory default value, if it cannot be got for some reason
            try
            {
                // Failures return an empty string rather than throwing.
                if (string.IsNullOrEmpty(filePath))
                {
                    return string.Empty;
                }

                // check multiple files
                string[] files = filePath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Only the first entry of a ';' list decides the folder.
                if (files.Length > 1)
                {
                    // use first file directory
                    filePath = files[0]; 
                }

                // get directory path
                string directory = string.Empty;
                // A value without an extension is taken to be the folder itself.
                if (!string.IsNullOrEmpty(Path.GetExtension(filePath)))
                {
                    directory = Path.GetDirectoryName(filePath);
                    // A bare file name lies in the working directory.
                    if (directory.Length == 0)
                    {
                        directory = ".";
                    }
                }
                else
                {
                    directory = filePath;
                }

                // make sure the directory ends with a separator
                if (!directory.EndsWith("\\"))
                {
                    // The trailing separator lets callers append a file name directly.
                    directory += "\\";
                }

                return directory;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Check the path contains illegal character
        /// </summary>
        /// <param name="path">the path that will be checked</param>
        /// <returns>
        /// true - contains illegal character
        /// false - does not contain illegal character
        /// </returns>
        public static bool HasIllegalCharacter(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            // Checks only path characters, not the stricter file-name set, so '*' and '?' pass.
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return true;
            }

            return false;
        }
    }
}
