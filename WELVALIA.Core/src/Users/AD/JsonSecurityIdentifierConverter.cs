/*
 * Lets Json.NET serialize SecurityIdentifier values; CanConvert matches only that exact type.
 */
using System;
using System.Security.Principal;
using Newtonsoft.Json;

namespace WELVALIA.Core.Users.AD
{
    /// <summary>
    /// Writes a SecurityIdentifier as its SDDL string ("S-1-5-...") and reads it back; null stays null.
    /// </summary>
    public class JsonSecurityIdentifierConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(SecurityIdentifier);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A token that is not a string, or an empty string, yields null. A non-empty string
            // that is not a valid SID makes the SecurityIdentifier constructor throw.
            var value = reader.Value as string;
            return string.IsNullOrEmpty(value) ? null : new SecurityIdentifier(value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(((SecurityIdentifier)value).Value);
        }
    }
}
