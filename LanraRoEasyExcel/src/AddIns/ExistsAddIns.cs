/*
 * Reports whether Excel has an add-in with a given name. Execute runs InitContextVariables first,
 * stores the name in a private field, then DoExistsAddIns scans the add-ins of the application
 * that owns xlWorkBook and writes true or false to Result. Any exception from these steps goes to
 * HandleException.
 */
using System;
using System.Activities;
using System.Drawing;
using System.ComponentModel;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Base;

namespace LanraRo.EasyExcel.AddIns
{
    /// <summary>
    /// Check whether an Addin exists
    /// </summary>
    [ToolboxBitmap(typeof(ExistsAddIns), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Exists AddIns")]
    public class ExistsAddIns : ExcelActivity
    {
        /// <summary>
        /// Required Argument
        /// </summary>
        [RequiredArgument]
        [Category("Input")]
        [DisplayName("AddIns Name")]
        [Description("AddIns Name")]
        public InArgument<string> AddInsName
        {
            get;
            set;
        }

        /// <summary>
        /// Required Argument
        /// </summary>
        [RequiredArgument]
        [Category("Output")]
        [DisplayName("Addins List")]
        [Description("Addins list")]
        public OutArgument<bool> Result
        {
            get;
            set;
        }

        /// <summary>
        /// Carries the input name from Execute to DoExistsAddIns, so it must be set before the
        /// scan.
        /// </summary>
        private string strAddInsName { get; set; }

        /// <summary>
        /// Executing the activity
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(System.Activities.CodeActivityContext context)
        {
            try
            {
                InitContextVariables(context);
                strAddInsName = AddInsName.Get(context);
                Result.Set(context, DoExistsAddIns());
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private bool DoExistsAddIns()
        {
            bool blnExists = false;
            foreach (Microsoft.Office.Interop.Excel.AddIn addin in xlWorkBook.Application.AddIns)
            {
                // Both sides are upper-cased, so "solver.xlam" matches "SOLVER.XLAM"; a null input
                // name throws here and the exception reaches HandleException.
                if (addin.Name.ToUpper() == strAddInsName.ToUpper())
                {
                    blnExists = true;
                    // Stops at the first match; the result stays false when no add-in matches or
                    // the collection is empty.
                    break;
                }
            }

            return blnExists;
        }
    }
}
