using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// ePub의 XHTML 파일을 FlowDocument XAML로 바꿉니다. WPF 형식을 쓰지 않고 문자열만 만듭니다.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static readonly HashSet<string> VoidElements = new HashSet<string> { "br", "img", "hr", "meta", "link", "input", "col", "area", "base", "param", "wbr", "image" };
        private static readonly HashSet<string> RawTextElements = new HashSet<string> { "script", "style" };
        private static readonly HashSet<string> SkippedElements = new HashSet<string> { "head", "script", "style", "title", "rt", "rp" };
        private static readonly HashSet<string> ParagraphElements = new HashSet<string> { "p", "h1", "h2", "h3", "h4", "h5", "h6", "pre", "dt", "caption" };
        private static readonly HashSet<string> SectionElements = new HashSet<string>
        {
            "html", "body", "div", "section", "article", "header", "footer", "nav", "aside", "main", "blockquote", "center",
            "figure", "figcaption", "dl", "dd", "address", "form", "fieldset", "noscript"
        };
        private static readonly double[] HeadingSizes = { 24, 20, 17, 15, 13, 12 };

        /// <summary>
        /// Names used so far in the document being built; XAML names must be unique in one document.
        /// </summary>
        private static readonly HashSet<string> usedNames = new HashSet<string>();

        /// <summary>
        /// HTML 문자열을 XAML로 바꿉니다.
        /// </summary>
        /// <param name="htmlString">바꿀 HTML입니다.</param>
        /// <param name="asFlowDocument">true면 FlowDocument를, false면 Section을 만듭니다.</param>
        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            // There are no book files here, so images never resolve, and names start from an empty
            // set.
            var context = new Context
            {
                Directory = string.Empty,
                FileName = string.Empty,
                FileSystem = new Dictionary<string, MemoryStream>(),
                HrefToName = new Dictionary<string, string>(),
                UsedNames = new HashSet<string>(),
            };
            return Convert(htmlString, asFlowDocument, false, context);
        }

        /// <summary>
        /// ePub의 XHTML 파일 하나를 XAML로 바꿉니다.
        /// </summary>
        /// <param name="fullPath">파일의 전체 경로(<paramref name="fileSystem"/>의 키)입니다.</param>
        /// <param name="asFlowDocument">true면 FlowDocument를, false면 FlowDocument에 넣을 Section을 만듭니다.</param>
        /// <param name="fileSystem">ePub 안의 파일들입니다. 키는 '/'로 구분한 전체 경로입니다.</param>
        /// <param name="width">페이지 너비입니다. 그림의 최대 너비가 됩니다.</param>
        /// <param name="height">페이지 높이입니다. 그림의 최대 높이가 됩니다.</param>
        /// <param name="isAppend">앞 파일에 이어 붙이면 true입니다. 새 페이지에서 시작합니다.</param>
        /// <param name="hrefToName">링크 주소와 파일 이름을 문서 안의 이름으로 바꾸는 표입니다.</param>
        /// <param name="uniqueTempRoot">그림 파일을 풀어 놓을 임시 폴더입니다.</param>
        /// <param name="replaceFont">true면 문서의 글꼴 지정을 따르지 않습니다.</param>
        public static string ConvertHtmlToXaml(string fullPath, bool asFlowDocument, Dictionary<string, MemoryStream> fileSystem, double width, double height,
            bool isAppend, Dictionary<string, string> hrefToName, string uniqueTempRoot, bool replaceFont)
        {
            if (!isAppend)
            {
                usedNames.Clear();
            }

            // Keys use '/', so Windows separators are turned to '/' before lookup. A file that is
            // not found gives an empty string.
            string key = fullPath.Replace("\\", "/");
            MemoryStream stream;
            if (fileSystem == null || !fileSystem.TryGetValue(key, out stream))
            {
                return string.Empty;
            }

            // The index reader has already read the stream to its end.
            stream.Position = 0;
            // A byte order mark overrides UTF-8.
            string html = new StreamReader(stream, Encoding.UTF8, true).ReadToEnd();
            // The stream is set back to the start for later readers.
            stream.Position = 0;

            var context = new Context
            {
                Directory = key.Substring(0, Math.Max(0, key.LastIndexOf('/'))),
                FileName = key.Substring(key.LastIndexOf('/') + 1),
                FileSystem = fileSystem,
                Width = width,
                Height = height,
                HrefToName = hrefToName ?? new Dictionary<string, string>(),
                TempRoot = uniqueTempRoot,
                ReplaceFont = replaceFont,
                UsedNames = usedNames,
            };
            return Convert(html, asFlowDocument, isAppend, context);
        }

        private static string Convert(string html, bool asFlowDocument, bool isAppend, Context context)
        {
            XmlElement root = ParseHtml(html);
            // The first body is used; without one, the whole tree is written.
            XmlElement body = root.GetElementsByTagName("body").OfType<XmlElement>().FirstOrDefault() ?? root;

            var output = new StringBuilder();
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                writer.WriteStartElement(asFlowDocument ? "FlowDocument" : "Section", XamlNamespace);
                string name;
                // The section carries the name mapped to its file, so a link to the file itself
                // lands on its start.
                if (!asFlowDocument && context.HrefToName.TryGetValue(context.FileName, out name))
                {
                    WriteName(writer, name, context);
                }
                // Only an appended section starts a new page; a FlowDocument never gets this
                // attribute.
                if (!asFlowDocument && isAppend)
                {
                    writer.WriteAttributeString("BreakPageBefore", "True");
                }
                WriteBlocks(writer, body, context);
                writer.WriteEndElement();
            }
            return output.ToString();
        }

        /// <summary>
        /// 노드의 XPath를 돌려줍니다. 예: <c>/ncx[1]/navMap[1]/navPoint[2]/navPoint[1]</c>
        /// </summary>
        public static string FindXPath(XmlNode node)
        {
            var builder = new StringBuilder();
            // The index counts earlier siblings of the same kind and name, starting from 1. An
            // attribute adds /@name, and the walk goes on from its element.
            while (node != null && node.NodeType != XmlNodeType.Document)
            {
                if (node.NodeType == XmlNodeType.Attribute)
                {
                    builder.Insert(0, "/@" + node.LocalName);
                    node = ((XmlAttribute)node).OwnerElement;
                    continue;
                }

                int index = 1;
                for (var sibling = node.PreviousSibling; sibling != null; sibling = sibling.PreviousSibling)
                {
                    if (sibling.NodeType == node.NodeType && sibling.LocalName == node.LocalName)
                    {
                        index++;
                    }
                }
                builder.Insert(0, "/" + node.LocalName + "[" + index.ToString(CultureInfo.InvariantCulture) + "]");
                node = node.ParentNode;
            }
            return builder.ToString();
        }

        /// <summary>
        /// 파일 이름이나 앵커를 XAML 이름으로 쓸 수 있게 바꿉니다. 글자와 숫자만 남기고 나머지는 '_'로 바꿉니다.
        /// </summary>
        public static string FileNameToObjName(string fileName)
        {
            var sb = new StringBuilder();
            foreach (char c in fileName ?? string.Empty)
            {
                sb.Append(char.IsLetterOrDigit(c) ? c : '_');
            }
            // A name may not start with a digit, so "1intro" becomes "_1intro" and an empty name
            // becomes "_". Other characters become '_', so "ch-1.xhtml" gives "ch_1_xhtml".
            if (sb.Length == 0 || char.IsDigit(sb[0]))
            {
                sb.Insert(0, '_');
            }
            return sb.ToString();
        }

        #region HTML parsing

        /// <summary>
        /// Builds an element tree from HTML that need not be well-formed: names are lower-cased
        /// without prefix, unclosed elements are closed by their parent's end, and stray end tags
        /// are ignored.
        /// </summary>
        internal static XmlElement ParseHtml(string html)
        {
            var document = new XmlDocument();
            var root = document.CreateElement("html");
            document.AppendChild(root);
            // The open elements are kept innermost last, and the root stays at index 0.
            var open = new List<XmlElement> { root };
            var lexer = new HtmlLexicalAnalyzer(html);
            string rawText = null;

            while (lexer.Next(rawText) != HtmlTokenType.EOF)
            {
                var current = open[open.Count - 1];
                switch (lexer.TokenType)
                {
                    case HtmlTokenType.Text:
                        // Text right after a script or style start is its raw content and is
                        // dropped. The flag lasts for this one token only.
                        if (rawText == null)
                        {
                            current.AppendChild(document.CreateTextNode(WebUtility.HtmlDecode(lexer.Token)));
                        }
                        rawText = null;
                        break;

                    case HtmlTokenType.OpeningTagStart:
                        string name = LocalName(lexer.Token);
                        // An html tag adds its attributes to the root instead of making a new
                        // element, and it is never pushed.
                        var element = name == "html" ? root : document.CreateElement(name);
                        bool empty = ReadAttributes(lexer, element);
                        if (element != root)
                        {
                            // Implied ends are closed first, so the new element is added to the
                            // right parent.
                            CloseImplied(open, name);
                            current = open[open.Count - 1];
                            current.AppendChild(element);
                            // Void and self-closed elements take no children and are not pushed.
                            if (!empty && !VoidElements.Contains(name))
                            {
                                open.Add(element);
                                rawText = RawTextElements.Contains(name) ? name : null;
                            }
                        }
                        break;

                    case HtmlTokenType.ClosingTagStart:
                        string closing = LocalName(lexer.Token);
                        // Anything between an end tag's name and its '>' is skipped.
                        while (lexer.Next() != HtmlTokenType.TagEnd && lexer.TokenType != HtmlTokenType.EmptyTagEnd && lexer.TokenType != HtmlTokenType.EOF)
                        {
                        }
                        // The nearest open element of that name is closed, together with
                        // everything opened inside it. Index 0 is the root, which is never closed,
                        // and an end tag with no open match is dropped.
                        int index = open.FindLastIndex(e => e.Name == closing);
                        if (index > 0)
                        {
                            open.RemoveRange(index, open.Count - index);
                        }
                        break;
                }
            }
            return root;
        }

        /// <summary>
        /// Closes what HTML closes without an end tag: a paragraph before a block, a list item
        /// before the next item of its list, a cell or row before the next one of its table.
        /// </summary>
        private static void CloseImplied(List<XmlElement> open, string name)
        {
            string[] closes = null;
            string[] stops = null;
            if (name == "li")
            {
                closes = new[] { "li" };
                stops = new[] { "ul", "ol" };
            }
            else if (name == "td" || name == "th")
            {
                closes = new[] { "td", "th" };
                stops = new[] { "tr", "table" };
            }
            else if (name == "tr")
            {
                closes = new[] { "tr" };
                stops = new[] { "table" };
            }

            if (closes != null)
            {
                // The nearest open item or its container decides, so only an item of the same
                // list, row or table is closed. With ul, li, ul open, a new li finds the inner ul
                // first and closes nothing, so it nests.
                int index = open.FindLastIndex(e => closes.Contains(e.Name) || stops.Contains(e.Name));
                if (index > 0 && closes.Contains(open[index].Name))
                {
                    open.RemoveRange(index, open.Count - index);
                }
            }
            // A paragraph is closed by a block start only when it is the innermost open element.
            if (open.Count > 1 && open[open.Count - 1].Name == "p" && (ParagraphElements.Contains(name) || SectionElements.Contains(name)
                || name == "ul" || name == "ol" || name == "li" || name == "table" || name == "hr"))
            {
                open.RemoveAt(open.Count - 1);
            }
        }

        private static bool ReadAttributes(HtmlLexicalAnalyzer lexer, XmlElement element)
        {
            string attribute = null;
            while (true)
            {
                switch (lexer.Next())
                {
                    case HtmlTokenType.TagEnd:
                    case HtmlTokenType.EOF:
                        return false;
                    case HtmlTokenType.EmptyTagEnd:
                        return true;
                    case HtmlTokenType.Name:
                    case HtmlTokenType.Atom:
                        // A name starts a new attribute whose value is at first its own name, as
                        // for boolean attributes like checked. An atom right after it without '='
                        // replaces that value.
                        if (attribute != null && lexer.TokenType == HtmlTokenType.Atom)
                        {
                            SetAttribute(element, attribute, lexer.Token);
                            attribute = null;
                        }
                        else
                        {
                            attribute = LocalName(lexer.Token);
                            SetAttribute(element, attribute, attribute);
                        }
                        break;
                    case HtmlTokenType.EqualSign:
                        // The token after '=' is taken as the value whatever its kind. An '=' with
                        // no name before it ends attribute reading: the element keeps what it has,
                        // and ParseHtml ignores the rest of the tag's tokens.
                        if (attribute != null && lexer.Next() != HtmlTokenType.TagEnd && lexer.TokenType != HtmlTokenType.EmptyTagEnd)
                        {
                            SetAttribute(element, attribute, lexer.Token);
                            attribute = null;
                        }
                        else
                        {
                            return lexer.TokenType == HtmlTokenType.EmptyTagEnd;
                        }
                        break;
                }
            }
        }

        private static void SetAttribute(XmlElement element, string name, string value)
        {
            try
            {
                element.SetAttribute(name, WebUtility.HtmlDecode(value));
            }
            catch (XmlException)
            {
                // A name that cannot be an XML name carries nothing the converter reads.
            }
        }

        private static string LocalName(string name)
        {
            int colon = name.LastIndexOf(':');
            // Any prefix is dropped and the name is lower-cased: "svg:IMAGE" gives "image".
            return (colon < 0 ? name : name.Substring(colon + 1)).ToLowerInvariant();
        }

        #endregion

        #region XAML writing

        private class Context
        {
            public string Directory;
            public string FileName;
            public Dictionary<string, MemoryStream> FileSystem;
            public double Width;
            public double Height;
            public Dictionary<string, string> HrefToName;
            public string TempRoot;
            public bool ReplaceFont;
            public bool Preformatted;
            public HashSet<string> UsedNames;
        }

        private static bool IsBlock(XmlNode node)
        {
            var name = node.Name;
            return node.NodeType == XmlNodeType.Element && (ParagraphElements.Contains(name) || SectionElements.Contains(name)
                || name == "ul" || name == "ol" || name == "li" || name == "table" || name == "hr");
        }

        /// <summary>
        /// Writes the children of a block container. Runs of inline content are gathered into
        /// paragraphs; whitespace between blocks is dropped.
        /// </summary>
        private static void WriteBlocks(XmlWriter writer, XmlElement container, Context context)
        {
            var inlines = new List<XmlNode>();
            foreach (XmlNode child in container.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && SkippedElements.Contains(child.Name))
                {
                    continue;
                }
                if (IsBlock(child))
                {
                    // Inline content gathered so far is written before the block, so the order is
                    // kept.
                    WriteParagraph(writer, inlines, context);
                    inlines.Clear();
                    WriteBlock(writer, (XmlElement)child, context);
                }
                else
                {
                    inlines.Add(child);
                }
            }
            WriteParagraph(writer, inlines, context);
        }

        private static void WriteParagraph(XmlWriter writer, IList<XmlNode> inlines, Context context)
        {
            // Nothing is written for an empty run or for whitespace text only, so whitespace
            // between blocks makes no empty paragraph.
            if (inlines.All(n => n.NodeType == XmlNodeType.Text && string.IsNullOrWhiteSpace(n.Value)))
            {
                return;
            }
            writer.WriteStartElement("Paragraph", XamlNamespace);
            foreach (var node in inlines)
            {
                WriteInline(writer, node, context);
            }
            writer.WriteEndElement();
        }

        private static void WriteBlock(XmlWriter writer, XmlElement element, Context context)
        {
            string name = element.Name;
            if (ParagraphElements.Contains(name))
            {
                // The preformatted flag is saved and set back after the paragraph, so it covers
                // only this paragraph's content.
                bool preformatted = context.Preformatted;
                context.Preformatted = preformatted || name == "pre";
                writer.WriteStartElement("Paragraph", XamlNamespace);
                var fixedAttributes = new Dictionary<string, string>();
                if (name.Length == 2 && name[0] == 'h' && name[1] >= '1' && name[1] <= '6')
                {
                    // h1 to h6 index the sizes from 0, so h3 gets 17.
                    fixedAttributes["FontSize"] = HeadingSizes[name[1] - '1'].ToString(CultureInfo.InvariantCulture);
                    fixedAttributes["FontWeight"] = "Bold";
                }
                else if (name == "pre")
                {
                    fixedAttributes["FontFamily"] = "Courier New";
                }
                WriteCommonAttributes(writer, element, context, fixedAttributes);
                foreach (XmlNode child in element.ChildNodes)
                {
                    WriteInline(writer, child, context);
                }
                writer.WriteEndElement();
                context.Preformatted = preformatted;
            }
            else if (name == "ul" || name == "ol")
            {
                writer.WriteStartElement("List", XamlNamespace);
                WriteCommonAttributes(writer, element, context, new Dictionary<string, string> { { "MarkerStyle", name == "ol" ? "Decimal" : "Disc" } });
                foreach (XmlNode child in element.ChildNodes)
                {
                    if (child.NodeType == XmlNodeType.Element && child.Name == "li")
                    {
                        WriteBlock(writer, (XmlElement)child, context);
                    }
                    else if (child.NodeType == XmlNodeType.Element || !string.IsNullOrWhiteSpace(child.Value))
                    {
                        // A XAML List holds only ListItem, so any other child element or non-blank
                        // text gets an item of its own.
                        writer.WriteStartElement("ListItem", XamlNamespace);
                        WriteParagraph(writer, new[] { child }, context);
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
            else if (name == "li" && element.ParentNode != null && (element.ParentNode.Name == "ul" || element.ParentNode.Name == "ol"))
            {
                writer.WriteStartElement("ListItem", XamlNamespace);
                WriteCommonAttributes(writer, element, context);
                WriteBlocks(writer, element, context);
                writer.WriteEndElement();
            }
            else if (name == "table")
            {
                WriteTable(writer, element, context);
            }
            else if (name == "hr")
            {
                writer.WriteStartElement("Paragraph", XamlNamespace);
                writer.WriteAttributeString("BorderBrush", "Gray");
                writer.WriteAttributeString("BorderThickness", "0,0,0,1");
                writer.WriteEndElement();
            }
            else
            {
                // This branch also takes an li outside ul or ol, which becomes a plain Section.
                writer.WriteStartElement("Section", XamlNamespace);
                var fixedAttributes = new Dictionary<string, string>();
                if (name == "blockquote" || name == "dd")
                {
                    fixedAttributes["Margin"] = "24,0,0,0";
                }
                WriteCommonAttributes(writer, element, context, fixedAttributes);
                WriteBlocks(writer, element, context);
                writer.WriteEndElement();
            }
        }

        private static void WriteTable(XmlWriter writer, XmlElement table, Context context)
        {
            // Only rows directly in the table, or in a child such as tbody, are taken. Rows of a
            // nested table are left to that table.
            var rows = table.GetElementsByTagName("tr").OfType<XmlElement>()
                .Where(r => r.ParentNode == table || r.ParentNode.ParentNode == table).ToList();
            // The column count is the widest row, counting colspan: a row with one cell of colspan
            // 2 and one plain cell needs 3. With no rows, DefaultIfEmpty keeps Max from throwing
            // and no columns are written.
            int columns = rows.Select(r => r.ChildNodes.OfType<XmlElement>().Where(IsCell).Sum(c => Span(c, "colspan"))).DefaultIfEmpty(0).Max();

            writer.WriteStartElement("Table", XamlNamespace);
            WriteCommonAttributes(writer, table, context, new Dictionary<string, string> { { "CellSpacing", "0" }, { "BorderBrush", "Gray" }, { "BorderThickness", "0.5" } });
            writer.WriteStartElement("Table.Columns", XamlNamespace);
            for (int i = 0; i < columns; i++)
            {
                writer.WriteStartElement("TableColumn", XamlNamespace);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("TableRowGroup", XamlNamespace);
            foreach (var row in rows)
            {
                writer.WriteStartElement("TableRow", XamlNamespace);
                foreach (var cell in row.ChildNodes.OfType<XmlElement>().Where(IsCell))
                {
                    writer.WriteStartElement("TableCell", XamlNamespace);
                    writer.WriteAttributeString("BorderBrush", "Gray");
                    writer.WriteAttributeString("BorderThickness", "0.5");
                    writer.WriteAttributeString("Padding", "2");
                    if (Span(cell, "colspan") > 1)
                    {
                        writer.WriteAttributeString("ColumnSpan", Span(cell, "colspan").ToString(CultureInfo.InvariantCulture));
                    }
                    if (Span(cell, "rowspan") > 1)
                    {
                        writer.WriteAttributeString("RowSpan", Span(cell, "rowspan").ToString(CultureInfo.InvariantCulture));
                    }
                    if (cell.Name == "th")
                    {
                        writer.WriteAttributeString("FontWeight", "Bold");
                    }
                    WriteBlocks(writer, cell, context);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private static bool IsCell(XmlElement element)
        {
            return element.Name == "td" || element.Name == "th";
        }

        private static int Span(XmlElement cell, string attribute)
        {
            int span;
            // Missing, non-numeric, zero or negative spans count as 1.
            return int.TryParse(cell.GetAttribute(attribute), out span) && span > 1 ? span : 1;
        }

        private static void WriteInline(XmlWriter writer, XmlNode node, Context context)
        {
            if (node.NodeType == XmlNodeType.Text)
            {
                string text = node.Value;
                if (context.Preformatted)
                {
                    // Each line break becomes a LineBreak: "a\r\nb" gives Run a, LineBreak, Run b.
                    var lines = text.Replace("\r\n", "\n").Split('\n');
                    for (int i = 0; i < lines.Length; i++)
                    {
                        if (i > 0)
                        {
                            writer.WriteStartElement("LineBreak", XamlNamespace);
                            writer.WriteEndElement();
                        }
                        WriteRun(writer, lines[i]);
                    }
                }
                else
                {
                    // Whitespace runs become one space, so "a \n\t b" gives "a b". A space at
                    // either end is kept.
                    WriteRun(writer, Regex.Replace(text, @"\s+", " "));
                }
                return;
            }
            var element = node as XmlElement;
            if (element == null || SkippedElements.Contains(element.Name))
            {
                return;
            }

            switch (element.Name)
            {
                case "br":
                    writer.WriteStartElement("LineBreak", XamlNamespace);
                    writer.WriteEndElement();
                    return;
                case "img":
                case "image":
                    WriteImage(writer, element, context);
                    return;
                case "b":
                case "strong":
                    writer.WriteStartElement("Bold", XamlNamespace);
                    break;
                case "i":
                case "em":
                case "cite":
                case "var":
                case "dfn":
                    writer.WriteStartElement("Italic", XamlNamespace);
                    break;
                case "u":
                case "ins":
                    writer.WriteStartElement("Underline", XamlNamespace);
                    break;
                case "a":
                    WriteAnchorStart(writer, element, context);
                    break;
                default:
                    writer.WriteStartElement("Span", XamlNamespace);
                    break;
            }

            var fixedAttributes = new Dictionary<string, string>();
            switch (element.Name)
            {
                case "s":
                case "strike":
                case "del":
                    fixedAttributes["TextDecorations"] = "Strikethrough";
                    break;
                case "sub":
                case "sup":
                    fixedAttributes["BaselineAlignment"] = element.Name == "sub" ? "Subscript" : "Superscript";
                    fixedAttributes["FontSize"] = "9";
                    break;
                case "code":
                case "tt":
                case "kbd":
                case "samp":
                    fixedAttributes["FontFamily"] = "Courier New";
                    break;
            }
            // Inline elements never get a TextAlignment.
            WriteCommonAttributes(writer, element, context, fixedAttributes, false);

            foreach (XmlNode child in element.ChildNodes)
            {
                WriteInline(writer, child, context);
            }
            // Blocks met inside inline content keep their line of their own.
            if (IsBlock(element) && element.Name != "li")
            {
                writer.WriteStartElement("LineBreak", XamlNamespace);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteRun(XmlWriter writer, string text)
        {
            if (text.Length == 0)
            {
                return;
            }
            // The text goes in an attribute, where the XAML reader keeps spaces at its ends.
            writer.WriteStartElement("Run", XamlNamespace);
            writer.WriteAttributeString("Text", text);
            writer.WriteEndElement();
        }

        private static void WriteAnchorStart(XmlWriter writer, XmlElement anchor, Context context)
        {
            string href = anchor.GetAttribute("href");
            string target;
            Uri uri;
            // Only absolute http and https addresses become external links. Other hrefs are
            // URL-decoded before lookup, so "a%20b.xhtml#n" matches "a b.xhtml#n". A link with no
            // match becomes a Span and keeps only its text.
            if (Uri.TryCreate(href, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                writer.WriteStartElement("Hyperlink", XamlNamespace);
                writer.WriteAttributeString("NavigateUri", uri.AbsoluteUri);
            }
            else if (href.Length > 0 && context.HrefToName.TryGetValue(System.Web.HttpUtility.UrlDecode(href), out target))
            {
                // A link inside the book goes to the element that carries the target's name.
                writer.WriteStartElement("Hyperlink", XamlNamespace);
                writer.WriteAttributeString("NavigateUri", "#" + target);
            }
            else
            {
                writer.WriteStartElement("Span", XamlNamespace);
            }
        }

        /// <summary>
        /// Writes the element's name (from id, or from a named anchor) and the style properties the
        /// converter understands. Only a written Block takes a text alignment.
        /// </summary>
        private static void WriteCommonAttributes(XmlWriter writer, XmlElement element, Context context, Dictionary<string, string> attributes = null, bool writtenAsBlock = true)
        {
            attributes = attributes ?? new Dictionary<string, string>();
            string id = element.GetAttribute("id");
            if (id.Length == 0 && element.Name == "a")
            {
                id = element.GetAttribute("name");
            }
            if (id.Length > 0)
            {
                string name;
                // Names are looked up as file#id, then #id, and only then made from the id. In
                // ch1.xhtml, id "note" tries "ch1.xhtml#note", then "#note", and otherwise gives
                // "note".
                if (!context.HrefToName.TryGetValue(context.FileName + "#" + id, out name) && !context.HrefToName.TryGetValue("#" + id, out name))
                {
                    name = FileNameToObjName(id);
                }
                WriteName(writer, name, context);
            }

            // Declarations without a colon are skipped, and the first declaration of a property
            // wins. For "font-weight:700; text-align:center" this writes FontWeight Bold and
            // TextAlignment Center; weights below 700 are ignored.
            foreach (var declaration in element.GetAttribute("style").Split(';'))
            {
                int colon = declaration.IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                string property = declaration.Substring(0, colon).Trim().ToLowerInvariant();
                string value = declaration.Substring(colon + 1).Trim().ToLowerInvariant();
                string attribute = null;
                if (property == "font-weight" && (value == "bold" || value == "bolder" || value == "700" || value == "800" || value == "900"))
                {
                    attribute = "FontWeight";
                    value = "Bold";
                }
                else if (property == "font-style" && (value == "italic" || value == "oblique"))
                {
                    attribute = "FontStyle";
                    value = "Italic";
                }
                else if (property == "text-align" && writtenAsBlock && (value == "left" || value == "right" || value == "center" || value == "justify"))
                {
                    attribute = "TextAlignment";
                    // The CSS keyword is capitalized to the enum name: "justify" becomes
                    // "Justify".
                    value = char.ToUpperInvariant(value[0]) + value.Substring(1);
                }
                else if (property == "font-family" && !context.ReplaceFont && value.Length > 0)
                {
                    attribute = "FontFamily";
                    // The family keeps its case and only its quotes are removed, so "'My Font',
                    // serif" becomes "My Font, serif".
                    value = declaration.Substring(colon + 1).Trim().Replace("\"", "").Replace("'", "");
                }
                // The element's own presentation wins over its style.
                if (attribute != null && !attributes.ContainsKey(attribute))
                {
                    attributes[attribute] = value;
                }
            }

            foreach (var pair in attributes)
            {
                writer.WriteAttributeString(pair.Key, pair.Value);
            }
        }

        private static void WriteName(XmlWriter writer, string name, Context context)
        {
            // A name already used in this document would make the whole document fail to load.
            if (context.UsedNames.Add(name))
            {
                // Later elements with the same name get no name at all, so links reach the first
                // one.
                writer.WriteAttributeString("Name", name);
            }
        }

        /// <summary>
        /// Writes an image from the book: its bytes are put in the temporary folder and the image
        /// refers to that file, shrunk to fit the page.
        /// </summary>
        private static void WriteImage(XmlWriter writer, XmlElement image, Context context)
        {
            string src = image.GetAttribute("src");
            if (src.Length == 0)
            {
                // An SVG image gives its file in href, because the xlink: prefix was dropped when
                // parsing.
                src = image.GetAttribute("href");
            }
            MemoryStream stream;
            string key;
            try
            {
                // The src is resolved against the file's folder, which removes '..' parts. Then
                // '\' is turned to '/' and percent escapes are decoded to match the file system
                // keys.
                key = System.Web.HttpUtility.UrlDecode(Path.GetFullPath(Path.Combine(context.Directory, src)).Replace("\\", "/"));
            }
            catch (Exception e) when (e is ArgumentException || e is NotSupportedException)
            {
                // Not a file of the book (for example a web address).
                return;
            }
            // A missing src, or a file not in the book, writes nothing.
            if (src.Length == 0 || !context.FileSystem.TryGetValue(key, out stream))
            {
                return;
            }

            string path = key;
            // A file outside the temporary folder is written there under its file name only. A key
            // already inside that folder, or any key when there is no temporary folder, is used as
            // it is.
            if (!string.IsNullOrEmpty(context.TempRoot) && !Path.GetFullPath(key).StartsWith(Path.GetFullPath(context.TempRoot), StringComparison.OrdinalIgnoreCase))
            {
                path = Path.Combine(context.TempRoot, Path.GetFileName(key));
            }
            // An existing file is kept, so an image used many times is written once.
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, stream.ToArray());
            }

            writer.WriteStartElement("InlineUIContainer", XamlNamespace);
            writer.WriteStartElement("Image", XamlNamespace);
            writer.WriteAttributeString("Source", new Uri(Path.GetFullPath(path)).AbsoluteUri);
            writer.WriteAttributeString("Stretch", "Uniform");
            // DownOnly shrinks a large image to fit but never enlarges a small one.
            writer.WriteAttributeString("StretchDirection", "DownOnly");
            double size;
            // Only plain numbers are used. "100px" or "50%" fails to parse and leaves the size to
            // the image.
            if (double.TryParse(image.GetAttribute("width"), NumberStyles.Float, CultureInfo.InvariantCulture, out size) && size > 0)
            {
                writer.WriteAttributeString("Width", size.ToString(CultureInfo.InvariantCulture));
            }
            if (double.TryParse(image.GetAttribute("height"), NumberStyles.Float, CultureInfo.InvariantCulture, out size) && size > 0)
            {
                writer.WriteAttributeString("Height", size.ToString(CultureInfo.InvariantCulture));
            }
            // Images are kept to 90% of the page width and 80% of its height, so a 600 by 800 page
            // gives at most 540 by 640. A zero size sets no limit.
            if (context.Width > 0)
            {
                writer.WriteAttributeString("MaxWidth", (context.Width * 0.9).ToString(CultureInfo.InvariantCulture));
            }
            if (context.Height > 0)
            {
                writer.WriteAttributeString("MaxHeight", (context.Height * 0.8).ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        #endregion
    }
}
