/*
 * A trigger action that shows a configured user control inside a modal popup window when an
 * interaction request arrives. Invoke builds a new wrapper window around the control, sizes and
 * styles it from the action's properties, and shows it modally over the main window. When the
 * window closes, Invoke runs the request's callback with the same context. Before display, the
 * control's data context is refreshed, or taken from the attached element. The Closed handler
 * detaches the control from the window so the control can be hosted again on the next request.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Allavik.Pattern.Mvvm.Popup
{
    public class PopupChildWindowAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// A plain field behind a CLR property rather than a dependency property, so WindowStyle
        /// can be set but not bound.
        /// </summary>
        private Style _WindowStyle;

        public UserControl PopupControl
        {
            get { return (UserControl)GetValue(PopupControlProperty); }
            set { SetValue(PopupControlProperty, value); }
        }

        public double PopupWidth
        {
            get { return (double)GetValue(PopupWidthProperty); }
            set { SetValue(PopupWidthProperty, value); }
        }

        public double PopupHeight
        {
            get { return (double)GetValue(PopupHeightProperty); }
            set { SetValue(PopupHeightProperty, value); }
        }

        public SizeToContent SizeToContent
        {
            get { return (SizeToContent)GetValue(SizeToContentProperty); }
            set { SetValue(SizeToContentProperty, value); }
        }

        public Style WindowStyle
        {
            get { return _WindowStyle; }
            set { _WindowStyle = value; }
        }

        public static readonly DependencyProperty PopupControlProperty = DependencyProperty.Register(
            "PopupControl", typeof(UserControl), typeof(PopupChildWindowAction), new PropertyMetadata(null));

        public static readonly DependencyProperty PopupWidthProperty = DependencyProperty.Register(
            "PopupWidth", typeof(double), typeof(PopupChildWindowAction), new PropertyMetadata(default(double)));

        public static readonly DependencyProperty PopupHeightProperty = DependencyProperty.Register(
            "PopupHeight", typeof(double), typeof(PopupChildWindowAction), new PropertyMetadata(default(double)));

        /// <summary>
        /// Defaults to Manual, so the width and height applied in CreateWindow take effect unless
        /// this is changed.
        /// </summary>
        public static readonly DependencyProperty SizeToContentProperty = DependencyProperty.Register(
            "SizeToContent", typeof(SizeToContent), typeof(PopupChildWindowAction), new PropertyMetadata(SizeToContent.Manual));

        /// <summary>
        /// Holds the window for the current request; every Invoke replaces it with a new one.
        /// </summary>
        B2BPopupWindow WrapperWindow;

        protected override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void Invoke(object parameter)
        {
            // Nothing happens without a control to host, or when the parameter is not
            // InteractionRequestEventArgs.
            if (PopupControl == null)
            {
                return;
            }

            var args = parameter as InteractionRequestEventArgs;

            if (args == null)
            {
                return;
            }

            CreateWindow(args.Context);
            // ShowDialog blocks here until the window is closed; then the caller's callback runs.
            WrapperWindow.ShowDialog();

            // A request without a callback simply returns once the window has closed.
            if (args.Callback != null)
            {
                args.Callback(args.Context);
            }
        }

        private void CreateWindow(PopupNotification noti)
        {
            WrapperWindow = new B2BPopupWindow();
            WrapperWindow.Content = PopupControl;
            WrapperWindow.Owner = Application.Current.MainWindow;
            WrapperWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            WrapperWindow.Closed += WrapperWindow_Closed;
            WrapperWindow.Style = _WindowStyle;
            WrapperWindow.Title = noti.Title;
            WrapperWindow.SizeToContent = SizeToContent;

            // A width or height of 0, the registered default, becomes 100. The fallback is written
            // back to the action's properties, so it persists for later requests; with neither
            // size set, the window opens at 100 by 100.
            if (PopupWidth == 0)
            {
                PopupWidth = 100;
            }

            if (PopupHeight == 0)
            {
                PopupHeight = 100;
            }

            WrapperWindow.Width = PopupWidth;
            WrapperWindow.Height = PopupHeight;

            // Clearing and restoring the same data context makes the control's bindings
            // re-evaluate against it.
            var dataContext = PopupControl.DataContext;
            PopupControl.DataContext = null;
            PopupControl.DataContext = dataContext;

            // A control without its own data context takes the attached element's, which requires
            // AssociatedObject to be a FrameworkElement.
            if (PopupControl.DataContext == null)
            {
                PopupControl.DataContext = (base.AssociatedObject as FrameworkElement).DataContext;
            }
        }

        void WrapperWindow_Closed(object sender, EventArgs e)
        {
            // The handler unsubscribes first so it runs once per window, then clears Content and
            // Owner so the control and the main window are released from the closed window.
            WrapperWindow.Closed -= WrapperWindow_Closed;
            WrapperWindow.Close();
            WrapperWindow.Content = null;
            WrapperWindow.Owner = null;
        }
    }
}
