namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Allavik.Properties;

    /// <summary>
    /// 잘못된 사용자 이름 또는 비밀번호 결과를 표현합니다. 이 클래스는 상속받을 수 없습니다.
    /// </summary>
    /// <remarks>
    /// Callers compare a result with <see cref="LoginResult.InvalidUserNameOrPassword"/> by
    /// reference, so this is the only instance.
    /// </remarks>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class InvalidUserNameOrPasswordLoginResult : LoginResult, ISerializable
    {
        private static readonly InvalidUserNameOrPasswordLoginResult instance = new InvalidUserNameOrPasswordLoginResult();

        /// <summary>
        /// <see cref="InvalidUserNameOrPasswordLoginResult"/>의 공용 인스턴스를 가져옵니다.
        /// </summary>
        public static InvalidUserNameOrPasswordLoginResult Instance
        {
            get { return instance; }
        }

        private InvalidUserNameOrPasswordLoginResult()
            : base(false, Resources.InvalidUserNameOrPassword)
        {
        }

        /// <summary>
        /// 로그인 작업 결과에 대한 메시지를 가져옵니다.
        /// </summary>
        public override string Message
        {
            get { return Resources.InvalidUserNameOrPassword; }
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
