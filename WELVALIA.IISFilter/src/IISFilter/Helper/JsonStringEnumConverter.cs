/*
 * Newtonsoft.Json converter that writes enums as the string values StringEnums maps them to, and
 * reads those strings back into enum members.
 */
using System;
using WELVALIA.Services.Interfaces.StringEnums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WELVALIA.IISFilter.Helper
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
			// GetEnumFromStringValue is generic, so it is bound at run time to the target enum
			// type; the JSON token's text is what gets mapped.
			return typeof(StringEnums).GetMethod("GetEnumFromStringValue", new[] { typeof(string) })
				.MakeGenericMethod(objectType)
				.Invoke(null, new object[] { reader.Value.ToString() });
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType.IsEnum;
		}
	}
}
