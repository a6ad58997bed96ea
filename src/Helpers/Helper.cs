/*
 * Small XML, URI and install-check helpers shared by the DAML tools.
 */
using EnvDTE;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Esri.prosdk_utilities.Helpers
{
  public static class Helper
  {
    public static IEnumerable<XElement> GetElements(System.Xml.Linq.XDocument projectFile, System.Xml.Linq.XNamespace NS, string elname)
    {
      return projectFile.Descendants(NS + elname);
    }

    /// <summary>
    /// The NS argument is not used; the result is just the document root, which is null for an
    /// empty document.
    /// </summary>
    public static XElement GetRootElement(System.Xml.Linq.XDocument projectFile, System.Xml.Linq.XNamespace NS)
    {
      return projectFile.Root;
    }
    public static string EncodeURL(string path)
    {
      System.Web.HttpUtility.UrlPathEncode(path);
      Uri myUri = new Uri(path);
      return myUri.AbsoluteUri;
    }

    public static bool DoesArcGISProExist()
    {
      if (MSIHelper.GetInstallDirAndVersion() == null)
        return false;
      return true;
    }
  }
}
