namespace Allavik.ELibrary.ViewModels.Bookshelf
{
    using Allavik.ELibrary.Models.Service;

    /// <summary>
    /// <typeparamref name="T"/> 형식의 미디어를 가진 콘텐츠만 통과시키는 <see cref="FilterItem"/> 을 나타냅니다.
    /// </summary>
    /// <typeparam name="T">미디어 형식입니다.</typeparam>
    public class MediaTypeFilterItem<T> : FilterItem
        where T : IMedia
    {
        /// <summary>
        /// <see cref="MediaTypeFilterItem{T}"/> 클래스의 새로운 인스턴스를 초기화합니다.
        /// </summary>
        public MediaTypeFilterItem()
        {
            this.Filter = (c) => c.HasMedia<T>();
        }
    }
}
