namespace Allavik.ELibrary.ViewModels.Bookshelf
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using Allavik.ELibrary.Models.Service;
    using Allavik.Pattern.Mvvm;
    using Allavik.Pattern.Mvvm.ApplicationServices;

    /// <summary>
    /// 책장 페이지의 대출 콘텐츠 목록을 필터와 검색어로 거르고 정렬 속성으로 정렬한 뷰를 나타냅니다.
    /// </summary>
    public class ContentItemsView : ListCollectionView
    {
        private BookshelfPageModel page;
        private IServiceManager serviceManager;
        private ObservableCollection<ContentItemModel> items;

        /// <summary>
        /// <see cref="ContentItemsView"/> 클래스의 새로운 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="page">
        /// 필터, 검색어와 정렬 속성을 제공하는 책장 페이지입니다.
        /// </param>
        public ContentItemsView(BookshelfPageModel page)
            : this(page, new ObservableCollection<ContentItemModel>())
        {
        }

        private ContentItemsView(BookshelfPageModel page, ObservableCollection<ContentItemModel> items)
            : base(items)
        {
            if (page == null)
            {
                throw Error.ArgumentNull("page");
            }

            this.page = page;
            this.items = items;
            this.Filter = this.Accepts;

            this.page.PropertyChanged += this.OnPagePropertyChanged;

            this.serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            if (this.serviceManager != null)
            {
                this.serviceManager.PropertyChanged += this.OnServiceManagerPropertyChanged;
                this.Rebuild();
            }
        }

        /// <summary>
        /// 목록을 다시 거른 뒤에 발생합니다. 처리기는 <see cref="CollectionView.IsEmpty"/> 로 찾은 콘텐츠가 없는지 확인합니다.
        /// </summary>
        public event EventHandler NotFoundText;

        private void OnServiceManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.PropertyName)
                || e.PropertyName == PropertyName.Of(() => this.serviceManager.ContentRentals))
            {
                // The collection is bound to the view's thread, while the service may report from
                // a worker thread.
                this.DispatchIfNeed(this.Rebuild);
            }
        }

        private void OnPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.PropertyName)
                || e.PropertyName == PropertyName.Of(() => this.page.SelectedFilterItem)
                || e.PropertyName == PropertyName.Of(() => this.page.SearchText)
                || e.PropertyName == PropertyName.Of(() => this.page.SelectedSortDescription))
            {
                this.DispatchIfNeed(this.Apply);
            }
        }

        /// <summary>
        /// Replaces the items with one <see cref="ContentItemModel"/> for each current rental.
        /// </summary>
        private void Rebuild()
        {
            var oldItems = this.items.ToList();
            var rentals = this.serviceManager.ContentRentals ?? Enumerable.Empty<IContentRental>();

            using (this.DeferRefresh())
            {
                this.items.Clear();
                foreach (var rental in rentals)
                {
                    this.items.Add(new ContentItemModel(rental));
                }
            }

            foreach (var item in oldItems)
            {
                item.Dispose();
            }

            this.Apply();
        }

        /// <summary>
        /// Reads the page's sort description now, because the page sets it after creating this
        /// view, and refreshes the view.
        /// </summary>
        private void Apply()
        {
            var sortDescription = this.page.SelectedSortDescription;

            // Setting CustomSort refreshes the view, which runs the filter again.
            this.CustomSort = (sortDescription != null)
                ? new EmptyIsLastSortComparer(sortDescription.Model<SortDescription>())
                : null;

            var notFoundText = this.NotFoundText;
            if (notFoundText != null)
            {
                notFoundText(this, EventArgs.Empty);
            }
        }

        private bool Accepts(object item)
        {
            var contentItem = item as ContentItemModel;
            if (contentItem == null)
            {
                return false;
            }

            var filterItem = this.page.SelectedFilterItem;
            var filter = (filterItem != null) ? filterItem.Filter : null;
            if (filter != null && !filter(contentItem))
            {
                return false;
            }

            var searchText = this.page.SearchText;
            if (String.IsNullOrWhiteSpace(searchText))
            {
                return true;
            }

            var content = contentItem.Model<IContent>();
            if (content == null)
            {
                return false;
            }

            searchText = searchText.Trim();
            return new[] { content.Title, content.SubTitle, content.Author, content.Publisher }
                .Any(text => text != null && text.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }
    }
}
