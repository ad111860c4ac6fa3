using System;
using System.Collections.Generic;

namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A title lent by a service, with the media it comes in.
    /// </summary>
    public interface IContent
    {
        /// <summary>
        /// The <see cref="ContentIdentifier"/> of the content. Typed dynamic so that callers can
        /// assign it to a <see cref="ContentIdentifier"/> and read its members directly.
        /// </summary>
        dynamic ContentId { get; }

        string Title { get; }

        string SubTitle { get; }

        string Author { get; }

        string Translator { get; }

        string Publisher { get; }

        DateTime? PublishDate { get; }

        IEnumerable<IMedia> Media { get; }
    }
}
