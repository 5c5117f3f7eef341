/*
 * Collects the hyperlinks inside a given cell range and returns them two ways: as an array of link
 * addresses and as a table of display text, address and A1-style cell. Execute loads the workbook
 * variables and reads CellRange, DoExtractHyperLinks fills arrResult and dtResult, and both are
 * written to the outputs before EndExecution. Exceptions go to HandleException and leave the
 * outputs unset.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;
using System.Data;

namespace LanraRo.EasyExcel.Sheets
{
    [DisplayName("Extract HyperLinks")]
    [ToolboxBitmap(typeof(ExtractHyperLinks), "./Images/BR.png")]
    [Designer(typeof(ExtractHyperLinksDesigner))]
    public class ExtractHyperLinks : BaseActivity
    {
        #region InArgument

        [Category("Input")]
        [DisplayName("Cell Range")]
        [Description("Cell Range")]
        [RequiredArgument]
        public InArgument<string> CellRange { get; set; }

        #endregion

        #region OutArgument

        [Category("Output")]
        [DisplayName("Result")]
        [Description("Result is string array")]
        public OutArgument<String[]> Result { get; set; }

        [Category("Output")]
        [DisplayName("Url Table")]
        [Description("Url Table")]
        public OutArgument<DataTable> UrlTable { get; set; }
        #endregion

        #region Private Variable

        private string strCell { get; set; }
        private string[] arrResult { get; set; }
        private DataTable dtResult { get; set; }

        #endregion

        #region Override Function

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                strCell = this.CellRange.Get(context);
                DoExtractHyperLinks();
                Result.Set(context,arrResult);
                UrlTable.Set(context, dtResult);
                base.EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion

        #region Internal Function

        private void DoExtractHyperLinks()
        {
            base.InitWorkSheet();
            List<string> lstResult = new List<string>();
            // Both results are rebuilt on each run, so a missing range or a range without links
            // gives a null array and an empty table rather than values from an earlier run.
            arrResult = null;
            dtResult = getTable();

            Range rngCells = GetSheetRange(strCell);
            if (rngCells !=null)
            {
                foreach (Hyperlink rowHl in rngCells.Cells.Hyperlinks)
                {
                    lstResult.Add(rowHl.Address);
                    // CellInfo joins the column letters of the link's range with its row, e.g.
                    // column 28, row 5 gives AB5.
                    dtResult.Rows.Add(rowHl.TextToDisplay, rowHl.Address, GetExcelColumnName(rowHl.Range.Column)+ rowHl.Range.Row);
                }

                // An empty list leaves arrResult null rather than an empty array.
                arrResult = (lstResult.Count > 0) ? lstResult.ToArray() : arrResult;

            }
        }
        private DataTable getTable()
        {
            return new DataTable()
            {
                Columns = { { "DisplayText", typeof(string) },
                {"Url",typeof(string) },
                {"CellInfo",typeof(string) }
                }
            };
        }

        /// <summary>
        /// Converts a 1-based column number to letters in base 26 with no zero digit. For 28:
        /// remainder 1 gives B and the number becomes 1; remainder 0 then gives A, so the result is
        /// AB. Numbers of 0 or below give an empty string.
        /// </summary>
        private string GetExcelColumnName(int columnNumber)
        {
            int iCol = columnNumber;
            string strAlpha = string.Empty;
            int iRemain;

            while (iCol > 0)
            {
                iRemain = (iCol - 1) % 26;
                strAlpha = Convert.ToChar(65 + iRemain).ToString() + strAlpha;
                iCol = (iCol - iRemain) / 26;
            }
            return strAlpha;
        }

        #endregion
    }
}
