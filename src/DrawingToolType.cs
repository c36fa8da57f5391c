namespace PrisaBex
{
    /// <summary>
    /// The drawing surface's tools; TPDrawingSurface.drawingTool makes the tool for each.
    /// </summary>
    public enum DrawingToolType
    {
        DTSelect,
        DTPanning,
        DTAppliances,
        DTPipes,
        DTDrawingLabel,
        DTBOM,
        DTSOPL,
        DTEngTitleBlock,
        DTPipeFittings
    }
}
