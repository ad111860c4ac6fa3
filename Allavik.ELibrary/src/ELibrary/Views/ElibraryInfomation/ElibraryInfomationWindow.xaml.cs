/*
 * Shows a WPF window that closes when its button is clicked and exposes a version string read from
 * the current user's registry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Allavik.ELibrary.Views.ElibraryInfomation
{
    /// <summary>
    /// ElibraryInfomationWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ElibraryInfomationWindow : Window
    {
        public ElibraryInfomationWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)     
        {
            Close();
        }

        public string ElibraryVersion
        {
            // Each get reopens the per-user registry key and converts its Version value to a
            // string, so nothing is cached between reads.
            get
            {
                Microsoft.Win32.RegistryKey installInfoKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\AllaVik\eLibrary\1.0\InstallInfo");
                return installInfoKey.GetValue("Version").ToString();
            }
        }
    }
}
