// Stand-in for Visual Studio's automation objects (EnvDTE) over a solution folder on disk: the
// members the package calls do the real work, every other member throws NotImplementedException.
using EnvDTE;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Devenv {
    /// <summary>
    /// A solution is a folder; its projects are the project files below it, bin/ and obj/ aside.
    /// </summary>
    public class DiskDte : DTE {
        private readonly DiskSolution _solution;
        private Project[] _selected = new Project[0];

        public DiskDte(string solutionFolder) {
            _solution = new DiskSolution(Path.GetFullPath(solutionFolder));
        }

        /// <summary>
        /// Selects the named project, or the solution node when the name is null.
        /// </summary>
        public void Select(string projectName) {
            _selected = projectName == null ? new Project[0] : new[] { FindProject(projectName) };
        }

        public Project FindProject(string name) {
            return _solution.Projects.Cast<Project>().FirstOrDefault(project => project.Name == name) ?? throw new ArgumentException($"There is no project {name} in the solution.");
        }

        public Solution Solution => _solution;
        public object ActiveSolutionProjects => _selected;

        public string Name => throw new NotImplementedException();
        public string FileName => throw new NotImplementedException();
        public string Version => throw new NotImplementedException();
        public object CommandBars => throw new NotImplementedException();
        public EnvDTE.Windows Windows => throw new NotImplementedException();
        public Events Events => throw new NotImplementedException();
        public AddIns AddIns => throw new NotImplementedException();
        public Window MainWindow => throw new NotImplementedException();
        public Window ActiveWindow => throw new NotImplementedException();
        public vsDisplay DisplayMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Commands Commands => throw new NotImplementedException();
        public Properties get_Properties(string Category, string Page) => throw new NotImplementedException();
        public SelectedItems SelectedItems => throw new NotImplementedException();
        public string CommandLineArguments => throw new NotImplementedException();
        public bool get_IsOpenFile(string ViewKind, string FileName) => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public int LocaleID => throw new NotImplementedException();
        public WindowConfigurations WindowConfigurations => throw new NotImplementedException();
        public Documents Documents => throw new NotImplementedException();
        public Document ActiveDocument => throw new NotImplementedException();
        public Globals Globals => throw new NotImplementedException();
        public StatusBar StatusBar => throw new NotImplementedException();
        public string FullName => throw new NotImplementedException();
        public bool UserControl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ObjectExtenders ObjectExtenders => throw new NotImplementedException();
        public Find Find => throw new NotImplementedException();
        public vsIDEMode Mode => throw new NotImplementedException();
        public ItemOperations ItemOperations => throw new NotImplementedException();
        public UndoContext UndoContext => throw new NotImplementedException();
        public Macros Macros => throw new NotImplementedException();
        public DTE MacrosIDE => throw new NotImplementedException();
        public string RegistryRoot => throw new NotImplementedException();
        public DTE Application => throw new NotImplementedException();
        public ContextAttributes ContextAttributes => throw new NotImplementedException();
        public SourceControl SourceControl => throw new NotImplementedException();
        public bool SuppressUI { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Debugger Debugger => throw new NotImplementedException();
        public string Edition => throw new NotImplementedException();
        public void Quit() => throw new NotImplementedException();
        public object GetObject(string Name) => throw new NotImplementedException();
        public Window OpenFile(string ViewKind, string FileName) => throw new NotImplementedException();
        public void ExecuteCommand(string CommandName, string CommandArgs) => throw new NotImplementedException();
        public wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) => throw new NotImplementedException();
        public string SatelliteDllPath(string Path, string Name) => throw new NotImplementedException();
    }

    public class DiskSolution : Solution {
        public DiskSolution(string folder) {
            Projects = new DiskProjects(folder);
        }

        public Projects Projects { get; }

        public DTE DTE => throw new NotImplementedException();
        public DTE Parent => throw new NotImplementedException();
        public int Count => throw new NotImplementedException();
        public string FileName => throw new NotImplementedException();
        public Properties Properties => throw new NotImplementedException();
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string get_TemplatePath(string ProjectType) => throw new NotImplementedException();
        public string FullName => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Globals Globals => throw new NotImplementedException();
        public AddIns AddIns => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public object ExtenderNames => throw new NotImplementedException();
        public string ExtenderCATID => throw new NotImplementedException();
        public bool IsOpen => throw new NotImplementedException();
        public SolutionBuild SolutionBuild => throw new NotImplementedException();
        public Project Item(object index) => throw new NotImplementedException();
        public IEnumerator GetEnumerator() => throw new NotImplementedException();
        public void SaveAs(string FileName) => throw new NotImplementedException();
        public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) => throw new NotImplementedException();
        public Project AddFromFile(string FileName, bool Exclusive) => throw new NotImplementedException();
        public void Open(string FileName) => throw new NotImplementedException();
        public void Close(bool SaveFirst) => throw new NotImplementedException();
        public void Remove(Project proj) => throw new NotImplementedException();
        public void Create(string Destination, string Name) => throw new NotImplementedException();
        public ProjectItem FindProjectItem(string FileName) => throw new NotImplementedException();
        public string ProjectItemsTemplatePath(string ProjectKind) => throw new NotImplementedException();
    }

    public class DiskProjects : Projects {
        private readonly List<Project> _projects;

        public DiskProjects(string folder) {
            // Visual Studio lists the projects named in the solution file, but this scans the
            // folder tree for every file matching *.*proj. It drops a file when a bin or obj
            // folder lies between the solution folder and the file, and sorts the rest by full
            // path in ordinal order. For example, with folder C:\S, the file C:\S\A\obj\A.csproj
            // leaves \A\obj\A.csproj. That splits into "", A, obj and A.csproj, so the file is
            // dropped.
            _projects = Directory.GetFiles(folder, "*.*proj", SearchOption.AllDirectories)
                .Where(file => !file.Substring(folder.Length).Split(Path.DirectorySeparatorChar).Any(DiskProjectItems.IsBuildOutput))
                .OrderBy(file => file, StringComparer.Ordinal)
                .Select(file => (Project)new DiskProject(file)).ToList();
        }

        public IEnumerator GetEnumerator() => _projects.GetEnumerator();
        public int Count => _projects.Count;

        public DTE Parent => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public Properties Properties => throw new NotImplementedException();
        public string Kind => throw new NotImplementedException();
        /// <summary>
        /// Only enumeration and Count work here; Item throws, while Visual Studio's Projects.Item
        /// finds a project by 1-based index or by name.
        /// </summary>
        public Project Item(object index) => throw new NotImplementedException();
    }

    /// <summary>
    /// Properties FullPath (the folder, with a trailing separator) and FileName; a code model for C# and VB projects only.
    /// </summary>
    public class DiskProject : Project {
        private readonly string _path;
        private ProjectItems _items;

        public DiskProject(string path) {
            _path = path;
            Properties = new DiskProperties { { "FullPath", Path.GetDirectoryName(path) + Path.DirectorySeparatorChar }, { "FileName", Path.GetFileName(path) } };
            switch (Path.GetExtension(path)) {
                case ".csproj":
                    CodeModel = new DiskCodeModel(CodeModelLanguageConstants.vsCMLanguageCSharp);
                    break;
                case ".vbproj":
                    CodeModel = new DiskCodeModel(CodeModelLanguageConstants.vsCMLanguageVB);
                    break;
            }
        }

        public string Name { get => Path.GetFileNameWithoutExtension(_path); set => throw new NotImplementedException(); }
        public Properties Properties { get; }
        public CodeModel CodeModel { get; }
        /// <summary>
        /// The item list is read from the project's folder on first use and then kept. A file
        /// written to disk later is listed only if it is passed to AddFromFile, whereas Visual
        /// Studio's collection holds the items of the project itself.
        /// </summary>
        public ProjectItems ProjectItems => _items ?? (_items = new DiskProjectItems(Path.GetDirectoryName(_path)));

        public string FileName => throw new NotImplementedException();
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Projects Collection => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public string Kind => throw new NotImplementedException();
        public string UniqueName => throw new NotImplementedException();
        public object Object => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public object ExtenderNames => throw new NotImplementedException();
        public string ExtenderCATID => throw new NotImplementedException();
        public string FullName => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ConfigurationManager ConfigurationManager => throw new NotImplementedException();
        public Globals Globals => throw new NotImplementedException();
        public ProjectItem ParentProjectItem => throw new NotImplementedException();
        public void SaveAs(string NewFileName) => throw new NotImplementedException();
        public void Save(string FileName) => throw new NotImplementedException();
        public void Delete() => throw new NotImplementedException();
    }

    /// <summary>
    /// The files and folders in a folder, bin/ and obj/ aside, as in SDK-style projects; empty for a file.
    /// </summary>
    public class DiskProjectItems : ProjectItems {
        private readonly List<ProjectItem> _items;

        public DiskProjectItems(string folder) {
            _items = (Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder) : new string[0])
                .Where(entry => !IsBuildOutput(Path.GetFileName(entry)))
                .OrderBy(entry => entry, StringComparer.Ordinal)
                .Select(entry => (ProjectItem)new DiskProjectItem(entry)).ToList();
        }

        internal static bool IsBuildOutput(string name) {
            return name == "bin" || name == "obj";
        }

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
        public int Count => _items.Count;

        /// <summary>
        /// This only appends to the in-memory list. It touches no project file and does not check
        /// that the path exists or is already listed, while Visual Studio's AddFromFile adds the
        /// file to the project.
        /// </summary>
        public ProjectItem AddFromFile(string FileName) {
            var item = new DiskProjectItem(FileName);
            _items.Add(item);
            return item;
        }

        public object Parent => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public string Kind => throw new NotImplementedException();
        public Project ContainingProject => throw new NotImplementedException();
        public ProjectItem Item(object index) => throw new NotImplementedException();
        public ProjectItem AddFromTemplate(string FileName, string Name) => throw new NotImplementedException();
        public ProjectItem AddFromDirectory(string Directory) => throw new NotImplementedException();
        public ProjectItem AddFolder(string Name, string Kind) => throw new NotImplementedException();
        public ProjectItem AddFromFileCopy(string FilePath) => throw new NotImplementedException();
    }

    public class DiskProjectItem : ProjectItem {
        private readonly string _path;
        private ProjectItems _items;

        public DiskProjectItem(string path) {
            _path = path;
            Properties = new DiskProperties { { "FullPath", path } };
        }

        public string Name { get => Path.GetFileName(_path); set => throw new NotImplementedException(); }
        public Properties Properties { get; }
        public ProjectItems ProjectItems => _items ?? (_items = new DiskProjectItems(_path));
        // An item is the file on disk, so there is nothing more to save.
        public bool Saved { get; set; } = true;

        /// <summary>
        /// This writes nothing and ignores FileName, while Visual Studio's ProjectItem.Save saves
        /// the item, to FileName when one is given.
        /// </summary>
        public void Save(string FileName) {
            Saved = true;
        }

        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string get_FileNames(short index) => throw new NotImplementedException();
        public short FileCount => throw new NotImplementedException();
        public ProjectItems Collection => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public string Kind => throw new NotImplementedException();
        public bool get_IsOpen(string ViewKind) => throw new NotImplementedException();
        public object Object => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public object ExtenderNames => throw new NotImplementedException();
        public string ExtenderCATID => throw new NotImplementedException();
        public ConfigurationManager ConfigurationManager => throw new NotImplementedException();
        public FileCodeModel FileCodeModel => throw new NotImplementedException();
        public Document Document => throw new NotImplementedException();
        public Project SubProject => throw new NotImplementedException();
        public Project ContainingProject => throw new NotImplementedException();
        public bool SaveAs(string NewFileName) => throw new NotImplementedException();
        public Window Open(string ViewKind) => throw new NotImplementedException();
        public void Remove() => throw new NotImplementedException();
        public void ExpandView() => throw new NotImplementedException();
        public void Delete() => throw new NotImplementedException();
    }

    public class DiskProperties : Properties {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string name, object value) {
            _values.Add(name, value);
        }

        public Property Item(object index) {
            // Properties are found by name only: Item(1) looks for a property named "1" and
            // throws, while Visual Studio's Properties.Item also takes a 1-based index.
            if (!_values.TryGetValue(index.ToString(), out var value)) {
                throw new ArgumentException($"There is no property {index}.");
            }
            return new DiskProperty(value);
        }

        public object Application => throw new NotImplementedException();
        public object Parent => throw new NotImplementedException();
        public int Count => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public IEnumerator GetEnumerator() => throw new NotImplementedException();
    }

    public class DiskProperty : Property {
        private readonly object _value;

        public DiskProperty(object value) {
            _value = value;
        }

        /// <summary>
        /// Setting Value throws here, while in Visual Studio setting a property's Value changes the
        /// property.
        /// </summary>
        public object Value { get => _value; set => throw new NotImplementedException(); }
        public void let_Value(object lppvReturn) => throw new NotImplementedException();

        public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) => throw new NotImplementedException();
        public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object value) => throw new NotImplementedException();
        public short NumIndices => throw new NotImplementedException();
        public object Application => throw new NotImplementedException();
        public Properties Parent => throw new NotImplementedException();
        public string Name => throw new NotImplementedException();
        public Properties Collection => throw new NotImplementedException();
        public object Object { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public DTE DTE => throw new NotImplementedException();
    }

    public class DiskCodeModel : CodeModel {
        public DiskCodeModel(string language) {
            Language = language;
        }

        public string Language { get; }

        public DTE DTE => throw new NotImplementedException();
        public Project Parent => throw new NotImplementedException();
        public CodeElements CodeElements => throw new NotImplementedException();
        public bool IsCaseSensitive => throw new NotImplementedException();
        public CodeType CodeTypeFromFullName(string Name) => throw new NotImplementedException();
        public CodeNamespace AddNamespace(string Name, object Location, object Position) => throw new NotImplementedException();
        public CodeClass AddClass(string Name, object Location, object Position, object Bases, object ImplementedInterfaces, vsCMAccess Access) => throw new NotImplementedException();
        public CodeInterface AddInterface(string Name, object Location, object Position, object Bases, vsCMAccess Access) => throw new NotImplementedException();
        public CodeFunction AddFunction(string Name, object Location, vsCMFunction Kind, object Type, object Position, vsCMAccess Access) => throw new NotImplementedException();
        public CodeVariable AddVariable(string Name, object Location, object Type, object Position, vsCMAccess Access) => throw new NotImplementedException();
        public CodeStruct AddStruct(string Name, object Location, object Position, object Bases, object ImplementedInterfaces, vsCMAccess Access) => throw new NotImplementedException();
        public CodeEnum AddEnum(string Name, object Location, object Position, object Bases, vsCMAccess Access) => throw new NotImplementedException();
        public CodeDelegate AddDelegate(string Name, object Location, object Type, object Position, vsCMAccess Access) => throw new NotImplementedException();
        public CodeAttribute AddAttribute(string Name, object Location, string Value, object Position) => throw new NotImplementedException();
        public void Remove(object Element) => throw new NotImplementedException();
        public bool IsValidID(string Name) => throw new NotImplementedException();
        public CodeTypeRef CreateCodeTypeRef(object Type) => throw new NotImplementedException();
    }
}
