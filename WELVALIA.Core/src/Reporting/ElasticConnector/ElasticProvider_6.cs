/*
 * Talks to an Elasticsearch index over its REST API to create and tune the report-event index,
 * store report events, and search, count, scroll through and delete them. Each sending method
 * builds a fresh HttpRequestMessage for the one HttpClient held by the instance, adds the optional
 * basic-auth header, resolves a path against the base address, serializes any JSON body with
 * Newtonsoft.Json, and, except in IndexExists, throws the connector request exception with the
 * response body when the status is not the one expected. Query bodies are built separately as
 * JObject trees: GetSearchRequestWithSort and GetFilterQuery turn a ReportFilter into search
 * parts, and GetDeleteQuery builds the cutoff that DeleteByQueryAsync sends. Free-text filter
 * values pass through EscapeStringForElasticsearch before they reach query_string or match_phrase
 * clauses.
 */
using WELVALIA.Core.Reporting.ElasticConnector.Models;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace WELVALIA.Core.Reporting.ElasticConnector
{
    /// <summary>
    /// Holds only connection settings and the HttpClient, so one instance can serve many calls; no
    /// method changes these fields after construction.
    /// </summary>
    public class ElasticProvider_6 : IElasticProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private Uri _uriAdress;
        private string _certHash;
        /// <summary>
        /// Index name placed at the start of most request paths; GetMaxResultWindow also uses it as
        /// the key of the settings response.
        /// </summary>
        private string _defaultIndex;
        /// <summary>
        /// Lowercased name of the event type, used both as the mapping type in CreateIndex and as
        /// the type segment of the index, search and count paths, so the mapping and those requests
        /// always name the same type.
        /// </summary>
        private string _reportEventDataSerializableName = nameof(ReportEventDataSerializable).ToLower();

        /// <summary>
        /// Null means requests go out without an Authorization header; each method checks it before
        /// setting the header.
        /// </summary>
        private AuthenticationHeaderValue _basicAuth;

        /// <summary>
        /// The HttpClient is chosen here once, so the certificate rule below applies to every
        /// request the instance sends.
        /// </summary>
        public ElasticProvider_6(Uri uriAdress, AuthenticationHeaderValue basicAuth, string certHash, string defaultIndex)
        {
            _uriAdress = uriAdress;
            _certHash = certHash;
            _defaultIndex = defaultIndex;
            _basicAuth = basicAuth;

            // Only a non-blank hash switches to the custom handler; null, empty or whitespace
            // keeps the default certificate validation of HttpClient.
            if (!string.IsNullOrWhiteSpace(_certHash))
            {
                // ClientCertificateOptions.Manual stops the handler from picking a client
                // certificate on its own; the callback decides whether the server certificate is
                // accepted.
                var handler = new WebRequestHandler()
                {
                    ClientCertificateOptions = ClientCertificateOption.Manual,
                    ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                    {
                        // A certificate is accepted when the normal chain check found no errors,
                        // or when its hash string equals the configured hash ignoring case, so a
                        // self-signed server passes when its hash is configured.
                        if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None || certificate.GetCertHashString().ToUpperInvariant() == _certHash.ToUpperInvariant())
                            return true;

                        return false;
                    }
                };

                // The handler lives as long as this client, which is used for all later calls.
                _client = new HttpClient(handler);
            }
            else
            {
                _client = new HttpClient();
            }
        }

        /// <summary>
        /// Shared by all request methods; requests are built fresh per call, so only the handler
        /// settings are shared state.
        /// </summary>
        private readonly HttpClient _client;

        /// <summary>
        /// Sends a HEAD on the index path and blocks on the result; only 200 counts as existing,
        /// and every other status, including 401 or 500, also yields false without throwing.
        /// </summary>
        public bool IndexExists()
        {
            HttpRequestMessage request = new HttpRequestMessage();

            request.Method = HttpMethod.Head;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // Path is only the index name, so the HEAD asks about the whole index and not the
            // document type.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex);

            HttpResponseMessage httpResponseMessage = _client.SendAsync(request).GetAwaiter().GetResult();
            if (httpResponseMessage.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates the index with a PUT and blocks on the response; any status other than 200, such
        /// as the error Elasticsearch returns when the index already exists, ends in the exception
        /// carrying the response body.
        /// </summary>
        public void CreateIndex()
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Put;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // Same path as IndexExists, so a false from that check names exactly the index created
            // here.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex);

            /// Create index with custom settings (normalizer case insensitive) and mappings (keywords are not analyzed and case insensitive)
            var content = new JObject(
                new JProperty("settings", new JObject(new JProperty("analysis", new JObject(new JProperty("normalizer", new JObject(new JProperty("case_normalizer", new JObject(new JProperty("type", "custom"), new JProperty("filter", new JArray("lowercase", "asciifolding")))))))))),
                new JProperty("mappings", new JObject(new JProperty(_reportEventDataSerializableName, new JObject(new JProperty("properties", new JObject(
                    new JProperty("audit_caller_name", new JObject(new JProperty("type", "keyword"), new JProperty("normalizer", "case_normalizer"))),
                    new JProperty("user", new JObject(new JProperty("type", "keyword"), new JProperty("normalizer", "case_normalizer"))),
                    new JProperty("realm", new JObject(new JProperty("type", "keyword"), new JProperty("normalizer", "case_normalizer"))),
                    new JProperty("component_type_name", new JObject(new JProperty("type", "keyword"), new JProperty("normalizer", "case_normalizer"))),
                    new JProperty("component_name", new JObject(new JProperty("type", "keyword"), new JProperty("normalizer", "case_normalizer"))),
                    new JProperty("info", new JObject(new JProperty("type", "keyword"), new JProperty("normalizer", "case_normalizer"))),
                    new JProperty("time", new JObject(new JProperty("type", "date")))))))))
                );

            // The JObject tree is serialized to compact JSON; the mapping key is the lowercased
            // type name, which must match the type segment used by IndexDocumentAsync and
            // SearchAsync.
            var stringContent = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
            request.Content = stringContent;

            HttpResponseMessage httpResponseMessage = _client.SendAsync(request).GetAwaiter().GetResult();
            string resultString = httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult();

            // Only 200 counts as success here; the body is read before the check so it can become
            // the exception message.
            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }
        }

        /// <summary>
        /// Changes index.max_result_window, which bounds from plus size for plain searches; a size
        /// of 20000, for example, is sent as {"index":{"max_result_window":20000}}.
        /// </summary>
        public async Task<bool> SetMaxResultWindow(int size)
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Put;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // The _settings endpoint of the index; no document type is involved.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_settings");

            // Anonymous object whose property names become the JSON keys, so they must stay in
            // snake case as written.
            var content = new
            {
                index = new
                {
                    max_result_window = size
                }
            };

            var stringContent = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
            request.Content = stringContent;


            HttpResponseMessage httpResponseMessage = await _client.SendAsync(request);
            string resultString = await httpResponseMessage.Content.ReadAsStringAsync();

            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }

            // A 200 answer is expected to hold an acknowledged flag; the Response model keeps it
            // nullable so a missing flag can be told apart from false.
            Response response = JsonConvert.DeserializeObject<Response>(resultString);

            // Returns false when Elasticsearch answered but did not acknowledge; a missing flag is
            // treated as an unknown response and thrown instead.
            if (response.Acknowledged.HasValue)
            {
                return response.Acknowledged.Value;
            }
            else
            {
                throw new WELVALIAElasticConnectorRequestException(
                    "Unknown response from elastic while setting MaxResultWindow."
                );
            }
        }

        /// <summary>
        /// Reads the effective max_result_window, asking for defaults so a value is found even when
        /// the setting was never set.
        /// </summary>
        public async Task<int> GetMaxResultWindow()
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Get;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // The filter path limits the answer to the one setting, and include_defaults adds the
            // defaults section that the fallback below reads.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_settings/index.max_result_window?include_defaults=true");

            HttpResponseMessage httpResponseMessage = await _client.SendAsync(request);
            string resultString = await httpResponseMessage.Content.ReadAsStringAsync();

            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }

            // The settings response is keyed by index name, so this lookup depends on
            // _defaultIndex being the real index name and not an alias or pattern.
            // A window that was never set explicitly is reported under "defaults" instead of "settings".
            JToken indexSettings = JsonConvert.DeserializeObject<JObject>(resultString)[_defaultIndex];
            // Settings come back as JSON strings such as "10000", which Convert.ToInt32 parses
            // through the token. If neither section holds the key, the null token is converted to
            // 0.
            return Convert.ToInt32(indexSettings["settings"]?["index"]?["max_result_window"] ?? indexSettings["defaults"]?["index"]?["max_result_window"]);
        }

        /// <summary>
        /// Stores one event as a new document; the POST carries no id, so Elasticsearch generates
        /// one, and the parsed answer is returned.
        /// </summary>
        public async Task<IndexDocumentResponse> IndexDocumentAsync(ReportEventDataSerializable eventData)
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Post;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // Path is index plus type, the same pair the mapping in CreateIndex was created for.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex + "/" + _reportEventDataSerializableName);

            var stringContent = new StringContent(JsonConvert.SerializeObject(eventData), Encoding.UTF8, "application/json");
            request.Content = stringContent;


            HttpResponseMessage httpResponseMessage = await _client.SendAsync(request);
            string resultString = await httpResponseMessage.Content.ReadAsStringAsync();

            // Both 200 and 201 are accepted, since a new document is answered with 201 Created.
            if (httpResponseMessage.StatusCode != HttpStatusCode.OK && httpResponseMessage.StatusCode != HttpStatusCode.Created)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }

            return JsonConvert.DeserializeObject<IndexDocumentResponse>(resultString);
        }

        /// <summary>
        /// Builds a search body whose query matches every document and whose sort array holds one
        /// or two entries picked from the filter; the query part is a match_all here.
        /// </summary>
        public JObject GetSearchRequestWithSort(ReportFilter filter = null)
        {
            // Base query will have sort by time
            var jObject = new JObject(
                new JProperty("query",
                    new JObject(
                        new JProperty("bool",
                            new JObject(
                                new JProperty("must",
                                    new JObject(
                                        new JProperty("match_all", new JObject())
                                    )
                                )
                            )
                        )
                    )
                ),
                new JProperty("sort",
                    new JArray()
                )
            );

            // With no filter or no sort field the result is sorted newest first by time.
            if (filter == null || string.IsNullOrEmpty(filter.SortField))
            {
                // Only add default sort when no sort order was selected from published DataTable
                (jObject["sort"] as JArray).Add(new JObject(new JProperty("time", "desc")));

                return jObject;
            }

            // Only the exact string "ASCENDING" gives ascending order; null, "ascending" or any
            // other value gives descending.
            string order = filter.SortOrder == "ASCENDING" ? "asc" : "desc";

            // Maps the column names of the table to index fields; an unknown name falls back to
            // sorting by time in the chosen order.
            switch (filter.SortField)
            {
                case "datetime":
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("time", order)));
                    break;
                // eventType is not in the explicit mapping, so the sort uses the keyword sub-field
                // that default dynamic mapping adds to string fields.
                case "event":
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("eventType.keyword", order)));
                    break;
                case "caller":
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("audit_caller_name", order)));
                    break;
                // Same reason as event: audit_entry_type is mapped dynamically, so its keyword
                // sub-field is sorted.
                case "result":
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("audit_entry_type.keyword", order)));
                    break;
                // Sorts by user, then by realm for equal users; missing values go last whatever
                // the order, so empty rows stay at the end in both directions.
                case "user":
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("user", new JObject(new JProperty("order", order), new JProperty("missing", "_last")))));
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("realm", new JObject(new JProperty("order", order), new JProperty("missing", "_last")))));
                    break;
                case "component":
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("component_type_name", new JObject(new JProperty("order", order), new JProperty("missing", "_last")))));
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("component_name", new JObject(new JProperty("order", order), new JProperty("missing", "_last")))));
                    break;
                case "info":
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("info", order)));
                    break;

                // Any other sort field, including "datetime" spelled differently, sorts by time
                // rather than failing.
                default:
                    (jObject["sort"] as JArray).Add(new JObject(new JProperty("time", order)));
                    break;
            }

            return jObject;
        }

        /// <summary>
        /// Builds a bool query whose must array gets one clause per filled filter field; clauses
        /// are ANDed, and with no filter or no filled field the empty must matches every document.
        /// </summary>
        public JObject GetFilterQuery(ReportFilter filter = null)
        {
            // The result starts with "bool" and not "query", so a caller places it under a query
            // key when building a search body.
            var jObject = new JObject(
                new JProperty("bool",
                                new JObject(
                                    new JProperty("must",
                                        new JArray()
                                    )
                                )
                            )
                    );


            // A null filter returns the bare bool with an empty must.
            if (filter != null)
            {
                // An empty Types list adds no clause, so it means no type restriction rather than
                // matching nothing.
                if (filter.Types != null && filter.Types.Any())
                {
                    var shouldArray = new JArray();

                    // Each type becomes a phrase match on eventType inside a should list with
                    // minimum_should_match 1, so types are ORed with each other and ANDed with the
                    // other filters.
                    foreach (string filterType in filter.Types)
                    {
                        shouldArray.Add(
                                new JObject(
                                    new JProperty("match_phrase",
                                        new JObject(
                                            new JProperty("eventType", filterType)
                                        )
                                    )
                                )
                        );
                    }

                    (jObject["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("bool",
                                new JObject(
                                    new JProperty("should",
                                        shouldArray
                                    ),
                                    new JProperty("minimum_should_match", 1)
                                )
                            )
                        )
                    );
                }

                // Add time-from if requested
                if (filter.TimeFrom.HasValue)
                {
                    (jObject["bool"]["must"] as JArray).Add(
                                    new JObject(
                                        new JProperty("range",
                                            new JObject(
                                                new JProperty("time",
                                                    new JObject(
                                                        new JProperty("gte", filter.TimeFrom.Value)
                                                    )
                                                )
                                            )
                                        )
                                    )
                                );
                }

                // Add time-to if requested
                if (filter.TimeTo.HasValue)
                {
                    (jObject["bool"]["must"] as JArray).Add(
                                    new JObject(
                                        new JProperty("range",
                                            new JObject(
                                                new JProperty("time",
                                                    new JObject(
                                                        new JProperty("lte", filter.TimeTo.Value)
                                                    )
                                                )
                                            )
                                        )
                                    )
                                );
                }

                // User is a contains search: the escaped value is wrapped in wildcards, so "a-b"
                // becomes "*a\-b*" and matches any user holding that text.
                if (!string.IsNullOrWhiteSpace(filter.User))
                {
                    (jObject["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("query_string",
                                new JObject(
                                    new JProperty("fields",
                                        new JArray("user")
                                    ),
                                    new JProperty("query",
                                        $"*{EscapeStringForElasticsearch(filter.User)}*"
                                    ),
                                    new JProperty("minimum_should_match", 1)
                                )
                            )
                        )
                    );
                }

                // Realm is matched as a phrase on the keyword field with dashes and spaces left
                // unescaped, so the value must equal the stored realm after normalization.
                if (!string.IsNullOrWhiteSpace(filter.Realm))
                {
                    (jObject["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("match_phrase",
                                new JObject(
                                    new JProperty("realm",
                                        EscapeStringForElasticsearch(filter.Realm, false)
                                    )
                                )
                            )
                        )
                    );
                }

                // Component text may match either the component name or its type name, and one
                // matching field is enough.
                if (!string.IsNullOrWhiteSpace(filter.Component))
                {
                    (jObject["bool"]["must"] as JArray).Add(
                       new JObject(
                            new JProperty("query_string",
                                new JObject(
                                new JProperty("fields",
                                    new JArray("component_name", "component_type_name")
                                ),
                                new JProperty("query",
                                    $"*{EscapeStringForElasticsearch(filter.Component)}*"
                                ),
                                new JProperty("minimum_should_match", 1)
                                )
                            )
                        )
                    );
                }

                if (!string.IsNullOrWhiteSpace(filter.Info))
                {
                    (jObject["bool"]["must"] as JArray).Add(
                        new JObject(
                            new JProperty("query_string",
                                new JObject(
                                    new JProperty("fields",
                                        new JArray("info")
                                    ),
                                    new JProperty("query",
                                        $"*{EscapeStringForElasticsearch(filter.Info)}*"
                                    ),
                                    new JProperty("minimum_should_match", 1)
                                )
                            )
                        )
                    );
                }

                // Caller text is looked for in both the caller name and the caller sid with the
                // same wildcard pattern.
                if (!string.IsNullOrWhiteSpace(filter.Caller))
                {
                    (jObject["bool"]["must"] as JArray).Add(
                                       new JObject(
                                            new JProperty("query_string",
                                                new JObject(
                                                new JProperty("fields",
                                                    new JArray("audit_caller_name", "audit_caller_sid")
                                                ),
                                                new JProperty("query",
                                                    $"*{EscapeStringForElasticsearch(filter.Caller)}*"
                                                ),
                                                new JProperty("minimum_should_match", 1)
                                                )
                                            )
                                        )
                                    );
                }

                // Result is a phrase match on audit_entry_type using the default escaping, dashes
                // included.
                if (!string.IsNullOrWhiteSpace(filter.Result))
                {
                    (jObject["bool"]["must"] as JArray).Add(
                                        new JObject(
                                            new JProperty("match_phrase",
                                                new JObject(
                                                    new JProperty("audit_entry_type", 
                                                        EscapeStringForElasticsearch(filter.Result)
                                                    )
                                                )
                                            )
                                        )
                    );
                }
            }

            // The time clauses are added as two separate range entries, both inclusive, so a
            // TimeFrom equal to TimeTo still matches events at that exact instant.
            return jObject;
        }

        /// <summary>
        /// Runs a search against the type path; with a scroll time the request opens a scroll
        /// context that ScrollAsync can continue.
        /// </summary>
        public async Task<SearchResponse<T>> SearchAsync<T>(JObject requestContextJson, string scrollTime = null)
        {            
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Post;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // The scroll time is appended as it is, such as "1m"; a null or empty value gives a
            // plain search with no scroll context.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex + "/" + _reportEventDataSerializableName + "/_search" + (string.IsNullOrEmpty(scrollTime) ? "" : "?scroll=" + scrollTime));

            var stringContent = new StringContent(JsonConvert.SerializeObject(requestContextJson), Encoding.UTF8, "application/json");
            request.Content = stringContent;

            HttpResponseMessage httpResponseMessage = await _client.SendAsync(request);
            string resultString = await httpResponseMessage.Content.ReadAsStringAsync();

            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }

            // Only 200 is accepted above; the body is then parsed into the generic response for
            // the caller's document type.
            return JsonConvert.DeserializeObject<SearchResponse<T>>(resultString);
        }

        /// <summary>
        /// Continues a scroll with its id, and the scroll time keeps the context alive for the next
        /// call.
        /// </summary>
        public async Task<SearchResponse<T>> ScrollAsync<T>(string scrollId, string scrollTime)
        {
            JObject requestJson = new JObject(
                new JProperty("scroll", scrollTime),
                new JProperty("scroll_id", scrollId)
            );

            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Post;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // The leading slash makes this path resolve from the host root, so any path on the
            // base address is dropped for this call only.
            request.RequestUri = new Uri(_uriAdress, "/_search/scroll");

            var stringContent = new StringContent(JsonConvert.SerializeObject(requestJson), Encoding.UTF8, "application/json");
            request.Content = stringContent;

            HttpResponseMessage httpResponseMessage = await _client.SendAsync(request);
            string resultString = await httpResponseMessage.Content.ReadAsStringAsync();

            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }

            return JsonConvert.DeserializeObject<SearchResponse<T>>(resultString);
        }

        /// <summary>
        /// GET on the count endpoint with no body counts every document of the type.
        /// </summary>
        public async Task<CountResponse> CountAsync()
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Get;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // Index plus type, so documents of other types in the same index are not counted.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex + "/" + _reportEventDataSerializableName + "/_count/");

            HttpResponseMessage httpResponseMessage = await _client.SendAsync(request);
            string resultString = await httpResponseMessage.Content.ReadAsStringAsync();

            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }

            return JsonConvert.DeserializeObject<CountResponse>(resultString);
        }

        /// <summary>
        /// Builds a delete-by-query body for documents with time up to the given instant; lte makes
        /// the bound inclusive, so an event stamped exactly at that time is also selected.
        /// </summary>
        public JObject GetDeleteQuery(DateTime lessThenDateTime)
        {
            return new JObject(
                new JProperty("query",
                    new JObject(
                        new JProperty("range",
                            new JObject(
                                new JProperty("time",
                                    new JObject(
                                        new JProperty("lte", lessThenDateTime)
                                    )
                                )
                            )
                        )
                    )
                )
            );
        }

        /// <summary>
        /// Sends the given query to the delete-by-query endpoint and returns the parsed summary;
        /// only 200 is accepted.
        /// </summary>
        public async Task<DeleteResponse> DeleteByQueryAsync(JObject requestContextJson)
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.Method = HttpMethod.Post;

            if (_basicAuth != null)
            {
                request.Headers.Authorization = _basicAuth;
            }
            // Unlike the search and count paths this one has no type segment, so the query runs
            // over the whole index.
            request.RequestUri = new Uri(_uriAdress, _defaultIndex + "/_delete_by_query/");

            var stringContent = new StringContent(JsonConvert.SerializeObject(requestContextJson), Encoding.UTF8, "application/json");
            request.Content = stringContent;


            HttpResponseMessage httpResponseMessage = await _client.SendAsync(request);
            string resultString = await httpResponseMessage.Content.ReadAsStringAsync();

            if (httpResponseMessage.StatusCode != HttpStatusCode.OK)
            {
                throw new WELVALIAElasticConnectorRequestException(
                    resultString
                );
            }

            return JsonConvert.DeserializeObject<DeleteResponse>(resultString);
        }

        /// <summary>
        /// Escaptes input for calling of various Elastic queries.
        /// See https://www.elastic.co/guide/en/elasticsearch/reference/current/query-dsl-query-string-query.html#_reserved_characters.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="escapeDash"></param>
        /// <returns></returns>
        private static string EscapeStringForElasticsearch(string input, bool escapeDash = true)
        {
            // Null, empty and whitespace-only input comes back unchanged, so callers that skip
            // blank values never reach the escaping below.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            // Strip < and > because they break elastic queries
            input = input.Replace("<", string.Empty);
            // Angle brackets are removed rather than escaped, so "a<b>" is searched as "ab".
            input = input.Replace(">", string.Empty);

            // Escape existing backslashes
            input = input.Replace(@"\", @"\\");

            // Backslashes were doubled before this loop on purpose: doing it after would also
            // double the backslashes the loop adds, turning "\(" into "\\(".
            StringBuilder escaped = new StringBuilder();
            foreach (char character in input)
            {
                // Escape following characters with "\"
                switch (character)
                {
                    case '+':
                    case '&':
                    case '|':
                    case '!':
                    case '(':
                    case ')':
                    case '{':
                    case '}':
                    case '[':
                    case ']':
                    // Each reserved character gets one backslash in front. For example, "(x)"
                    // becomes "\(x\)".
                    case '^':
                    case '"':
                    case '~':
                    case '=':
                    case '?':
                    case ':':
                    case '/':
                    case '*':
                        // For example "a:b*" becomes "a\:b\*", so query_string reads the colon and
                        // star as text.
                        escaped.Append(@"\" + character);
                        break;
                    // The dash is escaped only for query_string callers; the realm call passes
                    // false so its keyword value keeps the plain dash.
                    case '-':
                        if (escapeDash)
                        {
                            escaped.Append(@"\" + character);
                        }
                        else
                        {
                            escaped.Append(character);
                        }
                        break;
                    // Any other character is copied, with whitespace first getting a backslash
                    // when escapeDash is true, so "x y" becomes "x\ y".
                    default:
                        // Whitespace follows the dash rule: the realm filter is a match_phrase on
                        // a keyword, where a backslash would stay in the value.
                        if (escapeDash && char.IsWhiteSpace(character))
                        {
                            escaped.Append(@"\");
                        }
                        escaped.Append(character);
                        break;
                }
            }

            // Worked through: input "a\b (c)" with escapeDash true gives "a\\b\ \(c\)".
            return escaped.ToString();
        }
    }
}
