/*
 * Wraps a PDF opened in the native viewer behind a PdfViewer handle and exposes it to WPF binding:
 * page count, current page, bookmarks, text search, lazily built page thumbnails and a dictionary
 * lookup mode. The constructor loads the source bytes into the native viewer, then builds the
 * command set, preview collection, bookmark manager and search result, and subscribes to the
 * viewer's native events and thumbnail size changes. Native events flow into dependency
 * properties, whose change callbacks push page moves back to the native side and keep the bookmark
 * manager in step with IsCurrentPageBookmarked. Dispose closes the native document and releases
 * the source's resources; the finalizer path skips both.
 */
namespace Allavik.ELibrary.Document.Pdf
{
    #region Usings

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Media;
    using Allavik.Pattern.Mvvm.ApplicationServices;
    using Allavik.Pattern.WeakEvent;
    using Allavik.Windows.Data;
    using Color = System.Windows.Media.Color;

    #endregion

    public class PdfDocument : DependencyObject, IVirtualizingSource<PdfDocumentPagePreview>, IDisposable, INotifyPropertyChanged
    {
        #region Public Dependency Properties

        /// <summary>
        /// Registered read-only, so only this class can set DocumentContentItems, through this key;
        /// the constructor does so once.
        /// </summary>
        private static readonly DependencyPropertyKey DocumentContentItemsPropertyKey = DependencyProperty.RegisterReadOnly(
            PropertyName.Of(() => default(PdfDocument).DocumentContentItems),
            typeof(IEnumerable<PdfDocumentContentItem>),
            typeof(PdfDocument),
            new PropertyMetadata(null, OnDocumentContentItemsChanged));

        public static readonly DependencyProperty DocumentContentItemsProperty = DocumentContentItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// Page numbers are 1-based. The default of 0 lets the constructor's assignment of 1 count
        /// as a change, so the callback runs and positions the native viewer on the first page.
        /// </summary>
        public static readonly DependencyProperty CurrentPageNumberProperty = DependencyProperty.Register(
            PropertyName.Of(() => default(PdfDocument).CurrentPageNumber),
            typeof(int),
            typeof(PdfDocument),
            new PropertyMetadata(default(int), OnCurrentPageNumberChanged));

        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            PropertyName.Of(() => default(PdfDocument).SearchText),
            typeof(string),
            typeof(PdfDocument),
            new PropertyMetadata(String.Empty, OnSearchTextChanged));

        /// <summary>
        /// Its callback toggles the bookmark manager only when the new value disagrees with it, so
        /// the flag and the manager stay in agreement.
        /// </summary>
        public static readonly DependencyProperty IsCurrentPageBookmarkedProperty = DependencyProperty.Register(
            PropertyName.Of(() => default(PdfDocument).IsCurrentPageBookmarked),
            typeof(bool),
            typeof(PdfDocument),
            new PropertyMetadata(false, OnIsCurrentPageBookmarkedChanged));

        /// <summary>
        /// Opaque default colour; the property has no change callback.
        /// </summary>
        public static readonly DependencyProperty InitialBookmarkColorProperty = DependencyProperty.Register(
            PropertyName.Of(() => default(PdfDocument).InitialBookmarkColor),
            typeof(Color),
            typeof(PdfDocument),
            new PropertyMetadata(Color.FromArgb(255, 230, 107, 107)));

        #endregion

        /// <summary>
        /// Set by Dispose before any cleanup runs; GetPagePreview checks it so background renders
        /// on a disposed document return null instead of calling the native library.
        /// </summary>
        private bool isDisposed;

        private PdfViewer viewer;
        private int pageCount;

        private PdfDocumentCommandSet commands;

        private VirtualizingCollection<PdfDocumentPagePreview> pagePreviews;
        private BookmarkManager bookmarkManager;
        private ICollectionView bookmarks;
        private PdfDocumentTextSearchResult searchResult;
        private IDisposable[] resources;
        private WeakEventHandler<EventArgs> nativeEventHandler;
        private DependencyPropertyDescriptor[] thumbnailSizeProperties;
        private EventHandler thumbnailSizeChanged;

        /// <summary>
        /// Index and match of the last search hit shown by ShowSearchedText; the public properties
        /// expose them without validation.
        /// </summary>
        private int pageMatchIndex;
        private PageTextMatch selectedMatchPage;
        private bool isDictionaryMode;
        private PropertyChangedEventHandler propertyChanged;
        private bool isShowThumbnail = true;

        /// <summary>
        /// Order matters: the native document must be open before the page count is read, and the
        /// bookmark manager must exist before CurrentPageNumber is set, because that property's
        /// callback queries it.
        /// </summary>
        internal PdfDocument(PdfViewer viewer)
        {
            if (viewer == null)
            {
                throw Error.ArgumentNull("viewer");
            }
            this.viewer = viewer;

            var source = this.viewer.DocumentSource.GetContentBytes();
            // Opens the document from an in-memory copy of the source bytes inside the viewer's
            // native handle.
            EZPDFBookS20.EZPDF_OpenMemW(this.viewer.Handle, source, source.Length, null, 0);
            commands = new PdfDocumentCommandSet(this);

            pagePreviews = new VirtualizingCollection<PdfDocumentPagePreview>(this);
            bookmarkManager = new BookmarkManager(this);

            searchResult = new PdfDocumentTextSearchResult(this);
            // Copied to an array here so Dispose releases exactly the resources present when the
            // document was opened.
            resources = this.viewer.DocumentSource.Resources.ToArray();

            pageCount = EZPDFBookS20.EZPDF_GetNumPages(this.viewer.Handle);
            CurrentPageNumber = 1;
            SetValue(DocumentContentItemsPropertyKey, PdfDocumentContentItem.GetContentItems(this));
            // Routes the viewer's InternalEvent to OnNativeEvent; the handler object is disposed
            // in Dispose to end the subscription.
            nativeEventHandler = new WeakEventHandler<EventArgs>(viewer, "InternalEvent", OnNativeEvent);

            // Descriptors for the viewer's thumbnail width and height, kept so the same handler
            // can be removed again in Dispose.
            thumbnailSizeProperties = new[] { PdfViewer.ThumbnailWidthProperty, PdfViewer.ThumbnailHeightProperty }
                .Select(p => DependencyPropertyDescriptor.FromProperty(p, typeof(PdfViewer))).ToArray();
            // A thumbnail size change drops the cached previews so they are rebuilt at the new
            // size. Dispose removes the handler, so the viewer no longer keeps this document.
            thumbnailSizeChanged = (s, e) => pagePreviews.Reset();

            foreach (var property in thumbnailSizeProperties)
            {
                property.AddValueChanged(this.viewer, thumbnailSizeChanged);
            }
        }

        #region Public Properties

        public PdfViewer Viewer
        {
            get { return viewer; }
        }

        internal int Handle
        {
            get { return viewer.Handle; }
        }

        public int PageMatchIndex
        {
            get { return pageMatchIndex; }
            set { pageMatchIndex = value; }
        }

        public PageTextMatch SelectedMatchPage
        {
            get { return selectedMatchPage; }
            set { selectedMatchPage = value; }
        }

        public int PageCount
        {
            get { return pageCount; }
        }

        public PdfDocumentCommandSet Commands
        {
            get { return commands; }
        }

        public IList<PdfDocumentPagePreview> PagePreviews
        {
            get { return pagePreviews; }
        }

        /// <summary>
        /// The value is stored before the mode switch. If the connectivity check fails, it sets
        /// IsDictionaryMode back to false re-entrantly, so the property ends false and the change
        /// is raised twice.
        /// </summary>
        public bool IsDictionaryMode
        {
            get { return isDictionaryMode; }
            set 
            { 
              isDictionaryMode = value;
              ChangeViewerMode(value);
              RaisePropertyChanged("IsDictionaryMode");
            }
        }

        /// <summary>
        /// Plain notifying flag; nothing else in this class reads it.
        /// </summary>
        public bool IsShowThumbnail
        {
            get { return isShowThumbnail; }
            set
            {
                isShowThumbnail = value;
                RaisePropertyChanged("IsShowThumbnail");
            }
        }

        #endregion

        #region Public Dependency Properties

        public IEnumerable<PdfDocumentContentItem> DocumentContentItems
        {
            get { return (IEnumerable<PdfDocumentContentItem>)GetValue(DocumentContentItemsProperty); }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Runs only if Dispose was never called; Dispose(false) then disposes the managed members
        /// but leaves the native document and the resources alone.
        /// </summary>
        ~PdfDocument()
        {
            if (isDisposed)
            {
                return;
            }
            Dispose(false);
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Closing the native document and disposing resources happens only on an explicit Dispose.
        /// Every resource is attempted, and their failures are combined into one aggregate. That
        /// aggregate is thrown after the members below are disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Collects resource failures so one bad resource does not stop the rest from being
            // disposed.
            var exceptions = new List<Exception>();
            if (disposing)
            {
                // Unhooked first, so a later thumbnail size change cannot reset previews of a
                // document whose native side is closed.
                foreach (var property in thumbnailSizeProperties)
                {
                    property.RemoveValueChanged(viewer, thumbnailSizeChanged);
                }
                EZPDFBookS20.EZPDF_Close(viewer.Handle);
                foreach (var resource in resources)
                {
                    try
                    {
                        resource.Dispose();
                    }
                    catch (Exception e)
                    {
                        exceptions.Add(e);
                    }
                }
            }
            // These run on both the explicit and the finalizer path.
            if (commands != null) commands.Dispose();
            if (bookmarkManager != null) bookmarkManager.Dispose();
            if (nativeEventHandler != null) nativeEventHandler.Dispose();
            if (exceptions.Any())
            {
                throw Error.Aggregate(exceptions.ToArray());
            }
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            // Set before Dispose(true), so a dispose that throws is not run again: the native
            // document is closed and the resources are disposed only once.
            isDisposed = true;

            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Dispatches on the event name; the cast assumes the viewer always raises NativeEventArgs,
        /// and names not listed are ignored.
        /// </summary>
        private void OnNativeEvent(object sender, EventArgs e)
        {
            var ea = (NativeEventArgs)e;
            switch (ea.EventName)
            {
                case "PageChanged":
                    int pageNumber;
                    // A non-numeric page parameter is dropped without changing the page.
                    if (!int.TryParse(ea.Parameter, out pageNumber))
                    {
                        break;
                    }
                    // A DependencyObject can only be changed on its own dispatcher thread, so the
                    // assignment is invoked there.
                    Dispatcher.Invoke(() => CurrentPageNumber = pageNumber);
                    break;

                case "TextSelected":
                    if (IsDictionaryMode) RunDaumDictionary();
                    break;

                case "BookmarkDeleted":
                    // The manager drops the current page's bookmark before the flag is cleared, so
                    // the flag's callback finds both in agreement and toggles nothing.
                    bookmarkManager.DeleteBookmark(CurrentPageNumber, false);
                    IsCurrentPageBookmarked = false;
                    break;

                case "CustomEvent":
                    // Only the parameter "2" adds a bookmark for the current page; any other value
                    // is ignored.
                    if (ea.Parameter == "2")
                    {
                        bookmarkManager.AddBookmark(CurrentPageNumber, true);
                        IsCurrentPageBookmarked = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Entering dictionary mode requires a connection and switches the viewer to text
        /// selection; leaving it restores hand mode and closes any open dictionary window.
        /// </summary>
        private void ChangeViewerMode(bool isDicMode)
        {
            if (isDicMode == true)
            {
                if (IsConnectedToInternet() == false)
                {
                    return;
                }
                viewer.SetTextSelectMode();
            }
            else
            {
                viewer.SetHandMode();

                if (daumDicWindow != null)
                {
                    daumDicWindow.Close();
                }
            }
        }

        /// <summary>
        /// Shadows DependencyObject.GetValue within this class; the result is dynamic, so each
        /// getter's cast is bound at run time.
        /// </summary>
        private dynamic GetValue(DependencyProperty dp)
        {
            return base.GetValue(dp);
        }

        #region Public Dependency Callbacks

        private static void OnDocumentContentItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfDocument)d).OnDocumentContentItemsChanged((IEnumerable<PdfDocumentContentItem>)e.OldValue, (IEnumerable<PdfDocumentContentItem>)e.NewValue);
        }

        /// <summary>
        /// Empty hook for subclasses; the value is set only once, in the constructor.
        /// </summary>
        protected virtual void OnDocumentContentItemsChanged(IEnumerable<PdfDocumentContentItem> oldValue, IEnumerable<PdfDocumentContentItem> newValue)
        {
        }

        public int CurrentPageNumber
        {
            get { return (int)GetValue(CurrentPageNumberProperty); }
            set { SetValue(CurrentPageNumberProperty, value); }
        }

        private static void OnCurrentPageNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfDocument)d).OnCurrentPageNumberChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Moves the native viewer to the new page, then loads the bookmark flag from the manager.
        /// Because that value comes from the manager, the flag's own callback sees agreement and
        /// does not toggle.
        /// </summary>
        protected virtual void OnCurrentPageNumberChanged(int oldValue, int newValue)
        {
            EZPDFBookS20.EZPDF_SetCurPage(viewer.Handle, newValue);
            SetValue(IsCurrentPageBookmarkedProperty, bookmarkManager.IsPageBookmarked(newValue));
        }

        #endregion

        #region IVirtualizingSource<PdfDocumentPagePreview> Members

        /// <summary>
        /// One virtual item per page.
        /// </summary>
        int IVirtualizingSource<PdfDocumentPagePreview>.QueryCount()
        {
            return pageCount;
        }

        /// <summary>
        /// Called on a background task. The first native call, with a null buffer, returns the JPEG
        /// size; the second fills a buffer of that size. Thumbnail limits are read through
        /// DispatchIfNeed because they are viewer dependency properties.
        /// </summary>
        private ImageSource GetPagePreview(int pageNumber)
        {
            if (IsDisposed)
            {
                return null;
            }

            byte[] bytes = null;

            int buffersize = EZPDFBookS20.EZPDF_MakeThumbnailBufJpeg(viewer.Handle, pageNumber, 0, null);
            bytes = new byte[buffersize];
            EZPDFBookS20.EZPDF_MakeThumbnailBufJpeg(viewer.Handle, pageNumber, 0, bytes);

            using (var stream = new MemoryStream(bytes))
            {
                using (var bitmap = new System.Drawing.Bitmap(stream))
                {
                    int maxWidth = this.DispatchIfNeed(() => viewer.ThumbnailWidth);
                    int maxHeight = this.DispatchIfNeed(() => viewer.ThumbnailHeight);

                    int width;
                    int height;
                    // Fits the page inside the limits, keeping its aspect ratio. For a 600x800
                    // page with 120x120 limits: 600/120 = 5 is less than 800/120 = 6.67, so height
                    // becomes 120 and width 600 * 120/800 = 90.
                    if (1.0 * bitmap.Width / maxWidth >= 1.0 * bitmap.Height / maxHeight)
                    {
                        width = maxWidth;
                        height = (int)(bitmap.Height * (1.0 * width / bitmap.Width));
                    }
                    else
                    {
                        height = maxHeight;
                        width = (int)(bitmap.Width * (1.0 * height / bitmap.Height));
                    }

                    using (var thumbnail = (Bitmap)bitmap.GetThumbnailImage(width, height, null, IntPtr.Zero))
                    {
                        return thumbnail.CreateBitmapSource();
                    }
                }
            }
        }

        /// <summary>
        /// Indices are 0-based and page numbers 1-based, and the range is clipped to the page
        /// count: startIndex 8, count 5, pageCount 10 gives il = min(13, 10) - 1 = 9, yielding
        /// pages 9 and 10. Each preview is returned at once and gets its image later from a
        /// background render.
        /// </summary>
        IEnumerable<PdfDocumentPagePreview> IVirtualizingSource<PdfDocumentPagePreview>.QueryRange(int startIndex, int count)
        {
            for (int i = startIndex, il = Math.Min(startIndex + count, pageCount) - 1; i <= il; i++)
            {
                int pageNumber = i + 1;
                var preview = new PdfDocumentPagePreview(this, pageNumber);

                Task.Factory.StartNew(() => preview.PreviewImage = GetPagePreview(pageNumber));
                yield return preview;
            }
        }

        #endregion

        #region BookmarkManager

        internal BookmarkManager BookmarkManager
        {
            get { return bookmarkManager; }
        }

        /// <summary>
        /// The manager itself is the enumerable of bookmark items.
        /// </summary>
        public IEnumerable<BookmarkItem> Bookmarks
        {
            get { return bookmarkManager; }
        }

        public IEnumerable<Color> Pallette
        {
            get { return ColorItemModel.BookmarkColors; }
        }

        #endregion

        #region TextSearch

        public PdfDocumentTextSearchResult SearchResult
        {
            get { return searchResult; }
        }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfDocument)d).OnSearchTextChanged((string)e.OldValue, (string)e.NewValue);
        }

        /// <summary>
        /// Empty hook for subclasses; searching itself runs outside this method.
        /// </summary>
        protected virtual void OnSearchTextChanged(string oldValue, string newValue)
        {
        }

        #endregion

        #region BookmarkHandling Properties

        private static void OnIsCurrentPageBookmarkedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfDocument)d).OnIsCurrentPageBookmarkedChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Toggles only on disagreement, so values copied from the manager, as in
        /// OnCurrentPageNumberChanged and the native bookmark events, cause no toggle, while a user
        /// setting the flag adds or removes the bookmark.
        /// </summary>
        protected virtual void OnIsCurrentPageBookmarkedChanged(bool oldValue, bool newValue)
        {
            int pageNumber = CurrentPageNumber;
            if (bookmarkManager.IsPageBookmarked(pageNumber) != newValue)
            {
                bookmarkManager.ToggleBookmark(pageNumber);
            }
        }

        public bool IsCurrentPageBookmarked
        {
            get { return (bool)GetValue(IsCurrentPageBookmarkedProperty); }
            set { SetValue(IsCurrentPageBookmarkedProperty, value); }
        }

        public Color InitialBookmarkColor
        {
            get { return (Color)GetValue(InitialBookmarkColorProperty); }
            set { SetValue(InitialBookmarkColorProperty, value); }
        }

        #endregion

        #region SearchedText Context Handing Methods

        /// <summary>
        /// 텍스트 검색시 선택된 항목으로 이동해 주는 메서드
        /// </summary>
        /// <param name="match"> 코딩 명세서에 기술된 Match와 동일한 개체</param>
        /// <param name="index"> 텍스트 선택의 현재의 index</param>
        public void ShowSearchedText(PageTextMatch match, int index)
        {
            // Setting the page first moves the native viewer there; the match is recorded, and the
            // native library then selects the hit at that index for the current SearchText.
            CurrentPageNumber = match.PageNumber;
            pageMatchIndex = index;
            selectedMatchPage = match;

            EZPDFBookS20.EZPDF_SelectTextInPageW(Viewer.Handle, match.PageNumber, SearchText, PageMatchIndex);
        }

        // 날리지 검색
        private DaumDicWindow daumDicWindow;

        /// <summary>
        /// Looks up the text selected in the native viewer. Nothing happens without a connection or
        /// a selection; longer text is cut to its first 20 characters, so a 25-character selection
        /// sends characters 0 to 19.
        /// </summary>
        private void RunDaumDictionary()
        {
            if (IsConnectedToInternet() == false)
            {
                return;
            }

            IntPtr lpSelectedText = EZPDFBookS20.EZPDF_GetSelectedTextW(viewer.Handle);
            string searchText = Marshal.PtrToStringAuto(lpSelectedText);

            if (String.IsNullOrEmpty(searchText))
            {
                return;
            }

            if(searchText.Length > 20)
            {
                searchText = searchText.Substring(0, 20);
            }

            // One dictionary window is kept: it is created and owned by the main window on first
            // use, and later lookups reactivate it and navigate it to the new text.
            if (daumDicWindow == null)
            {
                daumDicWindow = new DaumDicWindow();
                daumDicWindow.Owner = Application.Current.MainWindow;
                daumDicWindow.Closed += DaumDicWindow_Closed;
                daumDicWindow.Show();
                daumDicWindow.Navigate(searchText);
            }
            else
            {
                daumDicWindow.Activate();
                daumDicWindow.Navigate(searchText);
            }
        }

        /// <summary>
        /// Closing the window leaves dictionary mode and clears the reference, so the next lookup
        /// creates a new window.
        /// </summary>
        private void DaumDicWindow_Closed(object sender, EventArgs e)
        {
            IsDictionaryMode = false;
            daumDicWindow = null;
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Lock-free subscription: the combined delegate is written only if the field still holds
        /// the value just read; otherwise another thread changed it and the loop retries with the
        /// fresh value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler old;
                PropertyChangedEventHandler cur;
                do
                {
                    old = propertyChanged;
                    cur = (PropertyChangedEventHandler)Delegate.Combine(old, value);
                } while (Interlocked.CompareExchange(ref propertyChanged, cur, old) != old);
            }
            remove
            {
                PropertyChangedEventHandler old;
                PropertyChangedEventHandler cur;
                do
                {
                    old = propertyChanged;
                    cur = (PropertyChangedEventHandler)Delegate.Remove(old, value);
                } while (Interlocked.CompareExchange(ref propertyChanged, cur, old) != old);
            }
        }

        /// <summary>
        /// Notifies subscribers for the plain CLR properties; the dependency properties use their
        /// own callbacks instead.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Internet Connection Method

        /// <summary>
        /// Windows API call that reports whether any connection is available; the description flags
        /// it returns are not used.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// On failure, shows an error message box to the user and switches dictionary mode off
        /// before returning false.
        /// </summary>
        public bool IsConnectedToInternet()
        {
            int desc;
            bool state = InternetGetConnectedState(out desc, 0);

            if (state == false)
            {
                var messageBox = ApplicationServiceManager.Get<IMessageBox>();
                messageBox.Show(null, "현재 인터넷 연결이 원활하지 않습니다.\r\n네트워크 연결을 확인 하신 후, 이용해주시기 바랍니다.", "Error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                IsDictionaryMode = false;
            }

            return state;
        }
        #endregion

        #region BookMark Save

        /// <summary>
        /// The bookmark file is the id plus "_PDF.xml" and the document id is the id's file name
        /// part: "books/abc" gives "books/abc_PDF.xml" and "abc".
        /// </summary>
        public void SaveBookMark(string id)
        {
            string path = id + "_PDF.xml";
            string docId = Path.GetFileName(id);

            bookmarkManager.SaveBookMark(docId, path);
        }

        /// <summary>
        /// Uses the same path rule as SaveBookMark; a missing file leaves the bookmarks unchanged
        /// and raises no error.
        /// </summary>
        public void LoadBookMark(string id)
        {
            string path = id + "_PDF.xml";

            if (File.Exists(path) == false)
            {
                return;
            }

            bookmarkManager.LoadBookMark(Path.GetFileName(id), path, true);
        }

        #endregion

    }
}
