using System.Collections.Generic;
using NLog;

namespace WELVALIA.Utilities.Command
{
    /// <summary>
    /// Records which attribute keys a template asks for and returns empty strings, so the template
    /// can be filled without real data.
    /// </summary>
    public class AdAttributesProvider_CollectingOnly : IAdAttributesProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private List<string> collected = new List<string>();

        public string GetValueOrNull(string key)
        {
            Logger.Trace("Collecting attribute: {0}", key);

            // Keeps each key once, in first-use order.
            if (!collected.Contains(key))
            {
                collected.Add(key);
            }

            return "";
        }

        public List<string> GetCollected()
        {
            return collected;
        }
    }
}
