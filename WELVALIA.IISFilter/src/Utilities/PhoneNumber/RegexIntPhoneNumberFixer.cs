/*
 * Cleans phone numbers by deleting every SpacingRegex match, then judges the result. Digits
 * starting with 1-9 are probably valid when they carry a leading plus and suspicious without one;
 * anything else is badly formed. FixNumber turns that verdict into a result: the clean number, the
 * clean number with a plus added, or null.
 */
using System.Text.RegularExpressions;

namespace WELVALIA.Utilities.PhoneNumber
{
    public class RegexIntPhoneNumberFixer : IPhoneNumberFixer, IPhoneNumberChecker
    {
        private static readonly Regex SpacingRegex = new Regex(@"[\s-\(\)]", RegexOptions.Compiled | RegexOptions.Singleline);
        private static readonly Regex IntDigitsRegex = new Regex(@"^\+?[1-9]\d+$", RegexOptions.Compiled | RegexOptions.Singleline);

        public string ExampleNumber
        {
            get { return "+22 (609) 123-4567"; }
        }

        public PhoneNumberStatus EvaluateNumber(string numberString)
        {
            var cleanNumber = CleanNumber(numberString);
            return EvaluateCleanNumber(cleanNumber);
        }

        public string FixNumber(string numberString)
        {
            var cleanNumber = CleanNumber(numberString);
            // For example, a clean 15551234567 has no plus, so it is judged suspicious and comes
            // back as +15551234567. Badly formed input gives null.
            switch (EvaluateCleanNumber(cleanNumber))
            {
                case PhoneNumberStatus.Suspicious:
                    return "+" + cleanNumber;
                case PhoneNumberStatus.ProbablyValid:
                    return cleanNumber;
                default:
                    return null;
            }
        }

        private PhoneNumberStatus EvaluateCleanNumber(string cleanNumber)
        {
            if (!IntDigitsRegex.IsMatch(cleanNumber))
            {
                return PhoneNumberStatus.BadlyFormed;
            }
            else if (!cleanNumber.StartsWith("+"))
            {
                return PhoneNumberStatus.Suspicious;
            }

            return PhoneNumberStatus.ProbablyValid;
        }

        private string CleanNumber(string numberString)
        {
            return SpacingRegex.Replace(numberString, string.Empty);
        }
    }
}
