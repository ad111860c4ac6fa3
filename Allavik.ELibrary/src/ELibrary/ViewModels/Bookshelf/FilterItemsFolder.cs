namespace Allavik.ELibrary.ViewModels.Bookshelf
{
    using System;
    using System.Linq;

    /// <summary>
    /// 하위 필터를 묶는 <see cref="FilterItem"/> 을 나타냅니다.
    /// </summary>
    public class FilterItemsFolder : FilterItem
    {
        /// <summary>
        /// 필터를 가져오거나 설정합니다.
        /// </summary>
        /// <value>
        /// 설정된 필터가 없으면 하위 필터 중 하나라도 충족하는 <see cref="ContentViewModel"/> 을 통과시키는 필터입니다.
        /// </value>
        public override Predicate<ContentViewModel> Filter
        {
            get
            {
                return base.Filter ?? (c => this.Items.Any(i => i.Filter != null && i.Filter(c)));
            }
            set
            {
                base.Filter = value;
            }
        }
    }
}
