using Microsoft.IdentityServer.Web.Authentication.External;
using System;

namespace WELVALIA.ADFSAdapter
{
    class JsResponseForm : IAdapterPresentationForm
    {
        private readonly JsResponseState state;

        public JsResponseForm(JsResponseState state)
        {
            this.state = state;
        }

        public string GetFormHtml(int lcid)
        {
            // The page carries only a marker of the form "|ALRILIX_STATE:<state>|" built from the
            // state's string form; whatever reads the page must match this exact format.
            return String.Format("|ALRILIX_STATE:{0}|", state);
        }

        public string GetFormPreRenderHtml(int lcid)
        {
            return null;
        }

        public string GetPageTitle(int lcid)
        {
            return "";
        }
    }
}
