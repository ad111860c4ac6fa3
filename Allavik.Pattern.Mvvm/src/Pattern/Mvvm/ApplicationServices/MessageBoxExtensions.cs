using System.Windows;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// <see cref="IMessageBox"/>에 대한 확장 메서드를 제공합니다.
	/// </summary>
	public static class MessageBoxExtensions {
		/// <summary>
		/// 지정한 메시지 및 제목, 단추, 아이콘을 포함하며 기본 응답 단추 선택을 지원하여 메시지 상자를 표시합니다.
		/// </summary>
		/// <param name="messageBox">
		/// 메시지 상자입니다.
		/// </param>
		/// <param name="messageBoxText">
		/// 대화 상자에 표시할 텍스트입니다.
		/// </param>
		/// <param name="caption">
		/// 대화 상자의 제목 표시줄에 표시할 텍스트입니다.
		/// </param>
		/// <param name="button">
		/// 대화 상자에 표시할 단추입니다.
		/// </param>
		/// <param name="icon">
		/// 대화 상자에 표시할 아이콘입니다.
		/// </param>
		/// <param name="defaultResult">
		/// 기본값으로 지정된 결과입니다.
		/// </param>
		/// <returns>
		/// <see cref="MessageBoxResult"/>
		/// <para>
		/// 반환 형식(<see cref="MessageBoxResult"/>)은 사용자가 클릭한 메시지 상자의 단추를 나타냅니다.
		/// </para>
		/// </returns>
		public static MessageBoxResult Show(this IMessageBox messageBox, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
			// The box is shown with no owning view model, so the service chooses the window
			// itself.
			return messageBox.Show(null, messageBoxText, caption, button, icon, defaultResult);
		}

		/// <summary>
		/// 지정한 메시지 상자의 오류 메시지 및 제목을 포함하며 기본 응답 단추 선택을 지원하여 메시지 상자를 표시합니다. 오류 메시지에서 확인 단추를 사용할 수 있습니다.
		/// </summary>
		/// <param name="messageBox">
		/// 메시지 상자입니다.
		/// </param>
		/// <param name="owner">
		///  메시지 상자를 소유하는 <see cref="ViewModel"/>입니다.
		/// </param>
		/// <param name="message">
		/// 대화 상자에 표시할 텍스트입니다.
		/// </param>
		/// <param name="caption">
		/// 대화 상자의 제목 표시줄에 표시할 텍스트입니다.
		/// </param>
		public static void ShowError(this IMessageBox messageBox, ViewModel owner, string message, string caption) {
			// The error box always uses one OK button, the error icon and OK as the default; the
			// result is discarded.
			messageBox.Show(owner, message, caption, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
		}

		/// <summary>
		/// 지정한 메시지 상자의 오류 메시지 및 제목을 포함하며 기본 응답 단추 선택을 지원하여 메시지 상자를 표시합니다. 오류 메시지에서 확인 단추를 사용할 수 있습니다.
		/// </summary>
		/// <param name="messageBox">
		/// 메시지 상자입니다.
		/// </param>
		/// <param name="message">
		/// 대화 상자에 표시할 텍스트입니다.
		/// </param>
		/// <param name="caption">
		/// 대화 상자의 제목 표시줄에 표시할 텍스트입니다.
		/// </param>
		public static void ShowError(this IMessageBox messageBox, string message, string caption) {
			ShowError(messageBox, null, message, caption);
		}
	}
}
