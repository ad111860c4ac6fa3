using System;
using Allavik.ELibrary.DigitalRights.Fasoo;
using Allavik.ELibrary.Models.Service;

namespace Allavik.ELibrary.Views
{
    /// <summary>
    /// 문서 원본의 기본 정보를 나타냅니다.
    /// </summary>
    /// <seealso cref="Allavik.ELibrary.Views.MediaSource" />
    /// <remarks>
    /// 이 클래스는 추상 클래스로 직접 사용할 수 없습니다. 문서 원본을 나타내시려면 <see cref="EpubDocumentSource"/> 형식을 사용하시기 바랍니다.
    /// </remarks>
    public abstract class DocumentSource : MediaSource
    {
        /// <summary>
        /// Set only by the constructor and never changed afterwards.
        /// </summary>
        private string contentPath;

        /// <summary>
        /// 암호화되지 않은 도서 문서의 파일 전체 경로를 가져옵니다.
        /// </summary>
        /// <value>암호화되지 않은 도서 문서의 파일 전체 경로입니다.</value>
        public string ContentPath
        {
            get { return contentPath; }
        }

        /// <summary>
        /// <see cref="Allavik.ELibrary.Views.DocumentSource"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected DocumentSource()
            : base()
        {
            // The parameterless constructor leaves the path null, so ContentPath may be null for
            // instances made this way.
            this.contentPath = null;
        }
        /// <summary>
        /// 지정된 값으로 <see cref="Allavik.ELibrary.Views.DocumentSource"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="content">연관된 콘텐츠 정보입니다.</param>
        /// <param name="media">연관된 미디어 원본 정보입니다.</param>
        /// <param name="access">파일 암호화 처리용 개체입니다.</param>
        /// <param name="contentBytes">암호화된 도서 문서를 나타내는 바이트 배열입니다.</param>
        /// <param name="contentPath">암호화되지 않은 도서 문서의 파일 전체 경로입니다.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="contentPath"/>가 <c>null</c> 참조입니다.</exception>
        protected DocumentSource(IContent content, IMedia media, IContentAccess access, byte[] contentBytes, string contentPath)
            : base(contentBytes, access)
        {
            // Only the path is checked here; a null content or media is stored by derived types
            // without a check.
            if (contentPath == null) { throw Error.ArgumentNull("contentPath"); }

            this.contentPath = contentPath;
        }
    }
}
