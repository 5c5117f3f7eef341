using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.WorkBook
{
    /// <summary>
    /// Moves the sheet named by SheetName within its workbook, placing it before another sheet or
    /// at either end, then saves the workbook.
    /// </summary>
    [ToolboxBitmap(typeof(MoveSheet), "./Images/BR.png")]
    [Designer(typeof(MoveSheetDesigner))]
    [DisplayName("Move Sheet")]
    public class MoveSheet : ExcelActivity
    {
        [Description("Before Sheet")]
        [DisplayName("Before Sheet")]
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> BeforeSheet { get; set; }

        [DisplayName("New Sheet Name")]
        [Description("New Sheet Name")]
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> SheetName { get; set; } = "Sheet1";

        //Local Variables
        string strBeforeSheet { get; set; }
        
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                //Init Params
                strSheetName = SheetName.Get(context);
                //Init Excel
                InitContextVariables(context);

                // Read after InitContextVariables so the target sheet name is available once the
                // workbook context is set up.
                strBeforeSheet = BeforeSheet.Get(context);

                //Do Activity Action
                DoMoveSheet();

                //Close COM Objects
                EndExecution();
            }
            catch (Exception ex)
            {
                // Handle Exception
                HandleException(ex);
            }
        }
        private void DoMoveSheet()
        {
            //Init WorkSheet
            //Noted: Method InitWorkSheet over Interop library
            InitWorkSheet();

            // The lookup runs even for the ":First" and ":Last" markers, so it must tolerate names
            // that are not real sheets.
            int intSheet = GetSheetIndex(strBeforeSheet);

            

            // ":Last" and ":First" are reserved markers rather than sheet names; a sheet actually
            // called ":Last" cannot be used as a target.
            if (strBeforeSheet == ":Last")
            {
                //Move sheet after the last sheet
                xlWorkSheet.Move(After: xlWorkBook.Worksheets[SheetsCount]);
            }
            else if (strBeforeSheet == ":First")
            {
                // Move sheet before the firt sheet index=1 is always the first sheet
                xlWorkSheet.Move(Before: xlWorkBook.Worksheets[1]);
            }
            else
            {
                //Move sheet before the selected sheet
                xlWorkSheet.Move(Before: xlWorkBook.Worksheets[intSheet]);
            }
            //Save WorkBook
            SaveWorkBook(true);
        }
    }
}
