/*
 * Ends a request with a fixed status code and, optionally, a custom status line; it writes no body
 * and is not reusable.
 */
using System.Net;
using System.Web;

namespace WELVALIA.IISFilter.Assets.Handlers
{
    public class ErrorResponseHandler : IHttpHandler
    {
        private readonly HttpStatusCode _statusCode;
        private readonly string _statusText;

        public ErrorResponseHandler(HttpStatusCode statusCode, string statusText = null)
        {
            _statusCode = statusCode;
            _statusText = statusText;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            if (!string.IsNullOrEmpty(_statusText))
            {
                context.Response.Status = _statusText;
            }
            context.Response.StatusCode = (int)_statusCode;
            context.Response.End();
        }
    }
}
