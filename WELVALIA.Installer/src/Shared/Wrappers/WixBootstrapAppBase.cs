/*
 * Abstract base that leaves the engine and event members of IWixBootstrapApp for subclasses to
 * supply. It also provides a shared static helper that raises an event only when it has handlers.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WELVALIA.Installer.Shared.Wrappers
{
    public abstract class WixBootstrapAppBase : IWixBootstrapApp
    {
        public abstract IWixEngine Engine { get; }
        public abstract event EventHandler<PlanCompleteEventArgs> PlanComplete;
        public abstract event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
        public abstract event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;
        public abstract event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;
        public abstract event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        /// <summary>
        /// The delegate arrives as a parameter, so the caller's field value is copied once;
        /// removing a handler between the null check and Invoke cannot turn this call into a null
        /// reference.
        /// </summary>
        public static void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> eventHandler, object sender, TEventArgs args)
            where TEventArgs : EventArgs
        {
            if (eventHandler != null)
                eventHandler.Invoke(sender, args);

        }
    }
}
