// Stand-in for Excel's Worksheet and what hangs off it: Tab, Hyperlinks.Add, ListObjects (tables),
// Sort and the AutoFilter. EPPlus holds the sheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml;
using OfficeOpenXml;
using OfficeOpenXml.Table;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        internal readonly Workbook Book;
        internal ExcelWorksheet Sheet;
        // Every Range made on this sheet, so that deleting or inserting rows and columns moves them.
        internal readonly List<WeakReference<Range>> Ranges = new List<WeakReference<Range>>();
        internal int? SplitRow, SplitColumn;

        internal Worksheet(Workbook book, ExcelWorksheet sheet)
        {
            Book = book;
            Sheet = sheet;
            Tab = new Tab(this);
            Hyperlinks = new SheetHyperlinks(this);
            Sort = new Sort(this);
        }

        public string Name
        {
            get => Sheet.Name;
            set => Sheet.Name = value;
        }

        public Application Application => Book.Application;

        public Tab Tab { get; }

        public SheetHyperlinks Hyperlinks { get; }

        public Sort Sort { get; }

        public void Activate() => Book.ActiveSheet = this;

        /// <summary>
        /// The Replace argument is ignored here, so the call always just activates the sheet; in
        /// Excel, Replace set to False adds the sheet to the current selection of sheets instead.
        /// </summary>
        public void Select(object Replace = null) => Activate();

        public void Delete()
        {
            if (Book.ActiveSheet == this)
                Book.ActiveSheet = Book.Wrap(Book.Package.Workbook.Worksheets.First(s => s != Sheet));
            Book.Package.Workbook.Worksheets.Delete(Sheet);
        }

        public void Move(object Before = null, object After = null)
        {
            // With neither Before nor After a Worksheet this stub does nothing, unlike Excel,
            // where Move with no arguments moves the sheet into a new workbook.
            if (Before is Worksheet before)
                Book.Package.Workbook.Worksheets.MoveBefore(Name, before.Name);
            else if (After is Worksheet after)
                Book.Package.Workbook.Worksheets.MoveAfter(Name, after.Name);
        }

        /// <summary>The whole sheet; its indexer takes addresses.</summary>
        public Range Cells => new Range(this, new Area(1, 1, Range.MaxRow, Range.MaxColumn));

        public Range Range => Cells;

        /// <summary>The whole sheet, indexed by column.</summary>
        public Range Columns => Cells.Columns;

        /// <summary>From the first to the last used cell; A1 when the sheet is empty.</summary>
        public Range UsedRange
        {
            get
            {
                var d = Sheet.Dimension;
                return d == null ? new Range(this, new Area(1, 1, 1, 1))
                    : new Range(this, new Area(d.Start.Row, d.Start.Column, d.End.Row, d.End.Column));
            }
        }

        /// <summary>False drops the sheet's AutoFilter and shows the rows it hid.</summary>
        public bool AutoFilterMode
        {
            get => Sheet.AutoFilterAddress != null;
            set
            {
                var address = Sheet.AutoFilterAddress;
                if (value || address == null) return;
                for (int row = address.Start.Row; row <= address.End.Row; row++)
                    Sheet.Row(row).Hidden = false;
                var node = Sheet.WorksheetXml.DocumentElement["autoFilter", SchemaMain];
                node?.ParentNode.RemoveChild(node);
            }
        }

        internal const string SchemaMain = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        public ListObjects ListObjects => new ListObjects(this);

        /// <summary>The clipboard at the selection: values from its top-left cell, or a picture there.</summary>
        public void Paste(object Destination = null, object Link = null)
        {
            // Destination and Link are ignored: pasting always starts at the top-left cell of the
            // selection, whereas Excel pastes at Destination when it is given.
            var at = new ExcelAddress(Sheet.View.SelectedRange ?? "A1").Start;
            if (OfficeClipboard.Values != null)
            {
                var values = OfficeClipboard.Values;
                for (int r = 0; r < values.GetLength(0); r++)
                    for (int c = 0; c < values.GetLength(1); c++)
                        Sheet.Cells[at.Row + r, at.Column + c].Value = values[r, c];
            }
            else if (OfficeClipboard.Picture != null)
                Shapes.AddPicture(this, OfficeClipboard.Picture, at.Row, at.Column);
            else
                throw new InvalidOperationException("Paste method of Worksheet class failed");
        }

        public object ChartObjects(object Index = null)
        {
            var charts = new ChartObjects(this);
            return Index == null || Index == Type.Missing ? charts : (object)charts.Item(Index);
        }

        public Shapes Shapes => new Shapes(this);

        internal void Track(Range range)
        {
            Ranges.RemoveAll(w => !w.TryGetTarget(out _));
            Ranges.Add(new WeakReference<Range>(range));
        }

        /// <summary>Deletes or inserts (count below 0) whole rows, and moves every live Range.</summary>
        internal void ShiftRows(int from, int count)
        {
            if (count > 0) Sheet.DeleteRow(from, count);
            else Sheet.InsertRow(from, -count);
            foreach (var w in Ranges.ToList())
                if (w.TryGetTarget(out var range))
                    foreach (var area in range.Areas) area.ShiftRows(from, count);
        }

        internal void ShiftColumns(int from, int count)
        {
            if (count > 0) Sheet.DeleteColumn(from, count);
            else Sheet.InsertColumn(from, -count);
            foreach (var w in Ranges.ToList())
                if (w.TryGetTarget(out var range))
                    foreach (var area in range.Areas) area.ShiftColumns(from, count);
        }
    }

    public class Tab
    {
        private readonly Worksheet sheet;

        internal Tab(Worksheet sheet) { this.sheet = sheet; }

        /// <summary>An OLE colour.</summary>
        public object Color
        {
            get => ColorTranslator.ToOle(sheet.Sheet.TabColor);
            set => sheet.Sheet.TabColor = Range.ToColor(value);
        }
    }

    public class SheetHyperlinks
    {
        private readonly Worksheet sheet;

        internal SheetHyperlinks(Worksheet sheet) { this.sheet = sheet; }

        /// <summary>
        /// Links each cell of Anchor; TextToDisplay given becomes the cell's text, missing keeps it
        /// or shows the address in an empty cell.
        /// </summary>
        public object Add(object Anchor, string Address, object SubAddress = null, object ScreenTip = null, object TextToDisplay = null)
        {
            var range = (Range)Anchor;
            foreach (var cell in range.CellAddresses())
            {
                var excelCell = sheet.Sheet.Cells[cell.Row, cell.Column];
                // SubAddress and ScreenTip are ignored in this stub, while Excel stores both on
                // the new hyperlink.
                excelCell.Hyperlink = new Uri(Address, UriKind.RelativeOrAbsolute);
                if (TextToDisplay is string text)
                    excelCell.Value = text;
                else if (excelCell.Value == null)
                    excelCell.Value = Address;
            }
            return range.Hyperlinks[1];
        }
    }

    public class ListObjects : IEnumerable
    {
        private readonly Worksheet sheet;

        internal ListObjects(Worksheet sheet) { this.sheet = sheet; }

        public int Count => sheet.Sheet.Tables.Count;

        /// <summary>By number (1-based) or by name.</summary>
        public ListObject this[object Index]
        {
            get
            {
                var table = Index is string name ? sheet.Sheet.Tables[name] : sheet.Sheet.Tables[Convert.ToInt32(Index) - 1];
                if (table == null) throw new ArgumentException("Invalid index.", nameof(Index));
                return new ListObject(sheet, table);
            }
        }

        public IEnumerator GetEnumerator() => sheet.Sheet.Tables.Select(t => new ListObject(sheet, t)).ToList().GetEnumerator();
    }

    public class ListObject
    {
        private readonly Worksheet sheet;
        private readonly ExcelTable table;

        internal ListObject(Worksheet sheet, ExcelTable table)
        {
            this.sheet = sheet;
            this.table = table;
        }

        public string Name => table.Name;

        /// <summary>The table with its header.</summary>
        public Range Range => new Range(sheet, new Area(table.Address.Start.Row, table.Address.Start.Column, table.Address.End.Row, table.Address.End.Column));

        public ListColumns ListColumns => new ListColumns(this);

        /// <summary>Null when the table's filter buttons are off.</summary>
        public AutoFilter AutoFilter => table.TableXml.DocumentElement["autoFilter", Worksheet.SchemaMain] != null ? new AutoFilter(sheet, table) : null;

        /// <summary>Deletes the table and its cells' contents.</summary>
        public void Delete()
        {
            // EPPlus 4.5 leaves the table's part and its place in the sheet behind; they go here.
            const BindingFlags inner = BindingFlags.NonPublic | BindingFlags.Instance;
            var id = (string)typeof(ExcelTable).GetProperty("RelationshipID", inner).GetValue(table);
            var ns = new XmlNamespaceManager(new NameTable());
            ns.AddNamespace("d", Worksheet.SchemaMain);
            ns.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            var node = sheet.Sheet.WorksheetXml.SelectSingleNode($"//d:tableParts/d:tablePart[@r:id='{id}']", ns);
            node?.ParentNode.RemoveChild(node);
            var part = typeof(ExcelWorksheet).GetProperty("Part", inner).GetValue(sheet.Sheet);
            part.GetType().GetMethod("DeleteRelationship", inner).Invoke(part, new object[] { id });
            var package = sheet.Book.Package.Package;
            package.GetType().GetMethod("DeletePart", inner).Invoke(package, new object[] { table.TableUri });
            sheet.Sheet.Tables.Delete(table, true);
        }
    }

    public class ListColumns
    {
        private readonly ListObject table;

        internal ListColumns(ListObject table) { this.table = table; }

        public int Count => table.Range.Columns.Count;

        public ListColumn this[object Index] => new ListColumn(table.Range.Columns[Index]);
    }

    public class ListColumn
    {
        internal ListColumn(Range range) { Range = range; }

        public Range Range { get; }

        public string Name => Range.Sheet.Sheet.Cells[Range.Row, Range.Column].Text;
    }

    public class AutoFilter
    {
        private readonly Worksheet sheet;
        private readonly ExcelTable table;

        internal AutoFilter(Worksheet sheet, ExcelTable table)
        {
            this.sheet = sheet;
            this.table = table;
        }

        /// <summary>Drops the table's filter criteria and shows its rows.</summary>
        public void ShowAllData()
        {
            var ns = new XmlNamespaceManager(new NameTable());
            ns.AddNamespace("d", Worksheet.SchemaMain);
            foreach (XmlNode filter in table.TableXml.SelectNodes("//d:autoFilter/d:filterColumn", ns))
                filter.ParentNode.RemoveChild(filter);
            for (int row = table.Address.Start.Row; row <= table.Address.End.Row; row++)
                sheet.Sheet.Row(row).Hidden = false;
        }
    }

    public class Sort
    {
        private readonly Worksheet sheet;
        private Range range;

        internal Sort(Worksheet sheet) { this.sheet = sheet; }

        public SortFields SortFields { get; } = new SortFields();

        public XlYesNoGuess Header { get; set; } = XlYesNoGuess.xlNo;

        public bool MatchCase { get; set; }

        public XlSortOrientation Orientation { get; set; } = XlSortOrientation.xlSortColumns;

        public XlSortMethod SortMethod { get; set; } = XlSortMethod.xlPinYin;

        public void SetRange(Range Rng) => range = Rng;

        /// <summary>
        /// Sorts the range's rows below the header by the fields in order: numbers before text,
        /// text ignoring case unless MatchCase, blanks last.
        /// </summary>
        public void Apply()
        {
            var area = range.Areas[0];
            // Only xlYes skips a header row, so xlGuess counts as no header here, while Excel
            // guesses whether the first row is a header; Orientation and SortMethod are never
            // read, so rows are always sorted, even where Excel would sort columns for xlSortRows.
            int first = area.R1 + (Header == XlYesNoGuess.xlYes ? 1 : 0);
            var cells = sheet.Sheet.Cells;
            var rows = Enumerable.Range(first, Math.Max(0, area.R2 - first + 1))
                .Select(r => Enumerable.Range(area.C1, area.C2 - area.C1 + 1).Select(c => cells[r, c].Value).ToArray()).ToList();
            var text = MatchCase ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            Comparison<object[]> compare = (a, b) =>
            {
                foreach (var field in SortFields.Fields)
                {
                    int col = field.Key.Column - area.C1;
                    object x = a[col], y = b[col];
                    int result;
                    if (x == null || y == null) result = (x == null ? 1 : 0) - (y == null ? 1 : 0);
                    else
                    {
                        bool xn = IsNumber(x), yn = IsNumber(y);
                        result = xn && yn ? Convert.ToDouble(x).CompareTo(Convert.ToDouble(y))
                            : xn != yn ? (xn ? -1 : 1)
                            : text.Compare(Convert.ToString(x), Convert.ToString(y));
                        if (field.Order == XlSortOrder.xlDescending) result = -result;
                    }
                    if (result != 0) return result;
                }
                return 0;
            };
            // OrderBy is stable: rows with equal keys keep their order.
            var sorted = rows.OrderBy(row => row, Comparer<object[]>.Create(compare)).ToList();
            for (int r = 0; r < sorted.Count; r++)
                for (int c = 0; c < sorted[r].Length; c++)
                    cells[first + r, area.C1 + c].Value = sorted[r][c];
        }

        private static bool IsNumber(object value) => value is double || value is int || value is long || value is decimal || value is float || value is short;
    }

    public class SortFields
    {
        internal readonly List<SortField> Fields = new List<SortField>();

        public void Clear() => Fields.Clear();

        public SortField Add(Range Key, object SortOn = null, object Order = null, object CustomOrder = null, object DataOption = null)
        {
            // SortOn, CustomOrder and DataOption are ignored, so a field always sorts on cell
            // values, unlike Excel, which honours a custom list order and the data option.
            var field = new SortField(Key, Order is XlSortOrder order ? order : XlSortOrder.xlAscending);
            Fields.Add(field);
            return field;
        }
    }

    public class SortField
    {
        internal SortField(Range key, XlSortOrder order)
        {
            Key = key;
            Order = order;
        }

        internal Range Key { get; }

        internal XlSortOrder Order { get; }
    }
}
