using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Input;
using System.Windows;
using System.Xml;
using System.Globalization;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Xml.Linq;
using System.Linq;
using System.Timers;

namespace Allavik.ELibrary.Document.Epub
{
    public static class EpubSDK
    {
        /// <summary>
        /// The reader passed to StartUp. Almost every method dereferences it without a check, so
        /// StartUp must run before any other call.
        /// </summary>
        static FlowDocumentReader flowreader = null;
        /// <summary>
        /// Page-count validity seen on the previous dispatcher hook call. It starts true, so the
        /// hook acts only after it has seen an invalid state followed by a valid one.
        /// </summary>
        static bool pvalid = true;
        /// <summary>
        /// False from Open until the first finished pagination has synced the index and underlines.
        /// Together with bOpen, the hook uses it to tell the first render after Open from later
        /// re-paginations.
        /// </summary>
        static bool popen = true;
        // 선택 글자 변경 연산 후 Refresh작업을 진행하기 위한 값
        static bool bdoaction = false;
        // True while the user's delete command runs; other store deletions (view mode, resync) keep listannos.
        static bool bdeleting = false;
        /// <summary>
        /// Start of the last search match. FindNext and FindPrev continue from it, and null means
        /// the next search starts at the first position of the page currently shown.
        /// </summary>
        static TextPointer tpTextSearch = null;
        /// <summary>
        /// First position of the page where a search run began. When a search finds nothing, the
        /// reader is sent back to this page.
        /// </summary>
        static TextPointer tpStartPoint = null;
        private const string m_bookmarkExt = ".ebf";

        /// <summary>
        /// Path-like document id given to Open. The .xml store file and the .fan export file are
        /// derived from it by swapping its extension. While it is blank, Close and SaveBookmark
        /// skip saving.
        /// </summary>
        static string m_docid = string.Empty;
        /// <summary>
        /// Index map from EPubIndexReader.GetIndexLists. On first render it is handed, with
        /// dicindexdepth, to CustomAnnotation.SyncIndex.
        /// </summary>
        static Dictionary<string, string> dicindex = null;
        static Dictionary<string, int> dicindexdepth = null;

        public delegate void RefreshEventHandler();
        public static event RefreshEventHandler RefreshEvent;

        /// <summary>
        /// 랜더링이 완료되었을때 발생하는 함수
        /// </summary>
        public delegate void RenderFinishHandler();
        public static event RenderFinishHandler RenderFinishEvent;

        /// <summary>
        /// ARGB string with a zero alpha, so this color is fully transparent. It serves as the
        /// value of the L and R colors when no bookmark color applies.
        /// </summary>
        static Color defaultColor = (Color)ColorConverter.ConvertFromString("#00FFFFFF");
        static Color mLeftColor = defaultColor;
        static Color mRightColor = defaultColor;

        // 페이지 변경 되었을때 발생
        [Obsolete] public delegate void PageChangedHandler();
        public static event EventHandler PageChangedEvent;

        /// <summary>
        /// 폰트 변경, All Annotation Off 등 EpubDocument에서 변경 액션 요청후 FlowDoc이 완료된 시점에 발생
        /// </summary>
        public delegate void ActionFinishEventHandler();
        public static event ActionFinishEventHandler ActionFinishEvent;

        /// <summary>
        /// Paginator of the current FlowDocument. It must be read again whenever
        /// flowreader.Document is replaced, as StartUp, Open and Close do; otherwise page lookups
        /// and the hook would use the old document.
        /// </summary>
        static DynamicDocumentPaginator paginator = null;

        /// <summary>
        /// Annotation이 변경된 경우(highlight/underline/memo/bookmark) 발생
        /// </summary>
        public delegate void AnnotationChangeEventHandler();
        public static event AnnotationChangeEventHandler AnnotationChangeEvent;
        /// <summary>
        /// Font used when fonts are replaced. It starts as the StartUp default, SetFont overwrites
        /// it, and underline removal reapplies it to restored text.
        /// </summary>
        static FontFamily cufontFamily = null;

        /// <summary>
        /// Flags for the annotation kinds currently shown. AddUnderLine tests single bits of it
        /// before it rebuilds highlights or memos in the store.
        /// </summary>
        static AnnoViewMode cuAnnoViewMode = Epub.AnnoViewMode.All;

        /// <summary>
        /// Raw package files keyed by forward-slash path. Open fills it from EPubIndexReader, and
        /// the hook clears it after the first full pagination, once rendering no longer needs the
        /// streams.
        /// </summary>
        static Dictionary<string, System.IO.MemoryStream> DicFileSystem = null;
        /// <summary>
        /// Decoded images keyed like DicFileSystem, so each package image is decoded at most once
        /// per open book.
        /// </summary>
        static Dictionary<string, BitmapImage> DicImageCache = new Dictionary<string, BitmapImage>();


        private static void OnPageChangedEvent(EventArgs e)
        {
            if (PageChangedEvent != null)
                PageChangedEvent(typeof(EpubSDK), e);
        }

        /// <summary>
        /// L 버튼에 표시할 색을 구합니다.
        /// </summary>
        public static Color LeftColor
        {
            get { return mLeftColor; }
        }

        /// <summary>
        /// R 버튼에 표시할 색을 구합니다.
        /// </summary>
        public static Color RightColor
        {
            get { return mRightColor; }
        }

        // 화면에 표시될 FlowDocumentPageViewer
        static FlowDocumentPageViewer cupageview = null;
        static int currentpagerender = -1;

        /// <summary>
        /// Folder that holds the .xml and .fan files. The Localtemppath setter sets it, and Open
        /// replaces it with the docid's directory whenever it gets a non-blank docid.
        /// </summary>
        static string m_localtemppath = string.Empty;

        /// <summary>
        /// Page count published through TotalPage. It stays zero until the hook sees the first
        /// valid pagination, and Close resets it to zero.
        /// </summary>
        static int m_TotalPage = 0;
        /// <summary>
        /// Last reader page number seen by the dispatcher hook.
        /// </summary>
        static int CurrentPage = 1;
        /// <summary>
        /// The replaceFont flag from Open. DeleteAnnotationWithoutSync reapplies cufontFamily to
        /// restored underline text only when this is set.
        /// </summary>
        static bool AllFontReplace = false;
        

        /// <summary>
        /// A folder that does not exist falls back to the process working directory instead of
        /// failing. Open overrides the value whenever it receives a non-blank docid.
        /// </summary>
        public static string Localtemppath
        {
            set
            {
                if (!Directory.Exists(value))
                    m_localtemppath = Environment.CurrentDirectory;
                else
                    m_localtemppath = value;
            }
        }

        /// <summary>
        /// True only between a successful Open and the next Close. Every failure path in Open
        /// returns before this is set, so a failed Open leaves it false.
        /// </summary>
        static bool bOpen = false;

        /// <summary>
        /// Setting the mode also pushes it to CustomAnnotation and marks an action as pending, so
        /// ActionFinishEvent fires after the next completed pagination.
        /// </summary>
        public static AnnoViewMode AnnoViewModeProperty
        {
            get { return cuAnnoViewMode; }
            set
            {
                cuAnnoViewMode = value;
                SetViewMode(value);
            }
        }

        /// <summary>
        /// 전체 컨텐트 페이지를 구합니다.
        /// </summary>
        public static int TotalPage
        {
            get { return m_TotalPage; }
        }

        /// <summary>
        /// 컨텐트를 오픈한 상태일 때 true입니다.
        /// </summary>
        public static bool IsOpened
        {
            get { return bOpen; }
        }

        private static List<string> lstwordidx = new List<string>();

        /// <summary>
        /// 검색어 변경 여부 확인용
        /// </summary>
        static string lastKeyword = null;

        /// <summary>
        /// 최초에 한번만 전자책을 초기화 작업 수행합니다.
        /// </summary>
        /// <param name="_flowreader"></param>
        public static void StartUp(FlowDocumentReader _flowreader)
        {
            // Must be called once before Open, because Open and the other methods use the reader
            // stored here and the handlers attached below.
            flowreader = _flowreader;
            _flowreader.FocusVisualStyle = null;

            flowreader.FocusVisualStyle = null;

            // 컨텐츠 인덱스를 초기화합니다.
            dicindex = new Dictionary<string, string>();

            // 바이너리 파일 스트림 초기화
            EpubSDK.DicFileSystem = new Dictionary<string, System.IO.MemoryStream>();

            // 화면 업데이트, OnAnnotationUpdated 가 일어난 (Highlight/Click)이 되었을 때의 이벤트 처리
            flowreader.Document.Dispatcher.Hooks.OperationCompleted += new DispatcherHookEventHandler(Hooks_OperationCompleted);
            // The hook is attached to the dispatcher rather than to a document, so it keeps firing
            // after Open and Close swap in new FlowDocuments. The paginator read here belongs to
            // the placeholder document and is replaced when a book is opened.
            paginator = ((IDocumentPaginatorSource)flowreader.Document).DocumentPaginator as DynamicDocumentPaginator;
            // Keyboard focus reaching the inner page viewer is the point where cupageview and the
            // viewer's cache mode get set.
            flowreader.GotKeyboardFocus += flowreader_GotKeyboardFocus;

            flowreader.GotFocus += flowreader_GotFocus;

            // Default font that Open applies when it is called with replaceFont.
            cufontFamily = new FontFamily("나눔고딕");

            // Both handlers cancel the data-object operation, which blocks copying from and
            // pasting into the reader.
            DataObject.AddCopyingHandler(flowreader, OnCancelCmd);
            DataObject.AddPastingHandler(flowreader, OnCancelCmd);

            Keyboard.Focus(flowreader);
        }

        // 뷰어에서 복사&붙이기 금지
        private static void OnCancelCmd(object sender, DataObjectEventArgs e)
        {
            e.CancelCommand();
        }

        static void flowreader_GotFocus(object sender, RoutedEventArgs e)
        {
            FlowDocumentPageViewer viewer = sender as FlowDocumentPageViewer;
            if (viewer != null)
            {
                cupageview = viewer;
                
                viewer.FocusVisualStyle = null;
                viewer.BorderBrush = null;
                return;
            }

            FlowDocumentReader reader = sender as FlowDocumentReader;
            reader.FocusVisualStyle = null;
        }

        static void flowreader_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The handler is attached to the reader, so the focused element is read from Keyboard
            // rather than from sender; this reaches the inner page viewer that actually holds
            // focus.
            FlowDocumentPageViewer viewer = Keyboard.FocusedElement as FlowDocumentPageViewer;
            if (viewer != null)
            {
                cupageview = viewer;

                viewer.FocusVisualStyle = null;
                viewer.BorderBrush = null;
                // An empty, hidden menu replaces the viewer's own context menu, so a right-click
                // shows nothing.
                viewer.ContextMenu = new ContextMenu();
                viewer.ContextMenu.Visibility = System.Windows.Visibility.Hidden;
                // The bitmap cache is created only once per viewer. Focus returns often, and
                // without this check each return would build a new cache; ClearType and pixel
                // snapping are turned off for the cached bitmap.
                if (viewer.CacheMode == null)
                {
                    BitmapCache cacheobj = new BitmapCache();
                    cacheobj.EnableClearType = false;
                    cacheobj.SnapsToDevicePixels = false;
                    viewer.CacheMode = cacheobj;
                }

                return;
            }

            // Focus landed on some other element of the reader, so only the reader's focus
            // rectangle is suppressed.
            FlowDocumentReader reader = sender as FlowDocumentReader;
            reader.FocusVisualStyle = null;
        }

		/// <summary>
        /// 소스에서 스트림을 바로 사용하기 위해
        /// </summary>
		/// <param name="inputfile"></param>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
       /// <param name="replaceFont"></param>
        /// <returns></returns>
        public static RenderResult Open(string inputfile, double Width, double Height, bool replaceFont, string docid)
        {
            // A missing file returns FileNotVaild before anything is closed. Otherwise the stream
            // overload does all the work, and the file handle is released as soon as that overload
            // returns.
            RenderResult result = RenderResult.RenderFail;

            if (!File.Exists(inputfile))
                return RenderResult.FileNotVaild;

            using (System.IO.FileStream stream = new FileStream(inputfile, FileMode.Open, FileAccess.Read))
            {
                result = Open(stream, Width, Height, replaceFont, docid);
            }

            return result;
        }

        /// <summary>
        /// 컨텐트를 열기 위해 호출하며, isFixed 형식으로 화면에 표시할 전체 픽셀을 지정합니다.
        /// </summary>
        /// <param name="epubstream">epub 컨텐트의 스트림을 입력합니다.</param>
        /// <param name="Width">화면에 표시할 전체 픽셀 너비</param>
        /// <param name="Height">화면에 표시할 전체 픽셀 높이</param>
        /// <returns></returns>
        public static RenderResult Open(System.IO.Stream epubstream, double Width, double Height, bool replaceFont, string docid)
        {
            Console.WriteLine("Open Start : {0}", EpubDocument.StopWatch.Elapsed);

            // 이전 점유 취소
            System.Console.WriteLine("DoEvent Start : {0}", EpubDocument.StopWatch.Elapsed);
            // Lets pending UI messages run before the current book is torn down.
            System.Windows.Forms.Application.DoEvents();
            System.Console.WriteLine("DoEvent End : {0}", EpubDocument.StopWatch.Elapsed);

            System.Console.WriteLine("Close Start: {0}", EpubDocument.StopWatch.Elapsed);
            // Closing first saves and clears the previous book's annotations and resets the
            // reader, so each Open starts from an empty document.
            Close();
            flowreader.Focus();

            System.Console.WriteLine("Close End : {0}", EpubDocument.StopWatch.Elapsed);
            // Marks the book as not yet synced. When pagination completes while this is false and
            // bOpen is true, the hook does the first-render work.
            popen = false;
            AllFontReplace = replaceFont;

            # region Annotation 처리를 위한 초기화

            System.Console.WriteLine("Annotation Setting Start: {0}", EpubDocument.StopWatch.Elapsed);

            {
                string strAnnotationfile = string.Empty;

                // 컨텐츠의 temp 폴더에 해당 파일 (DOC ID를 파일명으로 한 Annotation파일 읽기)
                if (!string.IsNullOrWhiteSpace(docid))
                {
                    // The docid is treated as a path: its directory becomes the working folder,
                    // and the store file is the docid with its extension changed to xml.
                    m_localtemppath = Path.GetDirectoryName(docid);
                    m_docid = docid;

                    // Path.Combine returns its second argument unchanged when that argument is
                    // rooted, so an absolute docid puts the xml file right beside the docid
                    // itself.
                    strAnnotationfile = Path.Combine(m_localtemppath, Path.ChangeExtension(m_docid, "xml"));

                    //xml환경 초기화
                    CustomAnnotation.InitAnnotation(flowreader, strAnnotationfile);

                    if (CustomAnnotation.store != null)
                    {
                        // Removing before adding leaves exactly one subscription even if this
                        // store object was already wired. Removing a handler that is not attached
                        // does nothing.
                        CustomAnnotation.store.StoreContentChanged -= new StoreContentChangedEventHandler(store_StoreContentChanged);
                        CustomAnnotation.store.StoreContentChanged += new StoreContentChangedEventHandler(store_StoreContentChanged);
                        CustomAnnotation.store.CargoChanged -= new AnnotationResourceChangedEventHandler(store_CargoChanged);
                        CustomAnnotation.store.CargoChanged += new AnnotationResourceChangedEventHandler(store_CargoChanged);
                    }
                }
            }

            System.Console.WriteLine("Annotation Setting End: {0}", EpubDocument.StopWatch.Elapsed);

            #endregion
            // 전체 Xml을 넣을 XmlText
            StringBuilder sb = new StringBuilder();

            // index초기화
            EPubIndexReader indexReader = new EPubIndexReader();
            bool isReady = false;

            // Random temp path that is passed to ReadFile and to every HTML conversion, tying this
            // open's extracted content to one unique name.
            string uniqueid = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());


            System.Console.WriteLine("Read File Start : {0}", EpubDocument.StopWatch.Elapsed);

            try
            {
                // The stream is rewound because it may already have been read. Any exception while
                // indexing closes the half-opened state and reports IndexLoadFail.
                epubstream.Seek(0, SeekOrigin.Begin);
                isReady = indexReader.ReadFile(epubstream, uniqueid);
            }
            catch (Exception)
            {
                Close();

                return RenderResult.IndexLoadFail;
            }

            System.Console.WriteLine("ReadFile End: {0}", EpubDocument.StopWatch.Elapsed);
            

            // ReadFile returning false means the package is not usable, and Open reports
            // FileNotVaild.
            if (isReady == true)
            {
                bool IsAppend = false;

#region "Flow Document 만들기"

                System.Console.WriteLine("Getfsdics : {0}", EpubDocument.StopWatch.Elapsed);
                // These streams back GetImage during rendering. They stay alive until the hook
                // clears them after the first full pagination.
                DicFileSystem = indexReader.Getfsdics();

                // 텍스트/이미지 파일만 추출
                System.Console.WriteLine("GetFileLists: {0}", EpubDocument.StopWatch.Elapsed);
                Dictionary<string, string> dicFiles = indexReader.GetFileLists();

                // 인덱스 리스트 추출
                System.Console.WriteLine("GetIndexNames: {0}", EpubDocument.StopWatch.Elapsed);
                Dictionary<string, string> dicIndexNames = indexReader.GetIndexNames();

                System.Console.WriteLine("GetIndexLists: {0}", EpubDocument.StopWatch.Elapsed);
                dicindex = indexReader.GetIndexLists();

                // 인덱스의 depth추출
                System.Console.WriteLine("GetIndexDepth : {0}", EpubDocument.StopWatch.Elapsed);
                dicindexdepth = indexReader.GetIndexDepth();

                System.Console.WriteLine("MakeFlowdocument Format Start : {0}", EpubDocument.StopWatch.Elapsed);
                // All converted files are wrapped in one FlowDocument, so paging, search and
                // annotation offsets run across the whole book; optimal paragraph layout is turned
                // off.
                sb.Append("<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"   IsOptimalParagraphEnabled=\"false\">");

                // Files are converted in the enumeration order of dicFiles, and empty names are
                // skipped. IsAppend is false only for the first file converted. The DoEvents call
                // after each file keeps the UI responsive during long conversions.
                foreach (var filename in dicFiles.Values)
                {
                    if (!string.IsNullOrEmpty(filename))
                    {
                        string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(Path.GetFullPath(filename), false, DicFileSystem, Width, Height, IsAppend, dicIndexNames, uniqueid, replaceFont);
                        IsAppend = true;
                        sb.Append(xaml);
                        System.Windows.Forms.Application.DoEvents();
                    }
                }

                sb.Append("</FlowDocument>");
                System.Console.WriteLine("MakeFlowdocument Foramt End: {0}", EpubDocument.StopWatch.Elapsed);

                // A dump.xml left in the working directory is removed. A failing delete is
                // ignored, so it does not stop the open.
                if (System.IO.File.Exists("dump.xml"))
                {
                    try
                    {
                        System.IO.File.Delete("dump.xml");
                    }
                    catch
                    {
                        // ignore
                    }
                }

                // Parsing throws on malformed XAML, and that path returns RenderFail.
                try
                {
                    System.Console.WriteLine("Flowdocument Parse : {0}", EpubDocument.StopWatch.Elapsed);
                    flowreader.Document = System.Windows.Markup.XamlReader.Parse(sb.ToString().Trim()) as FlowDocument;

                    // Column width is set to the reader's width, so a page shows a single column.
                    flowreader.Document.ColumnWidth = flowreader.ActualWidth;

                    System.Console.WriteLine("Font Change : {0}", EpubDocument.StopWatch.Elapsed);

                    if (replaceFont == true)
                    {
                        flowreader.Document.FontFamily = cufontFamily;
                    }

                    // The new document has its own paginator, which the hook, search and page
                    // lookups must use from here on.
                    paginator = ((IDocumentPaginatorSource)flowreader.Document).DocumentPaginator as DynamicDocumentPaginator;
                }
                catch (Exception)
                {
                    return RenderResult.RenderFail;
                }

#endregion

            }
            else
            {
                return RenderResult.FileNotVaild;
            }

            System.Console.WriteLine("Open End : {0}", EpubDocument.StopWatch.Elapsed);
            // bOpen becomes true only here, after a successful parse. Pagination has not finished
            // yet, so TotalPage stays zero until the hook runs.
            bOpen = true;
            flowreader.Focus();
            return RenderResult.RenderOK;
        }

        /// <summary>
        /// 북마크와 Annotation을 저장합니다.
        /// </summary>
        public static void SaveBookmark()
        {
            // Writes the same docid-based .fan file that Close writes. Without a docid nothing is
            // saved.
            if (string.IsNullOrWhiteSpace(m_docid) == false)
            {
                string annofile = Path.Combine(m_localtemppath, Path.ChangeExtension(m_docid, "fan"));
                CustomAnnotation.ExportFile(annofile, m_docid);
            }
        }

        /// <summary>
        /// 전자책 닫기를 수행합니다.
        /// </summary>
        public static void Close()
        {
            // Saving and list cleanup run only when a book with a docid is open. The reader reset
            // below runs on every call, including the call made by the first Open.
            if (string.IsNullOrWhiteSpace(m_docid) == false)
            {
                // 전체 Annotation을 저장합니다.
                string annofile = Path.Combine(m_localtemppath, Path.ChangeExtension(m_docid, "fan"));
                // Annotations are exported before the store is closed, because the export reads
                // the live store and lists.
                CustomAnnotation.ExportFile(annofile, m_docid);

                // Annotation의 Event Handler 연결 제거
                if (CustomAnnotation.store != null)
                {
                    CustomAnnotation.store.StoreContentChanged -= new StoreContentChangedEventHandler(store_StoreContentChanged);
                }

                // Annotation에서 사용하는 Xml Close
                CustomAnnotation.UninitAnnotation();

                // 인덱스, Annotation, 북마크 목록 정리
                if (dicindex != null)
                    dicindex.Clear();

                CustomAnnotation.listannos.Clear();

                if (CustomAnnotation.bookmarkList != null && CustomAnnotation.bookmarkList.Count > 0)
                {
                    CustomAnnotation.bookmarkList.Clear();
                }

                CustomAnnotation.listindex.Clear();
            }

            // 문서를 초기화 합니다.
            flowreader.Document = null;
            // Setting null first detaches the old document before a fresh empty one is assigned.
            // The paginator must then be read again from the new document.
            flowreader.Document = new FlowDocument();

            paginator = ((IDocumentPaginatorSource)flowreader.Document).DocumentPaginator as DynamicDocumentPaginator;

            // The cached images belong to the closed book.
            DicImageCache.Clear();

            popen = false;

            // The docid's .xml store file is deleted after the store is closed, which leaves only
            // the .fan export written above.
            if (File.Exists(System.IO.Path.Combine(m_localtemppath, System.IO.Path.ChangeExtension(m_docid, "xml"))))
                File.Delete(System.IO.Path.Combine(m_localtemppath, System.IO.Path.ChangeExtension(m_docid, "xml")));

            // With the id reset, a second Close skips saving and cleanup.
            m_docid = string.Empty;

            bOpen = false;

            m_TotalPage = 0;

            

            // Forces a collection so that the dropped document, images and streams are reclaimed
            // now instead of later.
            GC.Collect();

            // RefreshEvent tells listeners that the annotation and bookmark lists are now empty.
            OnRefreshEvent();            
        }

        /// <summary>
        /// 다음 페이지로 이동 합니다.
        /// </summary>
        public static void GoToNextPage()
        {
            NavigationCommands.NextPage.Execute(null, flowreader.Document);
        }

        /// <summary>
        /// 이전 페이지로 이동 합니다.
        /// </summary>
        public static void GoToPrevPage()
        {
            NavigationCommands.PreviousPage.Execute(null, flowreader.Document);
        }

        /// <summary>
        /// pagenumber에 해당 하는 페이지로 이동합니다.
        /// </summary>
        /// <param name="pagenumber"></param>
        public static void GoToPage(int pagenumber)
        {
            // Only the upper bound is clamped. For example, asking for page 500 of a 320-page book
            // goes to page 320.
            NavigationCommands.GoToPage.Execute(Math.Min(flowreader.PageCount, pagenumber), flowreader.Document);
        }

        /// <summary>
        /// 한페이지에 2열로 표시합니다.
        /// </summary>
        public static void SetTwoPage()
        {
            // ColumnWidth is reset to the reader's width after the mode change, so the column
            // sizing follows the new layout.
            flowreader.ViewingMode = FlowDocumentReaderViewingMode.TwoPage;
            flowreader.Document.ColumnWidth = flowreader.ActualWidth;
        }

        /// <summary>
        /// 한페이지에 1열로 표시합니다.
        /// </summary>
        public static void SetPageMode()
        {
            flowreader.ViewingMode = FlowDocumentReaderViewingMode.Page;
            flowreader.Document.ColumnWidth = flowreader.ActualWidth;
        }

		/// <summary>
        /// 화면 확대를 수행합니다.
        /// </summary>
        public static void ZoomIN()
        {
            NavigationCommands.IncreaseZoom.Execute(null, flowreader);
        }

		/// <summary>
        /// 화면 축소를 수행합니다.
        /// </summary>
        public static void ZoomOut()
        {
            NavigationCommands.DecreaseZoom.Execute(null, flowreader);
        }

		/// <summary>
        /// Index노드의 위치를 list로 구합니다.
        /// </summary>
        /// <returns></returns>
        public static List<CustomIndex> GetBookIndex()
        {
            // Returns the live list itself, so callers see later syncs and also see Close clearing
            // it.
            return CustomAnnotation.listindex;
        }

		/// <summary>
        /// 북마크를 추가합니다.
        /// </summary>
        public static void AddBookMark(Color bookmarkcolor, EpubDocument epubDocument)
        {
            // Bookmarks the page the reader currently shows, then raises RefreshEvent so listeners
            // redraw.
            CustomAnnotation.AddBookMark(flowreader.PageNumber, bookmarkcolor, epubDocument);

            OnRefreshEvent();
        }

        public static void ChangeBookMarkColor(CustomBookMark cubookmark, Color changedColor)
        {
            // Changes the color in place on the given bookmark object and raises RefreshEvent.
            cubookmark.BookMarkColor = changedColor;
            OnRefreshEvent();
        }

		
        /// <summary>
        /// 전체 컨텐트를 프린팅 합니다.
        /// </summary>
        public static void Print()
        {
            flowreader.Print();
            
        }

		/// <summary>
        /// EPUB 화면을 표시합니다
        /// </summary>
        public static void ShowViewer()
        {
        }

		/// <summary>
        /// EPUB 화면을 가립니다.
        /// </summary>
        public static void HideViewer()
        {
        }

        /// <summary>
        /// 하이라이트 수행
        /// </summary>
        public static bool AddHighlight()
        {
            //Underline과 겹치는 구간이 있으면 return false를 통해 Underline과 Annotation 중첩을 방지
            bool isValidRange = CheckValidRange();

            // CheckValidRange rejects empty, blank and overlapping selections. The return value
            // reports only that check, so true comes back even when the highlight command cannot
            // execute.
            if (isValidRange == true)
            {
                if ((flowreader != null) &&
                    AnnotationService.CreateHighlightCommand.CanExecute(null, flowreader) == true)
                    AnnotationService.CreateHighlightCommand.Execute(null, flowreader);
            }
            return isValidRange;
        }

        /// <summary>
        /// 메모 추가
        /// </summary>
        public static bool AddMemo()
        {
            //Highlight와 겹치는 구간이 있으면 return false를 통해 Underline과 Annotation 중첩을 방지
            bool isValidRange = CheckValidRange();

            // Same gate as AddHighlight: a sticky note is created only for a selection that passes
            // CheckValidRange, and the result reports only that check.
            if (isValidRange == true)
            {
                if ((flowreader != null) &&
                    AnnotationService.CreateTextStickyNoteCommand.CanExecute(null, flowreader) == true)
                    AnnotationService.CreateTextStickyNoteCommand.Execute(null, flowreader);
            }
            return isValidRange;
        }

        /// <summary>
        /// EPUB문서에서 선택한 Annotation을 삭제합니다.
        /// </summary>
        public static void DeleteAnnotation()
        {
            {
                // The finally block resets bdeleting even if the command throws. Later store
                // deletions, such as view-mode changes or resyncs, are then not treated as user
                // deletes.
                if (AnnotationService.DeleteAnnotationsCommand.CanExecute(null, flowreader) == true)
                {
                    // The store handler drops from listannos what this command deletes.
                    bdeleting = true;
                    try
                    {
                        AnnotationService.DeleteAnnotationsCommand.Execute(null, flowreader);
                    }
                    finally
                    {
                        bdeleting = false;
                    }
                }
            }

        }


        public static void DeleteAnnotation(string strguid)
        {
            // Looks up the list entry by its Guid string.
            CustomAnnoInfo customAnnoInfo = CustomAnnotation.listannos.Find(
                tinfo =>
                {
                    if (tinfo.Guid == strguid)
                        return true;

                    return false;
                });


            // Highlights and memos exist in the store, so they are deleted there and removed from
            // the list here. bdeleting is false at this point, so the store handler leaves
            // listannos alone.
            if (customAnnoInfo.AnnoType == CustomAnnoType.Highlight ||
                customAnnoInfo.AnnoType == CustomAnnoType.Memo)
            {
                // 하이라이트 해당 부분의 id를 구해서 삭제
                Annotation annotation = CustomAnnotation.store.GetAnnotation(Guid.Parse(strguid));
                if (annotation != null)
                {
                    CustomAnnotation.store.DeleteAnnotation(Guid.Parse(strguid));
                    CustomAnnotation.listannos.Remove(customAnnoInfo);
                    OnRefreshEvent();
                }
            }
            else if (customAnnoInfo.AnnoType == CustomAnnoType.Underline)
            {
                // underline 삭제
                CustomAnnotation.listannos.Remove(customAnnoInfo);

                // 현재 Underline의 OriginalContent는 Underline되지 않은 상태의 text화 되지 않은 Binary(XamlPackage)카피 텍스트, 그외의 Highlight, Underline, Memo 등의 2차 변경이 발생했을 때
                // 원본 텍스트를 routing하여 다시 Load 해주는 작업 필요

                //2차 변경이 발생하면 Underline의 OriginalContent는 그상태를 저장하고 있기때문에 Load했을때 로드된 상태로 변경되기 때문에
                //Underline이 제거되어도 특정 TextRange는 Underline이 그려진 상태로 남게됨

                TextRange trange = customAnnoInfo.TextRange;
                // Loading the saved XamlPackage replaces the underlined text with its
                // pre-underline form, and the current font is applied to the restored text again.
                if (customAnnoInfo.OriginalContent != null && trange != null)
                {
                    trange.Load(customAnnoInfo.OriginalContent, DataFormats.XamlPackage);
                    trange.ApplyPropertyValue(TextElement.FontFamilyProperty, cufontFamily);
                }

                // Restoring content can change symbol offsets after the removed underline. Later
                // entries therefore recompute their offsets from their TextRange pointers, which
                // moved with the edit. Example: if restoring shortens the text by 4 symbols, an
                // entry stored at 500..520 becomes 496..516.
                foreach (CustomAnnoInfo tditem in CustomAnnotation.listannos)
                {
                    if (tditem.AnnoType == CustomAnnoType.Underline)
                    {
                        if (tditem.TextStartPosition > customAnnoInfo.TextStartPosition)
                        {
                            // 삭제시점에 이전 위치값에 대한 변경사항을 적용
                            tditem.TextStartPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.Start);
                            tditem.TextEndPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.End);
                        }
                    }
                    else if (tditem.AnnoType == CustomAnnoType.Highlight ||
                        tditem.AnnoType == CustomAnnoType.Memo)
                    {
                        // Later highlights and memos are also deleted and re-added in the store,
                        // so their stored anchors carry the new offsets.
                        if (tditem.TextStartPosition > customAnnoInfo.TextStartPosition)
                        {
                            // 삭제시점에 이전 위치값에 대한 변경사항을 적용
                            tditem.TextStartPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.Start);
                            tditem.TextEndPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.End);

                            // Annotation 재생성
                            CustomAnnotation.store.DeleteAnnotation(Guid.Parse(tditem.Guid));
                            CustomAnnotation.store.AddAnnotation(CustomAnnotation.ConvertToAnnotation(tditem));
                        }
                    }
                }

                OnRefreshEvent();
            }
        }

        /// <summary>
        /// Works like DeleteAnnotation(string) except that the entry stays in listannos, and for
        /// underlines the font is reapplied only when Open was called with replaceFont.
        /// </summary>
        public static void DeleteAnnotationWithoutSync(string strguid)
        {
            CustomAnnoInfo customAnnoInfo = CustomAnnotation.listannos.Find(
                tinfo =>
                {
                    if (tinfo.Guid == strguid)
                        return true;

                    return false;
                });


            // For highlights and memos only the store annotation is removed, and RefreshEvent
            // fires only if the store still had it.
            if (customAnnoInfo.AnnoType == CustomAnnoType.Highlight ||
                customAnnoInfo.AnnoType == CustomAnnoType.Memo)
            {
                // 하이라이트 해당 부분의 id를 구해서 삭제
                Annotation annotation = CustomAnnotation.store.GetAnnotation(Guid.Parse(strguid));
                if (annotation != null)
                {
                    CustomAnnotation.store.DeleteAnnotation(Guid.Parse(strguid));
                    OnRefreshEvent();
                }
            }
            else if (customAnnoInfo.AnnoType == CustomAnnoType.Underline)
            {
                // 현재 Underline의 OriginalContent는 Underline되지 않은 상태의 text화 되지 않은 Binary(XamlPackage)카피 텍스트, 그외의 Highlight, Underline, Memo 등의 2차 변경이 발생했을 때
                // 원본 텍스트를 routing하여 다시 Load 해주는 작업 필요

                //2차 변경이 발생하면 Underline의 OriginalContent는 그상태를 저장하고 있기때문에 Load했을때 로드된 상태로 변경되기 때문에
                //Underline이 제거되어도 특정 TextRange는 Underline이 그려진 상태로 남게됨

                TextRange trange = customAnnoInfo.TextRange;
                // The saved pre-underline content is loaded back when there is any, reverting the
                // decoration on that range.
                if (customAnnoInfo.OriginalContent != null)
                {
                    trange.Load(customAnnoInfo.OriginalContent, DataFormats.XamlPackage);
                }

                if (AllFontReplace)
                {
                    trange.ApplyPropertyValue(TextElement.FontFamilyProperty, cufontFamily);
                }

                // Same offset refresh as in DeleteAnnotation(string): later entries take their
                // offsets from their moving TextRange pointers, and later highlights and memos are
                // rebuilt in the store.
                foreach (CustomAnnoInfo tditem in CustomAnnotation.listannos)
                {
                    if (tditem.AnnoType == CustomAnnoType.Underline)
                    {
                        if (tditem.TextStartPosition > customAnnoInfo.TextStartPosition)
                        {
                            // 삭제시점에 이전 위치값에 대한 변경사항을 적용
                            tditem.TextStartPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.Start);
                            tditem.TextEndPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.End);
                        }
                    }
                    else if (tditem.AnnoType == CustomAnnoType.Highlight ||
                        tditem.AnnoType == CustomAnnoType.Memo)
                    {
                        if (tditem.TextStartPosition > customAnnoInfo.TextStartPosition)
                        {
                            // 삭제시점에 이전 위치값에 대한 변경사항을 적용
                            tditem.TextStartPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.Start);
                            tditem.TextEndPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.End);

                            // Annotation 재생성
                            CustomAnnotation.store.DeleteAnnotation(Guid.Parse(tditem.Guid));
                            CustomAnnotation.store.AddAnnotation(CustomAnnotation.ConvertToAnnotation(tditem));
                        }
                    }
                }

                OnRefreshEvent();
            }
        }


        public static void DeleteBookMark(CustomBookMark cubookmark)
        {
            CustomAnnotation.RemoveBookMark(cubookmark);
            OnRefreshEvent();
        }

        public static void DeleteBookMark(int pagenumber)
        {
            CustomAnnotation.RemoveBookMark(pagenumber);
            OnRefreshEvent();
        }

        /// <summary>
        /// Key가 포함되는 다음 단어를 찾아가며, 더이상 나오지 않는 경우 False를 반환합니다.
        /// Wrap은 되지 않습니다.
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public static bool FindNext(string keyword)
        {
            // A new keyword forgets the previous match, so the search restarts at the current page
            // instead of continuing from an old hit.
            if (lastKeyword != keyword)
            {
                lastKeyword = keyword;
                tpTextSearch = null;
            }

            bool res = false;

            TextRange findResult = null;

            // An empty keyword returns false. lastKeyword and tpTextSearch have already been
            // updated by the check above.
            if (string.IsNullOrEmpty(keyword) == true)
                return false;

            if (tpTextSearch == null)
            {
                // GetPage is zero-based while PageNumber is one-based, hence the minus one. Both
                // pointers start at the first position of the page shown.
                tpTextSearch = paginator.GetPagePosition(paginator.GetPage(flowreader.PageNumber - 1)) as TextPointer;
                tpStartPoint = paginator.GetPagePosition(paginator.GetPage(flowreader.PageNumber - 1)) as TextPointer;

                // 현재 포커스는 첫번째 문자였다가 텍스트를 찾으면 변경된다.
                if (tpTextSearch != null)
                    findResult = DocumentHelper.FindText(tpTextSearch, flowreader.Document.ContentEnd, keyword, FindFlags.None, CultureInfo.CurrentCulture);
                else
                    findResult = DocumentHelper.FindText(flowreader.Document.ContentStart, flowreader.Document.ContentEnd, keyword, FindFlags.None, CultureInfo.CurrentCulture);
            }
            else
            {
                // The search starts keyword.Length symbols past the previous match start, so the
                // same match is not found again. GetPositionAtOffset counts symbols, not
                // characters.
                findResult = DocumentHelper.FindText(tpTextSearch.GetPositionAtOffset(keyword.Length), flowreader.Document.ContentEnd, keyword, FindFlags.None, CultureInfo.CurrentCulture);
            }

            // With nothing found forward, the whole document is searched from its start, so the
            // search wraps to the first match.
            if (findResult == null)
            {
                findResult = DocumentHelper.FindText(flowreader.Document.ContentStart, flowreader.Document.ContentEnd, keyword, FindFlags.None, CultureInfo.CurrentCulture);
            }

            if (findResult != null)
            {
                tpTextSearch = findResult.Start;

                //Select해도 Focus가 없어서 페이지 이동이 잘못되는 것을 방지
                flowreader.Focus();
                flowreader.Selection.Select(findResult.Start, findResult.End);

                //현재 찾은 페이지로 이동
                if (paginator != null)
                {
                    // GetPageNumber is zero-based, so one is added before GoToPage. Example: a
                    // match on zero-based page 41 shows page 42.
                    GoToPage(paginator.GetPageNumber(tpTextSearch) + 1);
                }

                res = true;
            }
            else
            {
                // With no match anywhere, the run ends and the reader returns to the page it
                // started from; the next call begins a new run.
                tpTextSearch = null;
                if (tpStartPoint != null && paginator != null)
                {
                    GoToPage(paginator.GetPageNumber(tpStartPoint) + 1);
                    tpStartPoint = null;
                }
                res = false;
            }

            return res;
        }

		/// <summary>
        /// Key가 포함되는 이전 단어를 찾아가며, 더이상 나오지 않는 경우 False를 반환합니다.
        /// Wrap은 되지 않습니다.
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public static bool FindPrev(string keyword)
        {
            // Reverse counterpart of FindNext. It does not track the keyword, so the run is reset
            // only by ClearPosition or by a search that finds nothing.
            bool res = false;

            TextRange findResult = null;

            if (string.IsNullOrEmpty(keyword) == true)
                return res;

            if (tpTextSearch == null)
            {
                // 현재 페이지의 첫번째 텍스트 포인터를 구합니다.
                tpTextSearch = paginator.GetPagePosition(paginator.GetPage(flowreader.PageNumber - 1)) as TextPointer;
                tpStartPoint = paginator.GetPagePosition(paginator.GetPage(flowreader.PageNumber - 1)) as TextPointer;

                // 현재 포커스는 첫번째 문자였다가 텍스트를 찾으면 변경된다.
                if (tpTextSearch != null)
                    findResult = DocumentHelper.FindText(flowreader.Document.ContentStart, tpTextSearch, keyword, FindFlags.FindInReverse, CultureInfo.CurrentCulture);
                else
                    findResult = DocumentHelper.FindText(flowreader.Document.ContentStart, flowreader.Document.ContentEnd, keyword, FindFlags.FindInReverse, CultureInfo.CurrentCulture);
            }
            else
            {
                // Searches backwards from one symbol before the last match down to the document
                // start, so the nearest earlier hit is found.
                findResult = DocumentHelper.FindText(flowreader.Document.ContentStart, tpTextSearch.GetPositionAtOffset(-1), keyword, FindFlags.FindInReverse, CultureInfo.CurrentCulture);
            }

            // With no earlier match, the whole document is searched in reverse, so the search
            // wraps to the last match in the book.
            if (findResult == null)
            {
                findResult = DocumentHelper.FindText(flowreader.Document.ContentStart, flowreader.Document.ContentEnd, keyword, FindFlags.FindInReverse, CultureInfo.CurrentCulture);
            }

            if (findResult != null)
            {
                tpTextSearch = findResult.Start;

                //Select해도 Focus가 없어서 페이지 이동이 잘못되는 것을 방지
                flowreader.Focus();
                flowreader.Selection.Select(findResult.Start, findResult.End);

                //현재 찾은 페이지로 이동
                if (paginator != null)
                {
                    GoToPage(paginator.GetPageNumber(tpTextSearch) + 1);
                }

                res = true;
            }
            else
            {
                tpTextSearch = null;
                if (tpStartPoint != null && paginator != null)
                {
                    GoToPage(paginator.GetPageNumber(tpStartPoint) + 1);
                }
                // The start point is dropped even when no page move was possible, so the next run
                // records a fresh one.
                tpStartPoint = null;
                res = false;
            }

            return res;
        }

	/// <summary>
        /// 현재 선택한 텍스트를 구합니다. 없으면 빈 문자열입니다.
        /// </summary>
        public static string GetSelectedText()
        {
            string res = string.Empty;

            // Returns the selection's plain text, which is empty when nothing is selected.
            if (flowreader.Selection != null)
                res = flowreader.Selection.Text;

            return res;

        }

		/// <summary>
        /// 밑줄 적용
        /// </summary>
        public static bool AddUnderLine()
        {
            // Underlines go through the same overlap check as highlights and memos, so no two
            // annotations of any kind share symbols.
            bool isValidRange = CheckValidRange();
            
            if (isValidRange == true)
            {
                // 선택된 오브젝트가 없으면 무시
                if (!flowreader.Selection.IsEmpty)
                {
                    // 현재 키보드 포커스가 있는 FlowDocumentPageViewer에 Underline추가
                    TextRange selection = flowreader.Selection;

                    {
                        if (!selection.IsEmpty)
                        {
                            // Annotation 리스트에 Underline 생성후 추가
                            CustomAnnoInfo customAnnoInfo = new CustomAnnoInfo();
                            customAnnoInfo.AnnoType = CustomAnnoType.Underline;
                            customAnnoInfo.CreationTime = DateTime.Now;
                            customAnnoInfo.Text = selection.Text;
                            // Offsets are symbol counts from ContentStart, the same measure that
                            // CheckValidRange and the store handler use.
                            customAnnoInfo.TextStartPosition = flowreader.Document.ContentStart.GetOffsetToPosition(selection.Start);
                            customAnnoInfo.TextEndPosition = flowreader.Document.ContentStart.GetOffsetToPosition(selection.End);
                            customAnnoInfo.Guid = System.Guid.NewGuid().ToString();
                            // Zero-based page index of the selection start, plus one.
                            customAnnoInfo.Currentpage = paginator.GetPageNumber(selection.Start) + 1;
                            // A separate TextRange keeps pointers for this underline that move
                            // with later edits, independent of the reader's selection.
                            customAnnoInfo.TextRange = new TextRange(selection.Start, selection.End);

                            // XMl 형태로 저장해 두었다가 밑줄 해제시 원복 시키기 위해 기억해 둡니다.
                            selection.Save(customAnnoInfo.OriginalContent, DataFormats.XamlPackage);
                            // OriginalLength is the symbol span before decoration. For example,
                            // 1200..1215 gives 15.
                            customAnnoInfo.OriginalLength = customAnnoInfo.TextEndPosition - customAnnoInfo.TextStartPosition;

                            // The decoration is applied only after the original content was saved
                            // above, so removing the underline can restore the undecorated text.
                            selection.ApplyPropertyValue(Inline.TextDecorationsProperty, CustomAnnotation.GetTextDeco());

                            //밑줄 AddUnderline을 한 후, Refresh이 필요한 작업이므로
                            customAnnoInfo.BlockStartOffset = flowreader.Document.ContentStart.GetOffsetToPosition(selection.Start) - customAnnoInfo.TextStartPosition;
                            
                            // BlockStartOffset, set just above, is how far the start offset moved
                            // once the decoration was applied, measured against the offset
                            // recorded before it.
                            CustomAnnotation.listannos.Add(customAnnoInfo);

                            // 선택범위 복구 
                            flowreader.Selection.Select(selection.Start, selection.Start);

                            //원본 TextPosition Update
                            foreach (CustomAnnoInfo tditem in CustomAnnotation.listannos)
                            {
                                // Only entries lying wholly after the new underline, by both start
                                // and end, are recomputed, because applying the decoration can
                                // shift their offsets.
                                if (tditem.AnnoType == CustomAnnoType.Underline)
                                {
                                    if (tditem.Guid != customAnnoInfo.Guid &&
                                        tditem.TextStartPosition > customAnnoInfo.TextStartPosition &&
                                        tditem.TextEndPosition > customAnnoInfo.TextEndPosition)
                                    {
                                        // 삭제시점에 이전 위치값에 대한 변경사항을 적용
                                        tditem.TextStartPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.Start);
                                        tditem.TextEndPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.End);
                                    }
                                }
                                else if (tditem.AnnoType == CustomAnnoType.Highlight ||
                                    tditem.AnnoType == CustomAnnoType.Memo)
                                {
                                    if (tditem.TextStartPosition > customAnnoInfo.TextStartPosition &&
                                        tditem.TextEndPosition > customAnnoInfo.TextEndPosition)
                                    {
                                        // 삭제시점에 이전 위치값에 대한 변경사항을 적용
                                        tditem.TextStartPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.Start);
                                        tditem.TextEndPosition = flowreader.Document.ContentStart.GetOffsetToPosition(tditem.TextRange.End);

                                        // A highlight is rebuilt in the store only while
                                        // highlights are shown in the current view mode; the
                                        // bitwise test checks that single flag.
                                        if (tditem.AnnoType == CustomAnnoType.Highlight &&
                                           (cuAnnoViewMode & AnnoViewMode.Highlight) == AnnoViewMode.Highlight)
                                        {
                                            // Annotation 재생성
                                            CustomAnnotation.store.DeleteAnnotation(Guid.Parse(tditem.Guid));
                                            CustomAnnotation.store.AddAnnotation(CustomAnnotation.ConvertToAnnotation(tditem));
                                        }

                                        // Memos follow the same rule, using the Memo flag of the
                                        // view mode.
                                        if (tditem.AnnoType == CustomAnnoType.Memo &&
                                           (cuAnnoViewMode & AnnoViewMode.Memo) == AnnoViewMode.Memo)
                                        {
                                            // Annotation 재생성
                                            CustomAnnotation.store.DeleteAnnotation(Guid.Parse(tditem.Guid));
                                            CustomAnnotation.store.AddAnnotation(CustomAnnotation.ConvertToAnnotation(tditem));
                                        }
                                    }
                                }
                            }

                            // RefreshEvent lets listeners pick up the new entry in listannos.
                            OnRefreshEvent();
                        }
                    }
                }
            }
            // Returns whether the selection passed CheckValidRange. An empty selection makes it
            // false before anything is changed.
            return isValidRange;
        }
		/// <summary>
        /// 검색된 포인터를 초기화 합니다.
        /// </summary>
        public static void ClearPosition()
        {
            // Makes the next FindNext or FindPrev start from the current page.
            tpTextSearch = null;
        }

		/// <summary>
        /// 폰트를 변경합니다.
        /// </summary>
        /// <param name="fontfamily"></param>
        public static void SetFont(FontFamily fontfamily)
        {
            // The font is stored so that underline removal can reapply it. bdoaction makes the
            // hook raise ActionFinishEvent once the re-layout finishes.
            cufontFamily = fontfamily;

            flowreader.Document.FontFamily = fontfamily;
            bdoaction = true;
        }

		/// <summary>
        /// 문서의 Annotation리스트를 내보냅니다.
        /// </summary>
        /// <param name="filename"></param>
        public static void ExportAnnotation(string filename)
        {
            // After the export the current view mode is applied again, which also marks an action
            // as pending for ActionFinishEvent.
            CustomAnnotation.ExportFile(filename, m_docid);
            //메모 및 하이라이트 표시 업데이트
            SetViewMode(cuAnnoViewMode);       // 현재 보기모드를 적용
        }

        /// <summary>
        /// 문서의 Annotation리스트를 가져옵니다.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool ImportAnnotation(string filename)
        {
            // The import is refused when no book is open, the file is missing, or the file's text
            // does not contain the current docid, which ties an export file to its book.
            if (string.IsNullOrEmpty(m_docid)) { return false; }
            if (File.Exists(filename) == false) { return false; }
            if (File.ReadAllText(filename).IndexOf(m_docid) < 0) { return false; }
            // The imported file overwrites the book's .fan file, which SyncUnderLine reads below.
            File.Copy(filename, Path.Combine(m_localtemppath, Path.ChangeExtension(m_docid, "fan")), true);

            // underline부터 다시 패치
            SortedList<int, CustomAnnoInfo> SortedUnderLine = new SortedList<int, CustomAnnoInfo>();

            // 처리하기 쉽도록 순서대로 정렬
            foreach (var citem in CustomAnnotation.listannos)
            {
                // Underlines are keyed by start offset. CheckValidRange rejects any selection that
                // shares a start with an existing annotation, so the keys do not collide when the
                // entries come from AddUnderLine.
                if (citem.AnnoType == CustomAnnoType.Underline)
                {
                    SortedUnderLine.Add(citem.TextStartPosition, citem);
                }
            }

            // 언더라인부터 적용
            foreach (CustomAnnoInfo citem in SortedUnderLine.Values)
            {
                // Each underline's text is put back to its saved pre-underline content, so the
                // imported set starts from undecorated text.
                citem.TextRange.Load(citem.OriginalContent, DataFormats.XamlPackage);
            }


            // Annotation의 메모리를 정리한다.
            CustomAnnotation.UninitAnnotation();

            // The lists are emptied after the store is closed, so the reopened store and the sync
            // below rebuild them from the imported file.
            CustomAnnotation.listannos.Clear();
            if (CustomAnnotation.bookmarkList != null && CustomAnnotation.bookmarkList.Count > 0)
            {
                CustomAnnotation.bookmarkList.Clear();
            }
          
            // The store is reopened on the docid's xml file, and the handlers are wired again
            // because the store object may be new.
            CustomAnnotation.InitAnnotation(flowreader, Path.Combine(m_localtemppath, Path.ChangeExtension(m_docid, "xml")));

            if (CustomAnnotation.store != null)
            {
                CustomAnnotation.store.StoreContentChanged -= new StoreContentChangedEventHandler(store_StoreContentChanged);
                CustomAnnotation.store.StoreContentChanged += new StoreContentChangedEventHandler(store_StoreContentChanged);
                CustomAnnotation.store.CargoChanged -= new AnnotationResourceChangedEventHandler(store_CargoChanged);
                CustomAnnotation.store.CargoChanged += new AnnotationResourceChangedEventHandler(store_CargoChanged);
            }

            // Underlines are rebuilt from the copied .fan file, then annotation page numbers are
            // refreshed and listeners are told to redraw.
            CustomAnnotation.SyncUnderLine(Path.Combine(m_localtemppath, Path.ChangeExtension(m_docid, "fan")));
            CustomAnnotation.UpdatePage();
            OnRefreshEvent();
            return true;
        }

        private static void FontChange(Block cublock, FontFamily setFont)
        {
            if (cublock.GetType() == typeof(System.Windows.Documents.Section))
            {
                Section cusection = cublock as System.Windows.Documents.Section;
                cusection.FontFamily = setFont;

                foreach (Block cuitem in cusection.Blocks)
                {
                    FontChange(cuitem, setFont);
                }
            }
            else if (cublock.GetType() == typeof(System.Windows.Documents.Paragraph))
            {
                cublock.FontFamily = setFont;
            }
        }

        /// <summary>
        /// 메모팝업창 오픈 생성
        /// </summary>
        /// <param name="strguid"></param>
        /// <param name="bOpen"></param>
        public static void SetMemoStatus(string strguid, bool bOpen)
        {
            // Only TextStickyNote annotations are changed, and an unknown Guid returns without
            // doing anything. The expanded flag lives on a MetaData element, inside a cargo, that
            // also carries ZOrder.
            bool bisSet = false;
            Annotation anno = CustomAnnotation.store.GetAnnotation(new Guid(strguid));
            if (anno == null)
                return;

            if (anno.AnnotationType.Name == "TextStickyNote")
            {
                // XML 내부 값을 수정한다.
                foreach (AnnotationResource item in anno.Cargos)
                {
                    foreach (XmlElement element in item.Contents)
                    {
                        // Expanded 속성이 true이면 open된 상태의 문자판이다.
                        if (element.HasAttribute("ZOrder"))
                        {
                            // Both the prefixed and the unprefixed element and attribute names are
                            // accepted.
                            if (element.Name == "anb:MetaData" || element.Name == "MetaData")
                            {
                                foreach (XmlAttribute attribute in element.Attributes)
                                {
                                    if (attribute.Name == "anb:IsExpanded" || attribute.Name == "IsExpanded")
                                    {
                                        if (bOpen == true)
                                        {
                                            attribute.Value = "True";
                                            bisSet = true;
                                        }
                                        else
                                        {
                                            attribute.Value = "False";
                                            bisSet = true;
                                        }
                                    }
                                }
                                
                                // An existing IsExpanded attribute was updated, so no new
                                // attribute is added for this cargo.
                                if (bisSet == true)
                                    break;

                                // 찾은 속성이 없으면 새로 만들어 준다.
                                if (bOpen == true)
                                {
                                    // No IsExpanded attribute exists yet, so one is added in the
                                    // annotations base namespace with the requested value.
                                    element.SetAttribute("IsExpanded", 
                                        "http://schemas.microsoft.com/windows/annotations/2003/11/base", 
                                        "True");
                                    break;
                                }
                                else
                                {
                                    element.SetAttribute("IsExpanded",
                                        "http://schemas.microsoft.com/windows/annotations/2003/11/base",
                                        "False");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the mode through CustomAnnotation and marks an action as pending, so
        /// ActionFinishEvent fires after the next finished pagination.
        /// </summary>
        public static void SetViewMode(AnnoViewMode cutype)
        {
            CustomAnnotation.ApplyViewMode(cutype);
            bdoaction = true;
        }

        public static BitmapImage GetImage(string filename)
        {
            // Paths are normalized to forward slashes. For example, OEBPS\images\c.png is looked
            // up as OEBPS/images/c.png.
            string key = filename.Replace("\\", "/");

            // The lookup depends on DicFileSystem. Once the hook clears it after the first
            // pagination, every call returns null, whether the image is cached or not.
            if (DicFileSystem.ContainsKey(key))
            {
                if (DicImageCache.ContainsKey(key))
                    return DicImageCache[key];

                // A decoding failure returns null instead of throwing, and nothing is cached for
                // that key.
                try
                {
                    // 반복 이미지 로드 오버헤드를 줄이기위해 캐시
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    // IgnoreColorProfile makes decoding skip any embedded color profile.
                    image.CreateOptions |= BitmapCreateOptions.IgnoreColorProfile;
                    image.StreamSource = DicFileSystem[key];
                    image.EndInit();

                    DicImageCache.Add(key, image);

                    return image;
                }
                catch
                {
                    //error
                    return null;
                }

            }
            else
            {
                return null;
            }
        }

        private static void ImportBookMarkXML(string xmlstring)
        {
            if (CustomAnnotation.bookmarkList != null && CustomAnnotation.bookmarkList.Count > 0)
            {
                CustomAnnotation.bookmarkList.Clear();
            }

            XmlDocument xmldocExport = new XmlDocument();
            xmldocExport.LoadXml(xmlstring);

            OnRefreshEvent();
        }

        private static string ExportBookMarkXml()
        {
            XmlDocument xmldocExport = new XmlDocument();
            XmlElement cannoelem = xmldocExport.CreateElement("CustomAnnotation");
            xmldocExport.AppendChild(cannoelem);
            cannoelem.SetAttribute("version", "1.0");

            foreach (CustomBookMark citem in CustomAnnotation.bookmarkList)
            {
                XmlElement bookmarkelem = xmldocExport.CreateElement("BookMark");

                XmlElement bidelem = xmldocExport.CreateElement("ID");
                bidelem.InnerText = DateTimeToTimestamp(citem.CreateTime).ToString();   // ID
                bookmarkelem.AppendChild(bidelem);

                XmlElement btimeelem = xmldocExport.CreateElement("CreateTime");
                btimeelem.InnerText = citem.CreateTime.ToString("yyyy-MM-dd-HH-mm-ss");   // CreateTime
                bookmarkelem.AppendChild(btimeelem);

                XmlElement bpercentelem = xmldocExport.CreateElement("PercentIndex");
                bpercentelem.InnerText = (citem.mPercentPage * 100.0).ToString();   // PercentIndex
                bookmarkelem.AppendChild(bpercentelem);

                XmlElement bcontelem = xmldocExport.CreateElement("Content");
                XmlCDataSection bcontcdata = xmldocExport.CreateCDataSection(citem.Text);
                bcontelem.AppendChild(bcontcdata);
                bookmarkelem.AppendChild(bcontelem);    //BookMark Content 

                XmlElement bcolorelem = xmldocExport.CreateElement("Color");
                bcolorelem.InnerText = citem.BookMarkColor.ToString();   //BookMark Color
                bookmarkelem.AppendChild(bcolorelem);

                XmlElement bpercach = xmldocExport.CreateElement("PercentInChapter");
                bpercach.InnerText = citem.PercentInChapter.ToString();   // PercentInChapter
                bookmarkelem.AppendChild(bpercach);

                XmlElement bcacheidx = xmldocExport.CreateElement("ChapterIndex");
                bcacheidx.InnerText = citem.ChapterIndex.ToString();   // chapteridx
                bookmarkelem.AppendChild(bcacheidx);

                cannoelem.AppendChild(bookmarkelem);
            }

            return xmldocExport.OuterXml;
        }

        // Hook은 뷰어가 예약하여, Annotation을 처리하는 사이에 모든 Render작업이 끝나면 실행됩니다.
        // 페이징이 끝날때까지 기다려 준다는 이야기임.
        static void Hooks_OperationCompleted(object sender, DispatcherHookEventArgs e)
        {
            // Runs after every dispatcher operation, so it stays cheap. It reacts only when the
            // page count turns valid after having been invalid on an earlier call. Example: after
            // Open the paginator reports invalid, pvalid becomes false, and the next call that
            // sees a valid count does the first-render sync.
            if (paginator != null)
            {
                if (paginator.IsPageCountValid == true && pvalid == false)
                {
                    // 오픈이 끝나면 Annotation Range를 설정함
                    if (popen == false && bOpen == true)
                    {
                        // 문서를 처리하고 나면 Dictionary의 스트림 자원을 제거합니다.
                        // 위의 작업이 끝났을때에만 해야한다.
                        DicFileSystem.Clear();

                        // Index노드에 Depth(이건 따로 가짐)에 따른 Color 처리를 위해
                        CustomAnnotation.SyncIndex(dicindex, dicindexdepth);

                        // Underlines are reapplied from the saved .fan file only after pagination,
                        // so pages and offsets exist by then.
                        CustomAnnotation.SyncUnderLine(Path.Combine(m_localtemppath, Path.ChangeExtension(m_docid, "fan")));
                        CustomAnnotation.UpdatePage();

                        
                        // Stops this first-render sync from running again until the next Open.
                        popen = true;

                        //Focus가 초기화 되어 화면 아래쪽 페이징이 포커스가 안되는 문제가 발생할 수 있으니 다시 리셋
                        Keyboard.Focus(flowreader);
                        
                        // TotalPage is published only now, when the count is final.
                        m_TotalPage = paginator.PageCount;

                        OnRenderFinishEvent();
                    }
                    else if (popen == true && bOpen == true)
                    {
                        // Later re-paginations, such as after a font or view change, refresh the
                        // total and the annotation pages and raise RenderFinishEvent again.
                        m_TotalPage = paginator.PageCount;
                        CustomAnnotation.UpdatePage();
                        OnRenderFinishEvent();
                    }
                }

                // An action started by SetFont or SetViewMode finishes on the same
                // invalid-to-valid change. The flag is cleared first, so the event fires once per
                // action.
                if (pvalid == false && paginator.IsPageCountValid == true && bdoaction == true)
                {
                    bdoaction = false;
                    OnActionFinishEvent();
                }

                // Remembered for the next call, so seeing a valid state twice in a row does
                // nothing.
                pvalid = paginator.IsPageCountValid;

                // Current
                if (CurrentPage != flowreader.PageNumber)
                {
                    CurrentPage = flowreader.PageNumber;
                }
            }
        }

        /// <summary>
        /// 하이라이팅 끼리의 범위값 체크 여부
        /// </summary>
        private static bool CheckValidRange()
        {
            // An empty selection, a lone line break, or text made only of spaces and line breaks
            // is rejected.
            if (flowreader.Selection.IsEmpty)
                return false;

            TextRange trcheck = flowreader.Selection;
            if (trcheck.Text == "\r\n")
                return false;

            if (trcheck.Text.Length > 1 && trcheck.Text.Contains("\r\n") == true)
            {
                if (trcheck.Text.Replace(" ", "").Replace("\r\n", "") == "")
                    return false;
            }

            // Ranges are compared as symbol offsets from ContentStart against every listed
            // annotation of any type.
            int startpos = flowreader.Document.ContentStart.GetOffsetToPosition(trcheck.Start);
            int endpos = flowreader.Document.ContentStart.GetOffsetToPosition(trcheck.End);

            // Overlap means that either end lies strictly inside an existing range, that an
            // existing end lies strictly inside the selection, or that the ranges match exactly.
            // Example with an existing 10..20: 15..25, 5..25 and 10..20 are rejected, while 20..30
            // and 0..10 only touch it and pass.
            CustomAnnoInfo overlapping = CustomAnnotation.listannos.Find(tinfo =>
            {
                if (tinfo.TextStartPosition < startpos && startpos < tinfo.TextEndPosition)
                    return true;

                if (tinfo.TextStartPosition < endpos && endpos < tinfo.TextEndPosition)
                    return true;

                if (startpos < tinfo.TextStartPosition && tinfo.TextStartPosition < endpos)
                    return true;

                if (startpos < tinfo.TextEndPosition && tinfo.TextEndPosition < endpos )
                    return true;

                if (startpos == tinfo.TextStartPosition && endpos == tinfo.TextEndPosition)
                    return true;

                return false;
            });

            if (overlapping != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 현재 페이지의 북마크 색을 L/R 색에 설정합니다.
        /// </summary>
        private static void UpdatePageColors()
        {
            // Bookmark color는 문서에 갯수에 따라 출력 방법 조정.
            if (flowreader.ViewingMode == FlowDocumentReaderViewingMode.Page)
            {
                CustomBookMark cbmark =
                    CustomAnnotation.bookmarkList.FirstOrDefault(b => b.CurrentPage == flowreader.PageNumber);

                // 문서에 표시할 북마크가 있으면
                if (cbmark != null)
                {
                    if ((cuAnnoViewMode & AnnoViewMode.BookMark) == AnnoViewMode.BookMark)
                        mLeftColor = cbmark.BookMarkColor;
                    else
                        mLeftColor = defaultColor;

                    mRightColor = defaultColor;
                }
                else
                {
                    mLeftColor = defaultColor;
                    mRightColor = defaultColor;
                }
            }
            else        // 2page FlowDocument이면
            {
                CustomBookMark cbmarkleft =
                    CustomAnnotation.bookmarkList.FirstOrDefault(b => b.CurrentPage == flowreader.PageNumber);

                CustomBookMark cbmarkright =
                    CustomAnnotation.bookmarkList.FirstOrDefault(b => b.CurrentPage == flowreader.PageNumber);

                // 문서에 표시할 북마크가 있으면
                if (cbmarkleft != null)
                {
                    if ((cuAnnoViewMode & AnnoViewMode.BookMark) == AnnoViewMode.BookMark)
                        mLeftColor = cbmarkleft.BookMarkColor;
                    else
                        mLeftColor = defaultColor;
                }
                else
                {
                    mLeftColor = defaultColor;
                }

                if (cbmarkright != null)
                {
                    if ((cuAnnoViewMode & AnnoViewMode.BookMark) == AnnoViewMode.BookMark)
                        mRightColor = cbmarkright.BookMarkColor;
                    else
                        mRightColor = defaultColor;
                }
                else
                {
                    mRightColor = defaultColor;
                }
            }
        }


        private static void OnRefreshEvent()
        {
            if (RefreshEvent != null)
                RefreshEvent();
        }


        private static void OnRenderFinishEvent()
        {
            if (RenderFinishEvent != null)
                RenderFinishEvent();
        }

        private static void OnActionFinishEvent()
        {
            if (ActionFinishEvent != null)
                ActionFinishEvent();
        }

        private static void OnAnnotationChangeEvent()
        {
            if (AnnotationChangeEvent != null)
                AnnotationChangeEvent();
        }

        /// <summary>
        /// 메모, 하이라이트 변경시 발생하는 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>        
        static void store_StoreContentChanged(object sender, StoreContentChangedEventArgs e)
        {
            // Added covers highlights and memos created by the annotation commands as well as
            // annotations added back during resyncs.
            if (e.Action == StoreContentAction.Added)
            {
                // 신규 메모 생성
                if (e.Annotation.AnnotationType.Name == "TextStickyNote")
                {
                    // 하이라이팅의 컬러를 변경하기 위해 하이라이팅 자원을 생성해 준다.
                    AnnotationResource httAR = new AnnotationResource("Highlight");
                    e.Annotation.Cargos.Add(httAR);

                    // 기본 컬러
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlElement xmlColor = xmlDoc.CreateElement("Colors",
                        "http://schemas.microsoft.com/windows/annotations/2003/11/base");
                    xmlColor.SetAttribute("Background", "#80FFFF00");
                    xmlColor.SetAttribute("ActiveBackground", "#80FFFF00");

                    httAR.Contents.Add(xmlColor);
                }
                // 신규 하이라이트 생성
                else if (e.Annotation.AnnotationType.Name == "Highlight")
                {
                    // 하이라이팅의 컬러를 변경하기 위해 하이라이팅 자원을 생성해 준다.
                    AnnotationResource httAR = new AnnotationResource("Highlight");
                    e.Annotation.Cargos.Add(httAR);

                    // 기본 컬러
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlElement xmlColor = xmlDoc.CreateElement("Colors",
                        "http://schemas.microsoft.com/windows/annotations/2003/11/base");
                    xmlColor.SetAttribute("Background", "#80FFFF00");
                    xmlColor.SetAttribute("ActiveBackground", "#80FFFF00");

                    httAR.Contents.Add(xmlColor);
                }

                // XML 컨테이너에 내가 만들어 준 Annotation이 추가 되었을떄 이벤트 수행

                if (paginator != null)
                {
                    // Anchor offsets are read from the Segment0 value of the first locator, split
                    // at the comma into start and end symbol offsets. Example: a Segment0 of
                    // 120,134 yields start 120 and end 134.
                    Annotation cannotation = e.Annotation;
                    CustomAnnoInfo cuinfo = new CustomAnnoInfo();

                    ContentLocator contentLocator = cannotation.Anchors[0].ContentLocators[0] as
                                                ContentLocator;
                    string[] strpos = contentLocator.Parts[1].NameValuePairs["Segment0"].ToString().Split(',');
                    // Other annotation types keep the default AnnoType.
                    switch (cannotation.AnnotationType.Name)
                    {
                        case "Highlight":
                            cuinfo.AnnoType = CustomAnnoType.Highlight;
                            break;
                        case "TextStickyNote":
                            cuinfo.AnnoType = CustomAnnoType.Memo;
                            break;
                        default:
                            break;
                    }
                    cuinfo.Guid = cannotation.Id.ToString();
                    cuinfo.CreationTime = cannotation.CreationTime;
                    cuinfo.TextStartPosition = Convert.ToInt32(strpos[0]); //시작위치
                    cuinfo.TextEndPosition = Convert.ToInt32(strpos[1]);
                    cuinfo.TextRange = new TextRange(flowreader.Document.ContentStart.GetPositionAtOffset(cuinfo.TextStartPosition),
                        flowreader.Document.ContentStart.GetPositionAtOffset(cuinfo.TextEndPosition));

                    if (cuinfo.AnnoType == CustomAnnoType.Highlight)
                    {
                        TextRange objTR = new TextRange(flowreader.Document.ContentStart.GetPositionAtOffset(cuinfo.TextStartPosition),
                            flowreader.Document.ContentStart.GetPositionAtOffset(cuinfo.TextEndPosition));

                        cuinfo.Text = objTR.Text;
                    }
                    else if (cuinfo.AnnoType == CustomAnnoType.Memo)
                    {
                        TextRange objTR = new TextRange(flowreader.Document.ContentStart.GetPositionAtOffset(cuinfo.TextStartPosition),
                           flowreader.Document.ContentStart.GetPositionAtOffset(cuinfo.TextEndPosition));

                        cuinfo.MemoSelText = objTR.Text;
                        
                        // Memo text comes from the first cargo whose first content node is
                        // anb:Text, converted by GetSectionToText. With fewer than two cargos,
                        // Text is not set here.
                        if (cannotation.Cargos.Count >= 2)
                        {
                            for (int i = 0; i < cannotation.Cargos.Count; i++)
                            {
                                if (cannotation.Cargos[i].Contents[0].Name == "anb:Text")
                                {
                                    cuinfo.Text = CustomAnnotation.GetSectionToText(cannotation.Cargos[i].Contents[0].InnerText);
                                    break;
                                }
                            }
                        }
                    }
                       
                    // Example: a start on zero-based page 4 of a 200-page book gives Currentpage 5
                    // and PercentPage 0.025.
                    cuinfo.Currentpage = paginator.GetPageNumber(flowreader.Document.ContentStart.GetPositionAtOffset(cuinfo.TextStartPosition)) + 1;
                    cuinfo.PercentPage = (double)cuinfo.Currentpage / flowreader.PageCount;

                    // An entry with the same Guid is left as it is, so adding back an annotation
                    // that is already listed does not duplicate it.
                    CustomAnnoInfo clistItem = CustomAnnotation.listannos.Find(tinfo =>
                    {
                        if (tinfo.Guid == e.Annotation.Id.ToString()) { return true; }
                        
                        return false;
                    });

                    if (clistItem == null) { CustomAnnotation.listannos.Add(cuinfo); }
                }
            }
            else if (e.Action == StoreContentAction.Deleted && bdeleting)
            {
                // Highlights and memos the user deleted leave the list too.
                CustomAnnotation.listannos.RemoveAll(tinfo => tinfo.Guid == e.Annotation.Id.ToString());
            }

            // RefreshEvent fires for every store change, whether or not the list changed.
            OnRefreshEvent();
        }

        static void store_CargoChanged(object sender, AnnotationResourceChangedEventArgs e)
        {
            // AnnotationChangeEvent is raised only when UpdateAnnotation returns true for the
            // changed annotation.
            if (CustomAnnotation.UpdateAnnotation(e.Annotation))
            {
                OnAnnotationChangeEvent();
            }
        }

        /// <summary>
        /// Datetime > Timestamp
        /// </summary>
        /// <param name="dt"></param>
        private static double DateTimeToTimestamp(DateTime dt)
        {
            DateTime Base = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Math.Floor((dt - Base).TotalSeconds);
        }

        private static DateTime TimeStampToDateTime(double timestamp)
        {
            DateTime Base = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Base.AddSeconds(timestamp);
        }
    }
}
