/*
 * Selects a cell range in the worksheet and reports through Output whether that finished. Execute
 * reads the address and calls DoSelectCell. DoSelectCell activates the workbook, resolves the
 * range with GetSheetRange, selects and activates it, and saves.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using System.Drawing.Imaging;

namespace LanraRo.EasyExcel.Sheets
{    
    [DisplayName("Select Cell")]
    [Designer(typeof(EmptyDesigner))]
    [ToolboxBitmap(typeof(SelectCell), "./Images/BR.png")]
    public class SelectCell : BaseActivity
    {        
        [RequiredArgument]
        [Category("Input")]
        [Description("Cell Range")]
        [DisplayName("Cell Range")]
        public InArgument<string> CellRange { get; set; }

        [Category("Output")]
        [Description("Returns a Boolean when the execution is completed")]
        public OutArgument<bool> Output { get; set; }

        private string strCellRange { get; set; }

        /// <summary>
        /// Main execut function
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);

                strCellRange = CellRange.Get(context);

                DoSelectCell();

                // This is set only after DoSelectCell returns. Any exception there or earlier goes
                // to the catch, which sets false before HandleException runs.
                Output.Set(context, true);
                
                EndExecution();
            }
            catch (Exception ex)
            {                
                Output.Set(context, false);
                HandleException(ex);
            }
        }

        /// <summary>
        /// Actual Execution begins here. It selects the cell mentioned
        /// </summary>
        private void DoSelectCell()
        {
            InitWorkSheet();
            // Excel can select a range only on the active sheet of the active workbook, so the
            // workbook is activated before Select.
            xlWorkBook.Activate();
            // The range is used directly here. If GetSheetRange returns null, Select throws and
            // Execute's catch sets Output to false.
            var cellRange = GetSheetRange(strCellRange);
            cellRange.Select();
            cellRange.Activate();
            SaveWorkBook(true);
        }
    }
}
