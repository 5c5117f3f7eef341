/*
 * Reports whether a table with the given name exists on the named worksheet, using Excel Interop.
 * Execute loads the sheet and table names, and DoExistsTable opens the worksheet and compares the
 * names. The boolean is written to Result before the COM objects are released.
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
    [ToolboxBitmap(typeof(TableExists), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Table Exists")]
    public class TableExists : BaseActivity
    {
        [Category("Input")]
        [DisplayName("Table Name")]
        [Description("Table Name")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        [Category("Output")]
        [DisplayName("Result")]
        [Description("Table exists or not")]
        [RequiredArgument]
        public OutArgument<bool> Result { get; set; }

        //Local Variables
        private string strTableName { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                //Init Params
                LoadWorkBookVariables(context);
                // The table name is read after the workbook variables are loaded and before
                // DoExistsTable uses it.
                strTableName = TableName.Get(context);

                //Do Activity Action
                Result.Set(context, DoExistsTable());

                //Close COM Objects
                EndExecution();
            }
            catch (Exception ex)
            {
                // Handle Exception
                HandleException(ex);
            }
        }
        /// <summary>
        /// The same case-insensitive search as in DeleteTable is used, but only the found flag is
        /// returned.
        /// </summary>
        private bool DoExistsTable()
        {
            // A value of 0 means not found, because Interop table indexes start at 1.
            int intTableIndex = 0;
            //Init WorkSheet 
            //Noted: Method InitWorkSheet over Interop library
            InitWorkSheet();

            int intTablesCount = xlWorkSheet.ListObjects.Count;

            for (int i = 1; i <= intTablesCount; i++)
            {
                //Check if Table Name exists
                if (strTableName.ToUpper() == xlWorkSheet.ListObjects[i].Name.ToUpper())
                {
                    intTableIndex = i;
                    break;
                }
            }

            // Any matched index is 1 or greater, so a nonzero value means the table exists.
            return (intTableIndex != 0);
        }
    }
}
