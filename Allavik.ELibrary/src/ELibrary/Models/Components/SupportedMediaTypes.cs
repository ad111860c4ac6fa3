using System;

namespace Allavik.ELibrary.Models.Components
{
    /// <summary>
    /// The book formats a reader takes.
    /// </summary>
    [Flags]
    public enum SupportedMediaTypes
    {
        None = 0,

        PDF = 1,

        ePUB = 2,
    }
}
