/*
 * Rewrites the text of a resource before it is sent. The whole stream is read, each placeholder
 * key is replaced with its value, and the result is returned as a new in-memory stream. Caching is
 * off because the output depends on values built for the request.
 */
using System.Collections.Generic;
using WELVALIA.IISFilter.Assets.Mappers;
using WELVALIA.WebUtilities.Assets;
using System.Text;
using System.IO;

namespace WELVALIA.IISFilter.Assets.Handlers
{
    abstract class AssetHandler_Replacement : AssetHandler
    {
        protected abstract Dictionary<string, string> GetReplacements();

        public AssetHandler_Replacement(IResourceManager resourceManager, IAssetMapper assetMapper) : base(resourceManager, assetMapper)
        {
        }

        protected override bool Caching
        {
            get { return false; }
        }

        public override Stream ProcessStream(Stream inStream)
        {
            var replacements = GetReplacements();

            // The input length is only the initial capacity, capped at int.MaxValue. The stream
            // grows when replacements make the text longer.
            var response = new MemoryStream(inStream.Length > int.MaxValue ? int.MaxValue : (int)inStream.Length);
            {
                using (var reader = new StreamReader(inStream))
                {
                    // The writer is not disposed, so the MemoryStream it wraps stays open for the
                    // caller to read.
                    var writer = new StreamWriter(response) { AutoFlush = false };

                    var sb = new StringBuilder(reader.ReadToEnd());
                    foreach (var kv in replacements)
                    {
                        // Keys are applied in dictionary order, so a value containing a later key
                        // would itself be replaced.
                        sb.Replace(kv.Key, kv.Value);
                    }

                    writer.Write(sb.ToString());
                    writer.Flush();
                    // Rewinding is required because the caller copies from the current position,
                    // which is at the end after writing.
                    response.Seek(0, SeekOrigin.Begin);
                }
            }

            return response;
        }
    }
}
