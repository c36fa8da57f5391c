/*
 * Turns a pair of delegates into an undoable action: ExecuteCore and UnExecuteCore each run
 * whichever delegate is currently set, and a null delegate makes that step do nothing.
 */
using System;

namespace GuiLabs.Undo
{	
	/// <summary>
	/// Calls given methods on Execute and UnExecute.
	/// </summary>
	public class CallMethodAction: AbstractAction
	{
		/// <summary>
		/// Either argument may be null.
		/// </summary>
		public CallMethodAction( Action execute, Action unexecute )
		{
			ExecuteDelegate = execute;
			UnexecuteDelegate = unexecute;
		}
		
		private Action _ExecuteDelegate;
		public Action ExecuteDelegate
		{
			get
			{
				return _ExecuteDelegate;
			}
			set
			{
				_ExecuteDelegate = value;
			}
		}
		
		private Action _UnexecuteDelegate;
		public Action UnexecuteDelegate
		{
			get
			{
				return _UnexecuteDelegate;
			}
			set
			{
				_UnexecuteDelegate = value;
			}
		}
		
		protected override void ExecuteCore()
		{
			// The property is read at call time, so a delegate assigned after construction is the
			// one that runs.
			if ( ExecuteDelegate != null )
			{
				ExecuteDelegate();
			}
		}
		
		protected override void UnExecuteCore()
		{
			if ( UnexecuteDelegate != null )
			{
				UnexecuteDelegate();
			}
		}
	}
}
