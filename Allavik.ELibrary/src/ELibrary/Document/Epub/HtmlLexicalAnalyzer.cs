using System;
using System.Text;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// Splits HTML text into the tokens of <see cref="HtmlTokenType"/>. Outside a tag it gives text,
    /// comments and tag starts; inside a tag it gives names, equal signs, atoms (attribute values)
    /// and the tag end.
    /// </summary>
    internal class HtmlLexicalAnalyzer
    {
        private readonly string input;
        private int position;
        private bool insideTag;

        public HtmlLexicalAnalyzer(string input)
        {
            // A null input reads as empty, so the first call returns EOF.
            this.input = input ?? string.Empty;
        }

        public HtmlTokenType TokenType { get; private set; }

        /// <summary>The token's text: the tag name of a tag start, a name, a value or a run of text.</summary>
        public string Token { get; private set; }

        /// <summary>
        /// Reads the next token. Raw text elements (script, style) are read to their closing tag
        /// as one text token when <paramref name="rawTextEnd"/> names them.
        /// </summary>
        public HtmlTokenType Next(string rawTextEnd = null)
        {
            if (position >= input.Length)
            {
                return Set(HtmlTokenType.EOF, string.Empty);
            }
            return insideTag ? NextInTag() : NextContent(rawTextEnd);
        }

        private HtmlTokenType NextContent(string rawTextEnd)
        {
            if (rawTextEnd != null)
            {
                // The closing tag is found without regard to case and is left unread, so the next
                // call returns it as a closing tag start. With "script", "a<b</SCRIPT>" gives the
                // text "a<b". Without a closing tag, the rest of the input is the text.
                int end = input.IndexOf("</" + rawTextEnd, position, StringComparison.OrdinalIgnoreCase);
                end = end < 0 ? input.Length : end;
                var raw = input.Substring(position, end - position);
                position = end;
                return Set(HtmlTokenType.Text, raw);
            }

            if (input[position] == '<')
            {
                if (string.CompareOrdinal(input, position, "<!--", 0, 4) == 0)
                {
                    int end = input.IndexOf("-->", position + 4, StringComparison.Ordinal);
                    end = end < 0 ? input.Length : end;
                    var comment = input.Substring(position + 4, end - position - 4);
                    // An unclosed comment runs to the end of the input, and Math.Min keeps the
                    // position from passing that end.
                    position = Math.Min(input.Length, end + 3);
                    return Set(HtmlTokenType.Comment, comment);
                }
                if (position + 1 < input.Length && (input[position + 1] == '!' || input[position + 1] == '?'))
                {
                    // Declarations and processing instructions (DOCTYPE, <?xml ... ?>) carry no content.
                    int end = input.IndexOf('>', position);
                    position = end < 0 ? input.Length : end + 1;
                    return Set(HtmlTokenType.Comment, string.Empty);
                }
                bool closing = position + 1 < input.Length && input[position + 1] == '/';
                int nameStart = position + (closing ? 2 : 1);
                int nameEnd = nameStart;
                while (nameEnd < input.Length && IsNameChar(input[nameEnd]))
                {
                    nameEnd++;
                }
                // A '<' not followed by a name falls through and is read as text.
                if (nameEnd > nameStart && IsNameStart(input[nameStart]))
                {
                    position = nameEnd;
                    insideTag = true;
                    return Set(closing ? HtmlTokenType.ClosingTagStart : HtmlTokenType.OpeningTagStart, input.Substring(nameStart, nameEnd - nameStart));
                }
            }

            // The search starts after the current character, so a '<' that began no tag, as in "a
            // < b" or "<3", is read as text and the reader always moves on.
            int next = input.IndexOf('<', position + 1);
            next = next < 0 ? input.Length : next;
            var text = input.Substring(position, next - position);
            position = next;
            return Set(HtmlTokenType.Text, text);
        }

        private HtmlTokenType NextInTag()
        {
            while (position < input.Length && char.IsWhiteSpace(input[position]))
            {
                position++;
            }
            if (position >= input.Length)
            {
                // Input that ends inside a tag ends with EOF and gives no tag end.
                return Set(HtmlTokenType.EOF, string.Empty);
            }

            char c = input[position];
            if (c == '>')
            {
                position++;
                insideTag = false;
                return Set(HtmlTokenType.TagEnd, ">");
            }
            if (c == '/' && position + 1 < input.Length && input[position + 1] == '>')
            {
                position += 2;
                insideTag = false;
                return Set(HtmlTokenType.EmptyTagEnd, "/>");
            }
            if (c == '=')
            {
                position++;
                return Set(HtmlTokenType.EqualSign, "=");
            }
            if (c == '"' || c == '\'')
            {
                int end = input.IndexOf(c, position + 1);
                end = end < 0 ? input.Length : end;
                var value = input.Substring(position + 1, end - position - 1);
                // An unclosed quote takes the rest of the input as the value.
                position = Math.Min(input.Length, end + 1);
                return Set(HtmlTokenType.Atom, value);
            }

            var sb = new StringBuilder();
            while (position < input.Length && !char.IsWhiteSpace(input[position]) && input[position] != '>' && input[position] != '='
                && !(input[position] == '/' && position + 1 < input.Length && input[position + 1] == '>'))
            {
                sb.Append(input[position++]);
            }
            if (sb.Length == 0)
            {
                // A stray character such as a lone '/' is skipped.
                position++;
                return NextInTag();
            }
            // A bare word is a name only if it starts with a letter, '_' or ':'. Unquoted values
            // such as 100% or #top come out as atoms.
            return Set(IsNameStart(sb[0]) ? HtmlTokenType.Name : HtmlTokenType.Atom, sb.ToString());
        }

        private HtmlTokenType Set(HtmlTokenType type, string token)
        {
            TokenType = type;
            Token = token;
            return type;
        }

        private static bool IsNameStart(char c)
        {
            return char.IsLetter(c) || c == '_' || c == ':';
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == ':' || c == '-' || c == '.';
        }
    }
}
