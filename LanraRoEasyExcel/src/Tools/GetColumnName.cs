/*
 * Converts a 1-based column number into its Excel letter name without opening any workbook.
 * Execute reads ColumnIndex, and GetExcelColumnName builds the letters from right to left and
 * writes them to ColumnName.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Tools
{
    [ToolboxBitmap(typeof(GetColumnName), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Get Column Name")]
    public class GetColumnName : CodeActivity
    {
        [DisplayName("Column Index")]
        [Description("Column Index")]
        [Category("Input")]
        public InArgument<int> ColumnIndex { get; set; }

        [Category("Output")]
        [Description("Column Name")]
        [DisplayName("Column Name")]
        [RequiredArgument]
        public OutArgument<string> ColumnName { get; set; }

        //Local Variables
        private int intColumn { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                // ColumnIndex is not a required argument, so an unset value arrives as 0 and gives
                // an empty name.
                intColumn = ColumnIndex.Get(context);
                ColumnName.Set(context, GetExcelColumnName(intColumn));
            }
            catch (Exception ex)
            {
                //Remove this line if you want to stop the Flow when exception appears
                throw ex;
            }
        }
        /// <summary>
        /// This is the same bijective base-26 routine as GetColumnNameByIndex in BaseOpenXml.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                // For example, 52 gives modulo 51 % 26 = 25, which is Z, and dividend (52-25)/26 =
                // 1. Then it gives modulo 0, which is A, so the result is AZ.
                modulo = (dividend - 1) % 26;

                // Range First letter from (A-Z) from 65 to 90. (a-z) from 97-122
                columnName = Convert.ToChar(65 + modulo) + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }
    }
}
