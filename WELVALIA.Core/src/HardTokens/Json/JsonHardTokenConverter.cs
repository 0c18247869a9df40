/*
 * Picks the concrete HardTokenData subclass for a JSON object from its "TypeId" and "Version"
 * fields. The first constructor call scans the assembly of HardTokenData for non-abstract
 * subclasses, creates each one to read its pair, and fills a shared static map. CreateTarget looks
 * the pair up and returns a new instance of the mapped type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace WELVALIA.Core.HardTokens.Json
{

	public class JsonHardTokenConverter : JsonAbstractTypeConverter<HardTokenData>
	{
		private struct TypeIdVersionPair
		{
			public string TypeId;
			public int Version;
		};

		private const string TypeIdKey = "TypeId";
		private const string VersionKey = "Version";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private static readonly Dictionary<TypeIdVersionPair, Type> TypeMap = new Dictionary<TypeIdVersionPair, Type>();

		private static readonly object TypeMapLock = new object();

		/// <summary>
		/// Volatile, so a thread that reads true also sees the filled map; checking it before and
		/// after the lock runs the scan once.
		/// </summary>
		private static volatile bool typeMapBuilt;

		public JsonHardTokenConverter() {
			if (!typeMapBuilt) {

				lock (TypeMapLock) {

					if (!typeMapBuilt) {
						Logger.Trace("Building hard token type map...");
						// If an earlier build threw partway, typeMapBuilt stayed false, so the
						// retry starts from an empty map.
						TypeMap.Clear();

						// note! the base HardTokenData class itself is abstract, therefore cannot be 
						// instantiated... and therefore is not included in this map

						Type otpCredentialDataType = typeof (HardTokenData);

						foreach (Type type in otpCredentialDataType.Assembly.GetTypes().Where(
							type => type.IsSubclassOf(otpCredentialDataType) && !type.IsAbstract)) {

							HardTokenData instance = (HardTokenData) Activator.CreateInstance(type);

							TypeIdVersionPair pair = new TypeIdVersionPair {
								TypeId = instance.TypeId,
								Version = instance.Version
							};

							// A repeated TypeId and Version would make lookups ambiguous, so the
							// build fails.
							if (TypeMap.ContainsKey(pair)) {
								throw new System.IO.InvalidDataException(
									string.Format(
										"The type ID '{0}' version '{1}' for type '{2}' has already been registered for type '{3}'.",
										pair.TypeId, pair.Version, type, TypeMap[pair]));
							}

							Logger.Trace("Adding '{0}:{1}' => '{2}'...", pair.TypeId, pair.Version, type.FullName);
							TypeMap.Add(pair, type);
						}

						typeMapBuilt = true;
						Logger.Trace("Hard token type map complete.");
					}

				}

			}
		}

		protected override HardTokenData CreateTarget(Type objectType, JObject jObject)
		{
			JToken typeId = jObject[TypeIdKey];
			if (typeId == null)
			{
				throw new NotSupportedException("No type ID field was found.");
			}

			JToken version = jObject[VersionKey];
			if (version == null)
			{
				throw new NotSupportedException("No version field was found.");
			}

			// The struct key compares by its fields, so this matches the pair registered for the
			// same values.
			TypeIdVersionPair pair = new TypeIdVersionPair {TypeId = typeId.ToObject<string>(), Version = version.ToObject<int>()};

			if (!TypeMap.ContainsKey(pair))
			{
				throw new NotSupportedException(string.Format("No type was found for type ID '{0}' version '{1}'.", pair.TypeId, pair.Version));
			}

			return (HardTokenData) Activator.CreateInstance(TypeMap[pair]);
		}
	}

}
