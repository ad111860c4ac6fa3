using System;

namespace Allavik
{
    /// <summary>
    /// 기반 기능에 대한 도우미 메소드를 제공합니다.
    /// </summary>
    internal static class InfrastructureExtensions
    {
        /// <summary>
        /// 주어진 개체가 값이 없음을 나타내는지 여부를 가져옵니다.
        /// </summary>
        /// <param name="value">검사할 개체를 나타냅니다.</param>
        /// <returns>(null) 참조 또는 <see cref="DBNull" />이라면 참, 그렇지 않다면 거짓입니다.</returns>
        internal static bool IsValueNull(object value)
        {
            return value == null || value is DBNull;
        }
    }
}
