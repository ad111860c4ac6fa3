/*
 * Base for pages that hold the main window model and decide whether they can be shown: a page is
 * available when the window has a current user or when the page does not require authentication.
 * The window may be null only in design mode.
 */
using System.Windows;
using Allavik.Pattern.Mvvm;
using Allavik.ELibrary.Models;
using Allavik.ELibrary.Models.Service;
using Allavik.ELibrary.Models.Components;
using System.Linq.Expressions;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary.ViewModels
{
	public abstract class PageModel : ViewModel {

		private MainWindowModel window;

		protected PageModel(MainWindowModel window) {
			if (window == null && !IsInDesignMode) {
				throw Error.ArgumentNull("window");
			}
			this.window = window;
		}
		
		public MainWindowModel Window { get { return this.window; } }
		
		public virtual bool NeedsAuthentication { get { return false; } }
		public virtual bool IsAvailable { get { return this.Window.CurrentUser != null || !this.NeedsAuthentication; } }
	}
}
