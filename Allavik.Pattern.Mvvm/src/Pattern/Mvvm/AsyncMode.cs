namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// 비동기 동작에 적용할 행위를 열거합니다.
	/// </summary>
	public enum AsyncMode {
		/// <summary>
		/// 정의되지 않았습니다.
		/// </summary>
		NotSet = 0,

		/// <summary>
		/// 동기 방식으로 명령을 실행합니다.
		/// </summary>
		Sync = 1,

		/// <summary>
		/// 비동기 방식으로 명령을 실행합니다.
		/// </summary>
		Async = 2,

        /// <summary>
        /// 비동기 방식으로 실행할 때 응용 프로그램이 바쁜 상태인지 나타냅니다. 
        /// </summary>
        /// <remarks>
        /// ExecuteAttribute 특성에 설정을 가져올 수 있습니다.
        /// </remarks>
        AsyncApplicationBusy = 3
	}
}
