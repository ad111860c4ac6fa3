/*
 * Plain value struct grouping a header string, a depth and a page number.
 */
namespace Allavik.ELibrary.Document.Pdf
{
	struct PdfDocumentContentSource
	{
		public string Header;
		public int Depth;
		public int PageNumber;
	}
}
