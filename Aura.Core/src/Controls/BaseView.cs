namespace Aura.Core.Controls
{
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CommonServiceLocator;
    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// A screen shown in the main region. ApplicationCommands.Close (the shell's back button,
    /// Esc in some screens) closes it when OnClosing allows: it leaves the region, the screen
    /// shown before it comes back, and OnClosed runs.
    /// </summary>
    public class BaseView : UserControl
    {
        public BaseView()
        {
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (s, e) => Close(), (s, e) =>
            {
                e.CanExecute = true;
                OnClosing(e);
                e.Handled = true;
            }));
        }

        /// <summary>
        /// False for a screen that must stay, such as the home screen; the back button is then hidden.
        /// </summary>
        public bool CanClose { get; set; } = true;

        public void Close()
        {
            var region = ServiceLocator.Current.GetInstance<IRegionManager>().Regions[RegionNames.MainRegion];
            if (region.Views.Contains(this))
            {
                region.Remove(this);
                var previous = region.Views.LastOrDefault();
                if (previous != null)
                {
                    region.Activate(previous);
                }
            }

            OnClosed();
        }

        /// <summary>
        /// Set e.CanExecute to false to keep the screen open.
        /// </summary>
        protected virtual void OnClosing(CanExecuteRoutedEventArgs e)
        {
        }

        protected virtual void OnClosed()
        {
        }
    }
}
