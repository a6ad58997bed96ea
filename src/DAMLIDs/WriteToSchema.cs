using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;
using Esri.prosdk_utilities.Helpers;

namespace Esri.prosdk_utilities.DAMLIDs
{
  class WriteToSchema
  {
    private ProjectAndSolutionHelper _hlpr;
    public WriteToSchema(ProjectAndSolutionHelper hlpr)
    {
      _hlpr = hlpr;
    }

    /// <summary>
    /// Copies the installed schema, adds each id to ST_ID, saves it next to Config.daml and points
    /// Config.daml's schemaLocation at the copy.
    /// </summary>
    public void Exec(List<string> masterListOfIds)
    {
      ThreadHelper.ThrowIfNotOnUIThread();

      // this is the main folder under installation folder
      string fromSchemaFilePath = Path.Combine(Path.Combine(MSIHelper.GetInstallDirAndVersion().Item1, Defaults.binFolder), Defaults.schemaFile);
      // Checked first so a missing install schema gives a clear message rather than a load error.
      if (!File.Exists(fromSchemaFilePath))
        throw new FileNotFoundException($"The schema file {fromSchemaFilePath} does not exist");

      // add the ids to the ST_ID enumeration and save the result as a local schema file
      // next to the config.daml
      XDocument doc = XDocument.Load(fromSchemaFilePath);
      XNamespace nsXS = XNamespace.Get("http://www.w3.org/2001/XMLSchema");
      // Requires every simpleType to have a name and an ST_ID type with a restriction; otherwise
      // this throws NullReferenceException.
      XElement restriction = doc.Element(nsXS + "schema").Elements(nsXS + "simpleType").FirstOrDefault(elem => elem.Attribute("name").Value == "ST_ID").Element(nsXS + "restriction");

      foreach (string id in masterListOfIds)
      {
        restriction.Add(new XElement(nsXS + "enumeration", new XAttribute("value", id)));
      }
      // The literal "true" is also accepted as an ID value.
      restriction.Add(new XElement(nsXS + "enumeration", new XAttribute("value", "true")));
     

      string cfgDotDaml = _hlpr.ActiveProject.FindConfigDotDamlFile(true).GetFullPath();
      // Any earlier local schema in that folder is overwritten.
      string updatedSchemaFilePath = Path.Combine(Path.GetDirectoryName(cfgDotDaml), Defaults.schemaFileLocal);
      doc.Save(updatedSchemaFilePath);

      // modify the config.daml, updating the schema property to point to the just modified schema file

      // beginning of doc
      XDocument config = XDocument.Load(cfgDotDaml);
      XNamespace NS = config.Root.GetDefaultNamespace();
      XElement root = Helper.GetRootElement(config, NS);
      if (root == null)
        throw new NullReferenceException("No root element in the config.daml");
      XNamespace nsXSI = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");

      XAttribute schemaLocationAttribute = root.Attribute(nsXSI + Defaults.SchemaLocAttribute);
      // important!  Need to URI encode if there are special characters (i.e.: space)
      string uri = Helper.EncodeURL(updatedSchemaFilePath);
      string updatedSchema = Defaults.schemaExtra + uri;
      root.Attribute(nsXSI + Defaults.SchemaLocAttribute).SetValue(updatedSchema);
      config.Save(cfgDotDaml);
    }
  }
}
