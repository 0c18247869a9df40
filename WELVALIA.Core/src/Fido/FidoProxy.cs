/*
 * Wraps an IFido implementation that is created by reflection from a type and assembly name,
 * passing it the storage provider, the settings service and the three static relying-party and
 * metadata values. Those static values must be set through SetFidoRelyingParty and
 * SetFidoMetadataServiceAccessToken before a proxy is constructed, because the constructor reads
 * them only once. If resolving or constructing the type throws, the proxy is still created.
 * IsFidoAvailable then reports false, and each forwarding method throws before it touches the
 * inner instance.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Users;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Core.Fido
{
	/// <summary>
	/// Forwards security-key operations to a module loaded at run time; when loading fails every
	/// call throws WelvaliaFidoNotSupportedException.
	/// </summary>
	public class FidoProxy : IFido
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Stays null when loading fails. Each forwarding method calls CheckFidoAvailability first,
		/// so the field is not dereferenced in that case.
		/// </summary>
		private IFido _fidoManagement;
		
		/// <summary>
		/// Starts true and is set to false only by the constructor's catch block; nothing sets it
		/// back.
		/// </summary>
		private bool _fidoSupport = true;
		private IStorageProvider _storageProvider;
		private IComponentSettingsService _componentSettingsService;
		/// <summary>
		/// Static, so one value is shared by every proxy. The constructor hands the current strings
		/// to the new inner instance, so later assignments do not reach instances already built.
		/// </summary>
		private static string _origin;
		private static string _effectiveDomain;
		private static string _metadataServiceAccessToken;

		public FidoProxy(IStorageProvider storageProvider, IComponentSettingsService componentSettingsService)
		{
			try
			{
				_storageProvider = storageProvider;
				_componentSettingsService = componentSettingsService;

				// throwOnError true makes a missing assembly or type throw, so the failure lands
				// in the catch below rather than leaving a null type.
				Type type = Type.GetType("Core.Fido.FidoManagement, WELVALIA.Core.Fido", true);
				// The argument array must match a constructor of the loaded type in this order. A
				// mismatch or an exception inside that constructor is also caught below.
				_fidoManagement = (IFido)Activator.CreateInstance(type, new object[] { _storageProvider, _componentSettingsService, _origin, _effectiveDomain, _metadataServiceAccessToken });
			}
			catch (Exception e)
			{
				_fidoSupport = false;
				// The exception details are logged only at Trace; the Warn entry carries just the
				// message.
				Logger.Trace(e, "Core.Fido library not available - load failed");
				Logger.Warn("Core.Fido library not available - load failed");
			}
		}

		public bool IsFidoAvailable()
		{
			return _fidoSupport;
		}

		private void CheckFidoAvailability()
		{
			if (!_fidoSupport)
			{
				throw new WelvaliaFidoNotSupportedException();
			}
		}

		/// <summary>
		/// Nastavení Relying Party id - identifikace FIDO Server (RP)
		/// </summary>
		/// <param name="origin">Šablona URI FIDO Serveru</param>
		/// <param name="effectiveDomain">Šablona domény FIDO Serveru</param>
		public static void SetFidoRelyingParty(string origin, string effectiveDomain)
		{
			_origin = origin;
			_effectiveDomain = effectiveDomain;
		}

		public static void SetFidoMetadataServiceAccessToken(string metadataServiceAccessToken)
		{
			_metadataServiceAccessToken = metadataServiceAccessToken;
		}

		public static string GetFidoMetadataServiceAccessToken()
		{
			return _metadataServiceAccessToken;
		}

		public string MakeCredentialOptions(WELVALIAUserState user, string displayName, string componentType, string computerKey)
		{
			CheckFidoAvailability();
			return _fidoManagement.MakeCredentialOptions(user, displayName, componentType, computerKey);
		}

		public void MakeCredential(WELVALIAUserState user, string attestationResponse)
		{
			CheckFidoAvailability();
			_fidoManagement.MakeCredential(user, attestationResponse);
		}

		public string AssertionOptions(WELVALIAUserState user, string componentType, string computerKey)
		{
			CheckFidoAvailability();
			return _fidoManagement.AssertionOptions(user, componentType, computerKey);
		}

		public AuthResultWithCredentials MakeAssertion(WELVALIAUserState user, string clientResponse, List<FidoCredential> offlineFido)
		{
			CheckFidoAvailability();
			return _fidoManagement.MakeAssertion(user, clientResponse, offlineFido);
		}

		public void RemoveAllCredential(WELVALIAUserState user)
		{
			CheckFidoAvailability();
			_fidoManagement.RemoveAllCredential(user);
		}
	}
}
