/*
 * Page model for the reading view: it holds the open document, reports whether it is a PDF or EPUB
 * source, and keeps toolbar, preview pane and preview-scroll state for bound views. A counter of
 * freeze requests rises and falls as the shared busy indicator toggles, and its Any flag surfaces
 * as IsPdfViewerFrozen. Commands are bound by name through Execute attributes. The load command
 * collapses the toolbar five seconds after it runs, and the preview-scroll command captures the
 * scroll viewer that the left and right move commands later scroll.
 */
namespace Allavik.ELibrary.ViewModels.Bookstand
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using Allavik.ELibrary.Models;
    using Allavik.ELibrary.Models.Service;
    using Allavik.Pattern.Mvvm;
    using Allavik.Pattern.Mvvm.ApplicationServices;
    using Allavik.Pattern.State;
    
    public class BookstandPageModel : PageModel
    {
        // 탭 생성시 일어나는 이벤트 key 값
        public const string LoadEventCommandCommandName = "LoadEventCommand";

        public const string PDFPreviewScrollLoadedEventCommandName = "PDFPreviewScrollLoadedEventCommand";

        /// <summary>
        /// Freeze requests are kept as a count, so each busy period adds and removes its own;
        /// IsPdfViewerFrozen reports the counter's Any property.
        /// </summary>
        Counter pdfViewerFreezers;

        /// <summary>
        /// Passes a null main window to the base; hidden from editors.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public BookstandPageModel()
            : this(null)
        {
        }

        public BookstandPageModel(MainWindowModel mainWindow)
            : base(mainWindow)
        {
            pdfViewerFreezers = new Counter();
            // Only a change to the counter's Any property is forwarded, as a change notification
            // for IsPdfViewerFrozen.
            pdfViewerFreezers.PropertyChanged +=
                delegate(object s, PropertyChangedEventArgs e)
                {
                    if (e.PropertyName == PropertyName.Of(() => pdfViewerFreezers.Any))
                    {
                        OnPropertyChanged(() => IsPdfViewerFrozen);
                    }
                };

            // The toolbar starts expanded with its expand button disabled and the preview pane
            // hidden; the load command's timer later collapses the toolbar.
            isToolbarExpanded = true;
            this.isExpandToolbarButtonEnabled = false;
            this.isPreviewPaneVisible = false;
 
            var busyIndicator = ApplicationServiceManager.Get<IBusyIndicator>();

            // Busy tracking is wired only when the busy indicator raises change notifications;
            // otherwise nothing in this class changes the counter.
            if (busyIndicator is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)busyIndicator).PropertyChanged +=
                    delegate(object s, PropertyChangedEventArgs e)
                    {
                        if (e.PropertyName == PropertyName.Of(() => busyIndicator.IsBusy))
                        {
                            // Each busy notification adds one freeze and each idle one removes
                            // one; IsBusy reported true then false moves the count 0 → 1 → 0.
                            if (busyIndicator.IsBusy)
                            {
                                pdfViewerFreezers.Increase();
                            }
                            else
                            {
                                pdfViewerFreezers.Decrease();
                            }
                        }
                    };
            }
        }

        public override bool NeedsAuthentication
        {
            get { return true; }
        }

        public override bool IsAvailable
        {
            get
            {
                // The page is available only when the base allows it and a document has been set.
                return base.IsAvailable && (DocumentSource != null);
            }
        }

        object documentSource;

        public object DocumentSource
        {
            get { return documentSource; }
            set
            {
                // Comparison on object is by reference; assigning the same instance again does
                // nothing.
                if (documentSource == value)
                {
                    return;
                }

                documentSource = value;
                OnPropertyChanged(() => DocumentSource);

                // Setting null leaves IsPdfViewer at its previous value; only a non-null source
                // re-evaluates it.
                if (value != null)
                {
                    if (value is IPdfDocumentSource)
                    {
                        this.IsPdfViewer = true;
                    }
                    else
                    {
                        this.IsPdfViewer = false;
                    }
                }
                
            }
        }

        bool isPdfViewer;

        public bool IsPdfViewer
        {
            get { return isPdfViewer; }
            set
            {
                // Unlike the other setters there is no equality check, so every assignment raises
                // a notification.
                isPdfViewer = value;
                OnPropertyChanged("IsPdfViewer");
            }
        }

        /// <summary>
        /// Both typed views cast the same field; each returns null when there is no document or the
        /// source lacks its interface.
        /// </summary>
        [PropertyDependsOn(new[] { "DocumentSource" })]
        public IPdfDocumentSource PdfDocumentSource
        {
            get { return documentSource as IPdfDocumentSource; }
        }

        [PropertyDependsOn(new[] { "DocumentSource" })]
        public IEpubDocumentSource EpubDocumentSource
        {
            get { return documentSource as IEpubDocumentSource; }
        }


        bool isToolbarExpanded;

        public bool IsToolbarExpanded
        {
            get { return isToolbarExpanded; }
            set
            {
                if (isToolbarExpanded == value)
                {
                    return;
                }

                isToolbarExpanded = value;
                OnPropertyChanged(() => IsToolbarExpanded);
            }
        }

        bool isExpandToolbarButtonEnabled;

        public bool IsExpandToolbarButtonEnabled
        {
            get { return isExpandToolbarButtonEnabled; }
            set
            {
                if (isExpandToolbarButtonEnabled == value)
                {
                    return;
                }

                isExpandToolbarButtonEnabled = value;
                OnPropertyChanged(() => IsExpandToolbarButtonEnabled);
            }
        }

        public bool IsPdfViewerFrozen
        {
            get { return pdfViewerFreezers.Any; }
        }

        [Execute(CommandName = LoadEventCommandCommandName)]
        void ExecuteLoadEventCommand(object parameter, CommandContext context)
        {
            // The timer starts only when the context's ExecutionId is 1; other executions do
            // nothing.
            if (context.ExecutionId == 1)
            {
                var timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(5);
                // After five seconds the tick collapses the toolbar, enables the expand button and
                // disables the timer, so it fires once.
                timer.Tick += (s, e) =>
                    {
                        this.IsToolbarExpanded = false;
                        this.IsExpandToolbarButtonEnabled = true;
                        timer.IsEnabled = false;
                    };
                    timer.IsEnabled = true;
            }
        }

        
        public ICommand LoadEventCommand
        {
            get;
            set;
        }

        ScrollViewer pdfPreviewScrollViewer;
        [Execute(CommandName = PDFPreviewScrollLoadedEventCommandName)]
        void ExecutePDFPreviewScrollLoadedEventCommand(object parameter, CommandContext context)
        {
            // A parameter that is not a ScrollViewer stores null, which turns both move commands
            // into no-ops.
            this.pdfPreviewScrollViewer = parameter as ScrollViewer;
        }

        public ICommand PDFPreviewScrollLoadedEventCommand
        {
            get;
            set;
        }

        public const string PreviewListLeftMoveCommandName = "PreviewListLeftMoveCommand";
        [Execute(CommandName = PreviewListLeftMoveCommandName)]
        void ExecutePreviewListLeftMoveCommand(object parameter, CommandContext context)
        {
            // The scroll is skipped until a viewer has been captured, and while it is not visible.
            if ((this.pdfPreviewScrollViewer != null) && this.pdfPreviewScrollViewer.IsVisible)
            {
                this.pdfPreviewScrollViewer.LineLeft();
            }
        }

        public ICommand PreviewListLeftMoveCommand
        {
            get;
            set;
        }

        public const string PreviewListRightMoveCommandName = "PreviewListRightMoveCommand";
        [Execute(CommandName = PreviewListRightMoveCommandName)]
        void ExecutePreviewListRightMoveCommand(object parameter, CommandContext context)
        {
            // Same guard as the left move, scrolling one line to the right instead.
            if ((this.pdfPreviewScrollViewer != null) && this.pdfPreviewScrollViewer.IsVisible)
            {
                this.pdfPreviewScrollViewer.LineRight();
            }
        }

        public ICommand PreviewListRightMoveCommand
        {
            get;
            set;
        }

        bool isPreviewPaneVisible;

        public bool IsPreviewPaneVisible
        {
            get { return isPreviewPaneVisible; }
            set
            {
                if (isPreviewPaneVisible == value)
                {
                    return;
                }

                isPreviewPaneVisible = value;
                OnPropertyChanged(() => IsPreviewPaneVisible);
            }
        }
    }
}
