/*
 * Holds a hard token serial number, its only member serialized under the data contract.
 */
using System;
using System.Runtime.Serialization;

namespace WELVALIA.Core.Users.Security
{
    [Serializable]
    [DataContract]
    public class HardTokenSecurityCredential
    {
        [DataMember]
        public string HardTokenSerialNumber { get; set; }
    }
}
