/*
 * Holds the license records read from an activation file: customer and account fields, flags, a
 * model, unit quantities and the active products with their expiry. The constructors create every
 * list and nested object, so the file parser can add to them without null checks.
 */
using System.Collections.Generic;

namespace WELVALIA.Core.Licensing
{
    public class LicData
    {
        public LicData()
        {
            // Flags start at 0 and Renewable at false; the string properties stay null until
            // assigned.
            Flags = 0;
            Renewable = false;
            Model = new ModelInfo();
            Quantity = new List<UnitQuantity>();
            ActiveProducts = new List<Product>();
        }

        public class UnitQuantity
        {
            public string Type { get; set; }
            public uint Volume { get; set; }
        }

        public class Product
        {
            public Product()
            {
                // ExpirationDate starts null here, while the file parser stores an empty string
                // when the attribute is absent, so callers may see either.
                ExpirationDate = null;
                ActiveFeatures = new List<long>();
            }

            public string ExpirationDate { get; set; }
            public string ExtendedDays { get; set; }
            public string ProductName { get; set; }
            public string ProductCode { get; set; }
            public string RenewalPeriod { get; set; }

            /// <summary>
            /// The parser sets this only when ExpirationDate is non-empty; otherwise it stays null.
            /// </summary>
            public System.DateTime? ExpirationDateTime { get; set; }
            public List<long> ActiveFeatures { get; set; }
        }

        public class ModelInfo
        {
            public string Type { get; set; }
            public string Status { get; set; }
        }

        public string PublicID { get; set; }
        public string DealCode { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Type { get; set; }
        public string DisplayName { get; set; }
        public string ActivationDate { get; set; }
        public string CustomerID { get; set; }
        public string CustomerName { get; set; }
        public string NavToken { get; set; }
        public uint Flags { get; set; }
        public bool Renewable { get; set; }

        public ModelInfo Model { get; set; }
        public List<UnitQuantity> Quantity { get; set; }
        public List<Product> ActiveProducts { get; set; }
    }
}
