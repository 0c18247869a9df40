/*
 * Holds a pair of install and uninstall prerequisite lists. It gives derived factories a short
 * static helper that forwards to PrerequisiteFactory.Get for one prerequisite type.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Components
{
    internal class PrereqsSet
    {
        internal List<ITask> Prereqs;
        internal List<ITask> Prereqs_uninstall;
    }

    public abstract class PrerequisiteFactoryBase
    {
        protected static T Prereq<T>() where T : ITask
        {
            return PrerequisiteFactory.Get<T>();
        }
    }
}
