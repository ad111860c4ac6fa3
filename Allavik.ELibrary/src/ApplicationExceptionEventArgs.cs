using System;

namespace Allavik
{
    /// <summary>
    /// Carries an exception collected by <see cref="ApplicationExceptionHandler"/> to its subscriber.
    /// </summary>
    public class ApplicationExceptionEventArgs : EventArgs
    {
        private readonly object thrown;

        /// <param name="source">The object that reported the exception (app domain, dispatcher, view model, ...).</param>
        /// <param name="thrownObject">What was thrown.</param>
        /// <param name="handled">Whether the reporter already counts it as handled.</param>
        public ApplicationExceptionEventArgs(object source, object thrownObject, bool handled)
        {
            this.thrown = thrownObject;
            this.Handled = handled;
        }

        /// <summary>
        /// The object as it was thrown; not always an exception for app domain errors.
        /// </summary>
        public object Thrown
        {
            get { return thrown; }
        }

        /// <summary>
        /// The root cause: the innermost exception of the thrown one (unwrapping aggregate,
        /// command and invocation wrappers), or the thrown object when it is no exception.
        /// </summary>
        public object Causer
        {
            get
            {
                var exception = thrown as Exception;

                return exception != null ? exception.GetBaseException() : thrown;
            }
        }

        public Exception CauserException
        {
            get { return Causer as Exception; }
        }

        /// <summary>
        /// Set by the subscriber; true stops a dispatcher exception from ending the program.
        /// </summary>
        public bool Handled { get; set; }
    }
}
