/*
 * Shows two-level progress as a WPF user control: a main bar and a sub bar, each with a title and
 * a description that can be aligned and shown or hidden. Progress is driven through two string
 * properties. Any change to NextStep advances one step, and any change to InitStep resets the
 * control. Each step moves the sub bar forward. When the step count reaches a multiple of
 * SubProgressStepCount, the sub bar wraps to zero and the main bar moves up one stage. Both bars
 * show percentages of their step counts.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Allavik.Windows.Controls
{
    /// <summary>
    /// DetailProgressController.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DetailProgressController : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered as attached properties but read and written through the instance wrappers
        /// below. Their values only matter on a DetailProgressController.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(DetailProgressController),
                new UIPropertyMetadata("Progress"));

        public static readonly DependencyProperty TitleAligmentProperty =
            DependencyProperty.RegisterAttached("TitleAligment", typeof(HorizontalAlignment), typeof(DetailProgressController),
                new UIPropertyMetadata(HorizontalAlignment.Center));

        public static readonly DependencyProperty IsShowTitleProperty =
            DependencyProperty.RegisterAttached("IsShowTitle", typeof(bool), typeof(DetailProgressController),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty MainProgressTitleProperty =
            DependencyProperty.RegisterAttached("MainProgressTitle", typeof(string), typeof(DetailProgressController),
                new UIPropertyMetadata("Main Progress"));

        public static readonly DependencyProperty MainProgressTitleAligmentProperty =
            DependencyProperty.RegisterAttached("MainProgressTitleAligment", typeof(HorizontalAlignment), typeof(DetailProgressController),
                new UIPropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty IsShowMainProgressTitleProperty =
            DependencyProperty.RegisterAttached("IsShowMainProgressTitle", typeof(bool), typeof(DetailProgressController),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty SubProgressTitleProperty =
            DependencyProperty.RegisterAttached("SubProgressTitle", typeof(string), typeof(DetailProgressController),
                new UIPropertyMetadata("Main Progress"));

        public static readonly DependencyProperty SubProgressTitleAligmentProperty =
            DependencyProperty.RegisterAttached("SubProgressTitleAligment", typeof(HorizontalAlignment), typeof(DetailProgressController),
                new UIPropertyMetadata(HorizontalAlignment.Left));

        public static readonly DependencyProperty IsShowSubProgressTitleProperty =
            DependencyProperty.RegisterAttached("IsShowSubProgressTitle", typeof(bool), typeof(DetailProgressController),
                new UIPropertyMetadata(true));

        /// <summary>
        /// The defaults are boxed double and int values, which fit the nullable property types, so
        /// the getters return 20.0, 100.0 and 0 until something else is set.
        /// </summary>
        public static readonly DependencyProperty ProgressHeightProperty =
            DependencyProperty.RegisterAttached("ProgressHeight", typeof(double?), typeof(DetailProgressController),
                new UIPropertyMetadata(20.0)); 

        public static readonly DependencyProperty ProgressWidthProperty =
            DependencyProperty.RegisterAttached("ProgressWidth", typeof(double?), typeof(DetailProgressController),
                new UIPropertyMetadata(100.0)); 

        /// <summary>
        /// A count of zero is what NextProgressStep checks, so while either count keeps this
        /// default, step requests do nothing.
        /// </summary>
        public static readonly DependencyProperty MainProgressStepCountProperty =
            DependencyProperty.RegisterAttached("MainProgressStepCount", typeof(int?), typeof(DetailProgressController),
                new UIPropertyMetadata(0));

        public static readonly DependencyProperty SubProgressStepCountProperty =
            DependencyProperty.RegisterAttached("SubProgressStepCount", typeof(int?), typeof(DetailProgressController),
                new UIPropertyMetadata(0));

        public static readonly DependencyProperty IsShowSubProgressBarProperty =
                DependencyProperty.RegisterAttached("IsShowSubProgressBar", typeof(bool?), typeof(DetailProgressController),
                new UIPropertyMetadata((bool?)true));

        /// <summary>
        /// NextStep works as a trigger, not as data. The callback fires only when the value
        /// actually changes, so a binding must supply a different string each time for every step
        /// to register.
        /// </summary>
        public static readonly DependencyProperty NextStepProperty =
                    DependencyProperty.RegisterAttached("NextStep", typeof(string), typeof(DetailProgressController),
                    new UIPropertyMetadata(string.Empty, NextStepChanged));

        private static void NextStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is attached, so it can be set on any DependencyObject. The cast filters
            // out owners that are not this control.
            DetailProgressController view = d as DetailProgressController;
            if (view == null) return;
            view.NextProgressStep();
        }

        /// <summary>
        /// Same trigger style as NextStep: changing the string to any new value resets all counters
        /// and bars.
        /// </summary>
        public static readonly DependencyProperty InitStepProperty =
        DependencyProperty.RegisterAttached("InitStep", typeof(string), typeof(DetailProgressController),
        new UIPropertyMetadata(string.Empty, InitStepChanged));

        private static void InitStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DetailProgressController view = d as DetailProgressController;
            if (view == null) return;
            // The reset ignores the new string value; only the change itself matters.
            view.InitProgressStep();
        }
        #endregion

        #region Depedency Properties Accessor

        /// <summary>
        /// 진도 컨트롤 타이틀(공통)
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// 진도 컨트롤 타이틀 정렬위치(공통)
        /// </summary>
        public HorizontalAlignment TitleAligment
        {
            get { return (HorizontalAlignment)GetValue(TitleAligmentProperty); }
            set { SetValue(TitleAligmentProperty, value); }
        }

        /// <summary>
        /// 진도 컨트롤 타이틀 사용여부(공통)
        /// </summary>
        public bool IsShowTitle
        {
            get { return (bool)GetValue(IsShowTitleProperty); }
            set { SetValue(IsShowTitleProperty, value); }
        }

        /// <summary>
        /// 메인 진도바 타이틀
        /// </summary>
        public string MainProgressTitle
        {
            get { return (string)GetValue(MainProgressTitleProperty); }
            set { SetValue(MainProgressTitleProperty, value); }
        }

        /// <summary>
        /// 메인 진도바 타이틀 정렬위치
        /// </summary>
        public HorizontalAlignment MainProgressTitleAligment
        {
            get { return (HorizontalAlignment)GetValue(MainProgressTitleAligmentProperty); }
            set { SetValue(MainProgressTitleAligmentProperty, value); }
        }

        /// <summary>
        /// 메인 진도바 타이틀 사용여부
        /// </summary>
        public bool IsShowMainProgressTitle
        {
            get { return (bool)GetValue(IsShowMainProgressTitleProperty); }
            set { SetValue(IsShowMainProgressTitleProperty, value); }
        }

        /// <summary>
        /// 서브 진도바 타이틀
        /// </summary>
        public string SubProgressTitle
        {
            get { return (string)GetValue(SubProgressTitleProperty); }
            set { SetValue(SubProgressTitleProperty, value); }
        }

        /// <summary>
        /// 서브 진도바 타이틀 정렬위치
        /// </summary>
        public HorizontalAlignment SubProgressTitleAligment
        {
            get { return (HorizontalAlignment)GetValue(SubProgressTitleAligmentProperty); }
            set { SetValue(SubProgressTitleAligmentProperty, value); }
        }

        /// <summary>
        /// 서브 진도바 타이틀 사용여부
        /// </summary>
        public bool IsShowSubProgressTitle
        {
            get { return (bool)GetValue(IsShowSubProgressTitleProperty); }
            set { SetValue(IsShowSubProgressTitleProperty, value); }
        }

        /// <summary>
        /// 진도바 사이즈 높이(공통)
        /// </summary>
        public double? ProgressHeight
        {
            get { return (double?)GetValue(ProgressHeightProperty); }
            set { SetValue(ProgressHeightProperty, value); }
        }

        /// <summary>
        /// 진도바 사이즈 넓이(공통)
        /// </summary>
        public double? ProgressWidth
        {
            get { return (double?)GetValue(ProgressWidthProperty); }
            set { SetValue(ProgressWidthProperty, value); }
        }

        /// <summary>
        /// 메인 진도바 전체 Step수
        /// </summary>
        public int? MainProgressStepCount
        {
            get { return (int?)GetValue(MainProgressStepCountProperty); }
            set { SetValue(MainProgressStepCountProperty, value); }
        }

        /// <summary>
        /// 서브 진도바 전체 Step수
        /// </summary>
        public int? SubProgressStepCount
        {
            get { return (int?)GetValue(SubProgressStepCountProperty); }
            set { SetValue(SubProgressStepCountProperty, value); }
        }

        /// <summary>
        /// 서브 진도바 사용여부
        /// (기본값은 사용 = True이다.)
        /// </summary>
        public bool? IsShowSubProgressBar
        {
            get { return (bool?)GetValue(IsShowSubProgressBarProperty); }
            set { SetValue(IsShowSubProgressBarProperty, value); }
        }

        /// <summary>
        /// 진도 컨트롤을 다음단계로
        /// </summary>
        public string NextStep
        {
            get { return (string)GetValue(NextStepProperty); }
            set { SetValue(NextStepProperty, value); }
        }

        /// <summary>
        /// 진도 컨트롤을 초기화 단계로
        /// </summary>
        public string InitStep
        {
            get { return (string)GetValue(InitStepProperty); }
            set { SetValue(InitStepProperty, value); }
        }


        public static readonly DependencyProperty MainProgressDescProperty =
            DependencyProperty.RegisterAttached("MainProgressDesc", typeof(string), typeof(DetailProgressController),
                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty MainProgressDescAligmentProperty =
            DependencyProperty.RegisterAttached("MainProgressDescAligment", typeof(HorizontalAlignment), typeof(DetailProgressController),
                new UIPropertyMetadata(HorizontalAlignment.Center));

        public static readonly DependencyProperty IsShowMainProgressDescProperty =
            DependencyProperty.RegisterAttached("IsShowMainProgressDesc", typeof(bool), typeof(DetailProgressController),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty SubProgressDescProperty =
            DependencyProperty.RegisterAttached("SubProgressDesc", typeof(string), typeof(DetailProgressController),
                new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty SubProgressDescAligmentProperty =
            DependencyProperty.RegisterAttached("SubProgressDescAligment", typeof(HorizontalAlignment), typeof(DetailProgressController),
                new UIPropertyMetadata(HorizontalAlignment.Center));

        public static readonly DependencyProperty IsShowSubProgressDescProperty =
            DependencyProperty.RegisterAttached("IsShowSubProgressDesc", typeof(bool), typeof(DetailProgressController),
                new UIPropertyMetadata(true));

        public string MainProgressDesc
        {
            get { return (string)GetValue(MainProgressDescProperty); }
            set { SetValue(MainProgressDescProperty, value); }
        }

        public HorizontalAlignment MainProgressDescAligment
        {
            get { return (HorizontalAlignment)GetValue(MainProgressDescAligmentProperty); }
            set { SetValue(MainProgressDescAligmentProperty, value); }
        }

        public bool IsShowMainProgressDesc
        {
            get { return (bool)GetValue(IsShowMainProgressDescProperty); }
            set { SetValue(IsShowMainProgressDescProperty, value); }
        }

        public string SubProgressDesc
        {
            get { return (string)GetValue(SubProgressDescProperty); }
            set { SetValue(SubProgressDescProperty, value); }
        }

        public HorizontalAlignment SubProgressDescAligment
        {
            get { return (HorizontalAlignment)GetValue(SubProgressDescAligmentProperty); }
            set { SetValue(SubProgressDescAligmentProperty, value); }
        }

        public bool IsShowSubProgressDesc
        {
            get { return (bool)GetValue(IsShowSubProgressDescProperty); }
            set { SetValue(IsShowSubProgressDescProperty, value); }
        }

        #endregion

        /// <summary>
        /// Stages finished on the main bar. It only grows through CalcProgress and is reset by
        /// InitProgressStep, never recomputed from currentStep.
        /// </summary>
        private int currentMainStep;

        /// <summary>
        /// Position inside the current stage, always currentStep modulo SubProgressStepCount after
        /// CalcProgress.
        /// </summary>
        private int currentSubStep;

        /// <summary>
        /// Total steps taken since the last reset.
        /// </summary>
        private int currentStep;

        public DetailProgressController()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Writing CurrentStep changes only the raw counter: the bars are not redrawn and
        /// currentMainStep keeps its value until the next NextProgressStep.
        /// </summary>
        public int CurrentStep
        {
            get { return currentStep; }
            set
            {
                currentStep = value;
            }
        }

        /// <summary>
        /// Example with SubProgressStepCount 4 and MainProgressStepCount 3: steps 1 to 3 give the
        /// sub bar 25, 50 and 75 percent with main at 0. Step 4 wraps sub to 0 and raises main to
        /// 1, or 33.3 percent. Step 8 raises main to 2, or 66.7 percent.
        /// </summary>
        private void CalcProgress()
        {
            // Uses .Value on both counts, so both must be non-null when this runs. The zero guard
            // in NextProgressStep does not stop a null count.
            currentSubStep = currentStep % SubProgressStepCount.Value;
            // A zero remainder means a full stage has just completed. This holds only because
            // currentStep is already above zero here, so the reset state never bumps the main bar.
            if (currentSubStep == 0)
            {
                currentMainStep++;
            }

            // The cast to double comes before the division, so integer division does not round
            // every partial stage down to zero percent.
            MainProgressBar.Value = (double)currentMainStep / MainProgressStepCount.Value * 100;
            SubProgressBar.Value = (double)currentSubStep / SubProgressStepCount.Value * 100;
        }

        public void NextProgressStep()
        {
            // Skipping zero counts keeps the modulo and both divisions in CalcProgress from
            // dividing by zero.
            if (MainProgressStepCount == 0 || SubProgressStepCount == 0)
                return;

            // The counter is incremented before CalcProgress so that the stage boundary is
            // detected on the step that completes the stage.
            currentStep++;
            CalcProgress();
        }

        /// <summary>
        /// Clears all three counters and both bars. It leaves the NextStep and InitStep strings as
        /// they are, so a later change to either still triggers its action.
        /// </summary>
        public void InitProgressStep()
        {
            currentStep = 0;
            currentMainStep = 0;
            currentSubStep = 0;
            MainProgressBar.Value = 0;
            SubProgressBar.Value = 0;
        }
    }
}
