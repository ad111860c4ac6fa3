/*
 * Checks whether software this program needs is installed and, when something is missing, shows a
 * modal window that lists it. A caller runs CheckOmittedInstallation first, which does three
 * things. It builds the required-product table for the detected OS and removes each entry whose
 * name matches an installed Windows Installer product. It then reads the media player version from
 * the registry and binds the shared missing list to the window. ShowOmittedInstallation opens the
 * dialog only if that list is non-empty. All three buttons post a message to a window titled
 * DLauncher, if one exists, and then close this window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Diagnostics;
using WindowsInstaller;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Automation.Peers;

namespace Allavik.ELibrary.Views.OmittedInstallation
{
    /// <summary>
    /// OmittedInstallationWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OmittedInstallationWindow : Window
    {
        #region Using Call LauncherWindow Function
        
        /// <summary>
        /// Custom message posted to the launcher window in CloseOmittedInstallationWindow; the
        /// receiving window must use the same number.
        /// </summary>
        const int WM_DLDESTROY = 4776;

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="SendMessage")]
        static extern int SendMessage(System.IntPtr hWnd, int Msg, int wParam, int lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="ReleaseCapture")]
        static extern bool ReleaseCapture();

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr FindWindow(
            string strClassName, string strWindowName);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int PostMessage(
            IntPtr hWnd, UInt32 Msg, int wParam, int lParam);

        #endregion

        #region Variables
        /// <summary>
        /// Win32 WM_NCLBUTTONDOWN; sent with HTCAPTION, it tells the system the left button went
        /// down on the title bar, which starts a native window move.
        /// </summary>
        private readonly int WMNCLBUTTONDOWN = 0xA1;
        private readonly int HTCAPTION = 2;

        private readonly string mInstallLinkID = "EI";// 설치 링크 타겟

        private readonly string mDefaultInstallLink = "http://digital.bookstore.example/digital/guide/guideMain.ink?guidePage=guide06_01setup&guide_menuNo=6"; // 설치 링크 경로

        /// <summary>
        /// Keyed by product name as Windows Installer reports it; entries still present after
        /// CheckRequiredInstalled are the missing ones. Null until InitRequiredInstallDictionary
        /// runs.
        /// </summary>
        private Dictionary<string, string> mRequiredInstallDictionary; // 필수 설치되어 있어야할 프로그램의 목록
        #endregion

        /// <summary>
        /// Both checks only append to this list; it becomes the ItemsSource of IT_OmittedInstall
        /// and decides whether ShowOmittedInstallation opens the dialog.
        /// </summary>
        ObservableCollection<string> OmittedInstallList { get; set; } // 미설치된 프로그램 리스트

        #region ctor
        public OmittedInstallationWindow()
        {
            InitializeComponent();

            MakeEvent();

            OmittedInstallList = new ObservableCollection<string>();
        }
        #endregion

        #region 이벤트 정의부

        // 이벤트 정의
        private void MakeEvent()
        {
            Loaded += new RoutedEventHandler(OmittedInstallationWindow_Loaded);
            Btn_Close.Click += new RoutedEventHandler(Btn_Close_Click);
            Btn_eLibraryClose.Click += new RoutedEventHandler(Btn_eLibraryClose_Click);
            Btn_InstallLink.Click += new RoutedEventHandler(Btn_InstallLink_Click);
            // Drag starts on a move with the left button pressed over the caption strip. The
            // strip's right margin leaves the close button clickable.
            Grid_CaptionDrag.PreviewMouseMove += new MouseEventHandler(Grid_CaptionDrag_PreviewMouseMove);
            Grid_CaptionDrag.PreviewMouseUp += new MouseButtonEventHandler(Grid_CaptionDrag_PreviewMouseUp);
        }

        void Grid_CaptionDrag_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            CaptionDragWindow();
        }

        void Grid_CaptionDrag_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Checking the button state keeps a plain hover over the strip from starting a move.
            if (e.LeftButton == MouseButtonState.Pressed)
                CaptionDragWindow();
        }


        #region 설치 링크 클릭
        void Btn_InstallLink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the guide page in a separate browser process, then closes through the same
            // path as the other buttons, so the launcher also gets its message.
            System.Diagnostics.Process.Start("iexplore.exe", GetInstallLinkPath());
            CloseOmittedInstallationWindow();
        }
        #endregion	
        #region 전자책도서관 종료
        void Btn_eLibraryClose_Click(object sender, RoutedEventArgs e)
        {
            CloseOmittedInstallationWindow();
        }
        #endregion	
        #region Close 버튼 이벤트
        void Btn_Close_Click(object sender, RoutedEventArgs e)
        {
            CloseOmittedInstallationWindow();
        }
        #endregion




        #endregion 


        #region Private Methods
        #region 전자책도서관 종료
        private void CloseOmittedInstallationWindow()
        {
            // Finds the launcher by window title alone (null class name); a zero handle means no
            // such window, and then only this window closes.
            var launcherWindow = FindWindow(null, "DLauncher");
            if (IntPtr.Zero != launcherWindow)
            {
                // PostMessage queues the message and returns without waiting, so this window still
                // closes if the launcher is busy.
                PostMessage(launcherWindow, WM_DLDESTROY, 0, 0);
            }
            this.Close();
        }
        #endregion
        #region 윈도우 컨트롤 초기위치 지정
        void OmittedInstallationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            double screenWidth, screenHeight, windowWidth, windowHeight;
            var size = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            // Centres on the primary screen: a 1920x1080 screen and a 400x300 window give Left =
            // 960 - 200 = 760 and Top = 540 - 150 = 390.
            screenWidth = System.Convert.ToDouble(size.Width) / 2;
            screenHeight = System.Convert.ToDouble(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height) / 2;

            windowWidth = this.Width / 2;
            windowHeight = this.Height / 2;
            this.Left = screenWidth - windowWidth;
            this.Top = screenHeight - windowHeight;
        }
        #endregion
        #region Caption 끌어서 창이동
        private void CaptionDragWindow()
        {
            // WPF captured the mouse on the button press, so capture is released first; the system
            // move started by the caption click sent below then receives the mouse.
            ReleaseCapture();
            IntPtr handle = new WindowInteropHelper(this).Handle;
            SendMessage(handle, this.WMNCLBUTTONDOWN, this.HTCAPTION, 0);
        }
        #endregion

        #region GetInstallLinkPath
        // 설치 링크 경로 가져옴
        private string GetInstallLinkPath()
        {
            return mDefaultInstallLink;
        }
        #endregion

        #region CheckOmittedInstallation - 미설치된 SW 체크
        // OS 버전에 따라 필수조건 목록 구성
        private bool InitRequiredInstallDictionary()
        {

            // GetOSVersion packs major*100 + minor*10 + native processor architecture into one
            // value; only the enum members listed below get an entry, and any other value makes
            // the whole check return false.
            OSVersion osver = SystemEnvironmentInfo.GetOSVersion();
            mRequiredInstallDictionary = new Dictionary<string, string>();
            switch (osver)
            {
                case OSVersion.WindowsXPx86:
                case OSVersion.WindowsVISTAx86:
                case OSVersion.Windows7x86:
                case OSVersion.Windows7x64:
                case OSVersion.Windows8x86:
                case OSVersion.Windows8x64:
                    // Key and value are the same name: the key is matched against installed
                    // products, and the value is what gets shown as missing.
                    mRequiredInstallDictionary.Add("Fasoo DRM Client for Ralreto Book Wix", "Fasoo DRM Client for Ralreto Book Wix");
                    return true;
            }
            return false;
        }

        // 필수조건 체크
        private bool CheckRequiredInstalled()
        {
            // Creates the Windows Installer automation object by ProgID, walks every registered
            // product code and reads each product's name.
            Installer installer = (Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
            var products = installer.Products;
            string InstalledProductName;
            foreach (string prod in products)
            {
                InstalledProductName = installer[prod, "ProductName"];
                // Removing matched entries leaves only products that were not found.
                if (mRequiredInstallDictionary.ContainsKey(InstalledProductName))
                    mRequiredInstallDictionary.Remove(InstalledProductName);
            }

            if (mRequiredInstallDictionary.Count == 0)
                return true;

            string RequiredProductName = string.Empty;
            // Each leftover entry's value is appended to the shared list for display.
            foreach (var key in mRequiredInstallDictionary.Keys)
            {
                mRequiredInstallDictionary.TryGetValue(key, out RequiredProductName);
                OmittedInstallList.Add(string.Format("{0}", RequiredProductName));
            }

            return false;
        }

        // 윈도우미디어플레이어 설치체크 : 미설치시 10.0을 설치하도록 유도
        private bool CheckWindowsMediaPlayerVersion()
        {
            // Reads the Active Setup component entry whose "Version" value holds the player
            // version. A missing key or Version value counts as not installed.
            using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Active Setup\\Installed Components\\{22d6f312-b0f6-11d0-94ab-0080c74c7e95}"))
            if (rkey != null)
            {
                // Convert.ToString turns a missing Version value (null) into an empty string,
                // which falls through to the not-installed branch.
                string version = Convert.ToString(rkey.GetValue("Version"));
                if (!string.IsNullOrEmpty(version))
                {
                    // 버전구조 " 13.0.9600.17059 " 에서 12.0,
                    // Substring 앞의 두자리 우선 가져옴
                    string major = version.Substring(0, 2);
                    int m = 0;
                    // Only the first two characters are parsed. A Version of 12.0.7601 gives 12,
                    // which passes. A value such as 9.0.0.4503 gives "9.", which does not parse
                    // and counts as missing.
                    if (int.TryParse(major, out m) && m >= 10)
                    {
                        return true;
                    }
                    else if (major == "10"||major =="11"||major =="12")
                    {
                        return true;
                    }
                }
            }

            // Reached for a missing key, an empty version or a major version below 10; the added
            // text asks for media player 10 or later.
            OmittedInstallList.Add("윈도우미디어플레이어 10 이상");
            return false;
        }

        #endregion

        #endregion


        #region Public Methods

        /// <summary>
        /// Call CheckOmittedInstallation first, since the list starts empty and the dialog opens
        /// only if a check added something.
        /// </summary>
        public void ShowOmittedInstallation()
        {
            if (OmittedInstallList.Count > 0)
            {
                this.ShowDialog();
            }
        }

        /// <summary>
        /// 미설치프로그램 체크
        /// </summary>
        /// <returns>체크 성공 여부</returns>
        public bool CheckOmittedInstallation()
        {

            // Must come first, because CheckRequiredInstalled reads the dictionary built here. On
            // an unlisted OS the method returns false without running either check or binding the
            // list.
            if (!InitRequiredInstallDictionary())
            {
                return false;
            }

            // The checks' own return values are not used; the outcome is read from the list they
            // append to.
            CheckRequiredInstalled();

            CheckWindowsMediaPlayerVersion();



            // Binding happens after both checks, so the list shown holds every missing item; true
            // means nothing was missing.
            IT_OmittedInstall.ItemsSource = OmittedInstallList;
            if (OmittedInstallList.Count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
