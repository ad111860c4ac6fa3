using System;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	///     명령 질의 실행에 대한 예외 관련 정보를 제공합니다.
	/// </summary>
	public class CommandQueryExceptionEventArgs : EventArgs {
		#region Field

		ViewModel viewModel;
		ViewModelCommandQueryException exception;

		#endregion

		#region Constructor

		internal CommandQueryExceptionEventArgs(ViewModel viewModel, ViewModelCommandQueryException exception) {
			// Both arguments are required, so handlers can read ViewModel and Exception without a
			// null check.
			if(viewModel == null) throw Error.ArgumentNull("viewModel");
			if(exception == null) throw Error.ArgumentNull("exception");
			this.viewModel = viewModel;
			this.exception = exception;
		}

		#endregion

		#region Property

		/// <summary>
		///     예외가 발생한 범위에 대한 뷰모델을 가져옵니다.
		/// </summary>
		/// <value>
		///     <see cref="ViewModel" />
		/// </value>
		public ViewModel ViewModel {
			get { return viewModel; }
		}

		/// <summary>
		///     예외을 가져옵니다.
		/// </summary>
		/// <value>
		///     <see cref="ViewModelCommandQueryException" />
		/// </value>
		public ViewModelCommandQueryException Exception {
			get { return exception; }
		}

		#endregion
	}
}
