namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// An audio medium.
    /// </summary>
    public interface IAudio : IPlayable
    {
    }
}
