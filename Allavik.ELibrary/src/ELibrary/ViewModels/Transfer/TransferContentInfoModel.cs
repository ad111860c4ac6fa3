using Allavik.ELibrary.Models.Service;

namespace Allavik.ELibrary.ViewModels.Transfer
{
    /// <summary>
    /// 전송할 컨텐츠 정보를 표현하는 데이터 컨테이너입니다.
    /// </summary>
    public class TransferContentInfoModel : ContentViewModel
    {
        private bool isSelected;
        
        /// <summary>
        /// IsSelected 경로입니다.
        /// </summary>
        static string IsSelectedPropertyName;

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferContentInfoModel"/> class.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="rental">The rental.</param>
        public TransferContentInfoModel(IService service, IContentRental rental)
            : base(rental)
        {
            // Instances start unselected, and no change notification is raised for this.
            this.isSelected = false;
        }

        /// <summary>
        /// 사용자가 UI 에서 체크 했는지를 설정 합니다.
        /// </summary>
        /// <value>
        /// 선택을 했다면 true, 아니라면 false
        /// </value>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Setting the same value returns early, so PropertyChanged fires only on real
                // changes.
                if (isSelected == value)
                    return;

                isSelected = value;

                // The property name is computed once, on the first real change, and cached in a
                // static field shared by all instances.
                if (IsSelectedPropertyName == null)
                    IsSelectedPropertyName = PropertyName.Of(() => IsSelected);

                base.OnPropertyChanged(IsSelectedPropertyName);
            }
        }
    }

}
