/*
 * Annotation view choices; each value is a separate bit, and All combines all four.
 */
namespace Allavik.ELibrary.Document.Epub
{
	using System.Diagnostics.CodeAnalysis;

	public enum AnnoViewMode
	{
		Memo = 1,
		Highlight = 2,
		Underline = 4,
		BookMark = 8,
		All = Memo | Highlight | Underline | BookMark
	}
}
