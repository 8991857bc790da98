/*
 * Supplies the FastWpfGrid control with a fixed 16x16 model whose headers, text, colours, images
 * and tooltips are read from an AdaptationViewModel. An instance is either the adaptation grid,
 * showing the petrol, gas or deviation map chosen by ViewModel.Table, or the correction grid,
 * showing CorrectionMap with lock icons and a value-scaled background. GetCell asks
 * GetCellItemText for the text, which also sets image and text visibility on the same cell. It
 * then applies theme colours, overrides the background and image for the grid kind, and adds a
 * GetCellTooltip tooltip to adaptation cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Aura.Core.Models;
using Aura.Installation.Models.Adaptation;
using Aura.Installation.ViewModels.Steps;
using FastWpfGrid;

namespace Aura.Installation.Resources
{
    /// <summary>
    /// Grids that contains all adaption cells
    /// </summary>
    public class FastAdaptGrid : FastGridModelBase
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        public AdaptationViewModel ViewModel { get; set; }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="vm"></param>
        public FastAdaptGrid(AdaptationViewModel vm, bool isAdaptation)
        {
            this.ViewModel = vm;
            // The grid kind is fixed here, and every later Get* call branches on it.
            IsAdaptationGrid = isAdaptation;
        }

        /// <summary>
        /// Is adapt grid or correction grid 
        /// </summary>
        public bool IsAdaptationGrid;

        /// <summary>
        /// Columns
        /// </summary>
        public override int ColumnCount
        {
            get
            {
                // Columns 0–15 index the column header model and each map row's Cells directly,
                // with no bounds check, so those collections need at least 16 entries.
                return 16;
            }
        }

        /// <summary>
        /// Rows
        /// </summary>
        public override int RowCount
        {
            get
            {
                // Rows 0–15 index AdaptRowHeaderModel and the map rows directly, so the view
                // model's collections need at least 16 rows.
                return 16;
            }
        }

        /// <summary>
        /// Get column header
        /// </summary>
        /// <param name="view"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public override IFastGridCell GetColumnHeader(IFastGridView view, int column)
        {
            // The header shows the column model's ValueDivided in default ToString form, so unlike
            // the row header it is neither rounded to two decimals nor given a dot separator.
            var cell = new FastGridCellImpl();
            cell.Blocks.Add(new FastGridBlockImpl()
            {
                IsBold = false,
                TextData = ViewModel.AdaptColumnHeaderModel[column].ValueDivided.ToString()
            });

            return cell;
        }

        /// <summary>
        /// Get row header
        /// </summary>
        /// <param name="view"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public override IFastGridCell GetRowHeader(IFastGridView view, int row)
        {
            // N2 rounds to two decimals in the current culture, then every comma becomes a dot,
            // e.g. "1,50" becomes "1.50"; a comma used for digit grouping is replaced as well.
            var cell = new FastGridCellImpl();
            cell.Blocks.Add(new FastGridBlockImpl()
            {
                IsBold = false,
                TextData = ViewModel.AdaptRowHeaderModel[row].ValueDivided.ToString("N2").Replace(",", ".")  
            });

            return cell;
        }

        /// <summary>
        /// Get cell
        /// </summary>
        /// <param name="view"></param>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public override IFastGridCell GetCell(IFastGridView view, int row, int column)
        {
            var cell = new FastGridCellImpl();

            // Called before any other step because it also sets VisibleImage and VisibleText on
            // this cell; the deviation branch below may switch VisibleImage back on.
            var txt = this.GetCellItemText(row, column, cell);

            int imageSize = 12;

            // The initial 12 is always replaced: integer division gives half the row height
            // rounded down to a multiple of 5, e.g. height 27 gives (27/10)*5 = 10, and any height
            // under 10 gives 0, which the next check raises to 5.
            imageSize = (ViewModel.FastGridRowHeight / 10) * 5;
            
            if (imageSize < 5)
                imageSize = 5;
            
            cell.AddTextBlock(txt);

            // Theme colours are set before the grid-kind branches so those branches can override
            // the background; an AppTheme other than "Dark" or "Light" leaves the cell's default
            // colours.
            if (FastGridControl.AppTheme == "Dark")
            {
                var backcolor = new SolidColorBrush(Color.FromRgb(37, 37, 37));
                
                cell.BackgroundColor = backcolor.Color;
                cell.ForegroundColor = Colors.White;
            }
            else if (FastGridControl.AppTheme == "Light")
            {
                cell.BackgroundColor = Colors.White;
                cell.ForegroundColor = Colors.Black;
            }
           
            // Stays empty unless a branch below picks an icon, and is still passed to
            // AddImageBlock.
            string img = string.Empty;

            if (IsAdaptationGrid)
            {
                #region adaptationgrid

                // Petrol and gas cells always get the matching triangle, whose visibility
                // GetCellItemText already tied to a non-zero value.
                if (ViewModel.Table == AdaptType.Gas)
                {
                    img = "/Resources/Images/gastriangle.png";
                }
                else if (ViewModel.Table == AdaptType.Petrol)
                {
                    img = "/Resources/Images/petroltriangle.png";
                }
                else if (ViewModel.Table == AdaptType.Deviation)
                {
                    // P/G colouring and icons apply only when the "offset_method" setting equals
                    // 1; First throws if no such setting exists.
                    if (ViewModel.MMSettingsModel.First(x => x.Key == "offset_method").Value == 1)
                    {
                        // Without AdditionalData the cell keeps the theme colours and gets no
                        // image.
                        AdaptMapRowCell currCell = ViewModel.DeviationAdaptMap[row].Cells[column];
                        if (currCell.AdditionalData != null)
                        {
                            // FirstOrDefault over the dictionary yields a default pair, with Key
                            // null and Value 0, when a key is missing, so an absent entry reads as
                            // 0.
                            var pValue = currCell.AdditionalData.FirstOrDefault(x => x.Key == "P");
                            var gValue = currCell.AdditionalData.FirstOrDefault(x => x.Key == "G");
                            var percentage = currCell.AdditionalData.FirstOrDefault(x => x.Key == "P-G_percentage");
                            var secs = currCell.AdditionalData.FirstOrDefault(x => x.Key == "P-G_time");
                            var correction = currCell.AdditionalData.FirstOrDefault(x => x.Key == "correction");


                            // vormen diagram
                            // Als map in positief bereik zit
                            if ((pValue.Value != 0) && (gValue.Value != 0)) 
                            {
                                // lage kan er zijn en lage kan op het moment van wisselen opeens flink lager zijn 
                                if (percentage.Value > ViewModel.AdaptivityTolerance?.Percentage -1 || secs.Value > ViewModel.AdaptivityTolerance?.Value)
                                { 
                                    // Toleranties boven oplopend
                                    var adaptionLimit = ViewModel.AdaptivityMaxCorrection;
                                    // Reached when P-G_percentage exceeds the tolerance Percentage
                                    // minus 1, or P-G_time exceeds the tolerance Value, e.g.
                                    // tolerance 10 and 9.5 % qualifies. A null AdaptivityTolerance
                                    // makes both lifted comparisons false. Methods below 3 use a
                                    // limit of 50 in place of AdaptivityMaxCorrection.
                                    if (ViewModel.AdaptivityMethodId < 3)
                                        adaptionLimit = 50;

                                    if (correction.Value <= -adaptionLimit) // 50 is maximale correctie
                                    {
                                        // BrushConverter parses the hex string into a
                                        // SolidColorBrush, and only its Color is copied to the
                                        // cell.
                                        var convBorder = (SolidColorBrush)new BrushConverter().ConvertFromString("#008fcc");
                                        convBorder.Opacity = 0.5;
                                        cell.BackgroundColor = convBorder.Color;    
                                    }
                                    else
                                    {
                                        // A correction above -limit (e.g. -20 with limit 50) gets
                                        // this second colour; -50 or lower got the one above.
                                        var convEcu = (SolidColorBrush)new BrushConverter().ConvertFromString("#44B0DA");
                                        convEcu.Opacity = 0.5;
                                        cell.BackgroundColor = convEcu.Color;
                                    }
                                }
                                else
                                {
                                    // toleranties negatief flauwaf

                                    if (percentage.Value < - (ViewModel.AdaptivityTolerance?.Percentage - 1 )
                                        || secs.Value < -ViewModel.AdaptivityTolerance?.Value)
                                    {
                                        // Reached when P-G_percentage is below minus (Percentage −
                                        // 1) or P-G_time is below minus Value, e.g. -9.5 % against
                                        // tolerance 10. Values inside both bands skip this block
                                        // and keep the theme background.
                                        var adaptionLimit = ViewModel.AdaptivityMaxCorrection;
                                        if (ViewModel.AdaptivityMethodId < 3)
                                            adaptionLimit = 50;

                                        // schuin wegvallend
                                        if (correction.Value >= adaptionLimit) // 50 is maximale correctie
                                        {
                                            // Mirror of the positive case: a correction at or
                                            // above +limit takes this colour, a smaller one the
                                            // next.
                                            var convBorder = (SolidColorBrush)new BrushConverter().ConvertFromString("#f41567");
                                            convBorder.Opacity = 0.5;
                                            cell.BackgroundColor = convBorder.Color;
                                        }
                                        else
                                        {
                                            var convEcu = (SolidColorBrush)new BrushConverter().ConvertFromString("#FA91B7");
                                            convEcu.Opacity = 0.5;
                                            cell.BackgroundColor = convEcu.Color;
                                        }

                                    }
                                }
                            }
                            else
                            {
                                // Exactly one of P and G is non-zero: the cell shows that side's
                                // triangle and keeps its background. When both are zero, no image
                                // is chosen.
                                if ((pValue.Value != 0) && (gValue.Value == 0))
                                {
                                    cell.VisibleImage = true;
                                    img = "/Resources/Images/petroltriangle.png";
                                }
                                else if ((pValue.Value == 0) && (gValue.Value != 0))
                                {
                                    cell.VisibleImage = true;
                                    img = "/Resources/Images/gastriangle.png";
                                }
                            }
                        }
                    }
                }


                // Every adaptation cell gets this text, which is null when the cell has no
                // AdditionalData or Table matches no map.
                cell.ToolTipText = GetCellTooltip(row, column);

                #endregion adaptationgrid
            }
            else
            {
                // Correctiongrid
                if (imageSize > 8)
                    imageSize = 8;
                
                // Correction cells cap the icon at 8 pixels and always use the lock image;
                // GetCellItemText shows it only while the cell is locked.
                img = "/Resources/Images/celllock2.png";

                // The background depends only on the correction value; see
                // SetCorrectionCellBackGround.
                cell.BackgroundColor = this.SetCorrectionCellBackGround(ViewModel.CorrectionMap[row].Cells[column].Value);
            }
            
            // An image block is added to every cell after the text block, even when img is still
            // empty.
            var imgBlock = cell.AddImageBlock(img, imageSize, imageSize);
            if (imgBlock != null)
            {
                imgBlock.MouseHoverBehaviour = MouseHoverBehaviours.HideButtonWhenMouseOut;
                imgBlock.CommandParameter = "TEST";
            }

            cell.RightAlignBlockCount = 1;

            return cell;
        }

        /// <summary>
        /// Builds one cell's display text from the map selected by grid kind and ViewModel.Table,
        /// and sets VisibleImage and VisibleText on the given cell, which GetCell relies on.
        /// Returns an empty string when Table matches no branch or a deviation cell is not of
        /// DeviationType.
        /// </summary>
        public string GetCellItemText(int row, int column, FastGridCellImpl cell)
        {
            var stringValue = string.Empty;
            double value = 0;

            if (IsAdaptationGrid)
            {
                #region adaptationgrid

                if (ViewModel.Table == AdaptType.Petrol)
                {
                    value = ViewModel.PetrolAdaptMap[row].Cells[column].ValueDivided;
                    // A zero value counts as empty: text and image are hidden and the returned
                    // string stays empty.
                    if (value != 0)
                    {
                        // N1 rounds to one decimal in the current culture, and commas become dots,
                        // so 12.34 gives "12.3" in any culture.
                        stringValue = string.Format("{0:N1}", value).Replace(",", ".");
                        cell.VisibleImage = true;
                        cell.VisibleText = true;
                    }
                    else
                    {
                        cell.VisibleImage = false;
                        cell.VisibleText = false;
                    }
                }
                else if (ViewModel.Table == AdaptType.Gas)
                {
                    // The gas map follows the same rules as petrol.
                    value = ViewModel.GasAdaptMap[row].Cells[column].ValueDivided;
                    if (value != 0)
                    {
                        stringValue = string.Format("{0:N1}", value).Replace(",", ".");
                        cell.VisibleImage = true;
                        cell.VisibleText = true;
                    }
                    else
                    {
                        cell.VisibleImage = false;
                        cell.VisibleText = false;
                    }
                }
                else if (ViewModel.Table == AdaptType.Deviation)
                {
                    // The cell model's AdditionalData is converted through ToString() and parsed
                    // as AdaptCellValue; Enum.Parse throws when the text names no member. Other
                    // cell types return early and leave visibility at the cell's defaults.
                    if ((AdaptCellValue)Enum.Parse(typeof(AdaptCellValue), ViewModel.DeviationAdaptMap[row].Cells[column].Model.AdditionalData.ToString())
                        != AdaptCellValue.DeviationType)
                    {
                        return string.Empty;
                    }

                    
                    // Deviation cells always show text, including "0.0", and no image at this
                    // stage; GetCell may turn the image on.
                    value = ViewModel.DeviationAdaptMap[row].Cells[column].ValueDivided;
                    stringValue = string.Format("{0:N1}", value).Replace(",", ".");

                    cell.VisibleImage = false;
                    cell.VisibleText = true;
                }
                #endregion
            }
            else
            {
                #region Correctiongrid

                // Correction values are shown as whole numbers, and only positives get a sign: 12
                // gives "+12", -7 gives "-7", 0 gives "0".
                var val = ViewModel.CorrectionMap[row].Cells[column];
                value = val.Value;

                if (value > 0)
                {
                    stringValue = string.Format("+{0}", string.Format("{0:N0}", value).Replace(",", "."));
                }
                else
                {
                    stringValue = string.Format("{0:N0}", value).Replace(",", ".");
                }

                // The lock icon shows only while the cell is not unlocked.
                cell.VisibleImage = !val.IsUnlocked;
                cell.VisibleText = true;

                #endregion

            }


            return stringValue;
        }

        public override string GetCellText(int row, int column)
        {
            // Always formats the petrol map value with one decimal and a dot, whatever
            // IsAdaptationGrid and Table are.
            var value = ViewModel.PetrolAdaptMap[row].Cells[column].ValueDivided;
            return string.Format("{0:N1}", value).Replace(",", ".");
        }

        /// <summary>
        /// Get cell tooltip
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public string GetCellTooltip(int row, int column)
        {
            // Stays null when Table is none of the three maps, which makes the method return null.
            Dictionary<string, double> additionalData = null;

            #region AdaptationMaps
            switch (ViewModel.Table)
            {
                case AdaptType.Petrol:
                    additionalData = ViewModel.PetrolAdaptMap[row].Cells[column].AdditionalData;
                    break;
                case AdaptType.Gas:
                    additionalData = ViewModel.GasAdaptMap[row].Cells[column].AdditionalData;
                    break;
                case AdaptType.Deviation:
                    additionalData = ViewModel.DeviationAdaptMap[row].Cells[column].AdditionalData; 
                break;
            }
            #endregion AdaptationMaps

            var result = string.Empty;

            if (additionalData != null)
            {
                // Missing keys yield default pairs, so a missing BAR prints with an empty label
                // and 0.
                var barValue = additionalData.FirstOrDefault(x => x.Key == "BAR");
                var rpmValue = additionalData.FirstOrDefault(x => x.Key == "RPM");
                var pValue = additionalData.FirstOrDefault(x => x.Key == "P");
                var gValue = additionalData.FirstOrDefault(x => x.Key == "G");
                var percentage = additionalData.FirstOrDefault(x => x.Key == "P-G_percentage");
                var secs = additionalData.FirstOrDefault(x => x.Key == "P-G_time");

                // P and G are divided by 1000 and rounded to two decimals, e.g. 1500 shows as 1.5
                // in the current culture's format.
                string returnPValue = Math.Round(pValue.Value / 1000, 2).ToString();
                string returnGValue = Math.Round(gValue.Value / 1000, 2).ToString();
                string returnSecs = secs.Value.ToString();

                // The range is the low three bits of the integer value plus one, always 1–8: 1500
                // & 7 = 4, so the range is 5.
                int pRange = ((int)pValue.Value & 7) + 1;
                int gRange = ((int)gValue.Value & 7) + 1;
                int perc = 0;

                // A zero P or G shows "-" with range 0, and the time is also shown as "-".
                if (pValue.Value == 0)
                {
                    pRange = 0;
                    returnPValue = "-";
                    returnSecs = "-";
                }

                if (gValue.Value == 0)
                {
                    gRange = 0;
                    returnGValue = "-";
                    returnSecs = "-";
                }

                if (secs.Value == 0)
                {
                    returnSecs = "-";
                }

                if ((pValue.Value != 0) && (gValue.Value != 0))
                {
                    // Integer percentage by which G is below P, truncated toward zero: P 2000 and
                    // G 1500 give (500*100)/2000 = 25, and G above P gives a negative value.
                    perc = (((int)pValue.Value - (int)gValue.Value) * 100) / ((int) (pValue.Value));
                }

                // Four lines: BAR with RPM, P with its range, G with its range, and P-G time with
                // the percentage. The last line has no trailing newline.
                result += string.Format("{0}: {1}   {2}: {3}{4}", barValue.Key, barValue.Value, rpmValue.Key, rpmValue.Value, Environment.NewLine);
                result += string.Format("{0}:     {1} ({2}){3}", pValue.Key, returnPValue, pRange, Environment.NewLine);
                result += string.Format("{0}:     {1} ({2}){3}", gValue.Key, returnGValue, gRange, Environment.NewLine);
                result += string.Format("{0}: {1} ({2}%)", "P-G", returnSecs, perc);

                return result;
            }

            return null;
        }

        /// <summary>
        /// Sets the cell background.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private Color? SetCorrectionCellBackGround(long value)
        {
            Color? bgColor;
            // Positive values move from (204, 204, 204) toward (250, 145, 183), reached at 50:
            // value 25 gives factor 0.5 and (227, 174.5, 193.5), truncated to (227, 174, 193).
            // Values above 50 go past that point and are clamped.
            if (value > 0)
            {
                decimal colorVal = Math.Abs((decimal)value / 50);

                decimal r = 204 + (46 * colorVal);
                decimal g = 204 + (-59 * colorVal);
                decimal b = 204 + (-21 * colorVal);

                ValidateColor(ref r);
                ValidateColor(ref g);
                ValidateColor(ref b);

                var backColor = new SolidColorBrush(Color.FromRgb((byte)r, (byte)g, (byte)b));
                backColor.Opacity = 0.50;
                bgColor = backColor.Color;
            }
            else if (value < 0)
            {
                decimal colorVal = Math.Abs((decimal)value / 50);

                // Negative values move toward (68, 176, 218) at -50, and beyond that red falls
                // below 0 and is clamped: -100 gives (0, 148, 232).
                decimal r = 204 + (-136 * colorVal);
                decimal g = 204 + (-28 * colorVal);
                decimal b = 204 + (14 * colorVal);

                ValidateColor(ref r);
                ValidateColor(ref g);
                ValidateColor(ref b);

                var backColor = new SolidColorBrush(Color.FromRgb((byte)r, (byte)g, (byte)b));
                backColor.Opacity = 0.50;

                bgColor = backColor.Color;
            }
            else
            {
                // Zero uses the theme background, and an unknown theme falls back to white as
                // Light does.
                if (FastGridControl.AppTheme == "Dark")
                {
                    var backcolor = new SolidColorBrush(Color.FromRgb(37, 37, 37));
                    bgColor = backcolor.Color;
                }
                else if (FastGridControl.AppTheme == "Light")
                {
                    bgColor = Colors.White;
                }
                else
                {
                    bgColor = Colors.White;
                }

                
            }

            return bgColor;
        }

        /// <summary>
        /// Makes sure the value stays between 0 and 255.
        /// </summary>
        /// <param name="color">The color.</param>
        private void ValidateColor(ref decimal color)
        {
            // Clamps so the later (byte) casts stay in range: 296 becomes 255 and -68 becomes 0.
            if (color > 255)
            {
                color = 255;
            }

            if (color < 0)
            {
                color = 0;
            }
        }
    }
}
