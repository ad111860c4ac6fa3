/*
 * Builds and caches, per view-model type, a set of command templates by scanning that type's
 * methods for execute handlers (void) and can-execute handlers (bool) and grouping them by command
 * name. A handler is picked up either through its attribute or through a name prefix. FromType is
 * the only way in, because the constructor is private. ApplyTo then turns each template into a
 * ViewModelCommand bound to one instance, adapting every handler to a common delegate shape and
 * merging several handlers per command. It stores that command in a same-named command property
 * only while the property is still null.
 */
using Allavik;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Allavik.Pattern.Mvvm
{
    internal class CommandBindingTemplate
    {
        #region 생성자 및 팩토리 메서드
        /// <summary>
        /// Keyed by the exact view-model type. The shown code adds entries and never removes them,
        /// so later calls for a type reuse its reflection scan.
        /// </summary>
        static Dictionary<Type, CommandBindingTemplate> instances = new Dictionary<Type, CommandBindingTemplate>();

        public static CommandBindingTemplate FromType(Type viewModelType)
        {
            if (viewModelType == null) throw Error.ArgumentNull("viewModelType");
            // The type must be ViewModel or derive from it; anything else is treated as a
            // programming error rather than an argument error.
            if (typeof(ViewModel).IsAssignableFrom(viewModelType) == false) throw Error.InvalidProgram();

            CommandBindingTemplate template;

            // On a cache miss the template is built and stored before returning, so the next call
            // for the same type takes the TryGetValue path.
            if (instances.TryGetValue(viewModelType, out template) == false)
            {
                template = new CommandBindingTemplate(viewModelType);
                instances[viewModelType] = template;
            }

            return template;
        }

        CommandBindingTemplate(Type viewModelType)
        {
            if (viewModelType == null) throw Error.ArgumentNull("viewModelType");

            var methods = ViewModel.GetMethodCollection(viewModelType);

            // Each lookup groups sources by resolved command name. Indexing a lookup with a
            // missing key yields an empty sequence, so the indexing below works for names found on
            // only one side.
            var executeSources = ExecuteSource.Query(methods).ToLookup(e => e.CommandName);
            var canExecuteSources = CanExecuteSource.Query(methods).ToLookup(e => e.CommandName);
            var templateList = new List<CommandTemplate>();

            // The union of both name sets gives one template per command. For example,
            // ExecuteSave, CanSave and CanDelete give "Save" with one handler of each kind, and
            // "Delete" with no execute handler, so its execute delegate stays null.
            foreach (var commandName in executeSources.Select(g => g.Key).Union(canExecuteSources.Select(g => g.Key)))
            {
                var filteredExecuteSources = executeSources[commandName];
                var filteredCanExecuteSources = canExecuteSources[commandName];
                var properties = viewModelType.GetProperties();

                // The property must match the command name exactly, be readable and writable, and
                // have a type that a ViewModelCommand can be assigned to. If none matches,
                // commandProperty is null and ApplyTo builds the command without storing it.
                var commandProperty = properties.FirstOrDefault(p => p.Name == commandName && p.PropertyType.IsAssignableFrom(typeof(ViewModelCommand)) == true && p.CanRead == true && p.CanWrite == true);
                var template = new CommandTemplate(viewModelType, commandName, filteredExecuteSources, filteredCanExecuteSources, commandProperty);

                templateList.Add(template);
            }

            this.viewModelType = viewModelType;
            this.commandTemplates = templateList.AsReadOnly();
        }
        #endregion
        #region 속성
        public Type ViewModelType
        {
            get { return this.viewModelType; }
        }
        #endregion
        #region 공용 메서드
        /// <summary>
        /// Applies templates in the order their names came out of the union. The type check is
        /// exact, so a subclass instance is rejected even though it is a ViewModel.
        /// </summary>
        public void ApplyTo(ViewModel viewModel)
        {
            if (viewModel == null) throw Error.ArgumentNull("viewModel");
            // Exact match is required because the cached methods and property were resolved from
            // this one type.
            if (viewModel.GetType() != this.viewModelType) throw Error.InvalidProgram();

            foreach (var template in this.commandTemplates)
            {
                template.ApplyTo(viewModel);
            }
        }
        #endregion

        #region 내부 클래스 - ExecuteSource
        /// <summary>
        /// Pairs one ExecuteAttribute with the method it describes and resolves the command name
        /// that source belongs to.
        /// </summary>
        class ExecuteSource
        {
            const string prefix = "Execute";

            public static IEnumerable<ExecuteSource> Query(IEnumerable<MethodInfo> methods)
            {
                if (methods == null) throw Error.ArgumentNull("methods");

                // SelectMany yields one source per attribute, so a method with several
                // ExecuteAttributes can feed several commands.
                return methods.Where(m => Filter(m)).SelectMany(m => AttributesOf(m), (m, a) => new ExecuteSource(a, m));
            }
            /// <summary>
            /// Accepts only void methods shaped (), (object) or (object, X), where X is
            /// CommandContext or a type it can be assigned to. Anything with three or more
            /// parameters is rejected.
            /// </summary>
            static bool Filter(MethodInfo method)
            {
                var methodReturnType = method.ReturnType;

                if (methodReturnType != typeof(void)) return false;

                var parameters = method.GetParameters();

                // The first parameter must be exactly object; a narrower type such as string fails
                // here.
                if (parameters.Length > 0 && parameters[0].ParameterType != typeof(object)) return false;
                if (parameters.Length > 1 && parameters[1].ParameterType.IsAssignableFrom(typeof(CommandContext)) == false) return false;
                if (parameters.Length > 2) return false;

                return true;
            }
            /// <summary>
            /// Explicit attributes win. Without any, a name such as "ExecuteSave" gets a default
            /// attribute. A bare "Execute" leaves a blank remainder, gets an empty array, and
            /// contributes no source at all.
            /// </summary>
            static ExecuteAttribute[] AttributesOf(MethodInfo method)
            {
                var attrs = method.Attrs<ExecuteAttribute>();

                if (attrs.Any() == true) return attrs;

                var methodName = method.Name;

                if (methodName.StartsWith(prefix) == true)
                {
                    var commandName = methodName.Substring(prefix.Length);

                    if (string.IsNullOrWhiteSpace(commandName) == false)
                    {
                        return new[] { new ExecuteAttribute() };
                    }
                }

                return new ExecuteAttribute[0];
            }
            /// <summary>
            /// Strips the "Execute" prefix when something non-blank follows it. Otherwise it falls
            /// back to the full method name, e.g. an attribute with no name on a method called
            /// "Save" gives command "Save".
            /// </summary>
            static string GetCommandName(MethodInfo method)
            {
                if (method == null) return null;

                var methodName = method.Name;

                if (methodName.StartsWith(prefix) == true)
                {
                    var commandName = methodName.Substring(prefix.Length);

                    if (string.IsNullOrWhiteSpace(commandName) == false)
                    {
                        return commandName;
                    }
                }

                return methodName;
            }

            ExecuteSource(ExecuteAttribute attribute, MethodInfo method)
            {
                if (attribute == null) throw Error.ArgumentNull("attribute");
                if (method == null) throw Error.ArgumentNull("method");

                this.Attribute = attribute;
                this.Method = method;
                // A name given on the attribute overrides the one derived from the method name.
                this.CommandName = attribute.CommandName ?? GetCommandName(method);
            }

            public ExecuteAttribute Attribute { get; private set; }
            public MethodInfo Method { get; private set; }
            public string CommandName { get; private set; }
        }
        #endregion
        #region 내부 클래스 - CanExecuteSource
        /// <summary>
        /// Mirror of ExecuteSource for bool-returning query methods, whose optional second
        /// parameter must accept CommandQueryContext.
        /// </summary>
        class CanExecuteSource
        {
            const string canExecutePrefix = "CanExecute";
            const string canPrefix = "Can";

            public static IEnumerable<CanExecuteSource> Query(IEnumerable<MethodInfo> methods)
            {
                if (methods == null) throw Error.ArgumentNull("methods");

                return methods.Where(m => Filter(m)).SelectMany(m => AttributesOf(m), (m, a) => new CanExecuteSource(a, m));
            }
            static bool Filter(MethodInfo method)
            {
                var methodReturnType = method.ReturnType;

                if (methodReturnType != typeof(bool)) return false;

                var parameters = method.GetParameters();

                if (parameters.Length > 0 && parameters[0].ParameterType != typeof(object)) return false;
                if (parameters.Length > 1 && parameters[1].ParameterType.IsAssignableFrom(typeof(CommandQueryContext)) == false) return false;
                if (parameters.Length > 2) return false;

                return true;
            }
            static CanExecuteAttribute[] AttributesOf(MethodInfo method)
            {
                var attrs = method.Attrs<CanExecuteAttribute>();

                if (attrs.Any() == true) return attrs;

                var methodName = method.Name;

                // "CanExecute" is tried before "Can", so "CanExecuteSave" maps to "Save" rather
                // than "ExecuteSave". A bare "CanExecute" fails the first prefix with a blank
                // remainder but passes the second, giving "Execute".
                foreach (string prefix in new[] { canExecutePrefix, canPrefix })
                {
                    if (methodName.StartsWith(prefix) == true)
                    {
                        var commandName = methodName.Substring(prefix.Length);

                        if (string.IsNullOrWhiteSpace(commandName) == false)
                        {
                            return new[] { new CanExecuteAttribute() };
                        }
                    }
                }

                return new CanExecuteAttribute[0];
            }
            static string GetCommandName(MethodInfo method)
            {
                if (method == null) return null;

                var methodName = method.Name;

                // Same prefix order as AttributesOf, so the name resolved here matches the name
                // that qualified the method.
                foreach (string prefix in new[] { canExecutePrefix, canPrefix })
                {
                    if (methodName.StartsWith(prefix) == true)
                    {
                        var commandName = methodName.Substring(prefix.Length);

                        if (string.IsNullOrWhiteSpace(commandName) == false)
                        {
                            return commandName;
                        }
                    }
                }

                return methodName;
            }

            CanExecuteSource(CanExecuteAttribute attribute, MethodInfo method)
            {
                if (attribute == null) throw Error.ArgumentNull("attribute");

                this.Attribute = attribute;
                this.Method = method;
                this.CommandName = attribute.CommandName ?? GetCommandName(method);
            }

            public CanExecuteAttribute Attribute { get; private set; }
            public MethodInfo Method { get; private set; }
            public string CommandName { get; private set; }
        }
        #endregion

        #region 내부 클래스 - CommandTemplate
        /// <summary>
        /// Holds, for one command name, its execute methods, its can-execute methods, the chosen
        /// async mode and the optional property to fill.
        /// </summary>
        class CommandTemplate
        {
            public CommandTemplate(Type viewModelType, string commandName, IEnumerable<ExecuteSource> executeMethods, IEnumerable<CanExecuteSource> canExecuteMethods, PropertyInfo commandProperty)
            {
                if (viewModelType == null) throw Error.ArgumentNull("viewModelType");
                if (commandName == null) throw Error.ArgumentNull("commandName");
                if (executeMethods == null) throw Error.ArgumentNull("executeMethods");

                // The source sequences are lookup groups, and they are enumerated several times in
                // this constructor; each pass must see the same elements.
                foreach (var e in executeMethods)
                {
                    if (e == null) throw Error.ArgumentElementNull("executeMethods");
                }

                // Every source must carry this template's command name; a mismatch means the
                // grouping was wrong.
                if (executeMethods.Any(e => e.CommandName != commandName) == true) throw Error.InvalidProgram();

                if (canExecuteMethods == null) throw Error.ArgumentNull("canExecuteMethods");

                foreach (var e in canExecuteMethods)
                {
                    if (e == null) throw Error.ArgumentElementNull("canExecuteMethods");
                }

                if (canExecuteMethods.Any(e => e.CommandName != commandName) == true) throw Error.InvalidProgram();

                if (commandProperty != null && commandProperty.PropertyType.IsAssignableFrom(typeof(ViewModelCommand)) == false) throw Error.InvalidProgram();

                // NotSet values are dropped before AllSame checks the rest, so only explicitly set
                // modes can make the command ambiguous.
                if (executeMethods.Select(e => e.Attribute.AsyncMode).Where(p => p != AsyncMode.NotSet).AllSame() == false)
                {
                    throw Error.CommandPropertyAmbiguous(viewModelType, commandName, "AsyncMode");
                }

                // Takes the first explicitly set mode. When none is set, the default value of
                // AsyncMode is used.
                var asyncMode = executeMethods.Select(e => e.Attribute.AsyncMode).Where(p => p != AsyncMode.NotSet).FirstOrDefault();

                this.viewModelType = viewModelType;
                this.commandName = commandName;
                // Only the MethodInfo is kept; the attributes are not needed after the async mode
                // is read.
                this.executeMethods = executeMethods.Select(e => e.Method).ToArray();
                this.canExecuteMethods = canExecuteMethods.Select(e => e.Method).ToArray();
                this.asyncMode = asyncMode;
                this.commandProperty = commandProperty;
            }

            /// <summary>
            /// Builds fresh delegates bound to this instance on every call. An existing non-null
            /// property value is left untouched, and the newly created command is then discarded.
            /// </summary>
            public void ApplyTo(ViewModel viewModel)
            {
                if (viewModel == null) throw Error.ArgumentNull("viewModel");
                if (viewModel.GetType() != this.viewModelType) throw Error.InvalidProgram();

                var executeDelegate = MakeExecuteDelegate(viewModel);
                var canExecuteDelegate = MakeCanExecuteDelegate(viewModel);
                var command = new ViewModelCommand(viewModel, this.commandName, executeDelegate, canExecuteDelegate, this.asyncMode);

                if (this.commandProperty != null)
                {
                    if (this.commandProperty.GetValue(viewModel, null) == null)
                    {
                        this.commandProperty.SetValue(viewModel, command, null);
                    }
                }
            }

            /// <summary>
            /// Adapts each handler to Action&lt;object, CommandContext&gt;. A zero-parameter
            /// handler ignores both arguments and a one-parameter handler receives only the command
            /// parameter. Returns null when there are no execute methods.
            /// </summary>
            Action<object, CommandContext> MakeExecuteDelegate(ViewModel viewModel)
            {
                var executeDelegates = new List<Action<object, CommandContext>>();

                foreach (var executeMethod in this.executeMethods)
                {
                    var parameters = executeMethod.GetParameters();

                    if (parameters.Length == 0)
                    {
                        var innerDelegate = executeMethod.CreateDelegate<Action>(viewModel);

                        executeDelegates.Add((p, c) => innerDelegate());
                    }
                    else if (parameters.Length == 1)
                    {
                        var innerDelegate = executeMethod.CreateDelegate<Action<object>>(viewModel);

                        executeDelegates.Add((p, c) => innerDelegate(p));
                    }
                    else if (parameters.Length == 2)
                    {
                        executeDelegates.Add(executeMethod.CreateDelegate<Action<object, CommandContext>>(viewModel));
                    }
                    else
                    {
                        // Filter already limits handlers to two parameters, so this branch only
                        // triggers if that rule and this switch fall out of step.
                        throw Error.InvalidProgram();
                    }
                }

                Action<object, CommandContext> command = null;

                if (executeDelegates.Count == 1)
                {
                    command = executeDelegates[0];
                }
                else if (executeDelegates.Count > 1)
                {
                    // With several handlers, each runs in the order the methods were collected; an
                    // exception from one stops the rest.
                    command = (p, c) => { foreach (var d in executeDelegates) d(p, c); };
                }

                return command;
            }

            /// <summary>
            /// Same adaptation for queries. It returns null when no can-execute method exists, one
            /// delegate when there is one, and otherwise a conjunction.
            /// </summary>
            Func<object, CommandQueryContext, bool> MakeCanExecuteDelegate(ViewModel viewModel)
            {
                var canExecuteDelegates = new List<Func<object, CommandQueryContext, bool>>();

                foreach (var canExecuteMethod in this.canExecuteMethods)
                {
                    var parameters = canExecuteMethod.GetParameters();

                    if (parameters.Length == 0)
                    {
                        var innerDelegate = canExecuteMethod.CreateDelegate<Func<bool>>(viewModel);

                        canExecuteDelegates.Add((p, c) => innerDelegate());
                    }
                    else if (parameters.Length == 1)
                    {
                        var innerDelegate = canExecuteMethod.CreateDelegate<Func<object, bool>>(viewModel);

                        canExecuteDelegates.Add((p, c) => innerDelegate(p));
                    }
                    else if (parameters.Length == 2)
                    {
                        canExecuteDelegates.Add(canExecuteMethod.CreateDelegate<Func<object, CommandQueryContext, bool>>(viewModel));
                    }
                    else
                    {
                        throw Error.InvalidProgram();
                    }
                }

                Func<object, CommandQueryContext, bool> command = null;

                if (canExecuteDelegates.Count == 1)
                {
                    command = canExecuteDelegates[0];
                }
                else if (canExecuteDelegates.Count > 1)
                {
                    // All stops at the first false: if the first handler returns false, the second
                    // is never called, and the command is enabled only when every handler returns
                    // true.
                    command = (p, c) => canExecuteDelegates.All(d => d(p, c));
                }

                return command;
            }

            /// <summary>
            /// Assigned once in the constructor and only read afterwards by ApplyTo and the
            /// delegate builders.
            /// </summary>
            Type viewModelType;
            string commandName;
            MethodInfo[] executeMethods, canExecuteMethods;
            AsyncMode asyncMode;
            PropertyInfo commandProperty;
        }
        #endregion

        readonly Type viewModelType;
        /// <summary>
        /// Read-only wrapper over the list built in the constructor, so callers cannot add or
        /// remove templates after construction.
        /// </summary>
        readonly IEnumerable<CommandTemplate> commandTemplates;
    }
}
