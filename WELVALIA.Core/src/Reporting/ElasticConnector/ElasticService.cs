/*
 * Connects to an Elasticsearch server. The constructor builds optional Basic credentials, enables
 * newer security protocols, pings the server, reads its version and picks a provider for major
 * version 6 or 7, throwing for any other version. Every index, search, scroll, count and delete
 * call is then forwarded unchanged to that provider. Ping and the version lookup each build their
 * own HttpClient. When a certificate hash is configured, that client's handler accepts a server
 * certificate whose hash matches even when normal validation reports errors. Construction
 * therefore blocks on two HTTP requests and throws if either fails.
 */
using WELVALIA.Core.Reporting.ElasticConnector.Models;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace WELVALIA.Core.Reporting.ElasticConnector
{
    public class ElasticService : IElasticService, IElasticProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly HttpClient _client = new HttpClient();

        private Uri _uriAdress;
        private string _certHash;
        private string _defaultIndex;
        private AuthenticationHeaderValue _basicAuth;
        /// <summary>
        /// Chosen once in the constructor and shared by all forwarded operations.
        /// </summary>
        private IElasticProvider _elasticProvider;

        /// <summary>
        /// Filled once during construction; GetVersion returns it without another request.
        /// </summary>
        private Version _version;

        public ElasticService(Uri uriAdress, string username, string password, string certHash, string defaultIndex)
        {
            _uriAdress = uriAdress;
            _certHash = certHash;
            _defaultIndex = defaultIndex;

            // Credentials are used only when both values are non-blank; otherwise requests carry
            // no Authorization header.
            if (!String.IsNullOrWhiteSpace(username) && !String.IsNullOrWhiteSpace(password))
            {
                _basicAuth = GetBasicAuth(username, password);
            }

            // Runs before Ping so the first HTTPS request is made with the protocols it enables.
            WELVALIA.Utilities.Initializations.EnsureNewSecurityProtocolsEnabled();

            // Ping throws on a 401 or any other non-200 reply, so a bad address or bad credentials
            // fail construction before the version is read.
            Ping();

            _version = _GetVersion();

            // The version comes from the server's root reply, e.g. "7.10.2" has Major 7 and
            // selects ElasticProvider_7.
            if (_version.Major == 6)
            {
                _elasticProvider = new ElasticProvider_6(_uriAdress, _basicAuth, _certHash, _defaultIndex);
            }
            else if (_version.Major == 7)
            {
                _elasticProvider = new ElasticProvider_7(_uriAdress, _basicAuth, _certHash, _defaultIndex);
            }
            else
            {
                throw new WELVALIAElasticConnectorUnsupportedVersionException($"Unsupported version of elastic search server: {_version.Major}");
            }
        }

        private AuthenticationHeaderValue GetBasicAuth(string username, string password)
        {
            // Encodes "username:password" as UTF-8, then base64, e.g. "a" and "b" give "a:b",
            // "YTpi" and the header "Basic YTpi".
            var byteArray = Encoding.UTF8.GetBytes($"{username}:{password}");
            var value = Convert.ToBase64String(byteArray);

            return AuthenticationHeaderValue.Parse("Basic " + value);
        }

        /// <summary>
        /// Ping
        /// </summary>
        public void Ping()
        {
            using (var httpHandler = new WebRequestHandler())
            {
                if (!string.IsNullOrEmpty(_certHash))
                {
                    httpHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
                    // Accepts the server certificate if there are no policy errors, or if its hash
                    // string equals _certHash, compared without regard to case.
                    httpHandler.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                            sslPolicyErrors == System.Net.Security.SslPolicyErrors.None ||
                            certificate.GetCertHashString().ToUpperInvariant() == _certHash.ToUpperInvariant();
                }

                using (var client = new HttpClient(httpHandler))
                {
                    client.Timeout = TimeSpan.FromSeconds(30);

                    var message = new HttpRequestMessage();
                    // HEAD to the base address; only the status code is checked, so no body is
                    // needed.
                    message.Method = HttpMethod.Head;

                    if (_basicAuth != null)
                    {
                        message.Headers.Authorization = _basicAuth;
                    }

                    message.RequestUri = _uriAdress;

                    // Blocks the calling thread on the async send, with a 30-second timeout.
                    var response = client.SendAsync(message).GetAwaiter().GetResult();

                    // A 401 becomes UnauthorizedAccessException; any other non-200 status becomes
                    // a general Exception that carries the response body.
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new UnauthorizedAccessException();
                    }

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new Exception($"Status Code: {response.StatusCode}, output: {response.Content.ReadAsStringAsync().GetAwaiter().GetResult()}");
                    }
                }
            }
        }

        public Version GetVersion()
        {
            return _version;
        }

        /// <summary>
        /// Sends a GET to the base address with a 5-second timeout and reads the body before
        /// checking the status, so a non-200 reply throws WELVALIAElasticConnectorRequestException
        /// with that body.
        /// </summary>
        private Version _GetVersion()
        {
            using (var httpHandler = new WebRequestHandler())
            {
                if (!string.IsNullOrEmpty(_certHash))
                {
                    httpHandler.ClientCertificateOptions = ClientCertificateOption.Manual;
                    httpHandler.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                            sslPolicyErrors == System.Net.Security.SslPolicyErrors.None ||
                            certificate.GetCertHashString().ToUpperInvariant() == _certHash.ToUpperInvariant();
                }

                using (var client = new HttpClient(httpHandler))
                {
                    client.Timeout = TimeSpan.FromSeconds(5);

                    var message = new HttpRequestMessage();
                    message.Method = HttpMethod.Get;

                    if (_basicAuth != null)
                    {
                        message.Headers.Authorization = _basicAuth;
                    }

                    message.RequestUri = _uriAdress;

                    var response = client.SendAsync(message).GetAwaiter().GetResult();
                    var output = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new WELVALIAElasticConnectorRequestException(output);
                    }

                    var responseJson = JsonConvert.DeserializeObject<dynamic>(output);

                    // Reads version.number from the JSON root, e.g. "7.10.2" gives Version(7, 10,
                    // 2).
                    return new Version((string)responseJson.version.number);
                }
            }
        }

        /// <summary>
        /// Check whether the index exists
        /// </summary>
        public bool IndexExists()
        {
            return _elasticProvider.IndexExists();
        }

        /// <summary>
        /// Create Index in Elastic
        /// </summary>
        public void CreateIndex()
        {
            _elasticProvider.CreateIndex();
        }

        /// <summary>
        /// Set maximum number of results
        /// </summary>
        public async Task<bool> SetMaxResultWindow(int size)
        {
            return await _elasticProvider.SetMaxResultWindow(size);
        }

        /// <summary>
        /// Get maximum number of results
        /// </summary>
        public async Task<int> GetMaxResultWindow()
        {
            return await _elasticProvider.GetMaxResultWindow();
        }

        /// <summary>
        /// Index an event document in elastic
        /// </summary>
        public async Task<IndexDocumentResponse> IndexDocumentAsync(ReportEventDataSerializable eventData)
        {
            return await _elasticProvider.IndexDocumentAsync(eventData);
        }

        /// <summary>
        /// Create the search request
        /// </summary>
        public JObject GetSearchRequestWithSort(ReportFilter filter = null)
        {
            return _elasticProvider.GetSearchRequestWithSort(filter);
        }

        /// <summary>
        /// Create filter query for elastic 
        /// </summary>
        public JObject GetFilterQuery(ReportFilter filter = null)
        {
            return _elasticProvider.GetFilterQuery(filter);
        }

        /// <summary>
        /// Load events from elastic
        /// </summary>
        public async Task<SearchResponse<T>> SearchAsync<T>(JObject requestContextJson, string scrollTime = null)
        {
            // A null scrollTime is passed to the provider unchanged.
            return await _elasticProvider.SearchAsync<T>(requestContextJson, scrollTime);
        }

        /// <summary>
        /// Load remain events from elastic
        /// </summary>
        public async Task<SearchResponse<T>> ScrollAsync<T>(string scrollId, string scrollTime)
        {
            return await _elasticProvider.ScrollAsync<T>(scrollId, scrollTime);
        }

        /// <summary>
        /// Load count from only one index
        /// </summary>
        public async Task<CountResponse> CountAsync()
        {
            return await _elasticProvider.CountAsync();
        }

        public JObject GetDeleteQuery(DateTime lessThenDateTime)
        {
            return _elasticProvider.GetDeleteQuery(lessThenDateTime);
        }

        public async Task<DeleteResponse> DeleteByQueryAsync(JObject requestContextJson)
        {
            return await _elasticProvider.DeleteByQueryAsync(requestContextJson);
        }
    }
}
