namespace Allavik
{
    /// <summary>
    /// Conversions on any object.
    /// </summary>
    internal static class ObjectExtensions
    {
        /// <summary>
        /// Returns the object as <typeparamref name="T"/>, or <c>null</c> when it is not one.
        /// </summary>
        internal static T As<T>(this object value) where T : class
        {
            return value as T;
        }
    }
}
