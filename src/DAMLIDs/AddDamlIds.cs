using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using EnvDTE;
using System.Xml.Linq;
using System.IO;
using Esri.prosdk_utilities.Helpers;


namespace Esri.prosdk_utilities.DAMLIDs
{
  class AddDamlIds
  {
    public static XNamespace DefaultNS = "http://schemas.esri.com/DADF/Registry";
    private ProjectAndSolutionHelper _hlpr;
    private StringBuilder _content;
    private HashSet<string> _damlMatches = new HashSet<string>();
    private HashSet<string> _damlFileMatches = new HashSet<string>();

    public AddDamlIds(ProjectAndSolutionHelper hlpr)
    {
      _hlpr = hlpr;
    }

    #region Misc Stuff
    private static readonly string DAML_FILE_FILTER = "*.daml";

    public void Exec()
    {
      ThreadHelper.ThrowIfNotOnUIThread();

      _content = new StringBuilder();
      List<string> listOfIds = new List<string>();

      // look for the generated damlIDs file, if not existing, create it
      var damlIdFile = _hlpr.ActiveProject.FindFile(_hlpr.DamlIdFileName, true);
      string filePath = "";
      if (damlIdFile == null)
      {
        //create the file
        filePath = Path.Combine(_hlpr.ActiveProject.Properties.Item("FullPath").Value.ToString(), _hlpr.DamlIdFileName);
        File.WriteAllText(filePath, WriteHeaderForPlaceHolderFile());
        _hlpr.ActiveProject.ProjectItems.AddFromFile(filePath);
      }
      else
      {
        filePath = damlIdFile.GetFullPath();
      }

      string rootFolderPath = GetRootFolderPath();

      // set some strings for the different languages
      string levelCommentChars = _hlpr.Language == "C#" ? "///" : "'''";

      // write the header of the file
      WriteHeader();

      // look for daml files
      DirectoryInfo di = new DirectoryInfo(rootFolderPath);
      List<string> files = di.GetFiles(DAML_FILE_FILTER, SearchOption.AllDirectories).Select(fi => fi.FullName).ToList();
      // add the project's config.daml file too
      var cfgDaml = _hlpr.ActiveProject.FindConfigDotDamlFile(true);
      files.Add(cfgDaml.GetFullPath());

      foreach (var damlFilePath in files)
      {
        // skip daml files with a name that was already processed
        if (!ProcessDamlFile(damlFilePath))
          continue;
        // only process the daml files listed in the defaults class
        if (!Defaults.ExtensionList.Any(file => damlFilePath.EndsWith(file, StringComparison.CurrentCultureIgnoreCase)))
          continue;
        XDocument doc = XDocument.Load(damlFilePath);
        XAttribute defaultNamespaceAttr = doc.Root?.Attribute("defaultNamespace");
        if (defaultNamespaceAttr == null)
        {
          WriteString($"\t\t{levelCommentChars}" + damlFilePath + " does not contain the defaultNamespace attribute. It will be skipped.");
          continue;
        }
        var defaultNamespace = defaultNamespaceAttr.Value;
        if (string.IsNullOrEmpty(defaultNamespace))
        {
          WriteString($"\t\t{levelCommentChars}" + "defaultNamespace attribute in " + damlFilePath + " does not contain a value");
          continue;
        }

        var parts = defaultNamespace?.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        var shortDictId = parts[parts.Length - 1];

        var elements = doc.Root.Descendants().Where(SelectElementPredicate).OrderBy(elem => elem.Name.LocalName);

        string localName = "";
        string className = "";
        bool needToClose = false;
        foreach (XElement el in elements)
        {
          needToClose = true;
          if (localName == "")
          {
            // first time
            localName = el.Name.LocalName;
            className = NestedClassName(el.Name.LocalName);
            if (_hlpr.Language == "C#")
              WriteString($"\t\tpublic static partial class {className} " + "{");
            else
            {
              if (className.ToLower().CompareTo("module") == 0)
                className = $"{className}_";
              WriteString($"\t\tPartial Public Class {className}");
            }
          }
          else if (localName.CompareTo(el.Name.LocalName) != 0)
          {
            // new entry
            if (_hlpr.Language == "C#")
              WriteString("\t\t}");
            else
              WriteString("\t\tEnd Class");
            localName = el.Name.LocalName;
            className = NestedClassName(el.Name.LocalName);
            if (_hlpr.Language == "C#")
              WriteString($"\t\tpublic static partial class {className} " + "{");
            else
            {
              if (className.ToLower().CompareTo("module") == 0)
                className = $"{className}_";
              WriteString($"\t\tPartial Public Class {className}");
            }
          }
          string caption = el.Attribute("caption") != null ? el.Attribute("caption").Value : el.Attribute("id").Value;
          string elmClassName = el.Attribute("className") != null ? el.Attribute("className").Value : className;
          WriteString($"\t\t\t{levelCommentChars}<summary>Returns the id string for &quot;{caption}&quot; ({elmClassName}, {shortDictId})</summary>");
          WriteProperty(el.Attribute("id").Value);
          listOfIds.Add(el.Attribute("id").Value);
        }
        if (needToClose)
        {
          if (_hlpr.Language == "C#")
            WriteString("\t\t}");
          else
            WriteString("\t\tEnd Class");
        }
      }
      // write the footer
      WriteFooter();

      File.WriteAllText(filePath, _content.ToString()); //overrides the previous
      new WriteToSchema(_hlpr).Exec(listOfIds);
    }

    private string GetRootFolderPath() =>
            Path.Combine(MSIHelper.GetInstallDirAndVersion().Item1, "bin");

    private bool SelectElementPredicate(XElement element)
    {
      //  attribute <id> must exist
      if (element.Attribute("id") == null)
        return false;
      // only elements we care about
      if (element.Name.LocalName.CompareTo("type") == 0)
        return false;
      // exclude this element that has id that can be a guid
      if (element.Name.LocalName.CompareTo("AddInInfo") == 0)
        return false;

      if (Defaults.ExcludeIDs.Any(excludeID => element.Attribute("id").Value.StartsWith(excludeID)))
        return false;

      string attribValue = element.Attribute("id").Value.Trim();
      string searchIDString = attribValue.ToLower();
      // IDs are unique in this set of elements
      if (_damlMatches.Contains(searchIDString))
        return false;
      _damlMatches.Add(searchIDString);
      return true;
    }

    private bool ProcessDamlFile(String damlFilePath)
    {
      string filename = Path.GetFileName(damlFilePath);
      if (_damlFileMatches.Contains(filename))
        return false;	// file already processed
      _damlFileMatches.Add(filename);
      return true;
    }

    private string NestedClassName(string localName)
    {
      localName = localName.ToLower();
      if (localName.StartsWith("insert"))
        localName = localName.Substring("insert".Length);
      return char.ToUpper(localName[0]) + localName.Substring(1);
    }

    #endregion

    #region String Outputs

    private void WriteString(string format, params object[] arg)
    {
      string writeline = format;
      if (arg.Length > 0)
        writeline = string.Format(format, arg);
      _content.AppendLine(writeline);
    }

    #endregion

    #region Write
    private void WriteHeader()
    {
      if (_hlpr.Language == "C#")
      {
        WriteString("//------------------------------------------------------------------------------");
        WriteString("// <auto-generated>");
        WriteString("//     This code was generated by a tool.");
        WriteString("//");
        WriteString("//     Changes to this file may cause incorrect behavior and will be lost if");
        WriteString("//     the code is regenerated.");
        WriteString("// </auto-generated>");
        WriteString("//------------------------------------------------------------------------------");
        WriteString("using System;\r\n");
        WriteString("namespace ArcGIS.Desktop.Framework {\r\n");
        WriteString("\t[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]");
        WriteString("\t[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]");
        WriteString("\tpublic static partial class DAML {");
      }
      else
      {
        WriteString("'------------------------------------------------------------------------------");
        WriteString("' <auto-generated>");
        WriteString("'     This code was generated by a tool.");
        WriteString("'");
        WriteString("'     Changes to this file may cause incorrect behavior and will be lost if");
        WriteString("'     the code is regenerated.");
        WriteString("' </auto-generated>");
        WriteString("'------------------------------------------------------------------------------");
        WriteString("Imports System\r\n");
        WriteString("Namespace Global.ArcGIS.Desktop.Framework\r\n");
        WriteString("\t<Global.System.Diagnostics.DebuggerNonUserCodeAttribute()>");
        WriteString("\t<Global.System.Runtime.CompilerServices.CompilerGeneratedAttribute()>");
        WriteString("\tPublic Module DAML\r\n");
      }
    }

    private void WriteProperty(string id)
    {
      if (_hlpr.Language == "C#")
      {
        WriteString($"\t\t\tpublic static string {CleanName(id)} " + "{");
        WriteString($"\t\t\t\t get {{ return \"{id}\"; }}");
        WriteString("\t\t\t}");
      }
      else
      {
        WriteString($"\t\t\tPublic Shared ReadOnly Property {CleanName(id)}() As String");
        WriteString("\t\t\t\tGet");
        WriteString($"\t\t\t\t\t Return \"{id}\"");
        WriteString("\t\t\t\tEnd Get");
        WriteString("\t\t\tEnd Property");
      }
    }

    private string CleanName(string id)
    {
      if (!System.Char.IsLetter(id[0]) && id[0] != '_')
        id = "_" + id;
      return id.Replace("{", "").Replace("}", "").Replace("-", "_").Replace(".", "__");
    }

    private void WriteFooter()
    {
      if (_hlpr.Language == "C#")
      {
        WriteString("\t}\r\n");
        WriteString("}");
      }
      else
      {
        WriteString("\tEnd Module\r\n");
        WriteString("End Namespace");
      }
    }

    private string WriteHeaderForPlaceHolderFile()
    {
      StringBuilder sb = new StringBuilder();
      if (_hlpr.Language == "C#")
      {
        sb.AppendLine("using System;");
        sb.AppendLine("");
        sb.AppendLine("namespace ArcGIS.Desktop.Framework {");
        sb.AppendLine("public static partial class DAML {");
        sb.AppendLine("}");
        sb.AppendLine("}");
      }
      else
      {
        sb.AppendLine("Imports System");
        sb.AppendLine("");
        sb.AppendLine("Namespace ArcGIS.Desktop.Framework");
        sb.AppendLine("Public Module DAML");
        sb.AppendLine("End Module");
        sb.AppendLine("End Namespace");
      }
      return sb.ToString();
    }
    #endregion
  }
}
