using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Allavik.ELibrary.Document.Epub
{
    /// <summary>
    /// 뷰어에 열린 ePub 문서 하나를 나타냅니다. 원본을 EpubSDK로 열고, 페이지 계산이 끝나면 목차와 책갈피를 갱신합니다.
    /// </summary>
    public class EpubDocument : IDisposable
    {
        private static readonly Stopwatch stopWatch = new Stopwatch();

        private readonly EpubViewer viewer;
        private readonly EpubCommandSet commandSet;
        private readonly EpubBookmarkManager bookmarkManager;
        private readonly IDisposable[] resources;
        private bool isDisposed;

        /// <summary>
        /// 문서를 여는 데 걸린 시간을 잽니다.
        /// </summary>
        public static Stopwatch StopWatch
        {
            get { return stopWatch; }
        }

        /// <summary>
        /// 뷰어의 원본으로 <see cref="EpubDocument"/> 클래스의 새 인스턴스를 초기화하고 문서를 엽니다.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">문서를 열지 못했습니다.</exception>
        public EpubDocument(EpubViewer viewer)
        {
            if (viewer == null)
            {
                throw Error.ArgumentNull("viewer");
            }
            this.viewer = viewer;
            this.commandSet = new EpubCommandSet(this);
            this.bookmarkManager = new EpubBookmarkManager(this);

            MediaSource source = viewer.EpubDocumentSource;
            this.resources = source.Resources.ToArray();

            EpubSDK.RenderFinishEvent += OnRenderFinish;
            EpubSDK.RefreshEvent += OnRefresh;
            FlowDocument.SizeChanged += OnReaderSizeChanged;

            stopWatch.Restart();
            var result = EpubSDK.Open(new MemoryStream(source.GetContentBytes()), FlowDocument.ActualWidth, FlowDocument.ActualHeight, false, ((dynamic)source).BookmarkFileName);
            if (result != RenderResult.RenderOK)
            {
                // Nothing of the failed book is kept: events, reader state and the rights access go.
                Dispose();
                throw Error.InvalidOperation(result.ToString());
            }
        }

        public EpubViewer Viewer
        {
            get { return viewer; }
        }

        public EpubCommandSet EpubCommandSet
        {
            get { return commandSet; }
        }

        public EpubBookmarkManager EpubBookmarkManager
        {
            get { return bookmarkManager; }
        }

        /// <summary>
        /// 새 책갈피의 색상입니다. (PDF와 같은 기본색)
        /// </summary>
        public Color InitialBookmarkColor
        {
            get { return Color.FromArgb(255, 230, 107, 107); }
        }

        /// <summary>
        /// 문서를 보여 주는 리더입니다.
        /// </summary>
        public FlowDocumentReader FlowDocument
        {
            get { return viewer.epubFlowDocument; }
        }

        private void OnRenderFinish()
        {
            viewer.BookIndex = EpubDocumentContentItem.GetContentItems(this, EpubSDK.GetBookIndex());
            // Pages are counted now, so bookmarks may be added.
            viewer.IsFrozen = true;
            bookmarkManager.SetBookmarkProperty();
        }

        /// <summary>
        /// The book may be opened before the reader is laid out; its one column follows the
        /// reader's width, as EpubSDK sets it when the page mode changes.
        /// </summary>
        private void OnReaderSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            if (FlowDocument.Document != null)
            {
                FlowDocument.Document.ColumnWidth = FlowDocument.ActualWidth;
            }
        }

        private void OnRefresh()
        {
            bookmarkManager.SetBookmarkProperty();
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;

            EpubSDK.RenderFinishEvent -= OnRenderFinish;
            EpubSDK.RefreshEvent -= OnRefresh;
            FlowDocument.SizeChanged -= OnReaderSizeChanged;
            // Close saves the bookmarks and annotations to the .fan file.
            EpubSDK.Close();
            commandSet.Dispose();

            var exceptions = new List<Exception>();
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
            if (exceptions.Any())
            {
                throw Error.Aggregate(exceptions.ToArray());
            }
        }
    }
}
