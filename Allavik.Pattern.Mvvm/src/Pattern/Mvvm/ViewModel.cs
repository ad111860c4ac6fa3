using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Allavik.Pattern.State;

namespace Allavik.Pattern.Mvvm
{
    public class ViewModel : DynamicObject, ICustomTypeDescriptor, INotifyPropertyChanged, IDisposable
    {
        public const string TraceSourceName = "MvvmFramework";
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        private readonly object syncRoot = new object();
        private static bool? isInDesignMode;
        private static readonly DispatcherObject dispatcherObject;
        private static readonly TraceSource traceSource = new TraceSource(TraceSourceName);
        private static EventHandler<CommandExceptionEventArgs> CommandExceptionInternal;
        private static EventHandler<CommandQueryExceptionEventArgs> CommandQueryExceptionInternal;
        private bool isDisposed;
        private string name;
        private static readonly Dictionary<Type, IEnumerable<MethodInfo>> methodCollectionSet = new Dictionary<Type, IEnumerable<MethodInfo>>();
        private readonly Dictionary<string, ViewModelProperty> viewModelProperties;
        private readonly StateManagedProperty<PropertyDescriptorCollection> propertiesProperty;
        private readonly StateManagedProperty<ILookup<string, string>> propertyDependencyMapProperty;
        private static readonly Attribute[] attributes = new Attribute[0];

        static ViewModel()
        {
            var application = Application.Current;
            dispatcherObject = (application != null) ? (DispatcherObject)application : new ViewModelDispatcherObject();
        }

        public ViewModel()
        {
            name = this.GetType().Name;
            viewModelProperties = new Dictionary<string, ViewModelProperty>();
            propertiesProperty = new StateManagedProperty<PropertyDescriptorCollection>(new SyncStateManager(syncRoot));
            propertiesProperty.State.StateChanging += this.PropertiesStateChanging;
            propertyDependencyMapProperty = new StateManagedProperty<ILookup<string, string>>(new SyncStateManager(syncRoot));
            propertyDependencyMapProperty.State.StateChanging += this.PropertyDependencyMapStateChanging;
            ViewModelCommand.BindCommands(this);
        }

        ~ViewModel()
        {
            if (isDisposed) { return; }
            Dispose(false);
        }

        public static bool IsInDesignMode
        {
            get
            {
                if (!isInDesignMode.HasValue)
                {
                    var app = Application.Current;
                    // Only the main window's answer is kept; before that window exists true is
                    // returned without caching it, so a read during start-up does not last.
                    var mainWindow = (app == null) ? null : app.DispatchIfNeed(() => app.MainWindow);
                    if (mainWindow == null) { return true; }
                    isInDesignMode = app.DispatchIfNeed(() => DesignerProperties.GetIsInDesignMode(mainWindow));
                }
                return isInDesignMode.Value;
            }
        }

        public static bool IsInDebugMode
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        public static event EventHandler<CommandExceptionEventArgs> CommandException
        {
            add
            {
                var tmp = CommandExceptionInternal;
                EventHandler<CommandExceptionEventArgs> prev;
                do
                {
                    prev = tmp;
                    var next = (EventHandler<CommandExceptionEventArgs>)Delegate.Combine(prev, value);
                    tmp = Interlocked.CompareExchange(ref CommandExceptionInternal, next, prev);
                } while (tmp != prev);
            }
            remove
            {
                var tmp = CommandExceptionInternal;
                EventHandler<CommandExceptionEventArgs> prev;
                do
                {
                    prev = tmp;
                    var next = (EventHandler<CommandExceptionEventArgs>)Delegate.Remove(prev, value);
                    tmp = Interlocked.CompareExchange(ref CommandExceptionInternal, next, prev);
                } while (tmp != prev);
            }
        }

        public static event EventHandler<CommandQueryExceptionEventArgs> CommandQueryException
        {
            add
            {
                var tmp = CommandQueryExceptionInternal;
                EventHandler<CommandQueryExceptionEventArgs> prev;
                do
                {
                    prev = tmp;
                    var next = (EventHandler<CommandQueryExceptionEventArgs>)Delegate.Combine(prev, value);
                    tmp = Interlocked.CompareExchange(ref CommandQueryExceptionInternal, next, prev);
                } while (tmp != prev);
            }
            remove
            {
                var tmp = CommandQueryExceptionInternal;
                EventHandler<CommandQueryExceptionEventArgs> prev;
                do
                {
                    prev = tmp;
                    var next = (EventHandler<CommandQueryExceptionEventArgs>)Delegate.Remove(prev, value);
                    tmp = Interlocked.CompareExchange(ref CommandQueryExceptionInternal, next, prev);
                } while (tmp != prev);
            }
        }

        internal static void OnCommandException(CommandExceptionEventArgs e)
        {
            var handler = CommandExceptionInternal;
            if (handler != null) { handler(typeof(ViewModel), e); }
            MvvmTraceSource.TraceData(TraceEventType.Error, 0x10003, e.Exception);
        }

        internal static void OnCommandQueryException(CommandQueryExceptionEventArgs e)
        {
            var handler = CommandQueryExceptionInternal;
            if (handler != null) { handler(typeof(ViewModel), e); }
            MvvmTraceSource.TraceData(TraceEventType.Error, 0x10006, e.Exception);
        }

        internal static IEnumerable<MethodInfo> GetMethodCollection(Type viewModelType)
        {
            if (viewModelType == null)
            {
                throw Error.ArgumentNull("viewModelType");
            }

            IEnumerable<MethodInfo> methodCollection;
            if (!methodCollectionSet.TryGetValue(viewModelType, out methodCollection))
            {
                var declaredMethods = new List<MethodInfo>();
                var bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                for (var t = viewModelType; t != null; t = t.BaseType)
                {
                    declaredMethods.AddRange(t.GetMethods(bindingFlags));
                    bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
                }

                var baseDefinitions = new List<MethodInfo>();
                foreach (var method in declaredMethods)
                {
                    // A virtual method is taken once, as its base definition, because a public one
                    // is fetched only as seen from the view model type.
                    var definition = method.IsVirtual ? method.GetBaseDefinition() : method;
                    if (!baseDefinitions.Contains(definition))
                    {
                        baseDefinitions.Add(definition);
                    }
                }

                methodCollection = baseDefinitions.AsReadOnly();
                methodCollectionSet[viewModelType] = methodCollection;
            }
            return methodCollection;
        }

        public static TraceSource MvvmTraceSource
        {
            get
            {
                return traceSource;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static object FindWindow(ViewModel viewModel)
        {
            if (viewModel == null) { return null; }

            var application = dispatcherObject as Application;
            if (application == null) { return null; }

            return application.DispatchIfNeed<object>(() =>
            {
                foreach (Window window in application.Windows)
                {
                    if (window.DataContext == viewModel) { return window; }
                }
                return null;
            });
        }

        [Bindable(false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual DispatcherObject DispatcherObject
        {
            get { return dispatcherObject; }
        }

        private void PropertiesStateChanging(object sender, StateChangeEventArgs e)
        {
            if (e.FromDirty)
            {
                var systemProperties = TypeDescriptor.GetProperties(this.GetType());
                var propertiesDictionary = new Dictionary<string, PropertyDescriptor>();
                foreach (PropertyDescriptor descriptor in systemProperties)
                {
                    propertiesDictionary[descriptor.Name] = descriptor;
                }
                foreach (var descriptor in viewModelProperties.Values)
                {
                    propertiesDictionary[descriptor.Name] = descriptor;
                }

                propertiesProperty.Value = new PropertyDescriptorCollection(propertiesDictionary.Values.ToArray(), true);
            }
        }

        private PropertyDescriptorCollection Properties
        {
            get { return propertiesProperty.Value; }
        }

        private void PropertyDependencyMapStateChanging(object sender, StateChangeEventArgs e)
        {
            if (e.FromDirty)
            {
                var properties = GetProperties();
                var dependencies = from p in properties.Generic()
                        select new { p, dependsOn = p.Attr<PropertyDependsOnAttribute>() } into dependent
                        where dependent.dependsOn != null
                        from name in dependent.dependsOn.DependsOn
                        where name != dependent.p.Name
                        select new Path { From = name, To = dependent.p.Name };
                propertyDependencyMapProperty.Value = dependencies.Distinct().ToLookup(p => p.From, p => p.To);
            }
        }

        private ILookup<string, string> PropertyDependencyMap
        {
            get { return propertyDependencyMapProperty.Value; }
        }

        [Bindable(false)]
        [Browsable(false)]
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public virtual string Name
        {
            get { return name; }
            set
            {
                if (value == null)
                {
                    throw Error.ArgumentNull("value");
                }
                name = value;
                this.OnPropertyChanged("Name");
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                propertiesProperty.Dispose();
                propertyDependencyMapProperty.Dispose();
            }
        }

        public void Dispose()
        {
            if (isDisposed) { return; }
            Dispose(true);
            GC.SuppressFinalize(this);
            isDisposed = true;
        }

        public override string ToString()
        {
            return name;
        }

        [Browsable(false)]
        [Bindable(false)]
        public IEnumerable<ViewModelProperty> DynamicProperties
        {
            get { return viewModelProperties.Values; }
        }

        internal void AddProperty(ViewModelProperty property)
        {
            if (property == null)
            {
                throw Error.ArgumentNull("property");
            }

            lock (syncRoot)
            {
                var name = property.Name;
                ViewModelProperty prev;
                if (viewModelProperties.TryGetValue(name, out prev))
                {
                    prev.Dispose();
                }
                viewModelProperties.Add(name, property);
                propertiesProperty.State.IsDirty = true;
                propertyDependencyMapProperty.State.IsDirty = true;
            }
        }

        internal void RemoveProperty(ViewModelProperty property)
        {
            if (property == null) { throw Error.ArgumentNull("property"); }

            lock (syncRoot)
            {
                var name = property.Name;
                ViewModelProperty p;
                if (!viewModelProperties.TryGetValue(name, out p) || p != property)
                {
                    throw Error.InvalidProgram();
                }
                viewModelProperties.Remove(name);
                propertiesProperty.State.IsDirty = true;
                propertyDependencyMapProperty.State.IsDirty = true;
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (binder == null)
            {
                throw Error.ArgumentNull("binder");
            }

            var name = binder.Name;
            ViewModelProperty property;
            if (viewModelProperties.TryGetValue(name, out property) && binder.ReturnType.IsAssignableFrom(property.PropertyType))
            {
                result = property.Value;
                return true;
            }

            return base.TryGetMember(binder, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (binder == null)
            {
                throw Error.ArgumentNull("binder");
            }

            var name = binder.Name;
            ViewModelProperty property;
            if (viewModelProperties.TryGetValue(name, out property) && binder.ReturnType.IsAssignableFrom(property.PropertyType))
            {
                property.Value = value;
                return true;
            }

            return base.TrySetMember(binder, value);
        }

        #region ICustomTypeDescriptor
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this.GetType());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetClassName()
        {
            return this.GetType().Name;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetComponentName()
        {
            return name;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this.GetType());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this.GetType());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this.GetType());
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this.GetType(), editorBaseType);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this.GetType(), attributes);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public EventDescriptorCollection GetEvents()
        {
            return ((ICustomTypeDescriptor)this).GetEvents(attributes);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // A property is kept when it carries every given attribute, or that attribute's default.
            if (attributes == null || attributes.Length == 0) { return this.Properties; }
            return new PropertyDescriptorCollection(this.Properties.Generic().Where(p => p.Attributes.Contains(attributes)).ToArray(), true);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(attributes);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public object GetPropertyOwner(PropertyDescriptor prop)
        {
            return this;
        }
        #endregion ICustomTypeDescriptor

        public ViewModelProperty this[string propertyName]
        {
            get
            {
                ViewModelProperty p;
                if (!viewModelProperties.TryGetValue(propertyName, out p)) { return null; }
                return p;
            }
        }

        #region INotifyPropertyChanged
        private PropertyChangedEventHandler propertyChangedInternal;
        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var tmp = propertyChangedInternal;
                PropertyChangedEventHandler prev;
                do
                {
                    prev = tmp;
                    var next = (PropertyChangedEventHandler)Delegate.Combine(prev, value);
                    tmp = Interlocked.CompareExchange(ref propertyChangedInternal, next, prev);
                } while (tmp != prev);
            }
            remove
            {
                var tmp = propertyChangedInternal;
                PropertyChangedEventHandler prev;
                do
                {
                    prev = tmp;
                    var next = (PropertyChangedEventHandler)Delegate.Remove(prev, value);
                    tmp = Interlocked.CompareExchange(ref propertyChangedInternal, next, prev);
                } while (tmp != prev);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> expression)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(Allavik.PropertyName.Of(expression)));
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (e == null)
            {
                throw Error.ArgumentNull("e");
            }
            if (propertyChangedInternal != null)
            {
                propertyChangedInternal(this, e);
            }
            var dependentEvent = e as DependentPropertyChangedEventArgs;
            if ((dependentEvent == null) || !dependentEvent.ReverseRoute.Contains(e.PropertyName))
            {
                foreach (var depName in this.PropertyDependencyMap[e.PropertyName])
                {
                    if (dependentEvent == null)
                    {
                        this.OnPropertyChanged(new DependentPropertyChangedEventArgs(depName));
                    }
                    else
                    {
                        this.OnPropertyChanged(new DependentPropertyChangedEventArgs(dependentEvent, depName));
                    }
                }
            }
        }

        [Conditional("DEBUG")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void VerifyPropertyName(string propertyName)
        {
            if (!string.IsNullOrWhiteSpace(propertyName) && (this.Properties[propertyName] == null))
            {
                throw Error.PropertyNotFound(propertyName);
            }
        }

        internal void OnViewModelPropertyChanged(ViewModelProperty property)
        {
            if (property == null)
            {
                throw Error.ArgumentNull("property");
            }
            if (property.ViewModel != this)
            {
                throw Error.InvalidProgram();
            }
            OnPropertyChanged(new ViewModelPropertyChangedEventArgs(property));
        }
        #endregion INotifyPropertyChanged

        private struct Path : IEqualityComparer<Path>
        {
            public string From { get; set; }
            public string To { get; set; }

            public bool Equals(Path x, Path y)
            {
                return (x.From == y.From) && (x.To == y.To);
            }

            public int GetHashCode(Path obj)
            {
                return From.GetHashCode() ^ To.GetHashCode();
            }
        }

        private sealed class ViewModelDispatcherObject : DispatcherObject { }
    }
}
