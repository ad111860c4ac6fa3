/*
 * Exposes navigation, text search, bookmark, print and full-screen actions for one PdfDocument as
 * bindable ICommand properties, with each Execute and CanExecute method tagged with the name of
 * the command it serves. Every command reads or changes state held by the document, such as
 * CurrentPageNumber, SearchText, SelectedMatchPage and PageMatchIndex, so the set keeps no page
 * state of its own. A search starts by assigning SearchText, and the IsSearching flag and a
 * one-shot SearchFinished handler bracket that run. Previous and next match commands walk two
 * levels: a match index within the selected page, then the list of result pages. NativeEventArgs
 * carries an event name, a parameter string and a writable result flag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Properties;

namespace Allavik.ELibrary.Document.Pdf
{
    public class PdfDocumentCommandSet : ViewModel
    {
        #region Commands

        /// <summary>
        /// Names used in the CommandName of the Execute and CanExecute attributes below, which tie
        /// each method to the ICommand property of the same name.
        /// </summary>
        public const string SearchTextCommandName = "SearchText";
        public const string MoveFirstCommandName = "MoveFirst";
        public const string MoveLastCommandName = "MoveLast";
        public const string MovePreviousCommandName = "MovePrevious";
        public const string MoveNextCommandName = "MoveNext";
        public const string MoveToCommandName = "MoveTo";
        public const string ToggleBookmarkCommandName = "ToggleBookmark";
        public const string ShowSearchedTextCommandName = "ShowSearchedText";
        public const string SearchPrevTextCommandName = "SearchPrevText";
        public const string SearchNextTextCommandName = "SearchNextText";
        public const string PrintCommandName = "Print";

        #region obsolete

        [Obsolete("PdfViewerCommandSet 클래스로 이동할 계획입니다.")]
        public const string FullScreenCommandName = "FullScreen";

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// Set once by the constructor and never null afterwards.
        /// </summary>
        private PdfDocument document;
        /// <summary>
        /// True from the start of a search until SearchFinished is handled; while set, new searches
        /// are refused by both CanSearchText and ExecuteSearchText.
        /// </summary>
        private bool IsSearching;

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Internal, so only code in this assembly creates a set, and a null document is rejected
        /// at once.
        /// </summary>
        internal PdfDocumentCommandSet(PdfDocument document)
        {
            if (document == null) {
                throw Error.ArgumentNull("document");
            }

            this.document = document;
        }

        #endregion

        #region Methods

        /// <summary>
        /// These four commands also have their own CanExecute methods further down; this one only
        /// checks that the object is not disposed.
        /// </summary>
        [CanExecute(CommandName = MoveFirstCommandName)]
        [CanExecute(CommandName = MoveLastCommandName)]
        [CanExecute(CommandName = MovePreviousCommandName)]
        [CanExecute(CommandName = MoveNextCommandName)]
        private bool CanExecuteCommand()
        {
            return !IsDisposed;
        }

        #region SearchText

        [CanExecute(CommandName = SearchTextCommandName)]
        private bool CanSearchText(object parameter, CommandQueryContext context)
        {
            // The parameter is bound at run time as a string, so empty or blank search text keeps
            // the command disabled.
            if (String.IsNullOrWhiteSpace((dynamic)parameter)) {
                return false;
            }

            if (IsSearching) {
                return false;
            }

            return true;
        }

        [Execute(CommandName = SearchTextCommandName)]
        private void ExecuteSearchText(object parameter, CommandContext context)
        {
            if (IsSearching) {
                return;
            }

            // Repeating the current search text starts no new search; if a match is selected it
            // advances to the next match, and otherwise nothing happens.
            if (document.SearchText.Equals((dynamic)parameter)) {
                if (document.SelectedMatchPage != null) {
                    ExecuteSearchNextText();
                }
                return;
            }

            // The flag and the subscription are set before SearchText is assigned, so a finish
            // raised during that assignment is still handled and clears the flag.
            IsSearching = true;
            document.SearchResult.SearchFinished += SearchResult_SearchFinished;
            document.SearchText = (string)(dynamic)parameter;
        }

        /// <summary>
        /// Unsubscribes itself, so each search adds exactly one handler and repeated searches do
        /// not stack them.
        /// </summary>
        private void SearchResult_SearchFinished(object sender, EventArgs e)
        {
            IsSearching = false;

            document.SearchResult.SearchFinished -= SearchResult_SearchFinished;

            // When no page matched, the search text is cleared and a not-found message is shown;
            // both run through DispatchIfNeed.
            if (document.SearchResult.PageCount <= 0) {
                this.DispatchIfNeed(() => {
                    document.SearchText = string.Empty;
                    var messageBox = ApplicationServiceManager.Get<IMessageBox>();
                    messageBox.Show(this, Resources.NotFoundText, "전자도서관", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                });
            }
        }

        public ICommand SearchText { get; set; }

        #endregion

        #region MoveFirst

        [CanExecute(CommandName = MoveFirstCommandName)]
        private bool CanMoveFirst(object parameter, CommandQueryContext context)
        {
            // Page numbers start at 1, so the command is disabled on the first page.
            return document.CurrentPageNumber > 1;
        }

        [Execute(CommandName = MoveFirstCommandName)]
        private void ExecuteMoveFirst(object parameter, CommandContext context)
        {
            document.CurrentPageNumber = 1;
        }

        public ICommand MoveFirst { get; set; }

        #endregion

        #region MoveLast

        [CanExecute(CommandName = MoveLastCommandName)]
        private bool CanMoveLast(object parameter, CommandQueryContext context)
        {
            // Disabled once the current page equals PageCount.
            return document.CurrentPageNumber < document.PageCount;
        }

        [Execute(CommandName = MoveLastCommandName)]
        private void ExecuteMoveLast(object parameter, CommandContext context)
        {
            document.CurrentPageNumber = document.PageCount;
        }

        public ICommand MoveLast { get; set; }

        #endregion

        #region MovePrevious

        [CanExecute(CommandName = MovePreviousCommandName)]
        private bool CanMovePrevious(object parameter, CommandQueryContext context)
        {
            return document.CurrentPageNumber > 1;
        }

        [Execute(CommandName = MovePreviousCommandName)]
        private void ExecuteMovePrevious(object parameter, CommandContext context)
        {
            // In Double mode the page is rounded down to even and the result is one less, clamped
            // to 1; for example page 6 gives 6 then 5, page 5 gives 4 then 3, page 1 gives 0,
            // clamped to 1, then 1. Other paging modes change nothing.
            switch (document.Viewer.PagingMode) {
                case PagingMode.Single:
                    document.CurrentPageNumber = Math.Max(1, document.CurrentPageNumber - 1);
                    break;
                case PagingMode.Double:
                    var curPage = document.CurrentPageNumber;
                    var first = Math.Max(1, curPage / 2 * 2);
                    document.CurrentPageNumber = Math.Max(1, first - 1);
                    break;
            }
        }

        public ICommand MovePrevious { get; set; }

        #endregion

        #region MoveNext

        [CanExecute(CommandName = MoveNextCommandName)]
        private bool CanMoveNext(object parameter, CommandQueryContext context)
        {
            return document.CurrentPageNumber < document.PageCount;
        }

        [Execute(CommandName = MoveNextCommandName)]
        private void ExecuteMoveNext(object parameter, CommandContext context)
        {
            switch (document.Viewer.PagingMode) {
                case PagingMode.Single:
                    document.CurrentPageNumber = Math.Min(document.PageCount, document.CurrentPageNumber + 1);
                    break;
                case PagingMode.Double:
                    var curPage = document.CurrentPageNumber;
                    // In Double mode the page is rounded down to even, plus one, and the result is
                    // one more, clamped to PageCount; for example page 4 or 5 gives 5 then 6, and
                    // page 1 gives 1 then 2.
                    var first = curPage / 2 * 2 + 1;
                    document.CurrentPageNumber = Math.Min(document.PageCount, first + 1);
                    break;
            }
        }

        public ICommand MoveNext { get; set; }

        #endregion

        #region MoveTo

        [CanExecute(CommandName = MoveToCommandName)]
        private bool CanMoveTo(object parameter, CommandQueryContext context)
        {
            // Only an int parameter that differs from the current page enables the command; any
            // other parameter type disables it.
            if (parameter is int) {
                return document.CurrentPageNumber != (int)parameter;
            } else {
                return false;
            }
        }

        [Execute(CommandName = MoveToCommandName)]
        private void ExecuteMoveTo(object parameter, CommandContext context)
        {
            // The unchecked cast relies on CanMoveTo having accepted an int parameter.
            document.CurrentPageNumber = (int)parameter;
        }

        public ICommand MoveTo { get; set; }

        #endregion

        #region ToggleBookmark

        [Execute(CommandName = ToggleBookmarkCommandName)]
        private void ExecuteToggleBookmark(object parameter, CommandContext context)
        {
            // Applies to whatever page is current, and has no CanExecute method of its own.
            document.BookmarkManager.ToggleBookmark(document.CurrentPageNumber);
        }

        public ICommand ToggleBookmark { get; set; }

        #endregion

        #region ShowSearchedText

        [CanExecute(CommandName = ShowSearchedTextCommandName)]
        private bool CanShowSearchedText(object parameter, CommandQueryContext context)
        {
            // Enabled only while search text is present.
            return !string.IsNullOrWhiteSpace(document.SearchText);
        }

        [Execute(CommandName = ShowSearchedTextCommandName)]
        private void ExecuteShowSearchedText(object parameter, CommandContext context)
        {
            // The parameter must be a PageTextMatch, otherwise an ArgumentNull error naming the
            // command is thrown; display starts at that page's first match, index 0.
            var searchTarget = parameter as PageTextMatch;
            if (searchTarget == null) {
                throw Error.ArgumentNull(ShowSearchedTextCommandName);
            }

            document.ShowSearchedText(searchTarget, 0);
        }

        public ICommand ShowSearchedText { get; set; }

        #endregion

        #region SearchPrevText

        [CanExecute(CommandName = SearchPrevTextCommandName)]
        private bool CanSearchPrevText()
        {
            if (string.IsNullOrWhiteSpace(document.SearchText)) {
                return false;
            }

            if (document.SearchResult.PageCount < 1) {
                return false;
            }

            if (document.SelectedMatchPage == null) {
                return false;
            }

            // GetTextMatchIndex gives the selected page's position among the result pages, and
            // PageMatchIndex gives the match within that page; both at 0 means the very first
            // match, so there is nothing before it.
            if (document.SearchResult.GetTextMatchIndex(document.SelectedMatchPage) == 0 && document.PageMatchIndex == 0) {
                return false;
            }

            return true;
        }

        [Execute(CommandName = SearchPrevTextCommandName)]
        private void ExecuteSearchPrevText()
        {
            // At the first match on a page, it moves to the previous result page's last match,
            // MatchCount - 1; otherwise it steps back one match on the same page.
            if (document.PageMatchIndex == 0) {
                var textMatch = document.SearchResult.GetPrevTextMatchObject(document.SelectedMatchPage);
                if (textMatch == null) {
                    return;
                }
                document.ShowSearchedText(textMatch, textMatch.MatchCount - 1);
            } else {
                document.ShowSearchedText(document.SelectedMatchPage, document.PageMatchIndex - 1);
            }
        }

        public ICommand SearchPrevText { get; set; }

        #endregion

        #region SearchNextText

        [CanExecute(CommandName = SearchNextTextCommandName)]
        private bool CanSearchNextText()
        {
            if (string.IsNullOrWhiteSpace(document.SearchText)) {
                return false;
            }

            if (document.SearchResult.PageCount < 1) {
                return false;
            }

            if (document.SelectedMatchPage == null) {
                return false;
            }

            // Disabled at the last match of the last result page; for example, with 3 result
            // pages, the selected page at index 2 with MatchCount 4, and PageMatchIndex 3, both
            // tests hold and the command is off.
            if (document.SearchResult.GetTextMatchIndex(document.SelectedMatchPage) >= document.SearchResult.PageCount - 1
                && document.PageMatchIndex >= (document.SelectedMatchPage.MatchCount - 1)) {
                return false;
            }

            return true;
        }

        [Execute(CommandName = SearchNextTextCommandName)]
        private void ExecuteSearchNextText()
        {
            // Also called from ExecuteSearchText without this CanExecute; that caller first checks
            // that SelectedMatchPage is not null. At the page's last match it moves to the next
            // result page's first match, otherwise one match forward.
            if (document.PageMatchIndex >= (document.SelectedMatchPage.MatchCount - 1)) {
                var textMatch = document.SearchResult.GetNextTextMatchObject(document.SelectedMatchPage);
                if (textMatch == null) {
                    return;
                }
                document.ShowSearchedText(textMatch, 0);
            } else {
                document.ShowSearchedText(document.SelectedMatchPage, document.PageMatchIndex + 1);
            }
        }

        public ICommand SearchNextText { get; set; }

        #endregion

        #region Print

        [CanExecute(CommandName = PrintCommandName)]
        private bool CanPrint()
        {
            // Printing needs a document source; without one it is disabled.
            var vsrc = document.Viewer.DocumentSource;
            if (vsrc == null) {
                return false;
            }

            // Read through dynamic, so the source object must expose Media.DrmProvider at run
            // time; a null provider or "nondrm", in any letter case, allows printing, and any
            // other value blocks it.
            string drmPrv = (string)((dynamic)(vsrc)).Media.DrmProvider;
            if (drmPrv == null || drmPrv.Equals("nondrm", StringComparison.OrdinalIgnoreCase)) {
                return true;
            }

            return false;
        }

        [Execute(CommandName = PrintCommandName)]
        private void ExecutePrint()
        {
            document.Viewer.Print();
        }

        public ICommand Print { get; set; }

        #endregion

        #region obsolete

        #region FullScreen

        [Obsolete("PdfViewerCommandSet 클래스로 이동할 계획입니다.")]
        [CanExecute(CommandName = FullScreenCommandName)]
        private bool CanFullScreen()
        {
            // Always enabled; the action itself is delegated to the viewer.
            return true;
        }

        [Obsolete("PdfViewerCommandSet 클래스로 이동할 계획입니다.")]
        [Execute(CommandName = FullScreenCommandName)]
        private void ExecuteFullScreen()
        {
            document.Viewer.FullScreen();
        }

        [Obsolete("PdfViewerCommandSet 클래스로 이동할 계획입니다.")]
        public ICommand FullScreen { get; set; }

        #endregion

        #endregion

        #endregion
    }

    #region NativeEventArgs

    /// <summary>
    /// Bundles an int, an event name and a parameter string given at construction, all read-only,
    /// plus a Result flag that starts true and can be set by whoever receives the arguments.
    /// </summary>
    internal sealed class NativeEventArgs : EventArgs
    {
        private int unused;
        private string eventName;
        private string parameter;
        private bool result;

        public NativeEventArgs(int unused, string eventName, string parameter)
        {
            this.unused = unused;
            this.eventName = eventName;
            this.parameter = parameter;

            // Result defaults to true until a receiver sets it otherwise.
            this.result = true;
        }

        public int Unused
        {
            get { return this.unused; }
        }

        public string EventName
        {
            get { return this.eventName; }
        }

        public string Parameter
        {
            get { return this.parameter; }
        }

        public bool Result
        {
            get { return this.result; }
            set { this.result = value; }
        }
    }

    #endregion
}
