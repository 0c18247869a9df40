/*
 * Adds or removes the adapter's provider name in the AD FS global authentication policy and
 * adjusts the additional authentication rule. Each step is a single-line PowerShell script, with
 * statements joined by semicolons and run through ExternalCommandExecution. Enabling fails the
 * task only when the adapter step fails on a server that is not secondary. Rule failures and every
 * disable failure are only logged, and the task still returns Success.
 */
using System;
using System.Text;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.PostApply
{
    internal class ConfigureADFS3Task : PostApplyTaskBase
    {
        public enum Action
        {
            Enable, // enable global adapter, multi factor
            Disable // disable global adapter, multi factor if there is no other adapter
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Action _action;

        public ConfigureADFS3Task(Action action)
        {
            _action = action;
        }

        public override string Title
        {
            get { return string.Format("AD FS {0} - configure", _action == Action.Enable ? "activation" : "deactivation"); }
        }

        /// <summary>
        /// A nonzero exit code is the only failure signal checked; the standard error text goes
        /// only to the log.
        /// </summary>
        protected override Tasks.TaskBase.ResultWrapper ExecuteInternal()
        {
            if (_action == Action.Enable)
            {
                var result = EnableOrDisableAdapter(true);
                if (result.ExitCode != 0)
                {
                    Logger.Warn("AD FS adapter enabling failed with exit code {0} and standard error output {1}: ",
                        result.ExitCode, result.StandardError);

                    // On a secondary server the adapter error is tolerated and execution continues
                    // to the rule step.
                    if (Utilities.ADFSHelper.IsSecondaryServer())
                    {
                        Logger.Info("Is secondary server, skipping error");
                    }
                    else
                    {
                        return Failure("Unable to enable AD FS adapter.");
                    }
                }
                // A failure in the rule step never fails the task; an existing rule is kept rather
                // than treated as an error.
                var flowResult = EnableMultifactorIfNotConfiguredByUser();
                if (flowResult.ExitCode != 0)
                {
                    Logger.Warn("Multi factor enabling failed with exit code {0} and standard error output {1}: ",
                        flowResult.ExitCode, flowResult.StandardError);
                }
                return Success;
            }
            else if (_action == Action.Disable)
            {
                // Disabling returns Success even if both scripts fail, so the remaining uninstall
                // tasks still run.
                var resultDisable = EnableOrDisableAdapter(false);
                if (resultDisable.ExitCode != 0)
                {
                    Logger.Warn("AD FS adapter disabling failed with exit code {0} and standard error output {1}: ",
                        resultDisable.ExitCode, resultDisable.StandardError);
                }
                // This runs after the adapter removal, so an empty provider list already reflects
                // the adapter being gone.
                var flowResult = DisableMultifactorIfNoProviderEnabled();
                if (flowResult.ExitCode != 0)
                {
                    Logger.Warn("Multi factor disabling failed with exit code {0} and standard error output {1}: ",
                        flowResult.ExitCode, flowResult.StandardError);
                }
                return Success;
            }
            // Reached only for a value outside Enable and Disable, such as an integer cast to
            // Action.
            throw new Exception("Action not handled");
        }

        /// <summary>
        /// Removing the name before adding it avoids a second entry. For providers [A, adapter] the
        /// enable script gives [A], then [A, adapter]; for [A] it gives [A, adapter]. With enable
        /// false, only the removal runs. The whole list is written back, so other providers stay in
        /// the policy.
        /// </summary>
        private static ExternalCommandExecution.Result EnableOrDisableAdapter(bool enable)
        {
            var sb = new StringBuilder();
            sb.Append("$policy = Get-AdfsGlobalAuthenticationPolicy;");
            sb.Append("$providers = $policy.AdditionalAuthenticationProvider;");
            sb.Append(string.Format("$providers.Remove(\"{0}\");", "alrilix_adfs_adapter"));
            if (enable)
            {
                sb.Append(string.Format("$providers.Add(\"{0}\");", "alrilix_adfs_adapter"));
            }
            sb.Append("Set-AdfsGlobalAuthenticationPolicy -AdditionalAuthenticationProvider $providers;");
            return HandlePowerShellCommand(sb.ToString(), enable ? "Enabling AD FS adapter" : "Disabling AD FS adapter");
        }
        
        private static ExternalCommandExecution.Result EnableMultifactorIfNotConfiguredByUser()
        {
            var sb = new StringBuilder();
            // The rule is written only when Get-AdfsAdditionalAuthenticationRule returns an empty
            // value, so a rule already configured is left untouched. The rule issues the
            // multiple-authentication method claim whether the inside-corporate-network claim is
            // true or false.
            sb.Append("$rule = Get-AdfsAdditionalAuthenticationRule;");
            sb.Append("if ($rule.Length -eq 0)");
            sb.Append("{");
            sb.Append("Set-AdfsAdditionalAuthenticationRule -AdditionalAuthenticationRules 'c:[type == \"http://schemas.microsoft.com/ws/2012/01/insidecorporatenetwork\", value == \"false\"] => issue(type = \"http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod\", value = \"http://schemas.microsoft.com/claims/multipleauthn\" );c:[type == \"http://schemas.microsoft.com/ws/2012/01/insidecorporatenetwork\", value == \"true\"] => issue(type = \"http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod\", value = \"http://schemas.microsoft.com/claims/multipleauthn\" );'");
            sb.Append("};");
            return HandlePowerShellCommand(sb.ToString(), "Enabling multi factor");
        }

        private static ExternalCommandExecution.Result DisableMultifactorIfNoProviderEnabled()
        {
            var sb = new StringBuilder();
            sb.Append("$policy = Get-AdfsGlobalAuthenticationPolicy;");
            sb.Append("$providers = $policy.AdditionalAuthenticationProvider;");
            // The rule is cleared only when the global policy lists no additional providers; if
            // another provider remains, the rule stays. A single space is passed as the
            // replacement rule text.
            sb.Append("if ($providers.Count -eq 0)");
            sb.Append("{");
            sb.Append("Set-AdfsAdditionalAuthenticationRule -AdditionalAuthenticationRules ' '");
            sb.Append("};");
            return HandlePowerShellCommand(sb.ToString(), "Disabling multi factor");
        }

        /// <summary>
        /// Logs the full script at trace level before running it, and returns the raw result so
        /// each caller can check ExitCode and StandardError itself.
        /// </summary>
        private static ExternalCommandExecution.Result HandlePowerShellCommand(string command, string action)
        {
            Logger.Trace("{0} using command: {1}", action, command);
            return ExternalCommandExecution.Run_PowerShell(command);
        }
    }
}
