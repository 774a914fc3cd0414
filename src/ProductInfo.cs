/*
 * Builds and caches the filesystem locations of the running AutoCAD Electrical product and of
 * every other AutoCAD Electrical release found in the registry, for use when migrating data
 * between them. The static constructor fills the current product's paths, then scans the registry
 * for other installed releases, then picks a default selection, and that order matters because the
 * scan starts from the current product's registry root. Paths come from HKLM (product name,
 * install location) and HKCU (per-user folders and profile search paths), with filesystem checks
 * and profile search paths as fallbacks. Every stored path is lowercased with the current culture,
 * and most directory paths end in a backslash so subfolder names can simply be appended.
 */
namespace Autodesk.Ace.AceMigrationUtil {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Text;
  using Microsoft.Win32;
  using Autodesk.AutoCAD.DatabaseServices;

  public sealed class ProductInfo {
    // Built-in dir template (%CSIDL_...%) WinApi defines this constant as CSIDL_COMMON_DOCUMENTS
    private const int CSIDL_COMMON_DOCUMENTS = 46;          
    /// <summary>
    /// Key into m_installedProductInfo, or the IDS_CUSTOM resource string when the setter gets an
    /// unknown name; set only through SelectedProduct or SetDefaultProduct.
    /// </summary>
    private static string m_selectedProduct;		
    /// <summary>
    /// Paths of the running product, filled once by PopulateCurrentProductInfo from
    /// HostApplicationServices and the registry.
    /// </summary>
    private static ProductPaths m_currentProductInfo = new ProductPaths();
    /// <summary>
    /// Other installed releases keyed by their full registry ProductName; the sorted order is what
    /// lets SetDefaultProduct take the last key as the newest release.
    /// </summary>
    private static SortedDictionary<string, ProductPaths> m_installedProductInfo = new SortedDictionary<string, ProductPaths>();

    /// <summary>
    /// Order is required: PopulateInstalledProducts splits
    /// m_currentProductInfo.registryProductRootKey, and SetDefaultProduct reads the dictionary that
    /// PopulateInstalledProducts fills.
    /// </summary>
    static ProductInfo() {
      ProductInfo.PopulateCurrentProductInfo();
      ProductInfo.PopulateInstalledProducts();
      ProductInfo.SetDefaultProduct();
    }

    private ProductInfo() {
    }

    public static string SelectedProduct {
      get {
        return m_selectedProduct;
      }
      set {
        // Any name that is not an installed product, including null or empty, becomes the
        // IDS_CUSTOM string, and SelectedProductInfo then returns null for it.
        if (!(string.IsNullOrEmpty(value)) && ProductInfo.m_installedProductInfo.ContainsKey(value)) {
          m_selectedProduct = value;
        } else {
          m_selectedProduct = Properties.Resources.IDS_CUSTOM;
        }
      }
    }

    public static string[] InstalledProducts {
      get {
        if (ProductInfo.m_installedProductInfo == null || ProductInfo.m_installedProductInfo.Count < 1) {
          return new string[0];
        } else {
          // Keys come out in the dictionary's sorted order, so index 0 is the lowest name and the
          // last index the highest.
          ArrayList prodKeys = new ArrayList(ProductInfo.m_installedProductInfo.Keys);
          return (string[])prodKeys.ToArray(typeof(string)); //convert to string array
        }
      }
    }

    public static ProductPaths CurrentProductInfo {
      get {
        return ProductInfo.m_currentProductInfo;
      }
    }

    public static ProductPaths SelectedProductInfo {
      get {
        // Returns null for the custom selection or when nothing was found, so callers must check
        // before reading paths.
        if ((ProductInfo.m_selectedProduct != null) && ProductInfo.m_installedProductInfo.ContainsKey(ProductInfo.m_selectedProduct)) {
          return ProductInfo.m_installedProductInfo[m_selectedProduct];
        }
        return null;
      }
    }

    private static void PopulateCurrentProductInfo() {
      // The registry root comes from the host, while the version is parsed from the ProductName
      // value under that root, e.g. "AutoCAD Electrical 2010" gives "2010".
      ProductInfo.m_currentProductInfo.registryProductRootKey = HostApplicationServices.Current.RegistryProductRootKey;
      
      string currentProductName = ProductInfo.GetProductName(ProductInfo.m_currentProductInfo.registryProductRootKey);
      string currentProductVersion = ProductInfo.GetProductVersion(currentProductName);
      
      ProductInfo.m_currentProductInfo.localRootFolder = HostApplicationServices.Current.LocalRootFolder.ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.roamableRootFolder = HostApplicationServices.Current.RoamableRootFolder.ToLower(System.Globalization.CultureInfo.CurrentCulture);
      // Lines below depend on earlier ones: wd.env, Catalogs and Plc are looked up inside
      // aeDataFolder, Libs inside installDir, and User inside supportDir, which itself is built
      // from roamableRootFolder.
      ProductInfo.m_currentProductInfo.aeDataFolder = ProductInfo.GetAeDataFolder(ProductInfo.m_currentProductInfo.registryProductRootKey, currentProductVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.installDir = ProductInfo.GetAppInstallDir(ProductInfo.m_currentProductInfo.registryProductRootKey).ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.wdEnvFile = ProductInfo.GetWdEnv(ProductInfo.m_currentProductInfo.aeDataFolder, ProductInfo.m_currentProductInfo.registryProductRootKey, currentProductVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.supportDir = ProductInfo.GetSupport(ProductInfo.m_currentProductInfo.roamableRootFolder).ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.libraryDir = ProductInfo.GetLibsDir(ProductInfo.m_currentProductInfo.installDir, ProductInfo.m_currentProductInfo.registryProductRootKey, currentProductVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.catalogsDir = ProductInfo.GetCatalogsDir(ProductInfo.m_currentProductInfo.aeDataFolder, ProductInfo.m_currentProductInfo.registryProductRootKey, currentProductVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.plcDir = ProductInfo.GetPlcDir(ProductInfo.m_currentProductInfo.aeDataFolder, ProductInfo.m_currentProductInfo.registryProductRootKey, currentProductVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
      ProductInfo.m_currentProductInfo.userDir = ProductInfo.GetUserDir(ProductInfo.m_currentProductInfo.supportDir).ToLower(System.Globalization.CultureInfo.CurrentCulture);
    }

    public static void SetDefaultProduct() {
      //set selected product to be the latest version installed by the user
      if (ProductInfo.InstalledProducts.Length > 0)
        ProductInfo.m_selectedProduct = ProductInfo.InstalledProducts[ProductInfo.InstalledProducts.Length - 1];
    }

    public static void PopulateInstalledProducts() {
      string regKey = ProductInfo.m_currentProductInfo.registryProductRootKey;
      
      // For a root such as "A\B\C\D\E\", strParts[0..2] give the shared root "A\B\C" and
      // strParts[3] is "D", the branch holding the running product.
      string[] strParts = regKey.Split('\\');

      // Open the first keys of the product's registry root and list their subkeys.
      string acadeRootKey = strParts[0] + "\\" + strParts[1] + "\\" + strParts[2];
      RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(acadeRootKey);
      string[] rootSubKeys = rootKey.GetSubKeyNames();

      foreach (string lang in rootSubKeys) {
        //exclude the current product from any searches done	for	other ACADE products	installed.
        if (!(strParts[3].Equals(lang, System.StringComparison.CurrentCultureIgnoreCase))) {
          RegistryKey acadeLangKey = rootKey.OpenSubKey(lang);
          if (acadeLangKey != null) {
            string[] langSubKeys = acadeLangKey.GetSubKeyNames();
            foreach (string langSubKey in langSubKeys) {
              ProductPaths productPath = new ProductPaths();
              // Each candidate root is rebuilt as root\branch\subkey\ and read the same way as the
              // current product, except that root folders come from HKCU instead of the host.
              productPath.registryProductRootKey = acadeRootKey + "\\" + lang + "\\" + langSubKey + "\\";
              string productName = ProductInfo.GetProductName(productPath.registryProductRootKey);
              string productVersion = ProductInfo.GetProductVersion(productName);
              // Only keys whose ProductName contains "AutoCAD Electrical" and yields a third word
              // as version are kept; if two keys share a name, the first one found wins.
              if (productName.Contains("AutoCAD Electrical") && !(string.IsNullOrEmpty(productVersion)) && !ProductInfo.m_installedProductInfo.ContainsKey(productName)) {
                productPath.localRootFolder = ProductInfo.GetLocalRootFolder(productPath.registryProductRootKey).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.roamableRootFolder = ProductInfo.GetRoamableRootFolder(productPath.registryProductRootKey).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.installDir = ProductInfo.GetAppInstallDir(productPath.registryProductRootKey).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.aeDataFolder = ProductInfo.GetAeDataFolder(productPath.registryProductRootKey, productVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.wdEnvFile = ProductInfo.GetWdEnv(productPath.aeDataFolder, productPath.registryProductRootKey, productVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.supportDir = ProductInfo.GetSupport(productPath.roamableRootFolder).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.libraryDir = ProductInfo.GetLibsDir(productPath.installDir, productPath.registryProductRootKey, productVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.catalogsDir = ProductInfo.GetCatalogsDir(productPath.aeDataFolder, productPath.registryProductRootKey, productVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.plcDir = ProductInfo.GetPlcDir(productPath.aeDataFolder, productPath.registryProductRootKey, productVersion).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                productPath.userDir = ProductInfo.GetUserDir(productPath.supportDir).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                ProductInfo.m_installedProductInfo.Add(productName, productPath);
              }
            }
            acadeLangKey.Close();
          }
        }
      }

      rootKey.Close();
    }

    private static string GetAppInstallDir(string rootRegKey) {
      RegistryKey productRootKey = Registry.LocalMachine.OpenSubKey(rootRegKey);
      // ACADLocation is preferred and Location is the fallback; with neither the result is an
      // empty string.
      object regVal = productRootKey.GetValue("ACADLocation");
      if (regVal == null)
        regVal = productRootKey.GetValue("Location");
      if (productRootKey != null)
        productRootKey.Close();
      if (regVal == null)
        return string.Empty;
      string appFolder = regVal.ToString();
      // A trailing backslash is added so later "{0}Libs\" formats give a proper path, e.g.
      // "c:\acade" becomes "c:\acade\" and then "c:\acade\libs\".
      if (!appFolder.EndsWith("\\", System.StringComparison.CurrentCultureIgnoreCase))
        appFolder = appFolder + "\\";
      return appFolder;
    }

    private static string GetProductName(string rootRegKey) {
      RegistryKey productRootKey = Registry.LocalMachine.OpenSubKey(rootRegKey);
      string prodName = null;
      if (productRootKey != null) {
        // GetSafeRegString yields null for a missing key or value; it is turned into an empty
        // string so callers can call Contains and Split without a null check.
        prodName = ProductInfo.GetSafeRegString(productRootKey, "ProductName");
        productRootKey.Close();
      }
      if (prodName == null) {
        prodName = string.Empty;
      }
      return prodName;
    }

    private static string StripWOWFromCURegKey(string rootRegKey) {
      string regKey = rootRegKey;
      // The HKLM path is reused under HKCU, which has no Wow6432Node level; removing 12 characters
      // drops the 11-letter name plus the following backslash, e.g. "Software\Wow6432Node\X"
      // becomes "Software\X".
      int index = regKey.IndexOf("Wow6432Node");
      if (index != -1) {
        regKey = regKey.Remove(index, 12);
      }
      return regKey;
    }

    private static string GetSafeRegString(RegistryKey regKey, string sRegVal) {
      object regVal = null;
      string strVal = null;
      if (regKey != null) {
        regVal = regKey.GetValue(sRegVal);
        if (regVal != null)
          strVal = regVal.ToString();
      }
      return strVal;
    }

    private static string GetRoamableRootFolder(string rootRegKey) {
      try {
        RegistryKey productRootKey = Registry.CurrentUser.OpenSubKey(ProductInfo.StripWOWFromCURegKey(rootRegKey));
        object regVal = productRootKey != null ? productRootKey.GetValue("RoamableRootFolder") : null;
        if (productRootKey != null)
          productRootKey.Close();
        if (regVal == null) {
          // Without a per-user RoamableRootFolder the install folder is used instead, so
          // supportDir then points at the install folder's Support subfolder.
          return ProductInfo.GetAppInstallDir(rootRegKey);
        } else {
          string appFolder = regVal.ToString();
          if (!appFolder.EndsWith("\\", System.StringComparison.CurrentCultureIgnoreCase))
            appFolder = appFolder + "\\";
          return appFolder;
        }
      } catch {
        return string.Empty;
      }
    }

    private static string GetLocalRootFolder(string rootRegKey) {
      try {
        RegistryKey productRootKey = Registry.CurrentUser.OpenSubKey(ProductInfo.StripWOWFromCURegKey(rootRegKey));
        // Unlike the roamable folder there is no fallback: a missing value gives an empty string,
        // and any exception also ends in an empty string.
        object regVal = productRootKey.GetValue("LocalRootFolder");
        if (productRootKey != null)
          productRootKey.Close();
        if (regVal == null) {
          return string.Empty;
        } else {
          string appFolder = regVal.ToString();
          if (!appFolder.EndsWith("\\", System.StringComparison.CurrentCultureIgnoreCase))
            appFolder = appFolder + "\\";
          return appFolder;
        }
      } catch {
        return string.Empty;
      }
    }

    private static string GetAeDataFolder(string rootRegKey, string productVersion) {
      string aeDataFolder;

      try {
        aeDataFolder = string.Empty;
        //get user data folder stored on reg this is the preferred value
        RegistryKey aeRegKey = Registry.CurrentUser.OpenSubKey(ProductInfo.StripWOWFromCURegKey(rootRegKey));
        // Three sources are tried in turn: this registry value plus "AeData\", then the user
        // profile's My Documents path for the version, then the profile search paths; the first
        // two must also pass IsAeDataFolder.
        object regVal = aeRegKey != null ? aeRegKey.GetValue("RoamingUserMyDocsAcadeFolder") : null;
        if (aeRegKey != null)
          aeRegKey.Close();

        if (regVal != null) {
          aeDataFolder = System.IO.Path.Combine(regVal.ToString(), @"AeData\");
          if (!string.IsNullOrEmpty(aeDataFolder) && System.IO.Directory.Exists(aeDataFolder) && ProductInfo.IsAeDataFolder(aeDataFolder))
            return aeDataFolder;
        }
        //if not was found on reg then search %logonuser%\my documents\Acade %ver%\AeData  this is the second preferred.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        string userPathFormat = "{0}\\My Documents\\Acade {1}\\AeData\\";
        aeDataFolder = string.Format(culture, userPathFormat, System.Environment.GetEnvironmentVariable("USERPROFILE"), productVersion);
        if (!string.IsNullOrEmpty(aeDataFolder) && System.IO.Directory.Exists(aeDataFolder) && ProductInfo.IsAeDataFolder(aeDataFolder))
          return aeDataFolder;

        //otherwise we just search the path for AeData dir, which comes back without the ending backslash
        aeDataFolder = ProductInfo.FindFirstDefaultSupportFile(true, "AeData", rootRegKey);
        // FindFirstDefaultSupportFile returns a Path.Combine result without a trailing backslash,
        // so one is added to match the other two sources.
        if (!string.IsNullOrEmpty(aeDataFolder) && !aeDataFolder.EndsWith("\\"))
          aeDataFolder = aeDataFolder + "\\";
        return aeDataFolder;
      } catch {
        return string.Empty;
      }
    }

    private static bool IsAeDataFolder(string folder) {
      // A folder counts as AeData only if a direct subfolder named Catalogs or Plc, in any letter
      // case, holds at least one .mdb file at its top level; subfolders of those are not searched.
      string[] dirs = System.IO.Directory.GetDirectories(folder);
      string dir = string.Empty;
      foreach (string dirName in dirs) {
        dir = System.IO.Path.GetFileName(dirName);
        if (dir.Equals("Catalogs", System.StringComparison.CurrentCultureIgnoreCase) || dir.Equals("Plc", System.StringComparison.CurrentCultureIgnoreCase)) {
          if (System.IO.Directory.GetFiles(dirName, "*.mdb").Length > 0)
            return true;
        }
      }
      return false;
    }

    private static string GetProductVersion(string product) {
      //parse version from full product name
      if (string.IsNullOrEmpty(product)) {
        return string.Empty;
      }
      // Splits on single spaces and takes the third word, so "AutoCAD Electrical 2010" gives
      // "2010"; a name with fewer than three words gives an empty string.
      string[] components = product.Split(new char[] { ' ' });
      if (components.Length >= 3)
        return components[2];
      return string.Empty;
    }

    private static string GetWdEnv(string aeDataFolder, string rootRegKey, string productVersion) {
      if (!string.IsNullOrEmpty(aeDataFolder)) {
        // The path is returned only if wd.env exists inside aeDataFolder; otherwise the result is
        // empty and no other location is searched.
        string envPath = System.IO.Path.Combine(aeDataFolder , "wd.env");
        if (!string.IsNullOrEmpty(envPath) && System.IO.File.Exists(envPath))
          return envPath;
      } 
      //No wd.env on the file system.
      return string.Empty;
    }

    private static string GetSupport(string roamableRootFolder) {
      // An empty roamable folder gives an empty support path, which GetUserDir then turns into the
      // relative "User\".
      if (string.IsNullOrEmpty(roamableRootFolder))
        return string.Empty;
      string supportPathFormat = "{0}Support\\";
      string supportFolder = string.Format(System.Globalization.CultureInfo.CurrentCulture, supportPathFormat, roamableRootFolder);
      return supportFolder;
    }

    private static string GetLibsDir(string installDir, string rootRegKey, string productVersion) {
      string libraryPathFormat = "{0}Libs\\";
      string libraryFolder = string.Format(System.Globalization.CultureInfo.CurrentCulture, libraryPathFormat, installDir);
      if (System.IO.Directory.Exists(libraryFolder))
        return libraryFolder;

      //legacy location folder
      StringBuilder sb = new StringBuilder(255);
      // Fallback folder is the shared Common Documents folder (CSIDL 46), read into a
      // 255-character buffer.
      NativeMethods.SHGetFolderPath(0, CSIDL_COMMON_DOCUMENTS, 0, 0, sb);
      //sb.ToString() holds the common shared documents folder
      if (!string.IsNullOrEmpty(sb.ToString())) {
        libraryPathFormat = "{0}\\Autodesk\\Acade {1}\\Libs\\";
        // With Common Documents "C:\Users\Public\Documents" and version "2010" this checks
        // "C:\Users\Public\Documents\Autodesk\Acade 2010\Libs\".
        libraryFolder = string.Format(System.Globalization.CultureInfo.CurrentCulture, libraryPathFormat, sb.ToString(), productVersion);
        if (System.IO.Directory.Exists(libraryFolder))
          return libraryFolder;
      }
      //if all else failed we just search the path for the Libs folder
      return ProductInfo.FindFirstDefaultSupportFile(true, "Libs", rootRegKey);
    }

    private static string GetCatalogsDir(string aeDataFolder, string rootRegKey, string productVersion) {
      if (!string.IsNullOrEmpty(aeDataFolder)) {
        string pathFormat = "{0}Catalogs\\";
        // Relies on aeDataFolder ending in a backslash; the folder must exist or an empty string
        // is returned.
        string catalogFolder = string.Format(System.Globalization.CultureInfo.CurrentCulture, pathFormat, aeDataFolder);
        if (!string.IsNullOrEmpty(catalogFolder) && System.IO.Directory.Exists(catalogFolder))
          return catalogFolder;
      }
      return string.Empty;
    }

    private static string GetPlcDir(string aeDataFolder, string rootRegKey, string productVersion) {
      if (!string.IsNullOrEmpty(aeDataFolder)) {
        string pathFormat = "{0}Plc\\";
        // Same pattern as GetCatalogsDir with the Plc subfolder.
        string plcFolder = string.Format(System.Globalization.CultureInfo.CurrentCulture, pathFormat, aeDataFolder);
        if (!string.IsNullOrEmpty(plcFolder) && System.IO.Directory.Exists(plcFolder))
          return plcFolder;
      }
      return string.Empty;
    }

    private static string GetUserDir(string supportDir) {
      string userPathFormat = "{0}User\\";
      // No existence check is made here, unlike the Catalogs and Plc lookups.
      string userFolder = string.Format(System.Globalization.CultureInfo.CurrentCulture, userPathFormat, supportDir);
      return userFolder;
    }

    public static string GetDefaultProfile(string rootRegKey) {
      try {
        // The default profile name is the unnamed default value of the HKCU Profiles key; an
        // absent value or key gives an empty string.
        RegistryKey productRootKey = Registry.CurrentUser.OpenSubKey(ProductInfo.StripWOWFromCURegKey(rootRegKey) + @"\Profiles");
        string profileName = string.Empty;
        if (productRootKey != null) {
          //need a null check because object is returned null if there is no value in profile
          if (productRootKey.GetValue("") != null)
            profileName = productRootKey.GetValue("").ToString();
          productRootKey.Close();
        }
        return profileName;
      } catch {
        return string.Empty;
      }
    }

    public static string FindFirstProfileSupportFile(bool isACAD, string fileName, string rootRegKey) {
      try {
        // isACAD reads the "ACAD" search path from profiles whose names contain ACADE; otherwise
        // the "Support" value is read from any profile.
        string regKey = "ACAD";
        
        if (!isACAD) {
          regKey =  "Support";
        }
       
        string profileValue = ProductInfo.GetRootRegistryValue(rootRegKey, regKey, isACAD);
        // Splits the semicolon list into at most 100 entries; anything past the 99th separator
        // stays inside the last entry.
        string[] searchPaths = profileValue.Split(new char[] { ';' }, 100);
        foreach (string searchPath in searchPaths) {
          if (!string.IsNullOrEmpty(searchPath)) {
            string foundPath = Path.Combine(searchPath, fileName);
            //if it has no extension it may be a folder search and if it is an extension it must be a file path
            if (string.IsNullOrEmpty(Path.GetExtension(fileName))) { 
              //perform directory search
              if (!Directory.Exists(foundPath))
                continue;
              else
                return foundPath;
            }
            //perform file search
            if (File.Exists(foundPath))
              return foundPath;
          }
        }
        return string.Empty;
      } catch {
        return string.Empty;
      }
    }

    public static string FindFirstDefaultSupportFile(bool isACAD, string fileName, string rootRegKey) {
      // Same search as FindFirstProfileSupportFile with the same arguments.
      return ProductInfo.FindFirstProfileSupportFile(isACAD, fileName, rootRegKey);
    }

    public static ProductPaths GetInstalledProductInfo(string product) {
      // The dictionary indexer throws KeyNotFoundException for an unknown name, so callers should
      // pass a value taken from InstalledProducts.
      return m_installedProductInfo[product];
    }

    public static string GetRootRegistryValue(string rootRegKey, string regValName, bool isACAD) {
      try {
        // Profiles live under HKCU at the stripped product root, e.g. "Software\X" gives
        // "Software\X\Profiles\", and each profile keeps its values in a General subkey.
        string profileKey = string.Format("{0}\\Profiles\\", ProductInfo.StripWOWFromCURegKey(rootRegKey));
        RegistryKey productRootKey = Registry.CurrentUser.OpenSubKey(profileKey);

        if (productRootKey == null)
          return string.Empty;

        string[] profileSubKeys = productRootKey.GetSubKeyNames();
        string sKeyCheck = "ACADE";
        string value = string.Empty;
        object regVal = null;
        
        foreach (string profileName in profileSubKeys) {
          //for ACAD values only profiles whose name contains ACADE are searched
          if (!string.IsNullOrEmpty(profileName)) {
            // The match is case-insensitive, so profiles named "acade" or "<<ACADE>>" both qualify
            // when isACAD is true.
            if (isACAD && (!profileName.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains(sKeyCheck.ToLower(System.Globalization.CultureInfo.CurrentCulture))))
              continue;
            //open the profile's General key and read the value
            RegistryKey generalKey = Registry.CurrentUser.OpenSubKey(profileKey + profileName + @"\General");
            if (generalKey != null) {
              // Profiles are tried in the order returned by GetSubKeyNames, and a missing or empty
              // value moves on to the next profile.
              regVal = generalKey.GetValue(regValName);
              generalKey.Close();
              //return the first non-empty value
              if (regVal != null) {
                value = regVal.ToString();
                if (!string.IsNullOrEmpty(value)) {
                  // The Profiles key is closed on both the found and the not-found paths; an
                  // exception skips the close and returns an empty string.
                  productRootKey.Close();
                  return value;
                }
              }
            }
          }
        }
        productRootKey.Close();
        return string.Empty;
      } catch {
        return string.Empty;
      }
    }
  }
}
