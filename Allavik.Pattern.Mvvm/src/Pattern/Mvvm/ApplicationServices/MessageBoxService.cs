using System.Windows;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	/// <summary>
	/// [응용 서비스] .NET Framework에서 제공하는 <see cref="MessageBox"/>에 대한 응용 서비스를 정의합니다.
	/// </summary>
	public class MessageBoxService : IMessageBox {
		#region IMessageBox 멤버

		public MessageBoxResult Show(ViewModel owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
			// A null owner skips the window lookup and falls back to the application's main
			// window.
			Window window = owner == null ? null : ViewModel.FindWindow(owner) as Window;
			// The main-window fallback is skipped in design mode, where no real window is
			// expected.
			if(window == null && !ViewModel.IsInDesignMode)
				window = Application.Current.DispatchIfNeed(() => Application.Current.MainWindow);

			// The box is shown on the owner window's dispatcher so it is modal to that window;
			// without a window it is shown unowned. Either way defaultResult picks the default
			// button.
			return (window != null) ? window.DispatchIfNeed(() => MessageBox.Show(window, messageBoxText, caption, button, icon, defaultResult))
									: MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
		}

		#endregion
	}
}
