/*
 * Base for workflow activities that work on an Excel workbook handed to them through the workflow
 * data context. The needed call order is InitContextVariables first, to read the arguments, wait
 * the configured delay and fetch the workbook; then InitWorkSheet once strSheetName is set; then
 * the range getters. The getters return null until InitWorkSheet has marked a worksheet as opened.
 * Each run ends in SaveWorkBook, EndExecution or HandleException, and all three release the
 * current worksheet and force a garbage collection.
 */
#region Imports

using System;
using System.Activities;
using System.Diagnostics;
using System.Threading.Tasks;
using Excel = Microsoft.Office.Interop.Excel;
using LanraRo.EasyExcel.Utilities;
using System.ComponentModel;

#endregion Imports

#pragma warning disable CS0219

namespace LanraRo.EasyExcel.Base
{
    public abstract class ExcelActivity : CodeActivity
    {
        #region Start

        /// <summary>
        /// When true, HandleException only traces the error message instead of rethrowing it.
        /// </summary>
        [DisplayName("ContinueOn Error")]
        [Description("ContinueOn Error")]
        [Category("Common")]
        [RequiredArgument]
        public InArgument<bool> ContinueOnError { get; set; } = false;

        /// <summary>
        /// The number of seconds the activity blocks before it fetches the workbook; the default of
        /// 3 means a three-second wait on every run.
        /// </summary>
        [DisplayName("Delay")]
        [RequiredArgument]
        [Description("Delay is in seconds")]
        [Category("Input-Option")]
        public InArgument<short> Delay { get; set; } = 3;

        #endregion Start

        #region Declaration

        // Common Variables Used for Excel Operations

        protected object missValue = System.Reflection.Missing.Value;
        /// <summary>
        /// Set from the data context by SetWorkbook; InitWorkSheet and every range getter depend on
        /// it.
        /// </summary>
        protected Excel.Workbook xlWorkBook;
        protected Excel.Worksheet xlWorkSheet;
        protected string strSheetName { get; set; }
        protected short SheetIndex { get; set; }
        /// <summary>
        /// Set to true only by a successful InitWorkSheet; the range getters check it before
        /// touching any sheet.
        /// </summary>
        protected bool IsWorkSheetOpened;
        protected short intDelay { get; set; }
        protected bool blnContinueOnError { get; set; }
        protected string ParamFileName { get; set; }
        #endregion Declaration

        #region Common

        /// <summary>
        /// The order matters: the delay must be read before BaseExecute waits on it, and
        /// SetWorkbook has to run before any worksheet lookup.
        /// </summary>
        protected void InitContextVariables(CodeActivityContext context)
        {
            intDelay = Delay.Get(context);
            blnContinueOnError = ContinueOnError.Get(context);
            BaseExecute();
            SetWorkbook(context);
        }
        protected void BaseExecute()
        {
            // This blocks the calling thread for the whole delay rather than yielding.
            Task.Delay(TimeSpan.FromSeconds(intDelay)).Wait();
        }

        private void SetWorkbook(CodeActivityContext context)
        {
            // The activity must run inside a scope whose data context exposes a property named
            // WorkBookObj holding an ExcelParam; the workbook and file path are copied from it.
            Main.ExcelParam param = context.DataContext.GetProperties()["WorkBookObj"].GetValue(context.DataContext) as Main.ExcelParam;
            xlWorkBook = param.ExcelWorkBook;
            ParamFileName = param.FilePath;
        }

        /// <summary>
        /// Excel worksheet indexes start at 1, so 0 stands for "not found". With sheets Data and
        /// Summary and strSheetName set to Summary, the loop stops at 2.
        /// </summary>
        protected void InitWorkSheet()
        {
            IsWorkSheetOpened = false;
            SheetIndex = 0;
            if (!string.IsNullOrEmpty(strSheetName))
            {
                for (short ctr = 1; ctr <= xlWorkBook.Worksheets.Count; ctr++)
                {
                    if (xlWorkBook.Worksheets[ctr].Name == strSheetName)
                    {
                        SheetIndex = ctr;
                        break;
                    }
                }
            }
            else
            {
                // An empty or null sheet name selects the first worksheet.
                SheetIndex = 1;
            }
            if (SheetIndex > 0)
            {
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[SheetIndex];
                xlWorkSheet.Activate();
                xlWorkSheet.Select(missValue);
                IsWorkSheetOpened = true;
            }
            else
            {
                // A name that matches no sheet leaves SheetIndex at 0 and ends up here.
                throw new Exception("Invalid Sheet Name");
            }
        }

        protected int SheetsCount
        {
            get
            {
                return xlWorkBook.Worksheets.Count;
            }
        }

        /// <summary>
        /// This returns the 1-based index of the first sheet with an exactly matching name, or 0
        /// when none matches.
        /// </summary>
        protected short GetSheetIndex(string sheetname)
        {
            short o = 0;
            for (short ctr = 1; ctr <= xlWorkBook.Worksheets.Count; ctr++)
            {
                if (xlWorkBook.Worksheets[ctr].Name == sheetname)
                {
                    o = ctr;
                    break;
                }
            }
            return o;
        }
        protected Excel.Range GetSheetRange(string strRange)
        {
            Excel.Range objRange = null;
            try
            {
                if (IsWorkSheetOpened)
                {
                    if (!string.IsNullOrEmpty(strRange))
                    {
                        objRange = xlWorkSheet.Range[strRange];
                    }
                    else
                    {
                        // With no address given, the sheet's used range is returned.
                        objRange = xlWorkSheet.UsedRange;
                    }
                }
            }
            catch (Exception ex)
            {
                objRange = null;
                throw ex;
            }
            return objRange;
        }

        protected Excel.Range GetRangeBySheet(string strSheetName,string strRange)
        {
            Excel.Range objRange = null;
            Excel.Worksheet xlWorkSheet = null;
            int SheetIndex = GetSheetIndex(strSheetName);
            try
            {
                // This is gated on the current worksheet being opened, even though it reads
                // another sheet by name.
                if (IsWorkSheetOpened)
                {
                    xlWorkSheet = (Excel.Worksheet)xlWorkBook.Sheets[SheetIndex];
                    if (!string.IsNullOrEmpty(strRange))
                    {
                        objRange = xlWorkSheet.Range[strRange];
                    }
                    else
                    {
                        objRange = xlWorkSheet.UsedRange;
                    }
                }
            }
            catch (Exception ex)
            {
                objRange = null;
                throw ex;
            }
            return objRange;
        }

        protected Excel.Range GetSheetRange(string strCell1, string strCell2)
        {
            Excel.Range objRange = null;
            try
            {
                if (IsWorkSheetOpened)
                {
                    objRange = xlWorkSheet.Range[strCell1, strCell2];
                }
            }
            catch (Exception ex)
            {
                objRange = null;
                throw ex;
            }
            return objRange;
        }

        /// <summary>
        /// Unlike the other getters, a failure here is swallowed and null is returned.
        /// </summary>
        protected Excel.Range GetSheetRange(int intRow, int intCol)
        {
            Excel.Range objRange = null;
            try
            {
                if (IsWorkSheetOpened)
                {
                    objRange = (Excel.Range)xlWorkSheet.Cells[intRow, intCol];
                }
            }
            catch (Exception)
            {
                objRange = null;
            }
            return objRange;
        }

        /// <summary>
        /// The worksheet is closed whether or not the workbook is saved; the workbook itself is not
        /// closed.
        /// </summary>
        protected void SaveWorkBook(bool blnSave)
        {
            if (xlWorkBook != null)
            {
                if (blnSave == true)
                {
                    xlWorkBook.Save();
                }
            }
            CloseWorkSheet();
        }

        protected void HandleException(Exception ex)
        {
            // The worksheet is released before the error is either traced or rethrown.
            CloseWorkSheet();
            if (blnContinueOnError == true)
            {
                Trace.TraceError(ex.Message);
            }
            else
            {
                throw ex;
            }
        }

        protected void EndExecution()
        {
            CloseWorkSheet();
        }
        protected void CloseWorkSheet()
        {
            if (xlWorkSheet != null)
            {
                // Releasing the worksheet's COM reference and then forcing a collection lets Excel
                // drop its hold on the sheet; the workbook reference is left alone.
                if (System.Runtime.InteropServices.Marshal.IsComObject(xlWorkSheet)) System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorkSheet);
                xlWorkSheet = null;
            }
            CollectGarbage();
        }

        private void CollectGarbage()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion Common
    }
}

#pragma warning restore CS0219
