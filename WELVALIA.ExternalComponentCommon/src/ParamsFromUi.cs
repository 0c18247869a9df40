/*
 * Parses a request such as {"method":"x","parameters":[{"name":"a","value":1}]} once in the
 * constructor and keeps the method name and the parameter entries for lookup by name.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Collections.Generic;

namespace WELVALIA.ExternalComponentCommon
{
    public class ParamsFromUi
    {
        string method;
        IList<JToken> parameters;
        public ParamsFromUi(string requestJson)
        {
            JObject reqJObj = JObject.Parse(requestJson);
            method = reqJObj["method"].ToObject<string>();
            JToken parametersJToken = reqJObj["parameters"];
            // Without a "parameters" key the list is empty, so every GetParam call returns its
            // default.
            if (parametersJToken != null)
            {
                parameters = parametersJToken.Children().ToList();
            } else {
                parameters = new List<JToken>();
            }
        }

        public string GetMethod() {
            return method;
        }

        /// <summary>
        /// Scans in order, so for duplicate names the first entry wins; an absent name returns
        /// defaultValue.
        /// </summary>
        public T GetParam<T>(string name, T defaultValue) {
            foreach (JToken parameter in parameters) {
                if (parameter["name"].ToObject<string>() == name) {
                    return parameter["value"].ToObject<T>();
                }
            }
            return defaultValue;
        }
    }
}
