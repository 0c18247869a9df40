/*
 * Contract for an Elasticsearch-backed report store: index setup, result window size, document
 * indexing, search with optional scrolling, count and delete-by-query. Query builders return
 * JObject bodies that the caller passes on to SearchAsync or DeleteByQueryAsync. The service
 * variant adds ping and version lookup.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Core.Reporting.ElasticConnector.Models;
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WELVALIA.Core.Reporting.ElasticConnector
{
    public interface IElasticProvider
    {
        bool IndexExists();
        void CreateIndex();
        Task<bool> SetMaxResultWindow(int size);
        Task<int> GetMaxResultWindow();

        Task<IndexDocumentResponse> IndexDocumentAsync(ReportEventDataSerializable eventData);

        JObject GetSearchRequestWithSort(ReportFilter filter = null);
        JObject GetFilterQuery(ReportFilter filter = null);

        /// <summary>
        /// Giving a scrollTime starts an Elasticsearch scroll, which ScrollAsync continues using
        /// its scroll id.
        /// </summary>
        Task<SearchResponse<T>> SearchAsync<T>(JObject requestContextJson, string scrollTime = null);

        Task<SearchResponse<T>> ScrollAsync<T>(string scrollId, string scrollTime);

        Task<CountResponse> CountAsync();

        JObject GetDeleteQuery(DateTime lessThenDateTime);

        Task<DeleteResponse> DeleteByQueryAsync(JObject requestContextJson);
    }

    public interface IElasticService : IElasticProvider
    {
        void Ping();
        System.Version GetVersion();
    }
}
