/*
 * Holds attribute source and value type codes as int constants rather than enums, so fields
 * holding them accept any int. Attribute types form a one-member enum whose ClientIP is 0.
 */
using System;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public static class RadiusAttributeSources
    {
        public const int Constant = 0;
        public const int FromAD = 1;
    }

    public enum RadiusAttributeTypes
    {
        ClientIP = 0,
    }

    public static class RadiusAttributeValueTypes
    {
        public const int String = 0;
        public const int Integer = 1;
        public const int Bytes = 2;
        public const int Ipv4addr = 3;
        public const int Ipv6prefix = 4;
        public const int Ifid = 5;
        public const int NameFromDistinguishedName = 6;
    }
}
