/*
 * Navigation menu that lets keys trigger its buttons' commands by position and moves keyboard
 * focus to its first focusable element when loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aura.Core.Controls;
using Microsoft.Practices.Prism.Regions;

namespace AURA.Views
{
    public partial class NavigationView : BaseView
    {
        private readonly IRegionManager _regionManager;

        public NavigationView(IRegionManager regionManager)
        {
            _regionManager = regionManager;

            InitializeComponent();
        }

        private void NavigationView_OnKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Maps the key's enum value onto an item index: a key valued 90 picks item 0, 91
                // picks item 1; lower keys give a negative index and are ignored, as are indexes
                // past the item count.
                var index = (int)e.Key - 90;
                if (index >= 0 && index < this.ItemsControl.Items.Count)
                {
                    var cmd = ItemsControl.Items[index] as Button;
                    // Items that are not Buttons, or have no command, leave the key unhandled so
                    // it keeps routing.
                    if (cmd?.Command != null)
                    {
                        if (!cmd.Command.CanExecute(null)) { return; }
                        cmd.Command.Execute(null);
                        // Handled is set only after the command runs, so a key whose command
                        // cannot execute passes on.
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        // Focus(); does not work for mouse click on button with alphanumeric access key
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            }
            catch (Exception)
            {

            }
        }
    }
}
