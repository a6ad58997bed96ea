/*
 * Wraps the Visual Studio automation object to find the project the ProSDK commands act on and to
 * tell whether a project or the solution references the ArcGIS Pro assemblies. The constructor
 * picks the project once. Init must then run to check that project and fill in the language and
 * DAML ID file name, which stay empty until it does. Detection loads each project file as XML and
 * looks for matching HintPath values. Per-project answers are cached by project file path for the
 * life of the helper, and every member that touches DTE requires the UI thread.
 */
using Esri.prosdk_utilities.Helpers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Esri.prosdk_utilities {
        public class ProjectAndSolutionHelper {
            private EnvDTE.DTE _dte = null;
            private EnvDTE.Project _prj = null;
            private EnvDTE.Solution _sln = null;

            private string _damlIdFileName = "";
            private string _language = "";

            /// <summary>
            /// Maps a project file path to whether that project references ArcGIS Pro, filled
            /// lazily by SolutionHasProSDKProject so that repeat calls on the same helper skip
            /// reloading project files.
            /// </summary>
            private Dictionary<string, bool> _projectLutForProSDK = new Dictionary<string, bool>();

            public ProjectAndSolutionHelper(EnvDTE.DTE dte) {
                ThreadHelper.ThrowIfNotOnUIThread(".ctor");
                _dte = dte;
                _sln = dte.Solution;
                // The project is chosen here, so a helper reflects the selection at the moment it
                // was built, and the project may be null when nothing fits.
                _prj = GetActiveProject(dte);
            }

            public void Init() {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(Init));
                if (_prj == null) {
                    throw new ArgumentNullException("The project is null");
                }

                if (_prj.CodeModel == null) {
                    throw new NotSupportedException("This project type is not supported");
                }

                // Only C# and VB are accepted: a C# project yields Daml.cs and "C#", and any other
                // language throws, leaving both fields empty.
                if (_prj.CodeModel.Language == EnvDTE.CodeModelLanguageConstants.vsCMLanguageCSharp) {
                    _damlIdFileName = "Daml.cs";
                    _language = "C#";
                } else if (_prj.CodeModel.Language == EnvDTE.CodeModelLanguageConstants.vsCMLanguageVB) {
                    _damlIdFileName = "Daml.vb";
                    _language = "VB";
                } else {
                    throw new NotSupportedException("This project language type is not supported");
                }
            }

            public EnvDTE.Project ActiveProject { get { return _prj; } }
            public EnvDTE.Solution Solution { get { return _sln; } }

            public string Language { get { return _language; } }

            public string DamlIdFileName { get { return _damlIdFileName; } }

            public bool SolutionHasProSDKProject() {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(SolutionHasProSDKProject));
                // Stops at the first project found to reference Pro, so later projects are neither
                // checked nor cached on that call.
                foreach (EnvDTE.Project prj in _sln.Projects) {
					var projPath = prj.ProjectPath();
					if (!_projectLutForProSDK.ContainsKey(projPath))
						_projectLutForProSDK[projPath] = prj.IsProSDK();

                    if (_projectLutForProSDK[projPath]) // look up previous cached results
                        return true;
                }
                return false;
            }

            public void ShowErrorMessage(string message, string title) {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(ShowErrorMessage));
                IVsUIShell uiShell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));
                Guid clsid = Guid.Empty;
                ErrorHandler.ThrowOnFailure(uiShell.ShowMessageBox(0, ref clsid, title, message, string.Empty, 0, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST, OLEMSGICON.OLEMSGICON_INFO, 0, out int result));
            }

            /// <summary>
            /// This function loops through the XML document looking for the two Esri ProSDK assembly reference paths.
            /// </summary>
            /// <param name="xmlDoc">XML document to search (or Item Group)</param>
            /// <param name="NS">XML Namespace for the document</param>
            /// <param name="element">XML element to scan</param>
            /// <returns></returns>
            internal static bool CheckXmlForReference(XDocument xmlDoc, XNamespace NS, string element, string[] matchStrings) {
                var elements = Helpers.Helper.GetElements(xmlDoc, NS, element);

                if (elements.Count() == 0 || elements == null) {
                    return false;
                }

                var hintPath = "";
                foreach (XElement itm in elements) {
                    hintPath = itm.Value;
                    // Matching is a case-insensitive substring test on each element's text, so a
                    // HintPath ending in ArcGIS.Desktop.Framework.dll matches ArcGIS.Desktop, and
                    // the first hit returns true.
                    foreach (var matchString in matchStrings) {
                        if (hintPath.Contains(matchString, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
                return false;
            }

            private EnvDTE.Project GetActiveProject(EnvDTE.DTE dte) {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(GetActiveProject));
                EnvDTE.Project activeProject = null;

                // Projects selected in Solution Explorer come first; only when nothing is selected
                // does the search fall back to the first solution project that references Pro.
                Array ActiveSolutionProjects = dte.ActiveSolutionProjects as Array;
                if (ActiveSolutionProjects is Array && ActiveSolutionProjects.Length > 0) {
                    // With several projects selected only the first is used, and a first entry
                    // that is not a project yields null.
                    activeProject = ActiveSolutionProjects.GetValue(0) as EnvDTE.Project;
                } else {
                    foreach (EnvDTE.Project prj in dte.Solution.Projects) {
                        if (prj.IsProSDK()) {
                            return prj;
                        }
                    }
                }

                return activeProject;
            }
        }
}
