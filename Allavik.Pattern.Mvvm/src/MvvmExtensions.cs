using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik
{
	/// <summary>
	/// Defines set of extensions which is useful to operate view model in MVVM pattern.
	/// </summary>
	public static class MvvmExtensions
	{
        /// <summary>
        /// Starts to request showing busy indicator and return object representing request. 
        /// If Dispose method of returned object is called, the request will be removed, 
        /// so that busy indicator disappears.
        /// </summary>
        /// <param name="busyIndicator">Busy indicator object.</param>
        /// <returns>Object representing request. If this is disposed, the request will be removed, 
        /// so that busy indicator disappears.</returns>
        /// <seealso cref="IBusyIndicator.Request(object)"/>
        public static IDisposable Request(this IBusyIndicator busyIndicator)
        {
            if (busyIndicator == null)
            {
                throw Error.ArgumentNull("busyIndicator");
            }
            // A null message is passed, so the request carries no text.
            return busyIndicator.Request(null);
        }

        /// <summary>
        /// Registers view model property dynamically to expose properties of specified model object. 
        /// This method registers properties of model object defined by <see cref="TypeDescriptor"/>. 
        /// Registered property is bound by name, and readonly state and so on that is determined 
        /// according to rule set provided by <paramref name="ruleSet"/> or <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.
        /// </summary>
        /// <param name="viewModel">View model object which have the property registered.</param>
        /// <param name="model">Model object which is bound from view model property.</param>
        /// <param name="isModelShared">A value indicating whether that when setting to view model property then setting to model property with same name. 
        /// Null object is allowed specifying to indicate that the value is automatically decided by helper.</param>
        /// <param name="modelToViewModel">Delegate handler which is converted to property name from model property name. 
        /// Specifying the delegate without convert to be return same value of source.
        /// </param>
        /// <param name="ruleSet">Rule set to determine the property headed to bind. This overrides <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.</param>
        public static void Bind(this ViewModel viewModel, object model, bool? isModelShared, Func<string, string> modelToViewModel
            , ModelPropertyBindingRuleSet ruleSet = null)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (model == null)
            {
                throw Error.ArgumentNull("model");
            }
            if (modelToViewModel == null)
            {
                throw Error.ArgumentNull("modelToViewModel");
            }
            // TypeDescriptor is used instead of reflection, so custom type descriptors and
            // providers registered for the model decide which properties exist.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(model);
            foreach (PropertyDescriptor property in properties)
            {
                // Only an explicit Bindable(false) excludes a property. Properties with no
                // BindableAttribute are bound.
                var bindableAttribute = property.Attrs<BindableAttribute>().FirstOrDefault();
                if (bindableAttribute != null && !bindableAttribute.Bindable)
                {
                    continue;
                }
                // The converted name becomes the view model key. If two model properties convert
                // to the same key, what happens depends on how ModelProperty registers itself.
                string key = modelToViewModel(property.Name);

                // The instance is not stored here, because construction is what registers it on
                // the view model. Unbind later finds it through DynamicProperties. A null
                // isModelShared or ruleSet is passed on so that the rule set decides.
                new ModelProperty(viewModel, key, model, property.Name, null, isModelShared, ruleSet);
            }
        }
		/// <summary>
		/// Registers view model property dynamically to expose properties of specified model object. 
		/// This method registers properties of model object defined by <see cref="TypeDescriptor"/>. 
		/// Registered property is bound by name, and readonly state and so on that is determined 
		/// according to rule set provided by <paramref name="ruleSet"/> or <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.
		/// </summary>
		/// <param name="viewModel">View model object which have the property registered.</param>
		/// <param name="model">Model object which is bound from view model property.</param>
		/// <param name="isModelShared">A value indicating whether that when setting to view model property then setting to model property with same name. 
		/// Null object is allowed specifying to indicate that the value is automatically decided by helper.</param>
		/// <param name="modelToViewModel">Dictionary to convert property name from model property name. 
		/// Specifying the empty dictionary have same result as specifying the call of <see cref="Bind(ViewModel, object, bool?, ModelPropertyBindingRuleSet)"/>.
		/// </param>
		/// <param name="ruleSet">Rule set to determine the property headed to bind. This overrides <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.</param>
		public static void Bind(this ViewModel viewModel, object model, bool? isModelShared, IDictionary<string, string> modelToViewModel
			, ModelPropertyBindingRuleSet ruleSet = null)
		{
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (model == null)
            {
                throw Error.ArgumentNull("model");
            }
            if (modelToViewModel == null)
            {
                throw Error.ArgumentNull("modelToViewModel");
            }
            // Names missing from the dictionary, or mapped to null, keep the model name. For
            // example, {"Id": "UserId"} binds Id as UserId and Name as Name.
            Bind(viewModel, model, isModelShared, m => modelToViewModel.GetOrDefault(m) ?? m, ruleSet);
		}
        /// <summary>
        /// Registers view model property dynamically to expose properties of specified model object. 
        /// This method registers properties of model object defined by <see cref="TypeDescriptor"/>. 
        /// Registered property is bound by name, and readonly state and so on that is determined 
        /// according to rule set provided by <paramref name="ruleSet"/> or <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.
        /// </summary>
        /// <param name="viewModel">View model object which have the property registered.</param>
        /// <param name="model">Model object which is bound from view model property.</param>
        /// <param name="isModelShared">A value indicating whether that when setting to view model property then setting to model property with same name. 
        /// Null object is allowed specifying to indicate that the value is automatically decided by helper.</param>
        /// <param name="ruleSet">Rule set to determine the property headed to bind. This overrides <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.</param>
        public static void Bind(this ViewModel viewModel, object model, bool? isModelShared = null
            , ModelPropertyBindingRuleSet ruleSet = null)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (model == null)
            {
                throw Error.ArgumentNull("model");
            }
            // With the identity mapping, view model keys equal model property names.
            Bind(viewModel, model, isModelShared, m => m, ruleSet);
        }
        /// <summary>
        /// Registers view model property dynamically to expose properties of specified model object. 
        /// This method registers properties of model object defined by <see cref="TypeDescriptor"/>. 
        /// Registered property is bound by name, and readonly state and so on that is determined 
        /// according to rule set provided by <paramref name="ruleSet"/> or <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.
        /// </summary>
        /// <param name="viewModel">View model object which have the property registered.</param>
        /// <param name="model">Model object which is bound from view model property.</param>
        /// <param name="isModelShared">A value indicating whether that when setting to view model property then setting to model property with same name. 
        /// Null object is allowed specifying to indicate that the value is automatically decided by helper.</param>
        /// <param name="prefix">Prefix name to append to head of model property name as view model property name.</param>
        /// <param name="ruleSet">Rule set to determine the property headed to bind. This overrides <see cref="ModelPropertyBindingRuleSet.DefaultRuleSet"/>.</param>
        public static void Bind(this ViewModel viewModel, object model, bool? isModelShared, string prefix
            , ModelPropertyBindingRuleSet ruleSet = null)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (model == null)
            {
                throw Error.ArgumentNull("model");
            }
            if (prefix == null)
            {
                throw Error.ArgumentNull("prefix");
            }
            // For example, prefix "Customer" binds model property Name as CustomerName. An empty
            // prefix behaves like the identity mapping.
            Bind(viewModel, model, isModelShared, m => prefix + m, ruleSet);
        }

        /// <summary>
        /// Unregisters view model property which binds properties of specified model. 
        /// This method disposes the properties.
        /// </summary>
        /// <param name="viewModel">View model object which have the property registered.</param>
        /// <param name="model">Model object which is bound from view model property.</param>
        public static void Unbind(this ViewModel viewModel, object model)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (model == null)
            {
                throw Error.ArgumentNull("model");
            }
            // Matching uses reference equality, so only properties bound to this exact instance
            // are removed, not properties bound to an equal copy.
            var properties = viewModel.DynamicProperties
                .OfType<ModelProperty>()
                .Where(p => p.Model == model)
                .ToArray();
            foreach (var property in properties)
            {
                property.Dispose();
            }
        }

        /// <summary>
        /// Returns the collection of model object bound from view model property, of specified type.
        /// </summary>
        /// <typeparam name="T">Type of model object to list.</typeparam>
        /// <param name="viewModel">View model object which have the property bound.</param>
        /// <returns>Collection of model object.</returns>
        public static IEnumerable<T> Models<T>(this ViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            // A model bound through several properties appears only once. Dedupe uses the model's
            // own Equals, so distinct but equal models also collapse into one.
            var result = new HashSet<object>(EqualityComparer<object>.Default);
            foreach (var property in viewModel.DynamicProperties
                .OfType<ModelProperty>()
                )
            {
                var model = property.Model;
                // The 'is' test skips null models, so null is never yielded.
                if (model is T)
                {
                    result.Add(model);
                }
            }
            // The HashSet gives no ordering guarantee, so callers should not depend on the order
            // of the models.
            return result.OfType<T>();
        }
        /// <summary>
        /// Returns the only one model object bound from view model property, of specified type. 
        /// </summary>
        /// <typeparam name="T">Type of model object to list.</typeparam>
        /// <param name="viewModel">View model object which have the property bound.</param>
        /// <exception cref="System.InvalidOperationException">This exception will be thrown if view model property is bound from two model objects or more of specified type.</exception>
        /// <returns>
        /// The<typeparamref name="T" />.
        /// </returns>
        public static T Model<T>(this ViewModel viewModel)
        {
            // Returns default(T) when no model of type T is bound, and throws when more than one
            // distinct model matches.
            return viewModel.Models<T>().SingleOrDefault();
        }

        /// <summary>
        /// Returns the collection of model object bound from view model property.
        /// </summary>
        /// <param name="viewModel">View model object which have the property bound.</param>
        /// <returns>Collection of model object.</returns>
        public static IEnumerable<object> Models(this ViewModel viewModel)
        {
            return viewModel.Models<object>();
        }
        /// <summary>
        /// Returns the only one model object bound from view model property. 
        /// </summary>
        /// <param name="viewModel">View model object which have the property bound.</param>
        /// <exception cref="System.InvalidOperationException">This exception will be thrown if view model property is bound from two model objects or more.</exception>
        public static object Model(this ViewModel viewModel)
        {
            return viewModel.Models<object>().SingleOrDefault();
        }

		/// <summary>
		/// Executes command acquired by command name, with a specified parameter. 
		/// </summary>
		/// <param name="viewModel">View model object having command which matches <paramref name="commandName"/>.</param>
		/// <param name="commandName">Name of command to be executed.</param>
		/// <param name="parameter">Arguments specified for command execution.</param>
		public static void Execute(this ViewModel viewModel, string commandName, object parameter = null)
		{
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (commandName == null)
            {
                throw Error.ArgumentNull("commandName");
            }
			// A name that is missing, or whose value is not an ICommand, raises the same
			// CommandNotFound error.
			var command = viewModel[commandName] as ICommand;
            if (command == null)
            {
                throw Error.CommandNotFound(commandName);
            }
			command.Execute(parameter);
		}
		/// <summary>
		/// Determines whether a command acquired by command name can execute in its current state. 
		/// </summary>
		/// <param name="viewModel">View model object having command which matches <paramref name="commandName"/>.</param>
		/// <param name="commandName">Name of command to be executed.</param>
		/// <param name="parameter">Arguments specified for command execution.</param>
		public static bool CanExecute(this ViewModel viewModel, string commandName, object parameter = null)
		{
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (commandName == null)
            {
                throw Error.ArgumentNull("commandName");
            }
			var command = viewModel[commandName] as ICommand;
            if (command == null)
            {
                throw Error.CommandNotFound(commandName);
            }
			return command.CanExecute(parameter);
		}
        /// <summary>
        /// Suspends current thread while a command acquired by command name is executing. 
        /// </summary>
        /// <param name="viewModel">View model object having command which matches <paramref name="commandName"/>.</param>
        /// <param name="commandName">Name of command to be executed.</param>
        public static void Wait(this ViewModel viewModel, string commandName)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (commandName == null)
            {
                throw Error.ArgumentNull("commandName");
            }
            // Unlike Execute, a missing name or a plain ICommand that is not a ViewModelCommand
            // returns immediately without waiting or throwing.
            var command = viewModel[commandName] as ViewModelCommand;
            if (command != null)
            {
                command.Wait();
            }
        }

        /// <summary>
        /// Executes specified delegate of function after dispatching to execution context of view model object.
        /// </summary>
        /// <typeparam name="T">Type of return of function.</typeparam>
        /// <param name="viewModel">View model object to access dispatcher.</param>
        /// <param name="func">A function which returns value.</param>
        /// <seealso cref="InternalExtensions.DispatchIfNeed{T}(System.Windows.Threading.DispatcherObject, Func{T})"/>
        public static T DispatchIfNeed<T>(this ViewModel viewModel, Func<T> func)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (func == null)
            {
                throw Error.ArgumentNull("func");
            }
            // This routes through the view model's DispatcherObject, so the function runs on that
            // object's dispatcher thread and its result is returned to the caller.
            return viewModel.DispatcherObject.DispatchIfNeed(func);
        }
        /// <summary>
        /// Executes specified delegate or function after dispatching to execution context of view model object.
        /// </summary>
        /// <param name="viewModel">View model object to access dispatcher.</param>
        /// <param name="action">A delegate to execute.</param>
        /// <seealso cref="InternalExtensions.DispatchIfNeed{T}(System.Windows.Threading.DispatcherObject, Func{T})"/>
        public static void DispatchIfNeed(this ViewModel viewModel, Action action)
        {
            if (viewModel == null)
            {
                throw Error.ArgumentNull("viewModel");
            }
            if (action == null)
            {
                throw Error.ArgumentNull("action");
            }
            viewModel.DispatcherObject.DispatchIfNeed(action);
        }
	}
}
