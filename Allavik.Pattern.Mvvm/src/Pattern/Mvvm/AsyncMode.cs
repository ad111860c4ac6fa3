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
        AsyncApplicationBusy = 3,

		/// <summary>
		/// UI 스레드에서 명령을 실행합니다. <see cref="Sync"/>와 같습니다.
		/// </summary>
		UI = Sync,

		/// <summary>
		/// 뷰 모델의 현재 실행 문맥(UI 스레드)에서 명령을 실행합니다. <see cref="Sync"/>와 같습니다.
		/// </summary>
		Current = Sync,

		/// <summary>
		/// 호출한 쪽이 결과를 기다리지 않는 명령입니다. 화면에 연결된 컬렉션을 고치는 명령이므로 UI 스레드에서 실행합니다. <see cref="Sync"/>와 같습니다.
		/// </summary>
		FireAndForget = Sync,

		/// <summary>
		/// 비동기 방식으로 명령을 실행합니다. <see cref="Async"/>와 같습니다.
		/// </summary>
		Asynchronous = Async,

		/// <summary>
		/// 비동기 방식으로 실행하면서 바쁜 상태를 표시합니다. <see cref="AsyncApplicationBusy"/>와 같습니다.
		/// </summary>
		ParallelReporting = AsyncApplicationBusy
	}
}
