namespace Allavik
{
    using System;
    using Allavik.Pattern;

    /// <summary>
    /// Factory for exceptions carrying resource messages. Callers throw the returned object, e.g.
    /// throw Error.ArgumentNull("x").
    /// </summary>
    static class Error
    {
        internal static AggregateException Aggregate(
            string message, params Exception[] innerExceptions)
        {
            if (message == null)
            {
                throw ArgumentNull("message");
            }

            if (innerExceptions == null)
            {
                throw ArgumentNull("innerExceptions");
            }

            // Every element is checked before the AggregateException is built, and the first null
            // one throws.
            foreach (var innerException in innerExceptions)
            {
                if (innerException == null)
                {
                    throw ArgumentElementNull("innerExceptions");
                }
            }

            return new AggregateException(message, innerExceptions);
        }

        internal static AggregateException Aggregate(
            params Exception[] innerExceptions)
        {
            if (innerExceptions == null)
            {
                throw ArgumentNull("innerExceptions");
            }

            foreach (var innerException in innerExceptions)
            {
                if (innerException == null)
                {
                    throw ArgumentElementNull("innerExceptions");
                }
            }

            return new AggregateException(innerExceptions);
        }

        internal static NotImplementedException NotImplemented()
        {
            return new NotImplementedException(
                Properties.Resources.NotImplemented);
        }

        internal static NotSupportedException NotSupported()
        {
            return new NotSupportedException(
                Properties.Resources.NotSupported);
        }

        internal static InvalidProgramException InvalidProgram()
        {
            return new InvalidProgramException(
                Properties.Resources.InvalidProgram);
        }

        internal static InvalidOperationException InvalidOperation()
        {
            return new InvalidOperationException(
                Properties.Resources.InvalidOperation);
        }

        internal static InvalidOperationException InvalidOperation(
            string message)
        {
            if (message == null)
            {
                throw ArgumentNull("message");
            }

            return new InvalidOperationException(message);
        }

        internal static ArgumentNullException ArgumentNull(
            string paramName)
        {
            // A null name throws from the nested call instead of returning. That call receives a
            // non-null name, so recursion stops after one level.
            if (paramName == null)
            {
                throw ArgumentNull("paramName");
            }

            return new ArgumentNullException(paramName,
                string.Format(Properties.Resources.ArgumentNull, paramName));
        }

        internal static ArgumentException ArgumentElementNull(
            string paramName)
        {
            if (paramName == null)
            {
                throw ArgumentNull("paramName");
            }

            return new ArgumentException(
                string.Format(Properties.Resources.ArgumentElementNull, paramName));
        }

        internal static ArgumentException ArgumentInvalidType(
            string paramName, Type actualType)
        {
            if (paramName == null)
            {
                throw ArgumentNull("paramName");
            }

            if (actualType == null)
            {
                throw ArgumentNull("actualType");
            }

            // actualType is formatted through ToString, which gives its full type name.
            return new ArgumentException(
                string.Format(Properties.Resources.ArgumentInvalidType,
                    paramName,
                    actualType));
        }

        internal static ObjectDisposedException ObjectDisposed(string name)
        {
            if (name == null)
            {
                throw ArgumentNull("name");
            }

            return new ObjectDisposedException(name,
                string.Format(Properties.Resources.ObjectDisposed, name));
        }

        /// <summary>
        /// The generic form takes the type from T, so it needs no null check.
        /// </summary>
        internal static ServiceNotFoundException ServiceNotFound<T>()
        {
            return new ServiceNotFoundException(typeof(T));
        }

        internal static ServiceNotFoundException ServiceNotFound(
            Type serviceType)
        {
            if (serviceType == null)
            {
                throw ArgumentNull("serviceType");
            }

            return new ServiceNotFoundException(serviceType);
        }

        internal static PropertyNotFoundException PropertyNotFound(
            string propertyName)
        {
            if (propertyName == null)
            {
                throw ArgumentNull("propertyName");
            }

            return new PropertyNotFoundException(propertyName);
        }

        internal static Pattern.State.StateManagerReentrancyNotAllowedException StateManagerReentrancyNotAllowed()
        {
            return new Pattern.State.StateManagerReentrancyNotAllowedException(
                Properties.Resources.StateManagerReentrancyNotAllowed);
        }

        internal static ArgumentException WeakEventHandlerArgumentInvalidEventName(
            Type sourceType, string eventName)
        {
            return new ArgumentException(
                string.Format(Properties.Resources.WeakEventHandlerArgumentInvalidEventName,
                    sourceType,
                    eventName),
                "eventName");
        }

        internal static NotSupportedException ValueTypeNotSupported(Type valueType)
        {
            return new NotSupportedException(
                string.Format(Properties.Resources.ValueTypeNotSupported, valueType));
        }
    }
}
