/*
 * Hosts a native PDF reader window inside a WPF user control and exposes its view state as
 * dependency properties. The constructor allocates a native handle, creates the reader inside a
 * Windows Forms panel and wires native callbacks to InternalEvent; every later EZPDF call passes
 * that same handle. Setting DocumentSource swaps the read-only Document, saving the old document's
 * bookmarks and loading the new one's. Paging, zoom and freeze changes are pushed to the reader,
 * and zoom readings flow back into ZoomFactor, which in turn notifies ZoomFactorString and
 * ZoomFactorIn. Dispose releases the current document and frees the native handle.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Drawing = System.Drawing;
using Windows = System.Windows;
using Forms = System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using Allavik.Windows.Interop;
using Allavik.Pattern.Mvvm;
using System.Threading;

namespace Allavik.ELibrary.Document.Pdf
{
    using System.Linq.Expressions;
    using System.Web;
    using System.Windows.Threading;
    using Microsoft.Win32;

    public partial class PdfViewer : UserControl, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for TraceSource; stays null until the property is first read.
        /// </summary>
        private static TraceSource traceSource;

        /// <summary>
        /// Returns one TraceSource shared by all viewers, creating it on first access under a fixed
        /// source name so listeners can be attached to that name.
        /// </summary>
        public static TraceSource TraceSource
        {
            get
            {
                if (traceSource == null)
                {
                    traceSource = new TraceSource("Allavik.PdfViewer");
                }

                return traceSource;
            }
        }

        #region Constants

        /// <summary>
        /// One millisecond expressed in seconds, so a millisecond count converts by multiplication:
        /// 250 ms × 0.001 = 0.25 s.
        /// </summary>
        private const double MillisecondsToSeconds = 0.001;

        /// <summary>
        /// The Start/End constants below come in pairs and must keep exactly these values, because
        /// they are matched against codes from the native library.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int CreateReaderStart = 257;

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int CreateReaderEnd = 258;

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int LoadReaderStart = 1;

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int LoadReaderEnd = 514;   // 0x202

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int RegisterNativeEventHandlerStart = 769; // 0x301

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int RegisterNativeEventHandlerEnd = 770;   // 0x302

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int SetReaderPropertyStart = 1025; // 0x401

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int SetReaderPropertyEnd = 1026;   // 0x402

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int CaptureReaderStart = 1281; // 0x501

        [SuppressMessage("Microsoft.Design", "CA1051", Justification = "아쉽지만 borwserhostaxctrl.dll 에 정의된 상수가 여기에 있습니다.")]
        public const int CaptureReaderEnd = 1282;   // 0x502

        /// <summary>
        /// Security key sent together with every permission string in SetPermission.
        /// </summary>
        private const string seckey = "PLACEHOLDER_SECURITY_KEY";

        /// <summary>
        /// One permission string per PDFPermission member; SetPermission maps each enum value to
        /// exactly one of these four.
        /// </summary>
        private const string allAllowPermission = "PLACEHOLDER_ALL_ALLOW_PERMISSION";
        private const string allowPrintDenyCapturePermission = "PLACEHOLDER_ALLOW_PRINT_DENY_CAPTURE_PERMISSION";
        private const string denyPrintAllowCapturePermission = "PLACEHOLDER_DENY_PRINT_ALLOW_CAPTURE_PERMISSION";
        private const string allDenyPermission = "PLACEHOLDER_ALL_DENY_PERMISSION";

        /// <summary>
        /// Print and capture combinations accepted by SetPermission; each member selects one of the
        /// four permission strings above.
        /// </summary>
        private enum PDFPermission
        {
            DenyPrintDenyCapture,
            AllowPrintDenyCapture,
            AllowPrintAllowCapture,
            DenyPrintAllowCapture,
        }

        #endregion

        /// <summary>
        /// Shared counter for instance ids; it is changed only through Interlocked.Increment, so
        /// ids stay distinct even when viewers are constructed on different threads.
        /// </summary>
        private static long nextId = 0;

        /// <summary>
        /// Set only after Dispose() completes, so both the finalizer and a repeated Dispose()
        /// return without freeing the native handle again.
        /// </summary>
        private bool isDisposed = false;

        private readonly long id; // 디버깅시 어떤 인스턴스인지 구분하기 위한 id 입니다.

        /// <summary>
        /// Native reader handle from EZPDF_Alloc, passed to every EZPDF call; it stays 0 in design
        /// mode.
        /// </summary>
        private int handle; // borwerserhostaxctrl관련 dll이용을 위해서 필수

        // borwserhostedaxctrl client로 사용하기 위한 EventHandler 이고 순서상 OnNativeEvenet
        private EZPDFBookS20.EventHandlerW eventHandler;

        // PdfViewer명령모음
        private PdfViewerCommandSet commands;

        // ZoomTimer는 EZPDF_SetProperty("Zoom","값")함수를 이용하여 설정된 줌값이 재설정 될때까지 지연시키기 위한 타이머 입니다.
        private DispatcherTimer ZoomTimer;

        /// <summary>
        /// Raised synchronously for each native callback; a handler can set Result on the
        /// NativeEventArgs, and that value is returned to the native reader.
        /// </summary>
        public event EventHandler InternalEvent;

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// Builds the native reader in a fixed order: allocate a handle, create the reader window
        /// inside a Windows Forms panel, adjust its frame, register the callback, then set
        /// permissions, properties and the context menu. Every step after the allocation needs the
        /// handle, so EZPDF_Alloc must come first.
        /// </summary>
        public PdfViewer()
        {
            // The first viewer constructed in the process gets 1, the next 2, and so on.
            this.id = Interlocked.Increment(ref nextId);

            // The control runs only where pointers are 4 bytes, that is in a 32-bit process, and
            // throws before any native call is made.
            if (IntPtr.Size != 4)
            {
                throw Error.InvalidProgram();
            }

            // Creates readerHost and frozenImage, which the code below and the property callbacks
            // rely on.
            this.InitializeComponent();

            // No native reader exists in the designer; the handle stays 0 and the property
            // callbacks return early for the same reason.
            if (ViewModel.IsInDesignMode)
            {
                this.handle = 0;

                return;
            }

            this.handle = EZPDFBookS20.EZPDF_Alloc(true);
            // A borderless panel that fills the host gives the native reader a window to be
            // created into.
            var panel = new Forms.Panel() { BorderStyle = Forms.BorderStyle.None, Dock = Forms.DockStyle.Fill };

            this.readerHost.Child = panel;

            EZPDFBookS20.EZPDF_CreateW(
                this.handle,
                panel.Handle,
                null,
                null,
                false);

            // The reader's own window, used below to resize it with the panel and to find its
            // frame child.
            var hWnd = EZPDFBookS20.EZPDF_GetWindow(this.handle);

            // 이경우는 SizeChanged is LoadCompleted 를 사용하여 EZPDF_Zoom을 호출하기위함입니다.
            panel.SizeChanged += (s, e) =>
            {
                // Resizes the reader window to the panel's new size, then copies the native zoom
                // into ZoomFactor so bindings follow whatever zoom the reader reports after the
                // resize.
                User32.SetWindowPos(hWnd, IntPtr.Zero, 0, 0, (int)panel.Width, (int)panel.Height, 0x0040);
                this.ZoomFactor = EZPDFBookS20.EZPDF_GetZoom(this.handle);
            };

            // Finds the reader's child window of class "AfxFrameOrView80su"; its extended style is
            // edited next.
            var frameHandle = User32.FindWindowEx(hWnd, IntPtr.Zero, "AfxFrameOrView80su", null);

            // Reads the style value at index -20, clears bit 0x200 and writes it back; all other
            // bits are kept as they were.
            int lValue = User32.GetWindowLong(frameHandle, -20);

            // 남은 공간을 태그로 채우는 현상 (즉, 모드 버튼을 누르면 변경됨) 을  제거함
            lValue &= ~0x200;
            User32.SetWindowLong(frameHandle, -20, lValue);

            // Setting EventHandler for externalUI
            this.eventHandler = this.OnNativeEvent;
            // The delegate is held in the eventHandler field instead of being passed as a
            // temporary, so the garbage collector cannot reclaim it while native code still holds
            // the callback pointer.
            EZPDFBookS20.EZPDF_SetEventHandlerW(this.handle, this.eventHandler, 0);

            // Created only after the handle exists, since the command set is given this viewer.
            this.commands = new PdfViewerCommandSet(this);

            // Every new viewer starts with printing and capture both allowed.
            this.SetPermission(PDFPermission.AllowPrintAllowCapture);

            // Bookmarks are saved and loaded explicitly in OnDocumentSourceChanged; the property
            // set here takes effect with the ApplyProperty call that follows.
            EZPDFBookS20.EZPDF_SetProperty(this.handle, "AutoSaveBookmark", "0");

            EZPDFBookS20.EZPDF_ApplyProperty(this.handle);

            // Setup Default Context Menu
            EZPDFBookS20.EZPDF_CustomContextMenu(this.handle, 1);
            EZPDFBookS20.EZPDF_ShowContextMenu(this.handle, true);

            // PagingMode is switched to Double only once the control has loaded.
            this.Loaded += this.OnViewerLoaded;
        }

        /// <summary>
        /// Runs once: it unsubscribes itself first, so a later Loaded event, for example after the
        /// control is removed and re-added to the tree, does not reset a paging mode the user
        /// changed. Double differs from the default Single, so OnPagingModeChanged runs and posts
        /// the double-page command.
        /// </summary>
        void OnViewerLoaded(object sender, EventArgs e)
        {
            this.Loaded -= this.OnViewerLoaded;

            this.PagingMode = PagingMode.Double;
        }

        /// <summary>
        /// Creates and starts a new 10 ms DispatcherTimer on each call; its tick reads the native
        /// zoom back into ZoomFactor on the dispatcher after the delay, not inside the caller.
        /// </summary>
        private void SetZoomTimer()
        {
            ZoomTimer = new DispatcherTimer();

            // 0.01초 지연 시간
            ZoomTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 10);
            
            ZoomTimer.IsEnabled = true;

            // 연결 함수명
            ZoomTimer.Tick += new EventHandler(TimerClock_Tick);
        }

        void TimerClock_Tick(object sender, EventArgs e)
        {
            // The timer is single-shot: the timer that ticked stops before reading the zoom, so
            // the value is refreshed once per ResetZoom call, even when a later call has replaced
            // ZoomTimer.
            ((DispatcherTimer)sender).Stop();

            this.ZoomFactor = EZPDFBookS20.EZPDF_GetZoom(this.handle);
        }     
 
        /// <summary>
        /// Wraps each native callback in NativeEventArgs and hands it to InternalEvent; with no
        /// subscriber, the returned value is whatever Result the NativeEventArgs starts with.
        /// </summary>
        private bool OnNativeEvent(int unused, string eventName, string parameter)
        {
            var args = new NativeEventArgs(unused, eventName, parameter);

            // 일단 container에서 event를 받아보고 만약 프로시져가 내부에서 처리한다면
            // 예를들어 print EventHandler에서 처리한alysis 후 SetHandled() 를 사용해서 아래의 코드가 수행되지 않도록 할 수 있습니다.
            if (this.InternalEvent != null)
            {
                this.InternalEvent(this, args);
            }

            return args.Result;
        }
 
        /// <summary>
        /// Finalizer path: frees only the native handle, through Dispose(false), and does nothing
        /// when Dispose() already ran.
        /// </summary>
        ~PdfViewer()
        {
            if (this.isDisposed)
            {
                return;
            }

            this.Dispose(false);
        }
        
        /// <summary>
        /// With disposing true the current Document is disposed as well, and the using block does
        /// nothing when it is null; in both paths the native handle is freed. An
        /// AccessViolationException from EZPDF_Free is caught so teardown can continue.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                using (var document = this.Document)
                {
                    // nothing to do
                }
            }

            try
            {
                EZPDFBookS20.EZPDF_Free(this.handle);
            }
            catch (AccessViolationException)
            {
            }
        }

        /// <summary>
        /// The release runs first, then the finalizer is suppressed, and only then is isDisposed
        /// set, so an exception from Dispose(true) leaves the viewer marked not disposed with its
        /// finalizer still scheduled.
        /// </summary>
        public void Dispose()
        {
            if (this.isDisposed)
            {
                return;
            }

            this.Dispose(true);
            GC.SuppressFinalize(this);
            this.isDisposed = true;
        }

        /// <summary>
        /// Exposes the native handle to other types in this assembly.
        /// </summary>
        internal int Handle
        {
            get { return this.handle; }
        }

        public PdfViewerCommandSet Commands
        {
            get { return this.commands; }
        }

        /// <summary>
        /// Returns the stored value as dynamic so each property getter converts it without a cast;
        /// the conversion is bound at run time, so a stored value of the wrong type throws there
        /// rather than at compile time.
        /// </summary>
        private dynamic GetValue(DependencyProperty dp)
        {
            return base.GetValue(dp);
        }
        #region SetReaderProperty

        /// <summary>
        /// Applies only when the native set call reports success and apply is true; passing false
        /// lets a caller set several properties and apply them with a single ApplyProperty call.
        /// </summary>
        private void SetReaderProperty(string propertyName, string propertyValue, bool apply = true)
        {
            if (EZPDFBookS20.EZPDF_SetPropertyW(this.handle, propertyName, propertyValue))
            {
                if (apply)
                {
                    EZPDFBookS20.EZPDF_ApplyProperty(this.handle);
                }
            }
        }

        #endregion

        #region IsFrozen

        /// <summary>
        /// When true, the live reader window is replaced on screen by a still image of it.
        /// </summary>
        [TypeConverter(typeof(BooleanConverter))]
        public bool IsFrozen
        {
            get { return this.GetValue(PdfViewer.IsFrozenProperty); }
            set { this.SetValue(PdfViewer.IsFrozenProperty, value); } 
        }

        public static readonly DependencyProperty IsFrozenProperty = 
            DependencyProperty.Register(PropertyName.Of(() => ((PdfViewer)null).IsFrozen), typeof(bool), typeof(PdfViewer),
                new PropertyMetadata(false, new PropertyChangedCallback(OnIsFrozenChanged)));

        private static void OnIsFrozenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfViewer)d).OnIsFrozenChanged((bool)(e.OldValue), (bool)(e.NewValue));
        }

        /// <summary>
        /// On true, takes the reader's memory bitmap, turns it into a WPF image and hides the
        /// reader host; when no bitmap handle comes back, the image is left empty but the host is
        /// still hidden. On false the host is shown again and the image released.
        /// </summary>
        protected virtual void OnIsFrozenChanged(bool oldValue, bool newValue)
        {
            if (ViewModel.IsInDesignMode)
            {
                return;
            }

            if (newValue)
            {
                var bitmapHandle = EZPDFBookS20.EZPDF_GetMemBitmap(this.handle);
                // The GDI+ image exists only for this using block; frozenImage keeps the
                // BitmapSource made from it.
                using (var bmp = (bitmapHandle == IntPtr.Zero) ? null : Drawing.Image.FromHbitmap(bitmapHandle))
                {
                    this.frozenImage.Source = (bmp == null) ? null : bmp.CreateBitmapSource();
                    this.readerHost.Visibility = Windows::Visibility.Hidden;
                }
            }
            else
            {
                this.readerHost.Visibility = Windows::Visibility.Visible;
                this.frozenImage.Source = null;
            }
        }

        #endregion

        #region DocumentSource

        /// <summary>
        /// Setting this property is what opens a document: the change callback builds the matching
        /// PdfDocument.
        /// </summary>
        [TypeConverter(typeof(MediaSourceConverter))]
        public MediaSource DocumentSource
        {
            get { return this.GetValue(PdfViewer.DocumentSourceProperty); }
            set { this.SetValue(PdfViewer.DocumentSourceProperty, value); } 
        }

        public static readonly DependencyProperty DocumentSourceProperty = 
            DependencyProperty.Register(PropertyName.Of(() => ((PdfViewer)null).DocumentSource), typeof(MediaSource), typeof(PdfViewer),
                new PropertyMetadata(null, new PropertyChangedCallback(OnDocumentSourceChanged)));

        private static void OnDocumentSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfViewer)d).OnDocumentSourceChanged((MediaSource)(e.OldValue), (MediaSource)(e.NewValue));
        }

        /// <summary>
        /// Swaps documents in order: detach the old one from Document, save its bookmarks, dispose
        /// it, then build the new PdfDocument, load its bookmarks and only then publish it.
        /// Listeners of Document see null in between and never a new document without its bookmarks
        /// loaded; a null new source leaves Document null.
        /// </summary>
        protected virtual void OnDocumentSourceChanged(MediaSource oldValue, MediaSource newValue)
        {
            if (ViewModel.IsInDesignMode)
            {
                return;
            }
            
            // 컨텐츠의 이전 북마크를 저장할수 잇도록 이전 정보 저장
            var oldDocument = this.Document;           
            this.SetValue(DocumentPropertyKey, null);

            if (oldDocument != null)
            {
                // Saving needs the old source; if it is null the old document is disposed without
                // saving.
                if (oldValue != null)
                {
                    // BookmarkFileName is read through dynamic, so it is bound on the concrete
                    // source type at run time; a source type without that member throws here.
                    dynamic oldSource = oldValue;
                    oldDocument.SaveBookMark(oldSource.BookmarkFileName);
                }

                oldDocument.Dispose();
            }

            if (newValue != null)
            {
                dynamic newSource = newValue;
                var newDocument = new PdfDocument(this);
                newDocument.LoadBookMark(newSource.BookmarkFileName);

                this.SetValue(DocumentPropertyKey, newDocument);
            }
        }

        #endregion
        
        #region Document

        /// <summary>
        /// Only this class holds the key, so Document changes only through OnDocumentSourceChanged.
        /// </summary>
        private static readonly DependencyPropertyKey DocumentPropertyKey = 
            DependencyProperty.RegisterReadOnly(PropertyName.Of(() => ((PdfViewer)null).Document), typeof(PdfDocument), typeof(PdfViewer),
                new PropertyMetadata(null, new PropertyChangedCallback(OnDocumentChanged)));

         public static readonly DependencyProperty DocumentProperty = DocumentPropertyKey.DependencyProperty;

        public PdfDocument Document
        {
            get { return this.GetValue(PdfViewer.DocumentProperty); }
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfViewer)d).OnDocumentChanged((PdfDocument)e.OldValue, (PdfDocument)e.NewValue);
        }

        /// <summary>
        /// Empty hook for subclasses; it can run twice per source change, once when the old
        /// document is cleared and once when the new one is set.
        /// </summary>
        protected virtual void OnDocumentChanged(PdfDocument oldValue, PdfDocument newValue)
        {
        }
        #endregion

        #region PagingMode

        public PagingMode PagingMode
        {
            get { return this.GetValue(PdfViewer.PagingModeProperty); }
            set { this.SetValue(PdfViewer.PagingModeProperty, value); } 
        }

        /// <summary>
        /// Defaults to Single; the Loaded handler moves each viewer to Double.
        /// </summary>
        public static readonly DependencyProperty PagingModeProperty = 
            DependencyProperty.Register(PropertyName.Of(() => ((PdfViewer)null).PagingMode), typeof(PagingMode), typeof(PdfViewer),
                new PropertyMetadata(PagingMode.Single, new PropertyChangedCallback(OnPagingModeChanged)));

        private static void OnPagingModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfViewer)d).OnPagingModeChanged((PagingMode)(e.OldValue), (PagingMode)e.NewValue);
        }

        /// <summary>
        /// Posts the matching view command to the reader, then schedules a delayed zoom read, since
        /// the zoom can differ after a layout change. A value not handled in the switch posts no
        /// command but still schedules the read.
        /// </summary>
        protected virtual void OnPagingModeChanged(PagingMode oldValue, PagingMode newValue)
        {
            if (ViewModel.IsInDesignMode)
            {
                return;
            }

            switch (newValue)
            {
                case PagingMode.Single:
                    {
                        EZPDFBookS20.EZPDF_PostMenuCommand(this.handle, EZPDFBookS20.ID_VIEW_SINGLEPAGE);
                        break;
                    }

                case PagingMode.Double:
                    {
                        EZPDFBookS20.EZPDF_PostMenuCommand(this.handle, EZPDFBookS20.ID_VIEW_DOUBLEPAGE);
                        break;
                    }
            }
            
            // Add zoom reset when Layout changed
            this.ResetZoom();
        }

        #endregion

        #region ZoomFactor

        /// <summary>
        /// Zoom as last sent to or read from the reader; 100 by default.
        /// </summary>
        public int ZoomFactor
        {
            get { return this.GetValue(PdfViewer.ZoomFactorProperty); }
            set { this.SetValue(PdfViewer.ZoomFactorProperty, value); }
        }

        /// <summary>
        /// Text form of ZoomFactor. "250" sets the native zoom and ZoomFactor to 250; "12000" is
        /// clamped to 6400; text that is not an integer is ignored and nothing changes. There is no
        /// lower bound, so "0" or "-5" reach EZPDF_SetZoom as they are.
        /// </summary>
        public string ZoomFactorString
        {
            set
            {
                int tempfactor;
                string zoomText = value.ToString();

                // TryParse Infomation
                // http://msdn.microsoft.com/ko-kr/library/system.s.trypase.aspx
                bool conversion = int.TryParse(zoomText, out tempfactor);

                if(conversion)
                {
                    if(tempfactor > 6400)
                    {
                        tempfactor = 6400;
                    }

                    EZPDFBookS20.EZPDF_SetZoom(this.handle, tempfactor);
                    this.ZoomFactor = tempfactor;
                }
            }

            get { return this.ZoomFactor.ToString(); }
        }
 
        /// <summary>
        /// The validate callback accepts every value, so no range check happens at this level.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = 
            DependencyProperty.Register(PropertyName.Of(() => ((PdfViewer)null).ZoomFactor), typeof(int), typeof(PdfViewer),
                new PropertyMetadata(100, new PropertyChangedCallback(OnZoomFactorChanged)), (value) => IsValidZoomFactor(value));

        private static void OnZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfViewer)d).OnZoomFactorChanged((int)(e.OldValue), (int)(e.NewValue));
        }

        /// <summary>
        /// ZoomFactorString and ZoomFactorIn are plain CLR properties, so bindings to them learn of
        /// a change only through these PropertyChanged events. The callback runs only when the
        /// value actually changes, so setting the same zoom again raises nothing here.
        /// </summary>
        protected virtual void OnZoomFactorChanged(int oldValue, int newValue)
        {
            if (ViewModel.IsInDesignMode)
            {
                return;
            }

            // Writes the field, not the ZoomFactorIn property, so the native zoom is not set a
            // second time.
            this._ZoomFactorIn = this.ZoomFactor;

            this.RaisePropertyChanged("ZoomFactorString");
            this.RaisePropertyChanged("ZoomFactorIn");
        }

        private int _ZoomFactorIn;

        /// <summary>
        /// The setter pushes the value to the reader first, then to ZoomFactor, and has no upper
        /// clamp, unlike ZoomFactorString. When the value differs, OnZoomFactorChanged raises
        /// ZoomFactorIn and the setter raises it again; when equal, only the setter raises it.
        /// </summary>
        public int ZoomFactorIn
        {
            get { return this._ZoomFactorIn; }
            set
            {
                this._ZoomFactorIn = value;

                EZPDFBookS20.EZPDF_SetZoom(this.handle, this._ZoomFactorIn);

                // 실제적인 _ZoomFactor 수치 갱신
                this.ZoomFactor = value;
                this.RaisePropertyChanged("ZoomFactorIn");
            }
        }

        /// <summary>
        /// Always returns true, whatever the value.
        /// </summary>
        internal static bool IsValidZoomFactor(Object value)
        {
            return true;
        }

        #endregion

        #region ThumbnailWidth

        /// <summary>
        /// Defaults to 75; its change callback does nothing in this class, as for ThumbnailHeight.
        /// </summary>
        public int ThumbnailWidth
        {
            get { return this.GetValue(PdfViewer.ThumbnailWidthProperty); }
            set { this.SetValue(PdfViewer.ThumbnailWidthProperty, value); }
        }

        public static readonly DependencyProperty ThumbnailWidthProperty = 
            DependencyProperty.Register(PropertyName.Of(() => ((PdfViewer)null).ThumbnailWidth), typeof(int), typeof(PdfViewer),
                new PropertyMetadata(75, new PropertyChangedCallback(OnThumbnailWidthChanged)));

        private static void OnThumbnailWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfViewer)d).OnThumbnailWidthChanged((int)(e.OldValue), (int)(e.NewValue));
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        protected virtual void OnThumbnailWidthChanged(int oldValue, int newValue)
        {
        }
        #endregion

        #region ThumbnailHieght

        public int ThumbnailHeight
        {
            get { return this.GetValue(PdfViewer.ThumbnailHeightProperty); }
            set { this.SetValue(PdfViewer.ThumbnailHeightProperty, value); }
        }

        public static readonly DependencyProperty ThumbnailHeightProperty = 
            DependencyProperty.Register(PropertyName.Of(() => ((PdfViewer)null).ThumbnailHeight), typeof(int), typeof(PdfViewer),
                new PropertyMetadata(75, new PropertyChangedCallback(OnThumbnailHeightChanged)));

        private static void OnThumbnailHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PdfViewer)d).OnThumbnailHeightChanged((int)(e.OldValue), (int)(e.NewValue));
        }

        protected virtual void OnThumbnailHeightChanged(int oldValue, int newValue)
        {
        }
        #endregion

        #region PdfViewerCommandSet

        /// <summary>
        /// Sends the fit-width command, then copies the zoom the reader now reports into ZoomFactor
        /// so bindings show the fitted value.
        /// </summary>
        public void SetFitWidth()
        {
            EZPDFBookS20.EZPDF_SendMenuCommand(this.handle, EZPDFBookS20.ID_MENU_FIT_WIDTH);
            this.ZoomFactor = EZPDFBookS20.EZPDF_GetZoom(this.handle);
        }

        /// <summary>
        /// Same pattern as SetFitWidth, fitting the page height instead.
        /// </summary>
        public void SetFitHeight()
        {
            EZPDFBookS20.EZPDF_SendMenuCommand(this.handle, EZPDFBookS20.ID_MENU_FIT_HEIGHT);

            this.ZoomFactor = EZPDFBookS20.EZPDF_GetZoom(this.handle);
        }
        
        /// <summary>
        /// Rotation reads no zoom back, so ZoomFactor keeps its value.
        /// </summary>
        public void SetRotationCW()
        {
            EZPDFBookS20.EZPDF_PostMenuCommand(this.handle, EZPDFBookS20.ID_VIEW_ROTATE_CW);
        }

        public void SetRotationCCW()
        {
            EZPDFBookS20.EZPDF_PostMenuCommand(this.handle, EZPDFBookS20.ID_VIEW_ROTATE_CCW);
        }

        /// <summary>
        /// After zooming in, the reader's new zoom is read back into ZoomFactor.
        /// </summary>
        public void SetZoomIn()
        {
            EZPDFBookS20.EZPDF_GetFittingZoom(this.handle, 1, 1);
            EZPDFBookS20.EZPDF_ZoomIn(this.handle);
            this.ZoomFactor = EZPDFBookS20.EZPDF_GetZoom(this.handle);
        }

        /// <summary>
        /// Mirrors SetZoomIn: zoom out, then read the new zoom back into ZoomFactor.
        /// </summary>
        public void SetZoomOut()
        {
            EZPDFBookS20.EZPDF_ZoomOut(this.handle);
            this.ZoomFactor = EZPDFBookS20.EZPDF_GetZoom(this.handle);
        }

        public void SetHandMode()
        {
            // HandTool Is Default Mode Of DocumentControl
            EZPDFBookS20.EZPDF_PostMenuCommand(this.handle, EZPDFBookS20.ID_HAND_TOOL);
        }

        public void SetTextSelectMode()
        {
            // 텍스트 선택 기능 
            EZPDFBookS20.EZPDF_PostMenuCommand(this.handle, EZPDFBookS20.ID_TEXTSELECT_TOOL);
        }

        /// <summary>
        /// Printing and full screen change no state held by this control.
        /// </summary>
        public void Print()
        {
            EZPDFBookS20.EZPDF_SendMenuCommand(this.handle, EZPDFBookS20.ID_VIEW_PRINT);
        }

        public void FullScreen()
        {
            EZPDFBookS20.EZPDF_SendMenuCommand(this.handle, EZPDFBookS20.ID_VIEW_FULLSCREEN);
        }

        /// <summary>
        /// The zoom is read back after a short delay rather than at once; each call starts a fresh
        /// timer.
        /// </summary>
        public void ResetZoom()
        {
            SetZoomTimer();
        }
        
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local so a subscriber removed between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Confidential Marking

        /// <summary>
        /// 보안정보 생성 함수
        /// PDF viewer 컴포넌트는 일부 오픈된 컨텐츠(Free Contents)에 대한 열람 및 인쇄를 할 수 있도록 하고 있지만
        /// 대부분의 경우 운영서버에서 응용 프로그램(viewer 포함)에 대한 인증 토큰 혹은 복호화키를 발행하여 문서를 보호 합니다. 
        /// 그런 경우 인증 토큰을 이용하여 pdf컨텐츠를 복호화하여 열람하여야 하기 때문에 반드시 구현되어야 하는 부분입니다.
        /// </summary>
        /// <param name="cupermission">Enumeration 형식 PDFPermission 값 참조</param>
        private void SetPermission(PDFPermission cupermission)
        {
            // Skipped when the handle is 0, as in design mode where no reader exists. Each enum
            // member sends the security key with its own permission string; a value outside the
            // four members sends nothing.
            if (this.handle != 0)
            {
                // 인쇄 가능 / 캡쳐 가능
                switch (cupermission)
                {
                    case PDFPermission.AllowPrintAllowCapture:
                        EZPDFBookS20.EZPDF_SetSecData(
                            this.handle,
                            seckey,
                            allAllowPermission);
                        break;

                    // 인쇄 가능 / 캡쳐 불가능
                    case PDFPermission.AllowPrintDenyCapture:
                        EZPDFBookS20.EZPDF_SetSecData(
                            this.handle,
                            seckey,
                            allowPrintDenyCapturePermission);
                        break;

                    // 인쇄 불가능 / 캡쳐 가능
                    case PDFPermission.DenyPrintAllowCapture:
                        EZPDFBookS20.EZPDF_SetSecData(
                            this.handle,
                            seckey,
                            denyPrintAllowCapturePermission);
                        break;

                    // 인쇄불가능 / 캡쳐불가능
                    case PDFPermission.DenyPrintDenyCapture:
                        EZPDFBookS20.EZPDF_SetSecData(
                            this.handle,
                            seckey,
                            allDenyPermission);
                        break;
                }
            }
        }
        #endregion
    }
}
