/*
 * Fails a name when it is empty: a BindingExpression over a SettingsViewModel is judged by the
 * view model's Installerfirstname, and any other value is judged directly as a string, with both
 * cases reporting NameCannotBeEmpty.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AURA.ViewModels;
using AURA.Resources;

namespace AURA.Validators
{
    // Validace názvu 
    public class NameValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is neither a BindingExpression nor a string makes the cast throw; the
            // catch swallows it and the value counts as valid.
            try
            {
                if (value is BindingExpression)
                {
                    var b = value as BindingExpression;
                    if (b.DataItem is SettingsViewModel)
                    {   
                        // Only an empty string fails; a null first name passes.
                        if ((b.DataItem as SettingsViewModel).Installerfirstname == string.Empty)
                        {
                            return new ValidationResult(false, Strings.NameCannotBeEmpty);
                        }
                        
                        return new ValidationResult(true, null);
                    }
                }
                else if (value == null || (string)value == string.Empty)
                {
                    return new ValidationResult(false, Strings.NameCannotBeEmpty);
                }
            }
            catch
            {
            }
            return ValidationResult.ValidResult;
        }
    }
}
