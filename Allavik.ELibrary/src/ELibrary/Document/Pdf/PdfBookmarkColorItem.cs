namespace Allavik.ELibrary.Document.Pdf
{
    using System;
    using Allavik.Pattern.Mvvm;

    /// <summary>
    /// PDF 북마크의 색상 항목을 나타냅니다.
    /// </summary>
    public class PdfBookmarkColorItem : ColorItemModel
    {
        private BookmarkItem bookmarkItem;

        /// <summary>
        /// <see cref="PdfBookmarkColorItem"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="bookmarkItem">색상을 바꿀 북마크 항목입니다.</param>
        public PdfBookmarkColorItem(BookmarkItem bookmarkItem)
        {
            if (bookmarkItem == null)
            {
                throw Error.ArgumentNull("bookmarkItem");
            }
            this.bookmarkItem = bookmarkItem;
        }

        /// <summary>
        /// 북마크에 이 항목의 색상을 적용합니다.
        /// </summary>
        protected override void OnApplyColor(EventArgs e)
        {
            this.bookmarkItem.Model<Bookmark>().Color = this.Color;
            base.OnApplyColor(e);
        }
    }
}
