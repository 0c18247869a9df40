/*
 * Keeps the ids of push challenges that have already been authenticated, each stamped with the UTC
 * time it was added, for ten minutes. Exists and Add take the same lock and first purge expired
 * entries. Entries therefore expire lazily on each call rather than on a timer.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.ADFSAdapter {
    internal class AuthenticatedPushChallenges {
        private object lockObj = new object();
        private Dictionary<string, DateTime> challengeIdToTime = new Dictionary<string, DateTime>();


        private static readonly TimeSpan validity = TimeSpan.FromMinutes(10);


        internal bool Exists(string pushChallengeId) {
            lock (lockObj) {
                RemoveOld();
                return challengeIdToTime.ContainsKey(pushChallengeId);
            }
        }


        internal void Add(string pushChallengeId) {

            lock (lockObj) {
                RemoveOld();
                // Adding an id that is already present overwrites its timestamp, which restarts
                // its ten minutes.
                challengeIdToTime[pushChallengeId] = DateTime.UtcNow;
            }

        }


        private void RemoveOld() {
            var now = DateTime.UtcNow;
            HashSet<string> keysToRemove = new HashSet<string>();

            foreach (var item in challengeIdToTime) {
                // An id stamped at minute 0 survives a call at exactly minute 10, because the test
                // is strictly greater. It is removed by the first call after that.
                if (now - item.Value > validity) {
                    keysToRemove.Add(item.Key);
                }
            }

            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            foreach (var key in keysToRemove) {
                challengeIdToTime.Remove(key);
            }

        }


    }
}
