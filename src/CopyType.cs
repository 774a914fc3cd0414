namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// How the steps of a settings group are carried out; the settings file names the member in
    /// its copyType attribute.
    /// </summary>
    public enum CopyType
    {
        FileCopy,
        FileMerge,
        DatabaseMerge,
        CategoryMerge,
    }
}
