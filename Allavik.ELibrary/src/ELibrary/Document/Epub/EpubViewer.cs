/*
 * Hosts a WPF reader control, epubFlowDocument, that EpubSDK draws into, and exposes its state as
 * dependency properties. Setting EpubDocumentSource disposes any previous EpubDocument, resets the
 * page to 1, clears BookIndex and, for a non-null source, creates a new EpubDocument from the
 * viewer. Page numbers flow both ways. Writing CurrentPageNumber calls EpubSDK.GoToPage, and the
 * reader's own PageNumber changes are copied back through a property descriptor hook, which also
 * refreshes bookmarks. Dispose releases the document and removes that hook.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Allavik.Pattern.Mvvm;
using Allavik.ELibrary.ViewModels;
using Allavik.ELibrary.Document.Epub;
using System.ComponentModel;

namespace Allavik.ELibrary.Document.Epub
{
    public partial class EpubViewer : UserControl, IDisposable
    {
        #region Dispose

        /// <summary>
        /// Dispose() passes true and the finalizer passes false, so the document and the descriptor
        /// hook are touched only on an explicit Dispose, never from the finalizer thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(EpubDocument != null)
                    EpubDocument.Dispose();

                // The descriptor holds its handlers strongly, so the viewer is released only
                // once this one is removed.
                DependencyPropertyDescriptor.FromProperty(FlowDocumentReader.PageNumberProperty, typeof(FlowDocumentReader))
                    .RemoveValueChanged(this.epubFlowDocument, OnPageNumberChanged);
            }
        }

        public void Dispose()
        {
            // The flag is set only after Dispose(true) returns, so repeated calls do nothing, but
            // a call that throws leaves the viewer still marked as not disposed.
            if(isDisposed)
                return;

            Dispose(true);

            GC.SuppressFinalize(this);
            isDisposed = true;
        }

        ~EpubViewer()
        {
            if(isDisposed)
                return;

            Dispose(false);
        }

        #endregion Dispose
        public bool IsDisposed { get { return isDisposed;} }
        bool isDisposed;

        /// <summary>
        /// Hides the inherited GetValue inside this class and returns dynamic, so the casts in the
        /// property getters are resolved at runtime.
        /// </summary>
        new dynamic GetValue(DependencyProperty dp) { return base.GetValue(dp); }

        #region CurrentPageNumber

        /// <summary>
        /// Starts at 1 and is reset to 1 whenever the document source changes.
        /// </summary>
        public int CurrentPageNumber
        {
            get { return (int)GetValue(CurrentPageNumberProperty); }
            set { SetValue(CurrentPageNumberProperty, value); }
        }

        public static readonly DependencyProperty CurrentPageNumberProperty =
            DependencyProperty.Register(PropertyName.Of(() => default(EpubViewer).CurrentPageNumber),
                                        typeof(int),
                                        typeof(EpubViewer),
                                        new PropertyMetadata(1, OnCurrentPageChanged));

        static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EpubViewer)d).OnCurrentPageChanged(e);
        }

        /// <summary>
        /// A value above PageCount is not sent to the SDK. With PageCount 10 and a new value of 15,
        /// the method returns and queues a write of 10, which raises this callback again and calls
        /// GoToPage(10). Values at or below PageCount are passed through as they are.
        /// </summary>
        protected virtual void OnCurrentPageChanged(DependencyPropertyChangedEventArgs e)
        {  
            int CurrentPage = (int)e.NewValue;
            if(CurrentPage > this.epubFlowDocument.PageCount)
            {
                // The write is queued on the dispatcher rather than made inside the current change
                // notification.
                this.Dispatcher.BeginInvoke(() =>
                {
                    CurrentPageNumber = this.epubFlowDocument.PageCount;
                });
                return;
            }

            EpubSDK.GoToPage(CurrentPage);
        }

        #endregion CurrentPageNumber

        #region BookIndex
        /// <summary>
        /// Defaults to null and is cleared on every source change, and nothing in this class fills
        /// it.
        /// </summary>
        public IEnumerable<EpubDocumentContentItem> BookIndex
        {
            get { return (IEnumerable<EpubDocumentContentItem>)GetValue(BookIndexProperty); }
            set { SetValue(BookIndexProperty, value); }
        }

        public static readonly DependencyProperty BookIndexProperty =
            DependencyProperty.Register(PropertyName.Of(() => default(EpubViewer).BookIndex),
                                             typeof(IEnumerable<EpubDocumentContentItem>),
                                             typeof(EpubViewer),
                                             new PropertyMetadata(null));
        #endregion BookIndex

        #region Document

        /// <summary>
        /// Read-only from outside; only OnDocumentSourceChanged writes it, through
        /// DocumentPropertyKey.
        /// </summary>
        public EpubDocument EpubDocument
        {
            get { return (EpubDocument)GetValue(DocumentProperty); }
        }

        static readonly DependencyPropertyKey DocumentPropertyKey =
        DependencyProperty.RegisterReadOnly(PropertyName.Of(() => default(EpubViewer).EpubDocument),
                                            typeof(EpubDocument),
                                            typeof(EpubViewer),
                                            new PropertyMetadata(null, OnDocumentChanged));
        public static readonly DependencyProperty DocumentProperty = DocumentPropertyKey.DependencyProperty;

        static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EpubViewer)d).OnDocumentChanged(e);
        }

        /// <summary>
        /// An empty hook for subclasses, called after the read-only document property changes.
        /// </summary>
        protected virtual void OnDocumentChanged(DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion Document

        #region Document Source

        public MediaSource EpubDocumentSource
        {
            get { return (MediaSource)GetValue(EpubDocumentSourceProperty); }
            set { SetValue(EpubDocumentSourceProperty, value); }
        }

        public static readonly DependencyProperty EpubDocumentSourceProperty =
            DependencyProperty.Register(PropertyName.Of(() => default(EpubViewer).EpubDocumentSource),
                                        typeof(MediaSource),
                                        typeof(EpubViewer),
                                        new PropertyMetadata(null, OnDocumentSourceChanged));

        static void OnDocumentSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EpubViewer)d).OnDocumentSourceChanged(e);
        }

        void OnDocumentSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            MediaSource newValue = (MediaSource)e.NewValue;
            // The old document is captured first because the property is cleared on the next line
            // and disposed only afterwards.
            EpubDocument document = EpubDocument;

            // Clearing the document before resetting the page makes OnPageNumberChanged return
            // early while the reset runs.
            SetValue(DocumentPropertyKey, null);
            // This raises OnCurrentPageChanged only if the page was not already 1, because
            // callbacks fire only on an actual change.
            SetValue(CurrentPageNumberProperty, 1);
            if(document != null)
                document.Dispose();
            BookIndex = null;
            // A null source leaves the viewer with no document, no index and page 1.
            if(newValue != null)
            {
                // The new MediaSource is not passed in here; the document is built from the viewer
                // itself.
                SetValue(DocumentPropertyKey, new EpubDocument(this));
            }
        }

        #endregion Document Source

        #region IsFrozen

        [TypeConverter(typeof(System.ComponentModel.BooleanConverter))]
        public bool IsFrozen
        {
            get { return (bool)GetValue(IsFrozenProperty); }
            set { SetValue(IsFrozenProperty, value); }
        }

        public static readonly DependencyProperty IsFrozenProperty =
            DependencyProperty.Register(PropertyName.Of(() => default(EpubViewer).IsFrozen),
                                        typeof(bool),
                                        typeof(EpubViewer),
                                        new PropertyMetadata(false, OnIsFrozenChanged));

        static void OnIsFrozenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EpubViewer)d).OnIsFrozenChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Apart from returning early in design mode, this hook does nothing; the SizeChanged
        /// handler sets the flag back to false.
        /// </summary>
        protected virtual void OnIsFrozenChanged(bool oldValue, bool newValue)
        {
            if(ViewModel.IsInDesignMode)
                return;
        }
        #endregion IsFrozen

        public EpubViewer()
        {            
            InitializeComponent();
            
            // The SDK is tied to the reader control first, then the bundled sample is opened and
            // closed right away. ActualWidth and ActualHeight are still 0 here because layout has
            // not run yet.
            EpubSDK.StartUp(epubFlowDocument);        
            EpubSDK.Open(new System.IO.MemoryStream(Allavik.Properties.Resources.sample), ActualWidth, ActualHeight, false, null);
            EpubSDK.Close();

            // The same descriptor and handler pair is removed in Dispose(bool).
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(FlowDocumentReader.PageNumberProperty, typeof(FlowDocumentReader));
            descriptor.AddValueChanged(this.epubFlowDocument, OnPageNumberChanged);

            this.epubFlowDocument.SizeChanged += FlowDocument_SizeChanged;
        }

        /// <summary>
        /// EpubSDK Bug Fix. 내부적으로 Page option 사항을 변동시킬 경우 호환성이 좋지 않아, UI Update를 진행하지 못하고 Epub Library 내부에서 terminated 시키는 버그.
        /// Option 값을 SZViewer와 EpubViewer 사이에 동기화를 진행시켜주기 위해 SizeChange가 발생될 시, Option 값을 동기화 시켜준다(껐다 켜지는 현상 없음)
        /// 단, User가 설정값을 변경시켜 SizeChange 이벤트가 발생했을 경우 자신의 설정값을 덮어씌어짐.
        /// </summary>
        private void FlowDocument_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            IsFrozen = false;
        }

        /// <summary>
        /// This runs on every reader page change, but only while a document is loaded. Bookmark
        /// properties are refreshed after each change, whichever branch runs.
        /// </summary>
        private void OnPageNumberChanged(object sender, EventArgs e)
        {
            if(this.EpubDocument == null)
                return;

            // 여러 개의 문서를 가질 때 EpubDataManager의 PageNo를 사용하는 경우(SZViewer 참고)
            // XPS처럼 Page Count를 통해 데이터를 동기화 할 수 없음.
            if (this.epubFlowDocument.ViewingMode == FlowDocumentReaderViewingMode.TwoPage && CurrentPageNumber % 2 == 0 && (CurrentPageNumber - 1) == this.epubFlowDocument.PageNumber)
            {
                // 2 페이지 형식에서 2,3을 보는 상황이지만(MC, Z 좌측(홀수)부터 표시) FlowDocumentReader의 페이지 setter 오류로 인해,
                // EpubDataManager의 PageNo는 2 이지만 자동으로 FlowDocumentReader의 PageNumber는 1로 동작됨. 2-3을 표시할 때임. 이 때의 페이지는 사실 2-3 Page임.
            }
            else
            {
                // The copy raises OnCurrentPageChanged, which calls GoToPage with the page the
                // reader is already showing.
                CurrentPageNumber = this.epubFlowDocument.PageNumber;
            }
            
            EpubDocument.EpubBookmarkManager.SetBookmarkProperty();
        }
    }
}
