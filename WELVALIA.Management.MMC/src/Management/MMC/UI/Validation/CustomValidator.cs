/*
 * Turns a function that returns error text into a validator, where null or empty text means valid.
 */
using System;
using System.Linq.Expressions;

namespace WELVALIA.Management.MMC.UI.Validation
{
    public class CustomValidator : ICustomValidator
    {
        private readonly Func<string> _validationFunction;
        private string _error;

        public CustomValidator(Func<string> validationFunction)
        {
            _validationFunction = validationFunction;
        }

        public bool IsValid
        {
            get
            {
                // Each read runs the function again and stores its text, so ErrorMessage reflects
                // only the latest IsValid check.
                _error = _validationFunction();
                return String.IsNullOrEmpty(_error);
            }
        }

        public string ErrorMessage
        {
            get { return _error ?? String.Empty; }
        }
    }
}
