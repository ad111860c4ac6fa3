using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Allavik.ELibrary.Models.Service
{

    /// <summary>
    /// Represents login result object which means login is canceled.
    /// </summary>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class CancelLoginResult : LoginResult, ISerializable
    {
        /// <summary>
        /// Created once, eagerly, when the type is initialized; every caller shares this one
        /// object.
        /// </summary>
        private static readonly CancelLoginResult instance = new CancelLoginResult();

        /// <summary>
        /// Gets the instance of the <see cref="LoginResult" /> class.
        /// </summary>
        /// <value>The instance.</value>
        public static CancelLoginResult Instance { get { return instance; } }

        /// <summary>
        /// The constructor is private so that Instance is the only CancelLoginResult anywhere; only
        /// deserialization could otherwise make another.
        /// </summary>
        private CancelLoginResult() : base(false, string.Empty)
        {
        }

        #region ISerializable Members

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The serializer records SerializationHelper in place of this type, so deserializing
            // never builds a second CancelLoginResult.
            info.SetType(typeof(SerializationHelper));
        }

        #endregion

        /// <summary>
        /// deserialization helper class for <see cref="CancelLoginResult"/>.
        /// </summary>
        [Serializable]
        public class SerializationHelper : IObjectReference
        {
            object IObjectReference.GetRealObject(StreamingContext context)
            {
                // Deserialization hands back the shared singleton, so reference checks against
                // Instance still hold after a round trip.
                return instance;
            }
        }
    }
}
