using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] 대화 상자 서비스에 대한 방법을 제공합니다.
	/// </summary>
	public interface IDialogService : IApplicationService {
		/// <summary>
		/// Windows Presentation Foundation(WPF) 파일 열기 대화 상자를 표시하는 방법을 제공합니다.
		/// </summary>
		/// <param name="owner">대화 상자를 소유하는 <see cref="ViewModel"/>입니다.</param>
		/// <returns>파일 열기 대화 상자입니다.</returns>
		IOpenFileDialog GetOpenFileDialog(ViewModel owner);
		
		/// <summary>
		/// Windows Presentation Foundation(WPF) 파일 저장 대화 상자를 표시하는 방법을 제공합니다.
		/// </summary>
		/// <param name="owner">대화 상자를 소유하는 <see cref="ViewModel"/>입니다.</param>
		/// <returns>파일 저장 대화 상자입니다.</returns>
		ISaveFileDialog GetSaveFileDialog(ViewModel owner);
	}
}
