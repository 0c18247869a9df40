/*
 * Strips spacing and separator characters from raw phone number input before it is
 * pattern-checked.
 */
using System;
using System.Text.RegularExpressions;

namespace WELVALIA.Core.PhoneNumber
{
    /// <summary>
    /// Removes spacing and separator characters from phone numbers.
    /// </summary>
    internal static class PhoneNumberCleaning
    {
        #region Cleaning

        /// <summary>
        /// Drops whitespace, brackets, commas, dots, slashes and underscores, e.g. "+1 (609)
        /// 123.4567" becomes "+16091234567".
        /// </summary>
        private static readonly Regex SpacingRegex = new Regex(@"[\s-\(\),\.\/\[\]_]", RegexOptions.Compiled | RegexOptions.Singleline);

        internal static string CleanNumber(string numberString)
        {
            return SpacingRegex.Replace(numberString, String.Empty);
        }
        #endregion
    }

}
