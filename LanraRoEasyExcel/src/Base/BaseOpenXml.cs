/*
 * Reads a workbook file through the Open XML SDK rather than through Excel. A derived Execute
 * first calls InitContextVariables to copy its arguments into fields. It then calls InitSheet,
 * which opens the file read-only and resolves the named sheet to its Worksheet. On success it
 * calls EndExecution and on failure HandleException, and both close the document. ContinueOnError
 * decides whether a failure is only traced or thrown again, and GetColumnNameByIndex turns 1-based
 * column numbers into letter names for results.
 */
using System;
using System.Activities;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Diagnostics;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace LanraRo.EasyExcel.Base
{
    public abstract class BaseOpenXml : CodeActivity
    {
        #region General
        [RequiredArgument]
        [DisplayName("File Path")]
        [Description("File path")]
        [Category("Excel")]
        public InArgument<string> FilePath { get; set; }

        [Category("Common")]
        [DisplayName("ContinueOn Error")]
        [RequiredArgument]
        [Description("ContinueOn Error")]
        public InArgument<bool> ContinueOnError { get; set; } = false;

        [DisplayName("Delay")]
        [Description("Delay is in seconds")]
        [RequiredArgument]
        [Category("Input-Option")]
        public InArgument<short> Delay { get; set; } = 3;

        [RequiredArgument]
        [DisplayName("Sheet Name")]
        [Category("Excel")]
        [Description("Sheet Name")]
        public InArgument<string> SheetName { get; set; } = "Sheet1";
            #endregion

        #region OpenXmlVariable
        /// <summary>
        /// InitDocument and InitSheet fill these, and derived activities read them after calling
        /// InitSheet.
        /// </summary>
        protected SpreadsheetDocument OpenXmlDocument { get; set; }
        protected Sheet OpenXmlSheet { get; set; }
        protected Worksheet OpenXmlWorkSheet { get; set; }
        /// <summary>
        /// CloseObject closes the document only when this flag is set and the document is not null.
        /// </summary>
        private bool IsOpenDocument { get; set; }
        private bool IsOpenSheet { get; set; }
        private string strSheetName { get; set; }
        private short intDelay { get; set; }
        #endregion

        #region Properties
        protected string strFilePath { get; set; }
        protected bool blnContinueOnError { get; set; }
        #endregion

        /// <summary>
        /// This must run before InitSheet or BaseExecute, because both read the path, sheet name
        /// and delay stored here.
        /// </summary>
        protected void InitContextVariables(CodeActivityContext context)
        {
            strFilePath = FilePath.Get(context);
            strSheetName = SheetName.Get(context);
            intDelay = Delay.Get(context);
            blnContinueOnError = ContinueOnError.Get(context);
        }
        protected void BaseExecute()
        {
            // This blocks the calling thread for the whole delay; the default is 3 seconds, and 0
            // returns at once.
            Task.Delay(TimeSpan.FromSeconds(intDelay)).Wait();
        }
        protected void InitDocument()
        {
            //Open the document read-only
            OpenXmlDocument = SpreadsheetDocument.Open(strFilePath, false);
            IsOpenDocument = true;
        }
        /// <summary>
        /// Every call opens the file again through InitDocument, so each Execute opens it once and
        /// closes it once through CloseObject.
        /// </summary>
        protected void InitSheet()
        {
            InitDocument();
            WorkbookPart wbPart = OpenXmlDocument.WorkbookPart;
            // Retrieve a reference to the sheet by the Sheet Name
            OpenXmlSheet = wbPart.Workbook.Descendants<Sheet>().Where(s => s.Name == strSheetName).FirstOrDefault();
            // When no sheet has a matching name, OpenXmlSheet is null and reading its Id throws,
            // which reaches the caller's catch block.
            WorksheetPart worksheetPart = (WorksheetPart)wbPart.GetPartById(OpenXmlSheet.Id);
            OpenXmlWorkSheet = worksheetPart.Worksheet;
            IsOpenSheet = true;
        }
        /// <summary>
        /// The document is closed before the error is traced or thrown, so it is released in both
        /// cases.
        /// </summary>
        protected void HandleException(Exception ex)
        {
            CloseObject();
            if (blnContinueOnError)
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
            CloseObject();
        }
        protected void CloseObject()
        {
            if (OpenXmlDocument != null && IsOpenDocument)
            {
                OpenXmlDocument.Close();
                OpenXmlDocument.Dispose();

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        /// <summary>
        /// This uses bijective base 26 with A as 1. For example, 28 gives modulo 1, which is B, and
        /// dividend (28-1)/26 = 1. Then it gives modulo 0, which is A, and dividend 0, so the
        /// result is AB. An input of 0 or less returns an empty string.
        /// </summary>
        protected string GetColumnNameByIndex(int colIndex)
        {
            int dividend = colIndex;
            string columnName = String.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;

                // Range First letter from(A - Z) from 65 to 90. (a - z) from 97 - 122
                columnName = ((char)(65 + modulo)).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }
    }
}
