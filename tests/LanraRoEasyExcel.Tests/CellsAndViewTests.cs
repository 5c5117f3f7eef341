/*
 * Tests of the cell, hyperlink, view and clipboard activities. Each test builds its own workbook
 * file with Make, runs one activity on it with Run, or several with InOneScope, and then opens the
 * saved file with Read to check what was stored. Run's result is indexed by output name, so the
 * tests check outputs and file contents side by side. No test shares a file with another, so they
 * can run in any order.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using LanraRo.EasyExcel.FreezePanes;
using LanraRo.EasyExcel.HyperLinks;
using LanraRo.EasyExcel.Main;
using LanraRo.EasyExcel.Sheets;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;
using OfficeOpenXml.Style;
using Xunit;
using static LanraRoEasyExcel.Tests.Workbooks;

namespace LanraRoEasyExcel.Tests
{
    public class CellsAndViewTests
    {
        /// <summary>
        /// Only B7 and C9 carry links, with A1 as a plain cell, so a scan of A1:D10 meets B7 before
        /// C9.
        /// </summary>
        private static string LinkBook() => Make(ws =>
        {
            ws.Cells["A1"].Value = "plain";
            ws.Cells["B7"].Value = "Home";
            ws.Cells["B7"].Hyperlink = new Uri("https://example.com/home");
            ws.Cells["C9"].Value = "Docs";
            ws.Cells["C9"].Hyperlink = new Uri("https://example.com/docs");
        });

        #region Hyperlinks

        [Fact]
        public void GetHyperlinkGivesTheAddressOrEmpty()
        {
            var file = LinkBook();
            Assert.Equal("https://example.com/home", Run(file, new GetHyperlink { Cell = "B7" })["Address"]);
            // A cell without a link gives an empty string, not null.
            Assert.Equal("", Run(file, new GetHyperlink { Cell = "A1" })["Address"]);
        }

        [Fact]
        public void InsertHyperlinkShowsOrKeepsTheText()
        {
            var file = LinkBook();
            Run(file, new InsertHyperlink { Cell = "A1", Address = "https://a.example/", DisplayText = "Shown" });
            // With DisplayTextOverwirte false, B7 keeps its text "Home" while its link is
            // replaced, so the check below expects "Home" next to b.example.
            Run(file, new InsertHyperlink { Cell = "B7", Address = "https://b.example/", DisplayText = "Ignored", DisplayTextOverwirte = false });
            Assert.Equal("Shown|https://a.example/|Home|https://b.example/", Read(file, book =>
            {
                var c = book.Worksheets[1].Cells;
                return $"{c["A1"].Text}|{c["A1"].Hyperlink}|{c["B7"].Text}|{c["B7"].Hyperlink}";
            }));
        }

        [Fact]
        public void RemoveHyperlink()
        {
            var file = LinkBook();
            Run(file, new RemoveHyperlink { Cell = "B7" });
            // After removal the link reads as null and interpolates as nothing, which gives
            // "|Home": the text stays and only the link goes.
            Assert.Equal("|Home", Read(file, book => $"{book.Worksheets[1].Cells["B7"].Hyperlink}|{book.Worksheets[1].Cells["B7"].Text}"));
            // Removing B7's link must leave C9's link in place.
            Assert.NotNull(Read(file, book => book.Worksheets[1].Cells["C9"].Hyperlink));
        }

        [Fact]
        public void ExtractHyperLinksGivesAddressesAndTable()
        {
            var outputs = Run(LinkBook(), new ExtractHyperLinks { CellRange = "A1:D10" });
            // Addresses come in the order of their cells in the range.
            Assert.Equal(new[] { "https://example.com/home", "https://example.com/docs" }, outputs["Result"]);
            var table = (DataTable)outputs["UrlTable"];
            // Each table row holds the display text, the address and the cell's address, in that
            // column order.
            Assert.Equal(new object[] { "Home", "https://example.com/home", "B7" }, table.Rows[0].ItemArray);
            Assert.Equal("C9", table.Rows[1]["CellInfo"]);
            // A range with no links gives a null Result rather than an empty array.
            Assert.Null(Run(LinkBook(), new ExtractHyperLinks { CellRange = "A1:A2" })["Result"]);
        }

        #endregion

        #region Cell contents

        [Fact]
        public void FindReplaceWithAndWithoutMatchCase()
        {
            var file = Make(ws =>
            {
                ws.Cells["A1"].Value = "Apple pie";
                ws.Cells["A2"].Value = "apple tart";
                ws.Cells["B1"].Value = "apple outside";
            });
            // With MatchCase, "apple" does not match A1's "Apple pie", so only A2 changes; Output
            // is true because at least one cell was replaced.
            Assert.Equal(true, Run(file, new FindReplace { CellRange = "A1:A2", FindText = "apple", ReplaceText = "pear", MatchCase = true })["Output"]);
            Assert.Equal("Apple pie,pear tart", Column(file));
            // Without MatchCase, "APPLE" matches the capital "Apple" left in A1.
            Assert.Equal(true, Run(file, new FindReplace { CellRange = "A1:A2", FindText = "APPLE", ReplaceText = "plum" })["Output"]);
            Assert.Equal("plum pie,pear tart", Column(file));
            Assert.Equal(false, Run(file, new FindReplace { CellRange = "A1:A2", FindText = "kiwi", ReplaceText = "x" })["Output"]);
            // B1 lies outside A1:A2, so its text stays; column B holds only B1, hence the trailing
            // comma.
            Assert.Equal("apple outside,", Column(file, column: 2));
        }

        [Fact]
        public void IsMergedCellInsideAndOutside()
        {
            var file = Make(ws => ws.Cells["B2:C3"].Merge = true);
            Assert.Equal(true, Run(file, new IsMergedCell { Cell = "C3" })["Result"]);
            Assert.Equal(false, Run(file, new IsMergedCell { Cell = "D3" })["Result"]);
            // A range that reaches past the merge is not reported as merged, even though C3 lies
            // inside it.
            Assert.Equal(false, Run(file, new IsMergedCell { Cell = "C3:D3" })["Result"]);
        }

        [Fact]
        public void SetBorderPresetsAndNoBorder()
        {
            var file = Make(ws => ws.Cells["A1"].Value = 1);
            string Borders(string cell) => Read(file, book =>
            {
                var b = book.Worksheets[1].Cells[cell].Style.Border;
                return $"{b.Top.Style},{b.Bottom.Style},{b.Left.Style},{b.Right.Style}";
            });
            // The Bottom preset draws only under the range's last row: A2 gets a thin bottom line
            // and A1 none.
            Run(file, new SetBorder { CellRange = "A1:B2", Presets = BorderEnum.Bottom });
            Assert.Equal("None,Thin,None,None", Borders("A2"));
            Assert.Equal("None,None,None,None", Borders("A1"));
            // OutsideBorders draws only the outline of D1:E2, so the corner D1 gets top and left
            // and the opposite corner E2 gets bottom and right.
            Run(file, new SetBorder { CellRange = "D1:E2", Presets = BorderEnum.OutsideBorders });
            Assert.Equal("Thin,None,Thin,None", Borders("D1"));
            Assert.Equal("None,Thin,None,Thin", Borders("E2"));
            // BorderWeight takes the interop enum's value as a double; the colour is read back as
            // the ARGB hex FFFF0000.
            Run(file, new SetBorder { CellRange = "G1:H2", Presets = BorderEnum.AllBorders, BorderColor = Color.Red, BorderWeight = (double)XlBorderWeight.xlThick });
            Assert.Equal("Thick,Thick,Thick,Thick", Borders("G1"));
            Assert.Equal("FFFF0000", Read(file, book => book.Worksheets[1].Cells["H2"].Style.Border.Left.Color.Rgb));
            Run(file, new SetBorder { CellRange = "G1:H2", Presets = BorderEnum.NoBorder });
            Assert.Equal("None,None,None,None", Borders("G1"));
        }

        #endregion

        #region View

        [Fact]
        public void SelectCellSavesSelectionAndActiveCell()
        {
            var file = Make(ws => ws.Cells["A1"].Value = 1);
            Assert.Equal(true, Run(file, new SelectCell { CellRange = "B2:C4" })["Output"]);
            // Selecting a range also makes its top-left cell the active cell.
            Assert.Equal("B2:C4|B2", Read(file, book => book.Worksheets[1].View.SelectedRange + "|" + book.Worksheets[1].View.ActiveCell));
        }

        [Fact]
        public void FreezePanesRowsAndColumnsFreezeAndUnfreeze()
        {
            var file = Make(ws => ws.Cells["A1"].Value = 1);
            // ySplit holds the number of frozen rows and xSplit the number of frozen columns;
            // "none" means the sheet has no pane element.
            string Pane() => Read(file, book =>
            {
                var pane = book.Worksheets[1].WorksheetXml.GetElementsByTagName("pane").Cast<System.Xml.XmlElement>().FirstOrDefault();
                return pane == null ? "none" : $"{pane.GetAttribute("ySplit")},{pane.GetAttribute("xSplit")}";
            });
            Run(file, new FreezePanes { CellRange = "C4" });
            // Freezing at C4 keeps rows 1 to 3 and columns A and B, hence ySplit 3 and xSplit 2.
            Assert.Equal("3,2", Pane());
            Run(file, new FreezePanes { CellRange = "C4", FreezeOption = FreezePanesEnum.UnfreezePanes });
            Assert.Equal("none", Pane());
            Run(file, new FreezeRows { NoRows = 2 });
            // FreezeRows sets no column split, so xSplit is empty.
            Assert.Equal("2,", Pane());
            Run(file, new FreezeColumns { NoColumns = 3 });
            // FreezeColumns keeps the two rows frozen before it.
            Assert.Equal("2,3", Pane());
            // Unfreezing through FreezeColumns drops the row split as well.
            Run(file, new FreezeColumns { FreezeOption = FreezePanesEnum.UnfreezePanes });
            Assert.Equal("none", Pane());
            Run(file, new FreezeRows { NoRows = 1 });
            Run(file, new FreezeRows { FreezeOption = FreezePanesEnum.UnfreezePanes });
            Assert.Equal("none", Pane());
        }

        [Fact]
        public void RefreshAllRecalculatesAStaleFormula()
        {
            var file = Make(ws =>
            {
                ws.Cells["A1"].Value = 21;
                ws.Cells["A2"].Formula = "A1*2";
                // This stores 5 in A2, which does not equal 21*2, so the 42 checked below shows
                // that the formula was computed again.
                ws.SetValue(2, 1, 5);
            });
            Run(file, new RefreshAll());
            Assert.Equal(42.0, Read(file, book => Convert.ToDouble(book.Worksheets[1].Cells["A2"].Value)));
        }

        #endregion

        #region Clipboard

        [Fact]
        public void CopyThenPasteInOneWorkflow()
        {
            var file = Make(ws =>
            {
                ws.Cells["A1"].Value = "x";
                ws.Cells["A2"].Value = 2;
            });
            // Copy and paste run in one scope, since a paste with nothing copied fails (next
            // test); the two copied cells land in C5 and C6.
            InOneScope(file, new CopyToClipboard { Cell = "A1:A2" }, new PasteClipboard { Cell = "C5" });
            Assert.Equal("x,2", Read(file, book => book.Worksheets[1].Cells["C5"].Text + "," + book.Worksheets[1].Cells["C6"].Text));
        }

        [Fact]
        public void PasteWithNothingCopiedFails()
        {
            Assert.ThrowsAny<Exception>(() => Run(Make(ws => ws.Cells["A1"].Value = 1), new PasteClipboard { Cell = "B2" }));
        }

        [Fact]
        public void ColumnMoveCutsAndInserts()
        {
            var file = Make(ws => { for (int col = 1; col <= 4; col++) ws.Cells[1, col].Value = "c" + col; });
            Run(file, new ColumnMove { SourceColRange = "C:C", DestinationColRange = "A:A" });
            // Moving C before A shifts A and B one place right, giving c3,c1,c2,c4.
            Assert.Equal("c3,c1,c2,c4", Read(file, book => string.Join(",", book.Worksheets[1].Cells["A1:D1"].Select(c => c.Text))));
        }

        #endregion
    }
}
