/*
 * Gives link rows (Type 2) their own type, reusing DocumentViewModel unchanged.
 */
using Aura.Core.Properties;
using Aura.Documentation.Models;

namespace Aura.Documentation.ViewModels
{
    public class LinkViewModel : DocumentViewModel
    {
        public LinkViewModel([NotNull]Document model)
            : base(model)
        {
        }
    }
}
