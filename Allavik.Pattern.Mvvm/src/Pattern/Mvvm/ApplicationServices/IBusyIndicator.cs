using System;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] 바쁜 상태 표시기 인터페이스를 정의합니다.
	/// </summary>
	/// <remarks>
	/// 비동기 동작을 처리할 때 Busy 상태에 대한 제어가 필요한 경우 사용할 수 있는 응용 서비스입니다.<br/>
	/// 컨텐츠에 대한 부분적인 Busy만 표현할 수 있습니다. 예). GPS, 네트워크, 서버 통신 등이 필요한 경우 팝업을 표시할 수 있습니다.
	/// </remarks>
	/// <example>
	/// <para>
	/// 사용자 정의 응용 서비스에 대한 표현식 <see cref="IApplicationService">인터페이스</see>를 선언합니다.(코드-비하인드 파일과 연결되는 서비스로 표현되어서는 안 됨) :
	/// </para>
	/// <code language="[cs/vb]">
	/// using System;
	///
	/// namespaces Namespace
	/// {
	/// 	public interface ICustomService : IApplicationService
	/// 	{
	/// 	}
	/// }
	/// </code>
	/// <para>
	/// 사용자 정의 응용 서비스를 선언하는 방식은 <see cref="IApplicationService">인터페이스에 대한 주석</see>을 참고해 주세요.
	/// </para>
	/// </example>
	public interface IBusyIndicator : IApplicationService {
		#region Property

		/// <summary>
		/// 바쁜 상태 표시 여부를 가져옵니다.
		/// </summary>
		bool IsBusy { get; }

		#endregion

		#region Method

		/// <summary>
		/// 컨텐츠에 대한 바쁜 상태를 표시합니다.
		/// </summary>
		/// <param name="content">
		/// 표시가 될 컨텐츠입니다.
		/// </param>
		/// <remarks>
		/// 비동기 동작을 처리할 때
		/// <para>
		/// 바쁜 상태 표시를 중지하려면 메서드가 반환하는 요청을 닫아야 합니다.
		/// </para>
		/// <code>
		/// using(IDisposable result = BusyIndicator.Request(content))
		/// {
		/// }
		/// </code>
		/// </remarks>
		IDisposable Request(object content);

		#endregion
	}
}
