/*
 * Wraps a Win32 file dialog of type T behind IFileDialog, building it on the owner view model's
 * thread when an owner is given and showing it from there too. Show asks ViewModel.FindWindow for
 * the owner's window and passes it to ShowDialog so the dialog is modal to that window. When no
 * window is found, the dialog is shown without one. Every option and result property reads or
 * writes the one wrapped dialog, so options set before Show take effect and results are read after
 * it.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

namespace Allavik.Pattern.Mvvm.ApplicationServices {
	abstract class FileDialogProxy<T> : IFileDialog where T : FileDialog, new() {
		// The modal owner
		private readonly ViewModel owner;

		/// <summary>
		/// Created once per proxy; the same instance carries the options into Show and the results
		/// out of it.
		/// </summary>
		private readonly T dialog;

		protected FileDialogProxy(ViewModel owner) {
			// With an owner, the dialog is built through the owner's DispatchIfNeed, so it lives
			// on the thread that Show later dispatches to.
			this.dialog = owner == null
				? new T()
				: owner.DispatchIfNeed(() => new T());
			this.owner = owner;
		}

		public bool? Show() {
			ViewModel owner = this.owner;
			var dialog = this.dialog;
			// The result is used only if it is a WPF Window; any other result, or a null owner,
			// takes the unowned branch.
			Window ownerWindow = owner == null ? null : ViewModel.FindWindow(owner) as Window;
			if (ownerWindow != null) {
				return owner.DispatchIfNeed<bool?>(() => dialog.ShowDialog(ownerWindow));
			}
			else {
				// Without an owner the dialog is shown on the calling thread, where it was built.
				return owner == null ? dialog.ShowDialog() : owner.DispatchIfNeed<bool?>(() => dialog.ShowDialog());
			}
		}

		protected T Dialog {
			get { return dialog; }
		}

		public bool AddExtension {
			get { return Dialog.AddExtension; }
			set { Dialog.AddExtension = value; }
		}

		public bool CheckFileExists {
			get { return Dialog.CheckFileExists; }
			set { Dialog.CheckFileExists = value; }
		}

		public bool CheckPathExists {
			get { return Dialog.CheckPathExists; }
			set { Dialog.CheckPathExists = value; }
		}

		public string DefaultExt {
			get { return Dialog.DefaultExt; }
			set { Dialog.DefaultExt = value; }
		}

		public bool DereferenceLinks {
			get { return Dialog.DereferenceLinks; }
			set { Dialog.DereferenceLinks = value; }
		}

		public string FileName {
			get { return Dialog.FileName; }
			set { Dialog.FileName = value; }
		}

		public IEnumerable<string> FileNames {
			get { return Dialog.FileNames; }
		}

		public string Filter {
			get { return Dialog.Filter; }
			set { Dialog.Filter = value; }
		}

		public int FilterIndex {
			get { return Dialog.FilterIndex; }
			set { Dialog.FilterIndex = value; }
		}

		public string InitialDirectory {
			get { return Dialog.InitialDirectory; }
			set { Dialog.InitialDirectory = value; }
		}

		public string SafeFileName {
			get { return Dialog.SafeFileName; }
		}

		public IEnumerable<string> SafeFileNames {
			get { return Dialog.SafeFileNames; }
		}

		public string Title {
			get { return Dialog.Title; }
			set { Dialog.Title = value; }
		}

		public bool ValidateNames {
			get { return Dialog.ValidateNames; }
			set { Dialog.ValidateNames = value; }
		}
	}
}
