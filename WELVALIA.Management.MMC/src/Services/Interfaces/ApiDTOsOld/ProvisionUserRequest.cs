/*
 * Request that adds an allow_transitioning flag to the inherited username, where the flag defaults
 * to true.
 */
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    [DataContract]
    public class ProvisionUserRequest : UserRequest
    {
        [DataMember(Name = "allow_transitioning", EmitDefaultValue = true)]
        public bool AllowTransitioning { get; set; }


        public ProvisionUserRequest()
        {
            SetDefaultsInternal();
        }

        /// <summary>
        /// The data-contract serializer does not run constructors, so this hook sets true before
        /// members are read; a payload without the flag keeps true, and an explicit false overrides
        /// it.
        /// </summary>
        [OnDeserializing]
        public void SetDefaults(StreamingContext sc)
        {
            SetDefaultsInternal();
        }

        private void SetDefaultsInternal()
        {
            AllowTransitioning = true;
        }
    }
}
