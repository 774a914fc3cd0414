namespace Autodesk.Ace.AceMigrationUtil
{
    /// <summary>
    /// What a catalog database merge keeps of the destination.
    /// </summary>
    public struct DatabaseOptions
    {
        public bool maintainUserFields;
        public bool maintainTextValue;
        public bool maintainWebLink;
    }
}
