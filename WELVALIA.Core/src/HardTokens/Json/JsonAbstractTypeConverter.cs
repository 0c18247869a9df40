/*
 * Reads JSON into a concrete subtype of abstract T. The whole object is buffered into a JObject,
 * the subclass's CreateTarget builds the right instance from it, and the serializer fills that
 * instance's properties from the same JObject. Writing is switched off through CanWrite.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WELVALIA.Core.HardTokens.Json
{
    public abstract class JsonAbstractTypeConverter<T> : JsonConverter
    {
        protected abstract T CreateTarget(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof (T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObject;
            //Catch when Json Reader does not contain an object, e.g. empty input string
            try
            {
                jObject = JObject.Load(reader);
            }
            catch (JsonReaderException)
            {
                // JSON null or an array is not an object, so JObject.Load throws and the converter
                // returns null instead of failing.
                return null;
            }

            var target = CreateTarget(objectType, jObject);

            // A new reader over the buffered JObject is needed because the original reader has
            // already consumed the object.
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Cannot use type converter to write JSON.");
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }
    }
}
