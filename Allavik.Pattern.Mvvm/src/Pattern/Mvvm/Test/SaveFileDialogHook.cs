namespace Allavik.Pattern.Mvvm.Test {
	/// <summary>
	/// Represents a scripted result of a save file dialog.
	/// </summary>
	public class SaveFileDialogHook {
		private static SaveFileDialogHook resultNull;
		private static SaveFileDialogHook resultFalse;
		private bool? showResult;
		private string fileName;

		/// <summary>
		/// Gets a hook whose dialog result is null.
		/// </summary>
		public static SaveFileDialogHook Null {
			get {
				// Created lazily and shared, so every null-result hook is the same instance.
				if (resultNull == null) {
					resultNull = new SaveFileDialogHook(null, null);
				}
				return resultNull;
			}
		}

		/// <summary>
		/// Gets a hook whose dialog result is false.
		/// </summary>
		public static SaveFileDialogHook False {
			get {
				if (resultFalse == null) {
					resultFalse = new SaveFileDialogHook(false, null);
				}
				return resultFalse;
			}
		}

		/// <summary>
		/// Creates a hook whose dialog result is true with the specified file name.
		/// </summary>
		/// <param name="fileName">The selected file name.</param>
		public static SaveFileDialogHook True(string fileName) {
			// A true result must carry a file name; use Null or False for a dialog that yields
			// none.
			if (fileName == null) {
				throw Error.ArgumentNull("fileName");
			}
			return new SaveFileDialogHook(true, fileName);
		}

		private SaveFileDialogHook(bool? showResult, string fileName) {
			this.showResult = showResult;
			this.fileName = fileName;
		}

		/// <summary>
		/// Gets the dialog result.
		/// </summary>
		public bool? ShowResult {
			get { return showResult; }
		}

		/// <summary>
		/// Gets the selected file name.
		/// </summary>
		public string FileName {
			get { return fileName; }
		}
	}
}
