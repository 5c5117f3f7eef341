/*
 * Reports the column of the sheet's last used cell, both as a 1-based index and as a column
 * letter. Execute loads the inputs through the base class and lets DoFindLastColumn compute both
 * values. It then sets the two outputs and calls EndExecution, and any exception is passed to
 * HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Sheets
{
    [ToolboxBitmap(typeof(FindLastColumn), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Find LastColumn")]
    public class FindLastColumn : BaseActivity
    {
        [Category("Output")]
        [DisplayName("Column Index")]
        [RequiredArgument]
        [Description("Column index starts with one")]
        public OutArgument<int> ColumnIndex { get; set; }

        [Category("Output")]
        [Description("Return the Column Name")]
        [DisplayName("Column Name")]
        public OutArgument<string> ColumnName { get; set; }

        private int intColIndex { get; set; }

        private string strColName { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                DoFindLastColumn();
                ColumnIndex.Set(context, intColIndex);
                ColumnName.Set(context, strColName);
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void DoFindLastColumn()
        {
            InitWorkSheet();

            // xlCellTypeLastCell is the bottom-right corner of the used range, so its column can
            // come from a different row than the last row.
            var lastCell = xlWorkSheet.Cells.SpecialCells(Microsoft.Office.Interop.Excel.XlCellType.xlCellTypeLastCell);
            intColIndex = lastCell.Column;
            // A whole column's Address has the form "$AB:$AB" for index 28; splitting on ':' and
            // removing '$' leaves "AB".
            strColName = xlWorkSheet.Columns[intColIndex].Address;
            if (!string.IsNullOrEmpty(strColName))
            {
                strColName = strColName.Split(new[] { ':' })[0].Replace("$", "");
            }
        }
    }
}
