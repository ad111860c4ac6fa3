/*
 * Exposes a view model as a WPF ICommand whose CanExecute and Execute are routed, by AsyncMode, to
 * one of three named commands on the ViewModel base. NotSet and Sync both use MainCommand, Async
 * uses MainCommandAsync, and AsyncApplicationBusy uses MainCommandApplicationBusy. The overridable
 * CanExecute and Execute methods are marked for all three names, so subclasses override just these
 * two. By default every call is allowed and does nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Reflection.Emit;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// Implements a <see cref="ICommand"/> with support of asynchronous.
	/// </summary>
	public class CommandViewModel : ViewModel, ICommand {
		/// <summary>
		/// Represents name of main purpose sync command.
		/// </summary>
		public const string MainCommandName = "MainCommand";

		/// <summary>
		/// Represents name of main purpose async command.
		/// </summary>
		public const string AsyncMainCommandName = "MainCommandAsync";

		/// <summary>
		/// Represents name of main purpose async application busy command.
		/// </summary>
		public const string AsyncApplicationBusyMainCommandName = "MainCommandApplicationBusy";

		private AsyncMode asyncMode;

		/// <inheritdoc/>
		public CommandViewModel() {
			this.asyncMode = AsyncMode.NotSet;
		}

		/// <summary>
		/// Gets or sets <see cref="AsyncMode"/> property.
		/// </summary>
		public virtual AsyncMode AsyncMode {
			get { return asyncMode; }
			set {
				if (asyncMode == value) {
					return;
				}
				asyncMode = value;
				OnPropertyChanged(() => AsyncMode);
				// Forces WPF to ask CanExecute again, since the mode decides which named command
				// answers it.
				CommandManager.InvalidateRequerySuggested();
			}
		}

		#region ICommand Members

		bool ICommand.CanExecute(object parameter) {
			switch (asyncMode) {
			case AsyncMode.NotSet :
			case AsyncMode.Sync : return this.CanExecute(MainCommandName, parameter);
			case AsyncMode.Async : return this.CanExecute(AsyncMainCommandName, parameter);
			case AsyncMode.AsyncApplicationBusy : return this.CanExecute(AsyncApplicationBusyMainCommandName, parameter);
			// A mode outside the four named values disables the command; Execute has no case for
			// such a value and does nothing.
			default : return false;
			}
		}

		/// <inheritdoc/>
		public event EventHandler CanExecuteChanged {
			// Handlers join CommandManager.RequerySuggested, so CanExecuteChanged fires on WPF's
			// global requery, such as the one raised when AsyncMode changes.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		void ICommand.Execute(object parameter) {
			switch (asyncMode) {
			case AsyncMode.NotSet :
			case AsyncMode.Sync : this.Execute(MainCommandName, parameter); return;
			case AsyncMode.Async : this.Execute(AsyncMainCommandName, parameter); return;
			case AsyncMode.AsyncApplicationBusy : this.Execute(AsyncApplicationBusyMainCommandName, parameter); return;
			}
		}
		#endregion

		#region Command

		/// <inheritdoc/>
		[CanExecute(CommandName = MainCommandName)]
		[CanExecute(CommandName = AsyncMainCommandName)]
		[CanExecute(CommandName = AsyncApplicationBusyMainCommandName)]
		protected virtual bool CanExecute(object parameter, CommandQueryContext context) {
			// True for all three names, so the command stays enabled unless a subclass overrides
			// this.
			return true;
		}

		/// <inheritdoc/>
		[Execute(CommandName = AsyncMainCommandName)]
		[Execute(CommandName = AsyncApplicationBusyMainCommandName)]
		[Execute(CommandName = MainCommandName)]
		protected virtual void Execute(object parameter, CommandContext context) {

		}
		#endregion
	}
}
