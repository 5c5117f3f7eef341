/*
 * Applies one border preset to a cell range of the current worksheet through Excel interop, then
 * saves the workbook. Execute loads the workbook variables, reads the range, colour and weight
 * arguments into private fields, and only then calls DoSetBorder, which works only from those
 * fields. Presets and LineStyle are plain properties fixed in the workflow definition, while
 * range, weight and colour are evaluated on each run. Any exception along the way sets Output to
 * false and goes to HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{
    /// <summary>
    /// Applies a border preset to a cell range and saves the workbook. Output is true only when no
    /// exception was raised.
    /// </summary>
    [ToolboxBitmap(typeof(SetBorder), "./Images/BR.png")]
    [DisplayName("Set Border")]
    [Designer(typeof(EmptyDesigner))]
    public class SetBorder : BaseActivity
    {
        [RequiredArgument]
        [Category("Excel")]
        [Description("Cell Range")]
        [DisplayName("Cell Range")]
        public InArgument<string> CellRange { get; set; }

        /// <summary>
        /// A plain property rather than an argument, so it cannot vary between runs; a value that
        /// matches none of the checks in DoSetBorder changes no border but still leads to a save.
        /// </summary>
        [Description("Presets")]
        [DisplayName("Presets")]
        [Category("Input")]
        public BorderEnum Presets { get; set; } = BorderEnum.NoBorder;

        /// <summary>
        /// Passed to Excel unchanged as the Border.Weight value for each edge the preset touches.
        /// </summary>
        [DisplayName("Border Weight")]
        [Category("Option")]
        [Description("Border Weight")]
        public InArgument<double> BorderWeight { get; set; } = 0;

        [DisplayName("Line Style")]
        [Description("LineStyle")]
        [Category("Option")]
        public XlLineStyle LineStyle { get; set; } = XlLineStyle.xlContinuous;

        [Description("Border Color")]
        [DisplayName("Border Color")]
        [Category("Option")]
        public InArgument<Color> BorderColor { get; set; }

        /// <summary>
        /// Written by Execute on both the success and failure paths, so it is set on every run that
        /// reaches the try block.
        /// </summary>
        [Category("Output")]
        [Description("Returns a Boolean indicating characters in cells within the specified range")]
        public OutArgument<bool> Output { get; set; }

        /// <summary>
        /// These fields carry the evaluated arguments from Execute into DoSetBorder, which has no
        /// access to the activity context.
        /// </summary>
        private string strCell { get; set; }
        private double dblBorderWeight { get; set; }
        private Color colBorderColor { get; set; }


        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                // All three reads must come before DoSetBorder, or it would use values left over
                // from an earlier run.
                strCell = CellRange.Get(context);
                colBorderColor = BorderColor.Get(context);
                dblBorderWeight = BorderWeight.Get(context);
                DoSetBorder();
                // Set before EndExecution, so if EndExecution throws, the catch block overwrites
                // this with false.
                Output.Set(context, true);
                EndExecution();
            }
            catch (Exception ex)
            {
                // Set before HandleException so the output is written even if that call rethrows.
                Output.Set(context, false);
                HandleException(ex);
            }
        }

        private void DoSetBorder()
        {
            InitWorkSheet();
            // The address in strCell is resolved only after InitWorkSheet has run.
            var sheetRange = GetSheetRange(strCell);
            // A null range leaves borders untouched, but the workbook is still saved and Output
            // still becomes true.
            if (sheetRange != null)
            {
                // OutsideBorders matches all four edge blocks below, while each single-edge preset
                // matches just one.
                if (Presets == BorderEnum.Bottom || Presets == BorderEnum.OutsideBorders)
                {
                    // A weight of zero, the default, leaves the edge's existing weight in place.
                    if (dblBorderWeight != 0)
                    {
                        sheetRange.Borders[XlBordersIndex.xlEdgeBottom].Weight = dblBorderWeight;
                    }
                    // Line style and colour are written even when the weight step is skipped, so a
                    // zero weight still changes how the edge looks.
                    sheetRange.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = LineStyle;
                    // ToOle packs the colour with red in the low byte, so pure red (255, 0, 0)
                    // becomes 255 and pure blue (0, 0, 255) becomes 16711680.
                    sheetRange.Borders[XlBordersIndex.xlEdgeBottom].Color = ColorTranslator.ToOle(colBorderColor);
                }

                if (Presets == BorderEnum.Top || Presets == BorderEnum.OutsideBorders)
                {
                    if (dblBorderWeight != 0)
                    {
                        sheetRange.Borders[XlBordersIndex.xlEdgeTop].Weight = dblBorderWeight;
                    }
                    // Same three steps as the bottom edge, applied to the top edge.
                    sheetRange.Borders[XlBordersIndex.xlEdgeTop].LineStyle = LineStyle;
                    sheetRange.Borders[XlBordersIndex.xlEdgeTop].Color = ColorTranslator.ToOle(colBorderColor);
                }

                if (Presets == BorderEnum.Left || Presets == BorderEnum.OutsideBorders)
                {
                    if (dblBorderWeight != 0)
                    {
                        sheetRange.Borders[XlBordersIndex.xlEdgeLeft].Weight = dblBorderWeight;
                    }
                    sheetRange.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = LineStyle;
                    sheetRange.Borders[XlBordersIndex.xlEdgeLeft].Color = ColorTranslator.ToOle(colBorderColor);
                }

                if (Presets == BorderEnum.Right || Presets == BorderEnum.OutsideBorders)
                {
                    if (dblBorderWeight != 0)
                    {
                        sheetRange.Borders[XlBordersIndex.xlEdgeRight].Weight = dblBorderWeight;
                    }
                    sheetRange.Borders[XlBordersIndex.xlEdgeRight].LineStyle = LineStyle;
                    sheetRange.Borders[XlBordersIndex.xlEdgeRight].Color = ColorTranslator.ToOle(colBorderColor);
                }
                // Clears the four edges and both inside lines. Weight and colour are ignored for
                // this preset.
                if (Presets == BorderEnum.NoBorder)
                {
                    // The inside lines are cleared here only; the single-edge presets and
                    // OutsideBorders never draw them.
                    sheetRange.Borders[XlBordersIndex.xlEdgeBottom].LineStyle = XlLineStyle.xlLineStyleNone;
                    sheetRange.Borders[XlBordersIndex.xlEdgeTop].LineStyle = XlLineStyle.xlLineStyleNone;
                    sheetRange.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = XlLineStyle.xlLineStyleNone;
                    sheetRange.Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlLineStyleNone;
                    sheetRange.Borders[XlBordersIndex.xlInsideHorizontal].LineStyle = XlLineStyle.xlLineStyleNone;
                    sheetRange.Borders[XlBordersIndex.xlInsideVertical].LineStyle = XlLineStyle.xlLineStyleNone;
                }
                // The Borders collection as a whole covers the outer edges and the inside lines
                // between cells.
                if (Presets == BorderEnum.AllBorders)
                {
                    if (dblBorderWeight != 0)
                    {
                        // One assignment on the whole collection stands in for the separate
                        // per-edge writes used above.
                        sheetRange.Borders.Weight = dblBorderWeight;
                    }
                    sheetRange.Borders.LineStyle = LineStyle;
                    sheetRange.Borders.Color = ColorTranslator.ToOle(colBorderColor);
                }
            }

            // Runs whether or not any preset matched, so a failing save makes Output false even
            // after the borders were drawn.
            SaveWorkBook(true);
        }
    }
}
