/*
 * Checks phone numbers only by a configured prefix. After the same format test (digits with an
 * optional plus), a number that starts with the prefix, with or without a leading plus, is
 * probably valid, and any other is suspicious.
 */
using System.Text.RegularExpressions;

namespace WELVALIA.Utilities.PhoneNumber
{
    public class PrefixPhoneNumberChecker : IPhoneNumberChecker
    {
        private readonly string _prefix;

        private static readonly Regex BareMinimumRegex = new Regex(@"^\+?[1-9]\d+$", RegexOptions.Compiled | RegexOptions.Singleline);

        public string ExampleNumber
        {
            // The prefix followed by eight zeros; for example, prefix 44 gives 4400000000.
            get { return _prefix + "00000000"; }
        }

        public PrefixPhoneNumberChecker(string prefix)
        {
            _prefix = prefix;
        }

        public PhoneNumberStatus EvaluateNumber(string numberString)
        {
            // we must at least parse it
            if (!BareMinimumRegex.IsMatch(numberString))
            {
                return PhoneNumberStatus.BadlyFormed;
            }

            // when it has right country prefix or with plus
            if (numberString.StartsWith(_prefix) || numberString.StartsWith("+" + _prefix))
            {
                return PhoneNumberStatus.ProbablyValid;
            }

            return PhoneNumberStatus.Suspicious;
        }
    }
}
