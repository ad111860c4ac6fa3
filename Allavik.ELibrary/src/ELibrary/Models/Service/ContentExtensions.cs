using System.Collections.Generic;
using System.Linq;

namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// Picks the media of one kind from a content.
    /// </summary>
    public static class ContentExtensions
    {
        /// <summary>
        /// Gets the media of the content that are of kind T.
        /// </summary>
        public static IEnumerable<T> Media<T>(this IContent content) where T : IMedia
        {
            if (content == null) throw Error.ArgumentNull("content");

            return content.Media.OfType<T>();
        }

        /// <summary>
        /// Gets whether the content has a medium of kind T.
        /// </summary>
        public static bool HasMedia<T>(this IContent content) where T : IMedia
        {
            return content.Media<T>().Any();
        }
    }
}
