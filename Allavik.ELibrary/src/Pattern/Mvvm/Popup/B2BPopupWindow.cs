/*
 * Provides a draggable dialog window whose control template supplies a header, a title text block
 * and four buttons. After the template is applied, OnApplyTemplate finds those parts by name,
 * binds the title text to the window's Title and hooks each button to a handler that sets
 * DialogResult and closes the window. SetConfirmStatus chooses the left and right button captions
 * from a MessageBoxButton value and raises a change notification for IsConfirmMode, so bindings on
 * that property read it again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Allavik.Pattern.Mvvm.Popup
{
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Header", Type = typeof(Border))]
    [TemplatePart(Name = "PART_HeaderTitle", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_OKButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_LeftButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_RightButton", Type = typeof(Button))]
    public class B2BPopupWindow : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// Template part names looked up in OnApplyTemplate; they match the TemplatePart attributes
        /// on the class.
        /// </summary>
        public const string PART_Border = "PART_Border";

        /// <summary>
        /// Registered in the static constructor with an empty-string default, so the caption
        /// getters return an empty string rather than null until a caption is assigned.
        /// </summary>
        public static readonly DependencyProperty LeftButtonCaptionProperty;

        public static readonly DependencyProperty RightButtonCaptionProperty;

        public const string PART_Header = "PART_Header";

        public const string PART_HeaderTitle = "PART_HeaderTitle";

        public const string PART_OKButton = "PART_OKButton";

        public const string PART_CloseButton = "PART_CloseButton";

        public const string PART_LeftButton = "PART_LeftButton";
        
        public const string PART_RightButton = "PART_RightButton";

        static B2BPopupWindow()
        {
            LeftButtonCaptionProperty = DependencyProperty.RegisterAttached("LeftButtonCaption", typeof(string), typeof(B2BPopupWindow), new UIPropertyMetadata(String.Empty));
            RightButtonCaptionProperty = DependencyProperty.RegisterAttached("RightButtonCaption", typeof(string), typeof(B2BPopupWindow), new UIPropertyMetadata(String.Empty));
            // Makes WPF use the default style keyed by this type instead of the plain Window
            // style, so the template holding the named parts is applied.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(B2BPopupWindow),
                new FrameworkPropertyMetadata(typeof(B2BPopupWindow)));
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is fetched by name and used without a null check, so the template must
            // define every named part with the type it is cast to.
            if (this.Template != null)
            {
                var border = (Border)this.Template.FindName(PART_Border, this);

                var header = (Border)this.Template.FindName(PART_Header, this);
                var headerTitle = (TextBlock)this.Template.FindName(PART_HeaderTitle, this);

                var ok = (Button)this.Template.FindName(PART_OKButton, this);
                var cancel = (Button)this.Template.FindName(PART_CloseButton, this);

                var left = (Button)this.Template.FindName(PART_LeftButton, this);
                var right = (Button)this.Template.FindName(PART_RightButton, this);

                // Both the header border and its title text handle preview mouse-down, so a press
                // on either one starts a window drag.
                header.PreviewMouseDown += new MouseButtonEventHandler(OnHeaderMouseDown);
                headerTitle.PreviewMouseDown += new MouseButtonEventHandler(OnHeaderMouseDown);

                // Binding to the window itself keeps the header text in step with later changes to
                // Title.
                var headerBinding = new Binding();
                headerBinding.Source = this;
                headerBinding.Path = new PropertyPath(Window.TitleProperty);
                headerTitle.SetBinding(TextBlock.TextProperty, headerBinding);

                ok.Click += new RoutedEventHandler(OnConfirm);
                cancel.Click += new RoutedEventHandler(OnClose);

                // The left button closes the dialog as accepted and the right one as declined,
                // matching the OK and close buttons.
                left.Click += new RoutedEventHandler(OnLeftClick);
                right.Click += new RoutedEventHandler(OnRightClick);

            }

        }

        private void OnHeaderMouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void OnConfirm(object sender, EventArgs e)
        {
            // Setting DialogResult gives this value to the pending ShowDialog call; WPF allows it
            // only on a window opened with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OnLeftClick(object sender, EventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void OnRightClick(object sender, EventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        public string LeftButtonCaption
        {
            get
            {
                return (string)GetValue(B2BPopupWindow.LeftButtonCaptionProperty);
            }
            set
            {
                SetValue(B2BPopupWindow.LeftButtonCaptionProperty, value);
            }
        }


        public string RightButtonCaption
        {
            get
            {
                return (string)GetValue(B2BPopupWindow.RightButtonCaptionProperty);
            }
            set
            {
                SetValue(B2BPopupWindow.RightButtonCaptionProperty, value);
            }
        }

        /// <summary>
        /// Starts as OK, so IsConfirmMode is false until SetConfirmStatus is called.
        /// </summary>
        MessageBoxButton _ConfirmStatus = MessageBoxButton.OK;
        public void SetConfirmStatus(MessageBoxButton status)
        {
            _ConfirmStatus = status;
            // Only OKCancel gets the first caption pair; OK, YesNo and YesNoCancel all get the
            // second. For example, passing YesNo sets the left caption to 예 and the right caption
            // to 아니요.
            if(_ConfirmStatus == MessageBoxButton.OKCancel)
                this.LeftButtonCaption = "확인";
            else
                this.LeftButtonCaption = "예";

            if(_ConfirmStatus == MessageBoxButton.OKCancel)
                this.RightButtonCaption = "취소";
            else
                this.RightButtonCaption = "아니요";

            // The captions notify through their dependency properties, but IsConfirmMode is a
            // plain computed property, so it needs this explicit notification.
            RaisePropertyChanged("IsConfirmMode");
        }


        public bool IsConfirmMode
        {
            get
            {
                // True for every value except OK, for example OKCancel, YesNo or YesNoCancel.
                return _ConfirmStatus == MessageBoxButton.OK ? false : true;
            }

        }

        #region INotifyPropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string key)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a call on null.
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(key));
            }
        }
        #endregion INotifyPropertyChanged Member

    }
}
