using Microsoft.VisualStudio.Shell;

namespace Esri.prosdk_utilities {
    public static class ProjectItemExtensions {
        /// <summary>
        /// get the full path of the project item
        /// </summary>
        /// <param name="pi"></param>
        /// <returns>the full path of the project item or an empty string</returns>
        public static string GetFullPath(this EnvDTE.ProjectItem pi) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetFullPath));
            // Only a null item yields the empty string, so callers test for "" rather than null.
            var fullPath = pi?.Properties.Item("FullPath").Value.ToString();
            if (fullPath == null) {
                fullPath = "";
            }
            return fullPath;
        }
    }
}
