// Stand-in for the Visual Studio host program (devenv.exe): it opens a solution folder, loads the
// package that auto-loads with a solution, shows the context menu of a project or of the solution
// from the package's own command table, and clicks one of its items.
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Devenv {
    public class Host : IServiceProvider {
        private readonly XDocument _commandTable;
        private readonly XNamespace _ns;
        private readonly ConsoleUIShell _uiShell = new ConsoleUIShell();

        [STAThread]
        public static int Main(string[] args) {
            var arguments = args.ToList();
            string project = null;
            int projectOption = arguments.IndexOf("--project");
            if (projectOption >= 0 && projectOption + 1 < arguments.Count) {
                project = arguments[projectOption + 1];
                arguments.RemoveRange(projectOption, 2);
            }
            if (arguments.Count < 2 || arguments.Count > 3) {
                Console.Error.WriteLine("usage: devenv.exe PACKAGE_ASSEMBLY SOLUTION_FOLDER [--project NAME] [MENU_ITEM]");
                return 2;
            }

            try {
                var host = new Host(arguments[0], arguments[1]);
                var menu = host.ContextMenu(project);
                Console.WriteLine(project == null ? "Solution context menu:" : $"Project {project} context menu:");
                foreach (var command in menu) {
                    Console.WriteLine($"  {command.Text}");
                }
                if (arguments.Count == 3) {
                    var item = menu.FirstOrDefault(command => command.Text == arguments[2]) ?? throw new ArgumentException($"\"{arguments[2]}\" is not on this menu.");
                    Console.WriteLine($"Clicked: {item.Text}");
                    item.Invoke();
                }
                return 0;
            } catch (Exception ex) {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Opens the solution folder, then loads the package of the assembly that registers to load
        /// when a solution exists, sited on the calling thread, which becomes the UI thread.
        /// </summary>
        public Host(string packageAssembly, string solutionFolder) {
            Dte = new DiskDte(solutionFolder);
            var assembly = Assembly.LoadFrom(packageAssembly);
            var solutionExists = new Guid(UIContextGuids80.SolutionExists);
            var packageType = assembly.GetTypes().FirstOrDefault(type => type.IsDefined(typeof(PackageRegistrationAttribute))
                && type.GetCustomAttributes<ProvideAutoLoadAttribute>().Any(autoLoad => autoLoad.LoadGuid == solutionExists))
                ?? throw new ArgumentException($"{packageAssembly} has no package that loads with a solution.");
            var menuResource = packageType.GetCustomAttribute<ProvideMenuResourceAttribute>().ResourceID;
            using (var stream = assembly.GetManifestResourceStream(menuResource)) {
                _commandTable = XDocument.Load(stream);
            }
            _ns = _commandTable.Root.Name.Namespace;
            Package = (AsyncPackage)Activator.CreateInstance(packageType);
            Package.Load(this);
        }

        public DiskDte Dte { get; }
        public AsyncPackage Package { get; }

        public object GetService(Type serviceType) {
            if (serviceType == typeof(EnvDTE.DTE)) {
                return Dte;
            }
            return serviceType == typeof(SVsUIShell) ? _uiShell : null;
        }

        /// <summary>
        /// Right-clicks the named project, or the solution when the name is null, and returns the
        /// visible items of its context menu: the buttons placed through a group on that menu, whose
        /// commands the package registered and left visible once their status was queried.
        /// </summary>
        public List<OleMenuCommand> ContextMenu(string projectName) {
            Dte.Select(projectName);
            var menuId = projectName == null ? "IDM_VS_CTXT_SOLNNODE" : "IDM_VS_CTXT_PROJNODE";
            var groups = _commandTable.Descendants(_ns + "Group").Where(group => (string)group.Element(_ns + "Parent").Attribute("id") == menuId)
                .Select(group => (string)group.Attribute("id")).ToList();
            var menuService = (IMenuCommandService)((IServiceProvider)Package).GetService(typeof(IMenuCommandService));
            var items = new List<OleMenuCommand>();
            foreach (var button in _commandTable.Descendants(_ns + "Button").Where(button => groups.Contains((string)button.Element(_ns + "Parent").Attribute("id")))) {
                if (menuService.FindCommand(CommandId(button)) is OleMenuCommand command) {
                    command.Text = (string)button.Element(_ns + "Strings").Element(_ns + "ButtonText");
                    // Querying the status runs the package's BeforeQueryStatus handler.
                    _ = command.OleStatus;
                    if (command.Visible) {
                        items.Add(command);
                    }
                }
            }
            return items;
        }

        private CommandID CommandId(XElement button) {
            var guidSymbol = _commandTable.Descendants(_ns + "GuidSymbol").Single(symbol => (string)symbol.Attribute("name") == (string)button.Attribute("guid"));
            var idSymbol = guidSymbol.Elements(_ns + "IDSymbol").Single(symbol => (string)symbol.Attribute("name") == (string)button.Attribute("id"));
            return new CommandID(new Guid((string)guidSymbol.Attribute("value")), Convert.ToInt32((string)idSymbol.Attribute("value"), 16));
        }
    }
}
