using System;

namespace Allavik.Pattern.State
{
    /// <summary>
    /// 동기화하지 않는 상태 관리자를 표현합니다.
    /// </summary>
    public class AsyncStateManager
        : StateManagerBase
    {
        private bool isDirty;
        /// <summary>
        /// Monitor counts nested entries without any locking. It detects re-entry from handlers but
        /// does not coordinate threads.
        /// </summary>
        private Monitor monitor;


        /// <summary>
        /// New instances start dirty, so the first read of a managed value clears the state and
        /// raises change notifications.
        /// </summary>
        public AsyncStateManager()
        {
            this.isDirty = true;
            this.monitor = new Monitor();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.monitor = null;
            }
        }
        

        /// <summary>
        /// <see cref="IState.IsDirty" />를 참조하십시오.
        /// </summary>
        /// <exception cref="StateManagerReentrancyNotAllowedException">
        ///     <see cref="OnStateChanging(StateChangeEventArgs)" />가 실행되는 도중에 값을 다시 설정하려 할 때.
        /// </exception>
        public override bool IsDirty
        {
            get { return isDirty; }
            set
            {
                // 재진입을 허용하지 않습니다.
                if (this.monitor.IsBusy)
                {
                    throw Error.StateManagerReentrancyNotAllowed();
                }
                
                // The arguments are chosen from the current value before the equality check; when
                // the new value matches, they are simply unused.
                var args = isDirty ? StateChangeEventArgs.DirtyToClear : StateChangeEventArgs.ClearToDirty;

                // StateChanging handlers run inside the monitor, so setting IsDirty from them
                // throws. StateChanged runs after the monitor is released, so its handlers may set
                // IsDirty again.
                using (this.monitor.Enter())
                {
                    // 종료 조건: 수정하려는 상태 값이 현재 상태 값과 같다면 리턴
                    if (this.isDirty == value)
                    {
                        return;
                    }

                    // 상태 변경 통보 (-)
                    this.OnStateChanging(args);

                    // 상태 변경
                    this.isDirty = value;
                }

                // 상태 변경 통보 (+)
                this.OnStateChanged(args);
            }
        }


        /// <summary>
        /// <see cref="IState.IsSynchronized" />를 참조하십시오.
        /// </summary>
        public override bool IsSynchronized
        {
            get { return false; }
        }



        #region Monitor class

        /// <summary>
        /// Enter returns the monitor itself so it can be used in a using block, and each Dispose
        /// undoes exactly one Enter.
        /// </summary>
        private class Monitor : IDisposable
        {
            public void Dispose()
            {
                this.busyCount--;
            }

            public Monitor Enter()
            {
                this.busyCount++;
                return this;
            }

            public bool IsBusy
            {
                get { return this.busyCount > 0; }
            }


            private short busyCount;
        }

        #endregion
    }
}
