/*
 * Chooses the fill of a cell's marker from the adaptation type of the cell's row. Petrol rows get
 * a reddish brush and Gas rows a bluish one. Deviation rows read the cell model's AdditionalData
 * as an AdaptCellValue and reuse the petrol or gas colour for PetrolType or GasType, and
 * transparent otherwise. Non-cell values and any other type also give transparent.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Aura.Installation.Models.Adaptation;

namespace Aura.Installation.Converters
{
    internal class SfDataCellTriangleFill : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is AdaptMapRowCell)
            {
                var parameterCell = value as AdaptMapRowCell;
                var adaptParameter = parameterCell.Model;
                // Parses the row's AdaptType by its text. Enum.Parse throws ArgumentException if
                // that text names no AdaptType member.
                var adaptType = (AdaptType) Enum.Parse(typeof(AdaptType), parameterCell.Row.AdaptType.ToString());
                switch (adaptType)
                {
                    case AdaptType.Deviation:
                        // AdditionalData's text must be an AdaptCellValue member name or number,
                        // or Enum.Parse throws.
                        var c = (AdaptCellValue) Enum.Parse(typeof(AdaptCellValue),
                            adaptParameter.AdditionalData.ToString());
                        switch (c)
                        {
                            case AdaptCellValue.None:
                                return Brushes.Transparent;
                            case AdaptCellValue.DeviationType:
                                return Brushes.Transparent;
                            case AdaptCellValue.PetrolType:
                                // BrushConverter builds a new brush from the hex string on each
                                // call. Petrol rows below use the same colour.
                                return (SolidColorBrush) new BrushConverter().ConvertFrom("#ff7a7a");
                            case AdaptCellValue.GasType:
                                return (SolidColorBrush) new BrushConverter().ConvertFrom("#97bedf");
                        }

                        // A Deviation cell value outside the four cases breaks out to the
                        // transparent default below.
                        break;
                    case AdaptType.Petrol:
                        return (SolidColorBrush) new BrushConverter().ConvertFrom("#ff7a7a");
                    case AdaptType.Gas:
                        return (SolidColorBrush) new BrushConverter().ConvertFrom("#97bedf");
                }
            }

            return Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
