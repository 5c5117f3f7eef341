using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheet_Images
{
    /// <summary>
    /// Activity that exports every picture on the sheet as a file named after its shape index.
    /// </summary>
    [Description("Extract all the images from the excel sheet. It saves the images basedon the indexes")]
    [ToolboxBitmap(typeof(ImageExtractor), "./Images/BR.png")]
    [DisplayName("Image Extractor")]
    [Designer(typeof(EmptyDesigner))]
    public class ImageExtractor : BaseActivity
    {
        [DisplayName("Image Folder")]
        [RequiredArgument]
        [Category("Input")]
        [Description("Folder path to store the images")]
        public InArgument<string> ImageFolder { get; set; }

        [DisplayName("File Extension")]
        [Description("File extension(bmp,png,jpg)")]
        [RequiredArgument]
        [Category("Input")]
        public FileExtension FileExtension { get; set; } = FileExtension.jpg;

        private string strImageFolder { get; set; }        

        /// <summary>
        /// Main execute method. Extracts all the images from the excel sheet and save it in local directory.
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);

                strImageFolder = ImageFolder.Get(context);
                
                DoExtractImages();

                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Main functionality. Using the shape object to extract the image from the excel sheet.
        /// </summary>
        private void DoExtractImages()
        {
            InitWorkSheet();
           
            var shapes = xlWorkSheet.Shapes;
                        
            if (shapes != null && shapes.Count > 0)
            {
                var fileName = string.Empty;
                // One temporary worksheet is shared by all exports and deleted once the loop ends.
                // Adding it makes it active, so the picture sheet is activated again, as a shape
                // can be selected only on the active sheet.
                var tempSheet = (Worksheet)xlWorkBook.Worksheets.Add();
                xlWorkSheet.Activate();
                for (int intIndex = 1; intIndex <= shapes.Count; intIndex++)
                {
                    // The name uses the shape's position among all shapes, so the numbers can have
                    // gaps where shapes are not pictures. For example, index 3 with jpg gives
                    // "3.JPG" in the image folder.
                    fileName = Path.Combine(strImageFolder,$"{intIndex}.{FileExtension.ToString().ToUpper()}");                    
                    var shape = shapes.Item(intIndex);
                    // Only shapes whose name contains "PICTURE", in any letter case, are exported.
                    if (shape.Name.ToUpper().IndexOf("PICTURE") > -1)
                    {
                        shape.Select();

                        ChartObjects chartObjects = (ChartObjects)tempSheet.ChartObjects(Type.Missing);
                        // Each picture gets its own chart sized to that shape. The chart is
                        // deleted after export, so the next picture does not paste onto the
                        // previous one.
                        var chartView =  chartObjects.Add(0, 0, shape.Width, shape.Height);
                        shape.Copy();
                        chartView.Chart.Paste();
                        chartView.Chart.Export(fileName, Type.Missing, Type.Missing);                        
                        chartView.Delete();                       
                    }
                }

                tempSheet.Delete();
            }
            else
            {
                Console.WriteLine("No image(s) in the sheet");
            }
        }
    }
}
