/*
 * A container activity that opens one workbook, hands it to the child activities in its body and
 * then shuts Excel down. Execute loads the arguments, opens the workbook through the base class,
 * stores the workbook and path in an ExcelParam and schedules Body with it. Whether the body
 * completes or faults, EventCompletion closes the workbook and then calls CloseApp. If opening
 * fails, Excel is closed before the exception is rethrown.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Activities.Validation;
using System.ComponentModel;
using System.Drawing;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Main
{
    [Designer(typeof(ExcelScopeDesigner))]
    [DisplayName("Excel Scope")]
    [ToolboxBitmap(typeof(ExcelScope), "./Images/BR.png")]
    public class ExcelScope : BaseScope
    {
        [Browsable(false)]
        public ActivityAction<ExcelParam> Body { get; set; }

        /// <summary>
        /// One instance per activity object; its fields are overwritten on every Execute.
        /// </summary>
        private ExcelParam ParamObject = new ExcelParam();
        public ExcelScope()
        {
            // The default body is an empty Sequence whose argument is named WorkBookObj, so child
            // activities can bind to that name.
            Body = new ActivityAction<ExcelParam>
            {
                Argument = new DelegateInArgument<ExcelParam>("WorkBookObj"),
                Handler = new Sequence() { DisplayName = "Body" }
            };

        }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only an unassigned argument is reported here; an assigned argument that evaluates to
            // an empty string passes.
            if (FilePath == null )
            {
                var validationError = new ValidationError("File Path can not be null");
                metadata.AddValidationError(validationError);
            }
        }
        protected override void Execute(NativeActivityContext context)
        {
            try
            {
                LoadWorkBookVariables(context);
                InitWorkBook();
                ParamObject.ExcelWorkBook = xlWorkBook;
                ParamObject.FilePath = strFilePath;
                // The two callbacks given here are the only route to EventCompletion's cleanup.
                if (Body != null)
                    context.ScheduleAction(Body, ParamObject, onBodyCompleted, onBodyFaulted);
            }
            catch (Exception e)
            {
                CloseApp();
                throw e;
            }
        }

        private void onBodyFaulted(NativeActivityContext context, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            // A faulted body gets the same cleanup as a completed one; the fault is not marked
            // handled here, so it still propagates.
            EventCompletion(nameof(onBodyFaulted));
        }

        private void onBodyCompleted(NativeActivityContext context, ActivityInstance propagatedFrom)
        {
            EventCompletion(nameof(onBodyCompleted));
        }

        private void EventCompletion(string eventName)
        {
            try
            {
                if (ParamObject != null)
                {
                    // If the workbook was opened and ParamObject still holds it, that reference is
                    // closed; otherwise the base field is closed when it is non-null.
                    if (IsWorkBookOpened && ParamObject?.ExcelWorkBook != null)
                    {
                        ParamObject.ExcelWorkBook.Close(misValue, misValue, misValue);
                        ParamObject.ExcelWorkBook = null;
                    }
                    else
                        xlWorkBook?.Close(misValue, misValue, misValue);
                    xlWorkBook = null;
                }
                CloseApp();
            }
            catch (Exception err)
            {
                // Prefixing the callback name to Source shows which cleanup path failed.
                err.Source = eventName + "  " + err.Source;
                throw err;
            }

        }

    }
}
