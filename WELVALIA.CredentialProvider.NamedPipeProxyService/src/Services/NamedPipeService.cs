/*
 * Serves authentication requests that arrive as key/value messages on a named pipe, through a
 * PipeServer that calls HandleMessage for each one. HandleMessage answers core-online checks,
 * starts RunAs password retrieval, and runs login-screen requests through an online or offline
 * authenticator chosen per request. The RunAs flow happens in two steps. An InitializeRunAs
 * message starts a background pipe client that fetches and verifies a password and puts it in the
 * shared RunAsPasswordStorage. Later login requests with is_run_as read a copy of it back by
 * session id, user name and domain. Session state travels with each request as JSON and is
 * returned updated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Pipes;
using WELVALIA.CredentialProvider.NamedPipeProxyService.TFA;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Util;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.ExternalComponentCommon.WebLoginScreen;
using WELVALIA.Services.Interfaces.DTOs;
using MessageType = WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs.MessageType;
using UserIdentity = WELVALIA.Utilities.NET4.UserIdentity;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Services {
    public class NamedPipeService {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly PipeServer _pipeServer;
        private bool _isPublic;
        /// <summary>
        /// Shared between the background RunAs tasks, which write into it from other threads, and
        /// the login requests, which read from it.
        /// </summary>
        private RunAsPasswordStorage _runAsStorage;
        private readonly OfflineOtpCache _cache;
        private readonly OfflineCacheAutoSync _autoSync;
        public NamedPipeService(OfflineOtpCache cache, OfflineCacheAutoSync autoSync, bool isPublic, RunAsPasswordStorage runAsPasswordStorage) {
            _cache = cache;
            _autoSync = autoSync;
            _isPublic = isPublic;
            _runAsStorage = runAsPasswordStorage;

            // The public pipe allows 10 concurrent instances and uses a different pipe name, while
            // the private pipe allows 20; HandleMessage handles every message on either pipe.
            int maxNumOfInstances = isPublic ? 10 : 20;
            string pipeName = isPublic ? "ESETSECAUTH_CP2" : "ESETSECAUTH_CP";
            _pipeServer = new PipeServer(pipeName, maxNumOfInstances, HandleMessage, isPublic);
        }

        public void Start() {
            Logger.Trace("Attempting to start pipe server...");
            _pipeServer.Start();
            Logger.Trace("Pipe service started.");
        }

        public void Stop() {
            Logger.Trace("Attempting to stop pipe server...");
            _pipeServer.Stop();
            Logger.Trace("Pipe server stopped.");
        }

        /// <summary>
        /// Returns at once, because the password is fetched on a thread-pool task and the caller
        /// never learns the outcome. The storage entry is first written with a null password and
        /// gets the real one only after a successful logon.
        /// </summary>
        private void StartRunAsClient(string runAsId, string sessionId, string userName, string domain) {
            _runAsStorage.Set(sessionId, userName, domain, null);

            Task.Run(() => {
                SecureString password = null;
                bool passwordHandedToStorage = false;

                // The pipe name comes from runAsId, so each RunAs request talks to its own server
                // pipe.
                string pipeName = "ESETSECAUTH_" + runAsId;
                Logger.Trace("Client started. Connecting to RunAs pipe {0}", pipeName);
                try {
                    NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.None);
                    // If no server appears in time, TimeoutException is raised and handled by the
                    // outer catch.
                    pipeClient.Connect(NamedPipeConstants.RunAsPipeClientTimeOut); // 30 seconds

                    try {
                        if (!pipeClient.CanRead) {
                            Logger.Trace("Cannot connect to the RunAs server pipe (timeout elapsed)");
                            return;
                        }

                        var sr = new StreamReader(pipeClient);
                        var sw = new StreamWriter(pipeClient);

                        Logger.Trace("Asking for password");
                        // The request is GETPWD followed by the session id and a newline. Flush is
                        // needed because StreamWriter buffers its output.
                        sw.Write("GETPWD" + sessionId + "\n");
                        sw.Flush();

                        string receivedResponse;
                        while (true) {
                            // Lines are read until one decodes to text starting with RAPWD, and
                            // all other lines are ignored. A line that is not valid Base64 throws
                            // FormatException, which ends in the general catch.
                            receivedResponse = sr.ReadLine();

                            if (receivedResponse == null) {
                                Logger.Trace("RunAs server pipe was closed before a password was received");
                                return;
                            }

                            // Unicode encoding (for passing non-ASCII chars)
                            receivedResponse = Encoding.Unicode.GetString(System.Convert.FromBase64String(receivedResponse));

                            if (receivedResponse.StartsWith("RAPWD"))
                                break;
                        }

                        // The prefix is cut off, so a line decoding to RAPWDabc yields the
                        // password abc.
                        string pwdStr = receivedResponse.Substring("RAPWD".Length);
                        password = new SecureString();
                        foreach (var ch in pwdStr)
                            password.AppendChar(ch);

                        // A non-null handle means the credentials were accepted. The handle serves
                        // only as that proof and is disposed right away.
                        SafeHandle h = UserIdentity.Logon.LogonUser(new UserIdentity.CredentialsWrapper(userName, domain, password), true);
                        if (h != null) {
                            Logger.Info("Credentials of the user {0} was successfully checked", userName);
                            h.Dispose();
                            // From here the storage owns the SecureString, so the flag keeps the
                            // finally block from disposing it.
                            _runAsStorage.Set(sessionId, userName, domain, password);
                            passwordHandedToStorage = true;
                        }
                        else {
                            Logger.Error("Invalid credentials for the user {0}", userName);
                        }

                        // STOP is sent whether the logon succeeded or not, which ends the exchange
                        // with the server.
                        sw.Write("STOP\n");
                        sw.Flush();
                    }
                    finally {
                        if (!passwordHandedToStorage) {
                            if (password != null)
                                password.Dispose();
                        }

                        Logger.Trace("Disconnecting");
                        pipeClient.Close();
                        Logger.Trace("Client has terminated");
                    }
                }
                catch (TimeoutException) {
                    Logger.Trace("Client has disconnected (timeout elapsed)");
                }
                catch (Exception e) {
                    Logger.Error(e, "RunAs communication failed");
                }
            });
        }

        /// <summary>
        /// Returns the response dictionary to send back, with MessageType echoed as a byte. Any
        /// exception that escapes the branches is logged and turns into a null return; this
        /// includes an unhandled message type or a rejected public request.
        /// </summary>
        public IDictionary<string, object> HandleMessage(IDictionary<string, object> msg) {
            Logger.Trace("Message received.");
            try {
                var messageType = GetMsgValue<MessageType>(msg, "MessageType");

                var response = new Dictionary<string, object> { { "MessageType", (byte)messageType } };

                Logger.Trace("Message type: {0}", messageType);

                var warning = new WarningsCollector();

                #region "MessageType.IsCoreOnline"
                // Answered before the public-pipe check, so either pipe serves it even without
                // is_run_as; cp_type defaults to Local.
                if (messageType == MessageType.IsCoreOnline) {
                    var cpType = GetMsgValue<CredentialProviderType>(msg, "cp_type", CredentialProviderType.Local);
                    bool versionTooOld;
                    string highestVersion;
                    var isOnline = AlrilixCoreOnlineChecker.IsAlrilixCoreOnline(true, cpType, out versionTooOld,
                        out highestVersion);

                    if (versionTooOld) {
                        warning.AddNotCompatibleServer(highestVersion, false);
                    }

                    response.Add("core_online", isOnline);
                    response.Add("warning_message", warning.GetWarningsString());

                    return response;
                }

                #endregion

                // Flags arrive as bytes. DEFAULT_FALSE also works as a non-null default, so a
                // missing is_run_as reads as false instead of throwing.
                var isRunAs = GetMsgValue<bool>(msg, "is_run_as", DEFAULT_FALSE);

                // On the public pipe every request except the core-online check must carry
                // is_run_as. RunAs requests of other types fall through to the login-screen
                // handling below.
                if (_isPublic) {
                    if (!isRunAs)
                        throw new Exception("Request is not allowed");
                    if (messageType == MessageType.InitializeRunAs) {
                        string runAsId = GetMsgValue<string>(msg, "run_as_id");
                        string username = GetMsgValue<string>(msg, "username");
                        bool isDomainUser = GetMsgValue<bool>(msg, "is_domain_user");
                        string domainOrComputer = GetMsgValue<string>(msg, "domain_or_computer");
                        Logger.Debug("Starting RunAs {0} pipe client for the user {1}\\{2}",
                            runAsId, isDomainUser ? domainOrComputer : ".", username);
                        // A fresh session id in N format (32 hex digits, no hyphens) keys the
                        // stored password. The reply carries run_as_waiting because the password
                        // is fetched asynchronously.
                        StartRunAsClient(runAsId, Guid.NewGuid().ToString("N"),
                            username, domainOrComputer);

                        response.Clear();
                        response.Add("MessageType", (byte)MessageType.InitializeRunAs);
                        response.Add("run_as_waiting", true);
                        return response;
                    }
                }

                if (messageType == MessageType.LoginScreenRequest) {
                    try {
                        // There is no default here, so a missing cp_type throws and is answered
                        // with the generic error message.
                        var cpType = GetMsgValue<CredentialProviderType>(msg, "cp_type");
                        Logger.Trace("Credential provider type: {0}", cpType);

                        string componentType = null;
                        // Only RDP and Local are served; any other type throws and also gets the
                        // generic error.
                        switch (cpType) {
                            case CredentialProviderType.RDP: componentType = "rdp";
                                break;
                            case CredentialProviderType.Local: componentType = "windows_login";
                                break;
                            default: throw new Exception("Unhandled CP type");
                        }

                        string paramsFromUiStr = GetMsgValue<string>(msg, "data_json");
                        Logger.Trace("Params from UI str: {0}", paramsFromUiStr);
                        var paramsFromUi = new ParamsFromUi(paramsFromUiStr);

                        bool isOnlineLogin;
                        // RDP always counts as online. Local asks the core checker and passes true
                        // only when the UI method is StartTwoFactorAuthentication.
                        if (cpType == CredentialProviderType.RDP) {
                            isOnlineLogin = true;
                        }
                        else {
                            bool versionTooOld;
                            string highestVersion;
                            isOnlineLogin = AlrilixCoreOnlineChecker.IsAlrilixCoreOnline(paramsFromUi.GetMethod() == "StartTwoFactorAuthentication", cpType, out versionTooOld, out highestVersion);

                            if (versionTooOld) {
                                warning.AddNotCompatibleServer(highestVersion, true);
                            }
                        }
                        warning.SetIsOnlineLogin(isOnlineLogin);

                        Logger.Trace("Using online authenticator: {0}", isOnlineLogin);

                        SecureString password = null;
                        try {
                            if (isRunAs) {
                                string runAsSessionId = GetMsgValue<string>(msg, "run_as_session_id");
                                string username = GetMsgValue<string>(msg, "username");
                                string domainOrComputer = GetMsgValue<string>(msg, "domain_or_computer");
                                // A copy is taken because the finally block below disposes
                                // password, while the stored original must outlive this request.
                                password = _runAsStorage.Get(runAsSessionId, username, domainOrComputer).Copy();
                            }
                            else {
                                // Null when the message has no password entry or the entry is
                                // null.
                                password = ExtractPasswordFromMessage(msg);
                            }

                            var cpUsageScenario = GetMsgValue<CredentialProviderUsageScenario>(msg, "cp_usage_scenario");

                            ImpersonationParams impersonation = new ImpersonationParams(GetMsgValue<string>(msg, "domain_or_computer"), password);

                            string userSid = GetMsgValue<string>(msg, "sid");
                            string ip = GetMsgValue<string>(msg, "ip");

                            Logger.Debug("Authenticate type: {0}, scenario: {1}", cpType, cpUsageScenario);

                            cpUsageScenario = CpUsageScenarioFixing.Fix(cpUsageScenario, cpType, userSid);

                            Logger.Trace("CP usage scenario after fix: {0}", cpUsageScenario);
                            
                            var cacheInfo = new CacheInfo();
                            var offlineCacheKeyResult = new OfflineCacheKeyResult();

                            // The offline cache is handed to realm creation only for Local logins;
                            // RDP gets null.
                            UserRealm_WithAutoRegParams userOrigin = RealmCreating.CreateUserRealm(GetMsgValue<string>(msg, "domain_or_computer"), GetMsgValue<bool>(msg, "is_domain_user"), cpType == CredentialProviderType.Local ? _cache : null, isOnlineLogin, warning);

                            UserAndRealm user = new UserAndRealm() {
                                UserName = GetMsgValue<string>(msg, "username"),
                                Realm = userOrigin,
                            };
                            Logger.Trace("User: {0}", user);

                            Logger.Trace("Processing request");
                            // The session dictionary is shared with the callbacks object, so
                            // values the handler sets there reach the client when it is serialized
                            // back into session_data.
                            var sessionData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(GetMsgValue<string>(msg, "session_data"));

                            var callbacks = new WebLoginScreenHandlerCallbacks(sessionData, ip, componentType, cpUsageScenario, cpType, userSid);

                            // A key saved in an earlier request's session goes to the online
                            // authenticator, which receives offlineCacheKeyResult for reporting a
                            // new one.
                            var offlineCacheKey = callbacks.GetSessionValue(WebLoginScreenHandlerCallbacks.sessionDataKey_OfflineCacheKey);
                            IAuthenticator authenticator = null;
                            if (isOnlineLogin) {
                                authenticator = new AlrilixAuthenticator_Online(false, warning, cpUsageScenario, impersonation, _cache, userSid, offlineCacheKey, offlineCacheKeyResult, false);
                            }
                            else {
                                authenticator = new AlrilixAuthenticator_Offline(warning, cpUsageScenario, impersonation, _cache, userSid, cacheInfo, _autoSync);
                            }

                            var resultObj = new WebLoginScreenHandler(user, paramsFromUi, authenticator, callbacks).HandleRequest();

                            // Writing the key after HandleRequest makes it part of the
                            // session_data returned below.
                            if (offlineCacheKeyResult.offlineCacheKey != null) {
                                callbacks.SetSessionValue(WebLoginScreenHandlerCallbacks.sessionDataKey_OfflineCacheKey, offlineCacheKeyResult.offlineCacheKey);
                            }

                            response.Add("data_json", Newtonsoft.Json.JsonConvert.SerializeObject(resultObj));
                            response.Add("session_data", Newtonsoft.Json.JsonConvert.SerializeObject(sessionData));
                            // info_message is added only when cacheInfo received a message.
                            if (cacheInfo.infoMessage != null) {
                                response.Add("info_message", cacheInfo.infoMessage);
                            }
                        }
                        finally {
                            if (password != null) {
                                password.Dispose();
                            }
                        }
                    }
                    catch (ExternalComponentException ex) {
                        Logger.Trace("Returning error");
                        response.Add("error_message", ex.DisplayableMessage);
                    }
                    catch (Exception ex) {
                        Logger.Error(ex, "Unknown error while attempting to start 2FA");
                        response.Add("error_message", "An internal server error has occurred. Please contact your system administrator.");
                    }

                    response.Add("warning_message", warning.GetWarningsString());

                    return response;
                }

                // A type with no branch ends in the outer catch and produces a null response.
                throw new Exception("Unhandled message: " + messageType + "");
            }
            catch (Exception ex) {
                Logger.Error(ex, "Error while handling message");
                return null;
            }
        }

        /// <summary>
        /// Copies the cleartext password character by character into a SecureString that the caller
        /// must dispose. A missing key or a null value gives null, and a non-string value throws
        /// InvalidCastException.
        /// </summary>
        private static SecureString ExtractPasswordFromMessage(IDictionary<string, object> msg) {
            if (!msg.ContainsKey("password"))
                return null;
            string passwordCleartext = (string)msg["password"];
            if (passwordCleartext == null)
                return null;
            var password = new SecureString();
            foreach (var ch in passwordCleartext)
                password.AppendChar(ch);
            return password;
        }

        /// <summary>
        /// A byte, so that it matches the wire type of flags in GetMsgValue and also serves as a
        /// non-null default meaning false.
        /// </summary>
        private const byte DEFAULT_FALSE = 0;

        /// <summary>
        /// Reads key from msg and falls back to defaultValue; a null defaultValue means the key is
        /// required, so a null default cannot be given. Flags must be boxed bytes and are true when
        /// non-zero, so byte 2 reads as true. Enums accept their underlying integer through
        /// Enum.ToObject. Other types are cast directly and throw InvalidCastException on a
        /// mismatch.
        /// </summary>
        private T GetMsgValue<T>(IDictionary<string, object> msg, string key, object defaultValue = null) {
            object value = null;
            if (msg.ContainsKey(key))
                value = msg[key];
            else {
                if (defaultValue == null)
                    throw new Exception(string.Format("Missing {0} parameter", key));
                value = defaultValue;
            }

            if (typeof(T) == typeof(bool))
                return (T)Convert.ChangeType(((byte)value) != DEFAULT_FALSE, typeof(T));
            else if (typeof(T).IsEnum) {
                return (T)(Enum.ToObject(typeof(T), value));
            }
            else
                return (T)value;
        }
    }
}
