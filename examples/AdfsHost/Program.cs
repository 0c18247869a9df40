/*
 * Runs one loop on a single thread that creates the adapter by reflection, then handles each
 * request in turn. A request other than POST creates a new Context and calls BeginAuthentication.
 * A POST calls TryEndAuthentication with the posted form fields as proof data. Pending contexts
 * live in a static dictionary keyed by ContextId, which the rendered form carries back through its
 * %Context% placeholder. An ExternalAuthenticationException is rendered through the adapter's
 * OnError page, and any other exception becomes a 500 page holding the encoded exception text.
 */
using Microsoft.IdentityServer.Web.Authentication.External;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using WELVALIA.Constants;

namespace AdfsHost
{
    /// <summary>
    /// Does AD FS's part for the AD FS adapter on this machine (AD FS is not here): loads the adapter
    /// by its registered type name, serves its form on localhost and hands the posted fields to it.
    /// GET /?user=DOMAIN\user plays a sign-in of that user (BeginAuthentication); the form posts back
    /// (TryEndAuthentication); errors go through OnError, as AD FS does.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The one locale id passed to every GetFormHtml, GetFormPreRenderHtml and GetPageTitle
        /// call and reported by each Context.
        /// </summary>
        private const int Lcid = 1033;
        /// <summary>
        /// Pending sign-ins keyed by ContextId; an entry lives from the GET that creates it until a
        /// POST for it gets claims back.
        /// </summary>
        private static readonly Dictionary<string, Context> contexts = new Dictionary<string, Context>();

        static void Main(string[] args)
        {
            // Defaults to 8085; a non-numeric first argument makes int.Parse throw before the
            // listener starts.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            // With throwOnError true, an unresolvable assembly-qualified name throws here instead
            // of yielding null and failing in the cast.
            var adapter = (IAuthenticationAdapter)Activator.CreateInstance(
                Type.GetType(ADFSAdapterConstants.AdapterTypeName + ", " + ADFSAdapterConstants.AssemblyName, true));
            adapter.OnAuthenticationPipelineLoad(null);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("AD FS host listening on http://localhost:{0}/?user=DOMAIN\\user", port);
            // Requests are handled one after another on this thread, so the contexts dictionary is
            // only touched from here.
            while (true)
            {
                HttpListenerContext http = listener.GetContext();
                string page;
                try
                {
                    page = Handle(adapter, http.Request);
                }
                catch (ExternalAuthenticationException ex)
                {
                    // No context is passed, so %Context% in the error form becomes an empty
                    // string.
                    page = Render(adapter.OnError(http.Request, ex), null);
                }
                catch (Exception ex)
                {
                    http.Response.StatusCode = 500;
                    page = WebUtility.HtmlEncode(ex.ToString());
                }
                byte[] body = Encoding.UTF8.GetBytes(page);
                http.Response.ContentType = "text/html; charset=utf-8";
                http.Response.OutputStream.Write(body, 0, body.Length);
                http.Response.Close();
            }
        }

        private static string Handle(IAuthenticationAdapter adapter, HttpListenerRequest request)
        {
            // Any method other than POST starts a fresh sign-in for the user named by the query's
            // user value.
            if (request.HttpMethod != "POST")
            {
                var context = new Context();
                contexts[context.ContextId] = context;
                var identityClaim = new Claim(adapter.Metadata.IdentityClaims[0], request.QueryString["user"]);
                return Render(adapter.BeginAuthentication(identityClaim, request, context), context);
            }
            Dictionary<string, object> fields = ReadForm(request);
            // The posted Context field must name a pending context; a missing or unknown one
            // throws and Main answers with a 500 page.
            Context posted = contexts[(string)fields["Context"]];
            Claim[] claims;
            IAdapterPresentation presentation = adapter.TryEndAuthentication(posted, new ProofData { Properties = fields }, request, out claims);
            // Non-null claims mean the adapter finished the sign-in; otherwise its returned
            // presentation is shown again under the same context.
            if (claims != null)
            {
                // Removing the entry means the same ContextId cannot be posted again after
                // success.
                contexts.Remove(posted.ContextId);
                return "<html><body><p id=\"authenticated\">Authenticated: "
                    + WebUtility.HtmlEncode(string.Join(", ", claims.Select(c => c.Type + " = " + c.Value))) + "</p></body></html>";
            }
            return Render(presentation, posted);
        }

        private static string Render(IAdapterPresentation presentation, Context context)
        {
            // The presentation must also be a form; otherwise the cast throws and the request ends
            // as a 500 page.
            var form = (IAdapterPresentationForm)presentation;
            // Filling the placeholders lets the posted form name the authentication method and
            // carry the ContextId that Handle looks up.
            string html = form.GetFormHtml(Lcid)
                .Replace("%AuthMethod%", ADFSAdapterConstants.RegisteredName)
                .Replace("%Context%", context != null ? context.ContextId : "");
            return "<html><head><title>" + WebUtility.HtmlEncode(presentation.GetPageTitle(Lcid)) + "</title>"
                + form.GetFormPreRenderHtml(Lcid) + "</head><body>" + html + "</body></html>";
        }

        /// <summary>
        /// Parses a URL-encoded body by splitting on '&amp;' and then on the first '=' only, so
        /// "a=b=c" gives key "a" with value "b=c" and a bare "a" gives an empty value; a repeated
        /// key makes ToDictionary throw.
        /// </summary>
        private static Dictionary<string, object> ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd().Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => (object)WebUtility.UrlDecode(pair.Length > 1 ? pair[1] : ""));
            }
        }

        /// <summary>
        /// Each Context gets fresh GUIDs; ContextId uses the "N" format, 32 hex digits without
        /// hyphens, and Data starts empty for whatever the adapter stores between calls.
        /// </summary>
        private class Context : IAuthenticationContext
        {
            public string ActivityId { get; } = Guid.NewGuid().ToString();
            public string ContextId { get; } = Guid.NewGuid().ToString("N");
            public Dictionary<string, object> Data { get; } = new Dictionary<string, object>();
            public int Lcid { get { return Program.Lcid; } }
        }

        private class ProofData : IProofData
        {
            public IDictionary<string, object> Properties { get; set; }
        }
    }
}
