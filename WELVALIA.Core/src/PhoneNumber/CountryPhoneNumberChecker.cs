/*
 * Classifies a phone number string as Invalid, Unrecognized or Valid, using libphonenumber with a
 * default region given at construction. EvaluateNumber cleans separators with PhoneNumberCleaning
 * and rejects input that fails a digit pattern. It then parses the number with the region, treats
 * a fixed list of country codes as unparseable, and marks a number Valid only when its parsed
 * country code plus national number gives back the cleaned input. The result also carries an
 * example number for the region and the English country name, each null when it can't be found.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using NLog;
using PhoneNumbers;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WELVALIA.Core.PhoneNumber
{
    public class CountryPhoneNumberChecker : IPhoneNumberChecker
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Two-letter region used as the default when parsing numbers written without a leading
        /// plus, and for the example number.
        /// </summary>
        private string CountryIsoRegion { get; set; }

        /// <summary>
        /// Optional leading plus, a first digit 1-9, then at least one more digit: "+31612" passes,
        /// "0612" and "+" fail.
        /// </summary>
        private static readonly Regex BareMinimumRegex = new Regex(@"^\+?[1-9]\d+$", RegexOptions.Compiled | RegexOptions.Singleline);

        private static readonly PhoneNumberUtil _checker = PhoneNumberUtil.GetInstance();

        /// <summary>
        /// A number that parses to any of these country codes is thrown into the parse-failure path
        /// and so reported as Unrecognized.
        /// </summary>
        private static int[] UnrecognizedCountryCodes = new int[] { 850, 963, 249, 53, 98 };

        public CountryPhoneNumberChecker(string twoLetterIsoRegionName)
        {
            CountryIsoRegion = twoLetterIsoRegionName;
        }

        #region ICheckPhoneNumber implementation

        public PhoneNumberResult EvaluateNumber(string numberString)
        {
            string cleanNumber = PhoneNumberCleaning.CleanNumber(numberString);
            Logger.Trace("Evaluating number: {0}", cleanNumber);
            var result = new PhoneNumberResult();
            // Keeps the caller's raw input, not the cleaned form.
            result.CheckedNumber = numberString;
            result.Example = CreateExampleOrNull();
            //try skip evaluation and exceptions using regex
            if (!BareMinimumRegex.IsMatch(cleanNumber))
            {
                result.Status = PhoneNumberStatus.Invalid;
                return result;
            }
            PhoneNumbers.PhoneNumber number;
            try
            {
                // A number without a country code is interpreted through CountryIsoRegion, which
                // adds that region's code to the parsed result.
                number = _checker.Parse(cleanNumber, CountryIsoRegion);
                if (UnrecognizedCountryCodes.Contains(number.CountryCode)) {
                    throw new NumberParseException(ErrorType.INVALID_COUNTRY_CODE,"");
                }
                result.Country = GetCountryNameOrNull(number);
            }
            catch (NumberParseException)
            {
                result.Status = PhoneNumberStatus.Unrecognized;
                return result;
            }
            // Rebuilds the number in international digits, e.g. "+31612345678" parses to 31 and
            // 612345678, giving "31612345678", which matches with "+". A bare "612345678" parsed
            // through a region gets that region's code added, so it no longer matches and is
            // reported Unrecognized.
            String numberString2 = number.CountryCode.ToString() + number.NationalNumber.ToString();
            if (cleanNumber.Equals(numberString2) || cleanNumber.Equals("+" + numberString2))
            {
                result.Status = PhoneNumberStatus.Valid;
                return result;
            }
            else
            {
                result.Status = PhoneNumberStatus.Unrecognized;
                return result;
            }
        }
        #endregion ICheckPhoneNumber implementation

        #region Country detection
        /// <summary>
        /// Returns the example as country code plus national digits, without a plus. A null from
        /// the library, or any exception such as a null region, gives null and is logged only at
        /// trace level.
        /// </summary>
        private string CreateExampleOrNull()
        {
            try
            {
                var exampleNumber = _checker.GetExampleNumber(CountryIsoRegion.ToUpperInvariant());
                //Country isn't recognized
                if (exampleNumber == null) return null;
                return exampleNumber.CountryCode.ToString() + exampleNumber.NationalNumber.ToString();
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Unable to create example (region: {0})", CountryIsoRegion);
                return null;
            }

        }

        private string GetCountryNameOrNull(PhoneNumbers.PhoneNumber number)
        {
            try
            {
                // Falls back to the region for the bare country code when no region matches the
                // full number. If RegionInfo rejects the resulting code, the exception is caught
                // and null is returned.
                string countryIsoRegionName = _checker.GetRegionCodeForNumber(number);
                if (countryIsoRegionName == null) {
                    countryIsoRegionName = _checker.GetRegionCodeForCountryCode(number.CountryCode);
                }
                return new System.Globalization.RegionInfo(countryIsoRegionName).EnglishName;
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Unable to get country name (country code: {0})", number.CountryCode);
                return null;
            }
        }
        #endregion

    }
}
