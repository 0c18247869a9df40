using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn's BootstrapperApplicationFactory creates the bootstrapper application named here.
[assembly: BootstrapperApplication(typeof(WELVALIA.Installer.Bootstrapper.WelvaliaBootstrapperApplication))]
