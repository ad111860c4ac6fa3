using System;

namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A medium that is played over time.
    /// </summary>
    public interface IPlayable : IMedia
    {
        TimeSpan PlayTime { get; }
    }
}
