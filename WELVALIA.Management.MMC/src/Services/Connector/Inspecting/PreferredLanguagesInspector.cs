/*
 * Adds an Accept-Language header to each outgoing client message, using the preferred languages
 * given at construction. Nothing is added when that value is null.
 */
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace WELVALIA.Services.Connector.Inspecting {
    class PreferredLanguagesInspector : IClientMessageInspector
    {
        private string preferredLanguages;
        private bool isHttp;

        public PreferredLanguagesInspector(string preferredLanguages, bool isHttp)
        {
            this.preferredLanguages = preferredLanguages;
            this.isHttp = isHttp;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>
        /// Returning null passes no correlation state to AfterReceiveReply, which does nothing with
        /// replies anyway.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            if (preferredLanguages != null)
            {
                // The isHttp flag from construction is passed straight to the header helper on
                // every request.
                MessageHeaders.AddHeader(request, "Accept-Language", preferredLanguages, isHttp);
            }
            return null;
        }
    }
}
