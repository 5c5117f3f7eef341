/*
 * Carries the opened workbook and its file path into a scope's body.
 */
using Microsoft.Office.Interop.Excel;

namespace LanraRo.EasyExcel.Main
{
    public class ExcelParam
    {
        public string FilePath { get; set; }

        public Workbook ExcelWorkBook { get; set; }
    }
}
