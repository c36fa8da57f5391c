/*
 * Undoable edits to the drawing, each an AbstractAction whose ExecuteCore applies the change and
 * whose UnExecuteCore reverses it. Each action keeps what undo needs. Some capture it in the
 * constructor and some while executing. It then changes the document's object list,
 * connection-point links, pipe fields or label visibility. Finally it has the surface recompute
 * outlines or sizing and repaint. Every execute adds one to the owning form's changeCnt and every
 * undo subtracts one, so the title's unsaved marker follows the undo history.
 */
using System.Collections.Generic;

using GuiLabs.Undo;

namespace PrisaBex
{
    /// <summary>
    /// Inserts a new object into the drawing and links its connection points to the existing
    /// points given at the same index; undo unlinks and removes it.
    /// </summary>
    class NewTPObjectAction : AbstractAction
    {
        TPBaseObject newObject;
        TPDrawingSurface surface;
        List<TPBaseObject> list;
        int index;
        /// <summary>
        /// connections[i] is the existing point to join to the new object's connectionPoints[i],
        /// and a null entry leaves that point free. A null array links nothing. The array may be
        /// shorter than connectionPoints but not longer.
        /// </summary>
        TPConnectionPoint[] connections;

        public NewTPObjectAction(TPBaseObject obj, TPDrawingSurface surface, List<TPBaseObject> list, int index, TPConnectionPoint[] connections)
        {
            newObject = obj;
            this.surface = surface;
            this.list = list;
            this.index = index;
            this.connections = connections;
        }

        protected override void ExecuteCore()
        {
            // Undo removes the object by reference, so the stored index only matters here.
            list.Insert(index, newObject);
            if (connections != null)
                for (int i = 0; i < connections.Length; i++)
                    if (connections[i] != null)
                    {
                        // Both ends are set so the link is symmetric; undo clears both ends the
                        // same way.
                        newObject.connectionPoints[i].linkedTo = connections[i];
                        connections[i].linkedTo = newObject.connectionPoints[i];
                    }
            // Only pipe-run objects make the document's sizing stale; other objects leave the
            // sizing results alone.
            if (newObject.pipeRunObject)
                surface.doc.invalidateSizing();
            // The outline is computed for the current camera so the new object has one before the
            // repaint.
            newObject.calcOutlineAtCamera(surface.worldCamera);
            surface.Invalidate();
            surface.owner.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            if (connections != null)
                for (int i = 0; i < connections.Length; i++)
                    if (connections[i] != null)
                    {
                        // Links are cleared before removal, so no point left in the drawing stays
                        // linked to the removed object.
                        newObject.connectionPoints[i].linkedTo = null;
                        connections[i].linkedTo = null;
                    }
            list.Remove(newObject);
            // Cleared so a removed object does not come back selected on redo.
            newObject.selected = false;
            if (newObject.pipeRunObject)
                surface.doc.invalidateSizing();
            surface.Invalidate();
            surface.owner.changeCnt--;
        }
    }

    /// <summary>
    /// Gives a pipe a fixed standard size, or makes it calculated again when the size is 0.
    /// </summary>
    class PipeResizeAction : AbstractAction
    {
        MainForm myForm;
        TPPipeObject pipe;
        /// <summary>
        /// 0 means the pipe goes back to a calculated size; any other value is a fixed diameter.
        /// </summary>
        float newSize;
        float oldDiameter;
        bool oldFlowAdjustable;

        public PipeResizeAction(MainForm form, TPPipeObject pipe, float newSize)
        {
            myForm = form;
            this.pipe = pipe;
            this.newSize = newSize;
            // The old values are taken when the action is built, not when it executes, so undo
            // returns the pipe to its state at that moment.
            oldDiameter = pipe.diameter;
            oldFlowAdjustable = pipe.flowAdjustable;
        }

        protected override void ExecuteCore()
        {
            // With 0 only flowAdjustable changes; the diameter keeps its current value.
            if (newSize == 0)
                pipe.flowAdjustable = true;
            else
            {
                pipe.diameter = newSize;
                pipe.flowAdjustable = false;
            }
            refresh();
            myForm.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            pipe.diameter = oldDiameter;
            pipe.flowAdjustable = oldFlowAdjustable;
            refresh();
            myForm.changeCnt--;
        }

        void refresh()
        {
            // Any resize makes the document's sizing stale, and every outline is recomputed, not
            // only this pipe's.
            myForm.ourHappyControl.doc.invalidateSizing();
            myForm.ourHappyControl.recalculateAllOutlines();
            myForm.ourHappyControl.Invalidate();
        }
    }

    /// <summary>
    /// Deletes each object of the list, or only hides its label when the label alone was
    /// picked. Deleted objects are unlinked from their neighbours; undo puts them back in place
    /// and relinks them.
    /// </summary>
    class DwgObjectDeleteAction : AbstractAction
    {
        MainForm myForm;
        List<TPBaseObject> deleteList;
        /// <summary>
        /// Parallel to deleteList, as are indexes and partners; those two are filled by
        /// ExecuteCore.
        /// </summary>
        List<bool> labelOnly = new List<bool>();
        int[] indexes;
        TPConnectionPoint[][] partners;

        public DwgObjectDeleteAction(MainForm form, List<TPBaseObject> deleteList)
        {
            myForm = form;
            // A copy, so later changes to the caller's list, such as the selection, do not change
            // what this action deletes or restores.
            this.deleteList = new List<TPBaseObject>(deleteList);
            foreach (TPBaseObject obj in deleteList)
                labelOnly.Add(obj.labelSelected && !obj.selected && obj.objectLabel != null);
            indexes = new int[deleteList.Count];
            partners = new TPConnectionPoint[deleteList.Count][];
        }

        protected override void ExecuteCore()
        {
            List<TPBaseObject> list = myForm.ourHappyControl.doc.tracObjects;
            for (int i = 0; i < deleteList.Count; i++)
            {
                TPBaseObject obj = deleteList[i];
                obj.labelSelected = false;
                if (labelOnly[i])
                {
                    obj.objectLabel.visible = false;
                    continue;
                }
                obj.selected = false;
                // partners[i][j] remembers what connectionPoints[j] was linked to, or null; undo
                // relinks from it.
                partners[i] = new TPConnectionPoint[obj.connectionPoints.Count];
                for (int j = 0; j < obj.connectionPoints.Count; j++)
                {
                    TPConnectionPoint cp = obj.connectionPoints[j];
                    partners[i][j] = cp.linkedTo;
                    if (cp.linkedTo != null)
                    {
                        // Both sides are cleared so the neighbour no longer points at the deleted
                        // object.
                        cp.linkedTo.linkedTo = null;
                        cp.linkedTo = null;
                    }
                }
                // The position is read just before removal, after earlier entries of deleteList
                // are gone, so each index is relative to the list as it stood at that step.
                // Label-only entries leave their index unused.
                indexes[i] = list.IndexOf(obj);
                list.Remove(obj);
            }
            refresh();
            myForm.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            List<TPBaseObject> list = myForm.ourHappyControl.doc.tracObjects;
            // Reverse order undoes the removals one at a time. Example: list [A,B,C] with
            // deleteList [A,C] stores A at 0 and C at 1, which leaves [B]. Restoring C at 1 gives
            // [B,C], and then A at 0 gives [A,B,C].
            for (int i = deleteList.Count - 1; i >= 0; i--)
            {
                TPBaseObject obj = deleteList[i];
                if (labelOnly[i])
                {
                    obj.objectLabel.visible = true;
                    continue;
                }
                list.Insert(indexes[i], obj);
                for (int j = 0; j < obj.connectionPoints.Count; j++)
                    if (partners[i][j] != null)
                    {
                        obj.connectionPoints[j].linkedTo = partners[i][j];
                        partners[i][j].linkedTo = obj.connectionPoints[j];
                    }
            }
            refresh();
            myForm.changeCnt--;
        }

        void refresh()
        {
            myForm.ourHappyControl.doc.invalidateSizing();
            myForm.ourHappyControl.recalculateAllOutlines();
            // Passes the surface's current selection to the form so the properties panel and menu
            // enables follow it.
            myForm.currentSelection(myForm.ourHappyControl.selectedList);
            myForm.ourHappyControl.Invalidate();
        }
    }

    /// <summary>
    /// Shows a hidden object label or hides a shown one.
    /// </summary>
    class LabelVisibilityUpdateAction : AbstractAction
    {
        TPDrawingSurface surface;
        TPBaseObject obj;

        public LabelVisibilityUpdateAction(TPDrawingSurface surface, TPBaseObject obj)
        {
            this.surface = surface;
            this.obj = obj;
        }

        protected override void ExecuteCore()
        {
            toggle();
            surface.owner.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            toggle();
            surface.owner.changeCnt--;
        }

        /// <summary>
        /// Execute and undo both flip the flag, so undo restores the earlier state only if nothing
        /// changed it in between. objectLabel must not be null.
        /// </summary>
        void toggle()
        {
            obj.objectLabel.visible = !obj.objectLabel.visible;
            // The owning object's outline is recomputed, not the label's alone.
            obj.calcOutlineAtCamera(surface.worldCamera);
            surface.Invalidate();
        }
    }

    /// <summary>
    /// Puts an edited copy of a text label in the drawing in place of the original; undo puts
    /// the original back.
    /// </summary>
    class DwgLabelUpdateAction : AbstractAction
    {
        MainForm myForm;
        TPDwgLabel original;
        /// <summary>
        /// A separate object, not the original changed in place; both are held so undo and redo can
        /// swap them.
        /// </summary>
        TPDwgLabel edited;

        public DwgLabelUpdateAction(MainForm form, TPDwgLabel original, TPDwgLabel edited)
        {
            myForm = form;
            this.original = original;
            this.edited = edited;
        }

        protected override void ExecuteCore()
        {
            swap(original, edited);
            myForm.changeCnt++;
        }

        protected override void UnExecuteCore()
        {
            swap(edited, original);
            myForm.changeCnt--;
        }

        void swap(TPDwgLabel from, TPDwgLabel to)
        {
            List<TPBaseObject> list = myForm.ourHappyControl.doc.tracObjects;
            // The replacement takes the same list position, so drawing order is kept. from must be
            // in the list, since an index of -1 makes the indexer throw.
            list[list.IndexOf(from)] = to;
            to.calcOutlineAtCamera(myForm.ourHappyControl.worldCamera);
            myForm.currentSelection(myForm.ourHappyControl.selectedList);
            myForm.ourHappyControl.Invalidate();
        }
    }
}
