namespace Allavik.ELibrary.ViewModels
{
    using System;
    using System.Windows.Input;
    using Allavik.Pattern.Mvvm;

    /// <summary>
    /// View와 매핑될 ProgressView의 ViewModel
    /// </summary>
    public class ProgressViewModel : ViewModel, IProgressMonitor, IProgress
    {
        /// <summary>
        /// Cancel 커맨드 이름.
        /// </summary>
        public const string CancelCommandName = "Cancel";

        /// <summary>
        /// 작업 취소를 알리기 위한 CancellationTokenSource.
        /// </summary>
        private System.Threading.CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// 진행 표시줄 이름.
        /// </summary>
        private object header;

        /// <summary>
        /// 진행 됨을 나타내는 객체.
        /// </summary>
        private object progress;

        /// <summary>
        /// ProgressViewModel 클래스의 초기화.
        /// </summary>
        public ProgressViewModel()
        {
            // One source serves the whole instance. Once cancelled it stays cancelled, so Cancel
            // cannot run again and the token keeps reporting cancellation.
            this.cancellationTokenSource = new System.Threading.CancellationTokenSource();
            this.header = string.Empty;
            this.progress = null;
        }

        /// <summary>
        /// 진행 표시줄 이름.
        /// </summary>
        public virtual object Header
        {
            get
            {
                return this.header;
            }

            set
            {
                // This compares object references, so equal strings held as different instances
                // still raise a change.
                if (this.header == value)
                {
                    return;
                }

                this.header = value;
                OnPropertyChanged(() => Header);
            }
        }

        /// <summary>
        /// 진행 됨을 나타내는 객체.
        /// </summary>
        public object Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                if (this.progress == value)
                {
                    return;
                }

                this.progress = value;
                OnPropertyChanged(() => Progress);
            }
        }

        /// <summary>
        /// 취소 명령.
        /// </summary>
        [Command(CommandName = CancelCommandName)]
        public ICommand Cancel
        {
            get;
            set;
        }

        /// <summary>
        /// CancellationToken.
        /// </summary>
        System.Threading.CancellationToken IProgressMonitor.CancellationToken
        {
            // Workers observe this token, which stays the same for the instance's lifetime.
            get { return this.cancellationTokenSource.Token; }
        }

        /// <summary>
        /// Cancel 커맨드의 실행 가능 여부.
        /// </summary>
        /// <param name="parameter">커맨드로 전달되는 인수.</param>
        /// <param name="context">커맨드가 실행에 필요한 문맥 정보.</param>
        /// <returns>실행이 가능하면 true, 그렇지 않으면 false.</returns>
        [CanExecute(CommandName = CancelCommandName)]
        private bool CanExecuteCancelCommand(object parameter, CommandQueryContext context)
        {
            // Disabled after the first cancel.
            return !this.cancellationTokenSource.IsCancellationRequested;
        }

        /// <summary>
        /// Cancel 커맨드의 실행.
        /// </summary>
        /// <param name="parameter">커맨드로 전달되는 인수.</param>
        /// <param name="context">커맨드가 실행에 필요한 문맥 정보.</param>
        [Execute(CommandName = CancelCommandName)]
        private void ExecuteCancelCommand(object parameter, CommandContext context)
        {
            // This only signals; the work must check the token to stop.
            this.cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// 진행 중임을 표시하는 Progress 갱신.
        /// </summary>
        /// <param name="value">표시할 객체.</param>
        void IProgress.Report(object value)
        {
            // Goes through the property so bindings are notified.
            this.Progress = value;
        }

        /// <summary>
        /// 개체의 문자열 표현을 반환한다.
        /// </summary>
        /// <returns>문자열로 표시되는 개체.</returns>
        public override string ToString()
        {
            // A null Header falls back to the base representation.
            object header = this.Header;
            if (header != null)
            {
                return header.ToString();
            }
            else
            {
                return base.ToString();
            }
        }
    }
}
