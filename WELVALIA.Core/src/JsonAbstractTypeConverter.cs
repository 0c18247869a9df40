using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WELVALIA.Core
{
	/// <summary>
	/// Reads JSON into an instance of a type derived from T
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class JsonAbstractTypeConverter<T> : JsonConverter
	{
		/// <summary>
		/// Medthod that creates derived type instance based on the json object 
		/// after inspecting it.
		/// </summary>
		/// <param name="jObject"></param>
		/// <returns></returns>
		protected abstract T CreateTarget(Type objectType, JObject jObject);

		/// <summary>
		/// Determines whether this instance can convert the specified object type.
		/// </summary>
		/// <param name="objectType">Type of the object.</param>
		/// <returns>
		/// <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanConvert(Type objectType)
		{
			// Matches T and every type derived from it, so the abstract base type can be the
			// declared target.
			return typeof(T).IsAssignableFrom(objectType);
		}

		/// <summary>
		/// Reads the JSON representation of the object.
		/// </summary>
		/// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader"/> to read from.</param>
		/// <param name="objectType">Type of the object.</param>
		/// <param name="existingValue">The existing value of object being read.</param>
		/// <param name="serializer">The calling serializer.</param>
		/// <returns>
		/// The object value.
		/// </returns>
		public override object ReadJson(JsonReader reader,
										Type objectType,
										object existingValue,
										JsonSerializer serializer)
		{
			// Load JObject from stream
			JObject jObject;
			try
			{
				// Input that is not a JSON object, or cannot be read as one, yields null instead
				// of an error.
				jObject = JObject.Load(reader);
			}
			catch (JsonReaderException)
			{
				return null;
			}

			// Create target object based on JObject
			T target = CreateTarget(objectType, jObject);

			// Populate the object properties
			serializer.Populate(jObject.CreateReader(), target);

			// Populate uses the calling serializer's settings, so a target type that this
			// converter also matches would recurse unless it opts out, for example with
			// NoJsonConverter.
			return target;
		}

		/// <summary>
		/// Writes the JSON representation of the object.
		/// </summary>
		/// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter"/> to write to.</param>
		/// <param name="value">The value.</param>
		/// <param name="serializer">The calling serializer.</param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Read-only converter; CanWrite is false, so the serializer writes with its default
			// logic and never gets here.
			throw new InvalidOperationException("Cannot use type converter to write JSON.");
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:Newtonsoft.Json.JsonConverter"/> can read JSON.
		/// </summary>
		/// <value><c>true</c> if this <see cref="T:Newtonsoft.Json.JsonConverter"/> can read JSON; otherwise, <c>false</c>.</value>
		public override bool CanRead { get { return true; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:Newtonsoft.Json.JsonConverter"/> can write JSON.
		/// </summary>
		/// <value><c>true</c> if this <see cref="T:Newtonsoft.Json.JsonConverter"/> can write JSON; otherwise, <c>false</c>.</value>
		public override bool CanWrite { get { return false; } }
	}

}
