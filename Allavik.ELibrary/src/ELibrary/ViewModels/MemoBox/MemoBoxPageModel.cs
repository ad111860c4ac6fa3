/*
 * Shows the service manager's notifications as numbered memos, five per page, and wraps each one
 * in a MemoContent item. The first read of MemoList copies the notifications into memoList and
 * fills pageMemoList with the slice for selectedPageNo. Later page changes and deletions refill
 * that same collection in place. Selecting an unread memo marks it read both on the item and on
 * the service. A CurrentUser change on the service clears memoList so the next read of MemoList
 * reloads it. Each MemoContent turns its HTML message into a FlowDocument only when Doc is first
 * read.
 */
namespace Allavik.ELibrary.ViewModels.MemoBox
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using Allavik.ELibrary;
    using Allavik.ELibrary.Document.Epub;
    using Allavik.ELibrary.Models.Service;
    using Allavik.Pattern.Mvvm;
    using Allavik.Pattern.Mvvm.ApplicationServices;

    /// <summary>
    /// MemoBoxPageModel이다.
    /// </summary>
    public class MemoBoxPageModel : ViewModel
    {
        /// <summary>
        /// 메모함 닫기 커맨드 이름
        /// </summary>
        public const string MemoBoxCloseCommandName = "MemoBoxClose";

        /// <summary>
        /// 메모삭제 커맨드 이름
        /// </summary>
        public const string DeleteMemoCommandName = "DeleteMemo";

        /// <summary>
        /// 서비스 관리자
        /// </summary>
        private IServiceManager serviceAgency;

        /// <summary>
        /// 메모함
        /// </summary>
        private ObservableCollection<MemoContent> memoList;

        /// <summary>
        /// 홈화면 메모함에서의 페이지당 메모수
        /// </summary>
        private int memosPerPage = 5;

        /// <summary>
        /// 메모함 페이지당 메모함 목록
        /// </summary>
        private ObservableCollection<MemoContent> pageMemoList = new ObservableCollection<MemoContent>();

        /// <summary>
        /// 선택된 메모
        /// </summary>
        private MemoContent selectedMemo;

        /// <summary>
        /// 선택된 페이지
        /// </summary>
        private int selectedPageNo = 1;

        /// <summary>
        /// MemoBoxPageModel 클래스의 초기화
        /// </summary>
        public MemoBoxPageModel()
        {
            // The manager comes from the application service locator; when it is missing, only
            // design mode is allowed to continue, with serviceAgency left null.
            serviceAgency = ApplicationServiceManager.Get<IServiceManager>();
            if (serviceAgency == null && !IsInDesignMode)
            {
                throw Error.InvalidOperation();
            }

            if (serviceAgency != null)
            {
                // Subscribing lets a CurrentUser change on the service reset the cached list
                // through OnServicePropertyChanged.
                serviceAgency.PropertyChanged += OnServicePropertyChanged;
            }
        }

        /// <summary>
        /// 메모함 Title
        /// </summary>
        public string MemoTitle
        {
            get
            {
                // A null service name gives the bare title; otherwise the name is put in front, so
                // a name "A" yields "A 쪽지함".
                string serviceName = serviceAgency.GetCurrentServiceName();
                if (serviceName == null)
                {
                    return "쪽지함";
                }
                else
                {
                    return String.Format("{0} 쪽지함", serviceName);
                }
            }
        }

        /// <summary>
        /// 메모함 페이지 리스트
        /// </summary>
        public ObservableCollection<MemoContent> MemoList
        {
            get
            {
                // The list is loaded lazily, both on first read and on the first read after a user
                // change cleared memoList; the getter returns only the current page's slice, not
                // the full list.
                if (memoList == null)
                {
                    LoadData();
                }

                return pageMemoList;
            }

            set
            {
                // This replaces the slice collection itself; CreatePageMemoList later clears and
                // refills whichever collection is held here.
                pageMemoList = value;
                OnPropertyChanged(() => MemoList);
            }
        }

        /// <summary>
        /// 선택된 페이지 번호
        /// </summary>
        public int SelectedPageNo
        {
            get
            {
                return selectedPageNo;
            }

            set
            {
                // Setting the same page again skips the rebuild and notifications; the value is
                // used as given, and CreatePageMemoList expects it to lie between 1 and PageCount.
                if (selectedPageNo == value)
                {
                    return;
                }

                selectedPageNo = value;

                // The slice is refilled before MemoList is raised, so a view rereading MemoList
                // gets the new page's items.
                CreatePageMemoList();
                    
                OnPropertyChanged(() => MemoList);
                OnPropertyChanged(() => SelectedPageNo);
            }
        }

        /// <summary>
        /// 메모 수
        /// </summary>
        public string MemoDescription
        {
            get
            {
                if (memoList == null)
                {
                    return string.Empty;
                }

                // This is the total number of memos on all pages, not on the current page.
                return string.Format("{0}", memoList.Count);
            }
        }

        /// <summary>
        /// 선택된 메모
        /// </summary>
        public MemoContent SelectedMemo
        {
            get
            {
                return this.selectedMemo;
            }

            set
            {
                if (this.selectedMemo == value)
                {
                    return;
                }

                this.selectedMemo = value;

                // Only unread memos reach the service call, so selecting an already read memo
                // again sends nothing.
                if (this.selectedMemo != null && this.selectedMemo.IsRead == false)
                {
                    SetMessageReadStatus(this.selectedMemo);
                }
            }
        }

        /// <summary>
        /// 페이지별 개수 (NumberUpDown 컨트롤위해)
        /// </summary>
        public int PageCount
        {
            get
            {
                if (memoList == null)
                {
                    return 1;
                }

                // Pages are rounded up: 12 memos at 5 per page give 12 / 5 + 1 = 3 pages, while 10
                // memos give exactly 2.
                int pageCount = 0;

                if (memoList.Count % memosPerPage == 0)
                {
                    pageCount = memoList.Count / memosPerPage;
                }
                else
                {
                    pageCount = (memoList.Count / memosPerPage) + 1;
                }

                // With no memos the count would be 0; it is raised to 1 so the page selector
                // always has one page to show.
                if (pageCount == 0)
                {
                    pageCount = 1;
                }

                return pageCount;
            }
        }

        /// <summary>
        /// 메모함 닫기 커맨드
        /// </summary>
        [Command(CommandName = MemoBoxCloseCommandName)]
        public ICommand MemoBoxClose
        {
            get;
            set;
        }

        /// <summary>
        /// 메모함 닫기 가능 여부
        /// </summary>
        /// <returns>닫기 가능 여부를 반환한다.</returns>
        [CanExecute(CommandName = MemoBoxCloseCommandName)]
        private bool CanMemoBoxClose()
        {
            return true;
        }

        /// <summary>
        /// 메모함 닫기 요청
        /// </summary>
        [Execute(CommandName = MemoBoxCloseCommandName, AsyncMode = AsyncMode.Sync)]
        private void ExecuteMemoBoxClose()
        {
        }

        /// <summary>
        /// 서비스 프로퍼티 체인지 이벤트.
        /// </summary>
        /// <param name="sender">이벤트를 구독하는 객체</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a CurrentUser change resets the list; all other service property changes are
            // ignored here.
            if (e.PropertyName == "CurrentUser")
            {
                // A user change drops the list and goes back to the first page; raising MemoList
                // makes the view read it again, which reloads the list.
                this.memoList = null;
                // The field is set directly rather than through SelectedPageNo, so no slice
                // rebuild runs while memoList is null.
                this.selectedPageNo = 1;
                OnPropertyChanged(() => MemoList);
                OnPropertyChanged(() => SelectedPageNo);
            }
        }

        /// <summary>
        /// 페이지당 쪽지함 목록 유지
        /// </summary>
        /// <returns>메모함 페이지별 메모함 목록</returns>
        private ObservableCollection<MemoContent> CreatePageMemoList()
        {
            // The collection is cleared in place, so any view bound to this instance sees the new
            // items without being handed a new object.
            this.pageMemoList.Clear();

            // For page 2 at 5 per page, startIndex is 5 and endIndex is 9; with 7 memos endIndex
            // drops to 6, so items 5 and 6 are copied. With an empty list endIndex is -1 and the
            // loop adds nothing.
            int startIndex = (selectedPageNo - 1) * this.memosPerPage;
            int endIndex = startIndex + this.memosPerPage - 1;
            if (endIndex >= this.memoList.Count)
            {
                endIndex = this.memoList.Count - 1;
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                this.pageMemoList.Add(this.memoList[i]);
            }

            return this.pageMemoList;
        }

        /// <summary>
        /// 메모함에서 리스트를 바인딩한다.
        /// </summary>
        private void LoadData()
        {
            // The notifications are copied into a list first, so later changes on the service do
            // not alter this pass.
            List<INotification> messages = serviceAgency.Notifications.ToList();
            this.memoList = new ObservableCollection<MemoContent>();

            // Numbers count down: with 3 notifications, the first gets 3 and the last gets 1,
            // matching RecalcMemoIndex.
            int count = messages.Count;
            foreach (INotification item in messages)
            {
                this.memoList.Add(new MemoContent(count, item));

                count--;
            }

            // The slice is built for whatever page is selected, which is page 1 after a user
            // change.
            CreatePageMemoList();

            // Title, count and page count all depend on the freshly loaded list, so views bound to
            // them are told to reread.
            OnPropertyChanged(() => MemoTitle);
            OnPropertyChanged(() => MemoDescription);
            OnPropertyChanged(() => PageCount);
        }

        /// <summary>
        /// 메모의 읽음 상태 변경
        /// </summary>
        /// <param name="con">쪽지함 내용</param>
        private void SetMessageReadStatus(MemoContent con)
        {
            // The local flag is set first, so IsReadText and IsNew change right away; the service
            // is then told about the original notification.
            con.IsRead = true;
            serviceAgency.MarkNotificationAsRead(con.Source);
        }

        /// <summary>
        /// 메모리스트에서 번호 재계산
        /// </summary>
        private void RecalcMemoIndex()
        {
            // This uses the same countdown as LoadData, so after a deletion the numbers run from
            // the new total down to 1 with no gaps.
            int count = this.memoList.Count;
            foreach (MemoContent item in this.memoList)
            {
                item.Index = count;
                count--;
            }
        }

        /// <summary>
        /// 메모 삭제 커맨드
        /// </summary>
        [Command(CommandName = DeleteMemoCommandName)]
        public ICommand DeleteMemo
        {
            get;
            set;
        }

        /// <summary>
        /// 메모 삭제 가능 여부
        /// </summary>
        /// <returns>메모 삭제 가능 여부를 반환한다.</returns>
        [CanExecute(CommandName = DeleteMemoCommandName)]
        private bool CanDeleteMemo()
        {
            // The command is always enabled; the case of no selection is handled inside
            // ExecuteDeleteMemo.
            return true;
        }

        /// <summary>
        /// 선택한 메모 삭제.
        /// </summary>
        [Execute(CommandName = DeleteMemoCommandName, AsyncMode = AsyncMode.Sync)]
        private void ExecuteDeleteMemo()
        {
            // With nothing selected there is nothing to delete, and no prompt is shown.
            if (this.selectedMemo == null)
            {
                return;
            }

            IMessageBox messageBox = ApplicationServiceManager.Get<IMessageBox>();

            // The prompt defaults to Yes, and only a Yes answer goes on to delete.
            MessageBoxResult messageBoxResult = messageBox.Show(this, "삭제하시겠습니까?", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);

            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }

            // newIndex is the position of the first memo on the next page: on page 2 it is 10. If
            // that memo exists, it is added to the current slice before the removal so the page
            // still shows five items afterwards.
            int newIndex = this.selectedPageNo * this.memosPerPage;
            bool needRead = false;

            if (newIndex < this.memoList.Count)
            {
                needRead = true;
                this.pageMemoList.Add(this.memoList[newIndex]);
            }

            // The notification is removed on the service first, then from the full list and from
            // the current slice.
            serviceAgency.RemoveNotification(this.selectedMemo.Source);
            this.memoList.Remove(this.selectedMemo);
            this.pageMemoList.Remove(this.selectedMemo);

            // 삭제 후 번호 재계산
            RecalcMemoIndex();
            // The total has changed, so the count text is raised again.
            OnPropertyChanged(() => MemoDescription);

            // NumberUpDown 조정
            if (this.selectedPageNo != 1 && pageMemoList.Count < 1)
            {
                // Assigning through the property rebuilds the slice and raises the page
                // notifications. For example, with 6 memos, deleting the only one on page 2 leaves
                // an empty slice, so the view moves back to page 1.
                this.SelectedPageNo = this.selectedPageNo - 1;
            }

            // Deleting the last memo on a page lowers the page count, so the selector range is
            // refreshed.
            OnPropertyChanged(() => this.PageCount);

            if (needRead == true)
            {
                // MemoList is raised only when a memo was pulled forward from the next page.
                OnPropertyChanged(() => MemoList);
            }
        }
    }

    /// <summary>
    /// MemoContent이다. 
    /// </summary>
    public class MemoContent : NotifyPropertyChangedBase
    {
        /// <summary>
        /// 인덱스
        /// </summary>
        private int _Index;

        /// <summary>
        /// 인식했는지 여부
        /// </summary>
        private bool isRead;

        /// <summary>
        /// 인식했는지 여부(보낸 쪽지에서 표시)
        /// </summary>
        private string isReadText;
        
        /// <summary>
        /// 원본
        /// </summary>
        private INotification source;

        /// <summary>
        /// Document 객체
        /// </summary>
        private object doc;

        /// <summary>
        /// Initializes a new instance of the MemoContent class
        /// </summary>
        /// <param name="index">쪽지번호</param>
        /// <param name="source">INotification</param>
        public MemoContent(int index, INotification source)
        {
            // The Index setter also builds Title from the number, so the next line sets the same
            // "쪽지 N" value again.
            this.Index = index;
            this.Title = "쪽지 " + index.ToString();
            // The creation time is shown as year.month.day, so a memo created on 3 March 2021
            // shows "2021.03.03".
            this.Date = source.Created.ToString("yyyy.MM.dd");
            // The field is written directly, bypassing the IsRead setter, so ResetReadStatus is
            // called at the end to set IsReadText for the first time.
            this.isRead = source.IsMessageRead;
            this.Contents = source.Message;
            this.source = source;

            ResetReadStatus();
        }

        /// <summary>
        /// 인덱스, 콜백메서드 call
        /// </summary>
        public int Index
        {
            get
            {
                return _Index;
            }

            set
            {
                // Title is rebuilt from the new number, so the renumbering after a deletion also
                // updates the displayed titles.
                _Index = value;
                this.Title = "쪽지 " + value.ToString();
                OnPropertyChanged("Index");
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// 제목
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// 발신일
        /// </summary>
        public string Date
        {
            get;
            set;
        }

        /// <summary>
        /// 내용
        /// </summary>
        public string Contents
        {
            get;
            set;
        }

        /// <summary>
        /// 쪽지 종류
        /// </summary>
        public string NotificationType
        {
            get
            {
                // Four notification types map to bracketed labels; any other type gets an empty
                // label.
                if (this.source.Type == ELibrary.Models.Service.NotificationType.AutoLoan)
                {
                    return "[자동대출]";
                }
                else if (this.source.Type == ELibrary.Models.Service.NotificationType.AutoReturn)
                {
                    return "[자동반납]";
                }
                else if (this.source.Type == ELibrary.Models.Service.NotificationType.Reservation)
                {
                    return "[이용가능]";
                }
                else if (this.source.Type == ELibrary.Models.Service.NotificationType.LoanExpire)
                {
                    return "[대출취소]";
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// NEW 표시
        /// </summary>
        public string IsNew
        {
            get
            {
                // Only unread memos show the NEW marker; the value is computed, so ResetReadStatus
                // raises IsNew itself.
                if (this.isRead == true)
                {
                    return string.Empty;
                }
                else
                {
                    return "NEW";
                }
            }
        }

        /// <summary>
        /// 읽은 쪽지 목록에서의 New 표시
        /// </summary>
        public string IsReadText
        {
            get
            {
                return isReadText;
            }

            set
            {
                isReadText = value;
                OnPropertyChanged(() => IsReadText);
            }
        }

        /// <summary>
        /// Document 객체
        /// </summary>
        /// <remarks>
        /// 처음 읽힐 때 만든다.
        /// </remarks>
        public object Doc
        {
            get
            {
                // The conversion runs on first read. When Contents is empty, doc stays null, so
                // each later read runs CreateDoc again and stops at its empty check.
                if (this.doc == null)
                {
                    this.CreateDoc();
                }

                return this.doc;
            }

            set
            {
                this.doc = value;
            }
        }

        /// <summary>
        /// 원본 INotification
        /// </summary>
        public INotification Source
        {
            get
            {
                return source;
            }
        }

        /// <summary>
        /// 읽음/읽지않음 호출메서드
        /// </summary>
        public bool IsRead
        {
            get
            {
                return isRead;
            }

            set
            {
                // Assigning the current value again does nothing, so no duplicate notifications
                // are raised.
                if (IsRead == value)
                {
                    return;
                }

                isRead = value;
                ResetReadStatus();
            }
        }

        /// <summary>
        /// 쪽지 구분 및 표시
        /// </summary>
        private void ResetReadStatus()
        {
            // IsReadText raises its own change notification through its setter, while IsNew has no
            // setter and must be raised explicitly.
            if (this.IsRead == true)
            {
                this.IsReadText = "읽음";
            }
            else
            {
                this.IsReadText = "읽지않음";
            }

            OnPropertyChanged("IsNew");
        }

        /// <summary>
        /// Doc 객체 생성
        /// </summary>
        /// <remarks>
        /// 변환 작업을 필요할 때 유보.
        /// </remarks>
        private void CreateDoc()
        {
            // A null or empty body leaves Doc null instead of parsing an empty document.
            if (string.IsNullOrEmpty(this.Contents))
            {
                this.Doc = null;
                return;
            }

            // The HTML is turned into XAML text and then parsed; the as cast gives null if the
            // parsed root is not a FlowDocument.
            string xaml = HtmlToXamlConverter.ConvertHtmlToXaml(this.Contents, true);
            this.Doc = XamlReader.Parse(xaml) as FlowDocument;
        }
    }
}
