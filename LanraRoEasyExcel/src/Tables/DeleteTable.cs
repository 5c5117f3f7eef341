/*
 * Deletes a named table from a worksheet through Excel Interop and saves the workbook. Execute
 * loads the sheet and table names, then DoDeleteTable finds the table and deletes it.
 * ExecutionResult is set to true on success, and to false in the catch block before
 * HandleException decides whether to throw.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Tables
{
    [ToolboxBitmap(typeof(DeleteTable), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Delete Table")]
    public class DeleteTable : BaseActivity
    {
        [Category("Input")]
        [DisplayName("Table Name")]
        [Description("Table Name")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        [Category("Output")]
        [Description("Activity is executed successfull or not (boolean result)")]
        [DisplayName("Execution Result")]
        public OutArgument<bool> ExecutionResult { get; set; }

        //Local Variables
        private string strTableName { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                //Init Params
                LoadWorkBookVariables(context);
                // The table name must be read after LoadWorkBookVariables and before
                // DoDeleteTable, which compares against it.
                strTableName = TableName.Get(context);

                //Do Activity Action
                DoDeleteTable();

                ExecutionResult.Set(context, true);

                //Close COM Objects
                EndExecution();
            }
            catch (Exception ex)
            {
                // This is set before HandleException, so the result stays false even if the
                // exception is traced rather than thrown.
                ExecutionResult.Set(context, false);

                // Handle Exception
                HandleException(ex);
            }
        }
        private void DoDeleteTable()
        {
            // A value of 0 means not found, because Interop table indexes start at 1.
            int intTableIndex = 0;
            //Init WorkSheet 
            //Noted: Method InitWorkSheet over Interop library
            InitWorkSheet();

            int intTablesCount = xlWorkSheet.ListObjects.Count;

            // The name match ignores case through ToUpper, and the first matching table wins.
            for (int i = 1; i <= intTablesCount; i++)
            {
                //Check if Table Name exists
                if (strTableName.ToUpper() == xlWorkSheet.ListObjects[i].Name.ToUpper()) 
                {
                    intTableIndex = i;
                    break;
                }
            }

            // The workbook is saved only after a successful delete.
            if (intTableIndex>0)
            {
                //Delete Existing Table
                xlWorkSheet.ListObjects[intTableIndex].Delete();

                //Save WorkBook
                SaveWorkBook(true);
            }
            else
            {
                // This goes to the catch block in Execute, which sets ExecutionResult to false.
                throw new Exception("Invalid Table Name");
            }
        }
    }
}
