/*
 * Turns an Accept-Language header into an ordered list of language tags, and turns a string
 * dictionary into a JSON object.
 */
using WELVALIA.Utilities.Translations;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WELVALIA.ExternalComponentCommon {
	public static class TranslationsUtils {
		/// <summary>
		/// Splitting on ',' and ';' keeps header order and drops quality values. "en-US,fr;q=0.8,*"
		/// gives en-us, fr, then "en" is appended, making en-us, fr, en. Duplicates are kept, and a
		/// null header yields just en.
		/// </summary>
		public static string[] PreferredLanguagesFromAcceptLanguageHeader (string acceptLanguageOrNull) {
			var acceptLanguage = acceptLanguageOrNull ?? "";
			var languages = new List<string> (
				acceptLanguage.Split (',', ';')
					.Select (s => s.Trim ().ToLowerInvariant ())
					.Select (Normalize)
					.Where (s => s != "")
					.Where (s => s != "*")
					.Where (s => !s.StartsWith ("q="))   // ignore quality tokens
			);
			if (!languages.Contains ("en")) {
				languages.Add ("en");
			}
			return languages.ToArray ();
		}

		public static JObject StringsToJsonObject (Dictionary<string, string> strings) {
			JObject obj = new JObject ();
			foreach (KeyValuePair<string, string> entry in strings) {
				obj.Add (new JProperty (entry.Key, entry.Value));
			}
			return obj;
		}

		/// <summary>
		/// Keeps at most the first two subtags and joins them with '-': "zh_Hant_TW" (lowercased
		/// before this is called) becomes zh-hant.
		/// </summary>
		static string Normalize (string language) {
			string[] parts = language.Split (new char[] { '_', '-' });
			if (parts.Length >= 2) {
				return parts [0] + "-" + parts [1];
			}
			if (parts.Length == 1) {
				return parts [0];
			}
			return "";
		}
	}
}
