/*
 * Calls Excel's Workbook.RefreshAll, which refreshes all external data ranges and PivotTables, and
 * then saves the workbook. Execute ignores the bool returned by DoRefreshAll.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Sheets
{
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Refresh All")]
    [ToolboxBitmap(typeof(RefreshAll), "./Images/BR.png")]
    public class RefreshAll : BaseActivity
    {
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                DoRefreshAll();
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        private bool DoRefreshAll()
        {
            bool isRefreshed = false;
            // Opens the sheet through the base class before the workbook-level refresh.
            InitWorkSheet();

            xlWorkBook.RefreshAll();
            SaveWorkBook(true);
            return isRefreshed;
        }
    }
}
