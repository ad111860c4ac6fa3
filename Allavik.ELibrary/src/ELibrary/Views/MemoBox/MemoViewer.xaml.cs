namespace Allavik.ELibrary.Views.MemoBox
{
    using System.Windows.Controls;

    /// <summary>
    /// 쪽지함 팝업의 내용입니다. DataContext 는 XAML 에서 만드는 MemoBoxPageModel 입니다.
    /// </summary>
    public partial class MemoViewer : UserControl
    {
        public MemoViewer()
        {
            this.InitializeComponent();
        }
    }
}
