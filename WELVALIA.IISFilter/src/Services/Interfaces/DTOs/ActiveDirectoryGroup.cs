/*
 * Carries a directory group's name and sAMAccountName as a data contract, with both members
 * serialized.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class ActiveDirectoryGroup
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string SamAccountName { get; set; }
    }
}
