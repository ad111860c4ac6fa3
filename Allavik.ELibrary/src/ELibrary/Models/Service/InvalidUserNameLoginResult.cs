/*
 * Gives one shared login result that reports a failed login with an invalid user name or password
 * message. The constructor is private, so the static instance is the only object. When serialized,
 * it writes only a helper type, and the helper's GetRealObject hands back that same instance, so
 * deserializing never creates a second copy.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Allavik.Pattern.Mvvm.Popup;
using Allavik.Properties;

namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// 잘못된 사용자 이름을 표현합니다.
    /// </summary>
    [Obsolete("InvalidUserNameOrPasswordLoginResult 클래스로 대체됩니다.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Serializable]
    public sealed class InvalidUserNameLoginResult : LoginResult, ISerializable
    {
        /// <summary>
        /// InvalidUserNameLoginResult 클래스의 공용 인스턴스를 가져옵니다.
        /// </summary>
        public static InvalidUserNameLoginResult Instance
        {
            get { return instance; }
        }

        InvalidUserNameLoginResult()
            : base(false, Resources.InvalidUserNameOrPassword)
        { }

        private static readonly InvalidUserNameLoginResult instance = new InvalidUserNameLoginResult();

        #region Serialization

        [Serializable]
        public class SerializationHelper : IObjectReference
        {
            object IObjectReference.GetRealObject(StreamingContext context)
            {
                return InvalidUserNameLoginResult.instance;
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the type is recorded and no fields are written, because the helper rebuilds
            // nothing and just returns the shared instance.
            info.SetType(typeof(InvalidUserNameLoginResult.SerializationHelper));
        }

        /// <summary>
        /// The message is read from resources on every call rather than kept in a field.
        /// </summary>
        public override string Message
        {
            get
            {
                return Resources.InvalidUserNameOrPassword;
            }
        }

        #endregion
    }
}
