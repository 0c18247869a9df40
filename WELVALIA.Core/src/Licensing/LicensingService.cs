/*
 * Keeps the license handler in step with the saved credentials and the user count. Almost every
 * public call first goes through IsActivatedInternal, which on first use restores the saved
 * identity into the handler under _lock. Activation and update calls save the handler's identity
 * back after changing it, and online activation also obtains and saves the provisioning
 * credentials. User counts are cached in _usageInfo and counted again after users are added or
 * removed and after activation; an offline subscription has its consumption started from the
 * active-user count. A successful deactivation clears both saved credentials.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Licensing;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// The subscription as the rest of the core sees it. The license handler talks to the licensing
    /// server; the identity it ends up with is saved in the Licensing settings and loaded again on
    /// first use after a restart, and the provisioning server gets its own credentials from it.
    /// Users are counted from the user storage and consumed from the primary units.
    /// </summary>
    public class LicensingService : ILicensingService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ILicenseHandler _licenseHandler;
        private readonly ILicensingServiceCredentialStorage _credentialStorage;
        private readonly IProvisioningServiceApi _provisioningApi;
        private readonly IStorageProvider _storageProvider;

        /// <summary>
        /// Guards _identityLoaded, the identity load and _usageInfo; the other handler calls run
        /// outside it.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Set after the first load attempt even when nothing was saved, so later calls skip the
        /// storage read unless hard is set.
        /// </summary>
        private bool _identityLoaded;
        /// <summary>
        /// Cached counts, null until the first count.
        /// </summary>
        private UsageInfo _usageInfo;

        public LicensingService(ILicenseHandler licenseHandler, ILicensingServiceCredentialStorage credentialStorage, IProvisioningServiceApi provisioningApi, IStorageProvider storageProvider)
        {
            _licenseHandler = licenseHandler;
            _credentialStorage = credentialStorage;
            _provisioningApi = provisioningApi;
            _storageProvider = storageProvider;
        }

        private static string DisplayName
        {
            // The machine name is sent to the licensing server as this instance's display name.
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// An offline license file carries no features, so the LIC_MODEL_1 grace applies to it.
        /// </summary>
        private static List<string> OfflineFeatures
        {
            get { return new List<string>(); }
        }

        /// <summary>
        /// Loads the saved identity into the handler once; hard loads it again when the handler has
        /// none.
        /// </summary>
        private void LoadIdentity(bool hard)
        {
            lock (_lock)
            {
                if (_identityLoaded && !hard)
                    return;

                // An identity already in the handler is never replaced, even on a hard load.
                if (_licenseHandler.LicenseIdentity == null)
                {
                    var stored = _credentialStorage.Load_ECP();
                    // Both an empty result and a null value mean that no identity is saved.
                    if (stored.HasValue && stored.Value != null)
                    {
                        Logger.Debug("Loading the saved subscription identity");
                        _licenseHandler.SetLicenseIdentity(stored.Value, OfflineFeatures, true);
                        if (stored.Value.HasIdentity_Offline)
                        {
                            // An offline identity's consumption starts from a fresh count of
                            // active users; for example, 12 active users give Consumed 12. This
                            // count does not update _usageInfo.
                            _licenseHandler.InitOfflineConsumption(new LicenseResource { Consumed = (uint)CountUsers().ActiveUsers }, true);
                        }
                    }
                }
                _identityLoaded = true;
            }
        }

        private void SaveIdentity()
        {
            var identity = _licenseHandler.LicenseIdentity;
            if (identity != null)
            {
                // When the handler has no identity, nothing is saved and nothing is cleared.
                _credentialStorage.Save_ECP(identity.Export());
            }
        }

        private void AssertActivated()
        {
            if (!IsActivatedInternal())
            {
                throw new WelvaliaLicenseNotActivatedException();
            }
        }

        public bool IsActivatedInternal(bool hard = false)
        {
            LoadIdentity(hard);
            return _licenseHandler.LicenseIdentity != null;
        }

        /// <summary>
        /// The older licensing held only the provisioning server's credentials.
        /// </summary>
        public bool IsActivatedInternalOld()
        {
            // Judged only by the saved provisioning credentials, which Activated writes for online
            // activations. Deactivate and NotifyOnUpgrade use it to decide whether to tell the
            // provisioning server.
            return _credentialStorage.Load_Provisioning().HasValue;
        }

        public ActivationType GetActivationType()
        {
            return IsActivatedInternal() ? _licenseHandler.LicenseIdentity.ActivationType : ActivationType.None;
        }

        public bool Offline
        {
            get { return IsActivatedInternal() && _licenseHandler.LicenseIdentity.HasIdentity_Offline; }
        }

        public LicenseInfo GetLicenseInfo(bool? isActivatedInternal = null)
        {
            // Callers that already checked activation pass true to skip a second check; null makes
            // the check here.
            if (!(isActivatedInternal ?? IsActivatedInternal()))
            {
                throw new WelvaliaLicenseNotActivatedException();
            }
            return _licenseHandler.LicenseInfo;
        }

        /// <summary>
        /// Asks the licensing server for fresh permissions and consumption; a silent reactivation
        /// of the secondary instance is passed on to the provisioning server.
        /// </summary>
        public LicenseInfo UpdateLicenseInfo()
        {
            AssertActivated();
            // Inside the callback, the identity is saved before the provisioning server is called,
            // so it is kept even if that call throws.
            var info = _licenseHandler.UpdateLicenseInfo(DisplayName, () =>
            {
                SaveIdentity();
                _provisioningApi.ReActivate(JsonConvert.SerializeObject(_licenseHandler.LicenseIdentity.Export()));
            });
            // Saved after every update so that changes the handler made to the identity are kept.
            SaveIdentity();
            return info;
        }

        public LicenseState2 GetLicenseStateDetail(bool forceUpdate)
        {
            if (!IsActivatedInternal())
            {
                // Without activation, every constraint reports NotActivated, with empty product
                // instance permissions and the LIC_MODEL_1 feature listed as not activated.
                var notActivated = new Func<LicenseConstraint2, LicenseParameterState2>(c => new LicenseParameterState2(LicenseStatus.NotActivated, c, "Subscription has not been activated."));
                var noProductInstances = new LicenseInfo { ProductInstance_Primary = new ProductInstancePermissions(), ProductInstance_Secondary = new ProductInstancePermissions() };
                return new LicenseState2(noProductInstances, ActivationType.None,
                    notActivated(LicenseConstraint2.Users), notActivated(LicenseConstraint2.SmsCredits), notActivated(LicenseConstraint2.ExpiryDate),
                    new List<LicenseParameterState2> { new LicenseParameterState2(LicenseStatus.NotActivated, LicenseConstraint2.Feature, "", "LIC_MODEL_1") },
                    "", 0);
            }

            LicenseInfo info;
            // An offline subscription is never refreshed from the server; its stored info is used
            // as it is.
            if (forceUpdate && !Offline)
            {
                try
                {
                    info = UpdateLicenseInfo();
                }
                catch (WelvaliaLicenseException e)
                {
                    // The last known permissions stand while the server can't be reached.
                    Logger.Error(e, "Unable to update subscription information, using the last known state.");
                    // Passing true skips a second activation check, which already passed above.
                    info = GetLicenseInfo(true);
                }
            }
            else
            {
                info = GetLicenseInfo(true);
            }

            // The SMS check uses the cached counts without forcing a recount; with no SMS users it
            // yields false.
            return new LicenseStateReporter(_storageProvider.Get().settingsProvider)
                .GetLicenseStateDetail(info, GetActivationType(), () => GetUsageInfo(false).SmsUsers > 0);
        }

        public LicenseStatus GetLicenseStateSummary(bool forceUpdate)
        {
            return GetLicenseStateDetail(forceUpdate).Summary;
        }

        /// <summary>
        /// Counts the users of every non-system realm by the credentials they have enabled.
        /// </summary>
        private UsageInfo CountUsers()
        {
            var usage = new UsageInfo();
            _storageProvider.Get().userStorage.WithUsers(false, user =>
            {
                // Users of the system realm are left out of every count.
                if (user.Realm.Type == "system")
                    return;
                var credentials = user.EnabledCredentials;
                // One user can count in several groups; for example, a user with SMS and a
                // hardware token adds one each to ActiveUsers, SmsUsers and HardTokenUsers.
                if (credentials.Any) usage.ActiveUsers++;
                if (credentials.SomeOfMobileApp) usage.AppUsers++;
                if (credentials.SmsOtps) usage.SmsUsers++;
                if (credentials.HardTokens) usage.HardTokenUsers++;
                if (credentials.FIDO) usage.FIDOUsers++;
            }, null, null);
            return usage;
        }

        public UsageInfo GetUsageInfo(bool forceUpdate)
        {
            lock (_lock)
            {
                // forceUpdate counts the whole user storage again; otherwise the first count is
                // reused.
                if (forceUpdate || _usageInfo == null)
                {
                    _usageInfo = CountUsers();
                }
                return _usageInfo;
            }
        }

        public void RecountUsers()
        {
            GetUsageInfo(true);
        }

        /// <summary>
        /// Consumes one primary unit per added active user; false, with the reason, when the
        /// subscription refuses.
        /// </summary>
        public bool NotifyUsersAdded(UsageInfo added, out string failDetail)
        {
            failDetail = null;
            if (!IsActivatedInternal())
            {
                failDetail = "Subscription has not been activated.";
                return false;
            }
            if (added.ActiveUsers > 0)
            {
                // Only ActiveUsers is consumed, and it was checked to be positive, so the uint
                // cast keeps the value; for example, 3 added active users consume 3 units.
                var response = _licenseHandler.ConsumeUnits((uint)added.ActiveUsers, true);
                // On a refusal, the cached counts are left unchanged.
                if (response.Type == ResponseBase.Types.Error)
                {
                    failDetail = response.Error;
                    return false;
                }
            }
            // The cache is counted again from storage rather than adjusted by the added numbers.
            RecountUsers();
            return true;
        }

        public bool NotifyUsersRemoved(UsageInfo removed, out string failDetail)
        {
            failDetail = null;
            if (!IsActivatedInternal())
            {
                failDetail = "Subscription has not been activated.";
                return false;
            }
            if (removed.ActiveUsers > 0)
            {
                // Releases one primary unit per removed active user, the mirror of
                // NotifyUsersAdded.
                var response = _licenseHandler.ReleaseUnits((uint)removed.ActiveUsers, true);
                if (response.Type == ResponseBase.Types.Error)
                {
                    failDetail = response.Error;
                    return false;
                }
            }
            RecountUsers();
            return true;
        }

        /// <summary>
        /// SMS credits are counted by the server, so an online subscription is refreshed before an
        /// OTP SMS goes out.
        /// </summary>
        public void RefreshLicenseForSmsUsageIfNecessarry()
        {
            if (IsActivatedInternal() && !Offline)
            {
                try
                {
                    // A failed refresh is only logged, and the caller is not told of it.
                    UpdateLicenseInfo();
                }
                catch (WelvaliaLicenseException e)
                {
                    Logger.Error(e, "Unable to refresh subscription information for SMS usage.");
                }
            }
        }

        /// <summary>
        /// After a successful activation the identity is saved and the provisioning server hands
        /// out this server's credentials.
        /// </summary>
        private ActivateResponse Activated(ActivateResponse response)
        {
            if (response.Type == ActivateResponse.Types.Success)
            {
                SaveIdentity();
                // Offline activations skip the provisioning server; only online ones obtain and
                // save its credentials.
                if (!_licenseHandler.LicenseIdentity.HasIdentity_Offline)
                {
                    var serverIdentity = _provisioningApi.Activate(JsonConvert.SerializeObject(_licenseHandler.LicenseIdentity.Export()));
                    _credentialStorage.Save_Provisioning(serverIdentity);
                }
                // Counted again so the cache matches the storage after activation.
                RecountUsers();
            }
            return response;
        }

        public ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, bool fresh)
        {
            // Loads any saved identity first, so the handler starts from the stored state.
            LoadIdentity(false);
            return Activated(_licenseHandler.Activate_LicenseKey(licenseKey, regAttributes, "en", DisplayName, fresh));
        }

        public ActivateResponse Activate_BusinessAccount_PhaseOne(string email, string password)
        {
            LoadIdentity(false);
            // Phase one only starts the account activation; nothing is saved until phase two
            // succeeds through Activated.
            return _licenseHandler.Activate_Account_PhaseOne(true, email, password);
        }

        public ActivateResponse Activate_BusinessAccount_PhaseTwo(string selectedLicensePool, bool fresh)
        {
            return Activated(_licenseHandler.Activate_Account_PhaseTwo(selectedLicensePool, DisplayName, fresh));
        }

        public ActivateResponse Activate_Offline(string offlineLicFileContents)
        {
            LoadIdentity(false);
            var response = _licenseHandler.Activate_Offline(offlineLicFileContents, LicenseOverusage.LicensedUsersOverusage, LicenseOverusage.LicensedOTPSMSOverusage, OfflineFeatures);
            if (response.Type == ActivateResponse.Types.Success)
            {
                // Consumption is set from a forced count before Activated runs; for example, 40
                // active users start the offline license at 40 consumed.
                _licenseHandler.InitOfflineConsumption(new LicenseResource { Consumed = (uint)GetUsageInfo(true).ActiveUsers }, true);
            }
            return Activated(response);
        }

        public DeactivateResponse Deactivate()
        {
            AssertActivated();
            var response = _licenseHandler.Deactivate();
            if (response.Type == ResponseBase.Types.Success)
            {
                // The provisioning server is told only when its credentials exist, and a failure
                // there is only logged, so the local credentials are still cleared.
                if (IsActivatedInternalOld())
                {
                    try
                    {
                        _provisioningApi.Deactivate();
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Unable to deactivate this server at the provisioning server.");
                    }
                }
                // Both saved credentials are cleared only after the license handler reported
                // success.
                _credentialStorage.Clear_Provisioning();
                _credentialStorage.Clear_ECP();
            }
            return response;
        }

        public NotifyOnUpgradeResponse NotifyOnUpgrade()
        {
            AssertActivated();
            var response = _licenseHandler.NotifyOnUpgrade(DisplayName);
            if (response.Type == ResponseBase.Types.Success && IsActivatedInternalOld())
            {
                // The provisioning server hears of the upgrade only when its credentials are
                // saved, and an exception from this call reaches the caller.
                _provisioningApi.Upgrade();
            }
            return response;
        }

        public void SendFeedback(string text, string email)
        {
            // Needs no activation; the feedback goes straight to the provisioning server.
            _provisioningApi.SendFeedback(text, email);
        }
    }
}
