using System;
using System.Collections.Generic;
using NLog;

namespace WELVALIA.Core.Users.AD
{
    /// <summary>
    /// A class that should be used when authentication data should be stored. This class checks
    /// whether authentication data exists for a user, in which case no other authentication data
    /// must not disappear.
    /// 
    /// This class is not this elegant as it might sound, because there is a possibility that an
    /// existing collection entry might be lost when WELVALIA is restarted. This situation is however
    /// better than checking the data for every user.
    /// 
    /// Another limitation is that this class applies for the whole system only. There is no
    /// restriction per user.
    /// </summary>
    class MissingAuthDataPropertyChecker
    {
        readonly static Logger Logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Case-insensitive and kept in memory only, so the set starts empty again after a restart.
        /// </summary>
        ISet<string> usersWithSeenAuthDataProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// A user once seen with authentication data who later arrives without it raises an
        /// exception. Users never seen with data pass. The lock serialises concurrent calls on the
        /// shared set.
        /// </summary>
        public void Check(string userId, bool hashAuthDataProperty)
        {
            lock (usersWithSeenAuthDataProperties)
            {
                if (hashAuthDataProperty)
                {
                    usersWithSeenAuthDataProperties.Add(userId);
                    return;
                }

                var seenProperty = usersWithSeenAuthDataProperties.Contains(userId);
                if (seenProperty)
                {
                    Logger.Error("AuthenticationData disappeared for user {0}", userId);
                    throw new Exception("AuthenticationData disappeared for user " + userId);
                }
            }
        }
    }
}
