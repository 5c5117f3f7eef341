/*
 * Scans a worksheet's used range from a start row down to its last row and returns the sheet row
 * numbers of rows that have no non-empty cell. Execute reads the start index, runs the scan,
 * writes the list to AffectedRows and then calls EndExecution. An exception at any step goes to
 * HandleException, so in that case the output is not set.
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
    [ToolboxBitmap(typeof(FindEmptyRows), "./Images/BR.png")]
    [DisplayName("Find EmptyRows")]

    public class FindEmptyRows : BaseActivity
    {
        #region Variables
        #region Private Variables
        /// <summary>
        /// Defaults to 1, which is the first row of the used range rather than of the sheet.
        /// </summary>
        private InArgument<long> startRowIndex = 1L;
        private OutArgument<long[]> affectedRows;
        private List<long> affectedRowsList = new List<long>();
        private long startRow;
        #endregion

        #region Private Properties
        private List<long> lstAffectedRows { get => this.affectedRowsList; set => this.affectedRowsList = value; }
        private long intStartRow { get => this.startRow; set => this.startRow = value; }
        #endregion

        #region Public Variables
        [Description("Start Row Index")]
        [Category("Input")]
        [DisplayName("Start Row Index")]
        public InArgument<long> StartRowIndex { get => startRowIndex; set => startRowIndex = value; }
        [RequiredArgument]
        [Description("Affected Rows")]
        [Category("Output")]
        [DisplayName("Affected Rows")]
        public OutArgument<long[]> AffectedRows { get => affectedRows; set => affectedRows = value; }
        #endregion
        #endregion
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                // This must be read before ReadEmptyRows, which starts its loop at the stored
                // value.
                intStartRow = StartRowIndex.Get(context);

                ReadEmptyRows();

                AffectedRows.Set(context, lstAffectedRows.ToArray());

                EndExecution();
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }

        #region ReadEmptyRows Function
        private void ReadEmptyRows()
        {
            Microsoft.Office.Interop.Excel.Range xlCell = null;

            // A new list on every run keeps rows found by an earlier execution of the same
            // activity instance out of the result.
            lstAffectedRows = new List<long>();
            InitWorkSheet();

            Range xlRange = xlWorkSheet.UsedRange;
            // When the start index equals the row count of the used range, that last row is still
            // scanned; a start past it gives an empty result.
            if (intStartRow <= xlRange.Rows.Count)
            {
                // iRow is an index within the used range, and Rows.Count is read again on every
                // pass.
                for (Int64 iRow = intStartRow; iRow <= xlRange.Rows.Count; iRow++)
                {
                    // xlCell.Row gives the absolute sheet row. With a used range of B3:D10 and a
                    // start index of 1, sheet rows 3 to 10 are checked, and a blank row 5 is
                    // reported as 5, not 3.
                    xlCell = xlRange.Cells[iRow, 1];
                    // CountA over the whole sheet row returns zero only when no cell in that row
                    // has content.
                    if (xlWorkBook.Application.WorksheetFunction.CountA(xlRange.Cells[iRow, 1].EntireRow) == 0)
                        lstAffectedRows.Add(xlCell.Row);
                }
            }
        }
        #endregion
    }
}
