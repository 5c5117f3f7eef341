/*
 * Tests of ExcelScope and of the sheet, row, column and tool activities. Most tests run one
 * activity inside a scope through Run and check the saved file with Read. A few build the scope
 * themselves through WorkflowInvoker or EasyExcelRun.Program.Run to test validation, passwords or
 * a scope body with several steps. For encrypted books the password is passed as the last argument
 * to Make, Run and Read.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LanraRo.EasyExcel.External.Sheets;
using LanraRo.EasyExcel.Main;
using LanraRo.EasyExcel.Sheets;
using LanraRo.EasyExcel.Tools;
using LanraRo.EasyExcel.Utilities;
using LanraRo.EasyExcel.WorkBook;
using Xunit;
using EmptyRows = LanraRo.EasyExcel.EmptyRows;
using static LanraRoEasyExcel.Tests.Workbooks;

namespace LanraRoEasyExcel.Tests
{
    public class CoreJobsTests
    {
        /// <summary>Column A holds 1..6 with rows 2 and 4 left empty.</summary>
        private static string RowsBook(int firstRow = 1) => Make(ws =>
        {
            foreach (int row in new[] { 1, 3, 5, 6 }) ws.Cells[firstRow + row - 1, 1].Value = "r" + row;
        });

        #region Excel Scope

        [Fact]
        public void ScopeWithoutFilePathFailsValidation()
        {
            // Validation reports the missing path and throws before any activity runs.
            var ex = Assert.Throws<InvalidWorkflowException>(() => WorkflowInvoker.Invoke(new ExcelScope()));
            Assert.Contains("File Path can not be null", ex.Message);
        }

        [Fact]
        public void ScopeOpensAnEncryptedWorkbookWithItsPassword()
        {
            var file = Make(ws => ws.Cells["C7"].Value = 1, "secret");
            // With the right password the last used row is 7, from C7.
            Assert.Equal(7, Run(file, new FindLastRow(), "secret")["RowIndex"]);
            Assert.ThrowsAny<Exception>(() => Run(file, new FindLastRow(), "wrong"));
            Assert.ThrowsAny<Exception>(() => Run(file, new FindLastRow()));
            // A write-reserved workbook (D81B is the file format's hash of "modify") saves with its modify password alone.
            var reserved = Make(ws =>
            {
                var xml = ws.Workbook.WorkbookXml;
                var sharing = (System.Xml.XmlElement)xml.DocumentElement.PrependChild(xml.CreateElement("fileSharing", xml.DocumentElement.NamespaceURI));
                sharing.SetAttribute("reservationPassword", "D81B");
            });
            // The scope gets only the modify password, and the new tab colour being saved shows
            // the write went through.
            EasyExcelRun.Program.Run(new ExcelScope { FilePath = reserved, ModifyPassword = "modify" }, new TabColor { Tab_Color = Color.Red, Delay = 0 });
            Assert.Equal(Color.Red.ToArgb(), Read(reserved, book => book.Worksheets[1].TabColor.ToArgb()));
        }

        [Fact]
        public void ScopeRunsEveryActivityOfItsBodyOnOneWorkbook()
        {
            var file = Make(ws => ws.Workbook.Worksheets.Add("Sheet2"), "secret");
            var scope = new ExcelScope { FilePath = file, FilePassword = "secret" };
            // The scope's body is a Sequence, so the activities added to it run in order on the
            // same open workbook.
            var body = (Sequence)scope.Body.Handler;
            body.Activities.Add(new MoveSheet { SheetName = "Sheet2", BeforeSheet = ":First", Delay = 0 });
            body.Activities.Add(new TabColor { Tab_Color = Color.Blue, Delay = 0 });
            WorkflowInvoker.Invoke(scope);
            // TabColor without a sheet name coloured Sheet1 even after MoveSheet had put it
            // second.
            Assert.Equal("Sheet2,Sheet1," + Color.Blue.ToArgb(), Read(file, book => $"{book.Worksheets[1].Name},{book.Worksheets[2].Name},{book.Worksheets[2].TabColor.ToArgb()}", "secret"));
        }

        [Fact]
        public void ScopeFailsForAMissingFile()
        {
            Assert.ThrowsAny<Exception>(() => Run("/nonexistent/book.xlsx", new FindLastRow()));
        }

        [Fact]
        public void UnknownSheetFailsUnlessContinueOnError()
        {
            var file = RowsBook();
            var ex = Assert.ThrowsAny<Exception>(() => Run(file, new FindLastRow { SheetName = "Nope" }));
            Assert.Equal("Invalid Sheet Name", ex.Message);
            // With ContinueOnError the failure is swallowed and RowIndex stays at its default 0.
            Assert.Equal(0, Run(file, new FindLastRow { SheetName = "Nope", ContinueOnError = true })["RowIndex"]);
        }

        #endregion

        #region Tools and Open XML

        [Fact]
        public void ColumnNameAndNumber()
        {
            // Program.Run gives one output dictionary per activity; column 28 is 26 + 2, so "AB".
            Assert.Equal("AB", EasyExcelRun.Program.Run(new ExcelScope(), new GetColumnName { ColumnIndex = 28 })[0]["ColumnName"]);
            Assert.Equal(28, EasyExcelRun.Program.Run(new ExcelScope(), new GetColumnNumber { ColumnName = "ab" })[0]["ColumnIndex"]);
            // Lower-case letters are accepted, but a name holding a digit throws an
            // ArgumentException.
            Assert.ThrowsAny<ArgumentException>(() => EasyExcelRun.Program.Run(new ExcelScope(), new GetColumnNumber { ColumnName = "A1" })[0]);
        }

        [Fact]
        public void HiddenRowsAndColumnsOfASavedFile()
        {
            var file = Make(ws =>
            {
                ws.Cells["A1"].Value = 1;
                ws.Row(2).Hidden = ws.Row(4).Hidden = true;
                ws.Column(2).Hidden = ws.Column(28).Hidden = true;
            });
            Assert.Equal(new List<int> { 2, 4 }, Run(file, new GetHiddenRows())["Result"]);
            // Hidden columns come back as letters, with column 28 as "AB".
            Assert.Equal(new List<string> { "B", "AB" }, Run(file, new GetHiddenColumns())["Result"]);
        }

        #endregion

        #region Sheets of the workbook

        [Fact]
        public void MoveSheetBeforeANamedSheetFirstAndLast()
        {
            var file = Make(ws =>
            {
                ws.Workbook.Worksheets.Add("Sheet2");
                ws.Workbook.Worksheets.Add("Sheet3");
            });
            string Order() => Read(file, book => string.Join(",", book.Worksheets.Select(s => s.Name)));
            // ":First" and ":Last" are special names; ":Last" puts the sheet after all the others.
            Run(file, new MoveSheet { SheetName = "Sheet3", BeforeSheet = ":First" });
            Assert.Equal("Sheet3,Sheet1,Sheet2", Order());
            Run(file, new MoveSheet { SheetName = "Sheet3", BeforeSheet = ":Last" });
            Assert.Equal("Sheet1,Sheet2,Sheet3", Order());
            Run(file, new MoveSheet { SheetName = "Sheet3", BeforeSheet = "Sheet2" });
            Assert.Equal("Sheet1,Sheet3,Sheet2", Order());
        }

        [Fact]
        public void TabColorIsSaved()
        {
            var file = RowsBook();
            Run(file, new TabColor { Tab_Color = Color.Red });
            Assert.Equal(Color.Red.ToArgb(), Read(file, book => book.Worksheets["Sheet1"].TabColor.ToArgb()));
        }

        #endregion

        #region Last row and column, deleting rows and columns

        [Fact]
        public void FindLastRowAndColumn()
        {
            var file = Make(ws => ws.Cells["AB12"].Value = "x");
            Assert.Equal(12, Run(file, new FindLastRow())["RowIndex"]);
            var column = Run(file, new FindLastColumn());
            Assert.Equal(28, column["ColumnIndex"]);
            Assert.Equal("AB", column["ColumnName"]);
        }

        [Fact]
        public void DeleteRowsTakesNumbersAndRanges()
        {
            string SixRows() => Make(ws => { for (int row = 1; row <= 6; row++) ws.Cells[row, 1].Value = "r" + row; });
            var file = SixRows();
            // Numbers refer to the original rows: rows 2, 4 and 5 go, leaving r1, r3 and r6.
            Run(file, new DeleteRows { RowRange = new InArgument<string[]>(new[] { "2", "4:5" }) });
            Assert.Equal("r1,r3,r6", Column(file));
            file = SixRows();
            // Overlapping entries remove row 2 only once, so just rows 2 and 3 go.
            Run(file, new DeleteRows { RowRange = new InArgument<string[]>(new[] { "2", "2:3" }) });
            Assert.Equal("r1,r4,r5,r6", Column(file));
        }

        [Fact]
        public void DeleteColumnsTakesLettersAndRanges()
        {
            var file = Make(ws => { for (int col = 1; col <= 6; col++) ws.Cells[1, col].Value = "c" + col; });
            // Deleting B, D and E leaves c1, c3 and c6 in A1:C1.
            Run(file, new DeleteColumns { ColumnsRange = new InArgument<string[]>(new[] { "B", "D:E" }) });
            Assert.Equal("c1,c3,c6", Read(file, book => string.Join(",", book.Worksheets[1].Cells["A1:C1"].Select(c => c.Text))));
        }

        #endregion

        #region Empty rows

        [Fact]
        public void DeleteEmptyRowsReportsTheOriginalRowNumbers()
        {
            var file = RowsBook();
            // Row 4 is reported by its number before row 2 was deleted, not by the place it moved
            // up to.
            Assert.Equal(new long[] { 2, 4 }, Run(file, new EmptyRows.DeleteEmptyRows())["AffectedRows"]);
            Assert.Equal("r1,r3,r5,r6", Column(file));
        }

        [Fact]
        public void FindEmptyRowsGivesSheetRowsOfAUsedRangeBelowRowOne()
        {
            var file = RowsBook(firstRow: 3);
            Assert.Equal(new long[] { 4, 6 }, Run(file, new FindEmptyRows())["AffectedRows"]);
            // Both FindEmptyRows classes give the same sheet row numbers.
            Assert.Equal(new long[] { 4, 6 }, Run(file, new EmptyRows.FindEmptyRows())["AffectedRows"]);
            // StartRowIndex counts rows of the used range, not rows of the sheet. Start 3 is sheet
            // row 5, so only row 6 remains; start 6 is sheet row 8, which holds data, so nothing
            // is left.
            Assert.Equal(new long[] { 6 }, Run(file, new FindEmptyRows { StartRowIndex = 3 })["AffectedRows"]);
            Assert.Empty((long[])Run(file, new FindEmptyRows { StartRowIndex = 6 })["AffectedRows"]);
        }

        [Fact]
        public void HideThenUnhideEmptyRowsInBothClasses()
        {
            var file = RowsBook();
            string Hidden() => Read(file, book => string.Join(",", Enumerable.Range(1, 6).Where(r => book.Worksheets[1].Row(r).Hidden)));
            // The two HideUnhideEmptyRows classes act on the same rows, so each one undoes what
            // the other did.
            Assert.Equal(new long[] { 2, 4 }, Run(file, new HideUnhideEmptyRows { HideDelete = HideDeleteEnum.Hide })["AffectedRows"]);
            Assert.Equal("2,4", Hidden());
            Run(file, new EmptyRows.HideUnhideEmptyRows { HideDelete = HideDeleteEnum.Unhide });
            Assert.Equal("", Hidden());
            Run(file, new EmptyRows.HideUnhideEmptyRows { HideDelete = HideDeleteEnum.Hide });
            Assert.Equal("2,4", Hidden());
            Run(file, new HideUnhideEmptyRows { HideDelete = HideDeleteEnum.Unhide });
            Assert.Equal("", Hidden());
        }

        #endregion
    }
}
