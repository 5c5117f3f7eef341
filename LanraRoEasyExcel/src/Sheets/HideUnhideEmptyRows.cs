/*
 * Finds rows with no non-empty cell in a worksheet's used range, from a start row to its last row,
 * and hides or unhides each one according to HideDelete. Their sheet row numbers are returned
 * through AffectedRows. The workbook is saved only when at least one such row was found. An
 * exception goes to HandleException and leaves the output unset.
 */
using System;
using System.Activities;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using LanraRo.EasyExcel.Utilities;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Base;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{
    [Designer(typeof(EmptyDesigner))]
    [ToolboxBitmap(typeof(HideUnhideEmptyRows), "./Images/BR.png")]
    [DisplayName("Hide Unhide EmptyRows")]

    public class HideUnhideEmptyRows : BaseActivity
    {
        #region Variables
        #region Private Variables
        private InArgument<long> startRowIndex = 1L;
        /// <summary>
        /// This is a plain property rather than a workflow argument, so its value is fixed per
        /// activity instance.
        /// </summary>
        private HideDeleteEnum hideDelete;
        private OutArgument<long[]> affectedRows;
        private List<long> affectedRowsList = new List<long>();
        private long startRow;
        #endregion

        #region Private Properties
        private List<long> lstAffectedRows { get => this.affectedRowsList; set => this.affectedRowsList = value; }
        private long intStartRow { get => this.startRow; set => this.startRow = value; }
        #endregion

        #region Public Variables
        [Category("Input")]
        [Description("Hide or Delete the rows")]
        [DisplayName("Hide Delete")]
        public HideDeleteEnum HideDelete { get => hideDelete; set => hideDelete = value; }
        [DisplayName("Start Row Index")]
        [Description("Start Row Index")]
        [Category("Input")]
        public InArgument<long> StartRowIndex { get => startRowIndex; set => startRowIndex = value; }
        [DisplayName("Affected Rows")]
        [Category("Output")]
        [Description("Affected Rows")]
        public OutArgument<long[]> AffectedRows { get => affectedRows; set => affectedRows = value; }
        #endregion
        #endregion
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                intStartRow = StartRowIndex.Get(context);

                HideUnhideRows();

                AffectedRows.Set(context, lstAffectedRows.ToArray());

                EndExecution();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        #region HideUnhideRows Function
        private void HideUnhideRows()
        {
            Microsoft.Office.Interop.Excel.Range xlCell = null;

            // Reset on each run so that earlier executions add nothing to the output.
            lstAffectedRows = new List<long>();
            InitWorkSheet();

            Range xlRange = xlWorkSheet.UsedRange;
            // A start index equal to the row count still scans that last row; one past it scans
            // nothing and never saves.
            if (intStartRow <= xlRange.Rows.Count)
            {
                // iRow is relative to the used range. If the used range starts at sheet row 4,
                // iRow 1 is row 4 and iRow 2 is row 5. xlCell.Row reports those sheet numbers.
                for (Int64 iRow = intStartRow; iRow <= xlRange.Rows.Count; iRow++)
                {
                    xlCell = xlRange.Cells[iRow, 1];
                    // A CountA of zero over the entire row means that no cell in it has content.
                    if (xlWorkBook.Application.WorksheetFunction.CountA(xlRange.Cells[iRow, 1].EntireRow) == 0)
                    {
                        // A HideDelete value other than Hide or Unhide leaves the row unchanged
                        // but still records it.
                        if (HideDelete == HideDeleteEnum.Hide)
                            xlCell.EntireRow.Hidden = true;
                        else if (HideDelete == HideDeleteEnum.Unhide)
                            xlCell.EntireRow.Hidden = false;

                        // Rows are recorded whether or not their Hidden state actually changed, so
                        // unhiding rows that are already visible still counts them.
                        lstAffectedRows.Add(xlCell.Row);
                    }
                }
                // Because of this, a save runs whenever any empty row exists at or after the
                // start, even if no row changed.
                if (lstAffectedRows.Count > 0)
                    SaveWorkBook(true);
            }
        }
        #endregion
    }
}
