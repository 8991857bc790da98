namespace Aura.Core.MVVM
{
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Services;
    using CommonServiceLocator;
    using FluentValidation;

    /// <summary>
    /// Base of the screens' view models: the log and notification services from the container,
    /// and validation through the validator a view model creates.
    /// </summary>
    public class AuraViewModel : BaseViewModel
    {
        private ILogService _logService;
        private INotificationService _notificationService;

        /// <summary>
        /// Resolved on first use, so a view model can be built before the container is set up.
        /// </summary>
        public ILogService LogService
        {
            get { return _logService ?? (_logService = ServiceLocator.Current.GetInstance<ILogService>()); }
        }

        public INotificationService NotificationService
        {
            get { return _notificationService ?? (_notificationService = ServiceLocator.Current.GetInstance<INotificationService>()); }
        }

        /// <summary>
        /// No validator by default, so a view model without rules is always valid.
        /// </summary>
        protected virtual IValidator CreateValidator()
        {
            return null;
        }

        /// <summary>
        /// True when the view model's validator, if it has one, finds no fault.
        /// </summary>
        public bool IsValid
        {
            get
            {
                var validator = CreateValidator();
                return validator == null || validator.Validate(new ValidationContext<object>(this)).IsValid;
            }
        }

        /// <summary>
        /// Throws ValidationException with every failed rule when the view model is invalid.
        /// </summary>
        protected void Validate()
        {
            var validator = CreateValidator();
            if (validator == null)
            {
                return;
            }

            var result = validator.Validate(new ValidationContext<object>(this));
            if (!result.IsValid)
            {
                throw new ValidationException(result.Errors);
            }
        }
    }
}
