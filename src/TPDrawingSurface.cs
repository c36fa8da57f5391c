using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NP3D;

namespace PrisaBex
{
    /// <summary>
    /// The drawing control: shows the document through its camera and hands the mouse to the
    /// current drawing tool, or to the right-click processor for the right button.
    /// </summary>
    public class TPDrawingSurface : UserControl
    {
        /// <summary>
        /// Factor applied to every font drawn on the drawing.
        /// </summary>
        public static float fontScaling = 1.0f;

        AbstractDwgTool tool;
        TPRightClickProcessor rightClickProcessor;

        public MainForm owner { get; set; }
        public PrisaBexDocument doc { get; set; }
        public Camera worldCamera { get; set; }
        public bool mouseOverDrawing { get; private set; }

        public TPDrawingSurface()
        {
            doc = new PrisaBexDocument();
            worldCamera = new Camera();
            BackColor = Color.White;
            DoubleBuffered = true;
            rightClickProcessor = new TPRightClickProcessor(this);
            drawingTool = DrawingToolType.DTSelect;
        }

        public AbstractDwgTool currentTool
        {
            get { return tool; }
        }

        /// <summary>
        /// Setting a tool resets the old one first, then makes a new one of the given kind.
        /// </summary>
        public DrawingToolType drawingTool
        {
            get { return tool.whatWeAre; }
            set
            {
                if (tool != null)
                    tool.resetTool();
                switch (value)
                {
                    case DrawingToolType.DTPanning: tool = new DTPanningTool(this); break;
                    case DrawingToolType.DTAppliances: tool = new DTDrawApplianceTool(this); break;
                    case DrawingToolType.DTPipes: tool = new DTDrawPipeTool(this); break;
                    case DrawingToolType.DTDrawingLabel: tool = new DTDrawLabelTool(this); break;
                    case DrawingToolType.DTBOM: tool = new DTDrawBOMChartTool(this); break;
                    case DrawingToolType.DTSOPL: tool = new DTDrawSOPLReportTool(this); break;
                    case DrawingToolType.DTEngTitleBlock: tool = new DTDrawEngTitleBlockTool(this); break;
                    case DrawingToolType.DTPipeFittings: tool = new DTDrawPipeFittingTool(this); break;
                    default: tool = new DTSelectTool(this); break;
                }
                Cursor = tool.presentCursor();
                Invalidate();
            }
        }

        /// <summary>
        /// The objects flagged selected, or whose label is selected, in drawing order.
        /// </summary>
        public List<TPBaseObject> selectedList
        {
            get
            {
                List<TPBaseObject> selection = new List<TPBaseObject>();
                foreach (TPBaseObject obj in doc.tracObjects)
                    if (obj.selected || obj.labelSelected)
                        selection.Add(obj);
                return selection;
            }
        }

        public void clearSelection()
        {
            foreach (TPBaseObject obj in doc.tracObjects)
            {
                obj.selected = false;
                obj.labelSelected = false;
                obj.showResizeHandles = false;
            }
        }

        public void recalculateAllOutlines()
        {
            foreach (TPBaseObject obj in doc.tracObjects)
                obj.calcOutlineAtCamera(worldCamera);
        }

        /// <summary>
        /// Brings every outline up to date with the camera and repaints.
        /// </summary>
        public void resetDrawing()
        {
            recalculateAllOutlines();
            Invalidate();
        }

        /// <summary>
        /// Every object, topmost (drawn last) first.
        /// </summary>
        public List<TPBaseObject> HitList()
        {
            List<TPBaseObject> hits = new List<TPBaseObject>(doc.tracObjects);
            hits.Reverse();
            return hits;
        }

        /// <summary>
        /// Returns the connection point of obj that lies on a free connection point of an object
        /// already in the drawing, and outputs that point; null when there is none.
        /// </summary>
        public TPConnectionPoint hitConnection(TPBaseObject obj, out TPConnectionPoint snappedTo)
        {
            foreach (TPConnectionPoint mine in obj.connectionPoints)
            {
                Point at = worldCamera.point2DFromPoint3D(mine.connection).asPoint;
                foreach (TPBaseObject other in HitList())
                {
                    if (other == obj)
                        continue;
                    foreach (TPConnectionPoint theirs in other.connectionPoints)
                        if (theirs.linkedTo == null && theirs.hitTest(at, worldCamera))
                        {
                            snappedTo = theirs;
                            return mine;
                        }
                }
            }
            snappedTo = null;
            return null;
        }

        /// <summary>
        /// The connection point under a screen point, linked or not, and its owner.
        /// </summary>
        public TPConnectionPoint hitConnection(Point p, Camera c, out TPBaseObject hitOwner)
        {
            foreach (TPBaseObject obj in HitList())
            {
                TPConnectionPoint cp = obj.connectionHit(p, c);
                if (cp != null)
                {
                    hitOwner = obj;
                    return cp;
                }
            }
            hitOwner = null;
            return null;
        }

        public int countOfApplianceClass(TPApplianceObject.ApplianceClass appClass)
        {
            int count = 0;
            foreach (TPBaseObject obj in doc.tracObjects)
                if (obj.objectType == TPBaseObject.EvteDexTypes.TPT_Appliance && ((TPApplianceObject)obj).appClass == appClass)
                    count++;
            return count;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            foreach (TPBaseObject obj in doc.tracObjects)
                obj.drawMe(pe.Graphics, worldCamera, tool.showConnectionPoints, false);
            foreach (TPBaseObject obj in doc.tracObjects)
                obj.drawIfSelected(pe.Graphics, worldCamera);
            tool.OnPaint(pe);
            rightClickProcessor.OnPaint(pe, worldCamera);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
                rightClickProcessor.OnRightClick(e);
            else
                tool.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            tool.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Right)
                tool.OnMouseUp(e);
        }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            base.OnMouseEnter(e);
            mouseOverDrawing = true;
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseOverDrawing = false;
        }
    }
}
