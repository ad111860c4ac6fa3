/*
 * Code-behind for the sign-in page, whose two mouse handlers each flip one of the page's
 * checkboxes.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Allavik.ELibrary.Views.Authentication
{
    public partial class AuthenticationPage : Page
    {
        public AuthenticationPage()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// IsChecked is a nullable bool, and negating null gives null, so an indeterminate box
        /// stays indeterminate.
        /// </summary>
        private void RememberID(object sender, MouseButtonEventArgs e)
        {
            rememberMyNameCheckBox.IsChecked = !rememberMyNameCheckBox.IsChecked;
        }
        private void AutoLogIn(object sender, MouseButtonEventArgs e)
        {
            rememberMeCheckBox.IsChecked = !rememberMeCheckBox.IsChecked;
        }
    }
}
