/*
 * Copies a cell range so it can be pasted elsewhere. Execute reads the address, and
 * DoCopyToClipboard resolves it with GetSheetRange and copies it. EndExecution follows unless an
 * exception is passed to HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Sheets
{
    [DisplayName("CopyTo Clipboard")]
    [Designer(typeof(EmptyDesigner))]
    [ToolboxBitmap(typeof(CopyToClipboard), "./Images/BR.png")]
    public class CopyToClipboard : BaseActivity
    {        
        [DisplayName("Cell Range")]
        [Description("Cell Range")]
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Cell { get; set; }

        private string strCell { get; set; }

        /// <summary>
        /// MaIn execute method of the activity
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);

                strCell = Cell.Get(context);

                DoCopyToClipboard();

                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Actual functionality begins  here.
        /// </summary>
        private void DoCopyToClipboard()
        {
            InitWorkSheet();

            var cells = GetSheetRange(strCell);

            if (cells != null)
            {                
                // No destination range is given here; missValue fills that parameter of
                // Range.Copy.
                cells.Copy(missValue);
                // Saving happens only when the range was found. It passes false, unlike the true
                // that ColumnMove and SelectCell pass.
                SaveWorkBook(false);
            }            
        }
    }
}
