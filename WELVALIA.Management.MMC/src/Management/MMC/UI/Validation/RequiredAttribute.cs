/*
 * Adds an Order to the framework's required-value attribute, so null fails, and so do empty or
 * whitespace strings unless empty strings are allowed; the given message is reported and the order
 * defaults to 0.
 */
using System.ComponentModel.DataAnnotations;

namespace WELVALIA.Management.MMC.UI.Validation
{
    public class RequiredAttribute : System.ComponentModel.DataAnnotations.RequiredAttribute, IOrderedValidationAttribute
    {
        public RequiredAttribute(int order, string errorMessage)
        {
            Order = order;

            this.ErrorMessage = errorMessage;
        }

        public RequiredAttribute(string errorMessage)
            : this(0, errorMessage)
        {
        }

        public int Order { get; private set; }
    }
}
