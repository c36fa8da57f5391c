/*
 * Builds a fixed 400-pixel-wide title block whose rows are read from the document's design
 * attributions each time they are needed. rows supplies the same eight entries to the line count,
 * the drawing and the CSV export, so attribution edits show with no stored copy. drawMe draws a
 * centred title row and then label and value cells. calculateEngTitleBlockSize measures an
 * unscaled block from a throwaway instance.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// Engineering title block: the design title over one row per design-information field, from
    /// doc.designAttributions.
    /// </summary>
    public class TPEngTitleBlock : TPReoGrid
    {
        /// <summary>
        /// Scale 0.45 makes the drawn block match the placing tool's preview.
        /// </summary>
        public TPEngTitleBlock(PrisaBexDocument ownerDoc, Point3D placeAt) : base(ownerDoc, placeAt)
        {
            objectType = EvteDexTypes.TPT_EngTitleBlock;
            scale = 0.45f;
        }

        public override string dwgObjectTypename()
        {
            return "engTitleBlock";
        }

        // The first row is the title; the others are label and value.
        private List<KeyValuePair<string, string>> rows()
        {
            TPDesignAttributions da = doc.designAttributions;
            List<KeyValuePair<string, string>> r = new List<KeyValuePair<string, string>>();
            r.Add(new KeyValuePair<string, string>("Title", da.designTitle));
            r.Add(new KeyValuePair<string, string>("Company", da.companyName));
            r.Add(new KeyValuePair<string, string>("Designer", da.userName));
            // Design number D-12 with rev B reads "D-12 / B"; an empty rev leaves just "D-12".
            r.Add(new KeyValuePair<string, string>("Design No. / Rev.", da.designNumber + (TPDocumentWriter.Empty(da.rev) ? "" : " / " + da.rev)));
            // ToShortDateString formats the date in the current culture.
            r.Add(new KeyValuePair<string, string>("Date", da.designDate.ToShortDateString()));
            r.Add(new KeyValuePair<string, string>("Job No.", da.jobNumber));
            r.Add(new KeyValuePair<string, string>("Job Description", da.jobDescripton));
            r.Add(new KeyValuePair<string, string>("Drawing Size", da.drawingSize));
            return r;
        }

        public override int calculateWidth()
        {
            return 400;
        }

        public override int calculateNumberOfLines()
        {
            return rows().Count;
        }

        public static Size calculateEngTitleBlockSize(PrisaBexDocument doc)
        {
            TPEngTitleBlock dummy = new TPEngTitleBlock(doc, new Point3D(0, 0, 0));
            // Unlike drawMe, this size ignores scale and camera: it is width 400 and
            // FONT_BASED_DETAIL_HEIGHT for each of the eight rows.
            return new Size(dummy.calculateWidth(), FONT_BASED_DETAIL_HEIGHT * dummy.calculateNumberOfLines());
        }

        public override void drawMe(Graphics g, Camera c, bool showConnectionPoints, bool printing)
        {
            // Row height uses the same factors as the label fonts (scale, zoom, 15). The width
            // comes from outline, which must already be calculated for this camera.
            int rowHeight = (int)(FONT_BASED_DETAIL_HEIGHT * scale * c.displayScaling(placePoint) * 15f);
            Point origin = c.point2DFromPoint3D(placePoint).asPoint;
            // Two fifths of the width go to the field names: a 400-pixel outline gives 160,
            // leaving 240 for the values.
            int labelWidth = outline.Width * 2 / 5;
            StringFormat centre = new StringFormat();
            centre.Alignment = StringAlignment.Center;
            StringFormat near = new StringFormat();
            near.Alignment = StringAlignment.Near;
            // Long values end in an ellipsis instead of spilling past their cell.
            near.Trimming = StringTrimming.EllipsisCharacter;

            List<KeyValuePair<string, string>> lines = rows();
            // An empty design title still shows a heading.
            string title = TPDocumentWriter.Empty(lines[0].Value) ? "Title Block" : lines[0].Value;
            drawCell(g, c, title, new Rectangle(origin, new Size(outline.Width, rowHeight)), centre, CellKind.CK_Titleish);
            for (int i = 1; i < lines.Count; i++)
            {
                int y = origin.Y + i * rowHeight;
                drawCell(g, c, lines[i].Key, new Rectangle(origin.X, y, labelWidth, rowHeight), near, CellKind.CK_Normal);
                drawCell(g, c, lines[i].Value, new Rectangle(origin.X + labelWidth, y, outline.Width - labelWidth, rowHeight),
                    near, CellKind.CK_Normal);
            }
        }

        public override bool ExportCSV(string filePath)
        {
            StringBuilder csv = new StringBuilder();
            csv.AppendLine("Title Block");
            foreach (KeyValuePair<string, string> row in rows())
                csv.AppendLine(FormatCSV(row.Key) + "," + FormatCSV(row.Value));
            // WriteAllText replaces any existing file; an I/O failure throws rather than returning
            // false.
            System.IO.File.WriteAllText(filePath, csv.ToString());
            return true;
        }

        public override string objectKindForLabel()
        {
            return "Title Block";
        }

        public override string textIdentifierForErrorMsg()
        {
            return "Title Block";
        }
    }
}
