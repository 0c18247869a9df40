/*
 * Builds the component and machine tree by asking the management API for every component type,
 * then fetching each type's component settings as its machines. In a system realm, non-system
 * types are skipped, and types without machines are left out.
 */
using Connector = WELVALIA.Services.Connector.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Management.ADUC.SingleUser
{

    internal static class MrkWindowDataLoader
    {

        public static MrkWindowData Load(bool isSystemRealm)
        {
            var mrkWindowData = new MrkWindowData();

            var mrkService = Connector.Instance.ApiService_Management;

            var allComponents = mrkService.GetComponentTypeSettings(null);
            foreach (var component in allComponents)
            {
                // Outside a system realm every type is kept; inside one, only system components
                // pass.
                if (!component.Info.IsSystemComponent && isSystemRealm) continue;
                
                var mrkComponent = new MrkWindowData_Component
                {
                    ComponentType = component.Info.Key,
                    Name = component.Info.Name
                };
                var machines = mrkService.GetComponentSettings(component.Info.Key);
                // Empty types are not added, which keeps HasSomeMachines false when no type has a
                // machine.
                if (machines.Count > 0)
                {
                    foreach (var machine in machines)
                    {
                        mrkComponent.Machines.Add(new MrkWindowData_Machine
                        {
                            Key = machine.Info.Key,
                            Name = machine.Info.Name
                        });
                    }
                    mrkWindowData.Components.Add(mrkComponent);
                }
            }

            return mrkWindowData;
        }

    }


}
