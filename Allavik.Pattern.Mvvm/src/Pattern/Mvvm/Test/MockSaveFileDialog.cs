/*
 * Stands in for a save file dialog in tests. Show first takes a queued SaveFileDialogHook from the
 * owning MockDialogService. With no hook, it copies its settings onto a dialog from the service's
 * InnerService, shows that dialog and reads the file name back. With neither, it returns false.
 * The defaults do not prompt to create a file, do prompt before overwriting and start with an
 * empty name.
 */
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.Pattern.Mvvm.Test {
	class MockSaveFileDialog : MockFileDialog, ISaveFileDialog {
		#region Field

		ViewModel owner;

		#endregion

		#region Constructor

		public MockSaveFileDialog(MockDialogService service, ViewModel owner)
			: base(service) {
			this.owner = owner;
			this.CreatePrompt = false;
			this.OverwritePrompt = true;
			this.FileName = string.Empty;
		}

		#endregion

		#region Property

		public bool CreatePrompt {
			get;
			set;
		}

		public bool OverwritePrompt {
			get;
			set;
		}

		public override string FileName {
			get;
			set;
		}
		/// <summary>
		/// This always holds one element, so an empty FileName gives a one-item array holding an
		/// empty string.
		/// </summary>
		public override string[] FileNames {
			get { return new string[] { FileName }; }
		}

		#endregion

		#region Method

		public override bool? Show() {
			// FileName is taken from the hook only when ShowResult is true, and a null or false
			// result leaves the name unchanged but is still returned.
			if(base.Service.TryDequeueSaveFileDialogHook() is SaveFileDialogHook dialogHook) {
				if(dialogHook.ShowResult.HasValue && dialogHook.ShowResult.Value)
					this.FileName = dialogHook.FileName;
				return dialogHook.ShowResult;
			}

			// Without a hook or an inner service, the result is false and never null.
			IDialogService service = base.Service.InnerService;
			if(service == null)
				return false;

			ISaveFileDialog dialog = service.GetSaveFileDialog(owner);
			dialog.AddExtension = this.AddExtension;
			dialog.CheckFileExists = this.CheckFileExists;
			dialog.CheckPathExists = this.CheckPathExists;
			dialog.CreatePrompt = this.CreatePrompt;
			dialog.OverwritePrompt = this.OverwritePrompt;
			dialog.DefaultExt = DefaultExt;
			dialog.DereferenceLinks = DereferenceLinks;
			dialog.FileName = FileName;
			dialog.Filter = Filter;
			dialog.FilterIndex = FilterIndex;
			dialog.InitialDirectory = InitialDirectory;
			dialog.Title = Title;
			dialog.ValidateNames = ValidateNames;

			bool? result = dialog.Show();
			// Only FileName is copied back, and only when the dialog returns true.
			if (result ?? false) {
				this.FileName = dialog.FileName;
			}

			return result;
		}

		#endregion
	}
}
