/*
 * Clears the filter criteria of Excel tables (ListObjects) on the worksheet and saves the
 * workbook. It acts on one table picked by 1-based index, or on all of them. Execute reads
 * TableIndex into intTable, runs DoRemoveFilter and reports success in ExecutionResult; in the
 * catch, ExecutionResult is set to false before HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{
    [ToolboxBitmap(typeof(RemoveFilter), "./Images/BR.png")]
    [DisplayName("Remove Filter")]
    [Designer(typeof(EmptyDesigner))]
    public class RemoveFilter : BaseActivity
    {
        #region Parameters

        /// <summary>
        /// The default of -1, like any value of 0 or below, selects every table.
        /// </summary>
        [DisplayName("Table Index")]
        [Category("Input-Option")]
        [RequiredArgument]
        [Description("Table index starts from 1")]
        public InArgument<int> TableIndex { get; set; } = -1;

        [Category("Output")]
        [DisplayName("Execution Result")]
        [Description("Activity is executed successfull or not (boolean result)")]
        public OutArgument<bool> ExecutionResult { get; set; }

        #endregion

        #region Private Variable

        private int intTable { get; set; }

        #endregion


        #region Override Function

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                intTable = this.TableIndex.Get(context);
                DoRemoveFilter();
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

        private void DoRemoveFilter()
        {
            base.InitWorkSheet();
            Microsoft.Office.Interop.Excel.ListObjects tables = xlWorkSheet.ListObjects;

            if (tables !=null && intTable>0)
            {
                // ListObjects is indexed from 1, matching the TableIndex description. A table whose
                // filter buttons are off has no AutoFilter and nothing to show.
                tables[intTable].AutoFilter?.ShowAllData();
            }
            else
            {
                foreach (ListObject table in tables)
                {
                    // ShowAllData shows the hidden rows but keeps the filter buttons. A sheet
                    // without tables skips this loop and is still saved.
                    table.AutoFilter?.ShowAllData();
                }
            }

            base.SaveWorkBook(true);
        }
        #endregion
    }
}
