using System;
using System.Collections.Generic;
using System.Activities;
using System.Drawing;
using System.ComponentModel;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Base;

namespace LanraRo.EasyExcel.AddIns
{
    /// <summary>
    /// Get All Addins
    /// </summary>
    [ToolboxBitmap(typeof(GetAllAddins), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Get All Addins")]
    public class GetAllAddins : ExcelActivity
    {
        /// <summary>
        /// Required Argument
        /// </summary>
        [RequiredArgument]
        [Category("Output")]
        [DisplayName("Addins List")]
        [Description("Addins list")]
        public OutArgument<Dictionary<string,string>> AddinsList
        {
            get;
            set;
        }

        /// <summary>
        /// Executing the activity
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(System.Activities.CodeActivityContext context)
        {
            try
            {
                InitContextVariables(context);
                AddinsList.Set(context, DoGetAllAddins());                
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        private Dictionary<string,string> DoGetAllAddins()
        {
            Dictionary<string,string> lstAddins = new Dictionary<string, string>();
            // Add-ins that are not installed are listed too; an empty collection yields an empty
            // dictionary.
            foreach (Microsoft.Office.Interop.Excel.AddIn addin in xlWorkBook.Application.AddIns)
            {
                // The key is the add-in name and the value is the Installed flag as text, "True"
                // or "False". A repeated name keeps the last add-in's flag.
                lstAddins[addin.Name] = addin.Installed.ToString();
            }

            return lstAddins;
        }
    }
}
