/*
 * A WPF headered content control used as a dashboard widget that can be dragged and reordered
 * while the global IsEditMode flag is on. Hovering shows its edit controls only in edit mode.
 * Pressing and moving past the system drag distance starts a drag that carries the widget itself.
 * The move commands shift the ISortable DataContext's Order within the parent ItemsControl's
 * collection view, call the static SaveWidgetPosition hook and refresh the view. Clicking a widget
 * bound to an injector-timing view model toggles its parent grid's height.
 */
namespace Aura.Core.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.MVVM;
    using MahApps.Metro.Controls;
    using Point = System.Windows.Point;

    public class Widget : System.Windows.Controls.HeaderedContentControl
    {
        #region Properties
        /// <summary>
        /// Static, so one delegate is shared by every Widget. SaveWidgetPosition is invoked without
        /// a null check after each move; if it is null, the exception is swallowed by the command's
        /// catch and Refresh is skipped.
        /// </summary>
        public static System.Action SaveWidgetPosition;
        public static System.Action FreezeFuelValue;
        /// <summary>
        /// A global flag read only on mouse enter and mouse move. Changing it does not update
        /// widgets already showing their edit controls until the next hover.
        /// </summary>
        public static bool IsEditMode = false;
        public ICommand MoveDownCommand { get; private set; }
        public ICommand MoveUpCommand { get; private set; }
        #endregion

        public Widget()
        {
            // The dependency property defaults to Visible, so this line keeps a new widget's edit
            // controls hidden until a hover in edit mode.
            IsEditModeVisibility = Visibility.Collapsed;
            MouseEnter += Widget_MouseEnter;
            MouseLeave += Widget_MouseLeave;
            MoveUpCommand = new DelegateCommand(MoveUpCommandExecute, MoveUpCommandCanExecute);
            MoveDownCommand = new DelegateCommand(MoveDownCommandExecute, MoveDownCommandCanExecute);
            MouseLeftButtonDown += new MouseButtonEventHandler(Widget_MouseLeftButtonDown);
        }

        /// <summary>
        /// Toggles the parent Grid between two heights. A grid whose ActualHeight is 70 or 110 uses
        /// the 70/110 pair; any other uses 60/90. For example, Height 60 becomes 90 and
        /// FreezeFuelValue is called, while Height 90 becomes 60. Only the growing step calls
        /// FreezeFuelValue. An unset Height (NaN) is not equal to the small value, so the first
        /// click shrinks it to 60 or 70.
        /// </summary>
        private void Widget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Widget)
            {
                var widget = sender as Widget;

                // The DataContext is matched by exact type-name string, so a view model of any
                // other type name, including a subclass, does not toggle the grid.
                if (widget.DataContext.GetType().Name == "InjectorTimingParameterViewModel")
                {
                    var grid = widget.Parent as System.Windows.Controls.Grid;

                    if (grid.ActualHeight == 70 || grid.ActualHeight == 110)
                    {
                        if (grid.Height == 70)
                        {
                            grid.Height = 110;
                            grid.Height = 110;
                            FreezeFuelValue?.Invoke();
                        }
                        else
                        {
                            grid.Height = 70;
                            grid.Height = 70;
                        }
                    }
                    else
                    {
                        if (grid.Height == 60)
                        {
                            grid.Height = 90;
                            grid.Height = 90;
                            FreezeFuelValue?.Invoke();
                        }
                        else
                        {
                            grid.Height = 60;
                            grid.Height = 60;
                        }
                    }
                }
            }
        }

        #region DependencyProperty
        public static readonly DependencyProperty IsEditModeVisibilityProperty = DependencyProperty.Register("IsEditModeVisibility", typeof(Visibility), typeof(Widget), new PropertyMetadata(Visibility.Visible));

        public Visibility IsEditModeVisibility
        {
            get { return (Visibility)GetValue(IsEditModeVisibilityProperty); }
            set { SetValue(IsEditModeVisibilityProperty, value); }
        }

        public static readonly DependencyProperty HasWarningProperty =
            DependencyProperty.Register("HasWarning", typeof(bool), typeof(Widget), new PropertyMetadata(false));

        public bool HasWarning
        {
            get { return (bool)GetValue(HasWarningProperty); }
            set { SetValue(HasWarningProperty, value); }
        }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(Visual), typeof(Widget), new PropertyMetadata(null));

        public Visual Icon
        {
            get { return (Visual)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        #endregion

        #region Events
        /// <summary>
        /// Leaving always hides the edit controls, whatever the mode.
        /// </summary>
        private void Widget_MouseLeave(object sender, MouseEventArgs e)
        {
            IsEditModeVisibility = Visibility.Collapsed;
        }

        private void Widget_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsEditMode)
            {
                if (sender is Widget)
                {
                    // The widget named FrozenFuelWidget never shows edit controls. It can still be
                    // dragged, because OnMouseMove does not check the name.
                    if ((sender as Widget).Name == "FrozenFuelWidget") return;
                }

                IsEditModeVisibility = Visibility.Visible;
            }
            else
            {
                IsEditModeVisibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region Redefinition
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Positions are taken relative to the root (null element), the same space OnMouseMove
            // uses, so their difference is a consistent distance. Any mouse button records Start.
            Start = e.GetPosition(null);
        }

        public Point Start { get; set; }
        #endregion

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsEditMode)
            {
                var position = e.GetPosition(null);
                var diff = Start - position;
                // Both axes must exceed the system minimum. A purely horizontal or purely vertical
                // move, for example 20 right and 0 down, never starts a drag.
                if (e.LeftButton == MouseButtonState.Pressed
                    && Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // DoDragDrop blocks until the drop ends, and a drop target receives this
                    // Widget instance as the data.
                    DragDrop.DoDragDrop(this, this, DragDropEffects.Copy);
                }
            }

            base.OnMouseMove(e);
        }

        #region Commands
        /// <summary>
        /// Moves this item one visible step later. Each pass raises its Order by one and lowers by
        /// one the item that held that Order. If the displaced item is hidden, the loop continues
        /// so the widget passes it. It stops at the last index, at a gap in the orders, or after
        /// swapping with a visible item. Example: A0, B1 hidden, C2; moving A gives A1 B0, then A2
        /// C1, then stops with B0 C1 A2.
        /// </summary>
        private void MoveDownCommandExecute(object obj)
        {
            try
            {
                // Walks up the tree to the nearest ItemsControl. Nothing happens unless its
                // ItemsSource is an ICollectionView and the DataContext is ISortable.
                var treeItems = this.TryFindParent<System.Windows.Controls.ItemsControl>();

                if (treeItems?.ItemsSource is System.ComponentModel.ICollectionView && DataContext is ISortable)
                {
                    var items = (System.ComponentModel.ICollectionView)treeItems.ItemsSource;
                    var start = (ISortable)DataContext;
                    // Counts every sortable item, hidden ones included, so orders are treated as
                    // running from 0 to count minus one.
                    var itemsCount = items.OfType<ISortable>().Count();
                    while (true)
                    {
                        if (itemsCount <= start.Order + 1)
                            break;
                        start.Order += 1;
                        var swap = items.OfType<ISortable>().FirstOrDefault(x => x.Order == start.Order && !ReferenceEquals(x, start));
                        if (swap != null)
                        {
                            swap.Order -= 1;
                            if (swap.IsVisible)
                                break;
                            continue;
                        }
                        break;
                    }

                    // Runs after the loop even when nothing moved. Refresh rebuilds the view so
                    // any sorting or filtering over Order is applied again.
                    SaveWidgetPosition();
                    items.Refresh();
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Both commands are enabled whenever the DataContext is ISortable, even at the first or
        /// last position, where execution moves nothing but still saves and refreshes.
        /// </summary>
        private bool MoveDownCommandCanExecute(object obj)
        {
            return DataContext is ISortable;
        }

        private bool MoveUpCommandCanExecute(object obj)
        {
            return DataContext is ISortable;
        }

        /// <summary>
        /// Mirror of the move-down command. It lowers Order, gives the displaced item one more,
        /// passes hidden items, and stops at 0, at a gap, or after a visible swap. Example: A0, B1
        /// hidden, C2; moving C gives C1 B2, then C0 A1, then stops with C0 A1 B2.
        /// </summary>
        private void MoveUpCommandExecute(object obj)
        {
            try
            {
                var treeItems = this.TryFindParent<System.Windows.Controls.ItemsControl>();

                if (treeItems?.ItemsSource is System.ComponentModel.ICollectionView && DataContext is ISortable)
                {
                    var items = (System.ComponentModel.ICollectionView)treeItems.ItemsSource;
                    var start = (ISortable)DataContext;

                    while (start.Order > 0)
                    {
                        start.Order -= 1;
                        var swap = items.OfType<ISortable>().FirstOrDefault(x => x.Order == start.Order && !ReferenceEquals(x, start));
                        if (swap != null)
                        {
                            swap.Order += 1;
                            if (swap.IsVisible)
                                break;
                            continue;
                        }

                        break;
                    }

                    SaveWidgetPosition();
                    items.Refresh();
                }
            }
            catch
            {
                // ignored
            }
        }
        #endregion

        /// <summary>
        /// Sets the default style key to Widget so WPF looks up this type's own theme style instead
        /// of HeaderedContentControl's.
        /// </summary>
        static Widget()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Widget), new FrameworkPropertyMetadata(typeof(Widget)));
        }
    }
}
