/*
 * Clicks the "Add ArcGIS Pro DAML IDs" entry in a project's context menu, in a Host opened on a
 * copied sample solution, and checks the files the command leaves in the add-in's folder. Each
 * test first registers the installs, then copies and opens a solution. Errors surface as console
 * lines in the [title] text form that ConsoleUIShell.ShowMessageBox prints.
 */
using Devenv;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Esri.prosdk_utilities.Tests {
    public class DamlIdsTests : TestEnvironment {
        /// <summary>
        /// The ids of the stand-in install's DAML files, less the excluded one, the type element
        /// and the repeated one.
        /// </summary>
        private static readonly string[] InstalledIds = {
            "esri_core_homeTab", "esri_core_module", "esri_core_openProjectButton", "esri_core_projectOpenCondition", "esri_core_saveProjectButton",
            "esri_layouts_module", "esri_layouts_newLayoutButton", "esri_mapping_exploreTool", "esri_mapping_module" };

        [Fact]
        public void CSharpAddInGetsDamlCsAndALocalSchemaOfTheIds() {
            RegisterInstalls();
            var solution = CopySolution("ProAddIn");
            var host = OpenSolution(solution);

            // The entry is clicked twice so the asserts also cover a rerun: there must still be
            // one Daml.cs item, with each id declared once.
            for (int click = 0; click < 2; click++) {
                AddDamlIds(host, "ProAddIn");
            }

            var project = Path.Combine(solution, "ProAddIn");
            Assert.Single(host.Dte.FindProject("ProAddIn").ProjectItems.Cast<EnvDTE.ProjectItem>(), item => item.Name == "Daml.cs");
            var damlCs = File.ReadAllText(Path.Combine(project, "Daml.cs"));
            // The exact match with InstalledIds means no id is missing, extra or repeated.
            Assert.Equal(InstalledIds, Regex.Matches(damlCs, @"public static string (\w+) \{").Cast<Match>().Select(match => match.Groups[1].Value).OrderBy(id => id, StringComparer.Ordinal));
            foreach (var kind in new[] { "Button", "Condition", "Module", "Tab", "Tool" }) {
                Assert.Contains($"public static partial class {kind} {{", damlCs);
            }

            XNamespace xs = "http://www.w3.org/2001/XMLSchema";
            var localSchema = Path.Combine(project, "ArcGIS.Desktop.Framework.Local.xsd");
            var stId = XDocument.Load(localSchema).Descendants(xs + "simpleType").Single(type => (string)type.Attribute("name") == "ST_ID");
            // ST_ID must list the ids plus true, which sorts last because t follows the e of every
            // esri_ id.
            Assert.Equal(InstalledIds.Append("true").OrderBy(id => id, StringComparer.Ordinal), stId.Descendants(xs + "enumeration").Select(value => (string)value.Attribute("value")).OrderBy(id => id, StringComparer.Ordinal));
            var config = XDocument.Load(Path.Combine(project, "Config.daml"));
            // Config.daml must now pair the registry namespace with the file URI of the local
            // schema.
            Assert.Equal("http://schemas.esri.com/DADF/Registry " + new Uri(localSchema).AbsoluteUri, (string)config.Root.Attribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "schemaLocation"));
        }

        [Fact]
        public void VBAddInGetsDamlVb() {
            RegisterInstalls();
            var solution = CopySolution("VBAddIn");

            AddDamlIds(OpenSolution(solution), "VBAddIn");

            var damlVb = File.ReadAllText(Path.Combine(solution, "VBAddIn", "Daml.vb"));
            // The class for module ids is expected as Module_, because Module is a Visual Basic
            // keyword.
            Assert.Contains("Partial Public Class Module_", damlVb);
            Assert.Contains("Public Shared ReadOnly Property esri_core_module() As String", damlVb);
        }

        [Fact]
        public void ConfigWithoutSchemaLocationIsReportedAndTheHostGoesOn() {
            RegisterInstalls();
            var solution = CopySolution("ProAddIn");
            var config = Path.Combine(solution, "ProAddIn", "Config.daml");
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @" xsi:schemaLocation=""[^""]*""", ""));
            var host = OpenSolution(solution);
            var output = new StringWriter();
            var console = Console.Out;
            // The console is restored in finally, so a throwing click does not leave output
            // redirected.
            Console.SetOut(output);
            try {
                AddDamlIds(host, "ProAddIn");
            } finally {
                Console.SetOut(console);
            }

            Assert.StartsWith("[Add ArcGIS Pro DAML IDs] Exception occurred in Add ArcGIS Pro DAML IDs: ", output.ToString());
            // The menu still lists its two entries after the failure.
            Assert.Equal(2, host.ContextMenu("ProAddIn").Count);
        }

        private static void AddDamlIds(Host host, string project) {
            host.ContextMenu(project).Single(item => item.Text == "Add ArcGIS Pro DAML IDs").Invoke();
        }
    }
}
