/*
 * Keeps short-lived sessions in memory, each carrying a push challenge id and keyed by user, realm
 * and key. Every access takes the same lock and first drops sessions older than ten minutes. A
 * lookup removes the session it finds, so each session can be taken only once.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Authentication
{
    class RadiusSessionData
    {
        internal string PushChallengeId { get; set; }
    }
    
    class RadiusSession
    {
        internal string User { get; set; }
        internal RealmKey Realm { get; set; }
        internal string Key { get; set; }
        internal RadiusSessionData Data { get; set; }
        internal DateTime Begin { get; set; }
    }

    class RadiusSessions
    {
        readonly object lockObj = new object();
        readonly List<RadiusSession> sessions = new List<RadiusSession>();
        /// <summary>
        /// Ten minutes are counted from AddSession; a lookup does not extend them.
        /// </summary>
        static readonly TimeSpan sessionValidity = TimeSpan.FromMinutes(10);


        internal RadiusSessionData SessionExists_AndRemove(string user, RealmKey realm, string key)
        {
            lock (lockObj)
            {
                RemoveOldSessions();

                // Find returns the oldest matching entry when duplicates were added. When nothing
                // matches, Remove with null changes nothing and null is returned.
                var session = sessions.Find(x => x.User == user && x.Realm == realm && x.Key == key);
                sessions.Remove(session);

                return session == null ? null : session.Data;
            }
        }

        internal void AddSession(string user, RealmKey realm, string key, RadiusSessionData data)
        {
            lock (lockObj)
            {
                RemoveOldSessions();

                var session = new RadiusSession
                {
                    User = user,
                    Realm = realm,
                    Key = key,
                    Begin = DateTime.UtcNow,
                    Data = data,
                };

                sessions.Add(session);
            }
        }

        void RemoveOldSessions()
        {
            var now = DateTime.UtcNow;

            sessions.RemoveAll(x =>
            {
                // A session whose Begin is later than now, as after the clock moved back, is kept.
                if (now <= x.Begin) return false;

                var diff = now - x.Begin;
                if (diff <= sessionValidity) return false;
                
                return true;
            });
        }

    }
}
