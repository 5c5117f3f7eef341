/*
 * Reports whether the range named by Cell is fully merged. Execute loads the workbook variables,
 * reads Cell into strCell and writes the outcome of DoIsMergedCells to Result; on an exception
 * HandleException runs and Result is not set.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using Microsoft.Office.Interop.Excel;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Sheets
{
    [ToolboxBitmap(typeof(IsMergedCell), "./Images/BR.png")]
    [DisplayName("IsMerged Cell")]
    [Designer(typeof(EmptyDesigner))]
    public class IsMergedCell : BaseActivity
    {
        #region Parameter

        [Category("Input")]
        [DisplayName("Cell")]
        [Description("Cell")]
        [RequiredArgument]
        public InArgument<string> Cell { get; set; }

        [Category("Output")]
        [DisplayName("Result")]
        [Description("Result")]
        public OutArgument<bool> Result { get; set; }

        #endregion

        #region Private Variable

        /// <summary>
        /// Holds the Cell argument of the current run for DoIsMergedCells, which takes no
        /// parameters.
        /// </summary>
        private string strCell { get; set; }
        
        #endregion

        #region Public Methods

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                strCell = this.Cell.Get(context);

                Result.Set(context, DoIsMergedCells());
                base.EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        #endregion

        #region Internal Functions

        private bool DoIsMergedCells()
        {
            // False is also the answer when GetSheetRange returns null for the given address.
            bool blnResult = false;
            base.InitWorkSheet();
            Range rngCell = GetSheetRange(strCell);
            if (rngCell!=null)
            {
                // MergeCells is true when every cell is merged and Null (DBNull) when only some are,
                // which gives false.
                blnResult = rngCell.MergeCells is true;
            }

            return blnResult;
        }
        #endregion
    }
}
