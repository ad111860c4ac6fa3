using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Threading;

namespace Allavik {
	/// <summary>
	/// Provides internal extension methods.
	/// </summary>
	internal static class InternalExtensions {
		/// <summary>
		/// Gets a specified type attribute.
		/// </summary>
		/// <typeparam name="T">The attribute type.</typeparam>
		/// <param name="member">The member.</param>
		/// <returns>The object specified by generic type.</returns>
		public static T Attr<T>(this MemberInfo member)
			where T : Attribute {
			if (member == null) {
				throw Error.ArgumentNull("member");
			}
			// Inherited attributes are included; returns null when none is found.
			return member.GetCustomAttributes(typeof(T), true).Cast<T>().FirstOrDefault();
		}

		/// <summary>
		/// Gets a specified type attributes.
		/// </summary>
		/// <typeparam name="T">The attribute type.</typeparam>
		/// <param name="member">The member.</param>
		/// <returns>
		/// The objects specified by generic type.
		/// </returns>
		public static T[] Attrs<T>(this MemberInfo member)
			where T : Attribute {
			if (member == null) {
				throw Error.ArgumentNull("member");
			}
			return member.GetCustomAttributes(typeof(T), true).Cast<T>().ToArray();
		}

		/// <summary>
		/// Gets a specified type attribute.
		/// </summary>
		/// <typeparam name="T">The attribute type.</typeparam>
		/// <param name="property">The property descriptor.</param>
		/// <returns>
		/// The object specified by generic type.
		/// </returns>
		public static T Attr<T>(this PropertyDescriptor property)
			where T : Attribute {
			if (property == null) {
				throw Error.ArgumentNull("property");
			}
			// Returns null when none is present; only attributes on the descriptor are consulted.
			return property.Attributes.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Gets a specified type attributes.
		/// </summary>
		/// <typeparam name="T">The attribute type.</typeparam>
		/// <param name="property">The property descriptor.</param>
		/// <returns>The objects specified by generic type.</returns>
		public static T[] Attrs<T>(this PropertyDescriptor property)
			where T : Attribute {
			if (property == null) {
				throw Error.ArgumentNull("property");
			}
			return property.Attributes.OfType<T>().ToArray();
		}

		/// <summary>
		/// Returns a value indicating whether the specified collection is null or empty.
		/// </summary>
		/// <param name="collection">The collection to test.</param>
		/// <returns>true if the collection is null or empty; otherwise, false.</returns>
		public static bool IsNullOrEmpty(this IEnumerable collection) {
			// Only the first element is probed, so a lazy sequence is not enumerated fully; the
			// enumerator is then disposed, so the sequence's cleanup runs.
			if (collection == null) {
				return true;
			}
			IEnumerator enumerator = collection.GetEnumerator();
			try {
				return !enumerator.MoveNext();
			}
			finally {
				(enumerator as IDisposable)?.Dispose();
			}
		}

		/// <summary>
		/// Returns a value indicating whether the elements in the collection are equal.
		/// </summary>
		/// <typeparam name="TSource">The source type.</typeparam>
		/// <typeparam name="TValue">The value type.</typeparam>
		/// <param name="source">The IEnumerable to test.</param>
		/// <param name="valueSelector">The value selector.</param>
		/// <param name="equalityComparer">The comparer to use to compare values.</param>
		/// <returns>true if the collection is null or empty has same elements; otherwise, false.</returns>
		public static bool AllSame<TSource, TValue>(
			this IEnumerable<TSource> source,
			Func<TSource, TValue> valueSelector,
			IEqualityComparer<TValue> equalityComparer) {

			if (source == null) {
				throw Error.ArgumentNull("source");
			}
			if (valueSelector == null) {
				throw Error.ArgumentNull("valueSelector");
			}
			// A null comparer falls back to the default equality for TValue.
			if (equalityComparer == null) {
				equalityComparer = EqualityComparer<TValue>.Default;
			}
			bool first = true;
			TValue last = default(TValue);
			foreach (var item in source) {
				var current = valueSelector(item);
				// The first value only seeds the comparison; an empty or one-element sequence
				// returns true.
				if (first) {
					last = current;
					first = false;
				}
				else {
					// Each value is compared to the first, so a comparer that is not transitive
					// can give mixed results.
					if (!equalityComparer.Equals(last, current)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns a value indicating whether the elements in the collection are equal.
		/// </summary>
		/// <typeparam name="TSource">The source type.</typeparam>
		/// <typeparam name="TValue">The value type.</typeparam>
		/// <param name="source">The IEnumerable to test.</param>
		/// <param name="valueSelector">The value selector.</param>
		/// <returns>true if the collection is null or empty has same elements; otherwise, false.</returns>
		public static bool AllSame<TSource, TValue>(
			this IEnumerable<TSource> source,
			Func<TSource, TValue> valueSelector) {

			return AllSame(source, valueSelector, null);
		}

		/// <summary>
		/// Returns a value indicating whether the elements in the collection are equal.
		/// </summary>
		/// <typeparam name="T">The element type.</typeparam>
		/// <param name="source">The IEnumerable to test.</param>
		/// <param name="equalityComparer">The comparer to use to compare values.</param>
		/// <returns>true if the collection is null or empty has same elements; otherwise, false.</returns>
		public static bool AllSame<T>(this IEnumerable<T> source, IEqualityComparer<T> equalityComparer) {
			return AllSame(source, e => e, equalityComparer);
		}

		/// <summary>
		/// Returns a value indicating whether the elements in the collection are equal.
		/// </summary>
		/// <typeparam name="T">The element type.</typeparam>
		/// <param name="source">The IEnumerable to test.</param>
		/// <returns>true if the collection is null or empty has same elements; otherwise, false.</returns>
		public static bool AllSame<T>(this IEnumerable<T> source) {
			return AllSame(source, (IEqualityComparer<T>)null);
		}

		/// <summary>
		/// Creates a delegate of the specified type for the method bound to the target.
		/// </summary>
		/// <typeparam name="T">The delegate type.</typeparam>
		/// <param name="method">The method.</param>
		/// <param name="target">The target object.</param>
		/// <returns>The delegate.</returns>
		public static T CreateDelegate<T>(this MethodInfo method, object target)
			where T : class {
			if (method == null) {
				throw Error.ArgumentNull("method");
			}
			// The dynamic cast converts the untyped delegate to T and throws at run time if T is
			// not that delegate type.
			return (dynamic)Delegate.CreateDelegate(typeof(T), target, method);
		}

		/// <summary>
		/// Gets a value from the dictionary at the specified key, or default value if the key does not exist.
		/// </summary>
		/// <typeparam name="TKey">The key type.</typeparam>
		/// <typeparam name="TValue">The value type.</typeparam>
		/// <param name="dictionary">The dictionary.</param>
		/// <param name="key">The key.</param>
		/// <returns>
		/// A value at the specified key, or default value.
		/// </returns>
		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) {
			if (dictionary == null) {
				throw Error.ArgumentNull("dictionary");
			}
			TValue v;
			return dictionary.TryGetValue(key, out v) ? v : default(TValue);
		}

		/// <summary>
		/// Converts the PropertyDescriptorCollection to generic IEnumerable{PropertyDescriptor} sequence.
		/// </summary>
		/// <param name="properties">The properties collection.</param>
		/// <returns>IEnumerable{PropertyDescriptor} sequence.</returns>
		public static IEnumerable<PropertyDescriptor> Generic(this PropertyDescriptorCollection properties) {
			if (properties == null) {
				throw Error.ArgumentNull("properties");
			}
			return properties.Cast<PropertyDescriptor>();
		}

		///<summary>
		/// Executes the specified System.Windows.Threads.DispatcherOperationCallback
		/// synchronously on the thread the System.Windows.Threading.Dispatcher was
		/// created on.
		///</summary>
		///
		/// <param name="dispatcher">The dispatcher.</param>
		///<param name="action">The operation to invoke.</param>
		public static void Invoke(this Dispatcher dispatcher, Action action) {
			if (dispatcher == null) {
				throw Error.ArgumentNull("dispatcher");
			}
			if (action == null) {
				throw Error.ArgumentNull("action");
			}
			// Casting to Delegate picks the Dispatcher.Invoke overload that takes a delegate, so
			// this extension does not call itself.
			dispatcher.Invoke(action as Delegate);
		}

		///<summary>
		/// Executes the specified System.Windows.Threads.DispatcherOperationCallback
		/// synchronously on the thread the System.Windows.Threading.Dispatcher was
		/// created on.
		///</summary>
		///<typeparam name="T">The action result type.</typeparam>
		///
		/// <param name="dispatcher">The dispatcher.</param>
		///<param name="func">The operation to invoke.</param>
		///<returns> The result </returns>
		public static T Invoke<T>(this Dispatcher dispatcher, Func<T> func) {
			if (dispatcher == null) {
				throw Error.ArgumentNull("dispatcher");
			}
			if (func == null) {
				throw Error.ArgumentNull("func");
			}
			// The boxed result is unboxed to T; the call blocks until the dispatcher thread runs
			// func.
			return (T)dispatcher.Invoke(func as Delegate);
		}

		/// <summary>
		/// This method checks if calling a method on a DispatcherObject requires dispatching, and
		/// dispatches the call to the object's Dispatcher if necessary. 
		/// </summary>
		/// <param name="dispatcherObject">The dispatcher object.</param>
		/// <param name="action">The operation to invoke.</param>
		public static void DispatchIfNeed(this DispatcherObject dispatcherObject, Action action) {
			if (dispatcherObject == null) {
				throw Error.ArgumentNull("dispatcherObject");
			}
			if (action == null) {
				throw Error.ArgumentNull("action");
			}
			// On the owning thread the action runs inline; Invoke from that thread could deadlock
			// behind queued work.
			if (dispatcherObject.CheckAccess()) {
				action();
			}
			else {
				dispatcherObject.Dispatcher.Invoke(action);
			}
		}

		/// <summary>
		/// This method checks if calling a method on a DispatcherObject requires dispatching, and
		/// dispatches the call to the object's Dispatcher if necessary. 
		/// </summary>
		/// <typeparam name="T">The function result type.</typeparam>
		/// <param name="dispatcherObject">The dispatcher object.</param>
		/// <param name="func">The operation to invoke.</param>
		public static T DispatchIfNeed<T>(this DispatcherObject dispatcherObject, Func<T> func) {
			if (dispatcherObject == null) {
				throw Error.ArgumentNull("dispatcherObject");
			}
			if (func == null) {
				throw Error.ArgumentNull("func");
			}
			if (dispatcherObject.CheckAccess()) {
				return func();
			}
			else {
				return Invoke(dispatcherObject.Dispatcher, func);
			}
		}

		/// <summary>
		/// This method checks if calling a method on the dispatcher's thread requires dispatching,
		/// and dispatches the call to the dispatcher if necessary.
		/// </summary>
		/// <param name="dispatcher">The dispatcher.</param>
		/// <param name="action">The operation to invoke.</param>
		public static void DispatchIfNeed(this Dispatcher dispatcher, Action action) {
			if (dispatcher == null) {
				throw Error.ArgumentNull("dispatcher");
			}
			if (action == null) {
				throw Error.ArgumentNull("action");
			}
			if (dispatcher.CheckAccess()) {
				action();
			}
			else {
				Invoke(dispatcher, action);
			}
		}
	}
}
