namespace Allavik.Windows.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// <see cref="VirtualizingCollection{T}"/>에 항목을 필요한 만큼씩 제공합니다.
    /// </summary>
    /// <typeparam name="T">항목의 형식입니다.</typeparam>
    public interface IVirtualizingSource<T>
    {
        /// <summary>
        /// 전체 항목 수를 반환합니다.
        /// </summary>
        int QueryCount();

        /// <summary>
        /// 지정된 위치(0부터)에서 최대 <paramref name="count"/>개의 항목을 반환합니다.
        /// </summary>
        IEnumerable<T> QueryRange(int startIndex, int count);
    }
}
