/*
 * Registers three menu commands in the Visual Studio package once ArcGIS Pro is found to be
 * installed: fix ArcGIS Pro references in the active project, fix them across the solution, and
 * add DAML IDs. All three share one status handler, which builds a fresh ProjectAndSolutionHelper,
 * runs Init and shows the item only when the project or solution qualifies; any exception hides
 * the item. The two reference commands share one execution handler that tells them apart by
 * command ID, asks the user to confirm using the installed Pro path and version, and then hands
 * the helper to the reference fixer. The DAML command passes the initialized helper to the ID
 * generator.
 */
using Esri.prosdk_utilities.DAMLIDs;
using Esri.prosdk_utilities.FixReference;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static Microsoft.Assumes;

namespace Esri.prosdk_utilities {
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)] // to load async, don't make it SinglePackage
    [ProvideMenuResource("Menus.ctmenu", 1)] // used to show our commands
    [ProvideAutoLoad(UIContextGuids80.SolutionExists, PackageAutoLoadFlags.BackgroundLoad)]
    [Guid(GuidList.guidprosdk_utilitiesPkgString)]
    public sealed class prosdk_utilitiesPackage : AsyncPackage {
        /// <summary>
        /// Kept as constants so the command IDs can serve as case labels in the status handler's
        /// switch.
        /// </summary>
        private const int FixProReferences = PkgCmdIDList.fixReferenceCommandID;
        private const int cmdidAddDAMLIDs = PkgCmdIDList.addIDsCommandID;
        private const int FixSolutionRef = PkgCmdIDList.fixReferenceCommandSolutionID;

        OleMenuCommandService _mcs = null;

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public prosdk_utilitiesPackage() {
        }

        protected override async System.Threading.Tasks.Task InitializeAsync(System.Threading.CancellationToken cancellationToken, IProgress<ServiceProgressData> progress) {
            // Command registration and the DTE calls below require the main thread, so the rest of
            // initialization runs there.
            await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

            // Without an ArcGIS Pro install no commands are added, so none of the handlers below
            // is ever wired up.
            if (!Esri.prosdk_utilities.Helpers.Helper.DoesArcGISProExist()) {
                return;
            }

            // Add command handlers for menu (commands must exist in the .vsct file)
            object mcs = await GetServiceAsync(typeof(IMenuCommandService));
            _mcs = mcs as OleMenuCommandService;
            // Fails fast if the menu command service is unavailable, before AddCommand is called
            // on it.
            Present(_mcs);

            // Create the command for the menu item.
            CommandID menuFixSolutionRefsID = new CommandID(GuidList.guidprosdk_utilitiesCmdSet, FixSolutionRef);
            // Both reference commands use the same callback, which reads the command ID to choose
            // between project and solution scope.
            var menuFixSolutionRefsCmd = new OleMenuCommand(FixReferencesCallback, menuFixSolutionRefsID);
            menuFixSolutionRefsCmd.BeforeQueryStatus += new System.EventHandler(menuItem_BeforeQueryStatus);
            _mcs.AddCommand(menuFixSolutionRefsCmd);

            // Create the command for the menu item.
            CommandID menuFixRefsID = new CommandID(GuidList.guidprosdk_utilitiesCmdSet, FixProReferences);
            var menuFixRefsCmd = new OleMenuCommand(FixReferencesCallback, menuFixRefsID);
            menuFixRefsCmd.BeforeQueryStatus += new System.EventHandler(menuItem_BeforeQueryStatus);
            _mcs.AddCommand(menuFixRefsCmd);

            CommandID menuCmdDamlID = new CommandID(GuidList.guidprosdk_utilitiesCmdSet, cmdidAddDAMLIDs);
            var menuCmdDaml = new OleMenuCommand(AddDamlIdsCallback, menuCmdDamlID);
            menuCmdDaml.BeforeQueryStatus += new System.EventHandler(menuItem_BeforeQueryStatus);
            _mcs.AddCommand(menuCmdDaml);
        }

        private void menuItem_BeforeQueryStatus(object sender, EventArgs e) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(menuItem_BeforeQueryStatus));
            OleMenuCommand menuItem = sender as OleMenuCommand;
            // A new helper on every query means the active project and the cached ProSDK lookups
            // reflect the selection at that moment, and nothing carries over between queries.
            ProjectAndSolutionHelper psh = new ProjectAndSolutionHelper(GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE);

            if (psh.ActiveProject == null) {
                menuItem.Visible = false;
                return;
            }

            try {
                // Init throws for projects without a code model or not written in C# or VB, and
                // the catch below turns that into a hidden item.
                psh.Init();
                bool showItem = false;

                switch (menuItem.CommandID.ID) {
                    case cmdidAddDAMLIDs:
                        // DAML IDs are offered whenever the project contains a config.daml file,
                        // whatever its references, while the fix commands need the active project,
                        // or any solution project, to reference Pro.
                        showItem = psh.ActiveProject.FindConfigDotDamlFile() != null;
                        break;
                    case FixProReferences:
                        showItem = psh.ActiveProject.IsProSDK();
                        break;
                    case FixSolutionRef:
                        showItem = psh.SolutionHasProSDKProject();
                        break;
                    default:
                        break;
                }
                menuItem.Visible = showItem;
                System.Diagnostics.Trace.WriteLine(string.Format("menuItem_BeforeQueryStatus: {0}", menuItem.Text));
            } catch {
                menuItem.Visible = false;
                return;
            }
        }

        private void AddDamlIdsCallback(object sender, EventArgs e) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(AddDamlIdsCallback));

            ProjectAndSolutionHelper psh = new ProjectAndSolutionHelper(GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE);
            if (psh.ActiveProject == null) {
                return;
            }

            try {
                psh.Init();
                AddDamlIds addDamlIds = new AddDamlIds(psh);
                addDamlIds.Exec();
            } catch (Exception ex) {
                // The message includes the full exception text, stack trace included, not just its
                // message.
                psh.ShowErrorMessage($"Exception occurred in Add ArcGIS Pro DAML IDs: {ex}", "Add ArcGIS Pro DAML IDs");
            }
        }

        private void FixReferencesCallback(object sender, EventArgs e) {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(FixReferencesCallback));
            // get the MenuCommand's ID
            var menuCommand = sender as MenuCommand;
            int cmdId = menuCommand.CommandID.ID;

            // get the EnvDTE otherwise nothing else happens
            ProjectAndSolutionHelper psh = new ProjectAndSolutionHelper(GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE);
            if (psh.ActiveProject == null) {
                return;
            }

            var installDirAndVersion = Esri.prosdk_utilities.Helpers.MSIHelper.GetInstallDirAndVersion();
            // Fills the resource text's VERSION and FILEPATH placeholders from the install lookup,
            // whose second item is the version and whose first is the install directory.
            string confirm = Esri.prosdk_utilities.Resources.FixArcGISProRefConfirm.Replace("VERSION", installDirAndVersion.Item2).Replace("FILEPATH", installDirAndVersion.Item1);
            DialogResult dr = MessageBox.Show(confirm,
                Esri.prosdk_utilities.Resources.FixArcGISProRefTitle, MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes) {
                try {
                    // Init runs only after the user agrees, so an unsupported project is reported
                    // in an error box instead of preventing the prompt.
                    psh.Init();
                    // True only for the solution-wide command; the project command leaves it
                    // false.
                    bool ifInSolution = cmdId == FixSolutionRef;
                    FixArcGISProReferences.FixArcGISProRef(psh, ifInSolution);
                } catch (Exception ex) {
                    psh.ShowErrorMessage($"Exception occurred in Fix ArcGIS Pro References: {ex.Message}", "Fix ArcGIS Pro References");
                }
            } else {
                return;
            }
        }
    }
}
