/*
 * Describes an organizational unit as a serializable tree. Each unit carries a name, an LDAP path,
 * its subunits and a GUID string, and GenerateGuid derives that GUID from the path.
 */
using SwaggerWcf.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class OrganizationalUnit
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember, Description("Organization Unit's structure path (LDAP ADsPath).")]
        public string StructurePath { get; set; }
        [DataMember, Description("Organization Unit's subunits.")]
        [SwaggerWcfRecursive]
        public IEnumerable<OrganizationalUnit> OrganizationalUnits { get; set; }
        [DataMember]
        public string Guid { get; set; }

        public string GenerateGuid()
        {
            using (var md5 = MD5.Create())
            {
                System.Guid guid;
                if (!string.IsNullOrEmpty(StructurePath))
                {
                    // The 16-byte MD5 digest of the path fills the Guid directly, so the same path
                    // under the same default encoding always yields the same GUID string.
                    guid = new System.Guid(md5.ComputeHash(Encoding.Default.GetBytes(StructurePath)));
                    return guid.ToString();
                }

                // A null or empty path gives a random GUID, which differs on each call.
                guid = System.Guid.NewGuid();
                return guid.ToString();
            }
        }
    }
}
