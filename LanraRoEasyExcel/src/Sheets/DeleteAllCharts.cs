/*
 * Removes every embedded chart from the worksheet and saves the workbook. Execute loads the
 * workbook variables from the context, DoDeleteAllGraph calls InitWorkSheet before it uses
 * xlWorkSheet, and EndExecution runs last; any exception goes to HandleException instead.
 */
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;

namespace LanraRo.EasyExcel.Sheets
{
    [DisplayName("Delete All Charts")]
    [ToolboxBitmap(typeof(DeleteAllCharts), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    public class DeleteAllCharts : BaseActivity
    {
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                DoDeleteAllGraph();
                base.EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void DoDeleteAllGraph()
        {
            base.InitWorkSheet();
            ChartObjects chartObjs = (ChartObjects)xlWorkSheet.ChartObjects(Type.Missing);
            // With no charts the Delete call is skipped, but the workbook is still saved.
            if ((chartObjs != null) && (chartObjs.Count > 0))
                chartObjs.Delete();
            base.SaveWorkBook(true);
        }
    }
}
