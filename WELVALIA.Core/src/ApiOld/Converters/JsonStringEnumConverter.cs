/*
 * Maps enums to and from JSON strings using the value StringEnums.GetStringValue reports for each
 * member, not the member name. Writing passes null through as JSON null and writes non-enum values
 * with ToString. Reading compares the JSON text with the string value of every member of the
 * target type.
 */
using System;
using WELVALIA.Services.Interfaces.StringEnums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WELVALIA.Core.ApiOld.Converters
{
    public class JsonStringEnumConverter : StringEnumConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            if (!(value is Enum))
            {
                writer.WriteValue(value.ToString());
                return;
            }

            writer.WriteValue(StringEnums.GetStringValue((Enum) value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives null; otherwise the member of objectType whose StringValue matches is returned.
            if (reader.TokenType == JsonToken.Null)
                return null;
            var text = reader.Value.ToString();
            // Unwraps Nullable<T> so a nullable enum property is scanned over T's members, because
            // Enum.GetValues throws for a type that is not an enum.
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            foreach (Enum value in Enum.GetValues(enumType))
            {
                if (Equals(StringEnums.GetStringValue(value), text))
                    return value;
            }
            // Text that matches no member fails the whole deserialization rather than giving a
            // default value.
            throw new JsonSerializationException(string.Format("No {0} member has the string value '{1}'.", enumType, text));
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType.IsEnum;
        }
    }
}
