using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Allavik.ELibrary.Views.Media
{
    /// <summary>
    /// WinLylicsViewer.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class WinLylicsViewer : Window
    {
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        private readonly int WMNCLBUTTONDOWN = 0xA1;
        private readonly int HTCAPTION = 0x02;

        public WinLylicsViewer()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnAlwaysTop_Checked(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
        }

        private void BtnAlwaysTop_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Topmost = false;
        }

        private void Btn_Drag_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // With WindowStyle None the window has no title bar to drag. Releasing the mouse
            // capture and then posting a caption hit to the window makes Windows run its own
            // native move loop while the button is held. A move with no button pressed is left.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            ReleaseCapture();
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            SendMessage(handle, WMNCLBUTTONDOWN, HTCAPTION, 0);
        }
    }
}
