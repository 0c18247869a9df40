/*
 * Talks to an Elasticsearch 7.x server over its REST API to create and inspect one index, add
 * event documents, and search, scroll, count and delete them. Each request method builds an
 * HttpRequestMessage, adds the optional Basic auth header, resolves a path under the base URI
 * (mostly prefixed with _defaultIndex), sends it, reads the body, and throws
 * WELVALIAElasticConnectorRequestException with the raw body when the status is not an accepted
 * one. GetSearchRequestWithSort, GetFilterQuery and GetDeleteQuery send nothing; they only return
 * JObject fragments that callers can put into request bodies for SearchAsync or
 * DeleteByQueryAsync. The HttpClient, base URI, index name and credentials are set once in the
 * constructor and shared by every call, and free-text filter values are escaped through
 * EscapeStringForElasticsearch.
 */
using WELVALIA.Core.Reporting.ElasticConnector.Models;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace WELVALIA.Core.Reporting.ElasticConnector
{
    /// <summary>
    /// Elasticsearch database connector for 7.x version
    /// uses REST api
    /// </summary>
    public class ElasticProvider_7 : IElasticProvider
    {
        private Uri _uriAdress;
        /// <summary>
        /// Expected server certificate hash string; it is compared with the server certificate's
        /// hash string, ignoring case, only when normal TLS validation reports errors.
        /// </summary>
        private string _certHash;
        private string _defaultIndex;
        /// <summary>
        /// When null, requests go out with no Authorization header; otherwise the same header value
        /// is attached to every request.
        /// </summary>
        private AuthenticationHeaderValue _basicAuth;
        /// <summary>
        /// Single client created in the constructor and reused by all requests of this instance; it
        /// gets the custom certificate handler only when a hash was supplied.
        /// </summary>
        private readonly HttpClient _client;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public ElasticProvider_7(Uri uriAdress, AuthenticationHeaderValue basicAuth, string certHash, string defaultIndex)
        {
            _uriAdress = uriAdress;
            _certHash = certHash;
            _defaultIndex = defaultIndex;
            _basicAuth = basicAuth;

            // A custom handler is built only for a non-blank hash, so an empty or whitespace hash
            // leaves the default certificate validation in place.
            if (!string.IsNullOrWhiteSpace(_certHash))
            {
                // The callback accepts the server certificate when there are no policy errors
                // (value 0, meaning none), or otherwise when its hash string matches _certHash
                // case-insensitively; any other certificate fails the TLS handshake and the send
                // throws.
                var handler = new WebRequestHandler
                {
                    ClientCertificateOptions = ClientCertificateOption.Manual,
                    ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == 0 || certificate.GetCertHashString().ToUpperInvariant() == _certHash.ToUpperInvariant()
                };
                _client = new HttpClient(handler);
            }
            else
            {
                _client = new HttpClient();
            }
        }

        /// <summary>
        /// Check if index exists, sends HTTP HEAD request to http://{provider_url}/{default_index}
        /// </summary>
        /// <returns>True if index exists, otherwise false</returns>
        public bool IndexExists()
        {
            // A HEAD request returns only the status, so existence is decided from the status code
            // alone without reading a body.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Head;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex);

            // Blocks the calling thread until the response arrives, because this method is
            // synchronous.
            var result = _client.SendAsync(requestMessage).GetAwaiter().GetResult();

            // Only 200 counts as existing; 404 and any other status, including auth or server
            // errors, give false rather than an exception.
            if (result.StatusCode == HttpStatusCode.OK)
                return true;

            return false;
        }

        /// <summary>
        /// Creates index using HTTP PUT to http://{provider_url}/{default_index}
        /// </summary>
        /// <throws>WELVALIAElasticConnectorRequestException on failure</throws>
        public void CreateIndex()
        {
            // PUT on the bare index path creates the index with the settings and mappings in the
            // body below; Elasticsearch rejects it with an error status if the index already
            // exists.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Put;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex);

            // Defines case_normalizer (lowercase then asciifolding) and maps the text fields as
            // keyword with it, so exact matches and sorts on these fields ignore case and accents;
            // time is mapped as date so range filters and time sorting work on it.
            var content = new StringContent(JsonConvert.SerializeObject(new JObject(new JProperty("settings",
                new JObject(
                    new JProperty("analysis", new JObject(
                        new JProperty("normalizer", new JObject(
                            new JProperty("case_normalizer", new JObject(
                                new JProperty("type", "custom"),
                                new JProperty("filter", new JArray("lowercase", "asciifolding"))
                            ))
                        ))
                    ))
                )),
                new JProperty("mappings",
                new JObject(
                    new JProperty("properties",
                        new JObject(
                            new JProperty("audit_caller_name", new JObject(
                                new JProperty("type", "keyword"),
                                new JProperty("normalizer", "case_normalizer")
                            )),
                            new JProperty("user", new JObject(
                                    new JProperty("type", "keyword"),
                                    new JProperty("normalizer", "case_normalizer")
                            )),
                            new JProperty("realm", new JObject(
                                new JProperty("type", "keyword"),
                                new JProperty("normalizer", "case_normalizer")
                            )),
                            new JProperty("component_type_name", new JObject(
                                new JProperty("type", "keyword"),
                                new JProperty("normalizer", "case_normalizer")
                            )),
                             new JProperty("component_name", new JObject(
                                new JProperty("type", "keyword"),
                                new JProperty("normalizer", "case_normalizer")
                            )),
                            new JProperty("info", new JObject(
                                new JProperty("type", "keyword"),
                                new JProperty("normalizer", "case_normalizer")
                            )),
                            new JProperty("time",
                                new JObject(
                                    new JProperty("type", "date")
                                )
                            )
                        )
                    )
                )))), Encoding.UTF8, "application/json");

            requestMessage.Content = content;

            // Sent synchronously like IndexExists; the body is read before the status check so a
            // failure can carry the server's error text.
            var result = _client.SendAsync(requestMessage).GetAwaiter().GetResult();
            var response = result.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            // Only 200 is accepted, so any other status, such as an error for an existing index,
            // raises the connector exception with the response text.
            if (result.StatusCode != HttpStatusCode.OK)
                throw new WELVALIAElasticConnectorRequestException(response);
        }

        /// <summary>
        /// Sets the max_result_window index property to the desired value
        /// by default Elastic is set to max 10000 records per response
        /// https://github.com/elastic/elasticsearch/issues/45155
        /// </summary>
        /// <param name="size">the desired max_result_window value</param>
        /// <returns>true if the index property was set, otherwise false</returns>
        public async Task<bool> SetMaxResultWindow(int size)
        {
            // Changes the live index setting through PUT {index}/_settings, which Elasticsearch
            // applies without recreating the index.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Put;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_settings");
            var content = new StringContent(JsonConvert.SerializeObject(
                new
                {
                    index = new
                    {
                        max_result_window = size
                    }
                }), Encoding.UTF8, "application/json");

            requestMessage.Content = content;

            var result = await _client.SendAsync(requestMessage);
            var response = await result.Content.ReadAsStringAsync();

            if (result.StatusCode != HttpStatusCode.OK)
                throw new WELVALIAElasticConnectorRequestException(response);

            // A 200 reply is expected to carry an acknowledged flag; Acknowledged is checked for
            // null because a reply without it cannot be read as success or failure.
            var content_result = JsonConvert.DeserializeObject<Response>(response);
            if (content_result.Acknowledged != null)
            {
                // Passes the server's acknowledgement through, so false is returned rather than
                // thrown when the server did not acknowledge the change.
                return (bool)content_result.Acknowledged;
            }
            else
            {
                throw new WELVALIAElasticConnectorRequestException("Unknown response from elastic while setting MaxResultWindow.");
            }
        }

        /// <summary>
        /// Gets the current max_result_window index property
        /// </summary>
        /// <returns>the current max_result_window value</returns>
        public async Task<int> GetMaxResultWindow()
        {
            // Reads the setting back with a GET filtered to index.max_result_window and
            // include_defaults=true, so the value is present even if it was never set explicitly.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Get;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            // The query string is part of the relative path, e.g.
            // audit/_settings/index.max_result_window?include_defaults=true.
            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_settings/index.max_result_window?include_defaults=true");

            var result = await _client.SendAsync(requestMessage);
            var response = await result.Content.ReadAsStringAsync();

            if (result.StatusCode != HttpStatusCode.OK)
                throw new WELVALIAElasticConnectorRequestException(response);

            // Parsed as a loose JObject because the top-level key is the index name and cannot be
            // a fixed property of a model class.
            var response_json = JsonConvert.DeserializeObject<JObject>(response);

            // The settings reply is keyed by the index name, then
            // settings.index.max_result_window. When the value was never set, it is read from
            // defaults.index.max_result_window instead.
            var index_json = response_json[_defaultIndex];
            // Elasticsearch returns the setting as a string such as "50000", which Convert.ToInt32
            // parses to 50000; if neither path exists the argument is null and Convert.ToInt32
            // returns 0 instead of throwing.
            return Convert.ToInt32(index_json?["settings"]?["index"]?["max_result_window"]
                                    ?? index_json?["defaults"]?["index"]?["max_result_window"]);
        }

        /// <summary>
        /// Index a document in the default index.
        /// Returns a IndexDocumentResponse object as a result when successful
        /// </summary>
        /// <param name="eventData">report entry event data, uses ReportEventDataSerializable class for JSON serialization</param>
        /// <returns>IndexDocumentResponse object with elastic response data</returns>
        public async Task<IndexDocumentResponse> IndexDocumentAsync(ReportEventDataSerializable eventData)
        {
            // POST to {index}/_doc lets Elasticsearch generate the document id.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Post;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            // The event is serialized with Newtonsoft's default settings, so the JSON field names
            // come from eventData's own serialization attributes or property names.
            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_doc");
            var content = new StringContent(JsonConvert.SerializeObject(eventData), Encoding.UTF8, "application/json");

            requestMessage.Content = content;

            var result = await _client.SendAsync(requestMessage);
            var response = await result.Content.ReadAsStringAsync();

            // Both 200 and 201 are accepted, because a newly created document is normally reported
            // as 201 Created.
            if (result.StatusCode != HttpStatusCode.OK && result.StatusCode != HttpStatusCode.Created)
                throw new WELVALIAElasticConnectorRequestException(response);

            // The response carries the document id and result data generated by Elasticsearch.
            return JsonConvert.DeserializeObject<IndexDocumentResponse>(response);
        }

        /// <summary>
        /// Generate ORDER BY clause with sort by field and DB sort order
        /// </summary>
        /// <param name="filter">The report filter containing SortField and SortOrder</param>
        /// <returns>json object for sort part</returns>
        public JObject GetSearchRequestWithSort(ReportFilter filter = null)
        {
            // Starts from a match_all query inside bool.must plus an empty sort array; callers can
            // replace or extend the query part while keeping the sort.
            var filterJson = new JObject(
                new JProperty("query",
                    new JObject(
                    new JProperty("bool",
                        new JObject(
                        new JProperty("must",
                            new JObject(
                            new JProperty("match_all",
                                new JObject()
                            ))))))),
                new JProperty("sort",
                    new JArray()));

            // With no filter or no sort field, the newest entries come first: a single time
            // descending sort.
            if (filter == null || string.IsNullOrEmpty(filter.SortField))
            {
                (filterJson["sort"] as JArray).Add(
                    new JObject(
                        new JProperty("time", "desc")));

                return filterJson;
            }

            // Only the exact string "ASCENDING" gives "asc"; anything else, including null, "asc"
            // or "ascending", sorts descending.
            string sortOrder = filter.SortOrder == "ASCENDING" ? "asc" : "desc";

            // Maps the sort key to Elasticsearch fields; for example SortField "caller" with
            // SortOrder "ASCENDING" gives sort [{"audit_caller_name":"asc"}].
            switch (filter.SortField)
            {
                case "datetime":
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("time", sortOrder)));
                    break;

                // eventType is not among the fields mapped in CreateIndex, so the sort targets the
                // .keyword subfield that dynamic mapping creates for strings; "result" below uses
                // audit_entry_type.keyword the same way.
                case "event":
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("eventType.keyword", sortOrder)));
                    break;

                case "caller":
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("audit_caller_name", sortOrder)));
                    break;

                case "result":
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("audit_entry_type.keyword", sortOrder)));
                    break;

                // Sorts by user and then by realm, both in the same order; "missing": "_last"
                // keeps entries without the field at the end whatever the direction.
                case "user":
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("user", new JObject(
                            new JProperty("order", sortOrder), new JProperty("missing", "_last")
                        ))));

                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("realm", new JObject(
                            new JProperty("order", sortOrder), new JProperty("missing", "_last")
                        ))));
                    break;

                case "component":
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("component_type_name", new JObject(
                            new JProperty("order", sortOrder), new JProperty("missing", "_last")
                        ))));

                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("component_name", new JObject(
                            new JProperty("order", sortOrder), new JProperty("missing", "_last")
                        ))));
                    break;

                case "info":
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("info", sortOrder)));
                    break;

                // Unknown sort keys fall back to time, but with the requested order rather than
                // the fixed descending default.
                default:
                    (filterJson["sort"] as JArray).Add(
                        new JObject(
                            new JProperty("time", sortOrder)));
                    break;
            }

            return filterJson;
        }

        /// <summary>
        /// Generate the Query clause for the query object
        /// </summary>
        /// <param name="filter">contains the data for the filter, if null will return json for all records</param>
        /// <returns>generated json properties</returns>
        public JObject GetFilterQuery(ReportFilter filter = null)
        {
            // Returns only the query clause body (bool.must) without a surrounding "query"
            // property; each added condition is an entry in must, so all given conditions must
            // hold together.
            var filterJson = new JObject(
                new JProperty("bool",
                    new JObject(
                        new JProperty("must",
                            new JArray()))));

            // only for report filter
            if (filter != null)
            {
                // Several types are ORed: each becomes a match_phrase in a nested should list that
                // needs at least one hit, e.g. Types ["login","logout"] matches either event type;
                // an empty list adds no condition.
                if (filter.Types != null && filter.Types.Any())
                {
                    var shouldArray = new JArray();
                    foreach (string type in filter.Types)
                    {
                        shouldArray.Add(new JObject(
                            new JProperty("match_phrase",
                                new JObject(
                                    new JProperty("eventType", type)
                                )
                            )
                        ));
                    }

                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("bool", new JObject(
                                    new JProperty("should", shouldArray),
                                    new JProperty("minimum_should_match", 1)
                            ))));
                }

                // TimeFrom and TimeTo are inclusive bounds (gte and lte) on the time field, and
                // either one can be given alone.
                if (filter.TimeFrom.HasValue)
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("range",
                                new JObject(
                                    new JProperty("time",
                                        new JObject(
                                        new JProperty("gte", filter.TimeFrom.Value)))))));
                }

                if (filter.TimeTo.HasValue)
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("range",
                                new JObject(
                                    new JProperty("time",
                                        new JObject(
                                        new JProperty("lte", filter.TimeTo.Value)))))));
                }

                // Contains-style search: the escaped value is wrapped in wildcards, so "jo hn"
                // becomes query *jo\ hn* against user and matches the name anywhere inside.
                if (!string.IsNullOrWhiteSpace(filter.User))
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("query_string",
                                new JObject(
                                    new JProperty("fields", new JArray("user")),
                                    new JProperty("query", "*" + EscapeStringForElasticsearch(filter.User) + "*"),
                                    new JProperty("minimum_should_match", 1)
                            ))));
                }

                // Realm is matched as a phrase with dashes and whitespace left unescaped, so only
                // the query_string special characters and backslashes are changed.
                if (!string.IsNullOrWhiteSpace(filter.Realm))
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("match_phrase",
                                new JObject(
                                    new JProperty("realm", EscapeStringForElasticsearch(filter.Realm, false))
                                )
                            )));
                }

                // The same wildcard search is run across both component_name and
                // component_type_name, so a hit in either field is enough.
                if (!string.IsNullOrWhiteSpace(filter.Component))
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("query_string",
                                new JObject(
                                    new JProperty("fields", new JArray("component_name", "component_type_name")),
                                    new JProperty("query", "*" + EscapeStringForElasticsearch(filter.Component) + "*"),
                                    new JProperty("minimum_should_match", 1)
                            ))));
                }

                if (!string.IsNullOrWhiteSpace(filter.Info))
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("query_string",
                                new JObject(
                                    new JProperty("fields", new JArray("info")),
                                    new JProperty("query", "*" + EscapeStringForElasticsearch(filter.Info) + "*"),
                                    new JProperty("minimum_should_match", 1)
                            ))));
                }

                if (!string.IsNullOrWhiteSpace(filter.Caller))
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("query_string",
                                new JObject(
                                    new JProperty("fields", new JArray("audit_caller_name", "audit_caller_sid")),
                                    new JProperty("query", "*" + EscapeStringForElasticsearch(filter.Caller) + "*"),
                                    new JProperty("minimum_should_match", 1)
                            ))));
                }

                // Result is matched as a phrase on audit_entry_type using the default escaping
                // that includes dashes and whitespace.
                if (!string.IsNullOrWhiteSpace(filter.Result))
                {
                    (filterJson["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("match_phrase",
                                new JObject(
                                    new JProperty("audit_entry_type", EscapeStringForElasticsearch(filter.Result))
                                )
                            )));
                }
            }

            return filterJson;
        }

        /// <summary>
        /// Search and return matching documents.
        /// </summary>
        /// <typeparam name="T">result documents type</typeparam>
        /// <param name="requestContextJson">request json with search query, filter and other</param>
        /// <param name="scrollTime">the scroll time in [n]m minutes format used for scroll</param>
        /// <returns>SearchResponse object containing search result meta-data and documents </returns>
        /// <throws>WELVALIAElasticConnectorRequestException on failure</throws>
        public async Task<SearchResponse<T>> SearchAsync<T>(JObject requestContextJson, string scrollTime = null)
        {
            // POST lets the full query, sort and size JSON travel in the body instead of the URL.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Post;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            // When a scroll time such as "1m" is given, the URL becomes e.g.
            // audit/_search?scroll=1m and Elasticsearch keeps a scroll context open for later
            // ScrollAsync calls; with null or empty it is a plain one-off search.
            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_search" + 
                (String.IsNullOrEmpty(scrollTime) ? string.Empty : "?scroll=" + scrollTime));
            var content = new StringContent(JsonConvert.SerializeObject(requestContextJson), Encoding.UTF8, "application/json");

            requestMessage.Content = content;

            var result = await _client.SendAsync(requestMessage);
            var response = await result.Content.ReadAsStringAsync();

            if (result.StatusCode != HttpStatusCode.OK)
                throw new WELVALIAElasticConnectorRequestException(response);

            // Deserializes hits and metadata into the requested document type T; documents whose
            // JSON does not fit T are handled by Newtonsoft's default rules.
            var obj = JsonConvert.DeserializeObject<SearchResponse<T>>(response);

            return obj;
        }

        /// <summary>
        /// Get the next page from the scroll.
        /// </summary>
        /// <typeparam name="T">result documents type></typeparam>
        /// <param name="scrollId">the scroll id for the next search page</param>
        /// <param name="scrollTime">the scroll time in [n]m minutes format</param>
        /// <returns>SearchResponse object containing search result meta-data and documents </returns>
        /// <throws>WELVALIAElasticConnectorRequestException on failure</throws>
        public async Task<SearchResponse<T>> ScrollAsync<T>(string scrollId, string scrollTime)
        {
            // The body carries the keep-alive time and the id from the previous page; passing the
            // scroll time again extends the context for another period.
            var requestContextJson = new JObject(new JProperty("scroll", scrollTime),
                                new JProperty("scroll_id", scrollId));

            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Post;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            // The leading slash makes this an absolute path, so any path segment in the base URI
            // is dropped and no index name is used, because the scroll id already identifies the
            // search.
            requestMessage.RequestUri = new Uri(_uriAdress, "/_search/scroll");
            var content = new StringContent(JsonConvert.SerializeObject(requestContextJson), Encoding.UTF8, "application/json");

            requestMessage.Content = content;

            var result = await _client.SendAsync(requestMessage);
            var response = await result.Content.ReadAsStringAsync();

            if (result.StatusCode != HttpStatusCode.OK)
                throw new WELVALIAElasticConnectorRequestException(response);

            return JsonConvert.DeserializeObject<SearchResponse<T>>(response);
        }

        /// <summary>
        /// Returns the count of all entries in the default index
        /// </summary>
        /// <returns>CountResponse object containing the count number</returns>
        /// <throws>WELVALIAElasticConnectorRequestException on failure</throws>
        public async Task<CountResponse> CountAsync()
        {
            // GET with no body counts every document in the index.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Get;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;

            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_count/");

            var result = await _client.SendAsync(requestMessage);
            var response = await result.Content.ReadAsStringAsync();

            if (result.StatusCode != HttpStatusCode.OK)
                throw new WELVALIAElasticConnectorRequestException(response);

            var parsedResponse = JsonConvert.DeserializeObject<CountResponse>(response);

            return parsedResponse;
        }

        /// <summary>
        /// Generate the Query json object for the deletion date
        /// </summary>
        /// <param name="lessThenDateTime">documents with a time up to and including this value are matched</param>
        /// <returns>generated json query object</returns>
        public JObject GetDeleteQuery(DateTime lessThenDateTime)
        {
            // Matches documents whose time is less than or equal to the given value, e.g. a cutoff
            // of midnight also deletes entries stamped exactly at midnight.
            var filterJson = new JObject(new JProperty("query",
                new JObject(new JProperty("range",
                    new JObject(new JProperty("time",
                        new JObject(new JProperty("lte", lessThenDateTime))))))));

            return filterJson;
        }

        /// <summary>
        /// Delete all documents by a query.
        /// </summary>
        /// <param name="requestContextJson">request json with date filter</param>
        /// <returns>DeleteResponse object containing delete result meta-data and number of documents deleted </returns>
        /// <throws>WELVALIAElasticConnectorRequestException on failure</throws>
        public async Task<DeleteResponse> DeleteByQueryAsync(JObject requestContextJson)
        {
            // Removes every document that matches the given query, so an empty or match-all query
            // would clear the whole index.
            var requestMessage = new HttpRequestMessage();
            requestMessage.Method = HttpMethod.Post;

            if (_basicAuth != null)
                requestMessage.Headers.Authorization = _basicAuth;
            
            // Resolves to {index}/_delete_by_query/ and the request waits for the delete to finish
            // before the response is returned.
            requestMessage.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_delete_by_query/");
            var content = new StringContent(JsonConvert.SerializeObject(requestContextJson), Encoding.UTF8, "application/json");

            requestMessage.Content = content;

            var result = await _client.SendAsync(requestMessage);
            var response = await result.Content.ReadAsStringAsync();

            if (result.StatusCode != HttpStatusCode.OK)
                throw new WELVALIAElasticConnectorRequestException(response);

            var obj = JsonConvert.DeserializeObject<DeleteResponse>(response);

            return obj;
        }

        #region private methods

        /// <summary>
        /// Escape the word that will be used in the elastic "query_string" and "match_phrase"
        /// </summary>
        /// <param name="input">string word that need to be escaped</param>
        /// <param name="escapeDash">replaces the "-" character</param>
        /// <returns>escaped string</returns>
        private static string EscapeStringForElasticsearch(string input, bool escapeDash = true)
        {
            // Null, empty or whitespace-only input is returned unchanged, so null stays null.
            if (string.IsNullOrWhiteSpace(input))
                return input;

            // just replace < and > with nothing as it doesnt make a difference in elastic
            input = input.Replace("<", string.Empty);
            input = input.Replace(">", string.Empty);

            // Backslashes are doubled before the loop; doing it after would also double the
            // backslashes the loop adds, e.g. "C:\x" becomes "C\:\\x" as it should, not "C\\:\\x".
            input = input.Replace("\\", "\\\\");

            var sb = new StringBuilder();

            // Walks the string one character at a time and copies it to the builder, putting a
            // backslash before query_string special characters; for example "a-b c*" becomes
            // "a\-b\ c\*" with escapeDash true and "a-b c\*" with false.
            foreach (char character in input)
            {
                switch (character)
                {
                    case '!':
                    case '"':                    
                    case '&':
                    case '(':
                    case ')':
                    case '+':
                    case '/':
                    case ':':
                    case '=':
                    case '?':
                    case '[':
                    case ']':
                    case '^':
                    case '{':
                    case '|':
                    case '}':
                    case '~':
                    case '*':
                        // Each listed reserved character is kept but prefixed with a single
                        // backslash, e.g. "(x)" becomes "\(x\)".
                        sb.Append("\\" + character.ToString());
                        break;

                    // The dash is escaped only when escapeDash is true; otherwise it stays a
                    // literal character, as the realm filter needs.
                    case '-':
                        if (escapeDash)
                        {
                            sb.Append("\\" + character.ToString());
                        }
                        else
                        {
                            sb.Append(character);
                        }
                        break;

                    default:
                        // Whitespace follows the dash rule: the realm filter is a match_phrase on
                        // a keyword, where a backslash would stay in the value.
                        if (escapeDash && char.IsWhiteSpace(character))
                        {
                            // Adds a backslash before spaces, tabs and other whitespace so
                            // query_string treats them as part of the term instead of a term
                            // separator.
                            sb.Append("\\");
                        }
                        sb.Append(character);
                        break;
                }
            }

            // The result is meant to be used as a query string term or phrase value;
            // GetFilterQuery wraps it in wildcards for its contains-style searches.
            return sb.ToString();
        }

        #endregion private methods

    }
}
