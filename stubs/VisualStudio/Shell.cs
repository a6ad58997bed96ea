// Stand-in for the Visual Studio shell library (Microsoft.VisualStudio.Shell.15.0): only what the
// package calls, written from its callers. The real library needs WPF, which Mono does not have.
using Microsoft.VisualStudio.Threading;
using System;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.VisualStudio.Shell {
    public abstract class Package : IServiceProvider {
        private static IServiceProvider _globalProvider;
        private IServiceProvider _site;
        private OleMenuCommandService _menuService;

        public static object GetGlobalService(Type serviceType) {
            return _globalProvider?.GetService(serviceType);
        }

        /// <summary>
        /// The thread that sites the package becomes the UI thread. The package provides the menu
        /// command service itself; every other service comes from the host.
        /// </summary>
        internal void SetSite(IServiceProvider host) {
            ThreadHelper.UIThread = Thread.CurrentThread;
            _globalProvider = _site = host;
            _menuService = new OleMenuCommandService(host);
        }

        protected object GetService(Type serviceType) {
            return serviceType == typeof(IMenuCommandService) ? _menuService : _site?.GetService(serviceType);
        }

        object IServiceProvider.GetService(Type serviceType) {
            return GetService(serviceType);
        }
    }

    public abstract class AsyncPackage : Package {
        public JoinableTaskFactory JoinableTaskFactory { get; private set; }

        protected virtual Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress) {
            return Task.CompletedTask;
        }

        public Task<object> GetServiceAsync(Type serviceType) {
            return Task.FromResult(GetService(serviceType));
        }

        /// <summary>
        /// Sites the package on the calling thread and runs its initialization there, as the shell
        /// does when it loads the package.
        /// </summary>
        internal void Load(IServiceProvider host) {
            SetSite(host);
            JoinableTaskFactory = new JoinableTaskContext().Factory;
            JoinableTaskFactory.Run(() => InitializeAsync(CancellationToken.None, new Progress<ServiceProgressData>()));
        }
    }

    public class ServiceProgressData {
    }

    public static class ThreadHelper {
        private const int RPC_E_WRONG_THREAD = unchecked((int)0x8001010E);
        internal static Thread UIThread;

        public static void ThrowIfNotOnUIThread([CallerMemberName] string callerMemberName = "") {
            if (Thread.CurrentThread != UIThread) {
                throw new COMException($"{callerMemberName} must be called on the UI thread.", RPC_E_WRONG_THREAD);
            }
        }
    }

    public class OleMenuCommand : MenuCommand {
        public OleMenuCommand(EventHandler invokeHandler, CommandID id) : base(invokeHandler, id) {
        }

        public string Text { get; set; }

        public event EventHandler BeforeQueryStatus;

        /// <summary>
        /// Querying the status lets the owner update the command first.
        /// </summary>
        public override int OleStatus {
            get {
                BeforeQueryStatus?.Invoke(this, EventArgs.Empty);
                return base.OleStatus;
            }
        }
    }

    public class OleMenuCommandService : MenuCommandService {
        public OleMenuCommandService(IServiceProvider serviceProvider) : base(serviceProvider) {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PackageRegistrationAttribute : Attribute {
        public bool UseManagedResourcesOnly { get; set; }
        public bool AllowsBackgroundLoading { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProvideMenuResourceAttribute : Attribute {
        public ProvideMenuResourceAttribute(string resourceID, int version) {
            ResourceID = resourceID;
        }

        public string ResourceID { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProvideAutoLoadAttribute : Attribute {
        public ProvideAutoLoadAttribute(string cmdUiContextGuid, PackageAutoLoadFlags flags) {
            LoadGuid = new Guid(cmdUiContextGuid);
        }

        public Guid LoadGuid { get; }
    }

    public enum PackageAutoLoadFlags {
        BackgroundLoad
    }
}

namespace Microsoft.VisualStudio {
    public static class ErrorHandler {
        public static int ThrowOnFailure(int hr) {
            if (hr < 0) {
                Marshal.ThrowExceptionForHR(hr);
            }
            return hr;
        }
    }
}
