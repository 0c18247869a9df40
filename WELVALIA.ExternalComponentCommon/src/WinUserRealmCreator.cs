using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using NLog;
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Text;

namespace WELVALIA.ExternalComponentCommon {
	public class UserAndRealm {
		public string UserName { get; set; }
		public Services.Interfaces.DTOs.UserRealm_WithAutoRegParams Realm { get; set; }

		public override string ToString () {
			return string.Format ("(UserName = {0}, Realm = {1})", UserName, Realm);
		}
	}

	public static class WinUserRealmCreator {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger ();

		private struct DomainAndUsername {
			public string Domain { get; set; }
			public string Username { get; set; }
		}

		/// <summary>
		/// Escapes the LDAP filter special characters as backslash and two hex digits (RFC 4515),
		/// so "a*b" becomes a\2ab and cannot widen the search.
		/// </summary>
		static string EscapeLdapFilterValue (string value) {
			var escaped = new StringBuilder ();
			foreach (char c in value) {
				switch (c) {
					case '\\': escaped.Append ("\\5c"); break;
					case '*': escaped.Append ("\\2a"); break;
					case '(': escaped.Append ("\\28"); break;
					case ')': escaped.Append ("\\29"); break;
					case '\0': escaped.Append ("\\00"); break;
					default: escaped.Append (c); break;
				}
			}
			return escaped.ToString ();
		}

		/// <summary>
		/// Returns null when the machine is not in a domain, or when the UPN matches no user or
		/// more than one.
		/// </summary>
		static DomainAndUsername? FindUserByUpnInForest (string userPrincipalName) {
			if (NetworkProperties.DomainNameOrNull == null) {
				Logger.Trace ("Not in domain, skipping UPN resolving");
				return null;
			}
			using (Forest forest = Forest.GetCurrentForest ()) {
				using (GlobalCatalog gc = forest.FindGlobalCatalog ()) {
					using (DirectorySearcher searcher = gc.GetDirectorySearcher ()) {
						searcher.PropertiesToLoad.Add ("objectSid");
						searcher.Filter = "(&((&(objectCategory=Person)(objectClass=User)))(userPrincipalName=" + EscapeLdapFilterValue (userPrincipalName) + "))";
						using (SearchResultCollection searchResults = searcher.FindAll ()) {
							if (searchResults.Count == 0) {
								Logger.Debug ("Could not find user with UPN '{0}' in forest.", userPrincipalName);
								return null;
							}
							if (searchResults.Count > 1) {
								Logger.Error ("Found multiple users with UPN '{0}' in forest.", userPrincipalName);
								return null;
							}

							SearchResult searchResult = searchResults [0];
							var translatedNtAccount = new SecurityIdentifier ((byte []) searchResult.Properties ["objectSid"] [0], 0).Translate (typeof (NTAccount)).ToString ().Split ('\\');
							Logger.Trace ("User with UPN {0} resolved to {1}\\{2}", userPrincipalName, translatedNtAccount [0], translatedNtAccount [1]);
							return new DomainAndUsername {
								Domain = translatedNtAccount [0],
								Username = translatedNtAccount [1]
							};
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries the UPN form, then the backslash form, then treats the string as a bare name; the
		/// first form that matches sets resolved and skips the others.
		/// </summary>
		public static UserAndRealm CreateFromUserString (string value, bool allowLocalUsers) {
			Logger.Trace ("Extracting user from: {0} (allow local: {1})", value, allowLocalUsers);
			if (String.IsNullOrEmpty (value)) {
				Logger.Trace ("Username string is null or empty");
				throw new Exception ("Invalid username string");
			}
			bool resolved = false;
			string usernamePart = null;
			string domainPart = null;
			{
				// "a@b@c" splits into three parts, so it is not a UPN and falls through to the
				// checks below.
				var parts = value.Split ('@');
				//3 parts - SPN - https://msdn.microsoft.com/en-us/library/ms677601(v=vs.85).aspx
				//2 parts - UPN - https://msdn.microsoft.com/en-us/library/ms677605(v=vs.85).aspx
				if (parts.Length == 2) {
					Logger.Trace ("2 UPN parts");
					resolved = true;
					DomainAndUsername? upn = FindUserByUpnInForest (value);
					if (upn != null) {
						Logger.Debug ("UPN resolved");
						usernamePart = upn.Value.Username;
						domainPart = upn.Value.Domain;
					} else {
						Logger.Debug ("Unable to resolve UPN, falling back to the original");
						usernamePart = parts [0];
						domainPart = parts [1];
					}
				}
			}
			if (!resolved) {
				string[] parts = value.Split ('\\');
				if (parts.Length == 2) {
					Logger.Trace ("2 parts (backslash)");
					resolved = true;
					usernamePart = parts [1];
					domainPart = parts [0];
				}
			}
			if (!resolved) {
				Logger.Trace ("Username format not recognized, assuming it is username only");
				resolved = true;
				usernamePart = value;
				domainPart = null;
			}

			// Catches inputs such as "@corp" or "CORP\" that leave an empty user name.
			if (String.IsNullOrEmpty (usernamePart)) {
				Logger.Trace ("Username part is null or empty");
				throw new Exception ("Invalid username part");
			}

			Logger.Trace ("Extracted: usernamePart={0}, domainPart={1}", usernamePart, domainPart);

			var result = new UserAndRealm ();
			if (domainPart == null) {
				Logger.Trace ("Domain part not specified, using current AD domain as realm");
				result.Realm = StandardRealms.CurrentAdDomain;
			} else {
				Logger.Trace ("Domain part specified: {0}", domainPart);
				if (String.IsNullOrEmpty (domainPart)) {
					Logger.Trace ("Domain part is null or empty");
					throw new Exception ("Invalid domain part");
				}
				// The machine name is compared ignoring case; without allowLocalUsers, "." and the
				// machine name go to CreateRealmForAdDomain like any other domain.
				if (allowLocalUsers && (domainPart == "." || domainPart.Equals (Environment.MachineName, StringComparison.InvariantCultureIgnoreCase))) {
					Logger.Trace ("Is current computer");
					result.Realm = StandardRealms.CurrentWindowsComputer;
				} else {
					Logger.Trace ("Is not current computer");
					try {
						result.Realm = StandardRealms.CreateRealmForAdDomain (domainPart);
					} catch (Exception e) {
						Logger.Trace(e, "Unable to create realm for AD domain.");
						// Rethrows with the original stack after logging.
						throw;
					}
				}
			}
			result.UserName = usernamePart;
			Logger.Trace ("Extracted username and domain: {0}", result);
			return result;
		}
	}
}
