/*
 * Replaces text within a given cell range and reports whether the replacement succeeded. Execute
 * reads the range, search text and replacement text into fields. DoFindReplace then opens the
 * sheet, runs Excel's Range.Replace searching row by row, saves the workbook and returns Replace's
 * boolean as Output. MatchCase and FindOption are plain properties fixed at design time, not
 * workflow arguments.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{
    [ToolboxBitmap(typeof(FindReplace), "./Images/BR.png")]
    [DisplayName("Find & Replace")]
    [Designer(typeof(EmptyDesigner))]
    public class FindReplace : BaseActivity
    {
        [Category("Input")]
        [Description("Cell Range")]
        [DisplayName("Cell Range")]
        [RequiredArgument]
        public InArgument<string> CellRange { get; set; }

        [Category("Input")]
        [Description("Find Text")]
        [DisplayName("Find Text")]
        [RequiredArgument]
        public InArgument<string> FindText { get; set; }

        [Category("Input")]
        [Description("Replace Text")]
        [DisplayName("Replace Text")]
        [RequiredArgument]
        public InArgument<string> ReplaceText { get; set; }



        [RequiredArgument]
        [Category("Input-Option")]
        [DisplayName("Match Case")]
        [Description("MatchCase")]
        public bool MatchCase { get; set; }

        [Category("Input-Option")]
        [Description("Find Option")]
        [DisplayName("Find Option")]
        [RequiredArgument]
        public FindReplaceEnum FindOption { get; set; } = FindReplaceEnum.Formulas;

        [Category("Output")]
        [Description("Returns a Boolean indicating characters in cells within the specified range")]
        public OutArgument<bool> Output { get; set; }

        private string strCell { get; set; }
        private string strSearch { get; set; }
        private string strReplace { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                strCell = CellRange.Get(context);
                strSearch = FindText.Get(context);
                strReplace = ReplaceText.Get(context);
                Output.Set(context, DoFindReplace());
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private bool DoFindReplace()
        {
            InitWorkSheet();
            // Replace works on the whole range at once and returns a bool rather than a match
            // count.
            var foundResult = GetSheetRange(strCell).Replace(strSearch, strReplace, (int)FindOption, Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows, MatchCase);
            // The save runs whatever Replace returned.
            SaveWorkBook(true);
            return foundResult;
        }
    }
}
