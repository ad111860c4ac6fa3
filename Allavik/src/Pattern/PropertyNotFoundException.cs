using System;
using System.Runtime.Serialization;

namespace Allavik.Pattern
{
    /// <summary>
    /// 속성을 찾을 수 없을 때 발생하는 예외입니다.
    /// </summary>
    [Serializable]
    public class PropertyNotFoundException : Exception
    {
        private const string propertyNameName = "PropertyName";

        private string propertyName;


        public PropertyNotFoundException()
        {
        }

        public PropertyNotFoundException(string propertyName)
            : base(string.Format(Properties.Resources.PropertyNotFound, propertyName))
        {
            this.propertyName = propertyName;
        }

        public PropertyNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected PropertyNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.propertyName = info.GetString(propertyNameName);
        }


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(propertyNameName, this.propertyName);
        }


        /// <summary>
        /// 찾지 못한 속성의 이름을 가져옵니다.
        /// </summary>
        public string PropertyName
        {
            get { return this.propertyName; }
        }
    }
}
