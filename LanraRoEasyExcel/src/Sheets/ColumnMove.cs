/*
 * Moves a block of cells to another place on the sheet. Execute reads the source and destination
 * addresses. DoColumnMove resolves both through GetSheetRange, inserts the cut source at the
 * destination, and then saves the workbook.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Sheets
{    
    [DisplayName("Column Move")]
    [ToolboxBitmap(typeof(ColumnMove), "./Images/BR.png")]
    [Designer(typeof(EmptyDesigner))]
    public class ColumnMove : BaseActivity
    {       
        [Description("From ColRange")]
        [DisplayName("From ColRange")]
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> SourceColRange { get; set; }

        [DisplayName("To Range")]
        [Description("To Range")]
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> DestinationColRange { get; set; }

        private string strSourceCell { get; set; }
        private string strDestinationCell { get; set; }

        /// <summary>
        /// Main execute method of the activity
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);

                strSourceCell = SourceColRange.Get(context);
                strDestinationCell = DestinationColRange.Get(context);
                
                DoColumnMove();

                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Actual functionality begins herer. Moves the column from soruce column to destination column
        /// </summary>
        private void DoColumnMove()
        {
            InitWorkSheet();

            var sourceCell = GetSheetRange(strSourceCell);
            var destinationCell = GetSheetRange(strDestinationCell);

            if (sourceCell != null && destinationCell != null)
            {
                // Cut runs first because it is an argument, which leaves the source in cut mode.
                // Insert then places the cut cells at the destination and shifts the cells already
                // there to the right. Cut's return value fills Insert's CopyOrigin parameter.
                destinationCell.Insert(XlInsertShiftDirection.xlShiftToRight, sourceCell.Cut());
            }            
            // This runs even when either range is missing and nothing moved.
            SaveWorkBook(true);
        }
    }
}
