using System;
using System.Threading;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// 진행 상태 모니터 인터페이스를 정의합니다.
	/// </summary>
	public interface IProgressMonitor : IProgress {
		/// <summary>
		/// 헤더를 가져오거나 설정합니다.
		/// </summary>
		object Header { get; set; }

		/// <summary>
		/// 작업 취소 토큰을 가져옵니다.
		/// </summary>
		CancellationToken CancellationToken { get; }
	}
}
