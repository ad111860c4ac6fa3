/*
 * HTML token kinds: tag delimiters, equal sign, names, atoms, text, comments and end of input.
 */
namespace Allavik.ELibrary.Document.Epub
{
	enum HtmlTokenType
	{
		OpeningTagStart,
		ClosingTagStart,
		TagEnd,
		EmptyTagEnd,
		EqualSign,
		Name,
		Atom,
		Text,
		Comment,
		EOF
	}
}
