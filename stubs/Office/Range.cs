// Stand-in for Excel's Range, Borders, Border, Hyperlinks and Hyperlink. A Range is live as in
// Excel: deleting or inserting rows or columns moves and shrinks every Range of that sheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>One rectangle of cells, 1-based and inclusive.</summary>
    internal class Area
    {
        internal int R1, C1, R2, C2;

        internal Area(int r1, int c1, int r2, int c2)
        {
            R1 = r1; C1 = c1; R2 = r2; C2 = c2;
        }

        internal bool WholeRows => C1 == 1 && C2 == Range.MaxColumn;

        internal bool WholeColumns => R1 == 1 && R2 == Range.MaxRow;

        /// <summary>Rows from..from+count-1 deleted (count below 0: inserted at from).</summary>
        internal void ShiftRows(int from, int count)
        {
            if (WholeColumns) return;
            Shift(ref R1, ref R2, from, count);
        }

        internal void ShiftColumns(int from, int count)
        {
            if (WholeRows) return;
            Shift(ref C1, ref C2, from, count);
        }

        private static void Shift(ref int first, ref int last, int from, int count)
        {
            if (count < 0)
            {
                if (first >= from) first -= count;
                if (last >= from) last -= count;
                return;
            }
            int to = from + count - 1;
            if (first > to) first -= count;
            else if (first >= from) first = from;
            if (last > to) last -= count;
            else if (last >= from) last = from - 1;
        }
    }

    public class Range
    {
        internal const int MaxRow = 1048576, MaxColumn = 16384;
        internal readonly Worksheet Sheet;
        internal readonly List<Area> Areas;
        private readonly char view;   // 'c' cells, 'r' rows, 'C' columns: what the indexer and Count walk

        internal Range(Worksheet sheet, params Area[] areas) : this(sheet, 'c', areas) { }

        private Range(Worksheet sheet, char view, params Area[] areas)
        {
            Sheet = sheet;
            this.view = view;
            Areas = areas.ToList();
            sheet.Track(this);
        }

        private Area First => Areas[0];

        private ExcelRange ExcelCells(Area a) => Sheet.Sheet.Cells[a.R1, a.C1, a.R2, a.C2];

        #region Shape

        public Range Cells => new Range(Sheet, Copy());

        public Range Rows => new Range(Sheet, 'r', Copy());

        public Range Columns => new Range(Sheet, 'C', Copy());

        public Range EntireRow => new Range(Sheet, Areas.Select(a => new Area(a.R1, 1, a.R2, MaxColumn)).ToArray());

        public Range EntireColumn => new Range(Sheet, Areas.Select(a => new Area(1, a.C1, MaxRow, a.C2)).ToArray());

        private Area[] Copy() => Areas.Select(a => new Area(a.R1, a.C1, a.R2, a.C2)).ToArray();

        public int Row => First.R1;

        public int Column => First.C1;

        public int Count => view == 'r' ? First.R2 - First.R1 + 1
            : view == 'C' ? First.C2 - First.C1 + 1
            : Areas.Sum(a => Math.Max(0, a.R2 - a.R1 + 1) * Math.Max(0, a.C2 - a.C1 + 1));

        /// <summary>
        /// Two numbers: the cell at that offset from the top-left cell. One number: the n-th cell,
        /// row or column. An address: that range of the sheet; with a second, the rectangle of both.
        /// </summary>
        public Range this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                bool second = ColumnIndex != null && ColumnIndex != Type.Missing;
                if (RowIndex is string address)
                {
                    var areas = Parse(address);
                    if (second)
                    {
                        var other = Parse((string)ColumnIndex).Concat(areas).ToList();
                        areas = new[] { new Area(other.Min(a => a.R1), other.Min(a => a.C1), other.Max(a => a.R2), other.Max(a => a.C2)) };
                    }
                    return new Range(Sheet, areas);
                }
                int n = Convert.ToInt32(RowIndex);
                if (second)
                {
                    int r = First.R1 + n - 1, c = First.C1 + Convert.ToInt32(ColumnIndex) - 1;
                    return new Range(Sheet, new Area(r, c, r, c));
                }
                if (view == 'C') return new Range(Sheet, new Area(First.R1, First.C1 + n - 1, First.R2, First.C1 + n - 1));
                if (view == 'r') return new Range(Sheet, new Area(First.R1 + n - 1, First.C1, First.R1 + n - 1, First.C2));
                int width = First.C2 - First.C1 + 1;
                int row = First.R1 + (n - 1) / width, col = First.C1 + (n - 1) % width;
                return new Range(Sheet, new Area(row, col, row, col));
            }
        }

        /// <summary>A1, A1:C3, B:D, 3:5, $A:$A, areas joined by commas.</summary>
        internal static Area[] Parse(string address)
        {
            return address.Split(',').Select(part =>
            {
                var ends = part.Replace("$", "").Trim().Split(':');
                var a = ParseCell(ends[0]);
                var b = ParseCell(ends[ends.Length - 1]);
                int r1 = a.row ?? 1, c1 = a.col ?? 1;
                int r2 = b.row ?? (a.row == null ? MaxRow : r1), c2 = b.col ?? (a.col == null ? MaxColumn : c1);
                if (ends.Length == 1 && (a.row == null || a.col == null)) throw new ArgumentException($"Invalid address '{address}'.");
                return new Area(Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
            }).ToArray();
        }

        private static (int? row, int? col) ParseCell(string cell)
        {
            var m = Regex.Match(cell, @"^([A-Za-z]{0,3})(\d*)$");
            if (!m.Success || cell.Length == 0) throw new ArgumentException($"Invalid address '{cell}'.");
            int? col = null;
            foreach (char ch in m.Groups[1].Value.ToUpperInvariant())
                col = (col ?? 0) * 26 + ch - 'A' + 1;
            return (m.Groups[2].Value.Length > 0 ? int.Parse(m.Groups[2].Value) : (int?)null, col);
        }

        internal static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        /// <summary>$A$1, $A$1:$C$3, $AB:$AB, $3:$5; areas joined by commas.</summary>
        public string Address => string.Join(",", Areas.Select(a =>
            a.WholeColumns ? $"${ColumnName(a.C1)}:${ColumnName(a.C2)}"
            : a.WholeRows ? $"${a.R1}:${a.R2}"
            : a.R1 == a.R2 && a.C1 == a.C2 ? $"${ColumnName(a.C1)}${a.R1}"
            : $"${ColumnName(a.C1)}${a.R1}:${ColumnName(a.C2)}${a.R2}"));

        /// <summary>Width in points.</summary>
        public double Width => Enumerable.Range(First.C1, First.C2 - First.C1 + 1).Sum(c => Pictures.ColumnPixels(Sheet, c)) * 0.75;

        /// <summary>Height in points.</summary>
        public double Height => Enumerable.Range(First.R1, First.R2 - First.R1 + 1).Sum(r => Sheet.Sheet.Row(r).Height);

        internal IEnumerable<(int Row, int Column)> CellAddresses()
        {
            foreach (var a in Areas)
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                        yield return (r, c);
        }

        /// <summary>The cells that hold a value or a formula, in row order.</summary>
        internal IEnumerable<ExcelRangeBase> CellsWithValues() =>
            Areas.SelectMany(a => ExcelCells(a)).Where(c => (c.Value != null && !"".Equals(c.Value)) || !string.IsNullOrEmpty(c.Formula));

        #endregion

        #region State

        /// <summary>True when every cell lies in a merged area, false when none does, else Null (DBNull).</summary>
        public dynamic MergeCells
        {
            get
            {
                var merged = Sheet.Sheet.MergedCells.Where(m => m != null).Select(m => new ExcelAddress(m)).ToList();
                var inMerged = CellAddresses().Select(c => merged.Any(m => c.Row >= m.Start.Row && c.Row <= m.End.Row && c.Column >= m.Start.Column && c.Column <= m.End.Column)).Distinct().ToList();
                return inMerged.Count == 1 ? inMerged[0] : (object)DBNull.Value;
            }
        }

        /// <summary>Whole rows or whole columns hidden.</summary>
        public bool Hidden
        {
            get => Areas.All(a => a.WholeColumns
                ? Enumerable.Range(a.C1, a.C2 - a.C1 + 1).All(c => Sheet.Sheet.Column(c).Hidden)
                : Enumerable.Range(a.R1, a.R2 - a.R1 + 1).All(r => Sheet.Sheet.Row(r).Hidden));
            set
            {
                foreach (var a in Areas)
                    if (a.WholeColumns)
                        for (int c = a.C1; c <= a.C2; c++) Sheet.Sheet.Column(c).Hidden = value;
                    else
                        for (int r = a.R1; r <= a.R2; r++) Sheet.Sheet.Row(r).Hidden = value;
            }
        }

        public Borders Borders => new Borders(this);

        public Hyperlinks Hyperlinks => new Hyperlinks(this);

        public Range SpecialCells(XlCellType Type, object Value = null)
        {
            var used = Sheet.UsedRange.First;
            return new Range(Sheet, new Area(used.R2, used.C2, used.R2, used.C2));
        }

        #endregion

        #region Actions

        /// <summary>Deletes whole rows or whole columns, every area at once.</summary>
        public object Delete(object Shift = null)
        {
            foreach (var a in Areas.OrderByDescending(a => a.R1).ThenByDescending(a => a.C1).ToList())
            {
                if (a.WholeRows) Sheet.ShiftRows(a.R1, a.R2 - a.R1 + 1);
                else if (a.WholeColumns) Sheet.ShiftColumns(a.C1, a.C2 - a.C1 + 1);
                else throw new NotSupportedException("This stand-in deletes whole rows or columns only.");
            }
            return true;
        }

        /// <summary>
        /// With a cut range on the clipboard, moves those columns here and shifts the rest right;
        /// otherwise inserts blank columns.
        /// </summary>
        public object Insert(object Shift = null, object CopyOrigin = null)
        {
            var source = OfficeClipboard.CutSource;
            int at = First.C1;
            int count = source != null ? source.First.C2 - source.First.C1 + 1 : First.C2 - First.C1 + 1;
            Sheet.ShiftColumns(at, -count);
            if (source != null)
            {
                var from = source.First;
                int lastRow = Sheet.Sheet.Dimension?.End.Row ?? 1;
                Sheet.Sheet.Cells[1, from.C1, lastRow, from.C2].Copy(Sheet.Sheet.Cells[1, at, lastRow, at + count - 1]);
                Sheet.ShiftColumns(from.C1, count);
                OfficeClipboard.Clear();
            }
            return true;
        }

        public object Cut(object Destination = null)
        {
            OfficeClipboard.Clear();
            OfficeClipboard.CutSource = this;
            return true;
        }

        /// <summary>A snapshot of the values on the clipboard.</summary>
        public object Copy(object Destination = null)
        {
            var a = First;
            var values = new object[a.R2 - a.R1 + 1, a.C2 - a.C1 + 1];
            for (int r = 0; r < values.GetLength(0); r++)
                for (int c = 0; c < values.GetLength(1); c++)
                    values[r, c] = Sheet.Sheet.Cells[a.R1 + r, a.C1 + c].Value;
            OfficeClipboard.Clear();
            OfficeClipboard.Values = values;
            return true;
        }

        /// <summary>The range's picture on the clipboard.</summary>
        public object CopyPicture(XlPictureAppearance Appearance = XlPictureAppearance.xlScreen, XlCopyPictureFormat Format = XlCopyPictureFormat.xlPicture)
        {
            OfficeClipboard.Clear();
            OfficeClipboard.Picture = Pictures.OfRange(this);
            return true;
        }

        /// <summary>Makes this the sheet's selection, saved with the file.</summary>
        public object Select()
        {
            Sheet.Activate();
            Sheet.Sheet.Select(Address.Replace("$", ""), true);
            return true;
        }

        /// <summary>Makes the top-left cell the sheet's active cell.</summary>
        public object Activate()
        {
            Sheet.Activate();
            Sheet.Sheet.View.ActiveCell = ColumnName(First.C1) + First.R1;
            return true;
        }

        /// <summary>
        /// Replaces What in the cells' text and formulas: LookAt 1 the whole cell, 2 any part.
        /// True when anything was replaced.
        /// </summary>
        public bool Replace(object What, object Replacement, object LookAt = null, object SearchOrder = null, object MatchCase = null,
            object MatchByte = null, object SearchFormat = null, object ReplaceFormat = null)
        {
            string what = Convert.ToString(What), with = Convert.ToString(Replacement);
            bool whole = LookAt != null && LookAt != Type.Missing && Convert.ToInt32(LookAt) == (int)XlLookAt.xlWhole;
            var comparison = MatchCase is bool mc && mc ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            bool any = false;
            foreach (var a in Areas)
                foreach (var cell in ExcelCells(a))
                {
                    bool formula = !string.IsNullOrEmpty(cell.Formula);
                    string text = formula ? cell.Formula : Convert.ToString(cell.Value, CultureInfo.InvariantCulture);
                    if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(what)) continue;
                    string result = whole ? (string.Equals(text, what, comparison) ? with : text) : ReplaceAll(text, what, with, comparison);
                    if (result == text) continue;
                    any = true;
                    if (formula) cell.Formula = result;
                    else if (!(cell.Value is string) && double.TryParse(result, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) cell.Value = number;
                    else cell.Value = result;
                }
            return any;
        }

        private static string ReplaceAll(string text, string what, string with, StringComparison comparison)
        {
            var result = new System.Text.StringBuilder();
            int start = 0;
            for (int i; (i = text.IndexOf(what, start, comparison)) >= 0; start = i + what.Length)
                result.Append(text, start, i - start).Append(with);
            return result.Append(text, start, text.Length - start).ToString();
        }

        #endregion

        /// <summary>An OLE colour; a System.Drawing.Color does not cross COM, as Excel's colours are numbers.</summary>
        internal static Color ToColor(object value) =>
            value is Color ? throw new ArgumentException("Type 'System.Drawing.Color' cannot be marshaled to a VARIANT.") : ColorTranslator.FromOle(Convert.ToInt32(value));
    }

    public class Borders
    {
        private readonly Range range;

        internal Borders(Range range) { this.range = range; }

        private static readonly XlBordersIndex[] All = { XlBordersIndex.xlEdgeLeft, XlBordersIndex.xlEdgeTop, XlBordersIndex.xlEdgeBottom,
            XlBordersIndex.xlEdgeRight, XlBordersIndex.xlInsideVertical, XlBordersIndex.xlInsideHorizontal };

        public Border this[XlBordersIndex Index] => new Border(range, Index);

        public object Weight { set { foreach (var i in All) this[i].Weight = value; } }

        public object LineStyle { set { foreach (var i in All) this[i].LineStyle = value; } }

        public object Color { set { foreach (var i in All) this[i].Color = value; } }
    }

    /// <summary>
    /// One border of a range: the xlEdge* borders are its outer edges, xlInside* the lines between
    /// its cells. LineStyle and Weight together pick the EPPlus style.
    /// </summary>
    public class Border
    {
        private readonly Range range;
        private readonly XlBordersIndex index;

        internal Border(Range range, XlBordersIndex index)
        {
            this.range = range;
            this.index = index;
        }

        /// <summary>The cell edges this border is made of.</summary>
        private IEnumerable<ExcelBorderItem> Items()
        {
            foreach (var a in range.Areas)
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                    {
                        var b = range.Sheet.Sheet.Cells[r, c].Style.Border;
                        switch (index)
                        {
                            case XlBordersIndex.xlEdgeTop: if (r == a.R1) yield return b.Top; break;
                            case XlBordersIndex.xlEdgeBottom: if (r == a.R2) yield return b.Bottom; break;
                            case XlBordersIndex.xlEdgeLeft: if (c == a.C1) yield return b.Left; break;
                            case XlBordersIndex.xlEdgeRight: if (c == a.C2) yield return b.Right; break;
                            case XlBordersIndex.xlInsideHorizontal:
                                if (r > a.R1) yield return b.Top;
                                if (r < a.R2) yield return b.Bottom;
                                break;
                            case XlBordersIndex.xlInsideVertical:
                                if (c > a.C1) yield return b.Left;
                                if (c < a.C2) yield return b.Right;
                                break;
                        }
                    }
        }

        public object Weight
        {
            set { foreach (var item in Items()) item.Style = Pick(LineOf(item.Style), Convert.ToInt32(value)); }
        }

        public object LineStyle
        {
            set { foreach (var item in Items()) item.Style = Pick(Convert.ToInt32(value), WeightOf(item.Style)); }
        }

        public object Color
        {
            set
            {
                var color = Range.ToColor(value);
                foreach (var item in Items()) item.Color.SetColor(color);
            }
        }

        private static int LineOf(ExcelBorderStyle style)
        {
            switch (style)
            {
                case ExcelBorderStyle.Dashed: case ExcelBorderStyle.MediumDashed: return (int)XlLineStyle.xlDash;
                case ExcelBorderStyle.Dotted: return (int)XlLineStyle.xlDot;
                case ExcelBorderStyle.DashDot: case ExcelBorderStyle.MediumDashDot: return (int)XlLineStyle.xlDashDot;
                case ExcelBorderStyle.DashDotDot: case ExcelBorderStyle.MediumDashDotDot: return (int)XlLineStyle.xlDashDotDot;
                case ExcelBorderStyle.Double: return (int)XlLineStyle.xlDouble;
                default: return (int)XlLineStyle.xlContinuous;
            }
        }

        private static int WeightOf(ExcelBorderStyle style)
        {
            switch (style)
            {
                case ExcelBorderStyle.Hair: return (int)XlBorderWeight.xlHairline;
                case ExcelBorderStyle.Medium: case ExcelBorderStyle.MediumDashed: case ExcelBorderStyle.MediumDashDot:
                case ExcelBorderStyle.MediumDashDotDot: return (int)XlBorderWeight.xlMedium;
                case ExcelBorderStyle.Thick: return (int)XlBorderWeight.xlThick;
                default: return (int)XlBorderWeight.xlThin;
            }
        }

        private static ExcelBorderStyle Pick(int line, int weight)
        {
            bool medium = weight == (int)XlBorderWeight.xlMedium || weight == (int)XlBorderWeight.xlThick;
            switch ((XlLineStyle)line)
            {
                case XlLineStyle.xlLineStyleNone: return ExcelBorderStyle.None;
                case XlLineStyle.xlDash: return medium ? ExcelBorderStyle.MediumDashed : ExcelBorderStyle.Dashed;
                case XlLineStyle.xlDot: return ExcelBorderStyle.Dotted;
                case XlLineStyle.xlDashDot: case XlLineStyle.xlSlantDashDot: return medium ? ExcelBorderStyle.MediumDashDot : ExcelBorderStyle.DashDot;
                case XlLineStyle.xlDashDotDot: return medium ? ExcelBorderStyle.MediumDashDotDot : ExcelBorderStyle.DashDotDot;
                case XlLineStyle.xlDouble: return ExcelBorderStyle.Double;
                default:
                    return weight == (int)XlBorderWeight.xlHairline ? ExcelBorderStyle.Hair
                        : weight == (int)XlBorderWeight.xlMedium ? ExcelBorderStyle.Medium
                        : weight == (int)XlBorderWeight.xlThick ? ExcelBorderStyle.Thick : ExcelBorderStyle.Thin;
            }
        }
    }

    /// <summary>The links on a range's cells, in row order.</summary>
    public class Hyperlinks : IEnumerable
    {
        private readonly List<Hyperlink> links;

        internal Hyperlinks(Range range)
        {
            links = range.CellAddresses()
                .Where(c => range.Sheet.Sheet.Cells[c.Row, c.Column].Hyperlink != null)
                .Select(c => new Hyperlink(range.Sheet, c.Row, c.Column)).ToList();
        }

        public int Count => links.Count;

        public Hyperlink this[object Index] => links[Convert.ToInt32(Index) - 1];

        public IEnumerator GetEnumerator() => links.GetEnumerator();

        /// <summary>Removes the links and keeps each cell's text, as Excel does.</summary>
        public void Delete()
        {
            foreach (var link in links)
            {
                // EPPlus clears the cell's value with its link.
                object value = link.Cell.Value;
                link.Cell.Hyperlink = null;
                link.Cell.Value = value;
            }
        }
    }

    public class Hyperlink
    {
        private readonly Worksheet sheet;
        private readonly int row, column;

        internal Hyperlink(Worksheet sheet, int row, int column)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        internal ExcelRange Cell => sheet.Sheet.Cells[row, column];

        public string Address => Cell.Hyperlink.OriginalString;

        public string TextToDisplay => Cell.Text;

        public Range Range => new Range(sheet, new Area(row, column, row, column));
    }
}
