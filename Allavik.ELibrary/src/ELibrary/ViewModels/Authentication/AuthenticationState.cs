namespace Allavik.ELibrary.ViewModels.Authentication
{
    /// <summary>
    /// 인증정보 상태를 표현합니다.
    /// </summary>
    public class AuthenticationState
    {
        /// <summary>
        /// 인증정보 상태의 계층 경로를 나타냅니다.
        /// </summary>
        public static string[] Paths
        {
            get
            {
                // A new array is returned on each call, so callers cannot change the stored path.
                return new string[] { "App", "Authentication" };
            }
        }

        /// <summary>
        /// 저장된 인증정보 상태를 반환합니다.
        /// </summary>
        /// <returns></returns>
        public static AuthenticationState Get()
        {
            // When no IStateRepository is registered, Get returns null and Set does nothing.
            IStateRepository stateRepos = Pattern.Mvvm.ApplicationServices.ApplicationServiceManager.Get<IStateRepository>();

            if (stateRepos != null)
                return stateRepos.Get<AuthenticationState>(Paths);

            return null;
        }

        /// <summary>
        /// 인증정보 상태를 저장합니다.
        /// </summary>
        /// <param name="state"></param>
        public static void Set(AuthenticationState state)
        {
            IStateRepository stateRepos = Pattern.Mvvm.ApplicationServices.ApplicationServiceManager.Get<IStateRepository>();

            if (stateRepos != null)
                stateRepos.Set<AuthenticationState>(state, Paths);
        }

        /// <summary>
        /// 제공자 ID를 획득하거나 설정합니다.
        /// </summary>
        public string ServiceId { get; set; }

        /// <summary>
        /// 사용자 이름을 획득하거나 설정합니다.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 인증 토큰을 획득하거나 설정합니다.
        /// </summary>
        public string AuthenticationToken { get; set; }
    }
}
