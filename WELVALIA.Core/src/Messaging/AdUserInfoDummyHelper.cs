/*
 * Answers user-information lookups from a fixed table filled in the constructor, and returns
 * constant phone number and user name values.
 */
using System.Collections.Generic;

namespace WELVALIA.Core.Messaging
{
    public class AdUserInfoDummyHelper : IAdUserInfoHelper
    {
        private Dictionary<string, string> _properties;

        public AdUserInfoDummyHelper()
        {
            _properties = new Dictionary<string, string>();
            _properties["user"] = "alice";
            _properties["guid"] = "S-1-5-18";
            _properties["mail"] = "alice@example.com";
            _properties["address"] = "Baker Street 221B, London";
        }

        /// <summary>
        /// Keys are case-sensitive. On a miss, value keeps whatever the caller passed in and false
        /// is returned.
        /// </summary>
        public bool GetValue(string name, ref string value)
        {
            if (_properties.ContainsKey(name))
            {
                value = _properties[name];
                return true;
            }
            else
                return false;
        }

        public string PhoneNumber
        {
            get { return "2700000000"; }
        }

        public string UserName
        {
            get { return "alice"; }
        }
    }
}
