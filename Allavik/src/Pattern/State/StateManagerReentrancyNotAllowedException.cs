using System;
using System.Runtime.Serialization;

namespace Allavik.Pattern.State
{
    /// <summary>
    /// 상태 변경 통보 도중에 <see cref="IState.IsDirty" />를 다시 설정하려 할 때 발생하는 예외입니다.
    /// </summary>
    [Serializable]
    public class StateManagerReentrancyNotAllowedException : InvalidOperationException
    {
        public StateManagerReentrancyNotAllowedException()
        {
        }

        public StateManagerReentrancyNotAllowedException(string message)
            : base(message)
        {
        }

        public StateManagerReentrancyNotAllowedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected StateManagerReentrancyNotAllowedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
