using System;

namespace Allavik.Pattern.Mvvm.Test {
	using ApplicationServices;

	/// <summary>
	/// Some test may require replacing application service. This class provides a way to do it.
	/// </summary>
	public abstract class MockService<T> : IApplicationService, IDisposable where T : class, IApplicationService {
		private bool isDisposed;
		private T innerService;

		/// <summary>
		/// Initializes a new instance of the <see cref="MockService{T}"/> class.
		/// </summary>
		protected MockService() {
			// The derived type must implement T, because it registers itself as the T service
			// below.
			if (!typeof(T).IsAssignableFrom(GetType())) {
				throw Error.InvalidProgram();
			}
			// The current service is saved before replacement so Dispose can put it back.
			innerService = ApplicationServiceManager.Get<T>();
			// The dynamic cast lets this register as T; the check above proves the conversion
			// holds.
			ApplicationServiceManager.Register<T>((dynamic)this);
		}

		~MockService() {
			if (isDisposed) {
				return;
			}
			Dispose(false);
		}
		/// <summary>
		/// Gets a value indicating whether this instance is disposed.
		/// </summary>
		public bool IsDisposed {
			get { return isDisposed; }
		}

		/// <summary>
		/// Gets a inner svc.
		/// </summary>
		protected T InnerService {
			get { return innerService; }
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">if set to <c>true</c> [disposing].</param>
		protected virtual void Dispose(bool disposing) {
			// Restores the saved service, or none when there was none, only while this instance is
			// still the registered one, so a later replacement is not overwritten.
			if ((object)ApplicationServiceManager.Get<T>() == this) {
				ApplicationServiceManager.Register<T>(innerService);
				innerService = null;
			}
		}

		/// <inheritdoc />
		public void Dispose() {
			if (isDisposed) {
				return;
			}
			Dispose(true);
			GC.SuppressFinalize(this);
			// Set after Dispose(true) so a throwing Dispose leaves the object undisposed and
			// retryable.
			isDisposed = true;
		}
	}
}
