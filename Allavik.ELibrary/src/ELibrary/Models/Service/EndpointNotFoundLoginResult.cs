namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Allavik.Properties;

    /// <summary>
    /// EndPoint를 찾을 수 없음 작업 결과를 표현합니다. 이 클래스는 상속받을 수 없습니다.
    /// </summary>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class EndpointNotFoundLoginResult : LoginResult, ISerializable
    {
        /// <summary>
        /// One shared instance; the private constructor stops any other from being made.
        /// </summary>
        private static readonly EndpointNotFoundLoginResult instance = new EndpointNotFoundLoginResult();

        /// <summary>
        /// <see cref="EndpointNotFoundLoginResult"/>의 인스턴스를 가져옵니다.
        /// </summary>
        public static EndpointNotFoundLoginResult Instance
        {
            get { return instance; }
        }

        EndpointNotFoundLoginResult()
            : base(false, Resources.EndpointNotFound)
        {
        }

        /// <summary>
        /// The data is written as the helper type instead, so deserializing gives back the shared
        /// instance and no new copy.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(typeof(SerializationHelper));
        }

        /// <summary>
        /// 로그인 작업 결과에 대한 메시지를 가져옵니다.
        /// </summary>
        public override string Message
        {
            get { return Resources.EndpointNotFound; }
        }

        /// <summary>
        /// Must stay public and serializable, since the formatter creates it and then asks it for
        /// the real object.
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
