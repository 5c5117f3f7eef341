/*
 * Copies one Excel chart, picked by a 1-based index, onto a given slide of a PowerPoint file and
 * saves that file. Execute first reads every argument into private fields, and
 * DoEmbedChartToPowerPoint then uses them. It opens the presentation, copies the chart to the
 * clipboard and pastes it onto the slide. It then applies any position or size that is not -1,
 * saves, and clears the clipboard. On both success and failure it closes the presentation and
 * releases the COM objects. A failure is rethrown so that Execute's HandleException receives it.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Runtime.InteropServices;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using ShapeRange = Microsoft.Office.Interop.PowerPoint.ShapeRange;
using Clipboard = System.Windows.Forms.Clipboard;
using System.Drawing;

namespace LanraRo.EasyExcel.Charts;

[DisplayName("Chart Embed To PowerPoint")]
[Description("Embed the chart into the powerpoint")]
[Designer(typeof(PowerPointSelection))]
[ToolboxBitmap(typeof(ChartEmbedToPowerPoint), "./Images/BR.png")]
public class ChartEmbedToPowerPoint : BaseActivity
{
    private const string CategoryInputExcel = "Excel-Input";

    private const string ChartIndexConstPropDisplay = "Chart Index";
    private const string ChartIndexConstPropDesc = "Chart Index";
    [Category(CategoryInputExcel)]
    [RequiredArgument]
    [DisplayName(ChartIndexConstPropDisplay)]
    [Description(ChartIndexConstPropDesc)]
    public InArgument<int> ChartIndex
    { get; set; }

    private const string CategoryPowerPointInput = "PowerPoint-Input";
    private const string PptNameConstPropDisplay = "PowerPoint File";
    private const string PptNameConstPropDesc = "PowerPoint File";

    private const string SlideIndexConstPropDisplay = "Slide Index";
    private const string SlideIndexConstPropDesc = "Slide Index";
    [RequiredArgument]
    [DisplayName(PptNameConstPropDisplay)]
    [Description(PptNameConstPropDesc)]
    [Category(CategoryPowerPointInput)]
    public InArgument<string> PptFile
    { get; set; }

    [RequiredArgument]
    [Category(CategoryPowerPointInput)]
    [Description(SlideIndexConstPropDesc)]
    [DisplayName(SlideIndexConstPropDisplay)]
    public InArgument<int> SlideIndex
    { get; set; }

    private string strPptFile { get; set; }

    private int intChartIndex { get; set; }

    private int intSlideIndex { get; set; }

    private const string CategoryPowerPointChart = "PowerPoint-Chart";

    private const string ChartTopConstPropDisplay = "Top";
    private const string ChartTopConstPropDesc = "Chart Top";
    /// <summary>
    /// The defaults of 100 for Top and 60 for Left place the pasted chart unless the workflow gives
    /// other values.
    /// </summary>
    [Category(CategoryPowerPointChart)]
    [RequiredArgument]
    [DisplayName(ChartTopConstPropDisplay)]
    [Description(ChartTopConstPropDesc)]
    public InArgument<float> ChartTop
    { get; set; } = 100;

    private float fltChartTop { get; set; }

    private const string ChartLeftConstPropDisplay = "Left";
    private const string ChartLeftConstPropDesc = "Chart Left";
    [Description(ChartLeftConstPropDesc)]
    [RequiredArgument]
    [DisplayName(ChartLeftConstPropDisplay)]
    [Category(CategoryPowerPointChart)]
    public InArgument<float> ChartLeft
    { get; set; } = 60;

    private float fltChartLeft { get; set; }

    private const string ChartHeightConstPropDisplay = "Height";
    private const string ChartHeightConstPropDesc = "Chart Height";
    /// <summary>
    /// The default of -1 keeps the pasted chart's own height, because the size is only applied when
    /// the value is greater than -1. Width works the same way.
    /// </summary>
    [DisplayName(ChartHeightConstPropDisplay)]
    [Category(CategoryPowerPointChart)]
    [RequiredArgument]
    [Description(ChartHeightConstPropDesc)]
    public InArgument<float> ChartHeight
    { get; set; } = -1;

    private float fltChartHeight { get; set; }

    private const string ChartWidthConstPropDisplay = "Width";
    private const string ChartWidthConstPropDesc = "Chart Width";
    [Category(CategoryPowerPointChart)]
    [RequiredArgument]
    [Description(ChartWidthConstPropDesc)]
    [DisplayName(ChartWidthConstPropDisplay)]
    public InArgument<float> ChartWidth
    { get; set; } = -1;

    private float fltChartWidth { get; set; }

    protected override void Execute(CodeActivityContext context)
    {
        try
        {
            LoadWorkBookVariables(context);
            intChartIndex = ChartIndex.Get(context);
            intSlideIndex = SlideIndex.Get(context);
            strPptFile = PptFile.Get(context);
            fltChartHeight = ChartHeight.Get(context);
            fltChartLeft = ChartLeft.Get(context);
            fltChartTop = ChartTop.Get(context);
            fltChartWidth = ChartWidth.Get(context);

            DoEmbedChartToPowerPoint();
            EndExecution();
        }
        catch (Exception excep)
        {
            HandleException(excep);
        }
    }

    private void DoEmbedChartToPowerPoint()
    {
        Application pptApp = null;
        Presentation pres = null;
        Slide slide = null;
        ShapeRange chtShp = null;
        try
        {
            // PowerPoint runs as a single instance, so this attaches to the user's PowerPoint when
            // it is open and starts it otherwise.
            pptApp = new Application();

            // The three msoFalse values open the file editable, under its own name and without a
            // window, so Save writes back to the same file.
            pres = pptApp.Presentations.Open(strPptFile, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                
            // Slides are indexed from 1. An index outside the presentation throws here and reaches
            // the cleanup in the catch block.
            slide = pres.Slides[intSlideIndex];

            chtShp = null;

            // The worksheet is initialised only after PowerPoint has the presentation open, so a
            // bad PowerPoint path fails before Excel is touched.
            InitWorkSheet();
            ChartObjects chartObjects = (ChartObjects)xlWorkSheet.ChartObjects();

            if (chartObjects.Count > 0 && chartObjects.Count >= intChartIndex)
            {
                ChartObject chtObj = (ChartObject)chartObjects.Item(intChartIndex);

                chtObj.Select();
                chtObj.Activate();
                // Copy puts the chart on the shared system clipboard, and the following Paste
                // reads it from there. Anything else that changes the clipboard in between would
                // change what gets pasted.
                chtObj.Copy();

                // Paste returns a ShapeRange holding the pasted shape, and the position and size
                // below are set on it.
                chtShp = slide.Shapes.Paste();

                // Each value is applied only when it is above -1, and 0 still counts. For example,
                // Left 60, Top 100, Height 200 and Width -1 move the chart, set its height and
                // keep its pasted width.
                if (fltChartLeft > -1)
                {
                    chtShp.Left = fltChartLeft;
                }
                if (fltChartTop > -1)
                {
                    chtShp.Top = fltChartTop;
                }
                if (fltChartHeight > -1)
                {
                    chtShp.Height = fltChartHeight;
                }
                if (fltChartWidth > -1)
                {
                    chtShp.Width = fltChartWidth;
                }

                // The save only happens when a chart was pasted. With an index beyond the chart
                // count, the presentation is closed without changes.
                pres.Save();

                // The chart copy is removed from the clipboard once it has been pasted.
                Clipboard.Clear();
            }
            // Close runs on both paths, and Quit only when no other presentation is open, so a
            // user's own presentations stay open. The COM references are released so the
            // PowerPoint process can exit.
            pres.Close();
            if (Marshal.IsComObject(pres)) Marshal.ReleaseComObject(pres);
            pres = null;
                
            if (pptApp.Presentations.Count == 0) pptApp.Quit();
            if (Marshal.IsComObject(pptApp)) Marshal.ReleaseComObject(pptApp);
            pptApp = null;
        }
        catch (Exception excep)
        {
            // pres is still non-null here only when Open succeeded and the normal path did not
            // reach its own release.
            if (pres != null)
            {
                pres.Close();
                if (Marshal.IsComObject(pres)) Marshal.ReleaseComObject(pres);
                pres = null;
            }
            if (pptApp != null)
            {
                if (pptApp.Presentations.Count == 0) pptApp.Quit();
                if (Marshal.IsComObject(pptApp)) Marshal.ReleaseComObject(pptApp);
                pptApp = null;
            }
            // The exception is rethrown after cleanup so that Execute's HandleException handles
            // it.
            throw excep;
        }
    }
}
