namespace Allavik.ELibrary.ViewModels.Bookstand
{
    using Allavik.ELibrary.Models.Service;

    /// <summary>
    /// PDF 문서 원본을 나타냅니다.
    /// </summary>
    public interface IPdfDocumentSource
    {
        /// <summary>
        /// 문서와 연관된 콘텐츠 정보를 가져옵니다.
        /// </summary>
        IContent Content { get; }

        /// <summary>
        /// 문서와 연관된 미디어 원본 정보를 가져옵니다.
        /// </summary>
        IMedia Media { get; }
    }
}
