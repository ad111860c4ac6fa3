/*
 * Builds a queue of PDF and ePUB titles from the given content entries and sends them to a
 * connected device one at a time, tracking progress for the bound page. CreateContentItem fills
 * TrasferContents, and the SendtoDevice command runs Transfer, which checks free space, snapshots
 * the pending titles into transferItems and starts the first with AsyncTransfer. Each device
 * transfer reports through a ProgressViewModel whose Progress changes reach
 * OnProgressPropertyChanged, which advances the step counters and starts the next title on
 * Completed. Error and cancel messages are stored in messageInfo and shown when the one-shot
 * messageTimer ticks. Device connect and disconnect events from the device manager refresh the
 * device properties or ask the page to close through PageClose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows;
using Allavik.ELibrary.Models.Components;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm;
using System.Collections.ObjectModel;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.ELibrary.ViewModels.Bookstand;

namespace Allavik.ELibrary.ViewModels.Transfer
{
    /// <summary>
    /// Page model for the device transfer page; commands are bound by name through the CanExecute
    /// and Execute attributes on the private methods below.
    /// </summary>
    public class TransferPageModel : ViewModel
    {
        /// <summary>
        /// These names link each CanExecute/Execute method pair to its command; both attributes of
        /// a pair must use the same constant.
        /// </summary>
        public const string DeleteContentCommandName = "DeleteContent";
        public const string SendtoDeviceCommandName = "SendtoDevice";
        public const string CancelSendtoDeviceCommandName = "CancelSendtoDevice";

        #region Constructor

        public TransferPageModel()
        {
           
            // In the designer no services are resolved, so deviceManager and messageTimer stay
            // null there.
            if (IsInDesignMode) return;
            // The timer is created before subscribing because OnDevicePropertyChanged uses
            // messageTimer as soon as a device event arrives.
            SetMessageBoxTimer();
            deviceManager = ApplicationServiceManager.Get<IDeviceManager>();
            deviceManager.PropertyChanged += new PropertyChangedEventHandler(OnDevicePropertyChanged);
        }

        #endregion

        #region public Properties

        public Visibility visible { get; set; }

        private IEnumerable<IContent> items;

        public IEnumerable<TransferContentInfoModel> TransItems
        {
            get
            {
                return transItems;
            }
            set
            {
                if (transItems == value) return;

                transItems = value;

                OnPropertyChanged(() => TransItems);
            }
        }

        private IEnumerable<TransferContentInfoModel> transItems;

        /// <summary>
        /// Static cache of the name "item", computed on first use and shared by every instance.
        /// </summary>
        private static string _itemPropertyName;
        private string itemPropertyName
        {
            get
            {
                if (_itemPropertyName == null)
                {
                    _itemPropertyName = PropertyName.Of(() => item);
                }
                return _itemPropertyName;
            }
        }

        public IEnumerable<IContent> item
        {
            get { return items; }
            set
            {
                if (items == value) return;

                items = value;

                OnPropertyChanged(itemPropertyName);
            }
        }

        /// <summary>
        /// The queue shown on the page; each entry carries a 1-based Index and a TrasferStatus.
        /// </summary>
        private ObservableCollection<TrasferContentItem> trasferContents = new ObservableCollection<TrasferContentItem>();

        public ObservableCollection<TrasferContentItem> TrasferContents
        {
            get { return trasferContents; }
            set
            {
                trasferContents = value;
                // Counts titles that are Cancel, Waiting or Progress. Transfer recomputes this
                // without Progress when a run starts.
                mainStepCount = trasferContents.Where(x => (x.Status == TrasferStatus.Cancel || x.Status == TrasferStatus.Waiting || x.Status == TrasferStatus.Progress)).Count();
                // Only MainStepCount is notified; the setter raises no change for TrasferContents
                // itself.
                OnPropertyChanged(() => MainStepCount);

            }
        }

        private TrasferContentItem selectedContent;

        private bool isAniFileTransferVisible;
        public bool IsAniFileTransferVisible
        {
            get { return isAniFileTransferVisible; }
            set
            {

                if (isAniFileTransferVisible == value) return;
                isAniFileTransferVisible = value;
                OnPropertyChanged(() => IsAniFileTransferVisible);

            }
        }

        /// <summary>
        /// With nothing selected the cover is null and BookTitle is an empty string.
        /// </summary>
        public ImageSource BookCoverImage
        {
            get
            {
                if (selectedContent == null) return null;
                return selectedContent.BookCoverImage;
            }
        }
        public string BookTitle
        {
            get
            {
                if (selectedContent == null) return string.Empty;
                return selectedContent.Title;
            }
        }

        /// <summary>
        /// The setter raises change notices for the cover and title shown on the page, not for
        /// SelectedContent itself.
        /// </summary>
        public TrasferContentItem SelectedContent
        {
            get { return selectedContent; }
            set
            {
                selectedContent = value;
                OnPropertyChanged(() => BookCoverImage);
                OnPropertyChanged(() => BookTitle);
            }
        }

        private bool isFileDownloadVisible;
        public bool IsFileDownloadVisible
        {
            get { return isFileDownloadVisible; }
            set
            {
                if (isFileDownloadVisible == value) return;
                isFileDownloadVisible = value;
                OnPropertyChanged(() => IsFileDownloadVisible);
            }
        }

        private bool isTransfering=false;
        /// <summary>
        /// The setter notifies CanClose too, since it is the negation of this flag.
        /// </summary>
        public bool IsTransfering
        {
            get { return isTransfering; }
            set
            {
                isTransfering = value;
                OnPropertyChanged(() => IsTransfering);
                OnPropertyChanged(() => CanClose);
            }
        }

        public bool CanClose { get { return !isTransfering; } }




        private string mainProgressDesc;
        public string MainProgressDesc
        {
            get { return mainProgressDesc; }
            set
            {
                mainProgressDesc = value;
                OnPropertyChanged(() => MainProgressDesc);
            }
        }
        private string subProgressDesc;
        public string SubProgressDesc
        {
            get { return subProgressDesc; }
            set
            {
                subProgressDesc = value;
                OnPropertyChanged(() => SubProgressDesc);
            }
        }

        private int mainStepCount = 0;
        public int MainStepCount { get { return mainStepCount; } }

        /// <summary>
        /// Step 1 means no step of the run has finished yet; each Processing report adds one.
        /// </summary>
        private int nextStep = 1;
        public int NextStep
        {
            get { return nextStep; }
            set
            {
                if (nextStep == value) return;
                nextStep = value;
                OnPropertyChanged(() => ProgressPersent);
                OnPropertyChanged(() => ProgressOnePercent);
            }
        }

        /// <summary>
        /// Overall percent, counted as three steps per title. With MainStepCount 2 and NextStep 4:
        /// (4 - 1) / (2 * 3) * 100 = 50.
        /// </summary>
        public int ProgressPersent
        {
            get
            {
                if (MainStepCount == 0) return 0;
                return Convert.ToInt32((Convert.ToDouble(NextStep - 1) / (Convert.ToDouble(MainStepCount) * 3)) * 100);
            }
        }
        /// <summary>
        /// Percent within the current title. NextStep 5 gives (4 % 3) / 3.0 * 100 = 33.3, which
        /// Convert.ToInt32 rounds to 33; NextStep 4 gives 0.
        /// </summary>
        public int ProgressOnePercent
        {
            get
            {
                if (MainStepCount == 0) return 0;
                return Convert.ToInt32(((NextStep - 1) % 3) / 3.0 * 100);
            }
        }

        /// <summary>
        /// Each read flips the value between "0" and "1", starting with "0", so every change notice
        /// for InitStep hands a bound view a different value than the last read.
        /// </summary>
        public string InitStep
        {
            get
            {
                if (initStep == "1") initStep = "0";
                else initStep = "1";

                return initStep;
            }
        }
        private string initStep = "1";

        // 콘텐츠 Index 
        private int currentTransferIndex = 1;
        // 진행중인 콘텐츠 개수
        private List<TrasferContentItem> transferItems = new List<TrasferContentItem>();
        // 메시지 박스 출력을 위함!
        private MessageStruct messageInfo = new MessageStruct();

        /// <summary>
        /// Never assigned in this class; only its change notice is raised, as a request to close
        /// the page.
        /// </summary>
        public int PageClose { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Yields every cached item, or a single null element when the cache is null, so the result
        /// is never empty.
        /// </summary>
        private IEnumerable<TransferContentInfoModel> getContenInfo(ICollection<TransferContentInfoModel> itemsCache)
        {
            if (itemsCache != null)
            {
                foreach (var item in itemsCache)
                    yield return item;
            }
            else
                yield return null;
        }

        // eBook 만 다운로드 가능!.. (.pdf 또는 .epub 전자책만 아니면 false] 리턴 
        private bool IsValidTransferMediaType(ContentEntry entry)
        {
            // True as soon as one media entry is a PDF or ePUB book; an entry with no media
            // returns false.
            foreach (IMedia media in entry.Rental.Content.Media)
            {
                if (media is IPdfBook || media is IEpubBook) return true;

            }
            return false;
        }

        private bool CheckTransferSize()
        {
            double transSize = 0;

            // Only titles not yet sent in a run (Waiting or Cancel) count toward the needed space.
            IEnumerable<TrasferContentItem> Items = trasferContents.Where(x => (x.Status == TrasferStatus.Cancel || x.Status == TrasferStatus.Waiting));

            IMedia media = null;

            foreach (TrasferContentItem item in Items)
            {
                if (item.MediaType == "PDF")
                {
                    // Single requires exactly one IPdfBook among the rental's media, and throws
                    // when there is none or more than one.
                    media = item.Source.Rental.Content.Media.Where(m => m is IPdfBook).Single();
                }
                else if (item.MediaType == "ePUB")
                {
                    media = item.Source.Rental.Content.Media.Where(m => m is IEpubBook).Single();
                }
                // Media sizes are summed first and converted once after the loop.
                transSize += media.Size;
            }
            // The sum is divided by 1024 twice, so 3,145,728 becomes 3, before it is compared with
            // the device's FreeDiskSize.
            transSize = (transSize / 1024) / 1024;

            // Free space equal to the needed size also fails the check.
            if (deviceManager.Device.FreeDiskSize <= transSize)
            {
                //다운로드를 선택한 콘텐츠의 용량이 단말의 여유공간을 초과 했습니다. 다시 선택해 주세요!
                return false;
            }
            return true;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// 콘텐츠 대기리스트 생성
        /// </summary>
        public void CreateContentItem(ContentEntry[] contents)
        {
            // The same collection instance is reused, so views bound to it see the items replaced
            // in place.
            trasferContents.Clear();
            var startIndex = 1;

            // The device's supported media types go to each item, which builds its MediaList from
            // them.
            var supports = deviceManager.GetDeviceMediaTypes();

            foreach (var entry in contents)
            {
                // .pdf /.epub 가 아닌 책 들은 List 에서 제외!..
                if (IsValidTransferMediaType(entry))
                {
                    var newItem = new TrasferContentItem(entry, startIndex, supports);

                    // Titles left with no usable media are skipped, and startIndex advances only
                    // on add, so indexes stay 1, 2, 3 with no gaps.
                    if (newItem.MediaList.Count >= 1)
                    {
                        trasferContents.Add(newItem);
                        startIndex++;
                    }
                }
            }

            // Selects the first queued title, or null when none qualified.
            SelectedContent = trasferContents.FirstOrDefault();
            // Assigning the same instance runs the setter, which recounts MainStepCount and
            // notifies it.
            TrasferContents = trasferContents;
        }

        #endregion

        #region DeleteContentCommand

        [CanExecute(CommandName = DeleteContentCommandName)]
        private bool CanDeleteContent()
        {
            // Deleting is blocked while a run is active, since transferItems holds references to
            // the queued entries.
            return (!isTransfering);
        }

        [Execute(CommandName = DeleteContentCommandName, AsyncMode = AsyncMode.Sync)]
        private void ExecuteDeleteContent()
        {
            // Nothing happens without a selection.
            if (selectedContent == null) return;

            var msgbox = ApplicationServiceManager.Get<IMessageBox>();

            MessageBoxResult result = msgbox.Show(this, "\r\n              삭제하시겠습니까?               \r\n",
                                                        "전자도서관 안내",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question,
                                                        MessageBoxResult.Yes);

            if (result != MessageBoxResult.Yes) return;

            // Indexes are shifted before removing so later titles close the gap left by the
            // removed one.
            SetIndexContents(selectedContent.Index);

            trasferContents.Remove(selectedContent);

        }

        /// <summary>
        /// Lowers every Index above the removed one. With 1, 2, 3 and index 2 removed, the title at
        /// 3 becomes 2.
        /// </summary>
        private void SetIndexContents(int index)
        {
            foreach (var item in TrasferContents)
            {
                if (item.Index > index)
                {
                    item.Index -= 1;
                }
            }

        }
        public System.Windows.Input.ICommand DeleteContent { get; set; }

        #endregion

        #region SendTransferCommand


        [CanExecute(CommandName = SendtoDeviceCommandName)]
        private bool CanSendtoDevice()
        {
            // Needs a connected device and no run in progress.
            if (deviceManager.Device == null || isTransfering )
                return false;

            // Needs at least one title that is Waiting or was cancelled earlier; Completed and
            // Failed titles are not sent again.
            var pendingCount = trasferContents.Where(x => (x.Status == TrasferStatus.Cancel || x.Status == TrasferStatus.Waiting)).Count();

            if (pendingCount < 1)
                return false;

            return true;

        }

        [Execute(CommandName = SendtoDeviceCommandName)]
        private void ExecuteSendtoDevice()
        {
            Transfer();
        }

        #endregion

        #region CancelSendtoDeviceCommand

        [CanExecute(CommandName = CancelSendtoDeviceCommandName)]
        private bool CanCancelSendtoDevice()
        {
            // Cancel is always enabled; the execute method decides between stopping a run and
            // closing the page.
            return true;
        }

        [Execute(CommandName = CancelSendtoDeviceCommandName)]
        private void ExecuteCancelSendtoDevice()
        {
            // The transfer animation is hidden before the prompt, whether or not the user
            // confirms.
            IsAniFileTransferVisible = false;
            if (isTransfering)
            {
                IMessageBox msgbox = ApplicationServiceManager.Get<IMessageBox>();

                MessageBoxResult result = msgbox.Show(this, "단말전송을 취소하시겠습니까?",
                                                            "전자도서관",
                                                            MessageBoxButton.YesNo, MessageBoxImage.Question,
                                                            MessageBoxResult.Yes);

                if (result != MessageBoxResult.Yes) return;
                // Cancelling goes through the progress model; the Cancelled report then reaches
                // OnProgressPropertyChanged, which resets the state.
                progressModel.Cancel.Execute(null);
            }
            else
            {
                // With no run active, cancelling asks the page to close.
                OnPropertyChanged(() => PageClose);
            }
        }
        #endregion

        #region Device Object
        private IDeviceManager deviceManager;

        /// <summary>
        /// The setter raises no change notice, so the Device* properties are not refreshed when the
        /// manager is replaced.
        /// </summary>
        public IDeviceManager DeviceManager
        {
            get { return deviceManager; }
            set
            {
                if (deviceManager == value) return;
                deviceManager = value;
            }
        }

        public string DeviceDisplayName
        {
            get
            {
                if (deviceManager == null || deviceManager.Device == null) return string.Empty;
                return deviceManager.Device.DisplayName;
            }
        }

        public string DeviceVendorName
        {
            get
            {
                if (deviceManager == null || deviceManager.Device == null) return string.Empty;
                return deviceManager.Device.VendorName;
            }
        }

        public string DeviceDiskSizeDesc
        {
            get
            {
                if (deviceManager == null || deviceManager.Device == null) return string.Empty;
                // Used and total size, each divided by 1024. FullDiskSize 16384 and FreeDiskSize
                // 4096 give "(12GB/ 16GB)".
                return string.Format("({0}GB/ {1}GB)", (deviceManager.Device.FullDiskSize - deviceManager.Device.FreeDiskSize) / 1024.00, deviceManager.Device.FullDiskSize / 1024.00);
            }
        }

        public double DeviceDiskSizeRatio
        {
            get
            {
                if (deviceManager == null || deviceManager.Device == null) return 0;

                // Used share of the disk in percent; 16384 total with 4096 free gives 0.75,
                // returned as 75. The cast makes it floating division, so a zero FullDiskSize
                // gives NaN or infinity rather than an exception.
                var ratio = (double)(deviceManager.Device.FullDiskSize - deviceManager.Device.FreeDiskSize) / deviceManager.Device.FullDiskSize;
                return (ratio * 100.0);
            }
        }

        /// <summary>
        /// The constructor subscribes to the device manager, which keeps this model reachable until
        /// the handler is removed here.
        /// </summary>
        public void SetFreeEvent()
        {
            deviceManager.PropertyChanged -= OnDevicePropertyChanged;
        }

        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs ev)
        {
            // Only changes to the Device property are handled, covering both connect and
            // disconnect.
            if (ev.PropertyName == PropertyName.Of(() => deviceManager.Device))
            {
                if (deviceManager.Device == null)
                {
                    // The disconnect message is stored and shown later by the timer tick, on the
                    // timer's dispatcher thread.
                    messageInfo.Message = "단말기 연결이 종료 되었습니다.";
                    messageInfo.Caption = "전자도서관 e서재";
                    messageInfo.BoxImage = MessageBoxImage.Error;
                    messageTimer.Dispatcher.DispatchIfNeed(() =>
                    {
                        messageTimer.Start();
                        // The close request is raised right after the timer starts, without
                        // waiting for the message to be dismissed.
                        OnPropertyChanged(() => PageClose);

                    });

                }
                else
                {
                    // On a new connection the step counter is reset and every device-bound
                    // property is notified so the page shows the new device.
                    NextStep = 1;
                    OnPropertyChanged(() => DeviceDiskSizeRatio);
                    OnPropertyChanged(() => DeviceDiskSizeDesc);
                    OnPropertyChanged(() => DeviceVendorName);
                    OnPropertyChanged(() => DeviceDisplayName);
                }
            }

        }
        #endregion

        #region Transfer

        /// <summary>
        /// 단말 이송
        /// </summary>
        private void Transfer()
        {
            // The animation flag is set before the checks below.
            IsAniFileTransferVisible = true;

            if (!CanSendtoDevice())
                return;

            var serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            // Nothing is sent without a service manager and a current user.
            if (serviceManager == null || serviceManager.CurrentUser == null)
            {
                return;
            }

            // Reading InitStep through this notice flips its value for the view.
            OnPropertyChanged(() => InitStep);

            // The space check runs before any state changes, so a failed check leaves the queue as
            // it was.
            if (!CheckTransferSize())
            {
                var msgbox = ApplicationServiceManager.Get<IMessageBox>();
                msgbox.Show(this, "단말기 여유공간이 부족합니다.",
                                 "Error",
                                 MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            IsTransfering = true;
            // Each run counts its steps from the start, over the titles it queues (Waiting or Cancel).
            NextStep = 1;
            // The step count for this run covers only Waiting and Cancel titles, unlike the
            // TrasferContents setter, which also counts Progress.
            mainStepCount = trasferContents.Where(x => (x.Status == TrasferStatus.Cancel || x.Status == TrasferStatus.Waiting)).Count();
            // The label starts at title 1 of the run, e.g. "(1/3)".
            MainProgressDesc = string.Format("({0}/{1})", 1, MainStepCount);

            // Null when no title is pending; CanSendtoDevice has already ensured at least one.
            SelectedContent = trasferContents.Where(x => (x.Status == TrasferStatus.Cancel || x.Status == TrasferStatus.Waiting)).FirstOrDefault();

            // Each run gets its own progress model; its Progress changes drive the rest of the run
            // through OnProgressPropertyChanged.
            progressModel = new ProgressViewModel();
            progressModel.PropertyChanged += new PropertyChangedEventHandler(OnProgressPropertyChanged);

            // The run works on this snapshot, so later edits to TrasferContents do not change
            // which titles are sent.
            transferItems = trasferContents.Where(x => (x.Status == TrasferStatus.Cancel || x.Status == TrasferStatus.Waiting)).ToList();

            // Resetting to 1 makes AsyncTransfer begin with the first title of the snapshot.
            currentTransferIndex = 1;
            AsyncTransfer(currentTransferIndex, progressModel);
        }

        private BackgroundWorker transferWorker;
        private ProgressViewModel progressModel = null;
        private void OnProgressPropertyChanged(object sender, PropertyChangedEventArgs ev)
        {
            if (ev.PropertyName == "Progress")
            {
                // Only DownloadProgress reports are handled; any other progress type is ignored.
                if (!(progressModel.Progress is DownloadProgress)) return;
                var downloadProgress = (DownloadProgress)progressModel.Progress;
                if (downloadProgress.Process == DownloadProgressStatus.Processing)
                {
                    // Each Processing report adds one step, which moves both percent properties.
                    SubProgressDesc = downloadProgress.ProcessDescription;
                    NextStep = NextStep + 1;
                }
                else if (downloadProgress.Process == DownloadProgressStatus.Cancelled)
                {
                    // A cancel marks the current title Cancel, so CanSendtoDevice and the next run
                    // include it again.
                    IsAniFileTransferVisible = false;
                    messageInfo.Message = "단말 전송이 취소되었습니다.";
                    messageInfo.Caption = "전자도서관";
                    messageInfo.BoxImage = MessageBoxImage.Error;
                    selectedContent.Status = TrasferStatus.Cancel;
                    IsTransfering = false;
                    OnPropertyChanged(() => InitStep);
                    // The message box is shown by the timer tick rather than here, on the timer's
                    // dispatcher thread.
                    messageTimer.Dispatcher.DispatchIfNeed(() =>
                    {
                        messageTimer.Start();
                    });

                    // The counter goes back to 1, so both percents return to 0.
                    NextStep = 1;
                }
                else if (downloadProgress.Process == DownloadProgressStatus.Failed)
                {
                    // The failure text from the report becomes the message, and the current title
                    // is marked Failed, so a later run skips it.
                    messageInfo.Message = downloadProgress.ProcessDescription;
                    messageInfo.Caption = "전자도서관";
                    messageInfo.BoxImage = MessageBoxImage.Error;
                    selectedContent.Status = TrasferStatus.Failed;
                    IsTransfering = false;
                    OnPropertyChanged(() => InitStep);
                    messageTimer.Dispatcher.DispatchIfNeed(() =>
                    {
                        messageTimer.Start();
                    });

                }
                else if (downloadProgress.Process == DownloadProgressStatus.Completed)
                {

                    // AsyncTransfer has already advanced currentTransferIndex past the title that
                    // just finished. With 2 titles: after the first it is 2, so the next title
                    // starts; after the second it is 3, which is greater than 2, so the run ends.
                    if (currentTransferIndex > transferItems.Count)
                    {
                        // MainStepCount here is the number of titles sent in this run.
                        messageInfo.Message = string.Format("총 {0}개의 eBook 다운로드가 완료되었습니다.", MainStepCount);
                        messageInfo.Caption = "단말 전송 완료";
                        messageInfo.BoxImage = MessageBoxImage.Information;
                        selectedContent.Status = TrasferStatus.Completed;
                        IsTransfering = false;
                        OnPropertyChanged(() => InitStep);
                        var msgbox = ApplicationServiceManager.Get<IMessageBox>();
                        MessageBoxResult result = msgbox.Show(this, messageInfo.Message,
                                                         messageInfo.Caption,
                                                         MessageBoxButton.OK, messageInfo.BoxImage,
                                                        MessageBoxResult.OK);

                        if (result == MessageBoxResult.Yes)
                        {
                            this.DispatchIfNeed(() =>
                            {
                                OnPropertyChanged(() => PageClose);
                            });

                            NextStep = 1;
                        }

                    }
                    else
                    {
                        // currentTransferIndex already points at the next title, so the label shows
                        // the number of the title about to start.
                        MainProgressDesc = string.Format("({0}/{1})", currentTransferIndex, MainStepCount);
                        // The finished title is marked Completed before the next one is made
                        // current.
                        selectedContent.Status = TrasferStatus.Completed;
                        // The next title is started on the timer's dispatcher thread. AsyncTransfer
                        // sets SelectedContent and reads Application.Current.MainWindow there.
                        messageTimer.Dispatcher.DispatchIfNeed(() =>
                        {

                            // currentTransferIndex is read when this delegate runs, not when it is
                            // queued.
                            AsyncTransfer(currentTransferIndex, progressModel);

                        });
                    }
                }
                else if (downloadProgress.Process == DownloadProgressStatus.DeviceNotFound)
                {
                    // A missing device ends the run without changing any title's status or showing
                    // a message.
                    OnPropertyChanged(() => InitStep);
                    IsTransfering = false;
                }
            }
        }

        /// <summary>
        /// 비동기 단말 이송
        /// </summary>
        /// <param name="transferIndex">다운로드 List Index(1부터 시작!)</param>
        /// <param name="progress">ProcessBar</param>
        private void AsyncTransfer(int transferIndex, IProgressMonitor progress)
        {
            // transferIndex is 1-based. Any call past the end of transferItems does nothing.
            if (transferIndex > transferItems.Count) return;

            // Incremented before the transfer starts, so the completion handler compares the index
            // of the next title with the list size.
            currentTransferIndex++;
            IMedia media = null;

            // Converts the 1-based index to a list position.
            var contentItem = transferItems[transferIndex - 1];
            IContentRental rental = contentItem.Source.Rental;
            IContent content = rental.Content;

            SelectedContent = contentItem;
            // Marked Progress before the media lookup, so the title shows as in progress even if
            // no transfer is started below.
            selectedContent.Status = TrasferStatus.Progress;


            if (contentItem.MediaType == "PDF")
            {

                // This requires exactly one IPdfBook in the content. Single throws otherwise.
                media = content.Media<IPdfBook>().Single();
            }
            else if (contentItem.MediaType == "ePUB")
            {
                media = content.Media<IEpubBook>().Single();
            }

            // A MediaType other than "PDF" or "ePUB" leaves media null, and then no transfer
            // starts and no progress is reported.
            if (media != null)
            {
                // A device lost at this point is reported as a failure through the same progress
                // path, so OnProgressPropertyChanged ends the run.
                if (DeviceManager.Device == null)
                {
                    progress.Report(DownloadProgress.Failed("단말기를 연결해 주세요."));
                    return;
                }

                // Dynamic access lets Resources be read from the main window without a cast; this
                // needs the call to run on the UI thread.
                dynamic win = System.Windows.Application.Current.MainWindow;

                // Looks up the bookstand page model through the DataContext of the "BookstandPage"
                // resource.
                BookstandPageModel vm = (BookstandPageModel)win.Resources["BookstandPage"].DataContext;

                if (vm != null)
                {
                    // Reads the Pdf source when it is set and otherwise the Epub source, so at
                    // least one of them must be non-null whenever DocumentSource is set.
                    if (vm.DocumentSource != null && Equals(vm.PdfDocumentSource != null ? vm.PdfDocumentSource.Content.ContentId : vm.EpubDocumentSource.Content.ContentId, content.ContentId))
                    {
                        if (Equals(vm.PdfDocumentSource != null ? vm.PdfDocumentSource.Media.MediaId : vm.EpubDocumentSource.Media.MediaId, media.MediaId))
                        {
                            // When the bookstand shows this same content and media, its
                            // DocumentSource is cleared before the transfer starts.
                            vm.DocumentSource = null;
                        }
                    }
                }

                // The device transfer runs on a thread-pool task; its reports come back through
                // progress, not through the task.
                Task.Factory.StartNew(() => DeviceManager.Device.Transfer(rental, media, progress));
            }
        }

        #endregion

        #region MessageBox Timer
        System.Windows.Threading.DispatcherTimer messageTimer;
        private void SetMessageBoxTimer()
        {
            messageTimer = new System.Windows.Threading.DispatcherTimer();
            // A 10 ms interval, so a message is shown almost as soon as Start is called.
            messageTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            messageTimer.IsEnabled = true;
            messageTimer.Tick += new EventHandler(TimerClock_Tick);
            // Stopped right after setup; it runs only when a handler calls Start.
            messageTimer.Stop();
        }
        private void TimerClock_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each Start produce one message box.
            messageTimer.Stop();
            IMessageBox msgbox = ApplicationServiceManager.Get<IMessageBox>();
            // Shows whatever messageInfo holds at tick time, so a message written after Start but
            // before the tick replaces the earlier one.
            MessageBoxResult result = msgbox.Show(this, messageInfo.Message,
                                                        messageInfo.Caption,
                                                        MessageBoxButton.OK, messageInfo.BoxImage,
                                                        MessageBoxResult.OK);
            // With no title selected (an empty list), only the message is shown.
            if (selectedContent != null && selectedContent.Status == TrasferStatus.Cancel)
            {
                if (result == MessageBoxResult.Yes)
                {
                    OnPropertyChanged(() => PageClose);
                }
            }

        }
        #endregion

        #region MessageStruct

        /// <summary>
        /// Holds the message, caption and icon for the next timer tick; messageInfo is updated
        /// field by field in place.
        /// </summary>
        internal struct MessageStruct
        {
            internal string Message;
            internal string Caption;
            internal MessageBoxImage BoxImage;
        }
        #endregion
    }
}
