using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using System.Xml.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;
using System.Web.Script.Serialization;
using Microsoft.VisualStudio.Shell.Interop;
using Esri.prosdk_utilities.Helpers;
namespace Esri.prosdk_utilities.FixReference
{
    class FixArcGISProReferences
    {
        /// <summary>
        /// Fix broken arcgis pro references in an addins vb.proj file.
        /// Checks if config.daml has a AddInInfo product of ArcGISAllSource
        /// due to differences in bin path.
        /// </summary>
        /// <param name="helper">Helper for accessing the current project.</param>
        /// <param name="fixSolution">Whether to fix all projects in the solution or only the project in the active document window.</param>
        public static void FixArcGISProRef(ProjectAndSolutionHelper helper, bool fixSolution)
        {
            // EnvDTE objects such as the solution and its projects must be used on the UI thread,
            // so this throws when called from any other thread.
            ThreadHelper.ThrowIfNotOnUIThread("FixArcGISProRef");
            // Only fix the active project
            if (!fixSolution)
            {
                FixProjectArcGISProRef(helper, helper.ActiveProject);
                return;
            }

            // Fix every Pro SDK project in the solution
            foreach (Project prjItem in helper.Solution.Projects)
            {
                // Projects that are not Pro SDK add-ins are left untouched. If one project throws,
                // the projects after it are not processed, and the ones before it stay saved.
                if (!prjItem.IsProSDK())
                    continue;
                FixProjectArcGISProRef(helper, prjItem); // update the project references    
            }
        }
        /// <summary>
        /// Fix broken external bin path dependency in an attmpt to fix the broken build references due to variation
        /// in installation path
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="project"></param>
        private static void FixProjectArcGISProRef(ProjectAndSolutionHelper helper, Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread("FixProjectArcGISProRef");
            var projectFileName = project.ProjectPath();
            // Write access to the project file and the config file is checked before either is
            // saved, so a read-only config cannot leave the project file half updated.
            if (!WriteAccess(projectFileName))
            {
                throw new InvalidOperationException($"Unable to access {projectFileName}. Check if the file is read-only.");
            }
            // config.daml is preferred and config.xml is the fallback. An empty path means there
            // is no config file: the project is treated as Pro and the schema step is skipped.
            var configItem = project.FindConfigDotDamlFile(true) ?? project.FindConfigDotXmlFile(true);
            var configDamlPath = configItem?.GetFullPath() ?? "";
            if (!string.IsNullOrEmpty(configDamlPath) && !WriteAccess(configDamlPath))
            {
                throw new InvalidOperationException("Unable to access " + configDamlPath + ". Check if the file is read-only.");
            }
            // Determine product
            var isAllSourceProject = IsAllSourceProject(configDamlPath);

            // open the project file as xDocument
            var xmlDoc = XDocument.Load(projectFileName);
            var NS = xmlDoc.Root.GetDefaultNamespace();
            // The edition must be known before this call because it chooses the install folder. An
            // empty name selects Pro and "AllSource" selects AllSource.
            var newVersionPath = GetNewProBinPath(isAllSourceProject ? "AllSource" : string.Empty);
            var dicProAssemblies = BuildAssemblyPathDictionary(newVersionPath);
            
            // fix any HintPath that point to the wrong path
            if (FindBadProBinPath(xmlDoc, NS, dicProAssemblies))
            {
                // VSProjElements and VSProjAttributes are parallel lists read by the same index,
                // so they must have the same length.
                for (int i = 0; i < Defaults.VSProjElements.Count(); i++)
                {
                    FixDocument(xmlDoc, NS, Defaults.VSProjElements[i], Defaults.VSProjAttributes[i], dicProAssemblies);
                }
                xmlDoc.Save(projectFileName);
            }

            // Fix the schemaLocation of the config.daml so the IntelliSense works correctly
            if (!string.IsNullOrEmpty(configDamlPath))
            {
                var built_in_xmldoc = XDocument.Load(configDamlPath);
                var built_in_NS = built_in_xmldoc.Root.GetDefaultNamespace();
                FixConfigFile(built_in_xmldoc, built_in_NS, Defaults.SchemaLocAttribute, newVersionPath);
                built_in_xmldoc.Save(configDamlPath);
            }
            
            // Find potential launch setting json file to update the ExecutablePath
            var files = Directory.GetFiles(Directory.GetParent(projectFileName).FullName, Defaults.launchSettingJson, SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                return;
            }
            var path = files[0];
            if (string.IsNullOrEmpty(path))
                return;
            if (!WriteAccess(path))
            {
                throw new InvalidOperationException($"Unable to access {path}. Check if the file is read-only.");
            }
            FixLaunchSettingsFile(path, newVersionPath, isAllSourceProject); 
        }

        private static bool IsAllSourceProject(string configDamlPath)
        {
            var isAllSourceProject = false;
            try
            {
                if (string.IsNullOrEmpty(configDamlPath))
                {
                    return isAllSourceProject;
                }
                var built_in_xmldoc = XDocument.Load(configDamlPath);
                var built_in_NS = built_in_xmldoc.Root.GetDefaultNamespace();
                var addInInfo = built_in_xmldoc.Root.Element(built_in_NS + "AddInInfo");
                if (addInInfo != null)
                {
                    var productName = addInInfo.Attribute("product")?.Value;
                    if (productName != null)
                    {
                        // A missing AddInInfo element or product attribute leaves the project
                        // treated as Pro.
                        isAllSourceProject = productName.Equals("ArcGISAllSource", StringComparison.OrdinalIgnoreCase);
                    }                   
                }
            }
            catch (FileNotFoundException)
            {
                throw new InvalidOperationException("Unable to access " + configDamlPath + ". Check if the file is read-only.");
            }
            return isAllSourceProject;
        }

        /// <summary>
        /// The order of these calls matters because the first path found for a file name is the one
        /// kept. The filters are matched against lowercased names, so they must be lowercase.
        /// </summary>
        private static Dictionary<string, string> BuildAssemblyPathDictionary(string newProBinPath)
        {
            Dictionary<string, string> proAssemblies = new Dictionary<string, string>();

            // Iterate through support and bin directories
            CollectFilePathDirectory(proAssemblies, newProBinPath, "*.exe", "arcgis");

            // Collect the expected dlls and targets files.
            CollectFilePathDirectory(proAssemblies, newProBinPath, "*.dll", "proapp");
            CollectFilePathDirectory(proAssemblies, newProBinPath, "*.dll", "arcgis");
            CollectFilePathDirectory(proAssemblies, newProBinPath, "*.dll", "microsoft.web.webview2");
            CollectFilePathDirectory(proAssemblies, newProBinPath, "*.dll", "cefsharp");
            CollectFilePathDirectory(proAssemblies, newProBinPath, "*.targets", "esri");
            return proAssemblies;
        }

        private static Dictionary<string, string> CollectFilePathDirectory(Dictionary<string, string> appendToDictionary, string newProBinPath, string fileSpec, string fileNameFilter)
        {
            foreach (string file in Directory.GetFiles(newProBinPath, fileSpec, SearchOption.AllDirectories))
            {
                string bin_file = Path.GetFileName(file).ToLower();
                // When a name occurs in several subfolders, only the first path returned is kept.
                // A filter is a substring test, so "arcgis" matches that text anywhere in the
                // name.
                if (bin_file.Contains(fileNameFilter) && !appendToDictionary.ContainsKey(bin_file))
                {
                    appendToDictionary.Add(bin_file, file);
                }
            }

            return appendToDictionary;
        }

        /// <summary>
        /// Check Write Access to fileName
        /// </summary>
        /// <param name="fileName">Name of file to check</param>
        /// <returns>Returns true/false</returns>
        private static bool WriteAccess(string fileName)
        {
            // Any matching Deny rule for WriteData wins over every Allow rule, which is why deny
            // rules are scanned first. With no Allow rule that grants WriteData, the result is
            // false.
            if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
                return false;

            bool writeAllow = false; bool writeDeny = false;
            FileSecurity accessControlList;
            try
            {
                accessControlList = File.GetAccessControl(fileName);
            }
            catch (PlatformNotSupportedException)
            {
                // Without access control lists on this platform, the read-only check above decides.
                return true;
            }
            // This includes both explicit and inherited rules, with identities given as SIDs so
            // they can be compared with the current user's SID and group SIDs.
            var accessRules = accessControlList.GetAccessRules(true, true, typeof(SecurityIdentifier));
            IdentityReferenceCollection groups = WindowsIdentity.GetCurrent().Groups;
            String sidCurrentUser = WindowsIdentity.GetCurrent().User.Value;
            foreach (FileSystemAccessRule rule in accessRules.OfType<FileSystemAccessRule>())
            {
                if ((groups.Contains(rule.IdentityReference) || rule.IdentityReference.Value == sidCurrentUser))
                {
                    if (rule.AccessControlType == AccessControlType.Deny)
                    {
                        if ((rule.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData)
                        {
                            writeDeny = true;
                        }
                    }
                }
            }
            if (writeDeny)
                return false;
            foreach (FileSystemAccessRule rule in accessRules.OfType<FileSystemAccessRule>())
            {
                if (groups.Contains(rule.IdentityReference) || rule.IdentityReference.Value == sidCurrentUser)
                {
                    if (rule.AccessControlType == AccessControlType.Allow)
                    {
                        if ((rule.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData)
                        {
                            writeAllow = true;
                        }
                    }
                }
            }
            return writeAllow;
        }
        /// <summary>
        /// When using the config.built-in.xml, this updates the schema to the 
        /// current ArcGIS Pro installation.
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="NS"></param>
        /// <param name="schemalocation"></param>
        /// <param name="binFolder"></param>
        private static void FixConfigFile(XDocument xmlDoc, XNamespace NS, string schemalocation, string binFolder)
        {
            // A null root leaves the document unchanged, and the caller saves it as it is.
            var rootNode = Helper.GetRootElement(xmlDoc, NS);
            if (rootNode == null)
                return;
            var ns = XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance");
            var schemaLoc = rootNode.Attribute(ns + schemalocation);

            // The new value is Defaults.schemaExtra followed by the URL-encoded path of the schema
            // file in the bin folder. The root must already carry the xsi schemaLocation
            // attribute, because it is only updated here and never added.
            var schemaUrl = Helper.EncodeURL(Path.Combine(binFolder, Defaults.schemaFile));
            var schemaStr = Defaults.schemaExtra + schemaUrl;
            rootNode.Attribute(ns + schemalocation).SetValue(schemaStr);
        }

        private static void FixLaunchSettingsFile(string launchSettingsFile, string newPath, bool isAllSource)
        {
            const string arcGisProExe = @"ArcGISPro.exe";
            const string allSourceExe = @"ArcGISAllSource.exe";

            var targetExe = isAllSource ? allSourceExe : arcGisProExe;
            var invalidExe = !isAllSource ? allSourceExe : arcGisProExe;
            // Each separator is doubled so the path matches the escaped backslashes in the raw
            // JSON text. For example, C:\Pro\bin\ArcGISPro.exe becomes
            // C:\\Pro\\bin\\ArcGISPro.exe.
            var expectedPath = Path.Combine(newPath, targetExe).Replace($@"{Path.DirectorySeparatorChar}", $@"\{Path.DirectorySeparatorChar}");
            var badPath = expectedPath;
            var json = File.ReadAllText(launchSettingsFile);
            var ser = new JavaScriptSerializer();
            // JavaScriptSerializer turns JSON objects into dictionaries, so each item exposes Key
            // and Value. It is used only to find executablePath. The file itself is changed by
            // text replacement, so all other content and formatting stay as they are.
            dynamic settings = ser.Deserialize<dynamic>(json);
            foreach (dynamic item in settings)
            {
                if (item.Key == @"profiles")
                {
                    foreach (dynamic profile in item.Value)
                    {
                        foreach (dynamic setting in profile.Value)
                        {
                            if (setting.Key == @"executablePath")
                            {
                                var exePath = (string)setting.Value;
                                // The right exe is looked for first. A path naming it only gets a
                                // new root, while a path naming the other edition's exe is
                                // replaced entirely, including the exe name.
                                var exeIndex = exePath.IndexOf(targetExe, StringComparison.OrdinalIgnoreCase);
                                if (exeIndex >= 0)
                                {
                                    // Everything up to and including the exe name is replaced, and
                                    // any text after it is kept.
                                    badPath = exePath.Substring(0, exeIndex + targetExe.Length);
                                    break;
                                }
                                else
                                {
                                    exeIndex = exePath.IndexOf(invalidExe, StringComparison.OrdinalIgnoreCase);
                                    if (exeIndex >= 0)
                                    {
                                        // This profile target the wrong exe in the ExecutablePath
                                        badPath = exePath.Substring(0, exeIndex + invalidExe.Length);
                                        break;
                                    }
                                }
                                // An executablePath naming neither exe clears badPath, so nothing
                                // is rewritten for it.
                                badPath = string.Empty;
                            }
                        }
                        if (!string.IsNullOrEmpty(badPath))
                        {
                            // During JSON serialization, the path gets converted to have a double back-back slash.
                            // That is why we need also check for double back-back slashes, and make sure we fix them as well.
                            badPath = badPath.Replace($@"{Path.DirectorySeparatorChar}", $@"\{Path.DirectorySeparatorChar}");
                            json = json.Replace(badPath, expectedPath);
                            File.WriteAllText(launchSettingsFile, json);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// See if any of the HintPath that reference an assembly
        /// in the ArcGIS Pro bin folder point to the wrong install location.
        /// </summary>
        /// <param name="xmlDoc">XML Document (csproj or vbproj) to check</param>
        /// <param name="NS">XML Namespace for the document (default xmlns="...")</param>
        /// <param name="proAssemblies">Dictionary of file names and expected location in ArcGIS Pro bin folder</param>
        /// <returns></returns>
        private static bool FindBadProBinPath(XDocument xmlDoc, XNamespace NS, Dictionary<string, string> proAssemblies)
        {
            var hintPaths = Helper.GetElements(xmlDoc, NS, "HintPath");
            if (hintPaths.Count() == 0)
                return false;
            if (hintPaths == null)
                return false;
            foreach (var element in hintPaths)
            {
                var val = element.Value;
                // Only the file name identifies a product assembly. References whose names are not
                // in the dictionary are ignored here.
                var bin_file = Path.GetFileName(val).ToLower();
                if (proAssemblies.ContainsKey(bin_file))
                {
                    // The check is a case-insensitive substring test against the installed full
                    // path, and the first mismatch is enough to return true.
                    if (!val.Contains(proAssemblies[bin_file], StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fix an element in the document with new value
        /// </summary>
        /// <param name="xmlDoc">XML document to update</param>
        /// <param name="NS">XML namespace for elements such as (xmlns="...")</param>
        /// <param name="element">Name of the element to update</param>
        /// <param name="attrib">Name of the attribute to update (can be null)</param>
        /// <param name="dicProAssemblies">Dictionary of key=AssemblyName, value=Path of assembly containing assemblies to update.</param>
        private static void FixDocument(XDocument xmlDoc, XNamespace NS, string element, string attrib, Dictionary<string, string> dicProAssemblies)
        {
            var elements = Helper.GetElements(xmlDoc, NS, element);
            if (elements.Count() == 0)
                return;
            if (elements == null)
                return;
            foreach (var e in elements)
            {
                var val = "";
                if (string.IsNullOrEmpty(attrib))
                    val = e.Value;
                else
                {
                    var attrValue = e.Attribute(attrib);
                    if (attrValue == null)
                        continue;
                    val = attrValue.Value;
                }
                var bin_file = Path.GetFileName(val).ToLower();
                // This branch handles names that are not an exact key but contain one.
                if (!dicProAssemblies.ContainsKey(bin_file))
                {
                    foreach(var key in dicProAssemblies.Keys)
                    {
                        if (bin_file.Contains(key)) // Find file that was modified by adding extra versioning, like Microsoft.Web.WebView2.Wpf.1.0.2688.51.dll
                        {
                            int indexFile = val.ToLower().IndexOf(key);
                            int lastIndexFile = indexFile + key.Length;
                            // The volume separator must exist after position 0, so only rooted
                            // paths with a drive letter are rewritten here.
                            int firstIndex = val.ToLower().IndexOf(Path.VolumeSeparatorChar);
                            if (firstIndex > 0 && indexFile >= 0)
                            {
                                // The span from the drive letter through the end of the matched
                                // key is swapped for the installed path, and any text after the
                                // key is kept.
                                var oldPrefix = val.Substring(firstIndex - 1, lastIndexFile - (firstIndex - 1));
                                var replacedPath = val.Replace(oldPrefix, dicProAssemblies[key]);

                                if (string.IsNullOrEmpty(attrib))
                                    e.SetValue(replacedPath);
                                else
                                    e.Attribute(attrib).SetValue(replacedPath);
                            }
                        }
                    }
                    continue;
                }
                    
                // An exact name match replaces the whole value with the installed full path.
                var newPath = dicProAssemblies[bin_file];
                if (string.IsNullOrEmpty(attrib))
                    e.SetValue(newPath);
                else
                    e.Attribute(attrib).SetValue(newPath);

            }
        }
        /// <summary>
        /// Get the bin folder of the ArcGIS Pro installed on this machine.
        /// </summary>
        /// <param name="productName">Specify the product to get install dir for a specific product.</param>
        /// <returns>Returns the path of the bin folder of the installation</returns>
        private static string GetNewProBinPath(string productName)
        {
            // A null result means the requested edition was not found, and the repair stops before
            // any file is changed for this project.
            Tuple<string, string> installPathAndVersion = Esri.prosdk_utilities.Helpers.MSIHelper.GetInstallDirAndVersion(productName);
            if (installPathAndVersion == null)
                throw new Exception("Unable to find ArcGIS " + productName + " installation.");           
            // Item1 is the install folder, and the assemblies are looked up under its bin
            // subfolder.
            return Path.Combine(installPathAndVersion.Item1, "bin");
        }
        private static string GetAssemblyPath(string searchStr)
        {
            Tuple<string, string> installPathAndVersion = Esri.prosdk_utilities.Helpers.MSIHelper.GetInstallDirAndVersion();
            string[] words = searchStr.Split(new[] { @"\bin\" }, StringSplitOptions.None);

            string relpath = installPathAndVersion.Item1 + Esri.prosdk_utilities.Helpers.Defaults.binFolder + words[1];
            return relpath;
        }
    }
}
