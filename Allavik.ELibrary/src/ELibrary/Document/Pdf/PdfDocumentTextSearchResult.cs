namespace Allavik.ELibrary.Document.Pdf
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// PDF 문서의 텍스트 검색 결과입니다. <see cref="PdfDocument.SearchText"/>가 바뀌면 검색을 시작하여,
    /// 검색어가 있는 페이지마다 <see cref="PageTextMatch"/> 하나를 가집니다.
    /// </summary>
    public class PdfDocumentTextSearchResult : IEnumerable<PageTextMatch>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly PdfDocument document;
        private List<PageTextMatch> matches = new List<PageTextMatch>();
        private bool isSearching;
        private int searchId;

        /// <summary>
        /// <see cref="PdfDocumentTextSearchResult"/> 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="document">검색할 PDF 문서입니다.</param>
        public PdfDocumentTextSearchResult(PdfDocument document)
        {
            if (document == null)
            {
                throw Error.ArgumentNull("document");
            }
            this.document = document;

            DependencyPropertyDescriptor.FromProperty(PdfDocument.SearchTextProperty, typeof(PdfDocument))
                .AddValueChanged(document, (s, e) => Search(document.SearchText));
        }

        /// <summary>
        /// 검색이 끝났을 때 발생합니다. 작업 스레드에서 발생할 수 있습니다.
        /// </summary>
        public event EventHandler SearchFinished;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 검색어가 있는 페이지 수를 가져옵니다.
        /// </summary>
        public int PageCount
        {
            get { return this.matches.Count; }
        }

        /// <summary>
        /// 검색어가 나온 전체 횟수를 가져옵니다.
        /// </summary>
        public int MatchCount
        {
            get { return this.matches.Sum(m => m.MatchCount); }
        }

        /// <summary>
        /// 검색 중인지 여부를 가져옵니다.
        /// </summary>
        public bool IsSearching
        {
            get { return this.isSearching; }
        }

        /// <summary>
        /// 지정된 결과가 몇 번째(0부터) 페이지 결과인지 반환합니다. 없으면 -1입니다.
        /// </summary>
        public int GetTextMatchIndex(PageTextMatch match)
        {
            return this.matches.IndexOf(match);
        }

        /// <summary>
        /// 지정된 결과의 이전 페이지 결과를 반환합니다. 없으면 <c>null</c>입니다.
        /// </summary>
        public PageTextMatch GetPrevTextMatchObject(PageTextMatch match)
        {
            int index = GetTextMatchIndex(match);
            return index > 0 ? this.matches[index - 1] : null;
        }

        /// <summary>
        /// 지정된 결과의 다음 페이지 결과를 반환합니다. 없으면 <c>null</c>입니다.
        /// </summary>
        public PageTextMatch GetNextTextMatchObject(PageTextMatch match)
        {
            int index = GetTextMatchIndex(match);
            return index >= 0 && index + 1 < this.matches.Count ? this.matches[index + 1] : null;
        }

        public IEnumerator<PageTextMatch> GetEnumerator()
        {
            return this.matches.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Search(string text)
        {
            int id = ++this.searchId;
            this.document.SelectedMatchPage = null;
            this.document.PageMatchIndex = 0;
            SetMatches(new List<PageTextMatch>(), !string.IsNullOrWhiteSpace(text));

            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            int handle = this.document.Handle;
            int pageCount = this.document.PageCount;
            Task.Factory.StartNew(() =>
            {
                var found = new List<PageTextMatch>();
                for (int page = 1; page <= pageCount; page++)
                {
                    int count = EZPDFBookS20.EZPDF_CountTextInPageW(handle, page, text);
                    if (count > 0)
                    {
                        found.Add(new PageTextMatch(this.document, page, count));
                    }
                }
                return found;
            }).ContinueWith(t =>
            {
                // A later search replaces this one; its result is dropped.
                if (id != this.searchId)
                {
                    return;
                }
                SetMatches(t.Status == TaskStatus.RanToCompletion ? t.Result : new List<PageTextMatch>(), false);

                var handler = this.SearchFinished;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void SetMatches(List<PageTextMatch> value, bool searching)
        {
            this.matches = value;
            this.isSearching = searching;

            var collectionChanged = this.CollectionChanged;
            if (collectionChanged != null)
            {
                collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            var propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                foreach (var name in new[] { "PageCount", "MatchCount", "IsSearching" })
                {
                    propertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
        }
    }
}
