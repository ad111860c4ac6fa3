/*
 * Carries a property-change notification that can point back to the notification that caused it,
 * forming a chain from a dependent property back to its source. The single-name constructor starts
 * a chain, and the two-argument constructor links onto an existing event. ReverseRoute walks the
 * chain from newest to oldest.
 */
namespace Allavik.Pattern.Mvvm {
    ///<summary>
    ///Provides information for <see cref="Allavik.Pattern.Mvvm.ViewModel.ViewModelPropertyChanged">ViewModel.ViewModelPropertyChanged</see> event
    ///triggered by the property that depends on other properties.
    ///</summary>
    internal class DependentPropertyChangedEventArgs : System.ComponentModel.PropertyChangedEventArgs {
        private readonly DependentPropertyChangedEventArgs sourceEvent;

        public DependentPropertyChangedEventArgs(string propertyName)
            : base(propertyName) {
            this.sourceEvent = null;
        }

        public DependentPropertyChangedEventArgs(DependentPropertyChangedEventArgs sourceEvent, string propertyName)
            : base(propertyName) {
            if (sourceEvent == null) {
                throw Allavik.Error.ArgumentNull(nameof(sourceEvent));
            }
            this.sourceEvent = sourceEvent;
        }

        public System.Collections.Generic.IEnumerable<string> ReverseRoute {
            get {
                // Example: A changes, B depends on A, and C depends on B, so C's event yields C,
                // B, A.
                for (var sourceEvent = this; sourceEvent != null; sourceEvent = sourceEvent.sourceEvent) {
                    yield return sourceEvent.PropertyName;
                }
            }
        }
    }
}
