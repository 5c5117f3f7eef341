/*
 * Lists the letter names of every column that the Open XML column definitions of the named sheet
 * mark as hidden. Execute loads the arguments, and GetHiddenCols opens the sheet through InitSheet
 * and expands each hidden definition into single column names. The list is written to Result
 * before the document is closed.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.External.Sheets
{
    [ToolboxBitmap(typeof(GetHiddenColumns), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Get Hidden Columns")]
    public class GetHiddenColumns : BaseOpenXml
    {
        [Category("Output")]
        [DisplayName("Hidden Columns")]
        [Description("Return list of string")]
        [RequiredArgument]
        public OutArgument<List<string>> Result { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                InitContextVariables(context);
                // If anything before this point fails and ContinueOnError is true, Result is never
                // set.
                Result.Set(context, GetHiddenCols());
                EndExecution();
            }
            catch (Exception ex)
            {
                // Handle Exception
                HandleException(ex);
            }
        }
        public List<string> GetHiddenCols()
        {
            InitSheet();
            List<string> hiddenColsList = new List<string>();
            var colList = OpenXmlWorkSheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Column>();
            uint column;

            // A Hidden attribute that is absent means visible, so the null check is made before
            // Value is read.
            List<DocumentFormat.OpenXml.Spreadsheet.Column> colHidden = colList
                .Where(c => c.Hidden != null && c.Hidden.Value).ToList();
            foreach (DocumentFormat.OpenXml.Spreadsheet.Column col in colHidden)
            {
                // One Column element covers the range Min to Max, both inclusive. For example, Min
                // 2 and Max 4 add B, C and D.
                for (column = col.Min.Value; column <= col.Max.Value; column++)
                {
                    hiddenColsList.Add(GetColumnNameByIndex((int)column));
                }
            }

            return hiddenColsList;
        }
    }
}
