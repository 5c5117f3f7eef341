/*
 * Adds the sheet-name argument, defaulting to Sheet1, to the Interop-based Excel activities, and a
 * loader that stores it before the inherited context setup runs.
 */
using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Base
{
    public abstract class BaseActivity : ExcelActivity
    {
        /// <summary>
        /// Derived activities call this first in Execute, so the sheet name is stored before any
        /// worksheet is opened.
        /// </summary>
        protected void LoadWorkBookVariables(CodeActivityContext context)
        {
            //Init Params
            strSheetName = SheetName.Get(context);

            //Init Excel
            InitContextVariables(context);
        }
        #region General
        [Description("Sheet Name")]
        [DisplayName("Sheet Name")]
        [Category("Excel")]
        [RequiredArgument]
        public InArgument<string> SheetName { get; set; } = "Sheet1";
        #endregion
    }
}
