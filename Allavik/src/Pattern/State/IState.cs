using System;

namespace Allavik.Pattern.State
{
    /// <summary>
    /// 개체 값의 변경을 관리하는 방법에 대한 정의를 제공합니다.
    /// </summary>
    /// <seealso cref="StateChangeEventArgs" />
    public interface IState : IDisposable
    {
        /// <summary>
        /// 값 변경 관리자가 값 변경이 필요하다고 가정하는지 여부를 나타내는 값을 가져오거나 설정합니다.
        /// </summary>
        /// <value>
        /// 관리자가 값 변경이 필요하다고 가정한다면 참, 그렇지 않다면 거짓입니다. 이 값은 정의에 따라 다른 상태를 나타내도록 설정될 수 있으며 관리자가 효율적으로 값 을 갱신했다면 거짓을 가져야 합니다.
        /// </value>
        /// <seealso cref="StateChangeEventArgs.FromDirty" />
        /// <seealso cref="StateChanged" />
        /// <seealso cref="StateChanging" />
        /// <seealso cref="StateChangeEventArgs.DirtyToClear" />
        /// <seealso cref="StateChangeEventArgs.ClearToDirty" />
        /// <exception cref="StateManagerReentrancyNotAllowedException"> 상태 관리자의 재정의에 따라 <see cref="IState.IsDirty" /> 속성의 재진입이 허용되지 않음을 알립니다.</exception>
        bool IsDirty { get; set; }

        /// <summary>
        /// 값 변경 통보를 동시에 호출할 수 있는지 여부를 나타내는 값을 가져옵니다.
        /// </summary>
        /// <value>
        /// 이 <see cref="IState" />의 인스턴스 값 변경에 대한 통보를 단일 스레드만 가능하도록 관리한다면 참, 그렇지 않다면 거짓입니다.
        /// </value>
        bool IsSynchronized { get; }


        /// <summary>
        /// <see cref="IsDirty" />의 값이 변경될 경우 발생하는 이벤트를 나타냅니다.
        /// </summary>
        /// <seealso cref="StateChanged" />
        event EventHandler<StateChangeEventArgs> StateChanging;

        /// <summary>
        /// <see cref="IsDirty" />의 값이 변경되었음을 알리는 이벤트를 나타냅니다.
        /// </summary>
        /// <seealso cref="StateChanging"/>
        event EventHandler<StateChangeEventArgs> StateChanged;
    }
}
