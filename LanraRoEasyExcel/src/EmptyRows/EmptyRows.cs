/*
 * Two workflow activities scan a worksheet's used range from a start row for rows whose CountA is
 * zero: DeleteEmptyRows removes those rows and saves the workbook, while FindEmptyRows only
 * reports them. Each Execute follows the same order: it loads the workbook variables, reads
 * StartRowIndex, runs the private scan, writes the collected sheet row numbers to AffectedRows,
 * and then calls EndExecution. Any exception in that sequence goes to HandleException.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;
namespace LanraRo.EasyExcel.EmptyRows
{
    /// <summary>
    /// Deletes empty rows in place and reports where each deleted row sat before any deletion.
    /// </summary>
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Delete EmptyRows")]
    [ToolboxBitmap(typeof(DeleteEmptyRows), "./Images/BR.png")]
    public class DeleteEmptyRows : BaseActivity
    {
        #region Properties
        /// <summary>
        /// Start Row Index
        /// </summary>
        [Category("Input")]
        [DisplayName("Start Row Index")]
        [Description("Start Row Index")]
        public InArgument<long> StartRowIndex { get; set; } = 1;

        /// <summary>
        /// Affected Rows
        /// </summary>
        [DisplayName("Affected Rows")]
        [Category("Output")]
        [Description("Affected Rows")]
        public OutArgument<long[]> AffectedRows { get; set; }

        /// <summary>
        /// Start Row Index
        /// </summary>
        private long intStartRow { get; set; }

        /// <summary>
        /// Affected Rows
        /// </summary>
        private List<long> lstAffectedRows { get; set; } = new List<long>();
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                intStartRow = StartRowIndex.Get(context);            
                DoDeleteEmptyRows();
                AffectedRows.Set(context, lstAffectedRows.ToArray());
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

        }
        #endregion 
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Deletes the empty rows in the excel sheet after the specified start row index
        /// </summary>
        private void DoDeleteEmptyRows()
        {
            long lngRow = intStartRow;
            long lngAdjuster = 0;
            // The list is rebuilt on every scan because the field initializer runs only once per
            // activity instance.
            lstAffectedRows = new List<long>();
            Range rng = null;
            InitWorkSheet();
            Range excelRange = xlWorkSheet.UsedRange;

            // The scan runs only when the start index is below the UsedRange row count, so an
            // equal or larger start deletes nothing and skips the save.
            if (intStartRow < excelRange.Rows.Count)
            {
                do
                {                    
                    // The row index is relative to UsedRange, so if the used range begins at sheet
                    // row 3, index 1 is sheet row 3, and rng.Row gives the sheet row.
                    rng = excelRange.Cells[lngRow, 1];
                    if (xlWorkBook.Application.WorksheetFunction.CountA(rng.EntireRow) == 0)
                    {
                        // Each earlier deletion has shifted the remaining rows up by one, so
                        // adding the deletion count restores the original position. For example,
                        // if rows 3 and 4 are both empty, row 3 is recorded as 3 + 0; the old row
                        // 4 then appears at 3 and is recorded as 3 + 1 = 4.
                        lstAffectedRows.Add(rng.Row + lngAdjuster);
                        lngAdjuster++;
                        // lngRow is not advanced after a deletion, because the next row has moved
                        // into the current index.
                        rng.EntireRow.Delete(Type.Missing);
                    }
                    else
                    {
                        // Only a non-empty row moves the index forward.
                        lngRow = lngRow + 1;
                    }
                }
                while (lngRow <= excelRange.Rows.Count);
            }
            // The workbook is saved only when at least one row was deleted.
            if (lstAffectedRows.Count > 0)
            {
                SaveWorkBook(true);
            }
        }
        #endregion
    }

    /// <summary>
    /// Reports empty rows without changing the sheet, so no save is made.
    /// </summary>
    [ToolboxBitmap(typeof(FindEmptyRows), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Find EmptyRows")]
    public class FindEmptyRows : BaseActivity
    {
        #region Properties
        /// <summary>
        /// Start Row Index
        /// </summary>
        [Category("Input")]
        [Description("Start Row Index")]
        [DisplayName("Start Row Index")]
        public InArgument<long> StartRowIndex { get; set; } = 1;

        /// <summary>
        /// Affected Rows
        /// </summary>
        [RequiredArgument]
        [Description("Affected Rows")]
        [DisplayName("Affected Rows")]
        [Category("Output")]
        public OutArgument<long[]> AffectedRows { get; set; }

        /// <summary>
        /// Start Row Index
        /// </summary>
        private long intStartRow { get; set; }
        /// <summary>
        /// Affected Rows
        /// </summary>
        private List<long> lstAffectedRows { get; set; } = new List<long>();
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                intStartRow = StartRowIndex.Get(context);               
                DoFindEmptyRows();
                AffectedRows.Set(context, lstAffectedRows.ToArray());
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

        }
        #endregion 
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Finds the empty rows in the excel sheet after the specified start row index
        /// </summary>
        private void DoFindEmptyRows()
        {
            lstAffectedRows = new List<long>();
            Range rng = null;
            InitWorkSheet();
            Range excelRange = xlWorkSheet.UsedRange;

            // As with the delete step, the start index counts within UsedRange, and a start past
            // its row count returns an empty list.
            if (intStartRow <= excelRange.Rows.Count)
            {
                for (long lngRow = intStartRow; lngRow <= excelRange.Rows.Count; lngRow++)
                {
                    rng = excelRange.Cells[lngRow, 1];
                    if (xlWorkBook.Application.WorksheetFunction.CountA(rng.EntireRow) == 0)
                    {
                        // Nothing is deleted during this scan, so the sheet row is recorded
                        // without any adjustment.
                        lstAffectedRows.Add(rng.Row);
                    }
                }
            }
        }
        #endregion
    }
}
