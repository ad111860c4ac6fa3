using System;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// Represents an command exception event args.
	/// </summary>
	public class CommandExceptionEventArgs : EventArgs {
		private ViewModel viewModel;
		private ViewModelCommandException exception;
		
		/// <summary>
		/// Both arguments are required, so handlers may read ViewModel and Exception without null
		/// checks.
		/// </summary>
		internal CommandExceptionEventArgs(ViewModel viewModel, ViewModelCommandException exception) {
			if (viewModel == null) {
				throw Error.ArgumentNull("viewModel");
			}
			if (exception == null) {
				throw Error.ArgumentNull("exception");
			}
			this.viewModel = viewModel;
			this.exception = exception;
		}

		/// <summary>
		/// Gets ViewModel object which is owner of the command.
		/// </summary>
		public ViewModel ViewModel {
			get { return viewModel; }
		}
		/// <summary>
		/// Gets a caught exception.
		/// </summary>
		public ViewModelCommandException Exception {
			get { return exception; }
		}
	}
}
