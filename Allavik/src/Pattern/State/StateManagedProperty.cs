using System;

namespace Allavik.Pattern.State
{
    /// <summary> 
    /// State 속성으로 통보된 속성을 표현합니다.
    /// </summary>
    /// <typeparam name="T">속성이 지원하는 값의 형식을 나타냅니다.</typeparam>
    public class StateManagedProperty<T>
        : IDisposable
    {
        private readonly IState state;
        private T value;
        private bool isDisposed;


        public StateManagedProperty(IState state)
            : this(state, default(T))
        {
        }
        
        public StateManagedProperty(IState state, T value)
        {
            // A null state is replaced with a new AsyncStateManager. Disposing this property
            // disposes whichever state it holds, including one passed in by the caller.
            this.state = state ?? new AsyncStateManager();
            this.value = value;
        }


        /// <summary>
        /// <see cref="StateManagedProperty{T}" />의 인스턴스를 제거합니다.
        /// </summary>
        ~StateManagedProperty()
        {
            // 이미 폐기되었다면
            if (this.isDisposed)
                return;

            // The finalizer does not touch the state, because the state may already have been
            // finalized.
            this.Dispose(false);
        }


        /// <summary>
        /// 이 인스턴스의 폐기 여부를 가져옵니다.
        /// </summary>
        public bool IsDisposed
        {
            get { return this.isDisposed; }
        }

        /// <summary>
        /// 리소스를 해제합니다.
        /// </summary>
        /// <param name="disposing">이 값이 참일 경우 관리되는 리소스도 해제합니다.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // 스테이트를 폐기
                this.state.Dispose();
            }
        }

        /// <summary>
        /// <see cref="StateManagedProperty{T}" />의 인스턴스에서 사용 중인 모든 리소스를 해제합니다.
        /// </summary>
        public void Dispose()
        {
            // 이미 폐기되었다면
            if (this.isDisposed)
                return;

            // 폐기
            this.Dispose(true);
            GC.SuppressFinalize(this);
            this.isDisposed = true;
        }


        /// <summary>
        /// 값의 상태 관리자를 가져옵니다.
        /// </summary>
        public IState State
        {
            get { return this.state; }
        }

        /// <summary>
        /// 값을 가져오거나 설정합니다.
        /// </summary>
        public T Value
        {
            // Reading Value marks the state clean, which raises change events when the state was
            // dirty.
            get
            {
                // 상태 초기화
                this.State.IsDirty = false;
                return this.value;
            }
            // Setting Value does not mark the state dirty; callers must set IsDirty themselves.
            set { this.value = value; }
        }
    }
}
