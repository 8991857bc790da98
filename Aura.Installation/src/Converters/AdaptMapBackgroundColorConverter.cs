/*
 * Picks the background brush for one adaptation map cell from its row's adaptation type and the
 * cell's value. Petrol and Gas rows use their own colour when the value is non-zero and neutral
 * grey (204, 204, 204) when it is zero. Deviation rows with a zero value take their colour from
 * the cell's AdditionalData instead. Any other input, including Correction rows, falls back to
 * grey, and the converter works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Aura.Core.Common.Interfaces;
using Aura.Installation.Models.Adaptation;

namespace Aura.Installation.Converters
{
    internal class AdaptMapBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Any value that is not an AdaptMapRowCell gets the grey fallback at the end of
                // the method.
                var model = value as AdaptMapRowCell;
                if (model != null)
                {
                    IEcuParameter cell = model.Model;
                    if (model.Row.AdaptType == AdaptType.Petrol)
                    {
                        if (cell.Value != 0)
                        {
                            return (SolidColorBrush)(new BrushConverter().ConvertFrom("#ffc7c7"));
                        }
                        else
                        {
                            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(204, 204, 204));
                        }
                    }

                    if (model.Row.AdaptType == AdaptType.Gas)
                    {
                        if (cell.Value != 0)
                        {
                            return (SolidColorBrush)(new BrushConverter().ConvertFrom("#b5d7f4"));
                        }
                        else
                        {
                            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(204, 204, 204));
                        }
                    }

                    if (model.Row.AdaptType == AdaptType.Deviation)
                    {
                        if (cell.Value != 0)
                        {
                            return (SolidColorBrush)(new BrushConverter().ConvertFrom("#7ed495"));
                        }
                        else
                        {
                            // A null AdditionalData, or a string that names no member, makes
                            // Enum.Parse or ToString throw; the empty catch swallows this so the
                            // cell falls through to grey, as does a number that matches no member.
                            try
                            {
                                // AdditionalData is parsed as an AdaptCellValue name or number,
                                // case-sensitively, so a zero deviation cell is painted in the
                                // petrol, gas or deviation colour it was tagged with; for example
                                // "PetrolType" or "2" gives the petrol brush.
                                if ((AdaptCellValue)Enum.Parse(typeof(AdaptCellValue), cell.AdditionalData.ToString()) == AdaptCellValue.None)
                                {
                                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(204, 204, 204));
                                }

                                if ((AdaptCellValue)Enum.Parse(typeof(AdaptCellValue), cell.AdditionalData.ToString()) == AdaptCellValue.DeviationType)
                                {
                                    return (SolidColorBrush)(new BrushConverter().ConvertFrom("#7ed495"));
                                }

                                if ((AdaptCellValue)Enum.Parse(typeof(AdaptCellValue), cell.AdditionalData.ToString()) == AdaptCellValue.PetrolType)
                                {
                                    return (SolidColorBrush)(new BrushConverter().ConvertFrom("#ffc7c7"));
                                }

                                if ((AdaptCellValue)Enum.Parse(typeof(AdaptCellValue), cell.AdditionalData.ToString()) == AdaptCellValue.GasType)
                                {
                                    return (SolidColorBrush)(new BrushConverter().ConvertFrom("#b5d7f4"));
                                }
                            }
                            catch 
                            {
                            }
                        }
                    }
                }
            }

            // Reached for null input, other value types, Correction rows and deviation data that
            // cannot be parsed.
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(204, 204, 204));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported; writing back throws.
            throw new NotSupportedException();
        }
    }
}
