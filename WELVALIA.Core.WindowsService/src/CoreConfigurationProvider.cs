/*
 * Supplies the integration mode and database type from binding configuration; the integration mode
 * is resolved on the first call and kept in a static field shared by every instance for the life
 * of the process.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Core.WindowsService
{
    class CoreConfigurationProvider : ICoreConfigurationProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static IntegrationMode? _integrationMode;

        public IntegrationMode GetIntegrationMode()
        {
            if (!_integrationMode.HasValue)
            {
                _integrationMode = IntegrationModeReader.IntegrationMode(BindingConfig.IntegrationModeOverride);
            }

            return _integrationMode.Value;
        }

        public string GetDatabaseType()
        {
            return BindingConfig.DbType;
        }
    }
}
