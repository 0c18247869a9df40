/*
 * Loads configuration and realm data for the rdp and windows_login credential providers in the
 * background when the service starts. The constructor builds an online authenticator bound to the
 * offline cache and immediately starts a thread that runs per-component tasks: fetching component
 * settings, fetching global settings, and registering the machine's current domain as a known
 * realm in the cache. Failed tasks are retried once after five minutes, and
 * EndBackgroundStartupTasks interrupts the thread. WarningsCollector gathers failure codes and
 * server-compatibility notes and turns them into a single message.
 */
#region Imports

using WELVALIA.ExternalComponentCommon.TFA; // IAuthenticator
using WELVALIA.ExternalComponentCommon;
using System.Collections.Generic; // List<>
using WELVALIA.Utilities.Realms; // RealmDataGetting
using NLog;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache; // IOfflineOtpCache
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using System;
using System.Threading;
using WELVALIA.Utilities;
using WELVALIA.CredentialProvider.NamedPipeProxyService.TFA;
using System.Linq;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Util;
using WELVALIA.Services.Interfaces.DTOs;

#endregion

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Services
{
    public class Registration
    {
        #region Class-Level Fields

        private readonly Thread _backgroundStartupThread;

        // Authenticator
        private AlrilixAuthenticator_Online authenticator;

        // Offline Cache
        private IOfflineOtpCache cache;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor

        /// <summary>
        /// Both fields are assigned before the thread is started, and the tasks it runs use them.
        /// </summary>
        public Registration(
            IOfflineOtpCache cache)
        {
            this.authenticator = new AlrilixAuthenticator_Online(
                 false
                , new WarningsCollector()
				, CredentialProviderUsageScenario.Standard
                , null
                , cache
				, null
                , null
                , new OfflineCacheKeyResult()
                , true
            );
            this.cache = cache;

            _backgroundStartupThread = new Thread(RunBackgroundStartupTasks);
            _backgroundStartupThread.Start();
        }

        #endregion

        #region Methods

        #region BackgroundStartupTasks

        /// <summary>
        /// Builds six tasks, three per component type; under C# 5 and later foreach semantics, each
        /// lambda captures its own componentType. During system startup it first waits one minute.
        /// Tasks that succeed are removed from the list, so the second try, five minutes later,
        /// reruns only the failures; there is no third try. An interrupt from
        /// EndBackgroundStartupTasks during either sleep raises ThreadInterruptedException, which
        /// the outer catch logs as a warning.
        /// </summary>
        private void RunBackgroundStartupTasks()
        {
            try
            {
                var tasks = new List<Action>();

                foreach (string componentType in new[] { "rdp", "windows_login" })
                {
                    tasks.Add(
                        () =>
                        {
                            CreateSettingsIfNeeded(componentType);
                        }
                    );

                    tasks.Add(
                        () =>
                        {
                            CreateGlobalSettingsIfNeeded(componentType);
                        }
                    );

                    tasks.Add(
                        () =>
                        {
                            AddCurrentDomainRealmToOfflineCacheIfNeeded(componentType);
                        }
                    );
                }

                if (SystemStartup.IsInSystemStartup())
                {
                    Logger.Debug("Is in system startup. Delaying background startup tasks so that they do not disturb normal user logon");
                    Thread.Sleep(TimeSpan.FromMinutes(1));
                }

                BackgroundStartupTasks_OneTry(tasks);

                if (tasks.Count == 0)
                {
                    Logger.Trace("Background startup tasks succeeded.");
                }
                else
                {
                    Logger.Warn("Background startup tasks (first try) failed, will try again.");

                    Thread.Sleep(TimeSpan.FromMinutes(5));
                    BackgroundStartupTasks_OneTry(tasks);

                    if (tasks.Count == 0)
                    {
                        Logger.Trace("Background startup tasks succeeded.");
                    }
                    else
                    {
                        Logger.Warn("Background startup tasks failed.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Background startup tasks failed.");
            }
        }

        /// <summary>
        /// Iterates over a copy because successful tasks are removed from the caller's list during
        /// the loop. A failing task is only traced and the remaining tasks still run, so afterwards
        /// the list holds exactly the tasks that threw.
        /// </summary>
        private void BackgroundStartupTasks_OneTry(List<Action> tasks)
        {
            Logger.Trace("Background startup tasks - begin");

            foreach (var task in new List<Action>(tasks))
            {
                Logger.Trace("Task - begin");

                try
                {
                    task.Invoke();
                    Logger.Trace("Task - success");
                    tasks.Remove(task);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Task - error");
                }
            }

            Logger.Trace("Background startup tasks - end");
        }

        /// <summary>
        /// Interrupt takes effect when the thread is blocked, for example in Thread.Sleep, or the
        /// next time it blocks; it then has up to 30 seconds to finish before it is aborted. If the
        /// thread has already finished, Join returns at once.
        /// </summary>
        public void EndBackgroundStartupTasks()
        {
            Logger.Trace("Ending background startup tasks.");
            _backgroundStartupThread.Interrupt();
            if (!_backgroundStartupThread.Join(TimeSpan.FromSeconds(30)))
            {
                _backgroundStartupThread.Abort(); 
            }
            Logger.Trace("Background startup tasks ended.");
        }

        /// <summary>
        /// An unregistered provider is skipped without error, which counts as success. Exceptions
        /// are logged and rethrown so the task stays in the list for the retry.
        /// </summary>
        private void CreateSettingsIfNeeded(string componentType)
        {
            Logger.Trace("Creating settings for: {0}", componentType);

            try
            {
                if (CPRegistryUtil.CredentialProviderRegistered(componentType))
                {
                    Logger.Trace("{0} Credential Provider is registered", componentType);

                    authenticator.GetComponentSettings(componentType, null);
                }
                else
                {
                    Logger.Trace("{0} Credential Provider is not registered", componentType);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error while attempting to eager-load configuration ({0})", componentType);
                throw;
            }
        }

        /// <summary>
        /// Component types without global configuration return at once, and the task counts as
        /// done.
        /// </summary>
        private void CreateGlobalSettingsIfNeeded(string componentType)
        {
            if (!ComponentTypeUtils.SupportsGlobalConfig(componentType))
            {
                return;
            }

            Logger.Trace("Creating global settings for: {0}", componentType);

            try
            {
                if (CPRegistryUtil.CredentialProviderRegistered(componentType))
                {
                    Logger.Trace("{0} Credential Provider is registered", componentType);

                    authenticator.GetGlobalSettings("windows_login");
                }
                else
                {
                    Logger.Trace("{0} Credential Provider is not registered", componentType);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error while attempting to eager-load global configuration ({0})", componentType);
                throw;
            }
        }

        /// <summary>
        /// Returns at once for component types without offline cache support.
        /// </summary>
        private void AddCurrentDomainRealmToOfflineCacheIfNeeded(string componentType)
        {
            if (!ComponentTypeUtils.SupportsOfflineCache(componentType))
            {
                return;
            }

            Logger.Trace("Adding current domain realm to offline cache for: {0}", componentType);

            try
            {
                if (CPRegistryUtil.CredentialProviderRegistered(componentType))
                {
                    Logger.Trace("{0} Credential Provider is registered", componentType);

                    // Holds at most one name; if the machine's domain cannot be read, the list
                    // stays empty and the task still succeeds.
                    List<string> currentDomains = new List<string>();
                    try
                    {
                        currentDomains.Add(RealmDataGetting.GetCurrentDomainName());
                    }
                    catch (Exception ex)
                    {
                        Logger.Trace(ex, "Unable to get current domain, maybe not joined to a domain"); 
                    }

                    foreach(var currentDomain in currentDomains)
                    {
                        // The alternate form is the other naming style: an FQDN is translated to
                        // NetBIOS and a NetBIOS name to an FQDN. If translation fails, only the
                        // original name is stored.
                        string altCurrentDomain = null;
                        try
                        {
                            altCurrentDomain = RealmDataGetting.IsFqdn(currentDomain) 
                                ? RealmDataGetting.DomainNameTranslation_FqdnToNetbios(currentDomain) 
                                : RealmDataGetting.DomainNameTranslation_NetbiosToFqdn(currentDomain); 
                        }
                        catch (Exception ex2)
                        {
                            Logger.Trace(ex2, "Unable to convert realm name to another format.");
                        }

                        List<string> domainStrings = new List<string>();
                        domainStrings.Add(currentDomain);
                        if (altCurrentDomain != null)
                        {
                            domainStrings.Add(altCurrentDomain);
                        }
                        // Each name gets its own SetKnownRealm entry; a failure for one name is
                        // only traced and does not fail the task.
                        foreach (string domainString in domainStrings)
                        {
                            try
                            {
                                UserRealm_WithAutoRegParams currentDomainRealm = StandardRealms.CreateRealmForAdDomain(domainString);
                                cache.SetKnownRealm(domainString, true, currentDomainRealm);
                            }
                            catch (Exception ex3)
                            {
                                Logger.Trace(ex3, "Unable to get domain info and save to cache."); 
                            }
                        }
                    }
                }
                else
                {
                    Logger.Trace("{0} Credential Provider is not registered", componentType);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Error while attempting to eager-load realm ({0})", componentType);
                throw;
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Accumulates warning state and renders it in GetWarningsString. Fail codes are kept in a set,
    /// so adding the same code twice shows it once, whereas a second AddNotCompatibleServer
    /// replaces the earlier message.
    /// </summary>
    public class WarningsCollector
    {
        private string notCompatibleMessage = null;
        private bool cacheNotInitialized = false;
        private HashSet<WarningFails> fails = new HashSet<WarningFails>();
        /// <summary>
        /// Null means the login mode was never set; no mode is then appended to the fail list.
        /// </summary>
        private bool? onlineLogin = null;
        
        internal void AddFail(WarningFails fail)
        {
            fails.Add(fail);
        }

        internal void AddNotCompatibleServer(string notCompatibleMessage, bool offlineSuffix)
        {
            // With offlineSuffix, the proceeding-offline notice is appended after a space.
            this.notCompatibleMessage = notCompatibleMessage + (offlineSuffix ? " " + MessageConstants.WarningProceedingOffline : "");
        }

        internal void AddCacheNotInitialized()
        {
            this.cacheNotInitialized = true;
        }

        internal void SetIsOnlineLogin(bool onlineLogin)
        {
            this.onlineLogin = onlineLogin;
        }

        /// <summary>
        /// Parts are joined by single spaces in a fixed order: incompatibility message,
        /// not-initialized warning, then the generic warning. The generic part lists each fail as
        /// its numeric enum value (format D) in set enumeration order, followed by the mode only if
        /// SetIsOnlineLogin was called; for example, fails with values 3 and 7 during an online
        /// login could give "3, 7, " plus the online mode text, inserted into WarningGeneric. With
        /// nothing collected it returns an empty string and logs nothing.
        /// </summary>
        internal string GetWarningsString()
        {
            List<string> warnings = new List<string>();
            if (!String.IsNullOrEmpty(this.notCompatibleMessage))
            {
                warnings.Add(this.notCompatibleMessage);
            }
            if (this.cacheNotInitialized)
            {
                warnings.Add(MessageConstants.WarningNotInitialized);
            }

            if (fails.Count > 0)
            {
                var failsStr = String.Join(", ", this.fails.Select(x => x.ToString("D")));
                if (this.onlineLogin != null)
                {
                    failsStr += (", " + ((bool)this.onlineLogin ? MessageConstants.ModeOnline : MessageConstants.ModeOffline));
                }

                warnings.Add(String.Format(MessageConstants.WarningGeneric, failsStr));
            }

            var warningsMessage = string.Join(" ", warnings);
            if (warningsMessage.Length > 0)
            {
                Logger.Info("Collected warnings message: {0}", warningsMessage);
            }
            return warningsMessage;
        }

        #region Class-Level Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion
    }
}
