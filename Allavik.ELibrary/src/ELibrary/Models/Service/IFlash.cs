namespace Allavik.ELibrary.Models.Service
{
    /// <summary>
    /// A Flash medium.
    /// </summary>
    public interface IFlash : IPlayable, IVisual
    {
    }
}
