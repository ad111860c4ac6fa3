/*
 * A single shared login result for a rejected password, hidden from editors. Serializing it writes
 * only a helper type, and deserializing that helper hands back the existing instance, so no second
 * copy is created.
 */
namespace Allavik.ELibrary.Models.Service
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    [Serializable]
    [Obsolete("InvalidUserNameOrPasswordLoginResult 클래스로 대체됩니다.")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class InvalidPasswordLoginResult : LoginResult, ISerializable
    {
        private InvalidPasswordLoginResult()
            : base(false, Properties.Resources.InvalidPassword)
        {
        }

        private static readonly InvalidPasswordLoginResult instance = new InvalidPasswordLoginResult();

        public static InvalidPasswordLoginResult Instance
        {
            get { return InvalidPasswordLoginResult.instance; }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Swapping the serialized type for the helper means no fields are written; the reader
            // builds a helper and asks it for the real object.
            info.SetType(typeof(SerializationHelper));
        }

        [Serializable]
        public class SerializationHelper : IObjectReference
        {
            object IObjectReference.GetRealObject(StreamingContext context)
            {
                return InvalidPasswordLoginResult.instance;
            }
        }

        /// <summary>
        /// The message is read from resources on each access instead of being kept from
        /// construction.
        /// </summary>
        public override string Message
        {
            get { return Properties.Resources.InvalidPassword; }
        }
    }
}
