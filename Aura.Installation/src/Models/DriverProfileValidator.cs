/*
 * Validates a driver profile's vehicle number with FluentValidation and exposes a lazily created
 * shared instance. The single rule accepts any value when the parent's ECU control service cannot
 * query, and accepts the literal DEMO. Otherwise it requires 4 to 10 ASCII letters or digits.
 */
using System.Text.RegularExpressions;

using FluentValidation;

using Aura.Installation.Resources;
using Aura.Installation.ViewModels;

namespace Aura.Installation.Models
{
    class DriverProfileValidator : AbstractValidator<DriverProfileViewModel>
    {
        static DriverProfileValidator _instance = null;
        public static DriverProfileValidator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DriverProfileValidator();
                }
                return _instance;
            }
        }

        public DriverProfileValidator()
        {
            RuleFor(x => x.VehicleNumber).Must(ValidateVehicleNumber).WithMessage(Strings.ValidateVehicleNumber);
        }

        private bool ValidateVehicleNumber(DriverProfileViewModel viewModel, string vehicleNumber)
        {
            // Check if the ECU can be queried
            var ecuControlService = viewModel.Parent.EcuControlService;
            if (!ecuControlService.CanQuery)
            {
                return true;
            }

            if (vehicleNumber == "DEMO")
            {
                return true;
            }

            // The null check runs before the regex because Regex.IsMatch throws on null input. For
            // example, "AB12" passes, while "ABC" (too short) and "AB-12" (hyphen) fail.
            if (string.IsNullOrEmpty(vehicleNumber))
            {
                return false;
            }

            // Length between 4 and 10
            if (!Regex.IsMatch(vehicleNumber, @"^[A-Za-z0-9]{4,10}$"))
            {
                return false;
            }

            return true;
        }
    }
}
