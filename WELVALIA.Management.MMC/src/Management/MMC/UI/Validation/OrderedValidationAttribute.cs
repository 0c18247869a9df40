/*
 * Abstract base for validation attributes that carry a sort order next to the framework's error
 * message; subclasses supply IsValid.
 */
using System.ComponentModel.DataAnnotations;

namespace WELVALIA.Management.MMC.UI.Validation
{
    public abstract class OrderedValidationAttribute : ValidationAttribute, IOrderedValidationAttribute
    {
        public int Order { get; protected set; }

        protected OrderedValidationAttribute(int order, string errorMessage)
        {
            ErrorMessage = errorMessage;

            Order = order;
        }
    }
}
