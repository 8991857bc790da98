/*
 * Holds one parameter's plotted series. AddValue appends points under a lock, and Value reports
 * the latest point once started or a manually set value otherwise. IsEnabled and CheckedInMenuItem
 * toggle the line and scatter chart series together. SaveWidget stores the visibility in ws.xml
 * under the parameter key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Aura.Comm.ViewModels;
using Aura.Core.Extensions;
using Aura.Core.Models;
using Aura.Core.MVVM;
using Aura.Core.Properties;
using OxyPlot;
using OxyPlot.Series;
using Syncfusion.UI.Xaml.Charts;

namespace Aura.Diagnostic.ViewModels
{
	public class LineGraphViewModel : AuraViewModel
	{
		private readonly ObservableCollection<DataPoint> _dataSource;
		private double _value;
		private bool _isEnabled = true;
		/// <summary>
		/// The lock covers reading the count and adding together, so two concurrent AddValue calls
		/// cannot get the same index position.
		/// </summary>
		private readonly object _lockObject = new object();
		private bool _checkedInMenuItem = true;

		public LineGraphViewModel([NotNull] ParameterViewModel viewModel)
		{
			if (viewModel == null)
				throw new ArgumentNullException(nameof(viewModel));
			Parameter = viewModel;
			Title = viewModel.Title;
			Color = Colors.Black;
			Icon = viewModel.Icon;
			if (!string.IsNullOrEmpty(viewModel.Tooltip))
			{
				ToolTip = TranslationResource.GetValue(viewModel.Tooltip);
			}
			// Gas and fuel injector graphs are hidden in the widget; all others are visible.
			if (viewModel is GasInjectorViewModel || viewModel is FuelInjectorViewModel)
			{
				VisibleInWidget = Visibility.Hidden;
			}
			else
			{
				VisibleInWidget = Visibility.Visible;
			}
			_dataSource = new ThreadSafeObservableCollection<DataPoint>();
		}
		
		public string ToolTip { get; set; }
		public string Icon { get; set; }
		public string Title { get; set; }
		public bool IsEnabled
		{
			get
			{
				// Once a series is attached, its visibility is the reported state, and _isEnabled
				// matters only before that.
				return FastLineSeries != null ? FastLineSeries.IsSeriesVisible : _isEnabled;
			}
			set
			{
				_isEnabled = value;
				if (FastLineSeries != null)
				{
					// Disabling also resets Value to 0. Enabling forces a layout pass so the chart
					// redraws at once.
					if (!value)
					{
						FastLineSeries.IsSeriesVisible = false;
						FastScatterBitmapSeries.IsSeriesVisible = false;
						Value = 0;
					}
					else
					{
						FastLineSeries.IsSeriesVisible = true;
						FastScatterBitmapSeries.IsSeriesVisible = true;
						FastLineSeries.UpdateLayout(); // иначе график не обновляется до событий изменения контрола (скролл, слои...)
						FastScatterBitmapSeries.UpdateLayout(); // иначе график не обновляется до событий изменения контрола (скролл, слои...)
					}					
				}
				// ws.xml is rewritten on every set, even before any series is attached.
				SaveWidget();
				OnPropertyChanged(() => IsEnabled);
				OnPropertyChanged(() => FastLineSeries);
				OnPropertyChanged(() => FastScatterBitmapSeries);
			}
		}

		public bool IsStarted { get; set; }
		public int SortId { get; set; }
		public Visibility VisibleInWidget { get; set; }

		public bool CheckedInMenuItem
		{
			get { return _checkedInMenuItem; }
			set
			{
				_checkedInMenuItem = value;
				// Unlike IsEnabled, this setter does not save to ws.xml and only refreshes the
				// line series layout.
				if (FastLineSeries != null)
				{
					if (!value)
					{
						Value = 0;
						FastScatterBitmapSeries.IsSeriesVisible = false;
						FastLineSeries.IsSeriesVisible = false;
					}
					else
					{
						FastScatterBitmapSeries.IsSeriesVisible = true;
						FastLineSeries.IsSeriesVisible = true;
						FastLineSeries.UpdateLayout(); // иначе график не обновляется до событий изменения контрола (скролл, слои...)
					}
				}
				OnPropertyChanged(() => CheckedInMenuItem);
				OnPropertyChanged(() => IsEnabled);
			}
		}

		public ParameterViewModel Parameter { get; private set; }
		public Color Color { get; set; }
		
		public IEnumerable DataSource
		{
			get { return _dataSource; }
		}

		public LineSeries Series { get; set; }
		public FastLineSeries FastLineSeries { get; set; }
		public FastScatterBitmapSeries FastScatterBitmapSeries { get; set; }
		
		public void AddValue(double value, double stamp = 0)
		{
			lock (_lockObject)
			{
				// Without a stamp, X is the point's index: with 3 points already present, the next
				// goes at 3. A positive stamp replaces it, and zero or negative falls back to the
				// index.
				double position = _dataSource.Count;
				if (stamp > 0)
				{
					position = stamp;
				}
				var dp = new DataPoint(position, value);
				_dataSource.Add(dp);
			}
			OnPropertyChanged(() => Value);
		}
		public double Value
		{
			get
			{
				// When started, this is the last point's Y, or 0 when there are no points. When
				// not started, it is the stored value, which is 0 unless set.
				if (IsStarted)
				{
					if (_dataSource != null && _dataSource.Count > 0)
						return _dataSource.Last().Y;
				}
				else
				{
					if (_value != 0)
						return _value;
				}
				return 0;
			}
			set
			{
				_value = value;
				OnPropertyChanged(() => Value);
			}
		} 
		public void Clear()
		{
			_dataSource.Clear();
			// Raising a change for the scatter series lets the bound chart pick up the emptied
			// data.
			OnPropertyChanged(() => FastScatterBitmapSeries);
		}

		public void SaveWidget()
		{
			var ws = new WidgetSetting {IsVisible = IsEnabled, Key = Parameter.Key, Type = "OscillographViewModel"};
			// The whole file is read, the entry with the same Type and Key is updated or appended,
			// and the list is written back. If nothing is read, a new list with just this entry is
			// saved.
			var settings = (ThreadSafeObservableCollection<WidgetSetting>) Serializer.DeserializeObjectFromFile(typeof(ThreadSafeObservableCollection<WidgetSetting>), "ws.xml");
			if (settings != null)
			{
				var wsFound = settings.FirstOrDefault(x => x.Type == ws.Type && x.Key == Parameter.Key);
				if (wsFound != null)
				{
					wsFound.IsVisible = ws.IsVisible;
				}
				else
				{
					settings.Add(ws);
				}
			}
			else
			{
				settings = new ThreadSafeObservableCollection<WidgetSetting>();
				settings.Add(ws);
			}
			settings.SerializeObjectToFile("ws.xml");
		}
	}
}
