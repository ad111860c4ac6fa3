namespace Allavik.ELibrary.Document.Pdf
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media;
    using Allavik.Windows.Data;

    /// <summary>
    /// PDF 문서의 북마크 하나를 나타냅니다. <see cref="Color"/>와 <see cref="ColorValue"/>는 같은 값의 두 표현입니다.
    /// </summary>
    public class Bookmark : INotifyPropertyChanged
    {
        private int pageNumber;
        private DateTime bookmarked;
        private int colorValue;

        /// <summary>
        /// 북마크된 페이지 번호(1부터)를 가져오거나 설정합니다.
        /// </summary>
        public int PageNumber
        {
            get { return this.pageNumber; }
            set { this.pageNumber = value; }
        }

        /// <summary>
        /// 북마크한 시각을 가져오거나 설정합니다.
        /// </summary>
        public DateTime Bookmarked
        {
            get { return this.bookmarked; }
            set { this.bookmarked = value; }
        }

        /// <summary>
        /// 북마크 색상을 가져오거나 설정합니다.
        /// </summary>
        public Color Color
        {
            get { return ColorToInt32.ConvertBack(this.colorValue); }
            set { this.ColorValue = ColorToInt32.Convert(value); }
        }

        /// <summary>
        /// 북마크 색상을 저장용 정수로 가져오거나 설정합니다.
        /// </summary>
        public int ColorValue
        {
            get { return this.colorValue; }
            set
            {
                if (this.colorValue == value)
                {
                    return;
                }
                this.colorValue = value;
                OnPropertyChanged("ColorValue");
                OnPropertyChanged("Color");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
