/*
 * Carries an HttpListener request into ASP.NET and the result back out. RequestData snapshots the
 * request as serializable data in the host's domain. In the application's domain,
 * AppWorker.Process wraps that snapshot in a ListenerWorkerRequest, hands it to
 * HttpRuntime.ProcessRequest and blocks on a ManualResetEvent until the runtime ends the request.
 * The worker request answers the runtime's questions from the snapshot and records the status,
 * headers and body chunks into a ResponseData. That ResponseData crosses back to the host, which
 * writes it to the listener response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace AspNetHost
{
    /// <summary>
    /// Lives in the application's domain and runs one request through the ASP.NET pipeline.
    /// </summary>
    public class AppWorker : MarshalByRefObject
    {
        /// <summary>
        /// ProcessRequest can return before the request is finished, so the result comes from
        /// WaitForResponse, which blocks until EndOfRequest or CloseConnection sets the event.
        /// </summary>
        public ResponseData Process(RequestData request)
        {
            var workerRequest = new ListenerWorkerRequest(request);
            HttpRuntime.ProcessRequest(workerRequest);
            return workerRequest.WaitForResponse();
        }

        /// <summary>
        /// Returning null gives an infinite remoting lease, so the proxy the host keeps across
        /// requests is not disconnected after sitting idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// A request as received by the listener, handed across the application domain boundary.
    /// </summary>
    [Serializable]
    public class RequestData
    {
        public string Method;
        public string Path;
        public string Query;
        public string RawUrl;
        /// <summary>
        /// Each entry is a two-element {name, value} array; a header sent several times appears
        /// once, with the comma-joined value NameValueCollection returns.
        /// </summary>
        public string[][] Headers;
        public byte[] Body;
        public string RemoteAddress;
        public int RemotePort;
        public int LocalPort;

        /// <summary>
        /// Reads the whole body into memory, so the snapshot is complete before it crosses the
        /// domain boundary.
        /// </summary>
        public static RequestData From(HttpListenerRequest request)
        {
            byte[] body;
            using (var buffer = new MemoryStream())
            {
                request.InputStream.CopyTo(buffer);
                body = buffer.ToArray();
            }
            string rawUrl = request.RawUrl;
            // Splits at the first '?': Path is unescaped while Query keeps its escaping, so
            // "/a%20b/x.aspx?q=1%202" gives Path "/a b/x.aspx" and Query "q=1%202".
            int queryStart = rawUrl.IndexOf('?');
            return new RequestData
            {
                Method = request.HttpMethod,
                RawUrl = rawUrl,
                Path = Uri.UnescapeDataString(queryStart < 0 ? rawUrl : rawUrl.Substring(0, queryStart)),
                Query = queryStart < 0 ? string.Empty : rawUrl.Substring(queryStart + 1),
                Headers = request.Headers.AllKeys.Select(name => new[] { name, request.Headers[name] }).ToArray(),
                Body = body,
                RemoteAddress = request.RemoteEndPoint.Address.ToString(),
                RemotePort = request.RemoteEndPoint.Port,
                LocalPort = request.LocalEndPoint.Port,
            };
        }
    }

    /// <summary>
    /// The response ASP.NET produced, written back to the listener.
    /// </summary>
    [Serializable]
    public class ResponseData
    {
        /// <summary>
        /// Stays 200 when the runtime never calls SendStatus.
        /// </summary>
        public int Status = 200;
        public string StatusDescription;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;

        public void WriteTo(HttpListenerResponse response)
        {
            response.StatusCode = Status;
            if (!string.IsNullOrEmpty(StatusDescription))
            {
                response.StatusDescription = StatusDescription;
            }
            foreach (var header in Headers)
            {
                // The body length is set from ContentLength64 below, so headers about length,
                // transfer encoding and connection are dropped, and the runtime's Server header is
                // dropped with them.
                if (header[0].Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
                    || header[0].Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase)
                    || header[0].Equals("Connection", StringComparison.OrdinalIgnoreCase)
                    || header[0].Equals("Server", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // Content-Type and Location are set through the response's own properties rather
                // than the raw header collection.
                if (header[0].Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    response.ContentType = header[1];
                }
                else if (header[0].Equals("Location", StringComparison.OrdinalIgnoreCase))
                {
                    response.RedirectLocation = header[1];
                }
                else
                {
                    response.Headers.Add(header[0], header[1]);
                }
            }
            // WaitForResponse always sets Body, possibly to an empty array, which sends a
            // Content-Length of 0.
            response.ContentLength64 = Body.Length;
            response.OutputStream.Write(Body, 0, Body.Length);
            response.Close();
        }
    }

    /// <summary>
    /// Feeds a listener request to HttpRuntime and collects what it sends back.
    /// </summary>
    internal class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly RequestData _request;
        private readonly ResponseData _response = new ResponseData();
        private readonly MemoryStream _body = new MemoryStream();
        /// <summary>
        /// The only link between the runtime's end-of-request callbacks and the thread waiting in
        /// WaitForResponse.
        /// </summary>
        private readonly ManualResetEvent _done = new ManualResetEvent(false);

        /// <summary>
        /// The base receives the page path without its leading slash plus the raw query, and a null
        /// writer because the overrides below collect all output.
        /// </summary>
        public ListenerWorkerRequest(RequestData request)
            : base(request.Path.TrimStart('/'), request.Query, TextWriter.Null)
        {
            _request = request;
        }

        public ResponseData WaitForResponse()
        {
            // The body is copied only after the event fires, so every chunk the runtime wrote is
            // included.
            _done.WaitOne();
            _response.Body = _body.ToArray();
            return _response;
        }

        public override string GetHttpVerbName() { return _request.Method; }
        public override string GetHttpVersion() { return "HTTP/1.1"; }
        public override string GetRawUrl() { return _request.RawUrl; }
        public override string GetUriPath() { return _request.Path; }
        public override string GetQueryString() { return _request.Query; }
        /// <summary>
        /// FilePath is the whole path and PathInfo is empty, so "/x.aspx/extra" is treated as one
        /// file path with no path-info split.
        /// </summary>
        public override string GetFilePath() { return _request.Path; }
        public override string GetPathInfo() { return string.Empty; }
        /// <summary>
        /// The base's MapPath resolves the virtual path under the application's physical root.
        /// </summary>
        public override string GetFilePathTranslated() { return MapPath(_request.Path); }
        public override string GetRemoteAddress() { return _request.RemoteAddress; }
        public override int GetRemotePort() { return _request.RemotePort; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return _request.LocalPort; }
        public override string GetServerName() { return "localhost"; }

        public override string GetServerVariable(string name)
        {
            // The listener sends the collected body with its own Content-Length; Mono's HttpResponse
            // chunks an HTTP/1.1 response (static files, for one) unless the gateway is CGI.
            return name == "GATEWAY_INTERFACE" ? "CGI/1.1" : base.GetServerVariable(name);
        }

        /// <summary>
        /// Known headers are looked up by name in the same snapshot list, case-insensitively.
        /// </summary>
        public override string GetKnownRequestHeader(int index)
        {
            return GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            var header = _request.Headers.FirstOrDefault(h => h[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            // Takes the first matching entry, or null when the header was not sent.
            return header == null ? null : header[1];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            // Leaves out headers that have a known index so they are not reported twice.
            return _request.Headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
        }

        /// <summary>
        /// The whole body was preloaded, so ReadEntityBody has nothing left to hand out and returns
        /// 0.
        /// </summary>
        public override byte[] GetPreloadedEntityBody() { return _request.Body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int GetTotalEntityBodyLength() { return _request.Body.Length; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            _response.Status = statusCode;
            _response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            // Known and unknown response headers end up in one list, in the order the runtime
            // sends them.
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            _response.Headers.Add(new[] { name, value });
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            // Chunks are appended in arrival order into the body that WaitForResponse returns.
            _body.Write(data, 0, length);
        }

        /// <summary>
        /// Copies the byte range from offset into the collected body, using a buffer allocated at
        /// the full requested length.
        /// </summary>
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                file.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length];
                int read = file.Read(buffer, 0, buffer.Length);
                _body.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Nothing is sent early; the whole body goes out at once after the request ends.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            // Releases the thread blocked in WaitForResponse.
            _done.Set();
        }

        public override void CloseConnection()
        {
            // Mono ends a request that fails before the pipeline runs this way.
            _done.Set();
        }
    }
}
