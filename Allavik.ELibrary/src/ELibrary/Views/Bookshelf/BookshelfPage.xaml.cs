/*
 * Page whose content is defined entirely by its XAML markup.
 */
namespace Allavik.ELibrary.Views.Bookshelf
{
    using System.Windows.Controls;

    public partial class BookshelfPage : Page
    {
        public BookshelfPage()
        {
            this.InitializeComponent();
        }
    }
}
