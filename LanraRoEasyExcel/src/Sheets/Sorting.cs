/*
 * Sorts the rows of a named Excel table on the worksheet by one or more key columns. Execute
 * copies the four arguments into fields. DoSorting finds the table, turns the column names or
 * indexes into 1-based table column positions, adds one worksheet sort field per key, applies the
 * sort to the whole table range and saves. Result is true on success and false when any step
 * throws.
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
    [DisplayName("Sorting")]
    [ToolboxBitmap(typeof(Sorting), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    public class Sorting : BaseActivity
    {
        #region InArgument

        [Category("Input")]
        [DisplayName("Table Name")]
        [Description("Table Name")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        [Category("Input")]
        [DisplayName("Column Names")]
        [Description("Column Names")]
        public InArgument<string[]> ColumnNames { get; set; }

        [Category("Input")]
        [DisplayName("Column Indexes")]
        [Description("Column Indexes")]
        public InArgument<int[]> ColumnIndexes { get; set; }

        /// <summary>
        /// Entries pair with the key columns by position; 0 sorts ascending and any other value
        /// sorts descending.
        /// </summary>
        [Category("Input")]
        [DisplayName("Sorting Order")]
        [Description("Sorting Order (0=Ascending , 1=Descending)")]
        public InArgument<int[]> SortingOrder { get; set; }
        #endregion

        #region OutArgument

        [Category("Output")]
        [DisplayName("Result")]
        [Description("Process is completed or not")]
        [RequiredArgument]
        public OutArgument<bool> Result { get; set; }

        #endregion

        #region Private Variables
        private string strTableName { get; set; }
        private string[] arrCols { get; set; }
        private int[] arrColindexes { get; set; }
        private int[] arrOrder { get; set; }
        /// <summary>
        /// Set by DoSorting and read by GetColumnIndex, so the table must be found before names are
        /// resolved.
        /// </summary>
        private ListObject tblExcel;

        #endregion


        #region Override Function

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The check sees only whether the arguments are bound; an empty array still passes.
            if (ColumnNames == null && ColumnIndexes==null)
            {
                System.Activities.Validation.ValidationError validationError =
                    new System.Activities.Validation.ValidationError("Column Names/Column Indexes are mandatory");
                metadata.AddValidationError(validationError);
            }
        }
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                strTableName = this.TableName.Get(context);
                arrCols = this.ColumnNames.Get(context);
                arrColindexes = this.ColumnIndexes.Get(context);
                arrOrder = this.SortingOrder.Get(context);

                DoSorting();

                Result.Set(context, true);
                base.EndExecution();
            }
            catch (Exception ex)
            {
                Result.Set(context, false);
                HandleException(ex);
            }
        }




        #endregion

        #region Internal Functions

        private void DoSorting()
        {
            List<int> lstDataCols = new List<int>();
            Range rngColumns = null;
            int tblIndex = 0;

            // The table of an earlier run is dropped, so a name that is not found fails instead of
            // sorting that table again.
            tblExcel = null;
            base.InitWorkSheet();

            // Table names match case-insensitively and the first match wins. With no match,
            // tblIndex stays 0 and tblExcel stays null, so later steps throw and Result becomes
            // false.
            for (int i = 1, loopTo = xlWorkSheet.ListObjects.Count; i <= loopTo; i++)
            {
                if (strTableName.ToUpper() == xlWorkSheet.ListObjects[i].Name.ToUpper())
                {
                    tblIndex = i;
                    break;
                }
            }
            if (tblIndex > 0)
            {
                // Sort fields stay on the worksheet's Sort object between sorts, so they are
                // cleared before this run's keys are added.
                xlWorkSheet.Sort.SortFields.Clear();
                tblExcel = xlWorkSheet.ListObjects[tblIndex];
            }

            // Names take precedence; the indexes are used only when names are null or an empty
            // array, and a null index array then throws.
            if (arrCols!=null && arrCols.Length > 0)
            {
                for (int i = 0; i < arrCols.Length; i++)
                {
                    lstDataCols.Add(GetColumnIndex(arrCols[i]));
                }
            }else
            {
                lstDataCols.AddRange(arrColindexes.ToList());
            }

            // Without orders every key sorts ascending, e.g. three keys get {0,0,0}. A given array
            // needs one entry per key, or the loop below runs past its end.
            if (arrOrder==null || arrOrder.Length==0)
            {
                arrOrder = Enumerable.Repeat(0, lstDataCols.Count()).ToArray();
            }

            for (int cols = 0; cols < lstDataCols.Count(); cols++)
            {
                // The first key added is the primary sort key; later keys break ties in list
                // order.
                rngColumns = tblExcel.ListColumns[lstDataCols[cols]].Range;
                
                xlWorkSheet.Sort.SortFields.Add(rngColumns, XlSortOn.xlSortOnValues, arrOrder[cols] == 0 ? XlSortOrder.xlAscending : XlSortOrder.xlDescending, Type.Missing, XlSortDataOption.xlSortNormal);
            }
            
            // The range includes the header row, which Header = xlYes keeps in place;
            // xlSortColumns sorts the rows top to bottom, and MatchCase = false ignores case.
            xlWorkSheet.Sort.SetRange(tblExcel.Range);
            xlWorkSheet.Sort.Header = XlYesNoGuess.xlYes;
            xlWorkSheet.Sort.MatchCase = false;
            xlWorkSheet.Sort.Orientation = XlSortOrientation.xlSortColumns;
            xlWorkSheet.Sort.SortMethod = XlSortMethod.xlPinYin;
            xlWorkSheet.Activate();
            xlWorkSheet.Sort.Apply();

            base.SaveWorkBook(true);
        }

        /// <summary>
        /// Returns the 1-based position of the first column whose name equals colName exactly, with
        /// case counted, or 0 when no column matches.
        /// </summary>
        private int GetColumnIndex(string colName)
        {
            int colIndex = 0;
            for (int i = 1, loopTo = tblExcel.ListColumns.Count; i <= loopTo; i++)
            {
                if (tblExcel.ListColumns[i].Name == colName)
                {
                    colIndex = i;
                    break;
                }

            }

            return colIndex;
        }
        #endregion
    }
}
