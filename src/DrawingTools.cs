/*
 * Five tools for a drawing surface turn mouse input into new drawing objects: a text label, a
 * bill-of-materials grid, an SOPL grid, an engineering title block and a pipe fitting. Each tool
 * maps the cursor to a world point at depth 0 through worldCamera, and paints a preview in the
 * document highlight colour or the fitting itself. When an object is placed, the tool records a
 * NewTPObjectAction that appends it at index tracObjects.Count, switches the owner to the select
 * tool and selects only that object. The BOM, SOPL and title-block tools place on a single press.
 * The label tool and some fittings first show a modal dialog that holds the tool as its caller or
 * owner, and placement finishes in labelDialogCompletion or loadDialogCompletion.
 */
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

using NP3D;

namespace PrisaBex
{
    //==============================================================================================
    //
    // DTDrawLabelTool - Right now, not completely separated from the dwg tool class
    //
    //==============================================================================================

    public class DTDrawLabelTool : AbstractDwgTool, TPDiaLabelResult
    {
        /// <summary>
        /// Screen-space outline painted while both points are set. Normally createTrackingRectangle
        /// builds it from the two points; the first time calculateTrackingRectangle runs, it is
        /// replaced by a BOM-sized rectangle at the origin.
        /// </summary>
        private Rectangle trackingRectangle;
        /// <summary>
        /// Last cursor position while no first point exists; the hint text is drawn here.
        /// </summary>
        private Point mouseTracking;
        /// <summary>
        /// The label built by createLabel. It is filled in and recorded only when the dialog
        /// reports LC_OK.
        /// </summary>
        private TPDwgLabel newLabel;

        public DTDrawLabelTool(TPDrawingSurface theOwner) : base(theOwner) { }

        /// <summary>
        /// Set by calculateTrackingRectangle and not cleared in this class, so the BOM-sized
        /// rectangle is computed once per tool instance.
        /// </summary>
        private bool trackingCreated = false;
        /// <summary>
        /// World anchor of the label being drawn. Null means no label is in progress, and the next
        /// press starts one.
        /// </summary>
        private Point3D firstPoint = null;
        /// <summary>
        /// Opposite corner in world coordinates. It is set by mouse moves after the press, by the
        /// second press, or by the release.
        /// </summary>
        private Point3D secondPoint = null;
        /// <summary>
        /// True only while hovering before the first press, which is what makes OnPaint draw the
        /// hint text.
        /// </summary>
        private bool trackingMouse = false;
        /// <summary>
        /// Dialog opened by createLabel; resetTool and labelDialogCompletion close it.
        /// </summary>
        private TPDiaLabelCompleted labelDialog = null;

        public override DrawingToolType whatWeAre { get { return DrawingToolType.DTDrawingLabel; } }

        //Returns true - except for the tools that attach objects
        public override bool showConnectionPoints { get { return false; } }

        /// <summary>
        /// Closes a dialog that is still open and drops the reference, so a later completion
        /// callback finds labelDialog null.
        /// </summary>
        public override void resetTool()
        {
            if (labelDialog != null)
            {
                labelDialog.Close();
                labelDialog = null;
            }
        }
        
        /// <summary>
        /// Sizes the rectangle from TPPipeBOMGrid.calculateBOMSize at the origin. After the first
        /// call it leaves trackingRectangle unchanged.
        /// </summary>
        protected void calculateTrackingRectangle()
        {
            if (!trackingCreated)
            {
                trackingRectangle = new Rectangle(new Point(0, 0), TPPipeBOMGrid.calculateBOMSize(owner.doc));
                trackingCreated = true;
            }
        }

        //=========================================================================================================
        // Mouse & Keyboard Handling
        //=========================================================================================================
        //Put your mouse down code here.
        public override void OnMouseDown(MouseEventArgs e)
        {
            // Any press ends the hover hint.
            trackingMouse = false;

            // The first press anchors the label. A press made while an anchor already exists
            // completes a label whose release did not finish it.
            if (firstPoint == null)
                firstPoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            else
            {
                secondPoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
                // Updates the outline from the final corner before the modal dialog opens.
                createTrackingRectangle();

                createLabel(false);
                
                // Runs after the modal dialog has closed, so the next press starts a new label.
                firstPoint = secondPoint = null;
            }
        }

        //Put your mouse move or drag code here.
        public override void OnMouseMove(MouseEventArgs e)
        {            
            // Before the anchor exists, only the hint position is tracked; afterwards each move
            // stretches the rubber band.
            if (firstPoint == null)
            {
                trackingMouse = true;
                mouseTracking = new Point(e.X, e.Y);
            }
            else
            {
                secondPoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
                createTrackingRectangle();
            }

            // Repaint so the hint or the rubber band follows the cursor.
            owner.Invalidate();
        }

        //Put your mouse up here.
        public override void OnMouseUp(MouseEventArgs e)
        {
            // A release without an anchor is ignored.
            if (firstPoint == null) return;

            // The anchor is projected back to screen pixels so the click test compares pixels with
            // pixels.
            Point firstMousePoint = worldCamera.point2DFromPoint3D(firstPoint).asPoint;
            Point secondMousePoint = new Point(e.X, e.Y);
            int deltaX = System.Math.Abs(secondMousePoint.X - firstMousePoint.X);
            int deltaY = System.Math.Abs(secondMousePoint.Y - firstMousePoint.Y);

            // Only a release near the press in both directions counts as a click. For example,
            // 200 px right and 1 px down is a drag that sizes the label.
            if ((deltaX <= MOUSE_UP_HYSTERESIS) && (deltaY <= MOUSE_UP_HYSTERESIS))
            {
                // Plain click: the second corner is put 100 pixels to the right of the cursor at
                // the same screen row, and createLabel(true) makes the font scale with width.
                secondPoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X + 100, e.Y), 0);
                calculateTrackingRectangle();
                createLabel(true);
                this.firstPoint = this.secondPoint = null;
            }
            else if (secondPoint != null)
            {
                secondPoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
                calculateTrackingRectangle();
                createLabel(false);
                this.firstPoint = this.secondPoint = null;
            }
            else
            {
                // Released far from the press with no move in between. The corner is kept and the
                // tool waits for a second press, which OnMouseDown handles.
                secondPoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
                createTrackingRectangle();
            }
        }

        public override void OnPaint(PaintEventArgs pe)
        {
            // The rubber band is drawn only once both corners exist.
            if ((firstPoint != null) && (secondPoint != null))
            {
                Pen guideLine = new Pen(doc.highLightColor);
                guideLine.Width = 2;

                pe.Graphics.DrawRectangle(guideLine, trackingRectangle);
                guideLine.Dispose();
            }

            if (trackingMouse)
            {
                //Setup all the stuff we need to draw a string that tracks the mouse
                Point3D dispScaling = owner.worldCamera.point3DBackFromPoint2D(new Point2D(mouseTracking.X, mouseTracking.Y), 0);
                // Font size is fontScaling × 12 × the camera's displayScaling at the cursor × 15,
                // so the hint scales with zoom.
                float displayPixelScale = TPDrawingSurface.fontScaling * 12;
                
                //Dispay the string.
                using (Font hintFont = new Font("Microsoft Sans Serif", displayPixelScale * owner.worldCamera.displayScaling(dispScaling) * 15))
                using (Brush hintBrush = new SolidBrush(Color.Red))
                    pe.Graphics.DrawString("Click or Click & Drag to draw a label.", //The text
                                hintFont, //The Font
                                hintBrush, //Pen
                                mouseTracking);
            }
        }

        /// <summary>
        /// Normalises the two projected corners so the rectangle has a non-negative size for any
        /// drag direction. For example, corners (300,200) and (100,50) give a rectangle at (100,50)
        /// with size 200×150.
        /// </summary>
        protected void createTrackingRectangle()
        {
            Point pointOne = worldCamera.point2DFromPoint3D(firstPoint).asPoint;
            Point pointTwo = worldCamera.point2DFromPoint3D(secondPoint).asPoint;

            int temp;
            if (pointOne.X > pointTwo.X)
            {
                temp = pointOne.X;
                pointOne.X = pointTwo.X;
                pointTwo.X = temp;
            }

            if (pointOne.Y > pointTwo.Y)
            {
                temp = pointOne.Y;
                pointOne.Y = pointTwo.Y;
                pointTwo.Y = temp;
            }

            trackingRectangle = new Rectangle(pointOne, new Size(pointTwo.X - pointOne.X, pointTwo.Y - pointOne.Y));
        }

        /// <summary>
        /// Anchors the label at firstPoint with signed world extents that are not normalised. For
        /// example, first (10,20) and second (4,30) give width −6 and height 10. It then shows the
        /// dialog modally, so the method returns only after the dialog is closed.
        /// </summary>
        protected void createLabel(bool singlePoint)
        {
            newLabel = new TPDwgLabel(owner.doc, firstPoint);
            newLabel.width = secondPoint.x - firstPoint.x;
            newLabel.height = secondPoint.y - firstPoint.y;
            newLabel.fontScalesWithWidth = singlePoint;

            // Copies the document's last-used font settings into the label before
            // setDialogFromCharacteristics, so the dialog opens with them.
            owner.doc.lastFontStuff.placeIntoLabel(newLabel);

            labelDialog = new TPDiaLabelCompleted(owner);
            // The dialog reports OK or Cancel back through this tool, as TPDiaLabelResult, to
            // labelDialogCompletion.
            labelDialog.caller = this;
            labelDialog.workingLabel = newLabel;
            labelDialog.setDialogFromCharacteristics();
            // The dialog sits 50 px up and left of the anchor on the screen, with its top kept at 5
            // or more.
            Point position = owner.PointToScreen(owner.worldCamera.point2DFromPoint3D(firstPoint).asPoint);
            position.Offset(-50, -50);
            if (position.Y < 5)
                position.Y = 5;
            labelDialog.Location = position;
            // Modal. The outcome comes back through labelDialogCompletion via caller, and the
            // closed dialog is disposed.
            using (TPDiaLabelCompleted shown = labelDialog)
                shown.ShowDialog(owner);
        }

        /// <summary>
        /// On LC_OK, copies the dialog's font, alignment, text and scaling choices into newLabel,
        /// then records and selects it. On LC_Cancel, it records nothing, so the label is dropped.
        /// Both paths return to the select tool.
        /// </summary>
        public void labelDialogCompletion(LabelCodes whatsnext)
        {
            switch (whatsnext)
            {
                case LabelCodes.LC_OK:
                {
                    newLabel.fontFamilyName = labelDialog.fontFamilyName;
                    newLabel.fontSize = labelDialog.fontSize;
                    newLabel.fontStyle = labelDialog.fontStyle;
                    newLabel.alignment = labelDialog.alignment;
                    newLabel.labelText = labelDialog.labelText;
                    newLabel.fontScalesWithWidth = labelDialog.fontScalesWithWidth;
                    // Stores the chosen settings as the document's last font settings, and the
                    // next createLabel applies them through placeIntoLabel.
                    owner.doc.lastFontStuff.pickFromLabel(newLabel);
                    // The outline must be computed at the current camera before the label is
                    // recorded and drawn.
                    newLabel.calcOutlineAtCamera(worldCamera);
                    newLabel.serial = owner.doc.handoutSerial;
                    // Appends at index tracObjects.Count through the action manager, with null as
                    // the connection array because a label attaches to nothing.
                    MainForm.actionManager.RecordAction(new NewTPObjectAction(newLabel, owner, tracObjects, tracObjects.Count, null));
                    owner.Invalidate();
                    owner.owner.flipToSelectTool();
                    owner.owner.setMenuEnables();
                    // The old selection is cleared before the new label is marked selected, so it
                    // ends up selected alone.
                    owner.clearSelection();
                    newLabel.selected = true;
                    List<TPBaseObject> newSelectionObjects = new List<TPBaseObject>();
                    newSelectionObjects.Add(newLabel);
                    owner.owner.currentSelection(newSelectionObjects);
                    // Closes the dialog, and the using block in createLabel then disposes it once
                    // ShowDialog returns.
                    if (labelDialog != null)
                        labelDialog.Close();
                    break;
                }

                case LabelCodes.LC_Cancel:
                {
                    // Cancel only repaints and changes tools; newLabel is never added.
                    owner.Invalidate();
                    owner.owner.flipToSelectTool();
                    if (labelDialog != null)
                        labelDialog.Close();
                    break;
                }
            }
        }
    }

    //==============================================================================================
    //
    // DTDrawBOMChartTool - Right now, not completely separated from the dwg tool class
    //
    //==============================================================================================

    public class DTDrawBOMChartTool : AbstractDwgTool
    {
        /// <summary>
        /// Only its size is used, taken from the BOM size, for the preview outline.
        /// </summary>
        private Rectangle trackingRectangle;
        
        public DTDrawBOMChartTool(TPDrawingSurface theOwner)
            : base(theOwner) { }

        /// <summary>
        /// Makes calculateTrackingRectangle compute the BOM size once per tool instance.
        /// </summary>
        private bool trackingCreated = false;

        /// <summary>
        /// World point under the cursor. It stays null until the first move or press, and until
        /// then no preview is painted.
        /// </summary>
        private Point3D placePoint;

        public override DrawingToolType whatWeAre { get { return DrawingToolType.DTBOM; } }

        //Returns true - except for the tools that attach objects
        public override bool showConnectionPoints { get { return false; } }

        /// <summary>
        /// No dialog or other state to tear down.
        /// </summary>
        public override void resetTool() { }

        protected void calculateTrackingRectangle()
        {
            if (!trackingCreated)
            {
                trackingRectangle = new Rectangle(new Point(0, 0), TPPipeBOMGrid.calculateBOMSize(owner.doc));
                trackingCreated = true;
            }
        }

        //=========================================================================================================
        // Mouse & Keyboard Handling
        //=========================================================================================================
        //Put your mouse down code here.
        public override void OnMouseDown(MouseEventArgs e)
        {
            // A single press places the grid at once with its origin under the cursor, with no
            // drag or dialog.
            placePoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            TPPipeBOMGrid newBom = new TPPipeBOMGrid(owner.doc, placePoint);
            newBom.calcOutlineAtCamera(worldCamera);
            newBom.serial = owner.doc.handoutSerial;
            // Appended at the end of tracObjects with no connections to assign.
            MainForm.actionManager.RecordAction(new NewTPObjectAction(newBom, owner, tracObjects, tracObjects.Count, null ));
            owner.Invalidate();
            owner.owner.flipToSelectTool();
            owner.owner.setMenuEnables();
            owner.clearSelection();
            newBom.selected = true;
            List<TPBaseObject> newSelectionObjects = new List<TPBaseObject>();
            newSelectionObjects.Add(newBom);
            owner.owner.currentSelection(newSelectionObjects);
        }

        //Put your mouse move or drag code here.
        public override void OnMouseMove(MouseEventArgs e)
        {
            placePoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            owner.Invalidate();
        }

        //Put your mouse up here.
        public override void OnMouseUp(MouseEventArgs e) { }
        /// <summary>
        /// Previews the grid as an outline whose top-left corner sits at the cursor.
        /// </summary>
        public override void OnPaint(PaintEventArgs pe)
        {
            if (placePoint != null)
            {
                Point placePoint2D = worldCamera.point2DFromPoint3D(placePoint).asPoint;
                calculateTrackingRectangle();

                Size rectSize = trackingRectangle.Size;
                // Only the width gets an extra half. For example, a BOM size of 200×100 becomes
                // 300×100, and both sides are then multiplied by DEFAULT_SCALE_VALUE × zoom × 10,
                // truncated to int.
                rectSize.Width += (rectSize.Width / 2);
                rectSize.Width = (int)(rectSize.Width * TPBaseObject.DEFAULT_SCALE_VALUE * (this.worldCamera.zoom * 10));
                rectSize.Height = (int)(rectSize.Height * TPBaseObject.DEFAULT_SCALE_VALUE * (this.worldCamera.zoom * 10));
                Rectangle r = new Rectangle(placePoint2D, rectSize);
                
                Pen tracking = new Pen(doc.highLightColor);
                tracking.Width = 2;
                pe.Graphics.DrawRectangle(tracking, r);
                tracking.Dispose();
            }
        }
    }

    //==============================================================================================
    //
    // DTDrawSOPLReportTool - Right now, not completely separated from the dwg tool class
    //
    //==============================================================================================

    public class DTDrawSOPLReportTool : AbstractDwgTool
    {
        /// <summary>
        /// Only its size is used, taken from the SOPL size, for the preview outline.
        /// </summary>
        private Rectangle trackingRectangle;
        
        public DTDrawSOPLReportTool(TPDrawingSurface theOwner) : base(theOwner) { }

        private bool trackingCreated = false;

        /// <summary>
        /// World point under the cursor. While it is null, OnPaint draws nothing.
        /// </summary>
        private Point3D placePoint;

        public override DrawingToolType whatWeAre { get { return DrawingToolType.DTSOPL; } }

        //Returns true - except for the tools that attach objects
        public override bool showConnectionPoints { get { return false; } }

        public override void resetTool() { }

        /// <summary>
        /// Same caching as the BOM tool, but sized by TPPipeSOPLGrid.calculateSOPLSize.
        /// </summary>
        protected void calculateTrackingRectangle()
        {
            if (!trackingCreated)
            {
                trackingRectangle = new Rectangle(new Point(0, 0), TPPipeSOPLGrid.calculateSOPLSize(owner.doc));
                trackingCreated = true;
            }
        }

        //=========================================================================================================
        // Mouse & Keyboard Handling
        //=========================================================================================================
        //Put your mouse down code here.
        public override void OnMouseDown(MouseEventArgs e)
        {
            // A single press places the SOPL grid at once under the cursor.
            placePoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            TPPipeSOPLGrid newSOPL = new TPPipeSOPLGrid(owner.doc, placePoint);
            newSOPL.calcOutlineAtCamera(worldCamera);
            newSOPL.serial = owner.doc.handoutSerial;
            // Recorded as an undoable append before the document's SOPL option is changed.
            MainForm.actionManager.RecordAction(new NewTPObjectAction(newSOPL, owner, tracObjects, tracObjects.Count, null ));

            //We've just created a pipe SOPL - we don't need to ask about SOPL any more.
            if (owner.doc.sizingOptions.soplOptions != PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved)
                owner.doc.sizingOptions.soplOptions = PrisaBexDocument.SOPLDisclaimerResult.SOPL_Approved;

            owner.Invalidate();
            owner.owner.flipToSelectTool();
            owner.owner.setMenuEnables();
            owner.clearSelection();
            newSOPL.selected = true;
            List<TPBaseObject> newSelectionObjects = new List<TPBaseObject>();
            newSelectionObjects.Add(newSOPL);
            owner.owner.currentSelection(newSelectionObjects);
        }

        //Put your mouse move or drag code here.
        public override void OnMouseMove(MouseEventArgs e)
        {
            placePoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            owner.Invalidate();
        }

        //Put your mouse up here.
        public override void OnMouseUp(MouseEventArgs e) { }
        /// <summary>
        /// Same preview rule as the BOM tool: the width is widened by half, then both sides are
        /// scaled by DEFAULT_SCALE_VALUE × zoom × 10.
        /// </summary>
        public override void OnPaint(PaintEventArgs pe)
        {
            if (placePoint != null)
            {
                Point placePoint2D = worldCamera.point2DFromPoint3D(placePoint).asPoint;
                calculateTrackingRectangle();

                Size rectSize = trackingRectangle.Size;
                rectSize.Width += (rectSize.Width / 2);
                rectSize.Width = (int)(rectSize.Width * TPBaseObject.DEFAULT_SCALE_VALUE * (this.worldCamera.zoom * 10));
                rectSize.Height = (int)(rectSize.Height * TPBaseObject.DEFAULT_SCALE_VALUE * (this.worldCamera.zoom * 10));
                Rectangle r = new Rectangle(placePoint2D, rectSize);
                
                Pen tracking = new Pen(doc.highLightColor);
                tracking.Width = 2;
                pe.Graphics.DrawRectangle(tracking, r);
                tracking.Dispose();
            }
        }
    }

    //==============================================================================================
    //
    // DTDrawEngTitleBlockTool - Right now, not completely separated from the dwg tool class
    //
    //==============================================================================================

    public class DTDrawEngTitleBlockTool : AbstractDwgTool
    {
        private Rectangle trackingRectangle;
        /// <summary>
        /// World point under the cursor, null until the first move or press.
        /// </summary>
        private Point3D placePoint;

        //Set the size of the Title Block
        private bool trackingCreated = false;        

        public DTDrawEngTitleBlockTool(TPDrawingSurface theOwner) : base(theOwner) { }
        public override DrawingToolType whatWeAre { get { return DrawingToolType.DTEngTitleBlock; } }
        public override bool showConnectionPoints { get { return false; } }
        public override void resetTool() { }

        /// <summary>
        /// Computes the shrunken title-block size once. For example, 1000×400 × 0.45 gives 450×180,
        /// with fractions truncated.
        /// </summary>
        protected void calculateTrackingRectangle()
        {
            if (!trackingCreated)
            {
                Size theTitleBlockSize = TPEngTitleBlock.calculateEngTitleBlockSize(owner.doc);
                
                //Make sure that the tracking rectangle is drawn at the same general scale
                // at which it is actually drawn. It needs to shrink in the preview to match what actually
                // will be drawn.
                Single ReScaledFactor = 0.45f;

                trackingRectangle = new Rectangle(new Point(0, 0), new Size((int)(theTitleBlockSize.Width*ReScaledFactor),
                                                                            (int)(theTitleBlockSize.Height*ReScaledFactor)));
                trackingCreated = true;
            }
        }

        //=========================================================================================================
        // Mouse & Keyboard Handling
        //=========================================================================================================
        //Put your mouse down code here.
        public override void OnMouseDown(MouseEventArgs e)
        {
            // A single press places the title block at once with its origin under the cursor.
            placePoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            TPEngTitleBlock newEngBlock = new TPEngTitleBlock(owner.doc, placePoint);
            newEngBlock.calcOutlineAtCamera(worldCamera);
            newEngBlock.serial = owner.doc.handoutSerial;
            MainForm.actionManager.RecordAction(new NewTPObjectAction(newEngBlock, owner, tracObjects, tracObjects.Count, null ));
            owner.Invalidate();
            owner.owner.flipToSelectTool();
            owner.owner.setMenuEnables();
            owner.clearSelection();
            newEngBlock.selected = true;
            List<TPBaseObject> newSelectionObjects = new List<TPBaseObject>();
            newSelectionObjects.Add(newEngBlock);
            owner.owner.currentSelection(newSelectionObjects);
        }

        //Put your mouse move or drag code here.
        public override void OnMouseMove(MouseEventArgs e)
        {
            placePoint = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            owner.Invalidate();
        }

        //Put your mouse up here.
        public override void OnMouseUp(MouseEventArgs e) { }
        /// <summary>
        /// Previews the block at the cursor.
        /// </summary>
        public override void OnPaint(PaintEventArgs pe)
        {
            if (placePoint != null)
            {
                Point placePoint2D = worldCamera.point2DFromPoint3D(placePoint).asPoint;
                calculateTrackingRectangle();

                Size rectSize = trackingRectangle.Size;
                // Unlike the BOM and SOPL previews, both sides grow by half here. For example,
                // 450×180 becomes 675×270 before the zoom scaling.
                rectSize.Width += (rectSize.Width /2);
                rectSize.Height += (rectSize.Height/2);
                
                rectSize.Width = (int)(rectSize.Width * TPBaseObject.DEFAULT_SCALE_VALUE * (this.worldCamera.zoom*10));
                rectSize.Height = (int)(rectSize.Height * TPBaseObject.DEFAULT_SCALE_VALUE * (this.worldCamera.zoom*10));

                Rectangle r = new Rectangle(placePoint2D, rectSize);

                Pen tracking = new Pen(doc.highLightColor);
                tracking.Width = 2;
                pe.Graphics.DrawRectangle(tracking, r);
                tracking.Dispose();
            }
        }
    }

    //==============================================================================================
    //
    // DTDrawPipeFittingTool - Right now, not completely separated from the dwg tool class
    //
    //==============================================================================================

    public class DTDrawPipeFittingTool : AbstractDwgTool, TPDiaResult
    {
        /// <summary>
        /// A preview-only fitting built on the first mouse move that follows the cursor. It is
        /// never recorded; the press builds a separate newFitting.
        /// </summary>
        TPPipeFittingObject newObject = null;
        /// <summary>
        /// Set once the preview exists and not cleared in this class, so the preview is built once
        /// per tool instance.
        /// </summary>
        bool newObjectSafeToDraw = false;

        //Lets us know how to intersect this new object to something in the drawing.
        TPConnectionPoint connWereSnappedTo = null;
        /// <summary>
        /// Connection point on the new fitting that hitConnection matched, or null. OnPaint
        /// highlights it, and fittingCompletion uses it to build modifyConns.
        /// </summary>
        TPConnectionPoint connWeveSnappedFrom = null;

        /// <summary>
        /// Attribute dialog that is open while a fitting waits for an orientation or port count.
        /// </summary>
        TPDiaFittingAttr loadDialog;
        /// <summary>
        /// The fitting built on press and recorded by fittingCompletion.
        /// </summary>
        TPPipeFittingObject newFitting = null;

        //This is here due to the selector for FOutSingle / FOutAll / FOutOther
        public string whichFittingAmI { get; set; }

        public DTDrawPipeFittingTool(TPDrawingSurface theOwner)
            : base(theOwner) 
        {
            // Default key into pipeFittingByKind until whichFittingAmI is set to another kind.
            whichFittingAmI = "Joint";
        }

        public override DrawingToolType whatWeAre { get { return DrawingToolType.DTPipeFittings; } }

        //Returns true - except for the tools that attach objects
        public override bool showConnectionPoints { get { return false; } }

        public override void resetTool()
        {
        }

        //=========================================================================================================
        // Mouse & Keyboard Handling
        //=========================================================================================================
        //Put your mouse down code here.
        public override void OnMouseDown(MouseEventArgs e)
        {
            TPDisplayInfoUnit displayInfoUnit;
            // If no display unit exists for fittings, displayInfoUnit stays null and the
            // constructor's scale is kept.
            owner.doc.displayDefaults.unitsByType.TryGetValue(TPBaseObject.EvteDexTypes.TPT_PipeFitting, out displayInfoUnit);
            
            EvteDexFittingObject workingFitting = TracAvailableObjectLists.availableTracObjects.pipeFittingByKind[whichFittingAmI];
            newFitting = new TPPipeFittingObject(owner.doc);
            newFitting.identifier = workingFitting.identifier;
            // leftCenterLine will store the origin of the fitting.
            newFitting.leftCenterLine = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
            if (displayInfoUnit != null)
                newFitting.scale = (displayInfoUnit.objectScaleX100 / 100.0F);

            //If this fitting has more than one orientation then we need to pop the attribute
            //      dialog to find out which one we want.
            if (workingFitting.orientations.Count > 1 || newFitting.identifier == "manifold")
            {
                // A manifold gets the dialog even with only one orientation, since its port count
                // is also chosen there.
                loadDialog = new TPDiaFittingAttr();
                loadDialog.identifier = newFitting.identifier;
                loadDialog.orientation = newFitting.reorientation;
                loadDialog.portCount = newFitting.numOutlets;
                loadDialog.populatePulldowns();
                // Gives the dialog this tool, as TPDiaResult, so it can call loadDialogCompletion.
                loadDialog.owner = this;
                System.Drawing.Point position = owner.PointToScreen(e.Location);
                position.Offset(-50, -50);
                loadDialog.Location = position;
                // Modal, so the press handler returns only after the dialog closes.
                loadDialog.ShowDialog(owner);
                
                //The tool will get a call in loadDialogCompletion.
            }
            else
            {
                // A fitting with a single orientation completes on the press itself.
                fittingCompletion();
            }
        }

        /// <summary>
        /// On OK, copies the chosen port count and orientation into newFitting and completes
        /// placement. On cancel, newFitting is not recorded and the select tool returns.
        /// </summary>
        public void loadDialogCompletion(bool OKed)
        {
            if (OKed)
            {
                newFitting.numOutlets = loadDialog.portCount;
                newFitting.reorientation = loadDialog.orientation;
                loadDialog = null;
                fittingCompletion();
            }
            else
            {
                loadDialog = null;
                owner.owner.flipToSelectTool();
                owner.Invalidate();
            }
        }

        /// <summary>
        /// Builds the parts, label, outline and connection points of newFitting, snaps it onto a
        /// nearby connection, records it and selects it. The order matters: hitConnection compares
        /// the fitting's connection points, so they must exist first.
        /// </summary>
        private void fittingCompletion()
        {
            TPConnectionPoint[] modifyConns = null;

            newFitting.calculateParts();
            newFitting.serial = owner.doc.handoutSerial;
            
                newFitting.objectLabel = new TPLabel(newFitting);
                Point labelInit = newFitting.initialLabelOffset();
                // The label offset is scaled by 10 into world units. For example, an initial
                // offset (3,−2) becomes (30,−20,0).
                newFitting.objectLabel.offsetFromOwner = new Point3D(labelInit.X * 10f, labelInit.Y * 10f, 0);
                newFitting.objectLabel.visible = true;

            newFitting.calcOutlineAtCamera(worldCamera);
            newFitting.objectIsComplete = true;
            newFitting.createConnectionPoints();

            // Snapping moves the fitting so that its matched point lands on the target. For
            // example, from (5,5) to a target at (8,3) the fitting moves by (3,−2,0); z is not
            // changed.
            connWeveSnappedFrom = owner.hitConnection(newFitting, out connWereSnappedTo);
            if (connWeveSnappedFrom != null)
            {
                Point3D travelVector = new Point3D(connWereSnappedTo.connection.x - connWeveSnappedFrom.connection.x,
                                                connWereSnappedTo.connection.y - connWeveSnappedFrom.connection.y, 0.0f);
                newFitting.moveBy(travelVector, worldCamera);

                //Filter out the connection point we snapped to because we don't need to 
                //	assign it.
                modifyConns = new TPConnectionPoint[newFitting.connectionPoints.Count];
                int i;
                for (i = 0; i < newFitting.connectionPoints.Count; i++)
                {
                    if (newFitting.connectionPoints[i] == connWeveSnappedFrom)
                        modifyConns[i] = connWereSnappedTo; //This is the one we care about
                    else
                        modifyConns[i] = null;  //Any other is ignored
                }
            }

                // Appended at the end of tracObjects, with modifyConns telling the action which
                // connection to join.
                MainForm.actionManager.RecordAction(new NewTPObjectAction(newFitting, owner, tracObjects, tracObjects.Count, modifyConns ));
            
            
            owner.owner.setMenuEnables();

            owner.clearSelection();
            owner.owner.flipToSelectTool();
            newFitting.selected = true;
            List<TPBaseObject> newSelectionObjects = new List<TPBaseObject>();
            newSelectionObjects.Add(newFitting);
            owner.owner.currentSelection(newSelectionObjects);

            // Resets the surface's drawing state after the fitting is committed.
            owner.resetDrawing();
            owner.Invalidate();
        }

        //Put your mouse move or drag code here.
        public override void OnMouseMove(MouseEventArgs e)
        {
            //Create a fitting object that can be drawn.
            if (!newObjectSafeToDraw)
            {
                // Builds the preview from the same fitting kind and display scale that the press
                // uses.
                TPDisplayInfoUnit displayInfoUnit;
                //Object labels do not factor into these parts, so we're safe here
                //    scaling up without copying the object.
                owner.doc.displayDefaults.unitsByType.TryGetValue(TPBaseObject.EvteDexTypes.TPT_PipeFitting, out displayInfoUnit);

                EvteDexFittingObject workingFitting = TracAvailableObjectLists.availableTracObjects.pipeFittingByKind[whichFittingAmI];
                // This local shadows the newFitting field, so the preview stays separate from the
                // fitting that gets recorded.
                TPPipeFittingObject newFitting = new TPPipeFittingObject(owner.doc);
                newFitting.identifier = workingFitting.identifier;
                if (displayInfoUnit != null)
                    newFitting.scale = (displayInfoUnit.objectScaleX100 / 100.0F);
                newFitting.calculateParts();

                newObject = newFitting;
                newObjectSafeToDraw = true;
            }

            if (newObjectSafeToDraw)
            {
                // Create our line according to where the cursor is.
                newObject.leftCenterLine = worldCamera.point3DBackFromPoint2D(new Point2D(e.X, e.Y), 0);
                // Outline and connection points are rebuilt on every move because the origin has
                // changed.
                newObject.calcOutlineAtCamera(worldCamera);
                newObject.objectIsComplete = true;
                newObject.createConnectionPoints();

                //Calculate the movement of the new object to overlap with the existing one.
                    connWeveSnappedFrom = owner.hitConnection(newObject, out connWereSnappedTo);
                    // The preview is shifted onto the matched connection while the cursor is near
                    // it, and connWeveSnappedFrom stays set so OnPaint highlights it.
                    if (connWeveSnappedFrom != null)
                    {
                        Point3D travelVector = new Point3D(connWereSnappedTo.connection.x - connWeveSnappedFrom.connection.x,
                                                        connWereSnappedTo.connection.y - connWeveSnappedFrom.connection.y, 0.0f);
                        newObject.moveBy(travelVector, worldCamera);
                    }

                owner.Invalidate();
            }
        }

        //Put your mouse up here.
        public override void OnMouseUp(MouseEventArgs e)
        {
        }

        //Suggest that the drawing surface draw out any extra lines for the editor here.
        public override void OnPaint(PaintEventArgs pe)
        {
            //If there's a new Object and we're dragging mouse (not snapped down)
            if (newObject != null && newObjectSafeToDraw)
                newObject.drawMe(pe.Graphics, worldCamera, true, false);
            // Highlights the preview's connection point that would snap on a press.
            if (connWeveSnappedFrom != null)
                connWeveSnappedFrom.drawHighlighted(pe.Graphics, worldCamera, false);
        }
    }
}
