namespace Autodesk.Ace.AceMigrationUtil {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.IO;
  using Autodesk.AutoCAD.DatabaseServices;
  using Autodesk.AutoCAD.Geometry;
  using LispDataType = Autodesk.AutoCAD.Runtime.LispDataType;

  /// <summary>
  /// Merges table styles between two drawing files through native calls taking LISP-style result
  /// buffers.
  /// </summary>
  internal class TableStyleProcess : FileProcess {
    public TableStyleProcess(string source, string destination, bool overwrite, string processType, string copyMergeOption, CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions,
      string defaultSource, string defaultDestination)
      : base(source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup, otherOptions,
      defaultSource, defaultDestination) {
    }

    /// <summary>
    /// A read-only destination is skipped but still reported as success.
    /// </summary>
    public override bool Merge() {
      //check that dest is not a read-only file
      if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
        return true;
      ArrayList sourceStyles = GetStyleNames(Source);
      ArrayList destStyles = GetStyleNames(Destination);
      if (sourceStyles == null || destStyles == null)
        return false;
      
      if (m_overwrite) {
        // The backup is taken before any style is copied, so it holds the destination as it was.
        m_backupPath = BackupFile(Destination);
      }

      //heres where we just perform copies
      foreach (string style in sourceStyles) {
        CopyTableStyle(style);
      }

      //delete the temporary .bak file next to the destination
      string backup = Path.ChangeExtension(Destination, ".bak");
      if (File.Exists(backup))
        File.Delete(backup);

      return true;
    }

    private static ArrayList GetStyleNames(string file) {
      try {
        using (ResultBuffer cmdArgs = new ResultBuffer())
        using (ResultBuffer names = new ResultBuffer()) {  //output result buffer, filled with the style names
          //add file to readin table styles from
          cmdArgs.Add(new TypedValue((int)LispDataType.Text, file));
          // The output buffer is seeded with one empty text entry before the native call fills it;
          // that entry is read back as a name too.
          names.Add(new TypedValue((int)DxfCode.Text, string.Empty));
          try { NativeMethods.DbxGetTStyle(cmdArgs.UnmanagedObject, names.UnmanagedObject); } catch (Exception) { return null; }  //a failed read is a failure, not an empty list
          ArrayList styleNames = new ArrayList();
          foreach (TypedValue tv in names) {
            if (tv.TypeCode.Equals((short)LispDataType.Text))
              styleNames.Add(tv.Value);
          }
          return styleNames;
        }
      } catch (Exception) { }
      // Null means failure; callers must test for it before enumerating.
      return null; //the calling method will handle with a failure
    }

    /// <summary>
    /// Failures are swallowed, so one failing style does not stop the remaining copies.
    /// </summary>
    private void CopyTableStyle(string name) {
      try {
        using (ResultBuffer cmdArgs = new ResultBuffer()) {
          //add file to readin table styles from
          cmdArgs.Add(new TypedValue((int)LispDataType.Text, Source));
          cmdArgs.Add(new TypedValue((int)LispDataType.Text, Destination));
          cmdArgs.Add(new TypedValue((int)LispDataType.Text, name));
          if (this.m_overwrite) //overwrite style if it exists
            NativeMethods.DbxOverwriteTStyle(cmdArgs.UnmanagedObject);
          else
            NativeMethods.DbxCopyTStyle(cmdArgs.UnmanagedObject);
        }
      } catch (Exception) { }
    }
  }
}
