/*
 * Deletes one embedded chart from the current worksheet, picked by a 1-based Chart Index, and then
 * saves the workbook. Execute loads the workbook and stores the index before DoDeleteChart reads
 * it. Errors go to HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;
using System.Drawing;

namespace LanraRo.EasyExcel.Charts;

[Designer(typeof(EmptyDesigner))]
[Description("Delete the chart ")]
[ToolboxBitmap(typeof(ChartDelete), "./Images/BR.png")]
[DisplayName("Chart Delete")]
public class ChartDelete : BaseActivity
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

            DoDeleteChart();
            EndExecution();
        }
        catch (Exception excep)
        {
            HandleException(excep);
        }
    }

    private void DoDeleteChart()
    {
        InitWorkSheet();

        ChartObjects chartObjects = (ChartObjects)xlWorkSheet.ChartObjects();

        // With no charts, or an index above the count, nothing is deleted.
        if (chartObjects.Count > 0 && chartObjects.Count >= intChartIndex)
        {
            ((ChartObject)chartObjects.Item(intChartIndex)).Delete();
            // Saving happens only inside the guard, so an index that matches no chart leaves the
            // file unsaved.
            SaveWorkBook(true);
        }
    }
}
