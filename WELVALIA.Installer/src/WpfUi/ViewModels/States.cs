/*
 * Declares the view-model contract for wizard steps, whose two events ask the wizard to move
 * forward or back. It also declares the States enum, which names each wizard step, plus an error
 * state for failed prerequisites.
 */
namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public interface IWizardControlVM
    {
        event System.EventHandler MoveNext;
        event System.EventHandler MoveBack;
    }

    public enum States
    {
        Initializing,
        DisplayLicense,
        IntegrationMode,
        StartupChecks,
        InstallModeSelection,
        InstallModeSelectionConfirm,
        SelectComponents,
        IntegrationConfig,
        ProductConfig,
        WebAdminConfig,
        ElasticsearchConfig,
        ComponentChecks,
        PrereqError,
        Executing,
        ExecuteComplete,
        CanUninstall,
        AdditionalConfig
    }
}
