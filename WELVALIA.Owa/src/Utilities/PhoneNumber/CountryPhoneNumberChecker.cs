/*
 * Judges a phone number against the PhoneNumbers library rules for one region, taken from the
 * current region unless one is given. EvaluateNumber first requires digits with an optional
 * leading plus, then parses with that region as default and accepts only a string equal to the
 * parsed country code and national number joined, with or without a plus.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using PhoneNumbers;

namespace WELVALIA.Utilities.PhoneNumber
{
    public class CountryPhoneNumberChecker : IPhoneNumberChecker
    {
        private readonly PhoneNumberUtil _checker = PhoneNumberUtil.GetInstance();

        /// <summary>
        /// RegionInfo.CurrentRegion follows the current culture, so the default region can differ
        /// between machines.
        /// </summary>
        public CountryPhoneNumberChecker()
            : this(RegionInfo.CurrentRegion.TwoLetterISORegionName)
        {
        }
        public CountryPhoneNumberChecker(string twoLetterIsoRegionName)
        {
            CountryIsoRegion = twoLetterIsoRegionName;
        }

        public string CountryIsoRegion { get; private set; }

        /// <summary>
        /// Country code and national number joined without a plus, e.g. country code 1 and national
        /// number 2015550123 give 12015550123.
        /// </summary>
        public string ExampleNumber
        {
            get
            {
                var phoneNumber = _checker.GetExampleNumber(CountryIsoRegion);
                return phoneNumber.CountryCode.ToString() + phoneNumber.NationalNumber.ToString();
            }
        }

        /// <summary>
        /// An optional plus, a first digit from 1 to 9 and at least one more digit; spaces, dashes
        /// and a leading zero fail.
        /// </summary>
        private static readonly Regex BareMinimumRegex = new Regex("^\\+?[1-9]\\d+$",
                                                                    RegexOptions.Singleline | RegexOptions.Compiled);
        public PhoneNumberStatus EvaluateNumber(string numberString)
        {
            if (!BareMinimumRegex.IsMatch(numberString))
            {
                return PhoneNumberStatus.BadlyFormed;
            }

            PhoneNumbers.PhoneNumber parsedNumber;
            try
            {
                parsedNumber = _checker.Parse(numberString, CountryIsoRegion);
            }
            catch (NumberParseException)
            {
                // Digits the library cannot parse for the region count as Suspicious, not
                // BadlyFormed.
                return PhoneNumberStatus.Suspicious;
            }
            // see if they are the same
            var country = parsedNumber.CountryCode.ToString();
            var national = parsedNumber.NationalNumber.ToString();
            var numberInDefaultRegion = country + national;
            // Example with region US: 2015550123 parses to country 1 and national 2015550123,
            // rebuilt as 12015550123, which differs from the input, so it is Suspicious;
            // +12015550123 matches and is ProbablyValid.
            if (numberString.Equals(numberInDefaultRegion) || numberString.Equals("+" + numberInDefaultRegion))
            {
                return PhoneNumberStatus.ProbablyValid;
            }

            // they don't, so not the preferred way.
            return PhoneNumberStatus.Suspicious;
        }
    }
}
