/*
 * Validates an object on its own, then copies each error into the given context and returns the
 * separate result.
 */
using FluentValidation;
using FluentValidation.Results;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Util
{
    public static class ValidationExtensions
    {
        public static ValidationResult ValidateContext<T>(this AbstractValidator<T> validator, T inObject, ValidationContext<T> context)
        {
            var validationResult = validator.Validate(inObject);
            validationResult.Errors.ToList().ForEach(context.AddFailure);
            return validationResult;
        }
    }
}
