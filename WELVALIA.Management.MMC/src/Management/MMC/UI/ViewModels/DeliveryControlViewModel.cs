/*
 * Backs the delivery settings view, which chooses how provisioning messages and OTPs are delivered
 * and, for custom apps, which command runs. Every property reads and writes the shared
 * DeliverySettings object, so replacing DeliveryConfig refreshes all dependent bindings at once.
 * IsDirty is also set when a custom-app delivery is in use but the command is not marked
 * authorized; this pushes the user to save again. CreateAttributeNameMap parses a command to find
 * the directory attributes it references and resolves them through Attributes.
 */
using System;
using System.Runtime.CompilerServices;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.Command;
using WELVALIA.Services.Interfaces.DTOs;
using System.Collections.Generic;
using NLog;
using WELVALIA.Management.MMC.UI.Utility;
using WELVALIA.Management.MMC.UI.Validation;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Management.MMC.UI.Controls;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	public class DeliveryControlViewModel : ValidatedViewModel
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private DeliverySettings _deliveryConfig;

		public DeliveryControl ActiveView { get; set; }
		public CustomDeliveryParameters Attributes { get; set; }

		public DeliveryControlViewModel()
		{
			// IsDirty starts true when settings use a custom app without AuthorizedCommand, so the
			// save prompt appears before any edit.
			_deliveryConfig = new DeliverySettings();
			IsDirty = IsSaveRecommended(_deliveryConfig);
			Attributes = new CustomDeliveryParameters();
			AddValidators();
			MustValidate = true;
		}

		private void AddValidators()
		{
			// A command is required only when delivery is neither BySolverenServers nor ByEmail;
			// returning null means the value is valid.
			AddValidator(() => ProvisioningCustomCmd, new CustomValidator(() =>
			{
				if (DeliveryConfig.Provisioning != DeliveryType.BySolverenServers &&
				    DeliveryConfig.Provisioning != DeliveryType.ByEmail &&
				    String.IsNullOrEmpty(ProvisioningCustomCmd))
				{
					return "Please specify a command";
				}
				return null;
			}));
			AddValidator(() => SendingOtpCustomCmd, new CustomValidator(() =>
			{
				if (DeliveryConfig.SendingOTP != DeliveryType.BySolverenServers &&
				    DeliveryConfig.SendingOTP != DeliveryType.ByEmail &&
				    String.IsNullOrEmpty(SendingOtpCustomCmd))
				{
					return "Please specify a command";
				}
				return null;
			}));
		}

		#region Properties

		/// <summary>
		/// Replacing the settings object re-raises every dependent property for both message types
		/// and recomputes IsDirty, which can return it to false.
		/// </summary>
		public DeliverySettings DeliveryConfig
		{
			get { return _deliveryConfig; }
			set
			{
				_deliveryConfig = value;

				//provisioning
				Notify(() => ProvisioningType);
				Notify(() => ProvisioningCustomCmd);
				Notify(() => ProvisioningInfoMessage);
				Notify(() => ProvisioningSaveRecommendedMessage);

				//sending otps
				Notify(() => SendingOtpType);
				Notify(() => SendingOtpCustomCmd);
				Notify(() => SendingOtpInfoMessage);
				Notify(() => SendingOtpSaveRecommendedMessage);

				IsDirty = IsSaveRecommended(_deliveryConfig);
			}
		}

		public string ProvisioningCustomCmd
		{
			get => _deliveryConfig.ProvisioningCustomApp;
			set
			{
				// Copies the value into a local because a property cannot be passed by ref; it is
				// written back only when UpdateAndNotify reports a change, which also refreshes
				// the hash shown in the info message.
				string current = _deliveryConfig.ProvisioningCustomApp;
				if (UpdateAndNotify(ref current, value, () => ProvisioningCustomCmd))
				{
					_deliveryConfig.ProvisioningCustomApp = current;
					Notify(() => ProvisioningInfoMessage);
					IsDirty = true;
				}
			}
		}

		public string SendingOtpCustomCmd
		{
			get => _deliveryConfig.OtpCustomApp;
			set
			{
				string current = _deliveryConfig.OtpCustomApp;
				if (UpdateAndNotify(ref current, value, () => SendingOtpCustomCmd))
				{
					_deliveryConfig.OtpCustomApp = current;
					Notify(() => SendingOtpInfoMessage);
					IsDirty = true;
				}
			}
		}

		public DeliveryTypeUi ProvisioningType
		{
			// Casts between DeliveryTypeUi and DeliveryType, so the two enums must keep matching
			// underlying values.
			get => (DeliveryTypeUi) _deliveryConfig.Provisioning.Value;
			set
			{
				if (_deliveryConfig.Provisioning != (DeliveryType)value)
				{
					_deliveryConfig.Provisioning = (DeliveryType)value;

					IsDirty = true;
					Notify(() => ProvisioningType);
					// Changing the type can toggle command validation, the info message and the
					// save warning, so all of them are re-raised.
					Notify(() => ProvisioningCustomCmd);
					Notify(() => ProvisioningInfoMessage);
					Notify(() => ProvisioningSaveRecommendedMessage);
				}
			}
		}

		public DeliveryTypeUi SendingOtpType
		{
			get => (DeliveryTypeUi) _deliveryConfig.SendingOTP.Value;
			set
			{
				if (_deliveryConfig.SendingOTP != (DeliveryType)value)
				{
					_deliveryConfig.SendingOTP = (DeliveryType)value;

					IsDirty = true;
					Notify(() => SendingOtpType);
					Notify(() => SendingOtpCustomCmd);
					Notify(() => SendingOtpInfoMessage);
					Notify(() => SendingOtpSaveRecommendedMessage);
				}
			}
		}

		/// <summary>
		/// Runs the command through a CommandProcessor with dummy basic values and a
		/// collecting-only directory provider, then maps each collected display name to its schema
		/// name. Any unknown name makes CommonNameToName throw, which aborts the whole map;
		/// repeated names keep their first entry.
		/// </summary>
		internal Dictionary<string, string> CreateAttributeNameMap(string command, MessageType basicAttributeScope)
		{
			Dictionary<string, string> map = new Dictionary<string, string>();

			Logger.Trace("Generating attribute name map from text: \"{0}\"", command);
			BasicAttributesProvider basicAttributes = BasicAttributesProvider.Create_WithDummyValues(basicAttributeScope);
			AdAttributesProvider_CollectingOnly adAttributes = new AdAttributesProvider_CollectingOnly();
			CommandProcessor processor = new CommandProcessor(basicAttributes, adAttributes);
			processor.Process(command);
			foreach (String aAttribute in adAttributes.GetCollected())
			{
				string name = Attributes.CommonNameToName(aAttribute);
				if (!map.ContainsKey(aAttribute))
					map.Add(aAttribute, name);
				Logger.Trace("[{0}] mapped to [{1}]", aAttribute, name);
			}
			return map;
		}

		public string ProvisioningInfoMessage
		{
			get
			{
				// Shown only for custom-app delivery; it asks the user to authorize the command's
				// hash in the file named for this message type.
				if (_deliveryConfig.Provisioning != DeliveryType.ByCustomApp)
					return null;

				var hash = CommandUtils.GetHash(_deliveryConfig.ProvisioningCustomApp);
				return CreateInfoMessage(
					hash,
					CommandUtils.TypeToAuthorizationFileName(MessageType.Provisioning));
			}
		}

		public string SendingOtpInfoMessage
		{
			get
			{
				if (_deliveryConfig.SendingOTP != DeliveryType.ByCustomApp)
					return null;

				var hash = CommandUtils.GetHash(_deliveryConfig.OtpCustomApp);
				return CreateInfoMessage(
					hash, 
					CommandUtils.TypeToAuthorizationFileName(MessageType.SendingOTP));
			}
		}

		static string CreateInfoMessage(string hash, string authorizationFileName)
		{
			return string.Format(
				"On all computers where Authentication Server runs, please authorize this command by saving its hash {0} to file: <Program Files>\\SOLVEREN Secure Authentication\\authorized_commands\\{1}.txt", 
				hash,
				authorizationFileName);
		}

		public string ProvisioningSaveRecommendedMessage
		{
			get
			{
				// Non-null only while custom-app provisioning is used and AuthorizedCommand is
				// false.
				if (!IsSaveRecommended_provisioning(_deliveryConfig))
					return null;
				return CreateSaveRecommendedMessage();
			}
		}

		public string SendingOtpSaveRecommendedMessage
		{
			get
			{
				if (!IsSaveRecommended_otp(_deliveryConfig))
					return null;
				return CreateSaveRecommendedMessage();
			}
		}

		/// <summary>
		/// True if either message type uses a custom app whose command is not authorized;
		/// AuthorizedCommand is one flag shared by both types.
		/// </summary>
		static bool IsSaveRecommended(DeliverySettings deliverySettings)
		{
			return
				IsSaveRecommended_provisioning(deliverySettings) ||
				IsSaveRecommended_otp(deliverySettings);
		}

		static bool IsSaveRecommended_provisioning(DeliverySettings deliverySettings)
		{
			return
				!deliverySettings.AuthorizedCommand &&
				deliverySettings.Provisioning == DeliveryType.ByCustomApp;
		}

		static bool IsSaveRecommended_otp(DeliverySettings deliverySettings)
		{
			return
				!deliverySettings.AuthorizedCommand &&
				deliverySettings.SendingOTP == DeliveryType.ByCustomApp;
		}

		static string CreateSaveRecommendedMessage()
		{
			return "For security reasons, please make sure the command is authorized and re-save these settings.";
		}

		#endregion
	}
}
