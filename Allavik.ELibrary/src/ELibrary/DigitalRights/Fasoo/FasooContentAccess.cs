namespace Allavik.ELibrary.DigitalRights.Fasoo {
    using System;
    using System.Windows;
    using System.Windows.Interop;

    /// <summary>
    /// Holds decrypted content bytes that Detach hands out once, and an optional native rights
    /// handle that Dispose releases.
    /// </summary>
    internal class FasooContentAccess : IContentAccess, IDisposable {
        #region Fields

        private Boolean isDisposed;
        private IntPtr handle;
        private Byte[] bytes;

        #endregion

        #region ConstructorsAndDestructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FasooContentAccess" /> class.
        /// </summary>
        /// <param name="handle">The native resource handle.</param>
        /// <param name="bytes">The buffer of content bytes.</param>
        /// <exception cref="ArgumentException">IntPtr.Zero == handle</exception>
        /// <exception cref="ArgumentNullException">bytes == null</exception>
        public FasooContentAccess(IntPtr handle, Byte[] bytes) {
            // Zero is kept for the handle-less constructor; Dispose treats Zero as nothing to
            // release.
            if (handle == IntPtr.Zero) {
                throw Error.ArgumentZero("handle");
            }

            if (bytes == null) {
                throw Error.ArgumentNull("bytes");
            }

            this.handle = handle;
            this.bytes = bytes;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FasooContentAccess" /> class.
        /// </summary>
        /// <param name="bytes">The buffer of content bytes.</param>
        /// <exception cref="ArgumentNullException">bytes == null</exception>
        public FasooContentAccess(Byte[] bytes) {
            if (bytes == null) {
                throw Error.ArgumentNull("bytes");
            }

            // Without a handle, Dispose skips the native release and leaves capture blocking as it
            // is.
            this.handle = IntPtr.Zero;
            this.bytes  = bytes;
        }

        /// <summary>
        /// Runs only if Dispose() was never called, since Dispose() suppresses finalization.
        /// </summary>
        ~FasooContentAccess() {
            if (this.isDisposed) {
                return;
            }

            Dispose(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsDisposed {
            get { return this.isDisposed; }
        }

        #endregion

        #region Methods

        #region Disposable

        protected virtual void Dispose(Boolean disposing) {
            try {
                if (this.handle != IntPtr.Zero) {
                    Action action = null;

                    #region
                    {
                        handle.ReleaseHandle(disposing);

                        var app = Application.Current;

                        // With no Application or no main window there is no window to unblock, so
                        // this step is skipped silently.
                        if (app != null) {
                            app.DispatchIfNeed(action ?? (action = () => {
                                if (app.MainWindow != null) {
                                    handle.ADKBlockCapture(new WindowInteropHelper(app.MainWindow).Handle, false);
                                }
                            }));
                        }
                    }
                    #endregion
                }
            } finally {
                // Cleared even if the release or dispatch throws, so a repeated call finds Zero
                // and does no native work again.
                this.handle = IntPtr.Zero;
                this.bytes  = null;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose() {
            if (this.isDisposed) {
                return;
            }

            Dispose(true);
            GC.SuppressFinalize(this);
            // Set only after cleanup returns. If Dispose(true) throws, the flag stays false, but
            // the fields are already cleared.
            this.isDisposed = true;
        }

        #endregion

        #region IContentAccess
        /// <summary>
        /// Return byte[] and release the reference to it
        /// </summary>
        /// <returns>byte[]</returns>
        /// <exception cref="ObjectDisposedException">IsDisposed</exception>
        /// <exception cref="InvalidOperationException">this.bytes == null</exception>
        public Byte[] Detach() {
            try {
                if (this.IsDisposed) {
                    throw Error.ObjectDisposed("this");
                }

                if (this.bytes == null) {
                    throw Error.InvalidOperation();
                }

                // The array itself is returned, not a copy. The finally still drops the reference,
                // so a second call throws InvalidOperationException.
                return this.bytes;
            } finally {
                // Runs on every path, including the disposed and empty throws.
                this.bytes = null;
            }
        }

        /// <summary>
        /// Does nothing without a running Application or a main window.
        /// </summary>
        public void SetBlockCapture(Boolean isBlock) {
            Action action = null;

            #region
            var app = Application.Current;

            if (app != null) {
                app.DispatchIfNeed(action ?? (action = () => {
                    if (app.MainWindow != null) {
                        if(isBlock) {
                            handle.ADKBlockCapture(new WindowInteropHelper(app.MainWindow).Handle, true);
                        } else {
                            handle.ADKBlockCapture(new WindowInteropHelper(app.MainWindow).Handle, false);
                        }
                    }
                }));
            }
            #endregion

        }
        #endregion
        #endregion
    }
}
