using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using Allavik.ELibrary.Document.Epub;
using Allavik.ELibrary.Views;
using Allavik.Pattern.Mvvm;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Allavik.Tests
{
    /// <summary>
    /// Reading ePub books: the package index (container, OPF spine, NCX), the source's unzip
    /// helpers, and the XHTML to FlowDocument XAML conversion. The index reader pumps WinForms
    /// messages while it unpacks, so its tests need an X display (xvfb-run) under Mono.
    /// </summary>
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// Namespace of the produced XAML. Load binds it to the prefix "x" because XPath has no
        /// default namespace, so unprefixed steps would match nothing.
        /// </summary>
        private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private readonly string folder;

        public DocumentTests()
        {
            // xUnit makes a new instance for each test, so every test gets its own empty folder
            // and tests can run side by side without sharing files.
            this.folder = Path.Combine(Path.GetTempPath(), "allavik-document-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            // Recursive, because the tests write nested folders and files under it.
            Directory.Delete(this.folder, true);
        }

        #region Helpers

        /// <summary>
        /// Builds a zip in memory from name and text pairs, with the texts encoded as UTF-8.
        /// </summary>
        private static MemoryStream Zip(params KeyValuePair<string, string>[] entries)
        {
            var stream = new MemoryStream();
            // IsStreamOwner is false, so disposing the zip stream writes the central directory
            // without closing the MemoryStream that is returned.
            using (var zip = new ZipOutputStream(stream) { IsStreamOwner = false })
            {
                foreach (var entry in entries)
                {
                    var bytes = Encoding.UTF8.GetBytes(entry.Value);
                    zip.PutNextEntry(new ZipEntry(entry.Key));
                    zip.Write(bytes, 0, bytes.Length);
                    zip.CloseEntry();
                }
            }
            // Rewound only after the using block, once the archive is complete, so a reader sees
            // the whole archive from its first byte.
            stream.Position = 0;
            return stream;
        }

        private static KeyValuePair<string, string> Entry(string name, string text)
        {
            return new KeyValuePair<string, string>(name, text);
        }

        private static string Xhtml(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>t</title></head><body>"
                + body + "</body></html>";
        }

        private const string Container =
            "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\">"
            + "<rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>";

        /// <summary>
        /// Part 1 holds Section 1.1 as a nested navPoint, and Part 2 is listed twice for the same
        /// file. The tests expect the duplicate to be dropped from the index but kept in the
        /// rewritten NCX.
        /// </summary>
        private const string Ncx =
            "<?xml version=\"1.0\"?><ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><navMap>"
            + "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>Part 1</text></navLabel><content src=\"ch1.xhtml\"/>"
            + "<navPoint id=\"n2\" playOrder=\"2\"><navLabel><text>Section 1.1</text></navLabel><content src=\"ch1.xhtml#s11\"/></navPoint>"
            + "</navPoint>"
            + "<navPoint id=\"n3\" playOrder=\"3\"><navLabel><text>Part 2</text></navLabel><content src=\"ch2.xhtml\"/></navPoint>"
            + "<navPoint id=\"n4\" playOrder=\"4\"><navLabel><text>Part 2 again</text></navLabel><content src=\"ch2.xhtml\"/></navPoint>"
            + "</navMap></ncx>";

        /// <summary>
        /// An OPF whose manifest lists chapter 2 before chapter 1 while the spine reads 1, 2. The
        /// prefix is "" for plain tag names or "opf:" for prefixed ones.
        /// </summary>
        private static string Opf(string prefix, string spine)
        {
            // A prefixed OPF declares only the opf prefix, so its tags are in the namespace by
            // prefix, while plain tags get it as the default namespace.
            var ns = prefix.Length == 0 ? "xmlns=\"http://www.idpf.org/2007/opf\"" : "xmlns:opf=\"http://www.idpf.org/2007/opf\"";
            return "<?xml version=\"1.0\"?><" + prefix + "package " + ns + " version=\"2.0\">"
                + "<" + prefix + "manifest>"
                + "<" + prefix + "item id=\"c2\" href=\"ch2.xhtml\" media-type=\"application/xhtml+xml\"/>"
                + "<" + prefix + "item id=\"c1\" href=\"ch1.xhtml\" media-type=\"application/xhtml+xml\"/>"
                + "<" + prefix + "item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/>"
                + "</" + prefix + "manifest>"
                + "<" + prefix + "spine toc=\"ncx\">" + spine + "</" + prefix + "spine></" + prefix + "package>";
        }

        private static string Spine(string prefix, params string[] ids)
        {
            return string.Concat(ids.Select(id => "<" + prefix + "itemref idref=\"" + id + "\"/>"));
        }

        /// <summary>
        /// A complete book whose spine lists the given manifest ids. The manifest order is fixed as
        /// c2, c1, so only the spine decides the reading order. ch1 links to an id in ch2.
        /// </summary>
        private static MemoryStream Book(string prefix, params string[] spine)
        {
            return Zip(
                Entry("mimetype", "application/epub+zip"),
                Entry("META-INF/container.xml", Container),
                Entry("OEBPS/content.opf", Opf(prefix, Spine(prefix, spine))),
                Entry("OEBPS/toc.ncx", Ncx),
                Entry("OEBPS/ch1.xhtml", Xhtml("<h1>One</h1><p id=\"s11\">Text <a href=\"ch2.xhtml#end\">on</a></p>")),
                Entry("OEBPS/ch2.xhtml", Xhtml("<p id=\"end\">Two</p>")));
        }

        /// <summary>
        /// Calls a private static method of EpubDocumentSource by name. A misspelt name leaves
        /// method null and fails at Invoke. The inner exception is rethrown so assertions see the
        /// method's own exception type rather than TargetInvocationException.
        /// </summary>
        private static object CallPrivate(string name, params object[] arguments)
        {
            var method = typeof(EpubDocumentSource).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                return method.Invoke(null, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private string Convert(string body, Dictionary<string, MemoryStream> files, bool isAppend, Dictionary<string, string> names = null)
        {
            // The keys of files use forward slashes on every platform. The image test builds its
            // key the same way.
            var path = (this.folder + "/OEBPS/ch1.xhtml").Replace("\\", "/");
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(Xhtml(body)));
            // The index reader leaves the streams at their end.
            stream.Position = stream.Length;
            files[path] = stream;
            return HtmlToXamlConverter.ConvertHtmlToXaml(path, false, files, 600, 800, isAppend,
                names ?? new Dictionary<string, string>(), this.folder, false);
        }

        private static XmlDocument Load(string xaml, out XmlNamespaceManager ns)
        {
            var document = new XmlDocument();
            document.LoadXml(xaml);
            ns = new XmlNamespaceManager(document.NameTable);
            // The prefix every XPath query in these tests uses.
            ns.AddNamespace("x", Xaml);
            return document;
        }

        #endregion

        #region EPubIndexReader

        [Fact]
        public void IndexReaderFollowsTheSpineAndTheNestedNcx()
        {
            var reader = new EPubIndexReader();

            Assert.True(reader.ReadFile(Book("", "c1", "c2"), this.folder));

            var files = reader.GetFileLists().Values.Select(Path.GetFileName).ToArray();
            // The spine order c1, c2 wins over the manifest order c2, c1.
            Assert.Equal(new[] { "ch1.xhtml", "ch2.xhtml" }, files);
            // Part 2 again points at the same file as Part 2 and takes no index entry of its own.
            Assert.Equal(new[] { "Part 1", "Section 1.1", "Part 2" }, reader.GetIndexLists().Keys.ToArray());
            Assert.Equal(new[] { "feellink0000", "feellink0001", "feellink0002" }, reader.GetIndexLists().Values.ToArray());
            // Depth counts from 1. The nested navPoint gives Section 1.1 depth 2.
            Assert.Equal(new[] { 1, 2, 1 }, reader.GetIndexDepth().Values.ToArray());
            // The first entry for a file names the file as a whole.
            Assert.Equal("feellink0000", reader.GetIndexNames()["ch1.xhtml"]);
            // A link in the text gets the name its target element will carry.
            Assert.Equal("end", reader.GetIndexNames()["ch2.xhtml#end"]);
            // The rewritten NCX links each entry to its anchor, a second entry for the same file too.
            var ndx = new XmlDocument();
            ndx.LoadXml(reader.GetNdxValue());
            Assert.Equal(new[] { "#feellink0000", "#feellink0001", "#feellink0002", "#feellink0002" },
                ndx.GetElementsByTagName("content").Cast<XmlElement>().Select(c => c.GetAttribute("src")).ToArray());
        }

        [Fact]
        public void IndexReaderReadsPrefixedOpfTags()
        {
            var reader = new EPubIndexReader();

            // Spine c2, c1 reverses the order, which shows that the prefixed spine is read rather
            // than the manifest.
            Assert.True(reader.ReadFile(Book("opf:", "c2", "c1"), this.folder));

            Assert.Equal(new[] { "ch2.xhtml", "ch1.xhtml" }, reader.GetFileLists().Values.Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void IndexReaderRefusesABookWhoseSpineFilesAreMissing()
        {
            // The zip holds no chapter files, although the spine names c1.
            var book = Zip(
                Entry("META-INF/container.xml", Container),
                Entry("OEBPS/content.opf", Opf("", Spine("", "c1"))),
                Entry("OEBPS/toc.ncx", Ncx));

            Assert.False(new EPubIndexReader().ReadFile(book, this.folder));
        }

        #endregion

        #region EpubDocumentSource unzip helpers

        [Fact]
        public void UnzipWritesTheEntriesAndSkipsNamesOutsideTheFolder()
        {
            var target = Path.Combine(this.folder, "temp");
            // ../evil.txt would resolve to this.folder, one level above target.
            var package = Zip(
                Entry("OEBPS/ch1.xhtml", "one"),
                Entry("OEBPS/images/a.png", "png"),
                Entry("../evil.txt", "evil"));

            // Skipping the outside entry still counts as success.
            Assert.True((bool)CallPrivate("UnzipAndSaveContent", package, target, new Progress(false)));

            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "OEBPS", "ch1.xhtml")));
            Assert.Equal("png", File.ReadAllText(Path.Combine(target, "OEBPS", "images", "a.png")));
            Assert.False(File.Exists(Path.Combine(this.folder, "evil.txt")));
        }

        [Fact]
        public void UnzipStopsWhenCancelled()
        {
            var target = Path.Combine(this.folder, "temp");

            // The token is cancelled before the first entry, so the unzip returns false and writes
            // no later entry.
            Assert.False((bool)CallPrivate("UnzipAndSaveContent", Zip(Entry("a.txt", "a"), Entry("b.txt", "b")), target, new Progress(true)));

            Assert.False(File.Exists(Path.Combine(target, "b.txt")));
        }

        [Fact]
        public void FileListTakesTheFolderFilesBeforeTheSubfolders()
        {
            var root = Path.Combine(this.folder, "temp");
            Directory.CreateDirectory(Path.Combine(root, "sub", "deeper"));
            // Written deepest first, so the order of the result cannot come from creation order.
            File.WriteAllText(Path.Combine(root, "sub", "deeper", "c.txt"), "c");
            File.WriteAllText(Path.Combine(root, "sub", "b.txt"), "b");
            File.WriteAllText(Path.Combine(root, "a.txt"), "a");

            var files = (string[])CallPrivate("GetFileList", root);

            // The files of a folder come before those of its subfolders, here a, then b, then c.
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, files.Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void IsInsideFolderKeepsSiblingFoldersOut()
        {
            var root = Path.Combine(this.folder, "temp");

            Assert.True((bool)CallPrivate("IsInsideFolder", Path.Combine(root, "a.txt"), root));
            // temp2 starts with the same characters as temp. A plain prefix test on the path
            // strings would accept it, so the check has to compare whole folder names.
            Assert.False((bool)CallPrivate("IsInsideFolder", Path.Combine(this.folder, "temp2", "a.txt"), root));
        }

        #endregion

        #region HtmlToXamlConverter

        [Fact]
        public void ConverterTurnsXhtmlIntoFlowContent()
        {
            var files = new Dictionary<string, MemoryStream>();
            // The key holds a space while the img src escapes it as %20. The converter has to
            // unescape src and resolve it against the chapter's folder to find this stream.
            var image = (this.folder + "/OEBPS/images/a b.png").Replace("\\", "/");
            files[image] = new MemoryStream(new byte[] { 1, 2, 3 });
            // The chapter's own name, and the name that a link target will carry, as the index
            // reader supplies them.
            var names = new Dictionary<string, string> { { "ch1.xhtml", "feellink0000" }, { "ch2.xhtml#end", "end" } };

            var xaml = Convert(
                "<h1>Title &amp; more</h1>"
                + "<p>Plain <em>soft</em> <strong>hard</strong><br/><a href=\"ch2.xhtml#end\">next</a></p>"
                + "<p><img src=\"images/a%20b.png\" width=\"50\"/></p>"
                + "<ol><li>one</li><li>two</li></ol>"
                + "<table><tr><th>h</th><td colspan=\"2\">c</td></tr><tr><td>1</td><td>2</td><td>3</td></tr></table>"
                + "<p><a name=\"mark\">here</a></p>"
                + "<p style=\"text-align:center\"><b><h2 style=\"text-align:center\">t</h2></b></p>",
                files, false, names);

            XmlNamespaceManager ns;
            var document = Load(xaml, out ns);
            var section = document.DocumentElement;
            Assert.Equal("Section", section.LocalName);
            Assert.Equal("feellink0000", section.GetAttribute("Name"));
            // Not appended, so there is no page break.
            Assert.Equal("", section.GetAttribute("BreakPageBefore"));

            var heading = (XmlElement)section.SelectSingleNode("x:Paragraph[1]", ns);
            Assert.Equal("24", heading.GetAttribute("FontSize"));
            // The entity is decoded by the time it reaches the Run's Text.
            Assert.Equal("Title & more", ((XmlElement)heading.SelectSingleNode("x:Run", ns)).GetAttribute("Text"));

            var paragraph = section.SelectSingleNode("x:Paragraph[2]", ns);
            Assert.Equal("soft", ((XmlElement)paragraph.SelectSingleNode("x:Italic/x:Run", ns)).GetAttribute("Text"));
            Assert.Equal("hard", ((XmlElement)paragraph.SelectSingleNode("x:Bold/x:Run", ns)).GetAttribute("Text"));
            Assert.NotNull(paragraph.SelectSingleNode("x:LineBreak", ns));
            // The link to another chapter becomes a local anchor named by the names map.
            Assert.Equal("#end", ((XmlElement)paragraph.SelectSingleNode("x:Hyperlink", ns)).GetAttribute("NavigateUri"));

            var picture = (XmlElement)section.SelectSingleNode("x:Paragraph[3]/x:InlineUIContainer/x:Image", ns);
            Assert.Equal("50", picture.GetAttribute("Width"));
            // The image bytes are written to a file, and Source points at it by file URI.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(new Uri(picture.GetAttribute("Source")).LocalPath));

            var list = (XmlElement)section.SelectSingleNode("x:List", ns);
            Assert.Equal("Decimal", list.GetAttribute("MarkerStyle"));
            Assert.Equal(2, list.SelectNodes("x:ListItem/x:Paragraph", ns).Count);

            var table = section.SelectSingleNode("x:Table", ns);
            // The column count follows the widest row: 1 plus colspan 2 in the first row, and 3
            // cells in the second.
            Assert.Equal(3, table.SelectNodes("x:Table.Columns/x:TableColumn", ns).Count);
            Assert.Equal("2", ((XmlElement)table.SelectSingleNode("x:TableRowGroup/x:TableRow[1]/x:TableCell[2]", ns)).GetAttribute("ColumnSpan"));
            Assert.Equal(3, table.SelectNodes("x:TableRowGroup/x:TableRow[2]/x:TableCell", ns).Count);

            // An a with a name becomes a named Span.
            Assert.NotNull(section.SelectSingleNode("x:Paragraph/x:Span[@Name='mark']", ns));
            Assert.Equal("Center", ((XmlElement)section.SelectSingleNode("x:Paragraph[last()]", ns)).GetAttribute("TextAlignment"));
            // The nested h2 inside b carries text-align too, yet only Paragraph elements may get
            // TextAlignment.
            Assert.Null(section.SelectSingleNode("//*[local-name()!='Paragraph'][@TextAlignment]", ns));
        }

        [Fact]
        public void AppendedFilesStartANewPageAndNeverRepeatAName()
        {
            var files = new Dictionary<string, MemoryStream>();
            // The first conversion uses the name note.
            Convert("<p id=\"note\">first</p>", files, false);

            var xaml = Convert("<p id=\"note\">again</p>", files, true);

            XmlNamespaceManager ns;
            var section = Load(xaml, out ns).DocumentElement;
            // An appended file starts on a new page.
            Assert.Equal("True", section.GetAttribute("BreakPageBefore"));
            // The second id note is dropped instead of repeating a Name already used.
            Assert.Equal("", ((XmlElement)section.SelectSingleNode("x:Paragraph", ns)).GetAttribute("Name"));
        }

        #endregion

        private class Progress : IProgressMonitor
        {
            private readonly CancellationToken token;

            public Progress(bool cancelled)
            {
                // A token created with true is already cancelled and never changes.
                this.token = new CancellationToken(cancelled);
            }

            public object Header { get; set; }

            public CancellationToken CancellationToken
            {
                get { return this.token; }
            }

            public void Report(object value)
            {
            }
        }
    }
}
