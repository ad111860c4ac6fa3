/*
 * Exposes the multiple-selection and read-only options of a Microsoft.Win32.OpenFileDialog through
 * IOpenFileDialog. Each getter and setter forwards directly to the Dialog supplied by the base
 * class, so values live on the dialog itself and no copy is kept here.
 */
namespace Allavik.Pattern.Mvvm.ApplicationServices {
    internal class OpenFileDialogProxy : FileDialogProxy<Microsoft.Win32.OpenFileDialog>, IOpenFileDialog {
        public OpenFileDialogProxy(ViewModel owner)
            : base(owner) {
        }

        #region IOpenFileDialog
        /// <summary>
        /// Maps to the dialog's Multiselect option.
        /// </summary>
        public bool AllowMultipleSelection {
            get {
                return this.Dialog.Multiselect;
            }
            set {
                this.Dialog.Multiselect = value;
            }
        }

        public bool ReadOnlyChecked {
            get {
                return this.Dialog.ReadOnlyChecked;
            }
            set {
                this.Dialog.ReadOnlyChecked = value;
            }
        }

        public bool ShowReadOnly {
            get {
                return this.Dialog.ShowReadOnly;
            }
            set {
                this.Dialog.ShowReadOnly = value;
            }
        }
        #endregion
    }
}
