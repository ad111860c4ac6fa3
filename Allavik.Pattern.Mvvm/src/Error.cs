/*
 * Builds exceptions with localized messages from Properties.Resources for callers to throw, as in
 * "throw Error.ArgumentNull(...)"; the helpers return the exception and do not throw it. Each
 * helper first checks its own arguments, and a null one makes it throw an ArgumentNullException
 * built by ArgumentNull. The Mvvm helpers wrap a property or command name in this library's
 * exception types.
 */
using System;
using Allavik.Pattern;
using Allavik.Pattern.Mvvm;

namespace Allavik {
	/// <summary>
	///     예외 개체를 생성합니다.
	/// </summary>
	/// <exception cref="ArgumentNullException">이 예외를 생성하기 위한 최소 인자가 충족되지 않았을 때 발생합니다.</exception>
	internal static class Error {
		#region Aggregate

		/// <summary>
		/// The message and every element must be non-null, and the checks run in that order. A null
		/// element gives an ArgumentException from ArgumentElementNull rather than an
		/// ArgumentNullException, so Aggregate("x", e1, null) throws ArgumentException for
		/// "innerExceptions".
		/// </summary>
		internal static AggregateException Aggregate(string message, params Exception[] innerExceptions) {
			if(message == null) throw ArgumentNull("message");
			if(innerExceptions == null) throw ArgumentNull("innerExceptions");
			foreach(Exception innerException in innerExceptions) {
				if(innerException == null) throw ArgumentElementNull("innerExceptions");
			}

			return new AggregateException(message, innerExceptions);
		}

		/// <summary>
		/// The same array checks apply, and the message is left to AggregateException's default.
		/// </summary>
		internal static AggregateException Aggregate(params Exception[] innerExceptions) {
			if(innerExceptions == null) throw ArgumentNull("innerExceptions");
			foreach(Exception innerException in innerExceptions) {
				if(innerException == null) throw ArgumentElementNull("innerExceptions");
			}

			return new AggregateException(innerExceptions);
		}

		#endregion

		#region Not

		internal static NotImplementedException NotImplemented() {
			return new NotImplementedException(Properties.Resources.NotImplemented);
		}

		internal static NotSupportedException NotSupported() {
			return new NotSupportedException(Properties.Resources.NotSupported);
		}

		#endregion

		#region Invalid

		internal static InvalidProgramException InvalidProgram() {
			return new InvalidProgramException(Properties.Resources.InvalidProgram);
		}

		internal static InvalidOperationException InvalidOperation() {
			return new InvalidOperationException(Properties.Resources.InvalidOperation);
		}

		/// <summary>
		/// The text is used exactly as given, with no resource formatting.
		/// </summary>
		internal static InvalidOperationException InvalidOperation(string message) {
			if(message == null) throw ArgumentNull("message");

			return new InvalidOperationException(message);
		}

		#endregion

		#region Argument

		/// <summary>
		/// When paramName is null this recursion stops after one step, because the literal
		/// "paramName" is never null.
		/// </summary>
		internal static ArgumentNullException ArgumentNull(string paramName) {
			if(paramName == null) throw ArgumentNull("paramName");

			// The name goes to ParamName and the formatted text to the message.
			return new ArgumentNullException(paramName, string.Format(Properties.Resources.ArgumentNull, paramName));
		}

		/// <summary>
		/// ParamName is left unset, and the parameter is named only inside the formatted message.
		/// </summary>
		internal static ArgumentException ArgumentElementNull(string paramName) {
			if(paramName == null) throw ArgumentNull("paramName");

			return new ArgumentException(string.Format(Properties.Resources.ArgumentElementNull, paramName));
		}

		/// <summary>
		/// Placeholder 0 takes the parameter name and placeholder 1 takes the type's string form.
		/// </summary>
		internal static ArgumentException ArgumentInvalidType(string paramName, Type actualType) {
			if(paramName == null) throw ArgumentNull("paramName");
			if(actualType == null) throw ArgumentNull("actualType");

			return new ArgumentException(string.Format(Properties.Resources.ArgumentInvalidType, paramName, actualType));
		}

		#endregion

		#region ObjectDisposed

		internal static ObjectDisposedException ObjectDisposed(string name) {
			if(name == null) throw ArgumentNull("name");

			// The name goes to ObjectName and the formatted text to the message.
			return new ObjectDisposedException(name, string.Format(Properties.Resources.ObjectDisposed, name));
		}

		#endregion

		#region Mvvm Base

		#region PropertyNotFound

		internal static PropertyNotFoundException PropertyNotFound(string propertyName) {
			if(propertyName == null) throw ArgumentNull("propertyName");

			return new PropertyNotFoundException(propertyName);
		}

		#endregion

		#region PropertyReadOnly

		/// <summary>
		/// The exception formats its own message from the name and keeps the name in PropertyName.
		/// </summary>
		internal static PropertyReadOnlyException PropertyReadOnly(string propertyName) {
			if(propertyName == null) throw ArgumentNull("propertyName");

			return new PropertyReadOnlyException(propertyName);
		}

		#endregion

		#region CommandNotFound

		internal static CommandNotFoundException CommandNotFound(string commandName) {
			if(commandName == null) throw ArgumentNull("commandName");

			return new CommandNotFoundException(commandName);
		}

		#endregion

		#region CommandPropertyAmbiguous

		/// <summary>
		/// The message places the view model's full type name first, then the command name, then
		/// the property name, and the result is an InvalidProgramException.
		/// </summary>
		internal static InvalidProgramException CommandPropertyAmbiguous(Type viewModelType, string commandName, string propertyName) {
			if(viewModelType == null) throw ArgumentNull("viewModelType");
			if(commandName == null) throw ArgumentNull("commandName");
			if(propertyName == null) throw ArgumentNull("propertyName");

			string message = string.Format(Properties.Resources.CommandPropertyAmbiguous, viewModelType.FullName, commandName, propertyName);
			return new InvalidProgramException(message);
		}

		#endregion

		#endregion
	}
}
