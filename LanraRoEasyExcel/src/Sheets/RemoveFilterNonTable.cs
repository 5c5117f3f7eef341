/*
 * Turns off the worksheet's own AutoFilter, the one set on a plain range rather than inside a
 * table, and saves the workbook. ExecutionResult becomes true once DoRemoveFilterNonTable returns,
 * or false in the catch before HandleException runs.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{
    [ToolboxBitmap(typeof(RemoveFilterNonTable), "./Images/BR.png")]
    [DisplayName("RemoveFilter NonTable")]
    [Designer(typeof(EmptyDesigner))]
    public class RemoveFilterNonTable : BaseActivity
    {
        [Category("Output")]
        [DisplayName("Execution Result")]
        [Description("Activity is executed successfull or not (boolean result)")]
        public OutArgument<bool> ExecutionResult { get; set; }


        #region Override Function
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                DoRemoveFilterNonTable();
                ExecutionResult.Set(context, true);
                base.EndExecution();
            }
            catch (Exception ex)
            {
                ExecutionResult.Set(context, false);
                HandleException(ex);
            }
        }

        #endregion

        #region Internal Function
        private void DoRemoveFilterNonTable()
        {
            base.InitWorkSheet();
            // Setting AutoFilterMode to false removes the filter buttons and shows any rows the
            // filter hid; a sheet without such a filter is left as it is.
            xlWorkSheet.AutoFilterMode = false;
            base.SaveWorkBook(true);
            
        }

        #endregion
    }
}
