// Replaces the part of the GuiLabs.Undo library that the project does not hold: the base class
// of every undoable action. Execute and UnExecute hand on to the derived class.
namespace GuiLabs.Undo
{
    public abstract class AbstractAction
    {
        public void Execute()
        {
            ExecuteCore();
        }

        public void UnExecute()
        {
            UnExecuteCore();
        }

        protected abstract void ExecuteCore();
        protected abstract void UnExecuteCore();
    }
}
