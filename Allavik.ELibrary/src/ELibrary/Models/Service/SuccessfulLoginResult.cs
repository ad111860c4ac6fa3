namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// 로그인 성공 결과를 표현합니다. 이 클래스는 상속받을 수 없습니다.
    /// </summary>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class SuccessfulLoginResult : LoginResult, ISerializable
    {
        private static readonly SuccessfulLoginResult instance = new SuccessfulLoginResult();

        /// <summary>
        /// <see cref="SuccessfulLoginResult"/>의 공용 인스턴스를 가져옵니다.
        /// </summary>
        public static SuccessfulLoginResult Instance
        {
            get { return instance; }
        }

        private SuccessfulLoginResult()
            : base(true, string.Empty)
        {
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(typeof(SerializationHelper));
        }

        /// <summary>
        /// Deserialization hands back the shared instance.
        /// </summary>
        [Serializable]
        public class SerializationHelper : IObjectReference
        {
            object IObjectReference.GetRealObject(StreamingContext context)
            {
                return instance;
            }
        }
    }
}
