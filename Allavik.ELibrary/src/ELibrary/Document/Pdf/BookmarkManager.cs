using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml;

namespace Allavik.ELibrary.Document.Pdf
{
    /// <summary>
    /// PDF 문서의 북마크를 관리하는 역할을 합니다.
    /// </summary>
    internal class BookmarkManager : IEnumerable<BookmarkItem>, INotifyCollectionChanged, IDisposable
    {
        // ====================================================================================================
        // ====================================================================================================
        // ====================================================================================================
        #region 멤버 변수 및 생성자, 소멸자


        private bool isDisposed;
        private PdfDocument document;
        /// <summary>
        /// Keyed by page number, so each page holds at most one bookmark and enumeration yields
        /// bookmarks in ascending page order.
        /// </summary>
        private SortedDictionary<int, BookmarkItem> items;

        /// <summary>
        /// BookmarkManager 형식의 새 인스턴스를 생성합니다.
        /// </summary>
        /// <param name="document">PDF 문서입니다.</param>
        public BookmarkManager(PdfDocument document)
        {
            if (document == null)
            {
                throw Error.ArgumentNull("document");
            }
            this.document = document;
            items = new SortedDictionary<int, BookmarkItem>();
        }

        /// <summary>
        /// BookmarkManager 형식에서 사용하는 Dispose 메서드를 호출하지 못한 관리되지 않는 관리되는 자원을 확보합니다.
        /// </summary>
        ~BookmarkManager()
        {
            // When Dispose() has already run, GC.SuppressFinalize normally keeps this from
            // running; the flag also skips the call if it does run.
            if (isDisposed)
            {
                return;
            }
            this.Dispose(false);
        }


        #endregion
        // ====================================================================================================
        // ====================================================================================================
        // ====================================================================================================
        #region 속성 및 메서드 - 북마크 관리


        /// <summary>
        /// 현재 개체가 이미 삭제되었는지의 여부를 반환합니다.
        /// </summary>
        public bool IsDisposed
        {
            get
            {
                return this.isDisposed;
            }
        }

        /// <summary>
        /// BookmarkManager 형식에서 사용하는 관리되지 않는 리소스를 확보합니다.
        /// </summary>
        /// <param name="disposing">
        /// 소멸자 호출 시 true를 전달하면 자체에 정의되어 있는 개체까지 제거됩니다.
        /// false를 전달하면 상속되어 사용되는 개체까지 모두 제거됩니다.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// BookmarkManager에서 사용하는 관리되지 않는 리소스를 확보합니다.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }
            // isDisposed is set only after Dispose(true) returns, so if that call throws, the
            // object is still not marked disposed and a later Dispose() runs it again.
            Dispose(true);
            GC.SuppressFinalize(this);
            isDisposed = true;
        }

        /// <summary>
        /// 북마크 가능 여부를 확인합니다.
        /// </summary>
        /// <param name="pageNumber">북마크 가능 여부를 확인하는 PDF의 페이지 번호입니다.</param>
        /// <returns>북마크되어 있으면 true, 그렇지 않으면 false.</returns>
        public bool IsPageBookmarked(int pageNumber)
        {
            if (this.IsDisposed)
            {
                throw Error.ObjectDisposed("this");
            }
            // Only the in-memory map is consulted, not the bookmark list stored in the PDF.
            return items.ContainsKey(pageNumber);
        }

        /// <summary>
        /// 북마크를 시도합니다.
        /// </summary>
        /// <param name="pageNumber">북마크를 시도하는 PDF의 페이지 번호입니다.</param>
        public void ToggleBookmark(int pageNumber)
        {
            if (this.IsDisposed)
            {
                throw Error.ObjectDisposed("this");
            }

            // Removing goes through Remove, which also deletes the page's entries in the PDF.
            // Adding always writes to the PDF because isInsertToPdf is true.
            if (items.ContainsKey(pageNumber))
            {
                this.Remove(pageNumber);
            }
            else
            {
                this.AddBookmark(pageNumber, true);
            }
        }

        /// <summary>
        /// 북마크를 추가합니다.
        /// </summary>
        /// <param name="pageNumber">북마크를 추가하는 PDF의 페이지 번호입니다.</param>
        /// <param name="isInsertToPdf">
        /// PageInfo.File에 저장된 PDF 파일에 북마크 정보를 삽입할 수 있으면 true, 그렇지 않으면 false.
        /// </param>
        [Obsolete("매개 변수 'isInsertToPdf'가 제거된 버전으로 교체 가능합니다.")]
        public void AddBookmark(int pageNumber, bool isInsertToPdf)
        {
            if (this.IsDisposed)
            {
                throw Error.ObjectDisposed("this");
            }

            // An already bookmarked page is left as it is, and its date and colour are not
            // replaced.
            if (!items.ContainsKey(pageNumber))
            {
                Bookmark mark = new Bookmark
                {
                    PageNumber = pageNumber,
                    Bookmarked = DateTime.Now,
                    Color = this.document.InitialBookmarkColor,
                };
                // When this is false, only the in-memory map gets the bookmark, and the PDF has no
                // entry for the page.
                if (isInsertToPdf)
                {
                    EZPDFBookS20.EZPDF_AddBookmarkExW(
                        this.document.Handle,
                        pageNumber,
                        string.Empty,
                        string.Format(
                            "#{0:X2}{1:X2}{2:X2}",
                            mark.Color.R,
                            mark.Color.G,
                            mark.Color.B));
                }
                // The item is stored after the native call, so if that call throws, the map stays
                // unchanged.
                items[pageNumber] = new BookmarkItem(document, mark);
            }
            // Reset is raised even when nothing was added, so listeners refresh on every call.
            OnCollectionChanged(resetEvent);
        }

        /// <summary>
        /// 북마크를 추가합니다.
        /// </summary>
        /// <param name="pageNumber">북마크를 추가하는 PDF의 페이지 번호입니다.</param>
        /// <param name="date">완료 예정일입니다.</param>
        /// <param name="color">북마크의 색상입니다.</param>
        public void AddBookmark(int pageNumber, DateTime date, int color)
        {
            if (this.IsDisposed)
            {
                throw Error.ObjectDisposed("this");
            }

            if (!items.ContainsKey(pageNumber)) // 미북마크
            {
                Bookmark mark = new Bookmark
                {
                    PageNumber = pageNumber,
                    Bookmarked = date,
                    ColorValue = color,
                };
                EZPDFBookS20.EZPDF_AddBookmarkExW(
                    this.document.Handle,
                    pageNumber,
                    string.Empty,
                    string.Format("#{0:X2}{1:X2}{2:X2}",
                        mark.Color.R,
                        mark.Color.G,
                        mark.Color.B));
                items[pageNumber] = new BookmarkItem(document, mark);
            }
            OnCollectionChanged(resetEvent);
        }

        /// <summary>
        /// 북마크를 삭제합니다.
        /// </summary>
        /// <param name="pageNumber">북마크를 삭제하는 PDF의 페이지 번호입니다.</param>
        /// <param name="isDeleteToPdf">
        /// PageInfo.File에 저장된 PDF 파일에 북마크 정보를 삭제할 수 있으면 true, 그렇지 않으면 false.
        /// </param>
        [Obsolete("매개 변수 'isInsertToPdf'가 제거된 버전으로 교체 가능합니다.")]
        public void DeleteBookmark(int pageNumber, bool isDeleteToPdf)
        {
            if (this.IsDisposed)
            {
                throw Error.ObjectDisposed("this");
            }

            if (items.ContainsKey(pageNumber))
            {
                if (isDeleteToPdf)
                {
                    // The native list is indexed by position, so entries for the page are found by
                    // comparing each entry's page number. It is walked from the end, because a
                    // deletion shifts the later entries down by one.
                    var count = EZPDFBookS20.EZPDF_CountBookmark(document.Handle);
                    for (var index = count - 1; index >= 0; index--)
                    {
                        if (pageNumber == EZPDFBookS20.EZPDF_GetBookmarkPage(document.Handle, index))
                        {
                            EZPDFBookS20.EZPDF_DeleteBookmarkEx(document.Handle, index);
                        }
                    }
                }
                // The page is removed from the map whether or not the PDF was touched.
                items.Remove(pageNumber);
            }
            OnCollectionChanged(resetEvent);
        }

        /// <summary>
        /// 북마크를 삭제합니다.
        /// </summary>
        /// <param name="pageNumber">북마크를 삭제하는 PDF의 페이지 번호입니다.</param>
        public void Remove(int pageNumber)
        {
            if (this.IsDisposed)
            {
                throw Error.ObjectDisposed("this");
            }

            // An unbookmarked page deletes nothing, but Reset is still raised.
            if (items.ContainsKey(pageNumber))
            {
                // Walked from the end, because a deletion shifts the later entries down by one.
                var count = EZPDFBookS20.EZPDF_CountBookmark(document.Handle);
                for (var index = count - 1; index >= 0; index--)
                {
                    if (pageNumber == EZPDFBookS20.EZPDF_GetBookmarkPage(document.Handle, index))
                    {
                        EZPDFBookS20.EZPDF_DeleteBookmarkEx(document.Handle, index);
                    }
                }
                items.Remove(pageNumber);
            }
            OnCollectionChanged(resetEvent);
        }

        /// <summary>
        /// 북마크 아이콘의 색상을 변경합니다.
        /// </summary>
        /// <param name="pageNumber">북마크 아이콘의 색상을 변경할 PDF의 페이지 번호입니다.</param>
        /// <param name="color">북마크의 색상입니다.</param>
        public void ChangeBookmarkColor(int pageNumber, Color color)
        {
            // No disposed check and no event. Only the first matching PDF entry is recoloured, and
            // the in-memory Bookmark keeps whatever colour its caller set.
            if (items.ContainsKey(pageNumber))
            {
                var count = EZPDFBookS20.EZPDF_CountBookmark(document.Handle);
                for (var index = 0; index < count; index++)
                {
                    if (pageNumber == EZPDFBookS20.EZPDF_GetBookmarkPage(document.Handle, index))
                    {
                        EZPDFBookS20.EZPDF_SetBookmarkColorW(document.Viewer.Handle, index, string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 북마크의 목록에서 특정한 페이지 번호의 북마크를 반환합니다. 만약 북마크가 아니면 null을 반환합니다.
        /// </summary>
        /// <param name="pageNumber">검색할 북마크의 PDF의 페이지 번호입니다.</param>
        /// <returns>특정한 페이지 번호의 북마크</returns>
        internal BookmarkItem this[int pageNumber]
        {
            get
            {
                BookmarkItem item;
                // Returns null for a page without a bookmark instead of throwing.
                if (!items.TryGetValue(pageNumber, out item))
                {
                    return null;
                }
                return item;
            }
        }

        /// <summary>
        /// 북마크 아이템의 컬렉션을 반환합니다.
        /// </summary>
        /// <returns>북마크 아이템의 컬렉션입니다.</returns>
        public IEnumerator<BookmarkItem> GetEnumerator()
        {
            // After disposal, enumeration yields nothing instead of throwing.
            if (IsDisposed)
            {
                return Enumerable.Empty<BookmarkItem>().GetEnumerator();
            }
            // This enumerates the live values, so adding or removing a bookmark during enumeration
            // makes SortedDictionary throw InvalidOperationException.
            return items.Values.GetEnumerator();
        }

        /// <summary>
        /// 북마크 아이템의 컬렉션을 반환합니다.
        /// </summary>
        /// <returns>북마크 아이템의 컬렉션입니다.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }


        #endregion
        // ====================================================================================================
        // ====================================================================================================
        // ====================================================================================================
        #region 속성 및 메서드 - 파일 입출력 기능


        public void SaveBookMark(string contentId, string path)
        {
            // With no bookmarks and no file nothing is written; an existing file loses this content's rows.
            if (this.items.Count < 1 && !File.Exists(path))
                return;

            DataTable dt = null;
            // The file is loaded with isAdd false so that rows of other contents are kept and
            // nothing is added to this manager again.
            if (File.Exists(path))
                dt = LoadBookMark(contentId, path, isAdd: false);
            else
                dt = CreateTable();

            // The matching rows are copied to a list first, so removing them does not change the
            // table under a running query.
            var list = dt.AsEnumerable().Where(x => x.Field<string>("ContentId") == contentId).ToList();
            int cnt = list.Count;

            for (int i = cnt - 1; i >= 0; i--)
                dt.Rows.Remove(list[i]);


            //북마크 정보 추가
            foreach (BookmarkItem it in items.Values)
            {
                AddRow(dt, it.Model<Bookmark>(), contentId);
            }
            // The whole file is rewritten with the rows of every content.
            dt.WriteXml(path);
        }


        public DataTable LoadBookMark(string contentId, string path, bool isAdd = true)
        {
            DataTable dt = CreateTable();

            using (var fs = File.OpenRead(path))
            {
                using (var stream = new MemoryStream())
                {

                    byte[] bytes;
                    byte[] buf = new byte[1024];
                    int recv;
                    // Copies the file in 1024-byte blocks until Read returns 0, then decodes the
                    // whole buffer as UTF-8.
                    while ((recv = fs.Read(buf, 0, buf.Length)) > 0)
                    {
                        stream.Write(buf, 0, recv);
                    }

                    bytes = stream.ToArray();
                    var sr = new StringReader(Encoding.UTF8.GetString(bytes));
                    // The table is placed in a DataSet so that ReadXml fills it by its name
                    // "Bookmark". IgnoreSchema maps elements onto the predefined string columns.
                    var ds = new DataSet() { Tables = { dt } };
                    // A DTD in the file makes XmlReader throw, and no external resources are
                    // resolved.
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (var reader = XmlReader.Create(sr, settings))
                    {
                        ds.ReadXml(reader, XmlReadMode.IgnoreSchema);
                    }
                }
            }

            // SaveBookMark passes false so it gets the rows without adding bookmarks.
            if (isAdd)
            {
                var list = dt.AsEnumerable().Where(x => x.Field<string>("ContentId") == contentId);
                foreach (var item in list)
                {
                    // A missing or malformed value makes the parse throw, and rows handled earlier
                    // in the loop have already been added.
                    var pageNumber = int.Parse(item.Field<string>("PageNumber"));
                    // The date is stored as Ticks, and new DateTime(long) gives
                    // DateTimeKind.Unspecified, so the original Kind is not kept.
                    var bookmarked = new DateTime(long.Parse(item.Field<string>("Bookmarked")));
                    var colorValue = int.Parse(item.Field<string>("ColorValue"));

                    // Each restored row is written into the PDF and raises its own Reset.
                    AddBookmark(pageNumber, bookmarked, colorValue);
                }
            }
            return dt;
        }

        /// <summary>
        /// Every column is a string, so values are written as text and parsed back on load.
        /// </summary>
        private DataTable CreateTable()
        {

            DataTable dtbl = new DataTable();
            dtbl.TableName = "Bookmark";

            var contentIdColumn = new DataColumn("ContentId");
            var pageNumberColumn = new DataColumn("PageNumber");
            var bookmarkedColumn = new DataColumn("Bookmarked");
            var colorColumn = new DataColumn("ColorValue");

            contentIdColumn.DataType = System.Type.GetType("System.String");
            pageNumberColumn.DataType = System.Type.GetType("System.String");
            bookmarkedColumn.DataType = System.Type.GetType("System.String");
            colorColumn.DataType = System.Type.GetType("System.String");

            dtbl.Columns.Add(contentIdColumn);
            dtbl.Columns.Add(pageNumberColumn);
            dtbl.Columns.Add(bookmarkedColumn);
            dtbl.Columns.Add(colorColumn);
            return dtbl;
        }

        
        private void AddRow(DataTable table, Bookmark mark, string contentId)
        {
            var row = table.NewRow();
            row.SetField("ContentId", contentId);
            row.SetField("PageNumber", mark.PageNumber.ToString());
            // Ticks keep full precision as an integer string.
            row.SetField("Bookmarked", mark.Bookmarked.Ticks.ToString());
            row.SetField("ColorValue", mark.ColorValue.ToString());
            table.Rows.Add(row);
        }

        #endregion


        static readonly NotifyCollectionChangedEventArgs resetEvent = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
    }
}
