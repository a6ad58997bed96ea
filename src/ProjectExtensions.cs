using Microsoft.VisualStudio.Shell;
using System;

namespace Esri.prosdk_utilities {
    public static class ProjectExtensions {
        public static string ProjectPath(this EnvDTE.Project project) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ProjectPath));
            // FullPath holds the project's folder, so appending FileName gives the project file,
            // e.g. "C:\src\Addin" + "Addin.csproj" → "C:\src\Addin\Addin.csproj".
            return System.IO.Path.Combine(project.Properties.Item("FullPath").Value.ToString(), project.Properties.Item("FileName").Value.ToString());
        }
        public static bool IsProSDK(this EnvDTE.Project project) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsProSDK));
            // validate that the project is .Net framework ProSDK C# or VB project
            if (project.CodeModel == null || project.Properties == null) {
                return false;
            }

            if (project.CodeModel.Language != EnvDTE.CodeModelLanguageConstants.vsCMLanguageCSharp && project.CodeModel.Language != EnvDTE.CodeModelLanguageConstants.vsCMLanguageVB) {
                return false;
            }

            // open the project file as XML
            var projectPath = ProjectPath(project);
            // Reads the project file from disk, so unsaved reference changes in the IDE are not
            // seen. A missing or malformed file throws to the caller.
            var xmlDoc = System.Xml.Linq.XDocument.Load(projectPath);
            var NS = xmlDoc.Root.GetDefaultNamespace();
            // One hint path containing either library name is enough.
            return ProjectAndSolutionHelper.CheckXmlForReference(xmlDoc, NS, "HintPath", new[] { "ArcGIS.Core", "ArcGIS.Desktop" });
        }

        /// <summary>
        /// Find a config.daml file in the project
        /// </summary>
        /// <param name="project"></param>
        /// <param name="save"></param>
        /// <returns>if found, the config.daml project item, otherwise null</returns>
        public static EnvDTE.ProjectItem FindConfigDotDamlFile(this EnvDTE.Project project, bool save = false) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(FindConfigDotDamlFile));
            return project.FindFile(Helpers.Defaults.ConfigDamlFile, save);
        }

        /// <summary>
        /// Find a config.xml file in the project
        /// </summary>
        /// <param name="project"></param>
        /// <param name="save"></param>
        /// <returns>if found, the config.xml project item, otherwise null</returns>
        public static EnvDTE.ProjectItem FindConfigDotXmlFile(this EnvDTE.Project project, bool save = false) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(FindConfigDotXmlFile));
            return project.FindFile(Helpers.Defaults.ConfigXmlFile, save);
        }

        /// <summary>
        /// Search the project for a file with the specified name
        /// </summary>
        /// <param name="project"></param>
        /// <param name="fileName"></param>
        /// <param name="save"></param>
        /// <returns>Project item if found with the specified fileName</returns>
        public static EnvDTE.ProjectItem FindFile(this EnvDTE.Project project, string fileName, bool save = false) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(FindFile));
            EnvDTE.ProjectItem retVal = null;

            foreach (var itm in project.ProjectItems) {
                retVal = FindFileInternal((EnvDTE.ProjectItem)itm, fileName, save);
                if (retVal != null) {
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Depth-first: an item's children are searched before the item itself, and the first match
        /// wins. The name comparison ignores case, so "Config.DAML" matches "config.daml".
        /// </summary>
        internal static EnvDTE.ProjectItem FindFileInternal(EnvDTE.ProjectItem pi, string fileName, bool save = false) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(FindFileInternal));
            if (pi.ProjectItems != null) {
                foreach (var itm in pi.ProjectItems) {
                    var found = FindFileInternal((EnvDTE.ProjectItem)itm, fileName, save);
                    if (found != null) {
                        return found;
                    }
                }
            }

            if (pi.Name.ToLower().CompareTo(fileName.ToLower()) == 0) {
                // When save is requested, only the matched item is saved, and only if it has
                // unsaved changes.
                if (save && pi.Saved != true) {
                    pi.Save();
                }

                return pi;
            }

            return null;
        }
    }
}
