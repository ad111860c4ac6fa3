/*
 * Adds a selection flag to a content view model so a bookshelf item can be marked as selected,
 * with a property change raised only when the flag actually flips.
 */
using System.Windows;
using Allavik.Pattern.Mvvm;
using Allavik.ELibrary.Models;
using Allavik.ELibrary.Models.Service;
using Allavik.ELibrary.Models.Components;
using System.Linq.Expressions;
using System.ComponentModel;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary.ViewModels.Bookshelf
{
	public class ContentItemModel : ContentViewModel {

		#region Fields
		private bool isSelected;
		#endregion // Fields

		#region Constructors
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ContentItemModel()
			: base() {
			this.isSelected = false;
		}

		public ContentItemModel(IContentRental rental)
			: base(rental) {
			this.isSelected = false;
		}
		#endregion // Constructors

		#region Properties
		public bool IsSelected {
			get {
				return this.isSelected;
			}
			set {
				// Assigning the value the flag already holds returns early, so bindings are not
				// notified for writes that change nothing.
				if (this.isSelected == value) {
					return;
				}
				this.isSelected = value;
				OnPropertyChanged(() => IsSelected);
			}
		}
		#endregion // Properties
	}
}
