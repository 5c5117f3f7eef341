/*
 * Holds the Excel COM application and workbook used by a workflow activity, along with the
 * designer-bound file arguments. A derived activity first calls LoadWorkBookVariables, which
 * copies the argument values out of the context into protected fields. It then calls InitWorkBook,
 * which starts Excel through InitApp and opens the file with whichever passwords were supplied.
 * CloseApp quits Excel only if InitApp started it, releases the COM reference and forces a garbage
 * collection. The order matters because InitApp reads IsVisible, which only LoadWorkBookVariables
 * sets.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Base
{
    public abstract class BaseScope : NativeActivity
    {
        /// <summary>
        /// Missing.Value is passed for every optional COM parameter that should keep Excel's
        /// default.
        /// </summary>
        protected object misValue = Missing.Value;
        protected Application xlApp;
        protected Workbook xlWorkBook;
        /// <summary>
        /// Set once Workbooks.Open returns; ExcelScope reads it to choose which workbook reference
        /// to close.
        /// </summary>
        protected bool IsWorkBookOpened;

        [Category("Input")]
        [DisplayName("File Path")]
        [RequiredArgument]
        [Description("File path")]
        public InArgument<string> FilePath { get; set; }

        [Category("Input")]
        [DisplayName("File Password")]
        [Description("Optional-File password")]
        public InArgument<string> FilePassword { get; set; }

        [DisplayName("Modify Password")]
        [Category("Input")]
        [Description("Optional-Password for modify")]
        public InArgument<string> ModifyPassword { get; set; }

        [Category("Input")]
        [Description("Visible in the excel application")]
        public InArgument<bool> Visible { get; set; } = false;

        protected bool IsAppOpened { get; set; }
        protected string strFilePath { get; set; }
        protected string strSheetName { get; set; }
        protected string strPassword { get; set; }
        protected string strModifyPassword { get; set; }
        protected bool IsVisible { get; set; }

        protected void InitApp()
        {
            // Alerts are switched off so Excel shows no prompts while the activity runs.
            xlApp = new Application
            {
                DisplayAlerts = false
            };
            IsAppOpened = true;
            // IsVisible is still false here unless LoadWorkBookVariables ran first.
            xlApp.Visible = IsVisible;

        }

        protected void LoadWorkBookVariables(NativeActivityContext context)
        {
            // The values are cached in fields because InitApp and InitWorkBook run without access
            // to the context.
            strFilePath = FilePath.Get(context);
            strPassword = FilePassword.Get(context);
            strModifyPassword = ModifyPassword.Get(context);
            IsVisible = Visible.Get(context);
        }

        protected void InitWorkBook()
        {
            // Each call starts a new Excel instance, and the workbook opens inside it.
            InitApp();

            // Open's fifth parameter is the open password and its sixth the modify password, which
            // is passed whenever it is given.
            if (!string.IsNullOrEmpty(strPassword) && !string.IsNullOrEmpty(strModifyPassword))
            {
                xlWorkBook = xlApp.Workbooks.Open(strFilePath, misValue, misValue, misValue, strPassword,
                    strModifyPassword, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue);
            }
            else if (!string.IsNullOrEmpty(strPassword))
            {
                xlWorkBook = xlApp.Workbooks.Open(strFilePath, misValue, misValue, misValue, strPassword,
                    misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue);
            }
            else
                xlWorkBook = xlApp.Workbooks.Open(strFilePath, misValue, misValue, misValue, misValue,
                    string.IsNullOrEmpty(strModifyPassword) ? misValue : strModifyPassword, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue, misValue);
            IsWorkBookOpened = true;
        }


        protected void CloseApp()
        {
            if (xlApp != null)
            {
                // IsAppOpened limits Quit to instances started by InitApp, and clearing it stops a
                // second Quit on the same instance.
                if (IsAppOpened)
                {
                    xlApp.Visible = false;
                    xlApp.Quit();
                    IsAppOpened = false;
                }
                // Releasing the wrapper drops the .NET reference to Excel, and nulling the field
                // stops later use of the released object.
                if (Marshal.IsComObject(xlApp)) Marshal.ReleaseComObject(xlApp);
                xlApp = null;
            }
            
            CollectGarbage();
        }

        /// <summary>
        /// Collect followed by WaitForPendingFinalizers lets the finalizers of leftover COM
        /// wrappers run, so their references to Excel are released too.
        /// </summary>
        private void CollectGarbage()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
