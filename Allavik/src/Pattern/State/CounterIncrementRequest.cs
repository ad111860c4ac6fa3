using System;

namespace Allavik.Pattern.State
{
    /// <summary><see cref="Counter" />의 증가 요청을 나타냅니다.</summary>
    internal class CounterIncrementRequest : IDisposable
    {
        /// <summary>
        /// The constructor increments the counter at once. Each request is meant to be balanced by
        /// exactly one Decrease, either on Dispose or on finalization.
        /// </summary>
        public CounterIncrementRequest(Counter counter)
        {
            if (counter == null)
                throw Error.ArgumentNull("counter");

            (this.counter = counter).Increase();
        }


        /// <summary>
        /// <see cref="CounterIncrementRequest" />의 인스턴스를 제거합니다.
        /// </summary>
        ~CounterIncrementRequest()
        {
            // 이미 폐기되었다면
            if (this.isDisposed)
                return;

            // An abandoned request still decrements the counter here. In that case PropertyChanged
            // is raised on the finalizer thread.
            this.Dispose(false);
        }


        /// <summary>
        /// 리소스가 해제되었는지 여부를 가져옵니다. 이 값은 <see cref="CounterIncrementRequest" />의 사용자가 무분별하게 요청을 초과한 해제 요청을 차단하는데 유용하게 사용됩니다.
        /// </summary>
        /// <value>리소스가 해제되었다면 참, 그렇지 않다면 거짓입니다.</value>
        /// <see cref="Dispose()" />
        public bool IsDisposed
        {
            get { return this.isDisposed; }
        }


        /// <summary>
        /// 증가 요청을 해제합니다.
        /// </summary>
        /// <param name="disposing">이 값이 참일 경우 <see cref="Dispose()" />에서, 거짓일 경우 소멸자에서 호출되었음을 나타냅니다.</param>
        protected virtual void Dispose(bool disposing)
        {
            // 요청 해제
            this.counter.Decrease();
        }


        /// <summary>
        /// <see cref="CounterIncrementRequest" />의 인스턴스에서 사용 중인 모든 리소스를 해제합니다.
        /// </summary>
        /// <remarks>
        /// <see cref="Dispose()" /> 메소드는 더 이상 사용되지 않는 경우 반드시 호출되어야 합니다.<br />
        /// <see cref="Dispose()" /> 메소드를 호출하면 <see cref="IsDisposed" />은 참이 됩니다.
        /// </remarks>
        public void Dispose()
        {
            // 이미 폐기되었다면
            if (this.isDisposed)
                return;

            // 폐기
            this.Dispose(true);
            GC.SuppressFinalize(this);
            // Because of the flag, a second Dispose does nothing, which prevents the counter from
            // being decremented twice.
            this.isDisposed = true;
        }


        private Counter counter;
        private bool isDisposed;
    }
}
