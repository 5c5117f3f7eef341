/*
 * Tests of the chart and picture activities on one layout from DrawingsBook: two charts with a
 * picture between them. The tests show two numberings. ChartIndex counts charts only, so chart 2
 * is the drawing "Chart 3". ImageIndex counts all drawings, so the picture is 2. Output folders
 * come from NewFolder, a fresh temp path for each call, so runs never see each other's files.
 */
using System;
using System.Activities;
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using LanraRo.EasyExcel.Charts;
using LanraRo.EasyExcel.Main;
using LanraRo.EasyExcel.Sheet_Images;
using LanraRo.EasyExcel.Sheets;
using LanraRo.EasyExcel.Utilities;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using OfficeOpenXml.Drawing.Chart;
using Xunit;
using static LanraRoEasyExcel.Tests.Workbooks;
using A = DocumentFormat.OpenXml.Drawing;

namespace LanraRoEasyExcel.Tests
{
    public class ChartsAndPicturesTests
    {
        /// <summary>Shapes in order: chart "Sales" 320x240, a 24x12 red picture, chart 200x100.</summary>
        private static string DrawingsBook() => Make(ws =>
        {
            ws.Cells["A1"].LoadFromArrays(new[] { new object[] { "a", 1 }, new object[] { "b", 2 } });
            AddChart(ws, "Sales", 320, 240);
            var red = new Bitmap(24, 12);
            red.SetResolution(96, 96);
            using (var g = Graphics.FromImage(red)) g.Clear(Color.Red);
            ws.Drawings.AddPicture("Picture 2", red).SetPosition(20, 0, 0, 0);
            // This chart has no title, which leaves it untitled.
            AddChart(ws, null, 200, 100).SetPosition(30, 0, 0, 0);
        });

        private static ExcelChart AddChart(ExcelWorksheet ws, string title, int width, int height)
        {
            // Names follow the drawing count, so the drawings end up as Chart 1, Picture 2 and
            // Chart 3 in that order.
            var chart = ws.Drawings.AddChart("Chart " + (ws.Drawings.Count + 1), eChartType.ColumnClustered);
            chart.Series.Add("B1:B2", "A1:A2");
            if (title != null) chart.Title.Text = title;
            chart.SetSize(width, height);
            return chart;
        }

        private static string NewFolder() => Path.Combine(Path.GetTempPath(), "easyexcel-" + Guid.NewGuid().ToString("N"));

        private static string Drawings(string file) => Read(file, book => string.Join(",", book.Worksheets[1].Drawings.Select(d => d.Name)));

        private static string Size(string path)
        {
            // Disposing the image releases the file so later steps can open it again.
            using (var image = Image.FromFile(path)) return $"{image.Width}x{image.Height}";
        }

        #region Charts

        [Fact]
        public void ChartCopyThenPasteAddsItsPicture()
        {
            var file = DrawingsBook();
            InOneScope(file, new ChartCopyToClipboard { ChartIndex = 1 }, new PasteClipboard { Cell = "H2" });
            // The pasted chart becomes a picture, and the next drawing number names it Picture 4.
            Assert.Equal("Chart 1,Picture 2,Chart 3,Picture 4", Drawings(file));
            // The fourth drawing keeps the copied chart's 320x240 size.
            Assert.Equal("320x240", Read(file, book => ((ExcelPicture)book.Worksheets[1].Drawings[3]).Image.Size.Width + "x" + ((ExcelPicture)book.Worksheets[1].Drawings[3]).Image.Size.Height));
            // There are only two charts, so ChartIndex 3 fails.
            Assert.ThrowsAny<Exception>(() => InOneScope(file, new ChartCopyToClipboard { ChartIndex = 3 }, new PasteClipboard { Cell = "H2" }));
        }

        [Fact]
        public void ChartDeleteAndDeleteAllCharts()
        {
            var file = DrawingsBook();
            // ChartIndex 2 is the second chart, "Chart 3", not drawing 2, which is the picture.
            Run(file, new ChartDelete { ChartIndex = 2 });
            Assert.Equal("Chart 1,Picture 2", Drawings(file));
            Run(file, new DeleteAllCharts());
            Assert.Equal("Picture 2", Drawings(file));
        }

        [Fact]
        public void ChartImagesNamedByIndexOfTheChartsSize()
        {
            var folder = Directory.CreateDirectory(NewFolder()).FullName;
            Run(DrawingsBook(), new ChartImageExtract { ImageFolder = folder });
            // Chart images are named by chart number with an upper-case PNG extension; the names
            // are sorted because GetFiles gives no set order.
            Assert.Equal(new[] { "1.PNG", "2.PNG" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("320x240", Size(Path.Combine(folder, "1.PNG")));
            Assert.Equal("200x100", Size(Path.Combine(folder, "2.PNG")));
        }

        [Fact]
        public void ExtractGraphImageDefaultsToJpg()
        {
            var folder = Directory.CreateDirectory(NewFolder()).FullName;
            Run(DrawingsBook(), new ExtractGraphImage { ImageFolder = folder });
            // Without a chosen format this activity writes JPEG files instead.
            Assert.Equal(new[] { "1.JPG", "2.JPG" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            using (var image = Image.FromFile(Path.Combine(folder, "1.JPG")))
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, image.RawFormat);
        }

        [Fact]
        public void ChartEmbedToPowerPointPlacesThePicture()
        {
            var pptx = Path.Combine(NewFolder() + ".pptx");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Slides.pptx"), pptx);
            // A presentation the user has open in PowerPoint stays open.
            var users = new Microsoft.Office.Interop.PowerPoint.Application();
            // PowerPoint opens a copy, so the target file itself stays free to be written.
            File.Copy(pptx, pptx + ".pptx");
            users.Presentations.Open(pptx + ".pptx");
            Run(DrawingsBook(), new ChartEmbedToPowerPoint { ChartIndex = 2, PptFile = pptx, SlideIndex = 2, ChartLeft = 10, ChartTop = 20, ChartWidth = 300 });
            // The count still being one shows the activity closed only what it opened itself.
            Assert.Equal(1, users.Presentations.Count);
            users.Quit();
            using (var document = PresentationDocument.Open(pptx, false))
            {
                // Slide parts are taken in URI order as slide order.
                var slides = document.PresentationPart.SlideParts.OrderBy(s => s.Uri.ToString()).ToList();
                Assert.Empty(slides[0].ImageParts);
                var transform = slides[1].Slide.Descendants<A.Transform2D>().Single();
                // Values are EMUs, 12700 per point: left 10 gives 127000, top 20 gives 254000,
                // width 300 gives 3810000. The height 952500 is 75 points, which keeps the chart's
                // 2:1 shape at width 300 (75 = 300 × 100 / 200, with the chart 200 wide and 100
                // high).
                Assert.Equal("127000,254000,3810000,952500", $"{transform.Offset.X},{transform.Offset.Y},{transform.Extents.Cx},{transform.Extents.Cy}");
                using (var image = Image.FromStream(slides[1].ImageParts.Single().GetStream()))
                    Assert.Equal(new Size(200, 100), image.Size);
            }
        }

        #endregion

        #region Pictures

        [Fact]
        public void CopyAsPictureSavesTheRangeInTheFilesFormat()
        {
            // The ".d" folder is never created beforehand, so the save has to create it.
            var image = Path.Combine(NewFolder() + ".d", "range.bmp");
            var file = DrawingsBook();
            Run(file, new CopyAsPicture { Cell = "A1:B2", ImageFilePath = image });
            Assert.Equal("128x40", Size(image));
            using (var picture = Image.FromFile(image))
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Bmp, picture.RawFormat);
            // Only Sheet1 is listed, so the copy leaves no extra sheet in the workbook.
            Assert.Equal("Sheet1", Read(file, book => string.Join(",", book.Worksheets.Select(w => w.Name))));
            // With no image path the picture stays on the clipboard.
            InOneScope(file, new CopyAsPicture { Cell = "A1:B2" }, new PasteClipboard { Cell = "H2" });
            Assert.Equal("Chart 1,Picture 2,Chart 3,Picture 4", Drawings(file));
        }

        [Fact]
        public void ImageExistsForPicturesOnly()
        {
            var file = DrawingsBook();
            Assert.Equal(true, Run(file, new ImageExists { ImageIndex = 2 })["Result"]);
            Assert.Equal(false, Run(file, new ImageExists { ImageIndex = 1 })["Result"]);
            // An index past the last drawing gives false rather than an error.
            Assert.Equal(false, Run(file, new ImageExists { ImageIndex = 4 })["Result"]);
        }

        [Fact]
        public void ImageExtractorSavesEachPictureAsItsIndex()
        {
            var folder = Directory.CreateDirectory(NewFolder()).FullName;
            Run(DrawingsBook(), new ImageExtractor { ImageFolder = folder, FileExtension = FileExtension.PNG });
            // The single file carries the picture's drawing index 2 in its name.
            Assert.Equal(new[] { "2.PNG" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            using (var picture = new Bitmap(Path.Combine(folder, "2.PNG")))
            {
                Assert.Equal(new Size(24, 12), picture.Size);
                Assert.Equal(Color.Red.ToArgb(), picture.GetPixel(5, 5).ToArgb());
            }
        }

        [Fact]
        public void ImageDeleteReportsIndexesThatAreNotPictures()
        {
            var file = DrawingsBook();
            // Drawings 1 and 3 are charts and are reported in reverse order; only the picture at
            // index 2 is removed.
            Assert.Equal("3,1 is/are not deleted", Run(file, new ImagesDelete { ImageIndexes = new InArgument<int[]>(new[] { 1, 2, 3 }) })["DeletedResult"]);
            Assert.Equal("Chart 1,Chart 3", Drawings(file));
        }

        #endregion
    }
}
