using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Allavik.Pattern.Mvvm {
	/// <summary>
	/// This type supports the infrastructure and is not intended to be used from source code.
	/// </summary>
	public abstract class ViewModelProperty : PropertyDescriptor, IDisposable {
		private static int nextId;
		private bool isDisposed;

		private int id;
		private ViewModel viewModel;

		/// <summary>
		/// This constructor overload supports property createion and is not
		/// intended to be used from within your code.
		/// </summary>
		/// <param name="viewModel">The view model.</param>
		/// <param name="name">The property name.</param>
		/// <param name="attributes">The property attributes.</param>
		protected ViewModelProperty(ViewModel viewModel, string name, Attribute[] attributes)
			: base(name, attributes) {
			if (viewModel == null) {
				throw Error.ArgumentNull("viewModel");
			}
			// Interlocked keeps ids distinct when properties are created on several threads; ids
			// start at 1.
			this.id = Interlocked.Increment(ref nextId);
			this.viewModel = viewModel;
			// Registers with the owner during construction, so a derived constructor that throws
			// leaves this object already registered.
			this.viewModel.AddProperty(this);
		}

		~ViewModelProperty() {
			if (isDisposed) {
				return;
			}
			// The finalizer passes false and never touches the view model, which may already be
			// finalized.
			Dispose(false);
		}

		/// <summary>
		/// Gets a value indicating whether this instance has been disposed.
		/// </summary>
		public bool IsDisposed {
			get { return isDisposed; }
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> [disposing].</param>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				viewModel.RemoveProperty(this);
			}
		}

		/// <inheritdoc/>
		public void Dispose() {
			if (isDisposed) {
				return;
			}
			Dispose(true);
			GC.SuppressFinalize(this);
			// Set only after cleanup succeeds, so a throwing Dispose can be retried.
			isDisposed = true;
		}

		/// <summary>
		/// Gets this property's unique identification.
		/// This value is unique to type.
		/// </summary>
		public int Id {
			get {return id;}
		}

		/// <inheritdoc/>
		public override Type ComponentType {
			get { return viewModel.GetType(); }
		}

		/// <summary>
		/// Gets the propety's owner view model.
		/// </summary>
		public ViewModel ViewModel {
			get { return viewModel; }
		}

		/// <summary>
		/// Called when [property changed].
		/// </summary>
		protected virtual void OnPropertyChanged() {
			// Notification goes through the owner view model, which raises the change for this
			// property.
			viewModel.OnViewModelPropertyChanged(this);
		}

		/// <summary>
		/// Gets or sets the property value on the owner view model.
		/// </summary>
		public object Value {
			get { return GetValue(viewModel); }
			// The dynamic argument makes SetValue bind at run time to the overload matching the
			// value's actual type.
			set { SetValue(viewModel, (dynamic)value); }
		}
	}
}
