namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] <see cref="ApplicationServiceManager"/>에 등록할 수 있는 응용 서비스를 표시합니다.
	/// </summary>
	/// <remarks>
	/// 사용자 정의 응용 서비스는 이 인터페이스를 상속하는 인터페이스로 선언하고, 그 인터페이스 형식으로 등록하고 가져옵니다.
	/// </remarks>
	public interface IApplicationService {
	}
}
