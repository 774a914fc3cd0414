namespace Autodesk.Ace.AceMigrationUtil {
  using Autodesk.Ace.AceMigrationUtil.Properties;

  using System;
  using System.ComponentModel;
  using System.Data.OleDb;
  using System.IO;
  using System.Windows.Forms;

  /// <summary>
  /// Validates and merges footprint lookup databases by sending command lines to an external
  /// database helper.
  /// </summary>
  public class FootprintLookupDBProcess : DBProcess {
    public FootprintLookupDBProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption,
      CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions,
      string defaultSource, string defaultDestination)
      : base(source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup, otherOptions,
      defaultSource, defaultDestination) {
    }

    public override bool ValidateContent(string file, bool isSource) {
      try {
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
          return false;

        //readonly destination files are accepted without validation
        if (!isSource && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
          return true;

        // Fields are separated by two spaces, so a path holding single spaces stays one field.
        string cmdLine = "ValidateDB  -F  " + file + "  " + isSource.ToString();
        return DBWrapperProcess.ExecDBMerge(cmdLine);  //wd.env may not be set since lisp is not loaded
      } catch (Exception e) { //return the error so that we can write a log
        ErrMsg = e.Message;
        return false;
      }
    }

    /// <summary>
    /// As in validation, a read-only destination is left as is and counted as success.
    /// </summary>
    public override bool Merge() {
      //check that dest is not a read-only file
      if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        return true;

      bool bResult = false;
      string cmdLine = "MergeDatabase  -F  " + Properties.Resources.IDS_FOOTPRINT_MERGE_STATUS_TITLE + "  " + Source + "  " + Destination + "  " + this.Overwrite.ToString();
      bResult = DBWrapperProcess.ExecDBMerge(cmdLine);  //wd.env may not be set since lisp is not loaded
      // The backup path is recorded whatever the merge result, so the log can point to it.
      this.BackupPath = this.GetBackupFilePath(Destination);
      return bResult;
    }
  }
}
