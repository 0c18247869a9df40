using Newtonsoft.Json;
using System;
using System.Linq;

namespace WELVALIA.Core.Users
{
    /// <summary>
    /// This class is used for parsing the realm from a user Id that contains exactly two underscores.
    /// </summary>
    public class UserIdParser
    {
        /// <summary>
        /// Returns the text after the last underscore, and only when the id contains exactly two
        /// underscores. For example, "a_b_c" gives "c". It returns null for a null id or for any
        /// other count of underscores.
        /// </summary>
        public static string Parse(string userId)
        {
            if (userId == null)
            {
                return null;
            }

            if (userId.Count(f => f == '_') == 2)
            {
                return userId.Substring(userId.LastIndexOf('_') + 1);
            }

            return null;
        }
    }
}
