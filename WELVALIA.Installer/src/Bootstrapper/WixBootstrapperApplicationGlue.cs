/*
 * Connects the WiX Burn engine to the installer's own model. The engine calls Run, which sets up
 * logging through the engine, runs the application, and passes its return value to Engine.Quit as
 * the exit code. WelvaliaBootstrapperApplication builds an InstallerModel and runs it. If the
 * constructor throws, it logs the error, shows a message box pointing to the user temp folder that
 * holds the log, and returns 1.
 */
using System;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WELVALIA.Installer.WpfUi;
using WELVALIA.Utilities;
using NLog;
using System.Windows;

namespace WELVALIA.Installer.Bootstrapper
{
    public abstract class WixBootstrapperApplicationGlue : BootstrapperApplication
    {
        protected abstract int RunApp();

        protected override void Run()
        {
            LogAdapter.Setup(Engine);
            Engine.Quit(RunApp());
        }
    }

    // BootstrapperApplicationFactory requires that this class has a default constructor
    public class WelvaliaBootstrapperApplication : WixBootstrapperApplicationGlue
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected override int RunApp()
        {
            InstallerModel model = null;
            try
            {
                model = new InstallerModel(this);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while initializing bootstrapper.");
                MessageBox.Show(
                    string.Format("An error occurred while initializing the installer. Check the installation log in {0} for details.",
                                  TempDir.GetUserTempDir_NoPerSession()),
                    "SOLVEREN Secure Authentication"
                );
                return 1;
            }
            return model.Run();
        }

    }
}
