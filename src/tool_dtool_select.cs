using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NP3D;

namespace PrisaBex
{
	// ------------------------------------------------------------
	/// <summary>
	/// The tool the others return to. A click selects the topmost object (or its label) under
	/// the mouse, Shift adds to the selection; dragging moves the selection, dragging a selected
	/// report's corner handle rescales it, and dragging on empty space draws a rubber band that
	/// selects what it touches. Moves are not recorded for undo.
	/// </summary>
	public class DTSelectTool : AbstractDwgTool
	{
		enum DragKind { DK_None, DK_Move, DK_Handle, DK_Band }

		DragKind dragging = DragKind.DK_None;
		Point downPoint;
		Point lastPoint;
		TPBaseObject handleOwner;
		HitPoints handle;
		Rectangle band;

		public DTSelectTool (TPDrawingSurface theOwner) : base (theOwner)
		{
		}

		public override DrawingToolType whatWeAre {
			get { return DrawingToolType.DTSelect; }
		}

		public override bool showConnectionPoints {
			get { return false; }
		}

		public override void resetTool ()
		{
			dragging = DragKind.DK_None;
		}		// resetTool

		public override void OnMouseDown (MouseEventArgs e)
		{
			downPoint = lastPoint = e.Location;
			TPConnectionPoint hitConn;
			// A corner handle of a selected report wins over everything under it.
			foreach (TPBaseObject obj in owner.selectedList) {
				HitPoints hp = obj.onObject (e.Location, worldCamera, out hitConn);
				if (hp >= HitPoints.HP_TopLeft) {
					handleOwner = obj;
					handle = hp;
					dragging = DragKind.DK_Handle;
					return;
				}
			}
			bool adding = (Control.ModifierKeys & Keys.Shift) != 0;
			foreach (TPBaseObject obj in owner.HitList ()) {
				HitPoints hp = obj.onObject (e.Location, worldCamera, out hitConn);
				if (hp == HitPoints.HP_None)
					continue;
				bool wasSelected = (hp == HitPoints.HP_Label) ? obj.labelSelected : obj.selected;
				if (!wasSelected) {
					if (!adding)
						owner.clearSelection ();
					if (hp == HitPoints.HP_Label)
						obj.labelSelected = true;
					else
						obj.selected = true;
				}
				// A report placed by its tool is selected without handles; a click shows them.
				if (hp != HitPoints.HP_Label)
					obj.showResizeHandles = true;
				dragging = DragKind.DK_Move;
				selectionChanged ();
				return;
			}
			if (!adding)
				owner.clearSelection ();
			band = new Rectangle (e.Location, new Size (0, 0));
			dragging = DragKind.DK_Band;
			selectionChanged ();
		}		// OnMouseDown

		public override void OnMouseMove (MouseEventArgs e)
		{
			Point3D offset = new Point3D ((e.X - lastPoint.X) / worldCamera.zoom, (e.Y - lastPoint.Y) / worldCamera.zoom, 0);
			switch (dragging) {
			case DragKind.DK_Move:
				foreach (TPBaseObject obj in owner.selectedList)
					obj.moveBy (offset, worldCamera);
				break;
			case DragKind.DK_Handle:
				handleOwner.MoveHandleBy (handle, e.Location, offset, worldCamera);
				break;
			case DragKind.DK_Band:
				band = Rectangle.FromLTRB (System.Math.Min (downPoint.X, e.X), System.Math.Min (downPoint.Y, e.Y),
					System.Math.Max (downPoint.X, e.X), System.Math.Max (downPoint.Y, e.Y));
				break;
			default:
				return;
			}
			lastPoint = e.Location;
			owner.Invalidate ();
		}		// OnMouseMove

		public override void OnMouseUp (MouseEventArgs e)
		{
			if (dragging == DragKind.DK_Band) {
				foreach (TPBaseObject obj in tracObjects)
					if (obj.intersect (band, worldCamera)) {
						obj.selected = true;
						obj.showResizeHandles = true;
						obj.installInDwg (true);
					}
				selectionChanged ();
			}
			dragging = DragKind.DK_None;
			owner.Invalidate ();
		}		// OnMouseUp

		public override void OnPaint (PaintEventArgs pe)
		{
			if (dragging == DragKind.DK_Band) {
				Pen bandPen = new Pen (doc.highLightColor);
				bandPen.DashStyle = DashStyle.Dash;
				pe.Graphics.DrawRectangle (bandPen, band);
			}
		}		// OnPaint

		void selectionChanged ()
		{
			owner.owner.currentSelection (owner.selectedList);
			owner.Invalidate ();
		}
	}		// class DTSelectTool
}
