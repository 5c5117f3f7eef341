// Stand-in for Excel's ChartObjects, ChartObject, Chart, Shapes and Shape, over EPPlus drawings,
// and for the renderer: no renderer is rebuilt, pictures are plain (see Pictures).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Drawing.Chart;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The sheet's charts in drawing order.</summary>
    public class ChartObjects
    {
        private readonly Worksheet sheet;

        internal ChartObjects(Worksheet sheet) { this.sheet = sheet; }

        private List<ExcelChart> Charts => sheet.Sheet.Drawings.OfType<ExcelChart>().ToList();

        public int Count => Charts.Count;

        /// <summary>
        /// Only a number works here; Excel's ChartObjects.Item also takes a chart's name, which
        /// Convert.ToInt32 rejects in this stub.
        /// </summary>
        public object Item(object Index) => new ChartObject(sheet, Charts[Convert.ToInt32(Index) - 1]);

        /// <summary>An empty chart; position and size in points.</summary>
        public ChartObject Add(double Left, double Top, double Width, double Height)
        {
            int n = sheet.Sheet.Drawings.Count + 1;
            while (sheet.Sheet.Drawings[$"Chart {n}"] != null) n++;
            var chart = sheet.Sheet.Drawings.AddChart($"Chart {n}", eChartType.ColumnClustered);
            chart.SetPosition(Pictures.Pixels(Top), Pictures.Pixels(Left));
            chart.SetSize(Pictures.Pixels(Width), Pictures.Pixels(Height));
            return new ChartObject(sheet, chart);
        }

        public object Delete()
        {
            foreach (var chart in Charts) sheet.Sheet.Drawings.Remove(chart);
            return true;
        }
    }

    public class ChartObject
    {
        private readonly Worksheet sheet;
        private readonly ExcelChart chart;

        internal ChartObject(Worksheet sheet, ExcelChart chart)
        {
            this.sheet = sheet;
            this.chart = chart;
            Chart = new Chart(sheet, chart);
        }

        public Chart Chart { get; }

        /// <summary>Its picture to the clipboard.</summary>
        public object Copy()
        {
            OfficeClipboard.Clear();
            OfficeClipboard.Picture = Chart.Picture();
            return true;
        }

        public object Delete()
        {
            sheet.Sheet.Drawings.Remove(chart);
            return true;
        }

        /// <summary>
        /// Nothing becomes selected and Replace is ignored, unlike Excel, where the chart object
        /// becomes the selection; only its sheet is activated.
        /// </summary>
        public object Select(object Replace = null) => Activate();

        public object Activate()
        {
            sheet.Activate();
            return true;
        }
    }

    public class Chart
    {
        // A picture pasted into a chart replaces what it shows.
        private static readonly ConditionalWeakTable<ExcelChart, Bitmap> pasted = new ConditionalWeakTable<ExcelChart, Bitmap>();
        private readonly Worksheet sheet;
        private readonly ExcelChart chart;

        internal Chart(Worksheet sheet, ExcelChart chart)
        {
            this.sheet = sheet;
            this.chart = chart;
        }

        private XmlNode TitleNode
        {
            get
            {
                var ns = new XmlNamespaceManager(new NameTable());
                ns.AddNamespace("c", "http://schemas.openxmlformats.org/drawingml/2006/chart");
                return chart.ChartXml.SelectSingleNode("//c:chart/c:title", ns);
            }
        }

        /// <summary>
        /// Read-only in this stub; in Excel HasTitle can also be set to add or remove the title.
        /// </summary>
        public bool HasTitle => TitleNode != null;

        public ChartTitle ChartTitle => new ChartTitle(TitleNode?.InnerText ?? "");

        /// <summary>The clipboard picture becomes its picture.</summary>
        public void Paste(object Type = null)
        {
            // Excel pastes chart data from the clipboard into the chart and uses Type; this stub
            // ignores Type and only keeps the clipboard picture.
            if (OfficeClipboard.Picture == null) throw new InvalidOperationException("Paste method of Chart class failed");
            pasted.Remove(chart);
            pasted.Add(chart, OfficeClipboard.Picture);
        }

        internal Bitmap Picture() => pasted.TryGetValue(chart, out var picture) ? picture
            : Pictures.OfChart(Pictures.Size(sheet, chart), HasTitle ? ChartTitle.Text : null);

        /// <summary>Writes its picture in the format FilterName names, else that of the file's extension.</summary>
        public bool Export(string Filename, object FilterName = null, object Interactive = null)
        {
            // Excel writes the chart as it renders it and uses Interactive; this stub ignores
            // Interactive and writes a pasted picture or a plain white one with a border and
            // title.
            var filter = FilterName as string;
            Picture().Save(Filename, Pictures.Format(string.IsNullOrEmpty(filter) ? Path.GetExtension(Filename) : filter));
            return true;
        }
    }

    public class ChartTitle
    {
        internal ChartTitle(string text) { Text = text; }

        /// <summary>
        /// Setting Text changes only this object, not the chart's title as it does in Excel.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>Every drawing of the sheet, charts and pictures too, in order.</summary>
    public class Shapes
    {
        private readonly Worksheet sheet;

        internal Shapes(Worksheet sheet) { this.sheet = sheet; }

        public int Count => sheet.Sheet.Drawings.Count;

        /// <summary>
        /// Takes a number only; Excel's Shapes.Item also accepts a shape's name.
        /// </summary>
        public Shape Item(object Index) => new Shape(sheet, sheet.Sheet.Drawings[Convert.ToInt32(Index) - 1]);

        internal static void AddPicture(Worksheet sheet, Bitmap picture, int row, int column)
        {
            int n = sheet.Sheet.Drawings.Count + 1;
            while (sheet.Sheet.Drawings[$"Picture {n}"] != null) n++;
            var added = sheet.Sheet.Drawings.AddPicture($"Picture {n}", picture);
            added.SetPosition(row - 1, 0, column - 1, 0);
            added.SetSize(picture.Width, picture.Height);
        }
    }

    public class Shape
    {
        private readonly Worksheet sheet;
        private readonly ExcelDrawing drawing;

        internal Shape(Worksheet sheet, ExcelDrawing drawing)
        {
            this.sheet = sheet;
            this.drawing = drawing;
        }

        public string Name => drawing.Name;

        /// <summary>Width in points.</summary>
        public float Width => Pictures.Size(sheet, drawing).Width * 0.75f;

        /// <summary>Height in points.</summary>
        public float Height => Pictures.Size(sheet, drawing).Height * 0.75f;

        /// <summary>Only on the active sheet, as in Excel.</summary>
        public object Select(object Replace = null)
        {
            if (sheet.Book.ActiveSheet != sheet) throw new InvalidOperationException("Select method of Shape class failed");
            return true;
        }

        /// <summary>Its picture to the clipboard.</summary>
        public void Copy()
        {
            OfficeClipboard.Clear();
            OfficeClipboard.Picture = drawing is ExcelPicture picture ? new Bitmap(picture.Image)
                : drawing is ExcelChart chart ? new Chart(sheet, chart).Picture()
                : Pictures.OfChart(Pictures.Size(sheet, drawing), null);
        }

        public void Delete() => sheet.Sheet.Drawings.Remove(drawing);
    }

    /// <summary>The plain pictures that stand in for Excel's renderer.</summary>
    internal static class Pictures
    {
        internal static int Pixels(double points) => (int)Math.Round(points / 0.75);

        internal static int ColumnPixels(Worksheet sheet, int column) =>
            (int)Math.Truncate((256 * sheet.Sheet.Column(column).Width + 18) / 256 * 7);

        internal static int RowPixels(Worksheet sheet, int row) => Pixels(sheet.Sheet.Row(row).Height);

        /// <summary>A drawing's size in pixels, from its anchors.</summary>
        internal static Size Size(Worksheet sheet, ExcelDrawing drawing)
        {
            int width = Enumerable.Range(drawing.From.Column + 1, drawing.To.Column - drawing.From.Column).Sum(c => ColumnPixels(sheet, c))
                + (drawing.To.ColumnOff - drawing.From.ColumnOff) / ExcelDrawing.EMU_PER_PIXEL;
            int height = Enumerable.Range(drawing.From.Row + 1, drawing.To.Row - drawing.From.Row).Sum(r => RowPixels(sheet, r))
                + (drawing.To.RowOff - drawing.From.RowOff) / ExcelDrawing.EMU_PER_PIXEL;
            return new Size(Math.Max(1, width), Math.Max(1, height));
        }

        private static Bitmap Blank(int width, int height, out Graphics graphics)
        {
            var bitmap = new Bitmap(width, height);
            bitmap.SetResolution(96, 96);
            graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);
            return bitmap;
        }

        /// <summary>White, with a border and its title text when it has one.</summary>
        internal static Bitmap OfChart(Size size, string title)
        {
            var bitmap = Blank(size.Width, size.Height, out var g);
            using (g)
            {
                g.DrawRectangle(Pens.Gray, 0, 0, size.Width - 1, size.Height - 1);
                if (!string.IsNullOrEmpty(title))
                    using (var font = new Font(FontFamily.GenericSansSerif, 12))
                        g.DrawString(title, font, Brushes.Black, new RectangleF(0, 4, size.Width, 24), new StringFormat { Alignment = StringAlignment.Center });
            }
            return bitmap;
        }

        /// <summary>White, of the range's size, with grid lines and each cell's text.</summary>
        internal static Bitmap OfRange(Range range)
        {
            var area = range.Areas[0];
            var widths = Enumerable.Range(area.C1, area.C2 - area.C1 + 1).Select(c => ColumnPixels(range.Sheet, c)).ToList();
            var heights = Enumerable.Range(area.R1, area.R2 - area.R1 + 1).Select(r => RowPixels(range.Sheet, r)).ToList();
            var bitmap = Blank(Pixels(range.Width), Pixels(range.Height), out var g);
            using (g)
            using (var font = new Font(FontFamily.GenericSansSerif, 8))
            {
                int y = 0;
                for (int r = 0; r < heights.Count; y += heights[r++])
                {
                    int x = 0;
                    for (int c = 0; c < widths.Count; x += widths[c++])
                    {
                        g.DrawRectangle(Pens.LightGray, x, y, widths[c] - 1, heights[r] - 1);
                        g.DrawString(range.Sheet.Sheet.Cells[area.R1 + r, area.C1 + c].Text, font, Brushes.Black, new RectangleF(x + 1, y + 1, widths[c] - 2, heights[r] - 2));
                    }
                }
            }
            return bitmap;
        }

        /// <summary>PNG, JPG, JPEG, BMP or GIF, with or without a dot.</summary>
        internal static ImageFormat Format(string name)
        {
            switch (name.TrimStart('.').ToUpperInvariant())
            {
                case "PNG": return ImageFormat.Png;
                case "JPG": case "JPEG": return ImageFormat.Jpeg;
                case "BMP": return ImageFormat.Bmp;
                case "GIF": return ImageFormat.Gif;
                default: throw new ArgumentException($"Unknown picture format '{name}'.");
            }
        }
    }
}
