/*
 * Reduces a phone string to its digits, dropping a leading "00" pair. Parse calls
 * ParseUsingStringBuilder, which does this in one pass; ParseUsingRegexp reaches the same result
 * with the two regexes.
 */
namespace WELVALIA.Core.Users {
    using System;
    using System.Text;
    public class PhoneNumberParser {
        
        private static System.Text.RegularExpressions.Regex remove_invalid_chars = new System.Text.RegularExpressions.Regex("[^0-9]");
        
        private static System.Text.RegularExpressions.Regex remove_international_code = new System.Text.RegularExpressions.Regex("^00");
        
        public static string Parse(string phoneNumber) {
            return ParseUsingStringBuilder(phoneNumber, null);
        }
        
        public static  string ParseUsingStringBuilder(string phone, string replace=null)
        {
            if (replace == null)
                replace = "";
            if (phone == null)
                return null;
            StringBuilder sb = new StringBuilder(phone.Length);

            int count = 0;
            // The first digit is held back until the second digit shows whether the pair is "00".
            char firstDigit = ' ';
            foreach(var c in phone)
            {
                if (c >= '0' && c <= '9')
                { // Removes placeholder characters and leaves plain numbers.
                    if (count == 0)
                    {
                        firstDigit = c;
                    }
                    else if (count == 1) 
                    {
                        // The first two digits are written only if they are not both zero. For
                        // example, "+00 31-20" gives "3120", while "0612" stays "0612".
                        if (firstDigit != '0' || c != '0')
                        {
                            sb.Append(firstDigit);
                            sb.Append(c);
                        }
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    count++;
                }
            }
            // A lone digit was held back and never written in the loop, so it is added here.
            if (count == 1) // Handle one digit numbers.
                sb.Append(firstDigit);
            return sb.ToString();
        }

        private static  string ParseUsingRegexp(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return phoneNumber;
            }
            string numberOnly = remove_invalid_chars.Replace(phoneNumber, "");
            // The "^00" anchor removes only a pair at the start, never zeros inside the number.
            return remove_international_code.Replace(numberOnly, "");
        }
}
}
