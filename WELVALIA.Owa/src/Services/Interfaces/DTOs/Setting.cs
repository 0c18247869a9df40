/*
 * Data-contract object carrying one setting as component, key and value; deserialization fills the
 * three properties through their setters without running the constructor.
 */
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class Setting
    {
        public Setting(string component, string key, string value)
        {
            Component = component;
            Key = key;
            Value = value;
        }

        [DataMember]
        public string Component { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
