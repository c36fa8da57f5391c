using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NP3D;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{
    //A special kind of TPReoGrid representing the Bill of Materials

    class TPPipeBOMGrid : TPReoGrid
    {
        //Each line in the BOM has various elements in columns of fixed (at least generally) widths
        //these are those column widths.  Together they define the space needed to cleanly draw the BOM
        public TPPipeBOMGrid(PrisaBexDocument ownerDoc, NP3D.Point3D placeAt)
        : base(ownerDoc, placeAt)
{
    //the BOM is really just a recipe for calculating a number of lines & fields within the given columns
    //for whats to be contained on each line.  This reports that table type
    objectType = TPBaseObject.EvteDexTypes.TPT_BOM;
}

public override string dwgObjectTypename()
{
    return ("BOMGrid");
}

public override Boolean ExportCSV(string filePath)
{
    CSVContents = new StringBuilder();

    var objs = doc.findInventoriedObjects();
    // The height is only used for row arithmetic here, since nothing is drawn during export.
    int stdBoxHeight = 12;
    var summs = calcPipeSubtotals(objs);
    List<KeyValuePair<string, float>> subtotalList = new List<KeyValuePair<string, float>>();//what we will sort
    foreach (var kvp in summs)//add the keys to a list so we can sort it
        subtotalList.Add(kvp);
    // Sorting by key orders subtotals by diameter, then by pipe identifier, thanks to the
    // zero-padded key.
    subtotalList.Sort((x, y) => x.Key.CompareTo(y.Key));

    Point nullLoc = new Point(0, 0);
    NP3D.Point3D placePointUsed = new NP3D.Point3D(placePoint.x, placePoint.y, placePoint.z);
    Rectangle firstLocation = new Rectangle(nullLoc, new Size(outline.Size.Width, stdBoxHeight));

    CSVContents.AppendLine("Bill of Materials");
    firstLocation.Y += stdBoxHeight;
    // Export always uses the one-column format, so the summary filter never drops rows from the
    // CSV.
    composeGrid(null, null, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOM1Col, objs, subtotalList, stdBoxHeight, firstLocation);


    try
    {
        System.IO.File.WriteAllText(filePath, CSVContents.ToString());
    }
    finally
    {
        // Resetting CSVContents to null, even when the write fails, returns composeGrid to drawing
        // mode for later drawMe calls.
        CSVContents = null;
    }
    return true;
}

/// <summary>
/// Draws the BOM, within the hardcoded borders we set
/// </summary>
/// <param name="g"></param>
/// <param name="c"></param>
/// <param name="showConnectionPoints"></param>
/// <param name="printing"></param>
public override void drawMe(Graphics g, NP3D.Camera c, Boolean showConnectionPoints, Boolean printing)
{
    TPDisplayInfoUnit.TPDisplayTidbit bomKind = doc.displayDefaults.fetchBOMFormat();

    var objs = doc.findInventoriedObjects();
    // The row height scales with the camera's display scaling, so rows stay proportional at any
    // zoom.
    int stdBoxHeight = (int)(FONT_BASED_DETAIL_HEIGHT * scale * c.displayScaling(placePoint) * 15f);     // we want the line a little high for this one

    var summs = calcPipeSubtotals(objs);
    List<KeyValuePair<string, float>> subtotalList = new List<KeyValuePair<string, float>>();//what we will sort
    foreach (var kvp in summs)//add the keys to a list so we can sort it
        subtotalList.Add(kvp);
    subtotalList.Sort((x, y) => x.Key.CompareTo(y.Key));

    //its not great programming, but there are too many things to pass as parameters so i make these variables local here
    Point nullLoc = c.point2DFromPoint3D(placePoint).asPoint;
    NP3D.Point3D placePointUsed = new NP3D.Point3D(placePoint.x, placePoint.y, placePoint.z);
    Rectangle firstLocation = new Rectangle(nullLoc, new Size(outline.Size.Width, stdBoxHeight));
    StringFormat FmtCenter = new StringFormat();
    FmtCenter.Alignment = StringAlignment.Center;

    //print the title, centered, over the BOM itself.  (it should be 'this big' anyway
    drawCell(g, c, "Bill of Material—B.O.M.", firstLocation, FmtCenter, CellKind.CK_Titleish);

    // The title takes one standard line here, although the grid's own header row is double height.
    firstLocation.Y += stdBoxHeight;//move down 1 line height so we can draw the rest
    int lines = composeGrid(g, c, bomKind, objs, subtotalList, stdBoxHeight, firstLocation);
    firstLocation.Y += (lines * stdBoxHeight);//move down that # lines so anything else we write comes after the list

    //force the next print to start left, not centered.  he disclaimer should be left aligned (and trim intelligently)
    //not centered.  It can be overly wide otheriwse. But the other items are intentionally centered like the title.
    FmtCenter.Alignment = StringAlignment.Near;
    FmtCenter.Trimming = StringTrimming.EllipsisCharacter;//this DOES work on print in .NET - beware!
    drawCell(g, c, TPReoGrid.DISCLAIMER_RAP, firstLocation, FmtCenter, CellKind.CK_Specialish);

    firstLocation.Y += stdBoxHeight;//move down 1 line height so the rap is, well, a whole line (its oversized anyway)
    // The note line appears only if at least one pipe is not flow-adjustable.
    // calculateNumberOfLines counts it the same way.
    if (weWantANoteLine(objs) > 0)//note re: *pipes (but only if we had any that aren't flow adjustable)
    {
        FmtCenter.Alignment = StringAlignment.Near;
        FmtCenter.Trimming = StringTrimming.EllipsisCharacter;
        drawCell(g, c, "*Pipe sizes in bold are explicitly specified.", firstLocation, FmtCenter, CellKind.CK_Titleish);//similar to Specialish but with darker font
        firstLocation.Y += stdBoxHeight;//get ready for next line

    }

    if (!TPDocumentWriter.Empty(doc.sizingOptions.sizingValidityMsg))
    {
        FmtCenter.Alignment = StringAlignment.Near;
        FmtCenter.Trimming = StringTrimming.EllipsisCharacter;
        drawCell(g, c, doc.sizingOptions.sizingValidityMsg, firstLocation, FmtCenter, CellKind.CK_Titleish);//similar to Specialish but with darker font
        firstLocation.Y += stdBoxHeight;//get ready for next line
    }

}
protected int composeGrid(Graphics g, NP3D.Camera c,
    TPDisplayInfoUnit.TPDisplayTidbit bomKind, List<TPBaseObject> tracableObjects,
    List<KeyValuePair<string, float>> summs,
    int stdBoxHeight, Rectangle imageRect)
{
    int numLines = 0;
    TPDisplayInfo map = doc.displayDefaults;

    pipeList.Clear();
    float totalLengthDown = 0.0f;
    StringFormat FmtCenter = new StringFormat();
    FmtCenter.Alignment = StringAlignment.Center;
    // Rows run from z = -1 to count + subtotals + 1 inclusive. With 3 pipes and 2 subtotals: z=-1
    // is the title, 0..2 are pipes, 3 is the blank row, 4..5 are subtotals and 6 is the grand
    // total.
    for (int z = -1; z <= (tracableObjects.Count + summs.Count + 1); z++)//go down the list of pipes+1
    {
        TPPipeObject p = null;
        TPConnectionPoint cpIn = null;
        TPConnectionPoint cpOut = null;
        EvteDexObject tpo = null;
        Boolean alert = false;
        KeyValuePair<string, float> kvp;
        string subTot_thickTotal = "";
        float subTot_lengthDown = 0;
        int lhSized = stdBoxHeight;
        var locat = new Rectangle(imageRect.Location, imageRect.Size);
        RowType rowType = RowType.RT_PipeDetail;

        if (z == (tracableObjects.Count + summs.Count + 1))//thats our last, so save for more distance
            rowType = RowType.RT_PipeTotal;
        else if (z == tracableObjects.Count)//thats the line that signals the end of the list of pipes, but BEFORE the totals
            rowType = RowType.RT_BlankRow;//but still need it.
        else if (z > tracableObjects.Count)//the subtotal entries by line type
        {
            rowType = RowType.RT_PipeSizingSubtotal;
            kvp = summs[z - tracableObjects.Count - 1];
            subTot_thickTotal = kvp.Key;//we save the wall thick + separator + size of this subtotal in the key (for options)
            subTot_lengthDown = kvp.Value;//we save the ft length in the value
        }
        else if (z < 0)//then this is our header
        {
            rowType = RowType.RT_Title;
            lhSized *= 2;
        }
        else//this is the subset of objects that this routine wants to iterate over, over them the index is offset
        {
            // Every inventoried object is cast to TPPipeObject here and in calcPipeSubtotals, so
            // the list must hold only pipes.
            p = (TPPipeObject)tracableObjects[z];

            // The indexer requires the pipe's identifier to be present in the available pipe list.
            tpo = TracAvailableObjectLists.availableTracObjects.pipeByIdentifier[p.pipeIdentifier];
            cpIn = p.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Consumer);
            cpOut = p.findSexedConnection(TPConnectionPoint.ConnectionTypes.CT_Supplier);
            // An alert is raised only for pipes whose size is fixed (adjusted or not
            // flow-adjustable) and have a pressure drop, when the outlet supply pressure falls
            // below the working minimum. A resize error also raises it. Alert styling takes
            // precedence over title styling.
            if ((p.adjusted || (!p.flowAdjustable)) && p.sectionPressureDrop != 0 && cpOut != null && cpOut.soplPressure < p.workingMinPressure)
                alert = true;
            if (p.hasResizeError)
                alert = true;

            Rectangle lclLoc = new Rectangle(locat.Location, new Size(outline.Size.Width, lhSized));

            pipeList.Add(new ReportPipeLine(lclLoc, p));
        }


        char[] delims = { '-' };
        string[] toks;
        int widthRemained = outline.Size.Width;
        int dfltWidth = calculateWidth();//we need a dfltWidth in DWGUNITS, which is why we query, OWNER userunits in landscape
        for (int subCol = 0; subCol < 7; subCol++)
        {
            if (rowType == RowType.RT_Title)
                FmtCenter.Alignment = StringAlignment.Center;
            else
                FmtCenter.Alignment = StringAlignment.Near;
            Boolean isTitle = false;
            Boolean isBadSize = false;
            string cellContent = "";
            locat.Size = new Size(0, lhSized);//default
            switch (subCol)
            {
                case 0:
                    if (CSVContents != null || map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Name))
                    {
                        // Each column takes its share of the width still left, against the default
                        // width still left. So the last enabled column absorbs all rounding. With
                        // an outline of 800 and a default of 400, ID gets 800*56/400=112, which
                        // leaves 688 against 344 for the next column.
                        locat.Size = new Size((int)(((float)widthRemained) * WIDTH_ID / dfltWidth), lhSized);
                        widthRemained -= locat.Size.Width; dfltWidth -= WIDTH_ID;
                        switch (rowType)
                        {
                            case RowType.RT_Title: FmtCenter.Alignment = StringAlignment.Near; cellContent = "\r\nID"; break;
                            case RowType.RT_PipeTotal: isTitle = true; cellContent = "∑"; break;
                            case RowType.RT_PipeSizingSubtotal:
                                // Only the first subtotal row carries the "∑ by Size" label.
                                if (z - tracableObjects.Count - 1 == 0)//subtotal
                                {
                                    isTitle = true; cellContent = "∑ by Size";
                                }
                                break;
                            case RowType.RT_PipeDetail:
                                // Unnamed pipes are shown by their inventory ID.
                                if (TPDocumentWriter.Empty(p.name))
                                {
                                    cellContent = p.inventoryID;
                                }
                                else
                                {
                                    cellContent = p.name;
                                }
                                break;
                        }
                    }
                    break;

                //DN65 (80  mm)
                case 1:
                    if (CSVContents != null || map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Diameter))
                    {
                        locat.Size = new Size((int)(((float)widthRemained) * WIDTH_SIZE / dfltWidth), lhSized);
                        widthRemained -= locat.Size.Width; dfltWidth -= WIDTH_SIZE;
                        switch (rowType)
                        {
                            case RowType.RT_Title: cellContent = "\r\nSize"; break;
                            case RowType.RT_PipeSizingSubtotal://figure out original standard name from subtot text we saved
                                FmtCenter.Alignment = StringAlignment.Far;
                                toks = subTot_thickTotal.Split(delims);
                                foreach (EvteDexSizeObject sizeObj in TracAvailableObjectLists.availableTracObjects.standardPipeSizes)
                                    if ((int)(sizeObj.diameter * 1000) == int.Parse(toks[0]))//the key holds truncated thousandths, so the standard size is truncated the same way
                                        cellContent = sizeObj.label;
                                break;
                            case RowType.RT_PipeDetail:
                                FmtCenter.Alignment = StringAlignment.Far;
                                cellContent = p.diameterForLabel;
                                // Pipes that are not flow-adjustable are drawn as bad size. These
                                // are the bold pipes the note line in drawMe explains.
                                isBadSize = !p.flowAdjustable;
                                break;
                        }
                    }
                    break;

                //WP-50…150 (C900/909)
                case 2:
                    if (CSVContents != null || map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialAbbrev))
                    {
                        locat.Size = new Size((int)(((float)widthRemained) * WIDTH_TYPE / dfltWidth), lhSized);
                        widthRemained -= locat.Size.Width; dfltWidth -= WIDTH_TYPE;

                        switch (rowType)
                        {
                            case RowType.RT_Title: cellContent = "\r\nType"; break;
                            case RowType.RT_PipeDetail: cellContent = tpo.BOMLegend; break;
                            case RowType.RT_PipeSizingSubtotal://figure out original standard name from subtot text we saved
                                toks = subTot_thickTotal.Split(delims);
                                cellContent = TracAvailableObjectLists.availableTracObjects.pipeByIdentifier[toks[1]].BOMLegend;
                                break;
                        }
                    }
                    break;

                //Length
                case 3:
                    if (CSVContents != null || map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Length))
                    {
                        locat.Size = new Size((int)(((float)widthRemained) * WIDTH_LENGTH / dfltWidth), lhSized);
                        widthRemained -= locat.Size.Width; dfltWidth -= WIDTH_LENGTH;
                        switch (rowType)
                        {
                            case RowType.RT_Title: cellContent = "\r\nLength"; break;
                            case RowType.RT_PipeTotal: FmtCenter.Alignment = StringAlignment.Far; cellContent = totalLengthDown.ToString() + "'"; break;
                            case RowType.RT_PipeSizingSubtotal: FmtCenter.Alignment = StringAlignment.Far; cellContent = subTot_lengthDown.ToString() + "'"; break;
                            case RowType.RT_PipeDetail: FmtCenter.Alignment = StringAlignment.Far;
                                // The grand total is accumulated here, one pipe at a time. It is
                                // only complete because the total row is the last row, and it only
                                // counts when this column is emitted.
                                cellContent = p.length.ToString() + "'"; totalLengthDown += p.length; break;
                        }
                    }
                    break;

                case 4:
                    if (CSVContents != null || map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_MBTULoad))
                    {
                        locat.Size = new Size((int)(((float)widthRemained) * WIDTH_LOAD / dfltWidth), lhSized);
                        widthRemained -= locat.Size.Width; dfltWidth -= WIDTH_LOAD;
                        switch (rowType)
                        {
                            case RowType.RT_Title: cellContent = "Load\r\n(MBTU)"; break;
                            case RowType.RT_PipeTotal: FmtCenter.Alignment = StringAlignment.Far; cellContent = doc.totalSystemLoad.ToString(); break;
                            case RowType.RT_PipeDetail: FmtCenter.Alignment = StringAlignment.Far; cellContent = p.workingLoad.ToString(); break;
                        }
                    }
                    break;

                case 5:
                    if (CSVContents != null || map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_FromTo))
                    {
                        locat.Size = new Size((int)(((float)widthRemained) * WIDTH_FROM / dfltWidth), lhSized);
                        widthRemained -= locat.Size.Width; dfltWidth -= WIDTH_FROM;
                        switch (rowType)
                        {
                            case RowType.RT_Title: cellContent = "\r\nFrom"; break;
                            // cpIn and cpOut are replaced by the first and second connection
                            // points for display. The pipe must have at least two connection
                            // points.
                            case RowType.RT_PipeDetail: cpIn = p.connectionPoints[0]; cellContent = cpIn.whatAmIConnectedTo(); break;
                        }
                    }
                    break;

                case 6:
                    if (CSVContents != null || map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_FromTo))
                    {
                        locat.Size = new Size((int)(((float)widthRemained) * WIDTH_TO / dfltWidth), lhSized);
                        widthRemained -= locat.Size.Width; dfltWidth -= WIDTH_TO;
                        switch (rowType)
                        {
                            case RowType.RT_Title: cellContent = "\r\nTo"; break;
                            case RowType.RT_PipeDetail: cpOut = p.connectionPoints[1]; cellContent = cpOut.whatAmIConnectedTo(); break;
                        }
                    }
                    break;
            }//end switch on column

            // CSVContents being non-null switches the whole routine to text output. Every column
            // is written whatever the display settings say, and nothing is drawn, which is why
            // ExportCSV can pass null Graphics and Camera.
            if (CSVContents != null) CSVContents.Append(TPReoGrid.FormatCSV(cellContent) + ",");
            else if ((locat.Size.Width > 0 && rowType != RowType.RT_PipeDetail && rowType != RowType.RT_BlankRow) || bomKind != TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOMSummary)
            {
                CellKind style = CellKind.CK_Normal;
                if (alert) style = CellKind.CK_Alertish;
                else if (rowType == RowType.RT_Title || isTitle) style = CellKind.CK_Titleish;
                drawCell(g, c, cellContent, locat, FmtCenter, style, isBadSize);

            }
                locat.Location = new Point(locat.Location.X + locat.Size.Width, locat.Location.Y);//move to the next column so make it wider or another space opens between text and next item
        }//next column

        // Drops the comma after the last cell so each CSV row has exactly 7 fields.
        if (CSVContents != null) { CSVContents.Remove(CSVContents.Length - 1, 1); CSVContents.AppendLine(); }//trim the final ","
        else if ((rowType != RowType.RT_PipeDetail && rowType != RowType.RT_BlankRow) || bomKind != TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOMSummary)
        //if we are only drawing the detail, dont move down, we are drawing on the same line
        {
            imageRect.Y += lhSized;
            // The title row is twice the standard height, so it counts as 2 lines. drawMe uses the
            // total to place the disclaimer below the grid.
            numLines += (lhSized / stdBoxHeight);//i need to know the # of extra rows (BOMS are taller)
        }
    }//go back for the next pipe segment
    return numLines;
}

public override int calculateWidth()
{
    TPDisplayInfo map = doc.displayDefaults;

    int calcWidth = 0;
    if (map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Name))
        calcWidth += WIDTH_ID;
    if (map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Diameter))
        calcWidth += WIDTH_SIZE;
    if (map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_PipeMaterialAbbrev))
        calcWidth += WIDTH_TYPE;
    if (map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_Length))
        calcWidth += WIDTH_LENGTH;
    if (map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_MBTULoad))
        calcWidth += WIDTH_LOAD;
    // From and To are switched on by one setting, so they are added as a pair.
    if (map.valuePresent(TPBaseObject.EvteDexTypes.TPT_BOM, TPDisplayInfoUnit.TPDisplayTidbit.TPDT_FromTo))
        calcWidth += WIDTH_FROM + WIDTH_TO;
    return calcWidth;
}

public override int calculateNumberOfLines()
{
    int calcLines = 0;
    var objs = doc.findInventoriedObjects();
    var summs = calcPipeSubtotals(objs);
    if (doc.displayDefaults.fetchBOMFormat() != TPDisplayInfoUnit.TPDisplayTidbit.TPDT_BOMSummary)
        calcLines += objs.Count + 1;//subtract 1 if no letterhead
    calcLines += summs.Count();

    calcLines += weWantANoteLine(objs);
    if (!TPDocumentWriter.Empty(doc.sizingOptions.sizingValidityMsg))
        calcLines++;
    // The 5 covers the fixed rows besides pipes, subtotals, the note and the validity message.
    return calcLines + 5;//title, subto, total-3
}
private int weWantANoteLine(List<TPBaseObject> tracableObjects)
{
    foreach (var obj in tracableObjects)
        if (obj.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe && !((TPPipeObject)obj).flowAdjustable)
            return 1;
    return 0;
}

/// <summary>
/// This routine looks at the doc.displayDefaults and the seralized pipess to determine how big this grid will be - in db units.
/// Usually used to adjust the PageSize in Landscape
/// </summary>
/// <param name="doc"></param>
/// <returns></returns>
public static System.Drawing.Size calculateBOMSize(PrisaBexDocument doc)
{

    // The placement point is irrelevant because only the width and line count are used.
    TPPipeBOMGrid BomDummy = new TPPipeBOMGrid(doc, new NP3D.Point3D(0, 0, 0));//can't really pass null as placePoint since we are not drawing at s specific location and its not needed
    // Height is one FONT_BASED_DETAIL_HEIGHT per counted line, in drawing units.
    return new System.Drawing.Size(BomDummy.calculateWidth(), TPReoGrid.FONT_BASED_DETAIL_HEIGHT * BomDummy.calculateNumberOfLines());
}

public static Dictionary<string, float> calcPipeSubtotals(List<TPBaseObject> tracableObjects)
{
    //first, get a bunch of strings of the wall thickness and pipe type that go into the count
    Dictionary<string, float> thicksLengths = new Dictionary<string, float>(tracableObjects.Count);
    foreach (var obj in tracableObjects)
    {
        var pipe = (TPPipeObject)obj;
        // Flow-adjustable pipes that were never adjusted are left out of the subtotals. Only
        // adjusted pipes and fixed-size pipes are counted, so the subtotals can add up to less
        // than the grand total length.
        if (!pipe.adjusted && pipe.flowAdjustable) continue;//dont list pipe that are adjusted as large as the next one up

        float d = pipe.diameter;
        if (pipe.adjusted) d = pipe.adjustedDiameter;
        // The key is the diameter in thousandths, zero padded to 6 digits, then '-' and the pipe
        // identifier. A diameter of 0.5 gives "000500-" plus the identifier. The padding makes a
        // string sort order by size first, and the size and type columns split the key on '-' to
        // recover both parts.
        string sizeString = String.Format("{0}-{1}", ((int)(d * 1000)).ToString("D6"), pipe.pipeIdentifier);//size has to be like #.#" we use ft.cents and 4 padded 0s

        // Pipes with zero length or zero diameter add nothing. An empty input gives an empty
        // dictionary.
        if (pipe.length > 0 && d > 0)//only measure '1D' or better, (we fake a '1/3" missing due to 3' of insufficient length
        {
            float lengthSoFar;
            if (thicksLengths.TryGetValue(sizeString, out lengthSoFar))
                thicksLengths[sizeString] = lengthSoFar + pipe.length;
            else
                thicksLengths[sizeString] = pipe.length;
        }
    }

    return thicksLengths;
}


static public int DEFAULT_BOM_WIDTH = 400;
static public int WIDTH_ID = 56;
static public int WIDTH_SIZE = 36;
static public int WIDTH_TYPE = 31;
static public int WIDTH_LENGTH = 50;
static public int WIDTH_LOAD = 52;
static public int WIDTH_FROM = 88;
static public int WIDTH_TO = 87;


protected enum RowType//blanks enter, just cause its easier.  Even though they are skipped....
{
    RT_Title, RT_PipeDetail, RT_PipeSizingSubtotal, RT_PipeTotal, RT_BlankRow
} 
    }
}
