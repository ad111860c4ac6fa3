using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Properties;

namespace Allavik.ELibrary.Document.Epub
{
	public class EpubCommandSet : ViewModel
	{
		public const string PrintCommandName = "Print";
		public const string ToggleBookMarkCommandName = "ToggleBookMark";
		public const string AddBookMarkCommandName = "AddBookMark";
		public const string RemoveBookMarkCommandName = "RemoveBookMark";
		public const string FindPreviousCommandName = "FindPrevious";
		public const string FindNextCommandName = "FindNext";
		public const string MoveToCommandName = "MoveTo";
		public const string IncreasePageCommandName = "IncreasePage";
		public const string DecreasePageCommandName = "DecreasePage";
		public const string MoveNextPageCommandName = "MoveNext";
		public const string MoveBackPageCommandName = "MovePrevious";
		public const string MoveFirstPageCommandName = "MoveFirst";
		public const string MoveFinalPageCommandName = "MoveLast";
        public const string OnePageCommandName = "OnePage";
        public const string TwoPageCommandName = "TwoPage";

		private string searchText;
		private EpubDocument document;

		internal EpubCommandSet(EpubDocument document)
		{
			this.document = document;
		}


		#region Print

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = PrintCommandName)]
		private bool CanPrint(object parameter, CommandQueryContext context)// 프린트 명령
		{
			// EpubDocumentSource is read dynamically, so the Media and DrmProvider members are
			// resolved at run time and an absent member fails only when this runs.
			dynamic src = document.Viewer.EpubDocumentSource;

			if (src == null)
				return false;

			string media = (string)src.Media.DrmProvider;

			// Printing is allowed only when there is no DRM provider or it is "nondrm", compared
			// without regard to case. Any other provider disables printing.
			if (media == null || media.Equals("nondrm", StringComparison.OrdinalIgnoreCase))
				return true;

			return false;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>
		
		[Execute(CommandName = PrintCommandName)]
		private void ExecutePrint(object parameter, CommandContext context)
		{
			EpubSDK.Print();
		}
		
		/// <summary>
		/// Implementation of Print command property
		/// </summary>
		public ICommand Print { get; set; }

		#endregion



		#region ToggleBookMark

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = ToggleBookMarkCommandName)]
		private bool CanToggleBookMark(object parameter, CommandQueryContext context)
		{
			return true;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = ToggleBookMarkCommandName)]
		private void ExecuteToggleBookMark(object parameter, CommandContext context)
		{
            List<CustomBookMark> currentPageBookmarks;
            IMessageBox messagebox;
            
            // When the current page already shows a bookmark, toggling deletes every bookmark
            // found on that page, not just one. Otherwise a new bookmark is added in the
            // document's initial color.
            if (document.EpubBookmarkManager.BookMarkVisible)
            {
                currentPageBookmarks = CustomAnnotation.GetBookmarksInCurrentPage(document).ToList();

                if (currentPageBookmarks == null)
                    throw new ArgumentNullException("currentBookmarkColorItem");

                // BookMarkVisible claimed a bookmark on this page, so an empty list here means the
                // manager and the bookmark list disagree; the method throws instead of silently
                // doing nothing.
                if(currentPageBookmarks.Count() > 0)
                {
                    foreach(CustomBookMark bookmark in currentPageBookmarks)
                    {
                        EpubSDK.DeleteBookMark(bookmark);
                    }
                }              
                else
                {
                    throw new ArgumentNullException("currentBookmarkColorItem");
                }
            }
            else
            {
                // Adding is refused with a message while the viewer is not frozen; the same check
                // guards ExecuteAddBookMark. The zoom and page-mode commands set IsFrozen to true
                // before they change the layout.
                if (!document.Viewer.IsFrozen)
                {
                    messagebox = ApplicationServiceManager.Get<IMessageBox>();
                    messagebox.Show(this, Resources.CalculatePage, "전자도서관", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                }
                else
                {
                    EpubSDK.AddBookMark(document.InitialBookmarkColor, document);
                }
            }

            // Runs on every path that does not throw, including the message-box path, so the
            // bookmark state is refreshed after each toggle.
            document.EpubBookmarkManager.SetBookmarkProperty();            
		}
		
		/// <summary>
		/// Implementation of ToggleBookMark command property
		/// </summary>
		public ICommand ToggleBookMark { get; set; }

        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                // Assigning an equal value returns early; no change notification is raised in
                // either case.
                if (this.searchText == value) return;
                this.searchText = value;
            }
        }

		#endregion



		#region AddBookMark

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = AddBookMarkCommandName)]
		private bool CanAddBookMark(object parameter, CommandQueryContext context)
		{
            // Add is available only while no bookmark is shown for the current page;
            // RemoveBookMark is available only while one is, so the two are never enabled
            // together.
            return !document.EpubBookmarkManager.BookMarkVisible;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = AddBookMarkCommandName)]
		private void ExecuteAddBookMark(object parameter, CommandContext context)
		{
            if (!document.Viewer.IsFrozen)
            {
                IMessageBox messagebox = ApplicationServiceManager.Get<IMessageBox>();
                messagebox.Show(this, Resources.CalculatePage, "전자도서관", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
            else
            {
                EpubSDK.AddBookMark(document.InitialBookmarkColor, document);
                document.EpubBookmarkManager.SetBookmarkProperty();
            }            
		}

		/// <summary>
		/// Implementation of AddBookMark command property
		/// </summary>
		public ICommand AddBookMark { get; set; }

		#endregion



		#region RemoveBookMark

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = RemoveBookMarkCommandName)]
		private bool CanRemoveBookMark(object parameter, CommandQueryContext context)
		{
			return document.EpubBookmarkManager.BookMarkVisible;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = RemoveBookMarkCommandName)]
		private void ExecuteRemoveBookMark(object parameter, CommandContext context)
		{     
			// The parameter is compared dynamically against each bookmark's CurrentPage.
			// A page can hold more than one bookmark once pages are recounted, so the first one
			// is taken; null when none has that page ends the command quietly.
			CustomBookMark bookmark = CustomAnnotation.bookmarkList.Where(b => b.CurrentPage == (dynamic)parameter).FirstOrDefault();
            if (bookmark == null)
                return;

            IMessageBox messagebox = ApplicationServiceManager.Get<IMessageBox>();
            // Deletion needs an explicit Yes; any other answer leaves the bookmark in place.
            var isDelete = messagebox.Show(this, "북마크를 삭제하시겠습니까?", "북마크 삭제", MessageBoxButton.YesNo,
                                                                                        MessageBoxImage.Question, MessageBoxResult.Yes);
            if (isDelete != MessageBoxResult.Yes)
                    return;

            EpubSDK.DeleteBookMark(bookmark);
            document.EpubBookmarkManager.SetBookmarkProperty();
		}

		/// <summary>
		/// Implementation of RemoveBookMark command property
		/// </summary>
		public ICommand RemoveBookMark { get; set; }

		#endregion



		#region FindPrevious

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = FindPreviousCommandName)]
		private bool CanFindPrevious(object parameter, CommandQueryContext context)
		{
			return true;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = FindPreviousCommandName)]
		private void ExecuteFindPrevious(object parameter, CommandContext context)
		{
			EpubSDK.FindPrev((dynamic)parameter);
		}

		/// <summary>
		/// Implementation of FindPrevious command property
		/// </summary>
		public ICommand FindPrevious { get; set; }

		#endregion



		#region FindNext

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = FindNextCommandName)]
		private bool CanFindNext(object parameter, CommandQueryContext context)
		{
			// A null, empty or whitespace-only search text disables forward search. Backward
			// search has no such check and always reports that it can run.
			if (string.IsNullOrWhiteSpace((dynamic)parameter))
				return false;

			return true;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = FindNextCommandName)]
		private void ExecuteFindNext(object parameter, CommandContext context)
		{
			EpubSDK.FindNext((dynamic)parameter);
		}

        /// <summary>
        /// Implementation of FindNext command property
        /// </summary>
        public ICommand FindNext { get; set; }

		#endregion



		#region MoveTo

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = MoveToCommandName)]
		private bool CanMoveTo(object parameter, CommandQueryContext context)
		{
			return true;
		}
		
		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = MoveToCommandName)]
		private void ExecuteMoveTo(object parameter, CommandContext context)
		{
			EpubSDK.GoToPage((dynamic)parameter);
		}

		/// <summary>
		/// Implementation of MoveTo command property
		/// </summary>
		public ICommand MoveTo { get; set; }

		#endregion



		#region IncreasePage

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = IncreasePageCommandName)]
		private bool CanIncreasePage(object parameter, CommandQueryContext context)
		{
			return document.FlowDocument.CanIncreaseZoom;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = IncreasePageCommandName)]
		private void ExecuteIncreasePage(object parameter, CommandContext context)
		{
            // IsFrozen is set before zooming, as in DecreasePage and the page-mode commands, so
            // the bookmark commands accept input once the layout changes.
            document.Viewer.IsFrozen = true;
			document.FlowDocument.IncreaseZoom();
		}

		/// <summary>
		/// Implementation of IncreasePage command property
		/// </summary>
		public ICommand IncreasePage { get; set; }

		#endregion



		#region DecreasePage

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = DecreasePageCommandName)]
		private bool CanDecreasePage(object parameter, CommandQueryContext context)
		{
			return true;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = DecreasePageCommandName)]
		private void ExecuteDecreasePage(object parameter, CommandContext context)
		{
			// CanDecreasePage always returns true, so the zoom limit is checked here instead and
			// the command does nothing at the minimum zoom.
			if (document.FlowDocument.CanDecreaseZoom)
            {                
                document.Viewer.IsFrozen = true;
				document.FlowDocument.DecreaseZoom();
            }
		}

		/// <summary>
		/// Implementation of DecreasePage command property
		/// </summary>
		public ICommand DecreasePage { get; set; }

		#endregion



		#region PageNavi

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = MoveNextPageCommandName)]
		private bool CanMoveNextPage(object parameter, CommandQueryContext context)
		{
			return document.FlowDocument.CanGoToNextPage;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = MoveNextPageCommandName)]
		private void ExecuteMoveNextPage(object parameter, CommandContext context)
		{
			EpubSDK.GoToNextPage();
		}

		/// <summary>
		/// Implementation of MoveNext command property
		/// </summary>
		public ICommand MoveNext { get; set; }

		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = MoveBackPageCommandName)]
		private bool CanMoveBackPage(object parameter, CommandQueryContext context)
		{
			return document.FlowDocument.CanGoToPreviousPage;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = MoveBackPageCommandName)]
		private void ExecuteMoveBackPage(object parameter, CommandContext context)
		{
			EpubSDK.GoToPrevPage();
		}

		/// <summary>
		/// Implementation of MovePrevious command property
		/// </summary>
		public ICommand MovePrevious { get; set; }



		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = MoveFirstPageCommandName)]
		private bool CanMoveFirstPage(object parameter, CommandQueryContext context)
		{
			// Page numbers start at 1, so the command is disabled on the first page.
			return document.Viewer.CurrentPageNumber > 1;
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = MoveFirstPageCommandName)]
		private void ExecuteMoveFirstPage(object parameter, CommandContext context)
		{
			// Goes to page 1, the same lower bound CanMoveFirstPage checks.
			EpubSDK.GoToPage(1);
		}

		/// <summary>
		/// Implementation of MoveFirst command property
		/// </summary>
		public ICommand MoveFirst { get; set; }



		/// <summary>
		/// 해당 커맨드의 실행가능성을 판단합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">조회 컨텍스트입니다.</param>
		/// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

		[CanExecute(CommandName = MoveFinalPageCommandName)]
		private bool CanMoveFinalPage(object parameter, CommandQueryContext context)
		{
			// In two-page view the last spread shows the final two pages, so the command is
			// disabled once the current page reaches PageCount - 1. For example, with 10 pages it
			// is enabled up to page 8 and disabled from page 9; in one-page view it stays enabled
			// through page 9.
			if (document.FlowDocument.ViewingMode == FlowDocumentReaderViewingMode.TwoPage)
			{
				return document.Viewer.CurrentPageNumber < document.FlowDocument.PageCount - 1;
			}
			else
			{
				return document.Viewer.CurrentPageNumber < document.FlowDocument.PageCount;
			}
		}

		/// <summary>
		/// 명령을 실행합니다.
		/// </summary>
		/// <param name="parameter">명령 매개 변수입니다.</param>
		/// <param name="context">명령 컨텍스트입니다.</param>

		[Execute(CommandName = MoveFinalPageCommandName)]
		private void ExecuteMoveFinalPage(object parameter, CommandContext context)
		{
			// In two-page view the SDK jump alone is not relied on; CurrentPageNumber is also set
			// to the total page count afterwards, so the order matters: the SDK navigation runs
			// first and the viewer's page number is overwritten last.
			EpubSDK.GoToPage(EpubSDK.TotalPage);

			if (document.FlowDocument.ViewingMode == FlowDocumentReaderViewingMode.TwoPage)
			{
				document.Viewer.CurrentPageNumber = EpubSDK.TotalPage;
			}
		}

		/// <summary>
		/// Implementation of MoveLast command property
		/// </summary>
		public ICommand MoveLast { get; set; }

		#endregion

        #region OnePage

        /// <summary>
        /// 해당 커맨드의 실행가능성을 판단합니다.
        /// </summary>
        /// <param name="parameter">명령 매개 변수입니다.</param>
        /// <param name="context">조회 컨텍스트입니다.</param>
        /// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

        [CanExecute(CommandName = OnePageCommandName)]
        private bool CanOnePage(object parameter, CommandQueryContext context)
        {
            return true;
        }

        /// <summary>
        /// 명령을 실행합니다.
        /// </summary>
        /// <param name="parameter">명령 매개 변수입니다.</param>
        /// <param name="context">명령 컨텍스트입니다.</param>

        [Execute(CommandName = OnePageCommandName)]
        private void ExecuteOnePage(object parameter, CommandContext context)
        {
            document.Viewer.IsFrozen = true;

            EpubSDK.SetPageMode();
        }

        /// <summary>
        /// Implementation of OnePage command property
        /// </summary>
        public ICommand OnePage { get; set; }

        #endregion


        #region TwoPage

        /// <summary>
        /// 해당 커맨드의 실행가능성을 판단합니다.
        /// </summary>
        /// <param name="parameter">명령 매개 변수입니다.</param>
        /// <param name="context">조회 컨텍스트입니다.</param>
        /// <returns>명령이 현재 상태에서 호출될 수 있으면 true이고, 그렇지 않으면 false입니다.</returns>

        [CanExecute(CommandName = TwoPageCommandName)]
        private bool CanTwoPage(object parameter, CommandQueryContext context)
        {
            return true;
        }

        /// <summary>
        /// 명령을 실행합니다.
        /// </summary>
        /// <param name="parameter">명령 매개 변수입니다.</param>
        /// <param name="context">명령 컨텍스트입니다.</param>

        [Execute(CommandName = TwoPageCommandName)]
        private void ExecuteTwoPage(object parameter, CommandContext context)
        {
            document.Viewer.IsFrozen = true;

            EpubSDK.SetTwoPage();
        }

        /// <summary>
        /// Implementation of TwoPage command property
        /// </summary>
        public ICommand TwoPage { get; set; }

        #endregion


    }
}
