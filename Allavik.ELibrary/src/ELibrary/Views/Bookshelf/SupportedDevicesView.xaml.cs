namespace Allavik.ELibrary.Views.Bookshelf
{
    using System.Windows.Controls;
    using Allavik.ELibrary.Models.Service;
    using Allavik.Pattern.Mvvm.ApplicationServices;

    /// <summary>
    /// 지원 단말기 정보 팝업의 내용입니다. 서비스가 알려 주는 단말기 모델 목록을 보여 줍니다.
    /// </summary>
    public partial class SupportedDevicesView : UserControl
    {
        public SupportedDevicesView()
        {
            this.InitializeComponent();
            this.DataContext = ApplicationServiceManager.Get<IServiceManager>();
        }
    }
}
