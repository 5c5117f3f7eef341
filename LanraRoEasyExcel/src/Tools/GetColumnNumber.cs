using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Tools
{
    [ToolboxBitmap(typeof(GetColumnNumber), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Get Column Number")]
    public class GetColumnNumber : CodeActivity
    {
        [DisplayName("Column Name")]
        [Description("Column Name")]
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }

        [Category("Output")]
        [DisplayName("Column Index")]
        [Description("Column Index")]
        public OutArgument<int> ColumnIndex { get; set; }

        //Local Variables
        private string strColumnName { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                strColumnName = ColumnName.Get(context);
                ColumnIndex.Set(context, GetExcelColumnNumber(strColumnName));
            }
            catch (Exception ex)
            {
                //Remove this line if you want to stop the Flow when exception appears
                throw ex;
            }
        }
        /// <summary>
        /// Converts column letters to a 1-based number, e.g. "AB" gives 1*26+2 = 28. Case is
        /// ignored and an empty string returns 0.
        /// </summary>
        private int GetExcelColumnNumber(string columnName)
        {
            //Convert ColumnName To Upper Characters
            columnName = columnName.ToUpperInvariant();

            int sum = 0;
            //Loop through each character in the String
            for (int i = 0; i < columnName.Length; i++)
            {
                char character = columnName[i];

                //Check that the character isn't a number, and throw an error if it is.
                if (char.IsDigit(character))
                {
                    // Only digits are rejected; other non-letters still add (character - 'A' + 1)
                    // and produce an unrelated number.
                    throw new ArgumentNullException("Invalid column name parameter on character " + character);
                }

                //Multiply the total value so far by 26 for the calculation
                sum *= 26;

                // Long names can overflow int silently, since the arithmetic is unchecked by
                // default.
                sum += (character - 'A' + 1);
            }
            return sum;

        }
    }
}
