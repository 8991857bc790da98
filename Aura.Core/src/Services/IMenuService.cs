/*
 * Access to a WPF Menu: get it, find an item by header title, or add an item at an optional index.
 */
namespace Aura.Core.Services
{
    using System.Windows.Controls;

    public interface IMenuService
    {
        Menu GetMenu();

        MenuItem GetMenuItem(string headerTitle);

        void Add(MenuItem menuItem, int? index = null);
    }
}
