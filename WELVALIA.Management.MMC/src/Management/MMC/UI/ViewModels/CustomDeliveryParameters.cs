/*
 * Holds the placeholder names that custom delivery commands can use: a fixed list of basic
 * attributes, each tied to the message type it applies to, plus the directory user attributes
 * fetched from the management API. The directory attributes load lazily, on the first read of
 * Advanced or the first call to CommonNameToName. The result is then cached, even when the fetch
 * fails and leaves the cache empty.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using System.DirectoryServices;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	public class CustomDeliveryParameters
	{
		#region Public Instance Properties

		public List<BasicAttribute> Basic { get; set; }

		public List<string> Advanced
		{
			get
			{
				EnsureAdAttributesLoaded();
				return _Advanced;
			}
		}

		#endregion // Public Instance Properties

		#region Public Instance Constructors

		public CustomDeliveryParameters()
		{
			// Each basic attribute has a Scope, so callers can tell which message types accept it;
			// for example, OTP applies only to SendingOTP.
			Basic = new List<BasicAttribute>
			{
				new BasicAttribute { Name = "URL", Scope = MessageType.Provisioning },
				new BasicAttribute { Name = "OTP", Scope = MessageType.SendingOTP },
				new BasicAttribute { Name = "PHONE", Scope = MessageType.All },
				new BasicAttribute { Name = "NAME", Scope = MessageType.All },
				new BasicAttribute { Name = "EMAIL", Scope = MessageType.All },
				new BasicAttribute { Name = "DISPLAYNAME", Scope = MessageType.All },
            };

			// Sorts the list by name, giving DISPLAYNAME, EMAIL, NAME, OTP, PHONE, URL.
			Basic.Sort((BasicAttribute a, BasicAttribute b) => { return String.Compare(a.Name, b.Name); });
		}

		#endregion // Public Instance Constructors

		#region Private Instance Methods

		private void EnsureAdAttributesLoaded()
		{
			// A non-null map means loading already ran, so a failed fetch is never retried.
			if (_UserAttributes != null)
				return;
			try
			{
				_UserAttributes = new Dictionary<string, string>();
				var result = Services.Connector.Connector.Instance.ApiService_Management.GetUserProperties();
				foreach (SchemaProperty aProp in result)
					_UserAttributes.Add(aProp.DisplayName, aProp.Name);
			}
			catch (Exception)
			{
				// If the API call throws, or two properties share a display name and Add throws,
				// the map is left empty, so Advanced lists nothing.
				_UserAttributes = new Dictionary<string, string>();
			}
			_Advanced = new List<string>(_UserAttributes.Keys);
			_Advanced.Sort();
		}

		#endregion // Private Instance Methods

		#region Public Instance Methods

		/// <summary>
		/// Maps a display name to its schema name; a name that is not in the loaded map throws
		/// WelvaliaException.
		/// </summary>
		public string CommonNameToName(string CommonName)
		{
			EnsureAdAttributesLoaded();
			if (_UserAttributes.ContainsKey(CommonName))
				return _UserAttributes[CommonName];
			throw new WELVALIA.Services.Interfaces.Exceptions.WelvaliaException(String.Format("Unknown item \"{0}\"", CommonName));
		}

		#endregion // Public Instance Methods

		#region Private Instance Fields

		private Dictionary<string, string> _UserAttributes = null;
		private List<string> _Advanced = null;

		#endregion // Private Instance Fields
	}
}
