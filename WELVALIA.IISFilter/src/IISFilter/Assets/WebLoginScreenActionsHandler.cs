/*
 * JSON endpoint for the login-screen UI. The environment must exist, the request must be
 * authenticated, a user must be found, and the posted token must equal the one stored in the
 * session. Once these pass, the payload, which may come in numbered parts, is assembled.
 * Intermediate parts are answered with "1", and the final part hands the joined text to the
 * login-screen handler and returns its result. ExternalComponentException becomes an error JSON
 * object, while other exceptions are not caught here. RequestDataCollecting keeps partial payloads
 * in one static list shared by all requests. WebLoginScreenHandlerCallbacks gives the login-screen
 * handler access to the environment and this request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.ExternalComponentCommon.WebLoginScreen;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Environment;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.IISFilter.Assets
{
    /// <summary>
    /// IRequiresSessionState makes ASP.NET load read-write session state for this handler.
    /// </summary>
    public class WebLoginScreenActionsHandler : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Serves both as the session-storage key and as the name of the request parameter carrying
        /// the client's copy of the token.
        /// </summary>
        public const string WebLoginScreenActionsTokenKey = "alrilix_web_login_screen_actions_token";
        public const string RequestIdKey = "request_id";
        public const string PartIdKey = "part_id";
        public const string LastKey = "last";
        public const string DataKey = "data";

        /// <summary>
        /// Static, so parts sent in separate HTTP requests accumulate in one collector across
        /// handler instances. Add takes a lock around every change.
        /// </summary>
        private static RequestDataCollecting requestDataCollecting = new RequestDataCollecting();

        public void ProcessRequest(HttpContext context)
        {
            ResponseUtils.TrySetNoCacheHeaders(context);
            ResponseUtils.TrySetSecurityHeaders(context);

            Logger.Trace("Processing web login screen request");

            object result = null;

            try
            {
                var environment = TwoFactorModule.Environment;
                if (environment == null)
                {
                    Logger.Error("Two-factor authentication not enabled for this application");
                    throw new ExternalComponentException("Two-factor authentication not enabled for this application");
                }

                // An unauthenticated request gets the same "session expired" message as every
                // other check below.
                if (!context.Request.IsAuthenticated)
                {
                    Logger.Trace("No user is authenticated for current request - session expired");
                    throw new ExternalComponentException("Your session has expired.");
                }

                IRequestContext requestContext = environment.CreateRequestContext(context);
                UserAndRealm user = requestContext.User;

                if (user == null)
                {
                    Logger.Trace("Unable to extract username from request - session expired");
                    throw new ExternalComponentException("Your session has expired.");
                }

                Logger.Trace("User: {0}", user);


                // No stored token means no page containing the token has been rendered for this
                // session.
                string webLoginScreenActionsKey =
                    environment.SessionStorage.Get(requestContext, WebLoginScreenActionsTokenKey);
                if (string.IsNullOrEmpty(webLoginScreenActionsKey))
                {
                    throw new ExternalComponentException("Your session has expired.");
                }

                string webLoginScreenActionsKeyByUi = context.Request.Params[WebLoginScreenActionsTokenKey];
                if (string.IsNullOrEmpty(webLoginScreenActionsKeyByUi))
                {
                    throw new ExternalComponentException("Your session has expired.");
                }

                // Ordinal string comparison: the posted token must match the stored Base64 text
                // exactly.
                if (webLoginScreenActionsKey != webLoginScreenActionsKeyByUi)
                {
                    Logger.Trace("Invalid web login screen actions key");
                    throw new ExternalComponentException("Your session has expired.");
                }

                // Only the exact value "1" marks the final part; a missing or different value
                // means more parts follow.
                bool last = context.Request.Params[LastKey] == "1";

                // int.Parse throws when part_id is missing or not a number, and Add throws a plain
                // Exception on bad input or out-of-order parts. Neither is an
                // ExternalComponentException, so the catch below does not turn them into an error
                // JSON object.
                string paramsFromUi = requestDataCollecting.Add(context.Request.Params[WebLoginScreenActionsTokenKey],
                    context.Request.Params[RequestIdKey], int.Parse(context.Request.Params[PartIdKey]),
                    context.Request.Params[DataKey], last);

                // The partial data that Add returns is not used for intermediate parts; the client
                // only gets "1".
                if (!last)
                {
                    result = "1";
                }
                else
                {
                    Logger.Trace("Params from UI string: {0}", paramsFromUi);
                    var paramsFromUiObj = new ParamsFromUi(paramsFromUi);


                    var callbacks = new WebLoginScreenHandlerCallbacks(environment, requestContext);

                    // Only the final part reaches the login-screen handler, and its return value
                    // becomes the success result.
                    result = new WebLoginScreenHandler(user, paramsFromUiObj,
                        new AlrilixAuthenticator_External(new ComponentSettingsGetter_Simple(
                            new ComponentRegistrationGetter_External(false))), callbacks).HandleRequest();
                }
            }
            catch (ExternalComponentException e)
            {
                Logger.Trace("Returning error");

                // The error object goes out with the default status code, so the client has to
                // tell failure from success by the JSON shape.
                var json = JsonConvert.SerializeObject(new WebLoginScreenHandlerResultError<string>(e.DisplayableMessage));
                context.Response.ContentType = "application/json";
                context.Response.Write(json);

                return;
            }

            Logger.Trace("Returning response");

            string resultJson = JsonConvert.SerializeObject(new WebLoginScreenHandlerResultSuccess<object>(result));

            context.Response.ContentType = "application/json";
            context.Response.Write(resultJson);
        }

        /// <summary>
        /// Reusable because the handler keeps no per-request instance fields; shared state lives in
        /// the static collector.
        /// </summary>
        public virtual bool IsReusable
        {
            get { return true; }
        }
    }


    /// <summary>
    /// Joins a payload sent in numbered parts, keyed by token and request id. Parts must run 0, 1,
    /// 2 with no gaps: part 0 must not find an existing entry, and every later part must find one
    /// whose last part id is exactly one lower. For example, "ab" as part 0 and then "cd" as part 1
    /// marked last returns "abcd" and removes the entry.
    /// </summary>
    class RequestDataCollecting
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private List<RequestData> requests = new List<RequestData>();

        public string Add(string webLoginScreenActionsToken, string requestId, int partId, string dataPart, bool isLast)
        {
            Logger.Trace("Adding part: {0}, {1}, {2}, {3}", requestId, partId, dataPart, isLast);

            if (webLoginScreenActionsToken == null)
            {
                throw new Exception("Invalid parameter (webLoginScreenActionsToken)");
            }

            if (requestId == null)
            {
                throw new Exception("Invalid parameter (requestId)");
            }

            if (partId < 0)
            {
                throw new Exception("Invalid parameter (partId)");
            }

            if (dataPart == null)
            {
                throw new Exception("Invalid parameter (dataPart)");
            }

            // Every lookup and change of the shared list happens under this lock, so concurrent
            // requests cannot interleave parts.
            lock (requests)
            {
                // SingleOrDefault relies on there being at most one entry per token and request
                // id, which the part-0 check keeps true.
                RequestData request = requests.SingleOrDefault(x =>
                    x.WebLoginScreenActionsToken == webLoginScreenActionsToken && x.RequestId == requestId);

                if (partId == 0)
                {
                    if (request != null)
                    {
                        Logger.Trace("Inconsistent state - it is first part, but request already exists");
                        throw new Exception("Inconsistent state");
                    }
                }
                else
                {
                    if (request == null)
                    {
                        Logger.Trace("Inconsistent state - it is next part, but request does not exist");
                        throw new Exception("Inconsistent state");
                    }
                }


                if (request == null)
                {
                    // An entry expires 30 minutes after its first part. Later parts do not extend
                    // this, and expired entries are only purged when some later call to Add runs
                    // DeleteOld.
                    request = new RequestData
                    {
                        WebLoginScreenActionsToken = webLoginScreenActionsToken,
                        RequestId = requestId,
                        LastPartId = partId,
                        ValidUntil = DateTime.UtcNow + TimeSpan.FromMinutes(30.0),
                        Data = dataPart
                    };
                    requests.Add(request);
                }
                else
                {
                    // For example, after part 2 only part 3 is accepted; a repeated part 2 or a
                    // skipped-to part 4 is rejected.
                    if (request.LastPartId + 1 != partId)
                    {
                        Logger.Trace("Inconsistent state - last part: {0}, received part: {1}", request.LastPartId,
                            partId);
                        throw new Exception("Inconsistent state");
                    }

                    request.Data += dataPart;
                    request.LastPartId = partId;
                }

                if (isLast)
                {
                    // The final part sets ValidUntil to the current time, so the DeleteOld call
                    // just below removes the finished entry. Its data is still returned because
                    // this reference is kept.
                    request.ValidUntil = DateTime.UtcNow;
                }


                DeleteOld();

                return request.Data;
            }
        }

        /// <summary>
        /// Removes every entry whose ValidUntil is not after the current UTC time.
        /// </summary>
        private void DeleteOld()
        {
            DateTime now = DateTime.UtcNow;
            requests.RemoveAll(request => request.ValidUntil <= now);
        }
    }

    /// <summary>
    /// One payload being assembled: the text joined so far, the last accepted part id and the UTC
    /// expiry.
    /// </summary>
    class RequestData
    {
        public string WebLoginScreenActionsToken;
        public string RequestId;
        public int LastPartId;
        public DateTime ValidUntil;
        public string Data;
    }


    /// <summary>
    /// Implements the login-screen callbacks for one request. Session reads, writes and removals go
    /// to the environment's session storage for the captured request context, and component values
    /// come from the environment config.
    /// </summary>
    class WebLoginScreenHandlerCallbacks : IWebLoginScreenHandlerCallbacks
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private WELVALIA.IISFilter.Environment.IEnvironment environment;
        private IRequestContext requestContext;

        public WebLoginScreenHandlerCallbacks(WELVALIA.IISFilter.Environment.IEnvironment environment,
            IRequestContext requestContext)
        {
            this.environment = environment;
            this.requestContext = requestContext;
        }

        public string GetUserIp()
        {
            return IpFromRequest.getIPAddress(requestContext.Request, environment.Config.ComponentType);
        }

        public string GetComponentType()
        {
            return environment.Config.ComponentType;
        }

        public string GetSessionValue(string key)
        {
            Logger.Trace("Getting session value: {0}", key);
            return environment.SessionStorage.Get(requestContext, key);
        }

        public void SetSessionValue(string key, string value)
        {
            Logger.Trace("Setting session value: {0}={1}", key, value);
            environment.SessionStorage.Set(requestContext, key, value);
        }

        public void RemoveSessionValue(string key)
        {
            Logger.Trace("Removing session value: {0}", key);
            environment.SessionStorage.Remove(requestContext, key);
        }

        /// <summary>
        /// Marks the session logged in first, then starts whitelisting for background logins for
        /// the same request.
        /// </summary>
        public void LogIn()
        {
            Logger.Trace("Logging in");
            environment.SessionManager.LogIn(requestContext);
            environment.BackgroundLogin.StartWhitelistingForBackgroundLogins(requestContext);
        }

        public bool IsLoggedIn()
        {
            throw new Exception("Not supported in IIS");
        }

        public Dictionary<string, string> GetComponentRegistrationAdditionalParams()
        {
            return environment.Config.ToComponentRegistrationAdditionalParams();
        }

        public bool CustomLogoSupported()
        {
            return true;
        }

        /// <summary>
        /// The preferred languages are taken from the request's Accept-Language header.
        /// </summary>
        public string[] GetPreferredLanguages()
        {
            return TranslationsUtils.PreferredLanguagesFromAcceptLanguageHeader(
                requestContext.Request.Headers["Accept-Language"]);
        }
    }
}
