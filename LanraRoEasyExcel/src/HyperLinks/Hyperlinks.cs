using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;
namespace LanraRo.EasyExcel.HyperLinks
{
    /// <summary>
    /// Get the Target Address of the specified Cell 
    /// </summary>
    [DisplayName("Get Hyperlink")]
    [Designer(typeof(EmptyDesigner))] 
    [ToolboxBitmap(typeof(GetHyperlink), "./Images/BR.png")]
    public class GetHyperlink : BaseActivity
    {
        #region Properties
        /// <summary>
        /// Cell
        /// </summary>
        [RequiredArgument]
        [DisplayName("Cell")]
        [Description("Cell")]
        [Category("Input")]
        public InArgument<string> Cell { get; set; }
        
        /// <summary>
        /// Target Address of the Cell 
        /// </summary>
        [RequiredArgument]
        [Description("Address")]
        [DisplayName("Address")]
        [Category("Output")]
        public OutArgument<string> Address { get; set; }
        
        /// <summary>
        /// Cell
        /// </summary>
        private string strCell { get; set; }
        
        /// <summary>
        /// Target Address of the Hyperlink
        /// </summary>
        private string strAddress { get; set; }
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        /// <summary>
        /// Overwrites execute method to execute the activity's operation
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                strCell = Cell.Get(context);
                DoGetHyperlink();
                Address.Set(context, strAddress);
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

        }
        #endregion
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Gets the Target Address of the Hyperlink
        /// </summary>
        private void DoGetHyperlink()
        {
            InitWorkSheet();
            // GetHyperlink only reads, so unlike the insert and remove steps it never calls
            // SaveWorkBook.
            Range rng = GetSheetRange(strCell);
            try
            {
                // Interop Hyperlinks collections are 1-based, so index 1 is the first link in the
                // range; when the range spans several linked cells only that first address is
                // returned.
                strAddress = (rng.Cells.Hyperlinks.Count > 0) ? rng.Cells.Hyperlinks[1].Address : string.Empty;
            }
            catch (Exception)
            {
                // Any failure while reading the link yields an empty address instead of failing
                // the step, so a workflow cannot tell a cell without a link from a read error.
                strAddress = string.Empty;
            }
        }
        #endregion
    }

    /// <summary>
    /// Inserts a hyperlink to the given range of cells.
    /// </summary>
    [ToolboxBitmap(typeof(InsertHyperlink), "./Images/BR.png")]
    [DisplayName("Insert Hyperlink")]
    [Designer(typeof(EmptyDesigner))] 
    public class InsertHyperlink : BaseActivity
    {
        #region Properties
        /// <summary>
        /// Cell range
        /// </summary>
        [RequiredArgument]
        [Category("Input")]
        [DisplayName("Cell")]
        [Description("Cell")]
        public InArgument<string> Cell { get; set; }
        
        /// <summary>
        /// Display text of the hyperlink with Plain Text Format
        /// </summary>
        [Description("Display Text")]
        [RequiredArgument]
        [Category("Input")]
        [DisplayName("Display Text")]
        public InArgument<string> DisplayText { get; set; }
        
        /// <summary>
        /// An Boolean value that specifies whether to display the contents of Display Text.
        /// </summary>
        [RequiredArgument]
        [Description("Overwirte the display text")]
        [DisplayName("Display Text Overwirte")]
        [Category("Input")]
        public InArgument<bool> DisplayTextOverwirte { get; set; } = true;
        
        /// <summary>
        /// Target Address of the Hyperlink.
        /// </summary>
        [DisplayName("Address")]
        [Category("Input")]
        [Description("Address")]
        [RequiredArgument]
        public InArgument<string> Address { get; set; }
        
        /// <summary>
        /// Cell range
        /// </summary>
        private string strCell { get; set; }
        
        /// <summary>
        /// Display text of the hyperlink with Plain Text Format
        /// </summary>
        private string strDisplayText { get; set; }
        
        /// <summary>
        /// Target Address of the Hyperlink
        /// </summary>
        private string strAddress { get; set; }
        
        /// <summary>
        /// Define if the Hyperlink should overwrite the Display Text 
        /// </summary>
        private bool blnOverWrite { get; set; }
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                strCell = Cell.Get(context);
                strDisplayText = DisplayText.Get(context);
                strAddress = Address.Get(context);
                blnOverWrite = DisplayTextOverwirte.Get(context);
                DoInsertHyperlink();
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

        }
        #endregion 
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Inserts the Hyperlink to the Excel Sheet
        /// </summary>
        private void DoInsertHyperlink()
        {
            InitWorkSheet();
            Range rng = GetSheetRange(strCell);
            if (blnOverWrite)
            {
                // The fifth argument of Hyperlinks.Add is the text shown in the cell; passing the
                // display text replaces whatever the cell currently shows.
                xlWorkSheet.Hyperlinks.Add(rng, strAddress, missValue, missValue, strDisplayText);
            }
            else
            {
                // Passing missValue as the display text leaves the existing cell text in place,
                // which is why the DisplayText input is ignored when overwrite is false.
                xlWorkSheet.Hyperlinks.Add(rng, strAddress, missValue, missValue, missValue);
            }
            // The workbook is saved after every insert, even if the new link is identical to the
            // old one.
            SaveWorkBook(true);
        }
        #endregion
    }

    /// <summary>
    /// Removes the hyperlink attached to the specified cell
    /// </summary>
    [DisplayName("Remove Hyperlink")]
    [Designer(typeof(EmptyDesigner))]
    [ToolboxBitmap(typeof(RemoveHyperlink), "./Images/BR.png")]
    public class RemoveHyperlink : BaseActivity
    {
        #region Properties
        /// <summary>
        /// Cell
        /// </summary>
        [Description("Cell")]
        [Category("Input")]
        [RequiredArgument]
        [DisplayName("Cell")]
        public InArgument<string> Cell { get; set; }

        /// <summary>
        /// Cell
        /// </summary>
        private string strCell { get; set; }
        
        #endregion 
        
        #region Protected Overwrites
        #region Execute
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                strCell = Cell.Get(context);
                DoRemoveHyperlink();
                EndExecution();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

        }
        #endregion
        #endregion
        
        #region Private Methods
        /// <summary>
        /// Removes the Hyperlink
        /// </summary>
        private void DoRemoveHyperlink()
        {
            InitWorkSheet();
            Range rng = GetSheetRange(strCell);
            // Deleting through the range's Hyperlinks collection removes every link inside the
            // range, not only the link of its first cell.
            rng.Hyperlinks.Delete();
            // Saved after the delete even when the range had no link to remove.
            SaveWorkBook(true);
        }
        #endregion
    }
}
