// Stand-in for OxyPlot.Wpf's PlotView: a plain control that holds its PlotModel; InvalidatePlot lets
// the model take up its series' current data. It draws nothing.
namespace OxyPlot.Wpf
{
    using System.Windows;
    using System.Windows.Controls;

    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public void InvalidatePlot(bool updateData = true)
        {
            var model = Model as IPlotModel;
            if (model != null)
            {
                model.Update(updateData);
            }
        }
    }
}
