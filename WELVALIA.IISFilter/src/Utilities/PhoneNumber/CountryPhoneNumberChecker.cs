/*
 * Judges phone numbers against one country using libphonenumber. Text that is not digits with an
 * optional leading plus is badly formed, and text the library cannot parse is suspicious. A number
 * counts as probably valid only when the input equals its country code followed by its national
 * number, with or without a plus.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using PhoneNumbers;

namespace WELVALIA.Utilities.PhoneNumber
{
    public class CountryPhoneNumberChecker : IPhoneNumberChecker
    {
        /// <summary>
        /// Defaults to the two-letter code of the process's current region.
        /// </summary>
        public CountryPhoneNumberChecker() : this(RegionInfo.CurrentRegion.TwoLetterISORegionName)
        {
        }

        public string CountryIsoRegion { get; private set; }

        private readonly PhoneNumberUtil _checker = PhoneNumberUtil.GetInstance();

        public string ExampleNumber
        {
            get
            {
                var example = _checker.GetExampleNumber(CountryIsoRegion);
                if (example == null)
                {
                    return null;
                }
                // Country code and national number are run together without a plus.
                return example.CountryCode.ToString() + example.NationalNumber;
            }
        }

        public CountryPhoneNumberChecker(string twoLetterIsoRegionName)
        {
            CountryIsoRegion = twoLetterIsoRegionName;
        }
        
        private static readonly Regex BareMinimumRegex = new Regex(@"^\+?[1-9]\d+$", RegexOptions.Compiled | RegexOptions.Singleline);

        public PhoneNumberStatus EvaluateNumber(string numberString)
        {
            // we must at least parse it
            if (!BareMinimumRegex.IsMatch(numberString))
            {
                return PhoneNumberStatus.BadlyFormed;
            }

            PhoneNumbers.PhoneNumber phoneNumber;
            try
            {
                phoneNumber = _checker.Parse(numberString, CountryIsoRegion);
            }
            catch (NumberParseException)
            {
                return PhoneNumberStatus.Suspicious;
            }

            // when it has right country prefix or with plus
            var normReference = phoneNumber.CountryCode + phoneNumber.NationalNumber.ToString();
            // For example, +15551234567 parses to country code 1 and national number 5551234567,
            // giving the reference 15551234567, which matches the input once the plus is added.
            if (numberString.Equals(normReference) || numberString.Equals("+" + normReference))
            {
                return PhoneNumberStatus.ProbablyValid;
            }

            return PhoneNumberStatus.Suspicious;
        }
    }
}
