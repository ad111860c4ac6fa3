namespace Allavik.ELibrary
{
    using Allavik.ELibrary.Models.Service;

    /// <summary>
    /// User 정보 상태.
    /// </summary>
    public class UserInfoState
    {
        /// <summary>
        /// 트레이로 닫기 여부
        /// </summary>
        public bool IsCloseToTray
        {
            // These are plain flags with no change notification, and they are false until set.
            get;
            set;
        }

        /// <summary>
        /// 창 최상위 표시 여부
        /// </summary>
        public bool IsWindowTopmost
        {
            get;
            set;
        }

        /// <summary>
        /// 종료시 확인 메시지 여부
        /// </summary>
        public bool IsCloseToExit
        {
            get;
            set;
        }
    }
}
