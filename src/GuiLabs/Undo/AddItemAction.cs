using System;
using System.Windows.Forms;


namespace GuiLabs.Undo
{
    /// <summary>
    /// Action to insert an item into some sort of list
    /// and to remove it.
    /// </summary>
    public class AddItemAction<T> : AbstractAction
    {
        /// <summary>
        /// The method that should be called for adding an action.
        /// </summary>
        private Action<T> _Adder;
        public Action<T> Adder
        {
            get { return _Adder; }
            set { _Adder = value; }
        }

        /// <summary>
        /// The method that should be called for removing an action
        /// </summary>
        private Action<T> _Remover;
        public Action<T> Remover
        {
            get { return _Remover; }
            set { _Remover = value; }
        }


        /// <summary>
        /// The item being added.
        /// </summary>
        private T _Item;
        public T Item
        {
            get { return _Item; }
            set { _Item = value; }
        }

        /// <summary>
        /// ExecuteCore adds and UnExecuteCore removes the same stored item, so Remover must undo
        /// exactly what Adder did. Both delegates must be set, or calling them throws a
        /// NullReferenceException.
        /// </summary>
        public AddItemAction(Action<T> adder, Action<T> remover, 
            T item)
        {
            this.Adder = adder;
            this.Remover = remover;
            this.Item = item;
        }

        protected override void ExecuteCore()
        {
            Adder(Item);
        }

        protected override void UnExecuteCore()
        {
            Remover(Item);
        }
    }
}
