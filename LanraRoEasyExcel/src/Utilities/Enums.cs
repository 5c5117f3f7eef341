namespace LanraRo.EasyExcel.Utilities
{
    /// <summary>
    /// Picture file extensions; the name, upper-cased, becomes the file's extension and the
    /// export filter.
    /// </summary>
    public enum FileExtension
    {
        PNG,
        JPG,
        jpg
    }

    /// <summary>
    /// Whether empty rows are hidden or shown again.
    /// </summary>
    public enum HideDeleteEnum
    {
        Hide,
        Unhide
    }

    /// <summary>
    /// Freeze or unfreeze the panes.
    /// </summary>
    public enum FreezePanesEnum
    {
        FreezePanes,
        UnfreezePanes
    }

    /// <summary>
    /// Its number goes to Range.Replace's LookAt: 2 is xlPart, a match anywhere in the cell.
    /// </summary>
    public enum FindReplaceEnum
    {
        Formulas = 2
    }

    /// <summary>
    /// Border presets of Set Border.
    /// </summary>
    public enum BorderEnum
    {
        NoBorder,
        AllBorders,
        OutsideBorders,
        Top,
        Bottom,
        Left,
        Right
    }
}
