namespace Aura.Core.Converter
{
    using Aura.Core.Common.Interfaces;

    /// <summary>
    /// Shows a parameter's value as its screens do: the divided value in the parameter's own
    /// number format (for example "N1").
    /// </summary>
    public class StringFormatConverter
    {
        /// <summary>
        /// The text of the parameter's value; null without a parameter.
        /// </summary>
        public object Convert(IEcuParameter parameter)
        {
            if (parameter == null)
            {
                return null;
            }

            return parameter.ValueDivided.ToString(parameter.StringFormat);
        }
    }
}
