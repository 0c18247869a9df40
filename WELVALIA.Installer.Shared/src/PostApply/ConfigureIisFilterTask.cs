/*
 * Turns the IIS filter on or off in an application's web.config. It hands the file path and flags
 * taken from WebAppRegistrationInfo to IisFilterConfigurationManager. The constructor rejects a
 * missing name or missing registration info. Execution returns Failure without touching anything
 * if web.config is not in the web root.
 */
using System;
using System.IO;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Installer.Shared.PostApply
{
    public class ConfigureIisFilterTask : PostApplyTaskBase
    {
        public enum Action
        {
            Enable,
            Disable
        }

        /// <summary>
        /// Pipeline and AssetServer carry string values through StringValue attributes; this task
        /// only compares their enum members.
        /// </summary>
        public enum Pipeline
        {
            [StringValue("Classic")] Classic,
            [StringValue("Integrated")] Integrated
        }

        public enum AssetServer
        {
            [StringValue("HttpHandler")] HttpHandler,
            [StringValue("VirtualPathProvider")] VirtualPathProvider
        }

        private readonly string _appName;
        private readonly Action _action;
        private readonly WebAppRegistrationInfo _regInfo;

        public ConfigureIisFilterTask(string appName, WebAppRegistrationInfo regInfo, Action action)
        {
            // An empty name is also rejected with ArgumentNullException, not only null.
            if (string.IsNullOrEmpty(appName))
            {
                throw new ArgumentNullException("appName");
            }
            if (regInfo == null)
            {
                throw new ArgumentNullException("regInfo");
            }
            _appName = appName;
            _action = action;
            _regInfo = regInfo;
        }

        public override string Title => $"IIS Filter {(_action == Action.Enable ? "activation" : "deactivation")} for {_appName}";

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            var webConfigPath = Path.Combine(_regInfo.WebRoot, "web.config");
            if (!File.Exists(webConfigPath))
            {
                return Failure("The web.config file could not be found.");
            }
            
            // The enums collapse into booleans: an Integrated pipeline gives true and Classic
            // false; an HttpHandler asset server gives true and VirtualPathProvider false.
            var iisConfigManager = new IisFilterConfigurationManager(
                webConfigPath, 
                _regInfo.Pipeline == Pipeline.Integrated,
                _regInfo.AssetServer == AssetServer.HttpHandler,
                _regInfo.UsesFakeFiles,
                _regInfo.UsesSessionEnabling);

            // Any action other than Enable deactivates the filter.
            if (_action == Action.Enable)
            {
                iisConfigManager.Activate();
            }
            else
            {
                iisConfigManager.Deactivate();
            }
            return Success;
        }
    }
}
