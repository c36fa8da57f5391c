/*
 * Provides mouse-driven tools for a TPDrawingSurface: an abstract base, a camera panning tool, an
 * appliance placing tool and a pipe drawing tool. Each tool exposes mouse, paint, cursor and reset
 * handlers for the surface to call, and reaches the document, object list and world camera through
 * its owner. The appliance and pipe tools build a preview object during mouse moves, draw it in
 * OnPaint, and on completion record a NewTPObjectAction through MainForm.actionManager, select the
 * new object and usually switch back to the select tool. Both open a modal load dialog holding the
 * tool as its owner; loadDialogCompletion then finishes or abandons the pending object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PrisaBex
{

	// ------------------------------------------------------------
	public abstract class AbstractDwgTool
	{
		// Data:
		protected static int MOUSE_UP_HYSTERESIS = 7;

		// Constructor:
		public AbstractDwgTool (TPDrawingSurface theOwner)
		{
			owner = theOwner;
		}


		// Public interface:

		public TPDrawingSurface owner {get; set;}

		public abstract DrawingToolType whatWeAre {
			get;
		}

		/// <summary>
		/// Of the tools here, only the pipe tool returns true, so connection points are offered as
		/// snap targets only while drawing pipes.
		/// </summary>
		public abstract bool showConnectionPoints {
			get;
		}

		public PrisaBexDocument doc {
			get {
				// Unlike tracObjects, this throws when no owner is set.
				if (owner == null) throw new Exception("Internal error, drawing tool's owner is not set yet.");
				return owner.doc;
			}
		}

		protected List<TPBaseObject> tracObjects {
			// With no document, callers get a fresh empty list, so counting and iterating need no
			// null check; that list is not stored anywhere.
			get { return (owner.doc == null) ? new List<TPBaseObject>() : owner.doc.tracObjects; }
		}

		public NP3D.Camera worldCamera {
			get { return owner.worldCamera; }
		}

		/// <summary>
		/// Abandons any work in progress; the base tool holds none, so this does nothing.
		/// </summary>
		public virtual void resetTool ()
		{
		}		// resetTool

		public virtual System.Windows.Forms.Cursor presentCursor ()
		{
			return Cursors.Arrow;
		}		// presentCursor

		public abstract void OnMouseDown (MouseEventArgs e);
		public abstract void OnMouseMove (MouseEventArgs e);
		public abstract void OnMouseUp (MouseEventArgs e);

		public virtual void OnPaint (PaintEventArgs pe)
		{
		}		// OnPaint
	}		// class AbstractDwgTool
	
	// ------------------------------------------------------------
	public class DTPanningTool : AbstractDwgTool
	{
		// Data:
		bool panStart = false;
		/// <summary>
		/// Screen position where the drag began; every later move is measured from it.
		/// </summary>
		System.Drawing.Point downPoint;
		/// <summary>
		/// Camera offset at mouse down, used both as the base for the drag and as the value
		/// resetTool restores.
		/// </summary>
		NP3D.Point2D savedOffset;

		// Constructor:
		public DTPanningTool (TPDrawingSurface theOwner) : base (theOwner)
		{
		}


		// Public interface:
		
		public override DrawingToolType whatWeAre {
			get { return DrawingToolType.DTPanning; } 
		}
		
		public override bool showConnectionPoints {
			get { return false; } 
		}
		
		/// <summary>
		/// Cancelling mid-drag puts the camera back where it was and recomputes outlines, so a
		/// cancel leaves no partial pan.
		/// </summary>
		public override void resetTool ()
		{
			if (panStart) {
				worldCamera.offset = savedOffset;
				panStart = false;
				owner.recalculateAllOutlines();
				owner.Invalidate();
			}
		}		// resetTool
		
		public override System.Windows.Forms.Cursor presentCursor ()
		{
			return Cursors.Hand;
		}		// presentCursor

		public override void OnMouseDown (MouseEventArgs e)
		{
			// A second mouse down while panning is ignored, so the original anchor and saved
			// offset stay.
			if (panStart) {	// should be an internal thing, we should never get called twice in a row
			} else {
				downPoint = new System.Drawing.Point(e.X, e.Y);
				// Cloned because panProcess changes the camera offset's x and y in place; without
				// the clone the saved value would follow the camera and the pan would compound.
				savedOffset = (NP3D.Point2D)worldCamera.offset.Clone();
				panStart = true;
			}
		}		// OnMouseDown

		public override void OnMouseMove (MouseEventArgs e)
		{
			panProcess(e);
		}		// OnMouseMove

		public override void OnMouseUp (MouseEventArgs e)
		{
			// The final position is applied before the flag is cleared; otherwise panProcess would
			// return early and the release point would be lost.
			panProcess(e);
				panStart = false;
		}		// OnMouseUp

		public override void OnPaint (PaintEventArgs pe)
		{
		}		// OnPaint

		// Privates:
		
		private void panProcess (MouseEventArgs e)
		{
			if (!panStart) return;
			// Offsets are in screen pixels. For example, a press at (100,50) and a move to
			// (130,40) give (30,-10); with a saved offset of (5,5) the camera offset becomes
			// (35,-5).
			NP3D.Point2D mouseOffset = new NP3D.Point2D(e.X-downPoint.X, e.Y-downPoint.Y);
			 worldCamera.offset.x = savedOffset.x + mouseOffset.x;
			worldCamera.offset.y = savedOffset.y + mouseOffset.y;
			// Every object's cached outline must be recomputed for the moved camera before the
			// repaint.
			foreach (TPBaseObject o in tracObjects) o.calcOutlineAtCamera(worldCamera);
			owner.Invalidate();
		}		// panProcess
	}		// class DTPanningTool

	// ------------------------------------------------------------

	public class DTDrawApplianceTool : AbstractDwgTool, TPDiaResult
	{
		// Data:
		TPApplianceObject newObject;
		/// <summary>
		/// Set once the hover preview has been built, and never cleared, so the preview is built
		/// only once.
		/// </summary>
		bool newObjectSafeToDraw = false;
		/// <summary>
		/// The existing object's connection point that the new appliance snaps to; it comes as the
		/// out value of hitConnection.
		/// </summary>
		TPConnectionPoint connWereSnappedTo = null;
		/// <summary>
		/// The new object's own connection point that matched; when it is non-null, OnPaint
		/// highlights it.
		/// </summary>
		TPConnectionPoint connWeveSnappedFrom = null;
		private TPDiaApplLoad loadDialog = null;
		
		/// <summary>
		/// The appliance actually placed by a click, kept apart from the hover preview in
		/// newObject.
		/// </summary>
		TPApplianceObject newAppliance = null;

		// Public interface:

		private string currentAppliance;
		public string newApplianceKind {
			get { return currentAppliance; }
			set { currentAppliance = value; }
		}
		
		// Constructor:
		
		public DTDrawApplianceTool (TPDrawingSurface theOwner) : base (theOwner)
		{
			// Kind used until a caller sets newApplianceKind.
			newApplianceKind = "Gas Meter";
		}


		// Public interface:

		public override DrawingToolType whatWeAre {
			get { return DrawingToolType.DTAppliances; } 
		}
		
		public override bool showConnectionPoints {
			get { return false; } 
		}
		
		/// <summary>
		/// Closes a still-open load dialog so no completion follows for an abandoned appliance.
		/// </summary>
		public override void resetTool () {
			if (loadDialog != null) {
				loadDialog.Close ();
				loadDialog = null;
			}
		}		// resetTool

		public override void OnMouseDown (MouseEventArgs e)
		{
			Size repSize;
			// With no image for the kind, the click does nothing.
			Image image = ApplianceImageBasedOnKind(newApplianceKind, out repSize);
			if (image != null) {
				newAppliance = new TPApplianceObject (owner.doc);
				newAppliance.applianceKind = newApplianceKind;
				// The click is projected back into the world plane at z = 0.
				newAppliance.placePoint = worldCamera.point3DBackFromPoint2D(new NP3D.Point2D(e.X, e.Y), 0.0f);
				newAppliance.representation = image;
				newAppliance.repWidth = repSize.Width;
				newAppliance.repHeight = repSize.Height;
				newAppliance.setInitialScale ();
				newAppliance.serial = owner.doc.handoutSerial;
				newAppliance.objectLabel = new TPLabel (newAppliance);
				Point initOffset = newAppliance.initialLabelOffset (); 
				// The initial label offset is scaled by ten; for example, (3,-2) becomes
				// (30,-20,0).
				newAppliance.objectLabel.offsetFromOwner = new NP3D.Point3D(initOffset.X*10, initOffset.Y*10, 0);
				newAppliance.objectLabel.visible = true;
				newAppliance.calcOutlineAtCamera (worldCamera);
				newAppliance.objectIsComplete = true;
				newAppliance.createConnectionPoints();
				// Connection points must exist before hitConnection is called, because it matches
				// the new object's points against the drawing.
				connWeveSnappedFrom = owner.hitConnection(newAppliance, out connWereSnappedTo);
				if (connWeveSnappedFrom != null) {
					// Shifts the appliance so the two points coincide in x and y only. For
					// example, a target at (10,4) and its own point at (7,1) give a move of
					// (3,3,0).
					NP3D.Point3D movement = new NP3D.Point3D (connWereSnappedTo.connection.x - connWeveSnappedFrom.connection.x,
						connWereSnappedTo.connection.y - connWeveSnappedFrom.connection.y, 0);
					newAppliance.moveBy(movement, worldCamera);
				}
				// Consumer-only appliances ask for a consumption first; any other class is
				// recorded at once.
				if (newAppliance.appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly) {
					loadDialog =new TPDiaApplLoad ();
					loadDialog.owner = this;
					// The dialog always shows a positive quantity, whatever the stored sign.
					loadDialog.consumption = Math.Abs(newAppliance.consumption);
					Point screenPoint = owner.PointToScreen(e.Location);
					// The dialog opens 50 pixels up and left of the click.
					screenPoint.Offset(-50, -50);
					loadDialog.Location = screenPoint;
					loadDialog.ShowDialog(owner);
				} else applianceCompletion();
			}
		}		// OnMouseDown

		/// <summary>
		/// On cancel, newAppliance is never recorded, and the tool hands over to the select tool.
		/// </summary>
		public void loadDialogCompletion (bool OKed) {
			if (OKed) {
				if (newAppliance.appClass == TPApplianceObject.ApplianceClass.AC_ConsumerOnly) newAppliance.consumption = loadDialog.consumption;
				else newAppliance.consumption = -loadDialog.consumption;
				loadDialog = null;
				applianceCompletion();
			} else {
				loadDialog = null;
				owner.owner.flipToSelectTool ();
				owner.Invalidate();
			}
		}

		private void applianceCompletion () {
			if (connWeveSnappedFrom != null) {
				// One slot per connection point of the new appliance, all null except the snapped
				// one. With three points snapped from index 1, it is [null, target, null].
				TPConnectionPoint[] connections = new TPConnectionPoint[newAppliance.connectionPoints.Count];
				for (int i=0; i<newAppliance.connectionPoints.Count; i++) {
					if (newAppliance.connectionPoints[i] == connWeveSnappedFrom) connections[i] = connWereSnappedTo;
					else connections[i] = null;
				}
				// Appended at the end of tracObjects, with its index taken from the current count.
				MainForm.actionManager.RecordAction(new NewTPObjectAction (newAppliance,
					owner, tracObjects, tracObjects.Count, connections));
			} else MainForm.actionManager.RecordAction(new NewTPObjectAction(newAppliance,
				owner, tracObjects, tracObjects.Count, null));
			
			// After recording, the selection is replaced by just the new appliance.
			owner.owner.setMenuEnables();
			owner.clearSelection();
			owner.owner.flipToSelectTool();
			newAppliance.selected = true;
			List<TPBaseObject> sel = new List<TPBaseObject>();
			sel.Add (newAppliance);
			owner.owner.currentSelection(sel);
			owner.resetDrawing ();
			owner.Invalidate();
			}		// applianceCompletion
		
		public override void OnMouseMove (MouseEventArgs e) {
			// The preview is frozen while the load dialog is open.
			if (loadDialog == null) {
				// Built lazily on the first move; if no image is found, it is retried on the next
				// move.
				if (!newObjectSafeToDraw) {
					Size repSize;
					Image image = ApplianceImageBasedOnKind(newApplianceKind, out repSize);
					if (image != null) {
						newObject = new TPApplianceObject (owner.doc);
						newObject.applianceKind = newApplianceKind;
						newObject.representation = image;
						newObject.repWidth = repSize.Width;
						newObject.repHeight = repSize.Height;
						newObject.setInitialScale ();
						newObjectSafeToDraw = true;
					}
				}
				// Each move places the preview, rebuilds its connection points and tests snapping
				// again, so the highlight and position follow the mouse.
				if (newObjectSafeToDraw) {
					newObject.placePoint = worldCamera.point3DBackFromPoint2D(new NP3D.Point2D(e.X, e.Y), 0.0f);
					newObject.calcOutlineAtCamera (worldCamera);
					newObject.objectIsComplete = true;
					newObject.createConnectionPoints();
					connWeveSnappedFrom = owner.hitConnection(newObject, out connWereSnappedTo);
					if (connWeveSnappedFrom != null) {
						NP3D.Point3D movement = new NP3D.Point3D (connWereSnappedTo.connection.x - connWeveSnappedFrom.connection.x,
							connWereSnappedTo.connection.y - connWeveSnappedFrom.connection.y, 0);
						newObject.moveBy(movement, worldCamera);
					}
					owner.Invalidate();
				}
			}
		}		// OnMouseMove

		public override void OnMouseUp (MouseEventArgs e)
		{
		}		// OnMouseUp

		public override void OnPaint (PaintEventArgs pe)
		{
			// Shows the preview and, when snapping, the highlighted point on the preview.
			if ((newObject != null) && newObjectSafeToDraw)
				newObject.drawMe(pe.Graphics, worldCamera, true, false);
			if (connWeveSnappedFrom != null) connWeveSnappedFrom.drawHighlighted(pe.Graphics, worldCamera, false);
		}		// OnPaint

		// Protected:
		
		protected Image ApplianceImageBasedOnKind (string kind, out Size repSize) {
			// Looks up the prototype for the kind and truncates its image size to whole pixels.
			TracApplianceObject proto = TracAvailableObjectLists.availableTracObjects.prototypeAppliance(kind);
			repSize = new Size ((int)proto.imageWidth, (int)proto.imageHeight);
			return proto.image;
		}
	}		// class DTDrawApplianceTool

	// ------------------------------------------------------------
	public class DTDrawPipeTool : AbstractDwgTool, TPDiaResult
	{
		// Data:
		TPDiaPipeLoad loadDialog;
		TPPipeObject newObject = null;
		/// <summary>
		/// Fixed when the tool is created: holding Shift then keeps the tool active for several
		/// pipes in a row.
		/// </summary>
		bool persistent;
		/// <summary>
		/// True once pipeComplete has computed ends that OnPaint can draw.
		/// </summary>
		bool newObjectSafeToDraw;
		/// <summary>
		/// True between choosing the start and finishing or abandoning the pipe.
		/// </summary>
		bool gotFirstPoint;

		/// <summary>
		/// Connection points at the pipe's start and end; null means that end is not attached.
		/// </summary>
		TPConnectionPoint firstConnectionPoint = null;
		TPConnectionPoint secondConnectionPoint = null;
		private TPConnectionPoint hcp;
		public TPConnectionPoint highlightedConnectionPoint {
			get { return hcp; }
			set {hcp = value; }
		}	// non-null if we select an available connection
		/// <summary>
		/// Recomputed on every mouse move; it blocks starting, ending or releasing on that point.
		/// </summary>
		bool highlightedConnectionIllegal = false;

		/// <summary>
		/// The last drawing mode, passed to pipeComplete on a second click.
		/// </summary>
		TPPipeObject.PipeDrawingTypes pdt = TPPipeObject.PipeDrawingTypes.PDTDirect;

		// Constructor:
		
		public DTDrawPipeTool (TPDrawingSurface theOwner) : base (theOwner)
		{
			persistent = false;
			if ((Control.ModifierKeys & Keys.Shift) != 0) persistent = true;
			newObjectSafeToDraw = false;
			gotFirstPoint = false;
		}


		// Public:
		
		public override DrawingToolType whatWeAre {
			get { return DrawingToolType.DTPipes; } 
		}
		
		public override bool showConnectionPoints {
			get { return true; } 
		}
		
		public override void resetTool () {
			// Does nothing when no pipe is in progress. An open load dialog is not closed here.
			if (gotFirstPoint || newObjectSafeToDraw) {
				newObject = null;
				firstConnectionPoint = secondConnectionPoint = null;
				highlightedConnectionIllegal = false;
				newObjectSafeToDraw = false;
				gotFirstPoint = false;
				owner.Invalidate();
			}
		}		// resetTool

		public override void OnMouseDown (MouseEventArgs e)
		{
			// The first press either beeps on an illegal point or sets the start.
			if (!gotFirstPoint) {
				if (highlightedConnectionIllegal) System.Media.SystemSounds.Beep.Play();
				else {
					setFirstPipePoint(new Point (e.X, e.Y));
				}
			} else {
				// This branch handles a second click after a short first press left the pipe
				// pending.
				if (highlightedConnectionIllegal) {
					// An illegal end beeps and abandons the pipe, as on a release.
					System.Media.SystemSounds.Beep.Play();
					resetTool ();
				} else if ((highlightedConnectionPoint != null) &&
				   (highlightedConnectionPoint.owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)) {
					MessageBox.Show ("You can not connect two pipes without a fitting.", Application.ProductName, MessageBoxButtons.OK);
					resetTool ();
				} else {
					// The ends must be final before the dialog copies the length and diameter from
					// the pipe.
					pipeComplete(e, pdt);
					loadDialog =new TPDiaPipeLoad ();
					loadDialog.owner = this;
					loadDialog.pipeIdentifier = newObject.pipeIdentifier;
					loadDialog.length = newObject.length;
					loadDialog.diameter = newObject.diameter;
					loadDialog.populatePulldowns();
					Point screenPoint = owner.PointToScreen(e.Location);
					screenPoint.Offset(-50, -50);
					loadDialog.Location = screenPoint;
					loadDialog.ShowDialog(owner);
				}
			}
		}		// OnMouseDown
		
		/// <summary>
		/// Fixes the pipe's start, snapping it onto a highlighted legal connection point. A
		/// pipe-to-pipe start is rejected and the tool returns to waiting.
		/// </summary>
		public void setFirstPipePoint (Point dropPoint) {
			gotFirstPoint = true;
			NP3D.Point3D pointHold = worldCamera.point3DBackFromPoint2D(new NP3D.Point2D(dropPoint.X, dropPoint.Y), 0.0f);
			if (highlightedConnectionPoint != null && !highlightedConnectionIllegal) {
				if (highlightedConnectionPoint.owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe) {
					MessageBox.Show ("You can not connect two pipes without a fitting.", Application.ProductName, MessageBoxButtons.OK);
					gotFirstPoint = false;
					return;
				}
				firstConnectionPoint = highlightedConnectionPoint;
				// The start takes the exact connection location rather than the clicked point.
				pointHold = highlightedConnectionPoint.connection;
			}
			newObject = new TPPipeObject (owner.doc);
			// Pre-filled with the identifier used last, which the dialog can change.
			newObject.pipeIdentifier = owner.doc.lastPipeIdentifier;
			newObject.startPoint = pointHold;
			owner.owner.setHelpText ("Drawing Pipes: Click the mouse where you want the pipe to end. Hold shift for direct line or cntl for orthogonal.");
		}		//setFirstPipePoint
		
		public void loadDialogCompletion (bool OKed) {
			if (OKed) {
				newObject.pipeIdentifier = loadDialog.pipeIdentifier;
				owner.doc.lastPipeIdentifier = loadDialog.pipeIdentifier;
				newObject.length = loadDialog.length;
				// A diameter of 0 from the dialog gives a default of 0.75 and marks the flow as
				// adjustable; any other value is fixed.
				if (loadDialog.diameter == 0) {
					newObject.diameter = 0.75f;
					newObject.flowAdjustable = true;
				} else {
					newObject.diameter = loadDialog.diameter;
					newObject.flowAdjustable = false;
				}
				loadDialog = null;
				PipeDrawCompletion();
			} else {
				loadDialog = null;
				resetTool();
			}
		}		// loadDialogCompletion

		private void PipeDrawCompletion () {
			newObject.serial = owner.doc.handoutSerial;
			TPPipeNamer pn = newObject.doc.pipeNamer;
			// Labels the pipe with the lowest free number from the document's namer.
			newObject.inventoryID = pn.labelForNumber(pn.lowestNumberAvailable);
			newObject.objectLabel = new TPLabel (newObject);
			Point initOffset = newObject.initialLabelOffset (); 
			newObject.objectLabel.offsetFromOwner = new NP3D.Point3D(initOffset.X*10, initOffset.Y*10, 0);
			newObject.objectLabel.visible = true;
			
			// Kept because newObject is cleared below but still has to be selected.
			TPPipeObject drawPipe = newObject;
			// Ordered start then end, matching the pipe's two ends; null entries stay unattached.
			TPConnectionPoint[] connections = new TPConnectionPoint[] {firstConnectionPoint, secondConnectionPoint};
			MainForm.actionManager.RecordAction(new NewTPObjectAction (newObject,
				owner, tracObjects, tracObjects.Count, connections));
			
			owner.owner.setMenuEnables();
			owner.clearSelection();
			drawPipe.selected = true;
			owner.owner.currentSelection(owner.selectedList);

			newObject = null;
			firstConnectionPoint = secondConnectionPoint = null;
			newObjectSafeToDraw = false;
			// Persistent mode goes back to waiting for a new start; otherwise control passes to
			// the select tool.
			if (persistent) {
				gotFirstPoint = false;
				owner.owner.setHelpText("Drawing Pipes: Click the mouse where you want the pipe to start. Hold shift for direct line or cntl for orthogonal.");
			} else owner.owner.flipToSelectTool();
			
			owner.Invalidate();
		}		// PipeDrawCompletion
		
		public override void OnMouseMove (MouseEventArgs e)
		{
			TPConnectionPoint newHcp = null; 
			TPBaseObject snapTo;
			if (owner.mouseOverDrawing) {
				// Connections are tested only while the mouse is over the drawing; otherwise the
				// highlight clears.
				newHcp = owner.hitConnection(new Point(e.X, e.Y), worldCamera, out snapTo); // no excludeees
			}
			// Reference comparison: the surface is redrawn only when the highlight moves to a
			// different point.
			bool changedHcp = !(newHcp == highlightedConnectionPoint);
			highlightedConnectionPoint = newHcp;
			if (highlightedConnectionPoint != null) {
				// A point is illegal if it is already linked, or if start and target are both
				// consumer or both supplier points. A consumer start over another consumer is
				// illegal.
				highlightedConnectionIllegal = ! (highlightedConnectionPoint.linkedTo == null);
				if (gotFirstPoint && (firstConnectionPoint != null)) {
					highlightedConnectionIllegal |= ((firstConnectionPoint.type == TPConnectionPoint.ConnectionTypes.CT_Consumer)
					                        && (highlightedConnectionPoint.type == TPConnectionPoint.ConnectionTypes.CT_Consumer));
					highlightedConnectionIllegal |= ((firstConnectionPoint.type == TPConnectionPoint.ConnectionTypes.CT_Supplier)
					                        && (highlightedConnectionPoint.type == TPConnectionPoint.ConnectionTypes.CT_Supplier));
				}
  			}
			else highlightedConnectionIllegal = false;
			if (changedHcp) 	owner.Invalidate();
			if (gotFirstPoint) {
				pdt = TPPipeObject.PipeDrawingTypes.PDTDirect;
				// No modifier gives indirect routing, Control (with or without Shift) gives
				// orthogonal, and Shift alone gives a direct line.
				if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) == 0) pdt = TPPipeObject.PipeDrawingTypes.PDTInDirect;
				else if ((Control.ModifierKeys & Keys.Control) != 0) pdt = TPPipeObject.PipeDrawingTypes.PDTOrthogonal;
				// The preview is rebuilt on every move once a start exists.
				pipeComplete(e, pdt);
				Point p2start = worldCamera.point2DFromPoint3D(newObject.startPoint).asPoint;
				Point here = new Point (e.X, e.Y);
				int xoffset = Math.Abs(here.X - p2start.X);
				int yoffset = Math.Abs(here.Y - p2start.Y);
				// Once the mouse is more than 7 pixels from the start in x or y with the left
				// button held, the press is treated as a drag, and the help text asks for a
				// release.
				if (((xoffset > MOUSE_UP_HYSTERESIS) || (yoffset > MOUSE_UP_HYSTERESIS))
						&& e.Button == MouseButtons.Left)
					owner.owner.setHelpText ("Drawing Pipes: Release the mouse where you want the pipe to end. Hold shift for direct line or cntl for orthogonal.");
				owner.Invalidate();
			} 	// drop through and do the usual drawing
		}		// OnMouseMove

		public override void OnMouseUp (MouseEventArgs e)
		{
			// Releasing over an illegal point abandons the pipe.
			if (highlightedConnectionIllegal) {
				System.Media.SystemSounds.Beep.Play();
				resetTool ();
			} else  if (gotFirstPoint) {
				Point p2start = worldCamera.point2DFromPoint3D(newObject.startPoint).asPoint;
				Point here = new Point (e.X, e.Y);
				int threshold = MOUSE_UP_HYSTERESIS;
				int xoffset = Math.Abs(here.X - p2start.X);
				int yoffset = Math.Abs(here.Y - p2start.Y);
				
				// A release within the threshold, for example 3 and 5 pixels off, counts as a
				// click and leaves the pipe pending for a second click. Farther away, it ends the
				// drag.
				if ((xoffset > threshold) || (yoffset > threshold)) {
					pdt = TPPipeObject.PipeDrawingTypes.PDTDirect;
					if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) == 0) pdt = TPPipeObject.PipeDrawingTypes.PDTInDirect;
					else if ((Control.ModifierKeys & Keys.Control) != 0) pdt = TPPipeObject.PipeDrawingTypes.PDTOrthogonal;
					if ((highlightedConnectionPoint != null) &&
					    (highlightedConnectionPoint.owner.objectType == TPBaseObject.EvteDexTypes.TPT_Pipe)) {
						MessageBox.Show ("You can not connect two pipes without a fitting.", Application.ProductName, MessageBoxButtons.OK);
						resetTool ();
						return;
					}
 					pipeComplete(e, pdt);
					loadDialog =new TPDiaPipeLoad ();
					loadDialog.owner = this;
					loadDialog.pipeIdentifier = newObject.pipeIdentifier;
					loadDialog.length = newObject.length;
					loadDialog.diameter = newObject.diameter;
					loadDialog.populatePulldowns();
					Point screenPoint = owner.PointToScreen(e.Location);
					screenPoint.Offset(-50, -50);
					loadDialog.Location = screenPoint;
					loadDialog.ShowDialog(owner);
				} // else we don't do a dialog or anything at all
			}	// end of 2nd mouse click
		}		// OnMouseUp

		public override void OnPaint (PaintEventArgs pe)
		{
			if ((newObject != null) && newObjectSafeToDraw)
				newObject.drawMe(pe.Graphics, worldCamera, true, false);
			if (highlightedConnectionPoint != null)
				highlightedConnectionPoint.drawHighlighted(pe.Graphics, worldCamera, highlightedConnectionIllegal);
		}		// OnPaint
		
		// Private:
		
		private void pipeComplete (MouseEventArgs e, TPPipeObject.PipeDrawingTypes pipeMode) {
			// We assume we've been called at somebody's mouse move or mouse up.
			// The drawing to screen dialog system conspires to make sure there won't be any dialogs showing
			// and this will all just work ...
			NP3D.Point2D mouseLocPoint = new NP3D.Point2D(e.X, e.Y);
			// The pipe's current start, projected to the screen.
			NP3D.Point2D oldEndPoint = worldCamera.point2DFromPoint3D(newObject.startPoint);
			secondConnectionPoint = highlightedConnectionPoint;
			// A highlighted connection replaces the mouse position as the end.
			if (highlightedConnectionPoint != null) mouseLocPoint = worldCamera.point2DFromPoint3D(highlightedConnectionPoint.connection);
				newObject.pipeDrawingType = pipeMode;
			newObject.newEndsFromPoints(oldEndPoint, mouseLocPoint, 
				worldCamera);
			// Direct and indirect pipes pin their ends exactly onto attached connection points.
			// Orthogonal pipes keep the ends newEndsFromPoints computed.
			if (newObject.pipeDrawingType != TPPipeObject.PipeDrawingTypes.PDTOrthogonal) {
				if (firstConnectionPoint != null) newObject.startPoint = firstConnectionPoint.connection;
				if (secondConnectionPoint != null)
					newObject.endPoint = secondConnectionPoint.connection;
			}
			newObjectSafeToDraw = true;
		}		// pipeComplete
		
	}		// class DTDrawPipeTool
}
