/*
 * Deletes a set of worksheet columns, given as letters or letter spans, in one operation and saves
 * the workbook. Execute loads the workbook variables and reads the ColumnsRange array into
 * arrColRange. DoDeleteColumns turns each entry into an absolute column reference and deletes all
 * of them together, and then SaveWorkBook and EndExecution run; exceptions go to HandleException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{
    [ToolboxBitmap(typeof(DeleteColumns), "./Images/BR.png")]
    [DisplayName("Delete Columns")]
    [Designer(typeof(EmptyDesigner))]
    public class DeleteColumns : BaseActivity
    {
        #region InArgument

        [Category("Input")]
        [DisplayName("Columns Range")]
        [Description("Range like {A:A,B:D,F:I,AA}")]
        [RequiredArgument]
        public InArgument<string[]> ColumnsRange { get; set; }

        #endregion

        #region Private Variable
        
        private string[] arrColRange { get; set; }

        #endregion

        #region Override Function

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                arrColRange = this.ColumnsRange.Get(context);
                DoDeleteColumns();
                base.EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

        }

        #endregion

        #region Internal Function

        private void DoDeleteColumns()
        {
            string strCol=string.Empty;
            base.InitWorkSheet();
            List<string> listCols = new List<string>();


            // A colon after the first character marks a span; anything else is one column.
            // {A:A,B:D,AA} becomes $A:$A,$B:$D,$AA:$AA.
            foreach (string colRange in arrColRange)
            {
                if (colRange.IndexOf(":")>0)
                {
                    strCol = "$" + colRange.Split(':')[0] + ":$" + colRange.Split(':')[1];
                }
                else 
                {
                    strCol = "$" + colRange + ":$" + colRange;
                }

                listCols.Add(strCol);
            }

            // All areas go into one multi-area Range and are deleted in a single call, so an
            // earlier deletion never shifts the letters of a later one.
            xlWorkSheet.Range[string.Join(",",listCols.ToArray()), Type.Missing].EntireColumn.Delete();
            base.SaveWorkBook(true);
        }

        #endregion
    }
}
