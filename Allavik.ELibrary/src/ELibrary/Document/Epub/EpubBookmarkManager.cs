using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// ePub 문서의 책갈피 상태(현재 페이지의 책갈피, 책갈피 목록)를 화면에 알립니다.
    /// </summary>
    public class EpubBookmarkManager : INotifyPropertyChanged
    {
        private readonly EpubDocument document;
        private bool bookMarkVisible;
        private Color bookMarkColor;

        public EpubBookmarkManager(EpubDocument document)
        {
            this.document = document;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 현재 보이는 페이지에 책갈피가 있고 책갈피 보기가 켜져 있으면 true입니다.
        /// </summary>
        public bool BookMarkVisible
        {
            get { return bookMarkVisible; }
        }

        /// <summary>
        /// 현재 페이지 책갈피의 색상입니다.
        /// </summary>
        public Color BookMarkColor
        {
            get { return bookMarkColor; }
        }

        /// <summary>
        /// 문서의 책갈피를 페이지 순으로 가져옵니다.
        /// </summary>
        public IEnumerable<CustomBookMark> Bookmarks
        {
            get { return CustomAnnotation.bookmarkList.OrderBy(b => b.CurrentPage).ToList(); }
        }

        /// <summary>
        /// 현재 페이지의 책갈피 상태를 다시 계산하여 알립니다.
        /// </summary>
        public void SetBookmarkProperty()
        {
            var current = CustomAnnotation.GetBookmarksInCurrentPage(document).FirstOrDefault();
            bookMarkVisible = current != null && (EpubSDK.AnnoViewModeProperty & AnnoViewMode.BookMark) == AnnoViewMode.BookMark;
            bookMarkColor = current != null ? current.BookMarkColor : Colors.Transparent;

            var handler = PropertyChanged;
            if (handler != null)
            {
                foreach (var name in new[] { "BookMarkVisible", "BookMarkColor", "Bookmarks" })
                {
                    handler(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}
