/*
 * Routes session reads and writes to one of several registered storages, checked in the order they
 * were added. Set, Get and Remove each choose a storage afresh on every call. IsUsable and WasUsed
 * are true when any registered storage reports true.
 */
using WELVALIA.IISFilter.Context;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.IISFilter.SessionStorage
{
    class SessionStorage_Composite : ISessionStorage
    {
        private readonly List<ISessionStorage> PossibleStorages = new List<ISessionStorage>();

        public void AddPossibleStorage(ISessionStorage storage)
        {
            PossibleStorages.Add(storage);
        }

        public bool IsUsable(IRequestContext context)
        {
            return PossibleStorages.Any((s) => s.IsUsable(context));
        }

        public bool WasUsed(IRequestContext context)
        {
            return PossibleStorages.Any((s) => s.WasUsed(context));
        }

        public void Set(IRequestContext context, string key, string value)
        {
            SelectStorage(context).Set(context, key, value);
        }

        public string Get(IRequestContext context, string key)
        {
            return SelectStorage(context).Get(context, key);
        }

        public void Remove(IRequestContext context, string key)
        {
            SelectStorage(context).Remove(context, key);
        }

        /// <summary>
        /// A storage that already holds data for this request wins over one that is merely usable.
        /// For example, with OrigSession added before CustomSession, CustomSession is picked once
        /// its cookie maps to a session, because OrigSession never reports WasUsed. The method
        /// throws when no storage qualifies, including when none are registered.
        /// </summary>
        private ISessionStorage SelectStorage(IRequestContext Context)
        {
            ISessionStorage result = PossibleStorages.FirstOrDefault(s => s.WasUsed(Context));

            if (result == null)
            {
                result = PossibleStorages.FirstOrDefault(s => s.IsUsable(Context));
            }

            if (result == null)
            {
                throw new System.Exception("Unable to find storage");
            }

            return result;
        }
    }
}
