/*
 * Shows a message as a modal popup window owned by the caller's window, falling back to the main
 * window, and maps the dialog outcome onto the requested button set. The main-window lookup and
 * the dialog itself each run through DispatchIfNeed.
 */
using System.Windows;
using Allavik.Pattern.Mvvm.Popup;

namespace Allavik.Pattern.Mvvm.ApplicationServices
{
    public class ELibraryMessageBox : IMessageBox, IApplicationService
    {
        public MessageBoxResult Show(ViewModel owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // The window is found from the owner view model; a null owner skips the lookup.
            var ownerWindow = (Window)(owner == null ? null : ViewModel.FindWindow(owner));

            // Outside design mode, a missing owner window is replaced by the application's main
            // window.
            if (ownerWindow == null && !ViewModel.IsInDesignMode)
            {
                ownerWindow = Application.Current.DispatchIfNeed(() => Application.Current.MainWindow);
            }

            var confirmed = ownerWindow.DispatchIfNeed(() =>
            {
                B2BPopupWindow window = new B2BPopupWindow();
                window.SetConfirmStatus(button);
                var txtBlock = new System.Windows.Controls.TextBlock();
                txtBlock.Text = messageBoxText;

                window.Title = caption;
                txtBlock.Margin = new Thickness(10, 15, 10, 10);
                window.Content = txtBlock;
                window.SizeToContent = SizeToContent.WidthAndHeight;
                window.Owner = ownerWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The style is looked up from the main window's resources; FindResource throws
                // when the key cannot be found.
                window.Style = (System.Windows.Style)Application.Current.MainWindow.FindResource("B2BPopupWindowStyle");

                return window.ShowDialog();
            });

            // Only an explicit true from ShowDialog counts as confirmation; false, or null when
            // the window closes without a result, counts as declined.
            if (confirmed == true && confirmed.HasValue)
            {
                // OKCancel maps to OK or Cancel; every other button set maps to Yes or No, so a
                // confirmed OK-only box returns Yes.
                if (button == MessageBoxButton.OKCancel) return MessageBoxResult.OK;
                return MessageBoxResult.Yes;
            }
            else
            {
                if (button == MessageBoxButton.OKCancel) return MessageBoxResult.Cancel;
                return MessageBoxResult.No;
            }
        }
    }
}
