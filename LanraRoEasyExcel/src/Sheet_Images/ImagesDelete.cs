/*
 * Deletes shapes from the worksheet and reports which requested indexes were left in place.
 * Execute reads the one-based index array, DoDeleteImages removes matching picture shapes and
 * records refused indexes in lstDelete, and Execute then turns that list into the DeletedResult
 * text. With no index array, every shape on the sheet is deleted, whether or not it is a picture.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheet_Images
{    
    [System.ComponentModel.Designer(typeof(EmptyDesigner))]
    [ToolboxBitmap(typeof(ImagesDelete), "./Images/BR.png")]
    [System.ComponentModel.DisplayName("Image Delete")]
    [System.ComponentModel.Description("Delete the images in the excel sheet")]
    public class ImagesDelete : BaseActivity
    {        
        [System.ComponentModel.Category("Input")]
        [System.ComponentModel.Description("It is a array property. Index strarts from one")]
        [System.ComponentModel.DisplayName("Image Indexes ")]
        public InArgument<int[]> ImageIndexes { get; set; }

        [System.ComponentModel.DisplayName("Deleted Result")]
        [System.ComponentModel.Category("Output")]
        [RequiredArgument]
        [System.ComponentModel.Description("It shows the specified indexes are delete are not")]
        public OutArgument<string> DeletedResult { get; set; }
        
        private int[] arrImage { get; set; }
        /// <summary>
        /// DoDeleteImages fills this list and Execute reads it after the call. It lives on the
        /// activity instance, so it is emptied at the start of each run.
        /// </summary>
        private List<string> lstDelete { get; set; } = new List<string>();

        /// <summary>
        /// Main execut function. It checks the image index are in given list. If not writes a warning message
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);

                arrImage = ImageIndexes.Get(context);

                DoDeleteImages();

                // Indexes appear in descending order, the order the loop visits them. For example,
                // requesting 1 and 3 where shape 3's name lacks PICTURE gives "3 is/are not
                // deleted".
                if (lstDelete.Count > 0)
                {
                    DeletedResult.Set(context, $"{string.Join(",",lstDelete.ToArray())} is/are not deleted");
                }
                else
                {
                    DeletedResult.Set(context, "Deleted Successfully");
                }
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Main functionalty. Checks the index and delete the images
        /// </summary>
        private void DoDeleteImages()
        {            
            InitWorkSheet();

            lstDelete.Clear();

            var shapes = xlWorkSheet.Shapes;
                        
            // With no shapes nothing is deleted or saved and lstDelete stays empty, so the result
            // reads "Deleted Successfully".
            if(shapes != null && shapes.Count > 0)
            {                                              
                if (arrImage != null)
                {
                    // Walking from the last shape down to 1 means a deletion only shifts indexes
                    // already visited, so each index still to come names the same shape it did at
                    // the start.
                    for (int intIndex = shapes.Count; intIndex >= 1; intIndex--)
                    {
                        // Indexes outside 1 to Count are never matched and are dropped without a
                        // message. A duplicated index is handled once.
                        if(arrImage.ToList().Where(a=>a == intIndex).Count() > 0)
                        {
                            if (shapes.Item(intIndex).Name.ToUpper().IndexOf("PICTURE") > -1)
                            {
                                shapes.Item(intIndex).Delete();
                            }
                            else
                            {
                                lstDelete.Add(intIndex.ToString());
                                Console.WriteLine($"The index {intIndex} is not Image");                                
                            }
                        }
                    }                    
                }
                else
                {
                    for (int intIndex = shapes.Count; intIndex >= 1; intIndex--)
                    {
                        shapes.Item(intIndex).Delete();
                    }
                }
                SaveWorkBook(true);                
            }            
        }
    }
}
