/*
 * Routes each license operation to an injected handler through WithLicenseExceptionHandling, whose
 * Action and Func<T> overloads serve void and value-returning members. The four ConsumeUnits and
 * ReleaseUnits overloads first reject non-primary requests by throwing LicenseException
 * themselves. That throw happens outside the translating helper, so it reaches the caller as
 * LicenseException. The wrapper holds no state beyond the wrapped handler reference.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Core.WindowsService
{
    /// <summary>
    /// Decorator over another ILicenseHandler. Every call is forwarded unchanged, but a
    /// LicenseException thrown by the inner handler is re-thrown as WelvaliaLicenseException.
    /// Callers of the service therefore see a single license error type.
    /// </summary>
    internal class LicenseHandlerWrapper : ILicenseHandler
    {
        /// <summary>
        /// Set once in the constructor without a null check. With a null handler, the first
        /// forwarded call would throw NullReferenceException, which the helpers do not translate.
        /// </summary>
        private ILicenseHandler _licenseHandler;

        public LicenseHandlerWrapper(ILicenseHandler licenseHandler)
        {
            _licenseHandler = licenseHandler;
        }

        public LicenseInfo LicenseInfo
        {
            get { return WithLicenseExceptionHandling(() => _licenseHandler.LicenseInfo); }
        }

        public LicenseIdentity LicenseIdentity
        {
            get { return WithLicenseExceptionHandling(() => _licenseHandler.LicenseIdentity); }
        }

        /// <summary>
        /// SetLicenseIdentity and InitOfflineConsumption return nothing, so they go through the
        /// Action overload of the helper.
        /// </summary>
        public void SetLicenseIdentity(LicenseIdentity licenseIdentity, List<string> offlineFeatures, bool shouldNotFailOnSecondary)
        {
            WithLicenseExceptionHandling(() => _licenseHandler.SetLicenseIdentity(licenseIdentity, offlineFeatures, shouldNotFailOnSecondary));
           
        }

        public string TraceID
        {
            // The setter forwards the assignment inside the same exception translation, so a
            // failing setter also surfaces as WelvaliaLicenseException.
            set { WithLicenseExceptionHandling(() =>  _licenseHandler.TraceID = value); }
        }

        public ActivateResponse Activate_Account_PhaseOne(bool business, string email, string password)
        {
            return WithLicenseExceptionHandling(() => _licenseHandler.Activate_Account_PhaseOne(business, email, password));
        }

        public ActivateResponse Activate_Account_PhaseTwo(string selectedLicOrPoolId, string displayName, bool fresh)
        {
            return WithLicenseExceptionHandling(() => _licenseHandler.Activate_Account_PhaseTwo(selectedLicOrPoolId, displayName, fresh)); ;
        }

        public ActivateResponse Activate_LicenseKey(string licenseKey, Dictionary<string, string> regAttributes, string language, string displayName, bool fresh)
        {
            return WithLicenseExceptionHandling(() => _licenseHandler.Activate_LicenseKey(licenseKey, regAttributes, language, displayName, fresh)); ;
        }

        /// <summary>
        /// The two overusage delegates and the feature list are handed to the inner handler
        /// unchanged; the wrapper never calls the delegates itself.
        /// </summary>
        public ActivateResponse Activate_Offline(string offlineLicFileContents, Func<uint, uint> overusageFactorComputeFuncPrimary, Func<uint, uint> overusageFactorComputeFuncSecondary, List<string> offlineFeatures)
        {
            return WithLicenseExceptionHandling(() => _licenseHandler.Activate_Offline(offlineLicFileContents, overusageFactorComputeFuncPrimary, overusageFactorComputeFuncSecondary, offlineFeatures)); 
        }

        public DeactivateResponse Deactivate()
        {
            return WithLicenseExceptionHandling(() => _licenseHandler.Deactivate());
        }

        /// <summary>
        /// The check runs before the helper, so a secondary request never reaches the inner
        /// handler. After it, primary is forwarded but is always true at that point.
        /// </summary>
        public ResourcesResponse ConsumeUnits(uint quantity, bool primary)
        {
            if (!primary)
                throw new LicenseException("Secondary units should be managed by provisioning server.");

            return WithLicenseExceptionHandling(() => _licenseHandler.ConsumeUnits(quantity, primary));
        }

        public ResourcesResponse ConsumeUnits(List<string> unitIDs, bool primary)
        {
            if (!primary)
                throw new LicenseException("Secondary units should be managed by provisioning server.");

            return WithLicenseExceptionHandling(() => _licenseHandler.ConsumeUnits(unitIDs, primary));
        }

        /// <summary>
        /// The release overloads apply the same primary-only rule as ConsumeUnits before
        /// delegating.
        /// </summary>
        public ResourcesResponse ReleaseUnits(uint quantity, bool primary)
        {
            if (!primary)
                throw new LicenseException("Secondary units should be managed by provisioning server.");
            
            return WithLicenseExceptionHandling(()=> _licenseHandler.ReleaseUnits(quantity, primary));
        }

        public ResourcesResponse ReleaseUnits(List<string> unitIDs, bool primary)
        {
            if (!primary)
                throw new LicenseException("Secondary units should be managed by provisioning server.");
            return WithLicenseExceptionHandling(() => _licenseHandler.ReleaseUnits(unitIDs, primary));
        }

        public LicenseInfo UpdateLicenseInfo(string displayName, Action silentReactivationCallback)
        {
            return WithLicenseExceptionHandling(() => _licenseHandler.UpdateLicenseInfo(displayName, silentReactivationCallback)); 
        }

        public NotifyOnUpgradeResponse NotifyOnUpgrade(string displayName)
        {
            return WithLicenseExceptionHandling(() => _licenseHandler.NotifyOnUpgrade(displayName));
        }

        public void InitOfflineConsumption(LicenseResource units, bool primary)
        {
            WithLicenseExceptionHandling(() => _licenseHandler.InitOfflineConsumption(units, primary));
        }


        /// <summary>
        /// Only LicenseException is caught; other exception types propagate unchanged. The new
        /// exception carries only the message, so the original stack trace and inner exception are
        /// not kept.
        /// </summary>
        private void WithLicenseExceptionHandling(Action f)
        {
            try
            {
                f();
            }
            catch (LicenseException x)
            {
                throw new WelvaliaLicenseException(x.Message);
            }
        }

        /// <summary>
        /// Generic counterpart for value-returning members: the lambda's result is returned as is,
        /// and the exception handling matches the Action overload.
        /// </summary>
        private T WithLicenseExceptionHandling<T>(Func<T> f)
        {
            try
            {
                return f();
            }
            catch (LicenseException x)
            { 
                throw new WelvaliaLicenseException(x.Message);
            }
        }

    }
}
