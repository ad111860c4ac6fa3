using System;
using System.Linq.Expressions;
using System.Windows.Media;
using Allavik.Pattern.Mvvm;

namespace Allavik.ELibrary.Document.Pdf
{
	/// <summary>
	/// PDF 문서 아이템의 페이지별 목록 형식 표시 이미지를 나타냅니다.
	/// </summary>
	public class PdfDocumentPagePreview : NotifyPropertyChangedBase
	{
		#region Constructors

		/// <summary>
		/// PDF 문서의 특정 페이지의 표시 이미지를 위한 새 <see cref="PdfDocumentPagePreview"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public PdfDocumentPagePreview()
		{
			// Only designers may use this constructor; at run time it throws, so real previews
			// always have a document.
			if (!ViewModel.IsInDesignMode)
				throw Error.InvalidOperation();

			this.document = null;
			this.pageNumber = 0;
		}

		/// <summary>
		/// PDF 문서의 특정 페이지의 표시 이미지를 위한 새 <see cref="PdfDocumentPagePreview"/> 클래스의 인스턴스를 초기화합니다.
		/// </summary>
		/// <param name="document">이 객체의 관리 대상인 <see cref="PdfDocument"/>.</param>
		/// <param name="pageNumber">이 객체가 나타내는 PDF 문서의 페이지 번호.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="document"/> 가 null 입니다.</exception>
		internal PdfDocumentPagePreview(PdfDocument document, int pageNumber)
		{
			// Rejecting null here keeps Document non-null for every instance built at run time.
			if (document == null)
				throw Error.ArgumentNull("document");

			this.document = document;
			this.pageNumber = pageNumber;

			// The preview starts empty; bound views show nothing until the image is set.
			this.previewImage = null;
		}

		#endregion

		#region Properties

		private PdfDocument document;
		/// <summary>
		/// 이 객체의 관리 대상인 <see cref="PdfDocument"/> 을 가져옵니다.
		/// </summary>
		public PdfDocument Document
		{
			get { return this.document; }
		}

		private int pageNumber;
		/// <summary>
		/// 이 객체가 나타내는 PDF 문서의 페이지 번호를 가져옵니다.
		/// </summary>
		public int PageNumber
		{
			get { return this.pageNumber; }
		}

		private ImageSource previewImage;
		/// <summary>
		/// 이 객체가 나타내는 PDF 문서 해당 페이지의 그리기 이미지를 가져옵니다.
		/// </summary>
		public ImageSource PreviewImage
		{
			get { return this.previewImage; }
			internal set
			{
				// Reference comparison skips the notification when the same image is assigned
				// again, so bound views do not refresh needlessly.
				if (this.previewImage == value) return;

				this.previewImage = value;
				// Raising the change after storing the value lets handlers read the new image.
				this.OnPropertyChanged(() => this.PreviewImage);
			}
		}

		#endregion
	}
}
