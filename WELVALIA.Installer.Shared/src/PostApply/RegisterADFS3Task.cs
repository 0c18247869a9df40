/*
 * Registers or unregisters the adapter as an AD FS authentication provider through PowerShell.
 * Before registering, it sets a suppression value under the product's local-machine registry key.
 * A finally block deletes that value again, so it exists only while registration runs, whether
 * registration succeeds, fails or throws. A registration failure fails the task except on a
 * secondary server; an unregistration failure is only logged.
 */
using System;
using System.Reflection;
using System.Text;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities;
using WELVALIA.Utilities.NET4.Reg;
using NLog;
using TaskBase = WELVALIA.Installer.Shared.Tasks.TaskBase;

namespace WELVALIA.Installer.Shared.PostApply
{
    internal class RegisterADFS3Task : PostApplyTaskBase
    {
        public enum Action
        {
            Enable, // register adapter
            Disable // unregister adapter
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Action _action;

        public RegisterADFS3Task(Action action)
        {
            _action = action;
        }

        public override string Title
        {
            get { return string.Format("AD FS {0} - register", _action == Action.Enable ? "activation" : "deactivation"); }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            if (_action == Action.Enable)
            {
                // The keys are created before the value is written, and Cleanup runs after the
                // value is deleted in the finally block.
                OurRegistryKeysUtils.EnsureExist();
                // surpress adapter registration in AD FS
                // it will be registered by our installer
                RegistryHelper.SetRegValue(
                    RegistryScope.LocalMachine,
                    "Software\\SOLVEREN\\SOLVEREN Secure Authentication",
                    "registration_suppressed_adfs", 1);
                // suppression is set only temporarily during AD FS installation and removed afterwards
                try
                {
                    // If Register throws, the finally block still deletes the suppression value
                    // before the exception propagates.
                    var result = Register();
                    if (result.ExitCode != 0)
                    {
                        Logger.Warn("AD FS adapter registration failed with exit code {0} and standard error output {1}: ",
                            result.ExitCode, result.StandardError);

                        // On a secondary server the registration error is tolerated and the task
                        // reports Success.
                        if (Utilities.ADFSHelper.IsSecondaryServer())
                        {
                            Logger.Info("Is secondary server, skipping error");
                        }
                        else
                        {
                            return Failure("Unable to register AD FS adapter.");
                        }
                    }

                    return Success;
                }
                finally
                {
                    // Remove suppression otherwise AD FS upgrade will not work correctly
                    RegistryHelper.DeleteRegValue(
                        RegistryScope.LocalMachine,
                        "Software\\SOLVEREN\\SOLVEREN Secure Authentication",
                        "registration_suppressed_adfs");

                    OurRegistryKeysUtils.Cleanup();
                }
            }
            
            if (_action == Action.Disable)
            {
                // Unregistration never fails the task: a nonzero exit code is logged and Success
                // is returned.
                var result = Unregister();
                if (result.ExitCode != 0)
                {
                    Logger.Warn("AD FS adapter unregistration failed with exit code {0} and standard error output {1}: ",
                        result.ExitCode, result.StandardError);
                }
                return Success;
            }
            // Reached only for a value outside Enable and Disable.
            throw new Exception("Action not handled");
        }

        private static ExternalCommandExecution.Result Register()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var typeName = string.Format("{0}, {1}, Version={2}, Culture=neutral, PublicKeyToken={3}, processorArchitecture=MSIL", 
                "WELVALIA.ADFSAdapter.Adapter", 
                "WELVALIA.ADFSAdapter", 
                version, 
                "7cbe403b0553565b");
            Logger.Trace("AD FS type name: {0}", typeName);

            var sb = new StringBuilder();
            sb.AppendFormat("$providers = Get-AdfsAuthenticationProvider -Name \"{0}\";", "alrilix_adfs_adapter");
            // Registration runs only when no provider with that name exists. Running it again does
            // not register twice, and an existing registration with another version is left as it
            // is.
            sb.Append("if ($providers.Length -eq 0)");
            sb.Append("{");
            sb.AppendFormat("Register-AdfsAuthenticationProvider -TypeName \"{0}\" -Name \"{1}\"", typeName, "alrilix_adfs_adapter");
            sb.Append("};");
            var command = sb.ToString();
            Logger.Trace("Registering AD FS adapter using command: {0}", command);
            return ExternalCommandExecution.Run_PowerShell(command);
        }

        private static ExternalCommandExecution.Result Unregister()
        {
            // -Confirm:$false suppresses the confirmation prompt, which a non-interactive
            // PowerShell run could not answer.
            var command = string.Format("Unregister-AdfsAuthenticationProvider -Name \"{0}\" -Confirm:$false", "alrilix_adfs_adapter");
            Logger.Trace("Unregistering AD FS adapter using command: {0}", command);
            return ExternalCommandExecution.Run_PowerShell(command);
        }
    }
}
