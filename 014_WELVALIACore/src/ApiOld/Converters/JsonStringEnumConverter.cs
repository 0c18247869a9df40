using System;
using WELVALIA.Services.Interfaces.StringEnums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WELVALIA.Core.ApiOld.Converters
{
    /// <summary>
    /// Writes and reads enums using their StringValue text instead of the member name or number.
    /// </summary>
    public class JsonStringEnumConverter : StringEnumConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            // Values that are not enums are written with ToString.
            if (!(value is Enum))
            {
                writer.WriteValue(value.ToString());
                return;
            }

            writer.WriteValue(StringEnums.GetStringValue((Enum) value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The target is Enum itself and not objectType. A JSON null here makes reader.Value
            // null, so ToString throws.
            return StringEnums.GetEnumFromStringValue<Enum>(reader.Value.ToString());
        }

        /// <summary>
        /// Accepts every enum type, so any enum serialized with this converter needs a StringValue.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsEnum;
        }
    }
}
