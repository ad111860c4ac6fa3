using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// ePub 책갈피 하나를 나타냅니다. 페이지는 다시 계산될 수 있도록 전체에 대한 비율로도 기억합니다.
    /// </summary>
    public class CustomBookMark : INotifyPropertyChanged
    {
        private Color bookMarkColor;
        private int currentPage;

        /// <summary>전체 페이지에 대한 책갈피 페이지의 비율(0~1)입니다.</summary>
        public double mPercentPage;

        public event PropertyChangedEventHandler PropertyChanged;

        public Color BookMarkColor
        {
            get { return bookMarkColor; }
            set
            {
                bookMarkColor = value;
                OnPropertyChanged("BookMarkColor");
            }
        }

        /// <summary>책갈피의 페이지(1부터)입니다.</summary>
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        public DateTime CreateTime { get; set; }

        /// <summary>책갈피한 페이지의 첫 글입니다.</summary>
        public string Text { get; set; }

        public double PercentInChapter { get; set; }

        public int ChapterIndex { get; set; }

        /// <summary>
        /// 이 책갈피에 적용할 수 있는 색상 항목을 가져옵니다.
        /// </summary>
        public IEnumerable<ColorItemModel> Pallette
        {
            get { return ColorItemModel.BookmarkColors.Select(c => new EpubBookmarkColorItem(this) { Color = c }); }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
