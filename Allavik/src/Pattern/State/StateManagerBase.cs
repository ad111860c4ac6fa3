using System;

namespace Allavik.Pattern.State
{
    /// <summary>
    /// 상태 관리자의 공통 기반을 제공합니다.
    /// </summary>
    public abstract class StateManagerBase : IState
    {
        protected StateManagerBase()
        {
        }


        /// <summary>
        /// <see cref="IState.IsDirty" />를 참조하십시오.
        /// </summary>
        public abstract bool IsDirty { get; set; }

        /// <summary>
        /// <see cref="IState.IsSynchronized" />를 참조하십시오.
        /// </summary>
        public abstract bool IsSynchronized { get; }


        /// <summary>
        /// <see cref="IState.StateChanging" />를 참조하십시오.
        /// </summary>
        public event EventHandler<StateChangeEventArgs> StateChanging;

        /// <summary>
        /// <see cref="IState.StateChanged" />를 참조하십시오.
        /// </summary>
        public event EventHandler<StateChangeEventArgs> StateChanged;


        /// <summary>
        /// <see cref="StateChanging" /> 이벤트를 발생시킵니다.
        /// </summary>
        protected virtual void OnStateChanging(StateChangeEventArgs e)
        {
            var handler = this.StateChanging;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// <see cref="StateChanged" /> 이벤트를 발생시킵니다.
        /// </summary>
        protected virtual void OnStateChanged(StateChangeEventArgs e)
        {
            var handler = this.StateChanged;
            if (handler != null)
                handler(this, e);
        }


        /// <summary>
        /// 리소스를 해제합니다.
        /// </summary>
        /// <param name="disposing">이 값이 참일 경우 관리되는 리소스도 해제합니다.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// 상태 관리자가 사용 중인 모든 리소스를 해제합니다.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
