using Newtonsoft.Json;
using System;

namespace WELVALIA.Core
{
    /// <summary>
    /// A converter making sure no type converter is applied.
    /// This is needed when we have converters that cause infinite recursion because the Populate method uses the SAME settings external to it.
    /// So we have to add some indicator to be able to stop that.
    /// I do not want to add an indicator to each class we convert, so we also add "CanRead = false" to stop getting into an infinite loop.
    /// </summary>
    public class NoJsonConverter : JsonConverter
    {
        /// <summary>
        /// Returning false means the serializer never picks this converter by type; it only takes
        /// effect when set explicitly on a member or type, where it overrides a converter that
        /// would otherwise apply.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return false;
        }

        /// <summary>
        /// With CanRead false the serializer falls back to default reading, so ReadJson is never
        /// reached.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Likewise CanWrite false forces default writing and WriteJson is never called.
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

}
