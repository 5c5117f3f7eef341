using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;

namespace LanraRo.EasyExcel.Sheet_Images
{    
    /// <summary>
    /// Activity that reports whether the shape at a given 1-based index on the sheet is a picture.
    /// </summary>
    [Designer(typeof(EmptyDesigner))]
    [ToolboxBitmap(typeof(ImageExists), "./Images/BR.png")]
    [DisplayName("Image Exists")]
    public class ImageExists : BaseActivity
    {
        [DisplayName("Image Index")]
        [Category("Input")]
        [Description("Index strarts from one")]
        public InArgument<int> ImageIndex { get; set; }

        [Description("It returns the image exists or not")]
        [DisplayName("Result")]
        [RequiredArgument]
        [Category("Output")]
        public OutArgument<bool> Result { get; set; }

        private int intIndex { get; set; }

        /// <summary>
        /// Main execute function of the activity.
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);

                intIndex = ImageIndex.Get(context);

                Result.Set(context, DoImageExists());

                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Checks the image exists or not. It checks with the given index in the worksheet
        /// </summary>
        /// <returns></returns>
        private bool DoImageExists()
        {
            InitWorkSheet();
            bool bIsExists = false;

            var shapes = xlWorkSheet.Shapes;

            // The index must lie between 1 and the number of shapes. An empty sheet or another
            // index gives false and writes a console message.
            if (shapes != null && shapes.Count > 0 && shapes.Count >= intIndex && intIndex > 0)
            {
                // A shape counts as an image only when its name contains "PICTURE", in any letter
                // case. For example, "Picture 3" is true and "Rectangle 1" is false.
                bIsExists = shapes.Item(intIndex).Name.ToUpper().IndexOf("PICTURE") > -1;                          
            }
            else
            {
                bIsExists = false;
                Console.WriteLine($"The index {intIndex} is not exists");
            }
            return bIsExists;
        }
    }
}
