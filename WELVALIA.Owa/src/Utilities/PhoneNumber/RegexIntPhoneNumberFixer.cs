/*
 * Checks and repairs international numbers written with a plus. EvaluateNumber and FixNumber both
 * remove every match of SpacingRegex first, then classify the result: anything other than digits
 * with an optional leading plus and a nonzero first digit is BadlyFormed, digits without a plus
 * are Suspicious, and a leading plus is ProbablyValid. FixNumber adds a plus to a Suspicious
 * number, returns a ProbablyValid one as cleaned, and returns null otherwise.
 */
using System.Text.RegularExpressions;

namespace WELVALIA.Utilities.PhoneNumber
{
    public class RegexIntPhoneNumberFixer : IPhoneNumberFixer, IPhoneNumberChecker
    {
        private static readonly Regex SpacingRegex =
            new Regex("[\\s-\\(\\)]", RegexOptions.Singleline | RegexOptions.Compiled);

        private static readonly Regex IntDigitsRegex =
            new Regex("^\\+?[1-9]\\d+$", RegexOptions.Singleline | RegexOptions.Compiled);

        public string ExampleNumber
        {
            get { return "+22 (609) 123-4567"; }
        }

        public PhoneNumberStatus EvaluateNumber(string numberString)
        {
            var cleanNumber = CleanNumber(numberString);
            return EvaluateCleanNumber(cleanNumber);
        }

        /// <summary>
        /// Example: a cleaned 4930123456 is Suspicious and comes back as +4930123456.
        /// </summary>
        public string FixNumber(string numberString)
        {
            var cleanNumber = CleanNumber(numberString);
            var status = EvaluateCleanNumber(cleanNumber);

            switch (status)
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
            // make sure it has only digits and a leading plus
            if (!IntDigitsRegex.IsMatch(cleanNumber))
            {
                return PhoneNumberStatus.BadlyFormed;
            }

            
            // make sure it has a leading plus
            if (!cleanNumber.StartsWith("+"))
            {
                return PhoneNumberStatus.Suspicious;
            }
            return PhoneNumberStatus.ProbablyValid;
            
        }

        private string CleanNumber(string numberString)
        {
            var retVal = SpacingRegex.Replace(numberString, string.Empty);
            return retVal;
        }
    }
}
