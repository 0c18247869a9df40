/*
 * Holds twenty-five six-digit strings in ascending order. The array is readonly, so the field
 * cannot be reassigned, but its elements can still be overwritten.
 */
namespace WELVALIA.Constants
{
    public static class OtpGeneration
    {
        public static readonly string[] BlacklistedOtps =
        {
            "012776",
            "062152",
            "146515",
            "199597",
            "211566",
            "294112",
            "318104",
            "318219",
            "333775",
            "350639",
            "520255",
            "529385",
            "580973",
            "628704",
            "639223",
            "647934",
            "656463",
            "688305",
            "701373",
            "754578",
            "758472",
            "763819",
            "886851",
            "938451",
            "984282",
        };
    }
}
