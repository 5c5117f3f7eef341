/*
 * Tests workflow activities that list, check, delete, filter and sort Excel tables and that report
 * Excel add-ins. Each test builds a workbook file with Make, runs one activity on it with Run, and
 * checks the named outputs. Some tests also reopen the saved file with Read to check what the
 * activity changed.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using LanraRo.EasyExcel.AddIns;
using LanraRo.EasyExcel.Sheets;
using LanraRo.EasyExcel.Tables;
using Microsoft.Win32;
using OfficeOpenXml;
using Xunit;
using static LanraRoEasyExcel.Tests.Workbooks;

namespace LanraRoEasyExcel.Tests
{
    public class TablesAndAddInsTests
    {
        /// <summary>Table Fruit at A1:B5 and table Cars at D1:E3; a filter on Fruit hides rows 3 and 5, Cars has no filter buttons.</summary>
        private static string TablesBook(bool filtered = false) => Make(ws =>
        {
            ws.Cells["A1"].LoadFromArrays(new[] { new object[] { "Name", "Kind" }, new object[] { "apple", "a" }, new object[] { "pear", "b" }, new object[] { "plum", "a" }, new object[] { "kiwi", "b" } });
            ws.Cells["D1"].LoadFromArrays(new[] { new object[] { "Make", "Year" }, new object[] { "Fiat", 2001 }, new object[] { "Ford", 1999 } });
            var fruit = ws.Tables.Add(ws.Cells["A1:B5"], "Fruit");
            var cars = ws.Tables.Add(ws.Cells["D1:E3"], "Cars");
            // The unfiltered book returns here, so both tables keep their default filter buttons
            // and no rows are hidden.
            if (!filtered) return;
            cars.ShowFilter = false;
            // A filter is written straight into Fruit's table XML: colId 1 is the zero-based
            // second column, Kind, and only the value "a" is kept.
            var autoFilter = (XmlElement)fruit.TableXml.GetElementsByTagName("autoFilter")[0];
            autoFilter.InnerXml = "<filterColumn colId=\"1\"><filters><filter val=\"a\"/></filters></filterColumn>";
            // These rows are hidden by hand to match the filter: rows 3 and 5 hold pear and kiwi,
            // whose Kind is "b".
            ws.Row(3).Hidden = ws.Row(5).Hidden = true;
        });

        /// <summary>
        /// Checks rows 1 to 6 of the worksheet at index 1 and joins the numbers of the hidden ones,
        /// giving "3,5" for the filtered book and "" when none are hidden.
        /// </summary>
        private static string HiddenRows(string file) => Read(file, book => string.Join(",", Enumerable.Range(1, 6).Where(r => book.Worksheets[1].Row(r).Hidden)));

        #region Tables

        [Fact]
        public void GetTableNamesInSheetOrder()
        {
            Assert.Equal(new List<string> { "Fruit", "Cars" }, Run(TablesBook(), new GetTableNames())["Output"]);
        }

        [Fact]
        public void TableExistsInAnyLetterCase()
        {
            var file = TablesBook();
            // "cARS" still finds Cars, so the name lookup ignores letter case.
            Assert.Equal(true, Run(file, new TableExists { TableName = "cARS" })["Result"]);
            Assert.Equal(false, Run(file, new TableExists { TableName = "Boats" })["Result"]);
        }

        [Fact]
        public void DeleteTableRemovesTableAndCells()
        {
            var file = TablesBook();
            Assert.Equal(true, Run(file, new DeleteTable { TableName = "cars" })["ExecutionResult"]);
            // Only Fruit should remain, and D2 (formerly "Fiat") should be empty, which gives
            // "Fruit|".
            Assert.Equal("Fruit|", Read(file, book => string.Join(",", book.Worksheets[1].Tables.Select(t => t.Name)) + "|" + book.Worksheets[1].Cells["D2"].Text));
        }

        [Fact]
        public void DeleteTableWithAnUnknownName()
        {
            var file = TablesBook();
            // Without ContinueOnError the activity throws with this message; with it, the same
            // name yields a false result instead.
            Assert.Equal("Invalid Table Name", Assert.ThrowsAny<Exception>(() => Run(file, new DeleteTable { TableName = "Boats" })).Message);
            Assert.Equal(false, Run(file, new DeleteTable { TableName = "Boats", ContinueOnError = true })["ExecutionResult"]);
        }

        #endregion

        #region Filters and sorting

        [Fact]
        public void RemoveFilterShowsTheRowsOfOneOrEveryTable()
        {
            // Index 1 targets Fruit, and -1 clears every table; each pass builds a fresh filtered
            // book because the run changes the file.
            foreach (int index in new[] { 1, -1 })
            {
                var file = TablesBook(filtered: true);
                Assert.Equal("3,5", HiddenRows(file));
                Assert.Equal(true, Run(file, new RemoveFilter { TableIndex = index })["ExecutionResult"]);
                Assert.Equal("", HiddenRows(file));
                // No filterColumn left in the table XML shows that the filter criteria were
                // removed, not just the rows unhidden.
                Assert.Equal(0, Read(file, book => book.Worksheets[1].Tables["Fruit"].TableXml.GetElementsByTagName("filterColumn").Count));
            }
            // Index 2 is Cars, which has no filter buttons, and the run still reports success.
            Assert.Equal(true, Run(TablesBook(filtered: true), new RemoveFilter { TableIndex = 2 })["ExecutionResult"]);
        }

        [Fact]
        public void RemoveFilterNonTableDropsTheSheetFilter()
        {
            var file = Make(ws =>
            {
                ws.Cells["A1"].LoadFromArrays(new[] { new object[] { "H" }, new object[] { 1 }, new object[] { 2 } });
                // This is a sheet-level AutoFilter, not a table, with row 2 hidden by hand.
                ws.Cells["A1:A3"].AutoFilter = true;
                ws.Row(2).Hidden = true;
            });
            Assert.Equal(true, Run(file, new RemoveFilterNonTable())["ExecutionResult"]);
            Assert.Null(Read(file, book => book.Worksheets[1].AutoFilterAddress));
            Assert.Equal("", HiddenRows(file));
        }

        [Fact]
        public void SortingByNamesOrIndexesKeepsTheHeaderFirst()
        {
            var file = TablesBook();
            // Order 1 sorts Kind descending (b before a) and order 0 sorts Name ascending within
            // each kind, giving kiwi, pear, apple, plum under the header.
            Run(file, new Sorting { TableName = "fruit", ColumnNames = new InArgument<string[]>(new[] { "Kind", "Name" }), SortingOrder = new InArgument<int[]>(new[] { 1, 0 }) });
            Assert.Equal("Name,kiwi,pear,apple,plum", Column(file));
            // Index 1 with no order sorts by Name ascending, so column indexes here are 1-based
            // and ascending is the default.
            Run(file, new Sorting { TableName = "Fruit", ColumnIndexes = new InArgument<int[]>(new[] { 1 }) });
            Assert.Equal("Name,apple,kiwi,pear,plum", Column(file));
        }

        [Fact]
        public void SortingWithoutColumnsFailsValidation()
        {
            // With neither names nor indexes the workflow fails validation before it runs.
            var ex = Assert.Throws<InvalidWorkflowException>(() => Run(TablesBook(), new Sorting { TableName = "Fruit" }));
            Assert.Contains("Column Names/Column Indexes are mandatory", ex.Message);
        }

        #endregion

        #region Add-ins

        [Fact]
        public void AddInsListedWithInstalledAndFoundInAnyCase()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "AddIns");
            Directory.CreateDirectory(folder);
            // A random prefix keeps the dummy add-in files from clashing with real ones in the
            // user's AddIns folder.
            string name = "Test" + Guid.NewGuid().ToString("N").Substring(0, 8), on = Path.Combine(folder, name + "On.xlam"), off = Path.Combine(folder, name + "Off.xla");
            var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\16.0\Excel\Options");
            var before = key.GetValue("OPEN");
            try
            {
                File.WriteAllText(on, "");
                File.WriteAllText(off, "");
                // Listing only the "On" file in the OPEN value marks it as installed, while the
                // "Off" file is merely present.
                key.SetValue("OPEN", $"/R \"{name}On.xlam\"");
                var file = Make(ws => ws.Cells["A1"].Value = 1);
                var addins = (Dictionary<string, string>)Run(file, new GetAllAddins())["AddinsList"];
                Assert.Equal("True", addins[name + "On.xlam"]);
                Assert.Equal("False", addins[name + "Off.xla"]);
                Assert.Equal(true, Run(file, new ExistsAddIns { AddInsName = name.ToUpper() + "OFF.XLA" })["Result"]);
                Assert.Equal(false, Run(file, new ExistsAddIns { AddInsName = name + ".xll" })["Result"]);
            }
            finally
            {
                File.Delete(on);
                File.Delete(off);
                // The saved OPEN value is put back, or removed if there was none before the test.
                if (before == null) key.DeleteValue("OPEN"); else key.SetValue("OPEN", before);
                key.Dispose();
            }
        }

        #endregion
    }
}
