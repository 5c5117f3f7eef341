using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheet_Images
{
    /// <summary>
    /// Activity that saves a cell range as an image file by pasting it into a temporary chart and
    /// exporting that chart.
    /// </summary>
    [ToolboxBitmap(typeof(CopyAsPicture), "./Images/BR.png")]
    [DisplayName("CopyAs Picture")]
    [Designer(typeof(EmptyDesigner))]
    public class CopyAsPicture : BaseActivity
    {
        [Description("Cell Range")]
        [DisplayName("Cell Range")]
        [RequiredArgument]
        [Category("Input")] 
        public InArgument<string> Cell { get; set; }

        [DisplayName("Image FilePath")]
        [Description("Image FilePath")]
        [Category("Input")]
        public InArgument<string> ImageFilePath { get; set; }
        
        private string strCell { get; set; }
        private string strImage { get; set; }        

        /// <summary>
        /// Main Execute function. Reads the cell range and the image path and saves the range as an image.
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);

                strCell = Cell.Get(context);
                strImage = ImageFilePath.Get(context);
                
                DoCopyAsPicture();

                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Main functionality. Copies the cells of the given range and saves them as an image
        /// </summary>
        private void DoCopyAsPicture()
        {
            InitWorkSheet();

            var cells = GetSheetRange(strCell);

            if (cells != null)
            {
                // The folder of an image path that is given is created here if it is missing, so the
                // export has somewhere to write.
                var dir = string.IsNullOrEmpty(strImage) ? null : new FileInfo(strImage).DirectoryName;

                if (dir != null && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // A temporary worksheet holds the chart used as a canvas. It is deleted after the
                // export even when no image path is given.
                var tempSheet = (Worksheet)xlWorkBook.Worksheets.Add();
                
                // The range goes to the clipboard as a screen-appearance bitmap, and the chart
                // pastes it from there.
                cells.CopyPicture(XlPictureAppearance.xlScreen, XlCopyPictureFormat.xlBitmap);

                if (!string.IsNullOrEmpty(strImage))
                {
                    ChartObjects chartObjects = (ChartObjects)tempSheet.ChartObjects(Type.Missing);
                    // The chart is sized to the range's width and height, so the exported picture
                    // matches the range.
                    ChartObject chartView = chartObjects.Add(0, 0, cells.Width, cells.Height);
                    chartView.Chart.Paste();
                    // The export format is the text after the last dot, in upper case. For
                    // example, "report.png" gives "PNG".
                    chartView.Chart.Export(strImage, strImage.Substring(strImage.LastIndexOf(".") + 1).ToUpper(), missValue);                    
                    chartView.Delete();
                }

                tempSheet.Delete();
            }
        }
    }
}
