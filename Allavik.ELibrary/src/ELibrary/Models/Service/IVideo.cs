namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A video medium.
    /// </summary>
    public interface IVideo : IPlayable, IVisual
    {
    }
}
