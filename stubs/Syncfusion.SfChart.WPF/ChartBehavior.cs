// Stand-in for Syncfusion's chart behaviours (ChartBehavior, ChartCrossHairBehavior) and ChartPointInfo:
// only the members a derived crosshair overrides or reads. Nothing attaches a behaviour to a chart here,
// so it has no chart, gets no mouse input and draws nothing.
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
        public SfChart ChartArea { get; }

        /// <summary>
        /// The canvas over the chart that the behaviour puts its elements on.
        /// </summary>
        public Canvas AdorningCanvas { get; } = new Canvas();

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

        public ObservableCollection<ChartPointInfo> PointInfos { get; } = new ObservableCollection<ChartPointInfo>();

        protected bool IsActivated { get; }

        protected virtual void GenerateLabel(ChartPointInfo pointInfo, ChartAxis axis)
        {
        }
    }
}
