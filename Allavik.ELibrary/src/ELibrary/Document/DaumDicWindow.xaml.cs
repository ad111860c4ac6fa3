/*
 * Shows a dictionary page for a search term in the window's embedded browser, putting the term's
 * UTF-8 bytes, URL-encoded, into the query string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Web;

namespace Allavik.ELibrary.Document
{
    /// <summary>
    /// DaumDicWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DaumDicWindow : Window
    {
        public DaumDicWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the browser control exists before
        /// navigating.
        /// </summary>
        public DaumDicWindow(string searchKey)
            : this()
        {
            Navigate(searchKey);
        }

        public void Navigate(string searchkey)
        {
            string url = string.Format("http://engdic.daum.net/dicen/small_top.do?q={0}", ConvertStringToUTF8(searchkey));
            DaumBrowser.Navigate(url);
        }

        private string ConvertStringToUTF8(string targetString)
        {
            System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
            byte[] encBytes = utf8.GetBytes(targetString);
            // Percent-escapes each non-ASCII UTF-8 byte and turns spaces into '+'.
            return HttpUtility.UrlEncode(encBytes);
        }
    }
}
