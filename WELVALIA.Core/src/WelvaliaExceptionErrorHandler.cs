using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;

namespace WELVALIA.Core
{
    /// <summary>
    /// Turns WelvaliaException into a fault shaped for the caller: for web endpoints, a serialized
    /// WelvaliaFault body with HTTP 400; otherwise, a typed SOAP fault. Any other exception is only
    /// logged, and web callers get a 500 status.
    /// </summary>
    internal class WelvaliaExceptionErrorHandler : IErrorHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            bool isWebService;

            // This is only a probe. Reading the incoming web request throws
            // InvalidOperationException when the call did not come over the web programming model,
            // and that marks the caller as SOAP.
            try
            {
                // ReSharper disable UnusedVariable
                var notUsed = WebOperationContext.Current.IncomingRequest.ContentType;
                // ReSharper restore UnusedVariable
                isWebService = true;
            }
            // Mono also calls this outside any operation (for a request it could not read), where
            // there is no web context at all.
            catch (Exception e) when (e is InvalidOperationException || WebOperationContext.Current == null)
            {
                isWebService = false;
            }

            var welvaliaException = error as WelvaliaException;
            if (welvaliaException != null)
            {
                if (isWebService)
                {
                    var msg = Message.CreateMessage(MessageVersion.None, "*", welvaliaException.GetFault(),
                        new DataContractJsonSerializer(typeof(WelvaliaFault)));

                    // JSON is the default when the request carried no body format property;
                    // otherwise the reply uses the same format as the request.
                    var format = WebContentFormat.Json;

                    object messageProperty;
                    if (OperationContext.Current.IncomingMessageProperties.TryGetValue("WebBodyFormatMessageProperty", out messageProperty))
                    {
                        var webBodyFormatMessageProperty = messageProperty as WebBodyFormatMessageProperty;
                        if (webBodyFormatMessageProperty != null)
                            format = webBodyFormatMessageProperty.Format;
                    }

                    msg.Properties.Add("WebBodyFormatMessageProperty", new WebBodyFormatMessageProperty(format));

                    if (format == WebContentFormat.Json)
                    {
                        WebOperationContext.Current.OutgoingResponse.ContentType = "application/json";
                    }

                    // A WelvaliaException always gets 400, so web callers can tell expected
                    // failures apart from the 500 used for everything else.
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                    fault = msg;
                }
                else
                {
                    Logger.Debug(error, "Unhandled exception in WELVALIA core.");

                    var faultException = new FaultException<WelvaliaFault>(welvaliaException.GetFault());
                    var fe = faultException.CreateMessageFault();
                    fault = Message.CreateMessage(version, fe, faultException.Action);
                }
            }
            else
            {
                Logger.Error(error, "Unhandled {0} in WELVALIA core", error.GetType());
                Logger.Debug("Exception Stacktrace \n{0}", error.GetBaseException().StackTrace);

                // Only the status code is set here; the fault message itself is left as WCF
                // created it, except on Mono, which cannot write that message on a web endpoint
                // (the failed write ends the process), so the reply there has no body.
                if (isWebService)
                {
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                    if (WELVALIA.Core.Wcf.WcfRuntime.IsMono)
                        fault = Message.CreateMessage(MessageVersion.None, "*");
                }
            }
        }

        /// <summary>
        /// Returning true tells WCF that this error is handled. Other exceptions return false so
        /// WCF keeps its default handling.
        /// </summary>
        public bool HandleError(Exception error)
        {
            if (error is WelvaliaException)
            {
                Logger.Debug(error, "Unhandled exception in core service.");
                return true;
            }
            return false;
        }
    }
}
