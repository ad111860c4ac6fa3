/*
 * Annotation kinds, with the same values as the matching AnnoViewMode members except BookMark.
 */
namespace Allavik.ELibrary.Document.Epub
{
	using System.Xml.Serialization;

	public enum CustomAnnoType
	{
		Memo = 1,
		Highlight = 2,
		Underline = 4
	}
}
