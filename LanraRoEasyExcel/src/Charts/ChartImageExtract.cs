/*
 * Exports every embedded chart on the current worksheet as an image file into a given folder. The
 * files are named by the chart's 1-based position, with the chosen FileExtension as the suffix.
 * Execute loads the workbook and the folder path, and DoChartImageExtract loops over the chart
 * collection, exporting each chart with Chart.Export. When the sheet has no charts, no file is
 * written.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using LanraRo.EasyExcel.Base;
using LanraRo.EasyExcel.Design;
using LanraRo.EasyExcel.Utilities;
using Microsoft.Office.Interop.Excel;
using System.Drawing;

namespace LanraRo.EasyExcel.Charts;

[ToolboxBitmap(typeof(ChartImageExtract), "./Images/BR.png")]
[Description("Extract all the charts as images from the excel sheet")]
[DisplayName("Chart Image Extract")]
[Designer(typeof(EmptyDesigner))]
public class ChartImageExtract : BaseActivity
{
    private const string CategoryInput = "Input";

    private const string FileExtensionConstPropDisplay = "File Extension";
    private const string FileExtensionConstPropDesc = "File extension(bmp,png,jpg)";

    private const string ImageFolderConstPropDisplay = "Image Folder";
    private const string ImageFolderConstPropDesc = "Folder path to store the images";
    [RequiredArgument]
    [DisplayName(ImageFolderConstPropDisplay)]
    [Description(ImageFolderConstPropDesc)]
    [Category(CategoryInput)]
    public InArgument<string> ImageFolder
    { get; set; }

    /// <summary>
    /// FileExtension is a plain property, not an InArgument, so it is fixed when the workflow is
    /// designed.
    /// </summary>
    [RequiredArgument]
    [Category(CategoryInput)]
    [Description(FileExtensionConstPropDesc)]
    [DisplayName(FileExtensionConstPropDisplay)]
    public FileExtension FileExtension
    { get; set; } = FileExtension.PNG;

    private string strImageFolder { get; set; }

    protected override void Execute(CodeActivityContext context)
    {
        try
        {
            LoadWorkBookVariables(context);
            strImageFolder = ImageFolder.Get(context);

            DoChartImageExtract();
            EndExecution();
        }
        catch (Exception excep)
        {
            HandleException(excep);
        }
    }

    private void DoChartImageExtract()
    {
        InitWorkSheet();
        string strPath;
        ChartObjects xlsChartObjs = (ChartObjects)xlWorkSheet.ChartObjects();
        // Excel chart collections start at 1, so the loop runs from 1 to Count inclusive.
        for (int intInd = 1; intInd <= xlsChartObjs.Count; intInd++)
        {
            ChartObject xlsChartObj = (ChartObject)xlsChartObjs.Item(intInd);
            Chart xlsChart = xlsChartObj.Chart;
            // For chart 2 with FileExtension.PNG, the file is named "2.PNG" inside the image
            // folder.
            strPath = Path.Combine(strImageFolder, intInd + "." + FileExtension.ToString().ToUpper());
            xlsChartObj.Select();

            // The extension is read back from the built path, so ".PNG" becomes "PNG" and is
            // passed to Export as the filter name.
            string strExt = new FileInfo(strPath).Extension;
            strExt = strExt.Replace(".", "");

            xlsChart.Export(strPath, strExt.ToUpper(), missValue);
        }
    }
}
