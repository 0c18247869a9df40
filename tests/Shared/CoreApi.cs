using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Shared
{
    /// <summary>
    /// The running core's HTTP API as the tests call it: JSON POSTs with a cookie jar of their own.
    /// Compiled into the test projects that call the core this way (Compile Include).
    /// </summary>
    public class CoreApi
    {
        private readonly string _baseAddress;

        public CoreApi(string baseAddress)
        {
            _baseAddress = baseAddress;
        }

        public CookieContainer Cookies { get; } = new CookieContainer();

        /// <summary>The Set-Cookie header of the last answer.</summary>
        public string SetCookies { get; private set; }

        /// <summary>
        /// POSTs the body with the cookies; returns the status and the answer's JSON text (empty
        /// where the core answered none: an unhandled error is answered in XML).
        /// </summary>
        public HttpStatusCode Send(string path, string body, out string answer)
        {
            var http = (HttpWebRequest)WebRequest.Create(_baseAddress + path);
            http.Method = "POST";
            http.ContentType = "application/json";
            http.CookieContainer = Cookies;
            var bytes = Encoding.UTF8.GetBytes(body);
            using (var stream = http.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);

            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)http.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            SetCookies = response.Headers[HttpResponseHeader.SetCookie];
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                answer = response.ContentType?.StartsWith("application/json") == true ? reader.ReadToEnd() : "";
                return response.StatusCode;
            }
        }

        /// <summary>
        /// POSTs the request as JSON; the answer is null when the core answered no JSON.
        /// </summary>
        public HttpStatusCode Post(string path, object request, out JToken answer)
        {
            string text;
            var status = Send(path, JObject.FromObject(request).ToString(), out text);
            answer = text.Length == 0 ? null : JToken.Parse(text);
            return status;
        }

        /// <summary>
        /// POSTs the request as JSON, expects 200 and returns the answer.
        /// </summary>
        public JToken Post(string path, object request)
        {
            JToken answer;
            var status = Post(path, request, out answer);
            Assert.True(status == HttpStatusCode.OK, path + ": " + status + " " + answer);
            return answer;
        }
    }
}
