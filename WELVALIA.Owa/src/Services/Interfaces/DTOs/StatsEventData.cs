/*
 * Wire form of a statistics event: a name, an id, and typed property maps for boolean, integer and
 * string values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class StatsEventData
    {
        /// <summary>
        /// The maps start empty so properties can be added right after construction.
        /// </summary>
        public StatsEventData()
        {
            BooleanProperties = new Dictionary<string, bool>();
            IntegerProperties = new Dictionary<string, int>();
            StringProperties = new Dictionary<string, string>();
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public Dictionary<string, bool> BooleanProperties { get; set; }

        [DataMember]
        public Dictionary<string, int> IntegerProperties { get; set; }

        [DataMember]
        public Dictionary<string, string> StringProperties { get; set; }

        public override string ToString()
        {
            // Merging into a SortedDictionary sorts the output by key, and a key present in two
            // maps makes Add throw ArgumentException. For example, successful=true and
            // endpoint="vpn" give Name = "n", Properties = {endpoint = "vpn", successful =
            // "True"}. Id is not printed.
            var allProperties = new SortedDictionary<string, object>();

            foreach (var property in BooleanProperties)
            {
                allProperties.Add(property.Key, property.Value);
            }

            foreach (var property in IntegerProperties)
            {
                allProperties.Add(property.Key, property.Value);
            }

            foreach (var property in StringProperties)
            {
                allProperties.Add(property.Key, property.Value);
            }

            var properties = string.Join(", ", allProperties.Select(x => string.Format("{0} = \"{1}\"", x.Key, x.Value)).ToArray());

            return string.Format("Name = \"{0}\", Properties = {{{1}}}", Name, properties);
        }
    }
}
