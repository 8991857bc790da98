using FluentValidation;
using Aura.Comm.ViewModels;

namespace Aura.Comm.Models
{
    /// <summary>
    /// This validator contains project specific validation rule
    /// </summary>
    class ParameterValidator : AbstractValidator<DigitalGaugeViewModel>
    {
        private static ParameterValidator _instance;

        /// <summary>
        /// Validator singleton
        /// </summary>
        public static ParameterValidator Instance
        {
            get { return _instance ?? (_instance = new ParameterValidator()); }
        }

        /// <summary>
        /// Default constructor contains all validation rules
        /// </summary>
        public ParameterValidator()
        {
            // One message covers both limits.
            RuleFor(t => t.Value)
                .Must(ValidateRange)
                .WithMessage("Minimum or maximum value is reached");
        }

        /// <summary>
        /// This is a sample for how to validate complex parameter to match many business logics.
        /// </summary>
        private bool ValidateRange(DigitalGaugeViewModel viewModel, decimal value)
        {
            // Both limits at zero mean the range is unset and any value passes, so a zero-to-zero
            // range cannot be enforced.
            if (viewModel.Minimum == 0 && viewModel.Maximum == 0)
                return true;

            // Limits are inclusive: with minimum 1 and maximum 10, 10 passes and 10.5 fails.
            if (value > viewModel.Maximum)
                return false;

            if (value < viewModel.Minimum)
                return false;

            return true;
        }
    }
}
