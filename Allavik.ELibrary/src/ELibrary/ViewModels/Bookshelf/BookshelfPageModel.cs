/*
 * Runs the bookshelf page of the library window. The constructor builds a filter tree, a fixed
 * list of sort options and the content view, and it needs an IServiceManager and a main window
 * unless it is in design mode. Changes in the filter tree raise SelectedFilterItem again, and
 * changes from the device manager raise the five device properties again. Three commands are
 * paired with their handlers through CommandName attributes: clear search, transfer the selected
 * items to the device, and show device info. A change of sort briefly clears the item selection
 * and restores it, and a drop onto the page runs the Transfer command.
 */
namespace Allavik.ELibrary.ViewModels.Bookshelf
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;
    using Allavik.ELibrary.Models.Components;
    using Allavik.ELibrary.Models.Service;
    using Allavik.Pattern.Mvvm;
    using Allavik.Pattern.Mvvm.ApplicationServices;
    using Allavik.Pattern.Mvvm.DragDrop;
    using Allavik.Pattern.Mvvm.Popup;
    /// <summary>
    /// 책장 페이지에 대한 클래스입니다.
    /// </summary>
    public class BookshelfPageModel : PageModel, IDropTarget
    {
        /// <summary>
        /// 검색어를 취소하는 명령어의 이름입니다.
        /// </summary>
        public const string ClearSearchCommandName = "ClearSearch";

        /// <summary>
        /// 도서를 전송하는 명령어의 이름입니다.
        /// </summary>
        public const string TransferCommandName = "Transfer";

        /// <summary>
        /// Name that pairs the CanExecute and Execute handlers of the device-info command below.
        /// </summary>
        public const string SupportDeviceInfoCommandName = "SupportDeviceInfo";

        /// <summary>
        /// Looked up once in the constructor; the read and unread filter lambdas capture this page
        /// and call it each time they are evaluated.
        /// </summary>
        private IServiceManager serviceManager;
        /// <summary>
        /// Root of the filter tree; its children are what FilterItems returns and its SelectedItem
        /// is what SelectedFilterItem returns.
        /// </summary>
        private FilterItem filterItemTree;
        private ContentItemsView contentItemsView;
        private IEnumerable<SortDescriptionViewModel> sortDescriptions;
        /// <summary>
        /// May be null when no device manager is registered; the device properties then fall back
        /// to null, an empty string or zero.
        /// </summary>
        private IDeviceManager deviceManager;
        /// <summary>
        /// Mirrors contentItemsView.IsEmpty and is updated each time the view raises its
        /// NotFoundText event.
        /// </summary>
        private bool notFoundText;
        private SortDescriptionViewModel selectedSortDescription;
        private string searchText;

        /// <summary>
        /// <see cref="BookshelfPageModel"/> 클래스의 새로운 인스턴스를 초기화합니다.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BookshelfPageModel()
            : this(null)
        {
        }

        /// <summary>
        /// A field initializer runs before either constructor body, so the popup request also
        /// exists on the design-time path.
        /// </summary>
        private InteractionRequest<PopupNotification> _RequestDeviceInfoPopup = new InteractionRequest<PopupNotification>(); 

        /// <summary>
        /// <see cref="BookshelfPageModel"/> 클래스의 새로운 인스턴스를 초기화합니다.
        /// </summary>
        /// <param name="mainWindow">
        /// 페이지가 로드될 창 모델입니다.
        /// </param>
        public BookshelfPageModel(MainWindowModel mainWindow)
            : base(mainWindow)
        {
            // Null is accepted only in design mode, which is where the parameterless constructor
            // passes null.
            if (mainWindow == null
                && !ViewModel.IsInDesignMode)
            {
                throw Error.ArgumentNull("mainWindow");
            }

            // Looked up before the filter tree is built because the read-status filters call it;
            // in design mode it may stay null.
            this.serviceManager = ApplicationServiceManager.Get<IServiceManager>();
            if (this.serviceManager == null
                && !ViewModel.IsInDesignMode)
            {
                throw Error.InvalidOperation();
            }

            // Three top-level entries: a folder that accepts every item, a folder that splits
            // items by read status, and a folder that splits them by media type.
            this.filterItemTree = new FilterItem
            {
                Items =
                    {
                        new FilterItemsFolder
                            {
                                Header = ViewModelStrings.Bookshelf_AllFilterHeader,
                                Filter = (c) => true
                            },
                        new FilterItemsFolder
                            {
                                Header = "읽은 상태별 도서",
                                IsExpanded = true,
                                Items = 
                                {
                                    new FilterItem
                                        {
                                            // Read status is asked of the service manager for each
                                            // content, so the result can change while the tree
                                            // stays the same.
                                            Header = "읽은 도서",
                                            Filter = (c) => this.serviceManager.IsContentUsed(c.Model<IContent>()),
                                        },
                                    new FilterItem
                                        {
                                            Header = "읽지 않은 도서",
                                            Filter = (c) => !this.serviceManager.IsContentUsed(c.Model<IContent>()),
                                        }
                                }
                            },
                        new FilterItemsFolder
                            {
                                Header = "분야별 도서",
                                IsExpanded = true,
                                Items =
                                {
                                    new MediaTypeFilterItem<IBook>
                                    {
                                        Header = ViewModelStrings.Bookshelf_BookMediaFilterHeader
                                    },
                                    new MediaTypeFilterItem<IAudio>
                                    {
                                        Header = ViewModelStrings.Bookshelf_AudioMediaFilterHeader
                                    },
                                    new MediaTypeFilterItem<IVideo>
                                    {
                                        Header = ViewModelStrings.Bookshelf_VideoMediaFilterHeader
                                    }
                                }
                            }
                    }
            };

            // Subscribed before the first entry is selected below.
            this.filterItemTree.PropertyChanged += this.OnFilterItemTreePropertyChanged;

            // The first top-level entry is the accept-all folder; FirstOrDefault keeps an empty
            // tree from throwing.
            var selectedItem = filterItemTree.Items.FirstOrDefault();
            if (selectedItem != null)
            {
                selectedItem.IsSelected = true;
            }

            this.contentItemsView = new ContentItemsView(this);
            this.contentItemsView.NotFoundText += this.contentItemsView_NotFoundText;
            // Rent date sorts newest first; the other three use the default direction of
            // SortDescriptionViewModel.
            var sortDescriptions = new SortDescriptionViewModel[]
            {
                new SortDescriptionViewModel("Rent", ListSortDirection.Descending) { Label = ViewModelStrings.Bookshelf_RentDateDescriptionLabel },
                new SortDescriptionViewModel("RemainingTime") { Label = ViewModelStrings.Bookshelf_ReturnDateDescriptionLabel },
                new SortDescriptionViewModel("Title") { Label = ViewModelStrings.Bookshelf_TitleSortDescriptionLabel },
                new SortDescriptionViewModel("Author") { Label = ViewModelStrings.Bookshelf_AuthorSortDescriptionLabel }
            };

            // Wrapped as read-only, so callers of SortDescriptions cannot add or remove options.
            this.sortDescriptions = sortDescriptions.ToList().AsReadOnly();
            // Set on the field, so no change notification is raised during construction; the
            // default is the rent-date option.
            this.selectedSortDescription = this.sortDescriptions.FirstOrDefault();

            // Unlike the service manager, a missing device manager does not throw here.
            this.deviceManager = ApplicationServiceManager.Get<IDeviceManager>();
            if (this.deviceManager != null)
            {
                this.deviceManager.PropertyChanged += this.OnDevicePropertyChanged;
            }
        }

        /// <summary>
        /// Tells the view whether the filtered content view is empty; the setter raises
        /// PropertyChanged only when the value actually changes.
        /// </summary>
        public bool NotFoundText
        {
            get { return this.notFoundText; }
            set
            {
                if (this.notFoundText == value)
                {
                    return;
                }

                this.notFoundText = value;
                this.OnPropertyChanged(() => this.NotFoundText);
            }
        }

        /// <summary>
        /// Reads IsEmpty from the view instead of the event arguments, so the property reflects the
        /// view's state at the moment of the event.
        /// </summary>
        private void contentItemsView_NotFoundText(object sender, EventArgs e)
        {
            this.NotFoundText = this.contentItemsView.IsEmpty;
        }

        /// <summary>
        /// A null or empty property name means that all properties changed, so that case also
        /// raises SelectedFilterItem; SelectedFilterItemPath is declared dependent on it.
        /// </summary>
        private void OnFilterItemTreePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FilterItem filterItem = (FilterItem)sender;

            if (String.IsNullOrEmpty(e.PropertyName) ||
                e.PropertyName == PropertyName.Of(() => filterItem.SelectedItem))
            {
                this.OnPropertyChanged(() => this.SelectedFilterItem);
            }
        }

        /// <summary>
        /// 현재 페이지에 접근하기 위해 인증이 필요한지 여부를 가져옵니다.
        /// </summary>
        /// <value>
        /// <c>true</c>이면 현재 페이지에 접근하기 위해 인증이 필요하고, 
        /// <c>false</c>이면 현재 페이지에 접근하기 위해 인증이 필요하지 않습니다.
        /// </value>
        public override bool NeedsAuthentication
        {
            get { return true; }
        }

        /// <summary>
        /// 콘텐츠 목록을 가져옵니다.
        /// </summary>
        /// <value>
        /// <see cref="ContentItemsView"/>입니다.
        /// </value>
        public ContentItemsView ContentItemsView
        {
            get { return this.contentItemsView; }
        }

        /// <summary>
        /// 선택된 <see cref="FilterItem"/>을 가져옵니다.
        /// </summary>
        public FilterItem SelectedFilterItem
        {
            get { return this.filterItemTree.SelectedItem; }
        }

        /// <summary>
        /// 선택된 <see cref="FilterItem"/>에 대한 경로를 가져옵니다.
        /// </summary>
        [PropertyDependsOn("SelectedFilterItem")]
        public IEnumerable<object> SelectedFilterItemPath
        {
            get
            {
                // With nothing selected, the path is an empty sequence.
                if (this.SelectedFilterItem == null)
                {
                    yield break;
                }

                bool firstItem = true;
                // Skips the first element of the path and puts a separator between neighbouring
                // items, never before the first or after the last; a path A, B, C yields B,
                // separator, C.
                foreach (var item in this.SelectedFilterItem.Path.Skip(1))
                {
                    if (!firstItem)
                    {
                        yield return new FilterItemPathSeparator();
                    }

                    yield return item;
                    firstItem = false;
                }
            }
        }

        /// <summary>
        /// 필터 목록을 가져옵니다.
        /// </summary>
        /// <value>
        /// <see cref="ICollection{T}"/>입니다.
        /// </value>
        public ICollection<FilterItem> FilterItems
        {
            get { return this.filterItemTree.Items; }
        }

        /// <summary>
        /// 정렬 속성 목록을 가져옵니다.
        /// </summary>
        /// <value>
        /// <see cref="IEnumerable{T}"/>입니다.
        /// </value>
        public IEnumerable<SortDescriptionViewModel> SortDescriptions
        {
            get { return this.sortDescriptions; }
        }

        /// <summary>
        /// 선택된 정렬 속성을 가져오거나 설정합니다.
        /// </summary>
        /// <value>
        /// <see cref="SortDescriptionViewModel"/>입니다.
        /// </value>
        public SortDescriptionViewModel SelectedSortDescription
        {
            get { return this.selectedSortDescription; }
            set
            {
                // Uses the == operator, which is reference equality unless
                // SortDescriptionViewModel overloads it.
                if (this.selectedSortDescription == value)
                {
                    return;
                }

                this.selectedSortDescription = value;
                // The constructor deselects every selected item before the notification and
                // Dispose selects them again at the end of the block, so the re-sort runs with no
                // selection and the user's selection is restored afterwards.
                using (new PreserveContentItemsSelection(this))
                {
                    this.OnPropertyChanged(() => this.SelectedSortDescription);
                }
            }
        }

        /// <summary>
        /// 콘텐츠를 검색하기 위한 검색어를 가져오거나 설정합니다.
        /// </summary>
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                // Null and an empty string differ here, so clearing a null search to empty still
                // raises a notification.
                if (this.searchText == value)
                {
                    return;
                }

                this.searchText = value;
                this.OnPropertyChanged(() => this.SearchText);
            }
        }

        /// <summary>
        /// Tries the lookup again when the constructor found nothing and stores the result in the
        /// field that the device properties read; no PropertyChanged handler is attached to a
        /// manager found here.
        /// </summary>
        public IDeviceManager DeviceManager
        {
            get
            {
                if (this.deviceManager == null)
                {
                    this.deviceManager = ApplicationServiceManager.Get<IDeviceManager>();
                }
                return this.deviceManager;
            }
        }

        /// <summary>
        /// Settable, so the view may replace the request object; ExecuteSupportDeviceInfo raises
        /// whichever instance is current.
        /// </summary>
        public InteractionRequest<PopupNotification> RequestDeviceInfoPopup
        {
            get { return this._RequestDeviceInfoPopup; }
            set { this._RequestDeviceInfoPopup = value; }
        }
        #region ClearSearch command
        /// <summary>
        /// Always allowed, even when SearchText is already empty.
        /// </summary>
        [CanExecute(CommandName = ClearSearchCommandName)]
        private bool CanExecuteClearSearchCommand(object parameter, CommandQueryContext context)
        {
            return true;
        }

        [Execute(CommandName = ClearSearchCommandName)]
        private void ExecuteClearSearchCommand(object parameter, CommandContext context)
        {
            // Sets an empty string rather than null, so a bound text box shows nothing.
            this.SearchText = string.Empty;
        }

        /// <summary>
        /// 검색어를 취소하는 명령을 가져오거나 설정합니다.
        /// </summary>
        public ICommand ClearSearch { get; set; }
        #endregion

        #region Transfer command
        /// <summary>
        /// Builds the same query that CanTransfer and ExecuteTransfer build inline.
        /// </summary>
        [Obsolete]
        private IEnumerable<ContentEntry> TransferEntriesQuery
        {
            get
            {
                return from e in this.contentItemsView.Cast<ContentItemModel>()
                       where e.IsSelected
                          && e.CanExecute(TransferCommandName)
                       select new ContentEntry(e.Model<IContentRental>(), e.CoverImageSource);
            }
        }

        [CanExecute(CommandName = TransferCommandName)]
        private bool CanTransfer(object parameter, CommandQueryContext context)
        {
            // Without a connected device the command is disabled before any item is enumerated.
            if (this.deviceManager == null
                || this.deviceManager.Device == null)
            {
                return false;
            }

            // The query is deferred; Any below stops at the first item that matches.
            var entries = from e in this.contentItemsView.Cast<ContentItemModel>()
                          where e.IsSelected
                          && e.CanExecute(TransferCommandName)
                          select new ContentEntry(e.Model<IContentRental>(), e.CoverImageSource);

            // The service check runs first, so the items are not enumerated when no
            // IContentTransfer is registered.
            return ApplicationServiceManager.Get<IContentTransfer>() != null 
                && entries.Any();
        }

        [Execute(CommandName = TransferCommandName)]
        private void ExecuteTransfer(object parameter, CommandContext context)
        {
            // Takes the selected items whose own transfer command can run.
            IEnumerable<ContentEntry> entries = from e in this.contentItemsView.Cast<ContentItemModel>()
                                                where e.IsSelected
                                                && e.CanExecute(TransferCommandName)
                                                select new ContentEntry(e.Model<IContentRental>(), e.CoverImageSource);

            // ToArray passes a fixed snapshot of the selection; CanTransfer is the method that
            // checks this service exists.
            ApplicationServiceManager.Get<IContentTransfer>().Transfer(entries.ToArray());
        }

        /// <summary>
        /// 콘텐츠를 단말기로 전송하는 명령을 가져오거나 설정합니다.
        /// </summary>
        public ICommand Transfer { get; set; }
        #endregion
        #region SupportDeviceInfo command
        [CanExecute(CommandName = SupportDeviceInfoCommandName)]
        private bool CanSupportDeviceInfo(object parameter, CommandQueryContext context)
        {
            // Always enabled, even without a connected device.
            return true;
        }

        [Execute(CommandName = SupportDeviceInfoCommandName)]
        private void ExecuteSupportDeviceInfo(object parameter, CommandContext context)
        {
            // Sends a popup request with a fixed title to whatever handler the view has attached
            // to this request.
            this._RequestDeviceInfoPopup.Raise(new PopupNotification() { Title = "지원 단말기 정보" });
        }

        public ICommand SupportDeviceInfo { get; set; }
        #endregion

        /// <summary>
        /// Returns null when there is no device, while the other device text properties return an
        /// empty string.
        /// </summary>
        public string DeviceImage
        {
            get
            {

                if (this.deviceManager == null
                    || this.deviceManager.Device == null)
                {
                    return null;
                }
                return this.deviceManager.Device.DeviceImageSource.ToString();
            }
        }

        public string DeviceDisplayName
        {
            get
            {
                if (this.deviceManager == null
                    || this.deviceManager.Device == null)
                {
                    return string.Empty;
                }
                return this.deviceManager.Device.DisplayName;
            }
        }

        public string DeviceVendorName
        {
            get
            {
                if (this.deviceManager == null
                    || this.deviceManager.Device == null)
                {
                    return string.Empty;
                }
                return this.deviceManager.Device.VendorName;
            }
        }

        public string DeviceDiskSizeDesc
        {
            get
            {
                if (this.deviceManager == null
                    || this.deviceManager.Device == null)
                {
                    return string.Empty;
                }

                // Both values are divided by 1024 and labelled GB; for a FullDiskSize of 16384 and
                // a FreeDiskSize of 4096 the text is (12GB/ 16GB), and with no format specifier a
                // fraction such as 12.5 prints in full.
                return string.Format("({0}GB/ {1}GB)", (this.deviceManager.Device.FullDiskSize - this.deviceManager.Device.FreeDiskSize) / 1024.0, (this.deviceManager.Device.FullDiskSize / 1024.0));
            }
        }
        
        public double DeviceDiskSizeRatio
        {
            get
            { 
                if (this.deviceManager == null
                    || this.deviceManager.Device == null)
                {
                    return 0;
                }

                // Casting before the division avoids integer division: a full size of 16384 and a
                // free size of 4096 give 12288 / 16384 = 0.75, returned as 75.
                double ratio = (double)(this.deviceManager.Device.FullDiskSize - this.deviceManager.Device.FreeDiskSize) / this.deviceManager.Device.FullDiskSize;

                return ratio * 100;
            }
        }

        /// <summary>
        /// A change of Device, or a change with no property name, raises all five device properties
        /// because each one reads deviceManager.Device.
        /// </summary>
        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IDeviceManager deviceManager = (IDeviceManager)sender;
            if (String.IsNullOrEmpty(e.PropertyName)
                || e.PropertyName == PropertyName.Of(() => deviceManager.Device))
            {
                this.OnPropertyChanged(() => this.DeviceDiskSizeRatio);
                this.OnPropertyChanged(() => this.DeviceDiskSizeDesc);
                this.OnPropertyChanged(() => this.DeviceVendorName);
                this.OnPropertyChanged(() => this.DeviceDisplayName);
                this.OnPropertyChanged(() => this.DeviceImage);
            }
        }

        #region private class PreserveContentItemsSelection

        /// <summary>
        /// Records and clears the selection when constructed and selects the same items again when
        /// disposed; BookshelfPageModel uses it to wrap a sort change.
        /// </summary>
        private class PreserveContentItemsSelection : IDisposable
        {
            private bool isDisposed;

            private List<ContentItemModel> items;

            public PreserveContentItemsSelection(BookshelfPageModel page)
            {
                if (page == null)
                {
                    throw Error.ArgumentNull("page");
                }

                items = new List<ContentItemModel>();

                foreach (ContentItemModel item in page.contentItemsView)
                {
                    if (item.IsSelected)
                    {
                        items.Add(item);
                        // Cleared only after the item has been recorded, so the restore covers
                        // exactly the items that were selected.
                        item.IsSelected = false;
                    }
                }
            }

            /// <summary>
            /// Restores the selection if Dispose was never called; Dispose suppresses finalization,
            /// so this path runs only then.
            /// </summary>
            ~PreserveContentItemsSelection()
            {
                if (isDisposed)
                {
                    // 이 코드가 사용되면 안된다.
                    return;
                }

                Dispose(false);
            }

            public bool IsDisposed
            {
                get { return this.isDisposed; }
            }

            /// <summary>
            /// Restores the selection whether disposing is true or false.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                foreach (ContentItemModel item in this.items)
                {
                    item.IsSelected = true;
                }
            }

            public void Dispose()
            {
                if (this.isDisposed)
                {
                    return;
                }

                // isDisposed is set after the restore; a second Dispose call returns early, so
                // items are not selected twice.
                Dispose(true);
                GC.SuppressFinalize(this);

                isDisposed = true;
            }
        }

        #endregion

        void IDropTarget.DragOver(DropInfo dropInfo)
        {
            // Accepts a single item or a list of items; for any other data the adorner and effects
            // stay as they are.
            if (dropInfo.Data is ContentItemModel || 
                dropInfo.Data is List<ContentItemModel>)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = DragDropEffects.Move;
            }
        }

        void IDropTarget.Drop(DropInfo dropInfo)
        {
            // Ignores the dropped data and runs the Transfer command, which acts on the items
            // currently selected in the content view.
            this.Transfer.Execute(null);
        }
    }
}
