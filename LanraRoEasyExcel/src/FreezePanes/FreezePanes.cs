using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;
namespace LanraRo.EasyExcel.FreezePanes
{
    /// <summary>
    /// Freezes the Panes of the given Cell Range
    /// </summary>
    [DisplayName("Freeze Panes")]
    [Designer(typeof(EmptyDesigner))] 
    [ToolboxBitmap(typeof(FreezePanes), "./Images/BR.png")]
    public class FreezePanes : BaseActivity
    {
        #region Properties
        /// <summary>
        /// Cell range
        /// </summary>
        [DisplayName("Cell Range")]
        [RequiredArgument]
        [Category("Input")]
        [Description("Cell Range")]
        public InArgument<string> CellRange { get; set; }
        
        /// <summary>
        /// Freeze Option - Freeze or Unfreeze
        /// </summary>
        [Category("Excel")]
        [Description("Freeze Option")]
        [DisplayName("Freeze Option")]
        [RequiredArgument]
        public FreezePanesEnum FreezeOption { get; set; }

        /// <summary>
        /// Set to true only after the whole freeze or unfreeze, including the save, has completed;
        /// the catch block sets it to false before the exception is handled.
        /// </summary>
        [Description("Returns a Boolean when the execution is completed")]
        [Category("Output")]
        public OutArgument<bool> Output { get; set; }

        /// <summary>
        /// Cell range
        /// </summary>
        private string strCellRange { get; set; }
        
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        /// <summary>
        /// Overwrites execute method to execute the activity's operation
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                strCellRange = CellRange.Get(context);
                DoFreezePanes();
                Output.Set(context, true);
                EndExecution();
            }
            catch (Exception ex)
            {
                Output.Set(context, false);
                HandleException(ex);
            }

        }
        #endregion
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Freeze or Unfreeze the panes based on the selected option
        /// </summary>
        private void DoFreezePanes()
        {
            InitWorkSheet();
            // FreezePanes acts on Application.ActiveWindow, not on a specific sheet, so the
            // workbook has to be activated first or the change would land in whichever window
            // happens to be active.
            xlWorkBook.Activate();
            // Excel freezes above and to the left of the selected cell, so the selection made here
            // decides where the split falls.
            GetSheetRange(strCellRange).Select();
            if (FreezeOption == FreezePanesEnum.FreezePanes)
            {
                // The split is placed from the current selection rather than from SplitRow or
                // SplitColumn, so any range is accepted and only its top-left cell matters.
                xlWorkSheet.Application.ActiveWindow.FreezePanes = true;
            }
            else
            {
                // Both split offsets are reset before FreezePanes is turned off; turning off the
                // freeze alone would leave the window split at the old position.
                xlWorkSheet.Application.ActiveWindow.SplitColumn = 0;
                xlWorkSheet.Application.ActiveWindow.SplitRow = 0;
                xlWorkSheet.Application.ActiveWindow.FreezePanes = false;
            }
            SaveWorkBook(true);
        }
        #endregion
    }

    /// <summary>
    /// Locks a number of continuous rows at the top of the excel sheet against moving
    /// </summary>
    [DisplayName("Freeze Rows")]
    [Designer(typeof(EmptyDesigner))] 
    [ToolboxBitmap(typeof(FreezeRows), "./Images/BR.png")]
    public class FreezeRows : BaseActivity
    {
        #region Properties
        /// <summary>
        /// No of rows to froze
        /// </summary>
        [Category("Excel")]
        [DisplayName("No Rows")]
        [RequiredArgument]
        [Description("No Rows")]
        public InArgument<int> NoRows { get; set; } = 0;

        /// <summary>
        /// Freeze Option - Freeze or Unfreeze
        /// </summary>
        [Category("Excel")]
        [DisplayName("Freeze Option")]
        [Description("Freeze Option")]
        [RequiredArgument]
        public FreezePanesEnum FreezeOption { get; set; }

        /// <summary>
        /// Reports true only when freezing or unfreezing and saving succeeded; an exception sets it
        /// to false.
        /// </summary>
        [Category("Output")]
        [Description("Returns a Boolean when the execution is completed")]
        public OutArgument<bool> Output { get; set; }

        /// <summary>
        /// No of rows to froze
        /// </summary>
        private int intRows { get; set; }
        
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        /// <summary>
        /// Overwrites execute method to execute the activity's operation
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                intRows = NoRows.Get(context);
                DoFreezeRows();
                Output.Set(context, true);
                EndExecution();
            }
            catch (Exception ex)
            {
                Output.Set(context, false);
                HandleException(ex);
            }

        }
        #endregion
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Freeze or Unfreeze the panes based on the selected option
        /// </summary>
        private void DoFreezeRows()
        {
            InitWorkSheet();
            // The row split is applied to the active window, so the target workbook must be
            // brought to the front before SplitRow is set.
            xlWorkBook.Activate();
            if (FreezeOption == FreezePanesEnum.FreezePanes)
            {
                // SplitRow must be set before FreezePanes is enabled so the freeze takes that row
                // count; for example 3 keeps rows 1 to 3 visible while scrolling. A value of 0
                // gives no row split.
                xlWorkSheet.Application.ActiveWindow.SplitRow = intRows;
                xlWorkSheet.Application.ActiveWindow.FreezePanes = true;
            }
            else
            {
                // Unfreezing clears only the row split; any column split from another step stays
                // in place.
                xlWorkSheet.Application.ActiveWindow.SplitRow = 0;
                xlWorkSheet.Application.ActiveWindow.FreezePanes = false;
            }
            SaveWorkBook(true);
        }
        #endregion
    }

    /// <summary>
    /// Locks a number of continuous cols at the first of the excel sheet against moving
    /// </summary>
    [DisplayName("Freeze Columns")]
    [Designer(typeof(EmptyDesigner))] 
    [ToolboxBitmap(typeof(FreezeColumns), "./Images/BR.png")]
    public class FreezeColumns : BaseActivity
    {
        #region Properties
        /// <summary>
        /// No of columns to froze
        /// </summary>
        [Category("Excel")]
        [DisplayName("No Columns")]
        [RequiredArgument]
        [Description("No Columns")]
        public InArgument<int> NoColumns { get; set; } = 0;

        /// <summary>
        /// Freeze Option - Freeze or Unfreeze
        /// </summary>
        [RequiredArgument]
        [Description("Freeze Option")]
        [DisplayName("Freeze Option")]
        [Category("Excel")]
        public FreezePanesEnum FreezeOption { get; set; }

        /// <summary>
        /// Reports true only when freezing or unfreezing and saving succeeded; an exception sets it
        /// to false.
        /// </summary>
        [Category("Output")]
        [Description("Returns a Boolean when the execution is completed")]
        public OutArgument<bool> Output { get; set; }

        /// <summary>
        /// No of columns to froze
        /// </summary>
        private int intCols { get; set; }
        
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        /// <summary>
        /// Overwrites execute method to execute the activity's operation
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                intCols = NoColumns.Get(context);
                DoFreezeCols();
                Output.Set(context, true);
                EndExecution();
            }
            catch (Exception ex)
            {
                Output.Set(context, false);
                HandleException(ex);
            }

        }
        #endregion
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Freeze or Unfreeze the panes based on the selected option
        /// </summary>
        private void DoFreezeCols()
        {
            InitWorkSheet();
            // The column split is applied to the active window, so the target workbook must be
            // activated before SplitColumn is set.
            xlWorkBook.Activate();
            if (FreezeOption == FreezePanesEnum.FreezePanes)
            {
                // SplitColumn must be set before FreezePanes is enabled; for example 2 keeps
                // columns A and B fixed. A value of 0 gives no column split.
                xlWorkSheet.Application.ActiveWindow.SplitColumn = intCols;
                xlWorkSheet.Application.ActiveWindow.FreezePanes = true;
            }
            else
            {
                // Unfreezing clears only the column split; a row split set by Freeze Rows stays.
                xlWorkSheet.Application.ActiveWindow.SplitColumn = 0;
                xlWorkSheet.Application.ActiveWindow.FreezePanes = false;
            }
            SaveWorkBook(true);
        }
        #endregion
    }
}
