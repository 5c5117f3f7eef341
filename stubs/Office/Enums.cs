// Stand-in for Excel's and Office's enumerations, with Excel's own numbers.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlCellType { xlCellTypeLastCell = 11 }

    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }

    public enum XlLookAt { xlWhole = 1, xlPart = 2 }

    public enum XlBordersIndex { xlInsideHorizontal = 12, xlInsideVertical = 11, xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeBottom = 9, xlEdgeLeft = 7, xlEdgeRight = 10, xlEdgeTop = 8 }

    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDashDot = 4, xlDashDotDot = 5, xlDot = -4118, xlDouble = -4119, xlSlantDashDot = 13, xlLineStyleNone = -4142 }

    public enum XlBorderWeight { xlHairline = 1, xlMedium = -4138, xlThick = 4, xlThin = 2 }

    public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }

    public enum XlSortOn { xlSortOnValues = 0, xlSortOnCellColor = 1, xlSortOnFontColor = 2, xlSortOnIcon = 3 }

    public enum XlSortOrder { xlAscending = 1, xlDescending = 2 }

    public enum XlSortDataOption { xlSortNormal = 0, xlSortTextAsNumbers = 1 }

    public enum XlYesNoGuess { xlGuess = 0, xlYes = 1, xlNo = 2 }

    public enum XlSortOrientation { xlSortColumns = 1, xlSortRows = 2 }

    public enum XlSortMethod { xlPinYin = 1, xlStroke = 2 }

    public enum XlPictureAppearance { xlScreen = 1, xlPrinter = 2 }

    public enum XlCopyPictureFormat { xlPicture = -4147, xlBitmap = 2 }
}

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateToggle = -3, msoTriStateMixed = -2 }
}
