using System;
using System.Runtime.Serialization;

namespace Allavik.Pattern
{
    /// <summary>
    /// 등록된 서비스를 찾을 수 없을 때 발생하는 예외입니다.
    /// </summary>
    [Serializable]
    public class ServiceNotFoundException : Exception
    {
        private const string serviceTypeName = "ServiceType";

        private Type serviceType;


        public ServiceNotFoundException()
        {
        }

        public ServiceNotFoundException(Type serviceType)
            : base(string.Format(Properties.Resources.ServiceNotFound, serviceType))
        {
            this.serviceType = serviceType;
        }

        public ServiceNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ServiceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.serviceType = (Type)info.GetValue(serviceTypeName, typeof(Type));
        }


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(serviceTypeName, this.serviceType, typeof(Type));
        }


        /// <summary>
        /// 찾지 못한 서비스의 형식을 가져옵니다.
        /// </summary>
        public Type ServiceType
        {
            get { return this.serviceType; }
        }
    }
}
