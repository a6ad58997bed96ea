/*
 * Runs FixArcGISProRef on copied sample solutions and checks on disk which projects were
 * rewritten. Fix selects a project, or the solution node for null, then initialises a
 * ProjectAndSolutionHelper on that DTE and calls the fixer; its fixSolution flag picks one project
 * or all. AssertPointsAt checks the install paths in a project file, its Config.daml and any
 * launchSettings.json. AssertUnchanged compares a project with the files it was copied from.
 */
using Devenv;
using Esri.prosdk_utilities.FixReference;
using System;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace Esri.prosdk_utilities.Tests {
    public class FixReferencesTests : TestEnvironment {
        [Fact]
        public void ProjectFixPointsTheAddInAtTheInstalledArcGISPro() {
            RegisterInstalls();
            var solution = CopySolution("ProAddIn", "AllSourceAddIn");

            Fix(OpenSolution(solution), "ProAddIn", false);

            AssertPointsAt(Path.Combine(solution, "ProAddIn", "ProAddIn.csproj"), ProInstall, "ArcGISPro.exe");
            // Only the selected project is fixed; the other add-in keeps its copied text.
            AssertUnchanged(solution, "AllSourceAddIn");
        }

        [Fact]
        public void SolutionFixPointsEveryAddInAtItsProduct() {
            RegisterInstalls();
            var solution = CopySolution("AllSourceAddIn", "Library", "ProAddIn", "VBAddIn");

            // Passing null selects the solution node, and fixSolution true fixes every project in
            // it.
            Fix(OpenSolution(solution), null, true);

            AssertPointsAt(Path.Combine(solution, "ProAddIn", "ProAddIn.csproj"), ProInstall, "ArcGISPro.exe");
            AssertPointsAt(Path.Combine(solution, "VBAddIn", "VBAddIn.vbproj"), ProInstall, "ArcGISPro.exe");
            AssertPointsAt(Path.Combine(solution, "AllSourceAddIn", "AllSourceAddIn.csproj"), AllSourceInstall, "ArcGISAllSource.exe");
            AssertUnchanged(solution, "Library");
        }

        [Fact]
        public void FixStopsBeforeAnyChangeWhenItCannotComplete() {
            // Only ArcGIS Pro is registered, so the AllSource install cannot be found.
            Register("ArcGISPro", ProInstall, "3.5.0.57366");
            var solution = CopySolution("AllSourceAddIn", "ProAddIn");
            var host = OpenSolution(solution);

            // xUnit's Assert.Throws wants exactly Exception, not a subclass.
            var error = Assert.Throws<Exception>(() => Fix(host, "AllSourceAddIn", false));
            Assert.Equal("Unable to find ArcGIS AllSource installation.", error.Message);
            AssertUnchanged(solution, "AllSourceAddIn");

            var projectFile = Path.Combine(solution, "ProAddIn", "ProAddIn.csproj");
            // A read-only project file makes the fix fail, and AssertUnchanged then shows that no
            // file was written before the failure.
            File.SetAttributes(projectFile, FileAttributes.ReadOnly);
            var readOnly = Assert.Throws<InvalidOperationException>(() => Fix(host, "ProAddIn", false));
            Assert.Equal($"Unable to access {projectFile}. Check if the file is read-only.", readOnly.Message);
            File.SetAttributes(projectFile, FileAttributes.Normal);
            AssertUnchanged(solution, "ProAddIn");
        }

        private static void Fix(Host host, string project, bool fixSolution) {
            host.Dte.Select(project);
            var helper = new ProjectAndSolutionHelper(host.Dte);
            helper.Init();
            FixArcGISProReferences.FixArcGISProRef(helper, fixSolution);
        }

        private static void AssertPointsAt(string projectFile, string install, string exe) {
            var bin = Path.Combine(install, "bin");
            var project = XDocument.Load(projectFile);
            // A reference ending in X.dll must read <install>/bin/X.dll.
            Assert.All(project.Descendants("HintPath"), hintPath => Assert.Equal(Path.Combine(bin, Path.GetFileName(hintPath.Value)), hintPath.Value));
            Assert.All(project.Descendants("Import"), import => Assert.Equal(Path.Combine(bin, "Esri.ProApp.SDK.Desktop.targets"), (string)import.Attribute("Project")));
            Assert.All(project.Descendants("StartProgram"), startProgram => Assert.Equal(Path.Combine(bin, exe), startProgram.Value));

            var folder = Path.GetDirectoryName(projectFile);
            var config = XDocument.Load(Path.Combine(folder, "Config.daml"));
            var schemaLocation = config.Root.Attribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "schemaLocation");
            Assert.Equal("http://schemas.esri.com/DADF/Registry " + new Uri(Path.Combine(bin, "ArcGIS.Desktop.Framework.xsd")).AbsoluteUri, schemaLocation.Value);

            var launchSettings = Path.Combine(folder, "Properties", "launchSettings.json");
            if (File.Exists(launchSettings)) {
                // Forward slashes in the path are expected escaped as \/ in the JSON.
                Assert.Contains($"\"executablePath\": \"{Path.Combine(bin, exe).Replace("/", "\\/")}\"", File.ReadAllText(launchSettings));
            }
        }

        private static void AssertUnchanged(string solution, string project) {
            var source = Path.Combine(AppContext.BaseDirectory, "AddIns", project);
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
                // Adding 1 to the length also drops the separator, so
                // .../AddIns/ProAddIn/Config.daml becomes Config.daml; only files present in the
                // source are compared.
                Assert.Equal(File.ReadAllText(file), File.ReadAllText(Path.Combine(solution, project, file.Substring(source.Length + 1))));
            }
        }
    }
}
