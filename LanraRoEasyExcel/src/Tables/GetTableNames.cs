/*
 * Returns the names of all tables on the named worksheet through Excel Interop. Execute loads the
 * sheet name, and DoGetTableName opens the worksheet and collects each table's name into Output.
 * The COM objects are then released through EndExecution.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Office.Interop.Excel;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Tables
{
    [ToolboxBitmap(typeof(GetTableNames), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Get Table Names")]
    public class GetTableNames : BaseActivity
    {
        [RequiredArgument]
        [Category("Output")]
        [Description("Output value as string list")]
        public OutArgument<List<string>> Output { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                //Init Params
                LoadWorkBookVariables(context);

                //Do Activity Action
                Output.Set(context, DoGetTableName());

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
        /// A sheet with no tables gives an empty list, not null.
        /// </summary>
        private List<string> DoGetTableName()
        {
            List<string> lstValue = new List<string>();

            //Init WorkSheet 
            //Noted: Method InitWorkSheet over Interop library
            InitWorkSheet();

            int intTablesCount = xlWorkSheet.ListObjects.Count;

            // Interop collections start at 1, so the loop runs from 1 to Count inclusive, in table
            // index order.
            for (int i = 1; i <= intTablesCount; i++)
            {
                lstValue.Add(xlWorkSheet.ListObjects[i].Name);
            }

            return lstValue;
        }
    }
}
