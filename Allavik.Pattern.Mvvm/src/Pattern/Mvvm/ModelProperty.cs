namespace Allavik.Pattern.Mvvm {
    ///<summary>
    ///Represents a property on the view model that reflects a property of the model.
    ///</summary>
    public class ModelProperty : ViewModelProperty {
        #region Fields
        private object model;

        private System.ComponentModel.PropertyDescriptor modelProperty;

        private bool isReadOnly;

        private bool isModelShared;

        private bool isModelINotifyPropertyChanged;
        #endregion
        #region Static
        ///<summary>
        ///Occurs when a shared model property has changed.
        ///</summary>
        public static event System.EventHandler<System.ComponentModel.PropertyChangedEventArgs> SharedModelPropertyChanged;
        #endregion
        #region Constructors
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="modelPropertyName">The name of the property on the model which the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="asReadOnly">A value specifying whether to handle as read-only of the <b>ModelProperty</b> instance.</param>
        ///<param name="isModelShared">A value specifying whether the model is shared by the whole application.</param>
        ///<param name="attributes">The collection of attributes of the <b>ModelProperty</b> instance.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801: Review unused parameters", Justification = "Reviewed.")]
        public ModelProperty(ViewModel viewModel, string name, object model, string modelPropertyName, bool? asReadOnly, bool? isModelShared, System.Attribute[] attributes, ModelPropertyBindingRuleSet ruleSet = null)
            : base(viewModel, name, attributes) {
            if (model == null) {
                throw Allavik.Error.ArgumentNull(nameof(model));
            }
            if (modelPropertyName == null) {
                throw Allavik.Error.ArgumentNull(nameof(modelPropertyName));
            }
            if (ruleSet == null) {
                // Rules come from the model's runtime type, so two models of different types
                // sharing a view model may resolve different defaults.
                ruleSet = ModelPropertyBindingRuleSet.GetOfModelType(model.GetType());
            }

            // TypeDescriptor is used instead of reflection so custom type descriptors and
            // providers on the model are honoured; the lookup is by exact name.
            var properties = System.ComponentModel.TypeDescriptor.GetProperties(model);
            var modelProperty = properties[modelPropertyName];
            if (modelProperty == null) {
                throw Allavik.Error.PropertyNotFound(modelPropertyName);
            }
            var modelINotifyPropertyChanged = model as System.ComponentModel.INotifyPropertyChanged;
            // The model is held strongly, so this instance keeps it alive until it is released.
            this.model = model;
            this.modelProperty = modelProperty;
            // A property the model itself exposes as read-only stays read-only even when
            // asReadOnly is false; the override can only add restriction.
            this.isReadOnly = (asReadOnly ?? ruleSet.AsReadOnly(modelProperty)) || modelProperty.IsReadOnly;
            this.isModelShared = isModelShared ?? ruleSet.IsModelShared(modelProperty);
            this.isModelINotifyPropertyChanged = modelINotifyPropertyChanged != null;
            // A model that raises its own change notifications is the single source of change
            // events; SetValue then stays silent to avoid a second notification.
            if (modelINotifyPropertyChanged != null) {
                modelINotifyPropertyChanged.PropertyChanged += OnModelPropertyChanged;
            }
            // Shared models without change notification need the static event to tell other view
            // models on the same model that a value changed. A model that notifies reaches every
            // subscriber directly, so it skips this path.
            if (this.isModelShared &&
                modelINotifyPropertyChanged == null) {
                // The handler is subscribed weakly, so the static event does not keep this
                // instance and its view model alive; the new object is not stored and is not
                // detached in Dispose.
                new Allavik.Pattern.WeakEvent.WeakEventHandler<System.ComponentModel.PropertyChangedEventArgs>(
                    typeof(ModelProperty),
                    nameof(ModelProperty.SharedModelPropertyChanged),
                    new System.EventHandler<System.ComponentModel.PropertyChangedEventArgs>(SharedModelPropertyChangedEventHandler));
            }
        }
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="modelPropertyName">The name of the property on the model which the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="asReadOnly">A value specifying whether to handle as read-only of the <b>ModelProperty</b> instance.</param>
        ///<param name="isModelShared">A value specifying whether the model is shared by the whole application.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        public ModelProperty(ViewModel viewModel, string name, object model, string modelPropertyName, bool? asReadOnly, bool? isModelShared, ModelPropertyBindingRuleSet ruleSet = null)
            : this(viewModel, name, model, modelPropertyName, asReadOnly, isModelShared, null, ruleSet) {
        }
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="asReadOnly">A value specifying whether to handle as read-only of the <b>ModelProperty</b> instance.</param>
        ///<param name="isModelShared">A value specifying whether the model is shared by the whole application.</param>
        ///<param name="attributes">The collection of attributes of the <b>ModelProperty</b> instance.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        public ModelProperty(ViewModel viewModel, string name, object model, bool? asReadOnly, bool? isModelShared, System.Attribute[] attributes, ModelPropertyBindingRuleSet ruleSet = null)
            : this(viewModel, name, model, name, asReadOnly, isModelShared, attributes, ruleSet) {
        }
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="asReadOnly">A value specifying whether to handle as read-only of the <b>ModelProperty</b> instance.</param>
        ///<param name="isModelShared">A value specifying whether the model is shared by the whole application.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        public ModelProperty(ViewModel viewModel, string name, object model, bool? asReadOnly, bool? isModelShared, ModelPropertyBindingRuleSet ruleSet = null)
            : this(viewModel, name, model, name, asReadOnly, isModelShared, null, ruleSet) {
        }
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="isModelShared">A value specifying whether the model is shared by the whole application.</param>
        ///<param name="attributes">The collection of attributes of the <b>ModelProperty</b> instance.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        public ModelProperty(ViewModel viewModel, string name, object model, bool? isModelShared, System.Attribute[] attributes, ModelPropertyBindingRuleSet ruleSet = null)
            : this(viewModel, name, model, name, null, isModelShared, attributes, ruleSet) {
        }
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="isModelShared">A value specifying whether the model is shared by the whole application.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        public ModelProperty(ViewModel viewModel, string name, object model, bool? isModelShared, ModelPropertyBindingRuleSet ruleSet = null)
            : this(viewModel, name, model, name, null, isModelShared, null, ruleSet) {
        }
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="attributes">The collection of attributes of the <b>ModelProperty</b> instance.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        public ModelProperty(ViewModel viewModel, string name, object model, System.Attribute[] attributes, ModelPropertyBindingRuleSet ruleSet = null)
            : this(viewModel, name, model, name, null, null, attributes, ruleSet) {
        }
        ///<summary>
        ///Initializes a new instance of the <b>ModelProperty</b> class.
        ///</summary>
        ///<param name="viewModel">The view model to which the property belongs.</param>
        ///<param name="name">The name of the <b>ModelProperty</b> instance.</param>
        ///<param name="model">The model whose property the <b>ModelProperty</b> instance reflects.</param>
        ///<param name="ruleSet">The model property binding rules.</param>
        public ModelProperty(ViewModel viewModel, string name, object model, ModelPropertyBindingRuleSet ruleSet = null)
            : this(viewModel, name, model, name, null, null, null, ruleSet) {
        }
        #endregion
        #region Methods
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801: Review unused parameters", Justification = "Reviewed.")]
        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // The comparison uses the model's property name, which can differ from this instance's
            // Name when modelPropertyName was given. A notification with a null or empty name does
            // not match, so such "all properties changed" events are ignored here.
            if (e.PropertyName == this.modelProperty.Name) {
                OnPropertyChanged();
            }
        }

        private void SharedModelPropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // The sender is skipped because SetValue has already raised its own notification.
            // Matching is on Name, so sharing works only between instances that use the same
            // view-model property name.
            if (sender == this ||
                e.PropertyName != Name) {
                return;
            }
            // The cast holds because only SetValue raises the shared event, always with a
            // ModelProperty as sender.
            var modelProperty = (ModelProperty)sender;
            // Reference equality on the model: instances bound to different objects of the same
            // type are not notified.
            if (modelProperty.Model == Model) {
                ViewModel.OnViewModelPropertyChanged(this);
            }
        }
        #endregion
        #region Properties
        ///<summary>
        ///Gets the model of this instance.
        ///</summary>
        public object Model {
            get {
                return this.model;
            }
        }
        #endregion

        #region ViewModelProperty
        ///<summary>
        ///Releases the unmanaged resources used by this instance and optionally releases the managed resources.
        ///</summary>
        ///<param name="disposing"><b>true</b> to release both managed and unmanaged resources. <b>false</b> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            // Only the handler on a model that notifies is detached; the weak shared handler needs
            // no removal.
            base.Dispose(disposing);
            if (disposing) {
                if (this.isModelINotifyPropertyChanged) {
                    // The cast cannot fail because the flag was set from the same object in the
                    // constructor and the model is never replaced.
                    ((System.ComponentModel.INotifyPropertyChanged)this.model).PropertyChanged -= OnModelPropertyChanged;
                }
            }
        }

        ///<summary>
        ///When overridden in a derived class, returns whether resetting an object changes its value.
        ///</summary>
        ///<param name="component">The component to test for reset capability.</param>
        ///<returns>true if resetting the component changes its value; otherwise, false.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", Justification = "Reviewed.")]
        public override bool CanResetValue(object component) {
            if (IsDisposed) {
                throw Allavik.Error.ObjectDisposed(Name);
            }
            // Only the owning view model is accepted as the component, since the value always
            // comes from the stored model rather than from the argument.
            if (component != this.ViewModel) {
                throw Allavik.Error.InvalidOperation();
            }
            // This method always returns false
            return false;
        }

        ///<summary>
        ///When overridden in a derived class, gets the current value of the property on a component.
        ///</summary>
        ///<param name="component">The component with the property for which to retrieve the value.</param>
        public override object GetValue(object component) {
            if (IsDisposed) {
                throw Allavik.Error.ObjectDisposed(Name);
            }
            if (component != this.ViewModel) {
                throw Allavik.Error.InvalidOperation();
            }
            // The value is read live from the model on every call; nothing is cached.
            return this.modelProperty.GetValue(this.model);
        }

        ///<summary>
        ///Gets a value indicating whether this instance is read-only.
        ///</summary>
        public override bool IsReadOnly {
            get {
                return this.isReadOnly;
            }
        }

        ///<summary>
        ///Gets the type of the property.
        ///</summary>
        public override System.Type PropertyType {
            get {
                return this.modelProperty.PropertyType;
            }
        }

        ///<summary>
        ///Resets the value for this property of the component.
        ///</summary>
        ///<param name="component">The component with the property value that is to be reset to the default value.</param>
        public override void ResetValue(object component) {
            // Reset is never supported, matching CanResetValue always returning false; this does
            // not check disposal first.
            throw Allavik.Error.NotSupported();
        }

        ///<summary>
        ///When overridden in a derived class, sets the value of the component to a different value.
        ///</summary>
        ///<param name="component">The component with the property value that is to be set.</param>
        ///<param name="value">The new value.</param>
        public override void SetValue(object component, object value) {
            if (IsDisposed) {
                throw Allavik.Error.ObjectDisposed(Name);
            }
            if (component != this.ViewModel) {
                throw Allavik.Error.InvalidOperation();
            }
            if (this.isReadOnly) {
                throw Allavik.Error.PropertyReadOnly(Name);
            }
            // The model is written before any notification, so handlers that read the value back
            // see the new one.
            this.modelProperty.SetValue(this.model, value);
            // For a model that notifies, its own event triggers OnModelPropertyChanged, and
            // notifying here too would raise the change twice.
            if (!this.isModelINotifyPropertyChanged) {
                OnPropertyChanged();
            }
            if (this.isModelShared &&
                !this.isModelINotifyPropertyChanged &&
                SharedModelPropertyChanged != null) {
                // The handler is read twice, so an unsubscribe on another thread between the check
                // and the call can make it null.
                SharedModelPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(Name));
            }
        }

        ///<summary>
        ///When overridden in a derived class, indicates whether the value of this property needs to be persisted.
        ///</summary>
        ///<param name="component">The target component.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", Justification = "Reviewed.")]
        public override bool ShouldSerializeValue(object component) {
            if (IsDisposed) {
                throw Allavik.Error.ObjectDisposed(Name);
            }
            if (component != this.ViewModel) {
                throw Allavik.Error.InvalidOperation();
            }
            // This method always returns false
            return false;
        }
        #endregion
    }
}



namespace Allavik.Pattern.Mvvm {
    ///<summary>
    ///Indicates the method as a method which determines if the command can be executed.
    ///This class cannot be inherited.
    ///</summary>
    [System.AttributeUsage(System.AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public sealed class CanExecuteAttribute : System.Attribute {
        ///<summary>
        ///Gets or sets the name of the command which the method determines if the command can be executed.
        ///</summary>
        public string CommandName {
            get;
            set;
        }
    }
}
