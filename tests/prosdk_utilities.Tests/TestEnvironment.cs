using Devenv;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Esri.prosdk_utilities.Tests {
    /// <summary>
    /// The registry of the tests lives in a MONO_REGISTRY_PATH of their own, emptied and set before
    /// the first registry access of the process. Each test starts with nothing registered and works
    /// on copies of the sample add-ins.
    /// </summary>
    public abstract class TestEnvironment : IDisposable {
        private static readonly string RegistryPath = Path.Combine(AppContext.BaseDirectory, "registry");
        private readonly List<string> _folders = new List<string>();

        static TestEnvironment() {
            if (Directory.Exists(RegistryPath)) {
                Directory.Delete(RegistryPath, true);
            }
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryPath);
        }

        protected TestEnvironment() {
            Unregister("ArcGISPro");
            Unregister("ArcGISAllSource");
        }

        protected static string ProInstall => Path.Combine(AppContext.BaseDirectory, "ArcGISPro") + Path.DirectorySeparatorChar;
        protected static string AllSourceInstall => Path.Combine(AppContext.BaseDirectory, "ArcGISAllSource") + Path.DirectorySeparatorChar;

        protected static void Register(string product, string installDir, string version) {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ESRI\" + product)) {
                if (installDir != null) {
                    key.SetValue("InstallDir", installDir);
                }
                key.SetValue("Version", version);
            }
        }

        protected static void RegisterInstalls() {
            Register("ArcGISPro", ProInstall, "3.5.0.57366");
            Register("ArcGISAllSource", AllSourceInstall, "1.5.0.57368");
        }

        protected static void Unregister(string product) {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ESRI\" + product, false);
        }

        /// <summary>
        /// A solution folder holding copies of the named sample add-ins.
        /// </summary>
        protected string CopySolution(params string[] projects) {
            var solution = Path.Combine(Path.GetTempPath(), "prosdk_utilities.Tests-" + Guid.NewGuid());
            _folders.Add(solution);
            foreach (var project in projects) {
                var source = Path.Combine(AppContext.BaseDirectory, "AddIns", project);
                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories)) {
                    var copy = Path.Combine(solution, project, file.Substring(source.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy);
                }
            }
            return solution;
        }

        /// <summary>
        /// Opens the solution as devenv.exe does, which loads and initialises the package.
        /// </summary>
        protected static Host OpenSolution(string solution) {
            return new Host(typeof(prosdk_utilitiesPackage).Assembly.Location, solution);
        }

        public void Dispose() {
            foreach (var folder in _folders) {
                Directory.Delete(folder, true);
            }
        }
    }
}
