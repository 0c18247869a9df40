/*
 * Holds one shared instance per postrequisite type, all created in the static constructor. Callers
 * fetch an instance by its exact type, so any state set on it persists between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Postrequisites
{
    public static class PostrequisiteFactory
    {
        private static readonly Dictionary<Type, ITask> Postrequisites = new Dictionary<Type, ITask>();

        static PostrequisiteFactory()
        {
            Register(new ElasticsearchInfoPostreq());
            Register(new ElasticsearchRepairPostreq());
        }

        /// <summary>
        /// The key is the exact runtime type, so T must be the concrete class; asking for a base
        /// type or for ITask throws NotImplementedException.
        /// </summary>
        public static T Get<T>() where T : ITask
        {
            var type = typeof (T);
            if (!Postrequisites.ContainsKey(type))
            {
                throw new NotImplementedException(string.Format("No postrequisite type {0} has been registered.", type));
            }
            return (T) Postrequisites[type];
        }

        private static void Register(ITask postrequisite)
        {
            var type = postrequisite.GetType();
            // Registering a second instance of the same type throws DuplicateNameException. Thrown
            // from the static constructor, it would leave the factory type unable to initialize.
            if (Postrequisites.ContainsKey(type))
            {
                throw new DuplicateNameException(string.Format("Postrequisite type {0} already registered.", type));
            }
            Postrequisites.Add(type, postrequisite);
        }
    }
}
