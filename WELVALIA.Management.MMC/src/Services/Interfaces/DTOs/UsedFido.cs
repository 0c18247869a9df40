/*
 * Data contract naming a FIDO credential descriptor by its bytes, along with the signature counter
 * it reported.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class UsedFido
    {
        [DataMember]
        public byte[] DescriptorId { get; set; }

        [DataMember]
        public uint SignatureCounter { get; set; }
    }
}
