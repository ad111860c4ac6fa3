using System;

namespace Allavik.Pattern.State
{
    /// <summary>
    /// <see cref="IState.StateChanging" />와 <see cref="IState.StateChanged" />에 이벤트 인수를 표현합니다.
    /// </summary>
    [Serializable]
    public sealed class StateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// <see cref="IState.IsDirty" />가 거짓이 될 때 발생하는 이벤트의 인수를 나타냅니다. 이 인수는 단 한번만 생성됩니다.
        /// </summary>
        public static readonly StateChangeEventArgs DirtyToClear = new StateChangeEventArgs(true);

        /// <summary>
        /// <see cref="IState.IsDirty" />가 참이 될 때 발생하는 이벤트의 인수를 나타냅니다. 이 인수는 단 한번만 생성됩니다.
        /// </summary>
        public static readonly StateChangeEventArgs ClearToDirty = new StateChangeEventArgs(false);

        /// <summary>
        /// 이벤트가 발생하기 전 <see cref="IState.IsDirty" />의 값을 가져옵니다.
        /// </summary>
        public bool FromDirty
        {
            get { return this.fromDirty; }
        }


        private readonly bool fromDirty;


        /// <summary>
        /// The constructor is private, so only the two shared instances exist and handlers can
        /// compare them by reference. FromDirty holds the old value: DirtyToClear passes true.
        /// </summary>
        private StateChangeEventArgs(bool fromDirty)
        {
            this.fromDirty = fromDirty;
        }
    }
}
