/*
 * Returns the 1-based numbers of the rows that the named sheet marks hidden, read through the Open
 * XML base class. Execute loads the arguments, and DoGetHiddenRows opens the sheet and filters its
 * rows. The list is set to Result before the document is closed.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace LanraRo.EasyExcel.External.Sheets
{
    [ToolboxBitmap(typeof(GetHiddenRows), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Get Hidden Rows")]
    public class GetHiddenRows : BaseOpenXml
    {
        [Category("Output")]
        [DisplayName("Hidden Row")]
        [Description("Return list of integer")]
        [RequiredArgument]
        public OutArgument<List<int>> Result { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                InitContextVariables(context);
                Result.Set(context, DoGetHiddenRows());
                EndExecution();
            }
            catch (Exception ex)
            {
                // Handle Exception
                HandleException(ex);
            }
        }
        public List<int> DoGetHiddenRows()
        {
            InitSheet();

            // Only rows that exist as Row elements with Hidden set to true are returned, so a row
            // with no Row element is never listed. RowIndex is the sheet's own row number, for
            // example 5 for row 5.
            return OpenXmlWorkSheet.Descendants<Row>()
                .Where(r => r.Hidden != null && r.Hidden.Value)
                .Select(r => Convert.ToInt32(r.RowIndex.Value)).ToList();
        }
    }
}
