/*
 * Two-level tree of component types, each holding its machines, filled by the loader from
 * management API settings.
 */
using System.Collections.Generic;

namespace WELVALIA.Management.ADUC.SingleUser
{

    internal class MrkWindowData
    {
        public List<MrkWindowData_Component> Components { get; set; } = new List<MrkWindowData_Component>();

        /// <summary>
        /// Counts components, not machines; the loader adds only components that have machines, so
        /// true implies at least one.
        /// </summary>
        public bool HasSomeMachines() => Components.Count > 0;
    }

    internal class MrkWindowData_Component
    {
        public string ComponentType { get; set; }
        
        public string Name { get; set; }

        public List<MrkWindowData_Machine> Machines { get; set; } = new List<MrkWindowData_Machine>();
    }

    internal class MrkWindowData_Machine
    {
        public string Key { get; set; }

        public string Name { get; set; }
    }
}
