/*
 * Models one cell of the adaptation map as a view-model over an ECU parameter, owned by an
 * AdaptMapRow whose Parent is the adaptation view-model. Text and background brushes depend on the
 * row's AdaptType and the theme. For deviation rows using the P_G offset method, the background
 * also depends on the AdditionalData readings compared against the parent's tolerance and
 * correction limit. Value edits, made directly or through ValueDivided, are tracked against a
 * baseline captured by Reset and reported to the parent before the model changes. They are also
 * stored in the local driver profile when the ECU cannot be queried. Counter turns the same
 * AdditionalData into tooltip text.
 */
namespace Aura.Installation.Models.Adaptation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Aura.Comm;
    using Aura.Core.Common.Interfaces;
    using Aura.Core.Common.ECUControl;
    using Aura.Core.MVVM;
    using ShortcutProcedures = Aura.Core.Common.ECUControl.ShortcutProcedures;
    using Strings = Aura.Installation.Resources.Strings;

    public class AdaptMapRowCell : AuraViewModel
    {
        private string _tooltip;
        private bool _isDirty;
        private bool _isHighlited;

        public AdaptMapRowCell()
        {
        }

        public AdaptMapRowCell(IEcuParameter ecuParameter, AdaptMapRow parent)
        {
            if (ecuParameter == null)
            {
                throw new ArgumentNullException("ecuParameter");
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            Model = ecuParameter;
            Row = parent;
            StringFormat = "N0"; // default value for all ECU parameters
            // A parameter's own non-empty format replaces the N0 default.
            if (!string.IsNullOrEmpty(ecuParameter.StringFormat))
            {
                StringFormat = ecuParameter.StringFormat;
            }
        }

        public SolidColorBrush CellForeground
        {
            get
            {
                // In deviation rows, only cells whose model AdditionalData parses to DeviationType
                // get visible text. Enum.Parse throws if that text names no AdaptCellValue member.
                if (Row.AdaptType == AdaptType.Deviation)
                {
                    var type = (AdaptCellValue)Enum.Parse(typeof(AdaptCellValue), Model.AdditionalData.ToString());
                    if (type != AdaptCellValue.DeviationType)
                    {
                        return new SolidColorBrush(Colors.Transparent);
                    }

                    // Only the Dark and Light theme names get a visible colour; any other theme
                    // name falls through to the transparent brush at the end.
                    if (CommunicationModule.ThemeName == "Dark")
                    {
                        return new SolidColorBrush(Colors.White);
                    }
                    else if (CommunicationModule.ThemeName == "Light")
                    {
                        return new SolidColorBrush(Colors.Black);
                    }
                }
                else
                {
                    // In other row types, a zero value is hidden by a transparent foreground.
                    if (Value == 0)
                    {
                        return new SolidColorBrush(Colors.Transparent);
                    }

                    if (CommunicationModule.ThemeName == "Dark")
                    {
                        return new SolidColorBrush(Colors.White);
                    }
                    else if (CommunicationModule.ThemeName == "Light")
                    {
                        return new SolidColorBrush(Colors.Black);
                    }
                }

                return Brushes.Transparent;
            }
        }

        public SolidColorBrush CellBackground
        {
            get
            {
                // The brush held in grey is transparent, and every case not coloured below returns
                // it.
                var grey = new SolidColorBrush(Colors.Transparent);
                if (Row.AdaptType == AdaptType.Deviation)
                {
                    // Colouring applies only to deviation rows using the P_G offset method with
                    // readings attached. A key missing from AdditionalData reads as 0, because
                    // FirstOrDefault yields a default pair.
                    if (Row.Parent.OffsetMethod == Aura.Core.Common.ECUControl.ShortcutProcedures.Adapt.OffsetMethod.P_G && AdditionalData != null)
                    {
                        var pValue = AdditionalData.FirstOrDefault(x => x.Key == "P").Value;
                        var gValue = AdditionalData.FirstOrDefault(x => x.Key == "G").Value;
                        var pGPercentage = AdditionalData.FirstOrDefault(x => x.Key == "P-G_percentage").Value;
                        var pGTime = AdditionalData.FirstOrDefault(x => x.Key == "P-G_time").Value;
                        var correction = AdditionalData.FirstOrDefault(x => x.Key == "correction").Value;

                        // Both the P and G readings must be non-zero before the cell is coloured.
                        if (pValue != 0 && gValue != 0)
                        {
                            // Above the tolerance the cell is blue. With a tolerance Percentage of
                            // 5, a P-G percentage above 4 qualifies, as does a P-G time above the
                            // tolerance Value. A null AdaptivityTolerance makes both lifted
                            // comparisons false.
                            if (pGPercentage > (Row.Parent.AdaptivityTolerance?.Percentage - 1) || pGTime > Row.Parent.AdaptivityTolerance?.Value)
                            {
                                // Methods with an id below 3 use a fixed limit of 50 instead of
                                // AdaptivityMaxCorrection. A correction at or beyond the negative
                                // limit picks darkBloo, so with a limit of 30, a correction of -30
                                // gives darkBloo and -20 gives lightBloo.
                                int corrLimit = Row.Parent.AdaptivityMaxCorrection;
                                if (Row.Parent.AdaptivityMethodId < 3)
                                {
                                    corrLimit = 50;
                                }

                                if (correction <= -corrLimit)
                                {
                                    var darkBloo = (SolidColorBrush)new BrushConverter().ConvertFrom("#008fcc");
                                    if (darkBloo != null)
                                    {
                                        // Every highlight brush is set to half opacity.
                                        darkBloo.Opacity = 0.5;
                                    }

                                    return darkBloo;
                                }

                                var lightBloo = (SolidColorBrush)new BrushConverter().ConvertFrom("#44B0DA");
                                if (lightBloo != null)
                                {
                                    lightBloo.Opacity = 0.5;
                                }

                                return lightBloo;
                            }

                            // The mirrored test below the negative tolerance colours the cell
                            // pink, using darkPink once the correction reaches the positive limit.
                            if (pGPercentage < -(Row.Parent.AdaptivityTolerance?.Percentage - 1) || pGTime < -(Row.Parent.AdaptivityTolerance?.Value))
                            {
                                int corrLimit = Row.Parent.AdaptivityMaxCorrection;
                                if (Row.Parent.AdaptivityMethodId < 3)
                                {
                                    corrLimit = 50;
                                }

                                if (correction >= corrLimit)
                                {
                                    var darkPink = (SolidColorBrush)new BrushConverter().ConvertFrom("#f41567");
                                    if (darkPink != null)
                                    {
                                        darkPink.Opacity = 0.5;
                                    }

                                    return darkPink;
                                }

                                var lightPink = (SolidColorBrush)new BrushConverter().ConvertFrom("#FA91B7");
                                if (lightPink != null)
                                {
                                    lightPink.Opacity = 0.5;
                                }

                                return lightPink;
                            }
                        }
                    }
                }
                else
                {
                    if (Value == 0)
                    {
                        return grey;
                    }
                }
                
                return grey;
            }
        }
        /// <summary>
        /// Builds a four-line tooltip: BAR and RPM, then P and G in thousands with their counters,
        /// then the P-G time and percentage. It returns null when no AdditionalData is set.
        /// </summary>
        public string Counter
        {
            get
            {
                var tooltipString = string.Empty;
                if (AdditionalData != null)
                {
                    var bar = AdditionalData.FirstOrDefault(x => x.Key == "BAR");
                    var rpm = AdditionalData.FirstOrDefault(x => x.Key == "RPM");
                    var pressure = AdditionalData.FirstOrDefault(x => x.Key == "P");
                    var speed = AdditionalData.FirstOrDefault(x => x.Key == "G");
                    var pg = AdditionalData.FirstOrDefault(x => x.Key == "P-G_percentage").Value;
                    var time = AdditionalData.FirstOrDefault(x => x.Key == "P-G_time");

                    // P and G are divided by 1000 and rounded to two places, so 2500 shows as 2.5.
                    var pValueCounter = Math.Round(pressure.Value / 1000, 2).ToString();
                    var gValueCounter = Math.Round(speed.Value / 1000, 2).ToString();
                    var timeVal = time.Value.ToString();

                    // Each counter is the low three bits of the integer reading plus one, giving
                    // 1..8. For example, 2500 & 7 is 4, which gives 5.
                    int pCounter = (((int)pressure.Value) & 0b111) + 1;
                    int gCounter = (((int)speed.Value) & 0b111) + 1;

                    int pgVal = 0;

                    // A zero P or G shows '-' with counter 0, and either one also blanks the time.
                    if (pressure.Value == 0)
                    {
                        pCounter = 0;
                        pValueCounter = "-";
                        timeVal = "-";
                    }

                    if (speed.Value == 0)
                    {
                        gCounter = 0;
                        gValueCounter = "-";
                        timeVal = "-";
                    }

                    if (time.Value == 0)
                    {
                        timeVal = "-";
                    }

                    // Integer percentage by which G falls below P, truncated: P 2500 and G 2000
                    // give 500 * 100 / 2500 = 20.
                    if (pressure.Value != 0 && speed.Value != 0)
                    {
                        pgVal = (((int)pressure.Value) - ((int)speed.Value)) * 100 / ((int)pressure.Value);
                    }

                    tooltipString += $"{bar.Key}: {bar.Value}   {rpm.Key}: {rpm.Value}{Environment.NewLine}";
                    tooltipString += $"{pressure.Key}:     {pValueCounter} ({pCounter}){Environment.NewLine}";
                    tooltipString += $"{speed.Key}:     {gValueCounter} ({gCounter}){Environment.NewLine}";
                    tooltipString += $"{"P-G"}: {timeVal} ({pgVal}%)";

                    return tooltipString;
                }

                return null;
            }
        }

        public bool IsEnabled
        {
            get { return Row.IsEnabled; }
        }

        public new long Value
        {
            get
            {
                return Model.Value;
            }

            // OldValue is nullable and stays null until Reset. Before then, no value clears the
            // dirty flag, and the tooltip shows an empty old value.
            set
            {
                if (value != Model.Value)
                {
                    IsDirty = true;
                    Tooltip = $"{Strings.OldValue}: {OldValue.ToString()}";
                }

                if (value == OldValue)
                {
                    IsDirty = false;
                    Tooltip = null;
                }

                if (value != Model.Value)
                {
                    // The parent receives the new and previous text before the model is written.
                    // The local profile is written only when the ECU service cannot query.
                    Row.Parent.OnAdaptMapRowChanged(Model.Key, $"{value}", $"{Model.Value}", Model.Group);
                    Model.Value = value;

                    if (!Row.Parent.EcuControlService.CanQuery)
                    {
                        // update local profile
                        DriverProfileService.UpdateProfileParameters(new IEcuParameter[] { Model });
                    }

                    OnPropertyChanged(() => Value);
                }
            }
        }

        public double ValueDivided
        {
            // Divides by the model's Divider. Value 7 over Divider 2 gives 3.5, but deviation rows
            // floor it to 3, and -7 floors to -4. A zero Divider returns the raw value.
            get
            {
                if (Model.Divider != 0)
                {
                    if (Row.AdaptType == AdaptType.Deviation)
                    {
                        return Math.Floor(Value / (double)Model.Divider);
                    }

                    return Value / (double)Model.Divider;
                }

                return Value;
            }

            set
            {
                // Multiplies back through decimal and truncates to int, so 3.5 with Divider 2
                // stores 7; a product outside the int range makes the conversion throw. The write
                // goes through Value, so dirty tracking and parent notification still apply.
                if (Model.Divider != 0)
                {
                    Value = (int)((decimal)value * Model.Divider);
                }
                else
                {
                    Value = (int)value;
                }
            }
        }

        public string Tooltip
        {
            get { return _tooltip; }
            set
            {
                _tooltip = value;
                OnPropertyChanged(() => Tooltip);
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                OnPropertyChanged(() => IsDirty);
            }
        }

        public bool IsHighlited
        {
            get { return _isHighlited; }
            set
            {
                _isHighlited = value;
                OnPropertyChanged(() => IsHighlited);
            }
        }

        public string StringFormat { get; private set; }

        public AdaptMapRow Row { get; private set; }
        public IEcuParameter Model { get; }
        /// <summary>
        /// Baseline for dirty tracking, captured by Reset.
        /// </summary>
        private long? OldValue { get; set; }
        /// <summary>
        /// Readings keyed by name (P, G, BAR, RPM, P-G_percentage, P-G_time and correction) that
        /// CellBackground and Counter read.
        /// </summary>
        public Dictionary<string, double> AdditionalData { get; set; }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Clamps to -50..50, so 75 becomes 50 and -80 becomes -50.
        /// </summary>
        private long ValidateValue(long value)
        {
            if (value > 50)
            {
                return 50;
            }

            if (value < -50)
            {
                return -50;
            }

            return value;
        }

        /// <summary>
        /// Makes the current value the new baseline, clears dirty state and the tooltip, then
        /// refreshes every binding.
        /// </summary>
        public void Reset()
        {
            OldValue = Value;
            IsDirty = false;
            Tooltip = null;
            OnPropertyChanged(string.Empty);
        }

        public void Invalidate()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Raises a change only for ValueDivided, unlike Invalidate, which signals every property.
        /// </summary>
        public void InvalidateValue()
        {
            OnPropertyChanged(() => ValueDivided);
        }
    }
}
