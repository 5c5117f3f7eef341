/*
 * Exports each chart embedded in the worksheet to an image file in a chosen folder. Execute loads
 * the workbook variables, reads ImageFolder into strImageFolder and runs DoExtractGraphImage. That
 * method calls InitWorkSheet, walks the sheet's ChartObjects by 1-based index and exports each
 * chart, using the selected FileExtension as the filter name. The workbook is not saved here;
 * EndExecution follows, and exceptions go to HandleException.
 */
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace LanraRo.EasyExcel.Sheets
{
    [DisplayName("Extract Graph Image")]
    [ToolboxBitmap(typeof(ExtractGraphImage), "./Images/BR.png")]
    [Designer(typeof(ExtractGraphImageDesigner))]
    public class ExtractGraphImage : BaseActivity
    {
        [Category("Input")]
        [DisplayName("Image Folder")]
        [Description("Folder path to store the images")]
        [RequiredArgument]
        public InArgument<string> ImageFolder { get; set; }

        /// <summary>
        /// Defaults to JPG; its enum name, upper-cased, is both the file suffix and the filter name
        /// passed to Chart.Export.
        /// </summary>
        [Category("Input")]
        [DisplayName("File Extension")]
        [Description("File extension(bmp,png,jpg)")]
        [RequiredArgument]
        public FileExtension FileExtension { get; set; } = FileExtension.JPG;

        private string strImageFolder { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                base.LoadWorkBookVariables(context);
                strImageFolder = this.ImageFolder.Get(context);
                DoExtractGraphImage();
                base.EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        private void DoExtractGraphImage()
        {
            base.InitWorkSheet();
            string strFileName;
            var chartObjs = (ChartObjects)this.xlWorkSheet.ChartObjects(Type.Missing);
            // Indexes run from 1 to Count, so a sheet without charts exports nothing.
            for (int i = 1, loopTo = chartObjs.Count; i <= loopTo; i++)
            {
                var chartobj =(ChartObject) chartObjs.Item(i);
                var chart = chartobj.Chart;
                chartobj.Select(Type.Missing);
                if (chart.HasTitle)
                {
                    strFileName = Path.Combine(this.strImageFolder, i.ToString() + "_" + chart.ChartTitle.Text + FileExtension.ToString().ToUpper());
                }else
                {
                    strFileName = Path.Combine(this.strImageFolder, i.ToString() + FileExtension.ToString().ToUpper());
                }

                // The exported name is the 1-based position, a dot and the upper-cased extension,
                // e.g. the second chart with PNG becomes 2.PNG in the folder.
                strFileName = Path.Combine(this.strImageFolder, i.ToString() + "." + FileExtension.ToString().ToUpper());
                chart.Export(strFileName, FileExtension.ToString().ToUpper(), missValue);
            }
        }
    }
}
