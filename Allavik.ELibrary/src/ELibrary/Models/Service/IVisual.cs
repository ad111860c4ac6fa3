namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A medium that is watched.
    /// </summary>
    public interface IVisual : IMedia
    {
    }
}
