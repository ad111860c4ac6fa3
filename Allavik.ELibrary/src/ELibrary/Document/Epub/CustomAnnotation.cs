using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// ePub 리더의 주석(하이라이트, 메모, 밑줄)과 책갈피, 목차 위치를 관리합니다. 주석과 책갈피는 <c>.fan</c> 파일에 보관됩니다.
    /// </summary>
    public static class CustomAnnotation
    {
        private const string BaseNamespace = "http://schemas.microsoft.com/windows/annotations/2003/11/base";

        private static FlowDocumentReader reader;
        private static AnnotationService service;
        private static Stream storeStream;

        /// <summary>리더의 주석 저장소입니다. 초기화 전에는 <c>null</c>입니다.</summary>
        public static AnnotationStore store;

        /// <summary>하이라이트, 메모, 밑줄 목록입니다.</summary>
        public static List<CustomAnnoInfo> listannos = new List<CustomAnnoInfo>();

        /// <summary>책갈피 목록입니다.</summary>
        public static List<CustomBookMark> bookmarkList = new List<CustomBookMark>();

        /// <summary>목차 목록입니다.</summary>
        public static List<CustomIndex> listindex = new List<CustomIndex>();

        /// <summary>
        /// Null when the document's paginator is not a DynamicDocumentPaginator. UpdatePage checks
        /// for that before it pages.
        /// </summary>
        private static DynamicDocumentPaginator Paginator
        {
            get { return ((IDocumentPaginatorSource)reader.Document).DocumentPaginator as DynamicDocumentPaginator; }
        }

        /// <summary>
        /// Offsets count symbols from ContentStart. An offset past the content falls back to
        /// ContentEnd, so a range ending at the document end still gets an end position.
        /// </summary>
        private static TextPointer PositionAt(int offset)
        {
            return reader.Document.ContentStart.GetPositionAtOffset(offset) ?? reader.Document.ContentEnd;
        }

        /// <summary>
        /// GetPageNumber is zero-based and the lists store one-based pages, so the first page gives
        /// 1.
        /// </summary>
        private static int PageOf(TextPointer position)
        {
            return Paginator.GetPageNumber(position) + 1;
        }

        /// <summary>
        /// 리더에 주석 서비스를 켜고 지정된 파일을 저장소로 씁니다.
        /// </summary>
        public static void InitAnnotation(FlowDocumentReader flowReader, string xmlStorePath)
        {
            // Releases any earlier service and stream, so a second init does not leave the
            // previous file open.
            UninitAnnotation();
            reader = flowReader;
            // Reuses the AnnotationService already attached to the reader instead of creating a
            // second one.
            service = AnnotationService.GetService(flowReader) ?? new AnnotationService(flowReader);
            // FileMode.Create truncates the store file, so each init starts with an empty store.
            // Highlights and memos come back only when SyncUnderLine re-adds them from the .fan
            // file.
            storeStream = new FileStream(xmlStorePath, FileMode.Create, FileAccess.ReadWrite);
            // AutoFlush writes each store change to the stream as it happens.
            store = new XmlStreamStore(storeStream) { AutoFlush = true };
            service.Enable(store);
        }

        /// <summary>
        /// 주석 서비스를 끄고 저장소 파일을 닫습니다.
        /// </summary>
        public static void UninitAnnotation()
        {
            // Flushes before Disable so pending changes reach the stream before it is closed
            // below.
            if (service != null && service.IsEnabled)
            {
                service.Store.Flush();
                service.Disable();
            }
            if (storeStream != null)
            {
                storeStream.Close();
                storeStream = null;
            }
            // Clears the public field so SyncUnderLine and ApplyViewMode skip store work while no
            // store is active.
            store = null;
        }

        /// <summary>
        /// 주석과 책갈피를 <c>.fan</c> 파일에 씁니다.
        /// </summary>
        public static void ExportFile(string fanPath, string docId)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("CustomAnnotation");
            root.SetAttribute("version", "1.0");
            root.SetAttribute("docid", docId);
            doc.AppendChild(root);

            foreach (var info in listannos)
            {
                var e = doc.CreateElement("Annotation");
                e.SetAttribute("Type", info.AnnoType.ToString());
                e.SetAttribute("Guid", info.Guid);
                // Times are written as invariant-culture ticks so they read back the same under
                // any locale. The value rebuilt from ticks has DateTimeKind.Unspecified.
                e.SetAttribute("CreationTime", info.CreationTime.Ticks.ToString(CultureInfo.InvariantCulture));
                // Start and End are symbol offsets from ContentStart, and they only line up with
                // the same document content.
                e.SetAttribute("Start", info.TextStartPosition.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("End", info.TextEndPosition.ToString(CultureInfo.InvariantCulture));
                // Page and PercentPage are written, but SyncUnderLine does not read them back.
                // UpdatePage recomputes them.
                e.SetAttribute("Page", info.Currentpage.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("PercentPage", info.PercentPage.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("Text", info.Text ?? string.Empty);
                e.SetAttribute("MemoSelText", info.MemoSelText ?? string.Empty);
                root.AppendChild(e);
            }

            foreach (var bookmark in bookmarkList)
            {
                var e = doc.CreateElement("BookMark");
                e.SetAttribute("Page", bookmark.CurrentPage.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("PercentPage", bookmark.mPercentPage.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("CreateTime", bookmark.CreateTime.Ticks.ToString(CultureInfo.InvariantCulture));
                // This is the "#AARRGGBB" form that ColorConverter parses back in SyncUnderLine.
                // For example, opaque red is "#FFFF0000".
                e.SetAttribute("Color", bookmark.BookMarkColor.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("Text", bookmark.Text ?? string.Empty);
                e.SetAttribute("PercentInChapter", bookmark.PercentInChapter.ToString(CultureInfo.InvariantCulture));
                e.SetAttribute("ChapterIndex", bookmark.ChapterIndex.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(e);
            }

            // Overwrites any existing file at fanPath.
            doc.Save(fanPath);
        }

        /// <summary>
        /// <c>.fan</c> 파일을 읽어 밑줄을 다시 긋고 하이라이트, 메모, 책갈피를 다시 추가합니다.
        /// </summary>
        public static void SyncUnderLine(string fanPath)
        {
            // Without a reader there is no document to map offsets onto. A file that does not
            // exist leaves the lists as they were.
            if (reader == null || !File.Exists(fanPath))
            {
                return;
            }

            // A null resolver stops DTDs and external entities named in the file from being
            // fetched.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(fanPath);
            // The total symbol count of the document is the upper bound for a stored End offset.
            int length = reader.Document.ContentStart.GetOffsetToPosition(reader.Document.ContentEnd);
            // The lists are cleared only after Load succeeds, so a malformed file leaves them
            // intact. A bad attribute value below throws with the lists partly rebuilt.
            listannos.Clear();
            bookmarkList.Clear();

            foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("Annotation"))
            {
                var info = new CustomAnnoInfo
                {
                    AnnoType = (CustomAnnoType)Enum.Parse(typeof(CustomAnnoType), e.GetAttribute("Type")),
                    Guid = e.GetAttribute("Guid"),
                    CreationTime = new DateTime(long.Parse(e.GetAttribute("CreationTime"), CultureInfo.InvariantCulture)),
                    TextStartPosition = int.Parse(e.GetAttribute("Start"), CultureInfo.InvariantCulture),
                    TextEndPosition = int.Parse(e.GetAttribute("End"), CultureInfo.InvariantCulture),
                    Text = e.GetAttribute("Text"),
                    MemoSelText = e.GetAttribute("MemoSelText"),
                };
                // Offsets saved for another layout of the book cannot be placed.
                if (info.TextEndPosition > length || info.TextStartPosition >= info.TextEndPosition)
                {
                    continue;
                }
                info.TextRange = new TextRange(PositionAt(info.TextStartPosition), PositionAt(info.TextEndPosition));
                info.OriginalLength = info.TextEndPosition - info.TextStartPosition;
                listannos.Add(info);

                // Underlines are drawn directly on the text as decorations and never enter the
                // annotation store.
                if (info.AnnoType == CustomAnnoType.Underline)
                {
                    // Keeps the range's formatting as it was before the decoration is applied.
                    info.TextRange.Save(info.OriginalContent, DataFormats.XamlPackage);
                    info.TextRange.ApplyPropertyValue(Inline.TextDecorationsProperty, GetTextDeco());
                }
                else if (store != null && store.GetAnnotation(System.Guid.Parse(info.Guid)) == null)
                {
                    // Adds the annotation only when its Guid is not already in the store, so
                    // syncing twice does not duplicate it. Guid.Parse throws on a malformed Guid
                    // attribute.
                    store.AddAnnotation(ConvertToAnnotation(info));
                }
            }

            // Bookmarks carry no text offset, so they get no length check.
            foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("BookMark"))
            {
                bookmarkList.Add(new CustomBookMark
                {
                    CurrentPage = int.Parse(e.GetAttribute("Page"), CultureInfo.InvariantCulture),
                    mPercentPage = double.Parse(e.GetAttribute("PercentPage"), CultureInfo.InvariantCulture),
                    CreateTime = new DateTime(long.Parse(e.GetAttribute("CreateTime"), CultureInfo.InvariantCulture)),
                    BookMarkColor = (Color)ColorConverter.ConvertFromString(e.GetAttribute("Color")),
                    Text = e.GetAttribute("Text"),
                    PercentInChapter = double.Parse(e.GetAttribute("PercentInChapter"), CultureInfo.InvariantCulture),
                    ChapterIndex = int.Parse(e.GetAttribute("ChapterIndex"), CultureInfo.InvariantCulture),
                });
            }
        }

        /// <summary>
        /// 페이지가 다시 계산된 뒤 목차, 주석, 책갈피의 페이지를 갱신합니다.
        /// </summary>
        public static void UpdatePage()
        {
            if (reader == null || Paginator == null)
            {
                return;
            }
            // The floor of 1 keeps the divisions below finite while pagination has produced no
            // pages.
            int pageCount = Math.Max(1, Paginator.PageCount);

            foreach (var index in listindex)
            {
                // An entry whose name is not found, or is not a TextElement, falls back to page 1.
                var element = reader.Document.FindName(index.Name) as TextElement;
                index.PageNumber = element != null ? PageOf(element.ContentStart) : 1;
            }

            foreach (var info in listannos)
            {
                info.Currentpage = PageOf(PositionAt(info.TextStartPosition));
                // For example, page 3 of 12 gives 0.25, and the last page gives 1.0.
                info.PercentPage = (double)info.Currentpage / pageCount;
            }

            foreach (var bookmark in bookmarkList)
            {
                // Bookmarks follow repagination by their saved ratio. For example, 0.25 of 40
                // pages gives page 10. The result is clamped to the range 1 to pageCount.
                bookmark.CurrentPage = Math.Max(1, Math.Min(pageCount, (int)Math.Round(bookmark.mPercentPage * pageCount)));
            }
        }

        /// <summary>
        /// 지정된 종류의 주석만 보이게 합니다.
        /// </summary>
        public static void ApplyViewMode(AnnoViewMode mode)
        {
            foreach (var info in listannos)
            {
                // AnnoViewMode is used as bit flags against the CustomAnnoType values, so the two
                // enums must share bit values.
                bool visible = ((int)mode & (int)info.AnnoType) != 0;
                if (info.AnnoType == CustomAnnoType.Underline)
                {
                    if (info.TextRange != null)
                    {
                        // Hiding applies an empty collection, which also removes any underline the
                        // text carried before.
                        info.TextRange.ApplyPropertyValue(Inline.TextDecorationsProperty, visible ? GetTextDeco() : new TextDecorationCollection());
                    }
                }
                else if (store != null)
                {
                    var guid = System.Guid.Parse(info.Guid);
                    // Hidden highlights and memos are deleted from the store and rebuilt from the
                    // list when shown again.
                    if (!visible && store.GetAnnotation(guid) != null)
                    {
                        store.DeleteAnnotation(guid);
                    }
                    else if (visible && store.GetAnnotation(guid) == null)
                    {
                        store.AddAnnotation(ConvertToAnnotation(info));
                    }
                }
            }
        }

        /// <summary>
        /// 목차 제목과 이름, 깊이로 목차 목록을 다시 만듭니다.
        /// </summary>
        public static void SyncIndex(Dictionary<string, string> textToAnchor, Dictionary<string, int> textToDepth)
        {
            // The list is always cleared, so a null map leaves the table of contents empty.
            listindex.Clear();
            if (textToAnchor == null)
            {
                return;
            }
            // The list order follows the enumeration order of textToAnchor. AddBookMark expects
            // entries in page order when it picks a chapter.
            foreach (var pair in textToAnchor)
            {
                int depth;
                listindex.Add(new CustomIndex
                {
                    Title = pair.Key,
                    Name = pair.Value,
                    Depth = textToDepth != null && textToDepth.TryGetValue(pair.Key, out depth) ? depth : 1,
                    PageNumber = 1,
                });
            }
        }

        /// <summary>
        /// 메모 내용(XAML)을 일반 텍스트로 바꿉니다. XAML이 아니면 그대로 돌려줍니다.
        /// </summary>
        public static string GetSectionToText(string xaml)
        {
            try
            {
                // Markup that parses to anything other than a TextElement is returned unchanged.
                // Only XamlParseException is caught, and other exceptions propagate.
                var section = XamlReader.Parse(xaml) as TextElement;
                return section == null ? xaml : new TextRange(section.ContentStart, section.ContentEnd).Text;
            }
            catch (XamlParseException)
            {
                return xaml;
            }
        }

        /// <summary>
        /// 저장소의 주석이 바뀌면 목록의 메모 내용을 맞춥니다. 목록에 있는 주석이면 true입니다.
        /// </summary>
        public static bool UpdateAnnotation(Annotation annotation)
        {
            // Matching compares Guid strings. Guid.ToString gives the lowercase hyphenated form,
            // so a stored Guid in another case or format is not found.
            var info = listannos.Find(a => a.Guid == annotation.Id.ToString());
            if (info == null)
            {
                return false;
            }
            if (info.AnnoType == CustomAnnoType.Memo)
            {
                foreach (var cargo in annotation.Cargos)
                {
                    // Only the first content element of each cargo is checked. If several cargos
                    // match, the last one sets the text.
                    if (cargo.Contents.Count > 0 && cargo.Contents[0].Name == "anb:Text")
                    {
                        info.Text = GetSectionToText(cargo.Contents[0].InnerText);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 목록의 하이라이트나 메모를 저장소에 넣을 주석으로 만듭니다.
        /// </summary>
        public static Annotation ConvertToAnnotation(CustomAnnoInfo info)
        {
            // Memos become TextStickyNote and everything else becomes Highlight, both in the base
            // annotation namespace that the annotation service recognizes.
            var typeName = new XmlQualifiedName(info.AnnoType == CustomAnnoType.Memo ? "TextStickyNote" : "Highlight", BaseNamespace);
            // The last-modified time is set to now on every conversion, including re-adds from
            // ApplyViewMode.
            var annotation = new Annotation(typeName, System.Guid.Parse(info.Guid), info.CreationTime, DateTime.Now);

            // The locator pairs a DataId part with a CharacterRange of one segment "start,end",
            // for example "120,185". It uses the same symbol offsets as TextStartPosition and
            // TextEndPosition.
            var dataId = new ContentLocatorPart(new XmlQualifiedName("DataId", BaseNamespace));
            dataId.NameValuePairs.Add("Value", "FlowDocument");
            var range = new ContentLocatorPart(new XmlQualifiedName("CharacterRange", BaseNamespace));
            range.NameValuePairs.Add("Segment0", info.TextStartPosition + "," + info.TextEndPosition);
            range.NameValuePairs.Add("Count", "1");

            var locator = new ContentLocator();
            locator.Parts.Add(dataId);
            locator.Parts.Add(range);
            var anchor = new AnnotationResource();
            anchor.ContentLocators.Add(locator);
            annotation.Anchors.Add(anchor);
            return annotation;
        }

        /// <summary>
        /// 밑줄 장식을 만듭니다.
        /// </summary>
        public static TextDecorationCollection GetTextDeco()
        {
            var underline = new TextDecoration(TextDecorationLocation.Underline, new Pen(Brushes.Red, 1.5), 1, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended);
            return new TextDecorationCollection { underline };
        }

        /// <summary>
        /// 지정된 페이지에 책갈피를 추가합니다. 이미 책갈피가 있는 페이지면 아무것도 하지 않습니다.
        /// </summary>
        public static void AddBookMark(int page, Color color, EpubDocument document)
        {
            // Duplicates are judged by page number alone, so a page holds at most one bookmark.
            if (bookmarkList.Any(b => b.CurrentPage == page))
            {
                return;
            }

            var flowReader = document.FlowDocument;
            // The same floor of 1 as UpdatePage keeps the ratio finite before pagination.
            int pageCount = Math.Max(1, flowReader.PageCount);
            var bookmark = new CustomBookMark
            {
                CurrentPage = page,
                BookMarkColor = color,
                CreateTime = DateTime.Now,
                mPercentPage = (double)page / pageCount,
                Text = string.Empty,
            };

            var paginator = ((IDocumentPaginatorSource)flowReader.Document).DocumentPaginator as DynamicDocumentPaginator;
            // GetPage takes a zero-based index, hence page - 1. A page below 1, or a position that
            // is not a TextPointer, leaves Text empty.
            var start = paginator != null && page >= 1 ? paginator.GetPagePosition(paginator.GetPage(page - 1)) as TextPointer : null;
            if (start != null)
            {
                // Reads up to 200 symbols from the page start and trims them. At most 50
                // characters are kept as the preview.
                var text = new TextRange(start, start.GetPositionAtOffset(200) ?? flowReader.Document.ContentEnd).Text.Trim();
                bookmark.Text = text.Length > 50 ? text.Substring(0, 50) : text;
            }

            // The chapter is the last index entry that starts on or before the page.
            var chapter = listindex.LastOrDefault(i => i.PageNumber <= page);
            if (chapter != null)
            {
                int chapterIndex = listindex.IndexOf(chapter);
                // A chapter runs to the first later entry on a later page. The last chapter runs
                // to the end, so a chapter starting on page 30 of 40 spans 11 pages.
                var next = listindex.Skip(chapterIndex + 1).FirstOrDefault(i => i.PageNumber > chapter.PageNumber);
                int chapterPages = Math.Max(1, (next != null ? next.PageNumber : pageCount + 1) - chapter.PageNumber);
                bookmark.ChapterIndex = chapterIndex;
                // For example, page 35 in an 11-page chapter starting on page 30 gives 5/11, about
                // 0.45. When no entry starts on or before the page, ChapterIndex and
                // PercentInChapter keep their defaults.
                bookmark.PercentInChapter = (double)(page - chapter.PageNumber) / chapterPages;
            }

            bookmarkList.Add(bookmark);
        }

        public static void RemoveBookMark(CustomBookMark bookmark)
        {
            bookmarkList.Remove(bookmark);
        }

        public static void RemoveBookMark(int page)
        {
            // Removes every bookmark on that page.
            bookmarkList.RemoveAll(b => b.CurrentPage == page);
        }

        /// <summary>
        /// 지금 보이는 페이지(두 쪽 보기면 두 페이지)의 책갈피를 가져옵니다.
        /// </summary>
        public static IEnumerable<CustomBookMark> GetBookmarksInCurrentPage(EpubDocument document)
        {
            var flowReader = document.FlowDocument;
            int page = flowReader.PageNumber;
            bool twoPages = flowReader.ViewingMode == FlowDocumentReaderViewingMode.TwoPage;
            // In two-page view the second visible page is PageNumber + 1. ToList snapshots the
            // result so later list changes do not affect it.
            return bookmarkList.Where(b => b.CurrentPage == page || (twoPages && b.CurrentPage == page + 1)).ToList();
        }
    }
}
