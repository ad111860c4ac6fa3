using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.Pattern.Mvvm.Test {
	public class MockDialogService : MockService<IDialogService>, IDialogService {
		private Queue<SaveFileDialogHook> saveScenario;

		public static IDisposable HookSave(params string[] scenario) {
			if (scenario == null) {
				throw Error.ArgumentNull("scenario");
			}
			var hookScenario = new SaveFileDialogHook[scenario.Length];
			for (int i = 0; i < scenario.Length; i++) {
				string fileName = scenario[i];
				// HookSave("a.txt", null) queues a true hook for a.txt, then the shared Null hook.
				hookScenario[i] = fileName == null ? SaveFileDialogHook.Null : SaveFileDialogHook.True(fileName);
			}
			return new MockDialogService(hookScenario);
		}

		private MockDialogService(SaveFileDialogHook[] saveScenario)
			: base() {
			if (saveScenario == null) {
				throw Error.ArgumentNull("saveScenario");
			}
			foreach (SaveFileDialogHook hook in saveScenario) {
				if (hook == null) {
					throw Error.ArgumentElementNull("saveScenario");
				}
			}
			this.saveScenario = new Queue<SaveFileDialogHook>(saveScenario);
		}

		public IOpenFileDialog GetOpenFileDialog(ViewModel owner) {
			if (IsDisposed) {
				throw Error.ObjectDisposed(GetType().FullName);
			}
			throw new NotSupportedException();
		}

		public ISaveFileDialog GetSaveFileDialog(ViewModel owner) {
			if (IsDisposed) {
				throw Error.ObjectDisposed(GetType().FullName);
			}
			return new MockSaveFileDialog(this, owner);
		}

		internal SaveFileDialogHook TryDequeueSaveFileDialogHook() {
			if (IsDisposed) {
				throw Error.ObjectDisposed(GetType().FullName);
			}
			// Null here means the scenario is used up, which differs from the Null hook, a
			// scripted null dialog result.
			if (!saveScenario.Any()) {
				return null;
			}
			return saveScenario.Dequeue(); 
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The queue is dropped only on explicit dispose; after that, calls fail the
				// IsDisposed check before touching it.
				saveScenario.Clear();
				saveScenario = null;
			}
			base.Dispose(disposing);
		}

		internal IDialogService InnerService {
			get { return base.InnerService ; }
		}
	}
}
