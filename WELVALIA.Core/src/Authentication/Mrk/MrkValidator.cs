/*
 * Accepts an MRK when it equals the one regenerated from the same data, ignoring dashes and letter
 * case, so abcd-efgh matches ABCD-EFGH.
 */
using System;

namespace WELVALIA.Core.Authentication.Mrk
{
    public class MrkValidator
    {
        public static bool Validate(MrkGeneratorData mrkData, string mrk)
        {
            return String.Equals(RemoveDashes(MrkGenerator.Generate(mrkData)), RemoveDashes(mrk), StringComparison.OrdinalIgnoreCase);
        }

        private static string RemoveDashes(string mrk)
        {
            return mrk.Replace("-", "");
        }
    }
}
