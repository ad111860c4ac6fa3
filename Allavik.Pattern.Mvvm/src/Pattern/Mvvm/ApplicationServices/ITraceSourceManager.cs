using System.Diagnostics;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] 추적 소스에 대한 응용 서비스 인터페이스를 정의합니다.
	/// </summary>
	public interface ITraceSourceManager : IApplicationService {
		/// <summary>
		/// 추적 소스에대한 인덱서 속성을 가져옵니다.
		/// </summary>
		/// <param name="traceSourceName">
		/// 추적 소스 명입니다.
		/// </param>
		/// <returns>
		/// <see cref="TraceSource"/>
		/// </returns>
		TraceSource this[string traceSourceName] {
			// Sources are looked up by name; what happens for a name that is not known depends on
			// the implementation.
			get;
		}
	}
}
