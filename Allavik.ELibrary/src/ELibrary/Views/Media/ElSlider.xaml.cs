/*
 * Wraps an inner slider with a separate thumb that the user drags, and maps the thumb's horizontal
 * position onto the MinValue to MaxValue range. MaxValue, MinValue and SliderStyle push each new
 * value straight to the inner slider. Value is pushed only when it is in range and no drag is
 * running. During a drag the thumb handlers compute the position, write it to the inner slider and
 * to Value, and keep IsDragStarted true so the Value callback does not write it a second time.
 * When the drag ends, the final clamped value goes to DragCompletedDelegate.
 */
namespace Allavik.ELibrary.Views.Media
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class ElSlider : UserControl
    {
        /// <summary>
        /// Signature for the callback that receives the clamped value once a drag finishes.
        /// </summary>
        public delegate void DragCompleted(double value);

        #region DependencyProperty

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue",
            typeof(double),
            typeof(ElSlider),
            new PropertyMetadata(OnMaxValuePropertyChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue",
            typeof(double),
            typeof(ElSlider),
            new PropertyMetadata(OnMinValuePropertyChanged));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
            typeof(double),
            typeof(ElSlider),
            new PropertyMetadata(OnValuePropertyChanged));
        
        public static readonly DependencyProperty IsDragStartedProperty =
            DependencyProperty.Register("IsDragStarted", 
            typeof(bool), 
            typeof(ElSlider));

        public static readonly DependencyProperty SliderStyleProperty =
           DependencyProperty.Register("SliderStyle",
           typeof(Style),
           typeof(ElSlider),
           new PropertyMetadata(OnSliderStylePropertyChanged));


        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        private static void OnMaxValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ElSlider control = d as ElSlider;
            // NewValue is formatted and parsed back to a double, so it ends up as the same number
            // in the current culture.
            control.slider.Maximum = double.Parse(e.NewValue.ToString());
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set 
            { 
                SetValue(MinValueProperty, value);
                // Bindings and styles call SetValue directly and skip this setter, so the property
                // callback also sets Minimum; this line covers only direct code assignments.
                slider.Minimum = MinValue;
            }
        }
        private static void OnMinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ElSlider control = d as ElSlider;
            control.slider.Minimum = double.Parse(e.NewValue.ToString());
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ElSlider control = d as ElSlider;
            // An out-of-range Value ends any drag and resets to MinValue; that reset triggers this
            // callback again with an in-range value, which moves the inner slider.
            if (control.Value > control.MaxValue || control.Value < control.MinValue)
            {
                control.IsDragStarted = false;
                control.Value = control.MinValue;
                return;
            }

            // While dragging, DragInternal has already placed the inner slider, so writing here
            // would overwrite the drag position.
            if (!control.IsDragStarted) 
                control.slider.Value = double.Parse(e.NewValue.ToString());
        }

        public bool IsDragStarted
        {
            get { return (bool)GetValue(IsDragStartedProperty); }
            set { SetValue(IsDragStartedProperty, value); }
        }

        public Style SliderStyle
        {
            get { return (Style)GetValue(SliderStyleProperty); }
            set { SetValue(SliderStyleProperty, value); }
        }
        private static void OnSliderStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ElSlider control = d as ElSlider;
            control.slider.Style = e.NewValue as Style;
        }

        #endregion DependencyProperty

        /// <summary>
        /// Public field; null means nobody listens, otherwise it is called once at the end of each
        /// drag.
        /// </summary>
        public DragCompleted DragCompletedDelegate; 

        /// <summary>
        /// Thumb offset captured when the drag starts; each later drag event adds its
        /// HorizontalChange to it to get the current position.
        /// </summary>
        private double mHorizontalOffset;

        public ElSlider()
        {
            InitializeComponent();

            MakeEvent();
        }

        public void MakeEvent()
        {
            thumb.DragStarted += thumb_DragStarted;
            thumb.DragDelta += thumb_DragDelta;
            thumb.DragCompleted += thumb_DragCompleted;
        }

        private void thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The slider is positioned before IsDragStarted is set, so this first placement
            // follows the same clamping as later moves.
            mHorizontalOffset = e.HorizontalOffset;
            DragInternal(thumb.ActualWidth, mHorizontalOffset);
            IsDragStarted = true;
        }

        private void thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var value = DragInternal(thumb.ActualWidth, mHorizontalOffset + e.HorizontalChange);
            
            // Value 를 Drag 중 변경하여 Slider의 값을 변경할 수 있으나, 
            // 이럴 경우 MinValue, MaxValue 경계선 처리에 걸림에 따라 
            // IsDragStarted 상태가 풀리고, 다음번 DragDelta에서 MinValue 값으로 이동되어 
            // Drag 또는 Move를 중지하면 MinValue로 복귀하는 문제있음
            Value = value;
        }

        private void thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Value is assigned while IsDragStarted is still true, so the callback skips the inner
            // slider. IsDragStarted is cleared only afterwards, and the listener gets the same
            // clamped value.
            var value = DragInternal(thumb.ActualWidth, mHorizontalOffset + e.HorizontalChange);
            Value = value;
            IsDragStarted = false;
            if (DragCompletedDelegate != null)
                DragCompletedDelegate(value);
        }

        private double DragInternal(double thumbWidth, double horizontalOffset)
        {
            // Scales the offset by MaxValue over the thumb width, for example offset 50, width 200
            // and MaxValue 100 give 50 / (200 / 100) = 25.
            double value = horizontalOffset / (thumbWidth / MaxValue);

            // Results at or below MinValue go to MinValue, and results above MaxValue are clamped
            // to MaxValue.
            if (value > MinValue && value <= MaxValue)
            {
                slider.Value = value;
            }
            else if (value <= MinValue)
            {
                slider.Value = MinValue;
                value = MinValue;
            }
            else
            {
                slider.Value = MaxValue;
                value = MaxValue;
            }
            return value;
        }
    }
}
