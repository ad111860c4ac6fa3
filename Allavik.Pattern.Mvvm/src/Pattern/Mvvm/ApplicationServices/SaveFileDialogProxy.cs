/*
 * Adds the save-only CreatePrompt and OverwritePrompt options to the file dialog proxy by
 * forwarding them to the wrapped SaveFileDialog.
 */
namespace Allavik.Pattern.Mvvm.ApplicationServices {
	using Microsoft.Win32;

	class SaveFileDialogProxy : FileDialogProxy<SaveFileDialog>, ISaveFileDialog {
		public SaveFileDialogProxy(ViewModel owner) : base(owner) {
		}

		public bool CreatePrompt {
			get { return Dialog.CreatePrompt; }
			set { Dialog.CreatePrompt = value; }
		}

		public bool OverwritePrompt {
			get { return Dialog.OverwritePrompt; }
			set { Dialog.OverwritePrompt = value; }
		}
	}
}
