using System.Threading;

namespace Allavik.Pattern.State
{
    /// <summary>
    /// 동기식 상태 관리자를 표현합니다.
    /// </summary>
    public class SyncStateManager : StateManagerBase
    {
        private object syncRoot;
        private bool isDirty;
        private Thread stateChangingThread;


        public SyncStateManager(object syncRoot)
        {
            // With a null syncRoot, the manager locks on itself.
            this.syncRoot = syncRoot ?? this;
            this.isDirty = true;
            this.stateChangingThread = null;
        }


        public object SyncRoot
        {
            get { return this.syncRoot; }
        }


        /// <summary>
        /// <see cref="IState.IsDirty" />를 참조하십시오.
        /// </summary>
        /// <exception cref="StateManagerReentrancyNotAllowedException">
        ///     <see cref="OnStateChanging(StateChangeEventArgs)" />가 실행되는 도중에 같은 스레드가 값을 다시 설정하려 할 때.
        /// </exception>
        public override bool IsDirty
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.isDirty;
                }
            }
            set
            {
                // The whole setter runs under the lock, including both notifications, so
                // StateChanged handlers also run while the lock is held.
                lock (this.syncRoot)
                {
                    // 종료 조건: 수정하려는 상태 값이 현재 상태 값과 같다면 리턴
                    if (this.isDirty == value)
                    {
                        // An equal value returns before the re-entrancy check, so a handler that
                        // sets the current value again does not throw.
                        return;
                    }


                    // 재진입 여부 검사

                    // 현재 스레드 캐싱
                    var thisThread = Thread.CurrentThread;

                    // 상태를 변경 중인 스레드가 없을 경우 이 메소드가 호출된 스레드를 교체
                    if (stateChangingThread == null)
                    {
                        // 재진입 여부 검사를 위해 stateChangingThread 필드값 교체
                        Interlocked.Exchange(ref stateChangingThread, thisThread);

                    }
                    // 재진입이라면 예외 발생
                    else
                    {
                        // Because the lock is held, only the thread already changing the state can
                        // reach here with the field set. That means a re-entrant set from a
                        // StateChanging handler.
                        throw Error.StateManagerReentrancyNotAllowed();
                    }


                    // 통보용 이벤트 인수 캐싱
                    var args = isDirty ? StateChangeEventArgs.DirtyToClear : StateChangeEventArgs.ClearToDirty;

                    try
                    {
                        // 상태 변경 통보 (-)
                        OnStateChanging(args);

                        // 상태 변경
                        isDirty = value;
                    }
                    finally
                    {
                        // The field is cleared in finally, so a throwing StateChanging handler
                        // does not block later changes. In that case isDirty is unchanged and
                        // StateChanged is not raised.
                        Interlocked.Exchange(ref stateChangingThread, null);
                    }

                    // 상태 변경 통보 (+)
                    OnStateChanged(args);
                }
            }
        }


        /// <summary>
        /// <see cref="IState.IsSynchronized" />를 참조하십시오.
        /// </summary>
        public override bool IsSynchronized
        {
            get { return true; }
        }


        /// <summary>
        /// 상태가 변경 중인 스레드 여부를 가져옵니다. 이 속성은 <see cref="IState.StateChanging" />에 등록된 핸들러를 실행 중인 스레드에서만 참을 가집니다.
        /// </summary>
        public bool IsStateChangingInCurrentThread
        {
            get
            {
                // The field is copied to a local once, so the null check and the thread comparison
                // look at the same thread.
                var changingThread = stateChangingThread;
                return changingThread != null &&
                       changingThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
            }
        }
    }
}
