/*
 * Keeps one process-wide compatibility component and integer level in static fields.
 * SetCurrentCompatibility replaces both together, and the getters read them back. Before any set,
 * the getters return the enum's default value and 0.
 */
using WELVALIA.Services.Interfaces;

namespace WELVALIA.Services.Connector
{
    public static class CompatibilityHolder
    {
        private static CompatibilityComponent compatibilityComponent;
        private static int compatibility;

        public static void SetCurrentCompatibility(CompatibilityComponent compatibilityComponent, int compatibility)
        {
            CompatibilityHolder.compatibilityComponent = compatibilityComponent;
            CompatibilityHolder.compatibility = compatibility;
        }

        public static CompatibilityComponent GetCurrentCompatibilityComponent()
        {
            return compatibilityComponent;
        }

        public static int GetCurrentCompatibility()
        {
            return compatibility;
        }

    }
}
