/*
 * Parses a login-UI request once: its "method" string and the items of its optional "parameters"
 * array. GetParam finds a parameter by its "name" field and converts its "value" to the requested
 * type.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.ExternalComponentCommon
{
    public class ParamsFromUi
    {
        private string method;

        private IList<JToken> parameters;

        public ParamsFromUi(string requestJson)
        {
            JObject request = JObject.Parse(requestJson);

            this.method = request["method"].ToObject<string>();

            if (request["parameters"] != null)
            {
                this.parameters = request["parameters"].Children().ToList();
            }
            else
            {
                this.parameters = new List<JToken>();
            }
        }

        public string GetMethod()
        {
            return this.method;
        }

        public T GetParam<T>(string name, T defaultValue)
        {
            foreach (JToken param in this.parameters)
            {
                // Linear scan where the first item with a matching name wins and later duplicates
                // are ignored. If no item matches, defaultValue is returned.
                if (param["name"].ToObject<string>() == name)
                {
                    return param["value"].ToObject<T>();
                }
            }

            return defaultValue;
        }
    }
}
