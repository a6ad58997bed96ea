using Microsoft.Win32;
using System;

namespace Esri.prosdk_utilities.Helpers
{
  public static class MSIHelper
  {
    /// <summary>
    /// Reads the install folder and version that the ArcGIS installer writes to the registry:
    /// SOFTWARE\ESRI\ArcGISPro for an empty product name, else SOFTWARE\ESRI\ArcGIS + productName.
    /// </summary>
    /// <param name="productName">Empty for ArcGIS Pro, or a product such as "AllSource".</param>
    /// <returns>The install folder and version, or null when the product is not installed.</returns>
    public static Tuple<string, string> GetInstallDirAndVersion(string productName = "")
    {
      var keyName = string.IsNullOrEmpty(productName) ? @"SOFTWARE\ESRI\ArcGISPro" : @"SOFTWARE\ESRI\ArcGIS" + productName;
      using (var key = Registry.LocalMachine.OpenSubKey(keyName))
      {
        if (key == null)
          return null;
        var installDir = key.GetValue("InstallDir") as string;
        if (string.IsNullOrEmpty(installDir))
          throw new InvalidOperationException(Resources.InstallDirMissing);
        var version = key.GetValue("Version") as string;
        if (string.IsNullOrEmpty(version))
          throw new InvalidOperationException(Resources.VersionMissing);
        return new Tuple<string, string>(installDir, version);
      }
    }
  }
}
