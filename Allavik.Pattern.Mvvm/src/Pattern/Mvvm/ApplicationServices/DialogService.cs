using System.Windows;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] 파일 대화 상자를 제공하는 대화 상자 서비스입니다.
	/// </summary>
	public class DialogService : IDialogService {
		/// <summary>
		/// Windows Presentation Foundation(WPF) 파일 열기 대화 상자를 표시하는 방법을 제공합니다.
		/// </summary>
		/// <param name="owner">대화 상자를 소유하는 <see cref="ViewModel"/>입니다.</param>
		/// <returns>파일 열기 대화 상자입니다.</returns>
		public IOpenFileDialog GetOpenFileDialog(ViewModel owner) {
			// A new proxy is made on each call, so settings never carry over from one dialog to
			// the next.
			return new OpenFileDialogProxy(owner);
		}

		/// <summary>
		/// Windows Presentation Foundation(WPF) 파일 저장 대화 상자를 표시하는 방법을 제공합니다.
		/// </summary>
		/// <param name="owner">대화 상자를 소유하는 <see cref="ViewModel"/>입니다.</param>
		/// <returns>파일 저장 대화 상자입니다.</returns>
		public ISaveFileDialog GetSaveFileDialog(ViewModel owner) {
			// A new proxy is made on each call, bound to the given owner, which may be null.
			return new SaveFileDialogProxy(owner);
		}
	}
}
