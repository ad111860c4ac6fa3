/*
 * Error builds the exceptions used across the code, most with localized text from Resources. Each
 * factory returns the exception rather than throwing it, so callers write "throw
 * Error.ArgumentNull(\"rental\")". Every factory that takes an argument first checks it. A null
 * argument makes the factory throw its own ArgumentNullException, built by ArgumentNull, in place
 * of the exception that was asked for.
 */
using System;
using System.Runtime.CompilerServices;
using Allavik.Pattern;
using Allavik.Pattern.Mvvm.ApplicationServices;
using Allavik.Properties;

namespace Allavik
{
    // Error
    internal static class Error
    {
        internal static AggregateException Aggregate(string message, params Exception[] innerExceptions)
        {
            // Arguments are checked here so a bad call fails with a localized message naming the
            // parameter.
            if (message == null)
            {
                throw ArgumentNull("message");
            }

            if (innerExceptions == null)
            {
                throw ArgumentNull("innerExceptions");
            }

            // A null element is rejected, but an empty array passes and gives an aggregate with no
            // inner exceptions.
            foreach (var innerException in innerExceptions)
            {
                if (innerException == null)
                {
                    throw ArgumentElementNull("innerExceptions");
                }
            }

            return new AggregateException(message, innerExceptions);
        }

        /// <summary>
        /// Same checks as the overload above, but the aggregate keeps AggregateException's default
        /// message. PdfDocumentSource.Create calls Aggregate(e) with the one exception it caught,
        /// which gives an aggregate whose InnerExceptions holds only e.
        /// </summary>
        internal static AggregateException Aggregate(params Exception[] innerExceptions)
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

        /// <summary>
        /// The parameterless factories take their whole message from Resources, so they have
        /// nothing to check.
        /// </summary>
        internal static NotImplementedException NotImplemented()
        {
            return new NotImplementedException(Resources.NotImplemented);
        }

        internal static NotSupportedException NotSupported()
        {
            return new NotSupportedException(Resources.NotSupported);
        }

        internal static InvalidProgramException InvalidProgram()
        {
            return new InvalidProgramException(Resources.InvalidProgram);
        }

        internal static InvalidOperationException InvalidOperation()
        {
            return new InvalidOperationException(Resources.InvalidOperation);
        }

        /// <summary>
        /// The message is used as given, without Resources. Only null is rejected, so an empty
        /// string passes.
        /// </summary>
        internal static InvalidOperationException InvalidOperation(string message)
        {
            if (message == null)
            {
                throw ArgumentNull("message");
            }

            return new InvalidOperationException(message);
        }

        internal static ArgumentNullException ArgumentNull(string paramName)
        {
            // A null paramName calls this method again with the literal "paramName", so the
            // recursion stops after one level.
            if (paramName == null)
            {
                throw ArgumentNull("paramName");
            }

            // The resource format receives the parameter name as {0}.
            return new ArgumentNullException(paramName, string.Format(Resources.ArgumentNull, paramName));
        }

        /// <summary>
        /// The name goes into the message and also into ParamName. ArgumentElementNull and
        /// ArgumentInvalidType, below, put the name only into the message and leave ParamName null.
        /// </summary>
        internal static ArgumentException ArgumentZero(string paramName)
        {
            if (paramName == null)
            {
                throw ArgumentNull("paramName");
            }

            return new ArgumentException(string.Format(Resources.ArgumentZero, paramName), paramName);
        }

        internal static ArgumentException ArgumentElementNull(string paramName)
        {
            if (paramName == null)
            {
                throw ArgumentNull("paramName");
            }

            // Aggregate uses this when an element of its array is null. The message names the
            // array parameter, not the index of the null element.
            return new ArgumentException(string.Format(Resources.ArgumentElementNull, paramName));
        }

        internal static ArgumentException ArgumentInvalidType(string paramName, Type actualType)
        {
            if (paramName == null)
            {
                throw ArgumentNull("paramName");    
            }

            if (actualType == null)
            {
                throw ArgumentNull("actualType");
            }

            // {0} is the parameter name and {1} the actual type, formatted through its ToString.
            return new ArgumentException(string.Format(Resources.ArgumentInvalidType, paramName, actualType));
        }

        /// <summary>
        /// The name becomes the exception's ObjectName and is also {0} in the Resources format.
        /// </summary>
        internal static ObjectDisposedException ObjectDisposed(string name)
        {
            if (name == null)
            {
                throw ArgumentNull("name");
            }

            return new ObjectDisposedException(name, string.Format(Resources.ObjectDisposed, name));
        }

        internal static ServiceNotFoundException ServiceNotFound<T>()
        {
            // typeof(T) is never null, so this overload needs no check.
            return new ServiceNotFoundException(typeof(T));
        }

        /// <summary>
        /// The Type overload is for a type known only at run time. Unlike the generic form, it has
        /// to reject null.
        /// </summary>
        internal static ServiceNotFoundException ServiceNotFound(Type serviceType)
        {
            if (serviceType == null)
            {
                throw ArgumentNull("serviceType");
            }

            return new ServiceNotFoundException(serviceType);
        }

        /// <summary>
        /// The property name is passed on unchanged, and no Resources text is used here.
        /// </summary>
        internal static PropertyNotFoundException PropertyNotFound(string propertyName)
        {
            if (propertyName == null)
            {
                throw ArgumentNull("propertyName");
            }

            return new PropertyNotFoundException(propertyName);
        }

        /// <summary>
        /// This factory and ProductNotFound take no arguments. Each returns an
        /// InvalidProgramException with a fixed Resources message.
        /// </summary>
        internal static InvalidProgramException CompanyNotFound()
        {
            return new InvalidProgramException(Resources.CompanyNotFound);
        }

        internal static InvalidProgramException ProductNotFound()
        {
            return new InvalidProgramException(Resources.ProductNotFound);
        }

        /// <summary>
        /// The result is an InvalidOperationException, so a caller that catches
        /// InvalidOperationException also receives this case.
        /// </summary>
        internal static InvalidOperationException InvalidMediaStreamResponse(string serviceName)
        {
            if (serviceName == null)
            {
                throw ArgumentNull("serviceName");
            }

            // {0} in the resource format is the service name.
            return new InvalidOperationException(string.Format(Resources.InvalidMediaStreamResponse, serviceName));
        }
    }
}
