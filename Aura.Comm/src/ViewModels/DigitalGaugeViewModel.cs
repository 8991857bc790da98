using System.ComponentModel;
using System.Linq;
using Aura.Comm.Models;
using Aura.Core.Common.Interfaces;
using Aura.Core.Properties;

namespace Aura.Comm.ViewModels
{
    /// <summary>
    /// A parameter shown as a number. A value outside Minimum..Maximum is reported to bindings
    /// through IDataErrorInfo by ParameterValidator.
    /// </summary>
    public class DigitalGaugeViewModel : ParameterViewModel, IDataErrorInfo
    {
        public DigitalGaugeViewModel([NotNull] IEcuParameter model)
            : base(model)
        {
        }

        public string Error
        {
            get { return this[nameof(Value)]; }
        }

        public string this[string columnName]
        {
            get
            {
                var result = ParameterValidator.Instance.Validate(this);
                return result.Errors.FirstOrDefault(x => x.PropertyName == columnName)?.ErrorMessage;
            }
        }
    }
}
