/*
 * Shared storage string length limits and the list of entity areas that a database context can be
 * requested for.
 */
using System.Data.Entity;
using WELVALIA.Core.Settings;

namespace WELVALIA.Core.Storage
{
    public static class Common
    {
        public const int IndexedStringsMaxLength = 255;
        public const int ComponentTypeMaxLength = 64;
    }

    /// <summary>
    /// Fourteen values. IStorageWrapper takes either one of them or a list of them when handing out
    /// a context or taking a lock.
    /// </summary>
    public enum ContextForEntity
    {
        ApiConsumers,
        Components,
        ComponentTypesOptions,
        CoreSettings,
        DbInfo,
        HardTokens,
        IdentityProviderConfigurations,
        Invitations,
        Mrks,
        Ocss,
        RadiusClients,
        Realms,
        Users,
        Servers,
    }
}
