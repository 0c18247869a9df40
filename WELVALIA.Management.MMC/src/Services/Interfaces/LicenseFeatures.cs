/*
 * Lists license feature identifiers; All builds a new list on each read, so callers may change it
 * freely.
 */
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces
{
    public class LicenseFeatures
    {
        public const string ALRILIXCustom = "LIC_MODEL_1";

        public static List<string> All => new List<string>
        {
            ALRILIXCustom
        };
    }
}
