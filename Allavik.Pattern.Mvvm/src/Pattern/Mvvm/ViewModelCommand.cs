using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// 뷰 모델의 이름 있는 명령을 표현합니다. <see cref="AsyncMode"/>에 따라 동기 또는 비동기로 실행합니다.
	/// </summary>
	public class ViewModelCommand : ViewModelProperty, ICommand {
		#region Field

		readonly Action<object, CommandContext> execute;
		readonly Func<object, CommandQueryContext, bool> canExecute;
		readonly AsyncMode asyncMode;
		readonly object syncRoot = new object();
		long executionId;
		long commandQueryId;
		int runningCount;

		#endregion

		#region Constructor

		/// <summary>
		///     <see cref="ViewModelCommand" /> 클래스의 새 인스턴스를 초기화하고 뷰 모델의 속성으로 등록합니다.
		/// </summary>
		/// <param name="viewModel">명령을 소유하는 뷰 모델입니다.</param>
		/// <param name="name">명령 이름입니다.</param>
		/// <param name="execute">실행할 대리자입니다. <c>null</c>이면 아무것도 하지 않습니다.</param>
		/// <param name="canExecute">실행 가능 여부를 묻는 대리자입니다. <c>null</c>이면 항상 실행할 수 있습니다.</param>
		/// <param name="asyncMode">실행 방식입니다.</param>
		public ViewModelCommand(ViewModel viewModel, string name, Action<object, CommandContext> execute, Func<object, CommandQueryContext, bool> canExecute, AsyncMode asyncMode)
			: base(viewModel, name, null) {
			this.execute = execute;
			this.canExecute = canExecute;
			this.asyncMode = asyncMode;
		}

		#endregion

		#region Method

		/// <summary>
		/// 뷰 모델 형식에 선언된 명령을 만들어 뷰 모델에 연결합니다.
		/// </summary>
		/// <param name="viewModel">명령을 연결할 뷰 모델입니다.</param>
		internal static void BindCommands(ViewModel viewModel) {
			if (viewModel == null) throw Error.ArgumentNull("viewModel");
			CommandBindingTemplate.FromType(viewModel.GetType()).ApplyTo(viewModel);
		}

		/// <summary>
		/// 진행 중인 비동기 실행이 모두 끝날 때까지 기다립니다.
		/// </summary>
		public void Wait() {
			lock (syncRoot) {
				while (runningCount > 0) {
					System.Threading.Monitor.Wait(syncRoot);
				}
			}
		}

		void Run(object parameter, CommandContext context) {
			try {
				if (execute != null) {
					execute(parameter, context);
				}
			}
			catch (Exception e) {
				// The failure is reported to the view model's command exception event, not
				// rethrown to the caller or to the thread pool.
				ViewModel.OnCommandException(new CommandExceptionEventArgs(ViewModel, new ViewModelCommandException(context, parameter, e)));
			}
		}

		void RunAsync(object parameter, CommandContext context, IDisposable busyRequest) {
			lock (syncRoot) {
				runningCount++;
			}
			Task.Factory.StartNew(() => {
				try {
					using (busyRequest) {
						Run(parameter, context);
					}
				}
				finally {
					lock (syncRoot) {
						runningCount--;
						System.Threading.Monitor.PulseAll(syncRoot);
					}
				}
			});
		}

		#endregion

		#region Property

		/// <summary>
		/// 명령의 실행 방식을 가져옵니다.
		/// </summary>
		public AsyncMode AsyncMode {
			get { return asyncMode; }
		}

		#endregion

		#region ICommand Members

		/// <inheritdoc/>
		public bool CanExecute(object parameter) {
			var context = new CommandQueryContext(this, Interlocked.Increment(ref commandQueryId));
			try {
				return canExecute == null || canExecute(parameter, context);
			}
			catch (Exception e) {
				// A failing query is reported and the command counts as not executable.
				ViewModel.OnCommandQueryException(new CommandQueryExceptionEventArgs(ViewModel, new ViewModelCommandQueryException(context, parameter, e)));
				return false;
			}
		}

		/// <inheritdoc/>
		public event EventHandler CanExecuteChanged {
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		/// <inheritdoc/>
		public void Execute(object parameter) {
			var context = new CommandContext(this, Interlocked.Increment(ref executionId));
			switch (asyncMode) {
			case AsyncMode.Async:
				RunAsync(parameter, context, null);
				break;
			case AsyncMode.AsyncApplicationBusy:
				// The busy indicator is requested before the work starts and released when it ends.
				var busyIndicator = ApplicationServiceManager.Get<IBusyIndicator>();
				RunAsync(parameter, context, busyIndicator == null ? null : busyIndicator.Request());
				break;
			default:
				// NotSet and Sync run on the view model's thread.
				ViewModel.DispatchIfNeed(() => Run(parameter, context));
				break;
			}
		}

		#endregion

		#region PropertyDescriptor Members

		/// <inheritdoc/>
		public override bool CanResetValue(object component) {
			return false;
		}

		/// <inheritdoc/>
		public override object GetValue(object component) {
			return this;
		}

		/// <inheritdoc/>
		public override bool IsReadOnly {
			get { return true; }
		}

		/// <inheritdoc/>
		public override Type PropertyType {
			get { return typeof(ICommand); }
		}

		/// <inheritdoc/>
		public override void ResetValue(object component) {
			throw Error.NotSupported();
		}

		/// <inheritdoc/>
		public override void SetValue(object component, object value) {
			throw Error.PropertyReadOnly(Name);
		}

		/// <inheritdoc/>
		public override bool ShouldSerializeValue(object component) {
			return false;
		}

		#endregion
	}
}
