// Replaces the part of the GuiLabs.Undo library that the project does not hold: the history of
// recorded actions. RecordAction executes the action and records it; a new record drops the
// actions that were undone.
using System.Collections.Generic;

namespace GuiLabs.Undo
{
    public class ActionManager
    {
        List<AbstractAction> done = new List<AbstractAction>();
        List<AbstractAction> undone = new List<AbstractAction>();

        public void RecordAction(AbstractAction action)
        {
            action.Execute();
            done.Add(action);
            undone.Clear();
        }

        public bool CanUndo
        {
            get { return done.Count > 0; }
        }

        public bool CanRedo
        {
            get { return undone.Count > 0; }
        }

        public void Undo()
        {
            if (!CanUndo)
                return;
            AbstractAction action = done[done.Count - 1];
            done.RemoveAt(done.Count - 1);
            action.UnExecute();
            undone.Add(action);
        }

        public void Redo()
        {
            if (!CanRedo)
                return;
            AbstractAction action = undone[undone.Count - 1];
            undone.RemoveAt(undone.Count - 1);
            action.Execute();
            done.Add(action);
        }

        /// <summary>
        /// Forgets every action, for a document that was replaced.
        /// </summary>
        public void Clear()
        {
            done.Clear();
            undone.Clear();
        }
    }
}
