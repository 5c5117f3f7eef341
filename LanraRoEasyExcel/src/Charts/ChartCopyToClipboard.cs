/*
 * Copies one embedded chart from the current worksheet to the clipboard, picked by a 1-based Chart
 * Index. Execute loads the workbook through the base class and stores the index in a private
 * field. It then calls DoChartCopyToClipboard, which reads that field, so the order of these two
 * steps matters. Nothing is saved, and any exception goes to HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;
using System.Drawing;

namespace LanraRo.EasyExcel.Charts;

[ToolboxBitmap(typeof(ChartCopyToClipboard), "./Images/BR.png")]
[Designer(typeof(EmptyDesigner))]
[Description("Copy the chart")]
[DisplayName("Chart CopyTo Clipboard")]
public class ChartCopyToClipboard : BaseActivity
{
    private const string CategoryInput = "Excel-Input";

    private const string ChartIndexConstPropDisplay = "Chart Index";
    private const string ChartIndexConstPropDesc = "Chart Index";
    [RequiredArgument]
    [Category(CategoryInput)]
    [DisplayName(ChartIndexConstPropDisplay)]
    [Description(ChartIndexConstPropDesc)]
    public InArgument<int> ChartIndex
    { get; set; }

    private int intChartIndex { get; set; }

    protected override void Execute(CodeActivityContext context)
    {
        try
        {
            LoadWorkBookVariables(context);
            intChartIndex = ChartIndex.Get(context);

            DoChartCopyToClipboard();
            EndExecution();
        }
        catch (Exception excep)
        {
            HandleException(excep);
        }
    }

    private void DoChartCopyToClipboard()
    {
        InitWorkSheet();

        // ChartObjects() with no argument returns the collection of all embedded charts on the
        // sheet, indexed from 1.
        ChartObjects chartObjects = (ChartObjects)xlWorkSheet.ChartObjects();

        // An index past the chart count skips the copy without an error: with 3 charts, index 4
        // does nothing.
        if (chartObjects.Count > 0 && chartObjects.Count >= intChartIndex)
        {
            ((ChartObject)chartObjects.Item(intChartIndex)).Copy();
        }
    }
}
