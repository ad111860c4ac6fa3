using System;
using System.ComponentModel;
using Allavik.Pattern.Monitor;


namespace Allavik.Pattern.State
{
    /// <summary>
    /// 스레드 안전한 논리 증가, 감소 카운터를 제공합니다.
    /// </summary>
    public sealed class Counter : NotifyPropertyChangedBase, INotifyPropertyChanged
    {
        /// <summary>
        /// 카운터를 증가, 감소 하는 메소드가 실행될 때 시퀀스가 충돌나지 않도록 초기화합니다.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// <see cref="Allavik.Pattern.State.Counter.Count"/>가 변경될 때 보낼 이벤트 인수 인스턴스를 캐싱합니다.
        /// </summary>
        private static readonly PropertyChangedEventArgs countChangedEvent = new PropertyChangedEventArgs(PropertyName.Of(() => default(Counter).Count));

        /// <summary>
        /// <see cref="Allavik.Pattern.State.Counter.Any"/>가 변경될 때 보낼 이벤트 인수 인스턴스를 캐싱합니다.
        /// </summary>
        private static readonly PropertyChangedEventArgs anyChangedEvent = new PropertyChangedEventArgs(PropertyName.Of(() => default(Counter).Any));

        /// <summary>
        /// 카운터 감소 메소드가 실행될 때 카운터 계산값이 음수되는 요청에 대하여 예외 발생 유무를 설정합니다.
        /// </summary>
        private bool throwIfCannotDecrease;

        /// <summary>
        /// 카운터 계산값을 캐싱합니다.
        /// </summary>
        private int count;


        /// <summary>
        /// 0에서 감소를 요청하면 무시하는 <see cref="Allavik.Pattern.State.Counter"/>의 인스턴스를 초기화합니다.
        /// </summary>
        public Counter()
            : this(false)
        {
        }

        /// <summary>
        /// <see cref="Allavik.Pattern.State.Counter"/>의 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="throwIfCannotDecrease">카운터 감소 메소드가 실행될 때 카운터 계산값이 음수되는 요청에 대하여 예외 발생 유무를 설정합니다.</param>
        public Counter(bool throwIfCannotDecrease)
        {
            // When true, decreasing at zero throws. When false, decreasing at zero is ignored and
            // returns 0.
            this.throwIfCannotDecrease = throwIfCannotDecrease;
        }

        /// <summary>
        /// 카운터의 계산값을 가져옵니다.
        /// </summary>
        public int Count
        {
            get
            {
                // Reads take the same lock as the updates, so they never see a half-finished
                // change.
                lock (this.syncRoot)
                {
                    return this.count;
                }
            }
        }

        /// <summary>
        /// 카운터의 계산값이 0이 아닌지 유무를 가져옵니다.
        /// </summary>
        public bool Any
        {
            get
            {
                lock (this.syncRoot)
                {
                    return (this.count > 0);
                }
            }
        }

        /// <summary>
        /// 카운터를 1 만큼 증가합니다.
        /// </summary>
        public int Increase()
        {
            // PropertyChanged handlers run while the lock is held. Other threads wait on the
            // counter until they return. Any is raised only on the step from 0 to 1; for example,
            // 0 becomes 1 and raises both events, while 1 becomes 2 raises only Count.
            lock (this.syncRoot)
            {
                // 증가 전의 값을 캐싱
                var before = this.count;

                // 계산 수행
                this.count++;

                // 속성 변경 이벤트 보냄
                OnPropertyChanged(Counter.countChangedEvent);

                // 0에서 벗어났을 경우 속성 변경 이벤트 보냄
                if (before == 0) OnPropertyChanged(Counter.anyChangedEvent);

                // 계산값 리턴
                return this.count;
            }
        }

        /// <summary>
        ///  카운터를 1 만큼 감소하되 계산 결과가 음수면 예외가 발생할 수 있습니다.
        /// </summary>
        public int Decrease()
        {
            // Any is raised only on the step from 1 to 0; for example, 2 becomes 1 and raises only
            // Count.
            lock (this.syncRoot)
            {
                // 계산이 불가능
                if (this.count == 0)
                {
                    // Count never goes below zero. At zero the call either throws or returns 0
                    // without raising any event.
                    if (this.throwIfCannotDecrease) throw Error.InvalidOperation();
                    return this.count;
                }

                // 계산 수행
                this.count--;

                // 속성 변경 이벤트 보냄
                OnPropertyChanged(Counter.countChangedEvent);

                // 0이 되었을 경우 속성 변경 이벤트 보냄
                if (this.count == 0) OnPropertyChanged(Counter.anyChangedEvent);

                // 계산값 리턴
                return this.count;
            }
        }


        /// <summary>
        /// 이 카운터의 값을 증가시키고 관리 받는 요청을 생성합니다. 이 요청은 <see cref="System.IDisposable.Dispose()" />을 호출하면 이 카운터의 값을 감소시킵니다. 불필요한 값의 증감을 방지하려면 이 메소드를 사용하여 요청을 생성하는게 좋습니다.
        /// </summary>
        /// <returns>
        /// 생성 시 <see cref="Increase()"/>을 실행한 요청을 리턴합니다. 이때 <see cref="Allavik.Pattern.State.Counter.Any" />이 가리키는 값이 변경될 가능성이 있습니다.<br />
        /// <see cref="System.IDisposable.Dispose()" />을 호출하면 <see cref="Decrease()" />을 실행되면서 이 카운터의 값이 감소합니다. 이때 <see cref="Allavik.Pattern.State.Counter.Any" />이 가리키는 값이 변경될 가능성이 있습니다.
        /// </returns>
        public IDisposable RequestIncrement()
        {
            // The returned request has already incremented the counter, and it decrements the
            // counter once when disposed.
            return new CounterIncrementRequest(this);
        }
    }
}
