/*
 * A numbered page strip. It builds one toggle button per page in blockList and shows a run of at
 * most ShowLimitSize of them in MainPanel, between first/previous and next/last buttons, with the
 * button for SelectedPageNo checked. A change to the count or the limit rebuilds everything
 * through Update. A change to the selected page only moves the visible run and the check.
 * firstIndex, lastIndex and selectedButton carry the visible run and the checked button between
 * calls. The buttons must be built before a run can be shown, so the first Update runs on Loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Allavik;

namespace Allavik.ELibrary.Views.MemoBox
{
    /// <summary>
    /// MemoIndicator.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MemoIndicator : UserControl
    {
        /// <summary>
        /// Defaults are 1 page, 5 visible and page 1. Each change callback ignores a null value.
        /// The count and limit callbacks rebuild the strip, while the page callback only moves the
        /// run and the check.
        /// </summary>
        public static readonly DependencyProperty IndicatorCountProperty =
            DependencyProperty.RegisterAttached("IndicatorCount", typeof(int?), typeof(MemoIndicator),
            new UIPropertyMetadata(1, new PropertyChangedCallback(IndicatorCountChanged)));

        public static readonly DependencyProperty ShowLimitSizeProperty =
            DependencyProperty.RegisterAttached("ShowLimitSize", typeof(int?), typeof(MemoIndicator),
            new UIPropertyMetadata(5, new PropertyChangedCallback(ShowLimitSizeChanged)));

        public static readonly DependencyProperty SelectedPageNoProperty =
            DependencyProperty.RegisterAttached("SelectedPageNo", typeof(int?), typeof(MemoIndicator),
            new UIPropertyMetadata(1, new PropertyChangedCallback(SelectedPageNoChanged)));



        /// <summary>
        /// Entry i is the button for page i + 1, and its Tag holds that page number.
        /// </summary>
        private List<ToggleButton> blockList = new List<ToggleButton>();
        private ToggleButton selectedButton = null;
        /// <summary>
        /// Both are 1-based page numbers of the visible run. lastIndex keeps the unclamped end,
        /// which can pass the page count.
        /// </summary>
        private int firstIndex = 0;
        private int lastIndex = 0;

        public MemoIndicator()
        {
            InitializeComponent();
        }

        public int? IndicatorCount
        {
            get { return (int?)base.GetValue(IndicatorCountProperty); }
            set { base.SetValue(IndicatorCountProperty, value); }
        }

        static void IndicatorCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MemoIndicator self = d as MemoIndicator;
            if (self == null || !(e.NewValue is int)) return;

            self.Update();
        }

        public int? ShowLimitSize
        {
            get { return (int?)base.GetValue(ShowLimitSizeProperty); }
            set { base.SetValue(ShowLimitSizeProperty, value); }
        }

        static void ShowLimitSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MemoIndicator self = d as MemoIndicator;
            if (self == null || !(e.NewValue is int)) return;

            self.Update();
        }

        public int? SelectedPageNo
        {
            get { return (int?)base.GetValue(SelectedPageNoProperty); }
            set { base.SetValue(SelectedPageNoProperty, value); }
        }

        /// <summary>
        /// Shows the page set from outside: the window of page buttons moves when the page is not
        /// in it. Nothing happens before the buttons are built or for a null value.
        /// </summary>
        static void SelectedPageNoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MemoIndicator self = d as MemoIndicator;
            if (self == null || !(e.NewValue is int) || self.blockList.Count == 0) return;

            int page = (int)e.NewValue;
            if (page < self.firstIndex || page > self.lastIndex) self.ApplyIndicator(page);
            self.SelectIndicator(page - 1);
        }

        /// <summary>
        /// Builds a new button for every page even when only the limit changed. The run then starts
        /// at the selected page, so that page is leftmost unless the run is pulled back near the
        /// end.
        /// </summary>
        public void Update()
        {
            blockList.Clear();
            for (int index = 1; index <= IndicatorCount.Value; index++)
            {
                AddIndicator(index.ToString(), 12, "Arial", new SolidColorBrush(Color.FromArgb(255, 102, 102, 102)), index);
            }

            ApplyIndicator(SelectedPageNo.Value);
            SelectIndicator(SelectedPageNo.Value - 1);
        }

        /// <summary>
        /// firstPage is the 1-based page shown leftmost. Near the end the window is pulled
        /// back to stay full. For example, count 12, limit 5, start 10 gives limit 14, which is
        /// clamped to 12, so pages 8 to 12 are shown.
        /// </summary>
        private void ApplyIndicator(int firstPage)
        {
            firstIndex = firstPage;
            lastIndex = firstPage + ShowLimitSize.Value - 1;

            // Clearing and refilling keeps the children in a fixed order: first, previous, visible
            // pages, next, last.
            MainPanel.Children.Clear();

            int btnCount = blockList.Count;
            int limit = firstPage + (ShowLimitSize.Value - 1);

            // With fewer pages than the limit the start is pinned at 1; for example, count 3,
            // limit 5 and start 1 give limit 3 and firstIndex -1, raised to 1, so pages 1 to 3 are
            // shown.
            if (limit >= btnCount)
            {
                limit = btnCount;
                firstIndex = limit - ShowLimitSize.Value + 1;
                if (firstIndex < 1) firstIndex = 1;
            }

            MainPanel.Children.Add(FirstPageButton);
            MainPanel.Children.Add(PrevPageButton);

            // Converts the 1-based firstIndex to a 0-based blockList index and stops before limit,
            // so the last page shown is limit.
            for (int i = firstIndex - 1; i < limit; i++)
            {
                MainPanel.Children.Add(blockList[i]);
            }

            MainPanel.Children.Add(NextPageButton);
            MainPanel.Children.Add(LastPageButton);
        }

        private ToggleButton AddIndicator(object content, double fontSize, string fontFamily, Brush fontColor, int index)
        {
            ToggleButton result = new ToggleButton();
            result.Style = this.FindResource("MemoIndicateToggleButtonStyle") as Style;
            result.Content = content;
            result.FontSize = fontSize;
            result.FontFamily = new FontFamily(fontFamily);
            result.Foreground = fontColor;
            result.VerticalAlignment = VerticalAlignment.Center;
            result.Margin = new Thickness(10, 0, 0, 0);
            // Every page button shares one handler, which reads the page back from Tag.
            result.Click += new RoutedEventHandler(OnIndicatorMouseDown);
            result.Tag = index;
            result.IsChecked = false;
            blockList.Add(result);

            return result;
        }

        private void SelectIndicator(int index)
        {
            // A page outside the built buttons, such as 0 or one past the count, leaves the check
            // and the move buttons unchanged.
            if (index < 0 || index >= blockList.Count) return;

            // Unchecking the previous button keeps at most one page checked.
            if (selectedButton != null) selectedButton.IsChecked = false;
            blockList[index].IsChecked = true;
            selectedButton = blockList[index];

            CheckMoveButton();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing makes the automatic build run only on the first load.
            this.Loaded -= UserControl_Loaded;

            Application wpfApp = System.Windows.Application.Current;
            // With no application, no main window, or the designer active, the strip is not built.
            if (wpfApp == null || wpfApp.DispatchIfNeed(() => wpfApp.MainWindow == null || DesignerProperties.GetIsInDesignMode(wpfApp.MainWindow))) return;

            Update();
        }

        private void OnIndicatorMouseDown(object sender, EventArgs ev)
        {
            ToggleButton targetButton = (ToggleButton)sender;
            if (targetButton == null) return;

            if (!(targetButton.Tag is int)) return;

            // Setting the property runs SelectedPageNoChanged first, which already checks this
            // button; a clicked button is always inside the visible run, so the run does not move.
            SelectedPageNo = (int)targetButton.Tag;
            SelectIndicator(SelectedPageNo.Value - 1);
        }

        private void CheckMoveButton()
        {
            // With a single page, page 1 is also the last page, so all four move buttons are
            // disabled.
            if (SelectedPageNo.Value == 1)
            {
                FirstPageButton.IsEnabled = false;
                PrevPageButton.IsEnabled = false;
                LastPageButton.IsEnabled = SelectedPageNo.Value != IndicatorCount.Value;
                NextPageButton.IsEnabled = SelectedPageNo.Value != IndicatorCount.Value;
            }
            else if (SelectedPageNo.Value == IndicatorCount.Value)
            {
                LastPageButton.IsEnabled = false;
                NextPageButton.IsEnabled = false;
                FirstPageButton.IsEnabled = true;
                PrevPageButton.IsEnabled = true;
            }
            else
            {
                FirstPageButton.IsEnabled = true;
                PrevPageButton.IsEnabled = true;
                LastPageButton.IsEnabled = true;
                NextPageButton.IsEnabled = true;
            }
        }

        private void LastPageButton_Click(object sender, RoutedEventArgs e)
        {
            // This assignment runs SelectedPageNoChanged, which may already move the run; the test
            // below then sees the updated lastIndex.
            SelectedPageNo = IndicatorCount;
            // Starts the run so that it ends at the last page; for example, count 12 and limit 5
            // give a start of 8, showing pages 8 to 12.
            if (SelectedPageNo.Value > lastIndex) ApplyIndicator((IndicatorCount.Value - ShowLimitSize.Value) + 1);
            SelectIndicator(SelectedPageNo.Value - 1);
        }

        private void NextPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPageNo.Value < IndicatorCount)
            {
                // The change callback runs during this assignment. If the new page is past
                // lastIndex, it restarts the run at that page, so the test below normally finds it
                // inside.
                SelectedPageNo = SelectedPageNo + 1;
                if (SelectedPageNo.Value > lastIndex) ApplyIndicator(firstIndex + 1);
            }
            SelectIndicator(SelectedPageNo.Value - 1);
        }

        private void PrevPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPageNo.Value > 1)
            {
                SelectedPageNo = SelectedPageNo - 1;
                // For example, with pages 6 to 10 shown, stepping back to 5 makes the callback
                // restart the run at 5, and the test below then sees firstIndex 5.
                if (SelectedPageNo.Value < firstIndex) ApplyIndicator(SelectedPageNo.Value);
            }

            SelectIndicator(SelectedPageNo.Value - 1);
        }

        private void FirstPageButton_Click(object sender, RoutedEventArgs e)
        {
            SelectedPageNo = 1;
            // Page 1 outside the run puts the run back at the start.
            if (SelectedPageNo.Value < firstIndex) ApplyIndicator(1);
            SelectIndicator(SelectedPageNo.Value - 1);
        }
    }
}
