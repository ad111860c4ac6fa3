using System.ComponentModel;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// Represents a property changed event args.
	/// </summary>
	public class ViewModelPropertyChangedEventArgs : PropertyChangedEventArgs {
		private ViewModelProperty property;
		
		private static ViewModelProperty VerifyProperty(ViewModelProperty property) {
			if (property == null) {
				throw Error.ArgumentNull("property");
			}
			return property;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ViewModelPropertyChangedEventArgs"/> class.
		/// </summary>
		/// <param name="property">The changed view model property.</param>
		public ViewModelPropertyChangedEventArgs(ViewModelProperty property)
			: base(VerifyProperty(property).Name) {
			this.property = property;
		}

		/// <summary>
		/// Gets a changed view model property.
		/// </summary>
		public ViewModelProperty Property {
			get { return property; }
		}
	}
}
