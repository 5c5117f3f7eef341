/*
 * Returns the row number of the sheet's last used cell. It follows the same load, compute, set
 * output, EndExecution sequence as the other sheet activities, and errors go to HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Sheets
{
    [DisplayName("Find LastRow")]
    [Designer(typeof(EmptyDesigner))]
    [ToolboxBitmap(typeof(FindLastRow), "./Images/BR.png")]
    public class FindLastRow : BaseActivity
    {
        [Category("Output")]
        [DisplayName("Row Index")]
        [RequiredArgument]
        [Description("Return the row index")]
        public OutArgument<int> RowIndex { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                RowIndex.Set(context, DoFindLastRow());
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private int DoFindLastRow()
        {
            InitWorkSheet();
            // The last cell is the bottom-right corner of the used range, so its row can be the
            // last formatted row rather than the last row holding values.
            var lastCell = xlWorkSheet.Cells.SpecialCells(Microsoft.Office.Interop.Excel.XlCellType.xlCellTypeLastCell);

            return lastCell.Row;
        }
    }
}
