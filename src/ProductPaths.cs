namespace Autodesk.Ace.AceMigrationUtil
{
    // Store here all variable stringified versions of Env vars in the template
    public class ProductPaths
    {
        /// <summary>
        /// Plain fields with no defaults. Any field left unassigned stays null.
        /// </summary>
        public string localRootFolder;
        public string registryProductRootKey;
        public string roamableRootFolder;
        public string aeDataFolder;
        public string installDir;
        public string wdEnvFile;
        public string supportDir;
        public string libraryDir;
        public string catalogsDir;
        public string plcDir;
        public string userDir;
    }
}
