/*
 * Code-behind for a page that hosts a PDF or EPUB viewer beside a collapsible sidebar of tabs, and
 * routes keyboard shortcuts to the viewer that matches the view model's document source. Sidebar
 * width is shared state: prevSidebarWidth keeps the expanded width, so clicking a tab, dragging
 * the splitter or changing IsePubFullScreen can shrink the sidebar to a 31-pixel strip and later
 * restore it at no less than 235. The EPUB viewer is taken from the page resources in the
 * constructor. The PDF viewer, key handler and wheel handler are attached on the first Loaded
 * event. sidebarTabControl and selectedTabItem are filled only when the tab control raises
 * SelectionChanged.
 */
namespace Allavik.ELibrary.Views.Bookstand
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Allavik.ELibrary.Document.Epub;
    using Allavik.ELibrary.Document.Pdf;
    using Allavik.ELibrary.ViewModels;
    using Allavik.ELibrary.ViewModels.Bookstand;
    using Allavik.Pattern.Mvvm;

    #endregion

    /// <summary>
    /// The bookstand page class.
    /// </summary>
    public partial class BookstandPage : Page
    {
        private PdfViewer pdfViewer;

        public Cursor aeroCursor = new Cursor(new MemoryStream(Allavik.Properties.Resources.aero_ew_l));

        private EpubViewer epubViewer;

        /// <summary>
        /// The default value is read from the main window's DataContext when this static field is
        /// initialized, so a main window whose DataContext is a MainWindowModel must exist by the
        /// first use of BookstandPage, and that default then holds for every page instance.
        /// </summary>
        public static readonly DependencyProperty IsePubFullScreenProperty =
            DependencyProperty.Register(PropertyName.Of(() => default(BookstandPage).IsePubFullScreen), typeof(bool), typeof(BookstandPage),
            new PropertyMetadata(((MainWindowModel)Application.Current.MainWindow.DataContext).IsFullScreen, OnIsePubFullScreenChanged));

        /// <summary>
        /// Last expanded sidebar width, restored when the sidebar reopens and raised to 235 if it
        /// is smaller.
        /// </summary>
        private double prevSidebarWidth = 235;

        /// <summary>
        /// Initializes a new instance of the BookstandPage.
        /// </summary>
        public BookstandPage()
        {
            this.InitializeComponent();

            Loaded += OnPageLoaded;

            // The EPUB key handlers use epubViewer without a null check, so construction fails
            // here if the resource lookup yields null.
            epubViewer = Resources["EpubViewer"].As<EpubViewer>();
            if (epubViewer == null)
            {
                throw Error.InvalidOperation();
            }
        }

        private void OnPageLoaded(object sender, EventArgs e)
        {
            // Starts the tab control with the same margin that Grid_MouseDown gives the collapsed
            // sidebar.
            sidebarTabControl.Margin = new Thickness(-8, -18, 0, 0);

            // Unsubscribing first makes the handler run once, so the key and wheel handlers are
            // not attached a second time if the page is loaded again.
            Loaded -= OnPageLoaded;

            // pdfViewer stays null when no resource is a PdfViewer, and the PDF branch of
            // OnPreviewKeyDown then never runs.
            pdfViewer = GetBookViewer<PdfViewer>() as PdfViewer;

            PreviewKeyDown += OnPreviewKeyDown;

            PreviewMouseWheel += BookstandPage_PreviewMouseWheel;
        }

        void BookstandPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Ctrl plus wheel is marked handled during the preview pass, so no element inside the
            // page receives it; a wheel with no modifier, or with another modifier, passes
            // through.
            if (Keyboard.Modifiers == ModifierKeys.Control)
                e.Handled = true;
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Grid sourceGrid = sender as Grid;

            String gridName = sourceGrid.Name;

            //탭 메뉴바로 되돌리기
            if (sidebarTabControl.Width != 31 && selectedTabItem != null && gridName.StartsWith(selectedTabItem.Name))
            {
                // Collapse happens when the sidebar is not already 31 wide, a tab has been
                // selected and the clicked grid's name starts with that tab's name (for example a
                // grid "SearchHeader" under a selected tab "Search"); the width is saved first so
                // the next expand restores it.
                prevSidebarWidth = sidebarTabControl.Width;
                SideBarColumn.MinWidth = 0;
                sidebarTabControl.Width = 31;
                SideBarColumn.Width = new GridLength(23);
                sidebarTabControl.Margin = new Thickness(-8, -18, 0, 0);
            }
            //워킹영역 영역에서 탭 보여주기
            else
            {
                // Any other click expands the sidebar; a saved width below the minimum is raised,
                // for example 180 becomes 235, and MinWidth 235 stops the splitter from dragging
                // it narrower.
                if (prevSidebarWidth < 235)
                {
                    prevSidebarWidth = 235;
                }

                sidebarTabControl.Width = prevSidebarWidth;
                SideBarColumn.Width = new GridLength(prevSidebarWidth);
                sidebarTabControl.Margin = new Thickness(0, -18, 0, 0);

                SideBarColumn.MinWidth = 235;

            }
        }

        /// <summary>
        /// Hides the inherited GetValue inside this class and forwards to it unchanged.
        /// </summary>
        private new object GetValue(DependencyProperty dp)
        {
            return base.GetValue(dp);
        }

        public bool IsePubFullScreen
        {
            get
            {
                return (bool)GetValue(IsePubFullScreenProperty);
            }
            set
            {
                SetValue(IsePubFullScreenProperty, value);
            }
        }

        /// <summary>
        /// The casts to bool hold because the property is registered with type bool.
        /// </summary>
        private static void OnIsePubFullScreenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BookstandPage)d).OnIsePubFullScreenChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// True shows the sidebar at its saved width together with the splitter; false saves the
        /// current width, shrinks the sidebar and then collapses both the sidebar and the splitter.
        /// </summary>
        protected virtual void OnIsePubFullScreenChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                if (prevSidebarWidth < 235)
                {
                    prevSidebarWidth = 235;
                }

                sidebarTabControl.Width = prevSidebarWidth;
                SideBarColumn.Width = new GridLength(prevSidebarWidth);
                sidebarTabControl.Margin = new Thickness(0, -18, 0, 0);

                SideBarColumn.MinWidth = 235;
                sidebarTabControl.Visibility = Visibility.Visible;
                gs_Splitter.Visibility = Visibility.Visible;
            }
            else
            {
                // The width is saved before shrinking, so setting the property back to true
                // restores it.
                prevSidebarWidth = sidebarTabControl.Width;
                SideBarColumn.MinWidth = 0;
                sidebarTabControl.Width = 31;
                SideBarColumn.Width = new GridLength(31);
                sidebarTabControl.Margin = new Thickness(-14, -18, 0, 0);

                sidebarTabControl.Visibility = Visibility.Collapsed;
                gs_Splitter.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Both stay null until the tab control first raises SelectionChanged; Splitter_DragDelta
        /// returns early in that case.
        /// </summary>
        TabControl sidebarTabControl;
        TabItem selectedTabItem;

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sidebarTabControl = sender as TabControl;
            selectedTabItem = sidebarTabControl.SelectedItem as TabItem;
        }

        private void Splitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // 마우스 드래그 시, 1)워킹영역 탭 사이즈 조절, 그리드 사이즈 체크
            if (sidebarTabControl == null) { return; }
            // By this point the splitter has already resized the column, so the tab control takes
            // the column's width and that width is kept as the expanded width.
            sidebarTabControl.Width = SideBarColumn.Width.Value;
            prevSidebarWidth = sidebarTabControl.Width;
        }

        /// <summary>
        /// Returns the first resource value of type T in the dictionary's enumeration order, or
        /// null; the return type is object, so callers must cast.
        /// </summary>
        private object GetBookViewer<T>()
        {
            foreach (var v in Resources.Values)
            {
                if (v is T) return v;
            }

            return null;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ModifierKeys modKey;

            // The PDF branch needs both a PDF document source and a PdfViewer found on load;
            // otherwise only an EPUB source is checked.
            if (((BookstandPageModel)DataContext).DocumentSource is PdfDocumentSource && pdfViewer != null)
            {
                // Keyboard.Modifiers is compared for equality, so this branch matches Shift+Alt
                // exactly, and Shift+Alt+Ctrl does not match it.
                modKey = ModifierKeys.Shift;
                modKey |= ModifierKeys.Alt;

                if (Keyboard.Modifiers == modKey)
                {
                    // The clipboard is cleared for any key pressed with Shift+Alt, before the
                    // switch, including keys the switch does not handle.
                    System.Windows.Clipboard.Clear();
                    switch (e.Key)
                    {
                        case Key.R:
                            pdfViewer.SetRotationCW();
                            e.Handled = true;
                            break;

                        case Key.L:
                            pdfViewer.SetRotationCCW();
                            e.Handled = true;
                            break;
                    }
                }
                else if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // The clipboard is cleared for any key pressed with Ctrl, so by the time
                    // Ctrl+C and Ctrl+comma fall through unhandled below, the clipboard is already
                    // empty.
                    System.Windows.Clipboard.Clear();
                    switch (e.Key)
                    {
                        case Key.NumPad1:
                        case Key.D1:
                            // The number row and the numeric keypad map to the same paging mode.
                            pdfViewer.Commands.PagingMode.Execute(PagingMode.Single);
                            e.Handled = true;
                            break;

                        case Key.NumPad2:
                        case Key.D2:
                            pdfViewer.Commands.PagingMode.Execute(PagingMode.Double);
                            e.Handled = true;
                            break;
                        case Key.B:
                            pdfViewer.Document.Commands.ToggleBookmark.Execute(null);
                            e.Handled = true;
                            break;
                        case Key.D:
                            // Flips the document's dictionary mode flag directly instead of
                            // running a command.
                            pdfViewer.Document.IsDictionaryMode = !pdfViewer.Document.IsDictionaryMode;
                            e.Handled = true;
                            break;
                        case Key.W:
                            pdfViewer.SetFitWidth();
                            e.Handled = true;
                            break;
                        case Key.H:
                            pdfViewer.SetFitHeight();
                            e.Handled = true;
                            break;
                        case Key.F1:
                            ((BookstandPageModel)DataContext).IsToolbarExpanded = !((BookstandPageModel)DataContext).IsToolbarExpanded;
                            e.Handled = true;
                            break;
                        case Key.OemPlus:
                            pdfViewer.SetZoomIn();
                            e.Handled = true;
                            break;
                        case Key.OemMinus:
                            pdfViewer.SetZoomOut();
                            e.Handled = true;
                            break;
                        case Key.C:
                        case Key.OemComma:
                            break;
                    }
                }
                else if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    switch (e.Key)
                    {
                        case Key.F11:
                            pdfViewer.FullScreen();
                            e.Handled = true;
                            break;
                        // Home and End are listed but left unhandled, so they go on to the focused
                        // element.
                        case Key.Home:
                        case Key.End:
                            break;
                        // PageDown, Down and Right all page forward; PageUp, Up and Left all page
                        // back.
                        case Key.Next:
                        case Key.Down:
                        case Key.Right:
                            // Paging is skipped when the key comes from a TextBox, so the text box
                            // keeps its arrow and page keys.
                            if (!(e.OriginalSource is TextBox))
                            {
                                pdfViewer.Document.Commands.MoveNext.Execute(null);
                                e.Handled = true;
                            }
                            break;
                        case Key.Prior:
                        case Key.Up:
                        case Key.Left:
                            if (!(e.OriginalSource is TextBox))
                            {
                                pdfViewer.Document.Commands.MovePrevious.Execute(null);
                                e.Handled = true;
                            }
                            break;
                    }
                }
            }
            else if (((BookstandPageModel)DataContext).DocumentSource is IEpubDocumentSource)
            {
                modKey = ModifierKeys.Shift;
                modKey |= ModifierKeys.Alt;

                // Shift+Alt is matched but does nothing for EPUB, so those keys pass through and
                // the clipboard is not cleared.
                if (Keyboard.Modifiers == modKey)
                {

                }
                else if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    System.Windows.Clipboard.Clear();

                    var epubCommand = epubViewer.EpubDocument.EpubCommandSet;

                    switch (e.Key)
                    {
                        case Key.NumPad1:
                        case Key.D1:
                            epubCommand.Execute(EpubCommandSet.OnePageCommandName, null);
                            e.Handled = true;
                            break;

                        case Key.NumPad2:
                        case Key.D2:
                            epubCommand.Execute(EpubCommandSet.TwoPageCommandName, null);
                            e.Handled = true;
                            break;
                        case Key.B:
                            // The bookmark toggle receives the page number currently shown in the
                            // EPUB flow document.
                            epubCommand.Execute(EpubCommandSet.ToggleBookMarkCommandName, epubViewer.EpubDocument.FlowDocument.PageNumber);
                            e.Handled = true;
                            break;
                        case Key.F1:
                            ((BookstandPageModel)DataContext).IsToolbarExpanded = !((BookstandPageModel)DataContext).IsToolbarExpanded;
                            e.Handled = true;
                            break;
                    }
                }
                else if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    var mainModel = ((MainWindowModel)Application.Current.MainWindow.DataContext);

                    switch (e.Key)
                    {
                        // Right passes through unhandled, while Up and Down are handled with no
                        // action and so go no further; Left is not listed and passes through.
                        case Key.Right:
                            break;

                        case Key.Up:
                        case Key.Down:
                            e.Handled = true;
                            break;

                        case Key.F11:
                            // For EPUB, full screen runs through the main window model, while for
                            // PDF, F11 calls the viewer's own FullScreen.
                            mainModel.Execute(MainWindowModel.FullScreenCommandName, null);
                            e.Handled = true;
                            break;

                        // Escape restores the main window state only when an EPUB source is shown;
                        // the PDF branch has no Escape case.
                        case Key.Escape:
                            mainModel.RestoreWindowState();
                            e.Handled = true;
                            break;

                        case Key.Return:
                            {
                                // Enter searches for the next match of the current search text
                                // after focus moves to tempTextBlock; blank or whitespace text
                                // runs no search, but the key is still marked handled.
                                var text = epubViewer.EpubDocument.EpubCommandSet.SearchText;
                                if (!string.IsNullOrWhiteSpace(text))
                                {
                                    tempTextBlock.Focus();
                                    epubViewer.EpubDocument.EpubCommandSet.Execute(EpubCommandSet.FindNextCommandName, text);
                                }
                                e.Handled = true;
                            }
                            break;

                    }
                }
            }
        }
    }
}
