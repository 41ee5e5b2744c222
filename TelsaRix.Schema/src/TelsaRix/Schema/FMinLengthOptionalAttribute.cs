/*
 * Checks that a value's string form reaches a minimum length, but lets a null value or an empty
 * string form pass, so the field may be left blank.
 */
using System.ComponentModel.DataAnnotations;

namespace TelsaRix.Schema
{
    public class FMinLengthOptionalAttribute : ValidationAttribute
    {
        private readonly int _minLength;
        private readonly string _displayName;

        public FMinLengthOptionalAttribute(int minLength, string displayName)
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
                // An empty string form passes whatever the minimum is, so with a minimum of 5, ""
                // succeeds while "abcd" fails.
                if (string.IsNullOrEmpty(value.ToString()))
                {
                    return ValidationResult.Success;
                }

                var stringValue = value.ToString();

                if (stringValue.Length >= _minLength)
                {
                    return ValidationResult.Success;
                }

                var errorMessage = FormatErrorMessage(validationContext.DisplayName);

                // The member name attached to the error is the constructor's display name, not one
                // taken from the validation context.
                return new ValidationResult(errorMessage, new[] { _displayName });
            }

            return ValidationResult.Success;
        }
    }
}
