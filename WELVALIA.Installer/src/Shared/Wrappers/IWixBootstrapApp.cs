/*
 * Abstracts the WiX bootstrapper application as an engine plus its plan, apply, MSI message,
 * progress and package-detection events, so callers can depend on an interface rather than the
 * concrete bootstrapper type.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace WELVALIA.Installer.Shared.Wrappers
{
    public interface IWixBootstrapApp
    {
        IWixEngine Engine { get; }

        event EventHandler<PlanCompleteEventArgs> PlanComplete;
        event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
        event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;
        event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;

        event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;
    }
}
