using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{
    /// <summary>
    /// Workflow step that deletes rows given as numbers or "from:to" ranges, then saves the
    /// workbook.
    /// </summary>
    [ToolboxBitmap(typeof(DeleteRows), "./Images/BR.png")]
    [DisplayName("Delete Rows")]
    [Designer(typeof(EmptyDesigner))]
    public class DeleteRows : BaseActivity
    {
        #region InArgument

        [Category("Input")]
        [DisplayName("Row Range")]
        [Description("Range like {1,3:5,8}")]
        [RequiredArgument]
        public InArgument<string[]> RowRange { get; set; }
        
        #endregion

        #region Private Variable

        private string[] arrRowRange { get; set; }
        #endregion

        #region Override Function

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                arrRowRange = this.RowRange.Get(context);
                DoDeleteRows();
                base.EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion

        #region Internal Function

        private void DoDeleteRows()
        {
            long fromRange = 0;
            long toRange = 0;
            List<long> rowNums = new List<long>();
            long count = 0;

            base.InitWorkSheet();
            // Row numbers below are indexes into the used range, counted from its first cell, and
            // not from the sheet's first row.
            Range range = xlWorkSheet.UsedRange;
            foreach (string rowR in arrRowRange)
            {
                if (rowR.IndexOf(":") >0)
                {
                    fromRange = Convert.ToInt64(rowR.Split(':')[0]);
                    toRange = Convert.ToInt64(rowR.Split(':')[1]);

                    // Ranges are inclusive, so "3:5" adds 3, 4 and 5. A range whose start is
                    // greater than its end adds nothing.
                    for (long row = fromRange; row <= toRange; row++)
                    {
                        rowNums.Add(row);
                    }
                }else
                {
                    rowNums.Add(Convert.ToInt64(rowR));
                }
            }

            // Rows are deleted one by one in ascending order, each row once even when entries
            // overlap. Each deletion moves the rows beneath it up by one, so the index is reduced by
            // the number already deleted. For {3,5}, row 3 is deleted first, and the old row 5 is
            // then deleted at index 4.
            foreach (long rNum in rowNums.Distinct().OrderBy(a=>a))
            {
                range.Cells[rNum-count,1].EntireRow.Delete();
                count = count + 1;
            }

            base.SaveWorkBook(true);
        }
        #endregion
    }
}
