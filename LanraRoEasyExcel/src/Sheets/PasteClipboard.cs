/*
 * Pastes the clipboard contents into a given range and saves. The range is selected first, and
 * then Worksheet.Paste is called with its optional arguments left unset, so Excel pastes at the
 * current selection.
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
    [DisplayName("Paste Clipboard")]
    [Designer(typeof(PasteSpecialDesigner))]
    [ToolboxBitmap(typeof(PasteClipboard), "./Images/BR.png")]
    public class PasteClipboard : BaseActivity
    {
        [DisplayName("Cell Range")]
        [Category("Input")]
        [RequiredArgument]
        [Description("Cell Range")]
        public InArgument<string> Cell { get; set; }

        private string strCell { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                strCell = Cell.Get(context);
                DoPasteClipboard();
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private void DoPasteClipboard()
        {
            InitWorkSheet();
            // The selection is what gives Paste its target.
            GetSheetRange(strCell).Select();
            xlWorkSheet.Paste(this.missValue, this.missValue);
            SaveWorkBook(true);
        }
    }
}
