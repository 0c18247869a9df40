/*
 * Adapts a real WiX BootstrapperApplication to IWixBootstrapApp. The constructor wraps the app's
 * engine in a WixEngine and subscribes to five of the app's events. Each one is forwarded through
 * RaiseEvent to this class's own event of the same type, so subscribers receive the original
 * sender and args unchanged.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WELVALIA.Installer.Shared.Wrappers
{
    public class WixBootstrapApp : WixBootstrapAppBase
    {
        private readonly BootstrapperApplication _wrappedApp;
        private readonly IWixEngine _wrappedEngine;

        public WixBootstrapApp(BootstrapperApplication app)
        {
            _wrappedApp = app;
            // Passes this wrapper rather than the wrapped app, so the engine wrapper holds the
            // interface view of the application.
            _wrappedEngine = new WixEngine(_wrappedApp.Engine, this);

            // Each lambda reads the event field only when the wrapped event fires, so handlers
            // added after construction still run; with no subscribers, RaiseEvent does nothing.
            _wrappedApp.PlanComplete += (sender, args) => RaiseEvent(PlanComplete, sender, args);
            _wrappedApp.ApplyComplete += (sender, args) => RaiseEvent(ApplyComplete, sender, args);
            _wrappedApp.ExecuteMsiMessage += (sender, args) => RaiseEvent(ExecuteMsiMessage, sender, args);
            _wrappedApp.ExecuteProgress += (sender, args) => RaiseEvent(ExecuteProgress, sender, args);
            _wrappedApp.DetectPackageComplete += (sender, args) => RaiseEvent(DetectPackageComplete, sender, args);
        }

        public override IWixEngine Engine
        {
            get { return _wrappedEngine; }
        }

        public override event EventHandler<PlanCompleteEventArgs> PlanComplete;
        public override event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
        public override event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;
        public override event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;
        public override event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;
    }
}
