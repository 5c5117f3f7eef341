/*
 * Finds fully empty rows in the worksheet's used range, starting from a given row, and hides or
 * unhides them according to HideDelete. It returns their sheet row numbers through AffectedRows.
 * Execute loads the workbook and start row, runs DoHideUnhideEmptyRows, which fills
 * lstAffectedRows, and only then copies that list to the output. The workbook is saved only when
 * at least one empty row was found.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;
using System;
using System.Drawing;

namespace LanraRo.EasyExcel.EmptyRows;

[DisplayName("Hide Unhide EmptyRows")]
[Designer(typeof(EmptyDesigner))]
[ToolboxBitmap(typeof(HideUnhideEmptyRows), "./Images/BR.png")]

public class HideUnhideEmptyRows : BaseActivity
{
    private const string CategoryInput = "Input";
    private const string CategoryOutput = "Output";

    private const string StartRowIndexPropDisplay = "Start Row Index";
    private const string StartRowIndexPropDesc = "Start Row Index";

    private const string HideDeletePropDisplay = "Hide Delete";
    private const string HideDeletePropDesc = "Hide or Delete the rows";

    private const string AffectedRowsPropDisplay = "Affected Rows";
    private const string AffectedRowsPropDesc = "Affected Rows";

    /// <summary>
    /// Only Hide and Unhide change a row. With any other value, empty rows are still listed in
    /// AffectedRows but left as they are.
    /// </summary>
    [Category(CategoryInput)]
    [DisplayName(HideDeletePropDisplay)]
    [Description(HideDeletePropDesc)]
    public HideDeleteEnum HideDelete
    { get; set; }

    [Description(AffectedRowsPropDesc)]
    [Category(CategoryOutput)]
    [DisplayName(AffectedRowsPropDisplay)]
    public OutArgument<long[]> AffectedRows
    { get; set; }

    [Description(StartRowIndexPropDesc)]
    [Category(CategoryInput)]
    [DisplayName(StartRowIndexPropDisplay)]
    public InArgument<long> StartRowIndex
    { get; set; } = 1;

    /// <summary>
    /// The start row counts within the used range, not from the top of the sheet.
    /// </summary>
    private long intStartRow { get; set; }

    private List<long> lstAffectedRows { get; set; } = new List<long>();

    protected override void Execute(CodeActivityContext context)
    {
        try
        {
            LoadWorkBookVariables(context);
            intStartRow = StartRowIndex.Get(context);

            DoHideUnhideEmptyRows();
            // This is set after the work is done, so it carries the rows found in this run.
            AffectedRows.Set(context, lstAffectedRows.ToArray());

            EndExecution();
        }
        catch (Exception ex)
        {
            HandleException(ex);
        }
    }

    private void DoHideUnhideEmptyRows()
    {
        // The list is rebuilt on each run so that rows from an earlier execution are not returned
        // again.
        lstAffectedRows = new List<long>();
        Range excRange = null;
        InitWorkSheet();

        Range usedRange = xlWorkSheet.UsedRange;
        // A start row equal to the used range's row count checks that last row, as the loop
        // below includes it.
        if (intStartRow <= usedRange.Rows.Count)
        {
            for (long row = intStartRow; row <= usedRange.Rows.Count; row++)
            {
                // Cells on a Range are relative to its top-left cell. If the used range begins at
                // sheet row 3, row 1 here is sheet row 3.
                excRange = usedRange.Cells[row, 1];

                // CountA counts the non-blank cells in the entire sheet row, so a value outside
                // the used range's columns also makes the row non-empty.
                if (xlWorkBook.Application.WorksheetFunction.CountA(usedRange.Cells[row, 1].EntireRow) == 0)
                {
                    if (HideDelete == HideDeleteEnum.Hide)
                    {
                        excRange.EntireRow.Hidden = true;
                    }
                    else if (HideDelete == HideDeleteEnum.Unhide)
                    {
                        excRange.EntireRow.Hidden = false;
                    }
                    // excRange.Row is the absolute sheet row. With the used range starting at row
                    // 3, loop row 2 is recorded as 4.
                    lstAffectedRows.Add(excRange.Row);
                }
            }

            // When no empty row is found, the workbook is not saved.
            if (lstAffectedRows.Count > 0)
            {
                SaveWorkBook(true);
            }
        }
    }
}
