// Stand-in for Excel's Application, Workbooks, Workbook, Sheets, Window, WorksheetFunction and
// AddIns. EPPlus does the workbook work; there is no Excel process and no COM.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using OfficeOpenXml;
using OfficeOpenXml.Table;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application() { Workbooks = new Workbooks(this); }

        public bool DisplayAlerts { get; set; } = true;

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; }

        public WorksheetFunction WorksheetFunction { get; } = new WorksheetFunction();

        internal Workbook ActiveWorkbook { get; set; }

        /// <summary>The window of the active sheet of the active workbook.</summary>
        public Window ActiveWindow => ActiveWorkbook == null ? null : new Window(ActiveWorkbook.ActiveSheet);

        /// <summary>The add-in files in the user's AddIns folder, where Excel keeps them.</summary>
        public AddIns AddIns
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "AddIns");
                var files = Directory.Exists(folder)
                    ? Directory.GetFiles(folder).Where(f => new[] { ".xlam", ".xla", ".xll" }.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f)
                    : Enumerable.Empty<string>();
                var opened = new List<string>();
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\16.0\Excel\Options"))
                {
                    // Excel records each installed add-in as OPEN, OPEN1, OPEN2, ...
                    for (int i = 0; key?.GetValue(i == 0 ? "OPEN" : "OPEN" + i) is string value; i++)
                        opened.Add(value);
                }
                return new AddIns(files.Select(f => new AddIn(Path.GetFileName(f),
                    opened.Any(v => v.IndexOf(Path.GetFileName(f), StringComparison.OrdinalIgnoreCase) >= 0))).ToList());
            }
        }

        /// <summary>
        /// Closes every workbook without saving; what was copied goes with it, as alerts are off.
        /// </summary>
        public void Quit()
        {
            foreach (var workbook in Workbooks.OpenItems.ToList())
                workbook.Close(false);
            OfficeClipboard.Clear();
        }
    }

    public class Workbooks
    {
        private readonly Application application;
        internal readonly List<Workbook> OpenItems = new List<Workbook>();

        internal Workbooks(Application application) { this.application = application; }

        /// <summary>
        /// Loads the file, decrypting it with Password when one is given. A write-reserved file opens
        /// read-only unless WriteResPassword is its modify password.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var file = new FileInfo(Filename);
            if (!file.Exists)
                throw new FileNotFoundException($"Sorry, we couldn't find {Filename}. Is it possible it was moved, renamed or deleted?", Filename);
            var password = Password as string;
            ExcelPackage package;
            try
            {
                package = string.IsNullOrEmpty(password) ? new ExcelPackage(file) : new ExcelPackage(file, password);
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("The password you supplied is not correct, or the file is not a workbook Excel can open.", ex);
            }
            var workbook = new Workbook(application, package, password);
            var reserved = package.Workbook.WorkbookXml.DocumentElement["fileSharing", Worksheet.SchemaMain]?.GetAttribute("reservationPassword");
            workbook.ReadOnly = !string.IsNullOrEmpty(reserved) && !(WriteResPassword is string modify && string.Equals(Hash(modify), reserved, StringComparison.OrdinalIgnoreCase));
            OpenItems.Add(workbook);
            application.ActiveWorkbook = workbook;
            return workbook;
        }

        /// <summary>The 16-bit password hash that the file format keeps for a modify password.</summary>
        private static string Hash(string password)
        {
            // Each character from the last, then the length with 0xCE4B, each after a 15-bit left rotation.
            int hash = 0;
            for (int i = password.Length - 1; i >= -1; i--)
                hash = ((hash >> 14) & 1 | (hash << 1) & 0x7fff) ^ (i >= 0 ? password[i] : password.Length ^ 0xCE4B);
            return hash.ToString("X4");
        }
    }

    public class Workbook
    {
        private readonly string file, password;
        private Dictionary<ExcelWorksheet, Worksheet> sheets = new Dictionary<ExcelWorksheet, Worksheet>();
        private Worksheet activeSheet;

        internal Workbook(Application application, ExcelPackage package, string password)
        {
            Application = application;
            Package = KeepFilterButtons(package);
            file = package.File.FullName;
            this.password = password;
            Worksheets = new Sheets(this);
        }

        internal ExcelPackage Package { get; private set; }

        internal bool ReadOnly { get; set; }

        public Application Application { get; }

        public Sheets Worksheets { get; }

        public Sheets Sheets => Worksheets;

        internal Worksheet ActiveSheet
        {
            get
            {
                if (activeSheet == null || !Package.Workbook.Worksheets.Contains(activeSheet.Sheet))
                    activeSheet = Wrap(Package.Workbook.Worksheets[Package.Workbook.View.ActiveTab + 1]);
                return activeSheet;
            }
            set
            {
                activeSheet = value;
                Package.Workbook.View.ActiveTab = value.Sheet.Index - 1;
            }
        }

        internal Worksheet Wrap(ExcelWorksheet sheet)
        {
            if (!sheets.TryGetValue(sheet, out var wrapped))
                sheets[sheet] = wrapped = new Worksheet(this, sheet);
            return wrapped;
        }

        public void Activate() => Application.ActiveWorkbook = this;

        /// <summary>
        /// Writes the workbook to its file, encrypted again when it was opened with a password; a
        /// read-only workbook fails.
        /// </summary>
        public void Save()
        {
            if (ReadOnly) throw new UnauthorizedAccessException($"Cannot save '{Path.GetFileName(file)}': it was opened read-only.");
            var live = sheets.Values.Where(w => Package.Workbook.Worksheets.Contains(w.Sheet)).ToList();
            var bytes = string.IsNullOrEmpty(password) ? Package.GetAsByteArray() : Package.GetAsByteArray(password);
            File.WriteAllBytes(file, bytes);
            // EPPlus closes its package once saved: the workbook goes on in a copy loaded from the
            // saved bytes, and each sheet follows its own.
            var stream = new MemoryStream(bytes);
            var reloaded = string.IsNullOrEmpty(password) ? new ExcelPackage(stream) : new ExcelPackage(stream, password);
            sheets = live.ToDictionary(w => w.Sheet = reloaded.Workbook.Worksheets[w.Sheet.Name]);
            Package.Dispose();
            Package = KeepFilterButtons(reloaded);
        }

        /// <summary>
        /// EPPlus gives every table it loads filter buttons: a table whose saved part has none loses
        /// them again here.
        /// </summary>
        private static ExcelPackage KeepFilterButtons(ExcelPackage package)
        {
            const BindingFlags inner = BindingFlags.NonPublic | BindingFlags.Instance;
            foreach (var table in package.Workbook.Worksheets.SelectMany(s => s.Tables))
            {
                var part = typeof(ExcelTable).GetProperty("Part", inner).GetValue(table);
                var saved = new XmlDocument();
                saved.Load((Stream)part.GetType().GetMethod("GetStream", inner, null, Type.EmptyTypes, null).Invoke(part, null));
                var node = table.TableXml.DocumentElement["autoFilter", Worksheet.SchemaMain];
                if (saved.DocumentElement["autoFilter", Worksheet.SchemaMain] == null)
                    node?.ParentNode.RemoveChild(node);
            }
            return package;
        }

        /// <summary>Saves only when SaveChanges is true.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (SaveChanges is bool save && save)
                Save();
            Package.Dispose();
            Application.Workbooks.OpenItems.Remove(this);
            if (Application.ActiveWorkbook == this)
                Application.ActiveWorkbook = Application.Workbooks.OpenItems.LastOrDefault();
        }

        /// <summary>Recalculates every formula; no external data source is reachable here.</summary>
        public void RefreshAll() => Package.Workbook.Calculate();
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook) { this.workbook = workbook; }

        private ExcelWorksheets All => workbook.Package.Workbook.Worksheets;

        public int Count => All.Count;

        /// <summary>By number (1-based) or by name.</summary>
        public Worksheet this[object Index]
        {
            get
            {
                var sheet = Index is string name ? All[name] : All[Convert.ToInt32(Index)];
                if (sheet == null) throw new ArgumentException("Invalid index.", nameof(Index));
                return workbook.Wrap(sheet);
            }
        }

        public IEnumerator GetEnumerator() => All.Select(workbook.Wrap).ToList().GetEnumerator();

        /// <summary>Puts a new sheet before the active one and makes it active.</summary>
        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var active = workbook.ActiveSheet;
            int n = All.Count + 1;
            while (All[$"Sheet{n}"] != null) n++;
            var sheet = All.Add($"Sheet{n}");
            All.MoveBefore(sheet.Name, active.Name);
            var wrapped = workbook.Wrap(sheet);
            wrapped.Activate();
            return wrapped;
        }
    }

    /// <summary>The window of one sheet: its frozen panes are saved with the file.</summary>
    public class Window
    {
        private readonly Worksheet sheet;

        internal Window(Worksheet sheet) { this.sheet = sheet; }

        public int SplitRow
        {
            get => sheet.SplitRow ?? Pane("ySplit");
            set => sheet.SplitRow = value;
        }

        public int SplitColumn
        {
            get => sheet.SplitColumn ?? Pane("xSplit");
            set => sheet.SplitColumn = value;
        }

        /// <summary>
        /// True freezes at SplitRow and SplitColumn when either is above 0, else above and left of
        /// the active cell; false unfreezes.
        /// </summary>
        public bool FreezePanes
        {
            set
            {
                int rows = SplitRow, columns = SplitColumn;
                sheet.SplitRow = sheet.SplitColumn = null;
                if (!value)
                    sheet.Sheet.View.UnFreezePanes();
                else if (rows > 0 || columns > 0)
                    sheet.Sheet.View.FreezePanes(rows + 1, columns + 1);
                else
                {
                    var active = new ExcelAddress(sheet.Sheet.View.ActiveCell ?? "A1");
                    sheet.Sheet.View.FreezePanes(active.Start.Row, active.Start.Column);
                }
            }
        }

        private int Pane(string attribute)
        {
            var ns = new XmlNamespaceManager(new NameTable());
            ns.AddNamespace("d", Worksheet.SchemaMain);
            var pane = sheet.Sheet.WorksheetXml.SelectSingleNode("//d:sheetView/d:pane[@state='frozen']", ns) as XmlElement;
            return pane != null && int.TryParse(pane.GetAttribute(attribute), out var n) ? n : 0;
        }
    }

    public class WorksheetFunction
    {
        /// <summary>The number of non-empty cells in the range.</summary>
        public double CountA(object Arg1) => ((Range)Arg1).CellsWithValues().Count();
    }

    public class AddIns : IEnumerable
    {
        private readonly List<AddIn> items;

        internal AddIns(List<AddIn> items) { this.items = items; }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class AddIn
    {
        internal AddIn(string name, bool installed) { Name = name; Installed = installed; }

        public string Name { get; }

        public bool Installed { get; set; }
    }

    /// <summary>One clipboard per process, shared by the Excel and PowerPoint stand-ins.</summary>
    internal static class OfficeClipboard
    {
        internal static object[,] Values;
        internal static Range CutSource;
        internal static Bitmap Picture;

        internal static void Clear()
        {
            Values = null;
            CutSource = null;
            Picture = null;
        }
    }
}
