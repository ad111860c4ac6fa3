using System.Windows;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] .NET Framework에서 제공하는 <see cref="MessageBox"/>에 대한 응용 서비스 인터페이스를 정의합니다.
	/// </summary>
	public interface IMessageBox : IApplicationService {
		/// <summary>
		/// 지정한 소유자 창, 메시지, 제목, 단추, 아이콘을 포함하며 기본 응답 단추 선택을 지원하여 메시지 상자를 표시합니다. 
		/// </summary>
		/// <param name="owner">
		///	메시지 상자를 소유하는 <see cref="ViewModel"/>입니다.
		/// </param>
		/// <param name="messageBoxText">
		///	대화 상자에 표시할 텍스트입니다.
		/// </param>
		/// <param name="caption">
		///	대화 상자의 제목 표시줄에 표시할 텍스트입니다.
		/// </param>
		/// <param name="button">
		///	대화 상자에 표시할 단추입니다.
		/// </param>
		/// <param name="icon">
		///	대화 상자에 표시할 아이콘입니다.
		/// </param>
		/// <param name="defaultResult">
		///	기본값으로 지정된 결과입니다.
		/// </param>
		/// <returns>
		/// <see cref="MessageBoxResult"/>
		/// <para>
		/// 반환 형식(<see cref="MessageBoxResult"/>)은 사용자가 클릭한 메시지 상자의 단추를 나타냅니다.
		/// </para>
		/// </returns>
		MessageBoxResult Show(ViewModel owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);
	}
}
