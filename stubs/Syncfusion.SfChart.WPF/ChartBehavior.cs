// Stand-in for Syncfusion's chart behaviours (ChartBehavior, ChartCrossHairBehavior) and ChartPointInfo: the
// crosshair keeps the last mouse position and whether the mouse is over the chart. They draw nothing.
namespace Syncfusion.UI.Xaml.Charts
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class ChartPointInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class ChartBehavior : DependencyObject
    {
        private Canvas _adorningCanvas;

        public SfChart ChartArea { get; internal set; }

        /// <summary>
        /// The canvas over the chart that the behaviour puts its elements on.
        /// </summary>
        public Canvas AdorningCanvas
        {
            get { return _adorningCanvas ?? (_adorningCanvas = new Canvas()); }
        }

        protected virtual void AttachElements()
        {
        }

        protected virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        protected virtual void OnMouseLeave(MouseEventArgs e)
        {
        }
    }

    public class ChartCrossHairBehavior : ChartBehavior
    {
        protected Point CurrentPoint;

        public ChartCrossHairBehavior()
        {
            PointInfos = new ObservableCollection<ChartPointInfo>();
        }

        public ObservableCollection<ChartPointInfo> PointInfos { get; private set; }

        protected bool IsActivated { get; private set; }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (ChartArea == null)
            {
                return;
            }

            CurrentPoint = e.GetPosition(ChartArea);
            IsActivated = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            IsActivated = false;
        }

        protected virtual void GenerateLabel(ChartPointInfo pointInfo, ChartAxis axis)
        {
        }
    }
}
