/*
 * Default search body: a bool query with match_all under must, an empty filter, an ascending sort
 * entry, and from and size of 10. The query class writes its property as "bool".
 */
namespace WELVALIA.Core.Reporting.ElasticConnector.Models
{
    public class SearchRequestBody
    {
        public query query = new query() { boolProperty = new { must = new { match_all = new {} }, filter = new {} }};
        public object[] sort = new object[] { new { order="asc" } };
        public int from = 10;
        public int size = 10;
    }

    public class query
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "bool")]
        public object boolProperty { get; set; }
    }
}
