using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.WorkBook
{
    /// <summary>
    /// Sets the tab colour of the sheet named by SheetName, then saves the workbook.
    /// </summary>
    [ToolboxBitmap(typeof(TabColor), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    [DisplayName("Tab Color")]
    public class TabColor : BaseActivity
    {
        [RequiredArgument]
        [DisplayName("Color")]
        [Description("Color")]
        [Category("Input")]
        public InArgument<System.Drawing.Color> Tab_Color { get; set; }
 
        //Local Variables
        private System.Drawing.Color crTab { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                //Init Params
                strSheetName = SheetName.Get(context);
                //Init Excel
                InitContextVariables(context);

                // Read after InitContextVariables so the colour is applied to the sheet opened for
                // this run.
                crTab = Tab_Color.Get(context);

                //Do Activity Action
                DoTabColor();

                //Close COM Objects
                EndExecution();
            }
            catch (Exception ex)
            {
                // Handle Exception
                HandleException(ex);
            }
        }
        private void DoTabColor()
        {
            //Init WorkSheet
            //Noted: Method InitWorkSheet over Interop library
            InitWorkSheet();
            // Interop sheets are 1-based and Tab.Color is a COM property that takes an OLE colour
            // number, so the System.Drawing.Color value is translated first.
            xlWorkSheet.Tab.Color = ColorTranslator.ToOle(crTab);

            //Save WorkBook
            SaveWorkBook(true);
        }
    }
}
