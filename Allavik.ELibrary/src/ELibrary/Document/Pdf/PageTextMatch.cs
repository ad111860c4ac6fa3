using Allavik.Pattern.Mvvm;

namespace Allavik.ELibrary.Document.Pdf
{
	/// <summary>
	/// PDF 문서 아이템에 대한 페이지별 특정 텍스트 검색결과입니다.
	/// </summary>
	public class PageTextMatch
	{
		#region Constructors

		/// <summary>
		/// PdfDocument 와 연동되는 PageMatchText 하나에 대한 새 <see cref="PageTextMatch"/> 객체를 초기화합니다.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PageTextMatch()
		{
			// Only designers may use this constructor; at run time it throws, so real instances
			// come from the internal constructor with a non-null document.
			if (!ViewModel.IsInDesignMode)
				throw Error.InvalidOperation();

			// Design-time instances carry no document, so Document is null and PageNumber and
			// MatchCount are zero here.
			this.document = null;
			this.pageNumber = 0;
			this.matchCount = 0;
		}

		/// <summary>
		/// PdfDocument 와 연동되는 PageMatchText 하나에 대한 새 <see cref="PageTextMatch"/> 객체를 초기화합니다.
		/// </summary>
		/// <param name="document">연동되는 <see cref="PdfDocument"/> 객체.</param>
		/// <param name="pageNumber">PDF 문서 내에서 해당 <see cref="PageTextMatch"/> 객체가 나타내는 페이지 번호.</param>
		/// <param name="matchCount">연동된 페이지 내에 존재하는 검색 결과 항목 개수.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="document"/> 가 null 입니다.</exception>
		internal PageTextMatch(PdfDocument document, int pageNumber, int matchCount)
		{
			// Rejecting null here keeps Document non-null for every instance built at run time.
			if (document == null)
				throw Error.ArgumentNull("document");

			this.document = document;
			// Page number and match count are stored without range checks; callers must pass
			// meaningful values.
			this.pageNumber = pageNumber;
			this.matchCount = matchCount;
		}

		#endregion

		#region Properties

		private PdfDocument document;
		/// <summary>
		/// 이 객체가 연동되는 <see cref="PdfDocument"/> 객체를 가져옵니다.
		/// </summary>
		public PdfDocument Document
		{
			get { return this.document; }
		}

		private int pageNumber;
		/// <summary>
		/// PDF 문서 내에서 이 객체가 나타내는 페이지 번호를 가져옵니다.
		/// </summary>
		public int PageNumber
		{
			get { return pageNumber; }
		}

		private int matchCount;
		/// <summary>
		/// 연동된 페이지 내에 존재하는 검색 결과 항목 개수를 가져옵니다.
		/// </summary>
		public int MatchCount
		{
			get { return matchCount; }
		}

		#endregion

		#region Method Overrides

		/// <summary>
		/// 현재 객체의 문자열 표현을 반환합니다.
		/// </summary>
		/// <returns>현재 객체의 문자열 표현.</returns>
		public override string ToString()
		{
			// Example output for page 3 with 5 hits: "PageNumber: 3, MatchCount: 5".
			return string.Format("PageNumber: {0}, MatchCount: {1}", this.PageNumber, this.MatchCount);
		}

		#endregion
	}
}
