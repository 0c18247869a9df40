/*
 * Keeps one process-wide compatibility component and compatibility number in static fields,
 * written together by SetCurrentCompatibility and read back separately by the two getters. Until
 * the setter runs, both getters return the fields' default values, so the number reads as 0.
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
