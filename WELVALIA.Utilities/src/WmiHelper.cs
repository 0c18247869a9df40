namespace WELVALIA.Utilities
{
    public static class WmiHelper
    {
        /// <summary>
        /// Makes a WQL string literal: the value is put in single quotes, and backslashes and
        /// quotes inside it are escaped with a backslash.
        /// </summary>
        public static string QuoteAndEscapeWmiParam(string value)
        {
            return "'" + (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'") + "'";
        }
    }
}
