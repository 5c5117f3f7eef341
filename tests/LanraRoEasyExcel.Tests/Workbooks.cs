using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Main;
using OfficeOpenXml;
using Xunit;

// The clipboard is one per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanraRoEasyExcel.Tests
{
    /// <summary>Makes workbooks in code and runs an activity on one as the robot does.</summary>
    internal static class Workbooks
    {
        internal static string Make(Action<ExcelWorksheet> fill, string password = null)
        {
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), "easyexcel-" + Guid.NewGuid().ToString("N") + ".xlsx"));
            using (var package = new ExcelPackage())
            {
                fill(package.Workbook.Worksheets.Add("Sheet1"));
                package.SaveAs(file, password);
            }
            return file.FullName;
        }

        /// <summary>Runs the activity inside an Excel Scope on the file, with Delay 0.</summary>
        internal static IDictionary<string, object> Run(string file, Activity activity, string password = null)
        {
            if (activity is ExcelActivity excel) excel.Delay = 0;
            if (activity is BaseOpenXml openXml)
            {
                openXml.Delay = 0;
                openXml.FilePath = file;
            }
            return EasyExcelRun.Program.Run(new ExcelScope { FilePath = file, FilePassword = password }, activity)[0];
        }

        /// <summary>Runs Excel activities in that order in one Excel Scope on the file, with Delay 0.</summary>
        internal static void InOneScope(string file, params ExcelActivity[] activities)
        {
            foreach (var activity in activities) activity.Delay = 0;
            EasyExcelRun.Program.Run(new ExcelScope { FilePath = file }, activities);
        }

        internal static T Read<T>(string file, Func<ExcelWorkbook, T> read, string password = null)
        {
            using (var package = password == null ? new ExcelPackage(new FileInfo(file)) : new ExcelPackage(new FileInfo(file), password))
                return read(package.Workbook);
        }

        /// <summary>The text of column A, row by row, down to the last used row.</summary>
        internal static string Column(string file, string sheet = "Sheet1", int column = 1) => Read(file, book =>
        {
            var ws = book.Worksheets[sheet];
            var cells = new List<string>();
            for (int row = 1; row <= (ws.Dimension?.End.Row ?? 0); row++) cells.Add(ws.Cells[row, column].Text);
            return string.Join(",", cells);
        });
    }
}
