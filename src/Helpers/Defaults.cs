/*
 * Holds the fixed names and lists that the DAML ID generator and schema writer read: file names,
 * folder, element and attribute names, which DAML files to scan, and which ids to leave out.
 */
using System.Collections.Generic;

namespace Esri.prosdk_utilities.Helpers
{
  internal class Defaults
  {
    public static readonly string[] VSProjElements = { "UsingTask", "HintPath", "Import", "StartProgram", "Import", "Error", "Error" };
    /// <summary>
    /// Holds seven entries, as VSProjElements does; two of them are empty strings.
    /// </summary>
    public static readonly string[] VSProjAttributes = { "AssemblyFile", "", "Project", "", "Condition", "Text", "Condition" };
    public static readonly string DAMLElement = "ArcGIS";
    public static readonly string XMLElement = "ESRI.Configuration";
    public static readonly string SchemaLocAttribute = "schemaLocation";

    /// <summary>
    /// The trailing backslash is kept; WriteToSchema combines the install folder, this folder and
    /// schemaFile into the path of the schema it reads.
    /// </summary>
    public static readonly string binFolder = $@"bin\";
    public static readonly string schemaFile = "ArcGIS.Desktop.Framework.xsd";
    public static readonly string schemaFileLocal = "ArcGIS.Desktop.Framework.Local.xsd";
    /// <summary>
    /// The trailing space matters: WriteToSchema appends the encoded local schema URI straight
    /// after it, so xsi:schemaLocation gets a namespace and a location separated by whitespace.
    /// </summary>
    public static readonly string schemaExtra = "http://schemas.esri.com/DADF/Registry ";
    public static readonly string ConfigDamlFile = "Config.daml";
    public static readonly string ConfigXmlFile = "Config.xml";
    public static readonly string launchSettingJson = "launchSettings.json";
    /// <summary>
    /// AddDamlIds only processes a DAML file whose full path ends with one of these names, ignoring
    /// case.
    /// </summary>
    public static readonly List<string> ExtensionList = new List<string> { "ADCore.daml", "ADGeoDatabase.daml", "ADGeoProcessing.daml", "ADMapping.daml", "ADWorkflow.daml", "ArcGISLayout.daml", "DataReviewer.daml", "DesktopExtensions.daml", "Editing.daml", "TaskAssistant.daml", "NetworkAnalysisFacility.daml" };
    /// <summary>
    /// AddDamlIds skips any id that starts with one of these strings, so a longer id sharing one of
    /// these prefixes is skipped too.
    /// </summary>
    public static readonly string[] ExcludeIDs = new[] {"esri_layouts_graphicalSelectTool",
        "esri_networkanalysis_utility_Flash_NetworkElement",
        "esri_networkanalysis_utility_NavigateTo_NetworkElement",
        "esri_networkanalysis_utility_PanTo_NetworkElement",
        "esri_networkanalysis_utility_Select_AllNetworkElements",
        "esri_networkanalysis_utility_Select_NetworkElement",
        "esri_networkanalysis_utility_featurePropertiesTool",
        "esri_networkanalysis_utility_Implemented_Condition",
        "esri_networkanalysis_utility_ConnectivityInfo_Pane",
        "esri_networkanalysis_utility_ConnectivityInfo_ContextMenu",
        "esri_networkanalysis_utility_ConnectivityInfo_RootContextMenu" };

  }
}
