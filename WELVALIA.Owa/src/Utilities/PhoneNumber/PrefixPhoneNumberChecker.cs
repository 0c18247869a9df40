/*
 * Classifies a phone number only by whether it begins with a fixed prefix, with or without a plus,
 * after the same digits-only pattern check the country checker uses.
 */
using System.Text.RegularExpressions;

namespace WELVALIA.Utilities.PhoneNumber
{
    public class PrefixPhoneNumberChecker : IPhoneNumberChecker
    {
        private readonly string _prefix;

        public PrefixPhoneNumberChecker(string prefix)
        {
            _prefix = prefix;
        }

        public string ExampleNumber
        {
            // The prefix followed by eight zeros, e.g. prefix 31 gives 3100000000.
            get { return _prefix + "00000000"; }
        }

        private static readonly Regex BareMinimumRegex = new Regex("^\\+?[1-9]\\d+$",
                                                                    RegexOptions.Singleline | RegexOptions.Compiled);
        public PhoneNumberStatus EvaluateNumber(string numberString)
        {
            // Example with prefix 31: 31612345678 and +31612345678 are ProbablyValid, 44612345678
            // is Suspicious, and 0612345678 fails the nonzero first digit and is BadlyFormed.
            if (!BareMinimumRegex.IsMatch(numberString))
            {
                return PhoneNumberStatus.BadlyFormed;
            }

            // see if they are the same
            if (numberString.StartsWith(_prefix) || numberString.StartsWith("+" + _prefix))
            {
                return PhoneNumberStatus.ProbablyValid;
            }

            // they don't, so not the preferred way.
            return PhoneNumberStatus.Suspicious;
        }
    }
}
