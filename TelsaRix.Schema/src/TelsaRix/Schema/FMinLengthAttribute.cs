/*
 * Checks that a value's string form has at least a minimum number of characters, and treats a null
 * value as valid.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema
{
    public class FMinLengthAttribute : ValidationAttribute
    {
        private readonly int _minLength;
        private readonly string _displayName;

        public FMinLengthAttribute(int minLength, string displayName)
            : base("length must be {0}.")
        {
            _minLength = minLength;
            _displayName = displayName;
        }

        protected override ValidationResult IsValid(
            object value,
            ValidationContext validationContext)
        {
            if (value != null)
            {
                var stringValue = value.ToString();

                // The bound is inclusive: with a minimum of 3, "abc" passes and "ab" fails.
                if (stringValue.Length >= _minLength)
                {
                    return ValidationResult.Success;
                }

                // The {0} slot of the base message receives the context's display name, not the
                // minimum length.
                var errorMessage = FormatErrorMessage(validationContext.DisplayName);

                return new ValidationResult(errorMessage, new[] { _displayName });
            }

            return ValidationResult.Success;
        }
    }
}
