/*
 * Serializes two IIS values through the data contract: a byte array and a version string.
 */
using System;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class IisAdditionalSettings
    {
        /// <summary>
        /// SwaggerWcfHidden keeps this member out of the published API description, yet DataMember
        /// still serializes it.
        /// </summary>
        [DataMember]
        [SwaggerWcfHidden]
        public Byte[] HashSecret { get; set; }

        [DataMember]
        [Description("Version of the IIS application.")]
        public string ApplicationVersion { get; set; }
    }
}
