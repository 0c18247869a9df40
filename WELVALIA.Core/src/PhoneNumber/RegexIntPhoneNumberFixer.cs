/*
 * Checks and normalises international numbers by pattern alone. After cleaning, digits with a
 * leading plus are Valid, digits without it are Unrecognized, and anything else is Invalid.
 * FixNumber turns these three outcomes into the number unchanged, the number with a plus added, or
 * null.
 */
using System.Text.RegularExpressions;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.PhoneNumber
{
    public class RegexIntPhoneNumberFixer : IPhoneNumberFixer, IPhoneNumberChecker
    {
        /// <example>+22 (609) 123-4567</example>
        public string ExampleNumber { get { return "+22 (609) 123-4567"; } }
        
        /// <summary>
        /// Optional plus, a nonzero first digit and at least two digits in total.
        /// </summary>
        private static readonly Regex IntDigitsRegex = new Regex(@"^\+?[1-9]\d+$", RegexOptions.Compiled | RegexOptions.Singleline);

        public PhoneNumberResult EvaluateNumber(string numberString) {
            string cleanNumber = PhoneNumberCleaning.CleanNumber(numberString);
            PhoneNumberResult result = new PhoneNumberResult();
            // Only Status is filled; Country, Example and CheckedNumber stay at their defaults.
            result.Status = EvaluateCleanNumber(cleanNumber);
            return result;
        }

        /// <example>+22-90-123456-789</example>
        public string FixNumber(string numberString) {
            string cleanNumber = PhoneNumberCleaning.CleanNumber(numberString);
            PhoneNumberStatus status = EvaluateCleanNumber(cleanNumber);
            string resultNumber = null;
            switch (status)
            {
                case PhoneNumberStatus.Unrecognized:
                    // Digits without a plus are assumed international, so "31612345678" becomes
                    // "+31612345678".
                    resultNumber = "+"+cleanNumber;
                    break;
                case PhoneNumberStatus.Valid:
                    resultNumber = cleanNumber;
                    break;
            }
            // Any result longer than 30 characters, counting the plus, is discarded. Invalid input
            // is also null because the switch leaves it unset.
            if(resultNumber != null && resultNumber.Length > 30)
            {
                resultNumber = null;
            }
            return resultNumber;
        }
        
        /// <summary> Returns result for already cleaned number </summary>
        private PhoneNumberStatus EvaluateCleanNumber(string cleanNumber) {
            if (!IntDigitsRegex.IsMatch(cleanNumber)) return PhoneNumberStatus.Invalid;
            // The pattern test runs first, so input with stray characters is Invalid rather than
            // Unrecognized.
            if (!cleanNumber.StartsWith("+")) return PhoneNumberStatus.Unrecognized;
            return PhoneNumberStatus.Valid;
        }

    }
}
