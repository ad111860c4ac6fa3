using System.Windows.Media;
using Allavik.ELibrary.Models.Service;
namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// 도서정보와 도서의 표지이미지를 표현합니다.
    /// </summary>
    public class ContentEntry
    {
        /// <summary>
        /// ContentEntry 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="rental"></param>
        /// <param name="coverImageSource"></param>
        public ContentEntry(IContentRental rental, ImageSource coverImageSource)
        {
            // Both values are stored as given and never replaced, so the entry is read-only after
            // construction.
            this.rental = rental;
            this.coverImageSource = coverImageSource;
        }

        /// <summary>
        /// 소유하고 있는 대여권 개체를 가지고옵니다.
        /// </summary>
        public IContentRental Rental
        {
            get { return rental; }
        }

        /// <summary>
        /// 표지 이미지을 가지고옵니다.
        /// </summary>
        public ImageSource CoverImageSource
        {
            get { return coverImageSource; }
        }
        private IContentRental rental;
        private ImageSource coverImageSource;
    }
}
