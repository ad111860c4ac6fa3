using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	abstract class FileDialogProxy<T> : IFileDialog where T : FileDialog, new() {
		// The modal owner
		private readonly ViewModel owner;

		private readonly T dialog;

		/// <summary>
		/// The dialog is built on the owner's dispatcher thread when there is an owner, so it
		/// belongs to that UI thread.
		/// </summary>
		protected FileDialogProxy(ViewModel owner) {
			var dialog = owner == null
				? new T()
				: owner.DispatchIfNeed(() => new T());
			this.owner = owner;
			this.dialog = dialog;
		}

		public bool? Show() {
			ViewModel owner = this.owner;
			var dialog = this.dialog;
			// With an owner window the dialog is modal to it; otherwise it is shown without an
			// owner.
			Window owerWindow = owner == null ? null : ViewModel.FindWindow(owner) as Window;
			if (owerWindow != null) {
				return owner.DispatchIfNeed<bool?>(() => dialog.ShowDialog(owerWindow));
			}
			else {
				// Without an owner the dialog is shown on the calling thread, where it was built.
				return owner == null ? dialog.ShowDialog() : owner.DispatchIfNeed<bool?>(() => dialog.ShowDialog());
			}
		}

		protected T Dialog {
			get { return dialog; }
		}

		/// <summary>
		/// Each property forwards straight to the wrapped dialog, so values set before Show are the
		/// ones the dialog uses.
		/// </summary>
		public bool AddExtension {
			get { var dialog = Dialog; return dialog.AddExtension; }
			set { var dialog = Dialog; dialog.AddExtension = value; }
		}

		public bool CheckFileExists {
			get { var dialog = Dialog; return dialog.CheckFileExists; }
			set { var dialog = Dialog; dialog.CheckFileExists = value; }
		}

		public bool CheckPathExists {
			get { var dialog = Dialog; return dialog.CheckPathExists; }
			set { var dialog = Dialog; dialog.CheckPathExists = value; }
		}

		public string DefaultExt {
			get { var dialog = Dialog; return dialog.DefaultExt; }
			set { var dialog = Dialog; dialog.DefaultExt = value; }
		}

		public bool DereferenceLinks {
			get { var dialog = Dialog; return dialog.DereferenceLinks; }
			set { var dialog = Dialog; dialog.DereferenceLinks = value; }
		}

		public string FileName {
			get { var dialog = Dialog; return dialog.FileName; }
			set { var dialog = Dialog; dialog.FileName = value; }
		}

		public IEnumerable<string> FileNames {
			get { var dialog = Dialog; return dialog.FileNames; }
		}

		public string Filter {
			get { var dialog = Dialog; return dialog.Filter; }
			set { var dialog = Dialog; dialog.Filter = value; }
		}

		public int FilterIndex {
			get { var dialog = Dialog; return dialog.FilterIndex; }
			set { var dialog = Dialog; dialog.FilterIndex = value; }
		}

		public string InitialDirectory {
			get { var dialog = Dialog; return dialog.InitialDirectory; }
			set { var dialog = Dialog; dialog.InitialDirectory = value; }
		}

		public string SafeFileName {
			get { var dialog = Dialog; return dialog.SafeFileName; }
		}

		public IEnumerable<string> SafeFileNames {
			get { var dialog = Dialog; return dialog.SafeFileNames; }
		}

		public string Title {
			get { var dialog = Dialog; return dialog.Title; }
			set { var dialog = Dialog; dialog.Title = value; }
		}

		public bool ValidateNames {
			get { var dialog = Dialog; return dialog.ValidateNames; }
			set { var dialog = Dialog; dialog.ValidateNames = value; }
		}
	}
}
